using Artech.Common.Exceptions;
using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
namespace Jalnora.SELDAZO.ObjectDesigner.Exception
{
    /// <summary>
    /// Designer exception that logs itself as soon as it is constructed, on every constructor path.
    /// </summary>
    internal class SELDAZOObjectDesignerException : ApplicationException
    {
        /// <summary>
        /// Appends the caller's file and line, which the compiler fills in, to the message.
        /// </summary>
        public SELDAZOObjectDesignerException(string message, [CallerFilePath] string sourceFile = "", [CallerLineNumber] int lineNo = 0) : base($"{message}. Source {sourceFile} line {lineNo}.")
        {
                ExceptionManager.LogException(this);
        }

        public SELDAZOObjectDesignerException(string message, System.Exception innerException) : base(message, innerException)
        {
            ExceptionManager.LogException(this);
        }

        /// <summary>
        /// Used during deserialization. It logs the rebuilt exception again.
        /// </summary>
        protected SELDAZOObjectDesignerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ExceptionManager.LogException(this);
        }
    }
}
