/*
 * Builds a designer node for a two-grid multiple-selection control: a child grid lists the source
 * rows, Remove and Add images sit between the grids, and a second grid shows the rows held in an
 * SDT collection. GetWebForm emits the classic markup and GetAbstractWebForm the responsive
 * markup, while GetVariables declares the variables that markup and the generated events use. All
 * generated events share one state: Add, Remove and Drop first rebuild the Items collection from
 * the XMLItems variable and then write it back as XML after changing it. AppendInitializationCode
 * loads that collection once and raises the reload flag that SelectedGridLoad tests. Only
 * child-grid variables that are selected keys or shown in the selected grid take part, and
 * InternalValidateData requires each of them to match a leaf item of the SDT by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Diagnostics;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using System.Linq;
using Jalnora.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids declared in these attributes ("Items", "XMLItems", "GridSelectedItems", "Add" and so
	// on) are the ones passed below to GetVariableNameFromId, GetControlNameFromId and
	// GetEventNameFromId. They are also the ids named in the BaseDesignerNodeMethodImplementer
	// attributes, and each template embeds {InternalName}.
	[VariableDef("Items", VariableVisibilityType_Enum.Web, "{InternalName}Items", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Web, "XMLItems_{InternalName}", false)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Web, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Web, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Web, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Web, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("AddItem", ControlType_Enum.Variable, ControlVisibilityType_Enum.Web, "{InternalName}_Remove", true)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Web, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Variable, ControlVisibilityType_Enum.Web, "SelectedGrid_{InternalName}", false)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Web, "SelectedUItemsMainTable_{InternalName}", true)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Web, "SelectedCheckAll_{InternalName}", false)]
	[ControlDef("RemoveItem", ControlType_Enum.Variable, ControlVisibilityType_Enum.Web, "{InternalName}_Add", true)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Web, "Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Web, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Web, "{InternalName}Item", true)]
	[MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Web, "'IsInCollection({InternalName})'", false)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "'Add({InternalName})'", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Web, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "'Remove({InternalName})'", true)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "SelectedGrid_{InternalName}.Drop", true)]
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AddMultipleSelection({InternalName})'", false)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region GET & SET

		// Both GetVariables and InternalValidateData require this SDT to have a collection root.
		// GetVariables types Items on the whole SDT and Item on one of its elements.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Scroll only applies to the classic generator. IsVisibleProperty hides it when the root
		// web form uses the responsive generator.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Height is shown only while Scroll is true, and GetSelectedGrid emits it only when it is
		// not empty.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Width follows the same visibility rule as Height and becomes the WIDTH property of the
		// scroll section.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Theme is the grid class passed to BeginGrid and BeginSimpleGrid for the selected-items
		// grid. It does not apply to the child grid.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		[DefaultValue("Grid_WorkWith")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// When no explicit value is set, GetDefaultValue takes this image from the designer
		// settings.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// When no explicit value is set, GetDefaultValue takes this image from the designer
		// settings.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// This value drives GetPropertiesForSelectedGrid, GenerateSelectedGridDropMethod and
		// GetMethodParameters. When it is false, no Drop event body is generated and no Drop
		// parameters are produced.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// ResponsiveSizes is used only by GetAbstractWebForm for the outer responsive table. Its
		// default value comes from the fixed JSON in GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region PROPERTIES

		// Every branch decides visibility from the root WebFormNode's generator type. Height and
		// Width additionally need Scroll to be true in the property bag being edited. Any other
		// property name throws, so each property that names a visible resolver must have a branch
		// here.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Scroll")
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive);
			else if (propertyName == "Height" ||
				propertyName == "Width")
			{
				// The property bag is read here, not this node's Scroll, so the answer follows the
				// values currently being edited.
				if (!propertyBag.GetPropertyValue<bool>("Scroll"))
					return false;
				else
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive);
			}
			else if (propertyName == "ResponsiveSizes")
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive);

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		// Supplies defaults for the properties that carry a default-value resolver. Images and
		// drag-and-drop come from the form's WebPanelDesignerSettings, and ResponsiveSizes comes
		// from a fixed JSON layout. The method always returns true or throws, so an unknown
		// property name never falls back silently.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			if (propertyName == "AddImage")
			{
				value = settings.AddImage;
				return true;
			}
			else if (propertyName == "RemoveImage")
			{
				value = settings.RemoveImage;
				return true;
			}
			else if (propertyName == "AllowDragAndDrop")
			{
				value = settings.AllowDragAndDrop;
				return true;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
				// The literal is JSON parsed by ResponsiveSizesConverter. It holds one entry per
				// scale (sm and lg), each with a single row of two cells.
				value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
				return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region CHILDREN

		// Offers at most one grid child and one AttributesNode. Once any BaseGridNode exists, none
		// of the three grid types is offered again, and the AttributesNode likewise disappears
		// after it is added.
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

		#region Commands

		// The three add-grid commands appear only while the node has no children at all.
		// CommandGenerateDataSDT appears only once a grid child exists.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.Children.Count == 0)
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
			}
			if (GetChildByType<BaseGridNode>() != null)
				yield return new CommandGenerateDataSDT();
		}
		#endregion

		#region Private Methods

		// A new dictionary is built on every call, so callers may clear or extend the result.
		// GetSelectedGrid depends on this when it reuses the dictionary for column properties.
		// Sortable is always false, and AllowDrag and AllowDrop are added together only when drag
		// and drop is enabled.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Sortable", false);
			if (this.AllowDragAndDrop == true)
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
				// The grid may be at any child position. This yields null when there is no grid
				// child, and InternalValidateData relies on that null.
				return GetChildByType<BaseGridNode>();
			}
		}
		#endregion

		#region IWebFormGenerator Members

		// Classic layout: one table row with three cells, matching the labels in GetRowsCells. The
		// cells hold the child grid, the Remove and Add images, and the hidden XMLItems variable
		// followed by the selected grid. The method throws when there is no grid child, because
		// every later step dereferences ChildGridNode.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder webform = new StringBuilder();

				webform.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, string.Empty));
				webform.Append("<TR>");
				webform.Append("<TD valign=\"top\">");
				webform.Append(this.ChildGridNode.GetWebForm(webFormPart));
				webform.Append("</TD>");
				webform.Append("<TD>");
				// Each image gets its own properties dictionary. This keeps the Remove tooltip
				// from carrying over as the Add image's alt text when the Add tooltip is empty.
				Dictionary<string, object> properties = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
					properties.Add("alt", settings.RemoveImageTooltip);
				webform.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
					properties.Add("alt", settings.AddImageToolTip);
				webform.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
				webform.Append("</TD>");
				webform.Append("<TD valign=\"top\">");
				// XMLItems is placed on the form because the generated events read and write the
				// collection through it between requests. AppendInitializationCode then hides it.
				webform.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				webform.Append(this.GetSelectedGrid(webFormPart));
				webform.Append("</TD>");
				webform.Append("</TR>");
				webform.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
				return webform.ToString();
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Wraps the selected grid in a section that can scroll. When the child grid asks for the
		// new check-all, the grid is placed in a two-cell table whose first cell holds the
		// SelectedCheckAll checkbox, and the closing tags further down mirror that branch. An
		// AttributesNode child, if any, is rendered in its own section below the grid.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sbGrid = new StringBuilder();

			Dictionary<string, object> gridProperties, properties;
			string sectionStyle;
			WebPanelDesignerSettings settings;

			gridProperties = GetPropertiesForSelectedGrid();
			properties = new Dictionary<string, object>();
			sectionStyle = string.Empty;

			// With Scroll set and both sizes empty, the section still gets the Section_Scroll
			// class but no WIDTH or HEIGHT.
			if (Scroll)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("WIDTH", this.Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("HEIGHT", this.Height);
				sectionStyle = "Section_Scroll";
			}

			sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("", sectionStyle, properties));

			settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());

				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());

				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			}

			sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.AlternateBackColors, null, null, gridProperties));

			// The first column is the per-row checkbox variable that Remove, CheckAll and
			// SelectedClick test on each line.
			sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			// BeginGrid has already returned its markup, so the grid-level dictionary is emptied
			// and reused to make every data column read-only.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);

			// Only selected keys and variables shown in the selected grid become columns. A key
			// that is not shown is still emitted, with false as its fourth argument.
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if(variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, variable.ShouldShowInSelectedGrid(), null, gridProperties));
				}
			}

			sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			// This must use the same condition as the opening branch above so that the table, row
			// and cell tags stay balanced.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			if (GetChildByType<AttributesNode>() != null)
			{
				sbGrid.Append(WebFormHelper.BeginSection());
				sbGrid.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sbGrid.Append(WebFormHelper.EndSection());
			}

			// Closes the section opened by BeginSection at the top of this method.
			sbGrid.Append(WebFormHelper.EndSection());
			return sbGrid.ToString();
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		// Responsive layout with the same three parts as GetWebForm. An outer responsive table
		// sized by ResponsiveSizes has one row of three cells. The middle cell holds a nested
		// responsive table with Remove on its first row and Add on its second. Like GetWebForm, it
		// throws when there is no grid child.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder webform = new StringBuilder();
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				webform.Append(WebLayoutHelper.BeginResponsiveTable(
					this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"),
					settings.MultipleSelectionContainerTableClass));
				webform.Append(WebLayoutHelper.BeginTableRow());
				// The child grid's cell, like the selected-items cell, is top-aligned so the two
				// grids line up at the top.
				webform.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				webform.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				webform.Append(WebLayoutHelper.EndTableCell());

				webform.Append(WebLayoutHelper.BeginTableCell());
				webform.Append(WebLayoutHelper.BeginResponsiveTable(null,
					this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"),
					settings.MultipleSelectionActionsContainerTableClass));
				webform.Append(WebLayoutHelper.BeginTableRow());
				webform.Append(WebLayoutHelper.BeginTableCell());

				// In the responsive form the tooltip is used for both alt and title. The event is
				// passed as eventGX instead of as an argument, as GetWebForm does.
				Dictionary<string, object> properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Remove"));
				webform.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"),
					"LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));

				webform.Append(WebLayoutHelper.EndTableCell());
				webform.Append(WebLayoutHelper.EndTableRow());
				webform.Append(WebLayoutHelper.BeginTableRow());
				webform.Append(WebLayoutHelper.BeginTableCell());

				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Add"));
				webform.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"),
					"LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), properties));

				webform.Append(WebLayoutHelper.EndTableCell());
				webform.Append(WebLayoutHelper.EndTableRow());
				webform.Append(WebLayoutHelper.EndResponsiveTable());
				webform.Append(WebLayoutHelper.EndTableCell());

				webform.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				webform.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				webform.Append(WebLayoutHelper.BeginTableRow());
				webform.Append(WebLayoutHelper.BeginTableCell());
				// The XMLItems variable sits in its own cell beside the selected grid and is
				// hidden at runtime by AppendInitializationCode.
				webform.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
				webform.Append(WebLayoutHelper.EndTableCell());
				webform.Append(WebLayoutHelper.BeginTableCell());
				webform.Append(this.GetAbstractSelectedGrid(webFormPart, settings));
				webform.Append(WebLayoutHelper.EndTableCell());
				webform.Append(WebLayoutHelper.EndTableRow());
				webform.Append(WebLayoutHelper.EndTable());
				webform.Append(WebLayoutHelper.EndTableCell());
				webform.Append(WebLayoutHelper.EndTableRow());
				webform.Append(WebLayoutHelper.EndResponsiveTable());
				return webform.ToString();
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Responsive counterpart of GetSelectedGrid, built inside a container responsive table.
		// The check-all checkbox is rendered with labelPosition None and shares a table with the
		// grid only when the child grid asks for the new check-all. Column properties are built
		// per variable, and an AttributesNode child gets an extra row holding its own responsive
		// table.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sbGrid = new StringBuilder();

			Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();

			sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null,
				this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"),
				settings.MultipleSelectionSelectedItemsContainerTableClass));
			sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sbGrid.Append(WebLayoutHelper.BeginTable(
					this.GetControlNameFromId("TableGridContainerMultipleSelection"),
					settings.CheckAllAndGridContainerClass));
				sbGrid.Append(WebLayoutHelper.BeginTableRow());
				sbGrid.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
				sectionProperties["labelPosition"] = "None";

				sbGrid.Append(WebLayoutHelper.Variable(
					this.GetVariableNameFromId("SelectedCheckAll"),
					settings.CheckAllClass, "", null, sectionProperties));
				sbGrid.Append(WebLayoutHelper.EndTableCell());
				sbGrid.Append(WebLayoutHelper.BeginTableCell());
			}

			sbGrid.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, gridProperties));

			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["ColumnClass"] = "LanviRaGridColumn";

			// The checkbox column gets the LanviRaGridColumn class and the CheckBoxInGrid class,
			// and is always present whatever the variable filter below selects.
			sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, properties));
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if(variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
				// A VariableNode contributes its own grid-variable properties as the starting
				// point, while any other grid variable starts from an empty dictionary. The four
				// assignments that follow run afterwards, so they always override whatever the
				// VariableNode supplied for those keys.
				properties = new Dictionary<string, object>();
				if (variable is VariableNode)
					properties = (variable as VariableNode).GetPropertiesForGridVariable();
				properties["ReturnOnClick"] = false;
				properties["ColReadOnly"] = true;
				// The responsive column classes come from the variable's extra-small to large
				// visibility flags and are joined with single spaces into one class string.
				properties["ColumnClass"] = string.Join(" ",
					WebLayoutHelper
						.GetResponsiveColumnClasses(false, false,
							variable.ShowInExtraSmall, variable.ShowInSmall,
							variable.ShowInMedium, variable.ShowInLarge)
					.ToArray());
				// ColVisible follows the variable's own Visible flag. This is independent of
				// ShouldShowInSelectedGrid, which only decides whether the column is emitted.
				properties["ColVisible"] = variable.Visible;

				sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, null, properties));
				}
			}

			sbGrid.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sbGrid.Append(WebLayoutHelper.EndTableCell());
				sbGrid.Append(WebLayoutHelper.EndTableRow());
				sbGrid.Append(WebLayoutHelper.EndTable());
			}

			sbGrid.Append(WebLayoutHelper.EndTableCell());
			sbGrid.Append(WebLayoutHelper.EndTableRow());

			if (GetChildByType<AttributesNode>() != null)
			{
				sbGrid.Append(WebLayoutHelper.BeginTableRow());
				sbGrid.Append(WebLayoutHelper.BeginTableCell());
				sbGrid.Append(WebLayoutHelper.BeginResponsiveTable(null,
					this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				sbGrid.Append(WebLayoutHelper.BeginTableRow());
				sbGrid.Append(WebLayoutHelper.BeginTableCell());
				sbGrid.Append(GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				sbGrid.Append(WebLayoutHelper.EndTableCell());
				sbGrid.Append(WebLayoutHelper.EndTableRow());
				sbGrid.Append(WebLayoutHelper.EndResponsiveTable());
				sbGrid.Append(WebLayoutHelper.EndTableCell());
				sbGrid.Append(WebLayoutHelper.EndTableRow());
			}

			sbGrid.Append(WebLayoutHelper.EndResponsiveTable());
			return sbGrid.ToString();
		}

		#endregion

		#region IMethodsGenerator Members

		// Both user subroutines get the same body: a single comment line, since they are hooks
		// that Add, Drop and Remove call after changing the collection.
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sbMethod = new StringBuilder();
			sbMethod.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sbMethod.ToString();
		}

		// Generates the Drop event of the selected grid. The dropped row's values arrive as the
		// parameters built by GetMethodParameters, named after each variable's InternalName. When
		// IsInCollection finds no item with the same keys, a new Item is filled from those
		// parameters and appended, and XMLItems is re-serialized. The method returns null when
		// drag and drop is off, which matches GetMethodParameters returning null.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (this.AllowDragAndDrop)
			{
				bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				StringBuilder sbMethod = new StringBuilder();
				sbMethod.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
				// IsInCollection leaves its answer in the root form's InCollection variable, which
				// the next generated line tests.
				sbMethod.AppendLine("Do " + this.GetEventNameFromId("IsInCollection"));
				sbMethod.AppendLine("If not &" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
				sbMethod.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				{
					if (var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
					{
						sbMethod.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + var.InternalName + "= &" + var.InternalName);
					}
				}
				sbMethod.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sbMethod.AppendLine("&"+ this.GetVariableNameFromId("XMLItems") +" = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
				sbMethod.AppendLine("EndIf");
				// Resetting ItemSelected, calling U_AddMultipleSelection and the refresh lines all
				// come after EndIf. They therefore run even when the dropped row was already in
				// the collection.
				sbMethod.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
				sbMethod.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));

				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
					this.ChildGridNode.GenerateRemoveItemSubroutine(sbMethod);

				// With Smooth UX on, both the child grid and the selected grid are refreshed
				// explicitly after the collection changes. Add and Remove do the same.
				if (hasSmoothUX)
				{
					sbMethod.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
					sbMethod.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
				}

				return sbMethod.ToString();
			}
			return null;
		}

		// Produces an empty body for the LoadOtherColumns subroutine. SelectedGridLoad calls it
		// once per loaded row, just before Load.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Generates the Load event of the selected grid. When the reload flag is False, the
		// existing lines are loaded again unchanged. Otherwise LoadCount walks Items from 1,
		// copying each item's fields into the Selected variables before Load. For example, with 3
		// items the counter takes the values 1, 2 and 3 to load rows and exits at 4. With 0 items
		// it exits at once.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sbLoad = new StringBuilder();

			// Clearing the check-all at every load means a freshly loaded grid never starts with
			// it checked.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				sbLoad.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");

			sbLoad.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = False");
			sbLoad.AppendLine("For Each line In " + this.GetControlNameFromId("GridSelectedItems"));
			sbLoad.AppendLine("Load");
			sbLoad.AppendLine("EndFor");
			sbLoad.AppendLine("Else");
			sbLoad.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");

			sbLoad.AppendLine("Do While True");
			sbLoad.AppendLine("&"+ this.GetVariableNameFromId("SelectedGrid_LoadCount") +" += 1");
			sbLoad.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + this.GetVariableNameFromId("Items") + ".Count");
			sbLoad.AppendLine("exit");
			sbLoad.AppendLine("EndIf");

			// Each row's checkbox starts unchecked when rows are rebuilt from the collection, but
			// only when the new check-all is generated.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				sbLoad.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");

			// Field names in the collection item are the grid variables' InternalName values, and
			// the target of each copy is the SelectedVariableName column.
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
				{
					sbLoad.AppendLine("&" + var.SelectedVariableName + " = &" + this.GetVariableNameFromId("Items") + ".Item(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + var.InternalName);
				}
			}

			sbLoad.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
			sbLoad.AppendLine("Load");
			sbLoad.AppendLine("EndDo");
			sbLoad.AppendLine("EndIf");
			return sbLoad.ToString();
		}

		// Generates a subroutine that sets the root InCollection variable to True when some item
		// in Items has every selected key equal to the current values. These values come from
		// GetEffectiveVariableName, the values the drop handler receives. With keys K1 and K2 the
		// condition reads "If &K1 = &Item.K1 and &K2 = &Item.K2". The loop exits at the first
		// match.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sbMethod = new StringBuilder();

			sbMethod.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = False");
			sbMethod.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
			// InternalValidateData reports an error when no selected key exists, because this join
			// needs at least one key comparison.
			var checkStatements = ChildGridNode.GridVariables
				.Where(v => v.IsSelectedKey())
				.Select(v => "&" + v.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName);
			sbMethod.AppendLine("If " + string.Join(" and ", checkStatements.ToArray()));
			sbMethod.AppendLine();
			sbMethod.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = True");
			sbMethod.AppendLine("exit");
			sbMethod.AppendLine("EndIf");
			sbMethod.AppendLine("EndFor");

			return sbMethod.ToString();

		}

		// Generates the Remove event. For each checked line of the selected grid it searches Items
		// for the item whose keys equal that line's Selected columns, records its position with
		// IndexOf in LoadCount, and removes it when the position is not 0. LoadCount is reset to 0
		// before every search, so 0 means no match was found for that line.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sbMethod = new StringBuilder();

			// Add, Remove and Drop all start by rebuilding Items from XMLItems, so the collection
			// reflects what the form last stored rather than leftover state.
			sbMethod.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sbMethod.AppendLine("For Each line in " + this.GetControlNameFromId("GridSelectedItems"));
			sbMethod.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
			sbMethod.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			sbMethod.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
			IEnumerable<string> statementList = this.ChildGridNode.GridVariables
				.Where(v => v.IsSelectedKey())
				.Select(v => "&" + v.SelectedVariableName + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName);
			sbMethod.AppendLine("If " + string.Join(" and ", statementList.ToArray()));
			sbMethod.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + this.GetVariableNameFromId("Items") + ".IndexOf(&" + this.GetVariableNameFromId("Item") + ")");
			sbMethod.AppendLine("exit");
			sbMethod.AppendLine("EndIf");
			sbMethod.AppendLine("EndFor");
			sbMethod.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
			sbMethod.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Remove(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
			sbMethod.AppendLine("EndIf");
			sbMethod.AppendLine("EndIf");
			sbMethod.AppendLine("EndFor");
			// After removal every row checkbox value is cleared, and the collection is serialized
			// back before the user subroutine runs.
			sbMethod.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
			sbMethod.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			sbMethod.AppendLine("Do " + this.GetEventNameFromId("U_RemoveMultipleSelection"));

			if (hasSmoothUX)
			{
				sbMethod.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sbMethod.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sbMethod.ToString();
		}

		// Generates the Add event, which walks the child grid's selected rows with
		// ResetMultirowIterator and GetNextMultirowItem while MultiRowHasNext is True. Each row
		// becomes a new Item appended to Items. With new row selection, values come from each
		// variable's row-selection variable and the scope code for the settings'
		// AddActionRowSelectionScope wraps the loop. Otherwise values come from the effective
		// variables and ItemSelected is reset afterwards.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sbMethod = new StringBuilder();
			sbMethod.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sbMethod, this.ChildGridNode, settings.AddActionRowSelectionScope);
				sbMethod.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sbMethod.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sbMethod.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sbMethod.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				{
					// In the row-selection branch only variables that also generate a
					// row-selection variable are copied. Fields of other key or shown variables
					// stay at their new() defaults.
					if ((var.ShouldShowInSelectedGrid() || var.IsSelectedKey()) && var.GenerateRowSelectionVariable)
					{
						sbMethod.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + var.InternalName + " = &" + var.GridRowSelectionVariableName);
					}
				}
				sbMethod.AppendLine("&"+ this.GetVariableNameFromId("Items") +".Add(&"+ this.GetVariableNameFromId("Item") +")");
				sbMethod.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sbMethod.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sbMethod, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				sbMethod.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sbMethod.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sbMethod.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sbMethod.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				{
					if (var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
					{
						sbMethod.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + var.InternalName + " = &" + var.GetEffectiveVariableName());
					}
				}

				sbMethod.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sbMethod.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sbMethod.AppendLine("EndDo");
				sbMethod.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
			}

			// XMLItems is written once before U_AddMultipleSelection, so the subroutine sees the
			// updated collection. It is written again afterwards to store the collection as it
			// stands after the subroutine.
			sbMethod.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			sbMethod.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));
			sbMethod.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");

			if (hasSmoothUX)
			{
				sbMethod.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sbMethod.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}
			return sbMethod.ToString();
		}

		// Generates the click event of the selected grid's check-all box. Every line whose
		// checkbox differs from the check-all value is set to that value. The method returns null
		// when the child grid does not use the new check-all, which is also when GetVariables does
		// not declare SelectedCheckAll.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sbMethod = new StringBuilder();

				sbMethod.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				sbMethod.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sbMethod.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
				sbMethod.AppendLine("EndIf");
				sbMethod.AppendLine("EndFor");
				return sbMethod.ToString();
			}
			else
			{
				return null;
			}
		}

		// Generates the row checkbox click. The check-all is first set to True and then set to
		// False if any line is unchecked. For example, rows checked/unchecked/checked give False,
		// and all checked gives True. An empty grid leaves it True.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sbMethod = new StringBuilder();

				sbMethod.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = True");
				sbMethod.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));

				sbMethod.AppendLine("If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sbMethod.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
				sbMethod.AppendLine("EndIf");
				sbMethod.AppendLine("EndFor");
				return sbMethod.ToString();
			}
			else
			{
				return null;
			}
		}

		// Only the SelectedGridDrop event has parameters, and only while drag and drop is enabled.
		// Every other method, and every method when drag and drop is off, gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!AllowDragAndDrop)
				return null;

			if (method.InternalId == "SelectedGridDrop")
			{
				// The Drop event takes one parameter for each variable shown in the selected grid
				// or used as a selected key, separated by commas. For two such variables A and B
				// the list is "&A, &B".
				return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v =>
					"&" + v.InternalName
				));
			}

			return null;
		}
		// Always false, so the parameter list from GetMethodParameters is always regenerated in
		// full.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region IVariablesGenerator Members

		// Declares the node's variables in a fixed order: Items typed on the whole SDT, Item typed
		// on its element level named SDT name plus "Item", XMLItems as long text, two booleans and
		// an integer counter. SelectedCheckAll is added only for the new check-all. Because this
		// is an iterator, the null check and the collection-root exception run only when the
		// caller enumerates the result.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// A null VariablesPart yields no variables instead of throwing.
			if (varPart == null)
				yield break;

			// A missing SDT and a non-collection SDT produce the same exception.
			SDT sdt = this.SDT.GetKBObject(varPart.Model) as SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

			Variable variable = new Variable(varPart);
			CommonHelpers.DefineVariableOnSDTOrBC(variable, sdt);
			yield return new FormVariable(variable, "Items");

			variable = new Variable(varPart);
			CommonHelpers.DefineVariableOnSDTOrBCLevel(variable, sdt, sdt.Name + "Item");
			yield return new FormVariable(variable, "Item");

			variable = new Variable(varPart);
			variable.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(variable, "XMLItems");

			variable = new Variable(varPart);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "SelectedGrid_Reload");

			variable = new Variable(varPart);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

			variable = new Variable(varPart);
			variable.Type = eDBType.INT;
			yield return new FormVariable(variable, "SelectedGrid_LoadCount");

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "SelectedCheckAll");
			}
		}

		#endregion

		#region Validation

		// Reports a missing grid and stops, because every later check reads ChildGridNode. The
		// other checks add errors and keep going: a non-collection SDT root, no selected key, and
		// no variable shown in the selected grid. The SDT-matching loop is different, because it
		// returns false at the first unmatched variable, so at most one such error is reported.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				isValid = false;
				return isValid;
			}

			SDT sdt = this.SDT.GetKBObject(FormDesignerPart.Model) as SDT;
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, Messages.SDT) }));
				isValid = false;
			}

			bool hasKey = false;
			bool hasVisible = false;
			// The flags are OR-accumulated, so a single key and a single shown variable among all
			// grid variables are enough.
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				hasKey |= variable.IsSelectedKey();
				hasVisible |= variable.ShouldShowInSelectedGrid();
			}

			if (!hasKey)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this.ChildGridNode) }));
				isValid = false;
			}

			if (!hasVisible)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this.ChildGridNode) }));
				isValid = false;
			}

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					string variableName = variable.GetEffectiveVariableName();
					bool found = false;
					// Only direct items of the SDT root are searched, and the name comparison is
					// an exact, case-sensitive string.Equals on leaf SDTItem entries.
					foreach (Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem item in sdt.SDTStructure.Root.Items)
					{
						if (item.IsLeafItem && item is Jalnora.Genexus.Common.Parts.SDT.SDTItem
							&& string.Equals((item as Jalnora.Genexus.Common.Parts.SDT.SDTItem).Name, variableName))
						{
							found = true;
							break;
						}
					}

					if (!found)
					{
						output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
				}
			}

			return isValid;
		}

		#endregion

		#region Auxiliar

		// Emits the form's start-up code for this node. It runs the deprecated check-all title
		// code, then rebuilds Items from XMLItems and sets SelectedGrid_Reload to True. That flag
		// makes SelectedGridLoad rebuild rows from the collection instead of reloading the
		// existing lines. Finally it hides the XMLItems variable, which the form still needs to
		// hold the collection between requests.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Applies only when the root form reports that the deprecated multirow logic should be
		// generated. In that case the title of the selected grid's checkbox column becomes an HTML
		// checkbox whose onClick calls checkallgrid with that column's variable name, with
		// TitleFormat set to 1.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
				string displayVariable;

				if ((FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
				{
					displayVariable = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");

					sb.AppendLine("&" + displayVariable + ".TitleFormat = 1");
					sb.AppendLine("&" + displayVariable + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + displayVariable + "'\" +  !');\" class=\"\" >'");
				}
		}

		#endregion

		#region IGetRowsCells Members

		// One row with three cell labels, in the same order as the three cells that GetWebForm
		// emits.
		public string[][] GetRowsCells()
		{
			return new string[][]{ new string[] { "Original Grid", "Selector Buttons", "Selected Grid"} };
		}

		// Returns a fixed help page identifier for this node type.
		public override int GetHelpPageId()
		{
			return 19930;
		}

		#endregion
	}
}
