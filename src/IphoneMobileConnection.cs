/*
 * Runs the link to an iPhone as a state machine: the current IphoneMobileConnectionState object
 * receives every outcome, and the internal On* methods raise the public events. Start subscribes
 * to device and component-manager events, then enters CheckIphoneDriverState. The begin* methods
 * do the work inside AsyncTransactionAtom bodies: checking components, starting the Apple service,
 * downloading components and finding a phone. They report each result through the private Notify*
 * methods to the current state. mLock guards the state and mIphone on those paths, and Stop stops
 * the state, deletes the trust file and removes the subscriptions.
 */
using IphoneComponent;
using IphoneMobileCore;
using Logger;
using System;
using Tools.AsyncTransaction;
using Tools;
using System.IO;

namespace IphoneConnection
{
    /// <summary>
    /// iPhone和demo之间的连接管理
    /// </summary>
    public class IphoneMobileConnection
    {
        private const int ASYNC_TIMEOUT = 5000;

        /// <summary>
        /// 苹果手机的名称
        /// </summary>
        private const string IPHONE_MODELNAME = "iPhone";


        /// <summary>
        /// 当前状态
        /// </summary>
        private IphoneMobileConnectionState mState;

        /// <summary>
        /// 苹果手机
        /// </summary>
        private iPhone mIphone;

        /// <summary>
        /// 当前连接的苹果手机
        /// </summary>
        public iPhone iPhone { get { return mIphone; } }

        #region Events
        /// <summary>
        /// 管理器的状态发送改变
        /// </summary>
        public event EventHandler<IphoneMobileConnecttionStateArgs> StateChanged;

        /// <summary>
        /// iphone手机连接成功
        /// </summary>
        public event EventHandler<IphoneConnectingDoneArgs> IphonConnectSucceed;

        /// <summary>
        /// iphone手机连接失败
        /// </summary>
        public event EventHandler<IphoneConnectingDoneArgs> IphoneConnectFailed;

        /// <summary>
        /// 要求用户安装或更新iphone组件
        /// </summary>
        public event EventHandler<NotifyUserInstallIphoneDriver> NotifyUserInstallIphoneDriver;

        /// <summary>
        /// 要求用户点击“信任”按钮
        /// </summary>
        public event EventHandler<IphoneConnecttionArgs> NotifyUserPressIphoneTrust;
        #endregion

        /// <summary>
        /// Set by Start and cleared by Stop. While it is null, checkIphoneDriverFilesIsExists
        /// returns false.
        /// </summary>
        private IphoneDriverManager mIphoneComponentManager = null;


        /// <summary>
        /// 内建的同步器
        /// </summary>
        private object mLock = new Object();

        /// <summary>
        /// 构造函数
        /// </summary>
        public IphoneMobileConnection()
        {

        }

        /// <summary>
        /// 管理器的内部状态
        /// 当状态改变的时候并进入新的状态的时候，会触发事件StateChanged
        /// </summary>
        public IphoneMobileConnectionState State
        {
            get { return mState; }
            // C# lock is reentrant on one thread, so if a state's Enter sets State again, that
            // nested change runs fully inside this one before the outer OnStateChanged fires.
            internal set
            {
                //用内建的同步器保证：
                //同时只能有一个 Thread 执行
                lock (mLock)
                {
                    // On the first change mState is still null, which the log covers. A null value
                    // throws here, at value.GetType(), before anything has changed.
                    Logger.Logger.GetLogger(this).Info(string.Format
                      ("begin setState: {0}, {1}", mState == null ? "null" : mState.GetType().Name,
                      value.GetType().Name));

                    IphoneMobileConnectionState preState = mState;

                    //如果引用不是null, 就告诉它，
                    //我们就要离开了，你做点离开前的清理工作
                    if (preState != null)
                    {
                        // The order is Leave on the old state, then the swap, then Enter on the
                        // new one, then the event. StateChanged handlers therefore see a state
                        // that has already entered.
                        preState.Leave(this);
                    }

                    mState = value;

                    mState.Enter(this);
                    OnStateChanged(preState, mState);

                    Logger.Logger.GetLogger(this).Info(string.Format
                        ("end setState: {0}, {1}", preState == null ? "null" : preState.GetType().Name,
                        mState.GetType().Name));
                }
            }
        }

        /// <summary>
        /// A second Start without Stop subscribes every handler again, so each device or installer
        /// event would then be handled twice.
        /// </summary>
        public void Start()
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin Start thread id = "
                                             + System.Threading.Thread.CurrentThread.ManagedThreadId);

                //注册连接事件
                DeviceManager.getInstance().Connect += new ConnectEventHandler(DeviceAddEvent);

                //注册断开连接事件
                DeviceManager.getInstance().Disconnect += new ConnectEventHandler(DeviceRemoveEvent);

                //注册配对事件
                DeviceManager.getInstance().Paired += IphoneMobileConnection_Paired;

                //iphone组件管理器
                mIphoneComponentManager = IphoneDriverManager.GetInstance();

                //结束安装苹果组件
                mIphoneComponentManager.EndInstallingIphoneDriver += onEndInstallingIphoneDriver;

                //用户确认接收苹果组件的安装或更新
                mIphoneComponentManager.UserConfirmInstallIphoneDriver += onUserConfirmInstallIphoneDriver;

                // Comes last so all handlers are in place before the first state's Enter runs.
                State = new CheckIphoneDriverState();

                Logger.Logger.GetLogger(this).Info("end Start");
            }
        }


        /// <summary>
        /// 关掉iPhone的连接
        /// </summary>
        public void Stop()
        {
            Logger.Logger.GetLogger(this).Info("begin Stop thread id = " + System.Threading.Thread.CurrentThread.ManagedThreadId);
            lock (mLock)
            {
                try
                {
                    // Any exception in this block, including one from the state's Stop, is dropped
                    // by the empty catch and skips every step after it.
                    State.Stop();

                    deleteAppleLockdownFile();

                    // Removing with a new delegate works because delegates compare equal when they
                    // have the same target and method.
                    DeviceManager.getInstance().Connect -= new ConnectEventHandler(DeviceAddEvent);
                    DeviceManager.getInstance().Disconnect -= new ConnectEventHandler(DeviceRemoveEvent);
                    DeviceManager.getInstance().Paired -= IphoneMobileConnection_Paired;
                    if (mIphoneComponentManager != null)
                    {
                        mIphoneComponentManager.EndInstallingIphoneDriver -= onEndInstallingIphoneDriver;
                        mIphoneComponentManager.UserConfirmInstallIphoneDriver -= onUserConfirmInstallIphoneDriver;
                        mIphoneComponentManager = null;
                    }

                }
                catch
                {
                }
            }

            Logger.Logger.GetLogger(this).Info("end Stop");
        }


        #region iphone事件处理函数
        /// <summary>
        /// 连接事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void DeviceAddEvent(Object sender, ConnectEventArgs args)
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin IPhone DeviceAddEvent");
                // Only one phone is followed. A device added while mIphone is set is ignored. A
                // paired phone goes straight to the state, and an unpaired one is stored until the
                // Paired event arrives.
                if (mIphone == null)
                {
                    if (args.Iphone.IsPaired == true)
                    {
                        mState.NotifyConnectSuccessful(this, args.Iphone);
                    }
                    else
                    {
                        mIphone = args.Iphone;
                    }
                }

                Logger.Logger.GetLogger(this).Info("end IPhone DeviceAddEvent");
            }
        }

        /// <summary>
        /// IPhone移除事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void DeviceRemoveEvent(Object sender, ConnectEventArgs args)
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin IPhone DeviceRemoveEvent");

                // Only the removal of the phone held in mIphone is reported to the state. Other
                // removals are logged and dropped.
                if (mIphone == args.Iphone)
                {
                    mState.NotifyConnectFailed(this, args.Iphone);
                }

                Logger.Logger.GetLogger(this).Info("end IPhone DeviceRemoveEvent");
            }
        }

        private void IphoneMobileConnection_Paired(object sender, ConnectEventArgs e)
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin IPhone DevicePaired");

                // A Paired event whose phone still reports IsPaired false is ignored. Otherwise
                // that phone replaces mIphone, even if a different one was held.
                if (e.Iphone.IsPaired == true)
                {
                    mIphone = e.Iphone;

                    mState.NotifyConnectSuccessful(this, mIphone);
                }

                Logger.Logger.GetLogger(this).Info("end IPhone DevicePaired");
            }
        }

        /// <summary>
        /// 删除苹果手机信任文件
        /// </summary>
        private void deleteAppleLockdownFile()
        {
            try
            {
                // CommonApplicationData is the machine-wide data folder, so the plist under
                // Apple\Lockdown is shared by all users.
                string program_data_path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string appleLockdownPath = System.IO.Path.Combine(program_data_path, "Apple\\Lockdown\\SystemConfiguration.plist");
                Logger.Logger.GetLogger(this).Debug("appleLockdownPath SystemConfiguration = " + appleLockdownPath);
                // A missing file is not an error. Any failure to delete is logged and never thrown
                // to Stop.
                if (File.Exists(appleLockdownPath) == true)
                {
                    System.IO.File.Delete(appleLockdownPath);
                }
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("删除苹果手机信任文件", ex);
            }
        }
        #endregion

        /// <summary>
        /// Takes no lock of its own. mIphone is set before the event so handlers reading the iPhone
        /// property already see the new phone.
        /// </summary>
        internal void OnConnectSuccessful(iPhone iphone)
        {
            mIphone = iphone;
            if (IphonConnectSucceed != null)
            {
                IphonConnectSucceed(this, new IphoneConnectingDoneArgs("底层发现iPhone手机已连接", iphone));
            }
        }

        internal void OnConnectFailed(iPhone iphone)
        {
            if (IphoneConnectFailed != null)
            {
                IphoneConnectFailed(this, new IphoneConnectingDoneArgs("底层发现iPhone手机已断开连接", iphone));
            }
            // Cleared only after the event, so handlers can still read the departing phone through
            // the iPhone property.
            mIphone = null;
        }

        protected void OnStateChanged(IphoneMobileConnectionState preState, IphoneMobileConnectionState currentState)
        {
            if (StateChanged != null)
            {
                StateChanged(this, new IphoneMobileConnecttionStateArgs(preState,
                                                currentState));
            }
        }

        internal void OnNotifyUserInstallIphoneDriver()
        {
            if (NotifyUserInstallIphoneDriver != null)
            {
                // A missing install asks for DOWNLOAD_INSTALL, while the update prompt below uses
                // INSTALL.
                NotifyUserInstallIphoneDriver(this, new NotifyUserInstallIphoneDriver("是否下载并安装苹果组件", InstallIphoneDriverMode.DOWNLOAD_INSTALL));
            }
        }

        internal void OnNotifyUserUpdateIphoneDriver()
        {
            if (NotifyUserInstallIphoneDriver != null)
            {
                NotifyUserInstallIphoneDriver(this, new NotifyUserInstallIphoneDriver("是否更新苹果组件", InstallIphoneDriverMode.INSTALL));
            }
        }

        internal void OnNotifyUserPressIphoneTrust()
        {
            if (NotifyUserPressIphoneTrust != null)
            {
                NotifyUserPressIphoneTrust(this, new IphoneConnecttionArgs("如果您的手机是IOS7及以上系统,请留意手机，并点击信任按钮"));
            }
        }

        /// <summary>
        /// 检查苹果手机组件
        /// </summary>
        internal AsyncTransactionAtom beginCheckIphoneDriver()
        {
            // Two checks run in order. Only the INSTALL_PLUGS.UNINSTALL result from
            // CheckIphoneComponentSupport goes on to the version check. FILE_NOT_EXIST,
            // INST_FILE_INVALID and MIS_DRIVER_EXIST report a failed check, and any other value
            // reports nothing.
            AsyncTransactionAtom atom = new AsyncTransactionAtom((t) =>
                {
                    Logger.Logger.GetLogger(this).Info("begin 检查iphone组件");

                    switch (DetectIphoneComponent.GetInstance().CheckIphoneComponentSupport())
                    {
                        case DetectIphoneComponent.INSTALL_PLUGS.UNINSTALL:
                            {
                                switch (DetectIphoneComponent.GetInstance().CheckIphoneComponentVersion())
                                {
                                    case DetectIphoneComponent.IPHONE_SUPPORT_VERSION.NEW:
                                        // The atom is marked successful before the state is told,
                                        // so the state sees a finished transaction.
                                        t.Succeed();

                                        NotifyCheckIphoneDriverSuccessful();
                                        break;
                                    // OLD, UNINSTALL and VERSIONERROR all lead to the update
                                    // prompt path. In that path the atom is marked neither
                                    // successful nor failed.
                                    case DetectIphoneComponent.IPHONE_SUPPORT_VERSION.OLD:
                                    case DetectIphoneComponent.IPHONE_SUPPORT_VERSION.UNINSTALL:
                                    case DetectIphoneComponent.IPHONE_SUPPORT_VERSION.VERSIONERROR:
                                        NotifyNeedUpdateIphoneDriver();
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                        case DetectIphoneComponent.INSTALL_PLUGS.FILE_NOT_EXIST:
                        case DetectIphoneComponent.INSTALL_PLUGS.INST_FILE_INVALID:
                        case DetectIphoneComponent.INSTALL_PLUGS.MIS_DRIVER_EXIST:
                            NotifyCheckIphoneDriverFailed();
                            break;
                        default:
                            break;
                    }

                    Logger.Logger.GetLogger(this).Info("end 检查iphone组件");
                });

            // The atom is committed before it is returned, so the caller gets one whose work has
            // already been started.
            atom.Commit();

            return atom;

        }

        /// <summary>
        /// 启动苹果手机服务
        /// </summary>
        internal AsyncTransactionAtom beginStartAppleMobileService()
        {
            AsyncTransactionAtom atom = new AsyncTransactionAtom((t) =>
                {
                    Logger.Logger.GetLogger(this).Info("begin StartAppleMobileService");

                    try
                    {
                        // The service is looked up by the name "Apple Mobile Device", and the
                        // using block disposes the controller on every path.
                        using (
                            System.ServiceProcess.ServiceController sc =
                                new System.ServiceProcess.ServiceController("Apple Mobile Device"))
                        {

                            // Reading Status throws InvalidOperationException when no service by
                            // that name exists, which the first catch below handles.
                            if (sc.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                            {
                                NotifyStartAppleMobileServiceSuccessful();
                            }
                            else
                            {
                                // ServiceController.Start only requests the start, so success is
                                // reported once Running is seen. A service that is not Running
                                // within ASYNC_TIMEOUT throws, which the second catch below
                                // handles. The atom is not marked on this path.
                                sc.Start();
                                sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(ASYNC_TIMEOUT));

                                NotifyStartAppleMobileServiceSuccessful();
                            }
                        }
                    }
                    catch (InvalidOperationException e)
                    {
                        // Both catches do the same thing: fail the atom, tell the state, then log.
                        // They differ only in the log message.
                        t.Fail();

                        NotifyStartAppleMobileServiceFailed();
                        Logger.Logger.GetLogger(this).Error("未找到Apple Mobile Device服务", e);
                    }
                    catch (Exception ex)
                    {
                        t.Fail();

                        NotifyStartAppleMobileServiceFailed();
                        Logger.Logger.GetLogger(this).Error("启动apple 服务出错", ex);
                    }

                    Logger.Logger.GetLogger(this).Info("end StartAppleMobileService");
                });

            atom.Commit();
            return atom;

        }


        /// <summary>
        /// 下载苹果手机组件
        /// </summary>
        internal void beginDownLoadIphoneDriver()
        {
            Logger.Logger.GetLogger(this).Info("begin 下载iphone组件");

            // The atom is not returned. The outcome arrives later through the
            // EndInstallingIphoneDriver and UserConfirmInstallIphoneDriver handlers that Start
            // attached to the manager from GetInstance.
            AsyncTransactionAtom atom = new AsyncTransactionAtom((t) =>
                {
                    IphoneDriverManager.GetInstance().Start();
                });

            atom.Commit();
            Logger.Logger.GetLogger(this).Info("end 下载iphone组件");
        }

        /// <summary>
        /// 初始化苹果手机库,查到连接苹果手机
        /// </summary>
        internal void InitIphoneMobileDevice()
        {
            try
            {
                Logger.Logger.GetLogger(this).Info("开始启动iphone组件");

                // A failure here is only logged, so the caller cannot tell whether Init succeeded.
                DeviceManager.getInstance().Init();

                Logger.Logger.GetLogger(this).Info("启动iphone组件结束");

            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("初始化iphone库出错", ex);
            }
        }

        /// <summary>
        /// 查找苹果手机
        /// </summary>
        internal void beginFindIphone()
        {
            // The lock covers creating and committing the atom. Within the body, the phone is
            // picked and polled under the same lock, which the wait between polls releases.
            lock (mLock)
            {
                AsyncTransactionAtom atom = new AsyncTransactionAtom((t) =>
                {


                    // Waits up to about 5 seconds for any device to appear in IphoneDeviceList
                    // (see isConnectedIphone).
                    if (isConnectedIphone() == false)
                    {
                        t.Fail();
                        NotifyFindIphoneFailed();
                        return;
                    }

                    // Components must report version NEW before any phone is used. An old or
                    // broken install fails the search.
                    if (DetectIphoneComponent.GetInstance().CheckIphoneComponentVersion() != DetectIphoneComponent.IPHONE_SUPPORT_VERSION.NEW)
                    {
                        t.Fail();
                        NotifyFindIphoneFailed();
                    }
                    else lock (mLock)
                    {

                        // With several devices listed, the first one is taken.
                        mIphone = DeviceManager.getInstance().IphoneDeviceList[0];
                        if (mIphone.IsPaired == true)
                        {
                            t.Succeed();
                            NotifyFindIphoneSuccessful(mIphone);
                        }
                        else
                        {
                            // Polls once a second for as long as the phone stays held and any
                            // device stays listed, with no limit on tries. If the phone is never
                            // trusted and stays plugged in, this loop waits for the user.
                            while (true)
                            {
                                // mIphone can become null during the wait, because
                                // OnConnectFailed clears it. In that case the search fails, and
                                // the flow goes round again to pick a listed phone.
                                if (mIphone != null &&
                                                    DeviceManager.getInstance().checkIphoneIsPaired(mIphone))
                                {
                                    t.Succeed();
                                    break;
                                }
                                else if (mIphone != null && DeviceManager.getInstance().IphoneDeviceList != null && DeviceManager.getInstance().IphoneDeviceList.Count > 0)
                                {
                                    //休息1秒再尝试
                                    System.Threading.Monitor.Wait(mLock, 1000);
                                    continue;
                                }
                                else
                                {
                                    // Reached when the phone is no longer held or the list is
                                    // null or empty. For example, a phone unplugged 3 seconds into
                                    // the wait fails on the next one-second pass.
                                    t.Fail();
                                    break;
                                }
                            }

                            // The result of the polling loop, not the device list, decides which
                            // notification the state receives.
                            if (t.IsSuccessful == true)
                            {
                                NotifyFindIphoneSuccessful(mIphone);
                            }
                            else
                            {
                                NotifyFindIphoneFailed();
                            }
                        }
                    }
                });

                atom.Commit();
            }
        }

        /// <summary>
        /// Each Notify* wrapper takes the lock and hands the result to whichever state is current.
        /// The state alone decides what happens next.
        /// </summary>
        private void NotifyFindIphoneSuccessful(iPhone iPhone)
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin NotifyFindIphoneSuccessful");
                mState.NotifyFindIphoneSuccessful(this, iPhone);
                Logger.Logger.GetLogger(this).Info("end NotifyFindIphoneSuccessful");
            }
        }

        private void NotifyFindIphoneFailed()
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin NotifyFindIphoneFailed");
                mState.NotifyFindIphoneFailed(this);
                Logger.Logger.GetLogger(this).Info("end NotifyFindIphoneFailed");
            }
        }

        /// <summary>
        /// 检查是否连接上iPhone设备
        /// </summary>
        /// <returns></returns>
        private bool isConnectedIphone()
        {
            // Checks up to 5 times with a 1-second sleep after each miss. A device that appears at
            // 2.5 s is found on the fourth check, at about 3 s. If none appears, the method
            // returns false after about 5 s, since it also sleeps after the last miss.
            for (int i = 0; i < 5; i++)
            {
                if (DeviceManager.getInstance().IphoneDeviceList != null && DeviceManager.getInstance().IphoneDeviceList.Count > 0)
                {
                    return true;
                }

                System.Threading.Thread.Sleep(1000);
            }

            Logger.Logger.GetLogger(this).Info("5秒时间都没有检测到iphone连接上");
            return false;
        }



        /// <summary>
        /// 检查手机驱动成功
        /// </summary>
        private void NotifyCheckIphoneDriverSuccessful()
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin NotifyCheckIphoneDriverSuccessful");
                mState.NotifyCheckIphoneDriverSuccessful(this);
                Logger.Logger.GetLogger(this).Info("end NotifyCheckIphoneDriverSuccessful");
            }
        }

        /// <summary>
        /// 需要手机驱动更新
        /// </summary>
        private void NotifyNeedUpdateIphoneDriver()
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin NotifyNeedUpdateIphoneDriver");
                mState.NotifyNeedUpdateIphoneDriver(this);
                Logger.Logger.GetLogger(this).Info("end NotifyNeedUpdateIphoneDriver");
            }
        }

        /// <summary>
        /// 检查手机驱动失败
        /// </summary>
        private void NotifyCheckIphoneDriverFailed()
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin NotifyCheckIphoneDriverFailed");
                mState.NotifyCheckIphoneDriverFailed(this);
                Logger.Logger.GetLogger(this).Info("end NotifyCheckIphoneDriverFailed");
            }
        }

        private void NotifyStartAppleMobileServiceSuccessful()
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin NotifyStartAppleMobileServiceSuccessful");
                mState.NotifyStartAppleMobileServiceSuccessful(this);
                Logger.Logger.GetLogger(this).Info("end NotifyStartAppleMobileServiceSuccessful");
            }
        }

        private void NotifyStartAppleMobileServiceFailed()
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin NotifyStartAppleMobileServiceFailed");
                mState.NotifyStartAppleMobileServiceFailed(this);
                Logger.Logger.GetLogger(this).Info("end NotifyStartAppleMobileServiceFailed");
            }
        }

        /// <summary>
        /// 用户是否接收安装或更新苹果组组件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onUserConfirmInstallIphoneDriver(object sender, UserConfirmInstallIphoneDriverArgs e)
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin onUserConfirmInstallIphoneDriver:" + e.UserConfirmInstallIphoneDriverResult);

                // Support is checked again here. Only the UNINSTALL result, the same one
                // beginCheckIphoneDriver accepts, together with an explicit yes from the user,
                // lets the check count as passed. Any other combination changes nothing.
                if (DetectIphoneComponent.GetInstance().CheckIphoneComponentSupport()
                    == DetectIphoneComponent.INSTALL_PLUGS.UNINSTALL
                    && e.UserConfirmInstallIphoneDriverResult == UserConfirmInstallIphoneDriverResult.UserConfirmYes)
                {
                    // The component manager is stopped before the state hears of success.
                    mIphoneComponentManager.Stop();
                    NotifyCheckIphoneDriverSuccessful();

                }

                Logger.Logger.GetLogger(this).Info("end onUserConfirmInstallIphoneDriver");
            }
        }

        /// <summary>
        /// 安装或更新苹果组件结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onEndInstallingIphoneDriver(object sender, InstallingIphoneDriverArgs e)
        {
            lock (mLock)
            {
                Logger.Logger.GetLogger(this).Info("begin onEndInstallingIphoneDriver:" + e.InstallingPhoneDriverResult);

                // Only a successful install moves the state forward. Other results are only
                // logged.
                if (e.InstallingPhoneDriverResult == InstallingIphoneDriverResult.InstallingIphoneDriverSuccess)
                {
                    NotifyCheckIphoneDriverSuccessful();

                }

                Logger.Logger.GetLogger(this).Info("end onEndInstallingIphoneDriver");
            }
        }

        /// <summary>
        /// 检查手机组件文件是否存在
        /// </summary>
        /// <returns></returns>
        internal bool checkIphoneDriverFilesIsExists()
        {
            // Returns false before Start and after Stop, when there is no component manager.
            return mIphoneComponentManager != null && mIphoneComponentManager.CheckIphoneDriverFilesIsExists();
        }


        internal bool DeviceDisconnect()
        {
            // With no phone held there is nothing to disconnect, so this counts as success.
            if (mIphone == null)
            {
                return true;
            }

            return mIphone.DeviceDisconnect();
        }
    }

    /// <summary>
    /// 管理器状态改变事件
    /// </summary>
    public class IphoneMobileConnecttionStateArgs : EventArgs
    {
        /// <summary>
        /// 以前的状态
        /// </summary>
        public IphoneMobileConnectionState PreState
        {
            get;
            private set;
        }

        /// <summary>
        /// 当前的状态
        /// 用对 “pull” event args 的查看
        /// </summary>
        public IphoneMobileConnectionState CurrentState
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="preState"></param>
        /// <param name="currentState"></param>
        public IphoneMobileConnecttionStateArgs(IphoneMobileConnectionState preState, IphoneMobileConnectionState currentState)
        {
            // On the first transition PreState is null.
            PreState = preState;
            CurrentState = currentState;
        }

    }

    /// <summary>
    /// iphone连接的事件
    /// </summary>
    public class IphoneConnecttionArgs : EventArgs
    {
        /// <summary>
        /// 提示信息
        /// </summary>
        public String Message
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        public IphoneConnecttionArgs(String message)
        {
            Message = message;
        }
    }

    /// <summary>
    /// 通知用户安装或更新苹果手机组件
    /// </summary>
    public class NotifyUserInstallIphoneDriver : IphoneConnecttionArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        public NotifyUserInstallIphoneDriver(String message)
            : base(message)
        {
        }

        /// <summary>
        /// 安装模式
        /// </summary>
        public InstallIphoneDriverMode InstallIphoneDriverMode { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        /// <param name="installIphoneDriverMode"></param>
        public NotifyUserInstallIphoneDriver(String message, InstallIphoneDriverMode installIphoneDriverMode)
            : base(message)
        {
            // The single-argument constructor skips this, so its mode stays at the enum default 0,
            // which is DOWNLOAD_INSTALL.
            InstallIphoneDriverMode = installIphoneDriverMode;
        }
    }

    /// <summary>
    /// 通知用户已经完成信息
    /// </summary>
    public class IphoneConnectingDoneArgs : IphoneConnecttionArgs
    {
        /// <summary>
        /// 当前的iphone驱动对象
        /// </summary>
        public iPhone Iphone { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        public IphoneConnectingDoneArgs(String message)
            : base(message)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        /// <param name="iphone"></param>
        public IphoneConnectingDoneArgs(String message, iPhone iphone)
            : base(message)
        {
            // With the single-argument constructor Iphone stays null, so handlers must check it
            // before use.
            Iphone = iphone;
        }

    }

    /// <summary>
    /// 安装苹果手机组件模式
    /// </summary>
    public enum InstallIphoneDriverMode
    {
        /// <summary>
        /// 下载并安装
        /// </summary>
        DOWNLOAD_INSTALL = 0,
        /// <summary>
        /// 安装
        /// </summary>
        INSTALL = 1
    }
}
