/*
 * Defines an application exception whose three constructors, including the serialization one, all
 * pass the new instance to ExceptionManager.LogException, so each instance is logged when it is
 * created, even if it is never thrown.
 */
using System;
using System.Runtime.Serialization;
using Artech.Common.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Exception
{
	public class WebPanelDesignerException : ApplicationException
	{
		public WebPanelDesignerException(string message) : base(message)
		{
			ExceptionManager.LogException(this);
		}

		public WebPanelDesignerException(string message, System.Exception innerException) : base(message, innerException)
		{
			ExceptionManager.LogException(this);
		}

		protected WebPanelDesignerException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			ExceptionManager.LogException(this);
		}
	}
}
