/*
 * Designer node for the columns collection under a grid node. Paging, scrolling, column-selection
 * and row-class settings are stored in the node's property bag, and the node resolves their
 * defaults and visibility. It decides which child node types may be added, depending on the
 * grandparent and on whether the grid is bound to an SDT, and it can fill itself with child nodes
 * built from candidate attributes. When generating, it concatenates the markup of its children,
 * and it reports the grid-view controls tied to its parent grid through IGridElementContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.ComponentModel;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("GridColumns", "LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Columns", false, "LanviRa.Resources.Icons, GridColumns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent, IGridElementContent
    {
        #region Properties

		/// <summary>
		/// Defaults and visibility for Page, PagingMode, ScrollBar and PageOptions are not computed
		/// here; GetDefaultValue and IsVisibleProperty hand those four names to
		/// ContentPagePropertiesBasicFunctions.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[Description("Rows Per Page")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Page", value); }
        }

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("PagingMode", value); }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ScrollBar", value); }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("PageOptions", value); }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolver("")]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        /// <summary>
        /// The value is kept in Attributes through the property definition's Instance rather than
        /// by string key. This property has no resolver attributes, and neither switch below
        /// handles its name.
        /// </summary>
        [NodePropertyDefinitionAttribute(Definition = typeof(AllowRuntimeColumnReorderProperty))]
        public RuntimeColumnReorderValue AllowRuntimeColumnReorder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return AllowRuntimeColumnReorderProperty.Instance.GetValue(Attributes); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { AllowRuntimeColumnReorderProperty.Instance.SetValue(Attributes, value); }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.FreezeColumnTitlesProperty))]
        public Jalnora.SELDAZO.Common.FreezeColumnTitlesEnum FreezeColumnTitles
        {
            get { return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(Definition = typeof(Jalnora.SELDAZO.Common.HorizontalScrollProperty))]
        public Jalnora.SELDAZO.Common.HorizontalScrollEnum HorizontalScroll
        {
            get { return Jalnora.SELDAZO.Common.HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Jalnora.SELDAZO.Common.HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
        public ConditionalThemeClasses ConditionalRowClasses 
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ConditionalRowClasses", value); }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Yields null when the parent is not a BaseGridNode, so callers that dereference the
        /// result assume such a parent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }

        /// <summary>
        /// Returns true only when a default was produced. AllowRuntimeColumnSelection takes its
        /// default from the model-wide WebPanelDesignerSettings, and the boxed bool is never null,
        /// so that case always returns true. The four paging names return whatever the shared
        /// helper returns. Any other name sets value to null and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "AllowRuntimeColumnSelection":
                    {
                        value = WebPanelDesignerSettings.Get(FormDesignerPart.Model).AllowRuntimeColumnSelection;
                        break;
                    }
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    {
                        return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                    }
                default:
                    value = null;
                    break;
            }
            return value != null;
        }

        /// <summary>
        /// Every property name routed here must appear in the switch: an unlisted name throws
        /// WebPanelDesignerException with the name and the node path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    {
                        return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                    }
                case "AllowRuntimeColumnSelection":
                    {
                        // Column selection is shown when the parent grid generates grid settings,
                        // or, failing that, when the root form uses the abstract web form
                        // generator.
                        if (GetParentBaseGridNode().GenerateGridSettings)
                        {
                            return true;
                        }
                        // The root element is expected to be a WebFormNode; otherwise the as-cast
                        // gives null and reading WebFormGenerator throws.
                        return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm;
                    }
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Both conditions are required. For example, PagingMode InfiniteScrolling with ScrollBar
        /// Grid gives false under any generator, and with no infinite scroll the result is true
        /// only for the WebForm generator, not AbstractWebForm.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ISEnabledFreezeColumnTitlesProperty()
        {
            return !HasInfiniteScrollInGrid() && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasInfiniteScrollInGrid()
        {
            // Infinite scrolling with any scroll bar other than Grid does not count as infinite
            // scroll in the grid.
            return this.PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid;
        }
        #endregion

        #region Public Overrides

        public override string ImageName { get { return "GridColumns"; } }

        #endregion

        #region IGetAvailableConditionalColumnClasses Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetAvailableClasses()
        {
            // Splits the comma-separated setting and trims each piece. Empty entries are kept: "a,
            // b,,c" gives "a", "b", "", "c", and an empty setting gives a single empty string.
            return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray();            
        }
        #endregion

        #region Private
        /// <summary>
        /// Hard cast: it throws if the parent is not a GridNode. The IGridElementContent members
        /// below all go through it.
        /// </summary>
        private GridNode GridNode { get { return (GridNode) Parent; } }
         /// <summary>
         /// Under a MultipleSelectionNode grandparent, only actions, action groups and variables
         /// may be added. Otherwise an SDT-bound grid admits SDTVariableNode instead of
         /// AttributeNode, followed by variables, actions and action groups. The else branch
         /// expects the parent to be a GridNode.
         /// </summary>
         [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(VariableNode);
            }
            else
            {
                if ((Parent as GridNode).GridSDT != null)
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            // A null or empty list adds nothing. Otherwise each attribute yields at most one
            // child, added in list order.
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    this.AddAttribute(att, useAttributes);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAttribute(AbstractAttribute att, bool useAttributes)
        {
            // The SDT check comes before useAttributes, so an SDT-bound grid always gets
            // SDTVariableNode children, matching the types GetSupportChildsTypes allows for it.
            if ((Parent as BaseGridNode).GridSDT != null)
            {
                SDTVariableNode var = new SDTVariableNode(this, FormDesignerPart);
                var.SDT = (Parent as BaseGridNode).GridSDT;
                // The SDT variable takes the attribute's CandidateInternalName and Field, whereas
                // the plain variable below uses att.Name.
                var.CandidateInternalName = att.CandidateInternalName;
                var.Field = att.Field;
                this.AddNewChild(var);
            }
            else if (useAttributes)
            {
                // With useAttributes set, a candidate not based on an attribute is skipped and
                // adds no child.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    AttributeNode attNode = new AttributeNode(this, FormDesignerPart);
                    attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    attNode.Visible = att.VisibleDefault;
                    this.AddNewChild(attNode);
                }
            }
            else
            {
                VariableNode varNode = new VariableNode(this, FormDesignerPart);
                varNode.BasedOn = att.BasedOn;
                varNode.Visible = att.VisibleDefault;
                varNode.CandidateInternalName = att.Name;
                // The two load flags are independent: a grid with both a base transaction and a
                // data provider sets both.
                if ((Parent as BaseGridNode).BaseTrn != null)
                {
                    varNode.LoadFromAttribute = true;
                }
                if ((Parent as BaseGridNode).DataProvider != null)
                {
                    varNode.LoadFromDataProvider = true;
                }
                this.AddNewChild(varNode);
            }
        }
        #endregion
        #region IAbstractWebFormGenerator Members
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The foreach casts every child to IWebFormGenerator, so a child that does not
            // implement it throws InvalidCastException. GetAbstractWebForm instead filters with
            // OfType and silently skips such children. Output follows the order of Children.
            foreach (IWebFormGenerator child in Children)
            {
                sb.Append(child.GetWebForm(webFormPart));
            }
            return sb.ToString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            foreach (IAbstractWebFormGenerator child in Children.OfType<IAbstractWebFormGenerator>())
            {
                sb.Append(child.GetAbstractWebForm(webFormPart));
            }
            return sb.ToString();
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20551;
        }

        #region IGridElementContent Members
        
        /// <summary>
        /// The columns element reports no security, and the matching condition below is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IGridElementContent.HasSecurity()
        {
            return false;            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            return null;
        }

        /// <summary>
        /// The element code is the parent grid's internal name, which also derives the container
        /// table name below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGridElementContent.GetCode()
        {
            return GridNode.InternalName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Image IGridElementContent.GetButtonImage()
        {
            return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GridViewImage;            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string IGridElementContent.GetContainerTableName()
        {
            return ControlNames.GetMainGridContainer(GridNode.InternalName);
        }

        /// <summary>
        /// Names are yielded lazily in a fixed order: paging container, settings container, then
        /// the left and right grid-associated action controls. For example, a grid with paging and
        /// only a left action gives two names. The action regions are checked only when the grid
        /// has an actions container, because HasActionWithPosition dereferences it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            if (GridNode.ShouldGeneratePaging())
            {
                yield return GridNode.InternalName.PagingControlContainerName();
            }

            if (GridNode.ShouldGenerateGridSettings())
            {
                yield return GridNode.InternalName.SettingsControlContainerName();
            }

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

        /// <summary>
        /// True if the actions container has an action in the region; otherwise true if any export
        /// generator that ShouldBeGenerated has a Position equal to the region string, compared
        /// exactly. The container must not be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasActionWithPosition(string region)
        {
            if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition(region))
            {
                return true;
            }
            return this.GridNode.ExportGenerators.List.Where(g => g.ShouldBeGenerated).FirstOrDefault(x => x.Position == region) != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        { }
        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// The columns node contributes no form variables.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }

        #endregion

        #region IStandardGridContent Members

        /// <summary>
        /// Cast is lazy: enumerating throws InvalidCastException at the first child that is not an
        /// IStandardGridColumn.
        /// </summary>
        IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Children.Cast<IStandardGridColumn>(); }
        }

        #endregion

        #region IContentPageProperties Members

        /// <summary>
        /// Exposes the designer part through the interface so that code taking an
        /// IContentPageProperties can reach it.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FormDesignerPart; }
        }

        #endregion
    }
}
