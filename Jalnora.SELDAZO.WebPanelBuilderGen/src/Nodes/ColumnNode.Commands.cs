/*
 * Supplies the commands a column node offers in the designer. Outside any FiltersNode ancestor it
 * yields eight commands for adding grids, attributes, an SDT or a multiple selection; inside one
 * it yields none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using System.ComponentModel;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The IGetCommands part of ColumnNode; the rest of the node is in ColumnNode.cs.
    public partial class ColumnNode : IGetCommands
    {
		#region IGetCommands Members

		/// <summary>
		/// Runs as an iterator, so the parent check happens only when enumeration starts, and each
		/// enumeration creates new command instances.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{

            // Under a FiltersNode ancestor the result is an empty sequence, not null.
            if (!(IsInsideParentType<FiltersNode>()))
			{
				// Callers receive the commands in this order: grid commands first, then attribute
				// commands, then SDT and multiple selection.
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

		#endregion
    }
}
