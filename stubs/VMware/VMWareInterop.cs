// Stand-in for the VMWareTasks wrapper over VMware's VIX API: the default timeouts, in seconds, that VMwareClient reads.
namespace AutoMate.Plugins.VmWare.Runtime.Libraries.Core
{
    public static class VMWareInterop
    {
        public static class Timeouts
        {
            public const int ConnectTimeout = 60;
            public const int OpenVMTimeout = 60;
            public const int RegisterVMTimeout = 60;
            public const int PowerOnTimeout = 120;
            public const int PowerOffTimeout = 120;
            public const int ResetTimeout = 120;
            public const int SuspendTimeout = 120;
            public const int PauseTimeout = 60;
            public const int UnpauseTimeout = 60;
            public const int WaitForToolsTimeout = 300;
            public const int InstallToolsTimeout = 300;
            public const int CloneTimeout = 600;
            public const int DeleteTimeout = 120;
            public const int CreateSnapshotTimeout = 300;
            public const int RemoveSnapshotTimeout = 300;
            public const int RevertToSnapshotTimeout = 300;
            public const int LoginTimeout = 60;
            public const int LogoutTimeout = 60;
            public const int CopyFileTimeout = 120;
            public const int DeleteFileTimeout = 60;
            public const int GetFileInfoTimeout = 60;
            public const int CreateTempFileTimeout = 60;
            public const int FileExistsTimeout = 60;
            public const int CreateDirectoryTimeout = 60;
            public const int DeleteDirectoryTimeout = 60;
            public const int DirectoryExistsTimeout = 60;
            public const int ListDirectoryTimeout = 60;
            public const int KillProcessTimeout = 60;
            public const int RunProgramTimeout = 600;
            public const int RunScriptTimeout = 600;
            public const int OpenUrlTimeout = 60;
        }
    }
}
