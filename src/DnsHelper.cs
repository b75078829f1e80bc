/*
 * Static DNS helpers. They turn an IP into a host name, turn a host name into one IPv4 address,
 * cut a name down to its first label, and test for private IPv4 ranges. Lookup errors are traced
 * through SLMTraceListener's switch and give an empty or unchanged string instead of an exception.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;

namespace SLMConfiguration
{
    static public class DnsHelper
    {
        
        static public string GetHostName(string ip)
        {
            // Stays empty when the lookup fails or yields no distinct name.
            string strHostName = "";
            try
            {
                IPHostEntry ipHostInfo = Dns.GetHostEntry(ip);

                if (ipHostInfo != null)
                {
                    //ipHostInfo.HostName looks like this myhost.domain.com
                    string hostName = ipHostInfo.HostName.ToString();

                    // A reverse lookup that finds no name can return the input itself, so a name
                    // equal to the IP is treated as not found.
                    if (String.Compare(hostName, ip, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        strHostName = hostName;
                    }
                }
            }
            catch (Exception ex)
            {
                // The line is written only when the switch level is Error or above.
                Trace.WriteLineIf(BelneLia.SLM.SLMCommute.Log.SLMTraceListener.TraceSwitch.TraceError, "ERROR" + ex.Message, "ERROR");
                return strHostName;
            }
            return strHostName;
        }

        static public bool IsValidIPAddress(string myIpaddress)
        {
            IPAddress result = null;
            return IPAddress.TryParse(myIpaddress, out result);
        }

        static public string GetIPAddress(string hostname)
        {
            bool isIPaddress = IsValidIPAddress(hostname);
            // A literal IP is returned as it stands, without a lookup.
            if (isIPaddress)
            {
                return hostname;
            }

            string address = "";
            try
            {
                IPHostEntry ipHostInfo = Dns.GetHostEntry(hostname);

                // With exactly one address, that address is used even if it is IPv6 or public.
                if (ipHostInfo.AddressList.Length == 1)
                {
                    address = ipHostInfo.AddressList[0].ToString();
                }
                else
                {
                    //if server has more than 1 ip address, then must find ip of form 10.*.*.* or 172.* or 192.*
                    foreach (var ipaX in ipHostInfo.AddressList)
                    {
                        // Only a private IPv4 address is chosen. If none qualifies, or the list is
                        // empty, the empty string is returned.
                        if (ipaX.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && (IsLocal(ipaX)))
                        {
                            return ipaX.ToString();
                        }
                    }
                }
                return address;
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(BelneLia.SLM.SLMCommute.Log.SLMTraceListener.TraceSwitch.TraceError, hostname + " ERROR: " + ex.Message, "ERROR");

                return String.Empty;
            }

        }
        static public string GetServerMachineName(string hostname)
        {
            IPAddress ipOut = null;
            string serverMachineName = "";
            try
            {
                bool isIPaddress = IPAddress.TryParse(hostname, out ipOut);
                if (isIPaddress)
                {
                    // If the reverse lookup fails, GetHostName returns an empty string, so the
                    // split below also yields an empty string.
                    hostname = GetHostName(hostname);
                }
                // Keeps the text before the first dot, e.g. "myhost.domain.com" gives "myhost". A
                // name with no dot is returned whole.
                serverMachineName = hostname.Split(new char[] { '.' })[0];
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(BelneLia.SLM.SLMCommute.Log.SLMTraceListener.TraceSwitch.TraceError, "ERROR" + ex.Message, "ERROR");
                // A null hostname throws in Split and lands here, so null is returned.
                return hostname;
            }
            return serverMachineName;
        }
        public static bool IsLocal(IPAddress address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }
            byte[] octets = address.GetAddressBytes();
            return ((octets[0] == 10) || ((octets[0] == 192) && (octets[1] == 0xa8)) || ((octets[0] == 0xac) && (octets[1] >= 0x10) && (octets[1] <= 0x1f)));
        }

        static public bool IsTerminalServerSession()
        {
            // True when the process runs in a remote desktop session.
            return SystemInformation.TerminalServerSession;
        }
    }
}
