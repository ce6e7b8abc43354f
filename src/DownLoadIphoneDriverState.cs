/*
 * Handles the driver update as soon as the state is entered.
 */
using Logger;

namespace IphoneConnection
{
    public class DownLoadIphoneDriverState : IphoneMobileConnectionState
    {
        internal override void Enter(IphoneMobileConnection mobileConnector)
        {
            base.Enter(mobileConnector);
            // If the driver files are already present, the device is disconnected and the user is
            // asked to update. Otherwise the download starts and the flow moves on to the service
            // check without waiting for it.
            if (mobileConnector.checkIphoneDriverFilesIsExists())
            {
                mobileConnector.DeviceDisconnect();
                mobileConnector.OnNotifyUserUpdateIphoneDriver();
            }
            else
            {
                mobileConnector.beginDownLoadIphoneDriver();
                mobileConnector.State = new CheckAppleMobileDeviceServiceState();
            }
        }
    }
}
