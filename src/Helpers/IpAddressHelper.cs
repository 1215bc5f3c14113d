using System;
using System.Net;
using System.Collections.Generic;
using System.Linq;

namespace DrateZa.Helpers
{
    public static class IpAddressHelper
    {
        /// <summary>
        /// Converts a <see cref="System.Net.IPAddress"/> to it's numeric equivelant representation.
        /// </summary>
        /// <param name="ipAddress">An <see cref="System.Net.IPAddress"/> to convert</param>
        /// <returns>The number rapresents the sent IP address</returns>
        public static Int64 ToInteger(IPAddress ipAddress)
        {
            byte[] bytes = ipAddress.GetAddressBytes();
            // Only an IPv4 address has a number here; any other gives 0.
            if (bytes.Length != 4)
            {
                return 0;
            }
            return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
        }

        /// <summary>
        /// Converts an IP address string (e.g. 127.0.0.1) to it's numeric equivelant representation.
        /// </summary>
        /// <param name="ipAddress">An IP address string (e.g. 127.0.0.1) to convert</param>
        /// <returns>The number representing the IP address, or 0 if it cannot be parsed</returns>
        public static Int64 StringToInteger(string ipAddress)
        {
            try
            {
                if (IPAddress.TryParse(ipAddress, out IPAddress ip))
                {
                    return IpAddressHelper.ToInteger(ip);
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                Log.log.Error("Error when parsing IP address " + ipAddress + ". " + ex.Message);
                Log.log.Error(ex.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Converts an integer (e.g. 2130706433) to it's string equivelant representation.
        /// Example: 2130706433 converts to 127.0.0.1
        /// </summary>
        /// <param name="ipAddress">An integer (e.g. 2130706433) to convert</param>
        /// <returns>The IP address string (e.g. "127.0.0.1")</returns>
        public static string IntegerToString(Int64 ipAddress)
        {
            
            // A plain decimal string is parsed as one 32-bit value, so "2130706433" becomes
            // 127.0.0.1.
            return IPAddress.Parse(ipAddress.ToString()).ToString();
        }

        /// <summary>
        /// Returns parseable addresses first, then every other entry. Duplicates are kept, and null
        /// is returned if anything throws, for example on a null list.
        /// </summary>
        public static List<String> SortIps(List<string> ipsToSort)
        {
            try
            {
                List<string> ipList = new List<string>();
                List<string> anotherIpList = new List<string>();
                foreach(string ip in ipsToSort)
                {
                    if (IPAddress.TryParse(ip,out IPAddress ipAddr))
                    {
                        ipList.Add(ip);
                    }
                    else
                    {
                        anotherIpList.Add(ip);
                    }
                }


                var v = ipList.Select(
                    ip => new
                    {
                        ip,
                        addressBytes = IPAddress.Parse(ip).GetAddressBytes()
                    })
             .OrderBy(a => a.addressBytes[0])
             .ThenBy(a => a.addressBytes[1])
             .ThenBy(a => a.addressBytes[2])
             .ThenBy(a => a.addressBytes[3])
             .Select(a => a.ip);

                // Entries that are not addresses are ordered as text with the default string
                // comparer.
                var s = from x in anotherIpList
                        orderby x
                        select x;


                return v.Concat(s).ToList();
            }
            catch (Exception ex)
            {
                Log.log.Error(ex.Message);
                Log.log.Error(ex.ToString());
                return null;
            }
        }

    }

}
