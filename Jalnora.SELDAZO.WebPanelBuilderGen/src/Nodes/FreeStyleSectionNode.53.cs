/*
 * Provides a free-style section node for the web panel designer. It offers commands that add
 * grids, attributes and SDTs, and can fill itself with columns from a list of candidate
 * attributes. InferGridContentFromAttributes creates one attributes child and passes each
 * candidate to AddAttribute. AddAttribute chooses the child node kind from the parent grid and the
 * useAttributes flag.
 */
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{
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
			// A null or empty list adds nothing, not even an empty attributes node.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode attributesNode = new AttributesNode(this, base.FormDesignerPart);
				base.AddNewChild(attributesNode);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, attributesNode, useAttributes);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			// Precondition: the parent must be a BaseGridNode, since its members are read below
			// without a null check.
			BaseGridNode baseGridNode = base.Parent as BaseGridNode;
			// An SDT-based grid overrides useAttributes, so every candidate becomes an SDT field
			// node.
			if (baseGridNode.GridSDT != null)
			{
				SDTVariableNode sDTVariableNode = new SDTVariableNode(atts, atts.FormDesignerPart);
				sDTVariableNode.SDT = baseGridNode.GridSDT;
				sDTVariableNode.CandidateInternalName = att.CandidateInternalName;
				sDTVariableNode.Field = att.Field;
				atts.AddNewChild(sDTVariableNode);
				return;
			}
			if (useAttributes)
			{
				// With useAttributes set, candidates not based on an attribute are skipped rather
				// than turned into variables.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attributeNode = new AttributeNode(atts, atts.FormDesignerPart);
					attributeNode.CandidateInternalName = att.CandidateInternalName;
					attributeNode.Attribute = new KBObjectReference((EntityKey)att.BasedOn.ObjKey);
					attributeNode.Visible = att.VisibleDefault;
					atts.AddNewChild(attributeNode);
				}
				return;
			}
			VariableNode variableNode = new VariableNode(atts, atts.FormDesignerPart);
			variableNode.CandidateInternalName = att.CandidateInternalName;
			variableNode.BasedOn = att.BasedOn;
			variableNode.Visible = att.VisibleDefault;
			// These two checks are independent, so a grid with both a transaction and a data
			// provider sets both load flags.
			if (baseGridNode.BaseTrn != null)
			{
				variableNode.LoadFromAttribute = true;
			}
			if (baseGridNode.DataProvider != null)
			{
				variableNode.LoadFromDataProvider = true;
			}
			atts.AddNewChild(variableNode);
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
