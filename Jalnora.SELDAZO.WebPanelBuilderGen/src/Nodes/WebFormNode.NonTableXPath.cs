/*
 * Adds one shared XPath constant to the WebFormNode partial class that picks out every element
 * under a node except row, cell and table elements.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common.Objects;
	using Microsoft.Win32;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using LanviRa.Resources;

	public partial class WebFormNode
	{
		/// <summary>
		/// The leading ".//" searches all descendants of whatever node the query is run on, at any
		/// depth. The self:: tests drop only elements with those exact, case-sensitive names. A
		/// non-table element nested inside a cell is still selected.
		/// </summary>
		private static readonly string NON_TABLE_XPATH_EXPRESSION = ".//*[not(self::row or self::cell or self::table)]";
#region IGetCommands Members
#endregion
#region IRulesGenerator Members
#endregion
	}
}
