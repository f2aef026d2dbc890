using System;
using Fillwords.Controllers.Dialogs;
using Fillwords.Models;
using Fillwords.Utils;
using UnityEngine;

namespace Fillwords.Controllers
{
    /// <summary>
    /// Switches between the main menu, the pack list and the game view, and handles the device's
    /// back key.
    /// </summary>
    public class RouterController : Singleton<RouterController>
    {
        // Public
        public GameObject mainMenuView;
        public GameObject selectPackView;
        public GameObject gameView;


        // Messages
        private void Start()
        {
            // The saved state is pulled behind the loading screen; the menu shows either way.
            DialogsManager.Instance.ShowLoadingScreen(false, true);
            PlayerSettings.Instance.LoadAndRestorePlayerSettings(OnPlayerSettingsLoaded, OnPlayerSettingsLoaded);
        }

        private void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Escape) || DialogsManager.Instance.CloseLastActiveDialog())
            {
                return;
            }
            if (gameView.activeSelf)
            {
                // Only while the menu button is there: not while a finished level's board is gone.
                if (GameController.Instance.headerView.gameObject.activeSelf)
                {
                    GameController.Instance.OnMainMenuClick();
                }
            }
            else if (selectPackView.activeSelf)
            {
                ShowMainMenuView();
            }
            else if (mainMenuView.activeSelf)
            {
                Application.Quit();
            }
        }


        // Public
        public void ShowMainMenuView()
        {
            ShowView(mainMenuView, null, null);
        }

        public void ShowSelectPackView()
        {
            ShowView(selectPackView, null, null);
        }

        /// <summary>
        /// onHidden runs once the other views are hidden, onShown once the game view is up.
        /// </summary>
        public void ShowGameView(Action onHidden, Action onShown)
        {
            ShowView(gameView, onHidden, onShown);
        }


        // Private
        private void OnPlayerSettingsLoaded()
        {
            DialogsManager.Instance.HideLoadingScreen(true, ShowMainMenuView);
        }

        private void ShowView(GameObject view, Action onHidden, Action onShown)
        {
            foreach (var otherView in new[] { mainMenuView, selectPackView, gameView })
            {
                if (otherView != view)
                {
                    otherView.SetActive(false);
                }
            }
            if (onHidden != null)
            {
                onHidden();
            }
            view.SetActive(true);
            if (onShown != null)
            {
                onShown();
            }
        }
    }
}
