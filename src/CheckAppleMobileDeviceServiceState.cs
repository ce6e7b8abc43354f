/*
 * Starts the mobile device service as soon as the state is entered and retries after each failure.
 * On success it marks the pending attempt done, prompts the user to trust the computer and
 * initialises the device, then hands over to InitialState.
 */
using Logger;

namespace IphoneConnection
{
    public class CheckAppleMobileDeviceServiceState : IphoneMobileConnectionState
    {
        private Tools.AsyncTransaction.AsyncTransactionAtom startAppleMobileServiceResult;
        /// <summary>
        /// Retries left, counted down from 3: failures at 3, 2 and 1 each restart the service, and
        /// the failure at 0 doesn't, which gives four attempts in all.
        /// </summary>
        int retriesLeft=3;
        internal override void Enter(IphoneMobileConnection mobileConnector)
        {
            base.Enter(mobileConnector);
            startAppleMobileServiceResult = mobileConnector.beginStartAppleMobileService();
        }

        internal override void NotifyStartAppleMobileServiceSuccessful(IphoneMobileConnection mobileConnector)
        {
            base.NotifyStartAppleMobileServiceSuccessful(mobileConnector);
            // Closes the current attempt before the state is replaced.
            startAppleMobileServiceResult.Succeed();
            mobileConnector.OnNotifyUserPressIphoneTrust();
            mobileConnector.InitIphoneMobileDevice();          
            // InitialState's Enter repeats the trust prompt and then begins searching for the
            // phone.
            mobileConnector.State = new InitialState();
        }

        internal override void NotifyStartAppleMobileServiceFailed(IphoneMobileConnection mobileConnector)
        {
            base.NotifyStartAppleMobileServiceFailed(mobileConnector);
            // The finished attempt is failed before the field is overwritten by the next attempt.
            startAppleMobileServiceResult.Fail();
            if (retriesLeft>0)
            {
                startAppleMobileServiceResult = mobileConnector.beginStartAppleMobileService();
            }
            retriesLeft--;
        }

        internal override void NotifyConnectSuccessful(IphoneMobileConnection mobileConnector, IphoneMobileCore.iPhone iphone)
        {
            base.NotifyConnectSuccessful(mobileConnector, iphone);
            mobileConnector.OnConnectSuccessful(iphone);
            mobileConnector.State = new IdleState();
        }


    }
}
