/*
 * Represents the column list of a grid in a web panel designer and turns it into web form output.
 * Paging, scroll and column-selection settings live in the node's property bag or in
 * this.Attributes. The settings get their defaults and visibility from GetDefaultValue and
 * IsVisibleProperty, which hand the paging names to ContentPagePropertiesBasicFunctions. Children
 * are created from candidate attributes as SDT, attribute or variable nodes, depending on the
 * parent grid. Markup comes from concatenating each child's output in child order. Much of the
 * code casts Parent to GridNode or BaseGridNode, so the node expects to sit directly under a grid.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.IntelliSense;
using Jalnora.SELDAZO.Common.Providers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.IntelliSense;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;    
using System.Linq;
using System.Text;
using LanviRa.Utils;
using LanviRa.Resources;
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Temporabily ignored")]
    public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGridElementContent, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent
    {
        /// <summary>
        /// Kept in the node's property bag under "Page"; GetDefaultValue and IsVisibleProperty
        /// answer for this name through ContentPagePropertiesBasicFunctions.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Rows Per Page")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        /// <summary>
        /// Used together with ScrollBar: InfiniteScrolling here plus Grid there makes
        /// HasInfiniteScrollInGrid true, which turns off FreezeColumnTitles in
        /// ISEnabledFreezeColumnTitlesProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }

        /// <summary>
        /// Only the Grid value counts toward HasInfiniteScrollInGrid; any other scroll bar leaves
        /// freeze titles available under the Classic generator.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }

        /// <summary>
        /// Its default is read from the model's WebPanelDesignerSettings. IsVisibleProperty shows
        /// it only when the parent grid generates settings or the root form uses the Responsive
        /// generator.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public Boolean AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<Boolean>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        /// <summary>
        /// This and the next two properties keep their values in this.Attributes through a
        /// singleton property definition, not through GetPropertyValue and SetPropertyValue.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(AllowRuntimeColumnReorderProperty))]
        public Common.PropertyDefinitions.RuntimeColumnReorderValue AllowRuntimeColumnReorder
        {
            get { return AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes); }
            set { AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
        public FreezeColumnTitlesEnum FreezeColumnTitles
        {
            get { return FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
            set { FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
        public HorizontalScrollEnum HorizontalScroll
        {
            get { return HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
            set { HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// The class names a user may pick for these conditions come from GetAvailableClasses.
        /// </summary>
        [NodePropertyDefinition]
        public ConditionalThemeClasses ConditionalRowClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
            set { SetPropertyValue("ConditionalRowClasses", value); }
        }

        /// <summary>
        /// Returns null when the parent is not a BaseGridNode, because of the as cast.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }

        /// <summary>
        /// Returns true only when a non-null default was found. For a name outside the switch,
        /// value is null and the result is false. AllowRuntimeColumnSelection is a bool, so once
        /// boxed it is never null and that case always returns true.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Page":
                case "ScrollBar":
                case "PageOptions":
                case "PagingMode":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "AllowRuntimeColumnSelection":
                    // The settings are read from the model on every call, so a change to the
                    // designer settings shows up in the next default.
                    value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
                    break;
                default:
                    value = null;
                    break;
            }
            return (value != null);
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                case "ScrollBar":
                case "PagingMode":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "AllowRuntimeColumnSelection":
                    // When the grid generates its own settings control, the option is shown
                    // whatever the generator is; otherwise it depends on the root form being
                    // Responsive.
                    if (this.GetParentBaseGridNode().GenerateGridSettings)
                        return true;
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                default:
                    // Any name not listed above throws, so only the five handled names may be
                    // passed in.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Enabled only under the Classic generator and without infinite scroll in the grid. For
        /// example, PagingMode InfiniteScrolling with ScrollBar Grid gives false even on a Classic
        /// form.
        /// </summary>
        public bool ISEnabledFreezeColumnTitlesProperty()
        {
            return !this.HasInfiniteScrollInGrid() && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic;
        }

        public bool HasInfiniteScrollInGrid()
        {
            return this.PagingMode == WebPanelBuilderGen.Nodes.PagingMode.InfiniteScrolling && this.ScrollBar == WebPanelBuilderGen.Nodes.ScrollBar.Grid;
        }

        public string[] GetAvailableClasses()
        {
            // Splits the comma-separated setting and trims each entry, so "a, b" becomes
            // ["a","b"]; an empty setting yields one empty string.
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
        }

        /// <summary>
        /// A hard cast: accessing this throws InvalidCastException if the parent is not a GridNode.
        /// </summary>
        private GridNode GridNode
        {
            get { return (GridNode)this.Parent; }
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Under a multiple-selection grid the columns may hold only actions, action groups and
            // variables. Otherwise the data column type follows the grid: SDT variables when
            // GridSDT is set, attributes when it is not.
            if (this.Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(VariableNode);
            }
            else
            {
                if ((this.Parent as GridNode).GridSDT != null)
                    yield return typeof(SDTVariableNode);
                else
                    yield return typeof(AttributeNode);
                yield return typeof(VariableNode);
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
            }
        }

        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list adds no children; each candidate otherwise goes through
            // AddAttribute in list order.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, useAttributes);
                }
        }

        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            AttributeNode attNode;
            VariableNode varNode;
            SDTVariableNode sdtNode;
            // An SDT-based grid takes precedence over useAttributes: every candidate becomes an
            // SDT field column bound to the grid's SDT.
            if (((BaseGridNode)this.Parent).GridSDT != null)
            {
                sdtNode = new SDTVariableNode(this, FormDesignerPart);
                sdtNode.SDT = ((BaseGridNode)this.Parent).GridSDT;
                sdtNode.CandidateInternalName = att.CandidateInternalName;
                sdtNode.Field = att.Field;
                this.AddNewChild(sdtNode);
            }
            else if (useAttributes)
            {
                // In attribute mode, only candidates based on an attribute produce a column; any
                // other candidate adds nothing.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    attNode = new AttributeNode(this, FormDesignerPart);
                    attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attNode.Visible = att.VisibleDefault;
                    this.AddNewChild(attNode);
                }
            }
            else
            {
                // Without attributes, every candidate becomes a variable named after it with the
                // same BasedOn and default visibility.
                varNode = new VariableNode(this, FormDesignerPart);
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
                varNode.CandidateInternalName = att.Name;
                // The two load flags are independent, so a grid with both a base transaction and a
                // data provider sets both.
                if (((BaseGridNode)this.Parent).BaseTrn != null)
                    varNode.LoadFromAttribute = true;
                if (((BaseGridNode)this.Parent).DataProvider != null)
                    varNode.LoadFromDataProvider = true;
                this.AddNewChild(varNode);
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            sb = new StringBuilder();
            // The foreach casts each child to IWebFormGenerator, so a child that does not
            // implement it throws. Outputs are joined in child order with no separator.
            foreach (IWebFormGenerator part in this.Children)
            {
                sb.Append(part.GetWebForm(webFormPart));
            }

            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            sb = new StringBuilder();
            // Same as GetWebForm, but each child must implement IAbstractWebFormGenerator and
            // contributes its abstract form.
            foreach (IAbstractWebFormGenerator part in this.Children)
            {
                sb.Append(part.GetAbstractWebForm(webFormPart));
            }

            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 20551;
        }

        #region IGridElementContent Members

        /// <summary>
        /// The grid view itself carries no security, so there is no security condition either.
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
            // The grid view is identified by the parent grid's internal name, not by this node's
            // own name.
            return this.GridNode.InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GridViewImage;
        }

        string IGridElementContent.GetContainerTableName()
        {
            return LanviRa.Utils.ControlNames.GetMainGridContainer(this.GridNode.InternalName);
        }

        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            // Lists controls tied to the grid view: the paging container, then the settings
            // container, each only if the grid generates it.
            if (this.GridNode.ShouldGeneratePaging())
                yield return IGridExtensions.PagingControlContainerName(this.GridNode.InternalName);
            if (this.GridNode.ShouldGenerateGridSettings())
                yield return IGridExtensions.SettingsControlContainerName(this.GridNode.InternalName);

            // Action regions are checked only when the grid has an actions container, because
            // HasActionWithPosition casts that container to ActionsNode.
            if (this.GridNode.IWebFormActionsContainer != null)
            {
                if (this.HasActionWithPosition("Grid-Associated (Left)"))
                    yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
                if (this.HasActionWithPosition("Grid-Associated (Right)"))
                    yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
            }
        }

        public bool HasActionWithPosition(string region)
        {
            // A region counts as used if the actions node has an action placed there, or if any
            // export generator that should be generated sits at that position. For example, an
            // active export at "Grid-Associated (Right)" makes that region count even with no
            // actions.
            if (((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition(region))
                return true;
            return ((GridNode)this.GridNode).ExportGenerators.List.Where(g => g.ShouldBeGenerated).FirstOrDefault(x => x.Position == region) != null;
        }

        /// <summary>
        /// The grid view adds no on-active-view code.
        /// </summary>
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
        }

        #endregion

        #region IVariablesGenerator
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The columns node declares no form variables of its own.
            return Enumerable.Empty<FormVariable>();
        }

        #endregion

        #region IStandardGridContent

        IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
        {
            // Each child is cast on enumeration, so a child that is not an IStandardGridColumn
            // throws only when it is reached.
            get { return this.Children.Cast<IStandardGridColumn>(); }
        }

        #endregion

        #region IContentPageProperties members

        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            // Exposes the base node's FormDesignerPart to ContentPagePropertiesBasicFunctions
            // through the interface.
            get { return this.FormDesignerPart; }
        }

        #endregion
    }
}
