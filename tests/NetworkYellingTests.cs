/*
 * Checks the UDP announcement that NetworkYelling sends, using a loopback listener. The yeller's
 * settings and timer are static fields shared by every test, so the constructor sets them again
 * for each test. Dispose stops the timer so it cannot keep sending after a test ends.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;
using Yeller = NetworkYelling.NetworkYelling;

public class NetworkYellingTests : IDisposable
{
    /// <summary>
    /// Port 0 lets the system choose a free port.
    /// </summary>
    private readonly UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));

    public NetworkYellingTests()
    {
        // A message that never arrives fails the test after five seconds instead of hanging it.
        listener.Client.ReceiveTimeout = 5000;
        Yeller.m_ipAddressString = "127.0.0.1";
        // Chosen so that m_portBase plus m_appCode comes out at the listener's port.
        Yeller.m_portBase = ((IPEndPoint)listener.Client.LocalEndPoint).Port - Yeller.m_appCode;
        Yeller.m_serialnumber = 4242;
    }

    public void Dispose()
    {
        if (Yeller.m_timerYell != null)
            Yeller.m_timerYell.Stop();
        listener.Close();
    }

    private string ReceiveMessage()
    {
        IPEndPoint from = null;
        return Encoding.ASCII.GetString(listener.Receive(ref from));
    }

    [Fact]
    public void ConstructingSendsTheSerialMachineAndUserToTheConfiguredAddress()
    {
        var yeller = new Yeller();

        Assert.False(yeller.Failed);
        Assert.Equal("NetworkYelling:serial=4242; machineName=" + Environment.MachineName +
            "; machineID=" + NetworkYelling.Receive.GetMyMachineID() + "; fullSerial=4242; userName=" + Environment.UserName + ";",
            ReceiveMessage());
        Assert.True(Yeller.m_timerYell.Enabled);
    }

    [Fact]
    public void EachYellDoublesTheIntervalUpToTwentyFourHoursAndSendsAgain()
    {
        // Starting from 1,000,000 ms, each yell doubles the interval. 64,000,000 would become
        // 128,000,000, so it is capped at 86,400,000, which is 24 hours in milliseconds, and it
        // stays there.
        Yeller.m_yellInterval = 1000000;
        new Yeller();
        ReceiveMessage();

        foreach (int expected in new[] { 2000000, 4000000, 8000000, 16000000, 32000000, 64000000, 86400000, 86400000 })
        {
            // Called directly, so the test does not wait for the timer.
            Yeller.YellEvent(null, null);
            Assert.Equal(expected, Yeller.m_yellInterval);
            Assert.Equal(expected, Yeller.m_timerYell.Interval);
            Assert.StartsWith("NetworkYelling:serial=4242;", ReceiveMessage());
        }
    }

    [Fact]
    public void AnAddressThatCannotBeParsedSetsFailed()
    {
        // Construction reports this address through Failed rather than by throwing.
        Yeller.m_ipAddressString = "not an address";

        Assert.True(new Yeller().Failed);
    }
}
