/*
 * Defines a designer node that sits under a grid and shows the rows the user has selected,
 * rendered either as a secondary grid or through a referenced web panel used as a dynamic layout,
 * as chosen by GridSummaryRender. Property values live in the node's property bag.
 * IsVisibleProperty and GetDefaultValue hide and seed them according to the render mode, the
 * parent grid's responsive layout object and the designer settings. UpdateLayoutContent creates
 * field children for the layout's variable slots. The web form methods then emit either a simple
 * grid or the layout's form, wiring the remove action to the parent grid's
 * SelectedItemRemoveAction variable. Nearly every path needs a parent BaseGridNode, found through
 * GetParent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties="GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
        /// <summary>
        /// Fixed paging mode for the generated summary grid; it does not depend on the render mode
        /// or on any property.
        /// </summary>
        public string GetPagingMode()
        {
            return "OnePageAtATime";
        }

        /// <summary>
        /// Fixed scroll bar kind reported for the generated summary grid.
        /// </summary>
        public string GetScrollBar()
        {
            return "Grid";
        }

        /// <summary>
        /// The designer icon follows the render mode: "SelectionSummary" for DynamicLayout and
        /// "Columns" for every other value, including Grid.
        /// </summary>
        public override string ImageName
	    {
            get
            {
                switch (this.GridSummaryRender)
                {
                    case GridSummaryRender_Enum.DynamicLayout:
                        return "SelectionSummary";
                }

                return "Columns";
            }
	    }

        /// <summary>
        /// Returning false for every child blocks deleting fields one by one in the designer; the
        /// child set is built by UpdateLayoutContent instead.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return false;
        }

        #region Properties

        /// <summary>
        /// Chooses between the two rendering paths. GetAbstractWebForm, IsVisibleProperty,
        /// RequiresDeleteActionVariable, UpdateLayoutContent and AppendSelectionSummaryGridLoadCode
        /// all branch on this value.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get
            {
                return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender");
            }
            set
            {
                SetPropertyValue("GridSummaryRender", value);
            }
        }

        /// <summary>
        /// When no value is stored, GetDefaultValue supplies the caption from the
        /// WebPanelDesignerSettings of the designer part.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            get
            {
                return GetPropertyValue<string>("NoItemsSelectedCaption");
            }
            set
            {
                SetPropertyValue("NoItemsSelectedCaption", value);
            }
        }

        /// <summary>
        /// Shown only when the parent grid's responsive layout object supports an "all" tab or
        /// textblock (see IsVisibleProperty); its default comes from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string AllItemsCaption
        {
            get
            {
                return GetPropertyValue<string>("AllItemsCaption");
            }
            set
            {
                SetPropertyValue("AllItemsCaption", value);
            }
        }

        /// <summary>
        /// Shown only when the parent grid's layout object supports a "selected" tab or textblock;
        /// its default comes from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string SelectedItemsCaption
        {
            get
            {
                return GetPropertyValue<string>("SelectedItemsCaption");
            }
            set
            {
                SetPropertyValue("SelectedItemsCaption", value);
            }
        }

        /// <summary>
        /// Class of the remove action column emitted by GetGridAbstractWebForm. It is visible only
        /// in Grid mode, and its default is a ClassType built from a fixed class name in this
        /// model.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public ClassType RemoveItemActionClass
        {
            get
            {
                return GetPropertyValue<ClassType>("RemoveItemActionClass");
            }
            set
            {
                SetPropertyValue("RemoveItemActionClass", value);
            }
        }

        /// <summary>
        /// Reference to the web panel whose designer root acts as the layout. It is visible only in
        /// DynamicLayout mode, and a null value turns the DynamicLayout paths into no-ops or
        /// defaults.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Normal)]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public KBObjectReference DynamicLayout
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("DynamicLayout");
            }
            set
            {
                // Setting the layout also resets LastDynamicLayoutStructureVersionNumber to -1, so
                // any version number recorded for the previous layout no longer applies to the new
                // one.
                SetPropertyValue("DynamicLayout", value);
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        /// <summary>
        /// Internal bookkeeping value. IsVisibleProperty always returns false for it, so it never
        /// appears in the property grid.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("")]    // Not Visible
        public int LastDynamicLayoutStructureVersionNumber
        {
            get
            {
                return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber");
            }
            set
            {
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value);
            }
        }

        /// <summary>
        /// Column counts per screen size for the dynamic layout. Their defaults are read from the
        /// layout's grid custom properties by GetColumnsForScreenSize and fall back to 1.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsExtraSmall
        {
            get
            {
                return GetPropertyValue<int>("ColumnsExtraSmall");
            }
            set
            {
                SetPropertyValue("ColumnsExtraSmall", value);
            }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsSmall
        {
            get
            {
                return GetPropertyValue<int>("ColumnsSmall");
            }
            set
            {
                SetPropertyValue("ColumnsSmall", value);
            }
        }
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsMedium
        {
            get
            {
                return GetPropertyValue<int>("ColumnsMedium");
            }
            set
            {
                SetPropertyValue("ColumnsMedium", value);
            }
        }
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsLarge
        {
            get
            {
                return GetPropertyValue<int>("ColumnsLarge");
            }
            set
            {
                SetPropertyValue("ColumnsLarge", value);
            }
        }

        #endregion //Properties

        #region INodeIsVisibleProperty

        /// <summary>
        /// Properties not listed in the switch are always visible. The caption cases resolve the
        /// parent BaseGridNode and its cached LayoutObject on every call, so they need a parent
        /// grid with a responsive layout object.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "RemoveItemActionClass":
                    // The remove action class matters only when the summary is a generated grid.
                    return (this.GridSummaryRender == GridSummaryRender_Enum.Grid);
                case "DynamicLayout":
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // The layout reference and column counts matter only when a dynamic layout is
                    // used.
                    return (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout);
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
                case "AllItemsCaption":
                    // Looks up the parent grid's responsive layout object in the model cache; the
                    // caption is shown when that layout offers either form of the "all items"
                    // element.
                    BaseGridNode grid = this.GetParent<BaseGridNode>();
                    LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(grid.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model as KBModel);
                    return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
                case "SelectedItemsCaption":
                    BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                    LayoutObject layout = LayoutObjectCache.GetLayoutObject(gridNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model as KBModel);
                    return layout.SupportsSelectionSummarySelectedTab || layout.SupportsSelectionSummarySelectedTextblock;
            }
            return true;
        }

        #endregion

        #region INodeGetDefaultValue
        /// <summary>
        /// Returns true with a value for each property it knows and false with null otherwise, so
        /// the caller can fall back to its own default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "NoItemsSelectedCaption":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
                    return true;
                case "RemoveItemActionClass":
                    value = new ClassType(this.FormDesignerPart.Model as KBModel, "K2BT_RemoveSelectedItemAction");
                    return true;
                case "ColumnsExtraSmall":
                    // Each screen size reads its own custom property key from the layout, for
                    // example "multi_columns_xs" for ColumnsExtraSmall.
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
                case "AllItemsCaption":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
                    return true;
                case "SelectedItemsCaption":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
                    return true;
            }
            value = null;
            return false;
        }

        #endregion INodeGetDefaultValue

        /// <summary>
        /// Loads the editable web form XML of the referenced panel and reads the
        /// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute of the first grid element. That attribute
        /// holds a second XML document of Property entries with Name and Value children. Example:
        /// an entry with Name "multi_columns_md" and Value "3" makes ColumnsMedium default to 3.
        /// The method returns 1 when there is no layout, no such attribute or no matching Name.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (this.DynamicLayout != null)
            {
                string layout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model as KBModel).Parts.Get<WebFormPart>().EditableContent;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(layout);
                XmlAttribute xmlCustomProperties = doc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (xmlCustomProperties != null)
                {
                    XmlDocument propsdoc = new XmlDocument();
                    propsdoc.LoadXml(xmlCustomProperties.Value);
                    // The property name is matched by exact text of the Name element, and the
                    // sibling Value is then read through the Name's parent.
                    XmlNode node = propsdoc.SelectSingleNode(
                        "//Property/Name[text()='" +
                        propName +
                        "']");
                    if (node != null)
                    {
                        // The Value text goes through int.Parse, so a non-numeric value throws
                        // here instead of falling back to 1.
                        return int.Parse(node.ParentNode.SelectSingleNode("./Value").InnerText);
                    }
                }
            }
            return 1;
        }

        #region IAbstractWebFormGenerator implementation

        /// <summary>
        /// Dispatches on the render mode; any value other than Grid or DynamicLayout produces null,
        /// so nothing is generated.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            GridSummaryRender_Enum render = this.GridSummaryRender;
            switch (render)
            {
                case GridSummaryRender_Enum.Grid:
                    return GetGridAbstractWebForm(webFormPart);
                case GridSummaryRender_Enum.DynamicLayout:
                    return GetDynamicLayoutAbstractWebForm(webFormPart);
            }
            return null;
        }

        /// <summary>
        /// Returns null when no layout is referenced. Otherwise it lets the layout's
        /// LayoutDefinitionRootNode generate the form, passing this node as the content provider,
        /// the current part's root WebFormNode, and the map from GetMethodNameTransformationMap.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            if (DynamicLayout == null)
            {
                return null;
            }
            LayoutDefinitionRootNode root = (LayoutDefinitionRootNode)(DynamicLayout.GetKBObject(this.FormDesignerPart.Model as KBModel).Parts.Get<FormDesignerPart>().RootElement);

            Dictionary<string, string> methodNameReplaces = GetMethodNameTransformationMap(root);

            return root.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameReplaces);
        }

        /// <summary>
        /// Builds the Grid-mode form as a simple grid named after the parent grid's
        /// "SelectedItemsGrid" control. Columns are emitted in order: the remove action variable,
        /// one column per SelectionSummaryFieldNode, then hidden columns for selected key items
        /// that no field already shows.
        /// </summary>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            StringBuilder sb = new StringBuilder();

            // The theme comes from the parent when it is a GridNode; any other BaseGridNode uses
            // "Grid_WorkWith".
            string gridControlName = (grid is GridNode) ? (grid as GridNode).Theme.ToString() : "Grid_WorkWith";
            sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetGridControlName(), gridControlName));

            // The remove action column uses the parent grid's SelectedItemRemoveAction variable,
            // the same name that ApplyTransformation and AddControlsToTransformationMap bind in
            // dynamic layouts.
            sb.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), 
                this.RemoveItemActionClass.ToString(), 
                String.Empty));

            foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>())
            {
                field.AppendAbstractGridWebForm(sb, webFormPart);
            }
            // Keeps only the selected key items that no field child is bound to. Example: with
            // keys A and B and one field bound to A, only B is added. GetInvisibleVariables
            // applies the same filter, so the two lists stay in step.
            IEnumerable<IGridItem> KeyItems = from k in grid.GetSelectedKeyItems()
                                              where GetChildrenByType<SelectionSummaryFieldNode>().All(
                                                  (f => f.GetRelatedGridField()!= k))
                                              select k;
            foreach (IGridItem k in KeyItems)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                // Key columns are added with ColVisible false, so the key values are in each row
                // without being shown.
                properties["ColVisible"] = false;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, properties));
            }
            sb.Append(WebLayoutHelper.EndSimpleGrid());

            return sb.ToString();
        }

        #endregion IAbstractWebFormGenerator implementation

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, Grid mode always needs the delete action
        /// variable. DynamicLayout mode needs it only when the layout defines an action named
        /// "Remove"; every other mode returns false.
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            return this.GridSummaryRender == GridSummaryRender_Enum.Grid ||
                this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout &&
                this.LayoutHasRemoveAction();
        }

        /// <summary>
        /// Returns false when no layout is referenced. Otherwise it searches the layout's UI
        /// elements node for a LayoutDefinitionActionNode whose InternalName is exactly "Remove".
        /// </summary>
        private bool LayoutHasRemoveAction()
        {
            bool removeAction = false;
            if (this.DynamicLayout != null)
            {
                WebPanel panel = (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model as KBModel) as WebPanel);
                LayoutDefinitionRootNode root = (LayoutDefinitionRootNode)(panel.Parts.Get<FormDesignerPart>().RootElement);
                removeAction = root.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any((LayoutDefinitionActionNode a) => { return (a.InternalName == "Remove"); });
            }
            return removeAction;
        }

        /// <summary>
        /// Runs only in DynamicLayout mode with a layout set. It adds one SelectionSummaryFieldNode
        /// per layout variable slot that has no field yet, so running it again adds only fields for
        /// new slots and never duplicates existing ones.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                if (this.DynamicLayout != null)
                {
                    BaseGridNode grid = base.GetParent<BaseGridNode>();
                    LayoutDefinitionUIElementsNode UIElementsNode = GetUIElementsNode();

                    KBModel model = this.FormDesignerPart.Model as KBModel;

                    foreach (LayoutDefinitionVariableNode variableNode in UIElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
                    {
                        // Skips a slot when some existing field already has that LayoutSlotName;
                        // the All test is true only when none of them match.
                        if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != variableNode.InternalName))
                        {
                            continue;
                        }

                        SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, this.FormDesignerPart);
                        field.LayoutSlotName = variableNode.InternalName;

                        // The slot's preferences are tried in order: primary key, description
                        // attribute, image attribute, then domain. Each later preference is tried
                        // only while GridFieldName is still empty.
                        if (variableNode.PreferPrimaryKey)
                        {
                            // The primary key preference takes the first selected key item of the
                            // parent grid.
                            field.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
                        }
                        else if (variableNode.PreferDescriptionAttribute)
                        {
                            // Try with description attribute
                            if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                            {
                                // For a grid with a base table, the description attribute of the
                                // base transaction is matched against the grid's attributes by
                                // entity key.
                                if (grid.BaseTrn != null)
                                {
                                    Attribute descriptionAttribute = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                                    IGridAttributeNode att = grid.GridAttributes.FirstOrDefault(
                                        (a => a.Attribute.EntityKey == descriptionAttribute.Key));
                                    field.GridFieldName = (att != null) ? att.InternalName : null;
                                }
                            }
                            else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            {
                                // For a grid without a base table, the match is a grid variable
                                // based on that same description attribute.
                                if (grid.BaseTrn != null)
                                {
                                    Attribute descriptionAttribute = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                                    IGridVariableNode var = grid.GridVariables.FirstOrDefault(
                                        (v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == descriptionAttribute.Key));
                                    field.GridFieldName = (var != null) ? var.InternalName : null;
                                }
                            }

                            // If no description match is found, any character-type item
                            // (CHARACTER, VARCHAR or LONGVARCHAR) is taken as a fallback.
                            if (string.IsNullOrEmpty(field.GridFieldName))
                            {
                                IGridItem textItem = grid.GridItems.FirstOrDefault(v => v.DataType == eDBType.CHARACTER || v.DataType == eDBType.VARCHAR || v.DataType == eDBType.LONGVARCHAR);
                                field.GridFieldName = (textItem != null) ? textItem.InternalName : null;
                            }
                        }

                        if (string.IsNullOrEmpty(field.GridFieldName) && variableNode.PreferImageAttribute)
                        {
                            // Try to use the image
                            if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                            {
                                if (grid.BaseTrn != null)
                                {
                                    // Same two-way lookup as for the description, using the
                                    // transaction's image attribute, which may be null here and is
                                    // then skipped.
                                    Attribute imageAttribute = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                                    if (imageAttribute != null)
                                    {
                                        IGridAttributeNode gridAtt = grid.GridAttributes.FirstOrDefault(
                                            (a => a.Attribute.EntityKey == imageAttribute.Key));
                                        field.GridFieldName = (gridAtt != null) ? gridAtt.InternalName : null;
                                    }
                                }
                            }
                            else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                            {
                                if (grid.BaseTrn != null)
                                {
                                    Attribute imageAttribute = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                                    if (imageAttribute != null)
                                    {
                                        IGridVariableNode imageVariable = grid.GridVariables.FirstOrDefault(
                                            (v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == imageAttribute.Key));
                                        field.GridFieldName = (imageVariable != null) ? imageVariable.InternalName : null;
                                    }
                                }
                            }

                            // If no image match is found, the first BITMAP item of the grid is
                            // used.
                            if (string.IsNullOrEmpty(field.GridFieldName))
                            {
                                IGridItem imageItem = grid.GridItems.FirstOrDefault(v => v.DataType == eDBType.BITMAP);
                                field.GridFieldName = (imageItem != null) ? imageItem.InternalName : null;
                            }
                        }

                        // The domain preference tries, in order, a grid attribute whose attribute
                        // is based on the domain, a variable based on the domain, and finally any
                        // item with the domain's data type.
                        if (string.IsNullOrEmpty(field.GridFieldName) && variableNode.PreferAttributesBasedOnDomain != null)
                        {
                            // Try to use the domain
                            Domain domain = variableNode.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
                            if (domain != null)
                            {
                                IGridAttributeNode domainAtt = grid.GridAttributes.FirstOrDefault(
                                    (a => (a.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain));
                                field.GridFieldName = (domainAtt != null) ? domainAtt.InternalName : null;

                                if (string.IsNullOrEmpty(field.GridFieldName))
                                {
                                    IGridVariableNode domainVariable = grid.GridVariables.FirstOrDefault(
                                        (v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == variableNode.PreferAttributesBasedOnDomain.ObjKey));
                                    field.GridFieldName = (domainVariable != null) ? domainVariable.InternalName : null;
                                }

                                if (string.IsNullOrEmpty(field.GridFieldName))
                                {
                                    IGridItem domainItem = grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type);
                                    field.GridFieldName = (domainItem != null) ? domainItem.InternalName : null;
                                }
                            }
                        }

                        // The field is added even when no preference matched, in which case its
                        // GridFieldName stays null or empty.
                        AddNewChild(field);
                    }
                }
            }
        }

        /// <summary>
        /// Requires DynamicLayout to be non-null. It returns null when the layout's designer root
        /// is not a LayoutDefinitionRootNode.
        /// </summary>
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            LayoutDefinitionRootNode root = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model as KBModel).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            return root == null ? null : root.GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// This node itself fills the layout slot named "Remove", which matches the action
        /// InternalName looked up in ApplyTransformation and AddControlsToTransformationMap.
        /// </summary>
        public string LayoutSlotName
        {
            get { return "Remove"; }
        }

        public string GetGridControlName()
        {
            // The grid control name is derived from the parent grid, so two summaries under
            // different grids get different names.
            return ((BaseGridNode)this.GetParent<BaseGridNode>()).GetControlNameFromId("SelectedItemsGrid");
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
            // Example: a node whose InternalName is "Summary" yields "Summary_UserRegion".
            return this.InternalName + "_UserRegion";
        }

        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            // Uses the parent's name rather than this node's. Example: parent "Grid1" and layout
            // name "Card" give "Grid1_SelectionSummary_Card".
            return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Ignores slotsInWebForm and returns the SelectionSummaryVariableName of each selected key
        /// item not bound to a field, matching the hidden columns emitted in Grid mode.
        /// </summary>
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            return (from k in ((BaseGridNode)GetParent<BaseGridNode>()).GetSelectedKeyItems()
             where GetChildrenByType<SelectionSummaryFieldNode>().All(
                 (f => f.GetRelatedGridField() != k))
             select k.SelectionSummaryVariableName);
        }

        /// <summary>
        /// Names the invisible controls section after the parent grid's
        /// "SelectedItemsGridInvisibleControlsSection" id.
        /// </summary>
        public string GetInvisibleControlsSectionName()
        {
            return ((BaseGridNode)GetParent<BaseGridNode>()).GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            // Collects the children that implement IDynamicLayoutContentNode and have a non-empty
            // LayoutSlotName, then appends this node, which fills the "Remove" slot, at the end.
            return Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
        }

        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            // Auxiliary variable names are delegated to the parent grid, so they share its naming
            // scheme.
            return ((BaseGridNode)GetParent<BaseGridNode>()).GetVariableNameFromId(id);
        }

        /// <summary>
        /// Returns a new, empty map on each call, so the layout generation in
        /// GetDynamicLayoutAbstractWebForm receives no method renames from this node.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();

            return map;
        }

        /// <summary>
        /// These accessors expose the column-count properties, including any defaults resolved from
        /// the layout, to the layout generator.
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
        /// Finds the layout child named "Remove". For each XML node its
        /// VariableXpathSearchExpression selects, it rewrites the "attribute" value to "&amp;" plus
        /// the parent grid's SelectedItemRemoveAction variable, so the layout's remove action uses
        /// the same variable as the Grid-mode column.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => { return (n.InternalName == "Remove"); });
            if (removeActionNode != null)
            {
                foreach (XmlNode refAtt in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
                {
                    refAtt.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }
        }

        /// <summary>
        /// No changes are made to the HTML form for this node.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        /// <summary>
        /// Maps the layout action's "Action" variable, with an "&amp;" prefix, to the parent grid's
        /// remove action variable. Dictionary.Add throws if that key is already in variableNameMap,
        /// so each map must be filled once per layout.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            DynamicLayoutActionNode removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault((DynamicLayoutActionNode a) => { return (a.InternalName == "Remove"); });
            if (removeActionNode != null)
            {
                variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }

        /// <summary>
        /// Exposes a single designer command, which opens the referenced layout.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
                yield return new CommandOpenLayout();
		}
        /// <summary>
        /// Emits grid load code only in DynamicLayout mode with a layout set. First it adds a
        /// SetEmpty call for the EmptyVariable of each field not related to a grid field. Then it
        /// appends the layout's Load event source, mapped for this node.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.DynamicLayout != null)
            {
                foreach (SelectionSummaryFieldNode f in base.GetChildrenByType<SelectionSummaryFieldNode>().Where((SelectionSummaryFieldNode field) => { return !field.IsRelatedToGridField(); }))
                {
                    sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
                }
                LayoutDefinitionUIElementsNode UIElementsNode = GetUIElementsNode();
                LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)UIElementsNode.FormDesignerPart.RootElement;
                // The Load source is taken from the layout root's standard "Load" event and mapped
                // through the UI elements node's parent root with this node as context.
                string loadCode = (UIElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRoot.GetStandardEventNameSourceFromId("Load"), this);
                // Whitespace-only load code is skipped; otherwise it is framed by start and end
                // marker comments carrying the layout's name, so the inherited block can be found
                // in the generated source.
                if (!string.IsNullOrEmpty(loadCode.Trim()))
                {
                    KBModel model = this.FormDesignerPart.Model as KBModel;
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(model)));
                    sb.AppendLine(loadCode);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(model)));
                }
            }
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
