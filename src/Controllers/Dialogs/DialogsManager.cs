/*
 * Creates dialogs from prefabs and keeps the ones still open, in opening order. Each Show method
 * instantiates its prefab under this object, starts the dialog's show animation and records it.
 * Dialogs that need data then get their SetupDialog call. Dialogs remove themselves through
 * OnDialogClose when BaseDialogController.CloseDialog runs, and CloseLastActiveDialog closes the
 * newest one if it allows it. Loading screen calls are passed through to LoadingScreenController.
 */
using System;
using System.Collections.Generic;
using Fillwords.Utils;
using UnityEngine;

namespace Fillwords.Controllers.Dialogs
{
    public class DialogsManager : Singleton<DialogsManager>
    {
        public LoadingScreenController LoadingScreenController;

        public GameObject InfoDialogPrefab;
        public GameObject BonusHintsInfoDialogPrefab;
        public GameObject StoreDialogPrefab;
        public GameObject SaleDialogPrefab;
        public GameObject RateAppDialogPrefab;
        public GameObject ReceiveHintsDialogPrefab;
        public GameObject TutorialInfoDialogPrefab;
        public GameObject DailyLevelTutorialDialogPrefab;
        public GameObject SettingsDialogPrefab;
        public GameObject SelectLanguageDialogPrefab;

        /// <summary>
        /// Open dialogs are kept oldest first, so the last entry is the topmost one. Entries leave
        /// the list only through OnDialogClose.
        /// </summary>
        private List<BaseDialogController> _activeDialogs = new List<BaseDialogController>();

        private void Awake()
        {
            // The manager and every dialog parented to it survive scene loads.
            DontDestroyOnLoad(this.gameObject);
        }

        public InfoDialogController ShowInfoDialog(string title, string message, Action onCloseDelegate = null)
        {
            // Each cast needs the prefab's BaseDialogController component to be the matching
            // subclass; otherwise it throws InvalidCastException.
            InfoDialogController infoDialogController = (InfoDialogController)ShowDialog(InfoDialogPrefab);
            infoDialogController.SetupDialog(title, message, onCloseDelegate);
            return infoDialogController;
        }

        public BonusHintsInfoDialogController ShowBonusHintsInfoDialog(int prevWordsAim, int prevHintsBonus, int wordsAmount, int hintsBonus)
        {
            BonusHintsInfoDialogController bonusHintsInfoDialogController = (BonusHintsInfoDialogController)ShowDialog(BonusHintsInfoDialogPrefab);
            bonusHintsInfoDialogController.SetupDialog(prevWordsAim, prevHintsBonus, wordsAmount, hintsBonus);
            return bonusHintsInfoDialogController;
        }

        public StoreDialogController ShowStoreDialog()
        {
            return (StoreDialogController)ShowDialog(StoreDialogPrefab);
        }

        public SaleDialogController ShowSaleDialog()
        {
            return (SaleDialogController)ShowDialog(SaleDialogPrefab);
        }

        public RateAppDialogController ShowRateAppDialog()
        {
            return (RateAppDialogController)ShowDialog(RateAppDialogPrefab);
        }

        public ReceiveHintsDialogController ShowReceiveHintsDialog(int hintsAmount, Action onCloseDelegate = null)
        {
            ReceiveHintsDialogController receiveHintsDialogController = (ReceiveHintsDialogController) ShowDialog(ReceiveHintsDialogPrefab);
            receiveHintsDialogController.SetupDialog(hintsAmount, onCloseDelegate);
            return receiveHintsDialogController;
        }

        public TutorialInfoDialogController ShowTutorialInfoDialog(string message, Action onCloseDelegate)
        {
            TutorialInfoDialogController tutorialInfoDialogController = (TutorialInfoDialogController) ShowDialog(TutorialInfoDialogPrefab);
            tutorialInfoDialogController.SetupDialog(message, onCloseDelegate);
            return tutorialInfoDialogController;
        }

        public BaseDialogController ShowDailyLevelTutorialDialog()
        {
            return ShowDialog(DailyLevelTutorialDialogPrefab);
        }

        public SettingsDialogController ShowSettingsDialog()
        {
            return (SettingsDialogController)ShowDialog(SettingsDialogPrefab);
        }

        public SelectLanguageDialogController ShowSelectLanguageDialog(Action<string> onLanguageSelectDelegate)
        {
            SelectLanguageDialogController selectLanguageDialogController = (SelectLanguageDialogController) ShowDialog(SelectLanguageDialogPrefab);
            selectLanguageDialogController.SetupDialog(onLanguageSelectDelegate);
            return selectLanguageDialogController;
        }

        private BaseDialogController ShowDialog(GameObject dialogPrefab)
        {
            // With worldPositionStays set to false, the prefab keeps its local layout under this
            // object instead of its world position.
            BaseDialogController dialogController = Instantiate(dialogPrefab, Vector3.zero, Quaternion.identity).GetComponent<BaseDialogController>();
            dialogController.transform.SetParent(this.transform, false);
            // The show animation starts before the caller's SetupDialog fills the texts; both
            // happen in the same frame.
            dialogController.ShowDialog();
            _activeDialogs.Add(dialogController);
            return dialogController;
        }

        public void ShowLoadingScreen(bool animated = true, bool showLoadingView = false, Action onComplete = null)
        {
            LoadingScreenController.ShowLoadingScreen(animated, showLoadingView, onComplete);
        }

        public void HideLoadingScreen(bool animated = true, Action onComplete = null)
        {
            LoadingScreenController.HideLoadingScreen(animated, onComplete);
        }

        public void OnDialogClose(BaseDialogController dialogController)
        {
            // Removing a dialog that is not in the list has no effect, so a repeated call changes
            // nothing.
            _activeDialogs.Remove(dialogController);
        }

        /// <summary>
        /// Returns true whenever any dialog is open, even if the top one refuses to close, so the
        /// caller can treat the request as handled. It returns false only when no dialog is open.
        /// </summary>
        public bool CloseLastActiveDialog()
        {
            if (_activeDialogs.Count == 0)
            {
                return false;
            }
            BaseDialogController dialogController = _activeDialogs[_activeDialogs.Count - 1];
            if (dialogController.IsCancelable())
            {
                // This path calls CloseDialog directly. InfoDialogController's callback runs only
                // from its close button, so it is skipped here. ReceiveHintsDialogController's
                // callback still runs because that class overrides CloseDialog.
                dialogController.CloseDialog();
            }    
            return true;
        }
    }
}
