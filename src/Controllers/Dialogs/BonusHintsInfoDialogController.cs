/*
 * Fills the bonus hints info dialog with four localized texts. The earlier words goal and hint
 * bonus, and the new words amount and hint bonus, are placed into the format strings.
 */
using Fillwords.Utils.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Controllers.Dialogs
{
    public class BonusHintsInfoDialogController : BaseDialogController
    {
        public Text titleText;
        public Text bonusDoneMessageText;
        public Text bonusHintsAmountText;
        public Text newBonusMessageText;

        public void SetupDialog(int prevWordsAim, int prevHintsBonus, int wordsAmount, int hintsBonus)
        {
            titleText.text = LocalizedStringHelper.Instance.LocalizedString("BonusHints.DoneInfo.Title");
            bonusDoneMessageText.text = string.Format(LocalizedStringHelper.Instance.LocalizedString("BonusHints.DoneInfo.DoneMessage"), prevWordsAim);
            bonusHintsAmountText.text = string.Format(LocalizedStringHelper.Instance.LocalizedString("BonusHints.DoneInfo.BonusHintsAmount"), prevHintsBonus);
            // The new-bonus format takes two arguments: {0} is wordsAmount and {1} is hintsBonus.
            newBonusMessageText.text = string.Format(LocalizedStringHelper.Instance.LocalizedString("BonusHints.DoneInfo.NewBonusMessage"), wordsAmount, hintsBonus);
        }
    }
}
