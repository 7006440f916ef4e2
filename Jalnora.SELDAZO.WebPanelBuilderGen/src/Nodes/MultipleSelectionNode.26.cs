/*
 * Builds a multiple-selection widget for a web panel designer. A source grid child sits beside
 * Remove and Add image buttons and a second grid that lists the items chosen so far. The chosen
 * items live in a collection variable typed on the SDT property. Every generated event loads that
 * collection from the XMLItems variable with FromXml, changes it, and writes it back with ToXml,
 * so XMLItems carries the selection between events. GetWebForm builds the classic form markup and
 * GetAbstractWebForm builds the responsive layout, while GetVariables declares the variables that
 * both the markup and the generated event code use. The Generate* methods return event and
 * subroutine bodies for Add, Remove, drop, load and check-all, and InternalValidateData checks the
 * grid child and the SDT before generation depends on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using static Jalnora.Genexus.Common.Helpers.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Resources = LanviRa.Resources;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the node's controls, variables and methods by id, and the
    // "{InternalName}" placeholder in each pattern ties every generated name to this node. The
    // GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId calls below look names up
    // by these ids, for example "XMLItems" or "GridSelectedItems". The ids "InCollection" and
    // "ItemSelected" are looked up on the root element and on the child grid instead.
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Resources.Icons),
        InternalNameVisible = true, ChildrenOrdered = false)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableGridContainerMultipleSelection_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("RemoveItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_Add", true)]
    [ControlDef("AddItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_Remove", true)]
    [ControlDef("GridSelectedItems", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "SelectedGrid_{InternalName}", false)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "SelectedUItemsMainTable_{InternalName}", true)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.InternalUse, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.InternalUse, "SelectedCheckAll_{InternalName}", false)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.InternalUse, "Reload_{InternalName}", false)]
    [VariableDef("Item", VariableVisibilityType_Enum.InternalUse, "{InternalName}Item", true)]
    [VariableDef("Items", VariableVisibilityType_Enum.InternalUse, "{InternalName}Items", true)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.InternalUse, "XMLItems_{InternalName}", false)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.InternalUse, "SelectedGridLoadCount_{InternalName}", false)]
    [MethodDef("CheckAll", MethodType_Enum.OneToOne, MethodVisibilityType_Enum.InternalUse, "&SelectedCheckAll_{InternalName}.Click", true)]
    [MethodDef("LoadOtherColumns", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
    [MethodDef("Remove", MethodType_Enum.OneToOne, MethodVisibilityType_Enum.InternalUse, "'Remove({InternalName})'", true)]
    [MethodDef("Add", MethodType_Enum.OneToOne, MethodVisibilityType_Enum.InternalUse, "'Add({InternalName})'", true)]
    [MethodDef("SelectedClick", MethodType_Enum.OneToOne, MethodVisibilityType_Enum.InternalUse, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
    [MethodDef("SelectedGridDrop", MethodType_Enum.OneToOne, MethodVisibilityType_Enum.InternalUse, "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("SelectedGridLoad", MethodType_Enum.OneToOne, MethodVisibilityType_Enum.InternalUse, "SelectedGrid_{InternalName}.Load", false)]
    [MethodDef("IsInCollection", MethodType_Enum.Generated, MethodVisibilityType_Enum.InternalUse, "'IsInCollection({InternalName})'", false)]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Generated, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        // Must reference an SDT whose root is a collection; GetVariables throws and
        // InternalValidateData reports an error otherwise. It types the Items variable, and its
        // level named after the SDT name plus "Item" types the Item variable.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Shown only when the form generator is not SmoothUX (see IsVisibleProperty). Only the
        // classic GetSelectedGrid reads it, to wrap the selected grid in a scrolling section.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(false)]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Shown only when Scroll is on and the generator is not SmoothUX. An empty value adds no
        // HEIGHT attribute to the section.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // Same visibility rule as Height. An empty value adds no WIDTH attribute to the section.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Category("Appearance")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Class of the selected-items grid, passed through Theme.ToString() to both the classic
        // and the responsive grid builders.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [Description("Selected Grid Class")]
        [DefaultValue("Grid_WorkWith")]
        public ClassType Theme
        {
            // Read through GetClassType rather than the generic GetPropertyValue used by the other
            // properties.
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // Image for the Add action; its EntityKey is written into both layouts. When unset, the
        // default comes from the designer settings through GetDefaultValue.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        // Image for the Remove action, resolved and used the same way as AddImage.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // Defaults to the designer settings value. When true it adds AllowDrag/AllowDrop to the
        // selected grid, gives the SelectedGridDrop event a body and supplies that event's
        // parameters.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Shown only under SmoothUX. It sizes the outer responsive table in GetAbstractWebForm,
        // and its default is parsed from JSON in GetDefaultValue.
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Decides visibility for the properties that carry a visible resolver. Any other name
        // throws, so each property that gains such a resolver needs a branch here. The root
        // element is read as a WebFormNode to learn which generator is active.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Scroll")
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;
            else if (propertyName == "Height" || propertyName == "Width")
            {
                // Scroll is read from the property bag being edited rather than from this node, so
                // Height and Width appear and disappear as soon as Scroll changes in that bag.
                if (!propertyBag.GetPropertyValue<bool>("Scroll"))
                    return false;
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;
            }
            else if (propertyName == "ResponsiveSizes")
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmoothUX;
            else
                throw new WebPanelDesignerException(string.Format(Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        // Supplies defaults for the properties that carry a default resolver, always returning
        // true with the value set, and throws for any other name. The images and the drag-and-drop
        // flag come from the project's WebPanelDesignerSettings, so a new node follows the current
        // settings.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "AddImage")
            {
                WebPanelDesignerSettings settings = (FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                value = settings.AddImage;
                return true;
            }
            else if (propertyName == "RemoveImage")
            {
                WebPanelDesignerSettings settings = (FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                value = settings.RemoveImage;
                return true;
            }
            else if (propertyName == "AllowDragAndDrop")
            {
                WebPanelDesignerSettings settings = (FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                value = settings.AllowDragAndDrop;
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                // The JSON holds two scales, each with one row of two cells. For "sm" the cells
                // get widths 50 and 8 (offset 0); for "lg" the first cell is empty and the second
                // gets width 8 with offset 0.
                ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
                value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                return true;
            }
            else
                throw new WebPanelDesignerException(string.Format(Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }
        #region Overrides
        // Offers grid types only while no grid child exists, and AttributesNode only while none
        // exists. This keeps at most one grid (of any of the three kinds) and one attributes node,
        // the single children that ChildGridNode and the layout methods look up.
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
        // An empty node offers the three ways to create its grid, and a node with a grid offers
        // SDT generation. A node holding only an AttributesNode matches neither condition and
        // offers no command.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (Children.Count == 0)
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
            }
            if (GetChildByType<BaseGridNode>() != null)
                yield return new CommandGenerateDataSDT();
        }
        #endregion
        #region Methods
        // Always sets Sortable to false, and adds AllowDrag and AllowDrop only when drag and drop
        // is enabled. A new dictionary is built on each call because GetSelectedGrid clears and
        // refills the one it receives.
        private Dictionary<string, object> GetPropertiesForSelectedGrid()
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>();
            keyValues.Add("Sortable", false);
            if (AllowDragAndDrop)
            {
                keyValues.Add("AllowDrag", true);
                keyValues.Add("AllowDrop", true);
            }
            return keyValues;
        }
        // Every access calls GetChildByType again; nothing is cached, so a grid added or removed
        // later is picked up on the next access.
        private BaseGridNode ChildGridNode
        {
            // Resolves to the grid child. It yields null when there is no grid child, a
            // case InternalValidateData reports before generation relies on it.
            get { return GetChildByType<BaseGridNode>(); }
        }
        // Classic layout: a table named after the node with one row and three cells. The cells
        // hold the source grid, the Remove image above the Add image, and the XMLItems variable
        // plus the selected grid. With no grid child it throws with the node's Name instead of
        // returning markup.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(BeginTable(InternalName, string.Empty));
                sb.Append("<TR>");
                sb.Append("<TD valign=\"top\">");
                sb.Append(ChildGridNode.GetWebForm(webFormPart));
                sb.Append("</TD>");
                sb.Append("<TD>");
                // The tooltip is always passed as an argument, but "alt" goes into the
                // extra-attribute dictionary only when the tooltip is non-empty.
                Dictionary<string, object> scvs = new Dictionary<string, object>();
                WebPanelDesignerSettings settings = (FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                    scvs.Add("alt", settings.RemoveImageTooltip);
                sb.Append(WebForm.Image(string.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, scvs));
                // A fresh dictionary, so the Remove image's alt does not carry over to the Add
                // image.
                scvs = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                    scvs.Add("alt", settings.AddImageToolTip);
                sb.Append(WebForm.Image(string.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, scvs));
                sb.Append("</TD>");
                sb.Append("<TD valign=\"top\">");
                // The XMLItems variable must be in the form because every generated event rebuilds
                // Items from it; AppendInitializationCode hides it at run time.
                sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
                sb.Append(GetSelectedGrid(webFormPart));
                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(EndTable());
                return sb.ToString();
            }
            else
                throw new WebPanelDesignerException(string.Format(Resources.Messages.MultipleSelectionErrorChildGridNotFound, Name));

        }
        // Wraps the selected grid in a section and optionally in a check-all table. It emits a
        // checkbox column and then one read-only column per key or shown grid variable, and
        // appends the AttributesNode markup in a nested section when that child exists.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> variableProperties;
            Dictionary<string, object> sectionVars;
            string sectionClass;
            variableProperties = GetPropertiesForSelectedGrid();
            sectionVars = new Dictionary<string, object>();
            sectionClass = string.Empty;
            // Example: Scroll on, Width "300px" and Height "" give a section with WIDTH only and
            // class Section_Scroll. With Scroll off the section gets no class and no size
            // attributes.
            if (Scroll)
            {
                if (!string.IsNullOrEmpty(Width))
                    sectionVars.Add("WIDTH", Width);
                if (!string.IsNullOrEmpty(Height))
                    sectionVars.Add("HEIGHT", Height);
                sectionClass = "Section_Scroll";
            }
            sb.Append(BeginSection("", sectionClass, sectionVars));
            WebPanelDesignerSettings settings = (FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            // The same check opens the check-all table here and closes it after EndGrid, so both
            // must see the same result for the tags to balance.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(BeginTableRow());
                sb.Append(BeginTableCell());
                sb.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(EndTableCell());
                sb.Append(BeginTableCell());
            }
            // The dictionary from GetPropertiesForSelectedGrid sets the grid's sorting and
            // drag-and-drop behaviour here, before it is reused below.
            sb.Append(BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, variableProperties));
            sb.Append(GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
            // Cleared only after BeginGrid has consumed the grid settings. From here on it holds
            // the per-column settings, so every data column is read-only.
            variableProperties.Clear();
            variableProperties.Add("ColReadOnly", true);
            // Key variables get a column even when not shown. The ShouldShowInSelectedGrid result
            // is passed along with each column, so a key-only column is output with that flag
            // false.
            foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
            {
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                    sb.Append(GridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, variable.ShouldShowInSelectedGrid(), null, variableProperties));
            }
            sb.Append(EndGrid());
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(EndTableCell());
                sb.Append(EndTableRow());
                sb.Append(EndTable());
            }
            // The attributes child is optional; without it the section holds only the grid.
            if (GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }
            // Closes the section opened at the start of this method.
            sb.Append(WebFormHelper.EndSection());
            return sb.ToString();
        }
        // Responsive layout: an outer responsive table sized by ResponsiveSizes with one row of
        // three cells. The first cell holds the source grid (top-aligned), the second a nested
        // table with the Remove row above the Add row, and the third a table with the XMLItems
        // variable beside the selected grid. With no grid child it throws like GetWebForm.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                WebPanelDesignerSettings settings = (FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // A tooltip fills both alt and title, and only when non-empty. eventGX is always
                // added, which binds the image click to the node's Remove event.
                Dictionary<string, object> properties = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    properties.Add("alt", settings.RemoveImageTooltip);
                    properties.Add("title", settings.RemoveImageTooltip);
                }
                properties.Add("eventGX", GetEventNameFromId("Remove"));
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), properties));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // A fresh dictionary so the Remove tooltip and event do not leak into the Add
                // image.
                properties = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    properties.Add("alt", settings.AddImageToolTip);
                    properties.Add("title", settings.AddImageToolTip);
                }
                properties.Add("eventGX", GetEventNameFromId("Add"));
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), properties));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());
                sb.Append(WebLayoutHelper.EndTableCell());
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
                throw new WebPanelDesignerException(string.Format(Resources.Messages.MultipleSelectionErrorChildGridNotFound, Name));
        }
        // Needs a grid child because it dereferences ChildGridNode without a check;
        // GetAbstractWebForm calls it only after confirming one exists. The container's first row
        // holds the optional check-all table around the simple grid, and a second row is added
        // only when an AttributesNode exists.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> gridProperties;
            Dictionary<string, object> multipleSelectionVariableProperties;
            Dictionary<string, object> checkedProperties;
            gridProperties = GetPropertiesForSelectedGrid();
            sb.Append(WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(WebLayout.BeginTableRow());
            sb.Append(WebLayout.BeginTableCell());
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                multipleSelectionVariableProperties = new Dictionary<string, object>();
                // Suppresses the label so the check-all control renders as a bare checkbox next to
                // the grid.
                multipleSelectionVariableProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, multipleSelectionVariableProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
            }
            sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, gridProperties));
            checkedProperties = new Dictionary<string, object>();
            checkedProperties["ColumnClass"] = "LanviRaGridColumn";
            // The first column is always the row checkbox that Remove, CheckAll and SelectedClick
            // read.
            sb.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, checkedProperties));
            foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
            {
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                {
                    multipleSelectionVariableProperties = new Dictionary<string, object>();
                    // A VariableNode contributes its own grid-column properties first. Other
                    // IGridVariableNode kinds start from an empty dictionary.
                    if (variable is VariableNode)
                        multipleSelectionVariableProperties = (variable as VariableNode).GetPropertiesForGridVariable();
                    // These four keys are set after the copy, so they override any value of the
                    // same key taken from the VariableNode.
                    multipleSelectionVariableProperties["ReturnOnClick"] = false;
                    multipleSelectionVariableProperties["ColReadOnly"] = true;
                    // Joins the responsive classes with spaces, for example a list of two classes
                    // "a" and "b" becomes "a b". The show flags for each screen size come from the
                    // source variable.
                    multipleSelectionVariableProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false,
                                                                variable.ShowInExtraSmall, variable.ShowInSmall, variable.ShowInMedium, variable.ShowInLarge).ToArray());
                    // Taken from the source variable's Visible, so a key that is hidden in the
                    // source grid stays hidden here.
                    multipleSelectionVariableProperties["ColVisible"] = variable.Visible;
                    sb.Append(WebLayout.SimpleGridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, null, multipleSelectionVariableProperties));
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
            // Adds a second container row with its own responsive table only when an attributes
            // child exists; otherwise the container has a single row.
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
        // Serves both U_AddMultipleSelection and U_RemoveMultipleSelection. The body holds only a
        // comment line, leaving the subroutines for the user to fill. Add, Remove and the drop
        // handler each call one of them after updating Items.
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return sb.ToString();
        }
        // Returns null when drag and drop is off. Otherwise the body loads Items, asks
        // IsInCollection, and only if the dropped row is absent builds a new Item from the event
        // parameters and appends it. It then clears the source grid's selection flag, runs the
        // user subroutine, and refreshes both grids under SmoothUX.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (AllowDragAndDrop)
            {
                bool isWorkWith = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
                StringBuilder sb = new StringBuilder();
                // Reading XMLItems first is required; without it Items would not hold the earlier
                // selection and the re-serialisation below would drop it.
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("Items"), ".FromXml(&", GetVariableNameFromId("XMLItems"), ")"));
                sb.AppendLine(string.Concat("Do ", GetEventNameFromId("IsInCollection")));
                // IsInCollection writes its answer into the root element's InCollection variable,
                // so this test must follow the Do directly.
                sb.AppendLine(string.Concat("If not &", (FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("InCollection")));
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("Item"), " = new()"));
                foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
                {
                    if (variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey())
                    {
                        // The right-hand side uses the variable's InternalName, matching the
                        // "&InternalName" parameters that GetMethodParameters gives this event.
                        sb.AppendLine(string.Concat("&", GetVariableNameFromId("Item"), ".", variable.InternalName, "= &", variable.InternalName));
                    }
                }
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("Items"), ".Add(&", GetVariableNameFromId("Item"), ")"));
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("XMLItems"), " = &", GetVariableNameFromId("Items"), ".ToXml()"));
                sb.AppendLine("EndIf");
                sb.AppendLine(string.Concat("&", ChildGridNode.GetVariableNameFromId("ItemSelected"), " = false"));
                sb.AppendLine(string.Concat("Do ", GetEventNameFromId("U_AddMultipleSelection")));
                // When the source grid uses the newer row selection, the grid appends its own
                // remove-item subroutine code into the same body.
                if (ChildGridNode.ShouldGenerateNewRowSelection())
                    ChildGridNode.GenerateRemoveItemSubroutine(sb);
                if (isWorkWith)
                {
                    sb.AppendLine(string.Concat(ChildGridNode.GetControlNameFromId("Grid"), ".Refresh()"));
                    sb.AppendLine(string.Concat(GetControlNameFromId("GridSelectedItems"), ".Refresh()"));
                }
                return sb.ToString();
            }
            return null;
        }
        // The generated LoadOtherColumns subroutine is empty; SelectedGridLoad calls it once per
        // rebuilt row, before Load.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

        // Two modes chosen by SelectedGrid_Reload at run time. When it is false, each existing
        // line is loaded again unchanged. When it is true, the rows are rebuilt from Items with
        // SelectedGrid_LoadCount running from 1. Example: with 2 items the counter loads rows 1
        // and 2, then 3 > 2 exits. With an empty collection the first test (1 > 0) exits at once
        // and no row is loaded.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();
            // The check-all box is reset at the start of every load, in both modes.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedCheckAll"), " = False"));
            sb.AppendLine(string.Concat("If &", GetVariableNameFromId("SelectedGrid_Reload"), " = False"));
            sb.AppendLine(string.Concat("For Each line In ", GetControlNameFromId("GridSelectedItems")));
            sb.AppendLine("Load");
            sb.AppendLine("EndFor");
            sb.AppendLine("Else");
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedGrid_LoadCount"), " = 0"));
            sb.AppendLine("Do While True");
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedGrid_LoadCount"), " += 1"));
            sb.AppendLine(string.Concat("If &", GetVariableNameFromId("SelectedGrid_LoadCount"), " > &", GetVariableNameFromId("Items"), ".Count"));
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            // Each rebuilt row starts unchecked, matching the reset check-all above.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = False"));
            foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
            {
                // Each column variable is filled from the member of the same InternalName in the
                // current item, for the same key-or-shown variables that got columns.
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                    sb.AppendLine(string.Concat("&", variable.SelectedVariableName, " = &", GetVariableNameFromId("Items"), ".Item(&", GetVariableNameFromId("SelectedGrid_LoadCount"), ").", variable.InternalName));
            }
            sb.AppendLine(string.Concat("Do ", GetEventNameFromId("LoadOtherColumns")));
            sb.AppendLine("Load");
            sb.AppendLine("EndDo");
            sb.AppendLine("EndIf");
            return sb.ToString();
        }
        // Sets the root's InCollection to False, then walks Items and sets it True at the first
        // item whose members equal all key variables. Example with keys K1 and K2: "If &K1 =
        // &Item.K1 and &K2 = &Item.K2". InternalValidateData requires at least one key, which
        // keeps this condition from being empty.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Concat("&", (FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("InCollection"), " = False"));
            sb.AppendLine(string.Concat("For &", GetVariableNameFromId("Item"), " in &", GetVariableNameFromId("Items")));
            IEnumerable<string> expressions = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).
                Select(varNode => string.Concat("&", varNode.GetEffectiveVariableName(), " = &", GetVariableNameFromId("Item"), ".", varNode.InternalName));
            sb.AppendLine(string.Concat("If ", string.Join(" and ", expressions.ToArray())));
            sb.AppendLine();
            sb.AppendLine(string.Concat("&", (FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("InCollection"), " = True"));
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            return sb.ToString();
        }

        // Loads Items and, for every checked line of the selected grid, searches Items for the
        // item whose keys match that line and removes it. It then unchecks the column,
        // re-serialises Items, runs U_RemoveMultipleSelection and refreshes both grids under
        // SmoothUX.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            StringBuilder sb = new StringBuilder();
            bool isWorkWith = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("Items"), ".FromXml(&", GetVariableNameFromId("XMLItems"), ")"));
            sb.AppendLine(string.Concat("For Each line in ", GetControlNameFromId("GridSelectedItems")));
            sb.AppendLine(string.Concat("If &", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = True"));
            // SelectedGrid_LoadCount is reused as the found index. It is reset to 0 before each
            // search and changed only on a match, so 0 after the loop means nothing matched and
            // nothing is removed.
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedGrid_LoadCount"), " = 0"));
            sb.AppendLine(string.Concat("For &", GetVariableNameFromId("Item"), " in &", GetVariableNameFromId("Items")));
            IEnumerable<string> expressions = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).
                Select(varNode => string.Concat("&", varNode.GetEffectiveVariableName(), " = &", GetVariableNameFromId("Item"), ".", varNode.InternalName));
            sb.AppendLine(string.Concat("If ", string.Join(" and ", expressions.ToArray())));
            // Example: if the checked line matches the second of three items, the index is 2 and
            // Remove(2) drops that item only.
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedGrid_LoadCount"), " = &", GetVariableNameFromId("Items"), ".IndexOf(&", GetVariableNameFromId("Item"), ")"));
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine(string.Concat("If &", GetVariableNameFromId("SelectedGrid_LoadCount"), " <> 0"));
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("Items"), ".Remove(&", GetVariableNameFromId("SelectedGrid_LoadCount"), ")"));
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = false"));
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("XMLItems"), " = &", GetVariableNameFromId("Items"), ".ToXml()"));
            sb.AppendLine(string.Concat("Do ", GetEventNameFromId("U_RemoveMultipleSelection")));
            if (isWorkWith)
            {
                sb.AppendLine(string.Concat(ChildGridNode.GetControlNameFromId("Grid"), ".Refresh()"));
                sb.AppendLine(string.Concat(GetControlNameFromId("GridSelectedItems"), ".Refresh()"));
            }
            return sb.ToString();
        }

        // Appends every selected row of the source grid to Items, reading rows through the grid's
        // ResetMultirowIterator and GetNextMultirowItem. The first item is read before the loop
        // and the next at the end of each pass, so MultiRowHasNext is current when tested. Unlike
        // the drop handler, this loop does not run IsInCollection, so an item already present is
        // appended again.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool isWorkWith = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("Items"), ".FromXml(&", GetVariableNameFromId("XMLItems"), ")"));
            // The newer row selection is wrapped in scope code from the AddActionRowSelectionScope
            // setting and ends by clearing the selection through AppendMainClearSelectedItems.
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = (FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
                sb.AppendLine(string.Concat("Do ", ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
                sb.AppendLine(string.Concat("Do ", ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
                sb.AppendLine(string.Concat("Do While &", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"), " = True"));
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("Item"), " = new()"));
                foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
                {
                    // In this branch only variables that also have GenerateRowSelectionVariable
                    // set are copied, and their values come from the grid's row-selection
                    // variables rather than the column variables.
                    if ((variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey()) && variable.GenerateRowSelectionVariable)
                        sb.AppendLine(string.Concat("&", GetVariableNameFromId("Item"), ".", variable.InternalName, " = &", variable.GridRowSelectionVariableName));
                }
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("Items"), ".Add(&", GetVariableNameFromId("Item"), ")"));
                sb.AppendLine(string.Concat("Do ", ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
                sb.AppendLine("EndDo");
                BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                sb.AppendLine(string.Concat("Do ", ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
                sb.AppendLine(string.Concat("Do ", ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
                sb.AppendLine(string.Concat("Do While &", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"), " = True"));
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("Item"), " = new()"));
                foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
                {
                    // The older selection copies every key or shown variable from its effective
                    // variable name, then clears the source grid's ItemSelected flag after the
                    // loop.
                    if (variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey())
                        sb.AppendLine(string.Concat("&", GetVariableNameFromId("Item"), ".", variable.InternalName, " = &", variable.GetEffectiveVariableName()));
                }
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("Items"), ".Add(&", GetVariableNameFromId("Item"), ")"));
                sb.AppendLine(string.Concat("Do ", ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
                sb.AppendLine("EndDo");
                sb.AppendLine(string.Concat("&", ChildGridNode.GetVariableNameFromId("ItemSelected"), " = False"));
            }
            // Items is serialised before the user subroutine and again after it, so changes that
            // U_AddMultipleSelection makes to Items also reach XMLItems.
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("XMLItems"), " = &", GetVariableNameFromId("Items"), ".ToXml()"));
            sb.AppendLine(string.Concat("Do ", GetEventNameFromId("U_AddMultipleSelection")));
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("XMLItems"), " = &", GetVariableNameFromId("Items"), ".ToXml()"));
            if (isWorkWith)
            {
                sb.AppendLine(string.Concat(ChildGridNode.GetControlNameFromId("Grid"), ".Refresh()"));
                sb.AppendLine(string.Concat(GetControlNameFromId("GridSelectedItems"), ".Refresh()"));
            }
            return sb.ToString();
        }
        // Produced only when the source grid uses the new check-all, otherwise null. Each
        // selected-grid line whose checkbox differs from the check-all value is set to match it.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Concat("For Each Line in ", GetControlNameFromId("GridSelectedItems")));
                sb.AppendLine(string.Concat("If &", GetVariableNameFromId("SelectedCheckAll"), " <> &", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = &", GetVariableNameFromId("SelectedCheckAll"), " "));
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
            return null;
        }
        // Produced only with the new check-all, otherwise null. It recomputes check-all after a
        // row click: True, then False if any line is unchecked. Example: three rows with one
        // unchecked give False; an empty grid leaves it True.
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedCheckAll"), " = True"));
                sb.AppendLine(string.Concat("For Each Line in ", GetControlNameFromId("GridSelectedItems")));
                sb.AppendLine(string.Concat("If not &", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
                sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedCheckAll"), " = False"));
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
            return null;
        }

        // Gives parameters only to SelectedGridDrop and only when drag and drop is on. They are
        // the key and shown variables in GridVariables order, joined with ", ", for example "&A,
        // &B". These are the names the drop body copies into Item, so the two filters must stay
        // the same.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (AllowDragAndDrop == false)
                return null;
            if (method.InternalId == "SelectedGridDrop")
                return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(vn => "&" + vn.InternalName));
            return null;
        }

        // Always false for every method of this node.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Writes this node's part of the panel's start-up code. It emits the legacy check-all
        // title when needed, then loads Items from XMLItems. It sets Reload to True so the
        // selected grid's Load rebuilds its rows from Items, and hides the XMLItems variable.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendDeprecatedSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("Items"), ".FromXml(&", GetVariableNameFromId("XMLItems"), ")"));
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedGrid_Reload"), " = True"));
            sb.AppendLine(string.Concat("&", GetVariableNameFromId("XMLItems"), ".Visible = False"));
        }
        // Emits code only when the root element asks for the deprecated multirow logic. The
        // selection column's title becomes an HTML checkbox whose onClick passes that column
        // variable's name to checkallgrid, with TitleFormat set to 1.
        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            string multirowSelectionControlName = GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
            if ((FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
            {
                sb.AppendLine(string.Concat("&", multirowSelectionControlName, ".TitleFormat = 1"));
                sb.AppendLine(string.Concat("&", multirowSelectionControlName, ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + multirowSelectionControlName + "'\" +  !');\" class=\"\" >'"));
            }
        }
        #endregion

        // Returns nothing when varParts is null. Because this is an iterator, the SDT check and
        // its exception happen only when the sequence is enumerated, not when the method is
        // called. Each variable is yielded with the id the rest of the node looks it up by, and
        // SelectedCheckAll is declared only with the new check-all.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            SDT sdt;
            Variable variable;
            if (varParts != null)
            {
                sdt = SDT.GetKBObject(varParts.Model) as SDT;
                if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                    throw new WebPanelDesignerException(Resources.Messages.MultipleSelectionSDTMustBeCollection);

                variable = new Variable(varParts);
                // Items is defined on the SDT itself, the collection that FromXml and ToXml read
                // and write.
                CommonHelpers.DefineVariableOnSDTOrBC(variable, sdt);
                yield return new FormVariable(variable, "Items");

                variable = new Variable(varParts);
                // Item is defined on the SDT level named after the SDT plus "Item"; for an SDT
                // named "Products" that level is "ProductsItem".
                CommonHelpers.DefineVariableOnSDTOrBCLevel(variable, sdt, sdt.Name + "Item");
                yield return new FormVariable(variable, "Item");

                variable = new Variable(varParts);
                // A long character type, so the whole serialised collection fits in one variable.
                variable.Type = eDBType.LONGVARCHAR;
                yield return new FormVariable(variable, "XMLItems");

                variable = new Variable(varParts);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "SelectedGrid_Reload");

                variable = new Variable(varParts);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

                variable = new Variable(varParts);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "SelectedGrid_LoadCount");

                if (ChildGridNode.ShouldGenerateNewCheckAll())
                {
                    variable = new Variable(varParts);
                    variable.Type = eDBType.BOOLEAN;
                    yield return new FormVariable(variable, "SelectedCheckAll");
                }
            }
        }

        // With no grid child it reports one error and returns at once, because every later check
        // reads the grid. Otherwise it reports a non-collection SDT root, a grid without a
        // selected key and a grid without a shown variable together. It then stops at the first
        // key or shown variable that has no matching SDT item.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;
            bool hasKey;
            bool hasVisibleVariable;
            SDT sdt;
            if (ChildGridNode == null)
            {
                output.Add(new OutputError(Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error,
                    new FormDesignerPosition(this)));
                return false;
            }
            sdt = SDT.GetKBObject(FormDesignerPart.Model) as SDT;
            if (!sdt.SDTStructure.Root.IsCollection)
            {
                output.Add(new OutputError(Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error,
                        new FormDesignerPosition(this, Resources.Messages.SDT)));
                isValid = false;
            }
            hasKey = false;
            hasVisibleVariable = false;
            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                // The flags are OR-ed across all variables, so one key and one shown variable
                // anywhere in the grid are enough.
                hasKey |= varNode.IsSelectedKey();
                hasVisibleVariable |= varNode.ShouldShowInSelectedGrid();
            }
            if (!hasKey)
            {
                output.Add(new OutputError(Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error,
                    new FormDesignerPosition(ChildGridNode)));
                isValid = false;
            }
            if (!hasVisibleVariable)
            {
                output.Add(new OutputError(Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error,
                    new FormDesignerPosition(ChildGridNode)));
                isValid = false;
            }
            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    string varName = varNode.GetEffectiveVariableName();
                    bool foundVarInSDT = false;
                    // Only leaf SDTItems directly under the root are searched, and the names must
                    // match exactly with case. A variable "Name" does not match an item "name" or
                    // an item in a nested level.
                    foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
                    {
                        if (item.IsLeafItem && item is SDTItem && string.Equals((item as SDTItem).Name, varName))
                        {
                            foundVarInSDT = true;
                            break;
                        }
                    }
                    if (!foundVarInSDT)
                    {
                        output.Add(new OutputError(string.Format(Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, varName), MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        // Returns false at the first mismatch, so later unmatched variables are
                        // not reported in the same pass.
                        return false;
                    }
                }
            }
            return isValid;
        }
        // One row with three captions, matching the three cells that both GetWebForm and
        // GetAbstractWebForm lay out: source grid, buttons and selected grid.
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
