/*
 * Declares P/Invoke bindings to LKC2.dll along with the status codes its functions return. Success
 * codes count up from 1001 and error codes count up from 2001. The window code compares return
 * values against these constants. String keys are marshalled as UTF-16, while LKC_Initiate uses
 * CharSet.Ansi, so its char argument is passed as a single byte.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Shuriken
{
    // License Check library class for C#
    internal class LKC2
    {
        //グローバルコード
        private const int LKC_RESULT                = 1000;

        //正常終了
        public const int LKC_S_OK                   = LKC_RESULT+1;

        //正版として登録された
        public const int LKC_S_PURCHASED            = LKC_RESULT+2;

        //評価用として登録された
        public const int LKC_S_EVALUATION           = LKC_RESULT+3;

        //正常期限がきれている
        public const int LKC_S_EXPIRED              = LKC_RESULT+4;

        //エラー
        private const int LKC_ERROR                 = 2000;

        //メモリ確保に失敗した
        public const int LKC_E_NO_MEMORY            = LKC_ERROR+1;

        //引数が不正
        public const int LKC_E_INVALID_PARAMS       = LKC_ERROR+2;

        //書き込み権限なし
        public const int LKC_E_NO_PERMISSION        = LKC_ERROR+3;

        //キーが登録されていない
        public const int LKC_E_NO_REGISTERED_KEY    = LKC_ERROR+4;

        //無効なキー
        public const int LKC_E_KEY_INVALID          = LKC_ERROR+5;

        //既に評価中
        public const int LKC_E_ALREADY_IN_EVALUATION = LKC_ERROR+6;

        //TouchDisplayLinkの評価版用ライセンスキー.
        public const string LKC_LICENSE_TDL_EVALUATION_KEY = "9999-999999-99999999";

        //登録ライセンスの正当性をチェックする
        [DllImport(@"LKC2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LKC_Check();

        /// <summary>
        /// Takes a pointer to a pointer to int, so callers must use an unsafe context.
        /// </summary>
        [DllImport(@"LKC2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void LKC_Format(int** ppiLength);

        /// <summary>
        /// Returns one of the LKC status codes; the license dialog accepts only LKC_S_PURCHASED and
        /// LKC_S_EVALUATION.
        /// </summary>
        [DllImport("LKC2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LKC_Register(string szKey);
        /// <summary>
        /// This attribute binds to LKC_Start below, because the blank line between them does not
        /// detach it; the license dialog calls it after an evaluation key registers.
        /// </summary>
        [DllImport(@"LKC2.dll", CallingConvention = CallingConvention.Cdecl)]

        public static extern int LKC_Start();
        //キー情報をバリデートする
        [DllImport("LKC2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LKC_Validate(string szKey, ref int piLicenses, ref char pcType);
        /// <summary>
        /// Works like LKC_Validate with one more by-reference char, productType; under
        /// CharSet.Unicode each char is marshalled as two bytes.
        /// </summary>
        [DllImport("LKC2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LKC_ValidateEx(string szKey, ref int piLicenses, ref char pcType, ref char productType);

        //ライセンス初期化
        [DllImport(@"LKC2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void LKC_Initiate(char programMode);

        //ライセンス解除（拡張機能のアンインストール時に使用。エアシャッフルHD、トウカMVも同様）
        [DllImport(@"LKC2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int LKC_UnRegister();

        //ライセンスキー取得
        [DllImport(@"LKC2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LKC_GetKeyString(StringBuilder szKey);
    }
}
