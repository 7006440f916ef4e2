/*
 * Describes a designer node that summarizes the items selected in its parent grid.
 * GridSummaryRender chooses how the summary is drawn: as a simple grid, or through a separate web
 * panel referenced by DynamicLayout that acts as a layout. Property values live in the node's
 * property bag, and IsVisibleProperty and GetDefaultValue decide which properties are shown and
 * what defaults they take; the column defaults are read from the layout panel's web form XML.
 * GetAbstractWebForm picks a generator by render mode, and UpdateLayoutContent adds one
 * SelectionSummaryFieldNode for each layout variable that no existing field fills. The remaining
 * members answer the dynamic-layout contract, and they point the layout's "Remove" action variable
 * at the grid's SelectedItemRemoveAction variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "SelectionSummary", InternalNameVisible = false, ManagesChildrenSet = true, ImageProperties = "GridSummaryRender")]
	public partial class SelectionSummaryNode : BaseDesignerNode, ILayoutContent, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IDynamicLayoutContentNode, ICanDeleteChildNode
	{
		/// <summary>
		/// Returns the same fixed paging mode whatever the node's state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetPagingMode()
		{
			return "OnePageAtATime";
		}

		/// <summary>
		/// Returns a fixed scroll bar setting, independent of the render mode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetScrollBar()
		{
			return "Grid";
		}

		/// <summary>
		/// Picks the designer icon from the render mode: only DynamicLayout gets
		/// "SelectionSummary", and every other value, Grid included, gets "Columns".
		/// </summary>
		public override string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				{
					return "SelectionSummary";
				}
				return "Columns";
			}
		}

		/// <summary>
		/// The render mode that drives nearly everything else: which properties are visible, the
		/// icon, which abstract web form is generated, whether a delete action variable is needed
		/// and whether Load code is emitted.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("GridSummaryRender", value);
			}
		}

		/// <summary>
		/// Its default comes from the designer settings of the owning form part, through
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("NoItemsSelectedCaption");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("NoItemsSelectedCaption", value);
			}
		}

		/// <summary>
		/// Its visibility depends on whether the parent grid's responsive layout object supports an
		/// "all" tab or textblock; see IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("AllItemsCaption");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("AllItemsCaption", value);
			}
		}

		/// <summary>
		/// Shown only when the parent grid's layout object supports a selected-items tab or
		/// textblock; its default comes from the designer settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("SelectedItemsCaption");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("SelectedItemsCaption", value);
			}
		}

		/// <summary>
		/// Visible only in Grid mode. Its value is the class given to the remove-action variable
		/// column in the simple grid, and it defaults to the class named in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ClassType>("RemoveItemActionClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("RemoveItemActionClass", value);
			}
		}

		/// <summary>
		/// The web panel whose form designer root is the layout definition. Column defaults, the UI
		/// elements, the Remove action and the Load code are all read from it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Parent)]
		[Category("DynamicLayout")]
		public KBObjectReference DynamicLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<KBObjectReference>("DynamicLayout");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("DynamicLayout", value);
				// Any change of layout resets the stored structure version to -1, so a version
				// number recorded for the previous layout is discarded.
				base.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// IsVisibleProperty always hides this property; it is only written by the DynamicLayout
		/// setter or directly.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value);
			}
		}

		/// <summary>
		/// When unset, it defaults through GetColumnsForScreenSize("multi_columns_xs"), which
		/// yields 1 if the layout defines no such value.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<int>("ColumnsExtraSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ColumnsExtraSmall", value);
			}
		}

		/// <summary>
		/// Defaults from the layout's "multi_columns_sm" custom property, or 1.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<int>("ColumnsSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ColumnsSmall", value);
			}
		}

		/// <summary>
		/// Defaults from the layout's "multi_columns_md" custom property, or 1.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<int>("ColumnsMedium");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ColumnsMedium", value);
			}
		}

		/// <summary>
		/// Defaults from the layout's "multi_columns_lg" custom property, or 1.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<int>("ColumnsLarge");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ColumnsLarge", value);
			}
		}

		/// <summary>
		/// Refuses deletion of every child, whatever its type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Decides property visibility per name; a name not listed in the switch is visible.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			LayoutObject parentLayout = null;

			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
				case "DynamicLayout":
					// The layout reference and the four column counts matter only in DynamicLayout
					// mode.
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "RemoveItemActionClass":
					// The remove-action class is used only by the simple grid generator, so it is
					// shown only in Grid mode.
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "SelectedItemsCaption":
					// Resolves the parent grid's responsive layout object through
					// LayoutObjectCache; this needs a BaseGridNode ancestor with a
					// ResponsiveLayoutObject.
					parentLayout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					// The caption is shown if the layout supports it either as a tab or as a
					// textblock.
					if (parentLayout.SupportsSelectionSummarySelectedTab)
					{
						return true;
					}
					return parentLayout.SupportsSelectionSummarySelectedTextblock;
				case "AllItemsCaption":
					// Same lookup as for the selected caption, but tested against the "all items"
					// capabilities.
					parentLayout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					if (parentLayout.SupportsSelectionSummaryAllTab)
					{
						return true;
					}
					return parentLayout.SupportsSelectionSummaryAllTextblock;
				case "LastDynamicLayoutStructureVersionNumber":
					// Internal bookkeeping that is never shown in the property grid.
					return false;
			}

			// GridSummaryRender, NoItemsSelectedCaption and all other properties stay visible.
			return true;
		}

		/// <summary>
		/// Supplies defaults for the listed properties and returns true; for any other name it sets
		/// value to null and returns false, so the caller falls back to its own default.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "NoItemsSelectedCaption":
					// The three captions are copied from WebPanelDesignerSettings each time a
					// default is requested.
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case "AllItemsCaption":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "RemoveItemActionClass":
					// A fresh ClassType is built on each request, bound to the current model.
					value = new ClassType(this.FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;
				case "ColumnsExtraSmall":
					// Each screen size maps to its own custom property name in the layout's grid
					// element.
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
			}

			// Unknown properties have no default here.
			value = null;
			return false;
		}

		/// <summary>
		/// Reads a column count for one screen size from the layout panel. For example, if the
		/// first grid element carries PATTERN_ELEMENT_CUSTOM_PROPERTIES whose XML holds a Property
		/// with Name multi_columns_md and Value 3, ColumnsMedium defaults to 3. The result is 1
		/// when there is no layout, no such attribute or no matching Property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetColumnsForScreenSize(string propName)
		{
			string columnNumberTmpStr;

			if (DynamicLayout != null)
			{
				// The layout panel's editable web form content is parsed as XML; LoadXml throws on
				// malformed content.
				string layoutSource = DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;

				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(layoutSource);

				// Takes the first grid element in document order anywhere in the form.
				XmlAttribute customPropsAttribute = xmlDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

				if (customPropsAttribute != null)
				{
					XmlDocument customPropsDoc = new XmlDocument();
					// The attribute value is itself an XML document and is parsed separately.
					customPropsDoc.LoadXml(customPropsAttribute.Value);

					// Matches a Property whose Name text equals propName exactly, then reads the
					// Value element under that same Property.
					XmlNode patternCustomPropsNode = customPropsDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");

					if (patternCustomPropsNode != null)
					{
						XmlNode propertyValue = patternCustomPropsNode.ParentNode.SelectSingleNode(("./Value"));

						columnNumberTmpStr = propertyValue.InnerText;

						// int.Parse throws FormatException if the Value text is not an integer.
						return int.Parse(columnNumberTmpStr);
					}
				}
			}

			// Without a layout or a matching property, one column is assumed.
			return 1;
		}

		/// <summary>
		/// Dispatches on the render mode; a value other than Grid or DynamicLayout yields null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			GridSummaryRender_Enum summaryRender = GridSummaryRender;
			switch (summaryRender)
			{
				case GridSummaryRender_Enum.Grid:
					return GetGridAbstractWebForm(webFormPart);
				case GridSummaryRender_Enum.DynamicLayout:
					return GetDynamicLayoutAbstractWebForm(webFormPart);
			}	
			return null;
		}

		/// <summary>
		/// Hands generation to the layout panel's LayoutDefinitionRootNode. It passes this node as
		/// the content source and this panel's root WebFormNode, together with the empty
		/// method-name map from GetMethodNameTransformationMap. DynamicLayout is expected to be
		/// set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}

		/// <summary>
		/// Builds the simple grid. The remove-action variable comes first, then each field node's
		/// own column, then a hidden column for each selected key item that no field already shows.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();
			// A GridNode parent supplies its theme; any other BaseGridNode gets "Grid_WorkWith".
			string attName = (grid is GridNode) ? grid.Theme.ToString() : "Grid_WorkWith";
			// The control name is built from the same id that GetGridControlName uses, so both
			// refer to one control.
			sb.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), attName));
			sb.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));
			foreach (SelectionSummaryFieldNode field in base.GetChildrenByType<SelectionSummaryFieldNode>())
			{
				field.AppendAbstractGridWebForm(sb, webFormPart);
			}
			// Keeps the selected key items not related to any field. With keys A and B and one
			// field related to A, only B is added here. GetInvisibleVariables uses the same
			// filter.
			foreach (IGridItem item in grid.GetSelectedKeyItems().Where(k => base.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				// ColVisible false keeps the key value in each row without showing it.
				properties["ColVisible"] = false;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, null, null, null, properties));
			}
			sb.Append(WebLayoutHelper.EndSimpleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Grid mode always needs the delete action variable; DynamicLayout mode needs it only when
		/// the layout defines an action named "Remove".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool RequiresDeleteActionVariable()
		{
			return this.GridSummaryRender == GridSummaryRender_Enum.Grid || (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.LayoutHasRemoveAction());
		}

		/// <summary>
		/// Searches the layout's UI elements node for an action whose internal name is "Remove";
		/// without a layout the answer is false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Fills the layout's variable slots with field nodes, only in DynamicLayout mode with a
		/// layout set. A new field's GridFieldName is chosen by the variable's preferences in this
		/// order: primary key, description attribute, image attribute, domain. Each later step runs
		/// only if the earlier ones left the name empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdateLayoutContent()
		{
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				LayoutDefinitionUIElementsNode layoutNode = this.GetUIElementsNode();
				KBModel model = this.FormDesignerPart.Model;
				foreach (LayoutDefinitionVariableNode layoutVariable in layoutNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// Skips a slot that an existing field already fills, so calling this again
					// adds no duplicates.
					if (!base.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutVariable.InternalName))
					{
						continue;
					}
					SelectionSummaryFieldNode @var = new SelectionSummaryFieldNode(this, (FormDesignerPart)this.FormDesignerPart);
					@var.LayoutSlotName = layoutVariable.InternalName;
					if (layoutVariable.PreferPrimaryKey)
					{
						// Takes the first selected key item; First throws if the grid has no
						// selected key items.
						@var.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
					}
					else if (layoutVariable.PreferDescriptionAttribute)
					{
						// For a grid on a base table, the field is the grid attribute matching the
						// transaction's description attribute. For a grid extending a transaction,
						// it is a grid variable based on that attribute.
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								IGridAttributeNode node = (descriptionAttribute != null) ? grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key) : null;
								@var.GridFieldName = (node != null) ? node.InternalName : null;
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.ExtendTrn)
						{
							if (grid.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								IGridVariableNode gridVariable = (descriptionAttribute != null) ? grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == descriptionAttribute.Key) : null;
								@var.GridFieldName = (gridVariable != null) ? gridVariable.InternalName : null;
							}
						}
						// Falls back to the first character or varchar grid item. For example,
						// with items Id (numeric) and Name (varchar), and no description attribute
						// in the grid, Name is chosen.
						if (string.IsNullOrEmpty(@var.GridFieldName))
						{
							IGridItem gridItem = grid.GridItems.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.CHARACTER || a.DataType == Jalnora.Genexus.Common.eDBType.VARCHAR || a.DataType == Jalnora.Genexus.Common.eDBType.VARCHAR_FIXED);
							@var.GridFieldName = (gridItem != null) ? gridItem.InternalName : null;
						}
					}
					// Also runs after a description preference that found nothing, so a variable
					// that prefers both can still get an image field.
					if (string.IsNullOrEmpty(@var.GridFieldName) && layoutVariable.PreferImageAttribute)
					{
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (imageAttribute != null)
								{
									IGridAttributeNode node = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key);
									@var.GridFieldName = (node != null) ? node.InternalName : null;
								}
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.ExtendTrn)
						{
							if (grid.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (imageAttribute != null)
								{
									IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == imageAttribute.Key);
									@var.GridFieldName = (gridVariable != null) ? gridVariable.InternalName : null;
								}
							}
						}
						if (string.IsNullOrEmpty(@var.GridFieldName))
						{
							// Falls back to the first BLOB grid item.
							IGridItem gridItem = grid.GridItems.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.BLOB);
							@var.GridFieldName = (gridItem != null) ? gridItem.InternalName : null;
						}
					}
					// Domain preference, in three steps: a grid attribute whose domain is that
					// domain, then a grid variable based on the domain, then the first grid item
					// whose data type equals the domain's type.
					if (string.IsNullOrEmpty(@var.GridFieldName) && layoutVariable.PreferAttributesBasedOnDomain != null)
					{
						Domain domain = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (domain != null)
						{
							IGridAttributeNode node = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
							@var.GridFieldName = (node != null) ? node.InternalName : null;
							if (string.IsNullOrEmpty(@var.GridFieldName))
							{
								IGridVariableNode gridVariable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == layoutVariable.PreferAttributesBasedOnDomain.ObjKey);
								@var.GridFieldName = (gridVariable != null) ? gridVariable.InternalName : null;
							}
							if (string.IsNullOrEmpty(@var.GridFieldName))
							{
								IGridItem gridItem = grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type);
								@var.GridFieldName = (gridItem != null) ? gridItem.InternalName : null;
							}
						}
					}
					// The field is added even when no grid field was found, leaving GridFieldName
					// null or empty.
					this.AddNewChild(@var);
				}
			}
		}

		/// <summary>
		/// Returns null when the layout panel's root is not a LayoutDefinitionRootNode;
		/// DynamicLayout must be set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// This node itself fills the layout slot "Remove", the same name as the layout action
		/// rewritten in ApplyTransformation.
		/// </summary>
		public string LayoutSlotName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Remove";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGridControlName()
		{
			// Uses the same "SelectedItemsGrid" id as the simple grid generator.
			return (string)this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMultirowIsSelectedVariableName()
		{
			// The summary has no multirow selection, so it has no is-selected variable; the next
			// three members likewise report a grid with no row selection and no actions.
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
			// For example, an internal name of "Summary" gives "Summary_UserRegion".
			return this.InternalName + "_UserRegion";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// Uses the parent's internal name, not this node's: a parent "Grid1" and layout name
			// "Card" give "Grid1_SelectionSummary_Card".
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			// No attributes are hidden; hidden content is handled as variables below.
			return Enumerable.Empty<string>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			// Hides the key variables that no field shows, by the same filter as the simple grid;
			// slotsInWebForm is not consulted.
			return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => base.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(v => v.SelectionSummaryVariableName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetInvisibleControlsSectionName()
		{
			return (string)this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection") ;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Yields each child that is a dynamic-layout content node with a non-empty slot name,
			// followed by this node last.
			return this.Children.Where(c => (c is IDynamicLayoutContentNode) && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			// Auxiliary variable names are taken from the parent grid, so they share its naming.
			return (string)this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			// The map is always empty, so method names coming from the layout are left as they
			// are.
			Dictionary<string, string> map = new Dictionary<string, string>();
			return map;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsExtraSmall()
		{
			// These four getters expose the column properties, defaults included, to the layout
			// generator.
			return this.ColumnsExtraSmall;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsSmall()
		{
			return this.ColumnsSmall;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsMedium()
		{
			return this.ColumnsMedium;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsLarge()
		{
			return this.ColumnsLarge;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataSelector GetDataSelector()
		{
			// No data selector, unique setting or selector parameters apply to the summary.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldSetUniqueInGridControl()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Jalnora.Genexus.Common.CustomTypes.UniqueType GetUnique()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		/// <summary>
		/// Finds the layout child named "Remove". Each XML node matched by its XPath has its
		/// "attribute" value replaced with "&amp;" plus the grid's SelectedItemRemoveAction
		/// variable name. A matched node without an "attribute" attribute would make the indexer
		/// return null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeAction = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeAction != null)
			{
				foreach (XmlNode action in xml.SelectNodes(removeAction.VariableXpathSearchExpression))
				{
					action.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		/// <summary>
		/// The HTML form needs no change for this node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// Looks for the "Remove" action among the layout's DynamicLayoutActionNode children.
			var removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeAction != null)
			{
				// Maps the layout action's variable to the grid's remove-action variable, both
				// prefixed with "&". Dictionary.Add throws if the key is already present in
				// variableNameMap.
				variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		/// <summary>
		/// Emits Load code only in DynamicLayout mode with a layout set. It first clears the
		/// empty-variable of each field not related to a grid field, then appends the layout's Load
		/// event source, mapped for this node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				if (DynamicLayout == null)
				{
					return;
				}
				foreach (SelectionSummaryFieldNode child in base.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + child.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}

				LayoutDefinitionUIElementsNode layoutNode = this.GetUIElementsNode();
				LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((FormDesignerPart)layoutNode.FormDesignerPart).RootElement;
				// The layout's Load event source is mapped for this node by the layout root, so
				// layout names become this panel's names.
				string source = (string)(layoutNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinitionRootNode.GetStandardEventNameSourceFromId("Load"), this);
				// Whitespace-only source adds nothing, so no empty marker block is written.
				if (!string.IsNullOrEmpty(source.Trim()))
				{
					sb.AppendLine();
					// Marker lines name the layout and enclose the inherited code.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(source);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 21512;
		}
	}
}
