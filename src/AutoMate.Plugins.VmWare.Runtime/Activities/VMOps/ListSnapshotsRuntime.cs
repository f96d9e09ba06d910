/*
 * Lists the snapshots of the VM at RVmPath and stores them as a dataset. A client from
 * GetVmWareClient runs ListSnapshots, the client is disconnected in finally when
 * IsCustomConnection holds, and each VMSnapshot becomes one row.
 */
using System;
using VmWare=AutoMate.Plugins.VmWare;
using R=AutoMate.Resources.Plugins.VmWare.R;
using AutoMate.Plugins.Types;
using AutoMate.Plugins.VmWare.Binders;
using AutoMate.Plugins.VmWare.Runtime.Libraries;
using AutoMate.Plugins.Runtime;
using System.Collections.Generic;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.VMOps
{
    [ActivityRuntime(Executes =typeof(AutoMate.Plugins.VmWare.Activities.VMOps.ListSnapshotsActivity))]
    public class ListSnapshotsRuntime : VmWareRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            ListSnapshotsBinder binder = args.Binder as ListSnapshotsBinder;

            //VIX
            VMwareClient client = GetVmWareClient(binder);

            string vmxPath = binder.RVmPath;
            string resultDataset = binder.RResultDataset;
            // The binder's single Timeout value is the only timeout passed to ListSnapshots.
            int openTimeout = int.Parse(binder.Timeout);

            Progress = 30;
            Log(R.ListingSnapshots_f, vmxPath, resultDataset);

            List<VMSnapshot> results;

            try
            {
                results = client.ListSnapshots(vmxPath, openTimeout);
            }
            catch (Exception ex)
            {
                // The original exception type is dropped here; only its message reaches the
                // ActivityException.
                throw new ActivityException(VmWare.E.ErrorExecutingOperation, R.ErrorVmWareFailed_f, ex.Message);
            }
            finally
            {
                if (IsCustomConnection(binder)) client.Disconnect();
            }

            Progress = 60;

            // Five columns, whose order must match the CreateRow arguments below: Description,
            // DisplayName, IsReplayable, Path, PowerState.
            var ds = new DataSet("Description", "DisplayName", "IsReplayable", "Path", "PowerState");

            foreach (var snap in results)
                Muffle(() =>
                {
                    ds.Rows.Add(ds.CreateRow(
                        snap.Description,
                        snap.DisplayName,
                        snap.IsReplayable,
                        snap.Path,
                        snap.PowerState));
                });

            // An empty list still produces a dataset with the five columns and no rows.
            CreateDataset(resultDataset, ds);
        }
    }
}
