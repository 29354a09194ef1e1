/*
 * Runs document jobs through native SoftDssApp_* entry points and keeps each job's page outputs
 * numbered on disk. One shared instance, reached through GetInstance, sets up its logs, base
 * folder, cancel, finalize and progress timers, a native lock and a pending-job queue in its
 * constructor, and starts its worker last. Public properties tune queue size, process count,
 * timeouts, input-file handling and thumbnail size, and UseManyProcess is ignored once sub-process
 * workers are marked initialized. Moves and copies within one job keep names PreviewImage#### and
 * folders P#### contiguous: the moved item is parked under a _tmp name, its neighbours shift one
 * number, and the parked item takes the freed slot. Most failures are written to the logs and
 * returned as integer codes such as 10, 11, 14, 20 and 100.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace JALMETRA.SoftDSS
{
    unsafe partial class CoreDLL : IDisposable
    {
        /// <summary>
        /// Shared instance returned by GetInstance; it stays null until the first call, and
        /// m_instanceLock guards both the null test and the creation.
        /// </summary>
        private static CoreDLL m_instance = null;
        private static readonly object m_instanceLock = new object();

        /// <summary>
        /// Backup target for job temp folders: CopyTempFolder copies there only when TempRemove is
        /// false, this path is non-empty and the folder exists, so the empty default turns backups
        /// off.
        /// </summary>
        public string m_strTempFolderBackupPath;

        public OnJobProgress onJobProgress;

		/// <summary>
		/// Gives every setting its default, creates the three timers idle or one-shot, allocates
		/// the native progress lock and the pending queue, and calls initializeWorker as the last
		/// step, after all of these fields hold values. Because it is public, callers can also
		/// build instances apart from the one GetInstance shares.
		/// </summary>
		public CoreDLL()
		{

            // API-level messages such as version lookups and the base folder go to the SoftDss_
            // log; file operations and native main calls made for jobs go to the SoftDssWorker_
            // log.
            m_logFile					= new LogFile("SoftDss_");
			m_workerlogFile				= new LogFile("SoftDssWorker_");
			m_fTempRemove               = true;

            m_maxRequestQueue = 10; // default queue

            // Folder holding the running assembly; it becomes both the current folder and the
            // starting base folder.
            String tmpBaseDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            m_strCurrentDir = tmpBaseDir;
            m_strBaseDir = tmpBaseDir;
            // log 파일 시작.
            if (tmpBaseDir.LastIndexOf("\\") > -1)
            {
                // Only a path containing a backslash gets the SoftDssBase subfolder appended; for
                // example C:\App becomes C:\App\SoftDssBase, while m_strCurrentDir keeps C:\App.
                // SupportedLanguage hands this base folder to native code.
                string BaseDir = Path.Combine(m_strBaseDir, "SoftDssBase");
                m_strBaseDir = BaseDir;
                m_logFile.OutputLog(String.Format("\tBaseDir [{0}]\r\n", BaseDir));
            }

            // cancel timeout..
            m_nCancelTimeout = 0;
            m_idCancel = -1; // 취소 안됨...
            m_timerCancelDelegate = new TimerCallback(onCancelTimeoutWrap);
            // With both due time and period Infinite the cancel timer never fires until Change
            // starts it; onCancelTimeoutWrap receives this instance as its state.
            m_timerCancel = new Timer(m_timerCancelDelegate, this, Timeout.Infinite, Timeout.Infinite);

            // finalize timeout
            m_nFinalizeTimeout = 0;
            // Finalize ticks go through onFinalizeTimeoutWrap with this instance as state.
            m_timerFinalizeDelegate = new TimerCallback(onFinalizeTimeoutWrap);
            // 50msec 마다 closehandle시도..
            m_timerFinalize = new Timer(m_timerFinalizeDelegate, this, Timeout.Infinite, 50);

            // progress timeout
            m_nProgressIntervalTime = 0;
            // Progress ticks go through onProgressTimeoutWrap, which throws away the first tick
            // and only flips m_ProgressInitializeDone.
            m_timerProgresseDelegate = new TimerCallback(onProgressTimeoutWrap);
            m_ProgressInitializeDone = false;
            // Due in 1 ms with no period, so this single tick fires right after construction and
            // is the one swallowed as the initialization tick.
            m_timerProgress = new Timer(m_timerProgresseDelegate, this, 1, Timeout.Infinite);

            // The lock lives in native memory from @new and must be initialized here before any
            // EnterCriticalSection on it.
            m_pcsProgress = (_RTL_CRITICAL_SECTION*)@new((uint)sizeof(_RTL_CRITICAL_SECTION));
            InitializeCriticalSection(m_pcsProgress);
            // 전체 페이지 진행 알림 정보
            m_pProgressJobParam = null;

            // subproc and worker
            m_subProcWorkerInitialized = false;
            // Stays 0 until initializeSubProcWorker stores its worker count; Main forwards this
            // value as its last argument.
            m_useManyProcess = 0;

            m_nowActiveProcess = 0;
            m_nowOutgenProcess = 0;

            m_ProcessingPages = 0;
            // The page limit is read from native code once, at construction; ProcessMaxPage
            // reports this field.
            m_ProcessMaxPage = SoftDssApp_GetProcessMaxPage();

            // The pending queue is a native QUEUE whose head node comes from AddHead; its uCount
            // feeds ProcessingJobs.
            m_pendingJob = (QUEUE*)@new((uint)sizeof(QUEUE));
            try
            {
                // When @new yields null the field is left null and no head node is added.
                if (m_pendingJob != null)
                {
                    m_pendingJob->pFirst = null;
                    m_pendingJob->uCount = 0;
                    m_pendingJob->pFirst = m_pendingJob->AddHead();
                }
                else
                {
                    m_pendingJob = null;
                }
            }
            catch
            {
                // If setting up the head throws, the native block is freed and the exception
                // rethrown, so construction fails without keeping the allocation.
                delete(m_pendingJob);
                throw;
            }

            m_nInputFileMode = 0;
            m_nKeepInputFile = 0; // default delete input file
            m_strTempFolderBackupPath = "";

            // Thumbnail defaults: mode 0, resolution 0 by 0, and a 128 by 128 maximum size.
            m_ucModeMkThumbnailImage = 0;
            m_usThumbnailImageResolutionX = 0;
            m_usThumbnailImageResolutionY = 0;
            m_usThumbnailImageMaxWidth = 128;
            m_usThumbnailImageMaxHeight = 128;

            //생성자에서 쓰레드 생성 및 시작 호출    
            initializeWorker();
		}

        /// <summary>
        /// Construction, including the initializeWorker call, runs while the lock is held, so other
        /// first callers wait until it finishes and then get the same object.
        /// </summary>
        public static CoreDLL GetInstance()
        {
            // The instance is created on first call, and the same one is returned afterwards, also
            // to threads that ask at the same time.
            lock (m_instanceLock)
            {
                if (m_instance == null)
                {
                    m_instance = new CoreDLL();
                }

                return m_instance;
            }
        }

        /// <summary>
        /// Stored as int: a value above 2147483647 turns negative in the field, though reading it
        /// back casts to the same uint that was set.
        /// </summary>
        public UInt32 MaxJobQueue
        {
            set
            { // limit max jobs
                this.m_maxRequestQueue = (int)value;
            }
            get
            {
                return (UInt32)this.m_maxRequestQueue;
            }
        }

        /// <summary>
        /// Writes are silently dropped once m_subProcWorkerInitialized is true;
        /// initializeSubProcWorker also overwrites the value with the count of workers it started.
        /// </summary>
        public UInt32 UseManyProcess
        {
            set
            {
                if (!this.m_subProcWorkerInitialized)
                {
                    this.m_useManyProcess = value;
                }
            }
            get
            {
                return this.m_useManyProcess;
            }
        }

        /// <summary>
        /// Counts jobs across the request queues plus the pending queue's uCount. Reading it has a
        /// side effect: when the total is 0, m_ProcessingPages is reset to 0. Example: 2 queued and
        /// 1 pending returns 3 and leaves the page count alone.
        /// </summary>
        public UInt32 ProcessingJobs
        {
            get
            {
                UInt32 count = getAllRequestQueueSize();

                // 현재 실행중인 작업이랑 구분할려면.. 여기서 감지해야되는게..
                UInt32 current_count = (uint)m_pendingJob->uCount;
                count += current_count;

                if (count == 0)
                {
                    m_ProcessingPages = 0;
                }
                return count;
            }
        }

        /// <summary>
        /// Returns the volatile page counter, which a read of ProcessingJobs zeroes whenever no job
        /// remains.
        /// </summary>
        public UInt32 ProcessingPages
        {
            get
            {
                return m_ProcessingPages;
            }
        }

        /// <summary>
        /// Set and read through casts, so the int field gives back any uint that was stored.
        /// </summary>
        public UInt32 CancelTimeout
        {
            set
            {
                m_nCancelTimeout = (int)value;
            }
            get
            {
                return (uint)m_nCancelTimeout;
            }
        }

        /// <summary>
        /// Same cast rule as CancelTimeout; its timer reaches onFinalizeTimeout through
        /// onFinalizeTimeoutWrap.
        /// </summary>
        public UInt32 FinalizeTimeout
        {
            set
            {
                m_nFinalizeTimeout = (int)value;
            }
            get
            {
                return (uint)m_nFinalizeTimeout;
            }
        }

        /// <summary>
        /// InHandlerMoveInputFile reads this: 1 copies the input beside the page output, 2 moves
        /// it, and 0 or any other value leaves the input where it is.
        /// </summary>
        public UInt32 InputFileMode
        {
            set
            {
                m_nInputFileMode = (int)value;
            }
            get
            {
                return (uint)m_nInputFileMode;
            }
        }

        /// <summary>
        /// Nonzero values up to 100 are raised to 100, so setting 50 reads back 100; 0 is kept as
        /// 0, and values above 100, such as 250, are stored unchanged.
        /// </summary>
        public UInt32 ProgresseIntervalTime
        {
            set
            {
                if (0 != value && value <= 100)
                {
                    m_nProgressIntervalTime = 100;
                }
                else
                {
                    m_nProgressIntervalTime = (int)value;
                }
            }
            get
            {
                return (uint)m_nProgressIntervalTime;
            }
        }

        public UInt32 KeepInputFile
        {
            set
            {
                m_nKeepInputFile = (int)value;
            }
            get
            {
                return (uint)m_nKeepInputFile;
            }
        }
        
        /// <summary>
        /// Main_Ext writes the parameter block's own thumbnail flag, 1 on its first pass and 0 on
        /// the final pass, and does not read this property.
        /// </summary>
        public Byte ucModeMkThumbnailImage
        {
            set
            {
                m_ucModeMkThumbnailImage = value;
            }
            get
            {
                return m_ucModeMkThumbnailImage;
            }
        }

        /// <summary>
        /// The resolution and maximum-size properties are plain stores of ushort values with no
        /// range checks; the constructor starts them at 0, 0, 128 and 128.
        /// </summary>
        public UInt16 usThumbnailImageResolutionX
        {
            set
            {
                m_usThumbnailImageResolutionX = value;
            }
            get
            {
                return m_usThumbnailImageResolutionX;
            }
        }

        public UInt16 usThumbnailImageResolutionY
        {
            set
            {
                m_usThumbnailImageResolutionY = value;
            }
            get
            {
                return m_usThumbnailImageResolutionY;
            }
        }

        public UInt16 usThumbnailImageMaxWidth
        {
            set
            {
                m_usThumbnailImageMaxWidth = value;
            }
            get
            {
                return m_usThumbnailImageMaxWidth;
            }
        }

        public UInt16 usThumbnailImageMaxHeight
        {
            set
            {
                m_usThumbnailImageMaxHeight = value;
            }
            get
            {
                return m_usThumbnailImageMaxHeight;
            }
        }

        /// <summary>
        /// Reads the public m_ProcessMaxPage field filled from SoftDssApp_GetProcessMaxPage in the
        /// constructor; code that writes the field directly changes what this returns.
        /// </summary>
        public int ProcessMaxPage
        {
            get
            {
                return m_ProcessMaxPage;
            }
        }

        /// <summary>
        /// The U1 marshalling makes the bool a single byte at interop boundaries. Default true;
        /// false, together with a usable m_strTempFolderBackupPath, makes CopyTempFolder back up
        /// job temp folders.
        /// </summary>
        public Boolean TempRemove
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_fTempRemove = value;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_fTempRemove;
            }
        }

        public LogFile Log
        {
            get
            {
                return m_logFile;
            }
        }
        public LogFile WorkerLog
        {
            get
            {
                return m_workerlogFile;
            }
        }

        /// <summary>
        /// Copies the native NUL-terminated version text into a managed string. If the call throws,
        /// the message goes to the API log and null is returned, so callers must handle null.
        /// </summary>
        public String InHandlerVersion()
        {
            string verstr = null;
            try
            {
                verstr = new string(SoftDssApp_InHandlerGetVersion());
            }
            catch (Exception ex)
            {
                string errorlog = String.Format("!!!!!error!!!!!\r\nInside API Exception!!\r\n" +
                                                "\t[SoftDssApp_InHandlerGetVersion]\r\n" +
                                                "\t{0}\r\n", ex.Message);
                m_logFile.OutputLog(errorlog);
            }

            return verstr;
        }

        /// <summary>
        /// Same pattern as InHandlerVersion for the main module: a thrown call is logged and gives
        /// null.
        /// </summary>
        public String MainVersion()
        {
            string verstr = null;
            try
            {
                verstr = new string(SoftDssApp_GetVersion());
            }
            catch (Exception ex)
            {
                string errorlog = String.Format("!!!!!error!!!!!\r\nInside API Exception!!\r\n" +
                                                "\t[SoftDssApp_GetVersion]\r\n" +
                                                "\t{0}\r\n", ex.Message);
                m_logFile.OutputLog(errorlog);
            }

            return verstr;
        }

        /// <summary>
        /// Same pattern for the output generator's version text.
        /// </summary>
        public String OutGenVersion()
        {
            string verstr = null;
            try
            {
                verstr = new string(SoftDssApp_OutGenGetVersion());
            }
            catch (Exception ex)
            {
                string errorlog = String.Format("!!!!!error!!!!!\r\nInside API Exception!!\r\n" +
                                                "\t[SoftDssApp_OutGenGetVersion]\r\n" +
                                                "\t{0}\r\n", ex.Message);
                m_logFile.OutputLog(errorlog);
            }

            return verstr;
        }

        /// <summary>
        /// Passes the base folder as a UTF-16 buffer from the global heap; the finally block frees
        /// it whether the native call returns or throws, so native code may use the pointer only
        /// during the call. Returns null after a logged exception.
        /// </summary>
        public String SupportedLanguage()
        {
            string verstr = null;
            IntPtr strBaseDirPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(m_strBaseDir);
            try
            {
                verstr = new string(SoftDssApp_GetSupportedLangs((char*)strBaseDirPtr.ToPointer()));
            }
            catch (Exception ex)
            {
                string errorlog = String.Format("!!!!!error!!!!!\r\nInside API Exception!!\r\n" +
                                                "\t[SoftDssApp_GetSupportedLangs]\r\n" +
                                                "\t{0}\r\n", ex.Message);
                m_logFile.OutputLog(errorlog);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(strBaseDirPtr);
            }

            return verstr;
        }

        // Job의 tmp와 output경로에 Volume할당량 체크
        public int checkSoftDssFreeSpace(_JobParam* pJobParam)
        {
            // Unpacks the job's output file and temp folder into managed strings and forwards its
            // requested free size.
            return checkSoftDssFreeSpace(ToManagedString(&pJobParam->outputFile), ToManagedString(&pJobParam->tempFolder), pJobParam->requestFreeSize);
        }
        // tmp와 out경로의 Volume할당량 체크
        public int checkSoftDssFreeSpace(String outputFile, String tempFolder, _ULARGE_INTEGER requestSize)
        {
            int nRet;
            nRet = checkFreeSpace(tempFolder, requestSize);
            if (nRet == -1)
            {
                return 11;
            }
            if (nRet == 0)
            {
                return 10;
            }
            if (String.Compare(Path.GetPathRoot(tempFolder), Path.GetPathRoot(outputFile), true) != 0) // 다른 볼륨이면.. 출력폴더도 체크.. 
            {
                nRet = checkFreeSpace(outputFile, requestSize);
                if (nRet == -1)
                {
                    return 11;
                }
                if (nRet == 0)
                {
                    return 10;
                }
            }
            return 0;
        }

        public static void onCancelTimeoutWrap(Object source)
        {
            CoreDLL core = source as CoreDLL;
            // 취소폴링 중지..
            core.m_timerCancel.Change(Timeout.Infinite, Timeout.Infinite);
            // The timer is stopped before the loop runs, so a periodic schedule cannot start a
            // second overlapping call while this one works.
            core.onCancelTimeoutLoop();
        }

        /// <summary>
        /// Same stop-then-loop sequence for a direct call instead of a timer tick.
        /// </summary>
        public void onCancelTimeout()
        {
            // 취소폴링 중지..
            m_timerCancel.Change(Timeout.Infinite, Timeout.Infinite);
            onCancelTimeoutLoop();
        }

        public static void onFinalizeTimeoutWrap(Object source)
        {
            CoreDLL core = source as CoreDLL;
            // Every finalize tick goes straight to onFinalizeTimeout; unlike the progress wrapper
            // there is no first-tick skip.
            core.onFinalizeTimeout();
        }

        public static void onProgressTimeoutWrap(Object source)
        {
            CoreDLL core = source as CoreDLL;
            // Only the first tick after construction sets the flag and returns; every later tick
            // runs onProgressTimeout.
            if (!core.m_ProgressInitializeDone)
            {
                core.m_ProgressInitializeDone = true;
                return; // first call return..
            }
            core.onProgressTimeout();
        }

        /// <summary>
        /// Closes the gap left after one preview file was deleted. With the folder listed in name
        /// order, page i sits at index i - 2 and is renamed to PreviewImage{i-1}, for i from
        /// renStartPageNum up to nIndexNumTmp + 1. Example: after deleting page 3, a start of 4
        /// renames PreviewImage0004 to 0003, then 0005 to 0004. The first failed move logs, returns
        /// 100 and stops, leaving earlier renames in place.
        /// </summary>
        public int renamePrevFile(int renStartPageNum, _JobParam* pJobParam)
        {
            int ret = 0;
            int i; //start은 단위가 1..

            String srcFilePath;
            String destFilePath;

            string[] files;

            string prevPreviewDir;
	    
            // 이전 모든 파일 이름 바꾸기.. 이름 순서대로 되어있으니.. [굳]
            prevPreviewDir = getPreviewImageDir(pJobParam);
            // The listing is taken once, before any rename, so every step of the loop uses paths
            // from this snapshot.
            files = getFilesInNameOrder(prevPreviewDir);

            for (i = renStartPageNum; i <= pJobParam->nIndexNumTmp + 1; i++)
            {
                String physicalIndono;
                String srcFileName;
                String srcFileExtension;
                // For i equal to 2 this picks files[0], the same entry the general i - 2 index
                // gives.
                if (1 == (i - 1))
                {
                    destFilePath = files[0];
                    srcFilePath = destFilePath;
                    srcFileExtension = Path.GetExtension(files[0]);
                }
                else
                {
                    srcFileName = files[(i - 2)];
                    srcFilePath = srcFileName;
                    srcFileExtension = Path.GetExtension(files[(i - 2)]);
                }

                // Four-digit zero padding gives page 12 the suffix 0012, keeping name order equal
                // to page order for the index lookups.
                physicalIndono = String.Format("{0:D4}", (i - 1));
                destFilePath = "PreviewImage" + physicalIndono;
                destFilePath = Path.Combine(prevPreviewDir, destFilePath);
                // Each file keeps its own extension, so pages of different image types can sit
                // side by side.
                destFilePath += srcFileExtension;
                try
                {
                    File.Move(srcFilePath, destFilePath);
                }
                catch (Exception e)
                {
                    String errlog = String.Format("!!!!!error!!!!!\r\nPreviewImage RenamePrev Exception!!\r\n\t{0}\r\n", e.Message);
                    m_workerlogFile.OutputLog(errlog);
                    ret = 100;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Moves page folder P{source} to a later slot within one job: it is parked as
        /// P{source}_tmp, each folder after it moves down one number, and the parked folder takes
        /// the last freed name. Example with source 2, destination 5 and nIndexNumTmp 9: P0002 to
        /// P0002_tmp, P0003 to P0002, P0004 to P0003, P0005 to P0004, then P0002_tmp to P0005.
        /// </summary>
        public int renamePrevDirectory_SameJob(int sourcePageNum, int destinationPageNum, _JobParam* pJobParam)
        {
            int ret = 0;
            int i;
            String prevPreviewDir;
            String destinationDirPath;
            String sourceDirPath;
            String tempDirPath;
            String renErrorLog;
            String physicalIndono;
            // outputLocalPath is read as a wide string whose text sits behind __Bx.__ptr when
            // _Length is 8 or more and inline in __Bx.__buf otherwise; the P#### folders live
            // directly under it.
            char* outputLocalPtr = pJobParam->outputLocalPath._Length >= 8 ? pJobParam->outputLocalPath.__Bx.__ptr : pJobParam->outputLocalPath.__Bx.__buf;
            prevPreviewDir = new string(outputLocalPtr);

            int renStartPageNum = sourcePageNum + 1; //start은 단위가 1
            int renEndPageNum = destinationPageNum;

            //Folder Rename One Time
            physicalIndono = String.Format("P{0:D4}", sourcePageNum);
            sourceDirPath = Path.Combine(prevPreviewDir, physicalIndono);
            // Parking under a _tmp name frees P{source} so the following folder can take that
            // number.
            tempDirPath = sourceDirPath + "_tmp";
            try
            {
                Directory.Move(sourceDirPath, tempDirPath);
            }
            catch (Exception e)
            {
                renErrorLog = String.Format("!!!!!error!!!!!\r\nFolder RenamePrev Exception!!\r\n\t{0}\r\n", e.Message);
                m_workerlogFile.OutputLog(renErrorLog);
                ret = 20;
                return ret;
            }

            int tmpEndPageNum;
            // When nIndexNumTmp equals destination - 1 the end is pulled back by one: with
            // destination 5 and nIndexNumTmp 4, only P0003 and P0004 shift and the parked folder
            // lands on P0004.
            if (pJobParam->nIndexNumTmp == (renEndPageNum - 1))
            {
                tmpEndPageNum = renEndPageNum - 1;
            }
            else
            {
                tmpEndPageNum = renEndPageNum;
            }
            renEndPageNum = tmpEndPageNum;
            // Ascending order matters, since each move targets the name the previous step just
            // freed.
            for (i = renStartPageNum; i <= renEndPageNum; i++)
            {
                physicalIndono = String.Format("P{0:D4}", i);
                sourceDirPath = Path.Combine(prevPreviewDir, physicalIndono);

                physicalIndono = String.Format("P{0:D4}", (i - 1));
                destinationDirPath = Path.Combine(prevPreviewDir, physicalIndono);
                try
                {
                    Directory.Move(sourceDirPath, destinationDirPath);
                }
                catch (Exception e)
                {
                    renErrorLog = String.Format("!!!!!error!!!!!\r\nFolder RenamePrev Exception!!\r\n\t{0}\r\n", e.Message);
                    m_workerlogFile.OutputLog(renErrorLog);
                    // A failed move returns 20 at once; earlier moves are not undone and the _tmp
                    // folder may remain.
                    ret = 20;
                    return ret;
                }
            }

            physicalIndono = String.Format("P{0:D4}", renEndPageNum);
            destinationDirPath = Path.Combine(prevPreviewDir, physicalIndono);
            try
            {
                Directory.Move(tempDirPath, destinationDirPath);
            }
            catch (Exception e)
            {
                renErrorLog = String.Format("!!!!!error!!!!!\r\nFolder RenameBack Exception!!\r\n\t{0}\r\n", e.Message);
                m_workerlogFile.OutputLog(renErrorLog);
                ret = 20;
                return ret;
            }
            return ret;
        }
        /// <summary>
        /// File counterpart of renamePrevDirectory_SameJob: the preview file at position source is
        /// parked as name_tmp, each later file takes its predecessor's full name, and the parked
        /// file becomes PreviewImage{end} with its own extension. Example with source 2,
        /// destination 4, nIndexNumTmp 9: 0002 to 0002_tmp, 0003 to 0002, 0004 to 0003, then the
        /// parked file to 0004. Failures log and return 100.
        /// </summary>
        public int renamePrevFile_SameJob(int sourcePageNum, int destinationPageNum, _JobParam* pJobParam)
        {
            int ret = 0;
            int i; //start은 단위가 1..

            String srcFilePath;
            String destFilePath;
            String tempFilePath;

            string prevPreviewDir;

            int renStartPageNum = sourcePageNum + 1; //start은 단위가 1
            int renEndPageNum = destinationPageNum;

            string[] files;

            // 이전 모든 파일 이름 바꾸기.. 이름 순서대로 되어있으니.. [굳]
            prevPreviewDir = getPreviewImageDir(pJobParam);
            files = getFilesInNameOrder(prevPreviewDir);

            String physicalIndono;
            String srcFileName;
            String srcFileExtension;
            String PhysicalName;

            // Listing entries are full paths; the base name gives the parking name beside it, e.g.
            // PreviewImage0002_tmp.png.
            physicalIndono = files[sourcePageNum - 1];
            srcFilePath = physicalIndono;
            srcFileName = Path.GetFileNameWithoutExtension(physicalIndono);
            srcFileExtension = Path.GetExtension(files[(sourcePageNum - 1)]);
            tempFilePath = Path.Combine(prevPreviewDir, srcFileName + "_tmp");
            tempFilePath += srcFileExtension;
            try
            {
                File.Move(srcFilePath, tempFilePath);
            }
            catch (Exception e)
            {
                String errlog = String.Format("!!!!!error!!!!!\r\nPreviewImage tmp File of Same Job RenamePrev Exception!!\r\n\t{0}\r\n", e.Message);
                m_workerlogFile.OutputLog(errlog);
                ret = 100;
                return ret;
            }

            int tmpEndPageNum;
            // Same end adjustment as the folder version when nIndexNumTmp equals destination - 1.
            if (pJobParam->nIndexNumTmp == (renEndPageNum - 1))
            {
                tmpEndPageNum = renEndPageNum - 1;
            }
            else
            {
                tmpEndPageNum = renEndPageNum;
            }
            renEndPageNum = tmpEndPageNum;
            for (i = renStartPageNum; i <= renEndPageNum; i++)
            {
                // Renaming to files[i - 2] reuses the predecessor's whole name including its
                // extension, so a shifted file takes the extension of the slot it lands in.
                srcFilePath = files[(i - 1)];
                destFilePath = files[(i - 2)];
                try
                {
                    File.Move(srcFilePath, destFilePath);
                }
                catch (Exception e)
                {
                    String errlog = String.Format("!!!!!error!!!!!\r\nPreviewImage File of Same Job RenamePrev Exception!!\r\n\t{0}\r\n", e.Message);
                    m_workerlogFile.OutputLog(errlog);
                    ret = 100;
                    return ret;
                }
            }

            physicalIndono = String.Format("{0:D4}", (renEndPageNum));
            PhysicalName = "PreviewImage" + physicalIndono;
            PhysicalName = PhysicalName + srcFileExtension;
            destFilePath = Path.Combine(prevPreviewDir, PhysicalName);
            try
            {
                File.Move(tempFilePath, destFilePath);
            }
            catch (Exception e)
            {
                String errlog = String.Format("!!!!!error!!!!!\r\nPreviewImage File of RenameBack Exception!!\r\n\t{0}\r\n", e.Message);
                m_workerlogFile.OutputLog(errlog);
                ret = 100;
                return ret;
            }
            return ret;
        }


        /// <summary>
        /// Opens a gap at destinationPageNum by shifting files up one number, starting at the top
        /// so each target name is already free. rbindex runs from nIndexNumTmp - 1 down to
        /// destinationPageNum, and files[rbindex - 1] becomes PreviewImage{rbindex + 1}. Example
        /// with nIndexNumTmp 4 and destination 2: files[2] to 0004, then files[1] to 0003, leaving
        /// 0002 free. A failure logs, returns 100 and stops.
        /// </summary>
        public int renameBackFile(int destinationPageNum, _JobParam* pJobParam)
        {
            int ret = 0;
            string[] files;
            string befFilePath;
            string rbFilePath;
            string rbFileName;
            string rbFileExtension;
            int rbindex = pJobParam->nIndexNumTmp - 1;


            string prevPreviewDir = getPreviewImageDir(pJobParam);
            files = getFilesInNameOrder(prevPreviewDir);

            for (; rbindex >= destinationPageNum; rbindex--)
            {
                befFilePath = files[rbindex - 1];
                rbFileExtension = Path.GetExtension(files[(rbindex - 1)]);
                // The new name keeps the shifted file's own extension.
                rbFileName = "PreviewImage" + String.Format("{0:D4}", (rbindex + 1));
                rbFilePath = Path.Combine(prevPreviewDir, rbFileName);
                rbFilePath = rbFilePath + rbFileExtension;
                try
                {
                    File.Move(befFilePath, rbFilePath);
                }
                catch (Exception e)
                {
                    String errlog = String.Format("!!!!!error!!!!!\r\nPreviewImage File RenameBack Exception!!\r\n\t{0}\r\n", e.Message);
                    m_workerlogFile.OutputLog(errlog);
                    ret = 100;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Moves (job true) or copies (job false) page folder P{source} to an earlier or equal slot
        /// within one job, shifting the folders in between up one number from the top down. Move
        /// example, source 5 and destination 2: P0005 to P0005_tmp, P0004 to P0005, P0003 to P0004,
        /// P0002 to P0003, then the parked folder to P0002. Failures log and return 20.
        /// </summary>
        public int renameBackDirectory_SameJob(int sourcePageNum, int destinationPageNum, _JobParam* pJobParam, [MarshalAs(UnmanagedType.U1)] Boolean job)
        {
            int ret = 0;
            int i;
            String prevPreviewDir;
            String destinationDirPath;
            String sourceDirPath;
            String tempDirPath;
            String renErrorLog;
            String physicalIndono;

            String backupdestinationDirPath;
            String backupsourceDirPath;

            char* outputLocalPtr = pJobParam->outputLocalPath._Length >= 8 ? pJobParam->outputLocalPath.__Bx.__ptr : pJobParam->outputLocalPath.__Bx.__buf;
            prevPreviewDir = new string(outputLocalPtr);

            physicalIndono = String.Format("P{0:D4}", sourcePageNum);
            sourceDirPath = Path.Combine(prevPreviewDir, physicalIndono);
            tempDirPath = sourceDirPath + "_tmp";

            if (job == true)
            {//same job
                try
                {
                    Directory.Move(sourceDirPath, tempDirPath);
                }
                catch (Exception e)
                {
                    renErrorLog = String.Format("!!!!!error!!!!!\r\nFolder of Same Move Job RenameBack Exception!!\r\n\t{0}\r\n", e.Message);
                    m_workerlogFile.OutputLog(renErrorLog);
                    ret = 20;
                    return ret;
                }

                // Descending order keeps P{i+1} free at each step, because the folder above was
                // moved or parked first.
                for (i = sourcePageNum - 1; i >= destinationPageNum; i--)
                {
                    try
                    {
                        backupsourceDirPath = String.Format("P{0:D4}", i);
                        sourceDirPath = Path.Combine(prevPreviewDir, backupsourceDirPath);
                        backupdestinationDirPath = String.Format("P{0:D4}", (i + 1));
                        destinationDirPath = Path.Combine(prevPreviewDir, backupdestinationDirPath);
                        Directory.Move(sourceDirPath, destinationDirPath);
                    }
                    catch (Exception e)
                    {
                        renErrorLog = String.Format("!!!!!error!!!!!\r\nFolder of Same Move Job RenameBack Exception!!\r\n\t{0}\r\n", e.Message);
                        m_workerlogFile.OutputLog(renErrorLog);
                        ret = 20;
                        return ret;
                    }

                }
            }
            else
            {//Same File Copy...
                // Copy mode fills P{source}_tmp from P{source} and keeps the original, so every
                // folder from nIndexNumTmp down to the destination shifts up. Example with
                // nIndexNumTmp 6, source 4 and destination 2: P0006 to P0007 through P0002 to
                // P0003, then the copy lands in P0002 and the original page 4 is now P0005.
                ret = singlePageCopy(tempDirPath, sourceDirPath);
                if (0 != ret) return ret;
                //file copy...
                for (i = ((int)pJobParam->nIndexNumTmp); i >= destinationPageNum; i--)
                {
                    try
                    {
                        backupsourceDirPath = String.Format("P{0:D4}", i);
                        sourceDirPath = Path.Combine(prevPreviewDir, backupsourceDirPath);
                        backupdestinationDirPath = String.Format("P{0:D4}", (i + 1));
                        destinationDirPath = Path.Combine(prevPreviewDir, backupdestinationDirPath);
                        Directory.Move(sourceDirPath, destinationDirPath);
                    }
                    catch (Exception e)
                    {
                        renErrorLog = String.Format("!!!!!error!!!!!\r\nFolder of Same Copy Job RenameBack Exception!!\r\n\t{0}\r\n", e.Message);
                        m_workerlogFile.OutputLog(renErrorLog);
                        ret = 20;
                        return ret;
                    }
                }
            }

            // Both modes finish by moving the _tmp folder into the destination name the shifts
            // freed.
            physicalIndono = String.Format("P{0:D4}", destinationPageNum);
            destinationDirPath = Path.Combine(prevPreviewDir, physicalIndono);
            try
            {
                Directory.Move(tempDirPath, destinationDirPath);
            }
            catch (Exception e)
            {
                renErrorLog = String.Format("!!!!!error!!!!!\r\nFolder of Same Job RenameBack Exception!!\r\n\t{0}\r\n", e.Message);
                m_workerlogFile.OutputLog(renErrorLog);
                ret = 20;
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// File counterpart of renameBackDirectory_SameJob. With job true the file at position
        /// source is parked as name_tmp and files from source - 1 down to the destination take
        /// their successor's name; with job false a copy goes to the _tmp name and files from
        /// nIndexNumTmp - 1 down shift up instead. The _tmp file then becomes
        /// PreviewImage{destination} with the source's extension. Errors log and return 100.
        /// </summary>
        public int renameBackFile_SameJob(int sourcePageNum, int destinationPageNum, _JobParam* pJobParam, [MarshalAs(UnmanagedType.U1)] Boolean job)
        {
            int ret = 0;

            int targetPageNum;

            string[] files;

            String prevPreviewDir;
  
            prevPreviewDir = getPreviewImageDir(pJobParam);
            files = getFilesInNameOrder(prevPreviewDir);

            String physicalIndono;
            String srcFileName;
            String srcFileExtension;
            String PhysicalName;

            // The listing is taken before any change, and files[sourcePageNum - 1] is the page
            // being moved or copied.
            physicalIndono = files[sourcePageNum - 1];
            string soureFile = physicalIndono;
            srcFileName = Path.GetFileNameWithoutExtension(physicalIndono);
            srcFileExtension = Path.GetExtension(files[(sourcePageNum - 1)]);
            string sourcePath = Path.Combine(prevPreviewDir, srcFileName + "_tmp");
            sourcePath = sourcePath + srcFileExtension;

            int copy_result = 0;
            if (job == true)
            {//same job
                try
                {
                    File.Move(soureFile, sourcePath);
                }
                catch (Exception e)
                {
                    String errlog = String.Format("!!!!!error!!!!!\r\nPreviewImage tmp File of Same Job RenameBack Exception!!\r\n\t{0}\r\n", e.Message);
                    m_workerlogFile.OutputLog(errlog);
                    ret = 100;
                    return ret;
                }
                // Move example, source 5 and destination 2: 0005 to 0005_tmp, 0004 to 0005, 0003
                // to 0004, 0002 to 0003, then the parked file to 0002.
                for (targetPageNum = sourcePageNum - 1; targetPageNum >= destinationPageNum; targetPageNum--)
                {
                    try
                    {
                        string prevfile_path = files[targetPageNum - 1];
                        string newfile_path = files[targetPageNum];
                        File.Move(prevfile_path, newfile_path);
                    }
                    catch (Exception e)
                    {
                        String errlog = String.Format("!!!!!error!!!!!\r\nPreviewImage File of Same Move Job RenameBack Exception!!\r\n\t{0}\r\n", e.Message);
                        m_workerlogFile.OutputLog(errlog);
                        ret = 100;
                        return ret;
                    }
                }
            }
            else
            {
                //copy file same folder....
                copy_result = singleFileCopy(sourcePath, soureFile);
                // singleFileCopy takes the destination first, so the source page is copied to its
                // _tmp name and the original stays in place.
                if (copy_result != 0)
                { return 100; }
                for (targetPageNum = pJobParam->nIndexNumTmp - 1; targetPageNum >= destinationPageNum; targetPageNum--)
                {//destinationpage-1 >= Present Page
                    try
                    {
                        string prevfile_path = files[targetPageNum - 1];
                        string newfile_path;
                        // The top file has no successor in the listing, so its new name is built
                        // as PreviewImage{target + 1} with the copied page's extension. Example
                        // with nIndexNumTmp 5, source 3, destination 2: 0004 to 0005, 0003 to
                        // 0004, 0002 to 0003, then the copy becomes 0002.
                        if (targetPageNum == pJobParam->nIndexNumTmp - 1)
                        {
                            String physicIndono = String.Format("{0:D4}", (targetPageNum + 1));
                            String newfilename_path = "PreviewImage" + physicIndono;
                            newfilename_path = newfilename_path + srcFileExtension;
                            newfilename_path = Path.Combine(prevPreviewDir, newfilename_path);
                            newfile_path = newfilename_path;
                        }
                        else
                        {
                            newfile_path = files[targetPageNum];
                        }
                        File.Move(prevfile_path, newfile_path);
                    }
                    catch (Exception e)
                    {
                        String errlog = String.Format("!!!!!error!!!!!\r\nPreviewImage tmp File of Same Copy Job RenameBack Exception!!\r\n\t{0}\r\n", e.Message);
                        m_workerlogFile.OutputLog(errlog);
                        ret = 100;
                        return ret;
                    }

                }
            }
            physicalIndono = String.Format("{0:D4}", (destinationPageNum));
            PhysicalName = "PreviewImage" + physicalIndono;
            PhysicalName = PhysicalName + srcFileExtension;
            string physical_path = Path.Combine(prevPreviewDir, PhysicalName);
            try
            {
                File.Move(sourcePath, physical_path);
            }
            catch (Exception e)
            {
                String errlog = String.Format("!!!!!error!!!!!\r\nPreviewImage File of RenameBack Exception!!\r\n\t{0}\r\n", e.Message);
                m_workerlogFile.OutputLog(errlog);
                ret = 100;
                return ret;
            }
            // Any copy failure has already returned, so copy_result is 0 here.
            return copy_result;
        }


        // 하위 디렉토리의 모든 파일과 폴더 삭제...
        public int singlePageDirRemove(String remDirPath)
        {
            String s;
            int ret;
            try
            {
                Directory.Delete(remDirPath, true);
            }
            catch (Exception e)
            {
                String errlog = String.Format("!!!!!error!!!!!\r\nSingle Page Directory Remove Exception!!\r\n\t{0}\r\n", e.Message);
                m_workerlogFile.OutputLog(errlog);
                ret = 20;
                return ret;
            }
            if (!Directory.Exists(remDirPath))
            {
                return 0;
            }
            // Format with no arguments just yields the literal message.
            s = string.Format("Folder is Exists. Folder Remove Failed!!", new object[0]);
            m_workerlogFile.OutputLog(s);
            return 20;
        }

        /// <summary>
        /// Returns 0 when the file is absent afterwards, including when it never existed, since
        /// File.Delete does not fail on a missing file, and 20 if it is still there. Exceptions
        /// from File.Delete are not caught and reach the caller.
        /// </summary>
        public int singlePageFileRemove(String remFilePath)
        {
            String s;
            File.Delete(remFilePath);
            if (!File.Exists(remFilePath))
            {
                return 0;
            }
            else
            {
                s = string.Format("File is Exists. File Remove Failed!!", new object[0]);
                m_workerlogFile.OutputLog(s);
                return 20;
            }
        }

        // 하위 모든 파일 폴더 복사.. 
        public int singlePageCopy(String destinationCopyPageDirPath, String sourceCopyPageDirPath)
        {
            if (!Directory.Exists(destinationCopyPageDirPath))
            {
                Directory.CreateDirectory(destinationCopyPageDirPath);
            }
            int i, j;
            string[] files;
            string[] dirs;
            string dirPath, destDirPath;


            files = Directory.GetFiles(sourceCopyPageDirPath);
            for (j = 0; j < files.Length; j++)
            {
                string fileName = Path.GetFileName(files[j]);
                string destFilePath = Path.Combine(destinationCopyPageDirPath, fileName);
                try
                {
                    File.Copy(files[j], destFilePath, true);
                }
                catch (Exception e)
                {
                    String errlog = String.Format("!!!!!error!!!!!\r\nSingle Page Copy Exception!!\r\n\t{0}\r\n", e.Message);
                    m_workerlogFile.OutputLog(errlog);
                    return 20;
                }
            }
            dirs = Directory.GetDirectories(sourceCopyPageDirPath);
            if (0 < dirs.Length)
            {
                for (i = 0; i < dirs.Length; i++)
                {
                    dirPath = Path.GetFileName(dirs[i]);
                    destDirPath = Path.Combine(destinationCopyPageDirPath, dirPath);
                    int ret = singlePageCopy(destDirPath, dirs[i]);
                    if (0 != ret)
                    {
                        return ret;
                    }
                }
            }
            return 0;
        }
        public int singleFileCopy(String destinationCopyFileDirPath, String sourceCopyFilePath)
        {
            try
            {
                File.Copy((sourceCopyFilePath), destinationCopyFileDirPath, true);
            }
            catch (Exception e)
            {
                String errlog = String.Format("!!!!!error!!!!!\r\nSingle File Copy Exception!!\r\n\t{0}\r\n", e.Message);
                m_workerlogFile.OutputLog(errlog);
                return 20;
            }
            return 0;
        }


        /// <summary>
        /// Creates a fresh folder under tempFolder named by the local time as MMddHHmmssff, so 3
        /// January 14:05:09.27 gives 010314050927. If that name exists it keeps reading the clock
        /// until the name is unused. The lock serializes callers of this method, so two of them
        /// cannot pick and create the same name.
        /// </summary>
        public unsafe String CreateTempDir(String tempFolder)
        {
            String tempPath;
            // m_pcsCreateTempDir must already be an initialized critical section when this runs.
            EnterCriticalSection(m_pcsCreateTempDir);
            try
            {
                DateTime nowtime = DateTime.Now; //date type
                tempPath = Path.Combine(tempFolder, nowtime.ToString("MMddHHmmssff")); // date to String
                while (Directory.Exists(tempPath) == true)
                {
                    DateTime tmptime = DateTime.Now;
                    tempPath = Path.Combine(tempFolder, tmptime.ToString("MMddHHmmssff"));
                }
                // Creating the folder inside the lock claims the name before the next caller tests
                // it.
                Directory.CreateDirectory(tempPath);
            }
            finally
            {
                LeaveCriticalSection(m_pcsCreateTempDir);
            }
            return tempPath;
        }

        /// <summary>
        /// Forwards to the overload that also takes the current sub-process count.
        /// </summary>
        private unsafe int Main(String outFilename, String outResFilename, String inFilename, String tempDir, ref SoftDssApp_InfoCtrl param, _JobParam* pJobParam)
        {
            return Main(outFilename, outResFilename, inFilename, tempDir, ref param, pJobParam, m_useManyProcess);
        }
        /// <summary>
        /// Runs SoftDssApp_Main once or twice. When ucModeOutGenPhase is nonzero, each of mode bits
        /// 4 and 2 that is clear in ucMode is requested in reqext, and a first pass runs with
        /// ucMode = ~reqext &amp; 15, the thumbnail flag set and phase 0. After it succeeds the
        /// matching realtime data levels are copied into the kias_ fields and a final pass runs
        /// with the requested bits added and the saved phase; a first-pass error is returned
        /// without the final pass.
        /// </summary>
        private unsafe int Main_Ext(char* cstrOutFilename, char* cstrOutBinFilename, char* cstrInFilename, char* cstrInBase, char* cstrTemp, SoftDssApp_InfoCtrl* ptsParm)
        {
            byte reqext;
            int error;
            int restore;

            byte mode = (byte)ptsParm->ucMode;
            byte outGenPhase = ptsParm->ucModeOutGenPhase;
            reqext = 0;
            if (outGenPhase != 0)
            {
                // Inverting the mode turns each clear bit into a set one for the tests below.
                // Example: mode 9 (binary 1001) has bits 4 and 2 clear, so reqext is 6; the first
                // pass uses ~6 & 15 = 9 and the final pass 6 | 9 = 15.
                restore = ~mode;
                if ((restore & 4) == 4) // bit test
                {
                    reqext = 4;
                }
                if ((restore & 2) == 2) // bit test
                {
                    reqext = (byte)(reqext | 2);
                }
            }
            if (reqext != 0)
            {
                // 이미지 마크만 추출하는 기능임..
                ptsParm->ucMode = (sbyte)(~reqext & 15);
                ptsParm->ucModeMkThumbnailImage = 1;
                ptsParm->ucModeOutGenPhase = 0;
                DateTime startTime = DateTime.Now;
                error = SoftDssApp_Main(cstrOutFilename, cstrOutBinFilename, cstrInFilename, cstrInBase, cstrTemp, ptsParm);
                // Data levels are copied only on success, and only for the bits the first pass was
                // asked to produce.
                if (error == 0)
                {
                    if ((reqext & 4) != 0)
                    {
                        ptsParm->kias_DataLevel = ptsParm->ucRealtimeDataLevel;
                    }
                    if ((reqext & 2) != 0)
                    {
                        ptsParm->kias_DataLevelPostProcessing = ptsParm->usRealtimeDataLevelPostProcessing;
                    }
                }
                // Elapsed time, return code and the parameter block are logged after the first
                // pass whether it succeeded or not.
                string str = string.Format("called SoftDssApp_Main [{0} ms] : return [{1}]\r\n\t{2}\r\n", m_logFile.TimeSpanToString(DateTime.Now - startTime), error, SoftDssApp_InfoCtrlToString(ptsParm));
                m_workerlogFile.OutputLog(str);
                if (error != 0)
                {
                    return error;
                }
            }
            // The final pass always clears the thumbnail flag and restores the saved phase; with
            // reqext 0 it is the only call and keeps the mode unchanged.
            ptsParm->ucMode = (sbyte)(reqext | mode);
            ptsParm->ucModeMkThumbnailImage = 0;
            ptsParm->ucModeOutGenPhase = outGenPhase;
            error = SoftDssApp_Main(cstrOutFilename, cstrOutBinFilename, cstrInFilename, cstrInBase, cstrTemp, ptsParm);
            return error;
        }

        /// <summary>
        /// Moves a file if it exists, first replacing a read-only attribute with Normal, which also
        /// clears its other attributes. Any failure, such as an existing destination, is only
        /// logged, so callers must check the file system afterwards, as InHandlerMoveInputFile
        /// does.
        /// </summary>
        private void moveFile(String delFilePath, String moveDestPath)
        {
            if (File.Exists(delFilePath) == true)
            {
                FileInfo finfo = new FileInfo(delFilePath);
                if ((finfo.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    finfo.Attributes = FileAttributes.Normal;
                }
                try
                {
                    finfo.MoveTo(moveDestPath);
                }
                catch (IOException e)
                {
                    m_workerlogFile.OutputLog(
                                            "Worker : Move File[" + delFilePath + "]-[" + moveDestPath + "]\r\n\t"
                                            + e.Message + "\r\n"
                                            );

                }
                catch (Exception e)
                {
                    m_workerlogFile.OutputLog(
                                            "Worker : Move File[" + delFilePath + "]-[" + moveDestPath + "]\r\n\t"
                                            + e.Message + "\r\n"
                                            );
                }
            }
        }

        /// <summary>
        /// Same pattern for deletion: a missing file is ignored, read-only is cleared, and failures
        /// are only logged.
        /// </summary>
        private void deleteFile(String delFilePath)
        {
            if (File.Exists(delFilePath) == true)
            {
                FileInfo finfo = new FileInfo(delFilePath);
                if ((finfo.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    finfo.Attributes = FileAttributes.Normal;
                }
                try
                {
                    finfo.Delete();
                }
                catch (IOException e)
                {
                    m_workerlogFile.OutputLog(
                                            "Worker : Delete File[" + delFilePath + "]\r\n\t"
                                            + e.Message + "\r\n"
                                            );

                }
                catch (Exception e)
                {
                    m_workerlogFile.OutputLog(
                                            "Worker : Delete File[" + delFilePath + "]\r\n\t"
                                            + e.Message + "\r\n"
                                            );
                }
            }
        }

        /// <summary>
        /// Deletes a folder or file with up to 51 attempts, sleeping 20 ms after each, and stops as
        /// soon as nothing exists at the path. Returns 0 when neither a folder nor a file remains,
        /// otherwise 14. Example: a folder gone after the second attempt logs retry[2] and returns
        /// 0; a path absent from the start returns 0 with no log.
        /// </summary>
        private int deleteFileSystemEntries(String path)
        {
            int cnt = 0;
            int ret = 14;
            do
            {
                if (Directory.Exists(path) == true)
                {
                    deleteRecursive(path);
                }
                else if (File.Exists(path) == true)
                {
                    deleteFile(path);
                }
                else
                {
                    break;
                }
                ++cnt;
                Thread.Sleep(20);
            } while (cnt <= 50);

            // A folder still present keeps the initial 14; a leftover file also gives 14.
            if (!Directory.Exists(path))
            {
                if (File.Exists(path)) // file이면...
                {
                    ret = 14;
                }
                else
                {
                    ret = 0;
                }
            }

            if (cnt != 0)
            {
                m_workerlogFile.OutputLog("Worker : Delete[" + path + "] retry[" + cnt + "]\n");
            }
            return ret;
        }

        /// <summary>
        /// Deletes files first, then subfolders depth-first, clears a read-only attribute and
        /// removes the folder non-recursively. Every failure is only logged, and a folder that
        /// still has content after these passes fails to delete and is logged too.
        /// </summary>
        public void deleteRecursive(string path)
        {
            if (Directory.Exists(path) == true)
            {
                int i, j;
                string[] files;
                string[] dirs;


                files = Directory.GetFiles(path);
                for (j = 0; j < files.Length; j++)
                {
                    string f = files[j];
                    deleteFile(f);
                }

                dirs = Directory.GetDirectories(path);
                if (0 < dirs.Length)
                {
                    for (i = 0; i < dirs.Length; i++)
                    {
                        string p = dirs[i];
                        deleteRecursive(p);
                    }
                }

                // check attribute
                DirectoryInfo dinfo = new DirectoryInfo(path);
                if ((dinfo.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    dinfo.Attributes = FileAttributes.Normal;
                }

                try
                {
                    Directory.Delete(path);
                }
                catch (Exception e)
                {
                    m_workerlogFile.OutputLog(
                                            "Worker : Delete Folder[" + path + "]\r\n\t"
                                            + e.Message + "\r\n"
                                            );
                }
            }
        }

        /// <summary>
        /// Copies each file in temp whose base name is exactly PreviewImage, compared
        /// case-sensitively, into the job's preview folder as PreviewImage{NowPage:D4} with its own
        /// extension. Example: NowPage 7 and PreviewImage.png give PreviewImage0007.png. The folder
        /// is created if missing, copy errors are not caught, and a normal return is 0.
        /// </summary>
        private unsafe int createPreviewFile(_JobParam* pJobParam, string temp, int NowPage)
        {
            int i;
            string targetFile;
            string[] srcfiles;
            string filename;
            string extension;

            string physicalIndex;

            string previewImageDir = getPreviewImageDir(pJobParam);

            if (!Directory.Exists(previewImageDir))
            {
                Directory.CreateDirectory(previewImageDir);
            }

            srcfiles = Directory.GetFiles(temp);
            for (i = 0; i < srcfiles.Length; ++i)
            {
                filename = Path.GetFileNameWithoutExtension(srcfiles[i]);
                if (filename == "PreviewImage")
                {
                    extension = Path.GetExtension(srcfiles[i]);
                    physicalIndex = String.Format("{0:D4}", NowPage);
                    targetFile = filename + physicalIndex;
                    targetFile = targetFile + extension;
                    targetFile = Path.Combine(previewImageDir, targetFile);

                    // Overwrite is on, so producing the same page again replaces its earlier
                    // preview.
                    File.Copy(srcfiles[i], targetFile, true);
                }
            }

            return 0;
        }


        private unsafe int removePreviewFile(_JobParam* pJobParam, int targetPageNum)
        {
            int nRet;
            string[] previewfiles = getFilesInNameOrder(getPreviewImageDir(pJobParam));

            // The file for the page is found by its position in the listing. If the removal
            // reports failure, its code is returned and no renumbering happens.
            nRet = singlePageFileRemove(previewfiles[(targetPageNum - 1)]);
            if (0 != nRet)
            {
                return nRet;
            }
            // Later pages shift down only when the removed page was not the last one, nIndexNumTmp
            // + 1. Example: removing page 3 of 6 starts renamePrevFile at 4 and renames 0004
            // through 0006 to 0003 through 0005.
            if (targetPageNum != (pJobParam->nIndexNumTmp + 1))
            {
                nRet = renamePrevFile(targetPageNum + 1, pJobParam);
                if (0 != nRet)
                {
                    return nRet;
                }
            }
            return nRet;
        }


        /// <summary>
        /// Moves one preview page between two jobs: the destination gap is opened first, the source
        /// file is copied into it as PreviewImage{destination} with its own extension, the source
        /// file is deleted, and later source pages shift down unless it was the last. A copy
        /// failure returns 100; other steps return their own codes.
        /// </summary>
        private unsafe int movePreviewFile(_JobParam* pSourceJobParam, _JobParam* pDestinationJobParam, int sourcePageNum, int destinationPageNum)
        {
            int ret;
            string destination_Filename;
            string hangeulName_extension;
            string destFile;
            String physicalIndex;
            string[] sourceFiles;
            string[] destinationFiles;

            string sourceJobPreviewImageDir = getPreviewImageDir(pSourceJobParam);
            string destinationJobPreviewImageDir = getPreviewImageDir(pDestinationJobParam);

            ret = renameBackFile(destinationPageNum, pDestinationJobParam);
            if (0 != ret)
            {
                return ret;
            }

            // Both folders are listed after the shift, so the paths match the renamed files.
            sourceFiles = getFilesInNameOrder(sourceJobPreviewImageDir);
            destinationFiles = getFilesInNameOrder(destinationJobPreviewImageDir);

            hangeulName_extension = Path.GetExtension(sourceFiles[(sourcePageNum - 1)]);
            physicalIndex = String.Format("{0:D4}", destinationPageNum);
            destination_Filename = "PreviewImage" + physicalIndex;
            destFile = Path.Combine(destinationJobPreviewImageDir, destination_Filename);
            destFile = destFile + hangeulName_extension;
            // singleFileCopy takes the destination path first.
            if (0 != singleFileCopy(destFile, sourceFiles[(sourcePageNum - 1)]))
            {
                return 100;
            }

            ret = singlePageFileRemove(sourceFiles[(sourcePageNum - 1)]);
            if (0 != ret)
            {
                return ret;
            }
            // Same closing step as removePreviewFile, applied to the source job.
            if (sourcePageNum != (pSourceJobParam->nIndexNumTmp + 1))
            {
                ret = renamePrevFile(sourcePageNum + 1, pSourceJobParam);
                if (0 != ret)
                {
                    return ret;
                }
            }
            return ret;
        }

        private unsafe int movePreviewFile_sameJobId(_JobParam* pJobParam, int sourcePageNum, int destinationPageNum)
        {
            String source_Path;
            int ret;

            source_Path = getPreviewImageDir(pJobParam);

            // Forward moves use renamePrevFile_SameJob; backward or same-position moves use
            // renameBackFile_SameJob in move mode. With equal pages the file is parked and renamed
            // back to PreviewImage{page} with its own extension.
            if (sourcePageNum < destinationPageNum)
            {//source < destination
                ret = renamePrevFile_SameJob(sourcePageNum, destinationPageNum, pJobParam);
            }
            else
            {
                ret = renameBackFile_SameJob(sourcePageNum, destinationPageNum, pJobParam, true);
            }

            return ret;
        }


        private unsafe int copyPreviewFile(_JobParam* pSourceJobParam, _JobParam* pDestinationJobParam, int sourcePageNum, int destinationPageNum)
        {
            int ret;
            String destination_path;
            String destination_Filename;
            String hangeulName_extension;
            String physicalIndex;
            String[] sourceFiles;
            String[] destinationFiles;

            string sourceJobPreviewImageDir = getPreviewImageDir(pSourceJobParam);
            string destinationJobPreviewImageDir = getPreviewImageDir(pDestinationJobParam);

            // The gap at the destination is opened first, and the destination folder is listed
            // only afterwards. A failed shift returns its error.
            ret = renameBackFile(destinationPageNum, pDestinationJobParam);
            if (0 != ret)
            {
                return ret;
            }

            sourceFiles = getFilesInNameOrder(sourceJobPreviewImageDir);
            destinationFiles = getFilesInNameOrder(destinationJobPreviewImageDir);

            // The copy keeps the source page's extension, and the result is singleFileCopy's 0 or
            // 20.
            hangeulName_extension = Path.GetExtension(sourceFiles[(sourcePageNum - 1)]);
            physicalIndex = String.Format("{0:D4}", (destinationPageNum));
            destination_Filename = "PreviewImage" + physicalIndex;
            destination_path = Path.Combine(destinationJobPreviewImageDir, destination_Filename);
            destination_path = destination_path + hangeulName_extension;
            return singleFileCopy(destination_path, sourceFiles[(sourcePageNum - 1)]);
        }

        /// <summary>
        /// Copies a preview page to another position in the same job. For a later destination the
        /// gap is opened with renameBackFile and the relisted source file is copied in; the shift
        /// only touches positions at or above the destination, so the source index still names the
        /// same page. For an earlier or equal destination renameBackFile_SameJob in copy mode does
        /// the work, and any failure is reported as 100.
        /// </summary>
        private unsafe int copyPreviewFile_sameJobId(_JobParam* pJobParam, int sourcePageNum, int destinationPageNum)
        {
            int ret;
            String destination_path;
            String destination_Filename;
            String hangeulName_extension;
            String physicalIndex;

            string[] sourceFiles;

            String sourceJobPreviewImageDir = getPreviewImageDir(pJobParam);

            if (sourcePageNum < destinationPageNum)
            {//Source  < Destination
                ret = renameBackFile(destinationPageNum, pJobParam);
                if (0 != ret)
                {
                    return ret;
                }
                sourceFiles = getFilesInNameOrder(sourceJobPreviewImageDir);
                hangeulName_extension = Path.GetExtension(sourceFiles[(sourcePageNum - 1)]);
                physicalIndex = String.Format("{0:D4}", (destinationPageNum));
                destination_Filename = "PreviewImage" + physicalIndex;
                destination_path = Path.Combine(sourceJobPreviewImageDir, destination_Filename);
                destination_path = destination_path + hangeulName_extension;
                ret = singleFileCopy(destination_path, sourceFiles[(sourcePageNum - 1)]);
            }
            else
            {//Source > Destiantion
                ret = renameBackFile_SameJob(sourcePageNum, destinationPageNum, pJobParam, false);
                if (0 != ret)
                {
                    return 100;
                }
            }

            return ret;
        }

        /// <summary>
        /// A force-stop flag of 0x1 takes the cancel path whatever the error; otherwise the error
        /// path runs only when err or the job's errCode is nonzero, and with both zero nothing is
        /// requested.
        /// </summary>
        private unsafe void requestWorkerErrorCancel(_JobParam* pJobParam, JOBSTATUS nowJobStatus, JOBSTATUS nextJobStatus, int err)
        {
            if (0x1 == pJobParam->ucForceStop)
            {
                requestWorkerCancel(pJobParam, nowJobStatus, nextJobStatus, err);
            }
            else if ((0 != err) || (0 != pJobParam->errCode))
            {
                requestWorkerError(pJobParam, nowJobStatus, nextJobStatus, err);
            }
        }

        /// <summary>
        /// Runs when the request worker ends: an exception restarts it with this instance as
        /// argument while m_fWorkerAlive is true, and a cancellation sets m_exitEvent so a thread
        /// waiting for shutdown can continue. A normal finish does nothing.
        /// </summary>
        private void runWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (m_fWorkerAlive == true)
                {
                    m_workerlogFile.OutputLog("WorkerThread : Exception[ " + e.Error.Message + "]\r\n\t--> WorkerThread Reboot");
                    m_requestWorker.RunWorkerAsync(/*argument*/this);
                }
            }
            else if (e.Cancelled == true)
            {
                m_workerlogFile.OutputLog("WorkerThread : Cancel. --> Cancel Event Set.");
                m_exitEvent.Set();
            }
        }

        /// <summary>
        /// Starts proccont background workers, each given its index as argument, then blocks until
        /// m_subProcReady holds proccont entries, waking on m_subProcReadyEvent and resetting it
        /// before counting again. With proccont 0 no worker starts and no wait happens. The count
        /// is stored in m_useManyProcess only after all workers report ready.
        /// </summary>
        private unsafe void initializeSubProcWorker(int proccont)
        {
            // 스레드 생성
            void* voidPtr_tmp;
            // The sub-process lock is native memory and is initialized before any worker starts.
            voidPtr_tmp = @new((uint)sizeof(_RTL_CRITICAL_SECTION));
            m_pcssubProc = (_RTL_CRITICAL_SECTION*)voidPtr_tmp;
            InitializeCriticalSection((_RTL_CRITICAL_SECTION*)voidPtr_tmp);

            m_subProcWorker = new BackgroundWorker[proccont];
            m_DssConfig = new DssConfig[proccont];
            m_subProcEvent = new ManualResetEvent[proccont];
            m_subProcExitEvent = new ManualResetEvent[proccont];
            m_subProcReady = new List<short>();
            m_subProcEnd = new List<short>();
            m_subProcReadyEvent = new ManualResetEvent(false);

            int i; // i = iter
            for (i = 0; i < m_subProcWorker.Length; ++i)
            {
                m_DssConfig[i] = new DssConfig();
                m_subProcEvent[i] = new ManualResetEvent(false);
                m_subProcExitEvent[i] = new ManualResetEvent(false);

                BackgroundWorker worker = new BackgroundWorker();
                worker.WorkerSupportsCancellation = true;
                worker.DoWork += new DoWorkEventHandler(subProcWorker);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(runsubProcWorkerCompleted);
                worker.RunWorkerAsync(/*argument*/i);
            }
            // wait all process launching
            if (m_subProcReady.Count != proccont)
            {
                do
                {
                    m_subProcReadyEvent.WaitOne();
                    m_subProcReadyEvent.Reset();
                } while (m_subProcReady.Count != proccont);
            }

            m_useManyProcess = (uint)proccont;

            return;
        }

        /// <summary>
        /// Finishing sub-process workers, with or without error, trigger no action.
        /// </summary>
        private void runsubProcWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }


        /// <summary>
        /// Copies the job's page temp folder into the backup folder under the temp folder's last
        /// path segment, so a temp folder named 010314050927 is copied to a folder of that name in
        /// the backup path. Path.GetFileName gives an empty name for a path ending in a separator,
        /// which would target the backup folder itself.
        /// </summary>
        private unsafe void CopyTempFolder(_JobParam* pJobParam)
        {
            if (m_fTempRemove == false &&
                m_strTempFolderBackupPath.Length > 0 &&
                Directory.Exists(m_strTempFolderBackupPath))
            {
                string tempdir = ToManagedString(&pJobParam->tempPageJobFolder);
                string copyDir = Path.GetFileName(tempdir);
                // copy
                CopyDirectory(tempdir, Path.Combine(m_strTempFolderBackupPath, copyDir), true);
            }
        }

        /// <summary>
        /// Keeps a copy of the input as orgImage plus the input's extension inside
        /// P{iStaFolderNum:D4} under outDir; for example page 3 and a.tif give
        /// outDir\P0003\orgImage.tif. Returns 0 on success, 5 on an IO error or an input that could
        /// not be moved, and a Win32 error's native code; other exception types reach the caller.
        /// </summary>
        private int InHandlerMoveInputFile(string outDir, string inFilename, int iStaFolderNum)
        {
            int ret = 0;
            string orgPathBakFile;
            try
            {
                if (m_nInputFileMode != 0)
                {
                    orgPathBakFile = "orgImage" + Path.GetExtension(inFilename);
                    orgPathBakFile = Path.Combine(string.Format("P{0:D4}", iStaFolderNum), orgPathBakFile);
                    orgPathBakFile = Path.Combine(outDir, orgPathBakFile);

                    switch (m_nInputFileMode)
                    {
                        case 1: // copy
                            // File.Copy without overwrite throws an IOException when the backup
                            // already exists or its folder is missing, which ends as code 5.
                            File.Copy(inFilename, orgPathBakFile);
                            break;
                        case 2: // Move
                            {
                                int cnt = 0;

                                // Up to 51 attempts 20 ms apart, ending early once the input is
                                // gone; moveFile only logs its failures, so the loop judges
                                // success by the file's presence.
                                while (cnt <= 50 && File.Exists(inFilename) == true)
                                {
                                    moveFile(inFilename, orgPathBakFile);
                                    ++cnt;
                                    Thread.Sleep(20);
                                }                            
                                // An input still there after the retries was not backed up.
                                if (File.Exists(inFilename))
                                {
                                    ret = 5;
                                }
                            }
                            break;
                    }
                }
            }
            catch (Win32Exception e)
            {
                String errlog = String.Format("!!!!!error!!!!!\r\nInside API Exception!!\r\n" +
                                                "\t[SoftDssApp_MainInHandler]\r\n" +
                                                "\t{0}\r\n", e.Message);
                m_workerlogFile.OutputLog(errlog);
                ret = e.NativeErrorCode;
            }
            catch (IOException e)
            {
                m_workerlogFile.OutputLog(
                                            "!!!!!error!!!!!\r\nInside IO Exception!!\r\n" +
                                            "\t" + e.Message + "\r\n"
                                            );
                ret = 5;
            }

            return ret;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseUnmanagedResources();
            }
        }

        // Implement IDisposable.
        public void Dispose()
        {
            // GC.SuppressFinalize follows the release, so no finalizer runs for this object
            // afterwards.
            Dispose(true /*disposing*/);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Checked by runWorkerCompleted to decide whether a failed request worker is restarted.
        /// </summary>
        private volatile bool m_fWorkerAlive;
        /// <summary>
        /// Volatile makes each read of these fields see the latest write from any thread.
        /// </summary>
        private volatile int m_idCancel;        
        private volatile uint m_nowActiveProcess;
        private volatile uint m_nowOutgenProcess;        
        private volatile uint m_ProcessingPages;

        private string m_strCurrentDir;
        private string m_strBaseDir;
        /// <summary>
        /// Native lock serializing CreateTempDir.
        /// </summary>
        private unsafe _RTL_CRITICAL_SECTION* m_pcsCreateTempDir;

        // create Sub Threads
        private unsafe _RTL_CRITICAL_SECTION* m_pcsRequestQueue;
        private unsafe REQUESTQUEUE*[] m_requestQueue;
        private BackgroundWorker m_requestWorker;             // Worker Thread  
        private ManualResetEvent m_requestEvent;        //for request
        /// <summary>
        /// Set by runWorkerCompleted when the request worker is cancelled.
        /// </summary>
        private ManualResetEvent m_exitEvent;       // for exit
        /// <summary>
        /// Per-worker arrays sized in initializeSubProcWorker; each worker was started with its
        /// index into them as argument.
        /// </summary>
        private BackgroundWorker[] m_subProcWorker;
        private ManualResetEvent[] m_subProcEvent;
        private ManualResetEvent[] m_subProcExitEvent;
        private DssConfig[] m_DssConfig;

        private unsafe _RTL_CRITICAL_SECTION* m_pcssubProc;           //critical section
        /// <summary>
        /// Its count reaching the worker number ends the start-up wait in initializeSubProcWorker.
        /// </summary>
        private List<short> m_subProcReady; //ready um
        private List<short> m_subProcEnd; // end index of subprocess_worker

        /// <summary>
        /// Default 10; exposed through MaxJobQueue.
        /// </summary>
        private int m_maxRequestQueue;                 // for request queue control
        private unsafe _RTL_CRITICAL_SECTION* m_pcsRequest;                          // CriticalSection Value for request
        private unsafe _RTL_CRITICAL_SECTION* m_pcsFreeSpace;
        private unsafe _ULARGE_INTEGER* m_pUseSpace;

        /// <summary>
        /// 0 until initializeSubProcWorker sets it; exposed through UseManyProcess.
        /// </summary>
        private uint m_useManyProcess;
        private bool m_subProcWorkerInitialized;

        private ManualResetEvent m_subProcReadyEvent;
        // communication to main module thread -> to request thread
        private int m_nCancelTimeout;           // in second
        private int m_nFinalizeTimeout;         // in second
        /// <summary>
        /// 0 or at least 100 when set through ProgresseIntervalTime.
        /// </summary>
        private int m_nProgressIntervalTime;
        private int m_nInputFileMode;
        /// <summary>
        /// Public, so it can be changed outside ProcessMaxPage, which has no setter.
        /// </summary>
        public int m_ProcessMaxPage;

        // cancel event
        private Timer m_timerCancel;
        private TimerCallback m_timerCancelDelegate;

        // finalize event
        private Timer m_timerFinalize;
        private TimerCallback m_timerFinalizeDelegate;

        // progress event
        private bool m_ProgressInitializeDone;

        private Timer m_timerProgress;
        private TimerCallback m_timerProgresseDelegate;
        private unsafe _RTL_CRITICAL_SECTION* m_pcsProgress;           //critical section
        private unsafe _JobParam* m_pProgressJobParam;

        /// <summary>
        /// Native queue built in the constructor; its uCount is part of ProcessingJobs.
        /// </summary>
        private unsafe QUEUE* m_pendingJob;
        private bool m_fTempRemove;
        private int m_nKeepInputFile;

        private Byte m_ucModeMkThumbnailImage;
        private UInt16 m_usThumbnailImageResolutionX;
        private UInt16 m_usThumbnailImageResolutionY;
        private UInt16 m_usThumbnailImageMaxWidth;
        private UInt16 m_usThumbnailImageMaxHeight;

        private LogFile m_logFile;
        private LogFile m_workerlogFile;
    }
}
