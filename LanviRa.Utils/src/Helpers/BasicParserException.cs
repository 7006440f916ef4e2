/*
 * An ApplicationException subclass that carries a message and can optionally wrap an inner
 * exception as its cause.
 */
using System;

namespace LanviRa.Utils.Helpers
{
    public class BasicParserException : ApplicationException
    {
        public BasicParserException(string message) : base(message) { }
        public BasicParserException(string message, Exception innerException) : base(message, innerException) { }
    }

}
