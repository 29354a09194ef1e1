using System;
using System.Text;
using System.Runtime.InteropServices;


namespace Shuriken
{
    /// <summary>
    /// LicenseKeyCheck
    /// </summary>
    class LKC
    {
        ///-----------------------------------------------
        /// LKC.dll's Result Number
        ///
        ///   1000- : Normal code
        ///   2000- : Abnormal code
        ///-----------------------------------------------

        // Result normal code
        const int LKC_RESULT        = 1000;
        /// <summary>
        /// Return value of normal completion
        /// </summary>
        public const int LKC_S_OK = (LKC_RESULT + 1);
        /// <summary>
        /// Return value of normal completion
        /// </summary>
        public const int LKC_S_PURCHASED = (LKC_RESULT + 2);
        /// <summary>
        /// Return value of normal completion
        /// </summary>
        public const int LKC_S_EVALUATION = (LKC_RESULT + 3);
        /// <summary>
        /// Return value of normal completion
        /// </summary>
        public const int LKC_S_EXPIRED = (LKC_RESULT + 4);

        // Result error code
        const int LKC_ERROR         = 2000;
        /// <summary>
        /// Abnormal code (no memory)
        /// </summary>
        public const int LKC_E_NO_MEMORY            = (LKC_ERROR + 1); // Memory cannot be secured.
        /// <summary>
        /// Abnormal code (abnormal parameter)
        /// </summary>
        public const int LKC_E_INVALID_PARAMS       = (LKC_ERROR + 2); // Abnormal parameter has been specified.
        /// <summary>
        /// Abnormal code (lack of authority)
        /// </summary>
        public const int LKC_E_NO_PERMISSION        = (LKC_ERROR + 3); // Shortage of authority    

        /// <summary>
        /// Abnormal code (License key is not registered.)
        /// </summary>
        public const int LKC_E_NO_REGISTERED_KEY    = (LKC_ERROR + 4); // License key is not registered.
        /// <summary>
        /// Abnormal code (License key is invalid.)
        /// </summary>
        public const int LKC_E_KEY_INVALID          = (LKC_ERROR + 5);
        /// <summary>
        /// Abnormal code (There are evaluation information)
        /// </summary>
        public const int LKC_E_ALREADY_IN_EVALUATION= (LKC_ERROR + 6);

        //-------------------------------------------------------------------------------
        // Basic function
        // If it is the DLLImport attribute and does not describe CharSet, LKC.DLL is recognized by mixing two CharSet.Ansi, CharSet. Unicode. CharSet. (Cause of error)
        // Specify CharSet as CharSet.Ansi or CharSet. Unicode explicitly.

        /// <summary>
        /// Regular License Key Validation
        ///  Return: LKC_S_OK, LKC_S_PURCHASED, LKC_S_EVALUATION, LKC_S_EXPIRED, LKC_Eerr_CODE
        /// </summary>
        ///<returns>Returns below.  LKC_S_OK, LKC_S_PURCHASED, LKC_S_EVALUATION, LKC_S_EXPIRED, LKC_E_xxx(for the error)</returns>
        [DllImport("LKC.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int  LKC_Check();

        /// <summary>
        /// Beginning of a License Key Check Procedure
        ///  This function must be called only single time at the very beginning to secure License Key Check
        ///  Return: Successful completion: LKC_S_OK. LKC_Eerr_CODE of abnormal end
        /// </summary>
        /// <returns>Returns below.  LKC_S_OK: Successful end, LKC_E_xxx(abnormal end codes). </returns>
        [DllImport("LKC.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int    LKC_Start();

        /// <summary>
        /// Regular License Key Validation
        ///  Return: LKC_S_OK, LKC_S_PURCHASED, LKC_S_EVALUATION, LKC_S_EXPIRED, LKC_Eerr_CODE
        /// </summary>
        /// <param name="szKey">Character string of license key</param> 
        /// <param name="piLicenses">Copy number of software defined by license key</param>
        /// <param name="pcType">License Key Type defined by use authority</param>
        /// <returns>Returns below.  LKC_S_OK, LKC_S_PURCHASED, LKC_S_EVALUATION, LKC_S_EXPIRED, LKC_E_xxx(for the error)</returns>
        [DllImport("LKC.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int    LKC_Validate(string  szKey, ref int piLicenses, ref char pcType);

        /// <summary>
        /// License Key Validation
        ///  Return: LKC_S_OK, LKC_S_PURCHASED, LKC_S_EVALUATION, LKC_S_EXPIRED, LKC_Eerr_CODE
        /// </summary>
        /// <param name="szKey">Character string of license key</param> 
        /// <param name="piLicenses">Copy number of software defined by license key</param>
        /// <param name="pcType">License Key Type defined by use authority</param>
        /// <param name="productType">Product ID defined by license key</param>
        /// <returns>Returns below.  LKC_S_OK, LKC_S_PURCHASED, LKC_S_EVALUATION, LKC_S_EXPIRED, LKC_E_xxx(for the error)</returns>
        [DllImport("LKC.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int    LKC_ValidateEx(string  szKey, ref int piLicenses, ref char pcType, ref char productType);

        /// <summary>
        /// Initiates the License Key Check with the given program mode
        /// </summary>
        /// <param name="programMode">Program mode</param>
        [DllImport("LKC.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void LKC_Initiate(char programMode);

        /// <summary>
        /// Format check of a License Key
        /// </summary>
        [DllImport("LKC.dll", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern void    LKC_Format(int** ppiLength);

        /// <summary>
        /// License Key Registration
        /// </summary>
        /// <param name="szKey">Character string of license key</param> 
        /// <returns>Returns below.  LKC_S_OK, LKC_S_PURCHASED, LKC_S_EVALUATION, LKC_S_EXPIRED, LKC_Eerr_CODE</returns>
        [DllImport("LKC.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int    LKC_Register(string szKey);

        /// <summary>
        /// Deleting a license key
        /// </summary>
        /// <returns>Returns below.  LKC_S_OK, LKC_S_PURCHASED, LKC_S_EVALUATION, LKC_S_EXPIRED, LKC_Eerr_CODE</returns>
        [DllImport("LKC.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int    LKC_UnRegister();

        /// <summary>
        /// Obtains a license key including hyphen (-)
        /// 
        /// return value:
        ///  Successful completion: Number of unicode code characters (the number does not include a null letter)
        ///  When the normal end and buffer are =0, the number of necessary characters of buffer is returned.
        ///  In the case of an abnormal end, LKC_Eerr_CODE of danger is returned.
        /// </summary>
        /// <param name="szKey">Character string of license key</param> 
        [DllImport("LKC.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int    LKC_GetKeyString(StringBuilder szKey);
    }
}
