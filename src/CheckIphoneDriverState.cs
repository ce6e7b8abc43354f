/*
 * Starts a driver check on entry and routes its outcome. Success goes to the service check. A
 * missing driver prompts the user to install it and stays in this state. A driver that needs
 * updating goes to the download state.
 */
using Logger;

namespace IphoneConnection
{
    /// <summary>
    /// 检查驱动状态类
    /// </summary>
    public class CheckIphoneDriverState : IphoneMobileConnectionState
    {
        /// <summary>
        /// Holds the pending check so that each outcome event can mark it.
        /// </summary>
        private Tools.AsyncTransaction.AsyncTransactionAtom mCheckIphoneDriverResult;
        private Tools.AsyncTransaction.AsyncTransactionAtom startAppleMobileServiceResult;
        internal override void Enter(IphoneMobileConnection mobileConnector)
        {
            base.Enter(mobileConnector);
            mCheckIphoneDriverResult = mobileConnector.beginCheckIphoneDriver();
        }

        internal override void NotifyCheckIphoneDriverSuccessful(IphoneMobileConnection mobileConnector)
        {
            // Closes the pending check before the base replaces the state.
            mCheckIphoneDriverResult.Succeed();
            base.NotifyCheckIphoneDriverSuccessful(mobileConnector);
        }

        internal override void NotifyCheckIphoneDriverFailed(IphoneMobileConnection mobileConnector)
        {
            base.NotifyCheckIphoneDriverFailed(mobileConnector);
            // No transition here, so the flow waits in this state until another event arrives.
            mCheckIphoneDriverResult.Fail();
            mobileConnector.OnNotifyUserInstallIphoneDriver();
        }

        internal override void NotifyNeedUpdateIphoneDriver(IphoneMobileConnection mobileConnector)
        {
            base.NotifyNeedUpdateIphoneDriver(mobileConnector);
            // An update counts as a failed check before the flow moves to downloading.
            mCheckIphoneDriverResult.Fail();
            mobileConnector.State = new DownLoadIphoneDriverState();
        }

        internal override void NotifyConnectSuccessful(IphoneMobileConnection mobileConnector, IphoneMobileCore.iPhone iphone)
        {
            base.NotifyConnectSuccessful(mobileConnector, iphone);
            // A connection that arrives mid-check skips the remaining steps and goes to IdleState.
            mobileConnector.OnConnectSuccessful(iphone);
            mobileConnector.State = new IdleState();
        }


    }
}
