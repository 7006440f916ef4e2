/*
 * Defines the designer node for a grid's selection summary, which renders either as a simple grid
 * or through a referenced dynamic-layout web panel. Property values live in the node's property
 * bag. IsVisibleProperty and GetDefaultValue decide, by property name, which properties show and
 * what their defaults are; the column defaults are read from the layout's grid custom properties.
 * GetAbstractWebForm dispatches on GridSummaryRender to build the summary markup.
 * UpdateLayoutContent adds a field child for each unfilled layout variable slot, and the remaining
 * interface members supply content nodes, hidden variables, name mappings and Load code to layout
 * generation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Paging mode and scroll bar are fixed values for the summary grid and do not depend on
		/// any property.
		/// </summary>
		public string GetPagingMode()
		{
			return "OnePageAtATime";
		}
		public string GetScrollBar()
		{
			return "Grid";
		}
		public override string ImageName
		{
			get
			{
				// Any render value other than DynamicLayout shows the columns icon.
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
		/// Returns false for every child, so the designer cannot delete any summary field under
		/// this node.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}
		/// <summary>
		/// Drives the dispatch in GetAbstractWebForm and the visibility of the remove-action class,
		/// layout reference and column properties.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// The default comes from the designer settings' NoItemsSelectedCaption through
		/// GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Shown only when the parent grid's responsive layout supports an all-items tab or
		/// textblock (see IsVisibleProperty).
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set { SetPropertyValue("AllItemsCaption", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// In grid mode this is the class of the remove-action column; its default is the
		/// "Image_Action" class.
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
		/// Web panel that supplies the layout in DynamicLayout mode; it is the source of the column
		/// defaults and the Remove action.
		/// </summary>
		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.WeakExternal)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Assigning a layout also resets the recorded structure version to -1, so the
				// stored number never belongs to the previously chosen layout.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// IsVisibleProperty always hides this property, whatever the render mode.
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
		/// Defaults to the layout's "multi_columns_xs" custom property, or 1 when it is absent (see
		/// GetColumnsForScreenSize); the other three column properties work the same way with their
		/// own keys.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Names not listed fall through to visible. In Grid mode, RemoveItemActionClass is
			// shown and DynamicLayout and the four column properties are hidden; DynamicLayout
			// mode reverses this.
			switch (propertyName)
			{
				case "ColumnsLarge":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "SelectedItemsCaption":
					{
						// Needs a parent BaseGridNode; the capabilities come from that grid's
						// responsive layout object, looked up in the layout cache for this model.
						LayoutObject layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
						return layout.SupportsSelectionSummarySelectedTab || layout.SupportsSelectionSummarySelectedTextblock;
					}
				case "RemoveItemActionClass":
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				case "ColumnsMedium":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "DynamicLayout":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "AllItemsCaption":
					{
						LayoutObject layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
						return layout.SupportsSelectionSummaryAllTab || layout.SupportsSelectionSummaryAllTextblock;
					}
				case "ColumnsSmall":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsExtraSmall":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
			}
			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returns true with a value for the eight listed names; any other name gets null and
			// false.
			switch (propertyName)
			{
				case "ColumnsLarge":
					value = GetColumnsForScreenSize("multi_columns_lg");
					return true;
				case "SelectedItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "RemoveItemActionClass":
					// A new class reference named "Image_Action" in the current model.
					value = new ClassType((KBModel)FormDesignerPart.Model, "Image_Action");
					return true;
				case "NoItemsSelectedCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case "ColumnsMedium":
					value = GetColumnsForScreenSize("multi_columns_md");
					return true;
				case "AllItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "ColumnsSmall":
					value = GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case "ColumnsExtraSmall":
					value = GetColumnsForScreenSize("multi_columns_xs");
					return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// With no layout set, no custom-properties attribute, or no matching property name, the
		/// result is 1. The custom-properties attribute holds a second XML document of Property
		/// elements, each with a Name and a Value. Example: for "multi_columns_md" and a Property
		/// whose Name is multi_columns_md and whose Value is 3, the method returns 3. int.Parse
		/// throws if the Value text is not an integer.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string layoutDef = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;

				XmlDocument xDoc = new XmlDocument();
				xDoc.LoadXml(layoutDef);
				// "//grid" takes the first grid element anywhere in the layout's web form.
				XmlAttribute customPropertiesAttribute = xDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customPropertiesAttribute != null)
				{
					string customProperties = customPropertiesAttribute.Value;
					XmlDocument xDocProperties = new XmlDocument();
					xDocProperties.LoadXml(customProperties);
					// Finds the Name element whose text equals propName; its parent's Value child
					// then holds the number.
					XmlNode node = xDocProperties.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (node != null)
					{
						return int.Parse(node.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			return 1;
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Any render value other than Grid or DynamicLayout yields null.
			if (GridSummaryRender == GridSummaryRender_Enum.Grid)
				return GetGridAbstractWebForm(webFormPart);

			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				return GetDynamicLayoutAbstractWebForm(webFormPart);

			return null;
		}

		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			// Both the panel's root web form node and the layout's designer root are handed on,
			// and the layout root builds the markup with this node as content provider.
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			// The map is always empty here; see GetMethodNameTransformationMap.
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);

			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, webFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}

		/// <summary>
		/// The grid's control name comes from the parent grid's "SelectedItemsGrid" id, matching
		/// GetGridControlName. Column order is the remove-action variable first, then whatever each
		/// summary field appends, then hidden key columns.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{

			BaseGridNode theGrid = GetParent<BaseGridNode>();
			string gridName;

			StringBuilder stInitialBlock = new StringBuilder();

			// A GridNode parent passes its theme as the grid name; any other grid kind uses
			// "Grid_WorkWith".
			if (theGrid is GridNode)
				gridName = theGrid.Theme.ToString();
			else
				gridName = "Grid_WorkWith";
			stInitialBlock.Append(WebLayoutHelper.BeginSimpleGrid(theGrid.GetControlNameFromId("SelectedItemsGrid"), gridName));

			stInitialBlock.Append(WebLayoutHelper.SimpleGridVariable(theGrid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				field.AppendAbstractGridWebForm(stInitialBlock, webFormPart);
			}

			// Only key items that no summary field relates to get a column, with ColVisible false.
			// Example: keys A and B with one field related to A gives a single hidden column for
			// B, named by B's SelectionSummaryVariableName.
			foreach (IGridItem gridVar in
				theGrid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> varAttributes = new Dictionary<string, object>();
				varAttributes["ColVisible"] = false;
				stInitialBlock.AppendLine(WebLayoutHelper.SimpleGridVariable(gridVar.SelectionSummaryVariableName, null, null, null, varAttributes));
			}

			stInitialBlock.Append(WebLayoutHelper.EndSimpleGrid());

			return stInitialBlock.ToString();
		}

		internal bool RequiresDeleteActionVariable()
		{
			// Grid mode always needs the remove-action variable. Dynamic-layout mode needs it only
			// when the layout declares a "Remove" action.
			return GridSummaryRender == GridSummaryRender_Enum.Grid ||
				(GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		private bool LayoutHasRemoveAction()
		{
			// Looks for an action named "Remove" among the action nodes under the layout's UI
			// elements node.
			if (DynamicLayout != null)
				return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement)
					.GetChildByType<LayoutDefinitionUIElementsNode>()
					.GetChildrenByType<LayoutDefinitionActionNode>()
					.Any(a => a.InternalName == "Remove");
			return false;
		}

		internal void UpdateLayoutContent()
		{
			// Does nothing unless the node is in dynamic-layout mode with a layout assigned. Each
			// layout variable slot becomes one new field, which takes its grid field by the slot's
			// preferences in this order: primary key, description, image, domain. Each later
			// preference is tried only while no field name has been found.
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				LayoutDefinitionUIElementsNode layoutUIElements = GetUIElementsNode();
				KBModel model = (KBModel)FormDesignerPart.Model;
				foreach (LayoutDefinitionVariableNode layoutVariable in layoutUIElements.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// Skips slots that an existing field already fills. Fields added earlier in
					// this loop count too, so repeated calls and repeated slot names create no
					// duplicates.
					if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutVariable.InternalName))
						continue;

					SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, (FormDesignerPart)FormDesignerPart);
					f.LayoutSlotName = layoutVariable.InternalName;

					if (layoutVariable.PreferPrimaryKey)
					{
						// First() requires the grid to have at least one selected key item.
						f.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
					}
					else if (layoutVariable.PreferDescriptionAttribute)
					{
						// With a base table, the match is the grid attribute for the transaction's
						// description attribute. Without one, it is a grid variable based on that
						// attribute.
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Attribute descriptionAttribute = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								IGridAttributeNode gridAttribute = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key);
								f.GridFieldName = gridAttribute == null ? null : gridAttribute.InternalName;
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
						{
							Attribute descriptionAttribute = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(gv => gv.BasedOn.BasedOn == BasedOnType.Attribute && gv.BasedOn.ObjKey == descriptionAttribute.Key);
							f.GridFieldName = gridVariable == null ? null : gridVariable.InternalName;
						}
						// Fallback: the first grid item of any kind whose type is character,
						// varchar or longvarchar.
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							IGridItem gridConstant = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR);
							f.GridFieldName = gridConstant == null ? null : gridConstant.InternalName;
						}
					}

					// Reached only when nothing has been assigned yet. A slot that prefers both
					// description and image therefore gets an image only when even the character
					// fallback found nothing.
					if (string.IsNullOrEmpty(f.GridFieldName) && layoutVariable.PreferImageAttribute)
					{
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Attribute imageAttribute = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								// Unlike the description attribute, the image attribute is checked
								// for null before its key is used.
								if (imageAttribute != null)
								{
									IGridAttributeNode gridAttribute = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key);
									f.GridFieldName = gridAttribute == null ? null : gridAttribute.InternalName;
								}
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
						{
							Attribute imageAttribute = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (imageAttribute != null)
							{
								IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(gv => gv.BasedOn.BasedOn == BasedOnType.Attribute && gv.BasedOn.ObjKey == imageAttribute.Key);
								f.GridFieldName = gridVariable == null ? null : gridVariable.InternalName;
							}
						}
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							// Fallback: the first grid item of bitmap type.
							IGridItem gridImage = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP);
							f.GridFieldName = gridImage == null ? null : gridImage.InternalName;
						}
					}

					if (string.IsNullOrEmpty(f.GridFieldName) && layoutVariable.PreferAttributesBasedOnDomain != null)
					{
						// The domain search tries, in order, a grid attribute based on the domain,
						// a grid variable based on the domain, and then any grid item whose type
						// equals the domain's type.
						Domain domain = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (domain != null)
						{
							IGridAttributeNode gridAttribute = grid.GridAttributes.FirstOrDefault(
								att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain);
							f.GridFieldName = gridAttribute == null ? null : gridAttribute.InternalName;
							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(gv => gv.BasedOn.BasedOn == BasedOnType.Domain && gv.BasedOn.ObjKey == layoutVariable.PreferAttributesBasedOnDomain.ObjKey);
								f.GridFieldName = gridVariable == null ? null : gridVariable.InternalName;
							}
							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								IGridItem gridItem = grid.GridItems.FirstOrDefault(gi => gi.DataType == domain.Type);
								f.GridFieldName = gridItem == null ? null : gridItem.InternalName;
							}
						}
					}

					// The field is added even when no grid field matched, and its GridFieldName
					// then stays null or empty.
					AddNewChild(f);
				}
			}
		}

		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			// Needs DynamicLayout to be set; the result is null when the layout's root element is
			// not a LayoutDefinitionRootNode.
			return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// Gives this node the layout's "Remove" slot, so GetContentNodes offers it as the content
		/// for that slot.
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

		public string GetUserRegionControlName()
		{
			// Example: a parent grid named Grid1 and layout name Card give
			// "Grid1_SelectionSummary_Card" from the method below.
			return this.InternalName + "_UserRegion";
		}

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
			// Applies the same filter as the hidden grid-mode columns: selected key items with no
			// related summary field, listed by their summary variable names. slotsInWebForm is not
			// consulted.
			return GetParent<BaseGridNode>().GetSelectedKeyItems()
				.Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k))
				.Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Children with an empty slot name are left out; this node is always appended last, as
			// the content for the Remove slot.
			return Children
				.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName))
				.Append(this)
				.Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		/// <summary>
		/// Returns a new empty map for any layout passed in.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			return new Dictionary<string, string>();
		}

		/// <summary>
		/// The four column getters pass the node's column properties on to layout generation.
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

		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Every XML node matched by the Remove action's XPath gets its attribute rebound to
			// "&" plus the parent grid's SelectedItemRemoveAction variable, the same variable that
			// grid mode uses.
			LayoutDefinitionActionNode removeAction = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeAction != null)
			{
				foreach (XmlNode remove in xml.SelectNodes(removeAction.VariableXpathSearchExpression))
				{
					remove.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// HTML form transformation is not supported for this node and always throws.
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeAction != null)
			{
				// Maps the layout's Remove action variable to the grid's remove-action variable.
				// Dictionary.Add throws if that key is already in the map.
				variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}

		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Yields one command, which opens the layout.
			yield return new CommandOpenLayout();
		}

		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			// Emits code only in dynamic-layout mode, which also needs DynamicLayout to be set.
			// Fields not related to a grid field have their empty variable cleared, and then the
			// layout's Load event source is appended after being mapped to this node.
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (SelectionSummaryFieldNode f in
					GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}
				LayoutDefinitionUIElementsNode layoutElements = GetUIElementsNode();
				LayoutDefinitionRootNode layoutDefinition = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;
				string eventSource = (layoutElements.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinition.GetStandardEventNameSourceFromId("Load"), this);
				// Whitespace-only source is skipped. Otherwise it is wrapped in start and end
				// marker comments that carry the layout's name.
				if (!string.IsNullOrEmpty(eventSource.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(eventSource);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
