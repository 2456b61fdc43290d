// Stand-in for the Windows service control manager, which Mono lacks on Linux. Each installed
// service is a file named after the service in the folder that SCM_DIR names, holding its state
// word; a service with no file is not installed.
using System.IO;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController
    {
        private ServiceControllerStatus? status;

        public String MachineName { get; set; }
        public String ServiceName { get; set; }

        private String StateFile
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("SCM_DIR"), ServiceName); }
        }

        // Read once and kept until Refresh, as the framework's class keeps the status it read.
        public ServiceControllerStatus Status
        {
            get
            {
                if (status == null)
                {
                    if (!File.Exists(StateFile))
                    {
                        throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '" + MachineName + "'.");
                    }
                    status = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(StateFile).Trim());
                }
                return status.Value;
            }
        }

        public void Refresh()
        {
            status = null;
        }

        public void Start()
        {
            File.WriteAllText(StateFile, "Running");
        }

        public void Stop()
        {
            File.WriteAllText(StateFile, "Stopped");
        }
    }
}
