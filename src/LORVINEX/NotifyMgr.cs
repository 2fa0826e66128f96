/*
 * Keeps a list of callbacks per notification type; PostNotify wraps type, sender and payload in
 * one Notify and hands that same object to each callback registered for the type, in the order
 * they were added.
 */
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// Publish/subscribe bus: listeners per NotifyType.
	/// </summary>
	public class NotifyMgr
	{
		public delegate void NotifyDelegate(Notify n);

		private Dictionary<NotifyType, List<NotifyDelegate>> listeners = new Dictionary<NotifyType, List<NotifyDelegate>>();

		public void AddListener(NotifyType type, NotifyDelegate listener)
		{
			List<NotifyDelegate> list;
			if (!listeners.TryGetValue(type, out list))
			{
				list = new List<NotifyDelegate>();
				listeners.Add(type, list);
			}
			// Duplicates are kept: a listener added twice runs twice per post, and one
			// RemoveListener drops only one of them.
			list.Add(listener);
		}

		public void RemoveListener(NotifyType type, NotifyDelegate listener)
		{
			List<NotifyDelegate> list;
			if (listeners.TryGetValue(type, out list))
			{
				list.Remove(listener);
			}
		}

		public void PostNotify(NotifyType type, object sender, Hashtable data = null)
		{
			List<NotifyDelegate> list;
			// A type that never had a listener posts nothing, and no Notify is built.
			if (!listeners.TryGetValue(type, out list))
				return;

			// Handlers add and remove listeners, so call a copy of the list.
			NotifyDelegate[] copy = list.ToArray();
			Notify n = new Notify(type, sender, data);
			foreach (NotifyDelegate d in copy)
			{
				d(n);
			}
		}
	}
}
