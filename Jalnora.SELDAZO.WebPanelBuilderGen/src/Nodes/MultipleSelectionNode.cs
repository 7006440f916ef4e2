/*
 * Defines a designer node that pairs a source grid with a second grid of chosen rows, and keeps
 * the chosen rows in an SDT collection serialized into a hidden text variable. The node emits form
 * markup in two styles, a classic table and a responsive layout, each holding the source grid, the
 * Remove and Add images and the selected grid. Generator methods bound to the declared events
 * write event code: Add and Drop append rows to the collection, Remove deletes checked rows by
 * key, and Load rebuilds the selected grid from the collection. Each event rebuilds the collection
 * with FromXml at its start and stores it with ToXml at its end. Initialization sets the reload
 * flag so that the selected grid is loaded from the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Udm.Framework;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Helpers;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef maps an internal id, which the
	// GetControlNameFromId, GetEventNameFromId and GetVariableNameFromId calls below look up, to a
	// name template. The {InternalName} placeholder keeps the names of two such nodes on one panel
	// apart. Events are tied to generator methods below through BaseDesignerNodeMethodImplementer
	// attributes that carry the same ids. The ChildDefinition list admits several grid kinds, but
	// GetSupportChildsTypes offers them only while no grid child exists.
	[ControlDef("GridContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "GridContainer_{InternalName}")]
	[ControlDef("GridSelectedItems", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "SelectedGrid_{InternalName}")]
	[ControlDef("AddItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_Add", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Visible, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Visible, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
    [ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Visible, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Visible, "SelectedItemsResponsiveTable_{InternalName}", true)]
    [ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Visible, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
    [ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Visible, "TableGridContainerMultipleSelection_{InternalName}", true)]

    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Remove({InternalName})'", true)]
    [MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'IsInCollection({InternalName})'", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_AddMultipleSelection({InternalName})'", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]

	[VariableDef("XMLItems", VariableVisibilityType_Enum.Visible, "XMLItems_{InternalName}", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Visible, "{InternalName}Item", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.Visible, "{InternalName}Items", true)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Visible, "Reload_{InternalName}", false)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Visible, "SelectedGridLoadCount_{InternalName}", false)]
    [VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Visible, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Visible, "SelectedCheckAll_{InternalName}", false)]

    [ChildDefinition(typeof(GridNode))]
    [ChildDefinition(typeof(LayoutGridNode), true, true)]
    [ChildDefinition(typeof(FreeStyleGridNode))]
    [ChildDefinition(typeof(AttributesNode))]

    [NodeDefinition("MultipleSelection", false, "WebPanel",
		InternalNameVisible=true,
		ChildrenOrdered=false)]
	public partial class MultipleSelectionNode : BaseDesignerNode, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		public MultipleSelectionNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart) { }

		// Required reference to the SDT whose root collection holds the selected rows.
		// GetVariables throws, and InternalValidateData reports an error, when it does not resolve
		// to a collection.
		[NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		#region Selected Grid properties
		// Scroll, Height and Width apply only to the classic table form. IsVisibleProperty hides
		// them under the SmoothUX generator, and GetSelectedGrid reads them to size a scrolling
		// section.
		[Category("Appearance")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public Boolean Scroll
		{
			get { return GetPropertyValue<Boolean>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Height and Width are measure strings checked by MeasureValidResolver; an empty value
		// adds no size entry to the scroll section.
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public String Height
		{
			get { return GetPropertyValue<String>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Class name passed to both selected-grid builders through Theme.ToString(); it is read
		// through GetClassType rather than a plain property lookup.
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		[DefaultValue("Grid_WorkWith")]
		[NodePropertyDefinition()]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
        #endregion

        #region Multiple selection properties

		// The default comes from the panel designer settings through GetDefaultValue. Both forms
		// use this reference's EntityKey as the image source for the Add action.
		[BaseDesignerNodeDefaultValueResolver("")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}


		[BaseDesignerNodeDefaultValueResolver("")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}


		// When true, the selected grid is built with AllowDrag and AllowDrop, and the
		// SelectedGridDrop body and its parameter list are generated. When false, both of those
		// generators return null.
		[BaseDesignerNodeDefaultValueResolver("")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Shown only under SmoothUX, per IsVisibleProperty; its default layout comes from
		// GetDefaultValue.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region Properties resolvers
		// Answers, per property name, whether the designer shows that property. Unlisted names
		// throw WebPanelDesignerException, so every property given a visible resolver must appear
		// in this switch.
		public bool IsVisibleProperty(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;
				case "Height":
				case "Width":
					// Reads Scroll from the bag being edited, not from this node. Height and Width
					// show only when Scroll is true and the generator is not SmoothUX; for
					// example, Scroll true under SmoothUX gives false.
					if (propertyBag.GetPropertyValue<Boolean>("Scroll"))
						return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;
					return false;
				case "ResponsiveSizes":
					return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.SmoothUX;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

        // Supplies defaults for properties marked with BaseDesignerNodeDefaultValueResolver. The
        // images and the drag-and-drop flag come from WebPanelDesignerSettings. Known names always
        // return true with value set, and unknown names throw.
        public bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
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
                    // The default layout is parsed from JSON by ResponsiveSizesConverter. It has
                    // two scales, sm and lg, each with one row of two cells; the second cell has
                    // width 8 at offset 0.
                    ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
                    value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
                    return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }
        #endregion

        // Offers the three grid types only while no BaseGridNode child exists, and AttributesNode
        // only while none exists. Once both are present, nothing more can be added.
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

        // Builds a fresh dictionary on each call for the selected grid's own settings. Sorting is
        // always off, and drag and drop are turned on together only when AllowDragAndDrop is set.
        // Both form builders call it, so the two forms stay in step.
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

        // Returns null when the node has no grid child. The generators below assume a grid child
        // exists, and InternalValidateData checks that first.
        private BaseGridNode ChildGridNode
        {
            get
            {
				// The source grid is found by type, wherever it stands among the children, and all
				// generation code reads it from here.
				return GetChildByType<BaseGridNode>();
            }
        }

        // Builds the classic form as one table row of three cells, in the order of the labels in
        // GetRowsCells. The cells hold the source grid, then the Remove and Add images, then the
        // hidden XMLItems variable followed by the selected grid. Without a grid child it throws,
        // naming this node.
        public String GetWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginTable(InternalName, String.Empty));

                sb.Append("<TR>");
                sb.Append("<TD valign=\"top\">");
                sb.Append(ChildGridNode.GetWebForm(webFormPart));
                sb.Append("</TD>");

                sb.Append("<TD>");

                Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                // The tooltip goes into the alt attribute only when it is non-empty, but it is
                // always passed as the tooltip argument. Each image also gets its event name, so a
                // click runs the generated Remove or Add event.
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    imageProperties.Add("alt", settings.RemoveImageTooltip);
                }
                sb.Append(WebForm.Image(String.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, imageProperties));

                // A new dictionary keeps the Remove image's alt text off the Add image.
                imageProperties = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    imageProperties.Add("alt", settings.AddImageToolTip);
                }
                sb.Append(WebForm.Image(String.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, imageProperties));

                sb.Append("</TD>");
                sb.Append("<TD valign=\"top\">");
                // XMLItems is placed in the form so the serialized collection travels with the
                // page; AppendInitializationCode hides it at runtime.
                sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
                sb.Append(GetSelectedGrid(webFormPart));
                sb.Append("</TD>");

                sb.Append("</TR>");
                sb.Append(WebForm.EndTable());
                return sb.ToString();
            }
            throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, InternalName));
        }

        // Wraps the selected grid in a section that scrolls only when Scroll is set, adding Width
        // and Height only when they are non-empty. For example, Scroll true, Width 300px and
        // Height empty give class Section_Scroll with only a WIDTH entry.
        private String GetSelectedGrid(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> properties = GetPropertiesForSelectedGrid();

            Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
            string sectionClass = string.Empty;
            if (Scroll)
            {
                if (!String.IsNullOrEmpty(this.Width))
                    sectionProperties.Add("WIDTH", this.Width);
                if (!String.IsNullOrEmpty(this.Height))
                    sectionProperties.Add("HEIGHT", this.Height);
                sectionClass = "Section_Scroll";
            }

            sb.Append(WebForm.BeginSection("", sectionClass, sectionProperties));

            WebPanelDesignerSettings configSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            // When the child grid uses the newer check-all, the selected grid is nested in a
            // two-cell table whose first cell holds the SelectedCheckAll box. The same test closes
            // that table after EndGrid, so the open and close tags stay paired.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), configSettings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), configSettings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.BeginTableCell());
            }
            // The grid's first column is the per-row checkbox that Remove, CheckAll and
            // SelectedClick read.
            sb.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), String.Empty, String.Empty, 0, BackColorStyle_Enum.BackColorOddLines, null, null, properties));
            sb.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

            // The dictionary is reused for column settings and is cleared only after BeginGrid has
            // turned the grid settings into text. This keeps Sortable and AllowDrag off the
            // columns, and every column is marked read-only.
            properties.Clear();

            properties.Add("ColReadOnly", true);

            // Iterate all child gridnode.
            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                // Key columns are always emitted so Remove can match rows. The visible flag passed
                // is ShouldShowInSelectedGrid, so a key that is not marked for display becomes a
                // hidden column.
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    sb.Append(WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, varNode.ShouldShowInSelectedGrid(), null, properties));
                }
            }
            sb.Append(WebForm.EndGrid());
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }
            // An optional attributes child is placed in its own section below the grid, inside the
            // outer section.
            if (GetChildByType<AttributesNode>() != null)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
                sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
        }

        // Builds the responsive form as nested sections. The source grid sits in a GridContainer
        // section, followed by the action images, then a section holding XMLItems and the selected
        // grid. Without a grid child it throws, as GetWebForm does.
        public String GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();

				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("GridContainer"), "K2BT_MultipleSelectionGridContainer"));
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.BeginSectionItem());
				AppendMultipleSelectionActionsAbstractWebForm(sb, settings);
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("SelectedItemsMainTable"), "K2BT_MultipleSelectionSelectedItems LanviRaTable_ComponentWithoutTitleContainer"));
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")));
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
				return sb.ToString();
            }
            throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, InternalName));
        }

        // Emits the Remove image before Add, as the classic form does. Here the tooltip fills both
        // alt and title, and the event name goes into an eventGX entry, which is added even when
        // the tooltip is empty.
        private void AppendMultipleSelectionActionsAbstractWebForm(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
            sb.Append(WebLayoutHelper.BeginSectionItem());
            Dictionary<string, object> imageProperties = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
            {
                imageProperties.Add("alt", settings.RemoveImageTooltip);
                imageProperties.Add("title", settings.RemoveImageTooltip);
            }
            imageProperties.Add("eventGX", GetEventNameFromId("Remove"));
            sb.Append(WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), imageProperties));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.BeginSectionItem());
            imageProperties = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(settings.AddImageToolTip))
            {
                imageProperties.Add("alt", settings.AddImageToolTip);
                imageProperties.Add("title", settings.AddImageToolTip);
            }
            imageProperties.Add("eventGX", GetEventNameFromId("Add"));
            sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), imageProperties));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
        }

        // Responsive counterpart of GetSelectedGrid. Its first table row holds the selected grid,
        // optionally wrapped with the check-all box. A second row, added only when an attributes
        // child exists, holds that child's form. The caller passes in the settings.
        public String GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginSection(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginSectionItem());
				Dictionary<string, object> allProperties = new Dictionary<string, object>();
				// labelPosition None shows the check-all box without a caption.
				allProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, allProperties));
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.BeginSectionItem());
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), "", "", properties));

			Dictionary<string, object> selectAllCheckboxProperties = new Dictionary<string, object>();
			selectAllCheckboxProperties["ColumnClass"] = "LanviRaGridColumn";
			// The row checkbox column comes first, as in the classic form.
			sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, selectAllCheckboxProperties));

			// Iterate all child gridnode.
			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					// Variable nodes start from their own grid-column settings, while other
					// IGridVariableNode kinds start empty. The four entries set below override any
					// entries with the same names.
					Dictionary<string, object> gridVariableProperties = new Dictionary<string, object>();
					if (varNode is VariableNode)
					{
						gridVariableProperties = (varNode as VariableNode).GetPropertiesForGridVariable();
					}
					gridVariableProperties["ReturnOnClick"] = false;
					gridVariableProperties["ColReadOnly"] = true;
					// Column classes come from the node's per-size visibility flags, joined by
					// spaces. ColVisible hides key-only columns while keeping their values
					// available to Remove.
					gridVariableProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
					gridVariableProperties["ColVisible"] = varNode.ShouldShowInSelectedGrid();
					sb.Append(WebLayoutHelper.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, null, gridVariableProperties));
				}
			}
			sb.Append(WebLayoutHelper.EndSimpleGrid());
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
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

        // Both user subroutines get the same one-line body, which tells the panel developer to add
        // code there. Add, Remove and Drop call them with Do after updating the collection.
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
        static public string GenerateSelectionEventMethods()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
            return sb.ToString();
        }

        // Writes the selected grid's Drop event, whose parameters come from GetMethodParameters.
        // It returns null when drag and drop is off, so no body is generated.
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
            // merge the xml.
            if (AllowDragAndDrop)
            {
                bool isSmoothUX = ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX();
                
                StringBuilder sb = new StringBuilder();
                // The collection is first rebuilt from XMLItems, since only the serialized text is
                // kept between requests.
                sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");

                // prevent inserting duplicated keys.	
                sb.AppendLine("Do " + GetEventNameFromId("IsInCollection"));
                // IsInCollection sets the root's InCollection flag, and the row is appended only
                // when no existing item has the same key values. The collection is serialized back
                // inside the same If, so dropping a duplicate leaves XMLItems unchanged.
                sb.AppendLine("If not &" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));

                sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + varNode.InternalName + "= &" + varNode.InternalName);
                    }
                }

                sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");

                sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
                sb.AppendLine("EndIf");

                // After the drop, the source grid's ItemSelected is cleared and the user Add
                // subroutine runs, as in the Add event.
                sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
                sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));

                if (ChildGridNode.ShouldGenerateNewRowSelection())
                {
                    // Remove the selection item in the original grid.
                    ChildGridNode.GenerateRemoveItemSubroutine(sb);
                }

				// Under SmoothUX, both grids are refreshed explicitly; Add and Remove end with the
				// same pair of refreshes.
				if(isSmoothUX)
				{
					sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
					sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
				}
                return sb.ToString();
            }
            return null;
        }

        // The LoadOtherColumns subroutine gets an empty body. SelectedGridLoad calls it once per
        // rebuilt row, just before Load.
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        static public string GenerateSelectedGridLoadRowVarsMethod()
        {
            return string.Empty;
        }

        /// <summary>
        /// Generation of Multiple selection Load Selected grid.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
        {
            StringBuilder sb = new StringBuilder();
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
            }
            // Load runs in one of two modes, chosen by SelectedGrid_Reload. When it is false,
            // every line already in the grid is loaded again as it stands. When it is true, the
            // grid is rebuilt from Items with a 1-based counter: with 3 items the counter runs 1,
            // 2, 3, and at 4 the If exits the loop.
            sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_Reload") + " = False");

            sb.AppendLine("For Each line In " + GetControlNameFromId("GridSelectedItems"));
            sb.AppendLine("Load");
            sb.AppendLine("EndFor");

            sb.AppendLine("Else");
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            sb.AppendLine("Do While True");
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");
            sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + GetVariableNameFromId("Items") + ".Count");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");

            // With the newer check-all, each rebuilt row starts unchecked, matching the
            // SelectedCheckAll reset above.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
            }

            /* Iterate all child gridnode.*/
            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                // Only key and displayed columns are copied, each from the SDT member named after
                // the variable's InternalName, matching the columns the form builders declared.
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    sb.AppendLine("&" + varNode.SelectedVariableName + " = &" + GetVariableNameFromId("Items") + ".Item(&" + GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + varNode.InternalName);
                }
            }

            // The private subroutine runs after the copied columns are set and before Load adds
            // the row.
            sb.AppendLine("Do " + GetEventNameFromId("LoadOtherColumns"));

            sb.AppendLine("Load");
            sb.AppendLine("EndDo");

            sb.AppendLine("EndIf");
            return sb.ToString();
        }

        // Writes the duplicate test used by Drop. The root's InCollection flag starts False and
        // turns True at the first item whose key members all equal the current key variables. With
        // keys A and B, the test reads If &A = &Item.A and &B = &Item.B, using each variable's
        // effective name. InternalValidateData requires at least one key column.
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = False");
            sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));
            IEnumerable<string> filters = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode => 
				"&" + varNode.GetEffectiveVariableName() + " = &" + GetVariableNameFromId("Item") + "." + varNode.InternalName);
            sb.AppendLine("If " + string.Join(" and ", filters.ToArray()));
			sb.AppendLine();
            sb.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = True");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            
			sb.AppendLine("EndFor");

            return sb.ToString();
        }

        /// <summary>
        /// Generation of Multiple selection Remove method.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
            // Remove walks the checked lines of the selected grid and, for each, finds the
            // collection item whose key members equal the line's selected key variables. The
            // counter is reset to 0 for each line and set to the 1-based IndexOf result on a
            // match. A line with no match keeps 0 and is skipped, and a match at the second item
            // removes index 2.
            bool isSmoothUX = ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("For Each line in " + GetControlNameFromId("GridSelectedItems"));
            sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
            sb.AppendLine("For &" + GetVariableNameFromId("Item") + " in &" + GetVariableNameFromId("Items"));

            IEnumerable<string> filters = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode =>
				"&" + varNode.SelectedVariableName + " = &" + GetVariableNameFromId("Item") + "." + varNode.InternalName);
            sb.AppendLine("If " + string.Join(" and ", filters.ToArray()));
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + GetVariableNameFromId("Items") + ".IndexOf(&" + GetVariableNameFromId("Item") + ")");
            sb.AppendLine("exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            sb.AppendLine("If &" + GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Remove(&" + GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            // After the loop, the checkbox variable is cleared and the collection is serialized
            // back before the user Remove subroutine runs.
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");

            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("Do " + GetEventNameFromId("U_RemoveMultipleSelection"));

			if(isSmoothUX)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}
			return sb.ToString();
        }

        /// <summary>
        /// Generation of Multiple selection Add method.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
            // Add appends each selected row of the source grid through the child grid's multirow
            // iterator. It resets the iterator, fetches the first item, then loops while
            // MultiRowHasNext, fetching the next item at the end of each pass. The two branches
            // differ in where column values come from and in how the source selection is cleared.
            bool isSmoothUX = ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");

            // With the newer row selection, the loop is preceded by scope code for
            // settings.AddActionRowSelectionScope. Values come from each column's row-selection
            // variable, and columns without one keep the defaults from new(). The matching clear
            // code for the same scope runs after the loop.
            if (ChildGridNode.ShouldGenerateNewRowSelection())
            {
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);

				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");

				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                    {
                        if (varNode.GenerateRowSelectionVariable)
                        {
                            sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GridRowSelectionVariableName);
                        }
                    }
                }

                sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
			}
            else
            {
				// Otherwise values come from each column's effective variable name, and the source
				// grid's ItemSelected flag is cleared after the loop.
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");

				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
                foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
                {
                    if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GetEffectiveVariableName());
                    }
                }

                sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				sb.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
			}

			// XMLItems is serialized both before and after the user Add subroutine. It is current
			// while that subroutine runs and also picks up any change the subroutine makes to
			// Items.
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");
            sb.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + " = &" + GetVariableNameFromId("Items") + ".ToXml()");

			if(isSmoothUX)
			{
				sb.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.AppendLine(GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}
			return sb.ToString();
        }

        /// <summary>
        /// Generation of multiple selection Grid Check All variable event
        /// </summary>
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
        {
            // Sets each selected-grid line's checkbox to the check-all value, assigning only where
            // they differ. It returns null when the child grid does not use the newer check-all,
            // the same case in which GetVariables declares no SelectedCheckAll.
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

        /// <summary>
        /// Generation of multiple selection Grid variable event.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SelectedClick")]
        public string GenerateSelectedClick()
        {
            // Recomputes check-all as True only when every line is checked; lines checked,
            // unchecked and checked give False. With no lines it stays True.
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

        /// <summary>
        /// Returns the parameters of the SelectedGridDrop event.
        /// </summary> 
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Gives a parameter list only for SelectedGridDrop, and returns null for other events
            // or when drag and drop is off. With grid columns Code then Name, both shown or key,
            // the list is &Code, &Name.
            if (!AllowDragAndDrop)
                return null;

            if (method.InternalId == "SelectedGridDrop")
            {
                // The key columns and the columns shown in the selected grid become Drop parameters,
                // in the order of the child grid's variables; the Drop body reads these same
                // variables by name.
                return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v =>
                    "&" + v.InternalName));
            }

            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // These constants repeat the ControlDef ids at the top of the class and must stay equal to
        // them.
        internal static class ControlsId
        {
            public const string GridSelectedItems = "GridSelectedItems";
            public const string AddItem = "AddItem";
            public const string RemoveItem = "RemoveItem";
            public const string SelectedItemsMainTable = "SelectedItemsMainTable";
            public const string MainMultipleSelectionResponsiveTable = "MainMultipleSelectionResponsiveTable";
            public const string TableGridContainerMultipleSelection = "TableGridContainerMultipleSelection";
            public const string MultipleSelectionActionsContainerResponsiveTable = "MultipleSelectionActionsContainerResponsiveTable";
            public const string SelectedItemsResponsiveTableContainer = "SelectedItemsResponsiveTableContainer";
            public const string SelectedItemsResponsiveTable = "SelectedItemsResponsiveTable";
            public const string GridContainer = "GridContainer";
        }

        // Event ids matching the MethodDef ids; SelectedCheckAllClick maps to the id CheckAll.
        internal static class EventsInternalId
        {
            public const string Add = "Add";
            public const string Remove = "Remove";
            public const string SelectedCheckAllClick = "CheckAll";
            public const string SelectedClick = "SelectedClick";
            public const string IsInCollection = "IsInCollection";
            public const string SelectedGridLoad = "SelectedGridLoad";
            public const string LoadOtherColumns = "LoadOtherColumns";
            public const string SelectedGridDrop = "SelectedGridDrop";
            public const string UAdd = "U_AddMultipleSelection";
            public const string URemove = "U_RemoveMultipleSelection";
        }

        // Variable ids that GetVariables uses as keys for each FormVariable; they must equal the
        // VariableDef ids so that the declared variables and the generated names agree.
        internal static class VariablesInternalId
        {
            public const string Item = "Item";
            public const string SelectedCheckAll = "SelectedCheckAll";
            public const string AuxCheckAllEvent = "AuxCheckAllEvent";
            public const string Items = "Items";
            public const string XMLItems = "XMLItems";
            public const string SelectedGrid_Reload = "SelectedGrid_Reload";
            public const string SelectedGrid_LoadCount = "SelectedGrid_LoadCount";
            public const string SelectedGrid_MultiRowItemSelected = "SelectedGrid_MultiRowItemSelected";
        }

        // Writes the panel's startup code. The deprecated check-all title comes first, if the root
        // asks for it. Then the collection is loaded from XMLItems and Reload is set True, so the
        // selected grid's Load rebuilds rows from Items instead of reloading existing lines.
        // Finally XMLItems is hidden.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendDeprecatedSelectedGridCheckallCode(sb);
            sb.AppendLine();
            sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
            sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
            sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
        }

        // Used only for the root node's deprecated multirow logic. It sets TitleFormat 1 and a
        // title of raw HTML holding a checkbox whose onClick passes this column's variable name.
        public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
        {
            if (((WebFormNode)FormDesignerPart.RootElement).ShouldGenerateDeprecatedMultirowLogic())
            {
                string multirowVarName = GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
                sb.AppendLine("&" + multirowVarName + ".TitleFormat = 1");
                sb.AppendLine("&" + multirowVarName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + multirowVarName + "'\" +  !');\" class=\"\" >'");
            }
        }

        // Yields variables keyed by VariablesInternalId, adding SelectedCheckAll only with the
        // newer check-all, and yields nothing when varPart is null. Because this is an iterator,
        // the SDT check and its exception happen on first enumeration, not when the method is
        // called.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (varPart != null)
            {
                SDT sdt = SDT.GetKBObject(varPart.Model) as SDT;
                if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
                {
                    throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
                }

                /* Multiple Selection needs to create following variables:
                 * variable 1 - SDT collection of the selection type
                 * variable 2 - Variable of the SDT row type.
                 * variable 3 - Char variable containing the serialized Items (The collection with selected data)
                 * variable 4 - Boolean variable, required to execute the reload code only when necessary. 
                 *              
                 * Belong to the selected Grid:
                 * variable 5 - Int variable to count iterations while reloading selected grid.
                 * variable 6 - Boolean variable, checkbox at the begining of a row of the selected grid */

                Variable var = new Variable(varPart);
                VariableDefinitionHelper.DefineVariableOnSDTOrBC(var, sdt);
                yield return new FormVariable(var, VariablesInternalId.Items);

                var = new Variable(varPart);
                // The item variable is typed on the SDT level named after the SDT plus Item; for
                // example, an SDT named Products gives the level ProductsItem.
                VariableDefinitionHelper.DefineVariableOnSDTOrBCLevel(var, sdt, sdt.Name + "Item");
                yield return new FormVariable(var, VariablesInternalId.Item);

                var = new Variable(varPart) { Type = eDBType.VARCHAR };
                yield return new FormVariable(var, VariablesInternalId.XMLItems);

                var = new Variable(varPart) { Type = eDBType.BOOLEAN };
                yield return new FormVariable(var, VariablesInternalId.SelectedGrid_Reload);

                var = new Variable(varPart) { Type = eDBType.BOOLEAN };
                yield return new FormVariable(var, VariablesInternalId.SelectedGrid_MultiRowItemSelected);

                var = new Variable(varPart) { Type = eDBType.INTEGER };
                yield return new FormVariable(var, VariablesInternalId.SelectedGrid_LoadCount);

                if (ChildGridNode.ShouldGenerateNewCheckAll())
                {
                    var = new Variable(varPart) { Type = eDBType.BOOLEAN };
                    yield return new FormVariable(var, VariablesInternalId.SelectedCheckAll);
                }
            }
        }

        // Validation stops at the first structural error, missing grid, wrong grid type, missing
        // SDT or missing SDT member, because the later checks depend on it. The collection, key and
        // visible-column errors are collected before that point.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;

            if (ChildGridNode == null)
            {
                output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            if (!(ChildGridNode.GridType == BaseGridNode.GridType_Enum.NoSecurity || ChildGridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable))
            {
                output.Add(new OutputError(Messages.MultipleSelectionChildMustBeWithoutBaseTable, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            // The SDT is resolved against the part's model. An unresolved reference reports the
            // collection message, positioned on the SDT property.
            SDT sdt = SDT.GetKBObject(FormDesignerPart.Model) as SDT;
            if (sdt == null)
            {
                output.Add(new OutputError(Messages.MultipleSelectionSDTMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
                return false;
            }

            if (!sdt.SDTStructure.Root.IsCollection)
            {
                output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
                isValid = false;
            }

            // One pass over the grid variables learns whether any is a key and whether any is
            // shown. Each missing kind adds its own error, positioned on the child grid.
            bool hasKey = false;
            bool hasVisibleVariable = false;
            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                hasKey |= varNode.IsSelectedKey();
                hasVisibleVariable |= varNode.ShouldShowInSelectedGrid();
            }

            if (!hasKey)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                isValid = false;
            }
            if (!hasVisibleVariable)
            {
                output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
                isValid = false;
            }

            // Each key or shown column needs a leaf member directly under the SDT root with the
            // same name, compared case-sensitively. For example, a grid variable CustomerId needs
            // a leaf named CustomerId, and customerid does not match.
            foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
            {
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    string varName = varNode.GetEffectiveVariableName();
                    bool varFound = false;
                    foreach (var item in sdt.SDTStructure.Root.Items)
                    {
                        if (item.IsLeafItem && item is SDTItem && string.Equals((item as SDTItem).Name, varName))
                        {
                            varFound = true;
                            break;
                        }
                    }
                    if (!varFound)
                    {
                        output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, varName), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                }
            }

            return isValid;
        }

        // One row of three labels, in the order of the classic form's three cells.
        public string[][] GetRowsCells()
        {
            return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
        }
        
        public override int GetHelpPageId()
        {
            return 19930;
        }
    }
}
