/*
 * Defines a designer node that builds a "multiple selection" block for a generated web panel. The
 * block has a source grid, which is the node's first child, Remove and Add image buttons, and a
 * grid of selected items. An optional attributes node is placed under the selected grid. The node
 * renders a classic layout (GetWebForm) or a responsive layout (GetAbstractWebForm). It also emits
 * the event code for Add, Remove, Drop, check-all and the selected grid's Load. Selected items
 * live in an SDT collection variable that is stored as XML in a hidden variable. Each generated
 * handler reads the collection from that XML, changes it, and writes it back before calling the
 * user hook.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.Common;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;

using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;

using Jalnora.Genexus.Common.CustomTypes;

using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Collections;

using Jalnora.Genexus.Common.Objects;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids declared here are the ones this class passes to GetVariableNameFromId,
    // GetControlNameFromId and GetEventNameFromId. Each pattern contains {InternalName}, so two of
    // these nodes on one form get different names. Changing an id here means changing every lookup
    // below that uses the same string.
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", 
        typeof(LanviRa.Resources.Icons), 
        InternalNameVisible = true, 
        ChildrenOrdered = false)]
    [VariableDef("SelectedGrid_Reload",
                 VariableVisibilityType_Enum.Hidden,
                 "Reload_{InternalName}", false)]
    [VariableDef("SelectedGrid_LoadCount", 
                 VariableVisibilityType_Enum.Hidden, 
                 "SelectedGridLoadCount_{InternalName}", false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", 
                 VariableVisibilityType_Enum.Hidden, 
                 "SelectedGridMultiRowItemSelected_{InternalName}", false)]
    [VariableDef("SelectedCheckAll", 
                 VariableVisibilityType_Enum.Hidden, 
                 "SelectedCheckAll_{InternalName}", false)]
    [VariableDef("Item", VariableVisibilityType_Enum.Hidden,"{InternalName}Item", true)]
    [VariableDef("Items", VariableVisibilityType_Enum.Hidden, "{InternalName}Items", true)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.Hidden, "XMLItems_{InternalName}", false)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table,
                 ControlVisibilityType_Enum.Hidden, "TableGridContainerMultipleSelection_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, 
                 ControlVisibilityType_Enum.Hidden, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, 
                 ControlVisibilityType_Enum.Hidden, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.Table,
                 ControlVisibilityType_Enum.Hidden, "SelectedUItemsMainTable_{InternalName}", true)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, 
                 ControlVisibilityType_Enum.Hidden, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, 
                 ControlVisibilityType_Enum.Hidden, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("AddItem", ControlType_Enum.Control, 
                 ControlVisibilityType_Enum.Hidden, "{InternalName}_Remove", true)]
    [ControlDef("RemoveItem", ControlType_Enum.Control, 
                ControlVisibilityType_Enum.Hidden, "{InternalName}_Add", true)]
    [ControlDef("GridSelectedItems", ControlType_Enum.Control, 
                 ControlVisibilityType_Enum.Hidden, "SelectedGrid_{InternalName}", false)]
    [MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden,
                "&SelectedCheckAll_{InternalName}.Click", true)]
    [MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden,
                "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
    [MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden,
                "SelectedGrid_{InternalName}.Load", false)]
    [MethodDef("LoadOtherColumns", MethodType_Enum.Internal, MethodVisibilityType_Enum.Visible,
                "'U_LoadSelectedGridRowVars({InternalName})'", false)]
    [MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden,
                "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden,
                "'Remove({InternalName})'", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden,
                "'Add({InternalName})'", true)]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Internal, MethodVisibilityType_Enum.Visible,
                "'U_RemoveMultipleSelection({InternalName})'", false)]
    [MethodDef("IsInCollection", MethodType_Enum.Internal, MethodVisibilityType_Enum.Hidden,
                "'IsInCollection({InternalName})'", false)]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator,
            IMethodsGenerator, IVariablesGenerator,
            INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {

        // Must reference an SDT whose root is a collection. GetVariables throws and
        // InternalValidateData reports an error when it is not. The collection type becomes the
        // Items variable, and its item level becomes the Item variable.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowNone=false, AllowMissingObject=false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }
        // Shown only when the root form is not generated with RespStandard. The responsive layout
        // ignores Scroll and uses ResponsiveSizes instead.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }
        // Visible only when Scroll is on and the form is not responsive. An empty value adds no
        // HEIGHT to the scroll section in GetSelectedGrid.
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }
        // Works like Height. An empty value adds no WIDTH to the scroll section.
        [Category("Appearance")]
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }
        // The class name from ToString() is passed as the grid class to both the classic and the
        // simple (responsive) selected grid.
        [DefaultValue("Grid_WorkWith")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [Description("Selected Grid Class")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // The default comes from WebPanelDesignerSettings through GetDefaultValue. The EntityKey
        // of the reference becomes the image source in both layouts, so the reference must be set
        // before rendering.
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        // The default comes from WebPanelDesignerSettings.RemoveImage through GetDefaultValue. Its
        // EntityKey is rendered next to the Remove event in both layouts.
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // Turns on AllowDrag and AllowDrop on the selected grid, the body of the Drop event, and
        // the Drop event's parameters. When it is false, the Drop generator and
        // GetMethodParameters both return null.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Feeds the outer responsive table in GetAbstractWebForm. Its default is built in
        // GetDefaultValue, and it is visible only for RespStandard forms.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Decides visibility from the root form's generator and, for Height and Width, from the
        // Scroll value in the bag being edited. For example, Scroll true on a RespStandard form
        // hides Height, Width and Scroll and shows ResponsiveSizes. Any property name not listed
        // here throws.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Height":
                case "Width":
                    // Reads Scroll from propertyBag rather than the node's own property, so the
                    // value being edited is the one that decides.
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RespStandard;
                case "Scroll":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RespStandard;
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RespStandard;
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        // Every case that is handled sets value and returns true; an unknown name throws instead
        // of returning false. Settings are fetched first for every call, including the
        // ResponsiveSizes case, which does not use them.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "AddImage":
                    value = settings.AddImage;
                    return true;
                case "RemoveImage":
                    value = settings.RemoveImage;
                    return true;
                case "AllowDragAndDrop":
                    value = settings.AllowDragAndDrop;
                    return true;
                case "ResponsiveSizes":
                    // The default layout is two cells in one row. At the sm scale the first cell
                    // has width 50 and the second width 8 with offset 0. At the lg scale the first
                    // cell has no sizes and the second keeps width 8 with offset 0.
                    ResponsiveSizesConverter responsiveSizesConverter = new ResponsiveSizesConverter();
                    value = responsiveSizesConverter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                    return true;
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        // Offers grid types only while no BaseGridNode child exists, and offers AttributesNode
        // only while no AttributesNode child exists. This keeps the designer from adding a second
        // child of either kind.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.GetChildByType<BaseGridNode>() == null)
            {
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(FreeStyleGridNode);
            }
            if (this.GetChildByType<AttributesNode>() == null)
                yield return typeof(AttributesNode);
        }

        // The three "add grid" commands appear only on an empty node. The data-SDT command appears
        // once a grid child exists. For example, a node with only an AttributesNode child gets no
        // commands.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.Children.Count == 0)
            {
                yield return new CommandAddGridFromTransaction();

                yield return new CommandAddGridFromDataProvider();

                yield return new CommandAddGridFromSDT();
            }
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                yield return new CommandGenerateDataSDT();
            }
        }

        // Builds a new dictionary on each call because callers change it. GetSelectedGrid clears
        // it after opening the grid and reuses it for the column properties.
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
        // Looks only at Children[0]; the as-cast yields null when there are no children or the
        // first child is not a BaseGridNode. Most generator methods below dereference it without a
        // check, so they rely on the grid being the first child.
        private BaseGridNode ChildGridNode { get { return Children.Count > 0 ? Children[0] as BaseGridNode : null; } }

        // Renders one table row with three cells: the source grid's own markup, the Remove and Add
        // images, and the XMLItems variable with the selected grid. This follows the labels
        // returned by GetRowsCells. Throws when no grid child exists.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, string.Empty));

                sb.Append("<TR>");

                sb.Append("<TD valign=\"top\">");
                sb.Append(ChildGridNode.GetWebForm(webFormPart));

                sb.Append("</TD>");

                sb.Append("<TD>");

                // alt is added only when the tooltip is non-empty, while the tooltip itself is
                // always passed as its own argument.
                Dictionary<string, object> imageProps = new Dictionary<string, object>();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                    imageProps.Add("alt", settings.RemoveImageTooltip);
                // The image control is named "<InternalName>_Remove", and clicking it fires the
                // Remove event produced by GenerateRemoveMethod.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, imageProps));

                // A new dictionary is created so that the Remove image's alt does not carry over
                // to the Add image.
                imageProps = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                    imageProps.Add("alt", settings.AddImageToolTip);
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, imageProps));

                sb.Append("</TD>");

                sb.Append("<TD valign=\"top\">");

                // XMLItems is rendered in the form so that the serialized collection is present on
                // the page. AppendInitializationCode hides it at runtime, and every generated
                // event reads and writes Items through it.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("XMLItems")));

                sb.Append(GetSelectedGrid(webFormPart));

                sb.Append("</TD>");
                sb.Append("</TR>");

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
                return sb.ToString();
            }
            else
            {
                // Name is used in the message, not InternalName.
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
            }
        }

        // Wraps the selected grid in a section. When a new-style check-all is in use, it also
        // wraps the grid in a two-cell table with the SelectedCheckAll checkbox first. It appends
        // the attributes node in its own section when one exists.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> selectedGridProperties = GetPropertiesForSelectedGrid();
            Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
            string sectionStyle = string.Empty;

            // Example: Scroll true, Width "300px" and Height "" give sectionProperties {WIDTH:
            // "300px"} and style Section_Scroll. With Scroll false, the section has an empty style
            // and no size properties.
            if (Scroll)
            {
                if (!string.IsNullOrEmpty(Width))
                    sectionProperties.Add("WIDTH", Width);
                if (!string.IsNullOrEmpty(Height))
                    sectionProperties.Add("HEIGHT", Height);
                sectionStyle = "Section_Scroll";
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("", sectionStyle, sectionProperties));

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            //if exist checkallgrid
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // The table, row and cell opened here are closed after EndGrid under the same
                // ShouldGenerateNewCheckAll test. Both tests must stay in sync or the markup will
                // not be balanced.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"),
                                                        settings.CheckAllAndGridContainerClass));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"),
                                                               settings.CheckAllClass));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
            }

            // Grid-level properties are Sortable false, plus AllowDrag and AllowDrop when drag and
            // drop is on.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"),
                                                                       Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Report, null, null, selectedGridProperties));

            //declaro las variables de las filas del grid
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(
                                       this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"),
                                       null, ""));
            // The grid is already open with its properties, so the dictionary is cleared and
            // reused. Only ColReadOnly reaches the columns, and the grid's drag flags do not leak
            // into them.
            selectedGridProperties.Clear();
            selectedGridProperties.Add("ColReadOnly", true);

            // Adds a read-only column for each source variable that is a selected key or is marked
            // to be shown. ShouldShowInSelectedGrid is passed as its own argument, so a key that
            // is not shown still gets a column, with that flag false.
            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
            {
                if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
                {
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(
                                     var.SelectedVariableName,
                                     "Attribute_Grid",
                                     var.Description,
                                     var.ShouldShowInSelectedGrid(),
                                     null,
                                     selectedGridProperties));
                }
            }

            //cierro el grid
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }

            // GetChildByType is called twice. The attributes form comes after the grid and inside
            // the outer section.
            if ((this.GetChildByType<AttributesNode>() != null))
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }

            // Closes the section opened by BeginSection at the start of this method.
            sb.Append(WebFormHelper.EndSection());

            return sb.ToString();
        }

        // Responsive counterpart of GetWebForm. One row holds the source grid, then a nested table
        // with Remove above Add, then a table with XMLItems beside the selected grid. The outer
        // table takes its sizes from ResponsiveSizes, while the inner tables pass null sizes.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                // This cell and the selected-items cell below are top-aligned, so the buttons and
                // the selected grid start level with the source grid.
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

                sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));

                sb.Append(WebLayoutHelper.EndTableCell());

                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"),
                                                                              settings.MultipleSelectionActionsContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                sb.Append(WebLayoutHelper.BeginTableCell());
                // Unlike the classic layout, the tooltip is set as both alt and title, and the
                // click is bound through an eventGX entry rather than an event argument.
                Dictionary<string, object> imageProps = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    imageProps.Add("alt", settings.RemoveImageTooltip);
                    imageProps.Add("title", settings.RemoveImageTooltip);
                }
                imageProps.Add("eventGX", this.GetEventNameFromId("Remove"));
                // Uses the RemoveItem control id. The name this produces comes from the attribute
                // patterns on the class.
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"),
                                        "LanviRaMultipleSelectionImage",
                                        this.RemoveImage.EntityKey.ToString(),
                                        imageProps));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // The Add image gets a new dictionary so that the Remove image's alt, title and
                // eventGX do not carry over.
                imageProps = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    imageProps.Add("alt", settings.AddImageToolTip);
                    imageProps.Add("title", settings.AddImageToolTip);
                }
                imageProps.Add("eventGX", this.GetEventNameFromId("Add"));
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"),
                                        "LanviRaMultipleSelectionImage",
                                        this.AddImage.EntityKey.ToString(),
                                        imageProps));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());
                sb.Append(WebLayoutHelper.EndTableCell());

                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                // A full-width table gives XMLItems and the selected grid one row with two cells.
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(this.GetAbstractSelectedGrid(webFormPart, settings));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndTableCell());

                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());
                return sb.ToString();
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
            }
        }

        // Public and takes the settings as a parameter, so the caller's settings object is reused
        // rather than fetched again. Builds a responsive container whose first row holds the
        // optional check-all table and the simple grid. A second row is added only when an
        // attributes node exists.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> selectedGridProperties = GetPropertiesForSelectedGrid();

            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"),
                                             settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

            //if exist checkallgrid
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // Opened and closed under the same ShouldGenerateNewCheckAll test, as in the
                // classic layout.
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"),
                                                               settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
                // labelPosition None renders the check-all checkbox with no caption.
                checkAllProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"),
                                                   settings.CheckAllClass, "", null, checkAllProperties));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"),
                                                                       Theme.ToString(), string.Empty, string.Empty, selectedGridProperties));

            // The row selection checkbox column gets the LanviRaGridColumn class and the
            // CheckBoxInGrid class.
            Dictionary<string, object> checkBoxProperties = new Dictionary<string, object>();
            checkBoxProperties["ColumnClass"] = "LanviRaGridColumn";

            //declaro las variables de las filas del grid
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(
                                       this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"),
                                       "CheckBoxInGrid", "", null, checkBoxProperties));

            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
            {
                if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
                {
                    // A VariableNode starts from its own grid column properties, and any other
                    // IGridVariableNode starts empty. Four keys are then overwritten for every
                    // column: no return on click, read-only, a responsive class, and visibility
                    // from var.Visible.
                    Dictionary<string, object> prop = new Dictionary<string, object>();
                    if (var is VariableNode)
                        prop = (var as VariableNode).GetPropertiesForGridVariable();
                    prop["ReturnOnClick"] = false;
                    prop["ColReadOnly"] = true;
                    // The classes come from the four ShowIn flags of the source variable, joined
                    // with spaces, so the selected grid hides a column at the same sizes the
                    // source grid does.
                    prop["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, var.ShowInExtraSmall, var.ShowInSmall, var.ShowInMedium, var.ShowInLarge).ToArray());
                    prop["ColVisible"] = var.Visible;
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(
                                     var.SelectedVariableName,
                                     "Attribute_Grid",
                                     var.Description,
                                     null,
                                     prop));
                }
            }

            //cierro el grid
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            // Closes the cell and row opened right after the container table at the start of this
            // method.
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            if ((this.GetChildByType<AttributesNode>() != null))
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // The attributes form goes in its own responsive table in a second row, under the
                // selected grid.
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

        // Both hook ids get the same body: a single comment line inviting the user to add code.
        // The Add, Remove and Drop handlers call these hooks after they update the collection.
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return sb.ToString();
        }
        // Returns null unless drag and drop is on. The generated code reads Items from XMLItems
        // and runs IsInCollection. If no item with the same keys exists, it fills a new Item from
        // the Drop parameters and adds it. It then writes XMLItems back, clears the source grid's
        // ItemSelected and calls the U_AddMultipleSelection hook.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (AllowDragAndDrop)
            {
                bool smoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"),
                                                               this.GetVariableNameFromId("Items"));
                sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
                // InCollection is a variable of the root form, not of this node; the
                // IsInCollection subroutine sets it.
                sb.AppendFormat("If not &{0}\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));

                sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
                foreach (IGridVariableNode var in ChildGridNode.GridVariables)
                {
                    if (!var.ShouldShowInSelectedGrid() && !var.IsSelectedKey())
                        continue;
                    // The right-hand side names the Drop parameters that GetMethodParameters emits
                    // with the same filter and order. For example, a shown variable Code produces
                    // "&<Item>.Code= &Code".
                    sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), var.InternalName);
                }
                sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"),
                                                      this.GetVariableNameFromId("Item"));
                sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"),
                                                            this.GetVariableNameFromId("Items"));
                sb.AppendLine("EndIf");

                sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
                sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));

                // With new-style row selection, the source grid's own remove-item code is appended
                // after the hook call.
                if (ChildGridNode.ShouldGenerateNewRowSelection())
                {
                    ChildGridNode.GenerateRemoveItemSubroutine(sb);
                }
                // With smooth UX, both grids are refreshed so that the page shows the updated
                // collection.
                if (smoothUX)
                {
                    sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
                    sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
                }
                return sb.ToString();
            }
            return null;
        }
        // Returns an empty body. The method is declared Visible and Internal, and the selected
        // grid's Load calls it once for each loaded row, so it is a hook for filling extra
        // columns.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

        // Emits the Load event of the selected grid. When the reload flag is False, each existing
        // grid line is loaded again as it is. When it is True, LoadCount runs from 1 until it
        // exceeds Items.Count. For example, with two items it loads item 1, then item 2, then
        // exits at 3.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // With new-style check-all, the header checkbox is cleared each time the grid
                // loads.
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
            }
            sb.AppendFormat("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload"));
            sb.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId("GridSelectedItems"));
            sb.Append("\r\n\t\tLoad");
            sb.Append("\r\n\tEndFor");

            sb.Append("\r\nElse");

            sb.AppendFormat("\r\n\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.Append("\r\n\tDo While True");
            sb.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
            sb.Append("\r\n\t\t\texit");
            sb.AppendLine("\r\n\t\tEndIf");

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // Each new row starts unchecked before its columns are filled.
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
            }

            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
            {
                if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
                {
                    // Each selected key or shown variable gets the field of the same name from the
                    // item at index LoadCount. The row variable is SelectedVariableName, which is
                    // the one the selected grid's columns are bound to.
                    sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}",var.SelectedVariableName, this.GetVariableNameFromId("Items"),
                                    this.GetVariableNameFromId("SelectedGrid_LoadCount"),var.InternalName);
                }
            }

            sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
            sb.Append("\r\n\t\tLoad");
            sb.AppendLine("\r\n\tEndDo");

            sb.Append("\r\nEndIf");
            return sb.ToString();
        }

        // Emits a subroutine that sets the root InCollection to False. It then scans Items and
        // sets it True at the first item whose key fields equal the current values of the source
        // variables. For example, keys Code and Line produce "If &Code = &Item.Code And &Line =
        // &Item.Line".
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("&{0} = False\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
            sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"),
                                                   this.GetVariableNameFromId("Items"));

            sb.Append("\tIf ");
            List<string> equalityConditions = new List<string>();
            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
            {
                // Only selected keys take part in the match. Shown fields that are not keys do not
                // affect whether an item counts as already present.
                if (var.IsSelectedKey())
                {
                    equalityConditions.Add(string.Format("&{0} = &{1}.{2}", var.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"),
                                                    var.InternalName));
                }
            }
            sb.AppendLine(string.Join(" And ", equalityConditions.ToArray()));
            sb.AppendFormat("\t\t&{0} = True\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
            sb.AppendLine("\t\texit");
            sb.Append("\tEndIf\r\n");
            sb.Append("EndFor\r\n");
            return sb.ToString();
        }
        // Emits the Remove handler. For each checked line of the selected grid, it finds the
        // matching item by its row key values and removes it from Items. It then clears the row
        // checkbox, writes XMLItems, calls the U_RemoveMultipleSelection hook and, with smooth UX,
        // refreshes both grids.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool smoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"),
                                                    this.GetVariableNameFromId("XMLItems"));
            sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
            sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
            // LoadCount is reused as a found-index holder. It is reset for each checked line so
            // that a line with no match does not remove the item found for an earlier line.
            sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"),
                                                       this.GetVariableNameFromId("Items"));
            sb.Append("\r\n\t\t\tIf ");
            List<string> equalityConditions = new List<string>();
            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
            {
                if (var.IsSelectedKey())
                {
                    // Compares against SelectedVariableName, the selected grid's row values, not
                    // against the source grid's variables as IsInCollection does.
                    equalityConditions.Add(string.Format("&{0} = &{1}.{2}", var.SelectedVariableName, this.GetVariableNameFromId("Item"),
                                                 var.InternalName));
                }
            }

            sb.Append(string.Join(" And ", equalityConditions.ToArray()));
            sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})",
                this.GetVariableNameFromId("SelectedGrid_LoadCount"),
                this.GetVariableNameFromId("Items"),
                this.GetVariableNameFromId("Item"));
            sb.Append("\r\n\t\t\t\texit");
            sb.Append("\r\n\t\t\tEndIf");
            sb.Append("\r\n\t\tEndFor");

            // An index of 0 is treated as not found, so an unmatched line removes nothing.
            sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})",
                            this.GetVariableNameFromId("Items"),
                            this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.Append("\r\n\t\tEndIf");
            sb.Append("\r\n\tEndIf");
            sb.Append("\r\nEndFor");

            sb.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
            sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"),
                                                       this.GetVariableNameFromId("Items"));
            sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));

            if (smoothUX)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
            }
            return sb.ToString();
        }
        // Emits the Add handler, which walks the source grid's multirow iterator and appends one
        // Item for each selected row. It takes one of two paths, chosen by whether the source grid
        // uses new-style row selection.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool smoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"),
                                                        this.GetVariableNameFromId("Items"));

            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                // Scope code from AddActionRowSelectionScope is emitted before the iterator is
                // reset; AppendMainClearSelectedItems then uses the same scope after the loop.
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);

                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
                foreach (IGridVariableNode var in ChildGridNode.GridVariables)
                {
                    if (!var.ShouldShowInSelectedGrid() && !var.IsSelectedKey())
                        continue;
                    // Only variables that have a row selection variable are copied, and the value
                    // is read from GridRowSelectionVariableName. A shown variable without one
                    // leaves its Item field unset.
                    if (var.GenerateRowSelectionVariable)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + var.InternalName + " = &" + var.GridRowSelectionVariableName);
                    }
                }
                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");

                BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
                sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
                foreach (IGridVariableNode var in ChildGridNode.GridVariables)
                {
                    if (!var.ShouldShowInSelectedGrid() && !var.IsSelectedKey())
                        continue;
                    // Copies from the source variable's effective name. For example, a key Code
                    // produces "&<Item>.Code = &Code".
                    sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), var.InternalName, var.GetEffectiveVariableName());
                }
                sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"),
                                                          this.GetVariableNameFromId("Item"));
                sb.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendFormat("EndDo\r\n");
                sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
            }

            // Serialized before the hook so that the hook sees the new XML, and serialized again
            // after it so that any change the hook makes to Items is written back to XMLItems.
            sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"),
                                                        this.GetVariableNameFromId("Items"));
            sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
            sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"),
                                                       this.GetVariableNameFromId("Items"));
            if (smoothUX)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
            }
            return sb.ToString();
        }
        // With new-style check-all, emits a loop over the selected grid that copies the header
        // checkbox value into each row checkbox that differs from it. Otherwise it returns null.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            StringBuilder sb = new StringBuilder();
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
                sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") +
                                                " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));

                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") +
                              " = " + "&" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
            return null;
        }
        // Recomputes the header checkbox after a row click: it starts True and is set False when
        // any row is unchecked. For example, three rows with one unchecked give False. It returns
        // null when new-style check-all is not in use.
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
        #region IMethods implementations
        // Drop is the only method given parameters. It receives one "&Name" per key or variable shown in
        // the selected grid, in grid order. For example, shown variables Code and Name give
        // "&Code, &Name". With drag and drop off, every method gets null.
        public string GetMethodParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
        {
            // The filter and order match the loop in GenerateSelectedGridDropMethod, which assigns
            // &Item.X from &X for these same variables.
            if (AllowDragAndDrop && method.InternalId == "SelectedGridDrop")
            {
                return string.Join(", ", (from v in ChildGridNode.GridVariables
                                          where v.ShouldShowInSelectedGrid() || v.IsSelectedKey()
                                          select "&" + v.InternalName).ToArray());
            }
            return null;
        }
        #endregion
        #region IVariableGenerator Members
        // User-edited parameters are discarded for every method of this node, so the parameter
        // list is always regenerated.
        public bool KeepUserParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        // Order matters. The check-all title code comes first, then Items is restored from
        // XMLItems, then the reload flag is set True so that the selected grid's Load rebuilds
        // rows from Items rather than re-loading existing lines. Finally the XML carrier is
        // hidden.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
        }
        // Used only when new-style check-all is off. It gives the row checkbox column a raw HTML
        // title: a checkbox whose click calls checkallgrid with the column variable's name.
        // TitleFormat 1 is set before Title, and the class attribute is written empty.
        public void AppendSelectedGridCheckallCode(StringBuilder sb)
        {
            if (!ChildGridNode.ShouldGenerateNewCheckAll())
            {
                string tagName = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
                sb.AppendFormat("\r\n&{0}.TitleFormat = 1", tagName);
                sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'",
                                                           tagName, string.Empty);
            }
        }

        // Yields nothing when varParts is null. Because this is an iterator, a missing or
        // non-collection SDT throws only when enumeration starts. Items is typed on the whole SDT
        // and Item on its level named after the SDT plus "Item". Four plain variables follow, and
        // SelectedCheckAll is added only with new-style check-all.
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varParts)
        {
            if (varParts != null)
            {
                Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
                if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                    throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);

                Jalnora.Genexus.Common.Variable varItems = new Jalnora.Genexus.Common.Variable(varParts);
                CommonHelpers.DefineVariableOnSDT(varItems, sdt);
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(varItems, "Items");

                Jalnora.Genexus.Common.Variable varItemSDTLine = new Jalnora.Genexus.Common.Variable(varParts);
                CommonHelpers.DefineVariableOnSDTLevel(varItemSDTLine, sdt, sdt.Name + "Item");
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(varItemSDTLine, "Item");

                Jalnora.Genexus.Common.Variable xmlItems = new Jalnora.Genexus.Common.Variable(varParts);
                // LONGVARCHAR holds the XML of the whole collection, whose length grows with the
                // number of selected items.
                xmlItems.Type = Jalnora.Genexus.Common.eDBType.LONGVARCHAR;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(xmlItems, "XMLItems");

                Jalnora.Genexus.Common.Variable varReload = new Jalnora.Genexus.Common.Variable(varParts);
                varReload.Type = Jalnora.Genexus.Common.eDBType.Boolean;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(varReload, "SelectedGrid_Reload");

                Jalnora.Genexus.Common.Variable varMultiRowItemSelected = new Jalnora.Genexus.Common.Variable(varParts);
                varMultiRowItemSelected.Type = Jalnora.Genexus.Common.eDBType.Boolean;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(varMultiRowItemSelected, "SelectedGrid_MultiRowItemSelected");

                Jalnora.Genexus.Common.Variable varLoadCount = new Jalnora.Genexus.Common.Variable(varParts);
                varLoadCount.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(varLoadCount, "SelectedGrid_LoadCount");

                if (this.ChildGridNode.ShouldGenerateNewCheckAll())
                {
                    Jalnora.Genexus.Common.Variable varCheckAll = new Jalnora.Genexus.Common.Variable(varParts);
                    varCheckAll.Type = Jalnora.Genexus.Common.eDBType.Boolean;
                    yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(varCheckAll, "SelectedCheckAll");
                }
            }
        }
        #region IBaseDesignerNode
        // Collects several errors before returning. It checks that the SDT root is a collection,
        // that at least one key is selected, that at least one variable is shown, and that every
        // key or shown variable has a leaf of the same name directly under the SDT root. A node
        // with no grid reports its own error and fails.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            bool valid = true;
            bool atLeastOneKeyIsSelected = false;
            bool atLeastOneVariableIsShown = false;
            if (ChildGridNode != null)
            {
                Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                if (!sdt.SDTStructure.Root.IsCollection)
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection,
                        Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
                    valid = false;
                }
                foreach (IGridVariableNode var in ChildGridNode.GridVariables)
                {
                    // Aggregates over all variables, so one key and one shown variable anywhere in
                    // the grid are enough to pass both checks.
                    atLeastOneKeyIsSelected |= var.IsSelectedKey();
                    atLeastOneVariableIsShown |= var.ShouldShowInSelectedGrid();
                }
                if (!atLeastOneKeyIsSelected)
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey,
                        Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                    valid = false;
                }
                if (!atLeastOneVariableIsShown)
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable,
                        Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                    valid = false;
                }

                string varInSdt;
                bool hasMatch;
                foreach (IGridVariableNode var in ChildGridNode.GridVariables)
                {
                    if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
                    {
                        hasMatch = false;
                        varInSdt = var.GetEffectiveVariableName();
                        // Only direct children of the root are searched, and the name comparison
                        // is exact and case-sensitive. For example, grid variable CustomerId needs
                        // a root-level leaf named CustomerId.
                        foreach (Jalnora.Common.Helpers.Structure.IStructureItem sdtItem in sdt.SDTStructure.Root.Items)
                        {
                            if ((sdtItem as Jalnora.Genexus.Common.Parts.SDT.SDTItem) != null &&
                                (sdtItem.IsLeafItem && string.Equals((sdtItem as Jalnora.Genexus.Common.Parts.SDT.SDTItem).Name, varInSdt)))
                            {
                                hasMatch = true;
                                break;
                            }
                        }
                        if (!hasMatch)
                        {
                           output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables,varInSdt),
                            Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
                           // Stops at the first variable with no match, so later variables are not
                           // checked and the earlier errors are still returned with it.
                           return false;
                        }
                    }
                }
                return valid;
            }
            else
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound,
                     Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
            }
           
            return false;
        }
        // One row with three cell labels, in the same order as the three cells that both form
        // generators emit.
        public string[][] GetRowsCells()
        {
            return new string[][] {
                new string[]{ 
                    "Original Grid", 
                    "Selector Buttons", 
                    "Selected Grid" }};
        }

        #endregion

        #region IBaseDesignerNode Members

        public override int GetHelpPageId()
        {
            return 19930;
        }

        #endregion
    }
}
