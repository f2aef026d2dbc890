using System;
using Fillwords.Controllers.Dialogs;
using Fillwords.Models;
using Fillwords.Utils;

namespace Fillwords.Controllers
{
    /// <summary>
    /// Singleton that runs the timed sales: every few app opens a sale starts on the next unsold
    /// sale item, lasts a set number of hours, and offers its dialog once.
    /// </summary>
    public class SaleController : Singleton<SaleController>
    {
        // Public
        public int saleDurationHours = 24;
        /// <summary>
        /// App opens counted since the last sale started (or since install) before a new sale
        /// starts; the open that reaches this number starts it.
        /// </summary>
        public int opensBeforeSale = 3;


        // Messages
        private void Start()
        {
            PlayerSettings playerSettings = PlayerSettings.Instance;
            playerSettings.ApplicationOpensCount++;

            bool isSaleItemLeft = playerSettings.MaxSoldSaleItemIndex + 1 < Singleton<PurchasesController>.Instance.saleStoreItems.Count;
            if (GetSaleTimeLeftSeconds() <= 0 && isSaleItemLeft && playerSettings.ApplicationOpensCount >= opensBeforeSale)
            {
                playerSettings.CurrentSaleItemIndex = playerSettings.MaxSoldSaleItemIndex + 1;
                playerSettings.SaleStartDate = DateTime.Now;
                playerSettings.IsSaleDialogShown = false;
                playerSettings.ApplicationOpensCount = 0;
            }

            if (GetSaleTimeLeftSeconds() > 0 && !playerSettings.IsSaleDialogShown)
            {
                playerSettings.IsSaleDialogShown = true;
                Singleton<DialogsManager>.Instance.ShowSaleDialog();
            }
        }


        // Public
        /// <summary>
        /// Seconds left of the running sale; negative when no sale runs or its item was sold.
        /// </summary>
        public double GetSaleTimeLeftSeconds()
        {
            PlayerSettings playerSettings = PlayerSettings.Instance;
            if (playerSettings.MaxSoldSaleItemIndex >= playerSettings.CurrentSaleItemIndex)
            {
                return -1;
            }
            return (playerSettings.SaleStartDate.AddHours(saleDurationHours) - DateTime.Now).TotalSeconds;
        }
    }
}
