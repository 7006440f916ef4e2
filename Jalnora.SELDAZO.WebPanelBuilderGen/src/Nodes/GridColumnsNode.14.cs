/*
 * Models the column collection of a grid in a web panel designer. Paging and column-behaviour
 * settings are kept in the node's property storage, and the node supplies defaults and visibility
 * rules for them. The parent grid decides which child node types may be added. Candidate
 * attributes are turned into SDT variable, variable or attribute children, depending on that
 * parent. Web form output is the concatenation of each child's output in child order, and the
 * grid-view helpers take control names from the parent grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Properties;
using Jalnora.Common.Extensions;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Parts.WebForm;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectsBase;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using SELDAZO.Packages.Editors.UI.Objects;
using SELDAZO.Packages.Editors.UI.Properties;
using Jalnora.Core.UI.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Members that read the private GridNode property cast Parent directly, so they throw
	/// InvalidCastException unless the parent is a GridNode.
	/// </summary>
	[IconDef("GridColumns", "LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent, IGridElementContent
	{
        #region Properties


        /// <summary>
        /// The string key passed to the property bag must match a case in GetDefaultValue and
        /// IsVisibleProperty. If it does not, no default is returned and IsVisibleProperty throws.
        /// </summary>
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
        [Description("Rows Per Page")]
		public int Page
		{
			get { return base.GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get { return base.GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return base.GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return base.GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get { return base.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

        /// <summary>
        /// These three properties read and write this.Attributes through singleton property
        /// definitions, not through GetPropertyValue. They do not go through this node's default or
        /// visibility switches.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(AllowRuntimeColumnReorderProperty))]
		public RuntimeColumnReorderValue AllowRuntimeColumnReorder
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
        /// The class names offered for these conditions come from GetAvailableClasses.
        /// </summary>
        [NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get { return base.GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

        #endregion

        #region Methods

        /// <summary>
        /// Returns null when the parent is not a BaseGridNode. IsVisibleProperty and AddAttribute
        /// dereference the result without a check.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }

        #region IGetDefaultValue Members

        /// <summary>
        /// The four paging properties get their defaults from the shared
        /// ContentPagePropertiesBasicFunctions helper. AllowRuntimeColumnSelection takes its
        /// default from the designer settings of the current model.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Page":
                case "PageOptions":
                case "PagingMode":                 
                case "ScrollBar":                 
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "AllowRuntimeColumnSelection":
                    value = (WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection);
                    return true;
            }
            // Any other property name gets null and a false return, which signals that no default
            // is supplied.
            value = null;
            return value != null;
        }

        #endregion

        #region IIsVisible Members

        /// <summary>
        /// Unlike GetDefaultValue, an unknown property name throws a WebPanelDesignerException
        /// carrying the name and this node's path. So every property bound to this resolver needs a
        /// case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                case "PageOptions":
                case "PagingMode":                 
                case "ScrollBar":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "AllowRuntimeColumnSelection":
                    // Shown when the parent grid generates grid settings, or when the root web
                    // form node uses the AbstractLayout generator. RootElement is cast, so it must
                    // be a WebFormNode.
                    return this.GetParentBaseGridNode().GenerateGridSettings || (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout);
            }
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion

        /// <summary>
        /// Enabled only for the Aspx generator, and only when the grid does not scroll infinitely
        /// inside itself.
        /// </summary>
        public bool ISEnabledFreezeColumnTitlesProperty()
        {
            return !this.HasInfiniteScrollInGrid() && (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Aspx);
        }

        /// <summary>
        /// Both conditions must hold. For example, InfiniteScrolling with a ScrollBar value other
        /// than Grid returns false.
        /// </summary>
        public bool HasInfiniteScrollInGrid()
        {
            return this.PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid;
        }

        #region IImage Members

        public override string ImageName
        {
            get { return "GridColumns"; }
        }

        #endregion

        /// <summary>
        /// Splits the comma-separated settings value and trims each entry. For example, "Red, Blue
        /// ,Green" gives ["Red", "Blue", "Green"]. Empty entries are kept, so "a,,b" yields "a",
        /// "", "b".
        /// </summary>
        public String[] GetAvailableClasses()
        {
            return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();
        }


        private GridNode GridNode
        {
            get { return (GridNode)this.Parent; }
        }

        #endregion

        #region BaseNode Overrides

        /// <summary>
        /// When the grandparent is a MultipleSelectionNode, only actions, action groups and
        /// variables are allowed. Otherwise the first type is SDTVariableNode if the parent grid
        /// has a GridSDT, and AttributeNode if not. Variables, actions and action groups follow.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(VariableNode);
            }
            else
            {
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
                yield return typeof(ActionGroupNode);
            }
        }

        #endregion

        #region Load attributes and variables

        /// <summary>
        /// A null or empty list adds nothing. Otherwise each candidate is appended as a child in
        /// list order.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute candidateAttribute in candidateAttributes)
                    this.AddAttribute(candidateAttribute, useAttributes);
            }
        }

        /// <summary>
        /// The GridSDT branch comes first, so an SDT-based grid always gets an SDTVariableNode,
        /// whatever useAttributes says. Without an SDT and with useAttributes false, a VariableNode
        /// is added. With useAttributes true, an AttributeNode is added only when the candidate is
        /// based on an attribute. Any other BasedOn kind adds no child.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            SDTVariableNode sdtVarNode;
            VariableNode varNode;
            AttributeNode attributeNode;

            if (GetParentBaseGridNode().GridSDT != null)
            {
                sdtVarNode = new SDTVariableNode(this, this.FormDesignerPart);
                sdtVarNode.SDT = GetParentBaseGridNode().GridSDT;
                sdtVarNode.CandidateInternalName = att.CandidateInternalName;
                sdtVarNode.Field = att.Field;
                this.AddNewChild(sdtVarNode);
            }
            else if (!useAttributes)
            {
                varNode = new VariableNode(this, this.FormDesignerPart);
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
                varNode.CandidateInternalName = att.Name;
                // Both load flags can be set together when the parent grid has a BaseTrn and a
                // DataProvider.
                if (GetParentBaseGridNode().BaseTrn != null)
                {
                    varNode.LoadFromAttribute = true;
                }
                if (GetParentBaseGridNode().DataProvider != null)
                {
                    varNode.LoadFromDataProvider = true;
                }
                this.AddNewChild(varNode);
            }
            else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                attributeNode = new AttributeNode(this, this.FormDesignerPart);
                attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                attributeNode.Visible = att.VisibleDefault;
                this.AddNewChild(attributeNode);
            }
        }

        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Each child is cast with as and called directly. Every child must therefore implement
        /// IWebFormGenerator, or the call fails on null.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            foreach (BaseDesignerNode columnNode in this.Children)
            {
                sb.Append((columnNode as IWebFormGenerator).GetWebForm(webFormPart));
            }

            return sb.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Unlike GetWebForm, OfType skips children that do not implement the abstract generator
        /// interface.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            foreach (IAbstractWebFormGenerator columnNode in this.Children.OfType<IAbstractWebFormGenerator>())
            {
                sb.Append((columnNode as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
            }

            return sb.ToString();
        }

        #endregion

        #region IHelp Members

        public override int GetHelpPageId()
        {
            return 20551;
        }

        #endregion

        #region IGridElementContent Members

        /// <summary>
        /// Grid columns contribute no security check of their own. HasSecurity is false and the
        /// condition is null.
        /// </summary>
        bool IGridElementContent.HasSecurity()
        {
            return false;
        }

        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            return null;
        }

        /// <summary>
        /// The code and the container table name both come from the parent grid's InternalName.
        /// </summary>
        string IGridElementContent.GetCode()
        {
            return this.GridNode.InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GridViewImage;
        }

        string IGridElementContent.GetContainerTableName()
        {
            string gridName = this.GridNode.InternalName;

            return ControlNames.GetMainGridContainer(gridName);
        }

        /// <summary>
        /// This is a lazy iterator, so the grid is queried only when the result is enumerated.
        /// Names are yielded in this order: the paging container, the settings container, then the
        /// left and right action region controls. The region controls are included only when the
        /// grid has an actions container and something sits in that region.
        /// </summary>
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
                if (this.GridNode.ShouldGeneratePaging())
                {
                    yield return IGridExtensions.PagingControlContainerName(this.GridNode.InternalName);
                }

                if (this.GridNode.ShouldGenerateGridSettings())
                {
                    yield return IGridExtensions.SettingsControlContainerName(this.GridNode.InternalName);
                }

                if (this.GridNode.IWebFormActionsContainer != null)
                {
                    if (this.HasActionWithPosition("Grid-Associated (Left)"))
                    {
                        yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));
                    }

                    if (this.HasActionWithPosition("Grid-Associated (Right)"))
                    {
                        yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
                    }
                }
        }

        /// <summary>
        /// First checks the grid's actions container, which is cast to ActionsNode and must not be
        /// null. If no action there is in the region, it looks for an export generator that should
        /// be generated and whose Position equals the region. The iterator above calls this only
        /// after the container null check.
        /// </summary>
        public bool HasActionWithPosition(String region)
        {
            if (((ActionsNode)this.GridNode.IWebFormActionsContainer).HasActionWithPosition(region))
            {
                return true;
            }

            return ((GridNode)this.GridNode).ExportGenerators.List.Where(g => ((ImportExportGenerator)g).ShouldBeGenerated).Where(x => x.Position == region).FirstOrDefault() != null;
        }

        /// <summary>
        /// Grid columns add no code for the active-view event.
        /// </summary>
        void Jalnora.SELDAZO.Common.IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
            // Do nothing
        }

		#endregion

		#region IVariablesGenerator Members	

		/// <summary>
		/// The node declares no form variables of its own, so this returns an empty sequence.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<FormVariable>();
		}

		#endregion

		#region IStandardGridContent Members

		/// <summary>
		/// Cast is lazy, so a child that is not an IStandardGridColumn throws InvalidCastException
		/// only when the sequence is enumerated.
		/// </summary>
		IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
		{
			get { return this.Children.Cast<IStandardGridColumn>(); }
		}

		#endregion

		#region IContentPageProperties Members

		/// <summary>
		/// Exposes the node's designer part through IContentPageProperties. This node is what it
		/// passes as the argument to the ContentPagePropertiesBasicFunctions helpers.
		/// </summary>
		ObjectDesigner.FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return this.FormDesignerPart; }
		}

		#endregion
    }
}
