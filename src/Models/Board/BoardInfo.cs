using System;
using System.Collections.Generic;
using System.Text;
using Fillwords.Utils.Localization;
using SimpleJSON;
using UnityEngine;

namespace Fillwords.Models.Board
{
    /// <summary>
    /// A level of the current locale's Resources/Levels file: packs[packId][levelId], or
    /// daily[levelId] for pack -1. Characters is row-major; each word is its cells in tracing order.
    /// </summary>
    public class BoardInfo
    {
        public enum CheckFoundWordResult
        {
            Valid,
            InvalidPath,
            WordIsMissing
        }

        private readonly List<string> _words = new List<string>();
        private readonly List<string> _wordPaths = new List<string>();

        public int PackId { get; private set; }
        public int LevelId { get; private set; }
        public int Size { get; private set; }
        public string Characters { get; private set; }

        /// <summary>
        /// Every word's cells in tracing order, word after word.
        /// </summary>
        public List<int> Hints { get; private set; }

        public int GuessedWordsCount
        {
            get { return _words.Count; }
        }

        public BoardInfo(int packId, int levelId)
        {
            PackId = packId;
            LevelId = levelId;
            Hints = new List<int>();

            var levels = JSON.Parse(((TextAsset)Resources.Load("Levels/" + LocalizationUtils.Instance.GetLocaleName())).text);
            var level = packId < 0 ? levels["daily"][levelId] : levels["packs"][packId][levelId];
            Characters = level["characters"].Value;
            Size = (int)Math.Round(Math.Sqrt(Characters.Length));

            var words = level["words"].AsArray;
            for (var i = 0; i < words.Count; i++)
            {
                var word = new StringBuilder();
                var cells = new List<int>();
                for (var j = 0; j < words[i].Count; j++)
                {
                    var cell = words[i][j].AsInt;
                    Hints.Add(cell);
                    cells.Add(cell);
                    word.Append(Characters[cell]);
                }
                cells.Sort();
                _words.Add(word.ToString());
                _wordPaths.Add(string.Join(WordPath.PathDelimiter, cells));
            }
        }

        /// <summary>
        /// Valid when a level word has these letters on these cells, InvalidPath when a level word
        /// has these letters on other cells.
        /// </summary>
        public CheckFoundWordResult CheckFoundWordPath(WordPath wordPath)
        {
            var result = CheckFoundWordResult.WordIsMissing;
            for (var i = 0; i < _words.Count; i++)
            {
                if (_words[i].Equals(wordPath.Word))
                {
                    if (_wordPaths[i].Equals(wordPath.PathToString()))
                    {
                        return CheckFoundWordResult.Valid;
                    }
                    result = CheckFoundWordResult.InvalidPath;
                }
            }
            return result;
        }
    }
}
