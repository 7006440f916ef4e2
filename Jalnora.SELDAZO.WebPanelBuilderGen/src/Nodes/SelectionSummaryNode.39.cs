/*
 * Describes, as a designer node under a grid node, how that grid's selected rows are summarised:
 * either as a simple grid or through a referenced web-panel layout, chosen by GridSummaryRender.
 * Property values live in the node's property bag, and IsVisibleProperty and GetDefaultValue
 * decide which ones the editor shows and what they start as. Column-count defaults are read from
 * the layout's own web-form XML. GetAbstractWebForm builds the form text for the chosen mode, and
 * UpdateLayoutContent creates a field child for each layout variable slot. The transformation
 * methods rename the layout's Remove action variable to the grid's SelectedItemRemoveAction
 * variable, and AppendSelectionSummaryGridLoadCode copies the layout's Load code into the
 * generated load code.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// The icon follows the render mode: DynamicLayout gives "SelectionSummary", and Grid or
		/// any other value gives "Columns".
		/// </summary>
		public override string ImageName
		{
			get
			{
				if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
					return "SelectionSummary";
				return "Columns";
			}
		}

		/// <summary>
		/// Returns false for every child, so no child can be deleted through this node; field
		/// children are added by UpdateLayoutContent instead.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Switch between the Grid and DynamicLayout outputs; visibility, form generation,
		/// delete-action needs and load code all branch on this value.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}
		
		/// <summary>
		/// The default comes from the designer settings through GetDefaultValue, as it does for the
		/// two captions below.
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
		/// textblock, per IsVisibleProperty.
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
		/// Class of the remove-action variable column in Grid mode; it defaults to the model's
		/// "Image_Action" class and is hidden in DynamicLayout mode.
		/// </summary>
		[Category("Grid")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.StaticObject)]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			// Assigning a layout also sets LastDynamicLayoutStructureVersionNumber to -1, so the
			// version number stored for the previous layout does not carry over to the new one.
			set
			{
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Internal bookkeeping value; IsVisibleProperty returns false for it in every mode.
		/// </summary>
		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// The column-count defaults are resolved from DynamicLayout through
		/// GetColumnsForScreenSize, so they follow the layout that is chosen.
		/// </summary>
		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}
				
		/// <summary>
		/// Grid-only and layout-only properties follow GridSummaryRender, the version number is
		/// never shown, the two captions depend on the parent grid's layout object, and any other
		/// name is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "RemoveItemActionClass":
					{
						return GridSummaryRender == GridSummaryRender_Enum.Grid;
					}
				case "DynamicLayout":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					{
						return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
					}
				case "LastDynamicLayoutStructureVersionNumber":
					{
						return false;
					}
				case "AllItemsCaption":
					{
						// Requires a BaseGridNode ancestor; its responsive layout object is looked
						// up in LayoutObjectCache by entity key.
						LayoutObject layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
						return layout.SupportsSelectionSummaryAllTab || layout.SupportsSelectionSummaryAllTextblock;
					}
				case "SelectedItemsCaption":
					{
						LayoutObject layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
						return layout.SupportsSelectionSummarySelectedTab || layout.SupportsSelectionSummarySelectedTextblock;
					}
				default:
					{
						return true;
					}
			}
		}

		/// <summary>
		/// For each known property this sets value and returns true; for any other name it returns
		/// false with value null, leaving the caller to use its own default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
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
						value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel) this.FormDesignerPart.Model, "Image_Action");
						return true;
					}
				case "ColumnsExtraSmall":
					{
						// Each screen size reads its own custom property key from the layout grid;
						// the other three cases differ only in the key.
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
		/// The layout's web-form XML is loaded, the PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute of
		/// its first grid element is parsed as a second XML document, and the Property whose Name
		/// text equals propName supplies its Value. For example, a Property with Name
		/// multi_columns_md and Value 3 makes ColumnsMedium default to 3. With no layout, no such
		/// attribute or no matching Property, the result is 1.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string xml = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument document = new XmlDocument();
				document.LoadXml(xml);
				// "//grid" selects the first grid element in document order, so only that grid's
				// properties are consulted.
				XmlAttribute customProperties = document.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customProperties != null)
				{
					XmlDocument propertiesDocument = new XmlDocument();
					propertiesDocument.LoadXml(customProperties.Value);
					XmlNode node = propertiesDocument.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (node != null)
					{
						return int.Parse(node.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			return 1;
		}

		/// <summary>
		/// Render modes other than Grid and DynamicLayout produce null.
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
		/// The referenced web panel's designer root acts as the layout definition and receives this
		/// node as the content. The method-name map passed along is the empty one from
		/// GetMethodNameTransformationMap.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			var layout = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			var methodNameMap = GetMethodNameTransformationMap(layout);
			return layout.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameMap);
		}

		/// <summary>
		/// Opens a simple grid named from the grid id "SelectedItemsGrid", adds the remove-action
		/// variable column, lets each field child append its column, then adds hidden columns for
		/// selected keys. The theme is the grid's own when it is a GridNode and "Grid_WorkWith"
		/// otherwise.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();
			string theme = grid is GridNode ? grid.Theme.ToString() : "Grid_WorkWith";
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), theme));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));
			foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				field.AppendAbstractGridWebForm(sb, webFormPart);
			}
			// Keeps only selected keys that no field child already displays. For example, with
			// keys A and B and one field related to A, only B gets a hidden column.
			IEnumerable<IGridItem> selectedKeys = from k in grid.GetSelectedKeyItems()
												  where GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)
												  select k;
			foreach (IGridItem key in selectedKeys)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				// With ColVisible false these key variables become grid columns that are not
				// displayed.
				properties["ColVisible"] = false;
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(key.SelectionSummaryVariableName, null, null, null, properties));
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Grid mode always needs the delete-action variable; DynamicLayout needs it only when the
		/// layout defines an action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		/// <summary>
		/// Searches the layout's UI-elements node for an action whose InternalName is "Remove";
		/// without a layout the answer is false.
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			if (this.DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set. For each layout variable slot not yet
		/// filled, it creates a field and picks a grid field in this order: primary key,
		/// description attribute, image attribute, then domain. It falls back to a matching data
		/// type when no attribute matches. The field is added even when no grid field was found.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.DynamicLayout != null)
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				var ui = GetUIElementsNode();
				KBModel model = FormDesignerPart.Model;
				foreach (LayoutDefinitionVariableNode lv in ui.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// Skips a slot that an existing field child already names, so repeated calls
					// do not add duplicate fields.
					if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != lv.InternalName))
						continue;
					SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, FormDesignerPart);
					f.LayoutSlotName = lv.InternalName;
					if (lv.PreferPrimaryKey)
					{
						// The first selected key item stands for the primary key.
						f.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
					}
					else if (lv.PreferDescriptionAttribute)
					{
						// Grids with a base table match grid attributes against the transaction's
						// description attribute; grids without one match variables based on that
						// attribute.
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Attribute trnDA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								f.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key)?.InternalName;
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Attribute trnDA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								f.GridFieldName = grid.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == BasedOnType.Attribute && @var.BasedOn.ObjKey == trnDA.Key)?.InternalName;
							}
						}
						// Fallback is the first grid item of character type: VARCHAR, LONGVARCHAR
						// or CHARACTER.
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							f.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR || a.DataType == eDBType.CHARACTER)?.InternalName;
						}
					}
					// Checked as a separate step, so an image preference still applies when the
					// earlier preferences found nothing.
					if (string.IsNullOrEmpty(f.GridFieldName) && lv.PreferImageAttribute)
					{
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Attribute trnIA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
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
								Attribute trnIA = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (trnIA != null)
								{
									f.GridFieldName = grid.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == BasedOnType.Attribute && @var.BasedOn.ObjKey == trnIA.Key)?.InternalName;
								}
							}
						}
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							// Fallback is the first grid item whose data type is BITMAP.
							f.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP)?.InternalName;
						}
					}
					// Domain matching tries grid attributes based on the domain, then variables
					// based on it, then any grid item with the domain's data type.
					if (string.IsNullOrEmpty(f.GridFieldName) && lv.PreferAttributesBasedOnDomain != null)
					{
						Domain d = lv.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (d != null)
						{
							f.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == d)?.InternalName;
							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								f.GridFieldName = grid.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == BasedOnType.Domain && @var.BasedOn.ObjKey == lv.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
							}
							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								f.GridFieldName = grid.GridItems.FirstOrDefault(v => v.DataType == d.Type)?.InternalName;
							}
						}
					}
					// The field is added even if GridFieldName is still null or empty.
					AddNewChild(f);
				}
			}
		}

		/// <summary>
		/// Returns null when the layout's designer root is not a LayoutDefinitionRootNode; callers
		/// check DynamicLayout before calling, because it is dereferenced here.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (this.DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// Ties this node to the layout's "Remove" slot, which is why GetContentNodes lists this
		/// node next to its field children.
		/// </summary>
		public string LayoutSlotName
		{
			get
			{
				return "Remove";
			}
		}

		/// <summary>
		/// Returns the same control name that GetGridAbstractWebForm gives to the grid it opens.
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

		/// <summary>
		/// For example, an InternalName of "Summary" yields "Summary_UserRegion".
		/// </summary>
		public string GetUserRegionControlName()
		{
			return this.InternalName + "_UserRegion";
		}

		/// <summary>
		/// For example, a parent named "Grid1" and a layout name of "Card" yield
		/// "Grid1_SelectionSummary_Card".
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Uses the same filter as GetGridAbstractWebForm: the variables of selected keys that no
		/// field child displays are reported as invisible.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			IEnumerable<IGridItem> selectedKeys = from k in grid.GetSelectedKeyItems()
												  where GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)
												  select k;
			return selectedKeys.Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Children that implement IDynamicLayoutContentNode and have a non-empty slot name,
			// followed by this node itself as the last entry.
			return this.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append<BaseDesignerNode>(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			// Returns an empty map, so no layout method names are renamed for this node.
			return new Dictionary<string, string>();
		}
		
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

		/// <summary>
		/// Every XML node matched by the Remove action's XPath expression has its "attribute"
		/// rewritten to the grid's remove-action variable, prefixed with "&amp;". Nothing changes
		/// when the layout has no Remove child.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode action = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (action != null)
			{
				foreach (XmlNode node in xml.SelectNodes(action.VariableXpathSearchExpression))
				{
					node.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		/// <summary>
		/// Maps the layout action's "Action" variable to the grid's remove-action variable, both
		/// with the "&amp;" prefix. Dictionary.Add throws if that key is already present in
		/// variableNameMap.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string,string>variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
		    DynamicLayoutActionNode action = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (action != null)
            {
				variableNameMap.Add("&" + action.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}
		
		/// <summary>
		/// The only command this node offers is one that opens the layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
            yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Only DynamicLayout mode with a layout set emits code. It first empties the EmptyVariable
		/// of each field not tied to a grid field, then appends the layout's Load source, mapped
		/// through this node, between start and end marker lines, but only when that source is not
		/// blank.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				if (DynamicLayout == null)
					return;
				foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + field.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}
				LayoutDefinitionUIElementsNode ui = GetUIElementsNode();
				LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)ui.FormDesignerPart.RootElement;
				// GetMappedSource receives this node, so the layout's names are translated into
				// this grid's names before the code is appended.
				string loadCode = (ui.Parent as LayoutDefinitionRootNode).GetMappedSource(layout.GetStandardEventNameSourceFromId("Load"), this);
				if (!string.IsNullOrEmpty(loadCode.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(loadCode);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
