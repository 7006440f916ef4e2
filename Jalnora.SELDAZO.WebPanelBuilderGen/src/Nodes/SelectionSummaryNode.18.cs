/*
 * Models a grid's selection summary in the designer. GridSummaryRender picks one of two
 * renderings: a simple grid, or the form of a referenced web panel that defines a dynamic layout.
 * In Grid mode the node builds the grid markup itself from its SelectionSummaryFieldNode children
 * and the parent grid's selected keys. In DynamicLayout mode the layout's root node builds the
 * form, and this node supplies slot content, name mappings, hidden variables and Load code through
 * the layout content interfaces. UpdateLayoutContent fills layout variable slots with new field
 * children. Property visibility and defaults come from IsVisibleProperty and GetDefaultValue, and
 * the column counts are read from the layout's grid custom properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Core.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Jalnora.SELDAZO.ObjectDesigner.Design.Tokens;
using Jalnora.SELDAZO.ObjectDesigner.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), 
		InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, LayoutNodes.ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Only DynamicLayout shows the "SelectionSummary" image. Grid and any other enum value
		/// show "Columns".
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (GridSummaryRender)
				{
					case GridSummaryRender_Enum.Grid:
						return "Columns";
					case GridSummaryRender_Enum.DynamicLayout:
						return "SelectionSummary";
					default:
						return "Columns";
				}
			}
		}

		public string GetPagingMode()
		{
			return "OnePageAtATime";
		}

		public string GetScrollBar()
		{
			return "Grid";
		}

		/// <summary>
		/// Returns false whatever the child is, so no field child is ever reported as deletable.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		#region Properties

		/// <summary>
		/// This value picks which generator GetAbstractWebForm runs, which properties
		/// IsVisibleProperty shows, and whether UpdateLayoutContent and
		/// AppendSelectionSummaryGridLoadCode do anything.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// Its default comes from the designer settings through GetDefaultValue. IsVisibleProperty
		/// has no case for it, so it is always shown.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Shown only when the parent grid's responsive layout object supports an "all" tab or an
		/// "all" textblock.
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
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// Visible only in Grid mode. GetGridAbstractWebForm uses this class as the class of the
		/// remove-action variable column.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		/// <summary>
		/// A hard reference to the web panel whose form designer part holds the layout definition
		/// used in DynamicLayout mode.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Hard)]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set 
			{
				SetPropertyValue("DynamicLayout", value);
				// Any change of layout also sets the stored structure version to -1, so a version
				// recorded against the earlier layout is not kept.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// IsVisibleProperty always hides this property. It is written only by the DynamicLayout
		/// setter here.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// When unset, this and the other three column counts default through
		/// GetColumnsForScreenSize, which reads the layout grid's multi_columns_* custom property
		/// or falls back to 1.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		#endregion

		/// <summary>
		/// Names without a case, such as NoItemsSelectedCaption and GridSummaryRender, are visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "RemoveItemActionClass":
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "ColumnsLarge":
				case "ColumnsMedium":
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
				case "DynamicLayout":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "AllItemsCaption":
					// The node must sit under a BaseGridNode that has a responsive layout object.
					// That object's cached LayoutObject decides whether the caption has anywhere
					// to appear.
					LayoutObject layoutObject = Common.LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;

				case "SelectedItemsCaption":
					layoutObject = Common.LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
			}
			return true;
		}

		/// <summary>
		/// For each listed name, sets value and returns true. For any other name, returns false
		/// with value null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "RemoveItemActionClass":
					value = new ClassType(this.FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;
				case "NoItemsSelectedCaption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case "AllItemsCaption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "ColumnsExtraSmall":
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
				default:
					value = null;
					return false;
			}
		}

		/// <summary>
		/// Reads one column count from the layout web panel's form. The nested custom-properties
		/// XML is searched for a Property whose Name text equals propName, and the sibling Value is
		/// parsed. For example, Name "multi_columns_md" with Value "3" gives 3. The result is 1
		/// when no layout is set, the grid has no custom-properties attribute, or no property
		/// matches.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string originalOriwebForm = DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument recordDoc = new XmlDocument();
				recordDoc.LoadXml(originalOriwebForm);
				// The layout form must contain a grid element. The first one in document order is
				// used, and its attribute value is itself an XML document.
				XmlAttribute gridCustomProperties = recordDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

				if (gridCustomProperties != null)
				{
					string originalCustomPropertiesAsString = gridCustomProperties.Value;
					XmlDocument itemCustomProperties = new XmlDocument();
					itemCustomProperties.LoadXml(originalCustomPropertiesAsString);
					// propName is placed inside the XPath string literal. The callers in
					// GetDefaultValue pass only fixed names.
					XmlNode property = itemCustomProperties.SelectSingleNode($"//Property/Name[text()='{propName}']");

					// The Value text must be an integer, or int.Parse throws.
					if (property != null)
						return int.Parse(property.ParentNode.SelectSingleNode("./Value").InnerText);
				}
			}
			return 1;
		}

		#region IAbstractWebFormGenerator Members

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
					return null;
			}
		}

		/// <summary>
		/// The referenced object must be a WebPanel whose designer root is a
		/// LayoutDefinitionRootNode. This node is passed as the content provider, along with this
		/// form's root WebFormNode and the empty map from GetMethodNameTransformationMap.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this,
				((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}

		/// <summary>
		/// Builds the summary grid in a fixed order: the remove-action column first, then each
		/// field child's columns, then hidden key variables.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();

			StringBuilder sb = new StringBuilder();
			// A GridNode parent lends its own theme. Any other BaseGridNode kind gets
			// "Grid_WorkWith".
			if (gridNode is GridNode)
				sb.Append(Common.Helpers.WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), gridNode.Theme.ToString()));
			else
				sb.Append(Common.Helpers.WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), "Grid_WorkWith"));

			sb.Append(Common.Helpers.WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				f.AppendAbstractGridWebForm(sb, webFormPart);
			}

			// Adds, as hidden columns, the selected keys that no field child already shows. For
			// example, with keys A and B and one child related to A, only B's summary variable is
			// added. GetInvisibleVariables applies the same filter, so the two must change
			// together.
			foreach (IGridItem k in gridNode.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["ColVisible"] = false;
				sb.AppendLine(Common.Helpers.WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, properties));
			}

			sb.Append(Common.Helpers.WebLayoutHelper.EndSimpleGrid());

			return sb.ToString();
		}

		/// <summary>
		/// In DynamicLayout mode the variable is needed only when the layout defines a "Remove"
		/// action.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			//If grid, it allways requires the variable
			//If dynamic means the layout has to support Remove action
			return (GridSummaryRender == GridSummaryRender_Enum.Grid) || ((GridSummaryRender == GridSummaryRender_Enum.DynamicLayout) && LayoutHasRemoveAction());
		}

		/// <summary>
		/// Looks for a "Remove" action among the layout's UI element actions. Returns false when no
		/// layout is set.
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			if (this.DynamicLayout != null)
				return ((WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement
					.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			else
				return false;
		}



		#endregion

		#region Cached values

		/// <summary>
		/// Adds one field child for each layout variable slot that has none yet, so repeated calls
		/// only fill new slots. The grid field is chosen by a cascade of preferences: the first
		/// selected key, the transaction's description attribute, then its image attribute, then a
		/// domain. Each step runs only if the earlier ones left no name.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (this.GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || this.DynamicLayout == null)
				return;

			BaseGridNode baseTrnGrid = GetParent<BaseGridNode>();

			LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
			KBModel model = this.FormDesignerPart.Model;

			foreach (LayoutDefinitionVariableNode layoutVariable in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// Skips a slot when some child already holds its slot name, which prevents
				// duplicate children.
				if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutVariable.InternalName))
					continue;

				SelectionSummaryFieldNode child = new SelectionSummaryFieldNode(this, (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart);
				child.LayoutSlotName = layoutVariable.InternalName;

				if (layoutVariable.PreferPrimaryKey)
				{
					// Takes the first selected key item. The grid must have at least one, or First
					// throws.
					child.GridFieldName = baseTrnGrid.GetSelectedKeyItems().First().InternalName;
				}
				else if (layoutVariable.PreferDescriptionAttribute)
				{
					// With a base table, the description attribute is matched among the grid's
					// attributes by key. Without one, it is matched among grid variables based on
					// that attribute.
					if (baseTrnGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (baseTrnGrid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(baseTrnGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							IGridAttributeNode attributeItem = baseTrnGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key);
							child.GridFieldName = attributeItem != null ? attributeItem.InternalName : null;
						}
					}
					else if (baseTrnGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (baseTrnGrid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(baseTrnGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							IGridVariableNode variableItem = baseTrnGrid.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == BasedOnType.Attribute && @var.BasedOn.ObjKey == descriptionAttribute.Key);
							child.GridFieldName = variableItem != null ? variableItem.InternalName : null;
						}
					}

					// If no description field is found, the first grid item with a CHARACTER,
					// VARCHAR or LONGVARCHAR type is used instead.
					if (string.IsNullOrEmpty(child.GridFieldName))
					{
						IGridItem textItem = baseTrnGrid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.LONGVARCHAR || a.DataType == eDBType.VARCHAR);
						child.GridFieldName = textItem != null ? textItem.InternalName : null;
					}
				}

				// Reached only when the earlier steps left the name empty. So a slot that prefers
				// both description and image gets an image field only if no text field was found.
				if (string.IsNullOrEmpty(child.GridFieldName) && layoutVariable.PreferImageAttribute)
				{
					if (baseTrnGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (baseTrnGrid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(baseTrnGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (imageAttribute != null)
							{
								IGridAttributeNode attributeItem = baseTrnGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key);
								child.GridFieldName = attributeItem != null ? attributeItem.InternalName : null;
							}
						}
					}
					else if (baseTrnGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (baseTrnGrid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(baseTrnGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (imageAttribute != null)
							{
								IGridVariableNode variableItem = baseTrnGrid.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == BasedOnType.Attribute && @var.BasedOn.ObjKey == imageAttribute.Key);
								child.GridFieldName = variableItem != null ? variableItem.InternalName : null;
							}
						}
					}

					if (string.IsNullOrEmpty(child.GridFieldName))
					{
						// If no image field is found, the first BITMAP grid item is used.
						IGridItem imageItem = baseTrnGrid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP);
						child.GridFieldName = imageItem != null ? imageItem.InternalName : null;
					}
				}

				// Tries, in order: a grid attribute whose domain is this one, a grid variable
				// based on the domain, then any grid item with the domain's data type.
				if (string.IsNullOrEmpty(child.GridFieldName) && layoutVariable.PreferAttributesBasedOnDomain != null)
				{
					Domain domain = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
					if (domain != null)
					{
						IGridAttributeNode attributeItem = baseTrnGrid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
						child.GridFieldName = attributeItem != null ? attributeItem.InternalName : null;

						if (string.IsNullOrEmpty(child.GridFieldName))
						{
							IGridVariableNode variableItem = baseTrnGrid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == layoutVariable.PreferAttributesBasedOnDomain.ObjKey);
							child.GridFieldName = variableItem != null ? variableItem.InternalName : null;
						}

						if (string.IsNullOrEmpty(child.GridFieldName))
						{
							IGridItem typedItem = baseTrnGrid.GridItems.FirstOrDefault(v => v.DataType == domain.Type);
							child.GridFieldName = typedItem != null ? typedItem.InternalName : null;
						}
					}
				}

				// The child is added even when GridFieldName is still null or empty.
				// AppendSelectionSummaryGridLoadCode later clears EmptyVariable for children that
				// are not related to a grid field.
				AddNewChild(child);
			}
		}

		/// <summary>
		/// Requires DynamicLayout to be set. Returns null when the layout's root is not a
		/// LayoutDefinitionRootNode.
		/// </summary>
		private Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		#endregion

		#region ILayoutContent Members

		/// <summary>
		/// "Remove" is the same name that ApplyTransformation and AddControlsToTransformationMap
		/// look up among the layout actions.
		/// </summary>
		public string LayoutSlotName
		{
			get
			{
				return "Remove";
			}
		}

		/// <summary>
		/// Uses the same "SelectedItemsGrid" id as the Grid-mode markup, so both renderings name
		/// the grid control the same way.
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
			return InternalName + "_UserRegion";
		}

		#endregion

		/// <summary>
		/// For example, a parent named "Grid1" and a layout named "Card" give
		/// "Grid1_SelectionSummary_Card".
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
		/// Returns the summary variables of the selected keys that no field child shows, whatever
		/// slotsInWebForm holds. This matches the hidden columns in GetGridAbstractWebForm.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			BaseGridNode baseTrnGrid = GetParent<BaseGridNode>();

			return baseTrnGrid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			BaseGridNode baseTrnGrid = GetParent<BaseGridNode>();

			return baseTrnGrid.GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Keeps the children that are content nodes with a non-empty slot name, then appends this
		/// node last under its "Remove" slot.
		/// </summary>
		public System.Collections.Generic.IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			var l = Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append(this);
			return l.Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		/// <summary>
		/// Always returns a new empty map, so the layout keeps its method names.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			Dictionary<string, string> methodNameTransformationMap = new Dictionary<string, string>();
			return methodNameTransformationMap;
		}

		/// <summary>
		/// These four getters expose the column properties, which may be explicit or resolved
		/// defaults, to the dynamic layout generator.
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

		public DataSelector GetDataSelector()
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
		/// A child named "Remove" must be a LayoutDefinitionActionNode, or the cast throws. Each
		/// XML node matched by that action's XPath must have an "attribute" attribute, which is
		/// pointed at the grid's remove-action variable.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			//First find remove action on lyout node if it exits

			LayoutDefinitionActionNode removeAction = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeAction != null)
			{
				foreach (XmlNode node in xml.SelectNodes(removeAction.VariableXpathSearchExpression))
				{
					node.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		/// <summary>
		/// Maps the layout's remove-action variable to the grid's own. Dictionary.Add throws on a
		/// duplicate key, so each map must receive this entry only once.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeAction != null)
			{
				variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		/// <summary>
		/// Offers one command, which opens the referenced layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Does nothing outside DynamicLayout mode. Otherwise it clears the empty variable of each
		/// child not related to a grid field, then appends the layout's Load event source, mapped
		/// through this node.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout)
				return;

			foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
			{
				sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
			}

			LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)uiElementsNode.FormDesignerPart).RootElement;

			// GetMappedSource must return non-null text, because the result is trimmed next.
			// Whitespace-only code adds nothing, not even the markers.
			string code = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinitionRootNode.GetStandardEventNameSourceFromId("Load"), this);

			if (!string.IsNullOrEmpty(code.Trim()))
			{
				sb.AppendLine();
				// The start and end marker lines name the layout, so inherited code can be found
				// in the generated Load source.
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start",
					DynamicLayout.GetName(this.FormDesignerPart.Model)));

				sb.AppendLine(code);

				sb.AppendLine(string.Format("//- Code inherited form layout {0} end",
					DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}
		}

		/// <summary>
		/// Returns a fixed help page id for this node kind.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
