/*
 * Serializes ScriptableObjects to JSON with JsonUtility, inserting each object's name as the first
 * property, and joins list items into a JSON array.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Trigger {
	public static class DataExtensions {

		public static string ToJson<T>(this T data) where T : ScriptableObject {
			var json = JsonUtility.ToJson(data);

			// An object without fields serializes as "{}", so the comma is left out there.
			string comma = json.Length > 2 ? "," : string.Empty;
			json = json.Insert(1, "\"name\":\"" + data.name + "\"" + comma);

			return json;
		}

		public static string ToJson<T>(this List<T> list) where T : ScriptableObject {
			// An empty list yields an empty string rather than "[]".
			string json = string.Empty;

			for (int i = 0; i <= list.Count - 1; i++) {
				if (i == 0) {
					json += "[";
				}

				json += list[i].ToJson();
				json += i >= (list.Count - 1) ? "]" : ",";

			}

			return json;
		}

	}
}
