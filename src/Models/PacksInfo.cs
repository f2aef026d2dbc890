using Fillwords.Utils;
using Fillwords.Utils.Localization;
using UnityEngine;

namespace Fillwords.Models
{
	public class PacksInfo : Singleton<PacksInfo>
	{
		public int[] packLevelsCount;
		public Sprite[] packIconSprites;
		public Color[] packColors;
		public int dailyLevelsCount;

		/// <summary>
		/// -1 marks the total as not yet computed; it is cached after the first call, so later
		/// changes to packLevelsCount are not picked up.
		/// </summary>
		private int _totalScore = -1;

		public int PacksCount => packLevelsCount.Length;
		
		public string PackTitle(int packId)
		{
			return LocalizedStringHelper.Instance.LocalizedString($"Pack{packId}.Title", string.Empty);
		}
		
		public int TotalScore()
		{
			if (_totalScore >= 0)
			{
				return _totalScore;
			}
			
			_totalScore = 0;
			for(var i = 0; i < packLevelsCount.Length; i++)
			{
				_totalScore += packLevelsCount[i];
			}

			return _totalScore;
		}

		// из общего счета вернет пак и уровень [pack, level]
		public IntVector2 ScoreToLevelInfo(int score)
		{
			// x starts at -1 and y holds the remaining score; with packs of 10 and 20, score 15
			// gives [1, 5]. A score at or above the total leaves x at -1.
			var levelInfo = new IntVector2(-1, score);
			for (var i = 0; i < packLevelsCount.Length; i++)
			{
			    if (packLevelsCount[i] > levelInfo.y)
			    {
			        levelInfo.x = i;
			        break;
			    }
			    levelInfo.y -= packLevelsCount[i];
			}

			return levelInfo;
		}
		
		/// <summary>
		/// ScoreToLevelInfo, except that a score at or past the total stands for the last pack with
		/// all its levels done, as a device that finished the game keeps it.
		/// </summary>
		public IntVector2 ScoreToReachedLevelInfo(int score)
		{
			var levelInfo = ScoreToLevelInfo(score);
			return levelInfo.x < 0 ? new IntVector2(PacksCount - 1, packLevelsCount[PacksCount - 1]) : levelInfo;
		}

		/// <summary>
		/// Inverse of ScoreToLevelInfo: [1, 5] with packs of 10 and 20 gives 10 + 5 = 15.
		/// </summary>
		public int LevelInfoToScore(IntVector2 levelInfo)
		{
			var score = levelInfo.y;
			for (var i = 0; i < levelInfo.x; i++)
			{
				score += packLevelsCount[i];
			}

			return score;
		}
	}
}
