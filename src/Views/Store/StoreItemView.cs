/*
 * Fills one store item's row from a StoreItem: the hint amount and the bonus through localized
 * format strings, the price as given, and the popular and best-deal badges from the item's flags.
 */
using Fillwords.Models.Store;
using Fillwords.Utils.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Views.Store
{
    public class StoreItemView : MonoBehaviour
    {
        // Public
        public Text hintsAmountText;
        public Text bonusHintsAmountText;
        public Text priceText;
        public Text itemDescriptionText;

        public GameObject popularMarkView;
        public GameObject bestDealMarkView;


        // Public
        public void SetupView(StoreItem storeItem)
        {
            hintsAmountText.text = string.Format(LocalizedStringHelper.Instance.LocalizedString("Dialog.Store.Item.Hints"), storeItem.hintsAmount);

            // The bonus text is hidden for a bonus of zero or less, but its text is still
            // formatted.
            bonusHintsAmountText.gameObject.SetActive(storeItem.bonusHintsAmount > 0);
            bonusHintsAmountText.text = string.Format(LocalizedStringHelper.Instance.LocalizedString("Dialog.Store.Item.Bonus"), storeItem.bonusHintsAmount);

            // The price string is shown exactly as the item holds it.
            priceText.text = storeItem.price;

            popularMarkView.SetActive(storeItem.isPopular);
            bestDealMarkView.SetActive(storeItem.isBestDeal);
        }
    }
}
