/*
 * Describes a designer node that pairs a source grid with a second grid of chosen rows, and
 * generates both the form markup and the event code that moves rows between them. The chosen rows
 * live in a collection SDT variable that is serialized into an XML text variable, so each
 * generated Add, Remove and Drop event first rebuilds the collection with FromXml, changes it,
 * then writes it back with ToXml. The generated Load code refills the selected grid from that
 * collection when the reload flag is set, and the initialization code sets that flag. Every column
 * list comes from the child grid's variables that are keys or are marked to show in the selected
 * grid, which keeps the form, the load code, the copy code and the validation in step. Two layouts
 * are produced: a plain table by GetWebForm and a responsive one by GetAbstractWebForm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers;
using System.Linq;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.HTMLSFL;
using System.Text;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, VariableDef and ControlDef declares a member this node adds to the panel,
	// with {InternalName} in the template standing for the node's internal name. For a node named
	// Orders, XMLItems becomes XMLItems_Orders, so two such nodes on one panel get distinct names.
	// The Get...NameFromId calls below use the first argument, the id, to reach these members.
	[MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_AddMultipleSelection({InternalName})'", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalUse, "'IsInCollection({InternalName})'", false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "'Add({InternalName})'", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Container, ControlVisibilityType_Enum.InternalUse, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "'Remove({InternalName})'", true)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalUse, "&SelectedCheckAll_{InternalName}.Click", true)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.InternalUse, "SelectedCheckAll_{InternalName}", false)]
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.InternalUse, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.InternalUse, "{InternalName}Item", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.InternalUse, "XMLItems_{InternalName}", false)]
	[VariableDef("Items", VariableVisibilityType_Enum.InternalUse, "{InternalName}Items", true)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.InternalUse, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.InternalUse, "Reload_{InternalName}", false)]
	[ControlDef("AddItem", ControlType_Enum.Control, ControlVisibilityType_Enum.InternalUse, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Control, ControlVisibilityType_Enum.InternalUse, "{InternalName}_Add", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Control, ControlVisibilityType_Enum.InternalUse, "SelectedGrid_{InternalName}", false)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Container, ControlVisibilityType_Enum.InternalUse, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.InternalUse, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.InternalUse, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.InternalUse, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.InternalUse, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// Required collection SDT whose items hold the selected rows. GetVariables and
		// InternalValidateData both reject an SDT whose root is not a collection. Validation also
		// needs a same-named leaf item for every key or shown grid variable.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

#region Additional Details Properties

		// Wraps the selected grid in a scrolling section in the table layout. IsVisibleProperty
		// hides it under the responsive generator, and offers Height and Width only while it is
		// on.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Size given to the scroll section. GetSelectedGrid writes it only when Scroll is set and
		// the value is non-empty, and MeasureValidResolver checks its format.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// CSS class passed as the theme of the selected grid in both the plain and the responsive
		// layout. The default class name is Grid_WorkWith.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Grid_WorkWith")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

#endregion //Additional Details Properties

#region Other Properties

		// Image of the Add button, defaulting to the value in the designer settings through
		// GetDefaultValue. Both web form methods read its EntityKey, so it has to be set before
		// the form is generated.
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// Image of the Remove button, defaulted from the designer settings like AddImage and read
		// the same way by both web form methods.
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// When set, GetPropertiesForSelectedGrid marks the selected grid as both draggable and
		// droppable, GenerateSelectedGridDropMethod emits a Drop body, and GetMethodParameters
		// supplies the Drop parameters. When clear, those last two return null.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Column sizing of the outer responsive table. Only GetAbstractWebForm uses it, and it is
		// shown only when the panel uses the responsive generator.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

#endregion // Other Properties

#region Interfaces implementation
		// Picks which layout properties the designer shows, based on the root web form's
		// generator. Height and Width need Scroll on and a non-responsive generator, so with
		// Scroll on in a responsive panel they stay hidden. Any other name throws, so a new
		// property that gets a visible resolver also needs a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "Height":
				case "Width":
					{
						if(propertyBag.GetPropertyValue<bool>("Scroll"))
							return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
						return false;
					}
				case "Scroll":
				{
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
				}
				case "ResponsiveSizes":
				{
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				}
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The settings are read before the switch, so even the ResponsiveSizes case needs the
			// designer settings to be available.
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			switch(propertyName)
			{
				case "ResponsiveSizes":
				{
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					// At the sm scale this puts the source grid and the buttons in one row with
					// widths 50 and 8, and at lg it leaves the first cell unsized. The converter
					// parses it from its JSON text form.
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				}
				case "AddImage":
					value = settings.AddImage;
					return true;
				case "RemoveImage":
					value = settings.RemoveImage;
					return true;
				case "AllowDragAndDrop":
					value = settings.AllowDragAndDrop;
					return true;
				// Unknown names throw, so each property given a default resolver needs a case
				// here.
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}
#endregion

		// Allows at most one grid, of any of the three kinds, and at most one AttributesNode. Each
		// group is offered only while no child of that type exists.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if(GetChildByType<BaseGridNode>() == null)
			{
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}
			if(GetChildByType<AttributesNode>() == null)
			{
				yield return typeof(AttributesNode);
			}
		}

		// An empty node offers the three ways to create the source grid, and once a grid child
		// exists it offers generating the data SDT. A node whose only child is an AttributesNode
		// offers no command.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if(Children.Count == 0)
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
			}
			if(GetChildByType<BaseGridNode>() != null)
			{
				yield return new CommandGenerateDataSDT();
			}
		}

		// Builds a new map on each call. The selected grid is never sortable, and it is draggable
		// and droppable together only when AllowDragAndDrop is set.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> properties;

			properties = new Dictionary<string, object>();
			properties.Add("Sortable", false);

			if (AllowDragAndDrop)
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}

			return properties;
		}

		private BaseGridNode ChildGridNode
		{
			// This takes the grid child, searching all children the same way GetChildByType does.
			get { return GetChildByType<BaseGridNode>(); }
		}

		// Builds one table row with three cells that match GetRowsCells. They hold the child
		// grid's own markup, the Remove and Add image buttons, and the XML variable followed by
		// the selected grid. A missing child grid throws before any markup is built, because every
		// later step reads ChildGridNode.
		public string GetWebForm(WebFormPart webFormPart)
		{
			BaseGridNode childGrid;

			childGrid = GetChildByType<BaseGridNode>();

			if (childGrid == null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
			}

			StringBuilder builder = new StringBuilder();
			builder.Append(WebForm.BeginTable(InternalName, string.Empty));
			builder.Append("<TR>")
				.Append("<TD valign=\"top\">")
				.Append(ChildGridNode.GetWebForm(webFormPart))
				.Append("</TD>")
				.Append("<TD>");

			Dictionary<string, object> properties;

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			#region Remove Button
			properties = new Dictionary<string, object>();
			// The tooltip becomes alt text only when it is set, but the tooltip argument itself is
			// passed either way.
			if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
			{
				properties.Add("alt", settings.RemoveImageTooltip);
			}

			// Each image is bound to its generated event, so a click runs the code from
			// GenerateRemoveMethod or GenerateAddMethod.
			builder.Append(WebForm.Image(string.Format("{0}_Remove", InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));
			#endregion

			#region Add Button
			properties = new Dictionary<string, object>();
			if (!String.IsNullOrEmpty(settings.AddImageToolTip))
			{
				properties.Add("alt", settings.AddImageToolTip);
			}

			builder.Append(WebForm.Image(string.Format("{0}_Add", InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
			#endregion
			// XMLItems is placed on the form because every generated event rebuilds the selection
			// from it. AppendInitializationCode hides it.
			builder.Append("</TD>")
				.Append("<TD valign=\"top\">")
				.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")))
				.Append(this.GetSelectedGrid(webFormPart))
				.Append("</TD>")
				.Append("</TR>")
				.Append(WebForm.EndTable());

			return builder.ToString();
		}

		// Emits the selected grid inside a section. Width and Height reach the section only when
		// Scroll is on and they are non-empty, and Section_Scroll is applied with Scroll even when
		// both are empty.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder builder;
			Dictionary<string, object> properties;
			Dictionary<string, object> sectionProperties;
			string CSSClass;

			builder = new StringBuilder();

			properties = this.GetPropertiesForSelectedGrid();
			sectionProperties = new Dictionary<string, object>();
			CSSClass = string.Empty;

			if (Scroll)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					sectionProperties.Add("WIDTH", Width);
				}
				if (!String.IsNullOrEmpty(Height))
				{
					sectionProperties.Add("HEIGHT", Height);
				}
				CSSClass = "Section_Scroll";
			}

			builder.Append(WebForm.BeginSection(string.Empty, CSSClass, sectionProperties));

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// With the new check-all the grid sits in a two-cell table, and the first cell holds
			// the SelectedCheckAll checkbox. The closing tags near the end use the same test, so
			// the markup stays balanced.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				builder.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				builder.Append(WebForm.BeginTableRow());
				builder.Append(WebForm.BeginTableCell());
				builder.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				builder.Append(WebForm.EndTableCell());
				builder.Append(WebForm.BeginTableCell());
			}

			#region Inner Grid

			builder.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, properties));

			// The first column is the per-row checkbox that the generated Remove, SelectedClick
			// and CheckAll code read.
			builder.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			// Once BeginGrid has taken the grid properties, the same map is emptied and reused as
			// the read-only property set for every data column.
			properties.Clear();
			properties.Add("ColReadOnly", true);
			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				// Key columns are emitted even when they are not meant to be shown, so Remove can
				// match rows by key. Each column's ShouldShowInSelectedGrid result is passed along
				// with it.
				if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
				{
					builder.Append(WebForm.GridVariable(variableNode.SelectedVariableName, "Attribute_Grid", variableNode.Description, variableNode.ShouldShowInSelectedGrid(), null, properties));
				}
			}

			builder.Append(WebForm.EndGrid());

			#endregion

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				builder.Append(WebForm.EndTableCell());
				builder.Append(WebForm.EndTableRow());
				builder.Append(WebForm.EndTable());
			}

			// An AttributesNode child, if present, is rendered in its own section below the grid,
			// inside the outer section.
			if(GetChildByType<AttributesNode>() != null)
			{
				builder.Append(WebFormHelper.BeginSection());
				builder.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				builder.Append(WebFormHelper.EndSection());
			}

			builder.Append(WebFormHelper.EndSection());

			return builder.ToString();
		}

		// Responsive counterpart of GetWebForm. An outer table sized by ResponsiveSizes holds the
		// child grid's abstract form, a nested table with Remove stacked above Add, and a
		// full-width table with XMLItems and the selected grid. Here each button carries its event
		// in an eventGX property, and the tooltip fills both alt and title.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode childGrid;
			childGrid = GetChildByType<BaseGridNode>();
			if (childGrid == null)
			{
				throw new WebPanelDesignerException(String.Format(Messages.MultipleSelectionErrorChildGridNotFound, Name));
			}

			StringBuilder builder = new StringBuilder();
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			builder.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass))
				.Append(WebLayoutHelper.BeginTableRow())
				.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty, -1, -1, string.Empty, "top"))
				.Append(ChildGridNode.GetAbstractWebForm(webFormPart))
				.Append(WebLayoutHelper.EndTableCell())
				.Append(WebLayoutHelper.BeginTableCell())
				.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass))
				.Append(WebLayoutHelper.BeginTableRow())
				.Append(WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> properties;
			
			#region Remove Button
			properties = new Dictionary<string, object>();
			if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
			{
				properties.Add("alt", settings.RemoveImageTooltip);
				properties.Add("title", settings.RemoveImageTooltip);
			}
			properties.Add("eventGX", GetEventNameFromId("Remove"));
			builder.Append(WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), properties));
			#endregion
			
			builder.Append(WebLayoutHelper.EndTableCell())
				   .Append(WebLayoutHelper.EndTableRow());

			#region Add Button
			builder.Append(WebLayoutHelper.BeginTableRow())
				   .Append(WebLayoutHelper.BeginTableCell());

			properties = new Dictionary<string, object>();
			if (!String.IsNullOrEmpty(settings.AddImageToolTip))
			{
				properties.Add("alt", settings.AddImageToolTip);
				properties.Add("title", settings.AddImageToolTip);
			}
			properties.Add("eventGX", GetEventNameFromId("Add"));
			builder.Append(WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), properties));
			#endregion

			builder.Append(WebLayoutHelper.EndTableCell())
				   .Append(WebLayoutHelper.EndTableRow())
				   .Append(WebLayoutHelper.EndResponsiveTable())
				   .Append(WebLayoutHelper.EndTableCell())
				   .Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty, -1, -1, string.Empty, "top"))
				   .Append(WebLayoutHelper.BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"))
				   .Append(WebLayoutHelper.BeginTableRow())
				   .Append(WebLayoutHelper.BeginTableCell())
				   .Append(WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")))
				   .Append(WebLayoutHelper.EndTableCell())
				   .Append(WebLayoutHelper.BeginTableCell())
				   .Append(this.GetAbstractSelectedGrid(webFormPart, settings))
				   .Append(WebLayoutHelper.EndTableCell())
				   .Append(WebLayoutHelper.EndTableRow())
				   .Append(WebLayoutHelper.EndTable())
				   .Append(WebLayoutHelper.EndTableCell())
				   .Append(WebLayoutHelper.EndTableRow())
				   .Append(WebLayoutHelper.EndResponsiveTable());

			return builder.ToString();
		}

		// Builds the responsive selected grid inside a container table, using settings passed in
		// by the caller, which in this class is GetAbstractWebForm.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder builder;
			Dictionary<string, object> properties;

			builder = new StringBuilder();
			properties = this.GetPropertiesForSelectedGrid();

			builder.Append(WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass))
				   .Append(WebLayout.BeginTableRow())
				   .Append(WebLayout.BeginTableCell());

			// Same check-all wrapping as in GetSelectedGrid, with the checkbox label suppressed.
			// The close at the end uses the same test.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				checkAllProperties["labelPosition"] = "None";

				builder.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass))
					   .Append(WebLayoutHelper.BeginTableRow())
					   .Append(WebLayoutHelper.BeginTableCell())
					   .Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, string.Empty, null, checkAllProperties))
					   .Append(WebLayoutHelper.EndTableCell())
					   .Append(WebLayoutHelper.BeginTableCell());
			}

			#region Inner Grid

			builder.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, properties));

			properties = new Dictionary<string, object>();
			properties["ColumnClass"] = "LanviRaGridColumn";
			// The selection checkbox column comes first, as in the table layout.
			builder.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, properties));

			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
				{
					// A column that is a VariableNode starts from its own grid properties.
					// Read-only, no return on click, responsive classes built from its four size
					// flags and its Visible flag are then written over them.
					properties = new Dictionary<string, object>();
					if (variableNode is VariableNode)
					{
						properties = (variableNode as VariableNode).GetPropertiesForGridVariable();
					}
					properties["ReturnOnClick"] = false;
					properties["ColReadOnly"] = true;
					properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, variableNode.ShowInExtraSmall, variableNode.ShowInSmall, variableNode.ShowInMedium, variableNode.ShowInLarge).ToArray());
					properties["ColVisible"] = variableNode.Visible;
					builder.Append(WebLayout.SimpleGridVariable(variableNode.SelectedVariableName, "Attribute_Grid", variableNode.Description, null, properties));
				}
			}

			builder.Append(WebLayout.EndSimpleGrid());

			#endregion

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				builder.Append(WebLayoutHelper.EndTableCell())
					   .Append(WebLayoutHelper.EndTableRow())
					   .Append(WebLayoutHelper.EndTable());
			}

			builder.Append(WebLayoutHelper.EndTableCell())
				   .Append(WebLayoutHelper.EndTableRow());

			// The attributes block goes in a second row of the container table, wrapped in its own
			// responsive table.
			if (GetChildByType<AttributesNode>() != null)
			{
				builder.Append(WebLayoutHelper.BeginTableRow())
					   .Append(WebLayoutHelper.BeginTableCell())
					   .Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null))
					   .Append(WebLayoutHelper.BeginTableRow())
					   .Append(WebLayoutHelper.BeginTableCell())
					   .Append(GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart))
					   .Append(WebLayoutHelper.EndTableCell())
					   .Append(WebLayoutHelper.EndTableRow())
					   .Append(WebLayoutHelper.EndResponsiveTable())
					   .Append(WebLayoutHelper.EndTableCell())
					   .Append(WebLayoutHelper.EndTableRow());
			}

			builder.Append(WebLayoutHelper.EndResponsiveTable());

			return builder.ToString();
		}

		// Default body of both user subroutines, a single comment line for the developer to
		// replace. The generated Add and Remove events call them after changing the selection, and
		// Drop calls the add one.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder builder;

			builder = new StringBuilder();

			#region Comments

			builder.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");

			return builder.ToString();

			#endregion
		}

		// Generates the Drop event, which adds the dropped row unless its key is already selected.
		// It restores Items from XML and runs IsInCollection. Only when no match is found does it
		// build a new Item, append it and re-serialize. Returns null when drag and drop is off.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if(AllowDragAndDrop)
			{

				bool hasMultipleSelectionImplemented;

				StringBuilder builder;

				hasMultipleSelectionImplemented = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

				builder = new StringBuilder();

				#region Items.FromXml(XMLItems)

				builder.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

				#endregion

				#region IsInCollection Subroutine call

				builder.AppendFormat("Do {0}\r\n", GetEventNameFromId("IsInCollection"));

				#endregion

				#region If not &InCollection

				builder.AppendFormat("If not &{0}\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));

				#endregion

				#region Item = New()

				builder.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));

				#endregion

				#region Item.Variable = Variable

				foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
				{
					if (variableNode.ShouldShowInSelectedGrid() || variableNode.IsSelectedKey())
					{
						// The right side uses the variable's InternalName, the same name
						// GetMethodParameters gives each Drop parameter, so the dropped values are
						// copied by name.
						builder.AppendFormat("\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), variableNode.InternalName);
					}
				}

				builder.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				#endregion

				#region XMLItems = Items.ToXml()

				builder.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

				#endregion

				#region EndIf
				builder.AppendLine("EndIf");
				#endregion

				#region Item.DeselectRows

				// Clears the source grid's selection variable after the drop.
				builder.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
				#endregion

				builder.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));

				// Under the new row selection, the child grid appends its own remove subroutine
				// code here.
				if (ChildGridNode.ShouldGenerateNewRowSelection())
				{
					ChildGridNode.GenerateRemoveItemSubroutine(builder);
				}

				#region Grids Refresh

				// Both grids are refreshed explicitly only when the root form reports HasSmoothUX,
				// and Add and Remove end with the same test.
				if (hasMultipleSelectionImplemented)
				{
					builder.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
					builder.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
				}

				#endregion

				return builder.ToString();
			}
			return null;
		}

		// LoadOtherColumns gets an empty default body. The generated Load code calls it for each
		// row so that extra columns can be filled.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Generates the selected grid's Load event. When the reload flag is false, the grid's
		// current lines are loaded again as they are. Otherwise a counter walks Items from 1, and
		// for each item it copies the key and shown fields into the selected-grid variables, runs
		// LoadOtherColumns and loads a row.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder builder;

			builder = new StringBuilder();

			#region CheckAll = False

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				builder.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
			}
			#endregion

			#region If not Reload
			builder.AppendFormat("If &{0} = False", GetVariableNameFromId("SelectedGrid_Reload"));
			#endregion

			#region For Each Line
			builder.AppendFormat("\r\n\tFor Each line In {0}", GetControlNameFromId("GridSelectedItems"));
			builder.Append("\r\n\t\tLoad");
			builder.Append("\r\n\tEndFor");
			#endregion

			builder.Append("\r\nElse");

			#region SelectedGrid_LoadCount = 0
			builder.AppendFormat("\r\n\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			#endregion

			#region While True
			builder.Append("\r\n\tDo While True");
			#endregion

			#region SelectedGrid_LoadCount += 1
			builder.AppendFormat("\r\n\t\t&{0} += 1", GetVariableNameFromId("SelectedGrid_LoadCount"));
			#endregion

			#region If SelectedGrid_LoadCount > Items.Count
			// With two items the counter takes 1 and 2 and loads two rows, then at 3 it exceeds
			// Items.Count and exits. An empty collection exits on the first pass and loads no row.
			builder.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"));
			builder.Append("\r\n\t\t\texit");
			builder.AppendLine("\r\n\t\tEndIf");
			#endregion

			#region MultirowSelected = False
			// Under the new check-all, each reloaded row starts unchecked, just as the header
			// check-all was reset to False at the top.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				builder.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}
			#endregion

			#region Variable = Items.Item(LoadCount).Variable
			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
				{
					builder.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", variableNode.SelectedVariableName, GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"), variableNode.InternalName);
				}
			}
			#endregion

			#region Do <LoadOtherColumns>
			builder.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("LoadOtherColumns"));
			#endregion

			#region Load
			builder.Append("\r\n\t\tLoad");
			#endregion

			#region EndDo
			builder.AppendLine("\r\n\tEndDo");
			#endregion

			#region EndIf
			builder.Append("\r\nEndIf");
			#endregion

			return builder.ToString();
		}

		// Generates a subroutine that sets InCollection when some Item in Items matches the
		// current row on every key. Keys are joined with And, so keys Code and Type give &Code =
		// &Item.Code And &Type = &Item.Type. The left side uses each variable's effective name.
		// Validation reports an error when the grid has no key.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder builder;
			List<string> variablesIsEqual;

			builder = new StringBuilder();

			#region InCollection = False
			// InCollection belongs to the root form rather than this node, so the flag is reset at
			// the start of each call.
			builder.AppendFormat("&{0} = False\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			#endregion

			#region For Each

			builder.AppendFormat("For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			#endregion

			#region If 
			builder.Append("\tIf ");
			#endregion

			#region Expression
			variablesIsEqual = new List<string>();
			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (variableNode.IsSelectedKey())
				{
					variablesIsEqual.Add(String.Format("&{0} = &{1}.{2}", variableNode.GetEffectiveVariableName(), GetVariableNameFromId("Item"), variableNode.InternalName));
				}
			}
			builder.AppendLine(String.Join(" And ", variablesIsEqual.ToArray()));
			#endregion

			#region InCollection = True, Exit
			builder.AppendFormat("\t\t&{0} = True\r\n", FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			// Leaves the loop at the first matching item.
			builder.AppendLine("\t\texit");
			#endregion

			#region EndIf
			builder.Append("\tEndIf\r\n");
			#endregion 

			#region EndFor
			builder.Append("EndFor\r\n");
			#endregion

			return builder.ToString();
		}

		// Generates the Remove event. It restores Items, then for each checked line finds the item
		// whose keys equal that row's values, stores its IndexOf in the counter and removes that
		// position. The counter is reset to 0 before each search and removal is skipped while it
		// stays 0, so an unmatched row leaves Items unchanged. Afterwards it clears the row
		// checkbox, re-serializes Items and runs the user subroutine.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool hasMultipleSelectionImplemented;
			StringBuilder builder;
			List<string> removeCondition;
			
			hasMultipleSelectionImplemented = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			builder = new StringBuilder();
			
			#region Items FromXML

			builder.AppendFormat("&{0}.FromXml(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("XMLItems"));

			#endregion

			#region For Each Line

			builder.AppendFormat("\r\nFor Each line in {0}", GetControlNameFromId("GridSelectedItems"));
			#endregion

			#region If Multirow Selection
			builder.AppendFormat("\r\n\tIf &{0} = True", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			#endregion 

			#region Set LoadCount = index of removed element
			builder.AppendFormat("\r\n\t\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			builder.AppendFormat("\r\n\t\tFor &{0} in &{1}", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			builder.Append("\r\n\t\t\tIf ");

			removeCondition = new List<string>();
			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (variableNode.IsSelectedKey())
				{
					// Compares with SelectedVariableName, the columns loaded into the selected
					// grid. IsInCollection instead compares the source grid's effective variables.
					removeCondition.Add(String.Format("&{0} = &{1}.{2}", variableNode.SelectedVariableName, GetVariableNameFromId("Item"), variableNode.InternalName));
				}
			}
			builder.Append(String.Join(" And ", removeCondition.ToArray()));

			builder.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
			builder.Append("\r\n\t\t\t\texit");
			builder.Append("\r\n\t\t\tEndIf");
			builder.Append("\r\n\t\tEndFor");
			#endregion 

			#region Remove element
			builder.AppendFormat("\r\n\t\tIf &{0} <> 0", GetVariableNameFromId("SelectedGrid_LoadCount"));
			builder.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"));
			builder.AppendLine("\r\n\t\tEndIf");
			#endregion

			#region EndIf multirow selection
			builder.Append("\r\n\tEndIf");
			#endregion 

			#region EndFor
			builder.Append("\r\nEndFor");
			#endregion

			#region MultiRowSelected = False
			builder.AppendFormat("\r\n&{0} = false", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			#endregion

			#region XMLItems = Items.ToXml()
			builder.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			#endregion

			builder.AppendFormat("\r\nDo {0}", GetEventNameFromId("U_RemoveMultipleSelection"));

			#region Grids Refresh

			if (hasMultipleSelectionImplemented)
			{
				builder.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				builder.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}

			#endregion

			return builder.ToString();
		}

		// Generates the Add event, which appends the source grid's selected rows to Items and
		// writes the collection back to XML. Rows are walked with the child grid's iterator:
		// reset, fetch the first, then loop while MultiRowHasNext, fetching the next at the end of
		// each pass.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool hasMultipleSelectionImplemented;
			StringBuilder builder;
			WebPanelDesignerSettings settings;

			hasMultipleSelectionImplemented = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			builder = new StringBuilder();

			#region Items FromXML
			builder.AppendFormat("&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			#endregion

			// With the new row selection, the settings' scope code comes first. Fields are copied
			// from each grid's row-selection variable, and only for variables that generate one,
			// and a shared helper then clears the selection. Otherwise fields come from the
			// effective variable names and ItemSelected is reset.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(builder, ChildGridNode, settings.AddActionRowSelectionScope);

				builder.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				builder.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				builder.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				builder.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
				{
					if ((variableNode.ShouldShowInSelectedGrid() || variableNode.IsSelectedKey()) && variableNode.GenerateRowSelectionVariable)
					{
						builder.AppendLine("&" + GetVariableNameFromId("Item") + "." + variableNode.InternalName + " = &" + variableNode.GridRowSelectionVariableName);
					}
				}

				builder.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				builder.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				builder.AppendLine("EndDo");

				BaseStandaloneAction.AppendMainClearSelectedItems(builder, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				builder.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				builder.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				builder.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				builder.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));

				foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
				{
					if (variableNode.ShouldShowInSelectedGrid() || variableNode.IsSelectedKey())
					{
						builder.AppendFormat("\t&{0}.{1} = &{2}\r\n", GetVariableNameFromId("Item"), variableNode.InternalName, variableNode.GetEffectiveVariableName());
					}
				}

				builder.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				builder.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				builder.Append("EndDo\r\n");
				builder.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

			#region XMLItems = Items.ToXml()
			builder.AppendFormat("&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			#endregion

			// The user subroutine runs after the first serialization, and Items is serialized
			// again after it returns.
			builder.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
			builder.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));

			#region Grids Refresh

			if (hasMultipleSelectionImplemented)
			{
				builder.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				builder.AppendFormat("\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
			}

			#endregion

			return builder.ToString();
		}

		// Runs when a row checkbox in the selected grid is clicked. It sets the header check-all
		// to True and turns it False if any line is unchecked. Rows checked, checked, unchecked
		// give False, and an empty grid leaves it True. Returns null when
		// ShouldGenerateNewCheckAll is false.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			StringBuilder builder;

			if (!ChildGridNode.ShouldGenerateNewCheckAll())
			{
				return null;
			}

			builder = new StringBuilder();

			#region CheckAll = True

			builder.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = True");

			#endregion

			#region For Each Line

			builder.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));

			#endregion

			#region If not GridRow.MultirowSelected

			builder.AppendLine("If not &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			#endregion

			#region CheckAll = False

			builder.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");

			#endregion

			#region EndIf

			builder.AppendLine("EndIf");

			#endregion

			#region Next

			builder.AppendLine("EndFor");

			#endregion

			return builder.ToString();
		}

		// Copies the header check-all value into every row checkbox that differs from it, so one
		// click checks or unchecks all lines. Returns null when ShouldGenerateNewCheckAll is
		// false.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			StringBuilder builder;
			
			if (!ChildGridNode.ShouldGenerateNewCheckAll())
			{
				return null;
			}
			
			builder = new StringBuilder();

			#region For Each Line

			builder.AppendLine("For Each Line in " + GetControlNameFromId("GridSelectedItems"));

			#endregion

			#region If &CheckAllInput <> &GridRow.Variable

			builder.AppendLine("If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));

			#endregion

			#region GridRow.Variable = CheckAllInput

			builder.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + GetVariableNameFromId("SelectedCheckAll") + " ");

			#endregion

			#region EndIf

			builder.AppendLine("EndIf");

			#endregion

			#region Next

			builder.AppendLine("EndFor");

			#endregion

			return builder.ToString();
		}

		// Only the Drop event gets parameters, and only when drag and drop is on. Key or shown
		// columns Code and Name give "&Code, &Name", in grid order.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!AllowDragAndDrop)
			{
				return null;
			}

			if (method.InternalId == "SelectedGridDrop")
			{
				// The Drop event takes one parameter per key or shown column, in grid order, so
				// that the drop code can copy each one by name into the new item.
				return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
			}
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Emitted into the panel's start-up code. It sets the check-all title when needed,
		// restores Items from XML, sets the reload flag so the Load code rebuilds the rows from
		// Items, and hides the XML variable. Items is restored before Reload is set, and the Load
		// loop reads Items.Count.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			#region SelectAllTitle
			AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			#endregion

			#region Items.FromXml(&XMLItems)
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			#endregion 

			#region Reload = True
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			#endregion

			#region XMLItems.Visible = False
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
			#endregion
		}

		// Does nothing when ShouldGenerateNewCheckAll is true, since that layout uses the
		// SelectedCheckAll variable instead. Otherwise it turns the selection column's title into
		// an HTML checkbox whose click handler receives that column variable's name.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				return;
			}

			#region CheckAll title
			sb.AppendFormat("\r\n&{0}.TitleFormat = 1", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			#endregion
		}

		// Yields the variables lazily, so the SDT checks throw when the sequence is enumerated,
		// not when the method is called. A null VariablesPart yields nothing. Items is typed on
		// the SDT, Item on its level named after the SDT plus Item, and XMLItems as long text. Two
		// booleans and an int counter follow, and SelectedCheckAll is added only under the new
		// check-all.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			FormVariable formVar;
			Variable var;
			SDT sdt;

			if (varParts == null)
			{
				yield break;
			}

			#region SDT check

			sdt = SDT.GetKBObject(varParts.Model) as SDT;
			if (sdt == null)
			{
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
			}
			else
			{
				if (!sdt.SDTStructure.Root.IsCollection)
				{
					throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
				}

			}
			#endregion

			#region Items

			var = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(var, sdt);
			formVar = new FormVariable(var, "Items");

			yield return formVar;

			#endregion

			#region Item

			var = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDTLevel(var, sdt, sdt.Name + "Item");
			formVar = new FormVariable(var, "Item");

			yield return formVar;
			
			#endregion

			#region XMLItems

			var = new Variable(varParts);
			var.Type = eDBType.LONGVARCHAR;
			formVar = new FormVariable(var, "XMLItems");

			yield return formVar;
			
			#endregion

			#region SelectedGrid_Reload

			var = new Variable(varParts);
			var.Type = eDBType.Boolean;
			formVar = new FormVariable(var, "SelectedGrid_Reload");

			yield return formVar;

			#endregion

			#region SelectedGrid_MultiRowItemSelected

			var = new Variable(varParts);
			var.Type = eDBType.Boolean;
			formVar = new FormVariable(var, "SelectedGrid_MultiRowItemSelected");

			yield return formVar;
			
			#endregion

			#region SelectedGrid_LoadCount

			var = new Variable(varParts);
			var.Type = eDBType.INT;
			formVar = new FormVariable(var, "SelectedGrid_LoadCount");

			yield return formVar;

			#endregion

			#region SelectedCheckAll

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				var = new Variable(varParts);
				var.Type = eDBType.Boolean;
				formVar = new FormVariable(var, "SelectedCheckAll");

				yield return formVar;
			}

			#endregion
		}

		// A missing child grid or SDT returns false at once. A non-collection root, no key column
		// or no shown column are each reported, and checking goes on.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid;
			SDT sdt;
			bool hasKey = false;
			bool hasVisibleVariable = false;

			isValid = true;

			if (ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			sdt = SDT.GetKBObject(FormDesignerPart.Model) as SDT;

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

			foreach (IGridVariableNode gridNode in ChildGridNode.GridVariables)
			{
				// One key and one shown variable anywhere in the grid are enough to pass these two
				// checks.
				hasKey |= gridNode.IsSelectedKey();
				hasVisibleVariable |= gridNode.ShouldShowInSelectedGrid();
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

			// Returns at the first key or shown variable with no same-named leaf item in the SDT
			// root, so with two unmatched variables only the first is reported.
			foreach (IGridVariableNode gridNode in ChildGridNode.GridVariables)
			{
				if (gridNode.IsSelectedKey() || gridNode.ShouldShowInSelectedGrid())
				{
					String itemName = gridNode.GetEffectiveVariableName();
					bool match = false;
					foreach (ISDTStructureItem sdtItem in sdt.SDTStructure.Root.Items)
					{
						if (sdtItem.IsLeafItem && sdtItem is SDTItem && String.Equals((sdtItem as SDTItem).Name, itemName))
						{
							match = true;
							break;
						}
					}
					if (match == false)
					{
						output.Add(new OutputError(String.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, itemName), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				}
			}

			return isValid;
		}
		
		// Names, left to right, the three cells of the row that GetWebForm builds.
		public string[][] GetRowsCells()
		{
			string[][] result;

			result = new[] { new[] { "Original Grid", "Selector Buttons", "Selected Grid" } };


			return result;
		}
		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
