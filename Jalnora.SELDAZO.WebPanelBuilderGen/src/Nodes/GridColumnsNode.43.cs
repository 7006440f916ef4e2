/*
 * Acts as the Columns node under a grid in the designer tree. It limits which column node types
 * may be added beneath it, based on the parent grid and whether that grid is bound to an SDT. It
 * turns candidate attributes into column children and builds web form markup by joining each
 * child's output in child order. It also answers the grid-content contract by reporting no
 * security and naming the paging, settings and grid-associated action containers that sit beside
 * the grid view. The parent is expected to be a grid node, because several members cast Parent to
 * one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Factories;
using Jalnora.Genexus.Common.Entities.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Factories.SDT;
using Jalnora.SELDAZO.Common.SDT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent
    {
        /// <summary>
        /// Casts Parent directly, so an InvalidCastException is thrown if this node is not placed
        /// under a GridNode.
        /// </summary>
        private GridNode GridNode
        {
            get
            {
                return (GridNode)this.Parent;
            }
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Under a multiple-selection grid, only action, combo and variable columns are
            // allowed, and attribute or SDT columns are never offered.
            if (this.Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ComboNode);
                yield return typeof(VariableNode);
                yield break;
            }
            // An SDT-bound grid offers SDT variable columns in place of attribute columns, and the
            // other three types follow in both cases.
            if ((this.Parent as GridNode).GridSDT != null)
            {
                yield return typeof(SDTVariableNode);
            }
            else
            {
                yield return typeof(AttributeNode);
            }
            yield return typeof(VariableNode);
            yield return typeof(ActionNode);
            yield return typeof(ComboNode);
        }

        /// <summary>
        /// A null or empty list adds nothing; otherwise each attribute becomes at most one child,
        /// added in list order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute attribute in candidateAttributes)
                {
                    this.AddAttribute(attribute, useAttributes);
                }
            }
        }

        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            VariableNode varNode;
            SDTVariableNode sdtVarNode;
            AttributeNode attExtNode;

            // The SDT check comes first, so an SDT-bound grid always gets SDT variable columns and
            // useAttributes is ignored.
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                sdtVarNode = new SDTVariableNode(this, this.FormDesignerPart);
                sdtVarNode.SDT = (this.Parent as BaseGridNode).GridSDT;
                sdtVarNode.CandidateInternalName = att.CandidateInternalName;
                sdtVarNode.Field = att.Field;
                base.AddNewChild(sdtVarNode);
            }
            else if (useAttributes)
            {
                // With useAttributes set, only attributes whose BasedOn kind is Attribute produce
                // a node, and any other candidate is skipped without a column.
                if (BasedOnType.Attribute == att.BasedOn.BasedOn)
                {
                    attExtNode = new AttributeNode(this, this.FormDesignerPart) { Attribute = new KBObjectReference(att.BasedOn.ObjKey), Visible = att.VisibleDefault };
                    base.AddNewChild(attExtNode);
                }
            }
            else
            {
                varNode = new VariableNode(this, this.FormDesignerPart);
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
                varNode.Name = att.Name;
                // The two load flags are independent, so a grid with both a base transaction and a
                // data provider gets a variable with both set.
                if ((this.Parent as BaseGridNode).BaseTrn != null)
                {
                    varNode.LoadFromAttribute = true;
                }
                if ((this.Parent as BaseGridNode).DataProvider != null)
                {
                    varNode.LoadFromDataProvider = true;
                }

                base.AddNewChild(varNode);
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Each child is cast to IWebFormGenerator while iterating, and a child that does not
            // implement it throws; the markup follows child order.
            foreach (IWebFormGenerator item in this.Children)
            {
                sb.Append(item.GetWebForm(webFormPart));
            }
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Same concatenation as GetWebForm, but uses the abstract form output of each child.
            foreach (IAbstractWebFormGenerator item in this.Children)
            {
                sb.Append(item.GetAbstractWebForm(webFormPart));
            }
            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19994;
        }

        
        #region IGridElementContent Members

        bool IGridElementContent.HasSecurity()
        {
            return false; // gridColumns doesn't have dataprovider thus can't have security
        }
        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            // Null signals that there is no active-view security condition to emit, consistent
            // with HasSecurity returning false.
            return null;
        }

        /// <summary>
        /// gets the delegate code for RowDataBound event
        /// </summary>
        string IGridElementContent.GetCode()
        {
            return GridNode.InternalName;
        }

        /// <summary>
        /// Gets a button image
        /// </summary>
        /// <returns>Image object</returns>
        Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
        {
            return Common.Entities.GlobalSettings.GridViewImage;
        }
        string IGridElementContent.GetContainerTableName()
        {
            // The container name is derived only from the parent grid's internal name, so renaming
            // the grid changes it.
            return ControlNames.GetMainGridContainer(GridNode.InternalName);
        }

        /// <summary>
        /// If we have actions and or paging in this grid we need to be careful with the rowdatabound event. The code must be
        /// changed for this.
        /// </summary>
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            // Names are yielded lazily in a fixed order (paging, settings, left actions, right
            // actions), each only when its condition holds, so the sequence may be empty.
            if (this.GridNode.ShouldGeneratePaging())
            {
                yield return Common.Grid.PagingControlContainerName(this.GridNode.InternalName);
            }
            if (this.GridNode.ShouldGenerateGridSettings())
            {
                yield return Common.Grid.SettingsControlContainerName(this.GridNode.InternalName);
            }
            // Without an actions container, neither grid-associated action region is reported.
            if (this.GridNode.IWebFormActionsContainer != null)
            {
                if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Left)"))
                {
                    yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
                }
                if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition("Grid-Associated (Right)"))
                {
                    yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
                }
            }
            yield break;
        }
        /// <summary>
        /// When IGridElementContent we need to append the code for the delegate onactiveview if there is any
        /// </summary>
        /// <param name="sb">stringbuilder to append the code to</param>
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
            // nothing to do for this content
        }
        #endregion
    }
}
