/*
 * Stand-in for Apple's iPhone components on the computer and for the installer that downloads and
 * installs them, which this machine lacks. ComponentState, InstalledVersion and
 * InstallerFilesDownloaded set the simulated computer; UserAnswers plays the user's answer to the
 * installer's own question.
 */
using System;

namespace IphoneComponent
{
    public class DetectIphoneComponent
    {
        public enum INSTALL_PLUGS
        {
            UNINSTALL,
            FILE_NOT_EXIST,
            INST_FILE_INVALID,
            MIS_DRIVER_EXIST
        }

        public enum IPHONE_SUPPORT_VERSION
        {
            NEW,
            OLD,
            UNINSTALL,
            VERSIONERROR
        }

        /// <summary>
        /// The components' version that the connection needs; the installer puts this one in.
        /// </summary>
        public const string RequiredVersion = "2.0";

        private static readonly DetectIphoneComponent sInstance = new DetectIphoneComponent();

        public static DetectIphoneComponent GetInstance()
        {
            return sInstance;
        }

        /// <summary>
        /// Simulation: what is wrong with the installed components (UNINSTALL: nothing to install).
        /// </summary>
        public volatile INSTALL_PLUGS ComponentState = INSTALL_PLUGS.UNINSTALL;

        /// <summary>
        /// Simulation: the installed version as the computer records it; null when none is
        /// installed.
        /// </summary>
        public volatile string InstalledVersion = RequiredVersion;

        public INSTALL_PLUGS CheckIphoneComponentSupport()
        {
            return ComponentState;
        }

        public IPHONE_SUPPORT_VERSION CheckIphoneComponentVersion()
        {
            string installed = InstalledVersion;
            Version version;
            if (installed == null)
            {
                return IPHONE_SUPPORT_VERSION.UNINSTALL;
            }
            if (!Version.TryParse(installed, out version))
            {
                return IPHONE_SUPPORT_VERSION.VERSIONERROR;
            }
            return version < Version.Parse(RequiredVersion) ? IPHONE_SUPPORT_VERSION.OLD : IPHONE_SUPPORT_VERSION.NEW;
        }
    }

    public enum InstallingIphoneDriverResult
    {
        InstallingIphoneDriverSuccess
    }

    public class InstallingIphoneDriverArgs : EventArgs
    {
        public InstallingIphoneDriverArgs(InstallingIphoneDriverResult result)
        {
            InstallingPhoneDriverResult = result;
        }

        public InstallingIphoneDriverResult InstallingPhoneDriverResult { get; private set; }
    }

    public enum UserConfirmInstallIphoneDriverResult
    {
        UserConfirmYes,
        UserConfirmNo
    }

    public class UserConfirmInstallIphoneDriverArgs : EventArgs
    {
        public UserConfirmInstallIphoneDriverArgs(UserConfirmInstallIphoneDriverResult result)
        {
            UserConfirmInstallIphoneDriverResult = result;
        }

        public UserConfirmInstallIphoneDriverResult UserConfirmInstallIphoneDriverResult { get; private set; }
    }

    public class IphoneDriverManager
    {
        private static readonly IphoneDriverManager sInstance = new IphoneDriverManager();

        private volatile bool mStopped;

        public event EventHandler<InstallingIphoneDriverArgs> EndInstallingIphoneDriver;

        public event EventHandler<UserConfirmInstallIphoneDriverArgs> UserConfirmInstallIphoneDriver;

        /// <summary>
        /// Simulation: whether the installer's files are already downloaded.
        /// </summary>
        public volatile bool InstallerFilesDownloaded;

        public static IphoneDriverManager GetInstance()
        {
            return sInstance;
        }

        public bool CheckIphoneDriverFilesIsExists()
        {
            return InstallerFilesDownloaded;
        }

        /// <summary>
        /// Downloads the installer's files.
        /// </summary>
        public void Start()
        {
            InstallerFilesDownloaded = true;
        }

        /// <summary>
        /// Closes the installer: the install under way raises no further events.
        /// </summary>
        public void Stop()
        {
            mStopped = true;
        }

        /// <summary>
        /// Simulation: the user answers the installer's question. Yes installs the required
        /// components.
        /// </summary>
        public void UserAnswers(bool yes)
        {
            mStopped = false;
            EventHandler<UserConfirmInstallIphoneDriverArgs> confirm = UserConfirmInstallIphoneDriver;
            if (confirm != null)
            {
                confirm(this, new UserConfirmInstallIphoneDriverArgs(yes ? UserConfirmInstallIphoneDriverResult.UserConfirmYes : UserConfirmInstallIphoneDriverResult.UserConfirmNo));
            }
            if (!yes)
            {
                return;
            }
            DetectIphoneComponent.GetInstance().ComponentState = DetectIphoneComponent.INSTALL_PLUGS.UNINSTALL;
            DetectIphoneComponent.GetInstance().InstalledVersion = DetectIphoneComponent.RequiredVersion;
            EventHandler<InstallingIphoneDriverArgs> end = EndInstallingIphoneDriver;
            if (!mStopped && end != null)
            {
                end(this, new InstallingIphoneDriverArgs(InstallingIphoneDriverResult.InstallingIphoneDriverSuccess));
            }
        }
    }
}
