/*
 * Describes one purchasable hint pack: its base and bonus hint counts, its price kept as text, and
 * three marker flags that default to false.
 */
using System;

namespace Fillwords.Models.Store
{
    public class StoreItem
    {
        public String itemId;
        public int hintsAmount;
        public int bonusHintsAmount;
        public String price;

        public bool isPopular;
        public bool isBestDeal;
        public bool isSale;


        public StoreItem(String itemId, int hintsAmount, int bonusHintsAmount, String price, bool isPopular = false, bool isBestDeal = false, bool isSale = false)
        {
            this.itemId = itemId;
            this.hintsAmount = hintsAmount;
            this.bonusHintsAmount = bonusHintsAmount;
            this.price = price;

            this.isPopular = isPopular;
            this.isBestDeal = isBestDeal;
            this.isSale = isSale;
        }

        /// <summary>
        /// Sums base and bonus hints, so a pack of 100 with 20 bonus gives 120.
        /// </summary>
        public int TotalHintsAmount()
        {
            return hintsAmount + bonusHintsAmount;
        }
    }
}
