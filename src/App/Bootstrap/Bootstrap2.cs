// Stand-in for the program's bootstrap. Nothing in this project tells what it sets up, and AVLog,
// its only caller, needs nothing from it, so Initialize() does nothing.
namespace App.Bootstrap
{
    internal static class Bootstrap2
    {
        public static void Initialize()
        {
        }
    }
}
