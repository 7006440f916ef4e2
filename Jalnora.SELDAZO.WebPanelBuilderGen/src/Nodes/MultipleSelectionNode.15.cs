/*
 * Builds a designer node for a dual-grid selection pattern: the user marks rows in a source grid
 * child and moves them into a second "selected items" grid, which is backed by a collection SDT.
 * The class attributes declare the controls, variables and events the node contributes.
 * GetVariables creates those variables from the chosen SDT, and GetWebForm or GetAbstractWebForm
 * lays out the source grid, the Remove and Add images and the selected grid. The Generate* methods
 * emit event code for the web panel. The Add, Remove and Drop events restore Items from the
 * XMLItems text variable and write it back at the end, so XMLItems carries the selection between
 * events. Grid variables that are selection keys identify rows, and variables marked
 * ShouldShowInSelectedGrid are copied as columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef and MethodDef attributes give each generated control, variable
	// and event an internal id and a name template containing {InternalName}, so every node
	// instance gets its own names; the methods below look them up by id through
	// GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Control, ControlVisibilityType_Enum.PropertyDriven, "SelectedGrid_{InternalName}", false)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.PropertyDriven, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.PropertyDriven, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.PropertyDriven, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("AddItem", ControlType_Enum.Control, ControlVisibilityType_Enum.PropertyDriven, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Control, ControlVisibilityType_Enum.PropertyDriven, "{InternalName}_Add", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.PropertyDriven, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.PropertyDriven, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.PropertyDriven, "SelectedUItemsMainTable_{InternalName}", true)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.PropertyDriven, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.PropertyDriven, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.PropertyDriven, "Reload_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.PropertyDriven, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("Items", VariableVisibilityType_Enum.PropertyDriven, "{InternalName}Items", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.PropertyDriven, "XMLItems_{InternalName}", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.PropertyDriven, "{InternalName}Item", true)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.PropertyDriven, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.PropertyDriven, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.PropertyDriven, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PropertyDriven, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.PropertyDriven, "'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.PropertyDriven, "'Remove({InternalName})'", true)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.MethodFixedRootName, MethodVisibilityType_Enum.Always, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("IsInCollection", MethodType_Enum.MethodFixedRootName, MethodVisibilityType_Enum.PropertyDriven, "'IsInCollection({InternalName})'", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.MethodFixedRootName, MethodVisibilityType_Enum.Always, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.MethodFixedRootName, MethodVisibilityType_Enum.Always, "'U_AddMultipleSelection({InternalName})'", false)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// Required reference to a structured data type. GetVariables and InternalValidateData both
		// demand that its root be a collection, and validation also requires its first-level leaf
		// items to be named after the selected-grid columns.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowMissingObject = false, AllowNone = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Switches the classic selected grid into a scrolling section. IsVisibleProperty shows it
		// only when the form's generator is not Abstract, and it also gates whether Width and
		// Height are visible and used.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Emitted as the HEIGHT attribute of the scroll section only when Scroll is on and the
		// value is non-empty; MeasureValidResolver checks its format.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Emitted as the WIDTH attribute under the same rule as Height: Scroll must be on and the
		// value non-empty.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// CSS class passed as ToString() to the selected grid in both layouts; the getter reads
		// through GetClassType rather than the plain property bag.
		[NodePropertyDefinition]
		[DefaultValue("Grid_WorkWith")]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
		#region Images 

		// Image for the Add action. It must be set, because both layouts read its EntityKey
		// directly; its default is copied from the form's designer settings in GetDefaultValue.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// Image for the Remove action, with the same requirement and default source as AddImage.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}
		#endregion

		// When true, the selected grid gets AllowDrag and AllowDrop, the Drop event gets a body
		// and parameters, and otherwise those are left out; the default comes from the designer
		// settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Sizes of the outer responsive table in the abstract layout only; IsVisibleProperty shows
		// it only for the Abstract generator, and GetDefaultValue supplies a fixed default.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}


		// Decides property visibility in the designer from the root form's generator. With the
		// Abstract generator, Scroll, Width and Height are hidden and ResponsiveSizes is shown;
		// with any other generator the reverse holds, and Width and Height additionally need
		// Scroll true. A property name outside these four throws, so a resolver attribute added
		// without a matching case fails at once.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Scroll")
			{
				return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
			}
			else if (propertyName == "Width" || propertyName == "Height")
			{
				// Scroll is read from the property bag being evaluated, not from this node's own
				// property.
				if (propertyBag.GetPropertyValue<bool>("Scroll"))
				{
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
				}
				return false; 
			}
			else if (propertyName == "ResponsiveSizes")
			{
				return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}



		// Supplies defaults for the properties that carry a default-value resolver. The images and
		// the drag flag are read from the form's WebPanelDesignerSettings at the time of the call.
		// Each handled name sets value and returns true; an unhandled name throws instead of
		// returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "AddImage")
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				value = settings.AddImage;
			}
			else if (propertyName == "RemoveImage")
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				value = settings.RemoveImage;
			}
			else if (propertyName == "AllowDragAndDrop")
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				value = settings.AllowDragAndDrop;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				// The converter parses a fixed JSON list: for scale "sm", one row of two cells,
				// the first with width 50 and the second with width 8 and offset 0; for scale
				// "lg", the first cell has no sizes and the second again has width 8 and offset 0.
				ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
				value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}

		// Lists the child types that can still be added. All three grid kinds are offered while no
		// grid child exists, and AttributesNode is offered while none exists, so a second grid or
		// a second attributes node is not offered.
		protected override IEnumerable<System.Type> GetSupportChildsTypes()
		{
			if (base.GetChildByType<BaseGridNode>() == null)
			{
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}
			if (base.GetChildByType<AttributesNode>() == null)
			{
				yield return typeof(AttributesNode);
			}
		}
		// A node with no children offers the three ways to create its grid; once a grid child
		// exists it offers generating the data SDT. A node whose only child is an AttributesNode
		// gets neither set, because it is not empty and has no grid.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			BaseDesignerNode root = this;

			if (root.Children.Count == 0)
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
			}
			if (root.GetChildByType<BaseGridNode>() != null)
			{
				yield return new CommandGenerateDataSDT();
			}
		}
		// Returns a new dictionary on each call because the callers change it afterwards:
		// GetSelectedGrid clears it for column use. The selected grid is never sortable, and drag
		// and drop are both enabled only when AllowDragAndDrop is on.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			var properties = new Dictionary<string, object>();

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
			get
			{
				// Returns the grid child, or null when the node has no grid child. Every generator
				// below relies on this grid.
				return GetChildByType<BaseGridNode>();
			}
		}
		// Classic layout: one table row with three cells holding the source grid, the Remove and
		// Add images, and the XMLItems variable followed by the selected grid. The images are
		// named from InternalName with the _Remove and _Add suffixes, and their clicks are bound
		// to the Remove and Add events. Without a grid child it throws, naming the node, because
		// every cell depends on that grid.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, string.Empty));
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(this.ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");
				sb.Append("<TD>");
				// The alt entry is added only for a non-empty tooltip, while the tooltip itself is
				// still passed to Image as an argument.
				var properties = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
				}
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(String.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));
				// A new dictionary keeps the Remove image's alt text from being applied to the Add
				// image.
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
				}
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(String.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
				sb.Append("</TD>");
				sb.Append("<TD valign=\"top\">");
				// XMLItems sits in the form beside the selected grid; the event code reads and
				// writes it as the serialized selection, and AppendInitializationCode hides it.
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
				return sb.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}

		}
		// Builds the classic selected grid inside a section, with an optional check-all table
		// around it, then a selection checkbox column and one read-only column per grid variable
		// that is a key or is shown, and finally the attributes node in its own section. Key-only
		// columns are still emitted, with ShouldShowInSelectedGrid passed as false in the fourth
		// argument of GridVariable.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties, controlAttributes;
			string sectionClass;

			properties = GetPropertiesForSelectedGrid();
			controlAttributes = new Dictionary<string, object>();
			sectionClass = string.Empty;
			// Example: Scroll on, Width "300px", Height "" gives attributes {WIDTH=300px} and
			// class Section_Scroll. With Scroll off, both sizes are ignored even when they are
			// set, and the section gets no class.
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					controlAttributes.Add("WIDTH", this.Width);
				}
				if (!string.IsNullOrEmpty(this.Height))
				{
					controlAttributes.Add("HEIGHT", this.Height);
				}
				sectionClass = "Section_Scroll";
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("", sectionClass, controlAttributes));
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			// ShouldGenerateNewCheckAll is tested here and again after EndGrid; both tests must
			// agree so that the table, row and cell opened here are closed in the right place.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				// Checkall
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(
				this.GetControlNameFromId("GridSelectedItems"),
				this.Theme.ToString(),
				string.Empty,
				string.Empty,
				0,
				Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Report,
				null,
				null,
				properties));
			// The selection checkbox column comes before the data columns; the Remove, CheckAll
			// and SelectedClick events read this variable line by line.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// The dictionary held the grid-level entries (Sortable, AllowDrag, AllowDrop) already
			// passed to BeginGrid; it is cleared and reused so ColReadOnly is the only entry
			// applied to every data column.
			properties.Clear();
			properties.Add("ColReadOnly", true);

			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
			{
				// The same key-or-shown filter is used by Load, Drop, Add, the Drop parameters and
				// validation, which keeps the columns, the SDT fields and the generated
				// assignments in step. Example: Id (key, not shown), Name (shown) and Price
				// (neither) give columns for Id and Name only.
				if (!varNode.IsSelectedKey() && !varNode.ShouldShowInSelectedGrid())
				{
					continue;
				}
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, varNode.ShouldShowInSelectedGrid(), null, properties));
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			// The attributes node, when present, is rendered below the grid in a section of its
			// own.
			if (GetChildByType<AttributesNode>() != null)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
				sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}
		// Responsive counterpart of GetWebForm. It builds an outer responsive table sized by
		// ResponsiveSizes with one row of three cells: the source grid aligned to the top, a
		// nested table of action images, and a table holding XMLItems and the selected grid. The
		// images carry their event in an eventGX property rather than as an argument. Without a
		// grid child it throws the same error as the classic layout.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				// Grid 
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				// Use a responsive table to have the remove and add action separated, otherwise it stays in the same line in GeneXus UX
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				//Remove item
				var properties = new Dictionary<string, object>();
				// Both alt and title are set only for a non-empty tooltip, but eventGX is always
				// added, so the image is bound to the Remove event either way.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Remove"));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				//Add item
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				// A new dictionary keeps the Remove image's eventGX and tooltip from being applied
				// to the Add image.
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Add"));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), properties));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				//Selected grid
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());

				return sb.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}

		}

		// Responsive selected grid. It sits in a container responsive table whose first row holds
		// the optional check-all table and the simple grid, and a second row, added only when an
		// AttributesNode exists, holds that node in its own responsive table. The check-all test
		// appears before and after the grid so the wrapper tags it opens are closed again.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties, checkAllProperties, selectionProperties;

			properties = GetPropertiesForSelectedGrid();
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				checkAllProperties = new Dictionary<string, object>();
				// labelPosition None renders the check-all checkbox without a label.
				checkAllProperties["labelPosition"] = "None";
				// Checkall
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(
				this.GetControlNameFromId("GridSelectedItems"),
				this.Theme.ToString(),
				string.Empty,
				string.Empty,
				properties));
			selectionProperties = new Dictionary<string, object>();
			selectionProperties["ColumnClass"] = "LanviRaGridColumn";
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, selectionProperties));

			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
			{
				if (!varNode.IsSelectedKey() && !varNode.ShouldShowInSelectedGrid())
				{
					continue;
				}
				// Each column starts from a new dictionary: a VariableNode supplies its own grid
				// properties, and any other node starts empty. The four entries written next
				// override whatever that base contained, so columns are always read-only and do
				// not return on click. Column visibility here comes from the variable's Visible
				// flag.
				properties = new Dictionary<string, object>();
				if (varNode is VariableNode)
				{
					properties = (varNode as VariableNode).GetPropertiesForGridVariable();
				}
				properties["ReturnOnClick"] = false;
				properties["ColReadOnly"] = true;
				// The four breakpoint flags decide which responsive classes
				// GetResponsiveColumnClasses returns; the list is joined with spaces into one
				// ColumnClass value.
				properties["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
				properties["ColVisible"] = varNode.Visible;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, null, properties));
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			if (GetChildByType<AttributesNode>() != null)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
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
		// Implements both user hook subroutines with only a placeholder comment line. The
		// generated Add and Drop code calls U_AddMultipleSelection, and Remove calls
		// U_RemoveMultipleSelection, after Items has changed, so code written in the hooks sees
		// the updated collection.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Drop event body, produced only when drag and drop is allowed and null otherwise, which
		// matches GetMethodParameters returning no parameters in that case. The code restores
		// Items and runs IsInCollection. If the row is not yet present, it fills a new Item from
		// the dropped parameters, appends it and re-serializes. Then it clears the source grid's
		// ItemSelected flag, calls the add hook, lets the source grid add its own remove code and,
		// under smooth UX, refreshes both grids.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (this.AllowDragAndDrop)
			{
				bool isSmoothUX = false;
				StringBuilder sb;
				isSmoothUX = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
				sb = new StringBuilder();
				sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".FromXml(&", this.GetVariableNameFromId("XMLItems"), ")"));
				//Call IsInCollection
				sb.AppendLine(String.Concat("Do ", this.GetEventNameFromId("IsInCollection")));
				// InCollection belongs to the root form node, so IsInCollection and this code
				// reach the same variable through the root.
				sb.AppendLine(String.Concat("If not &", ((BaseDesignerNode)((FormDesignerPart)FormDesignerPart).RootElement).GetVariableNameFromId("InCollection")));
				sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Item"), " = new()"));

				//Update SDT
				foreach (var varNode in this.ChildGridNode.GridVariables)
				{
					// Each SDT field named after the variable's InternalName receives the Drop
					// parameter of the same name, as built by GetMethodParameters.
					if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
					{
						sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Item"), ".", varNode.InternalName, "= &", varNode.InternalName));
					}
				}
				sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".Add(&", this.GetVariableNameFromId("Item"), ")"));
				sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("XMLItems"), " = &", this.GetVariableNameFromId("Items"), ".ToXml()"));
				sb.AppendLine("EndIf");
				// This line comes after EndIf, so the source row's selection flag is cleared
				// whether or not the row was added.
				sb.AppendLine(String.Concat("&", this.ChildGridNode.GetVariableNameFromId("ItemSelected"), " = false"));
				sb.AppendLine(String.Concat("Do ", this.GetEventNameFromId("U_AddMultipleSelection")));
				// With the newer row selection, the source grid appends its own code to this
				// builder before the refresh lines.
				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
				{
					this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
				}
				// Under smooth UX both grids get an explicit Refresh after the change.
				if (isSmoothUX)
				{
					sb.AppendLine(String.Concat(this.ChildGridNode.GetControlNameFromId("Grid"), ".Refresh()"));
					sb.AppendLine(String.Concat(GetControlNameFromId("GridSelectedItems"), ".Refresh()"));
				}
				return sb.ToString();
			}
			return null;
		}

		// Emits an empty subroutine. The Load code calls it for each row after the key and shown
		// variables are set and before Load, so the user can set further columns there.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}
		// Load event of the selected grid, with two modes chosen by SelectedGrid_Reload. When it
		// is False, the existing lines are loaded again as they are. When it is True, the grid is
		// rebuilt from Items with a 1-based counter. Example: with two items the counter loads
		// item 1, then item 2, then reaches 3, which is greater than Count, and exits; an empty
		// Items exits at once and loads nothing. With the new check-all, the header is reset and
		// each row's checkbox starts False.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb;
			sb = new StringBuilder();
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("SelectedCheckAll"), " = False"));
			}
			sb.AppendLine(String.Concat("If &", this.GetVariableNameFromId("SelectedGrid_Reload"), " = False"));
			sb.AppendLine(String.Concat("For Each line In ", this.GetControlNameFromId("GridSelectedItems")));
			sb.AppendLine("Load");
			sb.AppendLine("EndFor");
			sb.AppendLine("Else");
			sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("SelectedGrid_LoadCount"), " = 0"));
			sb.AppendLine("Do While True");
			sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("SelectedGrid_LoadCount"), " += 1"));
			sb.AppendLine(String.Concat("If &", this.GetVariableNameFromId("SelectedGrid_LoadCount"), " > &", this.GetVariableNameFromId("Items"), ".Count"));
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = False"));
			}
			foreach (var varNode in this.ChildGridNode.GridVariables)
			{
				if (!varNode.IsSelectedKey() && !varNode.ShouldShowInSelectedGrid())
				{
					continue;
				}
				// Each shown or key column's selected-grid variable takes the SDT field named by
				// the variable's InternalName from the current item.
				sb.AppendLine(String.Concat("&", varNode.SelectedVariableName, " = &", this.GetVariableNameFromId("Items"), ".Item(&", this.GetVariableNameFromId("SelectedGrid_LoadCount"), ").", varNode.InternalName));
			}
			sb.AppendLine(String.Concat("Do ", this.GetEventNameFromId("LoadOtherColumns")));
			sb.AppendLine("Load");
			sb.AppendLine("EndDo");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Sets the root's InCollection to False, then scans Items and sets it True at the first
		// item whose key fields all equal the current row's effective variables. With keys Id and
		// Line, the condition reads "If &<Id> = &<Item>.Id and &<Line> = &<Item>.Line".
		// InternalValidateData rejects a grid without keys, which keeps this condition from being
		// empty. After a match, Item still holds the matching element.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb;
			string[] criteriaKeys;
			string inCollectionVariableName = ((BaseDesignerNode)((FormDesignerPart)FormDesignerPart).RootElement).GetVariableNameFromId("InCollection");
			sb = new StringBuilder();
			sb.AppendLine(String.Concat("&", inCollectionVariableName, " = False"));
			sb.AppendLine(String.Concat("For &", this.GetVariableNameFromId("Item"), " in &", this.GetVariableNameFromId("Items")));
			criteriaKeys = (from varNode in this.ChildGridNode.GridVariables
							where varNode.IsSelectedKey()
							select String.Concat("&", varNode.GetEffectiveVariableName(), " = &", this.GetVariableNameFromId("Item"), ".", varNode.InternalName)).ToArray();
			sb.AppendLine(String.Concat("If ", string.Join(" and ", criteriaKeys)));
			sb.AppendLine();
			sb.AppendLine(String.Concat("&", inCollectionVariableName, " = True"));
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			return sb.ToString();
		}
		// Remove event. It restores Items, and for each selected-grid line whose checkbox is
		// ticked, it finds the element whose key fields equal that line's selected-grid variables
		// and removes it by its IndexOf. LoadCount serves as the found index and is reset to 0 for
		// each line, so a line without a match removes nothing. Example: with Items [A, B, C] and
		// A and C ticked, line A finds index 1, leaving [B, C]; line C then finds index 2 in that
		// shorter list, leaving [B]. Each lookup happens after the earlier removals, so shifted
		// positions do not matter.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool isSmoothUX = false;
			StringBuilder sb;
			string[] criteriaKeys;
			isSmoothUX = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			sb = new StringBuilder();
			sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".FromXml(&", this.GetVariableNameFromId("XMLItems"), ")"));
			sb.AppendLine(String.Concat("For Each line in ", this.GetControlNameFromId("GridSelectedItems")));
			sb.AppendLine(String.Concat("If &", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = True"));
			sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("SelectedGrid_LoadCount"), " = 0"));
			sb.AppendLine(String.Concat("For &", this.GetVariableNameFromId("Item"), " in &", this.GetVariableNameFromId("Items")));
			criteriaKeys = (from varNode in this.ChildGridNode.GridVariables
							where varNode.IsSelectedKey()
							select String.Concat("&", varNode.SelectedVariableName, " = &", this.GetVariableNameFromId("Item"), ".", varNode.InternalName)).ToArray();
			sb.AppendLine(String.Concat("If ", string.Join(" and ", criteriaKeys)));
			sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("SelectedGrid_LoadCount"), " = &", this.GetVariableNameFromId("Items"), ".IndexOf(&", this.GetVariableNameFromId("Item"), ")"));
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine(String.Concat("If &", this.GetVariableNameFromId("SelectedGrid_LoadCount"), " <> 0"));
			sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".Remove(&", this.GetVariableNameFromId("SelectedGrid_LoadCount"), ")"));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			// After the loop the selection variable is set to false once, the collection is
			// serialized back to XMLItems, and only then is the remove hook called.
			sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = false"));
			sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("XMLItems"), " = &", this.GetVariableNameFromId("Items"), ".ToXml()"));
			sb.AppendLine(String.Concat("Do ", this.GetEventNameFromId("U_RemoveMultipleSelection")));
			if (isSmoothUX)
			{
				sb.AppendLine(String.Concat(this.ChildGridNode.GetControlNameFromId("Grid"), ".Refresh()"));
				sb.AppendLine(String.Concat(this.GetControlNameFromId("GridSelectedItems"), ".Refresh()"));
			}
			return sb.ToString();
		}
		// Add event. It walks the source grid's multirow iterator (reset, first item, loop while
		// MultiRowHasNext) and appends one new Item for each selected row. On the newer
		// row-selection path, scope code from AddActionRowSelectionScope comes first. Values are
		// copied from the grid's row-selection variables, and only for variables that generate
		// one, and the selection is cleared through AppendMainClearSelectedItems. The older path
		// copies from the effective variable names and resets ItemSelected to False. The generated
		// Add code does not run IsInCollection before appending.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool isSmoothUX;
			StringBuilder sb = new StringBuilder();
			isSmoothUX = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".FromXml(&", this.GetVariableNameFromId("XMLItems"), ")"));
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine(String.Concat("Do ", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
				sb.AppendLine(String.Concat("Do ", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine(String.Concat("Do While &", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"), " = True"));
				sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Item"), " = new()"));

				//Update SDT
				foreach (var varNode in this.ChildGridNode.GridVariables)
				{
					if ((varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey()) && varNode.GenerateRowSelectionVariable)
					{
						sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Item"), ".", varNode.InternalName, " = &", varNode.GridRowSelectionVariableName));
					}
				}
				sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".Add(&", this.GetVariableNameFromId("Item"), ")"));
				sb.AppendLine(String.Concat("Do ", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				sb.AppendLine(String.Concat("Do ", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
				sb.AppendLine(String.Concat("Do ", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine(String.Concat("Do While &", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"), " = True"));
				sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Item"), " = new()"));

				//Update SDT
				foreach (var varNode in this.ChildGridNode.GridVariables)
				{
					if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
					{
						sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Item"), ".", varNode.InternalName, " = &", varNode.GetEffectiveVariableName()));
					}
				}
				sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("Items"), ".Add(&", this.GetVariableNameFromId("Item"), ")"));
				sb.AppendLine(String.Concat("Do ", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine("EndDo");
				sb.AppendLine(String.Concat("&", ChildGridNode.GetVariableNameFromId("ItemSelected"), " = False"));
			}
			// XMLItems is written before the hook and written again after it, so changes the hook
			// makes to Items are kept in the serialized state.
			sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("XMLItems"), " = &", this.GetVariableNameFromId("Items"), ".ToXml()"));
			sb.AppendLine(String.Concat("Do ", GetEventNameFromId("U_AddMultipleSelection")));
			sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("XMLItems"), " = &", this.GetVariableNameFromId("Items"), ".ToXml()"));

			if (isSmoothUX)
			{
				sb.AppendLine(String.Concat(this.ChildGridNode.GetControlNameFromId("Grid"), ".Refresh()"));
				sb.AppendLine(String.Concat(GetControlNameFromId("GridSelectedItems"), ".Refresh()"));
			}
			return sb.ToString();
		}

		// CheckAll click: copies the header checkbox into each line's selection checkbox where the
		// two differ. It returns null when the new check-all is not generated, the same condition
		// under which GetVariables creates no SelectedCheckAll.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			StringBuilder sb;
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb = new StringBuilder();
				sb.AppendLine(String.Concat("For Each Line in ", this.GetControlNameFromId("GridSelectedItems")));
				sb.AppendLine(String.Concat("If &", GetVariableNameFromId("SelectedCheckAll"), " <> &", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				sb.AppendLine(String.Concat("&", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = &", GetVariableNameFromId("SelectedCheckAll"), " "));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}
		// Recomputes the header checkbox after a row click: it starts True and any unticked line
		// sets it False. Example: three lines with two ticked give False; all three ticked give
		// True; an empty grid leaves it True.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			StringBuilder sb;
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb = new StringBuilder();
				sb.AppendLine(String.Concat("&", GetVariableNameFromId("SelectedCheckAll"), " = True"));
				sb.AppendLine(String.Concat("For Each Line in ", this.GetControlNameFromId("GridSelectedItems")));
				sb.AppendLine(String.Concat("If not &", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				sb.AppendLine(String.Concat("&", GetVariableNameFromId("SelectedCheckAll"), " = False"));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}
		// Only the Drop event gets parameters, and only while drag and drop is allowed; every
		// other method, and every method when drag and drop is off, gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!this.AllowDragAndDrop)
			{
				return null;
			}
			switch (method.InternalId)
			{
				case "SelectedGridDrop":
					// With drag and drop, the Drop event gets one parameter for each column shown
					// in the selected grid or used as a selection key, in grid order, named
					// &InternalName. These are the names the drop handler reads when it fills &Item.
					return String.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => String.Concat("&", v.InternalName)));
			}

			return null;
		}
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Emits form start-up code in order: the deprecated check-all title when it applies, then
		// Items restored from XMLItems, then Reload set to True, then XMLItems hidden. Setting
		// Reload makes the next selected-grid Load rebuild from Items rather than reload existing
		// lines, and the restore comes first so that Items is filled when the rebuild reads Count.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine(String.Concat("&", GetVariableNameFromId("Items"), ".FromXml(&", GetVariableNameFromId("XMLItems"), ")"));
			sb.AppendLine(String.Concat("&", GetVariableNameFromId("SelectedGrid_Reload"), " = True"));
			sb.AppendLine(String.Concat("&", GetVariableNameFromId("XMLItems"), ".Visible = False"));
		}
		// Runs only when the root form asks for the deprecated multirow logic. It sets TitleFormat
		// to 1 and then makes the selection column's title an HTML checkbox whose onClick calls
		// checkallgrid with that column's variable name.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				string controlId = GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
				sb.AppendLine(String.Concat("&", controlId, ".TitleFormat = 1"));
				sb.AppendLine(String.Concat("&", controlId, ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'", controlId, "'\" +  !');\" class=\"\" >'"));
			}
		}

		// Creates the node's variables from the SDT. A null part yields nothing. Otherwise the SDT
		// must resolve in the part's model with a collection root, or it throws. Because this is
		// an iterator, the throw happens on the first enumeration, not when the method is called.
		// Items takes the SDT type and Item takes the SDT's level named after the SDT plus "Item"
		// (SDT Products gives ProductsItem). XMLItems is long text, the loop counter is numeric,
		// and the flags are Boolean. SelectedCheckAll is created only with the new check-all.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{

			if (varParts != null)
			{
				Variable var;
				Jalnora.Genexus.Common.Objects.SDT SDTObj;
				SDTObj = SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
				if (SDTObj == null || !SDTObj.SDTStructure.Root.IsCollection)
				{
					throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
				}

				var = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDTOrBC(var, SDTObj);
				yield return new FormVariable(var, "Items");

				var = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDTOrBCLevel(var, SDTObj, SDTObj.Name + "Item");
				yield return new FormVariable(var, "Item");

				var = new Variable(varParts);
				var.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(var, "XMLItems");

				var = new Variable(varParts);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "SelectedGrid_Reload");

				var = new Variable(varParts);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "SelectedGrid_MultiRowItemSelected");

				var = new Variable(varParts);
				var.Type = eDBType.NUMERIC;
				yield return new FormVariable(var, "SelectedGrid_LoadCount");

				if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				{
					var = new Variable(varParts);
					var.Type = eDBType.BOOLEAN;
					yield return new FormVariable(var, "SelectedCheckAll");
				}
			}
		}

		// Without a grid it adds one error and returns false at once, because every later check
		// reads that grid. An SDT that is unresolved or not a collection adds an error, but
		// checking continues. The grid needs at least one key and at least one shown variable.
		// Then each key or shown variable's effective name must match, case-sensitively, a
		// first-level leaf SDT item; the first missing name adds an error and returns false
		// immediately, so one run reports at most one missing column. Example: with columns Id and
		// Name and an SDT level holding only Id, the error names Name.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;
			Jalnora.Genexus.Common.Objects.SDT SDTModel = null;
			bool containsGridKeyInLine = false;
			bool containsVisibleVariableInLine = false;
			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name), MessageLevel.Error, new[] { new FormDesignerPosition(this) }));
				return false;
			}
			SDTModel = SDT.GetKBObject(((FormDesignerPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (SDTModel == null || !SDTModel.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new[] { new FormDesignerPosition(this, Messages.SDT) }));
				result = false;
			}
			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
			{
				//Validate selection keys
				containsGridKeyInLine |= varNode.IsSelectedKey();
				containsVisibleVariableInLine |= varNode.ShouldShowInSelectedGrid();
			}
			if (!containsGridKeyInLine)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new[] { new FormDesignerPosition(this.ChildGridNode) }));
				result = false;
			}
			if (!containsVisibleVariableInLine)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new[] { new FormDesignerPosition(this.ChildGridNode) }));
				result = false;

			}
			//Validate that the SDT contains all selected grid variables in its first level
			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
			{
				if (SDTModel != null && (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid()))
				{
					string selectedColumnName = varNode.GetEffectiveVariableName();
					bool foundSelectedColumnInSDT = false;
					foreach (IStructureItem item in ((StructureItem<SDTLevelEntity>)SDTModel.SDTStructure.Root).Items)
					{
						if (item.IsLeafItem && item is SDTItem && string.Equals((item as SDTItem).Name, selectedColumnName))
						{
							foundSelectedColumnInSDT = true;
							break;
						}
					}
					if (!foundSelectedColumnInSDT)
					{
						output.Add(new OutputError(String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, selectedColumnName), MessageLevel.Error, new[] { new FormDesignerPosition(this) }));
						return false;
					}
				}
			}
			return result;
		}
		// One row of three captions, one for each of the three cells both layouts place in their
		// main row.
		public string[][] GetRowsCells()
		{
			return new string[][]
			{
				new string[]{"Original Grid", "Selector Buttons", "Selected Grid"}
			};
		}
		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
