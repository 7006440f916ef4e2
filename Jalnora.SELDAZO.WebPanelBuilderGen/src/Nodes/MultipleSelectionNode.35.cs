/*
 * Designs a two-grid multiple selection control for a web panel. The child grid lists the
 * candidates, Add and Remove images move rows into and out of a selected-items grid, and an
 * optional attributes node sits beneath it. The class attributes declare controls, events and
 * variables named from InternalName. GetWebForm and GetAbstractWebForm emit the classic and the
 * responsive layouts, and the Generate methods write each event's code. Selected rows live in the
 * Items SDT collection, which Add, Remove and drop rebuild from the XMLItems text with FromXml and
 * write back with ToXml.
 */
#region /** NOMBRE DE PROCEDIMIENTO : MultipleSelectionNode */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.IO;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using SELDAZO.Packages.Editors.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Method and Control Aggregations
	// Each ControlDef, MethodDef and VariableDef pairs an internal id with a name pattern in which
	// {InternalName} stands for this node's internal name. The methods below use those ids through
	// GetControlNameFromId, GetEventNameFromId and GetVariableNameFromId. For internal name
	// Orders, the Items pattern reads OrdersItems and the load event reads
	// SelectedGrid_Orders.Load.
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Never,	"TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("AddItem", ControlType_Enum.Img, ControlVisibilityType_Enum.Never, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Img, ControlVisibilityType_Enum.Never, "{InternalName}_Add", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Img, ControlVisibilityType_Enum.Never, "SelectedGrid_{InternalName}", false)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Never, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Never, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Never, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Never, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Never, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Main, MethodVisibilityType_Enum.Private,
		"'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
		"SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
		"SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.Main, MethodVisibilityType_Enum.Private,
		"'U_AddMultipleSelection({InternalName})'", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Main, MethodVisibilityType_Enum.Private,
		"'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("IsInCollection", MethodType_Enum.Main, MethodVisibilityType_Enum.Public,
		"'IsInCollection({InternalName})'", false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
		"'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
		"'Remove({InternalName})'", true)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
		"&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
		"&SelectedCheckAll_{InternalName}.Click", true)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Public, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Public, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Public, "{InternalName}Item", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.Public, "{InternalName}Items", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Public, "XMLItems_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Public, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Public, "Reload_{InternalName}", false)]
	#endregion
	[NodeDefinitionAttribute("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties
		// GetVariables types the Items and Item variables from this SDT, and it throws unless the
		// SDT root is a collection. InternalValidateData also checks the SDT's root leaf items
		// against the grid variables.
		[NodePropertyDefinitionAttribute(NotNull = true), KBObjectReferenceSettings(typeof(SDT), AllowMissingObject = false, AllowNone = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}
		// Used only by the classic table form, where GetSelectedGrid wraps the selected grid in a
		// Section_Scroll section while this is set. IsVisibleProperty hides it under the GXi
		// generator.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(false), Category("Appearance")]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { this.SetPropertyValue("Scroll", value); }
		}
		
		// Passed as the HEIGHT section parameter only when Scroll is on and the value is not
		// empty. It is shown only while Scroll is checked.
		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver)), Category("Appearance"), DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}
	
		// Passed as the WIDTH section parameter under the same conditions as Height.
		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver)), Category("Appearance"), DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		// Its ToString result is the class given to the selected-items grid in both the classic
		// and the responsive layouts.
		[NodePropertyDefinition()]
		[DefaultValue("Grid_WorkWith"), Description("Selected Grid Class"), Category("Appearance")]
		public ClassType Theme
		{
			get { return (ClassType)BaseDesignerNode.GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}
		
		// The EntityKey of this image is written into both layouts for the Add action. The default
		// is copied from the designer settings by GetDefaultValue.
		[NodePropertyDefinitionAttribute(NotNull = true), BaseDesignerNodeDefaultValueResolver(""), KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { this.SetPropertyValue("AddImage", value); }
		}
		
		// The Remove action uses this image in the same way as AddImage uses its own, and the
		// default also comes from the designer settings.
		[NodePropertyDefinitionAttribute(NotNull = true), BaseDesignerNodeDefaultValueResolver(""), KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { this.SetPropertyValue("RemoveImage", value); }
		}
		
		// When true, the selected grid gets AllowDrag and AllowDrop, the drop event gets a body,
		// and GetMethodParameters builds the drop parameters. The default comes from the designer
		// settings.
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { this.SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Sizes the outer responsive table in GetAbstractWebForm. It is visible only under the GXi
		// generator, and its default is a fixed JSON value parsed in GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region INodeVisibleProperty
		// Decides visibility from the root web form's generator. Scroll, Height and Width belong
		// to the non-GXi table form, and ResponsiveSizes belongs to GXi. Height and Width read
		// Scroll from the given property bag. The cases match the four properties that carry
		// BaseDesignerNodeVisibleResolver, so a new resolver attribute needs a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GXi;
				case "Height":
				case "Width":
					if (propertyBag.GetPropertyValue<bool>("Scroll"))
						return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GXi;
					// With Scroll off, both sizes are hidden whatever the generator is.
					return false;
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXi;
			}

			// Any property name without a case falls through to this exception instead of
			// returning a value.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region INodeGetDefaultValue
		// Supplies defaults for the properties that carry BaseDesignerNodeDefaultValueResolver.
		// AllowDragAndDrop, AddImage and RemoveImage copy the current WebPanelDesignerSettings,
		// and ResponsiveSizes is parsed from a fixed string. Every handled case returns true. An
		// unknown name throws instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "AllowDragAndDrop":
					value = settings.AllowDragAndDrop;
					break;
				case "AddImage":
					value = settings.AddImage;
					break;
				case "RemoveImage":
					value = settings.RemoveImage;
					break;
				case "ResponsiveSizes":
					// The JSON holds one entry per scale, sm and lg, and each entry holds one row
					// of two cell settings. ResponsiveSizesConverter turns it into the
					// ResponsiveSizes object.
					System.ComponentModel.TypeConverter converter = new ResponsiveSizesConverter();
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}
		#endregion

		#region BaseDesignerNode
		// The three grid node types are offered only while no grid child exists, and
		// AttributesNode only while none exists. The node therefore ends up with one of each at
		// most, and the single GetChildByType lookups throughout the class depend on that.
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
		
		// The three add-grid commands appear only while the node has no children at all, and the
		// data-SDT command appears once a grid exists. A node whose only child is an attributes
		// node offers no command, because Children.Count is no longer zero and there is still no
		// grid.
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

		#region IWebFormGenerator
		// Builds a new dictionary on each call because GetSelectedGrid clears and reuses the one
		// it receives. Sorting is always off, and AllowDrag and AllowDrop are added together only
		// when AllowDragAndDrop is set.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			attributes.Add("Sortable", false);
			if (this.AllowDragAndDrop)
			{
				attributes.Add("AllowDrag", true);
				attributes.Add("AllowDrop", true);
			}
			return attributes;
		}

		private BaseGridNode ChildGridNode
		{
			// Returns the grid child, or null when there is none. GetSupportChildsTypes allows at
			// most one grid and one attributes node.
			get { return this.GetChildByType<BaseGridNode>(); }
		}

		// Emits the classic table form as one row of three cells, in the order GetRowsCells names
		// them. The first cell holds the child grid, the second the Remove and Add images, and the
		// third the XMLItems variable followed by the selected grid. Without a grid child it
		// throws instead of returning an empty form.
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
				sb.Append("<TD>");
				Dictionary<string, object> attributes = new Dictionary<string, object>();

				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				// The tooltip is also passed as its own argument below. The alt attribute is added
				// only when the tooltip is not empty.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
					attributes.Add("alt", settings.RemoveImageTooltip);

				// The Remove image comes before the Add image, and its control name is formatted
				// here directly as {InternalName}_Remove. Clicking it raises the event whose body
				// GenerateRemoveMethod writes.
				sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, attributes));

				// A new dictionary is created because the previous one went to the Remove image
				// and may still hold its alt text.
				attributes = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
					attributes.Add("alt", settings.AddImageToolTip);

				sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, attributes));

				sb.Append("</TD>");

				sb.Append("<TD valign=\"top\">");
				
				// XMLItems is placed on the form because the generated Add, Remove and drop code
				// rebuild Items from it and store it back. AppendInitializationCode hides it at
				// runtime.
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(this.GetSelectedGrid(webFormPart));

				sb.Append("</TD>");
				sb.Append("</TR>");

				sb.Append(WebForm.EndTable());

				return sb.ToString();
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}
		
		// Builds the selected-items column of the classic form: a section, an optional check-all
		// table around the grid, then the grid itself. The grid has a checkbox column and one
		// read-only column per key variable or shown variable. The optional attributes node
		// follows in its own section.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> parameters = GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionParameters = new Dictionary<string, object>();
			string sectionClass = string.Empty;
			// Width and Height are added only when they are not empty. For example, with Scroll
			// on, Width set to 300px and Height empty, only WIDTH is passed, and the section class
			// is Section_Scroll.
			if (Scroll)
			{
				if (!string.IsNullOrEmpty(Width))
					sectionParameters.Add("WIDTH", Width);
				if (!string.IsNullOrEmpty(Height))
					sectionParameters.Add("HEIGHT", Height);
				sectionClass = "Section_Scroll";
			}

			sb.Append(WebForm.BeginSection("", sectionClass, sectionParameters));

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// With the newer check-all, SelectedCheckAll goes in a cell left of the grid, and the
			// grid sits in a second cell that is closed after EndGrid. Without it,
			// AppendSelectedGridCheckallCode places a check-all box in the checkbox column title
			// instead.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}
			// At this point parameters still holds Sortable and, when drag and drop is on,
			// AllowDrag and AllowDrop. It is cleared right after the grid starts, so the same
			// dictionary then carries the column settings.
			sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Report, null, null, parameters));
			// The first column is the per-row checkbox that the Remove, CheckAll and SelectedClick
			// code test.
			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			parameters.Clear();
			parameters.Add("ColReadOnly", true);

			// Key variables are included even when ShouldShowInSelectedGrid is false, because the
			// generated Remove code compares them with the members of Items.
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
					sb.Append(WebForm.GridVariable(var.SelectedVariableName, "Attribute_Grid", var.Description, var.ShouldShowInSelectedGrid(), null, parameters));
			sb.Append(WebForm.EndGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}

			// The attributes node gets a nested section, which is closed before the outer section
			// ends.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}
			sb.Append(WebFormHelper.EndSection());

			return sb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator
		// This is the responsive counterpart of GetWebForm. An outer table sized by
		// ResponsiveSizes holds three cells: the child grid's abstract form, a nested two-row
		// table with Remove above Add, and a full-width table with XMLItems and the output of
		// GetAbstractSelectedGrid. Each image is tied to its event through an eventGX attribute.
		// It throws when there is no grid child.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				// alt and title are set together, and only for a non-empty tooltip. eventGX is
				// always added.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					attributes.Add("alt", settings.RemoveImageTooltip);
					attributes.Add("title", settings.RemoveImageTooltip);
				}
				attributes.Add("eventGX", GetEventNameFromId("Remove"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), attributes));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				// A new dictionary keeps the Add image from inheriting the Remove tooltip and the
				// Remove eventGX value.
				attributes = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					attributes.Add("alt", settings.AddImageToolTip);
					attributes.Add("title", settings.AddImageToolTip);
				}
				attributes.Add("eventGX", GetEventNameFromId("Add"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), attributes));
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
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}
		
		// Builds the selected-items part of the responsive layout. A container table's first row
		// holds the optional check-all and the simple grid, and an optional second row holds the
		// attributes node in its own responsive table. Columns use the same filter as the classic
		// form, and each one also carries responsive visibility classes and the variable's own
		// Visible flag.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();

			sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, properties));

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, gridProperties));

			Dictionary<string, object> attributes = new Dictionary<string, object>();
			attributes["ColumnClass"] = "LanviRaGridColumn";

			// The checkbox column comes first, with its own column class, before any data column.
			sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, attributes));

			foreach (IGridVariableNode gridVar in this.ChildGridNode.GridVariables)
			{
				if (!gridVar.IsSelectedKey() && !gridVar.ShouldShowInSelectedGrid())
					continue;

				Dictionary<string, object> columnAttributes = new Dictionary<string, object>();
				// A VariableNode column starts from the node's own grid properties, and the four
				// keys set below then override them. Any other grid variable type starts from an
				// empty dictionary.
				if (gridVar is VariableNode)
					columnAttributes = (gridVar as VariableNode).GetPropertiesForGridVariable();

				columnAttributes["ReturnOnClick"] = false;
				columnAttributes["ColReadOnly"] = true;
				// The classes come from the variable's four per-size flags and are joined with
				// single spaces into one ColumnClass value.
				columnAttributes["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridVar.ShowInExtraSmall, gridVar.ShowInSmall, gridVar.ShowInMedium, gridVar.ShowInLarge).ToArray());
				columnAttributes["ColVisible"] = gridVar.Visible;

				sb.Append(WebLayout.SimpleGridVariable(gridVar.SelectedVariableName, "Attribute_Grid", gridVar.Description, null, columnAttributes));
			}
			sb.Append(WebLayout.EndSimpleGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			// These close the row and the cell opened at the top for the grid, so the attributes
			// row becomes a sibling row.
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

		#region GenerateEvents

		// Both user hook subroutines receive the same one-line placeholder body. The drop and Add
		// code call U_AddMultipleSelection after writing XMLItems, and Remove calls
		// U_RemoveMultipleSelection after writing it. Add writes XMLItems again after the call.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Returns the body of the selected grid's Drop event, or null when drag and drop is off.
		// The dropped row's values arrive as the parameters built by GetMethodParameters.
		// IsInCollection runs first, so a row whose keys already match an entry of Items is not
		// appended. Afterwards the code clears the child grid's ItemSelected, runs the add hook
		// and, with smooth UX, refreshes both grids.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (this.AllowDragAndDrop)
			{
				WebFormNode rootNode = this.FormDesignerPart.RootElement as WebFormNode;
				bool useSmoothUX = rootNode.HasSmoothUX();
				StringBuilder sb = new StringBuilder();

				// For internal name Orders, the body begins with
				// &OrdersItems.FromXml(&XMLItems_Orders), so the duplicate check sees the current
				// selection.
				sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
				// InCollection is a variable of the root web form node rather than of this node,
				// and the IsInCollection subroutine sets it.
				sb.AppendFormat("If not &{0}\r\n", rootNode.GetVariableNameFromId("InCollection"));
				// Item must be reset with new(), because the IsInCollection loop leaves it
				// pointing at the last entry it visited.
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode gridVar in this.ChildGridNode.GridVariables)
				{
					if (!gridVar.ShouldShowInSelectedGrid() && !gridVar.IsSelectedKey())
						continue;

					// Each key variable or shown variable is copied from the parameter of the same
					// InternalName, giving a line such as &OrdersItem.CustomerId= &CustomerId.
					sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), gridVar.InternalName);
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendLine("EndIf");
				sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
				// With the newer row selection, the child grid appends its own remove-item
				// subroutine to the same body.
				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
					this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
				if (useSmoothUX)
				{
					sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
					sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
				}
				return sb.ToString();
			}
			else
				return null;
		}

		// The LoadOtherColumns subroutine runs once per rebuilt row in the load event, after the
		// key columns and shown columns are filled. Its generated body is empty.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}


		// Returns the body of the selected grid's Load event. While Reload is False, it loads each
		// existing line again. When Reload is True, it rebuilds the rows from Items with a counter
		// that starts at 0, is incremented before the test, and exits once it exceeds Items.Count.
		// With 3 items, rows 1, 2 and 3 load and the loop exits at 4; an empty collection loads
		// nothing.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();
			// With the newer check-all, the header box starts cleared on every load.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
			sb.AppendFormat("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload"));
			sb.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.Append("\r\n\t\tLoad");
			sb.Append("\r\n\tEndFor");
			sb.Append("\r\nElse");
			sb.AppendFormat("\r\n\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\tDo While True");
			sb.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\texit");
			sb.AppendLine("\r\n\t\tEndIf");
			// With the newer check-all, each rebuilt row's checkbox also starts unchecked.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			foreach (IGridVariableNode gridVar in this.ChildGridNode.GridVariables)
			{
				// Fills each selected-grid variable from item number LoadCount, in the form
				// &<SelectedVariableName> = &Items.Item(&LoadCount).<InternalName>.
				if (gridVar.IsSelectedKey() || gridVar.ShouldShowInSelectedGrid())
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", gridVar.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), gridVar.InternalName);
			}
			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");
			return sb.ToString();
		}
		
		// Returns the body of the IsInCollection subroutine. InCollection starts False and becomes
		// True at the first entry of Items whose selected-key members all equal the matching
		// variables, and then the loop exits. Keys are compared through GetEffectiveVariableName
		// and joined by And, so two keys A and B give If &A = &Item.A And &B = &Item.B.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();
			WebFormNode rootNode = this.FormDesignerPart.RootElement as WebFormNode;
			sb.AppendFormat("&{0} = False\r\n", rootNode.GetVariableNameFromId("InCollection"));
			sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\tIf ");
			List<string> condUpdate = new List<string>();
			foreach (IGridVariableNode gridVar in this.ChildGridNode.GridVariables)
			{
				if (gridVar.IsSelectedKey())
				{
					condUpdate.Add(String.Format("&{0} = &{1}.{2}", gridVar.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), gridVar.InternalName));
				}
			}
			sb.AppendLine(String.Join(" And ", condUpdate.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", rootNode.GetVariableNameFromId("InCollection"));
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");

			return sb.ToString();
		}
		
		// Returns the body of the Remove event. For each checked line of the selected grid, the
		// code scans Items for the entry whose key members equal the line's SelectedVariableName
		// values. It stores that entry's IndexOf in LoadCount and removes that index unless it is
		// 0. Afterwards it clears the checkbox variable, rewrites XMLItems, runs the remove hook
		// and, with smooth UX, refreshes both grids.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool useSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			// The key comparison text is the same for every line, so it is built once. Validation
			// reports an error when no variable is a selected key.
			List<string> condUpdate = new List<string>();

			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// LoadCount serves here as a scratch index and is reset for each line, so an unmatched
			// line leaves it at 0 and removes nothing. The load event resets it again before
			// rebuilding.
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");
			foreach (IGridVariableNode gridVar in this.ChildGridNode.GridVariables)
			{
				if (gridVar.IsSelectedKey())
				{
					condUpdate.Add(String.Format("&{0} = &{1}.{2}", gridVar.SelectedVariableName, this.GetVariableNameFromId("Item"), gridVar.InternalName));
				}
			}
			sb.Append(String.Join(" And ", condUpdate.ToArray()));
			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));

			sb.Append("\r\n\t\t\t\texit");
			sb.Append("\r\n\t\t\tEndIf");
			sb.Append("\r\n\t\tEndFor");

			// The generated code treats 0 as no match. A line matching the second entry gives 2,
			// and Remove(2) drops that entry.
			sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\t\tEndIf");
			sb.Append("\r\n\tEndIf");
			sb.Append("\r\nEndFor");

			sb.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));

			if (useSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}

			return sb.ToString();
		}

		// Returns the body of the Add event. Each row that the child grid reports through its
		// multirow iterator is copied into a new Item and appended to Items: the iterator is
		// reset, then GetNextMultirowItem runs until MultiRowHasNext is False. Afterwards XMLItems
		// is written, the add hook runs, and XMLItems is written again so it reflects any change
		// the hook makes to Items. With smooth UX both grids refresh.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool useSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			// With the newer row selection, BaseStandaloneAction wraps the loop in scope code
			// chosen by AddActionRowSelectionScope. Values come from each variable's row selection
			// variable, and only variables with GenerateRowSelectionVariable are copied.
			// AppendMainClearSelectedItems then clears the selection.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode gridVar in this.ChildGridNode.GridVariables)
				{
					if (!gridVar.ShouldShowInSelectedGrid() && !gridVar.IsSelectedKey())
						continue;

					if (gridVar.GenerateRowSelectionVariable)
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + gridVar.InternalName + " = &" + gridVar.GridRowSelectionVariableName);
				}
				sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Otherwise, values are read from each variable's effective name, and the child
				// grid's ItemSelected flag is cleared after the loop.
				sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode gridVar in this.ChildGridNode.GridVariables)
				{
					if (gridVar.ShouldShowInSelectedGrid() || gridVar.IsSelectedKey())
					{
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), gridVar.InternalName, gridVar.GetEffectiveVariableName());
					}
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}
			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			if (useSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();
		}

		// Returns the body of the header check-all click, and only when the newer check-all is
		// used. Every line whose checkbox differs from SelectedCheckAll is set to match it, so
		// checking the header checks all lines and unchecking it clears them all. Otherwise it
		// returns null.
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


		// Keeps the header box in step with the lines. The header is set to True and turned False
		// if any line is unchecked, so with three lines of which one is unchecked,
		// SelectedCheckAll ends False. The body is generated only with the newer check-all, and
		// null is returned otherwise.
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
			else
				return null;
		}
		#endregion

		#region IMethodsGenerator
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Every method gets null while drag and drop is off, the drop event included.
			if (this.AllowDragAndDrop == false)
				return null;

			// Only the drop event takes parameters: one per variable shown in the selected grid or
			// used as a selected key, in grid order, for example "&CustomerName, &CustomerCity".
			if (String.Equals(method.InternalId, "SelectedGridDrop"))
			{
				return String.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
			}
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		// Writes this node's part of the start-up code. It adds the old-style check-all title
		// where it applies, rebuilds Items from XMLItems, sets Reload, and hides XMLItems. Reload
		// must be True before the load event runs, or that event only reloads the existing lines
		// instead of rebuilding them from Items.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Runs only for grids without the newer check-all, and writes nothing otherwise. It sets
		// TitleFormat to 1 and sets a title holding an HTML checkbox whose click calls
		// checkallgrid with the checkbox variable's name. The header box therefore lives in the
		// column title rather than in SelectedCheckAll. The checkbox's class attribute is filled
		// with string.Empty.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				return;

			sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
		}
		
		#region IVariablesGenerator
		// Declares the variables this node needs, each tagged with the id that
		// GetVariableNameFromId resolves. Items takes the SDT collection type, and Item takes its
		// item level, named after the SDT plus Item. XMLItems is long text, the reload and
		// checkbox flags are Boolean, and the load counter is numeric. As an iterator, this method
		// throws only when enumeration starts, and it throws when the SDT is missing or its root
		// is not a collection.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts != null)
			{
				SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;
				if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
					throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);
				Variable v;

				v = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDT(v, sdt);
				yield return new FormVariable(v, "Items");

				v = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDTLevel(v, sdt, sdt.Name + "Item");
				yield return new FormVariable(v, "Item");

				v = new Variable(varParts);
				v.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(v, "XMLItems");

				v = new Variable(varParts);
				v.Type = eDBType.Boolean;
				yield return new FormVariable(v, "SelectedGrid_Reload");

				v = new Variable(varParts);
				v.Type = eDBType.Boolean;
				yield return new FormVariable(v, "SelectedGrid_MultiRowItemSelected");
		
				v = new Variable(varParts);
				v.Type = eDBType.NUMERIC;
				yield return new FormVariable(v, "SelectedGrid_LoadCount");

				// SelectedCheckAll exists only with the newer check-all, matching the controls and
				// events that use it.
				if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				{
					v = new Variable(varParts);
					v.Type = eDBType.Boolean;
					yield return new FormVariable(v, "SelectedCheckAll");
				}
			}
			else
				yield break;
		}
		#endregion

	#region Validation

		// Adds each problem to output and keeps checking, except in the SDT match step, which
		// returns false at the first grid variable missing from the SDT root. With no child grid,
		// only the missing-grid error is reported.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;
			if ((ChildGridNode != null))
			{
				SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				if (!(sdt.SDTStructure.Root.IsCollection))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new Jalnora.Common.Location.IPosition[] {new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)}));
					result = false;
				}

				bool selectedKeyFound = false;
				bool gridVariableVisibleFound = false;

				// A single pass with |= leaves each flag true if any variable qualifies.
				foreach (IGridVariableNode gridVar in this.ChildGridNode.GridVariables)
				{
					selectedKeyFound |= gridVar.IsSelectedKey();
					gridVariableVisibleFound |= gridVar.ShouldShowInSelectedGrid();
				}

				if (!(selectedKeyFound))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new Jalnora.Common.Location.IPosition[] {new FormDesignerPosition(ChildGridNode)}));
					result = false;
				}

				if (!(gridVariableVisibleFound))
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new Jalnora.Common.Location.IPosition[] {new FormDesignerPosition(ChildGridNode)}));
					result = false;
				}

				foreach (IGridVariableNode gridVar in ChildGridNode.GridVariables)
				{
					if ((gridVar.IsSelectedKey() || gridVar.ShouldShowInSelectedGrid()))
					{
						bool isInSDT = false;
						string attrName = gridVar.GetEffectiveVariableName();

						// Only direct leaf items of the SDT root are searched, and the name
						// comparison is exact and case-sensitive. An effective name CustomerId
						// matches a root item named CustomerId, but not customerId and not an item
						// inside a nested level.
						foreach (IStructureItem sdtItem in sdt.SDTStructure.Root.Items)
						{
							if (sdtItem.IsLeafItem && sdtItem is SDTItem && String.Equals((sdtItem as SDTItem).Name, attrName))
							{
								isInSDT = true;
								break;
							}
						}
						if (!(isInSDT))
						{
							output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, attrName), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] {new FormDesignerPosition(this)}));
							return false;
						}
					}
				}
			}
			else
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new Jalnora.Common.Location.IPosition[] {new FormDesignerPosition(this)}));
				result = false;
			}
			return result;
		}
		#endregion
		
		#region IGetRowsCells
		// Returns one row of three cell labels, in the same left-to-right order in which
		// GetWebForm emits its cells.
		public string[][] GetRowsCells()
		{
			return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}
		#endregion
		
		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
#endregion
