// The steps a user puts in a task; the host runs each through the runtime whose [ActivityRuntime] names it.
namespace AutoMate.Plugins.VmWare.Activities.VMOps
{
    /// <summary>
    /// None of these classes has members, and only its Type is used. Program, for example, hands
    /// typeof(ConnectActivity) to AmTask.Run.
    /// </summary>
    public class ConnectActivity { }
    public class DisconnectActivity { }
    /// <summary>
    /// Program pairs each activity with the binder of matching name, such as PowerOnActivity with
    /// PowerOnBinder.
    /// </summary>
    public class PowerOnActivity { }
    public class PowerOffActivity { }
    public class SuspendActivity { }
    public class PauseActivity { }
    public class ResumeActivity { }
    public class ResetActivity { }
    public class RegisterActivity { }
    public class UnregisterActivity { }
    public class ListRegisteredActivity { }
    public class ListRunningActivity { }
    public class DeleteActivity { }
    public class InstallToolsActivity { }
    public class CloneActivity { }
    public class CreateSnapshotActivity { }
    public class DeleteSnapshotActivity { }
    public class RevertToSnapshotActivity { }
    public class ListSnapshotsActivity { }
}

namespace AutoMate.Plugins.VmWare.Activities.GuestOSOps
{
    /// <summary>
    /// ConnectActivity and DisconnectActivity also exist in VMOps, so a file that imports both
    /// namespaces has to qualify these names. Program imports only VMOps, so its ConnectActivity is
    /// the VM one.
    /// </summary>
    public class ConnectActivity { }
    public class DisconnectActivity { }
    public class LogInActivity { }
    public class LogOutActivity { }
    public class CopyFileActivity { }
    public class RenameFileActivity { }
    public class DoesFileExistActivity { }
    public class GetFileInfoActivity { }
    public class CreateTempFileActivity { }
    public class DeleteFileActivity { }
    public class ListDirActivity { }
    public class CaptureScreenActivity { }
    public class CreateDirActivity { }
    public class DeleteDirActivity { }
    public class DoesDirExistActivity { }
    public class KillProcActivity { }
    public class ListProcsActivity { }
    public class OpenUrlActivity { }
    public class RunProgramActivity { }
    public class RunScriptActivity { }
    public class GetEnvVarActivity { }
    public class GetGuestVarActivity { }
    public class SetEnvVarActivity { }
    public class SetGuestVarActivity { }
}
