/*
 * Resting state after a connection succeeds, and its overrides only log.
 */
using Logger;

namespace IphoneConnection
{
    public class IdleState : IphoneMobileConnectionState
    {
        internal override void Enter(IphoneMobileConnection mobileConnector)
        {
            base.Enter(mobileConnector);
        }

        internal override void Stop()
        {
            base.Stop();
        }
    }
}
