/*
 * Prompts the user to trust the computer and begins the phone search. If the phone is found,
 * success is reported and the flow goes to IdleState. If not, the flow goes back to the driver
 * check.
 */
using Logger;

namespace IphoneConnection
{
    public class InitialState : IphoneMobileConnectionState
    {
        internal override void Enter(IphoneMobileConnection mobileConnector)
        {
            base.Enter(mobileConnector);
            mobileConnector.OnNotifyUserPressIphoneTrust();
            mobileConnector.beginFindIphone();
        }

        internal override void NotifyFindIphoneSuccessful(IphoneMobileConnection mobileConnector, IphoneMobileCore.iPhone iPhone)
        {
            base.NotifyFindIphoneSuccessful(mobileConnector, iPhone);
            mobileConnector.OnConnectSuccessful(iPhone);
            mobileConnector.State = new IdleState();
        }

        internal override void NotifyFindIphoneFailed(IphoneMobileConnection mobileConnector)
        {
            base.NotifyFindIphoneFailed(mobileConnector);
            // From the driver check, the flow returns here through the service check once the
            // service starts.
            mobileConnector.State = new CheckIphoneDriverState();
        }

        internal override void NotifyConnectSuccessful(IphoneMobileConnection mobileConnector, IphoneMobileCore.iPhone iphone)
        {
            base.NotifyConnectSuccessful(mobileConnector, iphone);
            mobileConnector.OnConnectSuccessful(iphone);
            mobileConnector.State = new IdleState();
        }
    }
}
