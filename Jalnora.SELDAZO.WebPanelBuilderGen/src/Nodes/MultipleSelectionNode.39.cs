/*
 * Builds a web panel designer node for multiple selection. A child grid lists the candidate rows,
 * two image actions move rows across, and a second grid shows the rows already chosen. The node
 * writes its layout both as a table-based web form and as a responsive abstract layout, declares
 * the variables it needs, and generates the event and subroutine code for add, remove, drop, load
 * and check-all. The chosen rows live in a collection variable typed on the node's SDT. Around
 * each add, remove and drop, that collection is rebuilt from a hidden XML text variable and
 * written back to it. Nearly every generator reads the single child grid through ChildGridNode and
 * keeps only the variables that are selected keys or shown in the selected grid, so columns,
 * copies and comparisons line up.
 */
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Classes;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The MethodDef, VariableDef and ControlDef attributes form the table of IDs that the code
	// below resolves through GetEventNameFromId, GetVariableNameFromId and GetControlNameFromId.
	// Each generated name is the pattern with {InternalName} replaced by the node's internal name.
	// For example, with InternalName Orders, the "Items" variable becomes OrdersItems and the
	// "SelectedGrid_LoadCount" variable becomes SelectedGridLoadCount_Orders. Renaming an ID here
	// breaks every lookup that uses the old string.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_AddMultipleSelection({InternalName})'", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("IsInCollection", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'IsInCollection({InternalName})'", false)]
	[MethodDef("Add", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "'Remove({InternalName})'", true)]
	[MethodDef("SelectedClick", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.Main, MethodVisibilityType_Enum.Protected, "&SelectedCheckAll_{InternalName}.Click", true)]
	[VariableDef("Item", VariableVisibilityType_Enum.Protected, "{InternalName}Item", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.Protected, "{InternalName}Items", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Protected, "XMLItems_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Protected, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Protected, "Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Protected, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Protected, "SelectedCheckAll_{InternalName}", false)]
	[ControlDef("AddItem", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Protected, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Protected, "{InternalName}_Add", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Protected, "SelectedGrid_{InternalName}", false)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.Protected, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.Protected, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Layout, ControlVisibilityType_Enum.Protected, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.Protected, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Layout, ControlVisibilityType_Enum.Protected, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Layout, ControlVisibilityType_Enum.Protected, "TableGridContainerMultipleSelection_{InternalName}", true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		#region SDT
		// The SDT must be a collection. Both GetVariables and InternalValidateData check its root
		// with IsCollection. Its item level supplies the type of the Item variable.
		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}
		#endregion

		#region Scroll
		// Visibility is decided by IsVisibleProperty. Scroll is shown only when the root form's
		// WebFormGenerator is not the enum's default value.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}
		#endregion
		#region Height
		// Only used by GetSelectedGrid, and only when Scroll is true. An empty value adds no
		// HEIGHT entry to the section properties.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		#endregion
		#region Width
		// Only used by GetSelectedGrid, and only when Scroll is true. An empty value adds no WIDTH
		// entry to the section properties.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		#endregion

		#region Theme
		// Read through GetClassType. Its string form becomes the class of the selected-items grid
		// in both layout styles.
		[Category("Appearance")]
		[DefaultValue("Grid_WorkWith")]
		[NodePropertyDefinition]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
		#endregion

		#region AddImage
		// The empty default resolver sends the default lookup to GetDefaultValue, which copies
		// AddImage from the designer settings. EntityKey is dereferenced when the layouts are
		// built, so the reference is required.
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}
		#endregion

		#region RemoveImage
		// Same rules as AddImage. The default comes from the RemoveImage value in the designer
		// settings.
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}
		#endregion

		#region AllowDragAndDrop
		// Gates drag-and-drop everywhere. It adds AllowDrag and AllowDrop to the selected grid
		// properties, and it makes GenerateSelectedGridDropMethod and GetMethodParameters return
		// null when it is false. The default comes from the designer settings.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}
		#endregion

		#region ResponsiveSizes

		#region ResponsiveSizes
		// Only the abstract layout (GetAbstractWebForm) reads this value. It is visible exactly
		// when the root form's generator is the enum's default value, which is the opposite of
		// Scroll.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion
		#endregion
		
		#endregion

		#region Service Methods

		#region IsVisibleProperty

		// The property grid asks this method whether to show a property named in a
		// BaseDesignerNodeVisibleResolver attribute. Every property that carries such a resolver
		// needs a case here. Any other name throws, naming the property and the node path.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					// Width and Height stay hidden while Scroll is off, whatever the generator.
					// Otherwise they follow the same generator rule as Scroll.
					if (!propertyBag.GetPropertyValue<bool>("Scroll"))
						return false;
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
				case "Scroll":
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
				case "ResponsiveSizes":
					// This is the inverse of the Scroll rule, so the scroll settings and the
					// responsive sizes are never offered together.
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}
		#endregion

		#region GetDefaultValue
		// Supplies defaults for properties that carry a BaseDesignerNodeDefaultValueResolver. It
		// always returns true, because each known name sets value and any other name throws. The
		// three image and drag settings are read fresh from the designer settings on each call.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AddImage":
					var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.AddImage;
					break;
				case "RemoveImage":
					settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RemoveImage;
					break;
				case "AllowDragAndDrop":
					settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.AllowDragAndDrop;
					break;
				case "ResponsiveSizes":
					var convertResponsiveSizes = new ResponsiveSizesConverter();
					// The responsive default is parsed from a JSON literal by
					// ResponsiveSizesConverter. It holds one row per scale: "sm" with two cells,
					// and "lg" with an empty first cell and a second cell of width 8. The two
					// cells match the original-grid and action cells that GetAbstractWebForm opens
					// in its responsive table.
					value = convertResponsiveSizes.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return true;
		}
		#endregion

		#region GetSupportChildsTypes
		// Limits the children to one grid of any of the three grid kinds and one AttributesNode.
		// Each kind is offered only while no child of it exists yet.
		protected override IEnumerable<Type> GetSupportChildsTypes()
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
		#endregion

		#region GetCommands
		// The three add-grid commands are offered only on an empty node, so one cannot be run
		// twice. Once a grid child exists, the command to generate the data SDT becomes available.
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
		#endregion

		#region IWebFormGenerator

		#region GetPropertiesForSelectedGrid
		// Builds a new dictionary on each call. Sortable is always false. AllowDrag and AllowDrop
		// are both added only when AllowDragAndDrop is true, so drag and drop are never switched
		// on separately.
		Dictionary<String, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<String, object> selectedGridProperties = new Dictionary<String, object>();
			selectedGridProperties.Add("Sortable", false);
			if (AllowDragAndDrop)
			{
				selectedGridProperties.Add("AllowDrag", true);
				selectedGridProperties.Add("AllowDrop", true);
			}
			return selectedGridProperties;
		}
		#endregion

		#region ChildGridNode

		// Returns the grid child wherever it sits among the children, or null when there is none.
		BaseGridNode ChildGridNode
		{
			get { return GetChildByType<BaseGridNode>(); }
		}
		#endregion

		#region GetWebForm
		// Writes the table-based layout as one row of three cells: the child grid, the two action
		// images, and then the hidden XML variable with the selected grid. This is the same order
		// that GetRowsCells reports. With no child grid it throws instead of writing a partial
		// table.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() == null)
				throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
			StringBuilder sb = new StringBuilder();
			//Original Grid
			sb.Append(WebForm.BeginTable(InternalName, string.Empty));
			sb.Append("<TR>");
			sb.Append("<TD valign=\"top\">");
			sb.Append(ChildGridNode.GetWebForm(webFormPart));
			sb.Append("</TD>");
			//SPACE
			sb.Append("<TD>");

			//Selection buttons
			Dictionary<String, Object> elementProperties = new Dictionary<String, Object>();
			// Settings are read once here and reused for both images. The tooltip goes both to the
			// image call and, when it is not empty, into an "alt" entry.
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
			{
				elementProperties.Add("alt", settings.RemoveImageTooltip);
			}
			// The Remove image comes before the Add image in the markup. Each image's event name
			// comes from the matching MethodDef ID, so clicking it runs the code from
			// GenerateRemoveMethod or GenerateAddMethod.
			sb.Append(WebForm.Image(String.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, elementProperties));
			// A new dictionary is made so the Remove tooltip's "alt" entry does not carry over to
			// the Add image.
			elementProperties = new Dictionary<String, Object>();
			if (!String.IsNullOrEmpty(settings.AddImageToolTip))
			{
				elementProperties.Add("alt", settings.AddImageToolTip);
			}
			sb.Append(WebForm.Image(String.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, elementProperties));

			sb.Append("</TD>");

			// SPACE
			sb.Append("<TD valign=\"top\">");

			//Xml Items Collection
			sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));

			//Selected Grid

			sb.Append(GetSelectedGrid(webFormPart));

			sb.Append("</TD>");
			sb.Append("</TR>");
			sb.Append(WebForm.EndTable());
			return sb.ToString();
		}

		// Wraps the selected grid in a section. The section gets the Section_Scroll class and any
		// non-empty WIDTH and HEIGHT only when Scroll is on. Otherwise the section has an empty
		// class and no size properties.
		string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props = GetPropertiesForSelectedGrid();
			Dictionary<String, Object> properties = new Dictionary<string, object>();
			String sectionClass = string.Empty;
			if (Scroll)
			{
				if (!String.IsNullOrEmpty(Width))
					properties.Add("WIDTH", Width);
				if (!String.IsNullOrEmpty(Height))
					properties.Add("HEIGHT", Height);
				sectionClass = "Section_Scroll";
			}
			sb.Append(WebForm.BeginSection("", sectionClass, properties));
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// When the child grid uses the newer check-all, the grid sits in the second cell of a
			// one-row table whose first cell holds the SelectedCheckAll variable. The matching
			// close at the end of the grid depends on the same test, so both must change together.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}
			// The dictionary from GetPropertiesForSelectedGrid is passed as the grid's own
			// properties. Its drag-and-drop entries therefore apply to the grid itself, not to a
			// column.
			sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, String.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Uniform, null, null, props));
			// The first column is always the row checkbox variable. The Remove and check-all code
			// reads it for each line.
			sb.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// Once the grid start has been appended, the same dictionary is emptied and refilled
			// with ColReadOnly only, for use as the column properties.
			props.Clear();
			props.Add("ColReadOnly", true);
			// A child variable becomes a column if it is a selected key or is marked to show in
			// the selected grid. The fourth argument passes ShouldShowInSelectedGrid, so a key
			// that is not marked to show is added as a column but flagged differently from a shown
			// one.
			foreach (IGridVariableNode o in ChildGridNode.GridVariables)
			{
				if (o.IsSelectedKey() || o.ShouldShowInSelectedGrid())
				{
					sb.Append(WebForm.GridVariable(o.SelectedVariableName, "Attribute_Grid", o.Description, o.ShouldShowInSelectedGrid(), null, props));
				}
			}
			sb.Append(WebForm.EndGrid());
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}
			// An AttributesNode child, if present, is rendered in its own nested section under the
			// selected grid.
			if (GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}
			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}

		#endregion

		#region GetSelectItemsDataGrid

		// Writes the responsive version of the same three-part layout. The outer responsive table
		// uses ResponsiveSizes. Its first cell holds the child grid and its second a nested table
		// with the Remove and Add images stacked in separate rows. A third cell holds a full-width
		// table with the XML variable beside the selected grid. It throws when no child grid
		// exists.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() == null)
				throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
			StringBuilder sb = new StringBuilder();
			//Settings
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			//Original Grid
			sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes,GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			// The -1 arguments and the "top" value keep the original grid cell aligned to the top,
			// matching the valign="top" cells of the table-based form.
			sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
			sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.BeginTableCell());
			//Selection buttons
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			Dictionary<String, Object> elementProperties = new Dictionary<String, Object>();
			if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
			{
				elementProperties.Add("alt", settings.RemoveImageTooltip);
				// Unlike the table-based form, the tooltip is also set as "title". The click event
				// is passed as an "eventGX" entry instead of a separate argument.
				elementProperties.Add("title", settings.RemoveImageTooltip);
			}
			elementProperties.Add("eventGX", GetEventNameFromId("Remove"));
			sb.Append(WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), elementProperties));
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			elementProperties = new Dictionary<String, Object>();
			if (!String.IsNullOrEmpty(settings.AddImageToolTip))
			{
				elementProperties.Add("alt", settings.AddImageToolTip);
				elementProperties.Add("title", settings.AddImageToolTip);
			}
			elementProperties.Add("eventGX", GetEventNameFromId("Add"));
			sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), elementProperties));
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
			//Selected Items
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")));
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.BeginTableCell());
			//SELECTED GRID
			sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			return sb.ToString();
		}

		// Writes the selected grid as a simple grid inside a responsive container. An optional
		// check-all cell comes before it, and an optional AttributesNode row comes after it. The
		// settings are passed in rather than looked up again.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props = GetPropertiesForSelectedGrid();
			sb.Append(WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());
			// The check-all wrapper opens here and closes after EndSimpleGrid under the same test.
			// The checkbox variable gets labelPosition None, so no label appears beside it.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, Object> checkAllProps = new Dictionary<string, Object>();
				checkAllProps["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProps));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}
			// Here the dictionary from GetPropertiesForSelectedGrid serves only as the grid
			// properties. Each column below gets its own new dictionary.
			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, props));
			Dictionary<string, Object> headerProps = new Dictionary<string, Object>();
			headerProps["ColumnClass"] = "LanviRaGridColumn";
			// The row checkbox column is always first and gets the LanviRaGridColumn class through
			// its header properties.
			sb.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, headerProps));
			foreach (IGridVariableNode o in ChildGridNode.GridVariables)
			{
				if (o.IsSelectedKey() || o.ShouldShowInSelectedGrid())
				{
					// A VariableNode starts from its own grid-variable properties. Any other kind
					// of grid variable starts empty. The four entries set next then overwrite
					// whatever those properties held.
					props = new Dictionary<string, object>();
					if (o is VariableNode)
						props = ((VariableNode)o).GetPropertiesForGridVariable();
					props["ReturnOnClick"] = false;
					props["ColReadOnly"] = true;
					// The responsive column classes follow the variable's extra-small, small,
					// medium and large visibility flags, joined with spaces into one class string.
					props["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, o.ShowInExtraSmall, o.ShowInSmall, o.ShowInMedium, o.ShowInLarge).ToArray());
					props["ColVisible"] = o.Visible;
					sb.Append(WebLayout.SimpleGridVariable(o.SelectedVariableName, "Attribute_Grid", o.Description, null, props));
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
			// The attributes row is added inside the container table, after the grid row has been
			// closed, so it shows below the grid.
			if (GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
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



		#endregion
		#endregion

		#region IMethodsGenerator
		// One body serves both user subroutines. It is only a comment line that the user is meant
		// to replace. The Add, Remove and Drop code calls these subroutines with Do after updating
		// the collection.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			var userCode = new StringBuilder();
			userCode.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return userCode.ToString();
		}

		// Returns null when drag-and-drop is off. GetMethodParameters also returns null in that
		// case, so no Drop event body or parameters are produced. When it is on, the generated
		// Drop event loads the collection from XML and runs IsInCollection. Only when the dropped
		// row is not already present does it build an Item, add it and write the XML back.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (AllowDragAndDrop)
			{
				// HasSmoothUX on the root form decides whether both grids get an explicit Refresh
				// at the end of the event.
				bool selectedGridHasScroll = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
				StringBuilder code = new StringBuilder();
				code.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
				code.AppendFormat("Do {0}\r\n", GetEventNameFromId("IsInCollection"));
				// The InCollection flag is a variable of the root form, not of this node. It is
				// the same variable that the IsInCollection subroutine sets.
				code.AppendFormat("If not &{0}\r\n", ((FormDesignerPart)FormDesignerPart).RootElement.GetVariableNameFromId("InCollection"));
				code.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));
				StringBuilder sb = new StringBuilder();
				foreach (IGridVariableNode o in ChildGridNode.GridVariables)
				{
					if (o.ShouldShowInSelectedGrid() || o.IsSelectedKey())
					{
						// Fields are copied from the Drop event parameters, which
						// GetMethodParameters names after each InternalName. For example, a key
						// named Id produces "&OrdersItem.Id= &Id" when InternalName is Orders.
						sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), o.InternalName);
					}
				}
				code.Append(sb.ToString());
				code.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				code.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
				code.AppendLine("EndIf");
				// Clearing the child's ItemSelected variable and calling the user add subroutine
				// run whether or not the row was new. A duplicate drop still goes through this
				// tail.
				code.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
				code.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
				// Under the newer row selection, the child grid adds its own remove-item
				// subroutine code to the Drop body.
				if (ChildGridNode.ShouldGenerateNewRowSelection())
				{
					ChildGridNode.GenerateRemoveItemSubroutine(code);
				}
				if (selectedGridHasScroll)
				{
					code.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
					code.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
				}
				return code.ToString();
			}
			else
			{
				return null;
			}
		}

		// Returns an empty body for the LoadOtherColumns user subroutine. The selected grid's Load
		// code calls it once per rebuilt row, so users can fill extra columns there.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			StringBuilder codeSelectedGridLoadRowVars = new StringBuilder();
			return codeSelectedGridLoadRowVars.ToString();
		}

		// The generated Load event has two modes. When Reload is False, it only reloads the lines
		// already in the grid. Otherwise it rebuilds every row from the Items collection with a
		// counted loop. For example, with 3 items the counter goes 1, 2 and 3, loading a row each
		// time, and exits when it reaches 4.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder code = new StringBuilder();
			// With the newer check-all, the header checkbox is cleared at the start of each load.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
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
			// The exit test runs before any copy, so an empty collection loads no rows. The items
			// are read by a 1-based position up to Count.
			code.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"));
			code.Append("\r\n\t\t\texit");
			code.AppendLine("\r\n\t\tEndIf");
			// With the newer check-all, each rebuilt row starts unchecked before its columns are
			// filled.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				code.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}
			foreach (IGridVariableNode o in ChildGridNode.GridVariables)
			{
				if (o.IsSelectedKey() || o.ShouldShowInSelectedGrid())
				{
					// Each key or shown column is copied into its SelectedVariableName from the
					// item at the current position. These are the same names that GetSelectedGrid
					// uses for the columns.
					code.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", o.SelectedVariableName, GetVariableNameFromId("Items"),
						GetVariableNameFromId("SelectedGrid_LoadCount"), o.InternalName);
				}
			}
			code.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("LoadOtherColumns"));
			code.Append("\r\n\t\tLoad");
			code.AppendLine("\r\n\tEndDo");
			code.Append("\r\nEndIf");
			return code.ToString();
		}

		// Generates a subroutine that sets the root form's InCollection flag to True if any item
		// in Items has the same key values as the current row. It leaves the loop at the first
		// match. For example, key columns Id and Code give "&Id = &OrdersItem.Id And &Code =
		// &OrdersItem.Code". Validation reports an error when no key column exists, so a valid
		// node always has at least one condition.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder code = new StringBuilder();
			code.AppendFormat("&{0} = False\r\n", ((FormDesignerPart)FormDesignerPart).RootElement.GetVariableNameFromId("InCollection"));
			code.AppendFormat("For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			code.Append("\tIf ");
			List<string> conditions = new List<string>();
			foreach (IGridVariableNode o in ChildGridNode.GridVariables)
			{
				if (o.IsSelectedKey())
				{
					// The current row's value is taken from GetEffectiveVariableName, not from the
					// Drop parameter name or from SelectedVariableName.
					conditions.Add(String.Format("&{0} = &{1}.{2}", o.GetEffectiveVariableName(), GetVariableNameFromId("Item"), o.InternalName));
				}
			}
			code.AppendLine(String.Join(" And ", conditions.ToArray()));
			code.AppendFormat("\t\t&{0} = True\r\n", ((FormDesignerPart)FormDesignerPart).RootElement.GetVariableNameFromId("InCollection"));
			code.AppendLine("\t\texit");
			code.Append("\tEndIf\r\n");
			code.Append("EndFor\r\n");
			return code.ToString();
		}

		// The generated Remove event loads Items from XML and walks every line of the selected
		// grid. For each checked line it searches Items for the item whose key fields equal that
		// line's SelectedVariableName values. It then removes that item by position, clears the
		// checkbox variable, writes the XML back and calls the user remove subroutine.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool selectedGridHasScroll = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			StringBuilder code = new StringBuilder();
			code.AppendFormat("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems"));
			code.AppendFormat("\r\nFor Each line in {0}", GetControlNameFromId("GridSelectedItems"));
			code.AppendFormat("\r\n\tIf &{0} = True", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// The position is reset to 0 for each checked line. If no item matches, it stays 0 and
			// the later "<> 0" test skips the Remove instead of deleting a wrong item.
			code.AppendFormat("\r\n\t\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			code.AppendFormat("\r\n\t\tFor &{0} in &{1}", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			code.Append("\r\n\t\t\tIf ");
			List<string> selectedGridVariablesNames = new List<string>();
			foreach (IGridVariableNode o in ChildGridNode.GridVariables)
			{
				if (o.IsSelectedKey())
				{
					selectedGridVariablesNames.Add(String.Format("&{0} = &{1}.{2}", o.SelectedVariableName, GetVariableNameFromId("Item"), o.InternalName));
				}
			}
			code.Append(string.Join(" And ", selectedGridVariablesNames.ToArray()));
			// IndexOf supplies the position that Remove needs. The loop exits at the first match,
			// so only one item is removed per checked line, even if duplicates exist.
			code.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
			code.Append("\r\n\t\t\t\texit");
			code.Append("\r\n\t\t\tEndIf");
			code.Append("\r\n\t\tEndFor");
			code.AppendFormat("\r\n\t\tIf &{0} <> 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			code.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"));
			code.Append("\r\n\t\tEndIf");
			code.Append("\r\n\tEndIf");
			code.Append("\r\nEndFor");
			code.AppendFormat("\r\n&{0} = false", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			code.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			code.AppendFormat("\r\nDo {0}", GetEventNameFromId("U_RemoveMultipleSelection"));
			if (selectedGridHasScroll)
			{
				code.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				code.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}
			return code.ToString();
		}

		// The generated Add event loads Items from XML. It then walks the child grid's selected
		// rows through the child's ResetMultirowIterator and GetNextMultirowItem events until
		// MultiRowHasNext is False, adding one Item per row. Finally it writes the XML and calls
		// the user add subroutine. Unlike Drop, it does not call IsInCollection first, so adding a
		// row that is already selected appends it again.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool selectedGridHasScroll = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			StringBuilder code = new StringBuilder();
			code.AppendFormat("&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				// Under the newer row selection, scope handling from BaseStandaloneAction goes
				// around the loop, and the scope comes from the designer settings. After the loop,
				// the matching clear helper resets the child's selection with the same scope.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(code, ChildGridNode, settings.AddActionRowSelectionScope);
				code.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				code.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				code.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				code.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode o in ChildGridNode.GridVariables)
				{
					// In this branch a field is copied only if the variable also generates a row
					// selection variable. Its value comes from GridRowSelectionVariableName, not
					// from the grid variable itself.
					if ((o.ShouldShowInSelectedGrid() || o.IsSelectedKey()) && o.GenerateRowSelectionVariable)
					{
						code.AppendLine("&" + GetVariableNameFromId("Item") + "." + o.InternalName + " = &" + o.GridRowSelectionVariableName);
					}
				}
				code.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				code.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				code.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(code, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				code.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				code.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				code.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				code.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));
				foreach (IGridVariableNode o in ChildGridNode.GridVariables)
				{
					if (o.ShouldShowInSelectedGrid() || o.IsSelectedKey())
					{
						// The older path copies from each variable's effective name. It then
						// clears the child's ItemSelected variable itself, because no clear helper
						// runs in this branch.
						code.AppendFormat("\t&{0}.{1} = &{2}\r\n", GetVariableNameFromId("Item"), o.InternalName, o.GetEffectiveVariableName());
					}
				}
				code.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				code.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				code.AppendFormat("EndDo\r\n");
				code.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}
			code.AppendFormat("&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			code.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
			code.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			if (selectedGridHasScroll)
			{
				code.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				code.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}
			return code.ToString();
		}

		// Generates the header checkbox Click event for the newer check-all. It gives every
		// selected-grid line the header's value, assigning only where the two differ. Without the
		// newer check-all it returns null, and the HTML title from AppendSelectedGridCheckallCode
		// is used instead.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				code.AppendLine("If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				code.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + GetVariableNameFromId("SelectedCheckAll") + " ");
				code.AppendLine("EndIf");
				code.AppendLine("EndFor");
				return code.ToString();
			}
			else
			{
				return null;
			}
		}

		// Generates the row checkbox Click event, which recomputes the header checkbox. It starts
		// True and becomes False as soon as any line is unchecked. For example, with three lines
		// and one unchecked, the header ends False. It returns null without the newer check-all.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder code = new StringBuilder();
				code.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = True");
				code.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				code.AppendLine("If not &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				code.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
				code.AppendLine("EndIf");
				code.AppendLine("EndFor");
				return code.ToString();
			}
			else
			{
				return null;
			}
		}

		/// <inheritdoc />
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Parameters exist only for the Drop event while drag-and-drop is on. Every other
			// method, and every method when drag-and-drop is off, gets null.
			if (!AllowDragAndDrop)
				return null;
			if (method.InternalId == "SelectedGridDrop")
			{
				// The Drop parameters are the shown and key columns, named after InternalName, which is
				// what GenerateSelectedGridDropMethod reads from.
				String[] variableNames = ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => $"&{v.InternalName}").ToArray();
				// Names keep the order of GridVariables. For example, shown columns A and B and
				// key C give "&A, &B, &C".
				return String.Join(", ", variableNames);
			}
			return null;
		}

		/// <inheritdoc />
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Always false, so the generated parameter list replaces anything the user typed.
			return false;
		}
		#endregion

		#region Public Methods

		#region AppendSelectedGridCheckallCode
		// Emits the start-up code for the selected grid. It adds the old-style check-all title
		// when needed, loads Items from the XML variable, sets Reload to True so the first Load
		// rebuilds rows from the collection, and hides the XML variable.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
		}
		#endregion
		// Only the older check-all style takes this path. It sets TitleFormat to 1 and makes the
		// row checkbox column's title a raw HTML checkbox. That checkbox's click calls
		// checkallgrid with the column variable's name, quoted inside the string. The class is
		// left empty.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (!ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}
		#endregion

		#region IVariablesGenerator
		// Declares the node's variables under the IDs of the VariableDef attributes. Items is
		// typed on the SDT. Item is typed on its level named after the SDT plus "Item", so an SDT
		// called Orders gives OrdersItem. The rest are a text XML holder, two booleans and an int
		// counter. It yields nothing when varParts is null.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts != null)
			{
				Variable selectedVariable;
				SDT sdt = SDT.GetKBObject(varParts.Model) as SDT;
				// Because this is an iterator, the exception for a missing or non-collection SDT
				// is raised when enumeration reaches this point, not when GetVariables is called.
				if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				{
					throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
				}
				selectedVariable = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDT(selectedVariable, sdt);
				yield return new FormVariable(selectedVariable, "Items");
				selectedVariable = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDTLevel(selectedVariable, sdt, $"{sdt.Name}Item");
				yield return new FormVariable(selectedVariable, "Item");
				selectedVariable = new Variable(varParts);
				selectedVariable.Type = eDBType.VARCHAR;
				yield return new FormVariable(selectedVariable, "XMLItems");
				selectedVariable = new Variable(varParts);
				selectedVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(selectedVariable, "SelectedGrid_Reload");
				selectedVariable = new Variable(varParts);
				selectedVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(selectedVariable, "SelectedGrid_MultiRowItemSelected");
				selectedVariable = new Variable(varParts);
				selectedVariable.Type = eDBType.INT;
				yield return new FormVariable(selectedVariable, "SelectedGrid_LoadCount");
				// SelectedCheckAll is declared only under the same condition that the layout, load
				// and click generators use before they refer to it.
				if (ChildGridNode.ShouldGenerateNewCheckAll()) 
				{
					selectedVariable = new Variable(varParts);
					selectedVariable.Type = eDBType.BOOLEAN;
					yield return new FormVariable(selectedVariable, "SelectedCheckAll");
				}
			}
		}
		#endregion

		#region IGetRowsCells
		// One row of three named cells, matching the three cells that GetWebForm writes.
		public string[][] GetRowsCells()
		{
			return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}
		#endregion

		#region Internal Methods

		#region InternalValidateData
		// Checks the node in order. The SDT root must be a collection. The child grid must have at
		// least one selected key and at least one shown variable. Each key or shown variable must
		// match a leaf item of the SDT root by effective name. The first three failures are all
		// reported. A name mismatch returns false at once, so variables after it are not checked.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;
			if (ChildGridNode != null)
			{
				// The SDT is resolved against the model of the form part that contains this node.
				var sdt = SDT.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as SDT;
				if (!sdt.SDTStructure.Root.IsCollection)
				{
					output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
					isValid = false;
				}
				bool hasKey = false;
				bool visibleVariables = false;
				foreach (IGridVariableNode o in ChildGridNode.GridVariables)
				{
					// The OR-assignments scan every variable without stopping early. One key
					// anywhere, and one shown variable anywhere, is enough.
					hasKey |= o.IsSelectedKey();
					visibleVariables |= o.ShouldShowInSelectedGrid();
				}
				if (!hasKey)
				{
					output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
					isValid = false;
				}
				if (!visibleVariables)
				{
                    output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
					isValid = false;
				}
				foreach (IGridVariableNode o in ChildGridNode.GridVariables)
				{
					if (o.IsSelectedKey() || o.ShouldShowInSelectedGrid())
					{
						string name = (string)o.GetEffectiveVariableName();
						bool isInSDT = false;
						// Only leaf SDTItem entries directly under the root are compared. A
						// variable named Id passes only if the root has a leaf item whose Name is
						// exactly Id.
						foreach (ISDTStructureItem sdtItem in sdt.SDTStructure.Root.Items)
						{
							if (sdtItem.IsLeafItem && sdtItem is SDTItem)
							{
								if (((SDTItem)sdtItem).Name == name)
								{
									isInSDT = true;
									break;
								}
							}

						}
						if (!isInSDT)
						{
							output.Add(new OutputError(String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, name), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
					}
				}
			}
			else
			{
				// A node with no child grid gets a single error, and none of the SDT or column
				// checks run.
				output.Add(new OutputError(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name), MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
			}
			return isValid;
		}
		#endregion

		#region IGetHelpPageId

		public override int GetHelpPageId()
		{
			return 19930;
		}
		#endregion

		#endregion

		#endregion
	}
}
