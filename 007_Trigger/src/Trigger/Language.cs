namespace Trigger
{
    /// <summary>
    /// The language whose string table StringService reads.
    /// </summary>
    public static class Language
    {
        private static string _current = Config.DefaultLanguage;

        public static string Current { get { return _current; } }
    }
}
