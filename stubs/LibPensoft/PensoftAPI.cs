// Stand-in for LibPensoft, the API of the pen software (another program, not part of this tree).
// The pen software isn't installed here, so it gives no executable path.
namespace LibPensoft
{
    public static class PensoftAPI
    {
        /// <summary>The pen software's program file; null where it isn't installed.</summary>
        public static string GetPensoftExecutablePath()
        {
            return null;
        }

        /// <summary>The program file of version 3 of the pen software; null where it isn't installed.</summary>
        public static string GetPensoftV3ExecutablePath()
        {
            return null;
        }
    }
}
