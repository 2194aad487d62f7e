// Stands in for FullSerializer's fsSerializer: serializes an object's public fields to JSON, handing
// the work to LitJson.
using System;
using LitJson;

namespace FullSerializer
{
    public class fsSerializer
    {
        static fsSerializer()
        {
            JsonMapper.RegisterExporter<float>((value, writer) => writer.Write((double)value));
        }

        public fsResult TrySerialize(Type storageType, object instance, out fsData data)
        {
            try
            {
                data = new fsData(JsonMapper.ToJson(instance));
                return fsResult.Success;
            }
            catch (Exception e)
            {
                data = null;
                return fsResult.Fail(storageType + ": " + e.Message);
            }
        }
    }
}
