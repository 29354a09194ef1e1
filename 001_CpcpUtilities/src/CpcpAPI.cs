using System;

namespace CpcpAPI
{
    /// <summary>Which communication channels a session may use.</summary>
    public enum CommChannelSelectionType
    {
        Automatic,
        Wired,
        Wireless,
        OneOf,
        Serial,
        Wwan,
        LE,
        WiredFlightMode,
        WirelessFlightMode,
        BothFlightMode
    }

    /// <summary>The kind of one communication channel (network adapter).</summary>
    public enum CommChannelType
    {
        None,
        Wired,
        Wireless,
        Serial,
        Wwan,
        LE,
        WiredFlightMode,
        WirelessFlightMode
    }

    /// <summary>A file offered for transfer.</summary>
    public class FileDescription
    {
        public string filename;
        public string identifier;
        public long filesize;
    }

    /// <summary>The state of one file transfer.</summary>
    public class FileStatusInfo
    {
        public FileDescription info;
        public long kBytesTransferred;
        public int status;
    }

    /// <summary>What a peer application tells about itself.</summary>
    public class ApplicationMetadata
    {
        public string customDeviceName;
        public string customMetadata;
    }

    /// <summary>A failure of a CPCP call.</summary>
    public class CpcpException : Exception
    {
        public CpcpException(string message) : base(message) { }
        public CpcpException(string message, Exception inner) : base(message, inner) { }
    }
}
