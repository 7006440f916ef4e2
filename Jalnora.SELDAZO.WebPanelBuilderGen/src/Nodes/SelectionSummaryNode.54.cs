/*
 * Models a selection summary that sits under a grid node in the web panel designer. It renders
 * either as a simple grid or through a referenced dynamic layout object, and GridSummaryRender
 * picks which one. Each property is stored by name in the node's property bag, and
 * IsVisibleProperty and GetDefaultValue decide visibility and defaults from the render mode, the
 * parent BaseGridNode and the layout's web form XML. In grid mode, GetAbstractWebForm writes a
 * grid with a remove-action column, one column per child SelectionSummaryFieldNode and hidden
 * columns for uncovered key items. In layout mode, UpdateLayoutContent creates child fields for
 * the layout's variable slots, and the transformation methods point the layout's "Remove" action
 * at the grid's SelectedItemRemoveAction variable. AppendSelectionSummaryGridLoadCode then adds
 * the layout's Load code for this node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender")]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands
	{
		/// <summary>
		/// DynamicLayout mode shows the "SelectionSummary" icon; Grid and any other enum value fall
		/// through to "Columns".
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (GridSummaryRender)
				{
					case GridSummaryRender_Enum.DynamicLayout:
						return "SelectionSummary";
					case GridSummaryRender_Enum.Grid:
					default:
						return "Columns";
				}
			}
		}

		#region Properties
		/// <summary>
		/// Render mode that GetAbstractWebForm, IsVisibleProperty, RequiresDeleteActionVariable,
		/// UpdateLayoutContent and AppendSelectionSummaryGridLoadCode all branch on.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// When no value is set, GetDefaultValue takes this caption from the designer's
		/// WebPanelDesignerSettings, as it does for the other two captions.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this caption only when the parent grid's responsive layout
		/// object supports an "all" tab or textblock.
		/// </summary>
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
		/// Used only in Grid mode, as the class of the remove-action column; GetDefaultValue
		/// supplies "Image_Action".
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Grid")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		/// <summary>
		/// Reference to a WebPanel whose FormDesignerPart holds the layout definition. When it is
		/// null, GetColumnsForScreenSize returns 1, UpdateLayoutContent does nothing and
		/// LayoutHasRemoveAction returns false.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Explicit)]
		[System.ComponentModel.Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue("DynamicLayout", value);

				// force refresh of layout variable names
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}
		/// <summary>
		/// Hidden in the property grid, because IsVisibleProperty returns false for it; the
		/// DynamicLayout setter resets it to -1.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Category("DynamicLayout")]
		[NodePropertyDefinition]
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
		/// Column counts per screen size, shown only in DynamicLayout mode. Their defaults are read
		/// from the layout's grid by GetColumnsForScreenSize, and the GetColumns* methods below
		/// return them.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[System.ComponentModel.Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[System.ComponentModel.Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[System.ComponentModel.Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[System.ComponentModel.Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}
		#endregion

		#region NodePropertyManagementCode
		/// <summary>
		/// Returns true for any property not listed. RemoveItemActionClass shows only in Grid mode,
		/// and the layout reference and column counts show only in DynamicLayout mode.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "RemoveItemActionClass":
				{
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				}
				case "DynamicLayout":
				case "ColumnsMedium":
				case "ColumnsLarge":
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
				{
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				}
				case "LastDynamicLayoutStructureVersionNumber":
				{
					return false;
				}
				case "AllItemsCaption":
				{
					// Requires a BaseGridNode ancestor; its responsive layout object is looked up
					// in LayoutObjectCache by entity key for the current model.
					LayoutObject lo = (LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);

					return lo.SupportsSelectionSummaryAllTab || lo.SupportsSelectionSummaryAllTextblock;
				}
				case "SelectedItemsCaption":
				{
					LayoutObject lo = (LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);

					return lo.SupportsSelectionSummarySelectedTab || lo.SupportsSelectionSummarySelectedTextblock;
				}
				default:
				{
					break;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns true with a value for the listed names. For any other name it returns false with
		/// a null value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsMedium":
				{
					// Example: if the layout's grid custom properties hold a Property named
					// multi_columns_md with Value 3, ColumnsMedium defaults to 3; otherwise it
					// defaults to 1.
					value = GetColumnsForScreenSize("multi_columns_md");

					return true;
				}
				case "ColumnsLarge":
				{
					value = GetColumnsForScreenSize("multi_columns_lg");

					return true;
				}
				case "ColumnsSmall":
				{
					value = GetColumnsForScreenSize("multi_columns_sm");

					return true;
				}
				case "ColumnsExtraSmall":
				{
					value = GetColumnsForScreenSize("multi_columns_xs");

					return true;
				}
				case "NoItemsSelectedCaption":
				{
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;

					return true;
				}
				case "AllItemsCaption":
				{
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;

					return true;
				}
				case "SelectedItemsCaption":
				{
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;

					return true;
				}
				case "RemoveItemActionClass":
				{
					value = new ClassType(this.FormDesignerPart.Model, "Image_Action");

					return true;
				}
				default:
				{
					break;
				}
			}

			value = null;
			return false;
		}
		#endregion

		/// <summary>
		/// Loads the layout object's editable web form XML and takes the
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute of the first grid element. That attribute
		/// value is itself XML, which is parsed to find the Property whose Name equals propName.
		/// Returns 1 when there is no layout, no such attribute or no matching property.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout == null)
				return 1;

			string wpResource = DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent;

			System.Xml.XmlDocument wp = new System.Xml.XmlDocument();
			// A null resolver keeps XmlDocument from fetching external DTDs or entities while
			// loading.
			wp.XmlResolver = null;

			wp.LoadXml(wpResource);

			System.Xml.XmlAttribute att2 = (System.Xml.XmlAttribute)wp.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			if (att2 != null)
			{
				String customProperties = (string)att2.Value;

				System.Xml.XmlDocument customPropertiesDocument = new System.Xml.XmlDocument();
				customPropertiesDocument.XmlResolver = null;
				customPropertiesDocument.LoadXml(customProperties);
				// The text() test matches a Name element whose whole text equals propName;
				// ParentNode then gives the enclosing Property element.
				var layoutProp = (System.Xml.XmlNode)customPropertiesDocument.SelectSingleNode("//Property/Name[text()='" + propName + "']");

				if (layoutProp != null)
				{
					// int.Parse throws a FormatException if the Value text is not an integer.
					return int.Parse(layoutProp.ParentNode.SelectSingleNode("./Value").InnerText);
				}
			}

			return 1;
		}

		#region IAbstractWebFormGenerator
		/// <summary>
		/// Returns null for any render value other than Grid or DynamicLayout.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			switch (GridSummaryRender)
			{
				case GridSummaryRender_Enum.Grid:
					return GetGridAbstractWebForm(webFormPart);
				case GridSummaryRender_Enum.DynamicLayout:
					return GetDynamicLayoutAbstractWebForm(webFormPart);
				default:
					break;
			}

			return null;
		}

		/// <summary>
		/// Asks the layout's root definition node to render the grid, passing this node as the
		/// content source and an empty method-name map. Expects DynamicLayout to be set.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			var layoutDefinitionRootNode = (LayoutDefinitionRootNode)((KBObject)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

			var nameMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);

			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, nameMap);
		}

		/// <summary>
		/// Builds the Grid-mode markup. The grid's control name comes from the parent's
		/// "SelectedItemsGrid" id, which GetGridControlName also returns.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();
			string selectedItemsGridTheme;

			// Only a GridNode parent passes its own theme down; other BaseGridNode kinds use
			// "Grid_WorkWith".
			if (grid is GridNode)
			{
				selectedItemsGridTheme = grid.Theme.ToString();
			}
			else
			{
				selectedItemsGridTheme = "Grid_WorkWith";
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), selectedItemsGridTheme));
			// The first column is the remove-action variable, styled with RemoveItemActionClass;
			// RequiresDeleteActionVariable reports true for this mode.
			sb.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			// Each child field appends its own column, in child order.
			foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				f.AppendAbstractGridWebForm(sb, webFormPart);
			}

			// Selected key items that no child field maps to, compared by reference, still get a
			// column, with ColVisible false. Example: keys A and B with a field on A yield one
			// hidden column for B's SelectionSummaryVariableName. GetInvisibleVariables uses the
			// same filter.
			foreach (IGridItem k in grid.GetSelectedKeyItems().Where<IGridItem>(delegate (IGridItem key) { return GetChildrenByType<SelectionSummaryFieldNode>().All((SelectionSummaryFieldNode field) => { return field.GetRelatedGridField() != key; }); }))
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["ColVisible"] = false;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, properties));
			}

			sb.Append(WebLayoutHelper.EndSimpleGrid());

			return sb.ToString();
		}

		/// <summary>
		/// Grid mode needs the remove variable in every case; layout mode needs it only when the
		/// layout defines a "Remove" action.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		/// <summary>
		/// Searches the layout's UI elements node for an action whose internal name is "Remove".
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((KBObject)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement)
						.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
						.Any(delegate (LayoutDefinitionActionNode a) { return a.InternalName == "Remove"; });
			}

			return false;
		}
		#endregion

		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set. For each layout variable slot that
		/// has no field yet, it creates a SelectionSummaryFieldNode and picks a grid field using
		/// the slot's preferences, in this order: primary key, description attribute, image
		/// attribute, then domain.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
				return;

			BaseGridNode grid = GetParent<BaseGridNode>();

			LayoutDefinitionUIElementsNode lduiNode = GetUIElementsNode();

			KBModel model = FormDesignerPart.Model;

			foreach (LayoutDefinitionVariableNode lv in lduiNode.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// slots that already have a field keep it
				if (!GetChildrenByType<SelectionSummaryFieldNode>().All(delegate (SelectionSummaryFieldNode f) { return f.LayoutSlotName != lv.InternalName; }))
					continue;

				var sf = new SelectionSummaryFieldNode(this, (FormDesignerPart)this.FormDesignerPart);

				sf.LayoutSlotName = lv.InternalName;

				if (lv.PreferPrimaryKey)
				{
					// First() throws if the grid has no selected key items.
					sf.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
				}
				else if (lv.PreferDescriptionAttribute)
				{
					// A grid with a base table matches the grid attribute for the base
					// transaction's description attribute. A grid without one matches a variable
					// based on that attribute.
					if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							var trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							var att = grid.GridAttributes.FirstOrDefault(delegate (IGridAttributeNode a) { return a.Attribute.EntityKey == trnDA.Key; });

							sf.GridFieldName = att != null ? att.InternalName : null;
						}
					}
					else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							var trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							var variable = grid.GridVariables.FirstOrDefault(delegate (IGridVariableNode v) { return v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDA.Key; });

							sf.GridFieldName = variable != null ? variable.InternalName : null;
						}
					}

					// If nothing matched, the slot takes the first grid item of a character type:
					// CHARACTER, VARCHAR or LONGVARCHAR.
					if (string.IsNullOrEmpty(sf.GridFieldName))
					{
						var item = grid.GridItems.FirstOrDefault(delegate (IGridItem a) { return a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR; });

						sf.GridFieldName = item != null ? item.InternalName : null;
					}
				}

				// The image preference is tried only if no field was found yet, so a slot that
				// prefers both description and image gets an image field only when the description
				// search failed.
				if (string.IsNullOrEmpty(sf.GridFieldName) && lv.PreferImageAttribute)
				{
					if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							var trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;

							if (trnIA != null)
							{
								var att = grid.GridAttributes.FirstOrDefault(delegate (IGridAttributeNode a) { return a.Attribute.EntityKey == trnIA.Key; });

								sf.GridFieldName = att != null ? att.InternalName : null;
							}
						}
					}
					else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							var trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							// A transaction without an image attribute leaves the variable null
							// instead of searching.
							var variable = trnIA == null ? null : grid.GridVariables.FirstOrDefault(delegate (IGridVariableNode v) { return v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnIA.Key; });

							sf.GridFieldName = variable != null ? variable.InternalName : null;
						}
					}

					if (string.IsNullOrEmpty(sf.GridFieldName))
					{
						// If nothing matched, the slot takes the first grid item of type BITMAP.
						var item = grid.GridItems.FirstOrDefault(delegate (IGridItem a) { return a.DataType == eDBType.BITMAP; });

						sf.GridFieldName = item != null ? item.InternalName : null;
					}
				}

				// The domain search tries, in order, a grid attribute in that domain, a grid
				// variable based on the domain, then the first grid item of the domain's data
				// type.
				if (string.IsNullOrEmpty(sf.GridFieldName) && lv.PreferAttributesBasedOnDomain != null)
				{
					Domain domain = lv.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;

					if (domain != null)
					{
						var att = grid.GridAttributes.FirstOrDefault(delegate (IGridAttributeNode a) { return (a.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain; });

						sf.GridFieldName = att != null ? att.InternalName : null;

						if (string.IsNullOrEmpty(sf.GridFieldName))
						{
							var variable = grid.GridVariables.FirstOrDefault(delegate (IGridVariableNode v) { return v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == lv.PreferAttributesBasedOnDomain.ObjKey; });

							sf.GridFieldName = variable != null ? variable.InternalName : null;
						}

						if (string.IsNullOrEmpty(sf.GridFieldName))
						{
							var item = grid.GridItems.FirstOrDefault(delegate (IGridItem a) { return a.DataType == domain.Type; });

							sf.GridFieldName = item != null ? item.InternalName : null;
						}
					}
				}

				// The field is added even when GridFieldName is still null.
				AddNewChild(sf);
			}
		}

		/// <summary>
		/// Returns null if the layout's root element is not a LayoutDefinitionRootNode. Expects
		/// DynamicLayout to be set.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (((KBObject)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// This node fills the layout's "Remove" slot itself, which is why GetContentNodes appends
		/// it after its children.
		/// </summary>
		public string LayoutSlotName { get { return "Remove"; } }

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
		/// Example: a node named SS gives "SS_UserRegion".
		/// </summary>
		public string GetUserRegionControlName()
		{
			return this.InternalName + "_UserRegion";
		}

		/// <summary>
		/// Built from the parent's name. Example: parent Grid1 and layout L give
		/// "Grid1_SelectionSummary_L".
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes()
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Lists the SelectionSummaryVariableName of each selected key item that no child field
		/// maps to, the same items that Grid mode adds as hidden columns.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables()
		{
			return GetParent<BaseGridNode>()
				.GetSelectedKeyItems()
				.Where(delegate (IGridItem k) { return GetChildrenByType<SelectionSummaryFieldNode>().All(delegate (SelectionSummaryFieldNode f) { return f.GetRelatedGridField() != k; }); })
				.Select(delegate (IGridItem k) { return k.SelectionSummaryVariableName; });
		}

		public string GetInvisibleControlsSectionName() { return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection"); }

		/// <summary>
		/// Returns the children that implement IDynamicLayoutContentNode and have a non-empty slot
		/// name, followed by this node.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return Children.Where(delegate (BaseDesignerNode c) { return c is IDynamicLayoutContentNode && (!string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)); }).Append(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		/// <summary>
		/// Returns a new empty map on each call.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			return new Dictionary<string, string>();
		}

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

		/// <summary>
		/// For the layout's "Remove" child, rewrites the "attribute" attribute of every XML node
		/// matched by its VariableXpathSearchExpression to the grid's SelectedItemRemoveAction
		/// variable, prefixed with "&amp;". Does nothing when no "Remove" child exists.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// find the remove action
			LayoutDefinitionActionNode removeAction = (LayoutDefinitionActionNode)layoutNode.Children
					.FirstOrDefault(delegate (BaseDesignerNode n) { return n.InternalName == "Remove"; });

			if (removeAction != null)
			{
				foreach (System.Xml.XmlNode node in xml.SelectNodes(removeAction.VariableXpathSearchExpression))
				{
					node.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the layout action's "Action" variable to the grid's remove variable, both with
		/// "&amp;" prefixes. Dictionary.Add throws ArgumentException if that key is already in the
		/// map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>()
					.FirstOrDefault(delegate (DynamicLayoutActionNode a) { return a.InternalName == "Remove"; });

			// add the transformation only if the slot exists
			if (removeAction != null)
			{
				variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		/// <summary>
		/// Offers a single command, CommandOpenLayout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Does nothing outside DynamicLayout mode. It first writes a SetEmpty call for the
		/// EmptyVariable of each field not tied to a grid field. It then appends the layout's Load
		/// event source, mapped for this node, between start and end comment lines that name the
		/// layout.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (var f in GetChildrenByType<SelectionSummaryFieldNode>().Where(delegate (SelectionSummaryFieldNode field) { return !field.IsRelatedToGridField(); }))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}

				// Expects DynamicLayout to be set and its UI elements node to exist; unlike
				// UpdateLayoutContent, there is no null check here.
				LayoutDefinitionUIElementsNode lduiNode = GetUIElementsNode();
				LayoutDefinitionRootNode root = (LayoutDefinitionRootNode)lduiNode.FormDesignerPart.RootElement;

				var code = (lduiNode.Parent as LayoutDefinitionRootNode)
						.GetMappedSource(root.GetStandardEventNameSourceFromId("Load"), this);

				// Mapped code that is only whitespace is skipped, so no empty marker block is
				// written.
				if (!string.IsNullOrEmpty(code.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(code);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
