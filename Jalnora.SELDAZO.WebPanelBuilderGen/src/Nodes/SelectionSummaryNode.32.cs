/*
 * Defines a designer node that shows a grid's selected rows as a summary, rendered either as a
 * plain grid or through a referenced web panel layout, as chosen by GridSummaryRender. Its
 * settings live in the node's property bag, and the designer consults IsVisibleProperty and
 * GetDefaultValue to decide which settings to show and how to fill them. GetAbstractWebForm sends
 * generation down the grid path or the layout path. UpdateLayoutContent creates field children for
 * the layout's variable slots, and the transformation and load-code methods connect the layout's
 * Remove action and Load event to the host grid. Most members call GetParent<BaseGridNode>() and
 * dereference the result, so the node must sit under a grid node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ManagesChildrenSet = true,
		ImageProperties = "GridSummaryRender")]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		#region IAbstractWebFormGenerator Members

		public string GetPagingMode()
		{
			return "OnePageAtATime";
		}

		public string GetScrollBar()
		{
			return "Grid";
		}

		/// <summary>
		/// Only DynamicLayout maps to the "SelectionSummary" icon; Grid and any other enum value
		/// fall through to "Columns".
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (GridSummaryRender)
				{
					case GridSummaryRender_Enum.DynamicLayout:
						return "SelectionSummary";
					case GridSummaryRender_Enum.Grid:
					default:
						return "Columns";
				}
			}
		}

		/// <summary>
		/// Returns false for every child, so this check never lets a field child be deleted on its
		/// own.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Each _Prop constant is the key into the property bag and has the same text as the
		/// property's nameof, which is why the DynamicLayout setter can write the version through
		/// nameof.
		/// </summary>
		private const string GridSummaryRender_Prop = "GridSummaryRender";
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>(GridSummaryRender_Prop); }
			set { SetPropertyValue(GridSummaryRender_Prop, value); }
		}

		private const string NoItemsSelectedCaption_Prop = "NoItemsSelectedCaption";
		/// <summary>
		/// The default comes from WebPanelDesignerSettings through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(OnAddOrRemoveNode))]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>(NoItemsSelectedCaption_Prop); }
			set { SetPropertyValue(NoItemsSelectedCaption_Prop, value); }
		}

		private const string AllItemsCaption_Prop = "AllItemsCaption";
		/// <summary>
		/// IsVisibleProperty shows this caption only when the parent grid's responsive layout
		/// object supports a selection-summary "all" tab or textblock.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(OnAddOrRemoveNode))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>(AllItemsCaption_Prop); }
			set { SetPropertyValue(AllItemsCaption_Prop, value); }
		}

		private const string SelectedItemsCaption_Prop = "SelectedItemsCaption";
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(OnAddOrRemoveNode))]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>(SelectedItemsCaption_Prop); }
			set { SetPropertyValue(SelectedItemsCaption_Prop, value); }
		}

		private const string RemoveItemActionClass_Prop = "RemoveItemActionClass";
		/// <summary>
		/// It is visible only in Grid mode, and its default is a ClassType named "Image_Action" in
		/// the current model.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver(nameof(OnAddOrRemoveNode))]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>(RemoveItemActionClass_Prop); }
			set { SetPropertyValue(RemoveItemActionClass_Prop, value); }
		}

		private const string DynamicLayout_Prop = "DynamicLayout";
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Weak)]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>(DynamicLayout_Prop); }
			// Every assignment, including setting the same reference again, resets the recorded
			// structure version to -1, so a number recorded for an earlier layout is not kept.
			set
			{
				SetPropertyValue(DynamicLayout_Prop, value);
				SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), -1);
			}
		}


		private const string LastDynamicLayoutStructureVersionNumber_Prop = "LastDynamicLayoutStructureVersionNumber";
		/// <summary>
		/// IsVisibleProperty always returns false for this property, so it stays hidden while still
		/// being stored.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>(LastDynamicLayoutStructureVersionNumber_Prop); }
			set { SetPropertyValue(LastDynamicLayoutStructureVersionNumber_Prop, value); }
		}

		private const string ColumnsExtraSmall_Prop = "ColumnsExtraSmall";
		/// <summary>
		/// The four column counts show only in DynamicLayout mode; their defaults are read from the
		/// layout's grid through GetColumnsForScreenSize and are 1 when nothing is found.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>(ColumnsExtraSmall_Prop); }
			set { SetPropertyValue(ColumnsExtraSmall_Prop, value); }
		}

		private const string ColumnsSmall_Prop = "ColumnsSmall";
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>(ColumnsSmall_Prop); }
			set { SetPropertyValue(ColumnsSmall_Prop, value); }
		}

		private const string ColumnsMedium_Prop = "ColumnsMedium";
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>(ColumnsMedium_Prop); }
			set { SetPropertyValue(ColumnsMedium_Prop, value); }
		}

		private const string ColumnsLarge_Prop = "ColumnsLarge";
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>(ColumnsLarge_Prop); }
			set { SetPropertyValue(ColumnsLarge_Prop, value); }
		}

		/// <summary>
		/// Grid mode shows RemoveItemActionClass, and DynamicLayout mode shows the layout reference
		/// and column counts. The caption cases look up the parent grid's layout object. Any
		/// property not listed is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			LayoutObject layoutObject = null;

			switch (propertyName)
			{
				case nameof(RemoveItemActionClass):
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case nameof(DynamicLayout):
				case nameof(ColumnsExtraSmall):
				case nameof(ColumnsSmall):
				case nameof(ColumnsMedium):
				case nameof(ColumnsLarge):
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case nameof(LastDynamicLayoutStructureVersionNumber):
					return false;
				case nameof(AllItemsCaption):
					// The parent grid and its ResponsiveLayoutObject are dereferenced directly, so
					// this case needs a parent BaseGridNode with a responsive layout set.
					layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
				case nameof(SelectedItemsCaption):
					layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
			}

			return true;
		}

		/// <summary>
		/// Returns true with a value for each listed property. For any other name it sets value to
		/// null and returns false, so the caller keeps its own default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(RemoveItemActionClass):
					value = new ClassType((KBModel)FormDesignerPart.Model, "Image_Action");
					return true;
				case nameof(AllItemsCaption):
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case nameof(SelectedItemsCaption):
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case nameof(NoItemsSelectedCaption):
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case nameof(ColumnsSmall):
					value = GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case nameof(ColumnsMedium):
					value = GetColumnsForScreenSize("multi_columns_md");
					return true;
				case nameof(ColumnsExtraSmall):
					value = GetColumnsForScreenSize("multi_columns_xs");
					return true;
				case nameof(ColumnsLarge):
					value = GetColumnsForScreenSize("multi_columns_lg");
					return true;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// Loads the layout's web form XML and reads the PATTERN_ELEMENT_CUSTOM_PROPERTIES
		/// attribute of the first grid element. That attribute is itself XML, so it is parsed to
		/// find the Property whose Name text equals propName and return its Value. For example, if
		/// it holds Name multi_columns_md with Value 3, ColumnsMedium defaults to 3.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			string rootXml = null;
			XmlAttribute nameValuePairsAttr = null;
			if (DynamicLayout != null)
			{
				WebFormPart layoutDesigner = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>();

				XmlDocument layout = new XmlDocument();
				// The layout's form is expected to contain a grid element, because the
				// SelectSingleNode result below is used without a check.
				layout.LoadXml(layoutDesigner.EditableContent);

				nameValuePairsAttr =
					layout.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

				if (nameValuePairsAttr != null)
				{
					rootXml = nameValuePairsAttr.Value;

					XmlDocument document = new XmlDocument();
					document.LoadXml(rootXml);
					XmlNode node =
						document.SelectSingleNode("//Property/Name[text()='" + propName + "']");

					if (node != null)
					{
						// The Value text must be an integer, since int.Parse throws on anything
						// else.
						return int.Parse(node.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}

			// This is reached when there is no layout reference, no custom-properties attribute or
			// no matching property name.
			return 1;
		}

		#endregion

		#region IAbstractWebForm members

		/// <summary>
		/// Any render value other than Grid or DynamicLayout produces no form and returns null.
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
		/// Uses the referenced web panel's FormDesignerPart root as a layout definition. It
		/// generates the grid from that layout, with this node as content, the host form's root
		/// WebFormNode and the transformation map, which is empty here. Returns null when no layout
		/// is referenced.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			if (DynamicLayout == null)
			{
				return null;
			}
			LayoutDefinitionRootNode dynamicLayoutContent =
				(LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> transformationMap = GetMethodNameTransformationMap(dynamicLayoutContent);
			return dynamicLayoutContent.GetGridAbstractWebForm(this, ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode, null, null, 0, null, false,
				transformationMap);
		}

		/// <summary>
		/// Builds the "SelectedItemsGrid" simple grid. Its first column is the remove-action
		/// variable styled with RemoveItemActionClass, followed by one column per field child. Each
		/// selected key that no field already shows then gets a hidden column.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();

			// A GridNode supplies its own theme as the definition code, and any other BaseGridNode
			// type uses "Grid_WorkWith".
			string selectedItemsDefinitionCode = gridNode is GridNode ? gridNode.Theme.ToString() : "Grid_WorkWith";
			sb.Append(WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), selectedItemsDefinitionCode));

			sb.Append(WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode node in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				node.AppendAbstractGridWebForm(sb, webFormPart);
			}
			// A key item is dropped when any field child's GetRelatedGridField returns that same
			// item, so a key shown by a field is not added twice.
			IEnumerator<IGridItem> enumeratorK = gridNode.GetSelectedKeyItems()
				.Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k))
				.GetEnumerator();

			try
			{
				while (enumeratorK.MoveNext())
				{
					IGridItem k = enumeratorK.Current;
					Dictionary<string, object> options = new Dictionary<string, object>();
					// ColVisible false keeps the key variable in the grid without showing it.
					options["ColVisible"] = false;

					sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, options));
				}
			}
			finally
			{
				enumeratorK.Dispose();
			}

			sb.Append(WebLayoutHelper.EndSimpleGrid());
			return sb.ToString();

		}

		#endregion

		#region Dynamic layout

		/// <summary>
		/// Grid mode always needs the remove-action variable. DynamicLayout mode needs it only if
		/// the layout defines a "Remove" action, and any other render value returns false.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid ||
				   (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		/// <summary>
		/// Searches the action children of the layout's UI elements node for one whose internal
		/// name is "Remove". Returns false when no layout is referenced.
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement)
					.GetChildByType<LayoutDefinitionUIElementsNode>()
					.GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set. For each layout variable slot that no
		/// field child covers yet, it creates a field and picks its grid field through a chain of
		/// preferences, each tried only while the name is still empty. Existing children are
		/// neither changed nor removed, so repeated calls add only the missing slots.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
				KBModel model = (KBModel)FormDesignerPart.Model;

				foreach (LayoutDefinitionVariableNode lv in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// Skips the slot when some field already uses its name. For example, with
					// fields for slots "Name" and "Photo" and layout variables Name, Photo and
					// Price, only Price gets a new field.
					if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != lv.InternalName))
					{
						continue;
					}

					SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, (FormDesignerPart)FormDesignerPart);
					field.LayoutSlotName = lv.InternalName;

					// First() throws if the grid has no selected key items, so a primary-key slot
					// needs at least one. Because the description branch is an else-if, primary
					// key and description are exclusive.
					if (lv.PreferPrimaryKey)
					{
						field.GridFieldName = gridNode.GetSelectedKeyItems().First().InternalName;
					}
					else if (lv.PreferDescriptionAttribute)
					{
						// With a base table, the grid column is the attribute whose key equals the
						// base transaction's description attribute. Without one, it is a grid
						// variable based on that attribute.
						if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (gridNode.BaseTrn != null)
							{
								Transaction trn = gridNode.BaseTrn.GetKBObject(model) as Transaction;
								Attribute trnDA = (Attribute)trn.Structure.Root.DescriptionAttribute;
								field.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key)?.InternalName;
							}
						}
						else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
						{
							Transaction trn = gridNode.BaseTrn.GetKBObject(model) as Transaction;
							Attribute trnDA = (Attribute)trn.Structure.Root.DescriptionAttribute;
							field.GridFieldName = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDA.Key)?.InternalName;
						}

						if (string.IsNullOrEmpty(field.GridFieldName))
						{
							// The fallback is the first grid item of CHARACTER, VARCHAR or
							// LONGVARCHAR type, or null if the grid has none.
							field.GridFieldName = gridNode.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER ||
																						  a.DataType == eDBType.VARCHAR ||
																						  a.DataType == eDBType.LONGVARCHAR)?.InternalName;
						}
					}

					// Image matching follows the description logic but checks that the transaction
					// has an image attribute before comparing keys.
					if (string.IsNullOrEmpty(field.GridFieldName) && lv.PreferImageAttribute)
					{
						if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (gridNode.BaseTrn != null)
							{
								Transaction trn = gridNode.BaseTrn.GetKBObject(model) as Transaction;
								Attribute trnIA = (Attribute)trn.Structure.Root.ImageAttribute;
								if (trnIA != null)
								{
									field.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key)?.InternalName;
								}
							}
						}
						else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
						{
							Transaction trn = gridNode.BaseTrn.GetKBObject(model) as Transaction;
							Attribute trnIA = (Attribute)trn.Structure.Root.ImageAttribute;
							if (trnIA != null)
							{
								field.GridFieldName = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnIA.Key)?.InternalName;
							}
						}

						if (string.IsNullOrEmpty(field.GridFieldName))
						{
							// The fallback is the first BITMAP grid item.
							field.GridFieldName = gridNode.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP)?.InternalName;
						}
					}

					// Domain matching tries, in order, a grid attribute whose domain is the
					// preferred one, a variable based on that domain, and any item whose data type
					// equals the domain's type.
					if (string.IsNullOrEmpty(field.GridFieldName) && lv.PreferAttributesBasedOnDomain != null)
					{
						Domain domain = lv.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (domain != null)
						{
							field.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain)?.InternalName;

							if (string.IsNullOrEmpty(field.GridFieldName))
							{
								field.GridFieldName = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain &&
																								 v.BasedOn.ObjKey == lv.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
							}

							if (string.IsNullOrEmpty(field.GridFieldName))
							{
								field.GridFieldName = gridNode.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
							}
						}
					}

					// The field is added even when no grid field was found, leaving GridFieldName
					// null or empty.
					AddNewChild(field);
				}
			}
		}

		/// <summary>
		/// Returns null if the layout's root is not a LayoutDefinitionRootNode. DynamicLayout
		/// itself must be non-null because GetKBObject is called on it.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return ((BaseDesignerNode)(((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode))?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		#endregion

		#region ILayoutContent members

		/// <summary>
		/// This node fills the layout's "Remove" slot itself, matching the action name that
		/// ApplyTransformation and AddControlsToTransformationMap look for.
		/// </summary>
		public string LayoutSlotName => "Remove";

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
			return InternalName + "_UserRegion";
		}

		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// For example, a parent named Grid1 and layout name Card give
			// "Grid1_SelectionSummary_Card".
			return ((BaseDesignerNode)Parent).InternalName + "_SelectionSummary_" + layoutName;
		}

		#endregion

		#region IDynamicLayoutContentNode Members

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Uses the same filter as the grid path, returning the summary variable name of each
		/// selected key that no field child shows.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k))
						.Select(k => k.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Returns the children that are content nodes with a non-empty slot name, then this node
		/// last, since it supplies the Remove slot.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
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

		public DataSelector GetDataSelector()
		{
			return null;
		}

		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		#endregion

		#region ApplyTransformation

		/// <summary>
		/// Finds the layout's "Remove" action and rewrites the attribute named "attribute" on each
		/// node matched by its XPath expression. The new value is "&amp;" plus the grid's
		/// SelectedItemRemoveAction variable, so the layout binds to the same variable the grid
		/// path creates.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeAction = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == "Remove");
			if (removeAction != null)
			{
				foreach (XmlNode attNode in xml.SelectNodes(removeAction.VariableXpathSearchExpression))
				{
					attNode.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the layout action's "Action" variable to the grid's SelectedItemRemoveAction
		/// variable. Dictionary.Add throws if that key is already in the map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode remove = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (remove != null)
			{
				variableNameMap.Add("&" + remove.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}
		#endregion

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		#endregion

		#region CS code

		/// <summary>
		/// Emits nothing in Grid mode. In DynamicLayout mode it writes a SetEmpty call for each
		/// field not tied to a grid field, then adds the layout's mapped Load event source.
		/// DynamicLayout must be set, because GetUIElementsNode dereferences it.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>()
															 .Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}

				string loadProcedureName;

				LayoutDefinitionUIElementsNode layoutNode = GetUIElementsNode();
				LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)((FormDesignerPart)layoutNode.FormDesignerPart).RootElement;
				loadProcedureName = (layoutNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRootNode.GetStandardEventNameSourceFromId("Load"), this);
				// Blank mapped source is skipped. Otherwise it is wrapped in start and end marker
				// comments that name the layout.
				if (!string.IsNullOrEmpty(loadProcedureName.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(loadProcedureName);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
				}

			}
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 21512;
		}

	}
}
