/*
 * Models a selection-summary element that sits under a grid in the web panel designer and renders
 * in one of two ways, chosen by GridSummaryRender. In Grid mode it builds a simple grid: a
 * remove-action column, one column per SelectionSummaryFieldNode child, and a hidden column for
 * each selected key item that no child shows. In DynamicLayout mode it hands generation to the
 * referenced web panel's layout definition, passing itself as the content node. It also supplies
 * that layout's column counts, the Remove-action rebinding and the inherited Load code.
 * UpdateLayoutContent keeps the children in step with the layout's variable slots, picking a grid
 * field for each new slot from the slot's preferences. Property visibility and defaults are
 * resolved by name in IsVisibleProperty and GetDefaultValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Helpers;
using Attribute = Jalnora.Elderen.Common.Objects.Attribute;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof (Icons), ImageProperties = "GridSummaryRender", ManagesChildrenSet = true, InternalNameVisible = false)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Fixed value that ignores GridSummaryRender and every stored property.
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
		/// Only DynamicLayout mode shows the selection-summary icon; Grid and any other enum value
		/// fall back to "Columns".
		/// </summary>
		public override string ImageName
		{
			get
			{
				return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout ? "SelectionSummary" : "Columns";
			}
		}
		/// <summary>
		/// Refuses removal of every child, whatever its type; field children are added by
		/// UpdateLayoutContent, one per layout variable slot.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}
		#region Properties

		/// <summary>
		/// Drives which properties IsVisibleProperty shows, which branch GetAbstractWebForm takes
		/// and which icon ImageName returns.
		/// </summary>
		[NodePropertyDefinition] 
		public GridSummaryRender_Enum GridSummaryRender 
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}
		/// <summary>
		/// Its default comes from the web panel designer settings through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition] 
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption 
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}
		/// <summary>
		/// Shown only when the parent grid's responsive layout object supports an all-items tab or
		/// textblock, as checked in IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition] 
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string AllItemsCaption 
		{
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set { SetPropertyValue("AllItemsCaption", value); }
		}
		[NodePropertyDefinition] 
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string SelectedItemsCaption 
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}
		/// <summary>
		/// Visible only in Grid mode; GetGridAbstractWebForm uses its text as the class of the
		/// remove-action variable column.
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

		/// <summary>
		/// Points at a web panel whose FormDesignerPart root is read as a LayoutDefinitionRootNode
		/// by the dynamic-layout code below.
		/// </summary>
		[NodePropertyDefinition] 
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Hard)]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public KBObjectReference DynamicLayout 
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set 
			{ 
				SetPropertyValue("DynamicLayout", value); 
				// Assigning any layout, even the same one again, resets the recorded structure
				// version to -1, so a version stored for the previous layout is not kept.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}
		/// <summary>
		/// IsVisibleProperty returns false for this name in every case, so it never appears in the
		/// property grid.
		/// </summary>
		[NodePropertyDefinition] 
		[BaseDesignerNodeVisibleResolver("")]
		[Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber 
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}
		/// <summary>
		/// Default is read from the referenced layout's grid through GetColumnsForScreenSize and is
		/// 1 when the layout holds no such value.
		/// </summary>
		[NodePropertyDefinition] 
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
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
		#endregion

		#region GetVisibility
		/// <summary>
		/// Names that no case matches are visible, so only the listed properties are ever hidden.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			LayoutObject layoutObject;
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
				case "AllItemsCaption":
					// The caption's visibility follows the parent grid's cached responsive layout
					// object: with an all-items tab or an all-items textblock it is shown,
					// otherwise hidden.
					layoutObject = LayoutObjectCache.GetLayoutObject(
						GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, 
						FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
				case "SelectedItemsCaption":
					// Example: a layout that supports a selected-items tab but neither all-items
					// form shows SelectedItemsCaption and hides AllItemsCaption.
					layoutObject = LayoutObjectCache.GetLayoutObject(
						GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, 
						FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
			}
			return true;
		}
		#endregion
		
		#region GetDefaultValue
		/// <summary>
		/// Returns true with a value for each listed name; any other name gets a null value and
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsLarge":
					// Each screen size maps to its own custom property name, for example
					// ColumnsLarge reads "multi_columns_lg" from the layout.
					value = GetColumnsForScreenSize("multi_columns_lg");
					return true;
				case "ColumnsMedium":
					value = GetColumnsForScreenSize("multi_columns_md");
					return true;
				case "ColumnsSmall":
					value = GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case "ColumnsExtraSmall":
					value = GetColumnsForScreenSize("multi_columns_xs");
					return true;
				case "RemoveItemActionClass":
					// A new ClassType is built on every call, naming a fixed class in the current
					// model.
					value = new ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;
				case "AllItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "NoItemsSelectedCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
			}	
			value = null;
			return false;
		}
		#endregion
		
		#region Column properties		
		/// <summary>
		/// Loads the layout's web form XML, takes the first grid element's
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute and parses its value as a second XML
		/// document of Property entries. It then returns the Value next to the Name equal to
		/// propName. Returns 1 when no layout is set, the attribute is absent or no Name matches.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string xml = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;		
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(xml);
				XmlNode attribute = xmlDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (attribute != null)
				{
					string customProperties = (string) attribute.Value;
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.LoadXml(customProperties);
					// propName sits between single quotes in the XPath, so it must contain no
					// apostrophe; only the four fixed names from GetDefaultValue are passed.
					// Example: <Property><Name>multi_columns_md</Name><Value>3</Value></Property>
					// gives ColumnsMedium a default of 3.
					XmlNode node = xmlDocument.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (node != null)
					{
						// ParentNode is the Property element, so the Value read is the sibling of
						// the matched Name.
						return int.Parse(node.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			return 1;
		}
		#endregion
		
		/// <summary>
		/// Returns null for any render mode other than the two handled.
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
		/// Returns null when no layout is referenced. Otherwise the layout root generates the grid
		/// form with this node as its content, the current form's root as the web form node and an
		/// empty method map.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			if (DynamicLayout == null)
			{
				return null;
			}
			LayoutDefinitionRootNode layoutDefinition = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> methodMap = GetMethodNameTransformationMap(layoutDefinition);
			return layoutDefinition.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodMap);
		}

		/// <summary>
		/// Builds the grid named from the parent grid's "SelectedItemsGrid" id, then adds the
		/// remove-action variable column, then each field child's column, then the hidden key
		/// columns. A GridNode parent supplies its theme as control name; any other grid type uses
		/// "Grid_WorkWith".
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();
			string controlName = grid is GridNode ? ((GridNode) grid).Theme.ToString(): "Grid_WorkWith";
			sb.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), controlName));
			sb.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));
			foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				field.AppendAbstractGridWebForm(sb, webFormPart);
			}
			// Keeps selected key items that no field child relates to. Example: keys A and B with
			// one field tied to A leaves only B. GetInvisibleVariables applies the same filter, so
			// the two must stay in step.
			IEnumerable<IGridItem> gridKeyAttributes = grid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k));
			foreach (IGridItem item in gridKeyAttributes)
			{
				var props = new Dictionary<string, object>();
				// The key still becomes a grid column but is not displayed.
				props["ColVisible"] = false;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, null, null, null, props));
			}
			sb.Append(WebLayoutHelper.EndSimpleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Grid mode always emits the remove variable; DynamicLayout mode needs it only when the
		/// layout declares an action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				LayoutDefinitionRootNode dynamicLayoutDefinition = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
				// Matches the same "Remove" name that ApplyTransformation and
				// AddControlsToTransformationMap bind to the grid's remove variable.
				return dynamicLayoutDefinition.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set, adding one field child per layout
		/// variable slot that has none yet. Existing children are kept and nothing is removed, so
		/// repeated calls add only new slots.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				LayoutDefinitionUIElementsNode dynamicLayoutContent = GetUIElementsNode();
				BaseGridNode grid = GetParent<BaseGridNode>();
				KBModel model = FormDesignerPart.Model;
				foreach (LayoutDefinitionVariableNode layoutVariable in dynamicLayoutContent.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// A slot already filled by a child is skipped, so its chosen grid field is
					// never recomputed.
					if (GetChildrenByType<SelectionSummaryFieldNode>().Any(sf => sf.LayoutSlotName == layoutVariable.InternalName))
					{
						continue;
					}
					SelectionSummaryFieldNode selectionFieldNode = new SelectionSummaryFieldNode(this, FormDesignerPart);
					selectionFieldNode.LayoutSlotName = layoutVariable.InternalName;
					// Preferences are tried in order (primary key, description, image, domain);
					// each later one runs only while GridFieldName is still empty.
					if (layoutVariable.PreferPrimaryKey)
					{
						// Only the first selected key item is taken, so a multi-part key fills the
						// slot with its first part.
						selectionFieldNode.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
					}
					else if (layoutVariable.PreferDescriptionAttribute)
					{
						// With a base table, the description attribute is looked up among grid
						// attributes; without one, among grid variables based on that attribute.
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (grid.BaseTrn != null)
							{
								Attribute descriptionAttribute = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								selectionFieldNode.GridFieldName = descriptionAttribute == null ? null : grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key)?.InternalName;
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
						{
							Attribute descriptionAttribute = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							selectionFieldNode.GridFieldName = descriptionAttribute == null ? null : grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == descriptionAttribute.Key)?.InternalName;
						}
						if (String.IsNullOrEmpty(selectionFieldNode.GridFieldName))
						{
							// Fallback: the first grid item of any character type, whether
							// CHARACTER, VARCHAR or LONGVARCHAR.
							selectionFieldNode.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR)?.InternalName;
						}
					}
					// Also runs after a description preference that found nothing, so a slot
					// preferring both can still get an image field.
					if (String.IsNullOrEmpty(selectionFieldNode.GridFieldName) && layoutVariable.PreferImageAttribute)
					{
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && grid.BaseTrn != null)
						{
							Attribute imageAttribute = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (imageAttribute != null)
							{
								selectionFieldNode.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key)?.InternalName;
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
						{
							Attribute imageAttribute = (Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (imageAttribute != null)
							{
								selectionFieldNode.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == imageAttribute.Key)?.InternalName;
							}
						}
						if (String.IsNullOrEmpty(selectionFieldNode.GridFieldName))
						{
							// Fallback: the first grid item of BITMAP type.
							selectionFieldNode.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP)?.InternalName;
						}
					}
					// Three tries, each only if the previous left the name empty: a grid attribute
					// whose domain is this domain, a grid variable based on this domain, then any
					// grid item of the domain's data type.
					if (String.IsNullOrEmpty(selectionFieldNode.GridFieldName) && layoutVariable.PreferAttributesBasedOnDomain != null)
					{
						Domain domain = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (domain != null)
						{
							selectionFieldNode.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain)?.InternalName;
							selectionFieldNode.GridFieldName = !String.IsNullOrEmpty(selectionFieldNode.GridFieldName)
								? selectionFieldNode.GridFieldName
								: grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == layoutVariable.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
							selectionFieldNode.GridFieldName = !String.IsNullOrEmpty(selectionFieldNode.GridFieldName)
								? selectionFieldNode.GridFieldName
								: grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
						}
					}
					// The child is added even when no grid field was found, leaving GridFieldName
					// empty.
					AddNewChild(selectionFieldNode);
				}
			}
		}
		
		/// <summary>
		/// Yields null when the layout's root is not a LayoutDefinitionRootNode.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// This node fills the layout's "Remove" slot itself; GetContentNodes appends it after the
		/// field children.
		/// </summary>
		public string LayoutSlotName { get { return "Remove"; } }

		public string GetGridControlName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}

		/// <summary>
		/// No multirow selection variable, row selection or actions are offered, though
		/// ImplementsGrid reports a grid.
		/// </summary>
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
			return InternalName + "_UserRegion";
		}

		/// <summary>
		/// Built from the parent's name, not this node's. Example: parent "Grid1" and layout "Card"
		/// give "Grid1_SelectionSummary_Card".
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		/// <summary>
		/// No attributes are hidden; hidden columns here are variables only.
		/// </summary>
		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			// Same key filter as GetGridAbstractWebForm, returning each remaining key's
			// selection-summary variable name.
			return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// A null slot name fails the Length test just as an empty one does, so only named
			// slots are kept, with this node always last.
			return Children.Where(c => c is IDynamicLayoutContentNode && (c as IDynamicLayoutContentNode).LayoutSlotName?.Length > 0).Cast<IDynamicLayoutContentNode>().Append(this);
		}
		
		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}
		
		/// <summary>
		/// Returns a new empty map on each call; the dynamic-layout path passes it on unchanged.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			Dictionary<string, string> methodMap = new Dictionary<string, string>();
			return methodMap;
		}

		/// <summary>
		/// These getters return the stored or defaulted column properties for the layout
		/// generation.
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
		/// No data selector or parameters: both return null.
		/// </summary>
		public DataSelector GetDataSelector()
		{
			return null;
		}
		
		public string[] GetDataSelectorParameters()
		{
			return null;
		}
		/// <summary>
		/// Finds the layout child named "Remove" and points the "attribute" of every XML node its
		/// search expression matches at the parent grid's remove variable, prefixed with "&amp;".
		/// Does nothing when no such child exists.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode deleteAction = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if(deleteAction != null)
			{
				foreach (XmlNode el in xml.SelectNodes(deleteAction.VariableXpathSearchExpression))
				{
					el.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		/// <summary>
		/// Every call throws, so this node only supports the XML transformation path.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the layout action's own "Action" variable to the grid's remove variable, both with
		/// "&amp;". Dictionary.Add throws on a key already present, so each map may receive this
		/// entry only once.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode deleteAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (deleteAction != null)
			{
				variableNameMap.Add("&" + deleteAction.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}
		/// <summary>
		/// The only command offered opens the layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Writes nothing unless DynamicLayout mode is active and a layout is set. Otherwise it
		/// first writes "&amp;name.SetEmpty()" for each field child not tied to a grid field, then
		/// the layout's Load event source mapped through this node.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			string loadBeforeCallUpdates;
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				foreach (var field in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + field.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}
				LayoutDefinitionUIElementsNode layoutContent = GetUIElementsNode();
				LayoutDefinitionRootNode layoutDefinition = (LayoutDefinitionRootNode)layoutContent.FormDesignerPart.RootElement;
				loadBeforeCallUpdates = (layoutContent.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinition.GetStandardEventNameSourceFromId("Load"), this);
				// Whitespace-only Load code is dropped, so no empty marker pair is written.
				if (!String.IsNullOrEmpty(loadBeforeCallUpdates.Trim()))
				{
					sb.AppendLine();
					// The inherited code is wrapped in "//+" and "//-" marker lines naming the
					// source layout.
					sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(loadBeforeCallUpdates);
					sb.AppendLine(String.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}

		/// <summary>
		/// Constant help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
