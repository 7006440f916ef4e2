/*
 * Models the summary of rows selected in a parent grid, rendered either as a simple grid or
 * through a referenced dynamic layout web panel. GridSummaryRender steers nearly every member: it
 * picks the node icon, decides which properties are visible, selects the abstract web form
 * generator, and gates the emitted load code. In dynamic layout mode the node opens the layout
 * panel's designer root, creates SelectionSummaryFieldNode children for unfilled variable slots in
 * UpdateLayoutContent, and maps the layout's "Remove" action onto the parent grid's
 * SelectedItemRemoveAction variable. Column counts default from custom properties on the layout's
 * grid, and selected key items that no child field shows are still emitted as hidden variables.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.WebLayout;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender")]
    public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands
    {
        /// <summary>
        /// Grid breaks out of the switch and shares the fallback, so only DynamicLayout gets
        /// "SelectionSummary"; Grid and any other enum value get "Columns".
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch(GridSummaryRender)
                {
                    case GridSummaryRender_Enum.Grid:
                        break;
                    case GridSummaryRender_Enum.DynamicLayout:
                        return "SelectionSummary";
                }
                
                return "Columns";
            }
        }
        /// <summary>
        /// Stored in the property bag under its own name; the visibility resolvers on
        /// RemoveItemActionClass, DynamicLayout and the four column properties name it, so changing
        /// it re-evaluates their visibility.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
            set { SetPropertyValue("GridSummaryRender", value); }
        }

        /// <summary>
        /// Has no case in IsVisibleProperty, so it stays visible in both render modes; its default
        /// comes from WebPanelDesignerSettings through GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
            set { SetPropertyValue("NoItemsSelectedCaption", value); }
        }

        /// <summary>
        /// Shown only when the parent grid's responsive layout object offers an "all items" tab or
        /// textblock, as checked in IsVisibleProperty.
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
        /// Used as the class of the remove action column in GetGridAbstractWebForm, so it matters
        /// only in Grid mode; its default is the model's "Image_Action" class.
        /// </summary>
        [System.ComponentModel.Category("Grid")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public ClassType RemoveItemActionClass
        {
            get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
            set { SetPropertyValue("RemoveItemActionClass", value); }
        }

        /// <summary>
        /// Refers to a WebPanel whose FormDesignerPart root is read as a LayoutDefinitionRootNode
        /// by the dynamic layout members below.
        /// </summary>
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences=ReferenceType.Normal)]
        [System.ComponentModel.Category("DynamicLayout")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set
            {
                SetPropertyValue("DynamicLayout", value);
                // Changing the referenced layout discards the structure version number recorded
                // for the previous one.
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        /// <summary>
        /// Hidden unconditionally by IsVisibleProperty; it is only written here and in the
        /// DynamicLayout setter.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [System.ComponentModel.Category("DynamicLayout")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

        /// <summary>
        /// Each of the four column counts defaults to the matching multi_columns_* custom property
        /// of the layout's grid, or 1 when that is absent, and is returned unchanged by the
        /// GetColumns* methods.
        /// </summary>
        [System.ComponentModel.Category("DynamicLayout")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [System.ComponentModel.Category("DynamicLayout")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [System.ComponentModel.Category("DynamicLayout")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [System.ComponentModel.Category("DynamicLayout")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// Any property name without a case is visible. The caption cases look up the parent grid's
        /// responsive layout object in LayoutObjectCache on each call, so they need a BaseGridNode
        /// ancestor with a ResponsiveLayoutObject.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {

            switch (propertyName)
            {
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
                // Shown only when the layout supports a "selected items" tab or textblock.
                case "SelectedItemsCaption":
                {
                    LayoutObject layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                    return layout.SupportsSelectionSummarySelectedTab || layout.SupportsSelectionSummarySelectedTextblock;
                }
                case "AllItemsCaption":
                {
                    LayoutObject layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                    return layout.SupportsSelectionSummaryAllTab || layout.SupportsSelectionSummaryAllTextblock;
                }
                case "RemoveItemActionClass":
                    // The remove action class applies only to the simple grid rendering.
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;
                    
                case "DynamicLayout":
                case "ColumnsExtraSmall":
                case "ColumnsLarge":
                case "ColumnsSmall":
                case "ColumnsMedium":
                    // The layout reference and its column counts apply only to the dynamic layout
                    // rendering.
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
            }
            return true;
        }

        /// <summary>
        /// Returns true with a value for eight property names (three captions, four column counts
        /// and the remove action class) and false with a null value for every other name.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "AllItemsCaption":
                    // Caption defaults are read from the designer settings of the owning
                    // FormDesignerPart, so they follow those settings until a value is set on the
                    // node.
                    value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
                    return true;
                case "NoItemsSelectedCaption":
                    value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
                    return true;
                case "SelectedItemsCaption":
                    value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
                    return true;
                case "ColumnsLarge":
                    // Size names map to custom property names: Large is lg, Small is sm, Medium is
                    // md, ExtraSmall is xs.
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    return true;
                case "ColumnsSmall":
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    return true;
                case "ColumnsMedium":
                    value = GetColumnsForScreenSize("multi_columns_md");
                    return true;
                case "ColumnsExtraSmall":
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    return true;
                case "RemoveItemActionClass":
                    // The default class is looked up by name in the current KB model.
                    value = new ClassType(( KBModel)FormDesignerPart.Model, "Image_Action");
                    return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Loads the editable XML of the layout panel's WebFormPart, takes its first grid element,
        /// parses the PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document, and
        /// returns the integer Value beside the Property whose Name text equals propName. For
        /// example, with propName "multi_columns_md" and a property whose Name is multi_columns_md
        /// and Value is 3, the result is 3. Returns 1 when there is no layout, no attribute, or no
        /// matching property; a non-numeric Value makes Int32.Parse throw.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                var layout = (WebFormPart)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>();
                string xml = (string)layout.EditableContent;
                XmlAttribute xmlAttribute = null;
                string xmlCustomProperties;
                var gridXmlDoc = new System.Xml.XmlDocument();
                gridXmlDoc.LoadXml(xml);
                // The "//grid" search matches the first grid element anywhere in the document, in
                // document order.
                var gridNode = ((System.Xml.XmlNode) gridXmlDoc.SelectSingleNode("//grid"));
                xmlAttribute = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (xmlAttribute != null)
                {
                    xmlCustomProperties = (string)xmlAttribute.Value;
                    {
                        var patternCustomPropXmlDoc = new XmlDocument();
                        patternCustomPropXmlDoc.LoadXml(xmlCustomProperties);
                        // propName is concatenated into the XPath; the callers in GetDefaultValue
                        // pass only fixed multi_columns_* literals.
                        XmlNode ccProp = (XmlNode)patternCustomPropXmlDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                        if (ccProp != null)
                        {
                            return Int32.Parse(ccProp.ParentNode.SelectSingleNode("./Value").InnerText);
                        }
                    }
                }
            }
            return 1;
        }

        #region IAbstractWebFormGenerator Members


        /// <summary>
        /// Dispatches on the render mode; a value that is neither Grid nor DynamicLayout yields
        /// null.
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
        /// Returns null when no layout is referenced. Otherwise the layout root generates the grid
        /// form, with this node as its content and the current web form root as context. The
        /// transformation map passed in comes from GetMethodNameTransformationMap, which is empty.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.DynamicLayout == null)
                return null;
            LayoutDefinitionRootNode layoutDef = (LayoutDefinitionRootNode) ((WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
            Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutDef);
            return layoutDef.GetGridAbstractWebForm(this, ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).RootElement as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
        }

        /// <summary>
        /// Builds a simple grid whose control name comes from the parent's "SelectedItemsGrid" id,
        /// which is the same name GetGridControlName returns. Columns appear in this order: the
        /// remove action variable using RemoveItemActionClass, then each child field's own columns,
        /// then one hidden column per uncovered selected key.
        /// </summary>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            var baseGrid = GetParent<BaseGridNode>();

            // Only a GridNode parent supplies its own theme; other BaseGridNode kinds use the
            // fixed "Grid_WorkWith" theme.
            var summaryVariableName = baseGrid is GridNode ? baseGrid.Theme.ToString() : "Grid_WorkWith";
            sb.Append(WebLayoutHelper.BeginSimpleGrid(baseGrid.GetControlNameFromId("SelectedItemsGrid"), summaryVariableName));

            sb.Append(WebLayoutHelper.SimpleGridVariable(baseGrid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));
                
            // Grid Rows
            foreach(SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>())
                f.AppendAbstractGridWebForm(sb, webFormPart);

            // A key item gets a hidden column only if no child field is related to it. For
            // example, with keys A and B and one child field related to A, only B is appended with
            // ColVisible false. GetInvisibleVariables applies the same filter, so the two must
            // stay in step.
            foreach (IGridItem k in baseGrid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.GetRelatedGridField() != k)))
            {
                var variableSlots = new Dictionary<string, object>();
                variableSlots["ColVisible"] = false;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, variableSlots));
            }

            sb.Append( WebLayoutHelper.EndSimpleGrid() );
            
            return sb.ToString();
        }

        /// <summary>
        /// Grid mode always emits the remove action column. Dynamic layout mode needs the variable
        /// only when the layout defines a "Remove" action, which ApplyTransformation and
        /// AddControlsToTransformationMap map onto it.
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            return GridSummaryRender == GridSummaryRender_Enum.Grid || 
                (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
        }

        /// <summary>
        /// Searches the action nodes under the layout's UI elements node for one named "Remove";
        /// returns false when no layout is referenced.
        /// </summary>
        private bool LayoutHasRemoveAction()
        {
            if (this.DynamicLayout != null)
            {
                LayoutDefinitionRootNode layoutDef = (LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
                return layoutDef.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
            }
            return false;
        }

        /// <summary>
        /// Acts only in dynamic layout mode with a layout set. For each layout variable slot that
        /// no child field occupies, it adds a new SelectionSummaryFieldNode and binds it to a grid
        /// field by trying these preferences in order: primary key; description attribute or
        /// variable, then the first character-typed item; image attribute or variable, then the
        /// first bitmap item; attribute, variable or item matching the preferred domain. Each later
        /// step runs only while GridFieldName is still empty.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.DynamicLayout != null)
            {
                BaseGridNode baseGrid = this.GetParent<BaseGridNode>();
                LayoutDefinitionUIElementsNode layoutNode = this.GetUIElementsNode();
                KBModel model = (KBModel)this.FormDesignerPart.Model;

                foreach (LayoutDefinitionVariableNode lv in layoutNode.GetChildrenByType<LayoutDefinitionVariableNode>())
                {
                    // A slot already used by a child field is skipped, so repeated calls add only
                    // slots that are still missing.
                    if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != lv.InternalName))
                        continue;

                    SelectionSummaryFieldNode summaryField = new SelectionSummaryFieldNode(this, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart);
                    summaryField.LayoutSlotName = lv.InternalName;

                    if (lv.PreferPrimaryKey)
                    {
                        // Binds to the first selected key item; the grid is expected to have at
                        // least one.
                        summaryField.GridFieldName = baseGrid.GetSelectedKeyItems().First().InternalName;
                    }
                    else if (lv.PreferDescriptionAttribute)
                    {
                        // With a base table the description attribute is matched against grid
                        // attributes by key; without one, against grid variables based on that
                        // attribute.
                        if (baseGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (baseGrid.BaseTrn != null)
                            {
                                // When the base transaction has no description attribute, no grid
                                // field is matched here and the text item fallback below applies.
                                Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(baseGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                                IGridAttributeNode gridAttribute = descriptionAttribute != null ? baseGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key) : null;
                                summaryField.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
                            }
                        }
                        else if (baseGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && baseGrid.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(baseGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                            IGridVariableNode gridVariable = descriptionAttribute != null ? baseGrid.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Attribute && variable.BasedOn.ObjKey == descriptionAttribute.Key) : null;
                            summaryField.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
                        }

                        // Also reached when the grid has no base transaction: the first CHARACTER,
                        // VARCHAR or LONGVARCHAR item is taken.
                        if (string.IsNullOrEmpty(summaryField.GridFieldName))
                        {
                            IGridItem textItem = baseGrid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR);
                            summaryField.GridFieldName = textItem != null ? textItem.InternalName : null;
                        }
                    }

                    // Runs only if the earlier preferences left the field unbound; a slot
                    // preferring both the primary key and an image stays bound to the key.
                    if (string.IsNullOrEmpty(summaryField.GridFieldName) && lv.PreferImageAttribute)
                    {
                        if (baseGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && baseGrid.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(baseGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                            if (imageAttribute != null)
                            {
                                IGridAttributeNode gridAttribute = baseGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key);
                                summaryField.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
                            }
                        }
                        else if (baseGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && baseGrid.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(baseGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                            if (imageAttribute != null)
                            {
                                IGridVariableNode gridVariable = baseGrid.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Attribute && variable.BasedOn.ObjKey == imageAttribute.Key);
                                summaryField.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
                            }
                        }

                        if (string.IsNullOrEmpty(summaryField.GridFieldName))
                        {
                            // Falls back to the first BITMAP-typed grid item.
                            IGridItem imageItem = baseGrid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP);
                            summaryField.GridFieldName = imageItem != null ? imageItem.InternalName : null;
                        }
                    }

                    // Tries, in order, a grid attribute whose domain is the preferred domain, a
                    // grid variable based on that domain's key, and then any grid item whose data
                    // type equals the domain's type.
                    if (string.IsNullOrEmpty(summaryField.GridFieldName) && lv.PreferAttributesBasedOnDomain != null)
                    {
                        Domain domain = lv.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
                        if (domain != null)
                        {
                            IGridAttributeNode domainAttribute = baseGrid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
                            summaryField.GridFieldName = domainAttribute != null ? domainAttribute.InternalName : null;

                            if (string.IsNullOrEmpty(summaryField.GridFieldName))
                            {
                                IGridVariableNode domainVariable = baseGrid.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Domain && variable.BasedOn.ObjKey == lv.PreferAttributesBasedOnDomain.ObjKey);
                                summaryField.GridFieldName = domainVariable != null ? domainVariable.InternalName : null;
                            }

                            if (string.IsNullOrEmpty(summaryField.GridFieldName))
                            {
                                IGridItem domainItem = baseGrid.GridItems.FirstOrDefault(v => v.DataType == domain.Type);
                                summaryField.GridFieldName = domainItem != null ? domainItem.InternalName : null;
                            }
                        }
                    }

                    // The field is added even when no grid field matched. Because it now carries
                    // the slot name, later calls skip that slot instead of adding it again.
                    this.AddNewChild(summaryField);
                }
            }
        }

        #endregion
        
        /// <summary>
        /// The null-conditional yields null when the layout's root is not a
        /// LayoutDefinitionRootNode; DynamicLayout must be non-null before calling.
        /// </summary>
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            return ((this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>()).RootElement as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode)?.GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>();
        }

        #region ILayoutContent Members

        /// <summary>
        /// The slot name "Remove" is the same name the layout's remove action is looked up by in
        /// this class.
        /// </summary>
        public string LayoutSlotName
        {
            get { return "Remove"; }
        }

        /// <summary>
        /// Gives the same control name that GetGridAbstractWebForm uses for the simple grid.
        /// </summary>
        public string GetGridControlName()
        {
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
        }

        /// <summary>
        /// Fixed answers for the layout engine: there is no multirow selection variable, the
        /// content is a grid, and there is neither row selection nor actions.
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
            // For example, an InternalName of "Summary1" gives "Summary1_UserRegion".
            return InternalName + "_UserRegion";
        }

        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            // Uses the parent's name, so a parent "Grid1" and layoutName "Card" give
            // "Grid1_SelectionSummary_Card".
            return Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        /// <summary>
        /// No attributes are hidden, whatever slotsInWebForm contains.
        /// </summary>
        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Lists the variables of the selected keys that no child field covers, using the same
        /// filter as GetGridAbstractWebForm. The query is lazy, so it reflects the children at the
        /// time it is enumerated.
        /// </summary>
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            var selectionSummaryList = GetParent<BaseGridNode>()
                .GetSelectedKeyItems()
                .Where(k => GetChildrenByType<SelectionSummaryFieldNode>()
                    .All(sf => sf.GetRelatedGridField() != k))
                .Select(k => k.SelectionSummaryVariableName);

            return selectionSummaryList;
        }

        public string GetInvisibleControlsSectionName()
        {
            // Named from the parent grid, like the grid control itself.
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        /// <summary>
        /// Child content nodes that carry a non-empty slot name come first, and this node is
        /// appended last.
        /// </summary>
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            return
                this.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName))
                    .Append(this)
                    .Cast<IDynamicLayoutContentNode>();
        }

        #endregion
        
        #region IAbstractWebFormGenerator Members


        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            // Auxiliary variable names come from the parent grid, so they share its naming.
            return GetParent<BaseGridNode>().GetVariableNameFromId(id);
        }

        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            // A new empty map on each call: this node renames no layout methods.
            return new Dictionary<string, string>();
        }

        #endregion

        #region ILayoutContent Members


        /// <summary>
        /// Reads the stored or defaulted ColumnsExtraSmall property.
        /// </summary>
        public int GetColumnsExtraSmall()
        {
            return ColumnsExtraSmall;
        }

        #endregion

        #region ILayoutContent Members


        /// <summary>
        /// Reads the stored or defaulted ColumnsSmall property.
        /// </summary>
        public int GetColumnsSmall()
        {
            return ColumnsSmall;
        }

        #endregion

        #region ILayoutContent Members


        public int GetColumnsMedium()
        {
            // Reads the stored or defaulted ColumnsMedium property.
            return ColumnsMedium;
        }

        #endregion

        #region ILayoutContent Members


        public int GetColumnsLarge()
        {
            // Reads the stored or defaulted ColumnsLarge property.
            return ColumnsLarge;
        }

        #endregion

        #region IDynamicLayoutOverridableContentNode Members

        /// <summary>
        /// Finds the layout's "Remove" action node and, for each XML node matched by its variable
        /// XPath, rewrites the "attribute" attribute to "&amp;" plus the parent grid's
        /// SelectedItemRemoveAction variable. Nothing changes when the layout has no Remove child.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            var removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
            if (removeActionNode != null)
            {
                foreach (XmlNode a in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
                {
                    a.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            // HTML form transformation is not offered by this node; callers get
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds a single rename from the layout Remove action's "Action" variable to the parent
        /// grid's SelectedItemRemoveAction variable, both with the &amp; prefix. Dictionary.Add
        /// throws if the key is already present, so each map must receive this entry only once.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
            if (removeActionNode != null)
            {
                variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }

        #endregion

        #region IGetCommands Members

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The only command this node offers opens the referenced layout.
            yield return new CommandOpenLayout();
        }

        #endregion
        
        #region IAbstractWeb Members
        /// <summary>
        /// Acts only in dynamic layout mode. It first emits a SetEmpty call on the EmptyVariable of
        /// each child field not related to a grid field, even when no layout is set. It then
        /// appends the layout's mapped Load event source between start and end marker comments
        /// naming the layout, and appends nothing more when that source is blank.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                foreach (var summaryField in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
                    sb.AppendLine("&" + summaryField.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
                if (this.DynamicLayout == null)
                    return;
                LayoutDefinitionUIElementsNode uiElemNode = GetUIElementsNode();
                // The layout root is reached through the UI elements node's FormDesignerPart, so
                // GetUIElementsNode must return a node here.
                LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)uiElemNode.FormDesignerPart).RootElement;

                // The Load source is mapped with this node as content, so layout names are
                // translated for this summary before being appended.
                var pull = (string)(uiElemNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layout.GetStandardEventNameSourceFromId("Load"), this);
                if (string.IsNullOrEmpty(pull.Trim()))
                    return;

                sb.AppendLine();
                sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
                sb.AppendLine(pull);
                sb.AppendLine(String.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
            }
        }
    #endregion

        public override int GetHelpPageId()
        {
            // Returns a fixed help page id for this node type.
            return 21512;
        }
    }

}
