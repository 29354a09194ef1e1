/*
 * Command-line entry point that prints a PowerPoint file to a named printer and reports the
 * outcome as an exit code. It checks the argument count, file and printer first, and the first
 * failed check decides the code. It then looks for a named semaphore and mutex shared with the
 * Exec process; if either is missing, printing simply goes ahead. Otherwise it holds one semaphore
 * slot for the whole print, while the mutex is only probed and closed before printing starts.
 * Exceptions from printing are mapped to codes 4 or -1.
 */
using System;
using System.Threading;
using System.IO;
using System.Drawing.Printing;

using MSO = Microsoft.Office.Core;


namespace PrintPPT
{
    static class Program
    {
        #region ShurikenのExecと通信するパラメータ
        // Exec 処理からのキャンセル操作を開始するためのメッセージを伝えるためのセマフォオブジェクトの名前
        const string TDL_EXEC_CONTROL_SEMAPHORE_NAME = @"SHURIKEN{E5186F9F-D5EB-48E3-A645-D527A563C1CA}";

        // Exec 処理の実行キャンセル操作を抑止するためのミューテックスオブジェクトの名前
        const string TDL_EXEC_CANCEL_MUTEX_NAME = @"SHURIKEN{D937FDDA-05A9-4F74-A520-AF7F6B0EA181}";

        // 値が true なら制御用セマフォの取得に失敗した場合でも処理を継続する
        const bool TDL_EXEC_CONTINUE_IF_SEMAPHORE_NOT_FOUND = true;

        // 値が true ならキャンセル操作要求時に処理を継続する
        const bool TDL_EXEC_CONTINUE_IF_CENCEL_REQUIRED = true;
        #endregion ShurikenのExecと通信するパラメータ


        /// <summary>
        /// Values are returned from Main as the process exit code; ApplicationException (-1) covers
        /// every exception other than RuntimeException.
        /// </summary>
        enum EndCode
        {
            Success = 0,
            ParameterError = 1,
            FileNotFound = 2,
            NotFoundPrinter = 3,
            RuntimeException = 4,
            ApplicationException = -1
        }



        /// <summary>
        /// パワーポイントファイルを印刷させます
        /// </summary>
        /// <param name="args">引数リスト</param>
        /// <returns>終了コード</returns>
        [STAThread]
        static int Main(string[] args)
        {
            // 本体パラメータが足りない場合はエラー
            if (args.Length != 2)
                return (int)EndCode.ParameterError;

            // パラメータ取得
            String filePath = args[0];
            // Both arguments are used as given: the printer name must match an installed printer
            // exactly, including case.
            String printerName = args[1];

            // ファイルが存在しない場合はエラー
            if (!File.Exists(filePath))
                return (int)EndCode.FileNotFound;

            // プリンタがない場合はエラー
            if (!checkPrinter(printerName))
                return (int)EndCode.NotFoundPrinter;

            // 制御用セマフォオブジェクト
            Semaphore controlSemaphore = null;

            // 制御用ミューテックスオブジェクト
            Mutex cancelMutex = null;

            // 制御用セマフォ取得フラグ
            bool isEntryControlSemaphore = false;

            // 続行フラグ
            bool isContinue = false;

            // すしりけん＞docbase で動いているかどうかの判定
            try
            {
                // OpenExisting throws when the name does not exist, and the empty catch leaves the
                // variable null. If the semaphore opens but the mutex does not, the semaphore is
                // still closed in finally but never waited on or released.
                controlSemaphore = Semaphore.OpenExisting(TDL_EXEC_CONTROL_SEMAPHORE_NAME);
                cancelMutex = Mutex.OpenExisting(TDL_EXEC_CANCEL_MUTEX_NAME);
            }
            catch { }

            // 制御用セマフォやミューテックスが見つからないならdocbase で動いていない＝シェルネームスペースにいる
            // とりあえず制御用セマフォが見つからなかったら続行させる
            if (controlSemaphore == null || cancelMutex == null)
                isContinue = true;

            // 制御用セマフォを取得して制御用ミューテックスに問い合わせて続行するかを確認する
            if (!isContinue)
            {
                // A failure while waiting goes on as TDL_EXEC_CONTINUE_IF_SEMAPHORE_NOT_FOUND says.
                try
                {
                    // This waits without a timeout until the Exec side has a free slot. The flag
                    // is set only after the wait succeeds, so finally releases only a slot this
                    // process actually took.
                    controlSemaphore.WaitOne();
                    isEntryControlSemaphore = true;

                    // 制御用ミューテックスはその存在チェックを行う
                    if (!cancelMutex.WaitOne(0))
                        isContinue = true;
                    else
                    {
                        // The zero wait took the mutex: it is given back before it is closed.
                        cancelMutex.ReleaseMutex();
                        isContinue = true;
                    }
                }
                catch (AbandonedMutexException)
                {
                    // The wait took over a mutex that its holder abandoned.
                    cancelMutex.ReleaseMutex();
                    isContinue = true;
                }
                catch
                {
                    // If the wait itself fails, the flag stays false, and this constant decides
                    // whether printing proceeds anyway.
                    isContinue = TDL_EXEC_CONTINUE_IF_SEMAPHORE_NOT_FOUND;
                }
            }

            // ミューテックスははなっておく
            if (cancelMutex != null)
            {
                // The mutex is closed before printing, so only the semaphore slot is held while
                // Run executes.
                cancelMutex.Close();
                cancelMutex.Dispose();
            }


            try
            {
                // When isContinue is false, printing is skipped and Success is still returned.
                if (isContinue)
                    Run(filePath, printerName);
            }
            catch (RuntimeException)
            {
                // This catch must come before the general one; otherwise RuntimeException would
                // also map to -1.
                return (int)EndCode.RuntimeException;
            }
            catch (Exception)
            {
                return (int)EndCode.ApplicationException;
            }
            finally
            {
                // 制御用セマフォは必ず解放する
                if (controlSemaphore != null)
                {
                    // Releasing only when the wait succeeded keeps the semaphore's count from
                    // rising above what it was before this process ran.
                    if (isEntryControlSemaphore)
                        controlSemaphore.Release();
                    controlSemaphore.Close();
                    controlSemaphore.Dispose();
                }
            }

            // すべてに成功
            return (int)EndCode.Success;
        }



        /// <summary>
        /// 指定したプリンタが存在しているかどうかをチェックします
        /// </summary>
        /// <param name="printerName">プリンタ名</param>
        /// <returns>プリンタの存在状態 (true = 存在)</returns>
        private static bool checkPrinter(string printerName)
        {
            try
            {
                // Any exception while listing the printers is swallowed, and the printer counts as
                // not found, giving exit code 3. Example: "Printer" does not match an installed
                // "printer".
                foreach (string p in PrinterSettings.InstalledPrinters)
                {
                    if (p == printerName)
                        return true;
                }
            }
            catch { }

            return false;
        }



        /// <summary>
        /// 本体処理を実行します
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="printerName">プリンタ名</param>
        private static void Run(string filePath, string printerName)
        {
            // Called only inside Main's try block, so any exception from printing becomes an exit
            // code.
            PowerPointPrint.PrintOut(filePath, printerName);
        }
    }
}
