/*
 * Builds a designer node that pairs a source grid with a second grid of selected items, and
 * generates both the form markup and the event code that moves rows between the two grids. The
 * selection is kept in the Items collection, which is typed by the node's SDT, and is carried
 * between requests as XML in the XMLItems variable. The generated Add, Remove and drop events each
 * rebuild Items from XMLItems first and write it back with ToXml before they finish. Markup comes
 * from one of two paths: GetWebForm builds plain tables and GetAbstractWebForm builds a responsive
 * layout, and both need a child grid node. The generators look up the controls, variables and
 * events declared in the attributes through the Get...FromId helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each definition below is the id that the generator methods pass to
    // GetControlNameFromId, GetVariableNameFromId or GetEventNameFromId. The Control or Parameters
    // text, with {InternalName} in it, gives the name that id stands for on this node.
    [NodeDefinition("MultipleSelection",
                false,
                "LanviRa.Resources.Icons, WebPanel",
                typeof(LanviRa.Resources.Icons), InternalNameVisible=true, ChildrenOrdered=false)]
    [VariableDefAttribute("Items", VisibilityType = VariableVisibilityType_Enum.Private, Control = "{InternalName}Items", AutomaticSuffixResolution = true)]
    [VariableDefAttribute("Item", VisibilityType = VariableVisibilityType_Enum.Private, Control = "{InternalName}Item", AutomaticSuffixResolution = true)]
    [ControlDefAttribute("SelectedItemsResponsiveTable", ControlType = ControlType_Enum.Table, VisibilityType = ControlVisibilityType_Enum.Private, Control = "SelectedItemsResponsiveTable_{InternalName}", AutomaticSuffixResolution = true)]
    [ControlDefAttribute("TableGridContainerMultipleSelection", ControlType = ControlType_Enum.Table, VisibilityType = ControlVisibilityType_Enum.Private, Control = "TableGridContainerMultipleSelection_{InternalName}", AutomaticSuffixResolution = true)]
    [ControlDefAttribute("SelectedItemsResponsiveTableContainer", ControlType = ControlType_Enum.Table, VisibilityType = ControlVisibilityType_Enum.Private, Control = "SelectedItemsResponsiveTableContainer_{InternalName}", AutomaticSuffixResolution = true)]
    [ControlDefAttribute("MultipleSelectionActionsContainerResponsiveTable", ControlType = ControlType_Enum.Table, VisibilityType = ControlVisibilityType_Enum.Private, Control = "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", AutomaticSuffixResolution = true)]
    [ControlDefAttribute("MainMultipleSelectionResponsiveTable", ControlType = ControlType_Enum.Table, VisibilityType = ControlVisibilityType_Enum.Private, Control = "MainMultipleSelectionResponsiveTable_{InternalName}", AutomaticSuffixResolution = true)]
    [ControlDefAttribute("AddItem",
        ControlType = ControlType_Enum.Image,
        VisibilityType = ControlVisibilityType_Enum.Private,
        Control = "{InternalName}_Remove", AutomaticSuffixResolution = true)]
    [ControlDefAttribute("RemoveItem",
       ControlType = ControlType_Enum.Image,
       VisibilityType = ControlVisibilityType_Enum.Private,
       Control = "{InternalName}_Add", AutomaticSuffixResolution = true)]
    [ControlDefAttribute("SelectedItemsMainTable",
        ControlType = ControlType_Enum.Table,
        VisibilityType = ControlVisibilityType_Enum.Private,
        Control = "SelectedUItemsMainTable_{InternalName}", AutomaticSuffixResolution = true)]
    [ControlDefAttribute("GridSelectedItems",
        ControlType = ControlType_Enum.Grid,
        VisibilityType = ControlVisibilityType_Enum.Private,
        Control = "SelectedGrid_{InternalName}", AutomaticAssignationToImplicitVariable = false)]
    [VariableDefAttribute("XMLItems", VisibilityType = VariableVisibilityType_Enum.Private, Control = "XMLItems_{InternalName}")]
    [VariableDefAttribute("SelectedGrid_MultiRowItemSelected", VisibilityType = VariableVisibilityType_Enum.Private, Control = "SelectedGridMultiRowItemSelected_{InternalName}")]
    [VariableDefAttribute("SelectedCheckAll", VisibilityType = VariableVisibilityType_Enum.Private, Control = "SelectedCheckAll_{InternalName}")]
    [VariableDefAttribute("SelectedGrid_Reload", VisibilityType = VariableVisibilityType_Enum.Private, Control = "Reload_{InternalName}")]
    [VariableDefAttribute("SelectedGrid_LoadCount", VisibilityType = VariableVisibilityType_Enum.Private, Control = "SelectedGridLoadCount_{InternalName}")]
    [MethodDef("U_RemoveMultipleSelection", MethodType = MethodType_Enum.StringFunction, VisibilityType = MethodVisibilityType_Enum.Public, Parameters = "'U_RemoveMultipleSelection({InternalName})'", AutomaticSuffixResolution = false)]
    [MethodDef("SelectedClick", MethodType = MethodType_Enum.VariableAssignment, VisibilityType = MethodVisibilityType_Enum.Private, Parameters = "&SelectedGridMultiRowItemSelected_{InternalName}.Click", AutomaticSuffixResolution = true)]
    [MethodDef("CheckAll", MethodType = MethodType_Enum.VariableAssignment, VisibilityType = MethodVisibilityType_Enum.Private, Parameters = "&SelectedCheckAll_{InternalName}.Click", AutomaticSuffixResolution = true)]
    [MethodDef("SelectedGridDrop", MethodType = MethodType_Enum.VariableAssignment, VisibilityType = MethodVisibilityType_Enum.Private, Parameters = "SelectedGrid_{InternalName}.Drop", AutomaticSuffixResolution=true)]
    [MethodDef("Remove", MethodType = MethodType_Enum.VariableAssignment, Parameters = "'Remove({InternalName})'", VisibilityType = MethodVisibilityType_Enum.Private, AutomaticSuffixResolution = true)]
    [MethodDef("Add", MethodType = MethodType_Enum.VariableAssignment, Parameters = "'Add({InternalName})'", VisibilityType = MethodVisibilityType_Enum.Private, AutomaticSuffixResolution = true)]
    [MethodDef("IsInCollection", MethodType = MethodType_Enum.StringFunction, Parameters = "'IsInCollection({InternalName})'", VisibilityType = MethodVisibilityType_Enum.Private, AutomaticSuffixResolution = false)]
    [MethodDef("SelectedGridLoad", MethodType = MethodType_Enum.VariableAssignment, Parameters = "SelectedGrid_{InternalName}.Load", VisibilityType = MethodVisibilityType_Enum.Private, AutomaticSuffixResolution = false)]
    [MethodDef("LoadOtherColumns", MethodType = MethodType_Enum.StringFunction, Parameters = "'U_LoadSelectedGridRowVars({InternalName})'", VisibilityType = MethodVisibilityType_Enum.Public, AutomaticSuffixResolution = false)]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        /// <summary>
        /// Collection SDT that types the Items and Item variables. GetVariables throws, and
        /// InternalValidateData reports an error, when its root is not a collection. Every key or
        /// shown grid variable must also match the name of a leaf item of that root.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        /// <summary>
        /// Read only by GetSelectedGrid, the non-responsive path. IsVisibleProperty hides it for
        /// the GX12Angular generator.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(false), Category("Appearance")]
        public bool Scroll
        {
            get { return this.GetPropertyValue<bool>("Scroll"); }
            set { this.SetPropertyValue("Scroll", value); }
        }

        /// <summary>
        /// Becomes the scroll section's HEIGHT only when Scroll is on and the text is non-empty.
        /// The editor shows it only in that case and only outside GX12Angular.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [DefaultValue(""), Category("Appearance")]
        public string Height
        {
            get { return this.GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }

        /// <summary>
        /// Works like Height: it becomes the scroll section's WIDTH only when Scroll is on and the
        /// text is non-empty.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [DefaultValue(""), Category("Appearance")]
        public string Width
        {
            get { return this.GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        /// <summary>
        /// Class of the selected-items grid in both layouts, passed on as its ToString text.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Selected Grid Class"), DefaultValue("Grid_WorkWith"), Category("Appearance")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Image for the Add action. GetDefaultValue fills its default from
        /// WebPanelDesignerSettings, and both layouts write its EntityKey text into the image
        /// markup.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference AddImage
        {
            get { return this.GetPropertyValue<KBObjectReference>("AddImage"); }
            set { this.SetPropertyValue("AddImage", value); }
        }

        /// <summary>
        /// Image for the Remove action. Its default also comes from WebPanelDesignerSettings, and
        /// its EntityKey is written into the markup in the same way.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference RemoveImage
        {
            get { return this.GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { this.SetPropertyValue("RemoveImage", value); }
        }

        /// <summary>
        /// When true, the selected grid gets AllowDrag and AllowDrop, GetMethodParameters gives the
        /// drop event parameters, and GenerateSelectedGridDropMethod emits a body. When false, the
        /// last two return null. Its default comes from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return this.GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { this.SetPropertyValue("AllowDragAndDrop", value); }
        }

        /// <summary>
        /// Sizes for the outer responsive table in GetAbstractWebForm, the only place this property
        /// is applied. It is shown only for the GX12Angular generator.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }


        #region INodeGetPropertyHandler Members

        /// <summary>
        /// Get if a node must be visible.
        /// </summary>
        /// <param name="propertyName">The name of the property or event that is asking.</param>
        /// <param name="propertyBag">The property bag to determine the visible value.</param>
        /// <returns>True if the node must be visible, False if it must be invisible.</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Scroll and ResponsiveSizes are shown for opposite generators, and Height and Width
            // also need Scroll to be set. A property name without a case here throws, so every
            // property that uses this resolver needs a case.
            switch (propertyName)
            {
                case "Scroll":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GX12Angular;

                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX12Angular;

                case "Height":
                case "Width":
                    // Scroll is read from the bag that was passed in, not through this node's own
                    // property.
                    if (propertyBag.GetPropertyValue<bool>("Scroll"))
                        return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GX12Angular;
                    else
                        return false;

                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion //INodeIsVisibleProperty Members

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Get a default value.
        /// </summary>
        /// <param name="propertyName">The name of the property or event that is asking.</param>
        /// <param name="propertyBag">The property bag to determine the default value.</param>
        /// <param name="value">The value to be returned.</param>
        /// <returns>True if the value was correctly feched and is not null.</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Three of the defaults copy the designer settings as they stand at the time of the
            // call. ResponsiveSizes is parsed from a fixed JSON literal. Each handled case returns
            // true, and an unhandled name throws instead of returning false.
            switch (propertyName)
            {
                case "AddImage":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.AddImage;
                        return true;
                    }

                case "ResponsiveSizes":
                    {
                        ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
                        // There are two scales. For sm, one row holds a first cell of width 50 and
                        // a second cell of width 8 and offset 0. For lg, the first cell has no
                        // settings and the second cell is the same as for sm.
                        value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                        return true;
                    }

                case "RemoveImage":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.RemoveImage;
                        return true;
                    }

                case "AllowDragAndDrop":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.AllowDragAndDrop;
                        return true;
                    }

                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion //INodeGetDefaultValueProperty Members

        /// <summary>
        /// Method that returns the list of node Types naturally supported as children
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // A grid type is offered only while there is no BaseGridNode child, and AttributesNode
            // likewise, so this list lets the node hold at most one of each.
            if (this.GetChildByType<BaseGridNode>() == null)
            {
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(FreeStyleGridNode);
            }

            if (this.GetChildByType<AttributesNode>() == null)
                yield return typeof(AttributesNode);
        }

        #region IGetCommands Members

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The three grid-creation commands appear only while the node is empty. Once a grid
            // child exists, the data SDT command is offered instead. A node that holds only an
            // AttributesNode gets neither.
            if (this.Children.Count == 0)
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
            }

            if (this.GetChildByType<BaseGridNode>() != null)
                yield return new CommandGenerateDataSDT();
        }
        #endregion


        /// <summary>
        /// Builds a new dictionary on every call, so callers may change it freely. Sortable is
        /// always off for the selected grid, and drag and drop are added only when AllowDragAndDrop
        /// is set.
        /// </summary>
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

        private BaseGridNode ChildGridNode
        {
            // The grid child is found by type, whatever its position. Without one, the result is
            // null.
            get { return this.GetChildByType<BaseGridNode>(); }
        }

        #region IGenerator Members

        /// <summary>
        /// Lays out one table row with three cells: the source grid, then the Remove and Add
        /// images, then the selected grid. GetRowsCells labels the cells in the same order. Throws
        /// when there is no child grid.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder builder = new StringBuilder();

                builder.Append(WebForm.BeginTable(this.InternalName, string.Empty));
                builder.Append("<TR>");
                builder.Append("<TD valign=\"top\">");
                builder.Append(ChildGridNode.GetWebForm(webFormPart));
                builder.Append("</TD>");
                builder.Append("<TD>");

                Dictionary<string, object> properties = new Dictionary<string, object>();

                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                // alt is set only when a tooltip is configured. The tooltip text is also passed to
                // WebForm.Image as an argument of its own.
                if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    properties.Add("alt", settings.RemoveImageTooltip);
                }
                // The control name is built here as {InternalName}_Remove, and the image is wired
                // to the event that the Remove id resolves to.
                builder.Append(WebForm.Image(String.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));

                // A fresh dictionary is used so the Remove image's alt does not carry over to the
                // Add image when no Add tooltip is set.
                properties = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    properties.Add("alt", settings.AddImageToolTip);
                }
                builder.Append(WebForm.Image(String.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));

                builder.Append("</TD>");
                builder.Append("<TD valign=\"top\">");
                // XMLItems sits beside the selected grid. The generated events read and write it,
                // and AppendInitializationCode hides it at runtime.
                builder.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
                builder.Append(GetSelectedGrid(webFormPart));
                builder.Append("</TD>");
                builder.Append("</TR>");
                builder.Append(WebForm.EndTable());

                return builder.ToString();
            }
            else
                throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        /// <summary>
        /// Builds the selected-items grid for the non-responsive layout. It is wrapped in a
        /// section, optionally in the check-all table, and optionally followed by the attributes
        /// node. It relies on a child grid, which GetWebForm has already checked for.
        /// </summary>
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder builder = new StringBuilder();

            Dictionary<string, object> properties = this.GetPropertiesForSelectedGrid();
            Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
            string sectionId = string.Empty;

            // Example: with Scroll on, Width "300px" and an empty Height, only WIDTH is added and
            // the section id is Section_Scroll. With Scroll off, the section gets an empty id and
            // no properties.
            if (this.Scroll)
            {
                if (!String.IsNullOrEmpty(this.Width))
                    sectionProperties.Add("WIDTH", this.Width);
                if (!String.IsNullOrEmpty(this.Height))
                    sectionProperties.Add("HEIGHT", this.Height);
                sectionId = "Section_Scroll";
            }

            builder.Append(WebForm.BeginSection("", sectionId, sectionProperties));

            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // The check-all wrapper is opened here and closed after the grid under the same test.
            // ShouldGenerateNewCheckAll must give the same answer both times for the tags to stay
            // balanced.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                builder.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                builder.Append(WebForm.BeginTableRow());
                builder.Append(WebForm.BeginTableCell());
                builder.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                builder.Append(WebForm.EndTableCell());
                builder.Append(WebForm.BeginTableCell());
            }

            builder.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Uniform, _properties: properties));
            // The first column is the per-row selection checkbox. Remove and both check-all events
            // read it.
            builder.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

            // The grid-level dictionary has already been passed to BeginGrid. It is emptied and
            // reused for the column settings, which makes every data column read-only.
            properties.Clear();
            properties.Add("ColReadOnly", true);

            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                // Key columns are always added, so each row carries its key values for Remove and
                // the load loop. The fourth argument is ShouldShowInSelectedGrid, so a column that
                // is only a key is emitted with false.
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                    builder.Append(WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, varNode.ShouldShowInSelectedGrid(), _properties: properties));
            }

            builder.Append(WebForm.EndGrid());

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                builder.Append(WebForm.EndTableCell());
                builder.Append(WebForm.EndTableRow());
                builder.Append(WebForm.EndTable());
            }

            // The optional attributes node gets its own section below the grid, inside the outer
            // section.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                builder.Append(WebFormHelper.BeginSection());
                builder.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                builder.Append(WebFormHelper.EndSection());
            }

            // Closes the section opened by WebForm.BeginSection at the start of the method.
            builder.Append(WebFormHelper.EndSection());

            return builder.ToString();
        }

        #endregion //IGenerator Members

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Responsive counterpart of GetWebForm with the same three cells. The first is the
        /// top-aligned source grid, the second a nested table with the Remove image above the Add
        /// image, and the third a table holding XMLItems and the selected grid.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder builder = new StringBuilder();

                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                // The outer table is the only place ResponsiveSizes is applied. The nested tables
                // below pass null sizes.
                builder.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
                builder.Append(WebLayoutHelper.BeginTableRow());
                builder.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                builder.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
                builder.Append(WebLayoutHelper.EndTableCell());
                builder.Append(WebLayoutHelper.BeginTableCell());

                builder.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));

                builder.Append(WebLayoutHelper.BeginTableRow());

                Dictionary<string, object> properties = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    properties.Add("alt", settings.RemoveImageTooltip);
                    properties.Add("title", settings.RemoveImageTooltip);
                }

                // eventGX names the event the image fires. It is added even when no tooltip is
                // set, while alt and title appear only with a tooltip.
                properties.Add("eventGX", this.GetEventNameFromId("Remove"));

                builder.Append(WebLayoutHelper.BeginTableCell());
                builder.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage",
                    this.RemoveImage.EntityKey.ToString(), properties));
                builder.Append(WebLayoutHelper.EndTableCell());
                builder.Append(WebLayoutHelper.EndTableRow());

                builder.Append(WebLayoutHelper.BeginTableRow());

                properties = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    properties.Add("alt", settings.AddImageToolTip);
                    properties.Add("title", settings.AddImageToolTip);
                }

                properties.Add("eventGX", this.GetEventNameFromId("Add"));

                builder.Append(WebLayoutHelper.BeginTableCell());
                builder.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage",
                    this.AddImage.EntityKey.ToString(), properties));

                builder.Append(WebLayoutHelper.EndTableCell());

                builder.Append(WebLayoutHelper.EndTableRow());

                builder.Append(WebLayoutHelper.EndResponsiveTable());

                builder.Append(WebLayoutHelper.EndTableCell());

                builder.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

                builder.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
                builder.Append(WebLayoutHelper.BeginTableRow());
                builder.Append(WebLayoutHelper.BeginTableCell());

                builder.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
                builder.Append(WebLayoutHelper.EndTableCell());
                builder.Append(WebLayoutHelper.BeginTableCell());
                builder.Append(GetAbstractSelectedGrid(webFormPart, settings));
                builder.Append(WebLayoutHelper.EndTableCell());
                builder.Append(WebLayoutHelper.EndTableRow());
                builder.Append(WebLayoutHelper.EndTable());
                builder.Append(WebLayoutHelper.EndTableCell());

                builder.Append(WebLayoutHelper.EndTableRow());

                builder.Append(WebLayoutHelper.EndResponsiveTable());

                return builder.ToString();
            }
            else
                throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        /// <summary>
        /// Builds the responsive selected-items table. Its first row holds the grid, inside the
        /// check-all wrapper when that is in use, and a second row holds the attributes node when
        /// one exists. The settings come in from GetAbstractWebForm so they are not fetched a
        /// second time.
        /// </summary>
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder builder = new StringBuilder();

            Dictionary<string, object> properties = this.GetPropertiesForSelectedGrid();

            // Opens the container that the EndResponsiveTable call at the end of the method
            // closes.
            builder.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            builder.Append(WebLayout.BeginTableRow());
            builder.Append(WebLayout.BeginTableCell());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                builder.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                builder.Append(WebLayoutHelper.BeginTableRow());
                builder.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
                checkAllProperties["labelPosition"] = "None";

                builder.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));

                builder.Append(WebLayoutHelper.EndTableCell());
                builder.Append(WebLayoutHelper.BeginTableCell());
            }

            builder.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, properties));

            Dictionary<string, object> checkBoxProperties = new Dictionary<string, object>();
            checkBoxProperties["ColumnClass"] = "LanviRaGridColumn";
            // The selection checkbox column comes first, as it does in GetSelectedGrid.
            builder.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, checkBoxProperties));

            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    Dictionary<string, object> columnProperties;

                    // Columns for a VariableNode start from that variable's own grid properties,
                    // and other node types start empty. The four entries below are assigned
                    // afterwards, so they override any matching keys that came from the variable.
                    if (varNode is VariableNode)
                    {
                        columnProperties = ((VariableNode)varNode).GetPropertiesForGridVariable();
                    }
                    else
                    {
                        columnProperties = new Dictionary<string, object>();
                    }

                    columnProperties["ReturnOnClick"] = false;
                    columnProperties["ColReadOnly"] = true;
                    // The responsive classes come from the variable's four size flags and are
                    // joined with spaces into one class string.
                    columnProperties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
                    // Here visibility follows varNode.Visible, while GetSelectedGrid uses
                    // ShouldShowInSelectedGrid.
                    columnProperties["ColVisible"] = varNode.Visible;

                    builder.Append(WebLayout.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, null, columnProperties));
                }
            }

            builder.Append(WebLayout.EndSimpleGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                builder.Append(WebLayoutHelper.EndTableCell());
                builder.Append(WebLayoutHelper.EndTableRow());
                builder.Append(WebLayoutHelper.EndTable());
            }

            builder.Append(WebLayoutHelper.EndTableCell());
            builder.Append(WebLayoutHelper.EndTableRow());

            // The attributes node gets its own row and a nested responsive table with no sizes and
            // no class.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                builder.Append(WebLayoutHelper.BeginTableRow());
                builder.Append(WebLayoutHelper.BeginTableCell());
                builder.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
                builder.Append(WebLayoutHelper.BeginTableRow());
                builder.Append(WebLayoutHelper.BeginTableCell());
                builder.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
                builder.Append(WebLayoutHelper.EndTableCell());
                builder.Append(WebLayoutHelper.EndTableRow());
                builder.Append(WebLayoutHelper.EndResponsiveTable());
                builder.Append(WebLayoutHelper.EndTableCell());
                builder.Append(WebLayoutHelper.EndTableRow());
            }

            builder.Append(WebLayoutHelper.EndResponsiveTable());

            return builder.ToString();
        }

        #endregion

        #region Generate methods

        /// <summary>
        /// One implementer serves both user subroutines, U_AddMultipleSelection and
        /// U_RemoveMultipleSelection. It emits only a comment line, so the Do calls in the Add,
        /// drop and Remove events have a subroutine to call.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");

            return builder.ToString();
        }

        /// <summary>
        /// Body of the drop event on the selected grid. The parameters that GetMethodParameters
        /// declares arrive as &amp;InternalName variables and are copied into a new Item. The item
        /// is added only when IsInCollection finds no stored item with the same keys. Returns null
        /// when drag and drop is off, which matches the parameterless event.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (AllowDragAndDrop)
            {
                bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
                StringBuilder builder = new StringBuilder();

                // Items must be rebuilt from XMLItems before the membership check, because the
                // IsInCollection subroutine iterates &Items.
                builder.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
                builder.AppendLine("Do " + this.GetEventNameFromId("IsInCollection"));
                // InCollection is a variable of the root form element, not of this node, and the
                // IsInCollection subroutine called just above sets it.
                builder.AppendLine("If not &" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
                builder.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                        builder.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + "= &" + varNode.InternalName);
                }

                // Serializing straight after the Add, still inside the If, means XMLItems changes
                // only when an item was actually added.
                builder.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                builder.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
                builder.AppendLine("EndIf");
                // The source grid's ItemSelected flag is cleared whether or not the item was
                // added, and the user Add subroutine runs on every drop.
                builder.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
                builder.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));

                // With the new row selection, the child grid appends more code of its own to this
                // builder.
                if (ChildGridNode.ShouldGenerateNewRowSelection())
                    ChildGridNode.GenerateRemoveItemSubroutine(builder);

                // With smooth UX, both grids are refreshed explicitly after the change. The Add
                // and Remove events end the same way.
                if (hasSmoothUX)
                {
                    builder.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                    builder.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
                }

                return builder.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// Emits an empty body. The load loop calls this subroutine for each rebuilt row, after it
        /// copies the key and shown columns and before Load.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return String.Empty;
        }

        /// <summary>
        /// When SelectedGrid_Reload is False, the existing lines are loaded again unchanged.
        /// Otherwise the grid is rebuilt from Items, one row per item. AppendInitializationCode
        /// sets the flag to True.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder builder = new StringBuilder();

            if (ChildGridNode.ShouldGenerateNewCheckAll())
                builder.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");

            builder.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = False");
            builder.AppendLine("For Each line In " + this.GetControlNameFromId("GridSelectedItems"));
            builder.AppendLine("Load");
            builder.AppendLine("EndFor");
            builder.AppendLine("Else");
            // LoadCount counts 1, 2, and so on, and the loop exits once it passes Items.Count.
            // With 3 items, rows 1 to 3 load and the loop stops at 4. With no items it exits on
            // the first pass, leaving the grid empty.
            builder.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            builder.AppendLine("Do While True");
            builder.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");
            builder.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + this.GetVariableNameFromId("Items") + ".Count");
            builder.AppendLine("exit");
            builder.AppendLine("EndIf");

            // With the new check-all, each rebuilt row starts unchecked.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
                builder.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");

            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                // Each column variable takes the SDT field of the current item, addressed by the
                // grid variable's InternalName. Key and shown variables are the same set that
                // GetSelectedGrid turned into columns.
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                    builder.AppendLine("&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Items") + ".Item(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + varNode.InternalName);
            }

            builder.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
            builder.AppendLine("Load");
            builder.AppendLine("EndDo");
            builder.AppendLine("EndIf");

            return builder.ToString();
        }

        /// <summary>
        /// Sets the root form's InCollection to True when some stored item matches the source
        /// grid's current key values. It is used by the drop event.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder builder = new StringBuilder();

            // InCollection starts False, so a miss leaves it False, and so does an empty Items.
            builder.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = False");

            builder.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));

            // The current source values (GetEffectiveVariableName) are compared with each stored
            // item's fields (InternalName). Validation requires at least one key, so the joined
            // condition has at least one term. Example: keys A and B with the same effective names
            // give If &A = &Item.A and &B = &Item.B.
            var gridKeys = from v in ChildGridNode.GridVariables where v.IsSelectedKey() select "&" + v.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName;

            builder.AppendLine("If " + String.Join(" and ", gridKeys.ToArray()));
            builder.AppendLine();
            builder.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = True");
            // exit leaves the For at the first match.
            builder.AppendLine("exit");
            builder.AppendLine("EndIf");
            builder.AppendLine("EndFor");

            return builder.ToString();
        }

        /// <summary>
        /// For each checked line of the selected grid, finds the stored item whose keys equal that
        /// row's column variables and removes it by position. Afterwards it clears the checkbox
        /// variable, serializes Items, runs U_RemoveMultipleSelection and, with smooth UX,
        /// refreshes both grids.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            builder.AppendLine("For Each line in " + this.GetControlNameFromId("GridSelectedItems"));
            builder.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
            // LoadCount is reused to hold the position found. It is reset to 0 for each checked
            // line, and Remove runs only when a match has set it to a nonzero value, so a line
            // with no matching item removes nothing.
            builder.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            builder.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));

            // Unlike IsInCollection, the keys are read from the selected grid's column variables
            // (SelectedVariableName), because this comparison runs over lines of the selected
            // grid.
            var gridKeys = from v in ChildGridNode.GridVariables where v.IsSelectedKey() select "&" + v.SelectedVariableName + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName;

            builder.AppendLine("If " + String.Join(" and ", gridKeys.ToArray()));
            builder.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + this.GetVariableNameFromId("Items") + ".IndexOf(&" + this.GetVariableNameFromId("Item") + ")");
            builder.AppendLine("exit");
            builder.AppendLine("EndIf");
            builder.AppendLine("EndFor");

            builder.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
            builder.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Remove(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
            builder.AppendLine("EndIf");
            builder.AppendLine("EndIf");
            builder.AppendLine("EndFor");

            builder.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
            builder.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
            builder.AppendLine("Do " + this.GetEventNameFromId("U_RemoveMultipleSelection"));

            if (hasSmoothUX)
            {
                builder.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                builder.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Copies every selected row of the source grid into Items through the child grid's
        /// multirow iterator. The iterator is reset, the first row is fetched, and the loop runs
        /// while MultiRowHasNext is True, fetching the next row at the end of each pass.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");

            // The new row selection reads values from each variable's row selection variable, and
            // only for variables that generate one. Its scope code and its clearing code come from
            // BaseStandaloneAction, driven by the AddActionRowSelectionScope setting.
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(builder, ChildGridNode, settings.AddActionRowSelectionScope);
                builder.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                builder.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                builder.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                builder.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if ((varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey()) && varNode.GenerateRowSelectionVariable)
                        builder.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GridRowSelectionVariableName);
                }

                builder.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                builder.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                builder.AppendLine("EndDo");

                // The scope-driven clearing takes the place of the ItemSelected reset used by the
                // other branch.
                BaseStandaloneAction.AppendMainClearSelectedItems(builder, ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                // This branch reads the values from the grid variables themselves and clears
                // ItemSelected after the loop.
                builder.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                builder.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                builder.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                builder.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                        builder.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GetEffectiveVariableName());
                }

                builder.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                builder.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                builder.AppendLine("EndDo");
                builder.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
            }

            // Items is serialized before the user subroutine runs and again after it. XMLItems is
            // therefore current inside U_AddMultipleSelection and also keeps any change the
            // subroutine makes to Items.
            builder.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
            builder.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));
            builder.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");

            if (hasSmoothUX)
            {
                builder.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                builder.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return builder.ToString();
        }


        /// <summary>
        /// Copies the header check-all value into every selected-grid line where it differs.
        /// Returns null without the new check-all, and in that case GetVariables declares no
        /// SelectedCheckAll.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder builder = new StringBuilder();

                builder.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
                builder.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                builder.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
                builder.AppendLine("EndIf");

                builder.AppendLine("EndFor");

                return builder.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// Recomputes the header box from the rows: it starts True and turns False as soon as any
        /// line is unchecked. Example: three lines with two checked give False, and an empty grid
        /// leaves it True.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder builder = new StringBuilder();

                builder.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = True");
                builder.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
                builder.AppendLine("If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                builder.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
                builder.AppendLine("EndIf");
                builder.AppendLine("EndFor");

                return builder.ToString();
            }

            return null;
        }
        
        #endregion

        #region Methods checks

        /// <summary>
        /// Only the drop event takes parameters, and only when drag and drop is on. Every other
        /// method, and every method when drag and drop is off, gets null.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (!AllowDragAndDrop)
                return null;

            if (method.InternalId == "SelectedGridDrop")
            {
                // Columns shown in the selected grid and key columns become parameters, named by
                // InternalName. These must match the &InternalName reads in
                // GenerateSelectedGridDropMethod.
                return String.Join(", ", from v in ChildGridNode.GridVariables where v.ShouldShowInSelectedGrid() || v.IsSelectedKey() select "&" + v.InternalName);
            }

            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        #region Variables checks
        /// <summary>
        /// Emits start-up code. It first adds the optional deprecated header checkbox, then
        /// rebuilds Items from XMLItems, sets SelectedGrid_Reload so the load event rebuilds rows
        /// from Items, and hides XMLItems.
        /// </summary>
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendDeprecatedSelectedGridCheckallCode(sb);

            sb.AppendLine();
            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
        }

        /// <summary>
        /// Runs only when the root form asks for the deprecated multirow logic. It then sets the
        /// selection column's TitleFormat to 1 and makes its title an HTML checkbox that calls
        /// checkallgrid with the variable name.
        /// </summary>
        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            String selectedVarName;
            WebFormNode rootElement = FormDesignerPart.RootElement as WebFormNode;

            if (!rootElement.ShouldGenerateDeprecatedMultirowLogic())
                return;

            selectedVarName = (string)this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");

            sb.AppendLine("&" + selectedVarName + ".TitleFormat = 1");
            sb.AppendLine("&" + selectedVarName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + selectedVarName + "'\" +  !');\" class=\"\" >'");
        }

        /// <summary>
        /// Declares the variables named in the attributes. Because this is an iterator, the null
        /// check and the SDT exception take effect only when the sequence is enumerated. Items
        /// takes the collection SDT and Item takes its item level. The rest are XMLItems as long
        /// text, two booleans, a numeric counter, and SelectedCheckAll only with the new check-all.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (varPart == null)
                yield break;

            SDT structure = this.SDT.GetKBObject(varPart.Model) as SDT;

            if (structure == null || !structure.SDTStructure.Root.IsCollection)
            {
                throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
            }

            Variable variable = new Variable(varPart);
            CommonHelpers.DefineVariableOnSDTOrBC(variable, structure);
            yield return new FormVariable(variable, "Items");

            variable = new Variable(varPart);
            // The level name is the SDT name followed by Item. Example: an SDT named Customers
            // gives CustomersItem.
            CommonHelpers.DefineVariableOnSDTOrBCLevel(variable, structure, structure.Name + "Item");
            yield return new FormVariable(variable, "Item");

            yield return new FormVariable(new Variable(varPart) { Type = eDBType.LONGVARCHAR }, "XMLItems");
            yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "SelectedGrid_Reload");
            yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "SelectedGrid_MultiRowItemSelected");
            yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC }, "SelectedGrid_LoadCount");

            if (ChildGridNode.ShouldGenerateNewCheckAll())
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "SelectedCheckAll");
        }
        #endregion //IGenerator Methods

        /// <summary>
        /// Checks a node that has a child grid: the SDT root must be a collection, there must be at
        /// least one key and one shown variable, and each key or shown variable needs a matching
        /// SDT item. Without a child grid it reports a single error.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;

            if (ChildGridNode != null)
            {
                SDT structure = this.SDT.GetKBObject(FormDesignerPart.Model) as SDT;

                if (!structure.SDTStructure.Root.IsCollection)
                {
                    output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
                    isValid = false;
                }

                bool hasKey = false;
                bool hasVisibleVariable = false;

                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    // |= keeps each flag true once any variable has set it, so one key and one
                    // shown variable anywhere in the grid are enough.
                    hasKey |= varNode.IsSelectedKey();
                    hasVisibleVariable |= varNode.ShouldShowInSelectedGrid();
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

                // Each key or shown variable's effective name must equal, case-sensitively, the
                // name of a leaf item directly under the SDT root. Nested levels are not searched.
                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                    {
                        string variableName = varNode.GetEffectiveVariableName();
                        bool varIsInSDT = false;

                        foreach (ISDTStructureItem sdtItem in structure.SDTStructure.Root.Items)
                        {
                            if (sdtItem.IsLeafItem && sdtItem is SDTItem && string.Equals(((SDTItem)sdtItem).Name, variableName))
                            {
                                varIsInSDT = true;
                                break;
                            }
                        }

                        if (!varIsInSDT)
                        {
                            output.Add(new OutputError(String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new FormDesignerPosition(this)));
                            // Returns at the first name that is not found, so only that name is
                            // reported. Errors added earlier stay in output.
                            return false;
                        }
                    }
                }
            }
            else
            {
                output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// A single row of three captions, in the same left-to-right order as the cells built by
        /// GetWebForm and GetAbstractWebForm.
        /// </summary>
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
