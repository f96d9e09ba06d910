/*
 * Installs tools into a VM through the client that the base class resolves for this binder,
 * passing separate power-on, open and operation timeouts. Client exceptions become an
 * ActivityException with the inner message. A custom connection is disconnected in the finally
 * block whether or not the installation succeeded.
 */
using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Plugins.VmWare;
using AutoMate.Plugins.VmWare.Activities.VMOps;
using AutoMate.Plugins.VmWare.Binders;
using AutoMate.Plugins.VmWare.Runtime.Libraries;
using AutoMate.Resources.Plugins.VmWare;
using System;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.VMOps
{
	[ActivityRuntime(Executes=typeof(InstallToolsActivity))]
	public class InstallToolsRuntime : VmWareRuntime
	{
		protected override void ExecuteStep(ExecuteArgs args)
		{
			this.VerifyInstallation();
			InstallToolsBinder binder = args.Binder as InstallToolsBinder;
			VMwareClient vmWareClient = base.GetVmWareClient(binder);
			string rVmPath = binder.RVmPath;
			// All three timeouts are parsed before the try block, so a non-numeric value throws
			// FormatException unwrapped.
			int timeout = int.Parse(binder.Timeout);
			int powerOnTimeout = int.Parse(binder.PowerOnTimeout);
			int openvmTimeout = int.Parse(binder.OpenVMTimeout);
			base.Progress = 50;
			base.Log(R.InstallingVmTools_f, rVmPath);
			try
			{
				// The timeouts go in the order power-on, open, then operation. All three are ints,
				// so the compiler would not catch a reordering.
				vmWareClient.InstallTools(rVmPath, powerOnTimeout, openvmTimeout, timeout);
			}
			catch (Exception ex)
			{
				throw new ActivityException(VmWare.E.AutomationFailure, R.ErrorVmWareFailed_f, ex.Message);
			}
			finally
			{
				if (base.IsCustomConnection(binder))
				{
					vmWareClient.Disconnect();
				}
			}
		}
	}
}
