/*
 * Represents the layout section inside a free-style grid. It delegates layout generation to its
 * Attributes child. InferGridContentFromAttributes builds a new Attributes node from a list of
 * candidate attributes, choosing the kind of child node for each candidate from the parent grid's
 * GridSDT and the useAttributes flag.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", DisplayName = "", ToolTipText = "", Icon = typeof(Icons), DisplayNameAttribute = "Layout", InternalNameVisible = false)]
	class FreeStyleSectionNode : BaseDesignerNode
	{
		/// <summary>
		/// Returns null, not an empty string, when the section has no Attributes child.
		/// </summary>
		internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			AttributesNode attNode = GetChildByType<AttributesNode>();

			return (attNode != null) ? attNode.GetLayout(s, layoutRoot) : null;
		}

		/// <summary>
		/// A null or empty candidate list adds nothing. Otherwise a new Attributes node is filled
		/// with every candidate first and only then attached to this section.
		/// </summary>
		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, FormDesignerPart);

				foreach (AbstractAttribute att in candidateAttributes)
					AddAttribute(att, atts, useAttributes);

				AddNewChild(atts);
			}
		}

		/// <summary>
		/// Three cases are handled in order. If the parent grid has a GridSDT, every candidate
		/// becomes an SDTVariableNode, whatever useAttributes is. If not and useAttributes is true,
		/// only candidates based on an attribute become AttributeNodes. If not and useAttributes is
		/// false, every candidate becomes a VariableNode.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode var = new SDTVariableNode(atts, atts.FormDesignerPart);
				var.SDT = (Parent as BaseGridNode).GridSDT;	//Should be the grid sdt, because the Attributes2SDT may have been a data provider to a wc, and can potentially be replyf with items from the grid sdt.
				var.CandidateInternalName = att.CandidateInternalName;
				var.Field = att.Field;
				atts.AddNewChild(var);
			}
			else if (useAttributes)
			{
				// For example, with useAttributes true and no grid SDT, a candidate whose BasedOn
				// is not an attribute is silently dropped, so it produces no child node at all.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode nodeAttribute = new AttributeNode(atts, atts.FormDesignerPart);
					nodeAttribute.Attribute = new Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
					nodeAttribute.Visible = att.VisibleDefault;
					nodeAttribute.CandidateInternalName = att.CandidateInternalName;
					atts.AddNewChild(nodeAttribute);
				}
			}
			else
			{
				VariableNode var = new VariableNode(atts, atts.FormDesignerPart);
				// The variable copies the candidate's BasedOn as is, and the visibility and name
				// are copied in the same way as in the attribute case.
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				var.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild(var);
			}
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
