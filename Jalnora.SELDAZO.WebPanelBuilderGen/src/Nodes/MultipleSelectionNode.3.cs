/*
 * Builds a multiple-selection panel: the child grid is the source list, two image buttons add or
 * remove rows, and a second "selected" grid shows the chosen items. The chosen items live in an
 * SDT collection variable, which is stored as XML in a separate form variable. The Add, Remove and
 * Drop event code each load that collection with FromXml, change it, and write it back with ToXml.
 * Layout comes from GetWebForm or GetAbstractWebForm, depending on the root form's generator.
 * Event bodies come from the methods marked BaseDesignerNodeMethodImplementer, the needed
 * variables come from GetVariables, and InternalValidateData checks that the grid and the SDT
 * agree.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Variables;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Attribute;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.WebForms;
using Artech.Genexus.Common.Resolvers;
using System.Xml.Serialization;
using Artech.Genexus.Common.Parts.SDT;

using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using Artech.Genexus.Common.Tables;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Properties;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;

using C = LanviRa.Resources.Messages;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition below pairs an id with a name template that holds {InternalName}. The code
    // in this class refers to variables, controls and events only through these ids, via
    // GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId, so renaming a template
    // changes every generated reference at once.
    [NodeDefinition("MultipleSelection", false, "WebPanel", InternalNameVisible = true, ChildrenOrdered = false)]
    [VariableDefAttribute("XMLItems", VariableVisibilityType_Enum.Default, "XMLItems_{InternalName}", false)]
    [VariableDef("Items", VariableVisibilityType_Enum.Default, "{InternalName}Items", true)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Default, "Reload_{InternalName}", false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Default, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Default, "SelectedGridLoadCount_{InternalName}", false)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Default, "SelectedCheckAll_{InternalName}", false)]
    [MethodDef("IsInCollection", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Default, "'IsInCollection({InternalName})'", false)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "SelectedUItemsMainTable_{InternalName}", true)]
    [ControlDef("RemoveItem", ControlType_Enum.Other, ControlVisibilityType_Enum.Default, "{InternalName}_Add", true)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("GridContainer", ControlType_Enum.Other, ControlVisibilityType_Enum.Default, "GridContainer_{InternalName}", false)]
    [VariableDef("Item", VariableVisibilityType_Enum.Default, "{InternalName}Item", true)]
    [ControlDef("AddItem", ControlType_Enum.Other, ControlVisibilityType_Enum.Default, "{InternalName}_Remove", true)]
    [ControlDef("GridSelectedItems", ControlType_Enum.Other, ControlVisibilityType_Enum.Default, "SelectedGrid_{InternalName}", false)]
    [MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'Remove({InternalName})'", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'Add({InternalName})'", true)]
    [MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Virtual, "'U_RemoveMultipleSelection({InternalName})'", false)]
    [MethodDef("U_AddMultipleSelection", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Virtual, "'U_AddMultipleSelection({InternalName})'", false)]
    [MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "&SelectedCheckAll_{InternalName}.Click", true)]
    [MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "SelectedGrid_{InternalName}.Load", false)]
    [MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("LoadOtherColumns", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Virtual, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "TableGridContainerMultipleSelection_{InternalName}", true)]
    public class MultipleSelectionNode : BaseDesignerNode, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, IGetRowsCells
    {

        // The SDT whose collection backs the selected items. GetVariables throws and
        // InternalValidateData reports an error when its root is not a collection.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Shown only when the root form generator is not Abstract (see IsVisibleProperty). When
        // true, GetSelectedGrid wraps the selected grid in a "Section_Scroll" section sized by
        // Width and Height.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Category("Appearance")]
        public Boolean Scroll
        {
            get { return GetPropertyValue<Boolean>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Visible only while Scroll is set on a non-abstract form. An empty value adds no HEIGHT
        // entry to the scroll section, so the section keeps whatever size it would otherwise have.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Appearance")]
        public String Height
        {
            get { return GetPropertyValue<String>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // Same rules as Height: an empty value adds no WIDTH entry to the scroll section's
        // properties.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Appearance")]
        public String Width
        {
            get { return GetPropertyValue<String>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Class name for the selected grid, passed through ToString in both the classic and the
        // responsive layout.
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("Grid_WorkWith")]
        [System.ComponentModel.Description("Selected Grid Class")]
        [System.ComponentModel.Category("Appearance")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // The default comes from the designer settings through GetDefaultValue. Both layouts
        // dereference EntityKey on this reference to get the add button's image.
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        // Like AddImage, the default comes from settings, and both layouts read EntityKey from
        // this reference for the remove button.
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // When true, the selected grid gets AllowDrag and AllowDrop, and a Drop event body and
        // Drop parameters are generated. When false, GenerateSelectedGridDropMethod and
        // GetMethodParameters both return null.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Used only with the Abstract generator, where IsVisibleProperty shows it. Its default is
        // the fixed layout built in GetDefaultValue.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Visibility depends on the root WebFormNode's generator. Scroll, Height and Width appear
        // only for non-abstract forms, and ResponsiveSizes appears only for abstract ones, so a
        // form never shows both sets of options.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Scroll":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
                case "Height":
                case "Width":
                    // Scroll is read from the supplied property bag rather than from this node, so
                    // the answer follows the value being edited in that bag.
                    if (propertyBag.GetPropertyValue<Boolean>("Scroll"))
                        return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;

                    return false;
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;

            }
            // Any property that uses a visibility resolver but has no case above ends here with an
            // exception. A new such property needs its own case.
            throw new WebPanelDesignerException(string.Format(C.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        // Settings are fetched before the switch, so even the ResponsiveSizes case needs the
        // part's WebPanelDesignerSettings to be available. Each handled case returns true with the
        // value filled in.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings multipleSelSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            switch (propertyName)
            {
                case "AddImage":
                    value = multipleSelSettings.AddImage;
                    return true;
                case "RemoveImage":
                    value = multipleSelSettings.RemoveImage;
                    return true;
                case "AllowDragAndDrop":
                    value = multipleSelSettings.AllowDragAndDrop;
                    return true;
                case "ResponsiveSizes":
                    // The literal describes two scales, "sm" and "lg", each with one row of two
                    // cells. On "sm" the first cell has width 50 and the second width 8 with
                    // offset 0. On "lg" the first cell is left empty and the second again has
                    // width 8, offset 0.
                    value = new ResponsiveSizesConverter().ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                    return true;
            }
            // Unhandled property names throw instead of returning false, so every property given a
            // default resolver needs a case here.
            throw new WebPanelDesignerException(string.Format(C.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        // Grid types are offered only while no BaseGridNode child exists, and AttributesNode only
        // while none exists. For example, after a GridNode is added, only AttributesNode is still
        // offered; once both exist, nothing is offered.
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

        // Returns a new dictionary on every call. Sortable is always false, and the drag flags are
        // added only when AllowDragAndDrop is set. Because each call gets its own instance,
        // GetSelectedGrid can clear and refill it for its columns.
        private Dictionary<string, object> GetPropertiesForSelectedGrid()
        {
            var propertiesGrid = new Dictionary<string, object>();
            propertiesGrid.Add("Sortable", false);
            if (AllowDragAndDrop)
            {
                propertiesGrid.Add("AllowDrag", true);
                propertiesGrid.Add("AllowDrop", true);
            }

            return propertiesGrid;
        }

        // The grid child is found by type. GetSupportChildsTypes allows one grid and one
        // AttributesNode in any order.
        private BaseGridNode ChildGridNode => GetChildByType<BaseGridNode>();

        #region Web Form
        // Classic layout: one table row with three cells, in the same order as the labels from
        // GetRowsCells. The cells hold the source grid, the remove and add images, and then the
        // XMLItems variable plus the selected grid. Without a grid child it throws instead of
        // emitting a partial table.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                sb.Append(WebForm.BeginTable(InternalName, string.Empty));

                sb.Append("<TR>");
                sb.Append("<TD valign=\"top\">");
                sb.Append(ChildGridNode.GetWebForm(webFormPart));
                sb.Append("</TD>");

                sb.Append("<TD>");
                Dictionary<string, object> imageRemoveProp = new Dictionary<string, object>();

                // An alt entry is added only for a non-empty tooltip. The tooltip itself is still
                // passed to WebForm.Image as its own argument.
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                    imageRemoveProp.Add("alt", settings.RemoveImageTooltip);

                // The remove image is placed above the add image and is bound to the generated
                // 'Remove(...)' event name.
                sb.Append(WebForm.Image(string.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, imageRemoveProp));
                Dictionary<string, object> imageAddProp = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                    imageAddProp.Add("alt", settings.AddImageToolTip);

                sb.Append(WebForm.Image(string.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, imageAddProp));
                sb.Append("</TD>");

                sb.Append("<TD valign=\"top\">");
                // XMLItems is placed on the form because it holds the serialized Items collection
                // that the Add, Remove and Drop bodies read with FromXml and rewrite with ToXml.
                // AppendInitializationCode sets it invisible.
                sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
                sb.Append(GetSelectedGrid(webFormPart));
                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(WebForm.EndTable());
                return sb.ToString();
            }

            throw new WebPanelDesignerException(string.Format(C.MultipleSelectionErrorChildGridNotFound, this.InternalName));
        }

        #region SelectedGrid
        // Builds the selected grid: an optional scroll section, an optional check-all wrapper, a
        // grid whose first column is the row checkbox followed by one read-only column per key or
        // shown variable, and then any AttributesNode child inside the same section.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            var properties = GetPropertiesForSelectedGrid();

            string sectionName = string.Empty;
            var sectionProps = new Dictionary<string, object>();

            // Without Scroll, the section name stays empty and no size entries are added, but a
            // section is still opened so the closing call at the end always has a match.
            if (Scroll)
            {
                sectionName = "Section_Scroll";
                if (!string.IsNullOrEmpty(Width))
                    sectionProps.Add("WIDTH", Width);
                if (!string.IsNullOrEmpty(Height))
                    sectionProps.Add("HEIGHT", Height);
            }

            sb.Append(WebForm.BeginSection("", sectionName, sectionProps));

            // The same ShouldGenerateNewCheckAll test is repeated after the grid to close this
            // table. Both tests must stay identical, or the emitted markup is left unbalanced.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.BeginTableCell());
            }

            // The grid uses Theme as its class and the Sortable and drag properties from
            // GetPropertiesForSelectedGrid.
            sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, properties));
            sb.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

            // The dictionary is reused for the columns: once cleared, it carries only ColReadOnly,
            // so the drag and sort flags meant for the grid are not applied to each column.
            properties.Clear();
            properties.Add("ColReadOnly", true);
            foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
            {
                // Key variables are emitted even when they are not shown, so Remove and Load
                // always have the key columns. ShouldShowInSelectedGrid is passed along as an
                // argument, so shown and key-only columns differ only in that flag.
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                {
                    sb.Append(WebForm.GridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, variable.ShouldShowInSelectedGrid(), null, properties));
                }
            }
            sb.Append(WebForm.EndGrid());

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }

            // The AttributesNode form is nested inside the outer section, so it sits in the scroll
            // area together with the grid.
            if (GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }

            // This closes the section opened by BeginSection at the top of the method.
            sb.Append(WebFormHelper.EndSection());

            return sb.ToString();
        }
        #endregion
        #endregion

        #region Abstract Web Form
        // Responsive layout: one main section with three items. They hold the source grid in its
        // container, the remove and add action images, and a selected-items section containing
        // XMLItems and the selected grid. It throws when no grid child exists.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() == null)
                throw new WebPanelDesignerException(string.Format(C.MultipleSelectionErrorChildGridNotFound, this.InternalName));

            StringBuilder sb = new StringBuilder();
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("GridContainer"), "K2BT_MultipleSelectionGridContainer"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            AppendMultipleSelectionActionsAbstractWebForm(sb, settings);
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("SelectedItemsMainTable"), "K2BT_MultipleSelectionSelectedItems LanviRaTable_ComponentWithoutTitleContainer"));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.EndSection());

            return sb.ToString();
        }


        // Unlike the classic layout, the event name travels in an "eventGX" entry of the property
        // dictionary. A non-empty tooltip is set as both alt and title, and the remove image again
        // comes before the add image.
        private void AppendMultipleSelectionActionsAbstractWebForm(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            Dictionary<string, object> imageRemoveProp = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                imageRemoveProp.Add("alt", settings.RemoveImageTooltip);
            if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                imageRemoveProp.Add("title", settings.RemoveImageTooltip);

            imageRemoveProp.Add("eventGX", GetEventNameFromId("Remove"));
            sb.Append(WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), imageRemoveProp));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());

            Dictionary<string, object> imageAddProp = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                imageAddProp.Add("alt", settings.AddImageToolTip);
            if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                imageAddProp.Add("title", settings.AddImageToolTip);

            imageAddProp.Add("eventGX", GetEventNameFromId("Add"));
            sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), imageAddProp));

            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
        }
        #region Abstract SelectedGrid
        // Builds a responsive table. Its first row holds the selected grid, optionally wrapped
        // with the check-all variable. A second row holds the AttributesNode form when that child
        // exists. The caller passes in the settings already loaded.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {

            StringBuilder sb = new StringBuilder();
            var properties = GetPropertiesForSelectedGrid();

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginSectionItem());
                var checkAllProperties = new Dictionary<string, object>();
                // The check-all variable gets labelPosition "None" in its own properties
                // dictionary, separate from the one used for the grid.
                checkAllProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
                sb.Append(WebLayoutHelper.EndSectionItem());
                sb.Append(WebLayoutHelper.BeginSectionItem());
            }

            sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, properties));
            var dict = new Dictionary<string, object>();
            dict["ColumnClass"] = "LanviRaGridColumn";
            // The first column is the row checkbox variable, with its own "LanviRaGridColumn"
            // column class.
            sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, dict));
            foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
            {
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                {
                    Dictionary<string, object> variableProperties = new Dictionary<string, object>();
                    // A VariableNode supplies its own grid properties as a base. The four keys
                    // assigned next override any entries of the same name.
                    if (variable is VariableNode)
                        variableProperties = (variable as VariableNode).GetPropertiesForGridVariable();

                    variableProperties["ReturnOnClick"] = false;
                    variableProperties["ColReadOnly"] = true;
                    // Responsive column classes come from the variable's ExtraSmall, Small, Medium
                    // and Large show flags, joined with single spaces into one class string.
                    string gridCellResponsiveSizes = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, variable.ShowInExtraSmall, variable.ShowInSmall, variable.ShowInMedium, variable.ShowInLarge).ToArray());
                    variableProperties["ColumnClass"] = gridCellResponsiveSizes;
                    // ColVisible follows the variable's Visible flag here, whereas the classic
                    // layout passes ShouldShowInSelectedGrid.
                    variableProperties["ColVisible"] = variable.Visible;
                    sb.Append(WebLayoutHelper.SimpleGridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, null, variableProperties));
                }
            }
            sb.Append(WebLayoutHelper.EndSimpleGrid());

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.EndSectionItem());
                sb.Append(WebLayoutHelper.EndSection());
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // The extra row, with a nested responsive table around the AttributesNode form, is
            // emitted only when that child exists.
            if (GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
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
        #endregion

        #region Event Methods
        // Both virtual user subroutines, U_AddMultipleSelection and U_RemoveMultipleSelection,
        // start from the same one-line comment body, which the user then fills in.
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return sb.ToString();
        }

        #region SelectedGridDrop
        // Drop body: it loads Items from XML and runs IsInCollection. Only when no item with the
        // same keys exists does it build a new Item from the dropped values, add it and
        // reserialize. It then clears the source grid's ItemSelected flag, calls
        // U_AddMultipleSelection and, with smooth UX, refreshes both grids. It returns null when
        // drag and drop is off.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (!this.AllowDragAndDrop)
                return null;

            bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems")));
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("IsInCollection")));
            // InCollection is a variable of the root element, not of this node, and the
            // IsInCollection subroutine sets it.
            sb.AppendLine(string.Format("If not &{0}", (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("InCollection")));

            sb.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("Item")));

            foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
            {
                if (variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey())
                {
                    // Each key or shown field is copied from the Drop parameter of the same
                    // internal name. For example, with an Item variable XItem and a grid variable
                    // Id, the line reads "&XItem.Id= &Id".
                    sb.AppendLine(string.Format("&{0}.{1}= &{1}", this.GetVariableNameFromId("Item"), variable.InternalName));
                }
            }

            sb.AppendLine(string.Format("&{0}.Add(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));
            sb.AppendLine(string.Format("&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));
            sb.AppendLine("EndIf");

            // The source grid's ItemSelected is reset after every drop, whether or not an item was
            // added.
            sb.AppendLine(string.Format("&{0} = false", this.ChildGridNode.GetVariableNameFromId("ItemSelected")));
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("U_AddMultipleSelection")));

            // With the newer row-selection scheme, the child grid appends its own code for
            // removing the item from its selection.
            if (this.ChildGridNode.ShouldGenerateNewRowSelection())
                this.ChildGridNode.GenerateRemoveItemSubroutine(sb);

            // Explicit Refresh calls for both grids are emitted only when the root form uses
            // smooth UX.
            if (hasSmoothUX)
            {
                sb.AppendLine(string.Format("{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid")));
                sb.AppendLine(string.Format("{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems")));
            }
            return sb.ToString();
        }
        #endregion

        #region SelectedGridLoad
        // LoadOtherColumns is a virtual user subroutine that starts with an empty body. The Load
        // code calls it once per row so users can fill extra columns.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }
        // Load event. When Reload is False, existing selected-grid lines are loaded again as they
        // are. When Reload is True, rows are rebuilt from Items with a 1-based counter. For
        // example, with Count 3 the counter loads items 1, 2 and 3 and exits at 4. An empty
        // collection exits at once, because 1 > 0.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();

            // The header check-all starts False on every load, and rows loaded from Items also
            // start unchecked.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine(string.Format("&{0} = False", this.GetVariableNameFromId("SelectedCheckAll")));

            sb.AppendLine(string.Format("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload")));
            sb.AppendLine(string.Format("For Each line In {0}", this.GetControlNameFromId("GridSelectedItems")));
            sb.AppendLine("Load");
            sb.AppendLine("EndFor");
            sb.AppendLine("Else");
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount")));
            sb.AppendLine("Do While True");
            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount")));
            sb.AppendLine(string.Format("If &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items")));
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine(string.Format("&{0} = False", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));

            foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
            {
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                {
                    // Each key or shown column variable is filled from the Items element at the
                    // current counter. For example, with Items XItems, counter C, and a variable
                    // whose selected name is SelId and internal name Id, the line reads "&SelId =
                    // &XItems.Item(&C).Id".
                    sb.AppendLine(string.Format("&{0} = &{1}.Item(&{2}).{3}", variable.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), variable.InternalName));
                }
            }

            sb.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
            sb.AppendLine("Load");
            sb.AppendLine("EndDo");
            sb.AppendLine("EndIf");
            return sb.ToString();
        }
        #endregion

        // Sets the root's InCollection to False, then loops Items with Item as the loop variable.
        // The first element whose keys all match the current row values sets it True and exits.
        // With keys A and B, the test reads "&A = &XItem.A and &B = &XItem.B".
        // InternalValidateData reports an error when no key variable exists.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();
            string inCollectionVariable = (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("InCollection");

            sb.AppendLine(string.Format("&{0} = False", inCollectionVariable));
            sb.AppendLine(string.Format("For &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items")));
            IEnumerable<string> keyConditions = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(GetEffectiveKeyCondition);
            sb.AppendLine(string.Format("If {0}", string.Join(" and ", keyConditions.ToArray())));
            sb.AppendLine();
            sb.AppendLine(string.Format("&{0} = True", inCollectionVariable));
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            return sb.ToString();
        }

        #region SelectedGridLoadOtherCollumns
        // For each checked selected-grid line, finds the Items element whose keys match that
        // line's selected variables and removes it by position. It then clears the checkbox,
        // reserializes, calls U_RemoveMultipleSelection and optionally refreshes both grids.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems")));
            sb.AppendLine(string.Format("For Each line in {0}", this.GetControlNameFromId("GridSelectedItems")));
            sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
            // LoadCount is reused here to hold the found position. It is reset to 0 for each
            // checked line, so a line with no matching item removes nothing.
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount")));
            sb.AppendLine(string.Format("For &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items")));
            IEnumerable<string> keyConditions = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(GetSelectedKeyCondition);
            sb.AppendLine(string.Format("If {0}", string.Join(" and ", keyConditions.ToArray())));
            // IndexOf is taken and the inner loop exits before Remove runs, so the collection is
            // never changed while it is being iterated. For example, with items [a, b, c], a row
            // matching b gives 2 and then Remove(2). The check below treats 0 as no match.
            sb.AppendLine(string.Format("&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine(string.Format("If &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount")));
            sb.AppendLine(string.Format("&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount")));
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine(string.Format("&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
            sb.AppendLine(string.Format("&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));

            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("U_RemoveMultipleSelection")));

            if (hasSmoothUX)
            {
                sb.AppendLine(string.Format("{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid")));
                sb.AppendLine(string.Format("{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems")));
            }

            return sb.ToString();
        }
        #endregion
        #region SelectedGridAdd
        // Add body: both branches walk the source grid's selected rows with the iterator, calling
        // ResetMultirowIterator, then GetNextMultirowItem, then looping while MultiRowHasNext, and
        // fetching the next row at the bottom of the loop. Each row becomes a new Item in Items.
        // The newer row-selection branch wraps this in scope code from the settings and clears the
        // selection afterwards. The older branch just resets ItemSelected.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems")));

            if (this.ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
                sb.AppendLine(string.Format("Do {0}", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
                sb.AppendLine(string.Format("Do {0}", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
                sb.AppendLine(string.Format("Do While &{0} = True", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext")));
                sb.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("Item")));
                foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
                {
                    // In this branch, values are copied from each variable's row-selection
                    // variable, so key or shown variables without GenerateRowSelectionVariable are
                    // left unset on the new Item.
                    if ((variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey()) && variable.GenerateRowSelectionVariable)
                    {
                        sb.AppendLine(string.Format("&{0}.{1} = &{2}", this.GetVariableNameFromId("Item"), variable.InternalName, variable.GridRowSelectionVariableName));
                    }
                }
                sb.AppendLine(string.Format("&{0}.Add(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));
                sb.AppendLine(string.Format("Do {0}", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
                sb.AppendLine("EndDo");
                BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                sb.AppendLine(string.Format("Do {0}", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
                sb.AppendLine(string.Format("Do {0}", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
                sb.AppendLine(string.Format("Do While &{0} = True", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext")));
                sb.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("Item")));
                foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
                {
                    if (variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey())
                    {
                        // In the older branch, values come from each variable's effective name,
                        // for the current row the iterator has positioned.
                        sb.AppendLine(string.Format("&{0}.{1} = &{2}", this.GetVariableNameFromId("Item"), variable.InternalName, variable.GetEffectiveVariableName()));
                    }
                }
                sb.AppendLine(string.Format("&{0}.Add(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));
                sb.AppendLine(string.Format("Do {0}", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
                sb.AppendLine("EndDo");
                sb.AppendLine(string.Format("&{0} = False", this.ChildGridNode.GetVariableNameFromId("ItemSelected")));
            }

            // XMLItems is written before U_AddMultipleSelection so the user code sees the updated
            // list, and written again after it so any change that code makes to Items is kept.
            sb.AppendLine(string.Format("&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("U_AddMultipleSelection")));
            sb.AppendLine(string.Format("&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));

            if (hasSmoothUX)
            {
                sb.AppendLine(string.Format("{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid")));
                sb.AppendLine(string.Format("{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems")));
            }

            return sb.ToString();
        }
        #endregion

        // Copies the header check-all value into every selected-grid row, writing only the rows
        // whose value differs. It returns null unless the child grid uses the newer check-all.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
                return null;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("For Each Line in {0}", this.GetControlNameFromId("GridSelectedItems")));
            sb.AppendLine(string.Format("If &{0} <> &{1}", this.GetVariableNameFromId("SelectedCheckAll"), this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
            sb.AppendLine(string.Format("&{0} = &{1} ", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), this.GetVariableNameFromId("SelectedCheckAll")));
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            return sb.ToString();
        }

        // Recomputes the header check-all as the AND of all rows: it starts True and any unchecked
        // row sets it False. For example, three rows with one unchecked give False. An empty grid
        // leaves it True.
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("SelectedCheckAll")));
                sb.AppendLine(string.Format("For Each Line in {0}", this.GetControlNameFromId("GridSelectedItems")));
                sb.AppendLine(string.Format("If not &{0}", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
                sb.AppendLine(string.Format("&{0} = False", this.GetVariableNameFromId("SelectedCheckAll")));
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
            return null;
        }
        #endregion

        #region Methods Generator
        // Only SelectedGridDrop takes parameters, and only when drag and drop is on. For example,
        // a key Id and a shown Name give "&Id, &Name". Every other method gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (!this.AllowDragAndDrop)
                return null;

            switch (method.InternalId)
            {
                case "SelectedGridDrop":
                    // Drop parameters are the visible and key selected-grid variables by internal
                    // name, matching the variables the Drop body assigns.
                    return string.Join(", ", from v in ChildGridNode.GridVariables where v.ShouldShowInSelectedGrid() || v.IsSelectedKey() select string.Format("&{0}", v.InternalName));
            }
            return null;
        }

        // Generated parameter lists always replace any the user has edited.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        #region
        #region Variables Generator
        // Emits the deprecated check-all header first, then loads Items from XML. It sets Reload
        // True so the Load event rebuilds rows from Items, and hides the XMLItems variable.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            this.AppendDeprecatedSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine(string.Format("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems")));
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("SelectedGrid_Reload")));
            sb.AppendLine(string.Format("&{0}.Visible = False", this.GetVariableNameFromId("XMLItems")));
        }
        // Only when the root asks for the deprecated multirow logic: the row checkbox column gets
        // title format 1 and an HTML checkbox title whose onClick calls checkallgrid with this
        // variable's name.
        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
            {
                string varName = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
                sb.AppendLine(string.Format("&{0}.TitleFormat = 1", varName));
                sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"\" >'", varName));
            }
        }
        // Yields lazily, so the collection check and the throw happen only when enumeration
        // starts. A null part yields nothing. The item variable is defined on the SDT level named
        // after the SDT plus "Item"; for example, an SDT named Prod gives the level ProdItem.
        // SelectedCheckAll is added only under the same condition that the form and event code use
        // to refer to it.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (varPart == null)
                yield break;

            Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(varPart.Model) as Genexus.Common.Objects.SDT;
            if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                throw new WebPanelDesignerException(C.MultipleSelectionSDTMustBeCollection);

            //SDT Variable
            Genexus.Common.Variable itemsSDTVar = new Genexus.Common.Variable(varPart);
            VariableDefinitionHelper.DefineVariableOnSDTOrBC(itemsSDTVar, sdt);
            yield return new FormVariable(itemsSDTVar, "Items");

            //SDT Collection Item Variable
            Genexus.Common.Variable itemSDTVar = new Genexus.Common.Variable(varPart);
            VariableDefinitionHelper.DefineVariableOnSDTOrBCLevel(itemSDTVar, sdt, String.Concat(sdt.Name, "Item"));
            yield return new FormVariable(itemSDTVar, "Item");

            yield return new FormVariable(new Genexus.Common.Variable(varPart) { Type = eDBType.VARCHAR }, "XMLItems");
            yield return new FormVariable(new Genexus.Common.Variable(varPart) { Type = eDBType.BOOLEAN }, "SelectedGrid_Reload");
            yield return new FormVariable(new Genexus.Common.Variable(varPart) { Type = eDBType.BOOLEAN }, "SelectedGrid_MultiRowItemSelected");
            yield return new FormVariable(new Genexus.Common.Variable(varPart) { Type = eDBType.NUMERIC }, "SelectedGrid_LoadCount");
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
                yield return new FormVariable(new Genexus.Common.Variable(varPart) { Type = eDBType.BOOLEAN }, "SelectedCheckAll");
        }
        #endregion
        #endregion

        // Checks run in order. A missing grid or a grid type other than Default or
        // WithoutBaseTable stops at once. A non-collection SDT root and the absence of any key or
        // of any shown variable each add an error but let checking go on. The first key or shown
        // variable with no matching SDT item stops everything.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool retValue = true;

            // ChildGridNode looks the grid up by type, so this is null only when no grid child
            // exists.
            if (this.ChildGridNode == null)
            {
                output.Add(new OutputError(C.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            // Only grids of type Default or WithoutBaseTable pass. Any other type adds an error
            // and returns before the SDT is examined.
            if (this.ChildGridNode.GridType != BaseGridNode.GridType_Enum.Default && this.ChildGridNode.GridType != BaseGridNode.GridType_Enum.WithoutBaseTable)
            {
                output.Add(new OutputError(C.MultipleSelectionChildMustBeWithoutBaseTable, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.SDT;
            if (!sdt.SDTStructure.Root.IsCollection)
            {
                output.Add(new OutputError(C.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, C.SDT) }));
                retValue = false;
            }

            bool foundSelectedKeyVariable = false;
            bool foundVisibleVariable = false;
            foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
            {
                // The flags accumulate over all variables, so one key variable and one shown
                // variable anywhere in the grid are enough.
                foundSelectedKeyVariable |= variable.IsSelectedKey();
                foundVisibleVariable |= variable.ShouldShowInSelectedGrid();
            }
            if (!foundSelectedKeyVariable)
            {
                output.Add(new OutputError(C.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this.ChildGridNode) }));
                retValue = false;
            }
            if (!foundVisibleVariable)
            {
                output.Add(new OutputError(C.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this.ChildGridNode) }));
                retValue = false;
            }

            foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
            {
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                {
                    string SDTItemName = variable.GetEffectiveVariableName();
                    bool found = false;
                    // Only leaf SDTItem entries directly under the root level are searched. The
                    // comparison is ordinal and case-sensitive, so a variable "ProductId" does not
                    // match an item "productid".
                    foreach (ISDTStructureItem item in ((StructureItem<SDTLevelEntity>)sdt.SDTStructure.Root).Items)
                    {
                        if (item.IsLeafItem && item is SDTItem && String.Equals((item as SDTItem).Name, SDTItemName))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        output.Add(new OutputError(string.Format(C.MultipleSelectionSDTMustMatchGridVariables, SDTItemName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                }
            }
            return retValue;
        }

        // One layout row with three labels, in the same order as the three cells that GetWebForm
        // emits.
        public string[][] GetRowsCells()
        {
            return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
        }

        public override int GetHelpPageId()
        {
            return 19930;
        }

        // Compares the current source-grid value with the Item field. For example, an effective
        // name Id and an Item variable XItem give "&Id = &XItem.Id". IsInCollection joins these
        // conditions with "and".
        private string GetEffectiveKeyCondition(IGridVariableNode varNode)
        {
            return String.Concat("&", varNode.GetEffectiveVariableName(), " = &", this.GetVariableNameFromId("Item"), ".", varNode.InternalName);
        }

        // Compares the selected-grid column variable with the Item field. For example, a selected
        // name SelId gives "&SelId = &XItem.Id". Remove joins these conditions to find the checked
        // row's item.
        private string GetSelectedKeyCondition(IGridVariableNode varNode)
        {
            return String.Concat("&", varNode.SelectedVariableName, " = &", this.GetVariableNameFromId("Item"), ".", varNode.InternalName);
        }
    }

}
