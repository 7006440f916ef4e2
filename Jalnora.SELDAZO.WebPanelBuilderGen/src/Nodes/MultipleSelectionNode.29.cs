/*
 * Defines a designer node that pairs a child grid with a second grid of selected items, with
 * Remove and Add images between them. It emits that layout as classic markup (GetWebForm) or
 * responsive markup (GetAbstractWebForm), declares the variables behind it (GetVariables), and
 * emits the event and subroutine code that the method attributes bind to the Generate* methods.
 * The selected list is held as XML text in the XMLItems variable. The Add, Remove and Drop code
 * parse it into the Items collection with FromXml, change it, and write it back with ToXml.
 * AppendInitializationCode sets Reload to True, so the selected-grid Load code rebuilds its rows
 * from Items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;

using LanviRa.Resources;
using LanviRa.Utils;

using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Resolvers.Command.Enabled;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers.TypeProvider;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.SDT2Grid;

using Artech.Genexus.Common.Properties.HTMLSFL;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids in these attributes are the ones that the GetVariableNameFromId, GetEventNameFromId
    // and GetControlNameFromId calls below look up. Each id carries a name template built on
    // {InternalName}, so renaming an id here means renaming every lookup of it in the methods
    // below.
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.Public, "XMLItems_{InternalName}")]
    [VariableDef("Item", VariableVisibilityType_Enum.Public, "{InternalName}Item", IsSDTVariable = true)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Public, "Reload_{InternalName}")]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Public, "SelectedGridLoadCount_{InternalName}")]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Public, "SelectedGridMultiRowItemSelected_{InternalName}")]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Public, "SelectedCheckAll_{InternalName}")]
    [VariableDef("Items", VariableVisibilityType_Enum.Public, "{InternalName}Items", IsSDTVariable = true)]
    [MethodDef("U_AddMultipleSelection", MethodType_Enum.AfterSubroutine, MethodVisibilityType_Enum.Private, InternalIdFormatString = "'U_AddMultipleSelection({InternalName})'")]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.AfterSubroutine, MethodVisibilityType_Enum.Private, InternalIdFormatString = "'U_RemoveMultipleSelection({InternalName})'")]
    [MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, InternalIdFormatString = "&SelectedGridMultiRowItemSelected_{InternalName}.Click", SupportsAdd = true)]
    [MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, InternalIdFormatString = "SelectedGrid_{InternalName}.Drop", SupportsAdd = true)]
    [MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, InternalIdFormatString = "SelectedGrid_{InternalName}.Load")]
    [MethodDef("LoadOtherColumns", MethodType_Enum.AfterSubroutine, MethodVisibilityType_Enum.Private, InternalIdFormatString = "'U_LoadSelectedGridRowVars({InternalName})'")]
    [MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, InternalIdFormatString = "&SelectedCheckAll_{InternalName}.Click", SupportsAdd = true)]
    [MethodDef("IsInCollection", MethodType_Enum.AfterSubroutine, MethodVisibilityType_Enum.Public, InternalIdFormatString = "'IsInCollection({InternalName})'")]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, InternalIdFormatString = "'Add({InternalName})'", SupportsAdd = true)]
    [MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, InternalIdFormatString = "'Remove({InternalName})'", SupportsAdd = true)]
    
    [ControlDef("GridSelectedItems", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, InternalIdFormatString = "SelectedGrid_{InternalName}")]
    [ControlDef("AddItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, InternalIdFormatString = "{InternalName}_Remove", SupportsEventAdd = true)]
    [ControlDef("RemoveItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, InternalIdFormatString = "{InternalName}_Add", SupportsEventAdd = true)]

    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, InternalIdFormatString = "TableGridContainerMultipleSelection_{InternalName}", SupportsAdd = true)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, InternalIdFormatString = "MainMultipleSelectionResponsiveTable_{InternalName}", SupportsAdd = true)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, InternalIdFormatString = "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", SupportsAdd = true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, InternalIdFormatString = "SelectedItemsResponsiveTable_{InternalName}", SupportsAdd = true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, InternalIdFormatString = "SelectedItemsResponsiveTableContainer_{InternalName}", SupportsAdd = true)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, InternalIdFormatString = "SelectedUItemsMainTable_{InternalName}", SupportsAdd = true)]

    public class MultipleSelectionNode : BaseDesignerNode, 
        IGetCommands, 
        IWebFormGenerator, 
        IMethodsGenerator, 
        IVariablesGenerator, 
        INodeIsVisibleProperty, 
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        IGetRowsCells
    {
        #region Properties

        // This SDT must be a collection. GetVariables throws and InternalValidateData reports an
        // error when its root is not one. Its root level gives the Item variable's type, and its
        // root leaf names must match the grid variables that are used.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowMissingObject = false, AllowNone = false)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Scroll is read only by GetSelectedGrid, the classic form builder. There it wraps the
        // selected grid in a Section_Scroll section. IsVisibleProperty hides it under the
        // WebLayoutVariables generator, where ResponsiveSizes is used instead.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool Scroll
        {
            get { return GetPropertyValue<bool>("Scroll"); }
            set { SetPropertyValue("Scroll", value); }
        }

        // The value is free text checked by MeasureValidResolver. GetSelectedGrid leaves an empty
        // value out of the section properties, so the section then has no HEIGHT at all.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Scroll")]        
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        // Same rules as Height: it applies only while Scroll is on, and an empty value adds no
        // WIDTH entry.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [DefaultValue("")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        // Both form builders pass Theme.ToString() as the class of the selected-items grid. The
        // source grid keeps its own class.
        [NodePropertyDefinition]
        [DefaultValue("Grid_WorkWith")]
        [Category("Appearance")]
        [Description("Selected Grid Class")]        
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // When no value is set, the default comes from the designer settings through
        // GetDefaultValue. Its EntityKey, as a string, becomes the image of the add action in both
        // form builders.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference AddImage
        {
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        // Defaults from the designer settings, like AddImage. Its EntityKey becomes the image of
        // the remove action, which is rendered above the add action.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        // This flag adds AllowDrag and AllowDrop to the selected grid and enables the Drop event
        // body and the Drop parameters. When it is false, GenerateSelectedGridDropMethod and
        // GetMethodParameters both return null.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }
        
        // Used only by GetAbstractWebForm, as the sizes of the outermost responsive table.
        // IsVisibleProperty shows it only under the WebLayoutVariables generator.
        [NodePropertyDefinition]        
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }                  

        #endregion

        #region INodeIsVisibleProperty

        // The answer depends on the root form's generator. Scroll is shown unless the generator is
        // WebLayoutVariables, ResponsiveSizes only when it is, so the two never show together. Any
        // other property name throws. A property that gains a BaseDesignerNodeVisibleResolver
        // therefore needs a case added here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;

            switch (propertyName)
            {
                case "Scroll":
                    return webFormNode.WebFormGenerator != WebFormGenerators_Enum.WebLayoutVariables;
                case "Width":
                case "Height":
                    // Scroll is read from the property bag passed in, not from this node's Scroll
                    // getter. Width and Height need both Scroll on and a generator other than
                    // WebLayoutVariables.
                    return propertyBag.GetPropertyValue<bool>("Scroll")
                        && webFormNode.WebFormGenerator != WebFormGenerators_Enum.WebLayoutVariables;
                case "ResponsiveSizes":
                    return webFormNode.WebFormGenerator == WebFormGenerators_Enum.WebLayoutVariables;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region INodeGetDefaultValue

        // When it does not throw, it sets value and returns true. The two images and the drag flag
        // are copied from the part's WebPanelDesignerSettings. An unknown name throws, so every
        // property carrying BaseDesignerNodeDefaultValueResolver needs a case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            var settingsProperties = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
           
            switch (propertyName)
            {
                case "AddImage":
                    value = settingsProperties.AddImage;
                    return true;
                case "RemoveImage":
                    value = settingsProperties.RemoveImage;
                    return true;
                case "AllowDragAndDrop":
                    value = settingsProperties.AllowDragAndDrop;
                    return true;
                case "ResponsiveSizes":
                    // A new converter parses the literal on each call, so the caller gets a fresh
                    // ResponsiveSizes object every time.
                    var converter = new ResponsiveSizesConverter();
                    // The literal holds two scales, "sm" and "lg", each with one row of two cell
                    // entries. Editing it changes only what this resolver returns.
                    value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                    return true;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        #endregion

        // The node allows at most one grid child, of any of the three kinds, and at most one
        // AttributesNode. For example, with a GridNode child only AttributesNode is offered, and
        // nothing is offered once both children exist.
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

        #region IGetCommands Members

        // The three add-grid commands are offered only when there are no children at all. With
        // only an AttributesNode child, none of them is offered even though there is no grid.
        // CommandGenerateDataSDT appears once any grid child exists.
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

        #region IWebFormGenerator Members
             
        // Each call builds a new dictionary, and Sortable is always false. The drag flags are
        // added together or not at all. GetSelectedGrid later clears and reuses this same
        // dictionary for its column properties.
        private Dictionary<string, object> GetPropertiesForSelectedGrid()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("Sortable", false);
            
            if (AllowDragAndDrop)
            {
                dictionary.Add("AllowDrag", true);
                dictionary.Add("AllowDrop", true);
            }

            return dictionary;
        }

        private BaseGridNode ChildGridNode
        {
            // Returns the grid child wherever it sits among the children, or null when the node
            // has no grid child yet.
            get { return GetChildByType<BaseGridNode>(); }
        }

        // The result is one table row of three cells: the child grid, then the remove and add
        // images, then XMLItems with the selected grid. This is the order GetRowsCells names them
        // in. Without a grid child it throws, with the same message InternalValidateData reports.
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
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                // The alt entry is added only for a non-empty tooltip. The tooltip is also passed
                // as its own argument to WebForm.Image.
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                    dictionary.Add("alt", settings.RemoveImageTooltip);

                // The control name is built with string.Format rather than GetControlNameFromId,
                // so internal name "Products" gives "Products_Remove". The click is tied to the
                // node's Remove event through GetEventNameFromId.
                sb.Append(WebForm.Image(string.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, dictionary));
                                
                // A fresh dictionary keeps the remove image's alt text from carrying over to the
                // add image.
                dictionary = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(settings.AddImageToolTip))                    
                    dictionary.Add("alt", settings.AddImageToolTip);
                
                sb.Append(WebForm.Image(string.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, dictionary));
                sb.Append("</TD>");

                sb.Append("<TD valign=\"top\">");
                // XMLItems sits in the same cell, just before the selected grid.
                // AppendInitializationCode sets it to not visible, so it carries the list without
                // showing it.
                sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
                sb.Append(GetSelectedGrid(webFormPart));
                sb.Append("</TD>");

                sb.Append("</TR>");
                sb.Append(WebForm.EndTable());
                return sb.ToString();
            }

            throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // The output is a section holding the selected grid, plus an optional check-all wrapper
        // table and an optional attributes section. The wrapper is opened and closed under two
        // separate ShouldGenerateNewCheckAll calls. Both calls must give the same answer or the
        // table and cell tags do not balance.
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> dictionary = GetPropertiesForSelectedGrid();
            Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
            string sectionClass = string.Empty;

            // With Scroll on, Width "300px" and an empty Height, only WIDTH is added and the class
            // is Section_Scroll. With Scroll off, the section gets an empty class and no size
            // properties.
            if (Scroll)
            {
                if (!string.IsNullOrEmpty(Width))
                    sectionProperties.Add("WIDTH", Width);

                if (!string.IsNullOrEmpty(Height))
                    sectionProperties.Add("HEIGHT", Height);

                sectionClass = "Section_Scroll";
            }

            sb.Append(WebForm.BeginSection(string.Empty, sectionClass, sectionProperties));

            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // With the new check-all, a one-row table puts the SelectedCheckAll checkbox in the
            // first cell and the grid in the second. The cell opened at the end of this block is
            // closed after EndGrid.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"),
                    settings.CheckAllAndGridContainerClass));
                
                sb.Append(WebForm.BeginTableRow());

                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());

                sb.Append(WebForm.BeginTableCell());
            }

            sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, dictionary));
            // The first column is the row checkbox. The Remove, SelectedClick and CheckAll code
            // read it to find which rows are checked.
            sb.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

            // The dictionary was already consumed by BeginGrid. Clearing it keeps the drag flags
            // off the columns, which get only ColReadOnly.
            dictionary.Clear();
            dictionary.Add("ColReadOnly", true);

            // Key variables get a column even when they are not shown. ShouldShowInSelectedGrid is
            // passed as the visible flag, so a hidden key column still holds the value that the
            // Remove code compares against.
            foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
            {
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                    sb.Append(WebForm.GridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, variable.ShouldShowInSelectedGrid(), null, dictionary));
            }

            sb.Append(WebForm.EndGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }

            // The attributes child's form goes inside the outer section, below the grid, wrapped
            // in a section of its own.
            if (GetChildByType<AttributesNode>() != null)
            {
                sb.Append(WebFormHelper.BeginSection());
                sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(WebFormHelper.EndSection());
            }

            // This closes the outer section opened before the check-all table.
            sb.Append(WebFormHelper.EndSection());
            
            return sb.ToString();
        }
        
        #endregion

        #region IAbstractWebFormGenerator Members

        // This is the responsive form of GetWebForm. An outer responsive table sized by
        // ResponsiveSizes holds one row of three cells: the child grid, a nested table with the
        // remove image above the add image, and a table with XMLItems and the selected grid.
        // Without a grid child it throws, as GetWebForm does.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();

                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"),
                    settings.MultipleSelectionContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                // The grid cells are top-aligned, the same as the classic form's valign="top"
                // cells.
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());

                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"),
                    settings.MultipleSelectionActionsContainerTableClass));

                sb.Append(WebLayoutHelper.BeginTableRow());

                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> dictionary = new Dictionary<string, object>();

                // For a non-empty tooltip, the image gets both alt and title. The eventGX entry is
                // always added, so the image is still tied to the Remove event when there is no
                // tooltip.
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    dictionary.Add("alt", settings.RemoveImageTooltip);
                    dictionary.Add("title", settings.RemoveImageTooltip);
                }
                dictionary.Add("eventGX", GetEventNameFromId("Remove"));

                // Unlike the classic form, this names the images through the RemoveItem and
                // AddItem control ids.
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"),
                    "LanviRaMultipleSelectionImage", 
                    RemoveImage.EntityKey.ToString(), 
                    dictionary));
                sb.Append(WebLayoutHelper.EndTableCell());
                    
                sb.Append(WebLayoutHelper.EndTableRow());
                                
                sb.Append(WebLayoutHelper.BeginTableRow());

                sb.Append(WebLayoutHelper.BeginTableCell());

                // A fresh dictionary keeps the remove image's alt, title and eventGX entries off
                // the add image.
                dictionary = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    dictionary.Add("alt", settings.AddImageToolTip);
                    dictionary.Add("title", settings.AddImageToolTip);
                }
                dictionary.Add("eventGX", GetEventNameFromId("Add"));

                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddItem"), 
                    "LanviRaMultipleSelectionImage", 
                    AddImage.EntityKey.ToString(), 
                    dictionary));
                sb.Append(WebLayoutHelper.EndTableCell());
                        
                sb.Append(WebLayoutHelper.EndTableRow());

                sb.Append(WebLayoutHelper.EndResponsiveTable());

                sb.Append(WebLayoutHelper.EndTableCell());

                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
                
                sb.Append(WebLayoutHelper.BeginTableRow());

                sb.Append(WebLayoutHelper.BeginTableCell());

                // XMLItems gets its own cell, before the cell that holds the selected grid.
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
            
            throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // The caller passes in its own settings, so the settings are not read a second time. The
        // first row of a container table holds the optional check-all table and the simple grid. A
        // second row holds the attributes child, when there is one, in its own responsive table.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {            
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> dictionary = GetPropertiesForSelectedGrid();

            sb.Append(WebLayout.BeginResponsiveTable(null, 
                GetControlNameFromId("SelectedItemsResponsiveTableContainer"),
                settings.MultipleSelectionSelectedItemsContainerTableClass));

            sb.Append(WebLayout.BeginTableRow());

            sb.Append(WebLayout.BeginTableCell());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"),
                    settings.CheckAllAndGridContainerClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
                // With labelPosition set to None, the check-all checkbox is rendered without a
                // caption.
                checkAllProperties["labelPosition"] = "None";

                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());
            }

            sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, dictionary));

            Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
            // This dictionary is used only for the row checkbox column, which gets the
            // CheckBoxInGrid class.
            dictionary2["ColumnClass"] = "LanviRaGridColumn";

            sb.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, dictionary2));

            foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
            {
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                {
                    // A VariableNode starts from its own grid-variable properties. The four keys
                    // set next then overwrite those entries, so read-only, ReturnOnClick, column
                    // classes and visibility always come from here. Other IGridVariableNode kinds
                    // start from an empty dictionary.
                    Dictionary<string, object> variableProperties = new Dictionary<string, object>();

                    if (variable is VariableNode)
                        variableProperties = (variable as VariableNode).GetPropertiesForGridVariable();

                    variableProperties["ReturnOnClick"] = false;
                    variableProperties["ColReadOnly"] = true;
                    // The variable's ShowIn* flags are turned into responsive column classes and
                    // joined with single spaces into one class string.
                    variableProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false,
                        variable.ShowInExtraSmall, variable.ShowInSmall, variable.ShowInMedium, variable.ShowInLarge).ToArray());
                    // Here the column's visibility follows variable.Visible. The classic form uses
                    // ShouldShowInSelectedGrid instead.
                    variableProperties["ColVisible"] = variable.Visible;

                    sb.Append(WebLayout.SimpleGridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, null, variableProperties));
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

            // The second row is added only when an attributes child exists. Both row tags sit
            // inside that check.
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

        #endregion
        
        #region Generate Events Methods

        // Both hook subroutines get the same body, a single comment line. The Add, Drop and Remove
        // code call them with Do after changing the list, so user code placed there runs after
        // each change.
        [BaseDesignerNodeMethodImplementerAttribute("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementerAttribute("U_RemoveMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return sb.ToString();
        }

        // The Drop body adds the dropped row to Items unless IsInCollection finds its keys already
        // there. Item fields are copied from &InternalName, the names GetMethodParameters gives
        // the Drop parameters. When drag and drop is off, the method returns null.
        [BaseDesignerNodeMethodImplementerAttribute("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (AllowDragAndDrop)
            {
                WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
                
                bool smoothUxForm = webFormNode.HasSmoothUX();
                
                StringBuilder sb = new StringBuilder();
                
                // Items is reloaded from XMLItems first, so the duplicate check and the Add work
                // on the current list.
                sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
                
                // IsInCollection writes the InCollection variable, which belongs to the root form
                // and not to this node.
                sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("IsInCollection"));
                sb.AppendFormat("If not &{0}\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
                
                sb.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));

                foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
                {
                    if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                        sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), variable.InternalName);
                }
                
                // The item is added and XMLItems is rewritten only inside the If, so a duplicate
                // drop changes neither of them.
                sb.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
                
                sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

                sb.AppendLine("EndIf");

                // The source grid's ItemSelected flag is cleared whether or not the item was
                // added.
                sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));

                sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));

                // When the child grid uses the new row selection, it writes its own remove-item
                // subroutine code into the same builder here.
                if (ChildGridNode.ShouldGenerateNewRowSelection())
                    ChildGridNode.GenerateRemoveItemSubroutine(sb);

                // The explicit Refresh lines for both grids are emitted only for smooth UX forms.
                // Other forms get none.
                if (smoothUxForm)
                {
                    sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));

                    sb.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
                }
                
                return sb.ToString();
            }

            return null;
        }

        // The body is empty on purpose. SelectedGridLoad calls this subroutine once per rebuilt
        // row, after the key and shown fields are copied, so user code can fill extra columns.
        [BaseDesignerNodeMethodImplementerAttribute("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

        // When Reload is False, the code just reloads the grid's existing lines. When it is True,
        // it rebuilds the rows from Items with LoadCount as a 1-based counter. With 2 items, rows
        // 1 and 2 load, and at 3 the test 3 > 2 exits; an empty Items loads no rows. Nothing
        // emitted here sets Reload back to False.
        [BaseDesignerNodeMethodImplementerAttribute("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();

            // The header check-all is cleared before the rows load, and SelectedClick recomputes
            // it later.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");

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

            // With the new check-all, each rebuilt row's checkbox is cleared before the row's
            // fields are filled.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
                sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
 
            foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
            {
                // Each key or shown field is copied from the item at the counter position into the
                // variable's SelectedVariableName. These are the same variables the selected
                // grid's columns show.
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                    sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", variable.SelectedVariableName, GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"), variable.InternalName);
            }

            sb.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("LoadOtherColumns"));            

            sb.Append("\r\n\t\tLoad");

            sb.AppendLine("\r\n\tEndDo");

            sb.Append("\r\nEndIf");

            return sb.ToString();
        }

        // InCollection is reset to False, then the code scans Items and stops at the first item
        // whose key fields all equal the current effective variables. For keys Code and Line, the
        // condition is "&Code = &ProductsItem.Code And &Line = &ProductsItem.Line". With no key
        // the If would have no condition, and InternalValidateData reports that case as an error.
        [BaseDesignerNodeMethodImplementerAttribute("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("&{0} = False\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));

            sb.AppendFormat("For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));

            sb.Append("\tIf ");

            List<string> statements = new List<string>();

            foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
            {
                if (variable.IsSelectedKey())                
                    statements.Add(string.Format("&{0} = &{1}.{2}", variable.GetEffectiveVariableName(), GetVariableNameFromId("Item"), variable.InternalName));
            }

            sb.AppendLine(string.Join(" And ", statements.ToArray()));

            sb.AppendFormat("\t\t&{0} = True\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
            sb.AppendLine("\t\texit");
            sb.Append("\tEndIf\r\n");
            sb.Append("EndFor\r\n");

            return sb.ToString();
        }        

        // After reloading Items, the code goes through each checked row and searches Items for the
        // item whose keys equal the row's selected variables. IndexOf stores that position in
        // LoadCount, which is reused here as an index, and Remove drops the item at that position.
        // Then the checkbox variable is cleared, XMLItems is rewritten, and the user hook runs.
        [BaseDesignerNodeMethodImplementerAttribute("Remove")]
        public string GenerateRemoveMethod()
        {
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
            
            bool smoothUxForm = webFormNode.HasSmoothUX();

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems"));

            sb.AppendFormat("\r\nFor Each line in {0}", GetControlNameFromId("GridSelectedItems"));

            sb.AppendFormat("\r\n\tIf &{0} = True", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));

            // LoadCount is reset for every checked row. Without this, a row that matches no item
            // would reuse the previous row's index.
            sb.AppendFormat("\r\n\t\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));

            sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));

            sb.Append("\r\n\t\t\tIf ");

            List<string> statements = new List<string>();

            foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
            {
                if (variable.IsSelectedKey())
                {
                    statements.Add(string.Format("&{0} = &{1}.{2}", 
                        variable.SelectedVariableName, GetVariableNameFromId("Item"), variable.InternalName));
                }
            }

            sb.Append(string.Join(" And ", statements.ToArray()));

            sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
            sb.Append("\r\n\t\t\t\texit");
            sb.Append("\r\n\t\t\tEndIf");
            sb.Append("\r\n\t\tEndFor");

            // A value of 0 means no item matched, so nothing is removed for that row.
            sb.AppendFormat("\r\n\t\tIf &{0} <> 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"));
            sb.Append("\r\n\t\tEndIf");

            sb.Append("\r\n\tEndIf");
            sb.Append("\r\nEndFor");

            sb.AppendFormat("\r\n&{0} = false", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));

            sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

            sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("U_RemoveMultipleSelection"));

            if (smoothUxForm)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));

                sb.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
            }
            
            return sb.ToString();
        }

        // Both branches walk the child grid's multirow iterator and add one new Item per selected
        // row. The new-row-selection branch scopes the selection from
        // settings.AddActionRowSelectionScope, copies from row-selection variables, and clears the
        // selection afterwards. The other branch copies from effective variable names and clears
        // ItemSelected. Unlike the Drop code, no IsInCollection check is emitted.
        [BaseDesignerNodeMethodImplementerAttribute("Add")]
        public string GenerateAddMethod()
        {          
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
            
            bool smoothUxForm = webFormNode.HasSmoothUX();

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
            
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);

                // The iterator is reset, then primed with one GetNextMultirowItem before the loop.
                // This makes MultiRowHasNext valid for the first test, and the call at the end of
                // the body advances to the next row.
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");

                sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

                foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
                {
                    // A variable is copied only if it is a key or a shown variable and also has a
                    // row-selection variable. Other fields of the new item keep their defaults.
                    if ((variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                        && variable.GenerateRowSelectionVariable)
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + variable.InternalName + " = &" + variable.GridRowSelectionVariableName);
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

                foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
                {
                    if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                        sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", GetVariableNameFromId("Item"), variable.InternalName, variable.GetEffectiveVariableName());
                }

                sb.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));

                sb.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                sb.Append("EndDo\r\n");

                sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
            }

            // XMLItems is written before the user hook runs.
            sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

            sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));

            // Serializing again after U_AddMultipleSelection means any change the hook makes to
            // Items is also stored in XMLItems.
            sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

            if (smoothUxForm)
            {
                sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));

                sb.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
            }

            return sb.ToString();
        }
        
        // A row checkbox click recomputes the header: SelectedCheckAll starts True and becomes
        // False if any row is unchecked. For an empty grid it stays True. Without the new
        // check-all, the method returns null.
        [BaseDesignerNodeMethodImplementerAttribute("SelectedClick")]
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
        
        // Every row checkbox is set to the header value, and only rows that differ from it are
        // written. Without the new check-all, the method returns null.
        [BaseDesignerNodeMethodImplementerAttribute("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine(string.Format("For Each Line in {0}", GetControlNameFromId("GridSelectedItems")));
                sb.AppendLine(string.Format("If &{0} <> &{1}", GetVariableNameFromId("SelectedCheckAll"), GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
                sb.AppendLine(string.Format("&{0} = &{1} ", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), GetVariableNameFromId("SelectedCheckAll")));
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                
                return sb.ToString();
            }

            return null;
        }

        #endregion

        #region IMethodsGenerator Members

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Drop parameters exist only when drag and drop is on. They list the key and visible
            // selected-grid variables in grid order, for example "&Code, &Name", and that order
            // must match the Drop event signature.
            if (AllowDragAndDrop)
            {
                switch (method.InternalId)
                {
                    case "SelectedGridDrop":
                        // The parameters come from the same filter as the item fields the Drop
                        // body fills, so both follow grid order.
                        return String.Join(", ", ChildGridNode.GridVariables
                            .Where(v => v.IsSelectedKey() || v.ShouldShowInSelectedGrid())
                            .Select(v => "&" + v.InternalName)
                            .ToArray());
                }
            }

            // Every other method, and every method when drag and drop is off, gets null.
            return null;
        }

        // For every method, this returns false.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        
        // The order matters. The deprecated header code goes first, then Items is loaded from
        // XMLItems, then Reload is set True so the Load code rebuilds the rows from Items, and
        // finally XMLItems is hidden.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendDeprecatedSelectedGridCheckallCode(sb);

            sb.AppendLine();

            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");

            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");

            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
        }
        
        // This code is emitted only when the root form asks for the deprecated multirow logic. It
        // sets the row checkbox column's TitleFormat to 1 and its Title to an HTML checkbox whose
        // onClick calls checkallgrid with the column's variable name. The class attribute is
        // filled with an empty string.
        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
            
            if (webFormNode.ShouldGenerateDeprecatedMultirowLogic())
            {
                sb.AppendFormat("\r\n&{0}.TitleFormat = 1",
                    GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));

                sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'",
                    GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
            }
        }

        #endregion

        #region IVariablesGenerator Members

        // A null part yields no variables. The variables are yielded lazily, so the collection-SDT
        // check throws only when enumeration reaches it, not at the call. The names match the
        // VariableDef ids, and the Item level is taken from the SDT name plus "Item", so an SDT
        // named "Product" gives level "ProductItem". SelectedCheckAll is yielded only with the new
        // check-all.
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varParts)
        {
            if (varParts == null)
                yield break;

            Jalnora.Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;

            if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

            Variable var = new Variable(varParts);
            CommonHelpers.DefineVariableOnSDT(var, sdt);
            yield return new FormVariable(var, "Items");

            var = new Variable(varParts);
            CommonHelpers.DefineVariableOnSDTLevel(var, sdt, sdt.Name + "Item");
            yield return new FormVariable(var, "Item");

            var = new Variable(varParts);
            // XMLItems is long text because it holds the whole serialized collection.
            var.Type = eDBType.LONGVARCHAR;
            yield return new FormVariable(var, "XMLItems");

            var = new Variable(varParts);
            var.Type = eDBType.BOOLEAN;
            yield return new FormVariable(var, "SelectedGrid_Reload");                

            var = new Variable(varParts);
            var.Type = eDBType.BOOLEAN;
            yield return new FormVariable(var, "SelectedGrid_MultiRowItemSelected");

            var = new Variable(varParts);
            var.Type = eDBType.INTEGER;
            yield return new FormVariable(var, "SelectedGrid_LoadCount");

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                var = new Variable(varParts);
                var.Type = eDBType.BOOLEAN;
                yield return new FormVariable(var, "SelectedCheckAll");
            }
        }

        #endregion

        // Validation stops early when there is no grid child and at the first unmatched variable.
        // A non-collection SDT, a missing key and a missing visible variable are all reported
        // before it returns false.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;
            
            // ChildGridNode is null when the node has no grid child, including an empty child
            // list, so the missing grid is reported here.
            if (ChildGridNode == null)
            {
                output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error,
                    new FormDesignerPosition(this)));

                return false;
            }           

            Jalnora.Genexus.Common.Objects.SDT sDT = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            if (!sDT.SDTStructure.Root.IsCollection)
            {
                output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error,
                       new FormDesignerPosition(this, Messages.SDT)));

                isValid = false;
            }

            bool hasKey = false;
            bool hasVisibleVariable = false;

            // The two flags are gathered across all variables. A hidden key and a shown non-key
            // variable together satisfy both checks.
            foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
            {
                hasKey |= variable.IsSelectedKey();
                hasVisibleVariable |= variable.ShouldShowInSelectedGrid();
            }

            if (!hasKey)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error,
                    new FormDesignerPosition(ChildGridNode)));

                isValid = false;
            }

            if (!hasVisibleVariable)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error,
                    new FormDesignerPosition(ChildGridNode)));

                isValid = false;
            }

            // Each key or shown variable's effective name must equal, by case-sensitive
            // string.Equals, the name of a leaf SDTItem directly under the SDT root. Nested levels
            // are not searched, so "Code" matches a root leaf "Code" but not "code". Only the
            // first mismatch is reported before returning false.
            foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
            {
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                {
                    string visvar = variable.GetEffectiveVariableName();
                    bool sdtRefVariable = false;
                    foreach (IStructureItem node in sDT.SDTStructure.Root.Items)
                    {
                        if (!node.IsLeafItem)
                            continue;

                        if (node is SDTItem)
                        {
                            if (string.Equals((node as SDTItem).Name, visvar))
                            {
                                sdtRefVariable = true;
                                break;
                            }
                        }
                    }
                    
                    if (!sdtRefVariable)
                    {
                        output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, visvar), MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        return false;
                    }
                }
            }

            return isValid;
        }

        // The result is one row of three cell labels, matching the three cells both form builders
        // emit.
        public string[][] GetRowsCells()
        {
            return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
        }               
                        
        // The node returns this fixed help page id.
        public override int GetHelpPageId()
        {
            return 19930;
        }
    }
}
