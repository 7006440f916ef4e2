/*
 * Builds a form designer node that moves rows from a child grid into a second grid of selected
 * items, and generates both the form markup and the event code for it. The selection is held in an
 * SDT collection variable that is carried between requests as XML text: each generated event loads
 * the collection from that text with FromXml, changes it, and writes it back with ToXml.
 * GetWebForm and GetAbstractWebForm lay out three cells: the child grid, the Add and Remove
 * images, and the selected grid. The Generate methods write the Add, Remove, Drop, Load and
 * check-all events. In each place, IsSelectedKey and ShouldShowInSelectedGrid decide which child
 * grid variables go into the selected grid.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.UITypeEditors;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Layers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.CustomTypes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, ControlDef and VariableDef declares an id that the code below passes to
    // GetEventNameFromId, GetControlNameFromId or GetVariableNameFromId. The methods marked
    // BaseDesignerNodeMethodImplementer are tied to these same ids. Each name pattern contains
    // {InternalName}, so two of these nodes on one form get distinct names.
    [MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
    [MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Load", false)]
    [MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("U_AddMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AddMultipleSelection({InternalName})'", false)]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'", false)]
    [MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'IsInCollection({InternalName})'", false)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Add({InternalName})'", true)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "TableGridContainerMultipleSelection_{InternalName}", true)]
    [MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Remove({InternalName})'", true)]
    [MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
    [MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedCheckAll_{InternalName}.Click", true)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Private, "SelectedCheckAll_{InternalName}", false)]
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Private, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
    [VariableDef("Item", VariableVisibilityType_Enum.Private, "{InternalName}Item", true)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.Private, "XMLItems_{InternalName}", false)]
    [VariableDef("Items", VariableVisibilityType_Enum.Private, "{InternalName}Items", true)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Private, "SelectedGridLoadCount_{InternalName}", false)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Private, "Reload_{InternalName}", false)]
    [ControlDef("AddItem", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "{InternalName}_Remove", true)]
    [ControlDef("RemoveItem", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "{InternalName}_Add", true)]
    [ControlDef("GridSelectedItems", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "SelectedGrid_{InternalName}", false)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "SelectedUItemsMainTable_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        // Must reference an SDT object. GetVariables throws, and InternalValidateData warns,
        // unless the SDT's root is a collection. Its item level, named after the SDT plus "Item",
        // becomes the type of the Item variable.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // When true, GetSelectedGrid wraps the selected grid in a "Section_Scroll" section.
        // IsVisibleProperty shows this property only when the root form's generator is not
        // GeneXus.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Optional measure for the scroll section. It is checked by MeasureValidResolver, and an
        // empty string leaves HEIGHT out of the section properties. It is visible only while
        // Scroll is true.
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Category("Appearance")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // Optional measure for the scroll section. An empty string leaves WIDTH out of the section
        // properties. Like Height, it is shown only when Scroll is on and the generator is not
        // GeneXus.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // The class given to the selected grid in both layouts, passed through ToString. It falls
        // back to "Grid_WorkWith" as the declared default.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Grid_WorkWith")]
        [Description("Selected Grid Class")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // The image behind the Add action. Its EntityKey is written into both layouts, so the
        // reference must resolve; NotNull enforces a value. The default comes from the designer
        // settings through GetDefaultValue.
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        // The image behind the Remove action. Its default also comes from the designer settings,
        // and its EntityKey is rendered in both layouts.
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // When true, the selected grid gets AllowDrag and AllowDrop, the SelectedGridDrop event
        // gets a body and a parameter list, and drops add rows through the same membership test as
        // IsInCollection. When false, GenerateSelectedGridDropMethod and GetMethodParameters
        // return null.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // The sizes passed to the outer responsive table in GetAbstractWebForm. It is visible only
        // with the GeneXus generator, which is the opposite condition from Scroll. Its default is
        // built in GetDefaultValue.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        // Answers visibility for exactly the property names given to
        // BaseDesignerNodeVisibleResolver above. Any other name throws, so adding that resolver to
        // a new property needs a matching case here. The root element is cast with "as" to
        // WebFormNode, and each case reads its WebFormGenerator.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Scroll":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXus;

                case "Height":
                case "Width":
                    // Height and Width need two conditions: the Scroll value read from the
                    // property bag being edited, and a generator other than GeneXus.
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXus;

                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus;

                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }

        // Supplies defaults for the properties that carry BaseDesignerNodeDefaultValueResolver.
        // Each handled name returns true with a value. An unhandled name falls out of the switch
        // and throws.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "AddImage":
                    // AddImage, RemoveImage and AllowDragAndDrop all take their defaults from the
                    // same designer-wide settings object, so changing those settings changes new
                    // nodes.
                    Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                    value = settings.AddImage;
                    return true;

                case "RemoveImage":
                    settings = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                    value = settings.RemoveImage;
                    return true;

                case "AllowDragAndDrop":
                    settings = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                    value = settings.AllowDragAndDrop;
                    return true;

                case "ResponsiveSizes":
                    ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
                    // The default layout is given as JSON and parsed by ResponsiveSizesConverter.
                    // It has an "sm" scale whose single row has a cell of width 50 and a cell of
                    // width 8 with offset 0, and an "lg" scale whose row has an empty cell and the
                    // same width 8 cell.
                    value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                    return true;
            }

            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        // Limits what may be added under this node: a grid type is offered only while no
        // BaseGridNode child exists, and an AttributesNode only while none exists. This keeps at
        // most one of each. ChildGridNode and the AttributesNode lookups below rely on that.
        protected override IEnumerable<System.Type> GetSupportChildsTypes()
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

        // With no children at all, offers the three ways of creating the source grid. Once a grid
        // child exists, offers generating a data SDT from it. A node holding only an
        // AttributesNode gets no commands.
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
        {
            if (Children.Count == 0)
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
            }

            if (this.GetChildByType<BaseGridNode>() != null)
                yield return new CommandGenerateDataSDT();
        }

        // Builds the grid-level properties shared by both selected-grid layouts. Sorting is always
        // turned off. Drag and drop are added together, only when AllowDragAndDrop is set.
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

        // The grid is the child of grid type, whatever its position. Supported child types allow
        // at most one grid and one attributes node. With no grid child this gives null.
        private BaseGridNode ChildGridNode
        {
            get { return this.GetChildByType<BaseGridNode>() as BaseGridNode; }
        }

        // Lays out a single table row with three cells, in the order that GetRowsCells labels: the
        // source grid, the Remove then Add images, and the XMLItems variable followed by the
        // selected grid. With no grid child it throws rather than returning partial markup.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginTable(InternalName, string.Empty));

                sb.Append("<TR>");
                
                sb.Append("<TD valign=\"top\">");
                sb.Append(((BaseGridNode)this.ChildGridNode).GetWebForm(webFormPart));
                sb.Append("</TD>");

                sb.Append("<TD>");
                {
                    // The tooltip is always passed as the image text. It is also added as "alt"
                    // only when it is not empty, so no empty alt attribute is written.
                    Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                    Dictionary<string, object> customProperties = new Dictionary<string, object>();
                    if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
                        customProperties.Add("alt", settings.RemoveImageTooltip);
                    sb.Append(WebForm.Image((string)string.Format("{0}_Remove", this.InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), (string)this.GetEventNameFromId("Remove"), (string)settings.RemoveImageTooltip, customProperties));
                }
                {
                    Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                    Dictionary<string, object> customProperties = new Dictionary<string, object>();
                    if (!String.IsNullOrEmpty(settings.AddImageToolTip))
                        customProperties.Add("alt", settings.AddImageToolTip);
                    sb.Append(WebForm.Image((string)string.Format("{0}_Add", this.InternalName), "Image_Action", AddImage.EntityKey.ToString(), (string)this.GetEventNameFromId("Add"), (string)settings.AddImageToolTip, customProperties));
                }
                sb.Append("</TD>");

                sb.Append("<TD valign=\"top\">");
                // The XMLItems variable is placed on the form next to the selected grid. The
                // generated events read it with FromXml and write it with ToXml.
                // AppendInitializationCode hides it at runtime.
                sb.Append(WebForm.Variable((string)this.GetVariableNameFromId("XMLItems")));
                sb.Append(GetSelectedGrid(webFormPart));
                sb.Append("</TD>");

                sb.Append("</TR>");

                sb.Append(WebForm.EndTable());
                return (sb.ToString());
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
            }
        }

        // Builds the selected grid for GetWebForm. This covers an optional scroll section, an
        // optional table that places a check-all variable beside the grid, the grid itself, and
        // the AttributesNode's form inside a nested section. The check-all table opened here is
        // closed after EndGrid under the same ShouldGenerateNewCheckAll test, so both tests must
        // stay in step.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> customProperties = GetPropertiesForSelectedGrid();
            Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
            string sectionName = string.Empty;

            // Without Scroll, the section gets an empty name and no size properties. With Scroll
            // but empty Width and Height, the section is named "Section_Scroll" with no sizes.
            if (Scroll)
            {
                if (!String.IsNullOrEmpty(this.Width))
                    sectionProperties.Add("WIDTH", this.Width);
                if (!String.IsNullOrEmpty(this.Height))
                    sectionProperties.Add("HEIGHT", this.Height);
                sectionName = "Section_Scroll";
            }
            sb.Append(WebForm.BeginSection("", sectionName, sectionProperties));

            Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable((string)this.GetControlNameFromId("TableGridContainerMultipleSelection"), (string)settings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable((string)this.GetVariableNameFromId("SelectedCheckAll"), (string)settings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.BeginTableCell());
            }

            //Grid dos itens selecionados
            sb.Append(WebForm.BeginGrid((string)this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, customProperties));
            // The first column is the per-row selection flag. The Remove event tests it and the
            // check-all events set it.
            sb.Append(WebForm.GridVariable((string)this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
            // The same dictionary first carried the grid-level Sortable and drag settings.
            // Clearing it keeps those settings off the columns, which get only ColReadOnly.
            customProperties.Clear();
            customProperties.Add("ColReadOnly", true);

            IEnumerator<IGridVariableNode> enumerator = this.ChildGridNode.GridVariables.GetEnumerator();
            using (enumerator)
            {
                while (enumerator.MoveNext())
                {
                    IGridVariableNode current = enumerator.Current;

                    // A variable becomes a column if it is a selection key or marked to show. A
                    // key that is not marked to show is still written, with
                    // ShouldShowInSelectedGrid() false passed in. Its value then stays in each
                    // row, so Remove can match the row to an item by key.
                    if (!current.IsSelectedKey() && (!current.ShouldShowInSelectedGrid()))
                        continue;

                    sb.Append(WebForm.GridVariable((string)current.SelectedVariableName, "Attribute_Grid", (string)current.Description, current.ShouldShowInSelectedGrid(), null, customProperties));
                }
            }

            sb.Append(WebForm.EndGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }

            // The child AttributesNode is optional. When present, its form goes in its own section
            // below the grid, inside the outer section.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(((AttributesNode)this.GetChildByType<AttributesNode>()).GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }

            sb.Append(WebFormHelper.EndSection());

            return sb.ToString();
        }

        // The responsive version of GetWebForm. The outer responsive table uses the
        // ResponsiveSizes property and holds three cells: the source grid aligned to the top, a
        // nested actions table, and a full-width table with XMLItems and the selected grid.
        // Without a grid child it throws the same message as GetWebForm.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                
                //====== Main Table ==============================================
                sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, (string)this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                //====== First Cell
                sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty, -1, -1, string.Empty, "top"));

                //Grid da Selecao
                sb.Append(((BaseGridNode)this.ChildGridNode).GetAbstractWebForm(webFormPart));

                //====== End of First Cell
                sb.Append(WebLayoutHelper.EndTableCell());
                
                //====== Action Buttons Table ================================
                sb.Append(WebLayoutHelper.BeginTableCell());
                // The actions table is given null sizes, so only the outer table follows
                // ResponsiveSizes. Remove sits in the first row and Add in the second.
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, (string)this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                //====== First Cell including the Remove Image
                sb.Append(WebLayoutHelper.BeginTableCell());
                {
                    Dictionary<string, object> customProperties = new Dictionary<string, object>();
                    if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
                    {
                        customProperties.Add("alt", settings.RemoveImageTooltip);
                        customProperties.Add("title", settings.RemoveImageTooltip);
                    }
                    // Here the click event is bound through the "eventGX" property, and a
                    // non-empty tooltip goes into both "alt" and "title".
                    customProperties.Add("eventGX", this.GetEventNameFromId("Remove"));
                    sb.Append(WebLayoutHelper.Image((string)this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), customProperties));
                }
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                //====== Second Row of Action Buttons including the Add Image
                sb.Append(WebLayoutHelper.BeginTableRow());

                //====== First Cell of the Action Buttons Table, the Add image
                sb.Append(WebLayoutHelper.BeginTableCell());
                {
                    Dictionary<string, object> customProperties = new Dictionary<string, object>();
                    if (!String.IsNullOrEmpty(settings.AddImageToolTip))
                    {
                        customProperties.Add("alt", settings.AddImageToolTip);
                        customProperties.Add("title", settings.AddImageToolTip);
                    }
                    customProperties.Add("eventGX", this.GetEventNameFromId("Add"));
                    sb.Append(WebLayoutHelper.Image((string)this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), customProperties));
                }
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());

                //====== End of the Action Buttons Table
                sb.Append(WebLayoutHelper.EndTableCell());

                //====== Column that contains all the data of the control that will store the selected items
                sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty, -1, -1, string.Empty, "top"));

                sb.Append(WebLayoutHelper.BeginTable((string)this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable((string)this.GetVariableNameFromId("XMLItems")));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                
                //====== End of the Column that contains all the data of the control that will store the selected items
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                //======= End of the Main Table
                sb.Append(WebLayoutHelper.EndResponsiveTable());

                return (sb.ToString());
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
            }
        }

        // Builds the selected grid for the responsive layout. It opens a container responsive
        // table, adds an optional check-all cell beside the grid, writes the grid with a checkbox
        // column and one column per key or shown variable, and adds a second row for the
        // AttributesNode when one exists. Table cells and rows are closed in the reverse order
        // they were opened, and the check-all table depends on ShouldGenerateNewCheckAll being
        // tested the same way both times.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> customProperties = GetPropertiesForSelectedGrid();

            //====== Responsive Table of the Columns of the second Column
            sb.Append(WebLayout.BeginResponsiveTable(null, (string)this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(WebLayout.BeginTableRow());
            sb.Append(WebLayout.BeginTableCell());

            //Check all
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.BeginTable((string)this.GetControlNameFromId("TableGridContainerMultipleSelection"), (string)settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                {
                    Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
                    // labelPosition "None" keeps the check-all checkbox from drawing a label
                    // beside it.
                    checkAllProperties["labelPosition"] = "None";
                    sb.Append(WebLayoutHelper.Variable((string)this.GetVariableNameFromId("SelectedCheckAll"), (string)settings.CheckAllClass, "", null, checkAllProperties));
                }
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
            }

            //Grid dos itens selecionados
            sb.Append(WebLayoutHelper.BeginSimpleGrid((string)this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, customProperties));
            {
                Dictionary<string, object> checkBoxProperties = new Dictionary<string, object>();
                checkBoxProperties["ColumnClass"] = "LanviRaGridColumn";
                sb.Append(WebLayout.SimpleGridVariable((string)this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, checkBoxProperties));
            }

            IEnumerator<IGridVariableNode> enumerator = this.ChildGridNode.GridVariables.GetEnumerator();
            using (enumerator)
            {
                while (enumerator.MoveNext())
                {
                    IGridVariableNode current = enumerator.Current;

                    if (!current.IsSelectedKey() && !current.ShouldShowInSelectedGrid())
                        continue;

                    Dictionary<string, object> customProperties2;

                    // A VariableNode brings its own grid properties as a base. The four keys set
                    // next then overwrite any values it supplied, so those four always win.
                    if (current is VariableNode)
                    {
                        customProperties2 = ((VariableNode)current).GetPropertiesForGridVariable();
                    }
                    else
                    {
                        customProperties2 = new Dictionary<string, object>();
                    }

                    customProperties2["ReturnOnClick"] = false;
                    customProperties2["ColReadOnly"] = true;
                    // Builds the column's CSS classes from the source variable's per-size
                    // visibility flags. The column therefore hides at the same screen sizes as the
                    // matching column in the source grid.
                    customProperties2["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, current.ShowInExtraSmall, current.ShowInSmall, current.ShowInMedium, current.ShowInLarge).ToArray());
                    // ColVisible copies the source variable's Visible flag. This differs from the
                    // classic layout, which passes ShouldShowInSelectedGrid() instead.
                    customProperties2["ColVisible"] = current.Visible;

                    sb.Append(WebLayout.SimpleGridVariable((string)current.SelectedVariableName, "Attribute_Grid", (string)current.Description, null, customProperties2));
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

            // The attributes row is added after the grid row is closed. It sits inside the
            // container table that is closed last.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, (string)this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(((AttributesNode)this.GetChildByType<AttributesNode>()).GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            sb.Append(WebLayoutHelper.EndResponsiveTable());

            return sb.ToString();
        }

        // Generates one body for both user subroutines: a single comment line telling the user
        // where to add code. Add, Drop and Remove call these subroutines after the collection has
        // been updated.
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (!AllowDragAndDrop)
            {
                return null;
            }

            bool refreshSelectedGrid = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
            // InCollection is a variable of the root form node, not of this node, and
            // IsInCollection sets it. Several selection nodes therefore share it, which is safe
            // only because each check is read right after its Do.
            sb.AppendFormat("If not &{0}\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
            sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));

            {
                IEnumerator<IGridVariableNode> enumerator = ChildGridNode.GridVariables.GetEnumerator();

                using (enumerator)
                {
                    while (enumerator.MoveNext())
                    {
                        IGridVariableNode current = enumerator.Current;

                        if (current.ShouldShowInSelectedGrid() || current.IsSelectedKey())
                        {
                            // The right-hand side uses the variable's InternalName directly, so it
                            // reads the parameter of the same name that GetMethodParameters lists
                            // for SelectedGridDrop.
                            sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), current.InternalName);
                        }
                    }
                }
            }

            sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
            sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            sb.AppendLine("EndIf");

            sb.AppendFormat("&{0} = false\r\n", ((BaseDesignerNode)ChildGridNode).GetVariableNameFromId("ItemSelected"));
            sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                ChildGridNode.GenerateRemoveItemSubroutine(sb);
            }
            if (refreshSelectedGrid)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", ((BaseDesignerNode)ChildGridNode).GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
            }

            return sb.ToString();
        }

        // The LoadOtherColumns user subroutine starts empty. GenerateSelectedGridLoad calls it
        // once per item, after the key and shown columns are assigned and before Load, so a user
        // can fill extra columns there.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

        // Writes the Load event of the selected grid. When the Reload flag is false, it reloads
        // the lines already in the grid. Otherwise it counts from 1 up through Items.Count and
        // loads one row per item. For example, with 2 items the counter loads rows 1 and 2, then
        // reaches 3, which is greater than 2, and exits. Reload is set to True only by
        // AppendInitializationCode.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // With the new check-all, the header checkbox is reset on each load. SelectedClick
                // is what sets it back to True when every row is selected.
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
            }

            sb.AppendFormat("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload"));
            sb.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId("GridSelectedItems"));
            sb.Append("\r\n\t\tLoad");
            sb.Append("\r\n\tEndFor");
            sb.Append("\r\nElse");

            sb.AppendFormat("\r\n\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.Append("\r\n\tDo While True");
            sb.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
            sb.Append("\r\n\t\t\texit");
            sb.AppendLine("\r\n\t\tEndIf");

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                // With the new check-all, every reloaded row starts unselected. This line is
                // inside the loop, before the columns are assigned.
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
            }

            {
                IEnumerator<IGridVariableNode> enumerator = this.ChildGridNode.GridVariables.GetEnumerator();

                using (enumerator)
                {
                    while (enumerator.MoveNext())
                    {
                        IGridVariableNode current = enumerator.Current;

                        //This is the code that will load the Grid Row Selector
                        if (current.IsSelectedKey() || current.ShouldShowInSelectedGrid())
                        {
                            // Copies the item field named after the variable's InternalName into
                            // the selected-grid column variable. This is the reverse of the
                            // assignments in the Add and Drop bodies.
                            sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", current.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), current.InternalName);
                        }
                    }
                }
            }

            sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
            sb.Append("\r\n\t\tLoad");
            sb.AppendLine("\r\n\tEndDo");
            sb.Append("\r\nEndIf");

            return sb.ToString();
        }

        // Writes the IsInCollection subroutine. It sets the root InCollection flag False, walks
        // Items, and sets it True and exits on the first item whose key fields all match. Each key
        // adds one equality test, and the tests are joined with "And"; for example, two keys give
        // "&a = &Item.a And &b = &Item.b". The keys are compared against their effective variable
        // names, not the selected-grid column names.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("&{0} = False\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
            sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));

            sb.Append("\tIf ");
            List<string> conditions = new List<string>();

            {
                IEnumerator<IGridVariableNode> enumerator = this.ChildGridNode.GridVariables.GetEnumerator();
                using (enumerator)
                {
                    while (enumerator.MoveNext())
                    {
                        IGridVariableNode current = enumerator.Current;

                        if (current.IsSelectedKey())
                        {
                            conditions.Add(string.Format("&{0} = &{1}.{2}", current.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), current.InternalName));
                        }
                    }
                }
            }

            sb.AppendLine(string.Join(" And ", conditions.ToArray()));
            sb.AppendFormat("\t\t&{0} = True\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
            sb.AppendLine("\t\texit");
            sb.Append("\tEndIf\r\n");
            sb.Append("EndFor\r\n");

            return sb.ToString();
        }

        // Writes the Remove event. For each selected line it searches Items for the item whose key
        // fields equal that line's key columns, keeps its 1-based position from IndexOf in the
        // load counter, and removes that position when it is not 0. The inner loop exits right
        // after the match, so the collection being iterated is never changed during its own
        // iteration.
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool refreshSelectedGrid = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
            sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
            sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
            sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
            sb.Append("\r\n\t\t\tIf ");

            List<string> conditions = new List<string>();
            {
                IEnumerator<IGridVariableNode> enumerator = this.ChildGridNode.GridVariables.GetEnumerator();
                using (enumerator)
                {
                    while (enumerator.MoveNext())
                    {
                        IGridVariableNode current = enumerator.Current;

                        if (current.IsSelectedKey())
                        {
                            // Compares the selected-grid column variables, which the Load event
                            // filled from the items, against the item's fields. This is why key
                            // columns are always emitted in the selected grid.
                            conditions.Add(string.Format("&{0} = &{1}.{2}", current.SelectedVariableName, this.GetVariableNameFromId("Item"), current.InternalName));
                        }
                    }
                }
            }

            sb.Append(string.Join(" And ", conditions.ToArray()));
            sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
            sb.Append("\r\n\t\t\t\texit");
            sb.Append("\r\n\t\t\tEndIf");
            sb.Append("\r\n\t\tEndFor");

            sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.Append("\r\n\t\tEndIf");
            sb.Append("\r\n\tEndIf");
            sb.Append("\r\nEndFor");

            // Clears the selection flag after the loop and then writes Items back to XMLItems. The
            // user remove subroutine therefore runs with the collection already updated.
            sb.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
            sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));

            if (refreshSelectedGrid)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", ((BaseDesignerNode)ChildGridNode).GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
            }

            return sb.ToString();
        }

        // Writes the Add event. It loads Items from XMLItems, walks the source grid's selected
        // rows with the child's ResetMultirowIterator, GetNextMultirowItem and MultiRowHasNext,
        // and appends one new Item per row. It then serializes, runs the user add subroutine, and
        // serializes again. No IsInCollection check is written here, unlike in the Drop body.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool refreshSelectedGrid = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

            // With the newer row selection, values come from each variable's row-selection
            // variable. Only variables with GenerateRowSelectionVariable are copied, and the scope
            // code and the clearing of selected items come from the AddActionRowSelectionScope
            // setting. Otherwise values come from the effective variable names, and ItemSelected
            // is reset afterwards.
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
                sb.AppendLine("Do " + ((BaseDesignerNode)ChildGridNode).GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + ((BaseDesignerNode)ChildGridNode).GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + ((BaseDesignerNode)ChildGridNode).GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode current in ChildGridNode.GridVariables)
                {
                    if ((current.ShouldShowInSelectedGrid() || current.IsSelectedKey()) && current.GenerateRowSelectionVariable)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + current.InternalName + " = &" + current.GridRowSelectionVariableName);
                    }
                }

                sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + ((BaseDesignerNode)ChildGridNode).GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");
                BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                sb.AppendFormat("Do {0}\r\n", ((BaseDesignerNode)ChildGridNode).GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendFormat("Do {0}\r\n", ((BaseDesignerNode)ChildGridNode).GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendFormat("Do While &{0} = True\r\n", ((BaseDesignerNode)ChildGridNode).GetVariableNameFromId("MultiRowHasNext"));
                sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));

                foreach (IGridVariableNode current in ChildGridNode.GridVariables)
                {
                    if (current.ShouldShowInSelectedGrid() || current.IsSelectedKey())
                    {
                        sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), current.InternalName, current.GetEffectiveVariableName());
                    }
                }

                sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
                sb.AppendFormat("\tDo {0}\r\n", ((BaseDesignerNode)ChildGridNode).GetEventNameFromId("GetNextMultirowItem"));
                sb.Append("EndDo\r\n");
                sb.AppendFormat("&{0} = false\r\n", ((BaseDesignerNode)ChildGridNode).GetVariableNameFromId("ItemSelected"));
            }

            sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
            sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
            // Serializing a second time, after the user subroutine, keeps in XMLItems any change
            // that subroutine made to Items.
            sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

            if (refreshSelectedGrid)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", ((BaseDesignerNode)ChildGridNode).GetControlNameFromId("Grid"));
                sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
            }

            return sb.ToString();
        }

        // Writes the selected grid's check-all click. It copies the header checkbox value into
        // each row's selection flag, and rows already equal are left alone. It returns null when
        // the child grid does not use the new check-all, because the header then comes from
        // AppendSelectedGridCheckallCode.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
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

        // Writes the row checkbox click. It sets the header checkbox True and then turns it False
        // if any row is unselected, so the header is checked only when every row is selected or
        // the grid has no rows.
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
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

        // Gives SelectedGridDrop one parameter per variable marked to show in the selected grid,
        // in grid order, for example "&a, &b". Every other method, and every method when drag and
        // drop is off, gets null.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            if (!this.AllowDragAndDrop)
            {
                return null;
            }

            switch (method.InternalId)
            {
                case "SelectedGridDrop":
                    return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid()).Select(v => (string)("&" + v.InternalName)));
            }

            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Called from outside this class to add startup code, in order: the check-all header for
        // the old style, loading Items from XMLItems, setting Reload so the next Load event builds
        // rows from Items, and hiding the XMLItems variable.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
        }
        
        // For grids without the new check-all, it turns the selection column title into HTML:
        // TitleFormat 1 and a checkbox input whose click calls checkallgrid with the column
        // variable name. The class attribute is written with an empty string. With the new
        // check-all, it writes nothing.
        public void AppendSelectedGridCheckallCode(StringBuilder sb)
        {
            // It just puts an checkall on the grid from the SDT Control
            if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
            }
        }

        // Declares the variables that the generated code uses, with their types. Because this is
        // an iterator, the SDT check and its exception run on the first MoveNext, not on the call
        // itself. A null VariablesPart yields an empty sequence. SelectedCheckAll is declared only
        // when the child grid uses the new check-all, which matches the code that reads it.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (varParts == null)
                yield break;

            Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
            if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);

            Jalnora.Genexus.Common.Variable var;

            var = new Jalnora.Genexus.Common.Variable(varParts);
            CommonHelpers.DefineVariableOnSDT(var, sdt);
            yield return new FormVariable(var, "Items");

            var = new Jalnora.Genexus.Common.Variable(varParts);
            // The Item variable takes the SDT's level named after the SDT plus "Item". Add, Drop
            // and Load assign its fields by grid variable InternalName, so those names must exist
            // on that level.
            CommonHelpers.DefineVariableOnSDTLevel(var, sdt, sdt.Name + "Item");
            yield return new FormVariable(var, "Item");

            var = new Jalnora.Genexus.Common.Variable(varParts);
            // LONGVARCHAR holds the XML of the whole collection, which can be of any length.
            var.Type = Jalnora.Genexus.Common.eDBType.LONGVARCHAR;
            yield return new FormVariable(var, "XMLItems");

            var = new Jalnora.Genexus.Common.Variable(varParts);
            var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
            yield return new FormVariable(var, "SelectedGrid_Reload");

            var = new Jalnora.Genexus.Common.Variable(varParts);
            var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
            yield return new FormVariable(var, "SelectedGrid_MultiRowItemSelected");

            var = new Jalnora.Genexus.Common.Variable(varParts);
            // This numeric variable serves both as the load loop counter and as the index of the
            // item found in Remove.
            var.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
            yield return new FormVariable(var, "SelectedGrid_LoadCount");

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                var = new Jalnora.Genexus.Common.Variable(varParts);
                var.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(var, "SelectedCheckAll");
            }
        }

        // Checks, in order: that a grid child exists, returning false at once if not; that the SDT
        // root is a collection; that at least one grid variable is a selection key and at least
        // one is shown; and that each key or shown variable has a matching leaf item on the SDT
        // root. Every problem is reported as a warning. The last check returns false at the first
        // name that does not match.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            bool valid = true;

            if (this.ChildGridNode == null)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            Jalnora.Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

            if ((sdt.SDTStructure.Root).IsCollection == false)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Warning, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
                valid = false;
            }

            bool hasKey = false;
            bool hasVisible = false;
            foreach (IGridVariableNode current in ChildGridNode.GridVariables)
            {
                hasKey |= current.IsSelectedKey();
                hasVisible |= current.ShouldShowInSelectedGrid();
            }

            if (!hasKey)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Warning, new FormDesignerPosition((BaseDesignerNode)ChildGridNode)));
                valid = false;
            }

            if (!hasVisible)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Warning, new FormDesignerPosition((BaseDesignerNode)ChildGridNode)));
                valid = false;
            }

            foreach (IGridVariableNode current in ChildGridNode.GridVariables)
            {
                if (current.IsSelectedKey() || current.ShouldShowInSelectedGrid())
                {
                    string sdtItemName = current.GetEffectiveVariableName();
                    bool isItemVarInSDT = false;
                    // Only leaf SDTItem entries directly under the root are searched, and names
                    // are compared with ordinal, case-sensitive string.Equals against the
                    // effective variable name.
                    foreach (Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem item in sdt.SDTStructure.Root.Items)
                    {
                        if (item.IsLeafItem && item is Jalnora.Genexus.Common.Parts.SDT.SDTItem && string.Equals(((Jalnora.Common.Helpers.Structure.LeafItem<Jalnora.Genexus.Common.Parts.SDT.SDTItemEntity>)item).Name, sdtItemName))
                        {
                            isItemVarInSDT = true;
                            break;
                        }
                    }

                    if (!isItemVarInSDT)
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, sdtItemName), MessageLevel.Warning, new FormDesignerPosition(this)));
                        return false;
                    }                
                }
            }

            return valid;
        }

        // One row of three labels, matching the three cells that GetWebForm and GetAbstractWebForm
        // lay out, in the same order.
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
