/*
 * A dialog with an optional title and a message. An optional callback runs when the close button
 * is pressed, just before the dialog closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Controllers.Dialogs
{
    public class InfoDialogController : BaseDialogController
    {
        public Text titleText;
        public Text messageText;

        private System.Action _onCloseDialogDelegate;

        public void SetupDialog(string title, string message, System.Action onCloseDialogDelegate)
        {
            // A null or empty title hides the title text instead of leaving an empty line.
            if (string.IsNullOrEmpty(title))
            {
                titleText.gameObject.SetActive(false);
            }
            else
            {
                titleText.text = title;
            }

            messageText.text = message;

            _onCloseDialogDelegate = onCloseDialogDelegate;
        }

        public void OnCloseButtonClick()
        {
            if (_onCloseDialogDelegate != null)
            {
                _onCloseDialogDelegate();
            }
            CloseDialog();
        }
    }
}
