/*
 * Defines a designer node that summarizes the rows selected in a parent grid, shown either as a
 * plain grid or through a referenced web panel used as a dynamic layout. The GridSummaryRender
 * property picks the path. It decides which properties are visible, which icon is shown, and
 * whether GetAbstractWebForm writes a simple grid or hands off to the layout's root node. In
 * layout mode, UpdateLayoutContent adds SelectionSummaryFieldNode children for layout variables
 * whose slots have no field yet. The transformation methods then point the layout's "Remove"
 * action at the parent grid's SelectedItemRemoveAction variable. Many members call
 * GetParent<BaseGridNode>(), so they expect the node to sit under a grid node.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), ImageProperties = "GridSummaryRender", ManagesChildrenSet = true, InternalNameVisible = false)]
    public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
    {
        /// <summary>
        /// Returns fixed settings for the generated summary grid: one page at a time here, and a
        /// "Grid" scroll bar below; no property changes either value.
        /// </summary>
        public string GetPagingMode()
        {
            return "OnePageAtATime";
        }

        public string GetScrollBar()
        {
            return "Grid";
        }

        /// <summary>
        /// The icon follows the render mode: DynamicLayout shows "SelectionSummary", and any other
        /// value, including Grid, falls to "Columns".
        /// </summary>
        public override string ImageName
        {
            get
            {
                GridSummaryRender_Enum render = GridSummaryRender;
                switch (render)
                {
                    case GridSummaryRender_Enum.DynamicLayout:
                        return "SelectionSummary";

                    default:
                        return "Columns";
                }
            }
        }

        /// <summary>
        /// Returns false for every child, so no field child can be deleted one by one through this
        /// check.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return false;
        }

        /// <summary>
        /// Render mode that IsVisibleProperty, ImageName, GetAbstractWebForm,
        /// RequiresDeleteActionVariable, UpdateLayoutContent and AppendSelectionSummaryGridLoadCode
        /// all branch on.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
            set { SetPropertyValue("GridSummaryRender", value); }
        }

        /// <summary>
        /// When no value is stored, the caption comes from GetDefaultValue, which reads the
        /// same-named caption from the form's WebPanelDesignerSettings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
            set { SetPropertyValue("NoItemsSelectedCaption", value); }
        }

        /// <summary>
        /// Shown only when the parent grid's layout object supports an "all" tab or textblock; see
        /// IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string AllItemsCaption
        {
            get { return GetPropertyValue<string>("AllItemsCaption"); }
            set { SetPropertyValue("AllItemsCaption", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string SelectedItemsCaption
        {
            get { return GetPropertyValue<string>("SelectedItemsCaption"); }
            set { SetPropertyValue("SelectedItemsCaption", value); }
        }

        /// <summary>
        /// Used only in Grid mode, as the class of the remove-action column written by
        /// GetGridAbstractWebForm. Its default is a fixed class name built against the current
        /// model.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("Grid")]
        public ClassType RemoveItemActionClass
        {
            get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
            set { SetPropertyValue("RemoveItemActionClass", value); }
        }

        /// <summary>
        /// References a web panel whose form designer root is later cast to
        /// LayoutDefinitionRootNode. GetColumnsForScreenSize, UpdateLayoutContent and the abstract
        /// web form all read from that layout.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Hard)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set
            {
                SetPropertyValue("DynamicLayout", value);
                // Invalidate the LastDynamicLayoutStructureVersionNumber property
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        /// <summary>
        /// Always hidden, since IsVisibleProperty returns false for it; the DynamicLayout setter
        /// resets it to -1 whenever a new layout is assigned.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(BaseDesignerNode.Never)]
        [Category("DynamicLayout")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

        /// <summary>
        /// Defaults to the layout grid's "multi_columns_xs" custom property through
        /// GetColumnsForScreenSize. The Small, Medium and Large properties below do the same with
        /// "sm", "md" and "lg".
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// Decides visibility per property name. Layout-only properties depend on the render mode,
        /// and the two tab captions depend on what the parent grid's layout object supports. Any
        /// name not listed stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "DynamicLayout":
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
                case "AllItemsCaption":
                    // Looks up the cached layout object for the parent grid's responsive layout in
                    // this model. The "all" caption is shown if that layout offers either an "all"
                    // tab or an "all" textblock.
                    Jalnora.SELDAZO.Common.LayoutObject layoutObjectAll = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
                    return layoutObjectAll.SupportsSelectionSummaryAllTab || layoutObjectAll.SupportsSelectionSummaryAllTextblock;
                case "SelectedItemsCaption":
                    // Same lookup as above, tested against the "selected" tab and textblock flags
                    // instead.
                    Jalnora.SELDAZO.Common.LayoutObject layoutObjectSelected = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
                    return layoutObjectSelected.SupportsSelectionSummarySelectedTab || layoutObjectSelected.SupportsSelectionSummarySelectedTextblock;
                case "RemoveItemActionClass":
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;
                default:
                    return true;
            }
        }


        /// <summary>
        /// Supplies defaults for properties that have no stored value. The return value tells the
        /// caller whether a default exists; for unknown names it returns false with a null value.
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
                    // The default remove-action class is built fresh on each call, against the
                    // current form's model.
                    value = new ClassType((KBModel)FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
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
        /// Returns the column count stored for one screen size in the referenced layout, or 1 when
        /// there is none. The layout's grid carries an attribute whose value is itself an XML
        /// document of Property elements with Name and Value children.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            int result = 1;

            // Without a layout reference, every screen size gets the starting value of 1.
            if (DynamicLayout != null)
            {
                string xmlString = DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
                XmlDocument xmlParent = new XmlDocument();
                xmlParent.LoadXml(xmlString);
                // Reads the custom-properties attribute from the first grid element found in the
                // layout's web form XML. If that attribute is absent, the result stays 1.
                XmlAttribute customPropAttrib = (XmlAttribute)xmlParent.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

                if (customPropAttrib != null)
                {
                    string xmlCustomProps = customPropAttrib.Value;

                    XmlDocument xmlCustomPropsParent = new XmlDocument();
                    xmlCustomPropsParent.LoadXml(xmlCustomProps);
                    // Finds the Property whose Name text equals propName, then reads its sibling
                    // Value. For example, a Property with Name "multi_columns_md" and Value "3"
                    // makes ColumnsMedium default to 3.
                    XmlNode customPropNode = xmlCustomPropsParent.SelectSingleNode("//Property/Name[text()='" + propName + "']");

                    if (customPropNode != null)
                    {
                        XmlNode customPropValue = customPropNode.ParentNode.SelectSingleNode("./Value");
                        result = int.Parse(customPropValue.InnerText);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sends web form generation to the renderer chosen by GridSummaryRender. For any value
        /// other than Grid or DynamicLayout it returns null.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            GridSummaryRender_Enum render = GridSummaryRender;
            switch (render)
            {
                case GridSummaryRender_Enum.Grid:
                    return GetGridAbstractWebForm(webFormPart);
                case GridSummaryRender_Enum.DynamicLayout:
                    return GetDynamicLayoutAbstractWebForm(webFormPart);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the referenced layout's designer root and has it generate the grid form with this
        /// node as the content provider. Without a layout it returns null.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            if (DynamicLayout == null)
            {
                return null;
            }

            LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
            Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(rootNode);

            // Passes the current form's root as the host form and an empty method-name map, so no
            // method names are renamed.
            return rootNode.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
        }

        /// <summary>
        /// Builds the Grid-mode form as one simple grid. It holds a remove-action column, then one
        /// column per field child in child order, then hidden columns for selected keys that no
        /// field shows.
        /// </summary>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            BaseGridNode grid = GetParent<BaseGridNode>();

            StringBuilder webFormCode = new StringBuilder();

            // Only a GridNode parent lends its theme; any other BaseGridNode uses the fixed
            // "Grid_WorkWith" theme.
            string theme = (grid is GridNode) ? grid.Theme.ToString() : "Grid_WorkWith";
            webFormCode.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), theme));

            // The remove-action variable comes first, so it leads every row. Its name matches the
            // one ApplyTransformation and AddControlsToTransformationMap target in layout mode.
            webFormCode.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

            foreach (SelectionSummaryFieldNode selectionSummaryField in GetChildrenByType<SelectionSummaryFieldNode>())
            {
                selectionSummaryField.AppendAbstractGridWebForm(webFormCode, webFormPart);
            }

            // Selected keys that are not shown by any field are added as hidden variables
            foreach (IGridItem item in grid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
            {
                // Each hidden key gets its own property map with ColVisible false. For example,
                // with selected keys CustomerId and CustomerCode and a field showing only
                // CustomerId, CustomerCode's summary variable is written as a hidden column.
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary["ColVisible"] = false;

                webFormCode.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, null, null, (ControlInfo)null, dictionary));
            }

            // The grid is closed after all columns are added, so begin and end stay paired in the
            // output.
            webFormCode.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());

            return webFormCode.ToString();
        }

        /// <summary>
        /// Grid mode always needs the remove-action variable. Layout mode needs it only when the
        /// layout defines a "Remove" action.
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            return GridSummaryRender == GridSummaryRender_Enum.Grid ||
                (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
        }

        /// <summary>
        /// Looks for an action named "Remove" among the action nodes under the layout's UI-elements
        /// node. With no layout reference it answers false.
        /// </summary>
        private bool LayoutHasRemoveAction()
        {
            if (DynamicLayout != null)
            {
                LayoutDefinitionRootNode layoutDefinition = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
                return layoutDefinition.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
            }

            return false;
        }

        /// <summary>
        /// In layout mode, creates one SelectionSummaryFieldNode for each layout variable whose
        /// slot is not yet used, and guesses a grid field for it. The order of preference is
        /// primary key, then description attribute, then image attribute, then domain. Each later
        /// test runs only while no field has been chosen.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
            {
                BaseGridNode grid = GetParent<BaseGridNode>();
                LayoutDefinitionUIElementsNode UINode = GetUIElementsNode();
                KBModel model = (KBModel)FormDesignerPart.Model;

                // Add a field for each layout variable that has no related field yet
                foreach (LayoutDefinitionVariableNode variable in UINode.GetChildrenByType<LayoutDefinitionVariableNode>())
                {
                    // Skips a variable when some existing field already fills its slot. Repeated
                    // calls therefore keep existing fields and their mappings instead of adding
                    // duplicates.
                    if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != variable.InternalName))
                    {
                        continue;
                    }

                    SelectionSummaryFieldNode ssf = new SelectionSummaryFieldNode(this, (FormDesignerPart)FormDesignerPart);
                    ssf.LayoutSlotName = variable.InternalName;

                    if (variable.PreferPrimaryKey)
                    {
                        // Takes the first of the grid's selected key items as the field.
                        ssf.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
                    }
                    else if (variable.PreferDescriptionAttribute)
                    {
                        // Grids with a base table match grid attributes against the base
                        // transaction's description attribute by key. Grids without one match
                        // variables based on that attribute.
                        if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (grid.BaseTrn != null)
                            {
                                Transaction transaction = grid.BaseTrn.GetKBObject(model) as Transaction;
                                Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)transaction.Structure.Root.DescriptionAttribute;
                                IGridAttributeNode att = grid.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == descriptionAttribute.Key);
                                ssf.GridFieldName = att != null ? att.InternalName : null;
                            }
                        }
                        else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            if (grid.BaseTrn != null)
                            {
                                Transaction transaction = grid.BaseTrn.GetKBObject(model) as Transaction;
                                Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)transaction.Structure.Root.DescriptionAttribute;
                                IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == descriptionAttribute.Key);
                                ssf.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
                            }
                        }

                        // No description found, take the first text item of the grid
                        if (string.IsNullOrEmpty(ssf.GridFieldName))
                        {
                            // The fallback takes the first grid item of CHARACTER, VARCHAR or
                            // LONGVARCHAR type. It may still be null if the grid has no text item.
                            ssf.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR)?.InternalName;
                        }
                    }

                    // The image preference is tried only if no field has been chosen yet, using
                    // the same base-table and no-base-table matching, but on the transaction's
                    // image attribute.
                    if (string.IsNullOrEmpty(ssf.GridFieldName) && variable.PreferImageAttribute)
                    {
                        if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (grid.BaseTrn != null)
                            {
                                Transaction transaction = grid.BaseTrn.GetKBObject(model) as Transaction;
                                Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)transaction.Structure.Root.ImageAttribute;
                                if (imageAttribute != null)
                                {
                                    IGridAttributeNode att = grid.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == imageAttribute.Key);
                                    ssf.GridFieldName = att != null ? att.InternalName : null;
                                }
                            }
                        }
                        else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            if (grid.BaseTrn != null)
                            {
                                Transaction transaction = grid.BaseTrn.GetKBObject(model) as Transaction;
                                Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)transaction.Structure.Root.ImageAttribute;
                                if (imageAttribute != null)
                                {
                                    IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == imageAttribute.Key);
                                    ssf.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
                                }
                            }
                        }

                        // No image found, take the first image item of the grid
                        if (string.IsNullOrEmpty(ssf.GridFieldName))
                        {
                            // The fallback takes the first BITMAP grid item.
                            ssf.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP)?.InternalName;
                        }
                    }

                    // For a domain preference, three tries run in order: a grid attribute based on
                    // the domain, then a grid variable based on the domain, then any grid item
                    // with the domain's data type. Each try runs only if the one before found
                    // nothing.
                    if (string.IsNullOrEmpty(ssf.GridFieldName) && variable.PreferAttributesBasedOnDomain != null)
                    {
                        Jalnora.Genexus.Common.Objects.Domain domain = variable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Domain;

                        if (domain != null)
                        {
                            ssf.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
                            ssf.GridFieldName = string.IsNullOrEmpty(ssf.GridFieldName) ? grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == variable.PreferAttributesBasedOnDomain.ObjKey)?.InternalName : ssf.GridFieldName;
                            ssf.GridFieldName = string.IsNullOrEmpty(ssf.GridFieldName) ? grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName : ssf.GridFieldName;
                        }
                    }

                    // The field is added even when every preference failed, leaving GridFieldName
                    // empty.
                    AddNewChild(ssf);
                }
            }
        }

        /// <summary>
        /// Returns the UI-elements node of the referenced layout, or null when the web panel's root
        /// is not a layout definition. The callers check DynamicLayout before calling.
        /// </summary>
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            LayoutDefinitionRootNode layoutDefinition = (DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode);
            return layoutDefinition?.GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// This node itself fills the layout's "Remove" slot, the same name looked for by
        /// LayoutHasRemoveAction, ApplyTransformation and AddControlsToTransformationMap.
        /// </summary>
        public string LayoutSlotName
        {
            get
            {
                return "Remove";
            }
        }

        /// <summary>
        /// Uses the same "SelectedItemsGrid" id as GetGridAbstractWebForm, so both renderings name
        /// the grid control the same way.
        /// </summary>
        public string GetGridControlName()
        {
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
        }

        public string GetMultirowIsSelectedVariableName()
        {
            return null;
        }

        public bool ImplementsGrid()
        {
            return true;
        }

        /// <summary>
        /// The summary grid reports no row selection and no actions of its own, and it has no
        /// multirow selected variable.
        /// </summary>
        public bool HasRowSelection()
        {
            return false;
        }

        public bool HasActions()
        {
            return false;
        }

        /// <summary>
        /// Builds control names from node names. For example, a node "Summary" gives
        /// "Summary_UserRegion", and a parent "Grid1" with layout name "Card" gives
        /// "Grid1_SelectionSummary_Card".
        /// </summary>
        public string GetUserRegionControlName()
        {
            return this.InternalName + "_UserRegion";
        }

        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Uses the same filter as the hidden columns in GetGridAbstractWebForm, selected keys no
        /// field shows, and ignores slotsInWebForm. The two lists must agree, or a hidden variable
        /// would be missing from one output.
        /// </summary>
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            return GetParent<BaseGridNode>().GetSelectedKeyItems()
                .Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k))
                .Select<IGridItem, string>(a => a.SelectionSummaryVariableName);
        }

        public string GetInvisibleControlsSectionName()
        {
            return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        /// <summary>
        /// Returns the children that fill a named layout slot, followed by this node, which fills
        /// the "Remove" slot.
        /// </summary>
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            return this.Children
                .Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName))
                .Append(this)
                .Cast<IDynamicLayoutContentNode>();
        }

        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            return GetParent<BaseGridNode>().GetVariableNameFromId(id);
        }

        /// <summary>
        /// Always returns a new empty map, so the layout keeps its own method names.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            Dictionary<string, string> methodNameTransformationMap = new Dictionary<string, string>();

            return methodNameTransformationMap;
        }

        /// <summary>
        /// These return the column properties, which fall back to the layout-derived defaults when
        /// unset.
        /// </summary>
        public int GetColumnsExtraSmall()
        {
            return this.ColumnsExtraSmall;
        }

        public int GetColumnsSmall()
        {
            return this.ColumnsSmall;
        }

        public int GetColumnsMedium()
        {
            return this.ColumnsMedium;
        }

        public int GetColumnsLarge()
        {
            return this.ColumnsLarge;
        }

        /// <summary>
        /// The summary supplies no data selector, parameters or unique setting, and asks for no
        /// unique flag on the grid control.
        /// </summary>
        public DataSelector GetDataSelector()
        {
            return null;
        }

        public bool ShouldSetUniqueInGridControl()
        {
            return false;
        }

        public UniqueType GetUnique()
        {
            return null;
        }

        public string[] GetDataSelectorParameters()
        {
            return null;
        }

        /// <summary>
        /// If the layout has a child named "Remove", finds the XML nodes matched by that action's
        /// variable XPath. Each match has its "attribute" value rewritten to the grid's
        /// SelectedItemRemoveAction variable, prefixed with "&amp;".
        /// </summary>
        public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionNode actionDelete;

            if ((actionDelete = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove")) != null)
            {
                var xmlnodes = xml.SelectNodes(actionDelete.VariableXpathSearchExpression);

                foreach (System.Xml.XmlNode item in xmlnodes)
                {
                    item.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }
        }

        /// <summary>
        /// Maps the layout action's "Action" variable to the grid's SelectedItemRemoveAction
        /// variable, both with "&amp;" prefixes. Dictionary.Add throws if that source name is
        /// already in the map.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            DynamicLayoutActionNode dlaav;
            if ((dlaav = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove")) != null)
            {
                variableNameMap.Add("&" + (string)dlaav.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }

        /// <summary>
        /// Offers a single designer command, one that opens the layout.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandOpenLayout();
        }

        /// <summary>
        /// Appends the code necessary to load the summary selection grid.
        /// </summary>
        /// <param name="sb"></param>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            // Grid mode writes nothing here; load code is added only in layout mode with a
            // referenced layout.
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                if (DynamicLayout == null)
                {
                    return;
                }

                // Fields not tied to a grid field get their own empty variable cleared with
                // SetEmpty before the layout's code runs.
                foreach (var item in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
                {
                    sb.AppendLine("&" + item.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
                }

                LayoutDefinitionUIElementsNode UINode = GetUIElementsNode();
                LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)UINode.FormDesignerPart.RootElement;
                // Takes the layout's Load event source, mapped through the layout root with this
                // node as the content provider.
                string loadCode = (UINode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRoot.GetStandardEventNameSourceFromId("Load"), this);

                // Blank load code is skipped. Otherwise the code is wrapped in start and end
                // marker comments that name the layout.
                if (!string.IsNullOrEmpty(loadCode.Trim()))
                {
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName((KBModel)FormDesignerPart.Model)));
                    sb.AppendLine(loadCode);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName((KBModel)FormDesignerPart.Model)));
                }
            }
        }

        public override int GetHelpPageId()
        {
            return 21512;
        }
    }
}
