/*
 * Models a grid's selection summary in the designer and renders it in one of two ways: a plain
 * grid built from this node's child field nodes, or a dynamic layout taken from a referenced web
 * panel. Property values live in the node's property bag. IsVisibleProperty and GetDefaultValue
 * make the captions and column counts depend on the parent grid's layout object, the web panel
 * designer settings and the referenced layout's form XML. For the dynamic layout,
 * UpdateLayoutContent creates a child field for each variable slot in the layout. The layout's
 * root node then generates the form with this node passed in, and the mapping and transformation
 * members below name the controls and variables it uses. Selected key items that no child field
 * shows are emitted as hidden variables in both renderings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.UI.Framework;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition(nodeType: "SelectionSummary", conceptName: false, imageFile: "LanviRa.Resources.Icons, SelectionSummary", imagesResources: typeof(Icons),
	InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// The dynamic layout rendering shows the selection summary icon; Grid and any other value
		/// fall back to the columns icon.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (GridSummaryRender)
				{
					case GridSummaryRender_Enum.DynamicLayout:
						return "SelectionSummary";
					default:
						return "Columns";
				}
			}
		}

		/// <summary>
		/// Answers false for every child, so no child field node can be deleted on its own; the
		/// children are created by UpdateLayoutContent.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		#region Properties
		[NodePropertyDefinition()]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set { SetPropertyValue("AllItemsCaption", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}


		[NodePropertyDefinition()]
		[System.ComponentModel.Category("Grid")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Normal)]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[System.ComponentModel.Category("DynamicLayout")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			// Changing the referenced layout also resets the stored structure version to -1, which
			// drops the version recorded for the previous layout.
			set
			{
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Kept hidden from the user: IsVisibleProperty returns false for this property.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}


		/// <summary>
		/// The default comes from GetDefaultValue, which reads the referenced layout's grid custom
		/// properties through GetColumnsForScreenSize and falls back to 1.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[System.ComponentModel.Category("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[System.ComponentModel.Category("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[System.ComponentModel.Category("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[System.ComponentModel.Category("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		#endregion
		#region Extensibility Methods
		/// <summary>
		/// Returns true for any property not listed, so new properties are visible unless a case is
		/// added. The caption cases need a BaseGridNode parent, because its layout object is read
		/// without a null check.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllItemsCaption":
					// The layout object is found by the parent grid's responsive layout key; the
					// caption is offered if the layout supports the "all" text as either a tab or
					// a textblock.
					LayoutObject currLayout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					return currLayout.SupportsSelectionSummaryAllTab || currLayout.SupportsSelectionSummaryAllTextblock;
				case "SelectedItemsCaption":
					LayoutObject curLayout = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					return curLayout.SupportsSelectionSummarySelectedTab || curLayout.SupportsSelectionSummarySelectedTextblock;
				case "RemoveItemActionClass":
					// Only the plain grid rendering uses this class, for the remove action column
					// in GetGridAbstractWebForm.
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				// Column counts, the layout reference and its version matter only when rendering
				// through a dynamic layout.
				case "ColumnsExtraSmall":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsSmall":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsMedium":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsLarge":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "DynamicLayout":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// Returns true with a value for each handled property. Captions come from the web panel
		/// designer settings, the remove class defaults to the model's "Image_Action" class, and
		/// column counts come from the referenced layout. Any other name yields null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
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
				case "AllItemsCaption":
					{
						var selectionSummary = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = selectionSummary.AllItemsCaption;
						return true;
					}
				case "SelectedItemsCaption":
					{
						var selectionSummary = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = selectionSummary.SelectedItemsCaption;
						return true;
					}
				case "RemoveItemActionClass":
					{
						value = new ClassType(this.FormDesignerPart.Model, "Image_Action");
						return true;
					}
				case "ColumnsExtraSmall":
					{
						value = GetColumnsForScreenSize("multi_columns_xs");
						return true;
					}
				case "ColumnsSmall":
					{
						value = GetColumnsForScreenSize("multi_columns_sm");
						return true;
					}
				case "NoItemsSelectedCaption":
					{
						var selectionSummary = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = selectionSummary.NoItemsSelectedCaption;
						return true;
					}
				default:
					{
						value = null;
						return false;
					}
			}
		}

		/// <summary>
		/// Reads the referenced object's web form part as XML and takes the first grid element's
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, whose value is itself XML. It then finds
		/// the Property whose Name equals propName and parses that Property's Value. Example:
		/// custom properties with Name multi_columns_md and Value 3 make "multi_columns_md" return
		/// 3. With no layout, no attribute or no matching name the result is 1.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				String layoutPartText = ((WebFormPart)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>()).EditableContent;
				XmlDocument xmlPartDocument = new XmlDocument();
				xmlPartDocument.LoadXml(layoutPartText);
				// The layout form must contain a grid element, because the result of
				// SelectSingleNode is dereferenced directly.
				XmlAttribute VerticalCatalogPrompt = (XmlAttribute)xmlPartDocument.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (VerticalCatalogPrompt != null)
				{
					String CustomProperties = VerticalCatalogPrompt.Value;
					XmlDocument xmlProperties = new XmlDocument();
					xmlProperties.LoadXml(CustomProperties);
					// propName is placed inside the quotes of the XPath literal; the callers here
					// pass only fixed multi_columns_* names.
					XmlNode propertyNameNode = xmlProperties.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (propertyNameNode != null)
					{
						XmlNode NumberPropertyValue = propertyNameNode.ParentNode.SelectSingleNode("./Value");
						// The Value text must be an integer, or int.Parse throws instead of
						// falling back to 1.
						return int.Parse(NumberPropertyValue.InnerText);
					}
				}
			}

			return 1;
		}
		#endregion
		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Any render value other than Grid or DynamicLayout produces no web form (null).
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
		/// Returns null when no layout is referenced. Otherwise the referenced web panel's designer
		/// root is cast to a layout definition root, and that root produces the form with this node
		/// passed as its first argument.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			if (DynamicLayout == null)
			{
				return null;
			}
			LayoutDefinitionRootNode driverRoot = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

			Dictionary<String, String> methodNameTransformationMap = GetMethodNameTransformationMap(driverRoot);

			// Besides this node, the call gets this panel's root form node and the method map,
			// which is always empty; the other arguments are null, 0 or false.
			return driverRoot.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}

		/// <summary>
		/// Builds a simple grid named from the parent grid's "SelectedItemsGrid" id. It uses the
		/// GridNode theme, or "Grid_WorkWith" for other grid kinds. The columns are, in order: the
		/// remove action variable styled with RemoveItemActionClass, one column per child field,
		/// then hidden columns for uncovered key items.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			BaseGridNode grid = this.GetParent<BaseGridNode>();

			//SelectedItemsGrid
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), (grid is GridNode) ? grid.Theme.ToString() : "Grid_WorkWith"));

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode field in this.GetChildrenByType<SelectionSummaryFieldNode>())
			{
				field.AppendAbstractGridWebForm(sb, webFormPart);
			}

			// A key item counts as covered only if some child's related grid field is that same
			// item (compared with !=). Example: keys A and B with one child related to A add a
			// hidden column for B's SelectionSummaryVariableName only. GetInvisibleVariables uses
			// the same filter.
			foreach (IGridItem k in grid.GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				var variablesToSetAsInvisible = new Dictionary<String, Object>();
				variablesToSetAsInvisible["ColVisible"] = false;
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, controlInfo: null, variablesToSetAsVisible: variablesToSetAsInvisible));
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());

			return sb.ToString();
		}

		#region Layout node management

		/// <summary>
		/// Grid rendering always needs the delete action variable; the dynamic layout needs it only
		/// when the layout defines a "Remove" action; any other value needs none.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return (this.GridSummaryRender == GridSummaryRender_Enum.Grid) ? true : (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout ? LayoutHasRemoveAction() : false);
		}
		/// <summary>
		/// Searches the referenced layout's UI elements node for an action node whose name is
		/// exactly "Remove", the same slot name this node reports as LayoutSlotName. Returns false
		/// when no layout is set.
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>()
					.GetChildrenByType<LayoutDefinitionActionNode>().Any(a => (a.InternalName == "Remove"));
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Works only in dynamic layout mode with a layout set. For each variable slot in the
		/// layout's UI elements that no child already fills, it adds a new field and picks a grid
		/// field in a fixed order of preference: primary key, description attribute, image
		/// attribute, then domain. Existing fields are kept, so calling it again adds only the
		/// slots that are new.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				if (this.DynamicLayout != null)
				{
					BaseGridNode grid = this.GetParent<BaseGridNode>();
					LayoutDefinitionUIElementsNode thisUIElementsNode = GetUIElementsNode();
					var model = this.FormDesignerPart.Model;
					foreach (LayoutDefinitionVariableNode gridVar in thisUIElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
					{
						// Skips the slot when an existing child field already has this slot name.
						if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != gridVar.InternalName))
						{
							continue;
						}

						SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, (FormDesignerPart)this.FormDesignerPart);
						field.LayoutSlotName = gridVar.InternalName;

						if (gridVar.PreferPrimaryKey)
						{
							// First() needs the parent grid to have at least one selected key
							// item; the first key item is used.
							field.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
						}
						else if (gridVar.PreferDescriptionAttribute)
						{
							if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
							{
								if (grid.BaseTrn != null)
								{
									Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.DescriptionAttribute;
									field.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key)?.InternalName;
								}
							}
							else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
							{
								if (grid.BaseTrn != null)
								{
									Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.DescriptionAttribute;
									field.GridFieldName = grid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == BasedOnType.Attribute && var.BasedOn.ObjKey == trnDA.Key)?.InternalName;
								}
							}

							// Fallback: the first grid item of a character type (VARCHAR,
							// LONGVARCHAR or CHARACTER). Example: items Id (numeric) and Name
							// (VARCHAR) with no description match give Name.
							if (string.IsNullOrEmpty(field.GridFieldName))
							{
								field.GridFieldName = grid.GridItems.FirstOrDefault(a =>
								{
									return a.DataType == Jalnora.Genexus.Common.eDBType.VARCHAR ||
											a.DataType == Jalnora.Genexus.Common.eDBType.LONGVARCHAR ||
											a.DataType == Jalnora.Genexus.Common.eDBType.CHARACTER;
								}
								)?.InternalName;
							}
						}

						// Runs only if nothing has been picked yet, so a slot that prefers both
						// the description and the image gets the image only when the description
						// search found nothing. The search mirrors the description search and
						// falls back to the first BITMAP item.
						if (string.IsNullOrEmpty(field.GridFieldName) && gridVar.PreferImageAttribute)
						{
							if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
							{
								if (grid.BaseTrn != null)
								{
									Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.ImageAttribute;
									if (trnIA != null)
									{
										field.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key)?.InternalName;
									}
								}
							}
							else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
							{
								if (grid.BaseTrn != null)
								{
									Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.ImageAttribute;
									if (trnIA != null)
									{
										field.GridFieldName = grid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == BasedOnType.Attribute && var.BasedOn.ObjKey == trnIA.Key)?.InternalName;
									}
								}
							}

							if (string.IsNullOrEmpty(field.GridFieldName))
							{
								field.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.BITMAP)?.InternalName;
							}
						}

						// Tries, in order: grid attributes whose domain is the preferred domain,
						// then variables based on that domain's key, then any grid item with the
						// domain's data type.
						if (string.IsNullOrEmpty(field.GridFieldName) && gridVar.PreferAttributesBasedOnDomain != null)
						{
							var domain = gridVar.PreferAttributesBasedOnDomain.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Domain;
							if (domain != null)
							{
								field.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;

								if (string.IsNullOrEmpty(field.GridFieldName))
								{
									field.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == gridVar.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
								}

								if (string.IsNullOrEmpty(field.GridFieldName))
								{
									field.GridFieldName = grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
								}
							}
						}

						// The field is added even if no grid field was found;
						// AppendSelectionSummaryGridLoadCode clears the EmptyVariable of fields
						// that are not related to a grid field.
						int i = AddNewChild(field);
					}
				}
			}
		}

		/// <summary>
		/// Callers must make sure DynamicLayout is set, because it is dereferenced here. The result
		/// is null when the referenced root is not a layout definition root.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		#endregion Layout node management

		/// <summary>
		/// "Remove" is also the name that LayoutHasRemoveAction, ApplyTransformation and
		/// AddControlsToTransformationMap look for in the layout.
		/// </summary>
		public string LayoutSlotName
		{
			get { return ("Remove"); }
		}

		/// <summary>
		/// Uses the same "SelectedItemsGrid" id as GetGridAbstractWebForm, so both renderings share
		/// one grid control name.
		/// </summary>
		public string GetGridControlName()
		{
			return ((BaseGridNode)this.GetParent<BaseGridNode>()).GetControlNameFromId("SelectedItemsGrid");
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
			return (this.InternalName + "_UserRegion");
		}

		/// <summary>
		/// Example: parent "Grid1" and layout name "Card" give "Grid1_SelectionSummary_Card".
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return (this.Parent.InternalName + "_" + "SelectionSummary" + "_" + layoutName);
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Returns the variables of key items not covered by any child field, using the same filter
		/// as the hidden columns in GetGridAbstractWebForm; slotsInWebForm is not consulted.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return (((BaseGridNode)this.GetParent<BaseGridNode>()).GetControlNameFromId("SelectedItemsGridInvisibleControlsSection"));
		}

		/// <summary>
		/// Lists the children that are content nodes with a non-empty slot name, followed by this
		/// node itself, whose slot is "Remove".
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return this.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Cast<IDynamicLayoutContentNode>().Append(this);
		}

		/// <summary>
		/// Auxiliary variables are named through the parent grid, so they share the grid's naming
		/// scheme.
		/// </summary>
		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		#endregion

		#region IAbstractWebFormGenerator Members


		/// <summary>
		/// The map is always returned empty, which GetDynamicLayoutAbstractWebForm passes on
		/// unchanged.
		/// </summary>
		public Dictionary<String, String> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			Dictionary<String, String> methodNameTransformationMap = new Dictionary<String, String>();

			//No custom methods supported for the selection summary layout

			return methodNameTransformationMap;
		}

		/// <summary>
		/// This wrapper and the three after it return the property values, so column counts that
		/// were never set come from GetDefaultValue.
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

		/// <summary>
		/// Finds the layout child named "Remove", which must be an action node for the cast. Each
		/// XML node matched by its variable XPath has its "attribute" attribute rewritten to the
		/// parent grid's SelectedItemRemoveAction variable, the same variable the grid rendering
		/// uses. Matched nodes must already carry that attribute.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeActionNode != null)
			{
				foreach (XmlNode node in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
				{
					node.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Maps the layout's "Remove" action variable to the grid's remove action variable.
		/// Dictionary.Add throws on a duplicate key, so each map must be filled only once per
		/// layout.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap, Dictionary<String, String> varAsControlNameMap)
		{
			DynamicLayoutActionNode removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeActionNode != null)
			{
				variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		#endregion
		#region IGetCommands Members
		/// <summary>
		/// The only command offered opens the layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}
		#endregion

		/// <summary>
		/// Emits code only in dynamic layout mode, and DynamicLayout must then be set because
		/// GetUIElementsNode dereferences it. It first writes a SetEmpty call for each field not
		/// related to a grid field, then appends the layout's Load event source, mapped to this
		/// node, between start and end marker comments.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (SelectionSummaryFieldNode f in this.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}

				var uiElementsNode = GetUIElementsNode();
				// The event name is resolved from the UI elements part's root, but the source is
				// mapped by the UI elements node's parent.
				var rootNode = (LayoutDefinitionRootNode)(uiElementsNode.FormDesignerPart.RootElement);

				string loadEvent = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(rootNode.GetStandardEventNameSourceFromId("Load"), this);

				// GetMappedSource must return a string, since it is trimmed without a null check;
				// a source of only whitespace writes no block.
				if (!string.IsNullOrEmpty(loadEvent.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(loadEvent);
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
