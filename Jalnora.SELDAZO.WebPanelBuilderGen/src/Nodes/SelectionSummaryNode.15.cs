/*
 * Describes a designer node that shows the items picked in its parent grid, either as a simple
 * grid or through a referenced layout web panel. Its settings live in the node's property bag.
 * IsVisibleProperty and GetDefaultValue hide or seed those settings, depending on
 * GridSummaryRender, the designer settings and the layout's own web form. GetAbstractWebForm
 * dispatches on GridSummaryRender to build form text, either column by column or by handing this
 * node to the layout root's generator. UpdateLayoutContent creates one field child for each layout
 * variable slot that is still unfilled, and the transformation methods rebind the layout's Remove
 * action to the parent grid's remove-action variable.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Properties;
using System.Collections;
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using System.Text;
using System.Linq;
using Jalnora.SELDAZO.Common;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), ImageProperties="GridSummaryRender", InternalNameVisible = false, ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Returns a constant; no property or state changes the paging mode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetPagingMode()
		{
			return "OnePageAtATime";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetScrollBar()
		{
			return "Grid";
		}

		/// <summary>
		/// Picks the designer icon from the render mode: "SelectionSummary" only for DynamicLayout,
		/// and "Columns" for Grid or any other value.
		/// </summary>
		public override string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				{
					return "SelectionSummary";
				}
				return "Columns";
			}
		}

		/// <summary>
		/// Refuses deletion for every child, whatever its type; field children are created by
		/// UpdateLayoutContent rather than added and removed by hand.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Drives most of this node: it decides which properties IsVisibleProperty shows, which
		/// builder GetAbstractWebForm uses, and whether layout content is generated.
		/// </summary>
		[NodePropertyDefinition()]
		public GridSummaryRender_Enum GridSummaryRender
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// The default comes from WebPanelDesignerSettings through GetDefaultValue rather than from
		/// a literal.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Shown only when the parent grid's responsive layout object supports an all-items tab or
		/// textblock; the default comes from the designer settings.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string AllItemsCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("AllItemsCaption", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string SelectedItemsCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// Visible only in Grid mode. Its default is a fixed class created in GetDefaultValue, and
		/// GetGridAbstractWebForm uses it as the class of the remove-action column.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		/// <summary>
		/// Reference to the web panel used as the layout. Its web form feeds the column defaults,
		/// and its designer root supplies the generated form, the UI elements and the Load code.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = (ReferenceType)1)]
		public KBObjectReference DynamicLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Choosing another layout resets the recorded structure version to -1, discarding
				// the value kept for the previous layout.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Bookkeeping value that IsVisibleProperty always hides; it is written to -1 whenever
		/// DynamicLayout is assigned.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// Defaults are resolved from the DynamicLayout reference: GetColumnsForScreenSize reads
		/// them from the layout grid, and the same applies to the three properties below.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public int ColumnsSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public int ColumnsMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public int ColumnsLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Answers per property name whether the property grid shows it; names not listed are
		/// always shown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			LayoutObject layoutObjectMd;
			switch (propertyName)
			{
				case "SelectedItemsCaption":
					// Looks up the parent grid's responsive layout object in the cache by its key
					// and the form's model, then shows the caption when either a selected tab or a
					// selected textblock is supported.
					layoutObjectMd = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
					if (layoutObjectMd.SupportsSelectionSummarySelectedTab)
					{
						return true;
					}
					return layoutObjectMd.SupportsSelectionSummarySelectedTextblock;
				case "AllItemsCaption":
					layoutObjectMd = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
					if (layoutObjectMd.SupportsSelectionSummaryAllTab)
					{
						return true;
					}
					return layoutObjectMd.SupportsSelectionSummaryAllTextblock;
				// The remove-action class only matters for the simple grid, so it is hidden in
				// DynamicLayout mode.
				case "RemoveItemActionClass": 
				return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "ColumnsLarge": 
				case "ColumnsMedium": 
				case "ColumnsSmall": 
				case "ColumnsExtraSmall": 
				case "DynamicLayout": 
				return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				// Never shown, because the value is managed by the DynamicLayout setter.
				case "LastDynamicLayoutStructureVersionNumber": 
				return false;
				default: 
				return true;
			}
		}

		/// <summary>
		/// Returns true with value set for the names it knows, and false with a null value for any
		/// other name, so the caller gets no default from this node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "NoItemsSelectedCaption": 
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
				break;
				case "AllItemsCaption": 
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
				break;
				case "SelectedItemsCaption": 
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
				break;
				case "RemoveItemActionClass": 
				// Builds the class in the current form's model from a fixed class name.
				value = new ClassType(((KBObjectPart)FormDesignerPart).Model, "K2BT_RemoveSelectedItemAction");
				break;
				case "ColumnsLarge": 
				// The four column counts use distinct keys in the layout grid's custom properties;
				// the method falls back to 1 when a key is absent.
				value = GetColumnsForScreenSize("multi_columns_lg");
				break;
				case "ColumnsMedium": 
				value = GetColumnsForScreenSize("multi_columns_md");
				break;
				case "ColumnsSmall": 
				value = GetColumnsForScreenSize("multi_columns_sm");
				break;
				case "ColumnsExtraSmall": 
				value = GetColumnsForScreenSize("multi_columns_xs");
				break;
				default: 
				value = null;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads a column count from the layout's web form. It parses the form XML and takes the
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute of the first grid element, which itself
		/// holds XML. It then finds the Property whose Name text equals propName and parses its
		/// sibling Value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string webFormString = DynamicLayout.GetKBObject(((KBObjectPart)FormDesignerPart).Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument webFormDoc = new XmlDocument();
				webFormDoc.LoadXml(webFormString);
				// SelectSingleNode with "//grid" matches only the first grid element in document
				// order.
				XmlAttribute customProperties = webFormDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customProperties != null)
				{
					string xmlString = customProperties.Value;
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.LoadXml(xmlString);
					// propName is joined straight into the XPath text; the callers pass only fixed
					// keys such as "multi_columns_md".
					XmlNode propertyXmlNode = xmlDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (propertyXmlNode != null)
					{
						XmlNode parentNode = propertyXmlNode.ParentNode;
						// For example, a Property with Name multi_columns_md and Value 3 gives
						// ColumnsMedium a default of 3. A non-integer Value makes int.Parse throw
						// instead of returning 1.
						return int.Parse(parentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			// Reached when no layout is set, the grid has no custom properties, or the key is
			// missing.
			return 1;
		}

		/// <summary>
		/// Returns null for any render value other than the two handled here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			GridSummaryRender_Enum grsrValue = GridSummaryRender;
			switch (grsrValue)
			{
				case GridSummaryRender_Enum.DynamicLayout: 
				return GetDynamicLayoutAbstractWebForm(webFormPart);
				case GridSummaryRender_Enum.Grid: 
				return GetGridAbstractWebForm(webFormPart);
				default: 
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			// Without a layout there is nothing to generate, and null is returned just as for an
			// unknown render mode.
			if (DynamicLayout == null)
			{
				return null;
			}
			// The layout web panel's designer root is cast to LayoutDefinitionRootNode, which then
			// generates the grid form with this node as its content provider.
			LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(((KBObjectPart)FormDesignerPart).Model).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutRoot);
			// Passes this node and the current form's root WebFormNode; the remaining arguments
			// are fixed null, zero and false values plus the transformation map.
			return layoutRoot.GetGridAbstractWebForm(this, ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}

		/// <summary>
		/// Builds the simple grid for Grid mode. The first column is the remove-action variable,
		/// each field child then appends its own column, and every selected key not covered by a
		/// field gets a hidden column.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();
			// Only a GridNode parent supplies its theme as the grid's class; any other
			// BaseGridNode uses the fixed "Grid_WorkWith".
			string variableName = (grid is GridNode) ? grid.Theme.ToString() : "Grid_WorkWith";
			// Uses the same control name that GetGridControlName returns, so both refer to one
			// control.
			sb.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), variableName));
			sb.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));
			foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				field.AppendAbstractGridWebForm(sb, webFormPart);
			}
			// Compares items by reference. For example, if the parent grid's selected keys are A
			// and B and one field relates to A, only B gets a hidden column, named by its
			// SelectionSummaryVariableName.
			foreach (IGridItem k in grid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				// ColVisible false keeps the key variable in the grid without displaying it.
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, new Dictionary<string, object>
				{
					{ "ColVisible", false }
				}));
			}
			sb.Append(WebLayoutHelper.EndSimpleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Grid mode always needs the remove-action variable. DynamicLayout mode needs it only when
		/// the layout defines an action named "Remove", and never when no layout is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(((KBObjectPart)FormDesignerPart).Model).Parts.Get<FormDesignerPart>().RootElement;
				// Searches only the direct LayoutDefinitionActionNode children of the layout's UI
				// elements node.
				return layoutRoot.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Adds one field child for each layout variable slot that no existing field fills, then
		/// assigns it a grid field by preference. It does nothing unless the mode is DynamicLayout
		/// and a layout is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
			{
				return;
			}
			BaseGridNode grid = GetParent<BaseGridNode>();
			LayoutDefinitionUIElementsNode layoutNode = GetUIElementsNode();
			KBModel model = ((KBObjectPart)FormDesignerPart).Model;
			foreach (LayoutDefinitionVariableNode v in layoutNode.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// Skips slots already taken by a field with the same LayoutSlotName, so repeated
				// calls do not duplicate fields.
				if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != v.InternalName))
				{
					continue;
				}
				SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, (FormDesignerPart)FormDesignerPart);
				f.LayoutSlotName = v.InternalName;
				if (v.PreferPrimaryKey)
				{
					// Uses the first selected key; First() throws when the grid has no selected
					// key items.
					f.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
				}
				else if (v.PreferDescriptionAttribute)
				{
					// With a base table, the base transaction's description attribute is matched
					// against the grid attributes by entity key.
					if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							if (descriptionAttribute != null)
							{
								f.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key)?.InternalName;
							}
						}
					}
					else if (grid.GridType == 0 && grid.BaseTrn != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
						if (descriptionAttribute != null)
						{
							f.GridFieldName = grid.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Attribute && variable.BasedOn.ObjKey == descriptionAttribute.Key)?.InternalName;
						}
					}
					// If nothing matched, the first grid item whose DataType is one of the three
					// listed enumeration values is used.
					if (string.IsNullOrEmpty(f.GridFieldName))
					{
						f.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == (eDBType)5 || a.DataType == (eDBType)13 || a.DataType == (eDBType)8)?.InternalName;
					}
				}
				// Runs after a primary-key or description choice only if neither produced a name;
				// the lookups mirror the description branch, using the image attribute.
				if (string.IsNullOrEmpty(f.GridFieldName) && v.PreferImageAttribute)
				{
					if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (grid.BaseTrn != null)
						{
							Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (imageAttribute != null)
							{
								f.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key)?.InternalName;
							}
						}
					}
					else if (grid.GridType == 0 && grid.BaseTrn != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
						if (imageAttribute != null)
						{
							f.GridFieldName = grid.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Attribute && variable.BasedOn.ObjKey == imageAttribute.Key)?.InternalName;
						}
					}
					if (string.IsNullOrEmpty(f.GridFieldName))
					{
						// The last fallback for an image slot is the first grid item with the one
						// listed data type value.
						f.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == (eDBType)7)?.InternalName;
					}
				}
				// Domain preference, applied only when every earlier rule left the name empty. It
				// tries, in order, grid attributes in that domain, grid variables based on the
				// domain, and then any grid item with the domain's data type.
				if (string.IsNullOrEmpty(f.GridFieldName) && v.PreferAttributesBasedOnDomain != null)
				{
					Domain domain = v.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
					if (domain != null)
					{
						f.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
						// Each of these two lines keeps the previous result if it is non-empty, so
						// the first lookup that matches wins.
						f.GridFieldName = !string.IsNullOrEmpty(f.GridFieldName) ? f.GridFieldName : grid.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Domain && variable.BasedOn.ObjKey == v.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
						f.GridFieldName = !string.IsNullOrEmpty(f.GridFieldName) ? f.GridFieldName : grid.GridItems.FirstOrDefault(item => item.DataType == domain.Type)?.InternalName;
					}
				}
				// The field is added even when no grid field matched, leaving GridFieldName null
				// or empty.
				AddNewChild(f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			// Yields null when the layout's designer root is not a LayoutDefinitionRootNode. The
			// callers check DynamicLayout for null before calling.
			return (DynamicLayout.GetKBObject(((KBObjectPart)FormDesignerPart).Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// The node itself fills the layout slot named "Remove", the same name the transformation
		/// methods search for.
		/// </summary>
		public string LayoutSlotName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return "Remove"; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGridControlName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMultirowIsSelectedVariableName()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ImplementsGrid()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasRowSelection()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasActions()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetUserRegionControlName()
		{
			return InternalName + "_UserRegion";
		}

		/// <summary>
		/// For example, a parent named Grid1 and the layout name Title give
		/// "Grid1_SelectionSummary_Title".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return (((BaseDesignerNode)Parent).InternalName + "_SelectionSummary_") + layoutName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Applies the same filter as the hidden columns in GetGridAbstractWebForm: selected keys
		/// that no field child relates to, named by their SelectionSummaryVariableName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return from k in GetParent<BaseGridNode>().GetSelectedKeyItems()
			where GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)
			select k.SelectionSummaryVariableName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Returns the children that implement IDynamicLayoutContentNode with a non-empty slot
		/// name, followed by this node last.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return from c in Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append(this)
			select (IDynamicLayoutContentNode)c;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		/// <summary>
		/// Builds a new empty map on each call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			Dictionary<string, string> methodNameTransformationMap = new Dictionary<string, string>();
			return methodNameTransformationMap;
		}

		/// <summary>
		/// These getters expose the column properties, so an unset value resolves through the
		/// layout-derived defaults.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsExtraSmall()
		{
			return ColumnsExtraSmall;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsSmall()
		{
			return ColumnsSmall;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsMedium()
		{
			return ColumnsMedium;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsLarge()
		{
			return ColumnsLarge;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataSelector GetDataSelector()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldSetUniqueInGridControl()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UniqueType GetUnique()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		/// <summary>
		/// Rewrites every XML node matched by the layout Remove action's XPath so that its
		/// "attribute" points at the parent grid's SelectedItemRemoveAction variable, the same
		/// variable the Grid mode column uses.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode remove = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (remove != null)
			{
				foreach (XmlNode genExec in xml.SelectNodes(remove.VariableXpathSearchExpression))
				{
					genExec.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeAction != null)
			{
				// Maps the layout action's variable to the parent grid's remove-action variable;
				// Dictionary.Add throws if that key is already in the map.
				variableNameMap.Add(("&" + removeAction.GetVariableNameFromId("Action")), ("&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction")));
			}
		}

		/// <summary>
		/// Offers a single command for the node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Emits the Load code for DynamicLayout mode. It first emits one SetEmpty call per field
		/// not related to a grid field, then the layout's Load event source mapped for this node,
		/// wrapped in start and end marker comments that name the layout.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}
				LayoutDefinitionUIElementsNode layoutNode = GetUIElementsNode();
				LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)((FormDesignerPart)layoutNode.FormDesignerPart).RootElement;
				string EventSource = (string)(layoutNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRoot.GetStandardEventNameSourceFromId("Load"), this);
				// Whitespace-only event source is skipped, so no empty marker block is written.
				if (!string.IsNullOrEmpty(EventSource.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine((string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(((KBObjectPart)FormDesignerPart).Model))));
					sb.AppendLine(EventSource);
					sb.AppendLine((string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(((KBObjectPart)FormDesignerPart).Model))));
				}
			}
		}

		/// <summary>
		/// Returns a fixed help page id.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
