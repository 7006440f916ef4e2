/*
 * A designer node for a grid's selection summary: it describes how the selected rows of its parent
 * BaseGridNode are shown, either as a plain grid or through a separate web panel chosen as a
 * dynamic layout. Its settings live in the node's property bag. IsVisibleProperty and
 * GetDefaultValue hide properties and fill in defaults according to the render mode, the designer
 * settings and the chosen layout's web form. UpdateLayoutContent adds one
 * SelectionSummaryFieldNode child for each variable slot in the layout, and the generation methods
 * iterate those same children. Generation and transformation link the layout's action named
 * "Remove" to the grid's SelectedItemRemoveAction variable.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using System.Xml;
using Jalnora.Architecture.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Paging mode and scroll bar are fixed answers that do not depend on any property of the
		/// node.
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
				// Any render mode other than DynamicLayout, including Grid, shows the "Columns"
				// image.
				if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				{
					return "SelectionSummary";
				}

				return "Columns";
			}
		}

		public bool CanDeleteChild(BaseDesignerNode child)
		{
			// Always false, so this check never allows the designer to delete a child of this
			// node.
			return false;
		}

		/// <summary>
		/// Chooses between the two render branches: it controls which properties IsVisibleProperty
		/// shows and which builder GetAbstractWebForm calls.
		/// </summary>
		[NodePropertyDefinition()]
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
		/// When unset, the value comes from GetDefaultValue, which reads the web panel designer
		/// settings.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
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
		/// IsVisibleProperty decides visibility from what the parent grid's responsive layout
		/// object supports.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string AllItemsCaption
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

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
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

		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[System.ComponentModel.Category("Grid")]
		public ClassType RemoveItemActionClass
		{
			get
			{
				return GetPropertyValue<ClassType>("RemoveItemActionClass");
			}
			set
			{
				SetPropertyValue("RemoveItemActionClass", value);
			}
		}

		/// <summary>
		/// A reference to a WebPanel whose FormDesignerPart root and WebFormPart are read as the
		/// layout definition.
		/// </summary>
		[KBObjectReferenceSettingsAttribute(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.KnowledgeBase)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[System.ComponentModel.Category("DynamicLayout")]
		public KBObjectReference DynamicLayout
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DynamicLayout");
			}
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Resets the stored structure version whenever a layout is assigned, so a number
				// recorded for an earlier layout does not carry over to the new one.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// IsVisibleProperty always returns false for this property, so it never appears in the
		/// property grid.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("")]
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
		/// The four column counts get their defaults from GetColumnsForScreenSize, which reads them
		/// from the chosen layout.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[System.ComponentModel.Category("DynamicLayout")]
		public int ColumnsExtraSmall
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

		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("DynamicLayout")]
		public int ColumnsSmall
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

		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[System.ComponentModel.Category("DynamicLayout")]
		public int ColumnsMedium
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

		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[System.ComponentModel.Category("DynamicLayout")]
		public int ColumnsLarge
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

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Names not matched by any case fall through to the final return and stay visible.
			LayoutObject layoutObject = null;

			switch (propertyName)
			{
				case "ColumnsLarge":
				case "ColumnsMedium":
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
				case "DynamicLayout":
				{
					// Column counts and the layout reference are shown only in DynamicLayout mode,
					// and the remove action class only in Grid mode.
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				}

				case "RemoveItemActionClass":
				{
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				}

				case "SelectedItemsCaption":
				{
					// Requires this node to sit under a BaseGridNode. The caption is shown if the
					// grid's layout object supports either a selected tab or a selected textblock.
					var grid = GetParent<BaseGridNode>();
					layoutObject = LayoutObjectCache.GetLayoutObject(grid.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);

					if (layoutObject.SupportsSelectionSummarySelectedTab)
					{
						return true;
					}

					return layoutObject.SupportsSelectionSummarySelectedTextblock;
				}

				case "AllItemsCaption":
				{
					var grid = GetParent<BaseGridNode>();
					// The same rule as SelectedItemsCaption, but it checks the "all items" tab or
					// textblock support.
					layoutObject = LayoutObjectCache.GetLayoutObject(grid.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);

					if (layoutObject.SupportsSelectionSummaryAllTab)
					{
						return true;
					}

					return layoutObject.SupportsSelectionSummaryAllTextblock;
				}

				case "LastDynamicLayoutStructureVersionNumber":
				{
					return false;
				}
			}

			return true;
		}

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// Returns true with a value for eight known property names, and false with null for
			// any other name, which leaves that property without a resolved default.
			switch (propertyName)
			{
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
					// The default class is always this fixed class name in the current model.
					value = new ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;
				}

				case "ColumnsExtraSmall":
				{
					// Each screen size reads its own key from the layout's custom properties, from
					// xs to lg.
					value = GetColumnsForScreenSize("multi_columns_xs");
					return true;
				}

				case "ColumnsSmall":
				{
					value = GetColumnsForScreenSize("multi_columns_sm");
					return true;
				}

				case "ColumnsMedium":
				{
					value = GetColumnsForScreenSize("multi_columns_md");
					return true;
				}

				case "ColumnsLarge":
				{
					value = GetColumnsForScreenSize("multi_columns_lg");
					return true;
				}
			}

			value = null;
			return false;
		}

		/// <summary>
		/// Loads the layout's web form XML and reads the PATTERN_ELEMENT_CUSTOM_PROPERTIES
		/// attribute of the first grid element. That attribute itself holds an XML document, in
		/// which the method finds the Property whose Name text equals propName and parses its
		/// sibling Value. For example, a Property with Name multi_columns_md and Value 3 makes the
		/// ColumnsMedium default 3. The result is 1 when no layout is set, the attribute is absent
		/// or the name is not found.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string layoutXml = ((WebFormPart)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>()).EditableContent;
				string content = null;
				XmlAttribute customProperties = null;

				var dynamicLayoutWebForm = new XmlDocument();
				dynamicLayoutWebForm.LoadXml(layoutXml);
				customProperties = (XmlAttribute)dynamicLayoutWebForm.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

				if (customProperties != null)
				{
					content = customProperties.Value;
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(content);
					// propName is concatenated into the XPath. Every caller passes a fixed
					// literal, so the query is always well formed.
					XmlNode node = doc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (node != null)
					{
						// int.Parse throws if the stored value is not an integer.
						return int.Parse(node.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}

			return 1;
		}

		internal bool RequiresDeleteActionVariable()
		{
			// Grid mode always needs the remove action variable. DynamicLayout mode needs it only
			// when the layout defines an action named "Remove".
			return GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				// Searches the layout's UI elements node for a LayoutDefinitionActionNode whose
				// InternalName is "Remove", the same name used by LayoutSlotName and the
				// transformation methods.
				return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement)
					.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}

			return false;
		}

		internal void UpdateLayoutContent()
		{
			// Runs only in DynamicLayout mode with a layout chosen, because the slot list comes
			// from that layout.
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
			{
				return;
			}

			var grid = GetParent<BaseGridNode>();
			var root = this.GetUIElementsNode();
			KBModel model = FormDesignerPart.Model;

			// Each variable node in the layout is a slot. A new field node is created for it and
			// bound to a grid field by a chain of preferences: primary key, description attribute,
			// image attribute, then domain.
			foreach (LayoutDefinitionVariableNode v in root.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// Skips slots that already have a field, so repeated calls add fields only for new
				// slots and leave earlier bindings untouched.
				if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != v.InternalName))
				{
					continue;
				}

				SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, FormDesignerPart);
				field.LayoutSlotName = v.InternalName;

				if (v.PreferPrimaryKey)
				{
					// Takes the first selected key item, and assumes the grid has at least one.
					field.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
				}
				else if (v.PreferDescriptionAttribute)
				{
					// Looks up the base transaction's description attribute. With a base table it
					// matches a grid attribute directly; without one it matches a grid variable
					// based on that attribute.
					if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							var descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							IGridAttributeNode att = grid.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == descriptionAttribute.Key);
							field.GridFieldName = att?.InternalName;
						}
					}
					else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							var descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							IGridVariableNode var = grid.GridVariables.FirstOrDefault(gv => gv.BasedOn.BasedOn == BasedOnType.Attribute && gv.BasedOn.ObjKey == descriptionAttribute.Key);
							field.GridFieldName = var?.InternalName;
						}
					}

					if (string.IsNullOrEmpty(field.GridFieldName))
					{
						// Fallback: the first grid item of any character type (CHARACTER, VARCHAR
						// or LONGVARCHAR).
						field.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR)?.InternalName;
					}
				}

				// Tried only when the earlier preferences left the field unbound, using the
				// transaction's image attribute in the same two ways and then any BITMAP item.
				if (string.IsNullOrEmpty(field.GridFieldName) && v.PreferImageAttribute)
				{
					if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && grid.BaseTrn != null)
					{
						var imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
						if (imageAttribute != null)
						{
							IGridAttributeNode att = grid.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == imageAttribute.Key);
							field.GridFieldName = att?.InternalName;
						}
					}
					else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
					{
						var imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
						if (imageAttribute != null)
						{
							IGridVariableNode var = grid.GridVariables.FirstOrDefault(gv => gv.BasedOn.BasedOn == BasedOnType.Attribute && gv.BasedOn.ObjKey == imageAttribute.Key);
							field.GridFieldName = var?.InternalName;
						}
					}

					if (string.IsNullOrEmpty(field.GridFieldName))
					{
						field.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP)?.InternalName;
					}
				}

				// The domain step tries, in order, a grid attribute whose attribute is based on
				// the domain, a grid variable based on the domain, and then any grid item with the
				// domain's data type.
				if (string.IsNullOrEmpty(field.GridFieldName) && v.PreferAttributesBasedOnDomain != null)
				{
					var domain = v.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
					if (domain != null)
					{
						field.GridFieldName = grid.GridAttributes.FirstOrDefault(a => (a.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;

						if (string.IsNullOrEmpty(field.GridFieldName))
						{
							field.GridFieldName = grid.GridVariables.FirstOrDefault(gv => gv.BasedOn.BasedOn == BasedOnType.Domain && gv.BasedOn.ObjKey == v.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
						}

						if (string.IsNullOrEmpty(field.GridFieldName))
						{
							field.GridFieldName = grid.GridItems.FirstOrDefault(item => item.DataType == domain.Type)?.InternalName;
						}
					}
				}

				// The field is added even if no grid field was found.
				// AppendSelectionSummaryGridLoadCode later emits SetEmpty for fields not related
				// to a grid field.
				AddNewChild(field);
			}
		}

		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			// Returns null if the layout's root element is not a LayoutDefinitionRootNode. Callers
			// must ensure DynamicLayout is not null first.
			return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		#region ILayoutContent Members

		public string LayoutSlotName
		{
			// The node's own slot name is "Remove", which ties it to the layout's remove action in
			// GetContentNodes.
			get { return "Remove"; }
		}

		public string GetGridControlName()
		{
			return (string)GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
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

		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// For example, a parent named "Grid1" and layout name "Card" give
			// "Grid1_SelectionSummary_Card".
			return Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			// slotsInWebForm is not used. The result is the SelectionSummaryVariableName of each
			// selected key item that no child field is bound to; these are the same items that
			// GetGridAbstractWebForm adds as hidden columns.
			var selectedItems = Enumerable.Where(GetParent<BaseGridNode>().GetSelectedKeyItems(), (IGridItem k) => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k));
			return Enumerable.Select(selectedItems, (IGridItem k) => (string)k.SelectionSummaryVariableName);
		}


		public string GetInvisibleControlsSectionName()
		{
			return (string)GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Includes only children that are content nodes with a nonempty slot name, and then
			// appends this node itself last under the "Remove" slot.
			return Enumerable.Cast<IDynamicLayoutContentNode>(Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName)).Append((BaseDesignerNode)this));
		}
		#endregion

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return (string)GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			// An empty map, so no layout method names are renamed.
			Dictionary<string, string> dict = new Dictionary<string, string>();
			return dict;
		}

		#region IDynamicLayoutContentNode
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

		#region ISwitchContent Members

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Looks for the layout's "Remove" action node. If there is none, the XML is left
			// unchanged.
			LayoutDefinitionActionNode actionNode = (LayoutDefinitionActionNode)Enumerable.FirstOrDefault(layoutNode.Children, (BaseDesignerNode n) => n.InternalName == "Remove");
			if (actionNode != null)
			{
				foreach (XmlNode node in xml.SelectNodes(actionNode.VariableXpathSearchExpression))
				{
					// Every node matched by the action's XPath has its attribute repointed to the
					// grid's SelectedItemRemoveAction variable, written with the "&" prefix.
					node.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode actionNode = Enumerable.FirstOrDefault(layoutNode.GetChildrenByType<DynamicLayoutActionNode>(), (DynamicLayoutActionNode a) => a.InternalName == "Remove");
			if (actionNode != null)
			{
				// Maps the action's own Action variable to the grid's remove variable, both with
				// "&". Dictionary.Add throws if that key is already in the map.
				variableNameMap.Add("&" + (string)actionNode.GetVariableNameFromId("Action"), "&" + (string)this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}
		#endregion

		#endregion

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The only command offered is opening the layout.
			yield return new CommandOpenLayout();
		}
		#endregion

		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			// Emits nothing unless the node is in DynamicLayout mode and has a layout.
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
			{
				return;
			}

			// Fields not bound to a grid field have their EmptyVariable cleared with SetEmpty for
			// each loaded row.
			foreach (var f in GetChildrenByType<SelectionSummaryFieldNode>().Where(n => !n.IsRelatedToGridField()))
			{
				sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
			}

			var layoutNode = this.GetUIElementsNode();
			var rootNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
			// Takes the layout's Load event source and maps its names through the layout root,
			// with this node as the content.
			string code = (string)(layoutNode.Parent as LayoutDefinitionRootNode).GetMappedSource(rootNode.GetStandardEventNameSourceFromId("Load"), this);

			// Blank mapped code ends the method here, although SetEmpty lines may already have
			// been appended.
			if (string.IsNullOrEmpty(code.Trim()))
			{
				return;
			}

			sb.AppendLine();
			// The inherited code is wrapped in start and end marker comments that carry the
			// layout's name.
			sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
			sb.AppendLine(code);
			sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
		}

		#region IAbstractWebForm Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Render modes other than Grid and DynamicLayout produce null.
			if (GridSummaryRender == GridSummaryRender_Enum.Grid)
			{
				return GetGridAbstractWebForm(webFormPart);
			}

			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				return GetDynamicLayoutAbstractWebForm(webFormPart);
			}

			return null;
		}

		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			if (DynamicLayout == null)
			{
				return null;
			}
			var layoutDefinitionRoowNode =
			(LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

			var methodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRoowNode);

			// Delegates to the layout definition with this node as content, the form's root
			// WebFormNode and an empty method name map; the remaining arguments are null, zero or
			// false.
			return layoutDefinitionRoowNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}

		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			var grid = GetParent<BaseGridNode>();

			sb = new StringBuilder();
			// The grid's theme is used when the parent is a GridNode; otherwise the fixed theme
			// "Grid_WorkWith" is used.
			sb.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), grid is GridNode ? ((GridNode)grid).Theme.ToString() : "Grid_WorkWith"));
			// The first column is the remove action variable, styled with RemoveItemActionClass.
			sb.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			foreach (var f in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				f.AppendAbstractGridWebForm(sb, webFormPart);
			}

			// Selected key items not covered by any child field are added as columns with
			// ColVisible false, so they are in the grid but not shown.
			foreach (IGridItem item in grid.GetSelectedKeyItems()
				.Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> simpleGridVariableProperties = new Dictionary<string, object>();
				simpleGridVariableProperties["ColVisible"] = false;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, null, null, null, simpleGridVariableProperties));
			}
			sb.Append(WebLayoutHelper.EndSimpleGrid());

			return sb.ToString();
		}

		#endregion

		public override int GetHelpPageId() => 21512;
	}
}
