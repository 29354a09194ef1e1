/*
 * Shows a window that, while it is open, accepts quick file transfers from other devices and lists
 * each incoming file with its sender, progress and outcome. Loading the window hands this window's
 * callbacks to the shared ShurikenClientCpcp instance, and closing it cancels outstanding receives
 * and detaches those callbacks. Sender names and avatars are fetched on a background thread into
 * FileSenders, keyed by sender handle, and are looked up when a file starts. Start, progress,
 * completion and error notices are all deferred onto the window's dispatcher and find their row by
 * transfer identifier. Buttons on each row open a finished file or cancel the transfer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ShurikenClient
{
    public partial class QuickFileReceiveWindow : Window
    {
        // Logger Tag;
        private static string LOG_TAG = "QuickRcv";

        // 受信中のファイルリスト
        private ObservableCollection<ReceiveFile> ReceivingFilesList = new ObservableCollection<ReceiveFile>();
        /// <summary>
        /// Every read or edit of ReceivingFilesList, whether from a deferred notice or a button
        /// handler, takes this lock. The start handler takes it before the FileSenders lock, so new
        /// code that needs both should keep that order.
        /// </summary>
        private object LockReceivingFilesList = new object();

        // 受信先のディレクトリパス
        private string FileReceivedDirectoryPath;

        // ローカルアップレイヤー(送信元)
        private Dictionary<string, Sender> FileSenders = new Dictionary<string, Sender>();

        // CPCP
        private ShurikenClientCpcp Cpcp;
        /// <summary>
        /// Built once in the constructor and assigned to the CPCP object only while receiving mode
        /// is on. Completion, progress and error notices therefore reach this window only between
        /// Loaded and Closing.
        /// </summary>
        private ShurikenCpcpFileIoDelegates Delegates;

        // アイコン
        private readonly BitmapImage ReceivingImage;
        private readonly BitmapImage CanceledImage;
        private readonly BitmapImage ReceivedImage;

        // アバター表示確認用
        private static int MIN_AVATAR_IMAGE_ID = 1;
        /// <summary>
        /// Avatar IDs 1 through 50 inclusive map to bundled thumbnails. Any other value, including
        /// the 0 given to unknown senders, yields no avatar path.
        /// </summary>
        private static int MAX_AVATAR_IMAGE_ID = 50;

        ///
        /// コンストラクタ
        ///
        public QuickFileReceiveWindow()
        {
            // Must run before any named element such as listReceivingFils or textMyName is touched
            // below.
            this.InitializeComponent();

            // 各種設定値の取得
            Settings settings = SettingsUtils.GetRegValues();
            // The save folder is read once here for opening listed files. The icon lookup, file
            // deletion and the open-folder button reread the host settings each time, so a folder
            // change made while the window is open affects them but not this field.
            HostSettings.Settings hostSettings = SettingsUtils.GetHostRegValues();

            // 画面サイズ別の設定
            SetStyles(settings.IsMenuSizeLarge);

            // 受信中ファイルリスト
            this.listReceivingFils.ItemsSource = ReceivingFilesList;

            // 受信先
            this.FileReceivedDirectoryPath = hostSettings.SaveFolderName;


            // ログイン情報
            LastLoginInfo loginInfo = SettingsUtils.GetLastLoginInfoRegValue();
            // Shows the local user's own name and avatar from the last login, independent of any
            // sender.
            this.textMyName.Text = loginInfo.UserName;
            this.imageMyAvatar.Source = SettingsUtils.GetAvatarImage(loginInfo.PresetThumbnailID);
            this.imageMyAvatar.InvalidateArrange();

            // 送信受付のコールバック(CPCP)を取得
            this.Cpcp = ShurikenClientCpcp.GetInstance();

            // ファイル受信用のデリゲート定義
            this.Delegates = new ShurikenCpcpFileIoDelegates(
                        new ShurikenCpcpFileIoCompleteEventHandler(FileReceiveCompleted),
                        new ShurikenCpcpFileIoProgressEventHandler(FileReceiveProgress),
                        new ShurikenCpcpFileIoErrorEventHandler(FileReceiveError));

            // アイコン
            this.ReceivingImage = (BitmapImage)this.FindResource("SendingArrowImage");
            this.CanceledImage = (BitmapImage)this.FindResource("CancelArrowImage");
            this.ReceivedImage = (BitmapImage)this.FindResource("ReceivedArrowImage");
        }

        /// <summary>
        /// 画面サイズに応じてスタイルを切り替える
        /// </summary>
        /// <param name="isLarge">画面サイズが大きいかどうか</param>
        private void SetStyles(bool isLarge)
        {
            // Both branches style the same ten targets with keys that differ only in their Large
            // or Small suffix. FindResource throws when a key is missing, so a new key must be
            // defined in both sizes.
            if (isLarge)
            {
                this.Style = (Style)this.FindResource("WindowLarge");
                this.HeaderGridRow.Style = (Style)this.FindResource("HeaderGridRowLarge");
                this.ContentHeaderGridRow.Style = (Style)this.FindResource("ContentHeaderGridRowLarge");
                this.buttonBack.Style = (Style)this.FindResource("HeaderButtonLarge");
                this.buttonOpenFolder.Style = (Style)this.FindResource("HeaderButtonLarge");
                this.imageMyAvatar.Style = (Style)this.FindResource("MyAvatarImageLarge");
                this.textMyName.Style = (Style)this.FindResource("MyAvatarTextLarge");
                this.WaitingMessageText.Style = (Style)this.FindResource("WaitingTextLarge");
                this.AnnotaionText.Style = (Style)this.FindResource("WaitingTextLarge");
                this.listReceivingFils.ItemContainerStyle = (Style)this.FindResource("ListViewItemLarge");
            }
            else
            {
                this.Style = (Style)this.FindResource("WindowSmall");
                this.HeaderGridRow.Style = (Style)this.FindResource("HeaderGridRowSmall");
                this.ContentHeaderGridRow.Style = (Style)this.FindResource("ContentHeaderGridRowSmall");
                this.buttonBack.Style = (Style)this.FindResource("HeaderButtonSmall");
                this.buttonOpenFolder.Style = (Style)this.FindResource("HeaderButtonSmall");
                this.imageMyAvatar.Style = (Style)this.FindResource("MyAvatarImageSmall");
                this.textMyName.Style = (Style)this.FindResource("MyAvatarTextSmall");
                this.WaitingMessageText.Style = (Style)this.FindResource("WaitingTextSmall");
                this.AnnotaionText.Style = (Style)this.FindResource("WaitingTextSmall");
                this.listReceivingFils.ItemContainerStyle = (Style)this.FindResource("ListViewItemSmall");
            }
        }


        /// <summary>
        /// ファイル受信モード状態にする
        /// </summary>
        private void StartReceivingMode()
        {
            // Registers the sender handler first, then the progress and result delegates, then the
            // start callback. After this, any of them may be called by CPCP.
            ShurikenClientApp.Log(Log.LogLevel.Debug, LOG_TAG, "Start Quick File Receive.");

            // 受信待受状態にする
            this.Cpcp.StartWaitingForQuickSend(new ShurikenClientCpcp.QuickFileSenderRegisterdHandler(RegisterQuickFileSender));

            // CPCPのファイル受信用デリゲートを登録
            this.Cpcp.ReceiveFileQuickDelegates = this.Delegates;

            // CPCPに受信のコールバックを登録
            this.Cpcp.ReceiveQuickFile = new ShurikenClientCpcp.ReceiveFileHandler(FileReceiveStarted);
        }

        /// <summary>
        /// ファイル受信モード状態を解除する
        /// </summary>
        private void StopReceivingMode()
        {
            // Stops accepting new senders, cancels every in-flight quick receive, and only then
            // clears the callbacks that were set in StartReceivingMode.
            ShurikenClientApp.Log(Log.LogLevel.Debug, LOG_TAG, "Stop Quick File Receive.");

            // 受信モード終了
            this.Cpcp.StopWaitingForQuickSend();

            // 受信中のファイル全キャンセル
            this.Cpcp.CancelQuickReceiveFiles();

            // 登録したコールバックを解除
            this.Cpcp.ReceiveFileQuickDelegates = null;
            this.Cpcp.ReceiveQuickFile = null;
        }

        private static string GetAvatarImagePath(int avatarId)
        {
            // For example, ID 7 gives the image directory followed by thumbnail_user07.png,
            // because D2 pads the number to two digits. ID 0 or 51 returns null.
            if (avatarId < MIN_AVATAR_IMAGE_ID || avatarId > MAX_AVATAR_IMAGE_ID)
            {
                return null;
            }

            string dir = ShurikenClientApp.ImageResourceDirecotry + System.IO.Path.DirectorySeparatorChar;

            string fileName = dir + String.Format("thumbnail_user{0:D2}.png", avatarId);

            return fileName;
        }

        /// <summary>
        /// アプリケーション属性に送信側の情報を追加する<br/>
        /// </summary>
        /// <param name="senderHandle">送信側のハンドル</param>
        public void RegisterQuickFileSender(string senderHandle)
        {
            // The metadata request runs on its own thread, so this method returns at once and the
            // entry appears later. A file whose start notice is handled before then is listed with
            // the placeholder sender.
            Thread thread = new Thread(() =>
            {
                CpcpAPI.ApplicationMetadata metadata = this.Cpcp.GetApplicationMetadata(senderHandle);
                // If no metadata comes back, the sender is never registered, and its files are
                // listed without a name or avatar.
                if (metadata == null)
                {
                    return;
                }

                // The avatar ID is taken from the sender's custom metadata. A value outside 1 to
                // 50 is stored as is but gives no avatar path later.
                int avatarId = ShurikenClientCpcp.ConvertAvatarID(metadata.customMetadata);

                // The receive callbacks read FileSenders on the window's thread.
                lock (this.FileSenders)
                {
                    // A second registration for the same handle replaces its name and avatar. Rows
                    // already listed keep the old values, because ReceiveFile copies them when it
                    // is created.
                    if (!this.FileSenders.ContainsKey(senderHandle))
                    {
                        this.FileSenders.Add(senderHandle, new Sender
                            (metadata.customDeviceName, senderHandle, avatarId));
                    }
                    else
                    {
                        this.FileSenders[senderHandle] = new Sender
                            (metadata.customDeviceName, senderHandle, avatarId);
                    }
                }
            });
            thread.Start();
        }

        ///
        /// ファイル受信要求を受け取る<br/>
        ///	メタデータやリソース情報は送信元の情報格納に使用されるため<br/>
        ///	本クラスでは使用しない<br/>
        ///
        public void FileReceiveStarted(string senderHandle, string metadata, CpcpAPI.FileDescription receiveFileInfo)
        {
            ShurikenClientApp.Log(Log.LogLevel.Debug, LOG_TAG, "Starting quick receive from " + senderHandle + ": " + receiveFileInfo.filename);

            // 画面スレッド外から実行されていることに対応（Delayを挿入）
            DispatcherHelper.DelayInvoke(this.Dispatcher, TimeSpan.FromMilliseconds(100), () =>
            {
                lock (this.LockReceivingFilesList)
                {
                    // Hides the annotation text once the first file arrives. Nothing in this
                    // window shows it again.
                    this.AnnotaionText.Visibility = Visibility.Hidden;

                    // 上レイヤーの情報を取得
                    // A sender whose metadata hasn't come yet gets its file listed without a name
                    // or avatar.
                    Sender sender;
                    lock (this.FileSenders)
                    {
                        // The lookup happens when the deferred action runs, not when the notice
                        // arrives, so a sender registered during the delay is still found.
                        if (!this.FileSenders.TryGetValue(senderHandle, out sender))
                        {
                            sender = new Sender("", senderHandle, 0);
                        }
                    }

                    // 上レイヤーの情報から送信ファイルの情報を作成する
                    ReceiveFile file = new ReceiveFile(sender.Name, senderHandle, sender.AvatarId, receiveFileInfo.filename, receiveFileInfo.identifier);
                    
                    // The new row starts with IsReceiving true, progress 0 and no progress image.
                    // Its identifier is the only key that later notices and the cancel button use
                    // to find it.
                    this.ReceivingFilesList.Add(file);
                }
            });
        }

        ///
        /// ファイル受信完了通知<br/>
        ///
        public void FileReceiveCompleted(string appHandle, CpcpAPI.FileStatusInfo info)
        {
            ShurikenClientApp.Log(Log.LogLevel.Debug, LOG_TAG, "Completed quick receive from " + appHandle + ": " + info.info.filename);

            // 画面スレッド外から実行されていることに対応（Delayを挿入）
            DispatcherHelper.DelayInvoke(this.Dispatcher, TimeSpan.FromMilliseconds(100), () =>
            {
                lock (this.LockReceivingFilesList)
                {
                    // A notice that arrives when no rows exist is ignored.
                    if (this.ReceivingFilesList == null || this.ReceivingFilesList.Count == 0)
                    {
                        return;
                    }

                    for (int i = 0; i < this.ReceivingFilesList.Count; ++i)
                    {
                        ReceiveFile file = this.ReceivingFilesList[i];
                        
                        // Only the first row whose identifier matches is updated, and rows from
                        // other transfers are skipped.
                        if (!file.Identifier.Equals(info.info.identifier))
                        {
                            continue;
                        }

                        // A row the user has canceled keeps its canceled state even if a
                        // completion notice for it arrives afterwards.
                        if (file.IsUserCanceled)
                        {
                            break;
                        }

                        // ReceiveFile raises no property-change events, so the row is removed and
                        // reinserted at the same index. This makes the bound ListView redraw it.
                        // The progress, error and cancel handlers use the same pattern.
                        this.ReceivingFilesList.RemoveAt(i);
                        file.Progress = 100;
                        file.IsCompleted = true;
                        file.IsReceiving = false;

                        // Only the name part of the reported path is kept. The open button and
                        // DeleteReceivedFile later join it with the save folder.
                        string fileName = Path.GetFileName(info.info.filename);
                        file.ReceivedFileName = fileName;
                        file.ProgressImage = this.ReceivedImage;

                        this.ReceivingFilesList.Insert(i, file);
                        break;
                    }
                }
            });
        }

        ///
        /// ファイル受信進捗通知<br/>
        ///
        public void FileReceiveProgress(string appHandle, CpcpAPI.FileStatusInfo info)
        {
            // 画面スレッド外から実行されていることに対応（Delayを挿入）
            DispatcherHelper.DelayInvoke(this.Dispatcher, TimeSpan.FromMilliseconds(100), () =>
            {
                lock (this.LockReceivingFilesList)
                {
                    if (this.ReceivingFilesList == null || this.ReceivingFilesList.Count == 0)
                    {
                        return;
                    }

                    for (int i = 0; i < this.ReceivingFilesList.Count; ++i)
                    {
                        ReceiveFile file = this.ReceivingFilesList[i];
                        if (!file.Identifier.Equals(info.info.identifier))
                        {
                            continue;
                        }

                        this.ReceivingFilesList.RemoveAt(i);
                        // Converts kilobytes transferred to a percentage of the byte size. For
                        // example, 512 kB of a 1,048,576-byte file gives 512 × 1024 × 100 /
                        // 1048576 = 50.
                        file.Progress = info.kBytesTransferred * 1024.0 * 100 / info.info.filesize;

                        this.ReceivingFilesList.Insert(i, file);
                        break;
                    }
                }
            });
        }

        ///
        /// ファイル受信エラー通知<br/>
        ///
        public void FileReceiveError(string appHandle, CpcpAPI.FileStatusInfo info)
        {
            ShurikenClientApp.Log(Log.LogLevel.Debug, LOG_TAG, "Error quick receive from " + appHandle + ", status:" + info.status);

            // 画面スレッド外から実行されていることに対応（Delayを挿入）
            DispatcherHelper.DelayInvoke(this.Dispatcher, TimeSpan.FromMilliseconds(100), () =>
            {
                lock (this.LockReceivingFilesList)
                {
                    if (this.ReceivingFilesList == null || this.ReceivingFilesList.Count == 0)
                    {
                        return;
                    }

                    for (int i = 0; i < this.ReceivingFilesList.Count; ++i)
                    {
                        ReceiveFile file = this.ReceivingFilesList[i];
                        if (!file.Identifier.Equals(info.info.identifier))
                        {
                            continue;
                        }

                        // Unlike completion, an error is applied whether or not the user canceled
                        // the row. The row drops to 0 percent, with neither the completed nor the
                        // receiving flag set, and shows the canceled icon.
                        this.ReceivingFilesList.RemoveAt(i);

                        file.Progress = 0;
                        file.IsCompleted = false;
                        file.IsReceiving = false;
                        file.ProgressImage = this.CanceledImage;

                        this.ReceivingFilesList.Insert(i, file);
                        break;
                    }
                }
            });
        }


        /// <summary>
        /// 受信ファイル
        /// </summary>
        private class ReceiveFile
        {
            /// <summary>
            /// 送信User名
            /// </summary>
            public string SenderName { get; private set; }

            /// <summary>
            /// 送信UserのHandler
            /// </summary>
            public string SenderHandler { get; private set; }

            /// <summary>
            /// 送信UserAvatarID
            /// </summary>
            public int SenderAvatarId { get; private set; }

            /// <summary>
            /// 送信UserAvatarパス
            /// </summary>
            public string SenderAvatarPath { get; private set; }

            /// <summary>
            /// 送信ファイル名
            /// </summary>
            public string OriginalFileName { get; private set; }

            /// <summary>
            /// 送信ファイルのアイコン
            /// </summary>
            public BitmapSource FileIcon { get; private set; }

            /// <summary>
            /// 転送中のファイル識別ID
            /// </summary>
            public string Identifier { get; private set; }

            /// <summary>
            /// リネームされた受信ファイル名
            /// </summary>
            public string ReceivedFileName { get; set; }


            /// <summary>
            /// 進捗
            /// </summary>
            public double Progress { get; set; }

            /// <summary>
            /// 送信完了したかどうか
            /// </summary>
            public bool IsCompleted { get; set; }

            /// <summary>
            /// 送信中かどうか
            /// </summary>
            public bool IsReceiving { get; set; }
          
            /// <summary>
            /// 送信中か送信完了か送信キャンセルか画像
            /// </summary>
            public BitmapImage ProgressImage { get; set; }

            /// <summary>
            /// ユーザがキャンセルしたかどうか
            /// </summary>
            public bool IsUserCanceled { get; set; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="senderName">送信UserName</param>
            /// <param name="senderHandle">送信UserのHandler</param>
            /// <param name="avatarId">送信UserのアバターID</param>
            /// <param name="fileName">送信ファイル名</param>
            /// <param name="identifier">転送中のファイル識別ID</param>
            public ReceiveFile(string senderName, string senderHandle, int avatarId, string fileName, string identifier)
            {
                this.SenderName = senderName;
                this.SenderHandler = senderHandle;
                this.SenderAvatarId = avatarId;
                // The avatar path is fixed at creation from the sender ID, so it is null for the
                // placeholder ID 0.
                this.SenderAvatarPath = GetAvatarImagePath(this.SenderAvatarId);
                this.OriginalFileName = fileName;
                this.ReceivedFileName = "";
                // The icon is derived from the original name under the save folder at the moment
                // the row is created, which is before the transfer completes.
                this.FileIcon = GetFileIcon(this.OriginalFileName);
                this.Identifier = identifier;
                this.Progress = 0;
                this.IsCompleted = false;
                this.IsReceiving = true;
                this.IsUserCanceled = false;
                this.ProgressImage = null;
            }

            /// <summary>
            /// 送信完了したファイルのアイコン画像を取得
            /// </summary>
            /// <param name="fileName">受信完了したファイルのフルパス</param>
            /// <returns>ファイルのアイコン画像を返す</returns>
            private BitmapSource GetFileIcon(string fileName)
            {
                // Returns null both when no icon could be made and when any exception occurs.
                // Either case is only logged, and the row shows no icon.
                BitmapSource iconBitmapSource = null;
                try
                {
                    // 受信先
                    HostSettings.Settings hostSettings = SettingsUtils.GetHostRegValues();
                    string fullFileName = Path.Combine(hostSettings.SaveFolderName, fileName);
                    iconBitmapSource = MIMETypes.getFileIconImage(fullFileName, MIMETypes.ICON_SIZE.PIXELS_48, false);
                    if (null == iconBitmapSource)
                    {
                        ShurikenClientApp.Log(Log.LogLevel.Debug, LOG_TAG, "Cannot create the icon of " + fileName);
                    }
                }
                catch
                {
                    ShurikenClientApp.Log(Log.LogLevel.Debug, LOG_TAG, "Cannot create the icon of " + fileName);
                }
                return iconBitmapSource;
            }

            /// <summary>
            /// ファイルを削除
            /// </summary>
            public void DeleteReceivedFile()
            {
                HostSettings.Settings hostSettings = SettingsUtils.GetHostRegValues();
                // ReceivedFileName is set only by the completion handler, so this targets the file
                // that finished landing in the save folder.
                string backUpFileName = Path.Combine(hostSettings.SaveFolderName, this.ReceivedFileName);
                if (File.Exists(backUpFileName))
                {

                    // Any failure to delete is swallowed, and the row is still marked canceled by
                    // the caller.
                    try
                    {
                        File.Delete(backUpFileName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 送信元
        /// </summary>
        private class Sender
        {
            /// <summary>
            /// ユーザ名
            /// </summary>
            public string Name { get; private set; }

            /// <summary>
            /// GUID
            /// </summary>
            public string Handle { get; private set; }

            /// <summary>
            /// アバターID
            /// </summary>
            public int AvatarId { get; private set; }

            /// <summary>
            /// 送信元を作成する。<br/>
            /// </summary>
            /// <param name="name">ユーザ名</param>
            /// <param name="handle">GUID</param>
            /// <param name="avatarId">アバターID</param>
            public Sender(string name, string handle, int avatarId)
            {
                // Values are fixed once a sender is built, so an updated name or avatar requires a
                // new instance in FileSenders.
                this.Name = name;
                this.Handle = handle;
                this.AvatarId = avatarId;
            }
        }

        /// <summary>
        /// 戻るボタンを押下すると画面遷移する
        /// </summary>
        private void buttonBack_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// ファイル保存先フォルダ表示<br/>
        /// </summary>
        private void buttonOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            HostSettings.Settings hostSettings = SettingsUtils.GetHostRegValues();

            //フォルダの存在チェック
            if (Directory.Exists(hostSettings.SaveFolderName))
            {
                // Passing the folder path to Process.Start opens it in the Windows shell.
                Process.Start(hostSettings.SaveFolderName);
                return;
            }
            //フォルダ指定誤り
            string message = Properties.Resources.DownloadsFolderOpenError;
            // Reached only when the configured save folder does not exist, and the user is shown
            // the localized error text.
            string caption = "";
            MessageBoxButton button = MessageBoxButton.OK;
            MessageBox.Show(message, caption, button);
        }

        /// <summary>
        /// ウインドウがLoadedした時のComponents initialize処理を行う
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 通知受電開始
            StartReceivingMode();

            // ウィンドウサイズ指定
            this.MinWidth = this.Width;
            // Setting MinWidth and MaxWidth to the current width pins the window's width.
            this.MaxWidth = this.Width;
        }

        /// <summary>
        /// ウインドウが閉じる時の処理を行う
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 通知受電終了
            StopReceivingMode();
        }

        /// <summary>
        /// 一覧のファイル開くボタン押下した処理を行う
        /// </summary>
        private void buttonListItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 受信ファイル名
                string receivedFileName = ((Button)sender).CommandParameter.ToString();

                string receivedFullPath =
                    FileReceivedDirectoryPath + Path.DirectorySeparatorChar + receivedFileName;

                ShurikenClientApp.Log(Log.LogLevel.Debug, LOG_TAG, "Starting a received file: " + receivedFullPath);

                Process.Start(receivedFullPath);
            }
            catch
            {
                ShurikenClientApp.Log(Log.LogLevel.Error, LOG_TAG, "Failure starting a received file.");
            }
        }

        /// <summary>
        /// 一覧のキャンセルボタン押下したときの処理
        /// </summary>
        private void buttonCancelReceiveItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button buttonSender = sender as Button;
                if (null == buttonSender) { return; }

                // 転送中のファイル識別ID
                string beingTransferredFileIdentification = buttonSender.CommandParameter.ToString();

                ReceiveFile cancelingFile = null;

                lock (this.LockReceivingFilesList)
                {
                    // Finds the row by transfer identifier and stops at the first match.
                    for (int i = this.ReceivingFilesList.Count - 1; i >= 0; --i)
                    {
                        ReceiveFile file = this.ReceivingFilesList[i];
                        if (!file.Identifier.Equals(beingTransferredFileIdentification))
                        {
                            continue;
                        }
                        this.ReceivingFilesList.RemoveAt(i);

                        // A finished file has its local copy deleted. An unfinished one is
                        // remembered so that CPCP can be told to stop the transfer.
                        if (file.IsCompleted)
                        {
                            file.DeleteReceivedFile();
                        }
                        else
                        {
                            cancelingFile = file;
                        }
                        file.IsReceiving = false;
                        file.IsCompleted = false;
                        file.IsUserCanceled = true;
                        file.ProgressImage = this.CanceledImage;
                        this.ReceivingFilesList.Insert(i, file);
                        break;
                    }
                }
                // The CPCP cancel call is made after the list lock is released. It identifies the
                // transfer by sender handle and original file name, not by the identifier.
                if (null != cancelingFile)
                {
                    this.Cpcp.CancelQuickReceive(cancelingFile.SenderHandler, cancelingFile.OriginalFileName);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
