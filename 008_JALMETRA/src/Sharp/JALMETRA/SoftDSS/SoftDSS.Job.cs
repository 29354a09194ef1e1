using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential)]
    unsafe struct dlnode
    {
        public dlnode* next;
        public int value;
    }

    /// <summary>A native list of job ids.</summary>
    [StructLayout(LayoutKind.Sequential)]
    unsafe struct dl
    {
        public dlnode* head;
        public int count;

        public void push_back(int value)
        {
            var node = (dlnode*)@new((uint)sizeof(dlnode));
            node->value = value;
            if (head == null)
                head = node;
            else
            {
                dlnode* last = head;
                while (last->next != null)
                    last = last->next;
                last->next = node;
            }
            count++;
        }

        public bool contains(int value)
        {
            for (dlnode* node = head; node != null; node = node->next)
                if (node->value == value)
                    return true;
            return false;
        }

        public void remove(int value)
        {
            for (dlnode* node = head, previous = null; node != null; previous = node, node = node->next)
            {
                if (node->value == value)
                {
                    if (previous == null)
                        head = node->next;
                    else
                        previous->next = node->next;
                    delete(node);
                    count--;
                    return;
                }
            }
        }

        public void clear()
        {
            while (head != null)
                remove(head->value);
        }
    }
}

namespace Sharp.JALMETRA.SoftDSS
{
    public partial class SoftDSS
    {
        public unsafe SoftDSS()
        {
            m_coreDLL = CoreDLL.GetInstance();
            m_pcsLanguage = initCriticalSection();
            m_pcsLanguageSid = initCriticalSection();
            m_pcsCommonParams = initCriticalSection();
            m_pcsUseManyCore = initCriticalSection();
            m_pcsAppNumber = initCriticalSection();
            m_pcsExtraSign = initCriticalSection();
            m_pcsPdfCreator = initCriticalSection();
            m_pcsPdfProducer = initCriticalSection();
            m_pcsModePdfCreationDate = initCriticalSection();
            m_pcsIdRequest = initCriticalSection();
            m_pIdRequest = (std.dl*)Module1.@new((uint)sizeof(std.dl));

            m_SupportedLanguages = new List<string>();
            makeSupportedLanguages();
            makeVersionInfo();
            m_Language = m_SupportedLanguages.Count > 0 ? m_SupportedLanguages[0] : "";
            m_LanguageSid = m_Language;
            m_CommonParams = new CommonParams();
            m_AppNumber = 1;
            m_PdfCreator = "\0";
            m_PdfProducer = "\0";
            m_NetFramework40Installed = Environment.Version.Major >= 4;
            m_coreDLL.onJobProgress += onCoreProgress;
            m_coreDLL.Log.OutputLog("SoftDSS created\r\n" + m_Version);
        }

        ~SoftDSS()
        {
            Dispose(false);
        }

        /// <summary>
        /// Starts a job on the input file; the output is written after Fin. jobHandler gets the job's id.
        /// A null temp folder means the system's temp folder.
        /// </summary>
        public virtual unsafe int Execute(string inputFile, string outputFile, string tempFolder, InputParams inputParams, ref int jobHandler)
        {
            tempFolder = tempFolder ?? Path.GetTempPath();
            m_coreDLL.Log.OutputLog("call Execute\r\n\t" + inputFile + "\r\n\t" + outputFile + "\r\n\t" + tempFolder);
            if (inputParams == null || inputFile == null || outputFile == null)
                return invalid("Execute : a parameter is null.");
            m_coreDLL.Log.OutputLog(CommonParamsToString(Params));
            m_coreDLL.Log.OutputLog(InputParamsToString(inputParams));
            m_coreDLL.Log.OutputLog(noStructrueToString());
            if (!m_fWrapperNoCheck && !checkInputParams(inputParams))
                return invalid("Execute : InputParams is invalid.");
            string inExt = Path.GetExtension(inputFile), outExt = Path.GetExtension(outputFile);
            if (!IsExtension(inExt, m_jpgList) && !IsExtension(inExt, m_tifList))
                return invalid("Execute : input file extension is invalid.");
            if (!IsExtension(outExt, m_pdfList) && !IsExtension(outExt, m_tifList) && !IsExtension(outExt, m_jpgList))
                return invalid("Execute : output file extension is invalid.");
            if (!File.Exists(inputFile))
            {
                m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Execute : SoftDSS_E_FILEIO\r\n\tinput file not found.");
                return (int)SoftDSSErrorCodes.SoftDSS_E_FILEIO;
            }
            if (!Directory.Exists(tempFolder))
            {
                m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Execute : SoftDSS_E_TEMPFOLDER\r\n\ttemp folder not found.");
                return (int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER;
            }
            Module1.EnterCriticalSection(m_pcsIdRequest);
            try
            {
                if (m_coreDLL.ProcessingJobs >= m_coreDLL.MaxJobQueue)
                {
                    m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn Execute : SoftDSS_E_BUSY\r\n\tjob queue is full.");
                    return (int)SoftDSSErrorCodes.SoftDSS_E_BUSY;
                }
                int id = m_coreDLL.jobExecute(inputFile, outputFile, tempFolder, inputParams);
                m_pIdRequest->push_back(id);
                jobHandler = id;
                m_coreDLL.Log.OutputLog("return Execute : JobID[ " + id + "]");
                return (int)SoftDSSErrorCodes.SoftDSS_OK;
            }
            finally
            {
                Module1.LeaveCriticalSection(m_pcsIdRequest);
            }
        }

        private int invalid(string log)
        {
            m_coreDLL.Log.OutputLog("!!!!!error!!!!!\r\nreturn " + log);
            return (int)SoftDSSErrorCodes.SoftDSS_E_INVALID_PARAMS;
        }

        /// <summary>Ends the job: its output is written once its pages are made; the end comes as a progress event.</summary>
        public virtual unsafe int Fin(int jobHandler)
        {
            m_coreDLL.Log.OutputLog("call Fin : JobID[ " + jobHandler + "]");
            Module1.EnterCriticalSection(m_pcsIdRequest);
            try
            {
                int result = checkAvailableJobId(jobHandler);
                if ((int)SoftDSSErrorCodes.SoftDSS_OK == result)
                    result = m_coreDLL.jobFin(jobHandler);
                else if ((int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER == result)
                    Cancel(jobHandler);
                return result;
            }
            finally
            {
                Module1.LeaveCriticalSection(m_pcsIdRequest);
            }
        }

        /// <summary>Stops the job; the cancel comes as a progress event.</summary>
        public virtual unsafe int Cancel(int jobHandler)
        {
            m_coreDLL.Log.OutputLog("call Cancel : JobID[ " + jobHandler + "]");
            Module1.EnterCriticalSection(m_pcsIdRequest);
            try
            {
                if (!m_pIdRequest->contains(jobHandler))
                    return (int)SoftDSSErrorCodes.SoftDSS_E_INVALID_JOBID;
                return m_coreDLL.jobCancel(jobHandler);
            }
            finally
            {
                Module1.LeaveCriticalSection(m_pcsIdRequest);
            }
        }

        /// <summary>OK for a job of this object that lives, E_TEMPFOLDER when its temp folder is gone, else E_INVALID_JOBID.</summary>
        private unsafe int checkAvailableJobId(int jobHandler)
        {
            if (!m_pIdRequest->contains(jobHandler))
                return (int)SoftDSSErrorCodes.SoftDSS_E_INVALID_JOBID;
            if (!m_coreDLL.jobTempFolderExists(jobHandler))
                return (int)SoftDSSErrorCodes.SoftDSS_E_TEMPFOLDER;
            return (int)SoftDSSErrorCodes.SoftDSS_OK;
        }

        /// <summary>False for a job whose output is a JPEG, which holds no added pages.</summary>
        private bool checkOutputExtension(int jobHandler)
        {
            string output = m_coreDLL.jobOutputFile(jobHandler);
            return output != null && !IsExtension(Path.GetExtension(output), m_jpgList);
        }

        private unsafe void onCoreProgress(SoftDSSEventArgs e)
        {
            bool mine;
            Module1.EnterCriticalSection(m_pcsIdRequest);
            mine = m_pIdRequest != null && m_pIdRequest->contains(e.jobHandler);
            if (mine && (e.Status == CoreStatus.reqFnxStatusEnd || e.Status == CoreStatus.reqFnxStatusCancel || e.Status == CoreStatus.reqFnxStatusError))
                m_pIdRequest->remove(e.jobHandler);
            Module1.LeaveCriticalSection(m_pcsIdRequest);
            if (mine)
                raise_ProgressEventHandler(this, e);
        }

        private unsafe void clearSoftDSS()
        {
            if (m_pIdRequest == null)
                return;
            m_coreDLL.onJobProgress -= onCoreProgress;
            Module1.EnterCriticalSection(m_pcsIdRequest);
            m_pIdRequest->clear();
            Module1.delete(m_pIdRequest);
            m_pIdRequest = null;
            Module1.LeaveCriticalSection(m_pcsIdRequest);
            delCriticalSection(m_pcsLanguage);
            delCriticalSection(m_pcsLanguageSid);
            delCriticalSection(m_pcsCommonParams);
            delCriticalSection(m_pcsUseManyCore);
            delCriticalSection(m_pcsAppNumber);
            delCriticalSection(m_pcsExtraSign);
            delCriticalSection(m_pcsPdfCreator);
            delCriticalSection(m_pcsPdfProducer);
            delCriticalSection(m_pcsModePdfCreationDate);
            delCriticalSection(m_pcsIdRequest);
            m_pcsIdRequest = null;
        }
    }
}
