using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace JALMETRA.SoftDSS
{
    /// <summary>A critical section: a handle to a re-entrant managed lock (kernel32 is absent on Mono).</summary>
    [StructLayout(LayoutKind.Sequential)]
    unsafe struct _RTL_CRITICAL_SECTION
    {
        public IntPtr LockHandle;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct _ULARGE_INTEGER
    {
        public ulong QuadPart;
    }

    /// <summary>The buffer of a native wide string: inline for up to 7 characters, else on the heap.</summary>
    [StructLayout(LayoutKind.Explicit)]
    unsafe struct _WSTRING_BX
    {
        [FieldOffset(0)] public fixed char __buf[8];
        [FieldOffset(0)] public char* __ptr;
    }

    /// <summary>A native wide string, as the job parameters keep their paths.</summary>
    [StructLayout(LayoutKind.Sequential)]
    unsafe struct _WSTRING
    {
        public _WSTRING_BX __Bx;
        public int _Length;

        public void Assign(string value)
        {
            Free();
            value = value ?? "";
            _Length = value.Length;
            fixed (_WSTRING_BX* bx = &__Bx)
            {
                char* target = _Length >= 8 ? (bx->__ptr = (char*)@new((uint)(_Length + 1) * 2)) : bx->__buf;
                for (int i = 0; i < _Length; i++)
                    target[i] = value[i];
                target[_Length] = '\0';
            }
        }

        public void Free()
        {
            if (_Length >= 8)
                delete(__Bx.__ptr);
            _Length = 0;
            fixed (_WSTRING_BX* bx = &__Bx)
                bx->__buf[0] = '\0';
        }
    }

    /// <summary>The native side of the library: memory, critical sections and the engine's entry points.</summary>
    static unsafe class Module1
    {
        public static void* @new(uint size)
        {
            IntPtr p = Marshal.AllocHGlobal((int)size);
            byte* b = (byte*)p;
            for (uint i = 0; i < size; i++)
                b[i] = 0;
            return (void*)p;
        }

        public static void delete(void* p)
        {
            if (p != null)
                Marshal.FreeHGlobal((IntPtr)p);
        }

        public static void InitializeCriticalSection(_RTL_CRITICAL_SECTION* pcs)
        {
            pcs->LockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(new object()));
        }

        public static void EnterCriticalSection(_RTL_CRITICAL_SECTION* pcs)
        {
            Monitor.Enter(GCHandle.FromIntPtr(pcs->LockHandle).Target);
        }

        public static void LeaveCriticalSection(_RTL_CRITICAL_SECTION* pcs)
        {
            Monitor.Exit(GCHandle.FromIntPtr(pcs->LockHandle).Target);
        }

        public static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* pcs)
        {
            if (pcs->LockHandle != IntPtr.Zero)
                GCHandle.FromIntPtr(pcs->LockHandle).Free();
            pcs->LockHandle = IntPtr.Zero;
        }

        /// <summary>Native copies of the strings the entry points return, kept for the life of the process.</summary>
        private static readonly Dictionary<string, IntPtr> s_strings = new Dictionary<string, IntPtr>();

        private static char* NativeString(string value)
        {
            lock (s_strings)
            {
                if (!s_strings.TryGetValue(value, out IntPtr p))
                    s_strings[value] = p = Marshal.StringToHGlobalUni(value);
                return (char*)p;
            }
        }

        public static int SoftDssApp_GetProcessMaxPage()
        {
            return SoftDssEngine.Engine.ProcessMaxPage;
        }

        public static char* SoftDssApp_GetVersion()
        {
            return NativeString(SoftDssEngine.Engine.MainVersion);
        }

        public static char* SoftDssApp_InHandlerGetVersion()
        {
            return NativeString(SoftDssEngine.Engine.InHandlerVersion);
        }

        public static char* SoftDssApp_OutGenGetVersion()
        {
            return NativeString(SoftDssEngine.Engine.OutGenVersion);
        }

        public static char* SoftDssApp_GetSupportedLangs(char* baseDir)
        {
            return NativeString(SoftDssEngine.Engine.SupportedLanguages(new string(baseDir)));
        }

        /// <summary>
        /// One engine pass: with ucModeOutGenPhase 0 it makes page iPageIndex of the input (its page
        /// image into the output folder, PreviewImage.png into the temp folder); otherwise it
        /// writes the output file from the page folders under the input path. A mark-extraction
        /// pass (ucModeMkThumbnailImage set) only reports data levels.
        /// </summary>
        public static int SoftDssApp_Main(char* outFilename, char* outBinFilename, char* inFilename, char* inBase, char* temp, SoftDssApp_InfoCtrl* info)
        {
            if (info->ucModeMkThumbnailImage != 0)
            {
                // the mark-extraction pass only measures the data levels; the stand-in engine has none to measure
                info->ucRealtimeDataLevel = 0;
                info->usRealtimeDataLevelPostProcessing = 0;
                return 0;
            }
            if (info->ucModeOutGenPhase != 0)
                return SoftDssEngine.Engine.WriteOutput(new string(inFilename), new string(outFilename));
            int error = SoftDssEngine.Engine.MakePage(new string(inFilename), info->iPageIndex, info->ucRotation, info->sSkewAngle,
                new string(outFilename), new string(temp), out int pages);
            info->iTotalPage = pages;
            info->ucRealtimeDataLevel = (byte)(error == 0 ? 100 : 0);
            info->usRealtimeDataLevelPostProcessing = (ushort)(error == 0 ? 100 : 0);
            return error;
        }
    }

    /// <summary>What one engine pass is asked to do, and what it reports back.</summary>
    [StructLayout(LayoutKind.Sequential)]
    struct SoftDssApp_InfoCtrl
    {
        public sbyte ucMode;
        public byte ucModeOutGenPhase;
        public byte ucModeMkThumbnailImage;
        public byte kias_DataLevel;
        public byte ucRealtimeDataLevel;
        public ushort kias_DataLevelPostProcessing;
        public ushort usRealtimeDataLevelPostProcessing;
        /// <summary>The page of the input to make (0 = first).</summary>
        public int iPageIndex;
        /// <summary>Set by the engine: the number of pages of the input.</summary>
        public int iTotalPage;
        /// <summary>Quarter turns clockwise (0..3).</summary>
        public byte ucRotation;
        /// <summary>Residual skew in hundredths of a degree.</summary>
        public short sSkewAngle;
        public byte ucModeSbCFunc;
        public byte ucHQLevel;
        public uint uiModePdf;
        public ushort usThumbnailImageMaxWidth;
        public ushort usThumbnailImageMaxHeight;
    }

    /// <summary>A log file in the temp folder: SoftDss_yyyyMMdd.log and the like.</summary>
    class LogFile
    {
        private readonly string m_prefix;
        private readonly object m_lock = new object();

        public LogFile(string prefix)
        {
            m_prefix = prefix;
        }

        public string FilePath
        {
            get { return Path.Combine(Path.GetTempPath(), m_prefix + DateTime.Now.ToString("yyyyMMdd") + ".log"); }
        }

        public void OutputLog(string message)
        {
            lock (m_lock)
            {
                try
                {
                    File.AppendAllText(FilePath, "[" + DateTime.Now.ToString("HH:mm:ss.fff") + "][" + Thread.CurrentThread.ManagedThreadId + "] " + message + Environment.NewLine);
                }
                catch (Exception)
                {
                    // logging never stops a job
                }
            }
        }

        public string TimeSpanToString(TimeSpan span)
        {
            return ((long)span.TotalMilliseconds).ToString();
        }
    }
}
