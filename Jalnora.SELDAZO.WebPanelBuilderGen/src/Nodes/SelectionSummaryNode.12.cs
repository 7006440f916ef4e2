/*
 * Describes a selection summary placed under a grid node and turns it into form markup. Its
 * settings live in the node's property bag and are read and written by property name, while
 * IsVisibleProperty and GetDefaultValue answer for those same names. GridSummaryRender picks one
 * of two output paths: a simple grid built with WebLayoutHelper, or markup taken from the web
 * panel named in DynamicLayout. That referenced layout also supplies the default column counts,
 * the field children that UpdateLayoutContent creates, the Load code copied into the generated
 * panel, and the "Remove" action that is rewired to the parent grid's remove variable. The parent
 * BaseGridNode supplies control and variable names and the selected key items. Child
 * SelectionSummaryFieldNode objects hold the per-slot field choices that both output paths read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Constant answer; no property of this node changes the paging mode reported to callers.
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
		/// Any GridSummaryRender value other than the two handled cases falls back to "Columns",
		/// the same icon as Grid.
		/// </summary>
		public override string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				switch (GridSummaryRender)
				{
					case GridSummaryRender_Enum.Grid: return "Columns";
					case GridSummaryRender_Enum.DynamicLayout: return "SelectionSummary";
				}
				return "Columns";
			}
		}
		/// <summary>
		/// Children are never deletable through this check, including the field nodes that
		/// UpdateLayoutContent adds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Drives both property visibility in IsVisibleProperty and the generator path in
		/// GetAbstractWebForm, so changing it swaps which settings apply.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// Has no visibility resolver, so IsVisibleProperty reaches its final "return true" and the
		/// caption always shows; its default comes from the designer settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Visibility is re-evaluated on parent change because IsVisibleProperty reads the parent
		/// grid's responsive layout.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string AllItemsCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("AllItemsCaption", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public string SelectedItemsCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// Only shown for Grid rendering; its ToString result becomes the class of the
		/// remove-action column in GetGridAbstractWebForm.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		/// <summary>
		/// The column-count properties name this property as their default resolver, so pointing it
		/// at another web panel makes their defaults be read again from that panel.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.WeakExternal)]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public KBObjectReference DynamicLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Resetting the version number alongside every new reference keeps a value
				// recorded for the previous layout from carrying over.
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Hidden both by the empty resolver and by IsVisibleProperty returning false; the only
		/// write shown here is the reset in the DynamicLayout setter.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")] // Always not visible
		[Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// This property and its three siblings below differ only in the key passed to
		/// GetColumnsForScreenSize, such as "multi_columns_xs" here.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Unknown property names fall through to true, so only the names listed here can ever be
		/// hidden.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllItemsCaption": // We check if the layout displays the all items tab or caption
					// The layout object is looked up by the parent grid's responsive layout key.
					// The caption stays visible if the layout offers either an all-items tab or a
					// text block, and is hidden only when both flags are false.
					LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
				case "SelectedItemsCaption": // We check if the layout displays the selected items tab or caption
					// Reuses the variable declared in the previous case, because all sections of a
					// C# switch share one scope; it is assigned here, not redeclared.
					layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
				case "RemoveItemActionClass": // Visible if the summary is rendered as a grid
					return GridSummaryRender == GridSummaryRender_Enum.Grid;

				// Dynamic Layout properties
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

		/// <summary>
		/// Returns true with a value for each handled name. Other names get null and false, so the
		/// caller keeps its own default.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AllItemsCaption":
					// The caption defaults follow this form's web panel designer settings rather
					// than fixed text, so changing the settings changes every node that keeps the
					// default.
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case "NoItemsSelectedCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				// Each screen size reads its own key from the referenced layout; for example,
				// ColumnsMedium asks for "multi_columns_md".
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
				case "RemoveItemActionClass":
					// The default class is created against the current model with a fixed class
					// name each time a default is requested.
					value = new ClassType((KBModel)FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;
			}
			value = null;
			return false;
		}
		/// <summary>
		/// Reads a column count from the referenced web panel's form XML and returns 1 when it
		/// cannot be found.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetColumnsForScreenSize(string propName)
		{
			// Without a layout reference there is nothing to parse, and control drops to the
			// fallback of 1.
			if (DynamicLayout != null)
			{
				var layout = (WebPanel)DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model);
				string layoutEditableContent = (string)layout.Parts.Get<WebFormPart>().EditableContent;
				string baseDefinition = null;
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.LoadXml(layoutEditableContent);
				// Only the first grid element in the form is consulted. Its attribute holds a
				// second XML document as text.
				System.Xml.XmlAttribute repeaterLayoutPatternElementCustomProperties = doc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (repeaterLayoutPatternElementCustomProperties != null)
				{
					baseDefinition = (string)repeaterLayoutPatternElementCustomProperties.Value;
					System.Xml.XmlDocument part = new System.Xml.XmlDocument();
					part.LoadXml(baseDefinition);
					// The key is inserted into the XPath as literal text, so callers pass only the
					// fixed key names. For example, if the inner XML has a Property whose Name is
					// "multi_columns_md" and whose Value is "3", ColumnsMedium defaults to 3.
					// Value text that is not an integer makes int.Parse throw instead of returning
					// 1.
					System.Xml.XmlNode nameNode = part.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (nameNode != null)
						return int.Parse(nameNode.ParentNode.SelectSingleNode("./Value").InnerText);
				}
			}
			// Reached when there is no reference, no custom-properties attribute, or no Property
			// with a matching name.
			return 1;
		}

		/// <summary>
		/// Render values other than Grid and DynamicLayout produce null, meaning no markup.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			// When DynamicLayout is not set no markup is produced. Otherwise its root element is
			// assumed to be a LayoutDefinitionRootNode.
			if (DynamicLayout == null)
				return null;
			// Loads the referenced web panel and takes its designer root, which holds the layout
			// definition tree.
			LayoutDefinitionRootNode dynamicLayout = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			// The map built by this class is always empty; see GetMethodNameTransformationMap.
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(dynamicLayout);

			// Passes this node as the content provider, so the layout generator calls back into
			// its interface members such as GetContentNodes and the transformation methods. The
			// root is passed with "as", which yields null when this form's root is not a
			// WebFormNode.
			return dynamicLayout.GetGridAbstractWebForm(this, (FormDesignerPart.RootElement as WebFormNode), null, null, 0, null, false, methodNameTransformationMap);
		}

		/// <summary>
		/// Builds the grid markup in a fixed order: grid start, the remove-action column, one
		/// column per field child, hidden key columns, then grid end.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();

			StringBuilder sb = new StringBuilder();
			string theme;
			// Only a GridNode parent has its Theme used; other BaseGridNode types get the fixed
			// "Grid_WorkWith" theme.
			if (gridNode is GridNode)
				theme = gridNode.Theme.ToString();
			else
				theme = "Grid_WorkWith";
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), theme));
			// Declares the remove-action variable that ApplyTransformation and
			// AddControlsToTransformationMap also map the layout's "Remove" action onto in the
			// layout path.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			// Each field node writes its own column, in child order.
			foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>())
				f.AppendAbstractGridWebForm(sb, webFormPart);

			// Adds key items that no field child relates to. For example, with keys A and B and
			// one field related to A, only B gets a column here. GetInvisibleVariables applies the
			// same filter.
			foreach (IGridItem gridItem in gridNode.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> variables = new Dictionary<string, object>();
				// Hack to hide also the key fields.
				variables["ColVisible"] = false;
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(gridItem.SelectionSummaryVariableName,
					variables: variables));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());

			return sb.ToString();
		}
		/// <summary>
		/// Grid rendering always declares the remove variable. A layout needs it only when it
		/// defines a "Remove" action.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool LayoutHasRemoveAction()
		{
			// The lookup follows the web panel's designer root to its UI elements node and then to
			// its action nodes. The name is compared with ordinal string equality, so case must
			// match.
			if (DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement)
					.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Fills in missing field nodes for each variable slot in the referenced layout. It never
		/// updates or removes existing ones, so repeated calls add only the slots that are still
		/// absent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				if (DynamicLayout != null)
				{
					var parent = GetParent<BaseGridNode>();
					var layoutNode = GetUIElementsNode();
					KBModel model = (KBModel)FormDesignerPart.Model;
					foreach (var layoutVariable in layoutNode.GetChildrenByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode>())
					{
						// Skips slots already claimed by a field child. For example, with children
						// for "Title" and "Image" and layout variables Title, Image and Subtitle,
						// only Subtitle gets a new field.
						if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutVariable.InternalName))
							continue;
						// The grid field is chosen by a cascade: primary key, then description
						// attribute, then image attribute, then domain. Each later step runs only
						// while GridFieldName is still empty.
						var f = new SelectionSummaryFieldNode(this, FormDesignerPart);
						f.LayoutSlotName = layoutVariable.InternalName;
						if (layoutVariable.PreferPrimaryKey)
						{
							// First() throws InvalidOperationException when the parent has no
							// selected key items.
							f.GridFieldName = parent.GetSelectedKeyItems().First().InternalName;
						}
						else if (layoutVariable.PreferDescriptionAttribute)
						{
							// With a base table, the transaction's description attribute is
							// matched against the grid attributes by entity key.
							if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
							{
								if (parent.BaseTrn != null)
								{
									var trn = parent.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction;
									var trnDA = (Jalnora.Genexus.Common.Objects.Attribute)trn.Structure.Root.DescriptionAttribute;
									var att = parent.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == trnDA.Key);
									f.GridFieldName = att != null ? att.InternalName : null;
								}
							}
							else if (parent.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && parent.BaseTrn != null)
							{
								var trn = parent.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction;
								var trnDA = (Jalnora.Genexus.Common.Objects.Attribute)trn.Structure.Root.DescriptionAttribute;
								var v = parent.GridVariables.FirstOrDefault(gv =>
									gv.BasedOn.BasedOn == BasedOnType.Attribute &&
									gv.BasedOn.ObjKey == trnDA.Key);
								f.GridFieldName = v != null ? v.InternalName : null;
							}
							// Falls back to the first grid item of a character type: CHARACTER,
							// VARCHAR or LONGVARCHAR.
							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								var item = parent.GridItems.FirstOrDefault(i =>
									i.DataType == eDBType.CHARACTER || i.DataType == eDBType.VARCHAR || i.DataType == eDBType.LONGVARCHAR);
								f.GridFieldName = item != null ? item.InternalName : null;
							}
						}
						// Also reached when the description preference found nothing, so a slot
						// that prefers both can end up with an image field.
						if (string.IsNullOrEmpty(f.GridFieldName) && layoutVariable.PreferImageAttribute)
						{
							if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable && parent.BaseTrn != null)
							{
								var trn = parent.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction;
								var trnIA = (Jalnora.Genexus.Common.Objects.Attribute)trn.Structure.Root.ImageAttribute;
								// A transaction without an image attribute skips straight to the
								// BITMAP fallback below.
								if (trnIA != null)
								{
									var att = parent.GridAttributes.FirstOrDefault(a => a.Attribute.EntityKey == trnIA.Key);
									f.GridFieldName = att != null ? att.InternalName : null;
								}
							}
							else if (parent.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && parent.BaseTrn != null)
							{
								var trn = parent.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction;
								var trnIA = (Jalnora.Genexus.Common.Objects.Attribute)trn.Structure.Root.ImageAttribute;
								if (trnIA != null)
								{
									var v = parent.GridVariables.FirstOrDefault(gv =>
										gv.BasedOn.BasedOn == BasedOnType.Attribute &&
										gv.BasedOn.ObjKey == trnIA.Key);
									f.GridFieldName = v != null ? v.InternalName : null;
								}
							}
							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								// Falls back to the first grid item whose type is BITMAP.
								var item = parent.GridItems.FirstOrDefault(i => i.DataType == eDBType.BITMAP);
								f.GridFieldName = item != null ? item.InternalName : null;
							}
						}
						// Tries, in order, an attribute whose domain is this domain, then a
						// variable based on the domain, then any grid item with the same data type
						// as the domain.
						if (string.IsNullOrEmpty(f.GridFieldName) && layoutVariable.PreferAttributesBasedOnDomain != null)
						{
							var domain = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
							if (domain != null)
							{
								var att = parent.GridAttributes.FirstOrDefault(a =>
									(a.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
								f.GridFieldName = att != null ? att.InternalName : null;
								if (string.IsNullOrEmpty(f.GridFieldName))
								{
									var v = parent.GridVariables.FirstOrDefault(gv =>
										gv.BasedOn.BasedOn == BasedOnType.Domain &&
										gv.BasedOn.ObjKey == layoutVariable.PreferAttributesBasedOnDomain.ObjKey);
									f.GridFieldName = v != null ? v.InternalName : null;
								}
								if (string.IsNullOrEmpty(f.GridFieldName))
								{
									var item = parent.GridItems.FirstOrDefault(i => i.DataType == domain.Type);
									f.GridFieldName = item != null ? item.InternalName : null;
								}
							}
						}
						// The node is added even when GridFieldName stays null, so every unclaimed
						// slot still gets a field node.
						AddNewChild(f);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			// Reads DynamicLayout without a null test; both callers check it before calling.
			var layout = DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model);
			// Returns null when the layout's root is not a LayoutDefinitionRootNode.
			// UpdateLayoutContent dereferences the result without checking for null.
			var layoutNode = (layout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>();
			return layoutNode;
		}

		/// <summary>
		/// The node itself fills the layout slot named "Remove". This is the same name that
		/// LayoutHasRemoveAction, ApplyTransformation and AddControlsToTransformationMap look up.
		/// </summary>
		public string LayoutSlotName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Remove";
			}
		}


		/// <summary>
		/// Uses the same id as GetGridAbstractWebForm, so both render paths name the grid control
		/// identically.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGridControlName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}

		/// <summary>
		/// These constant answers tell layout generation that there is no is-selected variable,
		/// that a grid is implemented, and that there is no row selection and no actions of its
		/// own.
		/// </summary>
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

		/// <summary>
		/// For example, InternalName "Summary1" gives "Summary1_UserRegion".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetUserRegionControlName()
		{
			return InternalName + "_UserRegion";
		}

		/// <summary>
		/// Built from the parent's name rather than this node's; for example, parent "Grid1" and
		/// layout "Cards" give "Grid1_SelectionSummary_Cards".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		/// <summary>
		/// No attributes are hidden, and slotsInWebForm is ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Uses the same filter as the hidden key columns in GetGridAbstractWebForm, so both render
		/// paths hide the same key variables. slotsInWebForm is ignored.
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
		/// Keeps children that have a non-empty slot name and appends this node last. Since its own
		/// slot is "Remove", this node is always included.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return
				from c in Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append((BaseDesignerNode)this).Cast<IDynamicLayoutContentNode>()
				select c;
		}

		/// <summary>
		/// Delegates to the parent grid, so auxiliary variables share the grid's naming.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		/// <summary>
		/// Always a new, empty dictionary; GetDynamicLayoutAbstractWebForm passes it on unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			return new Dictionary<string, string>();
		}

		/// <summary>
		/// These four getters return the current values of the matching Columns properties to
		/// layout generation.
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

		/// <summary>
		/// No data selector, unique setting or selector parameters are provided; each of these
		/// answers is null or false.
		/// </summary>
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
		/// Rewrites the "attribute" value of each XML node matched by the Remove action's XPath.
		/// For example, if the parent returns "RemoveVar", every match becomes "&amp;RemoveVar",
		/// the variable declared in the grid path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeActionNode != null)
			{
				foreach (System.Xml.XmlNode xmlNode in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
				{
					xmlNode.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		/// <summary>
		/// Makes no changes to the HTML form.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the layout action's own Action variable to the parent's remove variable, both with
		/// the "&amp;" prefix. Dictionary.Add throws if that key is already in the map.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var deleteAction =
				layoutNode.GetChildrenByType<DynamicLayoutActionNode>()
					.FirstOrDefault(a => a.InternalName == "Remove");
			if (deleteAction != null)
				variableNameMap.Add("&" + deleteAction.GetVariableNameFromId("Action"),
					"&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
		}

		/// <summary>
		/// Offers a single command, one CommandOpenLayout instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Produces load code only for layout rendering with a reference set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				if (DynamicLayout == null)
					return;
				// Fields not related to a grid field get an "&name.SetEmpty()" line, written even
				// if the UI elements lookup below fails.
				foreach (SelectionSummaryFieldNode sf in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
					sb.AppendLine("&" + sf.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				var uiELementsNode = GetUIElementsNode();
				if (uiELementsNode == null)
					return;
				// The Load event source is mapped through the layout root for this node.
				var parentParent = (LayoutDefinitionRootNode)uiELementsNode.FormDesignerPart.RootElement;
				string code = ((uiELementsNode.Parent as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode).GetMappedSource(parentParent.GetStandardEventNameSourceFromId("Load"), this));

				// Blank code adds nothing. Otherwise the code is wrapped between start and end
				// marker lines that carry the layout's name.
				if (!string.IsNullOrEmpty(code.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine($"//+ Code inherited form layout {DynamicLayout.GetName((KBModel)FormDesignerPart.Model)} start");
					sb.AppendLine(code);
					sb.AppendLine($"//- Code inherited form layout {DynamicLayout.GetName((KBModel)FormDesignerPart.Model)} end");
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
