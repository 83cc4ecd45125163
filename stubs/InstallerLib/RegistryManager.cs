// Stands in for the installer's record of the bought edition; nothing here can show a purchase.
namespace InstallerLib
{
    public static class RegistryManager
    {
        public static bool IsStarterEdition => true;
    }
}
