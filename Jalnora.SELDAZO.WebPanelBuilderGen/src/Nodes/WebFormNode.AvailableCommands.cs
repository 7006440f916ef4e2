/*
 * Supplies the designer commands offered on a web form node. These add a grid or attributes from a
 * transaction, data provider or SDT, add an SDT, or add multiple selection.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		#region IGetCommands Members
		/// <summary>
		/// Each enumeration constructs new command instances and yields them in the fixed order
		/// shown.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetAvailableCommands()
		{

		    yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
		}
		#endregion
	}
}
