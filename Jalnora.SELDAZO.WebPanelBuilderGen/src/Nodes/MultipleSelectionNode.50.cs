/*
 * Defines a designer node that pairs a source grid child with a second grid of chosen rows, and
 * turns that pairing into web form markup, generated event code and form variables. The chosen
 * rows live in an SDT collection variable, Items, which is carried in the hidden XMLItems string:
 * every generated Add, Remove and Drop body first rebuilds Items from XMLItems, changes it, and
 * then writes it back with ToXml. The initialization code sets the Reload flag, so the selected
 * grid's Load event rebuilds its rows from Items. Nearly every generator reads ChildGridNode, so a
 * grid child is required: GetWebForm and GetAbstractWebForm throw without one, and
 * InternalValidateData reports it. Which columns take part is decided throughout by each grid
 * variable's IsSelectedKey and ShouldShowInSelectedGrid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node type and, through the Method, Control and Variable definitions below, the
	// names that the generators look up by id. Each name pattern embeds {InternalName}, so two
	// MultipleSelection nodes in one form get distinct controls, events and variables.
	[NodeDefinitionAttribute("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]

	[MethodDefAttribute("SelectedClick", MethodType_Enum.Default, MethodVisibilityType_Enum.Internal, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[ControlDefAttribute("GridSelectedItems", ControlType_Enum.Default, ControlVisibilityType_Enum.Internal, "SelectedGrid_{InternalName}", false)]
	[MethodDefAttribute("IsInCollection", MethodType_Enum.Function, MethodVisibilityType_Enum.Internal, "'IsInCollection({InternalName})'", false)]
	[ControlDefAttribute("RemoveItem", ControlType_Enum.Default, ControlVisibilityType_Enum.Internal, "{InternalName}_Add", true)]
	[ControlDefAttribute("AddItem", ControlType_Enum.Default, ControlVisibilityType_Enum.Internal, "{InternalName}_Remove", true)]

	[MethodDefAttribute("SelectedGridLoad", MethodType_Enum.Default, MethodVisibilityType_Enum.Internal, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDefAttribute("U_RemoveMultipleSelection", MethodType_Enum.Function, MethodVisibilityType_Enum.Hidden, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDefAttribute("LoadOtherColumns", MethodType_Enum.Function, MethodVisibilityType_Enum.Hidden, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDefAttribute("SelectedGridDrop", MethodType_Enum.Default, MethodVisibilityType_Enum.Internal, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDefAttribute("Add", MethodType_Enum.Default, MethodVisibilityType_Enum.Internal, "'Add({InternalName})'", true)]
	[ControlDefAttribute("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[MethodDefAttribute("CheckAll", MethodType_Enum.Default, MethodVisibilityType_Enum.Internal, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDefAttribute("Remove", MethodType_Enum.Default, MethodVisibilityType_Enum.Internal, "'Remove({InternalName})'", true)]
	[ControlDefAttribute("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDefAttribute("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDefAttribute("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDefAttribute("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]

	[VariableDefAttribute("SelectedGrid_Reload", VariableVisibilityType_Enum.Internal, "Reload_{InternalName}", false)]
	[VariableDefAttribute("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Internal, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDefAttribute("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Internal, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDefAttribute("SelectedCheckAll", VariableVisibilityType_Enum.Internal, "SelectedCheckAll_{InternalName}", false)]
	[VariableDefAttribute("Item", VariableVisibilityType_Enum.Internal, "{InternalName}Item", true)]
	[VariableDefAttribute("Items", VariableVisibilityType_Enum.Internal, "{InternalName}Items", true)]
	[VariableDefAttribute("XMLItems", VariableVisibilityType_Enum.Internal, "XMLItems_{InternalName}", false)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		// The collection SDT that gives Items and Item their types. GetVariables throws, and
		// InternalValidateData reports an error, when its root is not a collection.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		// IsVisibleProperty decides whether this property, Height, Width and ResponsiveSizes are
		// shown, based on the root form's generator.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { this.SetPropertyValue("Scroll", value); }
		}

		// Height and Width only matter when Scroll is on. GetSelectedGrid adds them to the section
		// only in that case, and only when they are non-empty.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		[DefaultValue("")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}


		// The class name for the selected grid. Both layouts pass it through Theme.ToString().
		[System.ComponentModel.DefaultValue("Grid_WorkWith")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}
		#region Images

		// Defaults come from the designer settings through GetDefaultValue. Both renderers read
		// this reference's EntityKey as the image source.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { this.SetPropertyValue("AddImage", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { this.SetPropertyValue("RemoveImage", value); }
		}
		#endregion

		// Adds AllowDrag and AllowDrop to the selected grid and enables the Drop event. When it is
		// false, GenerateSelectedGridDropMethod and GetMethodParameters both return null.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { this.SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Sizes for the outer responsive table in GetAbstractWebForm. The property is only visible
		// under the responsive generator.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region PropertyResolvers
		// Answers only for the four properties wired to this resolver. Scroll and its sizes belong
		// to the table layout and ResponsiveSizes to the responsive one, so for a given root
		// generator only one of the two groups is visible. Any other name throws, so a property
		// newly wired to this resolver needs its own case.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					{
						return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML_Responsive;
					}
				case "Height":
				case "Width":
					{
						// Both conditions must hold. For example, with the table generator and
						// Scroll false in the bag, Height and Width are hidden; turning Scroll on
						// shows them.
						return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTML_Responsive;
					}
				case "ResponsiveSizes":
					{
						return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML_Responsive;
					}
			}

			throw new WebPanelDesignerException(
				string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Supplies defaults for the four properties that name this resolver and returns true for
		// each. Any other name throws, the same way IsVisibleProperty does.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The image and drag-and-drop defaults are read from the WebPanelDesignerSettings
				// of the form part each time a default is requested.
				case "AddImage":
					{
						WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.AddImage;
						return true;
					}
				case "RemoveImage":
					{
						WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RemoveImage;
						return true;
					}
				case "AllowDragAndDrop":
					{
						WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.AllowDragAndDrop;
						return true;
					}
				case "ResponsiveSizes":
					{
						ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
						// The default is parsed from a JSON literal by ResponsiveSizesConverter.
						// The literal defines an sm and an lg scale, each with a single row of two
						// cells.
						value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
						return true;
					}
			}

			throw new WebPanelDesignerException(
				string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion
		#region Child Functions

		// Allows at most one grid child, of any of the three grid kinds, and at most one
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

		// Offers the three grid-creating commands only while the node has no children, and the
		// SDT-generation command once a grid exists. With an AttributesNode but no grid, nothing
		// is offered.
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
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

		// The base property set for the selected grid in both layouts. Sorting is always off, and
		// AllowDrag and AllowDrop are added together only when AllowDragAndDrop is set. Callers
		// then reuse or replace the returned dictionary for column properties.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Sortable", false);

			if (this.AllowDragAndDrop)
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}
			return properties;
		}

		// The grid is the child of grid type, wherever it sits among the children; with no grid
		// child this returns null.
		private BaseGridNode ChildGridNode
		{
			get
			{
				return this.GetChildByType<BaseGridNode>();
			}
		}

		// Table layout with one row of three cells: the source grid, then the Remove and Add image
		// buttons, then the XMLItems variable followed by the selected grid. The cells match the
		// labels returned by GetRowsCells. Without a grid child no markup is built and the method
		// throws with the node's Name.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder strRet = new StringBuilder();
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, string.Empty));
				strRet.Append("<TR>");
				strRet.Append("<TD valign=\"top\">");
				strRet.Append(ChildGridNode.GetWebForm(webFormPart));
				strRet.Append("</TD>");
				strRet.Append("<TD>");
				// The alt entry is added only when a tooltip is configured; otherwise the
				// dictionary stays empty.
				Dictionary<string, object> properties = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
				}
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", RemoveImage.EntityKey.ToString(),
						this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));
				// A new dictionary is created so the Remove tooltip does not carry over to the Add
				// image when AddImageToolTip is empty.
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
				}
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", AddImage.EntityKey.ToString(),
					this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
				strRet.Append("</TD>");
				strRet.Append("<TD valign=\"top\">");
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				strRet.Append(GetSelectedGrid(webFormPart));
				strRet.Append("</TD>");
				strRet.Append("</TR>");
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
				return strRet.ToString();
			}
			throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds the selected-grid section. It opens a section, then an optional check-all wrapper
		// table, then the grid, then an optional attributes section, and closes them in reverse
		// order.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder strRet = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionProps = new Dictionary<string, object>();
			string sectionClass = string.Empty;
			// For example, with Scroll on, Width "300px" and an empty Height, the section gets
			// WIDTH only and the class Section_Scroll. With Scroll off it gets no class and no
			// size.
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					sectionProps.Add("WIDTH", this.Width);
				}

				if (!string.IsNullOrEmpty(this.Height))
				{
					sectionProps.Add("HEIGHT", this.Height);
				}

				sectionClass = "Section_Scroll";
			}

			strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("", sectionClass, sectionProps));

			WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// With the new check-all style the grid sits in the second cell of a one-row table.
			// The first cell holds the SelectedCheckAll variable. The matching closing tags are
			// emitted after EndGrid under the same test.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			}

			strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), String.Empty, String.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Transparent, null, null, properties));
			// The first column is the per-row checkbox that the generated Remove, CheckAll and
			// SelectedClick bodies read.
			strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, String.Empty));

			// The grid-level entries are cleared so Sortable and the drag settings are not applied
			// to the columns, and every data column is marked read-only.
			properties.Clear();
			properties.Add("ColReadOnly", true);
			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				// Key variables are always emitted so Remove can match rows. The
				// ShouldShowInSelectedGrid argument hides keys that are not marked to show.
				if ((variable as IGridItem).IsSelectedKey() || variable.ShouldShowInSelectedGrid())
					strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, variable.ShouldShowInSelectedGrid(), null, properties));
			}
			strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
				strRet.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			// The optional AttributesNode goes after the grid, inside the outer section that the
			// last EndSection closes.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				strRet.Append(WebFormHelper.BeginSection());
				strRet.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				strRet.Append(WebFormHelper.EndSection());
			}

			strRet.Append(WebFormHelper.EndSection());

			return strRet.ToString();
		}

		// Responsive counterpart of GetWebForm. It is one row of three cells in a responsive table
		// sized by ResponsiveSizes, with the two image buttons stacked in their own two-row table
		// in the middle cell. It also throws when there is no grid child.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder strRet = new StringBuilder();
				WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				strRet.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				// Unlike the table layout, the tooltip goes into both alt and title, and the event
				// name travels in the same dictionary as eventGX.
				Dictionary<string, object> tableProperties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					tableProperties.Add("alt", settings.RemoveImageTooltip);
					tableProperties.Add("title", settings.RemoveImageTooltip);
				}
				tableProperties.Add("eventGX", this.GetEventNameFromId("Remove"));

				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), tableProperties));

				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				tableProperties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					tableProperties.Add("alt", settings.AddImageToolTip);
					tableProperties.Add("title", settings.AddImageToolTip);
				}
				tableProperties.Add("eventGX", this.GetEventNameFromId("Add"));

				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), tableProperties));

				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				// XMLItems and the selected grid sit side by side in a one-row table inside the
				// third cell.
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				strRet.Append(GetAbstractSelectedGrid(webFormPart, settings));
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());


				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				return strRet.ToString();
			}
			throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Responsive selected grid. A container responsive table holds the grid in its first row,
		// wrapped in the check-all table when that style is on. When an AttributesNode exists, a
		// second row holds that node's form.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder strRet = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			strRet.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			strRet.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			strRet.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> variableProperties = new Dictionary<string, object>();
				variableProperties["labelPosition"] = "None";
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, variableProperties));
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			}

			strRet.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), String.Empty, String.Empty, properties));

			// A fresh dictionary keeps the grid-level Sortable and drag entries off the checkbox
			// column.
			properties = new Dictionary<string, object>();
			properties["ColumnClass"] = "LanviRaGridColumn";
			strRet.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, properties));

			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if ((variable as IGridItem).IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					properties = new Dictionary<string, object>();
					// VariableNode columns start from their own grid properties, which the four
					// entries below then override. Other grid items start empty.
					if (variable is VariableNode)
					{
						properties = (variable as VariableNode).GetPropertiesForGridVariable();
					}
					properties["ReturnOnClick"] = false;
					properties["ColReadOnly"] = true;
					// The column class is built from the variable's per-breakpoint show flags,
					// with the returned classes joined by spaces into one string.
					properties["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false,
							variable.ShowInExtraSmall,
							variable.ShowInSmall,
							variable.ShowInMedium,
							variable.ShowInLarge).ToArray());
					// As in the table layout, keys that are not marked to show are still emitted,
					// but with ColVisible false.
					properties["ColVisible"] = variable.ShouldShowInSelectedGrid();
					strRet.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, null, properties));
				}
			}
			strRet.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}

			strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			if (this.GetChildByType<AttributesNode>() != null)
			{
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				strRet.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			}

			strRet.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
			return strRet.ToString();
		}

		#region Methods for Event of node
		// Bound to both user subroutines. The generated body is only a guidance comment, giving a
		// place for custom code that the Add, Drop and Remove bodies call through Do.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Drop event body. It restores Items from XMLItems and runs IsInCollection against the
		// dropped row's values. Only if the row is absent does it build a new Item from the key
		// and shown columns, append it and re-serialize, so a row already present by key is not
		// added twice. It then clears the source grid's ItemSelected and runs the user add hook.
		// The row values arrive as the parameters that GetMethodParameters lists.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (this.AllowDragAndDrop)
			{
				bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
				// InCollection is a root-level variable that IsInCollection sets, so this test
				// reads the result of the Do just above it.
				sb.AppendFormat("If not &{0}\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));

				foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
				{
					// Copies each key or shown column from the same-named dropped variable into
					// the matching Item member.
					if (variable.ShouldShowInSelectedGrid() || (variable as IGridItem).IsSelectedKey())
						sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), variable.InternalName);
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendLine("EndIf");
				sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
				// With the new row-selection style, the child grid appends its own remove-item
				// code to this body after the hook.
				if (ChildGridNode.ShouldGenerateNewRowSelection())
				{
					ChildGridNode.GenerateRemoveItemSubroutine(sb);
				}

				// With smooth UX, both grids are refreshed explicitly at the end so the change
				// shows in each.
				if (hasSmoothUX)
				{
					sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
					sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
				}

				return sb.ToString();
			}
			return null;
		}

		// LoadOtherColumns gets an empty body. SelectedGridLoad still calls it for every rebuilt
		// row, which leaves a hook for filling columns that are not copied from Items.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Selected-grid Load event. When Reload is false it reloads the lines already in the grid.
		// Otherwise it rebuilds one row per Items element using a counter that starts at 0 and is
		// incremented before each read. With Items.Count = 2 the counter takes 1 and 2, loading
		// two rows, and the pass that reaches 3 exits.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();
			// With the new check-all style, the header box is reset to False before each load.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
			}

			sb.AppendFormat("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload"));
			sb.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.Append("\r\n\t\tLoad");
			sb.Append("\r\n\tEndFor");
			sb.Append("\r\nElse");
			sb.Append("\r\n\t&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			sb.Append("\r\n\tDo While True");
			sb.Append("\r\n\t\t&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");
			sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\texit");
			sb.AppendLine("\r\n\t\tEndIf");
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// With the new check-all style, each rebuilt row starts unchecked.
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}
			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				// Copies each key or shown column from the current Items element into its
				// selected-grid row variable. These are the same columns the form emits.
				if ((variable as IGridItem).IsSelectedKey() || variable.ShouldShowInSelectedGrid())
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", variable.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), variable.InternalName);
			}
			sb.Append("\r\n\t\tDo " + this.GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");
			return sb.ToString();
		}

		// IsInCollection subroutine. It scans Items and sets the root InCollection flag True at
		// the first element whose key members all equal the source grid's current values. For
		// example, keys A and B give "&A = &Item.A And &B = &Item.B". InternalValidateData reports
		// an error when there is no key, which is the case where this joined condition would be
		// empty.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = False\r\n");
			sb.Append("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items") + "\r\n");
			sb.Append("\tIf ");
			List<string> conditions = new List<string>();
			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if ((variable as IGridItem).IsSelectedKey())
				{
					conditions.Add(string.Format("&{0} = &{1}.{2}", variable.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), variable.InternalName));
				}
			}

			sb.AppendLine(string.Join(" And ", conditions.ToArray()));
			sb.Append("\t\t&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = True\r\n");
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");
			return sb.ToString();
		}


		// Remove event. For each checked line of the selected grid, it finds the Items element
		// whose keys equal that line's selected-grid variables and removes it by index.
		// SelectedGrid_LoadCount is reused as the found index. It is reset to 0 for every line,
		// and 0 means no match, so Remove runs only when a match set it.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.Append("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.Append("\r\nFor Each line in " + this.GetControlNameFromId("GridSelectedItems"));
			sb.Append("\r\n\tIf &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
			sb.Append("\r\n\t\t&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			sb.Append("\r\n\t\tFor &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");
			List<string> conditions = new List<string>();
			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if ((variable as IGridItem).IsSelectedKey())
				{
					// Matching here uses SelectedVariableName, the selected grid's row variables,
					// while IsInCollection compares the source grid's effective variable names.
					conditions.Add(string.Format("&{0} = &{1}.{2}", variable.SelectedVariableName, this.GetVariableNameFromId("Item"), variable.InternalName));
				}
			}
			sb.Append(string.Join(" And ", conditions.ToArray()));
			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			sb.Append("\r\n\t\t\t\texit");
			sb.Append("\r\n\t\t\tEndIf");
			sb.Append("\r\n\t\tEndFor");
			sb.Append("\r\n\t\tIf &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
			sb.Append("\r\n\t\t\t&" + this.GetVariableNameFromId("Items") + ".Remove(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
			sb.Append("\r\n\t\tEndIf");
			sb.Append("\r\n\tEndIf");
			sb.Append("\r\nEndFor");
			// After the loop, the checkbox variable is reset, Items is re-serialized into
			// XMLItems, and then the user remove hook runs.
			sb.Append("\r\n&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
			sb.Append("\r\n&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			sb.Append("\r\nDo " + this.GetEventNameFromId("U_RemoveMultipleSelection"));

			if (hasSmoothUX)
			{
				sb.Append("\r\n" + this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.Append("\r\n" + this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		// Add event. It restores Items, then walks the source grid's chosen rows with that grid's
		// multirow iterator: reset, get next, and loop while MultiRowHasNext is True. Each pass
		// appends a new Item. Finally it re-serializes and runs the user add hook.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			// New row-selection style: scope code taken from the settings is placed around the
			// loop. Only columns that have a row-selection variable are copied, and they are
			// copied from that variable rather than from the grid column.
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
				{
					if ((variable.ShouldShowInSelectedGrid() || (variable as IGridItem).IsSelectedKey()) && (variable as IGridItem).GenerateRowSelectionVariable)
					{
						sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Item"), ".", variable.InternalName, " = &", (variable as IGridItem).GridRowSelectionVariableName));
					}
				}
				sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				// Clears the source selection according to the same scope setting. The other
				// branch instead sets ItemSelected to false.
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
				{
					if (variable.ShouldShowInSelectedGrid() || (variable as IGridItem).IsSelectedKey())
					{
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), variable.InternalName, variable.GetEffectiveVariableName());
					}
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.Append("EndDo\r\n");
				sb.Append("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false\r\n");
			}

			// XMLItems is serialized before the hook so the subroutine sees the updated value, and
			// again after it so any changes the hook makes to Items are kept.
			sb.Append("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()\r\n");
			sb.Append("Do " + this.GetEventNameFromId("U_AddMultipleSelection") + "\r\n");
			sb.Append("\r\n&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");

			if (hasSmoothUX)
			{
				sb.Append("\r\n" + this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				sb.Append("\r\n" + this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}

			return sb.ToString();
		}

		// CheckAll click body. It copies the header box's value to every selected-grid line whose
		// checkbox differs. Without the new check-all style it returns null and no body is
		// generated.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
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

			return null;
		}

		// Row checkbox click body. It recomputes the header box as True only when no line is
		// unchecked, so an empty grid leaves it True.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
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

		#endregion

		#region INodeMethodsGenerator Members

		// Only the Drop event gets parameters: the shown columns of the source grid, so columns A
		// and B give "&A, &B". Every other method, and Drop with drag and drop off, gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (this.AllowDragAndDrop && method.InternalId == "SelectedGridDrop")
			{
				// Get all the item that are active variables and use their names to construct a call for the event.
				return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid()).Select(v => "&" + v.InternalName));
			}
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion INodeMethodsGenerator Members

		#region IVariablesGenerator Members

		// Initialization code for the form. It sets up the old-style check-all header, restores
		// Items from XMLItems, sets Reload so the first selected-grid load rebuilds from Items,
		// and hides XMLItems.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Used only for the old check-all style. It turns the checkbox column title into an HTML
		// checkbox whose onClick passes the column variable name to checkallgrid. The new style
		// uses the SelectedCheckAll variable and its generated click bodies instead.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", 
					this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'",
					this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		// Declares the form variables Items, Item, XMLItems, Reload, MultiRowItemSelected and
		// LoadCount, plus SelectedCheckAll for the new check-all style, matching the VariableDef
		// ids. Because this is an iterator, a null part yields nothing, and the SDT check throws
		// during enumeration rather than at the call.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts == null)
				yield break;

			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
			{
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
			}

			Variable var = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(var, sdt);
			yield return new FormVariable(var, "Items");

			Variable varSdtItem = new Variable(varParts);
			// Item gets its type from the SDT level whose name is the SDT name followed by Item.
			CommonHelpers.DefineVariableOnSDTLevel(varSdtItem, sdt, sdt.Name + "Item");
			yield return new FormVariable(varSdtItem, "Item");

			Variable varXmlItems = new Variable(varParts) { Type = eDBType.VARCHAR };
			yield return new FormVariable(varXmlItems, "XMLItems");

			Variable varReload = new Variable(varParts) { Type = eDBType.Boolean };
			yield return new FormVariable(varReload, "SelectedGrid_Reload");

			Variable grvar = new Variable(varParts) { Type = eDBType.Boolean };
			yield return new FormVariable(grvar, "SelectedGrid_MultiRowItemSelected");

			Variable varLoadCount = new Variable(varParts) { Type = eDBType.INT };
			yield return new FormVariable(varLoadCount, "SelectedGrid_LoadCount");

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				Variable columnVariableCheckAll = new Variable(varParts) { Type = eDBType.Boolean };
				yield return new FormVariable(columnVariableCheckAll, "SelectedCheckAll");
			}
		}

		#endregion IVariablesGenerator

		// Reports each problem to output. Without a grid child, only that error is raised. With
		// one, it checks that the SDT root is a collection, that the grid has at least one key and
		// one shown variable, and that every key or shown variable has a same-named leaf item
		// directly under the SDT root. The first missing name stops validation and returns false
		// at once.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool resVal = true;
			if (this.ChildGridNode != null)
			{
				Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				if (!sdt.SDTStructure.Root.IsCollection)
				{
					output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, 
						MessageLevel.Error, 
						new FormDesignerPosition(this, Messages.SDT)));
					resVal = false;
				}

				bool bAtLeastOneKeyVar = false;
				bool bAnyVarVisible = false;

				foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
				{
					// The compound ORs mean a single key or shown variable anywhere in the grid
					// satisfies each check.
					bAtLeastOneKeyVar |= (varNode as IGridItem).IsSelectedKey();
					bAnyVarVisible |= varNode.ShouldShowInSelectedGrid();
				}

				if (!bAtLeastOneKeyVar)
				{
					output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, 
						MessageLevel.Error, 
						new FormDesignerPosition(ChildGridNode)));
					resVal = false;
				}

				if(!bAnyVarVisible)
				{
					output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, 
						MessageLevel.Error, 
						new FormDesignerPosition(ChildGridNode)));
					resVal = false;
				}

				foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
				{
					if ((varNode as IGridItem).IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
					{
						string varName = varNode.GetEffectiveVariableName();
						bool bFound = false;
						// Only top-level leaf items are searched, and String.Equals compares the
						// names case-sensitively.
						foreach (IStructureItem sdtItem in sdt.SDTStructure.Root.Items)
						{
							if (sdtItem.IsLeafItem && sdtItem is Jalnora.Genexus.Common.Parts.SDT.SDTItem && String.Equals(((Jalnora.Genexus.Common.Parts.SDT.SDTItem)sdtItem).Name, varName))
							{
								bFound = true;
								break ;
							}
						}
						if (!bFound)
						{
							output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, varName),
								MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
					}
				}
			}
			else
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound,
					MessageLevel.Error, new FormDesignerPosition(this)));
				resVal = false;
			}
			return resVal;
		}

		// One row of three labels naming the layout's cells, in the order the form renderers emit
		// them.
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
