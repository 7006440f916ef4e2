/*
 * Models a selection summary that sits under a grid node in a web panel designer and shows the
 * rows picked in that grid, drawn either as a simple grid or through a referenced layout web
 * panel. Its settings live in the node's property bag, and IsVisibleProperty and GetDefaultValue
 * decide which of them show and what they start as, mostly from GridSummaryRender.
 * GetAbstractWebForm picks the rendering path from that mode. UpdateLayoutContent creates one
 * child field per variable slot of the layout. The transformation methods and
 * AppendSelectionSummaryGridLoadCode then bind the layout's Remove action and Load code to
 * variables of the parent grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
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
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Designer node registered as SelectionSummary. It keeps its own child set: children are added
    /// by UpdateLayoutContent, and CanDeleteChild refuses every deletion.
    /// </summary>
    [NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
    public class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
    {
        /// <summary>
        /// Paging mode is fixed for every instance, whatever the render mode.
        /// </summary>
        public string GetPagingMode() => "OnePageAtATime";

        /// <summary>
        /// Scroll bar kind is fixed, like the paging mode above.
        /// </summary>
        public string GetScrollBar() => "Grid";

        /// <summary>
        /// The icon follows the render mode: DynamicLayout shows the SelectionSummary image and
        /// Grid shows the Columns image.
        /// </summary>
        public override string ImageName => GridSummaryRender == GridSummaryRender_Enum.DynamicLayout ? "SelectionSummary" : "Columns";

        /// <summary>
        /// Returns false for every child, so the designer can't remove field nodes one by one.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child) => false;

        #region Enum
        /// <summary>
        /// The two ways the summary is rendered; GetAbstractWebForm and most visibility rules
        /// branch on this value.
        /// </summary>
        public enum GridSummaryRender_Enum
        {
            Grid,
            DynamicLayout
        }
        #endregion Enum

        #region Properties
        /// <summary>
        /// Render mode kept in the property bag. IsVisibleProperty uses it to show either the
        /// grid-only or the layout-only properties.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>(nameof(GridSummaryRender)); }
            set { SetPropertyValue(nameof(GridSummaryRender), value); }
        }

        /// <summary>
        /// Shown for every render mode; its default comes from the designer settings in
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            get { return GetPropertyValue<String>(nameof(NoItemsSelectedCaption)); }
            set { SetPropertyValue(nameof(NoItemsSelectedCaption), value); }
        }

        /// <summary>
        /// Shown only when the parent grid's responsive layout object supports an all-items tab or
        /// textblock (see IsVisibleProperty).
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string AllItemsCaption
        {
            get { return GetPropertyValue<String>(nameof(AllItemsCaption)); }
            set { SetPropertyValue(nameof(AllItemsCaption), value); }
        }

        /// <summary>
        /// Shown only when the parent grid's responsive layout object supports a selected-items tab
        /// or textblock.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string SelectedItemsCaption
        {
            get { return GetPropertyValue<String>(nameof(SelectedItemsCaption)); }
            set { SetPropertyValue(nameof(SelectedItemsCaption), value); }
        }

        /// <summary>
        /// Used only in Grid mode, where GetGridAbstractWebForm uses it as the class of the
        /// remove-action column.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid")]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType RemoveItemActionClass
        {
            get { return GetPropertyValue<ClassType>(nameof(RemoveItemActionClass)); }
            set { SetPropertyValue(nameof(RemoveItemActionClass), value); }
        }

        /// <summary>
        /// Web panel used as the layout in DynamicLayout mode. Many members read it; most of them
        /// check for null first, but GetUIElementsNode does not.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = (ReferenceType)1)]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        public KBObjectReference DynamicLayout
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(DynamicLayout)); }
            set
            {
                SetPropertyValue(nameof(DynamicLayout), value);
                // Switching layouts sets the stored structure version to -1, so a version recorded
                // for the previous layout is not kept for the new one.
                SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), -1);
            }
        }

        /// <summary>
        /// Internal bookkeeping value. IsVisibleProperty always hides it from the property grid.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("")]    
        public int LastDynamicLayoutStructureVersionNumber
        {
            get { return GetPropertyValue<int>(nameof(LastDynamicLayoutStructureVersionNumber)); }
            set { SetPropertyValue(nameof(LastDynamicLayoutStructureVersionNumber), value); }
        }

        /// <summary>
        /// Column counts have their defaults tied to DynamicLayout. GetColumnsForScreenSize reads
        /// them from the layout's grid, and the IDynamicLayoutContentNode getters below expose
        /// them.
        /// </summary>
        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>(nameof(ColumnsExtraSmall)); }
            set { SetPropertyValue(nameof(ColumnsExtraSmall), value); }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>(nameof(ColumnsSmall)); }
            set { SetPropertyValue(nameof(ColumnsSmall), value); }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>(nameof(ColumnsMedium)); }
            set { SetPropertyValue(nameof(ColumnsMedium), value); }
        }

        [NodePropertyDefinition]
        [Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver(nameof(GridSummaryRender))]
        [BaseDesignerNodeDefaultValueResolver(nameof(DynamicLayout))]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>(nameof(ColumnsLarge)); }
            set { SetPropertyValue(nameof(ColumnsLarge), value); }
        }
        #endregion Properties

        #region IDesignerNodeWithComplexPropertyVisibility Members

        /// <summary>
        /// Answers per property name. Grid-only and layout-only properties follow
        /// GridSummaryRender, the version number is always hidden, the two captions depend on the
        /// parent grid's layout object, and every other name is visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Shared by the two caption cases below; each case fills it again from the cache.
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

                case nameof(SelectedItemsCaption):
                    // The lookup goes through the parent grid's responsive layout object, so this
                    // case needs a BaseGridNode ancestor.
                    layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;

                case nameof(AllItemsCaption):
                    layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;

                default:
                    break;
            }
            // Any name not listed above, NoItemsSelectedCaption included, is visible.
            return true;
        }

        #endregion

        #region INodeGetDefaultValue
        /// <summary>
        /// Returns true with a value for the listed properties. For any other name it returns false
        /// and sets value to null, so the caller keeps its own default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case nameof(RemoveItemActionClass): 
                    // Default remove-action class is a fixed class name built against the current
                    // model.
                    value = new ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
                    return true;
                case nameof(NoItemsSelectedCaption):
                    // The three captions default to the matching entries of the designer-wide
                    // WebPanelDesignerSettings.
                    value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
                    return true;
                case nameof(AllItemsCaption):
                    value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
                    return true;
                case nameof(SelectedItemsCaption):
                    value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
                    return true;
                case nameof(ColumnsSmall):
                    // Each column count reads its own key from the layout grid's custom
                    // properties; the key suffix matches the screen size of the property.
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    return true;
                case nameof(ColumnsLarge):
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    return true;
                case nameof(ColumnsMedium):
                    value = GetColumnsForScreenSize("multi_columns_md");
                    return true;
                case nameof(ColumnsExtraSmall):
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    return true;
                default:
                    break;
            }

            value = null;
            return false;
        }
        #endregion INodeGetDefaultValue

        /// <summary>
        /// Loads the layout web panel's web form XML and takes its first grid element. It parses
        /// that grid's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute as a second XML document and
        /// returns the Value beside the Property whose Name equals propName. For example, a
        /// Property with Name multi_columns_md and Value 3 gives 3 for ColumnsMedium.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                string webForm = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;

                XmlDocument cfDoc = new XmlDocument();
                cfDoc.LoadXml(webForm);

                // The custom properties are stored as XML text inside one attribute, so they are
                // parsed on their own below.
                var elementPatternXmlAttribute = cfDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

                if (elementPatternXmlAttribute != null)
                {
                    XmlDocument cpDoc = new XmlDocument();
                    cpDoc.LoadXml(elementPatternXmlAttribute.Value);

                    // propName goes into the XPath text as is; the callers in GetDefaultValue pass
                    // only fixed keys.
                    var propXmlNode = cpDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");

                    if (propXmlNode != null)
                    {
                        // int.Parse throws if the Value text is not a whole number.
                        return int.Parse(propXmlNode.ParentNode.SelectSingleNode("./Value").InnerText);
                    }
                }                
            }

            // Falls back to one column when there is no layout, no custom properties attribute or
            // no matching property.
            return 1;
        }

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Dispatches on the render mode. Null comes back only for a value outside the two enum
        /// members.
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
        /// Without a layout there is no form to produce, so it returns null. Otherwise the layout
        /// web panel's designer root builds the grid form, with this node as the content and the
        /// host web panel's root as the target. It gets the method name map from
        /// GetMethodNameTransformationMap, which is empty.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            if (DynamicLayout == null)
                return null;
            WebPanel dynamicLayoutWebPanel = (WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model);
            LayoutDefinitionRootNode dynamicLayoutRootNode = (LayoutDefinitionRootNode)(dynamicLayoutWebPanel.Parts.Get<FormDesignerPart>()).RootElement;
            var methodNameTransformationMap = GetMethodNameTransformationMap(dynamicLayoutRootNode);
            return dynamicLayoutRootNode.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
        }

        /// <summary>
        /// Builds the Grid-mode form. It opens a simple grid named after the parent's
        /// SelectedItemsGrid id, adds the remove-action column, and lets each field child add its
        /// column. It then adds hidden columns for selected keys that no field shows, and closes
        /// the grid.
        /// </summary>
        private string GetGridAbstractWebForm(WebFormPart webFormPart)
        {
            var parent = GetParent<BaseGridNode>();
            StringBuilder sb = new StringBuilder();

            // A GridNode parent passes its own theme. Any other BaseGridNode gets the fixed
            // Grid_WorkWith theme.
            if(parent is GridNode)
                sb.Append(WebLayoutHelper.BeginSimpleGrid(parent.GetControlNameFromId("SelectedItemsGrid"), parent.Theme.ToString()));
            else
                sb.Append(WebLayoutHelper.BeginSimpleGrid(parent.GetControlNameFromId("SelectedItemsGrid"), "Grid_WorkWith"));

            sb.Append(WebLayoutHelper.SimpleGridVariable(parent.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

            foreach (var field in GetChildrenByType<SelectionSummaryFieldNode>())
                field.AppendAbstractGridWebForm(sb, webFormPart);

            // Keeps only the selected key items that no field child maps to. With keys A and B and
            // one field related to A, only B gets a column here.
            foreach (var k in parent.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => !(f.GetRelatedGridField() == k))))
            {
                Dictionary<string, object> additionalProperties = new Dictionary<string, object>();
                // These key columns are added but not shown; GetInvisibleVariables applies the
                // same filter for the layout path.
                additionalProperties["ColVisible"] = false;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, additionalProperties));
            }

            sb.Append(WebLayoutHelper.EndSimpleGrid());

            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Grid mode always needs the delete-action variable. DynamicLayout mode needs it only when
        /// the layout defines an action named Remove.
        /// </summary>
        internal bool RequiresDeleteActionVariable() => GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());

        /// <summary>
        /// Looks through the layout's UI elements for an action whose internal name is Remove.
        /// Returns false when no layout is set.
        /// </summary>
        private bool LayoutHasRemoveAction()
        {
            if (DynamicLayout != null)
            {
                WebPanel webPanel = (WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model);
                LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)webPanel.Parts.Get<FormDesignerPart>().RootElement;

                return rootNode.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
                    .Any(a => a.InternalName == "Remove");
            }

            return false;
        }

        /// <summary>
        /// Only in DynamicLayout mode with a layout set. For each variable slot of the layout that
        /// has no field child yet, it creates a field. It picks the field's grid item from the
        /// slot's preferences in order: primary key, description attribute, image attribute, then
        /// domain. Each later step runs only while no name has been found.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
            {
                var parent = GetParent<BaseGridNode>();

                var layoutDefinitionUIElementsNode = GetUIElementsNode();
                
                KBModel model = (KBModel)FormDesignerPart.Model;
                foreach(var variable in layoutDefinitionUIElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
                {
                    // Skips a slot that already has a field with the same LayoutSlotName, so
                    // calling this again adds only slots that are new in the layout.
                    if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != variable.InternalName))
                        continue;

                    SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, ((FormDesignerPart)FormDesignerPart));
                    field.LayoutSlotName = variable.InternalName;

                    // The primary key preference takes the first selected key item. First() throws
                    // if the parent has no selected keys.
                    if (variable.PreferPrimaryKey)
                        field.GridFieldName = parent.GetSelectedKeyItems().First().InternalName;
                    else if (variable.PreferDescriptionAttribute)
                    {
                        // With a base table, the description attribute of the base transaction is
                        // matched against the grid attributes by key. Without one, it is matched
                        // against grid variables of a fixed BasedOn kind whose ObjKey equals that
                        // key.
                        if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable && parent.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(parent.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.DescriptionAttribute;
                            if (descriptionAttribute != null)
                                field.GridFieldName = parent.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key)?.InternalName;
                        }
                        else if (parent.GridType == BaseGridNode.GridType_Enum.NoBaseTable && parent.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(parent.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.DescriptionAttribute;
                            if (descriptionAttribute != null)
                                field.GridFieldName = parent.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == (BasedOnType)2 && @var.BasedOn.ObjKey == descriptionAttribute.Key)?.InternalName;
                        }

                        // If no description match is found, the first grid item with one of three
                        // listed data types is used.
                        if (string.IsNullOrEmpty(field.GridFieldName))
                            field.GridFieldName = parent.GridItems.FirstOrDefault(item => item.DataType == (eDBType)5 || item.DataType == (eDBType)13 || item.DataType == (eDBType)8)?.InternalName;
                    }

                    // The image preference runs only when nothing has been found yet. A primary
                    // key or description match therefore wins over the image.
                    if (string.IsNullOrEmpty(field.GridFieldName) && variable.PreferImageAttribute)
                    {
                        if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable && parent.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(parent.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.ImageAttribute;
                            if (imageAttribute != null)
                                field.GridFieldName = parent.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key)?.InternalName;
                        }
                        else if (parent.GridType == BaseGridNode.GridType_Enum.NoBaseTable && parent.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute imageAttribute = (Jalnora.Genexus.Common.Objects.Attribute)(parent.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.ImageAttribute;
                            if (imageAttribute != null)
                                field.GridFieldName = parent.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == (BasedOnType)2 && @var.BasedOn.ObjKey == imageAttribute.Key)?.InternalName;
                        }

                        // Fallback for the image is the first grid item with the single listed
                        // data type.
                        if (string.IsNullOrEmpty(field.GridFieldName))
                            field.GridFieldName = parent.GridItems.FirstOrDefault(item => item.DataType == (eDBType)7)?.InternalName;
                    }

                    // Domain preference, tried in order: a grid attribute based on the domain,
                    // then a grid variable of a fixed BasedOn kind whose ObjKey is the domain's,
                    // then any grid item whose data type equals the domain's type.
                    if (string.IsNullOrEmpty(field.GridFieldName) && variable.PreferAttributesBasedOnDomain != null)
                    {
                        Jalnora.Genexus.Common.Objects.Domain domain = variable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Domain;

                        if (domain != null)
                        {
                            field.GridFieldName = parent.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
                            field.GridFieldName = !string.IsNullOrEmpty(field.GridFieldName) ? field.GridFieldName :
                                parent.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == (BasedOnType)1 && @var.BasedOn.ObjKey == variable.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
                            field.GridFieldName = !string.IsNullOrEmpty(field.GridFieldName) ? field.GridFieldName :
                                parent.GridItems.FirstOrDefault(item => item.DataType == domain.Type)?.InternalName;
                        }
                    }

                    // The field is added even if every preference failed and GridFieldName is
                    // still null or empty.
                    AddNewChild(field);
                }
            }
        }

        /// <summary>
        /// Reaches the UI elements node of the layout's designer root. It returns null if that root
        /// is not a LayoutDefinitionRootNode, and DynamicLayout must be set before calling.
        /// </summary>
        private LayoutDefinitionUIElementsNode GetUIElementsNode() => (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();

        #region ILayoutContent Members

        /// <summary>
        /// Name of the slot where the control will be placed.
        /// </summary>
        public string LayoutSlotName 
        { 
            // Fixed slot name Remove, the same name LayoutHasRemoveAction and the transformation
            // methods look up among the layout's actions.
            get
            {
                return "Remove";
            }
        }

        #region GRID INFORMATION
        /// <summary>
        /// Returns the name of the selected items grid
        /// </summary>
        public string GetGridControlName()
        {
            // Same control id as the grid opened in GetGridAbstractWebForm, so both refer to one
            // grid control.
            var parent = this.GetParent<BaseGridNode>();
            return parent.GetControlNameFromId("SelectedItemsGrid");
        }

        /// <summary>
        /// Returns the name of the multirow bool variable to check if the line is selected.
        /// </summary>
        public string GetMultirowIsSelectedVariableName()
        {
            // Null because this content has no multirow selection flag variable.
            return null;
        }

        /// <summary>
        /// Returns true if the content implements the GRIDROW interface.
        /// </summary>
        public bool ImplementsGrid()
        {
            // The selected-items content always presents itself as a grid row source.
            return true;
        }

        /// <summary>
        /// Returns true if the content implements the ROWSELECTION interface.
        /// </summary>
        public bool HasRowSelection()
        {
            // No row selection and no in-grid actions are offered by this content.
            return false;
        }

        /// <summary>
        /// Returns true if the content implements the ACTIONSINGRID interface.
        /// </summary>
        public bool HasActions()
        {
            return false;
        }
        #endregion

        #region LAYOUT CONTENT
        /// <summary>
        /// Name of the user region control.
        /// </summary>
        public string GetUserRegionControlName()
        {
            // Appends a fixed suffix; for InternalName Summary1 this gives Summary1_UserRegion.
            return InternalName + "_UserRegion";
        }

        /// <summary>
        /// Name of the UserRegion in the generated web form. depends of the layout id and the control id in the web layout
        /// </summary>
        /// <param name="layoutName">Name of the layout</param>
        /// <returns>Control name of the user region control in the generated web form</returns>
        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            // Built from the direct parent's name. For parent Grid1 and layout L the result is
            // Grid1_SelectionSummary_L; layoutName is used as given.
            return Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            // No attributes are hidden by this content.
            return Enumerable.Empty<string>();
        }

        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            // Names the selection-summary variables of selected keys that no field child shows,
            // the same keys GetGridAbstractWebForm adds as hidden columns.
            return GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => !(f.GetRelatedGridField() == k))).Select(k => k.SelectionSummaryVariableName);
        }

        /// <summary>
        /// Name of the section that contains the not visible informations
        /// </summary>
        public string GetInvisibleControlsSectionName()
        {
            // Section name comes from a fixed id on the parent grid, like the grid control name.
            return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");

        }


        /// <summary>
        /// Get a list of content nodes (<see cref="ILayoutContent"/>) which are 
        /// children of this node.
        /// </summary>
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            // Returns the children that are layout content nodes with a non-empty slot name,
            // followed by this node itself, which always comes last.
            return Children.Where(c=> c is IDynamicLayoutContentNode && !String.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName)).Cast<IDynamicLayoutContentNode>().Append(this);
        }

        /// <summary>
        /// Get the variable name of the variable that contains info about this control in the generated web form.
        /// the name depends of the layout and the variable name in the web layout
        /// </summary>
        /// <param name="id">Variable name</param>
        /// <returns>Name of the parent's variable </returns>
        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            BaseGridNode theParent = GetParent<BaseGridNode>();
            // Auxiliary variables are named by the parent grid, so ids from different layouts
            // resolve in the grid's namespace.
            return theParent.GetVariableNameFromId(id);
        }
        #endregion

        #region IDynamicLayoutContentNode method
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            // Always a new empty map: this content renames no layout methods.
            Dictionary<string, string> methodNameMapping = new Dictionary<string, string>();
            return methodNameMapping;
        }

        /// <summary>
        /// The four column getters hand the layout code the stored property values, which default
        /// from GetColumnsForScreenSize.
        /// </summary>
        public int GetColumnsExtraSmall() => ColumnsExtraSmall;

        public int GetColumnsSmall() => ColumnsSmall;

        public int GetColumnsMedium() => ColumnsMedium;

        public int GetColumnsLarge() => ColumnsLarge;

        /// <summary>
        /// This content provides no data selector, no unique setting and no selector parameters.
        /// </summary>
        public DataSelector GetDataSelector() => null;

        public bool ShouldSetUniqueInGridControl() => false;

        public UniqueType GetUnique() => null;

        public string[] GetDataSelectorParameters() => null;
        #endregion
        #endregion

        #region ApplyTransformation
        /// <summary>
        /// Finds the child of the UI elements node named Remove. Every XML node its XPath matches
        /// has its attribute value rebound to the parent grid's SelectedItemRemoveAction variable,
        /// with an ampersand prefix. Nothing changes when the layout has no Remove action.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            var removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
            if (removeActionNode != null)
            {
                foreach (XmlNode variableXmlNode in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
                    variableXmlNode.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
            }
        }
        #endregion
        #region ApplyTransformationToHtmlForm

        /// <summary>
        /// The HTML form needs no change for this content.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        #endregion
        #region AddControlsToTransformationMap
        /// <summary>
        /// Add the control(s) of the node to the controls maps
        /// </summary>
        /// <param name="layoutNode">The layoutNode definition that will be copied</param>
        /// <param name="controlNameMap">Map used to change the theme name source reference</param>
        /// <param name="variableNameMap">Map used to change the variable name source reference</param>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            // Maps the layout Remove action's Action variable to the grid's remove-action
            // variable, both with an ampersand prefix. Dictionary.Add throws if that source name
            // is already in the map.
            var removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
            if (removeActionNode != null)
                variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
        }
        #endregion

        #region IGetCommands methods

        /// <summary>
        /// Offers a single designer command, CommandOpenLayout.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandOpenLayout();
        }

        #endregion IGetCommands methods

        /// <summary>
        /// Writes load code only in DynamicLayout mode. First it emits a SetEmpty call for each
        /// field not related to a grid field. Then it adds the layout's Load event source, mapped
        /// for this node, between start and end marker comments that name the layout.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                // Each unrelated field has its own EmptyVariable, emptied here on every load.
                foreach (var field in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
                    sb.AppendLine("&" + field.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");

                LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode =  GetUIElementsNode();
                LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)layoutDefinitionUIElementsNode.FormDesignerPart.RootElement;
                // The layout root maps its standard Load event source with this node as content,
                // so variable names are rewritten for the host panel.
                string userSource = (layoutDefinitionUIElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinitionRootNode.GetStandardEventNameSourceFromId("Load"), this);
                // Inherited code and its markers are written only when the mapped source holds
                // more than whitespace.
                if (!string.IsNullOrEmpty(userSource.Trim()))
                {
                    sb.AppendLine();
                    sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
                    sb.AppendLine(userSource);
                    sb.AppendLine(String.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
                }
            }
        }

        /// <summary>
        /// Fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId() => 21512;
    }
}
