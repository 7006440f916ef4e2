/*
 * Defines a designer node for the summary of rows a user has selected in a parent grid, which
 * renders either as its own grid or through a reusable layout web panel, chosen by
 * GridSummaryRender. The properties are kept in the node's property bag, and IsVisibleProperty and
 * GetDefaultValue decide which of them show and what they start as, with column counts read from
 * the layout's own grid definition. In dynamic-layout mode, UpdateLayoutContent adds one
 * SelectionSummaryFieldNode child per layout variable slot, and the transformation methods then
 * rename the layout's "Remove" action variable to the grid's SelectedItemRemoveAction variable.
 * GetAbstractWebForm and AppendSelectionSummaryGridLoadCode emit the web form and Load code for
 * whichever render mode is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,	ILayoutContent, IDynamicLayoutContentNode, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Render mode that drives most other members: Grid shows RemoveItemActionClass and builds
		/// a simple grid, DynamicLayout shows the layout and column properties and builds from the
		/// layout web panel.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { this.SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// Fixed value reported to callers for this node's paging, independent of any property.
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
		/// Icon name follows the render mode: DynamicLayout gives "SelectionSummary", and Grid or
		/// any other value gives "Columns".
		/// </summary>
		public override string ImageName
		{
			get
			{
				GridSummaryRender_Enum imageState = GridSummaryRender;

				if (imageState == GridSummaryRender_Enum.DynamicLayout)
				{
					return "SelectionSummary";
				}

				return "Columns";
			}
		}

		/// <summary>
		/// Always false, so designer deletion of any child field node is refused.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Its default comes from WebPanelDesignerSettings in GetDefaultValue, as do the other two
		/// captions.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { this.SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Shown only when the parent grid's responsive layout object supports an "all" tab or
		/// textblock; see IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set { this.SetPropertyValue("AllItemsCaption", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { this.SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// Only meaningful in Grid mode, where GetGridAbstractWebForm uses it as the class of the
		/// remove-action column; its default class is set in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { this.SetPropertyValue("RemoveItemActionClass", value); }
		}

		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Weak)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			// Any assignment, even of the same reference, also stores -1 as the last structure
			// version number.
			set
			{
				this.SetPropertyValue("DynamicLayout", value);
				this.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Never shown in the designer, because IsVisibleProperty returns false for it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { this.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// Defaults for the four column counts come from GetColumnsForScreenSize, which reads them
		/// from the layout's grid.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { this.SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { this.SetPropertyValue("ColumnsSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { this.SetPropertyValue("ColumnsMedium", value); }
		}
		
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsLarge 
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { this.SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Properties not listed in the switch stay visible, so a new property is visible unless a
		/// case is added here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
				case "DynamicLayout":
					// Layout and column settings apply only to the dynamic-layout render.
					return this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "RemoveItemActionClass":
					return this.GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				// Both caption cases look up the layout object of the parent BaseGridNode's
				// ResponsiveLayoutObject, so they assume the node sits under such a grid.
				case "AllItemsCaption":
					{
						Jalnora.SELDAZO.Common.LayoutObject layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
						return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
					}
				case "SelectedItemsCaption":
					{
						Jalnora.SELDAZO.Common.LayoutObject layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
						return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
					}
			}
			return true;
		}


		/// <summary>
		/// Returns true with a value for each name in the switch; for any other name it returns
		/// false with value set to null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "RemoveItemActionClass":
					value = new ClassType(this.FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;
				case "AllItemsCaption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "NoItemsSelectedCaption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				// Each screen size maps to a property name inside the layout grid's custom
				// properties, e.g. ColumnsMedium reads "multi_columns_md".
				case "ColumnsExtraSmall":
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
		/// Falls back to 1 when no layout is set, when the layout's grid has no custom properties
		/// attribute, or when no property with this name exists.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (this.DynamicLayout == null)
			{
				return 1;
			}

			// The layout web panel's web form XML is loaded, and the first grid element found
			// anywhere in it is inspected.
			string webFormContent = this.DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
			XmlDocument webForm = new XmlDocument();
			webForm.LoadXml(webFormContent);
			XmlAttribute customProperties = webForm.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			if (customProperties == null)
			{
				return 1;
			}

			// The attribute's value is itself an XML document of Property elements, each holding a
			// Name and a Value.
			XmlDocument grid = new XmlDocument();
			grid.LoadXml(customProperties.Value);
			// Finds the Name element whose text equals propName; e.g. a Property with Name
			// "multi_columns_md" and Value "3" makes this return 3.
			XmlNode columnsForSizeNode = grid.SelectSingleNode(@"//Property/Name[text()='" + propName + "']");
			if (columnsForSizeNode != null)
			{
				return int.Parse(columnsForSizeNode.ParentNode.SelectSingleNode("./Value").InnerText);
			}
			return 1;
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}

		/// <summary>
		/// Dispatches on the render mode; a mode other than Grid or DynamicLayout yields null.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GridSummaryRender == GridSummaryRender_Enum.Grid)
			{
				return GetGridAbstractWebForm(webFormPart);
			}
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				return GetDynamicLayoutAbstractWebForm(webFormPart);
			}
			return null;
		}

		/// <summary>
		/// Needs DynamicLayout to be set; the layout panel's root node generates the grid with this
		/// node as the content provider, inside the current form's root, with an empty method-name
		/// map.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> methodNameTransformationMap = this.GetMethodNameTransformationMap(layoutDefinitionRootNode);
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}

		/// <summary>
		/// Builds a simple grid whose first column is the remove-action variable, followed by one
		/// column per field child in child order, and then hidden columns for selected key items.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			StringBuilder webFormCode = new StringBuilder();
			string gridName;
			// A GridNode supplies its theme as the grid name; any other BaseGridNode uses
			// "Grid_WorkWith".
			if (grid is GridNode)
			{
				gridName = grid.Theme.ToString();
			}
			else
			{
				gridName = "Grid_WorkWith";
			}
			// The control id "SelectedItemsGrid" matches GetGridControlName, so both modes name
			// the summary grid the same way.
			webFormCode.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), gridName));
			webFormCode.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode selectionSummaryField in this.GetChildrenByType<SelectionSummaryFieldNode>())
			{
				selectionSummaryField.AppendAbstractGridWebForm(webFormCode, webFormPart);
			}

			// Each selected key of the parent grid that no field child already shows is added as
			// an invisible column, so every key item appears in the grid; GetInvisibleVariables
			// applies the same filter in layout mode.
			foreach (IGridItem key in grid.GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<String, object> parameters = new Dictionary<String, object>();

				parameters["ColVisible"] = false;

				webFormCode.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(key.SelectionSummaryVariableName, null, null, null, parameters));
			}

			webFormCode.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());

			return webFormCode.ToString();
		}

		/// <summary>
		/// Grid mode always declares the remove-action variable; layout mode declares it only when
		/// the layout contains a "Remove" action.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return this.GridSummaryRender == GridSummaryRender_Enum.Grid ||
					(this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.LayoutHasRemoveAction());
		}

		/// <summary>
		/// Looks for an action named "Remove" among the layout's UI elements, the same name used by
		/// LayoutSlotName and the transformation methods.
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			if (this.DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement)
				.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any((LayoutDefinitionActionNode a) => a.InternalName == "Remove");
			}
			return false;
		}

		#region ILayoutContent
		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set, and adds one field child for each
		/// layout variable slot that has no field yet, so repeated calls add nothing for slots
		/// already filled.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (this.GridSummaryRender != GridSummaryRender_Enum.DynamicLayout)
			{
				return;
			}
			if(this.DynamicLayout != null)
			{
				var parentGrid = this.GetParent<BaseGridNode>();
				LayoutDefinitionUIElementsNode uiElements = this.GetUIElementsNode();
				KBModel model = this.FormDesignerPart.Model;
				foreach (LayoutDefinitionVariableNode variableFromLayout in uiElements.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// Skips the slot when some existing field already has this LayoutSlotName.
					if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != variableFromLayout.InternalName))
					{
						continue;
					}

					SelectionSummaryFieldNode selectionSummaryField = new SelectionSummaryFieldNode(this, this.FormDesignerPart);
					selectionSummaryField.LayoutSlotName = variableFromLayout.InternalName;

					// Grid fields are chosen in order of the slot's preferences: primary key, then
					// description attribute, then image attribute, then domain; the later steps
					// run only while GridFieldName is still empty.
					if (variableFromLayout.PreferPrimaryKey)
					{
						selectionSummaryField.GridFieldName = parentGrid.GetSelectedKeyItems().First().InternalName;
					}
					else if (variableFromLayout.PreferDescriptionAttribute)
					{
						// With a base table, the base transaction's description attribute is
						// matched against grid attributes; without one, it is matched against grid
						// variables based on that attribute.
						if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (parentGrid.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(parentGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								var gridAttribute = descriptionAttribute != null ? parentGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key) : null;
								selectionSummaryField.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
							}
						}
						else if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && parentGrid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(parentGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							var gridVariable = descriptionAttribute != null ? parentGrid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == descriptionAttribute.Key) : null;
							selectionSummaryField.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
						}

						// When no description attribute matched, the first grid item of a
						// character type (LONGVARCHAR, VARCHAR or CHARACTER) is taken.
						if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName))
						{
							var gridItem = parentGrid.GridItems.FirstOrDefault(item => item.DataType == eDBType.LONGVARCHAR || item.DataType == eDBType.VARCHAR || item.DataType == eDBType.CHARACTER);
							selectionSummaryField.GridFieldName = gridItem != null ? gridItem.InternalName : null;
						}
					}

					// Same matching as for the description attribute, but with the transaction's
					// image attribute and a fallback to the first BITMAP grid item.
					if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName) && variableFromLayout.PreferImageAttribute)
					{
						if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (parentGrid.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(parentGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (imageAttribute != null)
								{
									var gridAttribute = parentGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key);
									selectionSummaryField.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
								}
							}
						}
						else if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && parentGrid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(parentGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (imageAttribute != null)
							{
								var gridVariable = parentGrid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == imageAttribute.Key);
								selectionSummaryField.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
							}
						}

						if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName))
						{
							var gridItem = parentGrid.GridItems.FirstOrDefault(item => item.DataType == eDBType.BITMAP);
							selectionSummaryField.GridFieldName = gridItem != null ? gridItem.InternalName : null;
						}
					}

					// Tries, in turn, a grid attribute whose domain is this domain, then a grid
					// variable based on the domain, then the first grid item whose data type
					// equals the domain's type.
					if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName) && variableFromLayout.PreferAttributesBasedOnDomain != null)
					{
						var domain = variableFromLayout.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (domain != null)
						{
							var gridAttribute = parentGrid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
							selectionSummaryField.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
							if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName))
							{
								var gridVariable = parentGrid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == variableFromLayout.PreferAttributesBasedOnDomain.ObjKey);
								selectionSummaryField.GridFieldName = gridVariable != null ? gridVariable.InternalName : null;
							}
							if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName))
							{
								var gridItem = parentGrid.GridItems.FirstOrDefault(item => item.DataType == domain.Type);
								selectionSummaryField.GridFieldName = gridItem != null ? gridItem.InternalName : null;
							}
						}
					}

					// The field is added even when no grid field matched and GridFieldName is
					// still null or empty.
					this.AddNewChild(selectionSummaryField);
				}
			}
		}

		/// <summary>
		/// Needs DynamicLayout to be set; returns null when the layout's root element is not a
		/// LayoutDefinitionRootNode.
		/// </summary>
		LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			var layoutDefinitionRootNode = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			return layoutDefinitionRootNode?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}
		#endregion

		#region IDynamicLayoutContentNode Members + ICanDeleteChildNode members

		/// <summary>
		/// The node itself fills the layout slot "Remove", which holds the layout's remove action.
		/// </summary>
		public string LayoutSlotName
		{
			get { return "Remove"; }
		}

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
		/// E.g. an InternalName of "Summary" gives "Summary_UserRegion".
		/// </summary>
		public string GetUserRegionControlName()
		{
			return this.InternalName + "_UserRegion";
		}

		/// <summary>
		/// Built from the parent's name, not this node's: a parent "Grid1" and layout "Main" give
		/// "Grid1_SelectionSummary_Main".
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
		/// Ignores slotsInWebForm and returns the selection-summary variable names of the same key
		/// items that Grid mode adds as hidden columns.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k))
																																.Select(f => f.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Returns child content nodes that have a slot name, with this node last in the sequence.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return this.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}
		#endregion

		#region NGXD transformations
		/// <summary>
		/// Returns a new empty map on each call, so no method names get renamed.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			Dictionary<string, string> methodNameTransformationMap = new Dictionary<string, string>();
			return methodNameTransformationMap;
		}

		/// <summary>
		/// These getters expose the column properties to the layout generation code.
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

		public Jalnora.Genexus.Common.CustomTypes.UniqueType GetUnique()
		{
			return null;
		}

		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		/// <summary>
		/// Points each XML node matched by the "Remove" action's XPath at the grid's
		/// SelectedItemRemoveAction variable, the same variable Grid mode declares.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			var action = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (action != null)
			{
				var nodes = xml.SelectNodes(action.VariableXpathSearchExpression);
				foreach (XmlNode node in nodes)
				{
					node.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}

		}

		/// <summary>
		/// HTML form transformation is not supported for this node, and any call throws.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the layout action's "Action" variable to the grid's remove-action variable;
		/// Dictionary.Add throws if the map already holds that key, so it must be added at most
		/// once per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var action = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (action != null)
			{
				variableNameMap.Add("&" + action.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}
		#endregion
		
		/// <summary>
		/// The node offers one command, which opens the layout.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
		{

			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Emits nothing outside DynamicLayout mode; otherwise it needs DynamicLayout to be set,
		/// because the UI elements node is read from it.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				// Fields with no related grid field get an empty-variable reset line each, e.g.
				// "&<name>.SetEmpty()".
				foreach (SelectionSummaryFieldNode f in this.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}
				LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetUIElementsNode();
				LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)layoutDefinitionUIElementsNode.FormDesignerPart.RootElement;
				// The layout's Load event source is mapped for this node, and only non-blank code
				// is written, wrapped between start and end marker comments that name the layout.
				string code = (layoutDefinitionUIElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinitionRootNode.GetStandardEventNameSourceFromId("Load"), this);
				if (!string.IsNullOrEmpty(code.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(code);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}
	}
}
