/*
 * Registers every regular and sale hint pack with Unity IAP as a consumable on Start, and keeps
 * the store controller once initialization succeeds. Buying goes through InitiatePurchase, which
 * records where the purchase was asked for and hands the product id to the store. The store later
 * calls ProcessPurchase, which looks the item up in both lists, credits its total hints, marks a
 * sale item as sold, switches ads off, reports to analytics, refreshes the hint labels and shows
 * the received-hints dialog. Until initialization finishes, or if it fails, purchase requests are
 * only logged.
 */
using System.Collections.Generic;
using Fillwords.Controllers.Dialogs;
using Fillwords.Models;
using Fillwords.Models.Store;
using Fillwords.Utils;
using Fillwords.Views.Hints;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Fillwords.Controllers
{
    /// <summary>
    /// Singleton that sells the hint packs through the app store's billing. A paid purchase adds
    /// the pack's hints and turns the ads off for good.
    /// </summary>
    public class PurchasesController : Singleton<PurchasesController>, IStoreListener
    {
        // Public
        public List<StoreItem> storeItems = new List<StoreItem>
        {
            new StoreItem("hints_pack_1", 20, 0, "$0.99"),
            new StoreItem("hints_pack_2", 60, 10, "$2.99", isPopular: true),
            new StoreItem("hints_pack_3", 130, 30, "$5.99"),
            new StoreItem("hints_pack_4", 300, 100, "$11.99", isBestDeal: true)
        };

        /// <summary>
        /// Offered one at a time, in this order, by SaleController.
        /// </summary>
        public List<StoreItem> saleStoreItems = new List<StoreItem>
        {
            new StoreItem("sale_hints_pack_1", 60, 40, "$0.99", isSale: true),
            new StoreItem("sale_hints_pack_2", 150, 100, "$2.99", isSale: true),
            new StoreItem("sale_hints_pack_3", 350, 250, "$5.99", isSale: true)
        };

        // Private
        private IStoreController _storeController;
        /// <summary>
        /// Where the last purchase was asked for, reported with the purchase to analytics.
        /// </summary>
        private string _purchasePlace = "store";


        // Messages
        private void Start()
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (StoreItem storeItem in storeItems)
            {
                // Both lists are registered, so sale ids are known to the store before any sale
                // starts. The consumable type lets the same pack be bought again and again.
                builder.AddProduct(storeItem.itemId, ProductType.Consumable);
            }
            foreach (StoreItem storeItem in saleStoreItems)
            {
                builder.AddProduct(storeItem.itemId, ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }


        // Public
        /// <summary>
        /// Refreshes every active hints count: the HintsAmountText labels and the game's hint
        /// button, whose badge is hidden at 0 hints.
        /// </summary>
        public static void UpdateAllHintsAmountText()
        {
            // FindObjectsOfType finds only active objects, so inactive labels are not touched
            // here.
            HintsAmountText[] hintsAmountTexts = FindObjectsOfType<HintsAmountText>();
            for (int i = 0; i < hintsAmountTexts.Length; ++i)
            {
                hintsAmountTexts[i].UpdateHintsAmount();
            }

            HintButtonView hintButtonView = FindObjectOfType<HintButtonView>();
            if (hintButtonView != null)
            {
                hintButtonView.UpdateState();
            }
        }

        public void OpenStore()
        {
            Singleton<DialogsManager>.Instance.ShowStoreDialog();
        }

        public void BuyItem(int index)
        {
            // index is not range-checked, so it must be a valid position in storeItems.
            InitiatePurchase(storeItems[index], "store");
        }

        public void BuySaleItem(bool fromSaleDialog)
        {
            // Buys the item at the current sale index. The place tag tells analytics whether the
            // sale dialog or the store's sale entry was used.
            InitiatePurchase(saleStoreItems[PlayerSettings.Instance.CurrentSaleItemIndex], fromSaleDialog ? "sale_dialog" : "store_sale");
        }

        public void ShowRewardedVideo()
        {
            if (Singleton<AdsController>.Instance.IsRewardedVideoAvailable())
            {
                Singleton<AdsController>.Instance.ShowRewardedVideo();
            }
        }


        // Private
        private void InitiatePurchase(StoreItem storeItem, string purchasePlace)
        {
            if (_storeController == null)
            {
                Debug.Log("Purchases: billing is not initialized, " + storeItem.itemId + " cannot be bought");
                return;
            }

            // ProcessPurchase reads this field later, so it reports the place of the most recent
            // request.
            _purchasePlace = purchasePlace;
            _storeController.InitiatePurchase(storeItem.itemId);
        }

        private StoreItem FindStoreItem(string itemId)
        {
            StoreItem storeItem = storeItems.Find(item => item.itemId == itemId);
            // Regular items are searched first, then sale items, and the result is null if the id
            // is in neither list.
            return storeItem ?? saleStoreItems.Find(item => item.itemId == itemId);
        }


        // Callbacks
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // A non-null controller is what lets InitiatePurchase go ahead.
            _storeController = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Purchases: billing initialization failed: " + error);
        }

        /// <summary>
        /// Called by billing only for a paid purchase; this is the one place hints are granted for
        /// money.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            StoreItem storeItem = FindStoreItem(args.purchasedProduct.definition.id);
            if (storeItem == null)
            {
                Debug.Log("Purchases: unknown product " + args.purchasedProduct.definition.id);
                // An unknown id is still marked Complete, so the store does not hand the purchase
                // back again.
                return PurchaseProcessingResult.Complete;
            }

            int hintsAmount = storeItem.TotalHintsAmount();
            PlayerSettings.Instance.HintsAmount += hintsAmount;
            if (storeItem.isSale)
            {
                // Stores the sold item's list position. SaleController starts the next sale at
                // this index plus one and treats the current sale as over once this index reaches
                // it.
                PlayerSettings.Instance.MaxSoldSaleItemIndex = saleStoreItems.IndexOf(storeItem);
            }

            // Any paid purchase, sale or not, removes ads and hides the banner at once.
            PlayerSettings.Instance.NoAds = true;
            Singleton<AdsController>.Instance.HideBannerAd();

            Singleton<Analytics>.Instance.TrackIAP(args, hintsAmount, _purchasePlace);

            UpdateAllHintsAmountText();

            Singleton<DialogsManager>.Instance.ShowReceiveHintsDialog(hintsAmount);

            // The hints are stored locally before Complete is returned, so the store considers the
            // purchase consumed.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("Purchases: purchase of " + product.definition.id + " failed: " + failureReason);
        }
    }
}
