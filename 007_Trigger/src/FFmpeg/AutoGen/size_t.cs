/*
 * Struct wrapping a single unsigned 32-bit value as size_t.
 */
namespace FFmpeg.AutoGen
{
    public struct size_t
    {
        public uint value;
    }
}
