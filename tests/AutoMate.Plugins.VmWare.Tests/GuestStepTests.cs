/*
 * Runs each guest activity as a task step and reads its results back from the task's variables and
 * datasets. The constructor makes a VM file with Vmx() and runs Connect as guest user "user".
 * Later steps use binders with no session or connection settings and still act through that
 * session. The assertions show that guest steps act on this machine. Files under Dir are the
 * guest's files, processes are local processes, and environment variables are those of the test
 * process.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using AutoMate.Plugins.VmWare.Activities.GuestOSOps;
using AutoMate.Plugins.VmWare.Binders.GuestOperations;
using AutoMate.Plugins.VmWare.Runtime.Libraries.Core;
using Xunit;
using VMOps = AutoMate.Plugins.VmWare.Activities.VMOps;

namespace AutoMate.Plugins.VmWare.Tests
{
    public class GuestStepTests : StepTest
    {
        /// <summary>
        /// This is the full path of the VM file; tests use it as a file known to exist, and
        /// ListRunning reports it under PathName.
        /// </summary>
        private readonly string vm;

        public GuestStepTests()
        {
            vm = Vmx();
            // Later steps build new binders without a SessionName and still reach the session this
            // step creates.
            Run<ConnectActivity>(new ConnectBinder { VmPath = vm, GuestUsername = "user" });
        }

        /// <summary>
        /// Writes the text into Dir and returns the path; the default "hello" is five bytes long,
        /// which the GetFileInfo test expects.
        /// </summary>
        private string File(string name, string text = "hello")
        {
            string path = Path.Combine(Dir, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Runs the step and reads one column of the dataset named "ds", so each binder passed here
        /// must name ds as its result.
        /// </summary>
        private string[] Dataset<TActivity>(Binders.ConnectionBinder binder, string column)
        {
            Run<TActivity>(binder);
            return Rows("ds", column);
        }

        [Fact]
        public void Connect_powers_the_vm_on_and_Disconnect_ends_the_session()
        {
            Assert.Contains(vm, Dataset<VMOps.ListRunningActivity>(new Binders.ListRunningBinder { RResultDataset = "ds" }, "PathName"));
            // Running Disconnect with a fresh binder ends the constructor's session, which leaves
            // Sessions empty.
            Run<DisconnectActivity>(new ConnectBinder());
            Assert.Empty(Task.Sessions);
        }

        [Fact]
        public void After_LogOut_a_guest_step_fails_until_LogIn()
        {
            Run<LogOutActivity>(new LogOutBinder());
            // After logging out the session remains, but a guest step throws an ActivityException
            // whose message holds "Not logged in".
            var ex = Assert.Throws<ActivityException>(() => Run<DoesFileExistActivity>(new DoesFileExistBinder { RGuestFile = vm, RResultVariable = "v" }));
            Assert.Contains("Not logged in", ex.Message);
            // Logging in again on the same session makes the same check pass, and it reports the
            // VM file as existing.
            Run<LogInActivity>(new LoginBinder { RLoginUsername = "user" });
            Run<DoesFileExistActivity>(new DoesFileExistBinder { RGuestFile = vm, RResultVariable = "v" });
            Assert.Equal(true, Task.Variables["v"]);
        }

        [Fact]
        public void CopyFile_from_host_to_guest_and_back()
        {
            string host = File("host.txt"), guest = Path.Combine(Dir, "guest.txt"), back = Path.Combine(Dir, "back.txt");
            // CopyFrom.Host copies host.txt to guest.txt, and CopyFrom.Guest copies it back to
            // back.txt, so the text must survive both copies.
            Run<CopyFileActivity>(new CopyFileBinder { RHostFile = host, RGuestFile = guest, CopyFrom = CopyFrom.Host });
            Run<CopyFileActivity>(new CopyFileBinder { RHostFile = back, RGuestFile = guest, CopyFrom = CopyFrom.Guest });
            Assert.Equal("hello", System.IO.File.ReadAllText(back));
        }

        [Fact]
        public void RenameFile_moves_the_file()
        {
            string old = File("old.txt"), renamed = Path.Combine(Dir, "new.txt");
            // RNewName is given as a full path, and afterwards the old file must be gone.
            Run<RenameFileActivity>(new RenameFileBinder { RGuestFile = old, RNewName = renamed });
            Assert.False(System.IO.File.Exists(old));
            Assert.True(System.IO.File.Exists(renamed));
        }

        [Fact]
        public void DoesFileExist_sets_its_variable()
        {
            Run<DoesFileExistActivity>(new DoesFileExistBinder { RGuestFile = vm, RResultVariable = "yes" });
            // A missing path, the VM file with ".none" appended, must set false rather than throw.
            Run<DoesFileExistActivity>(new DoesFileExistBinder { RGuestFile = vm + ".none", RResultVariable = "no" });
            Assert.Equal(true, Task.Variables["yes"]);
            Assert.Equal(false, Task.Variables["no"]);
        }

        [Fact]
        public void GetFileInfo_gives_the_size()
        {
            // FileSize comes back as text, so "hello" at five bytes gives the row "5".
            Assert.Equal(new[] { "5" }, Dataset<GetFileInfoActivity>(new GetFileInfoBinder { RGuestFile = File("f.txt"), RResultDataset = "ds" }, "FileSize"));
        }

        [Fact]
        public void CreateTempFile_gives_the_path_of_a_new_file()
        {
            // The step creates the file and puts only its path in the variable; the test then
            // deletes the file itself.
            Run<CreateTempFileActivity>(new CreateTempFileBinder { RResultVariable = "v" });
            string path = (string)Task.Variables["v"];
            Assert.True(System.IO.File.Exists(path));
            System.IO.File.Delete(path);
        }

        [Fact]
        public void DeleteFile_removes_the_file()
        {
            string path = File("f.txt");
            Run<DeleteFileActivity>(new DeleteFileBinder { RGuestFile = path });
            Assert.False(System.IO.File.Exists(path));
        }

        [Fact]
        public void ListDir_lists_subfolders_only_when_recursive()
        {
            string sub = Directory.CreateDirectory(Path.Combine(Dir, "sub")).FullName, inner = File("sub/in.txt");
            // Without recursion the listing holds sub and the VM file but not sub/in.txt; with
            // recursion sub/in.txt follows sub in path order.
            Assert.Equal(new[] { sub, vm }, Dataset<ListDirActivity>(new ListDirBinder { RGuestDirectory = Dir, RResultDataset = "ds" }, "Path"));
            Assert.Equal(new[] { sub, inner, vm }, Dataset<ListDirActivity>(new ListDirBinder { RGuestDirectory = Dir, IsRecursive = true, RResultDataset = "ds" }, "Path"));
        }

        [Fact]
        public void CaptureScreen_saves_an_image()
        {
            string path = Path.Combine(Dir, "screen.png");
            Run<CaptureScreenActivity>(new CaptureScreenBinder { RImage = path });
            // Only checks that a readable image of nonzero width was written to RImage.
            using (Image image = Image.FromFile(path))
                Assert.True(image.Width > 0);
        }

        [Fact]
        public void CreateDir_then_DoesDirExist_then_DeleteDir()
        {
            string path = Path.Combine(Dir, "a", "b");
            Run<CreateDirActivity>(new CreateDirBinder { RGuestDirectory = path });
            Run<DoesDirExistActivity>(new DoesDirExistBinder { RGuestDirectory = path, RResultVariable = "v" });
            Assert.Equal(true, Task.Variables["v"]);
            Run<DeleteDirActivity>(new DeleteDirBinder { RGuestDirectory = path });
            Assert.False(Directory.Exists(path));
        }

        [Fact]
        public void ListProcs_holds_a_process_and_KillProc_ends_it()
        {
            // A real local process that lives 30 seconds, long enough to be listed and killed;
            // process Ids are compared as text.
            using (Process sleep = Process.Start("sleep", "30"))
            {
                Assert.Contains(sleep.Id.ToString(), Dataset<ListProcsActivity>(new ListProcsBinder { RResultDataset = "ds" }, "Id"));
                Run<KillProcActivity>(new KillProcBinder { RProcessId = sleep.Id.ToString() });
                // The process must already have exited by the time the step returns.
                Assert.True(sleep.HasExited);
            }
        }

        [Fact]
        public void OpenUrl_gives_the_url_to_the_vm()
        {
            Run<OpenUrlActivity>(new OpenUrlBinder { RUrl = "http://localhost/page" });
            // A separate host object sees the same machine, because the stub keeps its machines
            // per full path for the life of the process; OpenedUrls records the URL the step gave.
            var host = new VMWareVirtualHost();
            host.ConnectToVMWareWorkstation(0);
            Assert.Equal(new[] { "http://localhost/page" }, host.Open(vm, 0).OpenedUrls);
        }

        [Fact]
        public void RunProgram_waits_for_the_exit_code_unless_it_returns_at_once()
        {
            // sh -c "exit 3" ends with code 3, which the step waits for and writes as "3"; with
            // ReturnImmediately the ExitCode is empty but the Id is still filled in.
            Assert.Equal(new[] { "3" }, Dataset<RunProgramActivity>(new RunProgramBinder { RProgramName = "sh", Arguments = "-c \"exit 3\"", ResultDataset = "ds" }, "ExitCode"));
            Assert.Equal(new[] { "" }, Dataset<RunProgramActivity>(new RunProgramBinder { RProgramName = "true", ReturnImmediately = true, ResultDataset = "ds" }, "ExitCode"));
            // "ds" still holds the row from the ReturnImmediately run on the line above.
            Assert.NotEqual("", Rows("ds", "Id")[0]);
        }

        [Fact]
        public void RunScript_runs_the_script_with_its_interpreter()
        {
            // The script text is run by the interpreter sh, so "exit 4" gives an ExitCode of "4".
            Assert.Equal(new[] { "4" }, Dataset<RunScriptActivity>(new RunScriptBinder { RInterpreter = "sh", RScript = "exit 4", ResultDataset = "ds" }, "ExitCode"));
        }

        [Fact]
        public void SetEnvVar_sets_the_guests_variable_and_GetEnvVar_reads_it()
        {
            // SetEnvVar changes this process's environment, and a value set here afterwards is
            // what GetEnvVar reads back.
            Run<SetEnvVarActivity>(new SetEnvVarBinder { RName = "AM_VMWARE_TEST", RValue = "42" });
            Assert.Equal("42", Environment.GetEnvironmentVariable("AM_VMWARE_TEST"));
            Environment.SetEnvironmentVariable("AM_VMWARE_TEST", "43");
            Run<GetEnvVarActivity>(new GetEnvVarBinder { RName = "AM_VMWARE_TEST", RResultVariable = "v" });
            Assert.Equal("43", Task.Variables["v"]);
        }

        [Fact]
        public void GetGuestVar_reads_what_SetGuestVar_set()
        {
            // Only checks a round trip: a value set under a name is read back under that name.
            Run<SetGuestVarActivity>(new SetGuestVarBinder { RName = "color", RValue = "blue" });
            Run<GetGuestVarActivity>(new GetGuestVarBinder { RName = "color", RResultVariable = "v" });
            Assert.Equal("blue", Task.Variables["v"]);
        }

        [Fact]
        public void A_custom_connection_opens_the_vm_and_logs_in_for_its_step()
        {
            string path = Path.Combine(Dir, "custom");
            // "none" names no existing session; with CustomConnection the step opens a second VM
            // file and logs in as user for itself.
            Run<CreateDirActivity>(new CreateDirBinder { RGuestDirectory = path, SessionName = "none", HostTypeConnection = HostTypeConnection.CustomConnection, VmPath = Vmx("other"), GuestUsername = "user" });
            Assert.True(Directory.Exists(path));
        }

        [Fact]
        public void Connect_needs_a_server_for_ESX_and_VCenter_and_KillProc_a_numeric_PROCESSID()
        {
            // For ESX and VCenter a host name is required, so leaving it out throws
            // MissingRequiredParameterException, and a process Id of "abc" that is not a number
            // throws SyntaxException.
            Assert.Throws<MissingRequiredParameterException>(() => Run<ConnectActivity>(new ConnectBinder { SessionName = "esx", HostType = HostType.ESX }));
            Assert.Throws<MissingRequiredParameterException>(() => Run<ConnectActivity>(new ConnectBinder { SessionName = "vc", HostType = HostType.VCenter }));
            Assert.Throws<SyntaxException>(() => Run<KillProcActivity>(new KillProcBinder { RProcessId = "abc" }));
        }
    }
}
