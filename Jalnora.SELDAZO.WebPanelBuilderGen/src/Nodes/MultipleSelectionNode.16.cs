/*
 * Builds a designer node for a GeneXus web panel that lets users move rows from a source grid (the
 * node's child grid) into a second "selected items" grid. The class attributes declare the
 * variables, controls and events the node adds to the panel. The form generators emit classic or
 * responsive markup: the source grid, Remove and Add image buttons, a hidden XMLItems variable and
 * the selected grid. The event generators emit GeneXus code that shares one piece of state across
 * events: the selection is kept as the SDT collection Items, serialized into XMLItems. Each
 * generated handler loads Items from XMLItems, changes it, writes it back, then calls a user
 * subroutine. Validation and GetVariables both require the SDT root to be a collection whose leaf
 * items match the grid's key and shown variables.
 */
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
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name template has {InternalName} replaced by the node's internal name, so two of these
    // nodes on one panel get distinct variables, controls and events. The first argument of each
    // definition is the internal id that GetVariableNameFromId, GetControlNameFromId and
    // GetEventNameFromId take throughout this class.
    [NodeDefinition("MultipleSelection", false,
    "LanviRa.Resources.Icons, WebPanel",
    typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
    ChildrenOrdered = false)]
    [VariableDef("Items", VariableVisibilityType_Enum.ByObject, "{InternalName}Items", // --- GENERATED Items ---
    true)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.ByObject, "SelectedGridLoadCount_{InternalName}", // --- GENERATED LoadCount ---
    false)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.ByObject, "SelectedCheckAll_{InternalName}", // --- GENERATED SelectedCheckAll ---
    false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.ByObject, "SelectedGridMultiRowItemSelected_{InternalName}", // --- GENERATED SelectedGrid_MultiRowItemSelected ---
    false)]
    [ControlDef("GridSelectedItems", ControlType_Enum.Grid, ControlVisibilityType_Enum.ByObject, "SelectedGrid_{InternalName}", false)]
    [VariableDef("Item", VariableVisibilityType_Enum.ByObject, "{InternalName}Item", // --- GENERATED Item ---
    true)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.ByObject, "XMLItems_{InternalName}", // --- GENERATED XMLItems ---
    false)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.ByObject, "Reload_{InternalName}", // --- GENERATED Reload ---
    false)]

    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.ByObject, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.ByObject, "SelectedUItemsMainTable_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.ByObject, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.ByObject, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.ByObject, "TableGridContainerMultipleSelection_{InternalName}", true)]

    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.ByObject, "SelectedItemsResponsiveTable_{InternalName}", true)]

    [ControlDef("AddItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.ByObject, "{InternalName}_Remove", true)]
    [ControlDef("RemoveItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.ByObject, "{InternalName}_Add", true)]
    
    [MethodDef("CheckAll", MethodType_Enum.Internal, MethodVisibilityType_Enum.ByObject, "&SelectedCheckAll_{InternalName}.Click", true)] // --- GENERATED Selected Check All CLICK ---
    [MethodDef("SelectedClick", MethodType_Enum.Internal, MethodVisibilityType_Enum.ByObject, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)] // --- GENERATED SelectedGrid_MultiRowItemSelected_Click EVENT ---
    [MethodDef("SelectedGridDrop", MethodType_Enum.Internal, MethodVisibilityType_Enum.ByObject, "SelectedGrid_{InternalName}.Drop", true)] // --- GENERATED DROP EVENT ---
    [MethodDef("LoadOtherColumns", MethodType_Enum.External, MethodVisibilityType_Enum.Always, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
    [MethodDef("SelectedGridLoad", MethodType_Enum.Internal, MethodVisibilityType_Enum.ByObject, "SelectedGrid_{InternalName}.Load", false)]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.External, MethodVisibilityType_Enum.Always, "'U_RemoveMultipleSelection({InternalName})'", false)]
    [MethodDef("U_AddMultipleSelection", MethodType_Enum.External, MethodVisibilityType_Enum.Always, "'U_AddMultipleSelection({InternalName})'", false)]
    [MethodDef("IsInCollection", MethodType_Enum.External, MethodVisibilityType_Enum.ByObject, "'IsInCollection({InternalName})'", false)]
    [MethodDef("Add", MethodType_Enum.Internal, MethodVisibilityType_Enum.ByObject, "'Add({InternalName})'", true)]
    [MethodDef("Remove", MethodType_Enum.Internal, MethodVisibilityType_Enum.ByObject, "'Remove({InternalName})'", true)]

    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region DESIGNER PROPERTIES
        // The referenced SDT types the Items and Item variables. GetVariables throws and
        // InternalValidateData reports an error unless its root is a collection whose leaf items
        // are named like the grid's key and shown variables.
        [NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }
        // When true, GetSelectedGrid wraps the classic selected grid in a Section_Scroll section
        // sized by Width and Height. IsVisibleProperty hides this property for the responsive
        // mobile phone generator.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(false)]
        [Category("Appearance")]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Shown only while Scroll is on and the generator isn't ResponsiveMobilePhone. An empty
        // value leaves HEIGHT out of the section parameters rather than writing an empty size.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Category("Appearance")]
        [DefaultValue("")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // Same rules as Height: visible only with Scroll on outside the mobile generator. It is
        // written as the WIDTH section parameter only when it is non-empty.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Category("Appearance")]
        [DefaultValue("")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Converted with ToString and passed as the selected grid's class in both the classic and
        // the responsive generator.
        [NodePropertyDefinition()]
        [Category("Appearance")]
        [Description("Selected Grid Class")]
        [DefaultValue("Grid_WorkWith")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // The default comes from the panel's designer settings through GetDefaultValue. Its
        // EntityKey is written into the Add image control in both form generators, so a reference
        // must be present (NotNull).
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }
        // Mirrors AddImage: defaulted from settings and rendered as the image that fires the
        // Remove event.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // Defaulted from designer settings. When true, the selected grid gets AllowDrag and
        // AllowDrop, the Drop handler body is generated and GetMethodParameters supplies the Drop
        // parameters. When false, those generators return null.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Used only by the responsive generator for the outer table. It is visible only with the
        // mobile generator, and its default is the JSON layout parsed in GetDefaultValue.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion

        #region PROPERTIES LOGIC

        // Decides visibility for the properties that carry BaseDesignerNodeVisibleResolver.
        // Example: Scroll true on a non-mobile generator shows Width and Height and hides
        // ResponsiveSizes. Any name not handled here throws, so a new property with a visibility
        // resolver needs its own case.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Width":
                    // The Scroll value is read from the bag being edited rather than from this
                    // node's property. The root element is cast with as, so it is assumed to be a
                    // WebFormNode.
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveMobilePhone;
                case "Height":
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveMobilePhone;
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveMobilePhone;
                case "Scroll":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveMobilePhone;
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        // Supplies defaults for the properties that carry BaseDesignerNodeDefaultValueResolver.
        // Three of them are copied from the panel's WebPanelDesignerSettings, read at call time.
        // Returns true whenever it doesn't throw, and any other property name throws.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings;

            switch (propertyName)
            {
                case "AddImage":
                    settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.AddImage;
                    break;
                case "RemoveImage":
                    settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RemoveImage;
                    break;
                case "AllowDragAndDrop":
                    settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.AllowDragAndDrop;
                    break;
                case "ResponsiveSizes":
                    // ResponsiveSizesConverter parses this JSON into two scale entries, sm and lg,
                    // each with one row of two cells. In both entries the second cell has width 8
                    // and offset 0.
                    ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
                    value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return true;
        }

        // A grid type is offered only while there is no BaseGridNode child, and AttributesNode
        // only while there is none. So at most one of each can be added, which ChildGridNode and
        // the single GetChildByType<AttributesNode> lookups rely on.
        protected override IEnumerable<System.Type> GetSupportChildsTypes()
        {
            if (GetChildByType<BaseGridNode>() == null)
            {
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(FreeStyleGridNode);
            }
            if (GetChildByType<AttributesNode>() == null)
            {
                yield return typeof(AttributesNode);
            }
        }

        #endregion

        #region COMMANDS

        // Hides the base GetCommands with new. The three grid-creation commands appear only when
        // the node has no children at all, so a node holding just an AttributesNode offers none of
        // them. The data SDT command appears once a grid exists.
        public new IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.Children.Count == 0)
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
            }
            if (GetChildByType<BaseGridNode>() != null)
            {
                yield return new CommandGenerateDataSDT();
            }
        }
        #endregion
        #region WEB FORM GENERATION

        // Returns a new dictionary on every call, so callers are free to clear or change it.
        // Sortable is always false; the drag and drop flags are added only when AllowDragAndDrop
        // is set.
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

        // The grid is found by type among the children, and is null when there is none.
        private BaseGridNode ChildGridNode => GetChildByType<BaseGridNode>();

        // Classic layout: a one-row table with three cells holding the source grid, the Remove and
        // Add images, and then XMLItems with the selected grid. Clicking an image fires the Remove
        // or Add event, whose code comes from GenerateRemoveMethod and GenerateAddMethod. Without
        // a grid child it throws instead of producing markup.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
                sb.Append("<TR>");
                sb.Append("<TD valign=\"top\">");
                // The child grid renders its own classic markup into the first cell.
                sb.Append(ChildGridNode.GetWebForm(webFormPart));
                sb.Append("</TD>");

                sb.Append("<TD>");
                {
                    var properties = new Dictionary<string, object>();
                    WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    // alt is set only for a non-empty tooltip, while the tooltip argument itself
                    // is passed either way.
                    if (!(string.IsNullOrEmpty(settings.RemoveImageTooltip)))
                        properties.Add("alt", settings.RemoveImageTooltip);
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.InternalName + "_Remove", "Image_Action", this.RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));
                }
                {
                    var properties = new Dictionary<string, object>();
                    WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    if (!(string.IsNullOrEmpty(settings.AddImageToolTip)))
                        properties.Add("alt", settings.AddImageToolTip);
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.InternalName + "_Add", "Image_Action", this.AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
                }
                sb.Append("</TD>");

                sb.Append("<TD valign=\"top\">");
                // XMLItems sits on the form next to the selected grid because every generated
                // handler rebuilds Items from it with FromXml. AppendInitializationCode hides it
                // at runtime.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
                sb.Append(GetSelectedGrid(webFormPart));
                sb.Append("</TD>");


                sb.Append("</TR>");

                sb.Append(WebForm.EndTable());
                return sb.ToString();
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
            }
        }

        // Produces the classic selected grid: a section, an optional check-all wrapper table, and
        // the grid with a checkbox column followed by read-only columns. AttributesNode markup, if
        // any, is appended inside the same section.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();
            Dictionary<string, object> sectionParams = new Dictionary<string, object>();
            string gridSectionName = string.Empty;

            // Example: Scroll true, Width "300px", Height "" gives section class Section_Scroll
            // with only WIDTH=300px. With Scroll false the section has an empty class and no
            // parameters.
            if (Scroll)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    sectionParams.Add("WIDTH", this.Width);

                if (!string.IsNullOrEmpty(this.Height))
                    sectionParams.Add("HEIGHT", this.Height);

                gridSectionName = "Section_Scroll";
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection(string.Empty, gridSectionName, sectionParams));

            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // The check-all wrapper is opened here and closed after EndGrid under the same
            // ShouldGenerateNewCheckAll test, so the table tags stay balanced. The
            // SelectedCheckAll variable exists only when this test is true, so GetVariables and
            // the load and click generators test it as well.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, gridProperties));

            // The first column is the row checkbox bound to SelectedGrid_MultiRowItemSelected,
            // which the Remove and check-all handlers read per line.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

            // BeginGrid has already returned its markup, so the same dictionary is reused for
            // column properties: every following column is read-only.
            gridProperties.Clear();
            gridProperties.Add("ColReadOnly", true);

            // Only key variables or variables marked for the selected grid get a column, named by
            // SelectedVariableName. The fourth argument is ShouldShowInSelectedGrid, so a key that
            // isn't marked to show gets false there.
            foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
            {
                if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
                {
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(gridVariable.SelectedVariableName, "Attribute_Grid", gridVariable.Description, gridVariable.ShouldShowInSelectedGrid(), null, gridProperties));
                }
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }

            // The attributes child is rendered below the grid in its own nested section.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }

            // Closes the section opened with BeginSection at the start of this method.
            sb.Append(WebFormHelper.EndSection());
            return sb.ToString();
        }

        #endregion

        #region ABSTRACT WEB FORM GENERATION

        // Responsive layout: a responsive table whose single row has three cells. They hold the
        // source grid aligned to the top, a nested table with Remove above Add in separate rows,
        // and a table pairing XMLItems with the selected grid. It throws the same error as
        // GetWebForm when no grid child exists.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder sb = new StringBuilder();
                // ResponsiveSizes applies only to this outer table; the nested responsive tables
                // get null.
                sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                {
                    sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

                    sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));

                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                }
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    {
                        sb.Append(WebLayoutHelper.BeginTableCell());
                        {
                            var properties = new Dictionary<string, object>();
                            // Unlike the classic form, the tooltip also goes into title, and both
                            // are skipped when the tooltip is empty.
                            if (!(string.IsNullOrEmpty(settings.RemoveImageTooltip)))
                            {
                                properties.Add("alt", settings.RemoveImageTooltip);
                                properties.Add("title", settings.RemoveImageTooltip);
                            }
                            // eventGX names the event the image fires, so this image triggers the
                            // code from GenerateRemoveMethod.
                            properties.Add("eventGX", this.GetEventNameFromId("Remove"));
                            sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));
                        }
                        sb.Append(WebLayoutHelper.EndTableCell());
                        sb.Append(WebLayoutHelper.EndTableRow());
                        sb.Append(WebLayoutHelper.BeginTableRow());
                        sb.Append(WebLayoutHelper.BeginTableCell());
                        {
                            var properties = new Dictionary<string, object>();
                            if (!(string.IsNullOrEmpty(settings.AddImageToolTip)))
                            {
                                properties.Add("alt", settings.AddImageToolTip);
                                properties.Add("title", settings.AddImageToolTip);
                            }
                            // Same wiring for the Add image, pointing at the event that
                            // GenerateAddMethod implements.
                            properties.Add("eventGX", this.GetEventNameFromId("Add"));
                            sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), properties));
                        }
                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.EndResponsiveTable());
                }
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                {
                    sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                }

                {
                    sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
                }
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

        // Builds the responsive selected grid inside a container table. The first row holds the
        // optional check-all cell and the grid. A second row is added only when an AttributesNode
        // child exists.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            var gridProperties = GetPropertiesForSelectedGrid();

            sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(WebLayout.BeginTableRow());
            sb.Append(WebLayout.BeginTableCell());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                sb.Append(WebLayoutHelper.BeginTableCell());

                {
                    var properties = new Dictionary<string, object>();
                    // labelPosition None renders the check-all checkbox with no caption beside it.
                    properties["labelPosition"] = "None";
                    sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, properties));
                }

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
            }

            sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, gridProperties));

            {
                var properties = new Dictionary<string, object>();
                properties["ColumnClass"] = "LanviRaGridColumn";
                // The checkbox column gets a fixed column class and the CheckBoxInGrid class. Its
                // variable is the one the Remove and check-all handlers test per line.
                sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, properties));
            }

            foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
            {
                if (!(gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid()))
                    continue;

                // A VariableNode starts from its own grid properties and other grid variables
                // start empty. The four keys below are then always overwritten, so whatever the
                // variable node set for them doesn't reach the selected grid.
                Dictionary<string, object> properties = new Dictionary<string, object>();
                if (gridVariable is VariableNode)
                {
                    properties = (gridVariable as VariableNode).GetPropertiesForGridVariable();
                }
                properties["ReturnOnClick"] = false;
                properties["ColReadOnly"] = true;
                // The per-size show flags of the source column become responsive classes, joined
                // with spaces into a single class string.
                properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridVariable.ShowInExtraSmall, gridVariable.ShowInSmall, gridVariable.ShowInMedium, gridVariable.ShowInLarge).ToArray());
                // ColVisible follows the variable's own Visible setting, unlike the classic form,
                // which passes ShouldShowInSelectedGrid.
                properties["ColVisible"] = gridVariable.Visible;
                sb.Append(WebLayout.SimpleGridVariable(gridVariable.SelectedVariableName, "Attribute_Grid", gridVariable.Description, null, properties));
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

            if (this.GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // The attributes child is wrapped in its own responsive table in a second row,
                // under the row that holds the grid.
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

        #region METHODS GENERATION

        // The Add, Remove and Drop handlers call these user subroutines after updating Items.
        // Their generated body is only a comment line, leaving a place for user code.
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");

            return sb.ToString();
        }

        // Drop handler. It receives the dropped row's values as parameters named &InternalName
        // (see GetMethodParameters) and reloads Items. It appends a new Item only when
        // IsInCollection finds no entry with the same keys, so dropping an already selected row
        // adds nothing. Returns null when drag and drop is off.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (AllowDragAndDrop)
            {
                bool hasTransactionInGrid = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
                sb.AppendLine("Do " + GetEventNameFromId("IsInCollection"));
                // InCollection is a variable of the root form node rather than of this node. The
                // IsInCollection subroutine sets it just before this test.
                sb.AppendLine("If not &" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
                sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                    {
                        // Copies each key or shown value from the parameter of the same name into
                        // the new Item, matching the SDT leaf names that validation checks.
                        sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + "= &" + varNode.InternalName);
                    }
                }
                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
                sb.AppendLine("EndIf");

                // Clears the source grid's ItemSelected flag before calling the user subroutine,
                // whether or not a new item was added.
                sb.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
                sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));

                // With the newer row selection, the source grid adds its own remove-item
                // subroutine code to this handler.
                if (this.ChildGridNode.ShouldGenerateNewRowSelection())
                {
                    this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
                }

                // With smooth UX both grids are refreshed explicitly. Otherwise no Refresh call is
                // emitted.
                if (hasTransactionInGrid)
                {
                    sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                    sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
                }

                return sb.ToString();
            }
            return null;
        }

        // The body is empty. SelectedGridLoad calls this subroutine for each rebuilt row, after
        // the key and shown variables are set and before Load, so user code can fill extra
        // columns.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

        // Load event of the selected grid. When SelectedGrid_Reload is false, every existing line
        // is loaded again unchanged. When it is true, the rows are rebuilt from Items with
        // SelectedGrid_LoadCount as a 1-based counter. Example: with 3 items the counter takes 1,
        // 2, 3, loading each, and exits at 4. With an empty collection the first increment gives 1
        // > 0 and no row is loaded.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
            }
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

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // With the newer check-all, each rebuilt row starts unchecked, matching
                // SelectedCheckAll being reset to False above.
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
            }

            foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
            {
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    // Each key or shown column variable is filled from the same-named field of the
                    // item at the current counter position.
                    sb.AppendLine("&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Items") + ".Item(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + varNode.InternalName);
                }
            }
            sb.AppendLine("Do " + GetEventNameFromId("LoadOtherColumns"));
            sb.AppendLine("Load");
            sb.AppendLine("EndDo");
            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // Sets the root's InCollection to True and exits at the first item whose fields equal
        // every key variable's effective value. The key comparisons are joined with and, e.g. for
        // keys A and B: If &A = &Item.A and &B = &Item.B. With no key variable the condition would
        // be empty, which validation rules out by requiring a key.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = False");
            sb.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
            {
                IEnumerable<string> comparisonStrings = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode => "&" + varNode.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName);
                sb.AppendLine("If " + string.Join(" and ", comparisonStrings.ToArray()));
                sb.AppendLine();
                {
                    sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = True");
                    sb.AppendLine("exit");
                }
                sb.AppendLine("EndIf");
            }
            sb.AppendLine("EndFor");

            return sb.ToString();
        }

        // For each checked line of the selected grid, it searches Items for the entry whose fields
        // equal that line's key columns (SelectedVariableName). It stores that entry's IndexOf
        // position in SelectedGrid_LoadCount and removes that position. The counter is reset to 0
        // for each line, and the generated code treats 0 as no match, so an unmatched line removes
        // nothing. Afterwards the checkbox is cleared, Items is serialized back and the user
        // subroutine runs.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool hasTransactionInGrid = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("For Each line in " + this.GetControlNameFromId("GridSelectedItems"));
            sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            sb.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
            IEnumerable<string> comparisonStrings = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode => "&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName);
            sb.AppendLine("If " + string.Join(" and ", comparisonStrings.ToArray()));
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
            sb.AppendLine("Do " + GetEventNameFromId("U_RemoveMultipleSelection"));

            if (hasTransactionInGrid)
            {
                sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return sb.ToString();
        }
        // Walks the source grid's selected rows with its multirow iterator (reset, fetch first,
        // loop while MultiRowHasNext, fetch next) and appends one Item per row. With the newer row
        // selection, scope code from the settings wraps the loop. Values come from each variable's
        // GridRowSelectionVariableName, and only for variables with GenerateRowSelectionVariable.
        // Otherwise values come from the effective variable names and ItemSelected is cleared
        // afterwards.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool hasTransactionInGrid = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");

            if (this.ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                // Emits the setup for the configured AddActionRowSelectionScope before the
                // iteration. The matching clear call after the loop uses the same scope.
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);

                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode gridVar in this.ChildGridNode.GridVariables)
                {
                    if (gridVar.ShouldShowInSelectedGrid() || gridVar.IsSelectedKey())
                    {
                        if (gridVar.GenerateRowSelectionVariable)
                        {
                            sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + gridVar.InternalName + " = &" + gridVar.GridRowSelectionVariableName);
                        }
                    }
                }
                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");

                BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GetEffectiveVariableName());
                    }
                }
                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");
                sb.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
            }

            // Items is serialized both before and after the user subroutine, so XMLItems matches
            // Items when that subroutine runs and still holds any changes it makes to Items.
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");

            if (hasTransactionInGrid)
            {
                sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return sb.ToString();
        }

        // Check-all click: copies the check-all value to every selected-grid line whose checkbox
        // differs from it. Returns null when the newer check-all isn't generated, the same test
        // that decides whether SelectedCheckAll exists.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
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

        // Row checkbox click: recomputes check-all as true unless any line is unchecked. Example:
        // with 3 lines and 2 checked it ends False; with all 3 checked it stays True; with an
        // empty grid it stays True.
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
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

        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (AllowDragAndDrop && method.InternalId == "SelectedGridDrop")
            {
                // The Drop event receives one parameter for each key or shown column of the
                // selected grid, in grid-variable order. The assignments in the drop handler read these
                // same names. Returns null when drag and drop is off or for any other method.
                return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
            }
            return null;
        }

        // No method of this node asks to keep user-edited parameters.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        # region V8 LOAD LOGIC

        // Emits the deprecated check-all code first, then restores Items from XMLItems. It sets
        // SelectedGrid_Reload to True so the next SelectedGridLoad rebuilds rows from Items rather
        // than reloading existing lines, and hides XMLItems.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            this.AppendDeprecatedSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
        }
        #endregion V8

        #region DEPRECATED CHECKALL LOGIC

        // Runs only when the root form asks for the deprecated multirow logic. It then replaces
        // the checkbox column's title with HTML for a checkbox whose click calls checkallgrid with
        // the bound variable's name.
        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
            {
                string boundVariable = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");

                sb.AppendLine("&" + boundVariable + ".TitleFormat = 1");
                sb.AppendLine("&" + boundVariable + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + boundVariable + "'\" +  !');\" class=\"\" >'");
            }
        }
        #endregion

        #region GENEXUS VARIABLE GENERATION

        // Declares the form variables the generated code uses. An empty sequence results when the
        // part is null. A missing or non-collection SDT throws, and being an iterator, the throw
        // happens only when enumeration gets that far. Items takes the SDT collection type and
        // Item the level named after the SDT plus "Item". SelectedCheckAll is declared only under
        // the same check-all test that guards its uses.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (varParts == null)
                yield break;

            var sdt = SDT.GetKBObject(varParts.Model) as SDT;
            if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);

            Variable itemsVariable = new Variable(varParts);
            CommonHelpers.DefineVariableOnSDTOrBC(itemsVariable, sdt);
            yield return new FormVariable(itemsVariable, "Items");

            Variable itemVariable = new Variable(varParts);
            CommonHelpers.DefineVariableOnSDTOrBCLevel(itemVariable, sdt, sdt.Name + "Item");
            yield return new FormVariable(itemVariable, "Item");

            yield return new FormVariable(new Variable(varParts)
            {
                Type = eDBType.CHARACTER
            }, "XMLItems");

            yield return new FormVariable(new Variable(varParts)
            {
                Type = eDBType.BOOLEAN
            }, "SelectedGrid_Reload");

            yield return new FormVariable(new Variable(varParts)
            {
                Type = eDBType.BOOLEAN
            }, "SelectedGrid_MultiRowItemSelected");

            // Numeric because it serves both as the load counter and as the IndexOf result in the
            // Remove handler.
            yield return new FormVariable(new Variable(varParts)
            {
                Type = eDBType.NUMERIC
            }, "SelectedGrid_LoadCount");

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                yield return new FormVariable(new Variable(varParts)
                {
                    Type = eDBType.BOOLEAN
                }, "SelectedCheckAll");
            }
        }

        #endregion GENEXUS VARIABLE GENERATION

        #region VALIDATION

        // Without a grid child, it reports one error and stops. Otherwise it collects errors for a
        // non-collection SDT root, no key variable and no shown variable. It then checks each key
        // or shown variable against the SDT root's leaf items by exact, case-sensitive name.
        // Example: variables CustomerId and CustomerName pass only if the root has leaf items with
        // those names.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;
            if (this.ChildGridNode == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;

            }
            var sdt = SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
            if (!sdt.SDTStructure.Root.IsCollection)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
                isValid = false;
            }

            bool hasKeyVariable = false;
            bool hasVisibleVariable = false;
            foreach (IGridVariableNode gridVar in ChildGridNode.GridVariables)
            {
                // Each flag ends true when at least one grid variable sets it.
                hasKeyVariable |= gridVar.IsSelectedKey();
                hasVisibleVariable |= gridVar.ShouldShowInSelectedGrid();
            }

            if (hasKeyVariable == false)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                isValid = false;
            }

            if (hasVisibleVariable == false)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                isValid = false;
            }

            foreach (IGridVariableNode gridVar in ChildGridNode.GridVariables)
            {
                if (gridVar.IsSelectedKey() || gridVar.ShouldShowInSelectedGrid())
                {
                    string attributeName = gridVar.InternalName;
                    bool found = false;
                    // Only the root's direct items are searched, so a same-named item in a nested
                    // level doesn't count.
                    foreach (IStructureItem i in sdt.SDTStructure.Root.Items)
                    {
                        if (i.IsLeafItem && i is SDTItem && string.Equals((i as SDTItem).Name, attributeName))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found == false)
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, attributeName), MessageLevel.Error, new FormDesignerPosition(this)));
                        // Stops at the first unmatched variable, so one validation run reports at
                        // most one mismatch.
                        return false;
                    }
                }
            }

            return isValid;
        }
        #endregion

        // One row of three cell labels, matching the three cells both form generators lay out:
        // source grid, buttons, selected grid.
        public string[][] GetRowsCells()
        {
            return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
        }

        public override int GetHelpPageId()
        {
            return 19930;
        }

    }
}
