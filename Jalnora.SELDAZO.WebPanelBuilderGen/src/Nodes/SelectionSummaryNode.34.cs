/*
 * Models the selection summary of a grid in the panel designer. It shows the rows a user has
 * picked either as a simple grid or through a web panel chosen in DynamicLayout. GridSummaryRender
 * drives almost everything: the icon, which properties are visible, which abstract web form is
 * produced, and whether load code is emitted. When GridSummaryRender is None,
 * GetGridAbstractWebForm writes a grid with a remove-action column, one column per
 * SelectionSummaryFieldNode child, and hidden columns for unshown selected keys. In DynamicLayout
 * mode, UpdateLayoutContent adds a field child for each unfilled layout variable slot, and the
 * transformation methods point the layout's Remove action at the grid's SelectedItemRemoveAction
 * variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Common.Factories;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.WidgetNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Fixed values with no parent-grid input: the summary always pages one page at a time and
		/// uses a grid scroll bar.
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
		/// Only DynamicLayout gets the SelectionSummary icon; None, Grid and any other value fall
		/// through to Columns.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (GridSummaryRender)
				{
					case GridSummaryRender_Enum.None:
						return "Columns";
					case GridSummaryRender_Enum.DynamicLayout:
						return "SelectionSummary";
				}
				return "Columns";
			}
		}

		/// <summary>
		/// Every child is refused deletion, so field children created by UpdateLayoutContent stay
		/// in place.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Read by ImageName, IsVisibleProperty, GetAbstractWebForm, RequiresDeleteActionVariable,
		/// UpdateLayoutContent and AppendSelectionSummaryGridLoadCode, so a change here alters
		/// generation as well as display.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// Its default is taken by GetDefaultValue from the WebPanelDesignerSettings of the form
		/// designer part.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Shown only when the parent grid's layout object supports an All tab or an All textblock,
		/// as checked in IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set { SetPropertyValue("AllItemsCaption", value); }
		}

		/// <summary>
		/// Shown only when the parent grid's layout object supports a Selected tab or a Selected
		/// textblock.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// Class for the remove-action column; it defaults to Image_Action and is visible only when
		/// GridSummaryRender is Grid.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Grid")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Called)]
		[Category("DynamicLayout")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				// Resetting the stored version to -1 on every assignment keeps a version number
				// recorded for one layout from being kept after another layout is chosen.
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Always hidden in the property grid (IsVisibleProperty returns false for it); it holds
		/// the structure version recorded for the current layout, or -1 right after DynamicLayout
		/// is set.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set
			{
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value);
			}
		}

		/// <summary>
		/// The four column counts share one rule: their defaults come from GetColumnsForScreenSize
		/// with the matching multi_columns key. They reach layout generation through
		/// GetColumnsExtraSmall and its siblings below.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Both caption cases look up the parent grid's responsive layout object in
		/// LayoutObjectCache, so they need a BaseGridNode ancestor. Property names not listed here
		/// are visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllItemsCaption":
					{
						LayoutObject grid = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
						return grid.SupportsSelectionSummaryAllTab || grid.SupportsSelectionSummaryAllTextblock;
					}
				case "SelectedItemsCaption":
					{
						LayoutObject grid = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
						return grid.SupportsSelectionSummarySelectedTab || grid.SupportsSelectionSummarySelectedTextblock;
					}
				case "NoItemsSelectedCaption":
					return true;
				case "RemoveItemActionClass":
					// Only the Grid value shows this class; in None mode it is hidden even though
					// GetGridAbstractWebForm uses it.
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "DynamicLayout":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// All layout-related settings appear together, and only in DynamicLayout mode.
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true with a value for the names handled below. For any other name it returns
		/// false and sets value to null, so the framework default applies.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					// The key strings are the custom property names that GetColumnsForScreenSize
					// searches for in the layout's web form.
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
				case "NoItemsSelectedCaption":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case "AllItemsCaption":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "RemoveItemActionClass":
					// A new ClassType bound to the current model is built on each call rather than
					// shared.
					value = new ClassType(this.FormDesignerPart.Model, "Image_Action");
					return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Loads the layout web panel's WebFormPart XML and takes the first grid element. It reads
		/// that element's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, which holds a second XML
		/// document. If that document contains, for example, Property with Name multi_columns_md
		/// and Value 3, then ColumnsMedium defaults to 3. With no layout, no such attribute, or no
		/// matching Name, the result is 1.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (this.DynamicLayout != null)
			{
				string voorSchemaXml = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument xd = new XmlDocument();
				xd.LoadXml(voorSchemaXml);
				var node = xd.SelectSingleNode("//grid");
				XmlAttribute attribute = node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

				if (attribute != null)
				{
					string attributeValue = attribute.Value;
					XmlDocument xmlCustomPro = new XmlDocument();
					xmlCustomPro.LoadXml(attributeValue);
					// The XPath matches the Name element by its text. The code then climbs to its
					// Property parent to read the sibling Value.
					var customProNode = xmlCustomPro.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (customProNode != null)
					{
						// The Value text must be an integer, because int.Parse throws on anything
						// else.
						return int.Parse(customProNode.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}

			return 1;
		}

		/// <summary>
		/// None yields the simple grid form and DynamicLayout yields the layout-based form. Any
		/// other value, including Grid, yields null.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			switch (GridSummaryRender)
			{
				case GridSummaryRender_Enum.None:
					return GetGridAbstractWebForm(webFormPart);
				case GridSummaryRender_Enum.DynamicLayout:
					return GetDynamicLayoutAbstractWebForm(webFormPart);
			}
			return null;
		}

		/// <summary>
		/// Takes the designer root of the chosen layout and lets it build the grid form, with this
		/// node as the content provider. The method name map passed along is always empty here.
		/// DynamicLayout must be set before this is called.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> methodNameTransformationMap = this.GetMethodNameTransformationMap(layout);
			return layout.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}

		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();
			// A plain GridNode uses its own theme; any other BaseGridNode kind falls back to the
			// Grid_WorkWith theme.
			string gridName = grid is GridNode ? grid.Theme.ToString() : "Grid_WorkWith";
			sb.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), gridName));
			// The first column is always the remove-action variable, styled with
			// RemoveItemActionClass.
			sb.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));
			foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				field.AppendAbstractGridWebForm(sb, webFormPart);
			}
			// Each selected key item that no field child already shows still gets a column, with
			// ColVisible set to false. Example: with keys A and B where only A has a field child,
			// one hidden column is added, named by B's SelectionSummaryVariableName.
			foreach (IGridItem item in grid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["ColVisible"] = false;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, null, null, null, properties));
			}
			sb.Append(WebLayoutHelper.EndSimpleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// In None mode the variable is always needed. In DynamicLayout mode it is needed only if
		/// the layout defines an action named Remove. In Grid mode it is never needed.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.None || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		private bool LayoutHasRemoveAction()
		{
			if (this.DynamicLayout != null)
			{
				LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
				return layout.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set. For each variable slot in the
		/// layout's UI elements it creates a field child and tries to bind GridFieldName in this
		/// order: primary key, then description, then image, then domain. Each later step runs only
		/// while the name is still empty.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				if (this.DynamicLayout != null)
				{
					BaseGridNode grid = GetParent<BaseGridNode>();
					LayoutDefinitionUIElementsNode elements = GetUIElementsNode();
					var model = this.FormDesignerPart.Model;
					var _variables = elements.GetChildrenByType<LayoutDefinitionVariableNode>();

					foreach (LayoutDefinitionVariableNode lv in _variables)
					{
						// The negated All is true when some child already uses this slot name.
						// Existing slots are therefore skipped, and repeated calls add no
						// duplicates.
						if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != lv.InternalName))
						{
							continue;
						}
						SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, (FormDesignerPart)this.FormDesignerPart);
						field.LayoutSlotName = lv.InternalName;
						// Is a primary key
						if (lv.PreferPrimaryKey)
						{
							// Slots that prefer a primary key take the first selected key item,
							// and First throws if the grid has none.
							field.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
						}
						//is Description
						else if (lv.PreferDescriptionAttribute)
						{
							// With a base table, the code looks for the grid attribute that is the
							// base transaction's description attribute.
							if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
							{
								if (grid.BaseTrn != null)
								{
									Attribute trnDA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
									IGridAttributeNode gridAttributeNode = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key);
									field.GridFieldName = gridAttributeNode != null ? gridAttributeNode.InternalName : null;
								}
							}
							else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
							{
								Attribute trnDA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								// Without a base table, it looks for a grid variable based on that
								// description attribute.
								IGridVariableNode gridVariableNode = grid.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Attribute && variable.BasedOn.ObjKey == trnDA.Key);
								field.GridFieldName = gridVariableNode != null ? gridVariableNode.InternalName : null;
							}
							if (String.IsNullOrEmpty(field.GridFieldName))
							{
								// Fallback: the first grid item of a character type (CHARACTER,
								// VARCHAR or LONGVARCHAR).
								IGridItem textItem = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR);
								field.GridFieldName = textItem != null ? textItem.InternalName : null;
							}
						}
						//is Image
						if (String.IsNullOrEmpty(field.GridFieldName) && lv.PreferImageAttribute)
						{
							// Reached only while nothing is bound yet. It follows the same
							// base-table and variable split as the description step, but uses the
							// transaction's image attribute, skipping the lookup when there is
							// none.
							if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && grid.BaseTrn != null)
							{
								Attribute timage = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (timage != null)
								{
									IGridAttributeNode gridAttributeNode = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == timage.Key);
									field.GridFieldName = gridAttributeNode != null ? gridAttributeNode.InternalName : null;
								}
							}
							else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
							{
								Attribute timage = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (timage != null)
								{
									IGridVariableNode gridVariableNode = grid.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Attribute && variable.BasedOn.ObjKey == timage.Key);
									field.GridFieldName = gridVariableNode != null ? gridVariableNode.InternalName : null;
								}
							}
							if (String.IsNullOrEmpty(field.GridFieldName))
							{
								// Fallback: the first BITMAP grid item.
								IGridItem imageItem = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP);
								field.GridFieldName = imageItem != null ? imageItem.InternalName : null;
							}
						}
						//attribute, variable or item based on domain
						if (String.IsNullOrEmpty(field.GridFieldName) && lv.PreferAttributesBasedOnDomain != null)
						{
							Domain domain = lv.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
							if (domain != null)
							{
								// The domain step tries, in turn, a grid attribute in that domain,
								// then a variable based on the domain, and finally any grid item
								// whose data type equals the domain's type.
								IGridAttributeNode grid_attribute = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain);
								field.GridFieldName = grid_attribute != null ? grid_attribute.InternalName : null;
								if (String.IsNullOrEmpty(field.GridFieldName))
								{
									IGridVariableNode grid_variable = grid.GridVariables.FirstOrDefault(s => s.BasedOn.BasedOn == BasedOnType.DomainBased && s.BasedOn.ObjKey == lv.PreferAttributesBasedOnDomain.ObjKey);
									field.GridFieldName = grid_variable != null ? grid_variable.InternalName : null;
								}
								if (String.IsNullOrEmpty(field.GridFieldName))
								{
									IGridItem grid_item = grid.GridItems.FirstOrDefault(s => s.DataType == domain.Type);
									field.GridFieldName = grid_item != null ? grid_item.InternalName : null;
								}
							}
						}

						// The field is added even when no step matched, leaving GridFieldName null
						// or empty.
						AddNewChild(field);
					}
				}
			}
		}

		/// <summary>
		/// Yields null when the layout's designer root is not a LayoutDefinitionRootNode.
		/// DynamicLayout must not be null.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// The node itself fills the layout's Remove slot; GetContentNodes appends it after the
		/// field children for that reason.
		/// </summary>
		public string LayoutSlotName
		{
			get { return "Remove"; }
		}

		/// <summary>
		/// Uses the same SelectedItemsGrid id as GetGridAbstractWebForm, so both refer to the same
		/// control.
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

		public string GetUserRegionControlName()
		{
			return this.InternalName + "_UserRegion";
		}

		/// <summary>
		/// Example: a parent named Grid1 and a layout named Card give Grid1_SelectionSummary_Card.
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			// Returns the same set of selected keys that GetGridAbstractWebForm adds as hidden
			// columns: those no field child maps to.
			return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => (GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k))).Select(v => v.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Only children that declare a non-empty slot name are included, and this node comes
			// last.
			return Children.Where(c => c is IDynamicLayoutContentNode && !String.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName))
							.Append(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			// No method names are renamed; the map is always empty.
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

		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// In the generated XML, each node matched by the Remove action's XPath gets its
			// attribute value set to the grid's SelectedItemRemoveAction variable with the &
			// prefix. Nothing changes when the layout has no Remove action.
			LayoutDefinitionActionNode actionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (actionNode != null)
			{
				foreach (XmlNode action in xml.SelectNodes(actionNode.VariableXpathSearchExpression))
				{
					action.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode actionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (actionNode != null)
			{
				// Maps the layout action's Action variable to the grid's remove variable.
				// Dictionary.Add throws if that key was already mapped.
				variableNameMap.Add("&" + actionNode.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		/// <summary>
		/// The only command offered is the one that opens the layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Emits code only in DynamicLayout mode, and needs DynamicLayout set. It first clears the
		/// variables of field children not tied to a grid field. It then appends the layout's Load
		/// event source, mapped through this node and wrapped in start and end marker lines naming
		/// the layout.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}
				LayoutDefinitionUIElementsNode elements = GetUIElementsNode();
				LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)elements.FormDesignerPart.RootElement;
				string luego = (elements.Parent as LayoutDefinitionRootNode).GetMappedSource(layout.GetStandardEventNameSourceFromId("Load"), this);
				// Marker lines and code are written only when the mapped source has something
				// other than whitespace.
				if (!String.IsNullOrEmpty(luego.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(luego);
					sb.AppendLine(String.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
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
