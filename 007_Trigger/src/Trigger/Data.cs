/*
 * Loads and releases ScriptableObject assets kept in Resources, in one folder per type named
 * "Data/" plus the type's full name. For example, type Trigger.Foo maps to "Data/Trigger.Foo".
 * UnloadUsed frees assets nothing references and then forces a garbage collection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Trigger {
	public static class Data {

		private const string ResourceDataPath = "Data/{0}";

		public static List<T> LoadAll<T>() where T : ScriptableObject {
			return Resources.LoadAll<T>(string.Format(ResourceDataPath, typeof(T))).ToList();
		}

		public static T Load<T>() where T : ScriptableObject {
			var objects = Resources.LoadAll<T>(string.Format(ResourceDataPath, typeof(T)));
			// With several assets in the folder, the first one returned is used; with none, null
			// is returned.
			return objects.Length > 0 ? objects[0] : default(T);
		}

		public static void UnloadAll<T>(List<T> data) where T : ScriptableObject {
			data.ForEach(Unload);
		}

		public static void Unload<T>(T data) where T : ScriptableObject {
			Resources.UnloadAsset(data);
		}

		public static void UnloadUsed() {
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
	}
}
