/*
 * Lenient readers for LitJson objects: each looks a field up through GetJsonData and, if it is
 * missing or of the wrong type, logs a warning and returns a default (empty string, 0, false,
 * empty array or list) instead of throwing. Also holds a level-based stat curve used by weapons
 * and a half-up rounding helper.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Jalsato.Service.Noraneco.GameData
{
	public static class Utils
	{
		/// <summary>
		/// JsonDataからフィールドを指定して該当のJsonDataを参照形式で返すメソッド。
		/// </summary>
		public static IJsonWrapper GetJsonData(JsonData data, string field)
		{
			var data_ = data as IDictionary;
			if (data_ == null)
			{
				Debug.LogWarning("not a dictionary");
				return null;
			}
			// A non-object value, an empty object or an absent key all give null, so the indexer
			// below only runs for keys that are present.
			if (data_.Count == 0 || !data_.Contains (field))
			{
				Debug.LogWarning("no field " + field);
				return null;
			}

			var result = data[field];				
			if (result == null)
			{
				Debug.LogWarning("no field " + field);
				return null;
			}
			return result;
		}		

		public static string TryGetString(this JsonData data, string field)
		{
			var result = GetJsonData (data, field);
			if (result == null) 
			{
				return string.Empty;
			}
			if (!result.IsString)
			{
				Debug.LogWarning("not a string " + field);
				return string.Empty;
			}
			return result.GetString();
		}

		public static int TryGetInt(this JsonData data, string field)
		{
			var result = GetJsonData (data, field);
			if (result == null) 
			{
				return 0;
			}
			if (!result.IsInt)
			{
				Debug.LogWarning("not an int " + field);
				return 0;
			}
			return result.GetInt();
		}

		public static long TryGetLong(this JsonData data, string field)
		{
			var result = GetJsonData (data, field);
			if (result == null) 
			{
				return 0;
			}

			// An int-typed value is widened, since LitJson stores a whole number that fits an int
			// as an int rather than a long.
			if (result.IsInt)
			{
				return result.GetInt();
			}
			if (!result.IsLong)
			{
				Debug.LogWarning("not an long " + field);
				return 0;
			}
			return result.GetLong();
		}

		public static bool TryGetBool(JsonData data, string field)
		{
			var result = GetJsonData (data, field);
			if (result == null) 
			{
				return false;
			}
			if (!result.IsBoolean)
			{
				Debug.LogWarning("not a boolean " + field);
				return false;
			}
			return result.GetBoolean();
		}

		public static float TryGetFloat(JsonData data, string field)
		{
			var result = GetJsonData (data, field);
			if (result == null) 
			{
				return 0f;
			}

			// LitJson parses decimal literals as double; a whole number such as 3 is stored as
			// an int and is accepted as well.
			if (result.IsInt)
			{
				return result.GetInt();
			}
			if (result.IsDouble)
			{
				return (float)result.GetDouble();
			}
			if (result.IsFloat())
			{
				return result.GetFloat();
			}

			Debug.LogWarning("not a float " + field);
			return 0;
		}

		public static T[] TryGetArray<T>(JsonData data, string field, T defaultValue)
		{
			var result = GetJsonData (data, field);
			if (result == null) 
			{
				return new T[0];
			}
			if (!result.IsArray)
			{
				Debug.LogWarning ("not an array " + field);
				return new T[0];
			}

			var result_ = result as IList;
			// Builds the LitJson member names from T: int maps to "Int", and any other type to its
			// name with the first letter upper case and the rest lower case, e.g. string gives
			// IsString and GetString, and bool gives IsBoolean and GetBoolean.
			var type = typeof(T) == typeof(int) ? "Int" : char.ToUpper(typeof(T).Name[0]) + typeof(T).Name.Substring(1).ToLower();
			var isT = typeof(IJsonWrapper).GetProperty("Is" + type);
			var getT = typeof(IJsonWrapper).GetMethod("Get" + type);

			var list = new T[result_.Count];
			for (var i = 0; i < result_.Count; i++)
			{
				// Elements of another type are replaced by defaultValue, so the array keeps the
				// source length and indices.
				if ((bool)isT.GetValue(result_[i], null))
				{
					list[i] = (T)getT.Invoke(result_[i], null);
				}
				else
				{
					Debug.LogWarning("not a {0} {1}[{2}]", type, field, i);
					list[i] = defaultValue;
				}
			}
			return list;
		}

		public static List<T> TryGetList<T>(JsonData data, string field, T defaultValue)
		{
			var result = GetJsonData (data, field);
			if (result == null) 
			{
				return new List<T>(0);
			}
			if (!result.IsArray)
			{
				Debug.LogWarning ("not an array " + field);
				return new List<T>(0);
			}

			var result_ = result as IList;
			var type = typeof(T) == typeof(int) ? "Int" : char.ToUpper(typeof(T).Name[0]) + typeof(T).Name.Substring(1).ToLower();
			var isT = typeof(IJsonWrapper).GetProperty("Is" + type);
			var getT = typeof(IJsonWrapper).GetMethod("Get" + type);

			var list = new List<T>(result_.Count);
			for (var i = 0; i < result_.Count; i++)
			{
				// As in TryGetArray, a mismatched element adds defaultValue, keeping the list
				// length equal to the JSON array.
				if ((bool)isT.GetValue(result_[i], null))
				{
					list.Add((T)getT.Invoke(result_[i], null));
				}
				else
				{
					Debug.LogWarning("not a {0} {1}[{2}]", type, field, i);
					list.Add(defaultValue);
				}
			}
			return list;
		}

		/// デバッグ用の時間補正
		public static int CorrectTime(int time)
		{
			return time;
		}

		public static double CalculateLevelParameter(double currentLevel, double maxLevel, double minValue, double maxValue, double exponent)
		{
			// Levels at or below 1 give minValue and levels at or above maxLevel give maxValue,
			// which also keeps maxLevel - 1 from being zero below.
			if (currentLevel <= 1)
			{
				return minValue;
			}
			if (currentLevel >= maxLevel)
			{
				return maxValue;
			}

			if (minValue >= maxValue)
			{
				return maxValue;
			}

			// Example: level 5 of 10, range 100 to 200, exponent 1.5: rate 4/9 ≈ 0.444, 0.444^1.5
			// ≈ 0.296, 100 + 29.6 floored to 129.
			double rate = ((currentLevel - 1) / (maxLevel - 1));

			/// 小数点以下～3桁までを有効に (1024 の位で丸める)
			double exp = Math.Floor (exponent * 1024) / 1024;

			double result = minValue + ((maxValue - minValue) * Math.Pow(rate, exp));
			return Math.Floor (result);
		}

		/// λ丸めを実装
		public static double Round(double d)
		{
			// Adds one when the fractional part is 0.5 or more: 2.5 gives 3, 2.49 gives 2, and
			// -1.5 (floor -2, fraction 0.5) gives -1.
			double fraction = Math.Floor(d);
			double offsetAfterPoint = d - fraction;
			return fraction + (offsetAfterPoint * 10 < 5 ? 0 : 1);
		}
	}

	/// The float members of the LitJson build the code was written for; the LitJson in use keeps
	/// every decimal number as a double, so no value is a float.
	internal static class JsonWrapperFloat
	{
		public static bool IsFloat(this IJsonWrapper data)
		{
			return false;
		}

		public static float GetFloat(this IJsonWrapper data)
		{
			return (float)data.GetDouble();
		}
	}
}
