// The tutorials of the first run and the first fight: their holders (each registers itself with the
// TutorialMgr) and steps, and the run scene's triggers.
using UnityEngine;

namespace LORVINEX.Host
{
	public static class TutorialScene
	{
		/// <summary>
		/// _DataRobotTutorial, started by the first fight (level 0): an attack with only Attack1
		/// usable, then a few seconds of advice.
		/// </summary>
		public static void BuildRobot(GameMgr game)
		{
			GameObject holder = Make.Child<TutorialHolder>(null, "_DataRobotTutorial").gameObject;
			InfoTutorialStep attack = Step(holder, "TapAttack", "Tutorial/Robot_Attack", "TutorialRobotDone");
			attack.onlyActiveUIWidgets = "Attack1";
			attack.waitForNotify = NotifyType.RobotAttackSelected;
			Step(holder, "KeepFighting", "Tutorial/Robot_Fight", "TutorialRobotDone").waitForSeconds = 3f;
		}

		/// <summary>
		/// _DataRunTutorial in the run scene, and its section, played first in every city until
		/// the section's SetPrefsTrigger sets TutorialRunDone. The section's first trigger starts the
		/// steps (a paused "tap to jump"), its second one moves them on.
		/// </summary>
		public static void BuildRun(GameObject mode)
		{
			GameObject holder = Make.Child<TutorialHolder>(mode, "_DataRunTutorial").gameObject;
			InfoTutorialStep jump = Step(holder, "Jump", "Tutorial/Run_Jump", "TutorialRunDone");
			jump.uiGroup = "Tap";
			jump.uiLabel2 = "Tutorial/Run_Tap";
			jump.waitForTap = true;
			jump.pauseGame = true;
			Step(holder, "Coins", "Tutorial/Run_Coins", "TutorialRunDone");
			InfoTutorialStep done = Step(holder, "Done", "Tutorial/Run_Done", "TutorialRunDone");
			done.waitForSeconds = 2f;
			done.sendNotifTypeOnDone = NotifyType.RunGroundTutorialDone;

			// 20 wide like the run's sections, on its own ground.
			GameObject section = Make.Child(mode, "SectionTutorial00");
			section.tag = "Section";
			Make.Box(section, 20f, 10f, 4f, true);
			section.AddComponent<SectionTutorialText>().text = "Tutorial/Run_Section";
			GameObject ground = Make.Child(section, "Ground");
			ground.tag = "Ground";
			Make.Box(ground, 20f, 1f, -0.5f, false);
			Trigger<TutorialTrigger>(section, "TutorialStart", -4f).tutorialName = holder.name;
			Trigger<TutorialTrigger>(section, "TutorialNext", 2f);
			SetPrefsTrigger end = Trigger<SetPrefsTrigger>(section, "TutorialEnd", 8f);
			end.prefsName = "TutorialRunDone";
			end.intValue = 1;
			section.SetActive(false);

			InfoProcPart part = new InfoProcPart();
			part.random = false;
			part.space = new MinMaxF(0f, 0f);
			part.obstacleNames = section.name;
			foreach (DataProcHolder city in mode.GetComponentsInChildren<DataProcHolder>(true))
			{
				DataProcSections sections = Make.Child<DataProcSections>(city.gameObject, "GroundTutorial");
				sections.plane = RunnerPlane.Ground;
				sections.prefsIgnoreFlag = "TutorialRunDone";
				sections.parts = new InfoProcPart[] { part };
				GameObject[] set = new GameObject[city.dataSet.Length + 1];
				set[0] = sections.gameObject;
				city.dataSet.CopyTo(set, 1);
				city.dataSet = set;
			}
		}

		// A trigger across the runner's way, x from its section's middle.
		private static T Trigger<T>(GameObject section, string name, float x) where T : Component
		{
			T trigger = Make.Child<T>(section, name);
			trigger.transform.localPosition = new Vector3(x, 0f, 0f);
			Make.Box(trigger.gameObject, 1f, 4f, 2f, true);
			return trigger;
		}

		/// <summary>
		/// A step showing label1 in UITutorial's box, chained after the holder's last step.
		/// </summary>
		private static InfoTutorialStep Step(GameObject holder, string name, string label1, string doneFlag)
		{
			int count = holder.transform.childCount;
			TutorialStep step = Make.Child<TutorialStep>(holder, name);
			if (count > 0)
			{
				holder.transform.GetChild(count - 1).GetComponent<TutorialStep>().next = step;
			}
			step.info = new InfoTutorialStep();
			step.info.uiName = "UITutorial";
			step.info.uiGroup = "Box";
			step.info.uiLabel1 = label1;
			step.info.prefsDoneFlag = doneFlag;
			return step.info;
		}
	}
}
