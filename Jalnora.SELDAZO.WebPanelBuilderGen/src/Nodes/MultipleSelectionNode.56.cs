/*
 * Designer node that places a source grid child beside a second grid of selected rows and
 * generates both the form markup and the GeneXus event code that moves rows between them. Selected
 * rows are held in an SDT collection variable. The generated Add, Remove and Drop events rebuild
 * that collection from an XML string variable placed on the form, change it, and write it back
 * with ToXml. Remove and Drop find existing items by the child grid's key variables, and the Load
 * event refills the selected grid from the collection. GetVariables declares these variables, and
 * InternalValidateData warns when the grid, its keys or the SDT members do not line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
using Awp = Artech.Genexus.Common.Helpers.WebLayout;
using Awf = Artech.Genexus.Common.Helpers.WebForm;
using Ahp = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using Ahf = Jalnora.SELDAZO.Common.Helpers.WebFormHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// This node provides functionality to select rows in a grid and move the selected rows to another grid.
	/// </summary>
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.NODE_AND_ANCESTOR, "Reload_{InternalName}")]
	[VariableDef("Items", VariableVisibilityType_Enum.NODE_AND_ANCESTOR, "{InternalName}Items", true)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.NODE_AND_ANCESTOR, "SelectedGridLoadCount_{InternalName}")]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.NODE_AND_ANCESTOR, "SelectedGridMultiRowItemSelected_{InternalName}")]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.NODE_AND_ANCESTOR, "SelectedCheckAll_{InternalName}")]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.CODE_AND_PARAMS, MethodVisibilityType_Enum.CHILDLESS_ONLY, "'U_RemoveMultipleSelection({InternalName})'")]
	[MethodDef("LoadOtherColumns", MethodType_Enum.CODE_AND_PARAMS, MethodVisibilityType_Enum.CHILDLESS_ONLY, "'U_LoadSelectedGridRowVars({InternalName})'")]
	[MethodDef("SelectedGridDrop", MethodType_Enum.CODE, MethodVisibilityType_Enum.PARENT_SIBLING_AND_CHILD, "SelectedGrid_{InternalName}.Drop", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.LAYOUT_CONTROL, ControlVisibilityType_Enum.NODE_AND_ANCESTOR, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.LAYOUT_CONTROL, ControlVisibilityType_Enum.NODE_AND_ANCESTOR, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.LAYOUT_CONTROL, ControlVisibilityType_Enum.NODE_AND_ANCESTOR, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.LAYOUT_CONTROL, ControlVisibilityType_Enum.NODE_AND_ANCESTOR, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[MethodDef("Remove", MethodType_Enum.CODE, MethodVisibilityType_Enum.PARENT_SIBLING_AND_CHILD, "'Remove({InternalName})'", true)]
	[MethodDef("CheckAll", MethodType_Enum.CODE, MethodVisibilityType_Enum.PARENT_SIBLING_AND_CHILD, "&SelectedCheckAll_{InternalName}.Click", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.LAYOUT_CONTROL, ControlVisibilityType_Enum.NODE_AND_ANCESTOR, "SelectedUItemsMainTable_{InternalName}", true)]
	[MethodDef("Add", MethodType_Enum.CODE, MethodVisibilityType_Enum.PARENT_SIBLING_AND_CHILD, "'Add({InternalName})'", true)]
	[MethodDef("IsInCollection", MethodType_Enum.CODE_AND_PARAMS, MethodVisibilityType_Enum.PARENT_SIBLING_AND_CHILD, "'IsInCollection({InternalName})'")]
	[MethodDef("SelectedGridLoad", MethodType_Enum.CODE, MethodVisibilityType_Enum.PARENT_SIBLING_AND_CHILD, "SelectedGrid_{InternalName}.Load")]
	[MethodDef("SelectedClick", MethodType_Enum.CODE, MethodVisibilityType_Enum.PARENT_SIBLING_AND_CHILD, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[ControlDef("RemoveItem", ControlType_Enum.WEB_CONTROL, ControlVisibilityType_Enum.NODE_AND_ANCESTOR, "{InternalName}_Add", true)]
	[ControlDef("AddItem", ControlType_Enum.WEB_CONTROL, ControlVisibilityType_Enum.NODE_AND_ANCESTOR, "{InternalName}_Remove", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.NODE_AND_ANCESTOR, "XMLItems_{InternalName}")]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.LAYOUT_CONTROL, ControlVisibilityType_Enum.NODE_AND_ANCESTOR, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[VariableDef("Item", VariableVisibilityType_Enum.NODE_AND_ANCESTOR, "{InternalName}Item", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.WEB_CONTROL, ControlVisibilityType_Enum.NODE_AND_ANCESTOR, "SelectedGrid_{InternalName}")]

	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// Sets the SDT that will be displayed on the selected grid.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get
			{
				// The referenced SDT must have a collection root: GetVariables throws and
				// InternalValidateData warns otherwise. Its level named after the SDT plus "Item"
				// types the single-item variable.
				return GetPropertyValue<KBObjectReference>(nameof(SDT));
			}
			set
			{
				SetPropertyValue(nameof(SDT), value);
			}
		}

		#region Grid properties

		/// <summary>
		/// Gets or sets if the selected grid is scrollable.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool Scroll
		{
			get
			{
				// When true, the classic web form wraps the selected grid in a Section_Scroll
				// section; the abstract form ignores it. It also decides whether Height and Width
				// are shown.
				return GetPropertyValue<bool>(nameof(Scroll));
			}
			set
			{
				SetPropertyValue(nameof(Scroll), value);
			}
		}

		/// <summary>
		/// Gets or sets the selected grid height (in pixels).
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver(nameof(Scroll))]
		public string Height
		{
			get
			{
				// Passed as the section's HEIGHT only when Scroll is on and the text is not empty,
				// so an empty value leaves the height unset.
				return GetPropertyValue<string>(nameof(Height));
			}
			set
			{
				SetPropertyValue(nameof(Height), value);
			}
		}

		/// <summary>
		/// Gets or sets the selected grid width (in pixels).
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver(nameof(Scroll))]
		public string Width
		{
			get
			{
				// Same rule as Height, sent as the section's WIDTH.
				return GetPropertyValue<string>(nameof(Width));
			}
			set
			{
				SetPropertyValue(nameof(Width), value);
			}
		}

		#endregion

		#region Theme

		/// <summary>
		/// Gets or sets the class of the selected grid.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		[DefaultValue("Grid_WorkWith")]
		public ClassType Theme
		{
			get
			{
				// Read through GetClassType and passed as text to both grid builders, so the
				// classic and abstract selected grids share one class.
				return GetClassType(this, nameof(Theme));
			}
			set
			{
				SetPropertyValue(nameof(Theme), value);
			}
		}

		#endregion

		#region Images

		// Image for the Add action. Its default comes from the designer settings through
		// GetDefaultValue, and its EntityKey is what both forms write into the image control.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>(nameof(AddImage));
			}
			set
			{
				SetPropertyValue(nameof(AddImage), value);
			}
		}

		// Remove counterpart of AddImage, with the same default source and the same use in both
		// forms.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>(nameof(RemoveImage));
			}
			set
			{
				SetPropertyValue(nameof(RemoveImage), value);
			}
		}

		#endregion

		// Turning this on adds AllowDrag and AllowDrop to the selected grid, makes the Drop event
		// generate code, and gives that event parameters. Its default comes from the settings.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get
			{
				return GetPropertyValue<bool>(nameof(AllowDragAndDrop));
			}
			set
			{
				SetPropertyValue(nameof(AllowDragAndDrop), value);
			}
		}

		// Used only by the abstract form, as the sizes of the outer responsive table, and shown
		// only when the root uses the Smooth generator. Its default is parsed from a fixed JSON
		// string in GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes));
			}
			set
			{
				SetPropertyValue(nameof(ResponsiveSizes), value);
			}
		}

		#endregion

		#region INodeIsVisibleProperty

		/// <summary>
		/// Defines when each property is visible.
		/// </summary>
		/// <param name="propertyName">Name of the property to check.</param>
		/// <param name="propertyBag">Properties of this node.</param>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every case reads the root node's WebFormGenerator, so the classic sizing properties
			// and ResponsiveSizes are never editable together: Scroll, Height and Width hide under
			// Smooth, and ResponsiveSizes shows only under Smooth. Any other name throws, so a new
			// property with a visibility resolver needs its own case here.
			switch (propertyName)
			{
				case nameof(Height):
					// Scroll is read from the passed property bag, not through the Scroll property
					// of this node.
					return propertyBag.GetPropertyValue<bool>(nameof(Scroll)) && (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Smooth;
				case nameof(Width):
					return propertyBag.GetPropertyValue<bool>(nameof(Scroll)) && (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Smooth;
				case nameof(Scroll):
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Smooth;
				case nameof(ResponsiveSizes):
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Smooth;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region INodeGetDefaultValue

		/// <summary>
		/// Define default values for the specified properties.
		/// </summary>
		/// <param name="propertyName">Name of the property to return the default value.</param>
		/// <param name="properties">Node properties.</param>
		/// <param name="value">The value to be set if this method returns true.</param>
		/// <returns>Returns if the propertyName has a default value that should be set.</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Settings are read on each call, so the AddImage, RemoveImage and AllowDragAndDrop
			// defaults follow the current designer settings.
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case nameof(AddImage):
					value = settings.AddImage;
					return true;
				case nameof(RemoveImage):
					value = settings.RemoveImage;
					return true;
				case nameof(ResponsiveSizes):
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					// The JSON describes two scales, sm and lg, each with one row of two cells;
					// the converter turns it into the ResponsiveSizes value.
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				case nameof(AllowDragAndDrop):
					value = settings.AllowDragAndDrop;
					return true;
				default:
					// Reached for any property name without a case above.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion
		/// <summary>
		/// Gets the supported types of the children of this node. This method is used by GeneXus to
		/// build the add child menu in GeneXus
		/// </summary>
		/// <returns>The supported types of children.</returns>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// At most one grid child and one AttributesNode child are offered. Once a grid of any
			// kind exists, no grid type is offered again, because ChildGridNode reads only one
			// grid child.
			if (GetChildByType<BaseGridNode>() == null)
			{
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}
			if (GetChildByType<AttributesNode>() == null)
				yield return typeof(AttributesNode);
		}

		/// <summary>
		/// Gets a list of commands that can be executed over this element.
		/// </summary>
		/// <returns>List of commands to be implemented.</returns>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The three add-grid commands appear only while the node has no children at all, so an
			// AttributesNode added first also hides them. GenerateDataSDT appears once any grid
			// child exists.
			if (Children.Count == 0)
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
			}
			if (GetChildByType<BaseGridNode>() != null)
				yield return new CommandGenerateDataSDT();
		}

		// Returns a new dictionary on each call because callers hand it to the grid builder, and
		// GetSelectedGrid then clears and reuses it for column properties. Sortable is always
		// false; the drag pair is added only with AllowDragAndDrop.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> Properties = new Dictionary<string, object>();
			Properties.Add("Sortable", false);
			if (AllowDragAndDrop)
			{
				Properties.Add("AllowDrag", true);
				Properties.Add("AllowDrop", true);
			}
			return Properties;
		}

		// Finds the grid child of any grid type. This is null when there is no grid child, so
		// callers check for the grid first.
		private BaseGridNode ChildGridNode
		{
			get
			{
				// GetChildByType returns null instead of throwing when no child is a grid.
				return GetChildByType<BaseGridNode>();
			}
		}

		#region WebForm

		/// <summary>
		/// This method is called by GeneXus whenever this particular part of this element should be generated.
		/// </summary>
		/// <param name="webFormPart">WebForm part of this element.</param>
		/// <returns>The web representation of this element.</returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Without a grid child there is nothing to select from, so this throws instead of
			// emitting markup, and ChildGridNode is not null below.
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder response = new StringBuilder();

				// Builds one table row with three cells: the source grid, the Remove and Add
				// images, and the selected grid together with the XML state variable.
				response.Append(Awf.BeginTable(InternalName, string.Empty));
				response.Append("<TR>");

				response.Append("<TD valign=\"top\">");
				response.Append(ChildGridNode.GetWebForm(webFormPart));
				response.Append("</TD>");

				response.Append("<TD>");

				Dictionary<string, object> Properties = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				// alt is set only for a non-empty tooltip, while the tooltip itself is always
				// passed to the image builder.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					Properties.Add("alt", settings.RemoveImageTooltip);
				}
				// The Remove image is named InternalName_Remove and fires the Remove event, whose
				// body GenerateRemoveMethod supplies.
				response.Append(Awf.Image(string.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(),
					GetEventNameFromId("Remove"), settings.RemoveImageTooltip, Properties));

				// A fresh dictionary keeps the Remove image's alt from carrying over to the Add
				// image.
				Properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					Properties.Add("alt", settings.AddImageToolTip);
				}
				response.Append(Awf.Image(string.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(),
					GetEventNameFromId("Add"), settings.AddImageToolTip, Properties));

				response.Append("</TD>");

				response.Append("<TD valign=\"top\">");
				// XMLItems sits on the form because the generated events read and write the
				// collection through it; AppendInitializationCode hides it.
				response.Append(Awf.Variable(GetVariableNameFromId("XMLItems")));

				response.Append(GetSelectedGrid(webFormPart));
				response.Append("</TD>");

				response.Append("</TR>");
				response.Append(Awf.EndTable());
				return response.ToString();
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
		}

		// Produces the classic selected grid: a section, an optional check-all table around the
		// grid, the grid columns, and the AttributesNode markup when that child exists.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder dungen = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
			string sectionClass = string.Empty;
			// Scroll adds the Section_Scroll class, while Width and Height are added only when not
			// empty, so a scrolling section may carry neither.
			if (Scroll)
			{
				if (!string.IsNullOrEmpty(Width))
					sectionProperties.Add("WIDTH", Width);
				if (!string.IsNullOrEmpty(Height))
					sectionProperties.Add("HEIGHT", Height);
				sectionClass = "Section_Scroll";
			}
			dungen.Append(Awf.BeginSection("", sectionClass, sectionProperties));

			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// With the new check-all, the grid sits in the second cell of a table whose first cell
			// holds the SelectedCheckAll variable. The same condition after EndGrid closes that
			// table, so both checks must stay in step.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				dungen.Append(Awf.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				dungen.Append(Awf.BeginTableRow());
				dungen.Append(Awf.BeginTableCell());
				dungen.Append(Awf.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				dungen.Append(Awf.EndTableCell());
				dungen.Append(Awf.BeginTableCell());
			}

			dungen.Append(Awf.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0,
				Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Report, null, null, properties));
			// The first column is the per-row selection checkbox that Remove and CheckAll read.
			dungen.Append(Awf.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// The grid-level dictionary is emptied and reused for every copied column, so each of
			// those columns is read-only.
			properties.Clear();
			properties.Add("ColReadOnly", true);

			foreach (IGridVariableNode gridVarNode in ChildGridNode.GridVariables)
			{
				// Only key columns and columns marked for the selected grid are copied. The show
				// flag is passed along, so a key column not marked to show is still written out
				// with that flag.
				if (gridVarNode.IsSelectedKey() || gridVarNode.ShouldShowInSelectedGrid())
					dungen.Append(Awf.GridVariable(gridVarNode.SelectedVariableName, "Attribute_Grid", gridVarNode.Description, gridVarNode.ShouldShowInSelectedGrid(), null, properties));
			}

			dungen.Append(Awf.EndGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				dungen.Append(Awf.EndTableCell());
				dungen.Append(Awf.EndTableRow());
				dungen.Append(Awf.EndTable());
			}

			// The AttributesNode markup gets its own section under the grid.
			if (GetChildByType<AttributesNode>() != null)
			{
				dungen.Append(Ahf.BeginSection());
				dungen.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				dungen.Append(Ahf.EndSection());
			}

			dungen.Append(Ahf.EndSection());
			return dungen.ToString();
		}

		#endregion

		#region Abstract WebForm

		/// <summary>
		/// This method is called by GeneXus whenever this particular part of this element should be generated.
		/// </summary>
		/// <param name="webFormPart">Abstract web part of this element.</param>
		/// <returns>The Abstract web representation of this element.</returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder abstractWebForm = new StringBuilder();
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				//we open a table with 3 columns:
				//1 - original grid, 2 - selector buttons, 3 - selected grid 
				abstractWebForm.Append(Ahp.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				abstractWebForm.Append(Ahp.BeginTableRow());

				//First cell - original grid
				abstractWebForm.Append(Ahp.BeginTableCell("", "", -1, -1, "", "top"));
				abstractWebForm.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				abstractWebForm.Append(Ahp.EndTableCell());

				//Second cell - selector buttons
				abstractWebForm.Append(Ahp.BeginTableCell());
				// The buttons cell holds a nested responsive table with no sizes, with Remove on
				// the first row and Add on the second.
				abstractWebForm.Append(Ahp.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				abstractWebForm.Append(Ahp.BeginTableRow());
				abstractWebForm.Append(Ahp.BeginTableCell());
				Dictionary<string, object> properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}
				// eventGX names the event the image fires; alt and title are set only for a
				// non-empty tooltip.
				properties.Add("eventGX", GetEventNameFromId("Remove"));
				abstractWebForm.Append(Ahp.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), properties));
				abstractWebForm.Append(Ahp.EndTableCell());
				abstractWebForm.Append(Ahp.EndTableRow());
				abstractWebForm.Append(Ahp.BeginTableRow());
				abstractWebForm.Append(Ahp.BeginTableCell());
				// A fresh dictionary keeps Remove's tooltip and event from leaking into the Add
				// image.
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
				}
				properties.Add("eventGX", GetEventNameFromId("Add"));
				abstractWebForm.Append(Ahp.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), properties));
				abstractWebForm.Append(Ahp.EndTableCell());
				abstractWebForm.Append(Ahp.EndTableRow());
				abstractWebForm.Append(Ahp.EndResponsiveTable());
				abstractWebForm.Append(Ahp.EndTableCell());

				//Third cell - selected grid
				abstractWebForm.Append(Ahp.BeginTableCell("", "", -1, -1, "", "top"));
				// The third cell holds a table with XMLItems in its first cell and the selected
				// grid in its second.
				abstractWebForm.Append(Ahp.BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				abstractWebForm.Append(Ahp.BeginTableRow());
				abstractWebForm.Append(Ahp.BeginTableCell());
				abstractWebForm.Append(Ahp.Variable(GetVariableNameFromId("XMLItems")));
				abstractWebForm.Append(Ahp.EndTableCell());
				abstractWebForm.Append(Ahp.BeginTableCell());

				abstractWebForm.Append(GetAbstractSelectedGrid(webFormPart, settings));

				abstractWebForm.Append(Ahp.EndTableCell());
				abstractWebForm.Append(Ahp.EndTableRow());
				abstractWebForm.Append(Ahp.EndTable());
				abstractWebForm.Append(Ahp.EndTableCell());
				//close the main table
				abstractWebForm.Append(Ahp.EndTableRow());
				// Closes the single row and the outer responsive table that was opened with
				// ResponsiveSizes.
				abstractWebForm.Append(Ahp.EndResponsiveTable());

				return abstractWebForm.ToString();
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
		}
		#endregion

		#region Selected grid
		// Abstract counterpart of GetSelectedGrid. It builds a responsive container whose first
		// row holds the optional check-all table and the grid. Only when an AttributesNode child
		// exists does a second row hold that child's markup. Settings are taken from the caller
		// rather than read again.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder output = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			output.Append(Awp.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			output.Append(Awp.BeginTableRow());
			output.Append(Awp.BeginTableCell());

			//Check if we should generate the variable for selecting all rows
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				output.Append(Ahp.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				output.Append(Ahp.BeginTableRow());
				output.Append(Ahp.BeginTableCell());
				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				checkAllProperties["labelPosition"] = "None";
				output.Append(Ahp.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, string.Empty, null, checkAllProperties));
				output.Append(Ahp.EndTableCell());
				output.Append(Ahp.BeginTableCell());
			}

			//open the grid
			output.Append(Awp.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, properties));

			Dictionary<string, object> selectionProperties = new Dictionary<string, object>();
			selectionProperties["ColumnClass"] = "LanviRaGridColumn";
			// Per-row selection checkbox column, the one that Remove, CheckAll and SelectedClick
			// read.
			output.Append(Awp.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", string.Empty, null, selectionProperties));

			Dictionary<string, object> childVariablesProperties;
			foreach (IGridVariableNode gridVarNodeitr in ChildGridNode.GridVariables)
			{
				// Columns that are neither a key nor marked for the selected grid are left out, as
				// in the classic form.
				if (!gridVarNodeitr.IsSelectedKey() && !gridVarNodeitr.ShouldShowInSelectedGrid())
					continue;

				childVariablesProperties = new Dictionary<string, object>();
				if (gridVarNodeitr is VariableNode)
				{
					// A VariableNode contributes its own grid-variable properties first. The four
					// keys set below overwrite any of the same name, so read-only, no return on
					// click, the responsive classes and visibility always come from here.
					childVariablesProperties = ((VariableNode)gridVarNodeitr).GetPropertiesForGridVariable();
				}
				childVariablesProperties["ReturnOnClick"] = false;
				childVariablesProperties["ColReadOnly"] = true;
				// Column classes come from the four ShowIn flags, one per size from extra small to
				// large, joined with spaces.
				childVariablesProperties["ColumnClass"] = String.Join(" ", Ahp.GetResponsiveColumnClasses(false, gridVarNodeitr.ShowInExtraSmall, gridVarNodeitr.ShowInSmall, gridVarNodeitr.ShowInMedium, gridVarNodeitr.ShowInLarge).ToArray());
				// Visibility here follows the node's Visible flag, whereas the classic form passes
				// ShouldShowInSelectedGrid.
				childVariablesProperties["ColVisible"] = gridVarNodeitr.Visible;

				output.Append(Awp.SimpleGridVariable(gridVarNodeitr.SelectedVariableName, "Attribute_Grid", gridVarNodeitr.Description, null, childVariablesProperties));
			}

			output.Append(Awp.EndSimpleGrid());

			// Closes the check-all table under the same condition that opened it.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				output.Append(Ahp.EndTableCell());
				output.Append(Ahp.EndTableRow());
				output.Append(Ahp.EndTable());
			}
			output.Append(Ahp.EndTableCell());
			output.Append(Ahp.EndTableRow());

			// With an AttributesNode child, a second row is added that holds a nested responsive
			// table with that child's abstract markup.
			if (GetChildByType<AttributesNode>() != null)
			{
				//Add the childs columns 
				output.Append(Ahp.BeginTableRow());
				output.Append(Ahp.BeginTableCell());
				output.Append(Ahp.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				output.Append(Ahp.BeginTableRow());
				output.Append(Ahp.BeginTableCell());
				output.Append(GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				output.Append(Ahp.EndTableCell());
				output.Append(Ahp.EndTableRow());
				output.Append(Ahp.EndResponsiveTable());
				output.Append(Ahp.EndTableCell());
				output.Append(Ahp.EndTableRow());
			}

			output.Append(Ahp.EndResponsiveTable());

			return output.ToString();
		}
		#endregion
		#region Events

		// Backs both user hooks, which Add, Remove and Drop call after updating the collection. It
		// emits only a comment line, so the subroutine body is left for the user to write.
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder output = new StringBuilder();
			output.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return output.ToString();
		}

		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			// Returns null when drag and drop is off, so no Drop event body is generated.
			if (!AllowDragAndDrop)
				return null;

			WebFormNode root = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;
			bool smoothUX = root.HasSmoothUX();
			StringBuilder output = new StringBuilder();
			// Generated flow: rebuild the collection from XMLItems and run IsInCollection. Only
			// when the dropped row is not present is a new item built, added and written back as
			// XML. The format arguments are in swapped order, so the line reads
			// &Items.FromXml(&XMLItems) with the node's variable names.
			output.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			output.AppendFormat("Do {0}\r\n", GetEventNameFromId("IsInCollection"));
			// InCollection belongs to the root node, so all multiple selection nodes on the form
			// share that flag, and IsInCollection must run right before it is tested.
			output.AppendFormat("If not &{0}\r\n", root.GetVariableNameFromId("InCollection"));
			output.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));

			foreach (IGridVariableNode grivarn in ChildGridNode.GridVariables)
			{
				if (grivarn.ShouldShowInSelectedGrid() || grivarn.IsSelectedKey())
				{
					// Each member takes the variable named after the grid variable's InternalName,
					// which are the Drop parameters listed by GetMethodParameters. A variable with
					// InternalName CustomerId emits &<item>.CustomerId= &CustomerId.
					output.AppendFormat("\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), grivarn.InternalName);
				}
			}
			output.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
			output.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			output.AppendLine("EndIf");
			// The source grid's ItemSelected flag is cleared whether or not the row was added.
			output.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			output.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
			// With the new row selection, the source grid also emits its remove-item subroutine
			// code here.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				ChildGridNode.GenerateRemoveItemSubroutine(output);
			}
			// Under the smooth UX, both grids are refreshed explicitly after the change.
			if (smoothUX)
			{
				output.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				output.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}
			return output.ToString();
		}

		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			// Empty body: the LoadOtherColumns subroutine is left for the user and is called for
			// each row the Load event builds from the collection.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder loadEventRoutine = new StringBuilder();
			// The header check-all box starts unchecked on every load when the new check-all is
			// used.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
				loadEventRoutine.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");

			// Two paths. When SelectedGrid_Reload is false, the existing lines are loaded again as
			// they are; when it is true, the grid is rebuilt from the collection.
			// AppendInitializationCode sets the flag to true.
			loadEventRoutine.AppendFormat("If &{0} = False", GetVariableNameFromId("SelectedGrid_Reload"));
			loadEventRoutine.AppendFormat("\r\n\tFor Each line In {0}", GetControlNameFromId("GridSelectedItems"));
			loadEventRoutine.Append("\r\n\t\tLoad");
			loadEventRoutine.Append("\r\n\tEndFor");
			loadEventRoutine.Append("\r\nElse");
			// LoadCount is a 1-based counter tested after each increment. With two items it loads
			// items 1 and 2 and exits when it reaches 3. An empty collection exits at once with no
			// rows.
			loadEventRoutine.AppendFormat("\r\n\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			loadEventRoutine.Append("\r\n\tDo While True");
			loadEventRoutine.AppendFormat("\r\n\t\t&{0} += 1", GetVariableNameFromId("SelectedGrid_LoadCount"));
			loadEventRoutine.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"));
			loadEventRoutine.Append("\r\n\t\t\texit");
			loadEventRoutine.AppendLine("\r\n\t\tEndIf");

			if (ChildGridNode.ShouldGenerateNewCheckAll())
				loadEventRoutine.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");

			foreach (IGridVariableNode childvar in ChildGridNode.GridVariables)
			{
				if (childvar.IsSelectedKey() || childvar.ShouldShowInSelectedGrid())
				{
					// Each key or shown column is read from the item at the current counter, by
					// the member named after the grid variable's InternalName.
					loadEventRoutine.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", childvar.SelectedVariableName, GetVariableNameFromId("Items"),
					GetVariableNameFromId("SelectedGrid_LoadCount"), childvar.InternalName);
				}
			}
			// The user's LoadOtherColumns runs after the columns are set and before the row is
			// loaded, so it can fill further columns.
			loadEventRoutine.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("LoadOtherColumns"));
			loadEventRoutine.Append("\r\n\t\tLoad");
			loadEventRoutine.AppendLine("\r\n\tEndDo");
			loadEventRoutine.Append("\r\nEndIf");

			return loadEventRoutine.ToString();
		}

		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder @event = new StringBuilder();
			WebFormNode root = ((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode;

			// Resets the root's shared InCollection flag. It then scans the collection and sets
			// the flag true on the first item whose key members all equal the current key
			// variables.
			@event.AppendFormat("&{0} = False\r\n", root.GetVariableNameFromId("InCollection"));

			//Check to see if the item already exists in the collection
			@event.AppendFormat("For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			@event.Append("\tIf ");

			List<string> comparison = new List<string>();
			foreach (IGridVariableNode childvar in ChildGridNode.GridVariables)
			{
				if (childvar.IsSelectedKey())
				{
					// Only key columns are compared, joined with And. A key whose effective name
					// and InternalName are both CustomerId gives &CustomerId = &<item>.CustomerId.
					// InternalValidateData warns when the grid has no key.
					comparison.Add(string.Format("&{0} = &{1}.{2}", childvar.GetEffectiveVariableName(), GetVariableNameFromId("Item"), childvar.InternalName));
				}
			}
			@event.AppendLine(string.Join(" And ", comparison.ToArray()));
			@event.AppendFormat("\t\t&{0} = True\r\n", root.GetVariableNameFromId("InCollection"));
			// exit stops the scan at the first match, leaving the flag true.
			@event.AppendLine("\t\texit");
			@event.Append("\tEndIf\r\n");
			@event.Append("EndFor\r\n");

			return @event.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool smoothUX = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			StringBuilder output = new StringBuilder();

			// Generated flow: rebuild the collection. For each checked line of the selected grid,
			// find the item whose key members equal that line's key columns and remove it by
			// index. Afterwards, clear the checkbox, write the XML back and call the user hook.
			output.AppendFormat("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems"));
			output.AppendFormat("\r\nFor Each line in {0}", GetControlNameFromId("GridSelectedItems"));
			output.AppendFormat("\r\n\tIf &{0} = True", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// LoadCount is reused as the found index. It is reset to 0 for each checked line, and
			// 0 after the scan means no item matched, so nothing is removed.
			output.AppendFormat("\r\n\t\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));

			//Look for the selected line in the collection
			output.AppendFormat("\r\n\t\tFor &{0} in &{1}", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			output.Append("\r\n\t\t\tIf ");

			List<string> comparison = new List<string>();
			foreach (IGridVariableNode childvar in ChildGridNode.GridVariables)
			{
				if (childvar.IsSelectedKey())
				{
					// The comparison uses the selected grid's column variables, since the checked
					// line belongs to that grid, whereas IsInCollection uses the source grid's
					// effective variables.
					comparison.Add(string.Format("&{0} = &{1}.{2}", childvar.SelectedVariableName, GetVariableNameFromId("Item"), childvar.InternalName));
				}
			}
			output.Append(string.Join(" And ", comparison.ToArray()));
			// IndexOf gives the matching item's position: a match at the third item sets LoadCount
			// to 3, and Remove(3) drops it.
			output.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
			output.Append("\r\n\t\t\t\texit");
			output.Append("\r\n\t\t\tEndIf");
			output.Append("\r\n\t\tEndFor");

			output.AppendFormat("\r\n\t\tIf &{0} <> 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			output.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"));
			output.Append("\r\n\t\tEndIf");
			output.Append("\r\n\tEndIf");
			output.Append("\r\nEndFor");

			output.AppendFormat("\r\n&{0} = false", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			output.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			// The user hook runs after XMLItems already holds the reduced collection.
			output.AppendFormat("\r\nDo {0}", GetEventNameFromId("U_RemoveMultipleSelection"));

			//Refresh both grids
			if (smoothUX)
			{
				output.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				output.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}

			return output.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool smoothUX = (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			StringBuilder output = new StringBuilder();

			// Both branches walk the source grid's selected rows with ResetMultirowIterator,
			// GetNextMultirowItem and MultiRowHasNext, appending one new item per row. They differ
			// in which variables feed the members and in how the selection is cleared.
			output.AppendFormat("&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				// Helper code for the configured AddActionRowSelectionScope is emitted before the
				// loop, and the matching clear code after it.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(output, ChildGridNode, settings.AddActionRowSelectionScope);
				output.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				output.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				output.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				output.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode childvar in ChildGridNode.GridVariables)
				{
					// Here a member is copied only when the grid variable also generates a row
					// selection variable, and the value comes from that variable rather than from
					// the grid column.
					if ((childvar.ShouldShowInSelectedGrid() || childvar.IsSelectedKey()) && childvar.GenerateRowSelectionVariable)
					{
						output.AppendLine("&" + GetVariableNameFromId("Item") + "." + childvar.InternalName + " = &" + childvar.GridRowSelectionVariableName);
					}
				}
				output.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				output.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				output.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(output, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				output.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				output.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				output.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				output.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));
				foreach (IGridVariableNode childvar in ChildGridNode.GridVariables)
				{
					if (childvar.ShouldShowInSelectedGrid() || childvar.IsSelectedKey())
					{
						// Without the new row selection, every key or shown column is copied from
						// its effective variable name.
						output.AppendFormat("\t&{0}.{1} = &{2}\r\n", GetVariableNameFromId("Item"), childvar.InternalName, childvar.GetEffectiveVariableName());
					}
				}
				output.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				output.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				output.AppendFormat("EndDo\r\n");
				// Clears the source grid's selection flag once all selected rows are copied.
				output.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

			// XMLItems is written before the user hook and again after it, so changes the hook
			// makes to the collection are kept.
			output.AppendFormat("&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			output.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
			output.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

			if (smoothUX)
			{
				output.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				output.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}

			return output.ToString();
		}

		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			// Only with the new check-all, this copies the header box value into every line whose
			// checkbox differs from it. Otherwise it returns null and no body is generated.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder output = new StringBuilder();
				output.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				output.AppendLine("If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				output.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + GetVariableNameFromId("SelectedCheckAll") + " ");
				output.AppendLine("EndIf");
				output.AppendLine("EndFor");
				return output.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			// Only with the new check-all: after a row checkbox is clicked, the header box is set
			// true, then false if any line is unchecked. With three lines and one unchecked, it
			// ends false.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder output = new StringBuilder();
				output.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = True");
				output.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				output.AppendLine("If not &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				output.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
				output.AppendLine("EndIf");
				output.AppendLine("EndFor");
				return output.ToString();
			}
			return null;
		}
		#endregion

		// Only the Drop event takes parameters, and only when drag and drop is on. They are the
		// key variables and the variables shown in the selected grid, in grid order, each prefixed with '&'.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!AllowDragAndDrop)
			{
				return null;
			}
			return method.InternalId == "SelectedGridDrop" ? string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName)) : null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#region Appendy Writey Stuff

		internal void AppendInitializationCode(StringBuilder sb)
		{
			// Emitted startup code: the old-style check-all title when it applies, then the
			// collection rebuilt from XMLItems. Reload is set true so the first Load builds rows
			// from the collection, and XMLItems is hidden while staying on the form.
			AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			// Only when the new check-all is not used, the selection column's title becomes an
			// HTML checkbox that calls checkallgrid with this column's variable name and an empty
			// class.
			if (!ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		#endregion Appendy Writey Stuff

		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// A null part yields nothing. Because this is an iterator, the SDT checks and their
			// exceptions run only when the result is enumerated, not when the method is called.
			if (varParts == null)
				yield break;

			// The SDT must resolve and have a collection root; both failures throw the same
			// message.
			Jalnora.Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (sdt == null)
			{
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
			}
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
			}

			Variable v = new Variable(varParts);
			// Items is typed as the whole SDT collection.
			CommonHelpers.DefineVariableOnSDT(v, sdt);
			yield return new FormVariable(v, "Items");

			v = new Variable(varParts);
			// Item is typed as the SDT level named after the SDT plus Item, so an SDT named Orders
			// gives the level OrdersItem.
			CommonHelpers.DefineVariableOnSDTLevel(v, sdt, sdt.Name + "Item");
			yield return new FormVariable(v, "Item");

			v = new Variable(varParts);
			v.Type = eDBType.VARCHAR;
			// XMLItems holds the serialized collection that the generated events read and write.
			yield return new FormVariable(v, "XMLItems");

			v = new Variable(varParts);
			v.Type = eDBType.BOOLEAN;
			yield return new FormVariable(v, "SelectedGrid_Reload");

			v = new Variable(varParts);
			v.Type = eDBType.BOOLEAN;
			yield return new FormVariable(v, "SelectedGrid_MultiRowItemSelected");

			v = new Variable(varParts);
			v.Type = eDBType.NUMERIC;
			// LoadCount is numeric because it serves both as the Load loop counter and as the
			// index that Remove finds.
			yield return new FormVariable(v, "SelectedGrid_LoadCount");

			// SelectedCheckAll is declared only with the new check-all, the same condition under
			// which the forms and events refer to it.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				v = new Variable(varParts);
				v.Type = eDBType.BOOLEAN;
				yield return new FormVariable(v, "SelectedCheckAll");
			}
		}

		#region ProcessChildNodeDataChange

		// Problems are reported as warnings. A missing grid, a missing SDT or an unmatched SDT
		// member stops the checks at once, and the other problems are collected before returning.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool retVal = true;
			Jalnora.Genexus.Common.Objects.SDT sdt;
			// Without a grid child no other check can run, since each one reads the grid's
			// variables.
			if (ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			// As in GetVariables, an SDT that does not resolve is reported.
			sdt = SDT.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (sdt == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTMustBeCollection, MessageLevel.Warning, new FormDesignerPosition(this, Messages.SDT)));
				return false;
			}
			// A non-collection root is reported but does not stop the checks.
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Warning, new FormDesignerPosition(this, Messages.SDT)));
				retVal = false;
			}

			// The flags are ORed over all grid variables, so one key and one shown column anywhere
			// in the grid are enough.
			bool gridKeyPresent = false;
			bool hasVisibleBinding = false;
			foreach (IGridVariableNode childvar in ChildGridNode.GridVariables)
			{
				gridKeyPresent |= childvar.IsSelectedKey();
				hasVisibleBinding |= childvar.ShouldShowInSelectedGrid();
			}
			if (!gridKeyPresent)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Warning, new FormDesignerPosition(ChildGridNode)));
				retVal = false;
			}
			if (!hasVisibleBinding)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Warning, new FormDesignerPosition(ChildGridNode)));
				retVal = false;
			}

			// Each key or shown column needs a root-level leaf SDT member with exactly its
			// effective variable name, compared case-sensitively. Members inside nested levels are
			// not searched.
			foreach (IGridVariableNode childvar in ChildGridNode.GridVariables)
			{
				if (childvar.IsSelectedKey() || childvar.ShouldShowInSelectedGrid())
				{
					string gridvarname = childvar.GetEffectiveVariableName();
					bool found = false;
					foreach (Jalnora.Common.Helpers.Structure.IStructureItem member in sdt.SDTStructure.Root.Items)
					{
						if (member.IsLeafItem && member is Jalnora.Genexus.Common.Parts.SDT.SDTItem &&
							string.Equals(((Jalnora.Genexus.Common.Parts.SDT.SDTItem)member).Name, gridvarname))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, gridvarname), MessageLevel.Warning, new FormDesignerPosition(this)));
						// Returns at the first unmatched column, so later mismatches are reported
						// only after this one is resolved.
						return false;
					}
				}
			}
			return retVal;
		}
		# endregion ProcessChildNodeDataChange

		#region IGetRowsCells
		public string[][] GetRowsCells()
		{
			// One row of three labels, matching the three cells the forms build: source grid,
			// buttons and selected grid.
			return new string[][]
			{
				new string[] { "Original Grid", "Selector Buttons", "Selected Grid" },
			};
		}
		#endregion IGetRowsCells

		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
