/*
 * Defines a free-style section node in the form designer that offers grid and attribute insertion
 * commands and can fill itself from a list of candidate attributes. InferGridContentFromAttributes
 * creates a single attributes container child and passes each candidate to AddAttribute.
 * AddAttribute then uses the parent grid's state to decide what kind of child node to add. The
 * parent grid's SDT takes priority over the useAttributes flag, and the grid's transaction or data
 * provider only affects how variables are loaded.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using SELDAZO.Packages.Editors.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Common.Edit.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands
    {
        /// <summary>
        /// Commands are yielded lazily in this fixed order, and each enumeration creates fresh
        /// command instances.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list adds nothing, not even an empty attributes container.
            if(candidateAttributes != null && candidateAttributes.Count > 0)
            {
                AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
                this.AddNewChild(atts);
                foreach(AbstractAttribute foundAttribute in candidateAttributes)
                {
                    AddAttribute(foundAttribute, atts, useAttributes);
                }
            }
        }

        /// <summary>
        /// Relies on Parent being a BaseGridNode, and reads its GridSDT, BaseTrn and DataProvider
        /// again on each call rather than caching them.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
        {
            SDTVariableNode sdt;
            VariableNode variable;
            AttributeNode attribute;
            // When the grid is based on an SDT, every candidate becomes an SDT field node
            // regardless of useAttributes.
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                sdt = new SDTVariableNode(atts, atts.FormDesignerPart);
                sdt.SDT = (Parent as BaseGridNode).GridSDT;
                sdt.CandidateInternalName = att.CandidateInternalName;
                sdt.Field = att.Field;
                atts.AddNewChild(sdt);
            }
            else if(useAttributes)
            {
                // Candidates not based on an attribute are skipped in this branch, so the
                // container may end up with fewer children than there were candidates.
                if (att.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
                {
                    attribute = new AttributeNode(atts, atts.FormDesignerPart);
                    attribute.CandidateInternalName = att.CandidateInternalName;
                    attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attribute.Visible = att.VisibleDefault;
                    atts.AddNewChild(attribute);
                }
            }
            else
            {
                variable = new VariableNode(atts, atts.FormDesignerPart);
                variable.CandidateInternalName = att.CandidateInternalName;
                variable.BasedOn = att.BasedOn;
                variable.Visible = att.VisibleDefault;
                // Both load flags end up set when the grid has both a transaction and a data
                // provider.
                if ((Parent as BaseGridNode).BaseTrn != null)
                {
                    variable.LoadFromAttribute = true;
                }
                if ((Parent as BaseGridNode).DataProvider != null)
                {
                    variable.LoadFromDataProvider = true;
                }
                atts.AddNewChild(variable);
            }
        }

        public override int GetHelpPageId()
        {
            return 20120;
        }
    }
}
