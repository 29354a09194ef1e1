using System;
using System.IO;

namespace DataCabinetOnlineSDK
{
    /// <summary>The account DcoAccess logs in with, and what the server tells about it.</summary>
    public class DcoUser
    {
        public DcoUser()
        {
        }

        public DcoUser(string tenantID, string userID, string password)
        {
            TenantID = tenantID;
            UserID = userID;
            Password = password;
        }

        public string TenantID { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string sDeviceID { get; set; }
        public string sVendorKey { get; set; }
        public string UserName { get; set; }
        public bool IsAdministrator { get; set; }
        /// <summary>Auto log-out timer in minutes.</summary>
        public UInt64 interval { get; set; }
        public UInt64 queueCount { get; set; }
    }

    /// <summary>The tenant's storage figures, filled by DcoAccess.Capacity.</summary>
    public class DcoTenant
    {
        public UInt64 Capacity { get; set; }
        public UInt64 Used { get; set; }
    }

    /// <summary>One file part of a multipart upload.</summary>
    class UploadFile
    {
        public string Name { get; set; }
        public string Filename { get; set; }
        public string ContentType { get; set; }
        public Stream Stream { get; set; }
    }
}
