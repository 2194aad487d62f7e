// Inspector fields for the scene builders: what a scene file sets on a component, by field name.
using System.Reflection;

namespace Player.Scenes
{
    public static class Fields
    {
        /// <summary>Sets inspector fields (serialized, of any visibility) by name: name, value, name, value, ….</summary>
        public static T Set<T>(T target, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2)
            {
                FieldInfo field = null;
                for (System.Type t = target.GetType(); field == null && t != null; t = t.BaseType)
                    field = t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                field.SetValue(target, fields[i + 1]);
            }
            return target;
        }
    }
}
