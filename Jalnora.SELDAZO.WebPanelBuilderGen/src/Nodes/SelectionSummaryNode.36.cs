/*
 * Describes a grid's "selected items" summary as a designer node and turns it into abstract web
 * form markup in one of two ways, chosen by GridSummaryRender. In Grid mode it builds a simple
 * grid itself: a remove-action column, the columns of its SelectionSummaryFieldNode children, and
 * hidden columns for the parent grid's selected key items that no field shows. In DynamicLayout
 * mode it hands generation to the referenced web panel's LayoutDefinitionRootNode and acts as the
 * ILayoutContent that supplies names, column counts and transformations. The visibility and
 * default-value resolvers read the parent grid's layout object, the designer settings and the
 * referenced layout's web form XML. UpdateLayoutContent adds a field child for each layout
 * variable slot that has none, picking a grid field by the slot's preferences.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.InsertRule;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("SelectionSummary",
				false,
				"LanviRa.Resources.Icons, SelectionSummary",
				typeof(Icons),
				InternalNameVisible = false,
				ImageProperties = nameof(GridSummaryRender),
				ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Picks the node icon from the render mode: DynamicLayout shows the SelectionSummary icon,
		/// and any other value, Grid included, shows the Columns icon. The node attribute's
		/// ImageProperties names GridSummaryRender, the only property this getter reads.
		/// </summary>
		public override string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				{
					return nameof(Icons.SelectionSummary);
				}
				else
				{
					return nameof(Icons.Columns);
				}
			}
		}

		/// <summary>
		/// Returns false for every child, so this check never allows a child field node to be
		/// deleted; the node attribute declares ManagesChildrenSet, and children are added by
		/// UpdateLayoutContent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		#region Properties

		/// <summary>
		/// Chooses between Grid and DynamicLayout output; the icon, property visibility, web form
		/// generation, the delete-action check, layout content sync and load code generation all
		/// branch on it.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<GridSummaryRender_Enum>(nameof(GridSummaryRender)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(GridSummaryRender), value); }
		}

		/// <summary>
		/// Has no visibility resolver, so IsVisibleProperty's default branch always shows it; its
		/// default comes from WebPanelDesignerSettings through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(nameof(OnAddOrRemoveNode))]
		public string NoItemsSelectedCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>(nameof(NoItemsSelectedCaption)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(NoItemsSelectedCaption), value); }
		}

		/// <summary>
		/// Shown only when the parent grid's layout object supports an "all" tab or an "all"
		/// textblock; its default comes from the designer settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(OnParentChange))]
		[BaseDesignerNodeDefaultValueResolver(nameof(OnAddOrRemoveNode))]
		public string AllItemsCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>(nameof(AllItemsCaption)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(AllItemsCaption), value); }
		}

		/// <summary>
		/// Shown only when the parent grid's layout object supports a "selected" tab or textblock;
		/// its default comes from the designer settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(OnParentChange))]
		[BaseDesignerNodeDefaultValueResolver(nameof(OnAddOrRemoveNode))]
		public string SelectedItemsCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>(nameof(SelectedItemsCaption)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(SelectedItemsCaption), value); }
		}

		/// <summary>
		/// Shown only in Grid mode, where it becomes the class of the SelectedItemRemoveAction
		/// column; it defaults to the model's Image_Action class.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(OnAddOrRemoveNode))]
		[Category("Grid")]
		public ClassType RemoveItemActionClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ClassType>(nameof(RemoveItemActionClass)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(RemoveItemActionClass), value); }
		}


		/// <summary>
		/// Names the web panel used in DynamicLayout mode; code that reads it casts that panel's
		/// FormDesignerPart root to LayoutDefinitionRootNode. The four column-count properties name
		/// this property as their default-value resolver, so their defaults are read from this
		/// layout.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Regular)]
		[Category("DynamicLayout")]
		public KBObjectReference DynamicLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>(nameof(DynamicLayout)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue(nameof(DynamicLayout), value);
				// Reset LastDynamicLayoutStructureVersionNumber so that the UI Elements syncronization takes place again.
				SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), -1);
			}
		}

		/// <summary>
		/// Always hidden, because IsVisibleProperty returns false for it; the DynamicLayout setter
		/// writes -1 to it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>(nameof(LastDynamicLayoutStructureVersionNumber)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), value); }
		}

		/// <summary>
		/// Number of columns on extra-small screens in DynamicLayout mode; the default is the
		/// layout's multi_columns_xs custom property, or 1 when that is not found.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		public int ColumnsExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>(nameof(ColumnsExtraSmall)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(ColumnsExtraSmall), value); }
		}

		/// <summary>
		/// Same as ColumnsExtraSmall but read from multi_columns_sm.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		public int ColumnsSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>(nameof(ColumnsSmall)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(ColumnsSmall), value); }
		}

		/// <summary>
		/// Same as ColumnsExtraSmall but read from multi_columns_md.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		public int ColumnsMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>(nameof(ColumnsMedium)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(ColumnsMedium), value); }
		}

		/// <summary>
		/// Same as ColumnsExtraSmall but read from multi_columns_lg.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
		[BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
		public int ColumnsLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>(nameof(ColumnsLarge)); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue(nameof(ColumnsLarge), value); }
		}

		#endregion

		#region Visible resolver

		/// <summary>
		/// Decides which properties the designer shows: layout and column settings only in
		/// DynamicLayout mode, the remove-action class only in Grid mode, and the two tab captions
		/// according to what the parent grid's responsive layout supports.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(DynamicLayout):
				case nameof(ColumnsExtraSmall):
				case nameof(ColumnsSmall):
				case nameof(ColumnsMedium):
				case nameof(ColumnsLarge):
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case nameof(RemoveItemActionClass):
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case nameof(LastDynamicLayoutStructureVersionNumber):
					return false;
				case nameof(AllItemsCaption):
				{
					// Fetches the parent grid's responsive layout object from the cache for this
					// model; the caption stays visible if either the tab or the textblock variant
					// is supported, and is hidden only when both are unsupported.
					LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)this.FormDesignerPart.Model);
					if (layoutObject.SupportsSelectionSummaryAllTab)
						return true;
					else
						return layoutObject.SupportsSelectionSummaryAllTextblock;
				}
				case nameof(SelectedItemsCaption):
				{
					LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)this.FormDesignerPart.Model);
					if (layoutObject.SupportsSelectionSummarySelectedTab)
						return true;
					else
						return layoutObject.SupportsSelectionSummarySelectedTextblock;
				}
				// Every other property, such as GridSummaryRender and NoItemsSelectedCaption, is
				// always visible.
				default:
					return true;
			}
		}

		#endregion

		#region Default value resolver

		/// <summary>
		/// Supplies defaults for eight properties and returns true for each of them; for any other
		/// name it returns false with a null value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(NoItemsSelectedCaption):
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case nameof(AllItemsCaption):
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case nameof(SelectedItemsCaption):
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				case nameof(RemoveItemActionClass):
					// A new ClassType bound to the current model, naming the Image_Action class.
					value = new ClassType((KBModel)this.FormDesignerPart.Model, "Image_Action");
					return true;
				case nameof(ColumnsExtraSmall):
					// Each screen size maps to its own custom property name: xs, sm, md and lg.
					value = this.GetColumnsForScreenSize("multi_columns_xs");
					return true;
				case nameof(ColumnsSmall):
					value = this.GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case nameof(ColumnsMedium):
					value = this.GetColumnsForScreenSize("multi_columns_md");
					return true;
				case nameof(ColumnsLarge):
					value = this.GetColumnsForScreenSize("multi_columns_lg");
					return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Reads a column count from the referenced layout. It parses the layout's web form
		/// EditableContent as XML, takes the first grid element's PATTERN_ELEMENT_CUSTOM_PROPERTIES
		/// attribute, parses that value as a second XML document, and looks for the Property whose
		/// Name equals propName. For example, with
		/// &lt;Property&gt;&lt;Name&gt;multi_columns_md&lt;/Name&gt;&lt;Value&gt;3&lt;/Value&gt;&lt;/Property&gt;
		/// the call for "multi_columns_md" returns 3.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetColumnsForScreenSize(string propName)
		{
			if (this.DynamicLayout != null)
			{
				WebFormPart webFormPart = this.DynamicLayout.GetKBObject((KBModel)this.FormDesignerPart.Model).Parts.Get<WebFormPart>();
				string editableContent = webFormPart.EditableContent;

				XmlDocument webFormDoc = new XmlDocument();
				webFormDoc.LoadXml(editableContent);

				// Takes the first grid element anywhere in the web form document.
				XmlAttribute customPropertiesAttribute = webFormDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customPropertiesAttribute != null)
				{
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.LoadXml(customPropertiesAttribute.Value);

					// propName is placed inside the XPath literal; the callers in this class pass
					// only fixed names.
					XmlNode propertyNameNode = xmlDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (propertyNameNode != null)
					{
						XmlNode valueNode = propertyNameNode.ParentNode.SelectSingleNode("./Value");
						// Int32.Parse throws a FormatException when the Value text is not an
						// integer.
						return Int32.Parse(valueNode.InnerText);
					}
				}
			}

			// Returned when no layout is set, the attribute is absent, or no Property has that
			// name.
			return 1;
		}

		#endregion

		#region Commands

		/// <summary>
		/// Offers a single command, CommandOpenLayout.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		#endregion

		#region IAbstractWebFormGenerator

		/// <summary>
		/// Dispatches on the render mode; any value other than Grid or DynamicLayout yields null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			switch (GridSummaryRender)
			{
				case GridSummaryRender_Enum.Grid:
					return this.GetGridAbstractWebForm(webFormPart);
				case GridSummaryRender_Enum.DynamicLayout:
					return this.GetDynamicLayoutAbstractWebForm(webFormPart);
			}

			return null;
		}

		/// <summary>
		/// Requires DynamicLayout to be set, since the reference is used without a check. It passes
		/// this node as the layout content together with the current web form root node and an
		/// empty transformation map, because GetMethodNameTransformationMap here always returns an
		/// empty dictionary.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutDefRoot = (LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject((KBModel)this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> transformationMap = this.GetMethodNameTransformationMap(layoutDefRoot);

			return layoutDefRoot.GetGridAbstractWebForm(this,
													 this.FormDesignerPart.RootElement as WebFormNode,
													 null,
													 null,
													 0,
													 null,
													 false,
													 transformationMap);
		}

		/// <summary>
		/// Builds the Grid-mode markup in a fixed order: begin the grid, add the remove-action
		/// variable column, add each field's columns, add the hidden key columns, then end the
		/// grid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();

			StringBuilder abstractForm = new StringBuilder();

			string gridTheme;
			// Only a GridNode parent supplies its own theme; any other BaseGridNode gets
			// Grid_WorkWith.
			if (parentGrid is GridNode)
				gridTheme = parentGrid.Theme.ToString();
			else
				gridTheme = "Grid_WorkWith";
			abstractForm.Append(WebLayoutHelper.BeginSimpleGrid(parentGrid.GetControlNameFromId("SelectedItemsGrid"), gridTheme));

			// The remove-action column is named from the parent grid's ids, so every summary under
			// the same grid uses the same variable name; RequiresDeleteActionVariable reports when
			// that variable is needed.
			abstractForm.Append(WebLayoutHelper.SimpleGridVariable(parentGrid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode field in this.GetChildrenByType<SelectionSummaryFieldNode>())
			{
				field.AppendAbstractGridWebForm(abstractForm, webFormPart);
			}

			// Key items that are not shown by any field are added as hidden columns
			foreach (IGridItem item in parentGrid.GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> invisibleControlProperties = new Dictionary<string, object>();
				// ColVisible set to false keeps the key value in the grid row without displaying
				// it.
				invisibleControlProperties["ColVisible"] = false;
				abstractForm.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, null, null, null, invisibleControlProperties));
			}
			abstractForm.Append(WebLayoutHelper.EndSimpleGrid());

			return abstractForm.ToString();
		}

		/// <summary>
		/// Grid mode always emits the remove-action column; DynamicLayout mode needs the variable
		/// only when the layout defines an action named Remove.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid ||
					(GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		/// <summary>
		/// Looks for an action named Remove among the layout's UI elements and returns false when
		/// no layout is referenced.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool LayoutHasRemoveAction()
		{
			if (this.DynamicLayout != null)
			{
				LayoutDefinitionRootNode layoutDefRoot = (LayoutDefinitionRootNode)((WebPanel)this.DynamicLayout.GetKBObject((KBModel)this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
				return layoutDefRoot.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Runs only in DynamicLayout mode with a layout set. Each layout variable slot without a
		/// field child gets a new field, whose grid field is chosen in order: primary key, then
		/// description attribute, then image attribute, then preferred domain. A later preference
		/// is tried only while GridFieldName is still empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || this.DynamicLayout == null)
				return;

			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			var uiElementsNode = GetUIElementsNode();
			var model = (KBModel)this.FormDesignerPart.Model;

			foreach (var dynamicLayoutVariableNode in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// Slots that are already assigned keep their field
				if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != dynamicLayoutVariableNode.InternalName))
					continue;

				// The new field is created with this node as its parent but is attached only by
				// AddNewChild at the end of the loop body.
				var columnValue = new SelectionSummaryFieldNode(this, (FormDesignerPart)this.FormDesignerPart);
				columnValue.LayoutSlotName = dynamicLayoutVariableNode.InternalName;

				if (dynamicLayoutVariableNode.PreferPrimaryKey)
				{
					// Takes the first selected key item; First throws InvalidOperationException
					// when the parent grid has no selected keys.
					columnValue.GridFieldName = parentGrid.GetSelectedKeyItems().First().InternalName;
				}
				else if (dynamicLayoutVariableNode.PreferDescriptionAttribute)
				{
					// A grid with a base table is searched by its attribute's entity key, while a
					// grid without one is searched for a variable based on that attribute.
					if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (parentGrid.BaseTrn != null)
						{
							var descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)GetBaseTransactionRoot(parentGrid, model).DescriptionAttribute;
							if (descriptionAttribute != null)
								columnValue.GridFieldName = parentGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key)?.InternalName;
						}
					}
					else if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (parentGrid.BaseTrn != null)
						{
							var descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)GetBaseTransactionRoot(parentGrid, model).DescriptionAttribute;
							if (descriptionAttribute != null)
								columnValue.GridFieldName = parentGrid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == BasedOnType.Attribute && var.BasedOn.ObjKey == descriptionAttribute.Key)?.InternalName;
						}
					}

					// Fallback is the first grid item of character, varchar or longvarchar type.
					if (string.IsNullOrEmpty(columnValue.GridFieldName))
						columnValue.GridFieldName = parentGrid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR)?.InternalName;
				}

				// Also runs after a description preference that found nothing, because only an
				// empty GridFieldName is tested, not which preference came first.
				if (string.IsNullOrEmpty(columnValue.GridFieldName) && dynamicLayoutVariableNode.PreferImageAttribute)
				{
					if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (parentGrid.BaseTrn != null)
						{
							var imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)GetBaseTransactionRoot(parentGrid, model).ImageAttribute;
							if (imageAttribute != null)
								columnValue.GridFieldName = parentGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key)?.InternalName;
						}
					}
					else if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (parentGrid.BaseTrn != null)
						{
							var imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)GetBaseTransactionRoot(parentGrid, model).ImageAttribute;
							if (imageAttribute != null)
								columnValue.GridFieldName = parentGrid.GridVariables.FirstOrDefault(var => var.BasedOn.BasedOn == BasedOnType.Attribute && var.BasedOn.ObjKey == imageAttribute.Key)?.InternalName;
						}
					}

					// Fallback is the first grid item of bitmap type.
					if (string.IsNullOrEmpty(columnValue.GridFieldName))
						columnValue.GridFieldName = parentGrid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP)?.InternalName;
				}

				// Otherwise, look for a grid field related to the preferred domain
				if (string.IsNullOrEmpty(columnValue.GridFieldName) && dynamicLayoutVariableNode.PreferAttributesBasedOnDomain != null)
				{
					// Resolves the preferred domain in the model; if it is not a Domain, the slot
					// keeps whatever was found earlier.
					var domain = dynamicLayoutVariableNode.PreferAttributesBasedOnDomain.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Domain;
					if (domain != null)
					{
						// Three tries in order: a grid attribute based on the domain, then a grid
						// variable based on the domain, then any grid item whose data type equals
						// the domain's type.
						columnValue.GridFieldName = parentGrid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
						columnValue.GridFieldName = !string.IsNullOrEmpty(columnValue.GridFieldName)
							? columnValue.GridFieldName
							: parentGrid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == dynamicLayoutVariableNode.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
						columnValue.GridFieldName = !string.IsNullOrEmpty(columnValue.GridFieldName)
							? columnValue.GridFieldName
							: parentGrid.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
					}
				}

				// The field is added even when no grid field was found, leaving its GridFieldName
				// null or empty.
				this.AddNewChild(columnValue);
			}
		}

		/// <summary>
		/// Callers check BaseTrn for null before calling; the result is the root level of the base
		/// transaction's structure.
		/// </summary>
		private TransactionLevel GetBaseTransactionRoot(BaseGridNode parentGrid, KBModel model)
		{
			return (parentGrid.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root;
		}

		/// <summary>
		/// Returns null when the layout's root is not a LayoutDefinitionRootNode; DynamicLayout
		/// must be set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			LayoutDefinitionRootNode layoutDefRoot = this.DynamicLayout.GetKBObject((KBModel)this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			return layoutDefRoot?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// Adds load-event code only in DynamicLayout mode. It first empties the EmptyVariable of
		/// each field not related to a grid field, then appends the layout's Load source, mapped
		/// for this node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout)
				return;

			foreach (SelectionSummaryFieldNode field in this.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
			{
				sb.AppendLine("&" + field.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
			}

			LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
			// The root is taken from the UI elements node's own designer part, which is the layout
			// panel.
			LayoutDefinitionRootNode layoutDefRoot = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
			string loadCode = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefRoot.GetStandardEventNameSourceFromId("Load"), this);

			// A Load source made only of whitespace emits nothing; otherwise the code is wrapped
			// in start and end comment lines carrying the layout name.
			if (!string.IsNullOrEmpty(loadCode.Trim()))
			{
				string layoutName = this.DynamicLayout.GetName((KBModel)this.FormDesignerPart.Model);
				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutName));
				sb.AppendLine(loadCode);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutName));
			}
		}

		#endregion

		#region ILayoutContent

		/// <summary>
		/// This node fills the slot named Remove, the same name used to find the layout's remove
		/// action in ApplyTransformation and AddControlsToTransformationMap.
		/// </summary>
		public string LayoutSlotName => "Remove";

		/// <summary>
		/// Uses the same SelectedItemsGrid control name as the Grid-mode markup.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGridControlName()
		{
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}

		/// <summary>
		/// Has no multirow selected-flag variable, which matches HasRowSelection returning false.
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
		/// For example, an internal name of Summary1 gives Summary1_UserRegion.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetUserRegionControlName()
		{
			return this.InternalName + "_UserRegion";
		}

		/// <summary>
		/// Built from the parent grid's internal name; a parent Grid1 and layout Cards give
		/// Grid1_SelectionSummary_Cards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		/// <summary>
		/// Never hides attributes; the slot list is ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Hides the variables of selected keys that no field shows, by the same filter as the
		/// hidden columns in Grid mode; the slot list is ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(k => k.SelectionSummaryVariableName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetInvisibleControlsSectionName()
		{
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Returns the children that have a non-empty slot name, followed by this node last, which
		/// fills the Remove slot.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return this.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName)).Cast<IDynamicLayoutContentNode>().Append(this);
		}

		/// <summary>
		/// Delegates to the parent grid, so auxiliary variables follow the grid's naming.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		/// <summary>
		/// An empty map means no method names are renamed when the layout is applied.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			return new Dictionary<string, string>();
		}

		/// <summary>
		/// The four column getters return the property values, which are the stored values or their
		/// resolved defaults.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsExtraSmall()
		{
			return this.ColumnsExtraSmall;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsSmall()
		{
			return this.ColumnsSmall;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsMedium()
		{
			return this.ColumnsMedium;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColumnsLarge()
		{
			return this.ColumnsLarge;
		}

		/// <summary>
		/// Finds the layout's Remove action among the layout node's children, each cast to
		/// BaseDesignerNode, and points every XML node matched by its variable XPath at the parent
		/// grid's SelectedItemRemoveAction variable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == "Remove");
			if (removeActionNode != null)
			{
				var xmlNodes = xml.SelectNodes(removeActionNode.VariableXpathSearchExpression);
				foreach (XmlNode attNode in xmlNodes)
				{
					// The "attribute" value becomes the variable name prefixed with an ampersand.
					attNode.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		/// <summary>
		/// Always throws NotSupportedException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the Remove action's Action variable to the grid's SelectedItemRemoveAction
		/// variable; Dictionary.Add throws ArgumentException if that key is already present.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode dynamicLayoutActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (dynamicLayoutActionNode != null)
				variableNameMap.Add("&" + dynamicLayoutActionNode.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
		}

		#endregion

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
