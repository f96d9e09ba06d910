/*
 * Reads an environment variable from the VMware guest by name and writes its value to the result
 * variable named by the binder. No timeout is read for this operation, since the client call takes
 * only the name.
 */
using System;

using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Resources.Plugins.VmWare;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.GuestOSOps
{
    [ActivityRuntime(Executes = typeof(VmWare.Activities.GuestOSOps.GetEnvVarActivity))]
    public class GetEnvVarRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            var binder = args.Binder as Binders.GuestOperations.GetEnvVarBinder;

            var vm = this.GetClient(binder);

            var name = binder.RName;
            var resvar = binder.RResultVariable;

            this.Log(R.GettingEnvVar_f, name, resvar);

            this.Progress = 60;

            string val;
            try
            {
                val = vm.GetGuestEnvironmentVariable(name);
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

            // Reached only after a successful read and after any custom connection is closed, so a
            // failure never overwrites the result variable.
            this.UpdateVariable(resvar, val);
        }
    }
}
