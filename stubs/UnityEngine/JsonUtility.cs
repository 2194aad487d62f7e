// Stand-in for UnityEngine.JsonUtility (Unity engine): public fields to and from JSON, handed on to
// LitJson.
using LitJson;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonMapper.ToObject<T>(json); }
        public static string ToJson(object obj) { return JsonMapper.ToJson(obj); }
    }
}
