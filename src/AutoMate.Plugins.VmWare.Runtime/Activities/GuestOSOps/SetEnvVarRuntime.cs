/*
 * Sets an environment variable in the VMware guest to the binder's value. The client call takes
 * only name and value, so no timeout is read here.
 */
using System;

using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Resources.Plugins.VmWare;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.GuestOSOps
{
    [ActivityRuntime(Executes = typeof(VmWare.Activities.GuestOSOps.SetEnvVarActivity))]
    public class SetEnvVarRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            var binder = args.Binder as Binders.GuestOperations.SetEnvVarBinder;

            var vm = this.GetClient(binder);

            var name = binder.RName;
            var val = binder.RValue;

            // Both the name and the value go to the log, so any value set here appears there in
            // plain text.
            this.Log(R.SettingEnvVar_f, name, val);

            this.Progress = 60;
            try
            {
                vm.SetGuestEnvironmentVariable(name, val);
            }
            catch (Exception ex)
            {
                throw new ActivityException(E._49002, R.ErrorVmWareFailed_f, ex.Message);
            }
            finally
            {
                if (IsCustomConnection(binder))
                    vm.Disconnect();
            }
        }
    }
}
