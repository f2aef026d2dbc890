/*
 * Drives one letter cell of the word board. It holds the cell's grid position, letter and state,
 * and passes pointer down, up, enter and exit events to the BoardController singleton, which calls
 * back SelectCharacterCell, UnselectCharacterCell and LockCharacterCell. SetupCharacterCell resets
 * every state field and the visuals, so the same object can be set up again for a new board. Each
 * animation first kills the DOTween tweens on the content panel and the background, so a new
 * animation does not fight a running one. Colors come from matchColors, picked by word id modulo
 * the array length.
 */
using Fillwords.Models;
using Fillwords.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Fillwords.Controllers
{
    public class CharacterCellController : MonoBehaviour,
        IPointerDownHandler, IPointerUpHandler,
        IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// These are font size limits used as resizeTextMaxSize; the large one applies only to
        /// boards of size 2 or less.
        /// </summary>
        public int defaultCharacterTextSize = 200;
        public int largeCharacterTextSize = 300;

        public RectTransform contentPanel;
        public Image backgroundImage;
        public Text characterText;

        public Color defaultColor;
        public Color[] matchColors;

        private RectTransform _rectTransform;

        private IntVector2 _position;
        private string _character;
        private bool _isSelected;
        /// <summary>
        /// -1 means not locked, and IsLocked is true for any value of zero or more. The field holds
        /// a color index, not the word id, which is kept in _foundWordId.
        /// </summary>
        private int _lockedColorId = -1;
        private int _foundWordId = -1;
        private bool _isHint;

        public bool IsSelected
        {
            get { return _isSelected; }
        }

        public bool IsLocked
        {
            get { return _lockedColorId >= 0; }
        }
        
        public int FoundWordId
        {
            get { return _foundWordId; }
        }

        public bool IsHint
        {
            get { return _isHint; }
        }

        public IntVector2 Position
        {
            get { return _position; }
        }

        public string Character
        {
            get { return _character; }
        }

        private void Awake()
        {
            _rectTransform = this.GetComponent<RectTransform>();
        }

        public void SetupCharacterCell(IntVector2 position, string character, int boardSize)
        {
            _position = position;
            _character = character;

            characterText.text = character.ToUpper();

            _lockedColorId = -1;
            _foundWordId = -1;
            _isSelected = false;
            _isHint = false;

            contentPanel.localScale = Vector3.one;
            // A cell set up again may still carry the scale, rotation and color of an earlier
            // selection or lock, so they are reset here.
            contentPanel.rotation = Quaternion.Euler(Vector3.zero);
            backgroundImage.color = defaultColor;

            // For example, boardSize 2 gives the large limit and boardSize 5 gives the default.
            characterText.resizeTextMaxSize = boardSize <= 2 ? largeCharacterTextSize : defaultCharacterTextSize;

            this.gameObject.SetActive(true);

            // Moving the cell to the end of its parent's children makes it draw above its siblings
            // in the UI.
            _rectTransform.SetAsLastSibling();
        }

        public void SelectCharacterCell(int wordId)
        {
            _isSelected = true;
            // The word id picks the highlight color cyclically: with 5 match colors, word 7 uses
            // color 2.
            PlaySelectCharacterCellAnimation(wordId%matchColors.Length);
        }

        public void UnselectCharacterCell(bool wrongCharacter = false)
        {
            _isSelected = false;

            if (wrongCharacter)
            {
                PlayWrongCharacterCellAnimation();
            }
            else
            {
                PlayUnselectCharacterCellAnimation();
            }
        }

        public void LockCharacterCell(int wordId, bool animated = true)
        {
            // The same modulo rule as selection is used, so a found word keeps the color it was
            // highlighted with.
            _lockedColorId = wordId%matchColors.Length;
            _foundWordId = wordId;
            if (animated)
            {
                PlayLockCharacterCellAnimation();
            }
            else
            {
                backgroundImage.color = matchColors[_lockedColorId];   
            }
        }

        public void PlayShowCellAnimation(float delay)
        {
            ResetAnimations();
            contentPanel.localScale = Vector3.zero;
            // The content grows from zero to full scale over 0.3 s after the delay, so callers can
            // stagger cells.
            contentPanel.DOScale(Vector3.one, 0.3f).SetDelay(delay);
        }

        public void PlayHideCellAnimation(float delay)
        {
            ResetAnimations();
            contentPanel.localScale = Vector3.one;
            contentPanel.DOScale(Vector3.zero, 0.3f).SetDelay(delay);
        }

        public void SetHint()
        {
            _isHint = true;
        }

        private void PlaySelectCharacterCellAnimation(int selectColorId)
        {
            // A kill with complete=false leaves values where the tween stopped. Scale, rotation
            // and color are therefore snapped back before the new tweens start from a known state.
            ResetAnimations();
            contentPanel.localScale = Vector3.one;
            contentPanel.rotation = Quaternion.Euler(Vector3.zero);
            backgroundImage.color = defaultColor;
            contentPanel.DOScale(0.8f, 0.3f);
            contentPanel.DORotate(new Vector3(0, 0, 10f), 0.3f);
            backgroundImage.DOColor(matchColors[selectColorId], 0.3f);
        }

        private void PlayUnselectCharacterCellAnimation()
        {
            ResetAnimations();
            // This tweens back from wherever the kill left the values, without snapping first.
            contentPanel.DOScale(1f, 0.3f);
            contentPanel.DORotate(new Vector3(0, 0, 0f), 0.3f);
            backgroundImage.DOColor(defaultColor, 0.3f);
        }

        private void PlayWrongCharacterCellAnimation()
        {
            ResetAnimations();
            contentPanel.DOScale(1f, 0.1f);
            backgroundImage.DOColor(defaultColor, 0.3f);

            // The sequence targets contentPanel, so the DOKill on the panel in ResetAnimations
            // also stops this shake. It rotates to -5, +5 and -5 degrees, then back to 0, over
            // 0.35 s.
            var sequence = DOTween.Sequence().SetTarget(contentPanel);
            sequence.Append(contentPanel.DORotate(new Vector3(0, 0, -5f), 0.1f));
            sequence.Append(contentPanel.DORotate(new Vector3(0, 0, 5f), 0.1f));
            sequence.Append(contentPanel.DORotate(new Vector3(0, 0, -5f), 0.1f));
            sequence.Append(contentPanel.DORotate(new Vector3(0, 0, 0f), 0.05f));
        }

        private void PlayLockCharacterCellAnimation()
        {
            ResetAnimations();
            backgroundImage.DOColor(matchColors[_lockedColorId], 0.1f);
            contentPanel.DORotate(Vector3.zero, 0.1f);
            // This is a two-step bump to 1.1 and back to 1. The second step starts only when the
            // first completes, so a kill before then drops it too.
            contentPanel.DOScale(1.1f, 0.2f).OnComplete(() => {
                contentPanel.DOScale(1f, 0.2f);
            });
        }
        
        private void ResetAnimations()
        {
            contentPanel.DOKill(false);
            backgroundImage.DOKill(false);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Each pointer handler passes this cell to BoardController, which owns the selection
            // logic.
            Singleton<BoardController>.Instance.OnCellDown(this);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Singleton<BoardController>.Instance.OnCellUp(this);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Singleton<BoardController>.Instance.OnCellEnter(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Singleton<BoardController>.Instance.OnCellExit(this);
        }
    }
}
