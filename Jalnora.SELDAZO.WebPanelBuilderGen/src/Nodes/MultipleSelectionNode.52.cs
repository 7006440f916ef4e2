/*
 * Defines a designer node for a multiple-selection control: a source grid child, Add and Remove
 * action images, and a second grid listing the chosen rows, optionally followed by an attributes
 * child. It renders that layout as classic table markup and as a responsive layout, declares the
 * form variables it needs, and produces event code as text. The generated events share one piece
 * of state: an SDT collection variable. Each event rebuilds it from the hidden XML text variable
 * with FromXml, changes it and writes it back with ToXml, so selections persist between requests.
 * Validation checks that the grid, its key variables and the SDT fields agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Services;
using LanviRa.Utils;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs an internal id with a name template in
	// which {InternalName} is replaced by this node's name. These id strings are what
	// GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId receive below, so
	// renaming an id here means changing every lookup that uses it.
	[NodeDefinition("MultipleSelection", 
		false, "LanviRa.Resources.Icons, WebPanel", 
		typeof(LanviRa.Resources.Icons), InternalNameVisible=true, ChildrenOrdered=false)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Grid, ControlVisibilityType_Enum.All, "SelectedGrid_{InternalName}")]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.All, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.All, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.All, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.All, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.All, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.All, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.All, "{InternalName}_Add", true)]
	[ControlDef("AddItem", ControlType_Enum.Grid, ControlVisibilityType_Enum.All, "{InternalName}_Remove", true)]

	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.All, "Reload_{InternalName}")]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.All, "SelectedGridLoadCount_{InternalName}")]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.All, "SelectedGridMultiRowItemSelected_{InternalName}")]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.All, "SelectedCheckAll_{InternalName}")]
	[VariableDef("Item", VariableVisibilityType_Enum.All, "{InternalName}Item", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.All, "{InternalName}Items", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.All, "XMLItems_{InternalName}")]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.All, "SelectedGrid_{InternalName}.Load")]
	[MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.All, "'IsInCollection({InternalName})'")]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalUse, "'U_RemoveMultipleSelection({InternalName})'")]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalUse, "'U_LoadSelectedGridRowVars({InternalName})'")]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.All, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.All, "'Add({InternalName})'", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.All, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.All, "'Remove({InternalName})'", true)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.All, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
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
		#region Properties

		// The collection SDT whose items store the selected rows. GetVariables and
		// InternalValidateData both require it to resolve to an SDT whose root is a collection.
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference SDT
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				this.SetPropertyValue("SDT", value);
			}
		}
		// In the classic form, wraps the selected grid in a scrolling section. IsVisibleProperty
		// hides this property when the root generator is WCtrl.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[System.ComponentModel.DefaultValue(false)]
		public bool Scroll
		{
			get
			{
				return this.GetPropertyValue<bool>("Scroll");
			}
			set
			{
				this.SetPropertyValue("Scroll", value);
			}
		}

		// Applied only when Scroll is on and the value is non-empty; an empty string means no
		// HEIGHT entry is added to the section.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[System.ComponentModel.DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Height
		{
			get
			{
				return this.GetPropertyValue<string>("Height");
			}
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}
		// Same rule as Height: an empty string adds no WIDTH entry, and the value is ignored while
		// Scroll is off.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[System.ComponentModel.DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get
			{
				return this.GetPropertyValue<string>("Width");
			}
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}
		// Class of the selected grid. It is read through GetClassType rather than straight from
		// the property bag, and its ToString() is passed as the grid class in both renderers.
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		[System.ComponentModel.DefaultValue("Grid_WorkWith")]
		public ClassType Theme
		{
			get
			{
				return (ClassType)GetClassType(this, "Theme");
			}
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}

		// Image for the Add action. When it is unset, GetDefaultValue supplies the image from the
		// designer settings.
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference AddImage
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("AddImage");
			}
			set
			{
				this.SetPropertyValue("AddImage", value);
			}
		}

		// Image for the Remove action. Its default comes from the designer settings through
		// GetDefaultValue, just like AddImage.
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference RemoveImage
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("RemoveImage");
			}
			set
			{
				this.SetPropertyValue("RemoveImage", value);
			}
		}

		// The default comes from the settings. When false, GenerateSelectedGridDropMethod and
		// GetMethodParameters return null, and the selected grid gets no AllowDrag or AllowDrop
		// properties.
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		public bool AllowDragAndDrop
		{
			get
			{
				return this.GetPropertyValue<bool>("AllowDragAndDrop");
			}
			set
			{
				this.SetPropertyValue("AllowDragAndDrop", value);
			}
		}

		// Visible only when the root generator is WCtrl. The default layout comes from
		// GetDefaultValue, and GetAbstractWebForm uses it for the outer responsive table.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region IVisibleProperty Members

		// Answers visibility for the properties that carry a visible resolver. It assumes the root
		// element is a WebFormNode, and any other property name throws.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Scroll")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WCtrl;
			}

			if (propertyName == "Height" || propertyName == "Width")
			{
				// Height and Width read Scroll from the supplied property bag rather than from
				// this node's own Scroll property.
				if (!propertyBag.GetPropertyValue<bool>("Scroll"))
					return false;
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WCtrl;
			}

			if (propertyName == "ResponsiveSizes")
			{
				// This is the inverse of the Scroll rule: ResponsiveSizes is visible only for
				// WCtrl, so for any given generator exactly one of Scroll and ResponsiveSizes is
				// visible.
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WCtrl;
			}

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region INodeGetDefaultValue Members

		// Returns true with a default for the four properties that declare a default resolver. The
		// image and drag-and-drop defaults are taken from the designer settings object.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "RemoveImage")
			{
				value = ((this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).RemoveImage;
				return true;
			}
			else if (propertyName == "AddImage")
			{
				value = ((this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AddImage;
				return true;
			}
			else if (propertyName == "AllowDragAndDrop")
			{
				value = ((this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AllowDragAndDrop;
				return true;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				// Builds the default responsive layout from a JSON string. The "sm" scale has one
				// row of two cells (widths 50 and 8, offset 0); the "lg" scale has an empty first
				// cell and a second cell of width 8.
				TypeConverter converter = new ResponsiveSizesConverter();
				value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
				return true;
			}
			// Any property not listed above has no default here, so reaching this line means a
			// default-resolver attribute has no matching branch.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region Base overrides

		/// <summary>
		/// GetSupportChildsTypes implementation
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Grid types are offered only while no BaseGridNode child exists, and AttributesNode
			// only while none exists. The designer therefore allows at most one of each, and
			// ChildGridNode relies on there being a single grid.
			if (this.GetChildByType<BaseGridNode>() == null)
            {
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}

			if (this.GetChildByType<AttributesNode>() == null)
			{
				yield return typeof(AttributesNode);
			}
		}

		#endregion

		#region IGetCommands Members

		/// <summary>
		/// See IGetCommands
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The grid-creation commands are offered only on an empty node. Once a grid exists,
			// the command that generates the data SDT becomes available.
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

		#region Private things

		// Grid-level properties shared by both renderers: the selected grid is never sortable, and
		// drag and drop are switched on together from AllowDragAndDrop.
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

		// Returns the grid child in any position. If there is no grid child, this
		// returns null.
		private BaseGridNode ChildGridNode
		{
			// Most generators below dereference this value without a null check, so they depend on
			// a grid child existing, which InternalValidateData and the renderers test for.
			get { return this.GetChildByType<BaseGridNode>() as BaseGridNode; }
		}
		#endregion Private things
		#region IWebFormGenerator Members

		/// <summary>
		/// IWebFormGenerator
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Classic renderer: one table row with three cells, holding the source grid, then the
			// Remove and Add images, then the hidden XML variable and the selected grid. This
			// matches the three captions from GetRowsCells. Without a grid child it throws instead
			// of rendering.
			if (this.GetChildByType<BaseGridNode>() != null)
			{
                StringBuilder sb = new StringBuilder();
                
                sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");
				sb.Append("<TD>");

				Dictionary<string, object> parameters = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				
				// The alt entry is added only when a tooltip is configured; the tooltip is still
				// passed as its own argument either way.
				if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
					parameters.Add("alt", settings.RemoveImageTooltip);

                sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, parameters));

				// A fresh dictionary is used so the Remove image's alt entry does not carry over
				// to the Add image.
				parameters = new Dictionary<string, object>();
				
				if (!String.IsNullOrEmpty(settings.AddImageToolTip))
					parameters.Add("alt", settings.AddImageToolTip);

                sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, parameters));

				sb.Append("</TD>");
				sb.Append("<TD valign=\"top\">");
				// XMLItems is placed in the form so the serialized collection travels with the
				// page. AppendInitializationCode hides it, and every generated event restores
				// Items from it.
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());

				return sb.ToString();
			}
			else
				throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds the selected grid for the classic form inside a section that scrolls when Scroll
		// is on.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
			String sectionScrollClass = string.Empty;
			// Example: with Scroll on, Width "300px" and Height empty, the section gets class
			// Section_Scroll and only a WIDTH entry. With Scroll off, the class is empty and no
			// sizes are added.
			if (Scroll)
			{
				if (!string.IsNullOrEmpty(Width))
				{
					sectionProperties.Add("WIDTH", this.Width);
				}
				if (!string.IsNullOrEmpty(this.Height))
					sectionProperties.Add("HEIGHT", this.Height);
				sectionScrollClass = "Section_Scroll";
			}
			sb.Append(WebForm.BeginSection("", sectionScrollClass, sectionProperties));

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			string selectedGrid = this.GetControlNameFromId("GridSelectedItems");
			// When the grid uses the newer check-all, the selected grid sits in the second cell of
			// a one-row table whose first cell holds the SelectedCheckAll checkbox. The closing
			// tags after EndGrid depend on the same test, so both tests must stay identical.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}

			sb.Append(WebForm.BeginGrid(selectedGrid, this.Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, properties));
			
			// The first column is the per-row selection checkbox, which Remove, CheckAll and
			// SelectedClick read.
			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			// The dictionary is cleared so the grid-level Sortable and drag keys are not repeated
			// as column properties; every column is read-only.
			properties.Clear();
			properties.Add("ColReadOnly", true);
			foreach (IGridVariableNode item in this.ChildGridNode.GridVariables)
			{
				// Key columns are emitted even when they are not shown, so Remove can match a row
				// to a collection item by key. The show flag is passed with each column.
				if (item.IsSelectedKey() || item.ShouldShowInSelectedGrid())
					sb.Append(WebForm.GridVariable(item.SelectedVariableName, "Attribute_Grid", item.Description, item.ShouldShowInSelectedGrid(), null, properties));
			}
			sb.Append(WebForm.EndGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}

			// An attributes child, if present, is rendered in its own section below the selected
			// grid, still inside the outer scrolling section.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(((AttributesNode)this.GetChildByType<AttributesNode>()).GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}

			sb.Append(WebFormHelper.EndSection());

			return sb.ToString();
		}

        #endregion

        #region IAbstractWebformGenerator Members

        /// <summary>
        /// IAbstractWebFormGenerator
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Responsive counterpart of GetWebForm. The outer responsive table uses
            // ResponsiveSizes and has three cells: the source grid first; a nested two-row table
            // holding the Remove and then the Add image second; and the XML variable beside the
            // selected grid third.
            if (this.GetChildByType<BaseGridNode>() != null)
            {
                StringBuilder sb = new StringBuilder();
                var grid = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), grid.MultipleSelectionContainerTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), grid.MultipleSelectionActionsContainerTableClass));

                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                
                if (!String.IsNullOrEmpty(grid.RemoveImageTooltip))
                {
                    parameters.Add("alt", grid.RemoveImageTooltip);
                    parameters.Add("title", grid.RemoveImageTooltip);
                }

                // The click event is passed as the eventGX parameter. The alt and title entries
                // are both set, but only from a non-empty tooltip.
                parameters.Add("eventGX", this.GetEventNameFromId("Remove"));
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), parameters));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());

                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                parameters = new Dictionary<string, object>();
                
                if (!String.IsNullOrEmpty(grid.AddImageToolTip))
                {
                    parameters.Add("alt", grid.AddImageToolTip);
                    parameters.Add("title", grid.AddImageToolTip);
                }

                parameters.Add("eventGX", this.GetEventNameFromId("Add"));
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), parameters));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // The hidden XML variable sits in its own cell next to the selected grid and plays
                // the same role as in the classic form.
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(GetAbstractSelectedGrid(webFormPart, grid));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndResponsiveTable());
                return sb.ToString();
            }
            else
                throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
        }

		// Responsive version of the selected grid. It has no scroll section, and each column
		// carries responsive visibility classes plus its own ColVisible taken from the source
		// variable.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();

			sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			// Same check-all wrapper as the classic version; labelPosition None gives the
			// SelectedCheckAll checkbox no caption. The closing tags after EndSimpleGrid depend on
			// the same test.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, string.Empty, null, parameters));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			sb.Append(WebLayout.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, properties));

			Dictionary<string, object> _properties = new Dictionary<string, object>();
			_properties["ColumnClass"] = "LanviRaGridColumn";
			// The selection checkbox column comes first with a fixed column class, just as in the
			// classic grid.
			sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, _properties));

			foreach (IGridVariableNode item in this.ChildGridNode.GridVariables)
			{
				if (item.IsSelectedKey() || item.ShouldShowInSelectedGrid())
				{
					_properties = new Dictionary<string, object>();
					// Variable nodes start from their own grid-column properties, and the fixed
					// keys set next override any that clash.
					if (item is VariableNode)
						_properties = ((VariableNode)item).GetPropertiesForGridVariable();
					_properties["ReturnOnClick"] = false;
					_properties["ColReadOnly"] = true;
					// The column classes are built from the item's four show-at-size flags, so a
					// column can be hidden at some screen sizes while it stays in the grid.
					_properties["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(
						false,
						item.ShowInExtraSmall,
						item.ShowInSmall,
						item.ShowInMedium,
						item.ShowInLarge).ToArray());
					_properties["ColVisible"] = item.Visible;
					sb.Append(WebLayout.SimpleGridVariable(item.SelectedVariableName, "Attribute_Grid", item.Description, null, _properties));
				}
			}

			sb.Append(WebLayout.EndSimpleGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			// Closes the cell and row opened right after the container table, before the optional
			// attributes row.
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// The attributes child goes in a second row of the container, wrapped in its own
			// responsive table.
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

        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// GenerateSelectionEventMethods - see IMethodsGenerator
        /// </summary>
        [BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
        [BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
        {
			// One static body serves both user subroutines named in the attributes. It contains
			// only a comment line, so they start empty. Add and Drop call U_AddMultipleSelection,
			// and Remove calls U_RemoveMultipleSelection, in each case after the collection has
			// been updated.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
        }

        /// <summary>
        /// SelectedGridDrop - see IMethodsGenerator
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
        public string GenerateSelectedGridDropMethod()
        {
			// Without drag and drop, returning null means no Drop event body is generated;
			// GetMethodParameters returns null in the same case.
			if (!AllowDragAndDrop)
			{
				return null;
			}

			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			// The collection is restored first, then IsInCollection sets the root's InCollection
			// flag. A new item is added only when that flag is false, so dropping the same row
			// twice does not duplicate it.
			sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
			sb.AppendFormat("If not &{0}\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
			// Each key or shown field is copied from the variable with the same internal name,
			// which is how GetMethodParameters names the Drop parameters.
			foreach (IGridVariableNode item in this.ChildGridNode.GridVariables)
			{
				if (item.ShouldShowInSelectedGrid() || item.IsSelectedKey())
					sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), item.InternalName);
			}
			sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendLine("EndIf");
			sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			// With the newer row selection, the grid node appends its own remove-item code after
			// the user subroutine call.
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
			}
			// With smooth UX, both the source grid and the selected grid are refreshed after the
			// collection changes.
			if (hasSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();
        }

        /// <summary>
        /// LoadOtherColumns - see IMethodsGenerator
        /// </summary>
        [BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
        public static string GenerateSelectedGridLoadRowVarsMethod()
        {
			// LoadOtherColumns is generated empty. The Load event still calls it for every rebuilt
			// row, so it remains a per-row hook.
			return string.Empty;
		}

        /// <summary>
        /// SelectedGridLoad - see IMethodsGenerator
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
        public string GenerateSelectedGridLoad()
		{
			// Load event of the selected grid. When the Reload flag is false, it just reloads the
			// lines already in the grid. Otherwise it rebuilds every row from Items, using
			// LoadCount as a 1-based index.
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
			// Example: with three items, LoadCount becomes 1, 2 and 3, loading one row each; at 4
			// the test 4 > 3 exits the loop. With no items it exits on the first pass.
			sb.Append("\r\n\tDo While True");
			sb.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\texit");
			sb.AppendLine("\r\n\t\tEndIf");
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// With the newer check-all, each rebuilt row starts unchecked, matching the
				// SelectedCheckAll reset at the top.
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}
			foreach (IGridVariableNode item in this.ChildGridNode.GridVariables)
			{
				if (item.IsSelectedKey() || item.ShouldShowInSelectedGrid())
				{
					// Each key or shown column variable is filled from the field with the same
					// internal name on the item at the current index.
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", item.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), item.InternalName);
				}
			}
			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");

			return sb.ToString();
		}

        /// <summary>
        /// IsInCollection - see IMethodsGenerator
        /// </summary>
        [BaseDesignerNodeMethodImplementer("IsInCollection")]
        public string GenerateIsInColletionMethod()
        {
            // Sets the root's InCollection flag when some item in Items matches the current values
            // of every key variable; the key comparisons are joined with And. InternalValidateData
            // requires at least one key, so after a successful validation the condition is never
            // empty.
            StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0} = False\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\tIf ");
			List<string> condition = new List<string>();
			foreach (IGridVariableNode item in this.ChildGridNode.GridVariables)
			{
				if (item.IsSelectedKey())
					condition.Add(string.Format("&{0} = &{1}.{2}", item.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), item.InternalName));
			}
			sb.AppendLine(String.Join(" And ", condition.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			// exit stops the scan at the first match, leaving InCollection True.
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");

			return sb.ToString();
        }

        /// <summary>
        /// Remove - see IMethodsGenerator
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Remove")]
        public string GenerateRemoveMethod()
        {
			// Remove: for each checked row of the selected grid, it searches Items by the row's
			// key values, stores the position of the match and removes that position.
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// LoadCount is reused as the found index and reset to 0 for each row, so a row with no
			// matching item removes nothing.
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");
			List<string> condition = new List<string>();
			foreach (IGridVariableNode item in this.ChildGridNode.GridVariables)
			{
				if (item.IsSelectedKey())
					condition.Add(string.Format("&{0} = &{1}.{2}", item.SelectedVariableName, this.GetVariableNameFromId("Item"), item.InternalName));
			}
			sb.Append(String.Join(" And ", condition.ToArray()));
			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			sb.Append("\r\n\t\t\t\texit");
			sb.Append("\r\n\t\t\tEndIf");
			sb.Append("\r\n\t\tEndFor");
			sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			// Example: if a checked row matches the second item, IndexOf gives 2 and Remove(2)
			// drops it. The index is recomputed for each row because earlier removals shift the
			// positions.
			sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\t\tEndIf");
			sb.Append("\r\n\tEndIf");
			sb.Append("\r\nEndFor");
			// After the pass, the row checkbox is cleared and the smaller collection is serialized
			// back before the user subroutine runs.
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

        /// <summary>
        /// Add - see IMethodsGenerator
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddMethod()
        {
			// Add copies every selected row of the source grid into Items by walking the grid's
			// multirow iterator: reset, fetch the first row, loop while MultiRowHasNext, and fetch
			// the next row at the end of each pass.
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
            StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			// With the newer row selection, values come from each item's row-selection variable,
			// and only items with GenerateRowSelectionVariable are copied. The scope code before
			// the loop and the clearing code after it both use the AddActionRowSelectionScope
			// setting.
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);

				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode item in this.ChildGridNode.GridVariables)
				{
					if ((item.ShouldShowInSelectedGrid() || item.IsSelectedKey()) && item.GenerateRowSelectionVariable)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + item.InternalName + " = &" + item.GridRowSelectionVariableName);
					}
				}
				sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");

				BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// The older path copies each field from the item's effective variable name, then
				// clears the grid's ItemSelected flag.
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode item in this.ChildGridNode.GridVariables)
				{
                    if (item.ShouldShowInSelectedGrid() || item.IsSelectedKey())
                    {
                        sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), item.InternalName, item.GetEffectiveVariableName());
					}
				}
                sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.Append("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			// Serializing again after U_AddMultipleSelection keeps any changes that subroutine
			// makes to Items.
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			if (hasSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();
        }

        /// <summary>
        /// CheckAll - see IMethodsGenerator
        /// </summary>
        [BaseDesignerNodeMethodImplementer("CheckAll")]
        public string GenerateSelectedCheckAllClick()
		{
			// Generated only with the newer check-all. Every row checkbox is set to the check-all
			// value, and only rows that differ are written.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			else
				return null;
		}

		/// <summary>
		/// SelectedClick - see IMethodsGenerator
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			// Recomputes check-all after a row click: it starts True and becomes False if any row
			// is unchecked. Example: rows that are checked, unchecked and checked give False;
			// three checked rows keep True.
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
			else
				return null;
		}
				
		/// <summary>
		/// GetMethodParameters - see IMethodsGenerator
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Only the Drop event gets parameters, and only with drag and drop on: one &name per
			// shown variable, joined with commas. Example: shown variables A and B give "&A, &B";
			// key-only variables are left out.
			if (!AllowDragAndDrop)
			{
				return null;
			}
			if (method.InternalId == "SelectedGridDrop")
			{
				return String.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid()).Select(v => "&" + v.InternalName).ToArray());
			}
			return null;
		}

        /// <summary>
        /// KeepUserParameters - see IMethodsGenerator
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {

            return false;
        }

        // Startup code. It writes the older check-all header first, then restores Items from the
        // XML variable, sets Reload so the Load event rebuilds rows from Items, and hides the XML
        // variable.
        internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
        }

		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			// The newer check-all uses the separate SelectedCheckAll variable instead, so no
			// header checkbox is written.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				return;
			}

			// Older check-all: TitleFormat is set to 1, and the selection column title becomes
			// HTML for a checkbox whose click calls the checkallgrid client function with that
			// column's variable name.
			sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
		}
		#endregion

		#region IVariablesGenerator Members

        /// <summary>
        /// GetVariables - see IVariablesGenerator
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
			// This is a lazy iterator, so the SDT checks and their exceptions happen only when the
			// caller enumerates. A null variables part yields nothing.
			if (varParts == null)
			{
				yield break;
			}

			// A missing SDT and a root that is not a collection both throw the same collection
			// message here.
			SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;
			if (sdt == null)
			{
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
			}
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
			}

            Variable variable;
            variable = new Variable(varParts);
            CommonHelpers.DefineVariableOnSDT(variable, sdt);
            // Items is typed on the SDT itself, and Item on its item level named after the SDT
            // plus "Item". XMLItems holds the serialized collection, and LoadCount serves as both
            // the loop counter and the found index.
            yield return new FormVariable(variable, "Items");

            variable = new Variable(varParts);
            CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdt.Name + "Item");
            yield return new FormVariable(variable, "Item");

			variable = new Variable(varParts);
            variable.Type = eDBType.VARCHAR;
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

            // SelectedCheckAll is declared only when the newer check-all is used, which is the
            // same condition under which the generators refer to it.
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                variable = new Variable(varParts);
                variable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(variable, "SelectedCheckAll");
            }
        }

        #endregion

        #region Base overrides

        // A missing grid or an SDT that cannot be resolved stops validation at once, since the
        // later checks need both. A root that is not a collection, a missing key variable and a
        // missing shown variable are each reported, and checking continues.
        protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;
			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(
						Messages.MultipleSelectionErrorChildGridNotFound,
						MessageLevel.Error,
						new FormDesignerPosition(this)));
				return false;
			}

			SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			if (sdt == null)
			{
				output.Add(new OutputError(
					Messages.MultipleSelectionSDTMustBeCollection,
					MessageLevel.Error,
					new FormDesignerPosition(this, Messages.SDT)));
				return false;
			}
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(
					Messages.MultipleSelectionSDTRootMustBeCollection,
					MessageLevel.Error,
					new FormDesignerPosition(this, Messages.SDT)));
				isValid = false;
			}

			bool hasSelectedKey = false;
			bool showSelectedKey = false;
			foreach (IGridVariableNode item in this.ChildGridNode.GridVariables)
			{
				// At least one key variable and at least one shown variable are required among the
				// grid's variables; both can be the same variable.
				hasSelectedKey |= item.IsSelectedKey();
				showSelectedKey |= item.ShouldShowInSelectedGrid();
			}
			if (!hasSelectedKey)
			{
				output.Add(new OutputError(
					Messages.MultipleSelectionGridMustHaveKey,
					MessageLevel.Error,
					new FormDesignerPosition(this.ChildGridNode)));
				isValid = false;
			}
			if (!showSelectedKey)
			{
				output.Add(new OutputError(
					Messages.MultipleSelectionGridMustHaveVisibleVariable,
					MessageLevel.Error,
					new FormDesignerPosition(this.ChildGridNode)));
				isValid = false;
			}

			foreach (IGridVariableNode item in this.ChildGridNode.GridVariables)
			{
				if (item.IsSelectedKey() || item.ShouldShowInSelectedGrid())
				{
					string strName = item.GetEffectiveVariableName();
					bool found = false;
					// Each key or shown variable's effective name must equal, case-sensitively,
					// the name of a leaf SDTItem directly under the root; nested levels are not
					// searched.
					foreach (ISDTStructureItem sdtItem in sdt.SDTStructure.Root.Items)
					{
						if (sdtItem.IsLeafItem && sdtItem is SDTItem && string.Equals(((SDTItem)sdtItem).Name, strName))
						{
							found = true;
							break;
						}
					}

					// The first unmatched name ends validation, so each run reports at most one
					// such error.
					if (!found)
					{
						output.Add(new OutputError(
							String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, strName),
							MessageLevel.Error,
							new FormDesignerPosition(this)));
						return false;
					}
				}
			}

			return isValid;
		}

        // One row of three captions for the layout cells: source grid, action buttons and selected
        // grid, in the order both renderers emit them.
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
