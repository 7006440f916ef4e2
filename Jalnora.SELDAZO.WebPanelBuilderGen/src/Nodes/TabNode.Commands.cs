/*
 * Supplies the designer commands a tab node offers: commands to add grids or attributes from a
 * transaction, data provider or SDT, plus SDT and multiple-selection commands, all withheld when
 * IsInsideParentType matches AttributesNode or FiltersNode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.CodeDom;
using System.IO;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Framework = Artech.Architecture.Common;
using LanviRa.Resources;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The IGetCommands part of TabNode; the rest of the node is in TabNode.cs.
	public partial class TabNode : IGetCommands
	{

		/// <summary>
		/// As an iterator, the parent check runs only when the caller enumerates the result, not at
		/// the call itself.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// If either check is true, the sequence is empty, not null.
			if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
			{
				// Each enumeration builds new command instances.
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();
				yield return new CommandAddSDT();
                yield return new CommandAddMultipleSelection();                
			}
		}

	}
}
