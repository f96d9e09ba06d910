/*
 * Runs VMware guest-OS activities against a VMwareClient. GuestOSRuntime supplies the client:
 * GetClient either reuses a named session or calls CreateClient, which validates the host, parses
 * the timeouts, connects to the host and then prepares the guest. ConnectRuntime stores a prepared
 * client as a named session, and DisconnectRuntime disconnects it and removes it. Each other
 * runtime gets a client, logs, sets Progress, and runs one guest call inside try/catch/finally.
 * Failures are rethrown as ActivityException with the original message, the client is disconnected
 * in finally when IsCustomConnection(binder) holds, and results are written to a variable or
 * dataset.
 */
using System;
using VmWare=AutoMate.Plugins.VmWare;
using R=AutoMate.Resources.Plugins.VmWare.R;
using AutoMate.Plugins.VmWare.Runtime.Libraries;
using AutoMate.Plugins.VmWare.Binders.GuestOperations;
using AutoMate.Plugins.Runtime;
using AutoMate.Plugins;
using AutoMate.Plugins.Types;

namespace AutoMate.Plugins.VmWare.Runtime.Activities.GuestOSOps
{
    /// <summary>
    /// Base for the guest-OS runtimes; the derived runtimes share its client creation and session
    /// lookup.
    /// </summary>
    public abstract class GuestOSRuntime : VmWareRuntime
    {
        protected VMwareClient CreateClient(GosConnectionBinder binder)
        {
            HostType hostType = binder.HostType;

            string hostname = binder.Hostname;
            // An empty or null hostname is rejected only for ESX and VCenter; for any other
            // HostType it is passed unchanged to ConnectVMWare.
            if (string.IsNullOrEmpty(hostname))
            {
                switch (hostType)
                {
                    case HostType.ESX:
                    case HostType.VCenter:
                        throw new MissingRequiredParameterException("SERVER");
                }
            }

            string username = binder.Username;
            string vmPath = binder.VmPath;
            string guestUsername = binder.GuestUsername;
            string password = binder.Password;
            string guestPassword = binder.GuestPassword;
            bool isConsole = binder.IsConsole;
            bool launchGui = binder.LaunchGui;
            // int.Parse throws FormatException for empty or non-numeric text and OverflowException
            // outside the int range, so a bad timeout fails here before any client exists; for
            // example "30" becomes 30.
            int connectionTimeout = int.Parse(binder.ConnectionTimeout);
            int powerOnTimeout = int.Parse(binder.PowerOnTimeout);
            int loginTimeout = int.Parse(binder.LoginTimeout);
            int toolsTimeout = int.Parse(binder.ToolsTimeout);
            int openVMTimeout = int.Parse(binder.OpenVMTimeout);

            VMwareClient client = new VMwareClient();

            Log(R.ConnectingTo_f, hostType);

            // InitGuestOSOperation needs the host connection opened by ConnectVMWare, so the two
            // calls stay in this order. An exception from either becomes an ActivityException that
            // keeps only the message text.
            try
            {
                client.ConnectVMWare(hostType, hostname, username, password, connectionTimeout);
                client.InitGuestOSOperation(vmPath, openVMTimeout, powerOnTimeout, toolsTimeout, guestUsername, guestPassword, loginTimeout, isConsole, launchGui);
            }
            catch (Exception ex)
            {
                throw new ActivityException(VmWare.E.ErrorExecutingOperation, ex.Message);
            }

            // The returned client is connected and prepared for guest work, and the caller decides
            // when to call Disconnect.
            return client;
        }

        protected VMwareClient GetClient(GosConnectionBinder binder)
        {
            // ExistingConnection reuses the client stored under SessionName, and the 'as' cast
            // yields null if that object is not a VMwareClient. Any other value builds a fresh
            // connection from the same binder fields.
            if (binder.HostTypeConnection == HostTypeConnection.ExistingConnection)
                return GetSession(binder.SessionName) as VMwareClient;
            else
                return CreateClient(binder);
        }
    }

    [ActivityRuntime(Executes = typeof(AutoMate.Plugins.VmWare.Activities.GuestOSOps.ConnectActivity))]
    public class ConnectRuntime : GuestOSRuntime
    {
        /// <summary>
        /// Repeats CreateClient's validation, parsing and connect-then-init sequence inline, with a
        /// ConnectBinder instead of a GosConnectionBinder.
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            // Checking the name before connecting keeps an existing session from being replaced by
            // a second connection.
            if (ContainsSession(args.SessionName))
                throw new  SessionInUseException(args.SessionName);

            Progress = 30;
            Log(R.ConnectingGuestOs_f, args.SessionName);

            ConnectBinder binder = args.Binder as ConnectBinder;

            HostType hostType = binder.HostType;

            string hostname = binder.Hostname;
            if (string.IsNullOrEmpty(hostname))
            {
                switch (hostType)
                {
                    case HostType.ESX:
                    case HostType.VCenter:
                        throw new MissingRequiredParameterException("SERVER");
                }
            }

            string username = binder.Username;
            string vmPath = binder.VmPath;
            string guestUsername = binder.GuestUsername;
            string password = binder.Password;
            string guestPassword = binder.GuestPassword;
            bool isConsole = binder.IsConsole;
            bool launchGui = binder.LaunchGui;
            int connectionTimeout = int.Parse(binder.ConnectionTimeout);
            int powerOnTimeout = int.Parse(binder.PowerOnTimeout);
            int loginTimeout = int.Parse(binder.LoginTimeout);
            int toolsTimeout = int.Parse(binder.ToolsTimeout);
            int openVMTimeout = int.Parse(binder.OpenVMTimeout);

            VMwareClient client = new VMwareClient();

            Log(R.ConnectingTo_f, hostType);

            try
            {
                client.ConnectVMWare(hostType, hostname, username, password, connectionTimeout);
                client.InitGuestOSOperation(vmPath, openVMTimeout, powerOnTimeout, toolsTimeout, guestUsername, guestPassword, loginTimeout, isConsole, launchGui);
            }
            catch (Exception ex)
            {  
                throw new ActivityException(VmWare.E.ErrorExecutingOperation , ex.Message);
            }

            Progress = 60;

            // The session is registered only after both connect calls succeed, so a failed connect
            // leaves no session behind under this name.
            AddSession(args.SessionName, client);
        }

    }

    [ActivityRuntime(Executes = typeof(AutoMate.Plugins.VmWare.Activities.GuestOSOps.DisconnectActivity))]
    public class DisconnectRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();
            
            // The direct cast throws InvalidCastException if the stored session is of another
            // type, unlike the 'as' cast in GetClient.
            VMwareClient client = (VMwareClient)GetSession(args.SessionName);

            Progress = 50;
            Log(R.DisconnectingGuestOs_f, args.SessionName);

            // Disconnect runs before RemoveSession, so if Disconnect throws, the session stays
            // registered.
            client.Disconnect();
            RemoveSession(args.SessionName);
        }

    }

    [ActivityRuntime(Executes = typeof(AutoMate.Plugins.VmWare.Activities.GuestOSOps.LogInActivity))]
    public class LogInRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            LoginBinder binder = args.Binder as LoginBinder;

            //VIX
            VMwareClient client = GetClient(binder);

            string guestUsername = binder.RLoginUsername;
            string guestPassword = binder.LoginPassword;
            bool console = binder.LoginConsole;
            // The login timeout comes from the activity's own Timeout field, not from the
            // connection binder's LoginTimeout.
            int timeout = int.Parse(binder.Timeout);

            Log(R.LoggingIn_f, guestUsername);
            Progress = 50;

            try
            {
                client.LoginInGuest(guestUsername, guestPassword, console, timeout);
            }
            catch (Exception ex)
            {
                throw new ActivityException(VmWare.E.ErrorExecutingOperation ,R.ErrorVmWareFailed_f,ex.Message);
            }
            finally
            {
                // Being in finally, this disconnect runs on success and on failure alike whenever
                // IsCustomConnection holds for the binder.
                if (IsCustomConnection(binder)) client.Disconnect();

            }

        }

    }

    [ActivityRuntime(Executes = typeof(AutoMate.Plugins.VmWare.Activities.GuestOSOps.LogOutActivity))]
    public class LogOutRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            LogOutBinder binder = args.Binder as LogOutBinder;

            //VIX
            VMwareClient client = GetClient(binder);

            // Parsed after GetClient, so with a non-numeric timeout a freshly created client is
            // never disconnected, because the try/finally has not started yet.
            int timeout = int.Parse(binder.Timeout);

            Log(R.LoggingOff);
            Progress = 50;

            try
            {
                client.LogoutFromGuest(timeout);
            }
            catch (Exception ex)
            {
                throw new ActivityException(VmWare.E.ErrorExecutingOperation ,R.ErrorVmWareFailed_f,ex.Message);
            }
            finally
            {
                if (IsCustomConnection(binder)) client.Disconnect();

            }
        }

    }

    [ActivityRuntime(Executes = typeof(AutoMate.Plugins.VmWare.Activities.GuestOSOps.CopyFileActivity))]
    public class CopyFileRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            CopyFileBinder binder = args.Binder as CopyFileBinder;

            //VIX
            VMwareClient client = GetClient(binder);

            string guestFile = binder.RGuestFile;
            int timeout = int.Parse(binder.Timeout);
            string hostFile = binder.RHostFile;

            Progress = 50;

            try
            {
                // CopyFrom.Guest copies guest to host, and every other value copies host to guest.
                // The log arguments follow the direction, source first and destination second.
                if (binder.CopyFrom == CopyFrom.Guest)
                {
                    Log(R.CopyingFile_f,guestFile,hostFile);
                    client.CopyFileFromGuestToHost(guestFile, hostFile, timeout);
                }
                else
                {
                    Log(R.CopyingFile_f,hostFile, guestFile);
                    client.CopyFileFromHostToGuest(hostFile, guestFile, timeout);
                }
            }
            catch (Exception ex)
            {
                throw new ActivityException(VmWare.E.ErrorExecutingOperation ,R.ErrorVmWareFailed_f,ex.Message);
            }
            finally
            {
                if (IsCustomConnection(binder)) client.Disconnect();

            }

        }

    }

    [ActivityRuntime(Executes = typeof(AutoMate.Plugins.VmWare.Activities.GuestOSOps.RenameFileActivity))]
    public class RenameFileRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            RenameFileBinder binder = args.Binder as RenameFileBinder;

            //VIX
            VMwareClient client = GetClient(binder);

            string guestFile = binder.RGuestFile;
            int timeout = int.Parse(binder.Timeout);
            string newName = binder.RNewName;

            Progress = 50;
            // Logs with the RenamingVm_f resource and passes guestFile and newName in that order.
            Log(R.RenamingVm_f,guestFile,newName);

            try
            {
                client.RenameFileInGuest(guestFile, newName, timeout);
            }
            catch (Exception ex)
            {
                throw new ActivityException(VmWare.E.ErrorExecutingOperation ,R.ErrorVmWareFailed_f,ex.Message);
            }
            finally
            {
                if (IsCustomConnection(binder)) client.Disconnect();

            }
        }

    }

    [ActivityRuntime(Executes = typeof(AutoMate.Plugins.VmWare.Activities.GuestOSOps.DoesFileExistActivity))]
    public class DoesFileExistRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            DoesFileExistBinder binder = args.Binder as DoesFileExistBinder;

            //VIX
            VMwareClient client = GetClient(binder);           

            string guestFile = binder.RGuestFile;
            int timeout = int.Parse(binder.Timeout);
            string resultVariable = binder.RResultVariable;

            Progress = 50;
            Log(R.RunningDoesFileExist_f, guestFile,resultVariable);

            // The catch always throws, so result is definitely assigned by the time UpdateVariable
            // reads it after the finally.
            bool result;

            try
            {
                result = client.FileExistsInGuest(guestFile, timeout);
            }
            catch (Exception ex)
            {
                throw new ActivityException(VmWare.E.ErrorExecutingOperation,R.ErrorVmWareFailed_f,ex.Message);
            }
            finally
            {
                if (IsCustomConnection(binder)) client.Disconnect();

            }

            UpdateVariable(resultVariable, result);
        }

    }

    [ActivityRuntime(Executes = typeof(AutoMate.Plugins.VmWare.Activities.GuestOSOps.GetFileInfoActivity))]
    public class GetFileInfoRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            GetFileInfoBinder binder = args.Binder as GetFileInfoBinder;

            //VIX
            VMwareClient client = GetClient(binder);
            
            string guestFile = binder.RGuestFile;
            int timeout = int.Parse(binder.Timeout);
            string resultDataset = binder.RResultDataset;

            Progress = 50;
            Log(R.ObtainingFileInfo_f, guestFile,resultDataset);

            VMFileInfo info = new VMFileInfo();

            try
            {
                // The delegate assigns the captured local info; ThreadExecution.Execute is given
                // this along with the delegate.
                ThreadExecution.Execute(delegate()
                {
                    info = client.GetFileInfoInGuest(guestFile, timeout);
                }, this);
            }
            catch (AmAbortException)
            {
                // AmAbortException is rethrown unchanged so that it is not wrapped into an
                // ActivityException like other failures.
                throw;
            }
            catch (Exception ex)
            {
                throw new ActivityException(VmWare.E.ErrorExecutingOperation,R.ErrorVmWareFailed_f,ex.Message);
            }
            finally
            {
                if (IsCustomConnection(binder)) client.Disconnect();
            }

            // Column order here must match the argument order of CreateRow below.
            var ds = new DataSet("FileSize", "Flags", "GuestPathName", "IsDirectory", "IsSymLink", "LastModified");

            //result may be null
            if (info != null)
                ds.Rows.Add(ds.CreateRow(info.FileSize, info.Flags, info.GuestPathName, info.IsDirectory, info.IsSymLink, info.LastModified));

            // When GetFileInfoInGuest returns null, the dataset is still created with its six
            // columns and zero rows.
            CreateDataset(resultDataset, ds);
        }

    }

    [ActivityRuntime(Executes = typeof(AutoMate.Plugins.VmWare.Activities.GuestOSOps.CreateTempFileActivity))]
    public class CreateTempFileRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            CreateTempFileBinder binder = args.Binder as CreateTempFileBinder;

            //VIX
            VMwareClient client = GetClient(binder);

            int timeout = int.Parse(binder.Timeout);
            string resultVariable = binder.RResultVariable;

            Progress = 50;
            Log(R.CreatingTempfile_f, resultVariable);

            string path;

            try
            {
                path = client.CreateTempFileInGuest(timeout);
            }
            catch (Exception ex)
            {
                throw new ActivityException(VmWare.E.ErrorExecutingOperation,R.ErrorVmWareFailed_f,ex.Message);
            }
            finally
            {
                if (IsCustomConnection(binder)) client.Disconnect();
            }

            UpdateVariable(resultVariable, path);
        }
    }

    [ActivityRuntime(Executes = typeof(AutoMate.Plugins.VmWare.Activities.GuestOSOps.DeleteFileActivity))]
    public class DeleteFileRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            DeleteFileBinder binder = args.Binder as DeleteFileBinder;

            //VIX
            VMwareClient client = GetClient(binder);

            string guestFile = binder.RGuestFile;
            int timeout = int.Parse(binder.Timeout);

            Progress = 50;
            Log(R.DeletingFile_f,guestFile);
                
            try
            {
                client.DeleteFileFromGuest(guestFile, timeout);
            }
            catch (Exception ex)
            {
                throw new ActivityException(VmWare.E.ErrorExecutingOperation ,R.ErrorVmWareFailed_f,ex.Message);
            }
            finally
            {
                if (IsCustomConnection(binder)) client.Disconnect();

            }
        }

    }

    [ActivityRuntime(Executes = typeof(AutoMate.Plugins.VmWare.Activities.GuestOSOps.ListDirActivity))]
    public class ListDirRuntime : GuestOSRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            VerifyInstallation();

            ListDirBinder binder = args.Binder as ListDirBinder;

            //VIX
            VMwareClient client = GetClient(binder);

            string guestDirectory = binder.RGuestDirectory;
            bool isRecursive = binder.IsRecursive;
            string resultDataset = binder.RResultDataset;
            int timeout = int.Parse(binder.Timeout);

            // Progress advances 25, 50, 75 across the call, the row building and the dataset
            // creation.
            Progress = 25;
            Log(R.ListingDir_f, guestDirectory, resultDataset);

            System.Collections.Generic.List<string> result;

            try
            {
                result = client.ListDirectoryInGuest(guestDirectory, isRecursive, timeout);
            }
            catch (Exception ex)
            {
                throw new ActivityException(VmWare.E.ErrorExecutingOperation,R.ErrorVmWareFailed_f,ex.Message);
            }
            finally
            {
                if (IsCustomConnection(binder)) client.Disconnect();

            }

            Progress = 50;

            // Single Path column; each returned string becomes one row, in the order the client
            // listed them.
            var ds = new DataSet("Path");

            foreach(string dir in result)
                Muffle (() => ds.Rows.Add(ds.CreateRow(dir)));

            Progress = 75;

            CreateDataset(resultDataset, ds);
        }

    }

}
