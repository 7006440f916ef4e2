/*
 * Designer node that builds a two-grid multiple selection: the child grid, remove and add image
 * buttons, and a selected grid filled from a collection of the chosen SDT. It renders this layout
 * either as classic table markup (GetWebForm) or as responsive markup (GetAbstractWebForm). It
 * also emits source text for the Add, Remove, Drop, Load and check-all events, and declares the
 * variables those events use. The collection travels between requests in the XMLItems variable.
 * Add, Remove and Drop rebuild Items from it with FromXml and write it back with ToXml. The
 * initialization code sets the reload flag, so the selected grid's Load event rebuilds its rows
 * from Items.
 */
using System;
using System.ComponentModel;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design.ObjectTypeDesigner;
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.Layouts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Diagnostics;
using System.Text;
using Artech.Common.Properties;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT.Helpers;
using Artech.Genexus.Common.Helpers.StructureItems;
using Artech.Genexus.Common.Parts.SDT.StructureItems;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Linq;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{     
	// Registers the node with the designer and declares the private variables, events, subroutines
	// and controls owned by each instance. Every name template embeds {InternalName}, so two nodes
	// with different internal names get distinct generated names. The first argument of each
	// definition is the id this class later passes to GetVariableNameFromId, GetEventNameFromId or
	// GetControlNameFromId.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Private, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Private, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Private, "Reload_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Private, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Private, "XMLItems_{InternalName}", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Private, "{InternalName}Item", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.Private, "{InternalName}Items", true)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'", false)]	
	[MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Remove({InternalName})'", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Add({InternalName})'", true)]
	[MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'IsInCollection({InternalName})'", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Drop", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_Add", true)]
	[ControlDef("AddItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_Remove", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SelectedGrid_{InternalName}", false)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "SelectedUItemsMainTable_{InternalName}", true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// Collection type that holds the selected rows. It types the Items and Item variables in
		// GetVariables. A root that is not a collection makes GetVariables throw and makes
		// InternalValidateData report an error.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Only shown when the root form's generator is not the default enum value. When true,
		// GetSelectedGrid wraps the selected grid in a scrolling section sized by Width and
		// Height.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Read only by GetSelectedGrid, and only when Scroll is true. An empty value adds no
		// HEIGHT parameter to the section.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Same handling as Height. An empty value adds no WIDTH parameter.
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Class name given, as text, to BeginGrid and BeginSimpleGrid for the selected grid. It is
		// read through GetClassType rather than GetPropertyValue.
		[Category("Appearance")]
		[NodePropertyDefinition]
		[Description("Selected Grid Class")]
		[DefaultValue("Grid_WorkWith")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// The default comes from the designer settings through GetDefaultValue. Both form
		// generators use EntityKey.ToString() as the image source.
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// Handled the same way as AddImage, for the button that fires the Remove event.
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// When true, the selected grid gets AllowDrag and AllowDrop, the Drop event gets a body,
		// and GetMethodParameters supplies its parameters. When false, the Drop generator and
		// GetMethodParameters both return null.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Used only by GetAbstractWebForm for the main responsive table. IsVisibleProperty shows
		// it only under the default generator. Its default is parsed from a JSON literal in
		// GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Visibility depends on the root WebFormNode's WebFormGenerator. Scroll, Height and Width
		// appear only when it is not the default enum value, and ResponsiveSizes only when it is,
		// so the two groups never show together. Any other property name throws, and the message
		// carries the name and the node path.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Height" || propertyName == "Width")
			{
				// Scroll is read from the property bag passed in, not from this node's Scroll
				// property. Height and Width therefore follow the bag being edited.
				bool scroll = propertyBag.GetPropertyValue<bool>("Scroll");
				return scroll && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != default(WebFormGenerators_Enum);
			}
			else if (propertyName == "Scroll")
			{
				return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != default(WebFormGenerators_Enum);
			}
			else if (propertyName == "ResponsiveSizes")
			{
				return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == default(WebFormGenerators_Enum);
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// AddImage, RemoveImage and AllowDragAndDrop take their defaults from the form part's
		// WebPanelDesignerSettings, so changing those settings changes the defaults. Every handled
		// name returns true. An unknown name throws instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "AddImage")
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				value = settings.AddImage;
			}
			else if (propertyName == "RemoveImage")
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				value = settings.RemoveImage;
			}
			else if (propertyName == "AllowDragAndDrop")
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				value = settings.AllowDragAndDrop;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				// A new converter and a newly parsed value are produced on every call from the
				// fixed JSON text below.
				ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
				value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}

		// Children are offered in stages. While there is no grid child, only the three grid node
		// types are offered. Once a grid exists, AttributesNode is offered until one has been
		// added. After both exist, the list is empty.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.GetChildByType<BaseGridNode>() == null)
			{
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}
			else if (this.GetChildByType<AttributesNode>() == null)
			{
				yield return typeof(AttributesNode);
			}
		}

		// A node with no children offers the three commands that create its grid from a
		// transaction, a data provider or an SDT. Once a grid child exists it offers
		// CommandGenerateDataSDT. The two checks are independent.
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

		// Sortable is always false. AllowDrag and AllowDrop are added only when AllowDragAndDrop
		// is on. A new dictionary is returned on every call, so callers may mutate it:
		// GetSelectedGrid clears it and reuses it for column parameters.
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

		// First BaseGridNode child, or null when there is none. GetWebForm and GetAbstractWebForm
		// throw, and InternalValidateData reports an error, when it is null. The other generators
		// below assume a grid child is present.
		private BaseGridNode ChildGridNode
		{
			get
			{
				return this.GetChildByType<BaseGridNode>();
			}
		}

		// Classic layout: one table row with three cells, in the order GetRowsCells labels them.
		// The cells hold the child grid, the Remove then Add images, and the XMLItems variable
		// followed by the selected grid. Throws when there is no grid child.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder stringBuilder = new StringBuilder();
				// The outer table is named by the node's InternalName directly, not through a
				// control template.
				stringBuilder.Append(WebForm.BeginTable(this.InternalName, string.Empty));
				stringBuilder.Append("<TR>");

				stringBuilder.Append("<TD valign=\"top\">");
				stringBuilder.Append(ChildGridNode.GetWebForm(webFormPart));
				stringBuilder.Append("</TD>");

				stringBuilder.Append("<TD>");

				// The tooltip goes into "alt" only when it is non-empty. It is also passed as its
				// own argument in every case.
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				WebPanelDesignerSettings designerSettings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				if (!string.IsNullOrEmpty(designerSettings.RemoveImageTooltip))
				{
					parameters.Add("alt", designerSettings.RemoveImageTooltip);
				}
				stringBuilder.Append(WebForm.Image(this.InternalName + "_Remove", "Image_Action", RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), designerSettings.RemoveImageTooltip, parameters));
				// A fresh dictionary is needed here. Reusing the first one would make the second
				// Add("alt") throw on a duplicate key when both tooltips are set.
				parameters = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(designerSettings.AddImageToolTip))
				{
					parameters.Add("alt", designerSettings.AddImageToolTip);
				}
				stringBuilder.Append(WebForm.Image(this.InternalName + "_Add", "Image_Action", AddImage.EntityKey.ToString(),
					this.GetEventNameFromId("Add"), designerSettings.AddImageToolTip, parameters));

				stringBuilder.Append("</TD>");
				stringBuilder.Append("<TD valign=\"top\">");
				// The serialized collection is placed in the form so it comes back with the page.
				// AppendInitializationCode emits code that sets its Visible to False.
				stringBuilder.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				stringBuilder.Append(GetSelectedGrid(webFormPart));
				stringBuilder.Append("</TD>");

				stringBuilder.Append("</TR>");
				stringBuilder.Append(WebForm.EndTable());
				return stringBuilder.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}
		}

		// Builds the selected-grid section. With Scroll true, Width "300px" and Height "", the
		// section gets only WIDTH=300px and the "Section_Scroll" class. Without Scroll, it gets an
		// empty class and no size. Columns are the row checkbox, then each child column that is a
		// key or shown in the selected grid. An AttributesNode child is appended in its own nested
		// section.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();

			Dictionary<string, object> gridParameters = this.GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionParameters = new Dictionary<string, object>();
			string scrollLocation = string.Empty;
			if (Scroll)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					sectionParameters.Add("WIDTH", Width);
				}
				if (!string.IsNullOrEmpty(Height))
				{
					sectionParameters.Add("HEIGHT", Height);
				}
				scrollLocation = "Section_Scroll";
			}
			stringBuilder.Append(WebForm.BeginSection("", scrollLocation, sectionParameters));

			WebPanelDesignerSettings designerSettings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// Under the new check-all style, the grid sits in the second cell of a one-row table
			// whose first cell holds the SelectedCheckAll checkbox.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stringBuilder.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), designerSettings.CheckAllAndGridContainerClass));
				stringBuilder.Append(WebForm.BeginTableRow());
				stringBuilder.Append(WebForm.BeginTableCell());
				stringBuilder.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), designerSettings.CheckAllClass));
				stringBuilder.Append(WebForm.EndTableCell());
				stringBuilder.Append(WebForm.BeginTableCell());
			}

			stringBuilder.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, gridParameters));
			stringBuilder.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// BeginGrid has already rendered the grid parameters, so the dictionary is cleared and
			// reused for columns. Every selected column then gets only ColReadOnly=true, with no
			// Sortable or drag keys.
			gridParameters.Clear();
			gridParameters.Add("ColReadOnly", true);

			IList<IGridVariableNode> list = ChildGridNode.GridVariables;
			foreach (IGridVariableNode gridVariableNode in list)
			{
				if (gridVariableNode.IsSelectedKey() || gridVariableNode.ShouldShowInSelectedGrid())
				{
					// ShouldShowInSelectedGrid is passed as an argument. A key column that is not
					// shown is therefore still emitted.
					stringBuilder.Append(WebForm.GridVariable(gridVariableNode.SelectedVariableName, "Attribute_Grid", gridVariableNode.Description, gridVariableNode.ShouldShowInSelectedGrid(), null, gridParameters));
				}
			}
			stringBuilder.Append(WebForm.EndGrid());

			// Closes the wrapper opened earlier under the same condition. Both checks must agree
			// for the tags to balance.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stringBuilder.Append(WebForm.EndTableCell());
				stringBuilder.Append(WebForm.EndTableRow());
				stringBuilder.Append(WebForm.EndTable());
			}

			// Placed inside the outer section, so the attributes form sits below the grid in the
			// same cell.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				stringBuilder.Append(WebFormHelper.BeginSection());
				stringBuilder.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				stringBuilder.Append(WebFormHelper.EndSection());
			}
			stringBuilder.Append(WebFormHelper.EndSection());
			return stringBuilder.ToString();
		}

		// Responsive counterpart of GetWebForm. The main table uses ResponsiveSizes and has one
		// row with three cells: the child grid at the top, a nested actions table with a Remove
		// row then an Add row, and a table holding XMLItems beside the selected grid. Throws when
		// there is no grid child.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder stringBuilder = new StringBuilder();
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				// Main Multiple Selection Table

				stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));

				stringBuilder.Append(WebLayoutHelper.BeginTableRow());

				// Original Grid cell
				stringBuilder.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				stringBuilder.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());

				// Selectors buttons cell
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				// Selectors buttons table
				stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());

				// In this layout the tooltip fills both "alt" and "title" when it is non-empty.
				// "eventGX" is added in every case and carries the name of the event the image
				// fires.
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					parameters.Add("alt", settings.RemoveImageTooltip);
					parameters.Add("title", settings.RemoveImageTooltip);
				}
				parameters.Add("eventGX", this.GetEventNameFromId("Remove"));

				stringBuilder.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), parameters));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());

				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				// A new dictionary is needed so the Add image's keys do not collide with the
				// Remove image's keys.
				parameters = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					parameters.Add("alt", settings.AddImageToolTip);
					parameters.Add("title", settings.AddImageToolTip);
				}
				parameters.Add("eventGX", this.GetEventNameFromId("Add"));
				stringBuilder.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), parameters));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());


				stringBuilder.Append(WebLayoutHelper.EndResponsiveTable());
				stringBuilder.Append(WebLayoutHelper.EndTableCell());

				// Selected Grid cell
				stringBuilder.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				stringBuilder.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				stringBuilder.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				stringBuilder.Append(GetAbstractSelectedGrid(webFormPart, settings));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
				stringBuilder.Append(WebLayoutHelper.EndTable());
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());

				stringBuilder.Append(WebLayoutHelper.EndResponsiveTable());
				return stringBuilder.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}
		}

		// Public, and takes its settings from the caller. Row one of the container table holds the
		// optional check-all wrapper and the simple grid. Row two exists only when an
		// AttributesNode child exists and holds that node's form in its own responsive table.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder stringBuilder = new StringBuilder();

			Dictionary<string, object> gridParameters = this.GetPropertiesForSelectedGrid();
			stringBuilder.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			stringBuilder.Append(WebLayout.BeginTableRow());
			stringBuilder.Append(WebLayout.BeginTableCell());
			// Same check-all wrapper as in GetSelectedGrid. "labelPosition" None renders the
			// header checkbox without a label.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stringBuilder.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters["labelPosition"] = "None";
				stringBuilder.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, parameters));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
			}

			stringBuilder.Append(WebLayout.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, gridParameters));

			// Used only for the row checkbox column.
			Dictionary<string, object> parameters1 = new Dictionary<string, object>();
			parameters1["ColumnClass"] = "LanviRaGridColumn";
			stringBuilder.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, parameters1));

			IList<IGridVariableNode> list = ChildGridNode.GridVariables;
			foreach (IGridVariableNode gridVariableNode in list)
			{
				if (!gridVariableNode.IsSelectedKey() && !gridVariableNode.ShouldShowInSelectedGrid())
				{
					continue;
				}

				// A VariableNode starts from its own grid-variable properties, so its settings
				// carry over. Other IGridVariableNode types start empty. The four keys below are
				// set through the indexer, so they overwrite any keys copied from the node instead
				// of throwing on duplicates.
				Dictionary<string, object> parameters;
				if (gridVariableNode is VariableNode)
				{
					parameters = ((VariableNode)gridVariableNode).GetPropertiesForGridVariable();
				}
				else
				{
					parameters = new Dictionary<string, object>();
				}
				
				parameters["ReturnOnClick"] = false;
				parameters["ColReadOnly"] = true;
				// Classes come from the node's four screen-size flags. They are joined with single
				// spaces, so two returned classes become one "a b" value.
				parameters["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, gridVariableNode.ShowInExtraSmall, gridVariableNode.ShowInSmall, gridVariableNode.ShowInMedium, gridVariableNode.ShowInLarge).ToArray());
				parameters["ColVisible"] = gridVariableNode.Visible;

				stringBuilder.Append(WebLayout.SimpleGridVariable(gridVariableNode.SelectedVariableName, "Attribute_Grid", gridVariableNode.Description, null, parameters));
			}
			stringBuilder.Append(WebLayout.EndSimpleGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
				stringBuilder.Append(WebLayoutHelper.EndTable());
			}
			stringBuilder.Append(WebLayoutHelper.EndTableCell());
			stringBuilder.Append(WebLayoutHelper.EndTableRow());

			// The attributes row is added after the grid row closes, so it stacks below the grid
			// inside the same container.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				stringBuilder.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
				stringBuilder.Append(WebLayoutHelper.EndResponsiveTable());
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
			}
			stringBuilder.Append(WebLayoutHelper.EndResponsiveTable());

			return stringBuilder.ToString();
		}

		#region Methods

		// One static body serves both hook subroutines. It emits only a comment line, so each hook
		// is generated empty for the user to fill. Add and Drop call U_AddMultipleSelection, and
		// Remove calls U_RemoveMultipleSelection.
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return stringBuilder.ToString();
		}

		// Drop event body, or null when drag-and-drop is off. The emitted code rebuilds Items and
		// runs IsInCollection. When the row is absent, it fills a new Item from the dropped
		// values, adds it and re-serializes. It then clears the child grid's ItemSelected, runs
		// the add hook, and refreshes both grids under smooth UX.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (!AllowDragAndDrop)
			{
				return null;
			}

			bool hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
			StringBuilder stringBuilder = new StringBuilder();

			// The format arguments are swapped ({1} before {0}), so the text reads
			// Items.FromXml(XMLItems). For InternalName Cust and the templates above, that is
			// &CustItems.FromXml(&XMLItems_Cust).
			stringBuilder.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			stringBuilder.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
			// InCollection is looked up on the root form node, not on this node. IsInCollection
			// sets it.
			stringBuilder.AppendFormat("If not &{0}\r\n", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
			stringBuilder.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.ShouldShowInSelectedGrid() || node.IsSelectedKey())
				{
					// The right side uses the column's InternalName, which matches the Drop
					// parameter names built by GetMethodParameters. Add uses
					// GetEffectiveVariableName instead.
					stringBuilder.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), node.InternalName);
				}
			}
			stringBuilder.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			stringBuilder.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			stringBuilder.AppendLine("EndIf");
			stringBuilder.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			stringBuilder.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));

			// The child grid appends its own remove-item code into the same builder, after the
			// hook call.
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				this.ChildGridNode.GenerateRemoveItemSubroutine(stringBuilder);
			}
			// Under smooth UX, the child grid's "Grid" control and this node's selected grid are
			// refreshed explicitly.
			if (hasSmoothUX)
			{
				stringBuilder.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				stringBuilder.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return stringBuilder.ToString();
		}

		// Generated with an empty body. SelectedGridLoad calls it once per rebuilt row, after the
		// key and shown columns have been assigned.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Load event with two modes, chosen by SelectedGrid_Reload. When the flag is False, each
		// existing line of the selected grid is loaded again as it is. When it is True, rows are
		// rebuilt from Items using LoadCount as a one-based index.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Under the new check-all style, the header checkbox is reset to False on every load.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
			}
			// Example with two items: the count goes 1 then 2, loading two rows, and at 3 it
			// exceeds Count and exits. With an empty collection it exits at 1 and loads no rows.
			stringBuilder.AppendFormat("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload"));
			stringBuilder.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId("GridSelectedItems"));
			stringBuilder.Append("\r\n\t\tLoad");
			stringBuilder.Append("\r\n\tEndFor");
			stringBuilder.Append("\r\nElse");
			stringBuilder.AppendFormat("\r\n\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));

			stringBuilder.Append("\r\n\tDo While True");
			stringBuilder.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			stringBuilder.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
			stringBuilder.Append("\r\n\t\t\texit");
			stringBuilder.AppendLine("\r\n\t\tEndIf");
			// Under the new style, each rebuilt row starts with its checkbox cleared.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}
			
			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
				{
					// Fills each key or shown column's selected-grid variable from the current
					// item's field of the same InternalName.
					stringBuilder.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", node.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), node.InternalName);
				}
			}
			stringBuilder.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			stringBuilder.Append("\r\n\t\tLoad");
			stringBuilder.AppendLine("\r\n\tEndDo");
			stringBuilder.Append("\r\nEndIf");
			
			return stringBuilder.ToString();
		}

		// Sets the root's InCollection to False, then scans Items. On the first item whose key
		// fields all equal the current effective variables, it sets True and exits. For keys
		// CustId and OrderId the condition reads &CustId = &Item.CustId And &OrderId =
		// &Item.OrderId, assuming effective names equal internal names.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("&{0} = False\r\n", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
			stringBuilder.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			stringBuilder.Append("\tIf ");

			List<string> conditions = new List<string>();
			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.IsSelectedKey())
				{
					conditions.Add(string.Format("&{0} = &{1}.{2}", node.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), node.InternalName));
				}
			}
			// Only key columns enter the condition. InternalValidateData reports an error when
			// there is no key column, which would otherwise leave the If with no condition.
			stringBuilder.AppendLine(string.Join(" And ", conditions.ToArray()));

			stringBuilder.AppendFormat("\t\t&{0} = True\r\n", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
			stringBuilder.AppendLine("\t\texit");
			stringBuilder.Append("\tEndIf" + "\r\n");
			stringBuilder.Append("EndFor\r\n");
			return stringBuilder.ToString();
		}

		// Header click under the new check-all style: each line whose checkbox differs from the
		// header is set to the header's value. Returns null under the old style, which uses the
		// script title from AppendSelectedGridCheckallCode.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				stringBuilder.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
				stringBuilder.AppendLine("EndIf");
				stringBuilder.AppendLine("EndFor");
				return stringBuilder.ToString();
			}
			else
			{
				return null;
			}
		}

		// Row click under the new style. The emitted code sets the header to True and then to
		// False if any row is unchecked. The header ends True only when every row is checked, and
		// with no rows it stays True.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = True");
				stringBuilder.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				stringBuilder.AppendLine("If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
				stringBuilder.AppendLine("EndIf");
				stringBuilder.AppendLine("EndFor");
				return stringBuilder.ToString();
			}
			else
			{
				return null;
			}
		}

		// Remove event body. It rebuilds Items, then for each checked line finds the first item
		// whose key fields match that line's selected variables. It removes that item by its
		// IndexOf position, re-serializes, runs the remove hook, and refreshes both grids under
		// smooth UX.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			stringBuilder.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			stringBuilder.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// LoadCount is reused as a scratch index. It starts at 0 for each checked line, so
			// when no item matches it stays 0 and the Remove is skipped.
			stringBuilder.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			stringBuilder.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			stringBuilder.Append("\r\n\t\t\tIf ");

			List<string> itemFields = new List<string>();
			IList<IGridVariableNode> list = this.ChildGridNode.GridVariables;
			foreach (IGridVariableNode node in list)
			{
				if (node.IsSelectedKey())
				{
					// Matching uses SelectedVariableName, the selected grid's row values.
					// IsInCollection uses GetEffectiveVariableName instead.
					itemFields.Add(string.Format("&{0} = &{1}.{2}", node.SelectedVariableName, this.GetVariableNameFromId("Item"), node.InternalName));
				}
			}

			stringBuilder.Append(string.Join(" And ", itemFields.ToArray()));

			stringBuilder.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			stringBuilder.Append("\r\n\t\t\t\texit");
			stringBuilder.Append("\r\n\t\t\tEndIf");
			stringBuilder.Append("\r\n\t\tEndFor");
			stringBuilder.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			stringBuilder.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			stringBuilder.Append("\r\n\t\tEndIf");
			stringBuilder.Append("\r\n\tEndIf");
			stringBuilder.Append("\r\nEndFor");
			// Clears the row checkbox variable after the loop. The updated collection is then
			// written back before the hook runs.
			stringBuilder.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			stringBuilder.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			stringBuilder.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));

			if (hasSmoothUX)
			{
				stringBuilder.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				stringBuilder.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return stringBuilder.ToString();
		}

		// Add event body. It iterates the child grid's selected rows through its multirow iterator
		// (Reset, GetNext, loop while MultiRowHasNext), appending one Item per row. It then
		// serializes, runs the add hook and refreshes under smooth UX. The field source depends on
		// ShouldGenerateNewRowSelection.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			// The else branch copies from each column's effective variable name and finally clears
			// the child's ItemSelected flag.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				string scope = settings.AddActionRowSelectionScope;

				// New row-selection path: the scope comes from AddActionRowSelectionScope.
				// BaseStandaloneAction emits the scope code before the loop and the clear code
				// after it.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(stringBuilder, this.ChildGridNode, scope);
				stringBuilder.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				stringBuilder.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				stringBuilder.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

				// On this path a column is copied only when it also has
				// GenerateRowSelectionVariable, and its value comes from
				// GridRowSelectionVariableName.
				foreach (IGridVariableNode node in ChildGridNode.GridVariables)
				{
					if ((node.ShouldShowInSelectedGrid() || node.IsSelectedKey()) && node.GenerateRowSelectionVariable)
					{
						stringBuilder.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + node.InternalName + " = &" + node.GridRowSelectionVariableName);
					}
				}

				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				stringBuilder.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				stringBuilder.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(stringBuilder, this.ChildGridNode, scope);
			}
			else
			{
				stringBuilder.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				stringBuilder.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				stringBuilder.AppendFormat("Do While &{0} = True\r\n", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				stringBuilder.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));

				foreach (IGridVariableNode node in ChildGridNode.GridVariables)
				{
					if (node.ShouldShowInSelectedGrid() || node.IsSelectedKey())
					{
						stringBuilder.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), node.InternalName, node.GetEffectiveVariableName());
					}
				}

				stringBuilder.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				stringBuilder.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				stringBuilder.Append("EndDo\r\n");
				stringBuilder.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}
			stringBuilder.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			stringBuilder.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			// The second ToXml, after the hook, also captures any change the hook makes to Items.
			stringBuilder.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			if (hasSmoothUX)
			{
				stringBuilder.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				stringBuilder.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return stringBuilder.ToString();
		}
		#endregion

		#region Variables

		// Returns null whenever drag-and-drop is off, and for every method other than the Drop
		// event. Example: CustId (key), CustName (shown) and Notes (neither) yield "&CustId,
		// &CustName".
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!AllowDragAndDrop)
			{
				return null;
			}
			else if (method.InternalId == "SelectedGridDrop")
			{
				// Drop parameters are the key columns and the columns shown in the selected grid,
				// passed in grid order.
				return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
			}
			return null;
		}
		
		// Always false for every method of this node.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Emits, in order: the old-style check-all title code, a blank line, the rebuild of Items
		// from XMLItems, and the reload flag set to True so the next Load rebuilds rows from
		// Items. Last, it hides the XMLItems variable.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Runs only under the old check-all style. It makes the row checkbox column's title a raw
		// checkbox that calls checkallgrid with the variable's own name.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// TitleFormat is set before Title, and the class argument is string.Empty.
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		// An iterator, so the exception for a missing or non-collection SDT is raised on the first
		// MoveNext, not at the call. A null part yields nothing. The ids yielded match the
		// VariableDef ids, and SelectedCheckAll is yielded only under the new check-all style.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts == null)
			{
				yield break;
			}

			SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

			Variable variable = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(variable, sdt);
			yield return new FormVariable(variable, "Items");

			variable = new Variable(varParts);
			// The item level is looked up as the SDT name plus "Item". For an SDT named Customers,
			// that is CustomersItem.
			CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdt.Name + "Item");
			yield return new FormVariable(variable, "Item");

			variable = new Variable(varParts);
			variable.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(variable, "XMLItems");

			variable = new Variable(varParts);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "SelectedGrid_Reload");

			variable = new Variable(varParts);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

			variable = new Variable(varParts);
			variable.Type = eDBType.INT;
			yield return new FormVariable(variable, "SelectedGrid_LoadCount");

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				variable = new Variable(varParts);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "SelectedCheckAll");
			}
		}

		#endregion

		#region IGetRowsCells Members

		// One row of three labels, matching the three cells produced by both form generators.
		public string[][] GetRowsCells()
		{
			return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}

		#endregion

		public override int GetHelpPageId()
		{
			//HelpPageId for Multiple Selection Node
			return 19930;
		}

		// A missing grid is reported and returns false at once, since every later check reads the
		// grid. The other checks each add an error but keep validating. Key and visible presence
		// are OR-accumulated over all columns.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			if (this.ChildGridNode == null)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(
						LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound,
						MessageLevel.Error,
						new FormDesignerPosition(this)
						));

				return false;
			}

			// A root that is not a collection is reported with the SDT property as the position,
			// and validation continues.
			SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(
					LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection,
					MessageLevel.Error,
					new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)
					));

				isValid = false;
			}
			
			bool hasKeyVariable = false;
			bool hasVisibleVariable = false;
			
			foreach (IGridVariableNode gridVariableNode in this.ChildGridNode.GridVariables)
			{
				hasKeyVariable |= gridVariableNode.IsSelectedKey();
				hasVisibleVariable |= gridVariableNode.ShouldShowInSelectedGrid();
			}

			if (!hasKeyVariable)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(
					LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey,
					MessageLevel.Error,
					new FormDesignerPosition(this.ChildGridNode)
					));

				isValid = false;
			}

			if (!hasVisibleVariable)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(
					LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable,
					MessageLevel.Error,
					new FormDesignerPosition(this.ChildGridNode)
					));

				isValid = false;
			}

			// Each key or shown column's effective name must equal the Name of a leaf SDTItem
			// directly under the root. string.Equals is ordinal and case-sensitive, and items
			// nested under sub-levels are not searched.
			foreach (IGridVariableNode gridVariableNode in this.ChildGridNode.GridVariables)
			{
				if (gridVariableNode.IsSelectedKey() || gridVariableNode.ShouldShowInSelectedGrid())
				{
					string gridVariableName = gridVariableNode.GetEffectiveVariableName();
					bool found = false;
					foreach (ISDTStructureItem item in sdt.SDTStructure.Root.Items)
					{
						if (item.IsLeafItem && item is SDTItem && string.Equals(((SDTItem)item).Name, gridVariableName))
						{
							found = true;
							break;
						}
					}
					
					// Stops at the first unmatched column, so one pass reports at most one
					// mismatch. Example: a column CustName against an SDT field CustomerName gives
					// an error naming CustName.
					if (!found)
					{
						output.Add(new Jalnora.Common.Diagnostics.OutputError(
							string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, gridVariableName),
							MessageLevel.Error,
							new FormDesignerPosition(this)
							));

						return false;
					}
				}
			}

			return isValid;
		}
	}
}
