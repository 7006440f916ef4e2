/*
 * Holds a grid's column set as a designer node: it stores the grid's paging, scrolling and runtime
 * column options, supplies defaults and visibility for some of them, and builds child column nodes
 * from candidate attributes. Which child types are allowed depends on the parent grid: actions and
 * variables under a multiple-selection grandparent, otherwise SDT variable nodes when the grid has
 * an SDT and attribute nodes when it does not. Web form output is each child's markup joined in
 * child order. Through IGridElementContent it reports the grid's code, container name and the
 * controls tied to the grid view. Many members cast Parent to a grid type, so a parent that is not
 * a grid makes them fail.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Properties;
using Jalnora.Common.Util;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CollectionsObjects;
using Jalnora.SELDAZO.Common.Descriptors;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, GridColumns", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    [IconDef("GridColumns", "LanviRa.Resources.Icons, GridColumns", typeof(Icons))]
    public partial class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent, IGridElementContent
    {
        /// <summary>
        /// Takes the designer part from the parent, so the parent must already be attached to its
        /// part.
        /// </summary>
        public GridColumnsNode(BaseDesignerNode parentNode)
            : this(parentNode, parentNode.FormDesignerPart)
        { }

        /// <summary>
        /// Page, PagingMode, ScrollBar, PageOptions and AllowRuntimeColumnSelection are stored by
        /// property name, and their defaults and visibility come from GetDefaultValue and
        /// IsVisibleProperty below.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Rows Per Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        /// <summary>
        /// Unlike the named properties above, this one reads and writes Attributes through a single
        /// shared definition instance, which keeps its own storage and conversion rules.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(AllowRuntimeColumnReorderProperty))]   
        public RuntimeColumnReorderValue AllowRuntimeColumnReorder
        {
            get
            {
                return AllowRuntimeColumnReorderProperty.Instance.GetValue(Attributes);
            }
            set
            {
                AllowRuntimeColumnReorderProperty.Instance.SetValue(Attributes, value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
        public FreezeColumnTitlesEnum FreezeColumnTitles
        {
            get { return FreezeColumnTitlesProperty.Instance.GetValue(Attributes); }
            set { FreezeColumnTitlesProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
        public HorizontalScrollEnum HorizontalScroll
        {
            get { return HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
            set { HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition]
        public ConditionalThemeClasses ConditionalRowClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
            set { SetPropertyValue("ConditionalRowClasses", value); }
        }

        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }

        /// <summary>
        /// Returns true only when a default was produced; the four paging properties are handled by
        /// the shared content page helper, and the runtime column selection default comes from the
        /// designer settings of the model.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Page":
                case "PageOptions":
                case "PagingMode":
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "AllowRuntimeColumnSelection":
                    // The model is cast with as, so a model that is not a KBModel reaches the
                    // settings lookup as null.
                    value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model as KBModel).AllowRuntimeColumnSelection;
                    return true;
            }

            // Any property name not listed above leaves value null, so this returns false and the
            // caller keeps its own default.
            return (value != null);
        }

        /// <summary>
        /// Paging properties use the shared helper; any name without a rule here throws, so each
        /// new property that names this resolver needs a branch here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Page" ||
                propertyName == "PageOptions" ||
                propertyName == "PagingMode" ||
                propertyName == "ScrollBar"
              )
                return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
            else if (propertyName == "AllowRuntimeColumnSelection")
            {
                // Requires the parent to be a BaseGridNode; otherwise GetParentBaseGridNode
                // returns null and this line throws.
                if (GetParentBaseGridNode().GenerateGridSettings)
                    return true;
                // Without grid settings, the runtime column selection option is shown only when
                // the whole form uses the abstract web form generator.
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ABSTRACT_WEBFORM;
            }

            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Freezing column titles is offered only for the ASPX generator and only when the grid is
        /// not scrolling infinitely inside itself.
        /// </summary>
        public bool ISEnabledFreezeColumnTitlesProperty()
        {
            return !HasInfiniteScrollInGrid() && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ASPX_WEBFORM;
        }

        public bool HasInfiniteScrollInGrid()
        {
            // Both conditions must hold: infinite scrolling with the page scroll bar does not
            // count.
            return this.PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid;
        }

        public override string ImageName
        {
            get { return "GridColumns"; }
        }

        public string[] GetAvailableClasses()
        {
            // Splits the comma-separated setting and trims each entry, e.g. "Red, Blue ,Green"
            // gives ["Red","Blue","Green"]; entries are not deduplicated and empty pieces are not
            // removed.
            return (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses).Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
        }

        private GridNode GridNode
        {
            // Hard cast, so any use of GridNode throws InvalidCastException when the parent is not
            // a GridNode.
            get { return (GridNode)this.Parent; }
        }

        protected override IEnumerable<System.Type> GetSupportChildsTypes()
        {
            // Under a multiple-selection node the columns hold only actions, action groups and
            // variables, never attributes.
            if (this.Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(VariableNode);
            }
            else
            {
                // The data column type follows the grid: an SDT-based grid takes SDT variable
                // nodes instead of attribute nodes.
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
            // A null or empty list adds nothing; otherwise one child is attempted per candidate,
            // in list order.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute candidateAttribute in candidateAttributes)
                {
                    AddAttribute(candidateAttribute, useAttributes);
                }
            }
        }

        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            // An SDT on the parent grid wins over useAttributes: every candidate becomes an SDT
            // variable node bound to that SDT and field.
            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode varNode = new SDTVariableNode(this, this.FormDesignerPart);
                varNode.SDT = (this.Parent as BaseGridNode).GridSDT;
                varNode.CandidateInternalName = att.CandidateInternalName;
                varNode.Field = att.Field;
                this.AddNewChild(varNode);
                return;
            }
            if (useAttributes)
            {
                // Candidates not based on an attribute are skipped without a node when
                // useAttributes is true.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attNode = new AttributeNode(this, this.FormDesignerPart);
                    attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attNode.Visible = att.VisibleDefault;
                    this.AddNewChild(attNode);
                }
            }
            else
            {
                // In variable mode each candidate becomes a variable based on the same definition
                // and named after the candidate.
                VariableNode varNode = new VariableNode(this, this.FormDesignerPart);
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
                varNode.CandidateInternalName = att.Name;
                // Both load flags can be set at once when the grid has both a base transaction and
                // a data provider.
                if ((this.Parent as BaseGridNode).BaseTrn != null) varNode.LoadFromAttribute = true;
                if ((this.Parent as BaseGridNode).DataProvider != null) varNode.LoadFromDataProvider = true;
                this.AddNewChild(varNode);
            }
        }

        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();

            foreach (BaseDesignerNode child in this.Children)
            {
                // Direct cast, so a child that does not implement IWebFormGenerator throws here
                // rather than being skipped.
                IWebFormGenerator subGen = (IWebFormGenerator)child;
                webForm.Append(subGen.GetWebForm(webFormPart));
            }

            return webForm.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder webForm = new StringBuilder();

            // Unlike GetWebForm, children without an abstract generator are filtered out and add
            // nothing.
            foreach (IAbstractWebFormGenerator subGen in this.Children.OfType<IAbstractWebFormGenerator>())
            {
                webForm.Append(subGen.GetAbstractWebForm(webFormPart));
            }

            return webForm.ToString();
        }

        public override int GetHelpPageId()
        {
            return 20551;
        }

        #region IGridElementContent Members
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
            // The columns node reports its grid's internal name as its code, so both share one
            // identity in grid view code.
            return this.GridNode.InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GetGridViewImage(this.Model);
        }

        string IGridElementContent.GetContainerTableName()
        {
            return ControlNames.GetMainGridContainer(this.GridNode.InternalName);
        }

        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            // Yields lazily and in a fixed order: paging container, settings container, then the
            // left and right action regions.
            if (GridNode.ShouldGeneratePaging())
            {
                yield return IGridExtensions.PagingControlContainerName(GridNode.InternalName);
            }
            if (GridNode.ShouldGenerateGridSettings())
            {
                yield return IGridExtensions.SettingsControlContainerName(GridNode.InternalName);
            }

            // A region control is reported only when something actually occupies that
            // grid-associated position.
            if (GridNode.IWebFormActionsContainer != null)
            {
                if (HasActionWithPosition("Grid-Associated (Left)"))
                {
                    yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
                }
                if (HasActionWithPosition("Grid-Associated (Right)"))
                {
                    yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
                }                
            }
        }

        public bool HasActionWithPosition(string region)
        {
            // Assumes the actions container is an ActionsNode and is set;
            // GetControlsRelatedToGridView checks for null before calling.
            if (((ActionsNode)GridNode.IWebFormActionsContainer).HasActionWithPosition(region))
                return true;
            // Falls back to export generators: a region counts as occupied when any generator that
            // will be generated has that position.
            return ((ImportExportGenerators)GridNode.ExportGenerators).List.Where(g => g.ShouldBeGenerated).Where(x => x.Position == region).FirstOrDefault() != null;
        }

        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
            // Empty imp. Nothing to append when OnActiveView is called on columns.
        }
        #endregion

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Columns declare no variables of their own.
            return Enumerable.Empty<FormVariable>();
        }
        #region IStandardGridContent Members

        IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
        {
            // Cast is lazy, so a child that is not an IStandardGridColumn throws only when
            // enumeration reaches it.
            get { return this.Children.Cast<IStandardGridColumn>(); }
        }
        #endregion

        #region IContentPageProperties Members

        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            // Exposes the base part as the concrete FormDesignerPart the content page helper works
            // with.
            get { return (FormDesignerPart)this.FormDesignerPart; }
        }

        #endregion

    }
}
