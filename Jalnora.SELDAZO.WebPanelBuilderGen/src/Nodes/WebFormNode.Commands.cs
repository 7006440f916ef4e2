/*
 * Supplies the commands offered on the WebForm node as a lazy sequence of new command objects, one
 * for each command type listed.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using PackagingCommands = Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode 
	{
		#region IGetCommands Members

		/// <summary>
		/// Each enumeration creates fresh instances, so two calls never share command objects. The
		/// order of the yields below is the order callers receive them in.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new PackagingCommands.CommandAddGridFromTransaction();
			yield return new PackagingCommands.CommandAddGridFromDataProvider();
			yield return new PackagingCommands.CommandAddGridFromSDT();
			yield return new PackagingCommands.CommandAddAttributesFromTransaction();
			yield return new PackagingCommands.CommandAddAttributesFromDataProvider();
			yield return new PackagingCommands.CommandAddAttributesFromSDT();
			yield return new PackagingCommands.CommandAddSDT();
			yield return new PackagingCommands.CommandAddMultipleSelection();
		}
		#endregion
	}
}
