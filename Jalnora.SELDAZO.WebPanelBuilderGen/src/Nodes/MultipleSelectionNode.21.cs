/*
 * Builds a web panel designer node that pairs a source grid child with a second grid of selected
 * items, backed by a collection SDT. GetWebForm and GetAbstractWebForm emit the form markup: the
 * source grid, remove and add images, the XMLItems variable and the selected grid. The Generate*
 * methods emit the event and subroutine code text for Add, Remove, Drop, Load, CheckAll and
 * IsInCollection. The generated events share state through the XMLItems variable: Add, Remove and
 * Drop rebuild Items from it with FromXml, then write it back with ToXml. The Load event redraws
 * the selected grid from Items when the Reload flag that the initialization code sets is true.
 * GetVariables declares the variables these texts use, and InternalValidateData checks that every
 * key or shown grid variable exists in the SDT.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

using Artech.Common.Framework;

using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Handlers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes.Intf;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Resolvers;

using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Helpers.WebForms.Styles;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Properties.HTMLSFL;

using Jalnora.SELDAZO.ObjectDesigner.Generator.Resolvers.BaseDesignerResolvers;

using ObjectDesigner = Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

using Messages = LanviRa.Resources.Messages;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using WebLayout = Artech.Genexus.Common.Helpers.WebLayout;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using WebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef, ControlDef and MethodDef attributes pair each id with a name template
	// containing {InternalName}. The code below refers to them only by id, through
	// GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId, so renaming a template
	// changes every generated reference at once. Changing an id string means changing every call
	// that passes it.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), ChildrenOrdered = false, InternalNameVisible = true)]

    [VariableDef("Item", VariableVisibilityType_Enum.OnlyExecute, "{InternalName}Item", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.OnlyExecute, "{InternalName}Items", true)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.OnlyExecute, "XMLItems_{InternalName}", false)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.OnlyExecute, "SelectedGridLoadCount_{InternalName}", false)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.OnlyExecute, "SelectedCheckAll_{InternalName}", false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.OnlyExecute, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
    [VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.OnlyExecute, "Reload_{InternalName}", false)]

    [ControlDef("GridSelectedItems", ControlType_Enum.Grid, ControlVisibilityType_Enum.OnlyExecute, "SelectedGrid_{InternalName}", false)]
    [ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyExecute, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyExecute, "SelectedUItemsMainTable_{InternalName}", true)]
    [ControlDef("RemoveItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.OnlyExecute, "{InternalName}_Add", true)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyExecute, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyExecute, "TableGridContainerMultipleSelection_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyExecute, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyExecute, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("AddItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.OnlyExecute, "{InternalName}_Remove", true)]

    [MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyExecute, "SelectedGrid_{InternalName}.Load", false)]
    [MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
    [MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyExecute, "SelectedGrid_{InternalName}.Drop", true)]
    [MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyExecute, "'Remove({InternalName})'", true)]
    [MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'U_RemoveMultipleSelection({InternalName})'", false)]
    [MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyExecute, "'IsInCollection({InternalName})'", false)]
    [MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyExecute, "&SelectedCheckAll_{InternalName}.Click", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyExecute, "'Add({InternalName})'", true)]
    [MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyExecute, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
	// The collection SDT that holds the selection. GetVariables and InternalValidateData both
	// reject an SDT whose root level is not a collection; Items is typed on the SDT and Item on
	// its item level.
	[NodePropertyDefinition(NotNull = true)]
	[KBObjectReferenceSettings(typeof(SDT), AllowNone=false, AllowMissingObject=false)]
	public KBObjectReference SDT
	{
		get { return GetPropertyValue<KBObjectReference>("SDT"); }
		set { SetPropertyValue("SDT", value); }
	}

	// Visibility comes from IsVisibleProperty: Scroll is hidden when the root form uses the GAM
	// generator. When on, GetSelectedGrid wraps the selected grid in a Section_Scroll section.
	[BaseDesignerNodeVisibleResolver("OnParentChange")]
	[NodePropertyDefinition]
	[Category("Appearance")]
	[DefaultValue(false)]
	public bool Scroll
	{
		get { return GetPropertyValue<bool>("Scroll"); }
		set { SetPropertyValue("Scroll", value); }
	}

	// Shown only when Scroll is on and the form is not GAM. GetSelectedGrid passes a non-empty
	// value as the section HEIGHT; an empty value adds nothing.
	[BaseDesignerNodeVisibleResolver("Scroll")]
	[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
	[Category("Appearance")]
	[DefaultValue("")]
	public string Height
	{
		get { return GetPropertyValue<string>("Height"); }
		set { SetPropertyValue("Height", value); }
	}

	
	// Same rules as Height, but it becomes the section WIDTH.
	[BaseDesignerNodeVisibleResolver("Scroll")]
	[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
	[Category("Appearance")]
	[DefaultValue("")]
	public string Width
	{
		get { return GetPropertyValue<string>("Width"); }
		set { SetPropertyValue("Width", value); }
	}

	// Class passed as the grid class to BeginGrid and BeginSimpleGrid for the selected grid only;
	// the source grid keeps its own.
	[DefaultValue("Grid_WorkWith")]
	[NodePropertyDefinition]
	[Description("Selected Grid Class")]
	[Category("Appearance")]
    public ClassType Theme
	{
		get	{ return GetClassType(this, "Theme");	}
		set { SetPropertyValue("Theme", value); }
	}

	// Default comes from the designer settings through GetDefaultValue. Its EntityKey is the image
	// written for the Add action in both form kinds, so it must reference an existing image.
	[NodePropertyDefinition(NotNull = true)]
	[BaseDesignerNodeDefaultValueResolver("")]
	[KBObjectReferenceSettings(typeof(Image))]
	public KBObjectReference AddImage
	{
		get { return GetPropertyValue<KBObjectReference>("AddImage"); }
		set { SetPropertyValue("AddImage", value); }
	}

	// Default comes from the designer settings; its EntityKey is the image for the Remove action.
	[NodePropertyDefinition(NotNull = true)]
	[BaseDesignerNodeDefaultValueResolver("")]
	[KBObjectReferenceSettings(typeof(Image))]
	public KBObjectReference RemoveImage
	{
		get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
		set { SetPropertyValue("RemoveImage", value); }
	}

	// Default comes from the designer settings. When true, it adds AllowDrag and AllowDrop to the
	// selected grid and makes GenerateSelectedGridDropMethod and GetMethodParameters return
	// content; when false, both return null.
	[BaseDesignerNodeDefaultValueResolver("")]
	[NodePropertyDefinition]
	public bool AllowDragAndDrop
	{
	  get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
	  set { SetPropertyValue("AllowDragAndDrop", value); }
	}

    // Used only by GetAbstractWebForm for the outer responsive table, and shown only when the form
    // uses the GAM generator; the default comes from GetDefaultValue.
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("OnParentChange")]
    [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
    public ResponsiveSizes ResponsiveSizes
    {
        get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
        set { SetPropertyValue(nameof(ResponsiveSizes), value); }
    }

	// Each case reads the generator of the root WebFormNode. For example, with Scroll true on a
	// non-GAM form, Height and Width are visible and ResponsiveSizes is hidden. On a GAM form,
	// Scroll, Height and Width are hidden and ResponsiveSizes is shown. Any other property name
	// throws, so every property carrying a VisibleResolver attribute needs a case here.
	public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
	{
      switch (propertyName)
      {
        case "Scroll": return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GAM;
        case "Height":
        // Height and Width also depend on the Scroll value in the property bag being edited, not
        // on this node's current value.
        case "Width": return propertyBag.GetPropertyValue<bool>("Scroll") && (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GAM;
        case "ResponsiveSizes": return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GAM;
        default: throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
      }
	}

	// Supplies defaults for the properties marked with a DefaultValueResolver. Three of them are
	// copied from the WebPanelDesignerSettings of the designer part. Any name without a case falls
	// through to the throw after the switch.
	public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
	{
		switch(propertyName)
		{
			case "AddImage":
				value = (FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AddImage; return true;
			case "RemoveImage":
				value =  (FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().RemoveImage; return true;
			case "AllowDragAndDrop":
				value = (FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AllowDragAndDrop; return true;
			case "ResponsiveSizes":
				{
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					// Parses a fixed layout with an sm and an lg scale, each holding one row of
					// two cells, through the same converter the property uses.
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
				}
				return true;
		}
		throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
	}

	// Offers the three grid node types only while no grid child exists, and the attributes node
	// only while none exists, so the node holds at most one grid and one attributes child. Once a
	// grid is added, only AttributesNode can still be offered.
	protected override IEnumerable<Type> GetSupportChildsTypes()
	{
		if (this.GetChildByType<BaseGridNode>() == null)
		{
			yield return typeof(GridNode);
			yield return typeof(LayoutGridNode);
			yield return typeof(FreeStyleGridNode);
		}
		if (this.GetChildByType<AttributesNode>() == null) yield return typeof(AttributesNode);
	}

	#region COMMANS
	// The three creation commands appear only while the node has no children at all.
	// CommandGenerateDataSDT appears once a grid exists. A node whose only child is an attributes
	// node therefore offers no command.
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
	}
	#endregion

	#region Private
	// Grid-level properties for the selected grid. Sortable is always false; AllowDrag and
	// AllowDrop are added together only when drag and drop is on. GetSelectedGrid clears this same
	// dictionary after BeginGrid and reuses it for the columns.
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

	// The grid child, wherever it sits among the children; null when there is no grid child.
	private BaseGridNode ChildGridNode { get { return this.GetChildByType<BaseGridNode>(); } }
	#endregion Private

	#region WebForm
	// Classic form: one table row with three cells. The first holds the source grid, the second
	// the Remove then Add images, and the third the XMLItems variable followed by the selected
	// grid from GetSelectedGrid. Without a grid child it throws instead of returning markup,
	// matching the error InternalValidateData reports.
	public string GetWebForm(WebFormPart webFormPart)
	{
        if (GetChildByType<BaseGridNode>() != null)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebForm.BeginTable(InternalName, string.Empty));

            sb.Append("<TR>");
            sb.Append(@"<TD valign=""top"">");
            sb.Append(ChildGridNode.GetWebForm(webFormPart));
            sb.Append("</TD>");

            sb.Append("<TD>");
            System.Collections.Generic.Dictionary<string, Object> properties = new System.Collections.Generic.Dictionary<string, object>();
            WebPanelDesignerSettings settings = (FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            // The alt attribute is added only for a non-empty tooltip, while the tooltip itself is
            // passed to WebForm.Image either way.
            if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
                properties.Add("alt", settings.RemoveImageTooltip);
            sb.Append(WebForm.Image(string.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));

            // A fresh dictionary is needed here: reusing the first one would already hold an alt
            // key, and Dictionary.Add would throw when the Add tooltip is set.
            properties = new System.Collections.Generic.Dictionary<string, object>();
            if (!String.IsNullOrEmpty(settings.AddImageToolTip))
                properties.Add("alt", settings.AddImageToolTip);
            sb.Append(WebForm.Image(string.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
            sb.Append("</TD>");

            sb.Append(@"<TD valign=""top"">");
            sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
            sb.Append(GetSelectedGrid(webFormPart));
            sb.Append("</TD>");

            sb.Append("</TR>");
            sb.Append(WebForm.EndTable());
            return sb.ToString();
        }
        throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
	}

	// Builds the selected grid inside a section. The grid may be wrapped in a one-row table whose
	// first cell holds the SelectedCheckAll variable. The first column is the
	// SelectedGrid_MultiRowItemSelected checkbox, followed by one read-only column per key or
	// shown variable of the source grid. The attributes child, if any, is appended in its own
	// section.
	private string GetSelectedGrid(WebFormPart webFormPart)
	{
		StringBuilder sb = new StringBuilder();

		System.Collections.Generic.Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
		Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
		string parentClass = string.Empty;

		// Without Scroll, the section gets no class and no size properties, even if Height or
		// Width still hold values.
		if (Scroll)
		{
			if (!String.IsNullOrEmpty(Width))
				sectionProperties.Add("WIDTH", Width);
			if (!String.IsNullOrEmpty(Height))
				sectionProperties.Add("HEIGHT", Height);
			parentClass = "Section_Scroll";
		}
		sb.Append(WebForm.BeginSection("", parentClass, sectionProperties));

		WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
		// This condition must give the same answer as the one that closes the table after EndGrid,
		// or the markup is left unbalanced.
		if (ChildGridNode.ShouldGenerateNewCheckAll())
		{
			sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.BeginTableCell());
		}

		sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, properties));
		sb.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

		// Clearing drops Sortable, AllowDrag and AllowDrop so they don't become column properties;
		// every column then gets only ColReadOnly.
		properties.Clear();
		properties.Add("ColReadOnly", true);

		foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
		{
			// Keys that are not shown still get a column, passed with ShouldShowInSelectedGrid as
			// its flag. For example, a key CustomerId and a shown CustomerName both produce
			// columns. GenerateRemoveMethod reads each key's SelectedVariableName from the
			// selected grid line to find the item to remove.
			if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				sb.Append(WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, varNode.ShouldShowInSelectedGrid(), null, properties));
		}
		sb.Append(WebForm.EndGrid());

		if (ChildGridNode.ShouldGenerateNewCheckAll())
		{
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
		}

		// GetChildByType is called again here rather than cached; the attributes child's form sits
		// below the grid, inside the outer section.
		if (GetChildByType<AttributesNode>() != null)
		{
			sb.Append(WebFormHelper.BeginSection());
			sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
			sb.Append(WebFormHelper.EndSection());
		}
		sb.Append(WebFormHelper.EndSection());

		return sb.ToString();
	}
	#endregion

    #region Abstract WebForm
    // Responsive form with the same three cells as GetWebForm. The outer table takes
    // ResponsiveSizes; the middle cell holds a nested table with the Remove image row above the
    // Add image row; the last cell holds a table with XMLItems beside the selected grid. The
    // images carry eventGX with the event name, and carry both alt and title when a tooltip is
    // set.
    public string GetAbstractWebForm(WebFormPart webFormPart)
    {
        if (GetChildByType<BaseGridNode>() != null)
        {
            StringBuilder sb = new StringBuilder();
            WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            // The source grid and selected grid cells are top-aligned, so a short grid does not
            // sit in the middle of a taller neighbour.
            sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
            sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            System.Collections.Generic.Dictionary<string, Object> properties = new System.Collections.Generic.Dictionary<string, object>();
            if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
            {
                properties.Add("alt", settings.RemoveImageTooltip);
                properties.Add("title", settings.RemoveImageTooltip);
            }
            properties.Add("eventGX", GetEventNameFromId("Remove"));
            sb.Append(WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), properties));
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            properties = new System.Collections.Generic.Dictionary<string, object>();
            if (!String.IsNullOrEmpty(settings.AddImageToolTip))
            {
                properties.Add("alt", settings.AddImageToolTip);
                properties.Add("title", settings.AddImageToolTip);
            }
            properties.Add("eventGX", GetEventNameFromId("Add"));
            sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), properties));
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.EndResponsiveTable());

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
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
        throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
    }

    // Responsive counterpart of GetSelectedGrid, taking the settings already read by the caller.
    // It opens a responsive table, row and cell for the optional check-all wrapper and grid, and
    // puts the attributes child in a second row with its own responsive table.
    public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
    {
        StringBuilder sb = new StringBuilder();
        System.Collections.Generic.Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
        sb.Append(WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
        sb.Append(WebLayout.BeginTableRow());
        sb.Append(WebLayout.BeginTableCell());

        if (ChildGridNode.ShouldGenerateNewCheckAll())
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
            // labelPosition None keeps the header checkbox from rendering a caption beside it.
            checkAllProperties["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell());
        }

        sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, properties));

        Dictionary<string, object> selectedProperties = new Dictionary<string, object>();
        selectedProperties["ColumnClass"] = "LanviRaGridColumn";
        sb.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, selectedProperties));

        foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
        {
            if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
            {
                Dictionary<string, object> dictProperties = new Dictionary<string, object>();
                // Only a VariableNode contributes its own grid properties; the keys below then
                // overwrite any of those properties with the same name.
                if (varNode is VariableNode)
                {
                    dictProperties = ((VariableNode)varNode).GetPropertiesForGridVariable();
                }
                dictProperties["ReturnOnClick"] = false;
                dictProperties["ColReadOnly"] = true;
                // ColumnClass is built from the variable's four size flags. Unlike the classic
                // form, column visibility here is taken from varNode.Visible rather than from
                // ShouldShowInSelectedGrid.
                dictProperties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
                dictProperties["ColVisible"] = varNode.Visible;
                sb.Append(WebLayout.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, null, dictProperties));
            }
        }
        sb.Append(WebLayout.EndSimpleGrid());

        if (ChildGridNode.ShouldGenerateNewCheckAll())
        {
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Closes the row and cell opened right after the container table, before the optional
        // attributes row is added.
        sb.Append(WebLayoutHelper.EndTableCell());
        sb.Append(WebLayoutHelper.EndTableRow());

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
    #endregion abstract webform

	#region Selection event methods
	// One static implementer serves both user hook subroutines. Each gets a body of just one
	// comment line. The generated Add and Drop code runs the add hook after updating Items, and
	// Remove runs the remove hook.
	[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
	[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
	public static string GenerateSelectionEventMethods()
	{
		StringBuilder sb = new StringBuilder();

		sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");

		return sb.ToString();
	}
	#endregion

	#region SelectedGridDrop
	// Drop event body, produced only when drag and drop is on; otherwise it returns null. The code
	// loads Items from XMLItems and runs IsInCollection. If the dropped row is not already there,
	// it copies each key or shown variable from the Drop parameters into a new Item, adds it and
	// rewrites XMLItems. It then clears the source grid's ItemSelected flag and runs the add hook.
	[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
	public string GenerateSelectedGridDropMethod()
	{
		if (AllowDragAndDrop)
		{
			bool isSmoothUX = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("Do " + this.GetEventNameFromId("IsInCollection"));
			sb.AppendLine("If not &" + ((FormDesignerPart)FormDesignerPart).RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

			// This loop must walk the same variables in the same order as GetMethodParameters,
			// since it reads the &InternalName values that those parameters bind.
			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
					sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + "= &" + varNode.InternalName);
			}

			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			sb.AppendLine("EndIf");

			sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
			sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));

			// With the newer row selection, the source grid's own remove-item code is appended
			// after the add hook.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
				ChildGridNode.GenerateRemoveItemSubroutine(sb);

			// Only smooth UX forms refresh both grids from the event; on other forms no Refresh
			// call is emitted.
			if (isSmoothUX)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		return null;
	}
	#endregion

	#region SelectedGridLoadRowVars
	// Empty default body for the subroutine that SelectedGridLoad calls once per rebuilt row,
	// leaving room for code that fills extra columns.
	[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
	public static string GenerateSelectedGridLoadRowVarsMethod()
	{
		return String.Empty;
	}
	#endregion

	#region SelectedGridLoad
	// Load event for the selected grid. When Reload is false, it reloads each line already in the
	// grid. When Reload is true, it rebuilds the grid from Items: for each position it sets the
	// selected columns from Items.Item(n), calls LoadOtherColumns and loads the line.
	[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
	public string GenerateSelectedGridLoad()
	{
		StringBuilder sb = new StringBuilder();

		if (ChildGridNode.ShouldGenerateNewCheckAll())
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");

		sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = False");
		sb.AppendLine("For Each line In " + this.GetControlNameFromId("GridSelectedItems"));
		sb.AppendLine("Load");
		sb.AppendLine("EndFor");

		sb.AppendLine("Else");

		// The counter starts at 0 and is incremented before the bound test, so it visits positions
		// 1 to Count of the 1-based collection. For example, with 2 items it loads rows 1 and 2,
		// reaches 3 and exits. With no items it exits at once.
		sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
		sb.AppendLine("Do While True");
		sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");

		sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + this.GetVariableNameFromId("Items") + ".Count");
		sb.AppendLine("exit");
		sb.AppendLine("EndIf");

		// Each rebuilt row starts unchecked, matching the SelectedCheckAll reset at the top of the
		// event.
		if (ChildGridNode.ShouldGenerateNewCheckAll())
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");

		foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
		{
			if ((varNode.IsSelectedKey()) || (varNode.ShouldShowInSelectedGrid()))
				sb.AppendLine("&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Items") + ".Item(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + varNode.InternalName);
		}

		sb.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));

		sb.AppendLine("Load");

		sb.AppendLine("EndDo");

		sb.AppendLine("EndIf");

		return sb.ToString();
	}
	#endregion

	#region IsInColletionMethod
	// Subroutine body that sets the root form's InCollection to False, then scans Items and sets
	// it to True at the first item whose keys all match. Each key compares the variable's
	// effective name with the same member of Item. For example, two keys A and B give "If &A =
	// &<Item>.A and &B = &<Item>.B".
	[BaseDesignerNodeMethodImplementer("IsInCollection")]
	public string GenerateIsInColletionMethod()
	{
		StringBuilder sb = new StringBuilder();

		sb.AppendLine("&" + ((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("InCollection") + " = False");

		sb.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));

		// With no key variable, the joined condition would be empty; InternalValidateData reports
		// a missing key as an error.
		IEnumerable<string> enumerable = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(delegate(IGridVariableNode varNode)
		{
			return "&" + varNode.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName;
		});
		sb.AppendLine("If " + String.Join(" and ", enumerable.ToArray()));
		sb.AppendLine();

		sb.AppendLine("&" + ((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("InCollection") + " = True");
		sb.AppendLine("exit");
		sb.AppendLine("EndIf");
		sb.AppendLine("EndFor");

		return sb.ToString();
	}
	#endregion

	#region RemoveMethod
	// Remove event body: it loads Items, then for each checked line of the selected grid finds the
	// matching item and removes it. Afterwards it clears the row checkbox variable, rewrites
	// XMLItems, runs the remove hook and, on smooth UX forms, refreshes both grids.
	[BaseDesignerNodeMethodImplementer("Remove")]
	public string GenerateRemoveMethod()
	{
		WebFormNode rootNode = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
		bool isSmoothUX = rootNode.HasSmoothUX();

		StringBuilder sb = new StringBuilder();

		sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
		sb.AppendLine("For Each line in " + this.GetControlNameFromId("GridSelectedItems"));
		sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
		// SelectedGrid_LoadCount is reused here as the index of the found item. Resetting it to 0
		// for each checked line keeps a line with no match from removing the index left by the
		// previous line.
		sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");

		sb.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));

		// Keys are matched against the selected grid's columns (SelectedVariableName), not the
		// source grid's variables, because the loop walks the selected grid's lines.
		IEnumerable<string> enumerable = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(delegate(IGridVariableNode varNode)
		{
			return "&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName;
		});
		sb.AppendLine("If " + String.Join(" and ", enumerable.ToArray()));
		sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + this.GetVariableNameFromId("Items") + ".IndexOf(&" + this.GetVariableNameFromId("Item") + ")");
		sb.AppendLine("exit");
		sb.AppendLine("EndIf");
		sb.AppendLine("EndFor");

		// IndexOf on the 1-based collection gives a position of 1 or more for a found item, so 0
		// here means no item matched.
		sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
		sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Remove(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
		sb.AppendLine("EndIf");

		sb.AppendLine("EndIf");
		sb.AppendLine("EndFor");

		sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
		sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
		sb.AppendLine("Do " + this.GetEventNameFromId("U_RemoveMultipleSelection"));

		if (isSmoothUX)
		{
			sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
			sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
		}

		return sb.ToString();
	}
	#endregion

	#region AddMethod
	// Add event body: it loads Items, walks the source grid's selected rows through its multirow
	// iterator (reset, get next, loop while MultiRowHasNext) and appends one new Item per row.
	// With the newer row selection, the scope code and clearing come from BaseStandaloneAction,
	// using the configured Add scope. Only variables with GenerateRowSelectionVariable are copied
	// in that case, from their row selection variable names.
	[BaseDesignerNodeMethodImplementer("Add")]
	public string GenerateAddMethod()
	{
		WebFormNode rootNode = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;
		bool isSmoothUX = rootNode.HasSmoothUX();
		StringBuilder sb = new StringBuilder();

		sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");

		if (ChildGridNode.ShouldGenerateNewRowSelection())
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);

			sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
			sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
			sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				if ((varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey()) && varNode.GenerateRowSelectionVariable)
					sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GridRowSelectionVariableName);
			}

			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
			sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
			sb.AppendLine("EndDo");

			BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
		}
		else
		{
			// Without the newer row selection, the same iteration copies each key or shown
			// variable from its effective name, then sets the source grid's ItemSelected flag to
			// False.
			sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
			sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
			sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
					sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GetEffectiveVariableName());
			}

			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
			sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
			sb.AppendLine("EndDo");
			sb.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
		}

		// XMLItems is written before the add hook so the hook sees the new list, and again after
		// it so any change the hook makes to Items is saved.
		sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
		sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));
		sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");

		if (isSmoothUX)
		{
			sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
			sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
		}

		return sb.ToString();
	}
	#endregion

	#region SelectedCheckAll
	// Click event for the header checkbox: it sets every selected grid line's checkbox to the
	// header's value, touching only lines that differ. It returns null when the grid does not use
	// the newer check-all.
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
	#endregion

	#region SelectedClick
	// Click event for a row checkbox: it recomputes the header as True, then sets it to False if
	// any line is unchecked. For example, three lines with one unchecked give False. An empty grid
	// leaves it True.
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
	#endregion

    public string GetMethodParameters(MethodDefAttribute method)
    {
        // Only the Drop event takes parameters, and only when drag and drop is on; they are the
        // source grid's shown and key variables in grid order, which must match the values the Drop code
        // copies into the item.
        if (!AllowDragAndDrop)
            return null;
        // For example, with variables A (shown), B (key only) and C (neither), the result is "&A,
        // &B".
        if (method.InternalId == "SelectedGridDrop")
            return string.Join(", ", ChildGridNode.GridVariables.Where(delegate(IGridVariableNode v) { return v.ShouldShowInSelectedGrid() || v.IsSelectedKey(); }).Select(delegate(IGridVariableNode v) { return "&" + v.InternalName; }));
        return null;
    }

    // Returns false for every method.
    public bool KeepUserParameters(MethodDefAttribute method)
    {
        return false;
    }

    #region initializationCode
    // Appends the node's part of the form's startup code. This includes the optional old-style
    // header checkbox, loading Items from XMLItems, and setting Reload to True so the first Load
    // rebuilds the selected grid from Items. It also hides the XMLItems variable, which still sits
    // in the form to carry the list between events.
    internal void AppendInitializationCode(StringBuilder sb)
    {
        this.AppendDeprecatedSelectedGridCheckallCode(sb);
		sb.AppendLine();
		sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
		sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
		sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
    }

    // Emitted only when the root form asks for the deprecated multirow logic. It sets the checkbox
    // column's title to raw HTML: a checkbox whose click calls checkallgrid with this node's
    // checkbox variable name. TitleFormat is set to 1 first, before the HTML title.
    public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
    {
        WebFormNode rootNode = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;
        if (rootNode.ShouldGenerateDeprecatedMultirowLogic())
        {
            string selectedGridVariableName = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
            sb.AppendLine("&" + selectedGridVariableName + ".TitleFormat = 1");
            sb.AppendLine("&" + selectedGridVariableName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + selectedGridVariableName + "'\" +  !');\" class=\"\" >'");
        }
    }
    #endregion

    #region GetVariables
    // Lazy iterator: nothing is checked until it is enumerated, so the exceptions below surface at
    // enumeration, and a null VariablesPart yields no variables. Items is typed on the SDT and
    // Item on its level named after the SDT plus "Item". The rest are plain VARCHAR, BOOLEAN and
    // NUMERIC variables, with SelectedCheckAll only when the newer check-all is used.
    public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
	{
		if (varParts != null)
		{
			SDT sdtRef = this.GetPropertyValue<KBObjectReference>("SDT").GetKBObject(varParts.Model) as SDT;
			// An SDT that does not resolve gets the same collection message as one whose root is
			// not a collection.
			if (sdtRef == null)
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

			SDTLevel aSDTRootLevel = sdtRef.SDTStructure.Root;
			if (!aSDTRootLevel.IsCollection)
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

			Variable items = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDTOrBC(items, sdtRef);
			yield return new FormVariable(items, "Items");

			Variable item = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDTOrBCLevel(item, sdtRef, sdtRef.Name + "Item");
			yield return new FormVariable(item, "Item");

            yield return new FormVariable(new Variable(varParts) { Type = eDBType.VARCHAR }, "XMLItems");

            yield return new FormVariable(new Variable(varParts) { Type = eDBType.BOOLEAN }, "SelectedGrid_Reload");

            yield return new FormVariable(new Variable(varParts) { Type = eDBType.BOOLEAN }, "SelectedGrid_MultiRowItemSelected");

            yield return new FormVariable(new Variable(varParts) { Type = eDBType.NUMERIC }, "SelectedGrid_LoadCount");

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                yield return new FormVariable(new Variable(varParts) { Type = eDBType.BOOLEAN }, "SelectedCheckAll");
            }
		}
	}
	#endregion GetVariables

	// Stops at once with a single error when there is no grid child, since every later check reads
	// the grid's variables. Otherwise it collects errors for a non-collection SDT root, for a
	// missing key and for no shown variable, then checks that each key or shown variable names a
	// leaf item at the SDT root.
	protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
	{
		bool result = true;

		if (this.ChildGridNode == null)
		{
			output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultipleSelectionErrorChildGridNotFound, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
			return false;
		}

		SDT sdtRef = SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
		SDTLevel aLevel = sdtRef.SDTStructure.Root;
		if (!aLevel.IsCollection)
		{
			output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this, Messages.SDT) }));
			result = false;
		}

		bool existsKey = false;
		bool isVisible = false;

		// The flags are combined with |= across all variables, so one key and one shown variable
		// anywhere in the grid are enough.
		foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
		{
			existsKey |= varNode.IsSelectedKey();
			isVisible |= varNode.ShouldShowInSelectedGrid();
		}

		if (!existsKey)
		{
			output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultipleSelectionGridMustHaveKey, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this.ChildGridNode) }));
			result = false;
		}

		if (!isVisible)
		{
			output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this.ChildGridNode) }));
			result = false;
		}

		foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
		{
			if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
			{
				// Names are matched with string.Equals, which is case-sensitive. For example, a
				// grid variable CustomerName fails against an SDT item named Customername.
				String varNodeName = varNode.GetEffectiveVariableName();
				bool found = false;
				foreach (Jalnora.Common.Helpers.Structure.IStructureItem structItem in ((Jalnora.Common.Helpers.Structure.StructureItem<SDTLevelEntity>)((SDTStructurePart)sdtRef.SDTStructure).Root).Items)
				{
					ISDTStructureItem aSDT = (ISDTStructureItem)structItem;
					if (aSDT.IsLeafItem)
					{
						if (aSDT is SDTItem)
						{
							if (string.Equals(((SDTItem)aSDT).Name, varNodeName))
							{
								found = true;
								break;
							}
						}
					}
				}
				if (!found)
				{
					output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, varNodeName), Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
					// Returns at the first unmatched variable, so only that name is reported even
					// when several are missing.
					return false;
				}
			}
		}

		return result;
	}

	// One row of three captions, one for each cell of the forms built above: source grid, buttons
	// and selected grid.
	public string[][] GetRowsCells()
	{
		return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
	}

	override public int GetHelpPageId()
	{
		return 19930;
	}

}
}
