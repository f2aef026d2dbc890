// The start's scene: builds in code the objects and fields that the game's scripts ask for, as
// the engine's scene file would, under an inactive root that is then activated like a scene load.
using System;
using System.Collections.Generic;
using Fillwords.Controllers;
using Fillwords.Controllers.Dialogs;
using Fillwords.Models;
using Fillwords.Models.Board;
using Fillwords.Utils.Localization;
using Fillwords.Views;
using Fillwords.Views.Hints;
using Fillwords.Views.Packs;
using Fillwords.Views.Store;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace FillwordsPlayer
{
    public class SceneBuilder
    {
        /// <summary>
        /// Thirteen colors, one for each of the 13 packs set up in BuildScene.
        /// </summary>
        private static readonly Color[] PackColors =
        {
            new Color(0.95f, 0.36f, 0.36f), new Color(0.96f, 0.6f, 0.25f), new Color(0.98f, 0.82f, 0.3f),
            new Color(0.55f, 0.8f, 0.35f), new Color(0.3f, 0.75f, 0.55f), new Color(0.3f, 0.75f, 0.85f),
            new Color(0.35f, 0.55f, 0.9f), new Color(0.5f, 0.45f, 0.9f), new Color(0.7f, 0.4f, 0.85f),
            new Color(0.9f, 0.4f, 0.7f), new Color(0.6f, 0.45f, 0.35f), new Color(0.45f, 0.55f, 0.6f),
            new Color(0.3f, 0.35f, 0.45f)
        };

        /// <summary>
        /// Objects parented here are inactive in the hierarchy, so their scripts' Awake and
        /// OnEnable do not run and FindObjectsOfType does not return them. They are handed to the
        /// scripts' prefab fields as templates, and the dialog templates are also handed to the
        /// DialogsManager.
        /// </summary>
        private Transform _prefabs;

        /// <summary>Builds the scene and activates it; the frames are run by the caller.</summary>
        public static GameObject Build()
        {
            return new SceneBuilder().BuildScene();
        }

        private GameObject BuildScene()
        {
            var root = new GameObject("Scene");
            // The root stays inactive while components are added and their fields filled, so no
            // Awake runs against half-set fields. Activating it at the end plays the part of a
            // scene load.
            root.SetActive(false);
            var prefabsHolder = new GameObject("Prefabs");
            // HideAndDontSave hides the template holder from the hierarchy and keeps it out of
            // saving.
            prefabsHolder.hideFlags = HideFlags.HideAndDontSave;
            prefabsHolder.SetActive(false);
            _prefabs = prefabsHolder.transform;

            var packsInfo = Add<PacksInfo>("PacksInfo", root.transform);
            // The arrays have 13 entries each, matching PackColors, and every pack gets 2 levels.
            // For example, pack 5 has 2 levels and an icon named "PackIcon5".
            packsInfo.packLevelsCount = new int[13];
            packsInfo.packIconSprites = new Sprite[13];
            packsInfo.packColors = PackColors;
            packsInfo.dailyLevelsCount = 2;
            for (var i = 0; i < 13; i++)
            {
                packsInfo.packLevelsCount[i] = 2;
                packsInfo.packIconSprites[i] = new Sprite { name = "PackIcon" + i };
            }

            Add<AppInitializer>("AppInitializer", root.transform);
            Add<Camera>("Main Camera", root.transform);
            BuildSoundController(root.transform);
            Add<AdsController>("AdsController", root.transform);
            Add<PurchasesController>("PurchasesController", root.transform);
            Add<SaleController>("SaleController", root.transform);
            var socialController = Add<SocialController>("SocialController", root.transform);
            var router = Add<RouterController>("RouterController", root.transform);

            // The three views are built inside the Canvas, while the dialogs and controllers sit
            // directly under the root.
            var canvas = Node("Canvas", root.transform).transform;
            // MainMenu, SelectPack and Game are all built inactive, and the router receives the
            // references.
            router.mainMenuView = BuildMainMenu(canvas, socialController);
            router.selectPackView = BuildSelectPack(canvas);
            router.gameView = BuildGame(canvas);
            BuildDialogs(root.transform);

            // Activation wakes every component that is now active in the hierarchy in one step.
            // The nodes built inactive, and the templates under _prefabs, stay asleep.
            root.SetActive(true);
            return root;
        }

        private void BuildSoundController(Transform parent)
        {
            var sound = Add<SoundController>("SoundController", parent);
            // Each audio source sits on its own child node of the SoundController, named after its
            // sound.
            sound.clickAudioSource = Add<AudioSource>("ClickSound", sound.transform);
            sound.selectCharacterAudioSource = Add<AudioSource>("SelectCharacterSound", sound.transform);
            sound.selectWordSuccessAudioSource = Add<AudioSource>("SelectWordSuccessSound", sound.transform);
            sound.selectWordFailedAudioSource = Add<AudioSource>("SelectWordFailedSound", sound.transform);
            sound.startLevelAudioSource = Add<AudioSource>("StartLevelSound", sound.transform);
            sound.levelCompleteAudioSource = Add<AudioSource>("LevelCompleteSound", sound.transform);
            sound.levelProgressAudioSource = Add<AudioSource>("LevelProgressSound", sound.transform);
            sound.levelProgressNextPackAudioSource = Add<AudioSource>("LevelProgressNextPackSound", sound.transform);
            sound.progressCounterAudioSource = Add<AudioSource>("ProgressCounterSound", sound.transform);
            sound.showContinueGameButtonAudioSource = Add<AudioSource>("ShowContinueGameButtonSound", sound.transform);
        }

        private GameObject BuildMainMenu(Transform canvas, SocialController socialController)
        {
            var view = Node("MainMenu", canvas, false);
            var mainMenu = view.AddComponent<MainMenuController>();

            var arc = Add<GameProgressArcView>("GameProgressArc", view.transform);
            arc.gameObject.AddComponent<Image>();
            arc.templatePackColor = new Color(0.8f, 0.8f, 0.8f);
            arc.templatePackSprite = new Sprite { name = "TemplatePackIcon" };
            // The pack logo is built under _prefabs, so only the arc's template reference points
            // at it.
            var packLogo = Add<GameProgressArcPackLogoView>("PackLogo", _prefabs);
            packLogo.backgroundImage = packLogo.gameObject.AddComponent<Image>();
            packLogo.iconImage = Add<Image>("Icon", packLogo.transform);
            packLogo.titleText = Label("Title", packLogo.transform);
            arc.packLogoPrefab = packLogo.gameObject;
            var pin = Add<PlayerProfilePinView>("PlayerPin", _prefabs);
            pin.pinImage = pin.gameObject.AddComponent<Image>();
            pin.avatarImage = Add<Image>("Avatar", pin.transform);
            pin.playerAvatarSprite = new Sprite { name = "PlayerAvatar" };
            // Twenty bot avatars, named BotAvatar0 through BotAvatar19.
            pin.botAvatarSprites = new Sprite[20];
            for (var i = 0; i < pin.botAvatarSprites.Length; i++)
            {
                pin.botAvatarSprites[i] = new Sprite { name = "BotAvatar" + i };
            }
            arc.playerProfilePinViewPrefab = pin.gameObject;
            mainMenu.gameProgressArcView = arc;

            mainMenu.packProgressView = BuildPackProgressView(view.transform);
            // Passing a label key gives the button a child text named "Label" that LocalizableText
            // fills. Screen then shows it as, for example, "Canvas/MainMenu/PlayButton/Label".
            Button("PlayButton", view.transform, mainMenu, nameof(MainMenuController.OnPlayClick), "Menu.Play");
            Button("PacksButton", view.transform, mainMenu, nameof(MainMenuController.OnPacksClick), "Menu.Packs");
            var dailyButton = Button("DailyLevelButton", view.transform, mainMenu, nameof(MainMenuController.OnDailyLevelClick), "Menu.DailyLevel");
            // The timer text is a child of the daily level button, so its path ends in
            // "DailyLevelButton/Timer".
            mainMenu.dailyLevelTimerText = Label("Timer", dailyButton.transform);
            Button("StoreButton", view.transform, mainMenu, nameof(MainMenuController.OnStoreClick), "Menu.Store");
            Button("SettingsButton", view.transform, mainMenu, nameof(MainMenuController.OnSettingsClick), "Menu.Settings");
            // The text is filled by HintsAmountText using the given key, not by LocalizableText.
            HintsAmountLabel("HintsAmount", view.transform, "Menu.HintsAmount");

            // The SocialController is given the buttons' GameObjects rather than their Button
            // components.
            socialController.facebookLoginButton = Button("FacebookLoginButton", view.transform, socialController,
                nameof(SocialController.OnFacebookLoginClick), "Social.LoginFacebook").gameObject;
            socialController.googlePlayLoginButton = Button("GooglePlayLoginButton", view.transform, socialController,
                nameof(SocialController.OnGooglePlayLoginClick), "Social.LoginGooglePlay").gameObject;
            socialController.inviteFriendsButton = Button("InviteFriendsButton", view.transform, socialController,
                nameof(SocialController.OnInviteFriendsClick), "Social.InviteFriends").gameObject;
            return view;
        }

        /// <summary>
        /// Called twice, once for the main menu and once for the game progress, so two PackProgress
        /// trees exist. Their paths differ ("MainMenu/PackProgress/..." and
        /// ".../GameProgress/PackProgress/..."), and Find without a path prefix returns the later
        /// one.
        /// </summary>
        private PackProgressView BuildPackProgressView(Transform parent)
        {
            var packProgress = Add<PackProgressView>("PackProgress", parent);
            packProgress.packIconBackgroundImage = Add<Image>("IconBackground", packProgress.transform);
            packProgress.packIconImage = Add<Image>("Icon", packProgress.packIconBackgroundImage.transform);
            packProgress.progressImage = Add<Image>("Progress", packProgress.transform);
            packProgress.progressText = Label("Percent", packProgress.transform);
            packProgress.fullViewCanvasGroup = Add<CanvasGroup>("FullView", packProgress.transform);
            packProgress.fullViewCanvasGroup.alpha = 0f;
            // The full view starts transparent and inactive, so its Title text stays out of Screen
            // until the full view is activated.
            packProgress.fullViewCanvasGroup.gameObject.SetActive(false);
            packProgress.packTitleText = Label("Title", packProgress.fullViewCanvasGroup.transform);
            // The color spark template is a bare Image under _prefabs.
            packProgress.colorSparkPrefab = Add<Image>("ColorSpark", _prefabs).gameObject;
            return packProgress;
        }

        private GameObject BuildSelectPack(Transform canvas)
        {
            var view = Node("SelectPack", canvas, false);
            var selectPack = view.AddComponent<SelectPackController>();
            Label("Title", view.transform, "Packs.Title");
            selectPack.contentView = Node("Content", view.transform).GetComponent<RectTransform>();
            Button("BackButton", view.transform, selectPack, nameof(SelectPackController.OnBackClick), "Dialog.Close");

            var packItem = Add<PackItemView>("PackItem", _prefabs);
            packItem.contentView = Add<CanvasGroup>("Content", packItem.transform).GetComponent<RectTransform>();
            packItem.contentView.gameObject.AddComponent<Image>();
            packItem.progressImageMask = Add<Image>("ProgressMask", packItem.contentView);
            packItem.progressImage = Add<Image>("Progress", packItem.progressImageMask.transform);
            packItem.packIconImage = Add<Image>("Icon", packItem.contentView);
            packItem.packTitleText = Label("Title", packItem.contentView);
            packItem.levelsProgressText = Label("Levels", packItem.contentView);
            packItem.lockPackColor = new Color(0.6f, 0.6f, 0.6f, 0.8f);
            // The pack item's own node carries the Button, whose click calls OnSelectPack on that
            // same item. It gets no label child.
            packItem.gameObject.AddComponent<Button>().onClick.AddPersistentListener(packItem, nameof(PackItemView.OnSelectPack));
            selectPack.packItemViewPrefab = packItem.gameObject;
            return view;
        }

        private GameObject BuildGame(Transform canvas)
        {
            var view = Node("Game", canvas, false);
            var game = view.AddComponent<GameController>();

            game.headerView = Add<CanvasGroup>("Header", view.transform);
            Button("MenuButton", game.headerView.transform, game, nameof(GameController.OnMainMenuClick), "Menu.Packs");
            var progress = Add<GameProgressController>("GameProgress", view.transform);
            progress.packProgressView = BuildPackProgressView(progress.transform);
            // Two placements for the pack progress view: the top one with no Y offset at scale 1,
            // and the middle one at Y offset -600 at scale 2.
            progress.packProgressViewTopYOffset = 0f;
            progress.packProgressViewTopScale = 1f;
            progress.packProgressViewMiddleYOffset = -600f;
            progress.packProgressViewMiddleScale = 2f;
            progress.congratsText = Label("CongratsText", progress.transform);
            // The congratulations text starts inactive, so Screen does not list it until it is
            // shown.
            progress.congratsText.gameObject.SetActive(false);
            progress.continueButtonView = Add<CanvasGroup>("ContinueButton", progress.transform);
            // AddButton puts the Button on the existing ContinueButton node, so unlike the Button
            // helper it adds no Image there.
            AddButton(progress.continueButtonView.gameObject, progress, nameof(GameProgressController.OnContinueClick), "Game.Continue");
            game.gameProgressController = progress;

            game.statisticText = Label("StatisticText", view.transform);
            var hintWord = Add<HintWordView>("HintWord", view.transform);
            hintWord.canvasGroup = hintWord.gameObject.AddComponent<CanvasGroup>();
            hintWord.gameObject.AddComponent<GridLayoutGroup>();
            // The hint word lays its character views out in a grid inside a 900×120 area.
            hintWord.GetComponent<RectTransform>().sizeDelta = new Vector2(900f, 120f);
            var hintCharacter = Add<HintCharacterView>("HintCharacter", _prefabs);
            hintCharacter.contentView = hintCharacter.GetComponent<RectTransform>();
            hintCharacter.characterText = Label("Character", hintCharacter.transform);
            hintWord.characterHintViewPrefab = hintCharacter.gameObject;
            // The hint word starts hidden, and its character template lives under _prefabs.
            hintWord.gameObject.SetActive(false);
            game.hintWordView = hintWord;

            game.boardView = Add<CanvasGroup>("BoardView", view.transform);
            var board = Add<BoardController>("Board", game.boardView.transform);
            board.GetComponent<RectTransform>().sizeDelta = new Vector2(900f, 900f);
            board.gameObject.AddComponent<GridLayoutGroup>().spacing = new Vector2(10f, 10f);
            var pool = board.gameObject.AddComponent<CharacterCellsPool>();
            // The cell pool gets the template built under _prefabs. Only cells made from it under
            // the active board are seen by Player.BoardCells.
            pool.characterCellPrefab = BuildCharacterCell();
            board.currentWordText = Label("CurrentWordText", game.boardView.transform);
            // The tutorial cursor starts inactive. Its hand text is set directly, with no
            // localization key.
            board.tutorialCursor = Node("TutorialCursor", game.boardView.transform, false).GetComponent<RectTransform>();
            Label("Hand", board.tutorialCursor).text = "☝";

            game.footerView = Add<CanvasGroup>("Footer", view.transform);
            var hintButton = Add<HintButtonView>("HintButton", game.footerView.transform);
            // The hint button gets no "Label" child. Its localized title is added just below as a
            // text named "Title".
            AddButton(hintButton.gameObject, game, nameof(GameController.OnHintClick), null);
            hintButton.titleText = Label("Title", hintButton.transform, "Game.Hint");
            hintButton.hintsCountBadgeView = Node("Badge", hintButton.transform).GetComponent<RectTransform>();
            hintButton.hintsCountText = Label("Count", hintButton.hintsCountBadgeView);
            game.hintButtonView = hintButton;
            var bonusButton = Add<BonusHintsButtonView>("BonusHintsButton", game.footerView.transform);
            AddButton(bonusButton.gameObject, game, nameof(GameController.OnBonusHintsInfoClick), null);
            bonusButton.bonusInfoText = Label("Info", bonusButton.transform);
            bonusButton.bonusHintsAmountText = Label("Amount", bonusButton.transform);
            game.bonusHintsButtonView = bonusButton;
            // The game keeps only the RectTransform of the ask-friends button.
            game.askFriendsButton = Button("AskFriendsButton", game.footerView.transform, game, nameof(GameController.OnAskFriendsClick),
                "Game.AskFriends").GetComponent<RectTransform>();
            game.hintTutorialCursorView = Add<TutorialCursorView>("HintTutorialCursor", game.footerView.transform);
            Label("Hand", game.hintTutorialCursorView.transform).text = "☝";
            return view;
        }

        private GameObject BuildCharacterCell()
        {
            // The nesting CharacterCell → Content → Character is what Player.Screen relies on to
            // recognize board letters by their grandparent.
            var cell = Add<CharacterCellController>("CharacterCell", _prefabs);
            cell.contentPanel = Node("Content", cell.transform).GetComponent<RectTransform>();
            cell.backgroundImage = cell.contentPanel.gameObject.AddComponent<Image>();
            cell.characterText = Label("Character", cell.contentPanel);
            cell.defaultColor = Color.white;
            // Six colors for found words.
            cell.matchColors = new[]
            {
                new Color(0.95f, 0.5f, 0.5f), new Color(0.5f, 0.8f, 0.95f), new Color(0.6f, 0.9f, 0.5f),
                new Color(0.95f, 0.8f, 0.4f), new Color(0.75f, 0.6f, 0.95f), new Color(0.95f, 0.6f, 0.85f)
            };
            return cell.gameObject;
        }

        private void BuildDialogs(Transform parent)
        {
            var dialogs = Add<DialogsManager>("Dialogs", parent);
            // The loading screen is a live child of Dialogs rather than a template, so it wakes
            // with the scene when the root is activated.
            var loading = Add<LoadingScreenController>("LoadingScreen", dialogs.transform);
            loading.canvasGroup = loading.gameObject.AddComponent<CanvasGroup>();
            loading.loadingView = Node("LoadingView", loading.transform);
            Label("Text", loading.loadingView.transform, "Loading.Text");
            dialogs.LoadingScreenController = loading;

            // Dialog builds the template under _prefabs and hands back, through content, the
            // Content node that its texts and buttons go into.
            var info = Dialog<InfoDialogController>("InfoDialog", out var content);
            info.titleText = Label("Title", content);
            info.messageText = Label("Message", content);
            Button("OkButton", content, info, nameof(InfoDialogController.OnCloseButtonClick), "Dialog.Ok");
            dialogs.InfoDialogPrefab = info.gameObject;

            var bonus = Dialog<BonusHintsInfoDialogController>("BonusHintsInfoDialog", out content);
            bonus.titleText = Label("Title", content);
            bonus.bonusDoneMessageText = Label("DoneMessage", content);
            bonus.bonusHintsAmountText = Label("HintsAmount", content);
            bonus.newBonusMessageText = Label("NewBonusMessage", content);
            // The bonus dialog's OK button calls the base CloseDialog directly.
            Button("OkButton", content, bonus, nameof(BaseDialogController.CloseDialog), "Dialog.Ok");
            dialogs.BonusHintsInfoDialogPrefab = bonus.gameObject;

            dialogs.StoreDialogPrefab = BuildStoreDialog();
            dialogs.SaleDialogPrefab = BuildSaleDialog();

            var rate = Dialog<RateAppDialogController>("RateAppDialog", out content);
            Label("Title", content, "Dialog.RateApp.Title");
            Label("Message", content, "Dialog.RateApp.Message");
            Button("RateButton", content, rate, nameof(RateAppDialogController.OnRateClick), "Dialog.RateApp.Rate");
            Button("LaterButton", content, rate, nameof(RateAppDialogController.OnLaterClick), "Dialog.RateApp.Later");
            Button("CancelButton", content, rate, nameof(RateAppDialogController.OnCancelClick), "Dialog.RateApp.Cancel");
            dialogs.RateAppDialogPrefab = rate.gameObject;

            var receive = Dialog<ReceiveHintsDialogController>("ReceiveHintsDialog", out content);
            Label("Title", content, "Dialog.ReceiveHints.Title");
            receive.messageText = Label("Message", content);
            Button("OkButton", content, receive, nameof(ReceiveHintsDialogController.OnCloseButtonClick), "Dialog.Ok");
            dialogs.ReceiveHintsDialogPrefab = receive.gameObject;

            var tutorial = Dialog<TutorialInfoDialogController>("TutorialInfoDialog", out content);
            tutorial.messageText = Label("Message", content);
            Button("OkButton", content, tutorial, nameof(TutorialInfoDialogController.OnCloseButtonClick), "Dialog.Ok");
            dialogs.TutorialInfoDialogPrefab = tutorial.gameObject;

            // The daily level tutorial has no controller of its own, only BaseDialogController
            // with a fixed localized message.
            var daily = Dialog<BaseDialogController>("DailyLevelTutorialDialog", out content);
            Label("Message", content, "Dialog.DailyLevelTutorial.Message");
            Button("OkButton", content, daily, nameof(BaseDialogController.CloseDialog), "Dialog.Ok");
            dialogs.DailyLevelTutorialDialogPrefab = daily.gameObject;

            var settings = Dialog<SettingsDialogController>("SettingsDialog", out content);
            settings.titleText = Label("Title", content);
            settings.languageTitleText = Label("LanguageTitle", content);
            settings.languageButton = Button("LanguageButton", content, settings, nameof(SettingsDialogController.OnSelectLanguageClick), null);
            settings.soundTitleText = Label("SoundTitle", content);
            settings.soundToogle = Add<Toggle>("SoundToggle", content);
            // Setting isOn through "toggle SoundToggle on|off" reaches OnSoundToggleStateChanges
            // through this listener.
            settings.soundToogle.onValueChanged.AddPersistentListener(settings, nameof(SettingsDialogController.OnSoundToggleStateChanges));
            settings.versionText = Label("Version", content);
            Button("CloseButton", content, settings, nameof(SettingsDialogController.CloseDialog), "Dialog.Close");
            dialogs.SettingsDialogPrefab = settings.gameObject;

            var language = Dialog<SelectLanguageDialogController>("SelectLanguageDialog", out content);
            Label("Title", content, "Dialog.Language.Title");
            // LocaleNames is read during the build, while the root is still inactive, so it has to
            // be available before any of the scene's scripts wake. Each locale's button node is
            // named after the locale, so "click NAME" finds it by that name. The locale is also
            // passed to OnLanguageSelect, and the label shows the raw locale name with no
            // LocalizableText.
            foreach (var locale in LocalizationUtils.Instance.LocaleNames)
            {
                var button = Button(locale, content, language, nameof(SelectLanguageDialogController.OnLanguageSelect), null, locale);
                Label("Label", button.transform).text = locale;
            }
            dialogs.SelectLanguageDialogPrefab = language.gameObject;
        }

        private GameObject BuildStoreDialog()
        {
            var store = Dialog<StoreDialogController>("StoreDialog", out var content);
            Label("Title", content, "Dialog.Store.Title");
            store.currentHintsAmountText = Label("CurrentHintsAmount", content);
            // The text is filled by HintsAmountText with the store's own key.
            store.currentHintsAmountText.gameObject.AddComponent<HintsAmountText>().localizedStringKey = "Dialog.Store.CurrentHintsAmount";
            store.saleItemView = StoreItem("SaleItem", content, store, nameof(StoreDialogController.BuySaleItem), null);
            // Four store items, each passing its index to BuyItem. For example, StoreItem2's
            // BuyButton calls BuyItem with 2. Index 0 is a boxed int rather than null, so it also
            // takes the argument path in AddButton. The sale item passes null and so gets the
            // listener without an argument.
            store.storeItemViews = new StoreItemView[4];
            for (var i = 0; i < store.storeItemViews.Length; i++)
            {
                store.storeItemViews[i] = StoreItem("StoreItem" + i, content, store, nameof(StoreDialogController.BuyItem), i);
            }
            store.videoItemView = Node("VideoItem", content);
            store.playRewardedVideoButton = Button("VideoButton", store.videoItemView.transform, store,
                nameof(StoreDialogController.ShowRewardedVideo), "Dialog.Store.Video");
            store.rewardedVideoTimer = Label("VideoTimer", store.videoItemView.transform);
            Button("CloseButton", content, store, nameof(StoreDialogController.CloseDialog), "Dialog.Close");
            return store.gameObject;
        }

        private StoreItemView StoreItem(string name, Transform parent, StoreDialogController store, string buyMethod, object argument)
        {
            var item = Add<StoreItemView>(name, parent);
            item.hintsAmountText = Label("Hints", item.transform);
            item.bonusHintsAmountText = Label("Bonus", item.transform);
            item.itemDescriptionText = Label("Description", item.transform);
            item.popularMarkView = Label("Popular", item.transform, "Dialog.Store.Item.Popular").gameObject;
            item.bestDealMarkView = Label("BestDeal", item.transform, "Dialog.Store.Item.BestDeal").gameObject;
            // The buy button gets no label key; the Price text inside it serves as its label.
            item.priceText = Label("Price", Button("BuyButton", item.transform, store, buyMethod, null, argument).transform);
            return item;
        }

        private GameObject BuildSaleDialog()
        {
            var sale = Dialog<SaleDialogController>("SaleDialog", out var content);
            Label("Title", content, "Dialog.Sale.Title");
            sale.saleMessageText = Label("Message", content);
            sale.saleTimerText = Label("Timer", content);
            Button("BuyButton", content, sale, nameof(SaleDialogController.BuySaleItem), "Dialog.Sale.Buy");
            Button("CloseButton", content, sale, nameof(SaleDialogController.CloseDialog), "Dialog.Close");
            return sale.gameObject;
        }

        // Building blocks
        private T Dialog<T>(string name, out Transform content) where T : BaseDialogController
        {
            var dialog = Add<T>(name, _prefabs);
            // The dialog's own Image is a half-transparent black backdrop behind its 900×1000
            // Content.
            dialog.gameObject.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
            var contentView = Add<CanvasGroup>("Content", dialog.transform);
            contentView.GetComponent<RectTransform>().sizeDelta = new Vector2(900f, 1000f);
            // The content view is recorded in the dialog's _content field.
            dialog._content = contentView.gameObject;
            content = contentView.transform;
            return dialog;
        }

        private static GameObject Node(string name, Transform parent, bool active = true)
        {
            var node = new GameObject(name);
            // worldPositionStays is false, so the node keeps its local position, rotation and
            // scale under the new parent.
            node.transform.SetParent(parent, false);
            // With active false, the node and everything later added under it stay inactive until
            // it is switched on.
            node.SetActive(active);
            return node;
        }

        private static T Add<T>(string name, Transform parent) where T : Component
        {
            return Node(name, parent).AddComponent<T>();
        }

        /// <summary>A text; with a key, a LocalizableText fills it.</summary>
        private static Text Label(string name, Transform parent, string key = null)
        {
            var label = Add<Text>(name, parent);
            // Without a key the text starts empty and is filled by whatever component holds the
            // returned reference. Screen skips it while it is empty.
            if (key != null)
            {
                label.gameObject.AddComponent<LocalizableText>().resourceKey = key;
            }
            return label;
        }

        private static void HintsAmountLabel(string name, Transform parent, string key)
        {
            Label(name, parent).gameObject.AddComponent<HintsAmountText>().localizedStringKey = key;
        }

        /// <summary>A button whose click calls the target's public method, with the argument if one is given.</summary>
        private static Button Button(string name, Transform parent, Object target, string method, string labelKey, object argument = null)
        {
            var node = Node(name, parent);
            node.AddComponent<Image>();
            return AddButton(node, target, method, labelKey, argument);
        }

        private static Button AddButton(GameObject node, Object target, string method, string labelKey, object argument = null)
        {
            var button = node.AddComponent<Button>();
            // A null argument wires the method without arguments; any other value, including 0,
            // wires the overload that passes the argument.
            if (argument == null)
            {
                button.onClick.AddPersistentListener(target, method);
            }
            else
            {
                button.onClick.AddPersistentListener(target, method, argument);
            }
            if (labelKey != null)
            {
                // The label is always a child named "Label", which "click" can reach by its path,
                // such as "PlayButton/Label".
                Label("Label", node.transform, labelKey);
            }
            return button;
        }
    }
}
