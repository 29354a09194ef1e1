using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using CpcpAPI;
using CpcpUtilities;
using Xunit;

namespace Tests.CpcpUtilitiesPart
{
    public class CpcpUtilitiesTests
    {
        [Fact]
        public void OSMetadataValues_WithoutWmi_LeavesEveryFieldEmpty()
        {
            var values = new OSMetadataValues();
            Assert.All(new[] { values.osName, values.osVersion, values.deviceName, values.manufacturer, values.modelName,
                values.firmwareVersion, values.serialNumber, values.geoLocation, values.modelNumber }, v => Assert.Equal("", v));
        }

        [Fact]
        public void CheckFileAccess_CreatesThenFindsFile_TakesABareName_AndRefusesMissingFolder()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            try
            {
                Assert.Equal(FileUtilities.FileAccessStatus.CREATED_NEW, FileUtilities.CheckFileAccess(file));
                Assert.Equal(FileUtilities.FileAccessStatus.PRE_EXISTING, FileUtilities.CheckFileAccess(file));
            }
            finally { File.Delete(file); }
            string bare = Guid.NewGuid() + ".txt";
            try { Assert.Equal(FileUtilities.FileAccessStatus.CREATED_NEW, FileUtilities.CheckFileAccess(bare)); }
            finally { File.Delete(bare); }
            Assert.Throws<ArgumentException>(() => FileUtilities.CheckFileAccess(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "a.txt")));
        }

        [Fact]
        public void IsGuid_TellsGuidsFromText()
        {
            Assert.True(ApiChecks.IsGuid(Guid.NewGuid().ToString()));
            Assert.False(ApiChecks.IsGuid("not-a-guid"));
        }

        [Theory]
        [InlineData(null, "80", null)]
        [InlineData("ftp://host", "80", null)]
        [InlineData("host.test", "8080", "http://host.test:8080")]
        [InlineData("http://host.test:9000/path", "8080", "http://host.test:9000")]
        [InlineData("host.test", null, "http://host.test")]
        [InlineData("http://bad host", "80", null)]
        public void ValidateUrl_Branches(string address, string port, string expected)
        {
            Assert.Equal(expected, ApiChecks.ValidateUrl(address, port));
        }

        [Fact]
        public void IpAndPortChecks()
        {
            Assert.True(CommChannelUtilities.IsValidIpAddress("10.1.2.3"));
            Assert.False(CommChannelUtilities.IsValidIpAddress("::1"));
            Assert.False(CommChannelUtilities.IsValidIpAddress("300.1.1.1.1"));
            Assert.True(CommChannelUtilities.IsIpAddressNullEmptyZero("0.0.0.0"));
            Assert.False(CommChannelUtilities.IsIpAddressNullEmptyZero("1.1.1.1"));
            Assert.True(CommChannelUtilities.IsValidPortNumber(65535));
            Assert.False(CommChannelUtilities.IsValidPortNumber(65536));
        }

        [Fact]
        public void ChannelSelectionRules()
        {
            Assert.True(CommChannelUtilities.IsChannelSelectionTypeValid(CommChannelSelectionType.Wwan));
            Assert.False(CommChannelUtilities.IsChannelSelectionTypeValid(CommChannelSelectionType.LE));
            Assert.True(CommChannelUtilities.IsChannelTypeInSelectionType(CommChannelType.None, CommChannelSelectionType.Automatic));
            Assert.True(CommChannelUtilities.IsChannelTypeInSelectionType(CommChannelType.Wired, CommChannelSelectionType.Wired));
            Assert.False(CommChannelUtilities.IsChannelTypeInSelectionType(CommChannelType.Wireless, CommChannelSelectionType.Wired));
            Assert.False(CommChannelUtilities.IsChannelTypeInSelectionType(CommChannelType.Serial, CommChannelSelectionType.Serial));
            Assert.True(CommChannelUtilities.IsChannelTypeInSelectionType(CommChannelType.Serial, CommChannelSelectionType.BothFlightMode));
        }

        [Fact]
        public void GetChannelList_FiltersBySelectionAndAddress()
        {
            Assert.Empty(CommChannelUtilities.GetChannelList(CommChannelSelectionType.Serial, null));
            Assert.Throws<ArgumentException>(() => CommChannelUtilities.GetChannelList(CommChannelSelectionType.Automatic, "not-an-ip"));
            var all = CommChannelUtilities.GetChannelList(CommChannelSelectionType.Automatic, null);
            Assert.DoesNotContain(all, a => CommChannelUtilities.GetIpV4AddressFromInterface(a) == "127.0.0.1");
            var withAddress = all.FirstOrDefault(a => CommChannelUtilities.GetIpV4AddressFromInterface(a) != "");
            if (withAddress != null)
            {
                string ip = CommChannelUtilities.GetIpV4AddressFromInterface(withAddress);
                Assert.Contains(CommChannelUtilities.GetChannelList(CommChannelSelectionType.Automatic, ip), a => a.Name == withAddress.Name);
            }
            Assert.Empty(CommChannelUtilities.GetChannelList(CommChannelSelectionType.Automatic, "203.0.113.254"));
        }

        [Fact]
        public void AdapterFacts_NetmaskBelongsToTheIpv4Address()
        {
            foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                var v4 = adapter.GetIPProperties().UnicastAddresses.FirstOrDefault(u => u.Address.AddressFamily == AddressFamily.InterNetwork);
                Assert.Equal(v4 == null ? "" : v4.Address.ToString(), CommChannelUtilities.GetIpV4AddressFromInterface(adapter));
                Assert.Equal(v4 == null ? "" : v4.IPv4Mask.ToString(), CommChannelUtilities.GetNetMaskFromInterface(adapter));
                Assert.Equal(v4 == null ? 0 : v4.IPv4Mask.GetAddressBytes().Sum(b => Convert.ToString(b, 2).Count(c => c == '1')), CommChannelUtilities.GetIpV4SubnetPrefixFromInterface(adapter));
                var v6 = adapter.GetIPProperties().UnicastAddresses.FirstOrDefault(u => u.Address.AddressFamily == AddressFamily.InterNetworkV6);
                Assert.Equal(v6 == null ? "" : v6.Address.ToString(), CommChannelUtilities.GetIpV6AddressFromInterface(adapter));
                Assert.Equal(adapter.GetIPProperties().DnsSuffix, CommChannelUtilities.GetDomainNameFromInterface(adapter));
            }
        }

        [Fact]
        public void GetInterfaceById_UnknownAdapter_GivesNull()
        {
            Assert.Null(CommChannelUtilities.GetInterfaceById(Guid.NewGuid()));
        }

        [Fact]
        public void GetGuidFromDeviceName_ReadsBareAndDeviceForms()
        {
            Guid id = Guid.NewGuid();
            Assert.True(CommChannelUtilities.GetGuidFromDeviceName(id.ToString(), out Guid bare));
            Assert.Equal(id, bare);
            Assert.True(CommChannelUtilities.GetGuidFromDeviceName(@"\DEVICE\{" + id + "}", out Guid device));
            Assert.Equal(id, device);
            Assert.False(CommChannelUtilities.GetGuidFromDeviceName(" ", out _));
            Assert.Throws<IndexOutOfRangeException>(() => CommChannelUtilities.GetGuidFromDeviceName(@"\DEVICE\nothing", out _));
        }
    }
}
