/*
 * Defines a designer node for a multiple-selection pattern: a source grid child, Remove and Add
 * image buttons, and a second grid that lists the chosen items. The chosen items live in an SDT
 * collection variable, Items, which is serialized as XML text in the XMLItems form variable. Each
 * generated event (Add, Remove, Drop) first rebuilds Items from XMLItems, changes it, and then
 * writes it back with ToXml. Markup comes in two layouts: table-based from GetWebForm and
 * responsive from GetAbstractWebForm. Event bodies are produced as text by the methods tagged with
 * BaseDesignerNodeMethodImplementer. AppendInitializationCode sets the reload flag that makes the
 * selected grid's Load rebuild its rows from Items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The string ids in these definitions ("Items", "XMLItems", "GridSelectedItems", "Add",
	// "Remove" and so on) are the keys that the code below passes to GetVariableNameFromId,
	// GetControlNameFromId and GetEventNameFromId. Renaming an id here means changing every lookup
	// that uses it.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered=false)]
	[ControlDef("RemoveItem", ControlType_Enum.Event, ControlVisibilityType_Enum.Internal, "{InternalName}_Add", true)]
	[ControlDef("AddItem", ControlType_Enum.Event, ControlVisibilityType_Enum.Internal, "{InternalName}_Remove", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Internal, @"XMLItems_{InternalName}", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Internal, @"{InternalName}Item", true)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Hidden, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Hidden, "'U_AddMultipleSelection({InternalName})'", false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"'Remove({InternalName})'", true)]

	//Selected grid full definition
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Internal, @"SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Internal, @"SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Internal, @"SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Internal, @"MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Internal, @"MainMultipleSelectionResponsiveTable_{InternalName}", true)]

	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.Internal, @"TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Event, ControlVisibilityType_Enum.Internal, @"SelectedGrid_{InternalName}", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"SelectedGrid_{InternalName}.Drop", true)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Internal, @"SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, @"&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Internal, @"Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Internal, @"SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Internal, @"SelectedCheckAll_{InternalName}", false)]

	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Hidden, @"'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("IsInCollection", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Internal, @"'IsInCollection({InternalName})'", false)]
	[VariableDef("Items", VariableVisibilityType_Enum.Internal, @"{InternalName}Items", true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// The referenced SDT must exist. GetVariables and InternalValidateData both need its root
		// to be a collection. Every grid variable that is a selected key or is shown in the
		// selected grid needs a root leaf item with the same name, because the generated code
		// reads and writes Item.<InternalName>.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		// Scroll is used only by the table-based layout in GetSelectedGrid. IsVisibleProperty
		// hides it when the form's generator is Abstract.
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")] 
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { this.SetPropertyValue("Scroll", value); }
		}

		// Height is applied as the HEIGHT attribute of the scrolling section only when Scroll is
		// on and the value is not empty. It is shown only under the same conditions.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[System.ComponentModel.DefaultValue("")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		// Width works like Height. It becomes the WIDTH attribute of the section only when Scroll
		// is true and the text is not empty.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[System.ComponentModel.Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[System.ComponentModel.DefaultValue("")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		// Both layouts take the text form of Theme as the class of the selected-items grid. In the
		// classic layout this is the BeginGrid class; in the responsive layout it is the
		// BeginSimpleGrid class.
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Selected Grid Class")]
		[System.ComponentModel.DefaultValue("Grid_WorkWith")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		// GetDefaultValue fills the default from the designer settings. Both layouts use the
		// EntityKey of this reference as the image source for the Remove button.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))] 
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { this.SetPropertyValue("AddImage", value); }
		}

		// Like AddImage, the default comes from the designer settings. Its EntityKey is the source
		// of the Add button image in both layouts.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))] 
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { this.SetPropertyValue("RemoveImage", value); }
		}

		// When this is true, the selected grid gets AllowDrag and AllowDrop. The drop event also
		// gets a body (GenerateSelectedGridDropMethod) and a parameter list (GetMethodParameters).
		// When it is false, both of those return null.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { this.SetPropertyValue("AllowDragAndDrop", value); }
		}

		// These sizes apply only to the outer responsive table of GetAbstractWebForm. For that
		// reason the property is visible only when the form's generator is Abstract. Its default
		// comes from GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		// Each case reads the WebFormGenerator of the root WebFormNode. Scroll and ResponsiveSizes
		// are mutually exclusive: the first is for non-abstract generators, the second for
		// Abstract. Width and Height also need the bag's Scroll to be true. Any other property
		// name throws, so a new property that declares a visible resolver needs a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
				case "ResponsiveSizes":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
				case "Width":
				case "Height":
					return propertyBag.GetPropertyValue<bool> ("Scroll") && (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
			}

			throw new WebPanelDesignerException (string.Format (LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Defaults come from the WebPanelDesignerSettings of the owning FormDesignerPart.
		// ResponsiveSizes is the exception: it is parsed from a fixed JSON layout. The method
		// returns true whenever it does not throw. An unlisted property name throws instead of
		// returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "AddImage":
					value = settings.AddImage;
					break;
				case "RemoveImage":
					value = settings.RemoveImage;
					break;
				case "AllowDragAndDrop":
					value = settings.AllowDragAndDrop;
					break;
				case "ResponsiveSizes":
					var converter = new ResponsiveSizesConverter();
					// The converter parses the JSON into a ResponsiveSizes value. The JSON has one
					// entry for the "sm" scale and one for "lg", and each entry describes a single
					// row of two cells.
					value = converter.ConvertFrom(@"[{""scale"":""sm"",""rows"":[[{""width"":50},{""width"":8,""offset"":0}]]},{""scale"":""lg"",""rows"":[[{},{""width"":8,""offset"":0}]]}]");
					break;
				default:
					throw new WebPanelDesignerException (string.Format (LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}

		// The grid types are offered only while no BaseGridNode child exists, and AttributesNode
		// only while none exists. Through this path the node therefore holds at most one grid and
		// one attributes node. Every lookup below relies on that when it uses GetChildByType.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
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

		// The three add-grid commands appear only while the node has no children at all, so an
		// existing AttributesNode also hides them. CommandGenerateDataSDT is offered once a grid
		// child exists.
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
		/***************Full definition**************/
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			// A new dictionary is built on each call, because GetSelectedGrid clears it after
			// BeginGrid and reuses it for column properties. Sortable is always false. The drag
			// and drop keys are added only when AllowDragAndDrop is set.
			var properties = new Dictionary<string, object>();
			properties.Add("Sortable", false);

			if (this.AllowDragAndDrop)
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}

			return properties;
		}

		/**********************************************/
		/****************HELPER Properties*************/
		private BaseGridNode ChildGridNode
		{
			get
			{
				// Finds the grid child by type, in any position. GetSupportChildsTypes allows one
				// grid plus one attributes node, and the add-grid commands are offered only while
				// there are no children.
				return this.GetChildByType<BaseGridNode>();
			}
		}

		// Lays out one table row of three cells: the source grid, the Remove and Add buttons, and
		// the selected grid with its XML variable. This matches the three labels from
		// GetRowsCells. With no grid child, it throws instead of returning partial markup.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));

				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(this.ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");

				sb.Append("<TD>");
				var props = new Dictionary<string, object>();
				var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				// The alt property is added only for a non-empty tooltip. The tooltip text is also
				// passed directly as an argument of WebForm.Image.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					props.Add("alt", settings.RemoveImageTooltip);
				}
				// The button control is named "<InternalName>_Remove". Its event comes from the
				// "Remove" MethodDef, so a click runs the body from GenerateRemoveMethod.
				sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, props));

				props = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					props.Add("alt", settings.AddImageToolTip);
				}
				sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, props));
				sb.Append("</TD>");

				sb.Append("<TD valign=\"top\">");
				// XMLItems sits on the form next to the selected grid and carries the serialized
				// Items between events. AppendInitializationCode hides it at run time.
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(this.GetSelectedGrid(webFormPart));
				sb.Append("</TD>");

				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
				return sb.ToString();
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds the selected-items grid for the classic layout inside a section. When Scroll is
		// on, the section gets the Section_Scroll class plus the optional WIDTH and HEIGHT
		// attributes. For example, Scroll=true, Width="300px" and Height="" gives a section with
		// only WIDTH="300px".
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			var gridProperties = GetPropertiesForSelectedGrid();
			var sectionAttributes = new Dictionary<string, object>();
			string sectionClass = string.Empty;

			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					sectionAttributes.Add("WIDTH", this.Width);
				}
				if (!string.IsNullOrEmpty(this.Height))
				{
					sectionAttributes.Add("HEIGHT", this.Height);
				}
				sectionClass = "Section_Scroll";
			}

			sb.Append(WebForm.BeginSection("", sectionClass, sectionAttributes));

			var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			// With the new check-all, the grid is wrapped in a one-row table whose first cell
			// holds the SelectedCheckAll variable. Otherwise no wrapper is emitted, and
			// AppendSelectedGridCheckallCode puts a checkbox in the column title instead. The
			// closing tags at the matching check below must stay paired with this opening.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}

			// The BeginGrid properties (Sortable, plus AllowDrag and AllowDrop) are consumed here.
			// The dictionary is then emptied and reused to mark each later column ColReadOnly.
			sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Uniform, null, null, gridProperties));
			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);
			// Only variables that are selected keys or shown in the selected grid become columns.
			// The filter is the same one used by Add, Drop, Load and validation. Key variables
			// that are not shown are still emitted, with ShouldShowInSelectedGrid passed as the
			// flag argument, because Remove matches rows by their selected-variable values.
			foreach(IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (!gridVariable.IsSelectedKey() && !gridVariable.ShouldShowInSelectedGrid())
				{
					continue;
				}
				sb.Append(WebForm.GridVariable(gridVariable.SelectedVariableName, "Attribute_Grid", gridVariable.Description, gridVariable.ShouldShowInSelectedGrid(), null, gridProperties));
			}
			sb.Append(WebForm.EndGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}

			// An optional AttributesNode child is rendered in its own section, inside the outer
			// section and after the grid.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}

			// Closes the section opened at the start of this method. The wrapper table, when
			// present, was already closed above.
			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}

		/***********************ARB***********************/
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// This is the responsive form of GetWebForm, with the same three parts. The outer
			// responsive table uses ResponsiveSizes and holds the source grid cell, a cell with a
			// nested table for the buttons, and the selected-items cell. It also throws when no
			// grid child exists.
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				var sb = new StringBuilder();

				var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));

				sb.Append(WebLayoutHelper.BeginTableRow());

				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());

				sb.Append(WebLayoutHelper.BeginTableCell());

				// The buttons are stacked in a two-row responsive table, with Remove first and Add
				// second. Each button is its own row and cell.
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				var props = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					props.Add("alt", settings.RemoveImageTooltip);
					props.Add("title", settings.RemoveImageTooltip);
				}
				// In this layout the click event travels in the eventGX property instead of as an
				// Image argument. When a tooltip is set, it is copied to both alt and title.
				props.Add("eventGX", this.GetEventNameFromId("Remove"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), props));

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				props = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					props.Add("alt", settings.AddImageToolTip);
					props.Add("title", settings.AddImageToolTip);
				}
				props.Add("eventGX", this.GetEventNameFromId("Add"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), props));

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());

				sb.Append(WebLayoutHelper.EndTableCell());

				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

				// The selected side is a full-width table of two cells. The hidden XMLItems
				// variable comes first, and the grid built by GetAbstractSelectedGrid comes
				// second.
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
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds the responsive selected grid inside a container responsive table. The first row
		// holds the grid, optionally wrapped with the check-all cell. An optional second row holds
		// the AttributesNode form. The columns use the same selected-key or shown filter as the
		// classic layout, but each column gets its own property dictionary.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			var sb = new StringBuilder();
			var gridProperties = GetPropertiesForSelectedGrid();

			sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				var checkAllProperties = new Dictionary<string, object>();
				checkAllProperties["labelPosition"] = "None";
				// labelPosition "None" keeps the check-all checkbox without a caption next to the
				// grid.
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			// Unlike the classic layout, gridProperties is not cleared after this call. Each
			// column below builds a fresh dictionary instead.
			sb.Append(WebLayout.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, gridProperties));

			var selectionProperties = new Dictionary<string, object>();
			selectionProperties["ColumnClass"] = "LanviRaGridColumn";
			// The row checkbox column comes first, because Remove and the check-all events read
			// SelectedGrid_MultiRowItemSelected line by line.
			sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, selectionProperties));

			foreach (IGridVariableNode row in this.ChildGridNode.GridVariables)
			{
				if (!row.IsSelectedKey() && !row.ShouldShowInSelectedGrid())
				{
					continue;
				}
				var rowProperties = new Dictionary<string, object>();
				// A VariableNode starts from its own grid-variable properties. Any other
				// IGridVariableNode starts empty. In both cases the four keys set next overwrite
				// any values with the same names.
				if (row is VariableNode)
				{
					rowProperties = (row as VariableNode).GetPropertiesForGridVariable();
				}
				rowProperties["ReturnOnClick"] = false;
				rowProperties["ColReadOnly"] = true;
				// The responsive class list comes from the row's ShowIn* flags and is joined with
				// single spaces into one ColumnClass value. ColVisible copies the row's Visible
				// setting, so key-only columns can exist but stay hidden.
				rowProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, row.ShowInExtraSmall, row.ShowInSmall, row.ShowInMedium, row.ShowInLarge).ToArray());
				rowProperties["ColVisible"] = row.Visible;
				sb.Append(WebLayout.SimpleGridVariable(row.SelectedVariableName, "Attribute_Grid", row.Description, null, rowProperties));
			}

			sb.Append(WebLayout.EndSimpleGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			// Closes the cell and row opened right after the container table began, whether or not
			// the check-all wrapper was emitted.
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// The attributes form gets a second row in the container, with its own nested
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
		/**************Full definition*******************/

		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		static public string GenerateSelectionEventMethods()
		{
			// Serves both the remove and add user hooks. The body is only a guidance comment, and
			// Remove, Add and Drop each call the matching hook with Do after their changes to
			// Items.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		/***********************ARB***********************/
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			// Returns null when drag and drop is off, so no drop body is generated.
			// generateNewRowSelection is true only when the root is a WebFormNode that reports
			// HasSmoothUX. In that case both grids are refreshed at the end.
			if (AllowDragAndDrop)
			{
				bool generateNewRowSelection = this.FormDesignerPart.RootElement is WebFormNode ? (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX() : false;

				StringBuilder sb = new StringBuilder();

				// Loads Items, runs IsInCollection to set the root's InCollection flag, and
				// appends the dropped row only when it is absent. The right-hand side variables
				// are named by InternalName, which are the same names GetMethodParameters emits as
				// drop parameters. For example, if key CustomerId is already in Items, nothing is
				// added, but the hook still runs.
				sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
				sb.AppendFormat("If not &{0}\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));

				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (var gridVariable in ChildGridNode.GridVariables)
				{
					if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
					{
						sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), gridVariable.InternalName);
					}
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

				sb.AppendLine("EndIf");

				// Clears the source grid's ItemSelected and then calls the user add hook. This
				// runs whether or not an item was appended.
				sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));

				// With the new row selection, the source grid appends its own remove-item
				// subroutine to this body.
				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
				{
					this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
				}

				if (generateNewRowSelection)
				{
					sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
					sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
				}

				return sb.ToString();
			}
			return null;
		}

		// LoadOtherColumns is an abstract user hook. It is generated with an empty body, and
		// GenerateSelectedGridLoad calls it for every row it loads.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		static public string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Two branches on the reload flag. When it is false, the lines already in the selected
		// grid are loaded again. When it is true, Items is walked by a 1-based index: LoadCount
		// runs 1, 2, ... and the loop exits once it exceeds Items.Count. For example, with two
		// items, rows 1 and 2 load and the loop exits at 3. Each selected variable is copied from
		// Items.Item(index) before the user hook and Load run.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("SelectedCheckAll"), " = False"));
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
				// With the new check-all, each rebuilt row starts unchecked before its values are
				// copied in.
				sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = False"));
			}

			foreach (var gridVariable in ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}",
						gridVariable.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), gridVariable.InternalName);
				}
			}

			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));

			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			// Sets the root's InCollection flag to True on the first Item whose key fields all
			// equal the current values. Comparisons use each key's effective variable name, joined
			// with And. For keys A and B, the condition reads "&A = &Item.A And &B = &Item.B".
			// Only key variables take part, and validation requires at least one.
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("&{0} = False\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\tIf ");

			List<string> comparisons = new List<string>();

			foreach (var gridVariable in ChildGridNode.GridVariables)
			{
				if (!gridVariable.IsSelectedKey())
				{
					continue;
				}
				comparisons.Add(string.Format("&{0} = &{1}.{2}", gridVariable.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), gridVariable.InternalName));
			}
			sb.AppendLine(string.Join(" And ", comparisons.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			// Walks the selected grid and handles each checked line. The key comparison uses
			// SelectedVariableName, the selected grid's copies, not the source grid variables.
			// LoadCount is reused to hold the IndexOf result of the matching Item. A value of 0
			// means no match, so Remove runs only for a found, 1-based index.
			bool generateNewRowSelection = this.FormDesignerPart.RootElement is WebFormNode ? (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX() : false;

			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));

			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));

			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");

			List<string> comparisons = new List<string>();

			foreach (var gridVariable in ChildGridNode.GridVariables)
			{
				if (!gridVariable.IsSelectedKey())
				{
					continue;
				}
				comparisons.Add(string.Format("&{0} = &{1}.{2}", gridVariable.SelectedVariableName, this.GetVariableNameFromId("Item"), gridVariable.InternalName));
			}
			sb.Append(string.Join(" And ", comparisons.ToArray()));

			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			sb.Append("\r\n\t\t\t\texit");
			sb.Append("\r\n\t\t\tEndIf");
			sb.Append("\r\n\t\tEndFor");

			sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\t\tEndIf");

			sb.Append("\r\n\tEndIf");

			sb.Append("\r\nEndFor");

			// After the loop, the checkbox variable is reset and Items is serialized back into
			// XMLItems before the user remove hook runs. Code in that hook therefore sees the
			// updated XML.
			sb.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));

			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

			sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));

			if (generateNewRowSelection)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			// Both branches walk the source grid's chosen rows through its ResetMultirowIterator,
			// GetNextMultirowItem and MultiRowHasNext members. Each row becomes a new Item
			// appended to Items. The branches differ in where the values come from and in how the
			// selection is cleared afterwards.
			bool generateNewRowSelection = this.FormDesignerPart.RootElement is WebFormNode ? (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX() : false;

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			// With the new row selection, the scope code comes from the AddActionRowSelectionScope
			// setting. Only variables with GenerateRowSelectionVariable are copied, and their
			// values are read from GridRowSelectionVariableName. The selection is cleared through
			// AppendMainClearSelectedItems.
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine(string.Concat("Do ", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
				sb.AppendLine(string.Concat("Do ", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine(string.Concat("Do While &", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"), " = True"));
				sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Item"), " = new()"));
				foreach (var gridVariable in ChildGridNode.GridVariables)
				{
					if ((gridVariable.ShouldShowInSelectedGrid() || gridVariable.IsSelectedKey()) && gridVariable.GenerateRowSelectionVariable)
					{
						sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Item"), ".", gridVariable.InternalName, " = &", gridVariable.GridRowSelectionVariableName));
					}
				}
				sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Items"), ".Add(&", this.GetVariableNameFromId("Item"), ")"));
				sb.AppendLine(string.Concat("Do ", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Without the new row selection, each Item field is copied from the effective
				// variable name of its grid variable. ItemSelected is then reset directly.
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (var gridVariable in ChildGridNode.GridVariables)
				{
					if (gridVariable.ShouldShowInSelectedGrid() || gridVariable.IsSelectedKey())
					{
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), gridVariable.InternalName, gridVariable.GetEffectiveVariableName());
					}
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.Append("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

			// Items is serialized before the user add hook runs, so the hook sees the new XML. It
			// is serialized again after the hook, so any changes the hook makes to Items are kept
			// as well.
			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));

			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

			if (generateNewRowSelection)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			// Returns null unless the new check-all is in use. The generated body copies
			// SelectedCheckAll into every line's row checkbox, and writes only where the two
			// values differ.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(string.Concat("For Each Line in ", this.GetControlNameFromId("GridSelectedItems")));
				sb.AppendLine(string.Concat("If &", this.GetVariableNameFromId("SelectedCheckAll"), " <> &", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = &", this.GetVariableNameFromId("SelectedCheckAll"), " "));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			// Recomputes SelectedCheckAll as the logical AND of all row checkboxes. It starts at
			// True and drops to False on any unchecked line. With three rows and one unchecked,
			// the result is False. An empty grid leaves it True. Returns null without the new
			// check-all.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("SelectedCheckAll"), " = True"));
				sb.AppendLine(string.Concat("For Each Line in ", this.GetControlNameFromId("GridSelectedItems")));
				sb.AppendLine(string.Concat("If not &", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("SelectedCheckAll"), " = False"));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}
		/****************/
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// The drop event parameters are the source variables that are selected keys or shown
			// in the selected grid. The generated drop body assigns from variables with those
			// internal names, so the two lists must stay in step.
			if (!AllowDragAndDrop) return null;

			// The parameters follow the order of GridVariables. For example, key CustomerId and
			// shown Name give "&CustomerId, &Name". Other methods get null.
			if (method.InternalId == "SelectedGridDrop")
			{
				return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey() || v.ShouldShowInSelectedGrid())
					.Select(v => string.Concat("&", v.InternalName)));
			}

			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Returns false for every method, whatever its id.
			return false;
		}

		internal void AppendInitializationCode(StringBuilder sb)
		{
			// The order is fixed. First the check-all title code runs. Then Items is loaded from
			// XMLItems, and the reload flag is set to True so that the selected grid's Load takes
			// the rebuild branch. Finally XMLItems is hidden.
			this.AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Items"), ".FromXml(&", this.GetVariableNameFromId("XMLItems"), ")"));
			sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("SelectedGrid_Reload"), " = True"));
			sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("XMLItems"), ".Visible = False"));
		}

		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			// Used only without the new check-all. It sets TitleFormat to 1 and puts an HTML
			// checkbox in the column title, calling checkallgrid with the variable's name. Format
			// argument {0} is that name, and {1} is an empty class.
			if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", 
					this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), 
					string.Empty);
			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// A null VariablesPart yields nothing. Otherwise a missing SDT or one whose root is
			// not a collection throws. Items is typed on the SDT itself, and Item is typed on the
			// level named <SDT name>Item. SelectedCheckAll is declared only when the grid uses the
			// new check-all, which matches the layouts that place it.
			if (varParts == null)
			{
				yield break;
			}

			SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;

			if ((sdt == null) ||
				(!sdt.SDTStructure.Root.IsCollection))
			{
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);
			}

			Variable variable = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(variable, sdt);
			yield return new FormVariable(variable, "Items");

			variable = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdt.Name + "Item");
			yield return new FormVariable(variable, "Item");

			yield return new FormVariable(new Variable(varParts) { Type = eDBType.LONGVARCHAR }, "XMLItems");

			yield return new FormVariable(new Variable(varParts) { Type = eDBType.Boolean }, "SelectedGrid_Reload");

			yield return new FormVariable(new Variable(varParts) { Type = eDBType.Boolean }, "SelectedGrid_MultiRowItemSelected");

			yield return new FormVariable(new Variable(varParts) { Type = eDBType.INT }, "SelectedGrid_LoadCount");

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				yield return new FormVariable(new Variable(varParts) { Type = eDBType.Boolean }, "SelectedCheckAll");
			}
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Stops at the first problem only when the grid child is missing. A root that is not a
			// collection, a missing key and a missing shown variable each add an error and leave
			// valid false, but checking goes on. The SDT name check returns false at the first
			// unmatched variable, so at most one such error appears.
			bool valid = true;

			if (ChildGridNode == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				valid = false;
				return valid;
			}

			SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				valid = false;
			}

			bool hasKey = false;
			bool hasVisibleVariable = false;
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				hasKey |= variable.IsSelectedKey();
				hasVisibleVariable |= variable.ShouldShowInSelectedGrid();
			}

			if (!hasKey)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				valid = false;
			}
			if (!hasVisibleVariable)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				valid = false;
			}

			// Each selected-key or shown variable must match, by exact case-sensitive name, a leaf
			// SDTItem directly under the SDT root. Nested items are not searched. For example, a
			// grid variable CustomerName needs a root leaf named CustomerName.
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					string variableName = variable.InternalName;
					bool sdtHasGridVariable = false;
					foreach (IStructureItem structItem in sdt.SDTStructure.Root.Items)
					{
						if (!structItem.IsLeafItem || !(structItem is SDTItem))
							continue;

						if (string.Equals((structItem as SDTItem).Name, variableName))
						{
							sdtHasGridVariable = true;
							break;
						}
					}
					if (!sdtHasGridVariable)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				}
			}
			return valid;
		}

		public string[][] GetRowsCells()
		{
			// One row of three labels, matching the three cells that GetWebForm and
			// GetAbstractWebForm lay out: source grid, buttons and selected grid.
			return new string[][] { new string [] {"Original Grid", "Selector Buttons", "Selected Grid"} };
		}

        public override int GetHelpPageId()
        {
            return 19930;
        }
    }
}
