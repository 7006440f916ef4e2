/*
 * Models a multiple-selection control for a web panel designer: one child grid, an optional
 * AttributesNode, Remove and Add image buttons, and a second grid listing the chosen items.
 * GetWebForm and GetAbstractWebForm emit the markup, the methods tagged
 * BaseDesignerNodeMethodImplementer emit the event code, and GetVariables declares the variables
 * both reach through the ids in the class attributes. The chosen items live in an SDT collection
 * that each event reads from the XMLItems form variable with FromXml and writes back with ToXml.
 * Rows are matched on grid variables flagged as selected keys, and InternalValidateData checks
 * that keys and shown variables exist as SDT leaf fields.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Usings
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Diagnostics;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Collections;
	using Artech.Common.Diagnostics;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Collections;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Helpers.Types;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Collections;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Entities;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Properties.HTMLSFL;
	using Artech.Genexus.Common.Resolvers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Diagnostics;
	using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyResolvers;
	using Jalnora.SELDAZO.Common.Helpers;

	using LanviRa.Resources;
	#endregion

	// The ControlDef, MethodDef and VariableDef attributes declare the ids that the code below
	// resolves with GetControlNameFromId, GetEventNameFromId and GetVariableNameFromId, each with
	// a name pattern containing {InternalName}. An id used in a lookup string below must match an
	// id declared here, so renaming one means renaming every lookup that uses it.
	[NodeDefinition("MultipleSelection",
		false,
		"LanviRa.Resources.Icons, WebPanel",
		typeof(Icons),
		InternalNameVisible = true,
		ChildrenOrdered = false)]
	[ControlDef("AddItem", ControlType_Enum.Button, ControlVisibilityType_Enum.Controllable, "{InternalName}_Remove", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Button, ControlVisibilityType_Enum.Controllable, "SelectedGrid_{InternalName}", false)]
	[MethodDef("IsInCollection", MethodType_Enum.Function, MethodVisibilityType_Enum.Controllable, "'IsInCollection({InternalName})'", false)]
	[MethodDef("SelectedClick", MethodType_Enum.Poll, MethodVisibilityType_Enum.Controllable, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.Poll, MethodVisibilityType_Enum.Controllable, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Poll, MethodVisibilityType_Enum.Controllable, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Poll, MethodVisibilityType_Enum.Controllable, "SelectedGrid_{InternalName}.Drop", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Controllable, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Controllable, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[MethodDef("Remove", MethodType_Enum.Poll, MethodVisibilityType_Enum.Controllable, "'Remove({InternalName})'", true)]
	[MethodDef("Add", MethodType_Enum.Poll, MethodVisibilityType_Enum.Controllable, "'Add({InternalName})'", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Controllable, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Controllable, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Button, ControlVisibilityType_Enum.Controllable, "{InternalName}_Add", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Controllable, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Controllable, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Controllable, "Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Controllable, "SelectedGridLoadCount_{InternalName}", false)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Controllable, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Controllable, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Controllable, "{InternalName}Item", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.Controllable, "{InternalName}Items", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Controllable, "XMLItems_{InternalName}", false)]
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

		// Must reference an SDT whose root is a collection. GetVariables throws and
		// InternalValidateData reports an error otherwise. Its root leaf items must also be named
		// like the effective names of the grid's key and shown variables, because the generated
		// code copies values field by field between the grid and the collection items.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return base.GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		// Visibility is decided by IsVisibleProperty, which shows this only when the root form
		// does not use the Standard generator. When true, GetSelectedGrid wraps the selected grid
		// in a section with the Section_Scroll attribute and the optional Width and Height.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return base.GetPropertyValue<bool>("Scroll"); }
			set { this.SetPropertyValue("Scroll", value); }
		}

		// Shown only when Scroll is set in the property bag and the generator is not Standard. An
		// empty value adds no HEIGHT entry to the section, so the section gets no height of its
		// own.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Height
		{
			get { return base.GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Width
		{
			get { return base.GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		// Passed as the class name of the selected-items grid in both the standard and the
		// abstract rendering.
		[NodePropertyDefinition]
		[DefaultValue("Grid_WorkWith")]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		// The default comes from the AddImage setting of WebPanelDesignerSettings through
		// GetDefaultValue. Its EntityKey is the image source of the Add button in both renderings,
		// so the reference must resolve to a valid object when the form is generated.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("AddImage"); }
			set { this.SetPropertyValue("AddImage", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { this.SetPropertyValue("RemoveImage", value); }
		}

		// When false, the selected grid gets no AllowDrag or AllowDrop property, and both
		// GenerateSelectedGridDropMethod and GetMethodParameters return null, so no drop handler
		// or parameter list is produced.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return base.GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { this.SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Visible only for the Standard generator, the reverse of Scroll, Height and Width.
		// GetAbstractWebForm passes it to the outer responsive table, and its default is built in
		// GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}


		#endregion

		// Scroll, Height and Width are offered only for non-Standard generators, and
		// ResponsiveSizes only for Standard, so each node shows one sizing model. Any other name
		// throws, so a new property marked with BaseDesignerNodeVisibleResolver needs its own
		// branch here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Scroll")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Standard;
			else if ((propertyName == "Height") || (propertyName == "Width"))
			{
				// Scroll is read from the property bag rather than from this.Scroll, so Height and
				// Width follow the value being edited. With Scroll off they are hidden whatever
				// the generator is.
				if (!propertyBag.GetPropertyValue<bool>("Scroll"))
					return false;

				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Standard;
			}
			else if (propertyName == "ResponsiveSizes")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Standard;
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Each handled name sets value and returns true. The image and drag-and-drop defaults are
		// copied from the part's WebPanelDesignerSettings when the default is resolved, so
		// changing those settings changes the defaults that nodes pick up. Unknown names throw
		// instead of returning false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "AddImage")
			{
				value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AddImage;
				return true;
			}
			else if (propertyName == "RemoveImage")
			{
				value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).RemoveImage;
				return true;
			}
			else if (propertyName == "AllowDragAndDrop")
			{
				value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AllowDragAndDrop;
				return true;
			}
			else if (propertyName == "ResponsiveSizes")
			{
				// The JSON defines two scales, sm and lg, each with one row of two cells. The
				// second cell has width 8 and offset 0 on both scales. The first cell has width 50
				// on sm and no size on lg.
				ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
				value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
				return true;
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// A node accepts at most one grid, of any of the three kinds, and at most one
		// AttributesNode. For example, a node that already has a grid but no attributes yields
		// only AttributesNode. A node that has both yields nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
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

		// The three commands that create a grid are offered only while the node has no children at
		// all, so an AttributesNode on its own also hides them. CommandGenerateDataSDT appears
		// once a grid child exists.
		[MethodImpl(MethodImplOptions.NoInlining)]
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

		// Every call builds a new dictionary. GetSelectedGrid clears and refills the one it gets,
		// so callers must not share an instance. Sortable is always false, and the drag and drop
		// flags are added together or not at all.
		[MethodImpl(MethodImplOptions.NoInlining)]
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

		// The grid child is found by type. GetSupportChildsTypes also allows an AttributesNode
		// child, which may come before the grid.
		private BaseGridNode ChildGridNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetChildByType<BaseGridNode>(); }
		}

		#region GetWebForm

		// Renders one table row with three cells: the child grid, the Remove and Add buttons, and
		// the XMLItems variable followed by the selected grid. Throws when no grid child exists.
		// The button ids are formatted here directly, not through GetControlNameFromId.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			BaseGridNode gridNode = this.GetChildByType<BaseGridNode>();

			if (gridNode != null)
			{
				StringBuilder sb = new StringBuilder();

				//This table wraps both the selector buttons and the Selected Entries column
				sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(this.ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");
				sb.Append("<TD>");

				//Add Remove Button
				Dictionary<string, object> properties = new Dictionary<string, object>();

				// The tooltip becomes an alt attribute only when non-empty. It is also passed
				// separately as the image's text argument, whether or not it is empty.
				if (string.IsNullOrEmpty(((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).RemoveImageTooltip) == false)
				{
					properties.Add("alt", ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).RemoveImageTooltip);
				}

				// The button is bound to the event of the Remove method id, whose body
				// GenerateRemoveMethod produces. The Add button below is bound the same way to
				// GenerateAddMethod.
				sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).RemoveImageTooltip, properties));

				// Add add button
				properties = new Dictionary<string, object>();

				if (string.IsNullOrEmpty(((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AddImageToolTip) == false)
				{
					properties.Add("alt", ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AddImageToolTip);
				}

				sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AddImageToolTip, properties));

				sb.Append("</TD>");
				// Computed xml with the selected items
				sb.Append("<TD valign=\"top\">");
				// XMLItems has to be on the form so that the serialized collection is posted back
				// between events. AppendInitializationCode makes it invisible.
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");

				// End the table
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
				return sb.ToString();
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds the selected-items section. It wraps the grid with an optional check-all checkbox
		// on its left, puts a selection checkbox column first, and adds read-only columns for grid
		// variables that are keys or shown. Example: A is a key that is not shown, B is shown, C
		// is neither. The columns are the checkbox, a hidden A and a visible B, and C is left out.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridPropertyList = this.GetPropertiesForSelectedGrid();
			Dictionary<string, object> gridProperties = new Dictionary<string, object>();
			string ajaxRefreshAttribute = string.Empty;

			// Width and Height are added only when non-empty, and Section_Scroll only when Scroll
			// is true. Without Scroll the section has no attribute and no size.
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					gridProperties.Add("WIDTH", this.Width);
				}

				if (!string.IsNullOrEmpty(this.Height))
				{
					gridProperties.Add("HEIGHT", this.Height);
				}

				ajaxRefreshAttribute = "Section_Scroll";
			}

			sb.Append(WebForm.BeginSection("", ajaxRefreshAttribute, gridProperties));

			WebPanelDesignerSettings settings = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());

			// ShouldGenerateNewCheckAll chooses between this separate SelectedCheckAll checkbox
			// and the header checkbox that AppendSelectedGridCheckallCode writes into the column
			// title. The closing block after EndGrid tests the same condition, so the table tags
			// pair up.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// This is the checkbox to select all grid rows
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}

			// The grid that shows the selected items
			sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"),
				this.Theme.ToString(),
				String.Empty,
				String.Empty,
				0,
				BackColorStyle_Enum.NonModifiable,
				null,
				null,
				gridPropertyList));

			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));

			// After BeginGrid has taken the grid-level properties, the same dictionary is emptied
			// and reused for the columns, so Sortable and the drag flags are not applied to each
			// column.
			gridPropertyList.Clear();
			gridPropertyList.Add("ColReadOnly", true);

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					// The fourth argument makes a column visible only when
					// ShouldShowInSelectedGrid is true. Key-only variables are still emitted,
					// hidden, so each row keeps the key values that the Remove code compares
					// against.
					sb.Append(WebForm.GridVariable(variable.SelectedVariableName,
						"Attribute_Grid",
						variable.Description,
						variable.ShouldShowInSelectedGrid(), null, gridPropertyList));
				}
			}

			sb.Append(WebForm.EndGrid());

			// Closes the cell, row and table opened by the matching check-all block before the
			// grid.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}

			// The AttributesNode is rendered in its own nested section under the selected grid,
			// still inside the outer section closed last.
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

		#region Abstract GetWebForm

		// Responsive counterpart of GetWebForm. The outer responsive table takes ResponsiveSizes
		// and has three cells: the grid aligned to the top, a nested table with a Remove row above
		// an Add row, and a table holding XMLItems and the selected grid. Tooltips set both alt
		// and title here, and the event is passed as the eventGX property.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode gridNode = this.GetChildByType<BaseGridNode>();

			if (gridNode != null)
			{
				StringBuilder sb = new StringBuilder();
				WebPanelDesignerSettings settings = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());

				sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				//Add Remove Button
				Dictionary<string, object> properties = new Dictionary<string, object>();
				if (string.IsNullOrEmpty(settings.RemoveImageTooltip) == false)
				{
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}
				// eventGX is added whether or not a tooltip exists, so the button is always bound
				// to its event.
				properties.Add("eventGX", this.GetEventNameFromId("Remove"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());

				// Add add button
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				properties = new Dictionary<string, object>();
				if (string.IsNullOrEmpty(settings.AddImageToolTip) == false)
				{
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Add"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), properties));

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				sb.Append(WebLayoutHelper.EndTableCell());
				// The third cell uses the same top alignment as the first, so the selected grid
				// lines up with the source grid.
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

				// Computed xml with the selected items
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(WebLayoutHelper.EndTableCell());

				// Add selected grid
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
				sb.Append(WebLayoutHelper.EndTableCell());

				// End the table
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

		// The caller passes the settings in, and this method does not fetch them. The first row of
		// the container holds the optional check-all table and the simple grid, and a second row
		// holding the AttributesNode is added only when that child exists. Column visibility comes
		// from variable.Visible here, whereas GetSelectedGrid uses ShouldShowInSelectedGrid.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties;
			Dictionary<string, object> tableCellProperties;
			Dictionary<string, object> gridPropertyList = this.GetPropertiesForSelectedGrid();

			sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				// This is the checkbox to select all grid rows
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				tableCellProperties = new Dictionary<string, object>();
				// labelPosition None renders the check-all variable without a caption.
				tableCellProperties["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, tableCellProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			// The grid that shows the selected items
			sb.Append(WebLayout.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"),
				this.Theme.ToString(),
				String.Empty,
				String.Empty,
				gridPropertyList));

			properties = new Dictionary<string, object>();
			properties["ColumnClass"] = "LanviRaGridColumn";
			sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, properties));

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					Dictionary<string, object> gridProperties = new Dictionary<string, object>();

					if (variable is VariableNode)
					{
						// A VariableNode starts from its own grid properties, while other
						// IGridVariableNode kinds start from an empty dictionary.
						gridProperties = (variable as VariableNode).GetPropertiesForGridVariable();
					}

					// These four keys are assigned after the copy, so they always override
					// whatever the variable's own grid properties set for them.
					gridProperties["ReturnOnClick"] = false;
					gridProperties["ColReadOnly"] = true;
					// The column class is the space-separated list that GetResponsiveColumnClasses
					// returns for the variable's extra-small, small, medium and large visibility
					// flags.
					gridProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false,
						variable.ShowInExtraSmall,
						variable.ShowInSmall,
						variable.ShowInMedium,
						variable.ShowInLarge).ToArray());
					gridProperties["ColVisible"] = variable.Visible;

					sb.Append(WebLayout.SimpleGridVariable(variable.SelectedVariableName, "Attribute_Grid", variable.Description, null, gridProperties));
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

			// The attributes get a second row inside the container, wrapped in a responsive table
			// of their own.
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

		#region Add Code

		// One static body serves both U_AddMultipleSelection and U_RemoveMultipleSelection, and it
		// holds only a comment line. The Add and drop code run Do U_AddMultipleSelection after
		// Items has been updated, and the Remove code runs U_RemoveMultipleSelection after it has
		// been serialized.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");

			return sb.ToString();
		}

		// Returns null unless drag and drop is on. The generated code reloads Items from XMLItems
		// and runs IsInCollection, which sets the root form's InCollection variable. Only when the
		// row is absent does it build a new Item from the drop parameters, add it and reserialize.
		// It then clears the child grid's ItemSelected, calls the user subroutine, and refreshes
		// both grids under Smooth UX.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (!this.AllowDragAndDrop)
				return null;

			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));

			// Set/reset item to add
			sb.AppendFormat("If not &{0}\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
			// Example: with a key Id and a shown Name, this block emits a new() line, one
			// assignment per field (Id then Name, each from the drop parameter of the same name),
			// the Add, and the ToXml.
			sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey())
				{
					// The right-hand side uses the variable's InternalName, which matches the
					// parameter names produced by GetMethodParameters. Add, by contrast, uses the
					// effective variable name. Key-only variables are also in the parameter list.
					sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), variable.InternalName);
				}
			}

			sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendLine("EndIf");

			// Clears the source grid's ItemSelected flag after the drop, whether or not the item
			// was added.
			sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));

			// With the newer row selection, the child grid appends its own item-removal subroutine
			// text to the same builder.
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
			}

			// In row drag and drop we need the grid to refresh its content after line reorder
			if (hasSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}

			return sb.ToString();
		}


		// Produces an empty body. SelectedGridLoad calls this subroutine once per rebuilt row,
		// after the key and shown columns have been assigned and before Load.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// Emits the Load event of the selected grid in two modes. When Reload is False, the
		// current lines are loaded again as they are. Otherwise LoadCount counts from 1 while it
		// is at most Items.Count, filling and loading one row per item. Example: with 2 items it
		// loads rows 1 and 2 and exits at 3. With 0 items it exits at once and the grid is empty.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();

			// In the new check-all mode the SelectedCheckAll box is unchecked at the start of
			// every load.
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
			sb.Append("\r\n\tDo While True");
			sb.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\texit");
			sb.AppendLine("\r\n\t\tEndIf");

			// Each rebuilt row starts with its selection checkbox cleared, but only in the new
			// check-all mode.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					// The column variable (SelectedVariableName) is read from the collection
					// item's field named by InternalName, at position LoadCount.
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", variable.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), variable.InternalName);
				}
			}

			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");

			return sb.ToString();
		}

		// Generates a lookup that sets the root form's InCollection to True when an item in Items
		// has every selected key equal to the current value of the grid variable under its
		// effective name. Example: keys Id and Code produce two equality tests joined by And.
		// InternalValidateData requires at least one key, so the condition always has a term. The
		// loop exits at the first match.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("&{0} = False\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
			sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\tIf ");

			List<string> conditions = new List<string>();

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey())
				{
					conditions.Add(string.Format("&{0} = &{1}.{2}", variable.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), variable.InternalName));
				}
			}

			sb.AppendLine(string.Join(" And ", conditions.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("InCollection"));
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");

			return sb.ToString();
		}

		// For every checked line of the selected grid, the generated code searches Items for an
		// item with the same key values and removes it by position. Example: Items holds A, B and
		// C, and lines B and C are checked. B is found at 2 and removed, and then C is also found
		// at 2. The key search keeps the shifting positions from mattering.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			List<string> conditions;

			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// LoadCount is reused as the found position. Resetting it to 0 on each line means a
			// line whose keys match no item removes nothing, since the Remove is guarded by a
			// non-zero check.
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");

			conditions = new List<string>();

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey())
				{
					// Inside For Each line the selected grid's columns hold that row's values, so
					// the keys are read from SelectedVariableName. IsInCollection reads the source
					// grid's effective names instead.
					conditions.Add(string.Format("&{0} = &{1}.{2}", variable.SelectedVariableName, this.GetVariableNameFromId("Item"), variable.InternalName));
				}
			}

			sb.Append(string.Join(" And ", conditions.ToArray()));
			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			sb.Append("\r\n\t\t\t\texit");
			sb.Append("\r\n\t\t\tEndIf");
			sb.Append("\r\n\t\tEndFor");
			sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\t\tEndIf");
			sb.Append("\r\n\tEndIf");
			sb.Append("\r\nEndFor");

			// All row checkboxes are cleared and the shrunken collection is written back to
			// XMLItems before the user subroutine runs.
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

		// Both branches walk the child grid's multirow iterator (reset, fetch next, loop while
		// MultiRowHasNext), create one Item per selected row and append it to Items. The
		// IsInCollection lookup is used only by the drop code, not here. The newer row-selection
		// branch adds scope and clearing code from BaseStandaloneAction around the loop. The older
		// branch instead resets ItemSelected after the loop.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());

				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);

				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
				{
					// In the newer mode only variables that generate a row-selection variable are
					// copied, and the values come from GridRowSelectionVariableName rather than
					// from the grid variable itself.
					if ((variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey()) && variable.GenerateRowSelectionVariable)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + variable.InternalName + " = &" + variable.GridRowSelectionVariableName);
					}
				}

				sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");

				BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));

				foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
				{
					if (variable.ShouldShowInSelectedGrid() || variable.IsSelectedKey())
					{
						// In the older mode each field is copied from the grid variable under its
						// effective name, which is the same name InternalValidateData requires as
						// an SDT field.
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), variable.InternalName, variable.GetEffectiveVariableName());
					}
				}

				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

			// XMLItems is serialized before the user subroutine and again after it, so changes the
			// subroutine makes to Items are also saved.
			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

			if (hasSmoothUX)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}

			return sb.ToString();
		}

		// Returns a parameter list only for SelectedGridDrop when drag and drop is on, and null
		// for every other case. The list holds the InternalName of each key or shown variable in
		// grid order. Example: key Id and shown Name give "&Id, &Name", the names that the drop
		// code's assignments read.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!this.AllowDragAndDrop) return null;

			if (method.InternalId == "SelectedGridDrop")
			{
				return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
			}

			return null;
		}

		// User-edited parameters are kept for no method, so parameter lists are always
		// regenerated.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region Initialization

		// Writes the header checkbox title for the older check-all mode, loads Items from
		// XMLItems, and sets Reload to True so that the next SelectedGridLoad rebuilds the rows
		// from Items. XMLItems stays on the form only to carry the serialized collection, so it is
		// made invisible.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Does nothing in the new check-all mode. Otherwise it sets TitleFormat to 1 and makes the
		// selection column's title an HTML checkbox whose onClick calls checkallgrid with the
		// column variable name. The class attribute is filled with an empty string.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				return;

			sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
		}

		#endregion

		#region On Demand Generation

		// Returns null unless the new check-all mode is on. The generated loop copies
		// SelectedCheckAll onto each line's selection checkbox, writing only the lines whose value
		// differs.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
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

		// The generated code recomputes SelectedCheckAll after a row is clicked. It starts as True
		// and becomes False if any line is unchecked. Example: with 3 lines and 2 checked the
		// result is False. With an empty grid it stays True.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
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

		#endregion

		#region Variables generation

		// Declares the variables used by the generated code, under the ids of the VariableDef
		// attributes. Because this is an iterator, the SDT check and its exception run only when
		// enumeration starts, and a null part yields nothing. SelectedCheckAll is declared only in
		// the new check-all mode, matching the code that uses it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts == null)
				yield break;

			// The variable that contains the collection of rows of type SDT
			SDT sdt = this.SDT.GetKBObject(varParts.Model) as SDT;

			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

			Variable variable = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(variable, sdt);
			yield return new FormVariable(variable, "Items");

			variable = new Variable(varParts);
			// The item variable is typed on the SDT level named after the SDT plus "Item". For
			// example, an SDT named Product uses the level ProductItem.
			CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdt.Name + "Item");
			yield return new FormVariable(variable, "Item");

			variable = new Variable(varParts);
			variable.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(variable, "XMLItems");

			variable = new Variable(varParts);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "SelectedGrid_Reload");

			variable = new Variable(varParts);
			variable.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

			variable = new Variable(varParts);
			variable.Type = eDBType.NUMERIC;
			yield return new FormVariable(variable, "SelectedGrid_LoadCount");

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				variable = new Variable(varParts);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "SelectedCheckAll");
			}
		}

		#endregion
		#region Validate data

		// Reports a missing grid and stops. Otherwise it checks that the SDT root is a collection,
		// that at least one variable is a key, and that at least one is shown, collecting every
		// such error. It then returns at the first key or shown variable with no matching SDT
		// field. Example: a key Id and a shown Name against SDT leaves Id and Description report
		// Name and return false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;
			bool gridVariablesExist = false;
			bool keyExist = false;
			SDT sdt = null;

			// ChildGridNode looks the grid up by type, so this check guards against a node with
			// no grid child.
			if (this.ChildGridNode != null)
			{
				sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			}
			else
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));

				result = false;
			}

			// The flags are ORed over all variables, so one key and one shown variable anywhere in
			// the grid satisfy the checks below.
			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				keyExist |= variable.IsSelectedKey();
				gridVariablesExist |= variable.ShouldShowInSelectedGrid();
			}

			if (!keyExist)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));

				result = false;
			}

			if (!gridVariablesExist)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));

				result = false;
			}

			foreach (IGridVariableNode variable in this.ChildGridNode.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					string varName = variable.GetEffectiveVariableName();

					bool varExists = false;

					// Only leaf SDTItem entries directly under the root are searched, and
					// string.Equals compares the names ordinally, so case must match exactly.
					foreach (IStructureItem structureItem in sdt.SDTStructure.Root.Items)
					{
						if (!structureItem.IsLeafItem) continue;

						SDTItem sdtItem = structureItem as SDTItem;
						if (sdtItem == null) continue;

						if (string.Equals(sdtItem.Name, varName))
						{
							varExists = true;
							break;
						}
					}

					if (varExists == false)
					{
						output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, varName), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				}
			}

			// Else, it's valid
			return result;

		}

		#endregion

		// One row with three captions, in the order both renderings place the cells: source grid,
		// buttons, selected grid.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[][] GetRowsCells()
		{
			return new[] { new[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}

		// Returns a fixed help page id for this node type.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
