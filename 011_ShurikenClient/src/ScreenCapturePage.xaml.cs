/*
 * Shows one captured bitmap under an InkCanvas so it can be drawn on with a pen, erased, or panned
 * and zoomed by mouse and touch, and keeps a strip of saved JPEG files as a history. The image and
 * the ink canvas are sized together from ImageScale, the screen pixels per image pixel.
 * ImageFitScale is the scale that fits the grid, and the ratio of the two is the user zoom, held
 * between 1 and 4. Each resize or zoom rescales the strokes and the active pen or eraser width by
 * the same factor, so ink stays fixed to the image. SaveImage flattens image and strokes at the
 * bitmap's pixel size into a timestamped file and adds it to Histories, whose changes resize the
 * history view; the history files can be moved to an export folder, merged into a PDF on a worker
 * thread, or deleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Ink;

namespace ShurikenClient {
    /// <summary>
    /// ScreenCapturePage.xaml の相互作用ロジック
    /// </summary>
    public partial class ScreenCapturePage : Page {
        /*
         * キャプチャ画像に対するメモ書き処理を行うページ
         * ペンで線を書いたり、ジェスチャによる拡大縮小移動をしたりする。
         * 撮影画像が履歴表示され、ボタンを押すことでjpegで保存したり、pdfにまとめたりできる
        */
        public bool IsHistoryAreaShown { get; private set; }
        /// <summary>A capture is shown (pen and eraser draw on it).</summary>
        public bool HasCaptureImage { get { return CaptureImage != null; } }
        /// <summary>
        /// False after a new capture is set or a stroke is added or erased; true after
        /// construction, ClearCaptureImage, or a successful SaveImage.
        /// </summary>
        public bool IsCaptureImageSaved {
            get;
            private set;
        }

        public enum CaptureMode {
            Pen,
            Eraser,
            Hand
        }

        /// <summary>
        /// Bounds on the user zoom, the ratio ImageScale / ImageFitScale, not on ImageScale itself;
        /// 1.0 is the fitted size, so zooming out never goes below the fit.
        /// </summary>
        private const double MAX_SCALE = 4.0;
        private const double MIN_SCALE = 1.0;
        /// <summary>
        /// Sizes used by AdjustHistoryAreaWidth: each thumbnail slot takes 230, the list adds 4
        /// once, and 176 of the grid width is kept free for the area's edges.
        /// </summary>
        private const int HISTORY_IMAGE_WIDTH = 230;
        private const int HISTORY_IMAGES_MARGIN = 4;
        private const int HISTORY_AREA_EDGES_WIDTH = 176;

        private BitmapSource CaptureImage;
        /// <summary>
        /// Pixel size of the current capture; the fit and zoom scales multiply these to get the
        /// on-screen size.
        /// </summary>
        private double ImageWidth;
        private double ImageHeight;
        /// <summary>
        /// Screen pixels per image pixel. Pen width, eraser size and stroke coordinates are all
        /// kept in this scale, so each change to it is followed by rescaling them by new scale /
        /// old scale.
        /// </summary>
        private double ImageScale = 1.0;
        private double ImageFitScale = 1.0;
        private CaptureMode Mode = CaptureMode.Hand;
        /// <summary>
        /// Set when an open or close storyboard begins and cleared in its Completed handler; while
        /// set, OpenHistoryArea and CloseHistoryArea return at once.
        /// </summary>
        private bool IsHistoryAreaMoving = false;
        private ObservableCollection<HistoryImage> Histories = new ObservableCollection<HistoryImage>();

        /// <summary>
        /// Drag state for mouse panning; OldMousePoint is in page coordinates and is advanced on
        /// each move, so each move applies only the step since the previous one.
        /// </summary>
        private bool IsLeftButtonDown;
        private bool IsTouchDown;
        private Point OldMousePoint;
        private Point OldTouchDownPoint;

        /// <summary>
        /// コンストラクタ  
        /// </summary>
        public ScreenCapturePage() {
            InitializeComponent();
            // Any add, remove or clear of the history resizes the history view.
            Histories.CollectionChanged += HisoriesChanged;
            IsHistoryAreaShown = false;
            IsCaptureImageSaved = true;
        }

        public void HisoriesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            // Queued through DispatcherHelper with a 100 ms delay rather than run inline.
            DispatcherHelper.DelayInvoke(Dispatcher, TimeSpan.FromMilliseconds(100), () => {
                AdjustHistoryAreaWidth();
            });
        }

        /// <summary>
        /// キャプチャ画像を空にする
        /// </summary>
        public void ClearCaptureImage() {
            // Clears image, ink and the history list but not the files on disk; the flag returns
            // to true since nothing unsaved is left.
            CaptureImage = null;
            screenCaptureImage.Source = CaptureImage;
            CaptureInkCanvas.Strokes.Clear();
            Histories.Clear();
            IsCaptureImageSaved = true;
        }

        /// <summary>
        /// キャプチャー画像を設定する
        /// </summary>
        /// <param name="bitmap">キャプチャー画像</param>
        public void SetCaptureImage(BitmapSource bitmap) {
            // A null bitmap is ignored, leaving the current capture as it was.
            if (bitmap == null) {
                return;
            }

            CaptureImage = bitmap;
            screenCaptureImage.Source = bitmap;
            // Only the pixel size is taken here; on-screen size and position are set later by
            // AdjustInitialImagePosition, on load, on resize or through ZoomFitImage.
            ImageWidth = bitmap.PixelWidth;
            ImageHeight = bitmap.PixelHeight;
            IsCaptureImageSaved = false;
        }

        /// <summary>
        /// 現在表示しているキャプチャ画像をjpg保存する。  
        /// </summary>
        /// <returns>保存したファイルパスを返す。失敗した場合は空文字を返す  </returns>
        public string SaveImage() 
        {
            // File names are the local time to the second, in the form yyyyMMdd_HHmmss.jpg inside
            // the capture folder.
            string dir = ShurikenClientApp.Current.CaptureFolder + Path.DirectorySeparatorChar;
            DateTime now = DateTime.Now;
            string path = dir + now.ToString("yyyyMMdd_HHmmss") + ".jpg";

            // ディレクトリがない場合は作成する。failすることもあるので、その場合は後続でファイル作成を行い、エラー扱い
            if (!Directory.Exists(ShurikenClientApp.Current.CaptureFolder)) {
                try {
                    Directory.CreateDirectory(ShurikenClientApp.Current.CaptureFolder);
                } catch {
                }
            }

            // パスの重複がなくなるまで、whileで繰り返す
            int suffix = 0;
            // Two saves within the same second would share a name, so a counter is appended: the
            // second becomes yyyyMMdd_HHmmss-1.jpg, the third -2, each candidate checked against
            // the disk.
            while (File.Exists(path)) {
                suffix++;
                path  = dir + now.ToString("yyyyMMdd_HHmmss-") + suffix + ".jpg";
            }

            bool saved = SaveTemporaryImage(path);
            if (saved) {
                Histories.Add(new HistoryImage(path));
            }
            else {
                path = "";
            }
            // Once true the flag stays true; when it was false it takes the save result, so a
            // failed save leaves it false.
            IsCaptureImageSaved = IsCaptureImageSaved ? true : saved;

            return path;
        }

        private bool SaveTemporaryImage(string filePath) 
        {
            // Any exception in drawing, encoding or writing, such as a missing folder or no
            // capture set, is turned into a false result.
            bool retVal = true;

            try {
                ImageBrush imgb = new ImageBrush(CaptureImage);
                // Drawn at the bitmap's own pixel size, so the saved file keeps the capture's full
                // resolution whatever the current zoom.
                Rect rect = new Rect(0, 0, CaptureImage.PixelWidth, CaptureImage.PixelHeight);

                // DrawingVisualにイメージとキャンバスを書き込む
                DrawingVisual drawingVisual = new DrawingVisual();
                DrawingContext drawingContext = drawingVisual.RenderOpen();
                drawingContext.DrawRectangle(imgb, null, rect);
                // Strokes are in canvas coordinates; a clone is scaled to pixels so the on-screen
                // ink is left untouched. Example: a 1920-pixel image shown 1200 wide gives a
                // factor of 1.6, so a point at x=600 lands at x=960.
                StrokeCollection sc = CaptureInkCanvas.Strokes.Clone();
                Matrix m = new Matrix();
                m.Scale(CaptureImage.PixelWidth / CaptureInkCanvas.Width, CaptureImage.PixelHeight / CaptureInkCanvas.Height);
                // The true argument also scales stroke widths, keeping line thickness in
                // proportion to the image.
                sc.Transform(m, true);
                sc.Draw(drawingContext);
                drawingContext.Close();

                //image(canvas)が乗ったtmpを作成する
                RenderTargetBitmap renderBitmap = new RenderTargetBitmap(
                    CaptureImage.PixelWidth,
                    CaptureImage.PixelHeight,
                    96.0, 96.0, PixelFormats.Default);
                // At 96 DPI one device-independent unit equals one pixel, so the rectangle and the
                // strokes fill the bitmap exactly.
                renderBitmap.Render(drawingVisual);

                // renderBitmapかたjpegを保存
                BitmapEncoder encoder = new JpegBitmapEncoder();
                if (encoder != null) {
                    encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                    // File.Create overwrites an existing file; SaveImage has already picked a name
                    // not on disk.
                    using (Stream fs = System.IO.File.Create(filePath)) {
                        encoder.Save(fs);
                    }
                }
            }
            catch {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// 履歴画像を表示するアニメーションを開始する
        /// </summary>
        public void OpenHistoryArea() {
            // Prevents a second storyboard from starting while one runs; the Completed handler
            // clears the flag.
            if (IsHistoryAreaMoving) {
                return;
            }

            // The shown state is checked inside the delayed callback, so a call while already open
            // starts nothing.
            DispatcherHelper.DelayInvoke(Dispatcher, TimeSpan.FromMilliseconds(100), () => {
                // 履歴エリアが表示されていない場合のみ、アニメーションを実施する
                if (!IsHistoryAreaShown) {
                    Storyboard sb = (Storyboard)FindResource("StoryboardHistoryOpen");
                    sb.Begin();
                    IsHistoryAreaMoving = true;
                }
            });
        }

        /// <summary>
        /// 履歴画像を非表示にするアニメーションを開始する
        /// </summary>
        public void CloseHistoryArea() {
            if (IsHistoryAreaMoving) {
                return;
            }

            // Mirrors OpenHistoryArea: only a shown area is animated closed, and the moving flag
            // blocks further calls until StoryboardHistoryClose_Completed.
            DispatcherHelper.DelayInvoke(Dispatcher, TimeSpan.FromMilliseconds(100), () => {
                // 履歴エリアが表示されているならば
                if (IsHistoryAreaShown) {
                    Storyboard sb = (Storyboard)FindResource("StoryboardHistoryClose");
                    sb.Begin();
                    IsHistoryAreaMoving = true;
                }
            });
        }

        /// <summary>
        /// キャプチャフォルダ以下の画像を履歴に登録する
        /// </summary>
        private void LoadHistoryImages() {
            // 履歴のディレクトリ取得
            string dirPath = ShurikenClientApp.Current.CaptureFolder;
            // ディレクトリ以下ファイルを取得
            if (Directory.Exists(dirPath)) {
                // Files are added in the order Directory.GetFiles returns them; only those
                // ShurikenMetaData.GetMimeType reports as JPEG are listed, so the PDFs CreatePDF
                // writes to the same folder are left out.
                string[] filePaths = Directory.GetFiles(dirPath);
                // jpeg画像ならば履歴表示する
                foreach (string path in filePaths) {
                    if (ShurikenMetaData.GetMimeType(path) == MimeType.JPEG) {
                        HistoryImage history = new HistoryImage(path);
                        Histories.Add(history);
                    }
                }
            }
        }

        /// <summary>
        /// 履歴画像をすべて削除する
        /// </summary>
        private void DeleteAllHistories() {
            // The list is copied and cleared first so the view empties at once; the files are
            // deleted afterwards on a worker thread.
            List<HistoryImage> copyimages = new List<HistoryImage>(Histories);
            Histories.Clear();


            Thread thread = new Thread(
                    new ThreadStart(() => {
                        // Deletion starts one second later; DeleteImage reports failure by its
                        // return value, which is not checked here, so a file that can't be deleted
                        // stays on disk while no longer listed.
                        Thread.Sleep(1000);
                        foreach (HistoryImage history in copyimages) {
                            history.DeleteImage();
                        }
                    })
                );
            thread.Start();
        }

        /// <summary>
        /// メモ書きを削除する。 
        /// </summary>
        public void ClearInk() {
            CaptureInkCanvas.Strokes.Clear();
        }

        /// <summary>
        /// ペンでメモ書きする(キャプチャページに切り替わったタイミングに呼ぶ)
        /// </summary>
        /// <param name="inkDA">ペンの属性</param>
        public void UseInk(DrawingAttributes inkDA) {
            Mode = CaptureMode.Pen;
            CaptureInkCanvas.EditingMode = InkCanvasEditingMode.Ink;

            // The given attributes are in image pixels and are changed in place to screen size:
            // width 4 at ImageScale 0.625 becomes 2.5. The caller's object itself is then set as
            // the canvas default.
            if (ImageScale > 0) {
                inkDA.Width *= ImageScale;
                inkDA.Height *= ImageScale;
            }
            else
            {
                // A scale of zero or below leaves the widths as given and only logs.
                ShurikenClientApp.Log(Log.LogLevel.Warning, "CAP", "Wrong ImageScale.");
            }
            CaptureInkCanvas.DefaultDrawingAttributes = inkDA;
        }

        /// <summary>
        /// 消しゴムでメモ書きを消す(キャプチャページに切り替わったタイミングに呼ぶ)
        /// </summary>
        /// <param name="width">消しゴム幅</param>
        public void UseEraser(int width) {
            Mode = CaptureMode.Eraser;
            CaptureInkCanvas.EditingMode = InkCanvasEditingMode.None;
            // The eraser size is given in image pixels and scaled to the screen like the pen; with
            // None set before the shape and EraseByPoint after it, the erase mode is entered with
            // the new shape in place.
            CaptureInkCanvas.EraserShape = new RectangleStylusShape(width * ImageScale, width * ImageScale);
            CaptureInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
        }

        /// <summary>
        /// 手で画像を拡大・縮小・ドラッグする(キャプチャページに切り替わったタイミングに呼ぶ)
        /// </summary>
        public void UseHand() {
            Mode = CaptureMode.Hand;
            // None leaves mouse and touch input to the image handlers, which pan and zoom only in
            // this mode.
            CaptureInkCanvas.EditingMode = InkCanvasEditingMode.None;
        }

        /// <summary>
        /// 画像をフィットさせる
        /// </summary>
        public void ZoomFitImage() {
            // Resets the user zoom to 1 and recenters; strokes and the tool width are rescaled
            // inside.
            AdjustInitialImagePosition();
        }

        /// <summary>
        /// scaleでズームアウトする
        /// </summary>
        public void ZoomOutImage() {
            // Steps the user zoom down to the next lower multiple of 0.5. Example: at 2.0, (2.0 -
            // 0.49) / 0.5 = 3.02 truncates to 3, giving 1.5; at 1.75, 2.52 truncates to 2, giving
            // 1.0. Results below 1 are raised to 1 by ZoomImage.
            double scale = (int)((ImageScale / ImageFitScale - 0.49) / 0.50) * 0.5;

            ZoomImage(scale);
        } 
 
        /// <summary>
        /// scaleでズームインする
        /// </summary>
        public void ZoomInImage() {
            // Steps up to the next multiple of 0.5 above the current zoom. Example: at 1.0, (1.0 +
            // 0.51) / 0.5 = 3.02 gives 1.5; at 1.2, 3.42 also gives 1.5; at 1.5, 4.02 gives 2.0.
            // ZoomImage caps the result at 4.
            double scale =  (int)((ImageScale / ImageFitScale + 0.51) / 0.50) * 0.5;

            ZoomImage(scale);
        }


        /// <summary>
        /// Takes a user zoom relative to the fit, clamps it to 1 to 4, and resizes image and canvas
        /// about their center. Example: fit 0.5 on a 1920-pixel image at zoom 1, scale 1.5: factor
        /// is 0.75 / 0.5 = 1.5, width goes from 960 to 1440, and left shifts by (960 - 1440) / 2 =
        /// -240 before AdjustPosition clamps it.
        /// </summary>
        private void ZoomImage(double scale) {
            double left = (double)CaptureInkCanvas.GetValue(Canvas.LeftProperty);
            double top = (double)CaptureInkCanvas.GetValue(Canvas.TopProperty);
            double oldWidth = CaptureInkCanvas.Width;
            double oldHeight = CaptureInkCanvas.Height;

            if (scale < MIN_SCALE) {
                scale = MIN_SCALE;
            }
            if (scale > MAX_SCALE) {
                scale = MAX_SCALE;
            }
            // An unchanged scale returns early, so nothing is resized and the strokes get no
            // needless transform.
            if (ImageScale == scale * ImageFitScale) {
                return;
            }

            // Ratio of new to old ImageScale; strokes, pen width and eraser size are all
            // multiplied by it.
            double factor = scale * ImageFitScale / ImageScale;
            ImageScale = ImageFitScale * scale;
            CaptureInkCanvas.Width = ImageWidth * ImageScale;
            CaptureInkCanvas.Height = ImageHeight * ImageScale;
            screenCaptureImage.Width = ImageWidth * ImageScale;
            screenCaptureImage.Height = ImageHeight * ImageScale;

            // ストロークを拡大・縮小する
            Matrix m = new Matrix();
            // Scaled about the canvas origin, since stroke points are relative to the canvas's
            // top-left corner, which is itself moved below.
            m.ScaleAt(factor, factor, 0, 0);
            CaptureInkCanvas.Strokes.Transform(m, true);

            // ズーム後の画像の座標
            double width = CaptureInkCanvas.Width;
            double height = CaptureInkCanvas.Height;
            double newLeft = left + (oldWidth - width) / 2;
            double newTop = top + (oldHeight - height) / 2;

            // 左上の座標を調整して画像が画面からはみださないように調整する
            Point point = AdjustPosition(newLeft, newTop);
            CaptureInkCanvas.SetValue(Canvas.LeftProperty, point.X);
            CaptureInkCanvas.SetValue(Canvas.TopProperty, point.Y);

            // 現在のペンを修正して太さを変更する
            if (Mode == CaptureMode.Pen) {
                // Pen and eraser sizes take the same factor, so their size stays constant relative
                // to the image.
                DrawingAttributes da = CaptureInkCanvas.DefaultDrawingAttributes;
                da.Width = da.Width * factor;
                da.Height = da.Height * factor;
                CaptureInkCanvas.DefaultDrawingAttributes = da;
            }
            // 現在の消しゴムを修正して太さを変更する
            else if (Mode == CaptureMode.Eraser) {
                double width2 = CaptureInkCanvas.EraserShape.Width;
                CaptureInkCanvas.EraserShape = new RectangleStylusShape(width2 * factor, width2 * factor);
            }
        }

        /// <summary>
        /// 画面にフィットする最初の画像の大きさと位置を調整する
        /// </summary>
        private void AdjustInitialImagePosition() {
            // 画面表示がおかしい時は何もしない
            if (baseGrid.ActualWidth <= 0 || baseGrid.ActualHeight <= 0) {
                // Skipped until the grid has a size; a zero size would give a scale of zero.
                return;
            }

            // Kept so pen, eraser and strokes can be rescaled from the old scale to the new one at
            // the end.
            double oldScale = ImageScale;

            // ウインドウサイズに合わせるための倍率を求める
            double factorX = baseGrid.ActualWidth / ImageWidth;
            double factorY = baseGrid.ActualHeight / ImageHeight;
            // The smaller ratio fits both sides. Example: a 1920x1080 image in a 1200x800 grid
            // gives 0.625 and about 0.741, so 0.625: the image is 1200x675, placed at left 0 and
            // top 62.5.
            double factor = Math.Min(factorX, factorY);

            // inkCanvasとimageのサイズを調整する
            CaptureInkCanvas.Width = ImageWidth * factor;
            CaptureInkCanvas.Height = ImageHeight * factor;
            screenCaptureImage.Width = ImageWidth * factor;
            screenCaptureImage.Height = ImageHeight * factor;
            ImageScale = factor;
            // Both scales are set equal, so the user zoom is back to 1.
            ImageFitScale = factor;

            // inkCanvasの位置を画像に調整する
            double left = (baseGrid.ActualWidth - screenCaptureImage.Width) / 2;
            double top = (baseGrid.ActualHeight - screenCaptureImage.Height) / 2;
            CaptureInkCanvas.SetValue(Canvas.LeftProperty, left);
            CaptureInkCanvas.SetValue(Canvas.TopProperty, top);

            // 現在のペンを修正して太さを変更する
            if (Mode == CaptureMode.Pen) {
                DrawingAttributes da = CaptureInkCanvas.DefaultDrawingAttributes;
                da.Width = da.Width / oldScale * ImageScale;
                da.Height = da.Height / oldScale * ImageScale;
                CaptureInkCanvas.DefaultDrawingAttributes = da;
            }
            // 現在の消しゴムを修正して太さを変更する
            else if (Mode == CaptureMode.Eraser) {
                double width = CaptureInkCanvas.EraserShape.Width;
                CaptureInkCanvas.EraserShape = new RectangleStylusShape(width / oldScale * ImageScale, width / oldScale * ImageScale);
            }

            // ストロークを拡大・縮小する
            if (CaptureInkCanvas.Strokes.Count > 0) {
                Matrix m = new Matrix();
                // Scaled about the origin, as in ZoomImage; the new placement was set above.
                m.Scale(ImageScale / oldScale, ImageScale / oldScale);
                CaptureInkCanvas.Strokes.Transform(m, true);
            }

            // 画像移動のためのクリッピング範囲を設定する
            BaseCanvasRange.Rect = new Rect(0, 0, baseGrid.ActualWidth, baseGrid.ActualHeight);
        }

        /// <summary>
        /// 画像がドラッグで移動できるように座標を調整する
        /// </summary>
        /// <param name="left">左上X座標</param>
        /// <param name="top">左上Y座標</param>
        /// <returns></returns>
        private Point AdjustPosition(double left, double top) {
            // Clamps a proposed top-left corner on each axis. A canvas smaller than the grid stays
            // fully inside it; a larger one must cover the grid, so left stays between grid width
            // minus canvas width and 0. Example: canvas 1440 in a 1200 grid turns left -300 into
            // -240 and left 10 into 0. Equal sizes pin it at 0.
            if (CaptureInkCanvas.Width == baseGrid.ActualWidth) {
                left = 0;
            }
            else if (CaptureInkCanvas.Width < baseGrid.ActualWidth) {
                if (left < 0) {
                    left = 0;
                }
                if (left + CaptureInkCanvas.Width > baseGrid.ActualWidth) {
                    left = baseGrid.ActualWidth - CaptureInkCanvas.Width;
                }
            }
            else if (CaptureInkCanvas.Width > baseGrid.ActualWidth) {
                if (left > 0) {
                    left = 0;
                }
                if (left + CaptureInkCanvas.Width < baseGrid.ActualWidth) {
                    left = baseGrid.ActualWidth - CaptureInkCanvas.Width;
                }
            }
            if (CaptureInkCanvas.Height == baseGrid.ActualHeight) {
                top = 0;
            }
            else if (CaptureInkCanvas.Height < baseGrid.ActualHeight) {
                if (top < 0) {
                    top = 0;
                }
                if (top + CaptureInkCanvas.Height > baseGrid.ActualHeight) {
                    top = baseGrid.ActualHeight - CaptureInkCanvas.Height;
                }
            }
            else if (CaptureInkCanvas.Height > baseGrid.ActualHeight) {
                if (top > 0) {
                    top = 0;
                }
                if (top + CaptureInkCanvas.Height < baseGrid.ActualHeight) {
                    top = baseGrid.ActualHeight - CaptureInkCanvas.Height;
                }
            }

            return new Point(left, top);
        }

        /// <summary>
        /// 履歴のサイズに合わせて履歴エリアの幅を調整する
        /// </summary>
        private void AdjustHistoryAreaWidth() {
            // 画面表示がおかしい時は何もしない
            if (baseGrid.ActualWidth <= 0) {
                return;
            }

            double width = baseGrid.ActualWidth;
            // Example: three images give 3 * 230 + 4 = 694; in an 800-wide grid the limit is 800 -
            // 176 = 624, so the view is 624 wide. An empty history still gets one slot, 234, so
            // the area keeps a size.
            double viewWidth = Histories.Count * HISTORY_IMAGE_WIDTH + HISTORY_IMAGES_MARGIN;
            if (Histories.Count == 0) {
                viewWidth = HISTORY_IMAGE_WIDTH + HISTORY_IMAGES_MARGIN;
            }

            // 履歴画像のリストが表示可能な幅
            if (viewWidth > width - HISTORY_AREA_EDGES_WIDTH) {
                viewWidth = width - HISTORY_AREA_EDGES_WIDTH;
            }
            // A grid narrower than 176 would give a negative width, which WPF rejects for Width,
            // so it is held at 0.
            if (viewWidth < 0) {
                viewWidth = 0;
            }
            HistoryView.Width = viewWidth;
        }

        /// <summary>
        /// ファイル管理画像のファイルを、PDFファイルに変換して保存し、結果をダイアログで表示する
        /// </summary>
        private void CreatePDF() {
            // Runs on the worker thread started by ExportPdfButton_Click; returns without any
            // message when the history is empty.
            if (Histories == null || Histories.Count == 0)
            {
                return;
            }

            // The copy is made on the page's thread, which owns the history, and only file paths
            // are taken from it, so the PDF gets a snapshot of the history in display order.
            List<HistoryImage> copyimages = this.Dispatcher.Invoke(() => new List<HistoryImage>(Histories));
            List<string> filepath = new List<string>();
            foreach (HistoryImage history in copyimages)
            {
                filepath.Add(history.FilePath);
            }
            string[] paths = filepath.ToArray();

            Settings set = SettingsUtils.GetRegValues();
            DateTime now = DateTime.Now;
            // Written to the capture folder under the current time; LoadHistoryImages does not
            // list it because it is not JPEG.
            string path = ShurikenClientApp.Current.CaptureFolder + Path.DirectorySeparatorChar + now.ToString("yyyyMMdd_HHmmss") + ".pdf";

            // PdfCreater.Create gets the image paths in history order and reports success as a
            // bool.
            bool created = PdfCreater.Create(paths, path);

            if(created)
            {
                ShurikenClientApp.Log(Log.LogLevel.Info, "CAP", "Creating pdf is success.");
                string result = string.Format(Properties.Resources.CaptureMemoPdfSaved, path);
                string caption = Properties.Resources.ApplicationName;
                // Shown from the worker thread, without an owner window.
                MessageBox.Show(result, caption, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                ShurikenClientApp.Log(Log.LogLevel.Info, "CAP", "Creating pdf is failure.");
                string result = string.Format(Properties.Resources.CaptureMemoPdfSavedError);
                string caption = Properties.Resources.ApplicationName;
                MessageBox.Show(result, caption, MessageBoxButton.OK, MessageBoxImage.Error); 
            }
        }

        /// <summary>
        /// 現在のモードを取得する
        /// </summary>
        public CaptureMode GetCaptureMode() {
            return Mode;
        }

        #region Events
        /// <summary>
        /// ウィンドウのロード後に呼ばれる
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            UseHand();
        }

        /// <summary>
        /// baseGridのロード後に呼ばれる  
        /// </summary>
        private void baseGrid_Loaded(object sender, RoutedEventArgs e) {
            // The image is fitted first, then the history width is set; the files on disk are read
            // only when the list is empty, so loading the page again does not list them twice.
            AdjustInitialImagePosition();
            AdjustHistoryAreaWidth();

            // 履歴が空ならば画像履歴ファイルを読み込み、履歴に登録する
            if (Histories.Count == 0) {
                LoadHistoryImages();
                HistoryView.ItemsSource = Histories;
            }
        }

        /// <summary>
        /// baseGridのサイズが変更になったときに呼ばれる
        /// </summary>
        private void baseGrid_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Each resize refits the image, which resets the user zoom to 1 and recenters.
            AdjustInitialImagePosition();
            AdjustHistoryAreaWidth();
        }

        /// <summary>
        /// 画像履歴エクスポートボタンが押されたときに呼ばれる
        /// </summary>
        private void ExportJpegButton_Click(object sender, RoutedEventArgs e) {
            // 履歴をクリアして出力先ディレクトリを取得する
            Settings set = SettingsUtils.GetRegValues();
            // Export folder taken from the settings read by SettingsUtils.
            string dirPath = set.HistoryExportFolderName;
            // Entries are removed from the list before the files move, so the view no longer
            // points at the old paths; an image that can't be moved is listed again and the user
            // is told.
            List<HistoryImage> copyimages = new List<HistoryImage>(Histories);
            Histories.Clear();

            // 履歴ファイルを設定したディレクトリに移動させる
            foreach (HistoryImage history in copyimages) {
                // Each file keeps its name inside the export folder; File.Move throws when that
                // name already exists there, so such an entry is listed again in its original
                // order.
                if (!history.MoveImage(dirPath)) {
                    Histories.Add(history);
                }
            }
            if (Histories.Count > 0) {
                MessageBox.Show(Properties.Resources.CaptureMemoExportError, Properties.Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// PDFエクスポートボタンが押されたときに呼ばれる
        /// </summary>
        private void ExportPdfButton_Click(object sender, RoutedEventArgs e) {
            // Built on a new thread so the page stays responsive; CreatePDF copies the list
            // through the dispatcher.
            Thread thread = new Thread(new ThreadStart(CreatePDF));
            thread.Start();
        }

        /// <summary>
        /// クリアオールボタンが押されたときに呼ばれる
        /// </summary>
        private void ClearAllButton_Click(object sender, RoutedEventArgs e) {
            DeleteAllHistories();
        }

        /// <summary>
        /// 履歴画像のファイルパスを名前にもつボタンが押されたときに呼ばれる
        /// </summary>
        private void HistoryImageButton_Click(object sender, RoutedEventArgs e) {
            // CommandParameter carries the image's file path; Process.Start opens it with its
            // associated program, and any failure, including a null parameter, is only logged.
            Button btn = sender as Button;
            if (btn != null) {
                try {
                    // 画像を起動する
                    System.Diagnostics.Process.Start(btn.CommandParameter.ToString());
                }
                catch (Exception ) {
                    ShurikenClientApp.Log(Log.LogLevel.Error, "Capture", "Can't open saved image.");
                }
            }
        }

        /// <summary>
        /// 履歴画像の右クリックメニューから削除を指定したときに呼ばれる
        /// </summary>
        private void MenuItemClear_Click(object sender, RoutedEventArgs e) {
            MenuItem mi = sender as MenuItem;
            if (mi != null) {
                try {
                    // 履歴リストから削除する
                    string filePath = (string)mi.CommandParameter;
                    // Paths match ignoring case. The loop breaks right after Remove, since
                    // enumerating a collection that has changed would throw.
                    foreach (HistoryImage history in Histories) {
                        if (history.FilePath.Equals(filePath, StringComparison.OrdinalIgnoreCase)) {
                            Histories.Remove(history);
                            history.DeleteImage();
                            break;
                        }
                    }
                }
                catch  {
                }
            }
        }

        /// <summary>
        /// 履歴オープンアニメーションの最後に呼ばれる
        /// </summary>
        private void StoryboardHistoryOpen_Completed(object sender, EventArgs e) {
            // Clearing the moving flag lets the next open or close call through.
            IsHistoryAreaShown = true;
            IsHistoryAreaMoving = false;
        }

        /// <summary>
        /// 履歴クローズアニメーションの最後に呼ばれる
        /// </summary>
        private void StoryboardHistoryClose_Completed(object sender, EventArgs e) {
            IsHistoryAreaShown = false;
            IsHistoryAreaMoving = false;
        }

        /// <summary>
        /// ストロークが追加されたときに呼ばれる
        /// </summary>
        private void CaptureInkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e) {
            // Any new or erased ink marks the capture as unsaved.
            IsCaptureImageSaved = false;
        }

        /// <summary>
        ///ストロークが消去されたときに呼ばれる
        /// </summary>
        private void CaptureInkCanvas_StrokeErased(object sender, RoutedEventArgs e) {
            IsCaptureImageSaved = false;
        }

        private void screenCaptureImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            UIElement elm = sender as UIElement;
            if (elm != null) {
                IsLeftButtonDown = true;
                // Position in page coordinates, the same space MouseMove reads; capturing the
                // mouse keeps move and up events coming when the pointer leaves the image.
                OldMousePoint = e.GetPosition(this);
                elm.CaptureMouse();
            }
        }

        private void screenCaptureImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            UIElement elm = sender as UIElement;
            if (elm != null) {
                IsLeftButtonDown = false;
                elm.ReleaseMouseCapture();
            }
        }

        private void screenCaptureImage_MouseMove(object sender, MouseEventArgs e) {
            if (!IsLeftButtonDown) {
                return;
            }

            // ハンドモードの時のみドラッグで画像を移動する
            if (Mode != CaptureMode.Hand) {
                return;
            }

            // The new left is the old left plus the pointer movement, then clamped; OldMousePoint
            // takes the unclamped pointer, so pushing against an edge does not build up an offset.
            Point newMousePoint = Mouse.GetPosition(this);
            double oldLeft = (double)CaptureInkCanvas.GetValue(Canvas.LeftProperty);
            double oldTop = (double)CaptureInkCanvas.GetValue(Canvas.TopProperty);
            double newLeft = oldLeft + newMousePoint.X - OldMousePoint.X;
            double newTop = oldTop + newMousePoint.Y - OldMousePoint.Y;

            // 左上の座標を調整して画像が画面からはみださないように調整する
            Point point = AdjustPosition(newLeft, newTop);
            CaptureInkCanvas.SetValue(Canvas.LeftProperty, point.X);
            CaptureInkCanvas.SetValue(Canvas.TopProperty, point.Y);

            OldMousePoint = newMousePoint;
        }

        private void screenCaptureImage_ManipulationStarting(object sender, ManipulationStartingEventArgs e) {
            if (Mode != CaptureMode.Hand) {
                return;
            }

            // Manipulation deltas are then measured in page coordinates.
            e.ManipulationContainer = this;
            e.Handled = true;

            UIElement elm = sender as UIElement;
            if (elm != null) {
                IsTouchDown = true;
                OldTouchDownPoint = Mouse.GetPosition(this);
            }
        }

        private void screenCaptureImage_ManipulationDelta(object sender , ManipulationDeltaEventArgs e)
        {
            if (!IsTouchDown) {
                return;
            }

            if (Mode != CaptureMode.Hand) {
                return;
            }

            // A uniform pinch reports equal X and Y scales; the larger is taken. Exactly 1 means
            // no scaling in this step and is handled as a pan; any other value zooms.
            double diff = Math.Max(e.DeltaManipulation.Scale.X, e.DeltaManipulation.Scale.Y);
            if (diff == 0) {
                return;
            }

            if (diff == 1) {
                double subLeft = e.DeltaManipulation.Translation.X;
                double subTop = e.DeltaManipulation.Translation.Y;
                double newLeft = (double)CaptureInkCanvas.GetValue(Canvas.LeftProperty) + subLeft;
                double newTop = (double)CaptureInkCanvas.GetValue(Canvas.TopProperty) + subTop;

                // 左上の座標を調整して画像が画面からはみださないように調整する
                Point point = AdjustPosition(newLeft, newTop);
                CaptureInkCanvas.SetValue(Canvas.LeftProperty, point.X);
                CaptureInkCanvas.SetValue(Canvas.TopProperty, point.Y);
                return;
            }

            // Multiplies the user zoom by the pinch step: at zoom 2, a step of 1.1 asks ZoomImage
            // for 2.2, still clamped to 1 to 4.
            double scale = diff * ImageScale / ImageFitScale;
            ZoomImage(scale);
        }

        private void screenCaptureImage_ManipulationCompleted(object sender , ManipulationCompletedEventArgs e)
        {
            if (Mode != CaptureMode.Hand) {
                return;
            }
            // Touch panning and zooming stop until the next ManipulationStarting in Hand mode.
            IsTouchDown = false;
        }
        #endregion
        
        /// <summary>
        /// One saved file in the history list, holding its path and the name shown for it.
        /// </summary>
        private class HistoryImage {
            public BitmapSource Image {
                get {
                    // A new thumbnail is decoded on each get. OnLoad reads the file fully during
                    // EndInit, so the file is not held open afterwards and can be moved or
                    // deleted; DecodePixelWidth 400 keeps memory small.
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.UriSource = new Uri(FilePath);
                    bmp.DecodePixelWidth = 400;
                    bmp.EndInit();
                    return bmp;
                }
            }
            public string Content {
                get;
                private set;
            }
            public string FilePath {
                get;
                private set;
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="path">画像ファイルのパス</param>
            public HistoryImage(string path) {
                FilePath = path;
                // File name without folder or extension, such as yyyyMMdd_HHmmss-1 for a suffixed
                // save.
                Content = Path.GetFileNameWithoutExtension(path);
            }

            /// <summary>
            /// 画像ファイルを削除する
            /// </summary>
            /// <returns></returns>
            public bool DeleteImage() {
                bool retVal = true;
                try {
                    // File.Delete does not throw for a file that is already gone; other failures
                    // give false.
                    File.Delete(FilePath);
                }
                catch {
                    retVal = false;
                }

                return retVal;
            }

            /// <summary>
            /// 画像ファイルを別のディレクトリに移動する
            /// </summary>
            /// <param name="dirPath">移動先ディレクトリパス</param>
            /// <returns></returns>
            public bool MoveImage(string dirPath) {
                bool retVal = true;
                try {
                    // The target is the folder plus the same file name; FilePath keeps the old
                    // path after a move, and any exception, such as an existing target, gives
                    // false.
                    File.Move(FilePath, dirPath + Path.DirectorySeparatorChar + Path.GetFileName(FilePath));
                }
                catch {
                    retVal = false;
                }

                return retVal;
            }
        }
    }
}
