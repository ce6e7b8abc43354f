/*
 * Stand-in for the Windows service manager, which this machine lacks: a table of the simulated
 * computer's services and their status. A name not in the table throws InvalidOperationException,
 * as an unknown service does.
 */
using System;
using System.Collections.Concurrent;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped,
        Running
    }

    public class ServiceController : IDisposable
    {
        /// <summary>
        /// Simulation: the computer's services by name.
        /// </summary>
        public static readonly ConcurrentDictionary<string, ServiceControllerStatus> Services =
            new ConcurrentDictionary<string, ServiceControllerStatus>();

        private readonly string mName;

        static ServiceController()
        {
            Services["Apple Mobile Device"] = ServiceControllerStatus.Running;
        }

        public ServiceController(string name)
        {
            mName = name;
        }

        public ServiceControllerStatus Status
        {
            get
            {
                ServiceControllerStatus status;
                if (!Services.TryGetValue(mName, out status))
                {
                    throw new InvalidOperationException("Service " + mName + " was not found on this computer.");
                }
                return status;
            }
        }

        public void Start()
        {
            if (!Services.ContainsKey(mName))
            {
                throw new InvalidOperationException("Cannot open " + mName + " service on this computer.");
            }
            Services[mName] = ServiceControllerStatus.Running;
        }

        /// <summary>
        /// Waits until the service has the status, or throws once the timeout has passed.
        /// </summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= end)
                {
                    throw new TimeoutException("Service " + mName + " did not reach " + desiredStatus + ".");
                }
                System.Threading.Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
        }
    }
}
