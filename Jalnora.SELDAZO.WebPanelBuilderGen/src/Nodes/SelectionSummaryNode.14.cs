using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Linq;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using System.Text;
using Artech.Architecture.UI.Framework.ToolWindows;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Xml;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using System.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Class used to define the summary of the multiple selection behavior. 
    /// </summary>
    [NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
    {
        #region Methods from IAbstractWebFormGenerator

        /// <summary>
        /// Gets the mode of paging.
        /// </summary>
        /// <returns>The string 'OnePageAtATime'.</returns>
        public string GetPagingMode()
        {
            return "OnePageAtATime";
        }

        /// <summary>
        /// Get the type of scroll bar to apply.
        /// </summary>
        public string GetScrollBar()
        {
            return "Grid";
        }
        #endregion

        /// <summary>
        /// Defines the Icon associated to the node.
        /// </summary>
        public override string ImageName
        {
            get
            {
				// The icon follows the render mode, so the tree shows at a glance which mode is
				// active.
				if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
					return "SelectionSummary";
                return "Columns";
            }
        }

		/// <summary>
		/// Always returns false: the children of this node cannot be deleted.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			// The children mirror layout slots and are created by UpdateLayoutContent, so the
			// designer never lets them be deleted one by one.
			return false;
		}

		/// <summary>
		/// Defines how to configure the selection summary
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

        /// <summary>
        /// Defines the message to show in the selection summary when no items have been selected
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public string NoItemsSelectedCaption
        {
            get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
            set { SetPropertyValue("NoItemsSelectedCaption", value); }
        }

        /// <summary>
        /// Defines in the selectionSumary how to display the all items state
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string AllItemsCaption
        {
            get { return GetPropertyValue<string>("AllItemsCaption"); }
            set { SetPropertyValue("AllItemsCaption", value); }
        }

        /// <summary>
        /// Defines in the selectionSumary how to display the selected items state
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string SelectedItemsCaption
        {
            get { return GetPropertyValue<string>("SelectedItemsCaption"); }
            set { SetPropertyValue("SelectedItemsCaption", value); }
        }

		/// <summary>
		/// Defines the Grid Remove action to be called when the 'x' button in the selected items grid is pressed.
		/// </summary>
		[Category("Grid")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		[Category("DynamicLayout")]
		[KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.WebPanel),
		DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Uses)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Setting the version number to -1 means it matches no stored layout structure
				// version, so the children get rebuilt for the newly chosen layout.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1); //Force an update of the children
			}
		}

		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		#region Responsive Layout

		/// <summary>
		/// Defines the ColumnsExtraSmall property
		/// </summary>
		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		/// <summary>
		/// Defines the ColumnsSmall property
		/// </summary>
		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		/// <summary>
		/// Defines the ColumnsMedium property
		/// </summary>
		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		/// <summary>
		/// Defines the ColumnsLarge property
		/// </summary>
		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}
		#endregion


		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Defines the visibility of the node properties depending on the render mode and on what the grid layout supports.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			LayoutObject layout;
			switch (propertyName)
			{
				case "RemoveItemActionClass":
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "AllItemsCaption":
					// The caption is visible only when the grid's responsive layout can show it,
					// either as a tab or as a text block.
					layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return layout.SupportsSelectionSummaryAllTab || layout.SupportsSelectionSummaryAllTextblock;
				case "SelectedItemsCaption":
					layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return layout.SupportsSelectionSummarySelectedTab || layout.SupportsSelectionSummarySelectedTextblock;
				case "DynamicLayout":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				// This internal counter is never shown in the property grid.
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
			}
			return true;
		} 
		#endregion
        #region INodeGetDefaultValue Members
        /// <summary>
        /// Gets the default values for the value properties.
        /// </summary>
        /// <param name="propertyName">The name of the property to get its default value.</param>
        /// <param name="properties">A <see cref="Artech.Common.Properties.IPropertyBag"/> with which you can obtain any property of the node.</param>
        /// <param name="value">The default value for the property.</param>
        /// <returns>True if the property has a default value, false otherwise.</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "RemoveItemActionClass":
                    // The default remove action uses the class "K2BT_RemoveSelectedItemAction" of
                    // the current model.
                    value = new ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					break;
                case "NoItemsSelectedCaption":
                    // The caption defaults come from the web panel designer settings, so they
                    // follow the settings unless set on the node.
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					break;
                case "AllItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					break;
                case "SelectedItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					break;
				case "ColumnsExtraSmall":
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

		private int GetColumnsForScreenSize(string propName)
		{
			// With no layout chosen, every screen size defaults to one column. The same default
			// applies when the grid or the property is absent.
			if (DynamicLayout == null)
				return 1;
			KBObject theme = DynamicLayout.GetKBObject(FormDesignerPart.Model);
			string themePropertiesXml = (theme.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>()).EditableContent;
			XmlDocument documentToSearch = new XmlDocument();
			documentToSearch.LoadXml(themePropertiesXml);
			// SelectSingleNode returns null when the form has no grid element. In that case
			// no properties are read and the default applies.
			XmlNode gridCustomProperties = documentToSearch.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			if (gridCustomProperties != null)
			{
				string gridCustomPropertiesXml = gridCustomProperties.Value;
				XmlDocument documentToSearchProps = new XmlDocument();
				documentToSearchProps.LoadXml(gridCustomPropertiesXml);
				// The property name is placed directly inside the XPath literal. That only works
				// for names without quotes, like the fixed names passed from GetDefaultValue.
				XmlNode columnsNode = documentToSearchProps.SelectSingleNode("//Property/Name[text()='" + propName + "']");
				if (columnsNode == null)
					return 1;
				// int.Parse throws when the Value text is missing or not an integer. Returning 1
				// here applies only when the property itself is absent.
				return int.Parse(columnsNode.ParentNode.SelectSingleNode("./Value").InnerText);
			}
			return 1;
		}
        #endregion
        #region IAbstractWebFormGenerator Members
		/// <summary>
		/// Generates the abstract web form.
		/// </summary>
		/// <param name="webFormPart">The Web <see cref="Artech.Genexus.Common.Parts.WebFormPart">WebParts</see> of the panel.</param>
		/// <returns>The abstract web form.</returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			GridSummaryRender_Enum renderMode = GridSummaryRender;
			switch (renderMode)
			{
				case GridSummaryRender_Enum.Grid:
					return GetGridAbstractWebForm(webFormPart);
				case GridSummaryRender_Enum.DynamicLayout:
					return GetDynamicLayoutAbstractWebForm(webFormPart);
			}
			// A render mode other than Grid or DynamicLayout produces no web form.
			return null;
		}

		/// <summary>
		/// Generates the abstract web form.
		/// </summary>
		/// <param name="webFormPart">The Web <see cref="Artech.Genexus.Common.Parts.WebFormPart">WebParts</see> of the panel.</param>
		/// <returns>The abstract web form.</returns>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutNode);
			// The method name map is always empty, so layout method names pass through unchanged.
			return layoutNode.GetGridAbstractWebForm(this, (FormDesignerPart.RootElement) as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}
		/// <summary>
        /// Generates the abstract web form.
        /// </summary>
        /// <param name="webFormPart">The Web <see cref="Artech.Genexus.Common.Parts.WebFormPart">WebParts</see> of the panel.</param>
        /// <returns>The abstract web form.</returns>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
			BaseGridNode grid = GetParent<BaseGridNode>();
            StringBuilder sb = new StringBuilder();
			// Only a GridNode provides its own theme. Other grid kinds always use "Grid_WorkWith".
			string theme = (grid is GridNode) ? grid.Theme.ToString() : "Grid_WorkWith";
			
			sb.Append(WebLayoutHelper.BeginSimpleGrid((string)grid.GetControlNameFromId("SelectedItemsGrid"), theme));
			sb.Append(WebLayoutHelper.SimpleGridVariable((string)grid.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>())
            {
				field.AppendAbstractGridWebForm(sb, webFormPart);
            }

			// Selected key items that no summary field shows are still emitted as hidden columns,
			// so every key value of the selected rows stays in the grid.
			var selectedKeyItems = grid.GetSelectedKeyItems()
					.Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => (IGridItem)(f.GetRelatedGridField()) != k));

			foreach (var k in selectedKeyItems)
			{
				Dictionary<string, object> variableProperties = new Dictionary<string, object>(); 
				variableProperties["ColVisible"] = false;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, variableProperties));
			}

			sb.Append(WebLayoutHelper.EndSimpleGrid());

			return sb.ToString();
        }


		/// <summary>
		/// Determines whether the delete action variable is required.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			// The Grid mode always has the remove column. A layout needs the variable only when it
			// defines an action named "Remove".
			return GridSummaryRender == GridSummaryRender_Enum.Grid || 
				GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction();
		}

		/// <summary>
		/// Determines if the associated layout has remove action or not
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			// Check whether the contained layout has a remove action or not
			if (DynamicLayout != null)
			return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");

			return false;
		}

		/// <summary>
		/// Adds a field node for every variable of the layout that has no field yet, relating it to a field of the grid.
		/// </summary> 
		internal void UpdateLayoutContent()
		{
			// Field nodes only apply to a selected layout in DynamicLayout mode. Otherwise the
			// children are left untouched.
			if (this.GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
				return;

			BaseGridNode grid = GetParent<BaseGridNode>();

			LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetUIElementsNode();

			KBModel model = FormDesignerPart.Model;

			foreach (var lv in layoutDefinitionUIElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// Layout variables that already have a field node with the same slot name are
				// skipped, so repeated calls never add a second field for one slot.
				if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != lv.InternalName))
					continue;

				SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, FormDesignerPart);
				field.LayoutSlotName = lv.InternalName;

				if (lv.PreferPrimaryKey)
				{
					// The first selected key item of the grid fills a primary-key slot. First()
					// throws if the grid has no selected key items.
					field.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
				}
				else if (lv.PreferDescriptionAttribute)
				{
					if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							IGridAttributeNode gridAtt = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key);
							field.GridFieldName = gridAtt != null ? gridAtt.InternalName : null;
						}
					}
					else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							IGridVariableNode gridVar = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDA.Key);
							field.GridFieldName = gridVar != null ? gridVar.InternalName : null;
						}
					}
					// If no description attribute was matched in the grid, the first
					// character-typed item (CHARACTER, VARCHAR or LONGVARCHAR) is used instead. If
					// there is none, the field stays without a grid field.
					if (string.IsNullOrEmpty(field.GridFieldName))
					{
						IGridItem gridItem = grid.GridItems.
							FirstOrDefault(a => a.DataType == Genexus.Common.eDBType.CHARACTER ||
									  a.DataType == Genexus.Common.eDBType.VARCHAR ||
									  a.DataType == Genexus.Common.eDBType.LONGVARCHAR);
						field.GridFieldName = gridItem != null ? gridItem.InternalName : null;
					}
				}

				// Each later preference is tried only while no grid field has been matched yet. So
				// a slot that prefers both a description and an image gets the description match
				// when one exists.
				if (string.IsNullOrEmpty(field.GridFieldName) && lv.PreferImageAttribute)
				{
					if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && grid.BaseTrn != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
						if (trnIA != null)
						{
							IGridAttributeNode gridAtt = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key);
							field.GridFieldName = gridAtt != null ? gridAtt.InternalName : null;
						}
					}
					else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
						if (trnIA != null)
						{
							IGridVariableNode gridVar = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnIA.Key);
							field.GridFieldName = gridVar != null ? gridVar.InternalName : null;
						}
					}
					// If the image attribute is not in the grid, the first BITMAP item is used
					// instead.
					if (string.IsNullOrEmpty(field.GridFieldName))
					{
						IGridItem gridItem = grid.GridItems.FirstOrDefault(a => a.DataType == Genexus.Common.eDBType.BITMAP);
						field.GridFieldName = gridItem != null ? gridItem.InternalName : null;
					}
				}

				// A domain match is tried in this order: grid attributes based on the domain, then
				// grid variables based on it, then any grid item with the domain's data type.
				if (string.IsNullOrEmpty(field.GridFieldName) && lv.PreferAttributesBasedOnDomain != null)
				{
					Domain domain = lv.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
					if (domain != null)
					{
						IGridAttributeNode gridAtt = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
						field.GridFieldName = gridAtt != null ? gridAtt.InternalName : null;
						if (string.IsNullOrEmpty(field.GridFieldName))
						{
							IGridVariableNode gridVar = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == lv.PreferAttributesBasedOnDomain.ObjKey);
							field.GridFieldName = gridVar != null ? gridVar.InternalName : null;
						}
						if (string.IsNullOrEmpty(field.GridFieldName))
						{
							IGridItem gridItemDomain = grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type);
							field.GridFieldName = gridItemDomain != null ? gridItemDomain.InternalName : null;
						}
					}
				}

				// The field is added even when no grid field was found, leaving GridFieldName null
				// or empty. Load code later handles such fields through their empty variable.
				this.AddNewChild(field);
			}

		}


		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			return layoutDefinitionRootNode?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout)
				return;

			// Fields with no related grid field are bound to an empty variable. It is cleared on
			// every load so no stale value is shown.
			foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
			{
				sb.AppendLine("&" + field.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
			}

			LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetUIElementsNode();
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)layoutDefinitionUIElementsNode.FormDesignerPart.RootElement;
			// The layout's Load event source is mapped to this node's names, then copied between
			// marker comments. It is copied only when it is not blank.
			string eventCode = (string)(layoutDefinitionUIElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinitionRootNode.GetStandardEventNameSourceFromId("Load"), this);

			// Trim throws if GetMappedSource returns null, so the mapped source is expected to be
			// a string.
			if (!string.IsNullOrEmpty(eventCode.Trim()))
			{
				sb.AppendLine();
				sb.AppendLine("//+ Code inherited form layout " + DynamicLayout.GetName(FormDesignerPart.Model) + " start");
				sb.AppendLine(eventCode);
				sb.AppendLine("//- Code inherited form layout " + DynamicLayout.GetName(FormDesignerPart.Model) + " end");
			}
		}



		#endregion

		#region ILayoutContent
		/// <summary>
		/// Implementaton for <seealso cref="ILayoutContent.LayoutSlotName"/>
		/// </summary>
		public string LayoutSlotName
		{
			// This node fills the layout slot named "Remove". That is the same name the remove
			// action is looked up by in the transformations below.
			get { return "Remove"; }
		}
		#endregion


		#region IDynamicLayoutContentNode

		/// <summary>
		/// Gets the grid name.
		/// </summary>
		public string GetGridControlName()
		{
			return (string)(this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid"));
		}

		/// <summary>
		/// Gets the name of the IsSelected variable, when using multi select export its selected items
		/// </summary>
		public string GetMultirowIsSelectedVariableName()
		{
			return null;
		}

		/// <summary>
		/// Gets if the control implements the grid functionality.
		/// Usually you will return true in this method, but if you don't implement by yourself the scrolling all the places where the 
		/// DynamicLayoutContentAttribute appear then you have to return false.
		/// </summary>
		/// <returns>True if the node implements the grid code, false otherwise</returns>
		public bool ImplementsGrid()
		{
			return true;
		}
		/// <summary>
		/// Gets if the control has row selection, this for example would be true for the Grid but false for a Group when the internal grid has the option to display the selection column.
		/// This controls the name of the control which the Grid should refresh after removing records.
		/// </summary>
		/// <returns>True if the node has row selection, false otherwise</returns>
		public bool HasRowSelection()
		{
			return false;
		}
		/// <summary>
		/// Returns whether the uses actions or only visible attributes
		/// </summary>
		public bool HasActions()
		{
			return false;
		}
		/// <summary>
		/// Gets the user regions for the explicit magic.
		/// </summary>
		public string GetUserRegionControlName()
		{
			return (string)(this.InternalName + "_UserRegion");
		}
		/// <summary>
		/// Gets the name of the control in the generated panel.
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return (string)(this.Parent.InternalName + "_SelectionSummary_"+ layoutName);
		}
		/// <summary>
		/// Gets the name of the auxiliar variable in the generated panel, depending
		/// on the id of the variable
		/// </summary>
		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			// Auxiliary variables are named by the parent grid, so they stay unique among the
			// grid's variables.
			return (string)(this.GetParent<BaseGridNode>().GetVariableNameFromId(id));
		}
		/// <summary>
		/// Gets the invisible attributes to generate in the panel.
		/// </summary>
		/// <param name="slotsInWebForm">The slots in web forms.</param>
		/// <returns>The names of the attributes.</returns>
		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}
		/// <summary>
		/// Gets the invisible variables to generate in the panel.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			// The rule here matches the hidden key columns of the simple grid: keys that no
			// summary field shows become invisible variables.
			var selectedKeyItems = this.GetParent<BaseGridNode>().GetSelectedKeyItems()
					.Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => (IGridItem)f.GetRelatedGridField() != k));
			return selectedKeyItems.Select(a => a.SelectionSummaryVariableName);
		}

        /// <summary>
        /// Gets the name of the invisible controls section where the children invisible controls should be generated.
        /// </summary>
        public string GetInvisibleControlsSectionName()
        {
            string controlName = (string)(this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection"));
            return controlName;
        }

        /// <summary>
        /// Gets the child nodes to generate on the Panel.
        /// </summary>
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            // Only children that fill a named slot take part, plus this node itself for the
            // "Remove" slot.
            return Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
        }
        #endregion

        /// <summary>
        /// Returns the transformation map between methods in the gxfile and methods in the panel.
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
		/// Applies transformation to abstract grid (to add method calls, variables, etc.)
		/// </summary>
		/// <param name="xml">The XmlNode with the abstract grid</param>
		/// <param name="layoutNode">The layout node.</param>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Every control bound to the layout's Remove action is rebound to the grid's remove
			// action variable. A layout without that action is left as it is.
			LayoutDefinitionActionNode layoutDefinitionActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");

			if (layoutDefinitionActionNode == null) return;

			foreach (XmlNode node in xml.SelectNodes(layoutDefinitionActionNode.VariableXpathSearchExpression))
				{
				node.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction") ;
				}
		}

		/// <summary>
		/// Not supported by this node.
		/// </summary>
		/// <param name="htmlForm">The xml node with the HTML form of the grid.</param>
		/// <param name="layoutNode">The layout node.</param>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// This node always throws here, so callers must not ask it to transform an HTML form.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Adds the controls to transformation map.
		/// </summary>
		/// <param name="layoutNode">The layout node.</param>
		/// <param name="controlNameMap">The control name map.</param>
		/// <param name="variableNameMap">The variable name map.</param>
		/// <param name="varAsControlNameMap">The variable as control name map.</param>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var layoutDefinitionActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a =>a.InternalName == "Remove");

			// Dictionary.Add throws if the map already holds the layout's action variable name.
			if (layoutDefinitionActionNode != null)
			variableNameMap.Add("&" + layoutDefinitionActionNode.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
		}

		/// <summary>
		/// Gets the commands available for this node.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
