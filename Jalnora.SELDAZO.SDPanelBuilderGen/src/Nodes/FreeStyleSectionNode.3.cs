/*
 * Holds the content section of a free-style grid. It renders its layout by delegating to its
 * AttributesNode child, and it can fill that child from a list of candidate attributes.
 * InferGridContentFromAttributes builds a fresh AttributesNode and fills it through AddAttribute,
 * which reads the parent BaseGridNode's GridSDT to choose the kind of node, and then attaches it.
 */
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "Layout", InternalNameVisible = false)]
	class FreeStyleSectionNode : SELDAZO.ObjectDesigner.UDM.BaseDesignerNode
	{
		/// <summary>
		/// Returns null rather than an empty string when no AttributesNode child exists, and a
		/// caller appending the result to a StringBuilder then adds nothing.
		/// </summary>
		internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var atts = GetChildByType<AttributesNode>();
			if (atts != null)
				return atts.GetLayout(s, layoutRoot);
			return null;
		}

		public void InferGridContentFromAttributes(List<ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty candidate list leaves the section unchanged. Otherwise the
			// AttributesNode is filled completely before it is added as a child.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode attrs = new AttributesNode(this, FormDesignerPart);
				foreach (ObjectDesigner.AbstractAttribute candidateAttribute in candidateAttributes)
				{
					AddAttribute(candidateAttribute, attrs, useAttributes);
					
				}
				AddNewChild(attrs);
			}
		}
		private void AddAttribute(ObjectDesigner.AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdtvar;
			VariableNode var;
			AttributeNode attr;
			// An SDT on the parent grid takes priority, so every candidate becomes an
			// SDTVariableNode bound to that SDT and field, whatever useAttributes says.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				sdtvar = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtvar.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtvar.CandidateInternalName = att.CandidateInternalName;
				sdtvar.Field = att.Field;
				atts.AddNewChild(sdtvar);
				return;
			}
			if (useAttributes)
			{
				// With useAttributes set, only candidates based on an attribute produce a node,
				// and any other candidate is skipped without notice.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					attr = new AttributeNode(atts, atts.FormDesignerPart);
					attr.Attribute = new Architecture.Common.Objects.KBObjectReference(((BasedOnReference)att.BasedOn).ObjKey);
					attr.Visible = att.VisibleDefault;
					attr.CandidateInternalName = att.CandidateInternalName;
					atts.AddNewChild(attr);
				}
			}
			else
			{
				var = new VariableNode(atts, atts.FormDesignerPart);
				// Without useAttributes, each candidate becomes a VariableNode, and the cast
				// requires its BasedOn to be a BasedOnReference.
				var.BasedOn = (BasedOnReference)att.BasedOn;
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
