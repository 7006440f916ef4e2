/*
 * Defines a designer node that summarizes the rows selected in its parent grid, either as a plain
 * grid with a remove-action column or through a referenced dynamic layout panel. GridSummaryRender
 * drives nearly everything: which properties show, which abstract web form GetAbstractWebForm
 * emits, and whether UpdateLayoutContent and AppendSelectionSummaryGridLoadCode do any work. In
 * layout mode the node reads the layout panel's designer root. It creates one
 * SelectionSummaryFieldNode per layout variable slot and maps the layout's "Remove" action onto
 * the parent grid's SelectedItemRemoveAction variable. Selected key items that no child field
 * covers are emitted as hidden variables.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Utils;
using System.Xml;
using Artech.Genexus.Common.Parts.WorkWith;
using Jalnora.SELDAZO.Common.Utils.Extensions;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Returned unchanged by GetHelpPageId at the end of the class.
		/// </summary>
		private const int SELECTION_SUMMARY_HELP_ID = 21512;
		public string GetPagingMode()
		{
			return "OnePageAtATime";
		}

		public string GetScrollBar()
		{
			return "Grid";
		}

		/// <summary>
		/// Any render mode other than DynamicLayout, including Grid, shows the "Columns" icon.
		/// </summary>
		public override string ImageName
		{
			get
			{
				if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				{
					return "SelectionSummary";
				}
				return "Columns";
			}
		}

		/// <summary>
		/// The node declares ManagesChildrenSet, and this refuses deletion of every child, whatever
		/// its type.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Chooses the output path: Grid goes through GetGridAbstractWebForm, DynamicLayout through
		/// GetDynamicLayoutAbstractWebForm.
		/// </summary>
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

		[System.ComponentModel.Category("Grid")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		/// <summary>
		/// Points at the web panel used as the layout; it is only shown while GridSummaryRender is
		/// DynamicLayout.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = (ReferenceType)1)]
		[System.ComponentModel.Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				// Setting a new layout also resets the stored structure version to -1, so the
				// version recorded for the previous layout is not kept.
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// IsVisibleProperty always returns false for this name, so it never appears in the
		/// property grid.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// The default comes from the layout's "multi_columns_xs" custom property through
		/// GetColumnsForScreenSize, or 1 when none is found.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[System.ComponentModel.Category("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[System.ComponentModel.Category("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[System.ComponentModel.Category("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[System.ComponentModel.Category("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Unlisted property names are visible. The caption cases cast the parent to BaseGridNode
		/// and read its responsive layout object, so they need a grid parent with that object set.
		/// </summary>
		new public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			LayoutObject layoutObj;
			switch (propertyName)
			{
				case "DynamicLayout":
					return this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "AllItemsCaption":
					// AllItemsCaption shows if the grid's layout offers an "all" tab or an "all"
					// text block; SelectedItemsCaption below follows the same pattern for the
					// selected variants.
					layoutObj = (LayoutObject)LayoutObjectCache.GetLayoutObject(((BaseGridNode)GetParent<BaseGridNode>()).ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					return layoutObj.SupportsSelectionSummaryAllTab || layoutObj.SupportsSelectionSummaryAllTextblock;
				case "SelectedItemsCaption":
					layoutObj = (LayoutObject)LayoutObjectCache.GetLayoutObject(((BaseGridNode)GetParent<BaseGridNode>()).ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					return layoutObj.SupportsSelectionSummarySelectedTab || layoutObj.SupportsSelectionSummarySelectedTextblock;
				case "RemoveItemActionClass":
					return this.GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true with a value for the listed names. For any other name it sets value to null
		/// and returns false, leaving the default to the caller.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "NoItemsSelectedCaption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case "AllItemsCaption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "RemoveItemActionClass":
					// A class named K2BT_RemoveSelectedItemAction, created in the current model.
					value = new ClassType(this.FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;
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
		/// Loads the layout panel's web form XML and takes the PATTERN_ELEMENT_CUSTOM_PROPERTIES
		/// attribute of its first grid element, which holds a second XML document. It finds the
		/// Property whose Name equals propName and parses its Value as an int. For example, a
		/// Property with Name multi_columns_md and Value 3 gives 3. With no layout, no attribute or
		/// no matching property, the result is 1.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (this.DynamicLayout != null)
			{
				String layoutXml = ((KBObject)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent;
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.LoadXml(layoutXml);
				System.Xml.XmlAttribute grp = xmldoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (grp != null)
				{
					string sdt_layout_pattern = grp.Value;

					XmlDocument sdtPatternXmlDoc = new XmlDocument();
					sdtPatternXmlDoc.LoadXml(sdt_layout_pattern);

					// propName is concatenated into the XPath; the callers pass only the four
					// fixed multi_columns_* names.
					XmlNode propertyNode = sdtPatternXmlDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");

					if (propertyNode != null)
					{
						// The XPath matched the Name element, so its parent is the Property that
						// holds the Value.
						XmlNode SdtCridColumnXmlNode = propertyNode.ParentNode;

						XmlNode defaultColumn = SdtCridColumnXmlNode.SelectSingleNode(@"./Value");

						return Int32.Parse(defaultColumn.InnerText);
					}
				}
			}
			return 1;
		}


		/// <summary>
		/// Returns null for a render value other than Grid or DynamicLayout.
		/// </summary>
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			switch (this.GridSummaryRender)
			{
				case GridSummaryRender_Enum.Grid:
					return GetGridAbstractWebForm(webFormPart);
				case GridSummaryRender_Enum.DynamicLayout:
					return GetDynamicLayoutAbstractWebForm(webFormPart);
			}
			return null;
		}

		/// <summary>
		/// Uses DynamicLayout without a null check, so a layout must be set. The transformation map
		/// is always empty, so no method names are renamed.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			var layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;

			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
			// Passes this node as the content source, which lets the layout call back into the
			// IDynamicLayoutContentNode members below.
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);

		}

		/// <summary>
		/// Builds a simple grid whose column order is: the remove-action variable styled with
		/// RemoveItemActionClass, then each child field's columns, then hidden columns for
		/// uncovered key items.
		/// </summary>
		private string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			BaseGridNode baseGrid = this.GetParent<BaseGridNode>();


			StringBuilder sb = new StringBuilder();

			string gridVariableName;
			// A GridNode supplies its theme as the grid class; any other grid kind uses the fixed
			// "Grid_WorkWith" class.
			if (baseGrid is GridNode)
			{
				gridVariableName = baseGrid.Theme.ToString();
			}
			else
			{
				gridVariableName = "Grid_WorkWith";
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(baseGrid.GetControlNameFromId("SelectedItemsGrid"), gridVariableName));

			sb.Append(WebLayoutHelper.SimpleGridVariable(baseGrid.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode childField in base.GetChildrenByType<SelectionSummaryFieldNode>())
				childField.AppendAbstractGridWebForm(sb, webFormPart);

			// Each selected key that no child field is bound to gets a column with ColVisible
			// false. With no child fields, All is true for every key, so every key becomes hidden.
			foreach (IGridItem key in baseGrid.GetSelectedKeyItems())
			{
				if (this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != key))
				{
					Dictionary<String, Object> props = new Dictionary<string, object>();
					props["ColVisible"] = false;
					sb.AppendLine(WebLayoutHelper.SimpleGridVariable(key.SelectionSummaryVariableName, props: props));
				}
			}

			sb.Append(WebLayoutHelper.EndSimpleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Grid mode always needs the delete action variable. Layout mode needs it only when the
		/// layout defines an action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return this.GridSummaryRender == GridSummaryRender_Enum.Grid || (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		/// <summary>
		/// Finds the actions under the layout's UI elements node; false when no layout is set.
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
		/// For each variable slot in the layout's UI elements, this adds a child field unless one
		/// already uses that slot name, so repeated calls add no duplicates. The grid field is
		/// chosen in order: primary key, description attribute, first item of certain data types,
		/// image attribute, and then domain. Each later rule runs only while no name has been
		/// found.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.DynamicLayout != null)
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				LayoutDefinitionUIElementsNode uiElementsNode = this.GetUIElementsNode();
				KBModel model = (KBModel)this.FormDesignerPart.Model;
				foreach (LayoutDefinitionVariableNode layoutDefinitionVariableNode in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// All returns false when some child already has this slot name, and that slot
					// is then skipped.
					if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutDefinitionVariableNode.InternalName))
						continue;

					SelectionSummaryFieldNode fieldNode = new SelectionSummaryFieldNode(this, this.FormDesignerPart);
					fieldNode.LayoutSlotName = layoutDefinitionVariableNode.InternalName;

					if (layoutDefinitionVariableNode.PreferPrimaryKey)
					{
						// First() requires the parent grid to have at least one selected key item.
						fieldNode.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
					}
					else if (layoutDefinitionVariableNode.PreferDescriptionAttribute)
					{
						// A grid with a base table matches its attributes by entity key; a grid
						// without one matches variables based on that attribute.
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute descriptionAtt = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								if (descriptionAtt != null)
								{
									IGridAttributeNode attribute = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAtt.Key);
									fieldNode.GridFieldName = attribute != null ? attribute.InternalName : null;
								}
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute descriptionAtt = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								if (descriptionAtt != null)
								{
									IGridVariableNode variable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == descriptionAtt.Key);
									fieldNode.GridFieldName = variable != null ? variable.InternalName : null;
								}
							}
						}

						// If the description attribute gave no match, the first grid item whose
						// data type is one of three listed types is used.
						if (string.IsNullOrEmpty(fieldNode.GridFieldName))
						{
							IGridItem textItem = grid.GridItems.FirstOrDefault(a => a.DataType == (eDBType)5 || a.DataType == (eDBType)13 || a.DataType == (eDBType)8);
							fieldNode.GridFieldName = textItem == null ? null : textItem.InternalName;
						}
					}

					// Because this checks for an empty name, a slot that prefers both description
					// and image keeps the description match.
					if (string.IsNullOrEmpty(fieldNode.GridFieldName) && layoutDefinitionVariableNode.PreferImageAttribute)
					{
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute imageAtt = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (imageAtt != null)
								{
									IGridAttributeNode attribute = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAtt.Key);
									fieldNode.GridFieldName = attribute != null ? attribute.InternalName : null;
								}
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute imageAtt = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (imageAtt != null)
								{
									IGridVariableNode variable = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == imageAtt.Key);
									fieldNode.GridFieldName = variable != null ? variable.InternalName : null;
								}
							}
						}

						if (string.IsNullOrEmpty(fieldNode.GridFieldName))
						{
							// The fallback is the first grid item of one specific data type.
							IGridItem imageItem = grid.GridItems.FirstOrDefault(a => a.DataType == (eDBType)7);
							fieldNode.GridFieldName = imageItem == null ? null : imageItem.InternalName;
						}
					}

					// For a domain preference, the order is: first an attribute on that domain,
					// then a variable based on the domain, then any item whose data type equals
					// the domain's type.
					if (string.IsNullOrEmpty(fieldNode.GridFieldName) && layoutDefinitionVariableNode.PreferAttributesBasedOnDomain != null)
					{
						Domain domain = layoutDefinitionVariableNode.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;

						if (domain != null)
						{
							IGridAttributeNode resAtt = grid.GridAttributes.FirstOrDefault(
									att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);

							fieldNode.GridFieldName = resAtt == null ? null : resAtt.InternalName;

							if (string.IsNullOrEmpty(fieldNode.GridFieldName))
							{
								IGridVariableNode resVar = grid.GridVariables.FirstOrDefault(
										v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == layoutDefinitionVariableNode.PreferAttributesBasedOnDomain.ObjKey);

								fieldNode.GridFieldName = resVar == null ? null : resVar.InternalName;
							}

							if (string.IsNullOrEmpty(fieldNode.GridFieldName))
							{
								IGridItem resItem = grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type);

								fieldNode.GridFieldName = resItem == null ? null : resItem.InternalName;
							}
						}
					}

					// The field is added even when GridFieldName stays null, so its slot name is
					// taken and the next call does not create it again.
					this.AddNewChild(fieldNode);
				}
			}
		}

		/// <summary>
		/// Returns null when the layout's root is not a LayoutDefinitionRootNode. DynamicLayout
		/// must be non-null, which both callers check first.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		#region ILayoutContent Members

		/// <summary>
		/// The same "Remove" name that LayoutHasRemoveAction and the transformation methods look up
		/// among the layout actions.
		/// </summary>
		public string LayoutSlotName
		{
			get { return "Remove"; }
		}

		#endregion

		#region IDynamicLayoutContentNode Members

		public string GetGridControlName()
		{
			// Matches the control name given to the grid in GetGridAbstractWebForm, so layout code
			// addresses the same control.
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
			return this.InternalName + "_UserRegion";
		}

		/// <summary>
		/// For example, parent "Grid1" and layoutName "Card" give "Grid1_SelectionSummary_Card".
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
		/// Applies the same filter as the hidden columns in GetGridAbstractWebForm: selected keys
		/// not bound to any child field.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Children that are content nodes with a non-empty slot name come first, and this node is
		/// appended last.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return this.Children.Where<BaseDesignerNode>(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append((BaseDesignerNode)this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		#endregion

		/// <summary>
		/// Always empty, so GetDynamicLayoutAbstractWebForm renames nothing.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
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

		public Jalnora.Genexus.Common.Objects.DataSelector GetDataSelector()
		{
			return null;
		}

		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		/// <summary>
		/// Every node matched by the Remove action's XPath has its attribute rewritten to the
		/// parent grid's SelectedItemRemoveAction variable, with "&amp;" marking it as a variable
		/// reference. Without a Remove action, nothing changes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode deleteAction = (LayoutDefinitionActionNode)
				layoutNode.Children.FirstOrDefault(
				n => n.InternalName == "Remove");

			if (deleteAction != null)
			{
				foreach (XmlNode n in xml.SelectNodes(deleteAction.VariableXpathSearchExpression))
				{
					n.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the layout action's variable to the grid's remove-action variable. Dictionary.Add
		/// throws if that key is already in the map, so the map must not already hold it.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode deleteAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");

			if (deleteAction != null)
			{
				variableNameMap.Add("&" + deleteAction.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));

			}
		}

		/// <summary>
		/// Offers a single command that opens the layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();

		}

		/// <summary>
		/// First clears the empty-placeholder variable of each child field not bound to a grid
		/// field. Then it appends the layout's Load event source, mapped for this node and wrapped
		/// in start and end marker lines that name the layout.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			// Layout code is appended only when a layout is set.
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.DynamicLayout != null)
			{
				foreach (var f in base.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}
				var uiElementsNode = this.GetUIElementsNode();
				var rootNode = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
				// The Load source is looked up on the root of the UI elements node's own designer
				// part and mapped with this node as content.
				string code = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(rootNode.GetStandardEventNameSourceFromId("Load"), this);

				// Whitespace-only mapped code adds neither the blank line nor the markers.
				if (!string.IsNullOrWhiteSpace(code))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(code);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return SELECTION_SUMMARY_HELP_ID;
		}
	}
}
