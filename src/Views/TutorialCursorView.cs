using DG.Tweening;
using UnityEngine;

namespace Fillwords.Views
{
    /// <summary>
    /// A cursor that taps on the hint button while it is active.
    /// </summary>
    public class TutorialCursorView : MonoBehaviour
    {
        public float tapScale = 0.8f;
        public float tapDuration = 0.4f;

        private void OnEnable()
        {
            transform.localScale = Vector3.one;
            transform.DOScale(tapScale, tapDuration).SetLoops(-1);
        }

        private void OnDisable()
        {
            transform.DOKill();
        }
    }
}
