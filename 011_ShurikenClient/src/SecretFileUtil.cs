/*
 * Keeps a process-wide list of file paths, each tagged with a meeting id, and saves it as XML in
 * the TEMP directory so the list outlives the process. Add appends an entry. Delete and DeleteAll
 * remove files from disk and drop entries whose file is gone or was deleted. Each of these three
 * then rewrites the XML, and ReadAll reloads the list from it. Every public method holds the same
 * lock around the shared static list, and the private serialize helpers rely on their caller
 * holding it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ShurikenClient
{
    public class SecretFileUtil
    {

        /// <summary>
        /// One static list is shared by all callers, and ReadAll replaces it with a new instance.
        /// </summary>
        [XmlArrayItem(typeof(string))]
        private static List<FileInfo> SecretFiles = new List<FileInfo>();

        /// <summary>
        /// Guards both the in-memory list and the XML file, so a save never overlaps a change or a
        /// reload.
        /// </summary>
        private static object SecretFilesLock = new Object();

        public class FileInfo
        {
            public string FilePath
            {
                get;
                set;
            }
            public string MeetingId
            {
                get;
                set;
            }
            public FileInfo(string path, string id)
            {
                this.FilePath = path;
                this.MeetingId = id;
            }
            /// <summary>
            /// XmlSerializer needs this parameterless constructor to create entries when reading
            /// the XML back.
            /// </summary>
            public FileInfo()
            {
                this.FilePath = "";
                this.MeetingId = "";
            }
        }

        public static void Add(string filePath, string meetingId)
        {
            lock (SecretFilesLock)
            {
                SecretFiles.Add(new FileInfo(filePath, meetingId));
                // Saving after each add keeps the XML file in step with the list.
                SerializeList();
            }
        }

        public static void DeleteAll()
        {
            ShurikenClientApp.Log(Log.LogLevel.Debug, "File", "Delete all secret files.");
            lock (SecretFilesLock)
            {
                // The loop runs over a copy because entries are removed from SecretFiles inside
                // it, and changing a list while enumerating it throws.
                List<FileInfo> tmp = new List<FileInfo>(SecretFiles);
                foreach (FileInfo i in tmp)
                {
                    if (System.IO.File.Exists(i.FilePath))
                    {
                        try
                        {
                            System.IO.File.Delete(i.FilePath);
                            // The entry is removed only after the delete succeeds; on failure it
                            // stays listed, so a later call tries again.
                            SecretFiles.Remove(i);
                        }
                        catch (Exception)
                        {
                            ShurikenClientApp.Log(Log.LogLevel.Debug, "File", "Failure to auto delete: " + i.FilePath);
                        }
                    }
                    else
                    {
                        // The file is already gone, so only the entry is dropped.
                        SecretFiles.Remove(i);
                    }
                }
                SerializeList();
            }
        }

        public static void Delete(string meetingId)
        {
            // A null or empty id returns at once, leaving the list and the XML file untouched.
            if (meetingId == null || meetingId.Length == 0)
            {
                return;
            }
            ShurikenClientApp.Log(Log.LogLevel.Debug, "File", "Delete secret files which id is " + meetingId);
            lock (SecretFilesLock)
            {
                List<FileInfo> tmp = new List<FileInfo>(SecretFiles);
                foreach (FileInfo i in tmp)
                {
                    if (System.IO.File.Exists(i.FilePath))
                    {
                        // Only files of the given meeting are deleted; files of other meetings stay
                        // listed.
                        if (meetingId.Equals(i.MeetingId))
                        {
                            try
                            {
                                System.IO.File.Delete(i.FilePath);
                                SecretFiles.Remove(i);
                            }
                            catch (Exception)
                            {
                                ShurikenClientApp.Log(Log.LogLevel.Debug, "File", "Failure to auto delete: " + i.FilePath);
                            }
                        }
                    }
                    else
                    {
                        // Any listed path that no longer exists is dropped here, whatever its
                        // meeting id.
                        SecretFiles.Remove(i);
                    }
                }
                SerializeList();
            }
        }

        public static void ReadAll()
        {
            lock (SecretFilesLock)
            {
                DeserializeList();
            }
        }

        static void SerializeList()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<FileInfo>));

            // FileMode.Create truncates an existing file, so the XML holds exactly the current
            // list; an empty list still writes a file.
            using (FileStream fileStream = new FileStream(GetSaveFilePath(), FileMode.Create))
            {
                serializer.Serialize(fileStream, SecretFiles);
            }
        }

        static void DeserializeList()
        {
            string path = GetSaveFilePath();
            // With no saved file, the list in memory is kept as it is.
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                var serializer = new XmlSerializer(typeof(List<FileInfo>));
                using (var fileStream = new FileStream(path, FileMode.Open))
                {
                    SecretFiles = (List<FileInfo>)serializer.Deserialize(fileStream);
                }
            }
            catch (InvalidCastException)
            {
                // The saved XML could not be read as a list, so it is replaced with an empty list
                // and the file is removed.
                SecretFiles = new List<FileInfo>();
                File.Delete(path);
            }
            catch (InvalidOperationException)
            {
                SecretFiles = new List<FileInfo>();
                File.Delete(path);
            }
        }

        static string GetSaveFilePath()
        {
            // An unset TEMP concatenates as empty, which leaves just the separator followed by the
            // file name.
            return System.Environment.GetEnvironmentVariable("TEMP") + Path.DirectorySeparatorChar + "tdlscrt.xml";
        }

    }
}
