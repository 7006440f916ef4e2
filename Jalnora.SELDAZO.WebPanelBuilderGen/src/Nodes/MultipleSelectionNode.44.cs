/*
 * Generates a multiple-selection pattern for a web panel designer. It lays out a source grid (this
 * node's child grid), Remove and Add image buttons, and a second grid that lists the selected
 * items. The selection is held in a collection variable typed on the chosen SDT. The generated
 * events read it back from a long-text XML variable with FromXml, change it, and write it back
 * with ToXml. The attribute ids declared on the class link three things: the Generate* methods
 * that emit each event's code text, the GetVariables declarations, and the two form builders
 * (classic GetWebForm and responsive GetAbstractWebForm). All generation assumes a grid is the
 * first child; InternalValidateData reports an error when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.Properties.HTMLSFL;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.ComponentModel;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, VariableDef and ControlDef gives an id and a name template in which
	// {InternalName} is replaced by this node's internal name. The code below resolves names by id
	// through GetEventNameFromId, GetVariableNameFromId and GetControlNameFromId, and the
	// BaseDesignerNodeMethodImplementer attributes use the same ids to attach bodies.
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Load")]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'")]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_AddMultipleSelection({InternalName})'")]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'")]
	[MethodDef("IsInCollection", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'IsInCollection({InternalName})'")]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Add({InternalName})'", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.IGenerableControl, ControlVisibilityType_Enum.Private, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Remove({InternalName})'", true)]
    [MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedCheckAll_{InternalName}.Click", true)]
    [VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Private, "SelectedCheckAll_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute
			("MultipleSelection",
			false,
			"LanviRa.Resources.Icons, WebPanel",
			typeof(Icons),
			InternalNameVisible = true,
			ChildrenOrdered = false)
	]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Private, "SelectedGridMultiRowItemSelected_{InternalName}")]
	[VariableDef("Item", VariableVisibilityType_Enum.Private, "{InternalName}Item", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Private, "XMLItems_{InternalName}", false)]
	[VariableDef("Items", VariableVisibilityType_Enum.Private, "{InternalName}Items", true)]
    [VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Private, "SelectedGridLoadCount_{InternalName}")]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Private, "Reload_{InternalName}")]
	[ControlDef("AddItem", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "{InternalName}_Add", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "SelectedGrid_{InternalName}")]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.IGenerableControl, ControlVisibilityType_Enum.Private, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.IGenerableControl, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.IGenerableControl, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.IGenerableControl, ControlVisibilityType_Enum.Private, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.IGenerableControl, ControlVisibilityType_Enum.Private, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
    public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		/// <summary>
		/// Must reference an SDT whose root is a collection. GetVariables throws otherwise, and
		/// InternalValidateData reports an error. Every selected key or shown column of the child
		/// grid must match a leaf member of that root by name.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject=false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		/// <summary>
		/// Visibility comes from IsVisibleProperty. When true, GetSelectedGrid wraps the selected
		/// grid in a "Section_Scroll" section sized by Width and Height.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		/// <summary>
		/// Shown only while Scroll is on. GetSelectedGrid skips an empty value instead of emitting
		/// an empty HEIGHT.
		/// </summary>
		[DefaultValue(NodePropertyDef_Height.DEFAULTVALUE)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue(NodePropertyDef_Width.DEFAULTVALUE)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		/// <summary>
		/// GetClassType resolves the value, and its string form becomes the selected grid's class
		/// in both the classic and the responsive layout.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("Grid_WorkWith")]
		[Description("Selected Grid Class")]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// When unset, the default comes from the designer settings through GetDefaultValue. The
		/// image's EntityKey string becomes the image source in both layouts.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(NodePropertyDef_AddItem.DEFAULTVALUE)]
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		/// <summary>
		/// Same defaulting and use as AddImage, but wired to the Remove event.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(NodePropertyDef_RemoveItem.DEFAULTVALUE)]
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		/// <summary>
		/// Turns on three things: the AllowDrag/AllowDrop grid flags, the Drop event body and the
		/// Drop parameter list. With it off, GenerateSelectedGridDropMethod and GetMethodParameters
		/// return null.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(NodePropertyDef_AllowDragAndDrop.DEFAULTVALUE)]
		[NodePropertyDefinition]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		/// <summary>
		/// Visible only under the smart devices generator. GetAbstractWebForm passes it to the
		/// outer responsive table.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Every case depends on the root WebFormNode's generator, so Scroll/Height/Width and
		/// ResponsiveSizes are never visible together. An unknown name throws, so each property
		/// tagged with BaseDesignerNodeVisibleResolver needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.SmartDevicesPanelDesigner;
				case "Height":
				case "Width":
					// Scroll is read from the property bag being edited, not from this node.
					// Example: Scroll true in the bag under a non-smart-devices generator shows
					// Height; Scroll false hides it under any generator.
					return propertyBag.GetPropertyValue<bool>("Scroll") && ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.SmartDevicesPanelDesigner;
				case "ResponsiveSizes":
					return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.SmartDevicesPanelDesigner;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Settings are read from the form designer part on each call. Every known name returns
		/// true with a value, and any other name throws instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings = (this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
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
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					// The literal is JSON holding one entry per scale ("sm" and "lg"). Each entry
					// has a single row of two cells, the second with width 8 and offset 0. The
					// converter turns it into a ResponsiveSizes value.
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Offers the three grid kinds only while no BaseGridNode child exists, and AttributesNode
		/// only while none exists. As a result the node holds at most one of each.
		/// </summary>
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

		/// <summary>
		/// The three "add grid" commands appear only on an empty node. The data-SDT command appears
		/// once a grid child exists.
		/// </summary>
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
		/// <summary>
		/// Sortable is always false, and the drag flags are added only with AllowDragAndDrop. A new
		/// dictionary is built per call because GetSelectedGrid clears and reuses it after starting
		/// the grid.
		/// </summary>
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			props.Add("Sortable", false);
			if (this.AllowDragAndDrop)
			{
				props.Add("AllowDrag", true);
				props.Add("AllowDrop", true);
			}
			return props;

		}
		/// <summary>
		/// Reads only the first child. The result is null when the node has no children or the
		/// first child is not a grid. The generators below use it directly, while
		/// InternalValidateData and the two form builders check for a grid first.
		/// </summary>
		private BaseGridNode ChildGridNode
		{
			get { return this.Children.Count > 0 ? this.Children[0] as BaseGridNode : null; }
		}

		/// <summary>
		/// Builds a one-row, three-cell HTML table: the source grid, the two action images, then
		/// the XMLItems variable with the selected grid. This matches the labels in GetRowsCells.
		/// The method throws when no grid child exists.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");

				sb.Append("<TD>");
				Dictionary<string, object> additionalProperties = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = (this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				// The alt attribute is added only for a non-empty tooltip. The tooltip is also
				// passed as the image's own argument.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
					additionalProperties.Add("alt", settings.RemoveImageTooltip);
				// Remove is emitted before Add. Each image's event name is the generated Remove or
				// Add event, so a click runs GenerateRemoveMethod's or GenerateAddMethod's code.
				sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(),
					this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, additionalProperties));
				additionalProperties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
					additionalProperties.Add("alt", settings.AddImageToolTip);
				sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(),
					this.GetEventNameFromId("Add"), settings.AddImageToolTip, additionalProperties));

				sb.Append("</TD>");
				sb.Append("<TD valign=\"top\">");
				// The generated events restore the selection from this variable and write it back,
				// so it carries the selection between events. AppendInitializationCode hides it.
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(this.GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
				return sb.ToString();
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		/// <summary>
		/// The outer section gets scroll sizing only when Scroll is set. The grid's first column is
		/// the row checkbox variable, followed by one read-only column per selected key or shown
		/// column. An AttributesNode child is rendered in its own section after the grid.
		/// </summary>
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridParameters = GetPropertiesForSelectedGrid();
			Dictionary<string, object> props = new Dictionary<string, object>();
			string section = string.Empty;
			if (Scroll)
			{
				if (!string.IsNullOrEmpty(Width))
					props.Add("WIDTH", this.Width);
				if (!string.IsNullOrEmpty(Height))
					props.Add("HEIGHT", this.Height);
				section = "Section_Scroll";
			}
			sb.Append(WebForm.BeginSection(string.Empty, section, props));
			WebPanelDesignerSettings settings = (this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// Wraps the grid in a one-row table whose first cell holds the SelectedCheckAll box.
			// The closing block after EndGrid tests the same condition, so the tags stay balanced.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}

			sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), ((ClassType)this.Theme).ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, gridParameters));
			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, string.Empty));
			// The grid-level flags were already consumed by BeginGrid, so the dictionary is reused
			// to mark each following column ColReadOnly.
			gridParameters.Clear();
			gridParameters.Add("ColReadOnly", true);

			foreach (IGridVariableNode child in this.ChildGridNode.GridVariables)
			{
				// Keys are included even when not shown: ShouldShowInSelectedGrid is passed as the
				// column's visibility. A hidden key column therefore still holds the values that
				// GenerateRemoveMethod matches rows on.
				if (child.IsSelectedKey() || child.ShouldShowInSelectedGrid())
					sb.Append(WebForm.GridVariable(child.SelectedVariableName, "Attribute_Grid", child.Description, child.ShouldShowInSelectedGrid(), gridParameters: gridParameters));
			}
			sb.Append(WebForm.EndGrid());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}
			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();

		}
		/// <summary>
		/// Responsive counterpart of GetWebForm with the same three parts. The source grid sits in
		/// a top-aligned cell. A nested table stacks Remove above Add in two rows. A last
		/// top-aligned cell holds a full-width table with XMLItems and the selected grid. The
		/// method throws when no grid child exists.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				WebPanelDesignerSettings settings = (this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty, -1, -1, string.Empty, "top"));
				sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> additionalProperties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					additionalProperties.Add("alt", settings.RemoveImageTooltip);
					additionalProperties.Add("title", settings.RemoveImageTooltip);
				}
				// Here the event is passed as an "eventGX" attribute. It is added whether or not a
				// tooltip exists, while alt and title are set only for a non-empty tooltip.
				additionalProperties.Add("eventGX", this.GetEventNameFromId("Remove"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), additionalProperties));

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				additionalProperties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					additionalProperties.Add("alt", settings.AddImageToolTip);
					additionalProperties.Add("title", settings.AddImageToolTip);
				}
				additionalProperties.Add("eventGX", this.GetEventNameFromId("Add"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), additionalProperties));

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty, -1, -1, string.Empty, "top"));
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
			else
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));

		}

		/// <summary>
		/// Row one of the container table holds the selected grid, wrapped in a check-all table
		/// when the child grid asks for one. A second row is added only when an AttributesNode
		/// child exists. The first column is the row checkbox with class "CheckBoxInGrid".
		/// </summary>
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			// GridParameters carries only the grid-level flags. props and controlInfoProperties
			// are assigned later for each column.
			Dictionary<string, object> GridParameters = GetPropertiesForSelectedGrid(), props, controlInfoProperties;

			sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				checkAllProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, string.Empty, null, checkAllProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}
			sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), ((ClassType)this.Theme).ToString(), string.Empty, string.Empty, GridParameters));

			controlInfoProperties = new Dictionary<string, object>();
			controlInfoProperties["ColumnClass"] = "LanviRaGridColumn";
			sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", string.Empty, gridParameters: controlInfoProperties));

			foreach (IGridVariableNode child in this.ChildGridNode.GridVariables)
			{
				if (child.IsSelectedKey() || child.ShouldShowInSelectedGrid())
				{
					props = new Dictionary<string, object>();
					// Only VariableNode children contribute their own column properties; other
					// kinds start from an empty dictionary. The four keys set next always
					// overwrite any values those properties supplied.
					if (child is VariableNode)
						props = ((VariableNode)child).GetPropertiesForGridVariable();
					props["ReturnOnClick"] = false;
					props["ColReadOnly"] = true;
					// Classes come from the child's extra-small, small, medium and large
					// visibility flags, joined with single spaces into one class string.
					props["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, child.ShowInExtraSmall, child.ShowInSmall, child.ShowInMedium, child.ShowInLarge).ToArray());
					// Unlike the classic layout, column visibility here follows the child's
					// Visible value rather than ShouldShowInSelectedGrid.
					props["ColVisible"] = child.Visible;
					sb.Append(WebLayout.SimpleGridVariable(child.SelectedVariableName, "Attribute_Grid", child.Description, gridParameters: props));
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

		/// <summary>
		/// One static method supplies the body of both user hooks, a single comment line. The
		/// generated Add, Remove and Drop code calls these hooks with Do after the collection has
		/// been updated.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		/// <summary>
		/// Returns null without drag and drop. Otherwise it restores Items and runs IsInCollection.
		/// If no item matches, it builds Item from the Drop parameters, appends it and writes
		/// XMLItems back. Then it clears the child grid's ItemSelected flag, calls
		/// U_AddMultipleSelection, and may add the grid's remove subroutine and refresh both grids.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			bool hasSmoothUX = false;
			if (AllowDragAndDrop)
			{
				hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();

				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
				sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("IsInCollection"));
				// InCollection is resolved on the root form node, not on this node. It is the flag
				// that the IsInCollection code just called sets.
				sb.AppendFormat("If not &{0}\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
				sb.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));
				foreach (IGridVariableNode child in this.ChildGridNode.GridVariables)
				{
					if (child.ShouldShowInSelectedGrid() || child.IsSelectedKey())
					{
						// Each member is copied from the variable named after the column, which is
						// the Drop parameter of the same name from GetMethodParameters. Example:
						// node "Prod" with column "Name" emits "&ProdItem.Name= &Name".
						sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), child.InternalName);
					}

				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
				sb.AppendLine("EndIf");

				sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
				sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
				// With the child grid's newer row selection, the grid appends its own remove-item
				// subroutine to this same body.
				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
					this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
				// Both grids are refreshed explicitly only when the root form uses smooth UX.
				if (hasSmoothUX)
				{
					sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
					sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
				}

				return sb.ToString();
			}
			else return null;



		}

		/// <summary>
		/// The body is empty. GenerateSelectedGridLoad calls this method once per rebuilt row, so
		/// any extra columns can be filled there.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return String.Empty;
		}

		/// <summary>
		/// With Reload False, the existing lines of the selected grid are simply loaded again. With
		/// Reload True, LoadCount runs from 1 upward and exits once it exceeds Items.Count, and
		/// each pass copies the selected columns from Items.Item(LoadCount) and loads one row.
		/// Example: 3 items give rows for counts 1, 2 and 3, then exit at 4.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();
			// The header check-all box starts unchecked on every load.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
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
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			foreach (IGridVariableNode child in this.ChildGridNode.GridVariables)
			{
				if (child.IsSelectedKey() || child.ShouldShowInSelectedGrid())
				{
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", child.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), child.InternalName);
				}
			}
			// The user hook runs after the column copies and before Load, so it can still set
			// other columns for the row.
			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");
			return sb.ToString();

		}

		/// <summary>
		/// Sets InCollection False, then scans Items. Each key's effective variable is compared
		/// with the item member of the same internal name, and the comparisons are joined with "
		/// And ", so every key must match. Example: keys Id and Code give "If &amp;Id =
		/// &amp;ProdItem.Id And &amp;Code = &amp;ProdItem.Code". InternalValidateData requires at
		/// least one key.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0} = False\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\tIf ");
			List<string> gridAttrEquations = new List<string>();
			foreach (IGridVariableNode child in this.ChildGridNode.GridVariables)
			{
				if (child.IsSelectedKey())
					gridAttrEquations.Add(String.Format("&{0} = &{1}.{2}", child.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), child.InternalName));
			}
			sb.AppendLine(String.Join(" And ", gridAttrEquations.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Restores Items. For each checked line of the selected grid, it finds the item whose key
		/// members equal that row's selected-key variables and removes it by index. Then it clears
		/// the checkbox, saves XMLItems, calls U_RemoveMultipleSelection and may refresh both
		/// grids.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// LoadCount is reused as the found index. Resetting it for each line ensures a line
			// with no matching item removes nothing.
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");
			List<string> gridAttrEquations = new List<string>();
			foreach (IGridVariableNode child in this.ChildGridNode.GridVariables)
			{
				if (child.IsSelectedKey())
					gridAttrEquations.Add(String.Format("&{0} = &{1}.{2}", child.SelectedVariableName, this.GetVariableNameFromId("Item"), child.InternalName));
			}
			sb.Append(String.Join(" And ", gridAttrEquations.ToArray()));
			// IndexOf gives the item's position, which Remove then takes as its argument. A result
			// of 0 is treated as not found by the test that follows.
			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			sb.Append("\r\n\t\t\t\texit");
			sb.Append("\r\n\t\t\tEndIf");
			sb.Append("\r\n\t\tEndFor");
			sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\t\tEndIf");
			sb.Append("\r\n\tEndIf");
			sb.Append("\r\nEndFor");
			sb.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));
			if (hasSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Both branches walk the child grid's selected rows with its multirow iterator and append
		/// one Item per row. The newer row-selection branch applies the configured selection scope,
		/// copies from each column's row-selection variable, and clears the selection per that
		/// scope. The classic branch copies from effective variable names and clears ItemSelected.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = (this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
				// The GetNext call before the loop loads the first row. The GetNext at the end of
				// the body advances, and the loop stops when MultiRowHasNext turns False.
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode child in this.ChildGridNode.GridVariables)
				{
					// In this branch a key or shown column without a row-selection variable is
					// skipped entirely.
					if ((child.ShouldShowInSelectedGrid() || child.IsSelectedKey()) && child.GenerateRowSelectionVariable)
					{
						sb.AppendLine("&" + GetVariableNameFromId("Item") + "." + child.InternalName + " = &" + child.GridRowSelectionVariableName);
					}
				}
				sb.AppendLine("&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", GetVariableNameFromId("Item"));

				foreach (IGridVariableNode child in this.ChildGridNode.GridVariables)
				{
					if (child.ShouldShowInSelectedGrid() || child.IsSelectedKey())
					{
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", GetVariableNameFromId("Item"), child.InternalName, child.GetEffectiveVariableName());
					}

				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("EndDo\r\n");

				sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}
			// XMLItems is written before the hook and again after it, so any change the hook makes
			// to Items is kept.
			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", GetEventNameFromId("U_AddMultipleSelection"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId("XMLItems"), GetVariableNameFromId("Items"));
			if (hasSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns null unless the new check-all is used. Otherwise each selected-grid row's
		/// checkbox is set to the header box's value wherever the two differ.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(String.Format("For Each Line in {0}", this.GetControlNameFromId("GridSelectedItems")));

				sb.AppendLine(String.Format("If &{0} <> &{1}", GetVariableNameFromId("SelectedCheckAll"), GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				sb.AppendLine(String.Format("&{0} = &{1} ", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), GetVariableNameFromId("SelectedCheckAll")));

				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			else
				return null;
		}

		/// <summary>
		/// Recomputes the header box from the rows: it starts True and any unchecked row sets it
		/// False. Example: rows True and False give False; an empty grid leaves it True.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("SelectedCheckAll")));
				sb.AppendLine(String.Format("For Each Line in {0}", this.GetControlNameFromId("GridSelectedItems")));
				sb.AppendLine(String.Format("If not &{0}", GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				sb.AppendLine(String.Format("&{0} = False", GetVariableNameFromId("SelectedCheckAll")));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// The Drop event signature takes one parameter per selected key or visible selected-grid column, for
		/// example "&amp;Name, &amp;Price". These are exactly the variables the Drop body reads.
		/// Without drag and drop, or for any other method, there are no parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!AllowDragAndDrop)
				return null;
			return method.InternalId == "SelectedGridDrop"
				? string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => ("&" + v.InternalName))) : null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// The check-all title code comes first. Items is then restored from XMLItems. Reload is
		/// set True so the next SelectedGridLoad rebuilds rows from Items instead of reloading
		/// existing lines. Finally the XML variable is hidden.
		/// </summary>
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");

		}

		/// <summary>
		/// Runs only when the new check-all is not used. It turns the row checkbox column's title
		/// into an HTML checkbox whose click calls checkallgrid with that variable's name. The
		/// class slot is filled with an empty string.
		/// </summary>
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		/// <summary>
		/// Yields nothing when varParts is null. A missing SDT or a non-collection root throws.
		/// Items is typed on the SDT and Item on its level named SDT name plus "Item"; for example,
		/// SDT "Product" gives level "ProductItem". The second argument of each FormVariable
		/// matches a VariableDef id on the class.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varParts)
		{
			if (varParts != null)
			{
				SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;
				if (sdt == null)
					throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
				if (!sdt.SDTStructure.Root.IsCollection)
					throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varParts);
				CommonHelpers.DefineVariableOnSDT(variable, sdt);
				yield return new FormVariable(variable, "Items");

				variable = new Jalnora.Genexus.Common.Variable(varParts);
				CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdt.Name + "Item");
				yield return new FormVariable(variable, "Item");

				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { Type = eDBType.LONGVARCHAR }, "XMLItems");
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { Type = eDBType.BOOLEAN }, "SelectedGrid_Reload");
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { Type = eDBType.BOOLEAN }, "SelectedGrid_MultiRowItemSelected");
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { Type = eDBType.INT }, "SelectedGrid_LoadCount");

				// SelectedCheckAll is declared only under the same condition that makes the
				// layouts and event code use it.
				if (this.ChildGridNode.ShouldGenerateNewCheckAll())
					yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varParts) { Type = eDBType.BOOLEAN }, "SelectedCheckAll");
			}
		}

		/// <summary>
		/// Checks four rules: the SDT root is a collection, at least one key exists, at least one
		/// column is shown, and each key or shown column matches a root leaf member. The first
		/// unmatched column adds its error and returns false at once, so later mismatches are not
		/// reported in that run. A missing grid adds one error.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;
			if (this.ChildGridNode != null)
			{
				SDT multipleSDT = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				if (!multipleSDT.SDTStructure.Root.IsCollection)
				{
					output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
					valid = false;
				}

				bool containsKey = false, containsVisibleVariable = false;
				foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
				{
					containsKey |= gridVariable.IsSelectedKey();
					containsVisibleVariable |= gridVariable.ShouldShowInSelectedGrid();
				}

				if (!containsKey)
				{
					output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
					valid = false;
				}
				if (!containsVisibleVariable)
				{
					output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
					valid = false;
				}

				foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
				{
					if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
					{
						string varName = gridVariable.GetEffectiveVariableName();
						bool found = false;
						foreach (ISDTStructureItem property in multipleSDT.SDTStructure.Root.Items)
						{
							// Only leaf SDTItem entries directly under the root are searched,
							// compared by exact case-sensitive name. Example: column "price" does
							// not match member "Price".
							if (property.IsLeafItem && property is SDTItem && string.Equals(((SDTItem)property).Name, varName))
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, varName), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
					}
				}
			}
			else
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				valid = false;
			}
			return valid;
		}

		/// <summary>
		/// One header row whose three labels match the three cells of the form layouts.
		/// </summary>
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
