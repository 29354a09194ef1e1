using System;
using CpcpAPI;

namespace Shuriken
{
    public enum LogLevel
    {
        Debug,
        Verbose,
        Info,
        Warning,
        Error,
    }

    /// <summary>The UI languages, as CultureResources converts them from and to the registry's codes.</summary>
    public enum Language
    {
        Unknown,
        Ja,
        En,
        Zh,
        Ru,
        Es,
        Fr,
        De,
        It,
        Nl,
        Pt,
        Tw,
    }

    /// <summary>The licence types of the remote functions, as LKCUtil gives them.</summary>
    public enum RemoteLicenseType
    {
        None = 0,
        DocumentLink = LKCUtil.Michigan2,
    }

    /// <summary>A client user as the host lists it.</summary>
    public class User
    {
        /// <summary>The client's CPCP application handle.</summary>
        public string ClientHandle { get; set; }

        public string NickName { get; set; }

        /// <summary>The same value as NickName (the connection request window binds this name).</summary>
        public string UserName
        {
            get { return NickName; }
            set { NickName = value; }
        }

        /// <summary>The client program's version.</summary>
        public string Version { get; set; }

        /// <summary>True while the client is logged on.</summary>
        public bool LogonUser { get; set; }

        /// <summary>Chosen as a receiver in the send window.</summary>
        public bool IsSelected { get; set; }
    }

    /// <summary>A document the host shares with its clients.</summary>
    public class ShurikenDocument
    {
        public string Identifier { get; set; }
        public string FileName { get; set; }
        public string TemporaryFilePath { get; set; }
        /// <summary>Counts the document's versions (sent as x-shuriken-document=id,revision).</summary>
        public int Revision { get; set; }
    }

    public delegate void ShurikenCpcpFileIoEventHandler(User user, string path, FileStatusInfo info);

    /// <summary>The host's callbacks of one transfer to a user.</summary>
    public class ShurikenCpcpFileIoDelegates
    {
        public ShurikenCpcpFileIoEventHandler FileIoCompleteEvent { get; set; }
        public ShurikenCpcpFileIoEventHandler FileIoErrorEvent { get; set; }
        public ShurikenCpcpFileIoEventHandler FileIoProgressEvent { get; set; }
    }
}
