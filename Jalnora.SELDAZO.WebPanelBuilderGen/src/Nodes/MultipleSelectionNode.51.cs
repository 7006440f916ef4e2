/*
 * Defines a form-designer node that sets a source grid beside a second grid of selected items,
 * with Remove and Add image buttons between them, and produces both the web form markup and the
 * event code for that layout. The class attributes declare method, control and variable ids with
 * {InternalName} name templates. The Generate* methods, bound to those ids by
 * BaseDesignerNodeMethodImplementer, emit the event and subroutine bodies. The selection lives in
 * the collection variable Items: the generated Add, Remove and Drop events rebuild it from the
 * character variable XMLItems and write it back there afterwards. Initialization code sets the
 * reload flag so the selected grid's Load event fills its rows from Items. Nearly every generator
 * dereferences ChildGridNode without a check, so a grid child is expected; the web form builders
 * throw without one and validation warns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Utils.Image;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common.DesignerPositions;
using Artech.Genexus.Common.Parts.SDT;
using System.ComponentModel;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids in the first argument are the same strings this class passes to
	// GetVariableNameFromId, GetControlNameFromId, GetEventNameFromId and
	// BaseDesignerNodeMethodImplementer, and each name template embeds {InternalName}.
	// InCollection, ItemSelected, Grid and the multirow ids used below are not declared here: they
	// are looked up on the root form or on the child grid.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[MethodDef("SelectedClick", MethodType_Enum.Regular, MethodVisibilityType_Enum.InternalOnlyVisible, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Image, ControlVisibilityType_Enum.InternalOnlyVisible, "SelectedGrid_{InternalName}", false)]
	[MethodDef("IsInCollection", MethodType_Enum.Function, MethodVisibilityType_Enum.InternalOnlyVisible, "'IsInCollection({InternalName})'", false)]
	[ControlDef("RemoveItem", ControlType_Enum.Image, ControlVisibilityType_Enum.InternalOnlyVisible, "{InternalName}_Add", true)]
	[ControlDef("AddItem", ControlType_Enum.Image, ControlVisibilityType_Enum.InternalOnlyVisible, "{InternalName}_Remove", true)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Regular, MethodVisibilityType_Enum.InternalOnlyVisible, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "'U_AddMultipleSelection({InternalName})'", false)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Regular, MethodVisibilityType_Enum.InternalOnlyVisible, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("Add", MethodType_Enum.Regular, MethodVisibilityType_Enum.InternalOnlyVisible, "'Add({InternalName})'", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalOnlyVisible, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[MethodDef("CheckAll", MethodType_Enum.Regular, MethodVisibilityType_Enum.InternalOnlyVisible, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("Remove", MethodType_Enum.Regular, MethodVisibilityType_Enum.InternalOnlyVisible, "'Remove({InternalName})'", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalOnlyVisible, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalOnlyVisible, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalOnlyVisible, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalOnlyVisible, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalOnlyVisible, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.InternalOnlyVisible, "Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.InternalOnlyVisible, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.InternalOnlyVisible, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.InternalOnlyVisible, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.InternalOnlyVisible, "{InternalName}Item", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.InternalOnlyVisible, "{InternalName}Items", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.InternalOnlyVisible, "XMLItems_{InternalName}", false)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// Must resolve to an SDT whose root is a collection; GetVariables throws and
		// InternalValidateData warns otherwise. Its root leaf items must be named like the
		// effective names of the grid variables that are keys or shown in the selected grid.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Offered only when the root form is not generated with SmoothUX. When true,
		// GetSelectedGrid wraps the classic selected grid in a Section_Scroll section that takes
		// Width and Height.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Visible only while Scroll is on and the form is not SmoothUX; an empty value adds no
		// HEIGHT entry to the section.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Same visibility rule as Height; an empty value adds no WIDTH entry.
		[Category("Appearance")]
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Class of the selected grid in both the classic and responsive markup, read back through
		// GetClassType rather than GetPropertyValue.
		[DefaultValue("Grid_WorkWith")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// Defaults to the AddImage of the designer settings through GetDefaultValue; both web form
		// builders read its EntityKey as the image source.
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// Defaults to the RemoveImage of the designer settings; used like AddImage for the Remove
		// button.
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// Adds AllowDrag and AllowDrop to the selected grid and gates both the SelectedGridDrop
		// body and its parameter list; with it off, both return null. The default comes from the
		// designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Used only by GetAbstractWebForm for the outer responsive table and visible only under
		// SmoothUX; its default is a fixed JSON layout parsed in GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Answers visibility for the properties that carry BaseDesignerNodeVisibleResolver. Any
		// name outside the four cases throws, naming the property and this node's path.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					// The classic scroll section applies only when the form is not SmoothUX.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;
				case "Height":
				case "Width":
					// Scroll is read from the property bag being edited rather than from this
					// node, so Height and Width follow the value held in that bag.
					return propertyBag.GetPropertyValue<bool>("Scroll") && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;
				case "ResponsiveSizes":
					// The responsive layout sizes are the mirror case, shown only under SmoothUX.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmoothUX;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		// Supplies defaults for the properties marked with BaseDesignerNodeDefaultValueResolver.
		// Image and drag-and-drop defaults copy the WebPanelDesignerSettings of the form part.
		// Each handled name returns true; an unhandled name throws instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			switch (propertyName)
			{
				case "AddImage":
					value = settings.AddImage;
					return true;

				case "RemoveImage":
					value = settings.RemoveImage;
					return true;

				case "AllowDragAndDrop":
					value = settings.AllowDragAndDrop;
					return true;

				case "ResponsiveSizes":
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					// The JSON gives one row of two cells for the sm and lg scales. For sm the
					// first cell has width 50 and the second width 8; for lg the first cell has no
					// width set.
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Grid types are offered only while no BaseGridNode child exists, and AttributesNode only
		// while none exists. The designer therefore offers at most one of each, which
		// ChildGridNode and the attributes lookups rely on.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.GetChildByType<BaseGridNode>() == null)
			{
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}
			if (this.GetChildByType<AttributesNode>() == null)
			{
				yield return typeof(AttributesNode);
			}
		}

		// The three add-grid commands appear only on a node with no children of any kind. Once a
		// grid child exists, only the command that generates a data SDT is offered.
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

		// Builds a fresh dictionary on each call, because GetSelectedGrid clears and reuses the
		// one it gets back. Sorting is always off; the drag and drop flags are added only when
		// AllowDragAndDrop is true.
		Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

			props.Add("Sortable", false);

			if (this.AllowDragAndDrop)
			{
				props.Add("AllowDrag", true);
				props.Add("AllowDrop", true);
			}
			return props;
		}

		BaseGridNode ChildGridNode
		{
			// The grid child is looked up by type, and the result is null when there is no grid
			// child.
			get { return this.GetChildByType<BaseGridNode>(); }
		}

		// Classic markup: one table row with three cells, matching the headers in GetRowsCells.
		// The cells hold the child grid, the Remove and Add images, and the XMLItems variable
		// followed by the selected grid. Throws when there is no grid child.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebForm.BeginTable(InternalName, string.Empty));
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");
				sb.Append("<TD>");

				Dictionary<string, object> properties = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// alt is added only for a non-empty tooltip; the tooltip is still passed as its
				// own argument in every case.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
					properties.Add("alt", settings.RemoveImageTooltip);
				sb.Append(WebForm.Image(string.Format("{0}_Remove", InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));

				// A new dictionary keeps the Remove image's alt from carrying over to the Add
				// image.
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
					properties.Add("alt", settings.AddImageToolTip);
				sb.Append(WebForm.Image(string.Format("{0}_Add", InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
				sb.Append("</TD>");
				sb.Append("<TD valign=\"top\">");
				// XMLItems is placed on the form as the variable that holds the serialized
				// selection for the generated events; AppendInitializationCode hides it at start.
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
				return sb.ToString();
			}
			throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds the classic selected grid in this order: an optional scroll section, an optional
		// check-all table around the grid, the grid itself, and the AttributesNode markup in its
		// own section.
		string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			var gridProperties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionProperties = new Dictionary<string, object>();

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			string sectionClass = string.Empty;
			// With Scroll off, the section gets no class and no size, even if Width or Height hold
			// values.
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
					sectionProperties.Add("WIDTH", this.Width);
				if (!string.IsNullOrEmpty(this.Height))
					sectionProperties.Add("HEIGHT", this.Height);
				sectionClass = "Section_Scroll";
			}
			sb.Append(WebForm.BeginSection("", sectionClass, sectionProperties));

			// With the child grid's new check-all, a table places SelectedCheckAll in a cell to
			// the left of the grid. The close further down uses the same test, so the two must
			// stay in step or the markup is left unbalanced.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}

			// The first column is the per-row checkbox MultiRowItemSelected, which the Remove,
			// CheckAll and SelectedClick events read.
			sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.RowAndGrid, null, null, gridProperties));
			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// The same dictionary is reused for the columns after the grid opening has been
			// appended with the sort and drag flags; from here on it holds only ColReadOnly.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);
			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				// Keys are always emitted because Remove matches lines on them. The visibility
				// argument is ShouldShowInSelectedGrid, so a key that is not meant to be shown
				// becomes a hidden column.
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					sb.Append(WebForm.GridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, variable.ShouldShowInSelectedGrid(), null, gridProperties));
				}
			}
			sb.Append(WebForm.EndGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}

			// The attributes child is optional; when present, its markup goes in a nested section
			// under the grid.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}

			// Closes the section opened by WebForm.BeginSection at the top of this method.
			sb.Append(WebFormHelper.EndSection());

			return sb.ToString();
		}

		// Responsive counterpart of GetWebForm. A responsive table sized by ResponsiveSizes holds
		// one row with three cells: the child grid, a nested table with Remove above Add, and a
		// table with XMLItems and the selected grid. Throws without a grid child.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

				sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());

				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));

				sb.Append(WebLayoutHelper.BeginTableRow());

				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}
				// eventGX binds the image click to the generated Remove event name, and it is set
				// whether or not a tooltip exists.
				properties.Add("eventGX", this.GetEventNameFromId("Remove"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());


				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
				}
				// Same binding for the Add event, which GenerateAddMethod implements.
				properties.Add("eventGX", this.GetEventNameFromId("Add"));

				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), properties));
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
				sb.Append(this.GetAbstractSelectedGrid(webFormPart, settings));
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

		// Responsive selected grid: a container table whose first row holds the optional check-all
		// table and the simple grid, and whose optional second row holds the AttributesNode
		// markup.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			var gridProperties = GetPropertiesForSelectedGrid();

			sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			// As in the classic form, this open and the close after EndSimpleGrid use the same
			// test so the tables stay balanced.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> layoutProperties = new Dictionary<string, object>();
				layoutProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, layoutProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			sb.Append(WebLayout.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, gridProperties));

			Dictionary<string, object> checkAllLayoutProperties = new Dictionary<string, object>();
			checkAllLayoutProperties["ColumnClass"] = "LanviRaGridColumn";
			// The row checkbox column comes first, matching the classic grid.
			sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, checkAllLayoutProperties));

			Dictionary<string, object> variableProperties;
			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					variableProperties = new Dictionary<string, object>();
					// A VariableNode starts from its own grid column properties. The four keys set
					// below then override whatever it supplied, so selected columns are always
					// read-only and never return on click.
					if (variable is VariableNode)
					{
						variableProperties = (variable as VariableNode).GetPropertiesForGridVariable();
					}
					variableProperties["ReturnOnClick"] = false;
					variableProperties["ColReadOnly"] = true;
					// The source variable's show flags for the extra-small, small, medium and
					// large sizes are turned into column classes joined by spaces.
					variableProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, variable.ShowInExtraSmall, variable.ShowInSmall, variable.ShowInMedium, variable.ShowInLarge).ToArray());
					// Column visibility here follows Visible, whereas the classic form uses
					// ShouldShowInSelectedGrid.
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

			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				sb.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			sb.Append(WebLayoutHelper.EndResponsiveTable());
			return sb.ToString();
		}
		// Shared body of U_AddMultipleSelection and U_RemoveMultipleSelection: a single comment
		// line, so custom code can be added there. Add and Drop call U_AddMultipleSelection and
		// Remove calls U_RemoveMultipleSelection after Items has changed.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Drop handler for the selected grid. The dragged row's values arrive as parameters named
		// after each variable's InternalName, as listed by GetMethodParameters. They are added to
		// Items only when IsInCollection finds no element with the same key, and the collection is
		// then written back to XMLItems.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (!this.AllowDragAndDrop)
			{
				return null;
			}

			bool smoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
			// InCollection is a variable of the root form, set by the IsInCollection subroutine
			// that the line above runs.
			sb.AppendFormat("If not &{0}\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));

			sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					// Reads from &InternalName, the drop parameter, not from the grid variable.
					// For a node named Sel and a variable CustomerId, this emits
					// "&SelItem.CustomerId= &CustomerId".
					sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), variable.InternalName);
				}
			}
			sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendLine("EndIf");
			// The child grid's ItemSelected flag is cleared after every drop, whether or not an
			// item was added.
			sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));

			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));

			// With the new row selection, the child grid appends its own code through
			// GenerateRemoveItemSubroutine.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				ChildGridNode.GenerateRemoveItemSubroutine(sb);
			}
			// Under SmoothUX both grids are refreshed explicitly at the end of the event.
			if (smoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();
		}
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// The header check-all starts cleared on each load.
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
			}

			sb.AppendFormat("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload"));
			sb.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.Append("\r\n\t\tLoad");
			sb.Append("\r\n\tEndFor");
			sb.Append("\r\nElse");
			// LoadCount is a 1-based index: it is incremented before use and the loop exits once
			// it exceeds Count. With 2 items, rows 1 and 2 load and the value 3 ends the loop; an
			// empty collection loads nothing.
			sb.AppendFormat("\r\n\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\tDo While True");
			sb.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\texit");
			sb.AppendLine("\r\n\t\tEndIf");

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// With the new check-all, each loaded row's checkbox starts unchecked.
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}

			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", variable.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), variable.InternalName);
				}
			}
			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");
			return sb.ToString();
		}
		// Searches Items for an element whose key fields all equal the current values of the key
		// variables, read by effective name. On the first match it sets the root form's
		// InCollection to True and leaves the loop. For node Sel and keys A and B (same effective
		// and internal names), the condition is "&A = &SelItem.A And &B = &SelItem.B".
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0} = False\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\tIf ");
			List<string> conditions = new List<string>();
			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey())
				{
					conditions.Add(string.Format("&{0} = &{1}.{2}", variable.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), variable.InternalName));
				}
			}
			sb.AppendLine(string.Join(" And ", conditions.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");
			return sb.ToString();
		}


		// Remove event. For each selected-grid line whose checkbox is set, it finds the matching
		// Items element by key fields, holds its IndexOf position in LoadCount and removes it.
		// Items is rebuilt from XMLItems first and written back afterwards, then the user
		// subroutine runs.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool smoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// LoadCount is reset for each line, so a line with no match keeps 0 and removes
			// nothing instead of reusing an index found for an earlier line.
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");
			List<string> conditions = new List<string>();
			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey())
				{
					// The left side here is SelectedVariableName, the value in the selected-grid
					// line, whereas IsInCollection compares the source variables.
					conditions.Add(string.Format("&{0} = &{1}.{2}", variable.SelectedVariableName, this.GetVariableNameFromId("Item"), variable.InternalName));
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
			sb.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));
			if (smoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();
		}

		// Add event. It walks the child grid's selected rows through the multirow iterator
		// (ResetMultirowIterator, then GetNextMultirowItem while MultiRowHasNext is True) and
		// appends one new Item per row to Items. IsInCollection is not consulted here, so adding a
		// row already present adds a second element with the same key.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool smoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			// With the new row selection, AddActionRowSelectionScope from the settings drives
			// extra scope code before the loop and the clearing of selections after it. Only
			// variables with GenerateRowSelectionVariable are copied, and their values come from
			// GridRowSelectionVariableName.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
				{
					if ((variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey()) && variable.GenerateRowSelectionVariable)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + variable.InternalName + " = &" + variable.GridRowSelectionVariableName);
					}
				}
				sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Without it, values are read from each variable's effective name, and the child
				// grid's ItemSelected flag is cleared after the loop.
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
				{
					if (variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey())
					{
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), variable.InternalName, variable.GetEffectiveVariableName());
					}
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.Append("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}
			// Items is serialized before U_AddMultipleSelection and again after it, so changes the
			// user subroutine makes to Items also reach XMLItems.
			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

			if (smoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();

		}

		// Check-all click: copies SelectedCheckAll into each line's checkbox that differs from it.
		// Returns null without the new check-all, where the title checkbox from
		// AppendSelectedGridCheckallCode covers this.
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

		// Row checkbox click: recomputes the header check-all. It starts True and any unchecked
		// line sets it False, so it ends True only when every line is checked, and an empty grid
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


		// Supplies parameters only for SelectedGridDrop, with names matching the &InternalName
		// reads in GenerateSelectedGridDropMethod. With drag and drop off, or for any other
		// method, it returns null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!this.AllowDragAndDrop)
			{
				return null;
			}
			if (method.InternalId == "SelectedGridDrop")
			{
				// Key variables and variables shown in the selected grid become drop parameters;
				// the order follows GridVariables.
				return string.Join(", ", from IGridVariableNode v in ChildGridNode.GridVariables where v.IsSelectedKey() || v.ShouldShowInSelectedGrid() select "&" + v.InternalName);
			}
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Start-up code, in a fixed order: the check-all title first, then Items rebuilt from
		// XMLItems, Reload set True so SelectedGridLoad fills from Items, and XMLItems hidden.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}
		// Only for the older check-all: the column title becomes HTML for a checkbox whose click
		// calls checkallgrid with the column variable name in quotes. The class placeholder is
		// filled with an empty string.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (!ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		// Declares the variables this node needs. It yields nothing when there is no variables
		// part, and throws if the SDT reference does not resolve to an SDT or its root is not a
		// collection.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts == null)
				yield break;

			SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;

			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

			Variable v = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(v, sdt);
			yield return new FormVariable(v, "Items");

			v = new Variable(varParts);
			// The level name is the SDT name plus "Item"; an SDT named Orders gives OrdersItem.
			CommonHelpers.DefineVariableOnSDTLevel(v, sdt, sdt.Name + "Item");
			yield return new FormVariable(v, "Item");

			v = new Variable(varParts);
			v.Type = eDBType.CHARACTER;
			yield return new FormVariable(v, "XMLItems");

			v = new Variable(varParts);
			v.Type = eDBType.BOOLEAN;
			yield return new FormVariable(v, "SelectedGrid_Reload");

			v = new Variable(varParts);
			v.Type = eDBType.BOOLEAN;
			yield return new FormVariable(v, "SelectedGrid_MultiRowItemSelected");

			v = new Variable(varParts);
			v.Type = eDBType.NUMERIC;
			yield return new FormVariable(v, "SelectedGrid_LoadCount");

			// SelectedCheckAll is declared only with the new check-all, the same condition under
			// which the generators read it.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				v = new Variable(varParts);
				v.Type = eDBType.BOOLEAN;
				yield return new FormVariable(v, "SelectedCheckAll");
			}
		}

		// Writes warnings to output. A missing grid, an unresolved SDT or the first unmatched grid
		// variable stops at once with false. A non-collection root, no key variable or no shown
		// variable sets false but checking goes on, so one call can report several of these.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;

			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Warning, new IPosition[] {
						new FormDesignerPosition(this),
				}));
				result = false;
				return result;
			}

			SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

			if (sdt == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Warning, new IPosition[] {
					new FormDesignerPosition(this, Messages.SDT),
				}));
				return false;
			}

			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Warning, new IPosition[] {
					new FormDesignerPosition(this, Messages.SDT),
				}));
				result = false;
			}

			bool grid_keyVars = false;
			bool grid_visibleVars = false;
			// Each flag becomes true if at least one grid variable has that trait.
			foreach (IGridVariableNode gridVar in this.ChildGridNode.GridVariables)
			{
				grid_keyVars |= gridVar.IsSelectedKey();
				grid_visibleVars |= gridVar.ShouldShowInSelectedGrid();
			}
			if (!grid_keyVars)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Warning, new IPosition[] {
					new FormDesignerPosition(ChildGridNode),
				}));
				result = false;
			}
			if (!grid_visibleVars)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Warning, new IPosition[] {
					new FormDesignerPosition(ChildGridNode),
				}));
				result = false;
			}

			foreach (IGridVariableNode gridVar in this.ChildGridNode.GridVariables)
			{
				if (gridVar.IsSelectedKey() || gridVar.ShouldShowInSelectedGrid())
				{
					string varName = gridVar.GetEffectiveVariableName();
					bool matched = false;
					// Only leaf items at the root level count, compared by exact ordinal name. A
					// grid variable CustomerId matches a root leaf CustomerId, but not customerId
					// or a field inside a nested level.
					foreach (Jalnora.Common.Helpers.Structure.IStructureItem sdtGrid in sdt.SDTStructure.Root.Items)
					{
						if (sdtGrid.IsLeafItem)
						{
							if (sdtGrid is Jalnora.Genexus.Common.Parts.SDT.SDTItem && string.Equals((sdtGrid as Jalnora.Genexus.Common.Parts.SDT.SDTItem).Name, varName))
							{
								matched = true;
								break;
							}
						}
					}
					if (!matched)
					{
						output.Add(new OutputError(String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, varName), MessageLevel.Warning, new IPosition[] {
							new FormDesignerPosition(this)
						}));

						return false;
					}
				}
			}
			return result;
		}

		// Headers for the three cells that GetWebForm lays out in its single row.
		public string[][] GetRowsCells()
		{
			return new string[1][] {
				new string[3] { "Original Grid", "Selector Buttons", "Selected Grid" }
			};
		}

		public override int GetHelpPageId()
		{
			return 19930;
		}

	}
}
