/*
 * Defines a designer node that pairs a source grid, held as its child, with a second "selected
 * items" grid and Add/Remove buttons. It generates the form markup, variables, events and
 * subroutines for that pattern. Selected rows live in an SDT collection variable: each generated
 * event rebuilds it from the XMLItems text variable with FromXml and writes it back with ToXml, so
 * the list carries over between events. Both the classic markup (GetWebForm) and the responsive
 * layout (GetAbstractWebForm) place the child grid, the buttons and the selected grid in three
 * cells. Most generators read the child grid's variables, filtered to selected keys or columns
 * shown in the selected grid, and InternalValidateData checks that the grid, the SDT and those
 * variables agree.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties.HTMLSFL;
using Jalnora.Genexus.Common.Resolvers;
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
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
using WebForm = Jalnora.Genexus.Common.Helpers.WebForm;
using WebLayout = Jalnora.Genexus.Common.Helpers.WebLayout;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition maps an internal id to a generated name by substituting {InternalName}. For
	// example, with InternalName "Sel" the id Items becomes the variable SelItems and
	// GridSelectedItems becomes the control SelectedGrid_Sel. The methods below look names up by
	// these ids through GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId. Each
	// MethodDef id is filled by the method tagged with the matching
	// BaseDesignerNodeMethodImplementer id.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Automatic, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_AddMultipleSelection({InternalName})'", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Automatic, "{InternalName}Item", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Automatic, "XMLItems_{InternalName}", false)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Automatic, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Automatic, "'Remove({InternalName})'", true)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Automatic, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Automatic, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Automatic, "'IsInCollection({InternalName})'", false)]
	[VariableDef("Items", VariableVisibilityType_Enum.Automatic, "{InternalName}Items", true)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Automatic, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Automatic, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Automatic, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Control, ControlVisibilityType_Enum.Automatic, "SelectedGrid_{InternalName}", false)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Automatic, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Automatic, "Reload_{InternalName}", false)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Automatic, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Automatic, "{InternalName}_Add", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Automatic, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Automatic, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Automatic, "'Add({InternalName})'", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Automatic, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Automatic, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("AddItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Automatic, "{InternalName}_Remove", true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// The referenced SDT types the Items collection and the Item variable; GetVariables and
		// InternalValidateData both require its root to be a collection.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Scroll, Height and Width appear only when IsVisibleProperty allows them; when Scroll is
		// set, GetSelectedGrid wraps the selected grid in a Section_Scroll section.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Used only as the HEIGHT of the scroll section, and only when Scroll is on and the value
		// is not empty.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Same rules as Height, applied as the WIDTH of the scroll section.
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// The class name is passed as the theme of the selected grid in both the classic and the
		// responsive markup.
		[DefaultValue("Grid_WorkWith")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return BaseDesignerNode.GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// Its default comes from WebPanelDesignerSettings through GetDefaultValue; the entity key
		// of the referenced image is written into the Add button markup.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// Defaults from the designer settings, like AddImage, and its entity key is written into
		// the Remove button markup.
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// When true, the selected grid gets AllowDrag and AllowDrop, and the SelectedGridDrop
		// event and its parameters are generated; when false, both of those generators return
		// null.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Sizes of the outer responsive table in GetAbstractWebForm; the default is built in
		// GetDefaultValue from a JSON description.
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Decides visibility per property name from the root WebFormNode's generator setting.
		// Scroll, Height and Width show only when that generator differs from the enum default,
		// and ResponsiveSizes only when it equals it, so the two groups never show together. Any
		// other name throws, which flags a visible-resolver attribute with no branch here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Scroll")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);

			if (propertyName == "Height" || propertyName == "Width")
			{
				// Reads Scroll from the property bag being edited rather than from this node's
				// stored value, so hiding Height and Width follows the pending edit.
				if (!propertyBag.GetPropertyValue<bool>("Scroll"))
					return false;
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
			}

			if (propertyName == "ResponsiveSizes")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		// Every branch reads the shared WebPanelDesignerSettings, so changing those settings
		// changes the defaults of new nodes. Names without a branch throw.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (propertyName == "AddImage")
			{
				value = settings.AddImage;
				return true;
			}
			if (propertyName == "RemoveImage")
			{
				value = settings.RemoveImage;
				return true;
			}
			if (propertyName == "AllowDragAndDrop")
			{
				value = settings.AllowDragAndDrop;
				return true;
			}
			if (propertyName == "ResponsiveSizes")
			{
				// The converter parses the JSON into ResponsiveSizes: an sm scale with one row of
				// two cells (width 50, then width 8 with offset 0), and an lg scale whose first
				// cell has no width.
				ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
				value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
				return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// Allows at most one grid, of any of the three grid kinds, and at most one AttributesNode;
		// each group is offered only while no child of that type exists.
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

		// With no children, the node offers the three ways to create its grid; once a grid exists,
		// it offers the data SDT command. A node holding only an AttributesNode gets no commands.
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

		// Builds a new dictionary on each call, because GetSelectedGrid clears the one it receives
		// and reuses it for column properties.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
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
			// Finds the grid child wherever it is. GetSupportChildsTypes allows an AttributesNode
			// too, which may come before the grid.
			get { return GetChildByType<BaseGridNode>(); }
		}

		// Emits one table row with three cells that match GetRowsCells: the child grid, the Remove
		// and Add images, and the XMLItems variable with the selected grid. Throws when no grid
		// child exists, since every later step uses ChildGridNode.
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
				Dictionary<string, object> imageProperties = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The alt attribute is set only when a tooltip is configured.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
					imageProperties.Add("alt", settings.RemoveImageTooltip);
				sb.Append(WebForm.Image(string.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, imageProperties));
				// A new dictionary keeps the Remove image's alt text from being passed to the Add
				// image.
				imageProperties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
					imageProperties.Add("alt", settings.AddImageToolTip);
				sb.Append(WebForm.Image(string.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, imageProperties));
				sb.Append("</TD>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
				return sb.ToString();
			}
			throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
		}

		// Builds the selected grid: a checkbox column for marking rows, then one read-only column
		// for each child grid variable that is a selected key or is shown in the selected grid.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
			string sectionClass = string.Empty;
			// Width and Height are added only when non-empty; without Scroll, the section gets no
			// class and no size.
			if (Scroll)
			{
				if (!string.IsNullOrEmpty(Width))
					sectionProperties.Add("WIDTH", Width);
				if (!string.IsNullOrEmpty(Height))
					sectionProperties.Add("HEIGHT", Height);
				sectionClass = "Section_Scroll";
			}
			sb.Append(WebForm.BeginSection("", sectionClass, sectionProperties));
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// This check and the one after EndGrid must agree: the first opens a table, row and
			// cell around the grid, and the second closes them.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}
			sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, default(int?), default(int?), gridProperties));
			sb.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// BeginGrid has already consumed the grid-level properties, so the same dictionary is
			// reused for column properties.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);
			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				// A key that is not shown still gets a column, with ShouldShowInSelectedGrid
				// passed per column; the generated Remove event reads key values from these
				// columns.
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
					sb.Append(WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, new bool?(varNode.ShouldShowInSelectedGrid()), (ControlInfo)null, gridProperties));
			}
			sb.Append(WebForm.EndGrid());
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}
			// The attributes child, if any, goes in its own section below the grid.
			if (GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}
			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}

		// Responsive counterpart of GetWebForm with the same three cells. The middle cell holds a
		// nested responsive table with the Remove button in the first row and Add in the second.
		// Throws when there is no grid child.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// ResponsiveSizes applies only to this outer table; the nested tables pass null.
				sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable((Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes)null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> imageProperties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					imageProperties.Add("alt", settings.RemoveImageTooltip);
					imageProperties.Add("title", settings.RemoveImageTooltip);
				}
				// The eventGX entry binds the image click to the generated Remove event name; a
				// configured tooltip goes into both alt and title.
				imageProperties.Add("eventGX", GetEventNameFromId("Remove"));
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), imageProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				imageProperties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					imageProperties.Add("alt", settings.AddImageToolTip);
					imageProperties.Add("title", settings.AddImageToolTip);
				}
				imageProperties.Add("eventGX", GetEventNameFromId("Add"));
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), imageProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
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
			throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
		}

		// Builds the responsive selected grid inside a container table. Its first row holds the
		// grid, wrapped with the check-all cell when that is enabled, and an optional second row
		// holds the AttributesNode. The caller passes in the settings.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();
			sb.Append(WebLayout.BeginResponsiveTable((Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes)null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				checkAllProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", (ControlInfo)null, checkAllProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}
			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, gridProperties));
			Dictionary<string, object> checkBoxProperties = new Dictionary<string, object>();
			checkBoxProperties["ColumnClass"] = "LanviRaGridColumn";
			sb.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", (ControlInfo)null, checkBoxProperties));
			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					// Starts from the variable node's own grid properties when it is a
					// VariableNode, then overrides the keys below so the column is read-only and
					// does not return on click.
					Dictionary<string, object> columnProperties = new Dictionary<string, object>();
					if (varNode is VariableNode)
						columnProperties = (varNode as VariableNode).GetPropertiesForGridVariable();
					columnProperties["ReturnOnClick"] = false;
					columnProperties["ColReadOnly"] = true;
					// Column classes come from the variable's extra-small to large visibility
					// flags, so a column hidden at a screen size in the source grid is hidden
					// there in the selected grid too.
					columnProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
					// ColVisible copies the variable's Visible setting.
					columnProperties["ColVisible"] = varNode.Visible;
					sb.Append(WebLayout.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, (ControlInfo)null, columnProperties));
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
			if (GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable((Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes)null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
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

		// Both user subroutines get the same body: a single comment line in the generated code.
		// This leaves a place for custom logic, which the Add, Remove and drop events call with
		// Do.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Generates the drop event of the selected grid. The dragged row arrives as parameters
		// named by each variable's InternalName (see GetMethodParameters) and is looked up with
		// IsInCollection. It is appended to Items only when no item with the same keys exists, and
		// the list is then written back to XMLItems.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (!AllowDragAndDrop)
				return null;

			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("Do " + GetEventNameFromId("IsInCollection"));
			sb.AppendLine("If not &" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
			sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
					sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + varNode.InternalName + "= &" + varNode.InternalName);
			}
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
			sb.AppendLine("EndIf");
			// Clears the child grid's selection flag and runs the user add hook whether or not the
			// row was new.
			sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
			sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));
			// With the newer row selection, the child grid appends its own remove-item logic.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
				ChildGridNode.GenerateRemoveItemSubroutine(sb);
			// With SmoothUX, both the source grid and the selected grid are refreshed explicitly.
			if (hasSmoothUX)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}
			return sb.ToString();
		}

		// Empty body: the subroutine exists for the user to load extra selected-grid columns, and
		// SelectedGridLoad calls it for each row.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Generates the selected grid Load event. When the Reload flag is False, it reloads the
		// lines already in the grid; otherwise it loads one line per Items entry using a 1-based
		// counter. Example: with 2 items the counter goes to 1 and then 2, loading each; at 3 it
		// exceeds Count and the loop exits.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();
			// The header check-all is reset on every load when the new check-all is in use.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
				sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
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
			if (ChildGridNode.ShouldGenerateNewCheckAll())
				sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
					sb.AppendLine("&" + varNode.SelectedVariableName + " = &" + GetVariableNameFromId("Items") + ".Item(&" + GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + varNode.InternalName);
			}
			sb.AppendLine("Do " + GetEventNameFromId("LoadOtherColumns"));
			sb.AppendLine("Load");
			sb.AppendLine("EndDo");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Generates a subroutine that sets the root's InCollection flag to True and exits at the
		// first item whose key members all equal the current key variables. For keys A and B with
		// Item variable SelItem, and effective names equal to internal names, the test reads "If
		// &A = &SelItem.A and &B = &SelItem.B". The join needs at least one key, which
		// InternalValidateData requires.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();
			// InCollection comes from the root node rather than from this node, so it is reset
			// here before the loop.
			sb.AppendLine("&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("InCollection") + " = False");
			sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));
			IEnumerable<string> conditions = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(GetItemKeyCondition);
			sb.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
			sb.AppendLine();
			sb.AppendLine("&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("InCollection") + " = True");
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			return sb.ToString();
		}

		// Generates the Remove event. For each checked line of the selected grid, it finds the
		// Items entry whose key members equal that line's column values, then removes that entry
		// by index.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("For Each line in " + GetControlNameFromId("GridSelectedItems"));
			sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
			// The load counter is reused to hold the found index. It is reset per line, so a line
			// with no match leaves 0 and the Remove is skipped.
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));
			IEnumerable<string> conditions = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(GetSelectedKeyCondition);
			sb.AppendLine("If " + string.Join(" and ", conditions.ToArray()));
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + GetVariableNameFromId("Items") + ".IndexOf(&" + GetVariableNameFromId("Item") + ")");
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Remove(&" + GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			// Clears the checkbox after the loop, then saves the list to XMLItems and runs the
			// user remove hook.
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
			sb.AppendLine("Do " + GetEventNameFromId("U_RemoveMultipleSelection"));
			if (hasSmoothUX)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}
			return sb.ToString();
		}

		// Generates the Add event. It walks the child grid's selected rows with the multirow
		// iterator, builds a new Item per row from the key and shown variables and appends it. It
		// then saves the list to XMLItems and runs the user add hook. No IsInCollection lookup
		// runs here, so each iterated row is appended as it is.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			// With the newer row selection, values come from the per-row selection variables, and
			// only variables with GenerateRowSelectionVariable are copied. The scope code and the
			// clearing code both follow AddActionRowSelectionScope.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
				{
					if ((varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey()) && varNode.GenerateRowSelectionVariable)
						sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GridRowSelectionVariableName);
				}
				sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Otherwise, values come from each variable's effective name, and the child's
				// ItemSelected flag is reset after the loop.
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
				{
					if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
						sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GetEffectiveVariableName());
				}
				sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
			}
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
			sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));
			// Serializes again after the user hook, so changes the hook makes to Items are kept.
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
			if (hasSmoothUX)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}
			return sb.ToString();
		}

		// Returns null, which means no event body, unless the new check-all is in use. The body
		// copies the header check-all value to every line's checkbox, writing only the lines that
		// differ.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (!ChildGridNode.ShouldGenerateNewCheckAll())
				return null;

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
			sb.AppendLine("If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + GetVariableNameFromId("SelectedCheckAll") + " ");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			return sb.ToString();
		}

		// Recomputes the header check-all after a line checkbox click: it starts True and becomes
		// False if any line is unchecked. Example: 3 lines with one unchecked gives False. Returns
		// null without the new check-all.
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

		// Parameters exist only for the drop event, and only with drag and drop on: one
		// "&InternalName" per key or shown variable, in grid order. For example, variables
		// CustomerId and CustomerName give "&CustomerId, &CustomerName", the same names the drop
		// body reads.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!AllowDragAndDrop)
				return null;
			if (method.InternalId == "SelectedGridDrop")
				return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
			return null;
		}

		// Generated parameters always replace any the user has edited.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Loads Items from XMLItems and sets Reload to True, so SelectedGridLoad takes the branch
		// that loads one line per item. The XMLItems variable stays on the form but is hidden.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Runs only when the root asks for the deprecated multirow logic. It puts an HTML checkbox
		// into the checkbox column's title, and that checkbox calls checkallgrid with the column
		// variable's name.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			if (!(FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
				return;

			string variableName = GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
			sb.AppendLine("&" + variableName + ".TitleFormat = 1");
			sb.AppendLine("&" + variableName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + variableName + "'\" +  !');\" class=\"\" >'");
		}

		// Declares the node's variables in a fixed order. Because this is an iterator, the SDT
		// check and its exception run only when the result is enumerated, and a null VariablesPart
		// yields nothing.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts == null)
				yield break;

			// Throws when the reference does not resolve to an SDT or the SDT root is not a
			// collection; the generated events iterate Items with For.
			SDT sdt = SDT.GetKBObject(varParts.Model) as SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

			Variable variable = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDTOrBC(variable, sdt);
			yield return new FormVariable(variable, "Items");

			variable = new Variable(varParts);
			// Item is typed as the SDT level named after the SDT plus "Item"; for example, SDT
			// Customers gives the level CustomersItem.
			CommonHelpers.DefineVariableOnSDTOrBCLevel(variable, sdt, sdt.Name + "Item");
			yield return new FormVariable(variable, "Item");

			variable = new Variable(varParts);
			variable.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(variable, "XMLItems");

			variable = new Variable(varParts);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "SelectedGrid_Reload");

			variable = new Variable(varParts);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

			variable = new Variable(varParts);
			variable.Type = eDBType.INT;
			yield return new FormVariable(variable, "SelectedGrid_LoadCount");

			// SelectedCheckAll is declared only when the new check-all markup and events use it.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				variable = new Variable(varParts);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "SelectedCheckAll");
			}
		}

		// Without a grid child, it reports one error and stops, because every later check reads
		// the grid. Otherwise it collects the errors for the SDT rule and the key and
		// visible-variable rules, and returns false if any of them fired.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;
			if (ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
				return isValid;
			}

			SDT sdt = SDT.GetKBObject(FormDesignerPart.Model) as SDT;
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
				isValid = false;
			}

			bool hasKey = false;
			bool hasVisible = false;
			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				// The OR accumulates across all variables, so one key and one shown variable
				// anywhere in the grid are enough.
				hasKey |= varNode.IsSelectedKey();
				hasVisible |= varNode.ShouldShowInSelectedGrid();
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

			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					// The internal name is the SDT item member the generated code assigns and
					// reads, so it must exist as a member of the SDT item.
					string variableName = varNode.InternalName;
					bool found = false;
					// Searches only leaf SDTItem members directly under the root, with a
					// case-sensitive ordinal comparison; members of nested levels are not matched.
					foreach (IStructureItem item in ((StructureItem<SDTLevelEntity>)sdt.SDTStructure.Root).Items)
					{
						if (item.IsLeafItem && item is SDTItem && string.Equals(((SDTItem)item).Name, variableName))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new FormDesignerPosition(this)));
						// Returns at the first missing member, so only that one is reported even
						// if more are missing.
						return false;
					}
				}
			}
			return isValid;
		}

		// One row of three cell labels, matching the three cells that GetWebForm and
		// GetAbstractWebForm emit.
		public string[][] GetRowsCells()
		{
			return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}

		public override int GetHelpPageId()
		{
			return 19930;
		}

		// Compares the source grid's effective variable with the Item member. For key CustomerId
		// with Item variable SelItem, and an effective name equal to the internal name, it gives
		// "&CustomerId = &SelItem.CustomerId". IsInCollection uses it.
		private string GetItemKeyCondition(IGridVariableNode varNode)
		{
			return "&" + varNode.GetEffectiveVariableName() + " = &" + GetVariableNameFromId("Item") + "." + varNode.InternalName;
		}

		// Same shape, but reads the selected grid's column variable, because Remove compares lines
		// of the selected grid rather than of the source grid.
		private string GetSelectedKeyCondition(IGridVariableNode varNode)
		{
			return "&" + varNode.SelectedVariableName + " = &" + GetVariableNameFromId("Item") + "." + varNode.InternalName;
		}
	}
}
