/*
 * Each test runs installvirtualcam.exe under Mono in a new temp folder, then checks its exit code,
 * its standard output lines, its log file and the service state file. Run writes a ProductName
 * into a file-backed registry and points MONO_REGISTRY_PATH, SCM_DIR and PATH at the temp and exe
 * folders before starting the program. A test seeds the service file before Run to set the
 * service's state, and leaves it out to mean the service is not installed. Dispose deletes the
 * folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace installvirtualcam.Tests
{
    // Starts installvirtualcam.exe under Mono as its users do, in a temp folder of the test's own
    // that holds the registry and the log and serves as the service control manager's folder.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for every test, so each test gets its own random
        /// folder and no state carries over between tests.
        /// </summary>
        private readonly String dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// The trailing separator is trimmed because the tests build exact expected lines such as
        /// exeDir + "/Audio", which would otherwise contain a doubled slash.
        /// </summary>
        private readonly String exeDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        private String Service
        {
            // Run sets SCM_DIR to dir, so this is the file that holds the service's state word.
            get { return Path.Combine(dir, "VIARoomDeviceSvc"); }
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private String Log
        {
            // Backslash is not a path separator on Linux, so this Windows path becomes one file
            // name inside dir, which is also the program's working directory.
            get { return File.ReadAllText(Path.Combine(dir, "C:\\telvilor\\abc.txt")); }
        }

        private Process Run(String productName, String arg)
        {
            // These folders and the values.xml below follow the layout Mono's file-backed registry
            // reads under MONO_REGISTRY_PATH.
            String key = Directory.CreateDirectory(Path.Combine(dir, "registry/LocalMachine/software/microsoft/windows nt/currentversion")).FullName;
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"ProductName\" type=\"string\">" + productName + "</value></values>");
            // The exe path is quoted so a folder with spaces still arrives as one argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(exeDir, "installvirtualcam.exe") + "\" " + arg);
            info.WorkingDirectory = dir;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
            info.EnvironmentVariables["SCM_DIR"] = dir;
            // Mono starts what it finds on PATH, not in ProcessStartInfo.WorkingDirectory as Windows does.
            info.EnvironmentVariables["PATH"] = exeDir + ":" + exeDir + "/Audio:" + exeDir + "/Video:" + Environment.GetEnvironmentVariable("PATH");
            Process process = Process.Start(info);
            // Waiting for exit first means ExitCode, the log and the service file are final when
            // the test reads them.
            process.WaitForExit();
            return process;
        }

        private String[] Lines(Process process)
        {
            // RemoveEmptyEntries drops the empty string after the final newline, so the last
            // element is the last line the program printed.
            return process.StandardOutput.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        // Puts a script of that name in the current folder, where Mono finds it first, that takes
        // longer than any of the program's pauses.
        private void Slow(String name)
        {
            String script = Path.Combine(dir, name);
            // After a two-second sleep, the script prints "<name> done". If that line comes before
            // the next step's line, the program waited for the script.
            File.WriteAllText(script, "#!/bin/sh\nsleep 2\necho " + name + " done\n");
            // Without the execute bit, the script could not be started by name.
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
        }

        [Fact]
        public void RefusesAnythingButWindows10()
        {
            Process process = Run("Windows 7", "install");
            Assert.NotEqual(0, process.ExitCode);
            Assert.Contains("OS Not Supported", process.StandardError.ReadToEnd());
            Assert.Equal("In main" + Environment.NewLine, Log);
        }

        [Fact]
        public void InstallRunsTheInstallersAndStartsTheStoppedService()
        {
            File.WriteAllText(Service, "Stopped");
            String[] lines = Lines(Run("Windows 10 Pro", "install"));
            Assert.Contains("deleteVersa.bat " + exeDir, lines);
            Assert.Contains("Install.bat " + exeDir + "/Audio", lines);
            Assert.Contains("registerCamera.bat " + exeDir + "/Video", lines);
            Assert.Contains("VIAVersaSvc.exe -install " + exeDir, lines);
            Assert.Equal("1", lines[lines.Length - 1]);
            Assert.Equal("Running", File.ReadAllText(Service));
            Assert.Contains("In install Stopped" + Environment.NewLine + "In start", Log);
        }

        [Fact]
        public void InstallRegistersAndStartsAServiceNotYetInstalled()
        {
            String[] lines = Lines(Run("Windows 10 Pro", "install"));
            Assert.Contains("VIAVersaSvc.exe -install " + exeDir, lines);
            Assert.Equal("1", lines[lines.Length - 1]);
            Assert.Equal("Running", File.ReadAllText(Service));
        }

        [Fact]
        public void InstallWaitsForEachScriptBeforeTheNext()
        {
            File.WriteAllText(Service, "Stopped");
            Slow("registerCamera.bat");
            String[] lines = Lines(Run("Windows 10 Pro", "install"));
            // Skip(2) drops the lines from deleteVersa.bat and Install.bat. If the program did not
            // wait, the VIAVersaSvc line would come before "registerCamera.bat done".
            Assert.Equal(new[] { "registerCamera.bat done", "VIAVersaSvc.exe -install " + exeDir, "1" }, lines.Skip(2));
        }

        [Fact]
        public void InstallStartsTheServiceItStopped()
        {
            // A running service must be stopped before the install and then started again.
            File.WriteAllText(Service, "Running");
            Run("Windows 10 Pro", "install");
            Assert.Contains("In Stop", Log);
            Assert.Contains("In install Stopped" + Environment.NewLine + "In start", Log);
            Assert.Equal("Running", File.ReadAllText(Service));
        }

        [Fact]
        public void RemoveRunsTheUninstallersAndUnregistersTheService()
        {
            File.WriteAllText(Service, "Stopped");
            String[] lines = Lines(Run("Windows 10 Pro", "remove"));
            Assert.Contains("VIAVersaSvc.exe -remove " + exeDir, lines);
            Assert.Contains("UnInstall.bat " + exeDir + "/Audio", lines);
            Assert.Contains("unregisterCamera.bat " + exeDir + "/Video", lines);
            Assert.Equal("1", lines[lines.Length - 1]);
            // Remove deletes the state file, which means the service is no longer installed.
            Assert.False(File.Exists(Service));
        }

        [Fact]
        public void RemoveWaitsForEachScriptBeforeTheNext()
        {
            Slow("UnInstall.bat");
            String[] lines = Lines(Run("Windows 10 Pro", "remove"));
            // Skip(1) drops the VIAVersaSvc.exe -remove line, which comes before the slow
            // UnInstall.bat.
            Assert.Equal(new[] { "UnInstall.bat done", "unregisterCamera.bat " + exeDir + "/Video", "1" }, lines.Skip(1));
        }
    }
}
