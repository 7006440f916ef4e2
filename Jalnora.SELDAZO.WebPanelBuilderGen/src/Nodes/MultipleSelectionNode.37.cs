/*
 * Builds a GeneXus web-panel multiple-selection control from three parts: a child source grid, a
 * pair of Add/Remove image actions, and a second "selected items" grid backed by an SDT
 * collection. At runtime that collection is passed between requests as XML in a text variable. The
 * class attributes declare generated variables, controls and events by id, and every generator
 * resolves those ids with GetVariableNameFromId, GetEventNameFromId or GetControlNameFromId, so
 * each id used in code must match an attribute. GetWebForm and GetAbstractWebForm emit the classic
 * and responsive layouts. The method-implementer generators emit event code that turns the XML
 * into the collection, changes it and writes it back, while SelectedGridLoad rebuilds rows from
 * that collection. GetVariables defines every variable that code references, and
 * InternalValidateData checks the grid against the SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework;
using Artech.Genexus.Common.Properties.VCL;
using Artech.Genexus.Common.Properties.HTMLGrid;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template embeds {InternalName}, so one panel can hold several of these nodes
	// without clashes; with an internal name Clients, the Items id resolves to ClientsItems and
	// XMLItems to XMLItems_Clients. The ids in the first argument are what the generator methods
	// below look up, and the last boolean differs between entries.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.BuiltIn, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.BuiltIn, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("IsInCollection", MethodType_Enum.BuiltIn, MethodVisibilityType_Enum.Private, "'IsInCollection({InternalName})'", false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Add({InternalName})'", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Remove({InternalName})'", true)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedCheckAll_{InternalName}.Click", true)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Private, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Private, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Private, "{InternalName}Item", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Private, "XMLItems_{InternalName}", false)]
	[VariableDef("Items", VariableVisibilityType_Enum.Private, "{InternalName}Items", true)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Private, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Private, "Reload_{InternalName}", false)]
	[ControlDef("AddItem", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "{InternalName}_Add", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "SelectedGrid_{InternalName}", false)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// Must reference an SDT whose root is a collection. GetVariables throws otherwise, and
		// InternalValidateData also requires a root leaf item named after each key or visible grid
		// variable, because the generated code copies fields between the collection item and
		// variables by that same name.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				base.SetPropertyValue("SDT", value);
			}
		}

		// Only the classic layout reads this. When true, GetSelectedGrid wraps the selected grid
		// in a section with class Section_Scroll, and IsVisibleProperty hides it whenever the root
		// form uses the Large generator.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get
			{
				return base.GetPropertyValue<bool>("Scroll");
			}
			set
			{
				base.SetPropertyValue("Scroll", value);
			}
		}

		// Emitted as the section HEIGHT only when Scroll is true and the value is non-empty;
		// MeasureValidResolver validates the text entered.
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Height
		{
			get
			{
				return base.GetPropertyValue<string>("Height");
			}
			set
			{
				base.SetPropertyValue("Height", value);
			}
		}

		// Emitted as the section WIDTH under the same conditions as Height: Scroll must be on and
		// the text non-empty.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get
			{
				return base.GetPropertyValue<string>("Width");
			}
			set
			{
				base.SetPropertyValue("Width", value);
			}
		}

		// Read through GetClassType rather than the generic getter, and passed as text through
		// ToString to BeginGrid or BeginSimpleGrid as the class of the selected-items grid in both
		// layouts.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Grid_WorkWith")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get
			{
				return BaseDesignerNode.GetClassType(this, "Theme");
			}
			set
			{
				base.SetPropertyValue("Theme", value);
			}
		}

		// Its EntityKey text becomes the image source of the Add action in both layouts. Its
		// default comes from the designer settings through GetDefaultValue.
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference AddImage
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("AddImage");
			}
			set
			{
				base.SetPropertyValue("AddImage", value);
			}
		}

		// Mirror of AddImage for the Remove action; its default is the RemoveImage value of the
		// designer settings.
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference RemoveImage
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("RemoveImage");
			}
			set
			{
				base.SetPropertyValue("RemoveImage", value);
			}
		}

		// Turns on three things together: the AllowDrag/AllowDrop grid properties, the body of the
		// SelectedGridDrop event and that event's parameter list. Turning it off makes the drop
		// generator and GetMethodParameters return null.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get
			{
				return base.GetPropertyValue<bool>("AllowDragAndDrop");
			}
			set
			{
				base.SetPropertyValue("AllowDragAndDrop", value);
			}
		}

		// Only GetAbstractWebForm uses this, as the sizes of the outer responsive table, so
		// IsVisibleProperty shows it only for the Large generator.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return base.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				base.SetPropertyValue("ResponsiveSizes", value);
			}
		}

		// Answers visibility from the generator type of the root WebFormNode: the classic-only
		// properties (Scroll, Height, Width) appear when that generator isn't Large, and
		// ResponsiveSizes appears only when it is.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Large);
				case "Height":
				case "Width":
					// Reads Scroll from the property bag being edited, not from this node, so
					// toggling Scroll in the grid hides or shows Height and Width at once,
					// whatever the generator.
					if (!(propertyBag.GetPropertyValue<bool>("Scroll")))
					{
						return (false);
					}
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Large);
				case "ResponsiveSizes":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Large);
			}
			// Any property that carries a visible-resolver attribute but has no case here ends up
			// at this throw, so a new such property needs a case added.
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Returns true for all four handled names and throws for any other, so the false branch of
		// the contract is never used. Images and the drag flag are copied from the panel-wide
		// WebPanelDesignerSettings each time a default is asked for.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AddImage":
					{
						var mainSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = mainSettings.AddImage;
						return (true);
					}
				case "RemoveImage":
					{
						var mainSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = mainSettings.RemoveImage;
						return (true);
					}
				case "AllowDragAndDrop":
					{
						var mainSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = mainSettings.AllowDragAndDrop;
						return (true);
					}
				case "ResponsiveSizes":
					{
						var converter = new Jalnora.Genexus.Common.CustomTypes.ResponsiveSizesConverter();
						// Parses a fixed JSON layout with two scales, sm and lg, each having one
						// row of two cells whose second cell is width 8 with offset 0; only the sm
						// first cell has a width of 50.
						value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
						return (true);
					}
			}
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Allows at most one grid, of any of the three grid kinds, and at most one AttributesNode:
		// once a grid child exists, none of the grid types is offered again.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.GetChildByType<BaseGridNode>() == null)
			{
				yield return (typeof(GridNode));
				yield return (typeof(LayoutGridNode));
				yield return (typeof(FreeStyleGridNode));
			}
			if (this.GetChildByType<AttributesNode>() == null)
				yield return (typeof(AttributesNode));
		}

		// Checks Children.Count rather than grid presence, so a node holding only an
		// AttributesNode offers no grid-creation commands. CommandGenerateDataSDT appears once a
		// grid child exists.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.Children.Count == 0)
			{
				yield return (new CommandAddGridFromTransaction());
				yield return (new CommandAddGridFromDataProvider());
				yield return (new CommandAddGridFromSDT());
			}
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				yield return (new CommandGenerateDataSDT());
			}
		}

		// Builds a new dictionary on every call, so callers may change it; GetSelectedGrid clears
		// and reuses it for column properties. Sorting is always disabled; the drag keys are added
		// only when AllowDragAndDrop is set.
		private System.Collections.Generic.Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			System.Collections.Generic.Dictionary<string, object> properties;
			properties = new System.Collections.Generic.Dictionary<string, object>();
			properties.Add("Sortable", false);
			if (AllowDragAndDrop)
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}
			return (properties);
		}

		// Returns the first BaseGridNode child, or null when there is none. Apart from the form
		// generators and validation, callers dereference it directly, so a grid child is a
		// precondition for generating events and variables.
		private BaseGridNode ChildGridNode
		{
			get
			{
				return (this.GetChildByType<BaseGridNode>());
			}
		}

		// Classic layout: one table row of three cells, holding the source grid, then the Remove
		// and Add images, then the XMLItems variable followed by the selected grid. Without a grid
		// child it throws instead of returning markup.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				System.Text.StringBuilder result;
				result = new System.Text.StringBuilder();
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, string.Empty));
				result.Append("<TR>");
				result.Append("<TD valign=\"top\">");
				result.Append(this.ChildGridNode.GetWebForm(webFormPart));
				result.Append("</TD>");
				result.Append("<TD>");
				System.Collections.Generic.Dictionary<string, object> properties = new System.Collections.Generic.Dictionary<string, object>();
				var webFormDesignerSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The alt attribute is added only for a non-empty tooltip, while the tooltip
				// itself is still passed as the image title argument even when empty.
				if (!string.IsNullOrEmpty(webFormDesignerSettings.RemoveImageTooltip))
				{
					properties.Add("alt", webFormDesignerSettings.RemoveImageTooltip);
				}
				// A new dictionary is created right after the Remove image, so its alt value can't
				// carry over to the Add image below.
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), webFormDesignerSettings.RemoveImageTooltip, properties)); properties = new System.Collections.Generic.Dictionary<string, object>();
				if (!string.IsNullOrEmpty(webFormDesignerSettings.AddImageToolTip))
				{
					properties.Add("alt", webFormDesignerSettings.AddImageToolTip);
				}
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), webFormDesignerSettings.AddImageToolTip, properties));
				result.Append("</TD>");
				result.Append("<TD valign=\"top\">");
				// Places the XMLItems variable on the form so the serialized collection goes back
				// and forth with each request; AppendInitializationCode hides it at runtime.
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				result.Append(GetSelectedGrid(webFormPart));
				result.Append("</TD>");
				result.Append("</TR>");
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
				return (result.ToString());
			}
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds the classic selected grid inside a section: an optional check-all table wrapper,
		// the grid with its selection checkbox column, one read-only column for each key or
		// visible variable, and, when an AttributesNode exists, a nested section holding it.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			System.Text.StringBuilder result;
			WebPanelDesignerSettings settings;
			System.Collections.Generic.Dictionary<string, object> gridProperties, sectionProperties;
			string sectionClass;
			result = new System.Text.StringBuilder();
			gridProperties = GetPropertiesForSelectedGrid();
			sectionProperties = new System.Collections.Generic.Dictionary<string, object>();
			sectionClass = string.Empty;
			// Example: Scroll on, Width "300px" and Height empty give a section with class
			// Section_Scroll and only a WIDTH entry; with Scroll off, the section has no class and
			// no size.
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					sectionProperties.Add("WIDTH", Width);
				}
				if (!string.IsNullOrEmpty(this.Height))
				{
					sectionProperties.Add("HEIGHT", Height);
				}
				sectionClass = "Section_Scroll";
			}
			result.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection(string.Empty, sectionClass, sectionProperties));
			settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// The wrapper table and the checkbox cell are opened only here; the closing block
			// after EndGrid tests the same call, so both must keep the same condition.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			}
			// The selection checkbox column is added first, so it comes before the data columns.
			result.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Uniform, null, null, gridProperties));
			result.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// The grid properties have already been written by BeginGrid, so the same dictionary
			// is reused as the column properties, with only ColReadOnly set.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				// Key columns are included even when they aren't shown: the visible flag passed is
				// ShouldShowInSelectedGrid, so a key-only column stays hidden but present, for the
				// Remove event to compare against.
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
				{
					result.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(var.SelectedVariableName, "Attribute_Grid", var.Description, var.ShouldShowInSelectedGrid(), null, gridProperties));
				}
			}
			result.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			if (this.GetChildByType<AttributesNode>() != null)
			{
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
				result.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}
			// Closes the outer section opened before the check-all block.
			result.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return (result.ToString());
		}

		// Responsive layout of the same three parts: the source grid cell, a nested actions table
		// with Remove on the first row and Add on the second, and a full-width table holding
		// XMLItems and the selected grid. Both grid cells are top-aligned.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				System.Text.StringBuilder result;
				result = new System.Text.StringBuilder();
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				result.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				System.Collections.Generic.Dictionary<string, object> properties = new System.Collections.Generic.Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}
				// Unlike the classic layout, the event name travels in the eventGX property and is
				// always set; alt and title are added only when the tooltip is non-empty.
				properties.Add("eventGX", this.GetEventNameFromId("Remove"));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				properties = new System.Collections.Generic.Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Add"));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), properties));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				// The XMLItems variable sits in its own cell ahead of the selected grid, as in the
				// classic layout.
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				result.Append(GetAbstractSelectedGrid(webFormPart, settings));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				return (result.ToString());
			}
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Responsive form of the selected grid, wrapped in a container table with the optional
		// check-all table inside its single cell. An AttributesNode, if present, goes in a second
		// row inside its own responsive table.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			System.Text.StringBuilder result;
			System.Collections.Generic.Dictionary<string, object> gridProperties, gridVariablesProperties, checkAllProperties, selectionProperties;
			result = new System.Text.StringBuilder();
			gridProperties = GetPropertiesForSelectedGrid();
			result.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			result.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			result.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				checkAllProperties = new System.Collections.Generic.Dictionary<string, object>();
				// Label position None keeps the check-all checkbox from rendering a caption next
				// to it.
				checkAllProperties["labelPosition"] = "None";
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			}
			result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, gridProperties));
			selectionProperties = new System.Collections.Generic.Dictionary<string, object>();
			selectionProperties["ColumnClass"] = "LanviRaGridColumn";
			// The selection column uses class CheckBoxInGrid and the LanviRaGridColumn column
			// class.
			result.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, selectionProperties));
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
				{
					gridVariablesProperties = new System.Collections.Generic.Dictionary<string, object>();
					if (var is VariableNode)
					{
						// A VariableNode starts from its own grid-column properties; the four
						// assignments that follow overwrite those keys, so read-only, no
						// return-on-click, the responsive classes and visibility always come from
						// here.
						gridVariablesProperties = (var as VariableNode).GetPropertiesForGridVariable();
					}
					gridVariablesProperties["ReturnOnClick"] = false;
					gridVariablesProperties["ColReadOnly"] = true;
					// Column classes come from the variable's extra-small, small, medium and large
					// flags and are joined with single spaces.
					gridVariablesProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, var.ShowInExtraSmall, var.ShowInSmall, var.ShowInMedium, var.ShowInLarge).ToArray());
					// Key-only columns get ColVisible false, so their values reach the grid rows
					// for Remove without being shown.
					gridVariablesProperties["ColVisible"] = var.ShouldShowInSelectedGrid();
					result.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(var.SelectedVariableName, "Attribute_Grid", var.Description, null, gridVariablesProperties));
				}
			}
			result.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}
			// Closes the cell and row of the container table opened at the top, before the
			// optional attributes row is added.
			result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			if (this.GetChildByType<AttributesNode>() != null)
			{
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				result.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			}
			result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
			return (result.ToString());
		}

		// Both user hooks get the same body, a single GeneXus comment line, which leaves an empty
		// subroutine for the user to fill; the generated Add, Remove and drop code calls them
		// after changing the collection.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			System.Text.StringBuilder generated;
			generated = new System.Text.StringBuilder();
			generated.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return (generated.ToString());
		}

		// Generates the drop event. It reads the collection from XML, runs IsInCollection, and
		// only when the dropped row is absent creates an item whose fields are copied from
		// variables of the same name. It then writes the XML back, clears the source grid's
		// ItemSelected flag and calls the user Add hook. It returns null when drag and drop is
		// off.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			bool wasSelected;
			System.Text.StringBuilder generated;
			if (AllowDragAndDrop)
			{
				wasSelected = ((this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX());
				generated = new System.Text.StringBuilder();
				// The format arguments are reversed on purpose: {1} is Items and {0} is XMLItems,
				// so with internal name Clients this yields
				// "&ClientsItems.FromXml(&XMLItems_Clients)".
				generated.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				generated.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
				// InCollection is a variable of the root form, not of this node; the
				// IsInCollection subroutine sets it.
				generated.AppendFormat("If not &{0}\r\n", (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection"));
				generated.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				{
					if (var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
					{
						// The right side reads the plain variable named after the grid variable;
						// these are the drop parameters built by GetMethodParameters. For
						// CustomerId this gives "&ClientsItem.CustomerId= &CustomerId".
						generated.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), var.InternalName);
					}
				}
				generated.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				generated.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				generated.AppendLine("EndIf");
				generated.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
				generated.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
				// The child grid appends its remove-item subroutine into this same builder when it
				// uses the newer row selection.
				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
				{
					this.ChildGridNode.GenerateRemoveItemSubroutine(generated);
				}
				// wasSelected holds the root form's HasSmoothUX result; only in that case are both
				// grids explicitly refreshed after the change.
				if (wasSelected)
				{
					generated.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
					generated.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
				}
				return (generated.ToString());
			}
			return (null);
		}

		// Returns an empty body; the generated SelectedGridLoad calls this subroutine once per
		// loaded row, so user code placed in it can fill extra columns.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
		    return String.Empty;
        }
    
		// Generates the selected grid's Load event with two branches. While the Reload flag is
		// false, it just reloads the rows already in the grid. When the flag is true
		// (AppendInitializationCode sets it), it walks the Items collection by 1-based position,
		// copies each item's fields into the selected-grid variables and loads one row per item.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			System.Text.StringBuilder generated;
			generated = new System.Text.StringBuilder();
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// With the new check-all, the header checkbox is reset to False each time the grid
				// loads.
				generated.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
			}
			generated.AppendFormat("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload"));
			generated.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId("GridSelectedItems"));
			generated.Append("\r\n\t\tLoad");
			generated.Append("\r\n\tEndFor");
			generated.Append("\r\nElse");
			generated.AppendFormat("\r\n\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			// Endless loop with a manual exit: the counter is raised first and compared with
			// Count, so with Count 2 rows 1 and 2 load and the exit comes at 3; an empty
			// collection exits on the first pass.
			generated.Append("\r\n\tDo While True");
			generated.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			generated.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
			generated.Append("\r\n\t\t\texit");
			generated.AppendLine("\r\n\t\tEndIf");
			// With the new check-all, each rebuilt row starts unchecked.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				generated.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
				{
					// Fills SelectedVariableName, not the source grid variable, with the item's
					// field of the same name; for example "&SelectedCustomerId =
					// &ClientsItems.Item(&SelectedGridLoadCount_Clients).CustomerId" if that is
					// the selected name.
					generated.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", var.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), var.InternalName);
				}
			}
			generated.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			generated.Append("\r\n\t\tLoad");
			generated.AppendLine("\r\n\tEndDo");
			generated.Append("\r\nEndIf");
			return (generated.ToString());
		}

		// Generates a subroutine that sets the root InCollection to False and then to True on the
		// first item whose key fields all equal the current key variables, leaving the loop there.
		// Two keys A and B give the condition "&A = &ClientsItem.A And &B = &ClientsItem.B".
		// InternalValidateData reports an error when no key variable exists.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			System.Text.StringBuilder generated;
			List<string> lista;
			generated = new System.Text.StringBuilder();
			generated.AppendFormat("&{0} = False\r\n", (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection"));
			generated.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			generated.Append("\tIf ");
			lista = new List<string>();
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey())
				{
					// Compares with GetEffectiveVariableName, the values of the source grid's
					// current row, while Remove compares with SelectedVariableName, the selected
					// grid's row values.
					lista.Add(string.Format("&{0} = &{1}.{2}", var.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), var.InternalName));
				}
			}
			generated.AppendLine(string.Join(" And ", lista.ToArray()));
			generated.AppendFormat("\t\t&{0} = True\r\n", (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection"));
			generated.AppendLine("\t\texit");
			generated.Append("\tEndIf\r\n");
			generated.Append("EndFor\r\n");
			return generated.ToString();
		}

		// Generates the Remove event: for each checked row of the selected grid, it finds the
		// matching collection item by its key fields and removes it by position. Afterwards it
		// clears the checkbox variable, writes the XML back and calls the user Remove hook.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool importSelected;
			System.Text.StringBuilder generated;
			List<string> lista;
			importSelected = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			generated = new System.Text.StringBuilder();
			generated.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			generated.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			generated.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// LoadCount doubles as the found position here: 0 means not found, because the
			// generated For loop exits as soon as it sets a 1-based index.
			generated.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			generated.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			generated.Append("\r\n\t\t\tIf ");
			lista = new List<string>();
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey())
				{
					lista.Add(string.Format("&{0} = &{1}.{2}", var.SelectedVariableName, this.GetVariableNameFromId("Item"), var.InternalName));
				}
			}
			generated.Append(string.Join(" And ", lista.ToArray()));
			generated.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			generated.Append("\r\n\t\t\t\texit");
			generated.Append("\r\n\t\t\tEndIf");
			generated.Append("\r\n\t\tEndFor");
			// Removal happens only when a match was found, so a row with no matching item leaves
			// the collection untouched.
			generated.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			generated.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			generated.Append("\r\n\t\tEndIf");
			generated.Append("\r\n\tEndIf");
			generated.Append("\r\nEndFor");
			// The checkbox variable is cleared after the loop, and the collection is serialized
			// before the user hook runs.
			generated.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			generated.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			generated.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));
			// importSelected holds HasSmoothUX of the root form, and just as in Add both grids are
			// refreshed only in that mode.
			if (importSelected)
			{
				generated.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				generated.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return (generated.ToString());
		}

		// Generates the Add event: the XML is read into Items, then the child grid's multirow
		// iterator (ResetMultirowIterator, GetNextMultirowItem, MultiRowHasNext) walks the
		// selected source rows, appending one new item per row. Unlike the drop code, this loop
		// does not call IsInCollection.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool wasSelected;
			System.Text.StringBuilder generated;
			WebPanelDesignerSettings webformSettings;
			wasSelected = ((this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX());
			generated = new System.Text.StringBuilder();
			generated.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				webformSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// Scope code from the AddActionRowSelectionScope setting goes before the loop, and
				// AppendMainClearSelectedItems after it uses the same scope, so the two bracket
				// the iteration.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(generated, ChildGridNode, webformSettings.AddActionRowSelectionScope);
				generated.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				generated.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				generated.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				generated.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				{
					// In this branch, a field is copied only if the variable also has a
					// row-selection variable, and it is read from GridRowSelectionVariableName
					// instead of the grid column.
					if ((var.ShouldShowInSelectedGrid() || var.IsSelectedKey()) && var.GenerateRowSelectionVariable)
					{
						generated.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + var.InternalName + " = &" + var.GridRowSelectionVariableName);
					}
				}
				generated.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				generated.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				generated.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(generated, ChildGridNode, webformSettings.AddActionRowSelectionScope);
			}
			else
			{
				generated.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				generated.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				generated.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				generated.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				{
					if (var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
					{
						// The older selection path reads each field from the variable's effective
						// name and, after the loop, clears the source grid's ItemSelected flag
						// instead of calling a clear helper.
						generated.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), var.InternalName, var.GetEffectiveVariableName());
					}
				}
				generated.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				generated.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				generated.Append("EndDo\r\n");
				generated.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}
			// The XML is written before the user Add hook and again after it, so any change the
			// hook makes to Items is also kept in XMLItems.
			generated.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			generated.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			generated.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			if (wasSelected)
			{
				generated.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				generated.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return (generated.ToString());
		}

		// With the new check-all, generates the header-checkbox click: each row of the selected
		// grid whose checkbox differs from the header takes the header value. It returns null when
		// the child grid uses the older check-all.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			System.Text.StringBuilder generated;
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				generated = new System.Text.StringBuilder();
				generated.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				generated.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				generated.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
				generated.AppendLine("EndIf");
				generated.AppendLine("EndFor");
				return (generated.ToString());
			}
			return (null);
		}

		// Generates the row-checkbox click, which recomputes the header: it starts True and turns
		// False if any row is unchecked. For example, three rows with one unchecked leave it
		// False.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			System.Text.StringBuilder generated;
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				generated = new System.Text.StringBuilder();
				generated.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = True");
				generated.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				generated.AppendLine("If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				generated.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
				generated.AppendLine("EndIf");
				generated.AppendLine("EndFor");
				return (generated.ToString());
			}
			return (null);
		}

		// Only SelectedGridDrop gets parameters, and only while drag and drop is on. The list is
		// the key and visible grid variables in grid order, as "&A, &B", which is the same filter
		// the drop body uses, so those names are the variables it reads.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!(AllowDragAndDrop))
			{
				return null;
			}
			if (method.InternalId == "SelectedGridDrop")
			{
				return (string.Join(", ", System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(this.ChildGridNode.GridVariables, (v) => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()), (v) => "&" + v.InternalName)));
			}
			return (null);
		}

		// Returns false for every method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return (false);
		}

		// Emits the panel's start-up lines for this node: the older check-all header (when it
		// applies), reading Items from XMLItems, setting Reload True so the first selected-grid
		// load builds rows from the collection, and hiding the XML variable.
		internal void AppendInitializationCode(System.Text.StringBuilder sb)
		{
			AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Only when the child grid doesn't use the new check-all: title format 1 is set, and the
		// column title becomes an HTML checkbox whose click calls checkallgrid with the quoted
		// selection variable name and an empty class attribute.
		public void AppendSelectedGridCheckallCode(System.Text.StringBuilder sb)
		{
			if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		// Yields nothing when varParts is null, and throws when the SDT is missing or its root
		// isn't a collection. Otherwise it yields six variables plus SelectedCheckAll when the new
		// check-all is used. The second argument of each FormVariable matches a VariableDef id on
		// the class.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			Jalnora.Genexus.Common.Objects.SDT defaultsdt;
			Jalnora.Genexus.Common.Variable defvariable;
			if (varParts == null)
			{
				yield break;
			}
			defaultsdt = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (defaultsdt == null || !defaultsdt.SDTStructure.Root.IsCollection)
			{
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);
			}
			defvariable = new Jalnora.Genexus.Common.Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(defvariable, defaultsdt);
			yield return (new FormVariable(defvariable, "Items"));
			defvariable = new Jalnora.Genexus.Common.Variable(varParts);
			// The item variable is typed on the SDT level named by appending "Item" to the SDT
			// name, so an SDT Clients uses the level ClientsItem.
			CommonHelpers.DefineVariableOnSDTLevel(defvariable, defaultsdt, (defaultsdt.Name + "Item"));
			yield return (new FormVariable(defvariable, "Item"));
			defvariable = new Jalnora.Genexus.Common.Variable(varParts);
			defvariable.Type = eDBType.LONGVARCHAR;
			yield return (new FormVariable(defvariable, "XMLItems"));
			defvariable = new Jalnora.Genexus.Common.Variable(varParts);
			defvariable.Type = eDBType.BOOLEAN;
			yield return (new FormVariable(defvariable, "SelectedGrid_Reload"));
			defvariable = new Jalnora.Genexus.Common.Variable(varParts);
			defvariable.Type = eDBType.BOOLEAN;
			yield return (new FormVariable(defvariable, "SelectedGrid_MultiRowItemSelected"));
			defvariable = new Jalnora.Genexus.Common.Variable(varParts);
			defvariable.Type = eDBType.NUMERIC;
			yield return (new FormVariable(defvariable, "SelectedGrid_LoadCount"));
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				defvariable = new Jalnora.Genexus.Common.Variable(varParts);
				defvariable.Type = eDBType.BOOLEAN;
				yield return (new FormVariable(defvariable, "SelectedCheckAll"));
			}
		}

		// Returns false at once when no grid child exists. Otherwise it records errors for a
		// non-collection SDT root, a grid with no key variable and a grid with no visible
		// variable, and then stops at the first key or visible variable that has no matching SDT
		// item.
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool result = true;
			if (this.ChildGridNode == null)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
				return false;
			}
			Jalnora.Genexus.Common.Objects.SDT sDT = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (!sDT.SDTStructure.Root.IsCollection)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				result = false;
			}
			bool hasKey = false;
			bool hasVisible = false;
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				// The flags are accumulated with |= over all variables, so one key and one visible
				// variable anywhere in the grid are enough.
				hasKey |= var.IsSelectedKey();
				hasVisible |= var.ShouldShowInSelectedGrid();
			}
			if (!hasKey)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this.ChildGridNode)));
				result = false;
			}
			if (!hasVisible)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this.ChildGridNode)));
				result = false;
			}
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
				{
					string varName = var.InternalName;
					bool found = false;
					// Only the root's own items are searched, and the name comparison is exact and
					// case-sensitive, so CustomerId doesn't match customerid or an item at a
					// nested level.
					foreach (Jalnora.Common.Helpers.Structure.IStructureItem item in sDT.SDTStructure.Root.Items)
					{
						if (item.IsLeafItem && item is SDTItem && string.Equals((item as SDTItem).Name, varName))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, varName), Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
						return false;
					}
				}
			}
			return result;
		}

		// One row of three cell labels, matching the cell order of both layouts: source grid,
		// action buttons, selected grid.
		public string[][] GetRowsCells()
		{
			return (new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } });
		}

		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return (19930);
		}
	}
}
