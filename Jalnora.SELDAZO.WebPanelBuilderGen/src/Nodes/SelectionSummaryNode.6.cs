/*
 * Models the summary of a grid's selected rows in a web panel designer. It renders either as a
 * plain grid or through a referenced layout web panel, and GridSummaryRender picks between the
 * two. That choice also decides which properties are visible, which icon is shown and which path
 * GetAbstractWebForm takes. In layout mode, column defaults are read from the layout's web form
 * XML, and UpdateLayoutContent creates a field child for each unfilled layout variable slot,
 * picking a grid field by preference. The transformation methods rebind the layout's "Remove"
 * action to the parent grid's SelectedItemRemoveAction variable. Control and variable names come
 * from the parent BaseGridNode, so the node must sit under one.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.CustomTypes;
using Jalnora.Elderen.Common.Helpers;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Attribute = Jalnora.Elderen.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SelectionSummary",
          false,
          "LanviRa.Resources.Icons, SelectionSummary",
          typeof(Icons),
          InternalNameVisible = false,
          ImageProperties = "GridSummaryRender",
          ManagesChildrenSet = true
          )]
    public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
    {
        /// <summary>
        /// The selected-items grid uses a fixed paging mode; no property changes it.
        /// </summary>
        public string GetPagingMode()
        {
            return "OnePageAtATime";
        }

        /// <summary>
        /// The scroll bar mode is fixed in the same way as the paging mode.
        /// </summary>
        public string GetScrollBar()
        {
            return "Grid";
        }

        /// <summary>
        /// The tree icon follows the render mode: DynamicLayout shows the SelectionSummary icon,
        /// and every other value, Grid included, shows Columns.
        /// </summary>
        public override string ImageName
        {
            get
            {
                GridSummaryRender_Enum gridSummaryRender = GridSummaryRender;
                if (gridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
                {
                    return "SelectionSummary";
                }
                return "Columns";
            }
        }

        /// <summary>
        /// Returns false for every child, so field children can't be deleted one at a time; they
        /// are created by UpdateLayoutContent.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return false;
        }

        /// <summary>
        /// Switches between the Grid and DynamicLayout renderings. IsVisibleProperty,
        /// GetAbstractWebForm, RequiresDeleteActionVariable, UpdateLayoutContent and
        /// AppendSelectionSummaryGridLoadCode all branch on it.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>(nameof(GridSummaryRender)); }
            set { SetPropertyValue(nameof(GridSummaryRender), value); }
        }

        /// <summary>
        /// The default comes from GetDefaultValue, which reads the caption from the panel's
        /// WebPanelDesignerSettings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            get { return GetPropertyValue<string>(nameof(NoItemsSelectedCaption)); }
            set { SetPropertyValue(nameof(NoItemsSelectedCaption), value); }
        }

        /// <summary>
        /// Visible only when the parent grid's responsive layout object supports an "all items" tab
        /// or textblock; see IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string AllItemsCaption
        {
            get { return GetPropertyValue<string>(nameof(AllItemsCaption)); }
            set { SetPropertyValue(nameof(AllItemsCaption), value); }
        }

        /// <summary>
        /// Visible only when the parent grid's responsive layout object supports a "selected items"
        /// tab or textblock.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string SelectedItemsCaption
        {
            get { return GetPropertyValue<string>(nameof(SelectedItemsCaption)); }
            set { SetPropertyValue(nameof(SelectedItemsCaption), value); }
        }

        /// <summary>
        /// Used only in Grid mode, as the class of the remove action column that
        /// GetGridAbstractWebForm emits first. Its default is a fixed class name built in
        /// GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [Category("Grid")]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType RemoveItemActionClass
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>(nameof(RemoveItemActionClass)); }
            set { SetPropertyValue(nameof(RemoveItemActionClass), value); }
        }

        /// <summary>
        /// References the web panel whose layout definition drives the DynamicLayout rendering. It
        /// is declared as an IsReferencedBy reference.
        /// </summary>
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.IsReferencedBy)]
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        public Jalnora.Architecture.Common.Objects.KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>(nameof(DynamicLayout)); }
            set
            {
                // The version is reset to -1 after the new reference is stored, so any structure
                // version recorded for the previous layout no longer applies.
                SetPropertyValue(nameof(DynamicLayout), value);
                SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), -1);
            }
        }

        /// <summary>
        /// Always hidden: IsVisibleProperty returns false for it, and its visibility resolver has
        /// no source property.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("DynamicLayout")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>(nameof(LastDynamicLayoutStructureVersionNumber)); }
            set { SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), value); }
        }

        /// <summary>
        /// The default is the "multi_columns_xs" value read from the layout by
        /// GetColumnsForScreenSize. The resolver is keyed to DynamicLayout, and the result is 1
        /// when there is no layout.
        /// </summary>
        [Category("DynamicLayout")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>(nameof(ColumnsExtraSmall)); }
            set { SetPropertyValue(nameof(ColumnsExtraSmall), value); }
        }

        /// <summary>
        /// Same resolution as ColumnsExtraSmall, using "multi_columns_sm".
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>(nameof(ColumnsSmall)); }
            set { SetPropertyValue(nameof(ColumnsSmall), value); }
        }

        /// <summary>
        /// Same resolution as ColumnsExtraSmall, using "multi_columns_md".
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>(nameof(ColumnsMedium)); }
            set { SetPropertyValue(nameof(ColumnsMedium), value); }
        }

        /// <summary>
        /// Same resolution as ColumnsExtraSmall, using "multi_columns_lg".
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>(nameof(ColumnsLarge)); }
            set { SetPropertyValue(nameof(ColumnsLarge), value); }
        }

        /// <summary>
        /// Visibility rules per property name. Layout and column properties show only in
        /// DynamicLayout mode, and the remove action class only in Grid mode. The two captions
        /// depend on the parent grid's layout object, and any name not listed is visible.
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
                    // Fetches the parent grid's responsive layout object through
                    // LayoutObjectCache, which needs a parent BaseGridNode with a
                    // ResponsiveLayoutObject set.
                    LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
                case "SelectedItemsCaption":
                    LayoutObject layoutObject2 = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    return layoutObject2.SupportsSelectionSummarySelectedTab || layoutObject2.SupportsSelectionSummarySelectedTextblock;
                case "RemoveItemActionClass":
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns true and sets value for the properties it knows. For any other name it sets
        /// value to null and returns false, so the caller falls back to its own default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "AllItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
                    break;
                case "NoItemsSelectedCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
                    break;
                case "SelectedItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
                    break;
                case "RemoveItemActionClass":
                    // The default class object is built against the current model each time a
                    // default is requested.
                    value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
                    break;
                case "ColumnsExtraSmall":
                    // Each column property maps to the custom property name stored in the layout's
                    // grid, such as "multi_columns_xs" for extra small.
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    break;
                case "ColumnsSmall":
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    break;
                case "ColumnsMedium":
                    value = GetColumnsForScreenSize("multi_columns_md");
                    break;
                case "ColumnsLarge":
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    break;
                default:
                    value = null;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the layout panel's web form as XML and takes the PATTERN_ELEMENT_CUSTOM_PROPERTIES
        /// attribute of the first grid element. That attribute's value is itself XML: it is parsed,
        /// and the Property whose Name text equals propName yields its Value as an int. For
        /// example,
        /// &lt;Property&gt;&lt;Name&gt;multi_columns_md&lt;/Name&gt;&lt;Value&gt;3&lt;/Value&gt;&lt;/Property&gt;
        /// gives 3.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                XmlNode xml = null;
                string fileContents = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(fileContents);
                XmlAttribute xmlAttribute = xmlDocument.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (xmlAttribute != null)
                {
                    fileContents = xmlAttribute.Value;
                    XmlDocument xmlDocument2 = new XmlDocument();
                    xmlDocument2.LoadXml(fileContents);
                    // propName is concatenated into an XPath string literal; the callers in this
                    // class pass fixed names.
                    xml = xmlDocument2.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                }
                if (xml != null)
                {
                    return int.Parse(xml.ParentNode.SelectSingleNode("./Value").InnerText);
                }
            }
            // The result is 1 when there is no layout, no custom properties attribute, or no
            // matching property.
            return 1;
        }

        /// <summary>
        /// Dispatches on the render mode. Any value other than Grid or DynamicLayout produces null.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            GridSummaryRender_Enum gridSummaryRender = GridSummaryRender;
            if (gridSummaryRender == GridSummaryRender_Enum.Grid)
            {
                return GetGridAbstractWebForm(webFormPart);
            }
            if (gridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                return GetDynamicLayoutAbstractWebForm(webFormPart);
            }
            return null;
        }
        /// <summary>
        /// Casts the layout panel's designer root to a LayoutDefinitionRootNode and has it generate
        /// the grid form. This node is passed as the content source, along with this panel's root
        /// WebFormNode and the method name map, which is always empty.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
            return layoutDefinitionRootNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
        }

        /// <summary>
        /// Builds a simple grid named after the parent's SelectedItemsGrid control. The theme is
        /// the parent's Theme when the parent is a GridNode, otherwise "Grid_WorkWith". Columns
        /// come in this order: the remove action variable, each field child's column, then hidden
        /// key columns.
        /// </summary>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            BaseGridNode parent = GetParent<BaseGridNode>();
            StringBuilder stringBuilder = new StringBuilder();
            string value = (parent is GridNode) ? parent.Theme.ToString() : "Grid_WorkWith";
            string selectedItemsGrid = parent.GetControlNameFromId("SelectedItemsGrid");
            string value2 = WebLayoutHelper.BeginSimpleGrid(selectedItemsGrid, value);
            stringBuilder.Append(value2);
            // The remove action column's variable is the parent's SelectedItemRemoveAction, typed
            // with RemoveItemActionClass; ApplyTransformation and AddControlsToTransformationMap
            // bind to the same name.
            stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(parent.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));
            foreach (SelectionSummaryFieldNode childrenByType in GetChildrenByType<SelectionSummaryFieldNode>())
            {
                childrenByType.AppendAbstractGridWebForm(stringBuilder, webFormPart);
            }
            // Adds a hidden column for each selected key item that no field child already shows,
            // so every row keeps its keys. For example, with keys A and B and one field child
            // related to A, only B's summary variable is added with ColVisible false.
            foreach (IGridItem item in parent.GetSelectedKeyItems().Where((IGridItem k) => GetChildrenByType<SelectionSummaryFieldNode>().All((SelectionSummaryFieldNode f) => f.GetRelatedGridField() != k)))
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary["ColVisible"] = false;
                stringBuilder.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, null, null, null, dictionary));
            }
            stringBuilder.Append(WebLayoutHelper.EndSimpleGrid());
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Grid mode always needs the remove action variable because the grid form always declares
        /// it. DynamicLayout mode needs it only when the layout defines a "Remove" action, and any
        /// other mode returns false.
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            if (GridSummaryRender != GridSummaryRender_Enum.Grid)
            {
                return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction();
            }
            return true;
        }

        private bool LayoutHasRemoveAction()
        {
            if (DynamicLayout != null)
            {
                // Looks for an action named "Remove" among the layout's UI elements. This needs a
                // LayoutDefinitionRootNode root with a UI elements child.
                return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any((LayoutDefinitionActionNode a) => a.InternalName == "Remove");
            }
            return false;
        }

        /// <summary>
        /// Runs only in DynamicLayout mode with a layout set. For each layout variable slot that no
        /// field child occupies, it creates a field child and chooses its grid field by preference:
        /// primary key or description attribute first, then image attribute, then domain. Existing
        /// children are left alone, so repeated calls add only the missing slots.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
            {
                return;
            }
            BaseGridNode parent = GetParent<BaseGridNode>();
            LayoutDefinitionUIElementsNode uIElementsNode = GetUIElementsNode();
            KBModel model = FormDesignerPart.Model;
            foreach (LayoutDefinitionVariableNode childrenByType in uIElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // Skips a slot as soon as any existing field child already has it as its
                // LayoutSlotName.
                if (!GetChildrenByType<SelectionSummaryFieldNode>().All((SelectionSummaryFieldNode sf) => sf.LayoutSlotName != childrenByType.InternalName))
                {
                    continue;
                }
                SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(this, (FormDesignerPart)FormDesignerPart);
                selectionSummaryFieldNode.LayoutSlotName = childrenByType.InternalName;
                if (childrenByType.PreferPrimaryKey)
                {
                    // With PreferPrimaryKey, the slot takes the first selected key item. Because
                    // this branch is paired with the description branch by else-if, a key
                    // preference skips the description search.
                    selectionSummaryFieldNode.GridFieldName = parent.GetSelectedKeyItems().First().InternalName;
                }
                else if (childrenByType.PreferDescriptionAttribute)
                {
                    // With a base table, the search runs over grid attributes for the
                    // transaction's description attribute. Without one, it runs over grid
                    // variables based on that attribute. Either search yields nothing when the
                    // transaction has no description attribute.
                    if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        if (parent.BaseTrn != null)
                        {
                            Attribute trnDescriptionAttribute = (Attribute)(parent.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                            IGridAttributeNode gridAttributeNode = parent.GridAttributes.FirstOrDefault((IGridAttributeNode att) => trnDescriptionAttribute != null && att.Attribute.EntityKey == trnDescriptionAttribute.Key);
                            selectionSummaryFieldNode.GridFieldName = gridAttributeNode?.InternalName;
                        }
                    }
                    else if (parent.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && parent.BaseTrn != null)
                    {
                        Attribute trnDescriptionAttribute = (Attribute)(parent.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                        IGridVariableNode gridVariableNode = parent.GridVariables.FirstOrDefault((IGridVariableNode varNode) => trnDescriptionAttribute != null && varNode.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute && varNode.BasedOn.ObjKey == trnDescriptionAttribute.Key);
                        selectionSummaryFieldNode.GridFieldName = gridVariableNode?.InternalName;
                    }
                    if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
                    {
                        // Fallback when no description match is found: the first grid item whose
                        // data type is one of the listed type codes.
                        IGridItem gridItem = parent.GridItems.FirstOrDefault((IGridItem a) => a.DataType == (eDBType)5 || a.DataType == (eDBType)13 || a.DataType == (eDBType)8);
                        selectionSummaryFieldNode.GridFieldName = gridItem?.InternalName;
                    }
                }
                // The image preference is tried only if the earlier steps left the name empty,
                // using the transaction's image attribute in the same two grid-type branches.
                if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName) && childrenByType.PreferImageAttribute)
                {
                    if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable && parent.BaseTrn != null)
                    {
                        Attribute trnImageAttribute = (Attribute)(parent.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                        if (trnImageAttribute != null)
                        {
                            IGridAttributeNode gridAttributeNode2 = parent.GridAttributes.FirstOrDefault((IGridAttributeNode att) => att.Attribute.EntityKey == trnImageAttribute.Key);
                            selectionSummaryFieldNode.GridFieldName = gridAttributeNode2?.InternalName;
                        }
                    }
                    else if (parent.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && parent.BaseTrn != null)
                    {
                        Attribute trnImageAttribute = (Attribute)(parent.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                        if (trnImageAttribute != null)
                        {
                            IGridVariableNode gridVariableNode2 = parent.GridVariables.FirstOrDefault((IGridVariableNode varNode) => varNode.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute && varNode.BasedOn.ObjKey == trnImageAttribute.Key);
                            selectionSummaryFieldNode.GridFieldName = gridVariableNode2?.InternalName;
                        }
                    }
                    if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
                    {
                        // Image fallback: the first grid item with the listed data type code.
                        IGridItem gridItem2 = parent.GridItems.FirstOrDefault((IGridItem a) => a.DataType == (eDBType)7);
                        selectionSummaryFieldNode.GridFieldName = gridItem2?.InternalName;
                    }
                }
                // Domain preference, in order: grid attributes whose domain is this domain, then
                // grid variables based on the domain, then any grid item whose data type equals
                // the domain's type.
                if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName) && childrenByType.PreferAttributesBasedOnDomain != null)
                {
                    Domain domain = childrenByType.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
                    if (domain != null)
                    {
                        IGridAttributeNode gridAttributeNode3 = parent.GridAttributes.FirstOrDefault((IGridAttributeNode att) => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain);
                        selectionSummaryFieldNode.GridFieldName = gridAttributeNode3?.InternalName;
                        if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
                        {
                            IGridVariableNode gridVariableNode3 = parent.GridVariables.FirstOrDefault((IGridVariableNode varNode) => varNode.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Domain && varNode.BasedOn.ObjKey == childrenByType.PreferAttributesBasedOnDomain.ObjKey);
                            selectionSummaryFieldNode.GridFieldName = gridVariableNode3?.InternalName;
                        }
                        if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
                        {
                            IGridItem gridItem3 = parent.GridItems.FirstOrDefault((IGridItem v) => v.DataType == domain.Type);
                            selectionSummaryFieldNode.GridFieldName = gridItem3?.InternalName;
                        }
                    }
                }
                // The child is added even when no grid field was found, in which case
                // GridFieldName stays null or empty.
                AddNewChild(selectionSummaryFieldNode);
            }
        }

        /// <summary>
        /// Returns null when the layout's designer root is not a LayoutDefinitionRootNode.
        /// DynamicLayout must be set before calling.
        /// </summary>
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// This node fills the layout's "Remove" slot itself; GetContentNodes lists it alongside
        /// the field children.
        /// </summary>
        public string LayoutSlotName => "Remove";

        /// <summary>
        /// Uses the same SelectedItemsGrid control name as the Grid rendering, so both modes share
        /// one grid control.
        /// </summary>
        public string GetGridControlName()
        {
            BaseGridNode parent = GetParent<BaseGridNode>();
            return parent.GetControlNameFromId("SelectedItemsGrid");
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
            return InternalName + "_UserRegion";
        }

        /// <summary>
        /// For example, a parent named Grid1 and a layout named Card give
        /// "Grid1_SelectionSummary_Card".
        /// </summary>
        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            string internalName = Parent.InternalName;
            return internalName + "_SelectionSummary_" + layoutName;
        }

        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Uses the same filter as the hidden columns in GetGridAbstractWebForm: selected key items
        /// that no field child shows. slotsInWebForm is not consulted.
        /// </summary>
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            return from k in GetParent<BaseGridNode>().GetSelectedKeyItems()
                   where GetChildrenByType<SelectionSummaryFieldNode>().All((SelectionSummaryFieldNode f) => f.GetRelatedGridField() != k)
                   select k.SelectionSummaryVariableName;
        }

        public string GetInvisibleControlsSectionName()
        {
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        /// <summary>
        /// Collects the children that are dynamic layout content with a non-empty slot name, then
        /// appends this node last, so the Remove slot follows the field slots.
        /// </summary>
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            return (from c in Children.Where(delegate (BaseDesignerNode c)
                    {
                        if (c is IDynamicLayoutContentNode dynamicLayoutContentNode)
                        {
                            return !string.IsNullOrEmpty(dynamicLayoutContentNode.LayoutSlotName);
                        }
                        return false;
                    })
                    select c).Append(this).Cast<IDynamicLayoutContentNode>();
        }

        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            BaseGridNode parent = GetParent<BaseGridNode>();
            return parent.GetVariableNameFromId(id);
        }

        /// <summary>
        /// Always returns an empty map, so no method names are renamed when layout code is
        /// generated.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            return dictionary;
        }

        /// <summary>
        /// The column getters expose the per-size column properties to the layout generator.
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
        /// This node supplies no data selector, unique setting or selector parameters; all of them
        /// return null.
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
        /// Finds the layout's "Remove" action. Every XML node matched by its variable XPath gets
        /// its "attribute" value set to "&amp;" plus the parent's SelectedItemRemoveAction
        /// variable, which binds the layout's remove control to the grid's action column.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionNode layoutDefinitionActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == "Remove");
            if (layoutDefinitionActionNode != null)
            {
                XmlNodeList xmlNodeList = xml.SelectNodes(layoutDefinitionActionNode.VariableXpathSearchExpression);
                foreach (XmlNode item in xmlNodeList)
                {
                    item.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Transformation of the HTML form is not supported for this node and always throws.
            throw new NotSupportedException();
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            // When the layout has a "Remove" action, its "&"-prefixed Action variable is mapped to
            // the parent's remove action variable. Dictionary.Add throws if that key is already in
            // the map.
            DynamicLayoutActionNode dynamicLayoutActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault((DynamicLayoutActionNode a) => a.InternalName == "Remove");
            if (dynamicLayoutActionNode != null)
            {
                variableNameMap.Add("&" + dynamicLayoutActionNode.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }

        /// <summary>
        /// Offers a single command, which opens the layout.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandOpenLayout();
        }

        /// <summary>
        /// In DynamicLayout mode, emits SetEmpty for the empty variable of each field child that is
        /// not tied to a grid field. It then appends the layout's Load event source, mapped for
        /// this node and wrapped in start and end comment lines naming the layout. Grid mode emits
        /// nothing.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                foreach (SelectionSummaryFieldNode current in from f in GetChildrenByType<SelectionSummaryFieldNode>()
                                                              where !f.IsRelatedToGridField()
                                                              select f)
                {
                    sb.AppendLine("&" + current.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
                }
                LayoutDefinitionUIElementsNode uIElementsNode = GetUIElementsNode();
                LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)uIElementsNode.FormDesignerPart.RootElement;
                string text = (string)(uIElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinitionRootNode.GetStandardEventNameSourceFromId("Load"), this);
                // Whitespace-only mapped source counts as empty, so no marker lines are written
                // for it.
                if (string.IsNullOrEmpty(text.Trim()))
                {
                    return;
                }
                sb.AppendLine();
                sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName((Jalnora.Architecture.Common.Objects.KBModel)FormDesignerPart.Model)));
                sb.AppendLine(text);
                sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName((Jalnora.Architecture.Common.Objects.KBModel)FormDesignerPart.Model)));
            }
        }

        /// <summary>
        /// A fixed help topic id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21512;
        }
    }
}
