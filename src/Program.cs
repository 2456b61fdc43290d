/*
 * Installs or removes a virtual audio and video device setup by running helper batch files and a
 * service executable from the program's own folder. Main first checks that the Windows product
 * name mentions Windows 10. The first argument "install" stops the existing service, runs removal,
 * audio, video and service-registration steps in that order, and then starts the service. Any
 * other argument runs uninstallDriver. Each step runs hidden and is awaited, so the steps never
 * overlap. A failing step is printed to the console and the next step still runs.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;

namespace installvirtualcam
{
	public class Program
	{
        /// <summary>
        /// Every trace message goes through here, into one fixed file that keeps growing across
        /// runs.
        /// </summary>
        private static void writeLog(String strText)
        {
            // Appends one line per call, and creates the folder first where it is missing.
            Directory.CreateDirectory("C:\\telvilor");
            File.AppendAllText("C:\\telvilor\\abc.txt",strText + Environment.NewLine);
        }
        /// <summary>
        /// Both branches end with a 2-second pause and the console output "1". If the OS check
        /// throws, Main exits before that output.
        /// </summary>
        static void Main(string[] args)
        {
            
            // The "" default is used when the ProductName value is absent under an existing key.
            String strOSVersion = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName", "").ToString(); 
            writeLog("In main");
            // This is a substring match, so "Windows 10 Pro" passes, while "Windows 8.1" throws
            // before anything is stopped or installed.
            if (!strOSVersion.Contains("Windows 10"))
            {
                throw new System.ArgumentException("OS Not Supported", "VIA");

            }
            // The comparison is exact and case-sensitive, so "Install" falls through to the
            // uninstall branch.
            if (args[0] == "install")
            {
                writeLog("In install"); 
                // "." targets the local machine. The service is first queried when Status is read.
                ServiceController viaVersaSvc = new ServiceController();
                viaVersaSvc.MachineName = ".";
                viaVersaSvc.ServiceName = "VIARoomDeviceSvc";

                // Only a running service is stopped; Stop returns without waiting for the service
                // to reach Stopped.
                // A service that is not installed yet throws here, and is installed below.
                try
                {
                    if (viaVersaSvc.Status == ServiceControllerStatus.Running)
                    {
                        writeLog("In Stop");
                        viaVersaSvc.Stop();
                    }
                }
                catch (Exception ex)
                {
                    // Stop failures reach only the console, not the log file.
                    System.Console.WriteLine(ex.Message);
                }
                
             
                // manage uninstall process and silent remove audio driver
                try
                {
                    System.Diagnostics.Process deleteProcess = new System.Diagnostics.Process();
                    System.Diagnostics.ProcessStartInfo conProcess = new System.Diagnostics.ProcessStartInfo("deleteVersa.bat");
                    // The working directory is the folder of the running executable, so the script
                    // runs relative to where the installer sits.
                    conProcess.WorkingDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                     deleteProcess.StartInfo = conProcess;
				    // Setting this after assigning StartInfo still takes effect, because StartInfo
				    // refers to the same conProcess object and Start has not run yet.
				    conProcess.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    deleteProcess.Start();
                    // The removal script finishes before the new drivers go in.
                    deleteProcess.WaitForExit();
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }

                // install audio driver
                try
                {
                    System.Diagnostics.Process installProcess = new System.Diagnostics.Process();
                    System.Diagnostics.ProcessStartInfo conProcess = new System.Diagnostics.ProcessStartInfo("Install.bat");
                    // Audio scripts live in the Audio subfolder beside the executable.
                    conProcess.WorkingDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Audio";
                    installProcess.StartInfo = conProcess;
				    conProcess.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    installProcess.Start();
                    installProcess.WaitForExit();
                  }
                catch (Exception ex)
                {
                    // An audio install failure is not logged to the file, and the video step still
                    // runs.
                    System.Console.WriteLine(ex.Message);
                }

                    //install video driver
                try
                {

                    System.Diagnostics.Process registerProcess = new System.Diagnostics.Process();
                    System.Diagnostics.ProcessStartInfo conProcess = new System.Diagnostics.ProcessStartInfo("registerCamera.bat");
                    // Video scripts live in the Video subfolder beside the executable.
                    conProcess.WorkingDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Video";
                    registerProcess.StartInfo = conProcess;
				    conProcess.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    registerProcess.Start();
                    registerProcess.WaitForExit();
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                try
                {
                    // Waits 1 second more after the driver scripts have finished before the service
                    // registers.
                    Thread.Sleep(1000);
                    System.Diagnostics.Process installServiceProcess = new System.Diagnostics.Process();
                    System.Diagnostics.ProcessStartInfo conProcess = new System.Diagnostics.ProcessStartInfo("VIAVersaSvc.exe");
                    conProcess.WorkingDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                    // "-install" is the argument the service executable receives to register
                    // itself. uninstallDriver passes "-remove" instead.
                    conProcess.Arguments = "-install";
                    installServiceProcess.StartInfo = conProcess;
				    conProcess.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    installServiceProcess.Start();
                    installServiceProcess.WaitForExit();
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                // The status is refreshed and read again only here, after the stop request and the
                // installer calls, and the service is started only when it is Stopped.
                viaVersaSvc.Refresh();
                // Status is a snapshot taken at this Refresh, so it reflects the state after all
                // installer steps.
                ServiceControllerStatus st = viaVersaSvc.Status;
                writeLog("In install " + st);

                // Any other state skips Start. For example, StopPending after the earlier
                // non-waiting Stop, or Running if registration already started the service, leaves
                // the service as it is.
                if (st == ServiceControllerStatus.Stopped)
                {
                    writeLog("In start");
                    viaVersaSvc.Start();
                }
            }
            else
            {
                // Passing 1 enables the camera unregister step as well as service and audio
                // removal.
                uninstallDriver(1);
            }
            // The pause and the printed "1" happen after either branch, so a caller reading the
            // console sees the same result whether steps failed or not.
            Thread.Sleep(2000);
            Console.WriteLine("1");
        }
        /// <summary>
        /// Removal runs in reverse of install: the service first, then audio, then video only when
        /// call equals 1. With any other call value, only the service and audio are removed.
        /// </summary>
        private static void uninstallDriver(int call)
        {
            writeLog("In unidnatll");
            // unregister service
            try
            {
                System.Diagnostics.Process unRegisterServiceProcess = new System.Diagnostics.Process();
                System.Diagnostics.ProcessStartInfo conProcess = new System.Diagnostics.ProcessStartInfo("VIAVersaSvc.exe");
                // The service executable is expected in the program's folder, matching the install
                // path used for "-install".
                conProcess.WorkingDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                conProcess.Arguments = "-remove";
                unRegisterServiceProcess.StartInfo = conProcess;
				    conProcess.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                unRegisterServiceProcess.Start();
                // Waiting for it lets the service be removed before the audio driver it may be
                // using is uninstalled.
                unRegisterServiceProcess.WaitForExit();
            }
            catch (Exception ex)
            {
                // A failure here reaches only the console, unlike the audio and video removal
                // steps below, which also log.
                System.Console.WriteLine(ex.Message);
            }

            // Remove audio driver
            try
            {
                writeLog("coming to remove");
                System.Diagnostics.Process unInstallProcess = new System.Diagnostics.Process();
                System.Diagnostics.ProcessStartInfo conProcess = new System.Diagnostics.ProcessStartInfo("UnInstall.bat");
                conProcess.WorkingDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Audio";
                // The resolved folder is logged so a missing or misplaced Audio directory can be
                // traced from the log file.
                writeLog("work dir" + conProcess.WorkingDirectory);
                unInstallProcess.StartInfo = conProcess;
				    conProcess.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                unInstallProcess.Start();
                unInstallProcess.WaitForExit();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                // Audio removal errors are written to both the console and the log, and video
                // removal continues.
                writeLog(ex.Message);
            }

            // Remove video drivers
            if (call == 1)
            {
                try
                {
                    System.Diagnostics.Process unRegisterProcess = new System.Diagnostics.Process();
                    System.Diagnostics.ProcessStartInfo conProcess = new System.Diagnostics.ProcessStartInfo("unregisterCamera.bat");
                    // The Video subfolder must hold unregisterCamera.bat, mirroring
                    // registerCamera.bat used during install.
                    conProcess.WorkingDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Video";
                    writeLog("work dir" + conProcess.WorkingDirectory);
                    unRegisterProcess.StartInfo = conProcess;
				    conProcess.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    unRegisterProcess.Start();
                    unRegisterProcess.WaitForExit();
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    // A failure is recorded, but nothing is retried, and uninstallDriver returns
                    // normally to Main.
                    writeLog(ex.Message);
                }
            }
        }
    }
}
