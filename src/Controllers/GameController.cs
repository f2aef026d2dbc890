/*
 * Drives one level session. StartGame reads the last active pack and level from PlayerSettings,
 * builds the board, shows tutorial dialogs and requests a statistic, while OnWordFound and
 * OnLevelComplete react to board events. Completing a level advances and saves the pack and level
 * ids, reports scores and achievements, then either returns to a menu or plays the progress
 * animation; when that animation finishes, ShowGameViews calls StartGame again. Pack id -1 marks
 * the daily level, which grants hints and leads back to the main menu instead. Bonus-word progress
 * counts only while _isScoringLevel holds, and play time also needs a non-negative pack id.
 */
using System;
using System.Globalization;
using Fillword.Utils;
using Fillwords.Controllers.Dialogs;
using Fillwords.Models;
using Fillwords.Models.Board;
using Fillwords.Models.Server;
using Fillwords.Utils;
using Fillwords.Utils.Localization;
using Fillwords.Utils.Share;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using DG.Tweening;
using DG.Tweening.Plugins;
using Fillwords.Views;
using Fillwords.Views.Hints;

namespace Fillwords.Controllers
{
	public class GameController : Singleton<GameController>
	{
		public GameProgressController gameProgressController;
		public CanvasGroup headerView;
		public CanvasGroup boardView;
		public CanvasGroup footerView;

		public Text statisticText;
		
		public HintWordView hintWordView;
		public HintButtonView hintButtonView;
		public BonusHintsButtonView bonusHintsButtonView;
		public TutorialCursorView hintTutorialCursorView;
		
		public RectTransform askFriendsButton;

		/// <summary>
		/// Cached in Awake; every board call below goes through this reference.
		/// </summary>
		private BoardController _board;

		/// <summary>
		/// -1 for the daily level, otherwise an index into PacksInfo.packLevelsCount.
		/// </summary>
		private int _packId;
		private int _levelId;
		/// <summary>
		/// True only when the level being played is exactly the furthest unlocked one, so replays
		/// add no play time, level-progress analytics or bonus words.
		/// </summary>
		private bool _isScoringLevel;
		private BoardInfo _boardInfo;

		/// <summary>
		/// Seconds summed in Update; whole seconds move into PlayerSettings.PlayingLevelTime on
		/// disable or completion, and the fraction is dropped by the int cast.
		/// </summary>
		private float _playingLevelTime;

		private void Awake()
		{
			_board = Singleton<BoardController>.Instance;
		}

		private void Start()
		{
			// A negative aim means no bonus goal exists yet, so the first, smaller goal is
			// generated.
			if(PlayerSettings.Instance.BonusHintsAimWordsAmount < 0)
				GenerateBonusHints(true);
		}

		private void OnEnable()
		{
			// Reverses HideGameViews, which faded these groups to zero and deactivated them, so
			// the screen is fully visible each time it is enabled.
			headerView.alpha = 1f;
			boardView.alpha = 1f;
			footerView.alpha = 1f;
			
			headerView.gameObject.SetActive(true);
			boardView.gameObject.SetActive(true);
			footerView.gameObject.SetActive(true);

			// Stays empty until a ScoreCountRequest answers in StartGame.
			statisticText.text = string.Empty;

			hintTutorialCursorView.gameObject.SetActive(false);
		}

		private void OnDisable()
		{
			// Saves unsaved play time when the screen is left mid-level; the daily level (pack -1)
			// is never timed.
			if (_isScoringLevel && _packId >= 0)
			{
				PlayerSettings.Instance.PlayingLevelTime += (int) _playingLevelTime;
				_playingLevelTime = 0f;
			}
		}

		private void Update()
		{
			if (_isScoringLevel && _packId >= 0)
				_playingLevelTime += Time.deltaTime;
		}

		#region ButtonActions

		public void OnLevelComplete()
		{
			DG.Tweening.DOTween.Sequence().InsertCallback(0.1f, () => { Singleton<SoundController>.Instance.PlayLevelCompleteSound(); });

			hintTutorialCursorView.gameObject.SetActive(false);

			// Clears this pack's saved board so the finished layout is not restored later.
			PlayerSettings.Instance.SetBoardState(_packId, string.Empty);

			if (_isScoringLevel && _packId >= 0)
			{
				// Adds this session's seconds to the stored total, reports that total under the
				// level's score value, then resets both counters.
				PlayerSettings.Instance.PlayingLevelTime += (int)_playingLevelTime;
				Singleton<Analytics>.Instance.TrackPlayingLevelTime(
					Singleton<PacksInfo>.Instance.LevelInfoToScore(new IntVector2(_packId, _levelId)), 
					PlayerSettings.Instance.PlayingLevelTime);
				PlayerSettings.Instance.PlayingLevelTime = 0;
				_playingLevelTime = 0f;

				// Pairs with the true call in StartGame; false reports the end of the level.
				Singleton<Analytics>.Instance.TrackLevelProgress(false, _packId, _levelId);
			}

			// Daily level is completing
			if (_packId == -1)
			{
				PlayerSettings.Instance.HintsAmount += Consts.DailyLevelHintsBonus;
				PurchasesController.UpdateAllHintsAmountText();
				// The dialog callback leaves the level; the state updates below run without
				// waiting for it.
				Singleton<DialogsManager>.Instance.ShowReceiveHintsDialog(Consts.DailyLevelHintsBonus, () =>
				{
					if(hintWordView.isActiveAndEnabled)
						HideHintWordView();
					HideGameViews(() => Singleton<RouterController>.Instance.ShowMainMenuView());
				});
				
				// Update daily level state
				_levelId = (_levelId + 1)%Singleton<PacksInfo>.Instance.dailyLevelsCount;
				// _levelId was just advanced modulo dailyLevelsCount, so with 5 daily levels
				// finishing level 4 stores 0 as both unlocked and last active.
				PlayerSettings.Instance.SetUnlockedLevelId(_packId, _levelId);
				PlayerSettings.Instance.SetLastActiveLevelId(_packId, _levelId);
				PlayerSettings.Instance.LastDailyLevelCompleteDate = DateTime.Now;

				// Update notification
				Notifications.Instance.UpdateDailyLevelNotification();
				
				// Track event
				Singleton<Analytics>.Instance.TrackEvent("complete_daily_level");
				Singleton<Analytics>.Instance.TrackHintsAmountChanges(true, Consts.DailyLevelHintsBonus, "reward", "daily_level");
			}
			else
			{
				// Taken before the ids change, so the server request below is sent only if this
				// completion raised the score.
				int lastScore = PlayerSettings.Instance.CurrentScore();
				
				bool gameFinished = false;
				_levelId++;

				// Switch to next pack if necessary
				if (_levelId >= Singleton<PacksInfo>.Instance.packLevelsCount[_packId])
				{
					// Prepare for next start
					PlayerSettings.Instance.SetLastActiveLevelId(_packId, 0);
					// Past the pack's last level: the unlocked id becomes the level count, one
					// past the last index, and the pack's last active level resets to 0.
					PlayerSettings.Instance.SetUnlockedLevelId(_packId, _levelId);

					_packId++;

					// After the last pack the ids wrap to pack 0 and gameFinished is set.
					if (_packId >= Singleton<PacksInfo>.Instance.PacksCount)
					{
						// GAME FINISH!
						gameFinished = true;
						_packId = 0;
					}
					
					// Start new pack with the last unlocked level
					if (_packId == PlayerSettings.Instance.UnlockedPackId)
					{
						// Entering the furthest unlocked pack resumes at its unlocked level; a
						// pack already passed restarts at 0 with its saved board cleared.
						_levelId = PlayerSettings.Instance.UnlockedLevelId(_packId);
					}
					else
					{
						_levelId = 0;
						PlayerSettings.Instance.SetBoardState(_packId, String.Empty);
					}
				}
				
				// Update active pack and level
				PlayerSettings.Instance.LastActivePackId = _packId;
				PlayerSettings.Instance.SetLastActiveLevelId(_packId, _levelId);
				
				// Update unlocked levels
				PlayerSettings.Instance.UnlockedPackId = Math.Max(PlayerSettings.Instance.UnlockedPackId, _packId);
				// Both Max calls, here and for UnlockedPackId, keep stored progress from moving
				// backwards on a replay or after the wrap to pack 0.
				PlayerSettings.Instance.SetUnlockedLevelId(_packId, 
					Math.Max(PlayerSettings.Instance.UnlockedLevelId(_packId), _levelId));


				if (PlayerSettings.Instance.CurrentScore() > lastScore)
				{
					// Register score change on server
					Singleton<ServerRequestManager>.Instance.SendRequest(new SetScoreRequest(null, null));
				}

				// Update social achievements
				Social.ReportScore(
					Singleton<PacksInfo>.Instance.LevelInfoToScore(new IntVector2(_packId, _levelId)),
					"YOUR_LEADERBOARD_ID",
					result => { });
				// While in pack n, each completion reports achievement n-1 at 100%; after the wrap
				// to pack 0, the last pack's achievement is reported in the gameFinished branch.
				if(_packId > 0)
					Social.ReportProgress(GPGSIds.Achievements[_packId - 1], 100f, result => {});

				if (gameFinished)
				{
					OnMainMenuClick();
					Social.ReportProgress(
						GPGSIds.Achievements[Singleton<PacksInfo>.Instance.PacksCount - 1],
						100f,
						result => { });
				}
				else
				{
					// Views fade out, the progress animation plays, and ShowGameViews then
					// restarts via StartGame(false, true) on the ids saved above.
					HideGameViews(() => gameProgressController.PlayLevelCompleteAnimation(() => ShowGameViews()));
				}
			}
        }
		
		public void StartGame(bool dailyLevel = false, bool continueGame = false)
		{
			Singleton<SoundController>.Instance.PlayStartLevelSound();
			Singleton<AdsController>.Instance.ShowBannerAd();
			
			hintTutorialCursorView.gameObject.SetActive(false);
			
			_packId = dailyLevel ? -1 : PlayerSettings.Instance.LastActivePackId;
			_levelId = PlayerSettings.Instance.LastActiveLevelId(_packId);
			// E.g. unlocked pack 2 level 5 while playing pack 2 level 5 is scoring; pack 2 level 3
			// is a replay.
			_isScoringLevel = PlayerSettings.Instance.UnlockedPackId == _packId &&
				PlayerSettings.Instance.UnlockedLevelId(PlayerSettings.Instance.UnlockedPackId) == _levelId;
			
			_boardInfo = new BoardInfo(_packId, _levelId);
			
			_board.Initialize(_boardInfo, continueGame);
			// The first level of pack 0 and of pack 1 are the tutorial levels, matching the two
			// dialogs below.
			_board.SetTutorial((_packId == 0 || _packId == 1) && _levelId == 0);

			hintButtonView.UpdateState();
			
			statisticText.text = String.Empty;
			if (!dailyLevel)
			{
				// Asks for a count at this level's score value plus one; counts from 10 up use the
				// "0,0" pattern (1234 becomes "1,234"), smaller ones plain ToString because the
				// pattern would pad 7 to "07". On failure the text stays empty.
				Singleton<ServerRequestManager>.Instance.SendRequest(new ScoreCountRequest(
					Singleton<PacksInfo>.Instance.LevelInfoToScore(new IntVector2(_packId, _levelId)) + 1,
					count => statisticText.text = String.Format(
						LocalizedStringHelper.Instance.LocalizedString("Game.Statistic"),
						count < 10 ? count.ToString() : count.ToString("0,0", CultureInfo.InvariantCulture)),
                    () => statisticText.text = string.Empty
                    ));
			}

			if (_packId == 0 && _levelId == 0)
			{
				Singleton<DialogsManager>.Instance.ShowTutorialInfoDialog(
					LocalizedStringHelper.Instance.LocalizedString("Tutorial.Game.OneWord"),
					() =>
					{
						// The board tutorial starts only from the info dialog's close callback.
						_board.ShowTutorial();
					});
			}

			if (_packId == 1 && _levelId == 0)
			{
				Singleton<DialogsManager>.Instance.ShowTutorialInfoDialog(
					LocalizedStringHelper.Instance.LocalizedString("Tutorial.Game.TwoWord"),
					() =>
					{
						_board.ShowTutorial();
					});
			}

			if (_isScoringLevel && _packId >= 0)
			{
				Singleton<Analytics>.Instance.TrackLevelProgress(true, _packId, _levelId);
			}
		}
		
		public void OnWordFound() {
			// A clone flies to the pack progress icon while shrinking, so the board's own word
			// text stays in place.
			var foundWordGameObject = Instantiate(_board.currentWordText.gameObject, Vector3.zero, Quaternion.identity);
			// Parented without keeping world position, then placed at the word's world position.
			foundWordGameObject.transform.SetParent(transform, false);
			foundWordGameObject.transform.position = _board.currentWordText.transform.position;
			
			foundWordGameObject.transform.DOMove(gameProgressController.packProgressView.transform.position, 0.5f);
			foundWordGameObject.transform.DOScale(0, 0.5f).OnComplete(() =>
			{
				// On a scoring level each found word lowers the remaining count; at zero the
				// reward is aim / BonusWordsForHintRate hints, e.g. an aim of 30 at rate 10 gives
				// 3.
				if (_isScoringLevel)
				{
                    PlayerSettings.Instance.BonusHintsRemainWordsAmount--;
					if (PlayerSettings.Instance.BonusHintsRemainWordsAmount <= 0)
					{
						// Read before GenerateBonusHints replaces it, so the dialog gets both the
						// finished goal and the new one.
						var aimAmount = PlayerSettings.Instance.BonusHintsAimWordsAmount;
						var hintsAmount = aimAmount / Consts.BonusWordsForHintRate;
						PlayerSettings.Instance.HintsAmount += hintsAmount;
						PurchasesController.UpdateAllHintsAmountText();
						GenerateBonusHints();

						Singleton<DialogsManager>.Instance.ShowBonusHintsInfoDialog(aimAmount, hintsAmount,
							PlayerSettings.Instance.BonusHintsAimWordsAmount,
							PlayerSettings.Instance.BonusHintsAimWordsAmount / Consts.BonusWordsForHintRate);
						
						Singleton<Analytics>.Instance.TrackHintsAmountChanges(true, hintsAmount, "reward", "quest");
					}
					else
					{
						bonusHintsButtonView.UpdateView(true);
					}
				}
				
				GameObject.Destroy(foundWordGameObject);
			});

			// The progress pulse starts at 0.2 s, before the 0.5 s flight ends.
			DG.Tweening.DOTween.Sequence().InsertCallback(0.2f,
				() => { gameProgressController.OnWordFound(); });
		}

		public void OnMainMenuClick()
		{
			Singleton<SoundController>.Instance.PlayClickSound();
			_board.HideTutorial();
			Singleton<AdsController>.Instance.HideBannerAd();
			if(hintWordView.isActiveAndEnabled)
				HideHintWordView();
			HideGameViews(() => Singleton<RouterController>.Instance.ShowSelectPackView());
			DG.Tweening.DOTween.Sequence().InsertCallback(1f, () => { Singleton<AdsController>.Instance.ShowInterstitialAd(true); });
		}

		public void OnHintClick()
		{
			if (!_board.IsInteractive)
				return;

			// The level's score value serves as its id in analytics.
			int levelScore = Singleton<PacksInfo>.Instance.LevelInfoToScore(
				new IntVector2(_boardInfo.PackId, _boardInfo.LevelId));
			
			Singleton<SoundController>.Instance.PlayClickSound();
			hintTutorialCursorView.gameObject.SetActive(false);
			// Any click, even with no hints left, marks the hint tutorial as shown and hides its
			// cursor.
			PlayerSettings.Instance.IsHintsTutorialShown = true;

			// With no hints, the store opens and nothing is spent.
			if (PlayerSettings.Instance.HintsAmount == 0)
			{
				Singleton<PurchasesController>.Instance.OpenStore();
				
				Singleton<Analytics>.Instance.TrackEvent("click_hint_without_hints", "level_id", levelScore);
				return;
			}

			Singleton<Analytics>.Instance.TrackEvent("click_hint", "level_id", levelScore);
			
			if(!hintWordView.isActiveAndEnabled)
				ShowHintWordView();
			
			PlayerSettings.Instance.HintsAmount--;
			hintButtonView.UpdateState();
			_board.ShowHint(false);
			
			// Track event
			Singleton<Analytics>.Instance.TrackHintsAmountChanges(false, 1, "use_hint", "level_" + levelScore);
		}

		public void ShowHintWordView(bool animated = true)
		{
			// Cross-fades from the statistic text to the hint word view over 0.3 s;
			// HideHintWordView reverses it.
			statisticText.DOFade(0f, 0.3f).OnComplete(() => statisticText.gameObject.SetActive(false));
			hintWordView.gameObject.SetActive(true);
			hintWordView.canvasGroup.alpha = 0f;
			hintWordView.canvasGroup.DOFade(1f, 0.3f);
		}

		public void HideHintWordView()
		{
			hintWordView.canvasGroup.DOFade(0f, 0.3f).OnComplete(() => hintWordView.gameObject.SetActive(false));
			statisticText.gameObject.SetActive(true);
			statisticText.DOFade(1f, 0.3f);
		}

		public void OnBonusHintsInfoClick() {
			Singleton<SoundController>.Instance.PlayClickSound();
			Singleton<DialogsManager>.Instance.ShowInfoDialog(LocalizedStringHelper.Instance.LocalizedString("BonusHints.Info.Title"),
				string.Format(LocalizedStringHelper.Instance.LocalizedString("BonusHints.Info.Message"),
 					PlayerSettings.Instance.BonusHintsRemainWordsAmount, PlayerSettings.Instance.BonusHintsAimWordsAmount / Consts.BonusWordsForHintRate));
			
			Singleton<Analytics>.Instance.TrackEvent("click_bonus_hints_info");
		}

		private void GenerateBonusHints(bool firstGeneration = false)
		{
			// The first goal uses a third of both bounds.
			int amountMin = firstGeneration ? Consts.BonusHintsMinWordsAmount / 3 : Consts.BonusHintsMinWordsAmount;
			int amountMax = firstGeneration ? Consts.BonusHintsMaxWordsAmount / 3 : Consts.BonusHintsMaxWordsAmount;
			// Random.Range's int upper bound is exclusive, hence the + 1: with min 20, max 50 and
			// rate 10 the goal is 20, 30, 40 or 50.
			PlayerSettings.Instance.BonusHintsAimWordsAmount = amountMin + 
				UnityEngine.Random.Range(0, (amountMax - amountMin)/Consts.BonusWordsForHintRate + 1)*Consts.BonusWordsForHintRate;
			PlayerSettings.Instance.BonusHintsRemainWordsAmount = PlayerSettings.Instance.BonusHintsAimWordsAmount;

			bonusHintsButtonView.UpdateView(!firstGeneration);
		}

		public void OnAskFriendsClick()
		{
			Singleton<SoundController>.Instance.PlayClickSound();
			ShareManager.Instance.AskFriends();
			
			// Track event
			Singleton<Analytics>.Instance.TrackEvent("click_ask_friends");
		}

		private void HideGameViews(Action onComplete)
		{
			// The footer fades at once; the header fades after the board cells hide, and
			// onComplete runs without waiting for that fade.
			footerView.DOFade(0f, 0.3f).OnComplete(() => footerView.gameObject.SetActive(false));
			_board.HideBoardCells(() =>
			{
				headerView.DOFade(0f, 0.3f).OnComplete(() => headerView.gameObject.SetActive(false));
				if (onComplete != null)
					onComplete();
			});
		}

		private void ShowGameViews()
		{
			headerView.gameObject.SetActive(true);
			headerView.DOFade(1f, 0.3f);
			// Starts the level that OnLevelComplete saved, keeping any saved board state.
			StartGame(false, true);
			footerView.gameObject.SetActive(true);
			// The delay grows with board size, e.g. size 6 gives 0.3 s.
			footerView.DOFade(1f, 0.3f).SetDelay(_boardInfo.Size*0.1f/2);
		}

		#endregion
	}
}
