/*
 * Defines the designer node that shows the rows selected in a parent grid, either as a simple grid
 * or through a chosen layout web panel. Its settings live in the node's property bag through
 * GetPropertyValue and SetPropertyValue. IsVisibleProperty and GetDefaultValue decide which of
 * them the designer shows and what they default to. GetAbstractWebForm picks the generation path
 * from GridSummaryRender, and UpdateLayoutContent fills the layout's variable slots with
 * SelectionSummaryFieldNode children. The parent BaseGridNode supplies control names, variable
 * names and the selected key items that every generation path uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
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
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof (Icons), InternalNameVisible = false,  ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Any value other than DynamicLayout, Grid included, shows the "Columns" icon.
		/// </summary>
		public override string ImageName => GridSummaryRender == GridSummaryRender_Enum.DynamicLayout ? "SelectionSummary" : "Columns";

		/// <summary>
		/// Returns false for every child, so the designer cannot delete field children one by one;
		/// UpdateLayoutContent adds them instead.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Chooses the path taken by GetAbstractWebForm, UpdateLayoutContent and
		/// AppendSelectionSummaryGridLoadCode. It also decides which of the layout-only or
		/// grid-only properties are visible.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// The default is read from WebPanelDesignerSettings in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Visible only when the parent grid's responsive layout object supports an "all" tab or
		/// textblock, as checked in IsVisibleProperty.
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
		/// Shown only for Grid rendering. It defaults to the "Image_Action" class and is used for
		/// the remove column's variable in GetGridAbstractWebForm.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Grid")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		/// <summary>
		/// The setter also resets the stored structure version to -1, so no version recorded for
		/// the previous layout carries over to the newly chosen one.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[KBObjectReferenceSettings(typeof (WebPanel), DeclareReferences = (ReferenceType)1)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Bookkeeping only: IsVisibleProperty returns false for it, so it never appears in the
		/// property grid.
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
		/// The default comes from the layout's grid custom properties through
		/// GetColumnsForScreenSize, which gives 1 when nothing is found.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Properties not listed in the switch are visible. Each caption check looks up the parent
		/// grid's ResponsiveLayoutObject in LayoutObjectCache, so the node needs a BaseGridNode
		/// ancestor that has a responsive layout object.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			LayoutObject layoutObject = null;
			switch (propertyName)
			{
				case "DynamicLayout":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				case "SelectedItemsCaption":
					// Shown when the layout object supports either a "selected" tab or a
					// "selected" textblock.
					layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
				case "AllItemsCaption":
					layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
				case "RemoveItemActionClass":
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
			}
			return true;
		}

		/// <summary>
		/// Returns true and sets value for the listed properties. It returns false with a null
		/// value for any other property, which leaves the default to the caller.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "NoItemsSelectedCaption": value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).NoItemsSelectedCaption; return true;
				case "AllItemsCaption":        value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AllItemsCaption;        return true;
				case "SelectedItemsCaption":   value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).SelectedItemsCaption;   return true;
				case "RemoveItemActionClass":
					value = new ClassType(FormDesignerPart.Model, "Image_Action");
					return true;
				// Each screen size reads its own key, so ColumnsMedium, for example, looks up
				// "multi_columns_md".
				case "ColumnsExtraSmall": value = GetColumnsForScreenSize("multi_columns_xs"); return true;
				case "ColumnsSmall":      value = GetColumnsForScreenSize("multi_columns_sm"); return true;
				case "ColumnsMedium":     value = GetColumnsForScreenSize("multi_columns_md"); return true;
				case "ColumnsLarge":      value = GetColumnsForScreenSize("multi_columns_lg"); return true;
			}
			return false;
		}

		/// <summary>
		/// Loads the layout web panel's editable web form XML and takes the first grid element. Its
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document, which is
		/// searched for a Property whose Name equals propName. For example,
		/// &lt;Property&gt;&lt;Name&gt;multi_columns_sm&lt;/Name&gt;&lt;Value&gt;2&lt;/Value&gt;&lt;/Property&gt;
		/// gives ColumnsSmall a value of 2.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string partContent = ((WebFormPart)((KBObject)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<WebFormPart>()).EditableContent;
				XmlDocument lDoc = new XmlDocument();
				lDoc.LoadXml(partContent);

				// "//grid" selects the first grid element in document order.
				XmlAttribute lProp = (XmlAttribute)lDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (lProp != null)
				{
					string lPropValueAsXml = lProp.Value;
					XmlDocument innerDoc = new XmlDocument();
					innerDoc.LoadXml(lPropValueAsXml);
					// propName is placed inside the XPath text as it stands; the callers pass one
					// of the four fixed keys from GetDefaultValue.
					XmlNode colPropNode = innerDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (colPropNode != null)
						return int.Parse(colPropNode.ParentNode.SelectSingleNode("./Value").InnerText);
				}
			}

			// Used when there is no layout, no custom-properties attribute or no matching
			// property, giving one column.
			return 1;
		}

		/// <summary>
		/// Returns null for any rendering value other than Grid or DynamicLayout.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			switch (GridSummaryRender)
			{
				case GridSummaryRender_Enum.Grid:
					return GetGridAbstractWebForm(webFormPart);
				case GridSummaryRender_Enum.DynamicLayout:
					return GetDynamicLayoutAbstractWebForm(webFormPart);
			}
			return null;
		}

		/// <summary>
		/// Loads the layout web panel's designer root and has it generate the grid form, with this
		/// node as the content provider. DynamicLayout must be set. The transformation map comes
		/// from GetMethodNameTransformationMap, which returns an empty map here.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			var layoutDefinitionRootNode = (LayoutDefinitionRootNode)(((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>()).RootElement;
			Dictionary<string, string> abstractWebFormTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, abstractWebFormTransformationMap);
		}

		/// <summary>
		/// Builds a simple grid named from the parent's "SelectedItemsGrid" id. The remove-action
		/// variable column comes first, then the column of each field child in child order, then a
		/// hidden column for each selected key item not already shown.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			StringBuilder res = new StringBuilder();

			// Parents that are not a GridNode get the fixed "Grid_WorkWith" theme.
			string gridTheme = gridNode is GridNode ? gridNode.Theme.ToString() : "Grid_WorkWith";
			res.Append(WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), gridTheme));
			res.Append(WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), String.Empty));

			foreach (SelectionSummaryFieldNode fieldNode in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				fieldNode.AppendAbstractGridWebForm(res, webFormPart);
			}

			// Leaves out key items that a field child already binds, so each key appears once. For
			// example, with two keys and one of them shown by a field, one hidden column is added.
			// GetInvisibleVariables uses the same filter.
			IEnumerable<IGridItem> selectedKeyItems = gridNode.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k));

			foreach (var k in selectedKeyItems)
			{
				Dictionary<string, object> lprops = new Dictionary<string, object>();
				lprops["ColVisible"] = false;

				res.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, lprops));
			}

			res.Append(WebLayoutHelper.EndSimpleGrid());

			return res.ToString();
		}

		/// <summary>
		/// Grid rendering needs the remove-action variable in every case; layout rendering needs it
		/// only when the layout's UI elements contain an action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}

			return false;
		}

		/// <summary>
		/// For each layout variable slot that no field child claims yet, adds a new field child and
		/// picks its grid field by preference: primary key, then description, then image, then
		/// domain. Existing children are left untouched, so later calls add only slots that are
		/// new.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
			{
				return;
			}

			var gridNode = GetParent<BaseGridNode>();

			LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();

			var model = (KBModel)FormDesignerPart.Model;
			foreach (LayoutDefinitionVariableNode variableNode in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// Skips the slot when some existing child's LayoutSlotName already equals the slot
				// name.
				if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != variableNode.InternalName))
				{
					continue;
				}

				SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, FormDesignerPart);
				f.LayoutSlotName = variableNode.InternalName;

				if (variableNode.PreferPrimaryKey)
				{
					// First() needs the grid to have at least one selected key item.
					f.GridFieldName = gridNode.GetSelectedKeyItems().First().InternalName;
				}
				else if (variableNode.PreferDescriptionAttribute)
				{
					// With a base table, the grid attribute whose key matches the transaction's
					// description attribute is chosen. Without one, the grid variable based on
					// that attribute is chosen.
					if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && gridNode.BaseTrn != null)
					{
						Attribute descriptionAttribute = (Attribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
						if (descriptionAttribute != null)
						{
							f.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key)?.InternalName;
						}
					}
					else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
					{
						Attribute descriptionAttribute = (Attribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
						if (descriptionAttribute != null)
						{
							f.GridFieldName = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == (BasedOnType)2 && v.BasedOn.ObjKey == descriptionAttribute.Key)?.InternalName;
						}
					}
					// If no field was matched, falls back to the first grid item whose data type
					// is one of the three listed.
					if (string.IsNullOrEmpty(f.GridFieldName))
					{
						f.GridFieldName = gridNode.GridItems.FirstOrDefault(a => a.DataType == (eDBType)5 || a.DataType == (eDBType)13 || a.DataType == (eDBType)8)?.InternalName;
					}
				}

				// The image preference is tried only while no field name has been found yet. It
				// follows the same base-table and variable steps as the description preference,
				// using the image attribute.
				if (string.IsNullOrEmpty(f.GridFieldName) && variableNode.PreferImageAttribute)
				{
					if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && gridNode.BaseTrn != null)
					{
						Attribute imageAttribute = (Attribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
						if (imageAttribute != null)
						{
							f.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key)?.InternalName;
						}
					}
					else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
					{
						Attribute imageAttribute = (Attribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
						if (imageAttribute != null)
						{
							f.GridFieldName = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == (BasedOnType)2 && v.BasedOn.ObjKey == imageAttribute.Key)?.InternalName;
						}
					}
					if (string.IsNullOrEmpty(f.GridFieldName))
					{
						f.GridFieldName = gridNode.GridItems.FirstOrDefault(a => a.DataType == (eDBType)7)?.InternalName;
					}
				}

				// Domain matching tries, in order, a grid attribute whose domain is that domain, a
				// grid variable based on the domain's key, and then any grid item with the
				// domain's data type.
				if (string.IsNullOrEmpty(f.GridFieldName) && variableNode.PreferAttributesBasedOnDomain != null)
				{
					Domain domain = variableNode.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
					if (domain != null)
					{
						f.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain)?.InternalName;
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							f.GridFieldName = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == (BasedOnType)1 && v.BasedOn.ObjKey == variableNode.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
						}
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							f.GridFieldName = gridNode.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
						}
					}
				}

				// The child is added even when GridFieldName stayed empty, so the slot counts as
				// claimed on later calls.
				AddNewChild(f);
			}
		}

		/// <summary>
		/// Returns null when the layout's designer root is not a LayoutDefinitionRootNode.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// Slot name of this node itself, which GetContentNodes appends after the field children.
		/// </summary>
		public string LayoutSlotName => "Remove";

		/// <summary>
		/// Gives the same control name as the grid built in GetGridAbstractWebForm.
		/// </summary>
		public string GetGridControlName()
		{
			return ((BaseGridNode)GetParent<BaseGridNode>()).GetControlNameFromId("SelectedItemsGrid");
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

		/// <summary>
		/// With a parent named "Grid1" and a layout named "Card", for example, this gives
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
		/// Uses the same filter as the hidden columns in GetGridAbstractWebForm and returns the
		/// selection-summary variable name of each key left over.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return ((BaseGridNode)GetParent<BaseGridNode>()).GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Keeps children that are content nodes with a non-empty slot name, then appends this
			// node last.
			return Children.Where(c => c is IDynamicLayoutContentNode && !String.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return ((BaseGridNode)GetParent<BaseGridNode>()).GetVariableNameFromId(id);
		}

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			// Supplies no method renaming, since the map is empty.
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
		/// Takes the first layout child named "Remove". Every XML node matched by its variable
		/// XPath gets its "attribute" value replaced by "&amp;" followed by the grid's
		/// SelectedItemRemoveAction variable name.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeActionNode = null;
			foreach (BaseDesignerNode n in layoutNode.Children)
			{
				if (n.InternalName == "Remove")
				{
					removeActionNode = (LayoutDefinitionActionNode)n;
					break;
				}
			}
			if (removeActionNode != null)
			{
				foreach (XmlNode refNode in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
				{
					refNode.Attributes["attribute"].Value = "&" + ((BaseGridNode)GetParent<BaseGridNode>()).GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// Maps the layout Remove action's "Action" variable, with its "&" prefix, onto the
			// grid's SelectedItemRemoveAction variable. Dictionary.Add throws if that key is
			// already in variableNameMap.
			DynamicLayoutActionNode removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeActionNode != null)
			{
				variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + ((BaseGridNode)GetParent<BaseGridNode>()).GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			// Load code is produced only for the layout rendering with a selected layout; the plain grid needs none.
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
			{
				return;
			}

			// Each field child not bound to a grid field gets a SetEmpty() call on its
			// "EmptyVariable" variable.
			foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
			{
				sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
			}
			LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
			// The root is taken from the UI elements node's own designer part, which is the layout
			// panel's part and not this node's.
			var layoutDefinitionRootNode = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;

			// Maps the layout's Load event source through this node. The block is emitted only
			// when the result is not blank, wrapped in start and end marker comments that name the
			// layout.
			string layoutCode = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinitionRootNode.GetStandardEventNameSourceFromId("Load"), this);
			if (!string.IsNullOrEmpty(layoutCode.Trim()))
			{
				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
				sb.AppendLine(layoutCode);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
			}
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
