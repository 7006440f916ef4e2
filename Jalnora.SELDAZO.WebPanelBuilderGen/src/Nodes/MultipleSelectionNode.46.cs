/*
 * Builds a multiple-selection element for a web panel: the user's source grid, Add and Remove
 * image buttons, and a second grid that lists the chosen rows, backed by an SDT collection.
 * GetWebForm emits a table-based layout and GetAbstractWebForm emits a responsive one, while the
 * methods marked with BaseDesignerNodeMethodImplementer emit the event code for add, remove, drop,
 * load and check-all. The add, remove and drop handlers share state through the Items collection
 * and its XML copy in the hidden XMLItems variable: each one rebuilds Items with FromXml and
 * writes it back with ToXml. Initialization sets SelectedGrid_Reload so that the selected grid's
 * Load event rebuilds its rows from Items. Key columns of the source grid identify items for the
 * duplicate check and for removal, and InternalValidateData requires those columns to exist as
 * leaf fields of the SDT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Projections.Attributes;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef and MethodDef attributes declare the ids this node resolves
	// through GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId, each with a name
	// template built on {InternalName}. ChildrenOrdered is false, so the code reaches the grid and
	// attributes children through GetChildByType, apart from ChildGridNode, which reads index 0.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), ChildrenOrdered = false, InternalNameVisible = true)]
 
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("AddItem", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "{InternalName}_Add", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "SelectedGrid_{InternalName}", false)]
	
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]



	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Public, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Public, "{InternalName}Item", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Public, "XMLItems_{InternalName}", false)]
	[VariableDef("Items", VariableVisibilityType_Enum.Public, "{InternalName}Items", true)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Public, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Public, "Reload_{InternalName}", false)]
	
 
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Public, "SelectedCheckAll_{InternalName}", false)]

	
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("Remove", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'Remove({InternalName})'", true)]
	[MethodDef("Add", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'Add({InternalName})'", true)]
	[MethodDef("IsInCollection", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'IsInCollection({InternalName})'", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Load", false)]
	
	[MethodDef("SelectedClick", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false)]

	[MethodDef("CheckAll", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "&SelectedCheckAll_{InternalName}.Click", true)]

	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// This is the collection SDT that defines the Items and Item variables. GetVariables
		// throws and InternalValidateData reports an error when the reference does not resolve to
		// an SDT whose root is a collection.
		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone=false, AllowMissingObject=false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// When true, the classic layout wraps the selected grid in a section with class
		// Section_Scroll and passes on the Width and Height values. IsVisibleProperty hides this
		// property under the SmoothUX generator.
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Accepted only in the form MeasureValidResolver allows. The value becomes the HEIGHT
		// section parameter, and only when Scroll is on and the value is not empty.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Follows the same rules as Height, but the value is passed as the WIDTH section
		// parameter.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// This class is given to the selected-items grid in both layouts through Theme.ToString().
		// It defaults to Grid_WorkWith.
		[NodePropertyDefinition()]
		[DefaultValue("Grid_WorkWith")]
		[Description("Selected Grid Class")]
		[Category("Appearance")]
		public ClassType Theme
		{
			// The value is read through GetClassType rather than GetPropertyValue, while the
			// setter stores it in the same way as the other properties.
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// The default comes from the designer settings through GetDefaultValue. Both layouts
		// dereference EntityKey, so the property must hold an image reference when markup is
		// generated.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// The default comes from WebPanelDesignerSettings.RemoveImage. The image is rendered
		// before the Add image in both layouts.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// This flag gates three things: the AllowDrag and AllowDrop grid properties, the body of
		// the SelectedGridDrop event, and that event's parameter list. When it is false, the drop
		// method and its parameters both come back as null.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Only the responsive layout reads this, passing it to the outer responsive table. The
		// default is the JSON literal that GetDefaultValue parses.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#region INodeIsVisibleProperty Members

		// Decides which designer properties are shown, based on the web form generator of the root
		// WebFormNode. Scroll is shown only for non-SmoothUX forms. Width and Height also need
		// Scroll to be true in the property bag. ResponsiveSizes is shown only for SmoothUX. Any
		// other name throws, so each new property that gets a visible resolver needs its own
		// branch here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Scroll")
			{
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX);
			}
			else if (propertyName == "Width" || propertyName == "Height")
			{
				// The property bag is read here, rather than this.Scroll, so that the visibility
				// follows the value currently being edited.
				return (propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX);
			}
			else if (propertyName == "ResponsiveSizes")
			{
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmoothUX);
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region INodeGetDefaultValue Members

		// Supplies the defaults for properties that carry a default-value resolver. The images and
		// the drag-and-drop flag are copied from the designer settings, and ResponsiveSizes is
		// built from a fixed JSON string. Any other property name throws
		// WebPanelDesignerException, and the method never returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			if (propertyName == "AddImage")
			{
				value = settings.AddImage;
				return true;
			}
			else if (propertyName == "RemoveImage")
			{
				value = settings.RemoveImage;
				return true;
			}
			else if (propertyName == "AllowDragAndDrop")
			{
				value = settings.AllowDragAndDrop;
				return true;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				// The JSON holds two scales. On sm there is one row of two cells, the first with
				// width 50 and the second with width 8 and offset 0. On lg the first cell is an
				// empty object and the second again has width 8 and offset 0.
				ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
				value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
				return true;
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		
		#endregion

		#region BaseDesignerNode Members

		// Grid types are offered only while no BaseGridNode child exists, and AttributesNode only
		// while none exists. This keeps the designer to at most one grid and one attributes child.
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

		#endregion

		#region IGetCommands Members

		// The three add-grid commands appear only when the node has no children at all, so a node
		// that holds only an AttributesNode offers none of them. The data-SDT command appears once
		// a grid child exists.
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

		#endregion

		#region GetWebForm


		// Builds the grid-level properties of the selected-items grid. Sortable is always false,
		// and AllowDrag and AllowDrop are both added as true only when AllowDragAndDrop is set.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> propertiesDictionary = new Dictionary<string, object>();
			propertiesDictionary.Add("Sortable", false);

			if (this.AllowDragAndDrop == true)
			{
				propertiesDictionary.Add("AllowDrag", true);
				propertiesDictionary.Add("AllowDrop", true);
			}

			return propertiesDictionary;

		}


		// This returns the first child cast to BaseGridNode, so it is null when that child is of
		// another type. Callers other than InternalValidateData rely on a grid being at index 0.
		private BaseGridNode ChildGridNode
		{
			get { return this.Children[0] as BaseGridNode; }
		}


		// Emits the classic layout as one table row with three cells: the source grid, the Remove
		// and Add image buttons, and the hidden XMLItems variable followed by the selected grid. A
		// missing grid child throws before any markup is built.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}

			StringBuilder sb = new StringBuilder();

			sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
			sb.Append("<TR>");

			sb.Append("<TD valign=\"top\">");
			sb.Append(ChildGridNode.GetWebForm(webFormPart));
			sb.Append("</TD>");

			sb.Append("<TD>");
			Dictionary<string, object> propertiesDictionary = new Dictionary<string, object>();
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// The alt attribute is added only when a tooltip is configured. The tooltip is also
			// passed as an argument to WebForm.Image.
			if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
			{
				propertiesDictionary.Add("alt", settings.RemoveImageTooltip);
			}

			sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, propertiesDictionary));

			// A new dictionary is created for the Add image, so the Remove image's alt value
			// cannot carry over to it.
			propertiesDictionary = new Dictionary<string, object>();

			if (!string.IsNullOrEmpty(settings.AddImageToolTip))
			{
				propertiesDictionary.Add("alt", settings.AddImageToolTip);
			}

			sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, propertiesDictionary));

			sb.Append("</TD>");

			sb.Append("<TD valign=\"top\">");
			// The XMLItems variable is placed on the form, so the serialized Items collection
			// travels with the page between events. AppendInitializationCode hides it.
			sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
			sb.Append(GetSelectedGrid(webFormPart));
			sb.Append("</TD>");

			sb.Append("</TR>");
			sb.Append(WebForm.EndTable());

			return sb.ToString();
		}

		// Emits the selected-items grid for the classic layout inside a section that scrolls when
		// Scroll is set. The grid has a checkbox column first, then one read-only column for each
		// source-grid variable that is a key or is shown. When the new check-all style is used,
		// the grid sits beside a header checkbox in a wrapper table. An AttributesNode child, if
		// present, follows in its own section.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> propertiesDictionary = GetPropertiesForSelectedGrid();
			Dictionary<string, object> parametersDictionary = new Dictionary<string, object>();

			string sectionClass = string.Empty;

			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					parametersDictionary.Add("WIDTH", this.Width);
				}
				if (!string.IsNullOrEmpty(this.Height))
				{
					parametersDictionary.Add("HEIGHT", this.Height);
				}
				sectionClass = "Section_Scroll";
			}

			sb.Append(WebForm.BeginSection("", sectionClass, parametersDictionary));

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// The same condition opens the wrapper table here and closes it after EndGrid, so both
			// checks must keep the same result for the cell and table tags to balance.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}

			sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Alternative, null, null, propertiesDictionary));
			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			// The grid-level dictionary has already been passed to BeginGrid, so it is cleared and
			// reused to give every column ColReadOnly only.
			propertiesDictionary.Clear();
			propertiesDictionary.Add("ColReadOnly", true);

			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					// Key columns that are not shown are still emitted, with the visible flag set
					// to false. This gives the Load and Remove code a variable to read the key
					// from on each row.
					sb.Append(WebForm.GridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, variable.ShouldShowInSelectedGrid(), null, propertiesDictionary));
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
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}

			sb.Append(WebFormHelper.EndSection());

			return sb.ToString();
		}

		#endregion

		#region GetAbstractExpression


		// Emits the responsive layout. The outer responsive table follows ResponsiveSizes and has
		// three cells: the top-aligned source grid, a nested table with Remove above Add, and a
		// top-aligned table that holds the XMLItems variable and the selected grid. Like
		// GetWebForm, it throws when no grid child exists.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() == null)
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}

			StringBuilder sb = new StringBuilder();
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));


			sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			// Each image receives alt and title only when a tooltip is set. The eventGX entry,
			// which names the Remove or Add event, is added in every case.
			Dictionary<string, object> propertiesDictionary = new Dictionary<string, object>();

			if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
			{
				propertiesDictionary.Add("alt", settings.RemoveImageTooltip);
				propertiesDictionary.Add("title", settings.RemoveImageTooltip);
			}

			propertiesDictionary.Add("eventGX", this.GetEventNameFromId("Remove"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), propertiesDictionary));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			propertiesDictionary = new Dictionary<string, object>();

			if (!string.IsNullOrEmpty(settings.AddImageToolTip))
			{
				propertiesDictionary.Add("alt", settings.AddImageToolTip);
				propertiesDictionary.Add("title", settings.AddImageToolTip);
			}

			propertiesDictionary.Add("eventGX", this.GetEventNameFromId("Add"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), propertiesDictionary));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			sb.Append(GetAbstractSelectedGrid(webFormPart, settings));

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
			return sb.ToString();
		}

		// Emits the responsive selected-items grid inside a one-cell container table. An optional
		// header check-all wraps the grid, and an optional extra row holds the AttributesNode's
		// responsive form. Each column builds its own property dictionary, so the grid-level
		// dictionary from GetPropertiesForSelectedGrid is used only by BeginSimpleGrid.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> propertiesDictionary = GetPropertiesForSelectedGrid(), parametersDictionary;

			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				parametersDictionary = new Dictionary<string, object>();
				// labelPosition None keeps the check-all variable from rendering a caption next to
				// its checkbox.
				parametersDictionary["labelPosition"] = "None";
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, parametersDictionary));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, propertiesDictionary));

			parametersDictionary = new Dictionary<string, object>();
			parametersDictionary["ColumnClass"] = "LanviRaGridColumn";
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, parametersDictionary));

			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					propertiesDictionary = new Dictionary<string, object>();
					if (variable is VariableNode)
					{
						// A VariableNode's own grid properties are taken first. The four entries
						// set afterwards override any of the same keys, so the selected grid is
						// always read-only and never returns on click, whatever the source column
						// allows.
						propertiesDictionary = ((VariableNode)variable).GetPropertiesForGridVariable();
					}
					propertiesDictionary["ReturnOnClick"] = false;
					propertiesDictionary["ColReadOnly"] = true;
					// The responsive CSS classes for the column come from the variable's
					// ShowInExtraSmall through ShowInLarge flags and are joined with single spaces
					// into one ColumnClass value.
					propertiesDictionary["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, variable.ShowInExtraSmall, variable.ShowInSmall, variable.ShowInMedium, variable.ShowInLarge).ToArray());
					// Key-only columns are emitted with ColVisible false, so a row keeps its key
					// for removal without showing it.
					propertiesDictionary["ColVisible"] = variable.ShouldShowInSelectedGrid();
					sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, null, propertiesDictionary));
				}
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			// The attributes section is a second row of the container table and is emitted only
			// when an AttributesNode child exists.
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

		#region SubRutinas
		// One body serves both user hooks. The generated add and remove events call these hooks
		// after Items has been updated, and the body contains only a comment line for the user to
		// replace.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(@"// Use this subroutine to add functionality to the Add and Remove Actions");

			return sb.ToString();
		}
		#endregion

		#region Generate Subroutines

		// Emits the drop event of the selected grid. The event restores Items from XML, runs
		// IsInCollection, and appends a new Item built from the dropped values only when no
		// existing item has the same keys. It then clears the source grid's ItemSelected flag and
		// calls the add hook. When drag and drop is off it returns null, so no event body is
		// generated.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (AllowDragAndDrop)
			{
				bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

				StringBuilder sb = new StringBuilder();

				sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
				// InCollection is a variable of the root node, not of this node, so IsInCollection
				// and this event must both resolve it through the root.
				sb.AppendFormat("If not &{0}\r\n", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));

				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));  // Item = New()

				foreach (IGridVariableNode itemField in ChildGridNode.GridVariables)
				{
					if (itemField.ShouldShowInSelectedGrid() || itemField.IsSelectedKey())
					{
						// Fields are copied from &InternalName, which is the parameter name that
						// GetMethodParameters gives this event. If one naming rule changes, the
						// other has to change with it.
						sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), itemField.InternalName);
					}
				}

				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendLine("EndIf");

				sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));

				// When the new row selection applies, the source grid's remove-item subroutine
				// code is appended after the add hook.
				if (ChildGridNode.ShouldGenerateNewRowSelection())
				{
					ChildGridNode.GenerateRemoveItemSubroutine(sb);
				}

				// Under SmoothUX both grids are refreshed explicitly after Items has changed.
				if (hasSmoothUX)
				{
					sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
					sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));      // SelectedGrid.Refresh ()
				}

				return sb.ToString();
			}

			return null;
		}

		// LoadOtherColumns is a user method that the Load loop calls for each row. The generated
		// body is empty, so nothing extra is loaded unless the user adds code.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Emits the Load event of the selected grid. When SelectedGrid_Reload is False, the
		// existing grid lines are loaded again. Otherwise one row is loaded for each element of
		// Items. The new check-all style also resets the header checkbox to False on each load.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine("&" + GetVariableNameFromId("SelectedCheckAll") + " = False");
			}

			sb.AppendFormat("If &{0} = False", GetVariableNameFromId("SelectedGrid_Reload"));
			sb.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.Append("\r\n\t\tLoad");
			sb.Append("\r\n\tEndFor");
			sb.Append("\r\nElse");

			// SelectedGrid_LoadCount serves as a 1-based cursor. With two items it takes the
			// values 1 and 2 and loads two rows, then at 3 it is greater than Count and the loop
			// exits. With an empty collection the first value, 1, already exits, so no rows are
			// loaded.
			sb.AppendFormat("\r\n\t&{0} = 0", GetVariableNameFromId("SelectedGrid_LoadCount"));

			sb.Append("\r\n\tDo While True");

			sb.AppendFormat("\r\n\t\t&{0} += 1", GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", GetVariableNameFromId("SelectedGrid_LoadCount"), GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\texit");
			sb.AppendLine("\r\n\t\tEndIf");

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// In the new check-all style every rebuilt row starts unchecked, which keeps the
				// rows consistent with the header reset at the top of the event.
				sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}

			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					// Each key or shown column's selected-grid variable is set from the field of
					// the same InternalName in Items.Item at the cursor position, so the order of
					// the SDT fields does not matter.
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", new object[] { variable.SelectedVariableName, GetVariableNameFromId("Items"), GetVariableNameFromId("SelectedGrid_LoadCount"), variable.InternalName });
				}
			}

			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");

			sb.Append("\r\nEndIf");

			return sb.ToString();
		}

		// Emits a subroutine that sets the root's InCollection to True and leaves the loop at the
		// first Item whose key fields all equal the current values. For two keys A and B, the
		// generated condition is &<effective A> = &<Item>.A And &<effective B> = &<Item>.B.
		// InternalValidateData requires at least one key, because the text after If is made only
		// of these comparisons.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("&{0} = False\r\n", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
			sb.AppendFormat("For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			sb.Append("\tIf ");

			List<string> linesList = new List<string>();

			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey())
				{
					string fieldToValidate = string.Format("&{0} = &{1}.{2}", variable.GetEffectiveVariableName(), GetVariableNameFromId("Item"), variable.InternalName);
					linesList.Add(fieldToValidate);
				}
			}
			sb.AppendLine(string.Join(" And ", linesList.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
			sb.AppendLine("\t\texit");

			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");
			return sb.ToString();
		}

		// Emits the Remove event. For each checked line of the selected grid, it finds the Item
		// whose keys match that line's selected-grid variables and removes it by position. It then
		// clears the checkbox variable, serializes Items, calls the remove hook and, under
		// SmoothUX, refreshes both grids.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool generateWithAddRow = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// The cursor is reset to 0 before each search, so a line with no matching Item leaves
			// it at 0 and the guard below removes nothing. Because every line searches afresh by
			// key, earlier removals that shift positions do not cause the wrong item to be
			// removed.
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));

			sb.Append("\r\n\t\t\tIf ");
			List<string> linesList = new List<string>();
			foreach (IGridVariableNode variable in ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey())
				{
					string fieldToValidate = string.Format("&{0} = &{1}.{2}", variable.SelectedVariableName, GetVariableNameFromId("Item"), variable.InternalName);
					linesList.Add(fieldToValidate);
				}
			}
			sb.Append(string.Join(" And ", linesList.ToArray()));

			// IndexOf gives the position of the matched Item, and the Remove call below uses that
			// same number.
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

			if (generateWithAddRow)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));      // SelectedGrid.Refresh ()
			}
			return sb.ToString();
		}

		// Emits the Add event, which walks the source grid's multirow iterator and appends one
		// Item for each selected row, then serializes and calls the add hook. Unlike the drop
		// event it runs no IsInCollection check. The new row-selection branch applies the
		// configured selection scope, copies only fields that have a row-selection variable, and
		// clears the selection afterwards. The other branch copies from the effective variable
		// names and resets ItemSelected.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");  // Item = New()

				foreach (IGridVariableNode itemField in ChildGridNode.GridVariables)
				{
					// A field that is a key or is shown but has GenerateRowSelectionVariable false
					// is not copied in this branch, so its value stays as new() left it.
					if ((itemField.ShouldShowInSelectedGrid() || itemField.IsSelectedKey()) && itemField.GenerateRowSelectionVariable)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + itemField.InternalName + " = &" + itemField.GridRowSelectionVariableName);
					}
				}
				sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");

				BaseStandaloneAction.AppendMainClearSelectedItems(sb, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));  // Item = New()

				foreach (IGridVariableNode itemField in ChildGridNode.GridVariables)
				{
					if (itemField.ShouldShowInSelectedGrid() || itemField.IsSelectedKey())
					{
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), itemField.InternalName, itemField.GetEffectiveVariableName());
					}
				}

				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

			// Items is serialized before the add hook and again after it, so any change the hook
			// makes to Items also reaches XMLItems.
			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

			if (hasSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));      // SelectedGrid.Refresh ()
			}

			return sb.ToString();
		}



		#region SelectCheckall

		// Emits the click of the header check-all, which copies the header value into every row's
		// checkbox and writes only the rows that differ. It applies only in the new check-all
		// style and returns null otherwise.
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

		#endregion

		// Emits the click of a row checkbox, which works out the header state: it starts at True
		// and turns False as soon as any row is unchecked. For example, three rows with one
		// unchecked give False.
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

		#region IMethodsGenerator Members

		// Only the SelectedGridDrop event receives parameters, and only when drag and drop is
		// enabled. Every other method, and the drop event itself when the flag is off, gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (AllowDragAndDrop)
			{
				if (method.InternalId == "SelectedGridDrop")
				{
					// Shown columns and key columns become parameters, matching the fields the
					// code above assigns from "&InternalName".
					return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName).ToArray());
				}
			}
			return null;
		}

		// Returns false for every method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region Initialization Code

		// Emits the start-up code for this node: the check-all title script in the old style, the
		// restore of Items from XMLItems, a Reload flag of True so the next Load rebuilds its rows
		// from Items, and hiding of the XMLItems variable.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Applies only when the new check-all style is off. It sets the checkbox column's
		// TitleFormat to 1 and sets its Title to an HTML checkbox whose onClick calls checkallgrid
		// with this variable's name, using an empty class attribute.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (!ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		#endregion

		#region IVariablesGenerator Members

		// Declares the form variables that the generated code uses. Since this is an iterator, the
		// SDT check and its exception run only when enumeration starts. A null VariablesPart
		// yields nothing, and SelectedCheckAll is produced only in the new check-all style.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts == null)
			{
				yield break;
			}

			SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
			{
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);
			}

			Variable variable = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(variable, sdt);
			yield return new FormVariable(variable, "Items");

			// Item is typed on the SDT level named after the SDT with Item appended, so an SDT
			// named Products gives the level ProductsItem.
			variable = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdt.Name + "Item");
			yield return new FormVariable(variable, "Item");

			variable = new Variable(varParts);
			// XMLItems is a character variable because it holds the serialized Items collection
			// between events.
			variable.Type = eDBType.CHARACTER;
			yield return new FormVariable(variable, "XMLItems");

			variable = new Variable(varParts);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "SelectedGrid_Reload");

			variable = new Variable(varParts);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

			variable = new Variable(varParts);
			// SelectedGrid_LoadCount is numeric because it serves as both the Load cursor and the
			// index returned by IndexOf in Remove.
			variable.Type = eDBType.NUMERIC;
			yield return new FormVariable(variable, "SelectedGrid_LoadCount");

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				variable = new Variable(varParts);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "SelectedCheckAll");
			}
		}

		#endregion

		#region IBaseDesignerNodeValidation Members

		// Checks that a grid child exists and that the SDT resolves with a collection root. The
		// grid needs at least one key column and at least one shown column, and every key or shown
		// column's effective variable name must equal the name of a leaf SDTItem directly under
		// the root. Some failures stop at once, while the key, visibility and collection-root
		// errors are collected together.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;

			// Reading ChildGridNode here indexes Children[0], so a node whose first child is not a
			// grid fails this check even if a grid comes later.
			if (ChildGridNode == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				valid = false;
				return valid;
			}

			SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			// When the SDT reference does not resolve to an SDT, the error is reported and
			// validation stops here, as GetVariables also rejects a null object.
			if (sdt == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				return false;
			}
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				valid = false;
			}

			// Both flags are OR-accumulated over all the columns, so one key column and one shown
			// column are enough, and they may be the same column.
			bool hasKey = false, visibleVariables = false;
			foreach (IGridVariableNode variableField in ChildGridNode.GridVariables)
			{
				hasKey |= variableField.IsSelectedKey();
				visibleVariables |= variableField.ShouldShowInSelectedGrid();
			}

			if (!hasKey)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
				valid = false;
			}

			if (!visibleVariables)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(ChildGridNode)));
				valid = false;
			}

			foreach (IGridVariableNode gridColumn in ChildGridNode.GridVariables)
			{
				if (gridColumn.IsSelectedKey() || gridColumn.ShouldShowInSelectedGrid())
				{
					string variableName = gridColumn.GetEffectiveVariableName();
					bool isSDTField = false;
					foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
					{
						// string.Equals compares ordinally and is case-sensitive, so an effective
						// name CustomerId does not match a field CustomerID. Only leaf items at
						// the top level of the root are searched.
						if (item.IsLeafItem && item is SDTItem && string.Equals(((SDTItem)item).Name, variableName))
						{
							isSDTField = true;
							break;
						}
					}
					if (!isSDTField)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new FormDesignerPosition(this)));
						// Validation stops at the first column that has no matching SDT field, so
						// a single pass reports at most one such mismatch.
						return false;
					}
				}
			}

			return valid;
		}

		#endregion


		#region IGetRowsCells Members

		// Gives a single row with three cell captions, in the same order as the three cells that
		// both layouts emit.
		public string[][] GetRowsCells()
		{
			return new string[1][] { new string[3] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}

		#endregion

		#region IBaseDesignerNode Members

		// Returns a fixed help page identifier.
		public override int GetHelpPageId()
		{
			return 19930;
		}

		#endregion

	}
}
