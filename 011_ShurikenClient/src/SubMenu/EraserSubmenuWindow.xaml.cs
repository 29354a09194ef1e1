/*
 * Eraser sub-menu of the pen menu, offering three eraser widths as toggle buttons. The constructor
 * applies the large or small styles and sets the width and checked button from the given type
 * without notifying anyone. Each button behaves like a radio button: selecting it stores its
 * width, unchecks the others and passes the width to the owning PenMenuWindow. The owner is
 * captured only in Loaded, so no notification can reach it before then.
 */
using System.Windows;
using System.Windows.Controls;


namespace ShurikenClient.SubMenu
{
  /// <summary>
  /// EraserSubmenuWindow.xaml の相互作用ロジック
  /// </summary>
  public partial class EraserSubMenuWindow : Window
  {
    /// <summary>
    /// 消しゴム種別定数（消しゴム1の太さ）
    /// </summary>
    private const double ERASER_1_WIDTH = 8;

    /// <summary>
    /// 消しゴム種別定数（消しゴム2の太さ）
    /// </summary>
    private const double ERASER_2_WIDTH = 16;

    /// <summary>
    /// 消しゴム種別定数（消しゴム3の太さ）
    /// </summary>
    private const double ERASER_3_WIDTH = 32;

    /// <summary>
    /// 消しゴムメニュー画面ウインドウの親ウインドウ（ペンメニュー）ウインドウ
    /// </summary>
    PenMenuWindow owner;

    /// <summary>
    /// 消しゴムの種類を表す列挙型です。
    /// </summary>
    public enum EraserType
    {
      /// <summary>
      /// 消しゴム指定なし
      /// </summary>
      None = -1,

      /// <summary>
      /// 消しゴムの種類1を表します。
      /// </summary>
      Eraser1 = 0,
      
      /// <summary>
      /// 消しゴムの種類2を表します。
      /// </summary>
      Eraser2,

      /// <summary>
      /// 消しゴムの種類3を表します。
      /// </summary>
      Eraser3
    };

    /// <summary>
    /// 拡大版か
    /// </summary>
    private bool IsLargeStyle = true;

    /// <summary>
    /// 消しゴムの太さを表します。
    /// </summary>
    private double EraserWidth = ERASER_2_WIDTH;

    /// <summary>
    /// 引数で指定した消しゴムメニュー画面ウインドウを表す、EraserSubMenuクラスのインスタンスを初期化します。
    /// </summary>
    /// <param name="type">消しゴムの種類</param>
    public EraserSubMenuWindow(EraserType type, bool isLarge )
    {
      // Must come first, because InitStyle and CheckEraserType use the controls that
      // InitializeComponent creates.
      InitializeComponent();

      InitStyle(isLarge);
      // For EraserType.None the width keeps its default of 16 and all three buttons end up
      // unchecked.
      SetEraserWidth(type);
      CheckEraserType(type);
    }

    /// <summary>
    /// ウインドウの幅を取得します
    /// </summary>
    public int GetWindowWidth()
    {
      // Reports the width matching the style chosen in InitStyle: 190 for the large layout, 110
      // for the small one.
      if (IsLargeStyle)
      {
        return 190;
      }

      return 110;
    }

    private void InitStyle(bool isLarge)
    {
      IsLargeStyle = isLarge;

      if (isLarge)
      {
        // FindResource throws if a key is not found in the window's resources.
        this.Style = (Style)this.FindResource("WindowLarge");
        this.BackgroundPath.Style = (Style)this.FindResource("WindowBackgroundPathLarge");
        this.Menu.Style = (Style)this.FindResource("BaseStackPanelLarge");

        this.EraserButton1.Style = (Style)this.FindResource("EraserToggleButtonLarge");
        this.EraserButton2.Style = (Style)this.FindResource("EraserToggleButtonLarge");
        this.EraserButton3.Style = (Style)this.FindResource("EraserToggleButtonLarge");
      }
      else
      {
        this.Style = (Style)this.FindResource("WindowSmall");
        this.BackgroundPath.Style = (Style)this.FindResource("WindowBackgroundPathSmall");
        this.Menu.Style = (Style)this.FindResource("BaseStackPanelSmall");

        this.EraserButton1.Style = (Style)this.FindResource("EraserToggleButtonSmall");
        this.EraserButton2.Style = (Style)this.FindResource("EraserToggleButtonSmall");
        this.EraserButton3.Style = (Style)this.FindResource("EraserToggleButtonSmall");
      }
    }
    
    /// <summary>
    /// 消しゴムの種類に応じてメニューボタンの押下状態を変更します。
    /// </summary>
    private void CheckEraserType(EraserType type)
    {
      //メニューボタンの押下状態を変更します
      EraserButton1.IsChecked = (type == EraserType.Eraser1);
      // For Eraser1 to Eraser3 exactly one button is checked; for None all three are unchecked.
      EraserButton2.IsChecked = (type == EraserType.Eraser2);
      EraserButton3.IsChecked = (type == EraserType.Eraser3);
    }

    /// <summary>
    /// 消しゴムの種類に応じて消しゴムの太さを変更します。
    /// </summary>
    private void SetEraserWidth(EraserType type)
    {
      //渡された消しゴムの種類によって太さを指定
      switch (type)
      {
        // For example, Eraser3 maps to 32 and Eraser1 to 8.
        case EraserType.Eraser1:
          EraserWidth = ERASER_1_WIDTH;
          break;

        case EraserType.Eraser2:
          EraserWidth = ERASER_2_WIDTH;
          break;

        case EraserType.Eraser3:
          EraserWidth = ERASER_3_WIDTH;
          break;

        // None leaves the previously stored width unchanged.
        default:
          break;
      }
    }

    /// <summary>
    /// 親ウィンドウに消しゴムの情報を通知します
    /// </summary>
    private void NotifyParentWindow()
    {
      // Owner is null before Loaded, or when Owner is not a PenMenuWindow; the width is then only
      // stored locally.
      if ( owner == null ) { return; }

      owner.ChangeEraser(this.EraserWidth );
    }
    
    /// <summary>
    /// 消しゴムサブメニューが開かれたときにインスタンスのオーナー(ペンメニューウィンドウ)を取得します
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // The "as" cast yields null for any other owner type, which disables notifications.
      owner = this.Owner as PenMenuWindow;
    }
    
    /// <summary>
    /// ボタン１をが押されたときにオーナに消しゴムの状態を伝えます
    /// </summary>
    private void EraserButton1_Click(object sender, RoutedEventArgs e)
    {
      // A ToggleButton flips IsChecked before Click is raised, so true here means the button has
      // just been selected.
      if ((bool)EraserButton1.IsChecked)
      {
        SetEraserWidth(EraserType.Eraser1);
        CheckEraserType(EraserType.Eraser1);

        //オーナに消しゴムの太さを渡す
        this.NotifyParentWindow();
        return;
      }
      
      // Clicking the already selected button unchecked it; re-checking keeps one eraser selected,
      // and nothing is sent because the width has not changed.
      EraserButton1.IsChecked = true;
    }
    
    /// <summary>
    /// ボタン２をが押されたときにオーナに消しゴムの状態を伝えます
    /// </summary>
    private void EraserButton2_Click(object sender, RoutedEventArgs e)
    {
      // Same pattern as button 1, using the 16 width.
      if ((bool)EraserButton2.IsChecked)
      {
        SetEraserWidth(EraserType.Eraser2);
        CheckEraserType(EraserType.Eraser2);

        //オーナに消しゴムの太さを渡す
        this.NotifyParentWindow();
        return;
      }

      EraserButton2.IsChecked = true;
    }

    /// <summary>
    /// ボタン３をが押されたときにオーナに消しゴムの状態を伝えます
    /// </summary>
    private void EraserButton3_Click(object sender, RoutedEventArgs e)
    {
      // Same pattern as button 1, using the 32 width.
      if ((bool)EraserButton3.IsChecked)
      {
        SetEraserWidth(EraserType.Eraser3);
        CheckEraserType(EraserType.Eraser3);

        //オーナに消しゴムの太さを渡す
        this.NotifyParentWindow();
        return;
      }
      
      EraserButton3.IsChecked = true;
    }
    
    /// <summary>
    /// 閉じるボタンが押されたときにメニューウィンドウを閉じる
    /// </summary>
    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      // Closing sends nothing further; the owner keeps the last width it was sent.
      this.Close();
    }
  }
}
