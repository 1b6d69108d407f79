/*
 * Localisation helpers that look up a key through LanguageManager. They either assign the result
 * to a TextMeshProUGUI or return it, optionally filling {0} and {1} through string.Format.
 */
using TMPro;
using UnityEngine;
using Utage;

namespace JALRERA.Utility
{
	public static class TMP_Extentions
	{
		public static void SetTextKey(this TextMeshProUGUI txt, string  key)
		{
			txt.text = LanguageManager.Instance.LocalizeText(key);
		}

		public static void SetTextKeyFormat(this TextMeshProUGUI txt, string key, string value)
		{
			// string.Format throws FormatException if the localised text refers to {1} or higher
			// when only one value is given.
			txt.text = string.Format(LanguageManager.Instance.LocalizeText(key), value);
		}

		public static void SetTextKeyFormatSecond(this TextMeshProUGUI txt, string key, string first, string second)
		{
			txt.text = string.Format(LanguageManager.Instance.LocalizeText(key), first, second);
		}

	    public static string ReturnTextKey(this string key)
	    {
	        return LanguageManager.Instance.LocalizeText(key);
	    }

	    public static string ReturnTextKeyFormat(this string key, string  value)
	    {
	        return  string.Format(LanguageManager.Instance.LocalizeText(key),value);
	    }
	  
	    public static string ReturnTextKeyFormatSecond(this string key, string first, string second)
	    {
	        return  string.Format(LanguageManager.Instance.LocalizeText(key),first,second);
	    }

	}
}
