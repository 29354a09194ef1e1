namespace ShurikenClient
{
    /// <summary>The content type of a file sent; the values index ShurikenMetaData's MIME strings (NONE: no type).</summary>
    public enum MimeType
    {
        NONE = -1,
        SHURIKEN_DEVICE_PROTOCOL = 0,
        JPEG,
        PNG,
        TIFF,
        PDF,
        MSWORD,
        MSEXCEL,
        MSPOWERPOINT,
        BINARY,
    }

    /// <summary>x-shuriken-type; the values index ShurikenMetaData's type strings.</summary>
    public enum XShurikenType
    {
        NONE = -1,
        AVATAR = 0,
        SECRET_FILE,
    }

    /// <summary>x-shuriken-action; the values index ShurikenMetaData's action strings.</summary>
    public enum XShurikenAction
    {
        NONE = -1,
        PASTE = 0,
        INSERT,
        UPLOAD,
        QUICK,
    }

    /// <summary>How a received image is shown to arrive.</summary>
    public enum FileReceiveAnimationType
    {
        None,
        Slide,
        Shuriken,
    }

    /// <summary>How a client joining the meeting is shown.</summary>
    public enum MeetingAnimationType
    {
        None,
        Fade,
        Shuriken,
    }

    /// <summary>Whether clients must give a PIN code to log in, and which.</summary>
    public enum PinCodeType
    {
        None,
        Fixed,
        Random,
    }

    /// <summary>Whether several clients may hold the remote control at once.</summary>
    public enum MultiRemoteType
    {
        Single,
        Multi,
        Disabled,
    }

    /// <summary>What the host's window does while it runs.</summary>
    public enum MinimizationType
    {
        None,
        Minimize,
        TaskTray,
    }
}
