using System.Text;
using System.Runtime.InteropServices;

namespace ShurikenClient
{
	/// <summary>
	/// ロックの判定を行う
	/// </summary>
	class LKC
	{
		/// <summary>
		///  ライセンス判定の結果
		///  検証を行った結果このキーが有効だった場合の値
		/// </summary>
		const int LKC_RESULT = 1000;
		/// <summary>
		/// ユーザーが正式（永続）ライセンスを購入ているが、リgストレーションはまだ行っていない状態
		/// </summary>
		public const int LKC_S_OK = (LKC_RESULT + 1);
		/// <summary>
		/// ユーザー正式（永続）ライセンスを購入しており、リgストレーションを済ませた状態
		/// </summary>
		public const int LKC_S_PURCHASED = (LKC_RESULT + 2);
		/// <summary>
		/// ユーザーが試用版ライセンスを購入ているが、リgストレーションはまだ行っていない状態
		/// </summary>
		public const int LKC_S_EVALUATION = (LKC_RESULT + 3);
		/// <summary>
		/// 使用期間が切れた場合の値
		/// </summary>
		public const int LKC_S_EXPIRED = (LKC_RESULT + 4);

		/// <summary>
		/// エラー時の値
		/// </summary>
		const int LKC_ERROR = (LKC_RESULT * 2);
		/// <summary>
		/// メモリー空間の確保が行われていない状態
		/// </summary>
		public const int LKC_E_NO_MEMORY = (LKC_ERROR + 1);
		/// <summary>
		/// パラメタか規定以外の場合の値
		/// </summary>
		public const int LKC_E_INVALID_PARAMS = (LKC_ERROR + 2);
		/// <summary>
		/// iniファイルの読み書きに失敗した場合の値
		/// </summary>
		public const int LKC_E_NO_PERMISSION = (LKC_ERROR + 3);
		/// <summary>
		/// キーが登録されていないまたはキーがみつからない     ini(レジストリ)のlicensekeyに値が設定されていない
		/// </summary>
		public const int LKC_E_NO_REGISTERED_KEY = (LKC_ERROR + 4);
		/// <summary>
		/// LicenseKeyに問題がある場合の値
		/// </summary>
		public const int LKC_E_KEY_INVALID = (LKC_ERROR + 5);
		/// <summary>
		/// 試用版ライセンスの使用期限内
		/// </summary>
		public const int LKC_E_ALREADY_IN_EVALUATION = (LKC_ERROR + 6);
		
		/// <summary>
		/// ライセンス判定関数
		/// </summary>
		/// <returns>エラーの場合	0以下</returns>
		[DllImport("LKC.dll", EntryPoint = "LKC_Check", CallingConvention = CallingConvention.Cdecl)]
		public static extern int LKC_Check();

		/// <summary>
		/// 判定に必要な領域を確保する 
		/// </summary>
		/// <returns>成功の場合 LKC_S_OK</returns>
		[DllImport("LKC.dll", EntryPoint = "LKC_Start", CallingConvention = CallingConvention.Cdecl)]
		public static extern int LKC_Start();

		/// <summary>
		/// キーを検証を行う
		/// </summary>
		/// <param name="szKey">検証を行なうキー</param>
		/// <param name="piLicenses">検証を行なうライセンス数</param>
		/// <param name="pcType">有効期限の判定('M',日)</param>
		/// <returns>成功の場合 LKC_S_PURCHASED</returns>
		[DllImport("LKC.dll", EntryPoint = "LKC_Validate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern int LKC_Validate(string szKey, ref int piLicenses, ref char pcType);

        /// <summary>
        /// キーを検証を行う
        /// </summary>
        /// <param name="szKey">検証を行なうキー</param>
        /// <param name="piLicenses">検証を行なうライセンス数</param>
        /// <param name="pcType">有効期限の判定('M',日)</param>
        /// <param name="productType">製品タイプの判定</param>
        /// <returns>成功の場合 LKC_S_PURCHASED</returns>
        [DllImport("LKC.dll", EntryPoint = "LKC_ValidateEx", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LKC_ValidateEx(string szKey, ref int piLicenses, ref char pcType, ref char productType);


        /// <summary>
        /// 機器依存情報保存先をレジストリもしくはlicense.iniファイルのどちらかを決定することを行う
        /// </summary>
        /// <param name="programMode">プログラムモード</param>
        [DllImport("LKC.dll", EntryPoint = "LKC_Initiate", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void LKC_Initiate(char programMode);

		/// <summary>
		/// ライセンスキーをレジストリに設定しているデータを削除する
		/// </summary>
		/// <returns>成功の場合 LKC_S_OK</returns>
		[DllImport("LKC.dll", EntryPoint = "LKC_UnRegister", CallingConvention = CallingConvention.Cdecl)]
		public static extern int LKC_UnRegister();

		/// <summary>
		/// LKC_UnRegisterでiniから削除する前のライセンスキーを取得する
		/// </summary>
		/// <param name="szKey">ライセンスキーを取得する値</param>
		/// <returns>成功の場合 LKC_S_OK</returns>
		[DllImport("LKC.dll", EntryPoint = "LKC_GetKeyString", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern int LKC_GetKeyString(StringBuilder szKey);
		
	}
}
