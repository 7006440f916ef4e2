/*
 * Builds a multiple-selection component for a designed web panel: a source grid child, Add and
 * Remove image actions, and a second read-only grid that shows the rows picked so far. The form
 * markup comes either as a classic table (GetWebForm) or as a responsive layout
 * (GetAbstractWebForm). Event and subroutine bodies come from the methods tagged
 * BaseDesignerNodeMethodImplementer, which are matched to the MethodDef ids on the class. At
 * runtime the picked rows live in the Items collection, which the Add, Remove and Drop code
 * rebuilds from the XMLItems variable with FromXml and writes back with ToXml, so the selection
 * survives each round trip. GetVariables declares those variables from the referenced SDT, and
 * InternalValidateData checks that the grid and the SDT fit together. The instance event
 * generators call into ChildGridNode without checking it for null, so they rely on a grid child
 * being present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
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
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef maps an internal id to a name pattern in which
	// {InternalName} is filled from this node. The ids are the strings passed to
	// GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId below, so the two must be
	// kept in step. For example, a node named Sel gets the variables SelItems, SelItem and
	// XMLItems_Sel.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}", false)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("AddItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "{InternalName}_Add", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Protected, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Protected, "XMLItems_{InternalName}", false)]
	[VariableDef("Items", VariableVisibilityType_Enum.Protected, "{InternalName}Items", true)]
	[VariableDef("Item", VariableVisibilityType_Enum.Protected, "{InternalName}Item", true)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Protected, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Protected, "Reload_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Protected, "SelectedCheckAll_{InternalName}", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Remove({InternalName})'", true)]
	[MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'IsInCollection({InternalName})'", false)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	public class MultipleSelectionNode :
		BaseDesignerNode,
		IGetCommands,
		IWebFormGenerator,
		IMethodsGenerator,
		IVariablesGenerator,
		INodeIsVisibleProperty,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		IGetRowsCells
	{
		
		// Must reference an SDT whose root is a collection. GetVariables throws and
		// InternalValidateData reports an error when it does not.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof (SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// When true, GetSelectedGrid wraps the selected grid in a scrolling section sized by Width
		// and Height. IsVisibleProperty shows it only when the form generator is not WorkWith.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Used only by the classic layout, and only when Scroll is on. An empty value adds no
		// HEIGHT attribute to the scroll section.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		
		// Same rules as Height, applied to the WIDTH attribute of the scroll section.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// The class name applied to the selected-items grid in both layouts, through
		// Theme.ToString().
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Grid_WorkWith")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// The default comes from the designer settings through GetDefaultValue. Both layouts read
		// AddImage.EntityKey without a null check, which relies on the NotNull definition keeping
		// a value here.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// Counterpart of AddImage for the Remove action, with the same default source and the same
		// reliance on a value being present.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// When true, the selected grid is given AllowDrag and AllowDrop, the Drop event body is
		// generated, and GetMethodParameters supplies that event's parameter list.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Column sizes for the outer responsive table in GetAbstractWebForm. IsVisibleProperty
		// shows it only under the WorkWith generator.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Splits the property grid by generator. Scroll, Height and Width show only outside
		// WorkWith, and ResponsiveSizes only under WorkWith, so the classic and responsive
		// settings are never shown together. Any other property name throws, so a new property
		// tagged with a visible resolver needs a branch here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Scroll")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WorkWith;
			if (propertyName == "Height" || propertyName == "Width")
			{
				// Scroll is read from the property bag being edited rather than from this node.
				// With Scroll false, Height and Width are hidden under every generator.
				if (propertyBag.GetPropertyValue<bool>("Scroll"))
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WorkWith;
				else
					return false;
			}
			if (propertyName == "ResponsiveSizes")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWith;

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		// Supplies defaults for the properties tagged with BaseDesignerNodeDefaultValueResolver.
		// The three image and drag settings are copied from the panel-wide designer settings, so
		// changing those settings changes the defaults of new nodes. An unhandled name throws.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (propertyName == "AddImage")
			{
				value = settings.AddImage;
				return true;
			}
			else if (propertyName == "RemoveImage")
			{
				value = settings.RemoveImage;
				return true;
			}
			if (propertyName == "AllowDragAndDrop")
			{
				value = settings.AllowDragAndDrop;
				return true;
			}			
			else if (propertyName == "ResponsiveSizes")
			{
				// The default layout is parsed from a JSON literal that defines one row of two
				// cells for each of the sm and lg scales.
				value = new ResponsiveSizesConverter().ConvertFrom(@"[{""scale"":""sm"",""rows"":[[{""width"":50},{""width"":8,""offset"":0}]]},{""scale"":""lg"",""rows"":[[{},{""width"":8,""offset"":0}]]}]");
				return true;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// Offers the three grid kinds only while there is no grid child, and AttributesNode only
		// while there is none. The designer is therefore offered at most one of each; for example,
		// once a GridNode exists, only AttributesNode is offered.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (GetChildByType<BaseGridNode>() == null)
			{
				yield return typeof (GridNode);
				yield return typeof (LayoutGridNode);
				yield return typeof (FreeStyleGridNode);
			}
			if (GetChildByType<AttributesNode>() == null)
				yield return typeof (AttributesNode);
		}

		// The add-grid commands appear only when the node has no children at all, so a node
		// holding just an AttributesNode is not offered them. Generating the data SDT is offered
		// once any grid child exists.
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
		
		// Returns a new dictionary on each call. Sortable is always false, and the two drag flags
		// are added only when AllowDragAndDrop is on.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> dictProps = new Dictionary<string, object>();
			dictProps.Add("Sortable", false);
			if (AllowDragAndDrop)
			{
				dictProps.Add("AllowDrag", true);
				dictProps.Add("AllowDrop", true);
			}
			return dictProps;
		}

		private BaseGridNode ChildGridNode
		{
			// The grid child of any kind. It is null when the node has no grid.
			get	{ return GetChildByType<BaseGridNode>();  }
		}

		// Produces one table row with three cells: the source grid, the Remove and Add images in
		// the middle, and the XMLItems variable followed by the selected grid. A missing grid
		// child raises a designer exception instead of producing partial markup.
		public string GetWebForm(WebFormPart webFormPart)
		{ 
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder webFormString = new StringBuilder();
				webFormString.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(InternalName, string.Empty));
				webFormString.Append("<TR>");
				webFormString.Append("<TD valign=\"top\">");
				webFormString.Append(ChildGridNode.GetWebForm(webFormPart));
				webFormString.Append("</TD>");
				webFormString.Append("<TD>");
				Dictionary<string, object> dictProps = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The alt attribute is added only for a non-empty tooltip, but the tooltip text is
				// passed to the image in both cases.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
					dictProps.Add("alt", settings.RemoveImageTooltip);
				webFormString.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, dictProps));
				// A fresh dictionary keeps the Remove image's alt text from carrying over to the
				// Add image.
				dictProps = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
					dictProps.Add("alt", settings.AddImageToolTip);
				webFormString.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, dictProps));
				webFormString.Append("</TD>");
				webFormString.Append("<TD valign=\"top\">");
				// XMLItems is placed on the form so the serialized selection is posted back.
				// AppendInitializationCode hides it at runtime.
				webFormString.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("XMLItems")));
				webFormString.Append(GetSelectedGrid(webFormPart));
				webFormString.Append("</TD>");
				webFormString.Append("</TR>");
				webFormString.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
				return webFormString.ToString();
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
		}

		// Builds the selected grid. Its first column is the row checkbox; after it comes one
		// read-only column for each source variable that is a selected key or shown in the
		// selected grid. The visible flag is ShouldShowInSelectedGrid, so a key that is not shown
		// becomes a hidden column. For example, Id (key, not shown) and Name (shown) give the
		// columns checkbox, hidden Id and visible Name.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> dictProps = GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionProps = new Dictionary<string, object>();
			string fullPath = string.Empty;
			if (Scroll)
			{
				if (!string.IsNullOrEmpty(Width))
					sectionProps.Add("WIDTH", Width);
				if (!string.IsNullOrEmpty(Height))
					sectionProps.Add("HEIGHT", Height);
				// This value is passed as the section's class. Without Scroll it stays empty and
				// no size attributes are added.
				fullPath = "Section_Scroll";
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("", fullPath, sectionProps));
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// With the newer check-all, the grid sits in a two-cell table whose first cell holds
			// the SelectedCheckAll checkbox.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Uniform, null, null, dictProps));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// The grid-level properties have already been written by BeginGrid, so the same
			// dictionary is reused for the column properties.
			dictProps.Clear();
			dictProps.Add("ColReadOnly", true);
			foreach (IGridVariableNode currentChildGridVariable in ChildGridNode.GridVariables)
			{
				if (currentChildGridVariable.IsSelectedKey() || currentChildGridVariable.ShouldShowInSelectedGrid())
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(currentChildGridVariable.SelectedVariableName, "Attribute_Grid", currentChildGridVariable.Description, currentChildGridVariable.ShouldShowInSelectedGrid(), null, dictProps));
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());
			// Uses the same test as the opening block, so the table tags stay balanced.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			// Any AttributesNode child is rendered below the grid in its own section.
			if (GetChildByType<AttributesNode>() != null)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
				sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}

		// Responsive version of GetWebForm with the same three regions. The middle cell holds a
		// nested responsive table with Remove in the first row and Add in the second. The right
		// cell holds a table whose two cells contain XMLItems and the selected grid. It throws in
		// the same way when there is no grid child.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder webFormString = new StringBuilder();
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				webFormString.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> dictProps = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					dictProps.Add("alt", settings.RemoveImageTooltip);
					dictProps.Add("title", settings.RemoveImageTooltip);
				}
				// Unlike the classic form, the image carries its click event through eventGX, and
				// the tooltip is also set as title.
				dictProps.Add("eventGX", GetEventNameFromId("Remove"));
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), dictProps));
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				dictProps = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					dictProps.Add("alt", settings.AddImageToolTip);
					dictProps.Add("title", settings.AddImageToolTip);
				}
				dictProps.Add("eventGX", GetEventNameFromId("Add"));
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), dictProps));
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")));
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				webFormString.Append(GetAbstractSelectedGrid(webFormPart, settings));
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				webFormString.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				return webFormString.ToString();
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
		}

		// Responsive version of GetSelectedGrid. The caller passes in the settings it has already
		// loaded. Each column starts from the VariableNode's own grid properties when there are
		// any. ReturnOnClick, ColReadOnly, ColumnClass and ColVisible are then set over them, so
		// these four keys always win. Column visibility here follows the variable's Visible flag,
		// and the ShowIn flags become responsive column classes.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridProps = GetPropertiesForSelectedGrid();
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> checkAllProps = new Dictionary<string, object>();
				checkAllProps["labelPosition"] = "None";
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProps));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, gridProps));
			Dictionary<string, object> dictProps = new Dictionary<string, object>();
			dictProps["ColumnClass"] = "LanviRaGridColumn";
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, dictProps));
			foreach (IGridVariableNode currentChildGridVariable in ChildGridNode.GridVariables)
			{
				if (!currentChildGridVariable.IsSelectedKey() && !currentChildGridVariable.ShouldShowInSelectedGrid())
					continue;
				dictProps = new Dictionary<string, object>();
				// The node's dictionary replaces the empty one, and the four assignments below
				// overwrite any entries of the same name.
				if (currentChildGridVariable is VariableNode)
					dictProps = (currentChildGridVariable as VariableNode).GetPropertiesForGridVariable();
				dictProps["ReturnOnClick"] = false;
				dictProps["ColReadOnly"] = true;
				dictProps["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, currentChildGridVariable.ShowInExtraSmall, currentChildGridVariable.ShowInSmall,
					currentChildGridVariable.ShowInMedium, currentChildGridVariable.ShowInLarge).ToArray());
				dictProps["ColVisible"] = currentChildGridVariable.Visible;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(currentChildGridVariable.SelectedVariableName, "Attribute_Grid", currentChildGridVariable.Description, null, dictProps));
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}
			// Closes the container's first cell and row whether or not the check-all table was
			// opened.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			// The attributes form, when present, becomes a second row of the container in its own
			// responsive table.
			if (GetChildByType<AttributesNode>() != null)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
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
		
		// Both user hook subroutines start with only a guidance comment. The Add and Drop code
		// calls U_AddMultipleSelection, and the Remove code calls U_RemoveMultipleSelection.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Returns null, and so no event body, when drag and drop is off. The generated code
		// rebuilds Items from XMLItems and runs IsInCollection. Only when the row is not found yet
		// does it build a new Item from the dropped values, add it and reserialize. It then clears
		// the source grid's ItemSelected and calls the user hook.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (!AllowDragAndDrop)
				return null;
			// With smooth UX, both grids are refreshed explicitly at the end of the event.
			bool shouldRunAfterPost = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder eventCode = new StringBuilder();
			eventCode.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			eventCode.AppendFormat("Do {0}\r\n", GetEventNameFromId("IsInCollection"));
			// InCollection is a variable of the root form. The IsInCollection subroutine sets it
			// and this test reads it.
			eventCode.AppendFormat("If not &{0}\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			// IsInCollection loops using Item itself, so Item must be recreated before it is
			// filled.
			eventCode.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));
			foreach (IGridVariableNode currentChildGridVariable in ChildGridNode.GridVariables)
			{
				if (!currentChildGridVariable.ShouldShowInSelectedGrid() && !currentChildGridVariable.IsSelectedKey())
					continue;
				// The right side uses the bare internal name, which matches the parameters
				// produced by GetMethodParameters. For a node named Sel and a variable ProductId,
				// this writes "&SelItem.ProductId= &ProductId".
				eventCode.AppendFormat("\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), currentChildGridVariable.InternalName);
			}
			eventCode.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
			eventCode.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			eventCode.AppendLine("EndIf");
			eventCode.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			eventCode.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
			// A grid using the newer row selection adds its own remove-item code after the user
			// hook.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
				ChildGridNode.GenerateRemoveItemSubroutine(eventCode);
			if (shouldRunAfterPost)
			{
				eventCode.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				eventCode.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}
			return eventCode.ToString();
		}

		// LoadOtherColumns gets an empty body. The generated Load code calls it once per rebuilt
		// row as a hook for filling extra columns.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// The generated Load event has two modes. When Reload is False it simply reloads the lines
		// already in the grid. When Reload is True it rebuilds one line per element of Items.
		// AppendInitializationCode sets Reload to True, so the first load builds the rows from the
		// stored selection.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder eventCode = new StringBuilder();
			if (ChildGridNode.ShouldGenerateNewCheckAll())
				eventCode.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
			eventCode.AppendFormat("If &{0} = False", GetVariableNameFromId("SelectedGrid_Reload"));
			eventCode.AppendFormat("\r\n\tFor Each line In {0}", GetControlNameFromId("GridSelectedItems"));
			eventCode.Append("\r\n\t\tLoad");
			eventCode.Append("\r\n\tEndFor");
			eventCode.Append("\r\nElse");
			// The counter starts at 0 and is incremented before the test, so it visits 1 to Count.
			// With two items it loads rows 1 and 2, then 3 > 2 exits.
			eventCode.AppendFormat("\r\n\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			eventCode.Append("\r\n\tDo While True");
			eventCode.AppendFormat("\r\n\t\t&{0} += 1", GetVariableNameFromId("SelectedGrid_LoadCount"));
			eventCode.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count",
				GetVariableNameFromId("SelectedGrid_LoadCount"),
				GetVariableNameFromId("Items"));
			eventCode.Append("\r\n\t\t\texit");
			eventCode.AppendLine("\r\n\t\tEndIf");
			if (ChildGridNode.ShouldGenerateNewCheckAll())
				eventCode.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			foreach (IGridVariableNode currentChildGridVariable in ChildGridNode.GridVariables)
			{
				// Key columns are filled too, although they may be hidden, because the Remove code
				// matches elements by them.
				if (currentChildGridVariable.IsSelectedKey() || currentChildGridVariable.ShouldShowInSelectedGrid())
					eventCode.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", currentChildGridVariable.SelectedVariableName, GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"), currentChildGridVariable.InternalName);
			}
			eventCode.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("LoadOtherColumns"));
			eventCode.Append("\r\n\t\tLoad");
			eventCode.AppendLine("\r\n\tEndDo");
			eventCode.Append("\r\nEndIf");
			return eventCode.ToString();
		}
		
		// The generated subroutine sets the root's InCollection to True when an element of Items
		// equals the current source row on every selected key. The conditions are joined with And;
		// for keys A and B on a node named Sel this gives "If &A = &SelItem.A And &B =
		// &SelItem.B". InternalValidateData requires at least one key, so the condition list is
		// not empty for a valid node.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder isInCollectionSubroutine = new StringBuilder();
			isInCollectionSubroutine.AppendFormat("&{0} = False\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			isInCollectionSubroutine.AppendFormat("For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			isInCollectionSubroutine.Append("\tIf ");
			List<string> conditions = new List<string>();
			foreach (IGridVariableNode currentChildGridVariable in ChildGridNode.GridVariables)
			{
				if (currentChildGridVariable.IsSelectedKey())
					conditions.Add(string.Format("&{0} = &{1}.{2}", currentChildGridVariable.GetEffectiveVariableName(), GetVariableNameFromId("Item"), currentChildGridVariable.InternalName));
			}
			isInCollectionSubroutine.AppendLine(string.Join(" And ", conditions.ToArray()));
			isInCollectionSubroutine.AppendFormat("\t\t&{0} = True\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			isInCollectionSubroutine.AppendLine("\t\texit");
			isInCollectionSubroutine.Append("\tEndIf\r\n");
			isInCollectionSubroutine.Append("EndFor\r\n");
			return isInCollectionSubroutine.ToString();
		}

		// For each checked line of the selected grid, the generated code searches Items for the
		// element whose keys equal that line's selected-grid variables. It stores the element's
		// IndexOf in SelectedGrid_LoadCount, which serves here as a position. The element is
		// removed when the position is not 0. Afterwards it clears the checkbox, reserializes,
		// calls the user hook and refreshes if needed.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool shouldRunAfterPost = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder eventCode = new StringBuilder();
			eventCode.AppendFormat("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems"));
			eventCode.AppendFormat("\r\nFor Each line in {0}", GetControlNameFromId("GridSelectedItems"));
			eventCode.AppendFormat("\r\n\tIf &{0} = True", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// Reset before each search so that 0 means no match.
			eventCode.AppendFormat("\r\n\t\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			eventCode.AppendFormat("\r\n\t\tFor &{0} in &{1}", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			eventCode.Append("\r\n\t\t\tIf ");
			List<string> conditions = new List<string>();
			foreach (IGridVariableNode currentChildGridVariable in ChildGridNode.GridVariables)
			{
				if (currentChildGridVariable.IsSelectedKey())
					conditions.Add(string.Format("&{0} = &{1}.{2}", currentChildGridVariable.SelectedVariableName, GetVariableNameFromId("Item"), currentChildGridVariable.InternalName));
			}
			eventCode.Append(string.Join(" And ", conditions.ToArray()));
			eventCode.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})",
				GetVariableNameFromId("SelectedGrid_LoadCount"),
				GetVariableNameFromId("Items"),
				GetVariableNameFromId("Item"));
			eventCode.Append("\r\n\t\t\t\texit");
			eventCode.Append("\r\n\t\t\tEndIf");
			eventCode.Append("\r\n\t\tEndFor");
			eventCode.AppendFormat("\r\n\t\tIf &{0} <> 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			eventCode.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})",
				GetVariableNameFromId("Items"),
				GetVariableNameFromId("SelectedGrid_LoadCount"));
			eventCode.Append("\r\n\t\tEndIf");
			eventCode.Append("\r\n\tEndIf");
			eventCode.Append("\r\nEndFor");
			eventCode.AppendFormat("\r\n&{0} = false", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			eventCode.AppendFormat("\r\n&{0} = &{1}.ToXml()",
				GetVariableNameFromId("XMLItems"),
				GetVariableNameFromId("Items"));
			eventCode.AppendFormat("\r\nDo {0}", GetEventNameFromId("U_RemoveMultipleSelection"));
			if (shouldRunAfterPost)
			{
				eventCode.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				eventCode.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}
			return eventCode.ToString();
		}

		// Appends the rows selected in the source grid. With the newer row selection, values come
		// from each variable's GridRowSelectionVariableName, inside scope code chosen by the
		// designer settings. Otherwise they come from each variable's effective name, and the
		// source ItemSelected is cleared afterwards. Both paths walk the rows with
		// ResetMultirowIterator, GetNextMultirowItem and MultiRowHasNext.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool shouldRunAfterPost = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder eventCode = new StringBuilder();
			eventCode.AppendFormat("&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"),
				GetVariableNameFromId("Items"));
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(eventCode, ChildGridNode, settings.AddActionRowSelectionScope);
				eventCode.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				eventCode.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				eventCode.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				eventCode.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode currentChildGridVariable in ChildGridNode.GridVariables)
				{
					if (!currentChildGridVariable.ShouldShowInSelectedGrid() && !currentChildGridVariable.IsSelectedKey())
						continue;
					// A variable with no row-selection variable is skipped, so that field keeps
					// the value it has after new().
					if (!currentChildGridVariable.GenerateRowSelectionVariable)
						continue;
					eventCode.AppendLine(string.Concat(new[] { "&", GetVariableNameFromId("Item"), ".", currentChildGridVariable.InternalName, " = &", currentChildGridVariable.GridRowSelectionVariableName }));
				}
				eventCode.AppendLine(string.Concat(new[] { "&", GetVariableNameFromId("Items"), ".Add(&", GetVariableNameFromId("Item"), ")" }));
				eventCode.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				eventCode.AppendLine("EndDo");
				// Clears the source selection using the same scope setting that chose the rows.
				BaseStandaloneAction.AppendMainClearSelectedItems(eventCode, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				eventCode.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				eventCode.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				eventCode.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				eventCode.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));
				foreach (IGridVariableNode currentChildGridVariable in ChildGridNode.GridVariables)
				{
					if (!currentChildGridVariable.IsSelectedKey() && !currentChildGridVariable.ShouldShowInSelectedGrid())
						continue;
					eventCode.AppendFormat("\t&{0}.{1} = &{2}\r\n",
						GetVariableNameFromId("Item"),
						currentChildGridVariable.InternalName,
						currentChildGridVariable.GetEffectiveVariableName());
				}
				eventCode.AppendFormat("\t&{0}.Add(&{1})\r\n",
					GetVariableNameFromId("Items"),
					GetVariableNameFromId("Item"));
				eventCode.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				eventCode.Append("EndDo\r\n");
				eventCode.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}
			// Serializing before the hook lets the hook see the current selection. Serializing
			// again after it keeps any change the hook makes to Items.
			eventCode.AppendFormat("&{0} = &{1}.ToXml()\r\n",
				GetVariableNameFromId("XMLItems"),
				GetVariableNameFromId("Items"));
			eventCode.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
			eventCode.AppendFormat("\r\n&{0} = &{1}.ToXml()",
				GetVariableNameFromId("XMLItems"),
				GetVariableNameFromId("Items"));
			if (shouldRunAfterPost)
			{
				eventCode.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				eventCode.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}
			return eventCode.ToString();
		}

		// Only with the newer check-all. Copies the header checkbox to every line whose checkbox
		// differs from it. Otherwise it returns null and no body is generated.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				sb.AppendLine(string.Concat("If &", GetVariableNameFromId("SelectedCheckAll"), " <> &", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				sb.AppendLine(string.Concat(new[] { "&", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = &", GetVariableNameFromId("SelectedCheckAll"), " " }));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}

		// Recomputes the header checkbox after a line is clicked. It starts True and becomes False
		// when any line is unchecked; for example, three lines with one unchecked give False.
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

		// Only the Drop event gets parameters, and only with drag and drop on. They are "&" plus
		// the internal name of each variable shown in the selected grid, joined with commas, such
		// as "&ProductId, &ProductName". Null is returned in every other case.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (AllowDragAndDrop)
			{
				if (method.InternalId == "SelectedGridDrop")
				{
					return string.Join(", ",
						ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid()).Select(v => "&" + v.InternalName));
				}
			}

			return null;
		}

		// Always false, so parameters the user has edited are not kept for any method of this
		// node.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Called with the panel's startup code. It sets the old-style check-all header, rebuilds
		// Items from XMLItems, sets Reload so the next Load rebuilds the rows from Items, and
		// hides XMLItems.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine(string.Concat(new[] { "&", GetVariableNameFromId("Items"), ".FromXml(&", GetVariableNameFromId("XMLItems"), ")" }));
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Applies only when the grid does not use the newer check-all. It turns the checkbox
		// column's title into raw HTML holding a checkbox whose click runs the page script
		// checkallgrid with this column's variable name.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (!ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		// As an iterator, this method does not run until it is enumerated, so the exception for a
		// bad SDT surfaces at enumeration time. A null VariablesPart yields nothing. It yields six
		// variables, or seven when the grid uses the newer check-all. The Item level is looked up
		// as the SDT name plus "Item"; for an SDT Product that is ProductItem.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts == null)
				yield break;
			SDT sdt = SDT.GetKBObject(varParts.Model) as SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
			Variable var = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(var, sdt);
			yield return new FormVariable(var, "Items");
			Variable var2 = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDTLevel(var2, sdt, sdt.Name + "Item");
			yield return new FormVariable(var2, "Item");
			Variable var3 = new Variable(varParts);
			var3.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(var3, "XMLItems");
			Variable var4 = new Variable(varParts);
			var4.Type = eDBType.Boolean;
			yield return new FormVariable(var4, "SelectedGrid_Reload");
			Variable var5 = new Variable(varParts);
			var5.Type = eDBType.Boolean;
			yield return new FormVariable(var5, "SelectedGrid_MultiRowItemSelected");
			Variable var6 = new Variable(varParts);
			var6.Type = eDBType.NUMERIC;
			yield return new FormVariable(var6, "SelectedGrid_LoadCount");
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				Variable var7 = new Variable(varParts);
				var7.Type = eDBType.Boolean;
				yield return new FormVariable(var7, "SelectedCheckAll");
			}
		}

		// A missing grid or an unresolvable SDT stops validation at once. A non-collection root,
		// no selected key and no shown variable are each reported, and checking continues. Each
		// key or shown variable's effective name must then equal the Name of a leaf SDT item of
		// the root. string.Equals compares ordinally, so ProductId does not match productId. The
		// first variable without a match returns false, so only that one is reported.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;
			if (ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// Resolved against the designer part's model. Null covers both a missing object and an
			// object that is not an SDT.
			SDT Sdt = SDT.GetKBObject(FormDesignerPart.Model) as SDT;
			if (Sdt == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
				return false;
			}
			if (!Sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
				valid = false;
			}

			bool hasSelectedKey = false;
			bool hasVisibleVariable = false;
			foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
			{
				hasSelectedKey |= gridVariable.IsSelectedKey();
				hasVisibleVariable |= gridVariable.ShouldShowInSelectedGrid();
			}

			if (!hasSelectedKey)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
				valid = false;
			}

			if (!hasVisibleVariable)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
				valid = false;
			}

			foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					var variableName = gridVariable.GetEffectiveVariableName();
					bool hasMatchingProperties = false;
					foreach (var sdtItem in Sdt.SDTStructure.Root.Items)
					{						
						if (sdtItem.IsLeafItem && sdtItem is SDTItem && string.Equals(((SDTItem)sdtItem).Name, variableName))
						{
							hasMatchingProperties = true;
							break;
						}
					}
					if (!hasMatchingProperties)
					{
						output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				}
			}

			return valid;
		}
		
		// Labels the single layout row with the names of its three cells, in the order both form
		// builders emit them.
		public string[][] GetRowsCells()
		{
			return new string[][] {
				new string[] { "Original Grid", "Selector Buttons", "Selected Grid" },
			};
		}

		// Returns the fixed help page id for this node.
		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
