/*
 * Builds a web panel designer node that pairs a source grid, which is its child grid node, with
 * Add and Remove image buttons and a second "selected items" grid. That selected grid is backed by
 * an SDT collection kept as XML in a hidden variable. Two form generators emit the markup: a
 * classic HTML table and an abstract responsive layout. The method implementers emit the event
 * code for Add, Remove, drop, grid load and the check-all boxes. The Add, Remove and drop handlers
 * each rebuild the Items collection with FromXml and write it back with ToXml, so XMLItems is the
 * state they share between requests. GetVariables declares the variables that this event code
 * refers to, and InternalValidateData checks that the grid's key and shown variables match the
 * SDT's leaf items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Resolvers;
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
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef ties one internal id constant below to a name
	// pattern in which {InternalName} stands for the node's internal name; the generators reach
	// controls, variables and events only through GetControlNameFromId, GetVariableNameFromId and
	// GetEventNameFromId with these ids.
	[ControlDef(MultipleSelectionNode.CONTAINER_TABLE_INTERNAL_ID, ControlType_Enum.Table, ControlVisibilityType_Enum.GeneratedInHtml, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef(MultipleSelectionNode.ADDITEM_IMAGE_INTERNAL_ID, ControlType_Enum.Control, ControlVisibilityType_Enum.GeneratedInHtml, "{InternalName}_Remove", true)]
	[ControlDef(MultipleSelectionNode.REMOVEITEM_IMAGE_INTERNAL_ID, ControlType_Enum.Control, ControlVisibilityType_Enum.GeneratedInHtml, "{InternalName}_Add", true)]
	[ControlDef(MultipleSelectionNode.GRIDSELECTEDITEMS_INTERNAL_ID, ControlType_Enum.Control, ControlVisibilityType_Enum.GeneratedInHtml, "SelectedGrid_{InternalName}", false)]
	[ControlDef(MultipleSelectionNode.RESPONSIVETABLE_MULTIPLESELECTION_INTERNAL_ID, ControlType_Enum.Table, ControlVisibilityType_Enum.GeneratedInHtml, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef(MultipleSelectionNode.RESPONSIVETABLE_SELECTEDITEMS_INTERNAL_ID, ControlType_Enum.Table, ControlVisibilityType_Enum.GeneratedInHtml, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef(MultipleSelectionNode.RESPONSIVETABLECONTAINER_SELECTEDITEMS_INTERNAL_ID, ControlType_Enum.Table, ControlVisibilityType_Enum.GeneratedInHtml, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef(MultipleSelectionNode.RESPONSIVETABLE_MAIN_INTERNAL_ID, ControlType_Enum.Table, ControlVisibilityType_Enum.GeneratedInHtml, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef(MultipleSelectionNode.RESPONSIVETABLE_ACTIONS_INTERNAL_ID, ControlType_Enum.Table, ControlVisibilityType_Enum.GeneratedInHtml, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[VariableDef(MultipleSelectionNode.SELECTEDGRIDCHECKALL_INTERNAL_ID, VariableVisibilityType_Enum.GeneratedInHtml, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef(MultipleSelectionNode.SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID, VariableVisibilityType_Enum.GeneratedInHtml, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef(MultipleSelectionNode.ITEM_INTERNAL_ID, VariableVisibilityType_Enum.GeneratedInHtml, "{InternalName}Item", true)]
	[VariableDef(MultipleSelectionNode.XMLITEMS_INTERNAL_ID, VariableVisibilityType_Enum.GeneratedInHtml, "XMLItems_{InternalName}", false)]
	[VariableDef(MultipleSelectionNode.ITEMS_INTERNAL_ID, VariableVisibilityType_Enum.GeneratedInHtml, "{InternalName}Items", true)]
	[VariableDef(MultipleSelectionNode.SELECTEDGRIDLOADCOUNT_INTERNAL_ID, VariableVisibilityType_Enum.GeneratedInHtml, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef(MultipleSelectionNode.SELECTEDGRIDRELOAD_INTERNAL_ID, VariableVisibilityType_Enum.GeneratedInHtml, "Reload_{InternalName}", false)]
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), ChildrenOrdered = false, InternalNameVisible = true)]
	[MethodDef(MultipleSelectionNode.GRIDLOAD_METHOD_INTERNAL_ID, MethodType_Enum.PublicEngineCall, MethodVisibilityType_Enum.GeneratedInHtmlOnly, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef(MultipleSelectionNode.GRIDDROP_METHOD_INTERNAL_ID, MethodType_Enum.PublicEngineCall, MethodVisibilityType_Enum.GeneratedInHtmlOnly, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef(MultipleSelectionNode.LOADOTHERCOLUMNS_METHOD_INTERNAL_ID, MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.GeneratedInHtmlAndInIntellisense, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef(MultipleSelectionNode.ISINCOLLECTION_METHOD_INTERNAL_ID, MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.GeneratedInHtmlOnly, "'IsInCollection({InternalName})'", false)]
	[MethodDef(MultipleSelectionNode.ADD_METHOD_INTERNAL_ID, MethodType_Enum.PublicEngineCall, MethodVisibilityType_Enum.GeneratedInHtmlOnly, "'Add({InternalName})'", true)]
	[MethodDef(MultipleSelectionNode.REMOVE_METHOD_INTERNAL_ID, MethodType_Enum.PublicEngineCall, MethodVisibilityType_Enum.GeneratedInHtmlOnly, "'Remove({InternalName})'", true)]
	[MethodDef(MultipleSelectionNode.SELECTEDCLICK_METHOD_INTERNAL_ID, MethodType_Enum.PublicEngineCall, MethodVisibilityType_Enum.GeneratedInHtmlOnly, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef(MultipleSelectionNode.SELECTEDCHECKALL_METHOD_INTERNAL_ID, MethodType_Enum.PublicEngineCall, MethodVisibilityType_Enum.GeneratedInHtmlOnly, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef(MultipleSelectionNode.REMOVEALLOTHERROWS_METHOD_INTERNAL_ID, MethodType_Enum.PrivateSubroutine, MethodVisibilityType_Enum.GeneratedInHtmlAndInIntellisense, "'U_RemoveMultipleSelection({InternalName})'", false)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Constant

		// These ids are the keys used by the attribute list on the class, so changing one here
		// without changing the matching attribute breaks the name lookups.
		public const string CONTAINER_TABLE_INTERNAL_ID = "TableGridContainerMultipleSelection";
		public const string ADDITEM_IMAGE_INTERNAL_ID = "AddItem";
		public const string REMOVEITEM_IMAGE_INTERNAL_ID = "RemoveItem";
		public const string SELECTEDGRIDCHECKALL_INTERNAL_ID = "SelectedCheckAll";
		public const string SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID = "SelectedGrid_MultiRowItemSelected";
		public const string ITEM_INTERNAL_ID = "Item";
		public const string XMLITEMS_INTERNAL_ID = "XMLItems";
		public const string ITEMS_INTERNAL_ID = "Items";
		public const string SELECTEDGRIDLOADCOUNT_INTERNAL_ID = "SelectedGrid_LoadCount";
		public const string SELECTEDGRIDRELOAD_INTERNAL_ID = "SelectedGrid_Reload";
		public const string GRIDSELECTEDITEMS_INTERNAL_ID = "GridSelectedItems";
		public const string RESPONSIVETABLE_MULTIPLESELECTION_INTERNAL_ID = "SelectedItemsMainTable";
		public const string RESPONSIVETABLE_SELECTEDITEMS_INTERNAL_ID = "SelectedItemsResponsiveTable";
		public const string RESPONSIVETABLECONTAINER_SELECTEDITEMS_INTERNAL_ID = "SelectedItemsResponsiveTableContainer";
		public const string RESPONSIVETABLE_MAIN_INTERNAL_ID = "MainMultipleSelectionResponsiveTable";
		public const string RESPONSIVETABLE_ACTIONS_INTERNAL_ID = "MultipleSelectionActionsContainerResponsiveTable";

		// Method ids that the BaseDesignerNodeMethodImplementer attributes below map to the
		// generator methods producing each event's body.
		public const string ADD_METHOD_INTERNAL_ID = "Add";
		public const string REMOVE_METHOD_INTERNAL_ID = "Remove";
		public const string SELECTEDCLICK_METHOD_INTERNAL_ID = "SelectedClick";
		public const string SELECTEDCHECKALL_METHOD_INTERNAL_ID = "CheckAll";
		public const string GRIDLOAD_METHOD_INTERNAL_ID = "SelectedGridLoad";
		public const string GRIDDROP_METHOD_INTERNAL_ID = "SelectedGridDrop";
		public const string LOADOTHERCOLUMNS_METHOD_INTERNAL_ID = "LoadOtherColumns";
		public const string REMOVEALLOTHERROWS_METHOD_INTERNAL_ID = "U_RemoveMultipleSelection";
		// The two user hook subroutines: the Add and drop code ends with "Do" on
		// ADDMULTIPLESELECTION, and the Remove code ends with "Do" on REMOVEALLOTHERROWS, so
		// custom logic can run after the collection changes.
		public const string ADDMULTIPLESELECTION_METHOD_INTERNAL_ID = "U_AddMultipleSelection";
		public const string ISINCOLLECTION_METHOD_INTERNAL_ID = "IsInCollection";


        #endregion

        #region Properties
		// Must reference an SDT whose root is a collection; GetVariables throws and
		// InternalValidateData reports an error otherwise, and the grid's key and shown variables
		// must match its root leaf item names.
		[NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Shown only outside the abstract generator, as IsVisibleProperty decides; when true,
		// GetSelectedGrid wraps the selected grid in a Section_Scroll section sized by Width and
		// Height.
		[NodePropertyDefinition, DefaultValue(false), BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Appearance")]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Measure string for the scroll section; an empty value leaves the HEIGHT attribute out
		// rather than writing an empty one.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), BaseDesignerNodeVisibleResolver("Scroll"), DefaultValue(""), Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Measure string for the scroll section; an empty value leaves the WIDTH attribute out.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), BaseDesignerNodeVisibleResolver("Scroll"), DefaultValue(""), Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Used as the selected grid's class name by both the classic and the abstract generator.
		[NodePropertyDefinition, DefaultValue("Grid_WorkWith"), Category("Appearance"), Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// Defaults come from the designer settings through GetDefaultValue; its EntityKey is
		// written as the image source of the Add button.
		[NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// Defaults from the designer settings; its EntityKey is the image source of the Remove
		// button in both layouts.
		[NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// When true, the selected grid gets AllowDrag and AllowDrop, the drop event gets a body,
		// and GetMethodParameters gives it a parameter list; when false, all three are left out.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Visible only under the abstract generator and passed to the main responsive table; its
		// default is the JSON layout built in GetDefaultValue.
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region INodeIsVisibleProperty
		// Answers only for Scroll, Height, Width and ResponsiveSizes and throws for any other
		// name, so a property that gets a BaseDesignerNodeVisibleResolver also needs a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Scroll")
			{
				// The root element is cast to WebFormNode to read which generator the form uses;
				// Scroll is offered only when it is not the abstract one.
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
			}
			if (propertyName == "Height" ||
				propertyName == "Width")
			{
				// Height and Width are read against the supplied property bag, so they hide as
				// soon as Scroll is false there, whatever the generator.
				if (!propertyBag.GetPropertyValue<bool>("Scroll"))
				{
					return false;
				}
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
			}
			if (propertyName == "ResponsiveSizes")
			{
				// The inverse of Scroll: responsive sizes only matter when the abstract layout is
				// generated.
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region INodeGetDefaultValue
		// Gives the default for each property marked with BaseDesignerNodeDefaultValueResolver and
		// returns true; an unexpected name throws instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Settings are read on each call, so the image and drag-and-drop defaults follow the
			// current designer settings.
			WebPanelDesignerSettings p_settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName)
			{
				case "AddImage":
					value = p_settings.AddImage;
					return true;
				case "RemoveImage":
					value = p_settings.RemoveImage;
					return true;
				case "AllowDragAndDrop":
					value = p_settings.AllowDragAndDrop;
					return true;
				case "ResponsiveSizes":
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					// Two scales: "sm" has one row of two cells, the first width 50 and the second
					// width 8 with offset 0; "lg" leaves the first cell unsized and gives the
					// second width 8 with offset 0.
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region GetSupportChildsTypes
		// A grid type is offered only while no BaseGridNode child exists, and AttributesNode only
		// while none exists, so the designer adds at most one of each.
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
		#endregion

		#region GetCommands
		// With no children, three ways to create the grid are offered; once a grid child exists,
		// only data SDT generation is offered. A node holding just an AttributesNode gets no
		// command at all.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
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

		#region Web Form Generator.
		// Shared by both selected-grid generators and built fresh on each call, so GetSelectedGrid
		// can clear and reuse the result. Sorting is always off; the drag flags appear only with
		// AllowDragAndDrop.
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

		// Null when no grid child exists; the method generators below use it without a check, so
		// they expect validation to have passed.
		private BaseGridNode ChildGridNode
		{
			get
			{
				// The grid child is found by type, whatever its position among the children.
				return GetChildByType<BaseGridNode>();
			}
		}

		// Classic layout: a single table row with three cells holding the source grid, then the
		// Remove and Add images, then the hidden XMLItems variable with the selected grid. Without
		// a grid child it throws instead of returning markup.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				// The outer table takes the node's InternalName directly rather than a ControlDef
				// id.
				sb.Append(WebForm.BeginTable(base.InternalName, string.Empty));	//Begin Table
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");

				sb.Append(this.ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");
				sb.Append("<TD>");

				//Remove and add select button.
				Dictionary<string, object> properties = new Dictionary<string, object>();

				WebPanelDesignerSettings controlsSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				// alt is added only for a non-empty tooltip, so an empty setting produces no empty
				// attribute.
				if (!string.IsNullOrEmpty(controlsSettings.RemoveImageTooltip))
				{
					properties.Add("alt", controlsSettings.RemoveImageTooltip);
				}

				// Remove is emitted before Add; the control name is formatted here as
				// "{InternalName}_Remove", and clicking raises the event resolved for
				// REMOVE_METHOD_INTERNAL_ID.
				sb.Append(WebForm.Image(string.Format("{0}_Remove", InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId(REMOVE_METHOD_INTERNAL_ID), controlsSettings.RemoveImageTooltip, properties));

				// A new dictionary keeps the Remove tooltip from being carried over to the Add
				// image.
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(controlsSettings.AddImageToolTip))
				{
					properties.Add("alt", controlsSettings.AddImageToolTip);
				}

				sb.Append(WebForm.Image(string.Format("{0}_Add", InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId(ADD_METHOD_INTERNAL_ID), controlsSettings.AddImageToolTip, properties));

				sb.Append("</TD>");
				sb.Append("<TD valign=\"top\">");
				// XMLItems holds the serialized selection that the Add, Remove and drop code reads
				// and writes; the initialization code hides it at run time.
				sb.Append(WebForm.Variable(this.GetVariableNameFromId(XMLITEMS_INTERNAL_ID)));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
				return sb.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}
		}
		// Builds the selected grid inside a section: an optional scroll class and size, an
		// optional check-all table around the grid, one checkbox column plus the key and shown
		// columns, and the AttributesNode form below when one exists.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionProperties = new Dictionary<string, object>();

			string sectionClass = string.Empty;
			// For example, Scroll true with Width "300px" and an empty Height adds only WIDTH and
			// uses class Section_Scroll; with Scroll false the class stays empty and no size is
			// set.
			if (Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					sectionProperties.Add("WIDTH", this.Width);
				}

				if (!string.IsNullOrEmpty(this.Height))
				{
					sectionProperties.Add("HEIGHT", this.Height);
				}

				sectionClass = "Section_Scroll";
			}

			sb.Append(WebForm.BeginSection(string.Empty, sectionClass, sectionProperties));

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			//CheckAll is ommited when there are no grid lines
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// Opens a table, a row, a check-all cell and the grid's cell; the same condition
				// further down closes them, so both tests must stay alike or the markup is
				// unbalanced.
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId(CONTAINER_TABLE_INTERNAL_ID), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());

				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId(SELECTEDGRIDCHECKALL_INTERNAL_ID), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());

				sb.Append(WebForm.BeginTableCell());
			}

			// The grid uses Theme as its class, a uniform back color and the Sortable or drag
			// flags from GetPropertiesForSelectedGrid.
			sb.Append(WebForm.BeginGrid(this.GetControlNameFromId(GRIDSELECTEDITEMS_INTERNAL_ID),
					Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.UNIFORM,
					null, null, properties));

			// The per-row selection checkbox is the first column; Remove and the check-all code
			// read it for each line.
			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId(SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID), null, string.Empty));

			// Clearing drops the Sortable and drag entries, so only ColReadOnly applies to the
			// data columns that follow.
			properties.Clear();
			properties.Add("ColReadOnly", true);

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				// Key columns are emitted even when not set to show, with ShouldShowInSelectedGrid
				// passed along as a flag, because Remove compares these selected-row key variables
				// against the collection.
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					sb.Append(WebForm.GridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, variable.ShouldShowInSelectedGrid(), null, properties));
				}
			}

			sb.Append(WebForm.EndGrid());

			// Closes the table opened by the matching check-all branch above.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}

			// An AttributesNode child is rendered in its own section under the grid.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}

			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}
		#endregion

		#region Abstract Web Form Generator

		// Responsive layout: a main table row with three cells holding the source grid, an actions
		// table with a Remove row above an Add row, and a full-width table with the XMLItems cell
		// and the selected grid. Without a grid child it throws.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();

				// Settings are read once and passed on to GetAbstractSelectedGrid.
				WebPanelDesignerSettings controlsSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				sb.Append(
					WebLayoutHelper.BeginResponsiveTable(
						this.ResponsiveSizes,
						this.GetControlNameFromId(RESPONSIVETABLE_MAIN_INTERNAL_ID),
						controlsSettings.MultipleSelectionContainerTableClass)); //begin main responsive table

				sb.Append(WebLayoutHelper.BeginTableRow()); //Begin Row
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top")); //Begin Cell

				sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));

				sb.Append(WebLayoutHelper.EndTableCell()); //End cell

				sb.Append(WebLayoutHelper.BeginTableCell()); //Begin Cell

				sb.Append(
					WebLayoutHelper.BeginResponsiveTable(
						null,
						this.GetControlNameFromId(RESPONSIVETABLE_ACTIONS_INTERNAL_ID),
						controlsSettings.MultipleSelectionActionsContainerTableClass)); //begin actions responsive table

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				//Remove Button	
				Dictionary<string, object> properties = new Dictionary<string, object>();

				if (!string.IsNullOrEmpty(controlsSettings.RemoveImageTooltip))
				{
					properties.Add("alt", controlsSettings.RemoveImageTooltip);
					properties.Add("title", controlsSettings.RemoveImageTooltip);
				}

				// eventGX carries the event name, and both alt and title get the tooltip, unlike
				// the classic layout, which sets only alt.
				properties.Add("eventGX", this.GetEventNameFromId(REMOVE_METHOD_INTERNAL_ID));

				// Unlike the classic layout, the control name comes from the REMOVEITEM id through
				// GetControlNameFromId.
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(REMOVEITEM_IMAGE_INTERNAL_ID), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				//Add Button		
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(controlsSettings.AddImageToolTip))
				{
					properties.Add("alt", controlsSettings.AddImageToolTip);
					properties.Add("title", controlsSettings.AddImageToolTip);
				}

				properties.Add("eventGX", this.GetEventNameFromId(ADD_METHOD_INTERNAL_ID));

				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(ADDITEM_IMAGE_INTERNAL_ID), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), properties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable()); //End actions responsive table

				sb.Append(WebLayoutHelper.EndTableCell());

				// BEGIN SELECTED ITEMS TABLE
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				// The selected items table always gets the full-width class.
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(RESPONSIVETABLE_MULTIPLESELECTION_INTERNAL_ID), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				//XMLItems
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(XMLITEMS_INTERNAL_ID)));

				sb.Append(WebLayoutHelper.EndTableCell());

				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(this.GetAbstractSelectedGrid(webFormPart, controlsSettings));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				//END SELECTED ITEMS TABLE

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable()); //End Main responsive table


				return sb.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}
		}

		// Builds a responsive container whose first row holds the selected grid, wrapped in a
		// check-all table when needed, and whose optional second row holds the AttributesNode form
		// inside its own responsive table.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> gridProperties = this.GetPropertiesForSelectedGrid();

			sb.Append(
				WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId(RESPONSIVETABLECONTAINER_SELECTEDITEMS_INTERNAL_ID), settings.MultipleSelectionSelectedItemsContainerTableClass)); //begin responsive container
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			//CheckAll is ommited when there are no grid lines
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// Opened only with the new check-all; the matching branch after the grid closes
				// the table, the row and the grid's cell.
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(CONTAINER_TABLE_INTERNAL_ID), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow()); //Begin check all row
				sb.Append(WebLayoutHelper.BeginTableCell()); //Begin check all cell

				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				// labelPosition None shows the check-all box with no caption beside it.
				checkAllProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(SELECTEDGRIDCHECKALL_INTERNAL_ID), settings.CheckAllClass, "", null, checkAllProperties));

				sb.Append(WebLayoutHelper.EndTableCell()); //End check all cell
				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId(GRIDSELECTEDITEMS_INTERNAL_ID), Theme.ToString(), string.Empty, string.Empty, gridProperties));

			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["ColumnClass"] = "LanviRaGridColumn";
			// The selection checkbox column comes first, with class CheckBoxInGrid.
			sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId(SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID), "CheckBoxInGrid", "", null, properties));

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					// A VariableNode starts from its own grid-variable properties, and the four
					// keys set next overwrite them, so these values always win.
					properties = new Dictionary<string, object>();

					if (variable is VariableNode)
					{
						properties = (variable as VariableNode).GetPropertiesForGridVariable();
					}

					properties["ReturnOnClick"] = false;
					properties["ColReadOnly"] = true;
					// The first two flags are false, and the last four come from the variable's
					// extra-small, small, medium and large visibility; the class names are joined
					// with spaces.
					properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, variable.ShowInExtraSmall, variable.ShowInSmall, variable.ShowInMedium, variable.ShowInLarge).ToArray());
					// Column visibility follows the variable's Visible property here, whereas the
					// classic layout passes ShouldShowInSelectedGrid.
					properties["ColVisible"] = variable.Visible;

					sb.Append(WebLayout.SimpleGridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, null, properties));
				}
			}
			sb.Append(WebLayout.EndSimpleGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow()); //End check all row
				sb.Append(WebLayoutHelper.EndTable());
			}

			// Closes the cell and row opened at the top of the container, whether or not the
			// check-all table was added.
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// The attributes row is added only when an AttributesNode child exists, nested in its
			// own named responsive table.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId(RESPONSIVETABLE_SELECTEDITEMS_INTERNAL_ID), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			sb.Append(WebLayoutHelper.EndResponsiveTable()); //End responsive container
			return sb.ToString();
		}

		#endregion

		#region IMethodsGenerator.Members		
		// Both user hook ids share this static implementer, which returns a single comment line as
		// the subroutine body for the developer to fill in.
		[BaseDesignerNodeMethodImplementer(ADDMULTIPLESELECTION_METHOD_INTERNAL_ID)]
		[BaseDesignerNodeMethodImplementer(REMOVEALLOTHERROWS_METHOD_INTERNAL_ID)]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		// Drop body: restore Items from XML, run IsInCollection, and when not found build an item
		// from the drop parameters and append it, then save to XML. After that it clears the
		// source grid's ItemSelected, runs the user add hook and optionally the grid's remove-item
		// code and refreshes. It returns null when drag-and-drop is off.
		[BaseDesignerNodeMethodImplementer(GRIDDROP_METHOD_INTERNAL_ID)]
		public string GenerateSelectedGridDropMethod()
		{
			if (!this.AllowDragAndDrop)
			{
				return null;
			}

			// With smooth UX the generated code refreshes both grids explicitly at the end.
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			// InCollection lives on the form root and is set by the IsInCollection subroutine, so
			// the check and its result share this one variable.
			string inCollectionVariable = this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection");

			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId(XMLITEMS_INTERNAL_ID), this.GetVariableNameFromId(ITEMS_INTERNAL_ID));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId(ISINCOLLECTION_METHOD_INTERNAL_ID));
			sb.AppendFormat("If not &{0}\r\n", inCollectionVariable);
			sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId(ITEM_INTERNAL_ID));
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey())
				{
					// The right side is the drop parameter named after the variable; with a
					// variable named CustomerId the line reads "&<Item>.CustomerId= &CustomerId",
					// matching the "&CustomerId" listed by GetMethodParameters.
					sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId(ITEM_INTERNAL_ID), variable.InternalName);
				}
			}
			sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId(ITEMS_INTERNAL_ID), this.GetVariableNameFromId(ITEM_INTERNAL_ID));
			sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId(XMLITEMS_INTERNAL_ID), this.GetVariableNameFromId(ITEMS_INTERNAL_ID));
			sb.AppendLine("EndIf");
			sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId(ADDMULTIPLESELECTION_METHOD_INTERNAL_ID));

			// When the grid uses the new row selection, its own remove-item subroutine code is
			// appended to the drop body.
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
			}

			if (hasSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId(GRIDSELECTEDITEMS_INTERNAL_ID));
			}

			return sb.ToString();
		}

		// Empty body for the per-row subroutine that GenerateSelectedGridLoad calls after copying
		// each item's values, so user code there can fill extra columns.
		[BaseDesignerNodeMethodImplementer(LOADOTHERCOLUMNS_METHOD_INTERNAL_ID)]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// When Reload is false, existing lines are loaded as they are; otherwise it walks Items
		// with a 1-based counter. For two items the counter reaches 1 and 2, loading each, and 3 >
		// 2 exits. An empty collection exits at once with no rows.
		[BaseDesignerNodeMethodImplementer(GRIDLOAD_METHOD_INTERNAL_ID)]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// The header box starts unchecked on each load when the new check-all is used.
				sb.AppendLine("&" + this.GetVariableNameFromId(SELECTEDGRIDCHECKALL_INTERNAL_ID) + " = False");
			}
			sb.AppendFormat("If &{0} = False", this.GetVariableNameFromId(SELECTEDGRIDRELOAD_INTERNAL_ID));
			sb.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId(GRIDSELECTEDITEMS_INTERNAL_ID));
			sb.Append("\r\n\t\tLoad");
			sb.Append("\r\n\tEndFor");
			sb.Append("\r\nElse");
			// The counter starts at 0 and is raised before the test, so the first item read is
			// Item(1).
			sb.AppendFormat("\r\n\t&{0} = 0", this.GetVariableNameFromId(SELECTEDGRIDLOADCOUNT_INTERNAL_ID));
			sb.Append("\r\n\tDo While True");
			sb.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId(SELECTEDGRIDLOADCOUNT_INTERNAL_ID));
			sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId(SELECTEDGRIDLOADCOUNT_INTERNAL_ID), this.GetVariableNameFromId(ITEMS_INTERNAL_ID));
			sb.Append("\r\n\t\t\texit");
			sb.AppendLine("\r\n\t\tEndIf");

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// Each loaded row starts with its selection checkbox cleared.
				sb.AppendLine("&" + this.GetVariableNameFromId(SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID) + " = False");
			}

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					// Copies the item's field into the selected grid's row variable; for example,
					// key CustomerId becomes "&<selected var> =
					// &<Items>.Item(&<count>).CustomerId".
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", variable.SelectedVariableName, this.GetVariableNameFromId(ITEMS_INTERNAL_ID), this.GetVariableNameFromId(SELECTEDGRIDLOADCOUNT_INTERNAL_ID), variable.InternalName);
				}
			}

			// Called after all fields are copied, so the user subroutine sees the current row's
			// values before Load adds it.
			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId(LOADOTHERCOLUMNS_METHOD_INTERNAL_ID));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");
			return sb.ToString();
		}

		// Sets InCollection to False, then loops Items and sets it True, exiting on the first item
		// whose keys all equal the source grid's current variables. With keys A and B the test
		// reads "&A = &<Item>.A And &B = &<Item>.B"; validation requires at least one key.
		[BaseDesignerNodeMethodImplementer(ISINCOLLECTION_METHOD_INTERNAL_ID)]
		public string GenerateIsInColletionMethod()
		{
			string inCollectionVariable = this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection");

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0} = False\r\n", inCollectionVariable);
			sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId(ITEM_INTERNAL_ID), this.GetVariableNameFromId(ITEMS_INTERNAL_ID));
			sb.Append("\tIf ");
			List<string> queryCondition = new List<string>();
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey())
				{
					// Compares the effective source variable, not the selected-grid variable,
					// because drop checks a row coming from the source grid.
					queryCondition.Add(string.Format("&{0} = &{1}.{2}", variable.GetEffectiveVariableName(), this.GetVariableNameFromId(ITEM_INTERNAL_ID), variable.InternalName));
				}
			}
			sb.AppendLine(string.Join(" And ", queryCondition.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", inCollectionVariable);
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");

			return sb.ToString();
		}

		// For each checked line in the selected grid, searches Items for the item with equal keys
		// and removes it by its index. Afterwards it clears the checkbox, saves to XML, runs the
		// user remove hook and refreshes both grids under smooth UX.
		[BaseDesignerNodeMethodImplementer(REMOVE_METHOD_INTERNAL_ID)]
		public string GenerateRemoveMethod()
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId(ITEMS_INTERNAL_ID), this.GetVariableNameFromId(XMLITEMS_INTERNAL_ID));
			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId(GRIDSELECTEDITEMS_INTERNAL_ID));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId(SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID));
			// The load-count variable is reused as the found index; the generated code treats 0 as
			// not found and skips removal then.
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId(SELECTEDGRIDLOADCOUNT_INTERNAL_ID));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId(ITEM_INTERNAL_ID), this.GetVariableNameFromId(ITEMS_INTERNAL_ID));
			sb.Append("\r\n\t\t\tIf ");
			List<string> queryCondition = new List<string>();
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey())
				{
					// The lookup is by key, not by line position, so removing an earlier item and
					// shifting the later ones does not make later checked lines remove the wrong
					// item.
					queryCondition.Add(string.Format("&{0} = &{1}.{2}", variable.SelectedVariableName, this.GetVariableNameFromId(ITEM_INTERNAL_ID), variable.InternalName));
				}
			}
			sb.Append(string.Join(" And ", queryCondition.ToArray()));
			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId(SELECTEDGRIDLOADCOUNT_INTERNAL_ID), this.GetVariableNameFromId(ITEMS_INTERNAL_ID), this.GetVariableNameFromId(ITEM_INTERNAL_ID));
			sb.Append("\r\n\t\t\t\texit");
			sb.Append("\r\n\t\t\tEndIf");
			sb.Append("\r\n\t\tEndFor");
			sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId(SELECTEDGRIDLOADCOUNT_INTERNAL_ID));
			sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId(ITEMS_INTERNAL_ID), this.GetVariableNameFromId(SELECTEDGRIDLOADCOUNT_INTERNAL_ID));
			sb.Append("\r\n\t\tEndIf");
			sb.Append("\r\n\tEndIf");
			sb.Append("\r\nEndFor");

			// Resets the checkbox variable after the loop.
			sb.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId(SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId(XMLITEMS_INTERNAL_ID), this.GetVariableNameFromId(ITEMS_INTERNAL_ID));
			sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId(REMOVEALLOTHERROWS_METHOD_INTERNAL_ID));

			if (hasSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId(GRIDSELECTEDITEMS_INTERNAL_ID));
			}

			return sb.ToString();
		}

		// Walks the source grid's multirow iterator (reset, get next, loop while HasNext) and
		// appends a new item per selected row. It saves to XML, runs the user add hook and saves
		// again, so changes the hook makes to Items are kept.
		[BaseDesignerNodeMethodImplementer(ADD_METHOD_INTERNAL_ID)]
		public string GenerateAddMethod()
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId(XMLITEMS_INTERNAL_ID), this.GetVariableNameFromId(ITEMS_INTERNAL_ID));

			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				// Scope code comes from AddActionRowSelectionScope; only variables with
				// GenerateRowSelectionVariable are copied, from their row-selection variables, and
				// AppendMainClearSelectedItems then clears the selection.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId(ITEM_INTERNAL_ID) + " = new()");
				foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
				{
					if ((variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey()) && variable.GenerateRowSelectionVariable)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId(ITEM_INTERNAL_ID) + "." + variable.InternalName + " = &" + variable.GridRowSelectionVariableName);
					}
				}
				sb.AppendLine("&" + this.GetVariableNameFromId(ITEMS_INTERNAL_ID) + ".Add(&" + this.GetVariableNameFromId(ITEM_INTERNAL_ID) + ")");
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Without the new row selection, values come from each variable's effective name,
				// and the source grid's ItemSelected is reset after the loop.
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId(ITEM_INTERNAL_ID));
				foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
				{
					if (variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey())
					{
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId(ITEM_INTERNAL_ID), variable.InternalName, variable.GetEffectiveVariableName());
					}
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId(ITEMS_INTERNAL_ID), this.GetVariableNameFromId(ITEM_INTERNAL_ID));
				sb.AppendFormat("\tDo {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

			// Serialized before the hook so the hook runs with XMLItems in step with Items.
			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId(XMLITEMS_INTERNAL_ID), this.GetVariableNameFromId(ITEMS_INTERNAL_ID));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId(ADDMULTIPLESELECTION_METHOD_INTERNAL_ID));
			// Serialized again after the hook to keep any changes it made to Items.
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId(XMLITEMS_INTERNAL_ID), this.GetVariableNameFromId(ITEMS_INTERNAL_ID));

			if (hasSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId(GRIDSELECTEDITEMS_INTERNAL_ID));
			}

			return sb.ToString();
		}

		// Sets every line's checkbox to the header box's value, assigning only where they differ;
		// it returns null, meaning no body, when the new check-all is not used.
		[BaseDesignerNodeMethodImplementer(SELECTEDCHECKALL_METHOD_INTERNAL_ID)]
		public string GenerateSelectedCheckAllClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("For Each Line in " + this.GetControlNameFromId(GRIDSELECTEDITEMS_INTERNAL_ID));
				sb.AppendLine("If &" + this.GetVariableNameFromId(SELECTEDGRIDCHECKALL_INTERNAL_ID) + " <> &" + this.GetVariableNameFromId(SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID));
				sb.AppendLine("&" + this.GetVariableNameFromId(SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID) + " = &" + this.GetVariableNameFromId(SELECTEDGRIDCHECKALL_INTERNAL_ID) + " ");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");

				return sb.ToString();
			}
			return null;
		}

		// Recomputes the header box: it starts True and any unchecked line sets it False. For
		// example, three lines with one unchecked give False; a grid with no lines leaves it True.
		[BaseDesignerNodeMethodImplementer(SELECTEDCLICK_METHOD_INTERNAL_ID)]
		public string GenerateSelectedClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("&" + this.GetVariableNameFromId(SELECTEDGRIDCHECKALL_INTERNAL_ID) + " = True");
				sb.AppendLine("For Each Line in " + this.GetControlNameFromId(GRIDSELECTEDITEMS_INTERNAL_ID));
				sb.AppendLine("If not &" + this.GetVariableNameFromId(SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID));
				sb.AppendLine("&" + this.GetVariableNameFromId(SELECTEDGRIDCHECKALL_INTERNAL_ID) + " = False");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");

				return sb.ToString();
			}
			return null;
		}


		// Only the drop event with drag-and-drop on gets parameters: each variable shown in the
		// selected grid becomes "&" plus its internal name, so CustomerId and CustomerName give
		// "&CustomerId, &CustomerName". All other events get null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!AllowDragAndDrop)
				return null;

			if (method.InternalId == GRIDDROP_METHOD_INTERNAL_ID)
				return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid()).Select(v => "&" + v.InternalName));

			return null;
		}

		// Returning false means the generated parameter list replaces whatever the user wrote.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region	 IVariablesGenerator Members
		// Startup code: the classic header checkbox when needed, then Items loaded from XMLItems,
		// Reload set True so the next grid load walks Items, and XMLItems hidden.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId(ITEMS_INTERNAL_ID) + ".FromXml(&" + this.GetVariableNameFromId(XMLITEMS_INTERNAL_ID) + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId(SELECTEDGRIDRELOAD_INTERNAL_ID) + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId(XMLITEMS_INTERNAL_ID) + ".Visible = False");
		}

		// Only when the new check-all is not used, the checkbox column's title becomes an HTML
		// checkbox whose onClick calls checkallgrid with the variable name.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			//Show the checkbox header single checkall.	
			if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", GetVariableNameFromId(SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID));
				// The title is concatenated from three literals so that the variable name ends up
				// single-quoted inside the onClick call; the class attribute is always written
				// empty.
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableNameFromId(SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID), string.Empty);
			}
		}

		// Declares the variables the generated code uses when a variables part is given: Items on
		// the SDT, Item on its level, and XMLItems, Reload, the row checkbox, the load counter
		// and, with the new check-all only, the header box. Because it uses yield, the exception
		// for a missing or non-collection SDT is raised while the result is enumerated.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts != null)
			{
				// The SDT reference is resolved in the model of the supplied variables part.
				SDT selectedSDT = SDT.GetKBObject(varParts.Model) as SDT;
				if (selectedSDT != null && selectedSDT.SDTStructure.Root.IsCollection)
				{
					Variable itemsVariable = new Variable(varParts);
					CommonHelpers.DefineVariableOnSDT(itemsVariable, selectedSDT);
					yield return new FormVariable(itemsVariable, ITEMS_INTERNAL_ID);

					Variable itemVariable = new Variable(varParts);
					// The item variable is typed on the SDT level whose name is the SDT name plus
					// "Item".
					CommonHelpers.DefineVariableOnSDTLevel(itemVariable, selectedSDT, selectedSDT.Name + "Item");
					yield return new FormVariable(itemVariable, ITEM_INTERNAL_ID);

					Variable xmlItemsVariable = new Variable(varParts);
					xmlItemsVariable.Type = eDBType.LONGVARCHAR;
					yield return new FormVariable(xmlItemsVariable, XMLITEMS_INTERNAL_ID);

					Variable reloadVariable = new Variable(varParts);
					reloadVariable.Type = eDBType.BOOLEAN;
					yield return new FormVariable(reloadVariable, SELECTEDGRIDRELOAD_INTERNAL_ID);

					Variable multiRowSelectedVariable = new Variable(varParts);
					multiRowSelectedVariable.Type = eDBType.BOOLEAN;
					yield return new FormVariable(multiRowSelectedVariable, SELECTEDGRIDMULTIROWSELECTED_INTERNAL_ID);

					Variable loadCountVariable = new Variable(varParts);
					loadCountVariable.Type = eDBType.NUMERIC;
					yield return new FormVariable(loadCountVariable, SELECTEDGRIDLOADCOUNT_INTERNAL_ID);

					if (this.ChildGridNode.ShouldGenerateNewCheckAll())
					{
						Variable checkAllVariable = new Variable(varParts);
						checkAllVariable.Type = eDBType.BOOLEAN;
						yield return new FormVariable(checkAllVariable, SELECTEDGRIDCHECKALL_INTERNAL_ID);
					}
				}
				else
				{
					throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
				}
			}
		}

        #endregion

		// A missing grid gives one error and stops at once. Otherwise it checks the collection
		// root, then requires at least one key and one shown variable, then matches names; the
		// first variable with no matching leaf item adds an error and returns false, so later
		// mismatches are not reported.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool returnValue = true;

			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
				returnValue = false;
			}

			bool hasKey = false, hasSelectedVariables = false;
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				// Using |= across all variables means a single key or shown variable anywhere in
				// the grid is enough.
				hasKey |= variable.IsSelectedKey();
				hasSelectedVariables |= variable.ShouldShowInSelectedGrid();
			}

			if (!hasKey)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				returnValue = false;
			}

			if (!hasSelectedVariables)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				returnValue = false;
			}

			foreach (IGridVariableNode gridVariable in this.ChildGridNode.GridVariables)
			{
				if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
				{
					string variableName = gridVariable.GetEffectiveVariableName();
					bool variableNameMatches = false;
					// Only leaf SDTItem entries directly under the root are searched, and
					// string.Equals compares ordinally, so CustomerId does not match an item named
					// CustomerID.
					foreach (ISDTStructureItem item in sdt.SDTStructure.Root.Items)
					{
						if (item.IsLeafItem && item is SDTItem)
						{
							if (string.Equals((item as SDTItem).Name, variableName))
							{
								variableNameMatches = true;
								break;
							}
						}
					}
					if (!variableNameMatches)
					{
						output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				}
			}
			return returnValue;
		}

		#region IRowsCells Members

		// One row of three cell labels, in the same order as the three cells of the generated
		// layouts.
		public string[][] GetRowsCells()
		{
			return new string[][]{
				new string[]{
					"Original Grid",
					"Selector Buttons",
					"Selected Grid"
				}
			};
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
