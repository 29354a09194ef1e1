/*
 * Signals print failures that Main reports as exit code 4, not -1.
 */
using System;

namespace PrintPPT
{
    public class RuntimeException : Exception
    {
        public RuntimeException(string message)
            : base(message)
        {
        }
    }
}
