/*
 * Keeps an observable list of documents in memory and mirrors it to an XML file. The constructor
 * picks the file location from the license type, loads any saved list, then subscribes to change
 * notifications, so later inserts, replacements, removals and clears rewrite the whole file.
 * Lookups and edits hold a shared lock while they walk or change the list, and new documents go to
 * the front. A static helper deletes the saved file for the current license type without needing
 * an instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

namespace Shuriken
{
    /// <summary>
    /// Mange shuriken Document
    /// </summary>
    public class ShurikenDocumentManager
    {
        /// <summary>
        /// Save file name
        /// </summary>
        private const string TEMP_FILE_NAME = "tdldocs.xml";

        /// <summary>
        /// Flg wether Michigan2 mode
        /// </summary>
        private bool IsMichigan2;

        /// <summary>
        /// The documents
        /// </summary>
        [XmlArrayItem(typeof(string))]
        private ObservableCollection<ShurikenDocument> Documents = new ObservableCollection<ShurikenDocument>();

        /// <summary>
        /// Lock Documents
        /// </summary>
        private object LockDocuments = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        public ShurikenDocumentManager()
        {
            // The flag is read once here and used for every later save and load, so a license type
            // change after construction does not move the file.
            IsMichigan2 = (LKCUtil.GetLicensesType() == (int)RemoteLicenseType.DocumentLink);
            // Loading must come before the subscription below, because DeserializeList may replace
            // the Documents reference, and a handler attached earlier would stay on the discarded
            // collection.
            DeserializeList();
            // From here on, each collection change writes the file synchronously, while the caller
            // still holds LockDocuments.
            Documents.CollectionChanged += DocumentsChanged;
        }

        /// <summary>
        /// Get all documents
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<ShurikenDocument> GetShurikenDocuments()
        {
            // Hands out the live collection, so callers that change it skip LockDocuments but
            // still trigger a save.
            return Documents;
        }

        /// <summary>
        /// Get shuriken document by identifier
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public ShurikenDocument GetShurikenDocument(string identifier)
        {
            ShurikenDocument returnDoc = null;

            lock (LockDocuments)
            {
                // A linear scan where the first identifier match wins; null is returned when
                // nothing matches.
                foreach (ShurikenDocument doc in Documents)
                {
                    if (doc.Identifier.Equals(identifier))
                    {
                        returnDoc = doc;
                        break;
                    }
                }
            }

            return returnDoc;
        }

        /// <summary>
        /// Get shuriken document by filename
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public ShurikenDocument GetShurikenDocumentByName(string fileName)
        {
            ShurikenDocument returnDoc = null;

            lock (LockDocuments)
            {
                foreach (ShurikenDocument doc in Documents)
                {
                    if (doc.FileName.Equals(fileName))
                    {
                        returnDoc = doc;
                        break;
                    }
                }
            }

            return returnDoc;
        }

        /// <summary>
        /// Add Shuriken document
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public bool AddShurikenDocument(ShurikenDocument doc)
        {
            lock (LockDocuments)
            {
                // A document already present returns false, leaving the list and the file
                // untouched.
                if (Documents.Contains(doc)) { return false; }

                Documents.Insert(0, doc);
            }

            return true;
        }

        /// <summary>
        /// Add Shuriken document list
        /// </summary>
        /// <param name="docs"></param>
        /// <returns></returns>
        public bool AddShurikenDocument(ShurikenDocument[] docs)
        {
            bool ret = false;

            lock (LockDocuments)
            {
                // Each new document is inserted at index 0 in turn, so the batch ends up reversed
                // at the head: [A, B] gives a list starting B, A. Duplicates within the array are
                // skipped after the first, each insert writes the file once, and true means at
                // least one was added.
                foreach (ShurikenDocument doc in docs)
                {
                    if (!Documents.Contains(doc))
                    {
                        Documents.Insert(0, doc);
                        ret = true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Update Shuriken Document
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public bool UpdateShurikenDocument(ShurikenDocument doc)
        {
            bool ret = false;

            lock (LockDocuments)
            {
                foreach (ShurikenDocument savedDoc in Documents)
                {
                    // Matches by identifier rather than object equality. The break right after the
                    // edit keeps the foreach from advancing over the changed collection.
                    if (savedDoc.Identifier.Equals(doc.Identifier))
                    {
                        int idx = Documents.IndexOf(savedDoc);
                        // Removing and reinserting at the same index keeps the document's
                        // position, but it raises two change events. The file is therefore written
                        // twice, first without the document.
                        Documents.RemoveAt(idx);
                        Documents.Insert(idx, doc);
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Clear all documents
        /// </summary>
        /// <returns></returns>
        public bool ClearShurikenDocuments()
        {
            lock (LockDocuments)
            {
                // Clear raises a reset event, so the file is rewritten holding an empty list.
                Documents.Clear();
            }

            return true;
        }

        /// <summary>
        /// Remove shuriken document
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public bool RemoveShurikenDocument(string identifier)
        {
            // Returns false when no stored document has this identifier.
            ShurikenDocument doc = GetShurikenDocument(identifier);
            return doc == null ? false : RemoveShurikenDocument(doc);
        }

        /// <summary>
        /// Remove Shuriken Document
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public bool RemoveShurikenDocument(ShurikenDocument doc)
        {
            lock (LockDocuments)
            {
                // Remove alone would also return false for an absent document.
                if (!Documents.Contains(doc)) { return false; }
                return Documents.Remove(doc);
            }
        }

        /// <summary>
        /// Hanle Document event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DocumentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Ignores which change happened and always rewrites the entire list.
            SerializeList();
        }

        /// <summary>
        /// Write document list to file
        /// </summary>
        public void SerializeList()
        {
            XmlSerializer xs = new XmlSerializer(typeof(ObservableCollection<ShurikenDocument>));
            // FileMode.Create truncates an existing file, so the file holds only the current list.
            using (FileStream wr = new FileStream(GetSaveFilePath(), FileMode.Create))
            {
                xs.Serialize(wr, Documents);
            }
        }

        /// <summary>
        /// Read document list from file
        /// </summary>
        private void DeserializeList()
        {
            String path = GetSaveFilePath();

            // Without a file, Documents stays the empty collection from its field initializer.
            if (!File.Exists(path)) { return; }

            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(ObservableCollection<ShurikenDocument>));
                using (FileStream rd = new FileStream(path, FileMode.Open))
                {
                    // Replaces the field's collection object, which is why the constructor
                    // subscribes only afterwards.
                    Documents = (ObservableCollection<ShurikenDocument>)xs.Deserialize(rd);
                }
            }
            catch (System.InvalidCastException)
            {
                // Unreadable or wrongly typed content is dropped and its file deleted, so the next
                // start does not fail on it again. The next change writes a fresh file, while I/O
                // errors opening the file propagate out of the constructor.
                Documents = new ObservableCollection<ShurikenDocument>();
                File.Delete(path);
            }
            catch (System.InvalidOperationException)
            {
                Documents = new ObservableCollection<ShurikenDocument>();
                File.Delete(path);
            }
        }

        /// <summary>
        /// Get save file path
        /// </summary>
        /// <returns></returns>
        private String GetSaveFilePath()
        {
            return GetSaveFilePath(IsMichigan2);
        }

        /// <summary>
        /// Get save file path
        /// </summary>
        /// <param name="michigan2"></param>
        /// <returns></returns>
        private static String GetSaveFilePath(bool michigan2)
        {
            String path = "";

            if (michigan2)
            {
                // In DocumentLink mode the list lives in the settings folder.
                path = Path.Combine(SettingsUtils.GetSettingFolderPath(), TEMP_FILE_NAME);
            }
            else
            {
                // Otherwise the list lives in the folder named by the TEMP environment variable.
                path = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), TEMP_FILE_NAME);
            }

            return path;
        }

        /// <summary>
        /// Remove Save Files
        /// </summary>
        /// <returns></returns>
        public static bool RemoveSaveFile()
        {
            bool ret = true;
            // Works out the license type afresh, since no instance flag is available in a static
            // method.
            String path = GetSaveFilePath(LKCUtil.GetLicensesType() == (int)RemoteLicenseType.DocumentLink);

            try
            {
                // File.Delete does not throw for a missing file, so that case still returns true,
                // and any exception such as denied access returns false.
                File.Delete(path);
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }
    }
}
