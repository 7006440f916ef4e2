/*
 * Defines a designer node for a multiple-selection panel. The user picks rows in a child grid and
 * moves them into a second, selected-items grid, either with Remove and Add images or by dropping
 * rows onto that grid. The node emits form markup in two layouts: a table layout from GetWebForm
 * and a responsive layout from GetAbstractWebForm. It also emits event code text from the methods
 * bound with BaseDesignerNodeMethodImplementer. The chosen rows live in the Items collection
 * variable, typed by the SDT property, and are carried between requests as XML in XMLItems; the
 * Add, Remove and drop events rebuild Items from that XML and write it back after changing it. The
 * first child, when it is a grid, supplies the variables that count here: those marked as key or
 * shown in the selected grid drive the columns, item fields, key comparisons and validation alike.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.EntityGenerators.Grids.FreeStyle;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare the variables, controls and methods by id, each with a name
    // template. GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId take those same
    // ids throughout the class, and {InternalName} in a template stands for the node's internal
    // name. For example, a node named Products gets the variable ProductsItems for the Items id.
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.PrivateNotVisible, "SelectedCheckAll_{InternalName}", false)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.PrivateNotVisible, "Reload_{InternalName}", false)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.PrivateNotVisible, "SelectedGridLoadCount_{InternalName}", false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.PrivateNotVisible, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Block, ControlVisibilityType_Enum.PrivateNotVisible, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Block, ControlVisibilityType_Enum.PrivateNotVisible, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Block, ControlVisibilityType_Enum.PrivateNotVisible, "TableGridContainerMultipleSelection_{InternalName}", true)]
    [ControlDef("AddItem", ControlType_Enum.Item, ControlVisibilityType_Enum.PrivateNotVisible, "{InternalName}_Remove", true)]
    [ControlDef("RemoveItem", ControlType_Enum.Item, ControlVisibilityType_Enum.PrivateNotVisible, "{InternalName}_Add", true)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Block, ControlVisibilityType_Enum.PrivateNotVisible, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Block, ControlVisibilityType_Enum.PrivateNotVisible, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.Block, ControlVisibilityType_Enum.PrivateNotVisible, "SelectedUItemsMainTable_{InternalName}", true)]
    [ControlDef("GridSelectedItems", ControlType_Enum.Item, ControlVisibilityType_Enum.PrivateNotVisible, "SelectedGrid_{InternalName}", false)]
    [VariableDef("Items", VariableVisibilityType_Enum.PrivateNotVisible, "{InternalName}Items", true)]
    [VariableDef("Item", VariableVisibilityType_Enum.PrivateNotVisible, "{InternalName}Item", true)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.PrivateNotVisible, "XMLItems_{InternalName}", false)]
    [MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotVisible, "&SelectedCheckAll_{InternalName}.Click", true)]
    [MethodDef("U_AddMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_AddMultipleSelection({InternalName})'", false)]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]
    [MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotVisible, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
    [MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotVisible, "'Remove({InternalName})'", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotVisible, "'Add({InternalName})'", true)]
    [MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotVisible, "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateNotVisible, "'IsInCollection({InternalName})'", false)]
    [MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotVisible, "SelectedGrid_{InternalName}.Load", false)]
    [MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        // The referenced SDT types the Items and Item variables. GetVariables throws, and
        // InternalValidateData reports an error, unless the SDT's root is a collection.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Scroll is offered only outside responsive forms, as decided by IsVisibleProperty. When
        // it is on, GetSelectedGrid wraps the selected grid in a Section_Scroll section.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(false)]
        [Category("Appearance")]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Height is a measure string that is shown and used only while Scroll is on.
        // GetSelectedGrid emits it as the section's HEIGHT only when it is non-empty.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [DefaultValue("")]
        [Category("Appearance")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [DefaultValue("")]
        [Category("Appearance")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Theme is the class of the selected-items grid. It is passed through ToString to
        // BeginGrid in the table layout and to BeginSimpleGrid in the responsive layout.
        [NodePropertyDefinition()]
        [DefaultValue("Grid_WorkWith")]
        [System.ComponentModel.Description("Selected Grid Class")]
        [Category("Appearance")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }


        // The image's EntityKey becomes the source of the Add action image in both layouts. The
        // empty default resolver defers to GetDefaultValue, which reads the value from the
        // designer settings.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // AllowDragAndDrop adds AllowDrag and AllowDrop to the selected grid's properties. It also
        // decides whether the drop event gets a body and a parameter list at all.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // ResponsiveSizes sizes the main responsive table. It is offered only in responsive forms,
        // and its default comes from GetDefaultValue.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Answers the visibility resolvers declared on the properties. The choice depends on the
        // root form's generator kind and, for Height and Width, also on the Scroll value held in
        // the property bag being edited.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // Height and Width need both Scroll switched on and a non-responsive form. Reading
                // Scroll from propertyBag rather than from this node reflects unsaved edits.
                case "Height":
                case "Width":
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebResponsive;

                // Scroll and ResponsiveSizes are mutually exclusive: exactly one of them is
                // visible for any generator kind.
                case "Scroll":
                    return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebResponsive);
                    
                case "ResponsiveSizes":
                    return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebResponsive);

                // Only properties that declare a visible resolver should reach this switch, so any
                // other name is reported as a designer error rather than treated as visible.
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        // Supplies defaults for the properties that use BaseDesignerNodeDefaultValueResolver. For
        // the three image and drag settings, the values are copied from the designer-wide
        // WebPanelDesignerSettings.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // Each known name sets value and returns true. An unknown name falls out of the switch
            // to the throw below instead of returning false.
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

                // The default ResponsiveSizes is parsed from a fixed JSON literal through
                // ResponsiveSizesConverter, so it has the same structure a user-edited value would
                // have.
                case "ResponsiveSizes":
                    ResponsiveSizesConverter rsConverter = new ResponsiveSizesConverter();
                    value = rsConverter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                    return true;
            }

            // This is reached only for names without a case above. The out parameter is never
            // assigned on this path because the method throws.
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        // Limits what the designer lets the user add beneath this node. One grid of any of the
        // three kinds is allowed, plus one AttributesNode, and each option disappears once a child
        // of that kind exists.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // GetChildByType finds a grid anywhere among the children. Once one is present, none
            // of the three grid types is offered again.
            if (GetChildByType<BaseGridNode>() == null)
            {
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(FreeStyleGridNode);
            }

            // The AttributesNode is optional and is rendered below the selected grid in both
            // layouts.
            if (GetChildByType<AttributesNode>() == null)
                yield return typeof(AttributesNode);
        }

        // Offers the creation commands only on an empty node. Once a grid child exists, it offers
        // generation of the data SDT that Items is typed from.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // With zero children, the user can build the grid from a transaction, a data provider
            // or an SDT. After any child is added, these three commands are no longer offered.
            if (Children.Count == 0)
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
            }

            if (GetChildByType<BaseGridNode>() != null)
                yield return new CommandGenerateDataSDT();
        }

        // Builds a new dictionary on each call, so callers may clear or change it freely. Sortable
        // is always false, and the drag and drop keys are present only when AllowDragAndDrop is
        // true.
        private  Dictionary<string, object> GetPropertiesForSelectedGrid()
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

        // Takes only the first child and yields null when there are no children or when the first
        // child is not a BaseGridNode. All the generators below dereference it without checking,
        // so they rely on InternalValidateData having found a grid.
        private BaseGridNode ChildGridNode { get { return Children.Count > 0 ? Children[0] as BaseGridNode : null; } }

        // Emits the table layout as one row of three cells: the original grid, the two action
        // images, and the XMLItems variable followed by the selected grid. Without a grid child,
        // it throws instead of returning markup.
        public String GetWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                // The outer table is named after the node's internal name, and the rest of the
                // markup must close it with EndTable.
                sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
                sb.Append("<TR>");
                sb.Append("<TD valign=\"top\">");
                // Nests the child grid's own markup unchanged in the first cell, top-aligned.
                sb.Append(ChildGridNode.GetWebForm(webFormPart));
                sb.Append("</TD>");
                sb.Append("<TD>");
                // Each image gets its own properties dictionary, so the Remove tooltip cannot leak
                // into the Add image. The alt attribute is added only when the tooltip setting is
                // non-empty.
                Dictionary<string, object> properties = new Dictionary<string, object>();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                    properties.Add("alt", settings.RemoveImageTooltip);
                // The Remove image comes before the Add image. Each image is named from the
                // internal name plus a suffix and is wired to the event resolved from the Remove
                // or Add method id.
                sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));
                properties = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                    properties.Add("alt", settings.AddImageToolTip);
                sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
                sb.Append("</TD>");
                sb.Append("<TD valign=\"top\">");
                // XMLItems must be on the form so that its serialized items post back between
                // events; AppendInitializationCode hides it at runtime.
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
                // The selected grid markup comes from GetSelectedGrid. That method opens and
                // closes its own section inside this cell.
                sb.Append(this.GetSelectedGrid(webFormPart));
                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(WebForm.EndTable());

                return sb.ToString();
            }

            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Builds the table-layout selected grid: an optional check-all table around a grid whose
        // first column is the per-row selection checkbox, followed by one read-only column for
        // each key or shown variable of the child grid. All of this sits inside a section that
        // also holds the optional AttributesNode.
        private String GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb;

            sb = new StringBuilder();

            Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();
            Dictionary<string, object> sectionProps = new Dictionary<string, object>();
            string sectionClass = string.Empty;

            // Without Scroll, the section gets no class and no size properties. Empty Width and
            // Height values are skipped even when Scroll is on.
            if (Scroll)
            {
                if (!string.IsNullOrEmpty(Width))
                    sectionProps.Add("WIDTH", Width);
                if (!string.IsNullOrEmpty(Height))
                    sectionProps.Add("HEIGHT", Height);

                sectionClass = "Section_Scroll";
            }

            sb.Append(WebForm.BeginSection(String.Empty, sectionClass, sectionProps));

            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // This test is repeated after EndGrid, so the check-all table opened here is always
            // closed there. The grid then sits in the second cell, next to the check-all variable.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.BeginTableCell());
            }
            
            // The grid-level properties from GetPropertiesForSelectedGrid, such as Sortable and
            // the drag flags, are applied here to the grid itself.
            sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Full, null, null, gridProperties));
            // The first column binds the row's selection flag. The Remove event reads it, and the
            // check-all events set and test it.
            sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, string.Empty));

            // The same dictionary is reused for the columns. Clearing it keeps the grid-level
            // Sortable and drag keys off every column, which then only get ColReadOnly.
            gridProperties.Clear();
            gridProperties.Add("ColReadOnly", true);

            // Columns follow the child grid's GridVariables order. That same order and filter are
            // used for the item fields in the Add, drop and load code.
            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                // A key variable is always emitted as a column because Remove matches rows by key.
                // Its visibility argument is ShouldShowInSelectedGrid, so a key that is not meant
                // to be shown stays as a hidden column.
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    // The column binds SelectedVariableName, not the grid's own variable, so the
                    // selected grid holds its own copies of the row values.
                    sb.Append(WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, varNode.ShouldShowInSelectedGrid(), null, gridProperties));
                }
            }
            
            // EndGrid closes the grid whether or not the check-all wrapper was opened.
            sb.Append(WebForm.EndGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }

            // The AttributesNode gets a nested section of its own inside the outer section.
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

        // Emits the responsive layout. A main responsive table holds one row of three cells: the
        // original grid, a small table with the Remove image above the Add image, and a table with
        // XMLItems next to the selected grid. Without a grid child, it throws.
        public String GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb;

                sb = new StringBuilder();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                #region Main ResponsiveTable

                // Only this outermost table uses the ResponsiveSizes property; the nested tables
                // pass null.
                sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));

                sb.Append(WebLayoutHelper.BeginTableRow());

                // The first and third cells are top-aligned. The -1 arguments are passed for the
                // unused numeric cell settings.
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());

                #region ResponsiveTable Actions

                // The action images sit in two rows of their own table, with Remove in the first
                // row and Add in the second.
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                    {
                        properties.Add("alt", settings.RemoveImageTooltip);
                        properties.Add("title", settings.RemoveImageTooltip);
                    }
                    // The eventGX entry is what binds the image to the Remove event in this
                    // layout. When the tooltip setting is non-empty, it also fills both alt and
                    // title.
                    properties.Add("eventGX", this.GetEventNameFromId("Remove"));
                    sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());

                    // Closes the Remove row and opens the Add row. The EndTableRow after this
                    // block then closes the Add row.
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
                }

                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());

                #endregion

                sb.Append(WebLayoutHelper.EndTableCell());

                // The third cell holds a full-width table whose first cell carries XMLItems and
                // whose second cell holds the selected grid.
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                #region SelectedResponsiveTable

                // XMLItems is placed on the form here as in the table layout, because the events
                // read it and write it back.
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());

                // The settings are passed in so that GetAbstractSelectedGrid reads the same
                // WebPanelDesignerSettings instance as this method.
                sb.Append(this.GetAbstractSelectedGrid(webFormPart, settings));


                #endregion

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                // Closes the main responsive table. Every Begin call above has a matching End call
                // at this point.
                sb.Append(WebLayoutHelper.EndResponsiveTable());

                #endregion

                return sb.ToString();
            }
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Builds the responsive selected grid inside its own container table. The first row holds
        // the optional check-all table and the simple grid, and a second row holds the
        // AttributesNode when present.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sb;

            sb = new StringBuilder();

            Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();

            // The container is the one table whose class comes from the selected-items container
            // setting. It opens a row and cell that are closed just before the optional attributes
            // row.
            sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(WebLayout.BeginTableRow());
            sb.Append(WebLayout.BeginTableCell());

            #region SelectedMainCell

            // This matches the check-all test after EndSimpleGrid, so the wrapper table is either
            // opened and closed together or not emitted at all.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> props = new Dictionary<string, object>();
                props.Add("labelPosition", "None");

                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, props));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
            }

            #endregion

            #region SelectedGridCell

            // The grid-level properties, Sortable and the optional drag flags, go only to the grid
            // and not to its columns.
            sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, gridProperties));

            Dictionary<string, object> varProps;

            varProps = new Dictionary<string, object>();
            varProps["ColumnClass"] = "LanviRaGridColumn";
            // The selection checkbox is always the first column, regardless of which variables
            // follow.
            sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", string.Empty, null, varProps));

            // The same key-or-shown filter as in the table layout decides which child-grid
            // variables get a column here.
            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    varProps = new Dictionary<string, object>();

                    // A VariableNode contributes its own grid-variable properties as the base. Any
                    // other IGridVariableNode starts from an empty dictionary.
                    if (varNode as VariableNode != null)
                        varProps = (varNode as VariableNode).GetPropertiesForGridVariable();

                    // These keys are set after the base is copied, so they override whatever
                    // GetPropertiesForGridVariable returned: no click event, read-only, responsive
                    // visibility classes and column visibility.
                    varProps["ReturnOnClick"] = false;
                    varProps["ColReadOnly"] = true;
                    // The responsive classes are built from the variable's four per-size
                    // visibility flags and joined with spaces into one class string.
                    varProps["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
                    // Here column visibility comes from varNode.Visible, unlike the table layout,
                    // which uses ShouldShowInSelectedGrid.
                    varProps["ColVisible"] = varNode.Visible;
                    sb.Append(WebLayout.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, null, varProps));
                }
            }

            sb.Append(WebLayout.EndSimpleGrid());

            #endregion

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            // Closes the first row of the container table, which holds the grid and the optional
            // check-all wrapper.
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // The attributes go in a second row, wrapped in a nested responsive table with no
            // sizes and no class.
            if (this.GetChildByType<AttributesNode>() != null)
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

            // Closes the container responsive table opened at the top of this method.
            sb.Append(WebLayoutHelper.EndResponsiveTable());

            return sb.ToString();
        }

        // Both user subroutines get the same body: a single comment line telling the user to add
        // their Add and Remove logic there. The Add, Remove and drop events call these subroutines
        // after changing Items.
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return sb.ToString();
        }

        // Emits the drop handler for the selected grid. It rebuilds Items, checks by key whether
        // the dropped row is already there, and appends a new Item only if it is not. It then
        // clears the source grid's selection flag, calls the user add subroutine and, on smooth UX
        // forms, refreshes both grids.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public String GenerateSelectedGridDropMethod()
        {
            StringBuilder sb;

            // Without drag and drop, no body is generated and null is returned.
            // GetMethodParameters likewise returns no parameters in that case.
            if (AllowDragAndDrop)
            {
                // HasSmoothUX on the root form decides whether the explicit Refresh calls are
                // appended at the end.
                bool generatesMultirow = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
                
                sb = new StringBuilder();
                // Items must be rebuilt from XMLItems before the IsInCollection subroutine loops
                // over it.
                sb.AppendLine(string.Format("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems")));
                // IsInCollection sets the InCollection flag, which belongs to the root form node
                // and so is shared by every node that uses it.
                sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("IsInCollection")));
                // The body runs only for rows that no Item matches by key. Dropping an
                // already-selected row adds nothing and leaves XMLItems untouched.
                sb.AppendLine(string.Format("If not &{0}", (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("InCollection")));
                // A fresh Item is created before the fields are copied, so that Add appends a new
                // element rather than the last one iterated by IsInCollection.
                sb.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("Item")));
                
                // The fields are filled from the drop event's parameters. GetMethodParameters
                // lists those parameters as &InternalName with the same filter and order, so each
                // assignment lines up with one parameter.
                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                    {
                        // For example, a key variable with internal name CustomerId yields a line
                        // assigning &CustomerId to the CustomerId field of the Item variable.
                        sb.AppendLine(string.Format("&{0}.{1}= &{1}", this.GetVariableNameFromId("Item"), varNode.InternalName));
                    }
                }

                // The collection is serialized back only inside the If block, that is, only when a
                // new item was actually added.
                sb.AppendLine(string.Format("&{0}.Add(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));
                sb.AppendLine(string.Format("&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));
                sb.AppendLine("EndIf");
                // The child grid's ItemSelected flag is cleared whether or not an item was added.
                sb.AppendLine(string.Format("&{0} = false", ChildGridNode.GetVariableNameFromId("ItemSelected")));
                // The user subroutine runs after Items and XMLItems are updated, so it sees the
                // new selection.
                sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("U_AddMultipleSelection")));

                // When the child grid uses the newer row-selection logic, it appends its own code
                // for removing the selected item.
                if (ChildGridNode.ShouldGenerateNewRowSelection())
                {
                    ChildGridNode.GenerateRemoveItemSubroutine(sb);
                }

                // On smooth UX forms, both grids are refreshed so that the moved row appears
                // without a full reload.
                if (generatesMultirow)
                {
                    sb.AppendLine(string.Format("{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid")));
                    sb.AppendLine(string.Format("{0}.Refresh()", GetControlNameFromId("GridSelectedItems")));
                }

                return sb.ToString();
            }
            // A null result means no event body is emitted for the drop method.
            return null;
        }

        // The user's LoadOtherColumns subroutine starts empty. SelectedGridLoad calls it for each
        // row, before Load, so the user can fill extra columns.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

        // Emits the Load event of the selected grid. Normally it reloads the rows already in the
        // grid. When the reload flag is set, it rebuilds the rows from Items by position, copying
        // each item's fields into the selected-grid variables before calling Load.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb;

            sb = new StringBuilder();

            // The check-all box starts unchecked on each load, because the rows' selection flags
            // are cleared or restored below.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.AppendLine(string.Format("&{0} = False", this.GetVariableNameFromId("SelectedCheckAll")));
            }

            // When the Reload variable is False, each existing line is loaded again as it is.
            // AppendInitializationCode sets Reload to True, which makes the Else branch rebuild
            // the rows from Items.
            sb.AppendLine(string.Format("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload")));
            // This branch only re-emits the lines that already exist and does not read Items.
            sb.AppendLine(string.Format("For Each line In {0}", this.GetControlNameFromId("GridSelectedItems")));
            sb.AppendLine("Load");
            sb.AppendLine("EndFor");
            sb.AppendLine("Else");
            // LoadCount serves as a 1-based position into Items. It starts at 0 and is incremented
            // before use.
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount")));
            sb.AppendLine("Do While True");
            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount")));
            // The loop stops once the position passes Count. With two items, positions 1 and 2
            // load rows and 3 exits. With an empty collection, the first test (1 > 0) exits at
            // once and no rows are loaded.
            sb.AppendLine(string.Format("If &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items")));
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");

            // With the new check-all, each rebuilt row starts unselected.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.AppendLine(string.Format("&{0} = False", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
            }

            // Each key or shown variable is filled from the same-named field of the item at the
            // current position, using the same filter as the grid columns.
            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                    sb.AppendLine(string.Format("&{0} = &{1}.Item(&{2}).{3}", varNode.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), varNode.InternalName));
            }

            // The user subroutine runs after the standard fields are set and before Load, so
            // anything it assigns is part of the loaded row.
            sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("LoadOtherColumns")));
            sb.AppendLine("Load");
            sb.AppendLine("EndDo");
            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // Emits the IsInCollection subroutine. It clears the root's InCollection flag, then scans
        // Items and sets the flag on the first Item whose key fields all equal the current key
        // variables, leaving the loop early.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public String GenerateIsInColletionMethod()
        {
            StringBuilder sb;

            sb = new StringBuilder();

            // The flag is reset first, so a collection with no match, including an empty one,
            // leaves it False.
            sb.AppendLine(string.Format("&{0} = False", (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("InCollection")));
            // The loop variable is the node's Item variable. The drop handler creates a new Item
            // after this subroutine returns, before filling it.
            sb.AppendLine(string.Format("For &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items")));
            // Only key variables take part in the comparison, each compared through its effective
            // variable name, which is the value the drop handler sets for the dropped row.
            var identification = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode =>
                    {
                        return string.Format("&{0} = &{1}.{2}", varNode.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), varNode.InternalName);
                    });
            // The comparisons are joined with "and". Two keys A and B would give a condition of
            // the form &A = &ItemVar.A and &B = &ItemVar.B, so every key must match.
            sb.AppendLine(string.Format("If {0}", string.Join(" and ", identification.ToArray())));
            sb.AppendLine();

            sb.AppendLine(string.Format("&{0} = True", (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("InCollection")));
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            return sb.ToString();
        }

        // Emits the Remove event. For each selected-grid line whose selection flag is set, it
        // finds the Item with the same key values and removes it by index. Afterwards it clears
        // the selection flag, serializes Items back, calls the user remove subroutine and, on
        // smooth UX forms, refreshes both grids.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public String GenerateRemoveMethod()
        {
            StringBuilder sb;
            bool GeneratesMultirow;

            // HasSmoothUX is read once and used at the end to decide whether to append the Refresh
            // calls.
            GeneratesMultirow = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            sb = new StringBuilder();
            sb.AppendLine(string.Format("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems")));
            // The loop visits the grid's lines. Removals change Items, not the grid, so the lines
            // being iterated are not affected.
            sb.AppendLine(string.Format("For Each line in {0}", this.GetControlNameFromId("GridSelectedItems")));
            sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
            // LoadCount is reused here as the index of the match. Resetting it to 0 for each line
            // means a line with no matching Item removes nothing.
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount")));
            sb.AppendLine(string.Format("For &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items")));

            // The keys are compared through SelectedVariableName, the variables bound to the
            // selected grid's columns, because the values come from the current selected-grid
            // line.
            var identification = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode =>
            {
                return string.Format("&{0} = &{1}.{2}", varNode.SelectedVariableName, this.GetVariableNameFromId("Item"), varNode.InternalName);
            });

            sb.AppendLine(string.Format("If {0}", string.Join(" and ", identification.ToArray())));
            // IndexOf gives the position of the matching Item, and the scan exits on the first
            // match.
            sb.AppendLine(string.Format("&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            // The guard skips the removal when no Item matched and the index is still 0.
            sb.AppendLine(string.Format("If &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount")));
            sb.AppendLine(string.Format("&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount")));
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            // The flag is set to false after the line loop. Later events then see it cleared, and
            // the grid is rebuilt from Items when it is refreshed or reloaded.
            sb.AppendLine(string.Format("&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
            sb.AppendLine(string.Format("&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));
            sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("U_RemoveMultipleSelection")));

            if (GeneratesMultirow)
            {
                sb.AppendLine(string.Format("{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid")));
                sb.AppendLine(string.Format("{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems")));
            }

            return sb.ToString();
        }

        // Emits the Add event. It walks the source grid's selected rows with the grid's multirow
        // iterator and appends one new Item per row, copying the key and shown variables. It then
        // serializes Items, calls the user add subroutine, serializes again and, on smooth UX
        // forms, refreshes both grids.
        [BaseDesignerNodeMethodImplementer("Add")]
        public String GenerateAddMethod()
        {
            StringBuilder sb;
            bool GeneratesMultirow;

            GeneratesMultirow = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            sb = new StringBuilder();
            // Items is rebuilt first so that the new items are appended to the existing selection
            // rather than replacing it.
            sb.AppendLine(string.Format("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems")));

            // The two branches differ only in where the field values come from and in how the
            // source selection is cleared afterwards.
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                // The scope setting decides which rows the iterator covers. The code for that
                // scope is written by the standalone-action helper, which also writes the matching
                // clean-up code after the loop.
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
                // The iterator is reset and advanced once before the loop. MultiRowHasNext then
                // reports whether that step found a row, and each pass advances it again at the
                // end.
                sb.AppendLine(string.Format("Do {0}", ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
                sb.AppendLine(string.Format("Do {0}", ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
                sb.AppendLine(string.Format("Do While &{0} = True", ChildGridNode.GetVariableNameFromId("MultiRowHasNext")));
                sb.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("Item")));

                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    // In this branch, only variables that also generate a row-selection variable
                    // are copied, and their values come from those row-selection variables.
                    if ((varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey()) && varNode.GenerateRowSelectionVariable)
                    {
                        sb.AppendLine(string.Format("&{0}.{1} = &{2}", this.GetVariableNameFromId("Item"), varNode.InternalName, varNode.GridRowSelectionVariableName));
                    }
                }

                sb.AppendLine(string.Format("&{0}.Add(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));
                sb.AppendLine(string.Format("Do {0}", ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
                sb.AppendLine("EndDo");
                // Selected rows are cleared according to the same scope that was used to iterate
                // them.
                BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                // Without the new row selection, the loop has the same shape, but the values come
                // from each variable's effective name.
                sb.AppendLine(string.Format("Do {0}", ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
                sb.AppendLine(string.Format("Do {0}", ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
                sb.AppendLine(string.Format("Do While &{0} = True", ChildGridNode.GetVariableNameFromId("MultiRowHasNext")));
                sb.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("Item")));

                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                    {
                        // Each field takes the value from the variable's effective name, the same
                        // name that IsInCollection compares against.
                        sb.AppendLine(string.Format("&{0}.{1} = &{2}", this.GetVariableNameFromId("Item"), varNode.InternalName, varNode.GetEffectiveVariableName()));
                    }
                }

                sb.AppendLine(string.Format("&{0}.Add(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));
                sb.AppendLine(string.Format("Do {0}", ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
                sb.AppendLine("EndDo");
                // The source grid's ItemSelected flag is cleared after the loop.
                sb.AppendLine(string.Format("&{0} = False", ChildGridNode.GetVariableNameFromId("ItemSelected")));
            }

            // Items is serialized before the user subroutine runs, so XMLItems already holds the
            // added rows if the subroutine reads it.
            sb.AppendLine(string.Format("&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));
            sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("U_AddMultipleSelection"))); 
            // Serializing again after the user subroutine makes XMLItems reflect any change that
            // subroutine made to Items.
            sb.AppendLine(string.Format("&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));

            // On smooth UX forms, both grids are refreshed after the add.
            if (GeneratesMultirow)
            {
                sb.AppendLine(string.Format("{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid")));
                sb.AppendLine(string.Format("{0}.Refresh()", GetControlNameFromId("GridSelectedItems")));
            }

            return sb.ToString();
        }

        // Emits the click handler of the selected grid's check-all box. It copies the box's value
        // to every line's selection flag, assigning only where the two differ.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public String GenerateSelectedCheckAllClick()
        {
            StringBuilder sb;

            // Forms without the new check-all have no SelectedCheckAll variable, so null is
            // returned and no handler body is emitted.
            if (!ChildGridNode.ShouldGenerateNewCheckAll())
                return null;

            sb = new StringBuilder();
            // The loop visits every line of the selected grid, so checking the box selects all
            // rows and unchecking it clears all of them.
            sb.AppendLine(string.Format("For Each Line in {0}", GetControlNameFromId("GridSelectedItems")));
            sb.AppendLine(String.Format("If &{0} <> &{1}", this.GetVariableNameFromId("SelectedCheckAll"), this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
            sb.AppendLine(String.Format("&{0} = &{1} ", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), this.GetVariableNameFromId("SelectedCheckAll")));
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            return sb.ToString();
        }


        // Emits the per-row checkbox click handler. It recomputes the check-all box so that it is
        // True only when every line of the selected grid is selected.
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public String GenerateSelectedClick()
        {
            StringBuilder sb;

            if (!ChildGridNode.ShouldGenerateNewCheckAll())
                return null;

            sb = new StringBuilder();
            // Starts from True and drops to False on the first unchecked line. For example, with
            // three rows of which one is unchecked, the box ends False. A grid with no lines
            // leaves it True.
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("SelectedCheckAll")));
            sb.AppendLine(string.Format("For Each Line in {0}", this.GetControlNameFromId("GridSelectedItems")));
            sb.AppendLine(string.Format("If not &{0}", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
            sb.AppendLine(string.Format("&{0} = False", this.GetVariableNameFromId("SelectedCheckAll")));
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            return sb.ToString();

        }

        #region IGetMethodParameters Members

        // Supplies the parameter list of the drop event. It returns a comma-separated list of
        // &InternalName entries for the key or shown variables, in GridVariables order, and null
        // for any other method or when drag and drop is off.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Without drag and drop, the drop handler has no body, so no parameters are needed
            // either.
            if (AllowDragAndDrop == false)
                return null;

            // Method ids are compared by exact string. Only the drop event takes parameters.
            if(method.InternalId == "SelectedGridDrop")
            {
                // For variables named CustomerId and CustomerName, the result is "&CustomerId,
                // &CustomerName". GenerateSelectedGridDropMethod assigns these same names to the
                // Item fields.
                return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(varNode =>
                    {
                        return string.Format("&{0}", varNode.InternalName);
                    }).ToArray());
            }

            return null;
        }

        #endregion

        #region IMethodGenerator Members

        // Returning false for every method means the generated parameter list is always used, even
        // where the user has edited the parameters.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        // Appends the selection's start-up code to a caller-built event body. It rebuilds Items
        // from XMLItems, sets Reload so that the first grid load rebuilds the rows from Items, and
        // hides XMLItems.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            // The deprecated check-all title is written first and only adds code when the root
            // form asks for the deprecated multirow logic.
            this.AppendDeprecatedSelectedGridCheckallCode(sb);

            sb.AppendLine();
            // Items must be filled here because the reload branch of SelectedGridLoad reads
            // Items.Count and its elements.
            sb.AppendLine(string.Format("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"))); 
            // With Reload True, SelectedGridLoad builds the rows from Items instead of reloading
            // the existing lines.
            sb.AppendLine(string.Format("&{0} = True",this.GetVariableNameFromId("SelectedGrid_Reload")));

            // XMLItems stays on the form to carry the data between requests but is hidden from the
            // user.
            sb.AppendLine(string.Format("&{0}.Visible = False", this.GetVariableNameFromId("XMLItems")));
        }

        /// <summary>
        /// DEPRECATED Logic
        /// </summary>
        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            // Only forms that still use the deprecated multirow logic get this code. It sets the
            // selection column's title format and replaces the title with an HTML checkbox whose
            // click handler receives the column variable's name.
            if ((this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
            {
                String variableName;

                variableName = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");

                sb.AppendLine(string.Format("&{0}.TitleFormat = 1", variableName));

                // The same variable name fills both the title call and the quoted argument passed
                // to the checkbox's onClick handler.
                sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"\" >'", variableName));
            }
        }

        // Declares the variables the node needs, typed from the referenced SDT. Because the method
        // is an iterator, the null check and the collection check run only when enumeration
        // starts, not when it is called.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            Variable var;

            // With no variables part, the sequence is empty.
            if (varParts == null)
                yield break;

            // The SDT is resolved against the model of the variables part being generated.
            Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;

            // Items is typed as the SDT itself, so both a missing SDT and a non-collection root
            // stop generation with an exception.
            if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);

            // Items takes the SDT's collection type.
            var = new Variable(varParts);
            CommonHelpers.DefineVariableOnSDTOrBC(var, sdt);
            yield return new FormVariable(var, "Items");

            var = new Variable(varParts);
            // Item takes the item level of the SDT, looked up by the SDT's name with "Item"
            // appended. For an SDT named Products, the level looked up is ProductsItem.
            CommonHelpers.DefineVariableOnSDTOrBCLevel(var, sdt, sdt.Name + "Item");
            yield return new FormVariable(var, "Item");

            // XMLItems is a long text variable because it holds the whole serialized collection.
            var = new Variable(varParts);
            var.Type = eDBType.LONGVARCHAR;
            yield return new FormVariable(var, "XMLItems");

            var = new Variable(varParts);
            var.Type = eDBType.Boolean;
            yield return new FormVariable(var, "SelectedGrid_Reload");

            var = new Variable(varParts);
            var.Type = eDBType.Boolean;
            yield return new FormVariable(var, "SelectedGrid_MultiRowItemSelected");

            var = new Variable(varParts);
            var.Type = eDBType.NUMERIC;
            yield return new FormVariable(var, "SelectedGrid_LoadCount");

            // SelectedCheckAll is declared only when the child grid uses the new check-all,
            // matching the markup and events that reference it.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                var = new Variable(varParts);
                var.Type = eDBType.Boolean;
                yield return new FormVariable(var, "SelectedCheckAll");
            }
        }

        // Checks that a grid child exists, that the SDT root is a collection, that the grid has at
        // least one key and at least one variable shown in the selected grid, and that every key
        // or shown variable matches a leaf item of the SDT by name.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid;

            isValid = true;

            // Without a grid, none of the later checks can run, so this reports a single error and
            // stops.
            if (this.ChildGridNode == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // The SDT is resolved against the designer part's model here, not against a variables
            // part.
            Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

            // Unlike the grid check, this error does not stop validation, so the variable checks
            // below still report.
            if (sdt.SDTStructure.Root.IsCollection == false)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
                isValid = false;
            }

            // The flags are ORed over all variables, so a single key variable and a single shown
            // variable are enough.
            bool keyExists = false;
            bool visibleGridVariableExists = false;

            // One pass over GridVariables sets both flags, and the two errors are reported
            // separately.
            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
            {
                keyExists |= var.IsSelectedKey();
                visibleGridVariableExists |= var.ShouldShowInSelectedGrid();
            }

            if (!keyExists)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                isValid = false;
            }

            if (!visibleGridVariableExists)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                isValid = false;
            }


            // Every key or shown variable must have an SDT field of the same name, because the
            // generated code reads and writes Item fields by those names.
            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    string varName = varNode.GetEffectiveVariableName();
                    bool found = false;

                    // Only the root's direct items are searched, and only leaf SDTItems count. A
                    // nested level with a matching name does not match.
                    foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
                    {
                        // String.Equals is an ordinal, case-sensitive comparison, so CustomerId
                        // and customerid do not match.
                        if (item.IsLeafItem && item is SDTItem && String.Equals((item as SDTItem).Name, varName))
                        {
                            found = true;
                            break;
                        }
                    }

                    // The first unmatched variable reports an error naming it and ends validation
                    // with false, so later unmatched variables are not reported.
                    if (!found)
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, varName), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                }
            }

            return isValid;
        }

        // Returns one row of three labels naming the three cells emitted by both layouts, in the
        // same order: original grid, selector buttons and selected grid.
        public string[][] GetRowsCells()
        {
            return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
        }

        // Returns a fixed help page identifier for this node type.
        public override int GetHelpPageId()
        {
            return 19930;
        }
    }
}
