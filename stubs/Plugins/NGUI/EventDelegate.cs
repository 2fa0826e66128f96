// Stand-in for NGUI's EventDelegate.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	public bool oneShot = false;
	// The arguments wired in the inspector, handed to the method in order.
	public object[] parameters;

	[NonSerialized] Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
		target = call.Target as MonoBehaviour;
		methodName = call.Method.Name;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	// Calls the delegate; one on a destroyed behaviour is skipped. Copies made by Instantiate
	// (no raw delegate) call target.methodName(parameters).
	public void Execute()
	{
		if (mCallback != null)
		{
			if (!(mCallback.Target is MonoBehaviour) || target != null)
			{
				mCallback();
			}
			return;
		}
		if (target != null && !string.IsNullOrEmpty(methodName))
		{
			Type[] types = Type.EmptyTypes;
			if (parameters != null)
			{
				types = Array.ConvertAll(parameters, delegate(object p) { return p.GetType(); });
			}
			MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
			if (method != null)
			{
				method.Invoke(target, parameters);
			}
		}
	}

	bool IsFor(Callback call)
	{
		if (mCallback != null)
		{
			return mCallback.Equals(call);
		}
		return target != null && call.Target == (object)target && call.Method.Name == methodName;
	}

	// Runs every delegate of the list in order, dropping the one-shot ones.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count)
				{
					break;
				}
				if (list[i] != del)
				{
					continue;
				}
				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	// Adds the callback unless the list already holds it; returns the list's delegate.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null)
		{
			Debug.LogWarning("Attempting to add a callback to a list that's null");
			return null;
		}
		foreach (EventDelegate del in list)
		{
			if (del != null && del.IsFor(callback))
			{
				return del;
			}
		}
		EventDelegate ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}
}
