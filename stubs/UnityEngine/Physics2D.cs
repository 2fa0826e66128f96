// Stands in for Unity's 2D physics queries and contacts: Physics2D, RaycastHit2D, Collision2D.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		private class Contact
		{
			internal Collider2D a;
			internal Collider2D b;
			internal bool trigger;
		}

		internal static readonly Vector2 gravity = new Vector2(0f, -9.81f);
		private static bool hitTriggers = true;
		private static List<Contact> contacts = new List<Contact>();

		public static bool raycastsHitTriggers
		{
			get { return hitTriggers; }
			set { hitTriggers = value; }
		}

		internal static void Clear()
		{
			hitTriggers = true;
			contacts.Clear();
		}

		// Enabled colliders on active scene objects.
		private static List<Collider2D> ActiveColliders()
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (GameObject go in EngineHost.objects)
			{
				if (go.live && go.activeInHierarchy)
				{
					foreach (Component c in go.components)
					{
						if (c is Collider2D && ((Collider2D)c).enabled)
						{
							list.Add((Collider2D)c);
						}
					}
				}
			}
			return list;
		}

		private static bool Overlap(Bounds a, Bounds b)
		{
			// Contacts here are strict overlaps of axis-aligned bounds, so edges that only touch
			// don't count; Unity tests the collider shapes themselves.
			return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;
		}

		// Moves the bodies, then sends enter/stay/exit messages for the contacts that changed.
		internal static void Step()
		{
			foreach (GameObject go in EngineHost.objects.ToArray())
			{
				Rigidbody2D rb = go.live && go.activeInHierarchy ? go.GetComponent<Rigidbody2D>() : null;
				if (rb != null)
				{
					// Bodies move by the frame's deltaTime once per Step; Unity advances 2D
					// physics in fixed steps of Time.fixedDeltaTime.
					rb.Integrate(Time.deltaTime);
				}
			}
			List<Collider2D> cols = ActiveColliders();
			List<Contact> now = new List<Contact>();
			for (int i = 0; i < cols.Count; i++)
			{
				for (int j = i + 1; j < cols.Count; j++)
				{
					Rigidbody2D ra = cols[i].attachedRigidbody;
					Rigidbody2D rb = cols[j].attachedRigidbody;
					if ((ra != null || rb != null) && ra != rb && Overlap(cols[i].GetBounds(), cols[j].GetBounds()))
					{
						Contact c = new Contact();
						c.a = cols[i];
						c.b = cols[j];
						c.trigger = c.a.isTrigger || c.b.isTrigger;
						now.Add(c);
					}
				}
			}
			List<Contact> old = contacts;
			contacts = now;
			foreach (Contact c in now)
			{
				Contact was = old.Find(delegate(Contact o) { return o.a == c.a && o.b == c.b && o.trigger == c.trigger; });
				if (was == null)
				{
					Notify(c, c.trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D");
				}
				else
				{
					old.Remove(was);
					// Triggers get no stay message here; Unity also sends OnTriggerStay2D on each
					// physics step while a trigger overlap lasts.
					if (!c.trigger)
					{
						Notify(c, "OnCollisionStay2D");
					}
				}
			}
			foreach (Contact c in old)
			{
				Notify(c, c.trigger ? "OnTriggerExit2D" : "OnCollisionExit2D");
			}
		}

		private static void Notify(Contact c, string message)
		{
			Send(c.a, c.b, message, c.trigger);
			Send(c.b, c.a, message, c.trigger);
		}

		// To the collider's object and, if it differs, its body's object.
		private static void Send(Collider2D self, Collider2D other, string message, bool trigger)
		{
			if (!self)
			{
				return;
			}
			object arg = trigger ? (object)other : new Collision2D(other);
			self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody2D rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject)
			{
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
		}

		// Hits along the whole ray, nearest first; a ray starting inside a box hits it at 0.
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results)
		{
			direction.Normalize();
			List<KeyValuePair<float, Collider2D>> hits = new List<KeyValuePair<float, Collider2D>>();
			foreach (Collider2D c in ActiveColliders())
			{
				float t;
				if ((hitTriggers || !c.isTrigger) && RayBox(origin, direction, c.GetBounds(), out t))
				{
					hits.Add(new KeyValuePair<float, Collider2D>(t, c));
				}
			}
			hits.Sort(delegate(KeyValuePair<float, Collider2D> x, KeyValuePair<float, Collider2D> y) { return x.Key.CompareTo(y.Key); });
			int count = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++)
			{
				results[i] = new RaycastHit2D(hits[i].Value);
			}
			return count;
		}

		private static bool RayBox(Vector2 o, Vector2 d, Bounds box, out float t)
		{
			float tmin = 0f;
			float tmax = float.PositiveInfinity;
			float[] os = { o.x, o.y };
			float[] ds = { d.x, d.y };
			float[] mins = { box.min.x, box.min.y };
			float[] maxs = { box.max.x, box.max.y };
			t = 0f;
			for (int i = 0; i < 2; i++)
			{
				if (Math.Abs(ds[i]) < 1E-09f)
				{
					if (os[i] < mins[i] || os[i] > maxs[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (mins[i] - os[i]) / ds[i];
				float t2 = (maxs[i] - os[i]) / ds[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax)
				{
					return false;
				}
			}
			t = tmin;
			return true;
		}
	}

	public struct RaycastHit2D
	{
		private Collider2D hitCollider;

		internal RaycastHit2D(Collider2D collider)
		{
			hitCollider = collider;
		}

		public Collider2D collider
		{
			get { return hitCollider; }
		}

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.hitCollider != null;
		}
	}

	// What a collision message carries: the other object (its body's object if it has one).
	public class Collision2D
	{
		private Collider2D other;

		internal Collision2D(Collider2D other)
		{
			this.other = other;
		}

		public GameObject gameObject
		{
			get
			{
				Rigidbody2D rb = other.attachedRigidbody;
				return rb != null ? rb.gameObject : other.gameObject;
			}
		}
	}
}
