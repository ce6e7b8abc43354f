/*
 * The jobs of the connection, each through IphoneMobileConnection as a caller uses it, with the
 * stand-ins playing the computer, the phone and the user.
 */
using IphoneMobileCore;
using Xunit;

namespace IphoneConnection.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void TrustedPhonePluggedInIsConnected()
        {
            using (Run run = new Run())
            {
                iPhone phone = DeviceManager.getInstance().PlugIphone("A", true);
                run.Connection.Start();

                Assert.True(run.WaitFor("IdleState"));
                Assert.Equal(new[] { "CheckIphoneDriverState", "CheckAppleMobileDeviceServiceState", "Trust", "Trust",
                    "InitialState", "Succeed A", "IdleState" }, run.Events);
                Assert.Same(phone, run.Connection.iPhone);
            }
        }
    }
}
