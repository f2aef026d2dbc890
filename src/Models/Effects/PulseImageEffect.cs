/*
 * Plays a repeating pulse while enabled. Every pulseDelay seconds a pooled CanvasGroup view is
 * reset to full alpha and scale one, then fades to zero while growing to maxScale over
 * pulseDuration, and goes back to the pool. Each chain of pulses carries a loop id, and OnDisable
 * bumps the current id so that callbacks from an older chain stop scheduling more pulses.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Fillwords.Models.Effects
{
	public class PulseImageEffect : MonoBehaviour
	{
		public GameObject pulseEffectViewPrefab;
		public float pulseDuration = 1f;
		public float pulseDelay = 0.3f;
		public float maxScale = 1.5f;

		private List<CanvasGroup> _pulseViews = new List<CanvasGroup>();
		
		private int _currentAnimationLoopId = 0;

		private void Awake()
		{
			// With the defaults, 1 / 0.3 + 2 is about 5.33, so the loop creates six views before
			// any pulse starts.
			var pulseViewsCount = pulseDuration / pulseDelay + 2;
			for (var i = 0; i < pulseViewsCount; i++)
			{
				InstantiatePulseView();
			}
		}

		private void PlayPulseAnimation(int loopId)
		{
			if (_currentAnimationLoopId != loopId)
			{
				return;
			}
            
			var pulseView = GetPulseView();
            
			pulseView.DOFade(0, pulseDuration);
			pulseView.transform.DOScale(maxScale, pulseDuration)
				.OnComplete(() => ReleasePulseView(pulseView));

			var sequence = DOTween.Sequence();
			// The next pulse runs from a sequence callback after pulseDelay. The loop id is
			// checked again there, so after a disable and re-enable the stale chain ends and only
			// the new one keeps going.
			sequence.InsertCallback(pulseDelay, () =>
			{
				if (isActiveAndEnabled && loopId == _currentAnimationLoopId)
				{
					PlayPulseAnimation(loopId);
				}
			});
		}

		private void OnEnable()
		{
			PlayPulseAnimation(_currentAnimationLoopId);			
		}

		private void OnDisable()
		{
			// все анимации пульсации остановятся за счет смены лупа
			_currentAnimationLoopId++;
		}

		private CanvasGroup GetPulseView()
		{
			if (_pulseViews.Count == 0)
			{
				InstantiatePulseView();
			}

			var pulseView = _pulseViews[_pulseViews.Count - 1];
			_pulseViews.RemoveAt(_pulseViews.Count - 1);
            
			pulseView.alpha = 1;
			pulseView.transform.localScale = Vector3.one;
			pulseView.gameObject.SetActive(true);

			return pulseView;
		}

		private void ReleasePulseView(CanvasGroup pulseView)
		{
			pulseView.gameObject.SetActive(false);
			_pulseViews.Add(pulseView);
		}

		private void InstantiatePulseView()
		{
			var pulseView = Object
				.Instantiate(pulseEffectViewPrefab, Vector3.zero, Quaternion.identity)
				.GetComponent<CanvasGroup>();
            
			pulseView.transform.SetParent(transform, false);
			pulseView.gameObject.SetActive(false);
              
			_pulseViews.Add(pulseView);
		}
	}
}
