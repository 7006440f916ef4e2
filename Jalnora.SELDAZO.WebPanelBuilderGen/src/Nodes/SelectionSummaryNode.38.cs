/*
 * Models the selection-summary element that sits under a grid in the web panel designer, and
 * renders it in one of two ways chosen by GridSummaryRender. In Grid mode it writes a simple grid:
 * a remove-action variable column, one column per SelectionSummaryFieldNode child, and hidden
 * columns for selected key items that no field covers. In DynamicLayout mode it uses a referenced
 * layout object. UpdateLayoutContent creates field children for that layout's variable slots, and
 * the layout's root node renders the form through the IDynamicLayoutContentNode callbacks here.
 * Those callbacks supply names, column counts, the Remove-action variable mapping and inherited
 * Load code. Most members resolve the parent BaseGridNode through GetParent, so the node has to be
 * placed under a grid.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
    public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
    {
        #region Overrides
        /// <summary>
        /// Only the DynamicLayout render gets the "SelectionSummary" icon. Grid and any other value
        /// fall back to "Columns".
        /// </summary>
        public override string ImageName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                switch (GridSummaryRender)
                {
                    case GridSummaryRender_Enum.DynamicLayout:
                        return "SelectionSummary";
                    default:
                        return "Columns";
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 21512;
        }
        #endregion

        #region ICanDeleteChildNode
        /// <summary>
        /// Returns false for every child, whatever its type or render mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// This value decides which properties IsVisibleProperty shows, which branch
        /// GetAbstractWebForm takes, and whether UpdateLayoutContent and
        /// AppendSelectionSummaryGridLoadCode do anything at all.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
            set { this.SetPropertyValue("GridSummaryRender", value); }
        }

        /// <summary>
        /// When unset, the caption comes from the designer's WebPanelDesignerSettings through
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
            set { this.SetPropertyValue("NoItemsSelectedCaption", value); }
        }

        /// <summary>
        /// Shown only when the parent grid's responsive layout object supports an "all" tab or
        /// textblock (see IsVisibleProperty).
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string AllItemsCaption
        {
            get { return GetPropertyValue<string>("AllItemsCaption"); }
            set { this.SetPropertyValue("AllItemsCaption", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string SelectedItemsCaption
        {
            get { return GetPropertyValue<string>("SelectedItemsCaption"); }
            set { this.SetPropertyValue("SelectedItemsCaption", value); }
        }

        /// <summary>
        /// Used only by the Grid render, as the class of the SelectedItemRemoveAction column. It
        /// defaults to "Image_Action".
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType RemoveItemActionClass
        {
            get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
            set { this.SetPropertyValue("RemoveItemActionClass", value); }
        }

        /// <summary>
        /// Points to a web panel object whose FormDesignerPart root is read as a
        /// LayoutDefinitionRootNode by GetDynamicLayoutAbstractWebForm, LayoutHasRemoveAction and
        /// GetUIElementsNode.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel), DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1)]
        public Architecture.Common.Objects.KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("DynamicLayout"); }
            set
            {
                this.SetPropertyValue("DynamicLayout", value);
                // Changing the layout resets the recorded structure version to -1, so the number
                // kept for the previous layout isn't carried over to the new one.
                this.SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), -1);
            }
        }

        /// <summary>
        /// IsVisibleProperty hides this in every render mode. It only stores state next to
        /// DynamicLayout.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { this.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }


        #region Columns for responsive layout

        /// <summary>
        /// Defaults for the four column counts are read from the chosen layout's grid by
        /// GetColumnsForScreenSize. Each one falls back to 1 when that data is missing.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { this.SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { this.SetPropertyValue("ColumnsSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { this.SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { this.SetPropertyValue("ColumnsLarge", value); }
        }
        #endregion
        #endregion

        #region INodeIsVisibleProperty
        /// <summary>
        /// Properties not named below stay visible, including GridSummaryRender and
        /// NoItemsSelectedCaption.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "RemoveItemActionClass":
                    // The remove-action class matters only when the summary is rendered as a plain
                    // grid.
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;

                case "DynamicLayout":
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;

                case "LastDynamicLayoutStructureVersionNumber":
                    return false;

                case "SelectedItemsCaption":
                    {
                        // Both caption checks look up the parent grid's ResponsiveLayoutObject in
                        // LayoutObjectCache, so they need a BaseGridNode ancestor with a
                        // responsive layout set.
                        LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
                    }

                case "AllItemsCaption":
                    {
                        LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
                    }
            }
            return true;
        }
        #endregion

        #region INodeGetDefaultValue
        /// <summary>
        /// Returns true with a value for the known property names. Any other name yields null and
        /// false, so the caller keeps its own default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "NoItemsSelectedCaption":
                    // All three captions are read fresh from the designer settings on each call.
                    value = (object)((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).NoItemsSelectedCaption;
                    return true;

                case "SelectedItemsCaption":
                    value = (object)((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).SelectedItemsCaption;
                    return true;

                case "AllItemsCaption":
                    value = (object)((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AllItemsCaption;
                    return true;

                // Each screen size maps to a custom-property name in the layout's grid: lg, md, xs
                // and sm for Large, Medium, ExtraSmall and Small.
                case "ColumnsLarge":
                    value = (object)this.GetColumnsForScreenSize("multi_columns_lg");
                    return true;

                case "ColumnsMedium":
                    value = (object)this.GetColumnsForScreenSize("multi_columns_md");
                    return true;

                case "ColumnsExtraSmall":
                    value = (object)this.GetColumnsForScreenSize("multi_columns_xs");
                    return true;

                case "ColumnsSmall":
                    value = (object)this.GetColumnsForScreenSize("multi_columns_sm");
                    return true;

                case "RemoveItemActionClass":
                    // A new ClassType is built on each request, tied to the current model.
                    value = (object)new ClassType(this.FormDesignerPart.Model, "Image_Action");
                    return true;
            }
            value = (object)null;
            return false;
        }
        #endregion

        #region private
        /// <summary>
        /// Reads the layout web form's XML, takes the first grid element and parses its
        /// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document. It then finds the
        /// Property whose Name matches and parses its Value as an int. For example, with
        /// "multi_columns_md" and a Property holding Name multi_columns_md and Value 3, the result
        /// is 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetColumnsForScreenSize(string propName)
        {
            // With no layout chosen there is nothing to read, so every screen size gets a single
            // column.
            if (this.DynamicLayout == null)
                return 1;
            string objA = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent;
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(objA);
            XmlAttribute xmlAttribute = xmlDocument.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
            // A grid without custom properties also gives 1, the same as a missing layout.
            if (xmlAttribute == null)
                return 1;
            XmlDocument propertiesDocument = new XmlDocument();
            propertiesDocument.LoadXml(xmlAttribute.Value);
            // The property name is put straight into the XPath. Callers here only pass the four
            // fixed multi_columns_* names.
            XmlNode nameNode = propertiesDocument.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            if (nameNode == null)
                return 1;
            // The Value element is a sibling of the matched Name, so the search goes through the
            // Name's parent.
            return int.Parse(nameNode.ParentNode.SelectSingleNode("./Value").InnerText);
        }
        #endregion

        #region IAbstractWebFormGenerator
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // Render values other than Grid and DynamicLayout produce no form.
            switch (GridSummaryRender)
            {
                case GridSummaryRender_Enum.Grid:
                    return GetGridAbstractWebForm(webFormPart);
                case GridSummaryRender_Enum.DynamicLayout:
                    return GetDynamicLayoutAbstractWebForm(webFormPart);
                default:
                    return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDynamicLayoutAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // GetAbstractWebForm reaches here only for the DynamicLayout render. With no layout
            // chosen there is no form, so this returns null.
            if (this.DynamicLayout == null)
                return null;
            // The layout's designer root is cast directly, so the referenced object must carry a
            // LayoutDefinitionRootNode there. This node is passed as the content provider, so the
            // layout calls back into the IDynamicLayoutContentNode members below.
            LayoutDefinitionRootNode layoutNode = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            // GetMethodNameTransformationMap always returns an empty map here.
            Dictionary<string, string> map = this.GetMethodNameTransformationMap(layoutNode);
            return layoutNode.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, map);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // Builds the summary grid from the start marker to the end marker, appending the
            // columns in between in order.
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            StringBuilder stringBuilder = new StringBuilder();
            // A GridNode parent lends its theme. Any other BaseGridNode kind uses the fixed
            // "Grid_WorkWith" class.
            string gridClass = grid is GridNode ? grid.Theme.ToString() : "Grid_WorkWith";
            stringBuilder.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), gridClass));
            // The remove-action column uses the same SelectedItemRemoveAction variable that
            // ApplyTransformation and AddControlsToTransformationMap map for the DynamicLayout
            // render.
            stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));
            foreach (SelectionSummaryFieldNode child in this.GetChildrenByType<SelectionSummaryFieldNode>())
                child.AppendAbstractGridWebForm(stringBuilder, webFormPart);
            // Adds a hidden column for each selected key item that no field child points to. With
            // keys A and B and only a field related to A, B alone gets an invisible column.
            // GetInvisibleVariables applies the same filter.
            foreach (IGridItem selectedKeyItem in grid.GetSelectedKeyItems().Where<IGridItem>((Func<IGridItem, bool>)(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All<SelectionSummaryFieldNode>((Func<SelectionSummaryFieldNode, bool>)(f => !object.ReferenceEquals((object)f.GetRelatedGridField(), (object)k))))))
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                // ColVisible false keeps the column in the grid but not displayed.
                properties["ColVisible"] = (object)false;
                stringBuilder.AppendLine(WebLayoutHelper.SimpleGridVariable(selectedKeyItem.SelectionSummaryVariableName, (string)null, (string)null, (ControlInfo)null, properties));
            }
            stringBuilder.Append(WebLayoutHelper.EndSimpleGrid());
            return stringBuilder.ToString();
        }
        #endregion

        #region Internal
        /// <summary>
        /// The Grid render always needs the delete-action variable. DynamicLayout needs it only if
        /// the layout defines a Remove action, and other render values never need it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool RequiresDeleteActionVariable()
        {
            if (this.GridSummaryRender != GridSummaryRender_Enum.Grid)
                return this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.LayoutHasRemoveAction();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LayoutHasRemoveAction()
        {
            // Matches by the internal name "Remove" among the action nodes under the layout's UI
            // elements node.
            if (this.DynamicLayout != null)
                return ((BaseDesignerNode)(this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any<LayoutDefinitionActionNode>((Func<LayoutDefinitionActionNode, bool>)(a => a.InternalName == "Remove"));
            return false;
        }

        /// <summary>
        /// Only works in DynamicLayout mode with a layout chosen. For each layout variable slot
        /// that no existing field child fills, it creates one child and picks a grid field for it.
        /// Existing children are left alone, so repeated calls add only the slots still missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateLayoutContent()
        {
            if (this.GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || this.DynamicLayout == null)
                return;
            KBModel model = this.FormDesignerPart.Model;
            BaseGridNode parent = this.GetParent<BaseGridNode>();
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetUIElementsNode();
            foreach (LayoutDefinitionVariableNode layoutVariable in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // Skips slots that already have a field child with the same LayoutSlotName.
                if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutVariable.InternalName))
                    continue;

                SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, this.FormDesignerPart);
                f.LayoutSlotName = layoutVariable.InternalName;

                if (layoutVariable.PreferPrimaryKey)
                {
                    // Slots that prefer the primary key take the first of the grid's selected key
                    // items.
                    f.GridFieldName = parent.GetSelectedKeyItems().First().InternalName;
                }
                else if (layoutVariable.PreferDescriptionAttribute)
                {
                    // Looks for the base transaction's description attribute. A grid with a base
                    // table matches a grid attribute by entity key, and one without a base table
                    // matches a grid variable based on that attribute.
                    if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        if (parent.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(parent.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                            IGridAttributeNode gridAttributeNode = parent.GridAttributes.FirstOrDefault<IGridAttributeNode>(att => att.Attribute.EntityKey == descriptionAttribute.Key);
                            f.GridFieldName = gridAttributeNode == null ? (string)null : gridAttributeNode.InternalName;
                        }
                    }
                    else if (parent.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                    {
                        if (parent.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(parent.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                            IGridVariableNode gridVariableNode = parent.GridVariables.FirstOrDefault<IGridVariableNode>(variable => variable.BasedOn.BasedOn == (BasedOnType)2 && variable.BasedOn.ObjKey == descriptionAttribute.Key);
                            f.GridFieldName = gridVariableNode == null ? (string)null : gridVariableNode.InternalName;
                        }
                    }
                    // If nothing matched, the first grid item whose data type is one of three
                    // fixed types is used instead.
                    if (string.IsNullOrEmpty(f.GridFieldName))
                    {
                        IGridItem gridItem = parent.GridItems.FirstOrDefault<IGridItem>(a => a.DataType == (Jalnora.Genexus.Common.eDBType)5 || a.DataType == (Jalnora.Genexus.Common.eDBType)13 || a.DataType == (Jalnora.Genexus.Common.eDBType)8);
                        f.GridFieldName = gridItem == null ? (string)null : gridItem.InternalName;
                    }
                }

                // The image preference is tried only if the slot is still unfilled, so a slot
                // preferring both description and image keeps a description match.
                if (string.IsNullOrEmpty(f.GridFieldName) && layoutVariable.PreferImageAttribute)
                {
                    if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                    {
                        if (parent.BaseTrn != null)
                        {
                            // Same lookup as for the description, but on the transaction's image
                            // attribute. It is skipped when the transaction has none.
                            Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(parent.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                            if (imageAttribute != null)
                            {
                                IGridAttributeNode gridAttributeNode = parent.GridAttributes.FirstOrDefault<IGridAttributeNode>(att => att.Attribute.EntityKey == imageAttribute.Key);
                                f.GridFieldName = gridAttributeNode == null ? (string)null : gridAttributeNode.InternalName;
                            }
                        }
                    }
                    else if (parent.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                    {
                        if (parent.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(parent.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                            if (imageAttribute != null)
                            {
                                IGridVariableNode gridVariableNode = parent.GridVariables.FirstOrDefault<IGridVariableNode>(variable => variable.BasedOn.BasedOn == (BasedOnType)2 && variable.BasedOn.ObjKey == imageAttribute.Key);
                                f.GridFieldName = gridVariableNode == null ? (string)null : gridVariableNode.InternalName;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(f.GridFieldName))
                    {
                        // Falls back to the first grid item of a single fixed data type.
                        IGridItem gridItem = parent.GridItems.FirstOrDefault<IGridItem>(a => a.DataType == (Jalnora.Genexus.Common.eDBType)7);
                        f.GridFieldName = gridItem == null ? (string)null : gridItem.InternalName;
                    }
                }

                // Tries, in order: a grid attribute whose domain is the preferred domain, a grid
                // variable based on that domain, then any grid item with the same data type as the
                // domain.
                if (string.IsNullOrEmpty(f.GridFieldName) && layoutVariable.PreferAttributesBasedOnDomain != null)
                {
                    Jalnora.Genexus.Common.Objects.Domain domain = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Domain;
                    if (domain != null)
                    {
                        IGridAttributeNode gridAttributeNode = parent.GridAttributes.FirstOrDefault<IGridAttributeNode>(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
                        f.GridFieldName = gridAttributeNode == null ? (string)null : gridAttributeNode.InternalName;
                        if (string.IsNullOrEmpty(f.GridFieldName))
                        {
                            IGridVariableNode gridVariableNode = parent.GridVariables.FirstOrDefault<IGridVariableNode>(variable => variable.BasedOn.BasedOn == (BasedOnType)1 && variable.BasedOn.ObjKey == layoutVariable.PreferAttributesBasedOnDomain.ObjKey);
                            f.GridFieldName = gridVariableNode == null ? (string)null : gridVariableNode.InternalName;
                        }
                        if (string.IsNullOrEmpty(f.GridFieldName))
                        {
                            IGridItem gridItem = parent.GridItems.FirstOrDefault<IGridItem>(v => v.DataType == domain.Type);
                            f.GridFieldName = gridItem == null ? (string)null : gridItem.InternalName;
                        }
                    }
                }
                // The child is added even when no grid field was found. Its GridFieldName then
                // stays null or empty.
                this.AddNewChild((BaseDesignerNode)f);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            // Returns null when the layout's root isn't a LayoutDefinitionRootNode. Callers check
            // DynamicLayout for null before calling.
            return (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
        }
        #endregion

        #region ILayoutContent
        public string LayoutSlotName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get
            {
                // Fixed slot name "Remove", the same name used to find the layout's remove action
                // in LayoutHasRemoveAction, ApplyTransformation and
                // AddControlsToTransformationMap.
                return "Remove";
            }
        }
        #endregion

        #region IDynamicLayoutContentNode
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGridControlName()
        {
            // Uses the same "SelectedItemsGrid" id that GetGridAbstractWebForm uses for the grid
            // control.
            return (string)this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMultirowIsSelectedVariableName()
        {
            return (string)null;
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
            // For example, a node named "Summary" yields "Summary_UserRegion".
            return (string)(this.InternalName + "_UserRegion");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            // Uses the parent's name, so a parent "Grid1" with layout name "Card" gives
            // "Grid1_SelectionSummary_Card".
            return (string)(this.Parent.InternalName + "_SelectionSummary_" + layoutName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            return Enumerable.Empty<string>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            // Lists the selection-summary variable names of selected key items that no field child
            // relates to. It uses the same filter as the hidden columns in GetGridAbstractWebForm.
            return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where<IGridItem>((Func<IGridItem, bool>)(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All<SelectionSummaryFieldNode>((Func<SelectionSummaryFieldNode, bool>)(f => !object.ReferenceEquals((object)f.GetRelatedGridField(), (object)k))))).Select<IGridItem, string>((Func<IGridItem, string>)(k => k.SelectionSummaryVariableName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetInvisibleControlsSectionName()
        {
            return (string)this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            // Content children with a non-empty slot name come first, in child order, and this
            // node is appended last so that its "Remove" slot is included.
            return this.Children.Where<BaseDesignerNode>((Func<BaseDesignerNode, bool>)(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName))).Append((BaseDesignerNode)this).Cast<IDynamicLayoutContentNode>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            return (string)this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetMethodNameTransformationMap(
          LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            // A new, empty map is returned on each call.
            return new Dictionary<string, string>();
        }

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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyTransformation(
          XmlNode xml,
          LayoutDefinitionUIElementsNode layoutNode)
        {
            // The layout's UI element named "Remove" is cast to an action node. A layout without
            // one is left untouched.
            LayoutDefinitionActionNode actionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>((Func<BaseDesignerNode, bool>)(n => n.InternalName == "Remove"));
            if (actionNode == null)
                return;
            foreach (XmlNode xmlNode in xml.SelectNodes(actionNode.VariableXpathSearchExpression))
                xmlNode.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyTransformationToHtmlForm(
          XmlNode htmlForm,
          LayoutDefinitionUIElementsNode layoutNode)
        {
            // This content node has no HTML-form transformation. Any call throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddControlsToTransformationMap(
          LayoutDefinitionUIElementsNode layoutNode,
          Dictionary<string, string> controlNameMap,
          Dictionary<string, string> variableNameMap,
          Dictionary<string, string> varAsControlNameMap)
        {
            DynamicLayoutActionNode dynamicLayoutActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault<DynamicLayoutActionNode>((Func<DynamicLayoutActionNode, bool>)(a => a.InternalName == "Remove"));
            if (dynamicLayoutActionNode == null)
                return;
            // Maps the layout action's "Action" variable to the grid's SelectedItemRemoveAction
            // variable. Dictionary.Add throws ArgumentException if that key is already in the map.
            variableNameMap.Add("&" + dynamicLayoutActionNode.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
        }
        #endregion

        #region IGetCommands
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The only command offered opens the layout.
            yield return (IBaseDesignerNodeCommand)new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandOpenLayout();
        }
        #endregion

        #region Internal
        /// <summary>
        /// Writes Load-event code into sb for the DynamicLayout render: first a SetEmpty call for
        /// each field child not related to a grid field, then the layout's own Load source mapped
        /// through this node. The layout source is wrapped in marker comment lines that carry the
        /// layout name. Nothing is written in Grid mode or when no layout is chosen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (this.GridSummaryRender != GridSummaryRender_Enum.DynamicLayout || this.DynamicLayout == null)
                return;
            foreach (SelectionSummaryFieldNode field in this.GetChildrenByType<SelectionSummaryFieldNode>().Where<SelectionSummaryFieldNode>((Func<SelectionSummaryFieldNode, bool>)(f => !f.IsRelatedToGridField())))
                sb.AppendLine("&" + field.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetUIElementsNode();
            LayoutDefinitionRootNode layoutRoot = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
            // The layout's standard Load source is rewritten through GetMappedSource with this
            // node as the content, so slot names resolve against this summary.
            string dynamicLayoutLoadCode = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRoot.GetStandardEventNameSourceFromId("Load"), (ILayoutContent)this);
            // Source that is empty or only whitespace adds no marker lines at all.
            if (string.IsNullOrEmpty(dynamicLayoutLoadCode.Trim()))
                return;
            sb.AppendLine();
            sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", (object)this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
            sb.AppendLine(dynamicLayoutLoadCode);
            sb.AppendLine(string.Format("//- Code inherited form layout {0} end", (object)this.DynamicLayout.GetName(this.FormDesignerPart.Model)));
        }
        #endregion
    }
}
