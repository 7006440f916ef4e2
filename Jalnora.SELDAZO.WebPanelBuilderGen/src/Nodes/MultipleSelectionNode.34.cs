/*
 * Builds a web panel designer node that pairs a source grid with a second grid of chosen rows,
 * with Add and Remove image actions between them, and produces both the form markup and the event
 * code behind it. GetWebForm makes a classic table layout and GetAbstractWebForm a responsive one;
 * both need a grid child and throw without it. The chosen rows live in an SDT collection variable.
 * The generated Add, Remove and drop code restores it from an XML text variable and saves it back.
 * The selected grid's load event rebuilds its rows from the collection when the reload flag is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;

using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers.Visual;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers.SDT;
using Artech.Genexus.Common.Parts.SDT;

using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Helpers.WebPanel.GridEvents;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using WebLayout = Artech.Genexus.Common.Helpers.WebLayout;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids in these definitions ("Items", "XMLItems", "GridSelectedItems", "Add" and so on) are
    // what GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId look up in the
    // methods below. Each name template embeds {InternalName}, so two selection nodes on one panel
    // get separate names: for a node named Prod, "Items" becomes ProdItems and "XMLItems" becomes
    // XMLItems_Prod. Each BaseDesignerNodeMethodImplementer further down names one of these
    // MethodDef ids and supplies that event's body.
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.InternalWithID, "XMLItems_{InternalName}", false)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.InternalWithID, "Reload_{InternalName}", false)]
    [VariableDef("Items", VariableVisibilityType_Enum.InternalWithID, "{InternalName}Items", true)]
    [VariableDef("Item", VariableVisibilityType_Enum.InternalWithID, "{InternalName}Item", true)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.InternalWithID, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.InternalWithID, "SelectedGridLoadCount_{InternalName}", false)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.InternalWithID, "SelectedCheckAll_{InternalName}", false)]

    [ControlDef("GridSelectedItems", ControlType_Enum.Grid, ControlVisibilityType_Enum.InternalWithID, "SelectedGrid_{InternalName}", false)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalWithID, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalWithID, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalWithID, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalWithID, "SelectedUItemsMainTable_{InternalName}", true)]
    [ControlDef("AddItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.InternalWithID, "{InternalName}_Remove", true)]
    [ControlDef("RemoveItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.InternalWithID, "{InternalName}_Add", true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalWithID, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("TableGridContainerMultipleSelection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, ControlVisibilityType_Enum.InternalWithID, "TableGridContainerMultipleSelection_{InternalName}", true)]

    [MethodDef("SelectedGridDrop", MethodType_Enum.Main, Common.CodeParseHelper.MethodVisibilityType_Enum.InternalWithID, "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("U_AddMultipleSelection", MethodType_Enum.Sub, Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "'U_AddMultipleSelection({InternalName})'", false)]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Sub, Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "'U_RemoveMultipleSelection({InternalName})'", false)]
    [MethodDef("LoadOtherColumns", MethodType_Enum.Sub, Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "'U_LoadSelectedGridRowVars({InternalName})'", false)]

    [MethodDef("SelectedClick", MethodType_Enum.Main, Common.CodeParseHelper.MethodVisibilityType_Enum.InternalWithID, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
    [MethodDef("CheckAll", MethodType_Enum.Main, Common.CodeParseHelper.MethodVisibilityType_Enum.InternalWithID, "&SelectedCheckAll_{InternalName}.Click", true)]

    [MethodDef("SelectedGridLoad", MethodType_Enum.Main, Common.CodeParseHelper.MethodVisibilityType_Enum.InternalWithID, "SelectedGrid_{InternalName}.Load", false)]
    [MethodDef("IsInCollection", MethodType_Enum.Sub, Common.CodeParseHelper.MethodVisibilityType_Enum.InternalWithID, "'IsInCollection({InternalName})'", false)]
    [MethodDef("Add", MethodType_Enum.Main, Common.CodeParseHelper.MethodVisibilityType_Enum.InternalWithID, "'Add({InternalName})'", true)]
    [MethodDef("Remove", MethodType_Enum.Main, Common.CodeParseHelper.MethodVisibilityType_Enum.InternalWithID, "'Remove({InternalName})'", true)]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator , IGetRowsCells
    {
        // The referenced SDT supplies the type of the Items collection and of its Item element.
        // GetVariables throws and InternalValidateData reports an error when the SDT's root is not
        // a collection.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Scroll is shown only for the classic (non-Abstract) form generator. When it is set,
        // GetSelectedGrid wraps the selected grid in a "Section_Scroll" section, and Height and
        // Width become visible.
        [DefaultValue(false)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Validated as a measure and, with Scroll on, passed to the section as HEIGHT only when
        // non-empty; an empty value adds no HEIGHT entry at all.
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // Same rules as Height, but passed to the scroll section as its WIDTH entry.
        [DefaultValue("")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // The class given to the selected-items grid in both layouts, passed as Theme.ToString().
        [DefaultValue("Grid_WorkWith")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [Description("Selected Grid Class")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // When unset, GetDefaultValue fills this from the designer settings' AddImage. Its
        // EntityKey string becomes the image source of the Add action in both layouts.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        // When unset, GetDefaultValue fills this from the settings' RemoveImage. Its EntityKey
        // string is the image source of the Remove action in both layouts.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // Defaults from the designer settings. When true, the selected grid gets AllowDrag and
        // AllowDrop, the drop event body is generated, and GetMethodParameters supplies its
        // parameter list. When false, both the drop body and its parameters come back null.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Responsive cell sizes for the outer table of the Abstract layout. It is visible only
        // with that generator, and its default comes from GetDefaultValue.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver(nameof(BaseDesignerNode.OnAddOrRemoveNode))]
        public ResponsiveSizes ResponsiveSizes
        {
            get => GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes));
            set => SetPropertyValue(nameof(ResponsiveSizes), value);
        }

        // The root web form's generator decides which layout properties apply. Scroll, Height and
        // Width show only outside the Abstract generator, and Height and Width also need the bag's
        // Scroll to be true. ResponsiveSizes shows only with Abstract. Any other property name
        // throws, so a new property with a visible resolver needs its own case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Scroll":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
                case "Height":
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
                case "Width":
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
                case nameof(ResponsiveSizes):
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
            }
            throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        // Supplies defaults for the four properties that carry a default value resolver. The
        // images and drag-and-drop setting are read from the form part's designer settings, so new
        // nodes follow the panel-wide configuration. A known name always returns true; an unknown
        // name throws, so adding a resolver attribute to another property requires a case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "AddImage":
                    WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.AddImage;
                    return true;
                case "RemoveImage":
                    settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RemoveImage;
                    return true;
                case "AllowDragAndDrop":
                    settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.AllowDragAndDrop;
                    return true;
                case nameof(ResponsiveSizes):
                    var converter = new ResponsiveSizesConverter();
                    // The default is JSON parsed by ResponsiveSizesConverter, with one row of two
                    // cells for each of the "sm" and "lg" scales. For "sm" the first cell has
                    // width 50 and the second width 8 with offset 0. For "lg" the first cell
                    // carries no settings and the second again has width 8 and offset 0.
                    value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                    return true;
            }
            throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        // Offers the three grid kinds only while no grid child exists, and AttributesNode only
        // while none exists, so the node holds at most one of each. For example, after a GridNode
        // is added only AttributesNode is still offered, and once both exist nothing is.
        // ChildGridNode relies on this single-grid rule.
        protected override IEnumerable<Type> GetSupportChildsTypes()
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

        // An empty node offers the three commands that create the source grid from a transaction,
        // a data provider or an SDT. Once a grid child exists, the command that generates the data
        // SDT is offered instead. A node holding only an AttributesNode offers neither set.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (Children.Count == 0)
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

        // Builds a fresh dictionary on every call because callers go on to change it. Sorting is
        // always turned off. With drag and drop on, AllowDrag and AllowDrop are added so rows can
        // be dropped onto the selected grid, where the SelectedGridDrop event handles them.
        private Dictionary<string, object> GetPropertiesForSelectedGrid()
        {
            var hashProperties = new Dictionary<string, object>();
            hashProperties.Add("Sortable", false);

            if (AllowDragAndDrop)
            {
                hashProperties.Add("AllowDrag", true);
                hashProperties.Add("AllowDrop", true);
            }

            return hashProperties;
        }

        private BaseGridNode ChildGridNode
        {
            get
            {
                // Takes the grid child. Supported child types allow at most one grid; this
                // returns null when there is none.
                return GetChildByType<BaseGridNode>();
            }
        }

        // Classic layout: one table row with three cells. The first holds the source grid, the
        // second the Remove and Add images, and the third the XMLItems variable and the selected
        // grid. Without a grid child it throws the child-grid-not-found message with the node's
        // name, the same condition validation reports.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(WebForm.BeginTable(InternalName, string.Empty));

                sb.Append("<TR>");
                sb.Append("<TD valign=\"top\">");
                sb.Append(ChildGridNode.GetWebForm(webFormPart));
                sb.Append("</TD>");

                sb.Append("<TD>");

                Dictionary<string, object> args = new Dictionary<string, object>();

                var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                    args.Add("alt", settings.RemoveImageTooltip);
                // The image control is named from InternalName plus a suffix, so node Prod gets
                // Prod_Remove. Clicking it raises the node's Remove event, whose body
                // GenerateRemoveMethod builds. The tooltip is always passed as an argument and,
                // only when non-empty, also as the alt attribute.
                sb.Append(WebForm.Image(string.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, args));

                args = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                    args.Add("alt", settings.AddImageToolTip);
                sb.Append(WebForm.Image(string.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, args));

                sb.Append("</TD>");

                sb.Append("<TD valign=\"top\">");
                // XMLItems is placed in the form beside the selected grid so the serialized
                // collection is part of the form. The generated Add, Remove and drop code rebuild
                // Items from it with FromXml and write it back with ToXml.
                sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
                sb.Append(GetSelectedGrid(webFormPart));
                sb.Append("</TD>");

                sb.Append("</TR>");

                sb.Append(WebForm.EndTable());
                return sb.ToString();
            }
            throw new Exception.WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Emits the classic selected grid: an optional scroll section, an optional check-all
        // wrapper, and the grid. The grid has a checkbox column followed by read-only copies of
        // the key and shown source columns. An optional attributes section comes last. It assumes
        // a grid child exists, which GetWebForm checks before calling.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> hashProperties, sectionProperties;

            hashProperties = GetPropertiesForSelectedGrid();
            sectionProperties = new Dictionary<string, object>();

            string gridSectionClass = string.Empty;
            // Without Scroll the section gets no class and no size entries. With Scroll it gets
            // "Section_Scroll" plus only the non-empty Width and Height, so Scroll with both empty
            // produces the class with an empty property set.
            if (Scroll)
            {
                if (!string.IsNullOrEmpty(Width))
                {
                    sectionProperties.Add("WIDTH", Width);
                }

                if (!string.IsNullOrEmpty(Height))
                {
                    sectionProperties.Add("HEIGHT", Height);
                }

                gridSectionClass = "Section_Scroll";
            }

            sb.Append(WebForm.BeginSection(string.Empty, gridSectionClass, sectionProperties));

            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // With the newer check-all style, the grid sits in the second cell of a table whose
            // first cell holds the SelectedCheckAll checkbox. The same condition closes this table
            // after EndGrid, so the two checks must stay in step or the markup is left unbalanced.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.BeginTableCell());
            }

            sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Uniform, null, null, hashProperties));
            // The first column is the per-row checkbox that the generated Remove, CheckAll and
            // SelectedClick events read and write.
            sb.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, string.Empty));

            // The dictionary just passed to BeginGrid is cleared and reused as the column
            // properties, so every copied column below is read-only.
            hashProperties.Clear();
            hashProperties.Add("ColReadOnly", true);

            IEnumerator<IGridVariableNode> enumerator = ChildGridNode.GridVariables.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IGridVariableNode childVariable = enumerator.Current;

                // A column is copied when it is a selected key or marked to show. Keys not marked
                // to show are still emitted, because the Remove event matches rows through their
                // SelectedVariableName values. ShouldShowInSelectedGrid is passed along for each
                // column.
                if (childVariable.IsSelectedKey() || childVariable.ShouldShowInSelectedGrid())
                {
                    sb.Append(WebForm.GridVariable(childVariable.SelectedVariableName, "Attribute_Grid", childVariable.Description, childVariable.ShouldShowInSelectedGrid(), null, hashProperties));
                }
            }

            sb.Append(WebForm.EndGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }

            // The optional attributes child gets its own section below the grid, still inside the
            // outer section.
            if (GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }

            // Closes the outer section opened before the check-all wrapper.
            sb.Append(WebFormHelper.EndSection());
            return sb.ToString();
        }

        // Responsive layout with the same three parts as GetWebForm: a cell with the source grid,
        // a nested actions table with Remove above Add, and a table holding XMLItems and the
        // selected grid. ResponsiveSizes applies only to this outer table; the nested tables get
        // null sizes. It throws like GetWebForm when there is no grid child.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));

                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                var iconsDictionary = new Dictionary<string, object>();

                // Unlike the classic layout, the tooltip goes into both alt and title. The event
                // is attached through the "eventGX" entry instead of a separate argument. An empty
                // tooltip adds neither attribute, but the event entry is always added.
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    iconsDictionary.Add("alt", settings.RemoveImageTooltip);
                    iconsDictionary.Add("title", settings.RemoveImageTooltip);
                }

                iconsDictionary.Add("eventGX", GetEventNameFromId("Remove"));
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), iconsDictionary));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                iconsDictionary = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    iconsDictionary.Add("alt", settings.AddImageToolTip);
                    iconsDictionary.Add("title", settings.AddImageToolTip);
                }
                iconsDictionary.Add("eventGX", GetEventNameFromId("Add"));
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), iconsDictionary));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));

                sb.Append(WebLayoutHelper.BeginTableRow());

                //Hidden Variables
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")));
                sb.Append(WebLayoutHelper.EndTableCell());

                //Selected Items Grid
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());

                return sb.ToString();
            }
            throw new Exception.WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Responsive counterpart of GetSelectedGrid, public and given the settings already read by
        // the caller. It opens a container table whose first row holds the grid, optionally
        // wrapped with the check-all checkbox. When an attributes child exists, it adds a second
        // row holding that child. Like the classic version, it assumes a grid child exists.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> gridArguments, checkBoxArguments, checkAllArgs;

            gridArguments = GetPropertiesForSelectedGrid();

            sb.Append(WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(WebLayout.BeginTableRow());
            sb.Append(WebLayout.BeginTableCell());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                // The check-all checkbox is emitted with its label position set to None.
                checkAllArgs = new Dictionary<string, object>();
                checkAllArgs["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, string.Empty, null, checkAllArgs));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
            }

            sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, gridArguments));

            checkBoxArguments = new Dictionary<string, object>();
            checkBoxArguments["ColumnClass"] = "LanviRaGridColumn";
            sb.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", string.Empty, null, checkBoxArguments));

            IEnumerator<IGridVariableNode> enumerator = ChildGridNode.GridVariables.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IGridVariableNode childVariable = enumerator.Current;

                if (childVariable.IsSelectedKey() || childVariable.ShouldShowInSelectedGrid())
                {
                    var columnHashProperties = new Dictionary<string, object>();
                    // Columns backed by a VariableNode start from that node's own grid-variable
                    // properties. The assignments that follow then set click, read-only, class and
                    // visibility for every copied column, whatever the source values were.
                    if (childVariable is VariableNode)
                    {
                        columnHashProperties = (childVariable as VariableNode).GetPropertiesForGridVariable();
                    }
                    columnHashProperties["ReturnOnClick"] = false;
                    columnHashProperties["ColReadOnly"] = true;
                    // The column class is the space-joined list from GetResponsiveColumnClasses,
                    // built from the source column's extra small, small, medium and large flags. A
                    // copied column therefore follows the same size flags as its source column.
                    columnHashProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(
                        false,
                        false,
                        childVariable.ShowInExtraSmall,
                        childVariable.ShowInSmall,
                        childVariable.ShowInMedium,
                        childVariable.ShowInLarge
                        ).ToArray());
                    // Visibility here comes from the source column's Visible, whereas the classic
                    // layout passes ShouldShowInSelectedGrid.
                    columnHashProperties["ColVisible"] = childVariable.Visible;
                    sb.Append(WebLayout.SimpleGridVariable(childVariable.SelectedVariableName, "Attribute_Grid", childVariable.Description, null, columnHashProperties));
                }
            }
            sb.Append(WebLayout.EndSimpleGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            // Closes the first row and cell of the container table, so the optional attributes
            // block below becomes its own row.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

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

        // Both user subroutines get the same body, a single comment line. This gives the user a
        // place for logic that runs after the generated Add or drop code (U_AddMultipleSelection)
        // or Remove code (U_RemoveMultipleSelection).
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");

            return sb.ToString();
        }

        // Builds the drop event body only when drag and drop is on; otherwise it returns null. The
        // generated code rebuilds Items from XMLItems and runs IsInCollection. Only when the
        // dropped row is not already present does it create a new Item, copy each key or shown
        // column from the drop parameter with the same InternalName (see GetMethodParameters),
        // append it and re-serialize. It then clears the source grid's ItemSelected and runs the
        // user add subroutine.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            bool isTransaction;
            StringBuilder sb;

            if (!AllowDragAndDrop)
            {
                return null;
            }

            // HasSmoothUX on the root form decides whether both grids are refreshed at the end of
            // the generated code.
            isTransaction = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            sb = new StringBuilder();

            // For node Prod the first emitted line is "&ProdItems.FromXml(&XMLItems_Prod)", which
            // loads the current selection before the duplicate check. InCollection is looked up on
            // the root node, so every selection node on the panel uses the same flag.
            sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
            sb.AppendFormat("If not &{0}\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
            sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
            IEnumerator<IGridVariableNode> enumerator = ChildGridNode.GridVariables.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IGridVariableNode childVariable = enumerator.Current;

                if (childVariable.ShouldShowInSelectedGrid() || childVariable.IsSelectedKey())
                {
                    sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), childVariable.InternalName);
                }
            }
            sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
            sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            sb.AppendLine("EndIf");

            sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
            sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));

            // With the newer row selection, the child grid appends its remove-item code into the
            // same builder at this point.
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                ChildGridNode.GenerateRemoveItemSubroutine(sb);
            }

            if (isTransaction)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
            }
            return sb.ToString();
        }

        // The user row-variables subroutine starts empty. SelectedGridLoad calls it once per
        // rebuilt row, after the key and shown variables are set and before Load, so extra columns
        // can be filled there.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

        // The load event has two modes chosen at run time by SelectedGrid_Reload. When false, it
        // only re-loads the rows already in the grid. When true, it walks Items with
        // SelectedGrid_LoadCount as a 1-based index, copies each element's key and shown fields
        // into the selected-grid variables, runs the user row subroutine and loads a row.
        // AppendInitializationCode sets the flag to True.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
            }
            sb.AppendFormat("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload"));
            sb.AppendFormat("\r\n\tFor Each line In {0}", GetControlNameFromId("GridSelectedItems"));
            sb.Append("\r\n\t\tLoad");
            sb.Append("\r\n\tEndFor");
            sb.Append("\r\nElse");
            // The counter is incremented before the bound check. With Items.Count 2, it loads rows
            // 1 and 2 and exits when the counter reaches 3; an empty collection exits at 1 with no
            // rows loaded.
            sb.AppendFormat("\r\n\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.Append("\r\n\tDo While True");
            sb.AppendFormat("\r\n\t\t&{0} += 1", GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"));
            sb.Append("\r\n\t\t\texit");
            sb.AppendLine("\r\n\t\tEndIf");
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // With the newer check-all, each rebuilt row starts with its checkbox cleared.
                sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
            }

            IEnumerator<IGridVariableNode> enumerator = ChildGridNode.GridVariables.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IGridVariableNode childVariable = enumerator.Current;
                if (childVariable.IsSelectedKey() || childVariable.ShouldShowInSelectedGrid())
                {
                    // For node Prod and a key column with InternalName ProdId, this emits
                    // "&<SelectedVariableName> =
                    // &ProdItems.Item(&SelectedGridLoadCount_Prod).ProdId", reading the element at
                    // the current index.
                    sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", childVariable.SelectedVariableName, GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"), childVariable.InternalName);
                }
            }
            sb.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("LoadOtherColumns"));
            sb.Append("\r\n\t\tLoad");
            sb.AppendLine("\r\n\tEndDo");
            sb.Append("\r\nEndIf");

            return sb.ToString();
        }

        // The generated subroutine sets the root's InCollection flag to True when some element of
        // Items equals the current values on every selected key, and leaves the loop at the first
        // match. Each key's effective variable name is compared with the element field named by
        // the key's InternalName, and the tests are joined with And in grid order. With keys A and
        // B whose names match, the test reads "&A = &ProdItem.A And &B = &ProdItem.B".
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("&{0} = False\r\n", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
            sb.AppendFormat("For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
            sb.Append("\tIf ");
            List<string> ifCondition = new List<string>();
            IEnumerator<IGridVariableNode> enumerator = ChildGridNode.GridVariables.GetEnumerator();

            while (enumerator.MoveNext())
            {
                IGridVariableNode childVariable = enumerator.Current;

                if (childVariable.IsSelectedKey())
                {
                  ifCondition.Add(String.Format("&{0} = &{1}.{2}", childVariable.GetEffectiveVariableName(), GetVariableNameFromId("Item"), childVariable.InternalName));
                }
            }

            sb.AppendLine(String.Join(" And ", ifCondition.ToArray()));
            sb.AppendFormat("\t\t&{0} = True\r\n", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
            sb.AppendLine("\t\texit");
            sb.Append("\tEndIf\r\n");
            sb.Append("EndFor\r\n");

            return sb.ToString();
        }

        // For every selected-grid row whose checkbox is set, the generated code resets
        // SelectedGrid_LoadCount to 0 and searches Items for the element whose key fields equal
        // that row's key values. It stores the element's IndexOf in the counter and removes that
        // element; 0 means no match, so nothing is removed. Afterwards it clears the checkbox
        // variable, re-serializes into XMLItems, runs the user remove subroutine and, with smooth
        // UX, refreshes both grids.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool isTransaction;
            StringBuilder sb = new StringBuilder();

            isTransaction = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

            sb.AppendFormat("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems"));
            sb.AppendFormat("\r\nFor Each line in {0}", GetControlNameFromId("GridSelectedItems"));
            sb.AppendFormat("\r\n\tIf &{0} = True", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
            sb.AppendFormat("\r\n\t\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));

            IEnumerator<IGridVariableNode> enumerator = ChildGridNode.GridVariables.GetEnumerator();

            List<string> ifCondition = new List<string>();
            while (enumerator.MoveNext())
            {
                IGridVariableNode childVariable = enumerator.Current;

                if (childVariable.IsSelectedKey())
                {
                    // Keys are matched through SelectedVariableName, the values held in the
                    // selected grid's row, whereas IsInCollection compares the source grid's
                    // effective variable names.
                    ifCondition.Add(String.Format("&{0} = &{1}.{2}", childVariable.SelectedVariableName, GetVariableNameFromId("Item"), childVariable.InternalName));
                }
            }

            sb.Append("\r\n\t\t\tIf ");
            sb.Append(String.Join(" And ", ifCondition.ToArray()));
            // If the matching element is the second one, IndexOf gives 2 and Remove(2) deletes it.
            // The exit stops the search at the first matching element.
            sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
            sb.Append("\r\n\t\t\t\texit");
            sb.Append("\r\n\t\t\tEndIf");

            sb.Append("\r\n\t\tEndFor");
            sb.AppendFormat("\r\n\t\tIf &{0} <> 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.Append("\r\n\t\tEndIf");
            sb.Append("\r\n\tEndIf");
            sb.Append("\r\nEndFor");
            sb.AppendFormat("\r\n&{0} = false", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
            sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
            sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));

            if (isTransaction)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
            }
            return sb.ToString();
        }

        // The Add event copies each row selected in the source grid into a new Item and appends it
        // to Items. The work is bracketed by FromXml from XMLItems at the start and ToXml back
        // into it at the end, followed by the user add subroutine and, with smooth UX, a refresh
        // of both grids.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool isTransaction;
            StringBuilder sb = new StringBuilder();

            isTransaction = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

            sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

            IEnumerator<IGridVariableNode> enumerator;
            // With the newer row selection, scope code built from the Add action's
            // row-selection-scope setting is appended first. Values come from each column's
            // row-selection variable, and only columns that generate one are copied. The selection
            // is then cleared using the same scope. The else branch reads the columns' effective
            // variables instead and clears ItemSelected at the end.
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                // Both branches drive the same iterator: ResetMultirowIterator, then
                // GetNextMultirowItem before the loop and at the end of each pass, looping while
                // MultiRowHasNext is True. With no selected rows the loop body never runs and
                // Items is left as restored.
                sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                enumerator = ChildGridNode.GridVariables.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    IGridVariableNode childVariable = enumerator.Current;

                    if ((childVariable.ShouldShowInSelectedGrid() || childVariable.IsSelectedKey()) && childVariable.GenerateRowSelectionVariable)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + childVariable.InternalName + " = &" + childVariable.GridRowSelectionVariableName);
                    }
                }

                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");
                BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
                sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));

                enumerator = ChildGridNode.GridVariables.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    IGridVariableNode childVariable = enumerator.Current;

                    if (childVariable.ShouldShowInSelectedGrid() || childVariable.IsSelectedKey())
                    {
                        sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), childVariable.InternalName, childVariable.GetEffectiveVariableName());
                    }
                }

                sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
                sb.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendFormat("EndDo\r\n");
                sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
            }

            // Items is serialized before the user add subroutine runs and again after it, so
            // changes that subroutine makes to Items are also kept in XMLItems.
            sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
            sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            if (isTransaction)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
            }
            return sb.ToString();
        }

        // With the newer check-all, clicking the header sets every selected-grid row's checkbox to
        // the header's value, writing only rows that differ. Without it no body is generated and
        // null is returned.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));

                sb.AppendLine("If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));

                sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + GetVariableNameFromId("SelectedCheckAll") + " ");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");

                return sb.ToString();
            }
            return null;
        }

        // A row checkbox click recomputes the header: it starts True and becomes False if any row
        // is unchecked. With three rows and one unchecked, the header ends False. Without the
        // newer check-all no body is generated.
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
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
            return null;
        }

        // Only the drop event gets parameters, and only while drag and drop is on; every other
        // case returns null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (!AllowDragAndDrop)
            {
                return null;
            }

            if (method.InternalId == "SelectedGridDrop")
            {
                // The drop event receives the columns that are shown in the selected grid or are
                // selected keys, in grid order, each prefixed with "&". For example, columns A and B give "&A, &B".
                return String.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => String.Concat("&", v.InternalName)));
            }
            else
                return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Emits this node's share of the form start-up code. First comes the older check-all
        // header when the root asks for it. Then Items is restored from XMLItems, and
        // SelectedGrid_Reload is set True so the load event rebuilds rows from Items. Finally
        // XMLItems is made not visible.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            this.AppendDeprecatedSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
        }

        // When the root form uses the older multirow logic, the checkbox column title is replaced
        // by HTML with TitleFormat set to 1. The HTML holds a check-all input that calls
        // checkallgrid with the column's variable name, and its class attribute is written empty.
        // Otherwise nothing is emitted.
        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
            {
                sb.AppendFormat("\r\n&{0}.TitleFormat = 1", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
            }
        }

        // Declares the variables the generated code uses, and only when a variables part is given;
        // a null part yields nothing. The SDT must resolve and have a collection root, and both
        // failures throw the same message. Items is typed as the SDT, and Item as its level named
        // after the SDT plus "Item" (SDT Products gives ProductsItem). XMLItems is long text, the
        // reload and row flags are Boolean, the counter is an integer, and SelectedCheckAll exists
        // only with the newer check-all.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (varParts != null)
            {
                SDT sdt = SDT.GetKBObject(varParts.Model) as SDT;
                if (sdt == null)
                {
                    throw new Exception.WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
                }
                if (!sdt.SDTStructure.Root.IsCollection)
                {
                    throw new Exception.WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
                }

                Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varParts);
                CommonHelpers.DefineVariableOnSDT(variable, sdt);
                yield return new FormVariable(variable, "Items");

                variable = new Jalnora.Genexus.Common.Variable(varParts);
                CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdt.Name + "Item");
                yield return new FormVariable(variable, "Item");

                variable = new Jalnora.Genexus.Common.Variable(varParts);
                variable.Type = eDBType.LONGVARCHAR;
                yield return new FormVariable(variable, "XMLItems");

                variable = new Jalnora.Genexus.Common.Variable(varParts);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "SelectedGrid_Reload");

                variable = new Jalnora.Genexus.Common.Variable(varParts);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

                variable = new Jalnora.Genexus.Common.Variable(varParts);
                variable.Type = eDBType.INT;
                yield return new FormVariable(variable, "SelectedGrid_LoadCount");

                if (ChildGridNode.ShouldGenerateNewCheckAll())
                {
                    variable = new Jalnora.Genexus.Common.Variable(varParts);
                    variable.Type = eDBType.Boolean;
                    yield return new FormVariable(variable, "SelectedCheckAll");
                }
            }
        }

        // Reports problems as output errors instead of throwing. Without a grid child it adds one
        // error and stops, since every later check walks the grid's columns. Otherwise it checks
        // that the SDT root is a collection, that at least one column is a selected key and that
        // at least one is shown. The first key or shown column whose effective name has no
        // matching root leaf adds its error and returns false at once, so later columns are not
        // reported.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool state = true;

            if (ChildGridNode == null)
            {
                output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                state = false;
                return state;
            }

            SDT sdt = SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
            if (!sdt.SDTStructure.Root.IsCollection)
            {
                output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
                state = false;
            }

            bool showSelectedKeys = false;
            bool showallVars = false;
            IEnumerator<IGridVariableNode> enumerator = ChildGridNode.GridVariables.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IGridVariableNode childVariable = enumerator.Current;
                // Both flags are OR'ed over all columns, so a single key column and a single shown
                // column are enough.
                showSelectedKeys |= childVariable.IsSelectedKey();
                showallVars |= childVariable.ShouldShowInSelectedGrid();
            }
            if(showSelectedKeys == false)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                state = false;
            }
            if(showallVars == false)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                state = false;
            }

            enumerator = ChildGridNode.GridVariables.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IGridVariableNode childVariable = enumerator.Current;

                if (childVariable.IsSelectedKey() || childVariable.ShouldShowInSelectedGrid())
                {
                    string variableName = childVariable.GetEffectiveVariableName();
                    bool found = false;

                    // Only the root's Items are searched, and only leaf SDTItem entries count. The
                    // name comparison is case-sensitive: for column CustomerId, a leaf named
                    // "CustomerId" matches but "customerid" does not.
                    IEnumerator<IStructureItem> enumeratorSDT = sdt.SDTStructure.Root.Items.GetEnumerator();
                    while (enumeratorSDT.MoveNext())
                    {
                        ISDTStructureItem structureItem = (ISDTStructureItem)enumeratorSDT.Current;

                        if (structureItem.IsLeafItem && structureItem is SDTItem)
                        {
                            if (string.Equals(((SDTItem)structureItem).Name, variableName))
                            {
                                found = true;
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                }
            }

            return state;
        }

        // One row of three labels, in the same order as the three cells both layouts emit: source
        // grid, selector buttons, selected grid.
        public string[][] GetRowsCells()
        {
            return new string[][] 
            {
                new string[]{"Original Grid", "Selector Buttons", "Selected Grid"}
            };
        }

        #region Help Methods

        public override int GetHelpPageId()
        {
            return 19930;
        }
        #endregion

    }
}
