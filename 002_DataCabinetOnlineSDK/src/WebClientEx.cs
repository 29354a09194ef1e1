using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System;

namespace DataCabinetOnlineSDK
{
	/// <summary>
	/// サーバーから応答を受け取る機能を提供する拡張パラメータを定義したクラスです。
	/// </summary>
    class WebClientEx : WebClient
    {
        #region private変数
		/// <summary>
        /// リダイレクト用パラメータ
        /// </summary>
        private bool autoRedirect;

        /// <summary>
        /// 応答
        /// </summary>
        public WebResponse Response;

		 /// <summary>
        /// クッキー情報
        /// </summary>
        private CookieContainer cookieContainer;
        #endregion

        #region public変数
        /// <summary>
        /// クッキー情報プロパティ
        /// </summary>
        public CookieContainer CookieContainer
        {
            // The same container object is handed to every request, so cookies set by one response
            // are sent with the following requests of this client.
            get { return cookieContainer; }
            set { cookieContainer = value; }
        }
        #endregion

        #region Method
        /// <summary>
        /// 指定した URI からクッキー情報とリダイレクト情報を取得するための WebRequest を返却
        /// </summary>
        /// <param name="uri">クッキー情報とリダイレクト情報の取得元のリソースURI</param>
        /// <returns>指定された URI に関連付けられている WebRequest インスタンス</returns>
        protected override WebRequest GetWebRequest(Uri uri)
        {
            // The base request carries the client's headers, credentials and proxy; only cookie
            // and redirect settings are layered on top.
            WebRequest webRequest = base.GetWebRequest(uri);

            // http通信ならクッキー情報とリダイレクト情報を設定する
            HttpWebRequest httpWebRequest = webRequest as HttpWebRequest;
            // This replaces the process-wide certificate callback on ServicePointManager, so it
            // affects every HTTPS connection in the process, not only this client's requests, and
            // it runs on each request even for non-HTTP schemes.
            SSLInvalid();
            // Non-HTTP requests such as file URIs come back unchanged, without cookies or redirect
            // settings.
            if (httpWebRequest != null)
            {
                httpWebRequest.CookieContainer = this.cookieContainer;
                // autoRedirect is never assigned in this class, so it keeps its default of false
                // and redirects are returned to the caller instead of followed.
                httpWebRequest.AllowAutoRedirect = this.autoRedirect;
            }

            return webRequest;

        }

        /// <summary>
        /// 応答を返すメソッドを定義(オーバーライド) 
        /// </summary>
        /// <param name="request">WebRequestオブジェクト</param>
        /// <returns>リソースからの WebResponse 応答</returns>
        protected override WebResponse GetWebResponse(WebRequest request)
        {
            //requestをHttpWebRequestに型変換
            HttpWebRequest httpWebRequest = (HttpWebRequest)request;

                try
                {
                    // The cast above throws InvalidCastException for a non-HTTP request before
                    // this try block is reached.
                    this.Response = base.GetWebResponse(httpWebRequest);
                }
                catch (Exception)
                {
                    // A failed request leaves Response as null rather than the previous response,
                    // so a stale value is never left behind; the exception reaches the caller.
                    this.Response = null;
                    throw;
                }

            return this.Response;
        }


        /// <summary>
        /// 応答を返すメソッドを定義(オーバーライド) 
        /// </summary> 
        /// <param name="request">WebRequestオブジェクト</param>
        /// <param name="result">応答の IAsyncResult</param>
        /// <returns>リソースからの WebResponse 応答</returns>
        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            //requestをHttpWebRequestに型変換
            HttpWebRequest httpWebRequest = (HttpWebRequest)request;

                try
                {
                    // The async result is completed by the base class.
                    this.Response = base.GetWebResponse(httpWebRequest, result);
                }
                catch (Exception)
                {
                    // Its exceptions propagate to the caller.
                    this.Response = null;
                    throw;
                }

            return this.Response;
        }

        /// <summary>
        /// SSL証明書の検証コールバックを設定する
        /// </summary>
        public static void SSLInvalid()
        {
            // Assigning replaces any callback set elsewhere in the process instead of chaining to
            // it.
            ServicePointManager.ServerCertificateValidationCallback =
                    RemoteCertificateValidationCallback;
        }

        /// <summary>
        /// サーバーの認証チェック
        /// RemoteCertificateValidationCallback 用のメソッド。 
        /// 証明書の検証でエラーが無い場合のみSSL通信を許可する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns>検証エラーが無ければtrue</returns>
        private static bool RemoteCertificateValidationCallback(
            Object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // Any policy error, such as a name mismatch, an untrusted chain or a missing
            // certificate, makes the handshake fail; no exception is made for self-signed
            // certificates.
            return (sslPolicyErrors == SslPolicyErrors.None);
        }
        #endregion
    }
}
