/*
 * Shows a warning dialog, with the system warning icon, that can also turn off automatic start.
 * The checkbox is hidden when the stored settings already have auto-run off. OK and Cancel both
 * record whether the visible checkbox is ticked. When the checkbox is visible, both buttons also
 * save the opposite of that tick as the auto-run setting. Only OK sets DialogResult to true.
 * Callers read IsCheckedNotAutoRun after the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Shuriken
{
    /// <summary>
    /// ライセンス時間期限切れメッセージボックス
    /// LicenseExpiredMessageBox.xaml の相互作用ロジック
    /// </summary>
    public partial class LicenseExpiredMessageBox : Window
    {
        /// <summary>
        /// 次回起動から自動起動しないチェックボックスがチェックされているかどうか
        /// </summary>
        private bool mIsCheckedNotAutoRun;
        /// <summary>
        /// 次回起動から自動起動しないチェックボックスがチェックされているかどうか設定
        /// </summary>
        public bool IsCheckedNotAutoRun { get { return mIsCheckedNotAutoRun; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LicenseExpiredMessageBox()
        {
            // This must run first, because image1 and checkBoxNotAutoRun are created here and used
            // below.
            InitializeComponent();

            // Warningのアイコンを取得し、表示
            Icon icon = SystemIcons.Warning;
            // Int32Rect.Empty takes the whole icon rather than a cropped part of it.
            image1.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            // レジストリの値を取得
            var settings = SettingsUtils.GetRegValues(false);

            // 自動起動する場合のみ
            if (!settings.IsAutoRun)
            {
                // 次回起動から自動起動しないチェックボックスを表示しない
                checkBoxNotAutoRun.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// OKボタンクリック
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // チェックボックスを表示しているかつチェックを入れた場合
            if (checkBoxNotAutoRun.IsVisible && IsChecked(checkBoxNotAutoRun.IsChecked))
            {
                // A tick counts only while the box is visible, so a collapsed box always gives
                // false here.
                mIsCheckedNotAutoRun = true;
            }
            else
            {
                mIsCheckedNotAutoRun = false;
            }

            // The registry is written before DialogResult is set, because setting DialogResult
            // closes the window and the box would then no longer be visible to SetRegValue.
            SetRegValue();

            // Only OK sets DialogResult to true; Cancel does not set it here.
            DialogResult = true;
        }

        /// <summary>
        /// キャンセルボタンクリック
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // チェックボックスを表示しているかつチェックを入れた場合
            if (checkBoxNotAutoRun.IsVisible && IsChecked(checkBoxNotAutoRun.IsChecked))
            {
                mIsCheckedNotAutoRun = true;
            }
            else
            {
                mIsCheckedNotAutoRun = false;
            }

            // Cancel saves the setting the same way OK does, so the checkbox choice is kept
            // whichever button is pressed.
            SetRegValue();
        }

        /// <summary>
        /// レジストリの値を書き込む
        /// </summary>
        private void SetRegValue()
        {
            // 次回起動から自動起動しないチェックボックスを表示している場合
            if (checkBoxNotAutoRun.IsVisible)
            {
                // レジストリの値を取得
                var settings = SettingsUtils.GetRegValues(true);

                // チェックの有無を取得
                bool isChecked = IsChecked(checkBoxNotAutoRun.IsChecked);

                // チェックの有無逆転して保存する
                settings.IsAutoRun = isChecked ? false : true;

                // レジストリの値を保存
                SettingsUtils.SetRegValues(settings);
            }
        }

        /// <summary>
        /// チェックボックスの isChecked の戻り値から、チェックの有無を返却する
        /// </summary>
        /// <param name="isChecked">チェックボックスの isChecked の戻り値</param>
        /// <returns>チェックの有無</returns>
        private bool IsChecked(bool? isChecked)
        {
            // bool? がnull、falseの場合
            if (isChecked == null || isChecked == false)
            {
                // A three-state null and false both count as unchecked, so only an explicit true
                // returns true.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 本ウィンドウが閉じる前にコントロールが削除され、コントロールのリソース開放が行われた際の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // ウィンドウを閉じたときにメモリを開放するよう、フォーカスをウィンドウそのものからハンドルに変更
            ShurikenApp.RefreshWindow(IntPtr.Zero);
        }
    }
}
