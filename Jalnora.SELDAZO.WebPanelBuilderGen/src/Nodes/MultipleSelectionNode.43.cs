/*
 * Builds a multiple-selection widget for a web panel designer: a source grid (the node's child),
 * Add and Remove image buttons, and a second grid that lists the selected rows, with the selection
 * stored in a collection SDT. The node emits the form markup in two layouts (classic WebForm and
 * responsive WebLayout), declares the variables the widget needs, and generates the event and
 * subroutine bodies for Add, Remove, Drop, load and check-all. All generated events share one
 * piece of state: the &Items collection is restored from the hidden &XMLItems string with FromXml
 * at the start of each event and written back with ToXml before it ends. Which grid columns take
 * part is decided by one filter, a column being a selected key or shown in the selected grid, used
 * the same way in markup, load, add, drop and parameters, so that grid columns and SDT fields stay
 * in step. InternalValidateData checks the child grid, the SDT and the field names that the
 * generated code relies on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, MethodDef and ControlDef pairs an internal id with a name template
    // containing {InternalName}; the code below passes these ids to GetVariableNameFromId,
    // GetEventNameFromId and GetControlNameFromId, so two such nodes on one form get separate
    // names (for a node named Prod, the "Items" template reads ProdItems). Ids marked Custom are
    // the ones whose markup or bodies this class emits itself.
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        ChildrenOrdered = false)]
    [VariableDef( "SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.PROTECTED, "SelectedGridMultiRowItemSelected_{InternalName}")]
    [VariableDef( "Item", VariableVisibilityType_Enum.PROTECTED, "{InternalName}Item", true)]
    [VariableDef( "XMLItems", VariableVisibilityType_Enum.PROTECTED, "XMLItems_{InternalName}")]
    [VariableDef( "Items", VariableVisibilityType_Enum.PROTECTED, "{InternalName}Items", true)]
    [VariableDef( "SelectedGrid_LoadCount", VariableVisibilityType_Enum.PROTECTED, "SelectedGridLoadCount_{InternalName}")]
    [VariableDef( "SelectedGrid_Reload", VariableVisibilityType_Enum.PROTECTED, "Reload_{InternalName}")]
    [VariableDef( "SelectedCheckAll", VariableVisibilityType_Enum.PROTECTED, "SelectedCheckAll_{InternalName}")]

    [MethodDef("SelectedGridLoad", MethodType_Enum.USER_METHOD, MethodVisibilityType_Enum.PROTECTED, "SelectedGrid_{InternalName}.Load")]
    [MethodDef("SelectedGridDrop", MethodType_Enum.USER_METHOD, MethodVisibilityType_Enum.PROTECTED, "SelectedGrid_{InternalName}.Drop", Custom = true)]
    [MethodDef( "Add", MethodType_Enum.USER_METHOD, MethodVisibilityType_Enum.PROTECTED, "'Add({InternalName})'", Custom = true)]
    [MethodDef( "Remove", MethodType_Enum.USER_METHOD, MethodVisibilityType_Enum.PROTECTED, "'Remove({InternalName})'", Custom = true)]
    [MethodDef( "SelectedClick", MethodType_Enum.USER_METHOD, MethodVisibilityType_Enum.PROTECTED, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", Custom = true)]
    [MethodDef( "CheckAll", MethodType_Enum.USER_METHOD, MethodVisibilityType_Enum.PROTECTED, "&SelectedCheckAll_{InternalName}.Click", Custom = true)]
    [MethodDef( "IsInCollection", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PROTECTED, "'IsInCollection({InternalName})'")]
    [MethodDef( "LoadOtherColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_LoadSelectedGridRowVars({InternalName})'")]
    [MethodDef( "U_RemoveMultipleSelection", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_RemoveMultipleSelection({InternalName})'")]
    [ControlDef( "GridSelectedItems", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PROTECTED, "SelectedGrid_{InternalName}")]

    [ControlDef( "AddItem", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PROTECTED, "{InternalName}_Remove", Custom = true)]
    [ControlDef( "RemoveItem", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PROTECTED, "{InternalName}_Add", Custom = true)]
    [ControlDef( "SelectedItemsMainTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PROTECTED, "SelectedUItemsMainTable_{InternalName}", Custom = true)]
    [ControlDef( "SelectedItemsResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PROTECTED, "SelectedItemsResponsiveTable_{InternalName}", Custom = true)]
    [ControlDef( "SelectedItemsResponsiveTableContainer", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PROTECTED, "SelectedItemsResponsiveTableContainer_{InternalName}", Custom = true)]
    [ControlDef( "MainMultipleSelectionResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PROTECTED, "MainMultipleSelectionResponsiveTable_{InternalName}", Custom = true)]
    [ControlDef( "MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PROTECTED, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", Custom = true)]
    [ControlDef( "TableGridContainerMultipleSelection", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PROTECTED, "TableGridContainerMultipleSelection_{InternalName}", Custom = true)]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        // Collection SDT that holds one item per selected row; GetVariables and
        // InternalValidateData both reject an SDT whose root is not a collection, and its leaf
        // item names must match the selected grid's column variables.
        [NodePropertyDefinition( NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Only offered when the form generator is not HTML (see IsVisibleProperty); when true,
        // GetSelectedGrid wraps the selected grid in a section with class Section_Scroll sized by
        // Width and Height.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Measure checked by MeasureValidResolver; an empty value means no HEIGHT entry is added
        // to the scroll section.
        [NodePropertyDefinition( ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Category("Appearance")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition( ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Category("Appearance")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Read through GetClassType rather than GetPropertyValue; both layouts pass its ToString()
        // as the class of the selected-items grid.
        [NodePropertyDefinition]
        [DefaultValue("Grid_WorkWith")]
        [Category("Appearance")]
        [Description("Selected Grid Class")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // Image whose EntityKey is written into the Add button; when unset, the default comes from
        // the designer settings through GetDefaultValue.
        [NodePropertyDefinition( NotNull = true)]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        // Image for the Remove button, defaulted from the designer settings in the same way as
        // AddImage.
        [NodePropertyDefinition( NotNull = true)]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // When true, the selected grid gets AllowDrag and AllowDrop,
        // GenerateSelectedGridDropMethod emits a body and GetMethodParameters gives the Drop event
        // its parameter list.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Layout sizes for the outer responsive table of GetAbstractWebForm; visible only under
        // the HTML generator, with the default built in GetDefaultValue.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Decides which properties the property grid shows: Scroll, Height and Width only for
        // non-HTML generators and ResponsiveSizes only for the HTML one, so each layout shows only
        // its own settings. Any name without a case throws, so a new visible-resolver attribute on
        // a property needs a case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Scroll":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML;
                case "Height":
                case "Width":
                    // Scroll is read from the property bag being edited rather than from this
                    // node, so Height and Width hide as soon as Scroll is cleared in that bag.
                    if (!propertyBag.GetPropertyValue<bool>("Scroll"))
                        return false;
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML;
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML;
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        // Supplies defaults for properties marked with a default value resolver: images and
        // drag-and-drop come from the WebPanelDesignerSettings of the designer part, and the
        // method returns true for every handled name. Unhandled names throw instead of returning
        // false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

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
                    // The default sizes are parsed from a JSON literal by
                    // ResponsiveSizesConverter; it holds an sm and an lg entry, each with one row
                    // of two cell entries.
                    ResponsiveSizesConverter resConverter = new ResponsiveSizesConverter();
                    value = resConverter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                    return true;
                default:
                    throw new WebPanelDesignerException(String.Format( Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        // Allows at most one grid child (any of the three grid types) and one AttributesNode; once
        // a grid exists none of the three grid types is offered again. Being an iterator, the list
        // is worked out anew on each enumeration.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (this.GetChildByType<BaseGridNode>() == null)
            {
                yield return typeof (GridNode);
                yield return typeof (LayoutGridNode);
                yield return typeof (FreeStyleGridNode);
            }

            if (this.GetChildByType<AttributesNode>() == null)
                yield return typeof (AttributesNode);
        }

        // With no children the designer offers three ways to create the source grid; once a grid
        // child exists it offers CommandGenerateDataSDT. A node whose only child is an
        // AttributesNode gets no commands.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.Children.Count == 0)
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
            }

            if (this.GetChildByType<BaseGridNode>() != null)
                yield return new CommandGenerateDataSDT();
        }

        // Returns a new dictionary on each call, so callers may change it: GetSelectedGrid clears
        // and reuses it for columns. Sortable is always false; drag and drop flags are added only
        // when AllowDragAndDrop is set.
        private Dictionary<string, object> GetPropertiesForSelectedGrid()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("Sortable", false);

            if (this.AllowDragAndDrop)
            {
                properties.Add("AllowDrag", true);
                properties.Add("AllowDrop", true);
            }

            return properties;
        }

        // Reads only the first child and gives null when that child is not a BaseGridNode;
        // InternalValidateData tests it for null, the generators below use it directly.
        private BaseGridNode ChildGridNode
        {
            get
            {
                return this.Children[0] as BaseGridNode;
            }
        }
        // Classic layout: one table row with three cells in the order listed by GetRowsCells
        // (source grid, Remove and Add buttons, selected grid). Throws when the node has no grid
        // child.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
                sb.Append(@"<TR>");
                sb.Append(@"<TD valign=""top"">");
                sb.Append(this.ChildGridNode.GetWebForm(webFormPart));
                sb.Append(@"</TD>");
                sb.Append(@"<TD>");
                var properties = new Dictionary<string, object>();
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                // The alt entry is added only for a non-empty tooltip, while the tooltip itself is
                // still passed to WebForm.Image.
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                    properties.Add("alt", settings.RemoveImageTooltip);

                // The Remove image is emitted before the Add image; its control is named
                // InternalName_Remove and its click raises the Remove event, e.g. Prod_Remove for
                // a node named Prod.
                sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(),
                    this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));
               
                // A new dictionary so the Remove tooltip does not carry over to the Add image.
                properties = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                    properties.Add("alt", settings.AddImageToolTip);

                sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(),
                        this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
                
                sb.Append(@"</TD>");
                sb.Append(@"<TD valign=""top"">");
                // The hidden &XMLItems variable keeps the serialized selection on the form, which
                // every generated event turns back into &Items with FromXml;
                // AppendInitializationCode sets it to Visible = False.
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
                sb.Append(this.GetSelectedGrid(webFormPart));
                sb.Append(@"</TD>");
                sb.Append(@"</TR>");
                sb.Append(WebForm.EndTable());
                return sb.ToString();
            }
            else
                throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }
        
        // Emits the selected-items part of the classic layout: a section (scrollable when Scroll
        // is set), an optional table holding the check-all box beside the grid, the grid with a
        // checkbox column followed by read-only data columns, and an optional attributes section.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> properties = this.GetPropertiesForSelectedGrid();
            Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
            // The section class stays empty unless Scroll is set; Width and Height are added only
            // when non-empty, so Scroll with Width "200" and an empty Height yields just WIDTH.
            string sectionClass = string.Empty;

            if (this.Scroll)
            {
                if (!String.IsNullOrEmpty(this.Width))
                    sectionProperties.Add("WIDTH", this.Width);
                if (!String.IsNullOrEmpty(this.Height))
                    sectionProperties.Add("HEIGHT", this.Height);
                sectionClass = "Section_Scroll";
            }
            sb.Append(WebForm.BeginSection("", sectionClass, sectionProperties));

            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            // With the newer check-all, a separate SelectedCheckAll variable sits in a cell left
            // of the grid; otherwise AppendSelectedGridCheckallCode puts an HTML checkbox in the
            // checkbox column title.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.BeginTableCell());
            }

            sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Report, null, null, properties));
            // First column is the row checkbox that the Remove, SelectedClick and CheckAll bodies
            // read and set.
            sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

            // Clearing drops Sortable, AllowDrag and AllowDrop, which were meant only for
            // BeginGrid, so each data column gets just ColReadOnly.
            properties.Clear();
            properties.Add("ColReadOnly", true);
            foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
            {
                // Key columns are kept even when not shown because Remove matches rows on them;
                // the fourth argument passes ShouldShowInSelectedGrid for each column. The same
                // key-or-shown filter is used by GetAbstractSelectedGrid,
                // GenerateSelectedGridLoad, GenerateAddMethod, the Drop body and
                // GetMethodParameters.
                if (!gridVariable.IsSelectedKey() && !gridVariable.ShouldShowInSelectedGrid())
                    continue;
                sb.Append(WebForm.GridVariable(gridVariable.SelectedVariableName, "Attribute_Grid", gridVariable.Description, gridVariable.ShouldShowInSelectedGrid(), properties: properties));
            }
            sb.Append(WebForm.EndGrid());

            // Closes the check-all wrapper table under the same condition that opened it, so the
            // markup stays balanced.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }

            // The attributes child, when present, gets its own section inside the outer one.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }
            sb.Append(WebFormHelper.EndSection());
            
            return sb.ToString();
        }

        // Responsive layout with the same three cells as GetWebForm: source grid, a nested two-row
        // table with Remove above Add, and a full-width table holding &XMLItems and the selected
        // grid. Throws when the node has no grid child.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                // ResponsiveSizes applies only to this outer table; the nested responsive tables
                // get null sizes.
                sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                // The source grid cell and the selected grid cell are both top aligned so the two
                // grids line up beside the buttons.
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1 , -1, "", "top"));
                sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());

                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                var properties = new Dictionary<string, object>();
                
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    // This layout sets both alt and title from the tooltip, where the classic
                    // layout sets only alt.
                    properties.Add("alt", settings.RemoveImageTooltip);
                    properties.Add("title", settings.RemoveImageTooltip);
                }
                // The eventGX entry carries the event name, so a click on the image raises the
                // Remove event; the Add image below gets the Add event the same way.
                properties.Add("eventGX", this.GetEventNameFromId("Remove"));
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                
                properties = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    properties.Add("alt", settings.AddImageToolTip);
                    properties.Add("title", settings.AddImageToolTip);
                }
                properties.Add("eventGX", this.GetEventNameFromId("Add"));

                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), properties));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());
                sb.Append(WebLayoutHelper.EndTableCell());

                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // &XMLItems sits in its own cell before the selected grid, as in the classic
                // layout.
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
                throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Public counterpart of GetSelectedGrid for the responsive layout, using the settings the
        // caller already read. Row one of the container holds the optional check-all and the grid;
        // row two exists only when an AttributesNode child does.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> properties = this.GetPropertiesForSelectedGrid();

            sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(WebLayout.BeginTableRow());
            sb.Append(WebLayout.BeginTableCell());

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
                // labelPosition None makes the check-all checkbox render without a caption.
                checkAllProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
            }

            // The drag and drop and Sortable entries go only to the grid; the column loop below
            // replaces properties for each column.
            sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, properties));

            Dictionary<string, object> selectedProperties = new Dictionary<string, object>();
            selectedProperties["ColumnClass"] = "LanviRaGridColumn";
            sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", properties: selectedProperties));

            // Same key-or-shown filter as the classic layout, so the same columns appear in both
            // layouts.
            foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
            {
                if (!gridVariable.IsSelectedKey() && !gridVariable.ShouldShowInSelectedGrid())
                    continue;

                // VariableNode columns start from their own grid properties and other
                // IGridVariableNode kinds from an empty dictionary; the four entries below then
                // overwrite any entries of the same name.
                properties = new Dictionary<string, object>();
                if (gridVariable is VariableNode)
                    properties = (gridVariable as VariableNode).GetPropertiesForGridVariable();

                properties["ReturnOnClick"] = false;
                properties["ColReadOnly"] = true;
                // GetResponsiveColumnClasses turns the four size flags into class names, joined
                // with spaces into one ColumnClass value.
                properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses( 
                    false, false,
                    gridVariable.ShowInExtraSmall, gridVariable.ShowInSmall, gridVariable.ShowInMedium, gridVariable.ShowInLarge).ToArray());
                // Column visibility follows the column's Visible flag here, whereas the classic
                // layout passes ShouldShowInSelectedGrid.
                properties["ColVisible"] = gridVariable.Visible;

                sb.Append(WebLayout.SimpleGridVariable(gridVariable.SelectedVariableName, "Attribute_Grid", gridVariable.Description, properties: properties));
            }
            sb.Append(WebLayout.EndSimpleGrid());

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }
            // Closes the first row's cell and row whether or not the check-all wrapper was
            // emitted.
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            if (this.GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // The attributes child is wrapped in its own responsive table in the second row.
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

        // Implements the two user hook subroutines with a body that is only a comment line in the
        // generated code; Add and Drop call U_AddMultipleSelection and Remove calls
        // U_RemoveMultipleSelection after &Items changes. Static, so the body is the same for
        // every node.
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return strBuilder.ToString();
        }

        // Returns null when drag and drop is off. The generated body restores &Items, runs
        // IsInCollection, and only when the root's InCollection flag is false builds a new &Item
        // from the dropped values, adds it and reserializes; it then clears the child grid's
        // ItemSelected and calls the U_AddMultipleSelection hook.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod() 
        {
            if (this.AllowDragAndDrop)
            {
                // HasSmoothUX decides whether the body ends with explicit Refresh calls on both
                // grids.
                bool isWebFormMode = (bool)(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
                strBuilder.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
                // InCollection is a variable of the root form node, not of this node;
                // IsInCollection writes it and this body reads it right after the Do.
                strBuilder.AppendFormat("If not &{0}\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
                strBuilder.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
                foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
                {
                    if (!gridVariable.ShouldShowInSelectedGrid() && !gridVariable.IsSelectedKey())
                        continue;
                    // Each field is copied from a variable named after the column's InternalName,
                    // the same names GetMethodParameters lists for the Drop event; for column
                    // ProductId on node Prod this emits "&ProdItem.ProductId= &ProductId".
                    strBuilder.AppendFormat("\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), gridVariable.InternalName);
                }
                strBuilder.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
                strBuilder.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
                strBuilder.AppendLine("EndIf");
                strBuilder.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
                strBuilder.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
                // With the newer row selection, the child grid appends its own removal subroutine
                // code to this body.
                if (ChildGridNode.ShouldGenerateNewRowSelection())
                    ChildGridNode.GenerateRemoveItemSubroutine(strBuilder);
                if (isWebFormMode)
                {
                    strBuilder.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
                    strBuilder.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
                }
                return strBuilder.ToString();
            }
            return null;
        }

        // Empty body for the public LoadOtherColumns subroutine, which GenerateSelectedGridLoad
        // calls for each rebuilt row so extra columns can be filled.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return String.Empty;
        }

        // Generated load event has two branches on &Reload: when False it reloads the lines
        // already in the selected grid, when True it rebuilds the grid from &Items using
        // &LoadCount as a 1-based index. With two items LoadCount takes 1 and 2, loads two rows
        // and exits at 3; with none it exits at once. AppendInitializationCode sets Reload to
        // True.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad() 
        {
            StringBuilder sb = new StringBuilder();

            // With the newer check-all the header checkbox is reset before the grid loads.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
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
            // Inside the loop, each rebuilt row starts unchecked in newer check-all mode.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");

            foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
            {
                if (!gridVariable.IsSelectedKey() && !gridVariable.ShouldShowInSelectedGrid())
                    continue;
                // Each column variable takes the field named by the column's InternalName from the
                // item at &LoadCount, e.g. "&SelId =
                // &ProdItems.Item(&SelectedGridLoadCount_Prod).Id".
                sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", gridVariable.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), gridVariable.InternalName);
            }

            // Runs the LoadOtherColumns subroutine before Load so extra row values are set when
            // the row is added.
            sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
            sb.Append("\r\n\t\tLoad");
            sb.AppendLine("\r\n\tEndDo");
            sb.Append("\r\nEndIf");

            return sb.ToString();
        }

        // Generated subroutine sets the root's InCollection to False, walks &Items and sets it
        // True on the first item whose key fields all equal the current key variables, then exits.
        // Keys A and B give "If &A = &ProdItem.A And &B = &ProdItem.B"; InternalValidateData
        // reports an error when the grid has no key column.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();

            List<string> gridVariableSelectedKeys = new List<string>();
            
            sb.AppendFormat("&{0} = False\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
            sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
            sb.Append("\tIf ");
            
            foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
            {
                if (!gridVariable.IsSelectedKey())
                    continue;

                // Compares against GetEffectiveVariableName, the source grid's variable for that
                // column, since the caller checks a row coming from the source grid.
                gridVariableSelectedKeys.Add(String.Format("&{0} = &{1}.{2}", gridVariable.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), gridVariable.InternalName));
                
            }
            sb.AppendLine(String.Join(" And ", gridVariableSelectedKeys.ToArray()));
            sb.AppendFormat("\t\t&{0} = True\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
            sb.AppendLine("\t\texit");
            sb.Append("\tEndIf\r\n");
            sb.Append("EndFor\r\n");

            return sb.ToString();
        }

        // Generated Remove event: restores &Items, and for each checked line of the selected grid
        // finds the matching item by its key fields, removes it by index, then clears the checkbox
        // variable, reserializes, calls the U_RemoveMultipleSelection hook and refreshes in smooth
        // UX mode.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            StringBuilder strBuilder = new StringBuilder();
            bool isWebFormMode = (bool)(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            List<string> gridVariableSelectedKeys = new List<string>();

            strBuilder.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
            strBuilder.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
            strBuilder.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
            // &LoadCount is reused as the found index and reset to 0 for each line, so a line with
            // no match removes nothing; the "<> 0" check below treats 0 as no match.
            strBuilder.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            strBuilder.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
            strBuilder.Append("\r\n\t\t\tIf ");

            foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
            {
                if (!gridVariable.IsSelectedKey())
                    continue;

                // Matches on SelectedVariableName, the selected grid's own column variable,
                // because the current line comes from the selected grid.
                gridVariableSelectedKeys.Add(String.Format("&{0} = &{1}.{2}", gridVariable.SelectedVariableName, this.GetVariableNameFromId("Item"), gridVariable.InternalName));
            }
            strBuilder.Append(String.Join(" And ", gridVariableSelectedKeys.ToArray()));
            strBuilder.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
            strBuilder.Append("\r\n\t\t\t\texit");
            strBuilder.Append("\r\n\t\t\tEndIf");
            strBuilder.Append("\r\n\t\tEndFor");
            strBuilder.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            // Removal is by the index found with IndexOf, and the search restarts for each checked
            // line, so positions shifted by an earlier removal do not matter.
            strBuilder.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            strBuilder.Append("\r\n\t\tEndIf");
            strBuilder.Append("\r\n\tEndIf");
            strBuilder.Append("\r\nEndFor");
            // Resets the checkbox variable after the loop so no checked state is left in it.
            strBuilder.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
            strBuilder.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            strBuilder.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));
            if (isWebFormMode)
            {
                strBuilder.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
                strBuilder.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
            }
            return strBuilder.ToString();
        }

        // Generated Add event with two strategies. With the newer row selection it applies the
        // scope code for AddActionRowSelectionScope, walks the child's multirow iterator copying
        // row-selection variables, then clears the selection through BaseStandaloneAction.
        // Otherwise it walks the same iterator copying the columns' effective variables and clears
        // ItemSelected.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            StringBuilder strBuilder = new StringBuilder();
            bool isWebFormMode = (bool)(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

            strBuilder.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(strBuilder, ChildGridNode, settings.AddActionRowSelectionScope);
                strBuilder.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                strBuilder.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                // Fetch-first loop: the first GetNextMultirowItem runs before Do While and the
                // next one at the end of each pass, so an empty selection adds nothing.
                strBuilder.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                strBuilder.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
                {
                    if (!gridVariable.ShouldShowInSelectedGrid() && !gridVariable.IsSelectedKey())
                        continue;
                    // Columns without a row-selection variable are skipped, leaving those Item
                    // fields at the values new() gives them.
                    if (!gridVariable.GenerateRowSelectionVariable)
                        continue;
                    strBuilder.AppendLine("&" + GetVariableNameFromId("Item") + "." + gridVariable.InternalName + " = &" + gridVariable.GridRowSelectionVariableName);
                }
                strBuilder.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
                strBuilder.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                strBuilder.AppendLine("EndDo");
                BaseStandaloneAction.AppendMainClearSelectedItems(strBuilder, ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                strBuilder.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                strBuilder.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                strBuilder.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
                strBuilder.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));

                foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
                {
                    if (!gridVariable.ShouldShowInSelectedGrid() && !gridVariable.IsSelectedKey())
                        continue;
                    strBuilder.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), gridVariable.InternalName, gridVariable.GetEffectiveVariableName());
                }
                strBuilder.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
                strBuilder.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                strBuilder.Append("EndDo\r\n");
                strBuilder.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
            }
            // &XMLItems is written before the U_AddMultipleSelection hook and again after it, so
            // both the hook and anything after the hook see the current collection.
            strBuilder.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            strBuilder.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
            strBuilder.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            if (isWebFormMode)
            {
                strBuilder.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
                strBuilder.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
            }

            return strBuilder.ToString();
        }

        // Only for the newer check-all: the generated click copies SelectedCheckAll into each
        // selected-grid line whose checkbox differs. Returns null otherwise.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick() 
        {
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder strBuilder = new StringBuilder();

                strBuilder.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
                strBuilder.AppendLine("If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                strBuilder.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + GetVariableNameFromId("SelectedCheckAll") + " ");
                strBuilder.AppendLine("EndIf");
                strBuilder.AppendLine("EndFor");

                return strBuilder.ToString();
            }
            return null;
        }

        // Only for the newer check-all: the generated click sets the header to True and turns it
        // False if any line is unchecked, e.g. three lines with one cleared give False. Returns
        // null otherwise.
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder strBuilder = new StringBuilder();

                strBuilder.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = True");
                strBuilder.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
                strBuilder.AppendLine("If not &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                strBuilder.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
                strBuilder.AppendLine("EndIf");
                strBuilder.AppendLine("EndFor");
                return strBuilder.ToString();
            }

            return null;
        }
        // Only the SelectedGridDrop event gets parameters, and only with drag and drop on: the
        // key-or-shown columns in grid order, e.g. "&Id, &Name", the names the Drop body reads.
        // Other methods get null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (!this.AllowDragAndDrop)
                return null;
            if (method.InternalId == "SelectedGridDrop")
                return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
            return null;
        }
        // Parameters are always regenerated for every method.
        public bool KeepUserParameters(MethodDefAttribute method) 
        {
            return false;
        }

        // Startup code: the old-style check-all title when needed, then &Items restored from
        // &XMLItems, Reload set so the next load rebuilds the grid from &Items, and &XMLItems
        // hidden.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendSelectedGridCheckallCode(sb);
            sb.AppendLine();

            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
        }

        // Only when the newer check-all is off: sets the checkbox column's title format and an
        // HTML checkbox title whose onClick calls checkallgrid with this column's variable name.
        public void AppendSelectedGridCheckallCode(StringBuilder sb)
        {
            if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
            }
        }

        // Yields nothing for a null part. Otherwise yields &Items typed on the SDT, &Item on its
        // level named SDT name plus "Item", and the string, flag and counter variables, adding
        // SelectedCheckAll only in newer check-all mode. As an iterator, the SDT check throws when
        // enumeration starts, not when the method is called.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (varParts == null)
                yield break;

            SDT sdtObject = this.SDT.GetKBObject(varParts.Model) as SDT;
            if (sdtObject == null || !sdtObject.SDTStructure.Root.IsCollection)
                throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

            {
                Variable variable = new Variable(varParts);
                CommonHelpers.DefineVariableOnSDT(variable, sdtObject);
                yield return new FormVariable(variable, "Items");
            }
            {
                Variable variable = new Variable(varParts);
                CommonHelpers.DefineVariableOnSDTLevel(variable, sdtObject, sdtObject.Name + "Item");
                yield return new FormVariable(variable, "Item");
            }
            {
                Variable variable = new Variable(varParts);
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, "XMLItems");
            }
            {
                Variable variable = new Variable(varParts);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "SelectedGrid_Reload");
            }
            {
                Variable variable = new Variable(varParts);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");
            }
            {
                Variable variable = new Variable(varParts);
                variable.Type = eDBType.INT;
                yield return new FormVariable(variable, "SelectedGrid_LoadCount");
            }

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                Variable variable = new Variable(varParts);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "SelectedCheckAll");
            }
        }
        
        // Stops at once when the first child is not a grid or the SDT cannot be loaded; a
        // non-collection SDT, a grid without a key and a grid without a visible column are
        // reported together; the SDT field check stops at the first column without a match.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;

            if (ChildGridNode == null)
            {
                output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            SDT sdt = SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
            if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
            {
                output.Add(new OutputError( Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
                isValid = false;
                // A non-collection SDT can still be inspected, so the remaining checks run to
                // report more errors; a null SDT cannot.
                if (sdt == null)
                    return false;
            }

            bool hasKey = false;
            bool hasVisible = false;
            foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
            {
                hasKey |= gridVariable.IsSelectedKey();
                hasVisible |= gridVariable.ShouldShowInSelectedGrid();
            }
            if(!hasKey)
            {
                output.Add(new OutputError( Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                isValid = false;
            }
            if (!hasVisible)
            {
                output.Add(new OutputError( Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                isValid = false;
            }

            foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
            {
                if (!gridVariable.IsSelectedKey() && !gridVariable.ShouldShowInSelectedGrid())
                    continue;

                // The name must equal a leaf SDTItem directly under the root, compared
                // case-sensitively by string.Equals; column CustomerId matches an item CustomerId
                // but not customerid.
                string variableName = gridVariable.GetEffectiveVariableName();
                bool found = false;
                foreach (ISDTStructureItem structureItem in ((StructureItem<SDTLevelEntity>)sdt.SDTStructure.Root).Items)
                {
                    if (!structureItem.IsLeafItem)
                        continue;
                    SDTItem sdtItem = structureItem as SDTItem;
                    if (sdtItem == null)
                        continue;
                    if (string.Equals(sdtItem.Name, variableName))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    output.Add(new OutputError(String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }
        
            return isValid;
        }

        // One row with the captions of the three cells both layouts emit, in the same order.
        public string[][] GetRowsCells()
        {
            return new[] { new[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
        }

        public override int GetHelpPageId()
        {
            return 19930;
        }
    }
}
