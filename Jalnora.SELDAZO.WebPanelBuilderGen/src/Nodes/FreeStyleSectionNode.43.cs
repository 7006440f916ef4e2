/*
 * Defines the designer node for a free-style section: it offers commands that add grids,
 * attributes, SDTs or multiple selection, and it fills itself from a list of candidate attributes.
 * InferGridContentFromAttributes creates one AttributesNode under this node and passes each
 * candidate to AddAttribute. AddAttribute reads this node's parent as a BaseGridNode and uses it
 * to pick the kind of child to add for each candidate.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.Architecture.UI.UDM;
using Jalnora.Architecture.UI.Framework.Nodes;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Selectors;
using Jalnora.Architecture.UI.Framework.Editor;
using Jalnora.Architecture.UI.Framework.Control;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Items;
using Jalnora.Architecture.UI.Framework.VisualEditor;
using Jalnora.Architecture.UI.Framework.VisualEditor.Graphics;
using Jalnora.Architecture.UI.Framework.Form;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Tables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

using Jalnora.Common.Framework.Commands;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Formatters;
using Jalnora.Architecture.Common.Collections;
using LanviRa.Resources;
using LanviRa.Resources.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
[global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition(@"FreeStyleSection", false, @"LanviRa.Resources.Icons, Layout", typeof(global::LanviRa.Resources.Icons), InternalNameVisible=false)]
public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
{
	/// <summary>
	/// Yields the commands lazily in a fixed order, so each enumeration creates new command
	/// instances.
	/// </summary>
	public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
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

	internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
	{
		// A null or empty list adds nothing, not even the attributes group node.
		if( candidateAttributes != null && candidateAttributes.Count > 0 )
		{
			// Create attributes group node
			AttributesNode atts = new AttributesNode( this, FormDesignerPart);
			// The group is attached before it gets any children, so every child is created under a
			// node that is already in the tree.
			AddNewChild( atts);

			foreach ( AbstractAttribute att in candidateAttributes )
				AddAttribute( att, atts, useAttributes);
		}
	}

	private void AddAttribute ( AbstractAttribute att, AttributesNode atts, bool useAttributes)
	{
		// The grid SDT check comes first, so when the grid has an SDT, every candidate becomes an
		// SDT variable whatever useAttributes says.
		if ((this.Parent as BaseGridNode).GridSDT != null)
		{
			// Create a SDT variable bound to the grid SDT
			SDTVariableNode sdtVarNode = new SDTVariableNode(atts, atts.FormDesignerPart);
			sdtVarNode.SDT = (this.Parent as BaseGridNode).GridSDT;
			sdtVarNode.CandidateInternalName = att.CandidateInternalName;

			// Set the field of the SDT
			sdtVarNode.Field = att.Field;
			atts.AddNewChild(sdtVarNode);
		}
		else if (!useAttributes)
		{
			// Create a variable
			VariableNode varNode = new VariableNode(atts, atts.FormDesignerPart);
			varNode.CandidateInternalName = att.CandidateInternalName;

			// Set the based on and the visible
			varNode.BasedOn = att.BasedOn;
			// The two Load flags below are set independently, so a grid with both a base
			// transaction and a data provider sets both.
			varNode.Visible = att.VisibleDefault;

			// Load from attribute when the grid is based on a transaction
			if ((this.Parent as BaseGridNode).BaseTrn != null)
				varNode.LoadFromAttribute = true;

			// Load from data provider when the grid has a data provider
			if ((this.Parent as BaseGridNode).DataProvider != null)
				varNode.LoadFromDataProvider = true;

			atts.AddNewChild(varNode);
		}
		else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
		{
			// Create an attribute
			AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
			// Reached only when useAttributes is true and the candidate is based on an attribute;
			// other candidates in that mode add no node.
			attNode.CandidateInternalName = att.CandidateInternalName;

			// Set the attribute (if any)
			attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);

			// Set the visible
			attNode.Visible = att.VisibleDefault;
			atts.AddNewChild(attNode);
		}
	}

	/// <summary>
	/// Returns a fixed help page id for this node type.
	/// </summary>
	public override int GetHelpPageId()
	{
		return 20120;
	}
}
}
