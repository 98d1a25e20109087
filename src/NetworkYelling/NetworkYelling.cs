/*
 * Builds a text message holding the serial number, the machine name, a machine ID computed from a
 * network adapter's hardware address, and the user name, then sends it as ASCII bytes over UDP to
 * one static endpoint. A timer handler doubles the wait between sends each time it fires, up to a
 * 24 hour cap, and then sends again. All the state used by sending is static and shared, so
 * m_udpclient, m_endpoint and m_serialnumber must be assigned before Send or YellEvent runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NetworkYelling
{
    /// <summary>
    /// Record of one sighting of another machine: its name, its ID as text, and when it was seen.
    /// </summary>
    class Hit
    {
        public string MachineName;
        public string MachineIDString;
        public ValueType When;

        public Hit(string machineName, string machineIDString, ValueType when)
        {
            MachineName = machineName;
            MachineIDString = machineIDString;
            When = when;
        }
    }

    /// <summary>
    /// Static holder for receive-side state and for the machine ID routine that Send also calls.
    /// </summary>
    class Receive
    {
        public static UdpClient m_udpClient;
        public static Thread m_thread;
        public static List<Hit> m_hits = new List<Hit>();
        public static uint m_mySerialNumber;

        //Get the MAC address and make an ID number out of it
        public static int GetMyMachineID()
        {
            // Builds the ID from the bytes of the first interface whose status is Up, taken in the
            // order the list is returned. If no interface is Up, or that interface's address has
            // no bytes, the result is 0.
            int shex = 0;
            System.Net.NetworkInformation.NetworkInterface[] niA = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

            //find a network interface whose state is Up
            for (int j = 0; j < niA.Length; j++)
            {
                System.Net.NetworkInformation.NetworkInterface ha = niA[j];
                if (ha.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                {
                    byte[] macBytes = ha.GetPhysicalAddress().GetAddressBytes();
                    for (int i = 0; i < macBytes.Length; i++)
                    {
                        // Each byte is weighted by 256 to the power (i mod 4), so bytes 4 and 5 of
                        // a six-byte address fold back onto the two lowest positions. For example,
                        // 00-11-22-33-44-55 gives 0 + 17*256 + 34*65536 + 51*16777216 + 68 +
                        // 85*256 = 857892420.
                        shex = shex + (int)System.Math.Pow(256.0, (i % 4)) *
                        macBytes[i];
                    }
                    break;
                }
            }

            return shex;
        }
    }

    public class NetworkYelling
    {
        public static string m_ipAddressString = "230.0.0.0";
        public static int m_portBase = 8887;
        public static int m_appCode = 1;
        public static UdpClient m_udpclient;
        public int m_port;
        public static IPEndPoint m_endpoint;
        public static IPAddress m_ipaddress;
        public static uint m_serialnumber;
        public static int m_yellInterval = 1000000; //1000000 milliseconds is about 16 minutes
        public static int m_maxYellInterval = 24 * 3600 * 1000; //24 hours
        public bool Failed;
        public static System.Timers.Timer m_timerYell;

        /// <summary>
        /// Sends once at once and then on m_timerYell. The caller sets m_serialnumber, and
        /// m_ipAddressString where another address is wanted, first.
        /// </summary>
        public NetworkYelling()
        {
            try
            {
                m_ipaddress = IPAddress.Parse(m_ipAddressString);
                m_port = m_portBase + m_appCode;
                m_endpoint = new IPEndPoint(m_ipaddress, m_port);
                m_udpclient = new UdpClient();
                m_timerYell = new System.Timers.Timer(m_yellInterval);
                m_timerYell.Elapsed += YellEvent;
                m_timerYell.Start();
                Send();
            }
            catch (Exception)
            {
                Failed = true;
            }
        }

        //raised when the yell interval expires
        public static void YellEvent(Object obj, System.Timers.ElapsedEventArgs e)
        {
            // The interval grows 1000000, 2000000, 4000000 and so on up to 64000000, then
            // 128000000 is cut to 86400000. Because of the cap, doubling never goes past
            // 172800000, which still fits in an int.
            m_yellInterval = m_yellInterval * 2;
            if (m_yellInterval > m_maxYellInterval)
                m_yellInterval = m_maxYellInterval;
            // The new interval is set before sending, so the next elapse already uses the longer
            // wait.
            m_timerYell.Interval = m_yellInterval;
            Send();
        }

        public static string GetMyMachineName()
        {
            return System.Environment.MachineName;
        }

        public static string GetMyName()
        {
            return System.Environment.UserName;
        }

        public static void Send()
        {
            string machineName = System.Environment.MachineName;
            // The same serial value is written under both the serial and fullSerial keys, and
            // every field ends with a semicolon. The machine ID is recomputed from the network
            // interfaces on each send.
            string messageText = "NetworkYelling:serial=" + m_serialnumber + "; machineName=" + machineName +
                "; machineID=" + Receive.GetMyMachineID() + "; fullSerial=" + m_serialnumber +
                "; userName=" + System.Environment.UserName + ";";
            // ASCII encoding turns any character outside 7-bit ASCII in the machine or user name
            // into '?'.
            byte[] buf = System.Text.Encoding.ASCII.GetBytes(messageText);
            m_udpclient.Send(buf, buf.Length, m_endpoint);
        }
    }
}
