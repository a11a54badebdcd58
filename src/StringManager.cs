/*
 * Maps text ids to localized strings, reading Resources/Strings once on the first Get and caching
 * the result for all later calls. An unknown id comes back as the id itself.
 */
using UnityEngine;
using System.Collections.Generic;

public static class StringManager
{
	static Dictionary<string, string> strings;

	//the localized text for id, from Resources/Strings.txt (id=text a line)
	public static string Get(string id)
	{
		if (strings == null)
		{
			strings = new Dictionary<string, string>();
			foreach (string line in Resources.Load<TextAsset>("Strings").text.Split('\n'))
			{
				int separator = line.IndexOf('=');
				// Lines with no '=' or a leading '=' are skipped; a repeated id keeps its last
				// line.
				if (separator > 0)
					strings[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
			}
		}
		string text;
		return strings.TryGetValue(id, out text) ? text : id;
	}
}
