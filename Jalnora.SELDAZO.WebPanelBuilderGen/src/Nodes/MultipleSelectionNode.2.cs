/*
 * Generates a designer node that pairs a source grid with a second "selected items" grid. Users
 * move rows between the two with Add and Remove image actions, or by dragging when that is
 * enabled. The node renders markup either as a classic three-cell table or as an abstract
 * responsive layout. It emits event code that keeps the selection in an SDT collection variable,
 * serializing it to a hidden XML text variable after each change and restoring it from there at
 * the start of each event. It declares the variables that code needs and validates that the child
 * grid's key and shown variables match leaf items of the collection SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each Id below maps to a name template with an {InternalName} placeholder, so two selection
    // nodes on one panel get distinct control, variable and event names. The Get*NameFromId
    // lookups used throughout this class take these Ids, such as "XMLItems" or
    // "GridSelectedItems".
    [NodeDefinition("MultipleSelection", false, "WebPanel", InternalNameVisible = true, ChildrenOrdered = false)]

    [ControlDef("GridSelectedItems", ControlType_Enum.Grid, ControlVisibilityType_Enum.Invisible, "SelectedGrid_{InternalName}", false)]
    [ControlDef("AddItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Invisible, "{InternalName}_Remove", true)]
    [ControlDef("RemoveItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Invisible, "{InternalName}_Add", true)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Invisible, "SelectedCheckAll_{InternalName}", false)]
    [ControlDef("GridContainer", ControlType_Enum.Grid, ControlVisibilityType_Enum.Invisible, "GridContainer_{InternalName}", false)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Invisible, "TableGridContainerMultipleSelection_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Invisible, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Invisible, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Invisible, "SelectedUItemsMainTable_{InternalName}", true)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Invisible, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Invisible, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]

    #region Variables
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Invisible, "SelectedGridLoadCount_{InternalName}", false)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Invisible, "Reload_{InternalName}", false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Invisible, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.Invisible, "XMLItems_{InternalName}", false)]
    [VariableDef("Item", VariableVisibilityType_Enum.Invisible, "{InternalName}Item", true)]
    [VariableDef("Items", VariableVisibilityType_Enum.Invisible, "{InternalName}Items", true)]
    #endregion
    #region Methods
    [MethodDef("Add", MethodType_Enum.Invoker, MethodVisibilityType_Enum.Private, "'Add({InternalName})'", true)]
    [MethodDef("Remove", MethodType_Enum.Invoker, MethodVisibilityType_Enum.Private, "'Remove({InternalName})'", true)]
    [MethodDef("SelectedClick", MethodType_Enum.Invoker, MethodVisibilityType_Enum.Private, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
    [MethodDef("CheckAll", MethodType_Enum.Invoker, MethodVisibilityType_Enum.Private, "&SelectedCheckAll_{InternalName}.Click", true)]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'", false)]
    [MethodDef("IsInCollection", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'IsInCollection({InternalName})'", false)]
    [MethodDef("SelectedGridLoad", MethodType_Enum.Invoker, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Load", false)]
    [MethodDef("SelectedGridDrop", MethodType_Enum.Invoker, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("LoadOtherColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
    #endregion
    public class MultipleSelectionNode : BaseDesignerNode, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        // Required reference to the SDT that defines the stored selection; GetVariables and
        // InternalValidateData both demand that its root be a collection.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Shown only for non-abstract generators (see IsVisibleProperty). When true,
        // GetSelectedGrid wraps the selected grid in a "Section_Scroll" section.
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Only visible while Scroll is on. It is emitted as the section's HEIGHT only when
        // non-empty, and must pass MeasureValidResolver.
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]

        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Category("Appearance")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // Same rules as Height, emitted as the section's WIDTH.
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Category("Appearance")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // CSS class passed as the theme of the selected grid in both the classic and abstract
        // renderings, defaulting to "Grid_WorkWith".
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Grid_WorkWith")]
        [Description("Selected Grid Class")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        #region AddRemove

        /// <summary>
        /// Image for the Add button 
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof (Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public Jalnora.Architecture.Common.Objects.KBObjectReference AddImage
        {
            // Read when rendering the Add image; its EntityKey is written as the image source, so
            // the property must reference an image.
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        /// <summary>
        /// Image for the Remove button 
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof (Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public Jalnora.Architecture.Common.Objects.KBObjectReference RemoveImage
        {
            // Read when rendering the Remove image, in the same way as AddImage.
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }
        #endregion

        // Default comes from the designer settings through GetDefaultValue. When true, the
        // selected grid gets AllowDrag/AllowDrop, the Drop event body is generated and the Drop
        // method gets parameters.
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Only visible for the abstract generator. Its default is a fixed JSON layout parsed in
        // GetDefaultValue.
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
      

        // Visibility is decided by the root web form's generator type. Scroll, Height and Width
        // are hidden for Abstract, and Height and Width also need Scroll on in the bag being
        // edited. ResponsiveSizes is shown only for Abstract. Any other property name throws, so a
        // new property carrying a visible-resolver attribute needs a branch here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Scroll")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;

            if (propertyName == "Height" || propertyName == "Width")
                return propertyBag.GetPropertyValue<bool>("Scroll") && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;

            if (propertyName == "ResponsiveSizes")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
            
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        // Always returns true or throws. The image and drag-and-drop defaults are copied from the
        // form's WebPanelDesignerSettings, so changing those settings changes the defaults of new
        // nodes. ResponsiveSizes is built from a JSON literal with an "sm" and an "lg" scale. Any
        // unhandled property name raises a WebPanelDesignerException.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            if (propertyName == "AddImage")
                value = settings.AddImage;
            else if (propertyName == "RemoveImage")
                value = settings.RemoveImage;
            else if (propertyName == "AllowDragAndDrop")
                value = settings.AllowDragAndDrop;
            else if (propertyName == "ResponsiveSizes")
            {
                // A new converter is created on each call, so no state is shared between defaults.
                ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
                value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
            }
            else
                throw new WebPanelDesignerException
                    (string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            return true;
        }

        // Offers the three grid node types only while no BaseGridNode child exists, and
        // AttributesNode only while none exists. Through the designer the node therefore ends up
        // with at most one grid and one attributes child, which ChildGridNode and the rendering
        // methods rely on.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (GetChildByType<BaseGridNode>() == null)
            {
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(FreeStyleGridNode);
            }
            if (GetChildByType<AttributesNode>() == null)
                yield return typeof(AttributesNode);
        }
        
        // A fresh dictionary is built on each call, because callers add to or clear it afterwards.
        // Sorting is always turned off. Drag and drop flags are added only when AllowDragAndDrop
        // is true.
        private Dictionary<string, object> GetPropertiesForSelectedGrid()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("Sortable", false);
            if (AllowDragAndDrop)
            {
                properties.Add("AllowDrag", true);
                properties.Add("AllowDrop", true);
            }

            return properties;
        }

        #region MultipleSelectionActionsHTML5
        // Re-queries the children on every access instead of caching, so a grid added or removed
        // in the designer is seen at once. It is null when no grid child exists, which is why the
        // public render methods check first.
        private BaseGridNode ChildGridNode
        {
            get
            {
                return GetChildByType<BaseGridNode>();
            }
        }


        // Builds a single table row with three cells, matching the labels in GetRowsCells. The
        // first cell holds the child grid, the second holds the Remove image then the Add image,
        // and the third holds the XMLItems variable followed by the selected grid. Without a grid
        // child it throws before writing anything.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() == null)
                throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.InternalName));
            
            StringBuilder sb = new StringBuilder();

            sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
            sb.Append("<TR>");
            sb.Append("<TD valign=\"top\">");
            sb.Append(ChildGridNode.GetWebForm(webFormPart));
            sb.Append("</TD>");
            sb.Append("<TD>");

            // The alt attribute is added only when the tooltip is non-empty. The tooltip is also
            // passed as its own argument either way.
            Dictionary<string, object> imageProperties = new Dictionary<string, object>();

            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                imageProperties.Add("alt", settings.RemoveImageTooltip);

            sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, imageProperties));

            // A new dictionary keeps the Remove image's alt text from leaking onto the Add image.
            imageProperties = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                imageProperties.Add("alt", settings.AddImageToolTip);

            sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, imageProperties));

            sb.Append("</TD>");
            sb.Append("<TD valign=\"top\">");
            // XMLItems must be placed on the form so its value travels between requests.
            // AppendInitializationCode hides it at run time.
            sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
            sb.Append(GetSelectedGrid(webFormPart));
            sb.Append("</TD>");
            sb.Append("</TR>");
            sb.Append(WebForm.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// Generate SelectedGrid webform
        /// </summary>
        /// <returns></returns>
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
            Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
            string categoryTitle = string.Empty;

            // With Scroll off the section has no size properties and an empty class. With Scroll
            // on and only Width set, only WIDTH is added.
            if (Scroll)
            {
                if (!string.IsNullOrEmpty(Width))
                    sectionProperties.Add("WIDTH", Width);
                if (!string.IsNullOrEmpty(Height))
                    sectionProperties.Add("HEIGHT", Height);
                categoryTitle = "Section_Scroll";
            }

            sb.Append(WebForm.BeginSection("", categoryTitle, sectionProperties));

            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            // This check and the one after EndGrid must agree, otherwise the table and cell opened
            // here are left unclosed.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.BeginTableCell());
            }

            sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Report, null, null, properties));
            sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

            // The grid-level dictionary is reused for column properties. BeginGrid has already
            // produced its markup, so clearing it here does not affect the grid.
            properties.Clear();
            properties.Add("ColReadOnly", true);

            // A variable is listed when it is a key or is shown. ShouldShowInSelectedGrid is
            // passed as a flag, so key-only columns are written with that flag false, keeping the
            // key values in each row for Remove to match on.
            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
            {
                if (!var.IsSelectedKey() && !var.ShouldShowInSelectedGrid())
                    continue;
                sb.Append(WebForm.GridVariable(var.SelectedVariableName, "Attribute_Grid", var.Description, var.ShouldShowInSelectedGrid(), (ControlInfo)null, properties));
            }

            sb.Append(WebForm.EndGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }

            // GetChildByType runs twice here, but GetSupportChildsTypes allows only one
            // AttributesNode, so both calls find the same child.
            if (GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }

            sb.Append(WebFormHelper.EndSection());
            return sb.ToString();
        }

        // Abstract-layout counterpart of GetWebForm. An outer section holds three items in order:
        // a container with the child grid's abstract form, the Add/Remove actions, and a
        // selected-items table with the XMLItems variable and the abstract selected grid. It
        // throws when no grid child exists.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() == null)
                throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.InternalName));

            StringBuilder sb = new StringBuilder();
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));

            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("GridContainer"), "K2BT_MultipleSelectionGridContainer"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            // The child grid renders its own abstract markup, so its columns and events come from
            // the grid node, not from this node.
            sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            AppendMultipleSelectionActionsAbstractWebForm(sb, settings);
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("SelectedItemsMainTable"), "K2BT_MultipleSelectionSelectedItems LanviRaTable_ComponentWithoutTitleContainer"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }

        /// <summary>
        /// Append the actions to the Multiple Selection.
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="settings"></param>
        private void AppendMultipleSelectionActionsAbstractWebForm(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            // Unlike the classic form, both images here also get a title attribute, and the event
            // name always goes in "eventGX". Remove is written before Add, and each image gets its
            // own dictionary.
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));

            sb.Append(WebLayoutHelper.BeginSectionItem());
            Dictionary<string, object> properties = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
            {
                properties.Add("alt", settings.RemoveImageTooltip);
                properties.Add("title", settings.RemoveImageTooltip);
            }
            properties.Add("eventGX", this.GetEventNameFromId("Remove"));
            sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            properties = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(settings.AddImageToolTip))
            {
                properties.Add("alt", settings.AddImageToolTip);
                properties.Add("title", settings.AddImageToolTip);
            }
            properties.Add("eventGX", this.GetEventNameFromId("Add"));
            sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), properties));
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.EndSection());
        }

        /// <summary>
        /// Genera el código AbstractWebform del Selected Grid, con las variables correspondientes
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginSectionItem());
                Dictionary<string, object> abstractProperties = new Dictionary<string, object>();
                // "labelPosition" = "None" keeps a caption from being drawn next to the header
                // checkbox.
                abstractProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, abstractProperties));
                sb.Append(WebLayoutHelper.EndSectionItem());
                sb.Append(WebLayoutHelper.BeginSectionItem());
            }

            sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, gridProperties));

            var properties = new Dictionary<string, object>();
            properties["ColumnClass"] = "LanviRaGridColumn";
            sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, properties));

            // Column filtering matches GetSelectedGrid, so both renderings show the same columns.
            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
            {
                if (!var.IsSelectedKey() && !var.ShouldShowInSelectedGrid())
                    continue;

                // VariableNode columns start from that node's own grid properties. Other
                // IGridVariableNode kinds start empty. The four keys set next override whatever
                // the node supplied.
                properties = new Dictionary<string, object>();
                if (var is VariableNode)
                    properties = ((VariableNode)var).GetPropertiesForGridVariable();

                properties["ReturnOnClick"] = false;
                properties["ColReadOnly"] = true;
                // Column classes come from the per-size visibility flags. For example, a variable
                // hidden in extra-small but shown in the other sizes yields the classes that hide
                // it on that breakpoint only.
                properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, var.ShowInExtraSmall, var.ShowInSmall, var.ShowInMedium, var.ShowInLarge).ToArray());
                // ColVisible follows the variable's own Visible flag, so a key column can be kept
                // in the grid while hidden.
                properties["ColVisible"] = var.Visible;

                sb.Append(WebLayoutHelper.SimpleGridVariable(var.SelectedVariableName, "Attribute_Grid", var.Description, null, properties));
            }
            sb.Append(WebLayoutHelper.EndSimpleGrid());

            // Must mirror the ShouldGenerateNewCheckAll check above to close the section item and
            // section it opened.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.EndSectionItem());
                sb.Append(WebLayoutHelper.EndSection());
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            if (GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            sb.Append(WebLayoutHelper.EndResponsiveTable());

            return sb.ToString();
        }
        #endregion

        #region Methods
        // One static body serves both user events. It emits only a comment line, leaving an empty
        // hook that the Add, Remove and Drop code call with "Do".
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"// Use this subroutine to add functionality to the Add and Remove Actions");
            return (sb.ToString());
        }

        // Returns null when drag and drop is off, so no Drop body is produced. Otherwise the
        // emitted code restores Items from XMLItems and runs IsInCollection. Only when the dropped
        // row is not already present does it build a new Item, append it and re-serialize
        // XMLItems. It then clears the source grid's ItemSelected and calls
        // U_AddMultipleSelection.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (!this.AllowDragAndDrop)
                return null;

            bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            // Items is rebuilt from XMLItems first because XMLItems is the only copy of the
            // selection that survives between events.
            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("Do " + this.GetEventNameFromId("IsInCollection"));
            sb.AppendLine("If not &" + (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection"));
            sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
            {
                // Item fields are filled from variables named like the grid variables'
                // InternalName. These match the Drop parameters that GetMethodParameters declares
                // for the shown variables.
                if (var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
                    sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + var.InternalName + "= &" + var.InternalName);
            }

            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("EndIf");
            sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
            sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));

            // When the source grid uses the newer row selection, its remove-item subroutine code
            // is appended after the add logic.
            if (ChildGridNode.ShouldGenerateNewRowSelection())
                ChildGridNode.GenerateRemoveItemSubroutine(sb);

            // With smooth UX both grids are refreshed explicitly so the moved row shows up without
            // a full page reload.
            if (hasSmoothUX)
            {
                sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }
            return sb.ToString();

        }

        // Static and returns an empty body, leaving LoadOtherColumns as a hook that
        // GenerateSelectedGridLoad calls for each loaded row.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return "";
        }
        // The emitted Load event has two modes. When SelectedGrid_Reload is False it reloads the
        // rows already in the grid. When it is True it builds the rows from Items with a 1-based
        // counter: for Count = 2 the counter runs 1 and 2, loading two rows, and exits at 3.
        // AppendInitializationCode sets Reload to True.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();

            // The header checkbox starts unchecked on every load, and each row's checkbox is also
            // reset below, so both start out in the same state.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");

            sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = False");
            sb.AppendLine("For Each line In " + this.GetControlNameFromId("GridSelectedItems"));
            sb.AppendLine("Load");
            sb.AppendLine("EndFor");
            sb.AppendLine("Else");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            sb.AppendLine("Do While True");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");
            sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + this.GetVariableNameFromId("Items") + ".Count");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");

            if (ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");

            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
            {
                if (!var.IsSelectedKey() && !var.ShouldShowInSelectedGrid())
                    continue;
                // Each row's selected-grid variable is copied from the Item at the current counter
                // position, for example the variable's selected name taken from Items.Item(1).Id
                // for the first row.
                sb.AppendLine("&" + var.SelectedVariableName + " = &" + this.GetVariableNameFromId("Items") + ".Item(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + var.InternalName);
            }

            // The user hook runs after the stored columns are set and before Load, so it can fill
            // extra columns from those values.
            sb.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
            sb.AppendLine("Load");
            sb.AppendLine("EndDo");
            sb.AppendLine("EndIf");

            return sb.ToString();
        }
        // Emits a subroutine that sets the root form's InCollection flag to False, then scans
        // Items and sets it True on the first item whose key fields all equal the current key
        // variables. With keys Id and Code, and effective names equal to internal names, the
        // condition reads "&Id = &<Item>.Id and &Code = &<Item>.Code". InternalValidateData
        // requires at least one key, so the condition is not empty.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + (FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection") + " = False");
            sb.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
            IEnumerable<string> equalities =
                    from v in ChildGridNode.GridVariables
                    where v.IsSelectedKey()
                    select "&" + v.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName;


            sb.AppendLine("If " + String.Join(" and ", equalities.ToArray()));
            sb.AppendLine();
            sb.AppendLine("&" + (FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection") + " = True");
            // exit leaves the For loop as soon as a match is found, so InCollection stays True.
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            return sb.ToString();
        }

        // The emitted Remove event restores Items from XMLItems and visits each selected-grid line
        // whose row checkbox is True. For each such line it looks for the Item whose key fields
        // equal that line's selected key variables, removes it by its index, then clears the row
        // checkbox, re-serializes XMLItems and calls U_RemoveMultipleSelection.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("For Each line in " + this.GetControlNameFromId("GridSelectedItems"));
            sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
            // LoadCount is reused here as a found-index holder. It is reset to 0 for each line, so
            // a nonzero value afterwards means a match set it from IndexOf.
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            sb.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
            IEnumerable<string> equalities =
                    from v in ChildGridNode.GridVariables
                    where v.IsSelectedKey()
                    select "&" + v.SelectedVariableName + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName;
            // Keys are compared against SelectedVariableName, the per-line copy written by the
            // Load event, not against the source grid's variables as IsInCollection does.
            sb.AppendLine("If " + String.Join(" and ", equalities.ToArray()));
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + this.GetVariableNameFromId("Items") + ".IndexOf(&" + this.GetVariableNameFromId("Item") + ")");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Remove(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("Do " + this.GetEventNameFromId("U_RemoveMultipleSelection"));
            if (hasSmoothUX)
            {
                sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return sb.ToString();
        }

        // The emitted Add event restores Items and walks the source grid's selected rows through
        // its multirow iterator (Reset, then GetNext while MultiRowHasNext). It appends one new
        // Item per row with the key and shown fields, then serializes Items to XMLItems and calls
        // U_AddMultipleSelection.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");

            // With the newer row selection, values come from the per-row selection variables,
            // wrapped in scope code chosen by the AddActionRowSelectionScope setting. Only
            // variables with GenerateRowSelectionVariable are copied. The clear-selection code for
            // the same scope runs after the loop.
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);

                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode var in ChildGridNode.GridVariables)
                {
                    if (!var.ShouldShowInSelectedGrid() && !var.IsSelectedKey())
                        continue;
                    if (var.GenerateRowSelectionVariable)
                        sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + var.InternalName + " = &" + var.GridRowSelectionVariableName);
                }

                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");

                BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                // Older selection path: fields are copied from each variable's effective name on
                // the current iterator row, and the source grid's ItemSelected is set False
                // afterwards.
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode var in ChildGridNode.GridVariables)
                {
                    if (!var.ShouldShowInSelectedGrid() && !var.IsSelectedKey())
                        continue;
                    sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + var.InternalName + " = &" + var.GetEffectiveVariableName());
                }

                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");
                sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
            }

            // XMLItems is written before the user hook and again after it, so changes the hook
            // makes to Items are kept in the serialized copy.
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");

            if (hasSmoothUX)
            {
                sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return sb.ToString();
        }

        // The emitted header-checkbox Click sets each row's checkbox to the header's value,
        // assigning only where they differ. Returns null when the grid does not use the new
        // check-all, so no body is produced.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
                sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
            return null;
        }

        // The emitted row-checkbox Click recomputes the header checkbox. It starts True and
        // becomes False if any row is unchecked: three rows with one unchecked give False, and an
        // empty grid leaves it True. Returns null when the new check-all is not used.
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = True");
                sb.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
                sb.AppendLine("If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
            return null;
        }
        #endregion

        #region IMethodsGenerator Members
        // Only the SelectedGridDrop method gets parameters, and only when drag and drop is on.
        // They are the shown variables as "&" names joined by ", ": for shown variables A and C
        // and a key-only B the result is "&A, &C". Every other method gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (AllowDragAndDrop)
            {
                if (method.InternalId == "SelectedGridDrop")
                {
                    return String.Join(", ", ChildGridNode.GridVariables
                    .Where(v => v.ShouldShowInSelectedGrid())
                    .Select(varNode => "&" + varNode.InternalName));
                }
            }
            return null;
        }

        // Always false, so parameters from GetMethodParameters are used as generated rather than
        // as edited by the user.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region IVariablesGenerator Members

        // Emitted start-up code. It runs the optional old check-all header setup, restores Items
        // from XMLItems, sets Reload True so the next selected-grid Load rebuilds its rows from
        // Items, and hides the XMLItems text box.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendDeprecatedSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
        }

        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            // Only for forms that still use the deprecated multirow logic. It makes the checkbox
            // column title raw HTML holding a checkbox whose onClick calls checkallgrid with the
            // column variable's name.
            if ((this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
            {
                string variable_GXV1 = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
                sb.AppendLine("&" + variable_GXV1 + ".TitleFormat = 1");
                sb.AppendLine("&" + variable_GXV1 + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + variable_GXV1 + "'\" +  !');\" class=\"\" >'");
            }

        }

        // Declares the variables the generated code uses, in this order: Items (the SDT
        // collection), Item (its item level, named SDT name plus "Item"), XMLItems as long text,
        // Reload and row-checkbox booleans, and LoadCount as an integer. SelectedCheckAll is
        // declared only when the grid uses the new check-all. A null part yields nothing, and an
        // SDT that is missing or not a collection throws when enumeration reaches that point.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (varPart == null)
                yield break;

            SDT sdt = this.SDT.GetKBObject(varPart.Model) as SDT;
            if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

            Variable var = new Variable(varPart);
            VariableDefinitionHelper.DefineVariableOnSDTOrBC(var, sdt);
            yield return new FormVariable(var, "Items");

            var = new Variable(varPart);
            // The level name is built as the SDT name plus "Item". For an SDT named Orders this
            // looks up the level "OrdersItem".
            VariableDefinitionHelper.DefineVariableOnSDTOrBCLevel(var, sdt, sdt.Name + "Item");
            yield return new FormVariable(var, "Item");

            var = new Variable(varPart);
            var.Type = eDBType.LONGVARCHAR;
            yield return new FormVariable(var, "XMLItems");

            var = new Variable(varPart);
            var.Type = eDBType.Boolean;
            yield return new FormVariable(var, "SelectedGrid_Reload");

            var = new Variable(varPart);
            var.Type = eDBType.Boolean;
            yield return new FormVariable(var, "SelectedGrid_MultiRowItemSelected");

            var = new Variable(varPart);
            var.Type = eDBType.INT;
            yield return new FormVariable(var, "SelectedGrid_LoadCount");

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                var = new Variable(varPart);
                var.Type = eDBType.Boolean;
                yield return new FormVariable(var, "SelectedCheckAll");
            }
        }

        #endregion

        // Some checks stop at once: a missing grid, a grid type other than Default or
        // WithoutBaseTable, or the first key or shown variable with no matching SDT item. The
        // collection, key and shown-variable checks instead record an error and continue, so
        // several of them can be reported in one pass.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool valid = true;

            // ChildGridNode returns the grid child wherever it sits among the children, or null.
            if (ChildGridNode == null)
            {
                output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            if (ChildGridNode.GridType != BaseGridNode.GridType_Enum.Default
                && ChildGridNode.GridType != BaseGridNode.GridType_Enum.WithoutBaseTable)
            {
                output.Add(new OutputError(Messages.MultipleSelectionChildMustBeWithoutBaseTable, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            SDT sdt = SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

            if (!sdt.SDTStructure.Root.IsCollection)
            {
                output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, Messages.SDT) }));
                valid = false;
            }

            // A single pass ORs the flags over all grid variables, so one key and one shown
            // variable anywhere are enough.
            bool gridHasKey = false;
            bool gridHasVisibleVariable = false;
            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
            {
                gridHasKey |= var.IsSelectedKey();
                gridHasVisibleVariable |= var.ShouldShowInSelectedGrid();
            }

            if (!gridHasKey)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(ChildGridNode) }));
                valid = false;
            }

            if (!gridHasVisibleVariable)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(ChildGridNode) }));
                valid = false;
            }

            // Only variables the selected grid actually uses must exist in the SDT, because Add,
            // Drop and Load copy exactly those fields.
            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
            {
                if (!var.IsSelectedKey() && !var.ShouldShowInSelectedGrid())
                    continue;

                string variableName = var.GetEffectiveVariableName();

                bool found = false;

                // Matching covers only leaf SDTItems directly under the root, compared by exact,
                // case-sensitive name. A grid variable "Id" matches an item "Id" but not "id", nor
                // an item inside a nested level.
                foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
                {
                    if (item.IsLeafItem && item is SDTItem && String.Equals(((SDTItem)item).Name, variableName))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    output.Add(new OutputError(String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }

            return valid;
        }

       

        #region IGetRowsCells Members

        // A single row of three cell labels naming the classic layout's columns in the order
        // GetWebForm writes them.
        public string[][] GetRowsCells()
        {
            return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
        }

        #endregion
        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 19930;
        }
    }
}
