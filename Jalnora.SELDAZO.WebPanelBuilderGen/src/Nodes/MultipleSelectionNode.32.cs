/*
 * Builds a two-grid multiple-selection control for a web form designer: a child source grid,
 * Remove and Add image actions, and a selected-items grid. The chosen rows live in the Items
 * collection, which is based on the node's SDT, and are carried between requests as XML in the
 * XMLItems variable. GetWebForm or GetAbstractWebForm emits the layout, depending on the form
 * generator. The method implementers emit event source text that reads XMLItems into Items,
 * changes the collection, and writes it back before calling the user hook subroutines.
 * GetVariables types those variables from the SDT. InternalValidateData checks that the grid, the
 * SDT and the grid variables agree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Common.Queries;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types.Parsers.PropertiesMaps;
using Jalnora.SELDAZO.ObjectDesigner.Types.Parsers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.WebForm;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Expressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The internal IDs declared here are what the Get…NameFromId calls below resolve. Each
	// template embeds {InternalName}, so two nodes on one form get different names. For example,
	// ID "Items" on a node named Cust follows "{InternalName}Items", giving CustItems. Renaming an
	// ID means changing every string lookup of it in this class.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]

	[MethodDef("U_AddMultipleSelection", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'U_AddMultipleSelection({InternalName})'", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("IsInCollection", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Public, "'IsInCollection({InternalName})'", false)]
	[MethodDef("Add", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Public, "'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Public, "'Remove({InternalName})'", true)]
	[MethodDef("SelectedClick", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Public, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Public, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Load", false)]

	[VariableDef("Item", VariableVisibilityType_Enum.Public, "{InternalName}Item", internalVar: true)]
	[VariableDef("Items", VariableVisibilityType_Enum.Public, "{InternalName}Items", internalVar: true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Public, "XMLItems_{InternalName}", internalVar: false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Public, "SelectedGridMultiRowItemSelected_{InternalName}", internalVar: false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Public, "Reload_{InternalName}", internalVar: false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Public, "SelectedGridLoadCount_{InternalName}", internalVar: false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Public, "SelectedCheckAll_{InternalName}", internalVar: false)]

	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.BlockTable, ControlVisibilityType_Enum.Public, "MainMultipleSelectionResponsiveTable_{InternalName}", currentNode: true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.BlockTable, ControlVisibilityType_Enum.Public, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", currentNode: true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.BlockTable, ControlVisibilityType_Enum.Public, "SelectedItemsResponsiveTable_{InternalName}", currentNode: true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.BlockTable, ControlVisibilityType_Enum.Public, "SelectedUItemsMainTable_{InternalName}", currentNode: true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.BlockTable, ControlVisibilityType_Enum.Public, "SelectedItemsResponsiveTableContainer_{InternalName}", currentNode: true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.BlockTable, ControlVisibilityType_Enum.Public, "TableGridContainerMultipleSelection_{InternalName}", currentNode: true)]
	[ControlDef("RemoveItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "{InternalName}_Add", currentNode: true)]
	[ControlDef("AddItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "{InternalName}_Remove", currentNode: true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "SelectedGrid_{InternalName}", currentNode: false)]

	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator,
		IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		// Must name a collection SDT. GetVariables throws on a missing or non-collection SDT, and
		// InternalValidateData reports it. Its root leaf items must also carry the names of the
		// grid variables that are keys or shown in the selected grid.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Visibility is decided by IsVisibleProperty, which hides this property under the Smooth
		// generator. Only GetSelectedGrid, the DataGrid path, reads it.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Shown only while Scroll is on and the generator is not Smooth. An empty value adds no
		// size attribute in GetSelectedGrid.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[System.ComponentModel.Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[BaseDesignerNodeVisibleResolver("Scroll")]
		[System.ComponentModel.Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Its ToString is passed as the class of the selected-items grid in both the DataGrid and
		// the abstract layouts.
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Selected Grid Class")]
		[DefaultValue("Grid_WorkWith")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// The default comes from the designer settings through GetDefaultValue. Both layouts
		// dereference EntityKey on this reference when emitting the Add image.
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// Defaulted from settings like AddImage. Its EntityKey feeds the Remove image in both
		// layouts.
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// When true, three things happen: the selected grid gets AllowDrag and AllowDrop,
		// GenerateSelectedGridDropMethod emits a body, and GetMethodParameters supplies the drop
		// parameters.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Only GetAbstractWebForm reads this, as the size spec of the outer responsive table. It
		// is visible only under the Smooth generator.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region Implemented Property Resolvers

		// Answers for properties tagged with BaseDesignerNodeVisibleResolver by reading the
		// generator of the root WebFormNode. Any other name throws, so a new resolver attribute on
		// a property needs a case here as well.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Height":
				case "Width":
					// For example, Scroll true under DataGrid shows Height and Width; under Smooth
					// they stay hidden whatever Scroll holds.
					return propertyBag.GetPropertyValue<bool>("Scroll")
						&& (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Smooth;

				case "Scroll":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Smooth;

				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Smooth;

				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		// Supplies defaults for properties tagged with BaseDesignerNodeDefaultValueResolver. It
		// returns true together with the value, and it reads the settings again on each call, so
		// settings changes apply to new defaults.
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
					// The default layout has two scales. For sm, the one row has cells of width 50
					// and 8 with offset 0. For lg, the first cell has no size set and the second
					// has width 8.
					value = new ResponsiveSizesConverter().ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;

				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region Child Management
		// Offers the three grid node types only while no BaseGridNode child exists, and
		// AttributesNode only while none exists. Through this list, the designer can therefore add
		// at most one of each.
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

		private BaseGridNode ChildGridNode
		{
			get
			{
				// Returns the grid child wherever it sits, or null when there is none. GetSupportChildsTypes offers the grid types
				// only while no grid child exists, and the generators check
				// GetChildByType<BaseGridNode> before using this.
				return this.GetChildByType<BaseGridNode>();
			}
		}

		// The three grid creation commands appear only when the node has no children at all, so an
		// AttributesNode alone also hides them. The data SDT command appears once a grid child
		// exists.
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
		#endregion

		// A fresh dictionary is built per call, which lets GetSelectedGrid clear and reuse it for
		// column properties without affecting other callers. Sorting is always off, and drag and
		// drop are switched on together.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["Sortable"] = false;
			if (this.AllowDragAndDrop)
			{
				properties["AllowDrag"] = true;
				properties["AllowDrop"] = true;
			}
			return properties;
		}

		#region GetWebForm (For DataGrid Generator) and GetAbstractWebForm (For SmoothUX Generator)
		// Emits the DataGrid layout as one table row with three cells, in the order GetRowsCells
		// names them: the source grid, the Remove and Add images, then XMLItems with the selected
		// grid. Without a grid child it throws instead.
		public string GetWebForm(WebFormPart webFormPart)
		{

			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				
				sb.Append(WebForm.BeginTable(InternalName, string.Empty));
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(this.ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");
				sb.Append("<TD>");
				Dictionary<string, object> properties = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The alt entry is set only for a non-empty tooltip, but the tooltip is still
				// passed as its own argument either way.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
					properties.Add("alt", settings.RemoveImageTooltip);
				
				// The image name is built directly as "{InternalName}_Remove", and its click is
				// bound to the resolved Remove event name.
				sb.Append(WebForm.Image($"{InternalName}_Remove", "Image_Action", RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));

				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
					properties.Add("alt", settings.AddImageToolTip);

				sb.Append(WebForm.Image($"{InternalName}_Add", "Image_Action", AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
				sb.Append("</TD>");
				sb.Append("<TD valign=\"top\">");
				// XMLItems is placed on the form because it holds the selection between requests;
				// AppendInitializationCode hides it at run time.
				sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
				sb.Append(this.GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
				return sb.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, Name));
			}
		}

		// Wraps the selected grid in a section, optionally inside a check-all table. It emits a
		// checkbox column, then one read-only column per key or shown grid variable. When an
		// AttributesNode child exists, that node follows in its own section.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			string sectionClass = string.Empty;

			// For example, Scroll on with Width "300" and an empty Height adds only WIDTH, with
			// the class Section_Scroll. With Scroll off, the section gets no class and no size.
			if (this.Scroll)
			{
				if (!String.IsNullOrEmpty(this.Width))
					attributes.Add("WIDTH", this.Width);

				if (!String.IsNullOrEmpty(this.Height))
					attributes.Add("HEIGHT", this.Height);

				sectionClass = "Section_Scroll";
			}

			sb.Append(WebForm.BeginSection(string.Empty, sectionClass, attributes));

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}
			
			sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, HTMLSFL.BackColorStyle_Enum.Report, properties: properties));
			
			sb.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			// The grid properties have already been consumed by BeginGrid, so the dictionary is
			// reset to hold the one column property shared by every column below.
			properties.Clear();
			properties.Add("ColReadOnly", true);
					
			foreach (var variable in ChildGridNode.GridVariables)
			{
				// Key variables are emitted even when not shown; the fourth argument carries
				// whether the column shows. A hidden key column still exists, and Remove matches
				// rows through it.
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					sb.Append(WebForm.GridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, variable.ShouldShowInSelectedGrid(), null, properties));
				}
			}

			sb.Append(WebForm.EndGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}

			// GetChildByType is called twice here; each call looks up the same AttributesNode
			// child.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}

			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}



		// Emits the Smooth layout inside a responsive table. The first cell holds the source grid,
		// aligned to the top. The middle cell holds a nested table with Remove above Add. The last
		// cell holds a table with XMLItems beside the selected grid. Without a grid child it
		// throws.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				/*--- Remove Action ---*/
				Dictionary<string, object> properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip)) {
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
                }
				// eventGX is always added and binds the image to the Remove event; only alt and
				// title depend on a tooltip being set.
				properties.Add("eventGX", this.GetEventNameFromId("Remove"));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), properties));
				/* -------------- */

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				
				/*--- Add Action ---*/
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip)) {
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
                }
				properties.Add("eventGX", this.GetEventNameFromId("Add"));
				// The control ID AddItem, like RemoveItem above, is resolved through the
				// ControlDef templates rather than a literal name.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), properties));
				/* -----------------*/

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
				
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				// The settings already read are passed on, so the selected grid uses the same
				// values as this layout.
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
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, Name));
			}
		}

		// Opens a responsive container whose first row holds the optional check-all wrapper and
		// the selected grid. An AttributesNode child, when present, adds a second row holding a
		// nested responsive table.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			
			/* === Content Table === */
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				/* === Check all === */
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				// labelPosition None keeps the check-all variable from showing a label next to its
				// box.
				checkAllProperties["labelPosition"] = "None";
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, properties: checkAllProperties));

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			}

			/* === Selected Grid === */
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, properties: properties));

			// Gives the row checkbox column its own class, kept apart from the column properties
			// built per variable below.
			Dictionary<string, object> selectionProperties = new Dictionary<string, object>();
			selectionProperties["ColumnClass"] = "LanviRaGridColumn";
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", properties: selectionProperties));
			
			foreach (var variable in ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					Dictionary<string, object> variableProperties = new Dictionary<string, object>();
					// A VariableNode supplies its own grid properties as the starting point; other
					// variable kinds start from an empty dictionary. The four entries set after
					// this always override whatever it returned.
					if (variable is VariableNode)
					{
						variableProperties = (variable as VariableNode).GetPropertiesForGridVariable();
					}
					variableProperties["ReturnOnClick"] = false;
					variableProperties["ColReadOnly"] = true;
					// The two leading false flags go to GetResponsiveColumnClasses unchanged. The
					// four per-size flags come from the variable, and the resulting classes are
					// joined with spaces into one class string.
					variableProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, variable.ShowInExtraSmall, variable.ShowInSmall, variable.ShowInMedium, variable.ShowInLarge).ToArray());
					// Column visibility in this layout follows the variable's Visible flag.
					variableProperties["ColVisible"] = variable.Visible;
					sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, properties: variableProperties));
				}
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}

			// Closes the cell and row opened at the start, so the optional attributes row below
			// starts a second row of the same container.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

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
			/* === End Content Table === */

			return sb.ToString();
		}
		#endregion

		#region IMethodsGenerator

		// Both user hook subroutines get the same placeholder body, one comment line. The Add and
		// drop code call U_AddMultipleSelection, and Remove calls U_RemoveMultipleSelection, each
		// after XMLItems has been rewritten.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Returns null when drag and drop is off, so the drop event gets no body. Otherwise it
		// reads XMLItems, asks IsInCollection, and adds a new Item only when the dropped row is
		// not already present. It then rewrites XMLItems, clears the source grid's ItemSelected,
		// runs the add hook, and refreshes both grids under Smooth UX.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (!AllowDragAndDrop)
			{
				return null;
			}
			bool generateRefreshGrid = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			// For a node named Cust, the templates above make the first line
			// "&CustItems.FromXml(&XMLItems_Cust)".
			sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
			// InCollection belongs to the root form element and is shared by every node on it.
			// IsInCollection sets it on the line just before, so this test must follow that Do
			// directly.
			sb.AppendFormat("If not &{0}\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));

			foreach (var variable in ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					// Each field is copied from the variable named by the grid variable's
					// InternalName, which is the same name GetMethodParameters lists for this
					// event.
					sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), variable.InternalName);
				}
			}
			sb.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
			sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			sb.AppendLine("EndIf");
			sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			// Under new row selection, the child grid appends its own remove-item subroutine text
			// to the same builder.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				ChildGridNode.GenerateRemoveItemSubroutine(sb);
			}
			if (generateRefreshGrid)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();

		}

		// Returns an empty body; SelectedGridLoad calls this subroutine once per row rebuilt from
		// Items.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}


		// The emitted Load event has two modes, chosen by the Reload flag. When Reload is false,
		// it loads the existing grid lines again unchanged. When Reload is true, it walks Items by
		// a 1-based counter, copying fields into the selected-grid variables and loading one row
		// per item. For example, with three items the counter loads rows 1, 2 and 3 and exits at
		// 4.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();
			if(ChildGridNode.ShouldGenerateNewCheckAll()) // Deprecated Scenario
            {
				// The check-all box starts cleared on every load; SelectedClick recomputes it when
				// a row checkbox is clicked.
				sb.AppendLine($"&{this.GetVariableNameFromId("SelectedCheckAll")} = False");
			}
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

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// In the rebuild branch, each row's checkbox is cleared before its fields are
				// filled.
				sb.AppendLine($"&{this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")} = False");
			}

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					// Produces a line such as "&SelectedName =
					// &CustItems.Item(&SelectedGridLoadCount_Cust).Name" for each key or shown
					// variable.
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}",
						variable.SelectedVariableName,
						this.GetVariableNameFromId("Items"),
						this.GetVariableNameFromId("SelectedGrid_LoadCount"),
						variable.InternalName);
				}
			}

			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");
			return sb.ToString();
		}

		// Sets InCollection to False, then scans Items with one If that ANDs together an equality
		// for every key variable. It sets True and exits on the first match. For example, keys A
		// and B give "If &A = &CustItem.A And &B = &CustItem.B". InternalValidateData reports an
		// error when no key exists, which would otherwise leave the If empty.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0} = False\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\tIf ");
			List<string> variablesAssginments = new List<string>();
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey())
				{
					// The comparison uses each key's effective variable name, that is, the source
					// grid's current row values, not the selected grid's columns.
					variablesAssginments.Add(String.Format("&{0} = &{1}.{2}", variable.GetEffectiveVariableName(), 
						this.GetVariableNameFromId("Item"), variable.InternalName));
				}
			}
			sb.AppendLine(string.Join(" And ", variablesAssginments.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");
			return sb.ToString();
		}

		// The emitted Remove event reads XMLItems. For every checked line in the selected grid, it
		// searches Items for the item whose key fields equal that line's selected-grid variables
		// and removes it by index. It then clears the checkbox, rewrites XMLItems, runs the remove
		// hook, and refreshes both grids under Smooth UX.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool refreshGrid = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");
			List<string> variablesAssginments = new List<string>();
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey())
				{
					// Matching here uses SelectedVariableName, the selected grid's column
					// variables, because the loop walks lines of that grid.
					variablesAssginments.Add(String.Format("&{0} = &{1}.{2}", variable.SelectedVariableName,
						this.GetVariableNameFromId("Item"), variable.InternalName));
				}
			}
			sb.Append(string.Join(" And ", variablesAssginments.ToArray()));
			// For example, if the second item matches, IndexOf yields 2 and Remove(2) drops it.
			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})",
				this.GetVariableNameFromId("SelectedGrid_LoadCount"),
				this.GetVariableNameFromId("Items"),
				this.GetVariableNameFromId("Item"));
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
			if (refreshGrid)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();
		}

		// The emitted Add event iterates the source grid's selected rows and appends one Item per
		// row. There are two paths. Under new row selection, it applies the scope code from
		// settings, copies only variables that have a row selection variable, and then clears the
		// selection. Otherwise it copies from the effective variable names and resets
		// ItemSelected.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool refreshGrid = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

				foreach (var variable in ChildGridNode.GridVariables)
				{
					// A key or shown variable whose GenerateRowSelectionVariable is false is left
					// unset on the new Item.
					if ((variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid()) && variable.GenerateRowSelectionVariable)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + variable.InternalName + " = &" + variable.GridRowSelectionVariableName);
					}
				}

				sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));

				foreach (var variable in ChildGridNode.GridVariables)
				{
					if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
					{
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n",
								this.GetVariableNameFromId("Item"),
								variable.InternalName,
								variable.GetEffectiveVariableName());
					}
				}

				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

			// This first write is done before the hook, so the hook sees XMLItems already updated.
			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			// This second write runs after the hook, so XMLItems also reflects any change the hook
			// makes to Items.
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

			if (refreshGrid)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();
		}

		// Only in the new check-all case does this emit a body. That body sets each line's
		// checkbox to the check-all value, writing only the lines that differ. Otherwise it
		// returns null and the event gets no body.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			StringBuilder sb = new StringBuilder();
			if (this.ChildGridNode.ShouldGenerateNewCheckAll()) // Deprecated Scenario
			{
				sb.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendLine($"&{this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")} = &{this.GetVariableNameFromId("SelectedCheckAll")} ");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}

		// Recomputes the check-all box by starting from True and clearing it when any line is
		// unchecked. For example, three lines with one unchecked give False. It returns null
		// outside the new check-all case.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll()) // Deprecated Scenario
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("&"+ this.GetVariableNameFromId("SelectedCheckAll") + " = True");
				sb.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				sb.AppendLine("If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendLine($"&{this.GetVariableNameFromId("SelectedCheckAll")} = False");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}
		#endregion
		#region Specific Helper Methods
		// Only the SelectedGridDrop event gets parameters, and only with drag and drop on. They
		// are the shown variables' InternalNames, prefixed with & and joined by ", ", as in
		// "&Name, &City". Key-only variables are not included.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (AllowDragAndDrop)
			{

				if (method.InternalId == "SelectedGridDrop")
				{
					return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid()).Select(v => "&" + v.InternalName));
				}
			}
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return  false;
		}

		// Emits start-up code: the deprecated check-all title, then loading Items from XMLItems,
		// then setting Reload to True. Reload True makes SelectedGridLoad rebuild its rows from
		// Items. Last, it hides the XMLItems field.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			// Emits text only when the root form asks for the deprecated multirow logic; otherwise
			// the builder is left unchanged.
			if ((FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				// TitleFormat 1 is set just before the title, which is an HTML checkbox calling
				// checkallgrid with the column variable's name; its class is left empty.
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}
		#endregion
		#region IVariablesGenerator
		// This is a lazy iterator, so a missing or non-collection SDT throws only once the result
		// is enumerated. A null varParts yields nothing. SelectedCheckAll is declared only when
		// the child grid uses the new check-all, which matches every place that references it.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts != null)
			{
				SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;
				if (sdt == null || sdt.SDTStructure.Root.IsCollection == false)
					throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

				Variable items = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDT(items, sdt);
				yield return new FormVariable(items, "Items");

				Variable item = new Variable(varParts);
				// For an SDT named Customers, the level passed in is "CustomersItem".
				CommonHelpers.DefineVariableOnSDTLevel(item, sdt, sdt.Name + "Item");
				yield return new FormVariable(item, "Item");

				Variable xmlItems = new Variable(varParts);
				xmlItems.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(xmlItems, "XMLItems");

				Variable reload = new Variable(varParts);
				reload.Type = eDBType.Boolean;
				yield return new FormVariable(reload, "SelectedGrid_Reload");

				Variable multiRowItemSelected = new Variable(varParts);
				multiRowItemSelected.Type = eDBType.Boolean;
				yield return new FormVariable(multiRowItemSelected, "SelectedGrid_MultiRowItemSelected");

				Variable loadCount = new Variable(varParts);
				loadCount.Type = eDBType.INT;
				yield return new FormVariable(loadCount, "SelectedGrid_LoadCount");

				if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				{
					Variable checkAll = new Variable(varParts);
					checkAll.Type = eDBType.Boolean;
					yield return new FormVariable(checkAll, "SelectedCheckAll");
				}
			}
		}

		// A single row whose three labels name, in order, the three cells GetWebForm emits.
		public string[][] GetRowsCells()
		{
			return new[] { new[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19930;
		}

		// Validation returns at once when the grid child or the SDT is missing. A non-collection
		// root is reported without stopping the checks. Then it requires at least one key and at
		// least one shown variable. Finally, every key or shown variable must match a leaf item
		// directly under the SDT root, and the first mismatch ends validation with false.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;
			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			// A missing SDT is reported as an error, as GetVariables also rejects it.
			if (sdt == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				return false;
			}
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				result = false;
			}

			bool existsAtLeastOneWithKeyChecked = false;
			bool existsAtLeastOneVisibleOnSelectedChecked = false;

			foreach (var variable in this.ChildGridNode.GridVariables)
			{
				// The OR assignment accumulates across all variables; a single key anywhere is
				// enough to set the flag.
				existsAtLeastOneWithKeyChecked |= variable.IsSelectedKey();
				existsAtLeastOneVisibleOnSelectedChecked |= variable.ShouldShowInSelectedGrid();
			}

			if (!existsAtLeastOneWithKeyChecked)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
				result = false;
			}
			if (!existsAtLeastOneVisibleOnSelectedChecked)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
				result = false;
			}

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					string varName = variable.GetEffectiveVariableName();
					bool found = false;
					// Only direct children of the root are searched, and string.Equals compares
					// ordinally. For example, a variable named CustomerName does not match an SDT
					// item named customername.
					foreach (Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem item in sdt.SDTStructure.Root.Items)
					{
						if (item.IsLeafItem && item is Jalnora.Genexus.Common.Parts.SDT.SDTItem && string.Equals(((item as Jalnora.Genexus.Common.Parts.SDT.SDTItem).Name), varName))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables,varName), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				}
			}
			return result;
		}
	}
}
