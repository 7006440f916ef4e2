/*
 * Defines the designer node that summarizes the rows selected in its parent grid. It renders
 * either as a simple grid of its own or through a web panel referenced as a dynamic layout, and
 * GridSummaryRender picks the path. Property values live in the node's property bag.
 * IsVisibleProperty and GetDefaultValue decide which properties are shown and what they start
 * with; the default column counts are read from the referenced layout's web form XML.
 * UpdateLayoutContent creates a field child for each layout variable slot, and the transformation
 * methods point the layout's "Remove" action at the parent grid's SelectedItemRemoveAction
 * variable. Most members read the parent BaseGridNode and dereference it directly, so the node
 * must sit under a grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
		ManagesChildrenSet=true,
		ImageProperties="GridSummaryRender")]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		#region Methods
		public override string ImageName
		{
			get
			{
				// Only DynamicLayout gives the "SelectionSummary" image. Grid and any other enum
				// value fall through to "Columns".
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

		
		/// <summary>
		/// Returns false for every child, so no field child can be removed one by one through this
		/// check.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}
		#endregion
		#region Properties
		/// <summary>
		/// The rendering mode that GetAbstractWebForm, IsVisibleProperty and the load-code
		/// generation all branch on.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
            get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}
		#endregion
		#region Properties
		/// <summary>
		/// IsVisibleProperty has no case for this name, so it falls to the final true and the
		/// caption is always shown. Its default comes from WebPanelDesignerSettings in
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}
		#endregion
		#region Properties
		/// <summary>
		/// Shown only when the parent grid's layout object supports an "all items" tab or textblock
		/// (see IsVisibleProperty).
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set { SetPropertyValue("AllItemsCaption", value); }
		}
		#endregion
		#region Properties
		/// <summary>
		/// Shown only when the parent grid's layout object supports a "selected items" tab or
		/// textblock.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}
		#endregion
		#region Properties
		/// <summary>
		/// Used only in Grid mode, as the class of the remove-action column. Its default is the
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
		#endregion
		#region Properties
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences= Jalnora.Udm.Framework.References.ReferenceType.Calls)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			// Resets LastDynamicLayoutStructureVersionNumber to -1 on every assignment, so a
			// version recorded for a previously referenced layout does not carry over to the new
			// one.
			set
			{
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}
		#endregion
		#region Properties
		/// <summary>
		/// IsVisibleProperty returns false for this name, so the property is never shown, even
		/// though it is stored with the others.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}
		#endregion
		#region Properties
		/// <summary>
		/// This and the other three column counts are shown only in DynamicLayout mode. Their
		/// defaults come from GetColumnsForScreenSize, which reads the grid properties of the
		/// referenced layout.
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
		#endregion
		#region Properties
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
            get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}
		#endregion
		#region Properties
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}
		#endregion
		#region Properties
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
            get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}
		#endregion
		#region Methods
		/// <summary>
		/// Names without a case return true. Both caption cases resolve the LayoutObject for the
		/// parent grid's ResponsiveLayoutObject and show the caption if either the tab form or the
		/// textblock form is supported.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LastDynamicLayoutStructureVersionNumber":
                    return false;
				case "SelectedItemsCaption":
					{
						// GetParent<BaseGridNode>() is dereferenced without a check, so this case
						// needs the node to have a grid ancestor.
						LayoutObject lo = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
						return lo.SupportsSelectionSummarySelectedTab || lo.SupportsSelectionSummarySelectedTextblock;
					}
				case "AllItemsCaption":
					{
						LayoutObject lo = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
						return lo.SupportsSelectionSummaryAllTab || lo.SupportsSelectionSummaryAllTextblock;
					}
				case "RemoveItemActionClass":
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "DynamicLayout":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsExtraSmall":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsSmall":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsMedium":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsLarge":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
			}

			return true;
		}
		
		/// <summary>
		/// Returns true together with a value for the names it handles. For any other name it
		/// returns false with value null, so the caller falls back to its own default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "RemoveItemActionClass":
					value = new ClassType(this.FormDesignerPart.Model as KBModel, "Image_Action");
					return true;
				// Each screen size maps to one custom-property name in the layout's grid. For
				// example, ColumnsMedium looks up "multi_columns_md".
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
				case "AllItemsCaption":
					{
						// Each caption default is read fresh from the designer settings on every
						// call, so a change in those settings shows up in properties that have not
						// been set.
						var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.AllItemsCaption;
						return true;
					}
				case "SelectedItemsCaption":
					{
						var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.SelectedItemsCaption;
						return true;
					}
				case "NoItemsSelectedCaption":
					{
						var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.NoItemsSelectedCaption;
						return true;
					}
			}

			value = null;
			return false;
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// Parses the referenced web panel's web form XML, takes the first grid element and parses
		/// its PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document. It then finds
		/// the Property whose Name text equals propName and parses the sibling Value as an int. It
		/// returns 1 when there is no layout, no such attribute or no matching property. Example: a
		/// Property with Name "multi_columns_lg" and Value "4" gives ColumnsLarge a default of 4.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout == null)
				return 1;

			string wfXml = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
			XmlDocument xmlWf = new XmlDocument();
			xmlWf.LoadXml(wfXml);

			XmlAttribute att = xmlWf.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			if (att == null)
				return 1;

			string value = att.Value;

			XmlDocument xmlAtt = new XmlDocument();
			xmlAtt.LoadXml(value);

			// propName is placed inside the XPath literal. The callers in GetDefaultValue pass
			// only fixed names.
			XmlNode propNode = xmlAtt.SelectSingleNode("//Property/Name[text()='" + propName + "']");

			if (propNode == null)
				return 1;

			return int.Parse(propNode.ParentNode.SelectSingleNode("./Value").InnerText);
		}
		#endregion
		#region Methods
		/// <summary>
		/// Dispatches on the render mode and returns null for any enum value other than Grid or
		/// DynamicLayout.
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
		#endregion
		#region Methods
		/// <summary>
		/// Loads the layout's FormDesignerPart root and lets it build the grid markup, with this
		/// node as the content provider and the page's WebFormNode as root. DynamicLayout is
		/// dereferenced directly, so it must be set in this mode. The method-name map is always
		/// empty here (see GetMethodNameTransformationMap).
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> methodsTransform = GetMethodNameTransformationMap(rootNode);
			return rootNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodsTransform);
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// Builds a simple grid named from the parent's "SelectedItemsGrid" id. Its first column is
		/// the remove-action variable styled with RemoveItemActionClass, then come the columns each
		/// field child appends, then a hidden column for each selected key item that no field child
		/// already shows. As a result, every selected key ends up in the grid.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder builder = new StringBuilder();
			BaseGridNode bgn = GetParent<BaseGridNode>();
			string theme;
			// Only a GridNode contributes its own theme. Any other BaseGridNode kind gets the
			// fixed "Grid_WorkWith" theme.
			if (bgn is GridNode)
			{
				theme = bgn.Theme.ToString();
			}
			else
			{
				theme = "Grid_WorkWith";
			}
			builder.Append(WebLayoutHelper.BeginSimpleGrid(bgn.GetControlNameFromId("SelectedItemsGrid"), theme));
			builder.Append(WebLayoutHelper.SimpleGridVariable(bgn.GetVariableNameFromId("SelectedItemRemoveAction"),
				RemoveItemActionClass.ToString(), string.Empty));
			foreach (SelectionSummaryFieldNode ssfn in GetChildrenByType<SelectionSummaryFieldNode>())
				ssfn.AppendAbstractGridWebForm(builder, webFormPart);
			Dictionary<string, object> attributes;

			// A key item counts as covered only if some field child returns that same object from
			// GetRelatedGridField. The cast to object makes this a reference comparison, not an
			// equality check.
			foreach (IGridItem keyField in GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != (object)k)))
			{
				attributes = new Dictionary<string, object>();
				attributes["ColVisible"] = false;
				builder.AppendLine(WebLayoutHelper.SimpleGridVariable(keyField.SelectionSummaryVariableName, null, null, (ControlInfo)null, attributes));
			}
			builder.Append(WebLayoutHelper.EndSimpleGrid());
			return builder.ToString();
		}
		#endregion
		#region Methods
		internal bool RequiresDeleteActionVariable()
		{
			// Grid mode always needs the delete-action variable. DynamicLayout mode needs it only
			// if the referenced layout declares a UI element action named "Remove".
			return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}
		#endregion
		#region Methods
		/// <summary>
		/// Walks from the referenced web panel to its layout root and then to the UI elements node,
		/// and looks for an action whose InternalName is "Remove". It returns false when no layout
		/// is referenced.
		/// </summary>
		bool LayoutHasRemoveAction()
		{
			if (this.DynamicLayout != null)
			{
				WebPanel webPanel = this.DynamicLayout.GetKBObject(FormDesignerPart.Model) as WebPanel;
				LayoutDefinitionRootNode layoutRootNode = webPanel.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
				LayoutDefinitionUIElementsNode uiElementsNode = layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
				return uiElementsNode.GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}

			return false;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set. For each variable slot in the
		/// layout's UI elements that has no field child yet, it creates a SelectionSummaryFieldNode
		/// and picks a grid field by the slot's preferences in order: primary key or description
		/// attribute, then image attribute, then domain. Each later stage runs only while
		/// GridFieldName is still empty.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				BaseGridNode bgn = GetParent<BaseGridNode>();
				LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
				KBModel model = FormDesignerPart.Model;
				foreach (LayoutDefinitionVariableNode lv in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// All is true when no child uses this slot name. Negating it skips slots
					// already bound, so repeated calls add only the missing slots.
					if (!GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.LayoutSlotName != lv.InternalName))
						continue;

					SelectionSummaryFieldNode sf = new SelectionSummaryFieldNode(this, FormDesignerPart);
					sf.LayoutSlotName = lv.InternalName;

					if (lv.PreferPrimaryKey)
					{
						// Takes the first selected key item of the parent grid.
						sf.GridFieldName = bgn.GetSelectedKeyItems().First().InternalName;
					}
					else if (lv.PreferDescriptionAttribute)
					{
						// Base-table grids match a grid attribute against the base transaction's
						// description attribute. Grids without a base table match a variable based
						// on that attribute instead.
						if (bgn.GridType == BaseGridNode.GridType_Enum.WithBaseTable && bgn.BaseTrn != null)
						{
							Attribute trnDA = (Attribute)(bgn.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							IGridAttributeNode att = bgn.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == trnDA.Key);
							sf.GridFieldName = (att != null) ? att.InternalName : null;
						}
						else if (bgn.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && bgn.BaseTrn != null)
						{
							Attribute trnDA = (Attribute)(bgn.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							IGridVariableNode var = bgn.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDA.Key);
							sf.GridFieldName = (var != null) ? var.InternalName : null;
						}
						// If neither search matched, falls back to the first grid item of a
						// character type (CHARACTER, VARCHAR or LONGVARCHAR).
						if (string.IsNullOrEmpty(sf.GridFieldName))
						{
							IGridItem item = bgn.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR);
							sf.GridFieldName = (item != null) ? item.InternalName : null;
						}
					}

					// Same two-way search as for the description, but using the transaction's
					// ImageAttribute, which is null-checked here. The fallback is the first BITMAP
					// item.
					if (string.IsNullOrEmpty(sf.GridFieldName) && lv.PreferImageAttribute)
					{
						if (bgn.GridType == BaseGridNode.GridType_Enum.WithBaseTable && bgn.BaseTrn != null)
						{
							Attribute trnIA = (Attribute)(bgn.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (trnIA != null)
							{
								IGridAttributeNode att = bgn.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == trnIA.Key);
								sf.GridFieldName = (att != null) ? att.InternalName : null;
							}
						}
						else if (bgn.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && bgn.BaseTrn != null)
						{
							Attribute trnIA = (Attribute)(bgn.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (trnIA != null)
							{
								IGridVariableNode var = bgn.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnIA.Key);
								sf.GridFieldName = (var != null) ? var.InternalName : null;
							}
						}
						if (string.IsNullOrEmpty(sf.GridFieldName))
						{
							IGridItem item = bgn.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP);
							sf.GridFieldName = (item != null) ? item.InternalName : null;
						}
					}

					// Tries, in order, an attribute whose domain is the preferred domain, then a
					// variable based on that domain, then any grid item whose data type equals the
					// domain's type.
					if (string.IsNullOrEmpty(sf.GridFieldName) && lv.PreferAttributesBasedOnDomain != null)
					{
						Domain domain = lv.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (domain != null)
						{
							IGridAttributeNode att = bgn.GridAttributes.FirstOrDefault(a => (a.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain);
							sf.GridFieldName = (att != null) ? att.InternalName : null;
							if (string.IsNullOrEmpty(sf.GridFieldName))
							{
								IGridVariableNode var = bgn.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == lv.PreferAttributesBasedOnDomain.ObjKey);
								sf.GridFieldName = (var != null) ? var.InternalName : null;
							}
							if (string.IsNullOrEmpty(sf.GridFieldName))
							{
								IGridItem item = bgn.GridItems.FirstOrDefault(v => v.DataType == domain.Type);
								sf.GridFieldName = (item != null) ? item.InternalName : null;
							}
						}
					}
					// The field child is added even when no grid field was found, so its
					// GridFieldName may stay null.
					AddNewChild(sf);
				}
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// Returns null when the layout's root element is not a LayoutDefinitionRootNode.
		/// DynamicLayout itself must be non-null.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			KBObject rootKBObject = DynamicLayout.GetKBObject(FormDesignerPart.Model);
			LayoutDefinitionRootNode layoutRootNode = rootKBObject.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			return layoutRootNode?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}
		#endregion
		#region Properties
		/// <summary>
		/// This node fills the layout slot named "Remove", the same name that ApplyTransformation
		/// and AddControlsToTransformationMap look for.
		/// </summary>
		public string LayoutSlotName
		{
			get
			{
				return "Remove";
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// Uses the same "SelectedItemsGrid" id as GetGridAbstractWebForm, so both resolve to the
		/// same control name.
		/// </summary>
		public string GetGridControlName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}
		#endregion
		#region Methods
		/// <summary>
		/// Together with the next three members, answers the layout generator with fixed values:
		/// there is a grid, there is no row selection, there are no actions and there is no
		/// multirow selected variable.
		/// </summary>
		public string GetMultirowIsSelectedVariableName()
		{
			return null;
		}
		#endregion
		#region Methods
		public bool ImplementsGrid()
		{
			return true;
		}
		#endregion
		#region Methods
		public bool HasRowSelection()
		{
			return false;
		}
		#endregion
		#region Methods
		public bool HasActions()
		{
			return false;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Example: a node with InternalName "Summary" gives "Summary_UserRegion".
		/// </summary>
		public string GetUserRegionControlName()
		{
			return this.InternalName + "_UserRegion";
		}
		#endregion
		#region Methods
		/// <summary>
		/// Names are built from the parent's InternalName. For example, parent "Grid1" and layout
		/// "Card" give "Grid1_SelectionSummary_Card".
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}
		#endregion
		#region Methods
		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}
		#endregion
		#region Methods
		/// <summary>
		/// Applies the same filter as the hidden key columns in GetGridAbstractWebForm: the
		/// selected key items no field child shows, returned by their SelectionSummaryVariableName.
		/// slotsInWebForm is not consulted.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != (object)k)).Select(k => k.SelectionSummaryVariableName);
		}
		#endregion
		#region Methods
		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}
		#endregion
		#region Methods
		/// <summary>
		/// Returns the children that are content nodes with a non-empty slot name, with this node
		/// appended last for its "Remove" slot.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append((BaseDesignerNode)this).Cast<IDynamicLayoutContentNode>();
		}
		#endregion
		#region Methods
		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}
		#endregion
		#region Methods
		/// <summary>
		/// Always returns an empty map, so no method names from the layout are renamed.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			return new Dictionary<string, string>();
		}
		#endregion
		#region Methods
		public int GetColumnsExtraSmall()
		{
			return ColumnsExtraSmall;
		}
		#endregion
		#region Methods
		public int GetColumnsSmall()
		{
			return ColumnsSmall;
		}
		#endregion
		#region Methods
		public int GetColumnsMedium()
		{
			return ColumnsMedium;
		}
		#endregion
		#region Methods
		public int GetColumnsLarge()
		{
			return ColumnsLarge;
		}
		#endregion
		#region Methods
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// The cast is applied to whatever child is named "Remove". Each XML node matched by
			// that action's XPath gets its "attribute" rewritten to the grid's
			// SelectedItemRemoveAction variable, prefixed with "&".
			var removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeActionNode != null)
			{
				foreach (XmlNode attNode in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
					attNode.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
			}
		}
		#endregion
		#region Methods
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Always throws, so this node supports only the XML form of the transformation.
			throw new NotSupportedException();
		}
		#endregion
		#region Methods
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// Maps the layout Remove action's "Action" variable to the grid's
			// SelectedItemRemoveAction variable. Dictionary.Add throws if that key is already in
			// variableNameMap.
			var removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeActionNode != null)
				variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
		}
		#endregion
		#region Methods
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The only command offered opens the referenced layout.
			yield return new CommandOpenLayout();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Does nothing outside DynamicLayout mode. It first emits a SetEmpty call for the empty
		/// variable of each field child that is not tied to a grid field. It then appends the
		/// layout's Load event source, mapped for this node, between start and end marker comments
		/// that name the layout. Whitespace-only code adds nothing.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where(n => !n.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}
				// When there is no layout or no UI elements node, only the SetEmpty lines are
				// written.
				LayoutDefinitionUIElementsNode uiElementsNode = DynamicLayout != null ? GetUIElementsNode() : null;
				if (uiElementsNode == null)
					return;
				LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
				string code = (string)(uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(rootNode.GetStandardEventNameSourceFromId("Load"), this);
				if (!string.IsNullOrWhiteSpace(code))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(code);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// A fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			{
				return 21512;
			}
		}
		#endregion
	}
}
