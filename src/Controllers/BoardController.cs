/*
 * Runs the letter grid of one level. It lays out square cells taken from a pool and restores saved
 * progress. It turns a press and drag over cells into a WordPath and checks each finished path
 * against BoardInfo. Each found word locks its cells under a running word id, and the level
 * completes once that id reaches GuessedWordsCount. Hints and the tutorial cursor both walk
 * BoardInfo.Hints, skipping locked cells, to find the next word. Progress is saved per pack as a
 * semicolon-separated string, and Initialize must run before any other call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Fillword.Utils;
using Fillwords.Controllers.Dialogs;
using Fillwords.Models;
using Fillwords.Models.Board;
using Fillwords.Utils;
using Fillwords.Utils.Localization;
using Fillwords.Views.Hints;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Fillwords.Controllers
{
    public class BoardController : Singleton<BoardController>, IPointerUpHandler
    {
        public bool IsInteractive { get { return _isInteractive; } }

        // Public
        public Text currentWordText;
        public RectTransform tutorialCursor;
        
        // Private
        private BoardInfo _boardInfo;
        private RectTransform _rectTransform;
        private GridLayoutGroup _gridLayoutGroup;

        private CharacterCellsPool _characterCellsPool;
        /// <summary>
        /// Indexed [row, column], matching the row-major order of BoardInfo.Characters.
        /// </summary>
        private CharacterCellController[,] _charactersCell;

        private bool _isInteractive;
        /// <summary>
        /// Path being dragged; null when no selection is in progress.
        /// </summary>
        private WordPath _currentWordPath;
        /// <summary>
        /// Id given to the next found word. It equals the number of words found so far and is
        /// passed to each cell's select and lock calls.
        /// </summary>
        private int _currentWordId;
        private HintWordView _hintWordView;
        /// <summary>
        /// Cells of the hint word being revealed; null when no hint is active.
        /// </summary>
        private WordPath _currentHintWord;
        /// <summary>
        /// Index of the last revealed hint letter, 0 after the first hint request.
        /// </summary>
        private int _hintsCount;

        /// <summary>
        /// Upper-cased text of the last missing word tried, paired with _lastTriedWordCount to
        /// notice the same wrong word repeated.
        /// </summary>
        private string _lastTriedWord;
        private int _lastTriedWordCount;
        private int _triedWrongLengthWordCount;
        /// <summary>
        /// Missing-word attempts counted toward showing the hint tutorial cursor.
        /// </summary>
        private int _triesWordCount;
        
        private bool _tutorial;


        // Messages
        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _gridLayoutGroup = GetComponent<GridLayoutGroup>();
            _characterCellsPool = GetComponent<CharacterCellsPool>();
        }


        // Public
        public void Initialize(BoardInfo boardInfo, bool continueGame)
        {
            // Input stays off until the show animation finishes.
            _isInteractive = false;
            
            _boardInfo = boardInfo;
            _hintWordView = GameController.Instance.hintWordView;
            
            CreateBoard(continueGame);
        }

        private void CreateBoard(bool continueGame)
        {
            // Resets selection, hint and retry state before loading, so nothing from a previous
            // level carries over.
            _currentWordId = 0;
            _currentHintWord = null;
            _hintsCount = 0;
            _currentWordPath = null;
            _lastTriedWord = string.Empty;
            _lastTriedWordCount = 0;
            _triedWrongLengthWordCount = 0;
            _triesWordCount = 0;
            UpdateCurrentWordText();

            _gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            _gridLayoutGroup.constraintCount = _boardInfo.Size;

            // The cell side is the smaller of what fits horizontally and vertically, so cells stay
            // square. For a 600x800 area, spacing 10 and Size 5: (600-40)/5 = 112 and (800-40)/5 =
            // 152, giving 112.
            var cellSize = Mathf.Min(
                (_rectTransform.sizeDelta.x - _gridLayoutGroup.spacing.x * (_boardInfo.Size - 1)) / _boardInfo.Size,
                (_rectTransform.sizeDelta.y - _gridLayoutGroup.spacing.y * (_boardInfo.Size - 1)) / _boardInfo.Size);
            _gridLayoutGroup.cellSize = new Vector2(cellSize, cellSize);
            
            _charactersCell = new CharacterCellController[_boardInfo.Size, _boardInfo.Size];
            for (var i = 0; i < _boardInfo.Size; i++)
            {
                for (var j = 0; j < _boardInfo.Size; j++)
                {
                    var characterCellController = _characterCellsPool.GetCharacterCell();
                    // Characters is a flat row-major string: with Size 4, cell (2, 1) takes
                    // character 2*4+1 = 9.
                    characterCellController.SetupCharacterCell(new IntVector2(i, j), _boardInfo.Characters[i * _boardInfo.Size + j].ToString(), _boardInfo.Size);
                    _charactersCell[i, j] = characterCellController;
                }
            }

            // Loading runs after every cell exists, because it locks cells first and then replays
            // hint steps that read those locks.
            LoadBoardState();
            
            ShowBoardCells(() =>
            {
                _isInteractive = true;
                // The rate dialog is considered only after the board becomes interactive, and only
                // past the first pack or from level RateAppDialogMinPassedLevelsCount on.
                if (_boardInfo.PackId > 1 || _boardInfo.LevelId >= Consts.RateAppDialogMinPassedLevelsCount)
                {
                    if (RateAppDialogController.IsDialogAvailable())
                    {
                        DialogsManager.Instance.ShowRateAppDialog();
                    }
                }
            });
        }
        
        
        // Animations
        private void ShowBoardCells(Action onComplete)
        {
            for (var i = 0; i < _boardInfo.Size; i++)
            {
                for (var j = 0; j < _boardInfo.Size; j++)
                {
                    // Cells appear in L-shaped bands from the top-left. With Size 5, cell (3, 1)
                    // starts at 0.3 s and the last band at 0.4 s.
                    _charactersCell[i, j].PlayShowCellAnimation(Mathf.Max(i, j) * 0.1f);
                }
            }

            var sequence = DOTween.Sequence();
            // Fires one band after the last cell starts: (5+1)*0.1 = 0.6 s for Size 5.
            sequence.InsertCallback((_boardInfo.Size + 1) * 0.1f, () =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
        public void HideBoardCells(Action onComplete)
        {
            for (var i = 0; i < _boardInfo.Size; i++)
            {
                for (var j = 0; j < _boardInfo.Size; j++)
                {
                    // Reverse of the show order: the bottom-right cell starts at once and, with
                    // Size 5, cell (0, 0) starts at 0.4 s.
                    _charactersCell[i, j].PlayHideCellAnimation(Mathf.Max(_boardInfo.Size - i - 1, _boardInfo.Size - j - 1) * 0.1f);
                }
            }
            
            var sequence = DOTween.Sequence();
            sequence.InsertCallback((_boardInfo.Size + 1) * 0.1f, () =>
            {
                for (var i = 0; i < _boardInfo.Size; i++)
                {
                    for (var j = 0; j < _boardInfo.Size; j++)
                    {
                        // Cells go back to the pool only after every hide animation has had its
                        // delay, so a new board can reuse them.
                        _characterCellsPool.ReleaseCharacterCell(_charactersCell[i, j]);
                    }
                }
                if (onComplete != null)
                {
                    onComplete();
                }
                // Cleared after onComplete, so that callback can still read the board, while later
                // calls cannot.
                _boardInfo = null;
            });
        }


        // Hints
        public void SetTutorial(bool tutorial)
        {
            _tutorial = tutorial;
        }
        public void ShowTutorial()
        {
            if (!_tutorial)
            {
                return;
            }
            // Builds the next word by adding unlocked hint cells in Hints order and stops as soon
            // as the path checks as a valid word. This is the same walk ShowHint uses.
            var tutorialHintWord = new WordPath(_boardInfo.Size);
            for (var i = 0; i < _boardInfo.Hints.Count; i++)
            {
                var hintPos = IntVector2.MatrixPosition(_boardInfo.Hints[i], _boardInfo.Size);
                if (!_charactersCell[hintPos.x, hintPos.y].IsLocked)
                {
                    tutorialHintWord.AddCharacterCell(_charactersCell[hintPos.x, hintPos.y]);
                    if (_boardInfo.CheckFoundWordPath(tutorialHintWord) == BoardInfo.CheckFoundWordResult.Valid)
                    {
                        break;
                    }
                }
            }

            // Nothing to point at when every hint cell is already locked.
            if (tutorialHintWord.Path.Count == 0)
            {
                return;
            }
            var positions = new Vector3[tutorialHintWord.Path.Count];
            for (var i = 0; i < positions.Length; i++)
            {
                positions[i] = tutorialHintWord.Path[i].transform.position;
            }
            tutorialCursor.gameObject.SetActive(true);
            tutorialCursor.transform.position = positions[0];
            // The cursor travels through the word's letters at 0.75 s per letter and loops until
            // HideTutorial kills tweens on its transform.
            tutorialCursor.transform.DOPath(positions, 0.75f * positions.Length, PathType.CatmullRom, PathMode.Sidescroller2D, 10).SetLoops(-1);
        }
        public void HideTutorial()
        {
            if (!_tutorial)
            {
                return;
            }
            tutorialCursor.gameObject.SetActive(false);
            DOTween.Kill(tutorialCursor.transform);
        }

        public void ShowHint(bool simulation = false)
        {
            // The first request builds the hint word and reveals its letter 0. Each later request
            // reveals one more letter. Once every letter has been shown, the next request submits
            // the whole hint path as if the player had dragged it. For a 4-letter hint, requests 1
            // to 4 reveal letters 0 to 3 and request 5 completes the word.
            if (_currentHintWord == null)
            {
                _currentHintWord = new WordPath(_boardInfo.Size);
                _hintsCount = 0;
                for (var i = 0; i < _boardInfo.Hints.Count; i++)
                {
                    var hintPos = IntVector2.MatrixPosition(_boardInfo.Hints[i], _boardInfo.Size);
                    if (!_charactersCell[hintPos.x, hintPos.y].IsLocked)
                    {
                        _currentHintWord.AddCharacterCell(_charactersCell[hintPos.x, hintPos.y]);
                        if (_boardInfo.CheckFoundWordPath(_currentHintWord) == BoardInfo.CheckFoundWordResult.Valid)
                        {
                            break;
                        }
                    }
                }

                _hintWordView.Initialize(_currentHintWord.Path.Count);
            }
            else
            {
                _hintsCount++;
                if (_hintsCount >= _currentHintWord.Path.Count)
                {
                    _currentWordPath = _currentHintWord;
                    UpdateCurrentWordText();

                    HideHint();
                    OnWordSelected();
                    return;
                }
            }
            // In simulation the letter is set with the last argument false and nothing is saved;
            // LoadBoardState uses this to replay saved hint progress.
            _hintWordView.SetCharacter(_hintsCount, _currentHintWord.Word[_hintsCount].ToString(), !simulation);
            if (!simulation)
            {
                SaveBoardState();
            }
        }
        private void HideHint()
        {
            _currentHintWord = null;
            _hintsCount = 0;
            GameController.Instance.HideHintWordView();
        }


        // Cell Event Handling
        public void OnPointerUp(PointerEventData eventData)
        {
        }

        public void OnCellDown(CharacterCellController characterCellController)
        {
            if (!_isInteractive)
            {
                return;
            }
            AddCharacterToCurrentWord(characterCellController);
        }
        public void OnCellUp(CharacterCellController characterCellController)
        {
            if (!_isInteractive)
            {
                return;
            }
            if (_currentWordPath != null)
            {
                OnWordSelected();
            }
        }

        /// <summary>
        /// Entering a cell only extends a path that OnCellDown already started.
        /// </summary>
        public void OnCellEnter(CharacterCellController characterCellController)
        {
            if (_currentWordPath == null || !_isInteractive)
            {
                return;
            }
            AddCharacterToCurrentWord(characterCellController);
        }
        public void OnCellExit(CharacterCellController characterCellController)
        {
        }

        private void AddCharacterToCurrentWord(CharacterCellController characterCellController)
        {
            // Cells of found words cannot join a new selection.
            if (characterCellController.IsLocked)
            {
                return;
            }
            if (_currentWordPath == null)
            {
                _currentWordPath = new WordPath(_boardInfo.Size);
            }
            
            // Snapshot taken before the add, so cells that AddCharacterCell drops from the path
            // can be found and unselected.
            var oldPath = new List<CharacterCellController>(_currentWordPath.Path);
            // A rejected cell leaves both the path and the highlighting unchanged.
            if (!_currentWordPath.AddCharacterCell(characterCellController))
            {
                return;
            }
            for (var i = 0; i < oldPath.Count; i++)
            {
                if (!_currentWordPath.Path.Contains(oldPath[i]))
                {
                    oldPath[i].UnselectCharacterCell();
                }
            }

            // Only a cell new to the path is highlighted, under the id of the word being searched.
            if (!oldPath.Contains(characterCellController))
            {
                characterCellController.SelectCharacterCell(_currentWordId);
            }
            UpdateCurrentWordText();
            
            SoundController.Instance.PlaySelectCharacterSound(_currentWordPath.Word.Length);
        }
        private void UpdateCurrentWordText()
        {
            if (_currentWordPath == null)
            {
                currentWordText.text = string.Empty;
            }
            else
            {
                currentWordText.text = _currentWordPath.Word.ToUpper();
            }
        }
        private void OnWordSelected()
        {
            // A valid path is locked as found. A word missing from the level and a real word on a
            // wrong path each lead to their own feedback and unselect the path. Every branch ends
            // with the selection cleared.
            switch (_boardInfo.CheckFoundWordPath(_currentWordPath))
            {
                case BoardInfo.CheckFoundWordResult.Valid:
                    OnWordFound();
                    _lastTriedWord = string.Empty;
                    _lastTriedWordCount = 0;
                    _triedWrongLengthWordCount = 0;
                    _triesWordCount = 0;
                    GameController.Instance.hintTutorialCursorView.gameObject.SetActive(false);
                    break;
                case BoardInfo.CheckFoundWordResult.WordIsMissing:
                    SoundController.Instance.PlaySelectWordFailedSound();
                    _triesWordCount++;
                    // After HintsTutorialMaxTryWrongWordCount missing words, and only while the
                    // hints tutorial has not been shown, the hint cursor appears and the count
                    // restarts.
                    if (_triesWordCount >= Consts.HintsTutorialMaxTryWrongWordCount && !PlayerSettings.Instance.IsHintsTutorialShown)
                    {
                        _triesWordCount = 0;
                        GameController.Instance.hintTutorialCursorView.gameObject.SetActive(true);
                    }
                    // Words shorter than three letters are counted apart from repeated tries. The
                    // warning appears once the count exceeds MaxTryWrongWordLengthCount, so a
                    // limit of 2 shows it on the third short word in a row.
                    if (_currentWordPath.Word.Length < 3)
                    {
                        _triedWrongLengthWordCount++;
                        if (_triedWrongLengthWordCount > Consts.MaxTryWrongWordLengthCount)
                        {
                            DialogsManager.Instance.ShowInfoDialog(
                                LocalizedStringHelper.Instance.LocalizedString("Dialog.Warning.Title"),
                                LocalizedStringHelper.Instance.LocalizedString("Game.WrongWordLength"));
                            _triedWrongLengthWordCount = 0;
                        }
                        _lastTriedWord = string.Empty;
                        _lastTriedWordCount = 0;
                    }
                    else
                    {
                        _triedWrongLengthWordCount = 0;
                            // Words are compared upper-cased. The same missing word tried more
                            // than MaxTryWrongWordCount times in a row shows the no-word dialog,
                            // and a different word restarts the count at 1.
                            if (_lastTriedWord.Equals(_currentWordPath.Word.ToUpper()))
                        {
                            _lastTriedWordCount++;
                        }
                        else
                        {
                            _lastTriedWord = _currentWordPath.Word.ToUpper();
                            _lastTriedWordCount = 1;
                        }
                        if (_lastTriedWordCount > Consts.MaxTryWrongWordCount)
                        {
                            DialogsManager.Instance.ShowInfoDialog(
                                LocalizedStringHelper.Instance.LocalizedString("Dialog.Warning.Title"),
                                string.Format(LocalizedStringHelper.Instance.LocalizedString("Game.NoWord"), _currentWordPath.Word.ToUpper()));
                            _lastTriedWord = string.Empty;
                            _lastTriedWordCount = 0;
                        }
                    }
                    // Cells already locked keep their found-word state; only the rest are
                    // released.
                    for (var i = 0; i < _currentWordPath.Path.Count; i++)
                    {
                        if (!_currentWordPath.Path[i].IsLocked)
                        {
                            _currentWordPath.Path[i].UnselectCharacterCell(true);
                        }
                    }
                    break;
                // Resets the repeat counters but not _triesWordCount, which counts only missing
                // words.
                case BoardInfo.CheckFoundWordResult.InvalidPath:
                    SoundController.Instance.PlaySelectWordFailedSound();

                    DialogsManager.Instance.ShowInfoDialog(
                        LocalizedStringHelper.Instance.LocalizedString("Dialog.Warning.Title"),
                        string.Format(LocalizedStringHelper.Instance.LocalizedString("Game.TryAnotherPath"),
                            _currentWordPath.Word.ToUpper()));
                    _lastTriedWord = string.Empty;
                    _lastTriedWordCount = 0;
                    _triedWrongLengthWordCount = 0;
                    for (var i = 0; i < _currentWordPath.Path.Count; i++)
                    {
                        if (!_currentWordPath.Path[i].IsLocked)
                        {
                            _currentWordPath.Path[i].UnselectCharacterCell(true);
                        }
                    }
                    break;
                default:
                    // Reached only for a result value this switch does not handle.
                    throw new ArgumentOutOfRangeException();
            }
            _currentWordPath = null;
            UpdateCurrentWordText();
        }
        private void OnWordFound()
        {
            SoundController.Instance.PlaySelectWordSuccessSound();
            // The hint is dropped when the found word's text matches the hint word, even if the
            // player used other cells.
            if (_currentHintWord != null && _currentWordPath.Word.Equals(_currentHintWord.Word))
            {
                HideHint();
            }
            for (var i = 0; i < _currentWordPath.Path.Count; i++)
            {
                // Cells are locked under the current id before it advances, so each found word
                // keeps its own id.
                _currentWordPath.Path[i].LockCharacterCell(_currentWordId);
            }
            _currentWordId++;
            
            GameController.Instance.OnWordFound();

            // Hiding first stops the old cursor tween, so ShowTutorial can point at the next word.
            HideTutorial();
            // Finishing the last word disables input, hides the banner and calls OnLevelComplete
            // after a one-second delay. This branch does not save the board.
            if (_currentWordId >= _boardInfo.GuessedWordsCount)
            {
                _isInteractive = false;
                AdsController.Instance.HideBannerAd();
                DOTween.Sequence().InsertCallback(1, () =>
                {
                    GameController.Instance.OnLevelComplete();
                });
            }
            else
            {
                SaveBoardState();
                ShowTutorial();
            }
        }
        
        private void LoadBoardState()
        {
            var boardState = PlayerSettings.Instance.GetBoardState(_boardInfo.PackId);
            // Saved format is the hint index followed by one found-word id per cell in row-major
            // order, so Size 5 needs 26 entries. Any other count clears the saved state and the
            // board starts fresh.
            var entries = boardState.Split(';');
            if (entries.Length != _boardInfo.Size * _boardInfo.Size + 1)
            {
                PlayerSettings.Instance.SetBoardState(_boardInfo.PackId, string.Empty);
                return;
            }
            for (var i = 0; i < _boardInfo.Size; i++)
            {
                for (var j = 0; j < _boardInfo.Size; j++)
                {
                    // Negative ids mark cells not yet found.
                    var foundWordId = int.Parse(entries[i * _boardInfo.Size + j + 1]);
                    if (foundWordId >= 0)
                    {
                        _charactersCell[i, j].LockCharacterCell(foundWordId, false);
                        // The next word id continues after the highest saved one: found ids 0, 1
                        // and 3 give 4.
                        _currentWordId = Math.Max(_currentWordId, foundWordId + 1);
                    }
                }
            }
            // -1 means no hint was active. Otherwise the first ShowHint call rebuilds the hint
            // word and each extra call reveals one more letter. A saved 2 makes three calls,
            // showing letters 0 to 2 and leaving _hintsCount at 2.
            var hintsCount = int.Parse(entries[0]);
            if (hintsCount >= 0)
            {
                GameController.Instance.ShowHintWordView(false);
                for (var i = 0; i < hintsCount + 1; i++)
                {
                    ShowHint(true);
                }
            }
        }
        private void SaveBoardState()
        {
            var boardState = new StringBuilder();
            // Writes -1 with no active hint, matching the check in LoadBoardState.
            boardState.Append(_currentHintWord == null ? -1 : _hintsCount);
            for (var i = 0; i < _charactersCell.GetLength(0); i++)
            {
                // The grid is square, so dimension 0 serves as the bound for both loops.
                for (var j = 0; j < _charactersCell.GetLength(0); j++)
                {
                    boardState.Append(";").Append(_charactersCell[i, j].FoundWordId);
                }
            }
            PlayerSettings.Instance.SetBoardState(_boardInfo.PackId, boardState.ToString());
        }
    }
}
