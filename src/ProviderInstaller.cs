/*
 * Ties provider registration to installer runs of the assembly: committing an install registers
 * the CaoManagedProvController type with RegisterFunction, and a rollback or an uninstall removes
 * it with UnregisterFunction.
 */
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;

namespace CaoProv.LanroNor.NextageOpen
{
    [RunInstaller(true)]
    public class ProviderInstaller : Installer
    {
        public override void Commit(IDictionary stateSaver)
        {
            CaoManagedProvController.RegisterFunction(typeof(CaoManagedProvController));
        }

        public override void Rollback(IDictionary savedState)
        {
            CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
        }

        public override void Uninstall(IDictionary savedState)
        {
            CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
        }
    }
}
