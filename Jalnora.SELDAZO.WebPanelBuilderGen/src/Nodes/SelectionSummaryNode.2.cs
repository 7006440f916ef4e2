/*
 * Implements a designer node for a grid's selection summary, which is rendered either as a simple
 * grid or through a referenced dynamic-layout web panel, as chosen by GridSummaryRender. Its
 * properties live in the node's property bag. IsVisibleProperty and GetDefaultValue decide which
 * properties show and what they start as, and the column defaults are read from the layout's web
 * form XML. GetAbstractWebForm sends generation down the grid path or the layout path.
 * UpdateLayoutContent adds one field child per unfilled layout variable slot, and the
 * transformation methods bind the layout's "Remove" action to the parent grid's
 * SelectedItemRemoveAction variable. Most names and variables are derived from the parent
 * BaseGridNode, so the node needs that parent to work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("SelectionSummary", false, "SelectionSummary", ImageProperties = "GridSummaryRender", ManagesChildrenSet = true, InternalNameVisible = false)]
    public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, ICanDeleteChildNode
    {
        /// <summary>
        /// The selection summary grid always uses this fixed paging mode; there is no property to
        /// change it.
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
        /// Only DynamicLayout selects the "SelectionSummary" image; Grid and any other enum value
        /// fall through to "Columns".
        /// </summary>
        public override string ImageName
        {
            get
            {
                if (GridSummaryRender == GridSummaryRender_Enum.Grid)
                    return "Columns";
                else if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
                    return "SelectionSummary";

                return "Columns";
            }
        }
        /// <summary>
        /// Returns false for every child, so no field child can be removed through this check; the
        /// children are created by UpdateLayoutContent.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
        	return false;
        }
        

        /// <summary>
        /// Chooses the generation path in GetAbstractWebForm and
        /// AppendSelectionSummaryGridLoadCode, and which properties IsVisibleProperty shows.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
            set { SetPropertyValue("GridSummaryRender", value); }
        }

        /// <summary>
        /// Its default comes from the WebPanelDesignerSettings caption of the same name, through
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
            set { SetPropertyValue("NoItemsSelectedCaption", value); }
        }
        
        /// <summary>
        /// Shown only when the parent grid's responsive layout object supports an all-items tab or
        /// textblock; see IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string AllItemsCaption
        {
            get { return GetPropertyValue<string>("AllItemsCaption"); }
            set { SetPropertyValue("AllItemsCaption", value); }
        }
        
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string SelectedItemsCaption
        {
            get { return GetPropertyValue<string>("SelectedItemsCaption"); }
            set { SetPropertyValue("SelectedItemsCaption", value); }
        }

        /// <summary>
        /// In grid mode this becomes the class of the remove-action variable column written by
        /// GetGridAbstractWebForm. It is visible only in that mode.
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

        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences=Jalnora.Udm.Framework.References.ReferenceType.Designer)]
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set 
            { 
                // Changing the referenced layout resets the stored structure version number to -1,
                // so a value recorded for a previously referenced layout is not kept.
                SetPropertyValue("DynamicLayout", value);
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        /// <summary>
        /// IsVisibleProperty always returns false for this property, so it is kept in the bag but
        /// never shown.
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
        /// Its default is read from the referenced layout through
        /// GetColumnsForScreenSize("multi_columns_xs"). It is shown only in DynamicLayout mode and
        /// exposed to layout generation by GetColumnsExtraSmall.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        #region IIsVisibleProperty Members
        /// <summary>
        /// Any property not named in the switch is visible. The two caption cases look up the
        /// parent grid's responsive layout object on each call, so they need a BaseGridNode parent
        /// with ResponsiveLayoutObject set.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            LayoutObject layoutObject;
            switch (propertyName)
            {
                case "RemoveItemActionClass":
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;
                case "DynamicLayout":
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
                case "AllItemsCaption":
                    // Either form of support is enough to show the caption: a tab or a textblock.
                    layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
                case "SelectedItemsCaption":
                    layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
            }
            return true;
        }
        #endregion
        #region INodeGetDefaultValue Members
        /// <summary>
        /// For the listed properties it sets value and returns true. For any other name it returns
        /// false with value null, meaning this node supplies no default for it.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                    // Each screen size maps to its own custom property name. For example,
                    // ColumnsSmall looks up "multi_columns_sm" in the layout.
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
                    value = new ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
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
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Loads the referenced layout's web form XML and takes the first grid element. It then
        /// parses that element's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML
        /// document and reads the Value of the Property whose Name equals propName. Example: a
        /// Property with Name "multi_columns_md" and Value "3" makes ColumnsMedium default to 3.
        /// The result is 1 when no layout is set, the attribute is missing or no property matches.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                var dd = new XmlDocument();
                dd.LoadXml(DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent);

                XmlAttribute att = dd.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (att != null)
                {
                    string s = att.Value;
                    var d = new XmlDocument();
                    d.LoadXml(s);

                    // propName is placed straight into the XPath. The callers in GetDefaultValue
                    // pass only fixed literals.
                    XmlNode n = d.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                    if (n != null)
                    {
                        // int.Parse throws FormatException if the stored Value is not an integer.
                        return int.Parse(n.ParentNode.SelectSingleNode("./Value").InnerText);
                    }
                }
            }
            return 1;
        }

        #endregion

        #region Abstract Web Form generation
        /// <summary>
        /// Any render value other than DynamicLayout or Grid produces null.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            switch (GridSummaryRender)
            {
                case GridSummaryRender_Enum.DynamicLayout:
                    return GetDynamicLayoutAbstractWebForm(webFormPart);
                case GridSummaryRender_Enum.Grid:
                    return GetGridAbstractWebForm(webFormPart);
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// Dereferences DynamicLayout without a check, so it must be set. The layout's root
        /// definition generates the markup with this node as content and the current form's root
        /// WebFormNode. The transformation map passed in is the empty one from
        /// GetMethodNameTransformationMap.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

            var transformationMap = GetMethodNameTransformationMap(layout);

            return layout.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, transformationMap);
        }
        /// <summary>
        /// Builds the markup in a fixed column order. First comes the remove-action variable
        /// column, then one column per SelectionSummaryFieldNode child, then a hidden column for
        /// each selected key item that no field child already covers.
        /// </summary>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            BaseGridNode grid = GetParent<BaseGridNode>();

            StringBuilder sb = new StringBuilder();
            string theme;
            // Only a GridNode parent supplies its own theme; any other BaseGridNode uses
            // "Grid_WorkWith".
            if (grid is GridNode)
                theme = grid.Theme.ToString();
            else
                theme = "Grid_WorkWith";
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), theme));

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

            foreach (SelectionSummaryFieldNode child in GetChildrenByType<SelectionSummaryFieldNode>())
            {
                child.AppendAbstractGridWebForm(sb, webFormPart);
            }

            // Example: with selected keys A and B and one field child related to A, only B gets a
            // hidden column. GetInvisibleVariables applies the same filter for the layout path.
            IEnumerable<IGridItem> keyItems = grid.GetSelectedKeyItems().Where(k =>
            {
                return GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k);
            });

            foreach (IGridItem k in keyItems)
            {
                Dictionary<string, object> tokens = new Dictionary<string, object>();
                // ColVisible false puts the key variable in the grid without showing it.
                tokens["ColVisible"] = false;
                sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, tokens: tokens));
            }


            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());
            return sb.ToString();
        }

        /// <summary>
        /// Always true in grid mode. In DynamicLayout mode it is true only when the layout has a UI
        /// action named "Remove".
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            return GridSummaryRender == GridSummaryRender_Enum.Grid ||
                (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
        }

        /// <summary>
        /// Returns false when no layout is referenced. Otherwise it checks the layout's UI elements
        /// for an action whose internal name is "Remove", the convention described on
        /// LayoutSlotName.
        /// </summary>
        private bool LayoutHasRemoveAction()
        {
            if (DynamicLayout != null)
            {
                LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
                LayoutDefinitionUIElementsNode uiNode = layout.GetChildByType<LayoutDefinitionUIElementsNode>();
                return uiNode.GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Acts only in DynamicLayout mode with a layout set. For each layout variable slot that
        /// has no field child yet, it creates a field bound to that slot and tries to pick a grid
        /// field in order: primary key, or description attribute, then image attribute, then
        /// domain. Each later step runs only while GridFieldName is still empty. Existing fields
        /// are never removed here.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
            {
                BaseGridNode grid = GetParent<BaseGridNode>();
                LayoutDefinitionUIElementsNode uiNode = GetUIElementsNode();
                KBModel model = FormDesignerPart.Model;

                foreach (LayoutDefinitionVariableNode lv in uiNode.GetChildrenByType<LayoutDefinitionVariableNode>())
                {
                    // All is true when no field child uses this slot name, so the negation skips
                    // slots that are already filled.
                    if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != lv.InternalName))
                        continue;

                    SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, FormDesignerPart);
                    field.LayoutSlotName = lv.InternalName;

                    if (lv.PreferPrimaryKey)
                    {
                        // First throws InvalidOperationException if the grid has no selected key
                        // items.
                        field.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
                    }
                    else if (lv.PreferDescriptionAttribute)
                    {
                        // With a base table it matches a grid attribute against the transaction's
                        // description attribute. Without one it matches a grid variable by the
                        // BasedOn kind used here and the attribute's key. A missing BaseTrn leaves
                        // the name unset.
                        if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (grid.BaseTrn != null)
                            {
                                Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                                IGridAttributeNode gridAttribute = trnDA != null ? grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key) : null;
                                field.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
                            }
                        }
                        else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                            IGridVariableNode gridVariable = trnDA != null ? grid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == (BasedOnType)2 && var.BasedOn.ObjKey == trnDA.Key) : null;
                            field.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
                        }

                        // Fallback: the first grid item whose data type is one of the three codes
                        // listed.
                        if (string.IsNullOrEmpty(field.GridFieldName))
                        {
                            IGridItem textItem = grid.GridItems.FirstOrDefault(a => a.DataType == (eDBType)5 || a.DataType == (eDBType)13 || a.DataType == (eDBType)8);
                            field.GridFieldName = textItem != null ? textItem.InternalName : null;
                        }
                    }

                    // This step also runs after a description search that found nothing, because
                    // it checks only for an empty name and the image preference.
                    if (string.IsNullOrEmpty(field.GridFieldName) && lv.PreferImageAttribute)
                    {
                        if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (grid.BaseTrn != null)
                            {
                                Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                                if (trnIA != null)
                                {
                                    IGridAttributeNode gridAttribute = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key);
                                    field.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
                                }
                            }
                        }
                        else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                            if (trnIA != null)
                            {
                                IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == (BasedOnType)2 && var.BasedOn.ObjKey == trnIA.Key);
                                field.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
                            }
                        }

                        if (string.IsNullOrEmpty(field.GridFieldName))
                        {
                            // Fallback: the first grid item with the single data type code listed.
                            IGridItem imageItem = grid.GridItems.FirstOrDefault(a => a.DataType == (eDBType)7);
                            field.GridFieldName = imageItem != null ? imageItem.InternalName : null;
                        }
                    }

                    // Tries three matches in turn: a grid attribute whose attribute is based on
                    // the domain, then a grid variable based on the domain's key, then the first
                    // grid item whose data type equals the domain's type.
                    if (string.IsNullOrEmpty(field.GridFieldName) && lv.PreferAttributesBasedOnDomain != null)
                    {
                        Domain domain = lv.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
                        if (domain != null)
                        {
                            IGridAttributeNode gridAttribute = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
                            field.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;

                            if (string.IsNullOrEmpty(field.GridFieldName))
                            {
                                IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == (BasedOnType)1 && v.BasedOn.ObjKey == lv.PreferAttributesBasedOnDomain.ObjKey);
                                field.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
                            }
                            else
                                field.GridFieldName = field.GridFieldName;

                            if (string.IsNullOrEmpty(field.GridFieldName))
                            {
                                IGridItem gridItem = grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type);
                                field.GridFieldName = gridItem != null ? gridItem.InternalName : null;
                            }
                            else
                                field.GridFieldName = field.GridFieldName;
                        }
                    }

                    // The field is added even when no grid field was found, so such a slot ends up
                    // with a null or empty GridFieldName.
                    AddNewChild(field);
                }
            }
        }

        /// <summary>
        /// Gives null when the layout's root is not a LayoutDefinitionRootNode. It dereferences
        /// DynamicLayout, so both callers check that it is set first.
        /// </summary>
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        #region ILayoutContent Member

        /// <summary>
        /// Convention with Layouts.
        /// All UIElements inside the anchor in a Layout that will assume the role of Deleting the grid's selected items must be named Remove.
        /// </summary>
        public string LayoutSlotName
        {
            // The same "Remove" name is matched by LayoutHasRemoveAction, ApplyTransformation and
            // AddControlsToTransformationMap.
            get { return "Remove"; }
        }

        #endregion

        /// <summary>
        /// Uses the same "SelectedItemsGrid" id as GetGridAbstractWebForm, so both paths name the
        /// same control.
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

        public bool HasRowSelection()
        {
            return false;
        }

        public bool HasActions()
        {
            return false;
        }
        
        /// <summary>
        /// Example: an InternalName of "Summary1" gives "Summary1_UserRegion".
        /// </summary>
        public string GetUserRegionControlName()
        {
            return this.InternalName + "_UserRegion";
        }
        
        /// <summary>
        /// Example: a parent named "Grid1" and a layoutName of "Card" give
        /// "Grid1_SelectionSummary_Card".
        /// </summary>
        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        /// <summary>
        /// No attributes are hidden, whatever slots the web form contains.
        /// </summary>
        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Returns the summary variables of selected key items that no field child covers, which
        /// are the same items the grid path writes as hidden columns. The slotsInWebForm argument
        /// is not used.
        /// </summary>
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k =>
            {
                return GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k);
            }).Select(k => k.SelectionSummaryVariableName);
        }

        public string GetInvisibleControlsSectionName()
        {
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        /// <summary>
        /// Returns the children that are layout content nodes with a non-empty slot name, then this
        /// node last, whose slot is "Remove".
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
        /// Always empty, so layout method names pass through unchanged.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// These four getters hand the per-screen-size column counts to layout generation.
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
        /// The summary has no data selector, unique setting or selector parameters, so these return
        /// null or false.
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
        /// Finds the layout child named "Remove". The cast throws if that child is not an action
        /// node. Every XML node matched by its variable XPath gets its "attribute" set to "&amp;"
        /// plus the parent grid's SelectedItemRemoveAction variable, the same variable the grid
        /// path declares.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionNode removeActionNode = null;
            if ((removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove")) != null)
            {
                IEnumerator enumerator = xml.SelectNodes(removeActionNode.VariableXpathSearchExpression).GetEnumerator();
                while (enumerator.MoveNext()){
                    ((XmlNode)enumerator.Current).Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }
        }

        /// <summary>
        /// HTML form transformation is not supported for this node and always throws.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps the layout remove action's "Action" variable to the grid's SelectedItemRemoveAction
        /// variable. Dictionary.Add throws ArgumentException if the map already holds that key.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            DynamicLayoutActionNode removeActionNode = null;
            if ((removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove")) != null)
            {
                variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }

        /// <summary>
        /// Emits load code only in DynamicLayout mode with a layout set. It first empties the
        /// variable of each field not related to a grid field, then appends the layout's Load event
        /// source, mapped for this node, between start and end marker comments that name the
        /// layout.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            // The user has selected to use the dynamic layout
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
            {
                foreach (SelectionSummaryFieldNode sf in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
                {
                    sb.AppendLine("&" + sf.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
                }

                LayoutDefinitionUIElementsNode uiNode = GetUIElementsNode();
                LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)uiNode.FormDesignerPart.RootElement;
                string loadSource = (uiNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layout.GetStandardEventNameSourceFromId("Load"), this);

                // Source that is only whitespace is skipped, so no empty marker block is written.
                if (!string.IsNullOrEmpty(loadSource.Trim()))
                {
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(loadSource);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(FormDesignerPart.Model)));
                }
            }
        }
        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21512;
        }

    }
}
