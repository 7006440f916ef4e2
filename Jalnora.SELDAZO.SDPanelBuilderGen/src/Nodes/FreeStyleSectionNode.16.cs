/*
 * Builds and renders the content section of a grid. Layout is delegated to the section's
 * AttributesNode child. When content is inferred, a new AttributesNode is filled with one child
 * per candidate attribute and then attached to this section. The kind of child is chosen first by
 * whether the parent grid has an SDT, and only then by the useAttributes flag.
 */
using System.Collections.Generic;
using System.Xml;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Provides the layout and structure used in the representation 
    /// of a FreeStyle(Attributes and SDTConstants) section within a grid.
    /// </summary>

    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof (Icons), InternalNameVisible = false)]
    internal class FreeStyleSectionNode : BaseDesignerNode
    {
        /// <summary>
        /// Returns null when the section has no AttributesNode; the caller's StringBuilder appends
        /// nothing in that case.
        /// </summary>
        internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            AttributesNode atts = GetChildByType<AttributesNode>();
            if (atts != null)
            {
                return atts.GetLayout(s, layoutRoot);
            }
            return null;
        }

        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty candidate list leaves the section unchanged: no AttributesNode is
            // created.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);

                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }

                // The container is attached only after it has been filled, and it is attached even
                // if every candidate was skipped.
                AddNewChild(atts);
            }
        }

        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            // A grid SDT takes precedence: each candidate becomes an SDT variable bound to the
            // grid's SDT and to the attribute's Field, and useAttributes is ignored.
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode var = new SDTVariableNode(atts, atts.FormDesignerPart);
                var.SDT = (this.Parent as BaseGridNode).GridSDT;
                var.CandidateInternalName = att.CandidateInternalName;
                var.Field = att.Field;
                atts.AddNewChild(var);
            }
            else if (useAttributes)
            {
                // With useAttributes set, only candidates based on an attribute produce a child;
                // candidates with any other BasedOn kind are dropped silently.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attribute = new AttributeNode(atts, atts.FormDesignerPart);
                    attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attribute.CandidateInternalName = att.CandidateInternalName;
                    attribute.Visible = att.VisibleDefault;
                    atts.AddNewChild(attribute);
                }
            }
            else
            {
                // Without an SDT and without useAttributes, every candidate becomes a variable
                // that copies the candidate's BasedOn, name and default visibility.
                VariableNode var = new VariableNode(atts, atts.FormDesignerPart);
                var.BasedOn = att.BasedOn;
                var.CandidateInternalName = att.CandidateInternalName;
                var.Visible = att.VisibleDefault;
                atts.AddNewChild(var);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
