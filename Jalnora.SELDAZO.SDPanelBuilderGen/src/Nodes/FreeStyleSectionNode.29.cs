/*
 * Holds a free-style grid's content as a child AttributesNode and turns candidate attributes into
 * that content. GetLayout delegates to the AttributesNode and returns null when there is none.
 * InferGridContentFromAttributes builds a new AttributesNode and lets AddAttribute create one
 * child node per candidate: an SDT variable, an attribute or a plain variable. It then attaches
 * the filled node to the section.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Core.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    class FreeStyleSectionNode : BaseDesignerNode
    {
        internal string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            AttributesNode attsNode = this.GetChildByType<AttributesNode>();
            if (attsNode != null)
            {
                return attsNode.GetLayout(s, layoutRoot);
            }
            return null;
        }

        /// <summary>
        /// Does nothing for a null or empty list. Every other call adds one more AttributesNode
        /// child and leaves existing children untouched.
        /// </summary>
        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                #region CreateAttributsAndVariableFromScratch
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }
                // The attributes node is filled first and attached to this section afterwards.
                this.AddNewChild(atts);
                #endregion
            }
        }

        /// <summary>
        /// The parent must be a BaseGridNode, because any other parent turns the `as` cast into
        /// null and the GridSDT access throws. A grid SDT takes precedence over useAttributes.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode sdtVar = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdtVar.SDT = (this.Parent as BaseGridNode).GridSDT;
                sdtVar.CandidateInternalName = att.CandidateInternalName;
                sdtVar.Field = att.Field;

                atts.AddNewChild(sdtVar);
            }
            else if (useAttributes)
            {
                // With useAttributes set, only candidates based on an attribute get a node and the
                // rest are dropped. For example, two attribute-based candidates and one of another
                // kind yield two AttributeNodes.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode newAtt = new AttributeNode(atts, atts.FormDesignerPart);

                    newAtt.Attribute = new KBObjectReference((EntityKey)att.BasedOn.ObjKey);
                    newAtt.Visible = att.VisibleDefault;
                    newAtt.CandidateInternalName = att.CandidateInternalName;

                    atts.AddNewChild(newAtt);
                }
            }
            else
            {
                VariableNode simpleVar = new VariableNode(atts, atts.FormDesignerPart);

                simpleVar.BasedOn = att.BasedOn;
                simpleVar.Visible = att.VisibleDefault;
                simpleVar.CandidateInternalName = att.CandidateInternalName;

                atts.AddNewChild(simpleVar);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
