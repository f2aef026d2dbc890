/*
 * Shows a localized message with the number of hints received. It keeps a callback that runs when
 * the dialog closes.
 */
using Fillwords.Utils.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Controllers.Dialogs
{
    public class ReceiveHintsDialogController : BaseDialogController
    {
        public Text messageText;

        private System.Action _onCloseDialogDelegate;

        public void SetupDialog(int hintsAmount, System.Action onCloseDialogDelegate)
        {
            // The localized format gets hintsAmount as {0}.
            messageText.text = string.Format(LocalizedStringHelper.Instance.LocalizedString("Dialog.ReceiveHints.Message"), hintsAmount);

            _onCloseDialogDelegate = onCloseDialogDelegate;
        }

        public void OnCloseButtonClick()
        {
            // This goes through the overridden CloseDialog, so the callback runs here too, once.
            CloseDialog();
        }

        /// <summary>
        /// The callback runs before the close animation starts, on every close path, not only the
        /// close button.
        /// </summary>
        public override void CloseDialog()
        {
            if (_onCloseDialogDelegate != null)
            {
                _onCloseDialogDelegate();
            }
            base.CloseDialog();
        }
    }
}
