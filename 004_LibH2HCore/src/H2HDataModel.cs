using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LibH2HCore
{
    public class HostIpAddr
    {
        public String Name { get; set; }        //host name
        public String IpAddr { get; set; }      //ip address

        public HostIpAddr()
        {
            Name = null;
            IpAddr = null;
        }
        public HostIpAddr(string name, string ipAddr)
        {
            Name = name;
            IpAddr = ipAddr;
        }
    }

    public class HostInfo
    {
        public string   HostName    { get; set; }
        public int      ThumbnailID { get; set; }

        public HostInfo()
        {
            // Empty name and -1 mark a host with no name and no thumbnail chosen yet.
            HostName = "";
            ThumbnailID = -1;
        }
    }

    /// <summary>
    /// Clone is shallow, so a copy shares the same HostIpAddrList instance with the original.
    /// </summary>
    public class H2HSettings : ICloneable
    {
        public Object Clone()
        {
            // Adding or removing hosts on a clone also changes the original's list.
            return this.MemberwiseClone();
        }

        public bool   H2HOptionCheck		{ get; set; }     // false: do not use H2H, true: use H2H
        public int    H2HPortNumber			{ get; set; }     // port number of H2H
        /// <summary>
        /// False means the host list is built automatically, true means it is edited by hand.
        /// </summary>
        public bool   H2HTargertListEditFlag{ get; set; }     // flag of H2H list automatic (false) / manual (true) 

        public string H2HNetworkIFName      { get; set; }      // host-to-host LAN I/F --> デザリンググループIP確保用

        public TDLHostPinCodeType TDLHostPinCodeType    { get; set; }       // TDL動作Hostサーバ指定方法設定          
        public String TDLHostPinCode        { get; set; }           // TDL動作Hostサーバ指定方法(暗証番号)

        /// <summary>
        /// Created empty in the constructor so callers can add entries without a null check.
        /// </summary>
        public List<HostIpAddr> HostIpAddrList { get; set; }       // ホスト名を個別に設定したい場合はこのリストにデータを記入する
        public H2HSettings()
        {
            HostIpAddrList = new List<HostIpAddr>();
        }
    }

}
