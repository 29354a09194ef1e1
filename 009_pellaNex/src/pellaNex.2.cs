/*
 * Runs one SoftDSS image job per call to pellaNex_Execute, using settings that a constructor
 * stores as strings. The argument constructors record the file paths, the contrast mode, the
 * camera details and, in one form, eight corner coordinates. pellaNex_Execute then has
 * pellaNex_SetParam convert them into CommonParams, CaptureDeviceInfo, SbcParams and InputParams,
 * starts the job, calls Fin and spins until pellaNex_ProgressEvent sets the finish flag from the
 * library's progress event. The event handler and the execute method share m_Finflg, m_EventError
 * and m_ErrorCode, which carry the end or the library error back to the caller. A separate private
 * method copies the input file to the output path unchanged.
 */
using System;
using Sharp.JALMETRA.SoftDSS;

namespace pellaNex
{
    /// <summary>
    /// Wraps one SoftDSS job: the constructors store the settings as strings, pellaNex_Execute
    /// turns them into library parameters, runs the job and waits until the progress event reports
    /// an end or an error.
    /// </summary>
    class pellaNex
    {
        // ハンドラー
        private SoftDSS m_sdss;                                                     // SoftDSSオブジエタクト

        // パラメタも
        private CommonParams m_commonParams;                                        // ライブラリ全体の設定パラメータ
        /// <summary>
        /// This is the object handed to SoftDSS.Execute. DeviceInfo and Sbc are attached to it at
        /// the end of pellaNex_SetParam.
        /// </summary>
        private InputParams m_inputParams;                                          // ジョブごとに渡す設定パラメータ
        /// <summary>
        /// Filled with the model, version and build ID in pellaNex_SetParam and attached to
        /// m_inputParams as DeviceInfo.
        /// </summary>
        private CaptureDeviceInfo m_CaptureDeviceInfo;                              // 送信端末の情報パラメータ
        /// <summary>
        /// Holds the quality level, the fixed output and target settings, and either the caller's
        /// corners or automatic detection; it is attached to m_inputParams as Sbc.
        /// </summary>
        private SbcParams m_SbcParams;                                              // SbC処理に必要なパラメータ

        /// <summary>
        /// Created from the log ID by the two argument constructors; the other methods write every
        /// step and parameter value through it.
        /// </summary>
        private logger m_outLog;
        private string m_strInputFilePath = string.Empty;
        private string m_strOutFilePath = string.Empty;
        /// <summary>
        /// Contrast mode as text; pellaNex_SetParam parses it as an integer, where 1 to 3 choose
        /// the SbC quality level and 0 chooses the ModeSbCFuncStandard1_RF function.
        /// </summary>
        private string m_strInfConstrast = string.Empty;
        private string m_strUpperLeftX = string.Empty;
        private string m_strUpperLeftY = string.Empty;
        private string m_strUpperRightX = string.Empty;
        private string m_strUpperRightY = string.Empty;
        private string m_strLowerLeftX = string.Empty;
        private string m_strLowerLeftY = string.Empty;
        private string m_strLowerRightX = string.Empty;
        private string m_strLowerRightY = string.Empty;
        private string m_strModel = string.Empty;
        private string m_strVersion = string.Empty;
        /// <summary>
        /// Build ID as given by the caller; the value "9999" is passed to the library as an empty
        /// string.
        /// </summary>
        private string m_mstrBuildID = string.Empty;
        private string m_strPid = string.Empty;
        private string m_strTempFolderPath = string.Empty;                          // テンポラリファイル格納フォルダ
        /// <summary>
        /// Set by pellaNex_ProgressEvent on the library's thread. pellaNex_Execute clears it and
        /// waits on it after Fin, so the job ends only once an event has reported an end status or
        /// an error.
        /// </summary>
        private volatile bool m_Finflg;
        /// <summary>
        /// When true, the library's error code in m_ErrorCode replaces the return value of
        /// pellaNex_Execute.
        /// </summary>
        private bool m_EventError ;
        /// <summary>
        /// Holds the number of constructor arguments: 14 when page corners were given, 6 when they
        /// were not. pellaNex_SetParam uses it to choose between caller corners and automatic
        /// corner detection.
        /// </summary>
        private int m_pNum;
        /// <summary>
        /// Library error code copied from the event; pellaNex_Execute reads it only when
        /// m_EventError is true.
        /// </summary>
        private int m_ErrorCode;

        // コンストラクタ
        public pellaNex()
        {

            // The parameter objects are created here, once per instance. pellaNex_SetParam fills
            // them in place, so every run on one instance reuses the same objects.
            m_sdss              = new SoftDSS();
            m_commonParams      = new CommonParams();
            m_inputParams       = new InputParams();
            m_CaptureDeviceInfo = new CaptureDeviceInfo();
            m_SbcParams         = new SbcParams();

            // Read from the TEMP environment variable at construction and passed to
            // SoftDSS.Execute as the folder for temporary files; it is null when the variable is
            // not set.
            m_strTempFolderPath = System.Environment.GetEnvironmentVariable("TEMP");

            // --- Event Handler -------------
            m_sdss.ProgressEventHandler += new ProgressEventHandler(pellaNex_ProgressEvent);


        }
        // コンストラクタ
        public pellaNex(
            string pstrInputFilePath,                                                // 入力データファイル名（パス含む）
            string pOutputFilePath,                                                // 出力データファイル名（パス含む）
            string pInfContrast,                                                // LightButterflyモード
            string pUpperLeftX,                                                    // ROI左上X座標
            string pUpperLeftY,                                                    // ROI左上Y座標
            string pUpperRightX,                                                // ROI右上X座標
            string pUpperRightY,                                                // ROI右上Y座標
            string pLowerLeftX,                                                    // ROI左下X座標
            string pLowerLeftY,                                                    // ROI左下Y座標
            string pLowerRightX,                                                // ROI右下X座標
            string pLowerRightY,                                                // ROI右下Y座標
            string pModel,                                                        // カメラの型番
            string pVersion,                                                    // カメラのバージョン
            string pBuildID,                                                    // カメラのビルド番号
            string pId                                                            // ログ識別ID
            )
            : this()
        {
            m_strInputFilePath = pstrInputFilePath;
            m_strOutFilePath = pOutputFilePath;
            m_strInfConstrast = pInfContrast;
            // Corner coordinates stay as strings until pellaNex_SetParam, so a non-numeric value
            // fails only at run time. There int.Parse throws, and pellaNex_Execute catches the
            // exception and returns 1.
            m_strUpperLeftX = pUpperLeftX;
            m_strUpperLeftY = pUpperLeftY;
            m_strUpperRightX = pUpperRightX;
            m_strUpperRightY = pUpperRightY;
            m_strLowerLeftX = pLowerLeftX;
            m_strLowerLeftY = pLowerLeftY;
            m_strLowerRightX = pLowerRightX;
            m_strLowerRightY = pLowerRightY;
            m_strModel = pModel;
            m_strVersion = pVersion;
            m_mstrBuildID = pBuildID;
            m_outLog = new logger(pId);
            // 14 marks the corner form of the constructor and makes pellaNex_SetParam use
            // ROIPosSetFromExt with these eight coordinates.
            m_pNum = 14;
        }
        /// <summary>
        /// Same as the corner form without the eight coordinates; the coordinate fields keep their
        /// empty strings and are never parsed, because m_pNum is 6.
        /// </summary>
        public pellaNex(
            string pstrInputFilePath,                                                // 入力データファイル名（パス含む）
            string pOutputFilePath,                                                // 出力データファイル名（パス含む）
            string pInfContrast,                                                // LightButterflyモード
            string pModel,                                                        // カメラの型番
            string pVersion,                                                    // カメラのバージョン
            string pBuildID,                                                    // カメラのビルド番号
            string pId                                                            // ログ識別ID
            )
            : this()
        {
            m_strInputFilePath = pstrInputFilePath;
            m_strOutFilePath = pOutputFilePath;
            m_strInfConstrast = pInfContrast;
            m_strModel = pModel;
            m_strVersion = pVersion;
            m_mstrBuildID = pBuildID;
            m_outLog = new logger(pId);
            // 6 marks the form without corners and makes pellaNex_SetParam use ROIPosCmpAuto, so
            // the library finds the page edges itself.
            m_pNum = 6;
        }
        // ---------------------------------
        // メソッド名   :pellaNex_SetParam
        // 機能概要     :パラメータ設定
        // 引数         :なし
        // 戻り値       :void
        // 備考         :
        // ---------------------------------
        private void pellaNex_SetParam()
        {
            // Fills the four parameter objects in place and logs each value as it is set; apart
            // from the model, version, build ID, contrast mode and, in the corner form, the eight
            // coordinates, every value written here is fixed. Any int.Parse below can throw, and
            // pellaNex_Execute turns that into a return of 1.
            m_outLog.pellaNex_StatusMessage(null, null, "--- Start SetParam");

            m_outLog.pellaNex_StatusMessage(null, null, "--- CommonParams -------------------------");

            m_commonParams.ucModeCicComp = 25;
            m_outLog.pellaNex_StatusMessage(null, null, "ucModeCicComp               = " + m_commonParams.ucModeCicComp.ToString());

            m_commonParams.ucModeCropping = 2;
            m_outLog.pellaNex_StatusMessage(null, null, "ucModeCropping              = " + m_commonParams.ucModeCropping.ToString());

            m_commonParams.sValOverSizeUpCrop = 0;
            m_outLog.pellaNex_StatusMessage(null, null, "sValOverSizeUpCrop          = " + m_commonParams.sValOverSizeUpCrop.ToString());

            m_commonParams.sValOverSizeLeftCrop = 0;
            m_outLog.pellaNex_StatusMessage(null, null, "sValOverSizeLeftCrop        = " + m_commonParams.sValOverSizeLeftCrop.ToString());

            m_commonParams.sValOverSizeDownCrop = 0;
            m_outLog.pellaNex_StatusMessage(null, null, "sValOverSizeDownCrop        = " + m_commonParams.sValOverSizeDownCrop.ToString());

            m_commonParams.sValOverSizeRightCrop = 0;
            m_outLog.pellaNex_StatusMessage(null, null, "sValOverSizeRightCrop       = " + m_commonParams.sValOverSizeRightCrop.ToString());

            m_commonParams.ucValEdgeDetectionThreshold = 20;
            m_outLog.pellaNex_StatusMessage(null, null, "ucValEdgeDetectionThreshold = " + m_commonParams.ucValEdgeDetectionThreshold.ToString());

            m_commonParams.ucFitCropInPosition = FitCropInPosition.Centering;
            m_outLog.pellaNex_StatusMessage(null, null, "ucFitCropInPosition         = " + m_commonParams.ucFitCropInPosition.ToString());

            m_commonParams.ucLevelSidMeaningIndicator = 4;
            m_outLog.pellaNex_StatusMessage(null, null, "ucLevelSidMeaningIndicator  = " + m_commonParams.ucLevelSidMeaningIndicator.ToString());

            m_commonParams.ucLevelSettingMvBps = 60;
            m_outLog.pellaNex_StatusMessage(null, null, "ucDensitySettingMvBps       = " + m_commonParams.ucDensitySettingMvBps.ToString());

            m_commonParams.ucDensitySettingMvBps = 50;
            m_outLog.pellaNex_StatusMessage(null, null, "ucLevelSettingMvBps         = " + m_commonParams.ucLevelSettingMvBps.ToString());

            m_commonParams.ucValSidTxtColorRed = 0;
            m_outLog.pellaNex_StatusMessage(null, null, "ucValSidTxtColorRed         = " + m_commonParams.ucValSidTxtColorRed.ToString());

            m_commonParams.ucValSidTxtColorGreen = 0;
            m_outLog.pellaNex_StatusMessage(null, null, "ucValSidTxtColorGreen       = " + m_commonParams.ucValSidTxtColorGreen.ToString());

            m_commonParams.ucValSidTxtColorBlue = 255;
            m_outLog.pellaNex_StatusMessage(null, null, "ucValSidTxtColorBlue        = " + m_commonParams.ucValSidTxtColorBlue.ToString());

            m_commonParams.uiExtraCommonSign = 0x00000000;
            m_outLog.pellaNex_StatusMessage(null, null, "uiExtraCommonSign           = 0x" + m_commonParams.uiExtraCommonSign.ToString("X"));

            m_outLog.pellaNex_StatusMessage(null, null, "--- SoftDSS ------------------------------");

            // The common parameters are handed to the library object before the job starts,
            // together with the language and the application number.
            m_sdss.Params = m_commonParams;
            m_sdss.Language = "ja-JP";
            m_outLog.pellaNex_StatusMessage(null, null, "Language  = " + m_sdss.Language.ToString());
            m_sdss.AppNumber = 5;
            m_outLog.pellaNex_StatusMessage(null, null, "AppNumber = " + m_sdss.AppNumber.ToString());

            m_outLog.pellaNex_StatusMessage(null, null, "--- CaptureDeviceInfo --------------------");

            // Model and version are logged through ToString, so a null model or version from the
            // caller throws here, and pellaNex_Execute returns 1.
            m_CaptureDeviceInfo.Model = m_strModel;
            m_outLog.pellaNex_StatusMessage(null, null, "Model   = " + m_CaptureDeviceInfo.Model.ToString());

            m_CaptureDeviceInfo.Version = m_strVersion;
            m_outLog.pellaNex_StatusMessage(null, null, "Version = " + m_CaptureDeviceInfo.Version.ToString());
            // A build ID of exactly "9999" is sent as an empty string; any other value goes
            // through as given.
            if (m_mstrBuildID == "9999")
            {
                m_CaptureDeviceInfo.BuildID = "";
                m_outLog.pellaNex_StatusMessage(null, null, "BuildID = ");
            }
            else
            {
                m_CaptureDeviceInfo.BuildID = m_mstrBuildID;
                m_outLog.pellaNex_StatusMessage(null, null, "BuildID = " + m_CaptureDeviceInfo.BuildID.ToString());
            }
            m_outLog.pellaNex_StatusMessage(null, null, "--- SbCParams ----------------------------");
            // The contrast text is parsed again for each comparison: 1 gives HqLevelNormal, 2
            // gives HqLevelHigh and 3 gives HqLevelSuper. For 0 or any other number HQLevel is not
            // assigned and keeps whatever value the reused SbcParams object already holds. For
            // example "2" gives HqLevelHigh, while text that is not a number throws
            // FormatException here.
            if (int.Parse(m_strInfConstrast) == 1)
            {
                m_SbcParams.HQLevel = SbCHQLevel.HqLevelNormal;
            }
            else if (int.Parse(m_strInfConstrast) == 2)
            {
                m_SbcParams.HQLevel = SbCHQLevel.HqLevelHigh;
            }
            else if (int.Parse(m_strInfConstrast) == 3)
            {
                m_SbcParams.HQLevel = SbCHQLevel.HqLevelSuper;
            }


            m_outLog.pellaNex_StatusMessage(null, null, "HQLevel              = " + m_SbcParams.HQLevel.ToString());

            m_SbcParams.OutColor = SbCOutColor.OutColorBW;
            m_outLog.pellaNex_StatusMessage(null, null, "OutColor             = " + m_SbcParams.OutColor.ToString());

            m_SbcParams.Target = SbCTarget.TargetText;
            m_outLog.pellaNex_StatusMessage(null, null, "Target               = " + m_SbcParams.Target.ToString());

            // The corner form parses all eight strings in order; one bad value stops SetParam at
            // that line, with the earlier fields already set and the job not started.
            if (m_pNum == 14)
            {
                m_SbcParams.ROIPosition = SbCROIPosition.ROIPosSetFromExt;
                m_outLog.pellaNex_StatusMessage(null, null, "ROIPosition          = " + m_SbcParams.ROIPosition.ToString());

                m_SbcParams.iROITL_X = int.Parse(m_strUpperLeftX);
                m_outLog.pellaNex_StatusMessage(null, null, "iROITL_X             = " + m_SbcParams.iROITL_X.ToString());

                m_SbcParams.iROITL_Y = int.Parse(m_strUpperLeftY);
                m_outLog.pellaNex_StatusMessage(null, null, "iROITL_Y             = " + m_SbcParams.iROITL_Y.ToString());

                m_SbcParams.iROITR_X = int.Parse(m_strUpperRightX);
                m_outLog.pellaNex_StatusMessage(null, null, "iROITR_X             = " + m_SbcParams.iROITR_X.ToString());

                m_SbcParams.iROITR_Y = int.Parse(m_strUpperRightY);
                m_outLog.pellaNex_StatusMessage(null, null, "iROITR_Y             = " + m_SbcParams.iROITR_Y.ToString());

                m_SbcParams.iROIBL_X = int.Parse(m_strLowerLeftX);
                m_outLog.pellaNex_StatusMessage(null, null, "iROIBR_X             = " + m_SbcParams.iROIBL_X.ToString());

                m_SbcParams.iROIBL_Y = int.Parse(m_strLowerLeftY);
                m_outLog.pellaNex_StatusMessage(null, null, "iROIBR_Y             = " + m_SbcParams.iROIBL_Y.ToString());

                m_SbcParams.iROIBR_X = int.Parse(m_strLowerRightX);
                m_outLog.pellaNex_StatusMessage(null, null, "iROIBL_X             = " + m_SbcParams.iROIBR_X.ToString());

                m_SbcParams.iROIBR_Y = int.Parse(m_strLowerRightY);
                m_outLog.pellaNex_StatusMessage(null, null, "iROIBL_Y             = " + m_SbcParams.iROIBR_Y.ToString());
            }
            else
            {
                // Without corners the library locates the region itself, and the iROI fields are
                // left as they were.
                m_SbcParams.ROIPosition = SbCROIPosition.ROIPosCmpAuto;
                m_outLog.pellaNex_StatusMessage(null, null, "ROIPosition          = " + m_SbcParams.ROIPosition.ToString());

            }


            m_SbcParams.iOverSizeCropRatio = 00;
            m_outLog.pellaNex_StatusMessage(null, null, "iOverSizeCropRatio   = " + m_SbcParams.iOverSizeCropRatio.ToString());

            m_SbcParams.TextNoiseEnhancement = SbCTextNoiseEnhancement.TnrParamOff;
            m_outLog.pellaNex_StatusMessage(null, null, "TextNoiseEnhancement = " + m_SbcParams.TextNoiseEnhancement.ToString());

            m_outLog.pellaNex_StatusMessage(null, null, "--- InputParams --------------------------");

            // The job runs in SbC function mode, with the compression, translation and BPS modes
            // switched off.
            m_inputParams.modeFunc = FunctionMode.FunctionModeSbC;
            m_outLog.pellaNex_StatusMessage(null, null, "modeFunc           = " + m_inputParams.modeFunc.ToString());

            m_inputParams.ucModeCicFunc = CompressionMode.CompressionModeNon;
            m_outLog.pellaNex_StatusMessage(null, null, "ucModeCicFunc      = " + m_inputParams.ucModeCicFunc.ToString());

            m_inputParams.ucModeSidFunc = TranslationMode.TranslationModeOff;
            m_outLog.pellaNex_StatusMessage(null, null, "ucModeSidFunc      = " + m_inputParams.ucModeSidFunc.ToString());

            m_inputParams.ucModeMvFunc = BPSMode.BPSModeNon;
            m_outLog.pellaNex_StatusMessage(null, null, "ucModeMvFunc       = " + m_inputParams.ucModeMvFunc.ToString());

            // The function mode depends on both inputs: contrast 0 gives ModeSbCFuncStandard1_RF
            // whichever constructor was used; otherwise the corner form gives ModeSbCFuncIntACS
            // and the form without corners gives ModeSbCFuncNon. For example contrast "2" with the
            // 7-argument constructor yields HqLevelHigh, ROIPosCmpAuto and ModeSbCFuncNon.
            if (int.Parse(m_strInfConstrast) == 0)
            {
                m_inputParams.ucModeSbCFunc = ModeSbCFunc.ModeSbCFuncStandard1_RF;
            }
            else if (m_pNum == 14)
            {
                m_inputParams.ucModeSbCFunc = ModeSbCFunc.ModeSbCFuncIntACS;
            }
            else
            {
                m_inputParams.ucModeSbCFunc = ModeSbCFunc.ModeSbCFuncNon;
            }
            m_outLog.pellaNex_StatusMessage(null, null, "ucModeSbCFunc      = " + m_inputParams.ucModeSbCFunc.ToString());

            m_inputParams.ucModeIq = ACSMode.ACSModeOff;
            m_outLog.pellaNex_StatusMessage(null, null, "ucModeIq           = " + m_inputParams.ucModeIq.ToString());

            m_inputParams.ucPaperSizeFitCrop = 0;
            m_outLog.pellaNex_StatusMessage(null, null, "ucPaperSizeFitCrop = " + m_inputParams.ucPaperSizeFitCrop.ToString());

            m_inputParams.uiModePdf = 0x00000000;
            m_outLog.pellaNex_StatusMessage(null, null, "uiModePdf          = 0x" + m_inputParams.uiModePdf.ToString("X"));

            m_inputParams.uiJobPriority = 4;
            m_outLog.pellaNex_StatusMessage(null, null, "uiJobPriority      = " + m_inputParams.uiJobPriority.ToString());

            m_inputParams.ucRotation = Rotation.RotationNon;
            m_outLog.pellaNex_StatusMessage(null, null, "ucRotation         = " + m_inputParams.ucRotation.ToString());

            m_inputParams.sSkewAngleIn = 0;
            m_outLog.pellaNex_StatusMessage(null, null, "sSkewAngleIn       = " + m_inputParams.sSkewAngleIn.ToString());

            // DeviceInfo and Sbc are attached only after both objects are filled; the same two
            // objects are attached again on every run of this instance.
            m_inputParams.DeviceInfo = m_CaptureDeviceInfo;
            m_inputParams.Sbc = m_SbcParams;

            // EmbInfoStrings is set to a one-character string that holds only the NUL character.
            m_inputParams.EmbInfoStrings = '\0'.ToString();
            m_outLog.pellaNex_StatusMessage(null, null, "EmbInfoStrings     = " + m_inputParams.EmbInfoStrings.ToString());

            m_inputParams.uiExtraInputSign = 0x00000000;
            m_outLog.pellaNex_StatusMessage(null, null, "uiExtraInputSign   = " + m_inputParams.uiExtraInputSign.ToString());

            m_outLog.pellaNex_StatusMessage(null, null, "--- End SetParam");
        }
        // ---------------------------------
        // メソッド名   :pellaNex_ProgressEvent
        // 機能概要     :イベント時の処理実行
        // 引数         :引数名(I/O:説明)
        //                sender(I:イベント送信元情報)
        //                e(I:SoftDSSイベント情報)
        // 戻り値       :void
        // 備考         :
        // ---------------------------------
        private void pellaNex_ProgressEvent(object sender, SoftDSSEventArgs e)
        {
            // Runs on whatever thread SoftDSS raises its progress event from. It logs every field
            // of the event, then decides whether the job is over.
            m_outLog.pellaNex_StatusMessage(null, null, "--- Start ProgressEvent");

            m_outLog.pellaNex_StatusMessage(null, null, "--- SoftDSSEvent ------------------------");
            m_outLog.pellaNex_StatusMessage(null, null, String.Format("jobHandler        = {0:D}", e.jobHandler));
            m_outLog.pellaNex_StatusMessage(null, null, String.Format("Status            = {0}", e.Status));
            m_outLog.pellaNex_StatusMessage(null, null, String.Format("CurrentPageNumber = {0:D}", e.CurrentPageNumber));
            m_outLog.pellaNex_StatusMessage(null, null, String.Format("TotalPageNumber   = {0:D}", e.TotalPageNumber));
            m_outLog.pellaNex_StatusMessage(null, null, String.Format("ErrorCode         = {0:D}", e.ErrorCode));
            m_outLog.pellaNex_StatusMessage(null, null, String.Format("Progress          = {0:D}", e.Progress));
            m_outLog.pellaNex_StatusMessage(null, null, String.Format("PageAttribute     = {0}", e.PageAttribute));
            m_outLog.pellaNex_StatusMessage(null, null, String.Format("Orientation       = {0}", e.Orientation));
            m_outLog.pellaNex_StatusMessage(null, null, String.Format("SkewAngle         = {0}", e.SkewAngle));

            // A non-zero error code ends the wait in pellaNex_Execute and becomes its return
            // value.
            if (e.ErrorCode != 0)
            {
                m_outLog.pellaNex_StatusMessage(m_outLog.rNG, m_outLog.kDSS, "ProgressEvent Failed");
                // m_ErrorCode and m_EventError are written before m_Finflg, because
                // pellaNex_Execute reads them as soon as it sees the flag; since m_Finflg is
                // volatile, a thread that reads the flag as true also sees these two earlier
                // writes.
                m_ErrorCode = e.ErrorCode;
                m_EventError = true;
                m_Finflg = true;
            }
            else
            {
                // Without an error, only the end status finishes the job; events with any other
                // status are logged and leave the flag unset.
                if (e.Status == CoreStatus.reqFnxStatusEnd)
                {             // SbCを終了しない（原因不明）→ステータスで判断
                   m_Finflg = true;
                }
                m_outLog.pellaNex_StatusMessage(m_outLog.rOK, m_outLog.kDSS, "ProgressEvent Success");
            }
            m_outLog.pellaNex_StatusMessage(null, null, "--- End ProgressEvent");
        }
        // ---------------------------------
        // メソッド名   :pellaNex_Execute
        // 機能概要     :エラーハンドリングを行う
        // 引数         :引数名(I/O:説明)
        //                なし
        // 戻り値       :int(0:正常終了したときの値、0以外:異常終了したときの値を返す)
        // 備考         :
        // ---------------------------------
        public int pellaNex_Execute()
        {
            int rc = 1;
            // Receives the library's job handle from Execute, and the same handle is passed to
            // Fin.
            int jobHandler = 0;

            m_outLog.pellaNex_StatusMessage(null, null, "--- Start Execute");

            try
            {
                m_outLog.pellaNex_StatusMessage(null, null, " Input File is:" + m_strInputFilePath);
                m_outLog.pellaNex_StatusMessage(null, null, "Output File is:" + m_strOutFilePath);
                // The parameters are set inside the try block, so a parse failure in
                // pellaNex_SetParam is caught and returned as 1 instead of propagating to the
                // caller.
                pellaNex_SetParam();
                // A run on this instance starts without the end or error of an earlier one.
                m_Finflg = false;
                m_EventError = false;
                // Execute receives the input, output and temp paths and the filled InputParams; a
                // non-zero return goes straight back to the caller, without waiting for events and
                // without the End Execute log line.
                rc = m_sdss.Execute(m_strInputFilePath, m_strOutFilePath, m_strTempFolderPath, m_inputParams, ref jobHandler);
                m_outLog.pellaNex_StatusMessage(null, null, "Execute Return is:" + rc);

                if (rc != 0)
                {
                    m_outLog.pellaNex_StatusMessage(m_outLog.rNG, m_outLog.kDSS, "Execute Failed");
                    return rc;
                }


                // Fin is called with the handle that Execute returned; a non-zero result is
                // likewise returned at once.
                rc = m_sdss.Fin(jobHandler);
                m_outLog.pellaNex_StatusMessage(null, null, "Fin Return is:" + rc);

                if (rc != 0)
                {
                    m_outLog.pellaNex_StatusMessage(m_outLog.rNG, m_outLog.kDSS, "Fin Failed");
                    return rc;
                }

                // The loop leaves only after pellaNex_ProgressEvent sets m_Finflg, which happens
                // on the end status or on an error.
                while (m_Finflg != true)
                {
                }

                // Example: an event with ErrorCode 7 sets m_EventError, so this run returns 7; an
                // end status with error code 0 leaves rc at the 0 returned by Fin.
                if (m_EventError == true)
                {
                    rc = m_ErrorCode;
                    m_outLog.pellaNex_StatusMessage(m_outLog.rNG, m_outLog.kSbC, "Execute Failed");
                }
                else
                {

                    m_outLog.pellaNex_StatusMessage(m_outLog.rOK, m_outLog.kSbC, "Execute Success");
                }
            }
            catch (Exception ex)
            {

                // Any exception, including a parse failure in pellaNex_SetParam or one thrown by
                // the library calls, is reported as 1 and its message is logged.
                rc = 1;

                m_outLog.pellaNex_StatusMessage(m_outLog.rNG, m_outLog.kSbC, "Execute Failed");
                m_outLog.pellaNex_StatusMessage(m_outLog.rNG, m_outLog.kSbC, ex.Message);
            }
            m_outLog.pellaNex_StatusMessage(null, null, "--- End Execute");
            return rc;
        }
        // 文字認識なしケース用
        private int pellaNex_FileCopy_forStb()
        {
            // Copies the input file to the output path unchanged instead of running the library.
            // It returns 0 on success and 1 on any exception; File.Copy without an overwrite
            // argument throws when the output file already exists, so that case also returns 1.
            m_outLog.pellaNex_StatusMessage(null, null, "--- Start FileCopy");

            int rc = 1;
            try
            {
                System.IO.File.Copy(m_strInputFilePath, m_strOutFilePath);
                m_outLog.pellaNex_StatusMessage(m_outLog.rOK, m_outLog.kSbC, "FileCopy Success");
                rc = 0;
            }
            catch (Exception ex)
            {

                m_outLog.pellaNex_StatusMessage(m_outLog.rNG, m_outLog.kSbC, "FileCopy Failed");
                m_outLog.pellaNex_StatusMessage(m_outLog.rNG, m_outLog.kSbC, ex.Message);
                m_outLog.pellaNex_StatusMessage(null, null, "--- End FileCopy");
                // The catch path writes the end log line itself before returning 1, so the line is
                // logged once on either path.
                return rc;

            }
            m_outLog.pellaNex_StatusMessage(null, null, "--- End FileCopy");
            return rc;
        }
    }
}
