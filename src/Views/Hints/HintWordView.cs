/*
 * Lays out a hint word as a row of letter cells in a GridLayoutGroup and reuses cells from a pool.
 * Initialize must run before SetCharacter: it returns the previous cells to the pool, sizes the
 * grid for the new word and takes one cell per letter. Character indexes then run from 0 to
 * charactersCount - 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Fillwords.Views.Hints
{
    public class HintWordView : MonoBehaviour
    {
        public GameObject characterHintViewPrefab;
        [Space]
        public float maxCharacterViewSize = 100;
        public int initCharacterHintPoolSize = 20;

        public CanvasGroup canvasGroup;

        private RectTransform _rectTransform;
        private GridLayoutGroup _gridLayoutGroup;

        private List<HintCharacterView> _hintCharacters = new List<HintCharacterView>();
        /// <summary>
        /// Inactive cells ready for reuse; the active cells for the current word sit in
        /// _hintCharacters in letter order.
        /// </summary>
        private List<HintCharacterView> _hintCharactersPool = new List<HintCharacterView>();

        void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            _rectTransform = GetComponent<RectTransform>();
            _gridLayoutGroup = GetComponent<GridLayoutGroup>();

            // Pre-creates inactive cells, so words up to initCharacterHintPoolSize letters need no
            // new instances.
            for (int i = 0; i < initCharacterHintPoolSize; i++)
            {
                InstantiateHintCharacterView();
            }
        }

        public void Initialize(int charactersCount)
        {
            for (int i = 0; i < _hintCharacters.Count; i++)
            {
                ReleaseHintCharacterView(_hintCharacters[i]);
            }
            _hintCharacters.Clear();

            // The width left after padding and gaps is split evenly; e.g. width 700, padding 10 +
            // 10, spacing 10 and 6 letters give (700 - 20 - 50) / 6 = 105, then capped at
            // maxCharacterViewSize.
            float cellSize = (_rectTransform.sizeDelta.x - _gridLayoutGroup.padding.left - _gridLayoutGroup.padding.right - (charactersCount - 1) * _gridLayoutGroup.spacing.x) / charactersCount;
            _gridLayoutGroup.cellSize = new Vector2(Mathf.Min(cellSize, maxCharacterViewSize), Mathf.Min(cellSize, maxCharacterViewSize));

            for (int i = 0; i < charactersCount; i++)
            {
                _hintCharacters.Add(GetHintCharacterView());
            }
        }

        public void SetCharacter(int characterIndex, string character, bool animated = true)
        {
            _hintCharacters[characterIndex].SetCharacter(character, animated);
        }

        private HintCharacterView GetHintCharacterView()
        {
            // Grows the pool by one when it is empty.
            if (_hintCharactersPool.Count == 0)
            {
                InstantiateHintCharacterView();
            }

            // Takes from the end of the list so nothing shifts; moving the cell to the last
            // sibling keeps grid order equal to letter order.
            HintCharacterView hintCharacterView = _hintCharactersPool[_hintCharactersPool.Count - 1];
            _hintCharactersPool.RemoveAt(_hintCharactersPool.Count - 1);

            hintCharacterView.Reset();
            hintCharacterView.gameObject.SetActive(true);
            hintCharacterView.transform.SetAsLastSibling();
            return hintCharacterView;
        }

        private void ReleaseHintCharacterView(HintCharacterView hintCharacterView)
        {
            hintCharacterView.gameObject.SetActive(false);
            _hintCharactersPool.Add(hintCharacterView);
        }

        private void InstantiateHintCharacterView()
        {
            HintCharacterView hintCharacterView = Instantiate(characterHintViewPrefab, Vector3.zero, Quaternion.identity).GetComponent<HintCharacterView>();
            hintCharacterView.transform.SetParent(transform, false);
            hintCharacterView.gameObject.SetActive(false);
            _hintCharactersPool.Add(hintCharacterView);
        }


    }
}
