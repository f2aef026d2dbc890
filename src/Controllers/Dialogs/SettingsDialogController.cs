/*
 * The settings dialog for language and sound. On show it fills the localized labels, the app
 * version, a flag sprite for the current locale and the sound toggle. A language change is saved
 * to PlayerSettings and redraws these views. On close, every LocalizableText in the scene and
 * several main-menu views are refreshed, so the new language also shows outside the dialog.
 */
using Fillwords.Models;
using Fillwords.Utils;
using Fillwords.Utils.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Controllers.Dialogs
{
    public class SettingsDialogController : BaseDialogController
    {
        public Text titleText;
        public Text languageTitleText;
        public Text soundTitleText;
        public Text versionText;
        public Button languageButton;
        public Toggle soundToogle;

        public override void ShowDialog()
        {
            base.ShowDialog();

            UpdateDialogViews();
        }

        private void UpdateDialogViews()
        {
            titleText.text = LocalizedStringHelper.Instance.LocalizedString("Dialog.Settings.Title");
            languageTitleText.text = LocalizedStringHelper.Instance.LocalizedString("Dialog.Settings.Language");
            soundTitleText.text = LocalizedStringHelper.Instance.LocalizedString("Dialog.Settings.Sound");

            versionText.text = string.Format("v {0}", Application.version);

            // The flag sprite must exist under a Resources folder at Flags/ plus the locale name;
            // Resources.Load returns null if it does not.
            languageButton.image.sprite = Resources.Load<Sprite>(string.Format("Flags/{0}", LocalizationUtils.Instance.GetLocaleName()));
            soundToogle.isOn = !PlayerSettings.Instance.IsSoundMuted;
        }

        public void OnSelectLanguageClick()
        {
            Singleton<SoundController>.Instance.PlayClickSound();

            string currentLanguage = LocalizationUtils.Instance.GetLocaleName();
            // currentLanguage is captured at click time. Picking the same language saves nothing
            // and sends no event; otherwise the event value reads old-new.
            Singleton<DialogsManager>.Instance.ShowSelectLanguageDialog((language) => { 
                if (!language.Equals(currentLanguage))
                {
                    PlayerSettings.Instance.LocaleName = language;

                    UpdateDialogViews();

                    Singleton<Analytics>.Instance.TrackEvent("settings_change_language", "language", string.Format("{0}-{1}", currentLanguage, language));
                }
            });
        }

        public void OnSoundToggleStateChanges(bool isOn)
        {
            // The toggle shows sound as on, so muted is its inverse; only muting is tracked.
            PlayerSettings.Instance.IsSoundMuted = !isOn;
            Singleton<SoundController>.Instance.PlayClickSound();

            if (PlayerSettings.Instance.IsSoundMuted)
            {
                Singleton<Analytics>.Instance.TrackEvent("settings_sound_mute");
            }
        }

        public override void CloseDialog()
        {
            base.CloseDialog();

            // FindObjectsOfType returns only active objects, so inactive texts are not refreshed
            // here.
            LocalizableText[] localizableTexts = FindObjectsOfType<LocalizableText>();
            for (int i = 0; i < localizableTexts.Length; ++i)
            {
                localizableTexts[i].UpdateText();
            }
            PurchasesController.UpdateAllHintsAmountText();

            Singleton<MainMenuController>.Instance.UpdatePackProgressView();
            Singleton<MainMenuController>.Instance.gameProgressArcView.UpdatePlayerInfos();
            Singleton<SocialController>.Instance.UpdateLoginButtonState();
        }
    }
}
