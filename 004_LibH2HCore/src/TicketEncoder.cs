using System;

namespace LibH2HCore
{
    /// <summary>
    /// The H2H message line: the data type, the file name and the data, separated by tabs.
    /// Neither field may hold a tab or a line break; binary data travels as Base64.
    /// </summary>
    public static class TicketEncoder
    {
        public enum DataType
        {
            /// <summary>viewer → host: connect, data = connection ID</summary>
            CONNECT,
            /// <summary>host → viewer: connection ID accepted</summary>
            CONNECT_OK,
            /// <summary>host → viewer: connection refused, data = H2HRET code</summary>
            CONNECT_NG,
            /// <summary>host → viewer: screen image, fileName = image name, data = Base64 PNG</summary>
            SCREEN,
            /// <summary>viewer → host: ask for access control</summary>
            ACL_REQUEST,
            /// <summary>viewer → host: cancel a pending access request</summary>
            ACL_CANCEL,
            /// <summary>host → viewer: access control given</summary>
            ACL_GIVE,
            /// <summary>host → viewer: access control refused</summary>
            ACL_REFUSE,
            /// <summary>viewer → host: give access control back</summary>
            ACL_RELEASE,
            /// <summary>either side: the connection ends</summary>
            DISCONNECT,
        }

        private const char SEPARATOR = '\t';

        /// <summary>One message line; null when the type is unknown or a field can't be put on one line.</summary>
        public static string MakeMessage(DataType type, string fileName, string data)
        {
            if (!Enum.IsDefined(typeof(DataType), type))
                return null;
            fileName = fileName ?? "";
            data = data ?? "";
            char[] forbidden = { SEPARATOR, '\r', '\n' };
            if (fileName.IndexOfAny(forbidden) >= 0 || data.IndexOfAny(forbidden) >= 0)
                return null;
            return type.ToString() + SEPARATOR + fileName + SEPARATOR + data;
        }

        /// <summary>Reads a line made by MakeMessage; false when it isn't one.</summary>
        public static bool ParseMessage(string line, out DataType type, out string fileName, out string data)
        {
            type = default(DataType);
            fileName = null;
            data = null;
            string[] fields = line?.Split(SEPARATOR);
            if (fields == null || fields.Length != 3 || !Enum.TryParse(fields[0], false, out type) || !Enum.IsDefined(typeof(DataType), type))
                return false;
            fileName = fields[1];
            data = fields[2];
            return true;
        }
    }
}
