/*
 * Represents a grid's column container in the web panel designer. Paging, scrolling and runtime
 * column options are stored in the node's property bag, with their defaults and visibility
 * resolved here. The node also controls which child node types may be added, and it builds column
 * children from candidate attributes. For generation it joins its children's web form output, and
 * it supplies the grid-view switching code and related control names, taking most of that data
 * from the enclosing grid. Several members cast Parent or the form root to specific node types, so
 * the node expects to sit directly under a grid inside a web form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Compatibility;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Utils;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The MethodDef registers a public SwitchToGridView method whose name is built from
    /// InternalName, and GenerateSwitchGridViewCode supplies its body through the matching
    /// implementer attribute further down.
    /// </summary>
    [NodeDefinition("Columns", false, "GridColumns", InternalNameVisible = true, ChildrenOrdered = false)]
    [IconDef("GridColumns")]
    [MethodDef("SwitchToGridView", MethodType_Enum.WithArgs, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty, IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent, IGridElementContent, IMethodsGenerator
    {
        /// <summary>
        /// Passes the parent's FormDesignerPart to the base, so this node and its parent share one
        /// designer part.
        /// </summary>
        public GridColumnsNode(BaseDesignerNode parentNode) : base(parentNode, (FormDesignerPart)parentNode.FormDesignerPart)
        {
        }

        /// <summary>
        /// Its default and visibility are handled by GetDefaultValue and IsVisibleProperty, which
        /// hand Page, PagingMode, ScrollBar and PageOptions to ContentPagePropertiesBasicFunctions.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        [Description("Rows Per Page")]
        public int Page
        {
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        public string PageOptions
        {
            get { return GetPropertyValue<string>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        /// <summary>
        /// Unlike the properties above, this value is read and written through a shared property
        /// definition instance that works directly on this node's Attributes. FreezeColumnTitles
        /// and HorizontalScroll below work the same way.
        /// </summary>
        [NodePropertyDefinitionAttribute(Definition = typeof(AllowRuntimeColumnReorderProperty))]
        public Jalnora.SELDAZO.Common.PropertyDefinitions.RuntimeColumnReorderValue AllowRuntimeColumnReorder
        {
            get { return AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes); }
            set { AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(FreezeColumnTitlesProperty))]
        public FreezeColumnTitlesEnum FreezeColumnTitles
        {
            get { return FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
            set { FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(HorizontalScrollProperty))]
        public HorizontalScrollEnum HorizontalScroll
        {
            get { return HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
            set { HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// The class names offered for conditional rows come from GetAvailableClasses.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        public ConditionalThemeClasses ConditionalRowClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
            set { SetPropertyValue("ConditionalRowClasses", value); }
        }

        public BaseGridNode GetParentBaseGridNode()
        {
            return Parent as BaseGridNode;
        }

        /// <summary>
        /// Returns true with a value for names it knows, and false with a null value for any other
        /// name, so the caller can fall back to its own default. AllowRuntimeColumnSelection
        /// defaults to the model-wide WebPanelDesignerSettings value rather than a per-node value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
                case "AllowRuntimeColumnSelection":
                    {
                        value = ((WebPanelDesignerSettings)WebPanelDesignerSettings.Get(((FormDesignerPart)this.FormDesignerPart).Model)).AllowRuntimeColumnSelection;
                        return true;
                    }
                default:
                    value = null;
                    return false;
            }
        }

        /// <summary>
        /// Unlike GetDefaultValue, an unknown property name throws a WebPanelDesignerException
        /// whose message includes the name and this node's Path.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                case "PagingMode":
                case "ScrollBar":
                case "PageOptions":
                    return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
                case "AllowRuntimeColumnSelection":
                    {
                        // The selection option shows when the parent grid generates grid settings.
                        // Otherwise it shows only when the form root uses the Abstract generator.
                        if (GetParentBaseGridNode().GenerateGridSettings)
                            return true;
                        return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
                    }
                default:
                    {
                        throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
                    }
            }
        }

        /// <summary>
        /// Freezing titles is allowed only under the Responsive generator and only without in-grid
        /// infinite scrolling. For example, PagingMode InfiniteScrolling with ScrollBar Grid gives
        /// false under any generator.
        /// </summary>
        public bool ISEnabledFreezeColumnTitlesProperty()
        {
            return !HasInfiniteScrollInGrid() && (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
        }

        /// <summary>
        /// Both conditions must hold. InfiniteScrolling with a ScrollBar value other than Grid
        /// gives false.
        /// </summary>
        public bool HasInfiniteScrollInGrid()
        {
            return PagingMode == PagingMode.InfiniteScrolling && ScrollBar == ScrollBar.Grid;
        }

        public override string ImageName
        {
            get
            {
                return "GridColumns";
            }
        }

        /// <summary>
        /// Splits the comma-separated setting and trims each entry, so "A, B ,C" gives A, B and C.
        /// An empty setting gives one empty entry, not an empty array.
        /// </summary>
        public string[] GetAvailableClasses()
        {
            return ((WebPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AvailableConditionalClasses.Split(new char[] { ',' }).Select(s => s.Trim()).ToArray<string>();
        }

        public IFilterContext GetFilterContext()
        {
            return Parent as IFilterContext;
        }

        /// <summary>
        /// Under a MultipleSelectionNode grandparent, only actions, action groups and variables are
        /// offered. Otherwise the first type depends on whether the parent grid has an SdtOrBC (SDT
        /// items if so, database attributes if not), followed by variables, actions and action
        /// groups.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (Parent.Parent != null && Parent.Parent is MultipleSelectionNode)
            {
                yield return typeof(ActionNode);
                yield return typeof(ActionGroupNode);
                yield return typeof(VariableNode);
                yield break;
            }

            // The parent is cast to GridNode here, while other members use BaseGridNode.
            if ((Parent as GridNode).SdtOrBC != null)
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

        /// <summary>
        /// A null or empty list adds nothing. Otherwise each attribute becomes a child in list
        /// order, and the field type decides what kind of child is made.
        /// </summary>
        internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, GridFieldsType fieldsType)
        {
            if (candidateAttributes != null && candidateAttributes.Count > 0)
            {
                foreach (AbstractAttribute att in candidateAttributes)
                {
                    AddAttribute(att, fieldsType);
                }
            }
        }


        /// <summary>
        /// Attributes whose shape does not fit the chosen field type produce no child, with no
        /// error raised.
        /// </summary>
        private void AddAttribute(AbstractAttribute att, GridFieldsType fieldsType)
        {
            VariableNode variableNode = null;
            SDTVariableNode sdtItemNode = null;
            AttributeNode attNode = null;
            switch (fieldsType)
            {
                case GridFieldsType.Variable:
                    variableNode = new VariableNode(this, (FormDesignerPart)this.FormDesignerPart);
                    variableNode.BasedOn = att.BasedOn;
                    variableNode.Visible = att.VisibleDefault;
                    variableNode.CandidateInternalName = att.Name;
                    // Both load flags can be set at once, if the parent grid has both a base
                    // transaction and a data provider.
                    if (GetParentBaseGridNode().BaseTrn != null)
                    {
                        variableNode.LoadFromAttribute = true;
                    }
                    if (GetParentBaseGridNode().DataProvider != null)
                    {
                        variableNode.LoadFromDataProvider = true;
                    }
                    AddNewChild(variableNode);
                    break;
                case GridFieldsType.StructItem:
                    sdtItemNode = new SDTVariableNode(this, (FormDesignerPart)this.FormDesignerPart);
                    sdtItemNode.Field = att.Name;
                    sdtItemNode.Visible = att.VisibleDefault;
                    sdtItemNode.CandidateInternalName = att.Name;
                    AddNewChild(sdtItemNode);
                    break;
                default:
                    // For any other field type, only attributes based on a database attribute
                    // produce a node, referenced by the object key of att.BasedOn. Other bases are
                    // skipped.
                    if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        attNode = new AttributeNode(this, (FormDesignerPart)this.FormDesignerPart);
                        attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        attNode.Visible = att.VisibleDefault;
                        AddNewChild(attNode);
                    }
                    break;
            }
        }

        /// <summary>
        /// Joins, in child order, the output of each child that implements IWebFormGenerator. Other
        /// children are skipped, and no children gives an empty string.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder result = new StringBuilder();
            foreach (IWebFormGenerator node in this.Children.OfType<IWebFormGenerator>())
                result.Append(node.GetWebForm(webFormPart));
            return result.ToString();
        }

        /// <summary>
        /// Follows the same rule as GetWebForm, but for children implementing
        /// IAbstractWebFormGenerator.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder result = new StringBuilder();
            foreach (IAbstractWebFormGenerator node in this.Children.OfType<IAbstractWebFormGenerator>())
                result.Append(node.GetAbstractWebForm(webFormPart));
            return result.ToString();
        }

        /// <summary>
        /// For every method definition this returns no generated parameters, and KeepUserParameters
        /// below returns false.
        /// </summary>
        string IMethodsGenerator.GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        bool IMethodsGenerator.KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Produces code only when the enclosing ICollectionView has alternate content views, and
        /// returns null otherwise. The view-selector variable name is built from this node's
        /// InternalName and paired with the collection's available view options.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SwitchToGridView")]
        public string GenerateSwitchGridViewCode()
        {
            if (GetParentOfType<ICollectionView>(this).HasAlternateContentViews())
            {
                StringBuilder sb = new StringBuilder();
                this.AddSwitchGridViewCode(IGridExtensions.ViewSelectorVariableName(InternalName), GetParentOfType<ICollectionView>(this).GetAvailableContentViewOptions(), sb);
                return sb.ToString();
            }

            return null;
        }

        public override int GetHelpPageId()
        {
            return 20551;
        }

        /// <summary>
        /// This grid view carries no security, so GetOnActiveViewSecurityCondition returns null to
        /// match.
        /// </summary>
        bool IGridElementContent.HasSecurity
        {
            get { return false; }
        }

        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            return null;
        }


        /// <summary>
        /// The view's code is the node's InternalName, the same name used for the selector variable
        /// in GenerateSwitchGridViewCode.
        /// </summary>
        string IGridElementContent.GetCode()
        {
            return InternalName;
        }

        Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GetGridViewImage(Model);
        }

        /// <summary>
        /// The container is the parent's control for the fixed id MainGridResponsiveTable.
        /// </summary>
        string IGridElementContent.GetContainerControlName()
        {
            return ((BaseDesignerNode)this.Parent).GetControlNameFromId("MainGridResponsiveTable");
        }

        /// <summary>
        /// Yields a name only for each feature the parent grid generates, in this order: the paging
        /// container, the settings container, then the left and right grid-associated action
        /// regions. A grid with none of them yields an empty sequence.
        /// </summary>
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            var parentGrid = GetParent<BaseGridNode>();

            if (parentGrid.ShouldGeneratePaging())
                yield return Jalnora.SELDAZO.Common.IGridExtensions.PagingControlContainerName(parentGrid.InternalName);

            if (parentGrid.ShouldGenerateGridSettings())
                yield return Jalnora.SELDAZO.Common.IGridExtensions.SettingsControlContainerName(parentGrid.InternalName);

            if (parentGrid.HasActionWithPosition("Grid-Associated (Left)"))
                yield return parentGrid.GetControlNameFromId(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));

            if (parentGrid.HasActionWithPosition("Grid-Associated (Right)"))
                yield return parentGrid.GetControlNameFromId(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionsNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
        }


        /// <summary>
        /// No extra code is appended when this view becomes active.
        /// </summary>
        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        { }

        /// <summary>
        /// Declares no form variables of its own.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }


        /// <summary>
        /// Every child is cast to IStandardGridColumn lazily, so a child that does not implement it
        /// raises an InvalidCastException only when the sequence is enumerated.
        /// </summary>
        IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
        {
            get { return this.Children.Cast<IStandardGridColumn>(); }
        }


        /// <summary>
        /// Exposes the base designer part as a FormDesignerPart, so the shared content-page
        /// functions can read it through IContentPageProperties.
        /// </summary>
        FormDesignerPart IContentPageProperties.FormDesignerPart
        {
            get { return (FormDesignerPart)this.FormDesignerPart; }
        }
    }
}
