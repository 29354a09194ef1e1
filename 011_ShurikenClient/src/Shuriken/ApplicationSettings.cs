using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using System.Windows;
using System.Windows.Forms;


using ShurikenClient;
using ShurikenClient.Win32;

#if !SHURIKEN_HOST // the host (010) links this file; there Settings is HostSettings.Settings
namespace Shuriken
{
	/// <summary>
	/// 設定情報クラス
	/// </summary>
	public class Settings
	{
		/// <summary>ファイル保存フォルダ</summary>
		public string SaveFolderName { get; set; }
	}
}
#endif

namespace ShurikenClient
{
	/// <summary>
	/// ユーザ情報クラス
	/// </summary>
	public class UserInfo
	{
		/// <summary>フィールドのコピークラスの生成
		/// </summary>
		/// <returns>フィールドのコピークラス</returns>
		public object Clone()
		{
			// This is a shallow copy. All members are strings and ints, so the copy shares nothing
			// that can be changed.
			return this.MemberwiseClone();
		}

		/// <summary>ユーザ名</summary>
		public string UserName { get; set; }

		/// <summary>プリセットのサムネイル番号</summary>
		public int PresetThumbnailID { get; set; }
	}

	/// <summary>
	/// 最終ログイン情報クラス
	/// </summary>
	public class LastLoginInfo
	{
		/// <summary>
		/// フィールドのコピークラスの生成
		/// </summary>
		/// <returns>フィールドのコピークラス</returns>
		public object Clone()
		{
			// This is a shallow copy. Strings are immutable, so changing the copy's properties
			// leaves the original untouched.
			return this.MemberwiseClone();
		}

		/// <summary>サーバアドレス</summary>
		public string ServerAddress { get; set; }

		/// <summary>Device ハンドル</summary>
		public string DeviceHandle { get; set; }

		/// <summary>アプリケーションハンドル</summary>
		public string ApplicationHandle { get; set; }

		/// <summary>メタデータ</summary>
		public string Metadata { get; set; }

		/// <summary>ユーザ名</summary>
		public string UserName { get; set; }

		/// <summary>パスワード</summary>
		public string Password { get; set; }

		/// <summary>サムネイルファイルパス</summary>
		public string ThumbnailFilePath { get; set; }

		/// <summary>プリセットのサムネイル番号</summary>
		public int PresetThumbnailID { get; set; }

		/// <summary>手入力時のサーバアドレス</summary>
		public string ManualEntryServerAddress { get; set; }

		/// <summary>手入力時のパスワード</summary>
		public string ManualEntryPassword { get; set; }

		/// <summary>自動ログインのチェック状態</summary>
		public bool AutoLogin { get; set; }

		/// <summary>自動ログイン設定時のサーバアドレス</summary>
		public string AutoLoginServerAddress { get; set; }

		/// <summary>自動ログイン設定時のDEVICEハンドル</summary>
		public string AutoLoginDeviceHandle { get; set; }

		/// <summary>自動ログイン設定時のパスワード</summary>
		public string AutoLoginPassword { get; set; }

		/// <summary>ログインに成功したMeeting情報</summary>
		public string LoginMeetingId { get; set; }
	}

	/// <summary>
	/// IP Address 情報クラス
	/// </summary>
	public class HostIpAddr
	{
		/// <summary>
		/// Both fields start out null. The parameterless constructor is also what XML serialization
		/// needs.
		/// </summary>
		public HostIpAddr()
		{
			Name   = null;
			IpAddr = null;
		}

		public HostIpAddr(string name, string ipAddr)
		{
			Name   = name;
			IpAddr = ipAddr;
		}

		/// <summary>Interface名</summary>
		public string Name { get; set; }

		/// <summary>IPアドレス</summary>
		public string IpAddr { get; set; }
	}

	/// <summary>
	/// 設定情報クラス
	/// </summary>
	public class HostSettings
	{
		/// <summary>設定情報</summary>
		public Settings _settings { get; set; }

		/// <summary>設定情報クラス</summary>
		public class Settings : System.ICloneable
		{
			public object Clone()
			{
				// This is a shallow copy, so HostIpAddrList is shared between the original and the
				// clone. Changing the list's contents through one changes the other.
				return this.MemberwiseClone();
			}

			/// <summary>位置</summary>
			public string Location { get; set; }

			/// <summary>ポート番号自動</summary>
			public bool IsAutoSelectPortNumber { get; set; }

			/// <summary>ポート番号設定</summary>
			public int PortNumber { get; set; }

			/// <summary>受信画像演出</summary>
			public FileReceiveAnimationType FileReceiveAnimation { get; set; }

			/// <summary>ミーティング演出</summary>
			public MeetingAnimationType MeetingAnimation { get; set; }

			/// <summary>効果音</summary>
			public bool IsSoundEffect { get; set; }

			/// <summary>プリンタ名称</summary>
			[XmlIgnore]
			public string PrinterName
			{
				// The getter queries the installed printers on every read. It is marked XmlIgnore,
				// so it is never serialized.
				get 
				{ 
					return GetPrinterName(); 
				}
				// The setter is empty, so assigned values are dropped. The getter always
				// recomputes the name.
				set 
				{
				}
			}

			/// <summary>PinCode有無</summary>
			public PinCodeType PinCodeType { get; set; }

			/// <summary>PinCode</summary>
			public string PinCode { get; set; }

			/// <summary>ランダムで生成したPinCode</summary>
			public string RndPinCode { get; set; }

			/// <summary>リモコン送信有無</summary>
			public MultiRemoteType MultiRemoteControl { get; set; }

			/// <summary>スクリーンシェア画面</summary>
			public int ScreenShareDisplayNo 
			{
                get
                {
                    // 設定値と画面数が一致しないときはメインモニタ(0)にする
                    if (ScreenShareDisplayNo_ >= System.Windows.Forms.Screen.AllScreens.Length)
                    {
                        return 0;
                    }
                    return ScreenShareDisplayNo_;
                }
                set
                {
                    // The raw value is stored without bounds checks. Clamping happens only when
                    // the value is read.
                    ScreenShareDisplayNo_ = value;
                }
            }
            private int ScreenShareDisplayNo_;

			/// <summary>スクリーンシェア画質</summary>
			public int ScreenShareRatio { get; set; }

			/// <summary>ファイル一括保存</summary>
			public bool IsSaveAllFile { get; set; }

			/// <summary>受信したファイルを開く</summary>
			public bool IsOpenReceivedFile { get; set; }

			/// <summary>ファイル保存フォルダ</summary>
			public string SaveFolderName { get; set; }

			/// <summary>ペンソフトを送信先にする</summary>
			public bool IsSendPenSoft { get; set; }

			/// <summary>ファイル受信時に他アプリを実行する</summary>
			public bool IsExecuteShellScript { get; set; }

			/// <summary>ファイル受信時に実行する他アプリのファイル名</summary>
			public string ShellScriptFileName { get; set; }

			/// <summary>Windowsの起動時にUSKの自動起動を行う</summary>
			public bool IsAutoRun { get; set; }

			/// <summary>ホストで受信受付を行う</summary>
			public bool IsAcceptFileReceive { get; set; }

			/// <summary>ホストを最小化する</summary>
			public MinimizationType MinimizationMode { get; set; }

			/// <summary>受信ファイル削除方法(切断時)</summary>
			public bool IsFileDeleteAutomatically { get; set; }

			/// <summary>受信ファイル削除方法[アプリ終了で消す]</summary>
			public bool IsEnabledFileDeleteAutomatically { get; set; }

			/// <summary>ホストでの承認を省略して受信する</summary>
			public bool IsAcceptFileReceiveWithoutPermission{ get; set; }

			/// <summary>ネットワーク接続先アダプタ名</summary>
			public string NetworkIFName { get; set; }

			/// <summary>OS標準ファイルダイアログ</summary>
			public bool IsUseOSStandardFileDialog { get; set; }

			/// <summary>1対1接続有効/無効</summary>
			public bool H2HOptionCheck { get; set; }

			/// <summary>1対1ポート番号指定</summary>
			public int H2HPortNumber { get; set; }

			/// <summary>1対1接続先IPアドレス編集フラグ</summary>
			public bool H2HTargertListEditFlag{ get; set; }

			/// <summary>1対1接続先アダプタ名</summary>
			public string H2HNetworkIFName { get; set; }

			/// <summary>1対1接続ネットワーク情報リスト</summary>
			public List<HostIpAddr> HostIpAddrList{ get; set; }

			/// <summary>CPCPアプリケーションハンドル</summary>
			public string CpcpApplicationHandle { get; set; }

			/// <summary>ウィンドウ位置(X座標)</summary>
			public int XPosition { get; set; }

			/// <summary>ウィンドウ位置(Y座標)</summary>
			public int YPosition { get; set; }

            /// <summary>送信ファイル選択ダイアログで最後に選択したフォルダ</summary>
            public string TransmitLastOpenDir { get; set; }

			/// <summary>ログレベル</summary>
			public int _LogLevel { get; set; }

			/// <summary>ログ出力先</summary>
			public string _LogFile { get; set; }

			/// <summary>D&Dファイル受信での後処理制御</summary>
			public bool _DisableExecSbC{ get; set; }

			/// <summary>Excelファイル印刷の無効</summary>
			public bool _DisableExecPrintExcel{ get; set; }

			/// <summary>Wordファイル印刷の無効</summary>
			public bool _DisableExecPrintWord{ get; set; }

			/// <summary>PowerPointファイル印刷の無効</summary>
			public bool _DisableExecPrintPowerPoint{ get; set; }

			/// <summary>TdlPdfLib操作の無効</summary>
			public bool _DisableExecTdlPdfLib{ get; set; }

			/// <summary>TdlTiffLib操作の無効</summary>
			public bool _DisableExecTdlTiffLib{ get; set; }

			/// <summary>ファイル送信の連続抑止</summary>
			public bool _EnableSingleSendFile{ get; set; }

			/// <summary>ファイル受信の連続抑止</summary>
			public bool _EnableSingleRecvFile { get; set; }

			/// <summary>CPCPデバッグログの出力</summary>
			public int _EnableCpcpDebugLog{ get; set; }

			/// <summary>ファイル送信リトライ回数</summary>
			public int _SendFileRetryCount{ get; set; }

			/// <summary>ホストバックグラウンド起動回数</summary>
			public int _BackgroundExecuteCount{ get; set; }

			/// <summary>
			/// 対象ドライバのプリンタ名称取得
			/// </summary>
			/// <returns>プリンタ名称。見つからない場合は空文字</returns>
			private string GetPrinterName()
			{
				foreach (string printerName in PrinterSettings.InstalledPrinters)
				{
					try
					{
						var info = GetPrinterInfo(printerName);
						// The match is on the exact driver name, not the printer name. The first
						// installed printer using that driver is returned.
						if ("SHARP MX-DSCN JPEG".Equals(info.pDriverName))
						{
							return printerName;
						}
					}
					catch (Exception)
					{
						// A printer that can't be queried is skipped, and the remaining printers
						// are still tried.
						continue;
					}
				}
				return "";
			}

			/// <summary>
			/// プリンタ情報取得
			/// </summary>
			/// <param name="printerName">プリンタ名称</param>
			/// <returns>プリンタ情報</returns>
			private static PRINTER_INFO_2 GetPrinterInfo(string printerName)
			{
				IntPtr hPrinter;
				if (!winspool.OpenPrinter(printerName, out hPrinter, IntPtr.Zero))
				{
					throw new Exception();
				}

				IntPtr pPrinterInfo = IntPtr.Zero;
				try
				{
					// 必要なバッファサイズを取得
					int needed;
					// The first call passes a null buffer and size 0 only to learn the required
					// size in needed. Its return value is not checked.
					winspool.GetPrinter(hPrinter, 2, IntPtr.Zero, 0, out needed);
					if (needed <= 0)
					{
						throw new Exception();
					}

					// The buffer size is the one reported above, which can be larger than
					// PRINTER_INFO_2 because the strings follow the struct.
					pPrinterInfo = Marshal.AllocHGlobal(needed);
					int bytesCopied;
					if (!winspool.GetPrinter(hPrinter, 2, pPrinterInfo, needed, out bytesCopied))
					{
						throw new Exception();
					}

					// The struct is copied out before the finally block frees the buffer.
					return (PRINTER_INFO_2)Marshal.PtrToStructure(pPrinterInfo, typeof(PRINTER_INFO_2));
				}
				finally
				{
					winspool.ClosePrinter(hPrinter);
					// FreeHGlobal accepts IntPtr.Zero, so this is fine even when allocation never
					// happened. The printer handle is closed on every path after OpenPrinter
					// succeeds.
					Marshal.FreeHGlobal(pPrinterInfo);
				}
			}
		}
	}

	/// <summary>
	/// 設定情報クラス
	/// </summary>
	public class Settings : ICloneable
	{
		public object Clone()
		{
			// This is a shallow copy. It is used to save registry settings without changing the
			// instance that was read.
			return this.MemberwiseClone();
		}

		/// <summary>効果音</summary>
		public bool IsSoundEffect { get; set; }

		/// <summary>フォルダ名称</summary>
		public string HistoryExportFolderName { get; set; }

		/// <summary>ファイル受信は許可しない</summary>
		public bool IsAcceptFileReceive { get; set; }

		/// <summary>メニューのサイズ大（トグル）</summary>
		public bool IsMenuSizeLarge { get; set; }

		/// <summary>スクリーンシェア画像は表示しない</summary>
		public bool IsAcceptScreenShare { get; set; }

		/// <summary>ポート番号自動（トグル）</summary>
		public bool IsAutoSelectPortNumber { get; set; }

		/// <summary>ポート番号</summary>
		public int PortNumber { get; set; }

		/// <summary>スクリーンシェア画面</summary>
		public int ScreenShareDisplayNo
        {
            get
            {
                // 設定値と画面数が一致しないときはメインモニタ(0)にする
                if(ScreenShareDisplayNo_ >= System.Windows.Forms.Screen.AllScreens.Length)
                {
                    return 0;
                }
                return ScreenShareDisplayNo_;
            }
            set
            {
                ScreenShareDisplayNo_ = value;
            }
        }
        private int ScreenShareDisplayNo_;

		/// <summary>スクリーンシェア画質</summary>
		public int ScreenShareRatio { get; set; }

		/// <summary>ウィンドウ横幅</summary>
		public int WindowWidth { get; set; }

		/// <summary>ウィンドウ縦幅</summary>
		public int WindowHeight { get; set; }

		/// <summary>ウィンドウ位置(X座標)</summary>
		public int XPosition { get; set; }

		/// <summary>ウィンドウ位置(Y座標)</summary>
		public int YPosition { get; set; }

        /// <summary>送信ファイル選択ダイアログで最後に選択したフォルダ</summary>
        public string TransmitLastOpenDir { get; set; }

		/// <summary>ログレベル</summary>
		public int _LogLevel { get; set; }

		/// <summary>ログ出力先</summary>
		public string _LogFile { get; set; }

		/// <summary>D&Dファイル受信での後処理制御</summary>
		public bool _DisableExecSbC{ get; set; }

		/// <summary>Excelファイル印刷の無効</summary>
		public bool _DisableExecPrintExcel{ get; set; }

		/// <summary>Wordファイル印刷の無効</summary>
		public bool _DisableExecPrintWord{ get; set; }

		/// <summary>PowerPointファイル印刷の無効</summary>
		public bool _DisableExecPrintPowerPoint{ get; set; }

		/// <summary>TdlPdfLib操作の無効</summary>
		public bool _DisableExecTdlPdfLib{ get; set; }

		/// <summary>TdlTiffLib操作の無効</summary>
		public bool _DisableExecTdlTiffLib{ get; set; }

		/// <summary>ファイル送信の連続抑止</summary>
		public bool _EnableSingleSendFile{ get; set; }

		/// <summary>ファイル受信の連続抑止</summary>
		public bool _EnableSingleRecvFile { get; set; }

		/// <summary>CPCPデバッグログの出力</summary>
		public int _EnableCpcpDebugLog{ get; set; }

		/// <summary>ファイル送信リトライ回数</summary>
		public int _SendFileRetryCount{ get; set; }

		/// <summary>バックグラウンド起動回数</summary>
		public int _BackgroundExecuteCount{ get; set; }

		/// <summary>子を持つファイル操作の抑止</summary>
		public bool _IsNotAcceptExecWithHost{ get; set; }
	}
}
