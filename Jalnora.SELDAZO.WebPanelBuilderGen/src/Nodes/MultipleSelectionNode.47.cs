/*
 * Builds a multiple-selection widget for a web panel designer: a source grid child, Remove and Add
 * image buttons, and a second grid that lists the chosen items, all backed by a collection SDT.
 * The class attributes declare the methods, variables and controls, each named from a template
 * filled with InternalName. GetVariables creates the variables, GetWebForm or GetAbstractWebForm
 * emits the layout, and the BaseDesignerNodeMethodImplementer methods emit event code. At run time
 * the chosen items live in the Items collection, which the Add, Remove and Drop events rebuild
 * from the XMLItems text with FromXml and write back with ToXml. Most generators reach the grid
 * child through ChildGridNode, and InternalValidateData reports an error when that child is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region MethodDef/VariableDef/ControlDef
	// The first argument of each MethodDef, VariableDef and ControlDef is the id that
	// GetEventNameFromId, GetVariableNameFromId, GetControlNameFromId and
	// BaseDesignerNodeMethodImplementer refer to. The last string is a name template. Replacing
	// {InternalName} gives each MultipleSelection node in a panel its own names. For a node whose
	// InternalName is Products, the Add event becomes 'Add(Products)' and the Items variable
	// becomes ProductsItems.
	[MethodDef("CheckAll", MethodType_Enum.NoDependency, MethodVisibilityType_Enum.DefaultVisible, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Local, MethodVisibilityType_Enum.AlwaysVisible, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("Add", MethodType_Enum.NoDependency, MethodVisibilityType_Enum.DefaultVisible, "'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.NoDependency, MethodVisibilityType_Enum.DefaultVisible, "'Remove({InternalName})'", true)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Local, MethodVisibilityType_Enum.AlwaysVisible, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.NoDependency, MethodVisibilityType_Enum.DefaultVisible, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("SelectedClick", MethodType_Enum.NoDependency, MethodVisibilityType_Enum.DefaultVisible, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("IsInCollection", MethodType_Enum.Local, MethodVisibilityType_Enum.DefaultVisible, "'IsInCollection({InternalName})'", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.NoDependency, MethodVisibilityType_Enum.DefaultVisible, "SelectedGrid_{InternalName}.Load", false)]

	[VariableDef("XMLItems", VariableVisibilityType_Enum.AlwaysVisible, "XMLItems_{InternalName}")]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.AlwaysVisible, "SelectedCheckAll_{InternalName}")]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.AlwaysVisible, "SelectedGridMultiRowItemSelected_{InternalName}")]
	[VariableDef("Item", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}Item", true)]

	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.AlwaysVisible, "SelectedGridLoadCount_{InternalName}")]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.AlwaysVisible, "Reload_{InternalName}")]
	[VariableDef("Items", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}Items", true)]

	[ControlDef("RemoveItem", ControlType_Enum.ImageCtrl, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_Add", true)]
	[ControlDef("AddItem", ControlType_Enum.ImageCtrl, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_Remove", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.GridCtrl, ControlVisibilityType_Enum.AlwaysVisible, "SelectedGrid_{InternalName}")]

	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.AlwaysVisible, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.AlwaysVisible, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.AlwaysVisible, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.AlwaysVisible, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.AlwaysVisible, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.ResponsiveTable, ControlVisibilityType_Enum.AlwaysVisible, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	#endregion
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// Must reference an SDT whose root is a collection. GetVariables throws otherwise, and
		// InternalValidateData reports it. Every key or shown grid variable must also appear as a
		// leaf item name on that root.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Shown only when the root generator is not w2 (see IsVisibleProperty). When true,
		// GetSelectedGrid wraps the selected grid in a "Section_Scroll" section.
		[Category("Appearance")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Visible only while Scroll is true on a non-w2 generator. An empty value adds no HEIGHT
		// entry to the scroll section.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Same visibility rules as Height. An empty value adds no WIDTH entry to the scroll
		// section.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// The class name handed to BeginGrid and BeginSimpleGrid for the selected grid.
		// GetClassType resolves it against the declared default "Grid_WorkWith".
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue("Grid_WorkWith")]
		[Description("Selected Grid Class")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// The default comes from the panel settings through GetDefaultValue. Both layout
		// generators read EntityKey from this reference to set the Add button image.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// The default comes from the panel settings through GetDefaultValue. Its EntityKey becomes
		// the source of the Remove button image.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// The default comes from the panel settings. When true, the selected grid gets AllowDrag
		// and AllowDrop, the Drop event gets a body, and GetMethodParameters gives Drop its
		// parameter list.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Shown only with the w2 generator. GetAbstractWebForm applies it to the outermost
		// responsive table; the classic layout never reads it.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#region ICustomPropertyResolver Members
		// Each resolver name declared on a property ("OnParentChange", "Scroll") sends that
		// property here by name. Every answer depends on the generator chosen on the root
		// WebFormNode.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// ResponsiveSizes and Scroll test the same generator value in opposite ways, so
				// for any one generator exactly one of the two is shown.
				case "ResponsiveSizes":
					{
						return ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.w2);
					}
				case "Scroll":
					{
						return ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.w2);
					}
				// Both conditions must hold for these to show. Scroll must be true in the bag
				// being edited, and the generator must not be w2. With w2, Width and Height stay
				// hidden even if Scroll was left true.
				case "Width":
				case "Height":
					{
						//Esta logica no es posible hacerla declarativamente porque si se cambia la propiedad "Scroll" hacia "Yes" hace falta tener las propiedades "Height" y "Width".
						if (propertyBag.GetPropertyValue<bool>("Scroll"))
						{
							return ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.w2);
						}
						else
						{
							return false;
						}
					}
				// A property that names this resolver but has no case here fails at once, with its
				// name and the node Path in the message.
				default:
					{
						//La idea es siempre implementar todas las propiedades y nunca utilizar esta variante. 
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
					}
			}
		}

		// Gives the starting value for a new node. Returning true with value set means a default
		// exists. Three of the cases copy panel-wide WebPanelDesignerSettings, so new nodes follow
		// the panel's settings.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AllowDragAndDrop":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)(FormDesignerPart))
							.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.AllowDragAndDrop;
						return true;
					}
				case "AddImage":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)(FormDesignerPart))
							.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.AddImage;
						return true;
					}
				case "RemoveImage":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)(FormDesignerPart))
							.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RemoveImage;
						return true;
					}
				// The JSON defines an sm scale and an lg scale, each with one row of two cells. In
				// sm the first cell has width 50. In lg the first cell is left empty. The second
				// cell in both has width 8 and offset 0.
				case "ResponsiveSizes":
					{
						ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
						value = converter.ConvertFrom(@"[{""scale"":""sm"",""rows"":[[{""width"":50},{""width"":8,""offset"":0}]]},{""scale"":""lg"",""rows"":[[{},{""width"":8,""offset"":0}]]}]");
						return true;
					}
				default:
					{
						//La idea es siempre implementar todas las propiedades y nunca utilizar esta variante. 
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
					}
			}
		}
		#endregion

		// Allows at most one grid child and at most one AttributesNode. With a GridNode already
		// present, only AttributesNode is offered. With both present, nothing is offered.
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

		// The three grid-creation commands appear only on an empty node. A node holding just an
		// AttributesNode is offered neither these nor CommandGenerateDataSDT, which needs a grid
		// child.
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
		// Builds a new dictionary on every call, so callers can change it. GetSelectedGrid clears
		// and refills it, and GetAbstractSelectedGrid replaces it. Sorting is always turned off,
		// and the drag and drop flags are added only when AllowDragAndDrop is true.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> selectedGridProperties = new Dictionary<string, object>();
			selectedGridProperties.Add("Sortable", false);
			if (this.AllowDragAndDrop)
			{
				selectedGridProperties.Add("AllowDrag", true);
				selectedGridProperties.Add("AllowDrop", true);
			}
			return selectedGridProperties;
		}
		// This returns the grid child wherever it sits in Children. It is null when there is no
		// grid child. InternalValidateData depends on that null to report a
		// missing grid.
		private BaseGridNode ChildGridNode
		{
			get
			{
				return this.GetChildByType<BaseGridNode>(); 
			}
		}
		#region IWebFormGenerator Members

		// Classic HTML layout: one table row with three cells. The first holds the source grid,
		// the second the Remove image above the Add image, and the third the XMLItems variable
		// plus the selected grid. The tooltip text is passed as an argument even when empty, but
		// alt is set only when the tooltip is non-empty.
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

				Dictionary<String, object> properties = new Dictionary<string, object>();
				WebPanelDesignerSettings settings;
				settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				if (!(string.IsNullOrEmpty(settings.RemoveImageTooltip)))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
				}
				sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(),
					this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));

				// A new dictionary keeps the Remove image's alt from being carried over to the Add
				// image.
				properties = new Dictionary<string, object>();
				if (!(string.IsNullOrEmpty(settings.AddImageToolTip)))
				{
					properties.Add("alt", settings.AddImageToolTip);
				}

				sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(),
					this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));

				sb.Append("</TD>");

				sb.Append("<TD valign=\"top\">");
				// XMLItems sits in the form so the serialized Items survive between events.
				// AppendInitializationCode later hides it with Visible = False.
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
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

		// Builds the selected grid: first the state checkbox column, then one read-only column per
		// key or shown variable. Key columns that are not shown are passed as hidden. They stay in
		// the grid so Remove can match rows against Items.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
			string section = string.Empty;
			// When Scroll is false, the section name and its properties stay empty, so
			// BeginSection gets no scroll class or size.
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
					sectionProperties.Add("WIDTH", this.Width);

				if (!string.IsNullOrEmpty(this.Height))
					sectionProperties.Add("HEIGHT", this.Height);

				section = "Section_Scroll";
			}
			sb.Append(WebForm.BeginSection(String.Empty, section, sectionProperties));
			WebPanelDesignerSettings settings = ((FormDesignerPart)(FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>();
			// Opens a two-cell table with the SelectedCheckAll checkbox in the first cell and the
			// grid in the second. The block at 366 tests the same condition to close these tags.
			// Without the new check-all, AppendSelectedGridCheckallCode builds an HTML checkbox
			// title on the state column instead.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}
			sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, HTMLSFL.BackColorStyle_Enum.Additional, null, null, properties));
			//The variable that store the state
			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// The dictionary that carried Sortable and the drag flags to BeginGrid is cleared and
			// refilled, so each column receives only ColReadOnly.
			properties.Clear();
			properties.Add("ColReadOnly", true);
			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				// Key or shown is the filter used everywhere in this class. It keeps the grid
				// columns, the Item fields set in Add and Drop, and the assignments in
				// SelectedGridLoad in step.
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
			// The optional AttributesNode is rendered in its own section below the grid, inside
			// the section opened at 342.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}
			sb.Append(WebFormHelper.EndSection());
			
			return sb.ToString();

		}
		#endregion

		#region IAbstractWebFormGenerator Members

		// Responsive-layout version of GetWebForm, with the same three-cell row. The outer
		// responsive table uses ResponsiveSizes. The two images sit in a nested table, Remove row
		// first. Each image carries its event name in an "eventGX" property rather than as an
		// argument. A missing grid child throws the same error as GetWebForm.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();

				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart)
					.GetSettingsProperties<WebPanelDesignerSettings>();
				sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"),
					settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"),
					settings.MultipleSelectionActionsContainerTableClass));

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<String, object> properties = new Dictionary<string, object>();
				// Here the tooltip fills both alt and title. An empty tooltip leaves both out, but
				// eventGX is still added below.
				if (!(string.IsNullOrEmpty(settings.RemoveImageTooltip)))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}

				properties.Add("eventGX", this.GetEventNameFromId("Remove"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage",
					this.RemoveImage.EntityKey.ToString(), properties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				// A new dictionary, so the Remove image's alt, title and eventGX do not reach the
				// Add image.
				properties = new Dictionary<string, object>();
				if (!(string.IsNullOrEmpty(settings.AddImageToolTip)))
				{
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Add"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage",
					this.AddImage.EntityKey.ToString(), properties));

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				sb.Append(WebLayoutHelper.EndTableCell());

				// The third cell pairs XMLItems with the selected grid in a full-width table; the
				// grid markup comes from GetAbstractSelectedGrid.
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(GetAbstractSelectedGrid(webFormPart, settings));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());


				return sb.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}      
		}
		#endregion

		// Takes the settings already read by GetAbstractWebForm. The dictionary from
		// GetPropertiesForSelectedGrid goes to BeginSimpleGrid only. Each column then gets its own
		// dictionary. For a VariableNode it starts from that node's grid properties, and otherwise
		// it starts empty. Four entries are then forced over it: no return on click, read only,
		// responsive column classes, and visibility taken from the node's Visible.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"),
				settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> variableProperties = new Dictionary<string, object>();
				// labelPosition None keeps a caption from being drawn beside the check-all
				// checkbox.
				variableProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, variableProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, properties));

			//The variable that store the state
			sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", String.Empty, null,
				new Dictionary<string, object>() { { "ColumnClass", "LanviRaGridColumn" } }));
			
			// Reassigning properties per column stops values from one column reaching the next.
			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
				{
					if (variableNode is VariableNode)
					{
						properties = (variableNode as VariableNode).GetPropertiesForGridVariable();
					}
					else
					{
						properties = new Dictionary<string, object>();						
					}
					properties["ReturnOnClick"] = false;
					properties["ColReadOnly"] = true;
					// The classes are joined with single spaces and prefixed with one space. If
					// the helper returned "a" and "b", ColumnClass would be " a b".
					properties["ColumnClass"] = " " + string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, variableNode.ShowInExtraSmall, variableNode.ShowInSmall, variableNode.ShowInMedium, variableNode.ShowInLarge));
					properties["ColVisible"] = variableNode.Visible;
					sb.Append(WebLayout.SimpleGridVariable(variableNode.SelectedVariableName, "Attribute_Grid", variableNode.Description, null, properties));
				}
			}
			sb.Append(WebLayout.EndSimpleGrid());
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			// The optional AttributesNode gets its own row below the grid, wrapped in the
			// SelectedItemsResponsiveTable container.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}
			// Closes the SelectedItemsResponsiveTableContainer table opened at 468.
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			return sb.ToString();
		}
		#region MethodsGenerator

		#region User methods
		// Both user hooks get the same body: a single comment line meant to be replaced by the
		// user. Add and Drop call U_AddMultipleSelection, and Remove calls
		// U_RemoveMultipleSelection, each after updating Items.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}

		#endregion

		#region System methods

		// Returns null when drag and drop is off, which leaves Drop without a body. Otherwise the
		// event loads Items and runs IsInCollection. If the dropped row's keys are not found, it
		// builds a new Item, appends it and reserializes XMLItems. It then clears the source
		// grid's ItemSelected, runs the user hook, and, with smooth UX, refreshes both grids.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (this.AllowDragAndDrop)
			{
				bool isWebForm = ((this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX());
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
				sb.AppendFormat("If not &{0}\r\n", (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));

				foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
				{
					if (variableNode.ShouldShowInSelectedGrid() || variableNode.IsSelectedKey())
					{
						// Each field is filled from a variable with the same name as the grid
						// variable. A column CustomerId produces a line that sets Item.CustomerId
						// from &CustomerId.
						sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), variableNode.InternalName);
					}
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendLine("EndIf");
				sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
				// With row selection, the source grid adds its own remove-item subroutine text to
				// the same builder.
				if (ChildGridNode.ShouldGenerateNewRowSelection())
				{
					ChildGridNode.GenerateRemoveItemSubroutine(sb);
				}

				if (isWebForm)
				{
					sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
					sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
				}
				return sb.ToString();
			}
			return null;
		}

		// LoadOtherColumns gets an empty body. SelectedGridLoad still calls it once for each row
		// it rebuilds from Items.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
            return string.Empty;
		}

		// Load has two modes, chosen by Reload. If Reload is False, each existing line is loaded
		// again as it stands. If it is True, the rows are rebuilt from Items: LoadCount starts at
		// 0 and is raised before use, so with three items it takes the values 1, 2 and 3, loading
		// three rows, and exits at 4.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();
			// The check-all box starts cleared on every load; 617 clears each rebuilt row's
			// checkbox too, so the two agree.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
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
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}

			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
				{
					// Copies the element at position LoadCount into the selected-grid variables
					// that form the row. For example, with a key InternalName of Id, the row
					// variable for Id is set from Items.Item(LoadCount).Id.
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", variableNode.SelectedVariableName, 
						this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), variableNode.InternalName);
				}
			}
			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");
			return sb.ToString();
		}
		
		// Sets the root's InCollection to True when any element of Items has every key equal to
		// the source grid's current values. With keys A and B the test reads &A = &Item.A And &B =
		// &Item.B. InternalValidateData requires at least one key, which keeps this condition from
		// being empty.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();
			// InCollection belongs to the root WebFormNode, not to this node. Drop reads it right
			// after calling this subroutine.
			sb.AppendFormat("&{0} = False\r\n", (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection"));
			sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\tIf ");
			List<string> variables = new List<string>();
			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (variableNode.IsSelectedKey())
				{
					variables.Add(string.Format("&{0} = &{1}.{2}", 
						variableNode.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), variableNode.InternalName));
				}
			}

			sb.AppendLine(string.Join(" And ", variables.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("InCollection"));
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");
			return sb.ToString();
		}

		// For each ticked line of the selected grid, finds the Items element whose keys match that
		// line's selected variables. LoadCount is reused to hold the element's index. It is reset
		// to 0 for every line, so a line with no match removes nothing. For example, with Items A,
		// B and C and only the B line ticked, IndexOf gives 2 and element 2 is removed.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			StringBuilder sb = new StringBuilder();
			bool remoteCall = false;

			remoteCall = ((this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX());
			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");
			List<string> variables = new List<string>();
			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (variableNode.IsSelectedKey())
				{
					variables.Add(string.Format("&{0} = &{1}.{2}",
						variableNode.SelectedVariableName, this.GetVariableNameFromId("Item"), variableNode.InternalName));
				}
			}
			sb.Append(string.Join(" And ", variables.ToArray()));
			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})",
				this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			sb.Append("\r\n\t\t\t\texit");
			sb.Append("\r\n\t\t\tEndIf");
			sb.Append("\r\n\t\tEndFor");
			sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\t\tEndIf");
			sb.Append("\r\n\tEndIf");
			sb.Append("\r\nEndFor");
			// Clears the state checkbox variable, then writes the shrunken Items back to XMLItems
			// before the user hook runs.
			sb.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));

			if (remoteCall)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();
		}

		// Walks the source grid's selected rows with its iterator events and appends one Item per
		// row. Fetching the first row before the loop means MultiRowHasNext is correct on the
		// first test. Fetching again at the end of the body moves to the next row. With row
		// selection, values come from each variable's row-selection variable, and only variables
		// that generate one are copied. Otherwise they come from the effective variable names, and
		// ItemSelected is cleared afterwards.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			StringBuilder sb = new StringBuilder();
			bool remoteCall = ((this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX());
			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)(FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>();
				// The scope code and the clearing code at 730 both follow
				// settings.AddActionRowSelectionScope, so the rows cleared match the rows that
				// were added.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
				{
					if ((variableNode.ShouldShowInSelectedGrid() || variableNode.IsSelectedKey()) && variableNode.GenerateRowSelectionVariable)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + variableNode.InternalName + " = &" + variableNode.GridRowSelectionVariableName);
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
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
				{
					if (variableNode.ShouldShowInSelectedGrid() || variableNode.IsSelectedKey())
					{
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), variableNode.InternalName, variableNode.GetEffectiveVariableName());
					}
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}
			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			// Serializing again after U_AddMultipleSelection keeps any change the hook makes to
			// Items in XMLItems.
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

			if (remoteCall)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}


			return sb.ToString();
		}
		// Null unless the new check-all is used. Each row's checkbox is set to the check-all
		// value, and only rows that differ are assigned.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				sb.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" +
					this.GetVariableNameFromId("SelectedCheckAll") + " ");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}
		// Recomputes the check-all box after a row click. It starts as True and any unticked row
		// sets it to False, so with three rows and one unticked the result is False.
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

		#endregion

		#region IMethodGenerator

		// Only the Drop event takes parameters, and only when drag and drop is on. It gets one "&"
		// name for each shown grid variable, comma separated, for example "&Name, &Price". Every
		// other method gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (this.AllowDragAndDrop)
			{
				if (method.InternalId == "SelectedGridDrop")
				{
					return String.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid()).Select(v => "&" + v.InternalName));
				}
			}
			return null;
		}

		// Returns false for every method, whatever is passed.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		// Emits the start-up code: the check-all header when needed, then loading Items from
		// XMLItems. Setting Reload to True makes the next SelectedGridLoad rebuild the rows from
		// Items instead of reloading existing lines. XMLItems is then hidden.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}
		// Used only without the new check-all. The state column's title becomes an HTML checkbox
		// whose click calls checkallgrid with the column's variable name, and the class attribute
		// is left empty.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
            if (!ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		#region IVariablesGenerator Members

		// Because this is an iterator, the exception for a missing or non-collection SDT surfaces
		// when the result is first enumerated, not when the method is called. A null varParts
		// yields nothing. The second argument of each FormVariable is the VariableDef id whose
		// template gives the final name. Item is typed on the SDT level named after the SDT plus
		// "Item". SelectedCheckAll is created only with the new check-all.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts != null)
			{
				Jalnora.Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
				if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				{
					throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
				}

				Variable itemsVariable = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDT(itemsVariable, sdt);
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(itemsVariable, "Items");

				Variable itemVariable = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDTLevel(itemVariable, sdt, sdt.Name + "Item");
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(itemVariable, "Item");

				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(new Variable(varParts) { Type = eDBType.CHARACTER },
					"XMLItems");

				Variable reloadVariable = new Variable(varParts) { Type = eDBType.BOOLEAN };
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(reloadVariable,
					"SelectedGrid_Reload");

				Variable multiRowVariable = new Variable(varParts) { Type = eDBType.BOOLEAN };
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(multiRowVariable, "SelectedGrid_MultiRowItemSelected");

				Variable loadCountvariable = new Variable(varParts) { Type = eDBType.NUMERIC };
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(loadCountvariable,
					"SelectedGrid_LoadCount");

				if (ChildGridNode.ShouldGenerateNewCheckAll())
				{
					Variable variable = new Variable(varParts) { Type = eDBType.BOOLEAN };
					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "SelectedCheckAll");
				}
			}
		}
		#endregion

		// A missing grid child returns at once, because every later check reads ChildGridNode. The
		// collection, key and shown-variable checks add up their errors. The name check stops at
		// the first mismatch. For example, a shown variable Price with no leaf item named Price on
		// the SDT root reports Price and returns false.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool retVal = true;
			if (ChildGridNode == null)
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error,
					new FormDesignerPosition(this)));
				retVal = false;
				return retVal;
			}

			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error,
					   new FormDesignerPosition(this, Messages.SDT)));
				retVal = false;
			}

			bool containsSelectedKey = false;
			bool canBeDragged = false;
			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				containsSelectedKey |= variableNode.IsSelectedKey();
				canBeDragged |= variableNode.ShouldShowInSelectedGrid();
			}
			if (!containsSelectedKey)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error,
					   new FormDesignerPosition(ChildGridNode)));
				retVal = false;
			}
			if (!canBeDragged)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error,
					   new FormDesignerPosition(ChildGridNode)));
				retVal = false;
			}

			foreach (IGridVariableNode variableNode in ChildGridNode.GridVariables)
			{
				if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
				{
					string varName = (string)variableNode.GetEffectiveVariableName();
					bool found = false;
					// Only leaf SDTItem entries directly under the root are searched, and names
					// must match exactly.
					foreach (ISDTStructureItem item in sdt.SDTStructure.Root.Items)
					{
						if (item.IsLeafItem && item is SDTItem)
						{
							if (((SDTItem)item).Name == varName)
							{
								found = true;
								break;
							}
						}
					}
					if (!found)
					{
						output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, varName), MessageLevel.Error,
							new FormDesignerPosition(this)));
						return false;
					}
				}
			}
			return retVal;
		}
		// One row of three captions, in the same order as the three cells the layout generators
		// emit.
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
