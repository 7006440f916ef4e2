/*
 * A designer node that summarizes the rows selected in its parent grid, drawn either as a plain
 * grid or through a referenced layout web panel, as GridSummaryRender chooses. In Grid mode
 * GetGridAbstractWebForm writes a simple grid: a remove-action column, the columns of the child
 * field nodes, and hidden columns for selected key items that no child covers. In DynamicLayout
 * mode the layout panel's definition builds the form, UpdateLayoutContent adds a child field for
 * each layout variable not yet bound, and the transformation methods point the layout's Remove
 * action at the grid's remove variable. IsVisibleProperty and GetDefaultValue decide which
 * properties show and what their defaults are, reading the parent grid's layout object, the
 * designer settings or the layout panel's form XML.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using System.Xml;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.CustomTypes;


	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode:BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, LayoutNodes.ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		public string GetPagingMode( )
		{
			return "OnePageAtATime";
		}

		public string GetScrollBar( )
		{
			return "Grid";
		}

		/// <summary>
		/// The icon follows the render mode: DynamicLayout gets the node's own icon, and Grid or
		/// any other value gets the columns icon.
		/// </summary>
		public override string ImageName
		{
			get
			{
				if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
					return "SelectionSummary";
				else
					return "Columns";
			}
		}

		/// <summary>
		/// Refuses to delete every child, whatever the node.
		/// </summary>
		public bool CanDeleteChild( BaseDesignerNode child )
		{
			return false;

		}

		/// <summary>
		/// Chooses between Grid and DynamicLayout. Property visibility, the form generator and the
		/// load-code writer all branch on it.
		/// </summary>
		[NodePropertyDefinition()]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>( "GridSummaryRender" );}
			set { SetPropertyValue( "GridSummaryRender", value );}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>( "NoItemsSelectedCaption" );}
			set { SetPropertyValue( "NoItemsSelectedCaption", value );}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>( "AllItemsCaption" );}
			set { SetPropertyValue( "AllItemsCaption", value );}
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>( "SelectedItemsCaption" );}
			set { SetPropertyValue( "SelectedItemsCaption", value );}
		}

		[NodePropertyDefinition()]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>( "RemoveItemActionClass" );}
			set { SetPropertyValue( "RemoveItemActionClass", value );}
		}

		[NodePropertyDefinition()]
		[Category("DynamicLayout")]
		[KBObjectReferenceSettings( typeof(WebPanel),DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Hard)]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>( "DynamicLayout" );}
			set
			{
				// Every assignment, even of the same reference, also resets the stored structure
				// version to -1, so the number kept for an earlier layout is not carried over.
				SetPropertyValue( "DynamicLayout", value );
				SetPropertyValue( "LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Always hidden, because IsVisibleProperty returns false for this name.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>( "LastDynamicLayoutStructureVersionNumber" );}
			set { SetPropertyValue( "LastDynamicLayoutStructureVersionNumber", value );}
		}

		/// <summary>
		/// The four column counts get their defaults from GetColumnsForScreenSize, which reads the
		/// chosen layout panel. They are shown only in DynamicLayout mode.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>( "ColumnsExtraSmall" );}
			set { SetPropertyValue( "ColumnsExtraSmall", value );}
		}

		[NodePropertyDefinition()]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>( "ColumnsSmall" );}
			set { SetPropertyValue( "ColumnsSmall", value );}
		}

		[NodePropertyDefinition()]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>( "ColumnsMedium" );}
			set { SetPropertyValue( "ColumnsMedium", value );}
		}

		[NodePropertyDefinition()]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>( "ColumnsLarge" );}
			set { SetPropertyValue( "ColumnsLarge", value );}
		}

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// DynamicLayout and the four column counts show only in DynamicLayout mode,
		/// RemoveItemActionClass only in Grid mode, and the stored version number never. The two
		/// captions depend on the parent grid's layout object. Any name not listed here is visible.
		/// </summary>
		public bool IsVisibleProperty( string propertyName, IPropertyBag propertyBag )
		{
			switch (propertyName)
			{
				case "DynamicLayout":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsExtraSmall":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "SelectedItemsCaption":
					{
						// Needs a parent BaseGridNode with a ResponsiveLayoutObject. The caption
						// shows when that layout supports either a selected-items tab or a
						// selected-items textblock.
						LayoutObject layoutObject = (LayoutObject) LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel) this.FormDesignerPart.Model);
						if (layoutObject.SupportsSelectionSummarySelectedTab)
							return true;
						return layoutObject.SupportsSelectionSummarySelectedTextblock;
					}
				case "AllItemsCaption":
					{
						// Same rule as above for the all-items caption, using the all-items tab or
						// textblock support.
						LayoutObject layoutObject = (LayoutObject) LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel) this.FormDesignerPart.Model);
						if (layoutObject.SupportsSelectionSummaryAllTab)
							return true;
						return layoutObject.SupportsSelectionSummaryAllTextblock;
					}
				case "ColumnsMedium":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsSmall":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsLarge":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "RemoveItemActionClass":
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
			}
			return true;
		}

		#endregion
		#region INodeGetDefaultValue Members

		/// <summary>
		/// Captions come from the panel's WebPanelDesignerSettings, column counts from the layout
		/// panel's form, and the remove class from a fixed class name. Any other name returns false
		/// and leaves value null.
		/// </summary>
		public bool GetDefaultValue( string propertyName, IPropertyBag properties, out object value )
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					value = GetColumnsForScreenSize("multi_columns_xs");
					return true;
				case "SelectedItemsCaption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "AllItemsCaption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "NoItemsSelectedCaption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case "ColumnsMedium":
					value = GetColumnsForScreenSize("multi_columns_md");
					return true;
				case "ColumnsSmall":
					value = GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case "ColumnsLarge":
					value = GetColumnsForScreenSize("multi_columns_lg");
					return true;
				case "RemoveItemActionClass":
					value = new ClassType((KBModel) this.FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;
			}
			value = null;
			return false;
		}

		#endregion

		/// <summary>
		/// Reads the layout panel's web form XML and takes the PATTERN_ELEMENT_CUSTOM_PROPERTIES
		/// attribute of its first grid element. It parses that attribute's text as XML and returns
		/// the integer in the Value sibling of the Property whose Name equals propName. With no
		/// layout, no attribute or no matching property, it returns 1. Example: a Property with
		/// Name multi_columns_md and Value 3 gives ColumnsMedium a default of 3.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (this.DynamicLayout != null)
			{
				string layoutFormText = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument layoutFormXml = new XmlDocument();
				layoutFormXml.LoadXml(layoutFormText);
				XmlNode layoutName = layoutFormXml.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (layoutName == null)
					return 1;

				string customProperties = layoutName.Value;

				XmlDocument propertiesXml = new XmlDocument();
				propertiesXml.LoadXml(customProperties);
				// propName goes between single quotes in the XPath, so it must not contain a quote
				// itself. All callers here pass fixed names.
				XmlNode propertyElement = propertiesXml.SelectSingleNode("//Property/Name[text()='" + propName + "']");
				if (propertyElement == null)
					return 1;
				// The Value text must parse as an integer, or int.Parse throws.
				return int.Parse(propertyElement.ParentNode.SelectSingleNode("./Value").InnerText);
			}
			else
			{
				return 1;
			}
		}

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Returns null when GridSummaryRender is neither Grid nor DynamicLayout.
		/// </summary>
		public string GetAbstractWebForm( WebFormPart webFormPart )
		{
			if (GridSummaryRender == GridSummaryRender_Enum.Grid)
				return GetGridAbstractWebForm(webFormPart);
				else if( GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				return GetDynamicLayoutAbstractWebForm(webFormPart);
			return null;
		}
		#endregion

		/// <summary>
		/// DynamicLayout must be set, because it is used without a null check. The layout's root
		/// definition writes the grid, with this node as the content provider and the host panel's
		/// WebFormNode as the target. The method-name map it passes is always empty.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			var layout = (LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			var methodNameTransforms = GetMethodNameTransformationMap(layout);
			return layout.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransforms);
		}

		/// <summary>
		/// The grid name comes from the parent grid's SelectedItemsGrid id. A GridNode parent lends
		/// its own theme, and any other grid type uses Grid_WorkWith.
		/// </summary>
		private string GetGridAbstractWebForm( WebFormPart webFormPart )
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			StringBuilder abstractGridWebFormText;

			abstractGridWebFormText = new StringBuilder();
			string gridTheme = grid is GridNode ? grid.Theme.ToString() : "Grid_WorkWith";
			abstractGridWebFormText.Append(WebLayoutHelper.BeginSimpleGrid((string) grid.GetControlNameFromId("SelectedItemsGrid"), gridTheme));
			// The first column is the remove-action variable, styled with RemoveItemActionClass.
			abstractGridWebFormText.Append(WebLayoutHelper.SimpleGridVariable((string) grid.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));

			// Each child field node appends its own column, in child order.
			foreach (SelectionSummaryFieldNode item in GetChildrenByType<SelectionSummaryFieldNode>())
				item.AppendAbstractGridWebForm(abstractGridWebFormText, webFormPart);

			// Selected key items that no child field is related to are still written, as hidden
			// columns (ColVisible false), so every key item's summary variable exists in the grid.
			// Example: with keys A and B and one child related to A, only B gets a hidden column.
			foreach (IGridItem gridItem in grid.GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => !(f.GetRelatedGridField() == k))))
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["ColVisible"] = false;
				abstractGridWebFormText.AppendLine(WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, (string) null, (string) null, (Jalnora.Genexus.Common.Helpers.ControlInfo) null, properties));
			}

			abstractGridWebFormText.Append(WebLayoutHelper.EndSimpleGrid());

			return abstractGridWebFormText.ToString();
		}

		/// <summary>
		/// True in Grid mode. In DynamicLayout mode it is true only when the layout defines an
		/// action named Remove.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		private bool LayoutHasRemoveAction()
		{
			// Checks only the direct action children of the layout's UI elements node, and returns
			// false when no layout is set.
			return this.DynamicLayout != null && ((LayoutDefinitionRootNode) ((WebPanel) this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
		}

		/// <summary>
		/// Works only in DynamicLayout mode with a layout set. For each layout variable whose slot
		/// no child field already fills, it creates a field node and tries to pick a grid field by
		/// the variable's preferences, in order: primary key, description attribute, image
		/// attribute, domain. Slots that are already filled are skipped, so calling it again adds
		/// no duplicates.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.DynamicLayout != null)
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				var uiElementsNode = GetUIElementsNode();
				KBModel model = (KBModel) this.FormDesignerPart.Model;

				foreach (LayoutDefinitionVariableNode layoutVariable in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// Skips this layout variable when any existing child already uses its slot
					// name.
					if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutVariable.InternalName))
						continue;

					SelectionSummaryFieldNode selectionSummaryField = new SelectionSummaryFieldNode(this, this.FormDesignerPart);
					selectionSummaryField.LayoutSlotName = layoutVariable.InternalName;

					if (layoutVariable.PreferPrimaryKey)
					{
						// First throws on an empty sequence, so the grid must have at least one
						// selected key item here.
						selectionSummaryField.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
					}
					else if (layoutVariable.PreferDescriptionAttribute)
					{
						// A grid with a base table matches a grid attribute to the base
						// transaction's description attribute. A grid without one matches a grid
						// variable based on that attribute. Nothing is tried when BaseTrn is null.
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								var trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								if (trnDA != null)
									selectionSummaryField.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key)?.InternalName;
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								var trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								if (trnDA != null)
									selectionSummaryField.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDA.Key)?.InternalName;
							}
						}

						// When nothing matched, falls back to the first grid item of character,
						// varchar or long varchar type.
						if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName))
							selectionSummaryField.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR)?.InternalName;
					}

					// The image preference runs only when no earlier step set a field, including
					// the primary-key step. It follows the description pattern and falls back to
					// the first bitmap item.
					if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName) && layoutVariable.PreferImageAttribute)
					{
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								var trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (trnIA != null)
									selectionSummaryField.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key)?.InternalName;
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								var trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (trnIA != null)
									selectionSummaryField.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnIA.Key)?.InternalName;
							}
						}

						if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName))
							selectionSummaryField.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP)?.InternalName;
					}

					if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName) && layoutVariable.PreferAttributesBasedOnDomain != null)
					{
						// Tried in order, each step only when the one before left the name empty:
						// a grid attribute whose domain is this domain, then a grid variable based
						// on the domain, then any grid item with the domain's data type.
						Domain domain = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (domain != null)
						{
							selectionSummaryField.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
							selectionSummaryField.GridFieldName = string.IsNullOrEmpty(selectionSummaryField.GridFieldName) ? grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == layoutVariable.PreferAttributesBasedOnDomain.ObjKey)?.InternalName : selectionSummaryField.GridFieldName;
							selectionSummaryField.GridFieldName = string.IsNullOrEmpty(selectionSummaryField.GridFieldName) ? grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName : selectionSummaryField.GridFieldName;
						}
					}

					// The field is added even when no grid field was found, in which case
					// GridFieldName stays null or empty.
					this.AddNewChild(selectionSummaryField);
				}
			}

		}

		/// <summary>
		/// Returns null when the layout's root is not a LayoutDefinitionRootNode. DynamicLayout
		/// must be set before this is called.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		#region ILayoutContent Members

		/// <summary>
		/// The node itself fills the layout's Remove slot. GetContentNodes adds it after the
		/// children for that reason.
		/// </summary>
		public string LayoutSlotName
		{
			get{ return "Remove"; }
		}

		#endregion

		/// <summary>
		/// The name comes from the same parent-grid id as in Grid mode, so both modes name the grid
		/// control alike.
		/// </summary>
		public string GetGridControlName()
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();

			return (string)grid.GetControlNameFromId("SelectedItemsGrid");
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
			return ((string)this.InternalName) + "_UserRegion";
		}

		/// <summary>
		/// Example: a parent named Grid1 and the layout name Name give Grid1_SelectionSummary_Name.
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// The same selection as the hidden columns in Grid mode: the summary variable names of
		/// selected key items that no child field covers.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => !(f.GetRelatedGridField() == k))).Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();

			return (string)grid.GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Returns the children that have a non-empty slot name, followed by this node last.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return this.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((((IDynamicLayoutContentNode)c).LayoutSlotName))).Append(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return (string)this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		/// <summary>
		/// Always empty, so layout method names are never renamed.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			return new Dictionary<string, string>();
		}

		/// <summary>
		/// These four return the stored column counts, whose defaults come from the layout panel.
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
		/// Finds the first direct child named Remove and rewrites the attribute value of every
		/// element it selects to the grid's remove variable, prefixed with an ampersand. Does
		/// nothing when the layout has no Remove child.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			var removeAction = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeAction != null)
			{
				foreach (XmlNode element in xml.SelectNodes(removeAction.VariableXpathSearchExpression))
				{
					element.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		/// <summary>
		/// Maps the layout action's variable to the grid's remove variable. Dictionary.Add throws
		/// if that key is already in the map, so this runs once per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeAction != null)
			{
				variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		/// <summary>
		/// Offers only the command that opens the layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout(); 
		}

		/// <summary>
		/// Writes into sb SetEmpty calls for fields not bound to a grid field, then the layout
		/// panel's Load event source mapped through this node, wrapped in start and end marker
		/// comments that name the layout.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			// Load code is generated only for layout rendering with a layout set; the plain grid needs none.
			if (this.GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout || this.DynamicLayout == null)
				return;

			// Fields with no related grid field have their EmptyVariable cleared, because no grid
			// column supplies a value for them.
			var selectionSummaryFields = this.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField());
			foreach (var selectionSummaryField in selectionSummaryFields)
			{
				sb.AppendLine("&" + selectionSummaryField.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
			}
			var selectionSummaryLayout = GetUIElementsNode();
			var selectionSummaryLayoutDefinition = (LayoutDefinitionRootNode)selectionSummaryLayout.FormDesignerPart.RootElement;

			// The Load source is taken from the layout definition and mapped by the layout root,
			// so the layout's names are replaced by this panel's names.
			var selectionSummaryLoadCode = (string)(selectionSummaryLayout.Parent as LayoutNodes.LayoutDefinitionRootNode).GetMappedSource(selectionSummaryLayoutDefinition.GetStandardEventNameSourceFromId("Load"), this);

			// The markers and code are added only when the mapped source has some text that is not
			// whitespace.
			if (!string.IsNullOrEmpty(selectionSummaryLoadCode.Trim()))
			{
				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				sb.AppendLine(selectionSummaryLoadCode);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}
		}

		/// <summary>
		/// A fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
