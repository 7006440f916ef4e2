/*
 * Describes the designer node for a grid's selection summary, which can render in one of two modes
 * chosen by GridSummaryRender. In Grid mode it emits a simple grid with a remove-action column,
 * one column per field child, and hidden columns for uncovered keys. In DynamicLayout mode it
 * delegates rendering to the referenced layout web panel. In that mode, UpdateLayoutContent first
 * creates field children for the layout's variable slots, and the transformation hooks redirect
 * the layout's "Remove" action to the parent grid's SelectedItemRemoveAction variable. Most
 * members read the parent BaseGridNode and the DynamicLayout reference, and the layout-based
 * members require DynamicLayout to be set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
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
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), ManagesChildrenSet = true, InternalNameVisible = false, ImageProperties = "GridSummaryRender")]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Constant answers that do not depend on any node state.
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
				// Any render value other than DynamicLayout, including Grid, shows the "Columns"
				// image.
				return (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout) ? "SelectionSummary" : "Columns";
			}
		}

		public bool CanDeleteChild(BaseDesignerNode child)
		{
			// Children are never removable one by one; in this class the child set is only
			// extended, by UpdateLayoutContent.
			return false;
		}

		#region Properties

		#region Common

		/// <summary>
		/// Drives property visibility, the choice of web form generator in GetAbstractWebForm,
		/// RequiresDeleteActionVariable and whether load code is emitted.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get
			{ return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set
			{ SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// Has no case in IsVisibleProperty, so it is always visible; its default comes from the
		/// WebPanelDesignerSettings of the form designer part.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get
			{ return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set
			{ SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Shown only when the parent grid's responsive theme layout supports an "all" tab or
		/// textblock (see IsVisibleProperty).
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string AllItemsCaption
		{
			get
			{ return GetPropertyValue<string>("AllItemsCaption"); }
			set
			{ SetPropertyValue("AllItemsCaption", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string SelectedItemsCaption
		{
			get
			{ return GetPropertyValue<string>("SelectedItemsCaption"); }
			set
			{ SetPropertyValue("SelectedItemsCaption", value); }
		}
		#endregion

		#region Grid

		/// <summary>
		/// Visible only in Grid mode; defaults to the model's "Image_Action" class and styles the
		/// remove column in GetGridAbstractWebForm.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			get
			{ return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set
			{ SetPropertyValue("RemoveItemActionClass", value); }
		}

		#endregion

		#region DynamicLayout
		/// <summary>
		/// The referenced web panel must have a FormDesignerPart whose root is a
		/// LayoutDefinitionRootNode; the layout members cast it without a check, apart from
		/// GetUIElementsNode.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel), DeclareReferences = ReferenceType.Required)]
		public KBObjectReference DynamicLayout
		{
			get
			{ return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Every assignment, even of the same reference, also writes -1 to the stored
				// structure version.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// IsVisibleProperty always returns false for this property, so it stays hidden in the
		/// property grid.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get
			{ return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set
			{ SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}


		/// <summary>
		/// The default is read from the layout panel's grid custom properties by
		/// GetColumnsForScreenSize, and is 1 when nothing is found.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get
			{ return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set
			{ SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get
			{ return GetPropertyValue<int>("ColumnsSmall"); }
			set
			{ SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get
			{ return GetPropertyValue<int>("ColumnsMedium"); }
			set
			{ SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get
			{ return GetPropertyValue<int>("ColumnsLarge"); }
			set
			{ SetPropertyValue("ColumnsLarge", value); }
		}

		#endregion
		#endregion

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Property names with no case here are visible. The caption cases look up the theme layout
		/// through the parent BaseGridNode's ResponsiveLayoutObject on each call, so they need that
		/// parent to exist.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllItemsCaption":
				{
					LayoutObject webFormThemeLayout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return webFormThemeLayout.SupportsSelectionSummaryAllTab || webFormThemeLayout.SupportsSelectionSummaryAllTextblock;
				}
				case "SelectedItemsCaption":
				{
					LayoutObject webFormThemeLayout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return webFormThemeLayout.SupportsSelectionSummarySelectedTab || webFormThemeLayout.SupportsSelectionSummarySelectedTextblock;
				}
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
			}

			return true;
		}
		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true with a value for the listed names. For any other name it returns false with
		/// a null value, so the caller falls back to its own default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					// Each column-count property maps to one custom property name in the layout
					// grid: xs, sm, md or lg.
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
				case "AllItemsCaption":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "NoItemsSelectedCaption":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case "RemoveItemActionClass":
					value = new ClassType((KBModel)this.FormDesignerPart.Model, "Image_Action");
					return true;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// Loads the web form XML of the DynamicLayout panel and reads the first grid element's
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, which itself holds XML. It then looks for a
		/// Property whose Name equals propName and parses its Value. For example, if Name is
		/// multi_columns_md with a Value of 3, the result is 3. It returns 1 when there is no
		/// layout, no attribute or no matching property.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			string layoutDefinition;
			XmlAttribute patternProperties;
			string widgetProperties;

			if (DynamicLayout != null)
			{
				KBObject webPanel = DynamicLayout.GetKBObject(FormDesignerPart.Model);
				layoutDefinition = webPanel.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent;

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(layoutDefinition);
				patternProperties = doc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			}
			else
			{
				return 1;
			}

			if ( patternProperties != null )
			{
				widgetProperties = patternProperties.Value;

				XmlDocument docWidget = new XmlDocument();
				docWidget.LoadXml(widgetProperties);
				// The Name text must match propName exactly; the Value is read from the same
				// Property element.
				XmlNode propertyNameNode = docWidget.SelectSingleNode("//Property/Name[text()='" + propName + "']");
				if (propertyNameNode != null)
				{
					// int.Parse throws if the stored Value is not an integer.
					return int.Parse(propertyNameNode.ParentNode.SelectSingleNode("./Value").InnerText);
				}
			}
			return 1;
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Any render value other than the two handled here yields null.
			if (GridSummaryRender == GridSummaryRender_Enum.Grid)
			{
				return GetGridAbstractWebForm(webFormPart);
			}
			else if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				return GetDynamicLayoutAbstractWebForm(webFormPart);
			}
			else
			{
				return null;
			}
		}

		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			// Renders the layout panel's own root node with this node as the content provider and
			// the current form's root WebFormNode. The method-name map passed along is always
			// empty (see GetMethodNameTransformationMap).
			LayoutDefinitionRootNode layoutDefinitionRootNode = ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement);
			Dictionary<string, string> transformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode, null, null, 0, null, false, transformationMap);
		}

		/// <summary>
		/// Builds the Grid-mode markup in a fixed order. The grid name comes from the parent's
		/// "SelectedItemsGrid" id, and its theme is the parent's theme only when the parent is a
		/// GridNode, otherwise "Grid_WorkWith". Then come the remove-action column, one column per
		/// field child and hidden key columns, followed by the end of the grid.
		/// </summary>
		private string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			BaseGridNode gridNode = GetParent<BaseGridNode>();

			sb.Append(WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), (gridNode is GridNode) ? gridNode.Theme.ToString() : "Grid_WorkWith"));
			sb.Append(WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode f in this.GetChildrenByType<SelectionSummaryFieldNode>())
			{
				f.AppendAbstractGridWebForm(sb, webFormPart);
			}

			// Only selected key items that no field child relates to get a hidden column. With
			// keys A and B and a field child related to A, only B's SelectionSummaryVariableName
			// is added, with ColVisible false. GetInvisibleVariables applies the same filter.
			foreach (IGridItem k in gridNode.GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				var simpleGridParameters = new Dictionary<string, object>();
				simpleGridParameters["ColVisible"] = false;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, simpleGridParameters));
			};
			sb.Append(WebLayoutHelper.EndSimpleGrid());

			return sb.ToString();
		}

		internal bool RequiresDeleteActionVariable()
		{
			// Grid mode always needs the remove variable; DynamicLayout mode needs it only when
			// the layout defines an action named "Remove".
			return this.GridSummaryRender == GridSummaryRender_Enum.Grid || (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.LayoutHasRemoveAction());
		}

		private bool LayoutHasRemoveAction()
		{
			// Without a layout there is no remove action, so this returns false.
			if (this.DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}
		#endregion

		#region ILayoutContent Members

		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set. For each variable slot in the
		/// layout's UI elements that no field child fills yet, it creates a field child and picks a
		/// grid field through a preference chain. Slots that are already filled are left as they
		/// are, so repeated calls only add new slots.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				BaseGridNode g = this.GetParent<BaseGridNode>();

				LayoutDefinitionUIElementsNode dynamicLayoutNode = GetUIElementsNode();
				KBModel model = FormDesignerPart.Model;

				foreach (LayoutDefinitionVariableNode v in dynamicLayoutNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// This condition is true when some existing field child already has this slot
					// name, so that slot is skipped.
					if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != v.InternalName))
					{
						continue;
					}

					SelectionSummaryFieldNode n = new SelectionSummaryFieldNode(this, (FormDesignerPart)this.FormDesignerPart);
					n.LayoutSlotName = v.InternalName;

					// A primary-key preference takes the first selected key item and excludes the
					// description step; the image and domain steps still run if the name is empty.
					if (v.PreferPrimaryKey)
					{
						n.GridFieldName = g.GetSelectedKeyItems().First().InternalName;
					}
					else if (v.PreferDescriptionAttribute)
					{
						// With a base table it matches a grid attribute whose key is the
						// transaction's description attribute; without one, it matches a grid
						// variable based on that attribute.
						if (g.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (g.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute descriptionAtt = (Jalnora.Genexus.Common.Objects.Attribute)(g.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								IGridAttributeNode attNode = g.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAtt.Key);
								n.GridFieldName = (attNode == null) ? null : attNode.InternalName;
							}
						}
						else if (g.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							if (g.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute descriptionAtt = (Jalnora.Genexus.Common.Objects.Attribute)(g.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								IGridVariableNode varNode = g.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Attribute && variable.BasedOn.ObjKey == descriptionAtt.Key);
								n.GridFieldName = (varNode == null) ? null : varNode.InternalName;
							}
						}

						// If there is still no match, it falls back to the first grid item with a
						// character, varchar or longvarchar type.
						if (string.IsNullOrEmpty(n.GridFieldName))
						{
							IGridItem textItem = g.GridItems.FirstOrDefault(k => k.DataType == eDBType.CHARACTER || k.DataType == eDBType.VARCHAR || k.DataType == eDBType.LONGVARCHAR);
							n.GridFieldName = (textItem == null) ? null : textItem.InternalName;
						}
					}

					// The image preference is tried only if no earlier step produced a name; it
					// uses the same pattern as the description step, with a BITMAP fallback.
					if (string.IsNullOrEmpty(n.GridFieldName) && v.PreferImageAttribute)
					{
						if (g.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (g.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute imageAtt = (Jalnora.Genexus.Common.Objects.Attribute)(g.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (imageAtt != null)
								{
									IGridAttributeNode attNode = g.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAtt.Key);
									n.GridFieldName = (attNode == null) ? null : attNode.InternalName;
								}
							}
						}
						else if (g.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							if (g.BaseTrn != null)
							{
								Jalnora.Genexus.Common.Objects.Attribute imageAtt = (Jalnora.Genexus.Common.Objects.Attribute)(g.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
								if (imageAtt != null)
								{
									IGridVariableNode varNode = g.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Attribute && variable.BasedOn.ObjKey == imageAtt.Key);
									n.GridFieldName = (varNode == null) ? null : varNode.InternalName;
								}
							}
						}

						if (string.IsNullOrEmpty(n.GridFieldName))
						{
							IGridItem imageItem = g.GridItems.FirstOrDefault(k => k.DataType == eDBType.BITMAP);
							n.GridFieldName = (imageItem == null) ? null : imageItem.InternalName;
						}
					}

					// The domain preference tries, in order, an attribute based on the domain,
					// then a variable based on it, then any item whose data type equals the
					// domain's type. Each line overwrites the name only while it is still empty.
					if (string.IsNullOrEmpty(n.GridFieldName) && v.PreferAttributesBasedOnDomain != null)
					{
						Domain domain = v.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;

						if (domain != null)
						{
							n.GridFieldName = g.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
							n.GridFieldName = (string.IsNullOrEmpty(n.GridFieldName)) ? g.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Domain && variable.BasedOn.ObjKey == v.PreferAttributesBasedOnDomain.ObjKey)?.InternalName : n.GridFieldName;
							n.GridFieldName = (string.IsNullOrEmpty(n.GridFieldName)) ? g.GridItems.FirstOrDefault(k => k.DataType == domain.Type)?.InternalName : n.GridFieldName;
						}
					}

					// The child is added even when no grid field was found, leaving GridFieldName
					// null or empty.
					AddNewChild(n);
				}
			}
		}

		/// <summary>
		/// Returns null when the layout root is not a LayoutDefinitionRootNode; it requires
		/// DynamicLayout to be non-null.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (this.DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		public string LayoutSlotName
		{
			// This node itself fills the layout's "Remove" slot, which is why GetContentNodes
			// appends it.
			get { return "Remove"; }
		}

		public string GetGridControlName()
		{
			// This is the same control name that Grid mode passes to BeginSimpleGrid.
			return (string)GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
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

		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// For example, a parent named Grid1 and a layout named Card give
			// Grid1_SelectionSummary_Card.
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			// slotsInWebForm is ignored; the result lists the variables of selected keys that no
			// field child covers.
			return from k in this.GetParent<BaseGridNode>().GetSelectedKeyItems()
				   where this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)
				   select k.SelectionSummaryVariableName;
		}

		public string GetInvisibleControlsSectionName()
		{
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Returns children that are layout content with a non-empty slot name, followed by
			// this node last.
			return Enumerable.Append(this.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)), this).Cast<IDynamicLayoutContentNode>();
		}
		#endregion

		#region IAbstractWebFormGenerator Members


		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		#endregion

		#region IDynamicLayoutContentNode Members


		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			// Always empty, so no method names are renamed when the layout is rendered.
			return new Dictionary<string, string>();
		}

		/// <summary>
		/// These getters return the property values, which fall back to the layout-derived defaults
		/// from GetDefaultValue.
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
		#endregion

		#region IDynamicLayoutContentNode Members

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Looks up the child named "Remove" in the layout's UI elements and casts it to an
			// action node.
			LayoutDefinitionActionNode action = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");

			if (action != null)
			{
				foreach (XmlNode variableNode in xml.SelectNodes(action.VariableXpathSearchExpression))
				{
					// Every matched variable element is rebound to the parent grid's
					// SelectedItemRemoveAction variable, the same variable that Grid mode places
					// in its first column.
					variableNode.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the layout Remove action's own "Action" variable to the grid's remove variable.
		/// Dictionary.Add throws if that key is already in variableNameMap.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode action = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");

			if (action != null)
			{
				variableNameMap.Add("&" + action.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		#endregion

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}
		#endregion

		#region IAbstractWebFormGenerator Members


		/// <summary>
		/// Emits code only in DynamicLayout mode, and needs DynamicLayout to be set. It first
		/// clears the "EmptyVariable" of each field child that has no related grid field. It then
		/// appends the layout's Load event source, mapped for this node, between marker comments
		/// that name the layout.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (SelectionSummaryFieldNode f in this.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}

				LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
				LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)((FormDesignerPart)uiElementsNode.FormDesignerPart).RootElement;
				string startSource = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRootNode.GetStandardEventNameSourceFromId("Load"), this);

				// Whitespace-only or empty mapped source adds nothing, not even the markers.
				if (!string.IsNullOrWhiteSpace(startSource))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(startSource);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}
		#endregion

		#region IHelpTopic Members

		public override int GetHelpPageId() { return 21512; }

		#endregion
	}
}
