/*
 * Builds a designer node for a multiple-selection web panel component. A child grid supplies the
 * rows, Remove and Add image buttons sit beside it, and a second "selected" grid shows the chosen
 * items. The class attributes declare every control, variable and event the node contributes, and
 * the code looks them up by id through GetControlNameFromId, GetVariableNameFromId and
 * GetEventNameFromId. Markup comes from GetWebForm for the classic table layout or from
 * GetAbstractWebForm for the responsive layout; IsVisibleProperty ties that choice to the root
 * WebFormNode's generator. The event generators keep the selection in the Items collection, typed
 * from the chosen SDT, and copy it into and out of the XMLItems string with FromXml and ToXml on
 * every Add, Remove and Drop. InternalValidateData checks for a grid child, a collection SDT and
 * SDT members that match the selected-grid columns.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using G = Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The last string of each ControlDef, VariableDef and MethodDef is a name pattern that
    // contains {InternalName}. The other methods refer only to the first string, the id, so
    // renaming a generated control or variable means editing the pattern here, not the code below.
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.AutoID, ControlVisibilityType_Enum.InternalInvisible, "TableGridContainerMultipleSelection_{InternalName}")]
    [ControlDef("GridSelectedItems", ControlType_Enum.Standard, ControlVisibilityType_Enum.InternalInvisible, "SelectedGrid_{InternalName}", false)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.AutoID, ControlVisibilityType_Enum.InternalInvisible, "SelectedUItemsMainTable_{InternalName}")]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.AutoID, ControlVisibilityType_Enum.InternalInvisible, "SelectedItemsResponsiveTable_{InternalName}")]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.AutoID, ControlVisibilityType_Enum.InternalInvisible, "SelectedItemsResponsiveTableContainer_{InternalName}")]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.AutoID, ControlVisibilityType_Enum.InternalInvisible, "MainMultipleSelectionResponsiveTable_{InternalName}")]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.AutoID, ControlVisibilityType_Enum.InternalInvisible, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}")]
    [ControlDef("AddItem", ControlType_Enum.Standard, ControlVisibilityType_Enum.InternalInvisible, "{InternalName}_Remove")]
    [ControlDef("RemoveItem", ControlType_Enum.Standard, ControlVisibilityType_Enum.InternalInvisible, "{InternalName}_Add")]

    [VariableDef("Item", VariableVisibilityType_Enum.InternalInvisible, "{InternalName}Item")]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.InternalInvisible, "XMLItems_{InternalName}", false)]
    [VariableDef("Items", VariableVisibilityType_Enum.InternalInvisible, "{InternalName}Items")]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.InternalInvisible, "SelectedGridLoadCount_{InternalName}", false)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.InternalInvisible, "Reload_{InternalName}", false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.InternalInvisible, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.InternalInvisible, "SelectedCheckAll_{InternalName}", false)]

    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Event, MethodVisibilityType_Enum.Controller, "'U_RemoveMultipleSelection({InternalName})'")]
    [MethodDef("LoadOtherColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Controller, "'U_LoadSelectedGridRowVars({InternalName})'")]
    [MethodDef("SelectedGridLoad", MethodType_Enum.Source, MethodVisibilityType_Enum.InternalInvisible, "SelectedGrid_{InternalName}.Load")]
    [MethodDef("SelectedGridDrop", MethodType_Enum.Source, MethodVisibilityType_Enum.InternalInvisible, "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("IsInCollection", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalInvisible, "'IsInCollection({InternalName})'")]
    [MethodDef("Add", MethodType_Enum.Source, MethodVisibilityType_Enum.InternalInvisible, "'Add({InternalName})'", true)]
    [MethodDef("Remove", MethodType_Enum.Source, MethodVisibilityType_Enum.InternalInvisible, "'Remove({InternalName})'", true)]
    [MethodDef("SelectedClick", MethodType_Enum.Source, MethodVisibilityType_Enum.InternalInvisible, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
    [MethodDef("CheckAll", MethodType_Enum.Source, MethodVisibilityType_Enum.InternalInvisible, "&SelectedCheckAll_{InternalName}.Click", true)]

    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator,
                                        INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Load
        // The referenced SDT must have a collection root. GetVariables throws and
        // InternalValidateData reports an error otherwise. Its collection type becomes the Items
        // variable and its "<Name>Item" level becomes the Item variable. Each selected-grid
        // column's effective variable name must match a leaf member at that root level.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        // Read only by the classic layout, and only while Scroll is true. A non-empty value
        // becomes the WIDTH parameter of the section that wraps the selected grid.
        // IsVisibleProperty hides it when Scroll is off or the abstract layout is in use.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public String Width
        {
            get { return GetPropertyValue<String>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        // Same rules as Width. A non-empty value becomes the HEIGHT parameter of the scroll
        // section in GetSelectedGrid; an empty value adds no parameter.
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public String Height
        {
            get { return GetPropertyValue<String>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }

        // The value is read through GetClassType rather than GetPropertyValue. Its ToString result
        // is the class passed to BeginGrid in the classic layout and to BeginSimpleGrid in the
        // abstract layout.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Grid_WorkWith")]
        [Description("Selected Grid Class")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        // When true, the classic layout gives the selected grid's section the "Section_Scroll"
        // identifier and enables the Width and Height properties. It has no effect in the abstract
        // layout, where it is also hidden.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { this.SetPropertyValue("Scroll", value); }
        }

        // Its default is resolved by GetDefaultValue from the designer settings. The reference's
        // EntityKey string is the image source of the Add button in both layouts, so the reference
        // must not be null when markup is built.
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { this.SetPropertyValue("AddImage", value); }
        }

        // Mirrors AddImage for the Remove button. The default comes from
        // WebPanelDesignerSettings.RemoveImage, and the EntityKey string becomes the image source
        // in both layouts.
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { this.SetPropertyValue("RemoveImage", value); }
        }

        // Controls three things together: the AllowDrag and AllowDrop flags in
        // GetPropertiesForSelectedGrid, whether GenerateSelectedGridDropMethod emits any code, and
        // whether GetMethodParameters returns a parameter list for the Drop event. Turning it off
        // makes the last two return null.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { this.SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Used only by the outer responsive table in GetAbstractWebForm. Its default is built by
        // GetDefaultValue from a JSON literal, and it is shown only while the abstract layout is
        // active.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        // Only properties that carry BaseDesignerNodeVisibleResolver arrive here. Scroll and
        // ResponsiveSizes depend on opposite values of the same generator test, so exactly one of
        // them is visible at a time. Adding the resolver attribute to another property needs a new
        // case, or the default branch throws.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Scroll":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout;
                case "Height":
                case "Width":
                    // Scroll is read from the passed property bag, not from this node's own
                    // property. Width and Height therefore follow the Scroll value held in that
                    // bag, and both are hidden under the abstract layout even when Scroll is true.
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout;
                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
                default:
                    // Any property name without a case lands here and raises a designer exception
                    // naming the property and this node's Path.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        // Called for the properties marked with BaseDesignerNodeDefaultValueResolver. The three
        // settings-backed defaults are copied from the form's WebPanelDesignerSettings at the
        // moment of the call, so changing the settings later does not touch values already stored.
        // Every handled name returns true; any other name throws.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "AddImage":
                    {
                        value = designerSettings.AddImage;
                        return true;
                    }
                case "RemoveImage":
                    {
                        value = designerSettings.RemoveImage;
                        return true;
                    }
                case "AllowDragAndDrop":
                    {
                        value = designerSettings.AllowDragAndDrop;
                        return true;
                    }
                case "ResponsiveSizes":
                    {
                        ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
                        // The JSON text defines rows per scale for "sm" and "lg" and is parsed by
                        // ResponsiveSizesConverter into the same ResponsiveSizes type the property
                        // stores.
                        value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                        return true;
                    }
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }
        #endregion

        #region GetWebForm
        // Limits the node to one grid child and one AttributesNode. Take a node that has an
        // AttributesNode but no grid: it enumerates GridNode, LayoutGridNode and FreeStyleGridNode
        // and stops. Once both children exist, the sequence is empty. As an iterator, it checks
        // the children only when enumerated.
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

        // The three add-grid commands appear only while the node has no children at all, so an
        // AttributesNode added first hides them. CommandGenerateDataSDT appears once a grid child
        // exists. A node with only an AttributesNode therefore offers no command.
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

        // Returns a new dictionary on each call. GetSelectedGrid clears and reuses the result for
        // its columns, and GetAbstractSelectedGrid may replace its local copy inside the column
        // loop. Sortable is always false; the drag flags are added only when AllowDragAndDrop is
        // on.
        private Dictionary<string, object> GetPropertiesForSelectedGrid()
        {
            Dictionary<string, object> gridParameters = new Dictionary<string, object>();
            gridParameters.Add("Sortable", false);
            if (AllowDragAndDrop)
            {
                gridParameters.Add("AllowDrag", true);
                gridParameters.Add("AllowDrop", true);
            }
            return gridParameters;
        }

        // The child is looked up again on every access and is null when no grid child exists. Most
        // generators in this class dereference it directly, so they need a grid child. GetWebForm,
        // GetAbstractWebForm and InternalValidateData test for it first.
        private BaseGridNode ChildGridNode
        {
            // The grid child is found by type, so an AttributesNode may sit before it.
            get { return GetChildByType<BaseGridNode>(); }
        }

        // In the classic layout, a table named after InternalName holds one row of three cells:
        // the child grid's own markup, the Remove and Add image buttons, and the XMLItems variable
        // followed by the selected grid. A node without a grid child raises an exception instead
        // of returning partial markup.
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

                #region Grid Buttons
                sb.Append("<TD>");
                // An alt entry is added only for a non-empty tooltip. The tooltip is also passed
                // as its own argument to WebForm.Image, so an empty tooltip still reaches that
                // call, just without the alt parameter.
                Dictionary<string, object> imageParams = new Dictionary<string, object>();
                var designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if (!string.IsNullOrEmpty(designerSettings.RemoveImageTooltip))
                {
                    imageParams.Add("alt", designerSettings.RemoveImageTooltip);
                }
                // The Remove image is built before the Add image, so it comes first in the middle
                // cell. Its click runs the Remove event, whose name is resolved from the "Remove"
                // MethodDef.
                sb.Append(WebForm.Image(string.Format("{0}_Remove", InternalName),
                    "Image_Action", RemoveImage.EntityKey.ToString(),
                    GetEventNameFromId("Remove"), designerSettings.RemoveImageTooltip, imageParams));
                // A fresh dictionary stops the Remove alt from carrying over. For example, with
                // RemoveImageTooltip "Remove" and an empty AddImageToolTip, the Add image gets no
                // alt at all.
                imageParams = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(designerSettings.AddImageToolTip))
                {
                    imageParams.Add("alt", designerSettings.AddImageToolTip);
                }
                sb.Append(WebForm.Image(string.Format("{0}_Add", InternalName),
                    "Image_Action", AddImage.EntityKey.ToString(),
                    GetEventNameFromId("Add"), designerSettings.AddImageToolTip, imageParams));
                sb.Append("</TD>");
                #endregion

                sb.Append("<TD valign=\"top\">");
                // XMLItems sits in the form next to the selected grid because the Add, Remove and
                // Drop events read Items from it and write it back on every change.
                // AppendInitializationCode hides it at run time.
                sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
                sb.Append(GetSelectedGrid(webFormPart));

                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(WebForm.EndTable());
                return sb.ToString();
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
            }
        }

        // Wraps the selected grid in a section. With Scroll true, Width "300px" and Height empty,
        // the section gets the "Section_Scroll" identifier and only a WIDTH parameter. With Scroll
        // false, it gets an empty identifier and no parameters. An AttributesNode child, if
        // present, is rendered below the grid inside the same outer section.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            var sb = new StringBuilder();
            var gridParameters = GetPropertiesForSelectedGrid();
            var sectionParameters = new Dictionary<string, object>();

            var scrollItemIdentifier = String.Empty;
            if (Scroll)
            {
                if (!String.IsNullOrEmpty(Width))
                {
                    sectionParameters.Add("WIDTH", Width);
                }
                if (!String.IsNullOrEmpty(Height))
                {
                    sectionParameters.Add("HEIGHT", Height);
                }
                scrollItemIdentifier = "Section_Scroll";
            }
            sb.Append(WebForm.BeginSection(String.Empty, scrollItemIdentifier, sectionParameters));
            var designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // When the child grid uses the new check-all, a container table puts the
            // SelectedCheckAll checkbox in the cell before the grid. The closing tags are emitted
            // under the same test after EndGrid, so both tests must stay alike or the markup is
            // left unbalanced.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), designerSettings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), designerSettings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.BeginTableCell());
            }
            sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, gridParameters));
            // The first column is always the per-row selection checkbox. The Remove event tests it
            // to decide which rows to drop.
            sb.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
            // The dictionary that configured the grid is reused for its columns. Clearing it keeps
            // Sortable and the drag flags off the columns, and every column then shares the same
            // single ColReadOnly entry.
            gridParameters.Clear();
            gridParameters.Add("ColReadOnly", true);

            // Key columns and shown columns both get a column. ShouldShowInSelectedGrid is passed
            // as the flag argument, so a key that is not shown still gets a column with that flag
            // false. Remove later reads the key values from such columns.
            foreach (var gridVariableNode in ChildGridNode.GridVariables)
            {
                if (gridVariableNode.IsSelectedKey() || gridVariableNode.ShouldShowInSelectedGrid())
                {
                    sb.Append(WebForm.GridVariable(gridVariableNode.SelectedVariableName,
                                                   "Attribute_Grid",
                                                   gridVariableNode.Description,
                                                   gridVariableNode.ShouldShowInSelectedGrid(),
                                                   null,
                                                   gridParameters));
                }
            }

            sb.Append(WebForm.EndGrid());
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }
            // The AttributesNode is rendered in its own nested section below the grid, still
            // inside the section opened for scrolling.
            if ((GetChildByType<AttributesNode>()) != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }
            sb.Append(WebFormHelper.EndSection());
            return sb.ToString();
        }
        #endregion

        #region GetWebForm2
        /// <summary>
        /// Get the component representation when the abstract layout is used.
        /// </summary>
        /// <returns>String with the html representation of the MultipleSelection component</returns>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // In the abstract layout, the result is a responsive table sized by ResponsiveSizes
            // with one row of three cells. The first holds the child grid's abstract markup, the
            // second a small responsive table with a Remove row above an Add row, and the third a
            // table holding XMLItems and the selected grid.
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                WebPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), designerSettings.MultipleSelectionContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell(
                    name: string.Empty,
                    cssClass: string.Empty,
                    height: -1,
                    width: -1,
                    styleClasses: string.Empty,
                    vAlign: "top"));
                sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());

                #region Grid Buttons
                sb.Append(WebLayoutHelper.BeginTableCell());
                // The button container passes null for responsive sizes and uses its own settings
                // class. Each image gets a separate row, so the buttons stack vertically.
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), designerSettings.MultipleSelectionActionsContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> imageParams = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(designerSettings.RemoveImageTooltip))
                {
                    imageParams.Add("alt", designerSettings.RemoveImageTooltip);
                    imageParams.Add("title", designerSettings.RemoveImageTooltip);
                }
                // Here the event name travels in the eventGX parameter, and a non-empty tooltip
                // fills both alt and title. The classic layout passes the event as an argument and
                // sets only alt.
                imageParams.Add("eventGX", GetEventNameFromId("Remove"));
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), imageParams));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // A new dictionary again keeps the Remove image's alt, title and eventGX entries
                // off the Add image.
                imageParams = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(designerSettings.AddImageToolTip))
                {
                    imageParams.Add("alt", designerSettings.AddImageToolTip);
                    imageParams.Add("title", designerSettings.AddImageToolTip);
                }
                imageParams.Add("eventGX", GetEventNameFromId("Add"));
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), imageParams));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());
                sb.Append(WebLayoutHelper.EndTableCell());
                #endregion

                //Selected Grid
                sb.Append(WebLayoutHelper.BeginTableCell(
                    name: string.Empty,
                    cssClass: string.Empty,
                    height: -1,
                    width: -1,
                    styleClasses: string.Empty,
                    vAlign: "top"));
                // XMLItems and the selected grid share a row but sit in separate cells, with
                // XMLItems first.
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")));
                sb.Append(WebLayoutHelper.EndTableCell());

                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(GetAbstractSelectedGrid(webFormPart, designerSettings));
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
                throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
            }
        }

        /// <summary>
        /// Get the html representation of selected grid
        /// </summary>
        /// <param name="webFormPart">The webform part.</param>
        /// <param name="settings">The designer settings.</param>
        /// <returns>String with the html representation of the SelectedGrid component.</returns>
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            var sb = new StringBuilder();
            var gridParameters = GetPropertiesForSelectedGrid();

            // The typed local makes the first argument a ResponsiveSizes at compile time. This
            // container table gets no responsive sizes.
            ResponsiveSizes responsiveSizesNull = null;
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(responsiveSizesNull, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

            // This test is repeated after EndSimpleGrid to close the check-all container table.
            // GenerateSelectedGridLoad, GetVariables and the two click generators use the same
            // test, so the SelectedCheckAll variable and its events exist exactly when this
            // checkbox is rendered.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));

                //Check all
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> param = new Dictionary<string, object>();
                // Setting labelPosition to "None" renders the check-all checkbox without a
                // caption.
                param["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(
                    variableName: GetVariableNameFromId("SelectedCheckAll"),
                    styleClass: settings.CheckAllClass,
                    controlIdentifier: string.Empty,
                    controlInfo: null,
                    settings: param));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
            }

            sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, gridParameters));

            Dictionary<string, object> checkParameters = new Dictionary<string, object>();
            // The selection checkbox column gets a fixed column class and the "CheckBoxInGrid"
            // style.
            checkParameters["ColumnClass"] = "LanviRaGridColumn";
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(
                      variableName: GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"),
                      styleClass: "CheckBoxInGrid",
                      controlIdentifier: string.Empty,
                      controlInfo: null,
                      settings: checkParameters));

            foreach (var gridVariableNode in ChildGridNode.GridVariables)
            {
                if (!gridVariableNode.IsSelectedKey() && !gridVariableNode.ShouldShowInSelectedGrid())
                    continue;

                // A VariableNode column starts from its own grid settings; any other column type
                // starts empty. ReturnOnClick and ColReadOnly are then set to false and true
                // whatever the variable had, so selected rows can't be edited in place.
                VariableNode text = gridVariableNode as VariableNode;
                if (text != null)
                {
                    gridParameters = text.GetPropertiesForGridVariable();
                }
                else
                {
                    gridParameters = new Dictionary<string, object>();
                }
                gridParameters["ReturnOnClick"] = false;
                gridParameters["ColReadOnly"] = true;

                List<string> classList = new List<string>();
                // Responsive classes follow the variable's per-size visibility flags. The
                // resulting list is joined with single spaces into ColumnClass.
                classList.AddRange(WebLayoutHelper.GetResponsiveColumnClasses(isGridVariable: false, 
                                                                              shouldForce12colsScale: false,
                                                                              xsVisible: gridVariableNode.ShowInExtraSmall,
                                                                              smVisible: gridVariableNode.ShowInSmall,
                                                                              mdVisible: gridVariableNode.ShowInMedium,
                                                                              lgVisible: gridVariableNode.ShowInLarge));

                gridParameters["ColumnClass"] = String.Join(" ", classList.ToArray());
                // Here column visibility follows the variable's Visible flag, not
                // ShouldShowInSelectedGrid as in the classic layout. Key-only columns are still
                // emitted so Remove can read their values.
                gridParameters["ColVisible"] = gridVariableNode.Visible;

                sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(
                          variableName: gridVariableNode.SelectedVariableName,
                          styleClass: "Attribute_Grid",
                          controlIdentifier: gridVariableNode.Description,
                          controlInfo: null,
                          settings: gridParameters));
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());//TableGridContainerMultipleSelection_{InternalName}
            }

            // Closes the cell and row opened just after the container table. The optional
            // attributes row below is a second row of that same container.
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // The AttributesNode gets its own responsive table inside a second row, so it sits
            // under the selected grid rather than beside it.
            if ((GetChildByType<AttributesNode>()) != null)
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

        #endregion

        #region GetMethods

        /// <summary>
        /// This method adds the necessary code to the U_AddMultipleSelection and U_RemoveMultipleSelection events.
        /// </summary>
        /// <returns>Event code.</returns>
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            // The same static body serves both user hooks and is only a placeholder comment line.
            // Add and Drop call U_AddMultipleSelection, and Remove calls
            // U_RemoveMultipleSelection, each after Items has been changed.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return sb.ToString();
        }
        /// <summary>
        /// This method generates the event Drop for the  selected grid.
        /// </summary>
        /// <returns></returns>
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            // Returns null unless drag and drop is on. The generated Drop code loads Items from
            // XMLItems, runs IsInCollection, and appends a new Item built from the dropped values
            // only when it is not already there. It then clears the child grid's ItemSelected,
            // calls the add hook, optionally appends the child grid's remove-item subroutine, and
            // refreshes both grids under smooth UX.
            if (AllowDragAndDrop)
            {
                bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
                StringBuilder sb = new StringBuilder();

                // The placeholders are reversed: {1} is Items and {0} is XMLItems, so the line
                // reads "&Items.FromXml(&XMLItems)" once names are resolved.
                sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
                sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("IsInCollection"));
                sb.AppendFormat("If not &{0}\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
                sb.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));
                foreach (var gridVariable in ChildGridNode.GridVariables)
                {
                    if (gridVariable.ShouldShowInSelectedGrid() || gridVariable.IsSelectedKey())
                    {
                        // Each member is assigned from a variable named after the grid variable's
                        // InternalName. GetMethodParameters declares the Drop parameters under
                        // those same names and in the same filter.
                        sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), gridVariable.InternalName);
                    }
                }

                sb.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
                // XMLItems is rewritten only inside the If. Dropping a row that is already
                // selected leaves both Items and XMLItems unchanged.
                sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
                sb.AppendLine("EndIf");
                sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
                sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
                // With the new row selection, the child grid appends its own remove-item
                // subroutine to the same builder, after the add hook call.
                if (ChildGridNode.ShouldGenerateNewRowSelection())
                {
                    ChildGridNode.GenerateRemoveItemSubroutine(sb);
                }
                if (hasSmoothUX)
                {
                    sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
                    sb.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
                }
                return sb.ToString();
            }
            return null;
        }
        
        /// <summary>
        /// This method generates the event to load the row variables excluding the ones included already in the selected grid.
        /// </summary>
        /// <returns>The source code for the method.</returns>
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            // LoadOtherColumns is called once per rebuilt row by the code from
            // GenerateSelectedGridLoad. The generated event body is empty, so any extra per-row
            // work comes from whoever edits that event.
            return String.Empty;
        }

        /// <summary>
        /// This method generates the event for the selected grid load.
        /// </summary>
        /// <returns></returns>
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            // The generated Load has two modes. With SelectedGrid_Reload False, it reloads the
            // rows already in the grid. Otherwise it rebuilds the rows from Items with a 1-based
            // counter that is incremented before the bounds test. With three items, rows 1, 2 and
            // 3 are loaded, and the loop exits when the counter reaches 4. An empty Items exits on
            // the first pass.
            StringBuilder sb = new StringBuilder();
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // The check-all header is cleared on every load, so it never shows checked over
                // rows that start unchecked.
                sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
            }
            sb.AppendFormat("If &{0} = False", GetVariableNameFromId("SelectedGrid_Reload"));
            sb.AppendFormat("\r\n\tFor Each line In {0}", GetControlNameFromId("GridSelectedItems"));
            sb.Append("\r\n\t\tLoad");
            sb.Append("\r\n\tEndFor");
            sb.Append("\r\nElse");
            sb.AppendFormat("\r\n\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.Append("\r\n\tDo While True");
            sb.AppendFormat("\r\n\t\t&{0} += 1", GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"));
            sb.Append("\r\n\t\t\texit");
            sb.AppendLine("\r\n\t\tEndIf");
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // Each rebuilt row's selection checkbox starts False, so rows selected before a
                // reload come back unchecked.
                sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
            }
            foreach (IGridVariableNode gridVariableNode in ChildGridNode.GridVariables)
            {
                if (!gridVariableNode.IsSelectedKey() && !gridVariableNode.ShouldShowInSelectedGrid())
                    continue;
                // Each shown or key column's selected variable takes the member of the same
                // InternalName from the item at the current counter.
                sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", gridVariableNode.SelectedVariableName, GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"), gridVariableNode.InternalName);
            }
            sb.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("LoadOtherColumns"));
            sb.Append("\r\n\t\tLoad");
            sb.AppendLine("\r\n\tEndDo");
            sb.Append("\r\nEndIf");
            return sb.ToString();
        }

        /// <summary>
        /// This method generates the event IsInCollection.
        /// </summary>
        /// <returns>source code.</returns>
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            // The generated event sets the InCollection variable, owned by the root element rather
            // than this node, to True when any item in Items matches every key column. For keys
            // CustomerId and OrderId the test reads "&CustomerId = &Item.CustomerId And &OrderId =
            // &Item.OrderId" with resolved names. InternalValidateData requires at least one key,
            // which keeps the condition non-empty.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("&{0} = False\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
            sb.AppendFormat("For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
            sb.Append("\tIf ");
            List<string> conditions = new List<string>();
            foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
            {
                if (gridVariable.IsSelectedKey())
                {
                    conditions.Add(String.Format("&{0} = &{1}.{2}", gridVariable.GetEffectiveVariableName(), GetVariableNameFromId("Item"), gridVariable.InternalName));
                }
            }

            sb.AppendLine(string.Join(" And ", conditions.ToArray()));
            sb.AppendFormat("\t\t&{0} = True\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
            sb.AppendLine("\t\texit");
            sb.Append("\tEndIf\r\n");
            sb.Append("EndFor\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// This method generates the event Remove
        /// </summary>
        /// <returns></returns>
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            // The generated Remove walks the selected grid's lines. For each checked line, it
            // searches Items for the item whose key members equal that line's selected key
            // variables, then removes it by position. Afterwards it clears the checkbox variable,
            // writes Items back to XMLItems, calls the remove hook, and refreshes both grids under
            // smooth UX.
            bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems"));
            sb.AppendFormat("\r\nFor Each line in {0}", GetControlNameFromId("GridSelectedItems"));
            sb.AppendFormat("\r\n\tIf &{0} = True", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
            // SelectedGrid_LoadCount is reused here to hold the index of the match. It is reset to
            // 0 for every checked line, so a line with no matching item removes nothing.
            sb.AppendFormat("\r\n\t\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
            sb.Append("\r\n\t\t\tIf ");
            List<string> conditions = new List<string>();
            foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
            {
                if (gridVariable.IsSelectedKey())
                {
                    // The keys are compared through SelectedVariableName, the values loaded into
                    // the selected grid row, not through the child grid's effective variable
                    // names.
                    conditions.Add(String.Format("&{0} = &{1}.{2}", gridVariable.SelectedVariableName, GetVariableNameFromId("Item"), gridVariable.InternalName));
                }
            }
            sb.Append(string.Join(" And ", conditions.ToArray()));
            sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
            sb.Append("\r\n\t\t\t\texit");
            sb.Append("\r\n\t\t\tEndIf");
            sb.Append("\r\n\t\tEndFor");
            // IndexOf gives a position of at least 1 for an item found in the loop, so 0 still
            // means "no match" and skips the Remove call.
            sb.AppendFormat("\r\n\t\tIf &{0} <> 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.Append("\r\n\t\tEndIf");
            sb.Append("\r\n\tEndIf");
            sb.Append("\r\nEndFor");
            sb.AppendFormat("\r\n&{0} = false", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
            sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
            sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("U_RemoveMultipleSelection")); //This needs to be generated before the refresh
            if (hasSmoothUX)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// This method generates the Add event.
        /// </summary>
        /// <returns>source code.</returns>
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            // The generated Add loads Items from XMLItems and appends one Item per row that the
            // child grid's multi-row iterator yields. Under the new row selection, the scope code
            // and clearing code come from BaseStandaloneAction using AddActionRowSelectionScope.
            // Values come only from variables that also generate a row-selection variable.
            // Otherwise values come from the effective variable names and ItemSelected is reset.
            bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
                // The iterator is reset, advanced once to prime MultiRowHasNext, and advanced
                // again at the end of each pass. Without the first call, the While test would read
                // a stale flag.
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
                foreach (var gridVariable in ChildGridNode.GridVariables)
                {
                    if ((gridVariable.ShouldShowInSelectedGrid() || gridVariable.IsSelectedKey()) && gridVariable.GenerateRowSelectionVariable)
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + gridVariable.InternalName + " = &" + gridVariable.GridRowSelectionVariableName);
                    }
                }
                sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");
                BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
                sb.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));
                foreach (var gridVariable in ChildGridNode.GridVariables)
                {
                    if (gridVariable.ShouldShowInSelectedGrid() || gridVariable.IsSelectedKey())
                    {
                        sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", GetVariableNameFromId("Item"), gridVariable.InternalName, gridVariable.GetEffectiveVariableName());
                    }
                }
                sb.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
                sb.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.Append("EndDo\r\n");
                sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
            }

            // XMLItems is written before the add hook so the hook sees the new list, and written
            // again after it so changes the hook makes to Items are also saved.
            sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
            sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
            sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

            if (hasSmoothUX)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// This method generates the CheckAll click image event.
        /// </summary>
        /// <returns>source code</returns>
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            // Returns null unless the child grid uses the new check-all, matching the presence of
            // the SelectedCheckAll variable. The generated click copies the header value to every
            // line whose checkbox differs from it.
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

        /// <summary>
        /// This method generated the SelectedGridMultiRowItemSelected image click event.
        /// </summary>
        /// <returns>source code</returns>
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            // The generated row click recomputes the header. It starts True and turns False at the
            // first unchecked line. With three lines of which two are checked, SelectedCheckAll
            // ends False; with all three checked, it stays True.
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

        #endregion

        #region Parameters
        // Only the Drop event gets parameters, and only with drag and drop on. For grid variables
        // A (shown), B (key, hidden) and C (neither), the result is "&A, &B", in GridVariables
        // order.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (!AllowDragAndDrop)
            {
                return null;
            }
            if (method.InternalId == "SelectedGridDrop")
            {
                // Columns shown in the selected grid and key columns become drop parameters,
                // matching the members the Drop body assigns.
                return string.Join(", ", ChildGridNode.GridVariables
                    .Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey())
                    .Select(v => "&" + v.InternalName));
            }
            return null;
        }

        // No method keeps parameters the user typed; the generated list always replaces them.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        #region InitializationCode

        // The initialization code emits the old-style check-all header if needed, loads Items from
        // XMLItems, and sets SelectedGrid_Reload True so the next SelectedGridLoad rebuilds rows
        // from Items instead of reusing stale lines. It then hides XMLItems on the form.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
        }

        // Runs only when the child grid does not use the new check-all. The column title of the
        // row checkbox becomes raw HTML with an "allbox" checkbox whose onClick calls checkallgrid
        // with the variable name. TitleFormat 1 is set before it, and the class attribute is left
        // empty.
        public void AppendSelectedGridCheckallCode(StringBuilder sb)
        {
            if (!ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.AppendFormat("\r\n&{0}.TitleFormat = 1", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
            }
        }

        #endregion

        #region Variables Code
        // A null part yields no variables. The SDT is resolved and checked only when enumeration
        // starts, so the exception for a missing or non-collection SDT surfaces at the first
        // MoveNext, before any variable is returned. SelectedCheckAll is yielded under the same
        // check-all test that decides whether it is rendered and used.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (varParts == null)
            {
                yield break;
            }

            Jalnora.Genexus.Common.Objects.SDT parentSDT = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
            if (parentSDT == null || !parentSDT.SDTStructure.Root.IsCollection)
            {
                throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
            }

            Jalnora.Genexus.Common.Variable itemsVariable = new Jalnora.Genexus.Common.Variable(varParts);
            CommonHelpers.DefineVariableOnSDT(itemsVariable, parentSDT);
            yield return new FormVariable(itemsVariable, "Items");

            Jalnora.Genexus.Common.Variable itemVariable = new Jalnora.Genexus.Common.Variable(varParts);
            // The item variable is typed from the SDT level named after the SDT plus "Item". For
            // an SDT named Product, that is the level "ProductItem".
            CommonHelpers.DefineVariableOnSDTLevel(itemVariable, parentSDT, parentSDT.Name + "Item");
            yield return new FormVariable(itemVariable, "Item");

            yield return new FormVariable(
                    new Jalnora.Genexus.Common.Variable(varParts)
                    {
                        Type = eDBType.VARCHAR
                    },
                "XMLItems");
            yield return new FormVariable(
                    new Jalnora.Genexus.Common.Variable(varParts)
                    {
                        Type = eDBType.BOOLEAN
                    },
                "SelectedGrid_Reload");
            yield return new FormVariable(
                    new Jalnora.Genexus.Common.Variable(varParts)
                    {
                        Type = eDBType.BOOLEAN
                    },
                "SelectedGrid_MultiRowItemSelected");
            yield return new FormVariable(
                    new Jalnora.Genexus.Common.Variable(varParts)
                    {
                        Type = eDBType.NUMERIC
                    },
                "SelectedGrid_LoadCount");

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                yield return new FormVariable(
                        new Jalnora.Genexus.Common.Variable(varParts)
                        {
                            Type = eDBType.BOOLEAN
                        },
                    "SelectedCheckAll");
            }
        }

        #endregion

        #region Validations
        // Errors accumulate in output, but two paths stop early. A missing grid returns at once.
        // The member check below returns false at the first unmatched column, so only that one
        // name is reported, even if others also fail.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool result = true;

            // ChildGridNode is null when no grid child exists, including when there are no children.
            if (ChildGridNode == null)
            {
                output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                result = false;
                return result;
            }

            Jalnora.Genexus.Common.Objects.SDT parentSDT = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            if (!parentSDT.SDTStructure.Root.IsCollection)
            {
                output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
                result = false;
            }

            bool hasKeyInSelGrid = false;
            bool hasVisibleVariableInSelGrid = false;

            foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
            {
                // The |= operators let one key anywhere set hasKeyInSelGrid, and one shown column
                // set hasVisibleVariableInSelGrid, across all grid variables.
                hasKeyInSelGrid |= gridVariable.IsSelectedKey();
                hasVisibleVariableInSelGrid |= gridVariable.ShouldShowInSelectedGrid();
            }

            if(!hasKeyInSelGrid)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                result = false;
            }
            
            if(!hasVisibleVariableInSelGrid)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                result = false;
            }

            string vrName;
            bool found;
            Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem structItem;
            foreach (IGridVariableNode gridVariableNode in ChildGridNode.GridVariables)
            {
                if (gridVariableNode.IsSelectedKey() || gridVariableNode.ShouldShowInSelectedGrid())
                {
                    #region Check if every variable used as SelectedVariable exists on the SDT
                    vrName = gridVariableNode.GetEffectiveVariableName();
                    found = false;
                    // Only leaf SDTItem entries at the root level are searched, and string.Equals
                    // compares names case-sensitively. A column named ProductId does not match a
                    // member named productid or one nested in a sub-level.
                    foreach (Jalnora.Common.Helpers.Structure.IStructureItem item in parentSDT.SDTStructure.Root.Items)
                    {
                        structItem = (Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem)item;
                        if (structItem.IsLeafItem && structItem is Jalnora.Genexus.Common.Parts.SDT.SDTItem)
                        {
                            if (string.Equals((structItem as Jalnora.Genexus.Common.Parts.SDT.SDTItem).Name, vrName))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, vrName), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    #endregion
                }
            }
            return result;
        }
        #endregion

        #region Help
        // Gives one help row with three cells that name the component's parts in the order the
        // layouts place them.
        public string[][] GetRowsCells()
        {
            return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
        }

        public override int GetHelpPageId()
        {
            // Returns a fixed help page id for this node type.
            return 19930;
        }
        #endregion
    }
}
