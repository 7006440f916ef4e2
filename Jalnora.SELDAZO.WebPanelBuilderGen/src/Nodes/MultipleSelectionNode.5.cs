/*
 * Generates a two-grid multiple selection for a web panel: the child grid holds the source rows,
 * Add and Remove image actions move rows across, and a second grid lists the chosen rows. The
 * chosen rows live in the Items variable, an SDT collection. Each generated event rebuilds Items
 * from the XMLItems form variable with FromXml and writes it back with ToXml, so XMLItems is the
 * copy of the list that lasts between events. The form markup, in classic or responsive layout,
 * and the event bodies are both built from the same per-variable rules (IsSelectedKey or
 * ShouldShowInSelectedGrid). InternalValidateData checks that the child grid exists and that each
 * of those variables has a matching leaf item in the SDT.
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
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class attributes declare the variables, controls and events this node adds to the panel.
    // Each name is built from a template holding {InternalName}, so two nodes named Orders and
    // Products get separate variables such as OrdersItems and ProductsItems. Each Generate method
    // below is tied to one of these ids through BaseDesignerNodeMethodImplementer. An id added
    // here with no matching implementer gets no body from this class.
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    [MethodDef("IsInCollection", MethodType_Enum.Utility, MethodVisibilityType_Enum.Protected, "'IsInCollection({InternalName})'", false)]
    [VariableDef("Item", VariableVisibilityType_Enum.Protected, "{InternalName}Item", true)]
    [VariableDef("Items", VariableVisibilityType_Enum.Protected, "{InternalName}Items", true)]
    [MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Utility, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]
    [MethodDef("U_AddMultipleSelection", MethodType_Enum.Utility, MethodVisibilityType_Enum.Private, "'U_AddMultipleSelection({InternalName})'", false)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Protected, "SelectedGridLoadCount_{InternalName}", false)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Protected, "Reload_{InternalName}", false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Protected, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Protected, "SelectedCheckAll_{InternalName}", false)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.Protected, "XMLItems_{InternalName}", false)]
    [MethodDef("LoadOtherColumns", MethodType_Enum.Utility, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
    [ControlDef("GridContainer", ControlType_Enum.TABLE, ControlVisibilityType_Enum.Protected, "GridContainer_{InternalName}", false)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.RESPONSIVE_TABLE, ControlVisibilityType_Enum.Protected, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.RESPONSIVE_TABLE, ControlVisibilityType_Enum.Protected, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("AddItem", ControlType_Enum.TABLE, ControlVisibilityType_Enum.Protected, "{InternalName}_Remove", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.RESPONSIVE_TABLE, ControlVisibilityType_Enum.Protected, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.RESPONSIVE_TABLE, ControlVisibilityType_Enum.Protected, "TableGridContainerMultipleSelection_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.RESPONSIVE_TABLE, ControlVisibilityType_Enum.Protected, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("GridSelectedItems", ControlType_Enum.TABLE, ControlVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}", false)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.RESPONSIVE_TABLE, ControlVisibilityType_Enum.Protected, "SelectedUItemsMainTable_{InternalName}", true)]
    [ControlDef("RemoveItem", ControlType_Enum.TABLE, ControlVisibilityType_Enum.Protected, "{InternalName}_Add", true)]
    [MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Remove({InternalName})'", true)]
    [MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}.Load", false)]
    [MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
    [MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&SelectedCheckAll_{InternalName}.Click", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Add({InternalName})'", true)]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Properties

        // Must point to an SDT whose root is a collection. GetVariables throws and
        // InternalValidateData reports an error otherwise. Items is typed on this SDT, and Item is
        // typed on its level named after the SDT plus "Item".
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Read only by GetSelectedGrid, the classic layout. IsVisibleProperty shows it only when
        // the root form does not use the WebFormPanel generator.
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [Category("Appearance")]
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Added to the scroll section as HEIGHT only when Scroll is true and the value is not
        // empty. The value is checked by MeasureValidResolver.
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // Added as WIDTH under the same conditions as Height. For example, Scroll true with Width
        // "300px" and an empty Height gives a section that has only WIDTH set.
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [DefaultValue("")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Its ToString result is passed as the class of the selected grid in both the classic
        // BeginGrid and the responsive BeginSimpleGrid.
        [DefaultValue("Grid_WorkWith")]
        [Description("Selected Grid Class")]
        [Category("Appearance")]
        [NodePropertyDefinition()]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // Default comes from the designer settings through GetDefaultValue. Its EntityKey string
        // is the image reference in both layouts, and NotNull keeps that reference from being
        // empty.
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeDefaultValueResolver()]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        // Same rules as AddImage. The image is bound to the Remove event and is rendered before
        // the Add image in both layouts.
        [BaseDesignerNodeDefaultValueResolver()]
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // Controls three things: the AllowDrag and AllowDrop grid properties, whether the Drop
        // event gets a body, and whether Drop gets parameters. Its default comes from the designer
        // settings.
        [BaseDesignerNodeDefaultValueResolver()]
        [NodePropertyDefinition()]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Visible only when the root form uses the WebFormPanel generator, which is the opposite
        // of Scroll. Its default is the fixed layout parsed in GetDefaultValue.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Decides property visibility from the root form's generator type. The root element is
        // read as a WebFormNode. Height and Width read Scroll from the property bag being edited
        // rather than from the stored value, so they appear as soon as Scroll is ticked. A
        // property that declares a visible resolver but has no case here makes this method throw.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Scroll":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebFormPanel;
                case "Height":
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebFormPanel;
                case "Width":
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebFormPanel;
                case "ResponsiveSizes":
                    return ((FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebFormPanel;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
        #endregion
        #region Default values methods

        // Supplies defaults for properties marked with BaseDesignerNodeDefaultValueResolver. The
        // images and the drag flag are copied from WebPanelDesignerSettings, so changing the
        // settings changes the defaults of nodes created afterwards. Any other property name
        // throws, so a new resolver-backed property needs its own case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "AddImage":
                    WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.AddImage;
                    return true;
                case "RemoveImage":
                    settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RemoveImage;
                    return true;
                case "AllowDragAndDrop":
                    settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.AllowDragAndDrop;
                    return true;
                case "ResponsiveSizes":
                    var converter = new ResponsiveSizesConverter();
                    // The JSON holds two scale entries, sm and lg. Each has one row of two cells,
                    // and the second cell has width 8 and offset 0 in both. The first cell has
                    // width 50 in sm and is left empty in lg.
                    value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                    return true;

            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        #endregion

        #region BaseDesigner members (child/parent)

        // Offers the three grid kinds only while no BaseGridNode child exists, and offers
        // AttributesNode only while none exists. The designer is therefore offered at most one of
        // each.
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
        #endregion

        #region IGetCommands Members

        // With no children, offers the three ways to create the grid, from a transaction, a data
        // provider or an SDT. Once a grid child exists, offers generating the data SDT instead. A
        // node whose only child is an AttributesNode gets neither set of commands.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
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
        #region IWebFormGenerator Members

        // Sortable is always false. AllowDrag and AllowDrop are added only with drag and drop on.
        // A new dictionary is returned on each call, which lets GetSelectedGrid clear and reuse it
        // after the grid has been opened.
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

        // Assumes the grid is the first child. If another node, such as an AttributesNode, comes
        // first, the as-cast yields null. Every method that builds markup or events goes through
        // this property, and InternalValidateData reports the null case as a missing grid.
        private BaseGridNode ChildGridNode
        {
            get { return this.Children[0] as BaseGridNode; }
        }

        // Classic layout: one table row with three cells, matching the labels in GetRowsCells. The
        // cells hold the child grid, then the Remove and Add images, then the hidden XMLItems
        // variable and the selected grid. Throws when no grid child exists.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder code = new StringBuilder();
                code.Append(WebForm.BeginTable(this.InternalName, string.Empty));
                code.Append("<TR>");
                code.Append("<TD valign=\"top\">");
                code.Append(this.ChildGridNode.GetWebForm(webFormPart));
                code.Append("</TD>");
                code.Append("<TD>");
                Dictionary<string, object> properties = new Dictionary<string, object>();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                // The alt attribute is set only for a tooltip that is not empty. The tooltip
                // itself is always passed, even when empty.
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    properties.Add("alt", settings.RemoveImageTooltip);
                }
                code.Append(WebForm.Image(String.Format("{0}_Remove", this.InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));

                // A fresh dictionary is used here so the Remove image's alt value is not carried
                // over to the Add image.
                properties = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    properties.Add("alt", settings.AddImageToolTip);
                }
                code.Append(WebForm.Image(String.Format("{0}_Add", this.InternalName), "Image_Action", AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
                code.Append("</TD>");
                code.Append("<TD valign=\"top\">");
                // XMLItems is placed on the form so the serialized list is posted back with the
                // page. AppendInitializationCode hides it at start-up.
                code.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
                code.Append(GetSelectedGrid(webFormPart));
                code.Append("</TD>");
                code.Append("</TR>");
                code.Append(WebForm.EndTable());

                return code.ToString();
            }

            throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Builds the selected grid for the classic layout. The nesting is an optional scroll
        // section, an optional check-all table, the grid, and then the attributes node, each
        // closed in reverse order.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {

            StringBuilder code = new StringBuilder();
            Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
            Dictionary<string, object> sectionProperties = new Dictionary<string, object>();

            string divName = string.Empty;
            // Without Scroll, the section is opened with an empty name and no size properties.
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
                divName = "Section_Scroll";
            }
            code.Append(WebForm.BeginSection("", divName, sectionProperties));

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            // The check-all table and cell opened here are closed after EndGrid under the same
            // test. Both tests must stay the same, or the markup is left unbalanced.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                code.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                code.Append(WebForm.BeginTableRow());
                code.Append(WebForm.BeginTableCell());
                code.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                code.Append(WebForm.EndTableCell());
                code.Append(WebForm.BeginTableCell());
            }

            code.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, properties));
            // The first column is the per-row checkbox, which Remove and the check-all events read
            // and set.
            code.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
            // The drag and sort settings have already been consumed by BeginGrid. From here on,
            // the same dictionary makes every data column read-only.
            properties.Clear();
            properties.Add("ColReadOnly", true);
            foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
            {
                // Key variables are emitted even when not shown: ShouldShowInSelectedGrid is
                // passed as the column's visible flag. Hidden key columns still carry the values
                // Remove compares when it looks for a row's entry in Items.
                if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
                {
                    code.Append(WebForm.GridVariable(node.SelectedVariableName, "Attribute_Grid", node.Description, node.ShouldShowInSelectedGrid(), null, properties));
                }
            }
            code.Append(WebForm.EndGrid());

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                code.Append(WebForm.EndTableCell());
                code.Append(WebForm.EndTableRow());
                code.Append(WebForm.EndTable());
            }

            // The attributes node, if present, is rendered in its own section under the grid,
            // inside the scroll section.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                code.Append(WebFormHelper.BeginSection());
                code.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                code.Append(WebFormHelper.EndSection());
            }

            code.Append(WebFormHelper.EndSection());

            return code.ToString();
        }

        // Responsive layout counterpart of GetWebForm. The main section holds three items: the
        // child grid in its container, the Add and Remove actions, and a selected-items section
        // with XMLItems followed by the selected grid. Throws when no grid child exists.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder code = new StringBuilder();
            WebPanelDesignerSettings settings;

            if (this.GetChildByType<BaseGridNode>() != null)
            {
                settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                code.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
                //Responsive container of main table
                code.Append(WebLayoutHelper.BeginSectionItem());

                code.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("GridContainer"), "K2BT_MultipleSelectionGridContainer"));
                code.Append(WebLayoutHelper.BeginSectionItem());
                code.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
                code.Append(WebLayoutHelper.EndSectionItem());
                code.Append(WebLayoutHelper.EndSection());
                code.Append(WebLayoutHelper.EndSectionItem());

                code.Append(WebLayoutHelper.BeginSectionItem());
                AppendMultipleSelectionActionsAbstractWebForm(code, settings);
                code.Append(WebLayoutHelper.EndSectionItem());

                code.Append(WebLayoutHelper.BeginSectionItem());
                code.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("SelectedItemsMainTable"), "K2BT_MultipleSelectionSelectedItems LanviRaTable_ComponentWithoutTitleContainer"));

                code.Append(WebLayoutHelper.BeginSectionItem());
                code.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
                code.Append(WebLayoutHelper.EndSectionItem());

                code.Append(WebLayoutHelper.BeginSectionItem());
                code.Append(this.GetAbstractSelectedGrid(webFormPart, settings));
                code.Append(WebLayoutHelper.EndSectionItem());

                code.Append(WebLayoutHelper.EndSection());
                code.Append(WebLayoutHelper.EndSectionItem());
                code.Append(WebLayoutHelper.EndSection());

                return code.ToString();
            }

            throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Emits Remove first, then Add, each in its own section item. Each image is bound to its
        // event through the eventGX property. The alt and title properties are set only when the
        // tooltip is not empty. A new dictionary is created for Add so none of Remove's keys carry
        // over.
        private void AppendMultipleSelectionActionsAbstractWebForm(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));

            var properties = new Dictionary<string, object>();
            sb.Append(WebLayoutHelper.BeginSectionItem());
            if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
            {
                properties.Add("alt", settings.RemoveImageTooltip);
                properties.Add("title", settings.RemoveImageTooltip);
            }
            properties.Add("eventGX", this.GetEventNameFromId("Remove"));
            sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), properties));
            sb.Append(WebLayoutHelper.EndSectionItem());

            properties = new Dictionary<string, object>();
            sb.Append(WebLayoutHelper.BeginSectionItem());
            if (!string.IsNullOrEmpty(settings.AddImageToolTip))
            {
                properties.Add("alt", settings.AddImageToolTip);
                properties.Add("title", settings.AddImageToolTip);
            }
            properties.Add("eventGX", this.GetEventNameFromId("Add"));
            sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), properties));
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.EndSection());
        }

        // Responsive selected grid: a table whose first row holds the optional check-all section
        // around the grid. A second row, holding the attributes node, is added only when that
        // child exists.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {

            StringBuilder code = new StringBuilder();
            Dictionary<string, object> properties = GetPropertiesForSelectedGrid();

            code.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));

            code.Append(WebLayout.BeginTableRow());

            code.Append(WebLayout.BeginTableCell());
            // Opened and closed under the same test as in the classic layout, so the two must be
            // changed together.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                code.Append(WebLayoutHelper.BeginSection(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                code.Append(WebLayoutHelper.BeginSectionItem());
                Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
                // Sets labelPosition to None so the check-all box renders without a caption.
                checkAllProperties["labelPosition"] = "None";
                code.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
                code.Append(WebLayoutHelper.EndSectionItem());
                code.Append(WebLayoutHelper.BeginSectionItem());
            }

            code.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, properties));

            Dictionary<string, object> checkBoxProperties = new Dictionary<string, object>();
            checkBoxProperties["ColumnClass"] = "LanviRaGridColumn";
            // Checkbox column for per-row selection. It is always emitted and always first, before
            // the data columns.
            code.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, checkBoxProperties));

            foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
            {
                if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
                {
                    // Starts from a VariableNode's own grid-variable properties, or from an empty
                    // dictionary for other node kinds. It then forces four settings that always
                    // override the node's own values. Unlike the classic layout, visibility here
                    // follows node.Visible rather than ShouldShowInSelectedGrid.
                    Dictionary<string, object> columnProperties = new Dictionary<string, object>();
                    if (node is VariableNode)
                    {
                        columnProperties = (node as VariableNode).GetPropertiesForGridVariable();
                    }
                    columnProperties["ReturnOnClick"] = false;
                    columnProperties["ColReadOnly"] = true;
                    // Joins the responsive column classes from the four show-in flags with spaces.
                    // The first two arguments are always false here.
                    columnProperties["ColumnClass"] = String.Join(" ", new List<string>(WebLayoutHelper.GetResponsiveColumnClasses(false, false, node.ShowInExtraSmall, node.ShowInSmall, node.ShowInMedium, node.ShowInLarge)).ToArray());
                    columnProperties["ColVisible"] = node.Visible;
                    code.Append(WebLayout.SimpleGridVariable(node.SelectedVariableName, "Attribute_Grid", node.Description, null, columnProperties));
                }
            }
            code.Append(WebLayout.EndSimpleGrid());

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                code.Append(WebLayoutHelper.EndSectionItem());
                code.Append(WebLayoutHelper.EndSection());
            }
            code.Append(WebLayoutHelper.EndTableCell());
            code.Append(WebLayoutHelper.EndTableRow());

            if (this.GetChildByType<AttributesNode>() != null)
            {
                code.Append(WebLayoutHelper.BeginTableRow());
                code.Append(WebLayoutHelper.BeginTableCell());
                code.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
                code.Append(WebLayoutHelper.BeginTableRow());
                code.Append(WebLayoutHelper.BeginTableCell());
                code.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
                code.Append(WebLayoutHelper.EndTableCell());
                code.Append(WebLayoutHelper.EndTableRow());
                code.Append(WebLayoutHelper.EndResponsiveTable());
                code.Append(WebLayoutHelper.EndTableCell());
                code.Append(WebLayoutHelper.EndTableRow());
            }

            code.Append(WebLayoutHelper.EndResponsiveTable());

            return code.ToString();
        }

        #endregion


        #region Generate Utility and Event Methods

        // Both user subroutines get only a placeholder comment to be filled in by hand. Add and
        // Drop call U_AddMultipleSelection and Remove calls U_RemoveMultipleSelection, each after
        // Items has been updated. Add serializes Items again after the call, so changes the
        // subroutine makes to Items are kept. Drop and Remove serialize only before the call.
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder code = new StringBuilder();
            code.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return code.ToString();
        }
        // Returns null, so the event gets no body, when drag and drop is off. Otherwise the Drop
        // body loads Items and runs IsInCollection. Only when no match is found does it build a
        // new Item from the Drop parameters, append it and serialize. It then clears the child's
        // ItemSelected flag and calls U_AddMultipleSelection.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (AllowDragAndDrop)
            {
                // Read before building, because the refresh lines at the end depend on it.
                bool ChildIsEditImagesOrProgressBar = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
                StringBuilder code = new StringBuilder();

                code.AppendLine(string.Concat("&", this.GetVariableNameFromId("Items"), ".FromXml(&", this.GetVariableNameFromId("XMLItems"), ")"));
                code.AppendLine("Do " + this.GetEventNameFromId("IsInCollection"));
                code.AppendLine("If not &" + (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection"));

                code.AppendLine(String.Concat("&", this.GetVariableNameFromId("Item"), " = new()"));
                foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
                {
                    if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
                    {
                        // Copies each Drop parameter into the new Item. For a node named Orders
                        // and a column named Price, this writes "&OrdersItem.Price= &Price". The
                        // parameter name matches the list built by GetMethodParameters.
                        code.AppendLine(String.Concat("&", this.GetVariableNameFromId("Item"), ".", node.InternalName, "= &", node.InternalName));
                    }
                }
                code.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".Add(&", this.GetVariableNameFromId("Item"), ")"));

                code.AppendLine(String.Concat("&", this.GetVariableNameFromId("XMLItems"), " = &", this.GetVariableNameFromId("Items"), ".ToXml()"));
                code.AppendLine("EndIf");

                code.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
                code.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));
                // With the newer row selection enabled, the child grid appends its own subroutine
                // code after the add.
                if (this.ChildGridNode.ShouldGenerateNewRowSelection())
                {
                    this.ChildGridNode.GenerateRemoveItemSubroutine(code);
                }

                // Only when the root form reports HasSmoothUX are both grids refreshed explicitly,
                // the child grid first and then the selected grid.
                if (ChildIsEditImagesOrProgressBar)
                {
                    code.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                    code.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
                }

                return code.ToString();
            }
            return null;
        }
        // Always empty. The generated Load calls this subroutine for each rebuilt row just before
        // Load, so a user can fill extra columns there.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

        // The generated Load has two modes. With Reload false, it reloads the lines already in the
        // grid. With Reload true, it rebuilds the grid from Items with a 1-based counter. For
        // example, with Items.Count 2 the counter loads rows 1 and 2, reaches 3, finds 3 > 2 and
        // exits. Items must already be loaded from XMLItems, as the initialization and event code
        // do.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder code = new StringBuilder();

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // Check-all starts unchecked on each load. In the rebuild branch each row's
                // checkbox is also reset to False below.
                code.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
            }

            code.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_Reload") + " = False");
            code.AppendLine("For Each line In " + GetControlNameFromId("GridSelectedItems"));
            code.AppendLine("Load");
            code.AppendLine("EndFor");
            code.AppendLine("Else");
            code.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");

            code.AppendLine("Do While True");
            code.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");
            code.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + GetVariableNameFromId("Items") + ".Count");
            code.AppendLine("exit");
            code.AppendLine("EndIf");

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                code.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
            }

            foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
            {
                if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
                {
                    // Fills each selected-grid column from the current Item. For node Orders and
                    // column Price this reads "&<selected name> =
                    // &OrdersItems.Item(&SelectedGridLoadCount_Orders).Price", where <selected
                    // name> is the node's SelectedVariableName.
                    code.AppendLine(String.Concat("&", node.SelectedVariableName, " = &", GetVariableNameFromId("Items"), ".Item(&", this.GetVariableNameFromId("SelectedGrid_LoadCount"), ").", node.InternalName));
                }
            }

            code.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
            code.AppendLine("Load");
            code.AppendLine("EndDo");
            code.AppendLine("EndIf");

            return code.ToString();
        }

        // Generates a linear search of Items that sets the root form's InCollection flag to True
        // when an Item's keys all match, and stops at the first match. InCollection belongs to the
        // root form, so every node shares it. Drop reads it right after calling this subroutine.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder code = new StringBuilder();
            code.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = False");
            code.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));
            // The key comparisons are joined with " and ". For keys with effective names A and B
            // under node Orders, the test reads "If &A = &OrdersItem.A and &B = &OrdersItem.B".
            // InternalValidateData reports an error when no key exists, a case that would leave
            // the condition empty.
            var comparesKeys = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey())
                                                           .Select((varNode) => "&" + varNode.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName);

            code.AppendLine("If " + string.Join(" and ", comparesKeys.ToArray()));

            code.AppendLine();

            code.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = True");
            code.AppendLine("exit");
            code.AppendLine("EndIf");
            code.AppendLine("EndFor");
            return code.ToString();
        }

        // The generated Remove visits each selected-grid line whose checkbox is checked. For each
        // one it finds the matching Item by key, reading the line's selected variables, and
        // removes that Item by the index IndexOf returns. The LoadCount variable is reused as that
        // index and reset to 0 for each line, and the generated code treats 0 as no match. The
        // checkbox variable is then cleared, Items is serialized, and U_RemoveMultipleSelection
        // runs.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool ChildIsEditImagesOrProgressBar = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder code = new StringBuilder();

            code.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".FromXml(&", this.GetVariableNameFromId("XMLItems"), ")"));
            code.AppendLine("For Each line in " + this.GetControlNameFromId("GridSelectedItems"));
            code.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
            code.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            code.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));

            var comparesKeys = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey())
                                                                    .Select((varNode) => "&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName);
            code.AppendLine("If " + string.Join(" and ", comparesKeys.ToArray()));
            code.AppendLine(String.Concat("&", GetVariableNameFromId("SelectedGrid_LoadCount"), " = &", GetVariableNameFromId("Items"), ".IndexOf(&", this.GetVariableNameFromId("Item"), ")"));
            code.AppendLine("exit");
            code.AppendLine("EndIf");
            code.AppendLine("EndFor");

            code.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
            code.AppendLine("&" + GetVariableNameFromId("Items") + ".Remove(&" + GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
            code.AppendLine("EndIf");
            code.AppendLine("EndIf");
            code.AppendLine("EndFor");

            code.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
            code.AppendLine(String.Concat("&", this.GetVariableNameFromId("XMLItems"), " = &", this.GetVariableNameFromId("Items"), ".ToXml()"));
            code.AppendLine("Do " + this.GetEventNameFromId("U_RemoveMultipleSelection"));

            if (ChildIsEditImagesOrProgressBar)
            {
                code.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                code.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return code.ToString();
        }

        // The generated Add walks the child grid's chosen rows with its multirow iterator and
        // appends one new Item for each. The newer row selection path writes scope code from the
        // settings' AddActionRowSelectionScope before the loop and the matching clear code after
        // it. The other path clears the child's ItemSelected flag instead. Both paths then
        // serialize Items, call U_AddMultipleSelection, and serialize again.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool ChildIsEditImagesOrProgressBar = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder code = new StringBuilder();

            code.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".FromXml(&", this.GetVariableNameFromId("XMLItems"), ")"));

            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(code, ChildGridNode, settings.AddActionRowSelectionScope);
                // The iterator is reset and advanced once before the loop, so MultiRowHasNext is
                // already set when the loop condition is first tested. The same pattern is used in
                // the else branch.
                code.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                code.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                code.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                code.AppendLine(String.Concat("&", this.GetVariableNameFromId("Item"), " = new()"));
                foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
                {
                    // Only variables with GenerateRowSelectionVariable are copied in this path,
                    // and their values come from GridRowSelectionVariableName. A key column
                    // without that flag is left empty in the new Item.
                    if ((node.ShouldShowInSelectedGrid() || node.IsSelectedKey()) && node.GenerateRowSelectionVariable)
                    {
                        code.AppendLine(String.Concat("&", this.GetVariableNameFromId("Item"), ".", node.InternalName, " = &", node.GridRowSelectionVariableName));
                    }
                }
                code.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".Add(&", this.GetVariableNameFromId("Item"), ")"));
                code.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                code.AppendLine("EndDo");
                BaseStandaloneAction.AppendMainClearSelectedItems(code, ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                // this.Children[0] is the Grid
                code.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                code.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                code.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                code.AppendLine(String.Concat("&", this.GetVariableNameFromId("Item"), " = new()"));
                foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
                {
                    if (node.ShouldShowInSelectedGrid() || node.IsSelectedKey())
                    {
                        // In this path values come from the grid's effective variable names, the
                        // names InternalValidateData matches against the SDT item names.
                        code.AppendLine(String.Concat("&", this.GetVariableNameFromId("Item"), ".", node.InternalName, " = &", node.GetEffectiveVariableName()));
                    }
                }
                code.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".Add(&", this.GetVariableNameFromId("Item"), ")"));
                code.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                code.AppendLine("EndDo");
                code.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
            }

            // The list is serialized before the user subroutine so it can read the updated
            // XMLItems. It is serialized again afterwards so changes the subroutine makes to Items
            // are kept.
            code.AppendLine(String.Concat("&", this.GetVariableNameFromId("XMLItems"), " = &", this.GetVariableNameFromId("Items"), ".ToXml()"));
            code.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));
            code.AppendLine(String.Concat("&", this.GetVariableNameFromId("XMLItems"), " = &", this.GetVariableNameFromId("Items"), ".ToXml()"));

            if (ChildIsEditImagesOrProgressBar == true)
            {
                code.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                code.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return code.ToString();
        }

        // Returns null when the new check-all is not generated. Otherwise the body copies the
        // check-all value into each row's checkbox, assigning only the rows whose value differs.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            StringBuilder code = new StringBuilder();

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                code.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
                code.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                code.AppendLine(String.Concat("&", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = &", this.GetVariableNameFromId("SelectedCheckAll"), " "));
                code.AppendLine("EndIf");
                code.AppendLine("EndFor");

                return code.ToString();
            }
            return null;
        }
        // Returns null without the new check-all. Otherwise the body recomputes check-all as the
        // AND of all row checkboxes. For example, rows checked, unchecked give False. An empty
        // grid leaves it True.
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            StringBuilder code = new StringBuilder();

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                code.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = True");
                code.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
                code.AppendLine("If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                code.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
                code.AppendLine("EndIf");
                code.AppendLine("EndFor");

                return code.ToString();
            }
            return null;
        }

        #endregion

        #region IMethodsGenerator Members

        // Only the Drop event gets parameters, and only with drag and drop on. Every other case
        // returns null, meaning no parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (!AllowDragAndDrop)
            {
                return null;
            }
            if (method.InternalId == "SelectedGridDrop")
            {
                // The Drop event receives one parameter per key or show-in-selected-grid column,
                // in grid order, such as "&Name, &Price". These are the values Drop stores in
                // Item.
                return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.IsSelectedKey() || v.ShouldShowInSelectedGrid()).Select((varNode) => "&" + varNode.InternalName).ToArray());
            }
            return null;
        }

        // Always returns false, for every method.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region Initialization code

        // The generated start-up code first adds the deprecated check-all title when the root form
        // requests it. It then loads Items from XMLItems and sets Reload to True, so the next Load
        // rebuilds the selected grid from Items. Finally it hides XMLItems.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendDeprecatedSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".FromXml(&", this.GetVariableNameFromId("XMLItems"), ")"));
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
        }

        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            // Applies only when the root form's ShouldGenerateDeprecatedMultirowLogic returns
            // true.
            if ((this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
            {
                string variableName = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
                sb.AppendLine("&" + variableName + ".TitleFormat = 1");
                // Builds the column title as an HTML checkbox whose click calls checkallgrid with
                // this node's checkbox variable name, so the name changes with InternalName.
                sb.AppendLine(String.Concat("&", variableName, ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'", variableName, "'\" +  !');\" class=\"\" >'"));
            }
        }

        #endregion


        #region IVariablesGenerator Members

        // As an iterator, the null check and both throws run only when the result is enumerated,
        // not at the call. Six variables are always produced: Items, Item, XMLItems, Reload, the
        // row checkbox and LoadCount. SelectedCheckAll is added only with the new check-all.
        // LoadCount is an INT because it serves as the load counter and also as Remove's index.
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            if (varPart == null)
            {
                yield break;
            }

            SDT sdt = this.SDT.GetKBObject(varPart.Model) as SDT;
            // Fails both when the reference does not resolve to an SDT and when the SDT root is
            // not a collection.
            if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
            {
                throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
            }

            Jalnora.Genexus.Common.Variable var;
            var = new Jalnora.Genexus.Common.Variable(varPart);
            CommonHelpers.DefineVariableOnSDTOrBC(var, sdt);
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "Items");

            var = new Jalnora.Genexus.Common.Variable(varPart);
            // Item is typed on the SDT level named after the SDT plus "Item". An SDT named Orders
            // needs a level named OrdersItem.
            CommonHelpers.DefineVariableOnSDTOrBCLevel(var, sdt, sdt.Name + "Item");
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "Item");

            var = new Jalnora.Genexus.Common.Variable(varPart);
            var.Type = Jalnora.Genexus.Common.eDBType.LONGVARCHAR;
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "XMLItems");

            var = new Jalnora.Genexus.Common.Variable(varPart);
            var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "SelectedGrid_Reload");

            var = new Jalnora.Genexus.Common.Variable(varPart);
            var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "SelectedGrid_MultiRowItemSelected");

            var = new Jalnora.Genexus.Common.Variable(varPart);
            var.Type = Jalnora.Genexus.Common.eDBType.INT;
            yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "SelectedGrid_LoadCount");

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                var = new Jalnora.Genexus.Common.Variable(varPart);
                var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(var, "SelectedCheckAll");
            }
        }
        #endregion
        #region IValidatable members
        // Reports a missing grid and stops at once, because every later check reads the grid's
        // variables. The collection, key and shown-column checks each add an error but keep going.
        // The SDT match loop returns on its first unmatched variable, so later mismatches are not
        // reported in the same pass.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool res = true;

            if (this.Children.Count == 0 || this.ChildGridNode == null)
            {
                output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound,
                    MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            SDT SDT = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

            if (!SDT.SDTStructure.Root.IsCollection)
            {
                output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection,
                    MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
                res = false;
            }

            bool hasSelectedKey = false;
            bool hasShowInSelectedGridVariable = false;
            // The |= operators collect the flags over all variables. One key and one shown column
            // anywhere in the grid are enough to pass both checks.
            foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
            {
                hasSelectedKey |= var.IsSelectedKey();
                hasShowInSelectedGridVariable |= var.ShouldShowInSelectedGrid();
            }

            if (!hasSelectedKey)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey,
                    MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));

                res = false;
            }
            if (!hasShowInSelectedGridVariable)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable,
                    MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
                res = false;
            }

            foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
            {
                if (!varNode.IsSelectedKey() && !varNode.ShouldShowInSelectedGrid())
                {
                    continue;
                }

                // The effective name must equal, with a case-sensitive ordinal comparison, the
                // name of a leaf SDTItem directly under the SDT root. For example, CustomerId
                // matches an item CustomerId but not customerId. Items in nested levels are never
                // searched.
                string variableName = varNode.GetEffectiveVariableName();
                bool found = false;
                foreach (IStructureItem sdtItemVar in SDT.SDTStructure.Root.Items)
                {
                    if (!sdtItemVar.IsLeafItem)
                    {
                        continue;
                    }

                    if (!(sdtItemVar is SDTItem))
                    {
                        continue;
                    }

                    if (!String.Equals((sdtItemVar as SDTItem).Name, variableName))
                    {
                        continue;
                    }

                    found = true;
                    break;
                }

                if (!found)
                {
                    // There's no SDT item matching this grid variable
                    output.Add(
                        new OutputError(
                            String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), 
                            MessageLevel.Error, 
                            new FormDesignerPosition(this)));
                    return false;
                }
            }

            return res;
        }
        #endregion

        #region IGetRowsCells Members

        // One row of three cell labels, in the same order as the cells GetWebForm emits.
        public string[][] GetRowsCells()
        {
            return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
        }

        #endregion

        #region IGetHelpPageId Members

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 19930;
        }

        #endregion
    }
}
