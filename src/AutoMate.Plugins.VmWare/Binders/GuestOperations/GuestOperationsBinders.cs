// The values of each guest-OS step, as its runtime reads them. Timeouts are seconds; "0" is VMware's default.
namespace AutoMate.Plugins.VmWare.Binders.GuestOperations
{
    /// <summary>The guest a step works in: the VM, and the account it logs in with.</summary>
    public class GosConnectionBinder : ConnectionBinder
    {
        public string VmPath { get; set; }
        public string GuestUsername { get; set; }
        public string GuestPassword { get; set; }
        public bool IsConsole { get; set; }
        public bool LaunchGui { get; set; }
        /// <summary>
        /// Four separate timeouts, for power-on, login, VMware Tools and opening the VM, each held
        /// as a string that defaults to "0".
        /// </summary>
        public string PowerOnTimeout { get; set; } = "0";
        public string LoginTimeout { get; set; } = "0";
        public string ToolsTimeout { get; set; } = "0";
        public string OpenVMTimeout { get; set; } = "0";
    }

    /// <summary>
    /// Shares its name with ConnectBinder in AutoMate.Plugins.VmWare.Binders, so the namespace a
    /// file imports decides which one it gets. Program imports the VM namespace and so builds the
    /// VM one.
    /// </summary>
    public class ConnectBinder : GosConnectionBinder { }

    /// <summary>
    /// Adds a second account, made of RLoginUsername, LoginPassword and LoginConsole, beside the
    /// GuestUsername, GuestPassword and IsConsole it inherits.
    /// </summary>
    public class LoginBinder : GosConnectionBinder
    {
        public string RLoginUsername { get; set; }
        public string LoginPassword { get; set; }
        public bool LoginConsole { get; set; }
        public string Timeout { get; set; } = "0";
    }

    /// <summary>
    /// Base of the file, directory, process, screen, URL, script and program binders, which is
    /// where each of them gets Timeout.
    /// </summary>
    public class LogOutBinder : GosConnectionBinder
    {
        public string Timeout { get; set; } = "0";
    }

    public class CreateTempFileBinder : LogOutBinder
    {
        public string RResultVariable { get; set; }
    }

    public class CaptureScreenBinder : LogOutBinder
    {
        public string RImage { get; set; }
    }

    public class KillProcBinder : LogOutBinder
    {
        public string RProcessId { get; set; }
    }

    public class ListProcsBinder : LogOutBinder
    {
        public string RResultDataset { get; set; }
    }

    public class OpenUrlBinder : LogOutBinder
    {
        public string RUrl { get; set; }
    }

    public class DeleteFileBinder : LogOutBinder
    {
        public string RGuestFile { get; set; }
    }

    /// <summary>
    /// CopyFrom picks the direction between RGuestFile and RHostFile. Left unset it is Guest, the
    /// enum's first member.
    /// </summary>
    public class CopyFileBinder : DeleteFileBinder
    {
        public string RHostFile { get; set; }
        public CopyFrom CopyFrom { get; set; }
    }

    public class RenameFileBinder : DeleteFileBinder
    {
        public string RNewName { get; set; }
    }

    public class DoesFileExistBinder : DeleteFileBinder
    {
        public string RResultVariable { get; set; }
    }

    public class GetFileInfoBinder : DeleteFileBinder
    {
        public string RResultDataset { get; set; }
    }

    public class CreateDirBinder : LogOutBinder
    {
        public string RGuestDirectory { get; set; }
    }

    /// <summary>
    /// DeleteDir, DoesDirExist and ListDir all take the directory from CreateDirBinder's
    /// RGuestDirectory.
    /// </summary>
    public class DeleteDirBinder : CreateDirBinder { }

    public class DoesDirExistBinder : CreateDirBinder
    {
        public string RResultVariable { get; set; }
    }

    public class ListDirBinder : CreateDirBinder
    {
        public bool IsRecursive { get; set; }
        public string RResultDataset { get; set; }
    }

    /// <summary>
    /// The Get and Set variable binders derive from GosConnectionBinder directly, so unlike the
    /// LogOutBinder family they carry no Timeout.
    /// </summary>
    public class GetEnvVarBinder : GosConnectionBinder
    {
        public string RName { get; set; }
        public string RResultVariable { get; set; }
    }

    public class GetGuestVarBinder : GetEnvVarBinder { }

    public class SetEnvVarBinder : GosConnectionBinder
    {
        public string RName { get; set; }
        public string RValue { get; set; }
    }

    public class SetGuestVarBinder : SetEnvVarBinder { }

    /// <summary>
    /// Its dataset property is ResultDataset, without the R of the RResultDataset used by
    /// ListProcs, ListDir and GetFileInfo; RunProgramBinder uses the same name.
    /// </summary>
    public class RunScriptBinder : LogOutBinder
    {
        public bool ReturnImmediately { get; set; }
        public string ResultDataset { get; set; }
        public string RInterpreter { get; set; }
        public string RScript { get; set; }
    }

    public class RunProgramBinder : LogOutBinder
    {
        public bool ReturnImmediately { get; set; }
        public bool ActivateWindow { get; set; }
        public string ResultDataset { get; set; }
        public string RProgramName { get; set; }
        public string Arguments { get; set; }
    }
}
