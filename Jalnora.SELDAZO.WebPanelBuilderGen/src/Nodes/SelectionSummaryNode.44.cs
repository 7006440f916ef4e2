/*
 * Designer node for a grid's "selection summary", the area that shows the rows the user has
 * selected. It renders either as a simple grid or through a referenced WebPanel used as a dynamic
 * layout, chosen by GridSummaryRender. Property values live in the node's property bag.
 * IsVisibleProperty and GetDefaultValue decide which properties show and what their defaults are,
 * reading the parent BaseGridNode, the designer settings and the referenced layout's web form XML.
 * GetAbstractWebForm dispatches to the grid or layout generator. UpdateLayoutContent creates
 * SelectionSummaryFieldNode children for layout slots, and the transformation methods point the
 * layout's "Remove" action at the grid's SelectedItemRemoveAction variable.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PartGenerators;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		public override string ImageName
		{
			get
			{
				// Only the DynamicLayout mode gets the SelectionSummary icon; every other render
				// value falls through to "Columns".
				if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
					return "SelectionSummary";
				else
					return "Columns";
			}
		}

		/// <summary>
		/// Every child is refused deletion here; field children are created by UpdateLayoutContent
		/// rather than by the user.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Render mode read by GetAbstractWebForm, IsVisibleProperty, RequiresDeleteActionVariable,
		/// UpdateLayoutContent and AppendSelectionSummaryGridLoadCode; the code handles the Grid
		/// and DynamicLayout values.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get
			{
				return base.GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender");
			}
			set
			{
				base.SetPropertyValue("GridSummaryRender", value);
			}
		}

		/// <summary>
		/// Its default comes from WebPanelDesignerSettings through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get
			{
				return base.GetPropertyValue<string>("NoItemsSelectedCaption");
			}
			set
			{
				base.SetPropertyValue("NoItemsSelectedCaption", value);
			}
		}

		/// <summary>
		/// Shown only when the parent grid's responsive layout object supports an "all items" tab
		/// or textblock, as checked in IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string AllItemsCaption
		{
			get
			{
				return base.GetPropertyValue<string>("AllItemsCaption");
			}
			set
			{
				base.SetPropertyValue("AllItemsCaption", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get
			{
				return base.GetPropertyValue<string>("SelectedItemsCaption");
			}
			set
			{
				base.SetPropertyValue("SelectedItemsCaption", value);
			}
		}

		/// <summary>
		/// Visible only in Grid mode; defaults to the "Image_Action" class and becomes the class of
		/// the remove-action column in GetGridAbstractWebForm.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Grid")]
		[NodePropertyDefinition]
		public ClassType RemoveItemActionClass
		{
			get
			{
				return base.GetPropertyValue<ClassType>("RemoveItemActionClass");
			}
			set
			{
				base.SetPropertyValue("RemoveItemActionClass", value);
			}
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Version)]
		public KBObjectReference DynamicLayout
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("DynamicLayout");
			}
			set
			{
				// Changing the layout reference also sets the stored structure version to -1, so
				// any version recorded for the previous layout no longer applies.
				base.SetPropertyValue("DynamicLayout", value);
				base.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Internal bookkeeping value that IsVisibleProperty hides in every case.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[Category("DynamicLayout")]
		[NodePropertyDefinition]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get
			{
				return base.GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber");
			}
			set
			{
				base.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value);
			}
		}
		
		/// <summary>
		/// The four column counts default to values read from the referenced layout's grid by
		/// GetColumnsForScreenSize, and are shown only in DynamicLayout mode.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsExtraSmall
		{
			get
			{
				return base.GetPropertyValue<int>("ColumnsExtraSmall");
			}
			set
			{
				base.SetPropertyValue("ColumnsExtraSmall", value);
			}
		}
		
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsSmall
		{
			get
			{
				return base.GetPropertyValue<int>("ColumnsSmall");
			}
			set
			{
				base.SetPropertyValue("ColumnsSmall", value);
			}
		}
		
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsMedium
		{
			get
			{
				return base.GetPropertyValue<int>("ColumnsMedium");
			}
			set
			{
				base.SetPropertyValue("ColumnsMedium", value);
			}
		}
		
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsLarge
		{
			get
			{
				return base.GetPropertyValue<int>("ColumnsLarge");
			}
			set
			{
				base.SetPropertyValue("ColumnsLarge", value);
			}
		}
		
		/// <summary>
		/// Unlisted properties stay visible; the layout-only and grid-only groups follow
		/// GridSummaryRender.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			LayoutObject layoutObject = null;
			switch (propertyName)
			{
				case "DynamicLayout":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "RemoveItemActionClass":
					return GridSummaryRender == GridSummaryRender_Enum.Grid;

				case "AllItemsCaption":
					// The parent grid's responsive layout object is resolved through
					// LayoutObjectCache on each call, so this depends on the node already having a
					// BaseGridNode ancestor.
					layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
				case "SelectedItemsCaption":
					layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;

				// Always hidden, whatever the mode.
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true with a value when this node supplies the default; false with null leaves
		/// the default to the caller.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Each screen size maps to a custom property key of the layout's grid, for example
				// ColumnsMedium to "multi_columns_md".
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
				case "NoItemsSelectedCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case "AllItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "RemoveItemActionClass":
					// Default remove-action class is built against the current KB model, not
					// stored as a plain string.
					value = new ClassType((KBModel)FormDesignerPart.Model, "Image_Action");
					return true;
				default:
					value = null;
					return false;
			}
		}

		/// <summary>
		/// Reads the referenced layout's web form XML, takes the first grid element and parses its
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, whose value is itself an XML document. It
		/// then looks for the Property whose Name text equals propName and parses its Value as an
		/// int. For example, a Property with Name "multi_columns_md" and Value 3 gives 3. With no
		/// layout, no custom properties or no matching Name, the result is 1.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string exportXml = DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;

				XmlDocument outerXmlDocument = new XmlDocument();
				outerXmlDocument.LoadXml(exportXml);
				XmlNode xmlNodeGrid = outerXmlDocument.SelectSingleNode("//grid");
				XmlAttribute xmlAttributeCustomProperties = xmlNodeGrid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (xmlAttributeCustomProperties != null)
				{
					string customPropertiesXml = xmlAttributeCustomProperties.Value;

					XmlDocument customPropertiesDocument = new XmlDocument();
					customPropertiesDocument.LoadXml(customPropertiesXml);
					// propName is concatenated into the XPath, so it is expected to be one of the
					// fixed keys passed from GetDefaultValue; the match is on the Name node, and
					// its parent Property holds the Value.
					XmlNode columnNode = customPropertiesDocument.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (columnNode != null)
					{
						return int.Parse(columnNode.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			return 1;
		}
		
		/// <summary>
		/// Returns null for any render value other than Grid or DynamicLayout.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			GridSummaryRender_Enum gridSummaryRender = this.GridSummaryRender;
			if (gridSummaryRender == GridSummaryRender_Enum.Grid) 
				return GetGridAbstractWebForm(webFormPart);
			else if (gridSummaryRender == GridSummaryRender_Enum.DynamicLayout) 
				return GetDynamicLayoutAbstractWebForm(webFormPart);
			else 
				return null;
		}
		
		/// <summary>
		/// Delegates generation to the referenced layout's root node, passing this node as the
		/// content provider, the web panel's root WebFormNode and the (empty) method name map from
		/// GetMethodNameTransformationMap.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode) DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, (this.FormDesignerPart.RootElement as WebFormNode), null, null, 0, null, false, methodNameTransformationMap);
		}

		/// <summary>
		/// Builds a simple grid named after the parent's SelectedItemsGrid control. Its first
		/// column is the remove-action variable, followed by each field child's own columns and
		/// then hidden columns for selected key items no field child already shows. The theme comes
		/// from the parent when it is a GridNode, otherwise "Grid_WorkWith".
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode parentGridNode = base.GetParent<BaseGridNode>();
			
			var sb = new StringBuilder();

			string theme = (parentGridNode is GridNode) ? parentGridNode.Theme.ToString() : "Grid_WorkWith";

			sb.Append(
				WebLayoutHelper.BeginSimpleGrid(
					(string)parentGridNode.GetControlNameFromId("SelectedItemsGrid"),
					theme));

			sb.Append(WebLayoutHelper.SimpleGridVariable(parentGridNode.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode selectionSummaryFieldNode in this.GetChildrenByType<SelectionSummaryFieldNode>())
				selectionSummaryFieldNode.AppendAbstractGridWebForm(sb, webFormPart);

			// Drops key items that a field child already maps to, so each key appears once;
			// GetInvisibleVariables uses the same filter.
			IEnumerable<IGridItem> selectedItems = parentGridNode.GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => !(f.GetRelatedGridField() == k)));
			
			foreach (IGridItem current in selectedItems)
			{
				var gridSerializationContext = new Dictionary<string, object>();
				// The key still becomes a grid column so its value travels with the row, but
				// ColVisible false keeps it off screen.
				gridSerializationContext["ColVisible"] = false;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable((string)current.SelectionSummaryVariableName, null, null, null, gridSerializationContext));
			}

			sb.Append(WebLayoutHelper.EndSimpleGrid());
			
			return sb.ToString();
		}

		/// <summary>
		/// Grid mode always has the remove column; in DynamicLayout mode the variable is needed
		/// only when the layout defines an action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				// Looks only at direct LayoutDefinitionActionNode children of the layout's UI
				// elements node.
				return (((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove"));
			}
			return false;
		}

		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set. For each variable slot in the layout
		/// without a matching field child, it creates one and picks a grid field by the slot's
		/// preferences, in order: primary key, description attribute, image attribute, domain. Each
		/// later preference is tried only while GridFieldName is still empty.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				LayoutDefinitionUIElementsNode uiElements = GetUIElementsNode();
				var variablesInlave = uiElements.GetChildrenByType<LayoutDefinitionVariableNode>();
				BaseGridNode grid = GetParent<BaseGridNode>();

				KBModel model = (KBModel)FormDesignerPart.Model;

				foreach(LayoutDefinitionVariableNode variableInSlave in variablesInlave)
				{
					// A slot already bound to a field child is skipped, so repeated calls do not
					// add duplicates.
					if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != variableInSlave.InternalName))
					{
						continue;
					}

					SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, (FormDesignerPart)FormDesignerPart);
					f.LayoutSlotName = variableInSlave.InternalName;

					// The primary-key preference assumes the parent grid has at least one selected
					// key item and takes the first one.
					if (variableInSlave.PreferPrimaryKey)
					{
						f.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
					}
					else if (variableInSlave.PreferDescriptionAttribute)
					{
						// The description attribute comes from the base transaction's root level;
						// a grid with a base table matches grid attributes, one without matches
						// variables based on that attribute.
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								f.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key)?.InternalName;
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							f.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDA.Key)?.InternalName;
						}

						// If no item matched the description attribute, the first character,
						// varchar or longvarchar grid item is used instead.
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							f.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == Genexus.Common.eDBType.CHARACTER || a.DataType == Genexus.Common.eDBType.VARCHAR || a.DataType == Genexus.Common.eDBType.LONGVARCHAR)?.InternalName;
						}
					}

					// Only reached when nothing is chosen yet, so a slot that prefers both a
					// description and an image keeps the description match.
					if (string.IsNullOrEmpty(f.GridFieldName) && variableInSlave.PreferImageAttribute)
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
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (trnIA != null)
							{
								f.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnIA.Key)?.InternalName;
							}
						}

						// The image fallback is the first grid item of BITMAP type.
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							f.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == Genexus.Common.eDBType.BITMAP)?.InternalName;
						}
					}

					// Domain matching tries, in order, grid attributes based on the domain, grid
					// variables based on it, then any grid item whose data type equals the
					// domain's type.
					if (string.IsNullOrEmpty(f.GridFieldName) && variableInSlave.PreferAttributesBasedOnDomain != null)
					{
						Domain d = variableInSlave.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (d != null)
						{
							f.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == d)?.InternalName;

							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								f.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == variableInSlave.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
							}

							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								f.GridFieldName = grid.GridItems.FirstOrDefault(v => v.DataType == d.Type)?.InternalName;
							}
						}
					}

					// The child is added even when no field matched, leaving GridFieldName empty
					// or null.
					this.AddNewChild(f);
				}
			}
		}

		/// <summary>
		/// Returns null when the referenced layout's root element is not a
		/// LayoutDefinitionRootNode.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return ((((FormDesignerPart)this.DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>()).RootElement) as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// The node itself fills the layout slot named "Remove", the same name the transformation
		/// methods look for.
		/// </summary>
		public string LayoutSlotName
		{
			get
			{
				return "Remove";
			}
		}

		public string GetGridControlName()
		{
			return (string)this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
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
			// For example, an InternalName of "Summary" gives "Summary_UserRegion".
			return (string)(this.InternalName + "_UserRegion");
		}
		
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// Uses the parent's name; for example, parent "Grid1" and layout "Card" give
			// "Grid1_SelectionSummary_Card".
			return (string)(this.Parent.InternalName + "_SelectionSummary_" + layoutName);
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return new string[] { };
		}

		/// <summary>
		/// slotsInWebForm is not consulted; the result is the summary variable names of selected
		/// key items that no field child maps to.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => !(f.GetRelatedGridField() == k))).Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Children with a non-empty slot name come first, and this node is appended last for
			// its own "Remove" slot.
			return base.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return (string)this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}
		
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			// An empty map means no method names are renamed when the layout is generated.
			return new Dictionary<string, string>();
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

		/// <summary>
		/// Finds the layout's "Remove" action among the UI element children, selects the XML nodes
		/// given by its variable XPath and rewrites each one's "attribute" attribute to "&amp;"
		/// plus the grid's SelectedItemRemoveAction variable name. Nothing changes when the layout
		/// has no such action.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			
			if (removeActionNode != null)
			{
				var actionProperties = xml.SelectNodes(removeActionNode.VariableXpathSearchExpression);

				foreach (XmlNode actionProperty in actionProperties)
				{
					actionProperty.Attributes["attribute"].Value = ("&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
			Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap)
		{
			// Maps the layout action's "Action" variable, with its "&" prefix, onto the grid's
			// remove-action variable; Dictionary.Add throws if that key is already mapped.
			DynamicLayoutActionNode removeActionNode = (DynamicLayoutActionNode)layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			
			if (removeActionNode != null)
			{
				variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The only command this node offers is opening its layout.
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Applies only in DynamicLayout mode. It first clears the EmptyVariable of each field
		/// child not tied to a grid field, then appends the layout's Load event source, mapped for
		/// this node. The mapped code goes between start and end marker comments that name the
		/// layout, and blank code is left out.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (SelectionSummaryFieldNode sf in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + sf.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}

				var d = GetUIElementsNode();
				// The root is reached through the UI elements node's own designer part, while the
				// mapping is run by its parent node.
				var r = (LayoutDefinitionRootNode)d.FormDesignerPart.RootElement;
				var eventNodeToLoadContent = d.Parent as LayoutDefinitionRootNode;
				string loadCode = eventNodeToLoadContent.GetMappedSource(r.GetStandardEventNameSourceFromId("Load"), this);

				if (!string.IsNullOrEmpty(loadCode.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(loadCode);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}
	
		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
