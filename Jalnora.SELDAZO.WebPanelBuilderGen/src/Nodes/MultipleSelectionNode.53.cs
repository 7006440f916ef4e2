/*
 * Builds a form-designer node for a two-grid multiple selection on a web panel. A child grid
 * (GridNode, LayoutGridNode or FreeStyleGridNode) lists the candidates, and a second "selected
 * items" grid lists the rows the user has picked. The node emits form markup in two layouts: a
 * classic table through GetWebForm and a responsive one through GetAbstractWebForm. It declares
 * its hidden variables, controls and events through class attributes and generates the code text
 * for the Add, Remove, drop, load and check-all events. Between events the selection is kept as
 * XML: generated code reads XMLItems into the Items collection with FromXml, changes Items, and
 * writes it back with ToXml.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Interfaces.Nodes;
using Artech.Genexus.Common.Highlight;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties.HTMLSFL;
using LanviRa.Utils.Resources;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Assemblies.NodeDefinitions;
using Jalnora.SELDAZO.Common.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each MethodDef, ControlDef and VariableDef is the id that the code
    // below passes to GetEventNameFromId, GetControlNameFromId or GetVariableNameFromId. The
    // string argument is a name pattern containing {InternalName}. Renaming an id here means
    // renaming every lookup of it in this class.
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    [MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
    [ControlDef("GridSelectedItems", ControlType_Enum.Others, ControlVisibilityType_Enum.Hidden, "SelectedGrid_{InternalName}")]
    [MethodDef("IsInCollection", MethodType_Enum.Method, MethodVisibilityType_Enum.Hidden, "'IsInCollection({InternalName})'")]
    [ControlDef("RemoveItem", ControlType_Enum.Others, ControlVisibilityType_Enum.Hidden, "{InternalName}_Add", true)]
    [ControlDef("AddItem", ControlType_Enum.Others, ControlVisibilityType_Enum.Hidden, "{InternalName}_Remove", true)]
    [MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "SelectedGrid_{InternalName}.Load")]
    [MethodDef("U_AddMultipleSelection", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_AddMultipleSelection({InternalName})'")]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'")]
    [MethodDef("LoadOtherColumns", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'")]
    [MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Add({InternalName})'", true)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableGridContainerMultipleSelection_{InternalName}", true)]
    [MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "&SelectedCheckAll_{InternalName}.Click", true)]
    [MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'Remove({InternalName})'", true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "SelectedUItemsMainTable_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Hidden, "Reload_{InternalName}")]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Hidden, "SelectedGridLoadCount_{InternalName}")]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Hidden, "SelectedGridMultiRowItemSelected_{InternalName}")]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Hidden, "SelectedCheckAll_{InternalName}")]
    [VariableDef("Item", VariableVisibilityType_Enum.Hidden, "{InternalName}Item", true)]
    [VariableDef("Items", VariableVisibilityType_Enum.Hidden, "{InternalName}Items", true)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.Hidden, "XMLItems_{InternalName}")]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {

        #region Properties
        // This SDT must have a collection root. GetVariables types Items and Item from it, and
        // InternalValidateData matches the grid variables against its leaf items. NotNull together
        // with AllowNone = false stops the designer from leaving it unset.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowMissingObject = false, AllowNone = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        // IsVisibleProperty shows this property only when the form generator is not
        // WorkWithPlus80. Only the classic GetSelectedGrid reads it, where it wraps the selected
        // grid in a scroll section.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("Appearance")]
        [DefaultValue(false)]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { this.SetPropertyValue("Scroll", value); }
        }

        // This property is visible only while Scroll is on. GetSelectedGrid writes it as the
        // HEIGHT section property only when it is non-empty.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [System.ComponentModel.Category("Appearance")]
        [DefaultValue("")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }

        // This property is visible only while Scroll is on. GetSelectedGrid writes it as the WIDTH
        // section property only when it is non-empty.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [System.ComponentModel.Category("Appearance")]
        [DefaultValue("")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        // Both layouts pass this class, through ToString, as the theme of the selected grid.
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Appearance")]
        [Description("Selected Grid Class")]
        [DefaultValue("Grid_WorkWith")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        // GetDefaultValue takes the default from the panel settings. The EntityKey of this image
        // becomes the source of the Add button in both layouts, so it must reference an image when
        // markup is generated.
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { this.SetPropertyValue("AddImage", value); }
        }

        // GetDefaultValue takes the default from the panel settings. The EntityKey of this image
        // becomes the source of the Remove button in both layouts.
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { this.SetPropertyValue("RemoveImage", value); }
        }

        // GetDefaultValue takes the default from the panel settings. When this is true, the
        // selected grid gets AllowDrag and AllowDrop, GenerateSelectedGridDropMethod emits a body,
        // and GetMethodParameters gives the drop event its parameters.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { this.SetPropertyValue("AllowDragAndDrop", value); }
        }
        #endregion

        #region NodePropertyDefinition
        #region Responsive
        // This property is visible only under WorkWithPlus80. Its default is the JSON value in
        // GetDefaultValue, and only GetAbstractWebForm reads it, for the outer responsive table.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion

        #endregion

        #region Mehods

        #region Visibilidad de propiedades
        // Visibility depends on the WebFormGenerator of the root WebFormNode, so the root is
        // expected to be a WebFormNode. ResponsiveSizes and Scroll are mutually exclusive, and
        // Height and Width need Scroll as well as a non-WorkWithPlus80 generator. Any other name
        // throws, so a new property that gets a visible resolver also needs a case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus80;
                case "Scroll":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WorkWithPlus80;
                case "Height":
                case "Width":
                    // Scroll is read from the property bag passed in, not from this.Scroll, so the
                    // answer follows the value the designer is currently evaluating.
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WorkWithPlus80;
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region Valor por defecto de propiedades
        // This supplies defaults for properties that carry a default resolver. Every handled case
        // returns true with value set, and an unknown name throws instead of returning false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The settings are read before the switch, even though the ResponsiveSizes case does
            // not use them.
            WebPanelDesignerSettings wwpsettings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
                    // ResponsiveSizesConverter parses this JSON text into the default layout. It
                    // defines an sm scale and an lg scale, each with one row of two cells.
                    value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                    return true;
                case "AddImage":
                    value = wwpsettings.AddImage;
                    break;
                case "RemoveImage":
                    value = wwpsettings.RemoveImage;
                    break;
                case "AllowDragAndDrop":
                    value = wwpsettings.AllowDragAndDrop;
                    break;
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return true;
        }
        #endregion

        #region Recuperacion de tipos hijos permitidos
        // The three grid types are offered only while no BaseGridNode child exists, and
        // AttributesNode only while none exists. As a result the designer offers at most one grid
        // child and one attributes child.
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
        #endregion

        #region Recuperacion de comandos

        // With no children, this offers the three commands that create the grid from a
        // transaction, a data provider or an SDT. Once a grid child exists, it offers
        // CommandGenerateDataSDT. A node with no children has no grid, so the two groups never
        // appear together.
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

        #endregion

        // Both layouts start the selected grid from these properties. Sortable is always false,
        // and AllowDrag and AllowDrop are added together only when AllowDragAndDrop is on. Each
        // call returns a new dictionary, so callers may clear and reuse it.
        private Dictionary<string, object> GetPropertiesForSelectedGrid()
        {
            Dictionary<string, object> ht = new Dictionary<string, object>();
            ht.Add("Sortable", false);
            if (AllowDragAndDrop)
            {
                ht.Add("AllowDrag", true);
                ht.Add("AllowDrop", true);
            }
            return ht;
        }

        private BaseGridNode ChildGridNode
        {
            // Returns the grid child wherever it sits among the children. This is null when there
            // is no BaseGridNode child.
            get { return this.GetChildByType<BaseGridNode>(); }
        }
        #region Generacion de WebForm
        // The classic layout is one table row with three cells: the child grid, the Remove and Add
        // image buttons, and XMLItems followed by the selected grid. Without a grid child this
        // throws instead of emitting partial markup. The image names are built here as
        // {InternalName}_Remove and {InternalName}_Add.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, string.Empty));

                sb.Append("<TR>");
                sb.Append("<TD valign=\"top\">");
                sb.Append(ChildGridNode.GetWebForm(webFormPart));
                sb.Append("</TD>");

                sb.Append("<TD>");

                // Each image gets its own dictionary, so the Remove tooltip's alt cannot end up on
                // the Add image. The alt entry is added only when the tooltip is non-empty.
                Dictionary<string, object> ht = new Dictionary<string, object>();
                WebPanelDesignerSettings wwpsettings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                if (!string.IsNullOrEmpty(wwpsettings.RemoveImageTooltip))
                    ht.Add("alt", wwpsettings.RemoveImageTooltip);

                // The click event is the Remove event name, which links this button to the code
                // that GenerateRemoveMethod produces.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(String.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), wwpsettings.RemoveImageTooltip, ht));

                ht = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(wwpsettings.AddImageToolTip))
                    ht.Add("alt", wwpsettings.AddImageToolTip);

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(String.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), wwpsettings.AddImageToolTip, ht));
                sb.Append("</TD>");

                sb.Append("<TD valign=\"top\">");
                // XMLItems sits on the form next to the selected grid because every generated
                // event reads and writes the selection through it. AppendInitializationCode hides
                // it at start-up.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
                sb.Append(GetSelectedGrid(webFormPart));

                sb.Append("</TD>");
                sb.Append("</TR>");

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

                return sb.ToString();
            }
            else
                throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }
        // With Scroll on, the section is named Section_Scroll and takes WIDTH and HEIGHT only for
        // non-empty values. For example, Width "300px" with an empty Height gives only WIDTH. With
        // Scroll off, the section has an empty name and no properties.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            var ht = GetPropertiesForSelectedGrid();
            var sectionProperties = new Dictionary<string, object>();
            string sectionName = string.Empty;

            if (this.Scroll)
            {
                if (!string.IsNullOrEmpty(this.Width))
                {
                    sectionProperties.Add("WIDTH", this.Width);
                }
                if (!string.IsNullOrEmpty(this.Height))
                {
                    sectionProperties.Add("HEIGHT", this.Height);
                }
                sectionName = "Section_Scroll";
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection(string.Empty, sectionName, sectionProperties));

            WebPanelDesignerSettings wwpsettings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            // When the child grid uses the new check-all, the selected grid goes into a two-cell
            // table with the SelectedCheckAll checkbox in the first cell. The same test closes
            // that table after the grid, so the two checks must stay identical.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), wwpsettings.CheckAllAndGridContainerClass));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), wwpsettings.CheckAllClass));
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, ht));
            // The first column is the row checkbox. The Remove, CheckAll and SelectedClick code
            // reads it per line.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

            // ht has already configured the grid. It is now cleared and refilled with ColReadOnly
            // so that every copied column is read-only.
            ht.Clear();
            ht.Add("ColReadOnly", true);
            // A column is emitted for each child-grid variable that is a selected key or is marked
            // to show. ShouldShowInSelectedGrid is passed as the flag argument, so a key that is
            // not marked to show is still emitted, with that flag false.
            foreach (IGridVariableNode v in this.ChildGridNode.GridVariables)
            {
                if (((v as IGridItem).IsSelectedKey()) || ((v as IGridVariableNode).ShouldShowInSelectedGrid()))
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(v.SelectedVariableName, "Attribute_Grid", ((v as IGridItem).Description), ((v as IGridVariableNode).ShouldShowInSelectedGrid()), null, ht));
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }

            // The attributes child is rendered in its own section after the grid, inside the outer
            // section that the final EndSection closes.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }
            sb.Append(WebFormHelper.EndSection());

            return sb.ToString();
        }
        #endregion

        #region library support
        // The responsive layout is one outer table sized by ResponsiveSizes, with three cells: the
        // child grid aligned to the top, a nested table with Remove above Add, and a table holding
        // XMLItems and the selected grid. It throws when there is no grid child. Unlike the
        // classic layout, control names come from the RemoveItem and AddItem ids.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            var baseGridNode = this.GetChildByType<BaseGridNode>();
            if (baseGridNode != null)
            {
                StringBuilder sb = new StringBuilder();
                WebPanelDesignerSettings wwpsettings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), wwpsettings.MultipleSelectionContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), wwpsettings.MultipleSelectionActionsContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> ht = new Dictionary<string, object>();

                // When a tooltip exists it is set as both alt and title. With no tooltip, neither
                // key is added.
                if (!string.IsNullOrEmpty(wwpsettings.RemoveImageTooltip))
                {
                    ht.Add("alt", wwpsettings.RemoveImageTooltip);
                    ht.Add("title", wwpsettings.RemoveImageTooltip);
                }
                // eventGX is added whether or not a tooltip exists, so the image is always bound
                // to the Remove event.
                ht.Add("eventGX", this.GetEventNameFromId("Remove"));
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), ht));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                ht = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(wwpsettings.AddImageToolTip))
                {
                    ht.Add("alt", wwpsettings.AddImageToolTip);
                    ht.Add("title", wwpsettings.AddImageToolTip);
                }
                // This binds the Add image to the Add event, whose body GenerateAddMethod
                // produces.
                ht.Add("eventGX", this.GetEventNameFromId("Add"));
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), ht));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // The settings already read are passed on, so the selected grid does not fetch
                // them a second time.
                sb.Append(GetAbstractSelectedGrid(webFormPart, wwpsettings));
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

        // This method opens a responsive container whose first row holds the selected grid and,
        // when an AttributesNode child exists, whose second row holds it in its own responsive
        // table. It mirrors GetSelectedGrid for the responsive layout, including the optional
        // check-all wrapper.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart,WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            var gridProperties = GetPropertiesForSelectedGrid();
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                var checkAllProperties = new Dictionary<string, object>();
                // With labelPosition set to None, the check-all checkbox is rendered without a
                // label next to it.
                checkAllProperties["labelPosition"] = "None";
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, gridProperties));

            var ht = new Dictionary<string, object>();
            ht["ColumnClass"] = "LanviRaGridColumn";
            // The row checkbox column gets the LanviRaGridColumn class and the CheckBoxInGrid
            // theme.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, ht));

            foreach (IGridVariableNode v in this.ChildGridNode.GridVariables)
            {
                if ((v as IGridItem).IsSelectedKey() ||  (v as IGridVariableNode).ShouldShowInSelectedGrid())
                {
                    var ht1 = new Dictionary<string, object>();
                    // A column that is a VariableNode starts from its own grid properties, and any
                    // other column starts from an empty dictionary. The four keys set next
                    // overwrite whatever those properties held.
                    if (v is VariableNode)
                        ht1 = (v as VariableNode).GetPropertiesForGridVariable();
                    ht1["ReturnOnClick"] = false;
                    ht1["ColReadOnly"] = true;
                    // The responsive column classes are built from the item's ExtraSmall, Small,
                    // Medium and Large flags and joined with spaces into one ColumnClass value.
                    ht1["ColumnClass"] = string.Join(" ",WebLayoutHelper.GetResponsiveColumnClasses(false, (v as IGridItem).ShowInExtraSmall, (v as IGridItem).ShowInSmall, (v as IGridItem).ShowInMedium, (v as IGridItem).ShowInLarge).ToArray());
                    // Column visibility follows the item's own Visible flag, unlike the classic
                    // layout, which passes ShouldShowInSelectedGrid.
                    ht1["ColVisible"] = (v as IGridItem).Visible;

                    sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(v.SelectedVariableName, "Attribute_Grid", ((v as IGridItem).Description), null, ht1));
                }
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            }
            // These calls close the cell and row opened at the start of the method, whether or not
            // the check-all wrapper was emitted.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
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
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
            
            return sb.ToString();
        }
        #endregion library

        #region Code Generation

        // Both public user hooks get the same stub body of one comment line. The Add, Remove and
        // drop code call them with Do after Items has changed, so user code added there sees the
        // updated collection.
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return sb.ToString();
        }

        // This returns null when drag and drop is off. When it is on, the generated code loads
        // Items, runs IsInCollection, and only when the dropped row is absent builds an Item from
        // its key and shown fields, adds it and rewrites XMLItems. It then clears the child grid's
        // ItemSelected, calls the add hook, and refreshes both grids under smooth UX.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (!this.AllowDragAndDrop)
                return null;

            bool hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            // The leading line break makes the generated body start on a new line.
            sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
            // InCollection is a variable of the root form, not of this node. IsInCollection sets
            // it just before this test.
            sb.AppendFormat("If not &{0}\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
            sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
            foreach (var v in this.ChildGridNode.GridVariables)
            {
                if ((v as IGridVariableNode).ShouldShowInSelectedGrid() || (v as IGridItem).IsSelectedKey())
                    sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), (v as IGridItem).InternalName);
            }
            sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
            sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            sb.AppendLine("EndIf");
            sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
            sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
            // When the child grid uses the new row selection, it appends its own remove-item
            // subroutine code to the same builder.
            if (this.ChildGridNode.ShouldGenerateNewRowSelection())
            {
                this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
            }
            // Under smooth UX both grids are refreshed, so the source grid and the selected grid
            // redraw from the changed state.
            if (hasSmoothUX)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
            }
            return sb.ToString();
        }

        // The default body is empty. The SelectedGridLoad code calls this hook once per rebuilt
        // row, after the columns are copied and before Load, so user code can fill extra row
        // variables.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }


        // When Reload is False, the generated code reloads the existing lines unchanged. When
        // Reload is True, it walks Items with a counter starting at 1 and exits once the counter
        // exceeds Count. For example, with 2 items it loads rows 1 and 2, and at 3 it exits. Each
        // rebuilt row copies the key and shown fields, calls LoadOtherColumns, and then runs Load.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // The rows load unchecked, so the header check-all also starts unchecked.
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
            }
            sb.AppendFormat("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload"));
            sb.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId("GridSelectedItems"));
            sb.Append("\r\n\t\tLoad");
            sb.Append("\r\n\tEndFor");
            sb.Append("\r\nElse");
            // LoadCount is reset to 0 and incremented before use, so the first Item(&LoadCount)
            // lookup reads position 1.
            sb.AppendFormat("\r\n\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.Append("\r\n\tDo While True");
            sb.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
            sb.Append("\r\n\t\t\texit");
            sb.AppendLine("\r\n\t\tEndIf");
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // Under the new check-all, each rebuilt row's checkbox is cleared before Load.
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
            }
            foreach (var v in this.ChildGridNode.GridVariables)
            {
                if ((v as IGridItem).IsSelectedKey() || (v as IGridVariableNode).ShouldShowInSelectedGrid())
                    sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", (v as IGridVariableNode).SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), (v as IGridItem).InternalName);
            }
            sb.AppendFormat("\r\n\t\tDo {0}",this.GetEventNameFromId("LoadOtherColumns"));
            sb.Append("\r\n\t\tLoad");
            sb.AppendLine("\r\n\tEndDo");
            sb.Append("\r\nEndIf");

            return sb.ToString();
        }

        // The generated code sets the root-level InCollection to False and scans Items. It sets
        // the flag to True and exits on the first item whose key fields all equal the current
        // row's effective variables. The comparisons are joined with " And ", for example "&A =
        // &Item.A And &B = &Item.B" for two keys.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("&{0} = False\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
            sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
            sb.Append("\tIf ");
            List<string> comp = new List<string>();
            foreach (var v in ChildGridNode.GridVariables)
            {
                if ((v as IGridItem).IsSelectedKey())
                    comp.Add(string.Format("&{0} = &{1}.{2}", (v as IGridVariableNode).GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), (v as IGridItem).InternalName));
            }
            // InternalValidateData reports a grid with no selected key, which would leave this
            // condition empty.
            sb.AppendLine(string.Join(" And ", comp.ToArray()));
            sb.AppendFormat("\t\t&{0} = True\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
            sb.AppendLine("\t\texit");
            sb.Append("\tEndIf\r\n");
            sb.Append("EndFor\r\n");
            return sb.ToString();
        }

        // The generated code loads Items and visits each checked line of the selected grid. For
        // each one it finds the matching item by its key fields and removes it by the position
        // that IndexOf returns. Afterwards it clears the row checkbox, writes XMLItems, calls the
        // remove hook, and refreshes under smooth UX.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
            sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
            sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
            // LoadCount is reused to hold the position of the match. It is reset to 0 for each
            // checked line, so a line with no matching item removes nothing because of the <> 0
            // test.
            sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
            sb.Append("\r\n\t\t\tIf ");
            List<string> comp = new List<string>();
            foreach (var v in this.ChildGridNode.GridVariables)
            {
                if ((v as IGridItem).IsSelectedKey())
                    comp.Add(string.Format("&{0} = &{1}.{2}", (v as IGridVariableNode).SelectedVariableName, this.GetVariableNameFromId("Item"), (v as IGridItem).InternalName));
            }
            sb.Append(string.Join(" And ", comp.ToArray()));
            sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
            sb.Append("\r\n\t\t\t\texit");
            sb.Append("\r\n\t\t\tEndIf");
            sb.Append("\r\n\t\tEndFor");
            sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.Append("\r\n\t\tEndIf");
            sb.Append("\r\n\tEndIf");
            sb.Append("\r\nEndFor");
            // After the loop the checkbox variable is cleared so it does not carry over to the
            // next event.
            sb.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
            // XMLItems is written only after all removals, so later events and reloads see the
            // reduced list.
            sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));

            if (hasSmoothUX)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
            }

            return sb.ToString();
        }

        // The generated code loads Items and walks the source grid's selected rows through its
        // multirow iterator (ResetMultirowIterator, GetNextMultirowItem, MultiRowHasNext). For
        // each row it builds a new Item from the key and shown fields and adds it. It then writes
        // XMLItems, calls the add hook, and refreshes under smooth UX.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

            // Under the new row selection, the scope code and the clean-up code come from
            // BaseStandaloneAction using AddActionRowSelectionScope from the settings. Only items
            // with GenerateRowSelectionVariable are copied, taken from their row-selection
            // variables. The else branch copies effective variable values and clears ItemSelected
            // instead.
            if (this.ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings wwpsettings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, wwpsettings.AddActionRowSelectionScope);
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
                foreach (var v in this.ChildGridNode.GridVariables)
                {
                    if (((v as IGridVariableNode).ShouldShowInSelectedGrid() || (v as IGridItem).IsSelectedKey()) && (v as IGridItem).GenerateRowSelectionVariable)
                        sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + (v as IGridItem).InternalName + " = &" + (v as IGridItem).GridRowSelectionVariableName);
                }
                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");
                BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, wwpsettings.AddActionRowSelectionScope);
            }
            else
            {
                sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendFormat("Do While &{0} = True\r\n", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
                sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
                foreach (var v in this.ChildGridNode.GridVariables)
                {
                    if ((v as IGridVariableNode).ShouldShowInSelectedGrid() || (v as IGridItem).IsSelectedKey())
                        sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), (v as IGridItem).InternalName, (v as IGridVariableNode).GetEffectiveVariableName());
                }
                sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
                sb.AppendFormat("\tDo {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendFormat("EndDo\r\n");
                sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
            }

            // XMLItems is written before the add hook so the hook sees the new list. It is written
            // again after the hook so that any change the hook makes to Items is kept as well.
            sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
            sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

            if (hasSmoothUX)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
            }

            return sb.ToString();
        }

        // This produces a body only under the new check-all and returns null otherwise. Each
        // line's checkbox is set to the header value, and lines that already match are left
        // untouched.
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
            else
                return null;
        }

        // The header is recomputed from the rows: it is set to True, then set to False if any line
        // is unchecked. For example, three rows with one unchecked give False. Without the new
        // check-all this returns null.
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
            else
                return null;
        }
        
        // Only the drop event gets parameters, and only with drag and drop on. The result is the
        // comma-separated &InternalName of each variable shown in the selected grid, in grid
        // order, for example "&A, &B". Every other case returns null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (!AllowDragAndDrop)
                return null;
            if (method.InternalId == "SelectedGridDrop")
                return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => (v as IGridVariableNode).ShouldShowInSelectedGrid()).Select(v => "&" + (v as IGridItem).InternalName));
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region Metodos privados

        // This appends the panel start-up code: the old-style check-all title when it applies, a
        // blank line, Items loaded from XMLItems, Reload set to True, and XMLItems hidden.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            // With Reload set to True, the next SelectedGridLoad takes the branch that rebuilds
            // the rows from Items instead of reloading existing lines.
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
        }

        // This code is emitted only when the child grid does not use the new check-all. It
        // replaces the checkbox column title with an HTML checkbox whose onClick calls
        // checkallgrid with the column's variable name. {0} fills both the variable reference and
        // the quoted name, and the class is left empty.
        public void AppendSelectedGridCheckallCode(StringBuilder sb)
        {
            if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
            }
        }
        #endregion

        #region Variables
        // A null part yields nothing. Otherwise the SDT must resolve with a collection root, or
        // this throws. Because this is an iterator, the throw happens during enumeration, not at
        // the call. SelectedCheckAll is declared only under the new check-all, matching its
        // conditional use in the markup and in the generated code.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (varParts != null)
            {
                SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;
                if (sdt != null && sdt.SDTStructure.Root.IsCollection)
                {
                    Variable v2 = new Variable(varParts);
                    CommonHelpers.DefineVariableOnSDT(v2, sdt);
                    yield return new FormVariable(v2, "Items");

                    v2 = new Variable(varParts);
                    // Item is typed on the SDT level named with the SDT's name followed by "Item".
                    CommonHelpers.DefineVariableOnSDTLevel(v2, sdt, sdt.Name + "Item");
                    yield return new FormVariable(v2, "Item");

                    v2 = new Variable(varParts);
                    v2.Type = eDBType.VARCHAR;
                    yield return new FormVariable(v2, "XMLItems");

                    v2 = new Variable(varParts);
                    v2.Type = eDBType.BOOLEAN;
                    yield return new FormVariable(v2, "SelectedGrid_Reload");

                    v2 = new Variable(varParts);
                    v2.Type = eDBType.BOOLEAN;
                    yield return new FormVariable(v2, "SelectedGrid_MultiRowItemSelected");

                    v2 = new Variable(varParts);
                    v2.Type = eDBType.NUMERIC;
                    yield return new FormVariable(v2, "SelectedGrid_LoadCount");

                    if (this.ChildGridNode.ShouldGenerateNewCheckAll())
                    {
                        v2 = new Variable(varParts);
                        v2.Type = eDBType.BOOLEAN;
                        yield return new FormVariable(v2, "SelectedCheckAll");
                    }
                }
                else
                    throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
            }
        }
        #endregion

        #endregion

        // Without a grid child this returns false at once, because every later check reads the
        // grid. The SDT root error, the missing-key error and the no-shown-variable error are all
        // collected before the name check runs.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            bool valid = true;
            if (this.ChildGridNode == null)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultipleSelectionErrorChildGridNotFound, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
                valid = false;
                return valid;
            }

            // The SDT is resolved against the form part's model, the same lookup GetVariables
            // makes against the variables part's model.
            SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
            if (!sdt.SDTStructure.Root.IsCollection)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
                valid = false;
            }

            bool anyKey = false;
            bool any = false;
            // The |= accumulates over every variable, so one key anywhere and one shown variable
            // anywhere satisfy the two rules, even when they are different variables.
            foreach (var p in this.ChildGridNode.GridVariables)
            {
                anyKey |= (p as IGridItem).IsSelectedKey();
                any |= (p as IGridVariableNode).ShouldShowInSelectedGrid();
            }
            if (!anyKey)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultipleSelectionGridMustHaveKey, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
                valid = false;
            }
            if (!any)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
                valid = false;
            }

            foreach (IGridVariableNode gridVar in this.ChildGridNode.GridVariables)
            {
                if ((gridVar as IGridItem).IsSelectedKey() || gridVar.ShouldShowInSelectedGrid())
                {
                    string variableName = gridVar.GetEffectiveVariableName();
                    bool found = false;
                    // Only the direct items of the SDT root are searched. The match needs a leaf
                    // SDTItem whose Name equals the effective variable name, compared with
                    // string.Equals, which is ordinal and case-sensitive.
                    foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
                    {
                        if (item.IsLeafItem && item is SDTItem && string.Equals((item as SDTItem).Name, variableName))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
                        // The method stops at the first grid variable that has no match, so later
                        // mismatches are not reported in the same run.
                        return false;
                    }
                }
            }
            return valid;
        }
        #region IGetRowsCells Members

        // The single row of three labels names the three cells that both layouts emit, in the same
        // order.
        public string[][] GetRowsCells()
        {
            return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 19930;
        }
    }
}
