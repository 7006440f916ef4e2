/*
 * Defines a designer node that summarizes the rows selected in its parent grid. It renders either
 * as a simple grid or through the web panel named in DynamicLayout, and GridSummaryRender decides
 * which path GetAbstractWebForm, the visibility rules, RequiresDeleteActionVariable and the load
 * code take. In Grid mode the form is built here from the child field nodes plus hidden columns
 * for uncovered key items. In DynamicLayout mode the layout's root node builds the form with this
 * node passed in, and the layout-content methods rename the layout's Remove action to the grid's
 * SelectedItemRemoveAction variable. UpdateLayoutContent fills layout variable slots with child
 * field nodes, and the column defaults are read from the layout's grid custom properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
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
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes{

	[NodeDefinitionAttribute("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, ICanDeleteChildNode
    {
        /// <summary>
        /// Constant paging mode for the summary grid; no property changes it.
        /// </summary>
        public string GetPagingMode()
        {
            return "OnePageAtATime";
        }

        /// <summary>
        /// Constant scroll bar setting, likewise fixed.
        /// </summary>
        public string GetScrollBar()
        {
            return "Grid";
        }

        /// <summary>
        /// The icon follows the render mode: "SelectionSummary" for DynamicLayout, "Columns" for
        /// Grid and any other value.
        /// </summary>
        public override string ImageName{
			get
			{
				if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
					return "SelectionSummary";
				return "Columns";
			}
		}

		/// <summary>
		/// Chooses between the Grid and DynamicLayout render paths; most visibility rules, form
		/// generation, RequiresDeleteActionVariable and the load code branch on it.
		/// </summary>
		[NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
            set{ SetPropertyValue("GridSummaryRender", value); }
        }

        /// <summary>
        /// Its default comes from WebPanelDesignerSettings through GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption {
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set{ SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Visible only when the parent grid's layout object supports an all-items tab or textblock
		/// (see IsVisibleProperty); the default comes from the designer settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string AllItemsCaption {
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set{ SetPropertyValue("AllItemsCaption", value); }
		}

		/// <summary>
		/// Visible only when the parent grid's layout object supports a selected-items tab or
		/// textblock; the default comes from the designer settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string SelectedItemsCaption {
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set{ SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// Shown only in Grid mode, where it becomes the class of the remove action column; it
		/// defaults to K2BT_RemoveSelectedItemAction.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
            set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		/// <summary>
		/// Web panel whose form designer root element the methods below cast to
		/// LayoutDefinitionRootNode, so in DynamicLayout mode it is expected to be such a panel.
		/// Column defaults, UI elements and Load code are all read from it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Hard)]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            // Setting a new reference also writes -1 to LastDynamicLayoutStructureVersionNumber,
            // so the version recorded for the previous layout is not carried over to the new one.
            set {
                SetPropertyValue("DynamicLayout", value);
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        /// <summary>
        /// Never shown, because IsVisibleProperty returns false for it; it holds a structure
        /// version number that is reset to -1 whenever DynamicLayout is assigned.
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
        /// Column count for extra small screens in DynamicLayout mode; its default is read from the
        /// layout's multi_columns_xs custom property, or 1 when none is found.
        /// </summary>
        [NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall {
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set{ SetPropertyValue("ColumnsExtraSmall", value); }
		}

		/// <summary>
		/// Same as above for small screens, read from multi_columns_sm.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall {
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set{ SetPropertyValue("ColumnsSmall", value); }
		}

		/// <summary>
		/// Same for medium screens, read from multi_columns_md.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium {
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set{ SetPropertyValue("ColumnsMedium", value); }
		}

		/// <summary>
		/// Same for large screens, read from multi_columns_lg.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge {
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set{ SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Answers per property name, and names not listed, such as GridSummaryRender and
		/// NoItemsSelectedCaption, stay visible. Column counts and DynamicLayout show only in
		/// DynamicLayout mode, and RemoveItemActionClass only in Grid mode.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "RemoveItemActionClass":
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;
                case "ColumnsSmall":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
                case "AllItemsCaption":
                    {
                        // Looks up the parent grid's responsive layout object in the cache, which
                        // requires a BaseGridNode ancestor with ResponsiveLayoutObject set.
                        var layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
                    }
                case "SelectedItemsCaption":
                    {
                        var layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
                    }
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
                case "ColumnsMedium":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
                case "ColumnsLarge":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
                case "ColumnsExtraSmall":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
                case "DynamicLayout":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
            }
            return true;
        }


        /// <summary>
        /// Returns true with a value for the three captions, the remove class and the four column
        /// counts. For any other name it returns false with null, so the caller keeps its own
        /// default. Column defaults reparse the layout XML on every call.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "NoItemsSelectedCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
                    return true;
                case "SelectedItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
                    return true;
                case "AllItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
                    return true;
                case "RemoveItemActionClass":
                    // A new ClassType for the named class in the current model is built on each
                    // call.
                    value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
                    return true;
                case "ColumnsMedium":
                    value = GetColumnsForScreenSize("multi_columns_md");
                    return true;
                case "ColumnsLarge":
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    return true;
                case "ColumnsExtraSmall":
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    return true;
                case "ColumnsSmall":
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    return true;
            }
            value = null;
            return false;
        }

		/// <summary>
		/// Reads the layout web form's XML and takes the PATTERN_ELEMENT_CUSTOM_PROPERTIES
		/// attribute of its grid element, whose value is itself an XML document. It returns the
		/// Value beside the Property whose Name equals propName. For example, a Property with Name
		/// multi_columns_md and Value 3 gives ColumnsMedium a default of 3. Returns 1 when no
		/// layout is set, the attribute is absent or no Property matches.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
            if (DynamicLayout != null)
            {
                string xml = ((WebFormPart)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>()).EditableContent;
                XmlDocument gridXml = new XmlDocument();
                gridXml.LoadXml(xml);
                // "//grid" picks the first grid element anywhere in the form; only that element's
                // attribute is checked.
                XmlAttribute customPropertiesAttribute = gridXml.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customPropertiesAttribute != null)
                {
                    XmlDocument customPropertiesXml = new XmlDocument();
                    customPropertiesXml.LoadXml(customPropertiesAttribute.Value);
                    // propName is placed inside a single-quoted XPath literal, so it must not
                    // contain a single quote.
                    XmlNode customPropertyNode = customPropertiesXml.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                    if (customPropertyNode != null)
                    {
                        // int.Parse throws on text that is not an integer, so the custom
                        // property's Value must hold a plain number.
                        return int.Parse(customPropertyNode.ParentNode.SelectSingleNode("./Value").InnerText);
                    }
                }
            }
            return 1;
        }

		/// <summary>
		/// Dispatches on the render mode read once here; any value other than Grid or DynamicLayout
		/// yields null.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
            GridSummaryRender_Enum gridSummaryRender = GridSummaryRender;

            if (gridSummaryRender == GridSummaryRender_Enum.Grid)
                return GetGridAbstractWebForm(webFormPart);
            if (gridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
                return GetDynamicLayoutAbstractWebForm(webFormPart);

			return null;
		}

        /// <summary>
        /// Loads the layout panel's root node and has it build the grid form, passing this node,
        /// the designer's root WebFormNode and an empty name map. DynamicLayout must be set, since
        /// it is dereferenced without a check.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
            Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutRootNode);
            return layoutRootNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap); 
        }

        /// <summary>
        /// Builds a simple grid named after the parent's SelectedItemsGrid control. It adds, in
        /// order, the header, the remove action variable column, one column per child field node, a
        /// hidden column for every selected key item no child field shows, and the footer.
        /// </summary>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            StringBuilder sb = new StringBuilder();
            // Only a GridNode parent supplies its theme as the grid type; other BaseGridNode kinds
            // get "Grid_WorkWith".
            string gridType = gridNode is GridNode ? gridNode.Theme.ToString() : "Grid_WorkWith";
            string gridHeader = WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), gridType);
            sb.Append(gridHeader);
            string removeActionStr = WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty);
            sb.Append(removeActionStr);

            foreach (var f in base.GetChildrenByType<SelectionSummaryFieldNode>())
                f.AppendAbstractGridWebForm(sb, webFormPart);

            // Selected key items stay in the form even when not displayed, so each one not covered
            // by a field gets a ColVisible=false column. GetInvisibleVariables uses the same
            // filter, and the two must stay in step.
            foreach (var k in gridNode.GetSelectedKeyItems().Where(k => base.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k )))
            { 
                Dictionary<string, object> customProperties = new Dictionary<string, object>();
                customProperties["ColVisible"] = false;
                string row = WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, customProperties);
                sb.AppendLine(row);
            }
            string gridFooter = WebLayoutHelper.EndSimpleGrid();
            sb.Append(gridFooter);

            return sb.ToString();
        }

        /// <summary>
        /// True in Grid mode; in DynamicLayout mode only when the layout defines a Remove action;
        /// false for any other mode.
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
        }

		private bool LayoutHasRemoveAction()
        {
            // With no layout set there is no Remove action to look for.
            if (DynamicLayout != null)
            {
                var layoutRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
                var template = layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
                // Expects the layout root to have a UI elements child, and matches actions by the
                // internal name "Remove", the same name this node returns as LayoutSlotName.
                return template.GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
            }
            return false;
        }

        /// <summary>
        /// Works only in DynamicLayout mode with a layout set. It adds a SelectionSummaryFieldNode
        /// for each layout variable whose slot no child field fills yet, so existing fields keep
        /// their choices and repeated calls add no duplicates. Each new field's GridFieldName is
        /// chosen from the variable's preferences in this order: primary key, description, image,
        /// domain. A later step runs only while the name is still empty.
        /// </summary>
        internal void UpdateLayoutContent()
		{
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
            {
                BaseGridNode gridNode = base.GetParent<BaseGridNode>();
                LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
                KBModel model = FormDesignerPart.Model;

                foreach (LayoutDefinitionVariableNode layoutVariable in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
                {
                    // Skips this slot when some child already carries its LayoutSlotName.
                    if (!base.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutVariable.InternalName))
                        continue;

                    SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, FormDesignerPart);
                    f.LayoutSlotName = layoutVariable.InternalName;

                    #region Description
                    if (layoutVariable.PreferPrimaryKey)
                    {
                        // First throws when the grid has no selected key items, so a
                        // PreferPrimaryKey slot needs at least one.
                        f.GridFieldName = gridNode.GetSelectedKeyItems().First().InternalName;
                    }
                    else if (layoutVariable.PreferDescriptionAttribute)
                    {
                        // WithBaseTable grids look for the transaction's description attribute
                        // among the grid attributes; WithoutBaseTable grids look for a grid
                        // variable based on that attribute.
                        if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (gridNode.BaseTrn != null)
                            {
                                Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.DescriptionAttribute;
                                IGridAttributeNode gridAttribute = trnDA != null ? gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key) : null;
                                f.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
                            }
                        }
                        else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            if (gridNode.BaseTrn != null)
                            {
                                Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.DescriptionAttribute;
                                IGridVariableNode gridVariable = trnDA != null ? gridNode.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute && var.BasedOn.ObjKey == trnDA.Key) : null;
                                f.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
                            }
                        }
                        // When no description match exists, the first grid item of character,
                        // varchar or long varchar type is used.
                        if (string.IsNullOrEmpty(f.GridFieldName))
                        {
                            IGridItem textItem = gridNode.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR);
                            f.GridFieldName = textItem != null ? textItem.InternalName : null;
                        }
                    }
                    #endregion

                    #region Image
                    // Runs only while no name has been chosen, repeating the description lookup
                    // with the transaction's image attribute.
                    if (string.IsNullOrEmpty(f.GridFieldName) && layoutVariable.PreferImageAttribute)
                    {
                        if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (gridNode.BaseTrn != null)
                            {
                                Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.ImageAttribute;
                                if (trnIA != null)
                                {
                                    IGridAttributeNode gridAttribute = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key);
                                    f.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
                                }
                            }
                        }
                        else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                        {
                            if (gridNode.BaseTrn != null)
                            {
                                Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.ImageAttribute;
                                if (trnIA != null)
                                {
                                    IGridVariableNode gridVariable = gridNode.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute && var.BasedOn.ObjKey == trnIA.Key);
                                    f.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
                                }
                            }
                        }
                        // When no image match exists, the first bitmap grid item is used.
                        if (string.IsNullOrEmpty(f.GridFieldName))
                        {
                            IGridItem imageItem = gridNode.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP);
                            f.GridFieldName = imageItem != null ? imageItem.InternalName : null;
                        }
                    }
                    #endregion

                    #region Domain
                    // Three lookups, each tried only while the name is still empty. The first is a
                    // grid attribute whose domain is the preferred one, the second a grid variable
                    // based on that domain, and the last any grid item whose data type equals the
                    // domain's type.
                    if (string.IsNullOrEmpty(f.GridFieldName) && layoutVariable.PreferAttributesBasedOnDomain != null)
                    {
                        Jalnora.Genexus.Common.Objects.Domain domain = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Domain;
                        if (domain != null)
                        {
                            IGridAttributeNode gridAttribute = gridNode.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
                            f.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;

                            IGridVariableNode gridVariable = string.IsNullOrEmpty(f.GridFieldName) ? gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Domain && v.BasedOn.ObjKey == layoutVariable.PreferAttributesBasedOnDomain.ObjKey) : null;
                            f.GridFieldName = string.IsNullOrEmpty(f.GridFieldName) ? (gridVariable != null ? gridVariable.InternalName : null) : f.GridFieldName;

                            IGridItem gridItem = string.IsNullOrEmpty(f.GridFieldName) ? gridNode.GridItems.FirstOrDefault(v => v.DataType == domain.Type) : null;
                            f.GridFieldName = string.IsNullOrEmpty(f.GridFieldName) ? (gridItem != null ? gridItem.InternalName : null) : f.GridFieldName;
                        }
                    }
                    #endregion

                    // The field is added even when nothing matched, leaving GridFieldName null.
                    AddNewChild(f);
                }
            }
		}
		
		/// <summary>
		/// Returns null when the layout's root element is not a LayoutDefinitionRootNode;
		/// DynamicLayout itself must be non-null.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
            return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// This node fills the layout slot named "Remove" itself, which is why GetContentNodes
        /// lists it after its children.
        /// </summary>
        public string LayoutSlotName
		{
			get { return "Remove"; }
		}
		
		/// <summary>
		/// Uses the same SelectedItemsGrid control name as the Grid mode header, so both modes name
		/// the grid alike.
		/// </summary>
		public string GetGridControlName(){
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}
		
		public string GetMultirowIsSelectedVariableName()
        {
            return null;
        }

        /// <summary>
        /// Reports a grid with no row selection, no actions and no multirow selected variable.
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
		/// For example, InternalName "Summary1" gives "Summary1_UserRegion".
		/// </summary>
		public string GetUserRegionControlName()
		{
			return InternalName + "_UserRegion";
		}

		/// <summary>
		/// Built from the parent node's name; for example, parent "Grid1" and layout "Main" give
		/// "Grid1_SelectionSummary_Main".
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Returns the selection summary variable names of selected key items that no child field
		/// shows, with the same filter as the hidden columns in GetGridAbstractWebForm.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => base.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Child nodes that are layout content with a non-empty slot name come first, followed by
		/// this node for the Remove slot.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return Children.Where(c => c is IDynamicLayoutContentNode && !String.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Cast<IDynamicLayoutContentNode>().Append(this);
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		/// <summary>
		/// No method names are renamed for this content, so callers get an empty map.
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
        /// No data selector, unique setting or selector parameters apply to the summary grid.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.DataSelector GetDataSelector()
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
        /// Rebinds each XML node matched by the Remove action's variable search expression: its
        /// "attribute" value becomes "&amp;" plus the parent grid's SelectedItemRemoveAction
        /// variable. Nothing changes when the layout has no Remove child.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
            LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");

            if (removeActionNode != null)
                foreach (XmlNode node in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
					node.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
		}

        /// <summary>
        /// Nothing in the HTML form needs changing for this content.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the layout Remove action's Action variable to the grid's SelectedItemRemoveAction
		/// variable, both written with "&amp;". Dictionary.Add throws if that key is already in the
		/// map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
            DynamicLayoutActionNode removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");

            if (removeActionNode != null)
            {
                variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"),
                                    "&" + base.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
		}

		/// <summary>
		/// The single command offered opens the layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
            yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Refuses deletion of every child; field nodes are added by UpdateLayoutContent instead.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Works only in DynamicLayout mode. It first emits a SetEmpty call for each child field
		/// not tied to a grid field. It then appends the layout's Load event source as mapped for
		/// this node, wrapped in start and end marker comments naming the layout.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (SelectionSummaryFieldNode sf in base.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
					sb.AppendLine("&" + sf.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetUIElementsNode();

				// The root node is taken from the UI elements node's own designer part, while the
				// mapped source comes from its parent cast to LayoutDefinitionRootNode.
				var layoutRootNode = (LayoutDefinitionRootNode)layoutDefinitionUIElementsNode.FormDesignerPart.RootElement;
				var parent = layoutDefinitionUIElementsNode.Parent as LayoutDefinitionRootNode;
				string standardEventNameSourceFromId = layoutRootNode.GetStandardEventNameSourceFromId("Load");
                string code = parent.GetMappedSource(standardEventNameSourceFromId, this);

                // Trim makes source that is only whitespace count as empty, so nothing is appended
                // for it.
                if (!string.IsNullOrEmpty(code.Trim()))
                {
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(code);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(FormDesignerPart.Model)));
                }
			}
		}

		/// <summary>
		/// Constant help page identifier for this node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
