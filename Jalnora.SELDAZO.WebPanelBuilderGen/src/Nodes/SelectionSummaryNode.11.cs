/*
 * Defines a designer node that lists the rows selected in its parent grid, drawn either as a plain
 * grid or through a web panel layout that the node references. GridSummaryRender picks the mode,
 * and that choice decides which properties are shown, which abstract web form is produced and
 * whether a remove-action variable is needed. In grid mode the node writes a simple grid with a
 * remove-action column, one column per child summary field and hidden columns for selected keys
 * that no field covers. In layout mode it reads the referenced layout's definition to get column
 * defaults, create summary fields for unfilled slots, point the layout's Remove action at the
 * grid's remove-action variable and bring in the layout's Load code. Caption defaults come from
 * the web panel designer settings.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Source = Artech.Genexus.Common.Objects;
using Helper = Artech.Genexus.Common.Helpers;
using BasedOnType = Jalnora.SELDAZO.Common.Types.BasedOnType;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
    public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
    {
        /// <summary>
        /// Returns a fixed paging mode; no property of this node changes it.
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
        /// Picks the designer icon from the render mode: DynamicLayout shows "SelectionSummary",
        /// while Grid and any unlisted enum value fall back to "Columns".
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (GridSummaryRender)
                {
                    case GridSummaryRender_Enum.Grid:
                        return "Columns";
                    case GridSummaryRender_Enum.DynamicLayout:
                        return "SelectionSummary";
                    default:
                        return "Columns";
                }
            }
        }

        /// <summary>
        /// Returns false for every child, so this check never lets a child summary field be deleted
        /// from the node.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return false;
        }

        /// <summary>
        /// Render mode switch; IsVisibleProperty, GetAbstractWebForm, RequiresDeleteActionVariable,
        /// UpdateLayoutContent and AppendSelectionSummaryGridLoadCode all branch on this value.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
            set { SetPropertyValue("GridSummaryRender", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
            set { SetPropertyValue("NoItemsSelectedCaption", value); }
        }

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
        /// CSS class of the remove-action column, used only in grid mode; its default is built in
        /// GetDefaultValue.
        /// </summary>
        [Category("Grid")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ClassType RemoveItemActionClass
        {
            get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
            set { SetPropertyValue("RemoveItemActionClass", value); }
        }

        /// <summary>
        /// Web panel whose layout definition renders the summary in DynamicLayout mode; null means
        /// no layout is chosen, and the layout-mode methods then return null, 1 or nothing.
        /// </summary>
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Source.WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.References)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set 
            {
                SetPropertyValue("DynamicLayout", value);
                // Setting a new layout also resets the stored structure version to -1, so a number
                // recorded against the previous layout does not stay attached to the new one.
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        /// <summary>
        /// Always hidden: IsVisibleProperty returns false for it, so it is kept on the node without
        /// being edited by the user.
        /// </summary>
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

        /// <summary>
        /// Column count per screen size for layout mode; its default is read from the layout's grid
        /// properties by GetColumnsForScreenSize, so choosing a different layout can change the
        /// default.
        /// </summary>
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [NodePropertyDefinition]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [NodePropertyDefinition]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [NodePropertyDefinition]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [NodePropertyDefinition]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Decides per property name whether the property grid shows it; any name not listed, such
        /// as NoItemsSelectedCaption or GridSummaryRender, stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "RemoveItemActionClass":
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;

                // Caption visibility depends on the parent grid's responsive layout object: the
                // caption is shown only if that layout supports a selected-items tab or textblock.
                // This needs a BaseGridNode ancestor with a responsive layout object.
                case "SelectedItemsCaption":
                    {
                        LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
                    }

                case "AllItemsCaption":
                    {
                        LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
                    }

                case "LastDynamicLayoutStructureVersionNumber":
                    return false;

                // The layout reference and the four column counts matter only when the summary is
                // rendered through a layout, so they are hidden in grid mode.
                case "DynamicLayout":
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
            }

            return true;
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Supplies defaults for the listed properties and returns true; for any other name it sets
        /// value to null and returns false, so the caller keeps its own default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // The default remove-action class is built against the current model, so each call
                // creates a new ClassType.
                case "RemoveItemActionClass":
                    value = new ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
                    return true;

                case "SelectedItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
                    return true;

                case "AllItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
                    return true;

                case "NoItemsSelectedCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
                    return true;

                // Each column default reads a different custom property from the layout's grid;
                // see GetColumnsForScreenSize for the lookup and the fallback of 1.
                case "ColumnsLarge":
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    return true;

                case "ColumnsMedium":
                    value = GetColumnsForScreenSize("multi_columns_md");
                    return true;

                case "ColumnsSmall":
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    return true;

                case "ColumnsExtraSmall":
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Reads a column count from the referenced layout: it loads the web panel's form XML,
        /// takes the PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute of the first grid element, parses
        /// that value as another XML document and finds the Property whose Name equals propName.
        /// For example, a Property with Name multi_columns_md and Value 3 makes ColumnsMedium
        /// default to 3. With no layout, no such attribute or no matching Name, the result is 1.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                var layoutContent = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<Source.Parts.WebFormPart>().EditableContent;
                var layoutDoc = new XmlDocument();
                layoutDoc.LoadXml(layoutContent);
                var propertiesNode = layoutDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

                if (propertiesNode != null)
                {
                    // The attribute value is itself an XML document, so it is parsed a second time
                    // instead of being read as text.
                    string strProps = (string)propertiesNode.Value;
                    var propsDoc = new XmlDocument();
                    propsDoc.LoadXml(strProps);

                    var propNode = propsDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
                    if (propNode != null)
                    {
                        // The sibling Value element's text must be an integer; int.Parse throws a
                        // FormatException otherwise.
                        return int.Parse(propNode.ParentNode.SelectSingleNode("./Value").InnerText);
                    }
                }
            }

            return 1;
        }

        #endregion

        #region IAbstractFormGenerator Members

        /// <summary>
        /// Dispatches on the render mode; any other enum value yields null, meaning no web form is
        /// produced.
        /// </summary>
        public string GetAbstractWebForm(Source.Parts.WebFormPart webFormPart)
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
        /// Opens the referenced web panel's designer part, casts its root to a layout definition
        /// and lets that layout render the grid, passing this node as the content provider so slot
        /// names, controls and column counts come from here and from the child fields. Returns null
        /// when no layout is chosen.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            if (DynamicLayout == null)
                return null;
            LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((Source.WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
            // The map from GetMethodNameTransformationMap is always empty here, so the layout's
            // method names are passed on unchanged.
            Dictionary<string, string> transformationMap = GetMethodNameTransformationMap(layoutRoot);
            return layoutRoot.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, transformationMap);
        }

        /// <summary>
        /// Builds the grid-mode form in a fixed order: the grid opening, the remove-action variable
        /// column, one column per child summary field, hidden columns for uncovered keys, then the
        /// closing. Control and variable names are derived from the parent grid's IDs, so several
        /// summaries in one web panel stay distinct.
        /// </summary>
        private string GetGridAbstractWebForm(Source.Parts.WebFormPart webFormPart)
        {
            BaseGridNode parentGrid = GetParent<BaseGridNode>();
            StringBuilder sb = new StringBuilder();
            // A GridNode parent lends its own theme; any other BaseGridNode parent gets
            // "Grid_WorkWith".
            string theme = parentGrid is GridNode ? parentGrid.Theme.ToString() : "Grid_WorkWith";
            sb.Append(WebLayoutHelper.BeginSimpleGrid(parentGrid.GetControlNameFromId("SelectedItemsGrid"), theme));
            sb.Append(WebLayoutHelper.SimpleGridVariable(parentGrid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

            foreach (var childSummaryField in GetChildrenByType<SelectionSummaryFieldNode>())
                childSummaryField.AppendAbstractGridWebForm(sb, webFormPart);

            // Selected key items that no child field maps to are still added, but with ColVisible
            // false, so every key stays in the grid while hidden. GetInvisibleVariables uses the
            // same filter for layout mode, and the two must match.
            foreach (var k in parentGrid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable((string)k.SelectionSummaryVariableName, null, null, null, new Dictionary<string, object>() { { "ColVisible", false } }));
            sb.Append(WebLayoutHelper.EndSimpleGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Grid mode always needs the remove-action variable; layout mode needs it only when the
        /// referenced layout defines an action named "Remove".
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            return GridSummaryRender == GridSummaryRender_Enum.Grid || 
                   (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
        }

        /// <summary>
        /// Looks in the layout's UI elements for an action whose internal name is "Remove", the
        /// same name LayoutSlotName returns and the transformation methods below search for.
        /// </summary>
        private bool LayoutHasRemoveAction()
        {
            if (DynamicLayout != null)
            {
                return ((LayoutDefinitionRootNode)((Source.WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
            }

            return false;
        }

        /// <summary>
        /// Creates a child summary field for each layout variable slot that no existing child fills
        /// yet, so running it again adds nothing for slots already filled. Each new field gets a
        /// grid field name through a chain of preferences, and AddNewChild runs for every new
        /// field, even when no grid field was found and GridFieldName is still empty.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout)
                return;

            BaseGridNode parentGrid = GetParent<BaseGridNode>();
            if (DynamicLayout != null)
            {
                var uiElements = GetUIElementsNode();
                KBModel model = FormDesignerPart.Model;
            
                foreach (LayoutDefinitionVariableNode lv in uiElements.GetChildrenByType<LayoutDefinitionVariableNode>())
                {
                    // Skips the slot if any current child already has this slot name, so no slot
                    // gets a second field.
                    if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != lv.InternalName))
                        continue;

                    SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, FormDesignerPart);
                    f.LayoutSlotName = lv.InternalName;

                    if (lv.PreferPrimaryKey)
                    {
                        // First() requires the parent grid to have at least one selected key item;
                        // with none, it throws an InvalidOperationException.
                        f.GridFieldName = parentGrid.GetSelectedKeyItems().First().InternalName;
                    }
                    else if (lv.PreferDescriptionAttribute)
                    {
                        // A base-table grid matches the transaction's description attribute among
                        // its attributes. A grid without a base table matches a variable based on
                        // that attribute. Both need BaseTrn.
                        if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && parentGrid.BaseTrn != null)
                        {
                            Source.Attribute trnDA = (Source.Attribute)(parentGrid.BaseTrn.GetKBObject(model) as Source.Transaction).Structure.Root.DescriptionAttribute;
                            f.GridFieldName = parentGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key)?.InternalName;
                        }
                        else if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && parentGrid.BaseTrn != null)
                        {
                            Source.Attribute trnDA = (Source.Attribute)(parentGrid.BaseTrn.GetKBObject(model) as Source.Transaction).Structure.Root.DescriptionAttribute;
                            f.GridFieldName = parentGrid.GridVariables.FirstOrDefault(gridVar => gridVar.BasedOn.BasedOn == BasedOnType.Attribute && gridVar.BasedOn.ObjKey == trnDA.Key)?.InternalName;
                        }

                        // If neither match gives a name, the first grid item with one of the
                        // listed data types is used instead.
                        if (string.IsNullOrEmpty(f.GridFieldName))
                            f.GridFieldName = parentGrid.GridItems.FirstOrDefault(v => v.DataType == (eDBType)5 || v.DataType == (eDBType)13 || v.DataType == (eDBType)8)?.InternalName;
                    }

                    // The image preference is tried only when the slot's earlier preferences left
                    // the name empty. It follows the same attribute, variable, then data-type
                    // order, using the transaction's image attribute and data type 7.
                    if (string.IsNullOrEmpty(f.GridFieldName) && lv.PreferImageAttribute)
                    {
                        if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && parentGrid.BaseTrn != null)
                        {
                            Source.Attribute trnIA = (Source.Attribute)(parentGrid.BaseTrn.GetKBObject(model) as Source.Transaction).Structure.Root.ImageAttribute;
                            if (trnIA != null)
                                f.GridFieldName = parentGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key)?.InternalName;
                        }
                        else if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && parentGrid.BaseTrn != null)
                        {
                            Source.Attribute trnIA = (Source.Attribute)(parentGrid.BaseTrn.GetKBObject(model) as Source.Transaction).Structure.Root.ImageAttribute;
                            if (trnIA != null)
                                f.GridFieldName = parentGrid.GridVariables.FirstOrDefault(gridVar => gridVar.BasedOn.BasedOn == BasedOnType.Attribute && gridVar.BasedOn.ObjKey == trnIA.Key)?.InternalName;
                        }

                        if (string.IsNullOrEmpty(f.GridFieldName))
                            f.GridFieldName = parentGrid.GridItems.FirstOrDefault(v => v.DataType == (eDBType)7)?.InternalName;
                    }

                    // The domain preference is tried last, in the order attribute based on the
                    // domain, variable based on it, then any grid item with the domain's type.
                    if (string.IsNullOrEmpty(f.GridFieldName) && lv.PreferAttributesBasedOnDomain != null)
                    {
                        Source.Domain domain = lv.PreferAttributesBasedOnDomain.GetTypedObject(model) as Source.Domain;
                        if (domain != null)
                        {
                            f.GridFieldName = parentGrid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Source.Attribute).DomainBasedOn == domain)?.InternalName;
                            if (string.IsNullOrEmpty(f.GridFieldName))
                                f.GridFieldName = parentGrid.GridVariables.FirstOrDefault(gridVar => gridVar.BasedOn.BasedOn == BasedOnType.Domain && gridVar.BasedOn.ObjKey == lv.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
                            if (string.IsNullOrEmpty(f.GridFieldName))
                                f.GridFieldName = parentGrid.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
                        }
                    }

                    AddNewChild(f);
                }
            }
        }

        /// <summary>
        /// Returns the UI elements node of the referenced layout, or null when its root is not a
        /// layout definition; callers check DynamicLayout for null first.
        /// </summary>
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        #endregion

        #region ILayoutContent Members

        /// <summary>
        /// Slot name of this node in the layout; it equals the action name "Remove" that
        /// ApplyTransformation and AddControlsToTransformationMap look up.
        /// </summary>
        public string LayoutSlotName
        {
            get { return "Remove"; }
        }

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

        public bool HasRowSelection()
        {
            return false;
        }

        public bool HasActions()
        {
            return false;
        }

        /// <summary>
        /// Control names below combine this node's or its parent's internal name with a fixed
        /// suffix, so two summaries in one form do not clash.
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
        /// Lists the summary variables of selected keys that no child field covers, using the
        /// filter GetGridAbstractWebForm applies for hidden columns.
        /// </summary>
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(k => (string)k.SelectionSummaryVariableName);
        }

        public string GetInvisibleControlsSectionName()
        {
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        /// <summary>
        /// Returns the children that fill a named layout slot, followed by this node itself, so the
        /// layout handles both the field slots and the Remove slot.
        /// </summary>
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            return Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName))
                   .Append(this).Cast<IDynamicLayoutContentNode>();
        }


        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            return GetParent<BaseGridNode>().GetVariableNameFromId(id);
        }

        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            return new Dictionary<string, string>();
        }

        public int GetColumnsExtraSmall() => ColumnsExtraSmall;

        public int GetColumnsSmall() => ColumnsSmall;

        public int GetColumnsMedium() => ColumnsMedium;

        public int GetColumnsLarge() => ColumnsLarge;

        public Jalnora.Genexus.Common.Objects.DataSelector GetDataSelector()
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
        /// Rewrites the layout's Remove action to use the grid's remove-action variable: each XML
        /// node found by the action's XPath gets its "attribute" value set to that variable, with
        /// the &amp; prefix. Without a Remove action the XML is left as it is.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionNode actionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n=> n.InternalName == "Remove");

            if (actionNode != null)
            {
                var actionNodes = xml.SelectNodes(actionNode.VariableXpathSearchExpression);
                foreach (XmlNode attribute in actionNodes)
                {
                    attribute.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }
        }

        /// <summary>
        /// No change is made to the HTML form for this content.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        /// <summary>
        /// Maps the layout action's own Action variable to the grid's remove-action variable.
        /// Dictionary.Add throws an ArgumentException if the map already has that key, so this
        /// should run once per map.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            DynamicLayoutActionNode actionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
            if (actionNode != null)
            {
                variableNameMap.Add("&" + actionNode.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }
        #endregion

        #region IGetCommands Members
        /// <summary>
        /// The only command offered opens the layout.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandOpenLayout();
        }
        #endregion

        /// <summary>
        /// Writes load-event code, but only in layout mode with a layout chosen; grid mode writes
        /// nothing. Every field not tied to a grid field first gets a SetEmpty call on its
        /// variable. Then the layout's Load event source, mapped through this node, is added
        /// between start and end marker comments naming the layout, and only if it is not blank.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                if (DynamicLayout == null)
                    return;
                foreach(var f in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
                {
                    sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
                }

                var uiElements = GetUIElementsNode();
                var layout = (LayoutDefinitionRootNode)uiElements.FormDesignerPart.RootElement;
                // GetMappedSource rewrites the layout's Load event for this node as
                // ILayoutContent; its result must not be null because Trim is called on it next.
                string loadSource = (uiElements.Parent as LayoutDefinitionRootNode).GetMappedSource(layout.GetStandardEventNameSourceFromId("Load"), this as ILayoutContent);
                if (!string.IsNullOrEmpty(loadSource.Trim()))
                {
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(loadSource);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
                }
            }
        }

        /// <summary>
        /// Returns a fixed help page number for this node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21512;
        }
    }
}
