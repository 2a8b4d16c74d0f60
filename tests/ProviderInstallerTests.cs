/*
 * Checks that the installer's commit registers the class ID under the current user's ProgId key,
 * and that rollback and uninstall each remove it.
 */
using System.Collections;
using CaoProv.LanroNor.NextageOpen;
using Microsoft.Win32;
using Xunit;

namespace NextageOpen.Tests
{
    public class ProviderInstallerTests
    {
        private static object RegisteredClsid()
        {
            // Yields null when the key is missing, which the removal assertions rely on.
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Classes\CaoProv.LanroNor.NextageOpen\CLSID"))
                return key?.GetValue("");
        }

        [Fact]
        public void Commit_RegistersTheProgId_RollbackAndUninstallRemoveIt()
        {
            var installer = new ProviderInstaller();

            installer.Commit(new Hashtable());
            Assert.Equal("{858C7718-1FFB-46DB-99E0-85D1E22CBA98}", RegisteredClsid());
            installer.Rollback(new Hashtable());
            Assert.Null(RegisteredClsid());

            // Registers again so that uninstall runs against a key that is present.
            installer.Commit(new Hashtable());
            installer.Uninstall(new Hashtable());
            Assert.Null(RegisteredClsid());
        }
    }
}
