/*
 * Builds a designer node for a multiple-selection pattern in a GeneXus web panel. It combines a
 * child source grid, add and remove image actions and a second "selected" grid whose rows come
 * from an SDT collection. It emits markup for both the classic web form and the responsive layout,
 * declares the node's variables and generates the bodies of its events and subroutines. Selected
 * items live in a collection variable that is kept between events as XML in a hidden long-text
 * variable; the Add, Remove and drop handlers restore it with FromXml, change it and write it back
 * with ToXml. Almost every generator finds its columns the same way: the child grid's variables
 * that are selected keys or shown in the selected grid.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute templates name every variable, event, subroutine and control this node owns,
    // with {InternalName} filled in; for a node named Products they give ProductsItems,
    // XMLItems_Products and SelectedGrid_Products. The generator methods below look those names up
    // by id through GetVariableNameFromId, GetEventNameFromId and GetControlNameFromId, so
    // renaming a template changes every generated reference at once.
    [NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
    [VariableDef(WebPanelVariablesNames.Item, VariableVisibilityType_Enum.ReadOnly, "{InternalName}Item", Disposable = true)]
    [VariableDef(WebPanelVariablesNames.Items, VariableVisibilityType_Enum.ReadOnly, "{InternalName}Items", Disposable = true)]
    [VariableDef(WebPanelVariablesNames.XMLItems, VariableVisibilityType_Enum.ReadOnly, "XMLItems_{InternalName}")]
    [VariableDef(WebPanelVariablesNames.SelectedGrid_LoadCount, VariableVisibilityType_Enum.ReadOnly, "SelectedGridLoadCount_{InternalName}")]
    [VariableDef(WebPanelVariablesNames.SelectedGrid_Reload, VariableVisibilityType_Enum.ReadOnly, "Reload_{InternalName}")]
    [VariableDef(WebPanelVariablesNames.SelectedCheckAll, VariableVisibilityType_Enum.ReadOnly, "SelectedCheckAll_{InternalName}")]
    [VariableDef(WebPanelVariablesNames.SelectedGrid_MultiRowItemSelected, VariableVisibilityType_Enum.ReadOnly, "SelectedGridMultiRowItemSelected_{InternalName}")]
    [MethodDef(WebPanelMethodsNames.SelectedGridDrop, MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "SelectedGrid_{InternalName}.Drop", AlwaysGenerate = true)]
    [MethodDef(WebPanelMethodsNames.LoadOtherColumns, MethodType_Enum.Client, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'")]
    [MethodDef(WebPanelMethodsNames.CheckAll, MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "&SelectedCheckAll_{InternalName}.Click", AlwaysGenerate = true)]
    [MethodDef(WebPanelMethodsNames.U_RemoveMultipleSelection, MethodType_Enum.Client, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'")]
    [MethodDef(WebPanelMethodsNames.U_AddMultipleSelection, MethodType_Enum.Client, MethodVisibilityType_Enum.Private, "'U_AddMultipleSelection({InternalName})'")]
    [MethodDef(WebPanelMethodsNames.SelectedClick, MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", AlwaysGenerate = true)]
    [MethodDef(WebPanelMethodsNames.Remove, MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "'Remove({InternalName})'", AlwaysGenerate = true)]
    [MethodDef(WebPanelMethodsNames.IsInCollection, MethodType_Enum.Client, MethodVisibilityType_Enum.ReadOnly, "'IsInCollection({InternalName})'")]
    [MethodDef(WebPanelMethodsNames.Add, MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "'Add({InternalName})'", AlwaysGenerate = true)]
    [MethodDef(WebPanelMethodsNames.SelectedGridLoad, MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "SelectedGrid_{InternalName}.Load")]
    [ControlDef(WebPanelControlsNames.GridSelectedItems, ControlType_Enum.Grid, ControlVisibilityType_Enum.ReadOnly, "SelectedGrid_{InternalName}")]
    [ControlDef(WebPanelControlsNames.RemoveItem, ControlType_Enum.Grid, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_Add", AlwaysGenerate = true)]
    [ControlDef(WebPanelControlsNames.AddItem, ControlType_Enum.Grid, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_Remove", AlwaysGenerate = true)]
    [ControlDef(WebPanelControlsNames.MainMultipleSelectionResponsiveTable, ControlType_Enum.Table, ControlVisibilityType_Enum.ReadOnly, "MainMultipleSelectionResponsiveTable_{InternalName}", AlwaysGenerate = true)]
    [ControlDef(WebPanelControlsNames.MultipleSelectionActionsContainerResponsiveTable, ControlType_Enum.Table, ControlVisibilityType_Enum.ReadOnly, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", AlwaysGenerate = true)]
    [ControlDef(WebPanelControlsNames.TableGridContainerMultipleSelection, ControlType_Enum.Table, ControlVisibilityType_Enum.ReadOnly, "TableGridContainerMultipleSelection_{InternalName}", AlwaysGenerate = true)]
    [ControlDef(WebPanelControlsNames.SelectedItemsResponsiveTableContainer, ControlType_Enum.Table, ControlVisibilityType_Enum.ReadOnly, "SelectedItemsResponsiveTableContainer_{InternalName}", AlwaysGenerate = true)]
    [ControlDef(WebPanelControlsNames.SelectedItemsMainTable, ControlType_Enum.Table, ControlVisibilityType_Enum.ReadOnly, "SelectedUItemsMainTable_{InternalName}", AlwaysGenerate = true)]
    [ControlDef(WebPanelControlsNames.SelectedItemsResponsiveTable, ControlType_Enum.Table, ControlVisibilityType_Enum.ReadOnly, "SelectedItemsResponsiveTable_{InternalName}", AlwaysGenerate = true)]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Node Properties
		/// <summary>
		/// The SDT must be set and must exist; GetVariables and InternalValidateData also require
		/// its root to be a collection, because it types both the Items collection and the single
		/// Item variable.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("SDT");
            }
            set
            {
                SetPropertyValue("SDT", value);
            }
        }

		/// <summary>
		/// Scroll is read only by GetSelectedGrid, where it adds a scrolling section class and
		/// enables the Width and Height values below.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool Scroll
        {
            get
            {
                return GetPropertyValue<bool>("Scroll");
            }
            set
            {
                SetPropertyValue("Scroll", value);
            }
        }

        /// <summary>
        /// Height and Width are measure strings checked by MeasureValidResolver; an empty value is
        /// simply not added to the section properties.
        /// </summary>
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[DefaultValue("")]
		[Category("Appearance")]
		public string Height
        {
            get
            {
                return GetPropertyValue<string>("Height");
            }
            set
            {
                SetPropertyValue("Height", value);
            }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[DefaultValue("")]
		[Category("Appearance")]
		public string Width
        {
            get
            {
                return GetPropertyValue<string>("Width");
            }
            set
            {
                SetPropertyValue("Width", value);
            }
        }

        /// <summary>
        /// Theme supplies the class of the selected grid in both the classic and the responsive
        /// markup.
        /// </summary>
        [NodePropertyDefinition]
		[DefaultValue("Grid_WorkWith")]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		public ClassType Theme
        {
            get
            {
                // Unlike the other properties, this one is read through GetClassType instead of
                // GetPropertyValue.
                return GetClassType(this, "Theme");
            }
            set
            {
                SetPropertyValue("Theme", value);
            }
        }

        /// <summary>
        /// AddImage and RemoveImage get their defaults from the designer settings through
        /// GetDefaultValue, and their entity keys become the image sources of the two action
        /// buttons.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference AddImage
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("AddImage");
            }
            set
            {
                SetPropertyValue("AddImage", value);
            }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference RemoveImage
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("RemoveImage");
            }
            set
            {
                SetPropertyValue("RemoveImage", value);
            }
        }

        /// <summary>
        /// AllowDragAndDrop controls three things at once: the AllowDrag and AllowDrop grid
        /// properties, whether a drop event body is generated, and whether the drop event gets
        /// parameters.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool AllowDragAndDrop
        {
            get
            {
                return GetPropertyValue<bool>("AllowDragAndDrop");
            }
            set
            {
                SetPropertyValue("AllowDragAndDrop", value);
            }
        }

        /// <summary>
        /// ResponsiveSizes is used only by GetAbstractWebForm, where it sizes the outer responsive
        /// table; its default comes from GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }
        #endregion

        #region Properties modification managment

        #region IsVisibleProperty

        /// <summary>
        /// Decides per property whether the designer shows it; the answer depends on the web form
        /// generator of the root form, read each time from FormDesignerPart.RootElement.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					// Scroll is shown for every generator except GeneXusX, the reverse of
					// ResponsiveSizes below, so exactly one of the two sizing styles is offered.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXusX;
				case "Width":
				case "Height":
					// Width and Height need both conditions: the generator is not GeneXusX and the
					// current property bag has Scroll set; unchecking Scroll hides them again.
					return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXusX;
				case "ResponsiveSizes":
					// ResponsiveSizes is shown only for the GeneXusX generator.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusX;
				default:
					// Any property routed here without a case is an error, so adding a new
					// visibility-resolved property means adding a case to this switch.
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region IGetDefaultValue

		/// <summary>
		/// Supplies defaults for properties marked with a default-value resolver; the images and
		/// the drag-and-drop flag come from the designer-wide settings, so changing those settings
		/// changes defaults for new nodes.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The settings are fetched once at the start, before the switch, even for
			// ResponsiveSizes, which does not use them.
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "AddImage":
					value = settings.AddImage;
					return true;
				case "AllowDragAndDrop":
					value = settings.AllowDragAndDrop;
					return true;
                case "RemoveImage":
                    value = settings.RemoveImage;
                    return true;
                case "ResponsiveSizes":				
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
                    // The default layout is parsed from a fixed JSON string: two scales, sm and
                    // lg, each with one row of two cells, where the second cell has width 8 and
                    // offset 0 and the first cell gets width 50 only on sm.
                    value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				default:
					// As with visibility, a property with no case here raises a designer exception
					// naming the property and this node's path.
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#endregion

		#region IGetCommands Members

		/// <summary>
		/// Child types are offered only while their slot is empty: the three grid kinds until a
		/// BaseGridNode child exists, and AttributesNode until one exists, so this path never
		/// offers a second grid or a second attributes node.
		/// </summary>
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

		/// <summary>
		/// Commands for creating the grid are offered only on an empty node; once a grid child
		/// exists, the SDT-generation command is offered instead.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The check is on all children, so even an AttributesNode alone hides the three grid
			// creation commands.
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

		#endregion

		#region IGetWebForm Members

		/// <summary>
		/// Returns a new dictionary on every call because callers change it; GetSelectedGrid clears
		/// it and reuses it for column properties. Sorting is always off, and drag and drop are
		/// turned on together or not at all.
		/// </summary>
		private Dictionary<String, object> GetPropertiesForSelectedGrid()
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

		/// <summary>
		/// Returns the grid child, whatever its position, or null when there is none.
		/// </summary>
		private BaseGridNode ChildGridNode => GetChildByType<BaseGridNode>();

		/// <summary>
		/// Classic web form markup: one table row with three cells holding the source grid, the
		/// remove and add images, and the hidden XML variable followed by the selected grid. These
		/// match the three captions returned by GetRowsCells.
		/// </summary>
		public String GetWebForm(WebFormPart webFormPart)
		{
			// The child grid's presence is checked by type, as ChildGridNode also does.
			if (GetChildByType<BaseGridNode>() != null)
			{
                // From here on the grid child is reached through ChildGridNode, which repeats the
                // child search on each access.
                StringBuilder sbHtml = new StringBuilder();
                sbHtml.Append(WebForm.BeginTable(this.InternalName, String.Empty));
                sbHtml.Append("<TR>");
                sbHtml.Append("<TD valign=\"top\">");
                sbHtml.Append(this.ChildGridNode.GetWebForm(webFormPart));
                sbHtml.Append("</TD>");
                sbHtml.Append("<TD>");

                Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                // A tooltip is both passed to WebForm.Image and, when it is not empty, added as
                // the alt attribute; an empty tooltip leaves the property dictionary empty.
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    imageProperties.Add("alt", settings.RemoveImageTooltip);
                }
                // Each image fires this node's Remove or Add event; a new dictionary is built
                // before the add image so that the remove tooltip does not leak into it.
                sbHtml.Append(WebForm.Image($"{InternalName}_Remove", "Image_Action", RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, imageProperties));
                imageProperties = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    imageProperties.Add("alt", settings.AddImageToolTip);
                }
                sbHtml.Append(WebForm.Image($"{InternalName}_Add", "Image_Action", AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, imageProperties));
                sbHtml.Append("</TD>");
                
                sbHtml.Append("<TD valign=\"top\">");
                // The XMLItems variable is placed on the form next to the selected grid; it holds
                // the serialized collection between requests and is hidden by the generated
                // initialization code.
                sbHtml.Append(WebForm.Variable(this.GetVariableNameFromId(WebPanelVariablesNames.XMLItems)));
                sbHtml.Append(this.GetSelectedGrid(webFormPart));
                sbHtml.Append("</TD>");
                sbHtml.Append("</TR>");
                sbHtml.Append(WebForm.EndTable());
                return sbHtml.ToString();
			}
            // Without a grid child no markup can be produced, so the form build fails with an
            // error naming this node.
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        /// <summary>
        /// Builds the selected grid for the classic form inside a section, optionally wrapped in a
        /// table that puts a check-all variable beside the grid.
        /// </summary>
        private string GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sbHtml = new StringBuilder();
            Dictionary<string, object> properties = this.GetPropertiesForSelectedGrid();
            Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
            String CheckAllClass = String.Empty;
            // When scrolling is on, the section gets the Section_Scroll class and only the
            // non-empty sizes; for example Width "300px" and an empty Height give a section with
            // WIDTH only.
            if (this.Scroll)
            {
                if (!String.IsNullOrEmpty(this.Width))
                    sectionProperties.Add("WIDTH", this.Width);
                if (!String.IsNullOrEmpty(this.Height))
                    sectionProperties.Add("HEIGHT", this.Height);
                CheckAllClass = "Section_Scroll";
            }

            // The section opened here is closed at the end of the method with
            // WebFormHelper.EndSection, after the optional attributes section.
            sbHtml.Append(WebForm.BeginSection("", CheckAllClass, sectionProperties));

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            // The wrapper table is opened and closed under the same ShouldGenerateNewCheckAll
            // test, so the tags stay balanced as long as that answer does not change between the
            // two calls.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sbHtml.Append(WebForm.BeginTable(this.GetControlNameFromId(WebPanelControlsNames.TableGridContainerMultipleSelection), settings.CheckAllAndGridContainerClass));
                sbHtml.Append(WebForm.BeginTableRow());
                sbHtml.Append(WebForm.BeginTableCell());
                sbHtml.Append(WebForm.Variable(this.GetVariableNameFromId(WebPanelVariablesNames.SelectedCheckAll), settings.CheckAllClass));
                sbHtml.Append(WebForm.EndTableCell());
                sbHtml.Append(WebForm.BeginTableCell());
            }

            // The first column is the boolean row-selected variable; the grid itself receives the
            // sorting and drag properties.
            sbHtml.Append(WebForm.BeginGrid(this.GetControlNameFromId(WebPanelControlsNames.GridSelectedItems), this.Theme.ToString(), String.Empty, String.Empty, 0, BackColorStyle_Enum.Line, null, null, properties));
            sbHtml.Append(WebForm.GridVariable(this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_MultiRowItemSelected), null, ""));
            // The grid properties are no longer needed once BeginGrid has used them, so the same
            // dictionary is cleared and reused to make every data column read-only.
            properties.Clear();
            properties.Add("ColReadOnly", true);

            foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
            {
                // Key columns are always added so that rows can be matched later, but a key that
                // is not shown gets visible false from ShouldShowInSelectedGrid.
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    sbHtml.Append(WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, varNode.ShouldShowInSelectedGrid(), null, properties));
                }
            }

            sbHtml.Append(WebForm.EndGrid());

            // Closes the check-all wrapper opened above under the same condition.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sbHtml.Append(WebForm.EndTableCell());
                sbHtml.Append(WebForm.EndTableRow());
                sbHtml.Append(WebForm.EndTable());
            }

            // An attributes child, if present, is rendered in its own nested section below the
            // grid.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                sbHtml.Append(WebFormHelper.BeginSection());
                sbHtml.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sbHtml.Append(WebFormHelper.EndSection());
            }
            // This closes the outer section opened at the start of the method.
            sbHtml.Append(WebFormHelper.EndSection());
            return sbHtml.ToString();
        }
        #endregion

        #region Abstract Web Form
        /// <summary>
        /// Responsive layout version of GetWebForm, with the same three-part structure: the source
        /// grid cell, a nested table with the remove row above the add row, and a table holding the
        /// XML variable and the selected grid.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sbHtml = new StringBuilder();
                var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                sbHtml.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId(WebPanelControlsNames.MainMultipleSelectionResponsiveTable), settings.MultipleSelectionContainerTableClass));
                sbHtml.Append(WebLayoutHelper.BeginTableRow());
                // The first and third cells are aligned to the top; the middle cell uses default
                // alignment.
                sbHtml.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sbHtml.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
                sbHtml.Append(WebLayoutHelper.EndTableCell());
                sbHtml.Append(WebLayoutHelper.BeginTableCell());
                // The action buttons get their own nested responsive table with no responsive
                // sizes, styled by a class from the settings.
                sbHtml.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId(WebPanelControlsNames.MultipleSelectionActionsContainerResponsiveTable), settings.MultipleSelectionActionsContainerTableClass));
                sbHtml.Append(WebLayoutHelper.BeginTableRow());
                sbHtml.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    imageProperties.Add("alt", settings.RemoveImageTooltip);
                    imageProperties.Add("title", settings.RemoveImageTooltip);
                }

                // Here the event name travels in an eventGX property, and a non-empty tooltip sets
                // both alt and title, unlike the classic form, which sets only alt.
                imageProperties.Add("eventGX", this.GetEventNameFromId(WebPanelMethodsNames.Remove));
                sbHtml.Append(WebLayoutHelper.Image(this.GetControlNameFromId(WebPanelControlsNames.RemoveItem), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), imageProperties));
                sbHtml.Append(WebLayoutHelper.EndTableCell());
                sbHtml.Append(WebLayoutHelper.EndTableRow());
                sbHtml.Append(WebLayoutHelper.BeginTableRow());
                sbHtml.Append(WebLayoutHelper.BeginTableCell());
                imageProperties = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    imageProperties.Add("alt", settings.AddImageToolTip);
                    imageProperties.Add("title", settings.AddImageToolTip);
                }

                imageProperties.Add("eventGX", this.GetEventNameFromId(WebPanelMethodsNames.Add));
                sbHtml.Append(WebLayoutHelper.Image(this.GetControlNameFromId(WebPanelControlsNames.AddItem), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), imageProperties));
                sbHtml.Append(WebLayoutHelper.EndTableCell());
                sbHtml.Append(WebLayoutHelper.EndTableRow());
                sbHtml.Append(WebLayoutHelper.EndResponsiveTable());
                sbHtml.Append(WebLayoutHelper.EndTableCell());
                sbHtml.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                // The XML variable and the selected grid share one full-width table row, each in
                // its own cell.
                sbHtml.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(WebPanelControlsNames.SelectedItemsMainTable), "LanviRaTable_FullWidth"));
                sbHtml.Append(WebLayoutHelper.BeginTableRow());
                sbHtml.Append(WebLayoutHelper.BeginTableCell());
                sbHtml.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(WebPanelVariablesNames.XMLItems)));
                sbHtml.Append(WebLayoutHelper.EndTableCell());
                sbHtml.Append(WebLayoutHelper.BeginTableCell());
                sbHtml.Append(this.GetAbstractSelectedGrid(webFormPart, settings));
                sbHtml.Append(WebLayoutHelper.EndTableCell());
                sbHtml.Append(WebLayoutHelper.EndTableRow());
                sbHtml.Append(WebLayoutHelper.EndTable());
                sbHtml.Append(WebLayoutHelper.EndTableCell());
                sbHtml.Append(WebLayoutHelper.EndTableRow());
                sbHtml.Append(WebLayoutHelper.EndResponsiveTable());
                return sbHtml.ToString();
            }
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        /// <summary>
        /// Builds the responsive selected grid inside a container table: an optional check-all
        /// wrapper, a simple grid, and an optional row for the attributes child.
        /// </summary>
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sbHtml = new StringBuilder();
            Dictionary<string, object> properties = this.GetPropertiesForSelectedGrid();
            sbHtml.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId(WebPanelControlsNames.SelectedItemsResponsiveTableContainer), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sbHtml.Append(WebLayout.BeginTableRow());
            sbHtml.Append(WebLayout.BeginTableCell());
            
            // The check-all variable is rendered with no label, and the same
            // ShouldGenerateNewCheckAll test below closes the wrapper it opens.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sbHtml.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(WebPanelControlsNames.TableGridContainerMultipleSelection), settings.CheckAllAndGridContainerClass));
                sbHtml.Append(WebLayoutHelper.BeginTableRow());
                sbHtml.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
                checkAllProperties["labelPosition"] = "None";
                sbHtml.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(WebPanelVariablesNames.SelectedCheckAll), settings.CheckAllClass, "", null, checkAllProperties));
                sbHtml.Append(WebLayoutHelper.EndTableCell());
                sbHtml.Append(WebLayoutHelper.BeginTableCell());
            }

            sbHtml.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId(WebPanelControlsNames.GridSelectedItems), this.Theme.ToString(), String.Empty, String.Empty, properties));

            Dictionary<string, object> checkProperties = new Dictionary<string, object>();
            checkProperties["ColumnClass"] = "LanviRaGridColumn";
            sbHtml.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_MultiRowItemSelected), "CheckBoxInGrid", "", null, checkProperties));

            foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
            {
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    // Column properties start from the variable's own grid properties when it is a
                    // VariableNode, and from an empty dictionary otherwise; the four keys set next
                    // always override those values.
                    Dictionary<string, object> columnProperties = new Dictionary<string, object>();
                    if (varNode is VariableNode)
                    {
                        columnProperties = (varNode as VariableNode).GetPropertiesForGridVariable();
                    }
                    columnProperties["ReturnOnClick"] = false;
                    columnProperties["ColReadOnly"] = true;
                    // The responsive classes come from the variable's four screen-size flags and
                    // are joined by single spaces into one ColumnClass string.
                    columnProperties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
                    columnProperties["ColVisible"] = varNode.ShouldShowInSelectedGrid();
                    sbHtml.Append(WebLayout.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, null, columnProperties));
                }
            }

            sbHtml.Append(WebLayout.EndSimpleGrid());

            // This condition must match the one that opened the wrapper, or the table tags become
            // unbalanced.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sbHtml.Append(WebLayoutHelper.EndTableCell());
                sbHtml.Append(WebLayoutHelper.EndTableRow());
                sbHtml.Append(WebLayoutHelper.EndTable());
            }
            sbHtml.Append(WebLayoutHelper.EndTableCell());
            sbHtml.Append(WebLayoutHelper.EndTableRow());

            // The attributes child gets a new row in the container table, wrapped in its own
            // responsive table.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                sbHtml.Append(WebLayoutHelper.BeginTableRow());
                sbHtml.Append(WebLayoutHelper.BeginTableCell());
                sbHtml.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId(WebPanelControlsNames.SelectedItemsResponsiveTable), null));
                sbHtml.Append(WebLayoutHelper.BeginTableRow());
                sbHtml.Append(WebLayoutHelper.BeginTableCell());
                sbHtml.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
                sbHtml.Append(WebLayoutHelper.EndTableCell());
                sbHtml.Append(WebLayoutHelper.EndTableRow());
                sbHtml.Append(WebLayoutHelper.EndResponsiveTable());
                sbHtml.Append(WebLayoutHelper.EndTableCell());
                sbHtml.Append(WebLayoutHelper.EndTableRow());
            }
            sbHtml.Append(WebLayoutHelper.EndResponsiveTable());
            return sbHtml.ToString();
		}
		#endregion

		#region Internal methods

		/// <summary>
		/// One static body serves both user subroutines: each gets only a comment line, leaving a
		/// place for custom code that runs after items are added or removed.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(WebPanelMethodsNames.U_AddMultipleSelection)]
		[BaseDesignerNodeMethodImplementer(WebPanelMethodsNames.U_RemoveMultipleSelection)]
		public static string GenerateSelectionEventMethods()
		{

			StringBuilder body = new StringBuilder();
			body.AppendLine(@"// Use this subroutine to add functionality to the Add and Remove Actions");
			return body.ToString();
		}

		/// <summary>
		/// Body of the selected grid's Drop event. It restores the collection, skips items already
		/// present, copies the dropped row into a new item and saves the collection back as XML.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(WebPanelMethodsNames.SelectedGridDrop)]
		public String GenerateSelectedGridDropMethod()
		{
			// With drag and drop off, no body is produced and the method returns null.
			if (this.AllowDragAndDrop)
			{
				bool startupResponsive = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				StringBuilder body = new StringBuilder();

				// The collection must be rebuilt from XML first, because only the XML variable
				// keeps its value between events.
				body.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".FromXml(&" + this.GetVariableNameFromId(WebPanelVariablesNames.XMLItems) + ")");

				// IsInCollection sets the root form's InCollection flag, so an item whose keys
				// match an existing entry is not added twice.
				body.AppendLine("Do " + this.GetEventNameFromId(WebPanelMethodsNames.IsInCollection));
				body.AppendLine("If not &" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
				body.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + " = new()");

				foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
				{
					if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
					{
						// The fields are taken from the drop event parameters, whose names are the
						// same &InternalName list built by GetMethodParameters, so the two must
						// keep the same filter.
						body.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + "." + varNode.InternalName + "= &" + varNode.InternalName);
					}

				}

				body.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".Add(&" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + ")");
				body.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.XMLItems) + " = &" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".ToXml()");
				body.AppendLine("EndIf");

				// After the drop the source grid's ItemSelected variable is cleared and the user's
				// add subroutine runs, whether or not a new item was added.
				body.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId(WebPanelVariablesNames.ItemSelected) + " = false");
				body.AppendLine("Do " + this.GetEventNameFromId(WebPanelMethodsNames.U_AddMultipleSelection));

				// For grids using the newer row selection, the child grid appends its own code to
				// this body.
				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
				{
					this.ChildGridNode.GenerateRemoveItemSubroutine(body);
				}

				// With smooth UX on the root form, both grids are refreshed explicitly at the end
				// of the event.
				if (startupResponsive)
				{
					body.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
					body.AppendLine(this.GetControlNameFromId(WebPanelControlsNames.GridSelectedItems) + ".Refresh()");
				}
				return body.ToString();
			}
			return null;
		}

		/// <summary>
		/// The LoadOtherColumns subroutine gets an empty body; the Load event calls it for every
		/// rebuilt row, so extra columns can be filled there.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(WebPanelMethodsNames.LoadOtherColumns)]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		/// <summary>
		/// Body of the selected grid's Load event. When the Reload flag is False it reloads the
		/// grid's existing lines; otherwise it loads one line per collection item, using
		/// SelectedGrid_LoadCount as a one-based index.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(WebPanelMethodsNames.SelectedGridLoad)]
		public String GenerateSelectedGridLoad()
		{
			StringBuilder body = new StringBuilder();
			// The check-all box starts unchecked on every load.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				body.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedCheckAll) + " = False");
			}
			// AppendInitializationCode sets Reload to True, so the load that follows
			// initialization takes the branch that rebuilds rows from the collection.
			body.AppendLine("If &" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_Reload) + " = False");
			body.AppendLine("For Each line In " + this.GetControlNameFromId(WebPanelControlsNames.GridSelectedItems));
			body.AppendLine("Load");
			body.AppendLine("EndFor");
			body.AppendLine("Else");
			body.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_LoadCount) + " = 0");
			// Counting example: with Items.Count 2, the counter goes 1 and 2, loading a row each
			// time, then 3 is greater than 2 and the loop exits; an empty collection exits on the
			// first pass.
			body.AppendLine("Do While True");
			body.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_LoadCount) + " += 1");
			body.AppendLine("If &" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_LoadCount) + " > &" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".Count");
			body.AppendLine("exit");
			body.AppendLine("EndIf");
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				body.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_MultiRowItemSelected) + " = False");
			}
			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					// Each shown or key column is filled from the item at the current index, using
					// the field that has the same InternalName.
					body.AppendLine("&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".Item(&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_LoadCount) + ")." + varNode.InternalName);
				}
			}

			body.AppendLine("Do " + this.GetEventNameFromId(WebPanelMethodsNames.LoadOtherColumns));
			body.AppendLine("Load");
			body.AppendLine("EndDo");
			body.AppendLine("EndIf");
			return body.ToString();
		}

		/// <summary>
		/// Body of the IsInCollection subroutine: it scans Items and sets the root form's
		/// InCollection flag to True on the first item whose key fields all equal the current key
		/// variables.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(WebPanelMethodsNames.IsInCollection)]
		public String GenerateIsInColletionMethod()
		{
			StringBuilder body = new StringBuilder();
			body.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = False");
			body.AppendLine("For &" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + " in &" + this.GetVariableNameFromId(WebPanelVariablesNames.Items));
			// Only selected-key variables take part, compared through their effective names; for
			// two keys A and B the condition reads "&A = &Item.A and &B = &Item.B".
			var shownvars = from v in this.ChildGridNode.GridVariables where v.IsSelectedKey() select "&" + v.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + "." + v.InternalName;
			body.AppendLine("If " + String.Join(" and ", shownvars.ToArray()));
			body.AppendLine();
			body.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = True");
			body.AppendLine("exit");
			body.AppendLine("EndIf");
			body.AppendLine("EndFor");
			return body.ToString();
		}

		/// <summary>
		/// Body of the Remove event: for every checked line of the selected grid it finds the
		/// matching item by key, removes it from the collection, then clears the selection, saves
		/// the XML and calls the user's remove subroutine.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(WebPanelMethodsNames.Remove)]
		public String GenerateRemoveMethod()
		{
			StringBuilder sb = new StringBuilder();
			bool startupResponsive = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".FromXml(&" + this.GetVariableNameFromId(WebPanelVariablesNames.XMLItems) + ")");
			sb.AppendLine("For Each line in " + this.GetControlNameFromId(WebPanelControlsNames.GridSelectedItems));
			sb.AppendLine("If &" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_MultiRowItemSelected) + " = True");
			// The LoadCount variable is reused here as the position of the match, and it is reset
			// to 0 for each checked line so that a line with no match removes nothing.
			sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_LoadCount) + " = 0");
			sb.AppendLine("For &" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + " in &" + this.GetVariableNameFromId(WebPanelVariablesNames.Items));
			var shownvars = from v in this.ChildGridNode.GridVariables where v.IsSelectedKey() select "&" + v.SelectedVariableName + " = &" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + "." + v.InternalName;
			sb.AppendLine("If " + String.Join(" and ", shownvars.ToArray()));
			// Keys are compared through the selected-grid variable names, unlike IsInCollection,
			// which uses the effective variable names.
			sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_LoadCount) + " = &" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".IndexOf(&" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + ")");
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			// Example: with three items and the checked line matching the second, the position is
			// 2 and Remove(2) drops that item; with no match it stays 0 and the collection is not
			// changed.
			sb.AppendLine("If &" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_LoadCount) + " <> 0");
			sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".Remove(&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_LoadCount) + ")");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			// The shared selection flag is reset after the loop, then the changed collection is
			// written back to XML.
			sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_MultiRowItemSelected) + " = false");
			sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.XMLItems) + " = &" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".ToXml()");
			sb.AppendLine("Do " + this.GetEventNameFromId(WebPanelMethodsNames.U_RemoveMultipleSelection));
			if (startupResponsive)
			{
				sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(this.GetControlNameFromId(WebPanelControlsNames.GridSelectedItems) + ".Refresh()");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Body of the Add event. It walks the source grid's selected rows with its multirow
		/// iterator, adds one new item per row, saves the collection as XML and calls the user's
		/// add subroutine.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(WebPanelMethodsNames.Add)]
		public String GenerateAddMethod()
		{
			StringBuilder sb = new StringBuilder();
			bool startupResponsive = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".FromXml(&" + this.GetVariableNameFromId(WebPanelVariablesNames.XMLItems) + ")");

			// The two branches differ in where field values come from: row-selection variables
			// with a configurable scope, or the grid variables' effective names followed by
			// clearing ItemSelected.
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// Code for the configured add scope is written before the iteration, and
				// AppendMainClearSelectedItems with the same scope is written after it.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId(BaseGridNode.Events.ResetMultirowIterator));
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId(BaseGridNode.Events.GetNextMultirowItem));
				// The iterator is reset and advanced once before the loop, and advanced again at
				// the end of each pass, so the loop runs once per selected row while
				// MultiRowHasNext is True.
				sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId(WebPanelVariablesNames.MultiRowHasNext) + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + " = new()");
				foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
				{
					if ((varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid()) && varNode.GenerateRowSelectionVariable)
					{
						// In this branch a column is copied only if it also generates a
						// row-selection variable.
						sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + "." + varNode.InternalName + " = &" + varNode.GridRowSelectionVariableName);
					}

				}
				sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".Add(&" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + ")");
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId(BaseGridNode.Events.GetNextMultirowItem));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId(BaseGridNode.Events.ResetMultirowIterator));
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId(BaseGridNode.Events.GetNextMultirowItem));
				sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId(WebPanelVariablesNames.MultiRowHasNext) + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + " = new()");
				foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
				{
					if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
					{
						sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + "." + varNode.InternalName + " = &" + varNode.GetEffectiveVariableName());
					}

				}
				sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".Add(&" + this.GetVariableNameFromId(WebPanelVariablesNames.Item) + ")");
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId(BaseGridNode.Events.GetNextMultirowItem));
				sb.AppendLine("EndDo");
				sb.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId(WebPanelVariablesNames.ItemSelected) + " = False");
			}

			// The XML is saved before the user subroutine runs and again after it, so any change
			// that subroutine makes to Items is also kept.
			sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.XMLItems) + " = &" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".ToXml()");
			sb.AppendLine("Do " + this.GetEventNameFromId(WebPanelMethodsNames.U_AddMultipleSelection));
			sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.XMLItems) + " = &" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".ToXml()");
			if (startupResponsive)
			{
				sb.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(this.GetControlNameFromId(WebPanelControlsNames.GridSelectedItems) + ".Refresh()");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Body of the check-all click: every line's selected flag is set to the check-all value;
		/// returns null when the grid does not use the newer check-all.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(WebPanelMethodsNames.CheckAll)]
		public String GenerateSelectedCheckAllClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder body = new StringBuilder();
				body.AppendLine("For Each Line in " + this.GetControlNameFromId(WebPanelControlsNames.GridSelectedItems));
				body.AppendLine("If &" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedCheckAll) + " <> &" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_MultiRowItemSelected));
				body.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_MultiRowItemSelected) + " = &" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedCheckAll) + " ");
				body.AppendLine("EndIf");
				body.AppendLine("EndFor");
				return body.ToString();
			}
			return null;
		}
		/// <summary>
		/// Body of a row checkbox click: it recomputes the check-all box as true only when every
		/// line is checked; for example, three lines with two checked leave it False.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(WebPanelMethodsNames.SelectedClick)]
		public string GenerateSelectedClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder body = new StringBuilder();
				body.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedCheckAll) + " = True");
				body.AppendLine("For Each Line in " + this.GetControlNameFromId(WebPanelControlsNames.GridSelectedItems));
				body.AppendLine("If not &" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_MultiRowItemSelected));
				body.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedCheckAll) + " = False");
				body.AppendLine("EndIf");
				body.AppendLine("EndFor");

				return body.ToString();
			}
			return null;
		}

		/// <summary>
		/// Supplies parameters for the drop event only when drag and drop is on; every other case,
		/// including other methods, returns null.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!this.AllowDragAndDrop)
			{
				return null;
			}

			if (method.InternalId == WebPanelMethodsNames.SelectedGridDrop)
			{
				// Key and ShouldShowInSelectedGrid variables are passed, matching the variables
				// the drop body assigns.
				var parms = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey() || v.ShouldShowInSelectedGrid()).Select(v => "&" + v.InternalName);
				return String.Join(", ", parms.ToArray());
			}

			return null;
		}

		/// <summary>
		/// Always false, so user edits to the generated parameter lists are not kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region Code sections
		/// <summary>
		/// Initialization code: the optional old check-all header comes first, then the collection
		/// is restored from XML, Reload is set so the first Load rebuilds rows, and the XML
		/// variable is hidden.
		/// </summary>
		internal void AppendInitializationCode(StringBuilder sb){
			this.AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.Items) + ".FromXml(&" + this.GetVariableNameFromId(WebPanelVariablesNames.XMLItems) + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_Reload) + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId(WebPanelVariablesNames.XMLItems) + ".Visible = False");

		}
		/// <summary>
		/// Only when the root form asks for the deprecated multirow logic, the title of the
		/// row-selected column is made into an HTML checkbox whose click calls checkallgrid with
		/// that column's variable name.
		/// </summary>
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				String gridname = this.GetVariableNameFromId(WebPanelVariablesNames.SelectedGrid_MultiRowItemSelected);
				sb.AppendLine("&" + gridname + ".TitleFormat = 1");
				// TitleFormat 1 comes first so that the title that follows, written as a literal
				// markup string, is set after it.
				sb.AppendLine("&" + gridname + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + gridname + "'\" +  !');\" class=\"\" >'");
			}
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Declares the node's variables, typed from the SDT. As an iterator it runs only when
		/// enumerated, so the null check and the SDT exception happen then, not when the method is
		/// called.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// A null variables part yields no variables instead of failing.
			if (varParts == null)
			{
				yield break;
			}

			// An SDT that cannot be resolved, or whose root is not a collection, stops the
			// declaration with an exception.
			SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
			{
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);
			}

			Variable variable = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDTOrBC(variable, sdt);
			yield return new FormVariable(variable, WebPanelVariablesNames.Items);

			variable = new Variable(varParts);
			// Item is typed on a level of the SDT named after it; for an SDT named Customers that
			// level is CustomersItem.
			CommonHelpers.DefineVariableOnSDTOrBCLevel(variable, sdt, sdt.Name + "Item");
			yield return new FormVariable(variable, WebPanelVariablesNames.Item);

			variable = new Variable(varParts);
			// XMLItems is long text so that the whole serialized collection fits in one variable.
			variable.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(variable, WebPanelVariablesNames.XMLItems);

			variable = new Variable(varParts);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, WebPanelVariablesNames.SelectedGrid_Reload);

			variable = new Variable(varParts);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, WebPanelVariablesNames.SelectedGrid_MultiRowItemSelected);

			variable = new Variable(varParts);
			variable.Type = eDBType.INT;
			yield return new FormVariable(variable, WebPanelVariablesNames.SelectedGrid_LoadCount);

			// The check-all variable exists only when the grid uses the newer check-all, the same
			// test the markup and event generators use.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				variable = new Variable(varParts);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, WebPanelVariablesNames.SelectedCheckAll);
			}
		}

		#endregion

		#region Validation

		/// <summary>
		/// Validation writes errors to the output. A missing grid or a missing SDT stops at once;
		/// other problems mark the node invalid and checking goes on, except for the first column
		/// missing from the SDT.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;
			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			// As in GetVariables, an unresolved SDT is reported as an error.
			SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			// A resolved SDT whose root is not a collection is still checked further, because the
			// column matching below needs only its root items.
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT) }));
				if (sdt == null)
					return false;
				isValid = false;
			}

			// One pass collects both flags: at least one key column and at least one shown column
			// are required.
			bool hasKey = false;
			bool hasVisible = false;
			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
			{
				hasKey |= varNode.IsSelectedKey();
				hasVisible |= varNode.ShouldShowInSelectedGrid();
			}

			if (!hasKey)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this.ChildGridNode) }));
				isValid = false;
			}

			if (!hasVisible)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this.ChildGridNode) }));
				isValid = false;
			}

			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					string variableName = varNode.GetEffectiveVariableName();
					bool found = false;
					// Only direct items of the SDT root are searched, and only leaf SDT items
					// count.
					foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
					{
						// Names are compared with string.Equals, which is ordinal and
						// case-sensitive, so a column CustomerId does not match an SDT item named
						// customerid.
						if (item.IsLeafItem && item is SDTItem && string.Equals((item as SDTItem).Name, variableName))
						{
							found = true;
							break;
						}
					}

					if (!found)
					{
						output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						// The first unmatched column ends validation, so only one missing name is
						// reported per run.
						return false;
					}
				}
			}

			return isValid;
		}

		#endregion

		#region IGetRowsCells Members

		/// <summary>
		/// One row of three captions, one for each cell of the form built by GetWebForm and
		/// GetAbstractWebForm.
		/// </summary>
		public string[][] GetRowsCells()
		{
			return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}

		#endregion

		/// <summary>
		/// Returns a fixed help page id for this node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
