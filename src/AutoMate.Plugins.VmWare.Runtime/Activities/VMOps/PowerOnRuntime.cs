/*
 * Powers on a VM through the client that the base class resolves for this binder, optionally
 * launching the GUI. Client failures become an ActivityException that carries the inner message. A
 * custom connection is disconnected in the finally block whether the power-on succeeded or not.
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
	[ActivityRuntime(Executes=typeof(PowerOnActivity))]
	public class PowerOnRuntime : VmWareRuntime
	{
		protected override void ExecuteStep(ExecuteArgs args)
		{
			this.VerifyInstallation();
			PowerOnBinder binder = args.Binder as PowerOnBinder;
			VMwareClient vmWareClient = base.GetVmWareClient(binder);
			string rVmPath = binder.RVmPath;
			bool launchGui = binder.LaunchGui;
			int timeout = int.Parse(binder.Timeout);
			// Both parses run before the try block, so a non-numeric timeout throws
			// FormatException rather than being wrapped.
			int openvmTimeout = int.Parse(binder.OpenVMTimeout);
			base.Progress = 50;
			base.Log(R.PoweringOnVm_f, rVmPath);
			try
			{
				// The GUI flag sits between the open timeout and the operation timeout in this
				// call, unlike the order in the sibling runtimes.
				vmWareClient.PowerOn(rVmPath, openvmTimeout, launchGui, timeout);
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
