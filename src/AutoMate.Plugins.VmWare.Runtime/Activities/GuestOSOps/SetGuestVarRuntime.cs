/*
 * Writes a guest variable through the VMware client with the name and value from the binder, after
 * logging both; it calls SetGuestVariable, not SetGuestEnvironmentVariable as SetEnvVarRuntime
 * does.
 */
using System;

using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Resources.Plugins.VmWare;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.GuestOSOps
{
    [ActivityRuntime(Executes = typeof(VmWare.Activities.GuestOSOps.SetGuestVarActivity))]
    public class SetGuestVarRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            var binder = args.Binder as Binders.GuestOperations.SetGuestVarBinder;

            var vm = this.GetClient(binder);

            var name = binder.RName;
            var val = binder.RValue;

            this.Log(R.SettingVar_f, name, val);

            this.Progress = 60;
            try
            {
                // Client errors become an ActivityException with E._49002, and the finally still
                // closes a custom connection before that exception leaves the method.
                vm.SetGuestVariable(name, val);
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
