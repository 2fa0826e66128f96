/*
 * Binds one store row to the entry of the "Store" ResourcesStore asset selected by iapID. It fills
 * the gem price for Convert entries and enables the buy button only when the saved gem total
 * covers that price. Clicks are forwarded to the parent UI, and StoreBuySuccess notifications
 * recheck the button.
 */
using UnityEngine;

namespace LORVINEX
{
    public class UIIAPItem : ALTBehaviour
    {
		public string 	iapID;
        public UILabel 	lblName;
        public UILabel 	lblDescription;
        public UILabel 	lblPrice;
        public UIButton btnBuy;
		public UIBase   parentUI;


		public void InitLabels()
        {
			ResourcesStore store = Resources.Load<ResourcesStore>("Store");
			if(store == null)
			{
				return;
			}

			ResourcesStore.Info info = null;
			
			// The first entry whose idIAP matches iapID is used; with no match, the labels and the
			// button are left unchanged.
			foreach(ResourcesStore.Info i in store.infos)
			{
				if(Util.StringCompare(i.idIAP, iapID, false) != 0) continue;

				info = i;
				break;
			}

			if(info == null)
			{
				return;
			}

			if(info.type == ResourcesStore.Type.Convert)
			{
				if(lblPrice != null)
				{
					lblPrice.text = info.numGems.ToString() + "(g)";
				}
			}

			// The button check runs 0.01 s later through Invoke by method name.
			Invoke("RefreshBuyButton", 0.01f);
        }

		private void RefreshBuyButton()
		{
            if (btnBuy == null)
            {
                return;
            }


			ResourcesStore store = Resources.Load<ResourcesStore>("Store");
			if(store == null)
			{
				return;
			}
			
			ResourcesStore.Info info = null;
			
			foreach(ResourcesStore.Info i in store.infos)
			{
				if(Util.StringCompare(i.idIAP, iapID, false) != 0) continue;

				info = i;
				break;
			}

			if(info == null)
			{
				return;
			}
			
			if(info.type == ResourcesStore.Type.Convert)
			{
				// A cost of 50 with 30 saved gems disables the button, while a cost of 30 enables
				// it; non-Convert entries never change it.
				if(info.numGems > GameMgr.GetUDM().GetInt("TotalGems", 0))
				{
					btnBuy.isEnabled = false;
				}
				else
				{
					btnBuy.isEnabled = true;
				}
			}
		}

        public void OnBuySuccess(Notify n)
        {
            RefreshBuyButton();
        }

        public void OnEnable()
		{
			InitLabels();

			if(btnBuy != null)
			{
				// Cleared before adding, so repeated enables keep a single OnBuy handler.
				btnBuy.onClick.Clear();
				btnBuy.onClick.Add(new EventDelegate(OnBuy));
			}

            NotifyMgr nMgr = GetNotifyMgr();
            if (nMgr != null)
            {
                nMgr.AddListener(NotifyType.StoreBuySuccess, OnBuySuccess);
            }
		}
		
		public void OnDisable()
		{
			if(btnBuy != null)
			{
				btnBuy.onClick.Clear();
			}

            NotifyMgr nMgr = GetNotifyMgr();
            if (nMgr != null)
            {
                nMgr.RemoveListener(NotifyType.StoreBuySuccess, OnBuySuccess);
            }
		}

		public void OnBuy()
        {
			if(parentUI != null)
			{
				// The parent receives iapID through SendMessage and handles the purchase itself.
				parentUI.SendMessage("OnBuy", iapID);
			}
        }
    }
}
