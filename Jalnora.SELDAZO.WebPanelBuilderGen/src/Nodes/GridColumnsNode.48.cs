/*
 * Represents the columns section of a grid in a web panel designer tree. It decides which column
 * node kinds may be added, builds column nodes from candidate attributes, and renders web form
 * markup by joining its children's output. As grid element content, it reports the parent grid's
 * name, its container table and the controls tied to the grid view. The parent is expected to be a
 * grid node, since several members cast Parent straight to a grid type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
    {
#region Overriden methods
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Under a multiple-selection node, only action, combo and variable columns are
            // offered. The yield break keeps SDT and attribute columns from being added after
            // them.
            if (Parent.Parent != null && Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(VariableNode);
                yield break;
            }

            // A grid bound to an SDT offers SDT variable columns in place of attribute columns.
            // Variable, action and combo columns follow in both cases.
            if ((Parent as GridNode).GridSDT != null)
                yield return typeof(SDTVariableNode);
            else
                yield return typeof(AttributeNode);

            yield return typeof(VariableNode);
            yield return typeof(ActionNode);
            yield return typeof(ComboNode);
        }
        #endregion

        /// <summary>
        /// Hard cast, so a parent of another type throws InvalidCastException when any member uses
        /// this property.
        /// </summary>
        private GridNode GridNode
        {
            get
            {
                return (GridNode)Parent;
            }
        }

        /// <summary>
        /// A null or empty list adds nothing. Otherwise each candidate goes through AddAttribute in
        /// list order, and may or may not yield a column.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, useAttributes);
                }
            }
        }

        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            SDTVariableNode nodeSDT = null;
            VariableNode nodeVariable = null;
            AttributeNode nodeAttribute = null;
            // Three-way choice. An SDT-bound grid always gets an SDT variable column; otherwise
            // useAttributes picks an attribute column; otherwise a variable column is made. For
            // example, with useAttributes true and a candidate not based on an attribute, all
            // three locals stay null and no child is added.
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                nodeSDT = new SDTVariableNode(this, FormDesignerPart);
                nodeSDT.SDT = (Parent as BaseGridNode).GridSDT;
                nodeSDT.CandidateInternalName = att.CandidateInternalName;
            }
            else if (useAttributes)
            {
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    nodeAttribute = new AttributeNode(this, FormDesignerPart);
                    nodeAttribute.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
                    nodeAttribute.Visible = att.VisibleDefault;
                }
            }
            else
            {
                nodeVariable = new VariableNode(this, FormDesignerPart);

                nodeVariable.BasedOn = att.BasedOn;
                nodeVariable.Visible = att.VisibleDefault;
                nodeVariable.CandidateInternalName = att.Name;

                // The two load flags are independent, so a grid with both a base transaction and a
                // data provider sets both.
                if ((Parent as BaseGridNode).BaseTrn != null)
                    nodeVariable.LoadFromAttribute = true;

                if ((Parent as BaseGridNode).DataProvider != null)
                    nodeVariable.LoadFromDataProvider = true;
            }
            // Field is assigned here, just before the SDT node is added, so the node is complete
            // when it joins the tree. At most one of the three nodes is non-null, so at most one
            // child is added per candidate.
            if (nodeSDT != null)
            {
                nodeSDT.Field = att.Field;
                AddNewChild(nodeSDT);
            }
            else if (nodeVariable != null)
            {
                AddNewChild(nodeVariable);
            }
            else if (nodeAttribute != null)
            {
                AddNewChild(nodeAttribute);
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder builder = new StringBuilder();

            // The foreach casts every child to IWebFormGenerator. Output follows child order with
            // no separator.
            foreach (IWebFormGenerator child in Children)
            {
                builder.Append(child.GetWebForm(webFormPart));
            }

            return builder.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder builder = new StringBuilder();

            // Same as GetWebForm, but each child must implement IAbstractWebFormGenerator.
            foreach (IAbstractWebFormGenerator child in Children)
            {
                builder.Append(child.GetAbstractWebForm(webFormPart));
            }

            return builder.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19994;
        }

        /// <summary>
        /// Columns carry no security of their own. No active-view condition is returned, and the
        /// code used is the parent grid's internal name.
        /// </summary>
        bool IGridElementContent.HasSecurity()
        {
            return false;
        }

        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            return null;
        }

        string IGridElementContent.GetCode()
        {
            return GridNode.InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GridViewImage;
        }

        string IGridElementContent.GetContainerTableName()
        {
            return ControlNames.GetMainGridContainer(GridNode.InternalName);
        }

        /// <summary>
        /// Yields the paging container, then the settings container, then the left and then the
        /// right action regions. Each appears only when its condition holds, so the sequence can be
        /// empty.
        /// </summary>
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            if (GridNode.ShouldGeneratePaging())
            {
                yield return Jalnora.SELDAZO.Common.Grid.PagingControlContainerName(GridNode.InternalName);
            }

            if (GridNode.ShouldGenerateGridSettings())
            {
                yield return Jalnora.SELDAZO.Common.Grid.SettingsControlContainerName(GridNode.InternalName);
            }

            // Action regions are checked only when the grid has an actions container.
            if (GridNode.IWebFormActionsContainer != null)
            {
                if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
                {
                    yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
                }

                if (GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
                {
                    yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
                }
            }
        }

        /// <summary>
        /// Columns add no code when the grid view becomes active.
        /// </summary>
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
        }
    }
}
