/*
 * Defines the exception raised for panel designer errors. All three constructors, including the
 * serialization one, pass the new instance to ExceptionManager.LogException, so an instance is
 * logged as soon as it is created, even if it is never thrown.
 */
using System;
using System.Runtime.Serialization;
using Artech.Common;
using Artech.Common.Exceptions;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Exception
{
	[Serializable]
	public class SDPanelDesignerException : ApplicationException
	{
		public SDPanelDesignerException(string message) : base(message)
		{
			ExceptionManager.LogException(this);
		}

		public SDPanelDesignerException(string message, System.Exception innerException) : base(message, innerException)
		{
			ExceptionManager.LogException(this);
		}

		protected SDPanelDesignerException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			ExceptionManager.LogException(this);
		}
	}
}
