// Stand-in for the program's hidden string table. The real table hides the program's own strings
// from a reader; this project decodes none of them, so this stand-in holds no strings: every
// lookup answers string.Empty and the initializer does nothing.
namespace StringKeys
{
    internal static class StringTable
    {
        public static void Initialize()
        {
        }

        public static string Get(int id)
        {
            return string.Empty;
        }
    }
}
