// Stands in for FullSerializer's fsData: one serialized JSON value, kept as its text.
namespace FullSerializer
{
    public class fsData
    {
        public readonly string Json;

        public fsData(string json)
        {
            Json = json;
        }
    }
}
