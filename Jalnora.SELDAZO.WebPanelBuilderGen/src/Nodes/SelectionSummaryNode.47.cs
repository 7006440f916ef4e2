/*
 * Defines the designer node that shows a grid's selected rows as a summary, rendered either as a
 * simple grid or through a referenced dynamic layout web panel chosen by GridSummaryRender. Its
 * properties live in the node's property bag; IsVisibleProperty and GetDefaultValue decide which
 * ones the designer shows and what they start with, partly by reading the referenced layout's XML.
 * GetAbstractWebForm branches on the render mode to produce the web form, while
 * UpdateLayoutContent fills the layout's variable slots with SelectionSummaryFieldNode children
 * bound to grid fields. The transformation methods, the content-node answers and
 * AppendSelectionSummaryGridLoadCode connect the layout's Remove action, controls and Load code to
 * the owning grid's names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Core.Localization;
using Jalnora.Core.Packages.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, 
		ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{		
		/// <summary>
		/// The icon follows the render mode: DynamicLayout shows "SelectionSummary", every other
		/// value shows "Columns".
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
		/// Returns false for every child, so this hook never lets a child be deleted.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		#region Properties
		/// <summary>
		/// Render mode that GetAbstractWebForm, IsVisibleProperty, RequiresDeleteActionVariable,
		/// UpdateLayoutContent and AppendSelectionSummaryGridLoadCode all branch on.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return this.GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { this.SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// The default comes from the NoItemsSelectedCaption in the web panel designer settings,
		/// resolved in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return this.GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { this.SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Shown only when the parent grid's responsive layout object supports an all-items tab or
		/// textblock; the default comes from designer settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			get { return this.GetPropertyValue<string>("AllItemsCaption"); }
			set { this.SetPropertyValue("AllItemsCaption", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return this.GetPropertyValue<string>("SelectedItemsCaption"); }
			set { this.SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// Shown only in Grid mode, where GetGridAbstractWebForm uses it as the class of the remove
		/// action column; it defaults to a class named "Image_Action".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Grid")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}
		#endregion

		#region DynamicLayout properties
		/// <summary>
		/// Web panel whose layout drives DynamicLayout mode; it is a direct reference and is shown
		/// only in that mode.
		/// </summary>
		[
		NodePropertyDefinition(),
		KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences=Udm.Framework.References.ReferenceType.Direct),
		BaseDesignerNodeVisibleResolver("GridSummaryRender"),
		Category("DynamicLayout")
		]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Each assignment resets the stored structure version to -1, so the number kept
				// for the previously referenced layout is not carried over to the new one.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Bookkeeping value that IsVisibleProperty always hides from the property grid.
		/// </summary>
		[NodePropertyDefinition,
		Category("DynamicLayout"),
		BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// Column counts per screen size are shown only in DynamicLayout mode; their defaults are
		/// read from the layout's grid custom properties by GetColumnsForScreenSize.
		/// </summary>
		[
		NodePropertyDefinition(),
		Category("DynamicLayout"),
		BaseDesignerNodeVisibleResolver("GridSummaryRender"),
		BaseDesignerNodeDefaultValueResolver("DynamicLayout")
		]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[
		NodePropertyDefinition(),
		Category("DynamicLayout"),
		BaseDesignerNodeVisibleResolver("GridSummaryRender"),
		BaseDesignerNodeDefaultValueResolver("DynamicLayout")
		]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[
		NodePropertyDefinition(),
		Category("DynamicLayout"),
		BaseDesignerNodeVisibleResolver("GridSummaryRender"),
		BaseDesignerNodeDefaultValueResolver("DynamicLayout")
		]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[
		NodePropertyDefinition(),
		Category("DynamicLayout"),
		BaseDesignerNodeVisibleResolver("GridSummaryRender"),
		BaseDesignerNodeDefaultValueResolver("DynamicLayout")
		]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}
		#endregion

		/// <summary>
		/// Property names not listed in the switch are always visible. The two caption cases need a
		/// BaseGridNode ancestor and look up its responsive layout object through the cache on each
		/// call.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			LayoutObject layoutObject;
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
				case "DynamicLayout":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;

				case "RemoveItemActionClass":
					return GridSummaryRender == GridSummaryRender_Enum.Grid;

				case "AllItemsCaption":
					// AllItemsCaption is shown when the layout object offers either an all-items
					// tab or an all-items textblock.
					layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;

				case "SelectedItemsCaption":
					layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;

				case "LastDynamicLayoutStructureVersionNumber":
					return false;
			}
			return true;
		}

		/// <summary>
		/// Listed names get a value and true; any other name gets null and false, meaning no
		/// default is supplied here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsLarge":
					// Each size maps to a custom property key of the layout grid: lg for Large, sm
					// for Small, md for Medium, xs for ExtraSmall.
					value = GetColumnsForScreenSize("multi_columns_lg");
					return true;
				case "ColumnsSmall":
					value = GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case "ColumnsMedium":
					value = GetColumnsForScreenSize("multi_columns_md");
					return true;
				case "ColumnsExtraSmall":
					value = GetColumnsForScreenSize("multi_columns_xs");
					return true;

				case "SelectedItemsCaption":
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).SelectedItemsCaption;
					return true;
				case "RemoveItemActionClass":
					// Builds the default class by name against the current knowledge base model.
					value = new ClassType(this.FormDesignerPart.Model as KBModel, "Image_Action");
					return true;
				case "NoItemsSelectedCaption":
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).NoItemsSelectedCaption;
					return true;
				case "AllItemsCaption":
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AllItemsCaption;
					return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Loads the referenced layout's web form source as XML, takes the first grid element and
		/// parses its PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, whose value is itself XML. For
		/// example, a Property holding Name multi_columns_md and Value 3 makes the medium default
		/// 3. Returns 1 when there is no layout, no attribute or no matching Name. A source with no
		/// grid element, or a Value that is not an integer, makes this throw instead.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (this.DynamicLayout != null)
			{
				string dynLayoutSource = ((WebFormPart)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>()).EditableContent;
				XmlDocument xml = new XmlDocument();
				xml.LoadXml(dynLayoutSource);

				XmlAttribute customPropsAttr = xml.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

				if (customPropsAttr != null)
				{
					string customSerialization = customPropsAttr.Value;
					XmlDocument xmlCustomProps = new XmlDocument();
					xmlCustomProps.LoadXml(customSerialization);

					// Matches the Property whose Name text equals propName exactly, then reads the
					// sibling Value element.
					XmlNode propNode = xmlCustomProps.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (propNode != null)
					{
						return int.Parse(propNode.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}

			return 1;
		}

		/// <summary>
		/// Returns null for any render mode other than Grid or DynamicLayout.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			GridSummaryRender_Enum gridSummaryRender = this.GridSummaryRender;

			if (gridSummaryRender == GridSummaryRender_Enum.Grid)
				return GetGridAbstractWebForm(webFormPart);

			if (gridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				return GetDynamicLayoutAbstractWebForm(webFormPart);

			return null;
		}

		/// <summary>
		/// Delegates to the layout's root node, which builds the grid markup with this node as the
		/// content source and the owner's root WebFormNode as the target. DynamicLayout is
		/// dereferenced directly, so it must be set.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutContent = (LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

			// Always an empty map here, so no method names are renamed.
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutContent);

			return layoutContent.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}

		/// <summary>
		/// Builds a simple grid named from the "SelectedItemsGrid" id. The first column is the
		/// remove action variable, then each field child appends its own column, and finally hidden
		/// columns are added for unmapped keys. Ordinary grids supply their theme; any other
		/// BaseGridNode falls back to "Grid_WorkWith".
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			StringBuilder stringBuilder = new StringBuilder();

			string text = "Grid_WorkWith";
			if (baseGridNode is GridNode)
				text = ((GridNode)baseGridNode).Theme.ToString();

			stringBuilder.Append(WebLayoutHelper.BeginSimpleGrid(baseGridNode.GetControlNameFromId("SelectedItemsGrid"), text));

			stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(baseGridNode.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>())
				f.AppendAbstractGridWebForm(stringBuilder, webFormPart);

			// Each selected key item that no field child is related to is still added, as a column
			// with ColVisible false. For example, with keys A and B and one field child related to
			// A, only B's summary variable is added, hidden.
			foreach (IGridItem gridItem in baseGridNode.GetSelectedKeyItems().Where((IGridItem k) => GetChildrenByType<SelectionSummaryFieldNode>().All((SelectionSummaryFieldNode f) => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> variables = new Dictionary<string, object>();
				variables["ColVisible"] = false;

				stringBuilder.AppendLine(WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName, null, null, (ControlInfo)null, variables));
			}

			stringBuilder.Append(WebLayoutHelper.EndSimpleGrid());
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Grid mode always uses the remove action variable; DynamicLayout mode uses it only when
		/// the layout declares an action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return 
				this.GridSummaryRender == GridSummaryRender_Enum.Grid ||  
					(this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.LayoutHasRemoveAction());
		}

		/// <summary>
		/// Walks from the layout's root to its UI elements node and checks the action nodes there
		/// by internal name; returns false when no layout is referenced.
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			if (this.DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement)
					.GetChildByType<LayoutDefinitionUIElementsNode>()
					.GetChildrenByType<LayoutDefinitionActionNode>()
					.Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// For each variable slot in the layout's UI elements, creates a field child and picks a
		/// grid field for it. The slot's preferences are tried in this order: primary key,
		/// description attribute, image attribute, then domain. Each later step runs only while
		/// GridFieldName is still empty. Nothing happens outside DynamicLayout mode or without a
		/// referenced layout.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.DynamicLayout != null)
			{
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				LayoutDefinitionUIElementsNode uiElements = this.GetUIElementsNode();
				KBModel model = this.FormDesignerPart.Model;

				foreach (LayoutDefinitionVariableNode node in uiElements.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// Slots already bound to an existing field child by LayoutSlotName are
					// skipped, so repeated calls add only new slots.
					if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != node.InternalName))
						continue;

					SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, (ObjectDesigner.FormDesignerPart)this.FormDesignerPart);
					f.LayoutSlotName = node.InternalName;

					if (node.PreferPrimaryKey)
					{
						// Takes the first selected key item; First throws if the grid has no
						// selected key items.
						f.GridFieldName = gridNode.GetSelectedKeyItems().First().InternalName;
					}
					else if (node.PreferDescriptionAttribute)
					{
						// With a base table, the description attribute is matched among grid
						// attributes by key; without one, it is matched against grid variables
						// based on that attribute.
						if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (gridNode.BaseTrn != null)
							{
								Genexus.Common.Objects.Attribute trnDA = (Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Genexus.Common.Objects.Transaction).Structure.Root.DescriptionAttribute;
								IGridAttributeNode attribute = gridNode.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == trnDA.Key);
								f.GridFieldName = attribute != null ? attribute.InternalName : null;
							}
						}
						else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
						{
							Genexus.Common.Objects.Attribute trnDA = (Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Genexus.Common.Objects.Transaction).Structure.Root.DescriptionAttribute;
							IGridVariableNode variable = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDA.Key);
							f.GridFieldName = variable != null ? variable.InternalName : null;
						}

						// If no match was found, falls back to the first grid item whose data type
						// is one of the three listed types.
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							IGridItem gridItem = gridNode.GridItems.FirstOrDefault(i => i.DataType == (eDBType)5 || i.DataType == (eDBType)13 || i.DataType == (eDBType)8);
							f.GridFieldName = gridItem != null ? gridItem.InternalName : null;
						}
					}

					// The image preference is tried only when nothing was found so far. A slot
					// that prefers both description and image therefore uses the image only if the
					// description search came up empty.
					if (string.IsNullOrEmpty(f.GridFieldName) && node.PreferImageAttribute)
					{
						// The base transaction's image attribute may be absent, so it is
						// null-checked before matching.
						if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && gridNode.BaseTrn != null)
						{
							Genexus.Common.Objects.Attribute trnIA = (Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Genexus.Common.Objects.Transaction).Structure.Root.ImageAttribute;
							if (trnIA != null)
							{
								IGridAttributeNode attribute = gridNode.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == trnIA.Key);
								f.GridFieldName = attribute != null ? attribute.InternalName : null;
							}
						}
						else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
						{
							Genexus.Common.Objects.Attribute trnIA = (Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Genexus.Common.Objects.Transaction).Structure.Root.ImageAttribute;
							if (trnIA != null)
							{
								IGridVariableNode variable = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnIA.Key);
								f.GridFieldName = variable != null ? variable.InternalName : null;
							}
						}

						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							// The last image fallback is the first grid item with the single
							// listed data type.
							IGridItem gridItem = gridNode.GridItems.FirstOrDefault(i => i.DataType == (eDBType)7);
							f.GridFieldName = gridItem != null ? gridItem.InternalName : null;
						}
					}

					// Looks up the preferred domain, then tries three matches in turn: a grid
					// attribute whose domain is that domain, a grid variable based on that
					// domain's key, and the first grid item with the domain's data type.
					if (string.IsNullOrEmpty(f.GridFieldName) && node.PreferAttributesBasedOnDomain != null)
					{
						Domain d = node.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;

						if (d != null)
						{
							IGridAttributeNode attribute = gridNode.GridAttributes.FirstOrDefault(a => (a.Attribute.GetKBObject(model) as Genexus.Common.Objects.Attribute).DomainBasedOn == d);
							f.GridFieldName = attribute != null ? attribute.InternalName : null;

							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								IGridVariableNode variable = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == node.PreferAttributesBasedOnDomain.ObjKey);
								f.GridFieldName = variable != null ? variable.InternalName : null;
							}

							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								IGridItem gridItem = gridNode.GridItems.FirstOrDefault(i => i.DataType == d.Type);
								f.GridFieldName = gridItem != null ? gridItem.InternalName : null;
							}
						}
					}

					// The child is added even when no field was found, leaving GridFieldName null
					// or empty.
					this.AddNewChild(f);
				}
			}
		}

		/// <summary>
		/// Returns null when the layout's root is not a LayoutDefinitionRootNode; DynamicLayout
		/// itself must be set.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)
				?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// This node acts as the content for the layout slot named "Remove", the same name
		/// ApplyTransformation and AddControlsToTransformationMap look for.
		/// </summary>
		public string LayoutSlotName
		{
			get
			{
				return "Remove";
			}
		}

		/// <summary>
		/// Uses the same "SelectedItemsGrid" id as the control built in Grid mode.
		/// </summary>
		public string GetGridControlName()
		{
			return (string)this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}

		public string GetMultirowIsSelectedVariableName()
		{
			return null;
		}

		/// <summary>
		/// Fixed answers for the layout generator: the content is a grid, with no row selection, no
		/// actions and no is-selected variable.
		/// </summary>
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
			return this.InternalName + "_UserRegion";
		}

		/// <summary>
		/// For example, a parent named Grid1 and layout name Card give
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
		/// Applies the same filter as the hidden key columns in GetGridAbstractWebForm and returns
		/// their summary variable names; slotsInWebForm is not consulted.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();

			return gridNode.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(v => v.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return (string)this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Yields the children that are dynamic layout content nodes with a non-empty slot name,
		/// then this node last, covering the "Remove" slot.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return Enumerable.Cast<IDynamicLayoutContentNode>(Enumerable.Append<BaseDesignerNode>(Enumerable.Where<BaseDesignerNode>(
				base.Children,
				(BaseDesignerNode c) => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName)), this));
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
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

		#region ApplyTransformation

		/// <summary>
		/// Every XML node matched by the Remove action's XPath has its "attribute" attribute
		/// pointed at the grid's SelectedItemRemoveAction variable, prefixed with "&amp;". The cast
		/// throws if a child named "Remove" is not an action node.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode actionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");

			if (actionNode != null)
			{
				var actions = xml.SelectNodes(actionNode.VariableXpathSearchExpression);

				foreach (XmlNode action in actions)
				{
					action.Attributes["attribute"].Value = "&" + base.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the layout action's "Action" variable to the grid's remove action variable;
		/// Dictionary.Add throws if that key is already in the map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode actionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");

			if (actionNode != null)
			{
				variableNameMap.Add("&" + actionNode.GetVariableNameFromId("Action"), "&" + base.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		#endregion

		/// <summary>
		/// Offers a single command, which opens the layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Only emits code in DynamicLayout mode. It first empties the variables of field children
		/// not related to a grid field, then appends the layout's Load event source wrapped in
		/// start and end marker comments naming the layout. If that source is blank, only the
		/// SetEmpty lines are written.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout)
				return;
			foreach (SelectionSummaryFieldNode f in this.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
			LayoutDefinitionUIElementsNode uiElements = this.GetUIElementsNode();
			LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)uiElements.FormDesignerPart.RootElement;

			// The layout's Load event source is mapped through the layout root, with this node
			// passed as the context for the mapping.
			string code = (uiElements.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRoot.GetStandardEventNameSourceFromId("Load"), this);

			if (string.IsNullOrWhiteSpace(code))
				return;

			sb.AppendLine();
			sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			sb.AppendLine(code);
			sb.AppendLine(string.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
