/*
 * Builds a multiple-selection control for a web panel designer: a source grid child, remove and
 * add image actions, and a second "selected" grid backed by a collection SDT. The class attributes
 * map logical ids to name templates, and GetVariableNameFromId, GetControlNameFromId and
 * GetEventNameFromId resolve them for the current InternalName. GetVariables declares the
 * collection, item, XML, flag and counter variables. GetWebForm or GetAbstractWebForm emits the
 * layout, and the Generate* methods emit the event code bodies. The generated Add, Remove and Drop
 * handlers and the initialization code rebuild Items from the XMLItems text variable with FromXml,
 * and the handlers write it back with ToXml, so the selection is carried in that variable between
 * events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers.Types.Dynamic;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Resolvers;
using Artech.Core.UI;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers.Types.String;
using Jalnora.SELDAZO.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute ties a logical id used in this class to a name template in which
	// {InternalName} is replaced, so two multiple-selection nodes on one form get distinct names.
	// For example, with InternalName "Products" the Items id resolves to "ProductsItems" and
	// XMLItems resolves to "XMLItems_Products".
	[VariableDefAttribute("Item", VariableVisibilityType_Enum.PUBLIC, "{InternalName}Item", true)]
	[VariableDefAttribute("Items", VariableVisibilityType_Enum.PUBLIC, "{InternalName}Items", true)]
	[VariableDefAttribute("XMLItems", VariableVisibilityType_Enum.PUBLIC, "XMLItems_{InternalName}", false)]
	[VariableDefAttribute("SelectedGrid_Reload", VariableVisibilityType_Enum.PUBLIC, "Reload_{InternalName}", false)]
	[VariableDefAttribute("SelectedGrid_LoadCount", VariableVisibilityType_Enum.PUBLIC, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDefAttribute("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.PUBLIC, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDefAttribute("SelectedCheckAll", VariableVisibilityType_Enum.PUBLIC, "SelectedCheckAll_{InternalName}", false)]

	[ControlDefAttribute("RemoveItem", ControlType_Enum.IMAGE, ControlVisibilityType_Enum.PUBLIC, "{InternalName}_Add", true)]
	[ControlDefAttribute("AddItem", ControlType_Enum.IMAGE, ControlVisibilityType_Enum.PUBLIC, "{InternalName}_Remove", true)]
	[ControlDefAttribute("SelectedItemsMainTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PUBLIC, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDefAttribute("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PUBLIC, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("MainMultipleSelectionResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PUBLIC, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("SelectedItemsResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PUBLIC, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("TableGridContainerMultipleSelection", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PUBLIC, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDefAttribute("SelectedItemsResponsiveTableContainer", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PUBLIC, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]


	[ControlDefAttribute("GridSelectedItems", ControlType_Enum.IMAGE, ControlVisibilityType_Enum.PUBLIC, "SelectedGrid_{InternalName}", false)]
	[ControlDefAttribute("GridContainer", ControlType_Enum.IMAGE, ControlVisibilityType_Enum.PUBLIC, "GridContainer_{InternalName}", false)]

	[MethodDefAttribute("U_AddMultipleSelection", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'U_AddMultipleSelection({InternalName})'", false)]
	[MethodDefAttribute("U_RemoveMultipleSelection", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDefAttribute("IsInCollection", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'IsInCollection({InternalName})'", false)]
	[MethodDefAttribute("LoadOtherColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDefAttribute("SelectedGridDrop", MethodType_Enum.CORE_EVENT, MethodVisibilityType_Enum.PUBLIC, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDefAttribute("Add", MethodType_Enum.CORE_EVENT, MethodVisibilityType_Enum.PUBLIC, "'Add({InternalName})'", true)]
	[MethodDefAttribute("Remove", MethodType_Enum.CORE_EVENT, MethodVisibilityType_Enum.PUBLIC, "'Remove({InternalName})'", true)]
	[MethodDefAttribute("SelectedGridLoad", MethodType_Enum.CORE_EVENT, MethodVisibilityType_Enum.PUBLIC, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDefAttribute("SelectedClick", MethodType_Enum.CORE_EVENT, MethodVisibilityType_Enum.PUBLIC, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDefAttribute("CheckAll", MethodType_Enum.CORE_EVENT, MethodVisibilityType_Enum.PUBLIC, "&SelectedCheckAll_{InternalName}.Click", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), ChildrenOrdered = false, InternalNameVisible = true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// The referenced SDT must be a collection whose root leaf items are named like the grid
		// variables used by the selected grid. GetVariables throws when the root is not a
		// collection, and InternalValidateData reports both rules.
		[NodePropertyDefinition(NotNull = true)]
		[Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowMissingObject = false, AllowNone = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		// Shown only when the form's generator is not SMOOTH. When true, GetSelectedGrid wraps the
		// selected grid in a section titled Section_Scroll.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { this.SetPropertyValue("Scroll", value); }
		}

		// Visible only when Scroll is on and the generator is not SMOOTH. An empty value emits no
		// HEIGHT attribute on the scroll section.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		// Same visibility rule as Height; an empty value emits no WIDTH attribute.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[DefaultValue("")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		// CSS class of the selected grid in both layouts, passed as Theme.ToString(). Unlike the
		// other properties, it is read through GetClassType.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Grid_WorkWith")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		// The default comes from the designer settings through GetDefaultValue. Both layouts
		// dereference its EntityKey to build the image, so the property must hold a value.
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { this.SetPropertyValue("AddImage", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { this.SetPropertyValue("RemoveImage", value); }
		}

		// Drives three things: the AllowDrag and AllowDrop grid properties, whether a Drop handler
		// body is generated, and whether the Drop event gets parameters.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { this.SetPropertyValue("AllowDragAndDrop", value); }
		}

        // Only visible under the SMOOTH generator, the reverse of Scroll. Its default is built in
        // GetDefaultValue.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }

        #region INodeIsVisibleProperty Members

        // Answers visibility for the properties marked with BaseDesignerNodeVisibleResolver. The
        // root form element is cast with "as", so the root is expected to be a WebFormNode.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Scroll")
			{
				WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode; //We must check the runtime generator.
				return webFormNode.WebFormGenerator != WebFormGenerators_Enum.SMOOTH;
			}

			if (propertyName == "Height" || propertyName == "Width")
			{
				// Scroll is read from the property bag being edited rather than from this.Scroll,
				// so Height and Width follow the pending Scroll value.
				if (propertyBag.GetPropertyValue<bool>("Scroll"))
				{
					WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode; //We must check the runtime generator.
					return webFormNode.WebFormGenerator != WebFormGenerators_Enum.SMOOTH;
				}

				return false;
			}

			if (propertyName == "ResponsiveSizes")
			{
				WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode; //We must check the runtime generator.
				return webFormNode.WebFormGenerator == WebFormGenerators_Enum.SMOOTH;
			}

			// Any other property name is an error, so a new property that uses the visible
			// resolver must get a branch here.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region INodeGetDefaultValue Members

		// Supplies defaults for the properties marked with BaseDesignerNodeDefaultValueResolver:
		// AddImage, RemoveImage, AllowDragAndDrop and ResponsiveSizes. The first three are copied
		// from the designer settings, so changing the settings changes the defaults of new nodes.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            if (propertyName == "AddImage")
            {
                value = settings.AddImage;
                return true;
            }
			if (propertyName == "RemoveImage")
			{
				value = settings.RemoveImage;
				return true;
			}
			if (propertyName == "AllowDragAndDrop")
			{
				value = settings.AllowDragAndDrop;
				return true;
			}

			if (propertyName == "ResponsiveSizes")
			{
				// The default is parsed from a JSON literal with one "sm" and one "lg" entry. Each
				// has a single row of two cells, and in both the second cell is 8 wide with offset
				// 0.
				var converter = new ResponsiveSizesConverter();
				value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]"); 
				return true;
			}

			// Unlisted property names throw, so a new resolver-backed property needs a branch
			// here.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region BaseNode Implementation

		// Limits children to one grid of any of the three kinds plus one AttributesNode. For
		// example, with a GridNode child only AttributesNode is offered, and with both children
		// nothing is offered.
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

		// Creation commands are offered only while the node has no children. The data SDT command
		// is offered once a grid child exists. An empty node yields three commands, and a node
		// with a grid yields one.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
            if (this.Children.Count == 0)
            {
                yield return new Commands.CommandAddGridFromTransaction();
                yield return new Commands.CommandAddGridFromDataProvider();
                yield return new Commands.CommandAddGridFromSDT();
            }
            if (this.GetChildByType<BaseGridNode>() != null)
			    yield return new Commands.CommandGenerateDataSDT();
		}

		#endregion

		// Returns a new dictionary on each call because callers mutate it: GetSelectedGrid clears
		// it and reuses it for columns. Sortable is always false; AllowDrag and AllowDrop are
		// added only with AllowDragAndDrop.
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

		// Takes the first child as the grid; the "as" cast gives null when the first child is not
		// a BaseGridNode. InternalValidateData reports that case.
		private BaseGridNode ChildGridNode
		{
			get { return this.Children[0] as BaseGridNode; }
		}

		#region IWebFormGenerator Members

		// Classic layout: a table with one row of three cells holding the source grid, then the
		// remove and add images, then the hidden XML variable followed by the selected grid. It
		// throws when no grid child exists.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebForm.BeginTable(this.InternalName, String.Empty));
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");
				sb.Append("<TD>");
				// The alt attribute is added only when a tooltip is configured. Each image gets
				// its own dictionary so the remove tooltip cannot carry over to the add image.
				Dictionary<string, object> properties = new Dictionary<string, object>();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    properties.Add("alt", settings.RemoveImageTooltip);
                }
                sb.Append(WebForm.Image($"{InternalName}_Remove", "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties)); 
                properties = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    properties.Add("alt", settings.AddImageToolTip);
                }
                sb.Append(WebForm.Image($"{InternalName}_Add", "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, properties)); 

				sb.Append("</TD>");
				sb.Append("<TD valign=\"top\">");
				// The XML variable sits in the form so its value travels with the page between
				// events; AppendInitializationCode makes it invisible.
				sb.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
				return sb.ToString();
			}
			throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds the classic selected grid: a section that scrolls when Scroll is on, an optional
		// check-all wrapper table, and the grid with a selection check box column plus one
		// read-only column per key or shown variable. It ends with the optional AttributesNode
		// part in its own section.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties;
			Dictionary<string, object> sectionProperties;
            string title;

			properties = this.GetPropertiesForSelectedGrid();
			sectionProperties = new Dictionary<string, object>();
            title = string.Empty;
            if (Scroll)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    sectionProperties.Add("WIDTH", this.Width);
                if (!string.IsNullOrEmpty(this.Height))
                    sectionProperties.Add("HEIGHT", this.Height);
                title = "Section_Scroll";
            }
            // The title stays empty unless Scroll is on. WIDTH and HEIGHT are added only when
            // non-empty, so Scroll with no sizes yields a bare Section_Scroll.
            sb.Append(WebForm.BeginSection("", title, sectionProperties));

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // This wrapper table is closed by the matching block after EndGrid. Both blocks test
            // the same method, so they stay paired.
            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.BeginTableCell());
            }

            sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Main, null, null, properties));
            sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
            // BeginGrid has already used the grid properties, so the same dictionary is emptied
            // and refilled with ColReadOnly for every data column.
            properties.Clear();
            properties.Add("ColReadOnly", true);
            // Columns are named by SelectedVariableName, the variables the generated Load assigns.
            // A key column that is not marked to show passes false as the flag after its
            // description.
            foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
                if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
                {
                    sb.Append(WebForm.GridVariable(variableNode.SelectedVariableName, "Attribute_Grid", variableNode.Description, variableNode.ShouldShowInSelectedGrid(), null, properties));
                }
			}
			sb.Append(WebForm.EndGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }

            if (this.GetChildByType<AttributesNode>() != null)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
                sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
            return sb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator Members
		// Responsive layout: one outer section with three items. The first holds the source grid
		// in its own container, the second the remove and add actions, and the third the hidden
		// XML variable and the selected grid. It throws when no grid child exists.
		public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb;
                sb = new StringBuilder();
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("GridContainer"), "K2BT_MultipleSelectionGridContainer"));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                AppendMultipleSelectionActionsAbstractWebForm(sb, settings);
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("SelectedItemsMainTable"), "K2BT_MultipleSelectionSelectedItems LanviRaTable_ComponentWithoutTitleContainer"));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
                return sb.ToString();
            }
            throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

        // Emits the remove image before the add image in their own section. When tooltips are set,
        // each image gets alt and title. Each image also gets eventGX, the event name that the
        // click raises.
        private void AppendMultipleSelectionActionsAbstractWebForm(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> properties;
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            properties = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
            {
                properties.Add("alt", settings.RemoveImageTooltip);
                properties.Add("title", settings.RemoveImageTooltip);
            }
            properties.Add("eventGX", this.GetEventNameFromId("Remove"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem")
                                                      , "LanviRaMultipleSelectionImage"
                                                      , RemoveImage.EntityKey.ToString()
                                                      , properties)
                     );
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            properties = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(settings.AddImageToolTip))
            {
                properties.Add("alt", settings.AddImageToolTip);
                properties.Add("title", settings.AddImageToolTip);
            }
            properties.Add("eventGX", this.GetEventNameFromId("Add"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddItem")
                                                      , "LanviRaMultipleSelectionImage"
                                                      , AddImage.EntityKey.ToString()
                                                      , properties)
                     );
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
        }

        // Responsive selected grid. It opens a one-cell table, adds the optional check-all
        // wrapper, then a simple grid whose first column is the selection check box. Next comes
        // one column per key or shown variable, and finally an extra row for the AttributesNode
        // part when present.
        public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb;
			sb = new StringBuilder();
            Dictionary<string, object> properties = this.GetPropertiesForSelectedGrid();

            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
                checkAllProperties["labelPosition"] = "None";
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, properties));
            // The check box column uses SelectedGrid_MultiRowItemSelected, the per-line flag that
            // the generated Remove, CheckAll and SelectedClick code read and write.
            Dictionary<string, object> selectionProperties = new Dictionary<string, object>();
            selectionProperties["ColumnClass"] = "LanviRaGridColumn";
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, selectionProperties));
            foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
            {
                if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
                {
                    Dictionary<string, object> variableproperties = new Dictionary<string, object>();
                    // A VariableNode contributes its own grid properties first; any other variable
                    // node starts from an empty dictionary. In both cases the four keys below are
                    // then set, overriding any same-named values.
                    if (variableNode is VariableNode)
                    {
                        variableproperties = (variableNode as VariableNode).GetPropertiesForGridVariable();
                    }
                    variableproperties["ReturnOnClick"] = false;
                    variableproperties["ColReadOnly"] = true;
                    // The column class is the responsive classes returned for the variable's extra
                    // small, small, medium and large visibility flags, joined with single spaces.
                    variableproperties["ColumnClass"] = string.Join
                                        (
                                            " ",
                                            Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false,
                                                            variableNode.ShowInExtraSmall,
                                                            variableNode.ShowInSmall,
                                                            variableNode.ShowInMedium,
                                                            variableNode.ShowInLarge)
                                                            .ToArray()
                                        );
                    // Column visibility here comes from the variable's Visible flag, while the
                    // classic layout uses ShouldShowInSelectedGrid.
                    variableproperties["ColVisible"] = variableNode.Visible;

                    sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(variableNode.SelectedVariableName, "Attribute_Grid", variableNode.Description, null, variableproperties));
                }
            }
            sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

            if (ChildGridNode.ShouldGenerateNewCheckAll())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

            // The AttributesNode part goes in a second row of the outer table inside its own
            // responsive table, below the grid row.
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

            return sb.ToString();
		}
		#endregion

		#region Selection EventMethods
		// Both user subroutines get the same body, made only of a comment line. Add and Drop call
		// U_AddMultipleSelection after changing the collection, and Remove calls
		// U_RemoveMultipleSelection. The method is static because it reads no node state.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Returns null when drag and drop is off. Otherwise it loads Items from the XML, runs
		// IsInCollection, and adds a new Item only when no match was found. It then clears the
		// source grid's ItemSelected flag and calls the user's add subroutine.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			bool addDataProviderCall;
			StringBuilder methodCode;

			if (AllowDragAndDrop)
			{
				// Under smooth UX both grids are refreshed at the end so they show the changed
				// collection.
				addDataProviderCall = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

				methodCode = new StringBuilder();

				// The drop is added only when the dropped row's keys are not already in the
				// collection, which keeps duplicates out. The dropped values arrive as the event
				// parameters that GetMethodParameters builds from the key variables and the
				// variables shown in the selected grid.
				methodCode.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
				methodCode.AppendLine("Do " + this.GetEventNameFromId("IsInCollection"));
				// InCollection belongs to the root form node, not this node, so its name is the
				// same for every multiple-selection node on the form. IsInCollection sets it just
				// before this test.
				methodCode.AppendLine("If not &" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));

				// Item was last used as the loop variable inside IsInCollection, so it is reset
				// with new() before the fields are filled.
				methodCode.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
				{
					if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
					{
						// Each field is copied from the Drop parameter of the same InternalName,
						// which GetMethodParameters declares.
						methodCode.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + "= &" + varNode.InternalName);
					}
				}

				methodCode.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				methodCode.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
				methodCode.AppendLine("EndIf");

				methodCode.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
				methodCode.AppendLine("Do " + GetEventNameFromId("U_AddMultipleSelection"));

				// Only grids that use the new row selection append their own remove-item code
				// here; the grid node itself produces that code.
				if (ChildGridNode.ShouldGenerateNewRowSelection())
				{
					ChildGridNode.GenerateRemoveItemSubroutine(methodCode);
				}

				if (addDataProviderCall)
				{
					methodCode.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
					methodCode.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
				}

				return methodCode.ToString();
			}

			return null;
		}

		// Gives LoadOtherColumns an empty body. The generated Load calls it for each row just
		// before Load, so code placed there can fill columns not taken from the collection.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// When the Reload flag is false, the existing lines are loaded again as they are.
		// Otherwise LoadCount counts from 1, and each pass copies Items.Item(LoadCount) into the
		// column variables and loads a row. With 3 items, rows 1 to 3 load and the loop exits when
		// LoadCount reaches 4. An empty collection exits at once with no rows.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder methodCode = new StringBuilder();

			// Under the new check-all, the header check box starts unchecked on each load.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				methodCode.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
			}

			methodCode.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = False");
			methodCode.AppendLine("For Each line In " + GetControlNameFromId("GridSelectedItems"));
			methodCode.AppendLine("Load");
			methodCode.AppendLine("EndFor");
			methodCode.AppendLine("Else");

			methodCode.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			methodCode.AppendLine("Do While True");
			methodCode.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");

			methodCode.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + this.GetVariableNameFromId("Items") + ".Count");
			methodCode.AppendLine("exit");
			methodCode.AppendLine("EndIf");

			// Each rebuilt row starts with its selection check box cleared.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				methodCode.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}

			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					methodCode.AppendLine("&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Items") + ".Item(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + varNode.InternalName);
				}
			}

			methodCode.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
			methodCode.AppendLine("Load");
			methodCode.AppendLine("EndDo");
			methodCode.AppendLine("EndIf");

			return methodCode.ToString();
		}

		// Sets the form's InCollection flag by scanning Items for an element whose key fields
		// equal the current key variables, and stops at the first match. With keys A and B and
		// InternalName P, the test reads "If &A = &PItem.A and &B = &PItem.B".
		// InternalValidateData requires at least one key, which keeps this condition from being
		// empty.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("InCollection") + " = False");
			sb.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));

			// Keys are compared through GetEffectiveVariableName; Remove compares through
			// SelectedVariableName instead.
			IEnumerable<string> condition = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode => "&" + varNode.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName);
			sb.AppendLine("If " + string.Join(" and ", condition.ToArray()));

			sb.AppendLine();
			sb.AppendLine("&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("InCollection") + " = True");
			sb.AppendLine("exit");

			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			return sb.ToString();
		}

		// For each checked line of the selected grid, it finds the Item whose key fields equal
		// that line's key columns and records its IndexOf in LoadCount. It then removes that
		// position, and a result of 0 removes nothing. LoadCount is reset to 0 for each line.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool addDataProviderCall;
			StringBuilder methodCode;

			addDataProviderCall = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			methodCode = new StringBuilder();

			methodCode.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			methodCode.AppendLine("For Each line in " + GetControlNameFromId("GridSelectedItems"));
			methodCode.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
			methodCode.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			methodCode.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));

			// The search is by key, not by line number, so earlier removals do not shift later
			// matches. For example, with [K1, K2, K3] and lines K1 and K3 checked, K1 is found at
			// 1 and removed. K3 is then found at 2 in [K2, K3] and removed.
			IEnumerable<string> condition = ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode => "&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName);

			methodCode.AppendLine("If " + string.Join(" and ", condition.ToArray()));
			methodCode.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + this.GetVariableNameFromId("Items") + ".IndexOf(&" + this.GetVariableNameFromId("Item") + ")");
			methodCode.AppendLine("exit");
			methodCode.AppendLine("EndIf");
			methodCode.AppendLine("EndFor");

			methodCode.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
			methodCode.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Remove(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
			methodCode.AppendLine("EndIf");
			methodCode.AppendLine("EndIf");
			methodCode.AppendLine("EndFor");

			// After removal all check boxes are cleared, the XML is rewritten, and then the user's
			// remove subroutine runs.
			methodCode.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
			methodCode.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			methodCode.AppendLine("Do " + this.GetEventNameFromId("U_RemoveMultipleSelection"));

			if (addDataProviderCall)
			{
				methodCode.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				methodCode.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return methodCode.ToString();
		}

		// Copies each row chosen in the source grid into Items through the grid's multirow
		// iterator: reset, then get next while MultiRowHasNext. Unlike Drop, it does not run
		// IsInCollection first.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool addDataProviderCall;
			StringBuilder methodCode;
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			addDataProviderCall = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            methodCode = new StringBuilder();

			methodCode.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");

			// With the new row selection, scope code is added from the AddActionRowSelectionScope
			// setting. Values come from the grid's row selection variables, and only variables
			// with GenerateRowSelectionVariable are copied. The selected items are cleared
			// afterwards through the shared action helper.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(methodCode, this.ChildGridNode, settings.AddActionRowSelectionScope);

				methodCode.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				methodCode.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				methodCode.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				methodCode.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
				{
					if ((varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid()) && varNode.GenerateRowSelectionVariable)
					{
						methodCode.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GridRowSelectionVariableName);
					}
				}

				methodCode.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				methodCode.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				methodCode.AppendLine("EndDo");

				BaseStandaloneAction.AppendMainClearSelectedItems(methodCode, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Without the new row selection, values come from each variable's effective name,
				// and the grid's ItemSelected flag is reset at the end.
				methodCode.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				methodCode.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				methodCode.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				methodCode.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
				{
					if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
					{
						methodCode.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GetEffectiveVariableName());
					}
				}

				methodCode.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				methodCode.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				methodCode.AppendLine("EndDo");
				methodCode.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
			}

			// The XML is written before the user's add subroutine, so that subroutine sees the
			// current collection. It is written again after, so changes the subroutine makes to
			// Items are kept.
			methodCode.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			methodCode.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));
			methodCode.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");

			if (addDataProviderCall)
			{
				methodCode.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				methodCode.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}
			
			return methodCode.ToString();
		}

		// Returns null when the grid does not use the new check-all. Otherwise it sets every
		// line's check box to the header value, and lines that already match are left untouched.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			StringBuilder methodCode;

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				methodCode = new StringBuilder();

				methodCode.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));
				methodCode.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				methodCode.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
				methodCode.AppendLine("EndIf");
				methodCode.AppendLine("EndFor");

				return methodCode.ToString();
			}

			return null;
		}

		// Recomputes the header check box after a line is clicked. It starts True and turns False
		// when any line is unchecked, so with three lines and one unchecked it ends False.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			StringBuilder methodCode;

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				methodCode = new StringBuilder();

				methodCode.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = True");

				methodCode.AppendLine( "For Each Line in " + GetControlNameFromId("GridSelectedItems"));

				methodCode.AppendLine( "If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				methodCode.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
				methodCode.AppendLine("EndIf");
				methodCode.AppendLine("EndFor");

				return methodCode.ToString();
			}
			return null;
		}

		#endregion

		#region IMethodsGenerator Members

		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!AllowDragAndDrop)
				return null;

			// Only the Drop event takes parameters: one "&Name" per key variable or variable shown
			// in the selected grid, in grid order. This must stay in sync with the assignments generated in
			// GenerateSelectedGridDropMethod. When drag and drop is off, no event gets parameters.
			if (method.InternalId== "SelectedGridDrop")
			{
				// For example, with key CustomerId and shown CustomerName, the Drop event gets
				// "&CustomerId, &CustomerName".
				return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.IsSelectedKey() || v.ShouldShowInSelectedGrid()).Select(v => "&" + v.InternalName).ToArray());
			}

			return null;
		}

		// Returns false for every method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false; 
		}

		#endregion

		#region initializationcode
		// Appends the deprecated check-all setup, rebuilds Items from the XML, and sets Reload to
		// True so the next selected grid Load builds rows from Items. It then hides the XML
		// variable.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();

			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Runs only when the root form asks for the deprecated multirow logic. It then gives the
		// check box column an HTML title containing a check box whose click calls checkallgrid
		// with the column variable's name.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
				string variableInternalName;
				if ((this.FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
				{
					variableInternalName = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
					sb.AppendLine("&" + variableInternalName + ".TitleFormat = 1");
					sb.AppendLine("&" + variableInternalName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + variableInternalName + "'\" +  !');\" class=\"\" >'");
				}
		}
		#endregion

		// An iterator, so the SDT check and its exception happen on enumeration, not on the call.
		// It yields nothing when varPart is null. The Item variable is typed from the SDT level
		// named after the SDT plus "Item", so an SDT named Product uses level ProductItem.
		// SelectedCheckAll is declared only under the new check-all.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable;
			if (varPart != null)
			{
				Jalnora.Genexus.Common.Objects.SDT source = this.SDT.GetKBObject(varPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				if (source == null || !source.SDTStructure.Root.IsCollection)
					throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

				variable = new Variable(varPart);
				CommonHelpers.DefineVariableOnSDTOrBC(variable, source);
				yield return new FormVariable(variable, "Items");

				variable = new Variable(varPart);
				CommonHelpers.DefineVariableOnSDTOrBCLevel(variable, source, source.Name + "Item");
				yield return new FormVariable(variable, "Item");

				variable = new Variable(varPart);
				variable.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(variable, "XMLItems");

				variable = new Variable(varPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "SelectedGrid_Reload");

				variable = new Variable(varPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

				variable = new Variable(varPart);
				// LoadCount is used as a numeric counter and index in the generated code.
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "SelectedGrid_LoadCount");

				if (ChildGridNode.ShouldGenerateNewCheckAll())
				{
					variable = new Variable(varPart);
					variable.Type = eDBType.BOOLEAN;
					yield return new FormVariable(variable, "SelectedCheckAll");
				}
			}
		}

		// Reports a missing grid and returns at once, since every later check reads the grid. It
		// then checks that the SDT root is a collection and that the grid has at least one key and
		// one shown variable. Last, every key or shown variable must match an SDT root leaf name.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			if (this.Children.Count == 0 || ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			Jalnora.Genexus.Common.Objects.SDT source = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (!source.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, Messages.SDT) }));
				isValid = false;
			}

			bool anyVisibleVariable = false;
			bool atLeastOneSelectedKeyVariable = false;

			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				// The flags are ORed over all variables, so one key and one shown variable
				// anywhere in the grid satisfy the two rules.
				atLeastOneSelectedKeyVariable |= variableNode.IsSelectedKey();
				anyVisibleVariable |= variableNode.ShouldShowInSelectedGrid();
			}

			if (!atLeastOneSelectedKeyVariable)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(ChildGridNode) }));
				isValid = false;
			}

			if (!anyVisibleVariable)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(ChildGridNode) }));
				isValid = false;
			}

			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
                if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
                {
                    string effectiveVariableName = (string)varNode.GetEffectiveVariableName();
                    bool foundName = false;
                    // Only root-level leaf SDT items are compared, using an exact case-sensitive
                    // name match. For example, a shown ProductName with an SDT that holds only
                    // ProductId produces the mismatch error naming ProductName.
                    foreach (Jalnora.Common.Helpers.Structure.IStructureItem structureItem in source.SDTStructure.Root.Items)
                    {
                        if (!structureItem.IsLeafItem)
                            continue;
                        if ((structureItem is Jalnora.Genexus.Common.Parts.SDT.SDTItem) && string.Equals(((Jalnora.Common.Helpers.Structure.LeafItem<Jalnora.Genexus.Common.Parts.SDT.SDTItemEntity>)(structureItem)).Name, effectiveVariableName))
                        {
                            foundName = true;
                            break;
                        }
                    }
                    if (!foundName)
                    {
                        output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, effectiveVariableName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        // Validation stops at the first unmatched variable, so only that name is
                        // reported in one pass.
                        return false;
                    }
                }
			}
			return isValid;
		}

		#region IGetRowsCells Members

		// One row of three captions in layout order: source grid, selector buttons, selected grid.
		public string[][] GetRowsCells()
		{
			return new string[][]{new string[]{"Original Grid",
							"Selector Buttons", 
							"Selected Grid"}};
		}

		#endregion

		#region HelpPage Support

		// Returns a fixed help page id for this node.
		public override int GetHelpPageId()
		{
			return 19930;
		}

		#endregion
	}
}
