/*
 * A designer node for a grid's selection summary, which lists the rows the user picked and can
 * render them two ways, chosen by GridSummaryRender: as a simple grid with a remove-action column,
 * or through a referenced web panel acting as a dynamic layout. Property values live in the node's
 * property bag, and IsVisibleProperty and GetDefaultValue decide per property name what the
 * designer shows and what starts out filled in. At generation time GetAbstractWebForm picks the
 * path. In layout mode the layout root node calls back into the IDynamicLayoutContentNode members
 * for control names, hidden variables and XML rewrites. UpdateLayoutContent fills unoccupied
 * layout slots with SelectionSummaryFieldNode children, and AppendSelectionSummaryGridLoadCode
 * emits Load code; in both modes, selected key items of the parent grid that no field child shows
 * become hidden variables.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Core.UI.Identities;
using Artech.GXplorer.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Panels;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Assets;
using Jalnora.SELDAZO.Common.EventHandlers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Parts.Configuration;
using Jalnora.SELDAZO.Common.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.PropertyDescriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils.Language;
using LanviRa.Utils.Language.Structure;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.Visitors.Actions;
using LanviRa.Utils.Visitors.Structures;
using LanviRa.Utils.Visitors.Variables;
using Source.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using LanviRa.Resources;

	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender")]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands
	{
		/// <summary>
		/// The icon follows the render mode: "SelectionSummary" in DynamicLayout mode, and
		/// "Columns" for Grid or any other value.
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
		/// The render mode drives property visibility in IsVisibleProperty and the generation path
		/// in GetAbstractWebForm, RequiresDeleteActionVariable and
		/// AppendSelectionSummaryGridLoadCode.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// The default comes from the WebPanelDesignerSettings of the form designer part, through
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Shown only when the parent grid's responsive layout object supports an "all" tab or an
		/// "all" text block.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set { SetPropertyValue("AllItemsCaption", value); }
		}

		/// <summary>
		/// Shown only when the parent grid's responsive layout object supports a "selected" tab or
		/// a "selected" text block.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// Shown only in Grid mode; it defaults to the "Image_Action" class, and
		/// GetGridAbstractWebForm casts it to ClassType for the remove-action column.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Grid")]
		public ClassType RemoveItemActionClass
		{
			get
			{
				return GetPropertyValue<ClassType>("RemoveItemActionClass");
			}
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}


		/// <summary>
		/// Must point to a WebPanel whose FormDesignerPart root is a LayoutDefinitionRootNode,
		/// because several methods below cast the root to that type.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Hard)]
		[Category("DynamicLayout")]
		public KBObjectReference DynamicLayout
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DynamicLayout");
			}
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Any new layout assignment sets the stored version to -1, so no version number
				// remains paired with the new layout.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// IsVisibleProperty returns false for this name, so the designer never shows it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get
			{
				return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber");
			}
			set
			{
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value);
			}
		}


		/// <summary>
		/// These four column counts are shown only in DynamicLayout mode, and their defaults come
		/// from the referenced layout through GetColumnsForScreenSize.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[Category("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Any property name not listed here is visible. The two caption cases need a BaseGridNode
		/// ancestor, because they read its responsive layout object from the layout object cache.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "RemoveItemActionClass":
					return GridSummaryRender == GridSummaryRender_Enum.Grid;

				case "DynamicLayout":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;

				case "LastDynamicLayoutStructureVersionNumber":
					return false;

				case "AllItemsCaption":
					LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(((BaseGridNode)GetParent<BaseGridNode>()).ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;

				case "SelectedItemsCaption":
					layoutObject = LayoutObjectCache.GetLayoutObject(((BaseGridNode)GetParent<BaseGridNode>()).ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
			}
			return true;
		}


		/// <summary>
		/// Returns true when a default was supplied in value and false for other names, which
		/// leaves value null. The RemoveItemActionClass case breaks out to the final return true.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "RemoveItemActionClass":
					value = new ClassType((KBModel)this.FormDesignerPart.Model, "Image_Action");
					break;
				case "NoItemsSelectedCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case "AllItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "ColumnsExtraSmall":
					// Each column property reads its own key from the layout: multi_columns_xs,
					// _sm, _md or _lg.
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
					return false;
			}
			return true;
		}

		/// <summary>
		/// Reads the referenced panel's web form as XML and takes the first grid element. That
		/// element's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document, which
		/// is searched for a Property whose Name text equals propName. The sibling Value is parsed
		/// as an int. With no layout, no attribute or no matching Name, the result is 1.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			string patternLayout = ((DynamicLayout != null) ? ((DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model)).Parts.Get<WebFormPart>()).EditableContent : null);

			if (DynamicLayout == null)
				return 1;

			XmlDocument xmlDocLayout = new XmlDocument();
			xmlDocLayout.LoadXml(patternLayout);

			XmlAttribute element = xmlDocLayout.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

			if (element == null)
				return 1;

			string patternModulesCustomProperties = element.Value;
			XmlDocument xmlDocModule = new XmlDocument();
			xmlDocModule.LoadXml(patternModulesCustomProperties);

			// For example, with propName "multi_columns_md", a Property holding Name
			// multi_columns_md and Value 3 makes ColumnsMedium default to 3.
			XmlNode property = xmlDocModule.SelectSingleNode("//Property/Name[text()='" + propName + "']");

			if (property == null)
				return 1;

			return int.Parse(property.ParentNode.SelectSingleNode("./Value").InnerText);
		}

		/// <summary>
		/// Any render value other than Grid or DynamicLayout yields null.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.Grid)
				return GetGridAbstractWebForm(webFormPart);
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				return GetDynamicLayoutAbstractWebForm(webFormPart);
			return null;
		}

		/// <summary>
		/// Hands generation to the layout's root node, passing this node as the content source and
		/// this part's root WebFormNode. The method map passed along comes from
		/// GetMethodNameTransformationMap, which returns an empty map.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			if (DynamicLayout == null)
				return null;

			LayoutDefinitionRootNode dynamicLayoutRootNode =
				(LayoutDefinitionRootNode)(((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode);

			var mappedMethods = GetMethodNameTransformationMap(dynamicLayoutRootNode);

			return dynamicLayoutRootNode.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, mappedMethods);
		}

		/// <summary>
		/// Builds a simple grid named from the parent's "SelectedItemsGrid" id. It uses the
		/// parent's theme when the parent is a GridNode and "Grid_WorkWith" otherwise. The
		/// remove-action variable is the first column, followed by one column per field child.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode parent = GetParent<BaseGridNode>();

			StringBuilder sb = new StringBuilder();

			string gridName = (parent is GridNode) ? parent.Theme.ToString() : "Grid_WorkWith";
			string theme = gridName;
			sb.Append(WebLayoutHelper.BeginSimpleGrid(parent.GetControlNameFromId("SelectedItemsGrid"), theme));
			sb.Append(WebLayoutHelper.SimpleGridVariable(parent.GetVariableNameFromId("SelectedItemRemoveAction"), ((ClassType)RemoveItemActionClass).ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode child in base.GetChildrenByType<SelectionSummaryFieldNode>())
				child.AppendAbstractGridWebForm(sb, webFormPart);
			// Selected key items that no field child relates to are still added, as hidden
			// columns. For example, with keys CustomerId and OrderId and one field child tied to
			// CustomerId, only OrderId's summary variable is added, with ColVisible false.
			foreach (IGridItem k in parent.GetSelectedKeyItems().Where(k => base.GetChildrenByType<SelectionSummaryFieldNode>().All(delegate(SelectionSummaryFieldNode f) { return f.GetRelatedGridField() != k; })))
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["ColVisible"] = false;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, properties));
			}
			sb.Append(WebLayoutHelper.EndSimpleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Grid mode always needs the delete-action variable. DynamicLayout mode needs it only when
		/// the layout defines an action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return (GridSummaryRender == GridSummaryRender_Enum.Grid ||
				(GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction()));
		}

		/// <summary>
		/// Looks for an action with InternalName "Remove" among the layout's UI elements; with no
		/// layout set, the answer is false.
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				return (((LayoutDefinitionRootNode)
					((WebPanel)DynamicLayout.GetKBObject((KBModel)this.FormDesignerPart.Model))
					.Parts.Get<FormDesignerPart>().RootElement)
					.GetChildByType<LayoutDefinitionUIElementsNode>()
					.GetChildrenByType<LayoutDefinitionActionNode>()
					.Any(delegate(LayoutDefinitionActionNode a) { return a.InternalName == "Remove"; }));
			}
			return false;
		}


		/// <summary>
		/// For each variable slot in the layout that no field child fills yet, this creates a field
		/// child and picks a grid field by the slot's preferences. They are tried in order: primary
		/// key, description attribute, image attribute, then domain. A later preference is tried
		/// only while GridFieldName is still empty, and the child is added even if no field was
		/// found.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				LayoutDefinitionUIElementsNode layoutDynamicNode = GetUIElementsNode();
				var model = (KBModel)FormDesignerPart.Model;

				foreach (LayoutDefinitionVariableNode node in layoutDynamicNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// Skips the slot when any existing field child already has this slot name.
					if (!GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.LayoutSlotName != node.InternalName))
						continue;

					SelectionSummaryFieldNode sf = new SelectionSummaryFieldNode(this, (FormDesignerPart)this.FormDesignerPart);
					sf.LayoutSlotName = node.InternalName;

					if (node.PreferPrimaryKey)
					{
						// First() takes the first selected key item, and it throws when the grid
						// has none.
						sf.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
					}
					else if (node.PreferDescriptionAttribute)
					{
						// With a base table, the grid attribute matching the transaction's
						// description attribute is used. Without one, the grid variable based on
						// that attribute is used.
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								var descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								var att = grid.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == descriptionAttribute.Key);
								sf.GridFieldName = (att == null) ? null : att.InternalName;
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
						{
							var descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							var variable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == descriptionAttribute.Key);
							sf.GridFieldName = (variable == null) ? null : variable.InternalName;
						}
						if (string.IsNullOrEmpty(sf.GridFieldName))
						{
							// The fallback is the first grid item whose type is CHARACTER, VARCHAR
							// or LONGVARCHAR.
							var k = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR);
							sf.GridFieldName = (k == null) ? null : k.InternalName;
						}
					}

					// The image preference works the same way, with the transaction's image
					// attribute. Its fallback is the first BITMAP grid item.
					if (string.IsNullOrEmpty(sf.GridFieldName) && node.PreferImageAttribute)
					{
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								var imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (imageAttribute != null)
								{
									var att = grid.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == imageAttribute.Key);
									sf.GridFieldName = (att == null) ? null : att.InternalName;
								}
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
						{
							var imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							var variable = grid.GridVariables.FirstOrDefault(v => imageAttribute != null && v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == imageAttribute.Key);
							sf.GridFieldName = (variable == null) ? null : variable.InternalName;
						}
						if (string.IsNullOrEmpty(sf.GridFieldName))
						{
							var k = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP);
							sf.GridFieldName = (k == null) ? null : k.InternalName;
						}
					}

					// Domain matching tries, in order, a grid attribute whose domain is this
					// domain, then a variable based on the domain, then any grid item with the
					// domain's data type.
					if (string.IsNullOrEmpty(sf.GridFieldName) && node.PreferAttributesBasedOnDomain != null)
					{
						Domain domain = node.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (domain != null)
						{
							var att = grid.GridAttributes.FirstOrDefault(a => (a.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
							sf.GridFieldName = (att == null) ? null : att.InternalName;
							if (string.IsNullOrEmpty(sf.GridFieldName))
							{
								var variable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == node.PreferAttributesBasedOnDomain.ObjKey);
								sf.GridFieldName = (variable == null) ? null : variable.InternalName;
							}
							if (string.IsNullOrEmpty(sf.GridFieldName))
							{
								var k = grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type);
								sf.GridFieldName = (k == null) ? null : k.InternalName;
							}
						}
					}

					this.AddNewChild(sf);
				}
			}
		}

		/// <summary>
		/// The null-conditional yields null when the panel root is not a LayoutDefinitionRootNode.
		/// DynamicLayout itself must be non-null, which both callers check first.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return ((DynamicLayout.GetKBObject((KBModel)this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>());
		}

		/// <summary>
		/// This node fills the layout's "Remove" slot itself, and GetContentNodes lists it
		/// alongside its children.
		/// </summary>
		public string LayoutSlotName { get { return ("Remove"); } }

		/// <summary>
		/// Returns the same control name that GetGridAbstractWebForm gives the grid.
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
			return this.InternalName + "_UserRegion";
		}

		/// <summary>
		/// For example, a parent named "Grid1" and a layout named "Card" give
		/// "Grid1_SelectionSummary_Card".
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return (this.Parent.InternalName + "_SelectionSummary_" + layoutName);
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Uses the same filter as GetGridAbstractWebForm: the summary variables of selected keys
		/// that no field child shows. slotsInWebForm is not consulted.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(delegate(SelectionSummaryFieldNode f) { return f.GetRelatedGridField() != k; })).Select(delegate(IGridItem k) { return (k.SelectionSummaryVariableName); });
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Children that implement IDynamicLayoutContentNode and have a non-empty slot name come
		/// first, and this node comes last.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return Children.Where(c => (c is IDynamicLayoutContentNode) && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append<BaseDesignerNode>(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			Dictionary<string, string> mappedMethods = new Dictionary<string, string>();
			return mappedMethods;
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
		/// Finds the layout's "Remove" child. Every XML node its XPath matches gets its "attribute"
		/// value rebound to the grid's remove-action variable, prefixed with "&amp;".
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode action = ((LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(delegate(BaseDesignerNode n) { return n.InternalName == "Remove"; }));
			if (action != null)
			{
				foreach (XmlNode node in xml.SelectNodes(action.VariableXpathSearchExpression))
				{
					node.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Always throws NotSupportedException.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the layout's "Remove" action variable to the grid's remove-action variable, both
		/// with a "&amp;" prefix. Dictionary.Add throws if that key is already in the map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode action = (DynamicLayoutActionNode)layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(delegate (DynamicLayoutActionNode a) { return a.InternalName == "Remove"; });
			if (action != null)
			{
				variableNameMap.Add("&" + action.GetVariableNameFromId("Action"),
					"&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		/// <summary>
		/// Supplies a single designer command, which opens the layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Only DynamicLayout mode emits code. SetEmpty lines for field children not tied to a grid
		/// field come first, even when no layout is set. After that, the layout's Load source,
		/// mapped through this node, is appended between start and end marker comments naming the
		/// layout.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender != SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
				return;

			foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");

			if (DynamicLayout == null)
				return;

			LayoutDefinitionUIElementsNode layoutNode = GetUIElementsNode();
			LayoutDefinitionRootNode rootNode = layoutNode.FormDesignerPart.RootElement as LayoutDefinitionRootNode;

			string script = (layoutNode.Parent as LayoutDefinitionRootNode).GetMappedSource(rootNode.GetStandardEventNameSourceFromId("Load"), this);
			// Load source that is empty or only whitespace adds no marker block.
			if (!string.IsNullOrEmpty(script.Trim()))
			{
				sb.AppendLine().AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName((KBModel)this.FormDesignerPart.Model)));
				sb.AppendLine(script);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName((KBModel)this.FormDesignerPart.Model)));
			}
		}

        public override int GetHelpPageId()
        {
            return 21512;
        }
    }
}
