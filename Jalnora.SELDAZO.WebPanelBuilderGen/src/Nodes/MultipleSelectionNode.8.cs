/*
 * Defines a designer node that pairs a source grid with a second grid of selected items, and
 * generates the web form markup, variables and event code that move rows between the two grids.
 * The selection is held in a collection variable (Items) typed on the node's SDT. That collection
 * is serialized to a long-text variable (XMLItems). Each generated handler (Add, Remove, Drop)
 * first rebuilds Items from XMLItems, changes it, and writes it back with ToXml. The selected
 * grid's Load handler rebuilds its rows from Items when the Reload flag is true. The columns that
 * take part are the child grid's variables that are selected keys or are marked to show in the
 * selected grid, and validation checks those names against the SDT's leaf items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids declared in these attributes are the ones the methods below pass to
	// GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId. The pattern string in
	// each attribute holds an {InternalName} placeholder. Renaming an id here without changing
	// every matching call breaks the lookup in the generators.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.MethodLevel, "GridContainer_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridSelectedItems", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.MethodLevel, "SelectedGrid_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableGridContainerMultipleSelection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.MethodLevel, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("AddItem", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.MethodLevel, "{InternalName}_Remove", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("MainMultipleSelectionResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.MethodLevel, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SelectedItemsResponsiveTableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.MethodLevel, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SelectedItemsResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.MethodLevel, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("MultipleSelectionActionsContainerResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.MethodLevel, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SelectedItemsMainTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.MethodLevel, "SelectedUItemsMainTable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RemoveItem", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.MethodLevel, "{InternalName}_Add", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedGrid_MultiRowItemSelected", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.MethodLevel, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedGrid_LoadCount", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.MethodLevel, "SelectedGridLoadCount_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedGrid_Reload", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.MethodLevel, "Reload_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("XMLItems", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.MethodLevel, "XMLItems_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedCheckAll", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.MethodLevel, "SelectedCheckAll_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Item", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.MethodLevel, "{InternalName}Item", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Items", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.MethodLevel, "{InternalName}Items", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SelectedGridDrop", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Handler, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.MethodLevel, "SelectedGrid_{InternalName}.Drop", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SelectedGridLoad", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Handler, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.MethodLevel, "SelectedGrid_{InternalName}.Load", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Remove", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Handler, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.MethodLevel, "'Remove({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Add", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Handler, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.MethodLevel, "'Add({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SelectedClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Handler, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.MethodLevel, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("CheckAll", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Handler, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.MethodLevel, "&SelectedCheckAll_{InternalName}.Click", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("IsInCollection", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Utility, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectLevel, "'IsInCollection({InternalName})'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LoadOtherColumns", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Utility, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectLevel, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("U_RemoveMultipleSelection", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Utility, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectLevel, "'U_RemoveMultipleSelection({InternalName})'", false)]
	public class MultipleSelectionNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// Collection SDT that types the Items and Item variables. GetVariables throws and
		// InternalValidateData reports an error when its root level is not a collection.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Offered only when the form is not generated for smart devices (see IsVisibleProperty).
		// When true, GetSelectedGrid wraps the selected grid in a section named Section_Scroll.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[DefaultValue(false)]
		[NodePropertyDefinition()]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Visible only while Scroll is true. An empty value adds no HEIGHT entry to the scroll
		// section's properties.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Visible only while Scroll is true. An empty value adds no WIDTH entry to the scroll
		// section's properties.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Read through BaseDesignerNode.GetClassType rather than GetPropertyValue. Its string form
		// becomes the class of the selected-items grid in both the classic and the responsive
		// generators.
		[DefaultValue("Grid_WorkWith")]
		[Description("Selected Grid Class")]
		[Category("Appearance")]
		[NodePropertyDefinition()]
		public ClassType Theme
		{
			get { return (ClassType)BaseDesignerNode.GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// Defaults to the designer settings' AddImage through GetDefaultValue. Its entity key
		// string is written as the image source of the Add button in both form generators.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// Defaults to the designer settings' RemoveImage through GetDefaultValue. Its entity key
		// string is the image source of the Remove button.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// When false, the selected grid gets neither AllowDrag nor AllowDrop,
		// GenerateSelectedGridDropMethod returns null and GetMethodParameters supplies no Drop
		// parameters. The default comes from the designer settings.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Shown only for smart device forms. Its default is the fixed layout parsed in
		// GetDefaultValue.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Decides visibility per property name. Scroll, Height and Width need a generator other
		// than smart devices, and ResponsiveSizes needs exactly smart devices, so the two groups
		// never show together. Any other name throws, so a new property given a visible resolver
		// needs its own case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Smartdevices;
				case "Height":
				case "Width":
					{
						// Height and Width read Scroll from the supplied property bag, so they
						// hide whenever that bag's Scroll is false, whatever the generator.
						if (!propertyBag.GetPropertyValue<bool>("Scroll"))
							return false;
						return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Smartdevices;
					}
				case "ResponsiveSizes":
					{
						return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Smartdevices;
					}
				default:
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		// Fetches the designer settings once per call. Three defaults are copied straight from the
		// settings, and ResponsiveSizes is parsed from a fixed JSON string. Any name without a
		// case throws instead of returning false, so every property with a default resolver must
		// be listed.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "AddImage":
					{
						value = settings.AddImage;
						return true;
					}
				case "RemoveImage":
					{
						value = settings.RemoveImage;
						return true;
					}
				case "AllowDragAndDrop":
					{
						value = settings.AllowDragAndDrop;
						return true;
					}
				case "ResponsiveSizes":
					// The JSON gives an sm scale with one row of two cells (width 50, then width 8
					// with offset 0) and an lg scale whose first cell is empty and whose second
					// cell is width 8 with offset 0.
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
			}
			// Reached only for names with no case, because every case returns true.
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Allows at most one grid child and at most one AttributesNode. Once any BaseGridNode
		// exists, none of the three grid kinds is offered again. Example: with a GridNode child
		// only AttributesNode is yielded, and with both children present nothing is yielded.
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

		// The three add-grid commands are offered only while the node has no children at all, so
		// adding an AttributesNode first hides them. CommandGenerateDataSDT appears as soon as a
		// grid child exists, whether or not other children exist.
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

		// Builds a new dictionary on each call, because GetSelectedGrid clears and refills the one
		// it receives. Sortable is always false. AllowDrag and AllowDrop are both added, and set
		// to true, only when AllowDragAndDrop is on.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> varProperties = new Dictionary<string, object>();
			varProperties.Add("Sortable", false);

			if (this.AllowDragAndDrop)
			{
				varProperties.Add("AllowDrag", true);
				varProperties.Add("AllowDrop", true);
			}

			return varProperties;
		}

		private BaseGridNode ChildGridNode
		{
			// This property returns the grid child, or null when there is none. Callers check with
			// GetChildByType before using it.
			get { return this.GetChildByType<BaseGridNode>(); }
		}

		// Writes the classic form as one table row of three cells, in the order given by
		// GetRowsCells: the child grid, the Remove and Add image buttons, then XMLItems with the
		// selected grid. Without a grid child it throws instead of returning partial markup.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
				sb.Append("<TR>");

				sb.Append("<TD valign=\"top\">");
				sb.Append(this.ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");

				//Action Buttons
				sb.Append("<TD>");
				{
					// The Remove tooltip is passed as the title argument. It is also added as an
					// alt attribute only when it is non-empty.
					Dictionary<string, object> imageProperties = new Dictionary<string, object>();
					WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
						imageProperties.Add("alt", settings.RemoveImageTooltip);

					sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, imageProperties));

					// A new dictionary is created so the Add image does not carry the Remove
					// image's alt value.
					imageProperties = new Dictionary<string, object>();
					if (!string.IsNullOrEmpty(settings.AddImageToolTip))
						imageProperties.Add("alt", settings.AddImageToolTip);

					sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, imageProperties));
				}
				sb.Append("</TD>");

				sb.Append("<TD valign=\"top\">");
				// XMLItems is placed on the form beside the selected grid.
				// AppendInitializationCode sets it invisible at run time.
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");

				sb.Append(WebForm.EndTable());
				return sb.ToString();
			}

			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Wraps the selected grid in a section, which scrolls when Scroll is set. When the child
		// grid uses the newer check-all, it places the grid inside a two-cell table whose first
		// cell holds the check-all box. It then appends the AttributesNode form in a nested
		// section.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();

			Dictionary<string, object> sectionProperties = new Dictionary<string, object>();

			string varSectionName = string.Empty;
			// Example: Scroll true, Width "300px" and Height empty give a Section_Scroll section
			// with only WIDTH=300px. Scroll false gives a section with an empty class name and no
			// size properties.
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
					sectionProperties.Add("WIDTH", this.Width);

				if (!string.IsNullOrEmpty(this.Height))
					sectionProperties.Add("HEIGHT", this.Height);

				varSectionName = "Section_Scroll";
			}

			sb.Append(WebForm.BeginSection("", varSectionName, sectionProperties));

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// The check-all table opened here is closed after EndGrid under the same condition.
			// Both checks must stay in step or the generated markup is unbalanced.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}

			sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.IfOdd, null, null, gridProperties));
			// The first column is the per-row selection checkbox. Remove, CheckAll and
			// SelectedClick read it line by line.
			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			// The dictionary is cleared and refilled so every column after the checkbox gets only
			// ColReadOnly, without the grid-level Sortable or drag flags.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);

			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
			{
				// Key variables are included even when not shown in the selected grid, because the
				// generated Remove handler compares the selected grid's key columns with each
				// stored Item. ShouldShowInSelectedGrid is passed along as a separate flag.
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					sb.Append(WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, varNode.ShouldShowInSelectedGrid(), null, gridProperties));
				}
			}

			sb.Append(WebForm.EndGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}

			// The attributes child is optional. When present, its classic form is placed in its
			// own section inside the outer one, below the selected grid.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

			// Closes the outer section opened by WebForm.BeginSection at the start of this method.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}

		// Responsive counterpart of GetWebForm. It builds an outer section with three items: the
		// child grid in its own container, the Add and Remove images, and a table holding XMLItems
		// and the selected grid. It checks for the grid child before building anything. The
		// nesting of Begin and End calls is mirrored by the indentation and must stay balanced.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() == null)
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));

			StringBuilder sb = new StringBuilder();
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// The outer section's class comes from the settings, while the inner containers below
			// use fixed class strings.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("GridContainer"), "K2BT_MultipleSelectionGridContainer"));
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
							sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
					// The action images sit in the middle item, between the source grid and the
					// selected items, as in the classic form.
					AppendMultipleSelectionActionsAbstractWebForm(sb, settings);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("SelectedItemsMainTable"), "K2BT_MultipleSelectionSelectedItems LanviRaTable_ComponentWithoutTitleContainer"));
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
							// XMLItems is written into the selected-items section before the
							// selected grid, matching the classic layout.
							sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
							sb.Append(this.GetAbstractSelectedGrid(webFormPart, settings));
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());

			return sb.ToString();
		}

		// Unlike the classic form, a tooltip is written both as alt and as title. The event name
		// goes into the parameter dictionary under eventGX instead of as an argument. Remove is
		// written before Add, in the same order as GetWebForm.
		private void AppendMultipleSelectionActionsAbstractWebForm(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
					Dictionary<string, object> imgParameters = new Dictionary<string, object>();
					if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
					{
						imgParameters.Add("alt", settings.RemoveImageTooltip);
						imgParameters.Add("title", settings.RemoveImageTooltip);
					}
					// eventGX is added even when no tooltip is set, so every image carries its
					// event name.
					imgParameters.Add("eventGX", this.GetEventNameFromId("Remove"));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), imgParameters));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
					// A new dictionary is created so the Add image does not carry the Remove
					// image's alt, title or eventGX.
					imgParameters = new Dictionary<string, object>();
					if (!string.IsNullOrEmpty(settings.AddImageToolTip))
					{
						imgParameters.Add("alt", settings.AddImageToolTip);
						imgParameters.Add("title", settings.AddImageToolTip);
					}
					imgParameters.Add("eventGX", this.GetEventNameFromId("Add"));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), imgParameters));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
		}

		// Builds a responsive table. Its first row holds the selected grid, optionally beside the
		// check-all box. An optional second row nests the AttributesNode form. The settings come
		// from the caller, and GetAbstractWebForm passes the object it already loaded.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();

			sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
					Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
					// labelPosition None gives the check-all checkbox no caption.
					checkAllProperties["labelPosition"] = "None";
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, gridProperties));

			Dictionary<string, object> checkBoxProperties = new Dictionary<string, object>();
			checkBoxProperties["ColumnClass"] = "LanviRaGridColumn";
			// The selection checkbox column uses the CheckBoxInGrid class and a fixed column
			// class. The other columns get responsive classes instead.
			sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, checkBoxProperties));

			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					// VariableNode columns start from that node's own grid-variable properties,
					// and other IGridVariableNode kinds start from an empty dictionary. The four
					// keys set below then override whatever was there.
					Dictionary<string, object> varProperties = new Dictionary<string, object>();
					if (varNode is VariableNode)
						varProperties = (varNode as VariableNode).GetPropertiesForGridVariable();

					varProperties["ReturnOnClick"] = false;
					varProperties["ColReadOnly"] = true;
					// The responsive class names returned by the helper are joined with single
					// spaces into one ColumnClass value. The two leading false arguments are
					// passed unchanged for every column.
					varProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
					// ColVisible follows the variable's Visible flag, so a key column can be
					// present for matching yet hidden.
					varProperties["ColVisible"] = varNode.Visible;

					sb.Append(WebLayout.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, null, varProperties));
				}
			}

			// Closes the selected grid. When the check-all wrapper was opened above, its item and
			// section are closed next.
			sb.Append(WebLayout.EndSimpleGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			// The attributes child gets a second row holding a nested responsive table. Without
			// that child, the outer table has only the grid row.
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

		// One static implementer serves both user hook subroutines. It emits only a comment line
		// for the developer to replace. Add and Drop call U_AddMultipleSelection, and Remove calls
		// U_RemoveMultipleSelection, after Items has been changed.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Builds the Drop handler body. It reloads Items from XMLItems and runs IsInCollection.
		// Only when the dropped row is not already present does it build a new Item from the
		// handler parameters, add it and re-serialize. The source grid's ItemSelected is then
		// cleared and the add hook runs whether or not a row was added. Returns null when drag and
		// drop is off, like GetMethodParameters.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (!this.AllowDragAndDrop)
				return null;

			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

			// Must come before the IsInCollection call, which loops over Items.
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");

			// IsInCollection sets the root form's InCollection variable, which the next generated
			// line tests.
			sb.AppendLine("Do " + this.GetEventNameFromId("IsInCollection"));

			sb.AppendLine("If not &" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));

				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
				{
					if (!varNode.ShouldShowInSelectedGrid() && !varNode.IsSelectedKey())
						continue;

					// The item is filled from the handler parameters named after each variable's
					// internal name. GetMethodParameters supplies these for key variables and
					// variables shown in the selected grid.
					sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + "= &" + varNode.InternalName);
				}

				// Items is serialized back to XMLItems inside the If, so nothing is rewritten when
				// the row was already present.
				sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");

				sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			sb.AppendLine("EndIf");

			// Clears the source grid's ItemSelected variable after the drop, whether or not a row
			// was added.
			sb.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");

			sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));

			// With the newer row selection, the child grid appends further code here through
			// GenerateRemoveItemSubroutine.
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
				this.ChildGridNode.GenerateRemoveItemSubroutine(sb);

			// With smooth UX, both grids are refreshed explicitly at the end of the handler, after
			// the user hook has run.
			if (hasSmoothUX)
			{
				sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		// Emits an empty body for the LoadOtherColumns hook. The selected grid's Load loop calls
		// this hook just before each rebuilt row is loaded.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Generates the selected grid's Load handler, whose mode is chosen at run time by
		// SelectedGrid_Reload. When it is False, the grid's existing lines are loaded as they are.
		// When it is True, the grid is rebuilt from Items, with SelectedGrid_LoadCount as a
		// 1-based counter. Example: with 3 Items, the counter goes 1, 2, 3 and loads one line
		// each, then reaches 4, exceeds Count and exits. With 0 Items, the first increment already
		// exits, giving an empty grid.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();

			// The check-all box starts False on each load. SelectedClick recomputes it when a row
			// checkbox is clicked.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
			}

			sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = False");
				sb.AppendLine("For Each line In " + this.GetControlNameFromId("GridSelectedItems"));
					sb.AppendLine("Load");
				sb.AppendLine("EndFor");
			sb.AppendLine("Else");
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");

				sb.AppendLine("Do While True");
					sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");
					sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + this.GetVariableNameFromId("Items") + ".Count");
						sb.AppendLine("exit");
					sb.AppendLine("EndIf");

					if (this.ChildGridNode.ShouldGenerateNewCheckAll())
					{
						// Each rebuilt row starts unchecked when the newer check-all is used.
						sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
					}

					foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
					{
						if (!varNode.IsSelectedKey() && !varNode.ShouldShowInSelectedGrid())
							continue;

						// Copies the Item field named by the variable's InternalName into that
						// column's SelectedVariableName. Add and Drop fill Items under the same
						// field names.
						sb.AppendLine("&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Items") + ".Item(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + varNode.InternalName);
					}

					sb.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
					sb.AppendLine("Load");
				sb.AppendLine("EndDo");
			sb.AppendLine("EndIf");

			return sb.ToString();
		}

		// Emits a loop that sets InCollection to True and exits at the first Item whose key fields
		// all equal the current key variables. Example: one key whose effective variable is
		// CustomerId and whose internal name is Id produces a condition comparing &CustomerId with
		// the Id field of the Item variable.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();

			// InCollection is a variable of the root form. It is reset first because the loop only
			// ever sets it to True.
			sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = False");
			sb.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
				// The key conditions are joined with "and", so a match needs every key equal.
				// InternalValidateData reports an error when there is no key variable.
				sb.AppendLine("If " + string.Join(" and ", this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(GetIsInCollectionCondition).ToArray()));
				sb.AppendLine();
					sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = True");
					sb.AppendLine("exit");
				sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			return sb.ToString();
		}

		// Builds the Remove handler. For each checked line of the selected grid, it searches Items
		// for the entry whose key fields equal that line's key columns (GetSelectedItemCondition)
		// and stores its IndexOf position in SelectedGrid_LoadCount. It removes that entry only
		// when the position is not 0. Items is then serialized, the remove hook runs, and with
		// smooth UX both grids are refreshed.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");

			sb.AppendLine("For Each line in " + this.GetControlNameFromId("GridSelectedItems"));
				sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
					// SelectedGrid_LoadCount is reused here as a scratch index. It is reset to 0
					// for every checked line so a line with no matching Item removes nothing.
					sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
					sb.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
						sb.AppendLine("If " + string.Join(" and ", this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(GetSelectedItemCondition).ToArray()));
							sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + this.GetVariableNameFromId("Items") + ".IndexOf(&" + this.GetVariableNameFromId("Item") + ")");
							sb.AppendLine("exit");
						sb.AppendLine("EndIf");
					sb.AppendLine("EndFor");
					sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
						sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Remove(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
					sb.AppendLine("EndIf");
				sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			// After the loop the selection checkbox variable is set to false.
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");

			// Writing Items back to XMLItems is how the removal reaches the next event and the
			// next rebuild in the Load handler.
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");

			sb.AppendLine("Do " + this.GetEventNameFromId("U_RemoveMultipleSelection"));

			if (hasSmoothUX)
			{
				sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		// Builds the Add handler. It walks the rows chosen in the child grid with its multirow
		// iterator: ResetMultirowIterator, then GetNextMultirowItem until MultiRowHasNext is
		// false. It appends one Item per row. With the newer row selection, values come from each
		// variable's row-selection variable, and the scope and clear code come from
		// BaseStandaloneAction using the settings' AddActionRowSelectionScope. Otherwise values
		// come from the effective variable names and ItemSelected is cleared.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");

			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// Emits the scope code for the configured AddActionRowSelectionScope before the
				// iterator is reset.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);

				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));

				sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
					sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

					foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
					{
						if (!varNode.ShouldShowInSelectedGrid() && !varNode.IsSelectedKey())
							continue;
						// Variables without a row-selection variable are skipped, so their Item
						// fields keep the values set by new().
						if (!varNode.GenerateRowSelectionVariable)
							continue;
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GridRowSelectionVariableName);
					}
					sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");

					sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");

				// Emits the clear code for the same scope after all chosen rows have been copied
				// into Items.
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));

				sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
					sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

					foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
					{
						if (!varNode.ShouldShowInSelectedGrid() && !varNode.IsSelectedKey())
							continue;
						// In this branch every key or shown variable is copied, using its
						// effective variable name as the source.
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GetEffectiveVariableName());
					}
					sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");

					sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");

				sb.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
			}

			// XMLItems is serialized before the user hook and again after it, so changes the hook
			// makes to Items are kept as well.
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");

			sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));

			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");

			if (hasSmoothUX)
			{
				sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		// Copies the check-all box to every line of the selected grid, assigning only where the
		// value differs. Returns null when the child grid does not use the newer check-all. In
		// that case GetVariables declares no SelectedCheckAll variable either.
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
			return null;
		}

		// Recomputes the check-all box after a row click. It starts True and becomes False as soon
		// as any line is unchecked, so it ends True only when all lines are checked. With an empty
		// grid the loop never runs and it stays True.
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
			return null;
		}

		// Supplies parameters only for the Drop handler, and only when drag and drop is on. Every
		// other method, and every method when drag and drop is off, gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!AllowDragAndDrop)
				return null;
			if (method.InternalId == "SelectedGridDrop")
			{
				// The Drop handler takes one parameter per key variable or variable shown in the
				// selected grid, for example "&Code, &Name".
				return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
			}
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Adds start-up code in a fixed order. First the deprecated check-all title, if any. Then
		// Items loaded from XMLItems and Reload set True, so the selected grid's Load handler
		// rebuilds its rows from Items. Last, XMLItems is made invisible.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendDeprecatedSelectedGridCheckallCode(sb);

			sb.AppendLine();

			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Used only for forms that still generate the deprecated multirow logic. It sets the
		// checkbox column's TitleFormat to 1 and its Title to a string holding an HTML checkbox
		// input whose onClick calls checkallgrid with the column's variable name.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				// gridName holds the selection checkbox variable's name. It is used both as the
				// target of the assignments and inside the onClick call.
				string gridName = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");

				sb.AppendLine("&" + gridName + ".TitleFormat = 1");

				sb.AppendLine(string.Concat(new string[]{"&", gridName, ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'", gridName, "'\" +  !');\" class=\"\" >'"}));
			}
		}

		// Declares the node's variables. Items is typed on the collection SDT, and Item on its
		// item level. XMLItems is long text. There are two booleans and an integer counter.
		// SelectedCheckAll is added only with the newer check-all. A null parts object yields
		// nothing, while a missing or non-collection SDT throws on first enumeration.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (varPart == null)
				yield break;

			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);

			{
				Variable var = new Variable(varPart);
				CommonHelpers.DefineVariableOnSDTOrBC(var, sdt);
				yield return new FormVariable(var, "Items");
			}

			{
				Variable var = new Variable(varPart);
				// The item level is looked up by the SDT name followed by "Item", for example
				// "ProductsItem" for an SDT named Products.
				CommonHelpers.DefineVariableOnSDTOrBCLevel(var, sdt, sdt.Name + "Item");
				yield return new FormVariable(var, "Item");
			}

			{
				Variable var = new Variable(varPart);
				// Long text, because it holds the whole Items collection serialized with ToXml.
				var.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(var, "XMLItems");
			}

			{
				Variable var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "SelectedGrid_Reload");
			}

			{
				Variable var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "SelectedGrid_MultiRowItemSelected");
			}

			{
				Variable var = new Variable(varPart);
				var.Type = eDBType.INT;
				// Integer used by the Load handler as a row counter and by the Remove handler as a
				// found index.
				yield return new FormVariable(var, "SelectedGrid_LoadCount");
			}

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				Variable var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "SelectedCheckAll");
			}
		}

		// Describes the classic layout built by GetWebForm as one row of three cell captions, in
		// the same order the cells are written.
		public string[][] GetRowsCells()
		{
			string[][] rows =
			{
				new string[] {"Original Grid",  "Selector Buttons", "Selected Grid"}
			};

			return rows;
		}

		// Checks, in order: that a grid child exists, stopping at once if not; that the SDT root
		// is a collection; that there is at least one key variable and at least one shown
		// variable; and that every key or shown variable's effective name matches a leaf item of
		// the SDT root. The first name mismatch returns false immediately, so later mismatches are
		// not reported in the same pass. The earlier failures accumulate.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;
			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				isValid = false;
			}

			bool hasSelectedKey = false;
			bool hasShowInSelectedGridVariable = false;

			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
			{
				// The |= keeps each flag true once any variable has set it, so a single key or a
				// single shown variable is enough.
				hasSelectedKey |= varNode.IsSelectedKey();
				hasShowInSelectedGridVariable |= varNode.ShouldShowInSelectedGrid();
			}

			if (!hasSelectedKey)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				isValid = false;
			}

			if (!hasShowInSelectedGridVariable)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				isValid = false;
			}

			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					// Compared with string.Equals against each item name, an ordinal,
					// case-sensitive match.
					string varName = varNode.GetEffectiveVariableName();
					bool varExists = false;

					foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
					{
						// Only leaf items directly under the SDT root are searched. Items inside
						// nested levels do not count as a match.
						if (!item.IsLeafItem)
							continue;

						SDTItem sdtItem = item as SDTItem;
						if (sdtItem != null && string.Equals(sdtItem.Name, varName))
						{
							varExists = true;
							break;
						}
					}

					if (!varExists)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, varName), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				}
			}

			return isValid;
		}

		public override int GetHelpPageId()
		{
			return 19930;
		}

		// Builds one IsInCollection condition: the key's effective variable must equal the Item
		// field with the key's internal name. Example: when both names are Code, this gives "&Code
		// = &" followed by the Item variable name and ".Code".
		private string GetIsInCollectionCondition(IGridVariableNode varNode)
		{
			return string.Concat(new string[]{"&", varNode.GetEffectiveVariableName(), " = &", this.GetVariableNameFromId("Item"), ".", varNode.InternalName});
		}

		// Same shape as GetIsInCollectionCondition, but it reads the selected grid's column
		// variable. Remove therefore matches on the checked line's values rather than on the
		// source grid's.
		private string GetSelectedItemCondition(IGridVariableNode varNode)
		{
			return string.Concat(new string[]{"&", varNode.SelectedVariableName, " = &", this.GetVariableNameFromId("Item"), ".", varNode.InternalName});
		}
	}
}
