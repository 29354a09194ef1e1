// Stand-in for LibDocManager's document picker (FormSelectDocumentEx), a library not served by any
// registry: it picks a file with the standard open-file dialog, and the file is its own archive.
using System.Windows.Forms;

namespace LibDocManager
{
    public class FormSelectDocumentEx
    {
        /// <summary>A picked document: the path shown and the path of the file to send.</summary>
        public class SelectFileInfo
        {
            private readonly string m_fullPath;
            private readonly string m_archivePath;

            public SelectFileInfo(string fullPath, string archivePath)
            {
                m_fullPath = fullPath;
                m_archivePath = archivePath;
            }

            public string getFullPath()
            {
                return m_fullPath;
            }

            public string getArchivePath()
            {
                return m_archivePath;
            }
        }

        /// <summary>Lets the user pick a document; null when cancelled.</summary>
        public static SelectFileInfo SelectDocument(IWin32Window owner, string title, string filter, string initialDirectory)
        {
            using (var dialog = new OpenFileDialog { Title = title, Filter = filter, InitialDirectory = initialDirectory })
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return null;
                return new SelectFileInfo(dialog.FileName, dialog.FileName);
            }
        }
    }
}
