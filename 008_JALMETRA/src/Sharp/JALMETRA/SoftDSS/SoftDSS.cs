/*
 * Wraps a native document-processing engine, reached through m_coreDLL and the Module1 native
 * calls, behind a managed settings and page-editing API. Most settings are stored in this object,
 * and each has its own Win32 critical section, which initCriticalSection allocates and
 * delCriticalSection frees. Other settings pass straight through to m_coreDLL. Setters check
 * ranges and, on a bad value, log the property name through m_coreDLL.Log and throw
 * SoftDSSException with SoftDSS_E_INVALID_PARAMS. The page operations (remove, move, copy, rotate)
 * all hold m_pcsIdRequest, validate job ids with checkAvailableJobId, cancel a job whose check
 * reports SoftDSS_E_TEMPFOLDER, and then hand the edit to m_coreDLL. Private helpers build the
 * language list, the version text and the wrapper/engine version-match flag, validate parameter
 * structs and format log dumps; both disposal paths end in clearSoftDSS.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Sharp.JALMETRA.SoftDSS
{
    /// <summary>
    ///     SoftDSS API基本クラス
    /// </summary>
    public partial class SoftDSS : ISoftDSS, IDisposable
    {
        #region フィールド
        /// <summary>
        /// Backing multicast delegate for the ProgressEventHandler event; the add and remove
        /// accessors change it under the instance lock, and raise_ProgressEventHandler reads it
        /// once into a local before invoking.
        /// </summary>
        private ProgressEventHandler m_progressHandler;
        /// <summary>
        /// Filled by makeSupportedLanguages from the engine's newline-separated list; when the
        /// engine returns an empty string it is not assigned there, yet the Language and
        /// LanguageSid setters call Exists on it unless m_fWrapperNoCheck is set, so it must exist
        /// before those setters run.
        /// </summary>
        private List<string> m_SupportedLanguages;

        /// <summary>
        /// Each _RTL_CRITICAL_SECTION pointer below guards the field declared right after it; the
        /// pointers refer to native memory from initCriticalSection and have to be released with
        /// delCriticalSection, never by the garbage collector.
        /// </summary>
        private unsafe _RTL_CRITICAL_SECTION* m_pcsLanguage;
        private string m_Language;

        private unsafe _RTL_CRITICAL_SECTION* m_pcsLanguageSid;
        private string m_LanguageSid;

        private unsafe _RTL_CRITICAL_SECTION* m_pcsCommonParams;
        private CommonParams m_CommonParams;

        /// <summary>
        /// Multi-line version text assembled by makeVersionInfo and returned by Version without any
        /// lock.
        /// </summary>
        private string m_Version;

        private unsafe _RTL_CRITICAL_SECTION* m_pcsUseManyCore;
        /// <summary>
        /// Read and written under m_pcsUseManyCore; the documented values are 0 and 1, but the
        /// setter stores any byte.
        /// </summary>
        private byte m_UseManyCore;

        private unsafe _RTL_CRITICAL_SECTION* m_pcsAppNumber;
        /// <summary>
        /// Kept in 1–30 by the AppNumber setter, which rejects anything else before storing.
        /// </summary>
        private byte m_AppNumber;

        private unsafe _RTL_CRITICAL_SECTION* m_pcsExtraSign;
        private uint m_ExtraSign;

        private unsafe _RTL_CRITICAL_SECTION* m_pcsPdfCreator;
        private string m_PdfCreator;

        private unsafe _RTL_CRITICAL_SECTION* m_pcsPdfProducer;
        private string m_PdfProducer;

        private unsafe _RTL_CRITICAL_SECTION* m_pcsModePdfCreationDate;
        private ModePdfCreationDateCode m_ModePdfCreationDate;

        /// <summary>
        /// Engine object behind most properties and all page operations; some members copy it to a
        /// local and throw SoftDSS_E_INVALID_PARAMS when it is null, others dereference it directly
        /// and so require it to be set.
        /// </summary>
        private CoreDLL m_coreDLL;
        /// <summary>
        /// When true, the Language, LanguageSid and Params setters store the value without any
        /// validation.
        /// </summary>
        private bool m_fWrapperNoCheck;
        /// <summary>
        /// Set by makeVersionInfo: true only when the three engine version strings agree with each
        /// other and with the wrapper assembly's file version.
        /// </summary>
        private bool m_fWrapperVersionCheck;
        private bool m_fDSSCoreCPUCheck;
        /// <summary>
        /// Gates UseManyProcess: with this false, only 0 can be written to that property.
        /// </summary>
        private bool m_NetFramework40Installed;
        /// <summary>
        /// Serialises every page operation, so job-id checks, cancellations and edits for different
        /// jobs never interleave.
        /// </summary>
        private unsafe _RTL_CRITICAL_SECTION* m_pcsIdRequest;
        private unsafe std.dl* m_pIdRequest;

        /// <summary>
        /// Extension lists for IsExtension, stored lower case with a leading dot; IsExtension
        /// lowercases only the candidate extension, so entries added here must be lower case as
        /// well or they can never match.
        /// </summary>
        private static string[] m_pdfList;
        private static string[] m_tifList;
        private static string[] m_jpgList;
        private static string[] m_txtList;
        private static string[] m_linList;
        private static string[] m_spmList;
        #endregion

        #region 静的コンストラクタ
        /// <summary>
        /// Fills the static extension lists once per process, before any instance member that uses
        /// them can run.
        /// </summary>
        static SoftDSS()
        {
            m_pdfList = new string[] { ".pdf", ".pdfa" };
            m_tifList = new string[] { ".tif", ".tiff" };
            m_jpgList = new string[] { ".jpg", ".jpeg" };
            m_txtList = new string[] { ".txt", ".text" };
            m_linList = new string[] { ".lin", ".line" };
            m_spmList = new string[] { ".spm" };
        }
        #endregion

        #region プロパティ
        /// <summary>
        ///     キューの最大数（DLLロジック側に影響します）。
        /// </summary>
        public virtual uint MaximumJobQueue
        {
            // Reads m_coreDLL once into a local so that the null test and the read see the same
            // reference; without an engine the getter throws instead of returning a default.
            get
            {
                CoreDLL obj = m_coreDLL;
                if (obj != null)
                {
                    return obj.MaxJobQueue;
                }
                throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
            }
            set
            {
                CoreDLL obj = m_coreDLL;
                // Accepts 1 to 100 inclusive; 0 or 101 is logged and rejected, and when there is
                // no engine at all it is rejected without a log line.
                if (obj != null && value >= 1u && 100u >= value)
                {
                    obj.MaxJobQueue = value;
                }
                else
                {
                    if (obj != null)
                    {
                        obj.Log.OutputLog("MaxJobQueue Prop Exception : SoftDSS_E_INVALID_PARAMS");
                    }
                    throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
                }
            }
        }

        /// <summary>
        ///     処理中ジョブ数（読込専用）
        /// </summary>
        public virtual uint ProcessingJobs
        {
            // Live count read from the engine on each call; nothing is cached here.
            get
            {
                CoreDLL obj = m_coreDLL;
                if (obj != null)
                {
                    return obj.ProcessingJobs;
                }
                throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
            }
        }

        /// <summary>
        ///     マルチコア処理を「行う／行わない」の指定。
        /// </summary>
        /// 	<remarks>
        /// 	<para>値：</para>
        /// 	<para>
        /// 		0:	行わない（SoftDSS_E_BUSYを返します。）<br />
        /// 		1:	行う<br />　	　
        /// 	</para>
        /// 	<para>コンパレータFIX準備：行わないが内部的に使用されます。</para>
        /// 	<para>コンパレータアーカイブ＆アグリゲータ準備：ほかに処理中のジョブがない場合、行われます。</para>
        /// 	<para>スキャニングジョブ準備：行わないが内部的に使用されます。</para>
        /// 	<para>
        /// 		空ジョブ準備：行われます。^
        /// 		マルチコア処理が行われる場合は、処理時間が向上します。^
        /// 		しかし、すでに他の処理が動いている場合は、マルチコア処理が行われず、処理時間が大きくなります。
        /// 	</para>
        /// 	<para>PDFジョブ準備：行われます。</para>
        /// 	<para>
        /// 		Tiff複数ページなジョブ準備：行われます。^
        /// 		マルチコア処理が行われる場合は、処理時間が向上します。^
        /// 		しかし、すでに他の処理が動いている場合は、マルチコア処理が行われず、処理時間が大きくなります。
        /// 	</para>
        /// 	<para>Txtジョブ準備：行わないが内部的に使用されます。</para>
        /// 	<para>
        /// 		SPMジョブ準備：行われます。^
        /// 		マルチコア処理が行われる場合は、処理時間が向上します。^
        /// 		しかし、すでに他の処理が動いている場合は、マルチコア処理が行われず、処理時間が大きくなります。
        /// 	</para>
        /// 	</remarks>
        public virtual unsafe byte UseManyCore
        {
            // The byte is copied to a local inside the section so the lock is released before
            // returning.
            get
            {
                Module1.EnterCriticalSection(m_pcsUseManyCore);
                byte ustemp = m_UseManyCore;
                Module1.LeaveCriticalSection(m_pcsUseManyCore);
                return ustemp;
            }
            set
            {
                // No range check here; any byte, including values other than 0 and 1, is stored as
                // given.
                Module1.EnterCriticalSection(m_pcsUseManyCore);
                m_UseManyCore = value;
                Module1.LeaveCriticalSection(m_pcsUseManyCore);
            }
        }

        /// <summary>
        ///     アプリケーション番号（1～30）
        /// </summary>
        public virtual unsafe byte AppNumber
        {
            get
            {
                Module1.EnterCriticalSection(m_pcsAppNumber);
                byte ucappnum = m_AppNumber;
                Module1.LeaveCriticalSection(m_pcsAppNumber);
                return ucappnum;
            }
            // The section is left on both paths before logging or throwing, so a rejected value
            // never leaves it held.
            set
            {
                Module1.EnterCriticalSection(m_pcsAppNumber);
                // Example: 30 is stored, while 0 or 31 falls through to the log and the
                // SoftDSS_E_INVALID_PARAMS exception; this path dereferences m_coreDLL without a
                // null test.
                if (1u <= value && 30u >= value)
                {
                    m_AppNumber = value;
                    Module1.LeaveCriticalSection(m_pcsAppNumber);
                    return;
                }
                Module1.LeaveCriticalSection(m_pcsAppNumber);
                m_coreDLL.Log.OutputLog("AppNumber Prop Exception : SoftDSS_E_INVALID_PARAMS");
                throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
            }
        }

        /// <summary>
        ///     暗号鍵の署名（10進数なので全ての数字が使用できる）
        /// </summary>
        public virtual unsafe uint ExtraSign
        {
            get
            {
                Module1.EnterCriticalSection(m_pcsExtraSign);
                Module1.LeaveCriticalSection(m_pcsExtraSign);
                return m_ExtraSign;
            }
            // Every uint is accepted; the setter only serialises the store.
            set
            {
                Module1.EnterCriticalSection(m_pcsExtraSign);
                m_ExtraSign = value;
                Module1.LeaveCriticalSection(m_pcsExtraSign);
            }
        }

        /// <summary>
        ///     処理中ページ数（読込専用）
        /// </summary>
        public virtual uint ProcessingPages
        {
            // Same null-guarded pass-through to the engine as ProcessingJobs, throwing when no
            // engine is present.
            get
            {
                CoreDLL obj = m_coreDLL;
                if (obj != null)
                {
                    return obj.ProcessingPages;
                }
                throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
            }
        }

        /// <summary>
        ///     オートジョブを複数プロセスで実行する（true） / オートジョブを複数プロセスでは実行しない（false）
        /// </summary>
        public virtual byte UseManyProcess
        {
            get
            {
                CoreDLL obj = m_coreDLL;
                if (obj != null)
                {
                    // The engine's value is narrowed to byte before it is returned.
                    return (byte)obj.UseManyProcess;
                }
                throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
            }
            set
            {
                CoreDLL obj = m_coreDLL;
                // 0 is always accepted; any other value needs m_NetFramework40Installed. The new
                // value itself is not range checked.
                if (obj != null && (0 == value || m_NetFramework40Installed))
                {
                    m_coreDLL.UseManyProcess = value;
                }
                else
                {
                    if (obj != null)
                    {
                        m_coreDLL.Log.OutputLog("UseManyProcess Prop Exception : SoftDSS_E_INVALID_PARAMS");
                    }
                    throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
                }
            }
        }

        /// <summary>
        ///     出力PDFファイルのCreatorメタデータのデータ
        /// </summary>
        public virtual unsafe string PdfCreator
        {
            // Returns the field without entering m_pcsPdfCreator; only the setter takes that
            // section.
            get
            {
                return m_PdfCreator;
            }
            // The value is stored only if IsAschiiStr accepts it, meaning every ANSI byte is in
            // 32–126: "Tool 1.0" passes, a tab (9) or any byte of 128 or more is rejected.
            set
            {
                Module1.EnterCriticalSection(m_pcsPdfCreator);
                if (IsAschiiStr(value))
                {
                    m_PdfCreator = value;
                    Module1.LeaveCriticalSection(m_pcsPdfCreator);
                    return;
                }
                Module1.LeaveCriticalSection(m_pcsPdfCreator);
                m_coreDLL.Log.OutputLog("PdfCreator Prop Exception : SoftDSS_E_INVALID_PARAMS");
                throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
            }
        }

        /// <summary>
        ///     出力PDFファイルのProducerメタデータのデータ
        /// </summary>
        public virtual unsafe string PdfProducer
        {
            get
            {
                return m_PdfProducer;
            }
            // Same printable-ASCII rule and lock handling as PdfCreator, applied to the Producer
            // metadata text.
            set
            {
                Module1.EnterCriticalSection(m_pcsPdfProducer);
                if (IsAschiiStr(value))
                {
                    m_PdfProducer = value;
                    Module1.LeaveCriticalSection(m_pcsPdfProducer);
                    return;
                }
                Module1.LeaveCriticalSection(m_pcsPdfProducer);
                m_coreDLL.Log.OutputLog("PdfProducer Prop Exception : SoftDSS_E_INVALID_PARAMS");
                throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
            }
        }

        /// <summary>
        ///     出力PDFファイルのCreationDateメタデータとオブジェクトID番号の変化
        /// </summary>
        /// 	<remarks>
        /// 	<para>101	オブジェクトID番号が入力PDFと同じになります。</para>
        /// 	<para>102	オブジェクトID番号が入力ファイルの大きさの変化に伴い変化します。</para>
        /// 	<para>103	出力ファイルが生成された時刻が入力されます。CreationDateメタデータのオブジェクトID番号が入力PDFと同じになります。</para>
        /// 	<para>104	出力ファイルが生成された時刻が入力されます。CreationDateメタデータのオブジェクトID番号が固定値になります。</para>
        /// 	<para>105	出力ファイルが生成された時刻が入力されます。CreationDateメタデータのオブジェクトID番号が入力ファイルの大きさの変化に伴い変化します。</para>
        /// 	<para>ソフトDSSの他製品との整合性確保のため、PDF出力しない場合は0を入力してください。</para>
        /// 	</remarks>
        public virtual unsafe ModePdfCreationDateCode ModePdfCreationDate
        {
            // Read without the section; the setter below takes it and stores any enum value
            // without validation.
            get
            {
                return m_ModePdfCreationDate;
            }
            set
            {
                Module1.EnterCriticalSection(m_pcsModePdfCreationDate);
                m_ModePdfCreationDate = value;
                Module1.LeaveCriticalSection(m_pcsModePdfCreationDate);
            }
        }

        /// <summary>
        ///     サポートされているロケールの一覧。
        /// </summary>
        public virtual List<string> SupportedLanguages
        {
            // Hands out the internal list itself, so a caller who changes it also changes what the
            // Language and LanguageSid setters accept.
            get
            {
                return m_SupportedLanguages;
            }
        }

        /// <summary>
        ///     言語設定。
        /// </summary>
        public virtual unsafe string Language
        {
            // The string reference is copied inside the section and returned after leaving it.
            get
            {
                Module1.EnterCriticalSection(m_pcsLanguage);
                string strLanguage = m_Language;
                Module1.LeaveCriticalSection(m_pcsLanguage);
                return strLanguage;
            }
            set
            {
                // Uses string.Compare(value, x) == 0, a culture-aware, case-sensitive exact match
                // against one supported entry; the test runs outside the section, and only the
                // store is locked.
                if (m_fWrapperNoCheck || m_SupportedLanguages.Exists(x => string.Compare(value, x) == 0))
                {
                    Module1.EnterCriticalSection(m_pcsLanguage);
                    m_Language = value;
                    Module1.LeaveCriticalSection(m_pcsLanguage);
                }
                else
                {
                    m_coreDLL.Log.OutputLog("Language Prop Exception : SoftDSS_E_INVALID_PARAMS");
                    throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
                }
            }
        }

        /// <summary>
        ///     言語設定2（言語設定と共に使用）。
        /// </summary>
        public virtual unsafe string LanguageSid
        {
            get
            {
                Module1.EnterCriticalSection(m_pcsLanguageSid);
                string strLanguageSid = m_LanguageSid;
                Module1.LeaveCriticalSection(m_pcsLanguageSid);
                return strLanguageSid;
            }
            set
            {
                // Validated against the same supported-language list as Language, so both settings
                // come from one set of locales.
                if (m_fWrapperNoCheck || m_SupportedLanguages.Exists(x => string.Compare(value, x) == 0))
                {
                    Module1.EnterCriticalSection(m_pcsLanguageSid);
                    m_LanguageSid = value;
                    Module1.LeaveCriticalSection(m_pcsLanguageSid);
                }
                else
                {
                    m_coreDLL.Log.OutputLog("LanguageSid Prop Exception : SoftDSS_E_INVALID_PARAMS");
                    throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
                }
            }
        }

        /// <summary>
        ///     共通パラメータ設定情報
        /// </summary>
        public virtual unsafe CommonParams Params
        {
            get
            {
                Module1.EnterCriticalSection(m_pcsCommonParams);
                CommonParams retObj = m_CommonParams;
                Module1.LeaveCriticalSection(m_pcsCommonParams);
                return retObj;
            }
            // checkCommonParams runs before the section is entered, and a rejected struct leaves
            // the stored parameters unchanged.
            set
            {
                if (m_fWrapperNoCheck || checkCommonParams(value))
                {
                    Module1.EnterCriticalSection(m_pcsCommonParams);
                    m_CommonParams = value;
                    Module1.LeaveCriticalSection(m_pcsCommonParams);
                }
                else
                {
                    m_coreDLL.Log.OutputLog("Params Prop Exception : SoftDSS_E_INVALID_PARAMS");
                    throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
                }
            }
        }

        /// <summary>
        ///     バージョン情報。
        /// </summary>
        public virtual string Version
        {
            // Returns the text built by makeVersionInfo; nothing here rebuilds it.
            get
            {
                return m_Version;
            }
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        ///     ジョブ状況監視イベント
        /// </summary>
        public virtual event ProgressEventHandler ProgressEventHandler
        {
            // MethodImplOptions.Synchronized locks the instance for the duration of each accessor,
            // so concurrent subscribe and unsubscribe calls cannot lose a delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_progressHandler = (ProgressEventHandler)(object)Delegate.Combine(m_progressHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_progressHandler = (ProgressEventHandler)(object)Delegate.Remove(m_progressHandler, value);
            }
        }

        /// <summary>
        /// Raises the event by copying the delegate to a local first, so an unsubscribe on another
        /// thread between the null test and the call cannot turn the call into a null invocation.
        /// </summary>
        [SpecialName]
        protected virtual void raise_ProgressEventHandler(object value0, SoftDSSEventArgs value1)
        {
            ProgressEventHandler obj = m_progressHandler;
            if (obj != null)
            {
                obj(value0, value1);
            }
        }
        #endregion

        #region パブリックメソッド
        /// <summary>
        ///     ページ削除
        /// </summary>
        /// <param name="jobHandler">指定したジョブIDの値</param>
        /// <param name="targetPageNum">削除したいページ（0から始まります）</param>
        /// <returns>
        ///     <para>0（SoftDSS_OK）：成功（処理中の展開も成功）。処理中開始まで処理が待たれるケースもあります。</para>
        /// 	<para>2（SoftDSS_E_INVALID_PARAMS）：パラメータが不正です。</para>
        /// 	<para>3（SoftDSS_E_HEAP_ERROR）：メモリー確保エラーが発生しました。</para>
        /// 	<para>4（SoftDSS_E_FILEIO）：ファイル入出力エラー。</para>
        /// 	<para>19（SoftDSS_E_INVALID_JOBID）：ジョブIDが不正です。</para>
        /// 	<para>22（SoftDSS_E_ALREADY_PROCESS_AREA）：生成したpdfが残ってるのに、もう一度実行しました。</para>
        /// 	<para>25（SoftDSS_E_INTEGRITY_ERROR）：完全性確認エラーが発生しました。</para>
        /// 	<para>27（SoftDSS_E_NOCALCULATE_AREA）：処理が展開されていません。</para>
        /// 	<para>28（SoftDSS_E_PROTECTED_AREA）：ライセンス認証が完全でない。</para>
        /// 	<para>29（SoftDSS_E_INTERNAL_ERROR）：CIC内部エラーが発生しました。</para>
        /// 	<para>30（SoftDSS_E_PID）：暗号鍵が不正です。</para>
        /// 	<para>31（SoftDSS_E_SBC）：指定された言語、又は唯一使用出来言語だったサブシステムのデータファイルが存在しない。</para>
        /// 	<para>32（SoftDSS_E_INVALID_JOB_PAGECOUNT）：SbCやMvBBPSの画像校正でのみ、spmファイル1ページ以上、txtファイルはxxxx行以上、linファイルはyyyy行以上判定すると返す。</para>
        /// </returns>
        public virtual unsafe int RemovePage(int jobHandler, int targetPageNum)
        {
            // Logs the request, then under m_pcsIdRequest validates the job and asks the engine to
            // delete the zero-based page; the return value is the engine code, or the code from
            // the job-id check when that check fails.
            int result;

            string logbuf = string.Format("call Remove : {0}\r\n", targetPageNum);
            int jid = jobHandler;
            m_coreDLL.Log.OutputLog(logbuf + "\tJobID[ " + jid.ToString() + "]");

            Module1.EnterCriticalSection(m_pcsIdRequest);

            // Three outcomes follow: SoftDSS_OK goes on to the engine; SoftDSS_E_TEMPFOLDER
            // cancels the job and returns that code; any other code is returned unchanged, though
            // the log line names it as an unknown job id.
            result = checkAvailableJobId(jobHandler);
            if ((int)SoftDSSErrorCodes.SoftDSS_OK == result)
            {
                result = m_coreDLL.jobPageRemove(jobHandler, targetPageNum);
                jid = jobHandler;
                m_coreDLL.Log.OutputLog("return Remove : JobID[ " + jid.ToString() + "]");
            }
            else if ((int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER == result)
            {
                // Cancel runs while m_pcsIdRequest is still held, so no other page operation can
                // reach this job between the failed check and the cancellation.
                Cancel(jobHandler);
                m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.");
            }
            else
            {
                m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_INVALID_JOBID\r\n\tJobID is unknown.");
            }
            // This is the single exit, so the section is released on every path through the
            // method.
            Module1.LeaveCriticalSection(m_pcsIdRequest);
            return result;
        }

        /// <summary>
        ///     ページ移動
        /// </summary>
        /// <param name="sourceJobHandler">移動元ジョブID</param>
        /// <param name="sourcePageNum">移動元ページ（0から始まります）</param>
        /// <param name="destinationJobHandler">移動先ジョブID</param>
        /// <param name="destinationPageNum">移動先ページ（0から始まります）</param>
        /// <returns>
        ///     <para>0（SoftDSS_OK）：成功</para>
        /// 	<para>2（SoftDSS_E_INVALID_PARAMS）：パラメータが不正です。</para>
        /// 	<para>3（SoftDSS_E_HEAP_ERROR）：メモリー確保エラーが発生しました。</para>
        /// 	<para>4（SoftDSS_E_FILEIO）：ファイル入出力エラー。</para>
        /// 	<para>12（SoftDSS_E_FILE_ACCESS）：ファイル作成失敗。</para>
        /// 	<para>19（SoftDSS_E_INVALID_JOBID）：ジョブIDが不正です。</para>
        /// 	<para>22（SoftDSS_E_ALREADY_PROCESS_AREA）：生成したpdfが残ってるのに、もう一度実行しました。</para>
        /// 	<para>25（SoftDSS_E_INTEGRITY_ERROR）：完全性確認エラーが発生しました。</para>
        /// 	<para>28（SoftDSS_E_PROTECTED_AREA）：ライセンス認証が完全でない。</para>
        /// 	<para>29（SoftDSS_E_INTERNAL_ERROR）：CIC内部エラーが発生しました。</para>
        /// 	<para>30（SoftDSS_E_PID）：暗号鍵が不正です。</para>
        /// 	<para>31（SoftDSS_E_SBC）：指定された言語、又は唯一使用出来言語だったサブシステムのデータファイルが存在しない。</para>
        /// </returns>
        public virtual unsafe int MovePage(int sourceJobHandler, int sourcePageNum, int destinationJobHandler, int destinationPageNum)
        {
            // Two paths: for a move within one job, only that id is checked and
            // jobPageMove_sameJobId runs without an output-extension test; for a move between
            // jobs, the source is checked, then the destination, then the destination's output
            // extension, before jobPageMove runs.
            int result;
            string logbuf = string.Format("call Move \r\n\t{0}\r\n\t{1}\r\n", sourcePageNum, destinationPageNum);
            int djid = destinationJobHandler;
            int sjid = sourceJobHandler;
            m_coreDLL.Log.OutputLog(logbuf + "\tsourceJobID[ " + sjid.ToString() + "]\r\n" + "\tdestinationJobID[ " + djid.ToString() + "]");

            Module1.EnterCriticalSection(m_pcsIdRequest);

            // When source and destination are the same id, the edit happens inside that one job,
            // so the id is checked only once.
            if (sourceJobHandler == destinationJobHandler)
            {
                result = checkAvailableJobId(sourceJobHandler);
                if ((int)SoftDSSErrorCodes.SoftDSS_OK == result)
                {
                    result = m_coreDLL.jobPageMove_sameJobId(sourceJobHandler, sourcePageNum, destinationPageNum);
                    djid = sourceJobHandler;
                    m_coreDLL.Log.OutputLog("return Move :\r\n JobID[ " + djid.ToString() + "]");
                }
                else if ((int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER == result)
                {
                    Cancel(sourceJobHandler);
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.");
                }
                else
                {
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Move : SoftDSS_E_INVALID_JOBID\r\n\tJobID is unknown.");
                }
            }
            else
            {
                // The source check comes first; if it fails, the destination is never examined and
                // the method returns early, releasing the section on each early exit.
                result = checkAvailableJobId(sourceJobHandler);
                if ((int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER == result)
                {
                    Cancel(sourceJobHandler);
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.");
                    Module1.LeaveCriticalSection(m_pcsIdRequest);
                    // After the source job has been cancelled, SoftDSS_E_TEMPFOLDER is returned
                    // directly instead of falling through to the shared exit.
                    return (int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER;
                }
                if ((int)SoftDSSErrorCodes.SoftDSS_OK != result)
                {
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Move : SoftDSS_E_INVALID_JOBID\r\n\tsourceJobID is unknown.");
                    Module1.LeaveCriticalSection(m_pcsIdRequest);
                    return result;
                }
                result = checkAvailableJobId(destinationJobHandler);
                if ((int)SoftDSSErrorCodes.SoftDSS_OK == result)
                {
                    // A destination that fails checkOutputExtension yields SoftDSS_E_ADD, and the
                    // engine is not called; the log text describes this as an invalid output file.
                    if (checkOutputExtension(destinationJobHandler))
                    {
                        result = m_coreDLL.jobPageMove(sourceJobHandler, sourcePageNum, destinationJobHandler, destinationPageNum);
                        djid = destinationJobHandler;
                        sjid = sourceJobHandler;
                        m_coreDLL.Log.OutputLog("return Move :\r\n sourceJobID[ " + sjid.ToString() + "]\r\n" + "destinationJobID[ " + djid.ToString() + "]");
                    }
                    else
                    {
                        logbuf = "!!!!!error!!!!!\r\nreturn Move : SoftDSS_E_ADD\r\n\toutpuFile(jpg) is invalid.";
                        m_coreDLL.Log.OutputLog(logbuf);
                        result = (int)SoftDSSErrorCodes.SoftDSS_E_ADD;
                    }
                }
                else if ((int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER == result)
                {
                    // Only the destination job is cancelled here; the source job, which passed its
                    // check, is left as it was.
                    Cancel(destinationJobHandler);
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.");
                }
                else
                {
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Move : SoftDSS_E_INVALID_JOBID\r\n\tdestinationJobID is unknown.");
                }
            }
            Module1.LeaveCriticalSection(m_pcsIdRequest);
            return result;
        }

        /// <summary>
        ///     ページ複写
        /// </summary>
        /// <param name="sourceJobHandler">複写元ジョブID</param>
        /// <param name="sourcePageNum">複写元ページ（0から始まります）</param>
        /// <param name="destinationJobHandler">複写先ジョブID</param>
        /// <param name="destinationPageNum">複写先ページ（0から始まります）</param>
        /// <returns>
        ///     <para>0（SoftDSS_OK）：成功</para>
        /// 	<para>2（SoftDSS_E_INVALID_PARAMS）：パラメータが不正です。</para>
        /// 	<para>3（SoftDSS_E_HEAP_ERROR）：メモリー確保エラーが発生しました。</para>
        /// 	<para>4（SoftDSS_E_FILEIO）：ファイル入出力エラー。</para>
        /// 	<para>12（SoftDSS_E_FILE_ACCESS）：ファイル作成失敗。</para>
        /// 	<para>19（SoftDSS_E_INVALID_JOBID）：ジョブIDが不正です。</para>
        /// 	<para>22（SoftDSS_E_ALREADY_PROCESS_AREA）：生成したpdfが残ってるのに、もう一度実行しました。</para>
        /// 	<para>25（SoftDSS_E_INTEGRITY_ERROR）：完全性確認エラーが発生しました。</para>
        /// 	<para>28（SoftDSS_E_PROTECTED_AREA）：ライセンス認証が完全でない。</para>
        /// 	<para>29（SoftDSS_E_INTERNAL_ERROR）：CIC内部エラーが発生しました。</para>
        /// 	<para>30（SoftDSS_E_PID）：暗号鍵が不正です。</para>
        /// 	<para>31（SoftDSS_E_SBC）：指定された言語、又は唯一使用出来言語だったサブシステムのデータファイルが存在しない。</para>
        /// </returns>
        public virtual unsafe int CopyPage(int sourceJobHandler, int sourcePageNum, int destinationJobHandler, int destinationPageNum)
        {
            // Mirrors MovePage, except that the same-job path also checks the output extension, so
            // a copy within one job can also end in SoftDSS_E_ADD.
            int result;
            string logbuf = string.Format("call Copy \r\n\t{0}\r\n\t{1}\r\n", sourcePageNum, destinationPageNum);
            int djid = destinationJobHandler;
            int sjid = sourceJobHandler;
            m_coreDLL.Log.OutputLog(logbuf + "\tsourceJobID[ " + sjid.ToString() + "]\r\n" + "\tdestinationJobID[ " + djid.ToString() + "]");

            Module1.EnterCriticalSection(m_pcsIdRequest);

            if (sourceJobHandler == destinationJobHandler)
            {
                result = checkAvailableJobId(sourceJobHandler);
                if ((int)SoftDSSErrorCodes.SoftDSS_OK == result)
                {
                    // Unlike a move inside one job, a copy inside one job adds a page, so the
                    // job's output extension is tested before jobPageCopy_sameJobId runs.
                    if (checkOutputExtension(sourceJobHandler))
                    {
                        result = m_coreDLL.jobPageCopy_sameJobId(sourceJobHandler, sourcePageNum, destinationPageNum);
                        djid = sourceJobHandler;
                        m_coreDLL.Log.OutputLog("return Copy :\r\n JobID[ " + djid.ToString() + "]");
                    }
                    else
                    {
                        logbuf = "!!!!!error!!!!!\r\nreturn Copy : SoftDSS_E_ADD\r\n\toutpuFile(jpg) is invalid.";
                        m_coreDLL.Log.OutputLog(logbuf);
                        result = (int)SoftDSSErrorCodes.SoftDSS_E_ADD;
                    }
                }
                else if ((int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER == result)
                {
                    Cancel(sourceJobHandler);
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.");
                }
                else
                {
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Copy : SoftDSS_E_INVALID_JOBID\r\n\tdestinationJobID is unknown.");
                }
            }
            else
            {
                // Between two jobs, the same order as MovePage applies: source check with early
                // return, then destination check, then extension test, then jobPageCopy.
                result = checkAvailableJobId(sourceJobHandler);
                if ((int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER == result)
                {
                    Cancel(sourceJobHandler);
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.");
                    Module1.LeaveCriticalSection(m_pcsIdRequest);
                    return (int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER;
                }
                if ((int)SoftDSSErrorCodes.SoftDSS_OK != result)
                {
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Copy : SoftDSS_E_INVALID_JOBID\r\n\tsourceJobID is unknown.");
                    Module1.LeaveCriticalSection(m_pcsIdRequest);
                    return result;
                }
                result = checkAvailableJobId(destinationJobHandler);
                if ((int)SoftDSSErrorCodes.SoftDSS_OK == result)
                {
                    if (checkOutputExtension(destinationJobHandler))
                    {
                        // Both ids have passed checkAvailableJobId and the destination's extension
                        // is accepted, so the engine performs the copy and its code becomes the
                        // result.
                        result = m_coreDLL.jobPageCopy(sourceJobHandler, sourcePageNum, destinationJobHandler, destinationPageNum);
                        djid = destinationJobHandler;
                        sjid = sourceJobHandler;
                        m_coreDLL.Log.OutputLog("return Copy :\r\n sourceJobID[ " + sjid.ToString() + "]\r\n" + "destinationJobID[ " + djid.ToString() + "]");
                    }
                    else
                    {
                        logbuf = "!!!!!error!!!!!\r\nreturn Copy : SoftDSS_E_ADD\r\n\toutpuFile(jpg) is invalid.";
                        m_coreDLL.Log.OutputLog(logbuf);
                        result = (int)SoftDSSErrorCodes.SoftDSS_E_ADD;
                    }
                }
                else if ((int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER == result)
                {
                    Cancel(destinationJobHandler);
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.");
                }
                else
                {
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Copy : SoftDSS_E_INVALID_JOBID\r\n\tdestinationJobID is unknown.");
                }
            }
            Module1.LeaveCriticalSection(m_pcsIdRequest);
            return result;
        }

        /// <summary>
        ///     ページ回転
        /// </summary>
        /// <param name="jobHandler">回転したジョブ</param>
        /// <param name="targetPageNum">回転したページ（0から始まります）</param>
        /// <param name="RotateAngle">
        ///     <para>回転する角度を100分の1度で指定（絶対値指定）</para>
        /// 	<para>ファイルから読んだ時の値が保存される。</para>
        /// 	<para>編集操作によって変更されることはない</para>
        /// 	<para>最小値=0(傾き0度)</para>
        /// 	<para>最大値=35999(～359.99度)</para>
        /// </param>
        /// <returns>
        ///     <para>0（SoftDSS_OK）：成功</para>
        /// 	<para>2（SoftDSS_E_INVALID_PARAMS）：パラメータが不正です。</para>
        /// 	<para>3（SoftDSS_E_HEAP_ERROR）：メモリー確保エラーが発生しました。</para>
        /// 	<para>4（SoftDSS_E_FILEIO）：ファイル入出力エラー。</para>
        /// 	<para>12（SoftDSS_E_FILE_ACCESS）：ファイル作成失敗。</para>
        /// 	<para>19（SoftDSS_E_INVALID_JOBID）：ジョブIDが不正です。</para>
        /// 	<para>22（SoftDSS_E_ALREADY_PROCESS_AREA）：生成したpdfが残ってるのに、もう一度実行しました。</para>
        /// 	<para>25（SoftDSS_E_INTEGRITY_ERROR）：完全性確認エラーが発生しました。</para>
        /// 	<para>28（SoftDSS_E_PROTECTED_AREA）：ライセンス認証が完全でない。</para>
        /// 	<para>29（SoftDSS_E_INTERNAL_ERROR）：CIC内部エラーが発生しました。</para>
        /// 	<para>30（SoftDSS_E_PID）：暗号鍵が不正です。</para>
        /// 	<para>31（SoftDSS_E_SBC）：指定された言語、又は唯一使用出来言語だったサブシステムのデータファイルが存在しない。</para>
        /// </returns>
        public virtual unsafe int RotatePage(int jobHandler, int targetPageNum, int RotateAngle)
        {
            // Splits an angle given in hundredths of a degree into the nearest quarter turn (urot)
            // plus a signed remainder (rangle), then validates the job and passes both to
            // jobPageRotate.
            int result;
            Rotation urot;
            short rangle;

            string logbuf = string.Format("call Rotate \r\n\t{0}\r\n\t{1}\r\n", targetPageNum, RotateAngle);
            int jid = jobHandler;
            m_coreDLL.Log.OutputLog(logbuf + "\tJobID[ " + jid.ToString() + "]");

            Module1.EnterCriticalSection(m_pcsIdRequest);

            // The uint cast folds negative angles into very large values, so one comparison
            // rejects both negatives and anything above 35999; note that m_pcsIdRequest is already
            // held, so the reject path at the end releases it.
            if ((uint)RotateAngle <= 35999u)
            {
                // num is the count of whole 90° steps (9000) and rangle the remainder in 0–8999; a
                // remainder above 4500 rounds up to the next step and becomes negative. Example:
                // 31600 gives 3 steps with 4600, which becomes step 4 with -4400.
                int num = RotateAngle / 9000;
                result = num;
                rangle = (short)(RotateAngle - num * 9000);
                if (rangle > 4500)
                {
                    rangle -= 9000;
                    result++;
                }
                // Step 4 can only come from rounding up just below 360°, and it wraps to 0 (Up).
                // Example: 13000 gives step 1 (Right) with +4000, and 31500 gives step 3 (Left)
                // with +4500, since exactly 4500 does not round up.
                switch (result != 4 ? result : 0)
                {
                    case 0:
                        urot = Rotation.Rotation_Up;
                        break;
                    case 1:
                        urot = Rotation.Rotation_Right;
                        break;
                    case 2:
                        urot = Rotation.Rotation_Down;
                        break;
                    case 3:
                        urot = Rotation.Rotation_Left;
                        break;
                    default:
                        m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Rotate : SoftDSS_E_INVALID_PARAMS\r\n\tucRotation is invalid.");
                        Module1.LeaveCriticalSection(m_pcsIdRequest);
                        return (int)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS;
                }
                // Logs the chosen quarter turn and the residual angle; rangle always lies in -4499
                // to 4500 here.
                logbuf = string.Format("Setting RotateAngle \r\n\t{0}\r\n\t{1}\r\n", urot, rangle);
                m_coreDLL.Log.OutputLog(logbuf);

                // result held the quarter-turn index until now; from this line it carries the
                // job-id check code and then the engine's return code.
                result = checkAvailableJobId(jobHandler);
                if ((int)SoftDSSErrorCodes.SoftDSS_OK == result)
                {
                    result = m_coreDLL.jobPageRotate(jobHandler, targetPageNum, urot, rangle);
                    jid = jobHandler;
                    m_coreDLL.Log.OutputLog("return Rotate : JobID[ " + jid.ToString() + "]");
                }
                else if ((int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER == result)
                {
                    Cancel(jobHandler);
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Remove : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder error.");
                }
                else
                {
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Rotate : SoftDSS_E_INVALID_JOBID\r\n\tJobID is unknown.");
                }
                Module1.LeaveCriticalSection(m_pcsIdRequest);
                return result;
            }
            // Reached only for an angle outside 0–35999; no job check is made and the engine is
            // not called.
            m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Rotate : SoftDSS_E_INVALID_PARAMS\r\n\tucRotation is invalid.");
            Module1.LeaveCriticalSection(m_pcsIdRequest);
            return (int)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS;
        }

        /// <summary>
        ///     HTMLのレポートにサムネール画像を「作る／作らない」の指定。
        /// </summary>
        /// 	<remarks>
        /// 	<para>0：作らない。</para>
        /// 	<para>1：作る。</para>
        /// 	</remarks>
        public virtual byte ucModeMkThumbnailImage
        {
            // Pass-through to the engine with no null test; m_coreDLL must be set before this
            // property is used.
            get
            {
                return m_coreDLL.ucModeMkThumbnailImage;
            }
            set
            {
                // Only 0 and 1 are accepted; for example, 2 is logged and rejected.
                if (1u >= value)
                {
                    m_coreDLL.ucModeMkThumbnailImage = value;
                }
                else
                {
                    m_coreDLL.Log.OutputLog("ucModeMkThumbnailImage Exception : SoftDSS_E_INVALID_PARAMS");
                    throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
                }
            }
        }

        /// <summary>
        ///     HTMLのレポートに登録するサムネール画像の水平解像度（dpi単位）
        /// </summary>
        /// 	<remarks>ucModeMkThumbnailImageが0(サムネール作成OFF)の場合は効かないので注意</remarks>
        public virtual ushort usThumbnailImageResolutionX
        {
            get
            {
                return m_coreDLL.usThumbnailImageResolutionX;
            }
            set
            {
                // Accepts 0 through 60000 dpi inclusive, so 0 is stored without complaint; only
                // values above 60000 are rejected.
                if (60000u >= value)
                {
                    m_coreDLL.usThumbnailImageResolutionX = value;
                }
                else
                {
                    m_coreDLL.Log.OutputLog("usThumbnailImageResolutionX Exception : SoftDSS_E_INVALID_PARAMS");
                    throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
                }
            }
        }

        /// <summary>
        ///     HTMLのレポートに登録するサムネール画像の垂直解像度（dpi単位）
        /// </summary>
        /// 	<remarks>ucModeMkThumbnailImageが0(サムネール作成OFF)の場合は効かないので注意</remarks>
        public virtual ushort usThumbnailImageResolutionY
        {
            get
            {
                return m_coreDLL.usThumbnailImageResolutionY;
            }
            set
            {
                // Same 0–60000 range as the horizontal resolution, checked separately.
                if (60000u >= value)
                {
                    m_coreDLL.usThumbnailImageResolutionY = value;
                }
                else
                {
                    m_coreDLL.Log.OutputLog("usThumbnailImageResolutionY Exception : SoftDSS_E_INVALID_PARAMS");
                    throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
                }
            }
        }

        /// <summary>
        ///     HTMLのレポートに登録するサムネール画像のピクセル単位での最大幅
        /// </summary>
        /// 	<remarks>ucModeMkThumbnailImageが0(サムネール作成OFF)の場合は効かないので注意</remarks>
        public virtual ushort usThumbnailImageMaxWidth
        {
            get
            {
                return m_coreDLL.usThumbnailImageMaxWidth;
            }
            set
            {
                // Width must be 32 to 8192 pixels inclusive; 31 or 8193 is logged and rejected.
                if (32u <= value && 8192u >= value)
                {
                    m_coreDLL.usThumbnailImageMaxWidth = value;
                }
                else
                {
                    m_coreDLL.Log.OutputLog("usThumbnailImageMaxWidth Exception : SoftDSS_E_INVALID_PARAMS");
                    throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
                }
            }
        }

        /// <summary>
        ///     HTMLのレポートに登録するサムネール画像のピクセル単位での最大高さ
        /// </summary>
        /// 	<remarks>ucModeMkThumbnailImageが0(サムネール作成OFF)の場合は効かないので注意</remarks>
        public virtual ushort usThumbnailImageMaxHeight
        {
            get
            {
                return m_coreDLL.usThumbnailImageMaxHeight;
            }
            set
            {
                // Same 32–8192 pixel range as the maximum width.
                if (32u <= value && 8192u >= value)
                {
                    m_coreDLL.usThumbnailImageMaxHeight = value;
                }
                else
                {
                    m_coreDLL.Log.OutputLog("usThumbnailImageMaxHeight Exception : SoftDSS_E_INVALID_PARAMS");
                    throw new SoftDSSException("Given parameter is not valid.", (uint)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS);
                }
            }
        }

        /// <summary>
        ///     SoftDSSAppで処理可能な最大ページ数
        /// </summary>
        public virtual int ProcessMaxPage
        {
            // Calls the native SoftDssApp_GetProcessMaxPage on each read and caches the result in
            // m_coreDLL.m_ProcessMaxPage before returning it, so the cached field always holds the
            // latest value read.
            get
            {
                m_coreDLL.m_ProcessMaxPage = Module1.SoftDssApp_GetProcessMaxPage();
                return m_coreDLL.m_ProcessMaxPage;
            }
        }
        #endregion

        #region 破棄補助
        /// <summary>
        /// Both release hooks run the same clearSoftDSS, so explicit and finalizer-driven teardown
        /// free the same resources.
        /// </summary>
        private void ReleaseOnDestruct()
        {
            clearSoftDSS();
        }

        private void ReleaseOnFinalize()
        {
            clearSoftDSS();
        }
        #endregion

        #region プライベート/内部メソッド
        /// <summary>
        /// Allocates the section in native memory through Module1.@new and initialises it there, so
        /// the returned pointer keeps a fixed address for the object's lifetime; every pointer from
        /// here must be passed to delCriticalSection once.
        /// </summary>
        private unsafe _RTL_CRITICAL_SECTION* initCriticalSection()
        {
            _RTL_CRITICAL_SECTION* pcript = (_RTL_CRITICAL_SECTION*)Module1.@new(24u);
            Module1.InitializeCriticalSection(pcript);
            return pcript;
        }

        /// <summary>
        /// Tolerates null, so teardown can run on sections that were never created;
        /// DeleteCriticalSection has to come before the memory is freed, because it still uses the
        /// structure.
        /// </summary>
        private unsafe void delCriticalSection(_RTL_CRITICAL_SECTION* pcs)
        {
            if (pcs != null)
            {
                Module1.DeleteCriticalSection(pcs);
                Module1.delete((void*)pcs);
            }
        }

        /// <summary>
        /// Splits the engine's language list on CRLF, CR or LF and drops empty pieces. Example:
        /// "ja-JP\r\nen-US\n" yields two entries, and a blank line in the middle adds nothing.
        /// </summary>
        private void makeSupportedLanguages()
        {
            int i;

            string supportedLanguages = m_coreDLL.SupportedLanguage();

            // An empty engine string leaves m_SupportedLanguages as it was, with no list created
            // here.
            if(supportedLanguages.Length > 0)
            {
                m_SupportedLanguages = new List<string>();

                string[] sParam = { "\r\n", "\r", "\n" };
                string[] sSupportedLanguages = supportedLanguages.Split(sParam, StringSplitOptions.RemoveEmptyEntries);
                for (i = 0; i < sSupportedLanguages.Length; i++)
                {
                    m_SupportedLanguages.Add(sSupportedLanguages[i]);
                }
            }
        }

        /// <summary>
        /// Builds the four-line Version text (wrapper file version, then main, in-handler and
        /// out-gen engine versions) and then decides m_fWrapperVersionCheck by comparing their
        /// numeric pieces.
        /// </summary>
        private void makeVersionInfo()
        {
            string wrapperVersion;

            string dllMainVersion;
            string dllOutGenVersion;
            string dllInHandlerVersion;
            string param;

            string[] sParam;
            string[] wrapperVersionInfo;
            string[] dllMainVersionInfo;
            string[] dllOutGenVersionInfo;
            string[] dllInHandlerVersionInfo;

            FileVersionInfo wrapperFileVersionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            dllMainVersion = m_coreDLL.MainVersion();
            dllOutGenVersion = m_coreDLL.OutGenVersion();
            dllInHandlerVersion = m_coreDLL.InHandlerVersion();
            param = "\n";

            wrapperVersion = "SoftDSS Wrapper ver.  " + wrapperFileVersionInfo.FileVersion + param;
            wrapperVersion += dllMainVersion + param;
            wrapperVersion += dllInHandlerVersion + param;
            wrapperVersion += dllOutGenVersion;

            m_Version = wrapperVersion;

            // The flag is reset first, so it ends true only if every comparison below succeeds.
            m_fWrapperVersionCheck = false;
            sParam = new string[] { ".", "," };

            #region  バージョンチェック項目 B：DLLメインドライババージョンとDLLwrapperバージョンのチェック
            // Each engine string is split on '.' and ','; pieces 1 and 2 are compared after
            // trimming, so each string must yield at least three pieces, or the indexing throws
            // IndexOutOfRangeException.
            dllMainVersionInfo = dllMainVersion.Split(sParam, StringSplitOptions.RemoveEmptyEntries);
            dllInHandlerVersionInfo = dllInHandlerVersion.Split(sParam, StringSplitOptions.RemoveEmptyEntries);
            dllOutGenVersionInfo = dllOutGenVersion.Split(sParam, StringSplitOptions.RemoveEmptyEntries);
            // All three engine components must agree on pieces 1 and 2; a mismatch in any one
            // leaves the flag false without looking at the wrapper.
            if (string.Compare(dllMainVersionInfo[1].Trim(), dllInHandlerVersionInfo[1].Trim()) == 0 &&
                string.Compare(dllInHandlerVersionInfo[1].Trim(), dllOutGenVersionInfo[1].Trim()) == 0 &&
                string.Compare(dllMainVersionInfo[2].Trim(), dllInHandlerVersionInfo[2].Trim()) == 0 &&
                string.Compare(dllInHandlerVersionInfo[2].Trim(), dllOutGenVersionInfo[2].Trim()) == 0)
            {
                wrapperVersionInfo = wrapperFileVersionInfo.FileVersion.Split(sParam, StringSplitOptions.RemoveEmptyEntries);
                if (string.Compare(wrapperVersionInfo[0].Trim(), dllMainVersionInfo[1].Trim()) == 0 && string.Compare(wrapperVersionInfo[1].Trim(), dllMainVersionInfo[2].Trim()) == 0)
                {
                    m_fWrapperVersionCheck = true;
                }
            }
            #endregion
        }

        /// <summary>
        /// Returns true only when ucModeCicComp is 15–75, ucModeCropping is 1–9, the four oversize
        /// crop values are each -64 to 64, ucLevelSettingMvBps and ucDensitySettingMvBps are at
        /// most 100, and ucLevelSidMeaningIndicator is 1–12; the other fields are not checked.
        /// </summary>
        private bool checkCommonParams(CommonParams @params)
        {
            if (@params.ucModeCicComp >= 15u && 75u >= @params.ucModeCicComp && @params.ucModeCropping >= 1u && 9u >= @params.ucModeCropping && @params.sValOverSizeUpCrop >= -64 && 64 >= @params.sValOverSizeUpCrop && @params.sValOverSizeLeftCrop >= -64 && 64 >= @params.sValOverSizeLeftCrop && @params.sValOverSizeDownCrop >= -64 && 64 >= @params.sValOverSizeDownCrop && @params.sValOverSizeRightCrop >= -64 && 64 >= @params.sValOverSizeRightCrop && 100u >= @params.ucLevelSettingMvBps && 100u >= @params.ucDensitySettingMvBps)
            {
                // The meaning-indicator level is tested last: 0 or 13 fails even when every other
                // field is in range.
                if (@params.ucLevelSidMeaningIndicator >= 1u)
                {
                    return 12u >= @params.ucLevelSidMeaningIndicator;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when ucPaperSizeFitCrop is at most 30, uiJobPriority at most 4,
        /// sSkewAngleIn is -4500 to 4500, each of the eight ROI corner coordinates is within
        /// ±10,000,000, iOverSizeCropRatio is within ±2000, and Marker.MaximumMarkerAreaNumber is
        /// at most 100.
        /// </summary>
        private bool checkInputParams(InputParams @params)
        {
            if (30u >= @params.ucPaperSizeFitCrop && 4u >= @params.uiJobPriority && @params.sSkewAngleIn >= -4500 && 4500 >= @params.sSkewAngleIn && @params.Sbc.iROITL_X >= -10000000 && 10000000 >= @params.Sbc.iROITL_X && @params.Sbc.iROITL_Y >= -10000000 && 10000000 >= @params.Sbc.iROITL_Y && @params.Sbc.iROITR_X >= -10000000 && 10000000 >= @params.Sbc.iROITR_X && @params.Sbc.iROITR_Y >= -10000000 && 10000000 >= @params.Sbc.iROITR_Y && @params.Sbc.iROIBR_X >= -10000000 && 10000000 >= @params.Sbc.iROIBR_X && @params.Sbc.iROIBR_Y >= -10000000 && 10000000 >= @params.Sbc.iROIBR_Y && @params.Sbc.iROIBL_X >= -10000000 && 10000000 >= @params.Sbc.iROIBL_X && @params.Sbc.iROIBL_Y >= -10000000 && 10000000 >= @params.Sbc.iROIBL_Y && @params.Sbc.iOverSizeCropRatio >= -2000 && 2000 >= @params.Sbc.iOverSizeCropRatio)
            {
                return 100u >= @params.Marker.MaximumMarkerAreaNumber;
            }
            return false;
        }

        /// <summary>
        /// Compares the lowercased candidate with every entry using culture-aware string.Compare
        /// and ORs the results, so the scan always runs to the end. Example: ".TIFF" against
        /// m_tifList matches ".tiff"; an empty list returns false.
        /// </summary>
        private bool IsExtension(string ext, string[] list)
        {
            bool retSts = false;
            int intCnt = 0;

            if (0 < list.Length)
            {
                do
                {
                    string strCmp;
                    bool blnCmp;

                    strCmp = list[intCnt];
                    blnCmp = (0 == string.Compare(ext.ToLower(), strCmp)) ? true : false;
                    retSts = retSts || blnCmp;
                    intCnt++;
                } while (intCnt < list.Length);
            }
            return retSts;
        }

        /// <summary>
        /// Returns true when every byte of the ANSI form of src lies in 32–126; a string equal to
        /// "\0" and the empty string both return true without any byte failing.
        /// </summary>
        private unsafe bool IsAschiiStr(string src)
        {
            bool blret = true;
            sbyte* pch;
            uint index;
            sbyte* pstr;
            sbyte value;

            if (0 != src.CompareTo("\0"))
            {
                IntPtr ip;
                sbyte first;
                int strLen;
                // The ANSI copy lives in unmanaged memory, so it is freed at the end of the block
                // whichever way the scan loop exits.
                ip = Marshal.StringToHGlobalAnsi(src);
                pstr = (sbyte*)ip.ToPointer();
                index = 0u;
                first = *pstr;
                // Each pass re-measures the NUL-terminated length from the start and stops when
                // index reaches it; the byte at index is then range-checked.
                while (true)
                {
                    pch = pstr;
                    if (0 != first)
                    {
                        do
                        {
                            pch++;
                        } while (0 != *pch);
                    }
                    strLen = (int)(pch - pstr);
                    if (index >= (uint)strLen)
                    {
                        break;
                    }
                    value = *(pstr + index);
                    // The byte is read as sbyte, so values of 128 and above become negative and
                    // fail the lower bound. Example: "A\tB" fails at index 1 because tab is 9.
                    if (32 > value || 126 < value)
                    {
                        blret = false;
                        break;
                    }
                    index++;
                }

                Marshal.FreeHGlobal(ip);
            }
            return blret;
        }

        /// <summary>
        /// Formats every CommonParams field, one per line, for the log; ucFitCropInPosition is
        /// shown by its FitCropInPosition name instead of its number.
        /// </summary>
        private string CommonParamsToString(CommonParams commonParams)
        {
            return string.Format("CommonParams---\r\n\t  ucModeCicComp[{0}]\r\n\t  ucModeCropping[{1}]\r\n\t  sValOverSizeUpCrop[{2}]\r\n\t  sValOverSizeLeftCrop[{3}]\r\n\t  sValOverSizeDownCrop[{4}]\r\n\t  sValOverSizeRightCrop[{5}]\r\n\t  ucValEdgeDetectionThreshold[{6}]\r\n\t  ucFitCropInPosition[{7}]\r\n\t  ucLevelSidMeaningIndicator[{8}]\r\n\t  ucLevelSettingMvBps[{9}]\r\n\t  ucDensitySettingMvBps[{10}]\r\n\t  ucvalSidTxtColorRed[{11}]\r\n\t  ucvalSidTxtColorGreen[{12}]\r\n\t  ucvalSidTxtColorBlue[{13}]\r\n\t  uiExtraCommonSign[{14}]\r\n\t---------------", commonParams.ucModeCicComp, commonParams.ucModeCropping, commonParams.sValOverSizeUpCrop, commonParams.sValOverSizeLeftCrop, commonParams.sValOverSizeDownCrop, commonParams.sValOverSizeRightCrop, commonParams.ucValEdgeDetectionThreshold, ((FitCropInPosition)commonParams.ucFitCropInPosition).ToString(), commonParams.ucLevelSidMeaningIndicator, commonParams.ucLevelSettingMvBps, commonParams.ucDensitySettingMvBps, commonParams.ucValSidTxtColorRed, commonParams.ucValSidTxtColorGreen, commonParams.ucValSidTxtColorBlue, commonParams.uiExtraCommonSign);
        }

        /// <summary>
        /// Formats InputParams for the log, turning coded bytes into their enum names, and prints
        /// an EmbInfoStrings equal to "\0" as the two characters backslash and zero so the log line
        /// stays readable.
        /// </summary>
        private string InputParamsToString(InputParams inputParams)
        {
            return string.Format("InputParams---\r\n\t  m_modeFunc[{0}]\r\n\t  ucModeCicFunc[{1}]\r\n\t  ucModeSidFunc[{2}]\r\n\t  ucModeMvFunc[{3}]\r\n\t  ucModeSidIq[{4}]\r\n\t  ucPaperSizeFitCrop[{5}]\r\n\t  uiModePdf[{6}]\r\n\t  uiJobPriority[{7}]\r\n\t  EmbInfoStrings[{8}]\r\n\t  uiExtraInputSign[{9}]\r\n\t  ucModeSbCFunc[{10}]\r\n\t  ucRotation[{11}]\r\n\t  sSkewAngleIn[{12}]\r\n\t  Sbc.HQLevel[{13}]\r\n\t  Sbc.OutColor[{14}]\r\n\t  Sbc.Target[{15}]\r\n\t  Sbc.ROIPosition[{16}]\r\n\t  Sbc.iROITL_X[{17}]\r\n\t  Sbc.iROITL_Y[{18}]\r\n\t  Sbc.iROITR_X[{19}]\r\n\t  Sbc.iROITR_Y[{20}]\r\n\t  Sbc.iROIBR_X[{21}]\r\n\t  Sbc.iROIBR_Y[{22}]\r\n\t  Sbc.iROIBL_X[{23}]\r\n\t  Sbc.iROIBL_Y[{24}]\r\n\t  Sbc.iValOverSizeCropRatio[{25}]\r\n\t  Sbc.ucModeTextNoiseEnhance[{26}]\r\n\t  DeviceInfo.Model[{27}]\r\n\t  DeviceInfo.Version[{28}]\r\n\t  DeviceInfo.BuildID[{29}]\r\n\t  ucModeMarkerFunc[{30}]\r\n\t  Marker.Shape[{31}]\r\n\t  Marker.Color[{32}]\r\n\t  Marker.CropMode[{33}]\r\n\t  Marker.RemoveTarget[{34}]\r\n\t  Marker.OutputMarkerLayer[{35}]\r\n\t  Marker.FillColor[{36}]\r\n\t  Marker.MaximumMarkerAreaNumber[{37}]\r\n\t--------------", ((FunctionMode)inputParams.modeFunc).ToString(), ((CompressionMode)inputParams.ucModeCicFunc).ToString(), ((TranslationMode)inputParams.ucModeSidFunc).ToString(), ((BPSMode)inputParams.ucModeMvFunc).ToString(), ((ACSMode)inputParams.ucModeIq).ToString(), inputParams.ucPaperSizeFitCrop, inputParams.uiModePdf.ToString(), inputParams.uiJobPriority.ToString(), ((0 != inputParams.EmbInfoStrings.CompareTo("\0")) ? inputParams.EmbInfoStrings : "\\0"), inputParams.uiExtraInputSign.ToString(), ((ModeSbCFunc)inputParams.ucModeSbCFunc).ToString(), ((Rotation)inputParams.ucRotation).ToString(), inputParams.sSkewAngleIn.ToString(), ((SbCHQLevel)inputParams.Sbc.HQLevel).ToString(), ((SbCOutColor)inputParams.Sbc.OutColor).ToString(), ((SbCTarget)inputParams.Sbc.Target).ToString(), ((SbCROIPosition)inputParams.Sbc.ROIPosition).ToString(), inputParams.Sbc.iROITL_X.ToString(), inputParams.Sbc.iROITL_Y.ToString(), inputParams.Sbc.iROITR_X.ToString(), inputParams.Sbc.iROITR_Y.ToString(), inputParams.Sbc.iROIBR_X.ToString(), inputParams.Sbc.iROIBR_Y.ToString(), inputParams.Sbc.iROIBL_X.ToString(), inputParams.Sbc.iROIBL_Y.ToString(), inputParams.Sbc.iOverSizeCropRatio.ToString(), ((SbCTextNoiseEnhancement)inputParams.Sbc.TextNoiseEnhancement).ToString(), inputParams.DeviceInfo.Model, inputParams.DeviceInfo.Version, inputParams.DeviceInfo.BuildID, ((ModeMarkerFunc)inputParams.ucModeMarkerFunc).ToString(), ((MarkerShape)inputParams.Marker.Shape).ToString(), ((MarkerColor)inputParams.Marker.Color).ToString(), ((MarkerCropMode)inputParams.Marker.CropMode).ToString(), ((MarkerRemoveTarget)inputParams.Marker.RemoveTarget).ToString(), ((MarkerOutputMarkerLayer)inputParams.Marker.OutputMarkerLayer).ToString(), ((MarkerFillColor)inputParams.Marker.FillColor).ToString(), inputParams.Marker.MaximumMarkerAreaNumber.ToString());
        }

        /// <summary>
        /// Dumps the settings that are not part of a parameter struct; it reads the backing fields
        /// directly without their critical sections, asks the engine again for its version strings,
        /// and uses the same "\0" to backslash-zero substitution for the PDF metadata.
        /// </summary>
        private string noStructrueToString()
        {
            return string.Format("no Structrue---\r\n\t  SupportedLanguages[{0}]\r\n\t  Language[{1}]\r\n\t  LanguageSid[{2}]\r\n\t  MainVersion[{3}]\r\n\t  OutGenVersion[{4}]\r\n\t  InHandlerVersion[{5}]\r\n\t  MaximumJobQueue[{6}]\r\n\t  ProcessingJobs[{7}]\r\n\t  ProcessingPages[{8}]\r\n\t  UseManyCore[{9}]\r\n\t  UseManyProcess[{10}]\r\n\t  AppNumber[{11}]\r\n\t  PdfCreator[{12}]\r\n\t  PdfProducer[{13}]\r\n\t  ModePdfCreationDate[{14}]\r\n\t  ExtraSign[{15}]\r\n\t  ucModeMkThumbnailImage[{16}]\r\n\t  usThumbnailImageResolutionX[{17}]\r\n\t  usThumbnailImageResolutionY[{18}]\r\n\t  usThumbnailImageMaxWidth[{19}]\r\n\t  usThumbnailImageMaxHeight[{20}]\r\n\t---------------", string.Join(",", m_SupportedLanguages.ToArray()), m_Language, m_LanguageSid, m_coreDLL.MainVersion(), m_coreDLL.OutGenVersion(), m_coreDLL.InHandlerVersion(), m_coreDLL.MaxJobQueue, m_coreDLL.ProcessingJobs, m_coreDLL.ProcessingPages, m_UseManyCore, m_coreDLL.UseManyProcess, m_AppNumber, ((0 != m_PdfCreator.CompareTo("\0")) ? m_PdfCreator : "\\0"), ((0 != m_PdfProducer.CompareTo("\0")) ? m_PdfProducer : "\\0"), m_ModePdfCreationDate, m_ExtraSign, m_coreDLL.ucModeMkThumbnailImage, m_coreDLL.usThumbnailImageResolutionX, m_coreDLL.usThumbnailImageResolutionY, m_coreDLL.usThumbnailImageMaxWidth, m_coreDLL.usThumbnailImageMaxHeight);
        }
        #endregion

        #region Dispose処理

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer.
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches call clearSoftDSS, so explicit Dispose and finalisation release the
            // same resources.
            if (disposing)
            {
                clearSoftDSS();

            }
            else
            {
                // Clean up unmanaged resources...
                clearSoftDSS();
            }
        }

        /// <summary>
        /// Public entry point for deterministic cleanup; after Dispose(true), SuppressFinalize
        /// stops the finalizer from running clearSoftDSS a second time.
        /// </summary>
        public void Dispose()
        {
            // Call the private Dispose(bool) helper and indicate
            // that we are explicitly disposing.
            Dispose(true);
            // Tell the CLR that the Finalize method doesn't have to be called
            // since Dispose has been called and we're cleaning up after ourselves.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
