/*
 * Models a grid's selection summary in the web panel designer, shown either as a plain grid or
 * through a referenced layout web panel, depending on GridSummaryRender. Properties live in the
 * node's property bag. IsVisibleProperty and GetDefaultValue decide which properties appear and
 * what they fall back to, drawing on designer settings, the parent grid's responsive layout and
 * the layout's grid XML. GetAbstractWebForm dispatches on the render mode to produce web-form
 * text. In layout mode, UpdateLayoutContent fills empty layout slots with child field nodes. The
 * transformation methods and AppendSelectionSummaryGridLoadCode then bind the layout's Remove
 * action and Load code to the parent BaseGridNode that most members look up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons),
		InternalNameVisible = false,
		ImageProperties = "GridSummaryRender",
		ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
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
				// Grid maps to the "Columns" image and DynamicLayout to "SelectionSummary"; any
				// other enum value falls through to "Columns".
				switch (GridSummaryRender)
				{
					case GridSummaryRender_Enum.Grid:
					{
						return "Columns";
					}
					case GridSummaryRender_Enum.DynamicLayout:
					{
						return "SelectionSummary";
					}
				}
				return "Columns";
			}
		}

		/// <summary>
		/// Returns false for every child, so no child field can be deleted from this node in the
		/// designer.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		#region Properties

		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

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

		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Implicit)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				// Assigning a layout also resets the stored structure version to -1, so a number
				// recorded for a previously referenced layout does not carry over to the new one.
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Kept only in the property bag: IsVisibleProperty always returns false for this name, so
		/// it never shows in the property grid.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public Int32 ColumnsExtraSmall
		{
			get { return GetPropertyValue<Int32>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public Int32 ColumnsSmall
		{
			get { return GetPropertyValue<Int32>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public Int32 ColumnsMedium
		{
			get { return GetPropertyValue<Int32>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public Int32 ColumnsLarge
		{
			get { return GetPropertyValue<Int32>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		#endregion

		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllItemsCaption":
				case "SelectedItemsCaption":
				{
					// Both caption cases read the cached layout object of the parent grid's
					// responsive layout, so they need a BaseGridNode ancestor with a responsive
					// layout set.
					LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(base.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model as KBModel);
					if (propertyName == "AllItemsCaption")
					{
						// The all-items caption shows when the layout has either an all tab or an
						// all textblock; the selected caption below uses the matching selected
						// tab/textblock pair.
						return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
					}
					return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
				}

				case "DynamicLayout":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
				{
					// Layout-related properties show only in DynamicLayout mode, and
					// RemoveItemActionClass only in Grid mode, so each render mode exposes its own
					// group of settings.
					return this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				}

				case "RemoveItemActionClass":
				{
					return this.GridSummaryRender == GridSummaryRender_Enum.Grid;
				}

				case "LastDynamicLayoutStructureVersionNumber":
				{
					return false;
				}
			}
			// Any property name not listed above is visible.
			return true;
		}

		#endregion

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// Cleared first so that the false return for unlisted names always hands back null.
			value = null;
			switch (propertyName)
			{
				case "SelectedItemsCaption":
				{
					// The three captions default to the web panel designer settings rather than to
					// literals, so changing those settings changes every summary still using
					// defaults.
					value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).SelectedItemsCaption;
					return true;
				}
				case "AllItemsCaption":
				{
					value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AllItemsCaption;
					return true;
				}
				case "NoItemsSelectedCaption":
				{
					value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).NoItemsSelectedCaption;
					return true;
				}
				case "ColumnsExtraSmall":
				{
					// Column counts default to the values stored in the referenced layout's grid,
					// looked up by these fixed keys.
					value = this.GetColumnsForScreenSize("multi_columns_xs");
					return true;
				}
				case "ColumnsSmall":
				{
					value = this.GetColumnsForScreenSize("multi_columns_sm");
					return true;
				}
				case "ColumnsMedium":
				{
					value = this.GetColumnsForScreenSize("multi_columns_md");
					return true;
				}
				case "ColumnsLarge":
				{
					value = this.GetColumnsForScreenSize("multi_columns_lg");
					return true;
				}
				case "RemoveItemActionClass":
				{
					// The remove action defaults to the "Image_Action" class of the current model.
					value = new ClassType((KBModel)this.FormDesignerPart.Model, "Image_Action");
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Loads the referenced layout's web form XML and reads its first grid element's
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, which itself holds XML. It then finds the
		/// Property whose Name equals propName and parses its sibling Value. Example: a Property
		/// named multi_columns_md with Value 3 yields 3. With no layout, no attribute or no
		/// matching Property, the result is 1.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent);
				XmlAttribute customProperties = doc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customProperties != null)
				{
					XmlDocument propertiesDoc = new XmlDocument();
					propertiesDoc.LoadXml(customProperties.Value);
					// propName is placed inside an XPath string literal; the only callers pass the
					// four fixed multi_columns_* keys.
					XmlNode node = propertiesDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (node != null)
					{
						// The Value text goes straight to int.Parse, so a non-integer value throws
						// instead of falling back to 1.
						return int.Parse(node.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			return 1;
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			switch (GridSummaryRender)
			{
				case GridSummaryRender_Enum.Grid:
				{
					return GetGridAbstractWebForm(webFormPart);
				}
				case GridSummaryRender_Enum.DynamicLayout:
				{
					return GetDynamicLayoutAbstractWebForm(webFormPart);
				}
			}
			// Render modes other than Grid and DynamicLayout produce no web form.
			return null;
		}

		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			// Takes the layout web panel's designer root and lets it build the grid, passing this
			// node as the content provider and this form's root. The name map is always empty
			// here.
			LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> map = this.GetMethodNameTransformationMap(layout);

			return layout.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, map);
		}

		private string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			string gridControlName;
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			// A GridNode lends its theme as the grid's control class; other grid kinds use
			// "Grid_WorkWith".
			if (grid is GridNode)
			{
				gridControlName = ((GridNode)grid).Theme.ToString();
			}
			else
			{
				gridControlName = "Grid_WorkWith";
			}

			StringBuilder sb = new StringBuilder();
			// Order matters for the generated grid: open it, add the remove action column styled
			// by RemoveItemActionClass, then each child field's column, then hidden key columns,
			// and finally close it.
			sb.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), gridControlName));
			sb.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode field in this.GetChildrenByType<SelectionSummaryFieldNode>())
			{
				field.AppendAbstractGridWebForm(sb, webFormPart);
			}

			// Selected key items that no child field already shows become hidden columns
			// (ColVisible false), so every key is still carried by the grid. Example: with keys A
			// and B and one child field related to A, only B's SelectionSummaryVariableName is
			// added. GetInvisibleVariables applies the same filter.
			foreach (IGridItem k in grid.GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> columnProperties = new Dictionary<string, object>();
				columnProperties["ColVisible"] = false;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, columnProperties));
			}

			sb.Append(WebLayoutHelper.EndSimpleGrid());

			return sb.ToString();
		}

		/// <summary>
		/// Grid mode always needs the delete action variable; DynamicLayout needs it only when the
		/// layout defines an action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return 
				this.GridSummaryRender == GridSummaryRender_Enum.Grid ||
				this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.LayoutHasRemoveAction();
		}

		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				// Searches only the action children of the layout's UI elements node for the
				// InternalName "Remove".
				return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}

			return false;
		}

		internal void UpdateLayoutContent()
		{
			// Slot filling applies only to a layout-rendered summary with a layout reference set.
			if (this.GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
			{
				return;
			}

			BaseGridNode grid = this.GetParent<BaseGridNode>();
			LayoutDefinitionUIElementsNode uiElements = this.GetUIElementsNode();
			KBModel model = (KBModel)this.FormDesignerPart.Model;

			foreach (LayoutDefinitionVariableNode v in uiElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// Skips variable slots that already have a child field with the same
				// LayoutSlotName, so repeated calls add no duplicates and keep earlier choices.
				if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != v.InternalName))
				{
					continue;
				}

				SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, this.FormDesignerPart);
				f.LayoutSlotName = v.InternalName;

				if (v.PreferPrimaryKey)
				{
					// A slot preferring the primary key gets the first selected key item of the
					// parent grid.
					f.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
				}
				else if (v.PreferDescriptionAttribute)
				{
					// The description preference matches the transaction's description attribute.
					// Base-table grids match it among grid attributes; grids without a base table
					// match a variable based on that attribute.
					if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							if (trnDA != null)
							{
								f.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key)?.InternalName;
							}
						}
					}
					else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							if (trnDA != null)
							{
								f.GridFieldName = grid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == BasedOnType.Attribute && var.BasedOn.ObjKey == trnDA.Key)?.InternalName;
							}
						}
					}

					if (string.IsNullOrEmpty(f.GridFieldName))
					{
						// Fallback for a description slot: the first grid item with a character,
						// varchar or long varchar type.
						f.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR)?.InternalName;
					}
				}

				// The image preference is tried only if the earlier steps left the slot without a
				// field, so an earlier match takes priority.
				if (string.IsNullOrEmpty(f.GridFieldName) && v.PreferImageAttribute)
				{
					if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (trnIA != null)
							{
								f.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key)?.InternalName;
							}
						}
					}
					else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (trnIA != null)
							{
								f.GridFieldName = grid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == BasedOnType.Attribute && var.BasedOn.ObjKey == trnIA.Key)?.InternalName;
							}
						}
					}

					if (string.IsNullOrEmpty(f.GridFieldName))
					{
						// Fallback for an image slot: the first grid item of bitmap type.
						f.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP)?.InternalName;
					}
				}

				// The domain preference tries three steps in turn: a grid attribute whose domain
				// is this domain, then a variable based on the domain, then any grid item with the
				// domain's data type.
				if (string.IsNullOrEmpty(f.GridFieldName) && v.PreferAttributesBasedOnDomain != null)
				{
					Domain domain = v.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
					if (domain != null)
					{
						f.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							f.GridFieldName = grid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == BasedOnType.Domain && var.BasedOn.ObjKey == v.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
						}
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							f.GridFieldName = grid.GridItems.FirstOrDefault(item => item.DataType == domain.Type)?.InternalName;
						}
					}
				}

				// The field is added even when every preference failed, leaving GridFieldName
				// empty or null.
				this.AddNewChild(f);
			}
		}

		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			// Returns null when the layout's designer root is not a LayoutDefinitionRootNode.
			// DynamicLayout must be non-null, since it is dereferenced first.
			return ((DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>());
		}

		#endregion

		#region ILayoutContent Members

		public string LayoutSlotName
		{
			// Fixed slot name under which this node itself is matched among layout content.
			get { return "Remove"; }
		}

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
			// The user region control name is derived from this node's own internal name.
			return this.InternalName + "_UserRegion";
		}

		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// Generated panel names combine the parent's internal name, "_SelectionSummary_" and
			// the layout name.
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			// slotsInWebForm is not consulted. The invisible variables are those of selected keys
			// that no child field already shows.
			IEnumerable<IGridItem> keyItems = GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k));

			return keyItems.Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		#endregion

		#region IDynamicLayoutContentNode Members

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Returns the children that have a non-empty LayoutSlotName, followed by this node
			// itself as the last element.
			return this.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Cast<IDynamicLayoutContentNode>().Append(this);
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			// Always an empty map, so layout method names pass through unchanged.
			return new Dictionary<string, string>();
		}

		#endregion

		#region Methods

		/// <summary>
		/// These accessors return the property values, which fall back to the layout-derived
		/// defaults from GetDefaultValue.
		/// </summary>
		public int GetColumnsExtraSmall()
		{
			return this.ColumnsExtraSmall;
		}

		public int GetColumnsSmall()
		{
			return this.ColumnsSmall;
		}

		public int GetColumnsMedium()
		{
			return this.ColumnsMedium;
		}

		public int GetColumnsLarge()
		{
			return this.ColumnsLarge;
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
			// Looks for a direct child of the layout UI elements named "Remove". Without one, the
			// XML is left untouched.
			LayoutDefinitionActionNode removeAction =
				(LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeAction != null)
			{
				foreach (XmlNode layoutGridVariableName in (XmlNodeList)xml.SelectNodes(removeAction.VariableXpathSearchExpression))
				{
					// Every node matched by the action's variable XPath has its "attribute"
					// rebound to the parent grid's SelectedItemRemoveAction variable, prefixed
					// with "&".
					layoutGridVariableName.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
			Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap)
		{
			// Maps the layout Remove action's "Action" variable to the grid's
			// SelectedItemRemoveAction variable, both with the "&" prefix.
			DynamicLayoutActionNode removeAction =
				layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");

			if (removeAction != null)
			{
				// Dictionary.Add throws if the key is already present, so this must run once per
				// map.
				variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"),
					"&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		#endregion

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The only command offered opens the referenced layout.
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandOpenLayout();
		}

		#endregion
		
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			// Load code is emitted only in DynamicLayout mode with a layout set; Grid mode adds
			// nothing.
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				if (DynamicLayout == null)
				{
					return;
				}

				// Child fields not tied to a grid field get their EmptyVariable cleared first,
				// before the layout's own Load code runs.
				foreach (SelectionSummaryFieldNode f in this.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}

				LayoutDefinitionUIElementsNode layoutUIElementsNode = this.GetUIElementsNode();
				LayoutDefinitionRootNode ll = (LayoutDefinitionRootNode)layoutUIElementsNode.FormDesignerPart.RootElement;
				// Fetches the layout's standard Load event source with names mapped for this node.
				string cod = (string)(layoutUIElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(ll.GetStandardEventNameSourceFromId("Load"), this);
				// Blank layout code is skipped. Otherwise it is wrapped in start and end marker
				// comments that name the layout.
				if (!String.IsNullOrEmpty(cod.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(cod);
					sb.AppendLine(String.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}

		public override int GetHelpPageId()
		{
			// Fixed help page identifier for this node type.
			return 21512;
		}

	}
}
