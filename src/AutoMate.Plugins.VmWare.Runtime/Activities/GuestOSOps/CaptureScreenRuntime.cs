/*
 * Saves a screenshot of the VMware guest to the image path from the activity's binder, after
 * checking the installation and getting a client. A failing capture becomes an ActivityException
 * with E._49002 that carries only the original message.
 */
using System;
using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Resources.Plugins.VmWare;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.GuestOSOps
{
    [ActivityRuntime(Executes = typeof(VmWare.Activities.GuestOSOps.CaptureScreenActivity))]
    public class CaptureScreenRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            var binder = args.Binder as Binders.GuestOperations.CaptureScreenBinder;

            var vm = this.GetClient(binder);

            var timeout = int.Parse(binder.Timeout);
            var imagePath = binder.RImage;

            this.Log(R.CapturingScreen_f, imagePath);
            this.Progress = 50;
            try
            {
                vm.CaptureScreenImage(imagePath);
            }
            catch (Exception ex)
            {
                throw new ActivityException(E._49002, R.ErrorVmWareFailed_f, ex.Message);
            }
            finally
            {
                // The finally block runs whether the capture succeeds or throws, and closes the
                // client only for a custom connection; other connections stay open.
                if (IsCustomConnection(binder))
                {
                    vm.Disconnect();
                }
            }
        }
    }
}
