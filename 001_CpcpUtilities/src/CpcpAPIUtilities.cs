/*
 * Gathers host and network facts and checks inputs for the CpcpAPI layer. OSMetadataValues fills
 * its fields from the WMI operating-system, computer-system and BIOS classes when it is
 * constructed. FileUtilities tests early whether a file can be created and opened for writing.
 * ApiChecks turns a destination address into a bare http base URL. CommChannelUtilities maps .NET
 * network adapters onto CpcpAPI channel types and reads their addresses and masks. GetChannelList
 * filters adapters through GetChannelTypeFromInterface and IsChannelTypeInSelectionType, while
 * GetInterfaceById polls until an adapter is up and its IPv4 address agrees between .NET and WMI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Threading;
using System.Management;
using System.Management.Instrumentation;

namespace CpcpUtilities
{
    /// <summary>
    /// Pairs an identifier string with a 16-bit port, so the port is limited to 0 to 65535 by its
    /// type.
    /// </summary>
    struct NetworkInterfaceDescriptor
    {
        internal string idString;
        internal UInt16 port;
        public NetworkInterfaceDescriptor(string id, UInt16 port)
        {
            this.idString = id;
            this.port = port;
        }
    }

    class OSMetadataValues
    {
        public String deviceName;
        public String manufacturer;
        public String modelName;
        public String modelNumber;
        public String firmwareVersion;
        public String serialNumber;
        public String geoLocation;
        public String osName;
        public String osVersion;

        /// <summary>
        /// Each of the three WMI queries has its own try block, so a failure in one leaves the
        /// fields set by the others intact. If a query returns several rows, the last row's values
        /// win. If it returns none, its fields stay null rather than empty. geoLocation and
        /// modelNumber are always set to empty strings.
        /// </summary>
        public OSMetadataValues()
        {
            //loading the OS Name and versions from WMI
            try
            {
                ManagementObjectSearcher searcher1 = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                foreach (ManagementObject obj1 in searcher1.Get())
                {
                    // A missing property makes ToString throw. The catch below then blanks all
                    // three fields of this group, including any already assigned from the same
                    // row.
                    osName = obj1["Caption"].ToString();
                    osVersion = obj1["Version"].ToString();
                    deviceName = obj1["CSName"].ToString();
                }
            }
            catch
            {
                osName = "";
                osVersion = "";
                deviceName = "";
            }


            try
            {
                // Loading the Manufacturer and ModelName from WMI
                ManagementObjectSearcher searcher2 = new ManagementObjectSearcher("SELECT * FROM  Win32_ComputerSystem ");
                foreach (ManagementObject MO in searcher2.Get())
                {
                    manufacturer = MO["Manufacturer"].ToString();
                    modelName = MO["Model"].ToString();
                }
            }
            catch
            {
                manufacturer = "";
                modelName = "";
            }


            try
            {
                //We are getting Firmware version and Serial Number from WMI
                ManagementObjectSearcher searcher3 = new ManagementObjectSearcher("SELECT * FROM  Win32_BIOS");
                foreach (ManagementObject MO in searcher3.Get())
                {
                    firmwareVersion = MO["SMBIOSBIOSVersion"].ToString();
                    serialNumber = MO["SerialNumber"].ToString();
                }
            }
            catch
            {
                firmwareVersion = "";
                serialNumber = "";
            }

            geoLocation = "";
            modelNumber = "";

            }
        }


    class FileUtilities
    {

        public enum FileAccessStatus { PRE_EXISTING, CREATED_NEW };

        /// <summary>
        /// Check if the specified file exists and whether
        /// we can create it if it doesn't. This API can be
        /// used to test early if we can create and read
        /// the specified file.
        /// </summary>
        /// <param name="filePathAndName"></param>
        /// <returns></returns>
        public static FileAccessStatus CheckFileAccess(string filePathAndName)
        {
            FileStream fs;
            FileAccessStatus retStatus = FileAccessStatus.PRE_EXISTING;

            if (!File.Exists(filePathAndName))
            {
                // File doesn't exist. See if we can create it.
                // A bare file name has no directory part: it is created in the current directory.
                string dirName = Path.GetDirectoryName(filePathAndName);
                if (dirName != string.Empty && !Directory.Exists(dirName))
                {
                    // Directory doesn't exist either. We can't recover.
                    throw new ArgumentException("Specified file path does not exist.");
                }

                // The stream is closed at once, because only the file's creation is needed here.
                // An open handle would block the Open call below.
                fs = File.Create(filePathAndName);
                fs.Close();
                retStatus = FileAccessStatus.CREATED_NEW;
            }

            // FileMode.Append opens the file for writing without changing its contents, so this
            // proves write access for both new and existing files.
            fs = File.Open(filePathAndName, FileMode.Append);
            fs.Close();

            return retStatus;
        }

    }

    class ApiChecks
    {
        public static bool IsGuid(string s)
        {
            Guid guid;
            // A null or unparsable string yields false rather than an exception.
            return Guid.TryParse(s, out guid);
        }

        public static bool IsValidString(string s)
        {
            return true;
        }

        public static string ValidateUrl(string destinationAddress, string portToUse)
        {
            if (destinationAddress == null)
            {
                return null;
            }

            string sTemp = "http://";
            string sAddress = destinationAddress;
            Uri myUri = null;

            if (destinationAddress.Contains("://"))
            {
                if (!destinationAddress.ToLower().Trim().StartsWith("http://"))
                {
                    return null;
                }
            }
            else
            {
                // Prefixing the scheme lets Uri parse bare host or host:port strings, which it
                // would otherwise reject or misread.
                sAddress = "http://" + sAddress;
            }

            try
            {
                myUri = new Uri(sAddress);
            }
            catch
            {
                // The destinationAddress is malformed
                return null;
            }

            sTemp += myUri.Host;

            // Determine if there is a port in original destination address
            if (destinationAddress.Contains(String.Concat(myUri.Host, ":", myUri.Port)))
            {
                sTemp = String.Concat(sTemp, ":", myUri.Port);
            }
            else if (portToUse != null)
            {
                sTemp = sTemp += ":" + portToUse;
            }

            // base URI using http://<>:<>
            return sTemp;
        }
    }

    class CommChannelUtilities
    {
        //  minimum prefix length
        internal const int MinimumSubnetPrefix = 8;

        public static string loopbackIpAddress = "127.0.0.1";
        public static string isatapString = "isatap";
        private const int maxTimeToWait = 10;

        /// <summary>
        /// Accepts any string IPAddress.Parse accepts, as long as it is an IPv4 address. IPv6 text,
        /// null, empty or unparsable input returns false.
        /// </summary>
        public static bool IsValidIpAddress(string ipAddress)
        {
            if (String.IsNullOrEmpty(ipAddress))
                return false;

            System.Net.IPAddress ipAddressObj;
            try
            {
                ipAddressObj = System.Net.IPAddress.Parse(ipAddress);
            }
            catch
            {
                return false;
            }

            if (ipAddressObj.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                return false;

            return true;
        }

        public static bool IsIpAddressNullEmptyZero(string ipAddress)
        {
            bool ret = false;
            if (String.IsNullOrEmpty(ipAddress))
            {
                ret = true;
            }
            else
            {
                // This is an exact string comparison, so another spelling of the zero address is
                // not treated as zero.
                if (ipAddress == "0.0.0.0")
                    ret = true;
            }

            return ret;
        }

        // public
        public static bool IsValidPortNumber(UInt32 port)
        {
            if (port > 65535)
                return false;
            return true;
        }

        // public
        public static bool IsChannelSelectionTypeValid(CpcpAPI.CommChannelSelectionType selectionType)
        {
            bool ret = false;
            switch (selectionType)
            {
                case CpcpAPI.CommChannelSelectionType.Automatic:
                case CpcpAPI.CommChannelSelectionType.Wired:
                case CpcpAPI.CommChannelSelectionType.Wireless:
                case CpcpAPI.CommChannelSelectionType.OneOf:
                case CpcpAPI.CommChannelSelectionType.Serial:
                case CpcpAPI.CommChannelSelectionType.Wwan:
                    ret = true;
                    break;
                case CpcpAPI.CommChannelSelectionType.LE:
                case CpcpAPI.CommChannelSelectionType.WiredFlightMode:
                case CpcpAPI.CommChannelSelectionType.WirelessFlightMode:
                case CpcpAPI.CommChannelSelectionType.BothFlightMode:
                    ret = false;
                    break;
                default:
                    ret = false;
                    break;
            }

            return ret;
        }

        // public
        public static bool IsChannelTypeInSelectionType(CpcpAPI.CommChannelType channelType, CpcpAPI.CommChannelSelectionType selectionType)
        {
            bool ret = false;

            switch (selectionType)
            {

                case CpcpAPI.CommChannelSelectionType.Automatic:
                case CpcpAPI.CommChannelSelectionType.OneOf:
                    ret = true;
                    break;

                case CpcpAPI.CommChannelSelectionType.Serial:
                    ret = false;
                    break;

                case CpcpAPI.CommChannelSelectionType.WiredFlightMode:
                    if (channelType == CpcpAPI.CommChannelType.WiredFlightMode)
                    {
                        ret = true;
                    }
                    break;

                case CpcpAPI.CommChannelSelectionType.LE:
                    if (channelType == CpcpAPI.CommChannelType.LE)
                    {
                        ret = true;
                    }
                    break;

                case CpcpAPI.CommChannelSelectionType.Wired:
                    if (channelType == CpcpAPI.CommChannelType.Wired)
                    {
                        ret = true;
                    }
                    break;
                case CpcpAPI.CommChannelSelectionType.BothFlightMode:
                    if (channelType == CpcpAPI.CommChannelType.Serial)
                    {
                        ret = true;
                    }
                    break;
                case CpcpAPI.CommChannelSelectionType.WirelessFlightMode:
                    if (channelType == CpcpAPI.CommChannelType.WirelessFlightMode)
                    {
                        ret = true;
                    }
                    break;
                case CpcpAPI.CommChannelSelectionType.Wireless:
                    if (channelType == CpcpAPI.CommChannelType.Wireless)
                    {
                        ret = true;
                    }
                    break;
                case CpcpAPI.CommChannelSelectionType.Wwan:
                    if (channelType == CpcpAPI.CommChannelType.Wwan)
                    {
                        ret = true;
                    }
                    break;
                default:
                    ret = false;
                    break;
            }

            return ret;
        }

        // public
        public static string GetIpV4AddressFromInterface(System.Net.NetworkInformation.NetworkInterface adapter)
        {
            string ipv4Address = "";

            // Only collecting ipv4 address.
            System.Net.NetworkInformation.IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
            // Iterate over all unicast addresses
            foreach (System.Net.NetworkInformation.IPAddressInformation uniCast in adapterProperties.UnicastAddresses)
            {
                if (uniCast.Address.AddressFamily.Equals(AddressFamily.InterNetwork))
                {
                    ipv4Address = uniCast.Address.ToString();
                    break;
                }
            }

            return ipv4Address;
        }

        // public
        public static int GetIpV4SubnetPrefixFromInterface(System.Net.NetworkInformation.NetworkInterface adapter)
        {
            System.Net.IPAddress subnetMask = null;
            int subnetPrefix = 0;

            System.Net.NetworkInformation.IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
            // The mask is taken from the same address that GetIpV4AddressFromInterface reports, so
            // the prefix and the address always describe one entry.
            string ipAdd = CommChannelUtilities.GetIpV4AddressFromInterface(adapter);
            // Iterate over all unicast addresses
            foreach (System.Net.NetworkInformation.UnicastIPAddressInformation uniCast in adapterProperties.UnicastAddresses)
            {
                if (uniCast.Address.AddressFamily.Equals(AddressFamily.InterNetwork)
                    &&
                    ipAdd == uniCast.Address.ToString())
                {
                    subnetMask = uniCast.IPv4Mask;
                    break;
                }
            }

            if (subnetMask != null)
            {
                string subnetMaskAddress = subnetMask.ToString();
                string binValuesOfSubnetMaskAddress = "";
                string[] split = subnetMaskAddress.Split('.');

                foreach (string oct in split)
                {
                    binValuesOfSubnetMaskAddress += Convert.ToString(Convert.ToByte(oct), 2);
                }

                //replace all 0 value to get length of prefix
                subnetPrefix = (binValuesOfSubnetMaskAddress.Replace("0", "")).Length;
            }

            // Zero means no IPv4 address or mask was found.
            return subnetPrefix;
        }

        // public
        public static string GetIpV6AddressFromInterface(System.Net.NetworkInformation.NetworkInterface adapter)
        {
            string ipv6Address = "";

            System.Net.NetworkInformation.IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
            // Iterate over all unicast addresses
            foreach (System.Net.NetworkInformation.IPAddressInformation uniCast in adapterProperties.UnicastAddresses)
            {
                if (uniCast.Address.AddressFamily.Equals(AddressFamily.InterNetworkV6))
                {
                    ipv6Address = uniCast.Address.ToString();
                    break;
                }
            }

            return ipv6Address;
        }

        // public
        public static string GetNetMaskFromInterface(System.Net.NetworkInformation.NetworkInterface adapter)
        {
            string netmask = "";
            System.Net.NetworkInformation.UnicastIPAddressInformationCollection localUnicastAddressCollection = null;
            localUnicastAddressCollection = adapter.GetIPProperties().UnicastAddresses;
            foreach (System.Net.NetworkInformation.UnicastIPAddressInformation uniCast in localUnicastAddressCollection)
            {
                // The mask of the first IPv4 address, the one GetIpV4AddressFromInterface gives.
                if (uniCast.Address.AddressFamily.Equals(AddressFamily.InterNetwork))
                {
                    netmask = uniCast.IPv4Mask.ToString();
                    break;
                }
            }

            return netmask;
        }

        // public
        public static string GetDomainNameFromInterface(System.Net.NetworkInformation.NetworkInterface adapter)
        {
            System.Net.NetworkInformation.IPInterfaceProperties properties = adapter.GetIPProperties();
            // Returns the connection-specific DNS suffix reported by .NET, which may be empty.
            return properties.DnsSuffix;
        }

        // public
        public static string GetSsidFromInterface(System.Net.NetworkInformation.NetworkInterface adapter)
        {
            string ssid = "";

            return ssid;
        }

        // public
        public static CpcpAPI.CommChannelType GetChannelTypeFromInterface(NetworkInterface adapter)
        {
            CpcpAPI.CommChannelType ret;

            switch (adapter.NetworkInterfaceType)
            {
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.TokenRing:
                case NetworkInterfaceType.Fddi:
                case NetworkInterfaceType.BasicIsdn:
                case NetworkInterfaceType.PrimaryIsdn:
                case NetworkInterfaceType.Loopback:
                case NetworkInterfaceType.Ethernet3Megabit:
                case NetworkInterfaceType.Isdn:
                case NetworkInterfaceType.Tunnel:
                case NetworkInterfaceType.GigabitEthernet:
                case NetworkInterfaceType.IPOverAtm:
                case NetworkInterfaceType.MultiRateSymmetricDsl:
                case NetworkInterfaceType.HighPerformanceSerialBus:
                case NetworkInterfaceType.Atm:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.FastEthernetFx:
                case NetworkInterfaceType.AsymmetricDsl:
                case NetworkInterfaceType.RateAdaptDsl:
                case NetworkInterfaceType.SymmetricDsl:
                case NetworkInterfaceType.VeryHighSpeedDsl:
                    ret = CpcpAPI.CommChannelType.Wired;
                    break;

                case NetworkInterfaceType.Ppp:
                    ret = CpcpAPI.CommChannelType.Wwan;
                    break;

                case NetworkInterfaceType.Slip:
                case NetworkInterfaceType.GenericModem:
                    ret = CpcpAPI.CommChannelType.Serial;
                    break;

                case NetworkInterfaceType.Wireless80211:
                    ret = CpcpAPI.CommChannelType.Wireless;
                    break;

                default:
                    ret = CpcpAPI.CommChannelType.None;
                    break;
            }

            return ret;
        }

        // public
        // Nothing in managed land that provides this information directly, so we build it ourselves.
        // The list is populated based on the channel type and the ip address.
        public static List<NetworkInterface> GetChannelList(
           CpcpAPI.CommChannelSelectionType channelType,
           string ipAddress)
        {
            bool checkIpAddr = false;
            List<NetworkInterface> chList = new List<NetworkInterface>();

            try
            {
                // A Serial selection returns an empty list before the IP address is checked, so
                // even an invalid address does not throw here.
                if (channelType == CpcpAPI.CommChannelSelectionType.Serial)
                {
                    return chList;
                }

                if (IsIpAddressNullEmptyZero(ipAddress))
                {
                    checkIpAddr = false;
                }
                else
                {
                    if (IsValidIpAddress(ipAddress))
                    {
                        checkIpAddr = true;
                    }
                    else
                    {
                        throw new ArgumentException("Invalid IP Address");
                    }
                }

                foreach (System.Net.NetworkInformation.NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    {
                        string adapterAddress = "";
                        CpcpAPI.CommChannelType adapterType = GetChannelTypeFromInterface(adapter);
                        System.Net.NetworkInformation.IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                        // Iterate over all unicast addresses
                        foreach (System.Net.NetworkInformation.IPAddressInformation uniCast in adapterProperties.UnicastAddresses)
                        {
                            // This uses the same first-IPv4 rule as GetIpV4AddressFromInterface.
                            // An adapter with no IPv4 address keeps an empty adapterAddress, so it
                            // can still be listed when no address filter is active.
                            if (uniCast.Address.AddressFamily.Equals(AddressFamily.InterNetwork))
                            {
                                adapterAddress = uniCast.Address.ToString();
                                break;
                            }
                        }

                        // Skip the loopback device
                        if (adapterAddress == loopbackIpAddress)
                        {
                            continue;
                        }

                        // Skip the vmware devices 
                        if (adapter.Name.ToLower().StartsWith("vmware"))
                        {
                            continue;
                        }

                        bool channelMismatch = false;
                        bool ipAddrMismatch = false;

                        channelMismatch = !IsChannelTypeInSelectionType(adapterType, channelType);
                        if (!checkIpAddr)
                        {
                            ipAddrMismatch = true;
                        }
                        else
                        {
                            if (ipAddress == adapterAddress)
                            {
                                ipAddrMismatch = true;
                            }
                        }

                        if ((channelMismatch == false) && (ipAddrMismatch == true))
                        {
                            chList.Add(adapter);
                        }
                    }
                }

                return chList;
            }
            catch
            {
                throw;
            }
        }

        // public
        public static NetworkInterface GetInterfaceById(System.Guid adapterId)
        {
            NetworkInterface adapter = null;
            int timeToWait = 0;

            // Because the network interfaces are 'volatile', loop until we find
            // our device.  If we don't find them in a reasonable period of time,
            // give up and fail the call.
            while (adapter == null && timeToWait < 50)
            {
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface candidateAdapter in adapters)
                {
                    // Check the adapter for a match
                    Guid candidateId;
                    // An Id that does not parse as a GUID leaves candidateId empty, and the
                    // adapter is only compared, never rejected.
                    Guid.TryParse(candidateAdapter.Id, out candidateId);
                    if (adapterId == candidateId)
                    {
                        adapter = candidateAdapter;
                        break;
                    }
                }

                if (adapter == null)
                {
                    System.Threading.Thread.Sleep(200);
                    // One counter covers both waiting for the adapter to appear and waiting for
                    // its address, so the 50-poll limit is shared between the two.
                    timeToWait++;
                    continue;
                }

                if (adapter.OperationalStatus != OperationalStatus.Up)
                {
                    // Adapter found, but not up.
                    adapter = null;
                    break;
                }
                else {
                
                    // Adapter found and its up, but let's make sure the network stack and the OS has picked it up.

                    if (adapter.NetworkInterfaceType != NetworkInterfaceType.Ppp)
                    {

                        // Wait until the IP address is set on the adapter.

                        string managedLayerIpAddress = CommChannelUtilities.GetIpV4AddressFromInterface(adapter);
                        string wmiLayerIpAddress;
                        GetAdapterAddressFromWMI(adapter.Id, out wmiLayerIpAddress);
                        // An adapter with no IPv4 address never matches, because the .NET side
                        // returns "" while the WMI side stays null. Such an adapter keeps polling
                        // until the limit and then returns null.
                        if (managedLayerIpAddress == wmiLayerIpAddress)
                        {  // IP is available to WMI and .NET, okay!
                            break; // Break out of here only after the IP is checked.
                        }
                        else
                        {
                            // sorry but we need to wait for WMI IP address to get set
                            adapter = null;
                            System.Threading.Thread.Sleep(200);
                            timeToWait++;
                            continue;
                        }
                    }
                }

            }
            return adapter;
        }

        /// <summary>
        /// Sets ipv4Address to the first entry of the WMI IPAddress array, or to null when no
        /// configuration row or address exists. If several rows match, the last row wins. The first
        /// entry is compared against the .NET first IPv4 address in GetInterfaceById.
        /// </summary>
        private static void GetAdapterAddressFromWMI(string adapterId, out string ipv4Address)
        {
            ipv4Address = null;

            try
            {
                // Backslashes and single quotes are escaped so the id stays inside the quoted WQL
                // string literal. A null id is queried as an empty string.
                string escapedAdapterId = (adapterId ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    @"root\CIMV2",
                    "SELECT * FROM Win32_NetworkAdapterConfiguration WHERE SettingID = '" + escapedAdapterId + "'"))
                using (ManagementObjectCollection results = searcher.Get())
                foreach (ManagementObject queryObj in results)
                {
                    if (queryObj["IPAddress"] != null)
                    {
                        var addresses = (String[])queryObj["IPAddress"];
                        ipv4Address = addresses[0];
                    }
                }
            }
            catch (ManagementException)
            {
                // WMI failures are rethrown to the caller. GetInterfaceById does not catch them,
                // so they end its polling loop.
                throw;
            }
        }

        /// <summary>
        /// Accepts either a bare GUID or a device path such as one containing "DEVICE" followed by
        /// a braced GUID. It returns false, with deviceId left empty, for null, blank or unparsable
        /// input.
        /// </summary>
        internal static bool GetGuidFromDeviceName(string deviceName, out Guid deviceId)
        {
            bool ret = false;
            deviceId = Guid.Empty;

            try
            {
                if (!String.IsNullOrWhiteSpace(deviceName))
                {
                    // The "DEVICE" check is case-sensitive. The text between the first '{' and the
                    // next '}' is used, so a path like DEVICE\{guid} yields guid. A name
                    // containing "DEVICE" but no '{' makes name[1] throw IndexOutOfRangeException,
                    // which propagates to the caller.
                    if (deviceName.Contains(@"DEVICE"))
                    {
                        string[] name = deviceName.Split(new char[] { '{', '}' });
                        deviceName = name[1];
                    }
                    ret = Guid.TryParse(deviceName, out deviceId);
                }
                return ret;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
