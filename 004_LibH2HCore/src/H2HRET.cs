namespace LibH2HCore
{
    /// <summary>Result codes of the H2H calls. SUCCESS and H2H_ERR_NONE are the same value.</summary>
    public enum H2HRET
    {
        SUCCESS = 0,
        H2H_ERR_NONE = SUCCESS,
        ERROR = -1,
        /// <summary>The host can't be reached or the connection was lost.</summary>
        H2H_ERR_CONNECT = -2,
        /// <summary>The host did not answer in time.</summary>
        H2H_ERR_TIMEOUT = -3,
        /// <summary>The host refused the connection ID.</summary>
        H2H_ERR_PINCODE = -4,
        /// <summary>The host refused the access request.</summary>
        H2H_ERR_REFUSED = -5,
        /// <summary>The host speaks an older version of the messages.</summary>
        H2H_ERR_TARGET_OLD = -6,
        /// <summary>The host's screen is locked.</summary>
        H2H_ERR_SCREEN_LOCKED = -7,
        /// <summary>A request is made in a state that doesn't allow it (not connected, already requested).</summary>
        H2H_ERR_STATE = -8,
    }

    /// <summary>How the host asks for the connection ID; 0 means no connection ID.</summary>
    public enum TDLHostPinCodeType
    {
        None = 0,
        PinCode = 1,
    }
}
