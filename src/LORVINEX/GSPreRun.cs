using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// "prerun": loads the run scene and its prefabs with the PreRunLoader on the GameMgr object,
	/// then enters "run".
	/// </summary>
	public class GSPreRun : GameState
	{
		private PreRunLoader loader;

		public GSPreRun() : base()
		{
		}

		public override void Enter()
		{
			base.Enter();

			GameObject go = GameMgr.Instance.gameObject;
			loader = go.GetComponent<PreRunLoader>();
			if (loader == null)
			{
				loader = go.AddComponent<PreRunLoader>();
			}
			loader.Load();
		}

		public override void Update()
		{
			base.Update();

			if (loader != null && loader.IsDone())
			{
				SwitchToGameState("run");
			}
		}
	}
}
