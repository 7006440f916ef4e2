/*
 * Builds the content of a free-style section in a grid designer tree. The node offers a fixed set
 * of add commands, and InferGridContentFromAttributes turns candidate attributes into children:
 * one AttributesNode holding an SDT variable, attribute or variable node per candidate. Which kind
 * is chosen depends on the parent grid node's SDT, transaction and data provider, so the section
 * must already sit under a BaseGridNode.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{
		/// <summary>
		/// Yields eight commands lazily, in this order, and creates new instances on each
		/// enumeration.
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
			// A null or empty list adds nothing, not even an empty AttributesNode.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode attributesNode = new AttributesNode(this, this.FormDesignerPart);
				this.AddNewChild(attributesNode);
				foreach (AbstractAttribute candidateAttribute in candidateAttributes)
				{
					this.AddAttribute(candidateAttribute, attributesNode, useAttributes);
				}
			}
		}

		/// <summary>
		/// The parent's SDT takes precedence over useAttributes; with useAttributes set, candidates
		/// not based on BasedOnType.Attribute are skipped without any node.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sDTVariableNode = new SDTVariableNode(atts, atts.FormDesignerPart);
				sDTVariableNode.SDT = (this.Parent as BaseGridNode).GridSDT;
				sDTVariableNode.CandidateInternalName = att.CandidateInternalName;
				sDTVariableNode.Field = att.Field;
				atts.AddNewChild(sDTVariableNode);
			}
			else if (useAttributes)
			{
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attributeNode = new AttributeNode(atts, atts.FormDesignerPart);
					attributeNode.CandidateInternalName = att.CandidateInternalName;
					attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attributeNode.Visible = att.VisibleDefault;
					atts.AddNewChild(attributeNode);
				}
			}
			else
			{
				VariableNode variableNode = new VariableNode(atts, atts.FormDesignerPart);
				variableNode.CandidateInternalName = att.CandidateInternalName;
				variableNode.BasedOn = att.BasedOn;
				variableNode.Visible = att.VisibleDefault;
				// Both load flags can end up true when the parent grid has both a transaction and
				// a data provider.
				if ((this.Parent as BaseGridNode).BaseTrn != null)
				{
					variableNode.LoadFromAttribute = true;
				}
				if ((this.Parent as BaseGridNode).DataProvider != null)
				{
					variableNode.LoadFromDataProvider = true;
				}
				atts.AddNewChild(variableNode);
			}
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
