/*
 * Loadout screen where the player fills colored attack slots. Show rebuilds one card per owned
 * attack, sorted by color, collects the card items and clears every slot container.
 * RobotLoadoutAssign notifications toggle the matching card, RobotLoadoutClick notifications
 * select the displayed attack, and the equip button places the selected attack into a slot. Play
 * is enabled only while every container holds an attack, and it posts RobotLoadoutDone with the
 * attack names ordered by container name.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;


namespace LORVINEX
{
	public class UIRobotLoadout : UIBase
	{
		public UIScrollView cardScroll;
		public GameObject cardSlotPrefab;
		public GameObject cardGrid;
		public UIButton playBtn;
		private InfoRobotAttack activeAttack;
		public UISprite chibiKaiju;

		private AttackDragDropContainer[] containers;

		public UICardDisplay cardDisplay = new UICardDisplay();
		private AttackDragDropItem[] items;
		
		/// <summary>
		/// Listeners are added on enable and removed on disable, so notifications reach this screen
		/// only while it is active.
		/// </summary>
		void OnEnable()
		{
			NotifyMgr notifyMgr = GetNotifyMgr();
			if(notifyMgr != null)
			{
				notifyMgr.AddListener(NotifyType.RobotLoadoutAssign, OnAssignAttack);
				notifyMgr.AddListener(NotifyType.RobotLoadoutClick, OnClickAttack);
			}
		}

		void OnDisable()
		{
			NotifyMgr notifyMgr = GetNotifyMgr();
			if(notifyMgr != null)
			{
				notifyMgr.RemoveListener(NotifyType.RobotLoadoutAssign, OnAssignAttack);
				notifyMgr.RemoveListener(NotifyType.RobotLoadoutClick, OnClickAttack);
			}
		}
		
		public override void Show(Hashtable param)
		{
			base.Show(param);
			FillScrollList();
			if(cardGrid != null)
				items = cardGrid.GetComponentsInChildren<AttackDragDropItem>();
			// Clearing info empties every slot's data for a fresh loadout.
			containers = GetComponentsInChildren<AttackDragDropContainer>();
			if(containers != null)
			{
				foreach (AttackDragDropContainer container in containers) 
				{
					if(container == null)
					{
						continue;
					}
					container.info = null;
				}
			}
			UpdateChibiKaiju();
		}

		public override void OnFinishedShow()
		{
			UpdatePlayBtn();
		}
		
		protected override void OnGainFocus()
		{
			UpdatePlayBtn();
		}

		public void OnPlayBtn()
		{
			Hashtable param = new Hashtable();
			List<string> list = new List<string>();
			// Sorting by GameObject name fixes the order of the list. Empty slots are skipped, so
			// the list can be shorter than the number of slots.
			IEnumerable<AttackDragDropContainer> sorted = containers.OrderBy(t => t.name);
			
			foreach(AttackDragDropContainer container in sorted)
			{
				if(container == null)
				{
					continue;
				}
				if(container.info == null)
				{
					continue;
				}
				list.Add(container.info.name);
			}
			
			param.Add("list", list);
			
			if(GetNotifyMgr() != null)
			{
				GetNotifyMgr().PostNotify(NotifyType.RobotLoadoutDone, this, param);
			}
			Hide();
		}
		
		public void OnEquipBtn()
		{
			if(activeAttack == null)
			{
				return;
			}
			
			// Equips the selected attack into one container of its color: the first empty one, else
			// the first one. An attack already equipped stays where it is.
			AttackDragDropContainer target = null;
			foreach (AttackDragDropContainer container in containers) 
			{
				if(container.color != activeAttack.color)
				{
					continue;
				}
				// For example, with two red slots where the first holds another attack and the
				// second is empty, the second is chosen; if both are full, the first is
				// overwritten.
				if(container.info == activeAttack)
				{
					return;
				}
				if(target == null || (target.info != null && container.info == null))
				{
					target = container;
				}
			}
			if(target != null)
			{
				target.SetAttack(activeAttack);
			}
		}

		public override void OnCancel()
		{
			if(GetGameStateMgr() == null)
			{
				return;
			}
			GetGameStateMgr().SetState("mainmenu");
		}
		
		void UpdatePlayBtn()
		{
			bool isNull = false;
			// A single empty container disables Play; if no containers were found, Play stays
			// enabled.
			if(containers != null)
			{
				foreach (AttackDragDropContainer container in containers) 
				{
					if(container.info == null)
					{
						isNull = true;
						break;
					}
				}
			}
			
			if(playBtn != null)
			{
				playBtn.isEnabled = !isNull;
			}
		}
		
		void FillScrollList()
		{
			if(cardGrid == null)
			{
				return;
			}
			if(cardSlotPrefab == null)
			{
				return;
			}
			UIGrid grid = cardGrid.GetComponent<UIGrid>();
			if(grid == null)
			{
				return;
			}
			
			// Old cards are deleted before the data checks, so missing robot data leaves the grid
			// empty.
			Util.DeleteAllChildren(cardGrid);
			DataRobotMode dataRobotMode = GameMgr.Instance.GetDataRobotMode();
			if(dataRobotMode == null)
			{
				return;
			}
			InfoRobotAttack[] list = dataRobotMode.GetAttackA();
			if(list == null)
			{
				return;
			}
			
			// The first owned attack in color order becomes the selection and fills the card
			// display.
			activeAttack = null;
			
			IEnumerable<InfoRobotAttack> sorted = list.OrderBy(t => t.color);
			
			foreach (InfoRobotAttack attack in sorted) 
			{
				if(!attack.IsOwnedByPlayer())
				{
					continue;
				}
				GameObject slot = NGUITools.AddChild(cardGrid, cardSlotPrefab);
				if(slot == null)
				{
					continue;
				}
				AttackDragDropItem item = slot.GetComponent<AttackDragDropItem>();
				if(item != null)
				{
					item.info = attack;
				}
				
				GameObject icon = Util.Find(slot, "CardSlotIcon");
				if(icon != null)
				{
					UISprite sprite = icon.GetComponent<UISprite>();
					if(sprite == null)
					{
						// A slot whose icon has no sprite skips the color setup and is never
						// picked as the selection, but it stays in the grid.
						continue;
					}
					sprite.spriteName = attack.icon;
				}
				
				GameObject colorObj = Util.Find(slot, "CardSlotColor");
				if(colorObj != null)
				{
					// Hides every color child, then shows only the child named by GetColorString.
					foreach (Transform t in colorObj.transform)
					{
						if(t == null || t.gameObject == null)
						{
							continue;
						}
					NGUITools.SetActive(t.gameObject, false);
					}
					GameObject go = Util.Find(colorObj, attack.GetColorString());
					NGUITools.SetActive(go, true);
				}
				
				if(activeAttack == null)
				{
					activeAttack = attack;
				}
			}
			
			if(cardScroll != null)
			{
				cardScroll.ResetPosition();
			}
			grid.repositionNow = true;
			
			if(activeAttack != null && cardDisplay != null)
			{
				cardDisplay.Fill(activeAttack);
			}		
		}

		void UpdateChibiKaiju()
		{
			if(chibiKaiju == null)
			{
				return;
			}
			GameStateMgr stateMgr = GetGameStateMgr();
			if(stateMgr == null)
			{
				return;
			}
			// The state registered as "robot" must be a GSRobot, or this cast throws.
			GSRobot state = (GSRobot)stateMgr.GetGameState("robot");
			if(state == null)
			{
				return;
			}
			DataRobotFight fight = state.GetDataFight();
			if(fight == null)
			{
				return;
			}
			if(chibiKaiju != null && !string.IsNullOrEmpty(fight.spriteChibi))
			{
				chibiKaiju.spriteName = fight.spriteChibi;
			}
				
		}

		public void OnAssignAttack(Notify n)
		{
			if(n == null || n.data == null)
			{
				return;
			}
			if(!n.data.ContainsKey("attackinfo"))
			{
				return;
			}
			if(items == null)
			{
				return;
			}
			
			// A notification without an "assigned" key counts as an assignment, so the card is
			// toggled with false.
			bool assigned = true;
			if(n.data.ContainsKey("assigned"))
			{
				assigned = (bool)(n.data["assigned"]);
			}
			
			InfoRobotAttack info = (InfoRobotAttack)n.data["attackinfo"];
			if(info == null)
			{
				return;
			}
			foreach (AttackDragDropItem item in items)
			{
				if(item == null)
				{
					continue;
				}
				if(item.info == null)
					continue;
				// Cards are matched by attack name, and only the first match is toggled.
				if(item.info.name == info.name)
				{
					item.Toggle(!assigned);
					break;
				}
			}
			// UpdatePlayBtn runs through Invoke with a 0.001 s delay, so it reads the containers
			// at a later point instead of during this call.
			Invoke("UpdatePlayBtn", 0.001f);
		}

		public void OnClickAttack(Notify n)
		{
			if(n == null || n.data == null)
			{
				return;
			}
			if(!n.data.ContainsKey("attackinfo"))
			{
				return;
			}
			if(!n.data.ContainsKey("gameobject"))
			{
				return;
			}
			
			InfoRobotAttack info = (InfoRobotAttack)n.data["attackinfo"];
			if(info == null)
			{
				return;
			}
			if(cardDisplay == null)
			{
				return;
			}
			// A click only changes the selection and the card display; it does not equip the
			// attack.
			activeAttack = info;
			cardDisplay.Fill(activeAttack);
		}
	}
}
