using System;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Exception
{
	/// <summary>
	///  Definition of a customized exception for the Panel Builder Designer
	/// </summary>
	[Serializable]
	public class SDPanelDesignerException : System.Exception 
	{
		/// <summary>
		/// Public Constructor - Do nothing
		/// </summary>
		public SDPanelDesignerException() {}
		
		/// <summary>
		/// Public Constructor - Create the Exception with the message specified
		/// </summary>
		/// <param name="msg">The error message</param>
		public SDPanelDesignerException(string msg)
			: base(msg)
		{}

		/// <summary>
		/// Public Constructor - Create the Exception with the message specified and the
		/// inner exception that has been caught
		/// </summary>
		/// <param name="msg">The error message</param>
		/// <param name="ex">The inner exception</param>
		public SDPanelDesignerException(string msg, System.Exception ex)
			: base(msg, ex)
		{}

		/// <summary>
		/// Public Constructor - Create the Exception with the default message and the
		/// inner exception that has been caught
		/// </summary>
		/// <param name="ex">The inner exception</param>
		public SDPanelDesignerException(System.Exception ex)
			: base(Messages.PanelExceptionOccurred, ex)
		{}
	}
}//namespace
