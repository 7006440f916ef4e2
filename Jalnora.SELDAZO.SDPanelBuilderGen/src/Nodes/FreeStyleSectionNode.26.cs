/*
 * Defines the section node that sits inside a grid and holds the grid's AttributesNode. It
 * produces its layout by handing the call to that child. It can also build the child from a list
 * of candidate attributes, choosing for each one an SDT variable, an attribute node or a variable
 * node.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Xml;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.MenuActions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.SchemaModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.ContextCommands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	class FreeStyleSectionNode : BaseDesignerNode
	{
		/// <summary>
		/// Returns null, rather than an empty string, when the section has no AttributesNode child.
		/// </summary>
		internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			AttributesNode atts = this.GetChildByType<AttributesNode>();
			if (atts != null)
			{
				return atts.GetLayout(s, layoutRoot);
			}
			return null;
		}

		/// <summary>
		/// Does nothing for a null or empty list. Otherwise it builds a fresh AttributesNode, fills
		/// it, and only then attaches it. Each call adds another AttributesNode.
		/// </summary>
		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, atts, useAttributes);
				}
				this.AddNewChild(atts);
			}
		}

        /// <summary>
        /// The parent must be a BaseGridNode; otherwise the as cast gives null and the member
        /// access throws. An SDT on the grid takes precedence over useAttributes, so SDT grids
        /// always get SDT variables.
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
                return;
            }

            if (useAttributes)
            {
                // When useAttributes is set, candidates not based on an attribute are dropped
                // without adding any node.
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

            // This branch is reached only when there is no grid SDT and useAttributes is false.
            // Every candidate then becomes a variable with the same BasedOn.
            VariableNode variable = new VariableNode(atts, atts.FormDesignerPart);
            variable.BasedOn = att.BasedOn;
            variable.Visible = att.VisibleDefault;
            variable.CandidateInternalName = att.CandidateInternalName;
            atts.AddNewChild(variable);
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
