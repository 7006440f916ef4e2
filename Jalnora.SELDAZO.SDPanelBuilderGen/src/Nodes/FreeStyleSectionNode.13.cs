/*
 * Represents the single content section of a free-style grid. Its layout is whatever its
 * AttributesNode child produces, or null when there is no such child. When attributes are dropped
 * on the parent grid, InferGridContentFromAttributes builds one new AttributesNode, adds one child
 * node per candidate, and only then attaches it to the section. A candidate becomes an SDT
 * variable when the parent grid has an SDT. Otherwise it becomes a plain variable, or, in
 * attribute mode and when it is based on an attribute, an attribute node.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts.SDPanel;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using LanviRa.Resources;
using System.Xml;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout",
        typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    internal class FreeStyleSectionNode : BaseDesignerNode
    {

        /// <summary>
        /// Choose the correct layout depending on the parent node size and orientation
        /// </summary>
        /// <param name="s"></param>
        /// <param name="layoutRoot"></param>
        /// <returns></returns>
        internal String GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            AttributesNode atts = GetChildByType<AttributesNode>();
            if (atts != null)
                return atts.GetLayout(s, layoutRoot);
            else
                return null;
        }



        /// <summary>
        /// Analizes the arbitrary list of attributes and ensures that they can be added into the grid.
        /// </summary>
        /// <param name="candidateAttributes">Arbitrary list of attributes being dropped into parent node.</param>
        /// <param name="useAttributes">Determines whether base attributes or the list of candidateAttributes</param>
        public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list adds nothing, so no empty AttributesNode is ever attached.
            if (candidateAttributes != null) 
            {
                if (candidateAttributes.Count > 0) 
                {
                    AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                    foreach (AbstractAttribute att in candidateAttributes) 
                    {
                        AddAttribute(att, atts, useAttributes);
                    }
                    AddNewChild(atts);   
                }
            }
        }

        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            // Precondition: the section's parent must be a BaseGridNode, because the result of the
            // as-cast is used in the next line without a null check.
            BaseGridNode parentGrid = this.Parent as BaseGridNode;
            // The SDT check comes first, so useAttributes has no effect for SDT grids.
            if (parentGrid.GridSDT != null)
            {
                SDTVariableNode attNode = new SDTVariableNode(atts, atts.FormDesignerPart);
                attNode.CandidateInternalName = att.CandidateInternalName;
                attNode.SDT = parentGrid.GridSDT;
                attNode.Field = att.Field;
                atts.AddNewChild(attNode);
            }
            else if (!useAttributes) 
            {
                VariableNode varNode = new VariableNode(atts, atts.FormDesignerPart);
                varNode.CandidateInternalName = att.CandidateInternalName;
                varNode.BasedOn = att.BasedOn;

                varNode.Visible = att.VisibleDefault;
                atts.AddNewChild(varNode);
            }
            else 
            {
                // In attribute mode, a candidate based on anything other than an attribute is
                // skipped without notice. For example, of three candidates where one is based on a
                // variable, only two attribute nodes are created.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attributeNode = new AttributeNode(atts, atts.FormDesignerPart);
                    attributeNode.CandidateInternalName = att.CandidateInternalName;

                    // The attribute is referenced through the candidate's object key rather than
                    // stored by name.
                    attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attributeNode.Visible = att.VisibleDefault;
                    atts.AddNewChild(attributeNode);
                }
            }

        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
