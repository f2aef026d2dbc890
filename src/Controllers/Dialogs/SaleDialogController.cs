/*
 * Shows the current sale offer and a countdown, and closes itself when the sale time runs out. The
 * time left is read once from SaleController on show, then counted down each frame by Update.
 */
using Fillwords.Models;
using Fillwords.Utils;
using Fillwords.Utils.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Controllers.Dialogs
{
    public class SaleDialogController : BaseDialogController
    {
        public Text saleMessageText;
        public Text saleTimerText;

        private double _saleTimer;

        public override void ShowDialog()
        {
            base.ShowDialog();

            SetupDialogViews();
        }

        private void SetupDialogViews()
        {
            _saleTimer = Singleton<SaleController>.Instance.GetSaleTimeLeftSeconds();

            // CurrentSaleItemIndex selects the sale offer to describe. The message shows the sum
            // of hints and bonus hints, along with the price.
            Fillwords.Models.Store.StoreItem saleStoreItem = Singleton<PurchasesController>.Instance.saleStoreItems[Fillwords.Models.PlayerSettings.Instance.CurrentSaleItemIndex];

            saleMessageText.text = string.Format(LocalizedStringHelper.Instance.LocalizedString("Dialog.Sale.Message"), saleStoreItem.hintsAmount + saleStoreItem.bonusHintsAmount, saleStoreItem.price);
        }

        void Update()
        {
            // Once the timer is negative, updates stop. After the dialog closes itself the timer
            // stays negative, so CloseDialog is not called again.
            if (_saleTimer < 0)
            {
                return;
            }

            _saleTimer -= Time.deltaTime;
            if (_saleTimer < 0)
            {
                CloseDialog();
                return;
            }

            int saleTimerInt = (int)_saleTimer;

            int seconds = saleTimerInt % 60;

            saleTimerInt /= 60;
            int minutes = saleTimerInt % 60;

            saleTimerInt /= 60;

            // Whole seconds are split into hours, minutes and seconds, each padded to two digits:
            // 3725 s gives 01:02:05. Hours do not wrap at 24.
            string timerString = string.Format("{0}:{1}:{2}", (saleTimerInt < 10 ? "0" : string.Empty) + saleTimerInt, (minutes < 10 ? "0" : string.Empty) + minutes, (seconds < 10 ? "0" : string.Empty) + seconds);
            saleTimerText.text = string.Format(LocalizedStringHelper.Instance.LocalizedString("Dialog.Sale.Timer"), timerString);
        }

        public void BuySaleItem()
        {
            Singleton<PurchasesController>.Instance.BuySaleItem(true);
        }
    }
}
