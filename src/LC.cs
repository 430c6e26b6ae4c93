/*
 * Resolves localized text through Localization, either from a single id or by replacing tokens
 * inside a string.
 */
using System;
using System.Text.RegularExpressions;

public class LC
{
	public static string T(int id)
	{
		return Localization.Get(id);
	}

	public static string T(string id, bool allMatches = false)
	{
		if (allMatches)
		{
			if (string.IsNullOrEmpty(id))
				return string.Empty;

			// Each token, such as "$12", is looked up whole, with the dollar sign included.
			var re = new Regex(@"\$\d+");
			return re.Replace(id, (match) => Localization.Get(match.ToString()));
		}
		else
		{
			return Localization.Get(id);
		}
	}
}
