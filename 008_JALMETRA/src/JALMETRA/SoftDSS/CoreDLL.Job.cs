using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Sharp.JALMETRA.SoftDSS;

namespace JALMETRA.SoftDSS
{
    /// <summary>Where a job stands.</summary>
    enum JOBSTATUS
    {
        JOBSTATUS_QUEUED = 0,
        JOBSTATUS_PROCESSING,
        /// <summary>Its pages are made; it waits for Fin (pages may be edited now).</summary>
        JOBSTATUS_WAIT_FIN,
        JOBSTATUS_OUTPUT,
        JOBSTATUS_END,
        JOBSTATUS_CANCEL,
        JOBSTATUS_ERROR,
    }

    /// <summary>One job, kept in native memory while it lives.</summary>
    [StructLayout(LayoutKind.Sequential)]
    unsafe struct _JobParam
    {
        public int nJobId;
        public JOBSTATUS status;
        public uint uiJobPriority;
        /// <summary>The number of pages made (and, while pages are edited, the count the helpers expect).</summary>
        public int nIndexNumTmp;
        public int nTotalPage;
        public byte ucForceStop;
        public byte ucFinRequest;
        public int errCode;
        public long finRequestTicks;
        public _WSTRING inputFile;
        public _WSTRING outputFile;
        /// <summary>The caller's temp folder.</summary>
        public _WSTRING tempFolder;
        /// <summary>This job's folder under tempFolder.</summary>
        public _WSTRING tempJobFolder;
        /// <summary>The temp folder of the page being made.</summary>
        public _WSTRING tempPageJobFolder;
        /// <summary>The page folders P0001, P0002, … of the job.</summary>
        public _WSTRING outputLocalPath;
        public _ULARGE_INTEGER requestFreeSize;
        public SoftDssApp_InfoCtrl info;
    }

    [StructLayout(LayoutKind.Sequential)]
    unsafe struct QUEUEITEM
    {
        public QUEUEITEM* pNext;
        public QUEUEITEM* pPrev;
        public _JobParam* pJobParam;
    }

    /// <summary>A list of jobs: a ring of items around the head item pFirst.</summary>
    [StructLayout(LayoutKind.Sequential)]
    unsafe struct QUEUE
    {
        public QUEUEITEM* pFirst;
        public uint uCount;

        public QUEUEITEM* AddHead()
        {
            QUEUEITEM* head = (QUEUEITEM*)@new((uint)sizeof(QUEUEITEM));
            head->pNext = head;
            head->pPrev = head;
            return head;
        }

        public void Add(_JobParam* pJobParam)
        {
            QUEUEITEM* item = (QUEUEITEM*)@new((uint)sizeof(QUEUEITEM));
            item->pJobParam = pJobParam;
            item->pNext = pFirst;
            item->pPrev = pFirst->pPrev;
            pFirst->pPrev->pNext = item;
            pFirst->pPrev = item;
            uCount++;
        }

        public _JobParam* Find(int jobId)
        {
            for (QUEUEITEM* item = pFirst->pNext; item != pFirst; item = item->pNext)
                if (item->pJobParam->nJobId == jobId)
                    return item->pJobParam;
            return null;
        }

        /// <summary>Takes the job out of the list; false when it isn't there.</summary>
        public bool Remove(_JobParam* pJobParam)
        {
            for (QUEUEITEM* item = pFirst->pNext; item != pFirst; item = item->pNext)
            {
                if (item->pJobParam == pJobParam)
                {
                    item->pPrev->pNext = item->pNext;
                    item->pNext->pPrev = item->pPrev;
                    delete(item);
                    uCount--;
                    return true;
                }
            }
            return false;
        }

        /// <summary>The first job, taken out of the list; null when empty.</summary>
        public _JobParam* PopFront()
        {
            if (pFirst->pNext == pFirst)
                return null;
            _JobParam* pJobParam = pFirst->pNext->pJobParam;
            Remove(pJobParam);
            return pJobParam;
        }
    }

    /// <summary>The jobs of one priority waiting for the worker.</summary>
    [StructLayout(LayoutKind.Sequential)]
    unsafe struct REQUESTQUEUE
    {
        public QUEUE queue;
    }

    internal delegate void OnJobProgress(SoftDSSEventArgs e);

    /// <summary>One engine pass handed to a sub-process worker, and its result.</summary>
    class DssConfig
    {
        public string outFilename, outBinFilename, inFilename, inBase, tempDir;
        public SoftDssApp_InfoCtrl info;
        public int result;
        public bool exit;
    }

    unsafe partial class CoreDLL
    {
        /// <summary>Job priorities 0 (highest) to 4.</summary>
        private const int PRIORITY_COUNT = 5;
        private const int PAGE_WAIT_TIMEOUT_MS = 120000;
        private int m_lastJobId;

        // ---------------------------------------------------------------- job API

        /// <summary>Queues a job; returns its id.</summary>
        public int jobExecute(string inputFile, string outputFile, string tempFolder, InputParams inputParams)
        {
            _JobParam* job = (_JobParam*)@new((uint)sizeof(_JobParam));
            job->nJobId = Interlocked.Increment(ref m_lastJobId);
            job->status = JOBSTATUS.JOBSTATUS_QUEUED;
            job->uiJobPriority = Math.Min(inputParams.uiJobPriority, PRIORITY_COUNT - 1);
            job->inputFile.Assign(Path.GetFullPath(inputFile));
            job->outputFile.Assign(Path.GetFullPath(outputFile));
            job->tempFolder.Assign(tempFolder);
            job->requestFreeSize.QuadPart = (ulong)new FileInfo(inputFile).Length * 4;
            job->info.ucMode = 1;
            job->info.ucRotation = inputParams.ucRotation == Rotation.RotationNon ? (byte)0 : (byte)inputParams.ucRotation;
            job->info.sSkewAngle = inputParams.sSkewAngleIn;
            job->info.ucModeSbCFunc = (byte)inputParams.ucModeSbCFunc;
            job->info.ucHQLevel = (byte)inputParams.Sbc.HQLevel;
            job->info.uiModePdf = inputParams.uiModePdf;
            job->info.usThumbnailImageMaxWidth = m_usThumbnailImageMaxWidth;
            job->info.usThumbnailImageMaxHeight = m_usThumbnailImageMaxHeight;
            EnterCriticalSection(m_pcsRequestQueue);
            m_requestQueue[job->uiJobPriority]->queue.Add(job);
            LeaveCriticalSection(m_pcsRequestQueue);
            m_logFile.OutputLog("Execute : JobID[" + job->nJobId + "] " + inputFile + " -> " + outputFile);
            m_requestEvent.Set();
            return job->nJobId;
        }

        /// <summary>Asks for the output of the job once its pages are made.</summary>
        public int jobFin(int jobId)
        {
            EnterCriticalSection(m_pcsRequest);
            try
            {
                _JobParam* job = findJob(jobId);
                if (job == null)
                    return (int)SoftDSSErrorCodes.SoftDSS_E_INVALID_JOBID;
                job->ucFinRequest = 1;
                job->finRequestTicks = DateTime.Now.Ticks;
                if (m_nFinalizeTimeout > 0)
                    m_timerFinalize.Change(50, 50);
            }
            finally
            {
                LeaveCriticalSection(m_pcsRequest);
            }
            m_requestEvent.Set();
            return (int)SoftDSSErrorCodes.SoftDSS_OK;
        }

        /// <summary>Stops the job: at once when it waits, after its current page when it runs.</summary>
        public int jobCancel(int jobId)
        {
            EnterCriticalSection(m_pcsRequest);
            try
            {
                _JobParam* job = findJob(jobId);
                if (job == null)
                    return (int)SoftDSSErrorCodes.SoftDSS_E_INVALID_JOBID;
                job->ucForceStop = 1;
                if (m_nCancelTimeout > 0)
                {
                    m_idCancel = jobId;
                    m_timerCancel.Change(m_nCancelTimeout * 1000, Timeout.Infinite);
                }
            }
            finally
            {
                LeaveCriticalSection(m_pcsRequest);
            }
            m_requestEvent.Set();
            return (int)SoftDSSErrorCodes.SoftDSS_OK;
        }

        /// <summary>True while the job lives and its temp folder (once made) exists.</summary>
        public bool jobTempFolderExists(int jobId)
        {
            EnterCriticalSection(m_pcsRequest);
            try
            {
                _JobParam* job = findJob(jobId);
                if (job == null)
                    return false;
                string folder = job->tempJobFolder._Length > 0 ? ToManagedString(&job->tempJobFolder) : ToManagedString(&job->tempFolder);
                return Directory.Exists(folder);
            }
            finally
            {
                LeaveCriticalSection(m_pcsRequest);
            }
        }

        public string jobOutputFile(int jobId)
        {
            EnterCriticalSection(m_pcsRequest);
            try
            {
                _JobParam* job = findJob(jobId);
                return job == null ? null : ToManagedString(&job->outputFile);
            }
            finally
            {
                LeaveCriticalSection(m_pcsRequest);
            }
        }

        /// <summary>A job waiting in a request queue or started; call with m_pcsRequest held.</summary>
        private _JobParam* findJob(int jobId)
        {
            _JobParam* job = m_pendingJob->Find(jobId);
            if (job != null)
                return job;
            EnterCriticalSection(m_pcsRequestQueue);
            try
            {
                for (int i = 0; i < PRIORITY_COUNT && job == null; i++)
                    job = m_requestQueue[i]->queue.Find(jobId);
            }
            finally
            {
                LeaveCriticalSection(m_pcsRequestQueue);
            }
            return job;
        }

        public UInt32 getAllRequestQueueSize()
        {
            uint count = 0;
            EnterCriticalSection(m_pcsRequestQueue);
            for (int i = 0; i < PRIORITY_COUNT; i++)
                count += m_requestQueue[i]->queue.uCount;
            LeaveCriticalSection(m_pcsRequestQueue);
            return count;
        }

        // ---------------------------------------------------------------- page editing

        private string pageDir(_JobParam* job, int page)
        {
            return Path.Combine(ToManagedString(&job->outputLocalPath), string.Format("P{0:D4}", page));
        }

        /// <summary>Moves page folders first..last by delta (+1 from the top down, -1 from the bottom up).</summary>
        private int shiftPageDirs(_JobParam* job, int first, int last, int delta)
        {
            try
            {
                if (delta > 0)
                    for (int i = last; i >= first; i--)
                        Directory.Move(pageDir(job, i), pageDir(job, i + delta));
                else
                    for (int i = first; i <= last; i++)
                        Directory.Move(pageDir(job, i), pageDir(job, i + delta));
                return 0;
            }
            catch (Exception e)
            {
                m_workerlogFile.OutputLog("!!!!!error!!!!!\r\nPage Folder Shift Exception!!\r\n\t" + e.Message + "\r\n");
                return 20;
            }
        }

        /// <summary>
        /// The job with its pages made, waiting for Fin; null with the error when there is none.
        /// Waits while its pages are still being made. Call with m_pcsRequest held.
        /// </summary>
        private _JobParam* editableJob(int jobId, out int error)
        {
            error = (int)SoftDSSErrorCodes.SoftDSS_OK;
            for (int waited = 0; ; waited += 20)
            {
                _JobParam* job = findJob(jobId);
                if (job == null)
                {
                    error = (int)SoftDSSErrorCodes.SoftDSS_E_INVALID_JOBID;
                    return null;
                }
                if (job->status == JOBSTATUS.JOBSTATUS_WAIT_FIN && job->ucFinRequest == 0 && job->ucForceStop == 0)
                    return job;
                if (job->status > JOBSTATUS.JOBSTATUS_WAIT_FIN || job->ucFinRequest != 0 || job->ucForceStop != 0 || waited > PAGE_WAIT_TIMEOUT_MS)
                {
                    error = (int)SoftDSSErrorCodes.SoftDSS_E_NOCALCULATE_AREA;
                    return null;
                }
                LeaveCriticalSection(m_pcsRequest);
                Thread.Sleep(20);
                EnterCriticalSection(m_pcsRequest);
            }
        }

        private delegate int PageEdit(_JobParam* source, _JobParam* destination);

        /// <summary>Runs a page edit on editable jobs with m_pcsRequest held; a failed file step gives E_FILEIO.</summary>
        private int editPages(int sourceJobId, int destinationJobId, PageEdit edit)
        {
            EnterCriticalSection(m_pcsRequest);
            try
            {
                _JobParam* source = editableJob(sourceJobId, out int error);
                if (source == null)
                    return error;
                _JobParam* destination = editableJob(destinationJobId, out error);
                if (destination == null)
                    return error;
                int ret = edit(source, destination);
                // the events' page total follows the edits
                source->nTotalPage = source->nIndexNumTmp;
                destination->nTotalPage = destination->nIndexNumTmp;
                if (ret != 0 && ret != (int)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS)
                    ret = (int)SoftDSSErrorCodes.SoftDSS_E_FILEIO;
                return ret;
            }
            finally
            {
                LeaveCriticalSection(m_pcsRequest);
            }
        }

        private static bool inRange(int page, int count)
        {
            return page >= 1 && page <= count;
        }

        private const int E_PARAMS = (int)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS;

        /// <summary>Removes page targetPage (0 = first) of the job.</summary>
        public int jobPageRemove(int jobId, int targetPage)
        {
            return editPages(jobId, jobId, (job, _) =>
            {
                int p = targetPage + 1, count = job->nIndexNumTmp;
                if (!inRange(p, count) || count == 1)
                    return E_PARAMS;
                int ret = singlePageDirRemove(pageDir(job, p));
                if (ret == 0)
                    ret = shiftPageDirs(job, p + 1, count, -1);
                if (ret != 0)
                    return ret;
                job->nIndexNumTmp = count - 1;
                return removePreviewFile(job, p);
            });
        }

        /// <summary>Moves a page within a job (0 = first).</summary>
        public int jobPageMove_sameJobId(int jobId, int sourcePage, int destinationPage)
        {
            return editPages(jobId, jobId, (job, _) =>
            {
                int s = sourcePage + 1, d = destinationPage + 1;
                if (!inRange(s, job->nIndexNumTmp) || !inRange(d, job->nIndexNumTmp))
                    return E_PARAMS;
                if (s == d)
                    return 0;
                int ret = s < d ? renamePrevDirectory_SameJob(s, d, job) : renameBackDirectory_SameJob(s, d, job, true);
                return ret != 0 ? ret : movePreviewFile_sameJobId(job, s, d);
            });
        }

        /// <summary>Moves a page from one job into another (0 = first; the destination may be one past its last page).</summary>
        public int jobPageMove(int sourceJobId, int sourcePage, int destinationJobId, int destinationPage)
        {
            return editPages(sourceJobId, destinationJobId, (source, destination) =>
            {
                int s = sourcePage + 1, d = destinationPage + 1, sourceCount = source->nIndexNumTmp, destinationCount = destination->nIndexNumTmp;
                if (!inRange(s, sourceCount) || sourceCount == 1 || !inRange(d, destinationCount + 1))
                    return E_PARAMS;
                int ret = shiftPageDirs(destination, d, destinationCount, 1);
                if (ret == 0)
                    ret = singlePageCopy(pageDir(destination, d), pageDir(source, s));
                if (ret == 0)
                    ret = singlePageDirRemove(pageDir(source, s));
                if (ret == 0)
                    ret = shiftPageDirs(source, s + 1, sourceCount, -1);
                if (ret != 0)
                    return ret;
                destination->nIndexNumTmp = destinationCount + 1;
                source->nIndexNumTmp = sourceCount - 1;
                return movePreviewFile(source, destination, s, d);
            });
        }

        /// <summary>Copies a page within a job (0 = first; the destination may be one past the last page).</summary>
        public int jobPageCopy_sameJobId(int jobId, int sourcePage, int destinationPage)
        {
            return editPages(jobId, jobId, (job, _) =>
            {
                int s = sourcePage + 1, d = destinationPage + 1, count = job->nIndexNumTmp;
                if (!inRange(s, count) || !inRange(d, count + 1))
                    return E_PARAMS;
                int ret;
                if (s < d)
                {
                    ret = shiftPageDirs(job, d, count, 1);
                    if (ret == 0)
                        ret = singlePageCopy(pageDir(job, d), pageDir(job, s));
                }
                else
                {
                    ret = renameBackDirectory_SameJob(s, d, job, false);
                }
                if (ret != 0)
                    return ret;
                job->nIndexNumTmp = count + 1;
                return copyPreviewFile_sameJobId(job, s, d);
            });
        }

        /// <summary>Copies a page of one job into another (0 = first; the destination may be one past its last page).</summary>
        public int jobPageCopy(int sourceJobId, int sourcePage, int destinationJobId, int destinationPage)
        {
            return editPages(sourceJobId, destinationJobId, (source, destination) =>
            {
                int s = sourcePage + 1, d = destinationPage + 1, destinationCount = destination->nIndexNumTmp;
                if (!inRange(s, source->nIndexNumTmp) || !inRange(d, destinationCount + 1))
                    return E_PARAMS;
                int ret = shiftPageDirs(destination, d, destinationCount, 1);
                if (ret == 0)
                    ret = singlePageCopy(pageDir(destination, d), pageDir(source, s));
                if (ret != 0)
                    return ret;
                destination->nIndexNumTmp = destinationCount + 1;
                return copyPreviewFile(source, destination, s, d);
            });
        }

        /// <summary>Turns a page (0 = first) to the rotation and skew, counted from the page as read.</summary>
        public int jobPageRotate(int jobId, int targetPage, Rotation rotation, short skew)
        {
            return editPages(jobId, jobId, (job, _) =>
            {
                int p = targetPage + 1;
                if (!inRange(p, job->nIndexNumTmp))
                    return E_PARAMS;
                string pageTemp = CreateTempDir(ToManagedString(&job->tempJobFolder));
                SoftDssApp_InfoCtrl info = job->info;
                info.iPageIndex = 0;
                info.ucRotation = (byte)rotation;
                info.sSkewAngle = skew;
                int ret = Main(pageDir(job, p), "", Path.Combine(pageDir(job, p), SoftDssEngine.Engine.ORIGINAL_FILE), pageTemp, ref info, job);
                if (ret == 0)
                    ret = createPreviewFile(job, pageTemp, p);
                deleteFileSystemEntries(pageTemp);
                return ret;
            });
        }

        // ---------------------------------------------------------------- worker

        private void initializeWorker()
        {
            m_pcsRequestQueue = newCriticalSection();
            m_pcsRequest = newCriticalSection();
            m_pcsCreateTempDir = newCriticalSection();
            m_pcsFreeSpace = newCriticalSection();
            m_pUseSpace = (_ULARGE_INTEGER*)@new((uint)sizeof(_ULARGE_INTEGER));
            m_requestQueue = new REQUESTQUEUE*[PRIORITY_COUNT];
            for (int i = 0; i < PRIORITY_COUNT; i++)
            {
                m_requestQueue[i] = (REQUESTQUEUE*)@new((uint)sizeof(REQUESTQUEUE));
                m_requestQueue[i]->queue.pFirst = m_requestQueue[i]->queue.AddHead();
            }
            m_requestEvent = new ManualResetEvent(false);
            m_exitEvent = new ManualResetEvent(false);
            m_requestWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            m_requestWorker.DoWork += requestWorker;
            m_requestWorker.RunWorkerCompleted += runWorkerCompleted;
            m_fWorkerAlive = true;
            m_requestWorker.RunWorkerAsync(this);
        }

        private static _RTL_CRITICAL_SECTION* newCriticalSection()
        {
            var pcs = (_RTL_CRITICAL_SECTION*)@new((uint)sizeof(_RTL_CRITICAL_SECTION));
            InitializeCriticalSection(pcs);
            return pcs;
        }

        /// <summary>The worker: makes the pages of queued jobs by priority, and ends jobs asked to finish or stop.</summary>
        private void requestWorker(object sender, DoWorkEventArgs e)
        {
            while (m_fWorkerAlive)
            {
                m_requestEvent.WaitOne(100);
                m_requestEvent.Reset();
                if (m_requestWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                finishWaitingJobs();
                _JobParam* job = null;
                EnterCriticalSection(m_pcsRequest);
                EnterCriticalSection(m_pcsRequestQueue);
                for (int i = 0; i < PRIORITY_COUNT && job == null; i++)
                    job = m_requestQueue[i]->queue.PopFront();
                if (job != null)
                {
                    m_pendingJob->Add(job);
                    job->status = JOBSTATUS.JOBSTATUS_PROCESSING;
                }
                LeaveCriticalSection(m_pcsRequestQueue);
                LeaveCriticalSection(m_pcsRequest);
                if (job != null)
                {
                    makePages(job);
                    m_requestEvent.Set();
                }
            }
        }

        /// <summary>Ends the jobs whose pages are made and that were asked to finish or to stop.</summary>
        private void finishWaitingJobs()
        {
            while (true)
            {
                _JobParam* job = null;
                EnterCriticalSection(m_pcsRequest);
                for (QUEUEITEM* item = m_pendingJob->pFirst->pNext; item != m_pendingJob->pFirst && job == null; item = item->pNext)
                {
                    _JobParam* candidate = item->pJobParam;
                    if (candidate->status == JOBSTATUS.JOBSTATUS_WAIT_FIN && (candidate->ucFinRequest != 0 || candidate->ucForceStop != 0))
                        job = candidate;
                }
                if (job != null && job->ucForceStop == 0)
                    job->status = JOBSTATUS.JOBSTATUS_OUTPUT;
                LeaveCriticalSection(m_pcsRequest);
                if (job == null)
                    break;
                if (job->ucForceStop != 0)
                    requestWorkerCancel(job, JOBSTATUS.JOBSTATUS_WAIT_FIN, JOBSTATUS.JOBSTATUS_CANCEL, 0);
                else
                    writeOutput(job);
            }
            // queued jobs asked to stop before they started
            EnterCriticalSection(m_pcsRequest);
            EnterCriticalSection(m_pcsRequestQueue);
            for (int i = 0; i < PRIORITY_COUNT; i++)
            {
                for (QUEUEITEM* item = m_requestQueue[i]->queue.pFirst->pNext; item != m_requestQueue[i]->queue.pFirst; )
                {
                    _JobParam* job = item->pJobParam;
                    item = item->pNext;
                    if (job->ucForceStop != 0)
                    {
                        m_requestQueue[i]->queue.Remove(job);
                        m_pendingJob->Add(job);
                        requestWorkerCancel(job, JOBSTATUS.JOBSTATUS_QUEUED, JOBSTATUS.JOBSTATUS_CANCEL, 0);
                    }
                }
            }
            LeaveCriticalSection(m_pcsRequestQueue);
            LeaveCriticalSection(m_pcsRequest);
        }

        private void makePages(_JobParam* job)
        {
            report(job, CoreStatus.reqFnxStatusStart, 0);
            int err = checkSoftDssFreeSpace(job);
            if (err != 0)
            {
                requestWorkerError(job, JOBSTATUS.JOBSTATUS_PROCESSING, JOBSTATUS.JOBSTATUS_ERROR, (int)SoftDSSErrorCodes.SoftDSS_E_FILE_ACCESS);
                return;
            }
            string jobFolder;
            try
            {
                jobFolder = CreateTempDir(ToManagedString(&job->tempFolder));
            }
            catch (Exception ex)
            {
                m_workerlogFile.OutputLog("Worker : CreateTempDir " + ex.Message);
                requestWorkerError(job, JOBSTATUS.JOBSTATUS_PROCESSING, JOBSTATUS.JOBSTATUS_ERROR, (int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER);
                return;
            }
            EnterCriticalSection(m_pcsRequest);
            job->tempJobFolder.Assign(jobFolder);
            job->outputLocalPath.Assign(Path.Combine(jobFolder, "Pages"));
            LeaveCriticalSection(m_pcsRequest);
            Directory.CreateDirectory(ToManagedString(&job->outputLocalPath));
            EnterCriticalSection(m_pcsProgress);
            m_pProgressJobParam = job;
            LeaveCriticalSection(m_pcsProgress);
            if (m_nProgressIntervalTime > 0)
                m_timerProgress.Change(m_nProgressIntervalTime, m_nProgressIntervalTime);
            string input = ToManagedString(&job->inputFile);
            for (int page = 1; ; page++)
            {
                if (job->ucForceStop != 0 || (m_ProcessMaxPage > 0 && page > m_ProcessMaxPage))
                {
                    stopProgress();
                    if (job->ucForceStop != 0)
                        requestWorkerCancel(job, JOBSTATUS.JOBSTATUS_PROCESSING, JOBSTATUS.JOBSTATUS_CANCEL, 0);
                    else
                        requestWorkerError(job, JOBSTATUS.JOBSTATUS_PROCESSING, JOBSTATUS.JOBSTATUS_ERROR, (int)SoftDSSErrorCodes.SoftDSS_E_INVALID_JOB_PAGECOUNT);
                    return;
                }
                string pageTemp = CreateTempDir(jobFolder);
                job->tempPageJobFolder.Assign(pageTemp);
                SoftDssApp_InfoCtrl info = job->info;
                info.iPageIndex = page - 1;
                m_ProcessingPages++;
                err = Main(pageDir(job, page), "", input, pageTemp, ref info, job);
                m_ProcessingPages--;
                if (err == 0)
                    err = InHandlerMoveInputFile(ToManagedString(&job->outputLocalPath), input, page);
                if (err == 0)
                    err = createPreviewFile(job, pageTemp, page);
                CopyTempFolder(job);
                deleteFileSystemEntries(pageTemp);
                if (err != 0)
                {
                    stopProgress();
                    requestWorkerErrorCancel(job, JOBSTATUS.JOBSTATUS_PROCESSING, JOBSTATUS.JOBSTATUS_ERROR, err);
                    return;
                }
                EnterCriticalSection(m_pcsRequest);
                job->nIndexNumTmp = page;
                job->nTotalPage = info.iTotalPage;
                LeaveCriticalSection(m_pcsRequest);
                report(job, CoreStatus.reqFnxStatusPageEnd, 0);
                if (page >= info.iTotalPage)
                    break;
            }
            stopProgress();
            if (m_nKeepInputFile == 0)
                deleteFile(input);
            EnterCriticalSection(m_pcsRequest);
            job->status = JOBSTATUS.JOBSTATUS_WAIT_FIN;
            LeaveCriticalSection(m_pcsRequest);
            report(job, CoreStatus.reqFnxStatusWait, 0);
        }

        private void stopProgress()
        {
            m_timerProgress.Change(Timeout.Infinite, Timeout.Infinite);
            EnterCriticalSection(m_pcsProgress);
            m_pProgressJobParam = null;
            LeaveCriticalSection(m_pcsProgress);
        }

        /// <summary>Writes the output from the pages as they stand, removes the job's folders, then reports the end.</summary>
        private void writeOutput(_JobParam* job)
        {
            report(job, CoreStatus.reqFnxStatusOutput, 0);
            SoftDssApp_InfoCtrl info = job->info;
            info.ucModeOutGenPhase = 1;
            string jobFolder = ToManagedString(&job->tempJobFolder);
            int err = Main(ToManagedString(&job->outputFile), "", ToManagedString(&job->outputLocalPath), jobFolder, ref info, job);
            if (err != 0)
            {
                requestWorkerError(job, JOBSTATUS.JOBSTATUS_OUTPUT, JOBSTATUS.JOBSTATUS_ERROR, err);
                return;
            }
            deleteFileSystemEntries(jobFolder);
            endJob(job, JOBSTATUS.JOBSTATUS_END, CoreStatus.reqFnxStatusEnd, 0);
        }

        private void requestWorkerCancel(_JobParam* job, JOBSTATUS nowJobStatus, JOBSTATUS nextJobStatus, int err)
        {
            m_workerlogFile.OutputLog("Worker : Cancel JobID[" + job->nJobId + "] " + nowJobStatus + " -> " + nextJobStatus);
            if (job->tempJobFolder._Length > 0)
                deleteFileSystemEntries(ToManagedString(&job->tempJobFolder));
            endJob(job, nextJobStatus, CoreStatus.reqFnxStatusCancel, err);
        }

        private void requestWorkerError(_JobParam* job, JOBSTATUS nowJobStatus, JOBSTATUS nextJobStatus, int err)
        {
            job->errCode = err != 0 ? err : job->errCode;
            m_workerlogFile.OutputLog("Worker : Error JobID[" + job->nJobId + "] " + nowJobStatus + " -> " + nextJobStatus + " error[" + job->errCode + "]");
            if (job->tempJobFolder._Length > 0)
                deleteFileSystemEntries(ToManagedString(&job->tempJobFolder));
            endJob(job, nextJobStatus, CoreStatus.reqFnxStatusError, job->errCode);
        }

        /// <summary>Takes the job out, reports its last state and frees it.</summary>
        private void endJob(_JobParam* job, JOBSTATUS status, CoreStatus coreStatus, int err)
        {
            EnterCriticalSection(m_pcsRequest);
            job->status = status;
            m_pendingJob->Remove(job);
            if (m_idCancel == job->nJobId)
                m_idCancel = -1;
            LeaveCriticalSection(m_pcsRequest);
            report(job, coreStatus, err);
            freeJob(job);
        }

        private static void freeJob(_JobParam* job)
        {
            job->inputFile.Free();
            job->outputFile.Free();
            job->tempFolder.Free();
            job->tempJobFolder.Free();
            job->tempPageJobFolder.Free();
            job->outputLocalPath.Free();
            delete(job);
        }

        private void report(_JobParam* job, CoreStatus status, int err)
        {
            var args = new SoftDSSEventArgs
            {
                jobHandler = job->nJobId,
                Status = status,
                CurrentPageNumber = job->nIndexNumTmp,
                TotalPageNumber = job->nTotalPage,
                ErrorCode = err,
                Progress = status == CoreStatus.reqFnxStatusEnd ? 100 : job->nTotalPage > 0 ? job->nIndexNumTmp * 90 / job->nTotalPage : 0,
                Orientation = (Rotation)job->info.ucRotation,
                SkewAngle = job->info.sSkewAngle,
            };
            m_workerlogFile.OutputLog("Worker : JobID[" + args.jobHandler + "] " + status + " page " + args.CurrentPageNumber + "/" + args.TotalPageNumber + " error[" + err + "]");
            m_progressEvents.Add(args);
        }

        /// <summary>
        /// Progress events go out in order on a thread of their own, so a handler that waits for a
        /// lock held by a caller waiting on the worker (a page edit waits for the pages) can't stall it.
        /// </summary>
        private readonly System.Collections.Concurrent.BlockingCollection<SoftDSSEventArgs> m_progressEvents = startProgressThread();

        private static System.Collections.Concurrent.BlockingCollection<SoftDSSEventArgs> startProgressThread()
        {
            var events = new System.Collections.Concurrent.BlockingCollection<SoftDSSEventArgs>();
            new Thread(() =>
            {
                foreach (SoftDSSEventArgs e in events.GetConsumingEnumerable())
                    m_instance?.onJobProgress?.Invoke(e);
            }) { IsBackground = true, Name = "SoftDSS progress" }.Start();
            return events;
        }

        /// <summary>Runs one engine pass, on a sub-process worker when they are in use.</summary>
        private int Main(String outFilename, String outResFilename, String inFilename, String tempDir, ref SoftDssApp_InfoCtrl param, _JobParam* pJobParam, uint useManyProcess)
        {
            if (useManyProcess > 0)
            {
                if (!m_subProcWorkerInitialized)
                {
                    m_subProcWorkerInitialized = true;
                    initializeSubProcWorker((int)useManyProcess);
                }
                int worker;
                EnterCriticalSection(m_pcssubProc);
                try
                {
                    worker = (int)(m_nowActiveProcess++ % m_useManyProcess);
                    DssConfig config = m_DssConfig[worker];
                    config.outFilename = outFilename;
                    config.outBinFilename = outResFilename;
                    config.inFilename = inFilename;
                    config.inBase = m_strBaseDir;
                    config.tempDir = tempDir;
                    config.info = param;
                    m_subProcExitEvent[worker].Reset();
                    m_subProcEvent[worker].Set();
                    m_subProcExitEvent[worker].WaitOne();
                    param = config.info;
                    return config.result;
                }
                finally
                {
                    LeaveCriticalSection(m_pcssubProc);
                }
            }
            if (param.ucModeOutGenPhase != 0)
                m_nowOutgenProcess++;
            try
            {
                fixed (char* o = outFilename, r = outResFilename, i = inFilename, b = m_strBaseDir, t = tempDir)
                fixed (SoftDssApp_InfoCtrl* p = &param)
                {
                    DateTime start = DateTime.Now;
                    int error = Main_Ext(o, r, i, b, t, p);
                    m_workerlogFile.OutputLog(string.Format("Main_Ext [{0} ms] : return [{1}]\r\n\t{2}", m_logFile.TimeSpanToString(DateTime.Now - start), error, SoftDssApp_InfoCtrlToString(p)));
                    return error;
                }
            }
            finally
            {
                if (param.ucModeOutGenPhase != 0)
                    m_nowOutgenProcess--;
            }
        }

        /// <summary>A sub-process worker: runs the engine passes handed to it through its DssConfig.</summary>
        private void subProcWorker(object sender, DoWorkEventArgs e)
        {
            int index = (int)e.Argument;
            lock (m_subProcReady)
                m_subProcReady.Add((short)index);
            m_subProcReadyEvent.Set();
            while (true)
            {
                m_subProcEvent[index].WaitOne();
                m_subProcEvent[index].Reset();
                DssConfig config = m_DssConfig[index];
                if (config.exit)
                    break;
                SoftDssApp_InfoCtrl info = config.info;
                fixed (char* o = config.outFilename, r = config.outBinFilename, i = config.inFilename, b = config.inBase, t = config.tempDir)
                    config.result = Main_Ext(o, r, i, b, t, &info);
                config.info = info;
                m_subProcExitEvent[index].Set();
            }
            lock (m_subProcEnd)
                m_subProcEnd.Add((short)index);
            m_subProcExitEvent[index].Set();
        }

        // ---------------------------------------------------------------- timers

        private void onProgressTimeout()
        {
            EnterCriticalSection(m_pcsProgress);
            try
            {
                if (m_pProgressJobParam != null)
                    report(m_pProgressJobParam, CoreStatus.reqFnxStatusPage, 0);
            }
            finally
            {
                LeaveCriticalSection(m_pcsProgress);
            }
        }

        /// <summary>Polls, every 100 ms after the cancel timeout, until the cancelled job has ended.</summary>
        private void onCancelTimeoutLoop()
        {
            int id = m_idCancel;
            if (id == -1)
                return;
            EnterCriticalSection(m_pcsRequest);
            bool alive = findJob(id) != null;
            LeaveCriticalSection(m_pcsRequest);
            if (alive)
            {
                m_logFile.OutputLog("Cancel timeout : JobID[" + id + "] still running");
                m_requestEvent.Set();
                m_timerCancel.Change(100, Timeout.Infinite);
            }
            else
            {
                m_idCancel = -1;
            }
        }

        /// <summary>Every 50 ms while a Fin is pending: a job not ended within FinalizeTimeout seconds of its Fin is stopped.</summary>
        private void onFinalizeTimeout()
        {
            bool pending = false;
            EnterCriticalSection(m_pcsRequest);
            for (QUEUEITEM* item = m_pendingJob->pFirst->pNext; item != m_pendingJob->pFirst; item = item->pNext)
            {
                _JobParam* job = item->pJobParam;
                if (job->ucFinRequest == 0 || job->ucForceStop != 0)
                    continue;
                if (m_nFinalizeTimeout > 0 && DateTime.Now.Ticks - job->finRequestTicks > TimeSpan.FromSeconds(m_nFinalizeTimeout).Ticks && job->status != JOBSTATUS.JOBSTATUS_OUTPUT)
                {
                    m_logFile.OutputLog("Finalize timeout : JobID[" + job->nJobId + "]");
                    job->ucForceStop = 1;
                }
                else
                {
                    pending = true;
                }
            }
            LeaveCriticalSection(m_pcsRequest);
            if (!pending)
                m_timerFinalize.Change(Timeout.Infinite, Timeout.Infinite);
            m_requestEvent.Set();
        }

        // ---------------------------------------------------------------- helpers

        public static string ToManagedString(_WSTRING* s)
        {
            return new string(s->_Length >= 8 ? s->__Bx.__ptr : s->__Bx.__buf, 0, s->_Length);
        }

        public string getPreviewImageDir(_JobParam* pJobParam)
        {
            return Path.Combine(ToManagedString(&pJobParam->tempJobFolder), "Preview");
        }

        /// <summary>The files of a folder in name order (Windows lists them so; Linux does not).</summary>
        private static string[] getFilesInNameOrder(string dir)
        {
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        /// <summary>-1 when the space can't be read, 0 when there is too little, else 1.</summary>
        private int checkFreeSpace(string path, _ULARGE_INTEGER requestSize)
        {
            EnterCriticalSection(m_pcsFreeSpace);
            try
            {
                string root = Path.GetPathRoot(Path.GetFullPath(path));
                ulong free = (ulong)new DriveInfo(root).AvailableFreeSpace;
                return free >= requestSize.QuadPart + m_pUseSpace->QuadPart ? 1 : 0;
            }
            catch (Exception e)
            {
                m_logFile.OutputLog("checkFreeSpace [" + path + "] " + e.Message);
                return -1;
            }
            finally
            {
                LeaveCriticalSection(m_pcsFreeSpace);
            }
        }

        public void CopyDirectory(string source, string destination, bool overwrite)
        {
            Directory.CreateDirectory(destination);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(destination, Path.GetFileName(file)), overwrite);
            foreach (string dir in Directory.GetDirectories(source))
                CopyDirectory(dir, Path.Combine(destination, Path.GetFileName(dir)), overwrite);
        }

        private static string SoftDssApp_InfoCtrlToString(SoftDssApp_InfoCtrl* p)
        {
            return string.Format("InfoCtrl--- ucMode[{0}] ucModeOutGenPhase[{1}] ucModeMkThumbnailImage[{2}] kias_DataLevel[{3}] ucRealtimeDataLevel[{4}] kias_DataLevelPostProcessing[{5}] usRealtimeDataLevelPostProcessing[{6}] iPageIndex[{7}] iTotalPage[{8}] ucRotation[{9}] sSkewAngle[{10}]",
                p->ucMode, p->ucModeOutGenPhase, p->ucModeMkThumbnailImage, p->kias_DataLevel, p->ucRealtimeDataLevel,
                p->kias_DataLevelPostProcessing, p->usRealtimeDataLevelPostProcessing, p->iPageIndex, p->iTotalPage, p->ucRotation, p->sSkewAngle);
        }

        /// <summary>Stops the workers and timers and frees the native memory.</summary>
        private void ReleaseUnmanagedResources()
        {
            if (!m_fWorkerAlive)
                return;
            m_fWorkerAlive = false;
            m_requestWorker.CancelAsync();
            m_requestEvent.Set();
            m_timerCancel.Dispose();
            m_timerFinalize.Dispose();
            m_timerProgress.Dispose();
            if (m_subProcWorkerInitialized && m_subProcWorker != null)
            {
                for (int i = 0; i < m_DssConfig.Length; i++)
                {
                    m_DssConfig[i].exit = true;
                    m_subProcEvent[i].Set();
                }
            }
            EnterCriticalSection(m_pcsRequest);
            _JobParam* job;
            while ((job = m_pendingJob->PopFront()) != null)
                freeJob(job);
            for (int i = 0; i < PRIORITY_COUNT; i++)
                while ((job = m_requestQueue[i]->queue.PopFront()) != null)
                    freeJob(job);
            LeaveCriticalSection(m_pcsRequest);
            if (m_instance == this)
                m_instance = null;
        }
    }
}
