/*
 * Models, in a web panel designer tree, the summary of rows selected in a parent grid, and turns
 * it into an abstract web form either as a plain grid or by reusing a dynamic layout web panel.
 * GridSummaryRender picks the mode: it decides which properties are visible, which icon is shown,
 * and whether GetAbstractWebForm takes the grid path or the layout path. In layout mode,
 * UpdateLayoutContent creates SelectionSummaryFieldNode children for the layout's variable slots
 * and binds each one to a grid field. Those children then feed the web form, the hidden-variable
 * list and the Load code written by AppendSelectionSummaryGridLoadCode. Control and variable names
 * come from the parent BaseGridNode through fixed identifiers such as SelectedItemsGrid and
 * SelectedItemRemoveAction, so both modes share one remove action variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	//Node graphical representation in the tree
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = nameof(GridSummaryRender), ManagesChildrenSet = true)]
    public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
    {
        /// <summary>
        /// Fixed paging mode for the generated summary grid; no property of this node changes it.
        /// </summary>
        public string GetPagingMode()
		{
			return "OnePageAtATime";
		}

		/// <summary>
		/// Fixed scroll bar setting, likewise independent of any property.
		/// </summary>
		public string GetScrollBar()
		{
			return "Grid";
		}

		public override string ImageName
		{
			get
			{
                // The tree icon follows the render mode: SelectionSummary for a dynamic layout,
                // Columns for grid mode or any other value.
                return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout ? "SelectionSummary" : "Columns";
			}
		}

        /// <summary>
        /// Returns false for every child regardless of its type, so no child qualifies for that
        /// removal, including the field nodes created by UpdateLayoutContent.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            //Avoid drag&drop remove option
            return false;
        }

        #region Properties
        /// <summary>
        /// Render mode switch read by ImageName, IsVisibleProperty, GetAbstractWebForm and the
        /// layout methods; Grid and DynamicLayout are the two values handled, and any other value
        /// yields no web form.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender { get => GetPropertyValue<GridSummaryRender_Enum>(); set => SetPropertyValue(nameof(GridSummaryRender), value); }

        /// <summary>
        /// The default comes from WebPanelDesignerSettings through GetDefaultValue; unlike the two
        /// captions below, IsVisibleProperty has no case for it, so it is visible in every mode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption { get => GetPropertyValue<string>(); set => SetPropertyValue(nameof(NoItemsSelectedCaption), value); }

        /// <summary>
        /// Visible only when the parent grid's layout object supports an all-items tab or
        /// textblock, as checked in IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string AllItemsCaption { get => GetPropertyValue<string>(); set => SetPropertyValue(nameof(AllItemsCaption), value); }

        /// <summary>
        /// Visible only when the parent grid's layout object supports a selected-items tab or
        /// textblock, as checked in IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string SelectedItemsCaption { get => GetPropertyValue<string>(); set => SetPropertyValue(nameof(SelectedItemsCaption), value); }

        /// <summary>
        /// Class of the remove action column in grid mode; it defaults to a class named
        /// K2BT_RemoveSelectedItemAction and is hidden in layout mode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        [System.ComponentModel.Category("Grid")]
        public ClassType RemoveItemActionClass { get => GetPropertyValue<ClassType>(); set => SetPropertyValue(nameof(RemoveItemActionClass), value); }
        #endregion

        #region Layout
        /// <summary>
        /// Web panel used as the layout in DynamicLayout mode; null means none is chosen, and then
        /// the web form, Load code and content update produce nothing while the column defaults
        /// fall back to 1. Setting it also writes -1 to LastDynamicLayoutStructureVersionNumber, so
        /// a number kept for an earlier layout does not stay with the new one.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        [System.ComponentModel.Category("DynamicLayout")]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Navigation)]
        public KBObjectReference DynamicLayout { get => GetPropertyValue<KBObjectReference>(); set { SetPropertyValue(nameof(DynamicLayout), value); SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), -1); } }

        /// <summary>
        /// Bookkeeping value that IsVisibleProperty hides in every mode; within this file only the
        /// DynamicLayout setter writes it.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [System.ComponentModel.Category("DynamicLayout")]
        public int LastDynamicLayoutStructureVersionNumber { get => GetPropertyValue<int>(); set => SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), value); }

        /// <summary>
        /// Column counts per screen size; their defaults are read from the chosen layout by
        /// GetColumnsForScreenSize, and the GetColumns methods below pass them on to layout
        /// generation.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        [System.ComponentModel.Category("DynamicLayout")]
        public int ColumnsExtraSmall { get => GetPropertyValue<int>(); set => SetPropertyValue(nameof(ColumnsExtraSmall), value); }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        [System.ComponentModel.Category("DynamicLayout")]
        public int ColumnsSmall { get => GetPropertyValue<int>(); set => SetPropertyValue(nameof(ColumnsSmall), value); }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        [System.ComponentModel.Category("DynamicLayout")]
        public int ColumnsMedium { get => GetPropertyValue<int>(); set => SetPropertyValue(nameof(ColumnsMedium), value); }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        [System.ComponentModel.Category("DynamicLayout")]
        public int ColumnsLarge { get => GetPropertyValue<int>(); set => SetPropertyValue(nameof(ColumnsLarge), value); }

        /// <summary>
        /// Answers per property name; names without a case, such as NoItemsSelectedCaption and
        /// GridSummaryRender, stay visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case nameof(SelectedItemsCaption):
                    {
                        // The caption rules ask the parent grid's responsive layout object,
                        // fetched through LayoutObjectCache, what it supports; this needs a
                        // BaseGridNode ancestor that has a layout object.
                        LayoutObject parent = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        return parent.SupportsSelectionSummarySelectedTab || parent.SupportsSelectionSummarySelectedTextblock;
                    }
                case nameof(AllItemsCaption):
                    {
                        LayoutObject parent = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        return parent.SupportsSelectionSummaryAllTab || parent.SupportsSelectionSummaryAllTextblock;
                    }
                case nameof(RemoveItemActionClass):
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;
                case nameof(DynamicLayout):
                case nameof(ColumnsExtraSmall):
                case nameof(ColumnsSmall):
                case nameof(ColumnsMedium):
                case nameof(ColumnsLarge):
                    // The layout reference and all four column counts show only in DynamicLayout
                    // mode, while RemoveItemActionClass above shows only in Grid mode.
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
                case nameof(LastDynamicLayoutStructureVersionNumber):
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true with a value for the properties it knows, and false with null for the rest,
        /// so the caller falls back to its own default. The column defaults are recomputed from
        /// DynamicLayout on each request, and those properties name DynamicLayout in their default
        /// value resolver attribute.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case nameof(RemoveItemActionClass):
					value = new ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
                    return true;
                case nameof(ColumnsExtraSmall):
                    // Keys such as multi_columns_xs are the custom property names looked up inside
                    // the layout's grid.
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    return true;
                case nameof(ColumnsSmall):
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    return true;
                case nameof(ColumnsMedium):
                    value = GetColumnsForScreenSize("multi_columns_md");
                    return true;
                case nameof(ColumnsLarge):
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    return true;
                case nameof(NoItemsSelectedCaption):
                    // Each caption default is read from this form part's designer settings at the
                    // moment it is requested.
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
                    return true;
                case nameof(AllItemsCaption):
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
                    return true;
                case nameof(SelectedItemsCaption):
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
                    return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Reads a column count from the layout web panel's web form. The first grid element's
        /// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document, and the Value
        /// beside the Property whose Name equals propName is parsed as an int. For example, a
        /// Property named multi_columns_md with Value 3 gives ColumnsMedium a default of 3.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                string layoutWebForm = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
                XmlDocument webFormDocument = new XmlDocument();
                // The custom properties are an XML string stored inside an attribute of this
                // document, which is why a second XmlDocument is loaded below.
                webFormDocument.LoadXml(layoutWebForm);
                XmlAttribute customPropertiesSide = webFormDocument.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customPropertiesSide != null)
                {
                    XmlDocument layoutDesign = new XmlDocument();
                    layoutDesign.LoadXml(customPropertiesSide.Value);
                    // propName is placed inside the XPath string literal as given; the four keys
                    // passed by GetDefaultValue contain no quotes.
                    XmlNode layoutDesignCustomProperties = layoutDesign.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                    if (layoutDesignCustomProperties != null)
                    {
                        XmlNode node = layoutDesignCustomProperties.ParentNode.SelectSingleNode("./Value");
                        return int.Parse(node.InnerText);
                    }
                }
            }
            // With no layout, no attribute or no matching property, the count is 1.
            return 1;
        }
        #endregion

        #region IAbstractWebFormGenerator
        /// <summary>
        /// Dispatches on the render mode; values other than Grid and DynamicLayout produce null.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            switch (GridSummaryRender)
            {
                case GridSummaryRender_Enum.Grid:
                    return GetGridAbstractWebForm(webFormPart);
                case GridSummaryRender_Enum.DynamicLayout:
                    return GetDynamicLayoutAbstractWebForm(webFormPart);
            }
            return null;
        }

        /// <summary>
        /// True in grid mode, where GetGridAbstractWebForm emits the remove column unconditionally,
        /// and true in layout mode only when the layout declares an action named Remove.
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            return GridSummaryRender == GridSummaryRender_Enum.Grid || ((GridSummaryRender == GridSummaryRender_Enum.DynamicLayout) && LayoutHasRemoveAction());
        }

        private bool LayoutHasRemoveAction()
        {
            // Walks from the layout web panel to its FormDesignerPart root, cast to
            // LayoutDefinitionRootNode, then to the UI elements node and its action children,
            // looking for one whose InternalName is Remove. A null DynamicLayout short-circuits to
            // false before any of this runs.
            return DynamicLayout != null && ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
        }

        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            // Like LayoutHasRemoveAction and UpdateLayoutContent, this checks for a missing
            // layout first and then produces no web form.
            if (DynamicLayout == null)
            {
                return null;
            }
            LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
            // GetMethodNameTransformationMap returns a new empty map, so no method names are
            // rewritten when the layout builds this grid's web form.
            Dictionary<string, string> methodBackup = GetMethodNameTransformationMap(layoutDefinitionRootNode);

            // This node is passed first, together with the form's root WebFormNode; the remaining
            // arguments are null, 0 or false, apart from the method map.
            return layoutDefinitionRootNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodBackup);
        }

        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            // Builds a simple grid named after the parent grid's SelectedItemsGrid control. A
            // GridNode parent supplies its theme as the grid class, and any other grid kind uses
            // Grid_WorkWith.
            BaseGridNode grid = GetParent<BaseGridNode>();
            StringBuilder webFormSource = new StringBuilder();

            string gridName = grid is GridNode ? grid.Theme.ToString() : "Grid_WorkWith";
            webFormSource.Append(WebLayoutHelper.BeginSimpleGrid((string)grid.GetControlNameFromId("SelectedItemsGrid"), gridName));
            // The first column is the remove action variable, styled with RemoveItemActionClass.
            // ApplyTransformation and AddControlsToTransformationMap map the layout's Remove
            // action to this same variable.
            webFormSource.Append(WebLayoutHelper.SimpleGridVariable((string)grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

            // Each field child appends its own column, in child order.
            foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>())
            {
                field.AppendAbstractGridWebForm(webFormSource, webFormPart);
            }

            // Every selected key item that no field child already shows gets a hidden column, so
            // the grid still carries its value. For example, with keys CustomerId and CountryId
            // and one field related to CustomerId, only CountryId's SelectionSummaryVariableName
            // is added, with ColVisible false.
            foreach (IGridItem k in grid.GetSelectedKeyItems().Where(k=> GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
            {
                Dictionary<string, object> props = new Dictionary<string, object>();
                props["ColVisible"] = false;
                webFormSource.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, props));
            }

            webFormSource.Append(WebLayoutHelper.EndSimpleGrid());

            return webFormSource.ToString();
        }
        #endregion
        #region IWebFormSource
        /// <summary>
        /// Creates missing field children for the layout's variable slots, and does nothing unless
        /// the mode is DynamicLayout and a layout is set. Existing children are kept as they are.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
            {
                return;
            }

            BaseGridNode grid = GetParent<BaseGridNode>();
            LayoutDefinitionUIElementsNode UIElementsNode = GetUIElementsNode();
            KBModel model = FormDesignerPart.Model;
            foreach (LayoutDefinitionVariableNode baseVar in UIElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // Skips a slot that a field child already covers by LayoutSlotName, so repeated
                // calls add fields only for newly uncovered slots and never duplicate one.
                if (!GetChildrenByType<SelectionSummaryFieldNode>().All(existing => existing.LayoutSlotName != baseVar.InternalName))
                {
                    continue;
                }

                // The new field is bound to a grid field by the slot's preferences, tried in
                // order: primary key, description attribute, image attribute, then domain. The
                // description step is skipped when PreferPrimaryKey is set, and the image and
                // domain steps run only while GridFieldName is still empty.
                SelectionSummaryFieldNode sf = new SelectionSummaryFieldNode(this, FormDesignerPart);
                sf.LayoutSlotName = baseVar.InternalName;

                if (baseVar.PreferPrimaryKey)
                {
                    // The primary key preference takes the first selected key item of the parent
                    // grid.
                    sf.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
                }
                else if (baseVar.PreferDescriptionAttribute)
                {
                    // The base transaction's description attribute is matched against grid
                    // attributes for a grid with a base table, and against variables based on that
                    // attribute for a grid without one.
                    if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        if (grid.BaseTrn != null)
                        {
                            Transaction trn = grid.BaseTrn.GetKBObject(model) as Transaction;
                            Attribute descriptionAttribute = (Attribute)trn.Structure.Root.DescriptionAttribute;
                            sf.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key)?.InternalName;
                        }
                    }
                    else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                    {
                        if (grid.BaseTrn != null)
                        {
                            Transaction trn = grid.BaseTrn.GetKBObject(model) as Transaction;
                            Attribute descriptionAttribute = (Attribute)trn.Structure.Root.DescriptionAttribute;
                            sf.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute && v.BasedOn.ObjKey == descriptionAttribute.Key)?.InternalName;
                        }
                    }

                    // If nothing matched, the grid's first character, varchar or longvarchar item
                    // is used. For example, a slot that prefers the description, where the
                    // description attribute is not among the grid attributes, gets the first text
                    // item instead.
                    if (string.IsNullOrEmpty(sf.GridFieldName))
                    {
                        sf.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.CHARACTER || a.DataType == Jalnora.Genexus.Common.eDBType.VARCHAR || a.DataType == Jalnora.Genexus.Common.eDBType.LONGVARCHAR)?.InternalName;
                    }
                }

                // The image preference repeats the same pattern with the transaction's image
                // attribute, which may be null, and falls back to the first bitmap item.
                if (string.IsNullOrEmpty(sf.GridFieldName) && baseVar.PreferImageAttribute)
                {
                    if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        if (grid.BaseTrn != null)
                        {
                            Transaction trn = grid.BaseTrn.GetKBObject(model) as Transaction;
                            Attribute imageAttribute = (Attribute)trn.Structure.Root.ImageAttribute;
                            if (imageAttribute != null)
                            {
                                sf.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key)?.InternalName;
                            }
                        }
                    }
                    else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                    {
                        if (grid.BaseTrn != null)
                        {
                            Transaction trn = grid.BaseTrn.GetKBObject(model) as Transaction;
                            Attribute imageAttribute = (Attribute)trn.Structure.Root.ImageAttribute;
                            if (imageAttribute != null)
                            {
                                sf.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute && v.BasedOn.ObjKey == imageAttribute.Key)?.InternalName;
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(sf.GridFieldName))
                    {
                        sf.GridFieldName = grid.GridItems.FirstOrDefault(v => v.DataType == Jalnora.Genexus.Common.eDBType.BITMAP)?.InternalName;
                    }
                }

                // Domain preference: first a grid attribute whose domain is that domain, then a
                // variable based on the domain, then the first grid item whose data type equals
                // the domain's type.
                if (string.IsNullOrEmpty(sf.GridFieldName) && baseVar.PreferAttributesBasedOnDomain != null)
                {
                    Domain domain = baseVar.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
                    if (domain != null)
                    {
                        sf.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain)?.InternalName;

                        if (string.IsNullOrEmpty(sf.GridFieldName))
                        {
                            sf.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Domain && v.BasedOn.ObjKey == baseVar.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
                        }

                        if (string.IsNullOrEmpty(sf.GridFieldName))
                        {
                            sf.GridFieldName = grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
                        }
                    }
                }

                // The field is added even when every step left GridFieldName empty.
                AddNewChild(sf);
            }
        }
        #endregion
        /// <summary>
        /// Returns null when the layout's root is not a LayoutDefinitionRootNode; callers must make
        /// sure DynamicLayout is set first.
        /// </summary>
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
        }
        #region ILayoutContent
        /// <summary>
        /// The node itself fills the layout slot named Remove, the same name used to find the
        /// remove action in the layout.
        /// </summary>
        public string LayoutSlotName => "Remove";

        public string GetGridControlName()
        {
            return (string)GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
        }

        public string GetMultirowIsSelectedVariableName()
        {
            return null;
        }

        public bool ImplementsGrid()
        {
            return true;
        }

        public bool HasRowSelection()
        {
            return false;
        }

        public bool HasActions()
        {
            return false;
        }

        public string GetUserRegionControlName()
        {
            // For example, a node named SelectionSummary1 yields SelectionSummary1_UserRegion.
            return InternalName + "_UserRegion";
        }

        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            // For example, a parent named Grid1 and the layout name Card give
            // Grid1_SelectionSummary_Card.
            return Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            return Enumerable.Empty<string>();
        }

        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            // Uses the same selection as the hidden columns in GetGridAbstractWebForm: key items
            // not covered by any field child, reported by their selection summary variable names.
            return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(k => k.SelectionSummaryVariableName);
        }

        public string GetInvisibleControlsSectionName()
        {
            return (string)GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            // Field children with a non-empty LayoutSlotName come first, and this node, which
            // fills the Remove slot, is appended last.
            return this.Children.Where(c => (c is IDynamicLayoutContentNode) && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
        }

        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            return (string)GetParent<BaseGridNode>().GetVariableNameFromId(id);
        }

        /// <summary>
        /// Always returns a new empty map, so GetDynamicLayoutAbstractWebForm renames no methods.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// These methods pass the column properties, whose defaults are read from the layout, on to
        /// layout generation.
        /// </summary>
        public int GetColumnsExtraSmall()
        {
            return ColumnsExtraSmall;
        }

        public int GetColumnsSmall()
        {
            return ColumnsSmall;
        }

        public int GetColumnsMedium()
        {
            return ColumnsMedium;
        }

        public int GetColumnsLarge()
        {
            return ColumnsLarge;
        }

        public DataSelector GetDataSelector()
        {
            return null;
        }

        public bool ShouldSetUniqueInGridControl()
        {
            return false;
        }

        public Jalnora.Genexus.Common.CustomTypes.UniqueType GetUnique()
        {
            return null;
        }

        public string[] GetDataSelectorParameters()
        {
            return null;
        }


        /// <summary>
        /// In the given XML, rewrites every node matched by the Remove action's xpath so that its
        /// attribute value points at the grid's remove action variable, prefixed with &amp;.
        /// Nothing changes when the layout has no child named Remove.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");

            if (removeActionNode != null)
            {
                foreach (XmlNode attribute in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
                {
                    attribute.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }
        }

        /// <summary>
        /// Records the rename of the layout's Remove action variable to the grid's remove action
        /// variable, both prefixed with &amp;. Dictionary.Add throws if the key is already present,
        /// so the map must not hold that entry yet.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            DynamicLayoutActionNode removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
            if (removeActionNode != null)
            {
                variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }
        #endregion

        #region IGetCommands
        /// <summary>
        /// Offers a single command, which opens the layout.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandOpenLayout();
        }
        #endregion

        /// <summary>
        /// Writes Load event code for the summary grid, but only in DynamicLayout mode with a
        /// layout set. It first emits a SetEmpty call for each field not related to a grid field,
        /// then the layout's own Load source mapped for this node. That source is framed by start
        /// and end marker comments naming the layout, and blank source adds no markers.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
            {
                return;
            }
            foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
            {
                sb.AppendLine($"&{f.GetVariableNameFromId("EmptyVariable")}.SetEmpty()");
            }
            LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
            LayoutDefinitionRootNode layoutNode = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
            // The Load source is looked up on the layout root, then mapped for this node by the UI
            // elements node's parent root.
            string loadCode = (string)(uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutNode.GetStandardEventNameSourceFromId("Load"), this);
            if (!string.IsNullOrEmpty(loadCode.Trim()))
            {
                sb.AppendLine();
                sb.AppendLine($"//+ Code inherited form layout {DynamicLayout.GetName(FormDesignerPart.Model)} start");
                sb.AppendLine(loadCode);
                sb.AppendLine($"//- Code inherited form layout {DynamicLayout.GetName(FormDesignerPart.Model)} end");
            }

        }

        /// <summary>
        /// Fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21512;
        }
    }
}
