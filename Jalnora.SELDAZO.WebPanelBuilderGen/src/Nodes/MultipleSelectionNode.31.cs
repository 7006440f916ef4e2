/*
 * Builds a designer node for a multiple-selection control. The control has a child grid of source
 * rows, Remove and Add image buttons, and a second grid listing the chosen rows, all backed by a
 * collection SDT. The class attributes declare the variables, controls and events the node
 * contributes. GetVariables defines the variables, GetWebForm or GetAbstractWebForm emits the
 * layout, and the BaseDesignerNodeMethodImplementer methods emit event code. At runtime the chosen
 * rows live in the Items collection and travel between events as XML in XMLItems. Add, Remove and
 * Drop read it with FromXml, change Items, and write it back with ToXml. InternalValidateData
 * checks the grid child and the SDT before generation.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using System.Text;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using System.ComponentModel;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.HTMLSFL;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef attribute gives an internal id, which the code
	// resolves through GetVariableNameFromId, GetControlNameFromId or GetEventNameFromId. Each id
	// maps to a name template that embeds {InternalName}, so generated names carry the node's own
	// name. The ids used in the methods below, such as Items, XMLItems, GridSelectedItems and
	// Remove, must match these attribute ids.
	[VariableDef("Item", VariableVisibilityType_Enum.Private, "{InternalName}Item", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Private, "XMLItems_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Private, "Reload_{InternalName}", false)]
	[VariableDef("Items", VariableVisibilityType_Enum.Private, "{InternalName}Items", true)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Drop", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "SelectedGrid_{InternalName}", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_AddMultipleSelection({InternalName})'", false)]
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Private, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Private, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Private, "SelectedCheckAll_{InternalName}", false)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "SelectedUItemsMainTable_{InternalName}", true)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[ControlDef("AddItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "{InternalName}_Add", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "{InternalName}_Remove", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'IsInCollection({InternalName})'", false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Add({InternalName})'", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Remove({InternalName})'", true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{

		// The SDT must have a collection root. Its type defines the Items variable and its level
		// named after the SDT plus "Item" defines Item. GetVariables throws, and
		// InternalValidateData reports an error, when it is missing or not a collection.
		[NodePropertyDefinition(NotNull = true)]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT),AllowNone = false,AllowMissingObject = false)]
		public Jalnora.Architecture.Common.Objects.KBObjectReference SDT
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		// Shown only when the form uses a web form generator (see IsVisibleProperty). When true,
		// GetSelectedGrid wraps the selected grid in a Section_Scroll section sized by Width and
		// Height.
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { this.SetPropertyValue("Scroll", value); }
		}

		// Measure string checked by MeasureValidResolver. An empty value adds no HEIGHT entry to
		// the scroll section, and the value is ignored while Scroll is false.
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}
		
		// Measure string checked by MeasureValidResolver. An empty value adds no WIDTH entry to
		// the scroll section, and the value is ignored while Scroll is false.
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		// Class name passed to BeginGrid and BeginSimpleGrid for the selected-items grid. It is
		// read through GetClassType rather than the plain property bag, and defaults to
		// Grid_WorkWith.
		[DefaultValue("Grid_WorkWith")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		// Image for the Add button. Its default comes from the designer settings through
		// GetDefaultValue, and its EntityKey is written into the emitted image control in both
		// layouts.
		[NodePropertyDefinition(NotNull = true)]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference AddImage
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("AddImage"); }
			set { this.SetPropertyValue("AddImage", value); }
		}

		// Image for the Remove button. Its default comes from the designer settings through
		// GetDefaultValue, and its EntityKey is written into the emitted image control.
		[NodePropertyDefinition(NotNull = true)]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("RemoveImage"); }
			set { this.SetPropertyValue("RemoveImage", value); }
		}

		// Default comes from the designer settings. When true, the selected grid gets AllowDrag
		// and AllowDrop, and the Drop event gets both a body and a parameter list.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { this.SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Layout of the outer responsive table in GetAbstractWebForm. The default is built in
		// GetDefaultValue, and the property is visible only when no web form generator is set.
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		// Casts the root element to WebFormNode and splits the properties by layout. Scroll, Width
		// and Height belong to the generator-based layout, and ResponsiveSizes belongs to the
		// abstract one, so only one of the two sets is shown at a time.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					// Reads Scroll from the property bag passed in rather than from this node.
					// That way the visibility follows the value being edited, even before it is
					// stored.
					return propertyBag.GetPropertyValue<bool>("Scroll") && ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.None);
				case "Scroll":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.None);
				case "ResponsiveSizes":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.None);
			}

			// A property that carries a visible-resolver attribute but has no case above lands
			// here. It raises a designer exception that names the property and this node's path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Each handled name sets value and returns true. An unhandled name throws instead of
		// returning false, so any property given a default-value resolver needs a case here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AddImage":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddImage;
					return true;
				case "RemoveImage":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().RemoveImage;
					return true;
				case "AllowDragAndDrop":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllowDragAndDrop;
					return true;
				case "ResponsiveSizes":
					System.ComponentModel.TypeConverter converter = new ResponsiveSizesConverter();
					// Parses a fixed JSON layout through ResponsiveSizesConverter. It defines an
					// "sm" scale and an "lg" scale, each with one row of two cells. On sm the
					// first cell has width 50; on lg the first cell has no settings. In both, the
					// second cell has width 8 and offset 0.
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		// Allows at most one grid and at most one AttributesNode. Once any BaseGridNode child
		// exists, none of the three grid kinds is offered again, while the attributes node stays
		// available until it is added.
		protected override IEnumerable<System.Type> GetSupportChildsTypes()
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

		// With no children, the node offers three ways to create the grid. Once a grid exists, it
		// offers generating the data SDT instead. With only an AttributesNode child, neither set
		// is offered.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.Children.Count == 0)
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

		// Returns a new dictionary on each call. Callers can therefore change it freely;
		// GetSelectedGrid clears it and reuses it for column properties. The AllowDrag and
		// AllowDrop entries appear only when drag and drop is enabled.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string,object> properties = new Dictionary<string, object>();
			properties.Add("Sortable", false);
			if (this.AllowDragAndDrop)
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}
			return properties;
		}

		private BaseGridNode ChildGridNode
		{
			// Finds the grid among the children; the supported child types allow a grid and an
			// attributes node in any order.
			get { return GetChildByType<BaseGridNode>(); }
		}
		// Emits an HTML table with one row and three cells: the source grid, then the Remove and
		// Add images, then the hidden XMLItems variable followed by the selected grid. Without a
		// grid child, it throws instead of emitting anything.
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{

			if (GetChildByType<BaseGridNode>() != null)
			{
				
				StringBuilder webFormContent = new StringBuilder();
				webFormContent.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, string.Empty));
				webFormContent.Append("<TR>");
				webFormContent.Append("<TD valign=\"top\">");
				webFormContent.Append( this.ChildGridNode.GetWebForm(webFormPart));
				webFormContent.Append("</TD>");
				webFormContent.Append("<TD>");
				//Web Form Parameters
				Dictionary<string, object> properties = new Dictionary<string, object>();
				// The settings supply both tooltips. A tooltip is always passed to Image, but an
				// alt attribute is added only when the tooltip is not empty.
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
				}
				// The Remove image is named {InternalName}_Remove, and its event comes from the
				// Remove method id, so a click runs the code from GenerateRemoveMethod.
				webFormContent.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));
				 
				//Web Form Parameters
				properties = new Dictionary<string, object>();
				// Uses a new dictionary here, so the Remove image's alt value does not carry over
				// into the Add image.
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
				}
				webFormContent.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
				
				webFormContent.Append("</TD>");

				webFormContent.Append("<TD valign=\"top\">");
				// XMLItems sits in the form so the serialized collection is carried with the page
				// between events. AppendInitializationCode then sets it invisible.
				webFormContent.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				webFormContent.Append(this.GetSelectedGrid(webFormPart));
				webFormContent.Append("</TD>");
				webFormContent.Append("</TR>");
				webFormContent.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
				return webFormContent.ToString();
			}
			else
			{
				// Reports the missing grid child using the node's Name, the same message
				// InternalValidateData uses.
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}
		}

		// Builds the HTML selected grid in nested layers. An outer section holds an optional
		// check-all table, the grid with a checkbox column and read-only data columns, and an
		// optional section for the attributes node.
		private string GetSelectedGrid(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder grid = null;
			Dictionary<string, object>  gridProperties = null;
			Dictionary<string, object> sectionProperties = null;
			string sectionTitle;
			WebPanelDesignerSettings settings;
			grid = new StringBuilder();
			gridProperties = this.GetPropertiesForSelectedGrid();
			sectionProperties = new Dictionary<string, object>();
			sectionTitle = string.Empty;
			// When Scroll is false, the section title stays empty and no size entries are added.
			// Width and Height are then ignored even if they are set.
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					sectionProperties.Add("WIDTH", this.Width);
				}
				if (!string.IsNullOrEmpty(this.Height))
				{
					sectionProperties.Add("HEIGHT", this.Height);
				}
				//Uses a scrolling section so the grid can have an independent scroll.
				sectionTitle = "Section_Scroll";
			}
			grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("", sectionTitle, sectionProperties));

			settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// The child grid decides whether the newer check-all is used. The same test at the end
			// of the method closes the wrapper table, so both calls must agree, or the markup
			// would be left unbalanced.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
				grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			}

			grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Odd_Even, null, null, gridProperties));
			// The first column is the row checkbox. The generated Remove, CheckAll and
			// SelectedClick code reads and writes this variable row by row.
			grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// The dictionary already handed to BeginGrid is cleared and reused as the column
			// properties, making every data column read-only.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);

			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				// Key variables are emitted even when they are not meant to be shown, because the
				// generated Remove code compares key columns row by row. ShouldShowInSelectedGrid
				// is passed along for each column.
				if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
					grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(node.SelectedVariableName, "Attribute_Grid", node.Description, node.ShouldShowInSelectedGrid(), null, gridProperties));
			}
			grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
				grid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			// When an attributes child exists, its form goes in its own section below the grid.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				grid.Append(WebFormHelper.BeginSection());
				grid.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				grid.Append(WebFormHelper.EndSection());
			}
			// Closes the outer section opened by BeginSection at the start of this method.
			grid.Append(WebFormHelper.EndSection());
			return grid.ToString();
			
		}
		// Responsive form of GetWebForm. The outer table uses ResponsiveSizes and has three cells,
		// matching the labels in GetRowsCells. The cells hold the source grid, an action table
		// with Remove in the first row and Add in the second, and a table with XMLItems and the
		// selected grid.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			
			//If the child node is a Grid Get the grid webform
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder selectedGrid = new StringBuilder();
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				selectedGrid.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				selectedGrid.Append(WebLayoutHelper.BeginTableRow());
				// The source grid's cell is aligned to the top so that it lines up with the
				// selected grid when their heights differ.
				selectedGrid.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				
				selectedGrid.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				selectedGrid.Append(WebLayoutHelper.EndTableCell());
				#region MultipleSelectionActions
				selectedGrid.Append(WebLayoutHelper.BeginTableCell());
				//Action BLock
				selectedGrid.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				selectedGrid.Append(WebLayoutHelper.BeginTableRow());
				selectedGrid.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> imageProperties = new Dictionary<string, object>();
				// In this layout the tooltip becomes both alt and title, and each is added only
				// when the tooltip is not empty.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					imageProperties.Add("alt", settings.RemoveImageTooltip);
					imageProperties.Add("title", settings.RemoveImageTooltip);
				}
				// eventGX carries the Remove event name to the image. It is set whether or not a
				// tooltip exists, so the button always raises the event.
				imageProperties.Add("eventGX", this.GetEventNameFromId("Remove"));
				selectedGrid.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), imageProperties));
				selectedGrid.Append(WebLayoutHelper.EndTableCell());
				selectedGrid.Append(WebLayoutHelper.EndTableRow());
				selectedGrid.Append(WebLayoutHelper.BeginTableRow());
				selectedGrid.Append(WebLayoutHelper.BeginTableCell());
				imageProperties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					imageProperties.Add("alt", settings.AddImageToolTip);
					imageProperties.Add("title", settings.AddImageToolTip);
				}
				imageProperties.Add("eventGX", this.GetEventNameFromId("Add"));
				selectedGrid.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), imageProperties));
				selectedGrid.Append(WebLayoutHelper.EndTableCell());
				selectedGrid.Append(WebLayoutHelper.EndTableRow());
				selectedGrid.Append(WebLayoutHelper.EndResponsiveTable());
				selectedGrid.Append(WebLayoutHelper.EndTableCell());
				#endregion
				#region SelectedItems
				//This level contains all the selected items.
				selectedGrid.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				// This table keeps the XMLItems variable and the selected grid side by side in a
				// single row.
				selectedGrid.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				selectedGrid.Append(WebLayoutHelper.BeginTableRow());
				selectedGrid.Append(WebLayoutHelper.BeginTableCell());
				selectedGrid.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
				selectedGrid.Append(WebLayoutHelper.EndTableCell());
				selectedGrid.Append(WebLayoutHelper.BeginTableCell());
				
				selectedGrid.Append(this.GetAbstractSelectedGrid(webFormPart, settings));
				
				selectedGrid.Append(WebLayoutHelper.EndTableCell());
				selectedGrid.Append(WebLayoutHelper.EndTableRow());
				selectedGrid.Append(WebLayoutHelper.EndTable());
				selectedGrid.Append(WebLayoutHelper.EndTableCell());
				#endregion
				selectedGrid.Append(WebLayoutHelper.EndTableRow());
				selectedGrid.Append(WebLayoutHelper.EndResponsiveTable());
				return selectedGrid.ToString();
			}
			else
			{
				// Same error as GetWebForm when the node has no grid child.
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}
		}

		/// <summary>
		/// Generates the Abstract Selected Grid Definition
		/// </summary>
		public string GetAbstractSelectedGrid(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			// Builds the selected grid for the responsive layout. A container table holds the
			// optional check-all wrapper and the grid. When an attributes child exists, a second
			// row holds it in its own responsive table.
			StringBuilder grid = null;
			Dictionary<string, object> gridProperties = null;
			Dictionary<string, object> selectionColumnProperties = null;
			Dictionary<string, object> checkAllProperties = null;
			grid = new StringBuilder();
			gridProperties = this.GetPropertiesForSelectedGrid();
			grid.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			grid.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			grid.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
			// This test must match the one after EndSimpleGrid, which closes this wrapper table.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				grid.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				grid.Append(WebLayoutHelper.BeginTableRow());
				grid.Append(WebLayoutHelper.BeginTableCell());
				checkAllProperties = new Dictionary<string, object>();
				// Hides the check-all variable's label, so only the checkbox shows above the grid.
				checkAllProperties["labelPosition"] = "None";
				grid.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
				grid.Append(WebLayoutHelper.EndTableCell());
				grid.Append(WebLayoutHelper.BeginTableCell());
			}
			grid.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, gridProperties));
			selectionColumnProperties = new Dictionary<string, object>();
			selectionColumnProperties["ColumnClass"] = "LanviRaGridColumn";
			// The selection checkbox column uses the CheckBoxInGrid class and the
			// LanviRaGridColumn column class.
			grid.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, selectionColumnProperties));
			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
				{
					Dictionary<string, object> colProps = new Dictionary<string, object>();
					// VariableNode columns start from their own grid-variable properties; other
					// node kinds start empty. The four keys set below then override whatever was
					// there.
					if (node is VariableNode)
					{
						colProps = (node as VariableNode).GetPropertiesForGridVariable();
					}
					colProps["ReturnOnClick"] = false;
					colProps["ColReadOnly"] = true;
					// Builds the column's responsive classes from the node's ShowIn flags for each
					// screen size and joins them with spaces into one class string.
					colProps["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, node.ShowInExtraSmall, node.ShowInSmall, node.ShowInMedium, node.ShowInLarge).ToArray());
					// Column visibility here comes from node.Visible. Key columns are still
					// emitted so the generated Remove code can compare them.
					colProps["ColVisible"] = node.Visible;
					grid.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(node.SelectedVariableName, "Attribute_Grid", node.Description, null, colProps));
				}
			}
			grid.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				grid.Append(WebLayoutHelper.EndTableCell());
				grid.Append(WebLayoutHelper.EndTableRow());
				grid.Append(WebLayoutHelper.EndTable());
			}
			grid.Append(WebLayoutHelper.EndTableCell());
			grid.Append(WebLayoutHelper.EndTableRow());
			// The attributes child gets its own row and responsive table under the grid.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				grid.Append(WebLayoutHelper.BeginTableRow());
				grid.Append(WebLayoutHelper.BeginTableCell());
				grid.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				grid.Append(WebLayoutHelper.BeginTableRow());
				grid.Append(WebLayoutHelper.BeginTableCell());
				grid.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				grid.Append(WebLayoutHelper.EndTableCell());
				grid.Append(WebLayoutHelper.EndTableRow());
				grid.Append(WebLayoutHelper.EndResponsiveTable());
				grid.Append(WebLayoutHelper.EndTableCell());
				grid.Append(WebLayoutHelper.EndTableRow());
			}
			grid.Append(WebLayoutHelper.EndResponsiveTable());
			return grid.ToString();
		}
		// Implements both user subroutines with a one-line comment as their body. Add and Drop
		// call U_AddMultipleSelection, and Remove calls U_RemoveMultipleSelection, each after
		// Items has been updated.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}
		// Returns null when drag and drop is off. Otherwise the body adds the dropped row to Items
		// unless IsInCollection finds its key already there. The dropped values arrive as the
		// parameters built by GetMethodParameters.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (this.AllowDragAndDrop)
			{
				bool isWebForm;
				StringBuilder method;
				isWebForm = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				method = new StringBuilder();
				// Rebuilds Items from XMLItems first, because the collection lives only in its XML
				// form between events.
				method.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				// IsInCollection sets the root form's InCollection variable, which the next line
				// tests.
				method.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
				method.AppendFormat("If not &{0}\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
				method.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
				{
					if (node.ShouldShowInSelectedGrid() || node.IsSelectedKey())
						method.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), node.InternalName);
				}
				method.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				// Reserializes inside the If, so XMLItems changes only when a new item was added.
				method.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				method.AppendLine("EndIf");
				// Clears the child grid's ItemSelected flag after the drop.
				method.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
				method.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
				{
					// When the child grid uses the newer row selection, it appends its own
					// remove-item code to this same body.
					this.ChildGridNode.GenerateRemoveItemSubroutine(method);
				}
				// With smooth UX, both grids are refreshed so that the moved row shows in both.
				if (isWebForm)
				{
					method.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
					method.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
				}
				
				return method.ToString();
			}
			return null;
		}
		// Gives LoadOtherColumns an empty body. SelectedGridLoad calls it for each row loaded from
		// Items, which leaves a place to fill extra columns.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Emits the selected grid's Load event in two modes. When Reload is False, each existing
		// line is loaded again as it is. When Reload is True, rows are built from Items by a
		// 1-based index. With three items, LoadCount runs 1, 2, 3, then 4 > 3 exits, so three rows
		// load. With an empty Items, 1 > 0 exits at once.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder method = new StringBuilder();
			// Resets the check-all header on every load when the newer check-all is used.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				method.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
			}
			method.AppendFormat("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload"));
			method.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId("GridSelectedItems"));
			method.Append("\r\n\t\tLoad");
			method.Append("\r\n\tEndFor");
			method.Append("\r\nElse");
			method.AppendFormat("\r\n\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			method.Append("\r\n\tDo While True");
			method.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			method.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
			method.Append("\r\n\t\t\texit");
			method.AppendLine("\r\n\t\tEndIf");
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// Clears each row's checkbox before the row is loaded, but only with the newer
				// check-all.
				method.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}
			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
					method.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", node.SelectedVariableName, this.GetVariableNameFromId("Items"),  this.GetVariableNameFromId("SelectedGrid_LoadCount"), node.InternalName);	
			}
			method.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			method.Append("\r\n\t\tLoad");
			method.AppendLine("\r\n\tEndDo");
			method.Append("\r\nEndIf");
			return method.ToString();
		}
		// Emits a loop that sets the root form's InCollection variable to True when some Item
		// matches every selected-key variable. The keys are joined with And: for keys A and B the
		// test reads &A = &{Item}.A And &B = &{Item}.B. It compares the source grid's effective
		// variable names.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder method = new StringBuilder();
			List<string> conditions;
			method.AppendFormat("&{0} = False\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			method.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			method.Append("\tIf ");
			conditions = new List<string>();
			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.IsSelectedKey())
					conditions.Add(string.Format("&{0} = &{1}.{2}", node.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), node.InternalName));
			}
			// With no key variables the If gets no condition. InternalValidateData reports a grid
			// with no key as an error.
			method.AppendLine(string.Join(" And ", conditions.ToArray()));
			method.AppendFormat("\t\t&{0} = True\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			method.AppendLine("\t\texit");
			method.Append("\tEndIf\r\n");
			method.Append("EndFor\r\n");
			return method.ToString();
		}
		// Emits the Remove event. For each checked row of the selected grid, the code finds the
		// Item whose keys match the row's selected variables, then removes it by index. Afterwards
		// it reserializes Items to XMLItems, runs the user subroutine, and refreshes both grids
		// under smooth UX.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool isWebForm;
			StringBuilder method;
			List<string> conditions;
			isWebForm = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			method = new StringBuilder();
			method.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			method.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			method.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// LoadCount is reused here as the found index. It is reset to 0 before each search and
			// tested for <> 0 afterwards, so a checked row with no match removes nothing.
			method.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			method.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			method.Append("\r\n\t\t\tIf ");
			conditions = new List<string>();
			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.IsSelectedKey())
					conditions.Add(string.Format("&{0} = &{1}.{2}", node.SelectedVariableName, this.GetVariableNameFromId("Item"), node.InternalName));
			}
			method.Append(string.Join(" And ", conditions.ToArray()));
			method.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			method.Append("\r\n\t\t\t\texit");
			method.Append("\r\n\t\t\tEndIf");
			method.Append("\r\n\t\tEndFor");
			method.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			method.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			method.Append("\r\n\t\tEndIf");
			method.Append("\r\n\tEndIf");
			method.Append("\r\nEndFor");
			// Clears the checkbox variable once all checked rows have been handled.
			method.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			method.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			method.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));
			if (isWebForm)
			{
				method.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				method.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return method.ToString();
		}
		// Emits the Add event, which loads every row returned by the child grid's multirow
		// iterator into Items. The newer row-selection path wraps the loop in BaseStandaloneAction
		// scope and clear code based on AddActionRowSelectionScope, and copies row-selection
		// variables. The older path copies effective variables and clears ItemSelected.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			StringBuilder method;
			bool isWebForm;
			WebPanelDesignerSettings settings;
			isWebForm = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			method = new StringBuilder();
			method.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(method, this.ChildGridNode, settings.AddActionRowSelectionScope);
				method.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				method.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				method.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				method.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
				{
					// On the newer path, only variables that generate a row-selection variable are
					// copied; other key or shown fields of the new Item stay unset.
					if ((node.ShouldShowInSelectedGrid() || node.IsSelectedKey()) && node.GenerateRowSelectionVariable)
						method.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + node.InternalName + " = &" + node.GridRowSelectionVariableName);
				}
				method.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				// The iterator advances at the end of the loop body, so the While test sees
				// whether a next row exists.
				method.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				method.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(method, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				method.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				method.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				method.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				method.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
				{
					if (node.ShouldShowInSelectedGrid() || node.IsSelectedKey())
						method.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), node.InternalName, node.GetEffectiveVariableName());
				}
				method.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				method.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				method.AppendFormat("EndDo\r\n");
				method.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}
			// Serializes before calling the user subroutine, so the subroutine sees the updated
			// XMLItems.
			method.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			method.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			// Serializes again after the user subroutine, so any change it makes to Items is also
			// stored.
			method.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			if (isWebForm)
			{
				method.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				method.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}

			return method.ToString();
		}
		
		// Emits the header click. Each row whose checkbox differs from the header is set to the
		// header's value. Returns null without the newer check-all, which leaves the event without
		// a body.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder method = new StringBuilder();
				method.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				method.AppendLine(string.Format("If &{0} <> &{1}", this.GetVariableNameFromId("SelectedCheckAll"), this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				method.AppendLine(string.Format("&{0} = &{1} ", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), this.GetVariableNameFromId("SelectedCheckAll")));
				method.AppendLine("EndIf");
				method.AppendLine("EndFor");

				return method.ToString();
			}
			else
				return null;
		}
		// Emits the row checkbox click, which recomputes the header. The header starts True and
		// turns False if any row is unchecked. For example, three rows with one unchecked give
		// False. An empty grid leaves the header True.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder method = new StringBuilder();
				method.AppendLine(string.Format("&{0} = True",this.GetVariableNameFromId("SelectedCheckAll")));
				method.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				method.AppendLine("If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				method.AppendLine(string.Format("&{0} = False", this.GetVariableNameFromId("SelectedCheckAll")));
				method.AppendLine("EndIf");
				method.AppendLine("EndFor");
				return method.ToString();
			}
			else
			return null;
		}
		
		// Only SelectedGridDrop gets parameters, and only when drag and drop is enabled. They are
		// the InternalNames of the shown or key variables, in grid order, for example "&A, &B".
		// They use the same filter as the Drop body's assignments.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!this.AllowDragAndDrop)
			{
				return null;
			}
			if (method.InternalId == "SelectedGridDrop")
				return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
			return null;
		}
		
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		
		// Emits the form's startup code for this node. It adds the deprecated header checkbox when
		// needed, rebuilds Items from XMLItems, sets Reload to True so the next selected-grid load
		// builds rows from Items, and hides XMLItems.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}
		
		// Used only when the root form asks for the deprecated multirow logic. The checkbox column
		// title becomes raw HTML for an allbox checkbox whose click calls checkallgrid with this
		// column's variable name. The class attribute is left empty.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}
		// When varParts is null, the iterator yields nothing. Otherwise it yields six variables,
		// plus SelectedCheckAll with the newer check-all, so six or seven in all. Being an
		// iterator, it throws for a missing or non-collection SDT only once enumeration reaches
		// that check. Item is typed on the SDT level named after the SDT plus "Item", such as
		// ProductsItem for Products.
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varParts)
		{

			if (varParts != null)
			{
				Jalnora.Genexus.Common.Variable variable;
				Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
				if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
					throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

				variable = new Jalnora.Genexus.Common.Variable(varParts);
				CommonHelpers.DefineVariableOnSDT(variable, sdt);
				yield return new FormVariable(variable, "Items");

				variable = new Jalnora.Genexus.Common.Variable(varParts);
				CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdt.Name + "Item");
				yield return new FormVariable(variable, "Item");

				variable = new Jalnora.Genexus.Common.Variable(varParts);
				// Long text type, so XMLItems can hold the whole serialized collection.
				variable.Type = Jalnora.Genexus.Common.eDBType.LONGVARCHAR;
				yield return new FormVariable(variable, "XMLItems");

				variable = new Jalnora.Genexus.Common.Variable(varParts);
				variable.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(variable, "SelectedGrid_Reload");

				variable = new Jalnora.Genexus.Common.Variable(varParts);
				variable.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

				variable = new Jalnora.Genexus.Common.Variable(varParts);
				// A short integer serves both as the load loop counter and as the index Remove
				// finds.
				variable.Type = Jalnora.Genexus.Common.eDBType.SHORT;
				yield return new FormVariable(variable, "SelectedGrid_LoadCount");

				if(this.ChildGridNode.ShouldGenerateNewCheckAll())
				{
					variable = new Jalnora.Genexus.Common.Variable(varParts);
					variable.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
					yield return new FormVariable(variable, "SelectedCheckAll");	
				}
			}
			else
				yield break;
		}
		// Stops at once when there is no grid child. It then reports SDT problems, requires at
		// least one key variable and at least one shown variable, and checks that each key or
		// shown variable has a same-named leaf item at the SDT root. It stops at the first
		// variable without a match.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool containsKey, containsVisibleVariable, result;
			Jalnora.Genexus.Common.Objects.SDT pSDT;
			result = true;
			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
				result = false;
				return result;
			}

			// A missing SDT makes the cast give null; the property is marked not null, and a
			// missing SDT is reported as an error here.
			pSDT = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (pSDT == null || !pSDT.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection , MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this, Messages.SDT)));
				result = false;
				// When the SDT exists but is not a collection, the checks go on, so grid problems
				// are reported in the same pass while the result stays false.
				if (pSDT == null)
					return result;
			}
			containsKey = false;
			containsVisibleVariable = false;
			// Both flags are ORed over every grid variable, so one key anywhere and one shown
			// variable anywhere are enough.
			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				containsKey |= node.IsSelectedKey();
				containsVisibleVariable |= node.ShouldShowInSelectedGrid();
			}
			if (!containsKey)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this.ChildGridNode)));
				result = false;
			}

			if (!containsVisibleVariable)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this.ChildGridNode)));
				result = false;
			}

			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
				{
					string varname = node.GetEffectiveVariableName();
					bool found = false;
					// Searches only leaf items directly under the SDT root, comparing names with
					// ordinal, case-sensitive equality.
					foreach (Jalnora.Common.Helpers.Structure.IStructureItem structItem in pSDT.SDTStructure.Root.Items)
					{
						if (structItem.IsLeafItem && structItem is Jalnora.Genexus.Common.Parts.SDT.SDTItem)
						{	if (string.Equals((structItem as Jalnora.Genexus.Common.Parts.SDT.SDTItem).Name,varname))
							{
								found = true;
								break;
							}
						}
					}
					if (!found)
					{
						output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables,varname), MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
						// Returns false at the first variable with no matching SDT item, so later
						// mismatches are not reported in this pass.
						return false;
					}
				}
			}
			return result;
		}

		// One header row with three labels, matching the three cells that GetAbstractWebForm
		// emits.
		public string[][] GetRowsCells()
		{
			return new string[][]
            {
				new string[] { 
					"Original Grid" 
					,"Selector Buttons"
					,"Selected Grid"
				},
			};
		}

		// Returns a fixed id for this node's help page.
		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
