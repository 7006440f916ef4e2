/*
 * Defines a web-panel designer node that pairs a source grid with a second "selected items" grid.
 * Add and Remove image actions sit between the two grids, and the node generates both the form
 * markup and the GeneXus event code behind it. The form comes out either as a classic HTML table
 * (GetWebForm) or as a responsive layout (GetAbstractWebForm); both place the child grid, the two
 * action images and the selected grid side by side in that order. The selection is an SDT
 * collection variable: the Add, Remove and drop events restore it from the XMLItems variable with
 * FromXml and write it back with ToXml, so XMLItems is the state those events share.
 * Initialization code sets a reload flag, and the selected grid's Load event then builds its rows
 * from that collection. Validation requires a child grid, a collection SDT, at least one key and
 * one shown variable, and SDT leaf items named like the variables copied into the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Structure;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.DataProviders;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers.Strings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Node to define the multiple select funtionality in WebPanel
    /// </summary>
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Hide, "SelectedGridLoadCount_{InternalName}", false)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Hide, "SelectedCheckAll_{InternalName}", false)]
    [VariableDef("Item", VariableVisibilityType_Enum.Hide, "{InternalName}Item", true)]
    [VariableDef("Items", VariableVisibilityType_Enum.Hide, "{InternalName}Items", true)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.Hide, "XMLItems_{InternalName}", false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Hide, "SelectedGridMultiRowItemSelected_{InternalName}", false)] //checkbox
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Hide, "Reload_{InternalName}", false)] // reload

    //Page controls
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Grid, ControlVisibilityType_Enum.Hide, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Grid, ControlVisibilityType_Enum.Hide, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Grid, ControlVisibilityType_Enum.Hide, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Grid, ControlVisibilityType_Enum.Hide, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.Grid, ControlVisibilityType_Enum.Hide, "SelectedUItemsMainTable_{InternalName}", true)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Grid, ControlVisibilityType_Enum.Hide, "TableGridContainerMultipleSelection_{InternalName}", true)]
    [ControlDef("AddItem", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hide, "{InternalName}_Remove", true)]
    [ControlDef("RemoveItem", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hide, "{InternalName}_Add", true)]

    [ControlDef("GridSelectedItems", ControlType_Enum.Generic, ControlVisibilityType_Enum.Hide, "SelectedGrid_{InternalName}", false)]
    // methods
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Hide, "'Add({InternalName})'", true)]
    [MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Hide, "'Remove({InternalName})'", true)]
    [MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Hide, "&SelectedCheckAll_{InternalName}.Click", true)]
    [MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hide, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)] // checkbox in grid
    [MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Hide, "SelectedGrid_{InternalName}.Load")]
    [MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Hide, "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("LoadOtherColumns", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Show, "'U_LoadSelectedGridRowVars({InternalName})'")]
    [MethodDef("IsInCollection", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Hide, "'IsInCollection({InternalName})'")]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Show, "'U_RemoveMultipleSelection({InternalName})'")]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Properties

        // The SDT must resolve to a structured data type whose root is a collection; GetVariables
        // throws and InternalValidateData reports an error otherwise. Its type defines the Items
        // collection variable, and its level named after the SDT plus "Item" defines the Item
        // variable that every generated event fills and adds to Items.
        [NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject=false)]
        public KBObjectReference SDT
        {
            // The value is kept in the node's property bag under a key equal to the property name;
            // the other properties below use the same pattern, so renaming a key breaks stored
            // values and resolvers that look it up by name.
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        // Used only by GetSelectedGrid, where true wraps the selected grid in a section of class
        // "Section_Scroll". IsVisibleProperty hides it when the form root uses the GxDesign
        // generator.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Copied to the scroll section's HEIGHT attribute only when Scroll is true and the text is
        // not empty; MeasureValidResolver checks the entered value, and the visible resolver keys
        // on Scroll.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }


        // Follows the same rules as Height, emitted as the section's WIDTH attribute: ignored
        // unless Scroll is true and the value is non-empty.
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Class of the selected-items grid in both layouts, passed through Theme.ToString();
        // GetClassType reads the stored value, and the declared default class is "Grid_WorkWith".
        [System.ComponentModel.Category("Appearance")]
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("Grid_WorkWith")]
        [System.ComponentModel.Description("Selected Grid Class")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // The image's EntityKey becomes the source of the Add action image, whose click raises
        // this node's Add event. When no value is stored, GetDefaultValue supplies the
        // designer-wide AddImage setting.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeDefaultValueResolver(MultipleSelectionResolversDef.ImageDefaultValueResolver)]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        // Counterpart of AddImage for the Remove action image; its default also comes from the
        // designer settings through GetDefaultValue.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeDefaultValueResolver(MultipleSelectionResolversDef.ImageDefaultValueResolver)]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // Drives three things at once: AllowDrag and AllowDrop on the selected grid, the body of
        // the drop event, and the drop event's parameter list. When false,
        // GenerateSelectedGridDropMethod and GetMethodParameters both return null.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver(ConfigurableNodesResolversDef.AllowDragAndDropDefaultValueResolver)]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Used only by GetAbstractWebForm, where it sizes the outer responsive table. It is shown
        // only for GxDesign-generated forms, and its default layout is parsed in GetDefaultValue.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion


        #region NodeVisibility
        // Every case reads the form root as a WebFormNode and compares its generator with
        // GxDesignGenerator. propertyBag holds the values being edited, so Height and Width follow
        // the Scroll value in that bag rather than this node's stored Scroll. A name with no case
        // throws, so each property tagged with BaseDesignerNodeVisibleResolver needs a case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Scroll":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GxDesignGenerator;
                case "Height":
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GxDesignGenerator;
                case "Width":
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GxDesignGenerator;
                case "ResponsiveSizes":
                    // The exact opposite of the Scroll case: responsive sizes are shown only when
                    // the root uses the GxDesign generator, so a form shows either Scroll or
                    // ResponsiveSizes, never both.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GxDesignGenerator;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region NodeDefaultValue
        // Settings are read from the designer part on every call. Each handled name sets value and
        // returns true; an unhandled name throws instead of returning false, so a new default
        // resolver attribute on a property needs its own case.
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
                    // The default is parsed from JSON with two scales. For "sm" it is one row of
                    // two cells, the first width 50 and the second width 8 with offset 0; for "lg"
                    // the first cell has no settings and the second is width 8 with offset 0.
                    ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
                    value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                    return true;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        #endregion

        #region INodeSupportChildsExt Members

        /// <summary>
        /// Gets the allowed children types.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Until a grid child exists, the three grid node types are offered; once any
            // BaseGridNode is present, none are. AttributesNode is offered only while absent, so
            // this list lets the designer add at most one grid and one attributes node, which the
            // single GetChildByType lookups used elsewhere expect.
            if (this.GetChildByType<BaseGridNode>() == null)
            {
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(FreeStyleGridNode);
            }

            if (this.GetChildByType<AttributesNode>() != null)
                yield break;

            yield return typeof(AttributesNode);
        }

        #endregion

        #region INodeGetDesignerCommands Members

        /// <summary>
        /// Gets the commands.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // With no children at all, the three commands that build the grid from a transaction,
            // a data provider or an SDT are offered. Once a grid exists, only
            // CommandGenerateDataSDT is offered. When the sole child is an AttributesNode, no
            // command is returned.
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
        #endregion

        // A new dictionary is built on each call, so callers may modify it freely. Sortable is
        // always false, and drag and drop come as a pair: with AllowDragAndDrop true the result is
        // {Sortable=false, AllowDrag=true, AllowDrop=true}, otherwise just {Sortable=false}.
        Dictionary<string, object> GetPropertiesForSelectedGrid()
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

        // GetChildByType is called on every access and nothing is stored on this node, so the
        // property reflects the children present at the moment of the call.
        BaseGridNode ChildGridNode
        {
            get
            {
                // Returns the grid child wherever it sits. GetSupportChildsTypes allows one grid and
                // one AttributesNode, and validation checks for null here before any generation
                // step uses it.
                return this.GetChildByType<BaseGridNode>();
            }
        }

        #region IWebFormGenerator Members
        /// <summary>
        /// Get the WebForm block.
        /// </summary>
        /// <param name="webFormPart">A reference to the WebFormPart object</param>
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Classic markup is one table row of three cells: the child grid top-aligned, then the
            // Remove and Add images, then the XMLItems variable and the selected grid. Without a
            // grid child the method throws instead of emitting a partial table.
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
                sb.Append("<TR>");
                sb.Append("<TD valign=\"top\">");
                sb.Append(ChildGridNode.GetWebForm(webFormPart));
                sb.Append("</TD>");
                sb.Append("<TD>");
                // The image takes "alt" only when the tooltip setting is non-empty, while the same
                // setting is always passed as the title argument. The image is named
                // "<InternalName>_Remove", and its click raises the name GetEventNameFromId
                // returns for Remove.
                Dictionary<string, object> props = new Dictionary<string, object>();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    props.Add("alt", settings.RemoveImageTooltip);
                }
                sb.Append(WebForm.Image(String.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip /*title*/, props));

                // A fresh dictionary, so the Remove tooltip's alt does not carry over to the Add
                // image.
                props = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    props.Add("alt", settings.AddImageToolTip);
                }
                sb.Append(WebForm.Image(String.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, props));

                sb.Append("</TD>");
                sb.Append("<TD valign=\"top\">");
                // XMLItems sits on the form beside the selected grid. The generated events
                // serialize the selection into it, and AppendInitializationCode hides it at
                // start-up.
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
                sb.Append(GetSelectedGrid(webFormPart));
                sb.Append("</TD>");

                sb.Append("</TR>");
                sb.Append(WebForm.EndTable());
                return sb.ToString();
            }

            throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Builds the classic selected grid. An outer section is written first, with scrolling
        // optional. Inside it an optional check-all table wraps the grid. The grid has a checkbox
        // column plus one read-only column per key or shown variable. The AttributesNode form,
        // when present, follows in a nested section.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> gridProps = GetPropertiesForSelectedGrid();

            Dictionary<string, object> sectionProps = new Dictionary<string, object>();
            string sectionClass = string.Empty;
            // Example: Scroll true, Width "300px", Height "" gives section props {WIDTH=300px} and
            // class Section_Scroll. With Scroll false the section gets no props and an empty
            // class, even when Width or Height are set.
            if (this.Scroll)
            {
                if (!String.IsNullOrEmpty(this.Width))
                {
                    sectionProps.Add("WIDTH", this.Width);
                }
                if (!String.IsNullOrEmpty(this.Height))
                {
                    sectionProps.Add("HEIGHT", this.Height);
                }
                sectionClass = "Section_Scroll";
            }

            sb.Append(WebForm.BeginSection("", sectionClass, sectionProps));

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            // With the child grid's new check-all, the grid goes into the second cell of a one-row
            // table whose first cell holds the SelectedCheckAll checkbox. The matching check after
            // EndGrid closes that table, so the two conditions must stay the same.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.BeginTableCell());
            }

            sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, HTMLSFL.BackColorStyle_Enum.Report, null, null, gridProps));
            // The first column is the per-row checkbox SelectedGrid_MultiRowItemSelected; the
            // Remove event reads it on every line and the check-all events set and test it.
            sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

            // From here gridProps carries only ColReadOnly=true and serves as the props of every
            // data column, so no drag or sort flags reach the columns.
            gridProps.Clear();
            gridProps.Add("ColReadOnly", true);

            foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
            {
                // Key variables are always written as columns, even when not shown, because Remove
                // matches lines to collection items by key; the fourth argument passes the shown
                // flag, so hidden keys appear as hidden columns.
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    sb.Append(WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid",
                        varNode.Description, varNode.ShouldShowInSelectedGrid(), null, gridProps));
                }
            }

            sb.Append(WebForm.EndGrid());

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }

            // The attributes node's form goes inside the same outer section, after the grid and
            // any check-all table, wrapped in its own section.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }

            sb.Append(WebFormHelper.EndSection());
            return sb.ToString();
        }

        // Responsive counterpart of GetWebForm. An outer responsive table sized by ResponsiveSizes
        // has one row of three cells: the child grid's abstract form top-aligned, a nested actions
        // table with Remove above Add in separate rows, and a full-width table holding XMLItems
        // and the selected grid. The bare braces only mirror the Begin/End nesting. Without a grid
        // child it throws.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    {
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                        sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
                        {
                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                            {
                                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                                {
                                    // Unlike the classic form, the tooltip is written as both alt
                                    // and title, and only when it is non-empty. The click event
                                    // travels in the "eventGX" property rather than as a separate
                                    // argument.
                                    Dictionary<string, object> props = new Dictionary<string, object>();
                                    if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
                                    {
                                        props.Add("alt", settings.RemoveImageTooltip);
                                        props.Add("title", settings.RemoveImageTooltip);
                                    }
                                    props.Add("eventGX", this.GetEventNameFromId("Remove"));
                                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), props));
                                }
                                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                            }
                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                            {
                                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                                {
                                    Dictionary<string, object> props = new Dictionary<string, object>();
                                    if (!String.IsNullOrEmpty(settings.AddImageToolTip))
                                    {
                                        props.Add("alt", settings.AddImageToolTip);
                                        props.Add("title", settings.AddImageToolTip);
                                    }
                                    props.Add("eventGX", this.GetEventNameFromId("Add"));

                                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), props));
                                }
                                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                            }
                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                        }
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());

                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

                        // The selected side is a full-width table with one row: the XMLItems
                        // variable in the first cell and the selected grid, built by
                        // GetAbstractSelectedGrid, in the second.
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
                        {
                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                            sb.Append(this.GetAbstractSelectedGrid(webFormPart, settings));
                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                        }
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                    }
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                }
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
                return sb.ToString();
            }

            throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Public and handed the settings by its caller. Builds a responsive container. Its first
        // row holds the simple grid, wrapped in the check-all table when the child grid asks for
        // it. A second row holding the attributes node's abstract form is added only when that
        // node exists.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> gridProps = GetPropertiesForSelectedGrid();

            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
                {
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

                    if (this.ChildGridNode.ShouldGenerateNewCheckAll())
                    {
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                        // labelPosition "None" writes the header check-all variable without a
                        // caption.
                        Dictionary<string, object> checkAllProps = new Dictionary<string, object>();
                        checkAllProps["labelPosition"] = "None";
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProps));

                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    }

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, gridProps));

                    Dictionary<string, object> checkProps = new Dictionary<string, object>();
                    checkProps["ColumnClass"] = "LanviRaGridColumn";
                    // The first column is the row checkbox, classed "CheckBoxInGrid" with column
                    // class "LanviRaGridColumn"; it carries no title.
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, checkProps));

                    Dictionary<string, object> props;

                    foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
                    {
                        if (!varNode.IsSelectedKey() && !varNode.ShouldShowInSelectedGrid())
                            continue;

                        // Columns start empty, or from the VariableNode's own grid-variable props
                        // when the node is one; the four keys set below then override whatever
                        // those props held.
                        props = new Dictionary<string, object>();

                        if (varNode is VariableNode)
                        {
                            props = ((VariableNode)varNode).GetPropertiesForGridVariable();
                        }

                        props["ReturnOnClick"] = false;
                        props["ColReadOnly"] = true;

                        // The responsive classes for the four screen sizes are joined with single
                        // spaces; for example, a result of ["a", "b"] becomes the column class "a
                        // b".
                        props["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());

                        // ColVisible follows the selected-grid flag, so a hidden key is still present
                        // in the line for Remove to read.
                        props["ColVisible"] = varNode.ShouldShowInSelectedGrid();

                        sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, null, props));
                    }

                    sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

                    if (this.ChildGridNode.ShouldGenerateNewCheckAll())
                    {
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                    }

                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

                }
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

                if (this.GetChildByType<AttributesNode>() != null)
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                    sb.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                }

            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());

            return sb.ToString();
        }

        #endregion

        #region IMethodsGenerator Members
        /// <summary>
        /// Generates the selection methods into the current event.
        /// (Add subroutine)
        /// </summary>
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return sb.ToString();
        }

        // Returns null when drag and drop is off, leaving the drop event without a body. Otherwise
        // the generated code restores Items, checks with IsInCollection, adds a new Item built
        // from the drop parameters when it is absent, and rewrites XMLItems. It then clears the
        // child grid's selection flag, calls the user subroutine and, with smooth UX, refreshes
        // both grids.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (this.AllowDragAndDrop)
            {
                bool hasUserValueResolver = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

                StringBuilder sb = new StringBuilder();
                // Items must be restored before IsInCollection runs, since that subroutine loops
                // over Items to look for a matching key.
                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
                sb.AppendLine("Do " + this.GetEventNameFromId("IsInCollection"));
                // InCollection is a variable of the form root, not of this node; the
                // IsInCollection subroutine sets it and this line reads it.
                sb.AppendLine("If not &" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
                sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                    {
                        // Fields are assigned from &InternalName, the drop event parameters that
                        // GetMethodParameters lists with the same filter in grid order. Example:
                        // with InternalName "Sel", key Code and shown Name, this yields
                        // "&SelItem.Code= &Code" and "&SelItem.Name= &Name".
                        sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + "= &" + varNode.InternalName);
                    }
                }

                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
                sb.AppendLine("EndIf");

                // These steps run whether or not a new item was added: the child grid's
                // ItemSelected is reset and the user's add subroutine is called in both cases.
                sb.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
                sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));

                // With the child grid's new row selection, the grid node appends its own
                // remove-item subroutine code to the same builder, after the user call.
                if (this.ChildGridNode.ShouldGenerateNewRowSelection())
                {
                    this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
                }

                // HasSmoothUX on the root decides whether the event ends by refreshing both the
                // child grid and the selected grid explicitly; the Add and Remove events use the
                // same rule.
                if (hasUserValueResolver)
                {
                    sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                    sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
                }

                return sb.ToString();
            }

            return null;
        }

        // Static and returns an empty body. It implements the user-visible LoadOtherColumns
        // method, which the selected grid's Load code calls for each rebuilt row after the
        // selected variables are filled, so user code can set extra columns.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

        // Generates the selected grid's Load event. When SelectedGrid_Reload is False, the
        // existing lines are simply loaded again. When it is True, the grid is rebuilt from Items,
        // one row per collection element, with the check-all state reset first when the child grid
        // uses new check-all.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();

            // Each load starts with the header check-all cleared, so a freshly built grid never
            // shows it checked.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
            }

            sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = False");
            sb.AppendLine("For Each line In " + this.GetControlNameFromId("GridSelectedItems"));
            sb.AppendLine("Load");
            sb.AppendLine("EndFor");
            sb.AppendLine("Else");

            // The counter starts at 0 and is incremented before the bound check, so rows use
            // positions from 1. With Items.Count 2 the loop loads 1 and 2, then 3 > 2 exits; with
            // Count 0 it exits at once and no row is loaded.
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            sb.AppendLine("Do While True");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");
            sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + this.GetVariableNameFromId("Items") + ".Count");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // Every rebuilt row starts with its checkbox cleared when new check-all is in use.
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
            }

            foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
            {
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    // Each key or shown variable's selected-grid name receives the matching field
                    // of the current element, e.g. "&SelName =
                    // &SelItems.Item(&SelectedGridLoadCount_Sel).Name" when the node's
                    // InternalName is "Sel".
                    sb.AppendLine("&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Items") + ".Item(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + varNode.InternalName);
                }
            }

            sb.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
            sb.AppendLine("Load");
            sb.AppendLine("EndDo");
            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // Generates a subroutine that sets the root's InCollection flag to True when some element
        // of Items has the same key values as the current effective variables, and to False
        // otherwise. The loop exits on the first match.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = False");
            sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));

            // Only key variables take part. With keys Code and Branch and InternalName "Sel", the
            // condition becomes "If &Code = &SelItem.Code and &Branch = &SelItem.Branch".
            // InternalValidateData reports an error when the grid has no key, so the joined
            // condition is not left empty for a valid node.
            var compareLines = from v in this.ChildGridNode.GridVariables
                               where v.IsSelectedKey()
                               select "&" + v.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName;

            sb.AppendLine("If " + string.Join(" and ", compareLines.ToArray()));
            sb.AppendLine();
            sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = True");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            return sb.ToString();
        }


        // Generates the Remove event. For each checked line of the selected grid, it finds the
        // collection element with the same key and removes it by position. It then clears the
        // checkbox, rewrites XMLItems, calls the user's remove subroutine and, with smooth UX,
        // refreshes both grids.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool hasUserValueResolver = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("For Each line in " + this.GetControlNameFromId("GridSelectedItems"));
            sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
            // SelectedGrid_LoadCount is reused here as the found position. It is reset to 0 for
            // every checked line, so a line with no matching element keeps 0 and the removal below
            // is skipped.
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            sb.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));

            // Keys are compared through SelectedVariableName, the column variables of the
            // selected-grid line being iterated, not the child grid's own variables as in
            // IsInCollection.
            IEnumerable<string> compareLines = from v in this.ChildGridNode.GridVariables
                                               where v.IsSelectedKey()
                                               select "&" + v.SelectedVariableName + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName;

            sb.AppendLine("If " + string.Join(" and ", compareLines.ToArray()));
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + this.GetVariableNameFromId("Items") + ".IndexOf(&" + this.GetVariableNameFromId("Item") + ")");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Remove(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            // The checkbox variable is cleared after the loop, and XMLItems is rewritten before
            // the user subroutine runs, so that code sees the selection without the removed items.
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("Do " + this.GetEventNameFromId("U_RemoveMultipleSelection"));

            if (hasUserValueResolver)
            {
                sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return sb.ToString();
        }

        // Generates the Add event. It restores Items and walks the child grid's multirow iterator,
        // adding one new Item per selected row, then rewrites XMLItems around the user's add
        // subroutine and refreshes both grids under smooth UX. Where each row's values are read
        // from depends on ShouldGenerateNewRowSelection.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool hasUserValueResolver = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");

            if (this.ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                // The selection-scope code for the configured AddActionRowSelectionScope is
                // written before the loop, and AppendMainClearSelectedItems with the same scope is
                // written after it, so the two must use the same setting.
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);

                // Both branches use the same iterator protocol: reset, fetch the first row, then
                // loop while MultiRowHasNext is True, fetching the next row at the end of each
                // pass.
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
                {
                    // Only variables that have a row-selection variable are copied, from that
                    // variable; a key or shown variable without GenerateRowSelectionVariable
                    // leaves its Item field unassigned.
                    if ((varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey()) && varNode.GenerateRowSelectionVariable)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GridRowSelectionVariableName);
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
                        // The other branch copies from each variable's effective name and, after
                        // the loop, clears the child grid's ItemSelected rather than calling the
                        // scope-clearing code.
                        sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GetEffectiveVariableName());
                    }
                }

                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");
                sb.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
            }

            // XMLItems is written before the user subroutine so that code sees the added items,
            // and again after it so any change that code makes to Items is saved too.
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");

            if (hasUserValueResolver)
            {
                sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Generates the check all click.
        /// </summary>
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
        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Gets the parameters from the method's name.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // With drag and drop off, no method gets parameters.
            if (!this.AllowDragAndDrop)
                return null;

            // The drop event receives the visible and key grid variables in grid order, for example
            // "&Code, &Name". Key variables not shown in the selected grid are also passed.
            if (method.InternalId == "SelectedGridDrop")
                return string.Join(", ", (from v in this.ChildGridNode.GridVariables
                                          where v.ShouldShowInSelectedGrid() || v.IsSelectedKey()
                                          select "&" + v.InternalName).ToArray());

            return null;
        }

        // Returns false for every method this node defines, whatever its kind.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #region Class code

        // Order matters. The deprecated check-all title comes first. Items is restored from
        // XMLItems, and Reload is set to True so the next selected-grid Load rebuilds its rows
        // from the collection instead of reloading existing lines. XMLItems, which is placed on
        // the form, is then hidden.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            this.AppendDeprecatedSelectedGridCheckallCode(sb);
            sb.AppendLine();

            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");

            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
        }

        // Runs only when the root asks for the deprecated multirow logic. It sets the checkbox
        // column's title format to 1 and its title to an HTML checkbox. For the control name "X",
        // the generated expression concatenates to <input name="allbox" type="checkbox"
        // onClick="checkallgrid(event,'X');" class="" >.
        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
            {
                string controlName = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
                sb.AppendLine("&" + controlName + ".TitleFormat = 1");
                sb.AppendLine("&" + controlName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + controlName + "'\" +  !');\" class=\"\" >'");
            }
        }
        #endregion

        // An iterator, so the SDT lookup and the collection check, including the exception, happen
        // when enumeration starts, not when the method is called. A null VariablesPart yields
        // nothing. Each FormVariable is paired with the id used in the class's VariableDef
        // attributes, which supply its final name.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (varParts == null)
                yield break;

            SDT sdtObj = this.SDT.GetKBObject(varParts.Model) as SDT;

            if (sdtObj == null || !sdtObj.SDTStructure.Root.IsCollection)
            {
                throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
            }

            Variable var;

            var = new Variable(varParts);
            CommonHelpers.DefineVariableOnSDTOrBC(var, sdtObj);
            yield return new FormVariable(var, "Items");

            var = new Variable(varParts);
            // The Item variable is typed on the SDT level named after the SDT plus "Item": an SDT
            // named "Customers" gives the level "CustomersItem".
            CommonHelpers.DefineVariableOnSDTOrBCLevel(var, sdtObj, sdtObj.Name + "Item");
            yield return new FormVariable(var, "Item");

            var = new Variable(varParts);
            // XMLItems is long text because it holds the whole serialized collection; the flags
            // are booleans and the position counter is an integer.
            var.Type = eDBType.LONGVARCHAR;
            yield return new FormVariable(var, "XMLItems");

            var = new Variable(varParts);
            var.Type = eDBType.BOOLEAN;
            yield return new FormVariable(var, "SelectedGrid_Reload");

            var = new Variable(varParts);
            var.Type = eDBType.BOOLEAN;
            yield return new FormVariable(var, "SelectedGrid_MultiRowItemSelected");

            var = new Variable(varParts);
            var.Type = eDBType.INT;
            yield return new FormVariable(var, "SelectedGrid_LoadCount");

            // SelectedCheckAll is declared only with new check-all, the same condition under which
            // the form places it and the generated events read it.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                var = new Variable(varParts);
                var.Type = eDBType.BOOLEAN;
                yield return new FormVariable(var, "SelectedCheckAll");
            }
        }

        #endregion

        // Reports every problem it meets as an OutputError on this node or its grid, and returns
        // false when any is found. Two paths stop early: a missing grid, and the first SDT name
        // that no leaf item matches.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool bRes = true;

            // Without a grid nothing else can be checked, since every later test walks its
            // variables, so validation stops here with this single error.
            if (this.ChildGridNode == null)
            {
                output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            SDT sdtObj = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

            if (sdtObj == null || !sdtObj.SDTStructure.Root.IsCollection)
            {
                output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
                bRes = false;
            }

            // Check if grid contains a key
            bool hasKey = false;
            bool hasVisible = false;

            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                // The flags accumulate over all variables with |=; one variable that is both a key
                // and shown satisfies both checks.
                hasKey |= varNode.IsSelectedKey();
                hasVisible |= varNode.ShouldShowInSelectedGrid();
            }

            if (!hasKey)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                bRes = false;
            }

            if (!hasVisible)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                bRes = false;
            }

            // The name match runs only when the SDT resolved, even if it failed the collection
            // check above.
            if (sdtObj != null)
            {
                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                    {
                        string varName = varNode.GetEffectiveVariableName();
                        bool bNamed = false;
                        // Only leaf items directly under the SDT root are searched, and names are
                        // compared with string.Equals, which is ordinal and case-sensitive.
                        // Example: grid variables Code (key) and Name (shown) against root items
                        // Code and Description report an error for Name.
                        foreach (var structureItem in sdtObj.SDTStructure.Root.Items)
                        {
                            if (!(structureItem).IsLeafItem)
                                continue;

                            SDTItem sdtItem = structureItem as SDTItem;
                            if (sdtItem == null)
                                continue;

                            if (string.Equals(sdtItem.Name, varName))
                            {
                                bNamed = true;
                                break;	// found it?
                            }
                        }
                        if (!bNamed)
                        {
                            output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, varName), MessageLevel.Error, new FormDesignerPosition(this)));
                            // Validation stops at the first unmatched name, so at most one such
                            // error is reported per run, alongside any errors already added.
                            return false;
                        }

                    }
                }
            }

            return bRes;
        }

        public string[][] GetRowsCells()
        {
            // One row with three captions, in the same left-to-right order as the cells both form
            // builders emit: original grid, selector buttons, selected grid.
            return new string[][]
            {
                //Row
                new string[] { "Original Grid",
                    "Selector Buttons",
                    "Selected Grid"}
            };
        }

        #region IBaseDesignerNode Members

        /// <summary>
        /// Gets the help page id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19930;
        }

        #endregion
    }
}
