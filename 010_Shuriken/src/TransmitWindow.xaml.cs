/*
 * Lets the user pick local files and logged-on users and hands both to a SendingDialog. Files
 * arrive through the Show overloads, drag-and-drop or one of two file dialogs, and each accepted
 * file becomes a row in listBoxFileNames whose hidden Label holds the path that is actually sent.
 * CheckNetWorkFile turns away files on UNC paths or network drives before they are added.
 * ShurikenApp.Current.SendFileResult is reset to None on each Show, set by the sending dialog's
 * callback, or set to Error on unload after a user close. A named semaphore opened in Show(string,
 * bool, string) is released at most once, on send completion, on unload or before a later Show
 * opens another.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LibPensoft;

namespace Shuriken
{
    public partial class TransmitWindow : Window
    {
        /// <summary>
        /// Cleared by Window_Activated on the first activation.
        /// </summary>
        private bool isFirstActivated = true;
        /// <summary>
        /// Opened by name in Show and held until ReleasePensoftSemaphore releases and disposes it.
        /// </summary>
        private Semaphore _pensoftSemaphore = null;
        /// <summary>
        /// Starts true, so a close that does not pass through Close(false), such as the title-bar
        /// button, counts as a user close and Window_Unloaded records Error.
        /// </summary>
        private bool IsClosedByUser = true;

        public TransmitWindow()
        {
            this.InitializeComponent();
            this.listViewClientInfo.ItemsSource = ShurikenApp.Current.Service.GetLogonUsersForUI();
            // The handler keeps the Select all caption in step with the user list; Window_Unloaded
            // removes it through the same getter.
            ShurikenApp.Current.Service.GetLogonUsersForUI().CollectionChanged += this.UsersCollectionChanged;
        }

        /// <summary>
        /// Releases, disposes and nulls the semaphore, so later calls do nothing until Show opens a
        /// new one.
        /// </summary>
        private void ReleasePensoftSemaphore()
        {
            if (_pensoftSemaphore != null)
            {
                _pensoftSemaphore.Release();
                _pensoftSemaphore.Dispose();
                _pensoftSemaphore = null;
            }
        }

        /// <summary>
        /// A local existing file is added as the only row; a network file gets an error and no row;
        /// a missing path leaves the drag-and-drop prompt. The window then shows topmost with no
        /// owner.
        /// </summary>
        public void Show(string filepath, bool launchByPensoft, string semName)
        {
            ShurikenApp.Current.SendFileResult = ShurikenApp.SendFileResultType.None;
            this.listBoxFileNames.Items.Clear();
            string socketUrl = null;
            if (File.Exists(filepath))
            {
                if (!this.CheckNetWorkFile(filepath))
                {
                    this.ListBoxAdd(filepath, filepath);
                    if (launchByPensoft)
                    {
                        this.labelFileName.Text = Shuriken.Properties.Resources.TransmitWindowStartFromPenSoft;
                        this.labelFileName.Visibility = Visibility.Visible;
                        this.listBoxFileNames.Visibility = Visibility.Hidden;
                        // When started from Pensoft, the status image is taken from the Pensoft
                        // executable, with the V3 path used when the first lookup gives null or an
                        // empty string.
                        socketUrl = PensoftAPI.GetPensoftExecutablePath();
                        if (socketUrl == null || socketUrl.Length == 0)
                        {
                            socketUrl = PensoftAPI.GetPensoftV3ExecutablePath();
                        }
                        // The file comes from Pensoft, so picking other files through the dialog
                        // is turned off.
                        this.buttonOpenFile.IsEnabled = false;
                    }
                    else
                    {
                        this.imageSelectFile.Visibility = Visibility.Hidden;
                        this.labelFileName.Visibility = Visibility.Hidden;
                        socketUrl = filepath;
                    }
                }
                else
                {
                    this.ShowErrorMessageBox(Shuriken.Properties.Resources.SendNetWorkFileError);
                }
            }
            else
            {
                this.labelFileName.Text = Shuriken.Properties.Resources.TransmitWindowDragAndDrop;
                this.listBoxFileNames.Visibility = Visibility.Hidden;
                socketUrl = null;
            }
            if (socketUrl != null)
            {
                this.UpdateStatusBarImage(socketUrl);
            }
            this.UpdateSelectAllButtonMessage();
            // Any semaphore from an earlier Show is released first, so the window never holds two.
            this.ReleasePensoftSemaphore();
            if (semName != null && semName.Length > 0)
            {
                try
                {
                    // A failed open is swallowed and the window carries on without a semaphore.
                    _pensoftSemaphore = Semaphore.OpenExisting(semName);
                }
                catch
                {
                }
            }
            base.Topmost = true;
            base.Owner = null;
            base.Show();
        }

        /// <summary>
        /// Used when opened from another window: empty list, drag-and-drop prompt, owned and not
        /// topmost, with no semaphore handling.
        /// </summary>
        public void Show(Window owner)
        {
            ShurikenApp.Current.SendFileResult = ShurikenApp.SendFileResultType.None;
            this.listBoxFileNames.Items.Clear();
            this.labelFileName.Text = Shuriken.Properties.Resources.TransmitWindowDragAndDrop;
            this.listBoxFileNames.Visibility = Visibility.Hidden;
            this.UpdateSelectAllButtonMessage();
            base.Topmost = false;
            base.Owner = owner;
            base.Show();
        }

        /// <summary>
        /// Inside this class a parameterless Close call resolves here and is treated as a user
        /// close.
        /// </summary>
        private new void Close()
        {
            this.Close(true);
        }
        public void Close(bool isUserAction)
        {
            // Recorded before closing because Window_Unloaded reads it to decide whether to store
            // Error.
            this.IsClosedByUser = isUserAction;
            base.Close();
        }

        private void buttonExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close(true);
        }

        /// <summary>
        /// Paths are read from each row's hidden Label, not its visible text, and only paths that
        /// still exist are kept; if none exist the method returns without a message.
        /// </summary>
        private void buttonSend_Click(object sender, RoutedEventArgs e)
        {
            if (this.listBoxFileNames.Items.Count == 0)
            {
                this.ShowErrorMessageBox(Shuriken.Properties.Resources.TransmitWindowNotSelectFile);
                return;
            }
            List<string> list = new List<string>();
            foreach (StackPanel item in this.listBoxFileNames.Items)
            {
                TextBlock textBlock = (TextBlock)item.Children[1];
                Label label = (Label)item.Children[2];
                string text = label.DataContext.ToString();
                if (File.Exists(text))
                {
                    list.Add(text);
                }
            }
            if (list.Count == 0)
            {
                return;
            }
            List<User> users = new List<User>();
            foreach (User user in listViewClientInfo.Items)
            {
                // A user must be both logged on and selected; selected users who are not logged on
                // are skipped.
                if (user.LogonUser && user.IsSelected)
                {
                    users.Add(user);
                }
            }
            if (users.Count == 0)
            {
                this.ShowErrorMessageBox(Shuriken.Properties.Resources.TransmitWindowNotSelectUser);
                return;
            }
            // The window is hidden, not closed, while sending, since the SendingDialog is owned by
            // it.
            this.Visibility = Visibility.Hidden;
            SendingDialog sendingDialog = new SendingDialog();
            sendingDialog.Owner = this;
            sendingDialog.SendFileResultEvent += delegate (ShurikenApp.SendFileResultType result)
            {
                // Closing with false keeps Window_Unloaded from overwriting this result with
                // Error.
                ShurikenApp.Current.SendFileResult = result;
                this.ReleasePensoftSemaphore();
                this.Close(false);
            };
            // Auto-delete needs both the checkbox and the setting that enables the feature, so a
            // stale checked value on a collapsed checkbox has no effect.
            sendingDialog.SendFile(users, list, this.IsChecked(this.checkBoxFileDeleteAutomatically.IsChecked) && SettingsUtils.GetRegValues(false).IsEnabledFileDeleteAutomatically);
        }

        /// <summary>
        /// Maps the checkbox's nullable state to a bool, with null treated as unchecked.
        /// </summary>
        private bool IsChecked(bool? b)
        {
            if (b == null)
            {
                return false;
            }
            if (b == false)
            {
                return false;
            }
            return true;
        }

        private void buttonOpenFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog_();
        }

        /// <summary>
        /// PNG and JPEG files are shown as their own picture; any other file, or an image that
        /// fails to load, shows its associated shell icon. On double failure the previous image
        /// stays.
        /// </summary>
        private void UpdateStatusBarImage(string fileName)
        {
            bool flag = false;
            // Lowercasing first lets "Photo.JPG" match ".jpg".
            string text = System.IO.Path.GetExtension(fileName.ToLower());
            if (text == ".png" || text == ".jpg" || text == ".jpe" || text == ".jpeg")
            {
                try
                {
                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = fileStream;
                        // OnLoad decodes the whole image during EndInit, which is needed because
                        // the stream is closed when the using block ends.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();
                        this.imageSelectFile.Source = bitmapImage;
                        flag = true;
                    }
                }
                catch (Exception)
                {
                }
            }
            if (!flag)
            {
                try
                {
                    // The bitmap source copies the icon, so the icon and its handle go at once.
                    using (Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(fileName))
                    {
                        System.Windows.Media.ImageSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        this.imageSelectFile.Source = source;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void label1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.DragMove();
        }

        /// <summary>
        /// This handler and the three after it mark right-button and keyboard input on the user
        /// list as handled, so those inputs never reach the list view.
        /// </summary>
        private void listViewClientInfo_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void listViewClientInfo_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void listViewClientInfo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void listViewClientInfo_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The new state comes from the button caption: "select all" selects every user, otherwise
        /// every user is cleared. Users not logged on are changed too.
        /// </summary>
        private void buttonSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Relies on the ItemsSource set in the constructor being an
            // ObservableCollection<User>; any other type makes the cast throw.
            ObservableCollection<User> observableCollection = (ObservableCollection<User>)this.listViewClientInfo.ItemsSource;
            int num = observableCollection.Count;
            if (num == 0)
            {
                return;
            }
            bool isSelected;
            if (this.buttonSelectAll.Content.Equals(Shuriken.Properties.Resources.TransmitWindowSelectAll))
            {
                isSelected = true;
                this.buttonSelectAll.Content = Shuriken.Properties.Resources.TransmitWindowUnselectAll;
            }
            else
            {
                isSelected = false;
                this.buttonSelectAll.Content = Shuriken.Properties.Resources.TransmitWindowSelectAll;
            }
            for (int i = 0; i < num; i++)
            {
                User item = observableCollection.ElementAt(i);
                // Removing and reinserting at the same index raises collection change events so
                // the bound row redraws; each event also reruns UpdateSelectAllButtonMessage,
                // which fixes the final caption.
                observableCollection.RemoveAt(i);
                item.IsSelected = isSelected;
                observableCollection.Insert(i, item);
            }
        }

        private void UsersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateSelectAllButtonMessage();
        }

        /// <summary>
        /// Runs on any close path, so it stores Error for user closes, releases the semaphore and
        /// drops the collection subscription.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.IsClosedByUser)
            {
                ShurikenApp.Current.SendFileResult = ShurikenApp.SendFileResultType.Error;
            }
            this.ReleasePensoftSemaphore();
            ShurikenApp.Current.Service.GetLogonUsersForUI().CollectionChanged -= this.UsersCollectionChanged;
        }

        private void grid_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Only file drops show the copy cursor; any other dragged data is refused.
            if (e.Data.GetData(DataFormats.FileDrop) != null)
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void grid_Drop(object sender, DragEventArgs e)
        {
            // Paths that are not existing files, such as folders, are skipped silently; network
            // files are skipped and reported with one message after the loop.
            string[] array = e.Data.GetData(DataFormats.FileDrop) as string[];
            bool flag = false;
            if (array != null)
            {
                foreach (string text in array)
                {
                    if (File.Exists(text))
                    {
                        if (this.CheckNetWorkFile(text))
                        {
                            flag = true;
                        }
                        else
                        {
                            this.ListBoxAdd(text, text);
                        }
                    }
                }
                // The first added row swaps the prompt label for the file list.
                if (this.listBoxFileNames.Items.Count > 0 && this.listBoxFileNames.Visibility != Visibility.Visible)
                {
                    this.listBoxFileNames.Visibility = Visibility.Visible;
                    this.labelFileName.Visibility = Visibility.Hidden;
                }
                if (flag)
                {
                    this.ShowErrorMessageBox(Shuriken.Properties.Resources.SendNetWorkFileError);
                }
            }
        }

        /// <summary>
        /// A path starting with a backslash, such as a UNC share, counts as network; otherwise the
        /// drive type of its root decides, so "Z:\a.txt" on a mapped drive gives true. Any
        /// exception counts as local.
        /// </summary>
        private bool CheckNetWorkFile(string path)
        {
            bool result = false;
            try
            {
                if (path.StartsWith("\\"))
                {
                    return true;
                }
                string pathRoot = Path.GetPathRoot(path);
                DriveInfo driveInfo = new DriveInfo(pathRoot);
                if (driveInfo.DriveType == DriveType.Network)
                {
                    result = true;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The caption reads "unselect all" only when every logged-on user is selected; users not
        /// logged on are ignored. With users but none logged on, the flag stays true and the
        /// caption is "unselect all". An empty list always gives "select all".
        /// </summary>
        public void UpdateSelectAllButtonMessage()
        {
            if (this.listViewClientInfo.Items.Count == 0)
            {
                this.buttonSelectAll.Content = Shuriken.Properties.Resources.TransmitWindowSelectAll;
                return;
            }
            bool flag = true;
            foreach (User user in this.listViewClientInfo.Items)
            {
                if (user.LogonUser && !user.IsSelected)
                {
                    flag = false;
                    break;
                }
            }
            if (flag)
            {
                this.buttonSelectAll.Content = Shuriken.Properties.Resources.TransmitWindowUnselectAll;
                return;
            }
            this.buttonSelectAll.Content = Shuriken.Properties.Resources.TransmitWindowSelectAll;
        }

        /// <summary>
        /// Keeps the Select all caption current after a checkbox is ticked; the next handler does
        /// the same for unticking.
        /// </summary>
        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateSelectAllButtonMessage();
        }

        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.UpdateSelectAllButtonMessage();
        }

        /// <summary>
        /// Only the first activation changes state; later activations do nothing.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            if (this.isFirstActivated)
            {
                this.isFirstActivated = false;
            }
        }

        /// <summary>
        /// The OS dialog is used when the setting asks for it; otherwise the custom dialog is used
        /// only when the title bar is hidden, and the OS dialog in all other cases.
        /// </summary>
        private void OpenFileDialog_()
        {
            Settings regValues = SettingsUtils.GetRegValues(false);
            if (regValues.IsUseOSStandardFileDialog)
            {
                this.OpenFileDialog_OS();
                return;
            }
            if (SettingsUtils.IsHideTitleBar())
            {
                this.OpenFileDialog_SH();
                return;
            }
            this.OpenFileDialog_OS();
        }

        private void OpenFileDialog_OS()
        {
            bool flag = false;
            Settings regValues = SettingsUtils.GetRegValues(false);
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // Starts in the last used folder if it still exists, otherwise in the user's Documents
            // folder.
            if (System.IO.Directory.Exists(regValues.TransmitLastOpenDir))
            {
                openFileDialog.InitialDirectory = regValues.TransmitLastOpenDir;
            }
            else
            {
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            openFileDialog.Title = Shuriken.Properties.Resources.TransmitWindowOpenFileDialogTitle;
            openFileDialog.Filter = Shuriken.Properties.Resources.TransmitWindowOpenFileDialogFilter;
            openFileDialog.Multiselect = true;
            openFileDialog.RestoreDirectory = true;
            // With DereferenceLinks off, a chosen shortcut is added as the shortcut file, not its
            // target.
            openFileDialog.DereferenceLinks = false;
            if (openFileDialog.ShowDialog() == true)
            {
                string[] fileNames = openFileDialog.FileNames;
                for (int i = 0; i < fileNames.Length; i++)
                {
                    string text = fileNames[i];
                    if (this.CheckNetWorkFile(text))
                    {
                        flag = true;
                    }
                    else
                    {
                        this.ListBoxAdd(text, text);
                    }
                }
                if (this.listBoxFileNames.Items.Count > 0 && this.listBoxFileNames.Visibility != Visibility.Visible)
                {
                    this.listBoxFileNames.Visibility = Visibility.Visible;
                    this.labelFileName.Visibility = Visibility.Hidden;
                }
                // The remembered folder comes from the first chosen file, even when that file was
                // refused as a network file.
                regValues.TransmitLastOpenDir = Path.GetDirectoryName(openFileDialog.FileNames[0]);
                if (flag)
                {
                    this.ShowErrorMessageBox(Shuriken.Properties.Resources.SendNetWorkFileError);
                }
            }
        }

        private void OpenFileDialog_SH()
        {
            LibDocManager.FormSelectDocumentEx.SelectFileInfo selectFileInfo = ShurikenApp.OpenFileDialog_SH(this);
            // Needs both a display path and an archive path that are not empty; the archive path
            // is checked for network use and is the one later sent.
            if (selectFileInfo != null && selectFileInfo.getFullPath() != "" && selectFileInfo.getArchivePath() != "")
            {
                if (this.CheckNetWorkFile(selectFileInfo.getArchivePath()))
                {
                    this.ShowErrorMessageBox(Shuriken.Properties.Resources.SendNetWorkFileError);
                }
                else
                {
                    this.ListBoxAdd(selectFileInfo.getFullPath(), selectFileInfo.getArchivePath());
                }
            }
            // Runs even when the dialog was cancelled; it only changes anything once a row exists.
            if (this.listBoxFileNames.Items.Count > 0 && this.listBoxFileNames.Visibility != Visibility.Visible)
            {
                this.listBoxFileNames.Visibility = Visibility.Visible;
                this.labelFileName.Visibility = Visibility.Hidden;
            }
        }

        private void ShowErrorMessageBox(string msg)
        {
            string messageBoxText = msg;
            string caption = Shuriken.Properties.Resources.AppricationName;
            MessageBoxButton messageBoxButton = MessageBoxButton.OK;
            MessageBoxImage icon = MessageBoxImage.Exclamation;
            System.Windows.MessageBox.Show(messageBoxText, caption, messageBoxButton, icon);
            // Called after the modal box closes, as Window_Closed also does.
            ShurikenApp.RefreshWindow(IntPtr.Zero);
        }

        /// <summary>
        /// The checkbox starts from the saved setting and is collapsed when the auto-delete feature
        /// is disabled.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Settings regValues = SettingsUtils.GetRegValues(false);
            this.checkBoxFileDeleteAutomatically.IsChecked = new bool?(regValues.IsFileDeleteAutomatically);
            this.SetVisibilityOfFileDeleteAutomatically(regValues.IsEnabledFileDeleteAutomatically);
        }

        private void SetVisibilityOfFileDeleteAutomatically(bool isEnabledFileDeleteAutomatically)
        {
            if (isEnabledFileDeleteAutomatically)
            {
                this.checkBoxFileDeleteAutomatically.Visibility = Visibility.Visible;
                return;
            }
            this.checkBoxFileDeleteAutomatically.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Row children must stay in the order image, text, hidden label, because buttonSend_Click
        /// reads index 2 for the path to send. The text shows filename while the label keeps
        /// archivefilename.
        /// </summary>
        private void ListBoxAdd(string filename, string archivefilename)
        {
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            image.Source = GetThumbnailImage(archivefilename);
            image.Height = 40.0;
            image.Width = 40.0;
            image.Margin = new Thickness(2.0);
            TextBlock textBlock = new TextBlock();
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.Text = filename;
            Label label = new Label();
            label.Visibility = Visibility.Collapsed;
            label.DataContext = archivefilename;
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
            stackPanel.Children.Add(image);
            stackPanel.Children.Add(textBlock);
            stackPanel.Children.Add(label);
            this.listBoxFileNames.Items.Add(stackPanel);
            // Height grows with rows up to three, after which the list scrolls: 2 rows give a 118
            // list and a 548 window; 5 rows cap at 3, giving 166 and 596.
            int num = this.listBoxFileNames.Items.Count;
            if (num == 0)
            {
                num = 1;
            }
            else if (num > 3)
            {
                num = 3;
            }
            this.listBoxFileNames.Height = (double)(22 + 48 * num);
            base.Height = (double)(452 + 48 * num);
        }

        /// <summary>
        /// Decodes PNG and JPEG files as their own thumbnail; anything else, or a failed decode,
        /// falls back to a 48-pixel file-type icon, and null when that also fails, leaving the
        /// row's image empty.
        /// </summary>
        private BitmapSource GetThumbnailImage(string fileName)
        {
            string text = System.IO.Path.GetExtension(fileName.ToLower());
            if (text == ".png" || text == ".jpg" || text == ".jpe" || text == ".jpeg")
            {
                try
                {
                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = fileStream;
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();
                        return bitmapImage;
                    }
                }
                catch (Exception)
                {
                }
            }
            try
            {
                BitmapSource fileIconImage = MIMETypes.getFileIconImage(fileName, MIMETypes.ICON_SIZE.PIXELS_48, false);
                return fileIconImage;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Calls RefreshWindow after the window closes, as ShowErrorMessageBox does after its
        /// message box.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            ShurikenApp.RefreshWindow(IntPtr.Zero);
        }
    }
}
