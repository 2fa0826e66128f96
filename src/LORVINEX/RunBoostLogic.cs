/*
 * Holds the effects a run boost can apply to a run. Create picks a subclass for four logic types
 * and returns null for a null info or any other type. The base class answers no revive, zero head
 * start and multipliers of 1, so any boost can be asked about every effect. The revive and
 * head-start boosts set isDone and post a RunBoostConsumed notification when they are used up.
 */
using System.Collections;



namespace LORVINEX
{
	public class RunBoostLogic
	{
		protected DataRunBoosts.Info            info    = null;
		protected bool isDone                           = false;


		public RunBoostLogic (DataRunBoosts.Info _info)
		{
			info                                        = _info;
		}

		public DataRunBoosts.Info GetInfo ()
		{
			return info;
		}

		public virtual bool IsDone ()
		{
			return isDone;
		}

		public virtual bool CanRevive (RunnerController rc)
		{
			return false;
		}

		public virtual float GetHeadStartDist ()
		{
			return 0.0f;
		}

		public virtual float GetPowerUpTimeMult ()
		{
			return 1.0f;
		}

		public virtual float GetPowerUpDistMult ()
		{
			return 1.0f;
		}

		protected virtual void NotifyConsumed ()
		{
			NotifyMgr notifyMgr                     = GameMgr.Instance.GetNotifyMgr ();
			if (notifyMgr == null)
				return;

			// Listeners get the boost's data under the "info" key, with this logic object as the
			// sender.
			Hashtable info_                         = new Hashtable ();
			info_.Add ("info", info);
			notifyMgr.PostNotify (NotifyType.RunBoostConsumed, this, info_);
		}


		public static RunBoostLogic Create (DataRunBoosts.Info _info)
		{
			if (_info == null)
				return null;

			switch (_info.logic)
			{
				case DataRunBoosts.LogicType.Revive:        return new RunBoostRevive (_info);
				case DataRunBoosts.LogicType.HeadStart:     return new RunBoostHeadStart (_info);
				case DataRunBoosts.LogicType.PowerUpDist:   return new RunBoostPowerUpDist (_info);
				case DataRunBoosts.LogicType.PowerUpTime:   return new RunBoostPowerUpTime (_info);
			}

			return null;
		}
	}



	public class RunBoostRevive : RunBoostLogic
	{
		/// <summary>
		/// Revives left. Stays 1 if the boost is built with a null info.
		/// </summary>
		int count                                       = 1;


		public RunBoostRevive (DataRunBoosts.Info _info) : base (_info)
		{
			if (_info != null)
				count                                   = _info.count;
		}


		/// <summary>
		/// Each call uses one revive and always grants it. Example: with count 2, the first call
		/// leaves 1; the second leaves 0, marks the boost done, notifies and still returns true. A
		/// count of 0 or less in the info ends the boost on the first call.
		/// </summary>
		public override bool CanRevive (RunnerController rc)
		{
			count                                       -= 1;

			if (count <= 0)
			{
				isDone                                  = true;
				NotifyConsumed ();
			}

			return true;
		}
	}



	public class RunBoostHeadStart : RunBoostLogic
	{
		public RunBoostHeadStart (DataRunBoosts.Info _info) : base (_info)
		{

		}


		/// <summary>
		/// Reading the distance is what uses up this boost. The call marks it done and notifies
		/// before returning info.distance.
		/// </summary>
		public override float GetHeadStartDist ()
		{
			if (info == null)
				return 0.0f;

			isDone                                  = true;
			NotifyConsumed ();

			return info.distance;
		}
	}



	public class RunBoostPowerUpDist : RunBoostLogic
	{
		public RunBoostPowerUpDist (DataRunBoosts.Info _info) : base (_info)
		{

		}


		/// <summary>
		/// This multiplier never sets isDone, so IsDone stays false for this boost.
		/// </summary>
		public override float GetPowerUpDistMult ()
		{
			if (info == null)
				return 1.0f;

			return info.mult;
		}
	}



	public class RunBoostPowerUpTime : RunBoostLogic
	{
		public RunBoostPowerUpTime (DataRunBoosts.Info _info) : base (_info)
		{

		}


		/// <summary>
		/// Like the distance boost, this one never marks itself done.
		/// </summary>
		public override float GetPowerUpTimeMult ()
		{
			if (info == null)
				return 1.0f;

			return info.mult;
		}
	}
}
