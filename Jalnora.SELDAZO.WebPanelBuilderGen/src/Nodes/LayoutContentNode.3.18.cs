/*
 * Builds the child nodes of a layout content node from its layout definition. Each builder first
 * clears the current children. It then walks the definition's slot entries and keeps only those
 * whose layout slot name equals their internal name. For each kept slot it creates one slot node
 * and one LayoutVariableNode for each variable definition under it. Only the action builder
 * reports which attributes the variables use, and the callers store those keys for later
 * dependency inference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator.DataflowImageProcessorGen;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Dataview;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Bc;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Edit;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Providers;
using Artech.Architecture.UI.Framework.Packages;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Checks;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Grid;
using Jalnora.SELDAZO.ObjectDesigner.Properties.WebPanel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class LayoutContentNode
	{
		/// <summary>
		/// Returns one key for each variable whose data source is an attribute. If the variable has
		/// an AttributeBasedOn, that attribute's key is used; otherwise the data source key is
		/// used. Keys are not deduplicated, so two variables bound to one attribute give two
		/// entries.
		/// </summary>
		private List<EntityKey> generateVariablesClass(LayoutDefinitionForLayoutContentNode layoutDefinition, bool gridSource = false)
		{
			List<EntityKey> usedAtts = new List<EntityKey>();

			// Clearing first means repeated calls rebuild the children instead of keeping the old
			// ones.
			this.Items.Clear();

			foreach (LayoutDefinitionActionNode actionDefinition in layoutDefinition.Items.OfType<LayoutDefinitionActionNode>())
			{
				if (!(actionDefinition.LayoutSlotName == actionDefinition.InternalName))
					continue;

				List<LayoutDefinitionVariableNode> varDefinitions = actionDefinition.Items.OfType<LayoutDefinitionVariableNode>().ToList<LayoutDefinitionVariableNode>();

				bool generateActionContent = true;

				if (gridSource)
				{
					BaseGridNode gridBase = this.Parent as BaseGridNode;

					// Only a StaticGridNode can suppress content, and only when HasRows is false.
					// Any other grid, or no grid, always generates content.
					if (gridBase is StaticGridNode)
						generateActionContent = (gridBase as StaticGridNode).HasRows ?
							true : false;
				}

				// When content is suppressed, no nodes are made and no keys are collected for this
				// slot, so a static grid without rows returns an empty list.
				if (generateActionContent)
				{
					DynamicLayoutActionNode action = new DynamicLayoutActionNode(this, actionDefinition);

					foreach (LayoutDefinitionVariableNode varDefinition in varDefinitions)
					{
						LayoutVariableNode variable = new LayoutVariableNode(action, varDefinition);
						if (varDefinition.DataSource.Key.Type.Equals(ReferenceTypes.Attribute))
						{
							if (varDefinition.AttributeBasedOn != null)
								usedAtts.Add(varDefinition.AttributeBasedOn.Key);
							else
								usedAtts.Add(varDefinition.DataSource.Key);
						}
					}
				}
			}

			return usedAtts;
		}

		/// <summary>
		/// Works like the action builder but creates TextBlockNode slots and collects no attribute
		/// keys.
		/// </summary>
		private void generateVariablesTextBlockClass(TextBtitionalNode layoutDefinition)
		{
			this.Items.Clear();

			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutDefinition.Items.OfType<LayoutDefinitionTextblockNode>())
			{
				if (!(actionDefinition.LayoutSlotName == actionDefinition.InternalName))
					continue;

				List<LayoutDefinitionVariableNode> varDefinitions = actionDefinition.Items.OfType<LayoutDefinitionVariableNode>().ToList<LayoutDefinitionVariableNode>();

				TextBlockNode action = new TextBlockNode(this, actionDefinition);

				foreach (LayoutDefinitionVariableNode varDefinition in varDefinitions)
				{
					LayoutVariableNode variable = new LayoutVariableNode(action, varDefinition);
				}
			}
		}
	}
}
