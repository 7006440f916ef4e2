/*
 * A layout section whose content is held in one attributes child node. Layout generation is passed
 * to that child, so a section without one yields null. InferGridContentFromAttributes fills a new
 * attributes node from candidate attributes and attaches it only once it holds every converted
 * entry. Each candidate is converted by AddAttribute, which reads the parent grid to decide
 * between an SDT field, a variable and an attribute.
 */
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ChildDefinition(typeof(AttributesNode), false, false)]
	[NodeDefinition("FreeStyleSection", false, "Layout", InternalNameVisible = false)]
	internal class FreeStyleSectionNode : BaseDesignerNode
	{
		public FreeStyleSectionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Only the first AttributesNode child found by type is used.
			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			if (attributesNode != null)
				return attributesNode.GetLayout(s, layoutRoot);
			// Null means "no content", so callers must handle a null layout for an empty section.
			return null;
		}

		#region Public Methods
		/// <summary>
		/// Adds the given attributes and variables as the section's content, inside a new attributes node
		/// </summary>
		/// <param name="candidateAttributes"> collection of candidate attributes</param>
		/// <param name="useAttributes"> Cell content gonna be an attribute or a variable </param>
		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, so no empty attributes node is ever attached.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode newAttributesNode = new AttributesNode(this, FormDesignerPart);

				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, newAttributesNode, useAttributes);
				}

				// The node is attached after it is filled, so the section never holds a partly
				// built node.
				AddNewChild(newAttributesNode);
			}
		}

		#endregion

		#region Internal methods

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			// The parent is expected to be a BaseGridNode, and a grid SDT overrides useAttributes:
			// with GridSDT set and useAttributes true, every candidate still becomes an
			// SDTVariableNode bound to that SDT field.
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sdtVar = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtVar.SDT = (Parent as BaseGridNode).GridSDT;
				sdtVar.CandidateInternalName = att.CandidateInternalName;
				sdtVar.Field = att.Field;
				atts.AddNewChild(sdtVar);
			}
			else
			{
				// With useAttributes true, only candidates whose BasedOn is an attribute produce a
				// node; other candidates are dropped with no variable in their place.
				if (!useAttributes)
				{
					VariableNode variableNode = new VariableNode(atts, atts.FormDesignerPart);
					variableNode.BasedOn = att.BasedOn;
					variableNode.Visible = att.VisibleDefault;
					variableNode.CandidateInternalName = att.CandidateInternalName;
					atts.AddNewChild(variableNode);
				}
				else
					if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
					attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					attNode.CandidateInternalName = att.CandidateInternalName;
					atts.AddNewChild(attNode);
				}
			}
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
