using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace installvirtualcam.Tests
{
    // Starts installvirtualcam.exe under Mono as its users do, in a temp folder of the test's own
    // that holds the registry, the service control manager's folder and the log.
    public class ProgramTests : IDisposable
    {
        private readonly String dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private String Log
        {
            get { return File.ReadAllText(Path.Combine(dir, "C:\\telvilor\\abc.txt")); }
        }

        private Process Run(String productName, String arg)
        {
            String key = Directory.CreateDirectory(Path.Combine(dir, "registry/LocalMachine/software/microsoft/windows nt/currentversion")).FullName;
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"ProductName\" type=\"string\">" + productName + "</value></values>");
            String exeDir = AppDomain.CurrentDomain.BaseDirectory;
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(exeDir, "installvirtualcam.exe") + "\" " + arg);
            info.WorkingDirectory = dir;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
            info.EnvironmentVariables["SCM_DIR"] = Directory.CreateDirectory(Path.Combine(dir, "scm")).FullName;
            Process process = Process.Start(info);
            process.WaitForExit();
            return process;
        }

        [Fact]
        public void RefusesAnythingButWindows10()
        {
            Process process = Run("Windows 7", "install");
            Assert.NotEqual(0, process.ExitCode);
            Assert.Contains("OS Not Supported", process.StandardError.ReadToEnd());
            Assert.Equal("In main" + Environment.NewLine, Log);
        }
    }
}
