using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ShurikenClient {

	/// <summary>
	/// ImageViewControl.xaml の相互作用ロジック
	/// </summary>
	public partial class ImageViewControl : System.Windows.Controls.UserControl {
		/// <summary>
		/// Size of the image at scale 1.0, fitted inside baseGrid. Width and height are multiplied
		/// by ImageScale for zooming.
		/// </summary>
		double InitialWidth;
		double InitialHeight;
		double ImageWidth;
		double ImageHeight;
		double ImageScale;
		bool IsButtonDown = false; // ドラッグ中なのかを検出するフラグ
		bool IsDrag = false; // 画像をドラッグ中なのかを検出するフラグ
		Point OldPointMouseDown; // ボタンが押された時のマウスの位置を記録する
		private String selectFilePath = null;
		bool IsBtnVisible = true;

		public String SelectFilePath {
			get {
				return this.selectFilePath;
			}
			set {
				// A path is kept only when OpenFile succeeds. A missing file or an image that
				// fails to decode leaves null.
				if (OpenFile(value)) {
					this.selectFilePath = value;
				} else {
					this.selectFilePath = null;
				}
			}
		}

		public bool IsImageFile {
			get {
				if (this.fitImage.Source == null)
					return false;
				else
					return true;
			}
		}

		public double Scale {
			get {
				if (IsImageFile) {
					return this.ImageScale;
				} else {
					return 0;
				}
			}
		}

		public bool IsButtonVisible {
			get { return this.IsBtnVisible; }
			set {
				this.IsBtnVisible = value;
				if (this.IsBtnVisible && IsImageFile) {
					this.buttonZoomout.Visibility = Visibility.Visible;
					this.buttonZoomin.Visibility = Visibility.Visible;
					this.buttonFit.Visibility = Visibility.Visible;
				} else {
					this.buttonZoomout.Visibility = Visibility.Hidden;
					this.buttonZoomin.Visibility = Visibility.Hidden;
					this.buttonFit.Visibility = Visibility.Hidden;
				}
			}
		}

		public bool IsOpenImage {
			get {
				if (null == this.selectFilePath) return false;

				// True when an image decoded, or when the file is not an image type and is shown
				// as an icon instead.
				return ( this.IsImageFile || (!MIMETypes.IsImageType(this.selectFilePath)) );
			}
		}


		public ImageViewControl() {
			InitializeComponent();
			buttonZoomout.Visibility = Visibility.Hidden;
			buttonZoomin.Visibility = Visibility.Hidden;
			buttonFit.Visibility = Visibility.Hidden;
			fitImage.Visibility = Visibility.Hidden;
			nonFitImage.Visibility = Visibility.Hidden;

		}

		private void baseGrid_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
			AdjustInitialImagePosition();
		}

		/// <summary>
		/// fitImageのボタンを押した時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void fitImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			UIElement element = sender as UIElement;
			if (element != null) {
				IsButtonDown = true;
				// Position is taken relative to the control, not the image, so it stays stable
				// while the image itself moves.
				OldPointMouseDown = e.GetPosition(this);
				element.CaptureMouse(); // ボタンの動きを監視する
			}
		}

		/// <summary>
		/// fitImageのボタンを放した時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void fitImage_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			if (IsButtonDown) {
				UIElement element = sender as UIElement;
				element.ReleaseMouseCapture(); // ボタンの動きを監視を止める
				IsButtonDown = false;
				IsDrag = false;
			}
		}

		/// <summary>
		/// マウスの移動検出
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void fitImage_MouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
			if (IsButtonDown) {
				IsDrag = true;
			}
			if (IsDrag) {
				Point ptMouse = Mouse.GetPosition(this);
				double dx = ptMouse.X - OldPointMouseDown.X;
				double dy = ptMouse.Y - OldPointMouseDown.Y;
				double left = (double)fitImage.GetValue(Canvas.LeftProperty);
				double top = (double)fitImage.GetValue(Canvas.TopProperty);

				left += dx;
				top += dy;
				AdjustPosition(ref left, ref top);

				fitImage.SetValue(Canvas.LeftProperty, left);
				fitImage.SetValue(Canvas.TopProperty, top);

				// Each move applies only the delta since the last event, so the origin is advanced
				// here.
				OldPointMouseDown = ptMouse;
			}
		}

		/// <summary>
		/// 縮小ボタンクリック時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonZoomout_Click(object sender, RoutedEventArgs e) {
			int zoomPercent = (int)(ImageScale * 100);

			zoomPercent -= 50;
			// Snaps down to a 50% step. For example, 175% becomes 125% and then 100%, so scale
			// 1.0. Zooming out never goes below 1.0.
			zoomPercent = (zoomPercent / 50) * 50;

			double scale = zoomPercent / 100.0;
			if (scale >= 1.0) {
				ImageScale = scale;
				AdjustPositionZoomInOut();
			}
		}

		/// <summary>
		/// 拡大ボタンクリック時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonZoomin_Click(object sender, RoutedEventArgs e) {
			int zoomPercent = (int)(ImageScale * 100);

			zoomPercent += 50;
			// For example, 175% becomes 225% and then 200%. The loop stops at 400%.
			zoomPercent = (zoomPercent / 50) * 50;

			double scale = zoomPercent / 100.0;
			if (scale <= 4.0) {
				ImageScale = scale;
				AdjustPositionZoomInOut();
			}
		}

		/// <summary>
		/// FITボタンクリック時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonFit_Click(object sender, RoutedEventArgs e) {
			FitImage();
		}
		
		/// <summary>
		/// 画像ファイルを開く
		/// </summary>
		private bool OpenFile(String fileName) {
			if (null == fileName || 0 == fileName.Length || !File.Exists(fileName)) {
				fitImage.Source = null;
				nonFitImage.Source = null;
				buttonZoomout.Visibility = Visibility.Hidden;
				buttonZoomin.Visibility = Visibility.Hidden;
				buttonFit.Visibility = Visibility.Hidden;
				fitImage.Visibility = Visibility.Hidden;
				nonFitImage.Visibility = Visibility.Hidden;
				return false;
			}
			if (MIMETypes.IsImageType(fileName)) {
				BitmapImage bi = new BitmapImage();
				try {
					bi.BeginInit();
					bi.UriSource = new Uri(fileName);
					bi.EndInit();

					ImageWidth = bi.PixelWidth;
					ImageHeight = bi.PixelHeight;
					fitImage.Source = bi;
					nonFitImage.Source = null;

					// Computes the fitted size from the new pixel dimensions and recentres the
					// image. It must run after ImageWidth and ImageHeight are set.
					AdjustInitialImagePosition();
					InitialWidth = fitImage.Width;
					InitialHeight = fitImage.Height;
					ImageScale = 1.0;

					if (IsBtnVisible) {
						buttonZoomout.Visibility = Visibility.Visible;
						buttonZoomin.Visibility = Visibility.Visible;
						buttonFit.Visibility = Visibility.Visible;
					} else {
						buttonZoomout.Visibility = Visibility.Hidden;
						buttonZoomin.Visibility = Visibility.Hidden;
						buttonFit.Visibility = Visibility.Hidden;
					}
					fitImage.Visibility = Visibility.Visible;
					nonFitImage.Visibility = Visibility.Hidden;
				} catch (Exception) {
					fitImage.Source = null;
					// A file that has an image type but cannot be decoded falls back to its file
					// icon and reports failure.
					nonFitImage.Source = MIMETypes.getFileIconImage(fileName, MIMETypes.ICON_SIZE.PIXELS_256, false);
					buttonZoomout.Visibility = Visibility.Hidden;
					buttonZoomin.Visibility = Visibility.Hidden;
					buttonFit.Visibility = Visibility.Hidden;
					fitImage.Visibility = Visibility.Hidden;
					nonFitImage.Visibility = Visibility.Visible;
					return false;
				}
			} else {
				fitImage.Source = null;

				nonFitImage.Source = MIMETypes.getFileIconImage(fileName, MIMETypes.ICON_SIZE.PIXELS_256, false);
				buttonZoomout.Visibility = Visibility.Hidden;
				buttonZoomin.Visibility = Visibility.Hidden;
				buttonFit.Visibility = Visibility.Hidden;
				fitImage.Visibility = Visibility.Hidden;
				nonFitImage.Visibility = Visibility.Visible;
			}
			return true;
		}

		/// <summary>
		/// 画像を初期位置に配置する
		/// </summary>
		private void AdjustInitialImagePosition() {
			// Uses the smaller ratio so the whole image fits while keeping its aspect. For
			// example, a 200x100 grid and an 800x200 image give ratios 0.25 and 0.5, so the image
			// is 200x50.
			double fitWidth = baseGrid.ActualWidth / ImageWidth;
			double fitHeight = baseGrid.ActualHeight / ImageHeight;
			double fitSize = Math.Min(fitWidth, fitHeight);
			InitialWidth = ImageWidth * fitSize;
			InitialHeight = ImageHeight * fitSize;
			FitImage();
		}

		/// <summary>
		/// 画像を枠内にフィット表示する
		/// </summary>
		private void FitImage() {
			// 画像サイズを設定
			ImageScale = 1;
			fitImage.Width = InitialWidth * ImageScale;
			fitImage.Height = InitialHeight * ImageScale;

			// 画像を中央に配置
			double left = ((baseGrid.ActualWidth - fitImage.Width) / 2.0);
			double top = ((baseGrid.ActualHeight - fitImage.Height) / 2.0);
			fitImage.SetValue(Canvas.LeftProperty, left);
			fitImage.SetValue(Canvas.TopProperty, top);
		}

		/// <summary>
		/// 画像のズームイン・アウトの動作
		/// </summary>
		private void AdjustPositionZoomInOut() {
			double oldWidth = fitImage.Width;
			double oldHeight = fitImage.Height;

			fitImage.Width = InitialWidth * ImageScale;
			fitImage.Height = InitialHeight * ImageScale;

			double left = (double)fitImage.GetValue(Canvas.LeftProperty);
			double top = (double)fitImage.GetValue(Canvas.TopProperty);

			// 位置関係を補正
			left += (oldWidth - fitImage.Width) / 2.0;
			top += (oldHeight - fitImage.Height) / 2.0;

			// 画像が表示領域外にいかないか確認
			AdjustPosition(ref left, ref top);

			fitImage.SetValue(Canvas.LeftProperty, left);
			fitImage.SetValue(Canvas.TopProperty, top);
		}

		/// <summary>
		/// 画像の位置を調整して表示
		/// </summary>
		/// <param name="left"></param>
		/// <param name="top"></param>
		private void AdjustPosition(ref double left, ref double top) {
			// X軸の位置調整
			if (fitImage.Width == baseGrid.ActualWidth) {
				left = 0;
			} else if (fitImage.Width < baseGrid.ActualWidth) {
				if (left < 0) {
					left = 0;
				}
				if (left + fitImage.Width > baseGrid.ActualWidth) {
					left = baseGrid.ActualWidth - fitImage.Width;
				}
			} else if (fitImage.Width > baseGrid.ActualWidth) {
				if (left > 0) {
					left = 0;
				}
				if (left + fitImage.Width < baseGrid.ActualWidth) {
					left = baseGrid.ActualWidth - fitImage.Width;
				}
			}

			// Y軸の位置調整
			if (fitImage.Height == baseGrid.ActualHeight) {
				top = 0;
			} else if (fitImage.Height < baseGrid.ActualHeight) {
				if (top < 0) {
					top = 0;
				}
				if (top + fitImage.Height > baseGrid.ActualHeight) {
					top = baseGrid.ActualHeight - fitImage.Height;
				}
			} else if (fitImage.Height > baseGrid.ActualHeight) {
				if (top > 0) {
					top = 0;
				}
				if (top + fitImage.Height < baseGrid.ActualHeight) {
					top = baseGrid.ActualHeight - fitImage.Height;
				}
			}
		}
	}
}
