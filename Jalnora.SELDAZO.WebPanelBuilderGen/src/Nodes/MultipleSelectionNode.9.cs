/*
 * Builds the multiple-selection area of a web panel. It has a source grid taken from the child
 * grid node, Remove and Add image buttons, and a grid of selected items, and it also generates the
 * event code and variables behind them. Selected rows are copied into the Items collection, which
 * is typed on the referenced SDT. That collection is serialized with ToXml into the XMLItems form
 * variable, and each Add, Drop and Remove subroutine reads it back with FromXml before changing
 * it. AppendInitializationCode must run first: it restores Items from XMLItems and sets the Reload
 * variable, so the selected grid's Load subroutine rebuilds its rows from the collection. Most
 * generators read ChildGridNode, so they need a grid child to be present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Declares every variable, control and method id that the GetVariableNameFromId,
    // GetControlNameFromId and GetEventNameFromId calls below ask for. Each entry has a name
    // pattern with an {InternalName} placeholder, so two of these nodes on one form get distinct
    // names. An id used in the code but missing from this list has no declaration here to resolve
    // against.
    [
        VariableDef("Items", VariableVisibilityType_Enum.Local, "{InternalName}Items", true),

        ControlDef("MultipleSelectionActionsContainerResponsiveTable",
            ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Opt,
            "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true),

        ControlDef("MainMultipleSelectionResponsiveTable",
            ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Opt,
            "MainMultipleSelectionResponsiveTable_{InternalName}", true),

        ControlDef("SelectedItemsResponsiveTableContainer",
            ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Opt,
            "SelectedItemsResponsiveTableContainer_{InternalName}", true),

        ControlDef("SelectedItemsResponsiveTable",
            ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Opt,
            "SelectedItemsResponsiveTable_{InternalName}", true),

        ControlDef("AddItem", ControlType_Enum.Image, ControlVisibilityType_Enum.Opt,
            "{InternalName}_Remove", true),
        ControlDef("GridSelectedItems", ControlType_Enum.Image, ControlVisibilityType_Enum.Opt,
            "SelectedGrid_{InternalName}", false),
        ControlDef("SelectedItemsMainTable", ControlType_Enum.ResponsiveTable,
            ControlVisibilityType_Enum.Opt, "SelectedUItemsMainTable_{InternalName}", true),
        ControlDef("RemoveItem", ControlType_Enum.Image, ControlVisibilityType_Enum.Opt,
            "{InternalName}_Add", true),
        MethodDef("IsInCollection", MethodType_Enum.Internal, MethodVisibilityType_Enum.Local,
            "'IsInCollection({InternalName})'", false),
        MethodDef("SelectedClick", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local,
            "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true),
        MethodDef("LoadOtherColumns", MethodType_Enum.Internal, MethodVisibilityType_Enum.Global,
            "'U_LoadSelectedGridRowVars({InternalName})'", false),
        VariableDef("XMLItems", VariableVisibilityType_Enum.Local, "XMLItems_{InternalName}", false),
        VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Local,
            "SelectedGridMultiRowItemSelected_{InternalName}", false),
        MethodDef("SelectedGridLoad", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local,
            "SelectedGrid_{InternalName}.Load", false),
        MethodDef("Add", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local,
            "'Add({InternalName})'", true),
        VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Local,
            "SelectedCheckAll_{InternalName}", false),
        VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Local, "Reload_{InternalName}", false),
        ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.ResponsiveTable,
            ControlVisibilityType_Enum.Opt, "TableGridContainerMultipleSelection_{InternalName}", true),
        MethodDef("CheckAll", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local,
            "&SelectedCheckAll_{InternalName}.Click", true),
        MethodDef("Remove", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local,
            "'Remove({InternalName})'", true),
        MethodDef("SelectedGridDrop", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local,
            "SelectedGrid_{InternalName}.Drop", true),

        NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
            InternalNameVisible = true, ChildrenOrdered = false),
        MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Internal, MethodVisibilityType_Enum.Global,
            "'U_RemoveMultipleSelection({InternalName})'", false),
        MethodDef("U_AddMultipleSelection", MethodType_Enum.Internal, MethodVisibilityType_Enum.Global,
            "'U_AddMultipleSelection({InternalName})'", false),
        VariableDef("Item", VariableVisibilityType_Enum.Local, "{InternalName}Item", true),
        VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Local,
            "SelectedGridLoadCount_{InternalName}", false)]
    public class MultipleSelectionNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IGetCommands, IWebFormGenerator,
        IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        // Must reference an SDT whose root is a collection. GetVariables throws and
        // InternalValidateData reports an error when it is not. Items is defined on this SDT, and
        // Item is defined on its level named after the SDT plus "Item".
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // IsVisibleProperty shows this property only when the root form's generator is not Grid.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Height and Width are shown only while Scroll is on and the generator is not Grid. Only
        // GetSelectedGrid reads them, as the WIDTH and HEIGHT of the scrolling section, and it
        // skips an empty value.
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        [BaseDesignerNodeVisibleResolver("Scroll")]
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // The class given to the selected-items grid by both BeginGrid in GetSelectedGrid and
        // BeginSimpleGrid in GetAbstractSelectedGrid.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Grid_WorkWith")]
        [Description("Selected Grid Class")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // The default comes from the form's WebPanelDesignerSettings through GetDefaultValue. Its
        // EntityKey becomes the Add image's source in both form generators, which dereference it
        // with no null check.
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public Jalnora.Architecture.Common.Objects.KBObjectReference AddImage
        {
            get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public Jalnora.Architecture.Common.Objects.KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // When true, the selected grid gets AllowDrag and AllowDrop, the Drop subroutine is
        // generated, and GetMethodParameters gives Drop its parameter list. When false,
        // GenerateSelectedGridDropMethod returns null.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Shown only under the Grid generator, and its default is built from fixed JSON in
        // GetDefaultValue. GetAbstractWebForm passes it to the outermost responsive table and to
        // no other table.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #region INodeIsVisibleProperty Members

        // Answers for Scroll, Height, Width and ResponsiveSizes and throws for any other name.
        // Every branch casts the root element to WebFormNode with "as" and reads it at once, so it
        // expects that root type.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Scroll")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Grid;
            }
            else if (propertyName == "Height" || propertyName == "Width")
            {
                // Scroll is read from the supplied property bag rather than from this node's own
                // property, so visibility follows the values held in that bag.
                return propertyBag.GetPropertyValue<bool>("Scroll")
                    && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Grid;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid;
            }
            else
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion INodeIsVisibleProperty Members

        #region INodeGetDefaultValue Members

        // Handles four property names. Both images and AllowDragAndDrop are copied from the form
        // part's WebPanelDesignerSettings, and ResponsiveSizes is parsed from a fixed string.
        // Every handled name returns true and any other name throws, so the method never returns
        // false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
        {
            WebPanelDesignerSettings formSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            if (propertyName == "AddImage")
            {
                value = formSettings.AddImage;
                return true;
            }
            else if (propertyName == "RemoveImage")
            {
                value = formSettings.RemoveImage;
                return true;
            }
            else if (propertyName == "AllowDragAndDrop")
            {
                value = formSettings.AllowDragAndDrop;
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
                // ResponsiveSizesConverter parses this JSON into two scale entries, sm and lg.
                // Each has a single row of two cell objects, and the second cell has the same
                // values at both scales.
                value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                return true;
            }
            else
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #endregion INodeGetDefaultValue Members

        // Grid types are offered only while no BaseGridNode child exists, and AttributesNode only
        // while none is present. With a LayoutGridNode already added, only AttributesNode is
        // offered; with both children present, nothing is offered.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (base.GetChildByType<BaseGridNode>() == null)
            {
                yield return typeof(GridNode);
                yield return typeof(LayoutGridNode);
                yield return typeof(FreeStyleGridNode);
            }
            if (base.GetChildByType<AttributesNode>() == null)
            {
                yield return typeof(AttributesNode);
            }
        }

        #region IGetCommands Members

        // The two conditions never hold together, because a node with no children cannot have a
        // grid child. With no children, the three grid-creation commands are returned. With a grid
        // child, only the data SDT command is returned. With only an AttributesNode, no command is
        // returned.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.Children.Count == 0)
            {
                CommandAddGridFromTransaction transactionCommand = new CommandAddGridFromTransaction();
                yield return transactionCommand;
                CommandAddGridFromDataProvider dpCommand = new CommandAddGridFromDataProvider();
                yield return dpCommand;
                CommandAddGridFromSDT sdtCommand = new CommandAddGridFromSDT();
                yield return sdtCommand;
            }
            if (base.GetChildByType<BaseGridNode>() != null)
            {
                CommandGenerateDataSDT dataSdtCommand = new CommandGenerateDataSDT();
                yield return dataSdtCommand;
            }
        }

        #endregion IGetCommands Members

        // Returns a new dictionary on each call. Sortable is always false, and the drag keys are
        // added only when AllowDragAndDrop is on. GetSelectedGrid clears and reuses the result, so
        // sharing one instance between calls would lose these keys.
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

        private BaseGridNode ChildGridNode
        {
            // This returns the grid child in any position. It is null when no child is a
            // BaseGridNode, for example when only an AttributesNode is present.
            get { return base.GetChildByType<BaseGridNode>(); }
        }

        #region IWebFormGenerator Members

        // Writes one table row with three cells: the child grid's own form, then the Remove and
        // Add images, then the hidden XMLItems variable followed by the selected grid. A missing
        // grid child raises WebPanelDesignerException, because every later step reads
        // ChildGridNode.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (base.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(InternalName, string.Empty));
                sb.Append("<TR>");
                sb.Append("<TD valign=\"top\">");
                sb.Append(ChildGridNode.GetWebForm(webFormPart));
                sb.Append("</TD>");
                sb.Append("<TD>");
                // "alt" is set only when a tooltip is configured. The tooltip itself is still
                // passed to Image, even when it is empty.
                Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
                    imageProperties.Add("alt", settings.RemoveImageTooltip);

                // The image name is formatted as InternalName plus "_Remove". Its source is
                // RemoveImage's EntityKey, and its event is the declared Remove subroutine.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Remove", InternalName),
                    "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"),
                    settings.RemoveImageTooltip, imageProperties));

                // A new dictionary keeps the Remove image's "alt" from being carried over to the
                // Add image.
                imageProperties = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(settings.AddImageToolTip))
                    imageProperties.Add("alt", settings.AddImageToolTip);

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Add", InternalName),
                    "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"),
                    settings.AddImageToolTip, imageProperties));
                sb.Append("</TD>");
                sb.Append("<TD valign=\"top\">");
                // XMLItems is placed on the form so the serialized selection is rendered with the
                // page. AppendInitializationCode then sets it to not visible.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
                sb.Append(this.GetSelectedGrid(webFormPart));
                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

                return sb.ToString();
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
            }
        }

        // Wraps the selected grid in a section, scrolling when Scroll is set. The grid can sit in
        // a table beside a check-all variable. It holds a checkbox column, then read-only key and
        // shown columns, and after it comes the AttributesNode's form when that child exists.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
            Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
            string anchor = string.Empty;

            // For example, Scroll on with Width "300px" and an empty Height gives section
            // properties {WIDTH: "300px"} and the anchor "Section_Scroll". With Scroll off, the
            // anchor and properties stay empty and Width and Height are ignored.
            if (this.Scroll)
            {
                if (!String.IsNullOrEmpty(this.Width))
                {
                    sectionProperties.Add("WIDTH", this.Width);
                }

                if (!String.IsNullOrEmpty(this.Height))
                {
                    sectionProperties.Add("HEIGHT", this.Height);
                }

                anchor = "Section_Scroll";
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("", anchor, sectionProperties));

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // The same local guards the opening tags here and the closing tags after EndGrid, so
            // the wrapper table stays balanced.
            bool autoGenerateCheckAll = ChildGridNode.ShouldGenerateNewCheckAll();
            if (autoGenerateCheckAll)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"),
                this.Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Evendistinctly, properties: properties));

            // The first column is the per-row checkbox variable that CheckAll, SelectedClick and
            // Remove read. It is given no description.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

            // BeginGrid has already returned its markup, so the dictionary is reused for the
            // columns. Its grid keys are dropped and only ColReadOnly remains for each column
            // below.
            properties.Clear();
            properties.Add("ColReadOnly", true);

            foreach (IGridVariableNode gridVarNode in this.ChildGridNode.GridVariables)
            {
                // A column is written for each node that is a selected key or is shown in the
                // selected grid. ShouldShowInSelectedGrid is passed as the fourth argument, so a
                // key-only column gets false there.
                if (gridVarNode.IsSelectedKey() || gridVarNode.ShouldShowInSelectedGrid())
                {
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(gridVarNode.SelectedVariableName,
                        "Attribute_Grid", gridVarNode.Description, gridVarNode.ShouldShowInSelectedGrid(), null, properties));
                }
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

            if (autoGenerateCheckAll)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }

            // The attributes form goes in its own section inside the outer one, after the grid and
            // any check-all table.
            AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
            if (attributesNode != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(attributesNode.GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }

            sb.Append(WebFormHelper.EndSection());
            return sb.ToString();
        }
        #endregion IWebFormGenerator Members

        #region IAbstractWebForm

        // Writes the responsive-layout form as one row of three cells. The first holds the child
        // grid's abstract form, aligned to the top. The second holds a nested table with Remove in
        // the upper row and Add in the lower. The third holds XMLItems and the selected grid. It
        // throws like GetWebForm when no grid child exists.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (base.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                //Main multiple selection table
                sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell(verticalAlign: "top"));

                sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());

                //Actions table
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null,
                    this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                // Unlike GetWebForm, the tooltip sets both "alt" and "title". The event name goes
                // in as the "eventGX" property, which is always added, rather than as an Image
                // argument.
                Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    imageProperties.Add("alt", settings.RemoveImageTooltip);
                    imageProperties.Add("title", settings.RemoveImageTooltip);
                }
                imageProperties.Add("eventGX", this.GetEventNameFromId("Remove"));

                // The control name comes from the declared RemoveItem id, not from a formatted
                // string as in GetWebForm.
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"),
                    "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), imageProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                imageProperties = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    imageProperties.Add("alt", settings.AddImageToolTip);
                    imageProperties.Add("title", settings.AddImageToolTip);
                }
                imageProperties.Add("eventGX", this.GetEventNameFromId("Add"));

                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"),
                    "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), imageProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());
                sb.Append(WebLayoutHelper.EndTableCell());

                //Selected items Table
                sb.Append(WebLayoutHelper.BeginTableCell(verticalAlign: "top"));
                // This table puts XMLItems in the first cell and the selected-grid block in the
                // second, both in one row.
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

        // Returns a responsive table. Its first row holds the optional check-all table wrapped
        // around a simple grid. A second row, holding the AttributesNode's form in a nested
        // responsive table, is added only when that child exists. The caller supplies the settings
        // so they are read once per form.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> properties = GetPropertiesForSelectedGrid();

            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null,
                this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

            bool autoGenerateCheckAll = ChildGridNode.ShouldGenerateNewCheckAll();
            if (autoGenerateCheckAll)
            {
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"),
                    settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                // The check-all variable is written with labelPosition "None".
                Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
                checkAllProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
            }

            sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, properties));

            // The checkbox column gets a fixed column class and the "CheckBoxInGrid" class, and no
            // description.
            Dictionary<string, object> simpleGridVarProperties = new Dictionary<string, object>();
            simpleGridVarProperties["ColumnClass"] = "LanviRaGridColumn";
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", properties: simpleGridVarProperties));

            foreach (IGridVariableNode gridVarNode in this.ChildGridNode.GridVariables)
            {
                if (gridVarNode.IsSelectedKey() || gridVarNode.ShouldShowInSelectedGrid())
                {
                    // A VariableNode supplies its own grid-variable properties, while any other
                    // IGridVariableNode starts empty. The assignments after this then set
                    // ReturnOnClick to false and ColReadOnly to true, whatever the node supplied.
                    Dictionary<string, object> variableProperties = new Dictionary<string, object>();
                    if (gridVarNode is VariableNode)
                    {
                        variableProperties = ((VariableNode)gridVarNode).GetPropertiesForGridVariable();
                    }
                    variableProperties["ReturnOnClick"] = false;
                    variableProperties["ColReadOnly"] = true;

                    bool showInExtraSmall, showInSmall, showInMedium, showInLarge;
                    showInExtraSmall = gridVarNode.ShowInExtraSmall;
                    showInSmall = gridVarNode.ShowInSmall;
                    showInMedium = gridVarNode.ShowInMedium;
                    showInLarge = gridVarNode.ShowInLarge;
                    // The four breakpoint flags of the node are turned into class names by
                    // WebLayoutHelper and joined with single spaces. If the helper returned two
                    // names, ColumnClass would hold both, separated by one space.
                    variableProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false,
                        showInExtraSmall,
                        showInSmall,
                        showInMedium,
                        showInLarge).ToArray());
                    // ColVisible follows the node's Visible flag, not ShouldShowInSelectedGrid, so
                    // a column written only because it is a key still takes the node's Visible.
                    variableProperties["ColVisible"] = gridVarNode.Visible;

                    sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(gridVarNode.SelectedVariableName,
                        "Attribute_Grid", gridVarNode.Description, properties: variableProperties));
                }
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

            if (autoGenerateCheckAll)
            {
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            // Ends the row that holds the grid, so the attributes row below, when present, is a
            // second row of the same container.
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
            if (attributesNode != null)
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(attributesNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            sb.Append(WebLayoutHelper.EndResponsiveTable());

            return sb.ToString();
        }

        #endregion IAbstractWebForm

        #region IMethodsGenerator Members

        // Both hook methods get the same body, a single comment line, which the user can edit in
        // the generated event code. Add and Drop call U_AddMultipleSelection after changing Items,
        // and Remove calls U_RemoveMultipleSelection.
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");

            return sb.ToString();
        }

        // Returns null when drag and drop is off. Otherwise it writes code that restores Items and
        // runs IsInCollection. When the dropped row is not yet in the collection, it fills a new
        // Item from the variables named by each node's InternalName, adds it, and serializes the
        // collection. It then clears the child grid's selection flag and calls the add hook.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (!this.AllowDragAndDrop)
                return null;

            bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            BaseDesignerNode rootNode = (BaseDesignerNode)this.FormDesignerPart.RootElement;

            StringBuilder sb = new StringBuilder();
            // Items has to be restored before IsInCollection runs, because that subroutine loops
            // over Items.
            sb.AppendLine($"&{this.GetVariableNameFromId("Items")}.FromXml(&{this.GetVariableNameFromId("XMLItems")})");
            sb.AppendLine($"Do {this.GetEventNameFromId("IsInCollection")}");
            // InCollection is a variable of the root node, not of this node, and the
            // IsInCollection subroutine sets it.
            sb.AppendLine($"If not &{rootNode.GetVariableNameFromId("InCollection")}");
            sb.AppendLine($"&{this.GetVariableNameFromId("Item")} = new()");

            foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
            {
                if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                {
                    // The right-hand variables use each node's InternalName, which is the same
                    // list GetMethodParameters gives the Drop event, so the dropped row's values
                    // fill the item.
                    sb.AppendLine($"&{this.GetVariableNameFromId("Item")}.{varNode.InternalName}" +
                        $"= &{varNode.InternalName}");
                }
            }
            sb.AppendLine($"&{this.GetVariableNameFromId("Items")}.Add(&{this.GetVariableNameFromId("Item")})");
            sb.AppendLine($"&{this.GetVariableNameFromId("XMLItems")} = &{this.GetVariableNameFromId("Items")}.ToXml()");
            sb.AppendLine("EndIf");
            sb.AppendLine($"&{this.ChildGridNode.GetVariableNameFromId("ItemSelected")} = false");
            sb.AppendLine($"Do {this.GetEventNameFromId("U_AddMultipleSelection")}");

            // When the child grid uses the new row selection, it appends its own remove-item
            // subroutine code to this body.
            if (this.ChildGridNode.ShouldGenerateNewRowSelection())
            {
                this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
            }

            // On a form with smooth UX, both the source grid and the selected grid are refreshed
            // after the change.
            if (hasSmoothUX)
            {
                sb.AppendLine($"{this.ChildGridNode.GetControlNameFromId("Grid")}.Refresh()");
                sb.AppendLine($"{this.GetControlNameFromId("GridSelectedItems")}.Refresh()");
            }
            return sb.ToString();
        }

        // Returns an empty body for the hook that SelectedGridLoad calls before loading each
        // rebuilt row.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

        // The generated Load subroutine has two modes keyed on Reload. When Reload is false, it
        // loads every existing line of the selected grid again. When it is true, it rebuilds the
        // rows from Items by 1-based index. For example, 3 items give LoadCount 1, 2 and 3, each
        // loading a row, and the loop exits at 4; an empty collection exits on the first pass with
        // no rows.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();
            bool autoGenerateCheckAll = ChildGridNode.ShouldGenerateNewCheckAll();

            if (autoGenerateCheckAll)
            {
                // The header checkbox is cleared before the rows load, in both modes.
                sb.AppendLine($"&{this.GetVariableNameFromId("SelectedCheckAll")} = False");
            }

            sb.AppendLine($"If &{this.GetVariableNameFromId("SelectedGrid_Reload")} = False");
            sb.AppendLine($"For Each line In {this.GetControlNameFromId("GridSelectedItems")}");
            sb.AppendLine("Load");
            sb.AppendLine("EndFor");
            sb.AppendLine("Else");
            sb.AppendLine($"&{this.GetVariableNameFromId("SelectedGrid_LoadCount")} = 0");
            sb.AppendLine("Do While True");
            sb.AppendLine($"&{this.GetVariableNameFromId("SelectedGrid_LoadCount")} += 1");
            sb.AppendLine($"If &{this.GetVariableNameFromId("SelectedGrid_LoadCount")} > &{this.GetVariableNameFromId("Items")}.Count");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");

            if (autoGenerateCheckAll)
            {
                // Only the rebuild mode sets each new row's checkbox to false, and only when
                // check-all is generated.
                sb.AppendLine($"&{this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")} = False");
            }

            foreach (IGridVariableNode gridVarNode in this.ChildGridNode.GridVariables)
            {
                if (gridVarNode.IsSelectedKey() || gridVarNode.ShouldShowInSelectedGrid())
                {
                    // Each key or shown column is filled from the item's field of the same
                    // InternalName.
                    sb.AppendLine($"&{gridVarNode.SelectedVariableName} = &{this.GetVariableNameFromId("Items")}.Item(&{this.GetVariableNameFromId("SelectedGrid_LoadCount")}).{gridVarNode.InternalName}");
                }
            }

            // The LoadOtherColumns hook runs before Load, so code placed there can set the
            // remaining row variables first.
            sb.AppendLine($"Do {this.GetEventNameFromId("LoadOtherColumns")}");
            sb.AppendLine("Load");
            sb.AppendLine("EndDo");
            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // Writes a loop that sets the root's InCollection to True and exits at the first item
        // whose key fields all match. The key comparisons are joined with "and". For two key nodes
        // with effective and internal names A and B, the condition reads "If &A = &<item>.A and &B
        // = &<item>.B". The condition needs at least one selected-key node, and
        // InternalValidateData reports an error when there is none.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            BaseDesignerNode rootNode = (BaseDesignerNode)this.FormDesignerPart.RootElement;
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"&{rootNode.GetVariableNameFromId("InCollection")} = False");
            sb.AppendLine($"For &{this.GetVariableNameFromId("Item")} in &{this.GetVariableNameFromId("Items")}");
            var filters = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select((v) => $"&{v.GetEffectiveVariableName()} = &{this.GetVariableNameFromId("Item")}.{v.InternalName}").ToArray();
            sb.AppendLine("If " + String.Join(" and ", filters));
            sb.AppendLine();
            sb.AppendLine($"&{rootNode.GetVariableNameFromId("InCollection")} = True");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            return sb.ToString();
        }

        // Restores Items. For each checked line of the selected grid, it searches Items for the
        // item whose key fields equal the line's selected variables and removes it by index. After
        // the loop it clears the checkbox variable, serializes Items back to XMLItems, calls the
        // remove hook and refreshes under smooth UX.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"&{this.GetVariableNameFromId("Items")}.FromXml(&{this.GetVariableNameFromId("XMLItems")})");
            sb.AppendLine($"For Each line in {this.GetControlNameFromId("GridSelectedItems")}");
            sb.AppendLine($"If &{this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")} = True");
            // LoadCount is reused here as the index found, and is reset for each line so a line
            // with no match removes nothing. The generated code treats 0 as not found. For
            // example, with Items [X, Y, Z] and a checked line matching Y, IndexOf gives 2 and
            // Remove(2) leaves [X, Z]. The next checked line then searches the shorter collection.
            sb.AppendLine($"&{this.GetVariableNameFromId("SelectedGrid_LoadCount")} = 0");
            sb.AppendLine($"For &{this.GetVariableNameFromId("Item")} in &{this.GetVariableNameFromId("Items")}");

            // Keys are compared through SelectedVariableName, the selected grid's own columns,
            // while IsInCollection compares the effective variable names.
            var filters = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(v => $"&{v.SelectedVariableName} = &{this.GetVariableNameFromId("Item")}.{v.InternalName}").ToArray();
            sb.AppendLine($"If {String.Join(" and ", filters)}");
            sb.AppendLine($"&{this.GetVariableNameFromId("SelectedGrid_LoadCount")} = &{this.GetVariableNameFromId("Items")}.IndexOf(&{this.GetVariableNameFromId("Item")})");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine($"If &{this.GetVariableNameFromId("SelectedGrid_LoadCount")} <> 0");
            sb.AppendLine($"&{this.GetVariableNameFromId("Items")}.Remove(&{this.GetVariableNameFromId("SelectedGrid_LoadCount")})");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine($"&{this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")} = false");
            sb.AppendLine($"&{this.GetVariableNameFromId("XMLItems")} = &{this.GetVariableNameFromId("Items")}.ToXml()");
            sb.AppendLine($"Do {this.GetEventNameFromId("U_RemoveMultipleSelection")}");

            if (hasSmoothUX)
            {
                sb.AppendLine($"{this.ChildGridNode.GetControlNameFromId("Grid")}.Refresh()");
                sb.AppendLine($"{this.GetControlNameFromId("GridSelectedItems")}.Refresh()");
            }

            return sb.ToString();
        }

        // Copies every row chosen in the child grid into Items and then serializes the collection.
        // When the child uses the new row selection, the scope code comes from the settings,
        // values are read from the row-selection variables, and the selection is cleared
        // afterwards. Otherwise values are read from each node's effective variable, and the
        // child's ItemSelected is set to False.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"&{this.GetVariableNameFromId("Items")}.FromXml(&{this.GetVariableNameFromId("XMLItems")})");

            if (this.ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);

                // The iterator is driven in a fixed order: Reset, one GetNext before the loop, a
                // test of MultiRowHasNext, then GetNext again at the end of each pass. Without the
                // call before the loop, the first test would see no current row.
                sb.AppendLine($"Do {this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator")}");
                sb.AppendLine($"Do {this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")}");
                sb.AppendLine($"Do While &{this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext")} = True");
                sb.AppendLine($"&{this.GetVariableNameFromId("Item")} = new()");

                foreach (IGridVariableNode gridVarNode in this.ChildGridNode.GridVariables)
                {
                    // In this branch, a node that generates no row-selection variable is skipped
                    // even when it is a key or shown.
                    if ((gridVarNode.ShouldShowInSelectedGrid() || gridVarNode.IsSelectedKey()) && gridVarNode.GenerateRowSelectionVariable)
                    {
                        sb.AppendLine($"&{this.GetVariableNameFromId("Item")}.{gridVarNode.InternalName} = &{gridVarNode.GridRowSelectionVariableName}");
                    }
                }

                // Add to Selected Items collection
                sb.AppendLine($"&{this.GetVariableNameFromId("Items")}.Add(&{this.GetVariableNameFromId("Item")})");
                sb.AppendLine($"Do {this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")}");
                sb.AppendLine("EndDo");

                //Clear selection
                BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                sb.AppendLine($"Do {this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator")}");
                sb.AppendLine($"Do {this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")}");
                sb.AppendLine($"Do While &{this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext")} = True");
                sb.AppendLine($"&{this.GetVariableNameFromId("Item")} = new()");

                //set Selected columns
                foreach (IGridVariableNode gridVarNode in this.ChildGridNode.GridVariables)
                {
                    if (gridVarNode.ShouldShowInSelectedGrid() || gridVarNode.IsSelectedKey())
                    {
                        sb.AppendLine($"&{this.GetVariableNameFromId("Item")}.{gridVarNode.InternalName} = &{gridVarNode.GetEffectiveVariableName()}");
                    }
                }

                // Add to Selected Items collection
                sb.AppendLine($"&{this.GetVariableNameFromId("Items")}.Add(&{this.GetVariableNameFromId("Item")})");
                sb.AppendLine($"Do {this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")}");
                sb.AppendLine("EndDo");
                sb.AppendLine($"&{this.ChildGridNode.GetVariableNameFromId("ItemSelected")} = False");
            }

            // XMLItems is written once before the add hook and again after it, so a change the
            // hook makes to Items also reaches the form variable.
            sb.AppendLine($"&{this.GetVariableNameFromId("XMLItems")} = &{this.GetVariableNameFromId("Items")}.ToXml()");
            sb.AppendLine($"Do {this.GetEventNameFromId("U_AddMultipleSelection")}");
            sb.AppendLine($"&{this.GetVariableNameFromId("XMLItems")} = &{this.GetVariableNameFromId("Items")}.ToXml()");

            if (hasSmoothUX)
            {
                sb.AppendLine($"{this.ChildGridNode.GetControlNameFromId("Grid")}.Refresh()");
                sb.AppendLine($"{this.GetControlNameFromId("GridSelectedItems")}.Refresh()");
            }
            return sb.ToString();
        }

        // Returns null unless the child grid generates the new check-all. The generated loop sets
        // each line's checkbox to the header value, assigning only where the two differ.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"For Each Line in {this.GetControlNameFromId("GridSelectedItems")}");
                sb.AppendLine($"If &{this.GetVariableNameFromId("SelectedCheckAll")} <> &{this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")}");
                sb.AppendLine($"&{this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")} = &{this.GetVariableNameFromId("SelectedCheckAll")} ");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");

                return sb.ToString();
            }
            return null;
        }

        // The generated code recomputes the header checkbox: it starts True and becomes False when
        // any line is unchecked. Three lines with one unchecked give False, and an empty grid
        // gives True.
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"&{this.GetVariableNameFromId("SelectedCheckAll")} = True");
                sb.AppendLine($"For Each Line in {this.GetControlNameFromId("GridSelectedItems")}");
                sb.AppendLine($"If not &{this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")}");
                sb.AppendLine($"&{this.GetVariableNameFromId("SelectedCheckAll")} = False");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");

                return sb.ToString();
            }
            return null;
        }

        // Only the Drop event gets parameters, and only with drag and drop on. They are the key
        // and shown nodes in GridVariables order; every other case returns null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (this.AllowDragAndDrop)
            {
                if (method.InternalId == "SelectedGridDrop")
                {
                    // Drop parameters are the key variables and the variables shown in the selected
                    // grid, in GridVariables order, and they are joined as "&A, &B".
                    return String.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select((v) => $"&{v.InternalName}"));
                }
            }
            return null;
        }

        // Always false, for every method.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion IMethodsGenerator Members

        // Writes, in order: the deprecated check-all header when it applies, a blank line, the
        // restore of Items from XMLItems, Reload set to True, and XMLItems hidden. Reload set to
        // True is what sends the later SelectedGridLoad into its rebuild mode.
        internal void AppendInitializationCode(System.Text.StringBuilder sb)
        {
            AppendDeprecatedSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine($"&{this.GetVariableNameFromId("Items")}.FromXml(&{this.GetVariableNameFromId("XMLItems")})");
            sb.AppendLine($"&{this.GetVariableNameFromId("SelectedGrid_Reload")} = True");
            sb.AppendLine($"&{this.GetVariableNameFromId("XMLItems")}.Visible = False");
        }

        // Writes nothing unless the root form asks for the deprecated multirow logic. When it
        // does, the checkbox variable's title format is set to 1 and its title to an HTML
        // checkbox.
        public void AppendDeprecatedSelectedGridCheckallCode(System.Text.StringBuilder sb)
        {
            if (!(this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
                return;

            string controlVariableName = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");

            sb.AppendLine($"&{controlVariableName}.TitleFormat = 1");
            // The generated title passes the checkbox variable's own name, in single quotes, as
            // the argument of the checkallgrid handler.
            sb.AppendLine($"&{controlVariableName}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{controlVariableName}'\" +  !');\" class=\"\" >'");
        }

        #region IVariablesGenerator Members

        // Yields nothing for a null part. Because this is an iterator, the SDT check and its
        // exception happen when the sequence is enumerated, not when the method is called. The SDT
        // must resolve to a collection; after that come the collection, item, XML and state
        // variables, with SelectedCheckAll added only when the child grid generates the new
        // check-all.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (varPart == null)
                yield break;

            SDT sdt = this.SDT.GetKBObject(varPart.Model) as SDT;

            if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);

            Variable var = new Variable(varPart);
            CommonHelpers.DefineVariableOnSDTOrBC(var, sdt);
            yield return new FormVariable(var, "Items");

            var = new Variable(varPart);
            // The item variable is defined on the SDT level whose name is the SDT name plus
            // "Item". An SDT named Product gives the level "ProductItem".
            CommonHelpers.DefineVariableOnSDTOrBCLevel(var, sdt, sdt.Name + "Item");
            yield return new FormVariable(var, "Item");

            // XMLItems is a VARCHAR because it holds the ToXml form of Items between requests.
            var = new Variable(varPart);
            var.Type = eDBType.VARCHAR;
            yield return new FormVariable(var, "XMLItems");

            var = new Variable(varPart);
            var.Type = eDBType.BOOLEAN;
            yield return new FormVariable(var, "SelectedGrid_Reload");

            var = new Variable(varPart);
            var.Type = eDBType.BOOLEAN;
            yield return new FormVariable(var, "SelectedGrid_MultiRowItemSelected");

            var = new Variable(varPart);
            var.Type = eDBType.INT;
            yield return new FormVariable(var, "SelectedGrid_LoadCount");

            // This reads ChildGridNode, so enumerating the full sequence needs a grid child.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                var = new Variable(varPart);
                var.Type = eDBType.BOOLEAN;
                yield return new FormVariable(var, "SelectedCheckAll");
            }
        }

        #endregion IVariablesGenerator Members

        #region IValidate Members

        // With no grid child, it reports one error and returns false without other checks.
        // Otherwise it gathers errors for a missing or non-collection SDT, for no key column and
        // for no shown column, then checks every key or shown column against the SDT. The first
        // column not found there returns false at once, so at most one such mismatch is reported.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            bool ok = true;
            if (this.ChildGridNode == null)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(
                        LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound,
                        Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
                ok = false;
            }
            else
            {
                SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

                // A missing SDT or a root that is not a collection is reported, and the remaining
                // checks still run.
                if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(
                        LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection,
                        Jalnora.Common.Diagnostics.MessageLevel.Error,
                        new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
                    ok = false;
                }

                //Must have key
                bool hasSelectedKey = false;
                bool hasSelectedVisible = false;

                foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
                {
                    // The flags are combined with |= over every node with no early exit, so a
                    // single key node anywhere is enough.
                    hasSelectedKey |= var.IsSelectedKey();
                    hasSelectedVisible |= var.ShouldShowInSelectedGrid();
                }

                if (!hasSelectedKey)
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(
                        LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey,
                        Jalnora.Common.Diagnostics.MessageLevel.Error,
                        new FormDesignerPosition(this.ChildGridNode)));
                    ok = false;
                }

                if (!hasSelectedVisible)
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(
                        LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable,
                        Jalnora.Common.Diagnostics.MessageLevel.Error,
                        new FormDesignerPosition(this.ChildGridNode)));
                    ok = false;
                }

                foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
                {
                    // The match check is skipped when the SDT did not resolve, since that case has
                    // already been reported above.
                    if (sdt != null && (var.IsSelectedKey() || var.ShouldShowInSelectedGrid()))
                    {
                        string sdtVariableName = var.GetEffectiveVariableName();
                        bool found = false;
                        foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
                        {
                            // Only direct leaf SDTItems of the root are searched, and
                            // string.Equals compares ordinally with case. An effective name
                            // "customerId" does not match an SDT item named "CustomerId".
                            if (item.IsLeafItem && item is SDTItem && string.Equals(((SDTItem)item).Name, sdtVariableName))
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            output.Add(new Jalnora.Common.Diagnostics.OutputError(
                                String.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, sdtVariableName),
                                Jalnora.Common.Diagnostics.MessageLevel.Error,
                                new FormDesignerPosition(this)));
                            return false;
                        }
                    }
                }
            }

            return ok;
        }

        // Returns one row of three captions, in the same left-to-right order as the three cells
        // both form generators write.
        public string[][] GetRowsCells()
        {
            return new string[][]
            {
                new string[] { "Original Grid", "Selector Buttons", "Selected Grid" }
            };
        }
        #endregion IValidate Members

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 19930;
        }
    }
}
