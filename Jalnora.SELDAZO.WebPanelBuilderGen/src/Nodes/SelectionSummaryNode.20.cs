/*
 * Describes the summary of rows selected in an enclosing grid, drawn either as a plain grid or
 * through a separate layout web panel chosen in DynamicLayout. GridSummaryRender picks between the
 * two modes and also decides which properties show, which icon the node gets and which web form is
 * generated. In grid mode GetGridAbstractWebForm writes a simple grid with a remove-action column,
 * one column per child field node and hidden columns for selected keys that no child covers. In
 * layout mode UpdateLayoutContent first creates a child field for each variable slot in the layout
 * and picks a grid field for it. The layout root then generates the form with this node as its
 * content source, while ApplyTransformation and AddControlsToTransformationMap rebind the layout's
 * Remove action to the grid's remove variable.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Xml;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{		
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), ManagesChildrenSet=true, InternalNameVisible=false, ImageProperties="GridSummaryRender")]	
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Fixed value with no property behind it: the summary always pages one page at a time.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetPagingMode()
		{
			return "OnePageAtATime";
		}

		/// <summary>
		/// Fixed value with no property behind it: always reports the Grid scroll-bar mode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetScrollBar()
		{
			return "Grid"; 
		}

		public override string ImageName
		{
			// Picks the tree icon from the render mode: DynamicLayout shows the SelectionSummary
			// image, and every other mode, Grid included, shows Columns.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				GridSummaryRender_Enum gridSummaryRender = GridSummaryRender;
				if (gridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
					return "SelectionSummary";
				return "Columns";
			}
		}


		/// <summary>
		/// Returns false for every child, so no field node under the summary can be deleted through
		/// this check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanDeleteChild(BaseDesignerNode child)
		{ 
			return false; 
		}

		/// <summary>
		/// Render mode read by IsVisibleProperty, GetAbstractWebForm, RequiresDeleteActionVariable,
		/// UpdateLayoutContent and AppendSelectionSummaryGridLoadCode; changing it switches both
		/// which properties show and which web form is built.
		/// </summary>
		[NodePropertyDefinition()]
		public GridSummaryRender_Enum GridSummaryRender
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// Has no literal default: GetDefaultValue takes it from the web panel designer settings.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]		
		public string NoItemsSelectedCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Shown only when the enclosing grid's responsive layout supports an all-items tab or
		/// textblock; its default also comes from the designer settings.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("AllItemsCaption", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string SelectedItemsCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("SelectedItemsCaption", value); }
		}
		
		/// <summary>
		/// Class given to the remove-action column in grid mode; it is visible only when
		/// GridSummaryRender is Grid, and GetDefaultValue builds a fresh default on each request.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("RemoveItemActionClass", value); }
		}

		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences=Udm.Framework.References.ReferenceType.Hard)]		
		public KBObjectReference DynamicLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				// Every assignment, even of the same layout or of null, also resets the stored
				// structure version number to -1, so the two values always change together.
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Never shown in the property grid, since IsVisibleProperty returns false for it; the
		/// DynamicLayout setter resets it to -1.
		/// </summary>
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition()]
		public int LastDynamicLayoutStructureVersionNumber
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}
		
		/// <summary>
		/// Columns per row for the extra-small size; its default is read from the layout's
		/// multi_columns_xs custom property by GetColumnsForScreenSize and is 1 when no layout is
		/// set.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[NodePropertyDefinition()]
		[Category("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ColumnsExtraSmall", value); }
		}
	
		/// <summary>
		/// Same as ColumnsExtraSmall, but its default comes from the multi_columns_sm custom
		/// property.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[NodePropertyDefinition()]
		[Category("DynamicLayout")]
		public int ColumnsSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ColumnsSmall", value); }
		}

		/// <summary>
		/// Same as ColumnsExtraSmall, but its default comes from the multi_columns_md custom
		/// property.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[NodePropertyDefinition()]
		[Category("DynamicLayout")]
		public int ColumnsMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ColumnsMedium", value); }
		}
		
		/// <summary>
		/// Same as ColumnsExtraSmall, but its default comes from the multi_columns_lg custom
		/// property.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]	
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]	
		[Category("DynamicLayout")]
		public int ColumnsLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ColumnsLarge", value); }
		}		

		/// <summary>
		/// Answers by property name, and any name not listed falls through to true. The two caption
		/// cases look up the enclosing grid's responsive layout object in LayoutObjectCache, so
		/// they need a BaseGridNode parent that has a responsive layout set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			LayoutObject enclosingLayout = null;
			switch (propertyName)
			{
				case "AllItemsCaption":
					enclosingLayout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return enclosingLayout.SupportsSelectionSummaryAllTab || enclosingLayout.SupportsSelectionSummaryAllTextblock;
				case "SelectedItemsCaption":
					enclosingLayout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return enclosingLayout.SupportsSelectionSummarySelectedTab || enclosingLayout.SupportsSelectionSummarySelectedTextblock;
				case "RemoveItemActionClass":
					// The remove class only matters when the summary is drawn as a plain grid.
					return this.GridSummaryRender == GridSummaryRender_Enum.Grid;
				// The layout reference and its four column counts are shown only in layout mode.
				case "DynamicLayout":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
			}
			return true;			
		}

		/// <summary>
		/// For each property whose default this node supplies, fills value and returns true; for
		/// any other name, value is null and the result is false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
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
					// A new ClassType is built on each call, bound to the form part's model.
					value = new ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;
				// All four column defaults depend on the chosen layout; when DynamicLayout is
				// null, each of them is 1.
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
		/// Reads a column count from the layout web panel. It loads that panel's web form XML and
		/// takes the PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute of its first grid element. That
		/// attribute is parsed as a second XML document, and the method returns the Value beside
		/// the Property whose Name equals propName. For example, a Property with Name
		/// multi_columns_md and Value 3 gives ColumnsMedium a default of 3. With no layout, no
		/// attribute or no matching property, the result is 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetColumnsForScreenSize(string propName)
		{
            if (DynamicLayout != null)
            {
                //Get LayoutReference columns
                string layoutReferenceContents = (string)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<Genexus.Common.Parts.WebFormPart>().EditableContent;
                XmlDocument layoutRefDoc = new XmlDocument();
                layoutRefDoc.LoadXml(layoutReferenceContents);

                // The //grid path takes the first grid element in document order, at any depth in
                // the form.
                XmlAttribute filterAttrlayoutRef = layoutRefDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (filterAttrlayoutRef != null)
                {
                    string filterDetailLayoutRef = (string)filterAttrlayoutRef.Value;
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(filterDetailLayoutRef);
                    XmlNode node = doc.SelectSingleNode("//Property/Name[text()='" + propName + "']");

                    // A Value that isn't a plain integer makes int.Parse throw; the fallback of 1
                    // covers only missing entries.
                    if (node != null)
                        return int.Parse((node.ParentNode.SelectSingleNode("./Value").InnerText));
                }
            }
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Dispatches on the render mode; any mode other than Grid or DynamicLayout yields
			// null.
			GridSummaryRender_Enum gridSummaryRender = this.GridSummaryRender;
            if (gridSummaryRender == GridSummaryRender_Enum.Grid)
				return this.GetGridAbstractWebForm(webFormPart);
            else if (gridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
                return this.GetDynamicLayoutAbstractWebForm(webFormPart);
            return null;
		}

        /// <summary>
        /// Loads the layout web panel's designer root and lets it build the grid form, passing this
        /// node as the content provider together with the parent form's root. The method-name map
        /// passed along is empty, because GetMethodNameTransformationMap returns a new empty
        /// dictionary. DynamicLayout must be set and must point to a web panel whose root is a
        /// LayoutDefinitionRootNode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            LayoutDefinitionRootNode layoutDefinitionRoot = ((DynamicLayout.GetKBObject(FormDesignerPart.Model) as WebPanel).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode);
            Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRoot);
            return layoutDefinitionRoot.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
        }
		
		/// <summary>
		/// Builds the plain-grid form in a fixed order: grid start, remove-action variable, each
		/// child field's column, hidden key columns, grid end.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode enclosingGrid = this.GetParent<BaseGridNode>();
			StringBuilder builder = new StringBuilder();

			// Only a GridNode parent supplies its own theme; any other BaseGridNode gets
			// Grid_WorkWith.
			string theme = enclosingGrid is GridNode ? enclosingGrid.Theme.ToString() : "Grid_WorkWith";
			// The control name uses the id SelectedItemsGrid, the same id that GetGridControlName
			// resolves, so the two names agree.
			builder.Append(WebLayoutHelper.BeginSimpleGrid(enclosingGrid.GetControlNameFromId("SelectedItemsGrid"), theme));

			builder.Append(WebLayoutHelper.SimpleGridVariable(enclosingGrid.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));

			foreach (var selectedItem in base.GetChildrenByType<SelectionSummaryFieldNode>())
			{
				selectedItem.AppendAbstractGridWebForm(builder, webFormPart);
			}

			// Keeps the enclosing grid's selected key items that no child field is related to.
			// With keys A and B and one child whose related grid field is A, only B stays and gets
			// a hidden column. GetInvisibleVariables applies the same filter, so the two must
			// change together.
			IEnumerable<IGridItem> relatedItems = enclosingGrid.GetSelectedKeyItems()
				.Where(k => base.GetChildrenByType<SelectionSummaryFieldNode>().All(f => !(f.GetRelatedGridField() == k)));

			foreach (IGridItem item in relatedItems)
			{
				var workWithParams = new Dictionary<string, object>();
				// ColVisible false puts the key variable in the grid as a hidden column.
				workWithParams["ColVisible"] = false;

				builder.AppendLine(WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, null, null, null, workWithParams));
			}

			builder.Append(WebLayoutHelper.EndSimpleGrid()); 

			return builder.ToString();
		}

		/// <summary>
		/// True in grid mode; in layout mode true only when the layout declares an action named
		/// Remove; otherwise false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid ||
				(GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.LayoutHasRemoveAction());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool LayoutHasRemoveAction()
		{
			// Searches the action nodes under the layout's UI elements node for the internal name
			// Remove, the same name returned by LayoutSlotName and looked up in
			// ApplyTransformation and AddControlsToTransformationMap.
			return DynamicLayout != null && (DynamicLayout.GetKBObject(FormDesignerPart.Model) as WebPanel).Parts.Get<FormDesignerPart>().
				RootElement.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
		}
				
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdateLayoutContent()
		{
			// Runs only in layout mode with a layout set. For each variable slot in the layout
			// that no child covers yet, it adds one SelectionSummaryFieldNode and picks a grid
			// field for it. Existing children are kept.
			if (GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || DynamicLayout == null)
				return;

			BaseGridNode grid = this.GetParent<BaseGridNode>();
			LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
			KBModel model = FormDesignerPart.Model;

            foreach (LayoutDefinitionVariableNode uiElement in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // Skips a slot as soon as any child already carries its name, which keeps one
                // field per slot when this method is called again.
                if (!base.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.LayoutSlotName != uiElement.InternalName))
                    continue;

                SelectionSummaryFieldNode selectionSummaryField = new SelectionSummaryFieldNode(this, FormDesignerPart);

                selectionSummaryField.LayoutSlotName = uiElement.InternalName;

                // Preferences are tried in this order: primary key, then description attribute,
                // then image attribute, then domain. Each later step runs only while GridFieldName
                // is still empty.
                if (uiElement.PreferPrimaryKey)
                {
                    // First throws when the grid has no selected key items, so the key preference
                    // needs at least one.
                    selectionSummaryField.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
                }

                else if (uiElement.PreferDescriptionAttribute)
                {
                    // With a base table, the description attribute is matched by entity key among
                    // the grid attributes; without one, it is matched among the grid variables
                    // based on that attribute.
                    if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        if (grid.BaseTrn != null)
                        {
                            Genexus.Common.Objects.Attribute descriptionAttribute = (Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                            IGridAttributeNode gridAttribute = grid.GridAttributes.FirstOrDefault(att => descriptionAttribute != null && att.Attribute.EntityKey == descriptionAttribute.Key);
                            selectionSummaryField.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
                        }
                    }
                    else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                    {
                        if (grid.BaseTrn != null)
                        {
                            Genexus.Common.Objects.Attribute descriptionAttribute = (Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                            IGridVariableNode gridVar = grid.GridVariables.FirstOrDefault(v => ((BasedOnReference)v.BasedOn).BasedOn == BasedOnType.Attribute
                                && descriptionAttribute != null && ((BasedOnReference)v.BasedOn).ObjKey == descriptionAttribute.Key);
                            selectionSummaryField.GridFieldName = gridVar != null ? gridVar.InternalName : null;
                        }
                    }

                    // Fallback: the first grid item of type CHARACTER, VARCHAR or LONGVARCHAR, or
                    // null if there is none.
                    if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName))
                        selectionSummaryField.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR)?.InternalName;
                }

                // Also reached when the description step found nothing, because in that case
                // GridFieldName is left empty.
                if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName) && uiElement.PreferImageAttribute)
                {
                    if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        if (grid.BaseTrn != null)
                        {
                            Genexus.Common.Objects.Attribute imageAttribute = (Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                            if (imageAttribute != null)
                            {
                                IGridAttributeNode gridAttribute = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key);
                                selectionSummaryField.GridFieldName = gridAttribute != null ? gridAttribute.InternalName : null;
                            }
                        }
                    }
                    else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                    {
                        if (grid.BaseTrn != null)
                        {
                            Genexus.Common.Objects.Attribute imageAttribute = (Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                            if (imageAttribute != null)
                            {
                                IGridVariableNode gridVar = grid.GridVariables.FirstOrDefault(v => ((BasedOnReference)v.BasedOn).BasedOn == BasedOnType.Attribute
                                    && ((BasedOnReference)v.BasedOn).ObjKey == imageAttribute.Key);
                                selectionSummaryField.GridFieldName = gridVar != null ? gridVar.InternalName : null;
                            }
                        }
                    }

                    // Fallback: the first grid item of type BITMAP.
                    if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName))
                        selectionSummaryField.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP)?.InternalName;
                }

                // Domain matching goes through three steps. First it looks for a grid attribute
                // whose attribute is based on the domain, then a grid variable based on the same
                // domain. Last, it takes any grid item with the domain's data type.
                if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName) && uiElement.PreferAttributesBasedOnDomain != null)
                {
                    Domain domain = uiElement.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
                    if (domain != null)
                    {
                        selectionSummaryField.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
                        selectionSummaryField.GridFieldName = string.IsNullOrEmpty(selectionSummaryField.GridFieldName)
                            ? grid.GridVariables.FirstOrDefault(v => ((BasedOnReference)v.BasedOn).BasedOn == BasedOnType.Domain
                                && ((BasedOnReference)v.BasedOn).ObjKey == uiElement.PreferAttributesBasedOnDomain.ObjKey)?.InternalName
                            : selectionSummaryField.GridFieldName;
                        selectionSummaryField.GridFieldName = string.IsNullOrEmpty(selectionSummaryField.GridFieldName)
                            ? grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName
                            : selectionSummaryField.GridFieldName;
                    }
                }
                // The field is added even when no preference found a grid field, which leaves
                // GridFieldName null or empty.
                AddNewChild(selectionSummaryField);
            }
            
        }
			
		/// <summary>
		/// Returns the UI elements node of the layout's designer root, or null when that root is
		/// not a LayoutDefinitionRootNode; DynamicLayout must not be null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return ((DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement)
				as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// This node fills the layout slot named Remove, which matches the action name looked up
		/// elsewhere in this class.
		/// </summary>
		public string LayoutSlotName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return "Remove"; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGridControlName()
		{
			// Resolves the same SelectedItemsGrid id used when the plain grid is written.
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

		/// <summary>
		/// Rows of the summary itself report no selection, and HasActions likewise returns false.
		/// </summary>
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
			// For an InternalName of Summary1, the result is Summary1_UserRegion.
			return this.InternalName + "_UserRegion";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			// Built from the parent's name, not this node's: a parent named Grid1 and a layout
			// named Card give Grid1_SelectionSummary_Card.
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			// No attribute is hidden, and the slots argument is not read.
			return Enumerable.Empty<string>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			// Names of the selection summary variables for selected keys that no child field
			// covers; this is the same filter as in GetGridAbstractWebForm, so the names match its
			// hidden columns.
			return base.GetParent<BaseGridNode>().GetSelectedKeyItems()
				.Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => !(f.GetRelatedGridField() == k)))
				.Select(item => item.SelectionSummaryVariableName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetInvisibleControlsSectionName()
		{
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Children that implement IDynamicLayoutContentNode and have a non-empty slot name,
			// followed by this node itself, which supplies the Remove slot.
			return Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Cast<IDynamicLayoutContentNode>().Append(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			// Returns a new empty map on every call, so no method names are renamed.
			return new Dictionary<string, string>();
		}

		/// <summary>
		/// The four column getters pass the properties on, so the defaults from
		/// GetColumnsForScreenSize apply to them too.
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
		/// No data selector, unique setting or selector parameters are supplied: these four members
		/// return null or false.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Sets the attribute value of every XML node found by the Remove action's search
			// expression to the grid's remove-action variable, prefixed with &. Does nothing when
			// the layout has no child named Remove.
			LayoutDefinitionActionNode removeAction = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeAction == null)
				return;

			var removeActions = xml.SelectNodes(removeAction.VariableXpathSearchExpression);

			foreach (XmlNode actionnode in removeActions)
			{
				actionnode.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
			}
		}

		/// <summary>
		/// Leaves the HTML form unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// Maps the layout Remove action's variable to the grid's remove-action variable, both
			// with the & prefix. Dictionary.Add throws if that key is already in variableNameMap,
			// so a map can take this entry only once.
			DynamicLayoutActionNode removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if(removeAction != null)
				variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"),
					"&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Yields a single CommandOpenLayout.
			yield return new CommandOpenLayout();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			// In layout mode, appends a SetEmpty call for each child field not related to a grid
			// field. It then appends the layout's Load event source mapped to this node, wrapped
			// in start and end lines that name the layout. If the mapped source is blank, the
			// SetEmpty lines are still written but the markers are not.
			if (this.GridSummaryRender != GridSummaryRender_Enum.DynamicLayout)
				return;

			foreach (var field in base.GetChildrenByType<SelectionSummaryFieldNode>().Where(f=>!f.IsRelatedToGridField()))
			{
				sb.AppendLine("&" + field.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
			}
			LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
			LayoutDefinitionRootNode layroot = uiElementsNode.FormDesignerPart.RootElement as LayoutDefinitionRootNode;
			// GetMappedSource is called on the UI elements node's parent, while the event source
			// id comes from the root of that node's own form part.
			string loadCode = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layroot.GetStandardEventNameSourceFromId("Load"), this);
			if (string.IsNullOrEmpty(loadCode.Trim()))
				return;

			sb.AppendLine();
			sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
			sb.AppendLine(loadCode);
			sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 21512;
		}
	}

}
