// Stand-in for iTween (MoveTo, ValueTo, Stop).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	string type;
	Hashtable args;
	bool running = false;
	float time = 1f;
	float runningTime = 0f;
	float percentage = 0f;
	Vector3 fromPos;
	Vector3 toPos;
	float fromValue;
	float toValue;

	// Moves the object's position to "position" over "time" (or at "speed" units a second).
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "move");
	}

	// Counts a float from "from" to "to" over "time", sending "onupdate" each frame with the value.
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "value");
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.enabled = false;
			Destroy(tween);
		}
	}

	// Keys are case-insensitive, as in iTween.
	static void Launch(GameObject target, Hashtable args, string type)
	{
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry e in args)
		{
			clean[e.Key.ToString().ToLower()] = e.Value;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.args = clean;
	}

	void TweenStart()
	{
		if (args.Contains("time"))
		{
			time = Convert.ToSingle(args["time"]);
		}
		if (type == "move")
		{
			fromPos = transform.position;
			toPos = (Vector3)args["position"];
			if (args.Contains("speed"))
			{
				float dx = toPos.x - fromPos.x;
				float dy = toPos.y - fromPos.y;
				float dz = toPos.z - fromPos.z;
				time = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz) / Convert.ToSingle(args["speed"]);
			}
		}
		else
		{
			fromValue = Convert.ToSingle(args["from"]);
			toValue = Convert.ToSingle(args["to"]);
		}
		running = true;
	}

	// As iTween: the first frame applies the start value, the last one the end value, then the
	// component goes and "oncomplete" is sent.
	void Update()
	{
		if (args == null)
		{
			return;
		}
		if (!running)
		{
			TweenStart();
		}
		if (percentage < 1f)
		{
			Apply();
			runningTime += Time.deltaTime;
			percentage = (time > 0f) ? runningTime / time : 1f;
			return;
		}
		percentage = 1f;
		Apply();
		running = false;
		enabled = false;
		Destroy(this);
		CallBack("oncomplete", null);
	}

	void Apply()
	{
		float e = Ease(args.Contains("easetype") ? args["easetype"].ToString().ToLower() : "easeoutexpo", percentage);
		if (type == "move")
		{
			transform.position = new Vector3(fromPos.x + (toPos.x - fromPos.x) * e, fromPos.y + (toPos.y - fromPos.y) * e, fromPos.z + (toPos.z - fromPos.z) * e);
		}
		else
		{
			CallBack("onupdate", fromValue + (toValue - fromValue) * e);
		}
	}

	void CallBack(string name, object value)
	{
		if (!args.Contains(name))
		{
			return;
		}
		gameObject.SendMessage((string)args[name], value, SendMessageOptions.DontRequireReceiver);
	}

	// Eased fraction of the way for p in 0..1; unknown names use iTween's default, easeOutExpo.
	static float Ease(string name, float p)
	{
		if (p >= 1f)
		{
			return 1f;
		}
		switch (name)
		{
			case "linear":
				return p;
			case "easeincubic":
				return p * p * p;
			case "easeoutcubic":
				p -= 1f;
				return p * p * p + 1f;
			case "easeinoutcubic":
				p *= 2f;
				if (p < 1f)
				{
					return 0.5f * p * p * p;
				}
				p -= 2f;
				return 0.5f * (p * p * p + 2f);
			default:
				return 1f - (float)Math.Pow(2, -10 * p);
		}
	}
}
