/*
 * Exercises the store, purchases, sales, rewarded videos and ads end to end. Each test builds a
 * Game, drives it with text commands such as "click X" and "wait N", and asserts on its rendered
 * Screen and Log text and on the state of PlayerSettings and Appodeal. A beforeStart hook seeds
 * PlayerSettings before the game starts. Pay injects a completed purchase straight into
 * PurchasesController, and OnDevice sets the LANG variable that the video-delay tests depend on.
 */
using System;
using AppodealAds.Unity.Api;
using Fillwords.Controllers;
using Fillwords.Models;
using UnityEngine.Purchasing;
using Xunit;

namespace Fillwords.Tests
{
    public class StoreTests
    {
        /// <summary>
        /// Joins consecutive lines of the store dialog's screen dump, so a single Contains checks
        /// that items appear adjacent and in this order.
        /// </summary>
        private const string S = "\nDialogs/StoreDialog(Clone)/Content/";
        /// <summary>
        /// Unity-style receipt whose payload holds json "J" and signature "S". Those two letters
        /// reappear as the last arguments of the business event asserted in the sale test.
        /// </summary>
        private const string Receipt = "{\"Payload\":\"{\\\"json\\\":\\\"J\\\",\\\"signature\\\":\\\"S\\\"}\"}";

        /// <summary>
        /// Feeds a successful consumable purchase directly to ProcessPurchase, skipping the store
        /// UI and the billing call. The fixed price is 2.99 USD whatever the id, which the business
        /// event reports as 299.
        /// </summary>
        private static void Pay(string id)
        {
            var metadata = new ProductMetadata("$2.99", "", "", "USD", 2.99m);
            PurchasesController.Instance.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(id, ProductType.Consumable), metadata, Receipt)));
        }

        /// <summary>
        /// The finally block restores the previous LANG even when an assertion inside the action
        /// throws, so later tests don't inherit the locale. If LANG was unset, old is null and
        /// restoring it removes the variable again.
        /// </summary>
        private static void OnDevice(string lang, Action action)
        {
            var old = Environment.GetEnvironmentVariable("LANG");
            Environment.SetEnvironmentVariable("LANG", lang);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANG", old);
            }
        }

        /// <summary>
        /// Leaves the player inside a level with zero hints after pressing the hint button. At that
        /// point the store dialog is open rather than a hint being used.
        /// </summary>
        private static Game NoHintsInLevel()
        {
            var game = new Game(beforeStart: () => PlayerSettings.Instance.UpdateHints(0));
            game.Run("click PlayButton");
            game.Run("click OkButton");
            game.Run("click HintButton");
            return game;
        }

        /// <summary>
        /// The first CompleteLevel argument advances every two iterations and the second
        /// alternates. For count 4 the calls are (0,0), (0,1), (1,0), (1,1).
        /// </summary>
        private static Game PlayLevels(int count, Action beforeStart = null)
        {
            var game = new Game(beforeStart: beforeStart);
            game.Run("click PlayButton");
            for (var i = 0; i < count; i++)
            {
                game.CompleteLevel(i / 2, i % 2);
            }
            return game;
        }

        [Fact]
        public void HintButtonWithNoHintsOpensTheStore()
        {
            var game = NoHintsInLevel();
            Assert.Contains("StoreDialog(Clone)/Content/CurrentHintsAmount: Your hints: 0", game.Screen);
            Assert.DoesNotContain("HintCharacter", game.Screen);
        }

        [Fact]
        public void StoreListsTheItemsAndTheCurrentHints()
        {
            var game = new Game();
            game.Run("click StoreButton");
            // The starting balance is 10 hints. A store item with no bonus shows its price right
            // after its hint count.
            Assert.Contains("Your hints: 10" + S + "StoreItem0/Hints: 20 hints" + S + "StoreItem0/BuyButton/Price: $0.99" + S, game.Screen);
            Assert.Contains("StoreItem1/Bonus: +10 bonus" + S + "StoreItem1/Popular: Popular", game.Screen);
            Assert.Contains("StoreItem3/Hints: 300 hints" + S + "StoreItem3/Bonus: +100 bonus" + S
                + "StoreItem3/BestDeal: Best deal" + S + "StoreItem3/BuyButton/Price: $11.99", game.Screen);
            Assert.DoesNotContain("SaleItem", game.Screen);
        }

        [Fact]
        public void BuyingAsksBillingAndUnpaidGrantsNothing()
        {
            var game = new Game();
            game.Run("click StoreButton");
            game.Run("click BuyButton 1");
            // The billing stub declines the purchase, so the balance stays at 10 and no receive
            // dialog opens.
            Assert.Contains("log: Billing: InitiatePurchase(hints_pack_2)\nlog: Billing: OnPurchaseFailed(hints_pack_2, PaymentDeclined)", game.Screen);
            Assert.Contains("CurrentHintsAmount: Your hints: 10", game.Screen);
            Assert.DoesNotContain("ReceiveHintsDialog", game.Screen);
        }

        [Fact]
        public void PaidPurchaseAddsTheItemsHintsShowsThemAndStopsAds()
        {
            var game = new Game();
            game.Run("click PlayButton");
            Pay("hints_pack_2");
            game.Run("wait 1");
            // hints_pack_2 grants 70, so the starting 10 becomes the 80 shown on the hint badge.
            Assert.Contains("ReceiveHintsDialog(Clone)/Content/Message: You received hints: +70", game.Screen);
            Assert.Contains("HintButton/Badge/Count: 80", game.Screen);
            Assert.Contains("log: Firebase: LogEvent(store_finish_buy_product, product_id=hints_pack_2)", game.Screen);
            // A paid purchase turns ads off. The banner is already hidden now, and it stays absent
            // after the next completed level.
            Assert.False(Appodeal.IsBannerShowing);
            game.CompleteLevel(0, 0);
            Assert.DoesNotContain("BANNER_BOTTOM", game.Screen);
        }

        [Fact]
        public void RewardedVideoGivesAHintAndItsCountdownFollowsTheDelays()
        {
            OnDevice("ru_RU.UTF-8", () =>
            {
                // LANG selects the Russian delay schedule while LocaleName keeps the UI text in
                // English for the assertions.
                var game = new Game(beforeStart: () => PlayerSettings.Instance.LocaleName = "en");
                game.Run("click StoreButton");
                game.Run("click VideoButton");
                Assert.Contains("ReceiveHintsDialog(Clone)/Content/Message: You received hints: +1", game.Screen);
                Assert.Contains("CurrentHintsAmount: Your hints: 11", game.Screen);
                // Timers are matched by prefix so a ticking last seconds digit can't break the
                // test. The first delay is just under a minute.
                Assert.Contains("VideoItem/VideoTimer: 00:00:5", game.Screen);
                Assert.DoesNotContain("VideoButton", game.Screen);

                game.Run("click OkButton");
                // Waiting 60 seconds lets the first delay expire. The second view then starts a
                // longer countdown of just under five minutes.
                game.Run("wait 60");
                game.Run("click VideoButton");
                Assert.Contains("VideoItem/VideoTimer: 00:04:5", game.Screen);
            });
        }

        [Fact]
        public void SaleOpensOnceAfterTheSetStartsAndTheStoreShowsItsItem()
        {
            var game = new Game();
            // Each Restart counts as another app open. The sale dialog is absent on the second
            // open and appears on the third.
            game.Restart();
            Assert.DoesNotContain("SaleDialog", game.Screen);
            game.Restart();
            Assert.Contains("SaleDialog(Clone)/Content/Message: Get 100 hints for only $0.99!\n"
                + "Dialogs/SaleDialog(Clone)/Content/Timer: Offer ends in 23:59:5", game.Screen);
            game.Run("click CloseButton");
            game.Run("click StoreButton");
            // The store's sale item is 60 plus 40 bonus, which matches the 100 hints the dialog
            // advertises.
            Assert.Contains("SaleItem/Hints: 60 hints" + S + "SaleItem/Bonus: +40 bonus" + S
                + "SaleItem/Description: Special offer! Ends in 23:59:5", game.Screen);
            Assert.Contains("SaleItem/BuyButton/Price: $0.99", game.Screen);

            // Three more opens don't show the dialog again, but the unexpired sale remains listed
            // in the store.
            for (var i = 0; i < 3; i++)
            {
                game.Restart();
                Assert.DoesNotContain("SaleDialog", game.Screen);
            }
            game.Run("click StoreButton");
            Assert.Contains("SaleItem/Hints: 60 hints", game.Screen);
        }

        [Fact]
        public void BannerShowsDuringALevelAndHidesInTheStore()
        {
            var game = NoHintsInLevel();
            // The banner was requested when the level started. It is hidden now because the store
            // dialog is covering the level.
            Assert.Contains("log: Appodeal: show(BANNER_BOTTOM) = True", game.Log);
            Assert.False(Appodeal.IsBannerShowing);
            game.Run("click CloseButton");
            Assert.True(Appodeal.IsBannerShowing);
            game.Run("click MenuButton");
            Assert.False(Appodeal.IsBannerShowing);
            game.Run("click BackButton");
            game.Run("click StoreButton");
            Assert.Contains("StoreDialog", game.Screen);
            game.Run("click CloseButton");
            // A store opened from the main menu doesn't bring the banner back when it closes.
            Assert.False(Appodeal.IsBannerShowing);
        }

        [Fact]
        public void InterstitialShowsAfterAFewLevels()
        {
            // Four completed levels log no interstitial. The fifth completion shows one and logs a
            // Firebase event right after it.
            var game = PlayLevels(4);
            Assert.DoesNotContain("(INTERSTITIAL)", game.Log);
            game.CompleteLevel(2, 0);
            Assert.Contains("log: Appodeal: show(INTERSTITIAL) = True\nlog: Firebase: LogEvent(ad_inters_shown)", game.Log);
        }

        [Fact]
        public void NoAdsDeviceGetsVideosButNoBannerOrInterstitial()
        {
            // With NoAds set to 1 before start, six levels and a trip to the menu log no banner or
            // interstitial request, yet the rewarded video still pays out.
            var game = PlayLevels(6, () => PlayerSettings.Instance.UpdateNoAds(1));
            game.Run("click MenuButton");
            Assert.DoesNotContain("INTERSTITIAL", game.Log);
            Assert.DoesNotContain("Appodeal: show(BANNER_BOTTOM)", game.Log);
            game.Run("click BackButton");
            game.Run("click StoreButton");
            game.Run("click VideoButton");
            Assert.Contains("You received hints: +1", game.Screen);
        }

        [Fact]
        public void SoldSaleItemEndsItsSaleAndTheNextSaleOffersTheNextItem()
        {
            // Setting the open count to 2 makes the sale dialog appear at start. The unnamed
            // BuyButton click hits that dialog's button.
            var game = new Game(beforeStart: () => PlayerSettings.Instance.ApplicationOpensCount = 2);
            game.Run("click BuyButton");
            Assert.Contains("log: Billing: InitiatePurchase(sale_hints_pack_1)", game.Screen);
            Pay("sale_hints_pack_1");
            game.Run("wait 1");
            // The price is reported in cents (2.99 becomes 299), and the purchase source is
            // sale_dialog because the buy came from the dialog. The receipt's J and S are passed
            // through.
            Assert.Contains("NewBusinessEventGooglePlay(USD, 299, hintsPack, sale_hints_pack_1, sale_dialog, J, S)", game.Screen);
            Assert.Contains("You received hints: +100", game.Screen);
            // The sale pack grants 100, added to the starting 10.
            Assert.Contains("Canvas/MainMenu/HintsAmount: Hints: 110", game.Screen);
            game.Restart();
            game.Run("click StoreButton");
            // A sold sale item ends its sale right away, so the store lists no sale item after the
            // next open.
            Assert.DoesNotContain("SaleItem", game.Screen);
            game.Restart();
            game.Restart();
            // Two opens later the next sale offers the following item.
            Assert.Contains("SaleDialog(Clone)/Content/Message: Get 250 hints for only $2.99!", game.Screen);
            game.Run("click StoreButton");
            game.Run("click SaleItem/BuyButton");
            Pay("sale_hints_pack_2");
            game.Run("wait 1");
            // Buying from the store's sale item reports store_sale instead of sale_dialog.
            // MaxSoldSaleItemIndex becomes 1 for this second item.
            Assert.Contains("sale_hints_pack_2, store_sale, J, S)", game.Screen);
            Assert.Equal(1, PlayerSettings.Instance.MaxSoldSaleItemIndex);
        }

        [Fact]
        public void SaleDialogAndStoreItemEndWhenTheSaleRunsOut()
        {
            // The sale started 10 seconds short of 24 hours ago, so both timers begin under ten
            // seconds.
            var game = new Game(beforeStart: () => PlayerSettings.Instance.SaleStartDate = DateTime.Now.AddHours(-24).AddSeconds(10));
            Assert.Contains("SaleDialog(Clone)/Content/Timer: Offer ends in 00:00:0", game.Screen);
            game.Run("click StoreButton");
            Assert.Contains("SaleItem/Description: Special offer! Ends in 00:00:0", game.Screen);
            // After nine simulated seconds the sale has run out, and both the dialog and the store
            // item are gone.
            game.Run("wait 9");
            Assert.DoesNotContain("SaleDialog", game.Screen);
            Assert.DoesNotContain("SaleItem", game.Screen);
        }

        [Fact]
        public void UnknownProductGrantsNothing()
        {
            var game = new Game();
            // An id with no matching item is logged and ignored. It grants no hints and doesn't
            // set NoAds.
            Pay("coins_pack");
            game.Run("wait 1");
            Assert.Contains("log: Purchases: unknown product coins_pack", game.Screen);
            Assert.Contains("HintsAmount: Hints: 10", game.Screen);
            Assert.DoesNotContain("ReceiveHintsDialog", game.Screen);
            Assert.False(PlayerSettings.Instance.NoAds);
        }

        [Fact]
        public void VideoDelayOutsideRussiaIsTheLongestAndTheDelaysWrap()
        {
            // game is created inside the first lambda and reused in the second, so PlayerSettings
            // carries over between the two locales.
            Game game = null;
            OnDevice("en_US.UTF-8", () =>
            {
                game = new Game();
                game.Run("click StoreButton");
                game.Run("click VideoButton");
                game.Run("click CloseButton");
                game.Run("click StoreButton");
                // Outside Russia a single view already starts a countdown of just under four
                // hours.
                Assert.Contains("VideoItem/VideoTimer: 03:59:5", game.Screen);
                Assert.DoesNotContain("VideoButton", game.Screen);
            });
            OnDevice("ru_RU.UTF-8", () =>
            {
                // Index 5 plus a last view one day ago makes the video available again on every
                // pass.
                PlayerSettings.Instance.RewardedVideoDelayIndex = 5;
                for (var i = 0; i < 2; i++)
                {
                    PlayerSettings.Instance.LastRewardedVideoViewedTime = DateTime.Now.AddDays(-1);
                    game.Run("click CloseButton");
                    game.Run("click StoreButton");
                    game.Run("click VideoButton");
                }
                // After two more views the delay index has wrapped back to the first, one-minute
                // delay.
                Assert.Contains("VideoItem/VideoTimer: 00:00:5", game.Screen);
            });
        }

        [Fact]
        public void ForcedInterstitialIsNotForcedWithin30SecondsOfTheLast()
        {
            var game = new Game();
            game.Run("click PlayButton");
            game.Run("click MenuButton");
            // Going to the menu from a level forces an interstitial.
            Assert.Contains("log: Appodeal: show(INTERSTITIAL) = True", game.Screen);
            game.Run("click PackItem(Clone) 0");
            game.Run("click MenuButton");
            // Starting a pack and returning to the menu within 30 seconds of that interstitial
            // doesn't force another one.
            Assert.DoesNotContain("INTERSTITIAL", game.Screen);
        }
    }
}
