/*
 * Describes a summary of the rows selected in a parent grid node, shown either as a simple grid or
 * through the layout of a referenced web panel, depending on GridSummaryRender. Its properties
 * live in the node's property bag, and IsVisibleProperty and GetDefaultValue decide which of them
 * the designer shows and what each starts with. GetAbstractWebForm and
 * AppendSelectionSummaryGridLoadCode produce the form markup and load code for the chosen mode.
 * UpdateLayoutContent fills the layout's variable slots with SelectionSummaryFieldNode children.
 * The dynamic-layout members supply control and variable names and bind the layout's "Remove"
 * action to the grid's SelectedItemRemoveAction variable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers.Attributes;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Css;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender")]
    public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands
    {
        /// <summary>
        /// The icon follows the render mode: DynamicLayout gives "SelectionSummary", and every
        /// other value, Grid included, gives "Columns".
        /// </summary>
        public override String ImageName
        {
            get
            {
                return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout ? "SelectionSummary" : "Columns";
            }

        }

        /// <summary>
        /// Selects how the summary is rendered. GetAbstractWebForm handles only Grid and
        /// DynamicLayout and returns null for any other value.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
            set { this.SetPropertyValue("GridSummaryRender", value); }
        }

        /// <summary>
        /// With no stored value, GetDefaultValue takes this caption from the web panel designer
        /// settings.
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
        /// textblock (see IsVisibleProperty). The default comes from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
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
        /// Visible only in Grid mode, with "Image_Action" as its default class.
        /// GetGridAbstractWebForm uses it as the class of the remove-action variable column.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public ClassType RemoveItemActionClass
        {
            get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
            set { this.SetPropertyValue("RemoveItemActionClass", value); }
        }

        /// <summary>
        /// Weak reference to the web panel whose layout defines the summary in DynamicLayout mode.
        /// It is visible only in that mode.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Weak)]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
            set
            {
                this.SetPropertyValue("DynamicLayout", value);
                // Changing the layout resets the stored structure version to -1, so the number
                // recorded for the previous layout is not kept.
                this.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }


        /// <summary>
        /// IsVisibleProperty always hides this property, so it only holds state.
        /// </summary>
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
            set { this.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
        }

        /// <summary>
        /// Column count for one screen size. With no stored value, it is read from the referenced
        /// layout's grid custom properties by GetColumnsForScreenSize, and falls back to 1.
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

        /// <summary>
        /// Properties not listed here are visible. The caption cases dereference
        /// GetParent&lt;BaseGridNode&gt;() directly, so they need a grid ancestor, and they look up
        /// that grid's layout object on every call.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;

                case "RemoveItemActionClass":
                    return this.GridSummaryRender == GridSummaryRender_Enum.Grid;

                case "SelectedItemsCaption":
                    // Visible if the layout object supports either a selected tab or a selected
                    // textblock.
                    var layoutObjV1 = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                    return layoutObjV1.SupportsSelectionSummarySelectedTab || layoutObjV1.SupportsSelectionSummarySelectedTextblock;

                case "AllItemsCaption":
                    var layoutObjV2 = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                    return layoutObjV2.SupportsSelectionSummaryAllTab || layoutObjV2.SupportsSelectionSummaryAllTextblock;

                case "DynamicLayout":
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
            }

            return true;
        }

        /// <summary>
        /// Returns true with a value for the properties it knows. For any other name it returns
        /// false with null, and the caller's own default applies.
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
                    // A new ClassType is built on each call, bound to this part's model.
                    value = new ClassType(this.FormDesignerPart.Model, "Image_Action");
                    return true;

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

                default:
                    break;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Loads the referenced object's WebFormPart EditableContent as XML and takes the first
        /// grid element. That element's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second
        /// XML document, which is searched for the Property whose Name equals propName; the sibling
        /// Value is then parsed. For example, Name "multi_columns_md" with Value "3" gives
        /// ColumnsMedium a default of 3. With no layout, no such attribute or no matching property,
        /// the result is 1.
        /// </summary>
        private Int32 GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                var source = DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
                var layoutGridDoc = new XmlDocument();
                layoutGridDoc.LoadXml(source);
                var grid = layoutGridDoc.SelectSingleNode("//grid");

                var sAttCol = grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (sAttCol == null)
                {
                    return 1;
                }

                var xmlcol = new XmlDocument();
                xmlcol.LoadXml(sAttCol.Value);

                // propName is concatenated into the XPath. It only ever receives the four fixed
                // literals passed from GetDefaultValue.
                var scols = xmlcol.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                if (scols == null)
                {
                    return 1;
                }

                return int.Parse(scols.ParentNode.SelectSingleNode("./Value").InnerText);
                    
            }

            return 1;
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Dispatches on the render mode, so changing GridSummaryRender switches the whole
            // generated form.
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
        /// Returns null when no layout is set. Otherwise it casts the referenced object to
        /// WebPanel, takes its designer root as a LayoutDefinitionRootNode and delegates to it.
        /// This node is passed as the content provider along with this part's root WebFormNode, and
        /// the method-name map is always empty.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            if (DynamicLayout == null)
                return null;
            var dynamicLayoutRootNode = (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as WebPanel).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
            var nameMap = GetMethodNameTransformationMap(dynamicLayoutRootNode);
            return dynamicLayoutRootNode.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, nameMap);
        }

        /// <summary>
        /// Starts a simple grid named from the parent's "SelectedItemsGrid" id. Its theme is the
        /// parent's Theme when the parent is a GridNode, otherwise "Grid_WorkWith". The first
        /// column is the remove-action variable; each field child then appends its own column.
        /// </summary>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            var grid = GetParent<BaseGridNode>();
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), grid is GridNode ? grid.Theme.ToString() : "Grid_WorkWith"));
            sb.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

            foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>())
            {
                f.AppendAbstractGridWebForm(sb, webFormPart);
            }

            // Selected key items not already shown by a field child become hidden columns, so
            // every key ends up as a column. For example, with keys A and B and a field bound to
            // A, only B gets a hidden column. GetInvisibleVariables applies the same filter, so
            // the two must change together.
            var selectedKeys = grid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k));
            foreach (var k in selectedKeys)
            {
                var dictionary = new Dictionary<string, object>();
                dictionary["ColVisible"] = false;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, (string) null, (string) null, (ControlInfo) null, dictionary));
            }
            sb.Append(WebLayoutHelper.EndSimpleGrid());

            return sb.ToString();
        }

        /// <summary>
        /// The remove-action variable is always needed in Grid mode. In DynamicLayout mode it is
        /// needed only when the layout declares an action named "Remove".
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
        }

        private bool LayoutHasRemoveAction()
        {
            if (DynamicLayout != null)
            {
                // Walks the layout's UI elements node and tests whether any action node's
                // InternalName is exactly "Remove".
                return (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as WebPanel).Parts.Get<FormDesignerPart>().RootElement
                    .GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
            }

            return false;
        }

        /// <summary>
        /// Acts only in DynamicLayout mode with a layout set. Each layout variable slot gets a new
        /// field child unless one already uses that slot name, so calling this again adds only
        /// slots that are still unfilled.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
            {
                var parent = GetParent<BaseGridNode>();
                var layoutContent = this.GetUIElementsNode();
                var model = this.FormDesignerPart.Model;

                foreach (LayoutDefinitionVariableNode layoutVar in layoutContent.GetChildrenByType<LayoutDefinitionVariableNode>())
                {
                    // Skips the slot when any existing field child already has this
                    // LayoutSlotName.
                    if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutVar.InternalName))
                        continue;

                    var sumField = new SelectionSummaryFieldNode(this, this.FormDesignerPart);
                    sumField.LayoutSlotName = layoutVar.InternalName;

                    // Grid fields are tried in priority order: primary key, description attribute,
                    // image attribute, domain. Each later step runs only while GridFieldName is
                    // still empty, and the field is added even if nothing matched.
                    if (layoutVar.PreferPrimaryKey)
                    {
                        // Takes the first of the parent's selected key items.
                        sumField.GridFieldName = parent.GetSelectedKeyItems().First().InternalName;
                    }
                    else if (layoutVar.PreferDescriptionAttribute)
                    {
                        if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (parent.BaseTrn != null)
                            {
                                // The description attribute of the base transaction's root level
                                // is matched differently by grid type. WithBaseTable grids match
                                // grid attributes by entity key, and AutowiredLoad grids match
                                // variables based on that attribute.
                                var trnDescriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)((parent.BaseTrn.GetKBObject(model) as Transaction).Structure.Root as TransactionLevel).DescriptionAttribute;
                                sumField.GridFieldName = parent.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDescriptionAttribute.Key)?.InternalName;
                            }
                        }
                        else if (parent.GridType == BaseGridNode.GridType_Enum.AutowiredLoad)
                        {
                            if (parent.BaseTrn != null)
                            {
                                var trnDescriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)((parent.BaseTrn.GetKBObject(model) as Transaction).Structure.Root as TransactionLevel).DescriptionAttribute;
                                sumField.GridFieldName = parent.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDescriptionAttribute.Key)?.InternalName;
                            }
                        }

                        // Fallback within the description preference only: the first grid item
                        // whose type is DATE, DATETIME or DATETIME_USEC.
                        if (string.IsNullOrEmpty(sumField.GridFieldName))
                            sumField.GridFieldName = parent.GridItems.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.DATE || a.DataType == Jalnora.Genexus.Common.eDBType.DATETIME || a.DataType == Jalnora.Genexus.Common.eDBType.DATETIME_USEC)?.InternalName;
                    }

                    if (string.IsNullOrEmpty(sumField.GridFieldName) && layoutVar.PreferImageAttribute)
                    {
                        if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (parent.BaseTrn != null)
                            {
                                // The image step is reached when earlier steps left the name
                                // empty, and it does nothing when the transaction has no image
                                // attribute.
                                var trnImageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)((parent.BaseTrn.GetKBObject(model) as Transaction).Structure.Root as TransactionLevel).ImageAttribute;
                                if (trnImageAttribute != null)
                                    sumField.GridFieldName = parent.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnImageAttribute.Key)?.InternalName;
                            }
                        }
                        else if (parent.GridType == BaseGridNode.GridType_Enum.AutowiredLoad)
                        {
                            if (parent.BaseTrn != null)
                            {
                                var trnImageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)((parent.BaseTrn.GetKBObject(model) as Transaction).Structure.Root as TransactionLevel).ImageAttribute;
                                if (trnImageAttribute != null)
                                    sumField.GridFieldName = parent.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnImageAttribute.Key)?.InternalName;
                            }
                        }

                        // Fallback for the image preference: the first BLOB-typed grid item.
                        if (string.IsNullOrEmpty(sumField.GridFieldName))
                            sumField.GridFieldName = parent.GridItems.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.BLOB)?.InternalName;
                    }

                    // Tries, in order: grid attributes whose domain is this domain, then grid
                    // variables based on the domain, then any grid item with the domain's data
                    // type.
                    if (string.IsNullOrEmpty(sumField.GridFieldName) && layoutVar.PreferAttributesBasedOnDomain != null)
                    {
                        var domain = layoutVar.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
                        if (domain != null)
                        {
                            sumField.GridFieldName = parent.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
                            if (string.IsNullOrEmpty(sumField.GridFieldName))
                                sumField.GridFieldName = parent.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == layoutVar.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
                            if (string.IsNullOrEmpty(sumField.GridFieldName))
                                sumField.GridFieldName = parent.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
                        }
                    }

                    AddNewChild(sumField);
                }
            }
        }

        /// <summary>
        /// Needs DynamicLayout to be non-null, and its callers check this first. It returns null
        /// when the layout's root is not a LayoutDefinitionRootNode.
        /// </summary>
        private LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            return (DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// In DynamicLayout mode, each field child not tied to a grid field has its EmptyVariable
        /// cleared with SetEmpty. This happens even when no layout is referenced.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                foreach (var emptyVariable in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
                {
                    sb.AppendLine("&" + emptyVariable.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
                }

                if (DynamicLayout == null)
                    return;

                var layout = GetUIElementsNode();
                var layoutRoot = (LayoutDefinitionRootNode)layout.FormDesignerPart.RootElement;

                // The layout's Load event source is mapped for this node. Only non-blank source is
                // emitted, wrapped in start and end marker comments that carry the layout's name.
                var sLoad = (layout.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRoot.GetStandardEventNameSourceFromId("Load"), this);
                if (!string.IsNullOrWhiteSpace(sLoad))
                {
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(sLoad);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }

        public override int GetHelpPageId()
        {
            return 21512;
        }

        /// <summary>
        /// This node fills the layout slot named "Remove". ApplyTransformation and
        /// AddControlsToTransformationMap look for that same name, and GetContentNodes includes
        /// this node.
        /// </summary>
        public string LayoutSlotName
        {
            get
            {
                return "Remove";
            }
        }

        public string GetGridControlName()
        {
            // The same control name GetGridAbstractWebForm gives the grid in Grid mode.
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
        }

        /// <summary>
        /// The summary grid has no IsSelected variable.
        /// </summary>
        public string GetMultirowIsSelectedVariableName()
        {
            return null;
        }

        /// <summary>
        /// As layout content, this node reports itself as a grid without row selection or actions.
        /// </summary>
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
        /// For example, parent "Grid1" and layout "Card" give "Grid1_SelectionSummary_Card".
        /// </summary>
        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        public IEnumerable<string> GetInvisibleAttributes()
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// These are the selected key variables that no field child shows, the same set
        /// GetGridAbstractWebForm emits as hidden columns.
        /// </summary>
        public IEnumerable<string> GetInvisibleVariables()
        {
            return GetParent<BaseGridNode>().GetSelectedKeyItems()
                .Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k))
                .Select(k => k.SelectionSummaryVariableName);
        }

        public string GetInvisibleControlsSectionName()
        {
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        /// <summary>
        /// Children implementing IDynamicLayoutContentNode with a non-empty slot name come first,
        /// and this node is appended last for its "Remove" slot.
        /// </summary>
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            return Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode)?.LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
        }

        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            return GetParent<BaseGridNode>().GetVariableNameFromId(id);
        }

        /// <summary>
        /// No method names are renamed, so the map is always empty.
        /// </summary>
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

        /// <summary>
        /// Finds the layout child named "Remove". If it is an action node, the "attribute"
        /// attribute of each XML node matched by its XPath is pointed at the grid's
        /// SelectedItemRemoveAction variable. A child with that name that is not an action node is
        /// skipped.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            var removeGridActions = layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove") as LayoutDefinitionActionNode;
            if (removeGridActions != null)
            {
                foreach (XmlNode n in xml.SelectNodes(removeGridActions.VariableXpathSearchExpression))
                {
                    n.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            // HTML form transformation is not offered; every call throws NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps the layout's "Remove" action variable to the grid's SelectedItemRemoveAction
        /// variable. Dictionary.Add throws if that key is already in variableNameMap.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var removeGridActions = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
            if (removeGridActions != null)
            {
                variableNameMap.Add("&" + removeGridActions.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }

        /// <summary>
        /// Offers a single designer command, which opens the layout.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandOpenLayout();
        }
    }
}
