/*
 * Generates a multiple-selection control for a web form designer: a source grid child, Add and
 * Remove image buttons, and a second grid of selected items. The node emits web form markup (a
 * table layout through GetWebForm or a responsive one through GetAbstractWebForm), the variables
 * the control needs, and the GeneXus event code behind Add, Remove, drop, load and check-all. The
 * selected items live between events as XML in the XMLItems variable. Each generated event reads
 * that XML into the Items collection with FromXml, changes Items, and writes it back with ToXml.
 * Selected-grid columns come from the child grid's variables that are a selected key or shown in
 * the selected grid, and key columns are what identify an item. Nearly every generator reads
 * ChildGridNode without a null check, so a grid child must exist before code is generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Artech.Udm.Framework;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Language;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.DataProviders;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;

using LanviRa.Utils;
using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Impl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Converter;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Artech.Common.Helpers.Validation;
using Jalnora.SELDAZO.WebPanelBuilderGen.DataStructures;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Genexus;
using Artech.Common.Util.StringExtensions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef and MethodDef attributes declare the internal ids that
	// GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId resolve throughout this
	// class. Each one carries a name template built around {InternalName}, so two
	// MultipleSelection nodes on one form get distinct control, variable and event names. Renaming
	// an id here means changing every lookup string below that uses it.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_Add", true)]
	[ControlDef("AddItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_Remove", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "SelectedGrid_{InternalName}", false)]

	[VariableDef("Items", VariableVisibilityType_Enum.Hidden, "{InternalName}Items", true)]
	[VariableDef("Item", VariableVisibilityType_Enum.Hidden, "{InternalName}Item", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Hidden, "XMLItems_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Hidden, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Hidden, "Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Hidden, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Hidden, "SelectedGridMultiRowItemSelected_{InternalName}", false)]

	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("IsInCollection", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'IsInCollection({InternalName})'", false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Remove({InternalName})'", true)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// The SDT must resolve to a structure whose root is a collection; GetVariables throws and
		// InternalValidateData reports an error otherwise. Items and Item are typed from it. Each
		// key or shown grid column needs a leaf item with exactly the same name, because the
		// generated code writes item fields named after each column's InternalName.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Offered only when the root web form does not use the ResponsiveNew generator (see
		// IsVisibleProperty). When true, GetSelectedGrid wraps the selected grid in a
		// Section_Scroll section sized by Width and Height. The responsive layout never reads this
		// flag.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// A measure string checked by MeasureValidResolver, visible only while Scroll is on. An
		// empty value is simply left out of the section attributes rather than written as an empty
		// HEIGHT.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Same rule as Height: only a non-empty value becomes the WIDTH attribute of the scroll
		// section.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// The class name given to the selected grid in both layouts through Theme.ToString(). It
		// does not affect the source grid.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		[DefaultValue("Grid_WorkWith")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// Default comes from the designer settings through GetDefaultValue. Both layouts
		// dereference AddImage.EntityKey with no null check, which NotNull on this property is
		// relied on to support.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// Same handling as AddImage: the settings default, and its EntityKey rendered as the
		// Remove button image in both layouts.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// Controls three linked outputs: AllowDrag and AllowDrop on the selected grid, a body for
		// the Drop event, and the Drop event's parameter list. GenerateSelectedGridDropMethod and
		// GetMethodParameters both test this flag, so the event body and its parameters are
		// generated together or not at all.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Used only by GetAbstractWebForm for the outer responsive table, and visible only under
		// the ResponsiveNew generator. Its default is the fixed layout that GetDefaultValue
		// builds.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Resolves visibility for every property carrying BaseDesignerNodeVisibleResolver, using
		// the root web form's generator. Scroll and ResponsiveSizes are mutually exclusive: the
		// first is shown only outside ResponsiveNew, the second only under it. Any other name
		// throws, so a new property given a visibility resolver needs a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					{
						return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveNew;
					}
				case "Height":
				case "Width":
					{
						// Reads Scroll from the supplied property bag rather than this.Scroll, so
						// the answer follows the value being edited. Height and Width therefore
						// appear only when Scroll is on and the form is not ResponsiveNew.
						if (propertyBag.GetPropertyValue<bool>("Scroll"))
						{
							return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveNew;
						}
						return false;
					}
				case "ResponsiveSizes":
					{
						return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveNew;
					}
				default:
					{
						throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
					}
			}
		}

		// Supplies defaults for the properties marked with BaseDesignerNodeDefaultValueResolver.
		// Images and the drag-and-drop flag are copied from the designer settings, and
		// ResponsiveSizes is parsed from a fixed JSON layout. Every handled name returns true, and
		// an unhandled name throws rather than returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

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
					{
						ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
						// The literal is a JSON list of per-scale rows, and
						// ResponsiveSizesConverter turns it into the ResponsiveSizes value the
						// property holds.
						value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
						return true;
					}
				default:
					{
						throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
					}
			}
		}

		// Keeps the node to at most one grid and one AttributesNode. The three grid kinds are
		// offered only while no BaseGridNode child exists. AttributesNode is offered only while
		// none is present.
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

		#region command menu
		// The three add-grid commands appear only when the node has no children at all, so an
		// existing AttributesNode alone also hides them. Generating the data SDT is offered once
		// any grid child exists.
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
		#endregion command menu

		#region Variables

		// Builds a new dictionary on every call, which lets callers change it freely. Sortable is
		// always false. AllowDrag and AllowDrop are added as a pair only when drag and drop is
		// enabled.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> gridProps = new Dictionary<string, object>();

			gridProps.Add("Sortable", false);

			if (AllowDragAndDrop)
			{
				gridProps.Add("AllowDrag", true);
				gridProps.Add("AllowDrop", true);
			}

			return gridProps;
		}

		#region IVariablesGenerator Members

		// Every generator below reads the grid through this property, so each access searches the
		// children again instead of using a cached value.
		private BaseGridNode ChildGridNode
		{
			get
			{
				// Returns the grid child wherever it sits among the children. If there is no grid
				// child, this returns null, and callers that use it without checking will fail.
				return GetChildByType<BaseGridNode>();
			}
		}

		#endregion


		#endregion Variables

		#region IWebFormGenerator
		// Produces the table layout as one row of three cells, in the order GetRowsCells names
		// them: the source grid, then the Remove and Add image buttons, then the hidden XMLItems
		// variable and the selected grid. It throws when no grid child exists.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder gridNodeCode = new StringBuilder();

				gridNodeCode.Append(WebForm.BeginTable(InternalName, String.Empty));
				gridNodeCode.Append("<TR>");
				gridNodeCode.Append("<TD valign=\"top\">");
				gridNodeCode.Append(this.ChildGridNode.GetWebForm(webFormPart));
				gridNodeCode.Append("</TD>");
				gridNodeCode.Append("<TD>");

				Dictionary<string, object> btnProps = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				// The alt attribute is added only for a non-empty tooltip, while the tooltip text
				// is passed to WebForm.Image either way.
				if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					btnProps.Add("alt", settings.RemoveImageTooltip);
				}

				gridNodeCode.Append(WebForm.Image(String.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, btnProps));

				// A new dictionary is needed here so the Remove button's alt value does not carry
				// over to the Add button.
				btnProps = new Dictionary<string, object>();

				if (!String.IsNullOrEmpty(settings.AddImageToolTip))
				{
					btnProps.Add("alt", settings.AddImageToolTip);
				}

				gridNodeCode.Append(WebForm.Image(String.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, btnProps));

				gridNodeCode.Append("</TD>");
				gridNodeCode.Append("<TD valign=\"top\">");
				// Putting XMLItems on the form lets the serialized Items travel with the page
				// between events. AppendInitializationCode then sets it invisible.
				gridNodeCode.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
				gridNodeCode.Append(GetSelectedGrid(webFormPart));
				gridNodeCode.Append("</TD>");
				gridNodeCode.Append("</TR>");
				gridNodeCode.Append(WebForm.EndTable());
				return gridNodeCode.ToString();
			}
			throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds the selected-items side in nested layers. The outer layer is a section, scrolled
		// when Scroll is set. Inside it sits an optional check-all table whose first cell holds
		// the header checkbox, then the grid with a selection-checkbox column followed by
		// read-only data columns. An optional AttributesNode section comes last.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder gridNodeCode = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> properties2 = new Dictionary<string, object>();
			String sectionClass = string.Empty;

			// Only non-empty sizes are added. For example, Width "300px" and Height "" give
			// properties2 = {WIDTH: "300px"} and the Section_Scroll class.
			if (Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					properties2.Add("WIDTH", this.Width);
				}
				if (!string.IsNullOrEmpty(this.Height))
				{
					properties2.Add("HEIGHT", this.Height);
				}
				sectionClass = "Section_Scroll";
			}

			gridNodeCode.Append(WebForm.BeginSection("", sectionClass, properties2));

			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			// Opens the wrapper table whose closing tags are written under the identical condition
			// after EndGrid. Both checks must stay in step or the markup is left unbalanced.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				gridNodeCode.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				gridNodeCode.Append(WebForm.BeginTableRow());
				gridNodeCode.Append(WebForm.BeginTableCell());
				gridNodeCode.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				gridNodeCode.Append(WebForm.EndTableCell());
				gridNodeCode.Append(WebForm.BeginTableCell());
			}

			gridNodeCode.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, properties));
			// The first column is the per-row selection checkbox that the Remove, CheckAll and
			// SelectedClick events read and set.
			gridNodeCode.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			// The same dictionary is reused: BeginGrid has already taken the grid properties, so
			// it is cleared and refilled with ColReadOnly for the data columns.
			properties.Clear();
			properties.Add("ColReadOnly", true);

			foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
			{
				// Key columns are written even when they are not shown, with
				// ShouldShowInSelectedGrid passed for each column. The Remove event matches rows
				// against items through these key columns, so each row must carry them.
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					gridNodeCode.Append(WebForm.GridVariable(gridVariable.SelectedVariableName, "Attribute_Grid", gridVariable.Description, gridVariable.ShouldShowInSelectedGrid(), null, properties));
				}
			}
			gridNodeCode.Append(WebForm.EndGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				gridNodeCode.Append(WebForm.EndTableCell());
				gridNodeCode.Append(WebForm.EndTableRow());
				gridNodeCode.Append(WebForm.EndTable());
			}

			if (this.GetChildByType<AttributesNode>() != null)
			{
				gridNodeCode.Append(WebFormHelper.BeginSection());
				gridNodeCode.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				gridNodeCode.Append(WebFormHelper.EndSection());
			}

			// Closes the section opened by WebForm.BeginSection at the start of this method, after
			// the optional attributes section.
			gridNodeCode.Append(WebFormHelper.EndSection());
			return gridNodeCode.ToString();
		}
		#endregion IWebFormGenerator

		#region Abstract IWebFormGenerator
		// Responsive version of GetWebForm with the same three parts. The outer responsive table
		// is sized by ResponsiveSizes. Its middle cell holds a nested table with Remove above Add,
		// each in its own row. Its third cell holds a full-width table with XMLItems and the
		// selected grid side by side. It throws when no grid child exists.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder gridNodeCode = new StringBuilder();
				var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				gridNodeCode.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				gridNodeCode.Append(WebLayoutHelper.BeginTableRow());

				// Aligns the source grid cell to the top; the selected-items cell later in this
				// method uses the same arguments.
				gridNodeCode.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				gridNodeCode.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				gridNodeCode.Append(WebLayoutHelper.EndTableCell());

				gridNodeCode.Append(WebLayoutHelper.BeginTableCell());
				gridNodeCode.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));

				gridNodeCode.Append(WebLayoutHelper.BeginTableRow());
				gridNodeCode.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> btnProps = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					btnProps.Add("alt", settings.RemoveImageTooltip);
					btnProps.Add("title", settings.RemoveImageTooltip);
				}
				// Here the tooltip is written as both alt and title, and eventGX binds the image
				// to the generated Remove event.
				btnProps.Add("eventGX", GetEventNameFromId("Remove"));
				gridNodeCode.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), btnProps));

				gridNodeCode.Append(WebLayoutHelper.EndTableCell());
				gridNodeCode.Append(WebLayoutHelper.EndTableRow());
				gridNodeCode.Append(WebLayoutHelper.BeginTableRow());
				gridNodeCode.Append(WebLayoutHelper.BeginTableCell());

				btnProps = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(settings.AddImageToolTip))
				{
					btnProps.Add("alt", settings.AddImageToolTip);
					btnProps.Add("title", settings.AddImageToolTip);
				}
				btnProps.Add("eventGX", GetEventNameFromId("Add"));
				// Same pattern for Add, with a new dictionary so none of the Remove button's
				// entries remain.
				gridNodeCode.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), btnProps));

				gridNodeCode.Append(WebLayoutHelper.EndTableCell());
				gridNodeCode.Append(WebLayoutHelper.EndTableRow());
				gridNodeCode.Append(WebLayoutHelper.EndResponsiveTable());
				gridNodeCode.Append(WebLayoutHelper.EndTableCell());

				gridNodeCode.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				gridNodeCode.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));

				gridNodeCode.Append(WebLayoutHelper.BeginTableRow());
				gridNodeCode.Append(WebLayoutHelper.BeginTableCell());
				gridNodeCode.Append(WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")));
				gridNodeCode.Append(WebLayoutHelper.EndTableCell());

				gridNodeCode.Append(WebLayoutHelper.BeginTableCell());
				gridNodeCode.Append(GetAbstractSelectedGrid(webFormPart, settings));
				gridNodeCode.Append(WebLayoutHelper.EndTableCell());
				gridNodeCode.Append(WebLayoutHelper.EndTableRow());

				gridNodeCode.Append(WebLayoutHelper.EndTable());
				gridNodeCode.Append(WebLayoutHelper.EndTableCell());
				gridNodeCode.Append(WebLayoutHelper.EndTableRow());
				gridNodeCode.Append(WebLayoutHelper.EndResponsiveTable());
				return gridNodeCode.ToString();
			}
			else
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds a responsive container table. Its first row holds the selected grid, placed
		// inside the check-all table when the child grid uses the new check-all. An optional
		// second row wraps the AttributesNode in its own responsive table. The caller passes in
		// the settings it has already read.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder gridNodeCode = new StringBuilder();
			Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();

			gridNodeCode.Append(WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			gridNodeCode.Append(WebLayout.BeginTableRow());
			gridNodeCode.Append(WebLayout.BeginTableCell());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				gridNodeCode.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				gridNodeCode.Append(WebLayoutHelper.BeginTableRow());
				gridNodeCode.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				// labelPosition None leaves the header checkbox without a label.
				checkAllProperties["labelPosition"] = "None";
				gridNodeCode.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));

				gridNodeCode.Append(WebLayoutHelper.EndTableCell());
				gridNodeCode.Append(WebLayoutHelper.BeginTableCell());
			}

			gridNodeCode.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), String.Empty, String.Empty, gridProperties));

			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["ColumnClass"] = "LanviRaGridColumn";
			// The selection-checkbox column comes first, as in the table layout.
			gridNodeCode.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, properties));

			foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					// A new dictionary is created per column. For a VariableNode it is replaced by
					// that node's own grid properties, and the four entries after this are set
					// over whatever those hold.
					properties = new Dictionary<string, object>();
					if (gridVariable is VariableNode)
					{
						properties = ((VariableNode)gridVariable).GetPropertiesForGridVariable();
					}
					properties["ReturnOnClick"] = false;
					properties["ColReadOnly"] = true;
					// Column classes come from the column's extra-small, small, medium and large
					// flags, joined with spaces into one class string.
					properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridVariable.ShowInExtraSmall, gridVariable.ShowInSmall, gridVariable.ShowInMedium, gridVariable.ShowInLarge).ToArray());
					// Visibility here follows gridVariable.Visible, while the table layout passes
					// ShouldShowInSelectedGrid for each column.
					properties["ColVisible"] = gridVariable.Visible;
					gridNodeCode.Append(WebLayout.SimpleGridVariable(gridVariable.SelectedVariableName, "Attribute_Grid", gridVariable.Description, null, properties));
				}
			}
			gridNodeCode.Append(WebLayout.EndSimpleGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				gridNodeCode.Append(WebLayoutHelper.EndTableCell());
				gridNodeCode.Append(WebLayoutHelper.EndTableRow());
				gridNodeCode.Append(WebLayoutHelper.EndTable());
			}

			// Closes the first row and cell opened at the top of this method, so the optional
			// attributes row becomes a second row of the same container.
			gridNodeCode.Append(WebLayoutHelper.EndTableCell());
			gridNodeCode.Append(WebLayoutHelper.EndTableRow());

			if (this.GetChildByType<AttributesNode>() != null)
			{
				gridNodeCode.Append(WebLayoutHelper.BeginTableRow());
				gridNodeCode.Append(WebLayoutHelper.BeginTableCell());
				gridNodeCode.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				gridNodeCode.Append(WebLayoutHelper.BeginTableRow());
				gridNodeCode.Append(WebLayoutHelper.BeginTableCell());
				gridNodeCode.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				gridNodeCode.Append(WebLayoutHelper.EndTableCell());
				gridNodeCode.Append(WebLayoutHelper.EndTableRow());
				gridNodeCode.Append(WebLayoutHelper.EndResponsiveTable());
				gridNodeCode.Append(WebLayoutHelper.EndTableCell());
				gridNodeCode.Append(WebLayoutHelper.EndTableRow());
			}

			gridNodeCode.Append(WebLayoutHelper.EndResponsiveTable());
			return gridNodeCode.ToString();
		}
		#endregion IAbstractWebFormGenerator

		#region IMethodsGenerator

		// Provides the initial body for both user subroutines, U_AddMultipleSelection and
		// U_RemoveMultipleSelection: a single comment line. The generated Add, Remove and Drop
		// events call these subroutines after changing Items.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder methodCode = new StringBuilder();
			methodCode.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");

			return methodCode.ToString();
		}

		// Generates the Drop event body, or returns null when drag and drop is off. The body loads
		// Items from XMLItems and runs IsInCollection. Only when no item matches on the key
		// columns does it build a new Item from the dropped values, append it and serialize Items
		// back. It then clears the source grid's ItemSelected flag, calls the user add subroutine,
		// and may append the source grid's remove-item subroutine and grid refreshes.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public String GenerateSelectedGridDropMethod()
		{
			if (!AllowDragAndDrop)
			{
				return null;
			}

			var rootElement = ((FormDesignerPart)FormDesignerPart).RootElement;
			bool hasSmoothUX = (rootElement as WebFormNode).HasSmoothUX();

			StringBuilder methodCode = new StringBuilder();
			methodCode.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			methodCode.AppendFormat("Do {0}\r\n", GetEventNameFromId("IsInCollection"));
			// InCollection is a variable of the root form node, so every MultipleSelection node on
			// the form shares it. IsInCollection sets it immediately before this test reads it.
			methodCode.AppendFormat("If not &{0}\r\n", ((BaseDesignerNode)rootElement).GetVariableNameFromId("InCollection"));
			methodCode.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));

			foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
			{
				if (gridVariable.ShouldShowInSelectedGrid() || gridVariable.IsSelectedKey())
				{
					// The drop event receives the source columns as parameters named after each
					// InternalName (see GetMethodParameters), so the right-hand side uses
					// InternalName directly rather than the effective variable name.
					// GetMethodParameters lists the same columns that this loop assigns.
					methodCode.AppendFormat("\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), gridVariable.InternalName);
				}
			}

			methodCode.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
			methodCode.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			methodCode.AppendLine("EndIf");
			// This runs whether or not the dropped row was new, so the source grid's ItemSelected
			// flag is cleared after every drop.
			methodCode.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			methodCode.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));

			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				// With the new row selection, the child grid appends its own remove-item
				// subroutine to this event.
				ChildGridNode.GenerateRemoveItemSubroutine(methodCode);
			}

			// Under smooth UX both grids are refreshed explicitly at the end of the event.
			if (hasSmoothUX)
			{
				methodCode.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				methodCode.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}

			return methodCode.ToString();
		}

		// Starts the LoadOtherColumns subroutine empty. SelectedGridLoad calls it once per loaded
		// row, so user code there can fill extra columns from the current Item position.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Generates the selected grid's Load event, which has two modes. When Reload is False it
		// reloads the lines already in the grid. When Reload is True it rebuilds the rows from
		// Items with a 1-based counter. For example, with 2 items LoadCount goes to 1 and 2,
		// loading a row each time, and exits when it reaches 3. AppendInitializationCode sets
		// Reload True.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder code = new StringBuilder();

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// The header checkbox is reset at the start of every load.
				code.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
			}

			code.AppendFormat("If &{0} = False", GetVariableNameFromId("SelectedGrid_Reload"));
			code.AppendFormat("\r\n\tFor Each line In {0}", GetControlNameFromId("GridSelectedItems"));
			code.Append("\r\n\t\tLoad");
			code.Append("\r\n\tEndFor");
			code.Append("\r\nElse");
			code.AppendFormat("\r\n\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			code.Append("\r\n\tDo While True");
			code.AppendFormat("\r\n\t\t&{0} += 1", GetVariableNameFromId("SelectedGrid_LoadCount"));
			// The exit test runs before any row is loaded, so an empty Items loads no rows:
			// LoadCount becomes 1, which is already greater than 0.
			code.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"));
			code.Append("\r\n\t\t\texit");
			code.AppendLine("\r\n\t\tEndIf");

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// Each rebuilt row starts with its selection checkbox cleared.
				code.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}

			foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					// Copies each key or shown field of the item at position LoadCount into that
					// column's SelectedVariableName, the row variable of the selected grid.
					code.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", gridVariable.SelectedVariableName, GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"), gridVariable.InternalName);
				}
			}

			code.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("LoadOtherColumns"));
			code.Append("\r\n\t\tLoad");
			code.AppendLine("\r\n\tEndDo");
			code.Append("\r\nEndIf");

			return code.ToString();
		}

		// Generates the IsInCollection subroutine. It sets the root's InCollection to False, then
		// loops over Items. When every key column matches the current Item, it sets InCollection
		// to True and exits. For example, key columns Id and Branch give "If &Id = &Item.Id And
		// &Branch = &Item.Branch" written with the resolved names. The condition needs at least
		// one key column, which InternalValidateData requires.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public String GenerateIsInColletionMethod()
		{
			BaseDesignerNode rootElement = (BaseDesignerNode)((FormDesignerPart)FormDesignerPart).RootElement;
			StringBuilder code = new StringBuilder();
			code.AppendFormat("&{0} = False\r\n", rootElement.GetVariableNameFromId("InCollection"));
			code.AppendFormat("For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));

			code.Append("\tIf ");
			List<string> ifExpression = new List<string>();

			foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey())
				{
					ifExpression.Add(string.Format("&{0} = &{1}.{2}", gridVariable.GetEffectiveVariableName(), GetVariableNameFromId("Item"), gridVariable.InternalName));
				}
			}

			code.AppendLine(string.Join(" And ", ifExpression.ToArray()));
			code.AppendFormat("\t\t&{0} = True\r\n", rootElement.GetVariableNameFromId("InCollection"));
			code.AppendLine("\t\texit");
			code.Append("\tEndIf\r\n");
			code.Append("EndFor\r\n");

			return code.ToString();
		}

		// Generates the Remove event. For each selected-grid line whose checkbox is set, it finds
		// the item whose key fields equal that row's key columns and records its position from
		// IndexOf in LoadCount. It removes that position when it is nonzero. Afterwards it clears
		// the checkbox variable, writes Items back to XMLItems, calls the user remove subroutine
		// and may refresh both grids.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public String GenerateRemoveMethod()
		{
			bool hasSmoothUX = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			StringBuilder methodCode = new StringBuilder();

			methodCode.AppendFormat("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems"));
			methodCode.AppendFormat("\r\nFor Each line in {0}", GetControlNameFromId("GridSelectedItems"));
			methodCode.AppendFormat("\r\n\tIf &{0} = True", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// LoadCount is reused to hold the match position. Resetting it to 0 for each line
			// means a line with no matching item removes nothing.
			methodCode.AppendFormat("\r\n\t\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			methodCode.AppendFormat("\r\n\t\tFor &{0} in &{1}", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			methodCode.Append("\r\n\t\t\tIf ");

			List<string> ifExpression = new List<string>();

			foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey())
				{
					// Keys are compared through SelectedVariableName, the selected grid's row
					// values, and not through the source grid's variables as IsInCollection does.
					ifExpression.Add(string.Format("&{0} = &{1}.{2}", gridVariable.SelectedVariableName, GetVariableNameFromId("Item"), gridVariable.InternalName));
				}
			}

			methodCode.Append(string.Join(" And ", ifExpression.ToArray()));
			methodCode.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
			methodCode.Append("\r\n\t\t\t\texit");
			methodCode.Append("\r\n\t\t\tEndIf");
			methodCode.Append("\r\n\t\tEndFor");
			methodCode.AppendFormat("\r\n\t\tIf &{0} <> 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			methodCode.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"));
			methodCode.Append("\r\n\t\tEndIf");
			methodCode.Append("\r\n\tEndIf");
			methodCode.Append("\r\nEndFor");
			methodCode.AppendFormat("\r\n&{0} = false", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			methodCode.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			methodCode.AppendFormat("\r\nDo {0}", GetEventNameFromId("U_RemoveMultipleSelection"));

			if (hasSmoothUX)
			{
				methodCode.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				methodCode.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}

			return methodCode.ToString();
		}

		// Generates the Add event, which copies the selected source rows into Items through the
		// child grid's multirow iterator. With the new row selection, scope code from the settings
		// wraps the loop. Fields are copied only from columns that generate a row-selection
		// variable, and the selected items are then cleared per that scope. Otherwise, fields are
		// copied from each column's effective variable name and ItemSelected is cleared. Both
		// paths then serialize Items and call the user add subroutine.
		[BaseDesignerNodeMethodImplementer("Add")]
		public String GenerateAddMethod()
		{
			bool hasSmoothUX = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			StringBuilder methodCode = new StringBuilder();

			methodCode.AppendFormat("&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				// AddActionRowSelectionScope is passed both here and to
				// AppendMainClearSelectedItems after the loop, so the same scope opens the
				// selection and clears it.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(methodCode, ChildGridNode, settings.AddActionRowSelectionScope);

				methodCode.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				methodCode.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				methodCode.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				methodCode.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
				{
					// A column must be key or shown and must also have
					// GenerateRowSelectionVariable, because its value is read from
					// GridRowSelectionVariableName.
					if ((gridVariable.ShouldShowInSelectedGrid() || gridVariable.IsSelectedKey()) && gridVariable.GenerateRowSelectionVariable)
					{
						methodCode.AppendLine("&" + GetVariableNameFromId("Item") + "." + gridVariable.InternalName + " = &" + gridVariable.GridRowSelectionVariableName);
					}
				}

				methodCode.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				methodCode.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				methodCode.AppendLine("EndDo");

				BaseStandaloneAction.AppendMainClearSelectedItems(methodCode, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				methodCode.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				methodCode.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				methodCode.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				methodCode.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));

				foreach (IGridVariableNode gridVariable in ChildGridNode.GridVariables)
				{
					if (gridVariable.ShouldShowInSelectedGrid() || gridVariable.IsSelectedKey())
					{
						methodCode.AppendFormat("\t&{0}.{1} = &{2}\r\n", GetVariableNameFromId("Item"), gridVariable.InternalName, gridVariable.GetEffectiveVariableName());
					}
				}

				methodCode.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				methodCode.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				methodCode.AppendFormat("EndDo\r\n");
				methodCode.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

			// Items is serialized both before and after the user subroutine. The second ToXml
			// keeps any change that U_AddMultipleSelection made to Items.
			methodCode.AppendFormat("&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			methodCode.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
			methodCode.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

			if (hasSmoothUX)
			{
				methodCode.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				methodCode.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}

			return methodCode.ToString();
		}

		// Generates the header checkbox click: each selected-grid row takes the header's value,
		// and a row is written only when it differs. It returns null unless the child grid uses
		// the new check-all, and in that case the SelectedCheckAll variable is not generated
		// either.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public String GenerateSelectedCheckAllClick()
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder methodCode = new StringBuilder();

				methodCode.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				methodCode.AppendLine("If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				methodCode.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + GetVariableNameFromId("SelectedCheckAll") + " ");
				methodCode.AppendLine("EndIf");
				methodCode.AppendLine("EndFor");

				return methodCode.ToString();
			}

			return null;
		}

		// Generates the row checkbox click, which recomputes the header state. The header starts
		// True and becomes False on the first unchecked row. For example, with three rows and one
		// unchecked it ends False, and with no rows it stays True. It returns null under the same
		// condition as GenerateSelectedCheckAllClick.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public String GenerateSelectedClick()
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder methodCode = new StringBuilder();

				methodCode.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = True");
				methodCode.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				methodCode.AppendLine("If not &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				methodCode.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
				methodCode.AppendLine("EndIf");
				methodCode.AppendLine("EndFor");

				return methodCode.ToString();
			}

			return null;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (this.AllowDragAndDrop && method.InternalId == "SelectedGridDrop")
			{
				// Builds the parameter list of the Drop event from the columns shown in the
				// selected grid and the selected-key columns, for example "&Id, &Name". It returns
				// null when drag and drop is off or for any other method, so those methods get no
				// generated parameters.
				string listGridVars = string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
				return listGridVars;
			}
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}


		#endregion IMethodsGenerator

		// Initialization code for the form, written in a fixed order. The deprecated header
		// checkbox setup, if any, comes first. Items is then loaded from XMLItems and Reload is
		// set True, so the next SelectedGridLoad rebuilds the rows from Items. Last, the XMLItems
		// field is hidden.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendDeprecatedSelectedGridCheckallCode(sb);

			sb.AppendLine();

			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Used only when the root form asks for the deprecated multirow logic. It turns the
		// selection column's title into raw HTML for a checkbox whose click calls checkallgrid
		// with that column's name. The {1} slot, the checkbox class, receives an empty string.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			var webFormNode = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;
			if (webFormNode.ShouldGenerateDeprecatedMultirowLogic())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		#region IVariablesGenerator
		// Yields the node's variables lazily, so the SDT exceptions are raised while the result is
		// enumerated, not when this method is called. A null VariablesPart yields nothing. The
		// order is Items (the SDT collection), Item (its level), XMLItems, Reload,
		// MultiRowItemSelected, LoadCount, and SelectedCheckAll only under the new check-all.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts == null)
				yield break;

			SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;
			if (sdt == null)
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);

			if (!sdt.SDTStructure.Root.IsCollection)
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);

			Variable variable = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(variable, sdt);
			yield return new FormVariable(variable, "Items");

			variable = new Variable(varParts);
			// The level is looked up by the SDT name plus "Item". For example, an SDT named
			// Product uses the level ProductItem.
			CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdt.Name + "Item");
			yield return new FormVariable(variable, "Item");

			variable = new Variable(varParts);
			variable.Type = eDBType.VARCHAR;
			yield return new FormVariable(variable, "XMLItems");

			variable = new Variable(varParts);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "SelectedGrid_Reload");

			variable = new Variable(varParts);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

			variable = new Variable(varParts);
			// LoadCount holds item positions: the load loop counter and the IndexOf result in the
			// Remove event. SMALLINT therefore bounds how many items it can address.
			variable.Type = eDBType.SMALLINT;
			yield return new FormVariable(variable, "SelectedGrid_LoadCount");

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				variable = new Variable(varParts);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "SelectedCheckAll");
			}
		}
		#endregion IVariablesGenerator

		// Validates the node's setup and reports errors with their positions. A missing grid stops
		// validation at once, because every later check reads it. The collection, key-column and
		// shown-column checks each add an error and continue. The SDT name match stops at the
		// first column without a matching item, so at most one such error is reported.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;

			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			SDT sdt = this.SDT.GetKBObject(((FormDesignerPart)FormDesignerPart).Model) as SDT;

			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				result = false;
			}

			bool hasKeyVariable = false;
			bool hasVisibleGridVariable = false;

			foreach (IGridVariableNode v in ChildGridNode.GridVariables)
			{
				// The flags are accumulated across all grid variables: one key column and one
				// shown column anywhere in the grid are enough.
				hasKeyVariable |= v.IsSelectedKey();
				hasVisibleGridVariable |= v.ShouldShowInSelectedGrid();
			}

			if (!hasKeyVariable)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				result = false;
			}

			if (!hasVisibleGridVariable)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				result = false;
			}

			foreach (IGridVariableNode v in ChildGridNode.GridVariables)
			{
				if (v.IsSelectedKey() || v.ShouldShowInSelectedGrid())
				{
					string variableName = v.InternalName;
					bool found = false;

					// Only leaf SDTItem entries directly under the root are searched, and the
					// names are compared with an exact, case-sensitive string.Equals against the
					// column's InternalName.
					foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
					{
						if (item.IsLeafItem && item is SDTItem && string.Equals(((SDTItem)item).Name, variableName))
						{
							found = true;
							break;
						}
					}

					if (!found)
					{
						output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				}
			}

			return result;
		}

		#region IGetRowsCells Members

		// Describes the layout as one row of three cells, in the same order GetWebForm writes
		// them.
		public string[][] GetRowsCells()
		{
			return new string[1][] { new string[3] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
