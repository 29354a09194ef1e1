using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace ShurikenClient
{
    /// <summary>What the client does with a file by its type: preview, paste, replace, and its shell icon.</summary>
    public static class MIMETypes
    {
        public enum ICON_SIZE
        {
            PIXELS_48,
            PIXELS_256,
        }

        /// <summary>JPEG, PNG and TIFF files are shown as images.</summary>
        public static bool IsImageType(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;
            MimeType type = ShurikenMetaData.GetMimeType(fileName);
            return type == MimeType.JPEG || type == MimeType.PNG || type == MimeType.TIFF;
        }

        /// <summary>Only an image can be pasted into the pen software's page.</summary>
        public static bool CanPaste(string fileName)
        {
            return IsImageType(fileName);
        }

        /// <summary>An image or a PDF can replace the pen software's document.</summary>
        public static bool CanReplace(string fileName)
        {
            return IsImageType(fileName) || (!string.IsNullOrEmpty(fileName) && ShurikenMetaData.GetMimeType(fileName) == MimeType.PDF);
        }

        /// <summary>The shell icon of the file's type at the size asked; null when there is none (no shell).</summary>
        public static BitmapSource getFileIconImage(string fileName, ICON_SIZE size, bool isFolder)
        {
            try
            {
                var info = new SHFILEINFO();
                uint flags = SHGFI_ICON | SHGFI_LARGEICON | SHGFI_USEFILEATTRIBUTES;
                uint attributes = isFolder ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL;
                if (SHGetFileInfo(fileName, attributes, ref info, (uint)Marshal.SizeOf(info), flags) == IntPtr.Zero || info.hIcon == IntPtr.Zero)
                    return null;
                try
                {
                    int pixels = size == ICON_SIZE.PIXELS_256 ? 256 : 48;
                    BitmapSource icon = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(pixels, pixels));
                    icon.Freeze();
                    return icon;
                }
                finally
                {
                    DestroyIcon(info.hIcon);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private const uint SHGFI_ICON = 0x100, SHGFI_LARGEICON = 0x0, SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10, FILE_ATTRIBUTE_NORMAL = 0x80;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);
    }
}
