using System;

namespace Sharp.JALMETRA.SoftDSS
{
    /// <summary>The public surface of the SoftDSS document job library.</summary>
    public interface ISoftDSS
    {
        int Execute(string inputFile, string outputFile, string tempFolder, InputParams inputParams, ref int jobHandler);
        int Fin(int jobHandler);
        int Cancel(int jobHandler);
        int RemovePage(int jobHandler, int targetPageNum);
        int MovePage(int sourceJobHandler, int sourcePageNum, int destinationJobHandler, int destinationPageNum);
        int CopyPage(int sourceJobHandler, int sourcePageNum, int destinationJobHandler, int destinationPageNum);
        int RotatePage(int jobHandler, int targetPageNum, int RotateAngle);
        event ProgressEventHandler ProgressEventHandler;
    }

    public delegate void ProgressEventHandler(object sender, SoftDSSEventArgs e);

    /// <summary>The result codes of the library (the values its doc comments give).</summary>
    public enum SoftDSSErrorCodes
    {
        SoftDSS_OK = 0,
        SoftDSS_E_INVALID_PARAMS = 2,
        SoftDSS_E_HEAP_ERROR = 3,
        SoftDSS_E_FILEIO = 4,
        SoftDSS_E_FILE_ACCESS = 12,
        SoftDSS_E_INVALID_JOBID = 19,
        SoftDSS_E_ALREADY_PROCESS_AREA = 22,
        SoftDSS_E_INTEGRITY_ERROR = 25,
        SoftDSS_E_NOCALCULATE_AREA = 27,
        SoftDSS_E_PROTECTED_AREA = 28,
        SoftDSS_E_INTERNAL_ERROR = 29,
        SoftDSS_E_PID = 30,
        SoftDSS_E_SBC = 31,
        SoftDSS_E_INVALID_JOB_PAGECOUNT = 32,
        /// <summary>The job's temporary folder is gone or can't be made.</summary>
        SoftDSS_E_TEMPFOLDER = 40,
        /// <summary>Pages can't be added to the job (its output holds one image).</summary>
        SoftDSS_E_ADD = 41,
        /// <summary>The job queue is full.</summary>
        SoftDSS_E_BUSY = 42,
    }

    public class SoftDSSException : Exception
    {
        public uint ErrorCode { get; }

        public SoftDSSException(string message, uint errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    /// <summary>The state a progress event reports.</summary>
    public enum CoreStatus
    {
        reqFnxStatusWait = 0,
        reqFnxStatusStart,
        reqFnxStatusPage,
        reqFnxStatusPageEnd,
        reqFnxStatusOutput,
        reqFnxStatusEnd,
        reqFnxStatusCancel,
        reqFnxStatusError,
    }

    public class SoftDSSEventArgs : EventArgs
    {
        public int jobHandler { get; set; }
        public CoreStatus Status { get; set; }
        public int CurrentPageNumber { get; set; }
        public int TotalPageNumber { get; set; }
        public int ErrorCode { get; set; }
        public int Progress { get; set; }
        public PageAttribute PageAttribute { get; set; }
        public Rotation Orientation { get; set; }
        public short SkewAngle { get; set; }
    }

    public enum PageAttribute { PageAttributeNon = 0, PageAttributeText, PageAttributePhoto }
    public enum Rotation : byte { Rotation_Up = 0, Rotation_Right = 1, Rotation_Down = 2, Rotation_Left = 3, RotationNon = 4 }
    public enum ModePdfCreationDateCode { ModePdfCreationDateNow = 0, ModePdfCreationDateNon }
    public enum FitCropInPosition : byte { Centering = 0, UpperLeft, UpperRight, LowerLeft, LowerRight }
    public enum FunctionMode : byte { FunctionModeNon = 0, FunctionModeCic, FunctionModeSid, FunctionModeMv, FunctionModeSbC }
    public enum CompressionMode : byte { CompressionModeNon = 0, CompressionModeOn }
    public enum TranslationMode : byte { TranslationModeOff = 0, TranslationModeOn }
    public enum BPSMode : byte { BPSModeNon = 0, BPSModeOn }
    public enum ACSMode : byte { ACSModeOff = 0, ACSModeOn }
    public enum ModeSbCFunc : byte { ModeSbCFuncNon = 0, ModeSbCFuncStandard1_RF, ModeSbCFuncIntACS }
    public enum SbCHQLevel : byte { HqLevelNormal = 0, HqLevelHigh, HqLevelSuper }
    public enum SbCOutColor : byte { OutColorColor = 0, OutColorGray, OutColorBW }
    public enum SbCTarget : byte { TargetText = 0, TargetPhoto }
    public enum SbCROIPosition : byte { ROIPosCmpAuto = 0, ROIPosSetFromExt }
    public enum SbCTextNoiseEnhancement : byte { TnrParamOff = 0, TnrParamOn }
    public enum ModeMarkerFunc : byte { ModeMarkerFuncNon = 0, ModeMarkerFuncOn }
    public enum MarkerShape : byte { MarkerShapeRectangle = 0, MarkerShapeFree }
    public enum MarkerColor : byte { MarkerColorAuto = 0, MarkerColorRed, MarkerColorGreen, MarkerColorBlue }
    public enum MarkerCropMode : byte { MarkerCropModeNon = 0, MarkerCropModeCrop }
    public enum MarkerRemoveTarget : byte { MarkerRemoveTargetNon = 0, MarkerRemoveTargetMarker }
    public enum MarkerOutputMarkerLayer : byte { MarkerOutputMarkerLayerOff = 0, MarkerOutputMarkerLayerOn }
    public enum MarkerFillColor : byte { MarkerFillColorNon = 0, MarkerFillColorWhite }

    /// <summary>Settings of the whole library; the defaults pass checkCommonParams.</summary>
    public class CommonParams
    {
        public byte ucModeCicComp = 25;
        public byte ucModeCropping = 1;
        public short sValOverSizeUpCrop;
        public short sValOverSizeLeftCrop;
        public short sValOverSizeDownCrop;
        public short sValOverSizeRightCrop;
        public byte ucValEdgeDetectionThreshold;
        public FitCropInPosition ucFitCropInPosition;
        public byte ucLevelSidMeaningIndicator = 1;
        public byte ucLevelSettingMvBps;
        public byte ucDensitySettingMvBps;
        public byte ucValSidTxtColorRed;
        public byte ucValSidTxtColorGreen;
        public byte ucValSidTxtColorBlue;
        public uint uiExtraCommonSign;
    }

    /// <summary>Settings of one job; its Sbc, DeviceInfo and Marker exist from the start.</summary>
    public class InputParams
    {
        public FunctionMode modeFunc;
        public CompressionMode ucModeCicFunc;
        public TranslationMode ucModeSidFunc;
        public BPSMode ucModeMvFunc;
        public ACSMode ucModeIq;
        public byte ucPaperSizeFitCrop;
        public uint uiModePdf;
        public uint uiJobPriority;
        public string EmbInfoStrings = "\0";
        public uint uiExtraInputSign;
        public ModeSbCFunc ucModeSbCFunc;
        public Rotation ucRotation = Rotation.RotationNon;
        public short sSkewAngleIn;
        public ModeMarkerFunc ucModeMarkerFunc;
        public SbcParams Sbc = new SbcParams();
        public CaptureDeviceInfo DeviceInfo = new CaptureDeviceInfo();
        public MarkerParams Marker = new MarkerParams();
    }

    public class SbcParams
    {
        public SbCHQLevel HQLevel;
        public SbCOutColor OutColor;
        public SbCTarget Target;
        public SbCROIPosition ROIPosition;
        public int iROITL_X, iROITL_Y, iROITR_X, iROITR_Y, iROIBR_X, iROIBR_Y, iROIBL_X, iROIBL_Y;
        public int iOverSizeCropRatio;
        public SbCTextNoiseEnhancement TextNoiseEnhancement;
    }

    public class CaptureDeviceInfo
    {
        public string Model = "";
        public string Version = "";
        public string BuildID = "";
    }

    public class MarkerParams
    {
        public MarkerShape Shape;
        public MarkerColor Color;
        public MarkerCropMode CropMode;
        public MarkerRemoveTarget RemoveTarget;
        public MarkerOutputMarkerLayer OutputMarkerLayer;
        public MarkerFillColor FillColor;
        public byte MaximumMarkerAreaNumber;
    }
}
