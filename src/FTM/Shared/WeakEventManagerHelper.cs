// Lets long operations hold back the clean-up of weak event handlers until they are done.
namespace FTM.Shared
{
    public static class WeakEventManagerHelper
    {
        public static bool IsCleanupDisable { get; private set; }

        public static void DisableCleanup(bool disable)
        {
            IsCleanupDisable = disable;
        }
    }
}
