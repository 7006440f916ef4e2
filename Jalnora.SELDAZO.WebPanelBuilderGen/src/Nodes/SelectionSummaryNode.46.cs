/*
 * Models a selection summary that sits under a grid node in the web panel designer and shows the
 * rows the user has selected. It renders in one of two ways, chosen by GridSummaryRender: as a
 * simple grid built here, or through another web panel whose designer root acts as a dynamic
 * layout. All property values live in the node's property bag through GetPropertyValue and
 * SetPropertyValue; IsVisibleProperty and GetDefaultValue decide which ones are shown and what
 * they default to. In dynamic-layout mode, UpdateLayoutContent creates a SelectionSummaryFieldNode
 * child for each layout variable slot and picks a matching grid field for it. The transformation
 * hooks then point the layout's "Remove" action at the parent grid's SelectedItemRemoveAction
 * variable, and AppendSelectionSummaryGridLoadCode emits the layout's Load code.
 */
using System;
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
using LanviRa.Resources;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
    public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
    {
        public override string ImageName
        {
            get
            {
                // DynamicLayout uses the "SelectionSummary" icon; Grid and any other render value
                // fall back to "Columns".
                return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout ? "SelectionSummary" : "Columns";
            }
        }

        /// <summary>
        /// Returns false for every child, so field nodes cannot be deleted one by one;
        /// UpdateLayoutContent is what creates them.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return false;
        }

        /// <summary>
        /// Picks the rendering path in GetAbstractWebForm and drives the visibility of
        /// RemoveItemActionClass, DynamicLayout and the four Columns properties in
        /// IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get => GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender");
            set => SetPropertyValue("GridSummaryRender", value);
        }

        /// <summary>
        /// With no stored value, this caption and the two below come from WebPanelDesignerSettings
        /// through GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            get => GetPropertyValue<string>("NoItemsSelectedCaption");
            set => SetPropertyValue("NoItemsSelectedCaption", value);
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string AllItemsCaption
        {
            get => GetPropertyValue<string>("AllItemsCaption");
            set => SetPropertyValue("AllItemsCaption", value);
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string SelectedItemsCaption
        {
            get => GetPropertyValue<string>("SelectedItemsCaption");
            set => SetPropertyValue("SelectedItemsCaption", value);
        }

        /// <summary>
        /// Shown only in Grid mode and defaults to the "Image_Action" class. GetGridAbstractWebForm
        /// uses it as the class of the remove-action column.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType RemoveItemActionClass
        {
            get => GetPropertyValue<ClassType>("RemoveItemActionClass");
            set => SetPropertyValue("RemoveItemActionClass", value);
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.WeakExternal)]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public KBObjectReference DynamicLayout
        {
            get => GetPropertyValue<KBObjectReference>("DynamicLayout");
            // Every assignment also resets LastDynamicLayoutStructureVersionNumber to -1,
            // including an assignment of the same reference.
            set
            {
                SetPropertyValue("DynamicLayout", value);
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        /// <summary>
        /// IsVisibleProperty returns false for this name in every case, so it never shows in the
        /// property grid. Only the DynamicLayout setter and direct sets change it.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get => GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber");
            set => SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value);
        }

        /// <summary>
        /// When not set, this column count and the three after it are read from the referenced
        /// layout by GetColumnsForScreenSize; with no layout the default is 1.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public int ColumnsExtraSmall
        {
            get => GetPropertyValue<int>("ColumnsExtraSmall");
            set => SetPropertyValue("ColumnsExtraSmall", value);
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public int ColumnsSmall
        {
            get => GetPropertyValue<int>("ColumnsSmall");
            set => SetPropertyValue("ColumnsSmall", value);
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public int ColumnsMedium
        {
            get => GetPropertyValue<int>("ColumnsMedium");
            set => SetPropertyValue("ColumnsMedium", value);
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public int ColumnsLarge
        {
            get => GetPropertyValue<int>("ColumnsLarge");
            set => SetPropertyValue("ColumnsLarge", value);
        }

        /// <summary>
        /// Names not handled by the switch are visible. The two caption cases need a BaseGridNode
        /// ancestor with a responsive layout object, because they look it up in LayoutObjectCache
        /// by that object's entity key.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "RemoveItemActionClass":
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;

                case "AllItemsCaption":
                    {
                        LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(((BaseGridNode)GetParent<BaseGridNode>()).ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        // The "all items" caption matters only when the layout object offers an
                        // "all" tab or textblock.
                        return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
                    }

                case "SelectedItemsCaption":
                    {
                        LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(((BaseGridNode)GetParent<BaseGridNode>()).ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        // Likewise, the selected caption is shown only when the layout object has
                        // a "selected" tab or textblock.
                        return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
                    }

                case "DynamicLayout":
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;

                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Supplies defaults for exactly eight properties and returns true for them. Any other name
        /// gets null and false, so the caller keeps its own default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "RemoveItemActionClass":
                    value = new ClassType(FormDesignerPart.Model, "Image_Action");
                    return true;
                case "NoItemsSelectedCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
                    return true;
                case "AllItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
                    return true;
                case "SelectedItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
                    return true;
                case "ColumnsExtraSmall":
                    // Each screen size maps to a custom property name in the layout's grid. For
                    // example, ColumnsExtraSmall reads "multi_columns_xs".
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
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Loads the layout web panel's WebFormPart XML, finds the first grid element and reads its
        /// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute. That attribute is itself an XML document.
        /// The method finds the Property whose Name text equals propName and parses the sibling
        /// Value. For example, a Property with Name multi_columns_md and Value 3 makes
        /// ColumnsMedium default to 3. With no layout, no attribute or no matching property, the
        /// result is 1.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                XmlDocument doc = new XmlDocument();
                string content = ((WebFormPart)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>()).EditableContent;
                doc.LoadXml(content);
                XmlAttribute propalXmlCustomPropertiesXmAttribute = doc.SelectSingleNode(@"//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (propalXmlCustomPropertiesXmAttribute != null)
                {
                    string propalXmlCustomPropertiesXml = propalXmlCustomPropertiesXmAttribute.Value;
                    XmlDocument propalXmlCustomPropertiesDoc = new XmlDocument();
                    propalXmlCustomPropertiesDoc.LoadXml(propalXmlCustomPropertiesXml);
                    XmlNode propertyDefinitionNode = propalXmlCustomPropertiesDoc.SelectSingleNode(@"//Property/Name[text()='" + propName + @"']");
                    if (propertyDefinitionNode != null)
                    {
                        // int.Parse expects the Value text to be a plain integer.
                        return int.Parse(propertyDefinitionNode.ParentNode.SelectSingleNode(@"./Value").InnerText);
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
        /// Casts the referenced web panel's designer root to LayoutDefinitionRootNode and lets it
        /// generate the grid form, with this node as the content provider for its slots. The
        /// transformation map passed in is empty.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            // Assumes DynamicLayout is set and refers to a WebPanel whose designer root is a
            // layout definition.
            LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
            Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutRoot);
            return layoutRoot.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
        }

        /// <summary>
        /// Builds the form in a fixed order: begin grid, remove-action column, one column per field
        /// node, hidden key columns, end grid. The grid's control name comes from the parent grid's
        /// "SelectedItemsGrid" id.
        /// </summary>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            StringBuilder builder = new StringBuilder();

            // A GridNode parent supplies its own theme as the begin method; any other BaseGridNode
            // kind uses "Grid_WorkWith".
            string beginSimpleGridMethod = grid is GridNode ? grid.Theme.ToString() : "Grid_WorkWith";
            builder.Append(WebLayoutHelper.BeginSimpleGrid((string)grid.GetControlNameFromId("SelectedItemsGrid"), beginSimpleGridMethod));

            builder.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

            foreach (SelectionSummaryFieldNode node in GetChildrenByType<SelectionSummaryFieldNode>())
            {
                node.AppendAbstractGridWebForm(builder, webFormPart);
            }

            // Keeps the selected key items that no field node already shows. For example, with
            // keys A and B and one field node tied to A, only B is emitted below, with ColVisible
            // set to false. GetInvisibleVariables applies the same filter.
            var items = from k in grid.GetSelectedKeyItems()
                        where GetChildrenByType<SelectionSummaryFieldNode>().All(f =>
                        f.GetRelatedGridField() != k)
                        select k;

            foreach (IGridItem k in items)
            {
                Dictionary<string, object> identifiers = new Dictionary<string, object>();

                identifiers["ColVisible"] = false;

                builder.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, identifiers));
            }

            builder.Append(WebLayoutHelper.EndSimpleGrid());
            return builder.ToString();
        }

        /// <summary>
        /// Grid mode always adds the remove variable in GetGridAbstractWebForm. Dynamic-layout mode
        /// needs it only when the layout defines a "Remove" action.
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
        }

        /// <summary>
        /// Returns false when no layout is referenced. Otherwise it checks the layout's UI elements
        /// for an action whose internal name is exactly "Remove".
        /// </summary>
        private bool LayoutHasRemoveAction()
        {
            if (DynamicLayout != null)
            {
                LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
                LayoutDefinitionUIElementsNode uiElementsNode = layoutRoot.GetChildByType<LayoutDefinitionUIElementsNode>();
                return uiElementsNode.GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
            }
            return false;
        }

        internal void UpdateLayoutContent()
        {
            // We don't manage the content if they are in a grid

            if (DynamicLayout != null && GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                // Supplies the key, attribute and variable lists that the slot-matching rules
                // below choose from.
                BaseGridNode parentGrid = GetParent<BaseGridNode>();

                LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
                KBModel model = FormDesignerPart.Model;
                // Each layout variable becomes a slot. A field node is created only for slots no
                // existing child already claims, so repeated calls add only the missing slots and
                // never duplicate one.
                foreach (LayoutDefinitionVariableNode variableDefinition in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
                {
                    if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != variableDefinition.InternalName))
                    {
                        continue;
                    }

                    // Preferences are tried in order: primary key, description attribute, image
                    // attribute, then domain. Each later rule runs only if GridFieldName is still
                    // empty.
                    SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(this, FormDesignerPart);
                    selectionSummaryFieldNode.LayoutSlotName = variableDefinition.InternalName;

                    if (variableDefinition.PreferPrimaryKey)
                    {
                        // First() requires the parent grid to have at least one selected key item.
                        selectionSummaryFieldNode.GridFieldName = parentGrid.GetSelectedKeyItems().First().InternalName;
                    }
                    else if (variableDefinition.PreferDescriptionAttribute)
                    {
                        // For a base-table grid, this looks for the grid attribute that is the
                        // base transaction's description attribute. For an SDT grid, it looks for
                        // a grid variable based on that attribute. Either lookup may leave
                        // GridFieldName null.
                        if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (parentGrid.BaseTrn != null)
                            {
                                var transaction = parentGrid.BaseTrn.GetKBObject(model) as Transaction;
                                Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)((TransactionLevel)transaction.Structure.Root).DescriptionAttribute;
                                IGridAttributeNode attributeNode = parentGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key);
                                selectionSummaryFieldNode.GridFieldName = attributeNode?.InternalName;
                            }
                        }
                        else if (parentGrid.GridType == BaseGridNode.GridType_Enum.SDT)
                        {
                            if (parentGrid.BaseTrn != null)
                            {
                                var transaction = parentGrid.BaseTrn.GetKBObject(model) as Transaction;
                                Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)((TransactionLevel)transaction.Structure.Root).DescriptionAttribute;
                                IGridVariableNode variableNode = parentGrid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == BasedOnType.Attribute && var.BasedOn.ObjKey == descriptionAttribute.Key);
                                selectionSummaryFieldNode.GridFieldName = variableNode?.InternalName;
                            }
                        }

                        if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
                        {
                            // Fallback: the first grid item of a character type (CHARACTER,
                            // VARCHAR or LONGVARCHAR). For example, if the description attribute
                            // is not in the grid but a VARCHAR column is, that column is chosen.
                            selectionSummaryFieldNode.GridFieldName = parentGrid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR)?.InternalName;
                        }
                    }

                    // The image rule follows the same pattern but first checks that the
                    // transaction actually has an image attribute.
                    if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName) && variableDefinition.PreferImageAttribute)
                    {
                        if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (parentGrid.BaseTrn != null)
                            {
                                var transaction = parentGrid.BaseTrn.GetKBObject(model) as Transaction;
                                Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)((TransactionLevel)transaction.Structure.Root).ImageAttribute;
                                if (imageAttribute != null)
                                {
                                    IGridAttributeNode attributeNode = parentGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key);
                                    selectionSummaryFieldNode.GridFieldName = attributeNode?.InternalName;
                                }
                            }
                        }
                        else if (parentGrid.GridType == BaseGridNode.GridType_Enum.SDT)
                        {
                            if (parentGrid.BaseTrn != null)
                            {
                                var transaction = parentGrid.BaseTrn.GetKBObject(model) as Transaction;
                                Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)((TransactionLevel)transaction.Structure.Root).ImageAttribute;
                                if (imageAttribute != null)
                                {
                                    IGridVariableNode variableNode = parentGrid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == BasedOnType.Attribute && var.BasedOn.ObjKey == imageAttribute.Key);
                                    selectionSummaryFieldNode.GridFieldName = variableNode?.InternalName;
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
                        {
                            // Image fallback: the first BITMAP grid item.
                            selectionSummaryFieldNode.GridFieldName = parentGrid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP)?.InternalName;
                        }
                    }

                    // The domain rule tries three lookups in turn: an attribute whose domain is
                    // the preferred domain, then a variable based on that domain, then any grid
                    // item whose data type equals the domain's type.
                    if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName) && variableDefinition.PreferAttributesBasedOnDomain != null)
                    {
                        Jalnora.Genexus.Common.Objects.Domain domain = variableDefinition.PreferAttributesBasedOnDomain.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Domain;
                        if (domain != null)
                        {
                            selectionSummaryFieldNode.GridFieldName = parentGrid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
                            if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
                            {
                                selectionSummaryFieldNode.GridFieldName = parentGrid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == variableDefinition.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
                            }
                            if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
                            {
                                selectionSummaryFieldNode.GridFieldName = parentGrid.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
                            }
                        }
                    }

                    // The node is added even when no rule matched and GridFieldName stays empty.
                    AddNewChild(selectionSummaryFieldNode);
                }
            }
        }

        /// <summary>
        /// Requires DynamicLayout to be set. Returns null when the layout's designer root is not a
        /// LayoutDefinitionRootNode.
        /// </summary>
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            return ((DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>());
        }

        /// <summary>
        /// Fixed at "Remove", which is the slot name of the layout action this node fills.
        /// GetContentNodes includes this node through it.
        /// </summary>
        public string LayoutSlotName
        {
            get
            {
                return "Remove";
            }
        }

        public string GetGridControlName()
        {
            // Uses the same "SelectedItemsGrid" id as the Grid path, so both renderings share one
            // control name.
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
            return InternalName + "_UserRegion";
        }

        /// <summary>
        /// For example, parent "Grid1" and layout name "Card" give "Grid1_SelectionSummary_Card".
        /// </summary>
        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            return Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        /// <summary>
        /// The attribute list is always empty; hidden values are reported as variables instead.
        /// </summary>
        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Lists the SelectionSummaryVariableName of every selected key item that no field node
        /// shows. The slotsInWebForm argument is not consulted.
        /// </summary>
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(
                k => GetChildrenByType<SelectionSummaryFieldNode>().All(f =>
                    f.GetRelatedGridField() != k
                    )
            ).Select(
                k => k.SelectionSummaryVariableName
                );
        }

        public string GetInvisibleControlsSectionName()
        {
            return (string)this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        /// <summary>
        /// Keeps only children that implement IDynamicLayoutContentNode and have a non-empty slot
        /// name, then appends this node last for the "Remove" slot.
        /// </summary>
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            return Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
        }

        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            return GetParent<BaseGridNode>().GetVariableNameFromId(id);
        }

        /// <summary>
        /// Returns a fresh empty map, so no layout method names are renamed.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            return new Dictionary<string, string>();
        }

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
        /// When the layout defines a "Remove" action, every XML node matched by its search
        /// expression gets its "attribute" set to "&amp;" plus the parent grid's
        /// SelectedItemRemoveAction variable. The matched nodes must carry that attribute.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionNode removeAction = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == "Remove");
            if (removeAction != null)
            {
                foreach (XmlNode outputNode in xml.SelectNodes(removeAction.VariableXpathSearchExpression))
                {
                    outputNode.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Any call throws NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps the layout's "&amp;" action variable to the grid's remove variable. Dictionary.Add
        /// throws ArgumentException if that key is already in variableNameMap.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            DynamicLayoutActionNode removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
            if (removeAction != null)
            {
                variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Yields exactly one command, which opens the layout.
            yield return new CommandOpenLayout();
        }

        /// <summary>
        /// Emits nothing in Grid mode. In dynamic-layout mode it first clears the empty-variable of
        /// each field node not tied to a grid field, for example "&amp;X.SetEmpty()". It then
        /// appends the layout's Load event source, mapped for this node.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
                {
                    sb.AppendLine(((string)"&" + f.GetVariableNameFromId("EmptyVariable")) + ".SetEmpty()");
                }

                LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
                LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
                string standardLoadCode = (string)(uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRoot.GetStandardEventNameSourceFromId("Load"), this);
                // Trim assumes GetMappedSource returned a non-null string. Code that is blank
                // after trimming is skipped together with its start and end marker lines.
                if (!string.IsNullOrEmpty(standardLoadCode.Trim()))
                {
                    sb.AppendLine();
                    // The start and end marker comments carry the layout name so the inherited
                    // block can be found in the generated code.
                    sb.AppendLine((string)string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(standardLoadCode);
                    sb.AppendLine((string)string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
                }
            }
        }

        public override int GetHelpPageId()
        {
            return 21512;
        }
    }
}
