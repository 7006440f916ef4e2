/*
 * Represents the columns of a grid in the web panel designer. It decides which column node types
 * may be added for the grid's context and fills the columns from a list of attributes in the
 * wizard. It also builds the web form and abstract web form markup by joining each child's output
 * in the order of Children.
 */
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns",
        typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator
    {
        protected override IEnumerable<System.Type> GetSupportChildsTypes()
        {
            // Under a MultipleSelectionNode grandparent, only action, combo and variable columns
            // are offered, and yield break stops the grid-based types below from being returned.
            if (this.Parent.Parent != null && this.Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(VariableNode);
                yield break;
            }

            // The parent is treated as a GridNode here. When the grid has an SDT, its columns are
            // SDT field nodes; otherwise they are attribute nodes, and only one of the two is
            // offered.
            if ((this.Parent as GridNode).GridSDT != null)
                yield return typeof(SDTVariableNode);
            else
                yield return typeof(AttributeNode);

            yield return typeof(VariableNode);
            yield return typeof(ActionNode);
            yield return typeof(ComboNode);
        }

        #region Wizard

        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list adds nothing. Otherwise each attribute is handed to
            // AddAttribute in list order and yields at most one new column.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (var candidateAttribute in candidateAttributes)
                {
                    AddAttribute(candidateAttribute, useAttributes);
                }
            }
        }

        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            SDTVariableNode sdtVariableNode = null;
            VariableNode variableNode = null;
            AttributeNode attributeNode = null;

            // A grid SDT takes precedence over useAttributes: every candidate becomes an SDT field
            // column, whatever the flag says.
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                sdtVariableNode = new SDTVariableNode(this, FormDesignerPart);
                sdtVariableNode.SDT = (this.Parent as BaseGridNode).GridSDT;
                sdtVariableNode.CandidateInternalName = att.CandidateInternalName;
                sdtVariableNode.Field = att.Field;
                AddNewChild(sdtVariableNode);
            }
            else
            {
                if (useAttributes)
                {
                    // In attribute mode, candidates whose BasedOn is not an attribute are skipped
                    // silently, so the column count can be lower than the list count.
                    if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        attributeNode = new AttributeNode(this, FormDesignerPart);
                        attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        attributeNode.Visible = att.VisibleDefault;
                        AddNewChild(attributeNode);
                    }
                }
                else
                {
                    // In variable mode, every candidate becomes a variable column that shares the
                    // candidate's BasedOn definition and takes its name as the candidate internal
                    // name.
                    variableNode = new VariableNode(this, FormDesignerPart);
                    variableNode.BasedOn = att.BasedOn;
                    variableNode.Visible = att.VisibleDefault;
                    variableNode.CandidateInternalName = att.Name;

                    // The two load flags are independent, so a grid with both a base transaction
                    // and a data provider sets both.
                    if ((this.Parent as BaseGridNode).BaseTrn != null)
                    {
                        variableNode.LoadFromAttribute = true;
                    }

                    if ((this.Parent as BaseGridNode).DataProvider != null)
                    {
                        variableNode.LoadFromDataProvider = true;
                    }

                    AddNewChild(variableNode);
                }
            }
        }
        #endregion

        #region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder gridContent = new StringBuilder();

            // The foreach casts each child to IWebFormGenerator, so a child that does not
            // implement it throws InvalidCastException instead of being skipped.
            foreach (IWebFormGenerator childNode in Children)
            {
                gridContent.Append(childNode.GetWebForm(webFormPart));
            }

            return gridContent.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder gridContent = new StringBuilder();

            // Same as GetWebForm, but it joins each child's abstract form output and casts each
            // child to IAbstractWebFormGenerator.
            foreach (IAbstractWebFormGenerator childNode in Children)
            {
                gridContent.Append(childNode.GetAbstractWebForm(webFormPart));
            }

            return gridContent.ToString();
        }

        #endregion
        #region IHelpable members
        public override int GetHelpPageId()
        {
            return 19994;
        }
        #endregion
    }
}
