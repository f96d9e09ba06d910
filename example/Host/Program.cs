// The host's part, in short: runs VM steps on one session through the host's way in, as AutoMate runs a task,
// and prints each step's log line and each dataset a step makes.
using System;
using AutoMate.Plugins.Runtime;
using AutoMate.Plugins.Types;
using AutoMate.Plugins.VmWare;
using AutoMate.Plugins.VmWare.Activities.VMOps;
using AutoMate.Plugins.VmWare.Binders;

namespace Host
{
    /// <summary>
    /// Runs the steps in a fixed order, Connect first and Disconnect last. No binder here sets
    /// HostTypeConnection, so each keeps ExistingConnection, the enum's first member. For that
    /// value GetVmWareClient returns the session stored under SessionName rather than connecting on
    /// its own.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Every step is given this one session name, on its binder and on its ExecuteArgs alike.
        /// </summary>
        private const string Session = "VMwareSession1";

        public static int Main(string[] args)
        {
            // Exit codes: 2 when the argument count is not exactly one, 1 when a step throws, and
            // 0 when all steps finish.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Host <path of a .vmx file>");
                return 2;
            }

            string vmx = args[0];
            AmTask task = new AmTask();
            try
            {
                Run(task, typeof(ConnectActivity), new ConnectBinder { HostType = HostType.Workstation });
                Run(task, typeof(PowerOnActivity), new PowerOnBinder { RVmPath = vmx });
                Run(task, typeof(ListRunningActivity), new ListRunningBinder { RResultDataset = "RunningVMs" });
                // The key must match the RResultDataset given to the ListRunning step just above.
                Print("RunningVMs", task.Datasets["RunningVMs"]);
                Run(task, typeof(CreateSnapshotActivity), new CreateSnapshotBinder { RVmPath = vmx, RSnapshotName = "Example", RSnapshotDescription = "taken by the example", IncludeRam = true });
                Run(task, typeof(ListSnapshotsActivity), new ListSnapshotsBinder { RVmPath = vmx, RResultDataset = "Snapshots" });
                Print("Snapshots", task.Datasets["Snapshots"]);
                Run(task, typeof(PowerOffActivity), new PowerOffBinder { RVmPath = vmx });
                Run(task, typeof(DisconnectActivity), new DisconnectBinder());
            }
            catch (Exception ex)
            {
                // The first step that throws ends the run, so the steps after it do not run,
                // PowerOff and Disconnect among them.
                Console.Error.WriteLine(ex.GetType().Name + ": " + ex.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Sets SessionName on the binder here, so callers build binders without it.
        /// </summary>
        private static void Run(AmTask task, Type activity, ConnectionBinder binder)
        {
            binder.SessionName = Session;
            task.Run(activity, new ExecuteArgs { Binder = binder, SessionName = Session });
        }

        /// <summary>
        /// Prints one "column = value" line per cell and a blank line after each row. For example,
        /// a row {"a.vmx"} under a column named Path prints "  Path = a.vmx". Cells are matched to
        /// columns by position.
        /// </summary>
        private static void Print(string name, DataSet dataset)
        {
            Console.WriteLine("Dataset " + name + ":");
            foreach (object[] row in dataset.Rows)
            {
                for (int i = 0; i < row.Length; i++)
                    Console.WriteLine("  " + dataset.Columns[i] + " = " + row[i]);
                Console.WriteLine();
            }
        }
    }
}
