/*
 * Drives a VMware host through the VixCOM wrappers. ConnectVMWare must run first, because every
 * other method reaches the host or a machine through VirtualHost. Power, snapshot, clone, delete
 * and registration methods open the named machine afresh on each call and keep nothing.
 * InitGuestOSOperation opens, powers on and logs into one machine and stores it in VirtualPC,
 * which all guest file, process, variable and screen methods then use. A timeout of 0 means "use
 * the default from VMWareInterop.Timeouts". Results are copied into string-valued objects
 * (VirtualMachine, VMSnapshot, VMProcess, VMFileInfo), and GetFileFilterList lists a guest
 * directory and keeps the names that pass its masks and date bounds.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using VixCOM;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using AutoMate.Plugins.VmWare.Runtime.Libraries.Core;
using AutoMate.Plugins.VmWare.Runtime.Libraries.Filter;

#endregion

namespace AutoMate.Plugins.VmWare.Runtime.Libraries
{
    public class VMwareClient : IDisposable
    {
        /// <summary>
        /// Set only by ConnectVMWare and null until then, so calling any host or machine method
        /// before connecting fails with a NullReferenceException.
        /// </summary>
        private VMWareVirtualHost VirtualHost { get; set; }
        /// <summary>
        /// The machine that guest operations act on. It is set only by InitGuestOSOperation;
        /// machines opened inside PowerOn, Reset and the like are local and never replace it.
        /// </summary>
        private VMWareVirtualMachine VirtualPC { get; set; }

        /// <summary>
        /// Chooses the connect call by HostType. VIServer and VCenter share one path, and
        /// Workstation and Player ignore host, userName and password. A HostType that matches no
        /// branch leaves a new, unconnected host in VirtualHost.
        /// </summary>
        public void ConnectVMWare(HostType serviceType, string host, string userName, string password, int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.ConnectTimeout;
                
            // A new host object is created on every call, replacing whatever VirtualHost held
            // before.
            VirtualHost = new VMWareVirtualHost();
            
            if (serviceType == HostType.Workstation)
            {
                VirtualHost.ConnectToVMWareWorkstation(timeout);
            }
            else if (serviceType == HostType.VIServer || serviceType == HostType.VCenter)
            {
                VirtualHost.ConnectToVMWareVIServer(host, userName, password, timeout);
            }
            else if (serviceType == HostType.Server)
            {
                VirtualHost.ConnectToVMWareServer(host, userName, password, timeout);
            }
            else if (serviceType == HostType.Player)
            {
                VirtualHost.ConnectToVMWarePlayer(timeout);
            }
        }

        /// <summary>
        /// Does nothing when no host was ever created or the host is already disconnected, so it
        /// can be called more than once, including through Dispose.
        /// </summary>
        public void Disconnect()
        {
            if (VirtualHost != null)
            {
                if (VirtualHost.IsConnected)
                {
                    VirtualHost.Disconnect();
                }
            }
        }      

        /// <summary>
        /// Prepares VirtualPC for guest work in a fixed order: open, power on, wait for VMware
        /// Tools, log in. Each step needs the one before it, because guest login goes through the
        /// tools, which only run in a powered-on machine. Each 0 timeout is replaced by its own
        /// default first.
        /// </summary>
        public void InitGuestOSOperation(string fileName, int openTimeout, int powerOnTimeout, int toolsTimeout, string userName, string password, int loginTimeout, bool isConsole, bool launchGUI)
        {            
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;
            
            if (powerOnTimeout == 0)
                powerOnTimeout = VMWareInterop.Timeouts.PowerOnTimeout;
            
            if (toolsTimeout == 0)
                toolsTimeout = VMWareInterop.Timeouts.WaitForToolsTimeout;

            if (loginTimeout == 0)
                loginTimeout = VMWareInterop.Timeouts.LoginTimeout;
                        
            VirtualPC = VirtualHost.Open(fileName, openTimeout);
            
            // Bit flags for PowerOn, where 0 means no options. Only the launch-GUI flag can be
            // OR'd in here.
            int powerOnOptions = 0;
            
            if (launchGUI)
            {
                powerOnOptions |= Constants.VIX_VMPOWEROP_LAUNCH_GUI;
            }
                
            VirtualPC.PowerOn(powerOnOptions, powerOnTimeout);
            
            VirtualPC.WaitForToolsInGuest(toolsTimeout);

            // loginTimeout is already non-zero at this point, so LoginInGuest's own default never
            // applies on this path.
            LoginInGuest(userName, password, isConsole, loginTimeout);
        }

        /// <summary>
        /// Powers on without storing the machine, so guest operations still need
        /// InitGuestOSOperation afterwards.
        /// </summary>
        public void PowerOn(string fileName, int openTimeout, bool isLaunchGUI, int timeout)
        {            
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;
            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.PowerOnTimeout;
            
            int powerOnOptions = 0;
            
            if (isLaunchGUI)
            {
                powerOnOptions |= Constants.VIX_VMPOWEROP_LAUNCH_GUI;
            }

            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, openTimeout);
            objVirtualPC.PowerOn(powerOnOptions, timeout);
        }

        /// <summary>
        /// A soft power-off first waits for VMware Tools, because VIX_VMPOWEROP_FROM_GUEST asks the
        /// guest OS to shut itself down through the tools. A hard power-off uses
        /// VIX_VMPOWEROP_NORMAL and skips the wait, so toolsTimeout is then unused.
        /// </summary>
        public void PowerOff(string fileName, bool isSoft, int toolsTimeout, int openTimeout, int timeout)
        {
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;
            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.PowerOffTimeout;

            if (toolsTimeout == 0)
                toolsTimeout = VMWareInterop.Timeouts.WaitForToolsTimeout;

            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, openTimeout);

            if (isSoft)
            {
                objVirtualPC.WaitForToolsInGuest(toolsTimeout);
                objVirtualPC.PowerOff(Constants.VIX_VMPOWEROP_FROM_GUEST, timeout);
            }
            else
            {
                objVirtualPC.PowerOff(Constants.VIX_VMPOWEROP_NORMAL, timeout);
            }
        }

        /// <summary>
        /// Follows the same soft/hard split as PowerOff, with ResetTimeout as the default for the
        /// reset itself.
        /// </summary>
        public void Reset(string fileName, bool isSoft, int toolsTimeout, int openTimeout, int timeout)
        {            
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;
            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.ResetTimeout;
            
            if (toolsTimeout == 0)
                toolsTimeout = VMWareInterop.Timeouts.WaitForToolsTimeout;
            
            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, openTimeout);

            if (isSoft)
            {
                objVirtualPC.WaitForToolsInGuest(toolsTimeout);
                objVirtualPC.Reset(Constants.VIX_VMPOWEROP_FROM_GUEST, timeout);
            }
            else
            {
                objVirtualPC.Reset(Constants.VIX_VMPOWEROP_NORMAL, timeout);
            }
        }

        /// <summary>
        /// Opens the machine and suspends it. The two timeouts default separately to OpenVMTimeout
        /// and SuspendTimeout.
        /// </summary>
        public void Suspend(string fileName, int openTimeout, int timeout)
        {            
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;

            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.SuspendTimeout;
            
            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, openTimeout);

            objVirtualPC.Suspend(timeout);
        }

        /// <summary>
        /// Opens the machine and pauses it. Unpausing is a separate call, UnPause, with its own
        /// default timeout.
        /// </summary>
        public void Pause(string fileName, int openTimeout, int timeout)
        {
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;

            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.PauseTimeout;

            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, openTimeout);

            objVirtualPC.Pause(timeout);
        }

        public void UnPause(string fileName, int openTimeout, int timeout)
        {
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;
            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.UnpauseTimeout;
            
            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, openTimeout);

            objVirtualPC.Unpause(timeout);

        }

        /// <summary>
        /// Copies each registered machine into a string-valued VirtualMachine through
        /// GetVirtualMachine. When none are registered, an empty list comes back.
        /// </summary>
        public List<VirtualMachine> ListRegisteredVirtualMachines()
        {            
            List<VirtualMachine> virtualMachines = new List<VirtualMachine>();

            foreach (VMWareVirtualMachine registeredVM in VirtualHost.RegisteredVirtualMachines)
            {
                VirtualMachine item = GetVirtualMachine(registeredVM);

                virtualMachines.Add(item);
            }

            return virtualMachines;
        }

        /// <summary>
        /// Works like ListRegisteredVirtualMachines but reads the host's running machines instead.
        /// </summary>
        public List<VirtualMachine> ListRunningVirtualMachines()
        {           
            List<VirtualMachine> virtualMachines = new List<VirtualMachine>();

            foreach (VMWareVirtualMachine runningVM in VirtualHost.RunningVirtualMachines)
            {
                VirtualMachine item = GetVirtualMachine(runningVM);

                virtualMachines.Add(item);
            }

            return virtualMachines;
        }

        /// <summary>
        /// Register and unregister both fall back to RegisterVMTimeout when given 0.
        /// </summary>
        public void RegisterVM(string fileName, int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.RegisterVMTimeout;
             
            VirtualHost.Register(fileName, timeout);            
        }

        public void UnregisterVM(string fileName, int timeout)
        {
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.RegisterVMTimeout;
           
            VirtualHost.Unregister(fileName, timeout);       
        }

        /// <summary>
        /// isIncludeMemory chooses between the VIX_SNAPSHOT_INCLUDE_MEMORY flag and 0, where 0
        /// means no option flags.
        /// </summary>
        public void CreateSnapshot(string fileName, string snapName, string snapDescription, bool isIncludeMemory, int openTimeout, int timeout)
        {            
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;
            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.CreateSnapshotTimeout;
           
            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, openTimeout);

            if (isIncludeMemory)
            {
                objVirtualPC.Snapshots.CreateSnapshot(snapName, snapDescription, Constants.VIX_SNAPSHOT_INCLUDE_MEMORY, timeout);

            }
            else
            {
                objVirtualPC.Snapshots.CreateSnapshot(snapName, snapDescription, 0, timeout);
            }
        }

        /// <summary>
        /// Looks up the snapshot by name and throws ArgumentException, naming the snapshot and the
        /// machine file, when the lookup returns null.
        /// </summary>
        public void DeleteSnapshot(string fileName, string snapName, int openTimeout, int timeout)
        {            
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;
            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.RemoveSnapshotTimeout;
        
            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, openTimeout);

            VMWareSnapshot objNamedSnapshot = objVirtualPC.Snapshots.GetNamedSnapshot(snapName);
            
            if (objNamedSnapshot != null)
            {
                objNamedSnapshot.RemoveSnapshot(timeout);
            }
            else
            {
                throw new ArgumentException("The snapshot " + snapName + " does not exist in " + fileName + ".");
            }
        }

        /// <summary>
        /// Uses the same name lookup and missing-snapshot exception as DeleteSnapshot, then reverts
        /// to the snapshot it finds.
        /// </summary>
        public void RevertToSnapshot(string fileName, string snapName, int openTimeout, int timeout)
        {            
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;
            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.RevertToSnapshotTimeout;
            
            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, openTimeout);

            VMWareSnapshot objNamedSnapshot = objVirtualPC.Snapshots.GetNamedSnapshot(snapName);
            
            if (objNamedSnapshot != null)
            {
                objNamedSnapshot.RevertToSnapshot(timeout);
            }
            else
            {
                throw new ArgumentException("The snapshot " + snapName + " does not exist in " + fileName + ".");
            }
        }

        /// <summary>
        /// The single timeout here is used only to open the machine. The list is built depth-first,
        /// with each snapshot followed by all its descendants. Example: if the collection yields A,
        /// whose children are B (which has child C) and D, the result is A, B, C, D.
        /// </summary>
        public List<VMSnapshot> ListSnapshots(string fileName, int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.OpenVMTimeout;
            
            List<VMSnapshot> snapshots = new List<VMSnapshot>();

            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, timeout);

            // Null entries are skipped and never passed to GetVMSnapshot.
            foreach (VMWareSnapshot snap in objVirtualPC.Snapshots)
            {
                if (snap != null)
                {
                    VMSnapshot item = GetVMSnapshot(snap);

                    snapshots.Add(item);

                    ListChildSnapshots(snapshots, snap);
                }
            }

            return snapshots;
        }

        /// <summary>
        /// Appends the descendants of snap to the shared list in pre-order, skipping null children.
        /// The Count check only avoids a recursive call for leaves.
        /// </summary>
        private void ListChildSnapshots(List<VMSnapshot> snapshots, VMWareSnapshot snap)
        {            
            foreach (VMWareSnapshot childSnap in snap.ChildSnapshots)
            {
                if (childSnap != null)
                {
                    VMSnapshot item = GetVMSnapshot(childSnap);

                    snapshots.Add(item);

                    if (childSnap.ChildSnapshots.Count > 0)
                        ListChildSnapshots(snapshots, childSnap);
                }
            }
        }

        /// <summary>
        /// isLinked chooses a linked clone or a full clone; destFileName is passed through
        /// unchanged.
        /// </summary>
        public void Clone(string fileName, string destFileName, bool isLinked, int openTimeout, int timeout)
        {            
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;
            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.CloneTimeout;
           
            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, openTimeout);

            if (isLinked)
            {
                objVirtualPC.Clone(VMWareVirtualMachineCloneType.Linked, destFileName, timeout);

            }
            else
            {
                objVirtualPC.Clone(VMWareVirtualMachineCloneType.Full, destFileName, timeout);
            }
        }

        /// <summary>
        /// With isDeleteDiskFiles the VIX_VMDELETE_DISK_FILES flag is passed. Otherwise the
        /// overload that takes only a timeout is used.
        /// </summary>
        public void Delete(string fileName, bool isDeleteDiskFiles, int openTimeout, int timeout)
        {            
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;
            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.DeleteTimeout;
            
            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, openTimeout);

            if (isDeleteDiskFiles)
            {
                objVirtualPC.Delete(Constants.VIX_VMDELETE_DISK_FILES, timeout);

            }
            else
            {
                objVirtualPC.Delete(timeout);
            }
        }

        /// <summary>
        /// Powers the machine on before installing tools, using the PowerOn overload that takes no
        /// option flags.
        /// </summary>
        public void InstallTools(string fileName, int powerOnTimeout, int openTimeout, int timeout)
        {           
            if (openTimeout == 0)
                openTimeout = VMWareInterop.Timeouts.OpenVMTimeout;
            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.InstallToolsTimeout;
            
            if (powerOnTimeout == 0)
                powerOnTimeout = VMWareInterop.Timeouts.PowerOnTimeout;
            
            VMWareVirtualMachine objVirtualPC = VirtualHost.Open(fileName, openTimeout);
            
            objVirtualPC.PowerOn(powerOnTimeout);

            objVirtualPC.InstallTools(timeout);
        }

        /// <summary>
        /// Acts on VirtualPC, so it needs InitGuestOSOperation to have run. isConsole adds the flag
        /// that requires an interactive desktop environment in the guest; otherwise the plain login
        /// overload is used.
        /// </summary>
        public void LoginInGuest(string username, string password, bool isConsole, int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.LoginTimeout;
            
            if (isConsole)
            {
                VirtualPC.LoginInGuest(username, password, Constants.VIX_LOGIN_IN_GUEST_REQUIRE_INTERACTIVE_ENVIRONMENT, timeout);
            }
            else
            {
                VirtualPC.LoginInGuest(username, password, timeout);
            }
        }

        /// <summary>
        /// Logs out of the guest session on VirtualPC, defaulting to LogoutTimeout.
        /// </summary>
        public void LogoutFromGuest(int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.LogoutTimeout;
            
            VirtualPC.LogoutFromGuest(timeout);
        }

        /// <summary>
        /// Guest file operations all go through VirtualPC and each defaults its timeout separately.
        /// Renaming borrows CopyFileTimeout.
        /// </summary>
        public void CopyFileFromGuestToHost(string guestPathName, string hostPathName, int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.CopyFileTimeout;
                        
            VirtualPC.CopyFileFromGuestToHost(guestPathName, hostPathName, timeout);
        }

        public void CopyFileFromHostToGuest(string hostPathName, string guestPathName, int timeout)
        {
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.CopyFileTimeout;
            
            VirtualPC.CopyFileFromHostToGuest(hostPathName, guestPathName, timeout);
        }

        public void RenameFileInGuest(string oldName, string newName, int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.CopyFileTimeout;
            
            VirtualPC.RenameFileInGuest(oldName, newName, timeout);
        }

        public void DeleteFileFromGuest(string fileName, int timeout)
        {
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.DeleteFileTimeout;
            
            VirtualPC.DeleteFileFromGuest(fileName, timeout);
        }

        /// <summary>
        /// Returns null when the guest call returns null. Otherwise the guest data is converted by
        /// GetVMFileInfo.
        /// </summary>
        public VMFileInfo GetFileInfoInGuest(string fileName, int timeout)
        {
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.GetFileInfoTimeout;

            VMFileInfo  vmFileInfo = null;

            VMWareVirtualMachine.GuestFileInfo gfi = VirtualPC.GetFileInfoInGuest(fileName, timeout); 
            
            if (gfi != null)
            {
                vmFileInfo = GetVMFileInfo(gfi);
            }
            
            return vmFileInfo;
        }

        /// <summary>
        /// Stores every field as a string. LastModified is left unset when the guest value is null,
        /// which later turns into DateTime.MinValue when IsOlderThan or IsNewerThan parses it with
        /// Convert.ToDateTime.
        /// </summary>
        private VMFileInfo GetVMFileInfo(VMWareVirtualMachine.GuestFileInfo tempFileInfo)
        {            
            VMFileInfo fileInfo = new VMFileInfo();

            fileInfo.FileSize = tempFileInfo.FileSize.ToString();
            fileInfo.Flags = tempFileInfo.Flags.ToString();
            fileInfo.GuestPathName = tempFileInfo.GuestPathName;
            fileInfo.IsDirectory = tempFileInfo.IsDirectory.ToString();
            fileInfo.IsSymLink = tempFileInfo.IsSymLink.ToString();
            if (tempFileInfo.LastModified != null)
            {
                // Formatted with the current culture. Convert.ToDateTime in the date filters
                // parses it back under that same culture.
                fileInfo.LastModified = tempFileInfo.LastModified.Value.ToString();
            }

            return fileInfo;
        }

        /// <summary>
        /// Copies the machine's properties into string form; PowerState is the enum or flag value's
        /// ToString text.
        /// </summary>
        private VirtualMachine GetVirtualMachine(VMWareVirtualMachine vm)
        {            
            VirtualMachine virtualMachine = new VirtualMachine();
            
            virtualMachine.CPUCount = vm.CPUCount.ToString();
            virtualMachine.IsPaused = vm.IsPaused.ToString();
            virtualMachine.IsRecording = vm.IsRecording.ToString();
            virtualMachine.IsReplaying = vm.IsReplaying.ToString();
            virtualMachine.IsRunning = vm.IsRunning.ToString();
            virtualMachine.IsSuspended = vm.IsSuspended.ToString();
            virtualMachine.MemorySize = vm.MemorySize.ToString();
            virtualMachine.PathName = vm.PathName;
            virtualMachine.PowerState = vm.PowerState.ToString();

            return virtualMachine;
        }

        /// <summary>
        /// Builds the string-valued snapshot record used by ListSnapshots and ListChildSnapshots.
        /// </summary>
        private VMSnapshot GetVMSnapshot(VMWareSnapshot snap)
        {            
            VMSnapshot snapshot = new VMSnapshot();
           
            snapshot.Description = snap.Description;
            snapshot.DisplayName = snap.DisplayName;

            // Any exception while reading IsReplayable is swallowed, leaving that field at its
            // default while the other fields are still filled in.
            try
            {
                snapshot.IsReplayable = snap.IsReplayable.ToString();
            }
            catch 
            { 
            }

            snapshot.Path = snap.Path;
            snapshot.PowerState = snap.PowerState.ToString();

            return snapshot;
        }

        /// <summary>
        /// Converts a guest process to strings, including its exit code and start time.
        /// </summary>
        private VMProcess GetVMProcess(VMWareVirtualMachine.Process proc)
        {            
            VMProcess process = new VMProcess();

            process.Command = proc.Command;
            process.ExitCode = proc.ExitCode.ToString();
            process.Id = proc.Id.ToString();
            process.Name = proc.Name;
            process.Owner = proc.Owner;
            process.StartDateTime = proc.StartDateTime.ToString();

            return process;
        }        

        /// <summary>
        /// Returns the guest path that the wrapper reports for the new temporary file.
        /// </summary>
        public string CreateTempFileInGuest(int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.CreateTempFileTimeout;
            
            return VirtualPC.CreateTempFileInGuest(timeout);
        }

        /// <summary>
        /// The existence checks return the wrapper's boolean directly, with no caching.
        /// </summary>
        public bool FileExistsInGuest(string fileName, int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.FileExistsTimeout;
            
            return VirtualPC.FileExistsInGuest(fileName, timeout);
        }

        public void CreateDirectoryInGuest(string dirName, int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.CreateDirectoryTimeout;
            
            VirtualPC.CreateDirectoryInGuest(dirName, timeout);
        }

        public void DeleteDirectoryFromGuest(string dirName, int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.DeleteDirectoryTimeout;
                        
            VirtualPC.DeleteDirectoryFromGuest(dirName, timeout);
        }

        public bool DirectoryExistsInGuest(string dirName, int timeout)
        {
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.DirectoryExistsTimeout;
            
            return VirtualPC.DirectoryExistsInGuest(dirName, timeout);
        }

        public List<string> ListDirectoryInGuest(string dirName, bool recursive, int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.ListDirectoryTimeout;
           
            return VirtualPC.ListDirectoryInGuest(dirName, recursive, timeout);
        }

        /// <summary>
        /// Takes no timeout. Each entry of the GuestProcesses dictionary, keyed by process id, is
        /// converted in enumeration order.
        /// </summary>
        public List<VMProcess> ListProcessesInGuest()
        {            
            List<VMProcess> processes = new List<VMProcess>();

            Dictionary<long, VMWareVirtualMachine.Process> runningProcs = VirtualPC.GuestProcesses;

            foreach (KeyValuePair<long, VMWareVirtualMachine.Process> processEntry in runningProcs)
            {                
                VMProcess item = GetVMProcess(processEntry.Value);

                processes.Add(item);
            }

            return processes;
        }

        /// <summary>
        /// pid is unsigned here, while GuestProcesses keys are long.
        /// </summary>
        public void KillProcessInGuest(ulong pid, int timeout)
        {           
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.KillProcessTimeout;
            
            VirtualPC.KillProcessInGuest(pid, timeout);            
        }

        /// <summary>
        /// Builds VIX run options from the two flags. Example: both true gives
        /// VIX_RUNPROGRAM_RETURN_IMMEDIATELY | VIX_RUNPROGRAM_ACTIVATE_WINDOW, and both false gives
        /// 0. Returns null when the guest call yields no process.
        /// </summary>
        public VMProcess RunProgramInGuest(string programName, string commandArgs, bool returnImmediately, bool activateWindow, int timeout)
        {
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.RunProgramTimeout;

            VMProcess proc = null;
            
            int options = 0;
            
            if (returnImmediately)
                options |= Constants.VIX_RUNPROGRAM_RETURN_IMMEDIATELY;

            if (activateWindow)
                options |= Constants.VIX_RUNPROGRAM_ACTIVATE_WINDOW;

            VMWareVirtualMachine.Process runningProc = VirtualPC.RunProgramInGuest(programName, commandArgs, options, timeout);
            
            if (runningProc != null)
            {
                proc = GetVMProcess(runningProc);
            }

            return proc;
        }

        /// <summary>
        /// Like RunProgramInGuest, but only the return-immediately flag can be set; the script text
        /// is handed to the named interpreter.
        /// </summary>
        public VMProcess RunScriptInGuest(string interpreter, string scriptText, bool returnImmediately, int timeout)
        {
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.RunScriptTimeout;
            
            VMProcess proc = null;

            int options = 0;
            
            if (returnImmediately)
                options |= Constants.VIX_RUNPROGRAM_RETURN_IMMEDIATELY;
            
            VMWareVirtualMachine.Process runningProc = VirtualPC.RunScriptInGuest(interpreter, scriptText, options, timeout);

            if (runningProc != null)
            {
                proc = GetVMProcess(runningProc);
            }

            return proc;
        }

        public void OpenUrlInGuest(string url, int timeout)
        {            
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.OpenUrlTimeout;
            
            VirtualPC.OpenUrlInGuest(url, timeout);
        }

        /// <summary>
        /// Takes no timeout. The image is written to fileName on the host through Image.Save.
        /// </summary>
        public void CaptureScreenImage(string fileName)
        {            
            Image img = VirtualPC.CaptureScreenImage();
            img.Save(fileName);            
        }

        /// <summary>
        /// Read directly through the wrapper's indexers on VirtualPC. The get and set pairs for
        /// guest variables and environment variables share this pattern.
        /// </summary>
        public string GetGuestVariable(string varName)
        {
            return VirtualPC.GuestVariables[varName];
        }

        public string GetGuestEnvironmentVariable(string varName)
        {
            return VirtualPC.GuestEnvironmentVariables[varName];
        }

        public void SetGuestVariable(string varName, string varValue)
        {
            VirtualPC.GuestVariables[varName] = varValue;
        }

        public void SetGuestEnvironmentVariable(string varName, string varValue)
        {
            VirtualPC.GuestEnvironmentVariables[varName] = varValue;
        }
        /// <summary>
        /// A Source with none of '*', '?' or '|' is treated as one literal file and returned as-is,
        /// without masks, dates or an existence check. Otherwise Source only chooses this branch:
        /// Dir is listed (recursively when SubFolder is set) and each entry is kept if CheckFilter
        /// passes. Example: Source "a.txt" gives ["a.txt"], while "*.txt" lists Dir. A null Source
        /// throws.
        /// </summary>
        public List<string> GetFileFilterList(FilterConstruct fileConstruct, int timeout)
        {
            if (timeout == 0)
                timeout = VMWareInterop.Timeouts.ListDirectoryTimeout;
            
            List<string> fileList = new List<string>();

            if (!fileConstruct.Source.Contains("*") && !fileConstruct.Source.Contains("?") && !fileConstruct.Source.Contains("|"))
            {
                fileList.Add(fileConstruct.Source);
            }
            else
            {
                // ListDirectoryTimeout, or the caller's timeout, applies to the listing and is
                // also passed on to the per-file date lookups.
                List<string> items = VirtualPC.ListDirectoryInGuest(fileConstruct.Dir, fileConstruct.SubFolder, timeout);

                foreach (string item in items)
                {
                    if (CheckFilter(item, fileConstruct, timeout))
                    {
                        fileList.Add(item);
                    }
                }
            }

            return fileList;
        }        

        /// <summary>
        /// Performs all file matching tasks.
        /// </summary>
        private bool CheckFilter(string fileName, FilterConstruct filterconstruct, int timeout)
        {
            // The masks test only the bare file name, while the date checks need the full path to
            // query the guest. Because of short-circuiting, guest file info is fetched only for
            // names that pass both masks, and each enabled date bound makes its own
            // GetFileInfoInGuest call.
            bool returnValue = true;

            // Path.GetFileName splits on the host's directory separators.
            string strToCheck = Path.GetFileName(fileName);

            if (CheckIncludeMask(strToCheck,filterconstruct)){
                if (CheckExcludeMask(strToCheck, filterconstruct) && IsOlderThan(fileName, filterconstruct, timeout) && IsNewerThan(fileName, filterconstruct, timeout))
                {
                    returnValue = true;
                }
                else
                {
                    returnValue = false;
                }
            }
            else
            {
                returnValue = false;
            }
                
            return returnValue;     
        }

        /// <summary>
        /// Performs NOT matching only
        /// </summary>
        public bool CheckExcludeMask(string strToCheck, FilterConstruct filterConstruct)
        {
            // An empty or null exclude mask excludes nothing.
            if (string.IsNullOrEmpty(filterConstruct.ExcludeMask))
                return true;

            string strPattern = filterConstruct.ExcludeMask;

            // In wildcard mode, '|' separates alternatives, each converted by
            // Wildcard.WildcardToRegex. In regular-expression mode the mask is used unchanged, so
            // '|' acts as regex alternation.
            if (!filterConstruct.RegularExpression)
            {
                if (strPattern.IndexOf('|') != -1)
                {
                    string[] strTmp = strPattern.Split(new char[] {'|'});
                    bool bTmp = true;
                    foreach (string item in strTmp)
                    {
                        System.Text.RegularExpressions.Regex objMatchTmp = GetRegex(Wildcard.WildcardToRegex(item), filterConstruct.MatchCase);
                        // The name is kept only if no alternative matches. Example: mask
                        // "*.tmp|*.bak" with "a.bak" makes the second test fail, so this returns
                        // false.
                        bTmp = bTmp && !objMatchTmp.IsMatch(strToCheck);
                        
                    }
                    return bTmp;
                }
                else
                {
                    strPattern = Wildcard.WildcardToRegex(filterConstruct.ExcludeMask);
                }
            }
            System.Text.RegularExpressions.Regex finalRegex = GetRegex(strPattern, filterConstruct.MatchCase);
            return (!finalRegex.IsMatch(strToCheck));
        }


        /// <summary>
        /// Performs Matches only
        /// </summary>
        public bool CheckIncludeMask(string strToCheck, FilterConstruct filterConstruct)
        {
            // Unlike the exclude mask there is no empty check, so IncludeMask must be non-null;
            // null throws at IndexOf in wildcard mode.
            string strPattern = filterConstruct.IncludeMask;

            if (!filterConstruct.RegularExpression)
            {
                if (strPattern.IndexOf('|') != -1)
                {
                    string[] strTmp = strPattern.Split(new char[] {'|'});
                    bool bTmp = false;
                    foreach (string item in strTmp)
                    {
                        System.Text.RegularExpressions.Regex objMatchTmp = GetRegex(Wildcard.WildcardToRegex(item), filterConstruct.MatchCase);
                        // The name passes if any alternative matches. Example: "*.txt|*.log" with
                        // "a.log" gives false, then true.
                        bTmp = bTmp || objMatchTmp.IsMatch(strToCheck);
                        
                    }
                    return bTmp;
                }
                else
                {
                    strPattern = Wildcard.WildcardToRegex(filterConstruct.IncludeMask);
                }
            }
            System.Text.RegularExpressions.Regex finalRegex = GetRegex(strPattern, filterConstruct.MatchCase);
            return finalRegex.IsMatch(strToCheck);
        }

        /// <summary>
        /// Builds a new Regex on every call, case-insensitive unless matchCase is set. An invalid
        /// pattern in regular-expression mode throws ArgumentException from the Regex constructor.
        /// </summary>
        private System.Text.RegularExpressions.Regex GetRegex(string pattern, bool matchCase)
        {
            System.Text.RegularExpressions.Regex retRegex = null;

            if (matchCase)
                retRegex = new System.Text.RegularExpressions.Regex(pattern);
            else
                retRegex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            return retRegex;
        }

        /// <summary>
        /// Returns true when the older bound is off. Otherwise the file passes unless its
        /// modification time is later than OlderDateTime, so a time equal to the bound passes.
        /// </summary>
        public bool IsOlderThan(string fileName, FilterConstruct filterconstruct, int timeout)
        {
            if (filterconstruct.IsOlder == false)
                return true;

            VMFileInfo vmFileInfo = GetFileInfoInGuest(fileName, timeout);
                    
            // A missing LastModified parses to DateTime.MinValue, so such a file always passes
            // this bound. A null result from GetFileInfoInGuest throws here.
            DateTime FileDate = Convert.ToDateTime(vmFileInfo.LastModified);
            int DateComparisonResult = FileDate.CompareTo(filterconstruct.OlderDateTime);
            if (DateComparisonResult == 1)
                return (false);
            else
                return (true);
        }

        /// <summary>
        /// Returns true when the newer bound is off. Otherwise only a modification time strictly
        /// later than NewerDateTime passes; an equal time or a missing one (MinValue) fails.
        /// </summary>
        public bool IsNewerThan(string fileName, FilterConstruct filterconstruct, int timeout)
        {
            if (filterconstruct.IsNewer == false)
                return true;

            VMFileInfo vmFileInfo = GetFileInfoInGuest(fileName, timeout);
            
            DateTime FileDate = Convert.ToDateTime(vmFileInfo.LastModified);
            int DateComparisonResult = FileDate.CompareTo(filterconstruct.NewerDateTime);
            if (DateComparisonResult == 1)
                return (true);
            else
                return (false);
        }

        /// <summary>
        /// Only disconnects the host; VirtualPC and VirtualHost keep their references.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

    }
}
