/*
 * Designer node for the column set of a web panel grid. It keeps paging, scrolling and column
 * options in the node's property bag and answers default and visibility queries for some of them.
 * It limits which child nodes may be added, depending on the grandparent node and on whether the
 * grid is based on an SDT. It creates children from candidate attributes. When the form is
 * generated, it joins its children's markup and reports the grid-view control names used by the
 * grid element content contract.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.Common.Types;
    using Artech.Architecture.Common.Objects;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.Common.PropertyDefinitions;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common.Entities;
    using LanviRa.Utils;
    using Jalnora.SELDAZO.Common.Nodes;


    [NodeDefinition("Columns",false,"LanviRa.Resources.Icons, GridColumns",typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    [IconDefAttribute("GridColumns", "LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons))]
    public partial class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent, IGridElementContent
    {
		/// <summary>
		/// Takes the designer part from the parent node, so a columns node works in the same form
		/// designer part as its grid.
		/// </summary>
		public GridColumnsNode(BaseDesignerNode parentNode)
            : this(parentNode, (FormDesignerPart)parentNode.FormDesignerPart)
        {
        }

        #region Node Properties

        /// <summary>
        /// Rows per page, stored under the "Page" key. Its default comes from GetDefaultValue and
        /// its visibility from IsVisibleProperty, both of which pass this name to
        /// ContentPagePropertiesBasicFunctions.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Description("Rows Per Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        /// <summary>
        /// Read together with ScrollBar by HasInfiniteScrollInGrid, which in turn controls whether
        /// FreezeColumnTitles is enabled.
        /// </summary>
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
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }


        /// <summary>
        /// Read and written through the shared instance of the named property definition, against
        /// this node's Attributes bag, instead of through a string key.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(PropertyDefinitions.AllowRuntimeColumnReorderProperty))]
        public RuntimeColumnReorderValue AllowRuntimeColumnReorder
        {
            get
            {
                return PropertyDefinitions.AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes);
            }
            set
            {
                PropertyDefinitions.AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(PropertyDefinitions.FreezeColumnTitlesProperty))]
        public FreezeColumnTitlesEnum FreezeColumnTitles
        {
            get
            {
                return PropertyDefinitions.FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes);
            }
            set
            {
                PropertyDefinitions.FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value);
            }
        }



        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.HorizontalScrollProperty))]
        public HorizontalScrollEnum HorizontalScroll
        {
            get
            {
                return Jalnora.SELDAZO.Common.HorizontalScrollProperty.Instance.GetValue(this.Attributes);
            }
            set
            {
                Jalnora.SELDAZO.Common.HorizontalScrollProperty.Instance.SetValue(this.Attributes, value);
            }
        }

        [NodePropertyDefinition]
        public ConditionalThemeClasses ConditionalRowClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
            set { SetPropertyValue("ConditionalRowClasses", value); }
        }

        /// <summary>
        /// Returns null when the parent is not a BaseGridNode. IsVisibleProperty dereferences the
        /// result without a check.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }

        #endregion

        /// <summary>
        /// Returns true only when a non-null value was produced. AllowRuntimeColumnSelection takes
        /// the model-wide designer setting, whose boxed value is never null. The four paging names
        /// return the helper's own result. Any other name sets null and returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "AllowRuntimeColumnSelection")
            {
                value = ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings)Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Get(this.FormDesignerPart.Model)).AllowRuntimeColumnSelection;
            }
            else if (propertyName == "Page" ||
                     propertyName == "ScrollBar" ||
                     propertyName == "PagingMode" ||
                     propertyName == "PageOptions")
            {
                return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
            }
            else
            {
                value = null;
            }

            return value != null;
        }

        /// <summary>
        /// AllowRuntimeColumnSelection is visible when the parent grid generates grid settings or
        /// the root form uses the AbstractLayout generator. Any name not listed here throws, with
        /// the name and this node's path in the message, so each property routed to this resolver
        /// needs a case.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "AllowRuntimeColumnSelection":
                    return GetParentBaseGridNode().GenerateGridSettings
                        || (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
                case "ScrollBar":
                case "PagingMode":
                case "Page":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Enabled only when both conditions hold. For example, with PagingMode InfiniteScrolling
        /// and ScrollBar Grid the result is false even on an HTML5 form.
        /// </summary>
        public bool ISEnabledFreezeColumnTitlesProperty()
        {
            return !HasInfiniteScrollInGrid()
                    && ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML5);
        }

        /// <summary>
        /// Both values must match. Infinite scrolling with any other ScrollBar value returns false.
        /// </summary>
        public bool HasInfiniteScrollInGrid()
        {
            return PagingMode == PagingMode.InfiniteScrolling && ScrollBar == ScrollBar.Grid;
        }

        public override string ImageName
        {
            get { return "GridColumns"; }
        }

        #region IConditionalGeneratorNode Members

        /// <summary>
        /// Splits the comma-separated setting and trims each entry. For example, "Odd, Even ,Hover"
        /// gives ["Odd","Even","Hover"]. An empty setting gives one empty entry, because Split
        /// returns the whole string when no comma is found.
        /// </summary>
        public string[] GetAvailableClasses()
        {
            string availableClasses = ((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AvailableConditionalClasses;
            return availableClasses.Split(',').Select(s => s.Trim()).ToArray();
        }

        #endregion

		#region Private Methods
        /// <summary>
        /// A direct cast. A parent that is not a GridNode throws here, whereas
        /// GetParentBaseGridNode returns null in that case.
        /// </summary>
        private GridNode GridNode
        {
            get { return (GridNode)Parent; }
        }
        #endregion

        #region Node Overrides

        /// <summary>
        /// Under a MultipleSelectionNode grandparent, only actions, action groups and variables are
        /// allowed. Otherwise, an SDT-based grid takes SDT variables in place of attribute nodes,
        /// plus variables, actions and action groups.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(VariableNode);
                yield break;
            }

            if ((Parent as GridNode).GridSDT != null)
                yield return typeof(SDTVariableNode);
            else
                yield return typeof(AttributeNode);

            yield return typeof(VariableNode);
            yield return typeof(ActionNode);
            yield return typeof(ActionGroupNode);
        }

        #endregion

        #region Grid Generation From Attributes

        /// <summary>
        /// A null or empty list adds nothing. Otherwise each candidate is added in list order.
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
            // An SDT-based grid takes precedence over useAttributes. Each candidate becomes an SDT
            // variable bound to the grid's SDT and to the candidate's field.
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode variable = new SDTVariableNode(this, (FormDesignerPart)FormDesignerPart);
                variable.SDT = (Parent as BaseGridNode).GridSDT;
                variable.CandidateInternalName = att.CandidateInternalName;
                variable.Field = att.Field;

                // Returning here keeps the candidate from also producing a variable node below.
                this.AddNewChild(variable);
                return;
            }
            else if (useAttributes)
            {
                // Only candidates based on a real attribute become attribute nodes.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attribute = new AttributeNode(this, (FormDesignerPart)FormDesignerPart);
                    attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attribute.Visible = att.VisibleDefault;

                    this.AddNewChild(attribute);
                }
                // When useAttributes is set, this return runs whether or not a node was created,
                // so candidates not based on an attribute add no child at all.
                return;
            }

            // Fallback: a variable based on the same definition and named after the candidate.
            VariableNode varNode = new VariableNode(this, (FormDesignerPart)FormDesignerPart);

            varNode.BasedOn = att.BasedOn;
            varNode.Visible = att.VisibleDefault;
            varNode.CandidateInternalName = att.Name;

            // Both load flags can be set when the grid has both a base transaction and a data
            // provider.
            if ((Parent as BaseGridNode).BaseTrn != null)
                varNode.LoadFromAttribute = true;
            if ((Parent as BaseGridNode).DataProvider != null)
                varNode.LoadFromDataProvider = true;
            this.AddNewChild(varNode);
        }

        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Concatenates the children's markup in child order, casting every child to
        /// IWebFormGenerator.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            foreach (IWebFormGenerator child in this.Children)
            {
                sb.Append(child.GetWebForm(webFormPart));
            }
            return sb.ToString();
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // OfType skips children that do not implement the abstract generator, so they add
            // nothing to the abstract form.
            foreach (IAbstractWebFormGenerator child in this.Children.OfType<IAbstractWebFormGenerator>())
            {
                sb.Append(child.GetAbstractWebForm(webFormPart));
            }
            return sb.ToString();
        }

        #endregion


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

        /// <summary>
        /// Uses the owning grid's internal name, not this node's.
        /// </summary>
        string IGridElementContent.GetCode()
        {
            return this.GridNode.InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GetGridViewImage(this.Model);
        }

        string IGridElementContent.GetContainerTableName()
        {
            return ControlNames.GetMainGridContainer(GridNode.InternalName);
        }

        /// <summary>
        /// Yields names in order: paging container, grid settings container, then the left and
        /// right grid-associated action regions. When there is no actions container, the method
        /// stops before the region checks, because HasActionWithPosition casts that container.
        /// </summary>
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            if (this.GridNode.ShouldGeneratePaging())
                yield return (string)GridNode.InternalName.PagingControlContainerName();

            if (this.GridNode.ShouldGenerateGridSettings())
                yield return (string)GridNode.InternalName.SettingsControlContainerName();

            if (this.GridNode.IWebFormActionsContainer == null)
                yield break;

            if (HasActionWithPosition("Grid-Associated (Left)"))
                yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));

            if (HasActionWithPosition("Grid-Associated (Right)"))
                yield return GridNode.GetControlNameFromId(GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
        }

        /// <summary>
        /// True when the actions node has an action at the region. Otherwise true when any export
        /// generator flagged ShouldBeGenerated has a Position equal to the exact region string.
        /// </summary>
        public bool HasActionWithPosition(string region)
        {
            ActionsNode actionsNode = (ActionsNode)this.GridNode.IWebFormActionsContainer;

            if (actionsNode.HasActionWithPosition(region))
            {
                return true;
            }
            else
            {
                return ((ImportExportGenerators)this.GridNode.ExportGenerators).List.Where(g => g.ShouldBeGenerated).FirstOrDefault(g => g.Position == region) != null;
            }
        }

        /// <summary>
        /// Adds no code when the grid view becomes active.
        /// </summary>
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
            
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Declares no form variables of its own.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }
        #endregion

        #region IStandardGridContent Members

        /// <summary>
        /// Cast is deferred, so each child is converted to a standard grid column only as the
        /// sequence is enumerated.
        /// </summary>
        IEnumerable<K2B.Common.IStandardGridColumn> IStandardGridContent.Columns
        {
            get { return this.Children.Cast<K2B.Common.IStandardGridColumn>(); }
        }

        #endregion

        /// <summary>
        /// Exposes the node's designer part typed as FormDesignerPart for the content page property
        /// helpers.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return (FormDesignerPart)this.FormDesignerPart; }
        }
    }
}
