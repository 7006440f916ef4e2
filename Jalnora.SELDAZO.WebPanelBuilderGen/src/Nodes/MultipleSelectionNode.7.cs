/*
 * Defines a designer node that builds a two-grid multiple-selection control: a child grid of
 * candidate rows, Add and Remove image actions, and a selected-items grid backed by a collection
 * SDT. The node emits both a table-based web form and a responsive layout, declares the variables
 * it needs, and produces the text of the event and subroutine code for Add, Remove, drop, load and
 * check-all. Between requests the selection is kept in the Items collection as XML in the hidden
 * XMLItems variable. Each generated handler that changes the selection first loads Items from
 * XMLItems, changes it, and writes it back with ToXml. Validation checks that the SDT is a
 * collection whose root leaf items match every key or shown variable of the child grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using System.Text;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Collections;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Base;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.EditableGrid;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Algos;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GroupWebPanel.AbstractWebPanel;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using WebLayout = Artech.Genexus.Common.Helpers.WebLayout;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using WebFormHelper = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every event, variable and control name template below embeds {InternalName}, so two
	// instances of this node on one form get distinct generated names.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible=true, ChildrenOrdered=false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.MethodSubRoutine, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Remove({InternalName})'", true)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("IsInCollection", MethodType_Enum.MethodSubRoutine, MethodVisibilityType_Enum.Protected, "'IsInCollection({InternalName})'", false)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.MethodSubRoutine, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Private, "{InternalName}Item", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.Private, "{InternalName}Items", true)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Private, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Private, "Reload_{InternalName}", false)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Private, "XMLItems_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Private, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Private, "SelectedCheckAll_{InternalName}", false)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "SelectedGrid_{InternalName}", false)]
	[ControlDef("GridContainer", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridContainer_{InternalName}", false)]
	[ControlDef("AddItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}_Remove", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}_Add", true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// Must reference an SDT; GetVariables throws and InternalValidateData reports an error
		// unless the SDT can be resolved and its root is a collection.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}


		// Shown only when the root form does not use the SmoothUX generator (see
		// IsVisibleProperty); when true, GetSelectedGrid wraps the selected grid in a
		// Section_Scroll section.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(false)]
		[NodePropertyDefinition()]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Written to the scroll section as HEIGHT only when Scroll is true and the text is
		// non-empty; the property is visible only with Scroll on and a non-SmoothUX generator.
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[System.ComponentModel.DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Follows the same rules as Height and is written to the scroll section as WIDTH.
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[System.ComponentModel.DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// CSS class of the selected-items grid; its string form is passed to both the table and
		// the responsive grid builders.
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Selected Grid Class")]
		[System.ComponentModel.DefaultValue("Grid_WorkWith")]
		[NodePropertyDefinition()]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// Image for the Add action; its default comes from the designer settings through
		// GetDefaultValue, and its EntityKey string is written into both form layouts.
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// Image for the Remove action, defaulted from the designer settings the same way as
		// AddImage.
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// When true the selected grid gets AllowDrag and AllowDrop, and the SelectedGridDrop
		// handler gets a body and parameters; when false GenerateSelectedGridDropMethod and
		// GetMethodParameters return null.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Visible only under the SmoothUX generator; its default is the JSON layout parsed in
		// GetDefaultValue.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Resolves visibility for the four properties that declare a visibility resolver. The
		// generator is read from the root WebFormNode on every call, so a change on the root
		// changes what is shown here. Any other property name throws, so a new resolver attribute
		// needs a matching branch.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "Scroll")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;
			// Reads Scroll from the supplied property bag rather than from the node. It also hides
			// the pair under SmoothUX, where Scroll itself is hidden.
			if (propertyName == "Width" || propertyName == "Height" )
				return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;

			if (propertyName == "ResponsiveSizes")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmoothUX;

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		// Supplies defaults for the properties marked with a default value resolver. It returns
		// true with a value for each of the four known names and throws for any other, so the out
		// value is never left unset on a normal return.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{ 
			if (propertyName == "RemoveImage")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().RemoveImage;
				return true;
			}
			else if (propertyName == "AddImage")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddImage;
				return true;
			}
			else if (propertyName == "AllowDragAndDrop")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllowDragAndDrop;
				return true;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				// The default is parsed from a JSON array with an sm and an lg scale, each holding
				// a single row with two cell entries.
				ResponsiveSizesConverter t = new ResponsiveSizesConverter();
				value = t.ConvertFrom(@"[{""scale"":""sm"",""rows"":[[{""width"":50},{""width"":8,""offset"":0}]]},{""scale"":""lg"",""rows"":[[{},{""width"":8,""offset"":0}]]}]");
				return true;
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path)); 
		}

		// Offers the three grid kinds only while no grid child exists, and the attributes node
		// only while none exists, so this list lets the designer add at most one of each.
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

		// Grid-creation commands are offered only while the node has no children; the data-SDT
		// command appears once a grid child exists.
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

		// Builds a fresh dictionary on every call because GetSelectedGrid clears and reuses the
		// one it gets. Sorting is always off; the drag and drop flags are added only when
		// AllowDragAndDrop is set.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			props.Add("Sortable", false);
			if (AllowDragAndDrop)
			{
				props.Add("AllowDrag", true);
				props.Add("AllowDrop", true);
			}
			return props;
		}

		// Most generators below call members on this value directly, so they assume a grid child
		// exists; GetWebForm, GetAbstractWebForm and InternalValidateData test for null first.
		private BaseGridNode ChildGridNode
		{
			// Returns the grid child wherever it is placed, or null when there is none.
			get { return GetChildByType<BaseGridNode>(); }
		}

		#region WebForm Methods

		// Emits one table row with three cells in the order named by GetRowsCells: the child grid,
		// the Remove and Add images, and the XMLItems variable followed by the selected grid.
		// Without a grid child it throws instead of emitting a partial table.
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
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The alt attribute is added only for a non-empty tooltip, while the tooltip
				// argument itself is passed even when empty.
				if(!String.IsNullOrEmpty(settings.RemoveImageTooltip))
					attributes.Add("alt", settings.RemoveImageTooltip);
				sb.Append(WebForm.Image(
					string.Format("{0}_Remove", InternalName),
					"Image_Action",
					RemoveImage.EntityKey.ToString(),
					GetEventNameFromId("Remove"),
					settings.RemoveImageTooltip,
					attributes));

				// A new dictionary keeps the Remove image's alt from being reused on the Add
				// image.
				attributes = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(settings.AddImageToolTip))
					attributes.Add("alt", settings.AddImageToolTip);
				sb.Append(WebForm.Image(
					string.Format("{0}_Add", InternalName),
					"Image_Action",
					AddImage.EntityKey.ToString(),
					GetEventNameFromId("Add"),
                    settings.AddImageToolTip,
					attributes));

				sb.Append("</TD>");

				sb.Append("<TD valign=\"top\">");
				// XMLItems shares the cell with the selected grid; it holds the serialized Items
				// collection that the generated handlers read with FromXml and write with ToXml,
				// and the initialization code hides it.
				sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
				return sb.ToString();
			}
			else
				throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
		}

		// Builds the table-layout selected grid: an outer section that scrolls when Scroll is set,
		// an optional check-all wrapper, and the grid with a checkbox column and one read-only
		// column per key or shown variable. The attributes node follows in its own section.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props = GetPropertiesForSelectedGrid();

			Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
			string sectionClass = string.Empty;

			// With Scroll off, the section gets no class and no size properties.
			if(Scroll)
			{
				if(!string.IsNullOrEmpty(Width))
					sectionProperties.Add("WIDTH", Width);
				if(!string.IsNullOrEmpty(Height))
					sectionProperties.Add("HEIGHT", Height);
				sectionClass = "Section_Scroll";
			}

			sb.Append(WebForm.BeginSection(String.Empty, sectionClass, sectionProperties));
			var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			// With the child grid's new check-all, the grid goes in the second cell of a one-row
			// table whose first cell holds SelectedCheckAll; the closing tags are appended after
			// EndGrid under the same test.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}

			sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(),
				String.Empty, String.Empty, 0,
				Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Light, null, null, props));

			// The row checkbox column comes first; Remove, CheckAll and SelectedClick all read
			// this per-row variable.
			sb.Append(WebForm.GridVariable(
				GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, string.Empty));

			// The grid-level dictionary is reused for the columns, so it is cleared first;
			// otherwise Sortable and the drag keys would be passed to every column.
			props.Clear();
			props.Add("ColReadOnly", true);
			
			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				// Key variables are emitted even when not shown, with the show flag passed as
				// false; Remove reads these key columns from each checked line to find the
				// matching item.
				if(varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
					sb.Append(WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, varNode.ShouldShowInSelectedGrid(), null, props));
			}

			sb.Append(WebForm.EndGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}

			// When present, the attributes node is wrapped in a nested section below the grid,
			// still inside the outer section.
			if (GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}
			// Closes the outer section opened at the start of the method.
			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}

		#endregion
		
		#region Abstract Web Form Methods

		// Responsive counterpart of GetWebForm: a main section with three items, holding the child
		// grid in its own container, the Remove and Add actions, and the XMLItems variable
		// followed by the selected grid. It also throws when there is no grid child.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() != null)
			{

				StringBuilder sb = new StringBuilder();
				// Settings are read once and passed down, so the actions and the selected grid use
				// the same classes.
				var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("GridContainer"), "K2BT_MultipleSelectionGridContainer"));
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndSectionItem());

				sb.Append(WebLayoutHelper.BeginSectionItem());
				AppendMultipleSelectionActionsAbstractWebForm(sb, settings);
				sb.Append(WebLayoutHelper.EndSectionItem());

				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("SelectedItemsMainTable"), "K2BT_MultipleSelectionSelectedItems LanviRaTable_ComponentWithoutTitleContainer"));
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")));
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
				return sb.ToString();
			}
			else
				throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
		}

		// Appends a section with two items, Remove first and Add second. Each image gets alt and
		// title only for a non-empty tooltip.
		private void AppendMultipleSelectionActionsAbstractWebForm(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> attributes;
			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			//RemoveImage
			attributes = new Dictionary<string, object>();
			if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
			{
				attributes.Add("alt", settings.RemoveImageTooltip);
				attributes.Add("title", settings.RemoveImageTooltip);
			}
			// eventGX carries the Remove event name whatever the tooltip.
			attributes.Add("eventGX", GetEventNameFromId("Remove"));  
			sb.Append(WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), attributes));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());
			//AddImage
			attributes = new Dictionary<string, object>();
			if (!String.IsNullOrEmpty(settings.AddImageToolTip))
			{
				attributes.Add("alt", settings.AddImageToolTip);
				attributes.Add("title", settings.AddImageToolTip);
			}
			attributes.Add("eventGX", GetEventNameFromId("Add"));
			sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), attributes));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
		}

		// Builds the responsive selected grid as a table with one cell. That cell holds the
		// optional check-all section and a simple grid. When an attributes node exists, a second
		// row holds it in a nested responsive table.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props = GetPropertiesForSelectedGrid();

			sb.Append(WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginSectionItem());
				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				checkAllProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.BeginSectionItem());
			}
			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(),
				String.Empty, String.Empty, props));

			Dictionary<string, object> columnProperties = new Dictionary<string, object>();
			columnProperties["ColumnClass"] = "LanviRaGridColumn";
			// The checkbox column is added before the data columns, with the CheckBoxInGrid class
			// and a fixed column class.
			sb.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", string.Empty, null, columnProperties));

			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				// Same filter as the table layout: only key or shown variables become columns.
				if (!varNode.IsSelectedKey() && !varNode.ShouldShowInSelectedGrid())
					continue;
				// A VariableNode contributes its own grid properties as the starting set; the keys
				// assigned after this override them for any node type.
				columnProperties = new Dictionary<string, object>();
				if (varNode is VariableNode)
					columnProperties = ((VariableNode)varNode).GetPropertiesForGridVariable();
				columnProperties["ReturnOnClick"] = false;
				columnProperties["ColReadOnly"] = true;
				// Column classes come from the variable's visibility flags for each screen size
				// and are joined with spaces into a single class string.
				columnProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
				// ColVisible follows the variable's Visible flag, separately from the responsive
				// classes.
				columnProperties["ColVisible"] = varNode.Visible;
				sb.Append(WebLayout.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, null, columnProperties));
			}

			sb.Append(WebLayout.EndSimpleGrid());
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			// The attributes row is added only when that child exists; the outer responsive table
			// is closed in both cases.
			if (GetChildByType<AttributesNode>()!=null){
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

		#region Methods

		// Both user hook subroutines get the same placeholder body, a single comment line. Add and
		// drop call U_AddMultipleSelection after changing Items, and Remove calls
		// U_RemoveMultipleSelection.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Generates the selected grid's drop event, or returns null when drag and drop is off. The
		// dropped row's values arrive as parameters named after each variable's InternalName (see
		// GetMethodParameters). A new item is built from them only when IsInCollection finds that
		// key missing from Items.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (AllowDragAndDrop)
			{
				// isTransaction is taken from HasSmoothUX; when true, both grids are refreshed at
				// the end of the handler.
				bool isTransaction = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
				sb.AppendLine("Do " + GetEventNameFromId("IsInCollection"));
				// InCollection is named by the root form node, so every node that calls
				// IsInCollection shares one variable.
				sb.AppendLine("If not &" + (FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection"));
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode gridVarNode in ChildGridNode.GridVariables)
				{
					if (gridVarNode.ShouldShowInSelectedGrid() || gridVarNode.IsSelectedKey())
						sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + gridVarNode.InternalName + "= &" + gridVarNode.InternalName);
				}
				sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				// Items is serialized inside the If, so XMLItems changes only when an item was
				// actually added.
				sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
				sb.AppendLine("EndIf");
				// The child grid's ItemSelected is cleared after every drop, whether or not the
				// item was new.
				sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
				sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));
				// With the new row selection, the child grid appends its own remove-item code
				// here, after the add hook.
				if (ChildGridNode.ShouldGenerateNewRowSelection())
					ChildGridNode.GenerateRemoveItemSubroutine(sb);
				if (isTransaction)
				{
					sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
					sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
				}
				return sb.ToString();
			}
			return null;
		}

		// The LoadOtherColumns hook starts with an empty body; GenerateSelectedGridLoad calls it
		// for each row it builds from Items.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Generates the selected grid's load event. When Reload is False, the existing lines are
		// loaded again as they are; otherwise rows are rebuilt from Items using LoadCount as a
		// 1-based index. With two items, LoadCount takes 1 and 2 and loads two rows, then reaches
		// 3, which is greater than Count, and exits.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();
			
			// The header check-all starts unticked on every load.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
			}
			sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_Reload") + " = False");
			sb.AppendLine("For Each line In " + GetControlNameFromId("GridSelectedItems"));
			sb.AppendLine("Load");
			sb.AppendLine("EndFor");
			sb.AppendLine("Else");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			// The loop has no end test of its own. The count is checked before each row, so an
			// empty Items loads no rows.
			sb.AppendLine("Do While True");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");
			sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_LoadCount")
				+ " > &" + GetVariableNameFromId("Items") + ".Count");
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			// Each rebuilt row starts with its checkbox cleared when the new check-all is on.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}
			foreach (IGridVariableNode gridVarNode in ChildGridNode.GridVariables)
			{
				// Copies each key or shown member of the current item into the selected grid's row
				// variable, which are the same columns the form builders emit.
				if (gridVarNode.IsSelectedKey() || gridVarNode.ShouldShowInSelectedGrid())
					sb.AppendLine("&" + gridVarNode.SelectedVariableName + " = &" + GetVariableNameFromId("Items") + ".Item(&" + GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + gridVarNode.InternalName);
			}
			// The user hook runs after the built-in columns are set and before Load, so any extra
			// column values it sets go into the same row.
			sb.AppendLine("Do " + GetEventNameFromId("LoadOtherColumns"));
			sb.AppendLine("Load");
			sb.AppendLine("EndDo");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Generates IsInCollection. It sets the root InCollection flag to False, then walks Items
		// and sets the flag to True on the first item whose key members all equal the current key
		// variables. For keys A and B the test reads If &A = &Item.A and &B = &Item.B, using this
		// node's Item name.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&" + (FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection") + " = False");
			sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));
			var keyVarNames = from vn in ChildGridNode.GridVariables
							  where vn.IsSelectedKey()
							  select "&" + vn.GetEffectiveVariableName() + " = &" + GetVariableNameFromId("Item") + "." + vn.InternalName;
			// With no key variable the joined condition is empty; InternalValidateData reports
			// that case as an error.
			sb.AppendLine("If " + String.Join(" and ", keyVarNames.ToArray()));
			sb.AppendLine();
			sb.AppendLine("&" + (FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection") + " = True");
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			return sb.ToString();
		}

		// Generates the Remove event. For each checked line of the selected grid, it searches
		// Items for the item whose key members equal that line's key columns and removes it by its
		// IndexOf. Afterwards it clears the row checkbox, serializes Items and runs the remove
		// hook.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool isTransaction = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("For Each line in " + GetControlNameFromId("GridSelectedItems"));
			sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
			// LoadCount is reused as the found index and reset to 0 before each search, so it
			// stays 0 when no item matches and the removal below is skipped.
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));
			var keyVarNames = from vn in ChildGridNode.GridVariables
							  where vn.IsSelectedKey()
							  select "&" + vn.SelectedVariableName + " = &" + GetVariableNameFromId("Item") + "." + vn.InternalName;
			sb.AppendLine("If " + String.Join(" and ", keyVarNames.ToArray()));
			sb.AppendLine("&"+GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + GetVariableNameFromId("Items") + ".IndexOf(&" +GetVariableNameFromId("Item")+")");
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
			sb.AppendLine("&"+GetVariableNameFromId("Items")+".Remove(&" + GetVariableNameFromId("SelectedGrid_LoadCount")+")");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
			sb.AppendLine("Do " + GetEventNameFromId("U_RemoveMultipleSelection"));
			if (isTransaction)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}
			return sb.ToString();

		}

		// Generates the Add event. It walks the child grid's selected rows with its multirow
		// iterator and builds one item per row from the key and shown variables, appending each to
		// Items. It then serializes Items, runs the add hook, and serializes again.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool isTransaction = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			// With the new row selection, values are read from each variable's row-selection
			// variable, only for variables that generate one. The scope code before the loop and
			// the clearing of selected items after it both follow the AddActionRowSelectionScope
			// setting.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
				// The iterator is reset and the first item fetched before the loop. Each pass
				// fetches the next item at its end, so MultiRowHasNext is tested after every
				// fetch.
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode gridVarNode in ChildGridNode.GridVariables)
				{
					if ((gridVarNode.ShouldShowInSelectedGrid() || gridVarNode.IsSelectedKey()) && gridVarNode.GenerateRowSelectionVariable)
						sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + gridVarNode.InternalName + " = &" + gridVarNode.GridRowSelectionVariableName);
				}
				sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Without the new row selection, values come from each variable's effective name,
				// and the child grid's ItemSelected is cleared after the loop.
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode gridVarNode in ChildGridNode.GridVariables)
				{					
					if(gridVarNode.ShouldShowInSelectedGrid() || gridVarNode.IsSelectedKey())
						sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + gridVarNode.InternalName + " = &" + gridVarNode.GetEffectiveVariableName());
				}
				sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
			}
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
			sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));
			// Serializing again after the hook means XMLItems reflects Items as the hook leaves
			// it.
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
			if (isTransaction)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		// Generates the check-all click: each line's checkbox is set to the header value, writing
		// only where the two differ. Returns null when the child grid does not use the new
		// check-all.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				sb.AppendLine("If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendLine("&"+GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &"+GetVariableNameFromId("SelectedCheckAll")+" ");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			else
				return null;
		}
		
		// Generates the row checkbox click, which makes the header check-all True only if every
		// line is ticked. For three lines with one unticked it ends False; with no lines it stays
		// True.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("&"+GetVariableNameFromId("SelectedCheckAll") + " = True");
				sb.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				sb.AppendLine("If not &"+GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			else
				return null;
		}

		#endregion		

		// Supplies parameters only for SelectedGridDrop while drag and drop is on. There is one
		// &InternalName per key or shown variable, in GridVariables order, matching the names
		// GenerateSelectedGridDropMethod reads; for variables A and B the list is "&A, &B".
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!AllowDragAndDrop)
				return null;
			if (method.InternalId == "SelectedGridDrop")
				return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
			else
				return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Appends the form start-up code: the deprecated check-all header when needed, then Items
		// loaded from XMLItems. Reload is set to True so the selected grid's load event rebuilds
		// its rows from Items, and XMLItems is hidden.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Runs only when the root form asks for the deprecated multirow logic. It turns the row
		// checkbox column's title into an HTML checkbox whose click calls the client function
		// checkallgrid with that column's name.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				string controlName = GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
				sb.AppendLine("&" + controlName + ".TitleFormat = 1");
				sb.AppendLine("&" + controlName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + controlName + "'\" +  !');\" class=\"\" >'");
			}
		}

		#region IVariablesGenerator implementation

		// Declares the node's variables. Because this is an iterator, the SDT check and its
		// exception run only when the result is enumerated, not when the method is called.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable v;

			// A null VariablesPart yields no variables.
			if (varPart == null)
				yield break;

			//SDT
			var wwModel = SDT.GetKBObject(varPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (wwModel == null || !wwModel.SDTStructure.Root.IsCollection)
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

			v = new Variable(varPart);
			CommonHelpers.DefineVariableOnSDTOrBC(v, wwModel);
			yield return new FormVariable(v, "Items");

			// Item is typed on the SDT level named after the SDT plus Item, so an SDT called
			// Orders gives the level OrdersItem.
			v = new Variable(varPart);
			CommonHelpers.DefineVariableOnSDTOrBCLevel(v, wwModel, wwModel.Name + "Item");
			yield return new FormVariable(v, "Item");

			// XMLItems is long text because it carries the whole serialized collection.
			v = new Variable(varPart);
			v.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(v, "XMLItems");

			v = new Variable(varPart);
			v.Type = eDBType.BOOLEAN;
			yield return new FormVariable(v, "SelectedGrid_Reload");

			v = new Variable(varPart);
			v.Type = eDBType.BOOLEAN;
			yield return new FormVariable(v, "SelectedGrid_MultiRowItemSelected");

			// LoadCount serves as the row counter in the load event and as the found index in
			// Remove.
			v = new Variable(varPart);
			v.Type = eDBType.NUMERIC;
			yield return new FormVariable(v, "SelectedGrid_LoadCount");

			// SelectedCheckAll is declared only with the new check-all, the same condition under
			// which the generators reference it.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				v = new Variable(varPart);
				v.Type = eDBType.BOOLEAN;
				yield return new FormVariable(v, "SelectedCheckAll");
			}
		}

		#endregion

		// Validates the node and returns false when any error was added. Most checks record their
		// error and continue, but an unresolved SDT or an unmatched variable returns at once.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool ok = true;
			// If there is no grid child, validation reports that the child grid was not found.
			if (ChildGridNode != null)
			{
				var sdt = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				// An SDT that cannot be resolved is reported as an error and ends validation.
				if (sdt == null)
				{
					output.Add(new OutputError(Messages.MultipleSelectionSDTMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
					return false;
				}
				// A non-collection root is recorded but does not stop the grid variable checks
				// below.
				if (!sdt.SDTStructure.Root.IsCollection)
				{
					output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
					ok = false;
				}

				// At least one key and at least one shown variable are required; each flag is an
				// OR over all grid variables.
				bool hasKey = false, hasVariableVisible = false;
				foreach(IGridVariableNode varNode in ChildGridNode.GridVariables)
				{
					hasKey |= varNode.IsSelectedKey();
					hasVariableVisible |= varNode.ShouldShowInSelectedGrid();
				}
				if(!hasKey)
				{
					output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
					ok = false;
				}
				if(!hasVariableVisible)
				{
					output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error,new FormDesignerPosition(ChildGridNode)));
					ok = false;
				}
				// Every key or shown variable needs a leaf SDTItem of the same name among the SDT
				// root's items. String.Equals is case-sensitive here, so a variable CustomerName
				// does not match an item customerName. The first missing name ends validation.
				foreach(IGridVariableNode varNode in ChildGridNode.GridVariables)
				{
					if(varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
					{
						string s_nombre =  varNode.GetEffectiveVariableName();
						bool encontrado = false;
						foreach(IStructureItem i in sdt.SDTStructure.Root.Items)
						{
							// Non-leaf items are skipped, so a nested level of the SDT never
							// counts as a match.
							if(!i.IsLeafItem)
								continue;
							if(!(i is SDTItem))
								continue;
							if(String.Equals((i as SDTItem).Name, s_nombre))
							{
								encontrado = true;
								break;
							}
						}
						if(!encontrado)
						{
							output.Add(new OutputError(String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, s_nombre), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
					}
				}
				return ok;
			}
			output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
			return false;
		}

		// Labels the three cells of the single row that GetWebForm lays out, in the same order.
		public string[][] GetRowsCells()
		{
			return new string[][]{new string[]{"Original Grid", "Selector Buttons", "Selected Grid" }};
		}

		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
