// The values of each VM step, as its runtime reads them. Timeouts are seconds; "0" is VMware's default.
namespace AutoMate.Plugins.VmWare.Binders
{
    /// <summary>
    /// Adds nothing to ConnectionBinder. Program sets only HostType on it and leaves
    /// HostTypeConnection at ExistingConnection.
    /// </summary>
    public class ConnectBinder : ConnectionBinder { }

    public class DisconnectBinder : ConnectionBinder { }

    public class PowerOnBinder : ConnectionBinder
    {
        public string RVmPath { get; set; }
        public bool LaunchGui { get; set; }
        /// <summary>
        /// Timeouts are strings, not ints. On a custom connection, GetVmWareClient reads the
        /// inherited ConnectionTimeout with int.Parse inside its try block. A value such as "abc"
        /// therefore surfaces as an ActivityException carrying ErrorVmWareFailed_f, not as a
        /// FormatException.
        /// </summary>
        public string Timeout { get; set; } = "0";
        public string OpenVMTimeout { get; set; } = "0";
    }

    public class PowerOffBinder : ConnectionBinder
    {
        public string RVmPath { get; set; }
        public bool SoftPowerCycle { get; set; }
        public string Timeout { get; set; } = "0";
        public string OpenVMTimeout { get; set; } = "0";
        public string ToolsTimeout { get; set; } = "0";
    }

    /// <summary>
    /// Reuses every PowerOffBinder value, SoftPowerCycle and ToolsTimeout included.
    /// </summary>
    public class ResetBinder : PowerOffBinder { }

    public class SuspendBinder : ConnectionBinder
    {
        public string RVmPath { get; set; }
        public string Timeout { get; set; } = "0";
        public string OpenVMTimeout { get; set; } = "0";
    }

    /// <summary>
    /// Pause and Resume take SuspendBinder's path and timeouts unchanged.
    /// </summary>
    public class PauseBinder : SuspendBinder { }

    public class ResumeBinder : SuspendBinder { }

    public class RegisterBinder : ConnectionBinder
    {
        public string RVmPath { get; set; }
        public string Timeout { get; set; } = "0";
    }

    public class UnregisterBinder : RegisterBinder { }

    public class ListRegisteredBinder : ConnectionBinder
    {
        public string RResultDataset { get; set; }
    }

    /// <summary>
    /// RResultDataset is the name a step's dataset is stored under, and Program reads task.Datasets
    /// by that same name.
    /// </summary>
    public class ListRunningBinder : ListRegisteredBinder { }

    /// <summary>
    /// Delete, InstallTools, Clone and the snapshot binders all derive from SuspendBinder, so each
    /// carries RVmPath, Timeout and OpenVMTimeout.
    /// </summary>
    public class DeleteBinder : SuspendBinder
    {
        public bool DeleteDiskFiles { get; set; }
    }

    public class InstallToolsBinder : SuspendBinder
    {
        public string PowerOnTimeout { get; set; } = "0";
    }

    public class CloneBinder : SuspendBinder
    {
        public string RDestVmPath { get; set; }
        public bool Linked { get; set; }
    }

    public class DeleteSnapshotBinder : SuspendBinder
    {
        public string RSnapshotName { get; set; }
    }

    public class RevertToSnapshotBinder : DeleteSnapshotBinder { }

    /// <summary>
    /// Gets RSnapshotName through DeleteSnapshotBinder; Program names its snapshot "Example" with
    /// it.
    /// </summary>
    public class CreateSnapshotBinder : DeleteSnapshotBinder
    {
        public string RSnapshotDescription { get; set; }
        public bool IncludeRam { get; set; }
    }

    /// <summary>
    /// Derives straight from ConnectionBinder, so unlike the snapshot binders it has no
    /// OpenVMTimeout.
    /// </summary>
    public class ListSnapshotsBinder : ConnectionBinder
    {
        public string RVmPath { get; set; }
        public string RResultDataset { get; set; }
        public string Timeout { get; set; } = "0";
    }
}
