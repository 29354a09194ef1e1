/*
 * Turns the integer result of an API call into a ResCode member, and then into a display string.
 * getResCode is a fixed switch from each listed integer to the enum member with the same numeric
 * value, and any unlisted integer becomes RE_ETC. ToMessage then picks a string from
 * LibLanguage.Properties.LanguageData for that member. As the class example shows, callers run
 * getResCode first and pass its result to ToMessage. Neither method keeps state: both are static
 * and depend only on their argument and the resource strings.
 */
namespace DataCabinetOnlineSDK
{
    /// <summary>DataCabinetOnlineの処理結果を定義した静的クラスです。</summary>
    /// <remarks>DataCabinetOnlineMSのAPI関連の処理結果を共通で使用するためのクラスです。</remarks>
    /// <example>処理結果がエラーか判定するサンプルです。
    /// <code>
    /// DcoResponse.ResCode ercode;
    /// int rescode = _api.gtDirData(pathName,json);   //該当サーバーのapiが実行されます。
    /// ercode = DcoResponse.getResCode(rescode);   // 状態をResCode列挙型に変換
    ///
    /// //ERROR
    /// //次の処理を行います。
    /// if (rescode != 1 &amp;&amp; rescode != 0)
    /// {
    /// 	//runApi()は、int結果コードを返します。
    /// }
    /// //文字列に変換
    /// string msg = DcoResponse.ToMessage(ercode);
    /// Console.WriteLine("処理結果：" + ercode + "：" + msg);
    /// </code>
    /// </example>
    public static class DcoResponse
    {
        //レスポンスのエラーコードから、ResCodeに変換する
        
        /// <summary>int型のエラーコードを、DcoResponse.ResCodeに変換します。</summary>
        /// <param name="code">DcoResponse.ResCode以外の場合は、DcoResponse.ResCode.RE_ETCに変換されます。</param>
        public static ResCode getResCode(int code){
            // No initial value is needed, because the switch below has a default branch, so every
            // path assigns ercode before the return.
            ResCode ercode;

            // Each case maps the integer to the ResCode member whose declared value is the same
            // number, so a listed code gives the same member a cast would. An unlisted code gives
            // RE_ETC rather than an out-of-range enum value. A member added to ResCode without a
            // matching case here comes back as RE_ETC.
            switch (code)
            {
                // Zero is the only input that yields SUCCESS; the client-side codes -1 to -5 give
                // their own members.
                case 0:
                    ercode = ResCode.SUCCESS;
                    break;
                case -1:
                    // A negative value outside the listed cases, such as -6, matches no case and
                    // falls to the default RE_ETC, not to E_SYSTEM.
                    ercode = ResCode.E_SYSTEM;
                    break;
                case -2:
                    ercode = ResCode.E_CONNECTION;
                    break;
                case -3:
                    // E_CANCELLDED is returned here, but ToMessage has no case for it, so its
                    // message is the E_SYSTEM text.
                    ercode = ResCode.E_CANCELLDED;
                    break;
                case -4:
                    // E_PROGRESS likewise has no case in ToMessage and is shown with the E_SYSTEM
                    // text.
                    ercode = ResCode.E_PROGRESS;
                    break;
                case -5:
                    ercode = ResCode.E_SEVER_MAINTENANCE;
                    break;
                case 40000:
                    // 40000 is listed even though the default branch returns the same member.
                    // Codes such as 40017 or 50000 also end up as RE_ETC, so after conversion a
                    // caller cannot tell an explicit 40000 from an unknown code.
                    ercode = ResCode.RE_ETC;
                    break;
                case 40001:
                    // The cases here follow numeric order, while the enum declares RE_PARAM after
                    // RE_OBJECT. Order has no effect in either place because every enum value is
                    // explicit.
                    ercode = ResCode.RE_PARAM;
                    break;
                case 40002:
                    ercode = ResCode.RE_HTTPMETHOD;
                    break;
                case 40003:
                    ercode = ResCode.RE_OBJECT;
                    break;
                case 40004:
                    ercode = ResCode.RE_OBJECTLOCK;
                    break;
                case 40005:
                    ercode = ResCode.RE_OBJECT_OVERLAP;
                    break;
                case 40006:
                    ercode = ResCode.RE_OBJECT_ADMIN;
                    break;
                case 40007:
                    ercode = ResCode.RE_DB_ACCESS;
                    break;
                case 40008:
                    ercode = ResCode.RE_OBJECT_MAX;
                    break;
                case 40009:
                    ercode = ResCode.RE_CAPACITY_MAX;
                    break;
                case 40010:
                    ercode = ResCode.RE_OPTION_PARAM;
                    break;
                case 40011:
                    ercode = ResCode.RE_LICENSE;
                    break;
                case 40012:
                    ercode = ResCode.RE_LOGINAUTH;
                    break;
                case 40013:
                    ercode = ResCode.RE_PATHLEN_MAX;
                    break;
                case 40014:
                    ercode = ResCode.RE_OBJNAMELEN_MAX;
                    break;
                case 40015:
                    ercode = ResCode.RE_AUTH_PARAM;
                    break;
                case 40016:
                    ercode = ResCode.RE_TENANT_OBJMAX;
                    break;
                case 40101:
                    // This second block begins at 40101, so 40017 through 40100 have no case and
                    // give RE_ETC.
                    ercode = ResCode.RE_USER_LOCK;
                    break;
                case 40102:
                    ercode = ResCode.RE_VERSION_OLD;
                    break;
                case 42001:
                    // Only the exact numbers listed are recognised in these sparse ranges; for
                    // example, 42004, 42203 or 47003 gives RE_ETC.
                    ercode = ResCode.RE_ITEMNAME_SUPPRESSION;
                    break;
                case 42002:
                    ercode = ResCode.RE_FILESIZE;
                    break;
                case 42003:
                    ercode = ResCode.RE_VIRUS;
                    break;
                case 42201:
                    ercode = ResCode.RE_SIZE;
                    break;
                case 42202:
                    ercode = ResCode.RE_THUMBNAIL_CREATE;
                    break;
                case 43201:
                    ercode = ResCode.RE_FID_NOTFOUND;
                    break;
                case 47001:
                    ercode = ResCode.RE_MODE_NOTFOUND;
                    break;
                case 47002:
                    ercode = ResCode.RE_GROUP_NOTFOUND;
                    break;
                case 49996:
                    // 49996 to 49999 are the highest recognised codes, so 49995 and 50000 both
                    // give RE_ETC.
                    ercode = ResCode.RE_SESSION;
                    break;
                case 49997:
                    ercode = ResCode.RE_SESSION_TIMEOUT;
                    break;
                case 49998:
                    ercode = ResCode.RE_INSIDE_EXCEPTION;
                    break;
                case 49999:
                    ercode = ResCode.RE_PUBLIC_EXCEPTION;
                    break;
                default:
                    // This branch is reached by every integer not listed above, negative or
                    // positive, including int.MinValue and int.MaxValue. No input throws.
                    ercode = ResCode.RE_ETC;
                    break;
            }
            // The result is always a named ResCode member, so passing it to ToMessage reaches a
            // named case, except for E_CANCELLDED and E_PROGRESS.
            return ercode;

        }
        
        /// <summary>DcoResponse.ResCodeのエラーをメッセージに変換する</summary>
        public static string ToMessage(ResCode e)
        {
            // A ResCode made by casting an arbitrary integer, rather than through getResCode, can
            // hold a value with no named member, and such a value takes the default branch here.
            switch (e) {
                // The case order differs from getResCode and from the enum declaration. An enum
                // switch matches by value, so reordering these lines does not change any result.
                case ResCode.SUCCESS : return LibLanguage.Properties.LanguageData.ST_E_SUCCESS;
                case ResCode.E_SYSTEM : return LibLanguage.Properties.LanguageData.ST_E_SYSTEM;
                case ResCode.E_CONNECTION : return LibLanguage.Properties.LanguageData.ST_E_CONNECTION;
                // Each named case returns the LanguageData property whose name is ST_ plus the
                // member name. A new ResCode member therefore needs both a resource property and a
                // case here; without the case it gets the E_SYSTEM text.
                case ResCode.E_SEVER_MAINTENANCE : return LibLanguage.Properties.LanguageData.ST_E_SEVER_MAINTENANCE;
                case ResCode.RE_ETC : return LibLanguage.Properties.LanguageData.ST_RE_ETC;
                case ResCode.RE_HTTPMETHOD : return LibLanguage.Properties.LanguageData.ST_RE_HTTPMETHOD;
                case ResCode.RE_OBJECT : return LibLanguage.Properties.LanguageData.ST_RE_OBJECT;
                case ResCode.RE_PARAM : return LibLanguage.Properties.LanguageData.ST_RE_PARAM;
                case ResCode.RE_OBJECTLOCK : return LibLanguage.Properties.LanguageData.ST_RE_OBJECTLOCK;
                case ResCode.RE_OBJECT_OVERLAP : return LibLanguage.Properties.LanguageData.ST_RE_OBJECT_OVERLAP;
                case ResCode.RE_OBJECT_ADMIN : return LibLanguage.Properties.LanguageData.ST_RE_OBJECT_ADMIN;
                case ResCode.RE_DB_ACCESS : return LibLanguage.Properties.LanguageData.ST_RE_DB_ACCESS;
                case ResCode.RE_OBJECT_MAX : return LibLanguage.Properties.LanguageData.ST_RE_OBJECT_MAX;
                case ResCode.RE_CAPACITY_MAX : return LibLanguage.Properties.LanguageData.ST_RE_CAPACITY_MAX;
                case ResCode.RE_OPTION_PARAM : return LibLanguage.Properties.LanguageData.ST_RE_OPTION_PARAM;
                case ResCode.RE_LICENSE : return LibLanguage.Properties.LanguageData.ST_RE_LICENSE;
                case ResCode.RE_LOGINAUTH : return LibLanguage.Properties.LanguageData.ST_RE_LOGINAUTH;
                case ResCode.RE_PATHLEN_MAX : return LibLanguage.Properties.LanguageData.ST_RE_PATHLEN_MAX;
                case ResCode.RE_OBJNAMELEN_MAX : return LibLanguage.Properties.LanguageData.ST_RE_OBJNAMELEN_MAX;
                case ResCode.RE_AUTH_PARAM : return LibLanguage.Properties.LanguageData.ST_RE_AUTH_PARAM;
                case ResCode.RE_TENANT_OBJMAX : return LibLanguage.Properties.LanguageData.ST_RE_TENANT_OBJMAX;
                case ResCode.RE_USER_LOCK : return LibLanguage.Properties.LanguageData.ST_RE_USER_LOCK;
                case ResCode.RE_VERSION_OLD : return LibLanguage.Properties.LanguageData.ST_RE_VERSION_OLD;
                // This case and the few below follow no numeric or declaration order; each is
                // matched independently by value.
                case ResCode.RE_ITEMNAME_SUPPRESSION : return LibLanguage.Properties.LanguageData.ST_RE_ITEMNAME_SUPPRESSION;
                case ResCode.RE_FILESIZE : return LibLanguage.Properties.LanguageData.ST_RE_FILESIZE;
                case ResCode.RE_VIRUS : return LibLanguage.Properties.LanguageData.ST_RE_VIRUS;
                case ResCode.RE_SIZE : return LibLanguage.Properties.LanguageData.ST_RE_SIZE;
                case ResCode.RE_THUMBNAIL_CREATE : return LibLanguage.Properties.LanguageData.ST_RE_THUMBNAIL_CREATE;
                case ResCode.RE_FID_NOTFOUND : return LibLanguage.Properties.LanguageData.ST_RE_FID_NOTFOUND;
                case ResCode.RE_SESSION : return LibLanguage.Properties.LanguageData.ST_RE_SESSION;
                case ResCode.RE_SESSION_TIMEOUT : return LibLanguage.Properties.LanguageData.ST_RE_SESSION_TIMEOUT;
                case ResCode.RE_INSIDE_EXCEPTION : return LibLanguage.Properties.LanguageData.ST_RE_INSIDE_EXCEPTION;
                case ResCode.RE_PUBLIC_EXCEPTION : return LibLanguage.Properties.LanguageData.ST_RE_PUBLIC_EXCEPTION;
                case ResCode.RE_MODE_NOTFOUND : return LibLanguage.Properties.LanguageData.ST_RE_MODE_NOTFOUND;
                case ResCode.RE_GROUP_NOTFOUND : return LibLanguage.Properties.LanguageData.ST_RE_GROUP_NOTFOUND;
                // This branch is reached by E_CANCELLDED, E_PROGRESS and any unnamed value. All of
                // them share the E_SYSTEM message, so only the ResCode itself tells them apart
                // from E_SYSTEM.
                default : return LibLanguage.Properties.LanguageData.ST_E_SYSTEM;
            }
        }
        
        /// <summary>API処理結果を定義した列挙型です。</summary>
        /// <remarks>DataCabinetOnlineのUI上に表示するメッセージとそれぞれ対応させています。</remarks>
        public enum ResCode : int
        {
            /// <summary>成功</summary>
            SUCCESS = 0,

            /// <summary>システムエラー</summary>
            E_SYSTEM = -1,

            /// <summary>通信接続失敗</summary>
            E_CONNECTION = -2,

            /// <summary>処理をキャンセルした</summary>
            E_CANCELLDED = -3,

            /// <summary>実行中</summary>
            E_PROGRESS = -4,

            /// <summary>サーバーメンテナンス中のエラー</summary>
            E_SEVER_MAINTENANCE = -5,

            /// <summary>明示されてない想定外のAPIエラーだった場合</summary>
            RE_ETC = 40000,

            /// <summary>許可されてないHttpメソッドでアクセスした場合</summary>
            RE_HTTPMETHOD = 40002,

            /// <summary>ファイル（ディレクトリ）がない</summary>
            RE_OBJECT = 40003,

            /// <summary>パラメーターエラー</summary>
            RE_PARAM = 40001,

            /// <summary>他のユーザーが操作更新中</summary>
            RE_OBJECTLOCK = 40004,

            /// <summary>すでに同名のオブジェクトが存在する（ファイル（ディレクトリ）重複）</summary>
            RE_OBJECT_OVERLAP = 40005,

            /// <summary>リソースが管理者権限で更新作成されている（ユーザーによるリソースの更新作成不能）</summary>
            RE_OBJECT_ADMIN = 40006,

            /// <summary>DBアクセスエラー</summary>
            RE_DB_ACCESS = 40007,

            /// <summary>ファイル（ディレクトリ）可能数MAX</summary>
            RE_OBJECT_MAX = 40008,

            /// <summary>ファイルの容量Max</summary>
            RE_CAPACITY_MAX = 40009,

            /// <summary>オプションパラメータ以外のパラメータ不良</summary>
            RE_OPTION_PARAM = 40010,

            /// <summary>ライセンスエラー</summary>
            RE_LICENSE = 40011,

            /// <summary>ログインエラー</summary>
            RE_LOGINAUTH = 40012,

            /// <summary>パス長が最大の1024がオーバー</summary>
            RE_PATHLEN_MAX = 40013,

            /// <summary>項目名がUtf-8 51バイトオーバー</summary>
            RE_OBJNAMELEN_MAX = 40014,

            /// <summary>認証パラメータ不良</summary>
            RE_AUTH_PARAM = 40015,

            /// <summary>利用テナント内の総オブジェクト数がテナントの契約で取得している最大可能オブジェクト数MAX</summary>
            RE_TENANT_OBJMAX = 40016,

            /// <summary>セッションが切れている</summary>
            RE_SESSION = 49996,

            /// <summary>セッションがタイムアウト</summary>
            RE_SESSION_TIMEOUT = 49997,

            /// <summary>SDK内部の例外</summary>
            RE_INSIDE_EXCEPTION = 49998,

            /// <summary>DataCabinetOnline内部の例外（アプリケーション上のエラー等）</summary>
            RE_PUBLIC_EXCEPTION = 49999,

            /// <summary>ユーザーが多重ログインによる仮コード取得時ロック中にアクセスした場合</summary>
            RE_USER_LOCK = 40101,

            /// <summary>クライアントのバージョンが古い</summary>
            RE_VERSION_OLD = 40102,

            /// <summary>外字文字エラー</summary>
            RE_ITEMNAME_SUPPRESSION = 42001,

            /// <summary>対象の契約が可能なファイルサイズをオーバーしている</summary>
            RE_FILESIZE = 42002,

            /// <summary>ウイルスファイルエラー</summary>
            RE_VIRUS = 42003,

            /// <summary>
            /// Members are not declared in numeric order; for example, this 47001 member sits
            /// between 42003 and 42201. Only the explicit values matter for casts and for the
            /// switches in getResCode and ToMessage. This member has a case in both methods, and
            /// its message comes from ST_RE_MODE_NOTFOUND.
            /// </summary>
            RE_MODE_NOTFOUND = 47001,

            /// <summary>
            /// Like the member above, this one has a case for 47002 in getResCode, and ToMessage
            /// returns ST_RE_GROUP_NOTFOUND for it.
            /// </summary>
            RE_GROUP_NOTFOUND = 47002,

            /// <summary>RE_FILESIZE対策として外字文字NG原因でUTF-8で保存されているファイルがありUTF-16に変換できずに異常終了</summary>
            RE_SIZE = 42201,

            /// <summary>サムネイルの作成エラー</summary>
            RE_THUMBNAIL_CREATE = 42202,

            /// <summary>同じFIDがサーバーに存在しない</summary>
            RE_FID_NOTFOUND = 43201,
        }
    }
}
