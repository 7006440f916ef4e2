/*
 * Defines a web panel designer node that pairs a source grid with a grid of selected items, with
 * add and remove image buttons between them, and generates both the form markup and the event code
 * for it. The selected items live in an SDT collection variable. Each generated event first
 * rebuilds that collection from the hidden XMLItems string and, after changing it, serializes it
 * back, so the list is carried in that one form variable. The legacy table form and the responsive
 * layout arrange the same three cells, and both need the child grid: its key and shown variables
 * decide the selected grid's columns and the fields copied into each item. InternalValidateData
 * checks that the SDT is a collection and that its root fields cover every variable the generated
 * code copies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interfaces;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Parts.WWStructure;
using Artech.Genexus.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids declared here are the ones the methods below pass to GetVariableNameFromId,
    // GetControlNameFromId and GetEventNameFromId. The last string of each declaration is a name
    // pattern that contains {InternalName}.
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
    ChildrenOrdered = false)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.HIDDEN, "SelectedCheckAll_{InternalName}", false)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.HIDDEN, "SelectedGridLoadCount_{InternalName}", false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.HIDDEN, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
    [MethodDef("Add", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "'Add({InternalName})'", true)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.TABLE, ControlVisibilityType_Enum.HIDDEN, "TableGridContainerMultipleSelection_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.TABLE, ControlVisibilityType_Enum.HIDDEN, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [MethodDef("SelectedClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
    [MethodDef("CheckAll", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "&SelectedCheckAll_{InternalName}.Click", true)]
    [MethodDef("Remove", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "'Remove({InternalName})'", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.HIDDEN, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("RemoveItem", ControlType_Enum.IMAGE, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_Add", true)]
    [ControlDef("AddItem", ControlType_Enum.IMAGE, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_Remove", true)]
    [ControlDef("GridSelectedItems", ControlType_Enum.IMAGE, ControlVisibilityType_Enum.HIDDEN, "SelectedGrid_{InternalName}", false)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.HIDDEN, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.HIDDEN, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.HIDDEN, "SelectedUItemsMainTable_{InternalName}", true)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.HIDDEN, "XMLItems_{InternalName}", false)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.HIDDEN, "Reload_{InternalName}", false)]
    [VariableDef("Items", VariableVisibilityType_Enum.HIDDEN, "{InternalName}Items", true)]
    [VariableDef("Item", VariableVisibilityType_Enum.HIDDEN, "{InternalName}Item", true)]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.PRIVATE, "'U_RemoveMultipleSelection({InternalName})'", false)]
    [MethodDef("SelectedGridDrop", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("SelectedGridLoad", MethodType_Enum.EVENT, MethodVisibilityType_Enum.HIDDEN, "SelectedGrid_{InternalName}.Load", false)]
    [MethodDef("IsInCollection", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.HIDDEN, "'IsInCollection({InternalName})'", false)]
    [MethodDef("LoadOtherColumns", MethodType_Enum.PRIVATE, MethodVisibilityType_Enum.PRIVATE, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
    {
        #region Properties

        // Collection SDT whose root fields hold each selected row. GetVariables throws and
        // InternalValidateData reports an error when its root isn't a collection.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Applies to the legacy form only: IsVisibleProperty hides it under the responsive
        // generator, and when set, GetSelectedGrid wraps the selected grid in a Section_Scroll
        // section.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // Applied as the section's HEIGHT only when Scroll is on and the value is non-empty. The
        // editor shows it only with Scroll on and a non-responsive form.
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [DefaultValue("")]
        [Category("Appearance")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // Same rules as Height, applied as the section's WIDTH.
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [DefaultValue("")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Passed as the class of the selected grid in both the legacy and the responsive markup.
        [DefaultValue("Grid_WorkWith")]
        [Category("Appearance")]
        [Description("Selected Grid Class")]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // The default comes from the designer settings through GetDefaultValue. The referenced
        // image's entity key is written into the add button of both layouts.
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        // The default comes from the designer settings through GetDefaultValue. The referenced
        // image's entity key is written into the remove button of both layouts.
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // The default comes from the designer settings. When on, the selected grid gets AllowDrag
        // and AllowDrop, and the Drop event gets a body and parameters; when off, both of those
        // methods return null.
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public Boolean AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        // Used only by the responsive layout, to size the outer table. It is visible only under
        // the responsive generator, and its default is a fixed value built in GetDefaultValue.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #endregion

        #region Virtual Methods
        // Answers visibility for the four properties that name a visible resolver. Height and
        // Width need Scroll on and a non-responsive root form, Scroll needs a non-responsive form,
        // and ResponsiveSizes needs a responsive one. Any other name falls through the switch and
        // throws, so a new property given a visible resolver needs its own case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Height":
                case "Width":
                    // Scroll is read from the given property bag, not through this node's Scroll
                    // property.
                    return propertyBag.GetPropertyValue<bool>("Scroll") && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RESPONSIVE;
                case "Scroll":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RESPONSIVE;
                case "ResponsiveSizes":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RESPONSIVE;
            }
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        // Supplies defaults for the properties marked with a default resolver. The two images and
        // AllowDragAndDrop come from the web panel designer settings, and ResponsiveSizes comes
        // from a fixed JSON literal. Every handled case returns true; an unknown name throws
        // rather than returning false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            switch (propertyName)
            {
                case "AddImage":
                    value = settings.AddImage;
                    break;
                case "RemoveImage":
                    value = settings.RemoveImage;
                    break;
                case "AllowDragAndDrop":
                    value = settings.AllowDragAndDrop;
                    break;
                case "ResponsiveSizes":
                    // The converter turns the JSON text into a ResponsiveSizes value, and a new
                    // one is built on each call.
                    var typeconv = new ResponsiveSizesConverter();
                    value = typeconv.ConvertFrom(@"[{""scale"":""sm"",""rows"":[[{""width"":50},{""width"":8,""offset"":0}]]},{""scale"":""lg"",""rows"":[[{},{""width"":8,""offset"":0}]]}]");
                    return true;
                default: throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return true;
        }

        // Offers the three grid kinds only while no grid child exists, and AttributesNode only
        // while none exists. The designer can therefore add at most one of each through this list,
        // and once both are present the list is empty.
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
            yield break;
        }

        // With no children at all, offers the three ways to create the source grid. Once a grid
        // child exists, offers CommandGenerateDataSDT instead. A node whose only child is an
        // AttributesNode gets no command.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.Children.Count == 0)
            {
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
            }
            if (this.GetChildByType<BaseGridNode>() != null)
                yield return new CommandGenerateDataSDT();
            yield break;
        }
        #endregion

        #region Private Methods
        // Builds a new dictionary on each call, so callers may clear or extend it freely. Sorting
        // is always off, and drag and drop are both turned on only with AllowDragAndDrop.
        private Dictionary<string, object> GetPropertiesForSelectedGrid()
        {
            var controlProperties = new Dictionary<string, object>();
            controlProperties.Add("Sortable", false);
            if (AllowDragAndDrop)
            {
                controlProperties.Add("AllowDrag", true);
                controlProperties.Add("AllowDrop", true);
            }
            return controlProperties;
        }

        // Returns the grid child wherever it sits among the children, or null when there is none.
        private BaseGridNode ChildGridNode
        {
            get
            {
                return this.GetChildByType<BaseGridNode>();
            }
        }
        #endregion

        #region IWebFormGenerator members
        // Emits the legacy form as one table row of three cells: the source grid, then the remove
        // and add image buttons, then the XMLItems variable followed by the selected grid. Without
        // a grid child it throws with the same message InternalValidateData reports.
        public string GetWebForm(WebFormPart webFormPart)
        {

            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginTable(this.InternalName, String.Empty));
                sb.Append("<TR>");
                sb.Append("<TD valign=\"top\">");
                sb.Append(ChildGridNode.GetWebForm(webFormPart));
                sb.Append("</TD>");
                sb.Append("<TD>");
                Dictionary<string, object> properties = new Dictionary<string, object>();
                var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                // The tooltip is passed to Image and, only when non-empty, also added as the alt
                // attribute.
                if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
                    properties.Add("alt", settings.RemoveImageTooltip);
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(String.Format("{0}_Remove", this.InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));
                // A fresh dictionary keeps the remove tooltip out of the add button's attributes.
                properties = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(settings.AddImageToolTip))
                    properties.Add("alt", settings.AddImageToolTip);
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(String.Format("{0}_Add", this.InternalName), "Image_Action", AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
                sb.Append("</TD>");

                sb.Append("<TD valign=\"top\">");
                // Placing XMLItems on the form gives the generated events a value to read back
                // with FromXml. AppendInitializationCode sets it not visible.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
                sb.Append(GetSelectedGrid(webFormPart));
                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(WebForm.EndTable());
                return sb.ToString();
            }
            else
                throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Builds the legacy selected grid inside a section, optionally wrapped in a check-all
        // table, and appends the attributes child below it. The columns are the checkbox column
        // followed by each source-grid variable that is a selected key or is shown in the selected
        // grid, in the grid's order.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();
            Dictionary<string, object> properties = new Dictionary<string, object>();
            String scrolClass = String.Empty;
            // Width and height apply only with Scroll on, and each only when non-empty. Without
            // Scroll, the section gets no class.
            if (Scroll)
            {
                if (!String.IsNullOrEmpty(this.Width))
                    properties.Add("WIDTH", this.Width);
                if (!String.IsNullOrEmpty(this.Height))
                    properties.Add("HEIGHT", this.Height);
                scrolClass = "Section_Scroll";
            }
            sb.Append(WebForm.BeginSection("", scrolClass, properties));

            var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            // When the grid uses the new check-all, a one-row table puts the SelectedCheckAll box
            // in the first cell and the grid in the second. The same test after EndGrid closes
            // that cell, row and table, so both tests must agree for the markup to balance.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.BeginTableCell());
            }

            sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), String.Empty, String.Empty, 0, BackColorStyle_Enum.UNIFORM, null, null, gridProperties));
            sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

            // After BeginGrid the dictionary is emptied and refilled, so the data columns receive
            // only ColReadOnly and none of the Sortable or drag entries.
            gridProperties.Clear();
            gridProperties.Add("ColReadOnly", true);

            IEnumerator<IGridVariableNode> vars = ChildGridNode.GridVariables.GetEnumerator();
            while (vars.MoveNext())
            {
                IGridVariableNode varNode = vars.Current;
                // Key-only variables still get a column, and Remove matches rows through those
                // columns. The fourth argument passes ShouldShowInSelectedGrid, which is false for
                // a key-only column.
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                    sb.Append(WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, varNode.ShouldShowInSelectedGrid(), (ControlInfo)null, gridProperties));
            }

            sb.Append(WebForm.EndGrid());
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }
            // The attributes child, when present, goes in its own section after the grid, still
            // inside the outer section.
            if (GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }
            sb.Append(WebFormHelper.EndSection());
            return (sb.ToString());
        }
        #endregion

        #region IAbstractWebFormGenerator Members
        // Responsive counterpart of GetWebForm. One row of an outer responsive table, sized by
        // ResponsiveSizes, holds the source grid, a nested table with the remove button above the
        // add button, and a table pairing the XMLItems variable with the selected grid. Table
        // classes come from the designer settings, and it throws without a grid child.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
                
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());                
                Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                // alt and title are added only with a non-empty tooltip, while eventGX, naming the
                // Remove event, is always set.
                if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    imageProperties.Add("alt", settings.RemoveImageTooltip);
                    imageProperties.Add("title", settings.RemoveImageTooltip);
                }
                imageProperties.Add("eventGX", this.GetEventNameFromId("Remove"));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), imageProperties));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                // Reset so the add button inherits neither the remove tooltip nor the Remove
                // event.
                imageProperties = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    imageProperties.Add("alt", settings.AddImageToolTip);
                    imageProperties.Add("title", settings.AddImageToolTip);
                }
                imageProperties.Add("eventGX", this.GetEventNameFromId("Add"));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), imageProperties));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());


                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

                // Top-aligned like the source-grid cell.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());

                return (sb.ToString());
            }
            else
                throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Builds the responsive selected grid in a container table. The first row holds the grid,
        // optionally beside the SelectedCheckAll box, and a second row holding the attributes
        // child is added only when such a child exists. The settings come from the caller, which
        // has already read them.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> controlProperties = GetPropertiesForSelectedGrid();

            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));

            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

            // As in the legacy grid, this test opens a wrapper table that the matching test after
            // EndSimpleGrid closes.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["labelPosition"] = "None";
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, properties));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, String.Empty, controlProperties));

            Dictionary<string, object> gridProperties = new Dictionary<string, object>();
            gridProperties["ColumnClass"] = "LanviRaGridColumn";
            // The checkbox column comes first with the CheckBoxInGrid class. Its per-row value is
            // what Remove, CheckAll and SelectedClick read.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, gridProperties));

            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    Dictionary<string, object> columnProperties = new Dictionary<string, object>();
                    // A VariableNode's own grid column settings are the starting point, while
                    // other grid variable kinds start empty. The four entries set below override
                    // anything the variable defines for those keys.
                    if (varNode is VariableNode)
                        columnProperties = (varNode as VariableNode).GetPropertiesForGridVariable();
                    columnProperties["ReturnOnClick"] = false;
                    columnProperties["ColReadOnly"] = true;
                    // The visibility classes come from the variable's per-size ShowIn flags.
                    // ColVisible follows the variable's Visible, unlike the legacy grid, which
                    // passes ShouldShowInSelectedGrid.
                    columnProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
                    columnProperties["ColVisible"] = varNode.Visible;
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, null, columnProperties));
                }
            }

            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

            // The attributes child gets a second row holding its own responsive table.
            if (GetChildByType<AttributesNode>() != null)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());

            return sb.ToString();
        }
        #endregion

        #region IMethodsGenerator

        // Supplies the starting body of both user subroutines, which the generated Add, Drop and
        // Remove bodies call after changing the collection. The body is only a comment line
        // pointing to where extra code belongs.
        [BaseDesignerNodeMethodImplementerAttribute("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementerAttribute("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return sb.ToString();
        }

        // Body of the selected grid's Drop event; it returns null with drag and drop off. It
        // rebuilds Items from XMLItems and runs IsInCollection. Only when no item matches the key
        // does it copy each key or shown variable, read by InternalName as GetMethodParameters
        // declares them, into a new Item, append it and re-serialize. The source grid's
        // ItemSelected flag is then cleared, and the user's add subroutine runs whether or not a
        // row was added.
        [BaseDesignerNodeMethodImplementerAttribute("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (!AllowDragAndDrop)
            {
                return null;
            }

            bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("Do " + this.GetEventNameFromId("IsInCollection"));
            // InCollection belongs to the root form, not to this node, so the subroutine and this
            // test share it by name.
            sb.AppendLine("If not &" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
            sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

            foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
                if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                    sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + "= &" + varNode.InternalName);

            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("EndIf");
            sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
            sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));

            // With the newer row selection, the source grid appends its remove-item subroutine to
            // this same body.
            if (ChildGridNode.ShouldGenerateNewRowSelection())
                ChildGridNode.GenerateRemoveItemSubroutine(sb);

            // With smooth UX, both grids get a Refresh call at the end of the body; otherwise none
            // is emitted.
            if (hasSmoothUX)
            {
                sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return sb.ToString();
        }

        // Body of the selected grid's Load event. With SelectedGrid_Reload off, it just reloads
        // the rows already in the grid. With it on, it walks Items by position, sets each key or
        // shown column's selected variable from the item field of the same InternalName, runs
        // LoadOtherColumns and loads a row. For example, with 3 items the counter runs 1, 2, 3 and
        // exits at 4, so exactly Items.Count rows load; an empty collection exits at 1 and loads
        // no rows.
        [BaseDesignerNodeMethodImplementerAttribute("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();

            if (ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");

            sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = False");
            // This branch reads nothing from Items; each existing line is simply loaded again.
            sb.AppendLine("For Each line In " + this.GetControlNameFromId("GridSelectedItems"));
            sb.AppendLine("Load");
            sb.AppendLine("EndFor");
            sb.AppendLine("Else");
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            sb.AppendLine("Do While True");
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");
            sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + GetVariableNameFromId("Items") + ".Count");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");

            // With the new check-all, each rebuilt row starts unchecked; otherwise no assignment
            // to the checkbox variable is emitted.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");

            foreach (IGridVariableNode var in ChildGridNode.GridVariables)
                if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
                    sb.AppendLine("&" + var.SelectedVariableName + " = &" + GetVariableNameFromId("Items") + ".Item(&" + GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + var.InternalName);

            sb.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
            sb.AppendLine("Load");
            sb.AppendLine("EndDo");
            sb.AppendLine("EndIf");

            return sb.ToString();
        }

        // LoadOtherColumns gets an empty body, yet the generated Load still calls it once per row
        // before loading that row.
        [BaseDesignerNodeMethodImplementerAttribute("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }


        // Generates the subroutine Drop uses to test the collection. It clears the root's
        // InCollection flag, walks Items, and sets the flag and exits on the first item whose
        // every selected-key field equals that key's effective variable. With two selected keys,
        // the test is two equalities joined by and, so an item matching only one key doesn't
        // count. InternalValidateData reports a grid with no selected key, so a valid node always
        // has at least one comparison here.
        [BaseDesignerNodeMethodImplementerAttribute("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = False");
            sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));
            var varsToCompare = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode => "&" + varNode.GetEffectiveVariableName() + " = &" + GetVariableNameFromId("Item") + "." + varNode.InternalName);
            sb.AppendLine("If " + string.Join(" and ", varsToCompare.ToArray()));
            sb.AppendLine();
            sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = True");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            return sb.ToString();
        }

        // Body of the Remove event. After rebuilding Items, it visits each selected-grid row whose
        // checkbox is set, searches Items for the item whose key fields equal that row's key
        // columns, and removes that item by position. The found position goes into
        // SelectedGrid_LoadCount, which is reset to 0 before each search, so a row with no match
        // leaves 0 and no removal happens. Because the position is looked up fresh for each row,
        // earlier removals that shift later items don't leave a stale index.
        [BaseDesignerNodeMethodImplementerAttribute("Remove")]
        public string GenerateRemoveMethod()
        {
            bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("For Each line in " + this.GetControlNameFromId("GridSelectedItems"));
            sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));
            // Matching uses the selected grid's own column variables, because the row being
            // visited belongs to the selected grid, not the source grid.
            var varsToCompare = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode => "&" + varNode.SelectedVariableName + " = &" + GetVariableNameFromId("Item") + "." + varNode.InternalName);
            sb.AppendLine("If " + string.Join(" and ", varsToCompare.ToArray()));
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + this.GetVariableNameFromId("Items") + ".IndexOf(&" + this.GetVariableNameFromId("Item") + ")");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
            sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Remove(&" + GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");

            // Only after the loop is the shrunken collection serialized back and the user's remove
            // subroutine run.
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("Do " + this.GetEventNameFromId("U_RemoveMultipleSelection"));

            if (hasSmoothUX)
            {
                sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return sb.ToString();
        }

        // Body of the Add event. It walks the source grid's selected rows with the grid's multirow
        // iterator subroutines and appends one new Item per row, copying each key or shown
        // variable. With the newer row selection, only variables that generate a row-selection
        // variable are copied, from that variable, inside scope code chosen by the
        // AddActionRowSelectionScope setting. Otherwise each value comes from the variable's
        // effective name, and the grid's ItemSelected flag is cleared afterwards. Unlike Drop, no
        // IsInCollection check is made, so every iterated row is appended.
        [BaseDesignerNodeMethodImplementerAttribute("Add")]
        public string GenerateAddMethod()
        {
            bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");

            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                // The same scope value goes to the clearing call after the loop, so the code
                // before and after the loop follows one setting.
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
                {
                    if ((varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey()) && varNode.GenerateRowSelectionVariable)
                        sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GridRowSelectionVariableName);
                }

                sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");
                BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                        sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GetEffectiveVariableName());
                }

                sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
                sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("EndDo");
                sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
            }

            // XMLItems is written before the user's add subroutine runs and again after it, so
            // changes the subroutine makes to Items also reach XMLItems.
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");

            if (hasSmoothUX)
            {
                sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
                sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
            }

            return sb.ToString();
        }

        // Body of the check-all box's Click event. Every selected-grid row whose checkbox differs
        // from the header box is set to the header's value, so checking the header checks all rows
        // and clearing it clears them. Returns null when the grid doesn't use the new check-all,
        // the same condition under which SelectedCheckAll is declared.
        [BaseDesignerNodeMethodImplementerAttribute("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
                sb.AppendLine("If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
            else
                return null;
        }

        // Body of a row checkbox's Click event, which keeps the header box in step with the rows.
        // The header starts true and turns false on any unchecked row. For example, rows checked,
        // checked, unchecked leave it false; all three checked leave it true; and with no rows it
        // stays true. Returns null without the new check-all.
        [BaseDesignerNodeMethodImplementerAttribute("SelectedClick")]
        public string GenerateSelectedClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = True");
                sb.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
                sb.AppendLine("If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
                sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");

                return sb.ToString();
            }
            else
                return null;
        }

        // Only the Drop event takes parameters: the source-grid variables shown in the selected
        // grid or used as selected keys, passed by InternalName. This matches the names the Drop
        // body reads.
        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            // With drag and drop off, every method, Drop included, gets null parameters.
            if (AllowDragAndDrop == false)
            {
                return null;
            }

            if (method.InternalId == "SelectedGridDrop")
            {
                // For example, key or shown variables A and B give the parameter list "&A, &B".
                return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(varNode => "&" + varNode.InternalName));
            }
            return null;
        }

        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region IVariablesGenerator Members

        // Appends the node's part of the initialization code. It first adds the deprecated
        // check-all header when the form asks for it, then rebuilds the collection from XMLItems.
        // It then turns the reload flag on, so the generated Load rebuilds rows from Items rather
        // than reloading existing lines, and finally hides XMLItems.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendDeprecatedSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
        }

        // Runs only when the root form asks for the deprecated multirow logic. It sets the
        // checkbox column's title format and replaces its title with an HTML checkbox whose
        // onClick calls checkallgrid with that column's variable name. The markup is built as a
        // generated-code string expression.
        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            if (((this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic()))
            {
                string allBoxVariableName = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
                sb.AppendLine("&" + allBoxVariableName + ".TitleFormat = 1");
                sb.AppendLine("&" + allBoxVariableName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + allBoxVariableName + "'\" +  !');\" class=\"\" >'");
            }
        }

        // Declares the variables the generated code uses. As an iterator, its SDT checks run, and
        // may throw, only once the caller starts enumerating. Items is typed on the SDT itself and
        // Item on its item level, named from the SDT name plus Item. XMLItems is a string, the
        // reload and checkbox flags are booleans, and the load counter is an integer.
        // SelectedCheckAll is declared only with the new check-all, and a null VariablesPart
        // yields nothing.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (varParts != null)
            {
                // A reference that resolves to no SDT and an SDT whose root isn't a collection
                // raise the same message.
                Jalnora.Genexus.Common.Objects.SDT objSDT = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
                if (objSDT == null)
                    throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
                if (!objSDT.SDTStructure.Root.IsCollection)
                    throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

                Jalnora.Genexus.Common.Variable varsDataSelection = new Jalnora.Genexus.Common.Variable(varParts);
                CommonHelpers.DefineVariableOnSDTOrBC(varsDataSelection, objSDT);
                yield return new FormVariable(varsDataSelection, "Items");

                varsDataSelection = new Jalnora.Genexus.Common.Variable(varParts);
                CommonHelpers.DefineVariableOnSDTOrBCLevel(varsDataSelection, objSDT, objSDT.Name + "Item");
                yield return new FormVariable(varsDataSelection, "Item");

                // The local is reused for each plain-typed variable; only the id given to
                // FormVariable tells them apart.
                Jalnora.Genexus.Common.Variable selectedCheckAllVariable = new Jalnora.Genexus.Common.Variable(varParts);
                selectedCheckAllVariable.Type = eDBType.VARCHAR;
                yield return new FormVariable(selectedCheckAllVariable, "XMLItems");

                selectedCheckAllVariable = new Jalnora.Genexus.Common.Variable(varParts);
                selectedCheckAllVariable.Type = eDBType.Boolean;
                yield return new FormVariable(selectedCheckAllVariable, "SelectedGrid_Reload");

                selectedCheckAllVariable = new Jalnora.Genexus.Common.Variable(varParts);
                selectedCheckAllVariable.Type = eDBType.Boolean;
                yield return new FormVariable(selectedCheckAllVariable, "SelectedGrid_MultiRowItemSelected");

                selectedCheckAllVariable = new Jalnora.Genexus.Common.Variable(varParts);
                selectedCheckAllVariable.Type = eDBType.INT;
                yield return new FormVariable(selectedCheckAllVariable, "SelectedGrid_LoadCount");

                if (ChildGridNode.ShouldGenerateNewCheckAll())
                {
                    selectedCheckAllVariable = new Jalnora.Genexus.Common.Variable(varParts);
                    selectedCheckAllVariable.Type = eDBType.Boolean;
                    yield return new FormVariable(selectedCheckAllVariable, "SelectedCheckAll");
                }
            }
            yield break;
        }
        #endregion

        #region Validate
        // With a grid child, this checks three things. The SDT root must be a collection, some
        // grid variable must be a selected key and some must be shown in the selected grid, and
        // each key or shown variable's effective name must equal a leaf item name at the SDT root.
        // The first two checks add errors and continue. A missing SDT field adds its error and
        // returns false at once, so later variables go unchecked. Without a grid child, only that
        // error is reported.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool result = true;
            if (ChildGridNode != null)
            {
                Jalnora.Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                if (!sdt.SDTStructure.Root.IsCollection)
                {
                    output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error,
                            new FormDesignerPosition(this,
                                Messages.SDT)));
                    result = false;
                }

                // One pass collects both flags, and |= keeps a flag true once any variable sets
                // it.
                IEnumerator<IGridVariableNode> vars = ChildGridNode.GridVariables.GetEnumerator();
                bool hasSelectedKey = false;
                bool hasVisibleVariables = false;
                while (vars.MoveNext())
                {
                    hasSelectedKey |= vars.Current.IsSelectedKey();
                    hasVisibleVariables |= vars.Current.ShouldShowInSelectedGrid();
                }
                if (!hasSelectedKey)
                {
                    output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error,
                        new FormDesignerPosition(this.ChildGridNode)));
                    result = false;
                }
                if (!hasVisibleVariables)
                {
                    output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error,
                        new FormDesignerPosition(this.ChildGridNode)));
                    result = false;
                }

                IEnumerator<IGridVariableNode> custVariables = ChildGridNode.GridVariables.GetEnumerator();
                bool hasAllSDTVariables = false;
                while (custVariables.MoveNext())
                {
                    if ((custVariables.Current.IsSelectedKey() || custVariables.Current.ShouldShowInSelectedGrid()))
                    {
                        string dataProviderVar = custVariables.Current.GetEffectiveVariableName();
                        // Only leaf SDTItems directly under the root are compared, so a field of
                        // the same name inside a nested level doesn't count. For example, a key Id
                        // and a shown Name checked against a root holding only Id report Name.
                        IEnumerator<IStructureItem> items = sdt.SDTStructure.Root.Items.GetEnumerator();
                        hasAllSDTVariables = false;
                        while (items.MoveNext())
                        {
                            if (items.Current.IsLeafItem && items.Current is SDTItem)
                            {
                                if ((items.Current as SDTItem).Name == dataProviderVar)
                                {
                                    hasAllSDTVariables = true;
                                    break;
                                }
                            }
                        }
                        if (!hasAllSDTVariables)
                        {
                            output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, dataProviderVar), MessageLevel.Error,
                                new FormDesignerPosition(this)));
                            return false;
                        }
                    }
                }
            }
            else
            {
                output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error,
                                new FormDesignerPosition(this)));
                result = false;
            }
            return result;
        }
        #endregion

        #region IGetRowsCells Members

        // One row of three cell captions, in the same order both form methods lay out their cells.
        public string[][] GetRowsCells()
        {
            return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
        }

        #endregion

        #region IHelpInfo Members

        public override int GetHelpPageId()
        {
            return 19930;
        }

        #endregion
    }
}
