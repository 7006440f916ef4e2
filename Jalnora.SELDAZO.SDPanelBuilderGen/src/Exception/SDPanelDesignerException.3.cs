using System ;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Exception
{
  [Serializable]
  public partial class SDPanelDesignerException : System.Exception
  {
   

    public SDPanelDesignerException(string message)
        :base ( message )
	  {
	  } // end of constructor

		/// <summary>
		/// Called when this exception is caught outside the plugin.
		/// So it can use the ErrorMessagesManager to uniform the message.
		/// </summary>
		/// <param name="formattedMessage">Exception message</param> 
		/// <param name="restOfMessage">Exception stack</param>
	  public void GetMessageParts(out string formattedMessage, out string restOfMessage)
	  {
		  // Walks the whole InnerException chain, starting from this exception, so every nested
		  // cause is appended in order from outermost to innermost.
		  System.Exception innerException = this;
		  StringBuilder innerExceptions = new StringBuilder();
		  while ((innerException = innerException.InnerException) != null)
		  {
			  innerExceptions.AppendFormat(Environment.NewLine);
			  innerExceptions.AppendFormat(translate("KB_InnerException"));
			  innerExceptions.AppendFormat(innerException.GetType().ToString());
			  innerExceptions.AppendFormat(":{0}\r\n{1}", innerException.Message, innerException.StackTrace);
		  }
		  formattedMessage = this.Message;
		  // The message part carries only this exception's own text; the inner exceptions' types,
		  // messages and stack traces go into the rest, after this stack trace.
		  restOfMessage = this.StackTrace + innerExceptions.ToString();
	  }
	 
  	
  }
}
