/*
 * Holds the client-side state of one shared document: the host's revision, the revision the client
 * received, flags for receiving, received and removed, and the local file path. Request sets
 * IsReceiving and sends the request on a background thread. Receive or ReceiveFailure clears
 * IsReceiving, and Cancel acts only while it is set. CanRequest and HaveUpdate are derived from
 * these flags and revisions on every read, and the icon is built lazily from OriginalFileName.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ShurikenClient 
{
  /// <summary>
  /// ShurikenClientの資料管理クラス
  /// </summary>
  public class ShurikenClientDocument : System.ICloneable
  {
    /// <summary>
    /// 資料の初期リビジョン値を表します。この値は0です。
    /// </summary>
    private const int NOT_RECEIVED_REVISION = 0;

    #region Public Property
    /// <summary>
    /// ホストで使用されている資料名を取得、または設定します。
    /// </summary>
    public string OriginalFileName { get; set; }

    /// <summary>
    /// 資料の識別子を取得、または設定します。
    /// </summary>
    public string Identifier { get; set; }

    /// <summary>
    /// ホストの資料のリビジョンを取得、または設定します。
    /// </summary>
    public int HostRevision { get; set; }

    /// <summary>
    /// クライアントの資料のリビジョンを取得、または設定します。
    /// </summary>
    public int ClientRevision { get; set; }

    /// <summary>
    /// 資料が受信されているかを取得、または設定（受信状態の設定）します。
    /// </summary>
    public bool IsReceived { get; set; }

    /// <summary>
    /// 資料を受信中かを取得するか設定（受信状態の設定）します。
    /// </summary>
    public bool IsReceiving { get; set; }

    /// <summary>
    /// 資料が受信済みでも受信中でもなく、削除されていない場合、trueを取得します。
    /// </summary>
    public bool CanRequest { get => !IsReceived && !IsRemoved && !IsReceiving; }

    /// <summary>
    /// 削除状態を取得、または設定します。trueならば削除されています。
    /// </summary>
    public bool IsRemoved { get; set; }

    /// <summary>
    /// 資料が削除されていなければtrue、削除されていればfalseを取得します。
    /// </summary>
    public bool IsNotRemoved { get => !IsRemoved; }

    /// <summary>
    /// 資料にアップデートがあればtrueを取得します。
    /// </summary>
    public bool HaveUpdate { get => HostRevision > ClientRevision && IsReceived; }

    /// <summary>
    /// 資料が受信されている場合、最新の資料のパスを取得、または設定します。
    /// </summary>
    public string LatestFilePath { get; set; } = null;

    /// <summary>
    /// 資料のアイコン画像を取得、または設定（アイコンがない場合に作成）します。
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public BitmapSource FileIcon
    {
      get
      {
        // If CreateIcon returns null, the field stays null and the next read tries to build the
        // icon again.
        if (_FileIcon == null)
        {
          _FileIcon = CreateIcon();
        }

        return _FileIcon;
      }

      set
      {
        _FileIcon = value;
      }
    }
    #endregion|Public Property|

    #region Private Property
    /// <summary>
    /// 資料のアイコンを格納する変数を表します。
    /// </summary>
    private BitmapSource _FileIcon = null;

    /// <summary>
    /// 資料のファイル名を取得します。
    /// </summary>
    public string FileName
    {
      get
      {

        // Before any Receive the host's name is shown; afterwards it is the received file's name,
        // so "dir/a_2.pdf" gives "a_2.pdf".
        if ( LatestFilePath == null ) { return OriginalFileName; }
        else { return Path.GetFileName(LatestFilePath); }
      }
    }
    #endregion|Private Property|

    #region Constructer
    /// <summary>
    /// デフォルトコンストラクタ
    /// </summary>
    public ShurikenClientDocument()
    {

    }

    /// <summary>
    /// 指定したファイル名、識別子、リビジョンを指定して、ShurikenClientDocumentクラスの初期化します。
    /// </summary>
    /// <param name="fileName">資料名</param>
    /// <param name="identifier">識別子</param>
    /// <param name="revision">リビジョン</param>
    public ShurikenClientDocument( string fileName, string identifier, int revision )
    {
      this.OriginalFileName = fileName;
      this.Identifier = identifier;
      this.HostRevision = revision;
      this.IsReceiving = false;
      this.IsReceived = false;
      this.IsRemoved = false;
      // Starting at 0 does not make HaveUpdate true, because HaveUpdate also requires IsReceived.
      this.ClientRevision = NOT_RECEIVED_REVISION;
      this.FileIcon = null;
    }
    #endregion
    
    #region Method
    /// <summary>
    /// 資料ファイルが存在するかを返します。
    /// </summary>
    /// <returns>存在している場合はtrue、存在していない場合はfalse</returns>
    public bool Exist()
    {      
      // File.Exists returns false for a null path, so this is false until Receive sets
      // LatestFilePath.
      return File.Exists(this.LatestFilePath);
    }

    /// <summary>
    /// 資料を要求します。要求するとReceivingが有効になります。
    /// </summary>
    public void Request()
    {
      //要求中のフラグをtrueに設定
      IsReceiving = true;

      // 別スレッドで作成し実行
      System.Threading.Thread th = new System.Threading.Thread(() =>
      {
        // This runs after Request has returned, and IsReceiving is already true, so CanRequest
        // stays false until Receive, ReceiveFailure or Cancel clears it.
        ShurikenClientCpcp sender = ShurikenClientCpcp.GetInstance();
        sender.SendReqDocument( this.Identifier );
      });
      th.Start();
    }
    
    /// <summary>
    /// 資料を受信済みとし、資料ファイルのパスとリビジョンを設定します。
    /// </summary>
    public void Receive( string filePath, int revision )
    {
      //資料ファイルのパスをセット
      this.LatestFilePath = filePath;

      //資料のリビジョンをセット
      this.ClientRevision = revision;

      //受信中のフラグをfalseに
      this.IsReceiving = false;

      //資料を受信済みフラグをtrueに
      this.IsReceived = true;
    }
    
    /// <summary>
    /// 資料の受信に失敗したことを通知します。
    /// </summary>
    public void ReceiveFailure()
    {
      //受信中のフラグをfalseに
      this.IsReceiving = false;
    }
    
    /// <summary>
    /// 資料の要求をキャンセルします。
    /// </summary>
    public void Cancel()
    {
      // A Cancel with no request in flight sends nothing; because the flag is cleared before the
      // thread starts, a repeated Cancel also returns here.
      if (!IsReceiving)
      {
        return;
      }

      this.IsReceiving = false;

      // 別スレッドで作成し実行
      System.Threading.Thread th = new System.Threading.Thread(() =>
      {
        ShurikenClientCpcp sender = ShurikenClientCpcp.GetInstance();
        sender.SendCancelDocument(this.Identifier);
      });
      th.Start();
    }

    /// <summary>
    /// 資料の更新を行います。ホストの資料のリビジョンを更新します。
    /// </summary>
    /// <param name="revision">リビジョン</param>
    public void Update( int revision )
    {
      // After Receive(path, 3), Update(4) makes HaveUpdate true until Receive is called again with
      // revision 4; IsReceived stays true, so CanRequest remains false.
      this.HostRevision = revision;
    }

    public void Remove()
    {
      // Only the flag changes: CanRequest becomes false, while IsReceived and LatestFilePath keep
      // their values.
      IsRemoved = true;
    }

    /// <summary>
    /// 指定したShurikenClientDocumentが、現在のShurikenClientDocumentと同じか比較する。同等である場合はtrueを返します。
    /// </summary>
    /// <param name="doc">比較対象のShurikenClientDocument</param>
    /// <returns>同じ場合はtrue、同じでない場合はfalse</returns>
    public bool Equals( ShurikenClientDocument doc )
    {
      // Equality uses Identifier alone, so two documents with the same identifier but different
      // revisions or paths compare equal.
      return (doc != null && this.Identifier == doc.Identifier);
    }

    /// <summary>
    /// アイコンを作成します。
    /// </summary>
    /// <returns>アイコンイメージ（作成に失敗した場合はnull）</returns>
    private BitmapSource CreateIcon()
    {
      // アイコン生成の元となるファイル名が無ければnull
      if (this.OriginalFileName == null)
      {
        // Returning null leaves _FileIcon empty, so every FileIcon read repeats this check.
        return null;
      }

      BitmapSource icon = null;

      //ファイルの拡張子からアイコンを作成する
      icon = MIMETypes.getFileIconImage(this.OriginalFileName, MIMETypes.ICON_SIZE.PIXELS_48, false);

      if ( icon == null )
      {
        // A failed lookup is only logged; the caller receives null.
        ShurikenClientApp.Log(Log.LogLevel.Debug, "DocWin", "Cannot create the icon of " + this.OriginalFileName );
      }

      return icon;
    }

    /// <summary>
    /// Cloneメソッドを実装し、複製を生成します。
    /// </summary>
    /// <returns>複製した値</returns>
    public object Clone()
    {
      // The constructor resets IsReceiving to false and the icon to null, so the copy is never
      // receiving and builds its own icon when first read.
      return new ShurikenClientDocument(this.OriginalFileName, this.Identifier, this.HostRevision)
      {
        ClientRevision = this.ClientRevision,
        LatestFilePath = (string)this.LatestFilePath?.Clone(),
        IsReceived = this.IsReceived,
        IsRemoved = this.IsRemoved
      };
    }
    #endregion
  }
}
