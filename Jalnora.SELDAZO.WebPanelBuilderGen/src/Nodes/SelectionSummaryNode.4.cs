/*
 * Backs a designer node under a grid that summarizes the rows a user has selected, either as a
 * plain grid or through a referenced dynamic-layout web panel chosen by GridSummaryRender.
 * Property visibility and default-value hooks tie the captions, the remove-action class and the
 * per-screen-size column counts to that render mode, to the parent grid's responsive layout object
 * and to the layout's own grid settings. GetAbstractWebForm branches on the mode: the grid path
 * writes a simple grid itself, while the layout path hands this node to the layout definition
 * root, which calls back into the layout-content, column and transformation members.
 * UpdateLayoutContent creates one child field node per unbound layout variable slot and picks a
 * grid field for it by the slot's preferences. The transformation hooks and
 * AppendSelectionSummaryGridLoadCode rewire the layout's Remove action onto the grid's
 * SelectedItemRemoveAction variable and pull in the layout's Load code.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Languages;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Components;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ObjectDesigner.Interop.NodeDefinitionAttribute("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet= true)]
    
    public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, ObjectDesigner.Commands.IGetCommands, ICanDeleteChildNode
    {
        /// <summary>
        /// Fixed answer, the same for every instance, whatever the node's properties are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetPagingMode()
        {
            return "OnePageAtATime";
        }

        /// <summary>
        /// Fixed answer, the same for every instance, whatever the node's properties are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetScrollBar()
        {
            return "Grid";
        }

        /// <summary>
        /// Only the DynamicLayout mode shows the selection-summary icon; Grid and any other enum
        /// value fall through to the columns icon.
        /// </summary>
        public override string ImageName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (GridSummaryRender == SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout)
                    return "SelectionSummary";
                return "Columns";
            }
        }

        /// <summary>
        /// Refuses deletion for every child passed in, so the answer does not depend on the child's
        /// type or state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanDeleteChild(BaseDesignerNode child)
        {
            return false;
        }

        #region Node properties

        /// <summary>
        /// Stored in the node's property bag; it decides the icon, which properties are visible,
        /// which branch GetAbstractWebForm takes and whether a delete-action variable is needed.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("GridSummaryRender", value);
            }
        }

        /// <summary>
        /// The default is resolved when nodes are added or removed, and GetDefaultValue takes it
        /// from the web panel designer settings.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<string>("NoItemsSelectedCaption");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("NoItemsSelectedCaption", value);
            }
        }

        /// <summary>
        /// Visibility is re-resolved on parent change because IsVisibleProperty depends on the
        /// parent grid's responsive layout object.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        public string AllItemsCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {

                return GetPropertyValue<string>("AllItemsCaption");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("AllItemsCaption", value);
            }
        }

        /// <summary>
        /// Same pattern as AllItemsCaption, except that IsVisibleProperty checks the layout
        /// object's selected-tab and selected-textblock support.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        public string SelectedItemsCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<string>("SelectedItemsCaption");

            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("SelectedItemsCaption", value);
            }
        }

        /// <summary>
        /// Shown only in Grid mode; the default is a ClassType named K2BT_RemoveSelectedItemAction,
        /// and GetGridAbstractWebForm uses its ToString as the class of the remove-action column.
        /// </summary>
        [NodePropertyDefinition, Category("Grid"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public ClassType RemoveItemActionClass
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("RemoveItemActionClass", value);
            }
        }

        /// <summary>
        /// A weak reference to a WebPanel whose FormDesignerPart root must be a
        /// LayoutDefinitionRootNode for the layout path, the content update and the load-code
        /// generation to work.
        /// </summary>
        [NodePropertyDefinition, KBObjectReferenceSettingsAttribute(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Weak), Category("DynamicLayout"), BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public KBObjectReference DynamicLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<KBObjectReference>("DynamicLayout");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("DynamicLayout", value);
                // Assigning any layout resets the stored structure version to -1, so a version
                // number recorded for the previous layout does not carry over to the new one.
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        /// <summary>
        /// IsVisibleProperty always hides this property; besides its own setter, it is changed by
        /// the DynamicLayout setter.
        /// </summary>
        [NodePropertyDefinition, Category("DynamicLayout"), BaseDesignerNodeVisibleResolver("")]
        public int LastDynamicLayoutStructureVersionNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value);
            }
        }

        /// <summary>
        /// Shown only in DynamicLayout mode; its default is re-resolved when DynamicLayout changes
        /// and is read from the layout's grid via GetColumnsForScreenSize("multi_columns_xs").
        /// </summary>
        [NodePropertyDefinition, Category("DynamicLayout"), BaseDesignerNodeDefaultValueResolverAttribute("DynamicLayout"), BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public int ColumnsExtraSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<int>("ColumnsExtraSmall");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("ColumnsExtraSmall", value);
            }
        }

        /// <summary>
        /// Same as ColumnsExtraSmall, with the default read from the layout's multi_columns_sm
        /// property.
        /// </summary>
        [NodePropertyDefinition, Category("DynamicLayout"), BaseDesignerNodeDefaultValueResolverAttribute("DynamicLayout"), BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public int ColumnsSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<int>("ColumnsSmall");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("ColumnsSmall", value);
            }
        }

        /// <summary>
        /// Same as ColumnsExtraSmall, with the default read from the layout's multi_columns_md
        /// property.
        /// </summary>
        [NodePropertyDefinition, Category("DynamicLayout"), BaseDesignerNodeDefaultValueResolverAttribute("DynamicLayout"), BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public int ColumnsMedium
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<int>("ColumnsMedium");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("ColumnsMedium", value);
            }
        }

        /// <summary>
        /// Same as ColumnsExtraSmall, with the default read from the layout's multi_columns_lg
        /// property.
        /// </summary>
        [NodePropertyDefinition, Category("DynamicLayout"), BaseDesignerNodeDefaultValueResolverAttribute("DynamicLayout"), BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public int ColumnsLarge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<int>("ColumnsLarge");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("ColumnsLarge", value);
            }
        }

        #endregion

        /// <summary>
        /// Any property name not listed below is visible. The two caption cases look up the parent
        /// grid's responsive layout object through LayoutObjectCache on every call, so they need a
        /// BaseGridNode ancestor with that object set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "AllItemsCaption":
                    // AllItemsCaption shows when the layout object offers either an "all" tab or
                    // an "all" textblock.
                    var layoutObject = LayoutObjectCache.GetLayoutObject(base.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                case "DynamicLayout":
                    // The four column counts and the layout reference matter only when the summary
                    // renders through a dynamic layout.
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
                case "SelectedItemsCaption":
                    var lo = LayoutObjectCache.GetLayoutObject(base.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    return lo.SupportsSelectionSummarySelectedTab || lo.SupportsSelectionSummarySelectedTextblock;
                case "RemoveItemActionClass":
                    // The remove-action class is used only by the grid rendering, so it is hidden
                    // in the layout mode.
                    return GridSummaryRender == GridSummaryRender_Enum.Grid;
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
            }
            // Reached for every name not matched above, including captions such as
            // NoItemsSelectedCaption, which has no case here.
            return true;
        }

        /// <summary>
        /// Returns true together with a value for the eight handled names, and false with a null
        /// value for any other name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "AllItemsCaption":
                    // The three captions are read from the WebPanelDesignerSettings of the current
                    // designer part on each call, so a change in the settings shows up the next
                    // time a default is resolved.
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
                    return true;
                case "SelectedItemsCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
                    return true;
                case "NoItemsSelectedCaption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
                    return true;
                case "RemoveItemActionClass":
                    value = new ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
                    return true;
                case "ColumnsExtraSmall":
                    // Each column count asks the referenced layout for its own screen-size key;
                    // for example, ColumnsMedium passes "multi_columns_md".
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
                    value = null;
                    return false;
            }
        }

        /// <summary>
        /// Reads a column count from the layout's web form. If DynamicLayout is null, the grid has
        /// no PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute or no property has the given name, the
        /// result is 1. For example, custom properties that hold Name multi_columns_md with Value 3
        /// give 3 for "multi_columns_md".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                string contents = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
                XmlDocument doc = new XmlDocument();
                // Parses the layout's editable web form. Non-XML content throws, and a document
                // without a grid element falls back to 1 column.
                doc.LoadXml(contents);
                // SelectSingleNode("//grid") takes the first grid element anywhere in the
                // document; the attribute's value is itself an XML string, which the next lines
                // parse separately.
                XmlAttribute att = doc.SelectSingleNode("//grid")?.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (att != null)
                {
                    XmlDocument xml = new XmlDocument();
                    xml.LoadXml(att.Value);
                    // The property is matched by the exact text of its Name element, and propName
                    // is placed straight into the XPath; only the four fixed keys from
                    // GetDefaultValue are passed here.
                    XmlNode node = xml.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                    if (node != null)
                    {
                        // The sibling Value element's text must be a plain integer, since
                        // int.Parse throws on anything else.
                        return int.Parse(node.ParentNode.SelectSingleNode("./Value").InnerText);
                    }
                }
            }
            return 1;
        }

        #region IAbstractFormGenerator Members

        /// <summary>
        /// Any enum value other than Grid and DynamicLayout gives a null form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            switch(GridSummaryRender)
            {
                case GridSummaryRender_Enum.Grid:
                    return GetGridAbstractWebForm(webFormPart);
                case GridSummaryRender_Enum.DynamicLayout:
                    return GetDynamicLayoutAbstractWebForm(webFormPart);
            }
            return null;
        }

        /// <summary>
        /// Needs DynamicLayout to be set and its form root to be a LayoutDefinitionRootNode,
        /// because the cast and the dereference do not check either. The root then builds the form,
        /// with this node passed as the generator and the panel's root WebFormNode as the host.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            var layoutNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
            // GetMethodNameTransformationMap always returns a new empty map for this node, so no
            // method names are renamed.
            var methodNameTransformationMap = GetMethodNameTransformationMap(layoutNode);
            return layoutNode.GetGridAbstractWebForm(this, base.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
        }

        /// <summary>
        /// Emits, in this order: the grid start, the remove-action variable column, one column per
        /// child field, hidden columns for the uncovered key items, then the grid end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            BaseGridNode gridNode = base.GetParent<BaseGridNode>();
            StringBuilder sb = new StringBuilder();

            // A GridNode uses its Theme as the grid type, and any other BaseGridNode gets
            // "Grid_WorkWith".
            string gridType = gridNode is GridNode ? gridNode.Theme.ToString() : "Grid_WorkWith";
            sb.Append(
                            Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(
                                    gridNode.GetControlNameFromId("SelectedItemsGrid")
                                    , gridType));

            // The remove-action column is a variable named through the parent grid's id mapping,
            // with RemoveItemActionClass as its class.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

            foreach (var child in base.GetChildrenByType<SelectionSummaryFieldNode>())
            {
                child.AppendAbstractGridWebForm(sb, webFormPart);
            }

            // Keeps the selected key items that no child field is related to. For example, with
            // keys A and B and one child bound to A, only B is appended as a hidden column. The
            // child list is re-enumerated for every key.
            var items = gridNode.GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(
                f => f.GetRelatedGridField() != k));
            foreach (var item in items)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                // Each uncovered key still gets a column so that its value is present in the grid,
                // but with ColVisible set to false.
                properties["ColVisible"] = false;

                sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(item.SelectionSummaryVariableName, (string)null, (string)null, (ControlInfo)null, properties));
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Grid mode always needs the variable; DynamicLayout mode needs it only when the layout
        /// defines an action named "Remove".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool RequiresDeleteActionVariable()
        {
            return GridSummaryRender == GridSummaryRender_Enum.Grid || 
                (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
        }

        /// <summary>
        /// Only the action nodes directly under the layout's UI elements node are searched, and the
        /// name must be exactly "Remove". A null DynamicLayout gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LayoutHasRemoveAction()
        {
            if (DynamicLayout != null)
            {
                var layoutNode = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
                return layoutNode.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
                    .Any(a => a.InternalName == "Remove");
            }

            return false;
        }

        /// <summary>
        /// Runs only in DynamicLayout mode with a layout set. It appends a child field node for
        /// each layout variable slot that no existing child occupies, and it never removes or
        /// rebinds existing children. It tries the slot preferences in order (primary key, then
        /// description, then image, then domain), and each later preference applies only while
        /// GridFieldName is still empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateLayoutContent()
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.DynamicLayout != null)
            {
                var grid = GetParent<BaseGridNode>();
                var uiElementsNode = this.GetUIElementsNode();
                KBModel model = FormDesignerPart.Model;

                foreach (var variableNode in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
                {
                    // The slot is skipped when some child's LayoutSlotName already equals the
                    // variable node's InternalName, which keeps repeated calls from duplicating
                    // fields.
                    if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != variableNode.InternalName))
                        continue;

                    var selectionSummaryField = new SelectionSummaryFieldNode(this, base.FormDesignerPart);
                    selectionSummaryField.LayoutSlotName = variableNode.InternalName;

                    if (variableNode.PreferPrimaryKey)
                    {
                        // Takes the first selected key item, so the grid must have at least one
                        // when a slot prefers the primary key.
                        selectionSummaryField.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
                    }
                    else if (variableNode.PreferDescriptionAttribute)
                    {
                        // With a base table, the grid attribute whose entity key equals the root
                        // level's description attribute of the base transaction is chosen.
                        if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (grid.BaseTrn != null)
                            {
                                var descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                                selectionSummaryField.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key)?.InternalName;
                            }
                        }
                        else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
                        {
                            // Without a base table, it looks for a grid variable that is based on
                            // that description attribute instead.
                            var descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
                            selectionSummaryField.GridFieldName = grid.GridVariables.FirstOrDefault(
                                v => v.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute &&
                                v.BasedOn.ObjKey == descriptionAttribute.Key)?.InternalName;
                        }

                        // Fallback: the first grid item of a character type (CHARACTER,
                        // LONGVARCHAR or VARCHAR), or null if there is none.
                        if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName))
                        {
                            selectionSummaryField.GridFieldName = grid.GridItems.FirstOrDefault(a =>
                                                    a.DataType == eDBType.CHARACTER ||
                                                    a.DataType == eDBType.LONGVARCHAR ||
                                                    a.DataType == eDBType.VARCHAR)?.InternalName;
                        }
                    }

                    // Also reached after a description preference that found nothing. The image
                    // lookup mirrors the description one but skips the search when the transaction
                    // has no image attribute.
                    if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName) && variableNode.PreferImageAttribute)
                    {
                        if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && grid.BaseTrn != null)
                        {
                            var imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                            if (imageAttribute != null)
                            {
                                selectionSummaryField.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key)?.InternalName;
                            }
                        }
                        else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
                        {
                            var imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
                            if (imageAttribute != null)
                            {
                                selectionSummaryField.GridFieldName = grid.GridVariables.FirstOrDefault(
                                    v => v.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute &&
                                    v.BasedOn.ObjKey == imageAttribute.Key)?.InternalName;
                            }
                        }

                        if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName))
                        {
                            // Fallback: the first grid item of type BITMAP.
                            selectionSummaryField.GridFieldName = grid.GridItems.FirstOrDefault(v => v.DataType == eDBType.BITMAP)?.InternalName;
                        }
                    }

                    // The domain preference is tried last. It takes a grid attribute based on that
                    // domain first, then a grid variable based on the same domain key, then any
                    // grid item whose data type equals the domain's type.
                    if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName) && variableNode.PreferAttributesBasedOnDomain != null)
                    {
                        var domain = variableNode.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
                        if (domain != null)
                        {
                            selectionSummaryField.GridFieldName = grid.GridAttributes.FirstOrDefault(
                                a => (a.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;

                            if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName))
                            {
                                selectionSummaryField.GridFieldName = grid.GridVariables.FirstOrDefault(
                                    v => v.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Domain &&
                                    v.BasedOn.ObjKey == variableNode.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
                            }

                            if (string.IsNullOrEmpty(selectionSummaryField.GridFieldName))
                            {
                                selectionSummaryField.GridFieldName = grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
                            }
                        }
                    }

                    // The child is added even when no preference matched, which leaves its
                    // GridFieldName null or empty.
                    int id = AddNewChild(selectionSummaryField);
                }
            }
        }

        #endregion

        #region ILayoutContent Members

        /// <summary>
        /// Gives null when the layout's form root is not a LayoutDefinitionRootNode, and it
        /// dereferences DynamicLayout without checking it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// The slot name "Remove" matches the action name the layout is searched for, and being
        /// non-empty lets GetContentNodes list this node.
        /// </summary>
        public string LayoutSlotName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Remove"; }
        }

        /// <summary>
        /// Uses the same "SelectedItemsGrid" id as the grid rendering, so the layout path and the
        /// grid path share one control name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGridControlName()
        {
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
        }

        /// <summary>
        /// This node declares no multirow selection variable, and the members below answer with
        /// fixed values: it implements a grid, without row selection or actions.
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
        /// For example, a node whose InternalName is "Summary" gets "Summary_UserRegion".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetUserRegionControlName()
        {
            return this.InternalName + "_UserRegion"; 
        }

        /// <summary>
        /// Built from the parent's name; for example, parent "Grid1" and layout "Card" give
        /// "Grid1_SelectionSummary_Card".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        /// <summary>
        /// No attribute is ever reported as invisible for this content.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Applies the same filter as the hidden grid columns and returns the
        /// SelectionSummaryVariableName of each selected key item that no child field covers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All(
                f => ((SelectionSummaryFieldNode)f).GetRelatedGridField() != k)).Select(k => k.SelectionSummaryVariableName);
        }

        /// <summary>
        /// The section name comes from the parent grid's id mapping, like the grid control name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetInvisibleControlsSectionName()
        {
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        #endregion

        #region IDynamicLayoutContentNode Members

        /// <summary>
        /// Lists the children that implement IDynamicLayoutContentNode and have a non-empty
        /// LayoutSlotName, then this node last; children with an empty slot name are left out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            return Children
                .Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
        }


        /// <summary>
        /// Auxiliary variable names are delegated to the parent grid, so they share its naming
        /// scheme.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            return this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
        }

        #endregion

        #region IDynamicLayoutBaseAbstractFormGenerator Members

        /// <summary>
        /// A new, empty dictionary on every call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// The four column getters return the stored properties, which default to the counts read
        /// from the layout.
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
        /// No data selector, uniqueness or selector parameters are supplied; the answers are null
        /// and false.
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
        public Jalnora.Genexus.Common.CustomTypes.UniqueType GetUnique()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetDataSelectorParameters()
        {
            return null;
        }

        /// <summary>
        /// Takes the first direct child named "Remove" and casts it to LayoutDefinitionActionNode;
        /// a child of another type with that name makes the cast throw. Every XML node matched by
        /// that action's XPath gets its "attribute" value replaced with "&amp;" plus the grid's
        /// SelectedItemRemoveAction variable name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
            if (removeActionNode != null)
            {
                foreach (XmlNode item in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
                {
                    item.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }
        }

        /// <summary>
        /// Maps the layout action's "Action" variable to the grid's SelectedItemRemoveAction
        /// variable, both with a leading "&amp;". Only DynamicLayoutActionNode children are
        /// searched here, and Dictionary.Add throws if that key is already in the map.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, 
            Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
            if(removeActionNode != null)
                variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), 
                    "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
        }

        #endregion

        #region IGetCommands Members

        /// <summary>
        /// Yields a single command each time it is enumerated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandOpenLayout();
        }

        #endregion

        /// <summary>
        /// Only emits code in DynamicLayout mode, and then it needs DynamicLayout to be set because
        /// GetUIElementsNode dereferences it. It first clears the "EmptyVariable" of each child
        /// field that is not related to a grid field, then appends the layout's Load event source
        /// mapped for this node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                foreach (var variableNode in GetChildrenByType<SelectionSummaryFieldNode>().Where((f) => !f.IsRelatedToGridField()))
                {
                    sb.AppendLine("&" + variableNode.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
                }

                var uiElementsNode = GetUIElementsNode();
                // The layout root is reached through the UI elements node's own designer part, not
                // through this node's part.
                var layoutNode = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;

                var cmText = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutNode.GetStandardEventNameSourceFromId("Load"), this);
                // Source that is blank after trimming is left out; otherwise it is wrapped in
                // start and end marker comments that carry the layout's name.
                if (!string.IsNullOrEmpty(cmText.Trim()))
                {
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(cmText);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
                }
            }
        }
        
        /// <summary>
        /// Fixed help page id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 21512;
        }
    }
}
