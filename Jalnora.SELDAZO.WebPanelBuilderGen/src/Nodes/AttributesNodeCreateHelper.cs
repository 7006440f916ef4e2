/*
 * Fills an attributes section with one child node for each candidate attribute, in list order. The
 * kind of child depends on whether the section is bound to an SDT and on the useAttributes flag.
 */
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class AttributesNode
    {
        /// <summary>
        /// A section bound to an SDT always gets SDTVariableNode children whose Field is the
        /// candidate name, and useAttributes is ignored. Otherwise useAttributes chooses between
        /// attribute references and variables based on the candidate. Each child copies
        /// VisibleDefault, and an empty list adds nothing.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<ObjectDesigner.AbstractAttribute> candidateAttributes, Boolean useAttributes)
        {
            foreach (var attribute in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        AttributeNode newAttribute = new AttributeNode(this, FormDesignerPart);
                        newAttribute.Attribute = new Artech.Architecture.Common.Objects.KBObjectReference(attribute.BasedOn.ObjKey);
                        newAttribute.Visible = attribute.VisibleDefault;
                        AddNewChild(newAttribute);
                    }
                    else
                    {
                        VariableNode newVariable = new VariableNode(this, FormDesignerPart);
                        newVariable.BasedOn = attribute.BasedOn;
                        newVariable.Visible = attribute.VisibleDefault;
                        AddNewChild(newVariable);
                    }
                }
                else
                {
                    SDTVariableNode newSDTAttribute = new SDTVariableNode(this, FormDesignerPart);
                    newSDTAttribute.Field = attribute.Name;
                    newSDTAttribute.Visible = attribute.VisibleDefault;
                    AddNewChild(newSDTAttribute);
                }
            }
        }

    }
}
