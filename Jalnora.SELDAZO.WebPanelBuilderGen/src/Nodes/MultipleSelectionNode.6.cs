/*
 * Defines a designer node for a multiple-selection widget: a main grid child, Add and Remove image
 * buttons, and a second grid listing the chosen rows, with an optional attributes child under it.
 * The node emits the form markup in two flavours (a plain table, and a responsive layout),
 * declares its variables, and writes the bodies of the Add, Remove, drop, load, check-all and
 * lookup events as generated source text. The chosen rows live in an SDT collection variable that
 * is serialised into a hidden long-text variable, so every generated event first restores it with
 * FromXml, changes it, and writes it back with ToXml. Initialization code sets a reload flag so
 * that the selected grid's Load event rebuilds its rows from that collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef, ControlDef and MethodDef attributes declare the ids used with
	// GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId below; each pattern
	// expands {InternalName}, so two such nodes on one form get distinct names. Most generator
	// methods below look up the main grid through ChildGridNode without a null check, so they rely
	// on a grid child being present, which InternalValidateData reports when it is not.
	[VariableDef("Items", VariableVisibilityType_Enum.Protected, "{InternalName}Items", true)]
	[VariableDef("Item", VariableVisibilityType_Enum.Protected, "{InternalName}Item", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Grid, ControlVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}", false)]
	[ControlDef("GridContainer", ControlType_Enum.Grid, ControlVisibilityType_Enum.Protected, "GridContainer_{InternalName}", false)]
	[ControlDef("AddItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Protected, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Protected, "{InternalName}_Add", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Protected, "XMLItems_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Protected, "Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Protected, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Protected, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Protected, "SelectedCheckAll_{InternalName}", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Extension, MethodVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("Add", MethodType_Enum.Extension, MethodVisibilityType_Enum.Protected, "'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.Extension, MethodVisibilityType_Enum.Protected, "'Remove({InternalName})'", true)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Extension, MethodVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("IsInCollection", MethodType_Enum.Impl, MethodVisibilityType_Enum.Protected, "'IsInCollection({InternalName})'", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Impl, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Impl, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedClick", MethodType_Enum.Extension, MethodVisibilityType_Enum.Protected, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.Extension, MethodVisibilityType_Enum.Protected, "&SelectedCheckAll_{InternalName}.Click", true)]
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// The SDT whose root must be a collection; its item type defines the Item variable, and
		// every key or shown column of the main grid must match one of its top-level leaf items by
		// name (checked in InternalValidateData).
		[NodePropertyDefinition(NotNull = true)]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				this.SetPropertyValue("SDT", value);
			}
		}
		// Visibility is decided by IsVisibleProperty, which hides Scroll when the root form's
		// generator is BasedOnAttribute.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get
			{
				return GetPropertyValue<bool>("Scroll");
			}
			set
			{
				this.SetPropertyValue("Scroll", value);
			}
		}
		// Only shown while Scroll is true and the form generator is not BasedOnAttribute;
		// GetSelectedGrid emits it as the section HEIGHT only when Scroll is on and the value is
		// not empty.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Height
		{
			get
			{
				return GetPropertyValue<string>("Height");
			}
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Width
		{
			get
			{
				return GetPropertyValue<string>("Width");
			}
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}
		// CSS class of the selected grid, passed as a string to both the plain and the responsive
		// grid builders.
		[DefaultValue("Grid_WorkWith")]
		[Description("Selected Grid Class")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ClassType Theme
		{
			get
			{
				return GetClassType(this, "Theme");
			}
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}
		// Default comes from the designer settings through GetDefaultValue; its EntityKey is
		// written into the Remove button markup, so a missing reference fails when the form is
		// generated.
		[BaseDesignerNodeDefaultValueResolver("")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference AddImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("AddImage");
			}
			set
			{
				this.SetPropertyValue("AddImage", value);
			}
		}
		[BaseDesignerNodeDefaultValueResolver("")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference RemoveImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("RemoveImage");
			}
			set
			{
				this.SetPropertyValue("RemoveImage", value);
			}
		}
		// When true, the selected grid gets AllowDrag/AllowDrop, and the SelectedGridDrop event
		// gets both a body and a parameter list; when false, both of those generators return null.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public bool AllowDragAndDrop
		{
			get
			{
				return GetPropertyValue<bool>("AllowDragAndDrop");
			}
			set
			{
				this.SetPropertyValue("AllowDragAndDrop", value);
			}
		}
		// Only visible when the form generator is BasedOnAttribute; its default is the fixed
		// layout built in GetDefaultValue.
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				this.SetPropertyValue("ResponsiveSizes", value);
			}
		}
		// Resolves visibility for the properties whose attributes name a visible resolver; any
		// other name is a programming error and throws with the node path.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Height":
				case "Width":
					// Height and Width need both Scroll on and a non-attribute-based generator,
					// mirroring the Scroll rule itself, so they never appear while Scroll is
					// hidden.
					if (propertyBag.GetPropertyValue<bool>("Scroll"))
					{
						return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.BasedOnAttribute;
					}
					return false;
				case "Scroll":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.BasedOnAttribute;
				// ResponsiveSizes is the exact complement of Scroll: one of the two sets is
				// visible for any given generator.
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BasedOnAttribute;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}


		// Supplies defaults for the properties marked with a default-value resolver, mostly copied
		// from the WebPanelDesignerSettings of the designer part; the bool result is always true
		// for handled names, and unknown names throw.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			switch (propertyName)
			{
				case "AllowDragAndDrop":
					value = settings.AllowDragAndDrop;
					return true;
				// The default layout has an "sm" scale whose single row has a 50-wide cell and an
				// 8-wide cell with offset 0, and an "lg" scale with an empty first cell and the
				// same 8-wide second cell.
				case "ResponsiveSizes":
					var converter = new ResponsiveSizesConverter();
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				case "AddImage":
					value = settings.AddImage;
					return true;
				case "RemoveImage":
					value = settings.RemoveImage;
					return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// Offers the three grid node types only while no grid child exists, and the attributes
		// node only while none exists, so the designer lets a user add at most one of each.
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

		// The three "add grid from" commands are offered only on an empty node; once a grid child
		// exists, generating the data SDT from it becomes available.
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

		// Builds a new dictionary per call, so callers may add to or clear it without affecting
		// one another; sorting is always turned off, and drag-and-drop adds two flags.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			var gridProperties = new Dictionary<string, object>();
			gridProperties.Add("Sortable", false);

			if (AllowDragAndDrop)
			{
				gridProperties.Add("AllowDrag", true);
				gridProperties.Add("AllowDrop", true);
			}

			return gridProperties;
		}

		private BaseGridNode ChildGridNode
		{
			get
			{
				// The main grid is the grid child, in any position. Without one this gives null,
				// which InternalValidateData reports as a missing grid.
				return GetChildByType<BaseGridNode>();
			}
		}

		// Builds the plain-table form: one row of three cells holding the main grid, the Remove
		// and Add buttons, and the hidden XML variable plus the selected grid, matching the three
		// labels returned by GetRowsCells.
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Checked up front so a missing grid gives a designer error naming this node instead
			// of a null reference on ChildGridNode below.
			if (GetChildByType<BaseGridNode>() is null)
            {
				throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
			sb.Append("<TR>");
			sb.Append("<TD valign=\"top\">");
			sb.Append(ChildGridNode.GetWebForm(webFormPart));
			sb.Append("</TD>");
			sb.Append("<TD>");

			// The alt text is added only when the tooltip setting is non-empty; the tooltip itself
			// is still passed as a separate argument.
			Dictionary<string, object> properties = new Dictionary<string, object>();
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
			{
				properties.Add("alt", settings.RemoveImageTooltip);
			}

			// The Remove button comes before Add in the middle cell; its click raises the event
			// named by the "Remove" method id.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));

			// A fresh dictionary is used for the Add button so the Remove button's alt text does
			// not carry over.
			properties = new Dictionary<string, object>();
			if (!string.IsNullOrEmpty(settings.AddImageToolTip))
			{
				properties.Add("alt", settings.AddImageToolTip);
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
			sb.Append("</TD>");
			sb.Append("<TD valign=\"top\">");
			// The XMLItems variable is placed in the form so its value travels between requests;
			// AppendInitializationCode hides it at run time.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("XMLItems")));
			sb.Append(GetSelectedGrid(webFormPart));
			sb.Append("</TD>");
			sb.Append("</TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			return sb.ToString();
		}

		// Emits the selected grid inside a section, optionally scrolled, then the attributes child
		// if there is one. With Scroll on and Width "300px" but Height empty, only WIDTH is added
		// and the section is named Section_Scroll.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> properties = new Dictionary<string, object>();
			string name = string.Empty;

			if ((Scroll) && (!string.IsNullOrEmpty(Width)))
			{
				properties.Add("WIDTH", Width);
			}

			if ((Scroll) && (!string.IsNullOrEmpty(Height)))
			{
				properties.Add("HEIGHT", Height);
			}

			if (Scroll)
			{
				name = "Section_Scroll";
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("", name, properties));

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// When the main grid uses the newer check-all, the selected grid is wrapped in a
			// one-row table whose first cell holds the SelectedCheckAll box; the matching close
			// tags come after EndGrid under the same test.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			}

			// The grid-level properties (Sortable, drag/drop) are consumed here, before the
			// dictionary is reused for the columns.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, HTMLSFL.BackColorStyle_Enum.Uniform, null, null, gridProperties));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			// Cleared and refilled so every column below is read-only; the row checkbox column
			// above was emitted before this and is not.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);

			// Key columns are emitted even when not meant to be shown, because the generated
			// Remove event matches rows to collection items through the key columns' selected-grid
			// variables.
			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
				{
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(variableNode.SelectedVariableName, "Attribute_Grid", variableNode.Description, variableNode.ShouldShowInSelectedGrid(), null, gridProperties));
				}
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			// The attributes child, if present, is rendered in its own section below the grid,
			// still inside the outer section.
			if (GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}

			sb.Append(WebFormHelper.EndSection());

			return sb.ToString();
		}

		// Responsive counterpart of GetWebForm: an outer section with three items, holding the
		// main grid in its own container, the Add/Remove actions, and the XML variable plus
		// selected grid.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() is null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}

			StringBuilder sb = new StringBuilder();
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// Each BeginSection/BeginSectionItem here has a matching End call further down;
			// changing the nesting means moving both sides.
			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());

			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("GridContainer"), "K2BT_MultipleSelectionGridContainer"));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());

			// The middle item holds the action buttons, built by a helper that opens and closes
			// its own section.
			AppendMultipleSelectionActionsAbstractWebForm(sb, settings);

			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());

			// The XMLItems variable sits in its own item ahead of the selected grid, as in the
			// plain-table form.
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

		// Writes the Remove then Add image buttons into a section of two items; unlike the plain
		// form, the event name travels in an "eventGX" property and the tooltip is set as both alt
		// and title.
		private void AppendMultipleSelectionActionsAbstractWebForm(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());

			Dictionary<string, object> properties = new Dictionary<string, object>();

			if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
			{
				properties.Add("alt", settings.RemoveImageTooltip);
				properties.Add("title", settings.RemoveImageTooltip);
			}

			// Added whether or not a tooltip exists, so the button always raises the event named
			// by the "Remove" method id.
			properties.Add("eventGX", GetEventNameFromId("Remove"));

			sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), properties));

			sb.Append(WebLayoutHelper.EndSectionItem());

			sb.Append(WebLayoutHelper.BeginSectionItem());

			// A new dictionary keeps the Remove button's alt, title and event out of the Add
			// button.
			properties = new Dictionary<string, object>();

			if (!string.IsNullOrEmpty(settings.AddImageToolTip))
			{
				properties.Add("alt", settings.AddImageToolTip);
				properties.Add("title", settings.AddImageToolTip);
			}

			properties.Add("eventGX", GetEventNameFromId("Add"));

			sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), properties));

			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
		}

		// Responsive selected grid: a responsive table whose first row holds the optional
		// check-all section and the simple grid, and whose optional second row holds the
		// attributes child.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> properties;

			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

			// Same check-all test as the grid, load and variable generators use, so the
			// SelectedCheckAll variable placed here exists only when GetVariables declares it.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginSectionItem());

				properties = new Dictionary<string, object>();
				properties["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, properties));
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.BeginSectionItem());
			}

			// gridProperties carries Sortable and, with drag-and-drop, AllowDrag/AllowDrop.
			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, gridProperties));

			properties = new Dictionary<string, object>();
			properties["ColumnClass"] = "LanviRaGridColumn";
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, properties));

			// Only key columns and columns marked to be shown in the selected grid are emitted;
			// every other column of the main grid is skipped.
			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (!variableNode.IsSelectedKey() && !variableNode.ShouldShowInSelectedGrid())
				{
					continue;
				}

				// A VariableNode starts from its own grid-variable properties; other grid variable
				// kinds start empty, and the four entries below are then forced on both.
				Dictionary<string, object> gridVariableProperties = new Dictionary<string, object>();
				if (variableNode is VariableNode)
				{
					gridVariableProperties = ((VariableNode)variableNode).GetPropertiesForGridVariable();
				}
				gridVariableProperties["ReturnOnClick"] = false;
				gridVariableProperties["ColReadOnly"] = true;
				// Converts the column's per-size visibility flags (extra small to large) into
				// responsive CSS classes joined by spaces.
				gridVariableProperties["ColumnClass"] = string.Join(" ", ((List<string>)WebLayoutHelper.GetResponsiveColumnClasses(false, false, variableNode.ShowInExtraSmall, variableNode.ShowInSmall, variableNode.ShowInMedium, variableNode.ShowInLarge)).ToArray());
				// Column visibility follows the variable's Visible flag, so a key-only column can
				// still be present but hidden.
				gridVariableProperties["ColVisible"] = variableNode.Visible;

				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(variableNode.SelectedVariableName, "Attribute_Grid", variableNode.Description, null, gridVariableProperties));
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// The attributes child gets a second row holding a nested responsive table; without
			// one the outer table has a single row.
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

		// Serves both the U_AddMultipleSelection and U_RemoveMultipleSelection subroutines; their
		// body is only a comment line, leaving them as places to add custom code that the Add,
		// Remove and drop events call.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");

			return sb.ToString();
		}

		// Writes the drop handler of the selected grid: restore the collection, skip the dropped
		// row if its key is already present, otherwise copy the dropped values into a new item and
		// add it, then reserialise.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			// Null here matches GetMethodParameters returning null, so without drag-and-drop the
			// drop event has neither body nor parameters.
			if (!AllowDragAndDrop)
			{
				return null;
			}

			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			// Restoring from XMLItems first is needed because the collection is only kept across
			// requests in its serialised form.
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("Do " + this.GetEventNameFromId("IsInCollection"));
			// InCollection is a variable owned by the root form, not this node, and is set by the
			// IsInCollection subroutine called on the line above.
			sb.AppendLine("If not &" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (variableNode.ShouldShowInSelectedGrid() || variableNode.IsSelectedKey())
				{
					sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + variableNode.InternalName + "= &" + variableNode.InternalName);
				}
			}
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			sb.AppendLine("EndIf");
			// Clears the main grid's ItemSelected flag after the drop, whether or not an item was
			// added.
			sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
			sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));

			// With the newer row selection the main grid also writes its remove-item subroutine
			// into this body.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				ChildGridNode.GenerateRemoveItemSubroutine(sb);
			}

			// With Smooth UX both grids are refreshed explicitly so the moved row shows up on each
			// side.
			if (hasSmoothUX)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		// LoadOtherColumns yields an empty body; the SelectedGridLoad body calls it once per row
		// before Load.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Writes the selected grid's Load event. When the reload flag is false, existing lines are
		// loaded again as they are; when it is true, one row is loaded per collection item. For a
		// collection of 2 items, LoadCount takes 1 and 2, loading two rows, and exits at 3; an
		// empty collection loads no rows.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
			}
			// The reload flag is set True by AppendInitializationCode, so the
			// rebuild-from-collection branch is the one taken after initialization.
			sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = False");
			sb.AppendLine("For Each line In " + this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendLine("Load");
			sb.AppendLine("EndFor");
			sb.AppendLine("Else");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			sb.AppendLine("Do While True");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");
			// The counter is incremented before the test and items are read by that counter, so
			// items are addressed from 1 up to Count.
			sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + this.GetVariableNameFromId("Items") + ".Count");
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}

			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
				{
					// Each key or shown column's selected-grid variable is filled from the item's
					// field of the same internal name; the SDT field names must therefore match,
					// as InternalValidateData checks.
					sb.AppendLine("&" + variableNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Items") + ".Item(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + variableNode.InternalName);
				}
			}
			// Called after the columns are filled and before Load, so custom code can set further
			// row variables for the current item.
			sb.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
			sb.AppendLine("Load");
			sb.AppendLine("EndDo");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Writes a lookup that sets the root's InCollection flag when an item in Items has the
		// same values as the main grid's current row on every key column. With keys Id and Code
		// the test reads "If &Id = &Item.Id and &Code = &Item.Code"; the loop exits at the first
		// match.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = False");
			sb.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
			// Compares against each key's effective variable name, i.e. the main grid's current
			// values, not the selected-grid copies used by the Remove body.
			IEnumerable<string> lines = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(v => "&" + v.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName);
			sb.AppendLine("If " + String.Join(" and ", lines.ToArray()));
			sb.AppendLine();
			sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = True");
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			return sb.ToString();
		}

		// Writes the Remove event: for each checked line of the selected grid, find the item whose
		// keys match that line and remove it from the collection, then uncheck, reserialise, run
		// the custom subroutine and refresh under Smooth UX.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			// Iterates the selected grid's lines; the inner loop and the lookup run only for lines
			// whose row checkbox is on.
			sb.AppendLine("For Each line in " + this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			sb.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
			// Matches on the selected-grid key variables, which is why key columns are always
			// emitted in the selected grid even when not shown.
			IEnumerable<string> lines = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(v => "&" + v.SelectedVariableName + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName);
			sb.AppendLine("If " + String.Join(" and ", lines.ToArray()));
			// LoadCount is reused here as the found item's position; it is reset to 0 before the
			// search so the generated check below treats 0 as no match.
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + this.GetVariableNameFromId("Items") + ".IndexOf(&" + this.GetVariableNameFromId("Item") + ")");
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			// Removal is skipped when no item matched, leaving the collection unchanged for that
			// line.
			sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Remove(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			// Clears the checkbox variable and then writes the reduced collection back, so the
			// next request restores the shortened list.
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			sb.AppendLine("Do " + this.GetEventNameFromId("U_RemoveMultipleSelection"));

			if (hasSmoothUX)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		// Writes the Add event: iterate the main grid's selected rows through its multirow
		// iterator, turn each into a new Item holding its key and shown columns, and append it to
		// Items. The row-selection mode decides both where the values are read from and how the
		// selection is cleared afterwards.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");

			// With the newer row selection the values come from each column's row-selection
			// variable, and scope code from the settings is written before the loop and
			// clear-selection code after it.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);

				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
				{
					// A column must also generate a row-selection variable to be copied in this
					// mode; key or shown columns without one are left unset on the new item.
					if ((variableNode.ShouldShowInSelectedGrid() || variableNode.IsSelectedKey()) && variableNode.GenerateRowSelectionVariable)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + variableNode.InternalName + " = &" + variableNode.GridRowSelectionVariableName);
					}
				}
				sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");

				BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Older mode: the same iterator loop, but values are read from each column's
				// effective variable and the main grid's ItemSelected flag is reset afterwards.
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
				{
					if (variableNode.ShouldShowInSelectedGrid() || variableNode.IsSelectedKey())
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + variableNode.InternalName + " = &" + variableNode.GetEffectiveVariableName());
					}
				}
				sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
			}

			// Serialised before the custom subroutine runs so that it sees the updated list in
			// XMLItems.
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));
			// Serialised again after the subroutine so any changes it made to Items are kept.
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");

			if (hasSmoothUX)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		// Writes the check-all click: every line's checkbox is set to the header box's value, and
		// only lines that differ are assigned. Returns null, so no body, when the newer check-all
		// is not used.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				// The comparison skips lines already in the desired state; the end result is the
				// same for every line.
				sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}

		// Writes the row checkbox click: the header box is set True, then turned False if any line
		// is unchecked, so it is on only when every line is checked. An empty grid therefore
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

		#region IMethodsGeneratorImplements

		// Only the drop event takes parameters, and only with drag-and-drop on; every other
		// method, and the drop event without drag-and-drop, gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!this.AllowDragAndDrop)
				return null;

			// The drop event gets one parameter per key or shown column of the selected grid, in
			// grid order. The body assigns from those same names, so the two lists must stay
			// consistent.
			if (method.InternalId == "SelectedGridDrop")
			{
				return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
			}

			return null;
		}


		// Returning false for every method means user-edited parameter lists are not kept.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		// Writes start-up code for the form: the optional deprecated header checkbox, restoring
		// Items from XMLItems, setting the reload flag read by the SelectedGridLoad body, and
		// hiding the XML variable on screen.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendDeprecatedSelectedGridCheckallCode(sb);

			sb.AppendLine();

			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");

			// This flag makes the generated Load take the branch that rebuilds rows from Items
			// rather than reloading the current lines.
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");

			// The XML variable must stay in the form to carry the list between requests, but it is
			// hidden.
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Only under the root's deprecated multirow logic: gives the row checkbox column a raw
		// HTML title holding a checkbox whose click calls checkallgrid with the column's variable
		// name.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				string name = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
				sb.AppendLine("&" + name + ".TitleFormat = 1");
				// TitleFormat is set to 1 on the line above so this title text is used as markup
				// instead of plain text.
				sb.AppendLine("&" + name + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + name + "'\" +  !');\" class=\"\" >'");
			}
		}

		// Declares this node's variables in the same order as the ids used by the generators. As
		// an iterator, nothing runs until enumeration, so the SDT check below throws only when the
		// caller starts reading.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// A null variables part gives an empty sequence rather than an error.
			if (varPart == null)
			{
				yield break;
			}

			// The referenced SDT is resolved against the variables part's model; a missing object
			// or a non-collection root stops generation with a designer exception.
			Jalnora.Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(varPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
			{
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
			}

			// Items is based on the whole collection SDT.
			Variable variable = new Variable(varPart);
			CommonHelpers.DefineVariableOnSDTOrBC(variable, sdt);
			yield return new FormVariable(variable, "Items");

			variable = new Variable(varPart);
			// Item is based on the SDT's item level, looked up by the SDT name plus "Item".
			CommonHelpers.DefineVariableOnSDTOrBCLevel(variable, sdt, sdt.Name + "Item");
			yield return new FormVariable(variable, "Item");

			variable = new Variable(varPart);
			variable.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(variable, "XMLItems");

			variable = new Variable(varPart);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "SelectedGrid_Reload");

			variable = new Variable(varPart);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

			variable = new Variable(varPart);
			variable.Type = eDBType.INT;
			yield return new FormVariable(variable, "SelectedGrid_LoadCount");

			// SelectedCheckAll is declared only with the newer check-all, the same condition under
			// which the form, Load and click bodies refer to it.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "SelectedCheckAll");
			}
		}

		// Collects designer errors. A missing grid returns at once; otherwise the collection, key
		// and shown-column checks all report, and the name check stops at the first key or shown
		// column with no matching SDT field.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			// Returns before anything else, since every later check reads the grid's variables.
			if (ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
				return isValid;
			}

			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

			// Reported against the SDT property, and checking continues, so later errors can
			// appear alongside this one.
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
				isValid = false;
			}

			// OR-accumulated across all columns: one key column and one shown column, which may be
			// the same column, satisfy both checks.
			bool hasKey = false;
			bool hasVisible = false;
			foreach (var variable in ChildGridNode.GridVariables)
			{
				hasKey |= variable.IsSelectedKey();
				hasVisible |= variable.ShouldShowInSelectedGrid();
			}

			if (!hasKey)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
				isValid = false;
			}

			if (!hasVisible)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
				isValid = false;
			}

			// Every key or shown column needs a top-level leaf item of the SDT with the same
			// effective variable name; nested levels are not searched and the comparison is
			// case-sensitive.
			foreach (var variable in ChildGridNode.GridVariables)
			{
				if (!(variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid()))
					continue;

				string name = variable.GetEffectiveVariableName();
				bool variableFound = false;
				foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
				{
					if (item.IsLeafItem && item is Jalnora.Genexus.Common.Parts.SDT.SDTItem && string.Equals(((Jalnora.Genexus.Common.Parts.SDT.SDTItem)item).Name, name))
					{
						variableFound = true;
						break;
					}
				}
				if (!variableFound)
				{
					output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, name), MessageLevel.Error, new FormDesignerPosition(this)));
					// Returns false on the first unmatched name, so only one such error is
					// reported per validation.
					return false;
				}
			}

			return isValid;
		}

		#region IGetRowsCells implementation
		// One row of three cell labels, in the same order as the three cells of GetWebForm.
		public string[][] GetRowsCells()
		{
			return new string[][] { new[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}
		#endregion

		// Fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
