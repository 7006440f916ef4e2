/*
 * Defines the multiple-selection designer node: a child grid of source rows, Add and Remove image
 * actions, and a second grid that lists the items picked so far. The picked items live in an SDT
 * collection variable that is serialized into an XML form variable. GetWebForm and
 * GetAbstractWebForm render the classic and responsive layouts. GetVariables declares the
 * variables that the generated event code uses. The BaseDesignerNodeMethodImplementer methods emit
 * that event code: each handler rebuilds the collection from XML, changes it, writes it back to
 * XML and then calls a user hook subroutine. InternalValidateData checks that the child grid's key
 * and shown variables match leaf items of the SDT root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.CustomTypes;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Helpers.Structure;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Methods

	// Each MethodDef id here is produced by a method below that carries the matching
	// BaseDesignerNodeMethodImplementer attribute. Each VariableDef id matches a FormVariable id
	// yielded by GetVariables. The generated names come from GetEventNameFromId,
	// GetVariableNameFromId and GetControlNameFromId, which fill {InternalName} into these
	// patterns. For a node named X, the selected grid is therefore SelectedGrid_X and the XML
	// variable is XMLItems_X.
	[MethodDef("SelectedGridLoad",
					MethodType_Enum.Event,
					MethodVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
					"SelectedGrid_{InternalName}.Load")]
	[MethodDef("SelectedGridDrop",
					MethodType_Enum.Event,
					MethodVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
					"SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("LoadOtherColumns",
					MethodType_Enum.Subroutine,
					MethodVisibilityType_Enum.EnabledOnlyForNonCompatibleGenerators,
					"'U_LoadSelectedGridRowVars({InternalName})'")]
	[MethodDef("U_RemoveMultipleSelection",
					MethodType_Enum.Subroutine,
					MethodVisibilityType_Enum.EnabledOnlyForNonCompatibleGenerators,
					"'U_RemoveMultipleSelection({InternalName})'")]
	[MethodDef("IsInCollection",
					MethodType_Enum.Subroutine,
					MethodVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
					"'IsInCollection({InternalName})'")]
	[MethodDef("Add",
					MethodType_Enum.Event,
					MethodVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
					"'Add({InternalName})'", true)]
	[MethodDef("Remove",
					MethodType_Enum.Event,
					MethodVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
					"'Remove({InternalName})'", true)]
	[MethodDef("SelectedClick",
					MethodType_Enum.Event,
					MethodVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
					"&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll",
					MethodType_Enum.Event,
					MethodVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
					"&SelectedCheckAll_{InternalName}.Click", true)]


	#endregion Methods

	#region Variables


	[VariableDefAttribute("SelectedGrid_LoadCount",
						  VariableVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						  "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDefAttribute("SelectedGrid_Reload",
						  VariableVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						  "Reload_{InternalName}", false)]
	[VariableDefAttribute("SelectedGrid_MultiRowItemSelected",
						  VariableVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						  "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDefAttribute("Items",
						  VariableVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						  "{InternalName}Items", true)]
	[VariableDefAttribute("XMLItems",
						  VariableVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						  "XMLItems_{InternalName}", false)]
	[VariableDefAttribute("Item",
						  VariableVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						  "{InternalName}Item", true)]
	[VariableDefAttribute("SelectedCheckAll",
						  VariableVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						  "SelectedCheckAll_{InternalName}", false)]

	#endregion Variables

	#region Controls
	[ControlDefAttribute("AddItem",
						ControlType_Enum.Event,
						ControlVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						"{InternalName}_Remove", true)]
	[ControlDefAttribute("RemoveItem",
						ControlType_Enum.Event,
						ControlVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						"{InternalName}_Add", true)]
	[ControlDefAttribute("GridSelectedItems",
						ControlType_Enum.Event,
						ControlVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						"SelectedGrid_{InternalName}")]
	[ControlDefAttribute("SelectedItemsMainTable",
						ControlType_Enum.Table,
						ControlVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						"SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDefAttribute("SelectedItemsResponsiveTable",
						ControlType_Enum.Table,
						ControlVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						"SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("SelectedItemsResponsiveTableContainer",
						ControlType_Enum.Table,
						ControlVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						"SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDefAttribute("MainMultipleSelectionResponsiveTable",
						ControlType_Enum.Table,
						ControlVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						"MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("MultipleSelectionActionsContainerResponsiveTable",
						ControlType_Enum.Table,
						ControlVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						"MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("TableGridContainerMultipleSelection",
						ControlType_Enum.Table,
						ControlVisibilityType_Enum.EnabledOnlyForSupportedGenerators,
						"TableGridContainerMultipleSelection_{InternalName}", true)]
	#endregion Controls
	[NodeDefinitionAttribute("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class MultipleSelectionNode : BaseDesignerNode,
										 IGetCommands,
										 IWebFormGenerator,
										 IMethodsGenerator,
										 IVariablesGenerator,
										 INodeIsVisibleProperty,
										 INodeGetDefaultValue,
										 IAbstractWebFormGenerator,
										 IGetRowsCells
	{
		// GetVariables and InternalValidateData both require this SDT to resolve and to have a
		// collection root. The Items variable is typed on the SDT and Item on its level named SDT
		// name plus "Item", so every Items/Item assignment in the generated code depends on this
		// reference.
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		// IsVisibleProperty shows this only when the root form's WebFormGenerator is not None.
		// When it is true, GetSelectedGrid wraps the selected grid in a "Section_Scroll" section
		// carrying Width and Height.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { this.SetPropertyValue("Scroll", value); }
		}

		// Visible only when Scroll is true and the generator is not None. GetSelectedGrid passes
		// it as HEIGHT, and only when it is non-empty, so an empty value leaves the section height
		// unset.
		[System.ComponentModel.DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[System.ComponentModel.Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		// Same rules as Height: shown only with Scroll on and a non-None generator, and sent as
		// WIDTH only when non-empty.
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		// Its string form is the class given to the selected grid in both layouts, through
		// BeginGrid in the classic form and BeginSimpleGrid in the responsive one.
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue("Grid_WorkWith")]
		[System.ComponentModel.Description("Selected Grid Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		// When unset, the value comes from the designer settings' AddImage through
		// GetDefaultValue. Both layouts use its EntityKey string as the image source, so a null
		// reference here would fail during rendering.
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition(NotNull = true)]
        public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { this.SetPropertyValue("AddImage", value); }
		}
		// Mirrors AddImage: the default comes from the RemoveImage setting, and the EntityKey
		// string becomes the source of the Remove action image in both layouts.
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition(NotNull = true)]
        public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { this.SetPropertyValue("RemoveImage", value); }
		}
		// The default comes from the designer settings. When true, it adds AllowDrag/AllowDrop to
		// the selected grid, gives the SelectedGridDrop event a body and supplies its parameters;
		// when false, the drop method and its parameters are both null.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { this.SetPropertyValue("AllowDragAndDrop", value); }
		}
		// Shown only when the generator is None, which is the case where only GetAbstractWebForm
		// uses it, for the outer responsive table. The default is the JSON built in
		// GetDefaultValue.
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		// Answers visibility for the properties marked with BaseDesignerNodeVisibleResolver. Any
		// other name throws instead of falling back to visible, so a new resolver-marked property
		// needs a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.None;
				case "Width":
				case "Height":
					// Width and Height read Scroll from the supplied property bag, not from this
					// node, so an edit to Scroll that is still pending in the bag toggles them
					// straight away.
					return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.None;
				case "ResponsiveSizes":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.None;
			}

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Handles the properties marked with BaseDesignerNodeDefaultValueResolver. Each handled
		// case sets value and returns true; an unhandled name throws, so the method never returns
		// false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AddImage":
					// The settings local declared in this case is in scope for the whole switch,
					// so the later cases assign it without declaring it again. Removing this case
					// means moving the declaration.
					var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.AddImage;
					return true;
				case "RemoveImage":
					settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RemoveImage;
					return true;
				case "AllowDragAndDrop":
					settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.AllowDragAndDrop;
					return true;
				case nameof(ResponsiveSizes):
					var converter = new ResponsiveSizesConverter();
					// The default layout has two scales, sm and lg, each with one row of two
					// cells. For sm, the first cell has width 50 and the second width 8 with
					// offset 0. For lg, the first cell is an empty object and the second again has
					// width 8 with offset 0.
					value = converter.ConvertFrom(@"[{""scale"":""sm"",""rows"":[[{""width"":50},{""width"":8,""offset"":0}]]},{""scale"":""lg"",""rows"":[[{},{""width"":8,""offset"":0}]]}]");
					return true;
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Offers the three grid kinds only while no BaseGridNode child exists, and AttributesNode
		// only while none exists. The node therefore accepts at most one of each, though the grid
		// can come before or after the attributes.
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

		#region Commands

		// The add-grid commands appear only when there are no children at all, so adding an
		// AttributesNode first hides them. CommandGenerateDataSDT appears once any grid child is
		// present.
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

		#region IWebFormGenerator Members

		// Returns a fresh dictionary on each call: Sortable is always false, plus
		// AllowDrag/AllowDrop when drag and drop is on. Both renderers go on to change the
		// returned instance, so it must not be cached.
		Dictionary<string, object> GetPropertiesForSelectedGrid()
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

		// Looks only at the first child. It is null when there are no children or when the first
		// child is not a grid, even if a grid sits later in the list, where GetChildByType would
		// still find it.
		private BaseGridNode ChildGridNode => (this.Children.Count > 0 ? this.Children[0] as BaseGridNode : null);

		// Builds a one-row table with three cells: the source grid, the Remove and Add images, and
		// the XML variable with the selected grid. This matches the three labels returned by
		// GetRowsCells. Without a grid child it throws instead of returning partial markup.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null )
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");

				sb.Append(this.ChildGridNode.GetWebForm(webFormPart));

				sb.Append("</TD>");
				sb.Append("<TD>");
				Dictionary<string, object> properties = new Dictionary<string, object>();
				var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The alt entry is added only for a non-empty tooltip, while the tooltip itself is
				// still passed as the image's own argument.
				if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
				}
				// The image control names are built inline as {InternalName}_Remove and _Add. Each
				// is wired to the generated Remove or Add event through GetEventNameFromId.
				sb.Append(WebForm.Image(String.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));
				properties = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
				}
				sb.Append(WebForm.Image(String.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
				sb.Append("</TD>");

				sb.Append("<TD valign=\"top\">");
				// XMLItems holds the serialized selection. Add, Remove, drop and the
				// initialization code each rebuild Items from it with FromXml before working, and
				// Add, Remove and drop write it back with ToXml afterwards.
				// AppendInitializationCode hides it.
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(this.GetSelectedGrid(webFormPart));
				sb.Append("</TD>");

				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());

				return sb.ToString();
			}
			throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Renders the selected grid inside a section, scrollable when Scroll is on. It is
		// optionally wrapped in a check-all table and is followed by the AttributesNode's form
		// when one exists.
		String GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> gridProperties;
			Dictionary<string, object> sectionProperties;
			String sectionName;

			gridProperties = GetPropertiesForSelectedGrid();
			sectionProperties = new Dictionary<string, object>();
			sectionName = string.Empty;

			// Without Scroll, the section name stays empty and no size properties are added,
			// whatever Width and Height hold.
			if (this.Scroll)
			{
				if (!String.IsNullOrEmpty(this.Width))
					sectionProperties.Add("WIDTH", this.Width);
				if (!String.IsNullOrEmpty(this.Height))
					sectionProperties.Add("HEIGHT", this.Height);
				sectionName = "Section_Scroll";
			}

			sb.Append(WebForm.BeginSection("", sectionName, sectionProperties));

			var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// With the newer check-all, the grid sits in the second cell of a table whose first
			// cell holds the SelectedCheckAll checkbox. Otherwise AppendSelectedGridCheckallCode
			// draws the header checkbox through the column title at runtime.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}
			sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"),
													this.Theme.ToString(),
													String.Empty,
													String.Empty,
													0,
													Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.LinesOddAndEven,
													null,
													null,
													gridProperties));

			// The first column is always the per-row selection checkbox. Remove and the check-all
			// events read it line by line.
			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// Once BeginGrid has used the grid-level entries, the same dictionary is emptied and
			// holds only ColReadOnly. Sortable and AllowDrag/AllowDrop never reach the data
			// columns, and every data column is read-only.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);

			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				// Key variables are always emitted because Remove matches rows by their
				// SelectedVariableName. Their visibility argument is ShouldShowInSelectedGrid, so
				// a key that is not marked for showing becomes a hidden column.
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					sb.Append(WebForm.GridVariable(gridVariable.SelectedVariableName, "Attribute_Grid", gridVariable.Description, gridVariable.ShouldShowInSelectedGrid(), null, gridProperties));
				}
			}
			sb.Append(WebForm.EndGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}

			// The AttributesNode form goes into its own nested section, and only after that is the
			// outer section from BeginSection closed.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}
			sb.Append(WebFormHelper.EndSection());

			return sb.ToString();
		}

		#endregion IWebFormGenerator Members

		#region IAbstractWebFormGenerator Members

		// Responsive counterpart of GetWebForm, using the same three-cell order. The outer table
		// uses ResponsiveSizes, and the action cell stacks Remove above Add in separate rows of an
		// inner responsive table.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null )
			{
				StringBuilder sb = new StringBuilder();

				var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable").ToString(), settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());

				sb.Append( WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable").ToString(), settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> properties = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}
				// Here the event travels as an eventGX property, and a non-empty tooltip fills
				// both alt and title, unlike the classic form which sets only alt.
				properties.Add("eventGX", this.GetEventNameFromId("Remove"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem").ToString(), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				properties = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Add"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem").ToString(), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), properties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());

				sb.Append(WebLayoutHelper.EndTableCell());

				// The third cell is top-aligned and holds a full-width table. Its first cell is
				// the XMLItems variable and its second is the responsive selected grid.
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(this.GetAbstractSelectedGrid(webFormPart, settings));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());

				return sb.ToString();
			}
			throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds the selected grid as a simple grid inside a responsive container. The first row
		// holds the grid, with the check-all table when that is enabled. A second row holds the
		// AttributesNode's layout only when that child exists.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> gridProperties;
			Dictionary<string, object> columnProperties;
			Dictionary<string, object> checkAllProperties;

			gridProperties = GetPropertiesForSelectedGrid();

			sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				checkAllProperties = new Dictionary<string, object>();
				// The check-all checkbox is rendered with no label.
				checkAllProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), String.Empty, String.Empty, gridProperties));

			columnProperties = new Dictionary<string, object>();
			columnProperties["ColumnClass"] = "LanviRaGridColumn";
			// The selection checkbox column gets the fixed class "LanviRaGridColumn" and is
			// emitted before any data column.
			sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, columnProperties));

			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					columnProperties = new Dictionary<string, object>();
					// A VariableNode starts from its own grid-variable properties; other
					// IGridVariableNode kinds start from an empty dictionary. Either way the four
					// keys set next override whatever was there.
					if ((gridVariable is VariableNode))
					{
						columnProperties = (gridVariable as VariableNode).GetPropertiesForGridVariable();
					}
					columnProperties["ReturnOnClick"] = false;
					columnProperties["ColReadOnly"] = true;
					// The column classes come from the variable's four ShowIn flags, with the
					// first two arguments fixed at false. The results are joined with spaces into
					// one class string.
					columnProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, gridVariable.ShowInExtraSmall, gridVariable.ShowInSmall, gridVariable.ShowInMedium, gridVariable.ShowInLarge).ToArray());
					// Unlike the classic layout, visibility here follows gridVariable.Visible
					// rather than ShouldShowInSelectedGrid.
					columnProperties["ColVisible"] = gridVariable.Visible;
					sb.Append(WebLayout.SimpleGridVariable(gridVariable.SelectedVariableName, "Attribute_Grid", gridVariable.Description, null, columnProperties));
				}
			}

			sb.Append(WebLayout.EndSimpleGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// The attributes block goes in an extra row of the same container, wrapped in its own
			// responsive table, before the container is closed.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			sb.Append(WebLayoutHelper.EndResponsiveTable());

			return sb.ToString();
		}

		#endregion IAbstractWebFormGenerator Members

		#region IMethodsGenerator Members

		// Serves two hook ids with one static body that holds only a guidance comment. Add and
		// drop call U_AddMultipleSelection and Remove calls U_RemoveMultipleSelection after the
		// collection has changed, so user code here sees the updated items.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Returns null when drag and drop is off. Otherwise it emits the drop body: rebuild Items
		// from XML, run IsInCollection, and only when the row is absent create Item, copy each
		// shown or key field from the like-named variable, add it and reserialize. After that it
		// clears the source grid's ItemSelected and calls the add hook.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{

			if (this.AllowDragAndDrop)
			{
				// With smooth UX, both grids get a Refresh() call at the end so the client shows
				// the changed lists.
				bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
				// The InCollection flag is a variable of the root form node, not of this node. The
				// generated IsInCollection subroutine sets it, which is why this Do must come
				// before the If.
				sb.AppendFormat("If not &{0}\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
				{
					if (gridVariable.ShouldShowInSelectedGrid() || gridVariable.IsSelectedKey())
					{
						// The values come from &{InternalName} variables. GetMethodParameters
						// declares these same names as the drop event's parameters.
						sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), gridVariable.InternalName);
					}
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendLine("EndIf");
				// ItemSelected is cleared whether or not the dropped row was a duplicate.
				sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
				// With the newer row selection, the child grid appends its own remove-item
				// subroutine to this body.
				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
				{
					this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
				}
				if (hasSmoothUX)
				{
					sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
					sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
				}
				return sb.ToString();
			}
			return null;
		}

		// Empty by default. SelectedGridLoad calls it once per loaded row, after the shown fields
		// are set and before Load, so extra columns can be filled from the current item.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Emits the selected grid's Load event in two modes. When Reload is false, it reloads the
		// lines already in the grid. When Reload is true, it walks Items by index using LoadCount
		// as the counter. For Count 2, the counter goes 1 (load), 2 (load), then 3 > 2, which
		// exits. AppendInitializationCode sets Reload to True.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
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
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// With the newer check-all, each row loaded from the collection starts with its
				// selection checkbox cleared.
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}

			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					// Each key or shown variable is set from the same-named field of the item at
					// the current index. These SelectedVariableName variables are the selected
					// grid's columns.
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", gridVariable.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), gridVariable.InternalName);
				}
			}
			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");
			return sb.ToString();
		}

		// Emits a subroutine that sets the root's InCollection flag when some item matches the
		// current row on every key. The conditions are joined with " And ". Two keys A and B, with
		// effective names equal to their internal names, give "&A = &Item.A And &B = &Item.B"
		// (Item being this node's item variable). The loop exits at the first match.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			var sb = new StringBuilder();
			sb.AppendFormat("&{0} = False\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
			sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\tIf ");
			var filters = new List<string>();
			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey())
				{
					// The current row is read through GetEffectiveVariableName, while Remove
					// compares SelectedVariableName. The two sides read different variables.
					filters.Add(String.Format("&{0} = &{1}.{2}", gridVariable.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), gridVariable.InternalName));
				}
			}
			sb.AppendLine(String.Join(" And ", filters.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");
			return sb.ToString();
		}

		// Emits the Add event. It rebuilds Items from XML, walks the source grid's selected rows
		// through the ResetMultirowIterator/GetNextMultirowItem protocol, appends one new Item per
		// row, then reserializes and calls the add hook.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// With the newer row selection, the scope code from the AddActionRowSelectionScope
				// setting comes first. Fields are copied from each variable's
				// GridRowSelectionVariableName, and only for variables that have
				// GenerateRowSelectionVariable. The selection is cleared afterwards with the same
				// scope.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
				{
					if ((gridVariable.ShouldShowInSelectedGrid() || gridVariable.IsSelectedKey()) && gridVariable.GenerateRowSelectionVariable)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + gridVariable.InternalName + " = &" + gridVariable.GridRowSelectionVariableName);
					}
				}
				sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Otherwise the loop copies from each variable's effective name, and only
				// ItemSelected is reset afterwards.
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
				{
					if (gridVariable.ShouldShowInSelectedGrid() || gridVariable.IsSelectedKey())
					{
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), gridVariable.InternalName, gridVariable.GetEffectiveVariableName());
					}
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.Append("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}
			// XMLItems is written before the hook, so the hook already sees the serialized state.
			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			if (hasSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}

			return sb.ToString();
		}

		// Emits the Remove event. For each checked line of the selected grid, it searches Items
		// for the item whose key fields equal that line's SelectedVariableName values and stores
		// its IndexOf result in LoadCount. It removes by that index only when the result is not 0,
		// which the generated code treats as not found. For example, a match on the second item
		// gives 2, and Remove(2) drops it.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");
			List<String> filters = new List<String>();
			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey())
				{
					filters.Add(String.Format("&{0} = &{1}.{2}", gridVariable.SelectedVariableName, this.GetVariableNameFromId("Item"), gridVariable.InternalName));
				}
			}
			sb.Append(String.Join(" And ", filters.ToArray()));
			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			sb.Append("\r\n\t\t\t\texit");
			sb.Append("\r\n\t\t\tEndIf");
			sb.Append("\r\n\t\tEndFor");
			sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\t\tEndIf");
			sb.Append("\r\n\tEndIf");
			sb.Append("\r\nEndFor");
			// After the loop, the checkbox variable is reset, XMLItems is rewritten and the remove
			// hook runs.
			sb.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));
			if (hasSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();

		}

		// Returns null unless the newer check-all is used. The body copies the header checkbox
		// value into every line's selection checkbox, writing only lines whose value differs.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}

		// Recomputes the header checkbox after a row click: it starts at True and becomes False at
		// the first unchecked line. An empty grid therefore leaves it True.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = True");
				sb.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				sb.AppendLine("If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");

				return sb.ToString();
			}
			return null;
		}

		#endregion IMethodsGenerator Members

		// Gives parameters only to SelectedGridDrop, and only with drag and drop enabled. They are
		// the shown variables' internal names as &-prefixed, comma-separated text, so shown
		// variables A and B give "&A, &B".
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!this.AllowDragAndDrop)
				return null;
			if (method.InternalId == "SelectedGridDrop")
				return string.Join(", ", from v in this.ChildGridNode.GridVariables
										 where v.ShouldShowInSelectedGrid()
										 select String.Format("&{0}", v.InternalName));
			else
				return null;
		}

		// Always false, whatever the method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#region IVariablesGenerator Members

		// The order matters. The check-all title code comes first; then Items is rebuilt from
		// XMLItems. Reload is set True so the next SelectedGridLoad fills the grid from the
		// collection rather than from existing lines. Finally XMLItems is hidden on the form.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Runs only without the newer check-all. It sets TitleFormat 1 and puts an HTML checkbox
		// in the selection column's title whose onClick calls checkallgrid with this variable's
		// name. The class attribute is left empty.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		// Yields nothing when varParts is null, and throws when the SDT is missing or its root is
		// not a collection. Otherwise it yields, in order: Items typed on the SDT, Item on the
		// level named SDT name plus "Item", XMLItems as LONGVARCHAR, the Reload and row-selection
		// booleans, the LoadCount integer, and SelectedCheckAll only with the newer check-all.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts != null)
			{
				SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;
				if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
					throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

				Jalnora.Genexus.Common.Variable v = new Jalnora.Genexus.Common.Variable(varParts);
				CommonHelpers.DefineVariableOnSDT(v, sdt);
				yield return new FormVariable(v, "Items");

				v = new Jalnora.Genexus.Common.Variable(varParts);
				CommonHelpers.DefineVariableOnSDTLevel(v, sdt, sdt.Name + "Item");
				yield return new FormVariable(v, "Item");

				v = new Jalnora.Genexus.Common.Variable(varParts);
				v.Type = Jalnora.Genexus.Common.eDBType.LONGVARCHAR;
				yield return new FormVariable(v, "XMLItems");

				v = new Jalnora.Genexus.Common.Variable(varParts);
				v.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(v, "SelectedGrid_Reload");

				v = new Jalnora.Genexus.Common.Variable(varParts);
				v.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new FormVariable(v, "SelectedGrid_MultiRowItemSelected");

				v = new Jalnora.Genexus.Common.Variable(varParts);
				v.Type = Jalnora.Genexus.Common.eDBType.INT;
				yield return new FormVariable(v, "SelectedGrid_LoadCount");

				if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				{
					v = new Jalnora.Genexus.Common.Variable(varParts);
					v.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
					yield return new FormVariable(v, "SelectedCheckAll");
				}
			}
		}
		#endregion IVariablesGenerator Members

		// A missing first-child grid stops validation at once. The SDT, key and visible-variable
		// errors then accumulate so all of them are reported together. The final field check adds
		// one error and returns at the first key or shown variable whose effective name is not a
		// leaf SDTItem directly under the collection root.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool placeOperationInValidationOk = true;
			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// The null-conditional turns an unset SDT reference into the same "root must be a
			// collection" error as a wrong one, instead of an exception.
			SDT sdt = this.SDT?.GetKBObject(this.FormDesignerPart.Model) as SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
				placeOperationInValidationOk = false;
			}

			bool hasKeys = false, hasVisibleVariables = false;
			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				hasKeys |= gridVariable.IsSelectedKey();
				hasVisibleVariables |= gridVariable.ShouldShowInSelectedGrid();
			}
			if (!hasKeys)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				placeOperationInValidationOk = false;
			}
			if (!hasVisibleVariables)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				placeOperationInValidationOk = false;
			}

			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (sdt != null && (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid()))
				{
					string var = gridVariable.GetEffectiveVariableName();
					bool found = false;
					// Only the root level's direct items are searched. Non-leaf entries and
					// entries that are not SDTItem are skipped, so fields inside nested levels
					// never satisfy a match.
					foreach (IStructureItem item in ((StructureItem<SDTLevelEntity>)(sdt.SDTStructure.Root)).Items)
					{
						if (!item.IsLeafItem)
						{
							continue;
						}
						if (!(item is SDTItem))
						{
							continue;
						}

						// String.Equals here is ordinal and case-sensitive, so a variable
						// "customerid" does not match an SDT item "CustomerId".
						if (String.Equals(((LeafItem<SDTItemEntity>)((SDTItem)item)).Name, var))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						output.Add(new OutputError(String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, var), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				}
			}
			return placeOperationInValidationOk;
		}

		// A single row of three labels naming the three cells that both layouts build: source
		// grid, action images and selected grid.
		public string[][] GetRowsCells()
		{
			return new string[][]{
					 new string[] {
						"Original Grid",
						"Selector Buttons",
						"Selected Grid"
					}};
		}

		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
