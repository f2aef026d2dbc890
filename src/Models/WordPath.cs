/*
 * Tracks the chain of board cells a player is tracing and the word that chain spells. A cell joins
 * only when it is orthogonally adjacent to the last cell. Reselecting a cell already in the chain
 * cuts the chain back to it. The chain can be turned into a sorted, direction-free key of cell
 * indexes, or checked for reading the same both ways.
 */
#region usings
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fillwords.Controllers;
using UnityEngine;
#endregion

namespace Fillwords.Models
{
    public class WordPath
    {
        public const string PathDelimiter = ";";

        private int _boardSize;
        private List<CharacterCellController> _path;
        private StringBuilder _word;

        public WordPath(int boardSize)
        {
            _boardSize = boardSize;
            _path = new List<CharacterCellController>();
            _word = new StringBuilder();
        }

        public List<CharacterCellController> Path
        {
            get { return _path; }
        }

        public string Word
        {
            get { return _word.ToString(); }
        }

        public bool AddCharacterCell(CharacterCellController cell)
        {
            int index = _path.IndexOf(cell);
            // Backtracking works like this: selecting the third cell of a five-cell path removes
            // cells three to five, then appends that cell again, leaving three. The word is cut at
            // the same index, which only lines up while each cell adds one character.
            if (index > -1)
            {
                _word.Remove(index, (_path.Count - index));
                _path.RemoveRange(index, (_path.Count - index));
            }
            else if (_path.Count > 0 &&
                Math.Abs(cell.Position.x - _path[_path.Count - 1].Position.x) + Math.Abs(cell.Position.y - _path[_path.Count - 1].Position.y) != 1)
                return false;
            _path.Add(cell);
            _word.Append(cell.Character);
            return true;
        }

        public string PathToString()
        {
            var orderedIndexes = new List<int>();
            for (int i = 0; i < _path.Count; ++i)
            {
                // Flattens (x, y) to x * boardSize + y. On a board of size 5, cells (1,2) and
                // (0,3) give 7 and 3, and sorting makes the key "3;7" whichever way the word was
                // traced.
                orderedIndexes.Add(_path[i].Position.x * _boardSize + _path[i].Position.y);
            }
            orderedIndexes.Sort();
            var stringBuilder = new StringBuilder();
            for (int i = 0; i < orderedIndexes.Count; ++i)
            {
                if (stringBuilder.Length > 0)
                    stringBuilder.Append(PathDelimiter);

                stringBuilder.Append(orderedIndexes[i]);
            }
            return stringBuilder.ToString();
        }

        public bool IsPalindrome()
        {
            for (int i = 0; i < _word.Length / 2; ++i)
            {
                if (_word[i] != _word[_word.Length - i - 1])
                    return false;
            }
            return true;
        }
    }
}
