/*
 * Exception type for parser failures, whose three constructors pass the message and inner
 * exception straight to ApplicationException.
 */
using System;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public class BasicParserException : ApplicationException
    {
        public BasicParserException()
            :base()
        {
        }

        public BasicParserException(string message)
            : base(message)
        {
        }

        public BasicParserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
