/*
 * Extension helpers for UI alpha, ID strings, date parsing, culture-formatted numbers, localised
 * durations, random picks, forced reactive notification and exception logging. They also flatten a
 * dictionary into parallel key and value lists and rebuild it from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Utage;

using UnityEngine;
using UnityEngine.UI;

using PrimeFramework.Semantic;

using JALRERA.Utility;

namespace JALRERA.Utility
{
	public static class Extensions
	{ 
		public static void SetColorAlpha(this Graphic graphic, float alpha)
		{
			// Color is a struct, so it is copied, changed and assigned back; setting
			// graphic.color.a in place would not compile.
			Color color = graphic.color;
			color.a = alpha;
			graphic.color = color;
		}

		public static string ID(this int id)
		{
			// "D" writes the plain integer, so 7 gives "ID_7" and -3 gives "ID_-3".
			return "ID_" + id.ToString("D");
		}

		public static DateTime ToDate(this string date)
		{
			DateTime dateTime;
			if (DateTime.TryParse(date, out dateTime))
				return dateTime;
			// Unparseable or null input yields DateTime.MinValue rather than throwing.
			return DateTime.MinValue;
		}

		public static string Numbers(this double value)
		{
			// Gives one decimal with group separators; for example, 1234.56 gives "1,234.6" in
			// en-US.
			return value.ToString("#,0.0");
		}

		public static string Numbers(this int value)
		{
			return value.ToString("#,0");
		}

		public static string Numbers(this long value)
		{
			return value.ToString("#,0");
		}

	    public static string TimeStamp(this DateTime date)
	    {
	        return date.ToString("yyyyMMddHHmmss");
	    }
	    
	    public static string Numbers(this float value)
		{
			return value.ToString("#,0");
		}

		public static string Percent(this float value)
		{
			return value.ToString("P0");
		}

		public static string Times(this int minutes)
		{
			// Hours include whole days. For 1500 minutes the span is 1 day 1 hour, so the hours
			// text gets 25, and with 0 minutes left nothing more is added. Zero or negative input
			// returns an empty string.
			TimeSpan timespan = new TimeSpan(0, minutes, 0);
			string desc = string.Empty;

			if (timespan.Hours > 0 || timespan.Days > 0)
			{
				int hour = timespan.Days * 24 + timespan.Hours;
				desc += TMP_Extentions.ReturnTextKeyFormat("HoursText", hour.ToString()); // 시간동안;
			}

			if (timespan.Minutes > 0)
				desc += TMP_Extentions.ReturnTextKeyFormat("MinText", timespan.Minutes.ToString());// 분동안;
			else if (timespan.Seconds > 0)
				desc += string.Format("{0}", timespan.Seconds);

			return desc;
		}
	    
		public static T RandomGet<T>(this List<T> list)
		{
			// Orders the items by fresh Guids and takes the last one, giving a random element; an
			// empty list throws from Last.
			return list.OrderBy((T item) => Guid.NewGuid()).ToList().Last();
		}

		/// <summary>
		/// Notifies the current value again, so subscribers redraw with it.
		/// </summary>
		public static void CurrentForceNotify<T>(this UniRx.ReactiveProperty<T> property)
		{
			property.SetValueAndForceNotify(property.Value);
		}

		public static void DebugLog(this Exception e, string title = "")
		{
			string methodName = string.IsNullOrEmpty(title) ? System.Reflection.MethodBase.GetCurrentMethod().ToString() : title;

			string dataStr = string.Empty;
			// Each Data entry is appended on its own line as [key]:value.
			foreach (System.Collections.DictionaryEntry item in e.Data)
			{
				dataStr += string.Format("\n  [{0}]:{1}", item.Key, e.Data[item.Key]);
			}

			Debug.LogFormat("{0}\n{1}\n data:{2}", methodName, e, dataStr);
		}

		/// <summary>
		/// A null dictionary gives two empty lists. Otherwise Keys and Values enumerate in matching
		/// order, so the same index pairs a key with its value.
		/// </summary>
		public static void SerializeToLists<TK,TV>(this Dictionary<TK,TV> dic, out List<TK> keys, out List<TV> values)
		{
			if (dic != null)
			{ 
				keys = dic.Keys.ToList();
				values = dic.Values.ToList();
			}
			else
			{
				keys = new List<TK>();
				values = new List<TV>();
			}
		}

		public static void DeserializeFromLists<TK,TV>(this Dictionary<TK,TV> dic,  List<TK> keys, List<TV> values)
		{
			// The target is cleared first. If values is shorter than keys or a key repeats, the
			// build below throws and the dictionary is left empty.
			dic.Clear();
			
			var result = keys.Select((key, index) => new
			{
				key = key, 
				value = values[index]
			});

			var dictionary = result.ToDictionary(x => x.key, x => x.value);

			foreach (var item in dictionary)
				dic.Add(item.Key, item.Value);

			// Both source lists are emptied after a successful copy.
			keys.Clear();
			values.Clear();
		}
	}
}
