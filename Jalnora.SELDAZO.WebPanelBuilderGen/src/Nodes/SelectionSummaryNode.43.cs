/*
 * Describes, as a designer node under a grid node, the summary of the rows a user has selected in
 * that grid, drawn either as a plain grid or through a separate layout web panel chosen by
 * GridSummaryRender. Properties are read and written by name through
 * GetPropertyValue/SetPropertyValue, and the designer asks IsVisibleProperty and GetDefaultValue
 * about each property name; column defaults come from the layout panel's form XML and captions
 * from the designer settings. GetAbstractWebForm emits markup for the current mode, and
 * UpdateLayoutContent, which needs DynamicLayout set, adds a field child for each layout variable
 * slot not yet bound. The remaining members answer the layout machinery's questions about names
 * and content, and rewire the layout's "Remove" action onto the grid's SelectedItemRemoveAction
 * variable.
 */
using System;
using System.Linq;
using System.Reflection;

[assembly: AssemblyVersion("12.4.1.12325")]

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes 
{
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, ImageProperties="GridSummaryRender", ManagesChildrenSet=true)]
	public  partial class SelectionSummaryNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.ILayoutContent, IDynamicLayoutContentNode, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.ICanDeleteChildNode
	{
		/// <summary>
		/// The icon follows the render mode: only DynamicLayout shows "SelectionSummary", and Grid
		/// or any other value shows "Columns".
		/// </summary>
		public  override string  ImageName
		{
			get
			{
				if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				{
					return "SelectionSummary";
				}
				else
				{
					return "Columns";
				}
			}
		}
		/// <summary>
		/// Answers false for every child, so no child of this node is ever reported as deletable;
		/// the field children are instead added by UpdateLayoutContent.
		/// </summary>
		public  bool CanDeleteChild(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode child)
		{
			return false;
		}
		/// <summary>
		/// Selects Grid or DynamicLayout rendering; IsVisibleProperty, GetAbstractWebForm,
		/// RequiresDeleteActionVariable, UpdateLayoutContent and AppendSelectionSummaryGridLoadCode
		/// all branch on this value.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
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
		/// GetDefaultValue supplies this caption from the WebPanelDesignerSettings of the form
		/// designer part; IsVisibleProperty has no case for it, so it is always visible.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public  string  NoItemsSelectedCaption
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
		/// textblock; the default comes from the designer settings.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public  string  AllItemsCaption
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
		/// Shown only when the parent grid's responsive layout object supports a "selected" tab or
		/// textblock; the default comes from the designer settings.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public  string  SelectedItemsCaption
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
		/// Shown only in Grid mode; its default is a ClassType named "Image_Action" in the current
		/// model, and its string form becomes the class of the remove-action column in
		/// GetGridAbstractWebForm.
		/// </summary>
		[System.ComponentModel.Category("Grid")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public  Jalnora.SELDAZO.ObjectDesigner.Types.ClassType RemoveItemActionClass
		{
			get
			{
				return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("RemoveItemActionClass");
			}

			set
			{
				SetPropertyValue("RemoveItemActionClass", value);
			}
		}
		/// <summary>
		/// Reference to the web panel whose designer part acts as the layout in DynamicLayout mode;
		/// it is shown only in that mode, and the column, content and load-code methods read it.
		/// </summary>
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel), DeclareReferences=Jalnora.Udm.Framework.References.ReferenceType.Hard)]
		[System.ComponentModel.Category("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public  Jalnora.Architecture.Common.Objects.KBObjectReference DynamicLayout
		{
			get
			{
				return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DynamicLayout");
			}

			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Resetting to -1 whenever the layout changes keeps the stored structure version
				// from carrying over from the previously referenced layout.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}
		/// <summary>
		/// IsVisibleProperty returns false for this name in every case, so it never shows; in this
		/// file it is written only here and by the DynamicLayout setter.
		/// </summary>
		[System.ComponentModel.Category("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public  int LastDynamicLayoutStructureVersionNumber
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
		/// This property and the three below it are shown only in DynamicLayout mode; their
		/// defaults are read from the layout's grid by GetColumnsForScreenSize under the keys
		/// multi_columns_xs, _sm, _md and _lg, falling back to 1.
		/// </summary>
		[System.ComponentModel.Category("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public  int ColumnsExtraSmall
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
		[System.ComponentModel.Category("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public  int ColumnsSmall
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
		[System.ComponentModel.Category("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public  int ColumnsMedium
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
		[System.ComponentModel.Category("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public  int ColumnsLarge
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
		/// <summary>
		/// Visibility is decided per property name; the two caption cases require a BaseGridNode
		/// parent with a responsive layout object, because they look that object up in
		/// LayoutObjectCache.
		/// </summary>
		public  bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllItemsCaption":
					// Switch sections share one scope, so the variable declared here is also
					// usable in the "SelectedItemsCaption" section, which assigns it before use.
					Jalnora.SELDAZO.Common.LayoutObject layoutObject;
					layoutObject = (Jalnora.SELDAZO.Common.LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).Model);
					return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
				case "SelectedItemsCaption":
					layoutObject = (Jalnora.SELDAZO.Common.LayoutObject)Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).Model);
					return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
				// The remove-action class matters only for the plain grid, while the layout
				// reference and the column counts matter only in DynamicLayout mode.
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
				// Any name not listed, such as GridSummaryRender or NoItemsSelectedCaption, is
				// always visible.
				default:
					return true;
			}
		}
		/// <summary>
		/// Returns true with a value for the eight listed names; for any other name, such as
		/// DynamicLayout or GridSummaryRender, it sets value to null and returns false.
		/// </summary>
		public  bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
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
				case "NoItemsSelectedCaption":
					value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().NoItemsSelectedCaption;
					break;
				case "AllItemsCaption":
					value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().AllItemsCaption;
					break;
				case "SelectedItemsCaption":
					value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().SelectedItemsCaption;
					break;
				case "RemoveItemActionClass":
					// A new ClassType is built on every call, bound to this designer part's model.
					value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).Model, "Image_Action");
					break;
				default:
					value = null;
					return false;
			}
			return true;
		}
		/// <summary>
		/// Reads a column count from the layout panel's form. The grid element's
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document of Property
		/// elements, each with a Name and a Value. For example, with
		/// &lt;Property&gt;&lt;Name&gt;multi_columns_md&lt;/Name&gt;&lt;Value&gt;3&lt;/Value&gt;&lt;/Property&gt;
		/// a call with "multi_columns_md" returns 3.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string required;
				// The layout panel's web form part content is XML text, parsed below with
				// XmlDocument.LoadXml.
				required = DynamicLayout.GetKBObject(((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).Model).Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent;
				System.Xml.XmlDocument formXml;
				formXml = new System.Xml.XmlDocument();
				formXml.LoadXml(required);
				System.Xml.XmlAttribute node;
				// SelectSingleNode returns null when the layout form has no grid element, and node
				// is then null; a layout without a grid cannot supply column counts here.
				node = (System.Xml.XmlAttribute)formXml.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (node != null)
				{
					string data;
					data = node.Value;
					System.Xml.XmlDocument dataXml;
					dataXml = new System.Xml.XmlDocument();
					// The attribute's value is itself XML, so it is parsed as a separate document.
					dataXml.LoadXml(data);
					System.Xml.XmlNode required2;
					// Matches the Name element whose text equals propName; its parent's Value
					// child holds the count.
					required2 = dataXml.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (required2 != null)
					{
						return int.Parse(required2.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			// Returns 1 when no layout is set, or when the form has no grid element, no such
			// attribute or no matching property.
			return 1;
		}
		/// <summary>
		/// Dispatches on the render mode; for a value that is neither Grid nor DynamicLayout it
		/// returns null.
		/// </summary>
		public  string  GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SelectionSummaryNode.GridSummaryRender_Enum enum_value;
			enum_value = this.GridSummaryRender;
			if (enum_value == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SelectionSummaryNode.GridSummaryRender_Enum.Grid)
			{
				return GetGridAbstractWebForm(webFormPart);
			}
			else if (enum_value == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				return GetDynamicLayoutAbstractWebForm(webFormPart);
			}
			return null;
		}
		/// <summary>
		/// Takes the layout panel's designer root as a LayoutDefinitionRootNode and lets it build
		/// the grid form, passing this node as content and this designer's root as a WebFormNode,
		/// which is null if the root is of another type. The transformation map comes from
		/// GetMethodNameTransformationMap and is therefore empty.
		/// </summary>
		public  string  GetDynamicLayoutAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode designerPartRoot;
			designerPartRoot = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode)((Jalnora.Genexus.Common.Objects.WebPanel)this.DynamicLayout.GetKBObject(((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
			System.Collections.Generic.Dictionary<string, string> methodNameTransformationMap;
			methodNameTransformationMap = GetMethodNameTransformationMap(designerPartRoot);
			return designerPartRoot.GetGridAbstractWebForm(this, ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode, (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)null, (string)null, 0, (System.Collections.Generic.IEnumerable<IFormatVariable>)null, false, methodNameTransformationMap);
		}
		/// <summary>
		/// Builds a simple grid: it begins the grid, adds the remove-action variable column, lets
		/// each field child append its own column, adds a hidden column for each unbound key item
		/// and closes the grid. The theme stays "Grid_WorkWith" unless the parent grid is a
		/// GridNode.
		/// </summary>
		private string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			BaseGridNode grid;
			grid = GetParent<BaseGridNode>();
			System.Text.StringBuilder result;
			result = new System.Text.StringBuilder();
			string theme;
			theme = "Grid_WorkWith";
			if (grid is GridNode)
			{
				theme = grid.Theme.ToString();
			}
			// The control id "SelectedItemsGrid" is the same one GetGridControlName returns, so
			// both resolve to the same control name.
			result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), theme));
			result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), ((object)RemoveItemActionClass).ToString(), string.Empty));
			foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				f.AppendAbstractGridWebForm(result, webFormPart);
			}
			// Keeps the parent grid's selected key items that no field child is related to; the
			// query is deferred and rescans the children for each key.
			var grid_keys_childs = from k in grid.GetSelectedKeyItems()
			where GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)
			select k;
			// Each unbound key is written with ColVisible false, so its value is in the grid
			// without being shown; GetInvisibleVariables reports the same set of variables.
			foreach (IGridItem k in grid_keys_childs)
			{
				System.Collections.Generic.Dictionary<string, object> pAttribs;
				pAttribs = new System.Collections.Generic.Dictionary<string, object>();
				pAttribs["ColVisible"] = false;
				result.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, pAttribs));
			}
			result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());
			return result.ToString();
		}
		/// <summary>
		/// True in Grid mode; in DynamicLayout mode true only when the layout defines an action
		/// named "Remove", and false otherwise, including when no layout is set.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}
		/// <summary>
		/// Walks the layout root, then its UI elements node, then its action nodes, and looks for
		/// the exact, case-sensitive InternalName "Remove"; it stays false when DynamicLayout is
		/// null.
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			bool has_remove;
			has_remove = false;
			if (DynamicLayout != null)
			{
				has_remove = ((Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode)((Jalnora.Genexus.Common.Objects.WebPanel)this.DynamicLayout.GetKBObject(((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement).GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>().GetChildrenByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionNode>().Any((Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionNode a) => a.InternalName == "Remove");
			}
			return has_remove;
		}
		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set. Each layout variable node gets one
		/// new field child unless a child already uses its slot name, so repeated calls add no
		/// duplicates. The grid field is guessed in order: first key item, description attribute,
		/// image attribute, then an attribute based on the preferred domain. Each later step runs
		/// only while GridFieldName is still empty, and the child is added even if no field was
		/// found.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				BaseGridNode grid;
				grid = GetParent<BaseGridNode>();
				Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layout_ui;
				layout_ui = GetUIElementsNode();
				Jalnora.Architecture.Common.Objects.KBModel new_model;
				new_model = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).Model;
				foreach (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode v in layout_ui.GetChildrenByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode>())
				{
					// All is false when some existing field child already has this slot name, so
					// that slot is skipped.
					if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != v.InternalName))
					{
						continue;
					}
					SelectionSummaryFieldNode new_lv;
					// The new child shares this node's designer part; AddNewChild at the end of
					// the loop attaches it.
					new_lv = new SelectionSummaryFieldNode(this, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart);
					new_lv.LayoutSlotName = v.InternalName;
					// Prefer Primary Key Attribute
					if (v.PreferPrimaryKey)
					{
						// The first selected key item of the grid is taken as the primary key
						// field.
						new_lv.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
					}
					// Prefer Description Attribute
					else if (v.PreferDescriptionAttribute)
					{
						// A grid with a base table is matched on its attributes by entity key; one
						// without is matched on variables based on that attribute's key.
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute tryattr_da;
								// The "as" cast yields null when the base object is not a
								// transaction, and the description attribute may be null; as in
								// the image branch, both are checked here.
								tryattr_da = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(new_model) as Jalnora.Genexus.Common.Objects.Transaction)?.Structure.Root.DescriptionAttribute;
								if (tryattr_da != null)
								{
									new_lv.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == tryattr_da.Key)?.InternalName;
								}
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute tryattr_da;
							tryattr_da = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(new_model) as Jalnora.Genexus.Common.Objects.Transaction)?.Structure.Root.DescriptionAttribute;
							if (tryattr_da != null)
							{
								new_lv.GridFieldName = grid.GridVariables.FirstOrDefault(gridVar => gridVar.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute && gridVar.BasedOn.ObjKey == tryattr_da.Key)?.InternalName;
							}
						}
						// With no description match, the first INT, LONGINTEGER or NUMERIC grid
						// item is used.
						if (string.IsNullOrEmpty(new_lv.GridFieldName))
						{
							new_lv.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.INT || a.DataType == Jalnora.Genexus.Common.eDBType.LONGINTEGER || a.DataType == Jalnora.Genexus.Common.eDBType.NUMERIC)?.InternalName;
						}
					}
					// Prefer Image Attribute
					if (string.IsNullOrEmpty(new_lv.GridFieldName) && v.PreferImageAttribute)
					{
						// The image step mirrors the description step, and when it finds nothing
						// it falls back to the first BITMAP grid item.
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute tryattr_img;
							tryattr_img = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(new_model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.ImageAttribute;
							if (tryattr_img != null)
							{
								new_lv.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == tryattr_img.Key)?.InternalName;
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute tryattr_img;
							tryattr_img = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(new_model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.ImageAttribute;
							if (tryattr_img != null)
							{
								new_lv.GridFieldName = grid.GridVariables.FirstOrDefault(gridVar => gridVar.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute && gridVar.BasedOn.ObjKey == tryattr_img.Key)?.InternalName;
							}
						}
						if (string.IsNullOrEmpty(new_lv.GridFieldName))
						{
							new_lv.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.BITMAP)?.InternalName;
						}
					}
					// Prefer attributes based on a domain
					if (string.IsNullOrEmpty(new_lv.GridFieldName) && v.PreferAttributesBasedOnDomain != null)
					{
						// GetTypedObject's result is used only when it is a Domain; non-domain
						// objects skip this step.
						Jalnora.Genexus.Common.Objects.Domain tryattr_domain;
						tryattr_domain = v.PreferAttributesBasedOnDomain.GetTypedObject(new_model) as Jalnora.Genexus.Common.Objects.Domain;
						if (tryattr_domain != null)
						{
							// Three tries in turn: a grid attribute whose attribute is based on
							// the domain, then a grid variable based on the same domain key, then
							// any grid item whose data type equals the domain's type.
							new_lv.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(new_model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == tryattr_domain)?.InternalName;
							if (string.IsNullOrEmpty(new_lv.GridFieldName))
							{
								new_lv.GridFieldName = grid.GridVariables.FirstOrDefault(gridVar => gridVar.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Domain && gridVar.BasedOn.ObjKey == v.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
							}
							if (string.IsNullOrEmpty(new_lv.GridFieldName))
							{
								new_lv.GridFieldName = grid.GridItems.FirstOrDefault(item => item.DataType == tryattr_domain.Type)?.InternalName;
							}
						}
					}
					AddNewChild(new_lv);
				}
			}
		}
		/// <summary>
		/// Opens the layout panel's designer root and returns its UI elements child; the result is
		/// null when that root is not a LayoutDefinitionRootNode. DynamicLayout must be set before
		/// calling.
		/// </summary>
		private Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (this.DynamicLayout.GetKBObject(((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode)?.GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>();
		}
		/// <summary>
		/// This node occupies the "Remove" slot, the same name used to find the layout's remove
		/// action in LayoutHasRemoveAction, ApplyTransformation and AddControlsToTransformationMap.
		/// </summary>
		public  string LayoutSlotName
		{
			get
			{
				return "Remove";
			}
		}
		public string GetGridControlName()
		{
			return (string)GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}
		/// <summary>
		/// Constant answers for the layout machinery: no multirow selected variable, a grid is
		/// implemented, and there is no row selection and no actions.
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
		/// <summary>
		/// With an InternalName of "Summary1", the name is "Summary1_UserRegion".
		/// </summary>
		public string GetUserRegionControlName()
		{
			return (string)this.InternalName + "_UserRegion";
		}
		/// <summary>
		/// Built from the parent's name: parent "Grid1" and layoutName "Card" give
		/// "Grid1_SelectionSummary_Card".
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return (string)this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}
		/// <summary>
		/// No attributes are ever reported as invisible; hidden data is carried only as variables.
		/// </summary>
		public System.Collections.Generic.IEnumerable<string> GetInvisibleAttributes(System.Collections.Generic.IEnumerable<string> slotsInWebForm)
		{
			return System.Linq.Enumerable.Empty<string>();
		}
		/// <summary>
		/// Uses the same filter as GetGridAbstractWebForm, so the variables reported as invisible
		/// match the hidden key columns written there.
		/// </summary>
		public System.Collections.Generic.IEnumerable<string> GetInvisibleVariables(System.Collections.Generic.IEnumerable<string> slotsInWebForm)
		{
			return GetParent<BaseGridNode>().GetSelectedKeyItems().Where((IGridItem k) => ((GetChildrenByType<SelectionSummaryFieldNode>().All((SelectionSummaryFieldNode f) => (f.GetRelatedGridField() != k))))).Select<IGridItem, string>(k => (string)k.SelectionSummaryVariableName);
		}
		public string GetInvisibleControlsSectionName()
		{
			return (string)GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}
		/// <summary>
		/// Returns the children that are IDynamicLayoutContentNode with a non-empty LayoutSlotName,
		/// in child order, and then this node itself; for children with slots "Name" and "" the
		/// result is the "Name" child followed by this node.
		/// </summary>
		public System.Collections.Generic.IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return System.Linq.Enumerable.Cast<IDynamicLayoutContentNode>((System.Collections.IEnumerable)System.Linq.Enumerable.Append<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>(((System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>)this.Children).Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)), this));
		}
		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return (string)GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}
		/// <summary>
		/// Returns a new, empty map on every call, so no method names are renamed for this node.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, string> GetMethodNameTransformationMap(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			System.Collections.Generic.Dictionary<string, string> result;
			result = new System.Collections.Generic.Dictionary<string, string>();
			return result;
		}
		/// <summary>
		/// This method and the next three expose the column properties through methods.
		/// </summary>
		public  int GetColumnsExtraSmall()
		{
			return ColumnsExtraSmall;
		}
		public  int GetColumnsSmall()
		{
			return ColumnsSmall;
		}
		public  int GetColumnsMedium()
		{
			return ColumnsMedium;
		}
		public  int GetColumnsLarge()
		{
			return ColumnsLarge;
		}
		/// <summary>
		/// Finds the layout child named "Remove" and, for each XML node its
		/// VariableXpathSearchExpression selects, sets the "attribute" attribute to "&amp;" plus
		/// the grid's SelectedItemRemoveAction variable name. Nothing changes when there is no such
		/// child.
		/// </summary>
		public  void ApplyTransformation(System.Xml.XmlNode xml, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionNode removeAction;
			removeAction = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionNode)((System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>)layoutNode.Children).FirstOrDefault((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode n) => n.InternalName == "Remove");
			if (removeAction != null)
			{
				foreach (System.Xml.XmlNode selectedKeyAttr in xml.SelectNodes(removeAction.VariableXpathSearchExpression))
				{
					selectedKeyAttr.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}
		/// <summary>
		/// Always throws NotSupportedException, so this node cannot take part in HTML form
		/// transformations.
		/// </summary>
		public  void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new System.NotSupportedException();
		}
		/// <summary>
		/// Maps the layout's remove-action variable ("&amp;" plus its "Action" variable name) to
		/// the grid's SelectedItemRemoveAction variable; Dictionary.Add throws ArgumentException if
		/// that key is already in the map.
		/// </summary>
		public  void AddControlsToTransformationMap(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, System.Collections.Generic.Dictionary<string, string> controlNameMap, System.Collections.Generic.Dictionary<string, string> variableNameMap, System.Collections.Generic.Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode removeAction;
			removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault((DynamicLayoutActionNode a) => a.InternalName == "Remove");
			if (removeAction != null)
			{
				variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}
		/// <summary>
		/// Yields exactly one command, created lazily when the sequence is enumerated.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandOpenLayout();
		}
		/// <summary>
		/// Only in DynamicLayout mode: it emits a SetEmpty call for each field child not related to
		/// a grid field, then the layout's Load event source mapped for this node, wrapped in start
		/// and end marker lines that carry the layout's name.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(System.Text.StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where(child => !child.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}
				Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutnode_uielements;
				layoutnode_uielements = GetUIElementsNode();
				Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode layout_root;
				// The root is taken from the UI elements node's own designer part, which belongs
				// to the layout panel, not to this node.
				layout_root = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode)((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)layoutnode_uielements.FormDesignerPart).RootElement;
				string code;
				code = (string)(layoutnode_uielements.Parent as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode).GetMappedSource(layout_root.GetStandardEventNameSourceFromId("Load"), this);
				// The marker block is written only when the mapped source has some non-whitespace
				// content.
				if (!string.IsNullOrEmpty(code.Trim()))
				{
					Jalnora.Architecture.Common.Objects.KBModel model;
					model = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).Model;
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(model)));
					sb.AppendLine(code);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(model)));
				}
			}
		}
		/// <summary>
		/// Returns a fixed help page id.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
