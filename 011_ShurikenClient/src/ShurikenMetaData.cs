/*
 * Builds and reads a Content-type line that carries a MIME type plus extra parameters: type,
 * action, camera-scan parameters, preset avatar and cursor ids, and a document identifier with its
 * revision. Each enum becomes text by using its integer value as an index into the matching static
 * string array. It is read back by searching that array and casting the found index, so enum order
 * and array order must stay in step. Instances are immutable: ToString writes the line, and the
 * static Parse scans CRLF-separated text for the first such line it can read. GetMimeType
 * separately picks a MimeType from a file name's extension.
 */
using System;
using System.Linq;
using System.Text;

namespace ShurikenClient
{
    public class ShurikenMetaData
    {
        /// <summary>
        /// Position i holds the text for the MimeType whose integer value is i, because ToString
        /// indexes by value and getMimeType casts the found index back; a new type must go into
        /// both the enum and this array at the same position.
        /// </summary>
        private static string[] MimeTypeStrings = 
        {
            "application/x-shuriken-device-protocol",
            "image/jpeg",
            "image/png",
            "image/tiff",
            "application/pdf",
            "application/msword",
            "application/vnd.ms-excel",
            "application/mspowerpoint",
            "application/octet-stream",
        };

        /// <summary>
        /// Parameter keys are written as they stand and matched with an ordinal, case-insensitive
        /// comparison when parsing.
        /// </summary>
        private static string ShurikenTypeKeyString = "x-shuriken-type";
        /// <summary>
        /// Follows the same index-equals-enum-value rule as MimeTypeStrings, for XShurikenType.
        /// </summary>
        private static string[] ShurikenTypeStrings =
        {
            "avatar", "secret-file"
        };

        private static string ShurikenActionKeyString = "x-shuriken-action";
        /// <summary>
        /// Follows the same index-equals-enum-value rule, for XShurikenAction.
        /// </summary>
        private static string[] ShurikenActionStrings =
        {
            "paste", "insert", "upload", "quick"
        };

        /// <summary>
        /// Its value is the ScanByCameraParams entries joined by commas; parsing splits on commas
        /// and trims each entry.
        /// </summary>
        private static string ShurikenScanByCameraParamsKeyString = "x-shuriken-sbc-params";

        private static string ShurikenPresetAvatarKeyString = "x-shuriken-preset-avatar";

        private static string ShurikenPresetCursorKeyString = "x-shuriken-preset-cursor";

        /// <summary>
        /// Its value is written as the identifier, a comma, then the revision.
        /// </summary>
        private static string ShurikenDocumentKeyString = "x-shuriken-document";

        public readonly MimeType MimeType;
        public readonly XShurikenType ShurikenType;
        public readonly XShurikenAction ShurikenAction;
        /// <summary>
        /// Null leaves the parameter out of the line; constructors that don't take it leave it
        /// null.
        /// </summary>
        public readonly string[] ScanByCameraParams;
        /// <summary>
        /// Written only when above zero and only when the type is AVATAR; zero, the default from
        /// constructors that don't take it, means none.
        /// </summary>
        public readonly int PresetAvatarId;
        public readonly int PresetCursorId;
        /// <summary>
        /// Null leaves out the document parameter, and DocumentRevision is then not written either.
        /// </summary>
        public readonly string DocumentIdentifier;
        public readonly int DocumentRevision;

        /// <summary>
        /// With type and action NONE and every other field at its default, ToString writes only the
        /// Content-type value.
        /// </summary>
        public ShurikenMetaData(MimeType mimeType)
        {
            MimeType = mimeType;
            ShurikenType = XShurikenType.NONE;
            ShurikenAction = XShurikenAction.NONE;
            DocumentIdentifier = null;
            DocumentRevision = 0;
        }

        public ShurikenMetaData(MimeType mimeType, XShurikenType shurikenType, XShurikenAction shurikenAction)
        {
            MimeType = mimeType;
            ShurikenType = shurikenType;
            ShurikenAction = shurikenAction;
            DocumentIdentifier = null;
            DocumentRevision = 0;
        }

        public ShurikenMetaData(MimeType mimeType, XShurikenType shurikenType, XShurikenAction shurikenAction, string[] scanByCameraParams)
        {
            MimeType = mimeType;
            ShurikenType = shurikenType;
            ShurikenAction = shurikenAction;
            ScanByCameraParams = scanByCameraParams;
            DocumentIdentifier = null;
            DocumentRevision = 0;
        }

        public ShurikenMetaData(MimeType mimeType, XShurikenType shurikenType,
                XShurikenAction shurikenAction, string[] scanByCameraParams,
                int presetAvatarId, int presetCursorId)
        {
            MimeType = mimeType;
            ShurikenType = shurikenType;
            ShurikenAction = shurikenAction;
            ScanByCameraParams = scanByCameraParams;
            PresetAvatarId = presetAvatarId;
            PresetCursorId = presetCursorId;
            DocumentIdentifier = null;
            DocumentRevision = 0;
        }

        /// <summary>
        /// Leaves ScanByCameraParams null and both preset ids at zero.
        /// </summary>
        public ShurikenMetaData(MimeType mimeType, XShurikenType shurikenType,
                XShurikenAction shurikenAction, string documentIdentifier, int documentRevision)
        {
            MimeType = mimeType;
            ShurikenType = shurikenType;
            ShurikenAction = shurikenAction;
            DocumentIdentifier = documentIdentifier;
            DocumentRevision = documentRevision;
        }

        public ShurikenMetaData(MimeType mimeType, XShurikenType shurikenType,
                XShurikenAction shurikenAction, string[] scanByCameraParams,
                int presetAvatarId, int presetCursorId,
                string documentIdentifier, int documentRevision)
        {
            MimeType = mimeType;
            ShurikenType = shurikenType;
            ShurikenAction = shurikenAction;
            ScanByCameraParams = scanByCameraParams;
            PresetAvatarId = presetAvatarId;
            PresetCursorId = presetCursorId;
            DocumentIdentifier = documentIdentifier;
            DocumentRevision = documentRevision;
        }

        // フォーマット通りの Content-type 行を出力します。
        public override string ToString()
        {
            // The header is followed by one space, which Parse tolerates because it trims each
            // segment.
            StringBuilder sb = new StringBuilder("Content-type: ");

            // NONE has no text of its own here, so it is written as the BINARY string; a parsed
            // result never holds NONE, because Parse rejects it.
            if (MimeType == MimeType.NONE)
            {
                sb.Append(MimeTypeStrings[(int)MimeType.BINARY]);
            }
            else
            {
                sb.Append(MimeTypeStrings[(int)MimeType]);
            }


            if (ShurikenType != XShurikenType.NONE)
            {
                sb.Append(';');
                sb.Append(ShurikenTypeKeyString);
                sb.Append('=');
                sb.Append(ShurikenTypeStrings[(int)ShurikenType]);

                // Preset ids are written only under the AVATAR type, although Parse reads them
                // whatever the type is.
                if (ShurikenType == XShurikenType.AVATAR)
                {
                    if (PresetAvatarId > 0)
                    {
                        sb.Append(';');
                        sb.Append(ShurikenPresetAvatarKeyString);
                        sb.Append('=');
                        sb.Append(PresetAvatarId);
                    }
                    if (PresetCursorId > 0)
                    {
                        sb.Append(';');
                        sb.Append(ShurikenPresetCursorKeyString);
                        sb.Append('=');
                        sb.Append(PresetCursorId);
                    }
                }
            }

            if (ShurikenAction != XShurikenAction.NONE)
            {
                sb.Append(';');
                sb.Append(ShurikenActionKeyString);
                sb.Append('=');
                sb.Append(ShurikenActionStrings[(int)ShurikenAction]);
            }

            // An empty array still writes the key, with an empty value after the '='.
            if (ScanByCameraParams != null)
            {
                sb.Append(';');
                sb.Append(ShurikenScanByCameraParamsKeyString);
                sb.Append('=');
                sb.Append(String.Join(",", ScanByCameraParams));
            }

            // Parse reads this back only when the value holds exactly one comma, so an identifier
            // containing a comma is not recovered.
            if (DocumentIdentifier != null)
            {
                sb.Append(';');
                sb.Append(ShurikenDocumentKeyString);
                sb.Append('=');
                sb.Append(DocumentIdentifier);
                sb.Append(',');
                sb.Append(DocumentRevision);
            }
            return sb.ToString();
        }

        // Content-type 行が見つからない、または MimeType が読み取れなければ null を返す。
        public static ShurikenMetaData Parse(string metadata)
        {
            if (metadata == null)
            {
                return null;
            }

            // Only CRLF separates lines; lines ending in a bare LF are not split apart here.
            foreach (string oneline in metadata.Split(new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries))
            {
                int index = oneline.IndexOf(':');

                // A line with no colon, or whose first colon is its last character, is skipped.
                if (index != -1 && index != oneline.Length - 1)
                {
                    MimeType mimeType = MimeType.NONE;
                    // The key is not trimmed, so a space before the colon stops it from matching
                    // Content-type.
                    string key = oneline.Substring(0, index);

                    if (String.Equals(key, "Content-type", StringComparison.OrdinalIgnoreCase))
                    {
                        // Example: " image/png; x-shuriken-preset-avatar=3" splits into "
                        // image/png", which sets the MIME type, and " x-shuriken-preset-avatar=3",
                        // which is read as a key/value pair.
                        string[] mimeTypeMetaData = oneline.Substring(index + 1).Split(';');

                        XShurikenType type = XShurikenType.NONE;
                        XShurikenAction action = XShurikenAction.NONE;
                        string[] sbcParams = null;
                        int presetAvatarId = 0;
                        int presetCursorId = 0;
                        string documentIdentifier = null;
                        int documentRevision = 0;

                        foreach (var keyvalue in mimeTypeMetaData)
                        {
                            // Splitting at the first '=' only keeps any further '=' characters
                            // inside the value.
                            string[] keyvaluearray = keyvalue.Split(new char[]{'='}, 2);

                            if (keyvaluearray.Length == 1)
                            {
                                // An unknown non-empty type becomes BINARY. An empty segment, as
                                // after "image/png;", leaves the type as it is.
                                if (keyvaluearray[0].Trim().Length > 0)
                                {
                                    // A later bare segment replaces an earlier one, so the last
                                    // MIME type on the line wins.
                                    mimeType = getMimeType(keyvaluearray[0].Trim());
                                }
                            }
                            else
                            {
                                string keycand = keyvaluearray[0].Trim();
                                string valuecand = keyvaluearray[1].Trim();

                                // Unknown keys fall through every branch and are ignored; a
                                // repeated key overwrites the value set earlier.
                                if (String.Equals(ShurikenTypeKeyString, keycand, StringComparison.OrdinalIgnoreCase))
                                {
                                    // An unrecognised value yields NONE, which also clears a type
                                    // set by an earlier segment; the action branch behaves the
                                    // same way.
                                    type = getShurikenType(valuecand);
                                }
                                else if (String.Equals(ShurikenActionKeyString, keycand, StringComparison.OrdinalIgnoreCase))
                                {
                                    action = getShurikenAction(valuecand);
                                }
                                else if (String.Equals(ShurikenScanByCameraParamsKeyString, keycand, StringComparison.OrdinalIgnoreCase))
                                {
                                    sbcParams = valuecand.Split(new char[]{','});

                                    for (int i = 0; i < sbcParams.Length; ++i)
                                    {
                                        sbcParams[i] = sbcParams[i].Trim();
                                    }
                                }
                                else if (String.Equals(ShurikenPresetAvatarKeyString, keycand, StringComparison.OrdinalIgnoreCase))
                                {
                                    int tmpPresetAvatarId = 0;
                                    // Non-numeric, zero and negative values are ignored, leaving
                                    // any earlier accepted id in place; the cursor branch below
                                    // works the same way.
                                    if (Int32.TryParse(valuecand, out tmpPresetAvatarId))
                                    {
                                        if (tmpPresetAvatarId > 0)
                                        {
                                            presetAvatarId = tmpPresetAvatarId;
                                        }
                                    }
                                }
                                else if (String.Equals(ShurikenPresetCursorKeyString, keycand, StringComparison.OrdinalIgnoreCase))
                                {
                                    int tmpPresetCursorId = 0;
                                    if (Int32.TryParse(valuecand, out tmpPresetCursorId))
                                    {
                                        if (tmpPresetCursorId > 0)
                                        {
                                            presetCursorId = tmpPresetCursorId;
                                        }
                                    }
                                }
                                else if (String.Equals(ShurikenDocumentKeyString, keycand, StringComparison.OrdinalIgnoreCase))
                                {
                                    // The identifier part is kept untrimmed, while Int32.TryParse
                                    // accepts surrounding spaces in the revision part.
                                    string[] param = valuecand.Split(new char[]{','});

                                    if (param.Length == 2)
                                    {
                                        documentIdentifier = param[0];
                                        // If the revision is not a number, TryParse sets
                                        // documentRevision to 0, and the identifier is still kept.
                                        Int32.TryParse(param[1], out documentRevision);
                                    }
                                }
                            }
                        }

                        // A Content-type line with no MIME type segment is passed over, and the
                        // search goes on with later lines.
                        if (mimeType != MimeType.NONE)
                        {
                            // Parsing "image/png" yields the enum value 2, its array index, which
                            // ToString maps back to "image/png".
                            return new ShurikenMetaData(
                                    mimeType, type, action, sbcParams,
                                    presetAvatarId, presetCursorId,
                                    documentIdentifier, documentRevision);
                        }
                    }
                }
            }

            // Reached when no line gives a usable Content-type, which includes empty input.
            return null;
        }

        private static MimeType getMimeType(string value)
        {
            // Null or empty gives NONE; Parse never passes these, because it checks for a
            // non-empty trimmed segment first.
            if (value != null && value.Length > 0)
            {
                for (int i = 0; i < MimeTypeStrings.Length; ++i)
                {
                    if (String.Equals(MimeTypeStrings[i], value, StringComparison.OrdinalIgnoreCase))
                    {
                        // The array index becomes the enum value; matching ignores case, so
                        // "IMAGE/PNG" gives the same result as "image/png".
                        return (MimeType)i;
                    }
                }

                return MimeType.BINARY;
            }

            return MimeType.NONE;
        }

        /// <summary>
        /// Returns NONE for any text not in ShurikenTypeStrings, including null, since
        /// String.Equals with a null argument returns false.
        /// </summary>
        private static XShurikenType getShurikenType(string value)
        {
            for (int i = 0; i < ShurikenTypeStrings.Length; ++i)
            {
                if (String.Equals(ShurikenTypeStrings[i], value, StringComparison.OrdinalIgnoreCase))
                {
                    return (XShurikenType)i;
                }
            }

            return XShurikenType.NONE;
        }

        private static XShurikenAction getShurikenAction(string value)
        {
            for (int i = 0; i < ShurikenActionStrings.Length; ++i)
            {
                if (String.Equals(ShurikenActionStrings[i], value, StringComparison.OrdinalIgnoreCase))
                {
                    return (XShurikenAction)i;
                }
            }

            return XShurikenAction.NONE;
        }
        
        /// <summary>
        /// Lower-cases the text from the last dot onward and compares it with the known extensions.
        /// Example: "Report.DOCX" gives ".docx" and so MSWORD, "archive.tar.gz" gives ".gz" and so
        /// BINARY, and "README", which has no dot, returns BINARY at once.
        /// </summary>
        public static MimeType GetMimeType(string filename)
        {
            MimeType ret = MimeType.NONE;
            int pos = filename.LastIndexOf(".");
            if (pos < 0)
            {
                return MimeType.BINARY;
            }

            string fileExt = filename.ToLower().Substring(pos);

            if (fileExt.Equals(".jpg") || fileExt.Equals(".jpeg") || fileExt.Equals(".jpe") )
            {
                ret = MimeType.JPEG;
            }
            else if (fileExt.Equals(".png"))
            {
                ret = MimeType.PNG;
            }
            else if (fileExt.Equals(".tif") || fileExt.Equals(".tiff"))
            {
                ret = MimeType.TIFF;
            }
            else if (fileExt.Equals(".pdf"))
            {
                ret = MimeType.PDF;
            }
            else if (fileExt.Equals(".doc") || fileExt.Equals(".docx"))
            {
                ret = MimeType.MSWORD;
            }
            else if (fileExt.Equals(".xls") || fileExt.Equals(".xlsx"))
            {
                ret = MimeType.MSEXCEL;
            }
            else if (fileExt.Equals(".ppt") || fileExt.Equals(".pptx")) {
                ret = MimeType.MSPOWERPOINT;
            }
            else
            {
                ret = MimeType.BINARY;
            }

            return ret;
        }
        
    }
}
