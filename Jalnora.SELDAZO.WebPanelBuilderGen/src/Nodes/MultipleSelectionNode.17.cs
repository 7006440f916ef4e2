/*
 * Models a designer node that turns a source grid into a dual-list "multiple selection" control
 * and emits both its form markup and the event code text for it. The selection lives in an SDT
 * collection variable that is serialized into a hidden XML form variable. Every generated event
 * first rebuilds the collection from that XML, changes it, and then writes it back with ToXml. The
 * two form generators build the same three-part layout: source grid, add/remove image actions, and
 * a grid of selected items. The method generators produce the Add, Remove, Drop, Load, check-all
 * and lookup routines that read and write those shared variables. Validation and variable
 * generation both require a grid as the first child and a collection SDT whose leaf items match
 * the grid's key and shown variables.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using System.Linq;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using static Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef pairs an id with a name template containing
	// {InternalName]. The methods below resolve those ids through GetVariableNameFromId,
	// GetControlNameFromId and GetEventNameFromId, so any id renamed here must also be renamed in
	// every generator that looks it up.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Private, "{InternalName}Item", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.Private, "{InternalName}Items", true)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Private, "Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Private, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Private, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Private, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Private, "XMLItems_{InternalName}", false)]

	[ControlDef("GridSelectedItems", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "SelectedGrid_{InternalName}", false)]

	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}_Add", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("AddItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}_Remove", true)]

	[MethodDef("SelectedGridDrop", MethodType_Enum.TrnEvent, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Drop", true)]

	[MethodDef("CheckAll", MethodType_Enum.TrnEvent, MethodVisibilityType_Enum.Private, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("SelectedClick", MethodType_Enum.TrnEvent, MethodVisibilityType_Enum.Private, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("Add", MethodType_Enum.TrnEvent, MethodVisibilityType_Enum.Private, "'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.TrnEvent, MethodVisibilityType_Enum.Private, "'Remove({InternalName})'", true)]

	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.ObjectMethod, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'", false)]

	[MethodDef("LoadOtherColumns", MethodType_Enum.ObjectMethod, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.TrnEvent, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("IsInCollection", MethodType_Enum.ObjectMethod, MethodVisibilityType_Enum.Private, "'IsInCollection({InternalName})'", false)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// Collection SDT that supplies the types of the Items and Item variables. GetVariables
		// throws and InternalValidateData reports an error when its root is not a collection.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		// Visible only when the panel's generator is not Smooth (see IsVisibleProperty). When
		// true, GetSelectedGrid wraps the selected grid in a scrolling section.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { this.SetPropertyValue("Scroll", value); }
		}

		// Shown only while Scroll is checked and the generator is not Smooth. An empty value adds
		// no HEIGHT entry to the section.
		[BaseDesignerNodeVisibleResolver(nameof(Scroll))]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		// Same visibility rule as Height. Only a non-empty value is written as the section's
		// WIDTH.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver(nameof(Scroll))]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		// Its string form becomes the class of the selected-items grid in both the classic and the
		// responsive layout.
		[NodePropertyDefinition]
		[DefaultValue("Grid_WorkWith")]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return (ClassType)BaseDesignerNode.GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		// The default comes from the panel's WebPanelDesignerSettings through GetDefaultValue. Its
		// EntityKey string is used as the image source of the Add action in both layouts.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { this.SetPropertyValue("AddImage", value); }
		}

		// Counterpart of AddImage for the Remove action, with its default also taken from the
		// panel settings.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { this.SetPropertyValue("RemoveImage", value); }
		}

		// Controls three things: the AllowDrag/AllowDrop grid properties, whether the drop event
		// gets a body (otherwise null), and whether that event gets parameters.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { this.SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Used only by GetAbstractWebForm for the outer responsive table. IsVisibleProperty shows
		// it only under the Smooth generator.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get => GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes));
			set => SetPropertyValue(nameof(ResponsiveSizes), value);
		}

		// Visibility resolver for the properties tagged with BaseDesignerNodeVisibleResolver. Any
		// other property name throws, so each newly tagged property needs a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Height":
				// Scroll is read from the property bag rather than from the node, so the answer
				// follows the value being edited. The root is cast to WebFormNode, and each case
				// depends on that cast succeeding.
				case "Width": return propertyBag.GetPropertyValue<bool>(nameof(Scroll)) && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Smooth;
				case nameof(ResponsiveSizes): return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Smooth;
				case nameof(Scroll): return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Smooth;
                default:
					throw new WebPanelDesignerException(
						string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		// Default resolver for the properties tagged with BaseDesignerNodeDefaultValueResolver.
		// Image and drag/drop defaults are copied from the panel settings, and unknown names
		// throw.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings currentContainerSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "AddImage":
					value = currentContainerSettings.AddImage;
					return true;
				// This case leaves the switch through break and reaches the final return true. The
				// result is the same as the cases that return directly.
				case "RemoveImage":
					value = currentContainerSettings.RemoveImage;
					break;
				case "AllowDragAndDrop":
					value = currentContainerSettings.AllowDragAndDrop;
					return true;
				case nameof(ResponsiveSizes):
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					// The converter parses a JSON array of two scale entries, sm and lg. Each
					// entry holds one row of two cells, which matches the two main cells of the
					// abstract layout.
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}

		// Offers the three grid node types only while no grid child exists, and AttributesNode
		// only while none exists. The designer therefore allows at most one of each through this
		// list.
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

		// Grid-creation commands appear only on an empty node. The data-SDT command appears once
		// any grid child exists, so a node holding only an AttributesNode offers neither.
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

		#region IWebFormGenerator Members

		// Returns a new dictionary on every call, with Sortable always false. Example: with
		// AllowDragAndDrop true the result is {Sortable=false, AllowDrag=true, AllowDrop=true};
		// otherwise only the Sortable entry is present.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic.Add("Sortable", false);
			if (this.AllowDragAndDrop)
			{
				dic.Add("AllowDrag", true);
				dic.Add("AllowDrop", true);
			}

			return dic;
		}

		// Looks only at the first child, and the as-cast yields null when that child is not a
		// BaseGridNode. Callers that check GetChildByType<BaseGridNode>() and then use this
		// property rely on the grid being the first child.
		private BaseGridNode ChildGridNode => this.Children[0] as BaseGridNode;

		// Classic HTML layout: a single-row table with three cells. The cells hold the source
		// grid, the Remove and Add images, and the XMLItems variable followed by the selected
		// grid. Without a grid child it throws instead of emitting partial markup.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder result = new StringBuilder();
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, String.Empty));
				result.Append("<TR>");

				result.Append("<TD valign=\"top\">");
				result.Append(ChildGridNode.GetWebForm(webFormPart));
				result.Append("</TD>");
				result.Append("<TD>");
				// Each image gets its own attribute dictionary, and alt is added only for a
				// non-empty tooltip. Reusing the Remove dictionary for Add would carry the Remove
				// alt text over.
				Dictionary<string, object> dic = new Dictionary<string, object>();
				WebPanelDesignerSettings mySettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				if (!String.IsNullOrEmpty(mySettings.RemoveImageTooltip))
				{
					dic.Add("alt", mySettings.RemoveImageTooltip);
				}
				// The image control is named InternalName followed by _Remove, and its click is
				// bound to the event resolved from the Remove method id.
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image("{0}_Remove".FormatWithInvariantCulture(this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), mySettings.RemoveImageTooltip, dic));
				dic = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(mySettings.AddImageToolTip))
				{
					dic.Add("alt", mySettings.AddImageToolTip);
				}
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image("{0}_Add".FormatWithInvariantCulture(this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), mySettings.AddImageToolTip, dic));
				result.Append("</TD>");

				result.Append("<TD valign=\"top\">");
				// Event code rebuilds Items from this variable and writes it back, so it carries
				// the selection from one event to the next. AppendInitializationCode hides it at
				// runtime.
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("XMLItems")));
				result.Append(this.GetSelectedGrid(webFormPart));
				result.Append("</TD>");
				result.Append("</TR>");
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
				return result.ToString();
			}
			else
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound.FormatWithInvariantCulture(this.Name));
		}

		// Builds the classic selected-items block in this order: section, optional check-all
		// table, grid with the checkbox column, key and shown columns, grid end, check-all table
		// end, optional attributes section, section end. The open and close steps for the
		// check-all table are guarded by the same condition, so they always pair.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder result;
			Dictionary<string, object> dicVariablesProperties;
			Dictionary<string, object> dicGridProperties;
			string alert;

			result = new StringBuilder();

			#region Begin Section
			dicGridProperties = GetPropertiesForSelectedGrid();
			dicVariablesProperties = new Dictionary<string, object>();
			alert = string.Empty;
			// Example: Scroll on, Width set and Height empty gives a section with only WIDTH and
			// the Section_Scroll class. With Scroll off the section has no size entries and an
			// empty class.
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					dicVariablesProperties.Add("WIDTH", this.Width);
				}
				if (!string.IsNullOrEmpty(this.Height))
				{
					dicVariablesProperties.Add("HEIGHT", this.Height);
				}
				alert = "Section_Scroll";
			}
			result.Append(WebForm.BeginSection("", alert, dicVariablesProperties));
			WebPanelDesignerSettings myCheckAllSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			#endregion

			#region CheckAll
			// Opens a table whose first cell holds the SelectedCheckAll checkbox and whose second
			// cell is left open for the grid. The cell is closed after EndGrid below.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				result.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), myCheckAllSettings.CheckAllAndGridContainerClass));
				result.Append(WebForm.BeginTableRow());
				result.Append(WebForm.BeginTableCell());
				result.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), myCheckAllSettings.CheckAllClass));
				result.Append(WebForm.EndTableCell());
				result.Append(WebForm.BeginTableCell());
			}
			#endregion

			#region BeginGrid
			// dicGridProperties still holds the Sortable and drag/drop entries at this point, so
			// they apply to the grid itself.
			result.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Report, null, null, dicGridProperties));
			#endregion
			#region Multirow Variable
			// The multirow checkbox column comes first. Remove, CheckAll and SelectedClick all
			// read it per line.
			result.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			#endregion
			#region Variables
			// The dictionary is cleared and reused for the columns, so the grid-level entries do
			// not leak into them and every column is read-only.
			dicGridProperties.Clear();
			dicGridProperties.Add("ColReadOnly", true);
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				// Key variables are emitted even when they are not shown, with
				// ShouldShowInSelectedGrid passed as the visibility argument. Remove compares each
				// line's key columns (SelectedVariableName) against the Items entries, so those
				// columns must exist in the grid.
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
					result.Append(WebForm.GridVariable(var.SelectedVariableName, "Attribute_Grid", var.Description, var.ShouldShowInSelectedGrid(), null, dicGridProperties));
			}
			#endregion
			#region EndGrid
			result.Append(WebForm.EndGrid());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				result.Append(WebForm.EndTableCell());
				result.Append(WebForm.EndTableRow());
				result.Append(WebForm.EndTable());
			}
			#endregion
			#region Attributes
			// The attributes child gets its own nested section. The final EndSection closes the
			// section opened by BeginSection at the start.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
				result.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			#endregion
			return result.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		// Layout-helper version of the form. The main responsive table sized by ResponsiveSizes
		// has one row of three cells: the top-aligned source grid, a nested table of actions
		// (Remove row, then Add row), and a table holding XMLItems and the selected grid. It
		// throws when no grid child exists.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder result = new StringBuilder();
				WebPanelDesignerSettings mySettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				#region Main Responsive Table
				result.Append(BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), mySettings.MultipleSelectionContainerTableClass));
				result.Append(BeginTableRow());
				result.Append(BeginTableCell("", "", -1, -1, "", "top"));
				result.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				result.Append(EndTableCell());
				// This cell stays open until after the actions table is closed below, so the
				// actions table sits inside it.
				result.Append(BeginTableCell());// Multiple selection actions container
				#endregion

				#region Responsive Table

				result.Append(BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), mySettings.MultipleSelectionActionsContainerTableClass));
				result.Append(BeginTableRow()); //SelectorButtons

				#region Remove Image action

				result.Append(BeginTableCell());
				Dictionary<string, object> dic = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(mySettings.RemoveImageTooltip))
				{
					dic.Add("alt", mySettings.RemoveImageTooltip);
					dic.Add("title", mySettings.RemoveImageTooltip);
				}
				// Unlike the classic form, the event binding is passed as an eventGX attribute,
				// and the tooltip is also set as title so it shows on hover.
				dic.Add("eventGX", this.GetEventNameFromId("Remove"));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), dic));
				result.Append(EndTableCell());
				result.Append(EndTableRow());
				result.Append(BeginTableRow());
				result.Append(BeginTableCell());

				#endregion

				#region Add Image action
				// A new dictionary keeps Remove's alt, title and eventGX out of the Add image.
				dic = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(mySettings.AddImageToolTip))
				{
					dic.Add("alt", mySettings.AddImageToolTip);
					dic.Add("title", mySettings.AddImageToolTip);
				}
				dic.Add("eventGX", this.GetEventNameFromId("Add"));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), dic));
				result.Append(EndTableCell());
				result.Append(EndTableRow());
				#endregion

				result.Append(EndResponsiveTable());
				result.Append(EndTableCell());// Multiple selection actions container
				#endregion

				// Selected Grid
				result.Append(BeginTableCell("", "", -1, -1, "", "top"));

				#region Selected Items Table
				result.Append(BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				result.Append(BeginTableRow());
				result.Append(BeginTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
				result.Append(EndTableCell());
				result.Append(BeginTableCell());
				// Settings are passed in rather than read again, so the outer and inner tables use
				// the same WebPanelDesignerSettings instance.
				result.Append(GetAbstractSelectedGrid(webFormPart, mySettings));
				result.Append(EndTableCell());
				result.Append(EndTableRow());              
				result.Append(EndTable());
				#endregion

				result.Append(EndTableCell());
				result.Append(EndTableRow());
				result.Append(EndResponsiveTable());
				return result.ToString();
			}
			else
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound.FormatWithInvariantCulture(this.Name));
		}

		// Responsive counterpart of GetSelectedGrid. A container table holds one row whose cell
		// contains the optional check-all table and the simple grid. When an attributes child
		// exists, a second row holds it.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder result;
			Dictionary<string, object> dicGridProperties, dicCheckBoxInGridProperties, dicVariablesProperties;
			result = new StringBuilder();

			#region Selected Items Container
			dicGridProperties = GetPropertiesForSelectedGrid();

			result.Append(WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			result.Append(WebLayout.BeginTableRow());
			result.Append(WebLayout.BeginTableCell());
			#endregion

			#region Selected grid CheckAll
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				result.Append(BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				result.Append(BeginTableRow());
				result.Append(BeginTableCell());
				dicVariablesProperties = new Dictionary<string, object>();
				// labelPosition None keeps the check-all checkbox without a caption next to it.
				dicVariablesProperties["labelPosition"] = "None";
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, dicVariablesProperties));
				result.Append(EndTableCell());
				result.Append(BeginTableCell());
			}
			#endregion

			#region BeginGrid
			result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, dicGridProperties));
			#endregion

			#region Multirow Variable
			// The checkbox column gets the CheckBoxInGrid class and a fixed column class,
			// independent of the source grid's settings.
			dicCheckBoxInGridProperties = new Dictionary<string, object>();
			dicCheckBoxInGridProperties["ColumnClass"] = "LanviRaGridColumn";
			result.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, dicCheckBoxInGridProperties));
			#endregion

			#region Variables
			// Same column filter as the classic form: key variables or shown variables only.
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				if (!var.IsSelectedKey() && !var.ShouldShowInSelectedGrid())
					continue;
				Dictionary<string, object> prop = new Dictionary<string, object>();
				// A VariableNode starts from its own grid-column properties; other grid items
				// start from an empty dictionary. The assignments below override any same-named
				// keys in either case.
				if (var is VariableNode)
					prop = ((VariableNode)var).GetPropertiesForGridVariable();
				prop["ReturnOnClick"] = false;
				// Since the variable is forced to be shown, it should be readonly
				prop["ColReadOnly"] = true;
				// Builds responsive visibility classes from the variable's four size flags and
				// joins them with spaces into one class attribute. The first two arguments are
				// fixed to false.
				prop["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, var.ShowInExtraSmall, var.ShowInSmall, var.ShowInMedium, var.ShowInLarge).ToArray());
				// Visibility comes from the variable's Visible flag here, not from
				// ShouldShowInSelectedGrid as in the classic form.
				prop["ColVisible"] = var.Visible;
				result.Append(WebLayout.SimpleGridVariable(var.SelectedVariableName, "Attribute_Grid", var.Description, null, prop));
			}
			#endregion

			#region EndGrid
			result.Append(WebLayout.EndSimpleGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				result.Append(EndTableCell());
				result.Append(EndTableRow());
				result.Append(EndTable());
			}
			// Closes the cell and row opened at the start of the container before the optional
			// attributes row, so the attributes get their own row instead of sharing the grid's
			// cell.
			result.Append(EndTableCell());
			result.Append(EndTableRow());
			#endregion

			#region Attributes
			if (this.GetChildByType<AttributesNode>() != null)
			{
				result.Append(BeginTableRow());
				result.Append(BeginTableCell());
				result.Append(BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				result.Append(BeginTableRow());
				result.Append(BeginTableCell());
				result.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				result.Append(EndTableCell());
				result.Append(EndTableRow());
				result.Append(EndResponsiveTable());
				result.Append(EndTableCell());
				result.Append(EndTableRow());
			}
			#endregion

			#region Selected Grid Container
			result.Append(EndResponsiveTable());
			#endregion

			return result.ToString();
		} 
		#endregion

		#region Methods

		#region IMethodsGenerator members

		// One static body serves both user hooks: a single comment line telling the user where to
		// put custom logic. The Add, Drop and Remove routines call these hooks after updating
		// XMLItems.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder result = new StringBuilder();
			result.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return result.ToString();
		}

		// Emits the drop event body, or null when drag and drop is off. The body loads Items, runs
		// IsInCollection, and adds a new Item only if no entry with the same keys exists. It then
		// saves the XML, clears the source grid's ItemSelected flag and calls the user hook.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			bool firstWebForm;
			StringBuilder returnString;

			if (this.AllowDragAndDrop)
			{
				// HasSmoothUX decides whether both grids get explicit Refresh calls at the end.
				firstWebForm = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				returnString = new StringBuilder();
				returnString.AppendLine("&{0}.FromXml(&{1})".FormatWithInvariantCulture(this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems")));
				returnString.AppendLine("Do {0}".FormatWithInvariantCulture(this.GetEventNameFromId("IsInCollection")));
				// InCollection is a variable of the root WebFormNode, shared with the
				// IsInCollection routine that sets it.
				returnString.AppendLine("If not &{0}".FormatWithInvariantCulture((this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection")));
				returnString.AppendLine("&{0} = new()".FormatWithInvariantCulture(this.GetVariableNameFromId("Item")));
				foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				{
					if (var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
						returnString.AppendLine("&{0}.{1}= &{1}".FormatWithInvariantCulture(this.GetVariableNameFromId("Item"), var.InternalName));
				}
				returnString.AppendLine("&{0}.Add(&{1})".FormatWithInvariantCulture(this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));
				returnString.AppendLine("&{0} = &{1}.ToXml()".FormatWithInvariantCulture(this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));
				returnString.AppendLine("EndIf");
				returnString.AppendLine("&{0} = false".FormatWithInvariantCulture(this.ChildGridNode.GetVariableNameFromId("ItemSelected")));
				returnString.AppendLine("Do {0}".FormatWithInvariantCulture(this.GetEventNameFromId("U_AddMultipleSelection")));
				// When the grid uses the newer row selection, the grid node appends its own
				// remove-item code after the user hook.
				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
					this.ChildGridNode.GenerateRemoveItemSubroutine(returnString);
				if (firstWebForm)
				{
					returnString.AppendLine("{0}.Refresh()".FormatWithInvariantCulture(this.ChildGridNode.GetControlNameFromId("Grid")));
					returnString.AppendLine("{0}.Refresh()".FormatWithInvariantCulture(this.GetControlNameFromId("GridSelectedItems")));
				}
				return returnString.ToString();
			}
			else
			{
				return null;
			}
		}

		// Static hook with an empty body, registered for LoadOtherColumns. The Load routine calls
		// it for each row so users can fill extra columns.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Emits the selected grid's Load event, which has two modes. With Reload false it reloads
		// the grid's existing lines. With Reload true (set by AppendInitializationCode) it builds
		// one line per Items entry.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder returnString;
			returnString = new StringBuilder();
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				returnString.AppendLine("&{0} = False".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedCheckAll")));
			// In rebuild mode the counter starts at 0 and is incremented before the bounds check.
			// Example: with 3 items it loads entries 1, 2 and 3, and exits when the counter
			// reaches 4, since collection indexes are 1-based.
			returnString.AppendLine("If &{0} = False".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_Reload")));
			returnString.AppendLine("For Each line In {0}".FormatWithInvariantCulture(this.GetControlNameFromId("GridSelectedItems")));
			returnString.AppendLine("Load");
			returnString.AppendLine("EndFor");
			returnString.AppendLine("Else");
			returnString.AppendLine("&{0} = 0".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_LoadCount")));
			returnString.AppendLine("Do While True");
			returnString.AppendLine("&{0} += 1".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_LoadCount")));
			returnString.AppendLine("If &{0} > &{1}.Count".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items")));
			returnString.AppendLine("exit");
			returnString.AppendLine("EndIf");
			// Each new line starts unchecked; this line is emitted only when the newer check-all
			// variables exist.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				returnString.AppendLine("&{0} = False".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				// Copies each key or shown field of the current entry into the column variable
				// (SelectedVariableName) that the selected grid displays.
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
					returnString.AppendLine("&{0} = &{1}.Item(&{2}).{3}".FormatWithInvariantCulture(var.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), var.InternalName));

			}
			returnString.AppendLine("Do {0}".FormatWithInvariantCulture(this.GetEventNameFromId("LoadOtherColumns")));
			returnString.AppendLine("Load");
			returnString.AppendLine("EndDo");
			returnString.AppendLine("EndIf");
			return returnString.ToString();
		}

		// Emits the lookup used by the Drop routine. It sets the shared InCollection flag to
		// False, loops over Items, and sets it to True and exits on the first entry whose key
		// fields all match. Example: with keys A and B the condition reads If &A = &Item.A and &B
		// = &Item.B, using each variable's effective name.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder returnString;
			returnString = new StringBuilder();
			returnString.AppendLine("&{0} = False".FormatWithInvariantCulture((this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection")));
			returnString.AppendLine("For &{0} in &{1}".FormatWithInvariantCulture(this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items")));
			var expressions = this.ChildGridNode.GridVariables
				.Where(v => (v as IGridItem).IsSelectedKey())
				.Select(v => $"&{v.GetEffectiveVariableName()} = &{this.GetVariableNameFromId("Item")}.{(v as IGridItem).InternalName}");
			// The condition joins only key variables with and. InternalValidateData requires at
			// least one key, so a validated node never emits an empty condition.
			returnString.AppendLine($"If {string.Join(" and ", expressions.ToArray())}");
			returnString.AppendLine();
			returnString.AppendLine($"&{(this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection")} = True");
			returnString.AppendLine("exit");
			returnString.AppendLine("EndIf");
			returnString.AppendLine("EndFor");
			return returnString.ToString();
		}

		// Emits the Remove action. For every checked line in the selected grid it finds the Items
		// entry with the same key values and removes it. It then clears the checkbox variable,
		// saves the XML, calls the user hook and refreshes the grids under Smooth UX.
		[BaseDesignerNodeMethodImplementerAttribute("Remove")]
		public string GenerateRemoveMethod()
		{
			bool firstWebForm;
			StringBuilder returnString;
			firstWebForm = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			returnString = new StringBuilder();
			returnString.AppendLine("&{0}.FromXml(&{1})".FormatWithInvariantCulture(this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems")));
			returnString.AppendLine("For Each line in {0}".FormatWithInvariantCulture(this.GetControlNameFromId("GridSelectedItems")));
			returnString.AppendLine("If &{0} = True".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
			// LoadCount is reused as the index of the match and reset to 0 for each line. It stays
			// 0 when no entry matches, so the If <> 0 check skips removal and an earlier line's
			// index is never reused.
			returnString.AppendLine("&{0} = 0".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_LoadCount")));
			returnString.AppendLine("For &{0} in &{1}".FormatWithInvariantCulture(this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items")));
			var expressions = ChildGridNode.GridVariables
				.Where(v => (v as IGridItem).IsSelectedKey())
				.Select(v => $"&{v.SelectedVariableName} = &{this.GetVariableNameFromId("Item")}.{(v as IGridItem).InternalName}");
			returnString.AppendLine($"If {string.Join(" and ", expressions.ToArray())}");
			returnString.AppendLine("&{0} = &{1}.IndexOf(&{2})".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));
			returnString.AppendLine("exit");
			returnString.AppendLine("EndIf");
			returnString.AppendLine("EndFor");
			returnString.AppendLine("If &{0} <> 0".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_LoadCount")));
			returnString.AppendLine("&{0}.Remove(&{1})".FormatWithInvariantCulture(this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount")));
			returnString.AppendLine("EndIf");
			returnString.AppendLine("EndIf");
			returnString.AppendLine("EndFor");
			returnString.AppendLine("&{0} = false".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
			returnString.AppendLine("&{0} = &{1}.ToXml()".FormatWithInvariantCulture(this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));
			returnString.AppendLine("Do {0}".FormatWithInvariantCulture(this.GetEventNameFromId("U_RemoveMultipleSelection")));
			if (firstWebForm)
			{
				returnString.AppendLine("{0}.Refresh()".FormatWithInvariantCulture(this.ChildGridNode.GetControlNameFromId("Grid")));
				returnString.AppendLine("{0}.Refresh()".FormatWithInvariantCulture(this.GetControlNameFromId("GridSelectedItems")));
			}

			return returnString.ToString();
		}

		// Emits the Add action. It walks the source grid's multirow iterator (Reset, GetNext, loop
		// while MultiRowHasNext) and appends a new Item per selected row. It then serializes
		// Items, runs the user hook and serializes again.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool firstRunThrough;
			StringBuilder returnString;
			firstRunThrough = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			returnString = new StringBuilder();

			returnString.AppendLine("&{0}.FromXml(&{1})".FormatWithInvariantCulture(this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems")));
			// With the newer row selection the scope code from settings runs first. Values come
			// from each variable's row-selection variable, but only for variables that generate
			// one, and the selected items are cleared afterwards.
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings mySettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(returnString, this.ChildGridNode, mySettings.AddActionRowSelectionScope);
				returnString.AppendLine("Do {0}".FormatWithInvariantCulture(ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
				returnString.AppendLine("Do {0}".FormatWithInvariantCulture(ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				returnString.AppendLine("Do While &{0} = True".FormatWithInvariantCulture(ChildGridNode.GetVariableNameFromId("MultiRowHasNext")));
				returnString.AppendLine("&{0} = new()".FormatWithInvariantCulture(this.GetVariableNameFromId("Item")));
				foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				{
					if ((var.ShouldShowInSelectedGrid() || var.IsSelectedKey()) && var.GenerateRowSelectionVariable)
						returnString.AppendLine("&{0}.{1} = &{2}".FormatWithInvariantCulture(this.GetVariableNameFromId("Item"), var.InternalName, var.GridRowSelectionVariableName));
				}
				returnString.AppendLine("&{0}.Add(&{1})".FormatWithInvariantCulture(this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));
				returnString.AppendLine("Do {0}".FormatWithInvariantCulture(ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				returnString.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(returnString, this.ChildGridNode, mySettings.AddActionRowSelectionScope);
			}
			else
			{
				returnString.AppendLine("Do {0}".FormatWithInvariantCulture(ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
				returnString.AppendLine("Do {0}".FormatWithInvariantCulture(ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				returnString.AppendLine("Do While &{0} = True".FormatWithInvariantCulture(ChildGridNode.GetVariableNameFromId("MultiRowHasNext")));
				returnString.AppendLine("&{0} = new()".FormatWithInvariantCulture(this.GetVariableNameFromId("Item")));
				// Need to copy the data to the item
				foreach (IGridVariableNode var in ChildGridNode.GridVariables)
				{
					// In the older mode values come from each variable's effective variable name,
					// and afterwards only the source grid's ItemSelected flag is reset.
					if (var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
						returnString.AppendLine("&{0}.{1} = &{2}".FormatWithInvariantCulture(this.GetVariableNameFromId("Item"), var.InternalName, var.GetEffectiveVariableName()));
				}
				returnString.AppendLine("&{0}.Add(&{1})".FormatWithInvariantCulture(this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item")));
				returnString.AppendLine("Do {0}".FormatWithInvariantCulture(ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				returnString.AppendLine("EndDo");
				returnString.AppendLine("&{0} = False".FormatWithInvariantCulture(ChildGridNode.GetVariableNameFromId("ItemSelected")));
			}
			returnString.AppendLine("&{0} = &{1}.ToXml()".FormatWithInvariantCulture(this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));
			returnString.AppendLine("Do {0}".FormatWithInvariantCulture(this.GetEventNameFromId("U_AddMultipleSelection")));
			// The second ToXml captures any changes the user hook made to Items. Without it those
			// changes would be lost when the next event reloads from XMLItems.
			returnString.AppendLine("&{0} = &{1}.ToXml()".FormatWithInvariantCulture(this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items")));

			if (firstRunThrough)
			{
				returnString.AppendLine("{0}.Refresh()".FormatWithInvariantCulture(this.ChildGridNode.GetControlNameFromId("Grid")));
				returnString.AppendLine("{0}.Refresh()".FormatWithInvariantCulture(this.GetControlNameFromId("GridSelectedItems")));
			}

			return returnString.ToString();
		}

		// Emits the check-all click handler, which copies SelectedCheckAll into every line's
		// checkbox that differs. It returns null when the child grid does not use the newer
		// check-all.
		[BaseDesignerNodeMethodImplementerAttribute("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder returnString = new StringBuilder();
				returnString.AppendLine("For Each Line in {0}".FormatWithInvariantCulture(this.GetControlNameFromId("GridSelectedItems")));
				returnString.AppendLine("If &{0} <> &{1}".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedCheckAll"), this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				returnString.AppendLine("&{0} = &{1} ".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), this.GetVariableNameFromId("SelectedCheckAll")));
				returnString.AppendLine("EndIf");
				returnString.AppendLine("EndFor");
				return returnString.ToString();
			}
			else
				return null;
		}

		// Emits the per-line click handler that recomputes the check-all box: it starts True and
		// becomes False if any line is unchecked. Example: with 3 lines and one unchecked, the
		// result is False.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder returnString = new StringBuilder();
				returnString.AppendLine("&{0} = True".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedCheckAll")));
				returnString.AppendLine("For Each Line in {0}".FormatWithInvariantCulture(this.GetControlNameFromId("GridSelectedItems")));
				returnString.AppendLine("If not &{0}".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				returnString.AppendLine("&{0} = False".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedCheckAll")));
				returnString.AppendLine("EndIf");
				returnString.AppendLine("EndFor");
				return returnString.ToString();
			}
			else
				return null;
		}
		#endregion

		// Only the drop event gets parameters, and only when drag and drop is on. Example: shown
		// variables A and B give "&A, &B", while key-only variables are not listed.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!this.AllowDragAndDrop)
				return null;
			else if (method.InternalId == "SelectedGridDrop")
				return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid()).Select(v => "&" + v.InternalName));
			else
				return null;
		}

		// Parameters are always regenerated from GetMethodParameters rather than kept from user
		// edits.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Start-up code. It applies the deprecated check-all title when required, loads Items from
		// XMLItems, and sets Reload to True so the first Load builds the selected grid from Items.
		// It also hides XMLItems.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&{0}.FromXml(&{1})".FormatWithInvariantCulture(this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems")));
			sb.AppendLine("&{0} = True".FormatWithInvariantCulture(this.GetVariableNameFromId("SelectedGrid_Reload")));
			sb.AppendLine("&{0}.Visible = False".FormatWithInvariantCulture(this.GetVariableNameFromId("XMLItems")));
		}

		// Runs only when the root form asks for the deprecated multirow logic. It sets TitleFormat
		// to 1 and builds the checkbox column's title from concatenated string literals, with the
		// column variable name passed to checkallgrid in the onClick handler.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				string variableName = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
				sb.AppendLine("&{0}.TitleFormat = 1".FormatWithInvariantCulture(variableName));
				sb.AppendLine("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"\" >'".FormatWithInvariantCulture(variableName));
			}
		}
		#endregion

		#region IVariablesGenerator Members

		// Yields the node's variables lazily, so the SDT check and its exception happen only when
		// the caller enumerates. Example: an SDT named Orders gives Items typed on Orders and Item
		// typed on its Ordersitem level, built as the SDT name plus "Item". SelectedCheckAll is
		// yielded only with the newer check-all.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts == null)
				yield break;

			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;

			// Items SDT
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
			{
				// A missing SDT and a non-collection root both end here, because Items must be a
				// collection for FromXml, Add and Remove to work.
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);
			}
			Variable var = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDTOrBC(var, sdt);
			yield return new FormVariable(var, "Items");

			var = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDTOrBCLevel(var, sdt, sdt.Name + "Item");
			yield return new FormVariable(var, "Item");

			var = new Variable(varParts);
			var.Type = eDBType.CHARACTER;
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

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				var = new Variable(varParts);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "SelectedCheckAll");
			}
		}

		#endregion

		// Validation in three stages. A missing grid as first child stops it at once. A
		// non-collection root and a missing key or shown variable are each reported while checking
		// continues. The field-matching loop returns at the first mismatch, so at most one
		// mismatch message is added.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;
			if (ChildGridNode == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT) }));
				result = false;
			}

			bool hasKey = false;
			bool hasVisibleVariable = false;
			foreach (IGridVariableNode var in ChildGridNode.GridVariables)
			{
				// Uses |= to accumulate across all variables; one key and one shown variable
				// anywhere is enough.
				hasKey |= var.IsSelectedKey();
				hasVisibleVariable |= var.ShouldShowInSelectedGrid();
			}
			if (!hasKey)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(ChildGridNode) }));
				result = false;
			}
			if (!hasVisibleVariable)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(ChildGridNode) }));
				result = false;
			}

			foreach (IGridVariableNode var in ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
				{
					string variableName = var.GetEffectiveVariableName();
					bool foundMatchInSDT = false;
					// Only direct children of the SDT root are searched, and only leaf SDTItem
					// entries count. Names are compared with string.Equals, which is ordinal and
					// case-sensitive.
					foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
					{
						SDTItem sdtVariable = item as SDTItem;
						if (item.IsLeafItem && sdtVariable != null && string.Equals(sdtVariable.Name, variableName))
						{
							foundMatchInSDT = true;
							break;
						}
					}
					if (!foundMatchInSDT)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false; //SDT does not fit this particular grid
					}
				}
			}
			return result;
		}

		#region IGetRowsCells Members

		// One row of three cell labels, in the same order as the three cells that the form
		// generators emit.
		public string[][] GetRowsCells()
		{
			return new string[][] {
                new string[]{"Original Grid","Selector Buttons","Selected Grid"}
            };
		}

		public override int GetHelpPageId()
		{
			return 19930;
		}

		#endregion
	}
}
