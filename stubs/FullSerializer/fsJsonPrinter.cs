// Stands in for FullSerializer's fsJsonPrinter: prints serialized data as JSON with no whitespace.
namespace FullSerializer
{
    public static class fsJsonPrinter
    {
        public static string CompressedJson(fsData data)
        {
            return data.Json;
        }
    }
}
