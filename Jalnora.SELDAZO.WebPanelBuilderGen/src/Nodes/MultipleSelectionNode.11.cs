/*
 * Defines a form-designer node that pairs a source grid with a second grid of chosen rows, plus
 * Add and Remove image buttons between them. It produces three outputs from the same child grid:
 * classic web-form markup, a responsive abstract layout, and event code for the generated panel.
 * The chosen rows live in an SDT collection variable, which is kept between events as XML in a
 * hidden form variable. Each generated event reads that XML into the collection, changes it, and
 * writes it back. Validation checks that the grid's key and shown columns match the root fields of
 * the collection SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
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
using Artech.Genexus.Common.Properties.HTMLSFL;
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
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every VariableDef, ControlDef and MethodDef name is a template on the node's InternalName,
	// so each instance gets its own names. For example, InternalName "Prod" yields variables
	// "ProdItems" and "XMLItems_Prod", control "SelectedGrid_Prod" and event "'Add(Prod)'".
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[VariableDef("Items", VariableVisibilityType_Enum.Public, "{InternalName}Items", true)]
	[VariableDef("Item", VariableVisibilityType_Enum.Public, "{InternalName}Item", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Public, "XMLItems_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Public, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Public, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Public, "Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Public, "SelectedGridLoadCount_{InternalName}", false)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("AddItem", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "{InternalName}_Add", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "SelectedGrid_{InternalName}", false)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "{InternalName}_Remove", true)]
	[MethodDef("IsInCollection", MethodType_Enum.BaseMethod, MethodVisibilityType_Enum.Public, "'IsInCollection({InternalName})'", false)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.BaseMethod, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Add({InternalName})'", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Remove({InternalName})'", true)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.BaseMethod, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Drop", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableGridContainerMultipleSelection_{InternalName}", true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		// Must point to an SDT whose root is a collection. GetVariables throws and
		// InternalValidateData reports an error otherwise.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Shown only for non-Massive web form generators, as IsVisibleProperty decides. When on,
		// GetSelectedGrid wraps the grid in a scrolling section.
		[Category("Appearance")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Applied only when Scroll is on and the value is not empty. It becomes the section's
		// HEIGHT; Width below becomes its WIDTH.
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Class name passed as the theme of the selected-items grid in both the classic and the
		// responsive layouts.
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		[DefaultValue("Grid_WorkWith")]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// The default comes from the designer settings through GetDefaultValue, as it does for
		// RemoveImage. The image's EntityKey is written into the button markup.
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// Controls three things: the selected grid gets AllowDrag/AllowDrop, a Drop event body is
		// generated, and that event gets parameters.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Used only by GetAbstractWebForm, as the sizes of the outer responsive table. It is
		// visible only under the Massive generator.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region INodeIsVisibleProperty Members

		// Answers visibility for the property names that carry a BaseDesignerNodeVisibleResolver
		// attribute. The result depends on the root form's generator and, for Width and Height, on
		// the Scroll value in the given bag.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// ResponsiveSizes feed the responsive layout, so they are shown only for the
				// Massive generator.
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Massive;
				// Width and Height matter only inside a scrolling section. They are hidden
				// whenever Scroll is off, whatever the generator.
				case "Width":
				case "Height":
					if (propertyBag.GetPropertyValue<bool>("Scroll"))
						return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Massive;
					else
						return false;
				// Scroll is the opposite of ResponsiveSizes: it is shown for every generator
				// except Massive.
				case "Scroll":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Massive;
				// Any other property name means a resolver attribute has no matching case here,
				// and this is reported as a designer exception.
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region INodeGetDefaultValue Members

		// Returns true with a value for each name it knows; the out value comes from the designer
		// settings or from a fixed layout. Unknown names never return false. They throw after the
		// switch.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Settings are read once per call and shared by the image and drag-and-drop cases.
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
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
				// The default layout is parsed from a JSON literal through
				// ResponsiveSizesConverter. It describes rows of cells with width and offset for
				// the "sm" and "lg" scales.
				case "ResponsiveSizes":
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
			}

			// Reached only when no case returned, because every case above ends in return.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		#endregion

		}

		#region Events

		// Offers each child kind only while none is present, so the node holds at most one grid,
		// of any grid type, and at most one AttributesNode.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// All three grid types count as a BaseGridNode, so adding any one of them removes all
			// three from the offer.
			if (this.GetChildByType<BaseGridNode>() == null)
			{
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}

			// The AttributesNode supplies extra content shown below the selected grid in both
			// layouts.
			if (this.GetChildByType<AttributesNode>() == null)
				yield return typeof(AttributesNode);
		}

		#endregion

		#region IGetCommands Members

		// Designer commands change with the children: grid-creation commands appear for an empty
		// node, and SDT generation appears once a grid exists.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The check is on any child, not only grids, so a node with only an AttributesNode no
			// longer offers the add-grid commands.
			if (Children.Count == 0)
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
			}

			// A separate if, not an else, so the commands can combine. In practice they cannot,
			// because a grid child makes Children non-empty.
			if (this.GetChildByType<BaseGridNode>() != null)
				yield return new CommandGenerateDataSDT();
		}

		#endregion

		#region IWebFormGenerator Members

		// Builds a new dictionary on every call, so callers may add to or clear it without
		// affecting other uses. Sorting is always off for the selected grid.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			var header = new Dictionary<string, object>();
			header.Add("Sortable", false);
			if(AllowDragAndDrop)
			{
				header.Add("AllowDrag", true);
				header.Add("AllowDrop", true);
			}

			return header;
		}

		// Looked up on each access rather than cached, so it always reflects the current children.
		// Most generators below dereference it without a null check.
		private BaseGridNode ChildGridNode
		{
			get
			{
				// The value is null when the node has no grid child.
				return this.GetChildByType<BaseGridNode>();
			}
		}

		// Emits a one-row, three-cell table: the source grid, then the Remove and Add buttons,
		// then the hidden XML variable and the selected grid. The cell order matches the labels
		// returned by GetRowsCells.
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Without a grid child there is nothing to select from, so the method throws instead
			// of emitting a partial table.
			if(this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, string.Empty));
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");
				sb.Append("<TD>");

				// The tooltip is used both as the alt attribute and as the image's tooltip
				// argument. alt is added only when the tooltip is set.
				Dictionary<string, object> properties = new Dictionary<string, object>();
				var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				if(!string.IsNullOrEmpty(settings.RemoveImageTooltip))
					properties.Add("alt", settings.RemoveImageTooltip);

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", RemoveImage.EntityKey.ToString(),
																	  GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));

				// A fresh dictionary, so the Remove button's alt value does not carry over to the
				// Add button.
				properties = new Dictionary<string, object>();
				if(!string.IsNullOrEmpty(settings.AddImageToolTip))
					properties.Add("alt", settings.AddImageToolTip);

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Add", this.InternalName),"Image_Action", AddImage.EntityKey.ToString(),
																	  GetEventNameFromId("Add"), settings.AddImageToolTip, properties));

				sb.Append("</TD>");
				// XMLItems is placed on the form so that the serialized collection round-trips
				// between events. AppendInitializationCode hides it at runtime.
				sb.Append("<TD valign=\"top\">");

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));

				sb.Append("</TD>");
				sb.Append("</TR>");

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

				return sb.ToString();
			}
			else
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, Name));
		}

		// Builds the classic selected-items grid inside a section. Its first column is the row
		// checkbox, followed by one read-only column per key or shown variable of the source grid.
		// An optional check-all cell is placed beside the grid, and the AttributesNode content is
		// placed below it.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> properties = this.GetPropertiesForSelectedGrid();

			// The section stays unstyled, with no size, unless Scroll is on. Empty Width or Height
			// values are left out, not written as empty attributes.
			Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
			string sectionClass = string.Empty;
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
					sectionProperties.Add("WIDTH", this.Width);
				if (!string.IsNullOrEmpty(this.Height))
					sectionProperties.Add("HEIGHT", this.Height);
				sectionClass = "Section_Scroll";
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection(string.Empty, sectionClass, sectionProperties));

			var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// The new check-all layout wraps the grid in a two-cell table: the check-all variable
			// on the left and the grid on the right. The same condition at the end closes that
			// wrapper.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, properties));

			// The multi-row selection checkbox is always the first column, whether or not
			// check-all is generated.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			// The same dictionary is reused: its grid-level entries (Sortable, AllowDrag,
			// AllowDrop) are dropped so that each column gets only ColReadOnly.
			properties.Clear();
			properties.Add("ColReadOnly", true);

			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				// Key columns are always emitted so that rows can be matched. Their visibility
				// argument is ShouldShowInSelectedGrid, so a key that is not meant to be shown
				// becomes a hidden column.
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(gridVariable.SelectedVariableName,
																				"Attribute_Grid", gridVariable.Description,
																				gridVariable.ShouldShowInSelectedGrid(),
																				null, properties));

			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			// The AttributesNode markup sits in its own section after the grid, still inside the
			// outer section.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
				sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());

			return sb.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		// The responsive counterpart of GetWebForm, built from the same three cells. The Remove
		// and Add buttons sit in their own table, with Remove on the first row and Add on the
		// second. It throws when there is no grid child.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();

				var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				// Only this outer table gets the node's ResponsiveSizes; the inner tables pass
				// null.
				sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

				sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());

				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				// Here the tooltip fills both alt and title. eventGX is always set, so the image
				// fires the Remove event even without a tooltip.
				Dictionary<string, object> properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}
				properties.Add("eventGX", GetEventNameFromId("Remove"));
				
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(),
												properties));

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

				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(),
												properties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());

				sb.Append(WebLayoutHelper.EndResponsiveTable());

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

				// The right-hand cell pairs the XMLItems variable with the selected grid in one
				// full-width table, side by side.
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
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
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, Name));
		}

		// Responsive version of GetSelectedGrid. It is public because the settings are passed in
		// by the caller.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();

			// Holds the grid-level properties only until BeginSimpleGrid. Inside the loop the
			// variable is reassigned for each column.
			var properties = this.GetPropertiesForSelectedGrid();

			sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			// Same check-all wrapper as the classic form. Its label is suppressed with
			// labelPosition None so that only the checkbox shows.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				checkAllProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, properties));

			// The selection checkbox column gets the grid column class and the CheckBoxInGrid
			// style.
			Dictionary<string, object> selectionProperties = new Dictionary<string, object>();
			selectionProperties["ColumnClass"] = "LanviRaGridColumn";
			sb.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, selectionProperties));

			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					// A VariableNode starts from its own grid column properties; other grid
					// variable kinds start empty. The four entries below are then set on top in
					// either case.
					if (gridVariable is VariableNode)
					{
						properties = ((VariableNode)gridVariable).GetPropertiesForGridVariable();
					}
					else
					{
						properties = new Dictionary<string, object>();
					}

					// Selected columns are always read-only and never post back on click. Their
					// responsive class and visibility follow the source variable's size flags and
					// its Visible value.
					properties["ReturnOnClick"] = false;
					properties["ColReadOnly"] = true;
					properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridVariable.ShowInExtraSmall, gridVariable.ShowInSmall, gridVariable.ShowInMedium, gridVariable.ShowInLarge).ToArray());
					properties["ColVisible"] = gridVariable.Visible;

					sb.Append(WebLayout.SimpleGridVariable(gridVariable.SelectedVariableName, "Attribute_Grid", gridVariable.Description, null, properties));
				}
			}

			sb.Append(WebLayout.EndSimpleGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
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

		#endregion

		#region IMethodsGenerator Members

		// One body serves both user hook subroutines. It holds only a guiding comment that the
		// user replaces with their own Add or Remove logic.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Generates the Drop event of the selected grid. A row dropped from the source grid
		// arrives through the parameters from GetMethodParameters and is appended to the
		// collection unless its key is already there.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if(AllowDragAndDrop)
			{
				// With smooth UX, both grids are refreshed explicitly at the end so that the moved
				// row shows in each.
				bool smoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

				StringBuilder sb = new StringBuilder();

				// Every generated event starts by rebuilding Items from XMLItems. The collection
				// exists between events only as that XML.
				sb.AppendLine(string.Format("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems")));
				sb.AppendLine("Do " + GetEventNameFromId("IsInCollection"));
				sb.AppendLine("If not &" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

				// The Drop parameters are named after each variable's InternalName, so "&{1}" here
				// refers to those parameters. The filter matches the one in GetMethodParameters.
				foreach(IGridVariableNode var in ChildGridNode.GridVariables)
				{
					if(var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
						sb.AppendLine(string.Format("&{0}.{1}= &{1}", GetVariableNameFromId("Item"), var.InternalName));
				}
				sb.AppendLine(string.Format("&{0}.Add(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("Item")));
				sb.AppendLine(string.Format("&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items")));
				sb.AppendLine("EndIf");

				// The source row is unmarked and the user's Add hook runs whether or not the item
				// was new.
				sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
				sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));

				// Under the new row-selection logic, the grid's own subroutine appends code that
				// clears the dropped item from its selection.
				if(ChildGridNode.ShouldGenerateNewRowSelection())
					ChildGridNode.GenerateRemoveItemSubroutine(sb);

				if(smoothUX)
				{
					sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
					sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
				}

				return sb.ToString();
			}

			// Null when drag and drop is off, so no Drop event body is generated.
			return null;
		}

		// The extra-column hook starts empty. SelectedGridLoad calls it before each loaded row so
		// that the user can fill columns not taken from the SDT.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Generates the selected grid's Load event. When Reload is False, the rows already on
		// screen are loaded again as they are. When Reload is True, one row is built per item in
		// Items.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();

			// Each Load resets the check-all box to unchecked, and in rebuild mode each row's
			// checkbox too, so that old selections do not survive a reload.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				sb.AppendLine(string.Format("&{0} = False", GetVariableNameFromId("SelectedCheckAll")));

			// Reload is set True by AppendInitializationCode, which also rebuilds Items from
			// XMLItems just before.
			sb.AppendLine(string.Format("If &{0} = False", GetVariableNameFromId("SelectedGrid_Reload")));
			sb.AppendLine("For Each line In " + GetControlNameFromId("GridSelectedItems"));
			sb.AppendLine("Load");
			sb.AppendLine("EndFor");
			// LoadCount serves as a 1-based index. With Items.Count = 2 it takes the values 1 and
			// 2 and loads two rows; at 3 it exceeds the count and the loop exits. An empty
			// collection exits at once with no rows.
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount")));
			sb.AppendLine("Do While True");
			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("SelectedGrid_LoadCount")));
			sb.AppendLine(string.Format("If &{0} > &{1}.Count", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items")));
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				sb.AppendLine(string.Format("&{0} = False", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));

			// Copies each key or shown field of the current item into the grid's selected-column
			// variable, matching the columns emitted by the form generators.
			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
					sb.AppendLine(string.Format("&{0} = &{1}.Item(&{2}).{3}", gridVariable.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), gridVariable.InternalName));
			}

			// The user hook runs after the fields are set and before Load, so it can read them and
			// add more.
			sb.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
			sb.AppendLine("Load");
			sb.AppendLine("EndDo");
			sb.AppendLine("EndIf");

			return sb.ToString();
		}

		// Generates a subroutine that sets the root form's InCollection to True when an item in
		// Items has keys equal to the source grid's current key variables. It stops at the first
		// match.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine(string.Format("&{0} = False", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection")));

			sb.AppendLine(string.Format("For &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items")));

			// One equality per key variable, joined with "and". For keys A and B this gives "&A =
			// &Item.A and &B = &Item.B". This side uses the effective variable names of the source
			// grid.
			var keys = from v in ChildGridNode.GridVariables
					   where v.IsSelectedKey()
					   select "&" + v.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName;

			// A blank line follows the condition in the generated code; it has no effect on how
			// the code runs.
			sb.AppendLine(string.Format("If {0}", string.Join(" and ", keys.ToArray())));
			sb.AppendLine();
			sb.AppendLine(string.Format("&{0} = True", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection")));
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");

			sb.AppendLine("EndFor");

			return sb.ToString();
		}

		// Generates the Remove event. Each checked row of the selected grid is matched to an item
		// by key, and that item is deleted from Items. The collection is then serialized back and
		// the user's Remove hook runs.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool smoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

			// Items must be rebuilt from XML before the loop, since the rows are matched against
			// it.
			sb.AppendLine(string.Format("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems")));
			sb.AppendLine("For Each line in " + this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
			// LoadCount is reused here as the index of the found item. It is reset to 0 per row,
			// so a row with no matching item leaves it at 0 and skips the removal.
			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount")));
			sb.AppendLine(string.Format("For &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items")));

			// Unlike IsInCollection, this match uses the selected-grid variable names, because the
			// values come from the current selected-grid row.
			var keys = from v in ChildGridNode.GridVariables
					   where v.IsSelectedKey()
					   select "&" + v.SelectedVariableName + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName;

			sb.AppendLine(string.Format("If {0}", String.Join(" and ", keys.ToArray())));
			sb.AppendLine(string.Format("&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));

			sb.AppendLine("exit");
			sb.AppendLine("EndIf");

			sb.AppendLine("EndFor");

			// The index comes from IndexOf on the matched item, so Remove deletes by position. For
			// example, if the second item matches, the index is 2 and Items.Remove(2) runs.
			sb.AppendLine(string.Format("If &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount")));
			sb.AppendLine(string.Format("&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount")));
			sb.AppendLine("EndIf");

			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			// Clears the checkbox value left by the last row before the collection is serialized
			// back to XMLItems.
			sb.AppendLine(string.Format("&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
			sb.AppendLine(string.Format("&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));
			sb.AppendLine("Do " + this.GetEventNameFromId("U_RemoveMultipleSelection"));

			if (smoothUX)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		// Generates the Add event. The source grid's multi-row iterator is walked, and each
		// selected row is appended to Items as a new item. Which row variables feed the item
		// depends on whether the grid uses the new row-selection logic.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool smoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

			// As in every event, Items is rebuilt from XMLItems before it is changed.
			sb.AppendLine(string.Format("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems")));

			// The new row-selection path reads values from the grid's per-row selection variables
			// and applies the scope set in the designer settings.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				// The scope code is written before the loop, and the matching clear call after the
				// loop, both using the same AddActionRowSelectionScope setting.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);

				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine(string.Format("Do While &{0} = True", ChildGridNode.GetVariableNameFromId("MultiRowHasNext")));
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode var in ChildGridNode.GridVariables)
				{
					// Only variables that actually have a row-selection variable are copied.
					// Others stay at the new item's defaults.
					if ((var.ShouldShowInSelectedGrid() || var.IsSelectedKey()) && var.GenerateRowSelectionVariable)
						sb.AppendLine(string.Format("&{0}.{1} = &{2}", GetVariableNameFromId("Item"), var.InternalName, var.GridRowSelectionVariableName));
				}

				sb.AppendLine(string.Format("&{0}.Add(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("Item")));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");

				BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// The legacy path copies from each variable's effective name and then sets
				// ItemSelected to False, in place of the clearing helper.
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine(string.Format("Do While &{0} = True", ChildGridNode.GetVariableNameFromId("MultiRowHasNext")));
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode var in ChildGridNode.GridVariables)
				{
					if (var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
						sb.AppendLine(string.Format("&{0}.{1} = &{2}", GetVariableNameFromId("Item"), var.InternalName, var.GetEffectiveVariableName()));
				}

				sb.AppendLine(string.Format("&{0}.Add(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("Item")));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				sb.AppendLine(string.Format("&{0} = False", ChildGridNode.GetVariableNameFromId("ItemSelected")));
			}

			// XMLItems is written both before and after the user's Add hook, so it matches Items
			// whether the hook reads the XML or changes the collection.
			sb.AppendLine(String.Format("&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items")));
			sb.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));
			// This second serialization captures any changes the hook made to Items.
			sb.AppendLine(String.Format("&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items")));

			if (smoothUX)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		// Generates the check-all click, which copies the check-all value into each row's
		// checkbox. It returns null, so no body is generated, when the new check-all is not in
		// use.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine(string.Format("For Each Line in {0}", this.GetControlNameFromId("GridSelectedItems")));
				// Only rows whose value differs are assigned, so rows already in the target state
				// are left untouched.
				sb.AppendLine(string.Format("If &{0} <> &{1}", this.GetVariableNameFromId("SelectedCheckAll"), this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				sb.AppendLine(string.Format("&{0} = &{1} ", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), this.GetVariableNameFromId("SelectedCheckAll")));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}

			return null;
		}


		// Generates the row-checkbox click, which recomputes check-all: it becomes True only if no
		// row is unchecked. With an empty grid it stays True.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if(ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();

				// Starts from True and flips to False on the first unchecked row. Later rows
				// cannot set it back to True.
				sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("SelectedCheckAll")));
				sb.AppendLine(string.Format("For Each Line in {0}", this.GetControlNameFromId("GridSelectedItems")));
				sb.AppendLine(string.Format("If not &{0}", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				sb.AppendLine(string.Format("&{0} = False", this.GetVariableNameFromId("SelectedCheckAll")));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");

				return sb.ToString();
			}

			return null;
		}

		// Supplies parameters only for the SelectedGridDrop event. For example, a key CustomerId
		// and a shown CustomerName in grid order give "&CustomerId, &CustomerName".
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// The Drop event takes parameters only when drag and drop is enabled. It receives the
			// shown and key columns in grid order.
			if(!AllowDragAndDrop)
				return null;
			switch(method.InternalId)
			{
				case "SelectedGridDrop":
					return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
			}

			return null;
		}

		// Always false: generated parameter lists replace any the user typed.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		// Writes the start-up lines for the selected grid. Items is loaded from XMLItems and
		// Reload is set, so the first SelectedGridLoad builds rows from the collection.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine(string.Format("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems")));
			// This is the only place shown that sets Reload True. SelectedGridLoad takes its
			// rebuild branch only when it is True.
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("SelectedGrid_Reload")));
			// XMLItems exists only to carry state, so it is hidden at runtime.
			sb.AppendLine(string.Format("&{0}.Visible = False", GetVariableNameFromId("XMLItems")));
		}

		// Adds an HTML checkbox as the checkbox column's title, only when the root form asks for
		// the deprecated multi-row logic. Clicking it calls checkallgrid with the column
		// variable's name.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				string selectedVariableName = GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
				sb.AppendLine("&" + selectedVariableName + ".TitleFormat = 1");
				// TitleFormat 1 is set on the line before, so the title text is taken as markup
				// and the checkbox renders.
				sb.AppendLine("&" + selectedVariableName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + selectedVariableName + "'\" +  !');\" class=\"\" >'");
			}
		}

		#region IVariablesGenerator Members

		// Declares the node's variables as an iterator. The SDT checks therefore throw only when
		// the result is enumerated, after Items-independent callers may already have started.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// A null part yields no variables instead of failing.
			if (varPart == null)
				yield break;

			// A missing or non-SDT reference and a non-collection root both raise the same
			// collection message.
			SDT sdt = SDT.GetKBObject(varPart.Model) as SDT;
			if(sdt == null)
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);

			if (!sdt.SDTStructure.Root.IsCollection)
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);

			// Items is typed on the SDT itself (the collection). Item is typed on the SDT level
			// named as the SDT's name plus "Item".
			Variable items = new Variable(varPart);
			CommonHelpers.DefineVariableOnSDTOrBC(items, sdt);

			yield return new FormVariable(items, "Items");

			Variable item = new Variable(varPart);
			// For an SDT named "Product", the level looked up is "ProductItem".
			CommonHelpers.DefineVariableOnSDTOrBCLevel(item, sdt, sdt.Name + "Item");

			yield return new FormVariable(item, "Item");

			// XMLItems must be long text, since it holds the whole serialized collection.
			yield return new FormVariable(new Variable(varPart)
											  {
												  Type = eDBType.LONGVARCHAR
											  },
												"XMLItems");

			yield return new FormVariable(new Variable(varPart)
											  {
												  Type = eDBType.BOOLEAN
											  },
										  "SelectedGrid_Reload");

			yield return new FormVariable(new Variable(varPart)
											  {
												  Type = eDBType.BOOLEAN
											  },
											  "SelectedGrid_MultiRowItemSelected");

			yield return new FormVariable(new Variable(varPart)
											  {
												  Type = eDBType.NUMERIC
											  },
										  "SelectedGrid_LoadCount");

			// SelectedCheckAll is declared only under the new check-all, matching every generator
			// that emits or uses it.
			if(this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				yield return new FormVariable(new Variable(varPart)
												  {
													  Type = eDBType.BOOLEAN
												  },
											  "SelectedCheckAll");
			}
		}

		#endregion

		// Reports every problem as an error on the node or its grid. It returns early when a later
		// check cannot run: no grid, no SDT, or the first unmatched column.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;

			// Without a grid none of the column checks can run, so this returns at once.
			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				result = false;
				return result;
			}

			// A missing SDT stops validation, while a non-collection root only marks it failed and
			// lets the column checks continue.
			SDT sdt = SDT.GetKBObject(FormDesignerPart.Model) as SDT;
			if (sdt == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				return false;
			}
			// The root-collection error uses its own message and points to the SDT property.
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				result = false;
			}

			// At least one key column is needed for the Remove and IsInCollection matching. At
			// least one shown column is needed so the selected grid has visible content.
			bool hasKey = false;
			bool hasVisibleVariable = false;
			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				hasKey |= gridVariable.IsSelectedKey();
				hasVisibleVariable |= gridVariable.ShouldShowInSelectedGrid();
			}

			if (!hasKey)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				result = false;
			}

			if (!hasVisibleVariable)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				result = false;
			}

			// Each key or shown variable must have a leaf field of the same name at the SDT root,
			// because the generated code reads and writes Item.<name>.
			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					string variableName = gridVariable.GetEffectiveVariableName();
					bool found = false;
					foreach (IStructureItem structureItem in sdt.SDTStructure.Root.Items)
					{
						// string.Equals with two strings compares ordinally, so the names must
						// match case for case. Only root-level leaf items are searched.
						if (structureItem.IsLeafItem && structureItem is SDTItem && string.Equals((structureItem as SDTItem).Name, variableName))
						{
							found = true;
							break;
						}
					}

					if (!found)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new FormDesignerPosition(this)));
						// Stops at the first unmatched name, so only one such error is reported
						// per validation.
						return false;
					}
				}
			}

			return result;
		}

		// One row of three labels, in the cell order of GetWebForm and GetAbstractWebForm: source
		// grid, buttons, selected grid.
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
