/*
 * Declares an empty class with no members, fields or behavior.
 */
namespace LibH2HCore
{
    public class Placeholder
    {
    }
}
