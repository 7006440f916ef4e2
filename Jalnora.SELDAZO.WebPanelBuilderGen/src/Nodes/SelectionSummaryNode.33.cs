/*
 * Defines the designer node for a grid's selection summary, which renders the selected rows either
 * as a simple grid or through a layout taken from another web panel. GridSummaryRender picks the
 * path. It controls which properties IsVisibleProperty shows, which branch GetAbstractWebForm
 * takes, and whether AppendSelectionSummaryGridLoadCode emits anything. The grid path builds
 * markup through WebLayoutHelper from the parent grid's names, this node's field children and the
 * selected key items. The layout path loads the referenced panel's layout root and hands this node
 * to it as the content provider. UpdateLayoutContent adds one field child for each layout variable
 * slot that has no child yet, and picks a grid field for it by the slot's preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using System.ComponentModel;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{	
		#region Overrides

		/// <summary>
		/// Returns a fixed paging mode; the summary grid has no property that changes it.
		/// </summary>
		public string GetPagingMode()
		{
			return "OnePageAtATime";
		}

		/// <summary>
		/// Returns a fixed scrollbar setting, independent of any property.
		/// </summary>
		public string GetScrollBar()
		{
			return "Grid";
		}

		/// <summary>
		/// Picks the designer icon from the render mode. Any enum value not listed falls back to
		/// "Columns", the same icon as Grid mode.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (GridSummaryRender)
				{
					case GridSummaryRender_Enum.Grid: return "Columns";
					case GridSummaryRender_Enum.DynamicLayout: return "SelectionSummary";
				}
				return "Columns";
			}
		}

		/// <summary>
		/// Returns false for every child, so field children cannot be deleted one by one. They are
		/// only added, by UpdateLayoutContent.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

        #endregion

        #region Properties

        #region Non visible

        /// <summary>
        /// Selects the render mode. The rest of the node branches on it: property visibility,
        /// abstract web form generation, the Remove variable requirement and the load code.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
            set { SetPropertyValue("GridSummaryRender", value); }
        }

        #endregion

        /// <summary>
        /// When unset, the value comes from the designer settings' NoItemsSelectedCaption through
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
        /// Shown only when the parent grid's responsive layout object supports an All tab or an All
        /// textblock (see IsVisibleProperty). Its default comes from the designer settings.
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
        /// Shown only when the parent grid's responsive layout object supports a Selected tab or a
        /// Selected textblock. Its default comes from the designer settings.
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
        /// Shown only in Grid mode. Its default is the "Image_Action" class in the current model.
        /// Its ToString value becomes the class of the remove-action column in
        /// GetGridAbstractWebForm.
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

        #region Dynamic Layout

        /// <summary>
        /// Weak reference to the web panel whose layout is used in DynamicLayout mode. Shown only
        /// in that mode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Weak)]
        [Category("DynamicLayout")]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set 
            { 
                SetPropertyValue("DynamicLayout", value);
                // Setting a layout resets the stored structure version to -1, so no version read
                // from a previously referenced layout stays attached to the new one.
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        /// <summary>
        /// Never shown: IsVisibleProperty always returns false for it. It holds -1 right after
        /// DynamicLayout is assigned.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("")]
        // This property holds the last version that we read from the DynamicLayout
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

        /// <summary>
        /// Column count for extra-small screens. Its default is read from the layout's
        /// "multi_columns_xs" custom property, and it is 1 when that property is missing.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        /// <summary>
        /// Column count for small screens. Its default is read from "multi_columns_sm", and it is 1
        /// when missing.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        /// <summary>
        /// Column count for medium screens. Its default is read from "multi_columns_md", and it is
        /// 1 when missing.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        /// <summary>
        /// Column count for large screens. Its default is read from "multi_columns_lg", and it is 1
        /// when missing.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }
        #endregion

        #endregion

        #region INodeIsVisibleProperty

        /// <summary>
        /// Decides visibility from the current render mode and from the parent grid's layout
        /// object. Any property name not listed in the switch is visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge": 
                // The four column counts and the layout reference share one rule: they are visible
                // only in DynamicLayout mode.
                case "DynamicLayout": return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
                case "RemoveItemActionClass": return GridSummaryRender == GridSummaryRender_Enum.Grid;
                case "LastDynamicLayoutStructureVersionNumber": return false;
                case "AllItemsCaption":
                {
                    // Requires a BaseGridNode ancestor. The layout object is looked up in
                    // LayoutObjectCache by the key of that grid's responsive layout object in the
                    // current model.
                    LayoutObject layoutObj = (LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    return layoutObj.SupportsSelectionSummaryAllTab || layoutObj.SupportsSelectionSummaryAllTextblock;
                }
                case "SelectedItemsCaption":
                {
                    LayoutObject layoutObj = (LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    return layoutObj.SupportsSelectionSummarySelectedTab || layoutObj.SupportsSelectionSummarySelectedTextblock;
                }
            }

            return true;
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true with a value for each property it handles. For any other name it returns
        /// false with value null, which signals that no default is supplied here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "RemoveItemActionClass":
                    // Builds the class against the current model by name each time a default is
                    // requested.
                    value = new ClassType((KBModel)FormDesignerPart.Model, "Image_Action");
                    return true;
                case "SelectedItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
                    return true;
                case "NoItemsSelectedCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
                    return true;
                case "ColumnsExtraSmall":
                    // Each column default reads its own custom property. For example, ColumnsSmall
                    // reads "multi_columns_sm" and ColumnsLarge reads "multi_columns_lg".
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
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
                    return true;
            }
            value = null;
            return false;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Reads a column count from the referenced layout panel's web form XML, and returns 1 when
        /// no layout is set or the value is not found.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                string layoutDefinitionXml = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(layoutDefinitionXml);
                // Takes the first grid element anywhere in the document. Its custom-properties
                // attribute holds a second XML document as text.
                XmlAttribute rootNodeAttribute = doc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (rootNodeAttribute != null)
                {
                    XmlDocument doc2 = new XmlDocument();
                    string columnsExtraSmallDefinition = rootNodeAttribute.Value;
                    doc2.LoadXml(columnsExtraSmallDefinition);
                    // Finds the Name element whose text equals propName, steps up to its Property
                    // parent and parses the sibling Value. For example, Property with Name
                    // multi_columns_md and Value 3 gives 3 for ColumnsMedium.
                    XmlNode node = doc2.SelectSingleNode(@"//Property/Name[text()='" + propName + "']");
                    if (node != null)
                    {
                        return int.Parse(node.ParentNode.SelectSingleNode("./Value").InnerText);
                    }
                }
            }

            // 1 is the default value in case we don't find an associated layout or the associated parameter 
            return 1;
        }
        #endregion    

        #region IAbstractWebFormGenerator Members

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Reads the property once, so the switch works on a single value.
            GridSummaryRender_Enum gridSummaryRender = GridSummaryRender;

            switch (gridSummaryRender)
            {
                case GridSummaryRender_Enum.Grid:
                    return GetGridAbstractWebForm(webFormPart);

                case GridSummaryRender_Enum.DynamicLayout:
                    return GetDynamicLayoutAbstractWebForm(webFormPart);

                default:
                    break;
            }
            // We're never going to be here unless someone adds a GridSummaryRender_Enum value without handling it above
            return null;
        }

        #endregion

        #region Dynamic Layout Generation

        /// <summary>
        /// This method will try to convert a Dynamic Layout to an Grid, so it can be read as an Abstract Web Form 
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns></returns>
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            // first convert it to a grid, and then get the Abstract Web Form from there
            if (DynamicLayout == null)
                return null;

            // Loads the layout panel's designer root from the current model. The cast expects the
            // panel's FormDesignerPart root to be a layout definition root.
            LayoutDefinitionRootNode dynamicLayoutRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

            // The map produced here is always empty (see GetMethodNameTransformationMap), so no
            // method names are renamed.
            Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(dynamicLayoutRootNode);
            // The layout root produces the grid, with this node as the content provider and the
            // current form's root as the web form node.
            return dynamicLayoutRootNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
        }

        #endregion

        #region Grid Generation

        /// <summary>
        /// Builds the grid-mode markup in a fixed order: open grid, remove-action column, one
        /// column group per field child, hidden key columns, close grid. Begin and End must wrap
        /// everything else.
        /// </summary>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            StringBuilder abstractForm = new StringBuilder();

            // A parent that is a GridNode lends its theme. Any other BaseGridNode uses
            // "Grid_WorkWith".
            String GridControlName = (grid is GridNode) ? grid.Theme.ToString() : "Grid_WorkWith";
            // The control name comes from the parent grid's "SelectedItemsGrid" id, the same name
            // GetGridControlName returns.
            abstractForm.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), GridControlName));

            // The remove-action variable comes first, so it is the grid's first column.
            abstractForm.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

            // Each field is a row
            foreach (var fieldNode in GetChildrenByType<SelectionSummaryFieldNode>())
                fieldNode.AppendAbstractGridWebForm(abstractForm, webFormPart);

            // Key items not shown by any field are added as hidden columns
            IEnumerable<IGridItem> keyItems = grid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k));
            // Skips key items that some field child already shows. For example, with keys A and B
            // and one field related to A, only B is added, as a column with ColVisible set to
            // false.
            foreach (IGridItem keyItem in keyItems)
            {
                Dictionary<string, object> columnProperties = new Dictionary<string, object>();
                columnProperties["ColVisible"] = false;
                abstractForm.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(keyItem.SelectionSummaryVariableName, null, null, null, columnProperties));
            }
            abstractForm.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());

            return abstractForm.ToString();
        }

        /// <summary>
        /// Needed so we can decide if the SummaryNode needs the RemoveActionVariable to appear
        /// in the generated Grid 
        /// 
        /// We cannot only check is the Node is Configured in the GridSummaryRender property, because 
        /// we may have selected the DynamicLayout and there may be an action called "Remove"
        /// in the Layout, which means that we need to fill the &DeleteAction variable
        /// </summary>
        /// <returns></returns>
        internal bool RequiresDeleteActionVariable()
        {
            // Grid mode always needs the variable. DynamicLayout mode needs it only when the
            // layout defines an action named "Remove". Any other mode does not.
            return GridSummaryRender == GridSummaryRender_Enum.Grid
                || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
        }

        /// <summary>
        /// Searches the action children of the layout's UI elements node for the internal name
        /// "Remove", with an exact, case-sensitive comparison. Returns false when no layout is
        /// referenced.
        /// </summary>
        private bool LayoutHasRemoveAction()
        {
            if (DynamicLayout != null)
            {
                LayoutDefinitionRootNode root = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
                return root.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
            }
            return false;
        }


        /// <summary>
        /// Adds a field child for each layout variable slot that no existing child maps to. It only
        /// does this in DynamicLayout mode with a layout set. Existing children are never removed
        /// or remapped, so repeated calls only add the slots still missing.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                if (DynamicLayout != null)
                {
                    BaseGridNode grid = GetParent<BaseGridNode>();
                    LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
                    KBModel model = (KBModel)FormDesignerPart.Model;
                    foreach (var variableNode in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
                    {
                        // A slot counts as covered when any field child already has a
                        // LayoutSlotName equal to the variable's internal name.
                        if (GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.LayoutSlotName != variableNode.InternalName))
                        {
                            SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(this, FormDesignerPart);

                            selectionSummaryFieldNode.LayoutSlotName = variableNode.InternalName;

                            // Preferences are tried in order: key, then description, then image,
                            // then domain. Each step after the first two runs only while
                            // GridFieldName is still empty. A field whose preferences all fail is
                            // still added, with an empty GridFieldName.
                            if (variableNode.PreferPrimaryKey)
                                selectionSummaryFieldNode.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
                            else if (variableNode.PreferDescriptionAttribute)
                            {
                                // With a base table, the match is the grid attribute whose key is
                                // the base transaction's description attribute. Without a base
                                // table, the match is a grid variable based on that attribute.
                                if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                                {
                                    if (grid.BaseTrn != null)
                                    {
                                        Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)((TransactionLevel)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root).DescriptionAttribute;
                                        IGridAttributeNode att = grid.GridAttributes.FirstOrDefault(att2 => att2.Attribute.EntityKey == trnDA.Key);
                                        selectionSummaryFieldNode.GridFieldName = att != null ? att.InternalName : null;
                                    }
                                }
                                else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                                {
                                    if (grid.BaseTrn != null)
                                    {
                                        Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)((TransactionLevel)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root).DescriptionAttribute;
                                        IGridVariableNode var = grid.GridVariables.FirstOrDefault(p => p.BasedOn.BasedOn == BasedOnType.Attribute && p.BasedOn.ObjKey == trnDA.Key);
                                        selectionSummaryFieldNode.GridFieldName = var != null ? var.InternalName : null;
                                    }
                                }

                                // If no description match exists, the first grid item with a
                                // character type (CHARACTER, VARCHAR or LONGVARCHAR) is used.
                                if (String.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
                                {
                                    IGridItem item = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR);
                                    selectionSummaryFieldNode.GridFieldName = item != null ? item.InternalName : null;
                                }
                            }

                            // The image preference follows the same two grid-type branches, but
                            // only when the transaction defines an image attribute.
                            if (String.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName) && variableNode.PreferImageAttribute)
                            {
                                if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && grid.BaseTrn != null)
                                {
                                    Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)((TransactionLevel)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root).ImageAttribute;
                                    if (trnIA != null)
                                    {
                                        IGridAttributeNode att = grid.GridAttributes.FirstOrDefault(att2 => att2.Attribute.EntityKey == trnIA.Key);
                                        selectionSummaryFieldNode.GridFieldName = att != null ? att.InternalName : null;
                                    }
                                }
                                else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
                                {
                                    Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)((TransactionLevel)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root).ImageAttribute;
                                    if (trnIA != null)
                                    {
                                        IGridVariableNode var = grid.GridVariables.FirstOrDefault(p => p.BasedOn.BasedOn == BasedOnType.Attribute && p.BasedOn.ObjKey == trnIA.Key);
                                        selectionSummaryFieldNode.GridFieldName = var != null ? var.InternalName : null;
                                    }
                                }

                                // If no image match exists, the first BLOB grid item is used.
                                if (String.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
                                {
                                    IGridItem item = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BLOB);
                                    selectionSummaryFieldNode.GridFieldName = item != null ? item.InternalName : null;
                                }
                            }

                            // The domain preference tries three matches in order: a grid attribute
                            // based on the domain, then a grid variable based on the same domain
                            // key, then the first grid item whose data type equals the domain's
                            // type.
                            if (String.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName) && variableNode.PreferAttributesBasedOnDomain != null)
                            {
                                Domain domain = variableNode.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
                                if (domain != null)
                                {
                                    IGridAttributeNode att = grid.GridAttributes.FirstOrDefault(att2 => (att2.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
                                    selectionSummaryFieldNode.GridFieldName = att != null ? att.InternalName : null;

                                    if (String.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
                                    {
                                        IGridVariableNode var = grid.GridVariables.FirstOrDefault(p => p.BasedOn.BasedOn == BasedOnType.Domain && p.BasedOn.ObjKey == variableNode.PreferAttributesBasedOnDomain.ObjKey);
                                        selectionSummaryFieldNode.GridFieldName = var != null ? var.InternalName : null;
                                    }

                                    if (String.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
                                    {
                                        IGridItem item = grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type);
                                        selectionSummaryFieldNode.GridFieldName = item != null ? item.InternalName : null;
                                    }
                                }
                            }

                            // The new child is added only after its slot and grid field are set.
                            AddNewChild(selectionSummaryFieldNode);
                        }
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the UI elements node of the referenced layout, or null when that panel's root is
        /// not a layout definition root. DynamicLayout must be set before calling.
        /// </summary>
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)
                ?.GetChildByType<LayoutDefinitionUIElementsNode>();
        }
        #endregion

        /// <summary>
        /// Fixed slot name "Remove". It matches the action name that LayoutHasRemoveAction and both
        /// transformation methods look for, and it keeps this node in the list GetContentNodes
        /// returns.
        /// </summary>
        public string LayoutSlotName
        {
            get { return "Remove"; }
        }

        #region IDynamicLayoutContentNode Members

        /// <summary>
        /// The must always be a control called SelectedItemsGrid in the Grid
        /// </summary>
        /// <returns></returns>
        public string GetGridControlName()
        {
            // Uses the same "SelectedItemsGrid" id as the grid path, so both render modes produce
            // the same control name.
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
        }

        /// <summary>
        /// This node has no multirow selection variable, implements a grid, and reports no row
        /// selection and no actions of its own.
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
            // For example, InternalName "SelectionSummary1" gives "SelectionSummary1_UserRegion".
            return InternalName + "_UserRegion";
        }

        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            // Built from the parent's internal name. For example, parent "Grid1" and layout "Card"
            // give "Grid1_SelectionSummary_Card".
            return Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            // No attributes are hidden; the hidden controls are all variables.
            return Enumerable.Empty<string>();
        }

        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            // Uses the same key-item filter as GetGridAbstractWebForm, so both render modes hide
            // the same key variables.
            return GetParent<BaseGridNode>().GetSelectedKeyItems()
                .Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k))
                .Select(k => k.SelectionSummaryVariableName);
        }

        public string GetInvisibleControlsSectionName()
        {
            // The section name comes from the parent grid's naming for the
            // "SelectedItemsGridInvisibleControlsSection" id.
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            // Keeps children that are content nodes with a non-empty slot name, then puts this
            // node last through its "Remove" slot.
            return Children.Where(c => c is IDynamicLayoutContentNode
                && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)
                ).Cast<IDynamicLayoutContentNode>().Append(this);
        }

        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            // Delegates naming to the parent grid, so generated variables follow the grid's
            // naming.
            return GetParent<BaseGridNode>().GetVariableNameFromId(id);
        }

        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            // Always returns a new empty map, whatever layout root is passed.
            Dictionary<string, string> methodNameTransformationMap = new Dictionary<string, string>();

            return methodNameTransformationMap;
        }

        public int GetColumnsExtraSmall()
        {
            // The Get* column methods expose the column properties, including any values filled in
            // from the layout by GetDefaultValue.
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

        public DataSelector GetDataSelector()
        {
            // No data selector and no parameters are supplied for the generated grid.
            return null;
        }

        public string[] GetDataSelectorParameters()
        {
            return null;
        }

        /// <summary>
        /// Points the layout's Remove action variable in the generated grid
        /// to the grid's remove action variable.
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="layoutNode"></param>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Looks only at direct children of the UI elements node for one named "Remove".
            // Without such a child nothing changes.
            LayoutDefinitionActionNode removeAction = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
            if (removeAction != null)
            {
                foreach (XmlNode node in xml.SelectNodes(removeAction.VariableXpathSearchExpression))
                {
                    // Each node matched by the action's XPath gets its "attribute" value set to
                    // "&" plus the grid's remove-action variable name. For example, a name X gives
                    // "&X".
                    node.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            // HTML form transformation is not supported by this node; every call throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            // Looks for the layout's DynamicLayoutActionNode named "Remove" among the UI elements
            // node's children.
            var removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
            if (removeAction != null)
            {
                // Maps the layout action's "Action" variable to the grid's remove-action variable,
                // with the "&" prefix on both. Dictionary.Add throws if the same key was already
                // added to this map.
                variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }

        #endregion

        #region IGetCommands Members

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Offers a single command, which opens the referenced layout.
            yield return new CommandOpenLayout();
        }

        #endregion

        /// <summary>
        /// Appends the load code to sb in DynamicLayout mode only. In Grid mode it appends nothing.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            // if GridsummaryRender == dynamic layout : empties the unrelated fields and appends the code in Layout Load
            if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                // empty the variables of the fields not related to a grid field
                foreach (var field in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
                {
                    // For example, a field whose "EmptyVariable" id maps to X emits the line
                    // "&X.SetEmpty()".
                    sb.AppendLine("&" + field.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
                }

                // generate layout code: Layout_Load()
                LayoutDefinitionUIElementsNode layoutNode = this.GetUIElementsNode();
                // Resolves the layout's root through the UI elements node, so the Load event
                // source comes from that layout.
                LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
                // The layout's Load source is mapped through this node, so names in it are
                // rewritten for the generated grid.
                string layoutLoadCode = (layoutNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRootNode.GetStandardEventNameSourceFromId("Load"), this);
                // Load source that is empty or only whitespace is skipped, so no empty start and
                // end markers are emitted.
                if (!String.IsNullOrEmpty(layoutLoadCode.Trim()))
                {
                    sb.AppendLine();
                    // The inherited code is wrapped in start and end comment lines that name the
                    // layout panel.
                    sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(layoutLoadCode);
                    sb.AppendLine(String.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
                }
            }
        }

        public override int GetHelpPageId() => 21512;
	}
}
