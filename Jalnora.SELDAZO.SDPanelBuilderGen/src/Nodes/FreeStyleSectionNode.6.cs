/*
 * Represents the section inside a grid that holds an Attributes child. GetLayout forwards layout
 * generation to that child. InferGridContentFromAttributes builds a new Attributes child from
 * candidate attributes. It adds one node per candidate, or skips the candidate, depending on the
 * parent grid's SDT and the useAttributes flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection",
		false,
		@"LanviRa.Resources.Icons, Layout",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false
	)]

	class FreeStyleSectionNode : BaseDesignerNode
	{
		/// <summary>
		/// Returns null when the section has no Attributes child.
		/// </summary>
		internal string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			AttributesNode attributes = GetChildByType<AttributesNode>();
			if (attributes != null)
				return attributes.GetLayout(s, layoutRoot);

			return null;
		}

		/// <summary>
		/// A null or empty candidate list adds nothing; otherwise one new Attributes node is filled
		/// and attached after all candidates are processed.
		/// </summary>
		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				//matching attributes
				AttributesNode newAttributes = new AttributesNode(this, FormDesignerPart);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, newAttributes, useAttributes);
				}

				this.AddNewChild(newAttributes);
			}
		}

		/// <summary>
		/// The parent is cast to BaseGridNode, and a set GridSDT takes precedence over
		/// useAttributes. With useAttributes, candidates not based on an attribute are skipped;
		/// without it, every candidate becomes a VariableNode.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sdtVariable = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtVariable.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtVariable.CandidateInternalName = att.CandidateInternalName;
				sdtVariable.Field = att.Field;
				atts.AddNewChild(sdtVariable);
			}
			else if (useAttributes)
			{
				//True Attributes Only when they are real attributes, not system Variables (useAttributes)
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attribute = new AttributeNode(atts, atts.FormDesignerPart);
					attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attribute.Visible = att.VisibleDefault;
					attribute.CandidateInternalName = att.CandidateInternalName;
					atts.AddNewChild(attribute);
				}
			}
			else
			{
				VariableNode variable = new VariableNode(atts, atts.FormDesignerPart);
				variable.BasedOn = att.BasedOn;
				variable.Visible = att.VisibleDefault;
				variable.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild(variable);
			}
		}

		/// <summary>
		/// Fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
