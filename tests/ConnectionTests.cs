/*
 * What the connection does, each through IphoneMobileConnection as a caller uses it, with the
 * stand-ins playing the computer, the phone and the user.
 */
using System;
using System.IO;
using System.ServiceProcess;
using IphoneComponent;
using IphoneMobileCore;
using Xunit;

namespace IphoneConnection.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void TrustedPhonePluggedInIsConnected()
        {
            using (Run run = new Run())
            {
                // The phone is plugged in before Start, and PlugIphone returns the one instance
                // the device layer keeps for that id.
                iPhone phone = DeviceManager.getInstance().PlugIphone("A", true);
                run.Connection.Start();

                Assert.True(run.WaitFor("IdleState"));
                // Pins the exact order of state changes and notices, including two trust prompts
                // even though the phone is already trusted.
                Assert.Equal(new[] { "CheckIphoneDriverState", "CheckAppleMobileDeviceServiceState", "Trust", "Trust",
                    "InitialState", "Succeed A", "IdleState" }, run.Events);
                Assert.Same(phone, run.Connection.iPhone);
            }
        }

        [Fact]
        public void UntrustedPhoneWaitsForTrust()
        {
            using (Run run = new Run())
            {
                DeviceManager.getInstance().PlugIphone("A", false);
                run.Connection.Start();

                // Once InitialState is seen, no success may come within 1.5 seconds while the
                // phone is untrusted. TrustIphone raises Paired, and exactly one success must
                // follow.
                Assert.True(run.WaitFor("InitialState"));
                Assert.False(run.WaitFor("Succeed A", 1, 1500));
                DeviceManager.getInstance().TrustIphone("A");
                Assert.True(run.WaitFor("IdleState"));
                Assert.Equal(1, run.Count("Succeed A"));
            }
        }

        [Fact]
        public void NoPhoneGoesRoundAgainUntilOneIsPlugged()
        {
            using (Run run = new Run())
            {
                run.Connection.Start();

                // With no phone plugged, the connection must go through the driver check and
                // InitialState a second time.
                Assert.True(run.WaitFor("CheckIphoneDriverState", 2));
                Assert.True(run.WaitFor("InitialState", 2));
                DeviceManager.getInstance().PlugIphone("A", true);
                Assert.True(run.WaitFor("IdleState"));
                Assert.Equal("A", run.Connection.iPhone.DeviceId);
            }
        }

        [Fact]
        public void StoppedServiceIsStartedAndMissingOneIsTriedFourTimes()
        {
            using (Run run = new Run())
            {
                // A stopped service must end up Running in the table before the trusted phone
                // connects.
                ServiceController.Services["Apple Mobile Device"] = ServiceControllerStatus.Stopped;
                DeviceManager.getInstance().PlugIphone("A", true);
                run.Connection.Start();

                Assert.True(run.WaitFor("IdleState"));
                Assert.Equal(ServiceControllerStatus.Running, ServiceController.Services["Apple Mobile Device"]);
            }

            // Standard error is captured to count the Logger's lines. Logger writes "name -
            // message", so splitting on that text and subtracting one counts the entries: four
            // entries give five pieces, so 4. Synchronized is used because logging comes from
            // other threads.
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(TextWriter.Synchronized(log));
            Func<int> attempts = () => log.ToString().Split("- end StartAppleMobileService").Length - 1;
            try
            {
                using (Run run = new Run())
                {
                    ServiceControllerStatus removed;
                    ServiceController.Services.TryRemove("Apple Mobile Device", out removed);
                    run.Connection.Start();

                    // With the service missing, at least four start attempts must appear within 15
                    // seconds, then no fifth within a second, and the state must stay at the
                    // service check.
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => attempts() >= 4, 15000));
                    Assert.False(System.Threading.SpinWait.SpinUntil(() => attempts() > 4, 1000));
                    Assert.IsType<CheckAppleMobileDeviceServiceState>(run.Connection.State);
                    // Even with the service still missing, plugging B must lead to success and
                    // IdleState.
                    DeviceManager.getInstance().PlugIphone("B", true);
                    Assert.True(run.WaitFor("Succeed B"));
                    Assert.IsType<IdleState>(run.Connection.State);
                }
            }
            finally
            {
                // Restored in finally, so later tests log to the console even when an assert
                // throws.
                Console.SetError(error);
            }
        }

        [Fact]
        public void BrokenComponentsAskToDownloadAndInstall()
        {
            // UNINSTALL is left out because it means nothing needs installing, and each of the
            // three faults must ask for DOWNLOAD_INSTALL.
            foreach (DetectIphoneComponent.INSTALL_PLUGS broken in new[] { DetectIphoneComponent.INSTALL_PLUGS.FILE_NOT_EXIST,
                DetectIphoneComponent.INSTALL_PLUGS.INST_FILE_INVALID, DetectIphoneComponent.INSTALL_PLUGS.MIS_DRIVER_EXIST })
            {
                using (Run run = new Run())
                {
                    DetectIphoneComponent.GetInstance().ComponentState = broken;
                    DeviceManager.getInstance().PlugIphone("A", true);
                    run.Connection.Start();

                    Assert.True(run.WaitFor("Install DOWNLOAD_INSTALL"));
                    Assert.IsType<CheckIphoneDriverState>(run.Connection.State);
                    // Yes puts the components back to good and reports the install's end, after
                    // which the round must reach IdleState with exactly one success.
                    IphoneDriverManager.GetInstance().UserAnswers(true);
                    Assert.True(run.WaitFor("IdleState"));
                    Assert.Equal(1, run.Count("Succeed A"));
                }
            }
        }

        [Fact]
        public void OutdatedComponentsAreDownloadedThenUpdateIsAsked()
        {
            // "1.0" reads as OLD, null as UNINSTALL and "unreadable" as VERSIONERROR. Run leaves
            // the installer files missing, and each case must download them, then ask for INSTALL.
            foreach (string version in new[] { "1.0", null, "unreadable" })
            {
                using (Run run = new Run())
                {
                    DetectIphoneComponent.GetInstance().InstalledVersion = version;
                    DeviceManager.getInstance().PlugIphone("A", true);
                    run.Connection.Start();

                    Assert.True(run.WaitFor("Install INSTALL"));
                    Assert.Contains("InitialState", run.Events);
                    Assert.True(IphoneDriverManager.GetInstance().CheckIphoneDriverFilesIsExists());
                    Assert.IsType<DownLoadIphoneDriverState>(run.Connection.State);
                }
            }

            // Here the version goes stale after InitialState while the files are present. The
            // untrusted phone must fail once and leave no phone held, and a yes must bring a
            // second InitialState.
            using (Run run = new Run())
            {
                run.Connection.Start();
                Assert.True(run.WaitFor("InitialState"));
                DetectIphoneComponent.GetInstance().InstalledVersion = "1.0";
                IphoneDriverManager.GetInstance().InstallerFilesDownloaded = true;
                DeviceManager.getInstance().PlugIphone("A", false);

                Assert.True(run.WaitFor("Install INSTALL"));
                Assert.Equal(1, run.Count("Failed A"));
                Assert.Null(run.Connection.iPhone);
                IphoneDriverManager.GetInstance().UserAnswers(true);
                Assert.True(run.WaitFor("InitialState", 2));
                DeviceManager.getInstance().PlugIphone("A", true);
                Assert.True(run.WaitFor("IdleState"));
            }
        }

        [Fact]
        public void NoToTheInstallQuestionChangesNothing()
        {
            using (Run run = new Run())
            {
                DetectIphoneComponent.GetInstance().ComponentState = DetectIphoneComponent.INSTALL_PLUGS.FILE_NOT_EXIST;
                run.Connection.Start();
                Assert.True(run.WaitFor("Install DOWNLOAD_INSTALL"));
                // The event count is kept so the test can show that answering no adds no event and
                // leaves the state as it was.
                int seen = run.Events.Length;

                IphoneDriverManager.GetInstance().UserAnswers(false);
                Assert.Equal(seen, run.Events.Length);
                Assert.IsType<CheckIphoneDriverState>(run.Connection.State);
            }

            // With the files already downloaded and version 1.0, the mode is INSTALL, and after no
            // the state must stay DownLoadIphoneDriverState.
            using (Run run = new Run())
            {
                DetectIphoneComponent.GetInstance().InstalledVersion = "1.0";
                IphoneDriverManager.GetInstance().InstallerFilesDownloaded = true;
                run.Connection.Start();
                Assert.True(run.WaitFor("Install INSTALL"));
                int seen = run.Events.Length;

                IphoneDriverManager.GetInstance().UserAnswers(false);
                Assert.Equal(seen, run.Events.Length);
                Assert.IsType<DownLoadIphoneDriverState>(run.Connection.State);
            }
        }

        [Fact]
        public void UnpluggingTheConnectedPhoneFailsIt()
        {
            using (Run run = new Run())
            {
                DeviceManager.getInstance().PlugIphone("A", true);
                run.Connection.Start();
                Assert.True(run.WaitFor("IdleState"));

                // Plugging and unplugging a second phone must change nothing, and only unplugging
                // the connected phone adds Failed A. The expression ^3.. takes the last three
                // events.
                DeviceManager.getInstance().PlugIphone("B", true);
                DeviceManager.getInstance().UnplugIphone("B");
                DeviceManager.getInstance().UnplugIphone("A");
                Assert.Equal(new[] { "Succeed A", "IdleState", "Failed A" }, run.Events[^3..]);
                Assert.Null(run.Connection.iPhone);
            }
        }

        [Fact]
        public void StopDeletesTheTrustFileAndIgnoresLaterEvents()
        {
            // The trust file is created empty so that Stop's deletion of it can be seen.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Apple\\Lockdown\\SystemConfiguration.plist");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "");
            using (Run run = new Run())
            {
                iPhone phone = DeviceManager.getInstance().PlugIphone("A", true);
                run.Connection.Start();
                Assert.True(run.WaitFor("IdleState"));
                int seen = run.Events.Length;

                run.Connection.Stop();
                Assert.False(File.Exists(path));
                // After Stop, an unplug and an install answer must add no events, and the phone
                // must stay held.
                DeviceManager.getInstance().UnplugIphone("A");
                IphoneDriverManager.GetInstance().UserAnswers(true);
                Assert.Equal(seen, run.Events.Length);
                Assert.Same(phone, run.Connection.iPhone);
            }
        }
    }
}
