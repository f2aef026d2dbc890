/*
 * Holds player progress as string-to-int parameters: the hint count, the no-ads flag as 0 or 1,
 * and one score per locale name. The parameterless constructor reads these from PlayerSettings.
 * The string constructor parses them from "key;value;key;value" text, the same form that
 * GetParametersString produces. SaveState writes back only the keys that are present, and Version
 * is the sum of the locale scores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fillwords.Utils.Localization;

namespace Fillwords.Models
{
	public class GameState
	{
		private static readonly char Delimiter = ';';
		private static readonly string HintsCountParameter = "h";
		private static readonly string NoAdsParameter = "na";
		
		private int _version = 0;
		
		private Dictionary<string, int> _parameters = new Dictionary<string, int>();

		public int Version => _version;

		public GameState()
		{
			_parameters[HintsCountParameter] = PlayerSettings.Instance.HintsAmount;
			_parameters[NoAdsParameter] = PlayerSettings.Instance.NoAds ? 1 : 0;
			var localeNames = LocalizationUtils.Instance.LocaleNames;
			for (var i = 0; i < localeNames.Count; i++)
			{
				var score = PlayerSettings.Instance.CurrentScore(localeNames[i]);
				_parameters[localeNames[i]] = score;
				_version += score;
			}
		}

		public GameState(string data)
		{
			try
			{
				if (string.IsNullOrEmpty(data))
				{
					return;
				}
				
				// Text with an odd number of fields leaves the state empty, with version 0. For
				// example, "h;3;en;12" gives h=3 and en=12, and gives version 12 if en is a known
				// locale name.
				var values = data.Trim().Split(Delimiter);
				if (values.Length % 2 != 0)
				{
					return;
				}

				for (var i = 0; i < values.Length; i += 2)
				{
					var key = values[i].Trim();
					// A non-numeric value throws here, and the catch then discards every parameter
					// parsed before it.
					var value = int.Parse(values[i + 1].Trim());
					_parameters[key] = value;
					if (LocalizationUtils.Instance.LocaleNames.Contains(key)) 
					{
						_version += _parameters[key];
					}
				}
			}
			catch (Exception)
			{
				_version = -1; // устанавливаем минимальную версию, чтобы сохранение ни чего не затирало
				_parameters.Clear();
			}
		}

		public void SaveState()
		{
			// A partial state only updates the settings whose keys it holds and leaves the others
			// as they were.
			if (_parameters.ContainsKey(HintsCountParameter))
			{
				PlayerSettings.Instance.UpdateHints(_parameters[HintsCountParameter]);
			}
			
			if (_parameters.ContainsKey(NoAdsParameter))
			{
				PlayerSettings.Instance.UpdateNoAds(_parameters[NoAdsParameter]);
			}

			var localeNames = LocalizationUtils.Instance.LocaleNames;
			for (var i = 0; i < localeNames.Count; i++)
			{
				if (_parameters.ContainsKey(localeNames[i]))
				{
					PlayerSettings.Instance.UpdateProgress(_parameters[localeNames[i]], localeNames[i]);
				}
			}
		}

		public string GetParametersString()
		{
			var sb = new StringBuilder();
			foreach (var parameter in _parameters)
			{
				if (sb.Length > 0)
				{
					sb.Append(Delimiter);
				}
				
				sb.Append(parameter.Key).Append(Delimiter).Append(parameter.Value);
			}

			return sb.ToString();
		}
	}
}
