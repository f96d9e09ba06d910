/*
 * Powers off a VM, soft or hard according to the binder flag, through the client that the base
 * class resolves for this binder. Exceptions from the call are rethrown as an ActivityException
 * that carries only their message. When the connection is custom, it is disconnected in the
 * finally block on both success and failure.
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
	[ActivityRuntime(Executes=typeof(PowerOffActivity))]
	public class PowerOffRuntime : VmWareRuntime
	{
		protected override void ExecuteStep(ExecuteArgs args)
		{
			this.VerifyInstallation();
			PowerOffBinder binder = args.Binder as PowerOffBinder;
			VMwareClient vmWareClient = base.GetVmWareClient(binder);
			string rVmPath = binder.RVmPath;
			bool softPowerCycle = binder.SoftPowerCycle;
			// All three timeouts are parsed outside the try block, so bad text throws
			// FormatException unwrapped.
			int timeOut = int.Parse(binder.Timeout);
			int openvmTimeout = int.Parse(binder.OpenVMTimeout);
			int toolsTimeout = int.Parse(binder.ToolsTimeout);
			base.Progress = 30;
			base.Log(R.PoweringOffVm_f, rVmPath);
			try
			{
				// The three int timeouts are passed in the order tools, open, then operation,
				// which differs from the order they are parsed in above; a swap would still
				// compile.
				vmWareClient.PowerOff(rVmPath, softPowerCycle, toolsTimeout, openvmTimeout, timeOut);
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
