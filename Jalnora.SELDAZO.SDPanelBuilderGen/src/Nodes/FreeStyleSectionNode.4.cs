/*
 * A layout section under a grid node. It hands layout generation to its AttributesNode child and
 * can fill itself from a list of candidate attributes. InferGridContentFromAttributes creates one
 * AttributesNode, passes each candidate to AddAttribute, and attaches the node to this section
 * only after all candidates are in. AddAttribute chooses an SDT variable, a variable or an
 * attribute node for each candidate. The choice depends on whether the parent grid has a GridSDT
 * and on the useAttributes flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	internal class FreeStyleSectionNode : BaseDesignerNode
	{
		/// <summary>
		/// Returns null rather than an empty string when no AttributesNode child exists; callers
		/// appending the result get nothing added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
			if (attributesNode != null)
			{
				return attributesNode.GetLayout(s, layoutRoot);
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, so no empty AttributesNode is ever attached.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode attributesNode = new AttributesNode(this, base.FormDesignerPart);
				foreach (AbstractAttribute candidateAttribute in candidateAttributes)
				{
					AddAttribute(candidateAttribute, attributesNode, useAttributes);
				}
				// The node is attached only after it is filled.
				base.AddNewChild(attributesNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sDTVariableNode = default(SDTVariableNode);
			VariableNode variableNode = default(VariableNode);
			AttributeNode attributeNode = default(AttributeNode);
			// Requires the parent to be a BaseGridNode. An SDT on the grid takes priority over
			// useAttributes: every candidate then becomes an SDTVariableNode bound to that SDT and
			// field.
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				sDTVariableNode = new SDTVariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				sDTVariableNode.SDT = (Parent as BaseGridNode).GridSDT;
				sDTVariableNode.CandidateInternalName = att.CandidateInternalName;
				sDTVariableNode.Field = att.Field;
				atts.AddNewChild(sDTVariableNode);
			}
			else if (!useAttributes)
			{
				variableNode = new VariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				variableNode.BasedOn = att.BasedOn;
				variableNode.Visible = att.VisibleDefault;
				variableNode.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild(variableNode);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				attributeNode = new AttributeNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				// The candidate's ObjKey is cast to EntityKey to build the reference to the
				// knowledge-base attribute.
				attributeNode.Attribute = new KBObjectReference((EntityKey)att.BasedOn.ObjKey);
				attributeNode.Visible = att.VisibleDefault;
				attributeNode.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild(attributeNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
