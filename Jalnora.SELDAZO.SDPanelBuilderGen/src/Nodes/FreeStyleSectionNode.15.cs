/*
 * Defines the section node that lives inside a grid and holds an AttributesNode with the grid's
 * content. GetLayout hands layout generation to that child. InferGridContentFromAttributes builds
 * a new AttributesNode and adds one child per candidate, chosen by the parent grid and the
 * useAttributes flag. The AttributesNode is attached only after it has been filled, and a null or
 * empty candidate list adds nothing.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	class FreeStyleSectionNode : BaseDesignerNode
	{
		internal string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			AttributesNode atts = GetChildByType<AttributesNode>();
			return atts?.GetLayout(s, layoutRoot);
		}

		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
            if ((candidateAttributes != null) && (candidateAttributes.Count > 0))
            {                
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }

                AddNewChild(atts);
            }
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			// When the parent grid has a GridSDT, every candidate becomes an SDTVariableNode bound
			// to that SDT, and useAttributes is ignored.
			if (Parent as BaseGridNode != null && (((BaseGridNode)Parent).GridSDT != null))
			{
				SDTVariableNode sdtVariable = new SDTVariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				sdtVariable.Field = att.Field;
				sdtVariable.CandidateInternalName = att.CandidateInternalName;
				sdtVariable.SDT = ((BaseGridNode)Parent).GridSDT;
				atts.AddNewChild(sdtVariable);
                return;
			}

			if (useAttributes)
			{
				// With useAttributes, candidates not based on an attribute are skipped silently.
				// For example, three candidates of which two are attribute-based yield two
				// AttributeNodes.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attNode = new AttributeNode(atts, (FormDesignerPart)atts.FormDesignerPart);
					attNode.CandidateInternalName = att.CandidateInternalName;
					attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					atts.AddNewChild(attNode);
				}
			}
			else
			{
				// Without useAttributes, every candidate becomes a VariableNode that copies its
				// BasedOn and visibility, whatever kind it is based on.
				VariableNode variables = new VariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				variables.CandidateInternalName = att.CandidateInternalName;
				variables.BasedOn = att.BasedOn;
				variables.Visible = att.VisibleDefault;
				atts.AddNewChild(variables);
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
