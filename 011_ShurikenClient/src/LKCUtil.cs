using System.Windows;
using System.Windows.Controls;
using System.Text;


namespace ShurikenClient
{
	///<summary>
	/// ロック判定ユーティリティ
	///</summary>
	internal class LKCUtil
	{
		/// <summary>
		/// 該当するライセンス無し
		/// </summary>
		public const int ERROR = -1;

		/// <summary>
		/// 使用期間切れ
		/// </summary>
		public const int EXPIRED = -2;

		/// <summary>
		///  試用版
		/// </summary>
		public const int EVALUATION = 1;

		/// <summary>
		///  Michigan V1
		/// </summary>
		public const int LENDING_V1 = 2;

		/// <summary>
		///  Michigan V2
		/// </summary>
		public const int LENDING_V2 = 3;

		/// <summary>
		///  SL01
		/// </summary>
		public const int PN_SL01 = 4;

		/// <summary>
		///  SL20
		/// </summary>
		public const int PN_SL20 = 5;

		/// <summary>
		///  SL2A
		/// </summary>
		public const int PN_SL2A = 6;

		/// <summary>
		///  Michigan 2
		/// </summary>
		public const int Michigan2 = 7;

		/// <summary>
		///  Oceans
		///  ここからBエディション
		/// </summary>
		public const int OCEANS = 8;

		/// <summary>
		///  SN1
		/// </summary>
		public const int SN1 = 9;

		/// <summary>
		///  Michigan 2B Bundle
		/// </summary>
		public const int Michigan2BBundle = 10;

		/// <summary>
		///  Michigan 2 Bundle
		/// </summary>
		public const int Michigan2Bundle = 11;

		/// <summary>
		///  BIG-PAD
		/// </summary>
		public const int BIGPAD = 12;

		/// <summary>
		///  期限なし
		/// </summary>
		public const int INFINITY = int.MaxValue;

		/// <summary>
		/// 初期処理
		/// m_LKC.LKC_InitiateはLKCUtilクラスが呼ばれるまで呼ばれないので
		/// </summary>
		public static void Initiate()
		{
			// 'M' selects the program mode passed to the native library; it must run before
			// checks, or they can fail.
			LKC.LKC_Initiate('M');
		}

		/// <summary>
		/// 利用ライセンスの期限を獲得する
		/// </summary>
		/// <returns>期限(日数を返す)</returns>
		/// <remarks>ライセンスに該当しない場合はERRORを返す</remarks>
		public static int GetLicensesExpireDays()
		{
			int nLicenseType = -1;
            // Return codes: LKC_S_OK means full license, LKC_S_EXPIRED means expired, 1..1000 is
            // taken as trial days remaining, anything else is an error.
            int ret = LKC.LKC_Check();
            if (ret == LKC.LKC_S_OK)
            {
                //正規品であれば必ずInfinity扱いで書く
                nLicenseType = INFINITY;
            }
			else if (ret == LKC.LKC_S_EXPIRED)
			{
				// 期限切れの場合
				nLicenseType = EXPIRED;
			}
			else if (ret >= 1 && ret <= 1000)
			{
				// 試用版の場合
				nLicenseType = ret;
			}
			else
			{
				// エラーの場合
				nLicenseType = ERROR;
			}
			return nLicenseType;
		}

		/// <summary>
		/// 期限の日数(GetLicensesExpireDays)で使えるか: 期限なし、または試用の残り 1..1000 日
		/// </summary>
		public static bool IsUsable(int expireDays)
		{
			return expireDays == INFINITY || (expireDays >= 1 && expireDays <= 1000);
		}

		/// <summary>
		/// 利用ライセンスのタイプを獲得する
		/// </summary>
		/// <returns>利用ライセンスのタイプ</returns>
		/// <remarks>ライセンスに該当しない場合はERRORを返す</remarks>
		public static int GetLicensesType()
		{
			int nLicenseType = -1;
            int ret = LKC.LKC_Check();
            if (ret == LKC.LKC_S_OK)
			{
                // 正規品の場合
                StringBuilder sbLicenseKey = new StringBuilder(64);
				LKC.LKC_GetKeyString(sbLicenseKey);
				nLicenseType = ToLicensesType(sbLicenseKey.ToString());
			}
			else if (ret == LKC.LKC_S_EXPIRED)
			{
				// 期限切れの場合
				nLicenseType = EXPIRED;
			}
			else if (ret >= 1 && ret <= 1000)
			{
				// 試用版の場合
				nLicenseType = EVALUATION;
			}
			else
			{
				// エラーの場合
				nLicenseType = ERROR;
			}
			return nLicenseType;
		}

		/// <summary>
		/// ライセンスキーをライセンスタイプに変する
		/// </summary>
		/// <param name="licenseCode">ライセンスキー</param>
		/// <returns>ライセンスタイプ</returns>
		public static int ToLicensesType(string licenseCode)
		{
			int nLicenseType = 0;
			char cLicenseType = '\0';
            char cProductType = '\0';
            // Empty or null keys are rejected before reaching the native call.
            if (licenseCode == null || licenseCode.Length == 0)
			{
				return ERROR;
			}

            int ret = LKC.LKC_ValidateEx(licenseCode, ref nLicenseType, ref cLicenseType, ref cProductType);
			if (ret == LKC.LKC_S_EVALUATION)
			{
				// 試用版の場合
				return EVALUATION;
			}
			else if (ret == LKC.LKC_S_PURCHASED)
			{
                // 正規品の場合
                if (cLicenseType == 'B')
                {
                    switch (cProductType)
                    {
                        case 'T':
                            return LENDING_V2;
						case 'N':
						case 'U':
							return PN_SL20;
						case 'M':
						case 'W':
							return PN_SL2A;
						case 'Z':
							return Michigan2;
						case 'Y':
							return OCEANS;
						case 'X':
							return SN1;
						case 'V':
							return Michigan2BBundle;
						case 'L':
							return Michigan2Bundle;
						case 'Q':
							return BIGPAD;
						default:
							return ERROR;
					}
				}
				else if (cLicenseType == 'A')
				{
					switch (cProductType)
					{
						case 'T':
							return LENDING_V1;
						case 'N':
						case 'U':
							return PN_SL01;
						default:
							return ERROR;
					}
				}
				else
				{
					// 独立型でも同時ロック型でもない場合
					return ERROR;
				}
			}
			else
			{
				// エラーの場合(期限切れはERRORに含めています)
				return ERROR;
			}
		}

		/// <summary>
		/// AE用ロック判定
		/// </summary>
		/// <returns>真偽</returns>
		public static bool IsMichigan2()
		{
			int nLicenseType = GetLicensesType();
			// ERROR can mean the native library was not yet initiated, so Initiate runs once and
			// the check is repeated; a second ERROR simply returns false.
			if (nLicenseType == ERROR)
			{
				// 初期化されていない場合があるので再度初期化して実行する
				Initiate();
				nLicenseType = GetLicensesType();
			}
			if (nLicenseType == Michigan2)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
    }
}
