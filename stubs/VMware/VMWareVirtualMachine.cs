// Stand-in for the VMWareTasks wrapper over VMware's VIX API: a virtual machine, which is its .vmx file.
// Its guest is this machine: files, processes and environment variables are this machine's own, and programs really run.
// The VM's display is not rebuilt (the screen is a blank image), nor a guest browser (OpenUrlInGuest records the URL).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using VixCOM;

namespace AutoMate.Plugins.VmWare.Runtime.Libraries.Core
{
    public class VMWareVirtualMachine
    {
        // VIX power-state bits
        internal const int PoweredOff = 0x2;
        internal const int PoweredOn = 0x8;
        internal const int Suspended = 0x20;
        internal const int Paused = 0x200;

        private readonly Dictionary<string, string> guestVariables = new Dictionary<string, string>();
        private bool isLoggedIn;

        internal VMWareVirtualMachine(string pathName)
        {
            PathName = pathName;
            PowerState = PoweredOff;
            RootSnapshots = new List<VMWareSnapshot>();
            OpenedUrls = new List<string>();
        }

        public string PathName { get; private set; }

        public int PowerState { get; private set; }

        public bool IsRunning { get { return (PowerState & PoweredOn) != 0; } }

        public bool IsPaused { get { return (PowerState & Paused) != 0; } }

        public bool IsSuspended { get { return (PowerState & Suspended) != 0; } }

        /// <summary>
        /// IsRecording and IsReplaying are fixed at false in this stub, unlike VMWareTasks, which
        /// reads them from the machine through VIX.
        /// </summary>
        public bool IsRecording { get { return false; } }

        public bool IsReplaying { get { return false; } }

        /// <summary>
        /// CPUCount and MemorySize are parsed here from the .vmx text, giving 0 where the key is
        /// absent, while VMWareTasks asks VIX for them.
        /// </summary>
        public int CPUCount { get { return ReadSetting("numvcpus"); } }

        public int MemorySize { get { return ReadSetting("memsize"); } }

        /// <summary>The URLs given to the guest's browser, in order.</summary>
        public List<string> OpenedUrls { get; private set; }

        internal bool IsRegistered { get; set; }

        internal List<VMWareSnapshot> RootSnapshots { get; private set; }

        internal VMWareSnapshot CurrentSnapshot { get; set; }

        public VMWareRootSnapshotCollection Snapshots
        {
            get { return new VMWareRootSnapshotCollection(this); }
        }

        private int ReadSetting(string name)
        {
            Match match = Regex.Match(File.ReadAllText(PathName), "^\\s*" + name + "\\s*=\\s*\"?(\\d+)", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            return match.Success ? int.Parse(match.Groups[1].Value) : 0;
        }

        internal void SetPower(int powerState)
        {
            PowerState = powerState;
            if (!IsRunning)
                isLoggedIn = false;
        }

        private void RequireRunning(string operation)
        {
            if (!IsRunning)
                throw new InvalidOperationException("Cannot " + operation + ": the virtual machine " + PathName + " is not powered on.");
        }

        private void RequireLogin()
        {
            if (!isLoggedIn)
                throw new InvalidOperationException("Not logged in to the guest of " + PathName + ".");
        }

        public void PowerOn(int timeout)
        {
            PowerOn(Constants.VIX_VMPOWEROP_NORMAL, timeout);
        }

        /// <summary>
        /// Both arguments are ignored here and an already running machine is left as it is.
        /// VMWareTasks passes the options to VIX and waits on the job for up to the timeout. Most
        /// other methods here ignore their timeout as well.
        /// </summary>
        public void PowerOn(int powerOnOptions, int timeout)
        {
            if (!IsRunning)
                SetPower(PoweredOn);
        }

        /// <summary>
        /// The options are ignored here, so a soft power-off through the guest and a hard one are
        /// the same, while VMWareTasks hands them to VIX.
        /// </summary>
        public void PowerOff(int powerOffOptions, int timeout)
        {
            RequireRunning("power off");
            SetPower(PoweredOff);
        }

        public void Reset(int resetOptions, int timeout)
        {
            RequireRunning("reset");
            isLoggedIn = false;
            SetPower(PoweredOn);
        }

        public void Suspend(int timeout)
        {
            RequireRunning("suspend");
            SetPower(Suspended);
        }

        public void Pause(int timeout)
        {
            RequireRunning("pause");
            SetPower(PoweredOn | Paused);
        }

        public void Unpause(int timeout)
        {
            if (!IsPaused)
                throw new InvalidOperationException("Cannot unpause: the virtual machine " + PathName + " is not paused.");
            SetPower(PoweredOn);
        }

        public void WaitForToolsInGuest(int timeout)
        {
            RequireRunning("wait for VMware Tools");
        }

        public void InstallTools(int timeout)
        {
            RequireRunning("install VMware Tools");
        }

        public void Clone(VMWareVirtualMachineCloneType cloneType, string destination, int timeout)
        {
            File.Copy(PathName, destination);
            if (cloneType == VMWareVirtualMachineCloneType.Full)
            {
                string source = Path.GetFileNameWithoutExtension(PathName);
                string target = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(destination)), Path.GetFileNameWithoutExtension(destination));
                foreach (string disk in DiskFiles())
                    File.Copy(disk, target + Path.GetFileName(disk).Substring(source.Length));
            }
        }

        public void Delete(int timeout)
        {
            Delete(0, timeout);
        }

        public void Delete(int deleteOptions, int timeout)
        {
            if (PowerState != PoweredOff)
                throw new InvalidOperationException("Cannot delete: the virtual machine " + PathName + " is not powered off.");
            if ((deleteOptions & Constants.VIX_VMDELETE_DISK_FILES) != 0)
            {
                foreach (string disk in DiskFiles())
                    File.Delete(disk);
            }
            File.Delete(PathName);
            VMWareVirtualMachine removed;
            VMWareVirtualHost.Machines.TryRemove(PathName, out removed);
        }

        // The disks beside the .vmx that bear its name.
        private string[] DiskFiles()
        {
            return Directory.GetFiles(Path.GetDirectoryName(PathName), Path.GetFileNameWithoutExtension(PathName) + "*.vmdk");
        }

        public void LoginInGuest(string username, string password, int timeout)
        {
            LoginInGuest(username, password, 0, timeout);
        }

        /// <summary>
        /// This stub accepts any password and options once the machine is running and a user name
        /// is given, whereas VIX checks the account inside the guest.
        /// </summary>
        public void LoginInGuest(string username, string password, int options, int timeout)
        {
            RequireRunning("log in");
            if (string.IsNullOrEmpty(username))
                throw new ArgumentException("A user name is needed to log in to the guest.");
            isLoggedIn = true;
        }

        public void LogoutFromGuest(int timeout)
        {
            isLoggedIn = false;
        }

        public void CopyFileFromGuestToHost(string guestPathName, string hostPathName, int timeout)
        {
            RequireLogin();
            File.Copy(guestPathName, hostPathName, true);
        }

        public void CopyFileFromHostToGuest(string hostPathName, string guestPathName, int timeout)
        {
            RequireLogin();
            File.Copy(hostPathName, guestPathName, true);
        }

        public void RenameFileInGuest(string guestPathName, string newName, int timeout)
        {
            RequireLogin();
            File.Move(guestPathName, newName);
        }

        public void DeleteFileFromGuest(string guestPathName, int timeout)
        {
            RequireLogin();
            if (!File.Exists(guestPathName))
                throw new FileNotFoundException("The guest file " + guestPathName + " does not exist.", guestPathName);
            File.Delete(guestPathName);
        }

        public GuestFileInfo GetFileInfoInGuest(string guestPathName, int timeout)
        {
            RequireLogin();
            FileSystemInfo info = Directory.Exists(guestPathName) ? (FileSystemInfo)new DirectoryInfo(guestPathName) : new FileInfo(guestPathName);
            if (!info.Exists)
                throw new FileNotFoundException("The guest file " + guestPathName + " does not exist.", guestPathName);
            bool isDirectory = info is DirectoryInfo;
            bool isSymLink = (info.Attributes & FileAttributes.ReparsePoint) != 0;
            return new GuestFileInfo
            {
                GuestPathName = guestPathName,
                FileSize = isDirectory ? 0 : ((FileInfo)info).Length,
                IsDirectory = isDirectory,
                IsSymLink = isSymLink,
                Flags = (isDirectory ? 1 : 0) | (isSymLink ? 2 : 0),
                LastModified = info.LastWriteTime
            };
        }

        public string CreateTempFileInGuest(int timeout)
        {
            RequireLogin();
            return Path.GetTempFileName();
        }

        public bool FileExistsInGuest(string guestPathName, int timeout)
        {
            RequireLogin();
            return File.Exists(guestPathName);
        }

        public void CreateDirectoryInGuest(string guestPathName, int timeout)
        {
            RequireLogin();
            Directory.CreateDirectory(guestPathName);
        }

        public void DeleteDirectoryFromGuest(string guestPathName, int timeout)
        {
            RequireLogin();
            Directory.Delete(guestPathName, true);
        }

        public bool DirectoryExistsInGuest(string guestPathName, int timeout)
        {
            RequireLogin();
            return Directory.Exists(guestPathName);
        }

        public List<string> ListDirectoryInGuest(string pathName, bool recurse, int timeout)
        {
            RequireLogin();
            return Directory.GetFileSystemEntries(pathName, "*", recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).OrderBy(p => p, StringComparer.Ordinal).ToList();
        }

        public Dictionary<long, Process> GuestProcesses
        {
            get
            {
                RequireLogin();
                Dictionary<long, Process> processes = new Dictionary<long, Process>();
                // System.Diagnostics tells neither a process's owner nor its command line: Owner stays empty, Command is its name.
                foreach (System.Diagnostics.Process p in System.Diagnostics.Process.GetProcesses())
                    processes[p.Id] = new Process { Id = p.Id, Name = p.ProcessName, Command = p.ProcessName, StartDateTime = StartTime(p) };
                return processes;
            }
        }

        private static DateTime? StartTime(System.Diagnostics.Process p)
        {
            try
            {
                return p.StartTime;
            }
            catch (Exception)
            {
                return null; // the process has ended or is not ours to read
            }
        }

        public void KillProcessInGuest(ulong pid, int timeout)
        {
            RequireLogin();
            System.Diagnostics.Process p = System.Diagnostics.Process.GetProcessById((int)pid);
            p.Kill();
            p.WaitForExit(timeout * 1000);
        }

        public Process RunProgramInGuest(string guestProgramName, string commandLineArgs, int options, int timeout)
        {
            RequireLogin();
            System.Diagnostics.Process p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(guestProgramName, commandLineArgs) { UseShellExecute = false });
            Process process = new Process { Id = p.Id, Name = guestProgramName, Command = guestProgramName + " " + commandLineArgs, StartDateTime = StartTime(p) };
            if ((options & Constants.VIX_RUNPROGRAM_RETURN_IMMEDIATELY) == 0)
            {
                if (!p.WaitForExit(timeout * 1000))
                    throw new TimeoutException(guestProgramName + " did not end within " + timeout + " seconds.");
                process.ExitCode = p.ExitCode;
            }
            return process;
        }

        public Process RunScriptInGuest(string interpreter, string scriptText, int options, int timeout)
        {
            RequireLogin();
            string script = Path.GetTempFileName();
            File.WriteAllText(script, scriptText);
            Process process = RunProgramInGuest(interpreter, "\"" + script + "\"", options, timeout);
            if (process.ExitCode != null)
                File.Delete(script);
            return process;
        }

        public void OpenUrlInGuest(string url, int timeout)
        {
            RequireLogin();
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                throw new ArgumentException(url + " is not an absolute URL.");
            OpenedUrls.Add(url);
        }

        public Image CaptureScreenImage()
        {
            RequireLogin();
            return new Bitmap(800, 600);
        }

        public VariableIndexer GuestVariables
        {
            get
            {
                RequireRunning("reach the guest variables");
                return new VariableIndexer(name => { string value; guestVariables.TryGetValue(name, out value); return value; }, (name, value) => guestVariables[name] = value);
            }
        }

        public VariableIndexer GuestEnvironmentVariables
        {
            get
            {
                RequireLogin();
                return new VariableIndexer(Environment.GetEnvironmentVariable, Environment.SetEnvironmentVariable);
            }
        }

        public class VariableIndexer
        {
            private readonly Func<string, string> read;
            private readonly Action<string, string> write;

            internal VariableIndexer(Func<string, string> read, Action<string, string> write)
            {
                this.read = read;
                this.write = write;
            }

            public string this[string name]
            {
                get { return read(name); }
                set { write(name, value); }
            }
        }

        public class GuestFileInfo
        {
            public string GuestPathName { get; set; }
            public long FileSize { get; set; }
            public int Flags { get; set; }
            public bool IsDirectory { get; set; }
            public bool IsSymLink { get; set; }
            public DateTime? LastModified { get; set; }
        }

        public class Process
        {
            public long Id { get; set; }
            public string Name { get; set; }
            public string Command { get; set; }
            public string Owner { get; set; }
            public long? ExitCode { get; set; }
            public DateTime? StartDateTime { get; set; }
        }
    }
}
