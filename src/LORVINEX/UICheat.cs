/*
 * Builds a debug menu at startup by cloning a template button under a grid, one button per cheat
 * action. Each click reaches its handler through UIEventListener. Handlers change user data
 * (runner choices, gem and coin balances, debug flags), switch game state, or show a UI. Buttons
 * made in loops are also kept in per-category lists, so a shared handler can tell which entry was
 * clicked from the button's position in its list. OnShowUI instead reads the UI name back from the
 * button's caption. The grid and scroll view are laid out again after building and each time the
 * menu finishes showing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LORVINEX {
	public class UICheat : UIBase {
		public GameObject buttonSource;
		public UIGrid grid;
		public UIScrollView scrollView;

		GameObject goGrid;
		/// <summary>
		/// Filled in creation order, so a button's index here equals the episode number in its
		/// caption, which OnPlayRun relies on.
		/// </summary>
		List<GameObject> listPlayRun = new List<GameObject>();
		List<GameObject> listShowUI = new List<GameObject>();
		/// <summary>
		/// Null fights are skipped when filling this list, so an index here counts only non-null
		/// fights.
		/// </summary>
		List<GameObject> listRobotFight = new List<GameObject>();

		/// <summary>
		/// Set at the very end of Start, after every button is built; the gem and coin handlers do
		/// nothing while it is null.
		/// </summary>
		UserDataMgr userDataMgr;

		public override void Start () {
			base.Start();

			Util.Log("CheatStart");

			if(grid!=null) {
				goGrid = grid.gameObject;
			}

			// Buttons are built only when a grid is assigned; without one, Start still resets the
			// scroll view and fetches user data.
			if(goGrid!=null && grid!=null) {
				// Each cell is the template size plus a 2-pixel gap: a 160x40 widget gives 162x42
				// cells.
				UIWidget src = buttonSource.GetComponent<UIWidget>();
				if(src!=null) {
					grid.cellWidth = src.width+2;
					grid.cellHeight = src.height+2;
				}

				AddButton("Use Red Star", OnRedStar);
				AddButton("Use Blue Spade", OnBlueSpade);
				AddButton("Use Pink Heart", OnPinkHeart);
				AddButton("Use Yellow Diamond", OnYellowDiamond);
				AddButton("Use Green Clover", OnGreenClover);

				AddButton("Use Jet", OnJet);
				AddButton("Use Lion", OnLion);
				AddButton("Use Eagle", OnEagle);
				AddButton("Use Bike", OnBike);
				AddButton("Use Tank", OnTank);

				AddButton("Toggle Goals Debug", OnGoalsDebug);
				AddButton("Add Gems 10", OnAddGems10);
				AddButton("Add Gems 100", OnAddGems100);
				AddButton("Sub Gems 10", OnSubGems10);
				AddButton("Sub Gems 100", OnSubGems100);
				AddButton("Add Coins 100", OnAddCoins100);
				AddButton("Add Coins 1000", OnAddCoins1000);
				AddButton("Sub Coins 100", OnSubCoins100);
				AddButton("Sub Coins 1000", OnSubCoins1000);

				AddButton("Main Menu State", OnMainMenuState);
				AddButton("Run State", OnRunState);

				AddButton("Level Up", OnLevelUp);
				AddButton("Toggle Debug Display", OnToggleDebugDisplay);

				// One button per non-null fight, captioned with its kaijuName; all share
				// OnRobotFight.
				DataRobotFight[] listKaiju = GSRobot.GetFights();
				for(int i=0; i<listKaiju.Length; i++) {
					DataRobotFight kaiju = listKaiju[i];
					if(kaiju==null) continue;

					GameObject go = AddButton("Robot Fight "+kaiju.kaijuName, OnRobotFight);
					listRobotFight.Add(go);
				}

				DataRunMode dataRunMode = GameMgr.Instance.GetDataRunMode();
				// The truth test skips the episode buttons when no run-mode data is available.
				// With three infos, buttons "Play Run Ep 0" to "Play Run Ep 2" are added.
				if(dataRunMode) {
					int numInfos = dataRunMode.infos.Length;
					for(int i=0; i<numInfos; i++) {
						GameObject go = AddButton("Play Run Ep "+i, OnPlayRun);
						listPlayRun.Add(go);
					}
				}

				UIMgr uiMgr = GetUIMgr();
				if(uiMgr!=null) {
					// Captions are "Show " plus each uiSet key; OnShowUI strips that prefix to get
					// the key back.
					foreach(string uiName in uiMgr.uiSet.Keys) {
						GameObject go = AddButton("Show "+uiName, OnShowUI);
						listShowUI.Add(go);
					}
				}

				AddButton("Reset Save Data", OnResetSaveData);
			}

			// Done after all buttons are added; repositionNow makes the grid lay out its new
			// children.
			if(scrollView!=null) {
				scrollView.ResetPosition();
			}
			if(grid) {
				grid.repositionNow = true;
			}

			userDataMgr = GameMgr.GetUDM();
		}

		void Update () {
		}

		/// <summary>
		/// Repeats the layout reset from Start each time the menu finishes showing, so the list
		/// starts again from its top position.
		/// </summary>
		public override void OnFinishedShow ()
		{
			base.OnFinishedShow ();
			if(scrollView!=null) {
				scrollView.ResetPosition();
			}
			if(grid) {
				grid.repositionNow = true;
			}
		}

		/// <summary>
		/// Clones buttonSource under the grid, activates it, adds onClick to its click listener and
		/// writes text into the child "Label". Returns the clone, or null when the grid, template
		/// or clone is missing.
		/// </summary>
		GameObject AddButton(string text, UIEventListener.VoidDelegate onClick) {
			if(!goGrid || !buttonSource) return null;

			GameObject go = NGUITools.AddChild(goGrid, buttonSource);
			if(!go) return null;

			// The clone keeps the template's active state, so it is activated here.
			NGUITools.SetActive(go, true);

			UIEventListener listener = UIEventListener.Get(go);
			// += adds this handler to any already on the listener.
			listener.onClick += onClick;

			Transform tr = go.transform.Find("Label");
			if(tr && tr.gameObject) {
				UILabel label = tr.gameObject.GetComponent<UILabel>();
				if(label) {
					label.text = text;
				}
			}
			return go;
		}

		public void OnAddGems10(GameObject go) {
			if(userDataMgr!=null) {
				userDataMgr.BoughtGems(10);
			}
		}

		public void OnAddGems100(GameObject go) {
			if(userDataMgr!=null) {
				userDataMgr.BoughtGems(100);
			}
		}

		/// <summary>
		/// Subtraction reuses BoughtGems with a negative amount, as the coin subtract handlers do
		/// with BoughtCoins.
		/// </summary>
		public void OnSubGems10(GameObject go) {
			if(userDataMgr!=null) {
				userDataMgr.BoughtGems(-10);
			}
		}

		public void OnSubGems100(GameObject go) {
			if(userDataMgr!=null) {
				userDataMgr.BoughtGems(-100);
			}
		}

		public void OnAddCoins100(GameObject go) {
			if(userDataMgr!=null) {
				userDataMgr.BoughtCoins(100);
			}
		}

		public void OnAddCoins1000(GameObject go) {
			if(userDataMgr!=null) {
				userDataMgr.BoughtCoins(1000);
			}
		}

		public void OnSubCoins100(GameObject go) {
			if(userDataMgr!=null) {
				userDataMgr.BoughtCoins(-100);
			}
		}

		public void OnSubCoins1000(GameObject go) {
			if(userDataMgr!=null) {
				userDataMgr.BoughtCoins(-1000);
			}
		}

		public void OnPlayRun(GameObject go) {
			// Finds the clicked button by reference; its index becomes the run level to play.
			int numBtn = listPlayRun.Count;
			for(int i=0; i<numBtn; i++) {
				if(listPlayRun[i]==go) {
					UIMgr uiMgr = GetUIMgr();
					if(uiMgr!=null) {
						uiMgr.HideActiveUI();
					}

					// The index is saved before the state change, so it is already in place when
					// prerun is entered; clicking "Play Run Ep 2" stores 2.
					GameMgr.GetUDM().SetInt("RunCurrentLevel", i);
					GetGameStateMgr().SetState("prerun");
					break;
				}
			}
		}

		/// <summary>
		/// Gets the UI name from the caption: "Show UIShop" becomes "UIShop". Each missing piece
		/// along the way ends the handler quietly.
		/// </summary>
		public void OnShowUI(GameObject go) {
			if(!go) return;

			Transform tr = go.transform.Find("Label");
			if(!tr) return;

			if(!tr.gameObject) return;

			UILabel label = tr.gameObject.GetComponent<UILabel>();
			if(!label) return;

			string uiName = label.text.Replace("Show ", string.Empty);

			UIMgr uiMgr = GetUIMgr();
			if(uiMgr!=null) {
				// The active UI is hidden first so only the chosen one is visible.
				uiMgr.HideActiveUI();
				uiMgr.ShowUI(uiName);
			}
		}

		public void OnResetSaveData(GameObject go) {
			if(GetUserDataMgr()!=null) {
				GetUserDataMgr().ResetSaveData();
			}
		}

		/// <summary>
		/// Each of the five ground handlers stores a fixed name under CurrentRunnerGround,
		/// replacing the previous choice; the five sky handlers do the same under CurrentRunnerSky.
		/// </summary>
		public void OnRedStar(GameObject go) {
			GameMgr.GetUDM().SetString("CurrentRunnerGround", "RedStar");
		}

		public void OnBlueSpade(GameObject go) {
			GameMgr.GetUDM().SetString("CurrentRunnerGround", "BlueSpade");
		}

		public void OnPinkHeart(GameObject go) {
			GameMgr.GetUDM().SetString("CurrentRunnerGround", "PinkHeart");
		}

		public void OnYellowDiamond(GameObject go) {
			GameMgr.GetUDM().SetString("CurrentRunnerGround", "YellowDiamond");
		}

		public void OnGreenClover(GameObject go) {
			GameMgr.GetUDM().SetString("CurrentRunnerGround", "GreenClover");
		}

		public void OnJet(GameObject go) {
			GameMgr.GetUDM().SetString("CurrentRunnerSky", "Jet");
		}

		public void OnBike(GameObject go) {
			GameMgr.GetUDM().SetString("CurrentRunnerSky", "Bike");
		}

		public void OnLion(GameObject go) {
			GameMgr.GetUDM().SetString("CurrentRunnerSky", "Lion");
		}

		public void OnTank(GameObject go) {
			GameMgr.GetUDM().SetString("CurrentRunnerSky", "Tank");
		}

		public void OnEagle(GameObject go) {
			GameMgr.GetUDM().SetString("CurrentRunnerSky", "Eagle");
		}

		/// <summary>
		/// Hides the active UI, then switches to mainmenu; OnRunState does the same for prerun.
		/// </summary>
		public void OnMainMenuState(GameObject go) {
			GetUIMgr().HideActiveUI();
			GetGameStateMgr().SetState("mainmenu");
		}

		public void OnRunState(GameObject go) {
			GetUIMgr().HideActiveUI();
			GetGameStateMgr().SetState("prerun");
		}

		/// <summary>
		/// Uses the same lookup as OnPlayRun, but over listRobotFight. The matching index is stored
		/// as RobotCurrentLevel before the prerobot state starts.
		/// </summary>
		public void OnRobotFight(GameObject go) {
			int size = listRobotFight.Count;
			for(int i=0; i<size; i++) {
				if(listRobotFight[i]!=go) continue;
				UIMgr uiMgr = GetUIMgr();
				if(uiMgr!=null) {
					uiMgr.HideActiveUI();
				}
				GameMgr.GetUDM().SetInt("RobotCurrentLevel", i);
				GetGameStateMgr().SetState("prerobot");
				break;
			}
		}

		public void OnGoalsDebug(GameObject go) {
			if(GetAchievementMgr()!=null) {
				GetAchievementMgr().ToggleGoalsDebug();
			}
		}
		/// <summary>
		/// Shows UILevelUp without hiding the active UI, unlike the state and episode handlers.
		/// </summary>
		public void OnLevelUp(GameObject go) {
			GetUIMgr().ShowUI("UILevelUp");
		}

		/// <summary>
		/// Takes no GameObject, so it is not one of the handlers wired by AddButton; it only hides
		/// this menu.
		/// </summary>
		public void OnBackButton() {
			Hide();
		}

		public void OnToggleDebugDisplay(GameObject go) {
			GameMgr.GetUDM().ToggleBool("EnableDebugDisplay");
		}
	}
}
