/*
 * Models a grid's selection-summary element in the web panel designer, which shows the user's
 * selected rows in one of two ways. In Grid mode it generates its own simple grid, with a
 * remove-action column plus columns taken from its SelectionSummaryFieldNode children. In
 * DynamicLayout mode it delegates to a referenced web panel whose designer root is a layout
 * definition, and it fills that layout's variable slots with field children chosen from the parent
 * grid. GridSummaryRender drives which properties are visible, which form generator runs, and
 * whether load code and a delete-action variable are produced. Property values live in the base
 * node's property bag. Defaults come either from the designer settings or from the layout's grid
 * XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Properties;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SelectionSummary", false,
       "LanviRa.Resources.Icons, SelectionSummary",
       typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender")]
    public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands
    {
        /// <summary>
        /// The icon follows the render mode: DynamicLayout shows the "SelectionSummary" image, and
        /// every other value, Grid included, falls back to "Columns".
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (GridSummaryRender)
                {
                    case GridSummaryRender_Enum.DynamicLayout:
                        return "SelectionSummary";
                    default:
                        return "Columns";
                }

            }
        }

        /// <summary>
        /// GetAbstractWebForm, IsVisibleProperty, RequiresDeleteActionVariable, UpdateLayoutContent
        /// and AppendSelectionSummaryGridLoadCode all branch on this value.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Its default comes from the designer settings' NoItemsSelectedCaption through
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown only when the parent grid's responsive layout object supports an "all" tab or
        /// textblock, as checked in IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string AllItemsCaption
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown only when the parent grid's layout object supports a "selected" tab or textblock.
        /// Its default is the designer settings' SelectedItemsCaption.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string SelectedItemsCaption
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Visible only in Grid mode, and it defaults to the "Image_Action" class. Its ToString
        /// text becomes the class of the remove-action variable in GetGridAbstractWebForm.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("Grid")]
        public ClassType RemoveItemActionClass
        {
            get { return GetPropertyValue<ClassType>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// References a web panel whose FormDesignerPart root is cast to LayoutDefinitionRootNode
        /// by every DynamicLayout path. Its WebFormPart XML also supplies the column defaults.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Required)]
        [Category("DynamicLayout")]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>(); }
            set
            {
                SetPropertyValue(value);
                // Every assignment, even of the same reference, also writes -1 here, which
                // discards any version number recorded for the previous layout.
                SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), -1);
            }
        }

        /// <summary>
        /// IsVisibleProperty always hides this property, so it is only changed by code.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("DynamicLayout")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// The four column counts are visible only in DynamicLayout mode. Their defaults are read
        /// by GetColumnsForScreenSize from the layout's grid custom properties, and fall back to 1.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [Category("DynamicLayout")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [Category("DynamicLayout")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [Category("DynamicLayout")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [Category("DynamicLayout")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>(); }
            set { SetPropertyValue(value); }
        }

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Any property not listed is visible. The two caption cases need a BaseGridNode ancestor
        /// with a responsive layout object, and they query LayoutObjectCache on every call.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            const string kColumnsExtraSmall = "ColumnsExtraSmall";
            const string kColumnsSmall = "ColumnsSmall";
            const string kColumnsMedium = "ColumnsMedium";
            const string kColumnsLarge = "ColumnsLarge";

            switch (propertyName)
            {
                case "RemoveItemActionClass":
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;
                case kColumnsExtraSmall:
                case kColumnsSmall:
                case kColumnsMedium:
                case kColumnsLarge:
                case "DynamicLayout":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
                case "AllItemsCaption":
                    // The cache result is cast to LayoutObject, so the cached entry for that key
                    // must be of that type.
                    LayoutObject lo = (LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    return lo.SupportsSelectionSummaryAllTab || lo.SupportsSelectionSummaryAllTextblock;
                case "SelectedItemsCaption":
                    lo = (LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    return lo.SupportsSelectionSummarySelectedTab || lo.SupportsSelectionSummarySelectedTextblock;
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
                default:
                    return true;
            }
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Supplies defaults for eight properties and returns true for each; for any other name it
        /// sets value to null and returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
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

                case "RemoveItemActionClass":
                    // The class is built against the designer part's model, so it resolves within
                    // the same knowledge base.
                    value = new ClassType(FormDesignerPart.Model, "Image_Action");
                    return true;

                case "SelectedItemsCaption":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
                    return true;

                case "NoItemsSelectedCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
                    return true;

                case "AllItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
                    return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Parses the referenced web panel's form XML, takes the first grid element and reads its
        /// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, which holds a nested XML document. It then
        /// returns the Value of the Property whose Name equals propName. For example, a Property
        /// with Name multi_columns_md and Value 3 makes ColumnsMedium default to 3. Having no
        /// layout, no grid, no such attribute or no matching name yields 1.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                string layoutPart = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<Genexus.Common.Parts.WebFormPart>().EditableContent;
                XmlAttribute customPropertiesAttr;
                XmlDocument doc = new XmlDocument();
                // LoadXml throws XmlException when the form content is not well-formed XML.
                doc.LoadXml(layoutPart);
                // SelectSingleNode returns null when the form has no grid element, and the
                // attribute is then treated as absent.
                customPropertiesAttr = doc.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

                if (customPropertiesAttr != null)
                {
                    string customPropertiesXML = customPropertiesAttr.Value;
                    XmlDocument customPropertiesDoc = new XmlDocument();
                    // The attribute value is itself XML, so it is parsed into a second document
                    // before the property search.
                    customPropertiesDoc.LoadXml(customPropertiesXML);
                    XmlNode propNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");

                    if (propNode != null)
                    {
                        // Moves from the matched Name element to its parent Property and reads the
                        // sibling Value. int.Parse throws FormatException if that text is not an
                        // integer.
                        return int.Parse(propNode.ParentNode.SelectSingleNode("./Value").InnerText);
                    }
                }
            }
            return 1;
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Reads the render mode once and dispatches on it. A value that is neither Grid nor
        /// DynamicLayout yields null instead of form text.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            GridSummaryRender_Enum gridSummaryRender = GridSummaryRender;
            switch (gridSummaryRender)
            {
                case GridSummaryRender_Enum.Grid:
                    return GetGridAbstractWebForm(webFormPart);
                case GridSummaryRender_Enum.DynamicLayout:
                    return GetDynamicLayoutAbstractWebForm(webFormPart);
                default:
                    return null;
            }
        }

        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            // Loads the layout web panel and treats its designer root as the layout definition
            // that generates the grid markup. This node is passed as the content provider for
            // slots and names.
            LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
            // The map this class returns is always empty, so the layout's method names pass
            // through unchanged.
            Dictionary<string, string> methodMap = GetMethodNameTransformationMap(layout);
            return layout.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodMap);
        }

        /// <summary>
        /// Builds the markup in a fixed order: grid start, the remove-action variable, one column
        /// per field child, hidden key columns, then grid end. The grid control is named from the
        /// parent's "SelectedItemsGrid" id, the same name GetGridControlName returns.
        /// </summary>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            BaseGridNode grid = GetParent<BaseGridNode>();

            StringBuilder sb = new StringBuilder();
            // A GridNode parent lends its own theme; any other BaseGridNode kind uses the fixed
            // "Grid_WorkWith" theme.
            string theme = grid is GridNode ? grid.Theme.ToString() : "Grid_WorkWith";
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), theme));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

            foreach (SelectionSummaryFieldNode child in GetChildrenByType<SelectionSummaryFieldNode>())
            {
                child.AppendAbstractGridWebForm(sb, webFormPart);
            }

            // A selected key item that no field child points to through GetRelatedGridField is
            // still emitted as a column, but with ColVisible false. This is the same set of items
            // that GetInvisibleVariables reports.
            foreach (IGridItem k in grid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
            {
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                attributes["ColVisible"] = false;
                sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, attributes));
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());
            return sb.ToString();
        }
        #endregion

        #region Auxiliar methods

        /// <summary>
        /// Grid mode always uses the remove variable. DynamicLayout mode needs it only when the
        /// layout defines a "Remove" action, and any other mode returns false.
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            switch (GridSummaryRender)
            {
                case GridSummaryRender_Enum.Grid:
                    return true;

                case GridSummaryRender_Enum.DynamicLayout:
                    return LayoutHasRemoveAction();
            }
            return false;
        }

        private bool LayoutHasRemoveAction()
        {
            if (DynamicLayout != null)
            {
                LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
                // Looks only among action nodes under the layout's UI elements node, matching the
                // internal name "Remove", which is the same name as LayoutSlotName.
                return layout.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
            }
            return false;
        }

        /// <summary>
        /// Runs only in DynamicLayout mode with a layout set. For each layout variable slot not yet
        /// filled by a field child, it creates a SelectionSummaryFieldNode and picks a grid field
        /// from the slot's preferences in a fixed order: primary key, description attribute, image
        /// attribute, then domain. Existing children are kept, and new children are appended even
        /// when no field was found, leaving GridFieldName null.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
            {
                BaseGridNode grid = GetParent<BaseGridNode>();
                LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
                KBModel model = (KBModel)FormDesignerPart.Model;
                foreach (LayoutDefinitionVariableNode child in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
                {
                    // Skips the slot when some existing field child already has a LayoutSlotName
                    // equal to the slot's internal name, which keeps repeated calls from
                    // duplicating children.
                    if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != child.InternalName))
                    {
                        continue;
                    }

                    SelectionSummaryFieldNode summaryField = new SelectionSummaryFieldNode(this, FormDesignerPart);
                    summaryField.LayoutSlotName = child.InternalName;

                    if (child.PreferPrimaryKey)
                    {
                        // Takes the first selected key item of the parent grid. Because the
                        // description branch is an else-if, a slot that prefers the primary key
                        // never tries the description attribute.
                        summaryField.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
                    }
                    else if (child.PreferDescriptionAttribute)
                    {
                        // With a base table, the transaction's description attribute is matched to
                        // a grid attribute by key. Without one, it is matched to a grid variable
                        // based on that attribute.
                        if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && grid.BaseTrn != null)
                        {
                            Attribute trnDA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                            IGridAttributeNode descriptionAttribute = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key);
                            summaryField.GridFieldName = descriptionAttribute != null ? descriptionAttribute.InternalName : null;
                        }
                        else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
                        {
                            Attribute trnDA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                            IGridVariableNode descriptionAttributeGridVariable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDA.Key);
                            summaryField.GridFieldName = descriptionAttributeGridVariable != null ? descriptionAttributeGridVariable.InternalName : null;
                        }

                        if (string.IsNullOrEmpty(summaryField.GridFieldName))
                        {
                            // As a fallback, the first grid item whose DataType is one of the
                            // three listed codes is used.
                            IGridItem textItem = grid.GridItems.FirstOrDefault(a => a.DataType == (eDBType)5 || a.DataType == (eDBType)13 || a.DataType == (eDBType)8);
                            summaryField.GridFieldName = textItem != null ? textItem.InternalName : null;
                        }
                    }

                    // The image preference is tried only while no field has been chosen, so it
                    // also catches slots where the earlier preferences found nothing.
                    if (string.IsNullOrEmpty(summaryField.GridFieldName) && child.PreferImageAttribute)
                    {
                        if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && grid.BaseTrn != null)
                        {
                            Attribute trnIA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                            // A transaction without an image attribute skips the key match and
                            // goes straight to the data-type fallback.
                            if (trnIA != null)
                            {
                                IGridAttributeNode imageAttribute = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key);
                                summaryField.GridFieldName = imageAttribute != null ? imageAttribute.InternalName : null;
                            }
                        }
                        else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
                        {
                            Attribute trnIA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                            if (trnIA != null)
                            {
                                IGridVariableNode imageAttributeGridVariable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnIA.Key);
                                summaryField.GridFieldName = imageAttributeGridVariable != null ? imageAttributeGridVariable.InternalName : null;
                            }
                        }

                        if (string.IsNullOrEmpty(summaryField.GridFieldName))
                        {
                            // As a fallback, the first grid item whose DataType equals code 7 is
                            // used.
                            IGridItem imageItem = grid.GridItems.FirstOrDefault(a => a.DataType == (eDBType)7);
                            summaryField.GridFieldName = imageItem != null ? imageItem.InternalName : null;
                        }
                    }

                    // Domain matching tries three steps in order: a grid attribute whose domain is
                    // this domain, then a grid variable based on the domain's key, then any grid
                    // item sharing the domain's base type.
                    if (string.IsNullOrEmpty(summaryField.GridFieldName) && child.PreferAttributesBasedOnDomain != null)
                    {
                        Domain gridControlDomain = child.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
                        if (gridControlDomain != null)
                        {
                            IGridAttributeNode domainAttribute = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == gridControlDomain);
                            summaryField.GridFieldName = domainAttribute != null ? domainAttribute.InternalName : null;

                            if (string.IsNullOrEmpty(summaryField.GridFieldName))
                            {
                                IGridVariableNode domainVariable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == child.PreferAttributesBasedOnDomain.ObjKey);
                                summaryField.GridFieldName = domainVariable != null ? domainVariable.InternalName : null;
                            }

                            if (string.IsNullOrEmpty(summaryField.GridFieldName))
                            {
                                IGridItem domainTypeItem = grid.GridItems.FirstOrDefault(v => v.DataType == gridControlDomain.Type);
                                summaryField.GridFieldName = domainTypeItem != null ? domainTypeItem.InternalName : null;
                            }
                        }
                    }

                    AddNewChild(summaryField);
                }
            }
        }

        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            // Returns null when the layout's designer root is not a LayoutDefinitionRootNode.
            // DynamicLayout must already be non-null, because GetKBObject is called on it
            // directly.
            return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// The fixed slot name "Remove" matches the action name looked up in LayoutHasRemoveAction,
        /// ApplyTransformation and AddControlsToTransformationMap.
        /// </summary>
        public string LayoutSlotName { get { return "Remove"; } }

        public string GetGridControlName()
        {
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
        }

        /// <summary>
        /// Together with the three members below, this gives fixed answers to the layout generator:
        /// no multirow selection variable, a grid is implemented, no row selection and no actions.
        /// </summary>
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
        /// For a parent named Grid1 and the layout name Card, this returns
        /// "Grid1_SelectionSummary_Card".
        /// </summary>
        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            return Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        public IEnumerable<string> GetInvisibleAttributes()
        {
            return Enumerable.Empty<string>();
        }

        public IEnumerable<string> GetInvisibleVariables()
        {
            // These are the selected key items with no matching field child, the same set emitted
            // as hidden columns in GetGridAbstractWebForm.
            return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(k => k.SelectionSummaryVariableName);
        }

        public string GetInvisibleControlsSectionName()
        {
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            // Lists the children that implement IDynamicLayoutContentNode and have a non-empty
            // slot name, followed by this node itself as the last entry.
            return this.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
        }

        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            return GetParent<BaseGridNode>().GetVariableNameFromId(id);
        }

        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            // A new empty map is returned on every call, so no method renaming applies to this
            // node.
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
        /// Finds the layout's "Remove" action and, for every XML node its XPath expression matches,
        /// rewrites the "attribute" value to "&amp;" plus the parent grid's
        /// SelectedItemRemoveAction variable name. If no such action exists, the XML is left
        /// untouched.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionNode actionRemove = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");

            if (actionRemove != null)
            {
                foreach (XmlNode node in xml.SelectNodes(actionRemove.VariableXpathSearchExpression))
                {
                    node.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Always throws: this node offers no HTML-form transformation.
            throw new NotSupportedException();
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            DynamicLayoutActionNode removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
            if (removeAction != null)
            {
                // Maps the layout action's "Action" variable to the grid's remove-action variable,
                // both with the "&" prefix. Dictionary.Add throws ArgumentException when that key
                // is already in the map.
                variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }
        #endregion

        #region IGetCommands Members

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // This node offers exactly one command, which opens the layout.
            yield return new CommandOpenLayout();
        }

        #endregion

        /// <summary>
        /// Writes nothing unless the mode is DynamicLayout. In that mode it first writes a SetEmpty
        /// line for each field child not tied to a grid field, then appends the layout's Load event
        /// source. That source is mapped against this node and wrapped in start and end marker
        /// lines naming the layout.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                // Initialize all controls
                foreach (SelectionSummaryFieldNode node in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
                {
                    sb.AppendLine("&" + node.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
                }

                LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
                // The Load source is taken from the UI elements node's own designer root, while
                // the UI elements node's parent layout root performs the name mapping.
                LayoutDefinitionRootNode loadCode = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
                string loadCodeText = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(loadCode.GetStandardEventNameSourceFromId("Load"), this);

                // Source that is only whitespace is skipped, so no empty marker block is written.
                if (!string.IsNullOrEmpty(loadCodeText.Trim()))
                {
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(loadCodeText);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
                }
            }
        }

        #region IHelpDocumentable members

        public override int GetHelpPageId()
        {
            // A fixed help page identifier for this node type.
            return 21512;
        }

        #endregion
    }
}
