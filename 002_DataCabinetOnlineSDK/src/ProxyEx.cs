using System;
using System.Net;

namespace DataCabinetOnlineSDK
{
    /// <summary>プロキシ設定に使用するパラメータを定義したクラスです。</summary>
    public class ProxyEx : WebProxy
    {
        /// <summary>
        /// [取得・設定]システム側のプロキシ設定を参照するかどうか
        /// </summary>
        /// <value>
        /// システム側のプロキシ設定を参照するかどうかを取得・設定します。
        /// </value>
        public bool UseSystemProxy { get; set; }

        /// <summary>
        /// [取得・設定]プロキシ認証用ユーザ名
        /// </summary>
        /// <value>
        /// プロキシに与える認証用ユーザ名を取得・設定します。
        /// </value>
        public string ProxyUser { get; set; }

        /// <summary>
        /// [取得・設定]プロキシ認証用パスワード
        /// </summary>
        /// <value>
        /// プロキシに与える認証用パスワードを取得・設定します
        /// </value>
        public string ProxyPassword { get; set; }

        /// <summary>
        /// [取得・設定]プロキシサーバのURI
        /// </summary>
        /// <value>
        /// プロキシサーバのURIを取得・設定します。
        /// </value>
        public string ProxyServer { get; set; }

        /// <summary>システムのプロキシ情報を使用するかどうかを指定して ProxyEx クラスのインスタンスを初期化します。</summary>
        /// <param name="useSystemProxy">システムのプロキシ情報を使用するかどうか</param>
        public ProxyEx(bool useSystemProxy)
        { //システムのプロキシ情報を使用するかどうかを指定して、ProxyEx クラスのインスタンスを初期化します。
            // Only the flag is stored; no address or credentials are set, so ProxyServer,
            // ProxyUser and ProxyPassword stay null until assigned.
            UseSystemProxy = useSystemProxy;
        }

        /// <summary>初期化処理を行います。</summary>
        public ProxyEx()
            : this(true)
        {
        }

        /// <summary>新しい ProxyEx クラスのインスタンスを初期化します。 </summary>
        /// <param name="address">プロキシサーバーのURI/IPアドレス</param>
        public ProxyEx(string address)
            : base(address)
        {
            //呼び出し側から渡されたアドレスのnull判定
            if (address == null)
            {
                // The base constructor has already run with the null address before this check, so
                // the exception comes from here only if the base accepted null.
                throw new ArgumentNullException();
            }
            //引数はServerプロパティに保管
            ProxyServer = address;
        }
    }
}
