/*
 * Builds and renders the content of a free style grid's section. GetLayout hands rendering to the
 * section's AttributesNode child and returns null when there is none.
 * InferGridContentFromAttributes creates one AttributesNode, fills it through AddAttribute with
 * one node per qualifying candidate, and only then attaches it to the section. AddAttribute picks
 * the node kind from the parent grid: an SDT variable when the grid has a GridSDT, otherwise an
 * attribute or a variable depending on useAttributes.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false)]
    internal class FreeStyleSectionNode : global::Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode
    {
#pragma warning disable CS0108, CS0114

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string GetLayout(global::Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, global::System.Xml.XmlNode layoutRoot)
        {
            AttributesNode attributes = GetChildByType<AttributesNode>();
            if (attributes != null)
            {
                return attributes.GetLayout(s, layoutRoot);
            }
            return null;
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InferGridContentFromAttributes(global::System.Collections.Generic.List<global::Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty candidate list leaves the section untouched; otherwise the
            // AttributesNode is added even if no candidate qualifies, for example when
            // useAttributes is true and none is based on an attribute.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, FormDesignerPart);
                foreach (global::Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, atts, useAttributes);
                }
                AddNewChild(atts);
            }
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddAttribute(global::Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            // Expects the section's Parent to be a BaseGridNode whose GridSDT decides the branch;
            // each new node is created with atts as its parent and then registered with
            // AddNewChild.
            SDTVariableNode sdt;
            VariableNode variable;
            AttributeNode attribute;
            BaseGridNode grid = this.Parent as BaseGridNode;

            if (grid.GridSDT != null)
            {
                //Only if is a Free Grid with an SDT Collection
                sdt = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdt.SDT = grid.GridSDT;
                sdt.CandidateInternalName = att.CandidateInternalName;
                // In this branch the candidate's SDT field is copied and useAttributes plays no
                // part.
                sdt.Field = att.Field;
                atts.AddNewChild(sdt);
            }
            else if (useAttributes)
            {
                // With useAttributes set, a candidate based on anything other than an attribute
                // gets no node at all.
                if (att.BasedOn.BasedOn == global::Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
                {
                    //Is Attribute, add this to AttributesNode
                    attribute = new AttributeNode(atts, atts.FormDesignerPart);
                    // The attribute reference is built from the candidate's BasedOn key cast to
                    // EntityKey.
                    attribute.Attribute = new global::Jalnora.Architecture.Common.Objects.KBObjectReference((global::Jalnora.Udm.Framework.EntityKey)att.BasedOn.ObjKey);
                    attribute.Visible = att.VisibleDefault;
                    attribute.CandidateInternalName = att.CandidateInternalName;
                    atts.AddNewChild(attribute);
                }
            }
            else
            {
                variable = new VariableNode(atts, atts.FormDesignerPart);
                // A variable copies the candidate's whole BasedOn rather than a reference built
                // from its key.
                variable.BasedOn = att.BasedOn;
                variable.Visible = att.VisibleDefault;
                variable.CandidateInternalName = att.CandidateInternalName;
                atts.AddNewChild(variable);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // Fixed help page id for this node kind.
            return 20120;
        }
#pragma warning restore CS0108, CS0114
    }
}
