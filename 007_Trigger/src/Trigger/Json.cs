/*
 * Wraps a LitJson object. The two constructors build an empty object or parse text. The indexer
 * stores values through ToData, and the To methods read them back through ToValue into plain
 * values, which Convert then changes to the asked type.
 */
using System;
using LitJson;

namespace Trigger
{
    /// <summary>
    /// A JSON object read from text or built by key; parsing and writing are LitJson's.
    /// </summary>
    public class Json
    {
        private readonly JsonData _data;

        public Json()
        {
            _data = new JsonData();
            // Typed as an object from the start, so an instance with no keys is still an object.
            _data.SetJsonType(JsonType.Object);
        }

        public Json(string json)
        {
            _data = JsonMapper.ToObject(json);
        }

        /// <summary>
        /// The object's fields by name.
        /// </summary>
        public JsonData fields { get { return _data; } }

        public string serialized { get { return _data.ToJson(); } }

        /// <summary>
        /// Write-only; values are read back through the To methods.
        /// </summary>
        public object this[string key]
        {
            set { _data[key] = ToData(value); }
        }

        public bool ToBoolean(string key)
        {
            // Convert accepts a stored bool, a number (1 gives true) or the text "true".
            return Convert.ToBoolean(ToValue(_data[key]));
        }

        public int ToInt(string key)
        {
            // A stored double is rounded by Convert, so 2.7 gives 3.
            return Convert.ToInt32(ToValue(_data[key]));
        }

        public string ToString(string key)
        {
            // Arrays and objects come back as their JSON text.
            return Convert.ToString(ToValue(_data[key]));
        }

        /// <summary>
        /// Null when the key is missing or its value is not an array.
        /// </summary>
        public T[] ToArray<T>(string key)
        {
            // The key is checked first, so a missing key returns null instead of being read.
            if (!_data.ContainsKey(key) || _data[key] == null || !_data[key].IsArray)
            {
                return null;
            }

            JsonData array = _data[key];
            var result = new T[array.Count];
            for (int i = 0; i < array.Count; i++)
            {
                // Each element is made plain by ToValue, then changed to T; for example, [1, 2]
                // read as float gives 1f and 2f.
                result[i] = (T)Convert.ChangeType(ToValue(array[i]), typeof(T));
            }

            return result;
        }

        private static JsonData ToData(object value)
        {
            if (value == null) return null;
            // The nested Json's own JsonData is stored, so later changes to it also show here.
            if (value is Json) return ((Json)value)._data;
            if (value is bool) return new JsonData((bool)value);
            if (value is int) return new JsonData((int)value);
            if (value is long) return new JsonData((long)value);
            if (value is float || value is double) return new JsonData(Convert.ToDouble(value));
            if (value is string) return new JsonData((string)value);

            // Any other type is written as JSON and parsed back.
            return JsonMapper.ToObject(JsonMapper.ToJson(value));
        }

        private static object ToValue(JsonData data)
        {
            if (data == null) return null;
            if (data.IsBoolean) return (bool)data;
            if (data.IsInt) return (int)data;
            if (data.IsLong) return (long)data;
            if (data.IsDouble) return (double)data;
            if (data.IsString) return (string)data;

            // Arrays and objects become JSON text.
            return data.ToJson();
        }
    }
}
