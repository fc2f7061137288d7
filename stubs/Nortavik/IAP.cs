// Stand-in for the in-app-purchase plug-in's billing service. It answers unpaid: nothing is ever
// owned, a restore restores nothing, and no purchase is ever processed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Nortavik.IAP
{
    public class IAPProduct { public string id; }

    public static class IAPManager
    {
        public static event Action<IAPProduct, string, string> OnIAPProcessPurchase;
        public static event Action<bool> OnIAPTransactionsRestored;

        public static void RestorePurchases()
        {
            Host.Print("purchase restore asked");
            OnIAPTransactionsRestored?.Invoke(true);
        }
    }
}

namespace Nortavik.IAP.Pro
{
    public class IAPPackage { public string id; public int amount; }

    public static class IAPInventoryManager
    {
        static readonly Dictionary<string, int> owned = new Dictionary<string, int>();

        public static IAPPackage GetPackage(string id)
        {
            owned.TryGetValue(id, out var amount);
            return new IAPPackage { id = id, amount = amount };
        }
    }
}
