/*
 * Keeps the plug-in's log lines and error texts as string constants in one static class, which the
 * runtimes use when they log a step or raise an ActivityException. A name ending in _f is a
 * composite format that the caller fills, as GetVmWareClient does with ConnectingTo_f and the
 * binder's host type. A name without _f has no placeholders and is used as it stands.
 */
namespace AutoMate.Resources.Plugins.VmWare
{
    /// <summary>The plug-in's log and error texts; a name ending in _f is a format, its placeholders in the order the runtime passes its values.</summary>
    public static class R
    {
        /// <summary>
        /// As const fields, these strings are copied into each assembly that uses them when that
        /// assembly is compiled. A changed text therefore reaches another assembly only after that
        /// assembly is rebuilt.
        /// </summary>
        public const string CapturingScreen_f = "Capturing the guest's screen to {0}.";
        public const string CloningVm_f = "Cloning virtual machine {0}.";
        public const string ConnectingGuestOs_f = "Connecting to the guest OS for session {0}.";
        /// <summary>
        /// GetVmWareClient passes binder.HostType as {0}. With HostType.Workstation the line reads
        /// "Connecting to VMware (Workstation)."
        /// </summary>
        public const string ConnectingTo_f = "Connecting to VMware ({0}).";
        /// <summary>
        /// {0} is the session name, as in DisconnectingVm_f; Program's session would give "Opening
        /// VMware session VMwareSession1."
        /// </summary>
        public const string ConnectingVm_f = "Opening VMware session {0}.";
        public const string CopyingFile_f = "Copying {0} to {1}.";
        public const string CreatingDir_f = "Creating guest directory {0}.";
        /// <summary>
        /// {0} is the snapshot and {1} the virtual machine, as in DeletingSnapshot_f.
        /// RevertingToSnapshot_f takes them the other way round.
        /// </summary>
        public const string CreatingSnapshot_f = "Creating snapshot {0} of {1}.";
        public const string CreatingTempfile_f = "Creating a temporary guest file; its path goes to variable {0}.";
        public const string DeletingDir_f = "Deleting guest directory {0}.";
        public const string DeletingFile_f = "Deleting guest file {0}.";
        public const string DeletingSnapshot_f = "Deleting snapshot {0} of {1}.";
        public const string DeletingVm_f = "Deleting virtual machine {0}.";
        public const string DisconnectingGuestOs_f = "Disconnecting from the guest OS of session {0}.";
        public const string DisconnectingVm_f = "Closing VMware session {0}.";
        /// <summary>
        /// GetVmWareClient fills {0} with the message of the exception thrown while connecting and
        /// raises it with E.AutomationFailure, code 49002. Every name in E has that code.
        /// </summary>
        public const string ErrorVmWareFailed_f = "VMware failed: {0}";
        /// <summary>
        /// Both getters take the guest-side name first and the task variable second.
        /// </summary>
        public const string GettingEnvVar_f = "Getting guest environment variable {0} into variable {1}.";
        public const string GettingVar_f = "Getting guest variable {0} into variable {1}.";
        public const string InstallingVmTools_f = "Installing VMware Tools in {0}.";
        public const string KillingProc_f = "Killing guest process {0}.";
        public const string ListRegisteredVms_f = "Listing the registered virtual machines into dataset {0}.";
        public const string ListRunningVms_f = "Listing the running virtual machines into dataset {0}.";
        public const string ListingDir_f = "Listing guest directory {0} into dataset {1}.";
        public const string ListingProcs_f = "Listing the guest's processes into dataset {0}.";
        public const string ListingSnapshots_f = "Listing the snapshots of {0} into dataset {1}.";
        public const string LoggingIn_f = "Logging in to the guest as {0}.";
        /// <summary>
        /// Takes no values, as RunningScript also takes none.
        /// </summary>
        public const string LoggingOff = "Logging off the guest.";
        public const string ObtainingFileInfo_f = "Getting the information of guest file {0} into dataset {1}.";
        public const string OpeningUrl_f = "Opening {0} in the guest.";
        public const string PausingVm_f = "Pausing virtual machine {0}.";
        public const string PoweringOffVm_f = "Powering off virtual machine {0}.";
        public const string PoweringOnVm_f = "Powering on virtual machine {0}.";
        public const string RegisteringVm_f = "Registering virtual machine {0}.";
        /// <summary>
        /// {0} is the current guest file name and {1} the new name.
        /// </summary>
        public const string RenamingVm_f = "Renaming guest file {0} to {1}.";
        public const string ResettingVm_f = "Resetting virtual machine {0}.";
        /// <summary>
        /// The opposite order to the other snapshot texts: the virtual machine comes first and the
        /// snapshot second.
        /// </summary>
        public const string RevertingToSnapshot_f = "Reverting {0} to snapshot {1}.";
        public const string RunningDoesDirExist_f = "Checking whether guest directory {0} exists, into variable {1}.";
        public const string RunningDoesFileExist_f = "Checking whether guest file {0} exists, into variable {1}.";
        public const string RunningProgram_f = "Running {0} in the guest.";
        public const string RunningScript = "Running a script in the guest.";
        public const string SettingEnvVar_f = "Setting guest environment variable {0} to {1}.";
        public const string SettingVar_f = "Setting guest variable {0} to {1}.";
        public const string SuspendingVm_f = "Suspending virtual machine {0}.";
        public const string UnpausingVm_f = "Resuming virtual machine {0}.";
        public const string UnregisteringVm_f = "Unregistering virtual machine {0}.";
    }
}
