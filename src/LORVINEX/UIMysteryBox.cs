/*
 * Shows the mystery box reward screen and grants its prize. Show puts the state machine back to
 * Close, then fills the shared prize in one of two ways: it starts a server request, which is
 * answered through OnPrizeRetrieveSuccess or OnPrizeRetrieveFail, or it rolls a prize locally from
 * DataBoxPrize. A tap on the box goes to Open when prizeFilled is set and to Wait otherwise, and
 * Wait checks every half second until the prize is ready. Open ignores input for one second, after
 * which any touch or key moves to Exit. Exit credits coins or gems, hides the screen and chooses
 * the next screen to show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using LORVINEX.GA;

namespace LORVINEX
{
	/// <summary>
	/// Post-run mystery box screen, driven by a four-state FSM: Close, Wait, Open, Exit. The prize
	/// comes from the server when the "LanteviaCallsEnabled" pref is "true", otherwise it is rolled
	/// locally.
	/// </summary>
	public class UIMysteryBox : UIBase
	{
		/// <summary>
		/// Serialized so the coin and gem templates can be set in the inspector. GeneratePrizeLocal
		/// copies type, icon and texts from a template and takes only the amount from the roll.
		/// </summary>
		[System.Serializable]
		public class PrizeData
		{
			public PrizeType type;
			public int amount;
			public string iconName;
			public string locName;
			public string locDesc;

			public PrizeData()
			{

			}
			/// <summary>
			/// Clears every field except iconName, so the previous icon stays until the next fill
			/// overwrites it.
			/// </summary>
			public void Reset()
			{
				type = PrizeType.None;
				amount = 0;
				locName = string.Empty;
				locDesc = string.Empty;
			}
		}

		public string textWaitSMS;
		public UILabel labelPrize;
		public UILabel labelDesc;
		public UILabel labelDesc2;
		public UILabel labelWaiting;
		public UILabel labelTapOpen;
		public UISprite spriteReward;
		public UIWidget groupOpen;
		public UIWidget groupClose;
		public UITexture textureReward;
		public PrizeData prizeCoins;
		public PrizeData prizeGems;
		public string urlTOC;
		
		/// <summary>
		/// Shared by all four state handlers and stepped from Update every frame.
		/// </summary>
		private FSM fsm = new FSM();
		private PrizeData prize = new PrizeData();
		/// <summary>
		/// A single timer is reused by every state: each Enter handler sets its own limit (1 s in
		/// Close and Open, 0.5 s in Wait) and resets it.
		/// </summary>
		private Counter delay = new Counter(0.5f);
		/// <summary>
		/// Set only once prize holds a complete prize. OnBoxClick, WaitUpdate and GivePrize all
		/// test it, so the box cannot open or pay out before that.
		/// </summary>
		private bool prizeFilled;
		
		private void Update()
		{
			fsm.Update();
		}

		public override void Show(Hashtable param)
		{
			base.Show(param);
			InitFSM();

			// The pref must equal the exact string "true". A missing key reads as empty and falls
			// through to the local roll.
			if(PlayerPrefs.GetString("LanteviaCallsEnabled") == "true")
			{
				GeneratePrizeServer();
			}
			else
			{
				GeneratePrizeLocal();
			}
		}

		private void Reset()
		{
			prize.Reset();
			prizeFilled = false;
		}

		///<summary>
		/// Initialize the FSM.
		///</summary>
		private void InitFSM()
		{
			// The first Show adds the four states. Later shows find them already present and only
			// set Close again, so CloseEnter runs on every show.
			if(fsm.IsEmpty())
			{
				fsm.AddState("Close", new FSMStateEventDg(CloseEnter), new FSMStateEventDg(CloseUpdate), null, true);
				fsm.AddState("Wait", new FSMStateEventDg(WaitEnter), new FSMStateEventDg(WaitUpdate), null, false);
				fsm.AddState("Open", new FSMStateEventDg(OpenEnter), new FSMStateEventDg(OpenUpdate), null, false);
				fsm.AddState("Exit", new FSMStateEventDg(ExitEnter), new FSMStateEventDg(ExitUpdate), null, false);
			}
			else
			{
				fsm.SetState("Close", true);
			}
		}

		private void GeneratePrizeServer()
		{
			prize.Reset();
			prizeFilled = false;
			// Clearing prizeFilled first stops a tap from opening the box on an old prize while
			// the request is pending.
			StartCoroutine("GeneratePrize");
		}

		private IEnumerator GeneratePrize()
		{
			// The request is keyed by the stored UserMIN, or by an empty string if none is stored.
			// The coroutine itself reads no result: it only waits in 3 s steps until the manager
			// reports no pending requests.
			TorrobexPlatformMgr.Instance.apiRetrieveLanteviaReward(GameMgr.GetUDM().GetString("UserMIN", string.Empty));
			while(TorrobexPlatformMgr.Instance.hasPendingRequests())
			{
				yield return new WaitForSeconds(3.0f);
			}
		}
		
		public void OnPrizeRetrieveFail()
		{
			// Shows the failure screen but leaves prizeFilled false, so a box that was already
			// tapped stays in Wait.
			UIMgr uiMgr = GameMgr.Instance.GetUIMgr();
			uiMgr.ShowUI("UISubscriptionFailed");
		}
		
		public void OnPrizeRetrieveSuccess()
		{
			string prizeCode = TorrobexPlatformMgr.Instance.prizeCode;
			// A real prize is marked Physical and uses its code as both icon and name, with the
			// description taken from the user data. Physical is neither Gems nor Coins, so
			// GivePrize credits nothing for it. Any other outcome falls back to a local roll.
			if (TorrobexPlatformMgr.Instance.isRealPrize) 
			{
				UserDataMgr udm = GameMgr.GetUDM();
				prize.type = PrizeType.Physical;
				prize.iconName = prizeCode;
				prize.locName = prizeCode;
				prize.locDesc = udm.GetPrizeName(prizeCode);
				
				
				// The picture loads asynchronously while prizeFilled is set at once, so the box
				// can open before the texture arrives.
				SetPrizeImage(prizeCode);
				prizeFilled = true;
				
			}
			else
			{
				GeneratePrizeLocal();
			}

		}

		private void SetPrizeImage(string code)
		{
			StartCoroutine(LoadPrizePicture(code, PrizePictureCallback));
		}

		private void GeneratePrizeLocal()
		{
			prize.Reset();
			prizeFilled = false;

			// A null roll leaves prizeFilled false, so the box keeps waiting. A roll of any type
			// other than Coins or Gems still sets prizeFilled with type left at None, and opening
			// that box grants nothing.
			DataBoxPrize.PrizeResult result = DataBoxPrize.GetRandomPrize();
			if(result != null)
			{
				if(result.type == PrizeType.Coins)
				{
					prize.amount = result.amount;
					
					prize.type = prizeCoins.type;
					prize.iconName = prizeCoins.iconName;
					prize.locName = prizeCoins.locName;
					prize.locDesc = prizeCoins.locDesc;
				}
				else if(result.type == PrizeType.Gems)
				{
					prize.amount = result.amount;
					
					prize.type = prizeGems.type;
					prize.iconName = prizeGems.iconName;
					prize.locName = prizeGems.locName;
					prize.locDesc = prizeGems.locDesc;
				}
				prizeFilled = true;
			}
		}

		private void GivePrize()
		{
			// Only Gems and Coins credit anything; Physical and None return without effect.
			if(!prizeFilled)
			{
				return;
			}
			if(prize.type == PrizeType.Gems)
			{
				GameMgr.GetUDM().EarnedGems(prize.amount);
			}
			else if(prize.type == PrizeType.Coins)
			{
				GameMgr.GetUDM().EarnedCoins(prize.amount);
			}
		}

		public void UpdateBoxUI()
		{
			// Used for server prizes: fixed texts replace the amount-based ones, and the second
			// description line is hidden.
			labelPrize.text = "You just won a special prize!";
			ChangeSpriteReward(TorrobexPlatformMgr.Instance.prizeCode);
			labelDesc.text = "You'll receive a text from 2600.\nEnjoy!";
			NGUITools.SetActive(labelDesc2.gameObject, false);
			
		}

		public void ChangeSpriteReward(string code)
		{
			spriteReward.spriteName = "UI_MB_prize";
		}

		private IEnumerator LoadPrizePicture(string code, LoadPictureCallback callback)
		{
			Texture texture = null;
			InfoPrize info = DataPrize.GetByCode(code);

			if(info != null && System.IO.File.Exists(info.icon))
			{
				System.Uri uri = new System.Uri(info.icon);
				Util.Log("Getting prize texture from: " + uri.AbsoluteUri);

				WWW www = new WWW(uri.AbsoluteUri);
				yield return www;
				texture = www.texture;

				callback(texture);
			}
			else
			{
				Util.LogWarning("Cannot find InfoPrize for code " + code);
			}
		}
		
		private delegate void LoadPictureCallback(Texture texture);
		
		private void PrizePictureCallback(Texture texture)
		{
			// A null texture leaves textureReward untouched.
			if(texture == null)
			{
				TorrobexPlatformMgr.Instance.torrobexConsole.LogWarning("Prize texture not found");
				return;
			}
			textureReward.mainTexture = texture;
			NGUITools.SetActive(textureReward.gameObject, true);
		}

		public void OnBoxClick()
		{
			// With a prize ready, two analytics events are sent before opening: a generic run
			// event, then one carrying the prize name and amount. Otherwise Wait shows the waiting
			// label until the prize arrives.
			if(prizeFilled)
			{
				GA.Analytics.EventDataBegin();
				GA.Analytics.EventSetName("run");
				GA.Analytics.EventAddData("mysterybox.opened", string.Empty);
				GA.Analytics.EventDataEnd();
				
				GA.Analytics.EventDataBegin();
				GA.Analytics.EventSetName("run.mysterybox.opened");
				GA.Analytics.EventAddData("prize", prize.locName);
				GA.Analytics.EventAddData("amount", prize.amount.ToString());
				GA.Analytics.EventDataEnd();
				fsm.SetState("Open", false);
			}
			else
			{
				fsm.SetState("Wait", false);
			}
		}
		
		
		public void OnTOCHyperlink() 
		{
			if(GetUIMgr() != null)
			{
				Hashtable param = new Hashtable();
				param.Add("url", "http://terms.example/LORVINEX/termsandconditions.html");
				GetUIMgr().ShowUI("UIWebView", param);
			}	
		}
		
		private void CloseEnter()
		{
			if(groupOpen != null)
			{
				NGUITools.SetActive(groupOpen.gameObject, false);
			}
			if(groupClose != null)
			{
				NGUITools.SetActive(groupClose.gameObject, true);
			}
			if(labelWaiting != null)
			{
				NGUITools.SetActive(labelWaiting.gameObject, false);
			}
			if(labelTapOpen != null)
			{
				NGUITools.SetActive(labelTapOpen.gameObject, true);
			}
			// CloseUpdate never reads this timer, so Close is left only through OnBoxClick.
			delay.SetLimit(1.0f);
			delay.Reset();
		}

		private void CloseUpdate() {}

		private void WaitEnter()
		{
			if(labelWaiting != null)
			{
				NGUITools.SetActive(labelWaiting.gameObject, true);
			}
			if(labelTapOpen != null)
			{
				NGUITools.SetActive(labelTapOpen.gameObject, false);
			}
			delay.SetLimit(0.5f);
			delay.Reset();
		}

		private void WaitUpdate()
		{
			// Unscaled time keeps this timer running even when the time scale is zero.
			delay.Update(Time.unscaledDeltaTime);
			if(!delay.IsReady())
			{
				return;
			}
			// The prize is checked only once per 0.5 s window; for example, a prize that arrives
			// 0.2 s into a window is shown 0.3 s later.
			delay.Reset();
			if(prizeFilled)
			{
				fsm.SetState("Open", false);
			}
		}

		private void OpenEnter()
		{
			if(groupOpen != null)
			{
				NGUITools.SetActive(groupOpen.gameObject, true);
			}
			if(groupClose != null)
			{
				NGUITools.SetActive(groupClose.gameObject, false);
			}
			// The text set is chosen by the server flag, not by prize.type, so a local fallback
			// after a server reply with no real prize uses the amount texts.
			if(TorrobexPlatformMgr.Instance.isRealPrize)
			{
				UpdateBoxUI();
			}
			else
			{

				if(spriteReward != null)
				{
					spriteReward.spriteName = prize.iconName;
				}
				
				NGUITools.SetActive(spriteReward.gameObject, true);
				NGUITools.SetActive(textureReward.gameObject, false);
				NGUITools.SetActive(labelDesc2.gameObject, true);
				
				labelPrize.text = "You won " + prize.locName;
				labelDesc.text = "You just won " + prize.amount + " " + prize.locName + "!";
				labelDesc2.text = "[000000]Keep running to earn more rewards![-]";
			}


			// Input during the first second after opening is ignored; OpenUpdate waits for this
			// delay before checking touches or keys.
			delay.SetLimit(1.0f);
			delay.Reset();
		}

		private void OpenUpdate()
		{
			delay.Update(Time.unscaledDeltaTime);
			if(!delay.IsReady())
			{
				return;
			}
			// Any touch, or any key held after the delay, moves to Exit, which does all its work
			// on entry.
			if(Input.touchCount > 0 || Input.anyKey)
			{
				fsm.SetState("Exit", false);
			}
		}

		private void ExitEnter()
		{
			// Credits the prize before the screen is hidden.
			GivePrize();
			GetUIMgr().HideUI("UIMysteryBox");

			if(TorrobexPlatformMgr.Instance.isRealPrize)
			{
				StartCoroutine(CheckRatingCR());
			}
			
			DailyReward reward = GameMgr.Instance.GetDailyReward();

			Debug.LogError("is level comp:" + GetAchievementMgr().IsLevelComplete(-1));
			
			// Only one follow-up screen is shown, in this order of priority: level up, then a
			// pending daily reward, then the run summary.
			if(GetAchievementMgr().IsLevelComplete(-1))
			{
				GetUIMgr().ShowUI("UILevelUp");
			}
			
			else if(reward.Exists())
			{
				reward.Show();
			}
			
			else
			{
				Hashtable param = new Hashtable();
				param.Add("iswin", false);

				
				TorrobexPlatformMgr.Instance.RunSummaryWindow.transform.localPosition = new Vector3(-5000.0f, -500.0f, 0.0f);
				GetUIMgr().ShowUI("UIRunSummary", param);
				TorrobexPlatformMgr.Instance.checkDataSavedBeforeRunSummary();
				
			}
		}
		
		private IEnumerator CheckRatingCR()
		{
			// Waits 0.5 s, then shows the first rating prompt only if the user data allows it.
			yield return new WaitForSeconds(0.5f);
			if(UserDataMgr.RateCanShow())
			{	
				UIMgr uiMgr = GetUIMgr();
				if(uiMgr != null)
				{
					uiMgr.ShowUI("UIRatingPrompt1");
				}
			}
		}

		private void ExitUpdate() {}
	}
}
