/*
 * Builds a designer node that pairs a source grid child with a second grid of chosen rows, and
 * emits both the form markup and the GeneXus event code that moves rows between the two grids.
 * GetWebForm and GetAbstractWebForm lay out three cells: the source grid, the Remove and Add
 * images, and the XMLItems variable with the selected grid. The Generate* methods emit the Add,
 * Remove, Drop, Load, IsInCollection and check-all code. The chosen rows live in the Items
 * collection. Add, Remove and Drop read Items back with FromXml from XMLItems at their start and
 * write it back with ToXml before they end. Most generators reach the source grid through
 * ChildGridNode and keep only the variables that pass IsSelectedKey or ShouldShowInSelectedGrid,
 * and InternalValidateData checks that the SDT's root items match those variables by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties.ResourcesHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Properties.HTMLSFL;
using System.Collections;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers.DataObjects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editors.ResponsiveColumn;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Designer node that lays out a source grid, add and remove images, and a grid of chosen
    // items. The chosen items are held in an SDT collection and round-tripped through the XMLItems
    // variable between events. ChildGridNode finds the child grid by type, wherever it sits among
    // the children.
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", UseRegion = false)]
    [MethodDef("U_AddMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_AddMultipleSelection({InternalName})'", UseRegion = false)]
    [MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Load", UseRegion = false)]
    [MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'IsInCollection({InternalName})'", UseRegion = false)]
    [MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&SelectedCheckAll_{InternalName}.Click", UseRegion = true)]
    [MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", UseRegion = true)]
    [MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Remove({InternalName})'", UseRegion = true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Add({InternalName})'", UseRegion = true)]
    [MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", UseRegion = false)]
    [MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Drop", UseRegion = true)]                        

    [VariableDef("Items", VariableVisibilityType_Enum.Public, "{InternalName}Items", UseRegion = true)]
    [VariableDef("Item", VariableVisibilityType_Enum.Public, "{InternalName}Item", UseRegion = true)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Public, "Reload_{InternalName}", UseRegion = false)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Public, "SelectedGridLoadCount_{InternalName}", UseRegion = false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Public, "SelectedGridMultiRowItemSelected_{InternalName}", UseRegion = false)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Public, "SelectedCheckAll_{InternalName}", UseRegion = false)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.Public, "XMLItems_{InternalName}", UseRegion = false)]

    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "TableGridContainerMultipleSelection_{InternalName}", UseRegion = true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTableContainer_{InternalName}", UseRegion = true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTable_{InternalName}", UseRegion = true)]
    [ControlDef("GridSelectedItems", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "SelectedGrid_{InternalName}", UseRegion = false)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", UseRegion = true)]
    [ControlDef("AddItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}_Remove", UseRegion = true)]
    [ControlDef("RemoveItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}_Add", UseRegion = true)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "MainMultipleSelectionResponsiveTable_{InternalName}", UseRegion = true)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "SelectedUItemsMainTable_{InternalName}", UseRegion = true)]

    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        // The chosen-items SDT. GetVariables types Items on it and Item on its level, and both
        // GetVariables and InternalValidateData report an error unless its root is a collection.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Used only by the classic layout. GetSelectedGrid wraps the selected grid in a
        // Section_Scroll section when this is set, and IsVisibleProperty hides it under SmoothUX.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(false)]
        [Category("Appearance")]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Applied as the HEIGHT of the scroll section only when Scroll is true and the value is
        // non-empty, so the empty default leaves the section without a height.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // Applied as the WIDTH of the scroll section under the same two conditions as Height.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Class of the selected grid only. Its ToString result goes to BeginGrid and
        // BeginSimpleGrid, and the source grid is rendered by its own node.
        [NodePropertyDefinition()]
        [DefaultValue("Grid_WorkWith")]
        [Category("Appearance")]
        [Description("Selected Grid Class")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // Its default is copied from WebPanelDesignerSettings in GetDefaultValue. Both layouts
        // read its EntityKey to render the Add image, and it is marked NotNull.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        // Defaults from the designer settings like AddImage. Its EntityKey feeds the Remove image
        // in both layouts.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // Turns on AllowDrag and AllowDrop for the selected grid. It also gates both the drop
        // event body and that event's parameter list. Its default is read from the designer
        // settings.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Passed only to the outer responsive table in GetAbstractWebForm. Its default is parsed
        // in GetDefaultValue, and it is shown only under SmoothUX.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Scroll and ResponsiveSizes are shown for opposite generators, so exactly one of them
        // appears in the designer. Width and Height also need Scroll to be on. Any property name
        // without a case here throws WebPanelDesignerException.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Scroll":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;

                case "Width":
                    {
                        // Example: with Scroll false, Width is hidden on every generator. With
                        // Scroll true, it is hidden only under SmoothUX.
                        if (propertyBag.GetPropertyValue<bool>("Scroll") == true)
                            return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;
                        else
                            return false;
                    }

                case "Height":
                    {
                        if (propertyBag.GetPropertyValue<bool>("Scroll") == true)
                            return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;
                        else
                            return false;
                    }

                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmoothUX;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        // AddImage, RemoveImage and AllowDragAndDrop are copied from the form's
        // WebPanelDesignerSettings at the time of the call. Every handled case returns true, and
        // unknown names throw instead of returning false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "AddImage":
                    {
                        WebPanelDesignerSettings webPanelDesignerSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = webPanelDesignerSettings.AddImage;
                        return true;
                    }

                case "RemoveImage":
                    {
                        WebPanelDesignerSettings webPanelDesignerSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = webPanelDesignerSettings.RemoveImage;
                        return true;
                    }

                case "AllowDragAndDrop":
                    {
                        WebPanelDesignerSettings webPanelDesignerSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = webPanelDesignerSettings.AllowDragAndDrop;
                        return true;
                    }

                case "ResponsiveSizes":
                    {
                        ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
                        // Parsed from JSON: the sm and lg scales each get one row of two cell
                        // entries, and the lg row's first cell has no width set.
                        value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                        return true;
                    }

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        // Allows at most one grid child, of any of the three grid kinds, and at most one
        // AttributesNode. Once a child of a kind exists, its types stop being offered.
        protected override System.Collections.Generic.IEnumerable<System.Type> GetSupportChildsTypes()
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

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The three grid-creation commands are offered only when there are no children at all,
            // so a node that holds only an AttributesNode gets none of them.
            if (Children.Count == 0)
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
            }
            // CommandGenerateDataSDT is offered whenever a grid child exists, independently of the
            // check above.
            if (GetChildByType<BaseGridNode>() != null)
                yield return new CommandGenerateDataSDT();
        }

        // A new dictionary is built on each call. This matters because GetSelectedGrid clears and
        // refills the one it receives. Sortable is always off, and drag and drop adds both
        // AllowDrag and AllowDrop.
        private Dictionary<string, object> GetPropertiesForSelectedGrid()
        {
            Dictionary<string, object> props = new Dictionary<string, object>();
            props.Add("Sortable", false);
            if (AllowDragAndDrop)
            {
                props.Add("AllowDrag", true);
                props.Add("AllowDrop", true);
            }
            return props;
        }

        #region IWebFormGenerator Members

        // Resolved again on every access, so it reflects the current children. It is null when no
        // grid child exists; GetWebForm, GetAbstractWebForm, CheckAll, SelectedClick and
        // InternalValidateData test for that before use.
        private BaseGridNode ChildGridNode
        {
            get { return GetChildByType<BaseGridNode>(); }
        }

        // Classic layout: one table row of three cells holding the source grid, the Remove and Add
        // images, and the XMLItems variable followed by the selected grid. It throws when no grid
        // child exists, so the form is never built without its source grid.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
                sb.Append("<TR>");

                sb.Append("<TD valign=\"top\">");
                sb.Append(ChildGridNode.GetWebForm(webFormPart));
                sb.Append("</TD>");

                sb.Append("<TD>");

                // The alt attribute is added only for a non-empty tooltip, but the tooltip itself
                // is still passed to WebForm.Image, and the image is tied to the node's Remove
                // event name.
                Dictionary<string, object> dicRemove = new Dictionary<string, object>();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                    dicRemove.Add("alt", settings.RemoveImageTooltip);
                sb.Append(WebForm.Image(String.Format("{0}_Remove", this.InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, dicRemove));

                Dictionary<string, object> dicAdd = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                    dicAdd.Add("alt", settings.AddImageToolTip);
                // The Add image follows Remove in the same cell, with its own tooltip setting and
                // the Add event name.
                sb.Append(WebForm.Image(String.Format("{0}_Add", this.InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, dicAdd));
                sb.Append("</TD>");

                sb.Append("<TD valign=\"top\">");
                // XMLItems is placed in the form so the serialized Items travel with it.
                // AppendInitializationCode hides it at runtime.
                sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
                sb.Append(GetSelectedGrid(webFormPart));
                sb.Append("</TD>");

                sb.Append("</TR>");
                sb.Append(WebForm.EndTable());

                return sb.ToString();
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, base.Name));
        }

        // Builds the classic selected grid: an optional scroll section, an optional check-all
        // table around the grid, a checkbox column, read-only columns for key and shown variables,
        // and the AttributesNode form below. The opening and closing tags depend on the same
        // ShouldGenerateNewCheckAll test, so the two checks must stay in step.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> props = GetPropertiesForSelectedGrid();
            Dictionary<string, object> sectionProps = new Dictionary<string, object>();
            string sectionClass = string.Empty;
            // Example: Scroll on, with Width 300px and Height empty, adds only WIDTH=300px and the
            // Section_Scroll class. Scroll off opens a section with no class and no size.
            if (Scroll)
            {
                if (!string.IsNullOrEmpty(Width))
                    sectionProps.Add("WIDTH", this.Width);
                if (!string.IsNullOrEmpty(Height))
                    sectionProps.Add("HEIGHT", this.Height);
                sectionClass = "Section_Scroll";
            }
            sb.Append(WebForm.BeginSection(string.Empty, sectionClass, sectionProps));

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // Opens a table whose first cell holds the SelectedCheckAll box and whose second cell,
            // left open here, receives the grid. The table is closed after EndGrid.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.BeginTableCell());
            }

            sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.All, null, null, props));

            // The first column is the row checkbox that Remove, CheckAll and SelectedClick read
            // for each line.
            sb.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

            // The dictionary is reused for columns. Clearing it drops the grid-level keys, so each
            // column gets only ColReadOnly=true.
            props.Clear();
            props.Add("ColReadOnly", true);

            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                // Key columns are emitted even when ShouldShowInSelectedGrid is false, because
                // Remove matches rows by their SelectedVariableName values. The flag itself is
                // passed on to GridVariable.
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    sb.Append(WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, varNode.ShouldShowInSelectedGrid(), null, props));
                }
            }

            sb.Append(WebForm.EndGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }

            // The AttributesNode child, if any, is rendered in its own section under the grid,
            // still inside the outer section.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }

            // Closes the section opened by BeginSection at the top of this method.
            sb.Append(WebFormHelper.EndSection());

            return sb.ToString();
        }

        // Responsive layout with the same three cells as GetWebForm: the top-aligned source grid,
        // a small table with Remove above Add, and a table holding XMLItems beside the selected
        // grid. Only this outer table gets ResponsiveSizes; the inner tables pass null. It throws
        // when no grid child exists.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

                sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                // Unlike the classic form, the tooltip goes into both alt and title. The event
                // name travels in the eventGX entry of the same dictionary rather than as an
                // argument.
                Dictionary<string, object> dicRemove = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    dicRemove.Add("alt", settings.RemoveImageTooltip);
                    dicRemove.Add("title", settings.RemoveImageTooltip);
                }
                dicRemove.Add("eventGX", GetEventNameFromId("Remove"));
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), dicRemove));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                // Remove and Add are placed in separate rows of the action table, so Remove
                // renders above Add.
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> dicAdd = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    dicAdd.Add("alt", settings.AddImageToolTip);
                    dicAdd.Add("title", settings.AddImageToolTip);
                }
                dicAdd.Add("eventGX", GetEventNameFromId("Add"));
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), dicAdd));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                sb.Append(WebLayoutHelper.EndResponsiveTable());

                sb.Append(WebLayoutHelper.EndTableCell());
                // The third cell is top-aligned like the first, so both grids start at the top of
                // the row.
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));

                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")));
                sb.Append(WebLayoutHelper.EndTableCell());

                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                sb.Append(WebLayoutHelper.EndTable());

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());
                return sb.ToString();
            }
            else
                throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, base.Name));
        }

        // Responsive counterpart of GetSelectedGrid. A container table's first row holds the grid,
        // optionally wrapped in the check-all table, and a second row holds the AttributesNode
        // form when one is present. There is no scroll section here, and column visibility comes
        // from each variable's Visible and responsive flags.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> props = GetPropertiesForSelectedGrid();

            sb.Append(WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(WebLayout.BeginTableRow());
            sb.Append(WebLayout.BeginTableCell());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                var propsTable = new Dictionary<string, object>();
                propsTable["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, propsTable));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
            }

            sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, props));

            var propsCheck = new Dictionary<string, object>();
            propsCheck["ColumnClass"] = "LanviRaGridColumn";
            // The row checkbox column uses the CheckBoxInGrid class and an empty title.
            sb.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, propsCheck));

            foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
            {
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    Dictionary<string, object> propsVariable;

                    // A VariableNode contributes its own grid-variable properties as a base; any
                    // other node starts from an empty dictionary. The four keys set next overwrite
                    // whatever the base held for them.
                    if (varNode is VariableNode)
                        propsVariable = ((VariableNode)varNode).GetPropertiesForGridVariable();
                    else
                        propsVariable = new Dictionary<string, object>();

                    propsVariable["ReturnOnClick"] = false;
                    propsVariable["ColReadOnly"] = true;
                    // ColumnClass is the space-joined list of responsive classes built from the
                    // variable's extra-small to large flags, with the first two arguments fixed to
                    // false.
                    propsVariable["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall,
                        varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
                    // ColVisible follows the variable's Visible flag, so a key column can be
                    // present in the grid and still hidden.
                    propsVariable["ColVisible"] = varNode.Visible;

                    sb.Append(WebLayout.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, null, propsVariable));
                }
            }

            sb.Append(WebLayout.EndSimpleGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // The AttributesNode form goes in a separate row inside its own responsive table,
            // after the grid row is closed.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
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

        #region IMethodsGenerator Members

        // One body serves both user hooks. It holds only a comment line, and Add, Remove and Drop
        // call these hooks after they update Items.
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return sb.ToString();
        }

        // Returns null when drag and drop is off. Otherwise the body restores Items from XMLItems
        // and runs IsInCollection. Only when the dropped row's keys are absent does it build an
        // Item from the dropped values and store it. It then clears the source grid's ItemSelected
        // and calls the user hook.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (AllowDragAndDrop)
            {
                bool isSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
                sb.AppendLine("Do " + GetEventNameFromId("IsInCollection"));
                // InCollection is a variable of the root web form, not of this node, and the
                // IsInCollection subroutine sets it.
                sb.AppendLine("If not &" + (FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection"));
                sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

                // Fields are copied from variables named by InternalName, which for key variables
                // match the event parameters built by GetMethodParameters.
                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                        sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + varNode.InternalName + "= &" + varNode.InternalName);
                }

                sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
                sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
                sb.AppendLine("EndIf");
                sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
                sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));

                // With the newer row selection, the source grid appends its own remove-item
                // subroutine code after the user hook.
                if (ChildGridNode.ShouldGenerateNewRowSelection())
                    ChildGridNode.GenerateRemoveItemSubroutine(sb);

                // Under SmoothUX, both grids are refreshed explicitly at the end of the event.
                if (isSmoothUX)
                {
                    sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                    sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
                }
                return sb.ToString();
            }
            return null;
        }

        // The LoadOtherColumns hook, called once per rebuilt row in the Load event, gets an empty
        // body.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return String.Empty;
        }
        
        // When Reload is false, the Load event reloads each existing line as it is. Otherwise it
        // rebuilds the grid from Items, one Load per element, copying key and shown fields into
        // the SelectedVariableName variables before each Load.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();

            if (ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");

            sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_Reload") + " = False");
            sb.AppendLine("For Each line In " + GetControlNameFromId("GridSelectedItems"));
            sb.AppendLine("Load");
            sb.AppendLine("EndFor");
            sb.AppendLine("Else");

            // LoadCount starts at 0 and is incremented before each test, and the loop exits once
            // it passes Items.Count. Example: with 3 items, rows load for 1, 2 and 3, and the loop
            // exits at 4. With an empty collection it exits at 1 and no row loads.
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            sb.AppendLine("Do While True");
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");

            sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + GetVariableNameFromId("Items") + ".Count");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");

            // With the new check-all, each rebuilt row starts unchecked.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");

            // The counter is used directly as the Item index, which is why it starts counting at
            // 1.
            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    sb.AppendLine("&" + varNode.SelectedVariableName + " = &" + GetVariableNameFromId("Items") + ".Item(&" + GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + varNode.InternalName);
                }
            }

            sb.AppendLine("Do " + GetEventNameFromId("LoadOtherColumns"));
            sb.AppendLine("Load");
            sb.AppendLine("EndDo");
            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // Sets the root form's InCollection to True and exits at the first Item whose fields equal
        // the current effective variables for every key. Example: keys Key1 and Key2 give "If
        // &Key1 = &Item.Key1 and &Key2 = &Item.Key2". With no key variable the condition is empty,
        // which InternalValidateData reports as an error.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();
            // InCollection is cleared first so an earlier result never carries into this search.
            sb.AppendLine("&" + (FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection") + " = False");
            sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));
            IEnumerable<string> conditions = ChildGridNode.GridVariables.Where(v => (v.IsSelectedKey())).Select(varNode => ("&" + varNode.GetEffectiveVariableName() + " = &" + GetVariableNameFromId("Item") + "." + varNode.InternalName));
            sb.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
            sb.AppendLine();
            sb.AppendLine("&" + (FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection") + " = True");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            return sb.ToString();
        }

        // Restores Items, then for each checked line in the selected grid finds the first Item
        // whose key fields equal that line's SelectedVariableName values and removes it by index.
        // After the loop, the checkbox is cleared, Items is serialized back to XMLItems, and the
        // user hook runs.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool isSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("For Each line in " + GetControlNameFromId("GridSelectedItems"));
            sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
            // LoadCount is reused as the found index and reset for each checked line. It stays 0
            // when no Item matches, and then the removal is skipped.
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));
            IEnumerable<string> conditions = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode => ("&" + varNode.SelectedVariableName + " = &" + GetVariableNameFromId("Item") + "." + varNode.InternalName));
            sb.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
            // IndexOf is taken inside the match, so the index of the matching Item is stored
            // before the exit.
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + GetVariableNameFromId("Items") + ".IndexOf(&" + GetVariableNameFromId("Item") + ")");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Remove(&" + GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("Do " + GetEventNameFromId("U_RemoveMultipleSelection"));

            if (isSmoothUX)
            {
                sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }
            return sb.ToString();

        }

        // Walks the source grid's selected rows with its multirow iterator: reset, fetch the first
        // row, loop while MultiRowHasNext, and fetch the next row at the end of each pass. Each
        // row becomes a new Item appended to Items.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool isSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");

            // With the newer row selection, scope code chosen by AddActionRowSelectionScope is
            // emitted first. Fields come from each variable's row-selection variable, and only
            // variables with GenerateRowSelectionVariable are copied. The selection is cleared
            // afterward by AppendMainClearSelectedItems.
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);

                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if ((varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey()) && varNode.GenerateRowSelectionVariable)
                        sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GridRowSelectionVariableName);
                }

                sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");

                BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                // Otherwise fields come from each variable's effective name, and the source grid's
                // ItemSelected is set to False after the loop.
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                        sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GetEffectiveVariableName());
                }

                sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");
                sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
            }

            // XMLItems is written before the user hook, so the hook sees the added rows in both
            // forms. It is written again afterward, so any change the hook makes to Items is kept.
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");

            if (isSmoothUX)
            {
                sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }
            return sb.ToString();
        }

        // Sets each selected-grid line's checkbox to the header value, writing only the lines that
        // differ. Returns null without a grid child or without the new check-all.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            if (ChildGridNode != null && ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
                sb.AppendLine("If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + GetVariableNameFromId("SelectedCheckAll") + " ");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // Sets the header to True, then to False if any line is unchecked. It therefore ends True
        // only when every line is checked, which includes a grid with no lines.
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            if (ChildGridNode != null && ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = True");
                sb.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
                sb.AppendLine("If not &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // Only the drop event takes parameters, and only with drag and drop on: one "&" name per
        // key variable, joined by ", ". Example: keys Key1 and Key2 give "&Key1, &Key2". Every
        // other method gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (!AllowDragAndDrop)
                return null;

            if (method.InternalId == "SelectedGridDrop")
            {
                var rowSelectionVar = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(v => "&" + v.InternalName);
                return string.Join(", ", rowSelectionVar);
            }
            return null;
        }

        // Returns false for every method.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region IVariablesGenerator Members

        // Emits start-up code in this order: the deprecated header checkbox if enabled, Items
        // restored from XMLItems, Reload set to True so the first Load rebuilds the grid from
        // Items, and XMLItems hidden.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendDeprecatedSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
        }

        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            // Applies only when the root form asks for the deprecated multirow logic. The checkbox
            // column's title becomes HTML with an input that calls checkallgrid with the column's
            // variable name, and TitleFormat is set to 1.
            if ((FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
            {
                string varName = GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
                sb.AppendLine("&" + varName + ".TitleFormat = 1");
                sb.AppendLine("&" + varName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + varName + "'\" +  !');\" class=\"\" >'");
            }
        }

        // Yields Items typed on the SDT, Item on its level, the XMLItems long text, the Reload and
        // row-checkbox booleans, LoadCount, and SelectedCheckAll only with the new check-all. As
        // an iterator, its null check and SDT exception run only when enumeration reaches them,
        // not at the call.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (varParts == null)
                yield break;

            Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varParts.Model) as Genexus.Common.Objects.SDT;
            // A missing SDT and a non-collection root both raise the same exception.
            if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

            Genexus.Common.Variable itemsVariable = new Genexus.Common.Variable(varParts);
            CommonHelpers.DefineVariableOnSDTOrBC(itemsVariable, sdt);
            yield return new FormVariable(itemsVariable, "Items");

            Genexus.Common.Variable itemVariable = new Genexus.Common.Variable(varParts);
            // Example: an SDT named Orders gives the level name OrdersItem.
            CommonHelpers.DefineVariableOnSDTOrBCLevel(itemVariable, sdt, sdt.Name + "Item");
            yield return new FormVariable(itemVariable, "Item");

            yield return new FormVariable(new Genexus.Common.Variable(varParts) { Type = eDBType.LONGVARCHAR }, "XMLItems");
            yield return new FormVariable(new Genexus.Common.Variable(varParts) { Type = eDBType.BOOLEAN }, "SelectedGrid_Reload");
            yield return new FormVariable(new Genexus.Common.Variable(varParts) { Type = eDBType.BOOLEAN }, "SelectedGrid_MultiRowItemSelected");
            // The LoadCount variable is numeric because the generated code uses it as a counter
            // and index.
            yield return new FormVariable(new Genexus.Common.Variable(varParts) { Type = eDBType.NUMERIC }, "SelectedGrid_LoadCount");

            if (ChildGridNode.ShouldGenerateNewCheckAll())
                yield return new FormVariable(new Genexus.Common.Variable(varParts) { Type = eDBType.BOOLEAN }, "SelectedCheckAll");
        }

        #endregion

        #region Validation

        // Returns false at once without a grid child. Otherwise it collects errors for a
        // non-collection SDT root, no key variable and no shown variable. It then checks that each
        // key or shown variable has a same-named leaf item directly under the SDT root. The first
        // missing one adds an error and returns false, skipping the rest.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;

            if (ChildGridNode == null)
            {
                output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.SDT;
            if (!(sdt.SDTStructure.Root.IsCollection))
            {
                output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
                isValid = false;
            }

            // Both flags are ORed over all variables, so one key variable and one shown variable
            // anywhere in the grid are enough.
            bool hasKey = false;
            bool hasVisibleVariable = false;
            foreach (IGridVariableNode child in ChildGridNode.GridVariables)
            {
                hasKey |= child.IsSelectedKey();
                hasVisibleVariable |= child.ShouldShowInSelectedGrid();
            }
            if (!hasKey)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                isValid = false;
            }
            if (!hasVisibleVariable)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                isValid = false;
            }

            foreach (IGridVariableNode child in ChildGridNode.GridVariables)
            {
                if (child.IsSelectedKey() || child.ShouldShowInSelectedGrid())
                {
                    string name = (string)child.GetEffectiveVariableName();
                    bool foundMatch = false;
                    // Only the root's direct items are searched, with a case-sensitive name
                    // compare, so a field nested in a sub-level never matches. Example: variable
                    // CustomerName passes only if the root has a leaf SDTItem named exactly
                    // CustomerName.
                    foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
                    {
                        if (item.IsLeafItem && item is Genexus.Common.Parts.SDT.SDTItem && string.Equals(((Genexus.Common.Parts.SDT.SDTItem)item).Name, name))
                        {
                            foundMatch = true;
                            break;
                        }
                    }
                    if (!(foundMatch))
                    {
                        output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, name), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                }
            }
            return isValid;
        }



        #endregion

        // One row of three captions, one for each cell of the layouts built by GetWebForm and
        // GetAbstractWebForm.
        public string[][] GetRowsCells()
        {
            return new string[][]{
                    new string[] {
                            "Original Grid",
                            "Selector Buttons",
                            "Selected Grid"
                        }
                };
        }

        public override int GetHelpPageId()
        {
            return 19930;
        }
    }
}
