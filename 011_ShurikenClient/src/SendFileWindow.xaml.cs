/*
 * Drives a WPF window that previews one chosen file and sends it to the logged-in host with one of
 * three actions: paste, insert or upload. The file comes from the constructor or from an open-file
 * dialog, and SetFileName checks it, shows it in the preview and enables or disables the three
 * send buttons. A send button sets IsSendingToHost and calls SendFile. SendFile asks the shared
 * CPCP client to transfer the file, plays a sound on success and clears the flag on failure. After
 * a successful send, a storyboard runs and its completion handler closes the window; any login
 * status change also closes it.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.IO;
using System.IO.Pipes;
using System.Media;

using Shuriken;

using ShurikenClient.Win32;

namespace ShurikenClient
{
	/// <summary>
	/// ファイル送信画面
	/// </summary>
	public partial class SendFileWindow : Window
	{
		#region フィールド
		/// <summary>最大文字数</summary>
		private const int MAX_NAME_LENGTH = 24;
		/// <summary>先頭から取る文字数</summary>
		private const int PRE_NAME_LENGTH = 10;
		/// <summary>末尾から取る文字数</summary>
		private const int POST_NAME_LENGTH = 10;

		/// <summary>CPCPクライアントインスタンス取得</summary>
		private ShurikenClientCpcp CpcpInstance;

		/// <summary>Cpcp コールバック</summary>
		private readonly ShurikenCpcpFileIoDelegates Delegates;

		/// <summary>送信リクエスト識別ID</summary>
		private string SendRequestIdentifier;
		/// <summary>送信ファイル名</summary>
		private string FileName;
		/// <summary>サウンド再生</summary>
		private static System.Media.SoundPlayer Player = null;

		/// <summary>ホスト送信状態</summary>
		private bool IsSendingToHost
		{
			// Guards against double sends: each send button returns at once while this is true.
			// Only a failed SendFile or the end of the send animation sets it back to false.
			get;
			set;
		}
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SendFileWindow()
			: this(null)
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SendFileWindow(string fileName)
		{
			// Has to run before anything else here, because SetStyles, ImageView and the buttons
			// all use elements that this call creates.
			InitializeComponent();

			// 広報案内ボタンは非表示
			ImageView.IsButtonVisible = false;

			// 設定からメニューサイズ取得
			var ini = SettingsUtils.GetRegValues();
			SetStyles(ini.IsMenuSizeLarge);

			// CPCP
			CpcpInstance = ShurikenClientCpcp.GetInstance();

			// Cpcp コールバック
			Delegates = new ShurikenCpcpFileIoDelegates(OnSendFileComplete, OnSendFileProgress, OnSendFileError);

			// ログイン状態の変更通知
			CpcpInstance.LoginStatusChanged += LoginStatusChanged;

			// ファイル名の指定
			SetFileName(fileName);

			// ホストへの送信状態
			IsSendingToHost = false;
		}

		/// <summary>
		/// ファイル選択ダイアログ表示
		/// </summary>
		/// <returns>選択ファイル。キャンセル時は null</returns>
		public static string ShowFileSelectDialog()
		{
			// An empty path fails File.Exists, so the dialog opens in the last folder saved in the
			// settings.
			return ShowFileSelectDialog("");
		}

		/// <summary>
		/// ファイル選択ダイアログ表示
		/// </summary>
		/// <param name="orgFilePath">前回選択したファイル名</param>
		/// <returns>選択ファイル。キャンセル時は null</returns>
		public static string ShowFileSelectDialog(string orgFilePath)
		{
			var ini = SettingsUtils.GetRegValues();

			// ファイル添付の選択
			var dialog = new Microsoft.Win32.OpenFileDialog();

			// 初期フォルダの指定
            if ((orgFilePath != null) && File.Exists(orgFilePath))
			{
				// When the previous file still exists, the dialog opens in its folder with that
				// file already selected.
				dialog.InitialDirectory = Path.GetDirectoryName(orgFilePath);
				dialog.FileName = Path.GetFileName(orgFilePath);
			}
			else
			{
				dialog.InitialDirectory = ini.TransmitLastOpenDir;
			}

			dialog.Filter = Properties.Resources.SendFileOpenDialogFilter;
			dialog.RestoreDirectory = true;
			dialog.DereferenceLinks = false;    // シンボリックリンクを参照しない

			// ShowDialog returns a nullable bool, so both a cancel (false) and null fall through
			// to the null result.
			if (dialog.ShowDialog() == true)
			{
				// Only the last-open folder is changed, on a clone, so the settings instance read
				// above stays as it was.
				var newini = (Settings)ini.Clone();
				newini.TransmitLastOpenDir = Path.GetDirectoryName(dialog.FileName);
				SettingsUtils.SetRegValues(newini);

				return dialog.FileName;
			}
			else
			{
				return null;
			}
		}
		#endregion

		#region 添付ファイル
		/// <summary>
		/// ファイル名指定
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		public void SetFileName(string fileName)
		{
			// ネットワークフォルダの場合、送信を無効とする
			FileName = fileName;
			if (ShurikenClientApp.Current.CheckNetWorkFile(fileName))
			{
				// A file that CheckNetWorkFile reports is cleared here, so the else branch below
				// then empties the preview and disables all three send buttons.
				FileName = null;
				ShurikenClientApp.Current.ShowErrorMessageBox(Properties.Resources.SendNetWorkFileError);
			}

			if (FileName != null)
			{
				ImageView.SelectFilePath = FileName;

				// プレビューのファイル名表示
				previewFileName.Text = CreateHeaderText(Path.GetFileName(FileName));

				//貼り付けボタン活性制御
				PastePensoftButton.IsEnabled = MIMETypes.CanPaste(fileName);

				//置き換えボタン活性制御
				SendToPensoftButton.IsEnabled = MIMETypes.CanReplace(fileName);

				//保存ボタン活性制御
				SendToFolderButton.IsEnabled = true;

				// 画像読み込みエラーは追加でメッセージを出す
				if (ImageView.IsOpenImage == false)
				{
					// IsOpenImage is read after SelectFilePath is assigned, so it reflects whether
					// the preview could load this file.
					var message = Properties.Resources.FileOpenError;
					var caption = Properties.Resources.ApplicationName;
					var buttons = MessageBoxButton.OK;
					var icon = MessageBoxImage.Exclamation;
					System.Windows.MessageBox.Show(message, caption, buttons, icon);
				}
			}
			else
			{
				// An empty string is used here rather than null, which the send handlers also
				// treat as no file selected.
				ImageView.SelectFilePath = "";

				// 終端部のファイル名表示も消す
				previewFileName.Text = "";

				//貼り付けボタン活性制御
				PastePensoftButton.IsEnabled = false;

				//置き換えボタン活性制御
				SendToPensoftButton.IsEnabled = false;

				//保存ボタン活性制御
				SendToFolderButton.IsEnabled = false;
			}
		}

		/// <summary>
		/// ヘッダ文字列の作成
		/// </summary>
		private string CreateHeaderText(string fileName)
		{
			if (fileName == null)
			{
				return "";
			}

			// Names longer than 24 characters are cut to 10 + "..." + 10. For example, a
			// 30-character name keeps characters 0 to 9 and 20 to 29, giving 23 characters. A name
			// of exactly 24 characters is left as it is.
			string header = fileName;
			// ファイル名が MAX_NAME_LENGTH 文字より長ければという判定。
			if (header.Length > MAX_NAME_LENGTH)
			{
				// ファイル名の始めから PRE_NAME_LENGTH 文字分を取る。
				string preName = header.Substring(0, PRE_NAME_LENGTH);
				// ファイル名の終りから POST_NAME_LENGTH 文字分を取る。
				string postName = header.Substring(header.Length - POST_NAME_LENGTH, POST_NAME_LENGTH);
				header = preName + "..." + postName;
			}

			return header;
		}
		#endregion

		#region イベントハンドラ
		/// <summary>
		/// 表示状態が変化したイベントです。
		/// </summary>
		/// <param name="sender">Window</param>
		/// <param name="e">IsVisibleChanged</param>
		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Each time the window becomes visible, the preview is loaded again from FileName. A
			// null FileName gives a null Path.GetFileName result, which CreateHeaderText turns
			// into an empty header.
			if (Visibility == Visibility.Visible)
			{
				ImageView.SelectFilePath = FileName;

				// 終端部のファイル名表示
				previewFileName.Text = CreateHeaderText(Path.GetFileName(FileName));
			}
		}

		/// <summary>
		/// ウィンドウが破棄されたときのイベントです。
		/// </summary>
		/// <param name="sender">Window</param>
		/// <param name="e">EventArgs</param>
		private void Window_Closed(object sender, EventArgs e)
		{
			// イベント接続を解除
			CpcpInstance.LoginStatusChanged -= LoginStatusChanged;
		}

		/// <summary>
		/// ファイル選択ボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BackToFileSelectBtn_Click(object sender, RoutedEventArgs e)
		{
			// The current file is passed so the dialog starts in its folder. A cancel leaves the
			// current selection unchanged.
			var fileName = ShowFileSelectDialog(FileName);

			if (fileName != null)
			{
				SetFileName(fileName);
			}
		}

		/// <summary>
		/// ファイル送信（貼り付け）ボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PastePensoftButton_Click(object sender, RoutedEventArgs e)
		{
			if (IsSendingToHost)
			{
				return;
			}

			// If no file is selected, the click does nothing: the flag stays false and no message
			// is shown.
			if ((ImageView.SelectFilePath != null) && (ImageView.SelectFilePath.Length != 0))
			{
				IsSendingToHost = true;

				// ホストにファイル送信
				var success = SendFile(XShurikenAction.PASTE, ImageView.SelectFilePath);
				if (success)
				{
					// StoryBoardSendAction_Completed is documented as this storyboard's completion
					// handler. It clears the flag and closes the window, so a successful send ends
					// the window.
					var storyboard = (Storyboard)FindResource("StoryboardSendAction");
					storyboard.Begin();
				}
			}
		}

		/// <summary>
		/// ファイル送信（置き換え）ボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SendToPensoftButton_Click(object sender, RoutedEventArgs e)
		{
			if (IsSendingToHost)
			{
				return;
			}

			if ((ImageView.SelectFilePath != null) && (ImageView.SelectFilePath.Length != 0))
			{
				IsSendingToHost = true;

				// ホストにファイル送信
				var success = SendFile(XShurikenAction.INSERT, ImageView.SelectFilePath);
				if (success)
				{
					var storyboard = (Storyboard)FindResource("StoryboardSendAction");
					storyboard.Begin();
				}
			}
		}

		/// <summary>
		/// ファイル送信（保存）ボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SendToFolderButton_Click(object sender, RoutedEventArgs e)
		{
			if (IsSendingToHost)
			{
				return;
			}

			if ((ImageView.SelectFilePath != null) && (ImageView.SelectFilePath.Length != 0))
			{
				IsSendingToHost = true;

				// ホストにファイル送信
				var success = SendFile(XShurikenAction.UPLOAD, ImageView.SelectFilePath);
				if (success)
				{
					var storyboard = (Storyboard)FindResource("StoryboardSendAction");
					storyboard.Begin();
				}
			}
		}

		/// <summary>
		/// 戻るボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BackBtn_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// 送信終了時のアニメーション完了処理
		/// ホストへの送信を解除し、ウィンドウを閉じる
		/// </summary>
		/// <param name="sender">StoryboardSendAction</param>
		/// <param name="e">EventArgs</param>
		private void StoryBoardSendAction_Completed(object sender, EventArgs e)
		{
			// 送信状態を解除
			IsSendingToHost = false;
			Close();
		}

		/// <summary>
		/// ログイン状態変更通知ハンドラ
		/// </summary>
		private void LoginStatusChanged(ShurikenClientCpcp.CpcpLoginState status, bool isManual)
		{
            // The status and isManual arguments are ignored: every login change closes the window.
            // The close is handed to DelayInvoke together with the window's Dispatcher and a 100
            // ms span.
            DispatcherHelper.DelayInvoke(Dispatcher, TimeSpan.FromMilliseconds(100), () => 
			{
				// ファイル送信画面を閉じる
				Close();
            });
		}
		#endregion

		#region Cpcp コールバック
		/// <summary>
		/// 送信完了
		/// </summary>
		/// <param name="appHandle">アプリケーションハンドル</param>
		/// <param name="info">ファイル送信ステータス</param>
		private void OnSendFileComplete(string appHandle, CpcpAPI.FileStatusInfo info)
		{
			// 何もしない
		}

		/// <summary>
		/// 送信異常
		/// </summary>
		/// <param name="appHandle">アプリケーションハンドル</param>
		/// <param name="info">ファイル送信ステータス</param>
		private void OnSendFileError(string appHandle, CpcpAPI.FileStatusInfo info)
		{
			// The error callback only shows a message. It leaves IsSendingToHost and the window as
			// they are.
			var message = Properties.Resources.ShurikenSendFileSendError;
			var caption = Properties.Resources.ApplicationName;
			var buttons = MessageBoxButton.OK;
			var icon = MessageBoxImage.Exclamation;
			System.Windows.MessageBox.Show(message, caption, buttons, icon);
		}

		/// <summary>
		/// 送信進捗
		/// </summary>
		/// <param name="appHandle">アプリケーションハンドル</param>
		/// <param name="info">ファイル送信ステータス</param>
		private void OnSendFileProgress(string appHandle, CpcpAPI.FileStatusInfo info)
		{
			// 何もしない
		}
		#endregion

		#region ファイル送信
		/// <summary>
		/// ファイル送信要求
		/// </summary>
		/// <param name="action">ファイル送信アクション</param>
		/// <param name="fileName">ファイル名</param>
		private bool SendFile(XShurikenAction action, string fileName)
		{
			// Stays false when the call fails or throws, so both catch paths end in the failure
			// branch below.
			bool result = false;

			// メタ情報の指定
			var metaData = new ShurikenMetaData(ShurikenMetaData.GetMimeType(fileName), XShurikenType.NONE, action);

            try
			{
				// The path that is sent is ImageView.SelectFilePath, while fileName supplies the
				// MIME type and the log text. SendRequestIdentifier is passed by ref so the call
				// can write the request ID back into the field. Delegates routes progress,
				// completion and error callbacks to the three handlers above.
				result = CpcpInstance.SendFileToLoginHost(metaData, ImageView.SelectFilePath, Delegates, ref SendRequestIdentifier);
			}
			catch (CpcpAPI.CpcpException ex)
			{
				// CpcpException and all other exceptions are logged the same way, with the file
				// name added.
				var messagelog = string.Format("{0} FileName:{1}", ex.ToString(), fileName);
				ShurikenClientApp.Log(Log.LogLevel.Error, "SendFilePage#sendFile", messagelog);
			}
			catch (Exception ex)
			{
				var messagelog = string.Format("{0} FileName:{1}", ex.ToString(), fileName);
				ShurikenClientApp.Log(Log.LogLevel.Error, "SendFilePage#sendFile", messagelog);
			}

			// On failure, the flag is cleared here so the user can try again. The caller then
			// skips the animation because it receives false.
			if (result)
			{
				PlaySound();
			}
			else
			{
				// 送信状態を解除
				IsSendingToHost = false;

				var message = Properties.Resources.ShurikenSendFileSendError;
				var caption = Properties.Resources.ApplicationName;
				var buttons = MessageBoxButton.OK;
				var icon = MessageBoxImage.Exclamation;
				System.Windows.MessageBox.Show(message, caption, buttons, icon);
			}

			// 送信要求の成否を応答
			return result;
		}
		#endregion

		#region サウンド関連
		/// <summary>
		/// 効果音再生
		/// </summary>
		private static void PlaySound()
		{
			// Player is static, so every window shares it. A sound that is still playing is
			// stopped and disposed before a new one starts.
			if (Player != null)
			{
				StopSound();
			}
			// サウンド作成
			var stream = Properties.Resources.kaze_sound;
			// Play starts playback asynchronously. The player stays in the static field until the
			// next PlaySound or StopSound releases it.
			Player = new SoundPlayer(stream);

			// サウンド再生
			Player.Play();
		}

		/// <summary>
		/// 効果音停止
		/// </summary>
		private static void StopSound()
		{
			// Setting the field to null after Dispose means a second StopSound call does nothing.
			if (Player != null)
			{
				Player.Stop();
				Player.Dispose();
				Player = null;
			}
		}
		#endregion

		#region メニューサイズによる見た目更新
		/// <summary>
		/// Picks one of two style sets, Large or Small, from the menu-size setting read in the
		/// constructor. FindResource throws if a key is missing.
		/// </summary>
		private void SetStyles(bool isLarge)
		{
			if (isLarge)
			{
				Style               = (Style)FindResource("WindowLarge");

				HeaderGridRow.Style = (Style)FindResource("HeaderGridRowLarge");
				// The footer row uses the header row style.
				FooterGridRow.Style = (Style)FindResource("HeaderGridRowLarge");

				BackButton.Style             = (Style)FindResource("BackButtonLarge");
				PastePensoftButton.Style     = (Style)FindResource("PastePensoftButtonLarge");
				SendToPensoftButton.Style    = (Style)FindResource("SendPensoftButtonLarge");
				SendToFolderButton.Style     = (Style)FindResource("SendFolderButtonLarge");
				SelectButton.Style           = (Style)FindResource("SelectButtonLarge");
			}
			else
			{
				Style               = (Style)FindResource("WindowSmall");

				HeaderGridRow.Style = (Style)FindResource("HeaderGridRowSmall");
				FooterGridRow.Style = (Style)FindResource("HeaderGridRowSmall");

				BackButton.Style             = (Style)FindResource("BackButtonSmall");
				PastePensoftButton.Style     = (Style)FindResource("PastePensoftButtonSmall");
				SendToPensoftButton.Style    = (Style)FindResource("SendPensoftButtonSmall");
				SendToFolderButton.Style     = (Style)FindResource("SendFolderButtonSmall");
				SelectButton.Style           = (Style)FindResource("SelectButtonSmall");
			}
		}
		#endregion
	}
}
