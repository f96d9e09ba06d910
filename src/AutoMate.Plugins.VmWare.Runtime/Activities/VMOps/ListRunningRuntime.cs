/*
 * Fetches the running VMs from the client that the base class resolves for this binder and stores
 * their properties in a dataset named by the binder. Failures of the list call are rethrown as an
 * ActivityException, and a custom connection is closed in the finally block before the rows are
 * built. Each VM becomes one row.
 */
using AutoMate.Plugins;
using AutoMate.Plugins.Runtime;
using AutoMate.Plugins.Types;
using AutoMate.Plugins.VmWare;
using AutoMate.Plugins.VmWare.Activities.VMOps;
using AutoMate.Plugins.VmWare.Binders;
using AutoMate.Plugins.VmWare.Runtime.Libraries;
using AutoMate.Resources.Plugins.VmWare;
using System;
using System.Collections.Generic;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.VMOps
{
	[ActivityRuntime(Executes=typeof(ListRunningActivity))]
	public class ListRunningRuntime : VmWareRuntime
	{
		protected override void ExecuteStep(ExecuteArgs args)
		{
			this.VerifyInstallation();
			ListRunningBinder binder = args.Binder as ListRunningBinder;
			VMwareClient vmWareClient = base.GetVmWareClient(binder);
			string rResultDataset = binder.RResultDataset;
			base.Progress = 30;
			base.Log(R.ListRunningVms_f, rResultDataset);
			List<VirtualMachine> allRunningVMs;
			try
			{
				allRunningVMs = vmWareClient.ListRunningVirtualMachines();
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
			base.Progress = 60;
			// The column names must match the order of the values passed to CreateRow below;
			// adding a column means changing both places.
			DataSet ds = new DataSet("CPUCount", "IsPaused", "IsRecording", "IsReplaying", "IsRunning", "IsSuspended", "MemorySize", "PathName", "PowerState");
			// This loop runs after the finally block, so each property read happens after any
			// disconnect.
			allRunningVMs.ForEach(delegate(VirtualMachine vm)
			{
				// Wrapping each row separately keeps Muffle's handling of a failure confined to
				// that one VM.
				base.Muffle(delegate
				{
					ds.Rows.Add(ds.CreateRow(
						vm.CPUCount,
						vm.IsPaused,
						vm.IsRecording,
						vm.IsReplaying,
						vm.IsRunning,
						vm.IsSuspended,
						vm.MemorySize,
						vm.PathName,
						vm.PowerState));
				});
			});
			// With no running VMs, CreateDataset still receives a dataset that has columns but no
			// rows.
			this.CreateDataset(rResultDataset, ds);
		}
	}
}
