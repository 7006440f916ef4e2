/*
 * Defines a designer node that turns a child grid into a two-list picker. Rows chosen in the
 * source grid are copied into a selected grid by Add, or by Drop when drag and drop is on, and are
 * taken out again by Remove. The chosen rows live in an SDT collection variable. Each generated
 * event restores it from the XMLItems form variable with FromXml and writes it back with ToXml, so
 * the list survives between requests. Markup comes from GetWebForm or GetAbstractWebForm,
 * variables come from GetVariables, and event bodies come from the methods marked as implementers,
 * all keyed by the ids declared on the class.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties.HTMLSFL;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Types;
using LanviRa.Resources;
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
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Common.Location;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every variable, control and event id used below is declared here with a name template in
	// which {InternalName} is replaced. With an InternalName of Sel, the Items variable reads
	// SelItems and the Add event reads 'Add(Sel)'. The GetVariableNameFromId, GetControlNameFromId
	// and GetEventNameFromId calls throughout the class pass these ids, so renaming an id here
	// means changing every such lookup.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), ChildrenOrdered = false, InternalNameVisible = true)]

	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Internal, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Internal, "'U_AddMultipleSelection({InternalName})'", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Public, "{InternalName}Item", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.Public, "{InternalName}Items", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Public, "XMLItems_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Public, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Public, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Public, "Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Public, "SelectedGridLoadCount_{InternalName}", false)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "SelectedGrid_{InternalName}", false)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("AddItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_Add", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_Remove", true)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Remove({InternalName})'", true)]
	[MethodDef("IsInCollection", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Visible, "'IsInCollection({InternalName})'", false)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Internal, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Add({InternalName})'", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "SelectedGrid_{InternalName}.Drop", true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// Must resolve to an SDT object. GetVariables and InternalValidateData both require its
		// root to be a collection, whose leaf items must be named like the grid's key and shown
		// columns.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Used only by the table-based GetSelectedGrid, where true wraps the selected grid in a
		// Section_Scroll section. IsVisibleProperty hides it when the root form uses the
		// JalnoraModern generator.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// A measure placed as HEIGHT on the scroll section. An empty value adds nothing, and it is
		// shown only while Scroll is set and the generator is not JalnoraModern.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// A measure placed as WIDTH on the scroll section, under the same empty-value and
		// visibility rules as Height.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Class passed as the theme of the selected grid in both markup forms. The getter goes
		// through GetClassType rather than reading the property bag directly.
		[NodePropertyDefinition]
		[DefaultValue("Grid_WorkWith")]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// The Add image. Its default comes from the designer settings through GetDefaultValue, and
		// its EntityKey is written into both markup forms.
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// The Remove image, defaulted from settings like AddImage. Its EntityKey is likewise
		// written into both markup forms.
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// When true, the selected grid gets AllowDrag and AllowDrop, and the Drop event gets a
		// body and a parameter list. Otherwise GenerateSelectedGridDropMethod and
		// GetMethodParameters return null. The default is read from the designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Column sizing of the outer responsive table in GetAbstractWebForm. It is shown only
		// under JalnoraModern and is defaulted from the JSON in GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Scroll and ResponsiveSizes are complementary. Under JalnoraModern only
			// ResponsiveSizes shows; under any other generator Scroll shows, and Height and Width
			// follow it. Any other property name throws, so a new property carrying a visible
			// resolver needs a case here.
			switch (propertyName)
			{
				case "Height":
				case "Width":
					return propertyBag.GetPropertyValue<bool>("Scroll") && (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.JalnoraModern;
				case "Scroll":
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.JalnoraModern;
				case "ResponsiveSizes":
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.JalnoraModern;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Settings are read once per call and supply the image and drag-and-drop defaults.
			// Returning true tells the caller that value was set; unknown names throw instead of
			// returning false.
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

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
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					// The JSON has two scales, sm and lg, each with one row of two cells. The
					// second cell has width 8 and offset 0 in both; the first cell has width 50 at
					// sm and no width at lg. ResponsiveSizesConverter turns this text into the
					// default value.
					value = converter.ConvertFrom(@"[{""scale"":""sm"",""rows"":[[{""width"":50},{""width"":8,""offset"":0}]]},{""scale"":""lg"",""rows"":[[{},{""width"":8,""offset"":0}]]}]");
					break;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Grid types are offered only while no grid child exists, and AttributesNode only
			// while none exists. Through this list the node therefore gets at most one of each.
			if (this.GetChildByType<BaseGridNode>() == null)
			{
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}

			if (this.GetChildByType<AttributesNode>() == null)
				yield return typeof(AttributesNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The three grid-creation commands are offered only on an empty node. Once a grid
			// child exists, the command that generates the data SDT is offered.
			if (Children.Count == 0)
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
			}
			if (this.GetChildByType<BaseGridNode>() != null)
				yield return new CommandGenerateDataSDT();
		}

		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			// Grid-level properties for the selected grid. Sorting is always off, and drag and
			// drop are switched on together with AllowDragAndDrop. Each call builds a new
			// dictionary, so callers may clear or change it freely.
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Sortable", false);
			if (AllowDragAndDrop)
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}
			return properties;
		}

		private BaseGridNode ChildGridNode
		{
			// Only the first child is considered. The result is null when there are no children or
			// when the first child is not a BaseGridNode, and InternalValidateData reports an
			// error in that case.
			get { return Children.Count > 0 ? (Children[0] as BaseGridNode) : null; }
		}

		public string GetWebForm(WebFormPart webFormPart)
		{

			// Classic table layout: a single row of three cells in the order GetRowsCells names
			// them. They hold the source grid, the Remove and Add images, and the selected grid.
			// Without a grid child this throws instead of emitting partial markup.
			if ((this.GetChildByType<BaseGridNode>()) != null)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
				sb.Append("<TR>");

				sb.Append("<TD valign=\"top\">");
				sb.Append(ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");

				sb.Append("<TD>");
				Dictionary<string, object> properties;

				var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				properties = new Dictionary<string, object>();
				// The tooltip is passed to WebForm.Image and, only when non-empty, also added as
				// alt. An empty tooltip leaves the properties dictionary empty.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
					properties.Add("alt", settings.RemoveImageTooltip);
				sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
					properties.Add("alt", settings.AddImageToolTip);
				sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
				sb.Append("</TD>");

				sb.Append("<TD valign=\"top\">");
				// XMLItems is placed in the form so the serialized list travels with the page.
				// AppendInitializationCode hides it at run time.
				sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());

				return sb.ToString();
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			// Builds the selected-grid cell in this order: an optional scroll section, an optional
			// check-all table around the grid, the grid columns, and an optional attributes
			// section.
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> PropertiesForSelectedGrid = GetPropertiesForSelectedGrid();
			Dictionary<string, object> PropertiesForSection = new Dictionary<string, object>();
			string sectionClass = string.Empty;
			if (Scroll)
			{
				// Width and height are applied only when Scroll is on and each value is non-empty.
				// With Scroll off, the section gets no class and no size.
				if (!string.IsNullOrEmpty(this.Width))
					PropertiesForSection.Add("WIDTH", this.Width);
				if (!string.IsNullOrEmpty(this.Height))
					PropertiesForSection.Add("HEIGHT", this.Height);
				sectionClass = "Section_Scroll";
			}
			sb.Append(WebForm.BeginSection("", sectionClass, PropertiesForSection));

			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			// With the new check-all style, the grid sits in a one-row table whose first cell
			// holds the SelectedCheckAll header checkbox. The same test after EndGrid closes that
			// table, so the two checks must stay in step.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}

			sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), String.Empty, String.Empty, 0, BackColorStyle_Enum.Uniform, null, null, PropertiesForSelectedGrid));
			// The first column is the per-row checkbox that the generated Remove, CheckAll and
			// SelectedClick code reads.
			sb.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			// The dictionary is reused for column properties after being passed to BeginGrid. The
			// grid-level Sortable and AllowDrag/AllowDrop entries are cleared first, so each
			// column gets only ColReadOnly.
			PropertiesForSelectedGrid.Clear();
			PropertiesForSelectedGrid.Add("ColReadOnly", true);

			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				// A column is emitted when it is a selected key or is shown. Key columns are kept
				// even when not shown, because each row must carry the values Remove compares
				// against Items; the shown flag is passed along with the column.
				if (!node.IsSelectedKey() && !node.ShouldShowInSelectedGrid())
					continue;

				sb.Append(WebForm.GridVariable(node.SelectedVariableName, "Attribute_Grid", node.Description, node.ShouldShowInSelectedGrid(), null, PropertiesForSelectedGrid));
			}

			sb.Append(WebForm.EndGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}

			// Fields from an AttributesNode child go below the grid in their own section, still
			// inside the outer section closed next.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}

			sb.Append(WebFormHelper.EndSection());

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Responsive layout: a single row of three cells inside a table sized by
			// ResponsiveSizes. The cells hold the source grid, a nested table with Remove and Add
			// on separate rows, and a table with XMLItems and the selected grid.
			if ((this.GetChildByType<BaseGridNode>()) != null)
			{
				StringBuilder sb = new StringBuilder();
				var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				// Unlike the classic form, a non-empty tooltip sets both alt and title. The event
				// name travels as the eventGX property instead of a method argument.
				Dictionary<string, object> properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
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
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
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
				// The selected side is a full-width table with two cells: the XMLItems variable
				// and the grid built by GetAbstractSelectedGrid from the settings already read.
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
			else
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));

		}


		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> PropertiesForSelectedGrid = GetPropertiesForSelectedGrid();
			// Uses the same column filter as GetSelectedGrid, but each column carries its own
			// property set. Everything sits in the first row of a container table, which can gain
			// a second row for attributes.
			sb.Append(WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> PropertiesForGridColumn = new Dictionary<string, object>();
				// The header checkbox is emitted without a label.
				PropertiesForGridColumn["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, PropertiesForGridColumn));

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), String.Empty, String.Empty, PropertiesForSelectedGrid));

			Dictionary<string, object> chekboxsProps = new Dictionary<string, object>();
			chekboxsProps["ColumnClass"] = "LanviRaGridColumn";
			// The per-row checkbox column read by the generated Remove, CheckAll and SelectedClick
			// code.
			sb.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, chekboxsProps));

			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (!node.IsSelectedKey() && !node.ShouldShowInSelectedGrid())
					continue;

				Dictionary<string, object> PropertiesForVariable;

				// A VariableNode's own grid properties are the starting point; other node types
				// start empty. The four entries below then override those keys. ColumnClass joins
				// the classes from GetResponsiveColumnClasses with spaces, and ColVisible follows
				// node.Visible.
				if (node is VariableNode)
					PropertiesForVariable = ((VariableNode)node).GetPropertiesForGridVariable();
				else
					PropertiesForVariable = new Dictionary<string, object>();

				PropertiesForVariable["ReturnOnClick"] = false;
				PropertiesForVariable["ColReadOnly"] = true;
				PropertiesForVariable["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, node.ShowInExtraSmall, node.ShowInSmall, node.ShowInMedium, node.ShowInLarge).ToArray());
				PropertiesForVariable["ColVisible"] = node.Visible;
				sb.Append(WebLayout.SimpleGridVariable(node.SelectedVariableName, "Attribute_Grid", node.Description, null, PropertiesForVariable));
			}

			sb.Append(WebLayout.EndSimpleGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			// Closes the container's first row. If there is an AttributesNode, its markup is added
			// as a second row before the container table ends.
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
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


		// Both user subroutines get the same body: a single comment line in the generated code.
		// The Add, Drop and Remove bodies run them with Do after Items has been updated.
		[BaseDesignerNodeMethodImplementerAttribute("U_RemoveMultipleSelection")]
		[BaseDesignerNodeMethodImplementerAttribute("U_AddMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementerAttribute("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			// Without drag and drop, no Drop body is produced. The generated code restores Items
			// and runs IsInCollection. It adds the dropped row only when no item has the same
			// keys, copying each key or shown column from the &InternalName parameters that
			// GetMethodParameters declares with the same filter.
			if (AllowDragAndDrop)
			{
				bool hasSmoothUX = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();

				StringBuilder sb = new StringBuilder();
				sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
				sb.AppendLine("Do " + GetEventNameFromId("IsInCollection"));
				sb.AppendLine("If not &" + (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).GetVariableNameFromId("InCollection"));
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
				{
					if (node.ShouldShowInSelectedGrid() || node.IsSelectedKey())
						sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + node.InternalName + "= &" + node.InternalName);
				}

				sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
				sb.AppendLine("EndIf");
				// After the possible add, the source grid's ItemSelected flag is cleared and the
				// user add subroutine runs, even when the row was already present.
				sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
				sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));

				if (ChildGridNode.ShouldGenerateNewRowSelection())
					ChildGridNode.GenerateRemoveItemSubroutine(sb);

				// With smooth UX, the generated code refreshes both the source grid and the
				// selected grid.
				if (hasSmoothUX)
				{
					sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
					sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
				}
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementerAttribute("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			// LoadOtherColumns gets an empty body. SelectedGridLoad runs it once per rebuilt row,
			// just before Load.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementerAttribute("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			// The generated Load code has two modes, chosen at run time by SelectedGrid_Reload.
			// When it is false, each existing row is loaded again as is. When it is true, the grid
			// is rebuilt from Items, using SelectedGrid_LoadCount as a one-based counter. With two
			// items the counter takes 1 and 2 and loads a row each, then at 3 it exceeds Count and
			// exits.
			StringBuilder sb = new StringBuilder();

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// The header checkbox is reset whenever the grid loads.
				sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
			}
			sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_Reload") + " = False");
			sb.AppendLine("For Each line In " + GetControlNameFromId("GridSelectedItems"));
			sb.AppendLine("Load");
			sb.AppendLine("EndFor");
			sb.AppendLine("Else");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			sb.AppendLine("Do While True");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");
			sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + GetVariableNameFromId("Items") + ".Count");
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// Each rebuilt row starts unchecked.
				sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}

			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				// Copies the key and shown columns from the current item into the selected-grid
				// variables. These are the same columns the markup emits.
				if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
					sb.AppendLine("&" + node.SelectedVariableName + " = &" + GetVariableNameFromId("Items") + ".Item(&" + GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + node.InternalName);

			}

			sb.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
			sb.AppendLine("Load");
			sb.AppendLine("EndDo");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementerAttribute("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			// Sets the root form's shared InCollection flag to whether any entry in Items matches
			// every selected key of the current row; the loop exits on the first match. With keys
			// A and B whose effective names equal their internal names, the condition reads &A =
			// &<Item>.A and &B = &<Item>.B. InternalValidateData reports an error when there is no
			// key, a case that would leave the If with no condition.
			StringBuilder sb = new StringBuilder();
			WebFormNode rootWebForm = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;

			sb.AppendLine("&" + rootWebForm.GetVariableNameFromId("InCollection") + " = False");
			sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));
			IEnumerable<string> conditions = from IGridVariableNode v in ChildGridNode.GridVariables
											 where v.IsSelectedKey()
											 select "&" + v.GetEffectiveVariableName() + " = &" + GetVariableNameFromId("Item") + "." + v.InternalName;

			sb.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
			sb.AppendLine();
			sb.AppendLine("&" + rootWebForm.GetVariableNameFromId("InCollection") + " = True");
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementerAttribute("Remove")]
		public String GenerateRemoveMethod()
		{
			// For each checked row of the selected grid, finds the first item whose keys equal
			// that row's selected variables and removes it by position. After the loop, the
			// checkbox is cleared, XMLItems is rewritten from Items and the user remove subroutine
			// runs.
			bool hasSmoothUX = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("For Each line in " + GetControlNameFromId("GridSelectedItems"));
			sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
			// SelectedGrid_LoadCount is reused here as the position found. It is reset to 0 for
			// each checked row, so a row with no matching item removes nothing.
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));

			IEnumerable<string> conditions = from IGridVariableNode v in ChildGridNode.GridVariables
											 where v.IsSelectedKey()
											 select "&" + v.SelectedVariableName + " = &" + GetVariableNameFromId("Item") + "." + v.InternalName;
			sb.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
			// IndexOf gives the item's position, and the exit stops the search at the first match,
			// so at most one item goes per checked row.
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + GetVariableNameFromId("Items") + ".IndexOf(&" + GetVariableNameFromId("Item") + ")");
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Remove(&" + GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
			sb.AppendLine("Do " + GetEventNameFromId("U_RemoveMultipleSelection"));

			if (hasSmoothUX)
			{
				sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementerAttribute("Add")]
		public String GenerateAddMethod()
		{
			// Add copies every selected source row into Items. In both branches, the child grid's
			// ResetMultirowIterator, GetNextMultirowItem and MultiRowHasNext drive the loop. The
			// branches differ only in where values come from and how the selection is cleared.
			bool hasSmoothUX = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");

			// With the new row selection, the scope code and the clearing come from
			// BaseStandaloneAction using AddActionRowSelectionScope. Only columns that generate a
			// row-selection variable are copied, taken from GridRowSelectionVariableName.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);

				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine(String.Format("Do While &{0} = True", ChildGridNode.GetVariableNameFromId("MultiRowHasNext")));
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
				{
					if ((node.ShouldShowInSelectedGrid() || node.IsSelectedKey()) && node.GenerateRowSelectionVariable)
						sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + node.InternalName + " = &" + node.GridRowSelectionVariableName);
				}

				sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				sb.AppendLine(String.Format("Do {0}", ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine("EndDo");

				BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Older selection: values are copied from each column's effective variable name,
				// and the child grid's ItemSelected flag is cleared at the end.
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine(String.Format("Do While &{0} = True", ChildGridNode.GetVariableNameFromId("MultiRowHasNext")));
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
				{
					if (node.ShouldShowInSelectedGrid() || node.IsSelectedKey())
						sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + node.InternalName + " = &" + node.GetEffectiveVariableName());
				}

				sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				sb.AppendLine(String.Format("Do {0}", ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine("EndDo");
				sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
			}

			// XMLItems is written before the user add subroutine runs and again after it, so any
			// change the subroutine makes to Items is also kept.
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
			sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");

			if (hasSmoothUX)
			{
				sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}
			return sb.ToString();
		}


		[BaseDesignerNodeMethodImplementerAttribute("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			// Header click: every row's checkbox takes the header value, assigned only where it
			// differs. Returns null when the child grid does not use the new check-all style.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				sb.AppendLine("If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + GetVariableNameFromId("SelectedCheckAll") + " ");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementerAttribute("SelectedClick")]
		public string GenerateSelectedClick()
		{
			// Row click: the header ends true only when every row is checked. With three rows and
			// one unchecked it ends false; with no rows it stays true.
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

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Parameters exist only with drag and drop on, and then only for the Drop event. Every
			// other case returns null.
			if (!AllowDragAndDrop)
				return null;
			// The Drop event receives one parameter per column shown in the selected grid or
			// selected as key, in grid-variable order, for example "&Name, &Code".
			if (method.InternalId == "SelectedGridDrop")
				return string.Join(", ", from IGridVariableNode v in ChildGridNode.GridVariables where v.ShouldShowInSelectedGrid() || v.IsSelectedKey() select "&" + v.InternalName);
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Returns false whatever the method, including SelectedGridDrop, whose parameter list
			// comes from GetMethodParameters.
			return false;
		}

		internal void AppendInitializationCode(StringBuilder sb)
		{
			// The order matters. Items is restored from XMLItems before SelectedGrid_Reload is set
			// to True, so the next SelectedGridLoad rebuilds the grid from the restored list.
			// XMLItems is then hidden, since it only carries the serialized list.
			AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			// Applies only when the root form asks for the deprecated multirow logic. The checkbox
			// column then gets TitleFormat 1 and a title holding an HTML checkbox whose click
			// calls checkallgrid with the column's variable name.
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				string name = GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
				sb.AppendLine("&" + name + ".TitleFormat = 1");

				sb.AppendLine("&" + name + ".Title = " +
					"!'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + " +
					"!\"'" + name + "'\" +  " +
					"!');\" class=\"\" >'");
			}
		}


		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// A null part yields nothing. Because this is an iterator, the SDT check and its
			// exception run only when the sequence is enumerated, not when the method is called.
			if (varPart == null)
				yield break;

			// Throws when the reference does not resolve to an SDT or when the SDT's root is not a
			// collection.
			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

			Variable itemsVariable = new Variable(varPart);
			CommonHelpers.DefineVariableOnSDTOrBC(itemsVariable, sdt);
			yield return new FormVariable(itemsVariable, "Items");

			// Item is typed on the collection's item level, named as the SDT name followed by
			// Item.
			Variable itemVariable = new Variable(varPart);
			CommonHelpers.DefineVariableOnSDTOrBCLevel(itemVariable, sdt, sdt.Name + "Item");
			yield return new FormVariable(itemVariable, "Item");

			// XMLItems is long text because it holds the whole serialized collection. The two
			// booleans and the integer that follow back the reload flag, the row checkbox and the
			// load counter.
			yield return new FormVariable(new Variable(varPart) { Type = eDBType.LONGVARCHAR }, "XMLItems");

			yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "SelectedGrid_Reload");

			yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "SelectedGrid_MultiRowItemSelected");

			yield return new FormVariable(new Variable(varPart) { Type = eDBType.INT }, "SelectedGrid_LoadCount");

			// SelectedCheckAll exists only with the new check-all style, matching the markup and
			// events that use it.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "SelectedCheckAll");
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// A missing grid ends validation at once, since every later check reads its variables.
			// Other failures are collected so that one pass reports several errors, except the SDT
			// name check below, which stops at the first mismatch.
			bool result = true;
			if (ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound,
				   MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			Jalnora.Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(((FormDesignerPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT;

			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection,
				   MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
				result = false;
			}

			// The grid needs at least one selected key, which IsInCollection and Remove compare
			// on, and at least one column shown in the selected grid.
			bool hasSelectedKey = false;
			bool hasVisibleVariable = false;

			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				hasSelectedKey |= varNode.IsSelectedKey();
				hasVisibleVariable |= varNode.ShouldShowInSelectedGrid();
			}

			if (!hasSelectedKey)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey,
				   MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
				result = false;
			}

			if (!hasVisibleVariable)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable,
				   MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
				result = false;
			}

			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				// Each key or shown column must match, by exact case-sensitive name, a leaf
				// SDTItem directly under the SDT root; items below non-leaf entries are not
				// searched. For example, a column whose effective name is Code fails against a
				// leaf named code.
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					string name = varNode.GetEffectiveVariableName();
					bool found = false;

					foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
					{
						if (!item.IsLeafItem)
							continue;
						if (!(item is SDTItem))
							continue;
						if (!string.Equals((item as SDTItem).Name, name))
							continue;
						found = true;
						break;
					}
					if (!found)
					{
						output.Add(new OutputError(String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, name),
						   MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				}
			}

			return result;
		}

		public string[][] GetRowsCells()
		{
			// A single row of three cell labels, in the same order as the cells GetWebForm and
			// GetAbstractWebForm emit.
			return new string[1][]
			{
				new string[]{ "Original Grid", "Selector Buttons", "Selected Grid"}
			};
		}

        public override int GetHelpPageId()
        {
            return 19930;
        }
	}
}
