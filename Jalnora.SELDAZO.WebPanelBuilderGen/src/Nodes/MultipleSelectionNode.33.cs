/*
 * Builds a web panel designer node that pairs a child grid with a second "selected items" grid,
 * plus Add and Remove image buttons that move rows from the first into the second. It emits both a
 * classic table web form and a responsive layout, the variable definitions the node needs, and the
 * text of the events and subroutines wired to the declared ids. Selected rows live in an SDT
 * collection variable (Items) that every generated event rebuilds from the XML text variable
 * XMLItems with FromXml and writes back with ToXml. AppendInitializationCode sets a reload flag,
 * which makes the generated Load event fill the selected grid from that collection.
 * InternalValidateData checks that the grid and the SDT agree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;

using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Properties.HTMLSFL;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef id declared here is what GetVariableNameFromId,
	// GetControlNameFromId and GetEventNameFromId are called with further down. Every name pattern
	// embeds {InternalName}, so two multiple-selection nodes on one form get distinct variables,
	// controls and events.
	[VariableDef("Item", VariableVisibilityType_Enum.LOCAL, "{InternalName}Item", true )]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.LOCAL, "XMLItems_{InternalName}", false )]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.LOCAL, "Reload_{InternalName}", false )]
	[VariableDef("Items", VariableVisibilityType_Enum.LOCAL, "{InternalName}Items", true)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.ONEVENT, MethodVisibilityType_Enum.LOCAL, "SelectedGrid_{InternalName}.Drop", true )]
	[ControlDef("GridSelectedItems", ControlType_Enum.GRID, ControlVisibilityType_Enum.LOCAL, "SelectedGrid_{InternalName}", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.LOCAL, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.LOCAL, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.LOCAL, "SelectedCheckAll_{InternalName}", false)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.RESPONSIVE_TABLE_CELL, ControlVisibilityType_Enum.LOCAL, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.RESPONSIVE_TABLE_CELL, ControlVisibilityType_Enum.LOCAL, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.RESPONSIVE_TABLE_CELL, ControlVisibilityType_Enum.LOCAL, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.RESPONSIVE_TABLE_CELL, ControlVisibilityType_Enum.LOCAL, "SelectedUItemsMainTable_{InternalName}", true)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[ControlDef("AddItem", ControlType_Enum.GRID, ControlVisibilityType_Enum.LOCAL, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.GRID, ControlVisibilityType_Enum.LOCAL, "{InternalName}_Add", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.RESPONSIVE_TABLE_CELL, ControlVisibilityType_Enum.LOCAL, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[MethodDef("SelectedClick", MethodType_Enum.ONEVENT, MethodVisibilityType_Enum.LOCAL, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.ONEVENT, MethodVisibilityType_Enum.LOCAL, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.ONEVENT, MethodVisibilityType_Enum.LOCAL, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("IsInCollection", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.LOCAL, "'IsInCollection({InternalName})'", false)]

	[MethodDef("Add", MethodType_Enum.ONEVENT, MethodVisibilityType_Enum.LOCAL, "'Add({InternalName})'", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.RESPONSIVE_TABLE_CELL, ControlVisibilityType_Enum.LOCAL, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[MethodDef("Remove", MethodType_Enum.ONEVENT, MethodVisibilityType_Enum.LOCAL, "'Remove({InternalName})'", true)]
	public class MultipleSelectionNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,
												IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator,
												INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		// The referenced SDT must have a collection root. GetVariables throws and
		// InternalValidateData reports an error when it does not, because Items is declared on the
		// SDT itself and Item on its level.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Scroll is read only by GetSelectedGrid, the classic web form path. IsVisibleProperty
		// hides it whenever the root form uses the WebFormGxWeb generator.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Height and Width are copied into the scroll section only when Scroll is on and the value
		// is non-empty. The default empty string therefore adds no HEIGHT or WIDTH attribute.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Theme is passed as the class to BeginGrid in the classic form and to BeginSimpleGrid in
		// the responsive form, so it styles only the selected grid.
		[NodePropertyDefinition]
		[DefaultValue("Grid_WorkWith")]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// AddImage and RemoveImage get their defaults from WebPanelDesignerSettings through
		// GetDefaultValue. Both form builders dereference EntityKey on them, so they are declared
		// NotNull.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// AllowDragAndDrop does three things together. It adds AllowDrag and AllowDrop to the
		// selected grid, it gives the SelectedGridDrop event a body and it gives that event a
		// parameter list. When it is off, the Drop generator and GetMethodParameters both return
		// null.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// ResponsiveSizes is visible only under the WebFormGxWeb generator. Only
		// GetAbstractWebForm reads it, for the outermost responsive table.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region Resolvers

		// Height and Width read Scroll from the supplied property bag rather than from this node,
		// so the answer follows the values being edited. Any property not listed throws instead of
		// defaulting to visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					// This assumes the root element is a WebFormNode. Otherwise the as-cast yields
					// null and the member access throws a NullReferenceException.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebFormGxWeb;
				case "Height":
				case "Width":
					if (!propertyBag.GetPropertyValue<bool>("Scroll"))
						return false;
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebFormGxWeb;
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebFormGxWeb;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path)); //Assuming every property should have and implement its IsVisibleProperty
			}
		}

		// Returning true tells the caller that value was filled. The settings object is fetched on
		// each call, so defaults follow the current designer settings. Unlisted properties throw.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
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
				case "ResponsiveSizes":
					ResponsiveSizesConverter convert = new ResponsiveSizesConverter();
					// The JSON is parsed into a ResponsiveSizes value with two scales, sm and lg.
					// Each has one row of two cells, and the second cell has width 8 and offset 0.
					// The first cell has width 50 at sm and no settings at lg.
					value = convert.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				default:
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path)); //Assuming every property should have and implement its GetDefaultValue
			}
		}

		#endregion

		// At most one grid child and one AttributesNode are allowed. Once a GridNode,
		// LayoutGridNode or FreeStyleGridNode exists, none of the three grid types is offered
		// again, and the same holds for AttributesNode.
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

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The "add grid" commands are offered only while the node is empty. After that, the
			// grid child is found by its type (see ChildGridNode).
			if (Children.Count == 0)
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
			}
			// Generating the data SDT needs a grid to read columns from, so this command appears
			// only once a BaseGridNode child exists.
			if (GetChildByType<BaseGridNode>() != null)
			{
				yield return new CommandGenerateDataSDT();
			}
		}

		#region Internal Methods

		// Returns a new dictionary on each call, so callers may add to it freely. Sorting is
		// always off. AllowDrag and AllowDrop are added together, and only when AllowDragAndDrop
		// is set.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			props.Add("Sortable", false);
			if(AllowDragAndDrop)
			{
				props.Add("AllowDrag", true);
				props.Add("AllowDrop", true);
			}
			return props;
		}

		/// <summary>
		/// Gets the child of this node that is a "BaseGridNode", or null when there is none.
		/// </summary>
		private BaseGridNode ChildGridNode { get { return GetChildByType<BaseGridNode>() as BaseGridNode; } }

		#endregion

		#region IWebForm Members

		// Classic layout is one table row with three cells: the child grid, the Remove and Add
		// image buttons, and the XMLItems variable next to the selected grid. Without a grid child
		// it throws, since every cell depends on it.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if(GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebForm.BeginTable(InternalName, string.Empty));
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");
				sb.Append("<TD>");
				Dictionary<string, object> buttonProps = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					buttonProps.Add("alt", settings.RemoveImageTooltip);
				}
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, buttonProps));
				// A new dictionary is created for the Add image so that the Remove tooltip's alt
				// entry is not carried over onto it.
				buttonProps = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					buttonProps.Add("alt", settings.AddImageToolTip);
				}
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, buttonProps));
				sb.Append("</TD>");
				sb.Append("<TD valign=\"top\">");
				// XMLItems is placed on the form next to the selected grid. The generated events
				// read and write it, and AppendInitializationCode hides it at start.
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

				return sb.ToString();
			}
			else
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, Name));
		}

		// The result is wrapped in a section. Inside it go an optional check-all wrapper table,
		// the grid with its checkbox column followed by one column per key or shown variable, and
		// then an optional AttributesNode section.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			
			Dictionary<string, object> gridProps = GetPropertiesForSelectedGrid();

			string sectionClass = string.Empty;
			Dictionary<string, object> sectionProps = new Dictionary<string, object>();
			// Example: with Scroll on, Width "300px" and Height empty, only WIDTH is added and the
			// section class becomes Section_Scroll. With Scroll off, the class stays empty and no
			// size is set.
			if (Scroll)
			{
				if (!string.IsNullOrEmpty(Width))
					sectionProps.Add("WIDTH", Width);
				if (!string.IsNullOrEmpty(Height))
					sectionProps.Add("HEIGHT", Height);
				sectionClass = "Section_Scroll";
			}

			sb.Append(WebForm.BeginSection(string.Empty, sectionClass, sectionProps));

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// When the grid uses the new check-all, the grid is nested in a two-cell table with
			// the SelectedCheckAll checkbox in the first cell and the grid in the second. The
			// matching check below closes those tags, so both checks must keep the same condition.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			}

			sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, gridProps));
			sb.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			//Force the grid variables on the selected grid to be column readonly on the WebForm.
			Dictionary<string, object > varProps = new Dictionary<string, object>();
			varProps.Add("ColReadOnly", true);

				// Selected-key variables are emitted even when they are not shown, because the
				// Remove event matches rows by their keys. ShouldShowInSelectedGrid is passed as
				// its own argument, and every column gets ColReadOnly.
				foreach (IGridVariableNode var in ChildGridNode.GridVariables)
				{
					if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(var.SelectedVariableName, "Attribute_Grid", var.Description, var.ShouldShowInSelectedGrid(), null, varProps));
				}
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			// An AttributesNode child, if present, is rendered in its own section below the
			// selected grid.
			if (GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append((GetChildByType<AttributesNode>() as AttributesNode).GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}

			sb.Append(WebFormHelper.EndSection());

			return sb.ToString();
		}
		#endregion

		#region Abstract Implementation

		// Responsive counterpart of GetWebForm. Its three cells follow the Original Grid, Selector
		// Buttons and Selected Grid labels returned by GetRowsCells, and it also throws when no
		// grid child exists.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if(GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				#region Original Grid

				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());

				#endregion

				String id;

				#region Selector Buttons

				sb.Append(WebLayoutHelper.BeginTableCell());
				id = GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable");
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, id, settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> propertiesDic = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					propertiesDic.Add("alt", settings.RemoveImageTooltip);
					propertiesDic.Add("title", settings.RemoveImageTooltip);
				}
				// Unlike the classic form, the tooltip is also set as title, and the image is tied
				// to its event through the eventGX entry.
				propertiesDic.Add("eventGX", GetEventNameFromId("Remove"));
				String removeImageId = GetControlNameFromId("RemoveItem");

				sb.Append(WebLayoutHelper.Image(removeImageId, "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), propertiesDic));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				propertiesDic = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					propertiesDic.Add("alt", settings.AddImageToolTip);
					propertiesDic.Add("title", settings.AddImageToolTip);
				}
				propertiesDic.Add("eventGX", GetEventNameFromId("Add"));
				String addImageId = GetControlNameFromId("AddItem");

				sb.Append(WebLayoutHelper.Image(addImageId, "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), propertiesDic));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());

				sb.Append(WebLayoutHelper.EndResponsiveTable());
				sb.Append(WebLayoutHelper.EndTableCell());

				#endregion

				#region Selected Grid

				// The selected-grid cell holds a full-width table. Its first cell is the XMLItems
				// variable and its second is the markup from GetAbstractSelectedGrid.
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

							id = GetControlNameFromId("SelectedItemsMainTable");
							sb.Append(WebLayoutHelper.BeginTable(id, "LanviRaTable_FullWidth"));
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

				#endregion

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());

				return sb.ToString();
			}
			else
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, Name));
		}

		// Builds a responsive container table. Its first row holds the optional check-all wrapper
		// and the simple grid, and its second row appears only when an AttributesNode child
		// exists. It uses the same key-or-shown filter as the classic grid.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> gridProps = GetPropertiesForSelectedGrid();

			sb.Append(WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> checkAllProps = new Dictionary<string, object>();
				// labelPosition None asks for the check-all variable to be rendered without a
				// caption.
				checkAllProps["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProps));
				sb.Append(WebLayoutHelper.EndTableCell());

				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, gridProps));

			Dictionary<string, object> props = new Dictionary<string, object>();
			props["ColumnClass"] = "LanviRaGridColumn";
			sb.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, props));

			foreach (IGridVariableNode var in ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
				{
					// A VariableNode starts from its own grid properties. The four entries set
					// next are then always forced over them: no return on click, read-only column,
					// responsive column classes, and ColVisible copied from the variable.
					Dictionary<string, object> varProps = new Dictionary<string, object>();
					if (var is VariableNode)
					{
						varProps = ((VariableNode)var).GetPropertiesForGridVariable();
					}
					varProps["ReturnOnClick"] = false;
					varProps["ColReadOnly"] = true;
					// GetResponsiveColumnClasses turns the four per-size flags into class names,
					// which are joined with spaces into a single ColumnClass string.
					varProps["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, var.ShowInExtraSmall, var.ShowInSmall, var.ShowInMedium, var.ShowInLarge).ToArray());
					varProps["ColVisible"] = var.Visible;
					sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(var.SelectedVariableName, "Attribute_Grid", var.Description, null, varProps));
				}
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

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
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(((AttributesNode)GetChildByType<AttributesNode>()).GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			sb.Append(WebLayoutHelper.EndResponsiveTable());

			return sb.ToString();
		}

		// One generator serves both user hook subroutines. Each body is just a guidance comment
		// line, and the generated Add, Drop and Remove events call these hooks with Do after
		// updating Items.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Returns null when drag and drop is off. Otherwise the Drop body loads Items, runs
		// IsInCollection and adds an Item only when no match was found. It then saves XMLItems,
		// clears the child grid's ItemSelected, calls the user add hook and refreshes both grids
		// when the form has smooth UX.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (AllowDragAndDrop)
			{
				bool smoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
				sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("IsInCollection"));
				sb.AppendFormat("If not &{0}\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
				sb.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));
				foreach (IGridVariableNode var in ChildGridNode.GridVariables)
				{
					if (var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
						sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), var.InternalName);
				}				
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));

				sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
				sb.AppendLine("EndIf");
				sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
				sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));

				if (ChildGridNode.ShouldGenerateNewRowSelection())
				{
					ChildGridNode.GenerateRemoveItemSubroutine(sb);
				}

				if (smoothUX)
				{
					sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
					sb.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
				}

				return sb.ToString();
			}
			return null;
		}

		// Empty body for the per-row hook. The Load event below calls it after filling each row's
		// variables, so extra columns can be set there.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return String.Empty;
		}

		// The Load event has two modes. When SelectedGrid_Reload is false, it just reloads the
		// grid's existing lines. When it is true, it rebuilds rows from Items, because
		// AppendInitializationCode sets it after loading Items from XMLItems.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
			}

			sb.AppendFormat("If &{0} = False", GetVariableNameFromId("SelectedGrid_Reload"));
			sb.AppendFormat("\r\n\tFor Each line In {0}", GetControlNameFromId("GridSelectedItems"));
			sb.Append("\r\n\t\tLoad");
			sb.Append("\r\n\tEndFor");
			sb.Append("\r\nElse");
			sb.AppendFormat("\r\n\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			// SelectedGrid_LoadCount serves as a 1-based index. Example: with two items, it takes
			// the values 1 and 2, loading one row each, and at 3 it exceeds Count and the loop
			// exits. An empty collection exits on the first pass.
			sb.Append("\r\n\tDo While True");
			sb.AppendFormat("\r\n\t\t&{0} += 1", GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\texit");
			sb.AppendLine("\r\n\t\tEndIf");

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// Under the new check-all, each rebuilt row starts unchecked, matching the header
				// checkbox reset at the start of the event.
				sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}

			foreach (IGridVariableNode var in ChildGridNode.GridVariables)
			{
				if (!var.IsSelectedKey() && !var.ShouldShowInSelectedGrid())
					continue;

				sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", var.SelectedVariableName, GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"), var.InternalName);
			}
			sb.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");

			return sb.ToString();
		}

		// Sets the form-level InCollection flag to whether any Item's key fields equal the current
		// key variables. Example: keys A and B give "&A = &Item.A And &B = &Item.B". With no key
		// variable the joined condition is empty, and InternalValidateData reports a grid without
		// a key as an error.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0} = False\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendFormat("For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			sb.Append("\tIf ");
			//Which Variables need to be validated
			List<string> conditions = new List<string>();
			foreach (IGridVariableNode var in ChildGridNode.GridVariables)
			{
				if (! var.IsSelectedKey())
					continue;

				conditions.Add(string.Format("&{0} = &{1}.{2}", var.GetEffectiveVariableName(), GetVariableNameFromId("Item"), var.InternalName));
			}
			sb.AppendLine(string.Join(" And ", conditions.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");
			return sb.ToString();
		}

		// For each checked line, the matching item is found by comparing the row's selected key
		// variables. Its IndexOf result goes into SelectedGrid_LoadCount and is removed by that
		// index. Example: a match at position 2 leads to Remove(2). Resetting the counter to 0
		// before the search means Remove is skipped when nothing matches.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool smoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems"));
			sb.AppendFormat("\r\nFor Each line in {0}", GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n\t\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");
			List<string> conditions = new List<string>();
			foreach (IGridVariableNode var in ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey())
				{
					conditions.Add(string.Format("&{0} = &{1}.{2}", var.SelectedVariableName, GetVariableNameFromId("Item"), var.InternalName));
				}
			}
			sb.Append(string.Join(" And ", conditions.ToArray()));
			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
			sb.Append("\r\n\t\t\t\texit");
			sb.Append("\r\n\t\t\tEndIf");
			sb.Append("\r\n\t\tEndFor");
			sb.AppendFormat("\r\n\t\tIf &{0} <> 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\t\tEndIf");
			sb.Append("\r\n\tEndIf");
			sb.Append("\r\nEndFor");
			// After the loop, the row checkbox is cleared, Items is saved back to XMLItems, and
			// only then is the user remove hook called.
			sb.AppendFormat("\r\n&{0} = false", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("U_RemoveMultipleSelection"));
			if (smoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();
		}

		// Two strategies depending on the child grid. With the new row selection, scope code
		// chosen by AddActionRowSelectionScope comes first, fields are copied from row-selection
		// variables, and the selection is cleared afterwards. Otherwise fields come from the
		// effective variable names and ItemSelected is reset.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool smoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);

				// The iterator is reset and primed with one GetNextMultirowItem before the loop.
				// Another call at the end of each pass advances it, so the loop stops once
				// MultiRowHasNext turns false.
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode var in ChildGridNode.GridVariables)
				{
					// Only variables that are key or shown and also have a row-selection variable
					// are copied. Others stay at the value new() gave them.
					if ((var.ShouldShowInSelectedGrid() || var.IsSelectedKey()) && var.GenerateRowSelectionVariable)
					{
						sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + var.InternalName + " = &" + var.GridRowSelectionVariableName);
					}
				}
				sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");

				BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));
				foreach (IGridVariableNode var in ChildGridNode.GridVariables)
				{
					if (var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", GetVariableNameFromId("Item"), var.InternalName, var.GetEffectiveVariableName());
				}			
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
			// XMLItems is serialized again after the user add hook, so any change that subroutine
			// makes to Items is stored too.
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

			if (smoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}
			
			return sb.ToString();
		}

		// The generated click handler copies the header SelectedCheckAll value into every
		// selected-grid row checkbox, changing only the rows that differ. It returns null when the
		// grid does not use the new check-all.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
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

		// Recomputes the header checkbox after a row click. It starts True and turns False at the
		// first unchecked row. Example: with three rows and one unchecked, the result is False. It
		// returns null without the new check-all.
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

		// Only the SelectedGridDrop event gets parameters, and only with drag and drop on.
		// Example: shown variables A and B produce "&A, &B". Selected keys that are not shown are
		// left out.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if(!AllowDragAndDrop)
			{
				return null;
			}
			if (String.Equals(method.InternalId, "SelectedGridDrop"))
				return String.Join(", ", ChildGridNode.GridVariables.Where(v=>v.ShouldShowInSelectedGrid()).Select(v=>"&" + v.InternalName));
			return null;
		}

		/// <summary>
		/// Returns if user methods parameters should be kept when regenerating code in case of methods signature changes.
		/// </summary>
		/// <param name="method">The method attribute that we are deciding to keep or not.</param>
		/// <returns></returns>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// With false, user-edited parameter lists are always replaced by those from
			// GetMethodParameters when code is regenerated.
			return false;
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Appends to the sb StringBuilder the code required to initialize the selected items collection
		/// on the GXV1 main method.
		/// </summary>
		/// <param name="sb">The StringBuilder responsible for the GXV1 code.</param>
		internal void AppendInitializationCode(StringBuilder sb)
		{
			// The order matters. The deprecated check-all title comes first, then Items is loaded
			// from XMLItems before the reload flag is set, so the Load event rebuilds rows from a
			// filled collection. XMLItems is then hidden from the user.
			AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		/// <summary>
		/// Generates the code for the deprecated multirow selection support.
		/// </summary>
		/// <param name="sb">The string builder used to append event code for the renderized webform code in the Load Event.</param>
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			// Only for the deprecated multirow logic, this sets the row-checkbox column title to
			// an HTML checkbox that calls checkallgrid with the variable's name. The class
			// placeholder is filled with an empty string.
			if ((FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		#endregion

		#region IVariablesGenerator Members

		// As an iterator, the non-collection SDT exception is raised only when the result is
		// enumerated, not when the method is called. A null part yields nothing. Six variables are
		// always produced, and SelectedCheckAll is added only with the new check-all.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts == null)
			{
				yield break;
			}

			SDT sdt = SDT.GetKBObject(varParts.Model) as SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
			{
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);
			}

			Variable auxVariable = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(auxVariable, sdt);
			yield return new FormVariable(auxVariable, "Items");

			auxVariable = new Variable(varParts);
			// The level variable is named from the SDT. Example: an SDT named Customers gives the
			// level name CustomersItem.
			CommonHelpers.DefineVariableOnSDTLevel(auxVariable, sdt, sdt.Name + "Item");
			yield return new FormVariable(auxVariable, "Item");

			auxVariable = new Jalnora.Genexus.Common.Variable(varParts);
			auxVariable.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(auxVariable, "XMLItems");

			auxVariable = new Jalnora.Genexus.Common.Variable(varParts);
			auxVariable.Type = eDBType.Boolean;
			yield return new FormVariable(auxVariable, "SelectedGrid_Reload");

			auxVariable = new Jalnora.Genexus.Common.Variable(varParts);
			auxVariable.Type = eDBType.Boolean;
			yield return new FormVariable(auxVariable, "SelectedGrid_MultiRowItemSelected");

			auxVariable = new Jalnora.Genexus.Common.Variable(varParts);
			auxVariable.Type = eDBType.NUMERIC;
			yield return new FormVariable(auxVariable, "SelectedGrid_LoadCount");

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				Variable auxVar = new Variable(varParts);
				auxVar.Type = eDBType.Boolean;
				yield return new FormVariable(auxVar, "SelectedCheckAll");
			}
		}

		#endregion

		#region Validations

		// Without a grid child, only the missing-grid error is reported. With one, the SDT, key
		// and visible-variable errors are accumulated. The SDT-match loop returns false at the
		// first unmatched variable, so later mismatches are not reported in that pass.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool validations = true;
			if (ChildGridNode != null)
			{
				SDT sdt = SDT.GetKBObject(FormDesignerPart.Model) as SDT;
				if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT) }));
					validations = false;
				}

				bool hasKey = false;
				bool hasVisibleVariable = false;
				foreach (IGridVariableNode var in ChildGridNode.GridVariables)
				{
					// The flags are combined with OR across all grid variables, so a single key
					// variable or a single shown variable is enough.
					hasKey |= var.IsSelectedKey();
					hasVisibleVariable |= var.ShouldShowInSelectedGrid();
				}

				if (!hasKey)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(ChildGridNode) }));
					validations = false;
				}

				if (!hasVisibleVariable)
				{
					output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(ChildGridNode) }));
					validations = false;
				}

				// Validates that the SDT matches the Grid
				if (sdt != null)
				{
					foreach (IGridVariableNode var in ChildGridNode.GridVariables)
					{
						if (!(var.IsSelectedKey() || var.ShouldShowInSelectedGrid()))
							continue;

						string varName = var.GetEffectiveVariableName();
						Boolean found = false;
						SDTLevel rootCollection = sdt.SDTStructure.Root;
						// Only leaf SDTItem entries directly under the root level are compared.
						// Names are matched with ordinal, case-sensitive string.Equals against
						// each variable's effective name.
						foreach (ISDTStructureItem item in rootCollection.Items)
						{
							if (!((IStructureItem)item).IsLeafItem)
								continue;
							if (!(item is SDTItem))
								continue;
							if (string.Equals(((SDTItem)item).Name, varName))
							{
								found = true;
								break;
							}
						}
						if (! found)
						{
							output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, varName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
					}
				}
			}
			else
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				validations = false;
			}
			return validations;
		}

		#endregion

		#region IGetRowsCells Members

		// One row of three cell labels, in the same order as the three cells GetAbstractWebForm
		// emits.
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
