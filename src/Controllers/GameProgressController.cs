/*
 * Animates the pack progress indicator. OnWordFound pulses the pack icon;
 * PlayLevelCompleteAnimation moves the indicator to the middle, fills it from the completed
 * level's ratio to the next one's, or switches to the next pack's icon when a pack was finished,
 * and then shows a continue button. The continuation passed in runs only after OnContinueClick,
 * which moves the indicator back to the top. Ratios are a level index over the pack's level count,
 * read from the last active ids that GameController saves before calling.
 */
using System;
using DG.Tweening;
using Fillwords.Models;
using Fillwords.Utils;
using UnityEngine;
using UnityEngine.UI;
using Fillwords.Utils.Localization;
using Fillwords.Views.Packs;

namespace Fillwords.Controllers
{
	public class GameProgressController : MonoBehaviour
	{
		public PackProgressView packProgressView;
		public float packProgressViewTopYOffset;
		public float packProgressViewTopScale;
		public float packProgressViewMiddleYOffset;
		public float packProgressViewMiddleScale;
		public Text congratsText;
		public CanvasGroup continueButtonView;

		private RectTransform _packProgressViewRectTransform;
		private Action _continueAction;
		/// <summary>
		/// Taken once in Awake, so pulses always return to the icon's starting size.
		/// </summary>
		private float _packIconScale;

		private void Awake()
		{
			_packProgressViewRectTransform = packProgressView.GetComponent<RectTransform>();
			_packIconScale = packProgressView.packIconBackgroundImage.transform.localScale.x;
			
			continueButtonView.gameObject.SetActive(false);
			
			UpdatePackProgressView();
		}

		private void OnEnable()
		{
			// Refreshes on every enable so the indicator shows the last active level.
			UpdatePackProgressView();
		}

		/// <summary>
		/// onMiddleAnimation runs at the peak, between the grow to 1.3 times and the shrink back;
		/// finalDialog is passed to SpawnColorSparks.
		/// </summary>
		public void OnWordFound(float directAnimationDuration = 0.2f,
			float backAnimationDuration = 0.2f, Action onMiddleAnimation = null, bool finalDialog = false)
		{
			packProgressView.SpawnColorSparks(finalDialog);
			// The resting scale, not the current one, which a pulse still running has enlarged.
			packProgressView.packIconBackgroundImage.transform.DOScale(_packIconScale*1.3f,
				directAnimationDuration).OnComplete(
				() =>
				{
					if (onMiddleAnimation != null)
						onMiddleAnimation();
					
					packProgressView.packIconBackgroundImage.transform.DOScale(_packIconScale,
						backAnimationDuration);
				});
		}

		public void PlayLevelCompleteAnimation(Action onComplete)
		{
			// Cleared so clicks during this animation run no earlier continuation.
			_continueAction = null;
			var phrases = LocalizedStringHelper.Instance.LocalizedString("Dialog.Final.DelightPhrases").Split(';');
			congratsText.text = phrases[UnityEngine.Random.Range(0, phrases.Length)];
			
			int packId = PlayerSettings.Instance.LastActivePackId;
			// This is the next level to play; the completed one is one below it.
			int levelId = PlayerSettings.Instance.LastActiveLevelId(packId);

			int prevPackId = -1;
			int prevLevelId = levelId - 1;
			// Level 0 means the completed level closed the previous pack: for pack 3 level 0 with
			// 8 levels in pack 2, prevPackId is 2, levelId 8 and prevLevelId 7, so the bar fills
			// from 7/8 to 8/8.
			if (prevLevelId < 0)
			{
				prevPackId = packId - 1;
				levelId = Singleton<PacksInfo>.Instance.packLevelsCount[prevPackId];
				prevLevelId = levelId - 1;
			}
			
			// For pack 1 level 4 of 10, the bar starts at 3/10 and fills to 4/10.
			packProgressView.SetupView(prevPackId < 0 ? packId : prevPackId, 
				(float)prevLevelId / Singleton<PacksInfo>.Instance.packLevelsCount[prevPackId < 0 ? packId : prevPackId]);
			packProgressView.SwitchToFullView(0.5f);
			_packProgressViewRectTransform.DOScale(packProgressViewMiddleScale, 0.5f);
			_packProgressViewRectTransform.DOAnchorPosY(
                    packProgressViewMiddleYOffset, 0.5f).OnComplete(() =>
				{
					congratsText.color = new Color(congratsText.color.r, congratsText.color.g,congratsText.color.b, 0);
					congratsText.gameObject.SetActive(true);
					congratsText.DOFade(1f, 0.3f).OnComplete(
						() =>
						{
							Singleton<SoundController>.Instance.PlayProgressCounterSound();
							packProgressView.PlayProgressAnimation(
								(float)levelId/Singleton<PacksInfo>.Instance.packLevelsCount[prevPackId < 0 ? packId : prevPackId], 
								() =>
								{
									Singleton<SoundController>.Instance.StopProgressCounterSound();
									// A finished pack gets the larger sparks and a pulse that ends
									// in the switch to the new pack's icon; otherwise a normal
									// pulse with final sparks.
									if (prevPackId >= 0)
									{
										Singleton<SoundController>.Instance.PlayLevelProgressNextPackSound();
										packProgressView.SpawnColorSparks(true);
										var packProgressViewScale = packProgressView.packIconBackgroundImage.transform.localScale.x;
										packProgressView.packIconBackgroundImage.transform.DOScale(packProgressViewScale*1.3f,
											0.5f).OnComplete(
											() =>
											{
												packProgressView.PlaySwitchPackAnimation(packId, 0, 1, () =>
												{
													packProgressView.packIconBackgroundImage.transform.DOScale(packProgressViewScale, 0.3f);
												});
											});
									}
									else
									{
										DG.Tweening.DOTween.Sequence().InsertCallback(0.2f, () => { Singleton<SoundController>.Instance.PlayLevelProgressSound(); });
										OnWordFound(0.2f, 0.2f, null, true);
									}
									
								}, 10f, 1f);
						});
					// The continue button appears 3.5 s after the text fades in when the pack
					// changed, else 2 s.
					DG.Tweening.DOTween.Sequence().InsertCallback(prevPackId >= 0 ? 3.5f : 2f, () =>
					{
						DG.Tweening.DOTween.Sequence().InsertCallback(0.7f,
							() => { Singleton<AdsController>.Instance.ShowInterstitialAd(packId > 3); });
						
						DG.Tweening.DOTween.Sequence().InsertCallback(0.1f, () => { Singleton<SoundController>.Instance.PlayShowContinueGameButtonAudioSource();	});
						
						continueButtonView.alpha = 0;
                        continueButtonView.gameObject.SetActive(true);
                        continueButtonView.DOFade(1f, 0.5f).OnComplete(() =>
                        {
							// Set only once the button has faded in; until then OnContinueClick
							// ignores clicks.
							_continueAction = () =>
							{
								congratsText.DOFade(0f, 0.3f).OnComplete(
									() =>
									{
										congratsText.gameObject.SetActive(false);
										packProgressView.SwitchToSimpleView(0.5f);
										_packProgressViewRectTransform.DOScale(packProgressViewTopScale, 0.5f);
                                        _packProgressViewRectTransform.DOAnchorPosY(packProgressViewTopYOffset, 0.5f)
                                            .OnComplete(() =>
									        {
												if(onComplete != null)
													onComplete();
									        });
									});
							};
                        });
					});
				});
		}

		public void OnContinueClick()
		{
			if (_continueAction != null)
			{
				Singleton<SoundController>.Instance.PlayClickSound();
				_continueAction();
				// Cleared after the call so repeated clicks cannot run the continuation twice.
				_continueAction = null;
				continueButtonView.DOFade(0, 0.3f).OnComplete(() => 
					continueButtonView.gameObject.SetActive(false));
			}
		}

		private void UpdatePackProgressView()
		{
			int packId = PlayerSettings.Instance.LastActivePackId;
			// E.g. level 3 of a 12-level pack shows as 0.25.
			packProgressView.SetupView(packId, 
				(float)PlayerSettings.Instance.LastActiveLevelId(packId) / 
				Singleton<PacksInfo>.Instance.packLevelsCount[packId]);
		}
	}
}
