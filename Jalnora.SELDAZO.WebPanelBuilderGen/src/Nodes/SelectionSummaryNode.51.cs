/*
 * Describes a designer node under a grid node that shows the items selected in that parent grid,
 * either as a simple grid or through a web panel referenced as a dynamic layout. Its properties
 * are stored in the node's property bag; IsVisibleProperty and GetDefaultValue decide, by property
 * name, what is shown and how empty values are filled. GetAbstractWebForm branches on
 * GridSummaryRender to emit grid or layout markup. UpdateLayoutContent adds a
 * SelectionSummaryFieldNode child for each layout variable slot not yet filled, and the layout
 * interface methods bind the layout's "Remove" action to the parent grid's
 * SelectedItemRemoveAction variable.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.ComponentModel;
using System.Xml;
using GxAttribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, @"LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender")]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
	{
		/// <summary>
		/// Chooses the tree icon from the render mode: "SelectionSummary" for DynamicLayout,
		/// "Columns" for any other value.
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
		/// Render mode read by IsVisibleProperty, GetAbstractWebForm, RequiresDeleteActionVariable,
		/// UpdateLayoutContent and AppendSelectionSummaryGridLoadCode to pick between the grid and
		/// dynamic layout paths.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// When unset, GetDefaultValue supplies this caption from WebPanelDesignerSettings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}
		
		/// <summary>
		/// Shown only when the parent grid's responsive layout object supports an "all" tab or
		/// textblock; see IsVisibleProperty.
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
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// Shown only in Grid mode; its default is a ClassType named "Image_Action", built in
		/// GetDefaultValue.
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

		/// <summary>
		/// Web panel whose designer root must be a LayoutDefinitionRootNode; the layout generation,
		/// slot filling and Load code paths all read it through FormDesignerPart.Model.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Hard)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Every assignment, including reassigning the same reference, also sets the stored
				// structure version to -1, so the recorded version no longer refers to the earlier
				// layout.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}
		
		/// <summary>
		/// IsVisibleProperty returns false for this property in every case, so it stays hidden in
		/// the property grid.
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
		/// The default is read from the referenced layout's grid custom properties (key
		/// "multi_columns_xs") by GetColumnsForScreenSize, and is 1 when no layout is set.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Properties not listed in the switch, such as GridSummaryRender and
		/// NoItemsSelectedCaption, are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(SelectedItemsCaption):
				{
						// Relies on GetParent<BaseGridNode>() finding a grid ancestor; the layout
						// object is looked up again on each call, with no caching here.
						LayoutObject lo = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
						return lo.SupportsSelectionSummarySelectedTab || lo.SupportsSelectionSummarySelectedTextblock;
				}
				case nameof(AllItemsCaption):
				{
						LayoutObject lo = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
						return lo.SupportsSelectionSummaryAllTab || lo.SupportsSelectionSummaryAllTextblock;
				}
				case nameof(ColumnsExtraSmall):
				case nameof(ColumnsSmall):
				case nameof(ColumnsMedium):
				case nameof(ColumnsLarge):
				case nameof(DynamicLayout):
				{
					// Example: in Grid mode all four column counts and DynamicLayout return false,
					// while RemoveItemActionClass returns true.
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				}
				case nameof(LastDynamicLayoutStructureVersionNumber):
					return false;
				case nameof(RemoveItemActionClass):
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
			}

			return true;
		}

		/// <summary>
		/// Returns true with a value for the eight names handled below; for any other name it sets
		/// value to null and returns false, which leaves the default to the caller.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(AllItemsCaption):
					{
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
						return true;
					}
				case nameof(NoItemsSelectedCaption):
					{
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
						return true;
					}
				case nameof(SelectedItemsCaption):
					{
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
						return true;
					}
				case nameof(ColumnsExtraSmall):
					{
						value = GetColumnsForScreenSize("multi_columns_xs");
						return true;
					}
				case nameof(ColumnsSmall):
					{
						value = GetColumnsForScreenSize("multi_columns_sm");
						return true;
					}
				case nameof(ColumnsMedium):
					{
						value = GetColumnsForScreenSize("multi_columns_md");
						return true;
					}
				case nameof(ColumnsLarge):
					{
						value = GetColumnsForScreenSize("multi_columns_lg");
						return true;
					}
				case nameof(RemoveItemActionClass):
					{
						value = new ClassType(FormDesignerPart.Model, $"Image_Action");
						return true;
					}
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Reads the WebFormPart XML of the referenced layout, takes the first grid element and
		/// parses its PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document. In that
		/// document it finds the Property whose Name text equals propName and parses the sibling
		/// Value. Example: a Property with Name "multi_columns_md" and Value "3" yields 3 for
		/// ColumnsMedium. Each missing step returns 1; LoadXml throws XmlException on malformed
		/// XML.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			string attValue;
			XmlAttribute properties;
			string propertiesString;
			XmlNode gridProps;

			if (DynamicLayout != null)
			{
				attValue = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>()
					.EditableContent;

				XmlDocument domDoc = new XmlDocument();
				domDoc.LoadXml(attValue);
				// SelectSingleNode returns null when the layout form has no grid element; the
				// result then falls back to 1.
				XmlNode gridElement = domDoc.SelectSingleNode("//grid");
				if (gridElement == null)
					return 1;
				properties = gridElement.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			}
			else
			{
				return 1;
			}

			if (properties == null)
				return 1;

			propertiesString = properties.Value;

			XmlDocument propertiesDoc = new XmlDocument();
			propertiesDoc.LoadXml(propertiesString);

			// The Name text must match propName exactly, case included; the first match in
			// document order wins.
			gridProps = propertiesDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");

			if (gridProps == null)
				return 1;
			else
			{
				// int.Parse uses the current culture and throws FormatException when the Value
				// text is not an integer.
				return int.Parse(gridProps.ParentNode.SelectSingleNode("./Value").InnerText);
			}
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				return GetDynamicLayoutAbstractWebForm(webFormPart);
			else
				return GetGridAbstractWebForm(webFormPart);
		}
		
		/// <summary>
		/// Assumes DynamicLayout is set and resolves to a WebPanel whose designer root is a
		/// LayoutDefinitionRootNode. This node is passed as the content source, and the method map
		/// is always empty, so no method names are renamed.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanel dynamicLayout = (WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionRootNode transformationsRootNode = (LayoutDefinitionRootNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> methodMap = GetMethodNameTransformationMap(transformationsRootNode);
			return transformationsRootNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodMap);
		}

		/// <summary>
		/// Emits, in order: the grid header, a remove-action column, the columns of each field
		/// child in child order, and a hidden column for each selected key item not covered by a
		/// field. Example: with keys A and B and one field related to A, only B gets a hidden
		/// column, so every key still travels with the grid rows.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode gridNode;
			StringBuilder sb;

			gridNode = GetParent<BaseGridNode>();
			sb = new StringBuilder();

			string grid;
			// Only a GridNode supplies its own theme; any other BaseGridNode subtype uses the
			// fixed "Grid_WorkWith" class.
			if (gridNode is GridNode)
				grid = gridNode.Theme.ToString();
			else
				grid = "Grid_WorkWith";
			sb.Append(WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), grid));

			sb.Append(WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"),
				RemoveItemActionClass.ToString(), String.Empty));

			foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				f.AppendAbstractGridWebForm(sb, webFormPart);
			}

			Dictionary<string, object> parms;

			// The same key filter appears in GetInvisibleVariables, so the grid and layout paths
			// hide the same keys; keys are compared by reference with !=.
			foreach (var k in gridNode.GetSelectedKeyItems().Where(k =>
				GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				parms = new Dictionary<string, object>();
				parms["ColVisible"] = false;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(
					k.SelectionSummaryVariableName, null, null, null, parms));
			}

			sb.Append(WebLayoutHelper.EndSimpleGrid());

			return sb.ToString();
		}

		/// <summary>
		/// True in Grid mode; in DynamicLayout mode only when the layout defines a "Remove" action;
		/// false for any other render value.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return (GridSummaryRender == GridSummaryRender_Enum.Grid ||
			        (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout &&
			         LayoutHasRemoveAction()));
		}

		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				LayoutDefinitionRootNode layoutNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
				// Looks only at direct LayoutDefinitionActionNode children of the layout's UI
				// elements node, matching InternalName "Remove" exactly.
				return layoutNode.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}
		
		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set. Slots already bound by a field child
		/// are skipped, so repeated calls add fields for new slots but never duplicate or remove
		/// existing ones. The grid field is picked by a preference chain: primary key, description
		/// attribute, image attribute, domain. Each later step runs only while GridFieldName is
		/// still empty.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
				KBModel model = FormDesignerPart.Model;

				foreach (LayoutDefinitionVariableNode var in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// Negated All means some existing field already uses this slot name.
					if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != var.InternalName))
						continue;

					SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, FormDesignerPart);
					field.LayoutSlotName = var.InternalName;

					if (var.PreferPrimaryKey)
					{
						// Takes the first selected key item; First() throws
						// InvalidOperationException when the grid has none.
						field.GridFieldName = gridNode.GetSelectedKeyItems().First().InternalName;
					}
					else if (var.PreferDescriptionAttribute)
					{
						// With a base table the description attribute is sought among grid
						// attributes by entity key; without one, among grid variables based on
						// that attribute.
						if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (gridNode.BaseTrn != null)
							{
								GxAttribute trnDA = (GxAttribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								if (trnDA != null)
								{
									IGridAttributeNode descField = gridNode.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == trnDA.Key);
									field.GridFieldName = descField != null ? descField.InternalName : null;
								}
							}
						}
						else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
						{
							GxAttribute trnDA = (GxAttribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							if (trnDA != null)
							{
								IGridVariableNode descVar = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute
								                                                                        && v.BasedOn.ObjKey == trnDA.Key);
								field.GridFieldName = descVar != null ? descVar.InternalName : null;
							}
						}

						// Fallback: the first grid item whose data type is one of the three listed
						// codes.
						if (string.IsNullOrEmpty(field.GridFieldName))
						{
							IGridItem charField = gridNode.GridItems.FirstOrDefault(v => v.DataType == (eDBType)5 || v.DataType == (eDBType)13 || v.DataType == (eDBType)8);
							field.GridFieldName = charField != null ? charField.InternalName : null;
						}
					}

					// Image preference mirrors the description search, with a fallback to the
					// first item of data type code 7.
					if (string.IsNullOrEmpty(field.GridFieldName) && var.PreferImageAttribute)
					{
						if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (gridNode.BaseTrn != null)
							{
								GxAttribute trnIA = (GxAttribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (trnIA != null)
								{
									IGridAttributeNode imgField = gridNode.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == trnIA.Key);
									field.GridFieldName = imgField != null ? imgField.InternalName : null;
								}
							}
						}
						else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
						{
							GxAttribute trnIA = (GxAttribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (trnIA != null)
							{
								IGridVariableNode imgVar = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute
								                                                                       && v.BasedOn.ObjKey == trnIA.Key);
								field.GridFieldName = imgVar != null ? imgVar.InternalName : null;
							}
						}

						if (string.IsNullOrEmpty(field.GridFieldName))
						{
							IGridItem imgItem = gridNode.GridItems.FirstOrDefault(v => v.DataType == (eDBType)7);
							field.GridFieldName = imgItem != null ? imgItem.InternalName : null;
						}
					}

					// Domain preference tries, in order: grid attributes whose KB attribute is
					// based on the domain, grid variables based on the domain's key, and finally
					// any grid item with the domain's data type.
					if (string.IsNullOrEmpty(field.GridFieldName) && var.PreferAttributesBasedOnDomain != null)
					{
						Domain domain = var.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (domain != null)
						{
							IGridAttributeNode domainAtt = gridNode.GridAttributes.FirstOrDefault(a => (a.Attribute.GetKBObject(model) as GxAttribute).DomainBasedOn == domain);
							field.GridFieldName = domainAtt != null ? domainAtt.InternalName : null;

							if (string.IsNullOrEmpty(field.GridFieldName))
							{
								IGridVariableNode domainVar = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain
								                                                                          && v.BasedOn.ObjKey == var.PreferAttributesBasedOnDomain.ObjKey);
								field.GridFieldName = domainVar != null ? domainVar.InternalName : null;
							}

							if (string.IsNullOrEmpty(field.GridFieldName))
							{
								IGridItem typeField = gridNode.GridItems.FirstOrDefault(v => v.DataType == domain.Type);
								field.GridFieldName = typeField != null ? typeField.InternalName : null;
							}
						}
					}

					// The field is added even when no grid field matched, so its GridFieldName may
					// remain null.
					AddNewChild(field);
				}
			}
		}

		/// <summary>
		/// Returns null when the layout's designer root is not a LayoutDefinitionRootNode or has no
		/// UI elements child.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			LayoutDefinitionRootNode transformationsNode = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			
			LayoutDefinitionUIElementsNode uiElementsNode = transformationsNode?.GetChildByType<LayoutDefinitionUIElementsNode>();
			return uiElementsNode;
		}

		/// <summary>
		/// This node fills the layout's "Remove" slot itself, which is why GetContentNodes appends
		/// it after its children.
		/// </summary>
		public string LayoutSlotName
		{
			get
			{
				return "Remove";
			}
		}

		public string GetGridControlName()
		{
			// Shares the "SelectedItemsGrid" id with GetGridAbstractWebForm, so both paths name
			// the same grid control.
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
			// Example: InternalName "Summary" gives "Summary_UserRegion".
			return this.InternalName + "_UserRegion";
		}

		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// Example: parent "Grid1" and layout name "Card" give "Grid1_SelectionSummary_Card".
			return Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// slotsInWebForm is ignored; the result depends only on which selected keys lack a related
		/// field child.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k =>
					GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).
				Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Acts only in DynamicLayout mode. For each field not related to a grid field, it first
		/// emits a SetEmpty call on that field's EmptyVariable, then appends the layout's mapped
		/// Load event source between start and end marker comments. Blank Load code adds nothing.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where(
					f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}

				LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
				LayoutDefinitionRootNode transformationsNode =
					(LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
				string loadCode = (string) (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(
					transformationsNode.GetStandardEventNameSourceFromId("Load"), this);
				if (!string.IsNullOrWhiteSpace(loadCode))
				{
					sb.AppendLine();
					sb.AppendLine($"//+ Code inherited form layout {DynamicLayout.GetName(FormDesignerPart.Model)} start");
					sb.AppendLine(loadCode);
					sb.AppendLine($"//- Code inherited form layout {DynamicLayout.GetName(FormDesignerPart.Model)} end");
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}

		#region IDynamicLayoutContentNode
		/// <summary>
		/// Yields children that implement IDynamicLayoutContentNode with a non-empty slot name,
		/// then this node last; children without a slot name are left out.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return
				Children
					.Where((BaseDesignerNode c) =>
					{
						return c is IDynamicLayoutContentNode && !String.IsNullOrEmpty(((IDynamicLayoutContentNode) (c as IDynamicLayoutContentNode))?.LayoutSlotName);
					})
					.Append(this)
					.Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			// Auxiliary variables take their names from the parent grid, so they share the grid's
			// naming scope.
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			return new Dictionary<string, string>();
		}
		#endregion

		#region ILayoutContent
		public int GetColumnsExtraSmall()
		{
			// The ILayoutContent column getters return the stored values, or the layout-derived
			// defaults when unset.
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
		/// Finds the first direct child named "Remove". The cast throws if that child is not a
		/// LayoutDefinitionActionNode. Each node matched by its XPath gets its "attribute" value
		/// rewritten to the grid's SelectedItemRemoveAction variable, matching the variable used in
		/// Grid mode.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeActionNode != null)
			{
				foreach (XmlNode attribute in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
				{
					attribute.Attributes["attribute"].Value = "&" + base.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeActionNode != null)
			{
				// Dictionary.Add throws ArgumentException if the layout's action variable is
				// already mapped.
				variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}
		#endregion

		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
		{
			// Offers a single command, which opens the layout.
			yield return new CommandOpenLayout();
		}
	}
}
