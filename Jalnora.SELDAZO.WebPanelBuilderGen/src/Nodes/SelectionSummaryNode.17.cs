/*
 * Defines the designer node for a grid's selection summary, which shows the rows the user has
 * selected and renders either as a plain grid or through a referenced layout web panel, depending
 * on GridSummaryRender. Its properties are kept in the node's property bag through
 * GetPropertyValue/SetPropertyValue, and IsVisibleProperty and GetDefaultValue decide which of
 * them the designer shows and what defaults they get. GetAbstractWebForm picks the generation
 * path. In layout mode, UpdateLayoutContent creates child field nodes for the layout's variable
 * slots, and the remaining members supply names, hidden variables and transformations that
 * redirect the layout's "Remove" action to the parent grid's SelectedItemRemoveAction variable.
 * Most names come from the parent BaseGridNode, so the node must sit under one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework;
using System.ComponentModel;
using LanviRa.Resources;
using System.Collections;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("SelectionSummary", false,
	"LanviRa.Resources.Icons, SelectionSummary", typeof(Icons),
		ManagesChildrenSet = true, InternalNameVisible = false,
		ImageProperties = "GridSummaryRender")]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
		ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetPagingMode()
		{
			return "OnePageAtATime";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetScrollBar()
		{
			return "Grid";
		}

		/// <summary>
		/// The designer icon follows the render mode: DynamicLayout uses "SelectionSummary", and
		/// every other value, Grid included, uses "Columns".
		/// </summary>
		public override string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				GridSummaryRender_Enum render = GridSummaryRender;

				if (render == GridSummaryRender_Enum.DynamicLayout)
				{
					return "SelectionSummary";
				}

				return "Columns";
			}
		}

		/// <summary>
		/// Returns false for every child, so no child field can be deleted on its own through this
		/// check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Chooses the generation path in GetAbstractWebForm and RequiresDeleteActionVariable, and
		/// controls which Grid or DynamicLayout properties IsVisibleProperty shows.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<GridSummaryRender_Enum>(nameof(GridSummaryRender)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(GridSummaryRender), value); }
		}

		/// <summary>
		/// When no value is stored, GetDefaultValue supplies the caption from the containing part's
		/// WebPanelDesignerSettings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>(nameof(NoItemsSelectedCaption)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(NoItemsSelectedCaption), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]

		public string AllItemsCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>(nameof(AllItemsCaption)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(AllItemsCaption), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]

		public string SelectedItemsCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>(nameof(SelectedItemsCaption)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(SelectedItemsCaption), value); }
		}

		/// <summary>
		/// Shown only in Grid mode. In GetGridAbstractWebForm it becomes the class of the leading
		/// remove-action column.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ClassType>(nameof(RemoveItemActionClass)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(RemoveItemActionClass), value); }
		}

		/// <summary>
		/// Must reference a WebPanel whose form designer root is a LayoutDefinitionRootNode; the
		/// layout-mode methods below cast to these types.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(typeof(WebPanel), DeclareReferences = ReferenceType.Designtime)]
		[Category("DynamicLayout")]
		public KBObjectReference DynamicLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>(nameof(DynamicLayout)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue(nameof(DynamicLayout), value);
				// Changing the layout always resets the recorded structure version to -1, so a
				// value remembered for the previous layout is not carried over.
				SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), -1);
			}
		}

		/// <summary>
		/// IsVisibleProperty always hides this property; it is written only by code.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>(nameof(LastDynamicLayoutStructureVersionNumber)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), value); }
		}

		/// <summary>
		/// The default is read from the referenced layout's grid custom properties (see
		/// GetColumnsForScreenSize), so it depends on DynamicLayout being set.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		[Category("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>(nameof(ColumnsExtraSmall)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(ColumnsExtraSmall), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		[Category("DynamicLayout")]
		public int ColumnsSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>(nameof(ColumnsSmall)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(ColumnsSmall), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		[Category("DynamicLayout")]
		public int ColumnsMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>(nameof(ColumnsMedium)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(ColumnsMedium), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		[Category("DynamicLayout")]
		public int ColumnsLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>(nameof(ColumnsLarge)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(ColumnsLarge), value); }
		}

		/// <summary>
		/// Properties not listed in the switch are always visible.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(SelectedItemsCaption):
					// The caption is shown only when the parent grid's responsive layout object
					// supports a "selected" tab or textblock. The object is looked up in a cache
					// by its entity key, so a BaseGridNode ancestor with a ResponsiveLayoutObject
					// is required.
					LayoutObject lo = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return lo.SupportsSelectionSummarySelectedTab || lo.SupportsSelectionSummarySelectedTextblock;

				case nameof(AllItemsCaption):
					// Same lookup as above, but it tests the "all items" tab and textblock
					// capabilities.
					LayoutObject lot = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return lot.SupportsSelectionSummaryAllTab || lot.SupportsSelectionSummaryAllTextblock;

				case nameof(RemoveItemActionClass):
					return this.GridSummaryRender == GridSummaryRender_Enum.Grid;

				case nameof(DynamicLayout):
				case nameof(ColumnsExtraSmall):
				case nameof(ColumnsSmall):
				case nameof(ColumnsMedium):
				case nameof(ColumnsLarge):
					// The layout reference and all four column counts appear only in DynamicLayout
					// mode.
					return this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;

				case nameof(LastDynamicLayoutStructureVersionNumber):
					return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true with a value for each handled property. For anything else it returns false
		/// with a null value, so the caller uses its own fallback.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(NoItemsSelectedCaption):
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;

				case nameof(AllItemsCaption):
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;

				case nameof(SelectedItemsCaption):
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;

				case nameof(RemoveItemActionClass):
					// The default class is built by name in the part's model each time it is
					// requested.
					value = new ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;

				case nameof(ColumnsExtraSmall):
					// Each screen size reads its own custom property name. For example,
					// ColumnsSmall looks up "multi_columns_sm".
					value = this.GetColumnsForScreenSize("multi_columns_xs");
					return true;
				case nameof(ColumnsSmall):
					value = this.GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case nameof(ColumnsMedium):
					value = this.GetColumnsForScreenSize("multi_columns_md");
					return true;
				case nameof(ColumnsLarge):
					value = this.GetColumnsForScreenSize("multi_columns_lg");
					return true;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// Loads the referenced web panel's web form XML and takes the first grid element in
		/// document order. That element's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a
		/// second XML document, which is searched for a Property whose Name equals propName, and
		/// its Value is parsed. For example, if that property has Name multi_columns_md and Value
		/// 3, ColumnsMedium defaults to 3. The result is 1 when there is no layout, no such
		/// attribute or no matching property, and int.Parse throws FormatException for a
		/// non-integer Value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetColumnsForScreenSize(string propName)
		{
			string oxpm = null;

			if (DynamicLayout != null)
			{
				oxpm = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;

				XmlDocument xmlDocFW = new XmlDocument();
				xmlDocFW.LoadXml(oxpm);
				XmlAttribute xmlCustomPropertiesFW = xmlDocFW.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (xmlCustomPropertiesFW != null)
				{
					XmlDocument xmlDocProp = new XmlDocument();
					string oxpm2 = xmlCustomPropertiesFW.Value;
					xmlDocProp.LoadXml(oxpm2);
					// The XPath selects the Name element itself, so ParentNode steps back to
					// Property before reading its Value child.
					XmlNode xmlPropFW = xmlDocProp.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (xmlPropFW != null)
					{
						return int.Parse(xmlPropFW.ParentNode.SelectSingleNode("./Value").InnerText);
					}

					return 1;
				}
			}


			return 1;

		}

		/// <summary>
		/// A render value other than DynamicLayout or Grid produces null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			GridSummaryRender_Enum render = this.GridSummaryRender;

			if (render == GridSummaryRender_Enum.DynamicLayout)
			{
				return this.GetDynamicLayoutAbstractWebForm(webFormPart);
			}

			if (render == GridSummaryRender_Enum.Grid)
			{
				return this.GetGridAbstractWebForm(webFormPart);
			}

			return null;
		}
		/// <summary>
		/// DynamicLayout must be set and must reference a WebPanel, otherwise the cast or the call
		/// fails. The layout root generates the grid with this node and this part's root
		/// WebFormNode. The name map passed along is always empty, because
		/// GetMethodNameTransformationMap returns a new empty dictionary.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode =
				((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>()
				.RootElement as LayoutDefinitionRootNode;


			var map = GetMethodNameTransformationMap(layoutDefinitionRootNode);

			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null,
				false, map);
		}
		/// <summary>
		/// Emits columns in this order: the remove-action variable, then each child field's own
		/// column, then hidden columns for selected keys that no child field already shows.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode parent = GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();
			// A GridNode parent supplies its theme name, and any other BaseGridNode falls back to
			// "Grid_WorkWith".
			string gridName = parent is GridNode ? parent.Theme.ToString() : "Grid_WorkWith";
			sb.Append(WebLayoutHelper.BeginSimpleGrid((string)parent.GetControlNameFromId("SelectedItemsGrid"), gridName));
			sb.Append(WebLayoutHelper.SimpleGridVariable(parent.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode childField in this.GetChildrenByType<SelectionSummaryFieldNode>())
			{
				childField.AppendAbstractGridWebForm(sb, webFormPart);
			}

			// For example, with selected keys A and B and one child related to A, only B gets a
			// hidden column. The != test on interface-typed IGridItem values compares references.
			foreach (IGridItem k in parent.GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				// Keeps the key available in each row without showing it.
				dict["ColVisible"] = false;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, dict));
			}

			sb.Append(WebLayoutHelper.EndSimpleGrid());

			return sb.ToString();
		}

		/// <summary>
		/// Grid mode always needs the variable. Layout mode needs it only when the layout defines
		/// an action named "Remove", which ApplyTransformation and AddControlsToTransformationMap
		/// redirect to that variable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool RequiresDeleteActionVariable()
		{
			return this.GridSummaryRender == GridSummaryRender_Enum.Grid || (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.LayoutHasRemoveAction());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool LayoutHasRemoveAction()
		{
			// Without a layout there is no action to look for, so the result is false.
			if (this.DynamicLayout != null)
			{
				return (((WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)
					.GetChildByType<LayoutDefinitionUIElementsNode>()
					.GetChildrenByType<LayoutDefinitionActionNode>()
					.Any(a => a.InternalName == "Remove");
			}

			return false;
		}

		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set. For each variable slot in the layout
		/// that no child fills yet, it creates a field node and picks a grid field by the slot's
		/// preferences. Existing children are kept, so repeated calls add only the missing slots.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdateLayoutContent()
		{
			GridSummaryRender_Enum render = GridSummaryRender;

			if (render == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
				KBModel model = FormDesignerPart.Model;

				foreach (LayoutDefinitionVariableNode lv in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// Skips the slot when some child already has this LayoutSlotName.
					if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != lv.InternalName))
					{
						continue;
					}

					SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, FormDesignerPart);
					f.LayoutSlotName = lv.InternalName;

					if (lv.PreferPrimaryKey)
					{
						// Requires the grid to have at least one selected key item, otherwise
						// First throws InvalidOperationException.
						f.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
					}
					else if (lv.PreferDescriptionAttribute)
					{
						// Grids with a base table match a grid attribute against the transaction's
						// description attribute. Grids without one match a variable based on that
						// attribute.
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Attribute trnDA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								IGridAttributeNode gridAttribute = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key);
								f.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Attribute trnDA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDA.Key);
								f.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
							}
						}

						// Falls back to the first grid item of any character type: CHARACTER,
						// VARCHAR or LONGVARCHAR.
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							IGridItem item = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR);
							f.GridFieldName = item != null ? item.InternalName : null;
						}
					}

					// Runs only while no field has been chosen yet, and follows the same
					// attribute-then-variable search as the description path, using the image
					// attribute.
					if (string.IsNullOrEmpty(f.GridFieldName) && lv.PreferImageAttribute)
					{
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Attribute trnIA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (trnIA != null)
								{
									IGridAttributeNode gridAttribute = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key);
									f.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
								}
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Attribute trnIA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (trnIA != null)
								{
									IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnIA.Key);
									f.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
								}
							}
						}

						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							// Falls back to the first BITMAP item.
							IGridItem item = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP);
							f.GridFieldName = item != null ? item.InternalName : null;
						}
					}

					// Domain matching tries, in order, an attribute based on the domain, a
					// variable based on the domain, and then any grid item whose data type equals
					// the domain's type.
					if (string.IsNullOrEmpty(f.GridFieldName) && lv.PreferAttributesBasedOnDomain != null)
					{
						Domain domain = lv.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (domain != null)
						{
							IGridAttributeNode gridAttribute = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain);
							f.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;

							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == lv.PreferAttributesBasedOnDomain.ObjKey);
								f.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
							}

							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								IGridItem item = grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type);
								f.GridFieldName = item != null ? item.InternalName : null;
							}
						}
					}

					// The child is added even when no grid field matched, in which case
					// GridFieldName stays empty or null.
					this.AddNewChild(f);
				}
			}
		}

		/// <summary>
		/// Returns null when the layout root is not a LayoutDefinitionRootNode, but DynamicLayout
		/// itself must not be null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)
									?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// The node fills the layout slot "Remove", the same name searched for in the action
		/// lookups; GetContentNodes places it last.
		/// </summary>
		public string LayoutSlotName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return "Remove"; }
		}

		/// <summary>
		/// Uses the same "SelectedItemsGrid" id as BeginSimpleGrid in Grid mode, so both modes name
		/// the grid control alike.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGridControlName()
		{
			return (string)this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMultirowIsSelectedVariableName()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ImplementsGrid()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasRowSelection()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasActions()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetUserRegionControlName()
		{
			return (string)(this.InternalName + "_UserRegion");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// For example, parent "Grid1" with layout name "Card" gives
			// "Grid1_SelectionSummary_Card".
			return (string)(this.Parent.InternalName + "_SelectionSummary_" + layoutName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Applies the same filter as the hidden columns in GetGridAbstractWebForm, returning the
		/// selection-summary variable of each key that no child shows; slotsInWebForm is ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Where(GetParent<BaseGridNode>().GetSelectedKeyItems(), k => Enumerable.All(GetChildrenByType<SelectionSummaryFieldNode>(), f => !(f.GetRelatedGridField() == k))).Select(k => (string)k.SelectionSummaryVariableName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetInvisibleControlsSectionName()
		{
			return (string)this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Yields the children that implement IDynamicLayoutContentNode and have a non-empty slot
		/// name, followed by this node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return this.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return (string)this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			return new Dictionary<string, string>();

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsExtraSmall()
		{
			return ColumnsExtraSmall;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsSmall()
		{
			return ColumnsSmall;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsMedium()
		{
			return ColumnsMedium;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsLarge()
		{
			return ColumnsLarge;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataSelector GetDataSelector()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldSetUniqueInGridControl()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UniqueType GetUnique()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		/// <summary>
		/// Finds the layout child named "Remove" and rewrites the "attribute" attribute of every
		/// XML node matched by its XPath so that it points at the parent grid's
		/// SelectedItemRemoveAction variable. A child with that name that is not a
		/// LayoutDefinitionActionNode makes the cast throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeActionNode != null)
			{
				foreach (XmlNode actionPartIdVariableNode in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
				{
					actionPartIdVariableNode.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Throws NotSupportedException on every call.
			throw new NotSupportedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeActionNode != null)
			{
				// Dictionary.Add throws ArgumentException if the key is already present, so each
				// map should receive this entry only once.
				variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Writes nothing outside DynamicLayout mode. It first writes a SetEmpty line for each
		/// child not related to a grid field. Then it appends the layout's Load event source,
		/// mapped onto this node, between marker comments, but only when that source is not blank.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (SelectionSummaryFieldNode f in this.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}
				LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
				LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
				// GetUIElementsNode needs DynamicLayout to be set, and the Trim below needs the
				// mapped source to be non-null.
				string selectedInstance = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layout.GetStandardEventNameSourceFromId("Load"), this);

				if (!string.IsNullOrEmpty(selectedInstance.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(selectedInstance);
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
