/*
 * Describes the selection summary of a grid in the designer. It renders either as a simple grid or
 * through a referenced dynamic layout web panel, chosen by GridSummaryRender. Property values live
 * in the node's property bag, and IsVisibleProperty and GetDefaultValue decide what is shown and
 * what the defaults are. Column counts default to values read from the layout's grid custom
 * properties. In dynamic layout mode, UpdateLayoutContent creates the SelectionSummaryFieldNode
 * children, and the transformation methods redirect the layout's Remove action to the grid's
 * SelectedItemRemoveAction variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework.References;
using ControlInfo = Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Children are SelectionSummaryFieldNode instances, and CanDeleteChild refuses to delete any
	/// of them.
	/// </summary>
	[ChildDefinition(typeof (SelectionSummaryFieldNode), true, true)]
	[NodeDefinition("SelectionSummary", false, "SelectionSummary", InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, ICanDeleteChildNode
	{
		public SelectionSummaryNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
			: base(parentNode, formDesignerPart)
		{
		}

		/// <summary>
		/// Fixed paging and scrollbar values; they do not change with GridSummaryRender.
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
		/// Any render value other than DynamicLayout, including Grid, uses the "Columns" image.
		/// </summary>
		public override string ImageName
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
		/// Returns false for every child, whatever its type or state.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		#region Properties

		[NodePropertyDefinition()]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return base.GetPropertyValue<GridSummaryRender_Enum>(); }
			set { base.SetPropertyValue(nameof(GridSummaryRender), value); }
		}

		/// <summary>
		/// GetAbstractWebForm handles only these two values and returns null for any other value
		/// stored in the property.
		/// </summary>
		public enum GridSummaryRender_Enum
		{
			Grid = 0,
			DynamicLayout = 1,
		}

		/// <summary>
		/// The default comes from WebPanelDesignerSettings through GetDefaultValue, as it does for
		/// the other two captions.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return base.GetPropertyValue<string>(); }
			set { base.SetPropertyValue(nameof(NoItemsSelectedCaption), value); }
		}

		/// <summary>
		/// Visible only when the parent grid's responsive layout object supports an "all" tab or
		/// textblock (see IsVisibleProperty).
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			get { return base.GetPropertyValue<string>(); }
			set { base.SetPropertyValue(nameof(AllItemsCaption), value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return base.GetPropertyValue<string>(); }
			set { base.SetPropertyValue(nameof(SelectedItemsCaption), value); }
		}

		/// <summary>
		/// Shown only in Grid mode, where GetGridAbstractWebForm uses it as the class of the remove
		/// action column; its default is K2BT_RemoveSelectedItemAction.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("Grid")]
		public ClassType RemoveItemActionClass
		{
			get { return base.GetPropertyValue<ClassType>(); }
			set { base.SetPropertyValue(nameof(RemoveItemActionClass), value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof (WebPanel), DeclareReferences = ReferenceType.CALL)]
		[Category("DynamicLayout")]
		public KBObjectReference DynamicLayout
		{
			get { return base.GetPropertyValue<KBObjectReference>(); }
			set {
				// Every assignment, even of the same reference, also resets the recorded structure
				// version number to -1.
				base.SetPropertyValue(nameof(DynamicLayout), value);
				SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), -1);
			}
		}

		/// <summary>
		/// IsVisibleProperty returns false for this property in every case, so it never appears in
		/// the property grid.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return base.GetPropertyValue<int>(); }
			set { base.SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), value); }
		}

		/// <summary>
		/// Defaults come from GetColumnsForScreenSize, read from the referenced layout; if nothing
		/// is found there, the default is 1.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return base.GetPropertyValue<int>(); }
			set { base.SetPropertyValue(nameof(ColumnsExtraSmall), value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return base.GetPropertyValue<int>(); }
			set { base.SetPropertyValue(nameof(ColumnsSmall), value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return base.GetPropertyValue<int>(); }
			set { base.SetPropertyValue(nameof(ColumnsMedium), value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return base.GetPropertyValue<int>(); }
			set { base.SetPropertyValue(nameof(ColumnsLarge), value); }
		}

		#endregion Properties

		#region Interface Property Implementation

		/// <summary>
		/// Render-mode properties follow GridSummaryRender, the two captions follow the parent
		/// grid's layout object capabilities, and any name not listed here is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			LayoutObject layoutObject = null;
			switch (propertyName)
			{
				case "RemoveItemActionClass":
					return this.GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "DynamicLayout":
				case "ColumnsMedium":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsLarge":
					return this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "AllItemsCaption":
					// The layout object is looked up through LayoutObjectCache by the key of the
					// parent grid's ResponsiveLayoutObject, so this case needs a BaseGridNode
					// ancestor.
					layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
				case "SelectedItemsCaption":
					layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Known names get a value and return true; any other name (DynamicLayout or
		/// GridSummaryRender, for example) gets null and returns false, so no default is supplied.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "RemoveItemActionClass":
					value = new ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;
				case "NoItemsSelectedCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case "AllItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "ColumnsExtraSmall":
					// Each screen size reads its own key. For example, ColumnsMedium reads
					// multi_columns_md.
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
		/// Parses the referenced web panel's form as XML and takes the first grid element. Its
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document, in which the
		/// Property whose Name text equals propName supplies the Value. For example, a Property
		/// with Name multi_columns_md and Value 3 gives 3; a missing layout, grid, attribute or
		/// property gives 1.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			const int DEFAULT = 1;

			if(DynamicLayout != null)
			{
				var layout = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
				var layoutDoc = new XmlDocument();
				layoutDoc.LoadXml(layout);
				// SelectSingleNode returns null when the layout markup has no grid element, and
				// the attribute is then treated as absent.
				var gridElemPropsAttr = layoutDoc.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
		
				if(gridElemPropsAttr != null)
				{
					var gridElemProps = gridElemPropsAttr.Value;
					var gridElemPropsDoc = new XmlDocument();
					gridElemPropsDoc.LoadXml(gridElemProps);
					// propName is placed into the XPath literally; the callers pass only fixed
					// keys.
					var intendPropNode = gridElemPropsDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
					
					if(intendPropNode != null)
					{
						// A Value whose text is not an integer makes int.Parse throw instead of
						// returning the default.
						return int.Parse(intendPropNode.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			
			return DEFAULT;
		}

		#endregion Interface Property Implementation

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Dispatches on render mode; the DynamicLayout branch returns null when no layout is
		/// referenced.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			switch (this.GridSummaryRender)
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
		/// Passes this node to the layout root as the content provider, together with an empty
		/// method-name map from GetMethodNameTransformationMap.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			if (DynamicLayout == null)
				return null;
			var layout = DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			var methodNameTransformationMap = GetMethodNameTransformationMap(layout);
			return layout.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}
		
		/// <summary>
		/// Builds the simple grid: first a remove action column, then one column appended by each
		/// field child, then a hidden column for each selected key item that no field relates to.
		/// For example, with keys A and B and a single field related to A, only B gets a hidden
		/// column.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();

			StringBuilder sb = new StringBuilder();
			// GridNode parents use their theme as the style; other BaseGridNode kinds use
			// "Grid_WorkWith".
			string gridStyle = gridNode is GridNode ? gridNode.Theme.ToString() : "Grid_WorkWith";
			sb.Append(WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), gridStyle));
			sb.Append(WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));
			foreach (SelectionSummaryFieldNode sf in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				sf.AppendAbstractGridWebForm(sb, webFormPart);
			}
			foreach (var ki in gridNode.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> props = new Dictionary<string, object>();
				// Hidden key columns keep each row's key values available without displaying them.
				props["ColVisible"] = false;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(ki.SelectionSummaryVariableName, (string)null, (string)null, (ControlInfo)null, props));
			}
			sb.Append(WebLayoutHelper.EndSimpleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Grid mode always needs the delete action variable. Dynamic layout mode needs it only
		/// when the layout defines an action named "Remove", so it is false when no layout is
		/// referenced.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return this.GridSummaryRender == GridSummaryRender_Enum.Grid ||
				(this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		private bool LayoutHasRemoveAction()
		{
			if (this.DynamicLayout != null)
			{
				var layout = DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
				// Matches the same action name "Remove" that ApplyTransformation and
				// AddControlsToTransformationMap look for.
				return layout
					.GetChildByType<LayoutDefinitionUIElementsNode>()
					.GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}

			return false;
		}

		/// <summary>
		/// For each layout variable slot that has no field child with that LayoutSlotName, this
		/// creates a field and picks its grid field. The preferences are tried in order: primary
		/// key, description attribute, image attribute, then domain. Later preferences are used
		/// only while the name is still empty. Existing fields are left untouched, so repeated
		/// calls do not duplicate slots.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				var gridNode = GetParent<BaseGridNode>();
				var uiElementsNode = GetUIElementsNode();
				var model = FormDesignerPart.Model;

				foreach (var lv in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					if (this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != lv.InternalName))
					{
						var newField = new SelectionSummaryFieldNode(this, FormDesignerPart);
						newField.LayoutSlotName = lv.InternalName;
						if (lv.PreferPrimaryKey)
						{
							// First() throws when the grid has no selected key items.
							newField.GridFieldName = gridNode.GetSelectedKeyItems().First().InternalName;
						}
						else if (lv.PreferDescriptionAttribute)
						{	
							// Base-table grids match the transaction's description attribute among
							// grid attributes. Hardcoded base-table grids match it among grid
							// variables based on that transaction attribute.
							if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
							{
								if (gridNode.BaseTrn != null)
								{
									var trnDA = (Attribute)((Transaction)gridNode.BaseTrn.GetKBObject(model)).Structure.Root.DescriptionAttribute;
									var attByDA = trnDA == null ? null : gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key);
									newField.GridFieldName = attByDA?.InternalName;
								}
							}
							else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithHardcodedBaseTable)
							{
								if (gridNode.BaseTrn != null)
								{
									var trnDA = (Attribute)((Transaction)gridNode.BaseTrn.GetKBObject(model)).Structure.Root.DescriptionAttribute;
									var varByDA = trnDA == null ? null : gridNode.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == Common.Types.BasedOnType.TransactionAttribute && var.BasedOn.ObjKey == trnDA.Key);
									newField.GridFieldName = varByDA?.InternalName;
								}
							}
							// Falls back to the first character, varchar or long varchar item,
							// including for grid types that match neither branch above.
							if (string.IsNullOrEmpty(newField.GridFieldName))
							{
								newField.GridFieldName = gridNode.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR)?.InternalName;
							}
						}
						// The image preference applies only when the earlier preferences left the
						// name empty.
						if(string.IsNullOrEmpty(newField.GridFieldName) && lv.PreferImageAttribute)
						{
							if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && gridNode.BaseTrn != null)
							{
								var trnIA = (Attribute)((Transaction)gridNode.BaseTrn.GetKBObject(model)).Structure.Root.ImageAttribute;
								if(trnIA != null)
								{
									var attByIA = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key);
									newField.GridFieldName = attByIA?.InternalName;
								}
							}
							else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithHardcodedBaseTable && gridNode.BaseTrn != null)
							{
								var trnIA = (Attribute)((Transaction)gridNode.BaseTrn.GetKBObject(model)).Structure.Root.ImageAttribute;
								if (trnIA != null)
								{
									var varByIA = gridNode.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == Common.Types.BasedOnType.TransactionAttribute && var.BasedOn.ObjKey == trnIA.Key);
									newField.GridFieldName = varByIA?.InternalName;
								}
							}
							if (string.IsNullOrEmpty(newField.GridFieldName))
							{
								// Falls back to the first BLOB item when the image attribute gave
								// no match.
								newField.GridFieldName = gridNode.GridItems.FirstOrDefault(a => a.DataType == eDBType.BLOB)?.InternalName;
							}
						}
						if (string.IsNullOrEmpty(newField.GridFieldName) && lv.PreferAttributesBasedOnDomain != null)
						{
							var domain = lv.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
							if (domain != null)
							{
								// Three attempts in turn: a grid attribute based on the domain,
								// then a variable based on the domain, then any item whose data
								// type equals the domain's type.
								newField.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => ((Attribute)att.Attribute.GetKBObject(model)).DomainBasedOn == domain)?.InternalName;
								newField.GridFieldName = string.IsNullOrEmpty(newField.GridFieldName) ? gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == Common.Types.BasedOnType.Domain && v.BasedOn.ObjKey == lv.PreferAttributesBasedOnDomain.ObjKey)?.InternalName : newField.GridFieldName;
								newField.GridFieldName = string.IsNullOrEmpty(newField.GridFieldName) ? gridNode.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName : newField.GridFieldName;
							}
						}
						// The field is added even if no preference produced a grid field name.
						AddNewChild(newField);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the layout's root is not a LayoutDefinitionRootNode; callers check
		/// that DynamicLayout is not null before calling.
		/// </summary>
		LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		#endregion IAbstractWebFormGenerator Members

		#region ILayoutContent Members

		/// <summary>
		/// The slot name "Remove" is the same name used for the layout's remove action elsewhere in
		/// this node.
		/// </summary>
		public string LayoutSlotName
		{
			get { return "Remove"; }
		}

		#endregion ILayoutContent Members

		#region IDynamicLayoutContentNode Members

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
		/// For example, InternalName "SelectionSummary1" gives "SelectionSummary1_UserRegion".
		/// </summary>
		public string GetUserRegionControlName()
		{
			return InternalName + "_UserRegion";
		}

		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// For example, a parent named "Grid1" and a layout named "Card" give
			// "Grid1_SelectionSummary_Card".
			return Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Uses the same key filter as the hidden columns in grid mode and ignores slotsInWebForm.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return GetParent<BaseGridNode>().GetSelectedKeyItems()
				.Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k))
				.Select(k => k.SelectionSummaryVariableName);
		}
		#endregion IDynamicLayoutContentNode Members

		#region IDynamicLayoutEventsProvider Members

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		#endregion IDynamicLayoutEventsProvider Members

		#region IDynamicLayoutContainerNode Members

		/// <summary>
		/// Children with an empty slot name are skipped, and this node is added last, under its
		/// "Remove" slot.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return
				Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName))
				.Append(this)
				.Cast<IDynamicLayoutContentNode>();
		}

		#endregion IDynamicLayoutContainerNode Members

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		#region IDynamicLayoutEventsProvider Members
		/// <summary>
		/// Returns a new, empty dictionary on each call, so no method names are renamed.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			Dictionary<string, string> map = new Dictionary<string, string>();

			return map;
		}

		#endregion IDynamicLayoutEventsProvider Members

		#region Transformation Extensions

		/// <summary>
		/// These getters return the column count properties, which resolve to their defaults when
		/// unset.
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

		public UniqueType GetUnique()
		{
			return null;
		}

		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		/// <summary>
		/// Looks up the layout child named "Remove" and casts it to LayoutDefinitionActionNode.
		/// Each XML node matched by that child's search expression gets its attribute value set to
		/// the grid's SelectedItemRemoveAction variable.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeActionNode != null)
			{
				foreach (XmlNode varNode in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
				{
					varNode.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Every call throws NotSupportedException.
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// The mapping goes from the layout action's Action variable to the grid's
			// SelectedItemRemoveAction variable. Dictionary.Add throws if the map already holds
			// that key.
			DynamicLayoutActionNode removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeActionNode != null)
			{
				variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		#endregion Transformation Extensions

		/// <summary>
		/// Only in dynamic layout mode with a layout set. It first clears the EmptyVariable of each
		/// field not related to a grid field. It then appends the layout's Load event source,
		/// mapped for this node, between start and end marker comments naming the layout. Nothing
		/// is appended when that source is blank.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				foreach (SelectionSummaryFieldNode sf in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + sf.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}
				LayoutDefinitionUIElementsNode uiElements = GetUIElementsNode();
				LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)uiElements.FormDesignerPart.RootElement;
				string sourceLoad = (uiElements.Parent as LayoutDefinitionRootNode).GetMappedSource(layout.GetStandardEventNameSourceFromId("Load"), this);
				if (!string.IsNullOrEmpty(sourceLoad.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine($"//+ Code inherited form layout {DynamicLayout.GetName(FormDesignerPart.Model)} start");
					sb.AppendLine(sourceLoad);
					sb.AppendLine($"//- Code inherited form layout {DynamicLayout.GetName(FormDesignerPart.Model)} end");
				}
			}
		}

        /// <summary>
        /// Returns a fixed help page number that does not depend on the node's state.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21512;
        }
    }
}
