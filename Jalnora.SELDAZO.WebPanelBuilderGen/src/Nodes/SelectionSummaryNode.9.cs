/*
 * Defines the designer node for a grid's selection summary, with each property stored by name
 * through GetPropertyValue and SetPropertyValue. GridSummaryRender picks one of two outputs.
 * Columns mode builds a simple grid: a column for each SelectionSummaryFieldNode child, plus
 * hidden columns for uncovered selected keys. DynamicLayout mode delegates to the layout root node
 * of a referenced web panel. UpdateLayoutContent creates a field child for each layout variable
 * slot that has none, and IsVisibleProperty and GetDefaultValue serve the property grid. The
 * IDynamicLayoutContentNode members supply names and XML rewrites so the layout's Remove action is
 * bound to the grid's SelectedItemRemoveAction variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Objects;
using System.Xml;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [
     NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), ImageProperties = "GridSummaryRender", InternalNameVisible=false, ManagesChildrenSet = true)
    ]
    public partial class SelectionSummaryNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
    {
        /// <summary>
        /// Returns a fixed paging mode, whatever the node's state.
        /// </summary>
        public string GetPagingMode()
        {
            return "OnePageAtATime";
        }

        /// <summary>
        /// Returns a fixed scroll bar kind, whatever the node's state.
        /// </summary>
        public string GetScrollBar()
        {
            return "Grid";
        }

        /// <summary>
        /// Chooses the generator in GetAbstractWebForm: Columns and DynamicLayout are handled, and
        /// any other value produces a null web form.
        /// </summary>
        [NodePropertyDefinition]
        public GridSummaryRender_Enum GridSummaryRender 
        {
            get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
            set { SetPropertyValue("GridSummaryRender", value); }
        }

        /// <summary>
        /// Has no stored default of its own; GetDefaultValue reads it from the
        /// WebPanelDesignerSettings of the form designer part.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public string NoItemsSelectedCaption
        {
            get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
            set { SetPropertyValue("NoItemsSelectedCaption", value); }
        }

        /// <summary>
        /// Shown only when the parent grid's layout object supports an All tab or textblock, and
        /// defaulted from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string AllItemsCaption
        {
            get { return GetPropertyValue<string>("AllItemsCaption"); }
            set { SetPropertyValue("AllItemsCaption", value); }
        }

        /// <summary>
        /// Shown only when the parent grid's layout object supports a Selected tab or textblock,
        /// and defaulted from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string SelectedItemsCaption
        {
            get { return GetPropertyValue<string>("SelectedItemsCaption"); }
            set { SetPropertyValue("SelectedItemsCaption", value); }
        }


        /// <summary>
        /// Used only in Columns mode, as the class of the remove action column that
        /// GetGridAbstractWebForm emits first.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("Grid")]
        public ClassType RemoveItemActionClass
        {
            get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
            set { SetPropertyValue("RemoveItemActionClass", value); }
        }

        /// <summary>
        /// Optional reference to the web panel whose layout is used in DynamicLayout mode.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Optional)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        public Jalnora.Architecture.Common.Objects.KBObjectReference DynamicLayout 
        {
            get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DynamicLayout"); }
            set
            {
                // Setting a new layout also stores -1 as the structure version, so the number
                // recorded for a previous layout is not kept with the new reference.
                SetPropertyValue("DynamicLayout", value);
                SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
            }
        }

        /// <summary>
        /// Bookkeeping value that IsVisibleProperty always hides from the property grid.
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
        /// The four column counts default from the referenced layout through
        /// GetColumnsForScreenSize, and the resolver attribute ties that default to the
        /// DynamicLayout property.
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
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        public int ColumnsSmall 
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        public int ColumnsMedium 
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
        [Category("DynamicLayout")]
        public int ColumnsLarge 
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }


        public override int GetHelpPageId()
        {
            return 21512;
        }

        /// <summary>
        /// The node icon follows the render mode; every value other than DynamicLayout shows the
        /// Columns icon.
        /// </summary>
        public override string ImageName
        {
            get 
            {
                if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
                    return "SelectionSummary";
                else
                    return "Columns";
            }
        }

        /// <summary>
        /// Properties not named in the switch fall through to the final return and are visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch(propertyName)
            {
                case "DynamicLayout":
                    // Visibility follows the render mode. The DynamicLayout reference and the four
                    // column counts appear only for DynamicLayout, and the remove action class
                    // only for Columns.
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
                case "RemoveItemActionClass":
                    return GridSummaryRender == GridSummaryRender_Enum.Columns; 
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
                case "AllItemsCaption":
                    {
                        // Each call resolves the parent grid's responsive layout object through
                        // LayoutObjectCache, so a BaseGridNode ancestor is required.
                        LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                        return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
                    }
                case "SelectedItemsCaption":
                    {
                        LayoutObject layoutObject = (LayoutObject)LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                        return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
                    }
                // Always hidden, whatever the render mode.
                case "LastDynamicLayoutStructureVersionNumber":
                    return false;
            }  

            return true;
        }

        /// <summary>
        /// Returns true with a value for the listed properties; for any other name it returns false
        /// with null, leaving the default to the caller.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch(propertyName)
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
                    // The default remove action class is built by name against the current model.
                    value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
                    return true;
                // Each column count reads its own custom property name from the layout; for
                // example, ColumnsSmall looks for multi_columns_sm.
                case "ColumnsSmall":
                    value = GetColumnsForScreenSize("multi_columns_sm");
                    return true;
                case "ColumnsMedium":
                    value = GetColumnsForScreenSize("multi_columns_md");
                    return true;
                case "ColumnsLarge":
                    value = GetColumnsForScreenSize("multi_columns_lg");
                    return true;
                case "ColumnsExtraSmall":
                    value = GetColumnsForScreenSize("multi_columns_xs");
                    return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Reads a column count from the layout web panel's WebFormPart. Its editable content is
        /// parsed as XML, and the first grid element's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute
        /// is parsed as a second XML document. The method returns the Value of the Property whose
        /// Name equals propName. For example, a Property named multi_columns_md with Value 3 gives
        /// 3. With no layout, no attribute or no matching property it returns 1, and int.Parse
        /// throws if the Value text is not an integer.
        /// </summary>
        private int GetColumnsForScreenSize(string propName)
        {
            if (DynamicLayout != null)
            {
                XmlNode propertiesNode = null;

                string properties = (((Jalnora.Genexus.Common.Parts.WebFormPart)DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>()).EditableContent);

                XmlDocument xDoc = new XmlDocument();
                xDoc.LoadXml(properties);

                // //grid selects the first grid element anywhere in the web form, so only that
                // grid's custom properties are read.
                XmlAttribute propertiesXmlAttribute = xDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];


                if (propertiesXmlAttribute != null)
                {
                    properties = (string)propertiesXmlAttribute.Value;
                    XmlDocument xDoc2 = new XmlDocument();
                    xDoc2.LoadXml(properties);

                    // The XPath matches the Name element itself, which is why the Value is read
                    // from its parent Property node below.
                    propertiesNode = xDoc2.SelectSingleNode("//Property/Name[text()='" + propName + "']");

                    if (propertiesNode != null)
                        return int.Parse(propertiesNode.ParentNode.SelectSingleNode("./Value").InnerText);
                }
                return 1;
            }
            return 1;
        }

        /// <summary>
        /// Dispatches on the render mode; the other members of this class supply what the dynamic
        /// layout path needs.
        /// </summary>
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            switch (GridSummaryRender)
            {
                case GridSummaryRender_Enum.Columns:
                    return GetGridAbstractWebForm(webFormPart);
                case GridSummaryRender_Enum.DynamicLayout:
                    return GetDynamicLayoutAbstractWebForm(webFormPart);
                default:
                    return null;
            }           
        }

        /// <summary>
        /// Loads the layout definition root from the referenced web panel's FormDesignerPart. It
        /// then lets that root generate the grid, with this node as content provider and the
        /// current form's root WebFormNode. DynamicLayout must be set, and the method name map is
        /// the empty one from GetMethodNameTransformationMap.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)((Jalnora.Genexus.Common.Objects.WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement;
            Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layout);
            return layout.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);

        }

        /// <summary>
        /// Builds the Columns mode grid in a fixed column order. The remove action variable comes
        /// first, using RemoveItemActionClass, then each field child's own column. Last come
        /// invisible columns for the selected key items that no field shows. For example, with keys
        /// A and B and a field bound to A, B gets a hidden column named by its
        /// SelectionSummaryVariableName.
        /// </summary>
        private string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();

            StringBuilder sb = new StringBuilder();
            string gridName;

            // Only a GridNode parent supplies its Theme as the grid class; every other
            // BaseGridNode uses Grid_WorkWith.
            if (gridNode is GridNode)
                gridName = gridNode.Theme.ToString();
            else
                gridName = "Grid_WorkWith";

            // The grid control name comes from the parent's SelectedItemsGrid id, matching
            // GetGridControlName.
            sb.Append(WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), gridName));

            sb.Append(WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));

            foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>())
            {
                field.AppendAbstractGridWebForm(sb, webFormPart);
            }

            // The != test on IGridItem interface values compares references, so a key counts as
            // covered only when a field returns that same item object.
            foreach (IGridItem k in gridNode.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
            {
                Dictionary<string,object> properties = new Dictionary<string,object>();
                properties["ColVisible"] = false;
                sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, properties));
            }

            sb.Append(WebLayoutHelper.EndSimpleGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Columns mode always emits the remove action variable; DynamicLayout mode needs it only
        /// when the layout defines an action named Remove.
        /// </summary>
        internal bool RequiresDeleteActionVariable()
        {
            if (GridSummaryRender == GridSummaryRender_Enum.Columns)
                return true;
            else 
                return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction();
        }

        /// <summary>
        /// Adds a field child for each layout variable slot that no existing field names in
        /// LayoutSlotName, so repeated calls do not duplicate slots. A grid field is chosen by the
        /// slot's preferences in order: primary key, description attribute, image attribute, then
        /// domain. The image and domain steps run only while GridFieldName is still empty. Nothing
        /// happens unless the mode is DynamicLayout and a layout is set.
        /// </summary>
        internal void UpdateLayoutContent()
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
            {
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                LayoutDefinitionUIElementsNode layoutNode = GetUIElementsNode();
                KBModel model = this.FormDesignerPart.Model;

                foreach (LayoutDefinitionVariableNode layoutVariableNode in layoutNode.GetChildrenByType<LayoutDefinitionVariableNode>())
                {
                    // The All test is true when no field uses this slot, so the negation skips
                    // slots that already have a field.
                    if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutVariableNode.InternalName))
                        continue;

                    SelectionSummaryFieldNode summaryFieldNode = new SelectionSummaryFieldNode(this, this.FormDesignerPart);
                    summaryFieldNode.LayoutSlotName = layoutVariableNode.InternalName;

                    if (layoutVariableNode.PreferPrimaryKey)
                    {
                        // Takes the first selected key item; First() throws when the grid has no
                        // selected key items.
                        summaryFieldNode.GridFieldName = gridNode.GetSelectedKeyItems().First().InternalName;
                    }
                    else if (layoutVariableNode.PreferDescriptionAttribute)
                    {
                        // With a base table the description attribute is looked up among grid
                        // attributes; in WorkWith grids it is looked up among variables based on
                        // that attribute. Other grid types go straight to the text fallback.
                        if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            if (gridNode.BaseTrn != null)
                            {
                                Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.DescriptionAttribute;
                                IGridAttributeNode descriptionAttributeNode = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key);
                                summaryFieldNode.GridFieldName = descriptionAttributeNode?.InternalName;
                            }
                        }
                        else if (gridNode.GridType == BaseGridNode.GridType_Enum.WorkWith && gridNode.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.DescriptionAttribute;
                            IGridVariableNode descriptionVariableNode = gridNode.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == BasedOnType.Attribute && @var.BasedOn.ObjKey == trnDA.Key);
                            summaryFieldNode.GridFieldName = descriptionVariableNode?.InternalName;
                        }

                        // Falls back to the first character, varchar or longvarchar grid item,
                        // whatever the grid type; the result stays null if there is none.
                        if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName))
                        {
                            IGridItem textItem = gridNode.GridItems.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.CHARACTER || a.DataType == Jalnora.Genexus.Common.eDBType.VARCHAR || a.DataType == Jalnora.Genexus.Common.eDBType.LONGVARCHAR);
                            summaryFieldNode.GridFieldName = textItem?.InternalName;
                        }
                    }

                    // Also reached after a description preference found nothing. For example, a
                    // WorkWith grid with no description variable and no text item moves on to the
                    // image attribute here.
                    if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName) && layoutVariableNode.PreferImageAttribute)
                    {
                        if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && gridNode.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.ImageAttribute;
                            // A transaction without an image attribute skips this lookup and
                            // leaves the bitmap fallback below.
                            if (trnIA != null)
                            {
                                IGridAttributeNode imageAttributeNode = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key);
                                summaryFieldNode.GridFieldName = imageAttributeNode?.InternalName;
                            }
                        }
                        else if (gridNode.GridType == BaseGridNode.GridType_Enum.WorkWith && gridNode.BaseTrn != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Transaction).Structure.Root.ImageAttribute;
                            if (trnIA != null)
                            {
                                IGridVariableNode imageVariableNode = gridNode.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == BasedOnType.Attribute && @var.BasedOn.ObjKey == trnIA.Key);
                                summaryFieldNode.GridFieldName = imageVariableNode?.InternalName;
                            }
                        }

                        if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName))
                        {
                            // Falls back to the first grid item of bitmap type.
                            IGridItem imageItem = gridNode.GridItems.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.BITMAP);
                            summaryFieldNode.GridFieldName = imageItem?.InternalName;
                        }
                    }

                    // Tries three sources in turn, each used only while GridFieldName is still
                    // empty: a grid attribute whose domain is the preferred domain, then a
                    // variable based on that domain, then any item with the domain's type.
                    if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName) && layoutVariableNode.PreferAttributesBasedOnDomain != null)
                    {
                        Jalnora.Genexus.Common.Objects.Domain domain = layoutVariableNode.PreferAttributesBasedOnDomain.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Domain;
                        if (domain != null)
                        {
                            IGridAttributeNode domainAttributeNode = gridNode.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain);
                            summaryFieldNode.GridFieldName = domainAttributeNode?.InternalName;

                            summaryFieldNode.GridFieldName = string.IsNullOrEmpty(summaryFieldNode.GridFieldName)
                                ? gridNode.GridVariables.FirstOrDefault(@var => @var.BasedOn.BasedOn == BasedOnType.Domain && @var.BasedOn.ObjKey == layoutVariableNode.PreferAttributesBasedOnDomain.ObjKey)?.InternalName
                                : summaryFieldNode.GridFieldName;

                            summaryFieldNode.GridFieldName = string.IsNullOrEmpty(summaryFieldNode.GridFieldName)
                                ? gridNode.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName
                                : summaryFieldNode.GridFieldName;
                        }
                    }

                    // The field is added even when no grid field matched, leaving GridFieldName
                    // empty.
                    this.AddNewChild(summaryFieldNode);
                }
            }
        }

        /// <summary>
        /// Looks for an action named Remove among the UI elements of the referenced layout; with no
        /// layout it answers false.
        /// </summary>
        private bool LayoutHasRemoveAction()
        {
            if (this.DynamicLayout != null)
            {
                return ((LayoutDefinitionRootNode)((Jalnora.Genexus.Common.Objects.WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement)
                    .GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>()
                    .GetChildrenByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionNode>()
                    .Any(a => a.InternalName == "Remove");
            }
            return false;
        }

        /// <summary>
        /// Returns null when the layout's root element is not a LayoutDefinitionRootNode;
        /// DynamicLayout must be non-null before calling.
        /// </summary>
        private Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode GetUIElementsNode()
        {
            return (this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>();
        }

        /// <summary>
        /// Ties this node to the layout slot named Remove; GetContentNodes lists this node next to
        /// its field children.
        /// </summary>
        public string LayoutSlotName
        {
            get { return "Remove"; }
        }

        public string GetGridControlName()
        {
            return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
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
            return this.InternalName + "_UserRegion";
        }

        /// <summary>
        /// For example, a parent named Grid1 and layout name Card give Grid1_SelectionSummary_Card.
        /// </summary>
        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
        }

        public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Uses the same uncovered key selection as the hidden columns in GetGridAbstractWebForm,
        /// so both modes keep those key variables out of view.
        /// </summary>
        public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
        {
            return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(k => k.SelectionSummaryVariableName);
        }

        public string GetInvisibleControlsSectionName()
        {
            return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
        }

        /// <summary>
        /// Takes the children that provide a non-empty layout slot name, then appends this node
        /// last to cover the Remove slot.
        /// </summary>
        public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
        {
            return (this.Children.Where(c => (c is IDynamicLayoutContentNode) && !string.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName)))
                    .Append(this).Cast<IDynamicLayoutContentNode>();
        }

        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            return this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
        }

        /// <summary>
        /// Always empty, so the layout's method names are used unchanged.
        /// </summary>
        public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
        {
            return new Dictionary<string, string>();
        }
        
        /// <summary>
        /// These getters pass the column count properties to the layout generator.
        /// </summary>
        public int GetColumnsExtraSmall()
        {
            return this.ColumnsExtraSmall;
        }

        public int GetColumnsSmall()
        {
            return this.ColumnsSmall;
        }

        public int GetColumnsMedium()
        {
            return this.ColumnsMedium;
        }

        public int GetColumnsLarge()
        {
            return this.ColumnsLarge;
        }


        public DataSelector GetDataSelector()
        {
            return null;
        }

        public bool ShouldSetUniqueInGridControl()
        {
            return false;
        }

        public Jalnora.Genexus.Common.CustomTypes.UniqueType GetUnique()
        {
            return null;
        }

        public string[] GetDataSelectorParameters()
        {
            return null;
        }

        /// <summary>
        /// Rebinds the layout's Remove action: each XML node matched by its variable XPath gets its
        /// attribute set to the grid's SelectedItemRemoveAction variable with an &amp; prefix. With
        /// no Remove child the XML is left unchanged.
        /// </summary>
        public void ApplyTransformation(System.Xml.XmlNode xml, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
            
            if (removeActionNode != null)
            {
                foreach (XmlNode variableNode in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
                {
                    variableNode.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
                }
            }            
        }

        public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
        {
        }

        /// <summary>
        /// Maps the Remove action's Action variable to the grid's remove variable, both with the
        /// &amp; prefix. Dictionary.Add throws if that key is already in the map.
        /// </summary>
        public void AddControlsToTransformationMap(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            DynamicLayoutActionNode removeActionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
            
            if (removeActionNode != null)
            {
                variableNameMap.Add("&" + removeActionNode.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
            }
        }

        /// <summary>
        /// Offers a single command, which opens the layout.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandOpenLayout();
        }

        /// <summary>
        /// Field children cannot be deleted one by one; UpdateLayoutContent creates them from the
        /// layout slots.
        /// </summary>
        public bool CanDeleteChild(BaseDesignerNode child) { return false; }

        /// <summary>
        /// Emits load code only in DynamicLayout mode. Fields not related to a grid field get their
        /// EmptyVariable cleared with SetEmpty. Then the layout's Load event source, mapped for
        /// this node, is appended between start and end marker comments that carry the layout's
        /// name.
        /// </summary>
        internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
        {
            if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
            {
                foreach(SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where(f=>!f.IsRelatedToGridField()))
                {
                    sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
                }

                LayoutDefinitionUIElementsNode layoutNode = GetUIElementsNode();
                // The root is taken from the UI elements node's own FormDesignerPart, the layout
                // web panel, rather than from this node's form.
                LayoutDefinitionRootNode layoutDefintionRootNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
                var loadEvent = layoutDefintionRootNode.GetStandardEventNameSourceFromId("Load");
                var mappedSource = (layoutNode.Parent as LayoutDefinitionRootNode).GetMappedSource(loadEvent, this);
                // A mapped source that is blank after trimming adds nothing, not even the marker
                // lines.
                if (!string.IsNullOrEmpty(mappedSource.Trim()))
                {
                    sb.AppendLine();
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(this.FormDesignerPart.Model)));
                    sb.AppendLine(mappedSource);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(this.FormDesignerPart.Model)));
                }
            }
        }
    }
}
