/*
 * Acts as a designer node for a free-style section: it offers commands for adding grids,
 * attributes, SDTs and multiple selection, and can fill itself with child nodes built from a list
 * of attributes. InferGridContentFromAttributes creates one AttributesNode child and passes each
 * attribute to AddAttribute. AddAttribute chooses the kind of child node from the state of the
 * parent grid. That choice can be an SDT field node, an attribute reference node, or a variable
 * node flagged to load from the parent's transaction or data provider.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.DataProviders;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
	{
		/// <summary>
		/// The commands are yielded lazily, in this fixed order, on each enumeration.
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
				AttributesNode atts = new AttributesNode(this, FormDesignerPart);
				AddNewChild(atts);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, atts, useAttributes);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			// An SDT on the parent grid takes precedence, so the attribute's BasedOn and
			// useAttributes are ignored in that case.
			if (((this.Parent as BaseGridNode)?.GridSDT != null))
			{
				SDTVariableNode sdtNode = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtNode.SDT = (this.Parent as BaseGridNode)?.GridSDT;
				sdtNode.CandidateInternalName = att.CandidateInternalName;
				sdtNode.Field = att.Field;
				atts.AddNewChild(sdtNode);
				return;
			}
 
			VariableNode newNode;
			// This branch returns early, so reference attributes never get the load flags set
			// below.
			if (att.BasedOn.BasedOn == BasedOnType.Reference && useAttributes)
			{
				AttributeNode varNode = new AttributeNode(atts, atts.FormDesignerPart);
				varNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				varNode.CandidateInternalName = att.CandidateInternalName;
				varNode.Visible = att.VisibleDefault;
				atts.AddNewChild(varNode);
				return;
			}
			else
			{
				newNode = new VariableNode(atts, atts.FormDesignerPart);
				newNode.BasedOn = att.BasedOn;
				newNode.CandidateInternalName = att.CandidateInternalName;
				newNode.Visible = att.VisibleDefault;
			}
 
			// Both flags can be set when the parent has both a transaction and a data provider;
			// neither is set when the parent is not a BaseGridNode.
			if (((this.Parent as BaseGridNode)?.BaseTrn != null))
				newNode.LoadFromAttribute = true;
			if (((this.Parent as BaseGridNode)?.DataProvider != null))
				newNode.LoadFromDataProvider = true;
			atts.AddNewChild(newNode);
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
