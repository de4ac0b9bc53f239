// Stand-in for the Soomla store (Soomla.Store), the billing service: a plain stand-in that answers unpaid, not
// Soomla's code. Balances start at 0 at each initialisation; the market's answers come on the next frame, through
// the StoreEvents object that the initialisation puts in the scene. Nothing is paid: a purchase is reported
// cancelled, and a restore finishes with success and restores nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public class PurchasableVirtualItem
	{
		public string ID;

		public PurchasableVirtualItem(string id)
		{
			ID = id;
		}

		public int GetBalance()
		{
			return StoreInventory.GetItemBalance(ID);
		}
	}

	public static class StoreInventory
	{
		internal static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		/// <summary>
		/// The stand-in's own: only a test sets it, and the market then takes the next purchase as paid.
		/// </summary>
		public static bool nextPurchasePaid;

		public static int GetItemBalance(string itemId)
		{
			int balance;
			balances.TryGetValue(itemId, out balance);
			return balance;
		}

		public static void BuyItem(string itemId)
		{
			PurchasableVirtualItem item = new PurchasableVirtualItem(itemId);
			bool paid = nextPurchasePaid;
			nextPurchasePaid = false;
			StoreEvents.Answer(() =>
			{
				if (paid)
				{
					balances[itemId] = GetItemBalance(itemId) + 1;
					StoreEvents.OnMarketPurchase(item, string.Empty, new Dictionary<string, string>());
				}
				else
				{
					StoreEvents.OnMarketPurchaseCancelled(item);
				}
			});
		}
	}

	public static class SoomlaStore
	{
		public static void Initialize()
		{
			StoreInventory.balances.Clear();
			new GameObject("StoreEvents").AddComponent<StoreEvents>();
			StoreEvents.OnSoomlaStoreInitialized();
		}

		public static void RestoreTransactions()
		{
			StoreEvents.Answer(() => StoreEvents.OnRestoreTransactionsFinished(true));
		}
	}

	public class StoreEvents : MonoBehaviour
	{
		public static Action OnSoomlaStoreInitialized = delegate { };
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
		public static Action<string> OnUnexpectedErrorInStore = delegate { };
		public static Action<bool> OnRestoreTransactionsFinished = delegate { };

		private readonly Queue<Action> answers = new Queue<Action>();

		internal static void Answer(Action answer)
		{
			((StoreEvents)FindObjectOfType(typeof(StoreEvents))).answers.Enqueue(answer);
		}

		void Update()
		{
			while (answers.Count > 0)
			{
				answers.Dequeue()();
			}
		}
	}
}
