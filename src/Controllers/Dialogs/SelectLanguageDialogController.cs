/*
 * Lets the player pick a language and hands the chosen name to the callback from SetupDialog, then
 * closes. Closing any other way calls no callback.
 */
using System;
using UnityEngine;

namespace Fillwords.Controllers.Dialogs
{
    public class SelectLanguageDialogController : BaseDialogController
    {
        private Action<string> _onLanguageSelectDelegate;
        
        public void SetupDialog(Action<string> onLanguageSelectDelegate)
        {
            _onLanguageSelectDelegate = onLanguageSelectDelegate;
        }

        public void OnLanguageSelect(string language)
        {
            if (_onLanguageSelectDelegate != null)
            {
                _onLanguageSelectDelegate(language);
            }
            CloseDialog();
        }

    }
}
