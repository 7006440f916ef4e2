// Stand-in for the host IDE SDK: an error found validating an object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Diagnostics
{
    public class ValidationException : Exception
    {
        public ValidationException(string message, string details = null) : base(message)
        {
            Details = details;
        }

        public ValidationException(string message, OutputMessages messages) : this(message, messages == null ? null : string.Join(Environment.NewLine, messages.Select(m => m.Text)))
        {
            Messages = messages;
        }

        public string Details { get; }
        public OutputMessages Messages { get; }

        /// <summary>The message with its details.</summary>
        public string FullMessage => string.IsNullOrEmpty(Details) ? Message : Message + ": " + Details;
    }
}
