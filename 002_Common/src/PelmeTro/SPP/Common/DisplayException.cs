/*
 * An exception type that carries only a message, with no extra data.
 */
using System;

namespace PelmeTro.SPP.Common
{
    public class DisplayException : Exception
    {
        public DisplayException(string message) : base(message) { }
    }
}
