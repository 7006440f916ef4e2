/*
 * Turns a grid child and a collection SDT into a two-grid selection pattern: the original grid,
 * Remove and Add image buttons, and a read-only grid of selected items. The markup comes in a
 * classic table layout (GetWebForm) or a responsive layout (GetAbstractWebForm), and the node also
 * produces the panel variables and the event code. The chosen items live in an Items collection
 * variable that is mirrored in an XML text variable on the form. The Add, Remove and Drop code
 * each reload Items from that XML, change it, write it back with ToXml, call a user hook and,
 * under smooth UX, refresh both grids. Each grid variable takes part only if IsSelectedKey or
 * ShouldShowInSelectedGrid is true: key variables identify an item in IsInCollection and Remove,
 * and key or shown variables are copied into items and listed as columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.ElementModel;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Errors;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes declare the methods, controls and variables that this node contributes
	// to the panel. Each name pattern embeds {InternalName}, so two selection nodes on one form
	// get distinct names. The first argument of each ControlDef and VariableDef is the id that
	// GetControlNameFromId and GetVariableNameFromId are later called with. The entries with a
	// false last argument are the ones whose code is produced by the attributed generator methods
	// below.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false),
	MethodDef("Add", MethodType_Enum.SubRutine, MethodVisibilityType_Enum.Public, "'Add({InternalName})'", true),
	MethodDef("Remove", MethodType_Enum.SubRutine, MethodVisibilityType_Enum.Public, "'Remove({InternalName})'", true),
	ControlDef(SelectedItemsControlId, ControlType_Enum.Table, ControlVisibilityType_Enum.ReadCodeOnly, "SelectedUItemsMainTable_{InternalName}", true),
	ControlDef(MainMultipleSelectionResponsiveTableId, ControlType_Enum.Table, ControlVisibilityType_Enum.ReadCodeOnly, "MainMultipleSelectionResponsiveTable_{InternalName}", true),
	ControlDef(SelectedItemsResponsiveTableControlId, ControlType_Enum.Table, ControlVisibilityType_Enum.ReadCodeOnly, "SelectedItemsResponsiveTable_{InternalName}", true),
	ControlDef(RemoveItemControlId, ControlType_Enum.Button, ControlVisibilityType_Enum.ReadCodeOnly, "{InternalName}_Add", true),
	ControlDef(AddItemId, ControlType_Enum.Button, ControlVisibilityType_Enum.ReadCodeOnly, "{InternalName}_Remove", true),
	ControlDef(ActionsContainerResponsiveTableId, ControlType_Enum.Table, ControlVisibilityType_Enum.ReadCodeOnly, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true),
	ControlDef(TableContainerMultipleSelectionId, ControlType_Enum.Table, ControlVisibilityType_Enum.ReadCodeOnly, "TableGridContainerMultipleSelection_{InternalName}", true),
	ControlDef(SelectedItemsResponsiveTableContainerId, ControlType_Enum.Table, ControlVisibilityType_Enum.ReadCodeOnly, "SelectedItemsResponsiveTableContainer_{InternalName}", true),
	ControlDef(SelectedGridControlID, ControlType_Enum.Button, ControlVisibilityType_Enum.ReadCodeOnly, "SelectedGrid_{InternalName}", false),
	MethodDef("SelectedGridLoad", MethodType_Enum.SubRutine, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Load", false),
	MethodDef("LoadOtherColumns", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false),
	VariableDef(SelectedGrid_ItemSelectedVariableId, VariableVisibilityType_Enum.ReadNoCode, "SelectedGridMultiRowItemSelected_{InternalName}", false),
	VariableDef(SelectedCheckAllVariableId, VariableVisibilityType_Enum.ReadNoCode, "SelectedCheckAll_{InternalName}", false),
	VariableDef(SelectedGrid_ReloadVariableId, VariableVisibilityType_Enum.ReadNoCode, "Reload_{InternalName}", false),
	VariableDef(SelectedGridLoadCountVariableId, VariableVisibilityType_Enum.ReadNoCode, "SelectedGridLoadCount_{InternalName}", false),
	VariableDef(SelectedGridItemsVariableId, VariableVisibilityType_Enum.ReadNoCode, "{InternalName}Items", true),
	VariableDef(SelectedGridItemVariableId, VariableVisibilityType_Enum.ReadNoCode, "{InternalName}Item", true),
	MethodDef("IsInCollection", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'IsInCollection({InternalName})'", false),
	MethodDef("CheckAll", MethodType_Enum.SubRutine, MethodVisibilityType_Enum.Public, "&SelectedCheckAll_{InternalName}.Click", true),
	MethodDef("SelectedClick", MethodType_Enum.SubRutine, MethodVisibilityType_Enum.Public, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true),
	MethodDef("SelectedGridDrop", MethodType_Enum.SubRutine, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Drop", true),
	MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]
    [VariableDef("XMLItems", VariableVisibilityType_Enum.ReadNoCode, "XMLItems_{InternalName}", false)]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		// Public ids that link the VariableDef and ControlDef attributes to the name lookups in
		// the generators. XmlVariableId must keep the same text as the literal "XMLItems" in the
		// separate VariableDef attribute above the class, because that attribute does not use the
		// constant.
		public const string SelectedGridControlID = "GridSelectedItems";
		public const string SelectedCheckAllVariableId = "SelectedCheckAll";
		public const string SelectedGrid_ItemSelectedVariableId = "SelectedGrid_MultiRowItemSelected";
		public const string SelectedGrid_ReloadVariableId = "SelectedGrid_Reload";
		public const string SelectedGridLoadCountVariableId = "SelectedGrid_LoadCount";
		public const string XmlVariableId = "XMLItems";
		public const string SelectedGridItemsVariableId = "Items";
		public const string SelectedGridItemVariableId = "Item";

		// Private control ids used only when building markup, either as ControlDef keys or as
		// GetControlNameFromId arguments.
		const string SelectedItemsControlId = "SelectedItemsMainTable";
		const string MainMultipleSelectionResponsiveTableId = "MainMultipleSelectionResponsiveTable";
		const string SelectedItemsResponsiveTableControlId = "SelectedItemsResponsiveTable";
		const string RemoveItemControlId = "RemoveItem";
		const string AddItemId = "AddItem";
		const string ActionsContainerResponsiveTableId = "MultipleSelectionActionsContainerResponsiveTable";
		const string TableContainerMultipleSelectionId = "TableGridContainerMultipleSelection";
		const string SelectedItemsResponsiveTableContainerId = "SelectedItemsResponsiveTableContainer";

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public MultipleSelectionNode()
		{
		}

		// Must reference an SDT whose root is a collection. GetVariables throws and
		// InternalValidateData reports an error when it is missing or is not a collection.
		[NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}


		// Only offered when the form does not use the responsive generator (see
		// IsVisibleProperty). When true, GetSelectedGrid wraps the selected grid in a scrolling
		// section.
		[Category("Appearance")]
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { this.SetPropertyValue("Scroll", value); }
		}



		// A measure string that is checked by MeasureValidResolver. It is applied only when Scroll
		// is on and the value is not empty, so an empty value leaves the section without a HEIGHT.
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		// Same rules as Height. The value is written as the WIDTH of the scrolling section only
		// when Scroll is on and the value is not empty.
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		// The class of the selected grid. Both layouts pass its ToString() as the grid class.
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		[DefaultValue("Grid_WorkWith")]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		// The default value comes from the designer settings through GetDefaultValue.
		// EntityKey.ToString() of the referenced image is used as the image source of the Add
		// button in both layouts.
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { this.SetPropertyValue("AddImage", value); }
		}

		// The Remove button's counterpart of AddImage. It uses the same defaulting and the same
		// use of EntityKey.
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { this.SetPropertyValue("RemoveImage", value); }
		}
		// Drives three things: the AllowDrag and AllowDrop grid properties in
		// GetPropertiesForSelectedGrid, whether the Drop event code is produced, and whether the
		// Drop event gets a parameter list.
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

		// Used only by GetAbstractWebForm, as the sizes of the outer responsive table. Its default
		// is the JSON built in GetDefaultValue.
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		// Answers per property name whether the designer shows it, based on the root form's
		// generator. For example, under the responsive generator Scroll, Width and Height are
		// hidden and ResponsiveSizes is shown. Otherwise Scroll is shown, and Width and Height
		// show only while Scroll is true.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					{
						return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Responsive;

					}
				case "Width":
				case "Height":
					{
						// Scroll is read from the property bag passed in, not from this node's own
						// property.
						if (propertyBag.GetPropertyValue<bool>("Scroll"))
							return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Responsive;
						else
							return false;
					}
				case "ResponsiveSizes":
					{
						return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive;
					}
				default:
					{
						// Any name not listed here throws. A new property that carries a
						// BaseDesignerNodeVisibleResolver attribute needs its own case.
						throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
					}
			}
		}

		// Supplies the defaults for the properties marked with
		// BaseDesignerNodeDefaultValueResolver. Every handled case returns true with a value, and
		// any other name throws.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AddImage":
					{
						// The image and drag-and-drop defaults are read from the
						// WebPanelDesignerSettings of the designer part each time they are asked
						// for.
						WebPanelDesignerSettings designerSettings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = designerSettings.AddImage;
						return true;
					}
				case "AllowDragAndDrop":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.AllowDragAndDrop;
						return true;
					}
				case "RemoveImage":
					{
						WebPanelDesignerSettings designerSettings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = designerSettings.RemoveImage;
						return true;
					}
				case "ResponsiveSizes":
					{
						ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
						// The default sizes are parsed from JSON with two scales, sm and lg, each
						// holding one row of two cells. The second cell is width 8 with offset 0
						// in both scales. The first cell is width 50 under sm and has no settings
						// under lg.
						value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
						return true;
					}
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region BaseDesignerNode Impl
		// Allows at most one grid child of any of the three grid kinds and at most one
		// AttributesNode. Once a child of a kind exists, that kind is no longer offered.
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
		#endregion

		#region Methods

		#region Commands
		// The three add-a-grid commands are offered only while the node has no children at all. If
		// only an AttributesNode has been added, none of them appears. CommandGenerateDataSDT
		// appears once a grid child exists.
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

        // Builds a new dictionary on each call. Callers modify what they get back: GetSelectedGrid
        // clears it and reuses it for column properties. Sortable is always false, and AllowDrag
        // and AllowDrop are added together only when AllowDragAndDrop is on.
        Dictionary<string, object> GetPropertiesForSelectedGrid()
        {
            Dictionary<string, object> hProperties = new Dictionary<string,object>();
            hProperties.Add("Sortable", false);
            if (this.AllowDragAndDrop)
            {
                hProperties.Add("AllowDrag", true);
                hProperties.Add("AllowDrop", true);
            }
            return hProperties;
        }
		#endregion
		BaseGridNode ChildGridNode
		{
			// The grid is taken from the children by type. Callers check for a grid with GetChildByType
			// first.
			get { return this.GetChildByType<BaseGridNode>(); }
		}
		#region IWebFormGenerator Members

		// Classic layout: one table row with three cells, in this order. The first holds the
		// original grid, the second the Remove image followed by the Add image, and the third the
		// XML variable followed by the selected grid. Without a grid child it throws instead of
		// producing partial markup.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder stdIn = new StringBuilder();

				stdIn.Append(WebForm.BeginTable(this.InternalName, string.Empty));
				stdIn.Append("<TR>");

				//ORIGINAL GRID
				stdIn.Append(@"<TD valign=""top"">");
				stdIn.Append(this.ChildGridNode.GetWebForm(webFormPart));
				stdIn.Append("</TD>");

				//BUTTONS
				stdIn.Append("<TD>");

				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				Dictionary<string, object> properties = new Dictionary<string, object>();
				// The alt attribute is added only when the tooltip is not empty. The tooltip text
				// is also passed directly to Image as its own argument.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
					properties.Add("alt", settings.RemoveImageTooltip);

				// The control is named InternalName + "_Remove", and its click is bound to the
				// event name that GetEventNameFromId("Remove") returns.
				stdIn.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));

                // A new dictionary is made for the Add image, so the Remove image's alt does not
                // carry over to it.
                properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
					properties.Add("alt", settings.AddImageToolTip);

                stdIn.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));

				stdIn.Append("</TD>");

				stdIn.Append(@"<TD valign=""top"">");
                // The XML variable that holds the serialized selection is placed on the form next
                // to the selected grid. AppendInitializationCode hides it when the panel starts.
                stdIn.Append(WebForm.Variable(this.GetVariableNameFromId(MultipleSelectionNode.XmlVariableId)));
				stdIn.Append(this.GetSelectedGrid(webFormPart));
				stdIn.Append("</TD>");
                
				stdIn.Append("</TR>");
				stdIn.Append(WebForm.EndTable());

				return stdIn.ToString();
			}
			else
				throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds a section that holds an optional check-all wrapper table, the selected grid and,
		// when present, the AttributesNode's form. The grid's first column is the row checkbox,
		// followed by one read-only column per key or shown grid variable.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder stdIn = new StringBuilder();
            Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> properties = new Dictionary<string, object>();
			string sectionClass = string.Empty;

			// Without Scroll the section gets an empty class and no size properties. With Scroll
			// it gets the Section_Scroll class and whichever of WIDTH and HEIGHT are not empty.
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("WIDTH", this.Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("HEIGHT", this.Height);
				sectionClass = "Section_Scroll";
			}

			stdIn.Append(WebForm.BeginSection("", sectionClass, properties));

			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			// Opens a wrapper table whose first cell holds the check-all variable and whose second
			// cell holds the grid. The same condition is tested again after EndGrid to close it,
			// so both tests must stay in step.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stdIn.Append(WebForm.BeginTable(this.GetControlNameFromId(TableContainerMultipleSelectionId), settings.CheckAllAndGridContainerClass));
				stdIn.Append(WebForm.BeginTableRow());
				stdIn.Append(WebForm.BeginTableCell());
				stdIn.Append(WebForm.Variable(this.GetVariableNameFromId(MultipleSelectionNode.SelectedCheckAllVariableId), settings.CheckAllClass));
				stdIn.Append(WebForm.EndTableCell());
				stdIn.Append(WebForm.BeginTableCell());
			}

            // gridProperties carries Sortable and the drag and drop flags into BeginGrid. After
            // that call it is free to be reused for columns.
            stdIn.Append(WebForm.BeginGrid(this.GetControlNameFromId(MultipleSelectionNode.SelectedGridControlID), this.Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, gridProperties));

            // The row checkbox column is added before ColReadOnly is set, so it stays editable
            // while the data columns become read-only.
            stdIn.Append(WebForm.GridVariable(this.GetVariableNameFromId(MultipleSelectionNode.SelectedGrid_ItemSelectedVariableId), null, ""));

			// From here on the same dictionary is passed to every data column, with only
			// ColReadOnly set to true.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				// A variable that is neither a key nor shown gets no column. A key that is not
				// shown gets a column whose visibility argument is false. For example, a key Code
				// that is not shown becomes a hidden column, while a shown Name becomes a visible
				// one.
				if (!variable.IsSelectedKey() && !variable.ShouldShowInSelectedGrid())
					continue;

				stdIn.Append(WebForm.GridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, variable.ShouldShowInSelectedGrid(), null, gridProperties));
			}
			stdIn.Append(WebForm.EndGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stdIn.Append(WebForm.EndTableCell());
				stdIn.Append(WebForm.EndTableRow());
				stdIn.Append(WebForm.EndTable());
			}

			// The AttributesNode's form goes below the grid, inside its own nested section.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				stdIn.Append(WebFormHelper.BeginSection());
				stdIn.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				stdIn.Append(WebFormHelper.EndSection());
			}
			// Closes the section that was opened before the check-all wrapper.
			stdIn.Append(WebFormHelper.EndSection());

			return stdIn.ToString();
		}

        // Responsive layout with the same three-cell structure as GetWebForm. The outer responsive
        // table takes ResponsiveSizes. The middle cell holds a nested two-row table with Remove
        // above Add. The last cell holds a table with the XML variable and the selected grid from
        // GetAbstractSelectedGrid. Without a grid child it throws.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder stdIn = new StringBuilder();

                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                stdIn.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId(MainMultipleSelectionResponsiveTableId), settings.MultipleSelectionContainerTableClass));
                stdIn.Append(WebLayoutHelper.BeginTableRow());

				//ORIGINAL GRID
				stdIn.Append(WebLayoutHelper.BeginTableCell("","",-1,-1,"","top"));
				stdIn.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				stdIn.Append(WebLayoutHelper.EndTableCell());

                //BUTTONS
                stdIn.Append(WebLayoutHelper.BeginTableCell());

				// The button table is given null sizes, unlike the outer table, which uses
				// ResponsiveSizes.
				stdIn.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId(ActionsContainerResponsiveTableId), settings.MultipleSelectionActionsContainerTableClass));
				stdIn.Append(WebLayoutHelper.BeginTableRow());
				stdIn.Append(WebLayoutHelper.BeginTableCell());

				// In this layout the click event travels as the "eventGX" property rather than as
				// an Image argument. A non-empty tooltip sets both alt and title.
				Dictionary<string, object> properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Remove"));
				// The control name comes from RemoveItemControlId, not from the InternalName +
				// "_Remove" form used in the classic layout.
				stdIn.Append(WebLayoutHelper.Image(this.GetControlNameFromId(RemoveItemControlId), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));

				stdIn.Append(WebLayoutHelper.EndTableCell());
				stdIn.Append(WebLayoutHelper.EndTableRow());

				stdIn.Append(WebLayoutHelper.BeginTableRow());
				stdIn.Append(WebLayoutHelper.BeginTableCell());

				// A fresh dictionary again, so none of the Remove image's keys reach the Add
				// image.
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Add"));
				stdIn.Append(WebLayoutHelper.Image(this.GetControlNameFromId(AddItemId), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), properties));
				stdIn.Append(WebLayoutHelper.EndTableCell());
				stdIn.Append(WebLayoutHelper.EndTableRow());
				stdIn.Append(WebLayoutHelper.EndResponsiveTable());

				stdIn.Append(WebLayoutHelper.EndTableCell());

				stdIn.Append(WebLayoutHelper.BeginTableCell("","",-1,-1,"","top"));
                // The XML variable and the selected grid sit in two cells of one row of this
                // table.
                stdIn.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(SelectedItemsControlId), "LanviRaTable_FullWidth"));
                stdIn.Append(WebLayoutHelper.BeginTableRow());
                stdIn.Append(WebLayoutHelper.BeginTableCell());

                stdIn.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(MultipleSelectionNode.XmlVariableId)));
                stdIn.Append(WebLayoutHelper.EndTableCell());

                stdIn.Append(WebLayoutHelper.BeginTableCell());
				stdIn.Append(this.GetAbstractSelectedGrid(webFormPart, settings));
				stdIn.Append(WebLayoutHelper.EndTableCell());

                stdIn.Append(WebLayoutHelper.EndTableRow());
                stdIn.Append(WebLayoutHelper.EndTable());

				stdIn.Append(WebLayoutHelper.EndTableCell());

                stdIn.Append(WebLayoutHelper.EndTableRow());
                stdIn.Append(WebLayoutHelper.EndResponsiveTable());

                return stdIn.ToString();
            }
            else
                throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Public, and it dereferences ChildGridNode, so it needs a grid child. It opens a
        // responsive container whose first row holds the optional check-all wrapper and the grid,
        // and whose optional second row holds the AttributesNode form.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder stdIn = new StringBuilder();
            Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();

            stdIn.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId(MultipleSelectionNode.SelectedItemsResponsiveTableContainerId), settings.MultipleSelectionSelectedItemsContainerTableClass));
            stdIn.Append(WebLayout.BeginTableRow());
            stdIn.Append(WebLayout.BeginTableCell());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// With labelPosition set to None, the check-all variable is drawn without a label.
				// The wrapper is closed after EndSimpleGrid under the same condition.
				stdIn.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(TableContainerMultipleSelectionId), settings.CheckAllAndGridContainerClass));
				stdIn.Append(WebLayoutHelper.BeginTableRow());
				stdIn.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				checkAllProperties["labelPosition"] = "None";
				stdIn.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(SelectedCheckAllVariableId), settings.CheckAllClass, "", null, checkAllProperties));
				stdIn.Append(WebLayoutHelper.EndTableCell());
				stdIn.Append(WebLayoutHelper.BeginTableCell());
			}

            stdIn.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId(MultipleSelectionNode.SelectedGridControlID), this.Theme.ToString(), string.Empty, string.Empty, gridProperties));

			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["ColumnClass"] = "LanviRaGridColumn";
			// The row checkbox column uses the CheckBoxInGrid class and gets a column class but no
			// ColReadOnly, so it stays editable.
			stdIn.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId(MultipleSelectionNode.SelectedGrid_ItemSelectedVariableId), "CheckBoxInGrid", "", null, properties));

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (!variable.IsSelectedKey() && !variable.ShouldShowInSelectedGrid())
					continue;

				// A VariableNode starts from its own grid-variable properties. Any other variable
				// starts from an empty dictionary. After that, four keys are always set on top,
				// whatever the starting point.
				properties = new Dictionary<string, object>();
				if (variable is VariableNode)
					properties = (variable as VariableNode).GetPropertiesForGridVariable();

				properties["ReturnOnClick"] = false;
				properties["ColReadOnly"] = true;
				// The column class joins the responsive classes from the variable's four show
				// flags with spaces, so the column can be hidden at some screen sizes.
				properties["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, variable.ShowInExtraSmall, variable.ShowInSmall, variable.ShowInMedium, variable.ShowInLarge).ToArray());
				// Column visibility here follows variable.Visible, whereas the classic layout
				// passes ShouldShowInSelectedGrid as the visibility.
				properties["ColVisible"] = variable.Visible;

				stdIn.Append(WebLayout.SimpleGridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, null, properties));
			}

            stdIn.Append(WebLayout.EndSimpleGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stdIn.Append(WebLayoutHelper.EndTableCell());
				stdIn.Append(WebLayoutHelper.EndTableRow());
				stdIn.Append(WebLayoutHelper.EndTable());
			}
			// Closes the cell and row that were opened right after the container, after any
			// check-all wrapper has been closed.
			stdIn.Append(WebLayoutHelper.EndTableCell());
			stdIn.Append(WebLayoutHelper.EndTableRow());

			// The AttributesNode form gets its own row, inside a nested responsive table with no
			// sizes and no class.
			if (this.GetChildByType<AttributesNode>() != null)
            {
                stdIn.Append(WebLayoutHelper.BeginTableRow());
				stdIn.Append(WebLayoutHelper.BeginTableCell());
				stdIn.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId(SelectedItemsResponsiveTableControlId), null));
				stdIn.Append(WebLayoutHelper.BeginTableRow());
				stdIn.Append(WebLayoutHelper.BeginTableCell());
				stdIn.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				stdIn.Append(WebLayoutHelper.EndTableCell());
				stdIn.Append(WebLayoutHelper.EndTableRow());
				stdIn.Append(WebLayoutHelper.EndResponsiveTable());
				stdIn.Append(WebLayoutHelper.EndTableCell());
				stdIn.Append(WebLayoutHelper.EndTableRow());
            }
			// Closes the container table opened at the start of this method.
			stdIn.Append(WebLayoutHelper.EndResponsiveTable());
			
			return stdIn.ToString();
        }
        #endregion

        #region IMethodsGenerator Members

        // Serves both user hooks, U_RemoveMultipleSelection and U_AddMultipleSelection, which the
        // Remove, Add and Drop code call with Do. The emitted body is only a single comment line.
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        public static string GenerateSelectionEventMethods()
        {
            StringBuilder stbOutput = new StringBuilder();
            stbOutput.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return stbOutput.ToString();
        }

        // Returns null when drag and drop is off. Otherwise the code it builds loads Items from
        // XML and runs IsInCollection. If the dropped row is not yet in the collection, it fills a
        // new Item from the Drop parameters, adds it and writes the XML back. It then clears the
        // source grid's ItemSelected, runs the add hook, optionally appends the child grid's
        // remove-item code and refreshes both grids under smooth UX.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            if (this.AllowDragAndDrop)
            {
                bool hasSmoothUX = ((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).HasSmoothUX();
				StringBuilder selectedGridDrop = new StringBuilder();

                // The placeholders are in swapped order: {1} is the Items collection, which is
                // filled from {0}, the XML variable.
                selectedGridDrop.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId(MultipleSelectionNode.XmlVariableId), this.GetVariableNameFromId(SelectedGridItemsVariableId));
                selectedGridDrop.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
                // InCollection is a variable of the root element, not of this node. The
                // IsInCollection subroutine sets it.
                selectedGridDrop.AppendFormat("If not &{0}\r\n", ((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("InCollection"));
                selectedGridDrop.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId(SelectedGridItemVariableId));

                foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
                {
                    if (!gridVariable.ShouldShowInSelectedGrid() && !gridVariable.IsSelectedKey())
                        continue;

                    // The right-hand side is the bare InternalName, which matches the Drop
                    // parameter names built in GetMethodParameters. For a variable Code the line
                    // reads "&<Item>.Code= &Code".
                    selectedGridDrop.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId(SelectedGridItemVariableId), gridVariable.InternalName);
                }

                selectedGridDrop.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId(SelectedGridItemsVariableId), this.GetVariableNameFromId(SelectedGridItemVariableId));
                selectedGridDrop.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId(MultipleSelectionNode.XmlVariableId), this.GetVariableNameFromId(SelectedGridItemsVariableId));
                selectedGridDrop.AppendLine("EndIf");

                selectedGridDrop.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
                selectedGridDrop.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));

                // When the child grid uses the newer row selection, the grid itself appends the
                // code that removes the dropped row.
                if (this.ChildGridNode.ShouldGenerateNewRowSelection())
                {
                    this.ChildGridNode.GenerateRemoveItemSubroutine(selectedGridDrop);
                }

                if (hasSmoothUX)
                {
                    // Under smooth UX both grids are refreshed explicitly so they show the changed
                    // collection.
                    selectedGridDrop.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
                    selectedGridDrop.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId(MultipleSelectionNode.SelectedGridControlID));
                }

                return selectedGridDrop.ToString();
            }
            return null;
        }

		// Hook called once per rebuilt row by the selected grid's Load code. The emitted body is
		// empty.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

        // The selected grid's Load event. While Reload is False it just loads the rows already in
        // the grid again. While it is True it rebuilds the rows from Items. For example, with two
        // items the counter takes 1 and 2, loading a row each time, and exits at 3. The counter
        // starts at 1, so items are indexed 1 through Count.
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
			StringBuilder selectedGridLoad = new StringBuilder();

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// The header checkbox is reset to False at the start of every load.
				selectedGridLoad.AppendLine("&" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedCheckAllVariableId) + " = False");
			}

			selectedGridLoad.AppendFormat("If &{0} = False", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGrid_ReloadVariableId));
			selectedGridLoad.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId(MultipleSelectionNode.SelectedGridControlID));
			selectedGridLoad.Append("\r\n\t\tLoad");
			selectedGridLoad.Append("\r\n\tEndFor");
			selectedGridLoad.Append("\r\nElse");
			selectedGridLoad.AppendFormat("\r\n\t&{0} = 0", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridLoadCountVariableId));
			selectedGridLoad.Append("\r\n\tDo While True");
			selectedGridLoad.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridLoadCountVariableId));
			selectedGridLoad.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridLoadCountVariableId), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId));
			selectedGridLoad.Append("\r\n\t\t\texit");
			selectedGridLoad.AppendLine("\r\n\t\tEndIf");

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
                // Each rebuilt row starts unchecked.
                selectedGridLoad.AppendLine("&" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedGrid_ItemSelectedVariableId) + " = False");
			}

			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (!gridVariable.IsSelectedKey() && !gridVariable.ShouldShowInSelectedGrid())
                    continue;

				// Copies each key or shown member of item number counter into the variable of the
				// matching selected-grid column.
				selectedGridLoad.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", gridVariable.SelectedVariableName, this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridLoadCountVariableId), gridVariable.InternalName);
			}
				
            selectedGridLoad.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("LoadOtherColumns"));
			selectedGridLoad.Append("\r\n\t\tLoad");
			selectedGridLoad.AppendLine("\r\n\tEndDo");
			selectedGridLoad.Append("\r\nEndIf");

            return selectedGridLoad.ToString();
        }
        #endregion

        #region IVariablesGenerator Members
		// Builds a subroutine that sets the root's InCollection to False, then walks Items and
		// sets it to True at the first item whose key members all equal the current row's values.
		// Matching uses GetEffectiveVariableName, which refers to the source grid's values, while
		// Remove matches on SelectedVariableName.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder selectedGridIsInCollection = new StringBuilder();

			selectedGridIsInCollection.AppendFormat("&{0} = False\r\n", ((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("InCollection"));
			selectedGridIsInCollection.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemVariableId), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId));
            selectedGridIsInCollection.Append("\tIf ");

            // The key conditions are joined with " And ". For keys Code and Line this gives "&Code
            // = &<Item>.Code And &Line = &<Item>.Line". With no key the If would be left empty,
            // which the hasKey check in InternalValidateData rejects.
            List<string> selectedGridIsInCollectionConditions = new List<string>();

            foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
            {
                if (!variable.IsSelectedKey())
                    continue;

                selectedGridIsInCollectionConditions.Add(string.Format("&{0} = &{1}.{2}", variable.GetEffectiveVariableName(), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemVariableId), variable.InternalName));
            }

            selectedGridIsInCollection.AppendLine(string.Join(" And ", selectedGridIsInCollectionConditions.ToArray()));

            selectedGridIsInCollection.AppendFormat("\t\t&{0} = True\r\n", ((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("InCollection"));
            // Exits at the first match, so the rest of the collection is not scanned.
            selectedGridIsInCollection.AppendLine("\t\texit");
            selectedGridIsInCollection.Append("\tEndIf\r\n");
            selectedGridIsInCollection.Append("EndFor\r\n");

            return selectedGridIsInCollection.ToString();
        }

		// Builds the Remove event. It loads Items from XML and, for each checked line of the
		// selected grid, searches Items for the item whose key members equal that line's column
		// values. A match's IndexOf is stored in the LoadCount variable, which is reused here as
		// an index, and a non-zero index is then removed. Afterwards the code clears the checkbox,
		// writes the XML, runs the remove hook and refreshes the grids under smooth UX.
		[BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            bool hasSmoothUX = ((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).HasSmoothUX();
			StringBuilder multipleSelectionRemove = new StringBuilder();

            multipleSelectionRemove.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId), this.GetVariableNameFromId(MultipleSelectionNode.XmlVariableId));
            multipleSelectionRemove.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId(MultipleSelectionNode.SelectedGridControlID));
            multipleSelectionRemove.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGrid_ItemSelectedVariableId));
            // The index is reset for every checked line, so a value left from the previous line
            // cannot remove the wrong item. A value of 0 means no match.
            multipleSelectionRemove.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridLoadCountVariableId));
            multipleSelectionRemove.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemVariableId), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId));
            multipleSelectionRemove.Append("\r\n\t\t\tIf ");

            List<string> removeConditions = new List<string>();
            foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
            {
                if (!variable.IsSelectedKey())
                    continue;

                // The comparison uses the selected grid's column variables, because the rows being
                // removed come from that grid.
                removeConditions.Add(string.Format("&{0} = &{1}.{2}", variable.SelectedVariableName, this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemVariableId), variable.InternalName));
            }
            multipleSelectionRemove.Append(string.Join(" And ", removeConditions.ToArray()));

            multipleSelectionRemove.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridLoadCountVariableId), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemVariableId));
            multipleSelectionRemove.Append("\r\n\t\t\t\texit");
            multipleSelectionRemove.Append("\r\n\t\t\tEndIf");
            multipleSelectionRemove.Append("\r\n\t\tEndFor");
            multipleSelectionRemove.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridLoadCountVariableId));
            multipleSelectionRemove.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridLoadCountVariableId));
            multipleSelectionRemove.Append("\r\n\t\tEndIf");
            multipleSelectionRemove.Append("\r\n\tEndIf");
            multipleSelectionRemove.Append("\r\nEndFor");

            // After the loop the checkbox variable is set to false.
            multipleSelectionRemove.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGrid_ItemSelectedVariableId));
            multipleSelectionRemove.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId(MultipleSelectionNode.XmlVariableId), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId));
            multipleSelectionRemove.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));

            if (hasSmoothUX)
            {
                multipleSelectionRemove.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
                multipleSelectionRemove.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId(MultipleSelectionNode.SelectedGridControlID));
            }
            return multipleSelectionRemove.ToString();
        }

		// Builds the Add event, which appends every checked row of the source grid to Items. Both
		// branches walk the rows with the child grid's multirow iterator: reset, fetch the first,
		// loop while MultiRowHasNext, fetch the next at the end of each pass. Unlike Drop, this
		// code does not check IsInCollection.
		[BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            bool hasSmoothUX = ((WebFormNode)((FormDesignerPart)this.FormDesignerPart).RootElement).HasSmoothUX();
            StringBuilder multipleSelectionAdd = new StringBuilder();

            multipleSelectionAdd.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId(MultipleSelectionNode.XmlVariableId), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId));

            if (this.ChildGridNode.ShouldGenerateNewRowSelection())
            {
                // Newer row selection: the scope code and the later clearing both follow the
                // AddActionRowSelectionScope setting.
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(multipleSelectionAdd, this.ChildGridNode, settings.AddActionRowSelectionScope);

                multipleSelectionAdd.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                multipleSelectionAdd.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                multipleSelectionAdd.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                multipleSelectionAdd.AppendLine("&" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemVariableId) + " = new()");

				foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
				{
					if (!variable.ShouldShowInSelectedGrid() && !variable.IsSelectedKey())
						continue;
					// A key or shown variable without GenerateRowSelectionVariable is skipped, so
					// that member of the new item keeps its new() default.
					if (!variable.GenerateRowSelectionVariable)
						continue;
					// Values are taken from the variable named by GridRowSelectionVariableName,
					// not from the grid column itself.
					multipleSelectionAdd.AppendLine("&" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemVariableId) + "." + variable.InternalName + " = &" + variable.GridRowSelectionVariableName);
				}

                multipleSelectionAdd.AppendLine("&" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId) + ".Add(&" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemVariableId) + ")");
                multipleSelectionAdd.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                multipleSelectionAdd.AppendLine("EndDo");

                BaseStandaloneAction.AppendMainClearSelectedItems(multipleSelectionAdd, this.ChildGridNode, settings.AddActionRowSelectionScope);
            }
            else
            {
                multipleSelectionAdd.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
                multipleSelectionAdd.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
                multipleSelectionAdd.AppendFormat("Do While &{0} = True\r\n", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
                multipleSelectionAdd.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemVariableId));

				foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
				{
					if (!variable.ShouldShowInSelectedGrid() && !variable.IsSelectedKey())
						continue;
					// Older selection: values are taken from the effective variable of the current
					// row.
					multipleSelectionAdd.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemVariableId), variable.InternalName, variable.GetEffectiveVariableName());
				}

                multipleSelectionAdd.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemVariableId));
                multipleSelectionAdd.AppendFormat("\tDo {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				multipleSelectionAdd.AppendFormat("EndDo\r\n");
				// Only the current ItemSelected value is cleared here. The newer branch uses
				// AppendMainClearSelectedItems instead.
				multipleSelectionAdd.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
            }

            // The collection is serialized once before the user hook and once after it, so changes
            // the hook makes to Items also reach the XML variable.
            multipleSelectionAdd.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId(MultipleSelectionNode.XmlVariableId), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId));
            multipleSelectionAdd.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
            multipleSelectionAdd.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId(MultipleSelectionNode.XmlVariableId), this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId));

            if (hasSmoothUX)
            {
                multipleSelectionAdd.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
                multipleSelectionAdd.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId(MultipleSelectionNode.SelectedGridControlID));
            }

            return multipleSelectionAdd.ToString();
        }

        // Returns null unless the child grid uses the newer check-all, and no header checkbox
        // exists in that case. The emitted code copies the header value into each row's checkbox
        // and writes only the rows that differ.
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder selectedMasterCheckBoxClick = new StringBuilder();

				selectedMasterCheckBoxClick.AppendLine("For Each Line in " + this.GetControlNameFromId(MultipleSelectionNode.SelectedGridControlID));
				selectedMasterCheckBoxClick.AppendLine("If &" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedCheckAllVariableId) + " <> &" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedGrid_ItemSelectedVariableId));
				selectedMasterCheckBoxClick.AppendLine("&" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedGrid_ItemSelectedVariableId) + " = &" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedCheckAllVariableId) + " ");
				selectedMasterCheckBoxClick.AppendLine("EndIf");
				selectedMasterCheckBoxClick.AppendLine("EndFor");

                return selectedMasterCheckBoxClick.ToString();
            }
            return null;
        }

        // Returns null unless the child grid uses the newer check-all. The emitted code sets the
        // header to True and then to False if any row is unchecked. For example, three rows with
        // one unchecked give False. An empty grid leaves it True.
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder selectedGridSelectClick = new StringBuilder();

				selectedGridSelectClick.AppendLine("&" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedCheckAllVariableId) + " = True");
				selectedGridSelectClick.AppendLine("For Each Line in " + this.GetControlNameFromId(MultipleSelectionNode.SelectedGridControlID));
				selectedGridSelectClick.AppendLine("If not &" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedGrid_ItemSelectedVariableId));
				selectedGridSelectClick.AppendLine("&" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedCheckAllVariableId) + " = False");
				selectedGridSelectClick.AppendLine("EndIf");
				selectedGridSelectClick.AppendLine("EndFor");

                return selectedGridSelectClick.ToString();
            }
            return null;
        }
		
		// Only the Drop method has parameters, and only while drag and drop is on. Every other
		// case returns null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
            if (!this.AllowDragAndDrop)
                return null;

            if (method.InternalId == "SelectedGridDrop")
            {
                // The Drop event parameter list is the "&"-prefixed InternalName of each variable
                // shown in the selected grid or used as its key, joined by ", ", for example "&Name, &Code".
                return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
            }
            return null;
		}
		
		// Always false for every method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

        #endregion
        #endregion


        #region AppendCode
		// Startup code for the panel. It adds the deprecated header checkbox when that logic
		// applies and fills Items from the XML variable. It sets Reload to True, so the selected
		// grid's Load code rebuilds its rows from the collection, and it hides the XML variable.
		internal void AppendInitializationCode(StringBuilder sb)
        {
			AppendDeprecatedSelectedGridCheckallCode(sb);

			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedGridItemsVariableId) + ".FromXml(&" + this.GetVariableNameFromId(MultipleSelectionNode.XmlVariableId) + ")");
            sb.AppendLine("&" + this.GetVariableNameFromId(MultipleSelectionNode.SelectedGrid_ReloadVariableId) + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId(MultipleSelectionNode.XmlVariableId) + ".Visible = False");
        }

        // Only when the root form asks for the deprecated multirow logic. The checkbox column
        // title then becomes an HTML checkbox whose click calls checkallgrid with the variable
        // name, with its class attribute left empty.
        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            if (((WebFormNode)this.FormDesignerPart.RootElement).ShouldGenerateDeprecatedMultirowLogic())
            {
                sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGrid_ItemSelectedVariableId));
                sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId(MultipleSelectionNode.SelectedGrid_ItemSelectedVariableId), string.Empty);
            }
        }
        #endregion
        #region IVariablesGenerator Members

        // An iterator, so a missing SDT or a non-collection SDT throws only when the result is
        // enumerated, not when the method is called. A null parts object yields nothing. Otherwise
        // it yields Items, Item, the XML longvarchar, Reload, the row checkbox and LoadCount, plus
        // the check-all boolean only when the child grid uses the newer check-all.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (varParts == null)
                yield break;

			SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;
            if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

			// Items is typed from the whole SDT, which the check above requires to be a
			// collection.
			var items = new Jalnora.Genexus.Common.Variable(varParts);
			CommonHelpers.DefineVariableOnSDTOrBC(items, sdt);
			yield return new FormVariable(items, SelectedGridItemsVariableId); 

			var item = new Jalnora.Genexus.Common.Variable(varParts);
			// Item is typed from the SDT level named by the SDT name plus "Item". For an SDT named
			// Orders this is OrdersItem.
			CommonHelpers.DefineVariableOnSDTOrBCLevel(item, sdt, sdt.Name + SelectedGridItemVariableId);
			yield return new FormVariable(item, SelectedGridItemVariableId);

            yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { Type = eDBType.LONGVARCHAR }, XmlVariableId);
            yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { Type = eDBType.Boolean }, SelectedGrid_ReloadVariableId);
            yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { Type = eDBType.Boolean }, MultipleSelectionNode.SelectedGrid_ItemSelectedVariableId);
            yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { Type = eDBType.INT }, SelectedGridLoadCountVariableId);

            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { Type = eDBType.Boolean }, MultipleSelectionNode.SelectedCheckAllVariableId);
        }
        #endregion

		#region Validate
		// The checks run in order. A missing grid or a missing SDT reports one error and stops. An
		// SDT that is not a collection, no key variable or no shown variable each add an error and
		// the checks carry on. Each key or shown variable must then match a root leaf item of the
		// SDT, and the first one that does not reports an error and stops. The result is true only
		// when no error was added.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool seccessfulValidation = true;

			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			SDT sdt = this.SDT.GetKBObject(((FormDesignerPart)this.FormDesignerPart).Model) as SDT;

			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
				// A missing SDT has to stop here, because the matching loop below reads its
				// structure. A non-collection SDT is still checked further.
				if (sdt == null)
					return false;
				seccessfulValidation = false;
			}

			bool hasKey = false;
			bool hasVisible = false;

			// Both flags are ORed over every variable. For example, one key plus one shown
			// variable satisfies both checks, even if they are different variables.
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				hasKey |= variable.IsSelectedKey();
				hasVisible |= variable.ShouldShowInSelectedGrid();
			}

			if (!hasKey)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
				seccessfulValidation = false;
			}

			if (!hasVisible)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
				seccessfulValidation = false;
			}

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					string variableName = variable.GetEffectiveVariableName();
					bool variableFound = false;
					// Only items directly under the SDT root are searched, and only leaf SDTItems
					// count. Names are compared with the ordinal, case-sensitive string.Equals, so
					// "Code" does not match "code".
					foreach (Jalnora.Common.Helpers.Structure.IStructureItem structureItem in sdt.SDTStructure.Root.Items.Cast<Jalnora.Common.Helpers.Structure.IStructureItem>())
					{
						if (structureItem.IsLeafItem && structureItem is SDTItem && string.Equals((structureItem as SDTItem).Name, variableName))
						{
							variableFound = true;
							break;
						}
					}
					if (!variableFound)
					{
						output.Add(new OutputError(String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				}
			}
			return seccessfulValidation;
		}
		#endregion

		#region GetRowsCells
		// One row of three labels, matching the three cells that both layouts produce, in the same
		// order.
		public string[][] GetRowsCells()
		{
			return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}
		#endregion
		#region Help
		public override int GetHelpPageId()
        {
            return 19930;
        }

        #endregion
	}
}
