/*
 * Represents the layout section of a free-style grid. Its layout is delegated to its attributes
 * child, and it can build that child from candidate attributes. Each candidate becomes an SDT
 * variable when the parent grid has a GridSDT. Otherwise it becomes an attribute node or a
 * variable node, depending on useAttributes.
 */
using System.Collections.Generic;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BL;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.DomainModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exceptions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "Layout", InternalNameVisible = false)]
	internal class FreeStyleSectionNode : BaseDesignerNode
	{
		internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{


			var atts = GetChildByType<AttributesNode>();
			if (atts != null)
			{
				// Returns null when there is no attributes child, and the grid then appends
				// nothing.
				return atts.GetLayout(s, layoutRoot); 
			}
			return null;
		}

		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, so no empty attributes node is attached.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
				// add atts and sdts.
				foreach (var candidateAttribute in candidateAttributes)
				{
					AddAttribute(candidateAttribute, atts, useAttributes);
					
				}
				// The attributes node is attached only after all candidates have been added to it.
				this.AddNewChild(atts);
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdt;
			VariableNode var;

			// The SDT check comes before useAttributes, so a parent grid with a GridSDT gets only
			// SDT variables, each bound to the candidate's Field.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				sdt = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdt.SDT = (Parent as BaseGridNode).GridSDT;
				sdt.CandidateInternalName = att.CandidateInternalName;
				sdt.Field = att.Field;
				atts.AddNewChild(sdt);
				return;
			}

			if (useAttributes)
			{
				// With useAttributes set, candidates not based on an attribute are dropped, not
				// turned into variables.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attribute = new AttributeNode(atts, atts.FormDesignerPart);
					attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attribute.Visible = att.VisibleDefault;
					attribute.CandidateInternalName = att.CandidateInternalName;
					atts.AddNewChild(attribute);
				}
				return;
			}

			// In variable mode every candidate becomes a variable that copies the candidate's
			// BasedOn.
			var = new VariableNode(atts, atts.FormDesignerPart);
			var.BasedOn = att.BasedOn;
			var.Visible = att.VisibleDefault;
			var.CandidateInternalName = att.CandidateInternalName;
			atts.AddNewChild(var);

		}

		public override int GetHelpPageId()
		{
			return Common.Help.HelpManager.GetHelpPageIdFromTypeDescriptor(TypeDescriptor.FreeStyleSection);
		}
	}
}
