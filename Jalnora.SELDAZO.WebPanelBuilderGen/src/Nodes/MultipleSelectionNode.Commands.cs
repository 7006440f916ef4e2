/*
 * Supplies the designer commands for a multiple-selection node, chosen from its current children.
 * Because GetCommands is an iterator, both checks run only when the caller enumerates the result,
 * so they see the children as they are at that time rather than when the method was called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	namespace Nodes
	{
		// The IGetCommands part of MultipleSelectionNode; the rest of the node is in
		// src/Nodes/MultipleSelectionNode.cs.
		public partial class MultipleSelectionNode : IGetCommands
		{
			/*---- Interfaces Implementation ----*/
			
			public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
			{
				// The commands that create a grid are offered only on an empty node.
				if ( this.Children.Count == 0 )
				{
					yield return new CommandAddGridFromTransaction();
					yield return new CommandAddGridFromDataProvider();
					yield return new CommandAddGridFromSDT();
				}
				// This check is separate from the count test above. A node that has children but
				// no BaseGridNode among them gets an empty sequence.
				if ( this.GetChildByType<BaseGridNode>() != null )
				{
					// Offered only once a grid child exists.
					yield return new CommandGenerateDataSDT();
				}
			}
		}
	}
}
