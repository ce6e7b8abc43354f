/*
 * Stand-in for the phone and for the device layer over Apple's USB library, which this machine
 * lacks. PlugIphone, TrustIphone and UnplugIphone play the phone and its user. Until Init the
 * layer sees no phones and raises no events.
 */
using System;
using System.Collections.Generic;

namespace IphoneMobileCore
{
    public delegate void ConnectEventHandler(object sender, ConnectEventArgs args);

    public class ConnectEventArgs : EventArgs
    {
        public ConnectEventArgs(iPhone iphone)
        {
            Iphone = iphone;
        }

        public iPhone Iphone { get; private set; }
    }

    public class iPhone
    {
        internal iPhone(string deviceId)
        {
            DeviceId = deviceId;
        }

        public string DeviceId { get; private set; }

        public bool IsPaired { get; internal set; }

        /// <summary>
        /// Ends the computer's link to the phone: it leaves the device list.
        /// </summary>
        public bool DeviceDisconnect()
        {
            DeviceManager.getInstance().Remove(this);
            return true;
        }
    }

    public class DeviceManager
    {
        private static readonly DeviceManager sInstance = new DeviceManager();

        private readonly Dictionary<string, iPhone> mKnown = new Dictionary<string, iPhone>();

        private readonly List<iPhone> mPlugged = new List<iPhone>();

        private bool mInitialized;

        public event ConnectEventHandler Connect;

        public event ConnectEventHandler Disconnect;

        public event ConnectEventHandler Paired;

        public static DeviceManager getInstance()
        {
            return sInstance;
        }

        public void Init()
        {
            lock (mPlugged)
            {
                mInitialized = true;
            }
        }

        public List<iPhone> IphoneDeviceList
        {
            get
            {
                lock (mPlugged)
                {
                    return mInitialized ? new List<iPhone>(mPlugged) : new List<iPhone>();
                }
            }
        }

        public bool checkIphoneIsPaired(iPhone iphone)
        {
            lock (mPlugged)
            {
                return mPlugged.Contains(iphone) && iphone.IsPaired;
            }
        }

        /// <summary>
        /// Simulation: the phone with this id is plugged in, trusting this computer or not.
        /// </summary>
        public iPhone PlugIphone(string deviceId, bool trusted)
        {
            iPhone iphone;
            lock (mPlugged)
            {
                if (!mKnown.TryGetValue(deviceId, out iphone))
                {
                    iphone = new iPhone(deviceId);
                    mKnown[deviceId] = iphone;
                }
                iphone.IsPaired = trusted;
                if (mPlugged.Contains(iphone))
                {
                    return iphone;
                }
                mPlugged.Add(iphone);
            }
            Raise(Connect, iphone);
            return iphone;
        }

        /// <summary>
        /// Simulation: the user taps Trust on the plugged phone with this id.
        /// </summary>
        public void TrustIphone(string deviceId)
        {
            iPhone iphone = Find(deviceId);
            if (iphone != null)
            {
                iphone.IsPaired = true;
                Raise(Paired, iphone);
            }
        }

        /// <summary>
        /// Simulation: the phone with this id is unplugged.
        /// </summary>
        public void UnplugIphone(string deviceId)
        {
            iPhone iphone = Find(deviceId);
            if (iphone != null)
            {
                Remove(iphone);
            }
        }

        internal void Remove(iPhone iphone)
        {
            lock (mPlugged)
            {
                if (!mPlugged.Remove(iphone))
                {
                    return;
                }
            }
            Raise(Disconnect, iphone);
        }

        private iPhone Find(string deviceId)
        {
            lock (mPlugged)
            {
                return mPlugged.Find(p => p.DeviceId == deviceId);
            }
        }

        private void Raise(ConnectEventHandler handler, iPhone iphone)
        {
            if (mInitialized && handler != null)
            {
                handler(this, new ConnectEventArgs(iphone));
            }
        }
    }
}
