/*
 * Models the selection summary of a grid in the web panel designer, which shows the rows a user
 * has selected either as a plain grid or through a web panel used as a dynamic layout. Settings
 * live in the node's property bag; IsVisibleProperty and GetDefaultValue shape them by render
 * mode, by the parent grid's responsive layout object and by the referenced layout's own
 * properties. GetAbstractWebForm dispatches on GridSummaryRender to produce the generated form. In
 * dynamic layout mode, UpdateLayoutContent creates one SelectionSummaryFieldNode per unfilled
 * layout variable slot. The transformation methods then bind the layout's "Remove" action to the
 * parent grid's SelectedItemRemoveAction variable.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Core.UI.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using System.Xml;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons),
		InternalNameVisible = false,
		ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Paging and scroll bar are fixed for the summary grid: one page at a time, with grid
		/// scrolling.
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
				// The designer icon follows the render mode: the summary icon for a dynamic
				// layout, a columns icon for any other mode.
				if(GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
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
		/// Deletion is refused for every child; field children are created by UpdateLayoutContent,
		/// one per layout slot.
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

		/// <summary>
		/// Caption shown when nothing is selected; its default comes from the web panel designer
		/// settings through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Its visibility depends on the parent grid's layout object (see IsVisibleProperty), so it
		/// is re-evaluated when the parent changes.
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
		/// Class of the per-row remove image column; it applies only in Grid mode and defaults to
		/// "Image_Action".
		/// </summary>
		[NodePropertyDefinition, Category("Grid")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		/// <summary>
		/// Web panel whose designer part supplies the layout used in DynamicLayout mode; it is read
		/// through the designer part's model wherever the layout is needed.
		/// </summary>
		[NodePropertyDefinition, Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Explicit)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				// Changing the layout reference resets the recorded structure version to -1, so
				// the version kept for a previous layout is not carried over to the new one.
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// An empty visibility resolver key is given here, and IsVisibleProperty hides this
		/// property in every case.
		/// </summary>
		[NodePropertyDefinition, Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// The four column counts default from the referenced layout's grid properties (see
		/// GetColumnsForScreenSize), so their defaults are recomputed when DynamicLayout changes.
		/// </summary>
		[NodePropertyDefinition, Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender"), BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition, Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender"), BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition, Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender"), BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition, Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender"), BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		#endregion

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllItemsCaption":
					{
						// The caption is offered only when the parent grid's responsive layout
						// object supports an "all items" tab or textblock.
						LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, ((FormDesignerPart)FormDesignerPart).Model);
						return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
					}
				case "SelectedItemsCaption":
					{
						// Same check as above, but for a "selected items" tab or textblock.
						LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, ((FormDesignerPart)FormDesignerPart).Model);
						return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
					}
				case "RemoveItemActionClass":
					// The remove action class only matters when rows are rendered as a simple
					// grid.
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "DynamicLayout":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// The layout reference and column counts only matter when a dynamic layout
					// renders the summary.
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
			}

			// Any property not listed stays visible.
			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "NoItemsSelectedCaption":
					// Caption defaults are read from the WebPanelDesignerSettings of the
					// containing designer part each time a default is requested.
					value = ((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).NoItemsSelectedCaption;
					return true;
				case "AllItemsCaption":
					value = ((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = ((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).SelectedItemsCaption;
					return true;
				case "RemoveItemActionClass":
					value = new ClassType(((FormDesignerPart)FormDesignerPart).Model, "Image_Action");
					return true;

				// Each screen size maps to its own key in the layout's custom properties, for
				// example ColumnsMedium reads "multi_columns_md".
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

				default:
					// Returning false with a null value tells the caller that no default is
					// defined for this property.
					value = null;
					return false;
			}
		}

		/// <summary>
		/// Reads a column count from the referenced layout's web form. The form's grid element must
		/// carry a PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute whose value is itself an XML
		/// document of Property elements with Name and Value children. For example, if it holds a
		/// Property named "multi_columns_md" with Value "3", then ColumnsMedium defaults to 3. With
		/// no layout, no such attribute or no matching name, the result is 1. A Value that is not
		/// an integer makes int.Parse throw.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				XmlDocument gridLayoutDoc = new XmlDocument();
				gridLayoutDoc.LoadXml(((WebFormPart)DynamicLayout.GetKBObject(((FormDesignerPart)FormDesignerPart).Model).Parts.Get<WebFormPart>()).EditableContent);

				// SelectSingleNode picks the first grid element in document order; the layout's
				// form is expected to contain one.
				XmlAttribute elementCustomProperties = gridLayoutDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (elementCustomProperties != null)
				{
					string propertiesContent = (string)elementCustomProperties.Value;

					XmlDocument propertiesDoc = new XmlDocument();
					propertiesDoc.LoadXml(propertiesContent);

					XmlNode node = propertiesDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (node != null)
					{
						return int.Parse(node.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			
			// Default columns are one-by-one.
			return 1;
		}

		/// <summary>
		/// Render modes other than Grid and DynamicLayout produce no abstract web form, signalled
		/// by null.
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

		/// <summary>
		/// DynamicLayout must be set here. The layout's root node generates the grid form with this
		/// node as its content provider. The method-name map passed to it comes from
		/// GetMethodNameTransformationMap, which returns an empty map.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(((FormDesignerPart)FormDesignerPart).Model)).Parts.Get<FormDesignerPart>().RootElement ;
			Dictionary<string, string> transformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode, null, null, 0, null, false, transformationMap);
		}

		#region GridSummaryRender == Grid
		/// <summary>
		/// Builds a simple grid named from the parent's "SelectedItemsGrid" id. Its columns come in
		/// this order: the remove action variable, then one column per field child, then one hidden
		/// column per selected key that no field already shows.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			StringBuilder outProperties = new StringBuilder();
	
			// A GridNode parent passes its own theme to the summary grid; any other BaseGridNode
			// uses the fixed "Grid_WorkWith" theme.
			if (grid is GridNode)
			{
				outProperties.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), grid.Theme.ToString()));
			}
			else
			{
				outProperties.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), "Grid_WorkWith"));
			}

			// This column is always emitted in Grid mode, which is why
			// RequiresDeleteActionVariable returns true for Grid.
			outProperties.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode node in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				node.AppendAbstractGridWebForm(outProperties, webFormPart);
			}

			// Hidden key columns keep every selected key in the grid even when no field displays
			// it. For example, with keys A and B and one field related to A, only B gets a hidden
			// column.
			foreach (var key in grid.GetSelectedKeyItems().Where(k=>GetChildrenByType<SelectionSummaryFieldNode>().All(f=>f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> specialControlProperties = new Dictionary<string,object>();
				specialControlProperties["ColVisible"] = false;
				outProperties.AppendLine(WebLayoutHelper.SimpleGridVariable(key.SelectionSummaryVariableName, null, null, null, specialControlProperties));
			}
			outProperties.Append(WebLayoutHelper.EndSimpleGrid());
			
			return outProperties.ToString();
		}
		#endregion GridSummaryRender == Grid

		#region GridSummaryRender == DynamicLayout

		/// <summary>
		/// Reports whether the generated panel needs the SelectedItemRemoveAction variable. Grid
		/// mode always needs it, while DynamicLayout mode needs it only when the layout defines an
		/// action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			switch (GridSummaryRender)
			{
				case GridSummaryRender_Enum.Grid:
					return true;
					
				case GridSummaryRender_Enum.DynamicLayout:
					if (LayoutHasRemoveAction())
					{
						return true;
					}
					break;
			}

			return false;
		}

		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(((FormDesignerPart)FormDesignerPart).Model)).Parts.Get<FormDesignerPart>().RootElement;
				// The action must sit directly under the layout's UI elements node and be named
				// exactly "Remove", the same name used by LayoutSlotName and the transformation
				// methods.
				return layoutRootNode.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a=>a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Adds a field child for each variable slot of the layout that has none yet, choosing a
		/// grid field by the slot's preferences. The order is primary key, then description, then
		/// image, then domain. Each later stage runs only while GridFieldName is still empty. The
		/// field is added even if no stage finds a match, leaving its GridFieldName empty. Existing
		/// fields are left as they are, so calling it again adds only the missing slots.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				if (DynamicLayout != null)
				{
					BaseGridNode baseGrid = GetParent<BaseGridNode>();
					LayoutDefinitionUIElementsNode layoutUIElementsNode = GetUIElementsNode();
					KBModel model = ((FormDesignerPart)FormDesignerPart).Model;

					// Slots are matched to fields by comparing LayoutSlotName with the variable's
					// InternalName.
					foreach (var variable in layoutUIElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
					{
						// Skip slots that already have a field
						if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != variable.InternalName))
						{
							// Note the negated All: the loop continues when some field already
							// uses this slot.
							continue;
						}

						SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, (FormDesignerPart)FormDesignerPart);
						field.LayoutSlotName = variable.InternalName;

						#region Primary key / description
						if (variable.PreferPrimaryKey)
						{
							// Preferring the primary key takes the first selected key item;
							// First() throws if the parent grid has no selected key items. Because
							// of the else-if, the description stage is skipped even when this
							// yields nothing.
							field.GridFieldName = baseGrid.GetSelectedKeyItems().First().InternalName;
						}
						else if (variable.PreferDescriptionAttribute)
						{
							// With a base table, the transaction's description attribute is looked
							// up among the grid's attributes. Without one, it is looked up among
							// grid variables based on that attribute.
							if (baseGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
							{
								if (baseGrid.BaseTrn != null)
								{
									Attribute trnDA = (Attribute)(baseGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
									IGridAttributeNode descriptionAttribute = baseGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key);
									field.GridFieldName = descriptionAttribute != null ? descriptionAttribute.InternalName : null;
								}
							}
							else if (baseGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
							{
								if (baseGrid.BaseTrn != null)
								{
									Attribute trnDA = (Attribute)(baseGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
									IGridVariableNode descriptionVariable = baseGrid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == BasedOnType.Attribute && var.BasedOn.ObjKey == trnDA.Key);
									field.GridFieldName = descriptionVariable != null ? descriptionVariable.InternalName : null;
								}
							}

							// If the description attribute is not in the grid, the first grid item
							// of a character type (VARCHAR, CHARACTER or LONGVARCHAR) is used
							// instead.
							if (string.IsNullOrEmpty(field.GridFieldName))
							{
								// First character based field
								field.GridFieldName = baseGrid.GridItems.FirstOrDefault(item => item.DataType == eDBType.VARCHAR || item.DataType == eDBType.CHARACTER || item.DataType == eDBType.LONGVARCHAR)?.InternalName;
							}
						}
						#endregion Primary key / description

						#region Image
						// The image stage mirrors the description stage, using the transaction's
						// image attribute and checking it for null first.
						if (string.IsNullOrEmpty(field.GridFieldName) && variable.PreferImageAttribute)
						{
							if (baseGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
							{
								if (baseGrid.BaseTrn != null)
								{
									Attribute trnIA = (Attribute)(baseGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
									if (trnIA != null)
									{
										IGridAttributeNode imageAttribute = baseGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key);
										field.GridFieldName = imageAttribute != null ? imageAttribute.InternalName : null;
									}
								}
							}
							else if (baseGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
							{
								if (baseGrid.BaseTrn != null)
								{
									Attribute trnIA = (Attribute)(baseGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
									if (trnIA != null)
									{
										IGridVariableNode imageVariable = baseGrid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == BasedOnType.Attribute && var.BasedOn.ObjKey == trnIA.Key);
										field.GridFieldName = imageVariable != null ? imageVariable.InternalName : null;
									}
								}
							}

							// If no image attribute matched, the first BITMAP grid item is taken.
							if (string.IsNullOrEmpty(field.GridFieldName))
							{
								// First image field
								field.GridFieldName = baseGrid.GridItems.FirstOrDefault(item => item.DataType == eDBType.BITMAP)?.InternalName;
							}
						}
						#endregion Image

						#region Domain
						// The domain stage tries three things in turn: a grid attribute whose
						// domain is the preferred domain, then a variable based on that domain,
						// then any grid item whose data type equals the domain's type.
						if (string.IsNullOrEmpty(field.GridFieldName) && variable.PreferAttributesBasedOnDomain != null)
						{
							Domain domain = variable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
							if (domain != null)
							{
								field.GridFieldName = baseGrid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain)?.InternalName;

								if (string.IsNullOrEmpty(field.GridFieldName))
								{
									field.GridFieldName = baseGrid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == variable.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
								}

								if (string.IsNullOrEmpty(field.GridFieldName))
								{
									field.GridFieldName = baseGrid.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
								}
							}
						}
						#endregion Domain

						AddNewChild(field);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the layout's root element is not a LayoutDefinitionRootNode;
		/// DynamicLayout itself must be set.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (DynamicLayout.GetKBObject(((FormDesignerPart)FormDesignerPart).Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// This node itself fills the layout slot named "Remove", so it appears among the content
		/// nodes alongside the field children.
		/// </summary>
		public string LayoutSlotName
		{
			get { 
				return "Remove";
			}
		}

		/// <summary>
		/// Uses the same "SelectedItemsGrid" id as the Grid rendering, so both modes name the
		/// control the same way.
		/// </summary>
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
			// For a node named "Summary1", the user region control is "Summary1_UserRegion".
			return InternalName + "_UserRegion";
		}

		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// The name is built from the parent's name, for example parent "Grid1" with layout
			// "Card" gives "Grid1_SelectionSummary_Card".
			return Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Uses the same rule as the hidden key columns in Grid mode: the summary variables of
		/// selected keys that no field relates to. For example, with keys A and B and a field
		/// related to A, it yields B's variable.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return from k in GetParent<BaseGridNode>().GetSelectedKeyItems() where GetChildrenByType<SelectionSummaryFieldNode>().All(f=>(f.GetRelatedGridField() != k)) select k.SelectionSummaryVariableName;
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Yields the children that are dynamic layout content with a non-empty slot name, followed
		/// by this node (slot "Remove") last.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return Enumerable.Cast<IDynamicLayoutContentNode>(Enumerable.Append(Enumerable.Where(Children, c=>(c is IDynamicLayoutContentNode) && !string.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName)), this));
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		/// <summary>
		/// No method names are renamed; the returned map is always empty.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			Dictionary<string, string> map = new Dictionary<string,string>();
			return map;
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

		public DataSelector GetDataSelector()
		{
			return null;
		}

		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		/// <summary>
		/// Rewrites every XML node matched by the Remove action's XPath so its "attribute" points
		/// to the parent grid's SelectedItemRemoveAction variable, written with the "&amp;" prefix.
		/// Nothing changes when the layout has no "Remove" action.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n=>(n.InternalName == "Remove"));
			if (removeActionNode != null)
			{
				XmlNodeList nodes = xml.SelectNodes(removeActionNode.VariableXpathSearchExpression);
				foreach (XmlNode node in nodes)
				{
					node.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Keeps code consistent with the XML rewrite above by mapping the layout action's "Action"
		/// variable to the grid's SelectedItemRemoveAction variable. Dictionary.Add throws if that
		/// key is already mapped.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeActionNode != null)
			{
				variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The node offers a single command, which opens the layout.
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Emits Load code for the summary grid in DynamicLayout mode. First it emits a SetEmpty()
		/// call on the "EmptyVariable" of each field not tied to a grid field. Then it appends the
		/// layout's Load event source, mapped through this node and wrapped in start and end marker
		/// comments naming the layout. If the mapped code is blank, only the SetEmpty lines are
		/// written.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (var f in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}

				LayoutDefinitionUIElementsNode layoutUIElementsNode = GetUIElementsNode();
				LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)((FormDesignerPart)layoutUIElementsNode.FormDesignerPart).RootElement;
				// The Load event name is resolved on the layout's root node, and its source is
				// mapped by the UI elements node's parent root.
				string code = (layoutUIElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRootNode.GetStandardEventNameSourceFromId("Load"), this);

				if (string.IsNullOrEmpty(code.Trim()))
				{
					return;
				}

				KBModel model = ((FormDesignerPart)FormDesignerPart).Model;
				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(model)));
				sb.AppendLine(code);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(model)));
			}
		}
		#endregion GridSummaryRender == DynamicLayout

		public override int GetHelpPageId()
		{
			return 0x5408;
		}
	}
}
