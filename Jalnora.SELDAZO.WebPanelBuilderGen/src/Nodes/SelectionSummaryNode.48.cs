/*
 * Describes a designer node for a grid's selection summary, which renders either as a simple grid
 * of the selected items or through a referenced dynamic-layout web panel, as chosen by
 * GridSummaryRender. Its settings live in the node's property bag: IsVisibleProperty decides which
 * ones are shown, and GetDefaultValue fills in any that are unset, reading column counts from the
 * layout's web form XML. GetAbstractWebForm branches on the render mode to produce markup, and the
 * other interface members supply names, content nodes and a variable rename to the layout-based
 * generation. UpdateLayoutContent adds a field child for every layout variable slot that is not
 * yet filled, and AppendSelectionSummaryGridLoadCode emits load code for the dynamic-layout mode.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Artech.Udm.Framework.References;

    [NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender")]
    public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands
    {
        /// <summary>
        /// Only the DynamicLayout render mode yields the "SelectionSummary" icon. Grid and any
        /// other value fall through to "Columns", because the first test in the condition adds
        /// nothing to the equality check.
        /// </summary>
        public override string ImageName
        {
            get
            {
                GridSummaryRender_Enum render = GridSummaryRender;
                if (render != GridSummaryRender_Enum.Grid && render == GridSummaryRender_Enum.DynamicLayout)
                {
                    return "SelectionSummary";
                }

                return "Columns";
            }
        }

        /// <summary>
        /// The render mode drives the visibility of most properties below and selects the branch in
        /// GetAbstractWebForm, RequiresDeleteActionVariable, UpdateLayoutContent and
        /// AppendSelectionSummaryGridLoadCode.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
            set { SetPropertyValue("GridSummaryRender", value); }
        }

        /// <summary>
        /// When unset, GetDefaultValue supplies this caption from the WebPanelDesignerSettings of
        /// the owning designer part.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
            set { SetPropertyValue("NoItemsSelectedCaption", value); }
        }

        /// <summary>
        /// Visible only when the parent grid's responsive layout object supports an all-items tab
        /// or an all-items textblock. The default comes from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string AllItemsCaption
        {
            get { return GetPropertyValue<string>("AllItemsCaption"); }
            set { SetPropertyValue("AllItemsCaption", value); }
        }

        /// <summary>
        /// Visible only when the parent grid's responsive layout object supports a selected-items
        /// tab or a selected-items textblock. The default comes from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string SelectedItemsCaption
        {
            get { return GetPropertyValue<string>("SelectedItemsCaption"); }
            set { SetPropertyValue("SelectedItemsCaption", value); }
        }

        /// <summary>
        /// Shown only in Grid render mode, with a default class of "Image_Action".
        /// GetGridAbstractWebForm uses it as the class of the remove action variable column.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public ClassType RemoveItemActionClass
        {
            get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
            set { SetPropertyValue("RemoveItemActionClass", value); }
        }

        /// <summary>
        /// Reference to the web panel used as the layout in DynamicLayout mode. The column
        /// defaults, the generated layout markup, the remove action check and the inherited load
        /// code are all read from this panel.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Hard)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set
            {
                SetPropertyValue("DynamicLayout", value);
                // Every assignment resets the stored structure version to -1, even when the same
                // reference is assigned again.
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        /// <summary>
        /// IsVisibleProperty always hides this property, so it is only changed in code, for example
        /// by the DynamicLayout setter.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

        /// <summary>
        /// Defaults are read by GetColumnsForScreenSize under "multi_columns_xs" and fall back to
        /// 1. The Small, Medium and Large counts below follow the same pattern with the sm, md and
        /// lg names.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// Any property name not listed here is visible. The two caption cases require a
        /// BaseGridNode parent whose ResponsiveLayoutObject can be resolved through
        /// LayoutObjectCache.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "SelectedItemsCaption":
                    {
                        // Either support flag makes the caption visible. Selected items are shown
                        // as a tab or a textblock depending on what the layout object offers.
                        LayoutObject layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        if (layout.SupportsSelectionSummarySelectedTab)
                        {
                            return true;
                        }

                        return layout.SupportsSelectionSummarySelectedTextblock;
                    }

                case "AllItemsCaption":
                    {
                        LayoutObject layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        if (layout.SupportsSelectionSummaryAllTab)
                        {
                            return true;
                        }

                        return layout.SupportsSelectionSummaryAllTextblock;
                    }

                case "RemoveItemActionClass":
                    // The remove action class only matters in the plain grid rendering, since in
                    // DynamicLayout mode the remove action comes from the layout.
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;

                case "DynamicLayout":
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;

                // Hidden in every mode; the value is internal bookkeeping for the layout
                // reference.
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns true and sets value for the names handled here. For any other name, such as
        /// GridSummaryRender or DynamicLayout, it returns false with value set to null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "NoItemsSelectedCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
                    return true;

                case "AllItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
                    return true;

                case "SelectedItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
                    return true;

                case "RemoveItemActionClass":
                    // The class is created against the current model, so each call yields a new
                    // ClassType instance.
                    value = new ClassType(FormDesignerPart.Model, "Image_Action");
                    return true;

                case "ColumnsExtraSmall":
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    return true;

                case "ColumnsSmall":
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    return true;

                case "ColumnsMedium":
                    value = GetColumnsForScreenSize("multi_columns_md");
                    return true;

                case "ColumnsLarge":
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    return true;

                default:
                    value = null;
                    return false;
            }
        }

        /// <summary>
        /// Reads the web form of the referenced layout, takes the first grid element's
        /// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, parses that attribute's text as a second
        /// XML document, and looks for a Property whose Name equals propName. For example, if the
        /// document holds a Property with Name multi_columns_md and Value 3, ColumnsMedium defaults
        /// to 3. Returns 1 when there is no reference, no attribute or no matching name.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                string webFormContent = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
                XmlDocument webFormDocument = new XmlDocument();
                webFormDocument.LoadXml(webFormContent);
                XmlAttribute customProperties = webFormDocument.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customProperties != null)
                {
                    string customPropertiesContent = customProperties.Value;
                    XmlDocument propertiesDocument = new XmlDocument();
                    propertiesDocument.LoadXml(customPropertiesContent);
                    // propName is placed inside a quoted XPath literal. The four callers pass
                    // fixed names that contain no quotes.
                    XmlNode nameNode = propertiesDocument.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                    if (nameNode != null)
                    {
                        // The Value sibling of the matched Name is parsed as a plain integer.
                        return int.Parse(nameNode.ParentNode.SelectSingleNode("./Value").InnerText);
                    }
                }
            }

            return 1;
        }

        /// <summary>
        /// Returns null for any render value other than Grid or DynamicLayout.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            GridSummaryRender_Enum render = GridSummaryRender;
            if (render == GridSummaryRender_Enum.Grid)
            {
                return GetGridAbstractWebForm(webFormPart);
            }

            if (render == GridSummaryRender_Enum.DynamicLayout)
            {
                return GetDynamicLayoutAbstractWebForm(webFormPart);
            }

            return null;
        }

        /// <summary>
        /// Requires a DynamicLayout reference to a web panel whose designer root is a
        /// LayoutDefinitionRootNode. The layout root generates the markup with this node as the
        /// content provider and the current panel's root as the target form, using an empty
        /// method-name map.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
            Dictionary<string, string> methodNameMap = GetMethodNameTransformationMap(layoutRoot);
            return layoutRoot.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameMap);
        }

        /// <summary>
        /// Builds the markup in a fixed order: the grid opening, the remove action variable column,
        /// one block per summary field, hidden columns for uncovered key items, and the grid
        /// closing. Grids that are not GridNode get the "Grid_WorkWith" theme.
        /// </summary>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            StringBuilder sb = new StringBuilder();
            string theme = grid is GridNode ? grid.Theme.ToString() : "Grid_WorkWith";
            sb.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), theme));
            // The remove variable name comes from the parent grid's "SelectedItemRemoveAction" id.
            // ApplyTransformation and AddControlsToTransformationMap point the layout's Remove
            // action at this same name.
            sb.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

            foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>())
            {
                field.AppendAbstractGridWebForm(sb, webFormPart);
            }

            // A key item counts as unrelated when no summary field reports it as its related grid
            // field, and with no fields every selected key item counts. The filter runs lazily
            // during the loop below, and GetInvisibleVariables applies the same test.
            IEnumerable<IGridItem> unrelatedKeyItems = grid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k));
            foreach (IGridItem keyItem in unrelatedKeyItems)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                // Each selected key therefore gets a column in the summary grid, hidden when no
                // field displays it.
                properties["ColVisible"] = false;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(keyItem.SelectionSummaryVariableName, null, null, null, properties));
            }

            sb.Append(WebLayoutHelper.EndSimpleGrid());
            return sb.ToString();
        }

        /// <summary>
        /// True in Grid mode. In DynamicLayout mode it is true only when the referenced layout
        /// defines an action named "Remove"; otherwise it is false.
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
        }

        private bool LayoutHasRemoveAction()
        {
            if (DynamicLayout != null)
            {
                LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
                // The action must be a LayoutDefinitionActionNode under the layout's UI elements
                // node, with the internal name "Remove", which matches this node's LayoutSlotName.
                return layoutRoot.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
            }

            return false;
        }

        /// <summary>
        /// Only acts in DynamicLayout mode with a layout reference. Each layout variable gets a new
        /// field child, tagged with the variable's name as its slot and assigned a grid field
        /// according to the variable's preferences. Slots that already have a field are skipped, so
        /// repeated calls only add the missing ones. A field is added even when no grid field could
        /// be chosen, in which case GridFieldName stays null or empty.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
            {
                return;
            }

            BaseGridNode grid = GetParent<BaseGridNode>();
            LayoutDefinitionUIElementsNode uiElements = GetUIElementsNode();
            KBModel model = FormDesignerPart.Model;

            foreach (LayoutDefinitionVariableNode layoutVariable in uiElements.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // The double negation means "some existing field already uses this slot name".
                if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutVariable.InternalName))
                {
                    continue;
                }

                SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, FormDesignerPart);
                field.LayoutSlotName = layoutVariable.InternalName;

                // The primary-key preference takes the first selected key item and excludes the
                // description branch. The image and domain branches further down run only while
                // GridFieldName is still empty.
                if (layoutVariable.PreferPrimaryKey)
                {
                    field.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
                }
                else if (layoutVariable.PreferDescriptionAttribute)
                {
                    // Grids with a base table match a grid attribute by the description
                    // attribute's key. Grids without one match a grid variable based on that
                    // attribute.
                    if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        if (grid.BaseTrn != null)
                        {
                            // When the base transaction level has no description attribute, no
                            // grid attribute is matched and the fallback below applies.
                            Attribute descriptionAttribute = (Attribute)GetBaseTransactionLevel(grid, model).DescriptionAttribute;
                            IGridAttributeNode gridAttribute = descriptionAttribute != null ? grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key) : null;
                            field.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
                        }
                    }
                    else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
                    {
                        Attribute descriptionAttribute = (Attribute)GetBaseTransactionLevel(grid, model).DescriptionAttribute;
                        IGridVariableNode gridVariable = descriptionAttribute != null ? grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == descriptionAttribute.Key) : null;
                        field.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
                    }

                    // This fallback also applies for other grid types and for a missing base
                    // transaction, and it picks the first character, varchar or long varchar grid
                    // item.
                    if (string.IsNullOrEmpty(field.GridFieldName))
                    {
                        field.GridFieldName = grid.GridItems.FirstOrDefault(item => item.DataType == eDBType.CHARACTER || item.DataType == eDBType.VARCHAR || item.DataType == eDBType.LONGVARCHAR)?.InternalName;
                    }
                }

                // The image preference follows the same pattern as the description preference,
                // using the base level's image attribute. Its fallback is the first bitmap grid
                // item.
                if (string.IsNullOrEmpty(field.GridFieldName) && layoutVariable.PreferImageAttribute)
                {
                    if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        if (grid.BaseTrn != null)
                        {
                            Attribute imageAttribute = (Attribute)GetBaseTransactionLevel(grid, model).ImageAttribute;
                            if (imageAttribute != null)
                            {
                                IGridAttributeNode gridAttribute = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key);
                                field.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
                            }
                        }
                    }
                    else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
                    {
                        Attribute imageAttribute = (Attribute)GetBaseTransactionLevel(grid, model).ImageAttribute;
                        if (imageAttribute != null)
                        {
                            IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == imageAttribute.Key);
                            field.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
                        }
                    }

                    if (string.IsNullOrEmpty(field.GridFieldName))
                    {
                        field.GridFieldName = grid.GridItems.FirstOrDefault(item => item.DataType == eDBType.BITMAP)?.InternalName;
                    }
                }

                // Tries three matches in order: a grid attribute whose attribute is based on the
                // domain, then a grid variable based on the same domain, and finally any grid item
                // with the domain's data type. For example, with no attribute or variable on the
                // domain but a numeric domain, the first numeric grid item is chosen.
                if (string.IsNullOrEmpty(field.GridFieldName) && layoutVariable.PreferAttributesBasedOnDomain != null)
                {
                    Domain domain = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
                    if (domain != null)
                    {
                        field.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain)?.InternalName;

                        if (string.IsNullOrEmpty(field.GridFieldName))
                        {
                            field.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == layoutVariable.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
                        }

                        if (string.IsNullOrEmpty(field.GridFieldName))
                        {
                            field.GridFieldName = grid.GridItems.FirstOrDefault(item => item.DataType == domain.Type)?.InternalName;
                        }
                    }
                }

                AddNewChild(field);
            }
        }

        /// <summary>
        /// Returns the root level of the base transaction's structure. Callers check BaseTrn for
        /// null first.
        /// </summary>
        private static TransactionLevel GetBaseTransactionLevel(BaseGridNode grid, KBModel model)
        {
            return (grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root;
        }

        /// <summary>
        /// Returns null when the layout's designer root is not a LayoutDefinitionRootNode. Callers
        /// only use it after checking that DynamicLayout is set.
        /// </summary>
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// The node itself fills the layout slot named "Remove", the same name used to find the
        /// remove action in the layout.
        /// </summary>
        public string LayoutSlotName
        {
            get { return "Remove"; }
        }

        /// <summary>
        /// Uses the same control id as the grid opened in GetGridAbstractWebForm, so both render
        /// modes name the summary grid alike.
        /// </summary>
        public string GetGridControlName()
        {
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
        }

        /// <summary>
        /// No is-selected variable is provided.
        /// </summary>
        public string GetMultirowIsSelectedVariableName()
        {
            return null;
        }

        /// <summary>
        /// The summary always implements a grid and offers no row selection or actions of its own,
        /// as these fixed answers report.
        /// </summary>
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

        /// <summary>
        /// For example, a node named "SelectionSummary1" yields "SelectionSummary1_UserRegion".
        /// </summary>
        public string GetUserRegionControlName()
        {
            return InternalName + "_UserRegion";
        }

        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            // Names derive from the parent's internal name. For a parent "Grid1" and a layout name
            // "Card", the result is "Grid1_SelectionSummary_Card".
            return Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        /// <summary>
        /// No attributes are reported as invisible, and slotsInWebForm is not consulted.
        /// </summary>
        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Uses the same filter as the hidden key columns in GetGridAbstractWebForm, returning each
        /// uncovered key item's selection summary variable name. slotsInWebForm is not consulted.
        /// </summary>
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            return GetParent<BaseGridNode>().GetSelectedKeyItems()
                .Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k))
                .Select(k => k.SelectionSummaryVariableName);
        }

        public string GetInvisibleControlsSectionName()
        {
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        /// <summary>
        /// Returns the child content nodes that have a non-empty slot name, followed by this node
        /// last. The Append widens the sequence to BaseDesignerNode, and the Cast restores the
        /// interface type, which holds because this class implements it.
        /// </summary>
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            return Children
                .Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName))
                .Append<BaseDesignerNode>(this)
                .Cast<IDynamicLayoutContentNode>();
        }

        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            return GetParent<BaseGridNode>().GetVariableNameFromId(id);
        }

        /// <summary>
        /// Always a new, empty map, so no method names are renamed for this content.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// These getters return the properties, so unset counts resolve through GetDefaultValue.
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

        /// <summary>
        /// Does nothing when the layout has no node named "Remove". Otherwise it points the
        /// "attribute" of every node matched by the action's XPath at this grid's remove action
        /// variable, with a leading "&amp;".
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionNode removeAction = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
            if (removeAction == null)
            {
                return;
            }

            foreach (XmlNode node in xml.SelectNodes(removeAction.VariableXpathSearchExpression))
            {
                node.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
            }
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            // The layout action's own "Action" variable is mapped to the grid's remove variable,
            // both written with "&". Dictionary.Add throws if the map already holds that key.
            DynamicLayoutActionNode removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
            if (removeAction != null)
            {
                variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Offers a single command, which opens the layout.
            yield return new CommandOpenLayout();
        }

        /// <summary>
        /// Writes nothing outside DynamicLayout mode. It first clears the empty variable of each
        /// field not tied to a grid field, even when no layout is referenced, then appends the
        /// layout's mapped Load source between start and end marker comment lines.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout)
            {
                return;
            }

            foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
            {
                sb.AppendLine("&" + field.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
            }

            if (DynamicLayout == null)
            {
                return;
            }

            LayoutDefinitionUIElementsNode uiElements = GetUIElementsNode();
            // The event source is looked up on the layout's designer root and mapped through the
            // UI elements node's parent, with this node supplying the name mappings.
            LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)uiElements.FormDesignerPart.RootElement;
            // Without a dynamic layout reference no load source is read, as returned above.
            string loadSource = (uiElements.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRoot.GetStandardEventNameSourceFromId("Load"), this);
            // Whitespace-only load code is treated as empty, so no marker comments are written for
            // it.
            if (string.IsNullOrEmpty(loadSource.Trim()))
            {
                return;
            }

            sb.AppendLine();
            // The marker lines carry the layout name so that the inherited block can be recognized
            // in the generated code.
            sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
            sb.AppendLine(loadSource);
            sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21512;
        }
    }
}
