/*
 * Describes a player by id, score, bot flag and speed. Description writes these as four
 * space-separated fields, and the string constructor reads them back.
 */
using System.Text;
using UnityEngine;

namespace Fillwords.Models
{
	public class PlayerInfo
	{
		private const char Delimiter = ' ';
		
		public string id;
		public int score = 0;
		public bool isBot = false;
		public int speed = 100;

		public PlayerInfo()
		{
		}
		
		public PlayerInfo(string description)
		{
			try
			{
				// An id that contains a space shifts every later field. On a parse failure id
				// becomes null, and fields assigned before the failure keep their parsed values.
				var values = description.Split(Delimiter);
				id = values[0];
				score = int.Parse(values[1]);
				isBot = bool.Parse(values[2]);
				speed = int.Parse(values[3]);
			}
			catch (System.Exception e)
			{
				id = null;
				Debug.LogError("Failed to parse PlayerInfo: " + description + ". Exception: " + e);
			}
		}

		public PlayerInfo(string id, int score, bool isBot, int speed = 100)
		{
			this.id = id;
			this.score = score;
			this.isBot = isBot;
			this.speed = speed;
		}
		
		public string Description()
		{
			return new StringBuilder()
				.Append(id)
				.Append(Delimiter)
				.Append(score)
				.Append(Delimiter)
				.Append(isBot)
				.Append(Delimiter)
				.Append(speed)
				.ToString();
		}
	}
}
