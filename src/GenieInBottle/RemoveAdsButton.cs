/*
 * Hides the remove-ads button once the inventory holds at least one "no.ads" package. It checks on
 * Start and again after every purchase or restored-transactions event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Nortavik.IAP;
using TinyPubSub = Milavia.TinyPubSub.TinyPubSub;

namespace GenieInBottle
{
	public class RemoveAdsButton : UIBehaviour
	{

		protected override void Start ()
		{
			UpdateAdsIapStatus ();
			IAPManager.OnIAPProcessPurchase += OnPurchaseUpdated;
			IAPManager.OnIAPTransactionsRestored += IAPManager_OnIAPTransactionsRestored;
		}

		void IAPManager_OnIAPTransactionsRestored (bool success)
		{
			UpdateAdsIapStatus ();
		}

		void OnPurchaseUpdated (IAPProduct product, string transactionID, string receipt)
		{
			UpdateAdsIapStatus ();
		}

		void UpdateAdsIapStatus ()
		{
			var noAdsPackage = Nortavik.IAP.Pro.IAPInventoryManager.GetPackage ("no.ads");
			// This only hides the button; nothing here shows it again if the amount later drops to
			// zero.
			if (noAdsPackage.amount > 0) {
				this.gameObject.SetActive (false);
			}
		}
	}

}
