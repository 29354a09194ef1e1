/*
 * Builds timestamped status lines and appends them to pellaNex.log under the TEMP folder, trimming
 * that file first when it has grown large. Main trims the log, then checks the argument count and
 * the value of the third argument. With 6 or 14 arguments it passes them, plus a process-id
 * prefix, to a pellaNex object and runs pellaNex_Execute. Every exit path writes an end marker to
 * the log and ends the process with code 0, 1 or the nonzero result from pellaNex_Execute.
 */
using System;
using SFW = Sharp.JALMETRA.SoftDSS;
using System.IO;
using System.Runtime;
using System.Diagnostics;
using System.Text;

namespace pellaNex
{
    class logger
    {
        /// <summary>
        /// rOK and kSbC keep the default 0 and are compared with the first and second message
        /// arguments; rNG and kDSS are 1 so callers can pass a value that differs from them.
        /// </summary>
        public int rOK;
        public int kSbC;
        public int rNG = 1;
        public int kDSS = 1;

        string m_strPid = string.Empty;
        /// <summary>
        /// The path is built when the object is created; if TEMP is unset the concatenation yields
        /// a path beginning with a backslash.
        /// </summary>
        string m_strLogFilePath = Environment.GetEnvironmentVariable("TEMP") + @"\pellaNex.log";
        /// <summary>
        /// The id string goes between the timestamp and the result tag of every line, for example
        /// "[Pid:1234] ".
        /// </summary>
        public logger(string pStrID)
        {
            m_strPid = pStrID;
        }


        /// <summary>
        /// Expects at least three entries: result code or null, module code or null, then the text.
        /// A null in the first two entries leaves that tag out, which is how the start and end
        /// marker lines are written.
        /// </summary>
        public void pellaNex_StatusMessage(params object[] paramArray)
        {

            string strMode = string.Empty;
            string strResult = string.Empty;
            string strModuleName = string.Empty;
            string strMessage = string.Empty;
            string strLogMessage = string.Empty;
            DateTime dtTime = DateTime.Now;

            //時刻
            strMode = "[" + dtTime.ToString("yyyy/MM/dd HH:mm:ss") + "]";

            //結果
            if (paramArray[0] != null)
            {
                // Any value other than rOK counts as failure, so 0 gives [SUCCESS] and rNG (1)
                // gives [FAILED].
                if ((int)paramArray[0] != rOK)
                {
                    strResult = "[FAILED]";
                }
                else
                {
                    strResult = "[SUCCESS]";
                }
            }

            //モジュール情報
            if (paramArray[1] != null)
            {
                // Module code equal to kSbC (0) is tagged [pellaNex]; any other value is tagged
                // [SoftDSS].
                if ((int)paramArray[1] != kSbC)
                {
                    strModuleName = "[SoftDSS]";
                }
                else
                {
                    strModuleName = "[pellaNex]";
                }
            }

            //メッセージ
            strMessage = (string)paramArray[2];

            // Resulting line, e.g. "[2000/01/01 12:00:00][Pid:1234] [SUCCESS][pellaNex]Main
            // Success".
            strLogMessage = strMode + m_strPid + strResult + strModuleName + strMessage;

            // Each call opens the file in append mode with ReadWrite sharing and closes it again,
            // so several processes can write to the same log; any I/O error is swallowed and the
            // message is lost.
            try
            {
                FileStream fsLogFile = new FileStream(m_strLogFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                StreamWriter swLogFileWriter = new StreamWriter(fsLogFile);

                swLogFileWriter.WriteLine(strLogMessage);
                swLogFileWriter.Close();
            }
            catch
            {
                //何もしない
            }
        }

        /// <summary>
        /// Runs once at start-up before any message is written. Logs at or under 5,000,000 bytes
        /// are left as they are.
        /// </summary>
        public void pellaNex_LogMaintenance()
        {
            try
            {
                if (File.Exists(m_strLogFilePath))
                {
                    FileStream fsLogFileReader = File.OpenRead(m_strLogFilePath);

                    //ファイルサイズ判定
                    if (fsLogFileReader.Length > 5000000)
                    {
                        //ログファイル再作成：先頭10%分切り落とし
                        StreamReader swLogFileReader = new StreamReader(fsLogFileReader);
                        // Drops the first tenth of the file. For 6,000,000 bytes the seek lands at
                        // 600,000 and the remaining 5,400,000 bytes are kept, with the cut
                        // possibly inside a line.
                        long lngSeek = fsLogFileReader.Length / 10;
                        fsLogFileReader.Seek(lngSeek, SeekOrigin.Begin);

                        StringBuilder sbMessage = new StringBuilder();
                        sbMessage.Append(swLogFileReader.ReadToEnd());

                        // The read handle must be closed before the same path is reopened with
                        // FileMode.Create, which truncates the file.
                        fsLogFileReader.Close();
                        swLogFileReader.Close();

                        FileStream fsLogFile = new FileStream(m_strLogFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                        StreamWriter swLogFileWriter = new StreamWriter(fsLogFile);

                        swLogFileWriter.WriteLine(sbMessage.ToString());
                        swLogFileWriter.Close();
                    }
                    else
                    {
                        fsLogFileReader.Close();
                    }
                }
            }
            catch
            {
                //何もしない
            }
        }
    }

    class Program
    {
        static void Main(string[] args)
        {
            Process p = Process.GetCurrentProcess();
            int intProcessId = p.Id;
            string strProcessId = "[Pid:" + intProcessId.ToString() + "] ";
            logger logger = new logger(strProcessId);

            string resultString = string.Empty;
            int result = 0;

            logger.pellaNex_LogMaintenance();

            try
            {
                logger.pellaNex_StatusMessage(new object[] { null, null, "--- Start Main" });

                // Accepted counts are 6 and 14. Any other count logs an error and exits with code
                // 1.
                if (args.Length != 14)
                {
                    if (args.Length == 6)
                    {
                        // With 6 arguments the third must parse to 1, 2 or 3. A non-numeric value
                        // makes int.Parse throw, which the catch below turns into exit code 1.
                        if ((int.Parse(args[2]) != 1) && (int.Parse(args[2]) != 2) && (int.Parse(args[2]) != 3))
                        {
                            logger.pellaNex_StatusMessage(new object[] { logger.rNG, logger.kSbC, "Error:When args.Length is " + args.Length });
                            logger.pellaNex_StatusMessage(new object[] { logger.rNG, logger.kSbC, "      args[2] is 1 or 2 or 3" });
                            logger.pellaNex_StatusMessage(new object[] { null, null, "--- End Main\r\n" });
                            Environment.Exit(1);
                        }
                    }
                    else
                    {
                        logger.pellaNex_StatusMessage(new object[] { logger.rNG, logger.kSbC, "Error:args.Length=" + args.Length + " Good is 6 or 14" });
                        logger.pellaNex_StatusMessage(new object[] { null, null, "--- End Main\r\n" });
                        Environment.Exit(1);
                    }
                }
                else
                {
                    // With 14 arguments the third may also be 0.
                    if ((int.Parse(args[2]) != 0) && (int.Parse(args[2]) != 1) && (int.Parse(args[2]) != 2) && (int.Parse(args[2]) != 3))
                    {
                        logger.pellaNex_StatusMessage(new object[] { logger.rNG, logger.kSbC, "Error:When args.Length is " + args.Length });
                        logger.pellaNex_StatusMessage(new object[] { logger.rNG, logger.kSbC, "      args[2] is 0 or 1 or 2 or 3" });
                        logger.pellaNex_StatusMessage(new object[] { null, null, "--- End Main\r\n" });
                        Environment.Exit(1);
                    }

                }

                //tdlSbCクラスのインスタンス生成
                pellaNex SbC;

                // Only counts of 14 and 6 reach this point, so the else branch always gets six
                // arguments.
                if (args.Length == 14)
                {
                    SbC = new pellaNex(
                        args[0], args[1], args[2], args[3], args[4],
                        args[5], args[6], args[7], args[8], args[9],
                        args[10], args[11], args[12], args[13], strProcessId);
                }
                else
                {
                    SbC = new pellaNex(
                        args[0], args[1], args[2], args[3], args[4],
                        args[5], strProcessId);
                }
                // Zero means success; any other value becomes the process exit code below.
                result = SbC.pellaNex_Execute();

                if (result != 0)
                {
                    logger.pellaNex_StatusMessage(new object[] { logger.rNG, logger.kSbC, "Main Failed" });
                    logger.pellaNex_StatusMessage(new object[] { null, null, "--- End Main\r\n" });
                    Environment.Exit(result);
                }

            }
            catch (Exception)
            {
                // Also reached for parse errors and exceptions thrown by pellaNex.
                logger.pellaNex_StatusMessage(new object[] { logger.rNG, logger.kSbC, "Main Failed" });
                logger.pellaNex_StatusMessage(new object[] { null, null, "--- End Main\r\n" });
                Environment.Exit(1);
            }

            logger.pellaNex_StatusMessage(new object[] { logger.rOK, logger.kSbC, "Main Success" });
            logger.pellaNex_StatusMessage(new object[] { null, null, "--- End Main\r\n" });
            Environment.Exit(0);

        }

    }

}
