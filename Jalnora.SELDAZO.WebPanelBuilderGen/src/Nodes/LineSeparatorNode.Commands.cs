/*
 * Builds the designer commands offered for a line separator node, returning new command objects
 * through a lazy iterator. If the node is reported as inside an AttributesNode or FiltersNode, no
 * commands are produced; otherwise grid, attribute, SDT and multiple-selection commands follow in
 * a fixed order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Windows.Forms;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using System.Collections.Generic;
using CommonWebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The IGetCommands part of LineSeparatorNode; the rest of the node is in LineSeparatorNode.cs.
	public partial class LineSeparatorNode : IGetCommands
	{
		#region IGetCommands Members

		/// <summary>
		/// Because this is an iterator, nothing runs until enumeration, and each enumeration
		/// repeats the parent test and creates new command instances.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
			{
				// Ends with an empty sequence rather than null, so callers can enumerate the
				// result without checking it.
				yield break;
			}
			// Callers receive commands in the yield order below: grids first, then attributes,
			// then SDT and multiple selection.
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
