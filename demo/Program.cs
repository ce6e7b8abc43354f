/*
 * The example: plays the caller of IphoneMobileConnection, printing every event it raises, and,
 * through the stand-ins, the computer, the phone and the user, one typed command a line.
 */
using System;
using System.ServiceProcess;
using IphoneComponent;
using IphoneConnection;
using IphoneMobileCore;

namespace Demo
{
    /// <summary>
    /// Drives one connection from typed commands: each line is split into words, and the first word
    /// picks the command.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Must equal the key that the service table seeds as Running, or the service command would
        /// add a separate entry rather than change that one.
        /// </summary>
        private const string SERVICE_NAME = "Apple Mobile Device";

        public static void Main()
        {
            IphoneMobileConnection connection = new IphoneMobileConnection();
            // PreState is guarded against null and printed as the word null, while CurrentState is
            // used without a check.
            connection.StateChanged += (s, e) => Console.WriteLine("StateChanged: {0} -> {1}",
                e.PreState == null ? "null" : e.PreState.GetType().Name, e.CurrentState.GetType().Name);
            connection.IphonConnectSucceed += (s, e) => Console.WriteLine("IphonConnectSucceed: {0} {1}", e.Iphone.DeviceId, e.Message);
            connection.IphoneConnectFailed += (s, e) => Console.WriteLine("IphoneConnectFailed: {0} {1}", e.Iphone.DeviceId, e.Message);
            connection.NotifyUserInstallIphoneDriver += (s, e) => Console.WriteLine("NotifyUserInstallIphoneDriver: {0} {1}", e.InstallIphoneDriverMode, e.Message);
            connection.NotifyUserPressIphoneTrust += (s, e) => Console.WriteLine("NotifyUserPressIphoneTrust: {0}", e.Message);
            Console.WriteLine("commands: start, stop, plug ID [trusted], trust ID, unplug ID, yes, no,");
            Console.WriteLine("  service running|stopped|missing, components UNINSTALL|FILE_NOT_EXIST|INST_FILE_INVALID|MIS_DRIVER_EXIST,");
            // RequiredVersion is printed because any installed version below it counts as OLD, for
            // example 1.0 against 2.0.
            Console.WriteLine("  version X|none (" + DetectIphoneComponent.RequiredVersion + " is current), installer downloaded|missing");

            string line;
            // ReadLine returns null when input ends, which leaves the loop just as stop does.
            while ((line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries keeps repeated spaces from making empty words, so a blank
                // line gives zero words and is skipped.
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                // stop is handled here and not in Run, so the loop ends and Stop below runs once;
                // any words after stop are ignored.
                if (words[0] == "stop")
                {
                    break;
                }
                if (!Run(connection, words))
                {
                    Console.WriteLine("unknown command or missing argument: " + line);
                }
            }
            connection.Stop();
            Console.WriteLine("stopped");
        }

        /// <summary>
        /// Works in two passes: start, yes and no need no argument and ignore any extra words, and
        /// every other command returns false without one. For example, "plug A trusted" calls
        /// PlugIphone("A", true), while "plug A" plugs it untrusted.
        /// </summary>
        private static bool Run(IphoneMobileConnection connection, string[] words)
        {
            string argument = words.Length > 1 ? words[1] : null;
            switch (words[0])
            {
                case "start":
                    connection.Start();
                    return true;
                case "yes":
                case "no":
                    IphoneDriverManager.GetInstance().UserAnswers(words[0] == "yes");
                    return true;
            }
            if (argument == null)
            {
                return false;
            }
            DetectIphoneComponent component = DetectIphoneComponent.GetInstance();
            DetectIphoneComponent.INSTALL_PLUGS state;
            switch (words[0])
            {
                case "plug":
                    DeviceManager.getInstance().PlugIphone(argument, words.Length > 2 && words[2] == "trusted");
                    return true;
                case "trust":
                    DeviceManager.getInstance().TrustIphone(argument);
                    return true;
                case "unplug":
                    DeviceManager.getInstance().UnplugIphone(argument);
                    return true;
                case "service":
                    ServiceControllerStatus status;
                    // Removing the entry makes Status and Start on that service throw
                    // InvalidOperationException, as for an unknown service.
                    if (argument == "missing")
                    {
                        ServiceController.Services.TryRemove(SERVICE_NAME, out status);
                        return true;
                    }
                    // ignoreCase lets running or stopped match Running or Stopped, and TryParse
                    // also accepts a number, so "service 1" sets Running.
                    if (!Enum.TryParse(argument, true, out status))
                    {
                        return false;
                    }
                    ServiceController.Services[SERVICE_NAME] = status;
                    return true;
                case "components":
                    // This parse is case-sensitive, so state names must be typed in capitals as
                    // the help shows.
                    if (!Enum.TryParse(argument, out state))
                    {
                        return false;
                    }
                    component.ComponentState = state;
                    return true;
                case "version":
                    // none stores null, which the version check reports as UNINSTALL, and text
                    // that Version cannot parse gives VERSIONERROR.
                    component.InstalledVersion = argument == "none" ? null : argument;
                    return true;
                case "installer":
                    // Any word other than downloaded counts as missing.
                    IphoneDriverManager.GetInstance().InstallerFilesDownloaded = argument == "downloaded";
                    return true;
            }
            // Reached by an unknown command that has an argument.
            return false;
        }
    }
}
