using System;
using System.IO;
using CpcpAPI;

namespace Shuriken
{
    /// <summary>
    /// Document Sender
    /// </summary>
    class ShurikenDocumentSender
    {
        /// <summary>
        /// Destination User
        /// </summary>
        public User User { get; private set; }
        /// <summary>
        /// Sending Document
        /// </summary>
        public ShurikenDocument Document { get; private set; }
        /// <summary>
        /// Send document's metadata
        /// </summary>
        public ShurikenMetaData MetaData { get; private set; }
        /// <summary>
        /// File IO delegates
        /// </summary>
        public ShurikenCpcpFileIoDelegates Delegates { get; set; }
        /// <summary>
        /// Reserved FileDescription
        /// </summary>
        public FileDescription FileDescription { get; set; }
        /// <summary>
        /// Request identifier
        /// </summary>
        public Int64 RequestIdentifier { get; set; }

        /// <summary>
        /// Create new sender
        /// </summary>
        /// <param name="user"></param>
        /// <param name="document"></param>
        /// <param name="metadata"></param>
        /// <param name="delegates"></param>
        /// <param name="fileDescription"></param>
        /// <param name="identifier"></param>
        public ShurikenDocumentSender(User user, ShurikenDocument document, ShurikenMetaData metadata, ShurikenCpcpFileIoDelegates delegates,
            FileDescription fileDescription, Int64 identifier)
        {
            this.User = user;
            this.Document = document;
            this.MetaData = metadata;
            this.Delegates = delegates;
            this.FileDescription = fileDescription;
            this.RequestIdentifier = identifier;
        }

        /// <summary>
        /// Reserve document sending
        /// </summary>
        /// <param name="user"></param>
        /// <param name="document"></param>
        /// <param name="metadata"></param>
        /// <param name="delegates"></param>
        /// <returns></returns>
        public static ShurikenDocumentSender ReserveSendingDocument(User user, ShurikenDocument document, ShurikenMetaData metadata,
            ShurikenCpcpFileIoDelegates delegates)
        {
            // A reservation has no FileDescription and uses -1 as its RequestIdentifier; callers
            // fill both through the public setters once the transfer is actually started.
            return new ShurikenDocumentSender(user, document, metadata, delegates, null, -1);
        }

        /// <summary>
        /// Logging reads User.NickName and info.info.filename before the null check on Delegates,
        /// so a null User or info throws even when no handler is set.
        /// </summary>
        public void SendFileComplete(FileStatusInfo info)
        {
            ShurikenApp.Log(LogLevel.Verbose, "File", "Document sent to " + User.NickName + ": " + info.info.filename);
            // The callbacks receive Document.TemporaryFilePath rather than the original file name,
            // so handlers can match the event to the file that was actually transferred.
            if (Delegates != null && Delegates.FileIoCompleteEvent != null) { Delegates.FileIoCompleteEvent(User, Document.TemporaryFilePath, info); }
        }

        public void SendFileError(FileStatusInfo info)
        {
            ShurikenApp.Log(LogLevel.Verbose, "File", "Error sending document to " + User.NickName + ": " + info.info.filename);
            if (Delegates != null && Delegates.FileIoErrorEvent != null) { Delegates.FileIoErrorEvent(User, Document.TemporaryFilePath, info); }
        }

        /// <summary>
        /// Progress is not logged, unlike completion and errors, because it may arrive many times
        /// for a single transfer.
        /// </summary>
        public void SendFileProgress(FileStatusInfo info)
        {
            if (Delegates != null && Delegates.FileIoProgressEvent != null) { Delegates.FileIoProgressEvent(User, Document.TemporaryFilePath, info); }
        }
    }
}
