/*
 * Models a grid's selection-summary element in the web panel designer, which draws either as a
 * simple grid of the selected rows or through a referenced dynamic layout web panel, as chosen by
 * GridSummaryRender. Properties live in the node's property bag, and IsVisibleProperty and
 * GetDefaultValue decide which ones show and what they start with, including column counts read
 * from the layout's web form XML. GetAbstractWebForm branches on the render mode, and
 * UpdateLayoutContent creates a field child for every layout variable slot that no child fills
 * yet. The transformation methods point the layout's "Remove" action at the parent grid's
 * SelectedItemRemoveAction variable, and most members expect a BaseGridNode parent.
 */
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition ("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		ImageProperties = "GridSummaryRender",
		ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode :
		BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
	/// <summary>
	/// Fixed value, not tied to any property of this node.
	/// </summary>
	public string GetPagingMode() 
	{
		return "OnePageAtATime";
	}

	/// <summary>
	/// Fixed value, not tied to any property of this node.
	/// </summary>
	public string GetScrollBar() 
	{
		return "Grid";
	}

		#region implement ICanDeleteChildNode
		/// <summary>
		/// DynamicLayout mode shows the "SelectionSummary" icon; Grid mode, and any other enum
		/// value, falls back to "Columns".
		/// </summary>
		public override string ImageName
		{
			get
			{
				SelectionSummaryNode.GridSummaryRender_Enum summaryRender;
				summaryRender = GridSummaryRender;
				if (summaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				{
					return "SelectionSummary";
				}
				return "Columns";
			}
		}
	/// <summary>
	/// Answers false for every child, including the field nodes that UpdateLayoutContent adds.
	/// </summary>
	public bool CanDeleteChild(BaseDesignerNode child) 
	{
		return false;
	}

		#endregion

		#region Properties
		/// <summary>
		/// Render mode read by ImageName, IsVisibleProperty, GetAbstractWebForm,
		/// RequiresDeleteActionVariable, UpdateLayoutContent and
		/// AppendSelectionSummaryGridLoadCode.
		/// </summary>
		[NodePropertyDefinition]
		public SelectionSummaryNode.GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<SelectionSummaryNode.GridSummaryRender_Enum>("GridSummaryRender"); }
			set { this.SetPropertyValue("GridSummaryRender", value); }
		}
	

		/// <summary>
		/// IsVisibleProperty has no case for this caption, so it is always visible; its default
		/// comes from WebPanelDesignerSettings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { this.SetPropertyValue("NoItemsSelectedCaption", value); }
		}
	

		/// <summary>
		/// Shown only when the parent grid's responsive layout object supports an "all items" tab
		/// or textblock.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set { this.SetPropertyValue("AllItemsCaption", value); }
		}
	

		/// <summary>
		/// Shown only when the parent grid's responsive layout object supports a "selected items"
		/// tab or textblock.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { this.SetPropertyValue("SelectedItemsCaption", value); }
		}
	

		/// <summary>
		/// Shown only in Grid mode; GetGridAbstractWebForm passes its ToString() as the class of
		/// the remove-action column, and it defaults to the class "K2BT_RemoveSelectedItemAction".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { this.SetPropertyValue("RemoveItemActionClass", value); }
		}
	

		/// <summary>
		/// Referenced web panel that supplies the layout in DynamicLayout mode; when it is null,
		/// column defaults fall back to 1, UpdateLayoutContent does nothing and
		/// LayoutHasRemoveAction reports false.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.AllReferences)]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Every assignment, even of the same layout, resets the stored structure version
				// to -1, so no version number recorded for an earlier layout is kept.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}
	

		/// <summary>
		/// Always hidden by IsVisibleProperty and only reset by the DynamicLayout setter here.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { this.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}
	

		/// <summary>
		/// This column count and the three below default to the layout grid's multi_columns_xs,
		/// _sm, _md or _lg custom property, or 1 when it can't be found.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { this.SetPropertyValue("ColumnsExtraSmall", value); }
		}
	

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { this.SetPropertyValue("ColumnsSmall", value); }
		}
	

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { this.SetPropertyValue("ColumnsMedium", value); }
		}
	

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { this.SetPropertyValue("ColumnsLarge", value); }
		}
	#endregion Properties

		/// <summary>
		/// Properties not listed in the switch are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			LayoutObject layoutObject;
			switch (propertyName)
			{
			case "SelectedItemsCaption":
				// The caption lookups resolve the layout object from the parent grid's
				// ResponsiveLayoutObject through LayoutObjectCache, so they need a BaseGridNode
				// parent.
				layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
				return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
			case "AllItemsCaption":
				layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
				return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
			case "DynamicLayout":
			case "ColumnsExtraSmall":
			case "ColumnsSmall":
			case "ColumnsMedium":
			case "ColumnsLarge":
				// All five layout-related properties depend only on the render mode.
				return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
			case "RemoveItemActionClass":
				return GridSummaryRender == GridSummaryRender_Enum.Grid;
			case "LastDynamicLayoutStructureVersionNumber":
				// Internal bookkeeping value, hidden in every mode.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true with a value for the nine listed properties; for any other name it sets
		/// value to null and returns false to report that no default is given here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
			case "NoItemsSelectedCaption":
				// The three captions take their defaults from the designer settings attached to
				// this node's FormDesignerPart.
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
				return true;
			case "AllItemsCaption":
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
				return true;
			case "SelectedItemsCaption":
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
				return true;
			case "RemoveItemActionClass":
				value = new ClassType((KBModel)this.FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
				return true;
			case "ColumnsExtraSmall":
				// Each screen size reads its own key from the layout XML; see
				// GetColumnsForScreenSize.
				value = this.GetColumnsForScreenSize("multi_columns_xs");
				return true;
			case "ColumnsSmall":
				value = this.GetColumnsForScreenSize("multi_columns_sm");
				return true;
			case "ColumnsMedium":
				value = this.GetColumnsForScreenSize("multi_columns_md");
				return true;
			case "ColumnsLarge":
				value = this.GetColumnsForScreenSize("multi_columns_lg");
				return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Reads a column count in two XML passes: the layout's WebFormPart content, then the
		/// custom-properties XML stored in an attribute of its first grid element. For example, a
		/// custom-properties value holding Property with Name multi_columns_md and Value 3 gives 3
		/// for "multi_columns_md". It returns 1 when no layout is set, no grid or attribute exists,
		/// or no Property has that name.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			string str;
			XmlAttribute xmlAttribute;
			string xml;
			XmlNode prop;
			if (DynamicLayout != null)
			{
				str = DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(str);
				// The null-conditional turns a missing grid element into a null attribute, which
				// the check below turns into 1.
				xmlAttribute = xmlDocument.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			}
			else
			{
				return 1;
			}
			if (xmlAttribute == null)
			{
				return 1;
			}
			xml = xmlAttribute.Value;
			XmlDocument xmlDocument1 = new XmlDocument();
			xmlDocument1.LoadXml(xml);
			// For "multi_columns_sm" the expression is //Property/Name[text()='multi_columns_sm'],
			// which matches the Name element, not the Property.
			prop = xmlDocument1.SelectSingleNode("//Property" + "/" + "Name" + "[text()=" + "'" + propName + "'" + "]");
			if (prop == null)
			{
				return 1;
			}
			// Value is taken as a child of the matched Name's parent Property, and its text must
			// be an integer for int.Parse.
			return int.Parse(prop.ParentNode.SelectSingleNode("./" + "Value").InnerText);
		}

		/// <summary>
		/// Returns null for any render value other than Grid or DynamicLayout.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			SelectionSummaryNode.GridSummaryRender_Enum summaryRender;
			summaryRender = GridSummaryRender;
			if (summaryRender == GridSummaryRender_Enum.Grid)
			{
				return GetGridAbstractWebForm(webFormPart);
			}
			if (summaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				return GetDynamicLayoutAbstractWebForm(webFormPart);
			}
			return null;
		}


		/// <summary>
		/// Takes the referenced web panel's designer root as a LayoutDefinitionRootNode and has it
		/// build the form, passing this node as content provider, this form's root WebFormNode and
		/// the method-name map. It expects DynamicLayout to be set.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> map = this.GetMethodNameTransformationMap(layoutDefinitionRootNode);
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, map);
		}


		/// <summary>
		/// Builds a simple grid named from the parent's "SelectedItemsGrid" id, in this order: the
		/// remove-action variable column, one column per field child, then hidden columns for
		/// selected key items that no field covers.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode baseGridNode;
			StringBuilder sb;
			string theme;
			baseGridNode = GetParent<BaseGridNode>();
			sb = new StringBuilder();
			// Only a GridNode supplies its own theme; any other BaseGridNode uses "Grid_WorkWith".
			if (baseGridNode is GridNode)
			{
				theme = baseGridNode.Theme.ToString();
			}
			else
			{
				theme = "Grid_WorkWith";
			}
			sb.Append(WebLayoutHelper.BeginSimpleGrid(baseGridNode.GetControlNameFromId("SelectedItemsGrid"), theme));
			sb.Append(WebLayoutHelper.SimpleGridVariable(baseGridNode.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));
			foreach (SelectionSummaryFieldNode child in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				child.AppendAbstractGridWebForm(sb, webFormPart);
			}
			// Uses the same filter as GetInvisibleVariables: with key items A and B and one field
			// related to A, only B's SelectionSummaryVariableName is added, with ColVisible false.
			foreach (IGridItem current in baseGridNode.GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => !(f.GetRelatedGridField() == k))))
			{
				Dictionary<string, object> map = new Dictionary<string, object>();
				map["ColVisible"] = false;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(current.SelectionSummaryVariableName, null, null, null, map));
			}
			sb.Append(WebLayoutHelper.EndSimpleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// True in Grid mode in all cases; in DynamicLayout mode only when the layout defines an
		/// action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.LayoutHasRemoveAction());
		}

		/// <summary>
		/// Searches the action nodes under the layout's UI elements node for the InternalName
		/// "Remove".
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set. For each variable slot in the
		/// layout's UI elements it creates a field child and fills GridFieldName by the slot's
		/// preferences in a fixed order: primary key, description, image, domain. Slots that
		/// already have a child are skipped, so calling it again adds no duplicates.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			BaseGridNode baseGridNode;
			LayoutDefinitionUIElementsNode uIElementsNode;
			KBModel model;
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
			{
				return;
			}
			baseGridNode = GetParent<BaseGridNode>();
			uIElementsNode = GetUIElementsNode();
			model = (KBModel)FormDesignerPart.Model;
			foreach (LayoutDefinitionVariableNode layoutElementInfo in uIElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// All is true only when no field uses this slot name, so the negation skips slots
				// that are already filled.
				if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutElementInfo.InternalName))
				{
					continue;
				}
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(this, (FormDesignerPart)FormDesignerPart);
				selectionSummaryFieldNode.LayoutSlotName = layoutElementInfo.InternalName;
				if (layoutElementInfo.PreferPrimaryKey)
				{
					// Takes the first selected key item; Enumerable.First needs the parent grid to
					// have at least one.
					selectionSummaryFieldNode.GridFieldName = baseGridNode.GetSelectedKeyItems().First().InternalName;
				}
				else if (layoutElementInfo.PreferDescriptionAttribute)
				{
					// A grid with a base table matches the transaction's description attribute
					// among its grid attributes; a grid without one matches a grid variable based
					// on that attribute.
					if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (baseGridNode.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(baseGridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							if (trnDA != null)
							{
								IGridAttributeNode attributeOrDefault = baseGridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key);
								selectionSummaryFieldNode.GridFieldName = (attributeOrDefault != null ? attributeOrDefault.InternalName : null);
							}
						}
					}
					else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (baseGridNode.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(baseGridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							if (trnDA != null)
							{
								IGridVariableNode variableOrDefault = baseGridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDA.Key);
								selectionSummaryFieldNode.GridFieldName = (variableOrDefault != null ? variableOrDefault.InternalName : null);
							}
						}
					}
					// If neither match gives a name, the first character, varchar or longvarchar
					// grid item is used.
					if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
					{
						IGridItem textItem = baseGridNode.GridItems.FirstOrDefault(v => v.DataType == eDBType.CHARACTER || v.DataType == eDBType.LONGVARCHAR || v.DataType == eDBType.VARCHAR);
						selectionSummaryFieldNode.GridFieldName = textItem != null ? textItem.InternalName : null;
					}
				}
				// Runs whenever the name is still empty, so a slot that prefers both description
				// and image but has no text items gets the image choice.
				if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName) && layoutElementInfo.PreferImageAttribute)
				{
					if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (baseGridNode.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(baseGridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (trnIA != null)
							{
								IGridAttributeNode attributeOrDefault = baseGridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key);
								selectionSummaryFieldNode.GridFieldName = attributeOrDefault != null ? attributeOrDefault.InternalName : null;
							}
						}
					}
					else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (baseGridNode.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(baseGridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (trnIA != null)
							{
								IGridVariableNode variableOrDefault = baseGridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnIA.Key);
								selectionSummaryFieldNode.GridFieldName = variableOrDefault != null ? variableOrDefault.InternalName : null;
							}
						}
					}
					// If no image-attribute match gives a name, the first BITMAP grid item is
					// used.
					if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
					{
						IGridItem imageItem = baseGridNode.GridItems.FirstOrDefault(v => v.DataType == eDBType.BITMAP);
						selectionSummaryFieldNode.GridFieldName = imageItem != null ? imageItem.InternalName : null;
					}
				}
				// Tries, in turn, a grid attribute based on the domain, a grid variable based on
				// the domain, then the first grid item whose data type equals the domain's type.
				if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName) && layoutElementInfo.PreferAttributesBasedOnDomain != null)
				{
					Domain domain = layoutElementInfo.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
					if (domain != null)
					{
						IGridAttributeNode attributeOrDefault = baseGridNode.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
						selectionSummaryFieldNode.GridFieldName = attributeOrDefault != null ? attributeOrDefault.InternalName : null;
						if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
						{
							IGridVariableNode variableOrDefault = baseGridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == layoutElementInfo.PreferAttributesBasedOnDomain.ObjKey);
							selectionSummaryFieldNode.GridFieldName = variableOrDefault != null ? variableOrDefault.InternalName : null;
						}
						if (string.IsNullOrEmpty(selectionSummaryFieldNode.GridFieldName))
						{
							IGridItem sameTypeItem = baseGridNode.GridItems.FirstOrDefault(v => v.DataType == domain.Type);
							selectionSummaryFieldNode.GridFieldName = sameTypeItem != null ? sameTypeItem.InternalName : null;
						}
					}
				}
				// The child is added even when no candidate matched and GridFieldName is still
				// null or empty.
				this.AddNewChild(selectionSummaryFieldNode);
			}
		}

		/// <summary>
		/// Returns null when the layout's root isn't a LayoutDefinitionRootNode; it expects
		/// DynamicLayout to be set.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// This node fills the "Remove" slot itself, the same action name looked up by
		/// LayoutHasRemoveAction and the transformation methods; GetContentNodes adds it to the
		/// list.
		/// </summary>
		public string LayoutSlotName
		{
			get
			{
				return "Remove";
			}
		}

		/// <summary>
		/// Same control name that GetGridAbstractWebForm gives the grid.
		/// </summary>
		public string GetGridControlName()
		{
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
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
			// Derived from this node's InternalName.
			return this.InternalName + "_UserRegion";
		}

		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// A parent named "Grid1" and layout "Card" give "Grid1_SelectionSummary_Card".
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			// slotsInWebForm is not used; no attributes are hidden.
			return Enumerable.Empty<string>();
		}

		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			// Names the SelectionSummaryVariableName of every selected key item that no field
			// child relates to, the same items GetGridAbstractWebForm emits as hidden columns.
			return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => !(f.GetRelatedGridField() == k))).Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			// Built from the parent grid's "SelectedItemsGridInvisibleControlsSection" id.
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Child content nodes with a non-empty slot name come first, then this node is
			// appended last for its "Remove" slot.
			return this.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append((BaseDesignerNode)this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}


		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			// A new empty map on each call, so no layout method names are renamed.
			return new Dictionary<string, string>();
		}


		public int GetColumnsExtraSmall()
		{
			// Column accessors return the property values, whose defaults come from the layout
			// XML.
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


		public Jalnora.Genexus.Common.Objects.DataSelector GetDataSelector()
		{
			// Exposes no data selector, and no parameters for one.
			return null;
		}


		public string[] GetDataSelectorParameters()
		{
			return null;
		}


		/// <summary>
		/// Points every XML node matched by the layout "Remove" action's
		/// VariableXpathSearchExpression at "&amp;" plus the parent grid's SelectedItemRemoveAction
		/// variable; it does nothing when the layout has no such child.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode actionNode;
			actionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (actionNode == null)
			{
				return;
			}
			foreach (XmlNode node in xml.SelectNodes(actionNode.VariableXpathSearchExpression))
			{
				node.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
			}
		}


		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Only the XML form transformation is handled by this node; the HTML form variant
			// always throws.
			throw new NotSupportedException();
		}


		/// <summary>
		/// Maps the layout Remove action's "&amp;" Action variable to the grid's remove variable;
		/// Dictionary.Add throws if that key is already in variableNameMap.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode actionNode;
			actionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (actionNode != null)
			{
				variableNameMap.Add("&" + actionNode.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The only command offered opens the referenced layout.
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Acts only in DynamicLayout mode: it writes a SetEmpty() call for each field not tied to
		/// a grid field, then the layout's Load event source mapped for this node. That source is
		/// wrapped in start and end marker comments naming the layout.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			string call;
			if (GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
			{
				return;
			}
			foreach (SelectionSummaryFieldNode selectionSummaryFieldNode in this.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
			{
				sb.AppendLine("&" + selectionSummaryFieldNode.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
			}
			LayoutDefinitionUIElementsNode uIElementsNode = this.GetUIElementsNode();
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)uIElementsNode.FormDesignerPart.RootElement;
			// The Load source comes from the layout root and is mapped through the UI elements
			// node's parent root, with this node as the content provider.
			call = (uIElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinitionRootNode.GetStandardEventNameSourceFromId("Load"), this);
			// Whitespace-only source counts as empty, so no blank marker block is written, but any
			// SetEmpty lines already appended stay.
			if (string.IsNullOrEmpty(call.Trim()))
			{
				return;
			}
			sb.AppendLine();
			sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName((KBModel)this.FormDesignerPart.Model)));
			sb.AppendLine(call);
			sb.AppendLine(string.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName((KBModel)this.FormDesignerPart.Model)));
		}

        public override int GetHelpPageId()
        {
            // Fixed help page id for this node type.
            return 21512;
        }
	}
}
