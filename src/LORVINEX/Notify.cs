using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// One posted notification: its type, who posted it and an optional payload.
	/// </summary>
	public class Notify
	{
		public NotifyType type;
		public object sender;
		public Hashtable data;

		public Notify(NotifyType type, object sender, Hashtable data)
		{
			this.type = type;
			this.sender = sender;
			this.data = data;
		}
	}
}
