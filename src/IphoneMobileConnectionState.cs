/*
 * Base state for the USB connection state machine: the connector passes each event to its current
 * State object, and a state changes the flow by assigning a new State on the connector. Every
 * default handler logs the event, and some do more. NotifyConnectFailed forwards the failure to
 * the connector. NotifyCheckIphoneDriverSuccessful moves to the service check. Subclasses override
 * only the events they react to, so any other event in that state is just logged.
 */
using Logger;

namespace IphoneConnection
{
    public abstract class IphoneMobileConnectionState
    {
        #region 方法集

        /// <summary>
        /// GetType().Name puts the concrete subclass in the log, so each entry shows which state
        /// started.
        /// </summary>
        internal virtual void Enter(IphoneMobileConnection mobileConnector)
        {
            Logger.Logger.GetLogger("IphoneMobileConnectionState").Info(GetType().Name + " 状态开始");
        }

        internal virtual void Leave(IphoneMobileConnection mobileConnector)
        {
            Logger.Logger.GetLogger("IphoneMobileConnectionState").Info(GetType().Name + " 状态结束");
        }
        /// <summary>
        /// Only logs here, so states that must report success to the connector override this.
        /// </summary>
        internal virtual void NotifyConnectSuccessful(IphoneMobileConnection mobileConnector, IphoneMobileCore.iPhone iphone)
        {
            // iphone must be non-null, because its DeviceId is read.
            Logger.Logger.GetLogger("IphoneMobileConnectionState").Info("iPhone:" + iphone.DeviceId +" 已连接");
        }

        internal virtual void NotifyConnectFailed(IphoneMobileConnection mobileConnector, IphoneMobileCore.iPhone iphone)
        {
            Logger.Logger.GetLogger("IphoneMobileConnectionState").Info("iPhone:" + iphone.DeviceId + " 已断开连接");
            // No state shown overrides this, so the connector hears about a failure whatever the
            // current state is.
            mobileConnector.OnConnectFailed(iphone);
        }
        internal virtual void NotifyCheckIphoneDriverSuccessful(IphoneMobileConnection mobileConnector)
        {
            Logger.Logger.GetLogger("IphoneMobileConnectionState").Info("NotifyCheckIphoneDriverSuccessful");
            // This transition lives in the base, so any state that doesn't override it goes to the
            // service check when the driver check succeeds.
            mobileConnector.State = new CheckAppleMobileDeviceServiceState();
        }

        internal virtual void NotifyCheckIphoneDriverFailed(IphoneMobileConnection iphoneMobileConnection)
        {
            Logger.Logger.GetLogger("IphoneMobileConnectionState").Info("NotifyCheckIphoneDriverFailed");
        }


        internal virtual void NotifyNeedUpdateIphoneDriver(IphoneMobileConnection iphoneMobileConnection)
        {
            Logger.Logger.GetLogger("IphoneMobileConnectionState").Info("NotifyNeedUpdateIphoneDriver");
        }

        internal virtual void NotifyStartAppleMobileServiceSuccessful(IphoneMobileConnection mobileConnector)
        {
            Logger.Logger.GetLogger("IphoneMobileConnectionState").Info("NotifyStartAppleMobileServiceSuccessful");
        }

        internal virtual void NotifyStartAppleMobileServiceFailed(IphoneMobileConnection mobileConnector)
        {
            Logger.Logger.GetLogger("IphoneMobileConnectionState").Info("NotifyStartAppleMobileServiceFailed");
        }

        internal virtual void NotifyFindIphoneFailed(IphoneMobileConnection iphoneMobileConnection)
        {
            Logger.Logger.GetLogger("IphoneMobileConnectionState").Info("NotifyFindIphoneFailed");
        }

        internal virtual void NotifyFindIphoneSuccessful(IphoneMobileConnection iphoneMobileConnection, IphoneMobileCore.iPhone iPhone)
        {
            Logger.Logger.GetLogger("IphoneMobileConnectionState").Info("NotifyFindIphoneSuccessful");
        }

        /// <summary>
        /// Stop gets no connector, so it can only act on the state itself.
        /// </summary>
        internal virtual void Stop()
        {
            Logger.Logger.GetLogger("IphoneMobileConnectionState").Info("Stop");
        }

        #endregion
    }
}
