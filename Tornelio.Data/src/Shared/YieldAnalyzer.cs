using System;
using System.Linq;
using System.Text.RegularExpressions;
using Tornelio.Data;

namespace Tornelio.Shared
{
	/// <summary>
	/// A singleton analyzer of yield strings
	/// </summary>
	public static class YieldAnalyzer
	{

		/// <summary>
		/// Scale a base yield string by a given factor
		/// </summary>
		/// <param name="yield">Base yield string</param>
		/// <param name="scale">Scale to multiply stuff in the yield string by</param>
		/// <returns>Scaled yield string</returns>
		public static string ScaleYield(
			string yield,
			Quantity scale)
		{
			try
			{
				string result = yield;
				var parserYields = RecipeDataContext.Instance.Table<ParserYield>().Where(p => !p.Exclude).ToList();

				bool found = false;
				foreach (var parserYield in parserYields)
				{
					var match = Regex.Match(yield, parserYield.Expression, RegexOptions.IgnoreCase);
					if (match.Success)
					{
						var scaleIdxs = parserYield.ScaleGroups.Split(',').Select(s => Convert.ToInt32(s.Trim())).ToArray();
						Array.Sort(scaleIdxs);
						int deltaLen = 0;
						foreach (var idx in scaleIdxs)
						{
							if (match.Groups.Count > idx)
							{
								var group = match.Groups[idx];
								if (group.Success)
								{
									Quantity scaledQuantity = Quantity.Parse(group.Value) * scale;
									string prefix = result.Substring(0, group.Index + deltaLen).Trim();
									string suffix = result.Substring(group.Index + group.Length + deltaLen).Trim();
									string newValue = string.Format("{0}{1}{2}", prefix.Length == 0 ? "" : " ", scaledQuantity.ToString(), suffix.Length == 0 ? "" : " ");
									result = prefix + newValue + suffix;
									// later groups keep their distance from the end, whatever whitespace was trimmed
									deltaLen = result.Length - yield.TrimEnd().Length;
								}
							}
						}
						found = true;
						break;
					}
				}
				if (found)
					return result;
				return string.Format("({0}) x {1}", yield, scale.ToString());
			}
			catch { }
			if (!string.IsNullOrEmpty(scale.ToString()))
				return string.Format("({0}) x {1}", yield, scale.ToString());
			return yield;
		}
	}
}
