/*
 * One connection as a caller uses it, on a simulated computer put back to its defaults: it records
 * the events raised, and Dispose stops it and unplugs the test phones.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using IphoneComponent;
using IphoneConnection;
using IphoneMobileCore;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IphoneConnection.Tests
{
    /// <summary>
    /// Each test holds one Run in a using block, so Dispose runs even when an assert fails.
    /// </summary>
    internal sealed class Run : IDisposable
    {
        /// <summary>
        /// A new connection is made for each Run, so handlers from earlier tests never fire here.
        /// </summary>
        public readonly IphoneMobileConnection Connection = new IphoneMobileConnection();

        private readonly List<string> mEvents = new List<string>();

        public Run()
        {
            ServiceController.Services["Apple Mobile Device"] = ServiceControllerStatus.Running;
            DetectIphoneComponent.GetInstance().ComponentState = DetectIphoneComponent.INSTALL_PLUGS.UNINSTALL;
            DetectIphoneComponent.GetInstance().InstalledVersion = DetectIphoneComponent.RequiredVersion;
            IphoneDriverManager.GetInstance().InstallerFilesDownloaded = false;
            // Each event is recorded as a short name, such as the state's type name or "Succeed
            // A", for the tests to compare.
            Connection.StateChanged += (s, e) => Add(e.CurrentState.GetType().Name);
            Connection.IphonConnectSucceed += (s, e) => Add("Succeed " + e.Iphone.DeviceId);
            Connection.IphoneConnectFailed += (s, e) => Add("Failed " + e.Iphone.DeviceId);
            Connection.NotifyUserInstallIphoneDriver += (s, e) => Add("Install " + e.InstallIphoneDriverMode);
            Connection.NotifyUserPressIphoneTrust += (s, e) => Add("Trust");
        }

        public string[] Events
        {
            // A copy is returned under the lock because handlers add events from other threads.
            get { lock (mEvents) return mEvents.ToArray(); }
        }

        public int Count(string name)
        {
            return Array.FindAll(Events, e => e == name).Length;
        }

        /// <summary>
        /// Polls until the name has appeared count times and returns false on timeout rather than
        /// throwing, so WaitFor("InitialState", 2) waits for the second InitialState.
        /// </summary>
        public bool WaitFor(string name, int count = 1, int milliseconds = 15000)
        {
            return SpinWait.SpinUntil(() => Count(name) >= count, milliseconds);
        }

        public void Dispose()
        {
            // Stop comes first so that the unplugs raise no recorded events, and the next test
            // starts with phones A and B unplugged.
            Connection.Stop();
            DeviceManager.getInstance().UnplugIphone("A");
            DeviceManager.getInstance().UnplugIphone("B");
        }

        private void Add(string name)
        {
            lock (mEvents) mEvents.Add(name);
        }
    }
}
