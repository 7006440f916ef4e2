/*
 * Defines a designer node that turns one child grid into a multiple-selection block with three
 * parts: the original grid, add and remove image buttons, and a grid of selected items, with an
 * optional attributes child under the selected grid. The chosen rows are held in a collection
 * variable typed on the SDT property. Each generated event restores that collection from the
 * hidden XML variable with FromXml, changes it, and writes it back with ToXml, so the XML variable
 * carries the state from one event to the next. Class attributes declare the controls, variables
 * and events by id, and the generators get the real names through GetVariableNameFromId,
 * GetControlNameFromId and GetEventNameFromId. GetWebForm builds the classic layout and
 * GetAbstractWebForm the responsive one. Most generators read ChildGridNode, so a grid child must
 * exist, and InternalValidateData reports an error when it does not.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Messages = LanviRa.Resources.Messages;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	// Each attribute maps an internal id, used by the generator methods below, to a name template
	// in which {InternalName} is replaced by the node's internal name, so two multiple-selection
	// nodes on one panel get distinct controls, variables and events. For example, with internal
	// name Sel the Items id becomes SelItems and the GridSelectedItems id becomes
	// SelectedGrid_Sel. Renaming an id here means renaming every lookup string that uses it.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("MainMultipleSelectionResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE_DESIGN_TIME, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PRIVATE, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("CheckAll", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "&SelectedCheckAll_{InternalName}.Click", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("XMLItems", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "XMLItems_{InternalName}", false)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("U_RemoveMultipleSelection", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SUBROUTINE, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.DEFAULT, "'U_RemoveMultipleSelection({InternalName})'", false)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableGridContainerMultipleSelection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE_DESIGN_TIME, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PRIVATE, "TableGridContainerMultipleSelection_{InternalName}", true)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Add", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "'Add({InternalName})'", true)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Remove", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "'Remove({InternalName})'", true)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LoadOtherColumns", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SUBROUTINE, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.DEFAULT, "'U_LoadSelectedGridRowVars({InternalName})'", false)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SelectedGridDrop", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "SelectedGrid_{InternalName}.Drop", true)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SelectedClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("IsInCollection", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.SUBROUTINE, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "'IsInCollection({InternalName})'", false)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SelectedGridLoad", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "SelectedGrid_{InternalName}.Load", false)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectedItemsResponsiveTableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE_DESIGN_TIME, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PRIVATE, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RemoveItem", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WEBFORM_BUTTON, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PRIVATE, "{InternalName}_Add", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("AddItem", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WEBFORM_BUTTON, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PRIVATE, "{InternalName}_Remove", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridSelectedItems", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WEBFORM_BUTTON, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PRIVATE, "SelectedGrid_{InternalName}", false)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedCheckAll", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "SelectedCheckAll_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedGrid_MultiRowItemSelected", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "SelectedGridMultiRowItemSelected_{InternalName}", false)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectedItemsMainTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE_DESIGN_TIME, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PRIVATE, "SelectedUItemsMainTable_{InternalName}", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Item", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "{InternalName}Item", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("MultipleSelectionActionsContainerResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE_DESIGN_TIME, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PRIVATE, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectedItemsResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE_DESIGN_TIME, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.PRIVATE, "SelectedItemsResponsiveTable_{InternalName}", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedGrid_LoadCount", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "SelectedGridLoadCount_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedGrid_Reload", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "Reload_{InternalName}", false)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Items", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "{InternalName}Items", true)]

	public class MultipleSelectionNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetRowsCells
	{
		#region NodeProperties

			#region SDT
			// Must reference an SDT whose root is a collection; GetVariables throws otherwise and
			// InternalValidateData reports an error. Items is typed on the SDT itself and Item on
			// its level named after the SDT plus Item, and every key or shown grid variable needs
			// a leaf of the same name in the root.
			[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(NotNull=true)]
			[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject=false)]
			public Jalnora.Architecture.Common.Objects.KBObjectReference SDT
			{
				// Every property of this node stores its value in the node's property bag under a
				// key equal to the property name, and IsVisibleProperty reads Scroll from a bag by
				// that same key, so the key strings must stay equal to the names.
				get { return this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT"); }
				set { this.SetPropertyValue("SDT", value); }
			}
			#endregion SDT

			#region Scroll
			// Shown only outside the design-time generator. When true, GetSelectedGrid wraps the
			// classic selected grid in a Section_Scroll section and applies Width and Height; the
			// responsive layout does not read it.
			[DefaultValue(false)]
			[Category("Appearance")]
			[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
			[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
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
			#endregion Scroll

		#region Height

		// Shown only when Scroll is on and the generator is not design-time; an empty value adds
		// no HEIGHT entry to the scroll section.
		[Category("Appearance")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("Scroll")]
		[DefaultValue("")]
		public string Height
		{
			get { return this.GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		#endregion

		#region Width

		// Same rules as Height: it is visible only with Scroll outside design-time, and an empty
		// value adds no WIDTH entry.
		[Category("Appearance")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("Scroll")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(ValidResolverType= typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[DefaultValue("")]
		public string Width
		{
			get { return this.GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		#endregion

		#region SelectedGrid Style
			// The class given to the selected grid in both layouts, passed through ToString; the
			// getter reads it with GetClassType rather than the plain property bag accessor.
			[DefaultValue("Grid_WorkWith")]
			[Category("Appearance")]
			[Description("Selected Grid Class")]
			[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
			public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
			{
				get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.GetClassType(this, "Theme"); }
				set { this.SetPropertyValue("Theme", value); }
			}
		

		#endregion

		#region AddImage

			#region AddImageProperty
			// Image for the Add button. Its default comes from the panel designer settings through
			// GetDefaultValue, and both layouts use its EntityKey as the image reference without a
			// null check, which is why it is marked NotNull.
			[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(NotNull = true)]
			[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.Image))]
			[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("")]
			public Jalnora.Architecture.Common.Objects.KBObjectReference AddImage
			{
				get { return this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("AddImage"); }
				set { this.SetPropertyValue("AddImage", value); }
			}
			#endregion AddImageProperty
		#endregion AddImage

		#region RemoveImage
		// Image for the Remove button, with the same default source and the same unchecked
		// EntityKey use as AddImage.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(NotNull = true)]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference RemoveImage
		{
			get { return this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("RemoveImage"); }
			set { this.SetPropertyValue("RemoveImage", value); }
		}
		#endregion RemoveImage

		#region AllowDragAndDrop
		// When true, the selected grid gets AllowDrag and AllowDrop, its Drop event receives one
		// parameter per key or shown column, and GenerateSelectedGridDropMethod emits a body; when
		// false that method returns null. The default comes from the designer settings.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("")]
		public bool AllowDragAndDrop
		{
			get { return this.GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { this.SetPropertyValue("AllowDragAndDrop", value); }
		}
		#endregion AllowDragAndDrop

		#region ResponsiveSizes
		// Sizes for the outer responsive table of GetAbstractWebForm. It is visible only with the
		// design-time generator, the one case where Scroll, Width and Height are hidden. Its
		// default is a fixed JSON value parsed in GetDefaultValue.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", (object)value); }
		}
		#endregion ResponsiveSizes

		#endregion NodeProperties

		// Visibility resolver for the properties that carry a visible resolver attribute; the root
		// element is cast to WebFormNode to read its generator. Example: with Scroll false, Width
		// and Height are hidden whatever the generator; with Scroll true they follow the same rule
		// as Scroll itself. Any name without a case throws, so a new property given a visible
		// resolver attribute needs a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":					
					if (propertyBag.GetPropertyValue<bool>("Scroll"))
						return (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.DESIGN_TIME;
					else
						return false;
				case "Scroll":					
					return (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.DESIGN_TIME;
				// This is the opposite test to the one for Scroll, so Scroll, Width and Height are
				// never shown together with ResponsiveSizes.
				case "ResponsiveSizes":
					return (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DESIGN_TIME;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#region GetDefaultValue
		// Default resolver. Every handled name sets value and returns true, and any other name
		// throws rather than returning false. The designer settings are read again on each call
		// and nothing is cached, so changed settings reach new defaults.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AddImage":
					WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.AddImage;
					return true;
				case "RemoveImage":
					settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RemoveImage;
					return true;
				case "AllowDragAndDrop":
					settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.AllowDragAndDrop;
					return true;
				case "ResponsiveSizes":
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					// A fixed JSON literal parsed by ResponsiveSizesConverter into a new
					// ResponsiveSizes object on each call; changing the literal changes the
					// default for every node that takes the default.
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		
		
		#region Methods

		// For every other method, and for the Drop event while drag and drop is off, this returns
		// null. Example: a key CustomerId followed by a shown CustomerName gives "&CustomerId,
		// &CustomerName".
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (AllowDragAndDrop && method.InternalId == "SelectedGridDrop")
			{
				// The Drop event gets one parameter for each key or shown variable of the selected
				// grid, in grid order. GenerateSelectedGridDropMethod reads those same names.
				return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
			}
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Writes this node's start-up code into sb. It emits the classic check-all title only when
		// the grid does not use the new check all, then restores Items from the XML variable, sets
		// the reload flag to True and hides the XML variable. Setting the flag makes the next
		// selected grid load rebuild its rows from Items instead of reloading the existing lines.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		#region Selected Grid CheckAll
		// Applies only to grids that do not use the new check-all variable. It turns the title of
		// the row selection column into HTML (TitleFormat 1) holding a checkbox whose click calls
		// checkallgrid with that column's variable name. With the new check all nothing is
		// emitted, and the SelectedCheckAll variable and its events are used instead.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (!ChildGridNode.ShouldGenerateNewCheckAll()) { 
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));			
				// Format argument 0 is the selection variable's name; it is used both as the
				// target of the assignment and inside the quoted onClick argument. Argument 1
				// fills the class attribute and is always empty here.
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}	
		#endregion

		

		#region IGetCommands Member
		// A node with no children offers the three ways to add a grid, and once a grid child
		// exists it offers generating the data SDT. A node holding only an attributes child has a
		// nonzero child count and no grid, so it gets neither set.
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
		#endregion IGetCommands Member

		#region IGetSupportChilds
		// Allows at most one grid, of any of the three kinds, and at most one attributes node,
		// because each type is offered only while no child of that kind exists.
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
		#endregion

		// Builds a new dictionary on each call because callers change it after use;
		// GetSelectedGrid clears and refills it for the column definitions. Sortable is always
		// false, and the drag and drop pair is added only when AllowDragAndDrop is on.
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

		private BaseGridNode ChildGridNode
		{
			// This returns the grid child, or null when the node has no grid child.
			// Callers that can run before a grid is added check GetChildByType first.
			get { return this.GetChildByType<BaseGridNode>() as BaseGridNode; }
		}
		#endregion

		#region IWebFormGenerator Members
		// Classic layout: one table row with three cells, holding the original grid, then the
		// Remove and Add images, then the XML variable followed by the selected grid. These match
		// the three labels from GetRowsCells. Without a grid child it throws instead of emitting a
		// partial table.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (base.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName,String.Empty));
				
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">"); //Original Grid
				sb.Append(ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");
				
				sb.Append("<TD>");
				
				Dictionary<string, object> properties = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// Each image gets its own dictionary. alt is added only for a non-empty tooltip,
				// while the tooltip itself is also passed as an argument even when empty.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
					properties.Add("alt", settings.RemoveImageTooltip);
				// The image id is built from the internal name, for example Sel_Remove, and its
				// click is wired to the Remove event name.
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties));
				
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
					properties.Add("alt", settings.AddImageToolTip);
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip, properties));
				
				sb.Append("</TD>");
				sb.Append("<TD valign=\"top\">"); //Selected Grid
				// The XML variable sits in the selected cell of the form; AppendInitializationCode
				// hides it at run time, and each generated event reads and rewrites it.
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");

				sb.Append("</TR>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

				return sb.ToString();
			}
			throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}
		// Builds the classic selected grid inside a section, with an optional check-all table
		// around it and the attributes child, when present, below it. The first column is the row
		// selection checkbox. Every key or shown variable of the child grid then gets a read-only
		// column named by its SelectedVariableName, with ShouldShowInSelectedGrid as the column
		// flag, so key-only columns differ from shown columns only in that flag.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();

			Dictionary<string, object> sectionProps = new Dictionary<string, object>();
			string showSectionName = string.Empty;
			// Example: Scroll on, Width 300px and an empty Height give only a WIDTH entry and the
			// Section_Scroll class; with Scroll off the section has no class name and no size
			// entries.
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
					sectionProps.Add("WIDTH", this.Width);

				if (!string.IsNullOrEmpty(this.Height))
					sectionProps.Add("HEIGHT", this.Height);

				showSectionName = "Section_Scroll";
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection(String.Empty, showSectionName, sectionProps));
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// Opens a table, a row and two cells: the first cell holds the check-all variable and
			// the second is left open for the grid. The matching test after EndGrid closes them,
			// so both tests must give the same answer or the markup is unbalanced.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				//Check all row
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());

				//Check all cell
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				//EndCheckAll

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			}

			//Selected Grid
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.LINES, default(Int32?), default(Int32?),gridProperties));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, string.Empty));

			// The dictionary was already passed to BeginGrid, so it is cleared and reused for the
			// columns. The selection column emitted just above got no property dictionary, so
			// ColReadOnly applies only to the data columns.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);

			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(var.SelectedVariableName, "Attribute_Grid", var.Description, var.ShouldShowInSelectedGrid(), null, gridProperties));
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			// The attributes child goes in its own section inside the outer one, and the final
			// EndSection closes the outer section opened at the start.
			if (base.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
				sb.Append((base.GetChildByType<AttributesNode>() as AttributesNode).GetWebForm(webFormPart));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
			return sb.ToString();
		}
		#endregion IWebFormGenerator Members

		#region IAbstractWebFormGenerator Members
		// Responsive layout with the same three parts as GetWebForm, inside an outer responsive
		// table sized by ResponsiveSizes. Its single row has three cells: the first holds the
		// original grid, aligned to the top; the second holds a nested table with Remove above
		// Add; the third holds a table with a cell for the XML variable and a cell for the
		// selected grid. It throws when there is no grid child.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (base.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();

				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				//original grid, selector buttons and selected items
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, String.Empty, "top"));
				sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());// cell for buttons
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				
				//remove button				
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> properties = new Dictionary<string, object>();
				// alt and title are both set only for a non-empty tooltip. eventGX is always set,
				// so the image raises the Remove event even when there is no tooltip.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Remove"));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), properties));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

				// add button
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Add"));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"),"LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), properties));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());// end of buttons cell

				//selected items - xml, results list
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, String.Empty, "top"));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				
				//results list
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
			throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
		}

		// Builds the responsive selected grid in a container table. The first row holds the grid,
		// optionally inside the check-all table, and a second row, added only when there is an
		// attributes child, holds that child's layout. Each key or shown column starts from the
		// VariableNode's own grid properties when the column is a VariableNode, otherwise from an
		// empty dictionary. Four keys are then overwritten so the column stays read-only and
		// follows the variable's responsive visibility.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridProperties;
			
			gridProperties = GetPropertiesForSelectedGrid();					

			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

			// Same pairing as in the classic layout: this block leaves a cell open, and the
			// matching test after EndSimpleGrid closes it.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

				//check all cell
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				checkAllProperties["labelPosition"] = "None";
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, String.Empty, null, checkAllProperties));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			}

			//Selected Grid
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, gridProperties));

			Dictionary<string, object> selectionProperties = new Dictionary<string, object>();
			selectionProperties["ColumnClass"] = "LanviRaGridColumn";
			// The row selection column uses the CheckBoxInGrid class and gets only a column class,
			// so unlike the data columns it is not marked read-only.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", String.Empty, null, selectionProperties));

			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
				{
					gridProperties = new Dictionary<string, object>();
					if (var is VariableNode)
						gridProperties = (var as VariableNode).GetPropertiesForGridVariable();

					gridProperties["ReturnOnClick"] = false; //ItemSelected handles it
					gridProperties["ColReadOnly"] = true; //Control is only for XML
					// The class list comes from the variable's four size flags, with false as the
					// first argument, and the names are joined with spaces into one ColumnClass
					// value; ColVisible copies the variable's own Visible.
					gridProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, var.ShowInExtraSmall, var.ShowInSmall, var.ShowInMedium, var.ShowInLarge).ToArray());
					gridProperties["ColVisible"] = var.Visible;

					sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable(var.SelectedVariableName, "Attribute_Grid", var.Description, null, gridProperties));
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

			// The attributes child gets a second row of the container, with its own nested
			// responsive table.
			if (base.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append((base.GetChildByType<AttributesNode>() as AttributesNode).GetAbstractWebForm(webFormPart));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
			return sb.ToString();
		}
		
		#endregion IAbstractWebFormGenerator Members

		#region Adding & Removing
		#region Selection Events
		// Supplies the starting body of both user hook subroutines: a single comment line in the
		// generated code and nothing else. The Add, Remove and Drop bodies call these hooks after
		// they have changed Items and rewritten the XML, so code placed in a hook sees the updated
		// collection.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("U_AddMultipleSelection")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}
		#endregion
		#region SelectedGridDrop
		// Body of the selected grid's Drop event, or null when drag and drop is off. It restores
		// Items and runs IsInCollection. Only when the dropped row's keys are not already present
		// does it build a new Item from the Drop parameters, add it and rewrite the XML. It then
		// clears the child grid's ItemSelected flag, calls the add hook, may append the child
		// grid's remove-item code, and refreshes both grids under smooth UX.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (this.AllowDragAndDrop)
			{
				bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				StringBuilder sb = new StringBuilder();

				// Example for internal name Sel and a key column CustomerId: this line emits
				// &SelItems.FromXml(&XMLItems_Sel), and the loop below emits &SelItem.CustomerId=
				// &CustomerId, reading the Drop parameter of the same name.
				sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
				// The InCollection flag belongs to the root element, not to this node, so it is
				// one variable for the whole panel. IsInCollection sets it just before this If
				// reads it, and that order must be kept.
				sb.AppendFormat("If not &{0}\r\n", (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("InCollection"));

				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				{
					if (var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
						sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), var.InternalName);
				}
				
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendLine("EndIf");

				sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));

				// With the new row selection, the child grid appends its own remove-item code
				// here, after the hook call.
				if (ChildGridNode.ShouldGenerateNewRowSelection())
					this.ChildGridNode.GenerateRemoveItemSubroutine(sb);

				// Under smooth UX the generated code ends by refreshing the original grid and then
				// the selected grid.
				if (hasSmoothUX)
				{
					sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
					sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
				}
				return sb.ToString();
			}
			return null;
		}
		#endregion
		#region Selected Grid Load
		// The LoadOtherColumns subroutine is generated empty. GenerateSelectedGridLoad calls it
		// once for each row it rebuilds, after the selected column variables are set and before
		// Load.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod() {
 			return String.Empty;
 		
 		}
		// Body of the selected grid's Load event. When the reload flag is False it walks the
		// existing lines and loads each one again. When it is True it counts from 1 to
		// Items.Count, copying each item's fields into the selected column variables, calling
		// LoadOtherColumns and loading one row per item. Example: with three items the counter
		// loads rows 1, 2 and 3 and exits when it reaches 4; with an empty collection it exits at
		// 1 and the grid stays empty.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();

			// With the new check all, the header checkbox starts unchecked on every load, and the
			// checkbox of each rebuilt row is cleared further down.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");

			sb.AppendFormat("If &{0} = False",this.GetVariableNameFromId("SelectedGrid_Reload"));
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
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");

			// Each column's value is read from the item field named by the grid variable's
			// internal name and written into its SelectedVariableName; Add and Drop fill items
			// using the same field names.
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", var.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), var.InternalName);
			}
			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");

			return sb.ToString();
		}
		#endregion


		#region IsInCollecction
		// Sets the root InCollection flag for the current key values. The flag starts False, the
		// loop goes over Items with Item as the loop variable, and the flag becomes True at the
		// first item whose key fields all equal the grid's effective variables. Example: keys A
		// and B give If &A = &SelItem.A And &B = &SelItem.B. InternalValidateData reports a grid
		// without a key as an error, so the condition normally has at least one term.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("IsInCollection")]
		
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();
			string inCollectionVariable = (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("InCollection");

			sb.AppendFormat("&{0} = False\r\n", inCollectionVariable);
			// Item is overwritten by this loop; the Drop body assigns new() to Item after this
			// runs, so the loop's last value is not reused.
			sb.AppendFormat("For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items"));
			sb.Append("\tIf ");
			List<String> compVars = new List<string>();
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey()) 
					compVars.Add(String.Format("&{0} = &{1}.{2}", var.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), var.InternalName));
			}

			sb.AppendLine(string.Join(" And ", compVars.ToArray()));

			sb.AppendFormat("\t\t&{0} = True\r\n", inCollectionVariable);
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");
			
			return sb.ToString();
		}
		#endregion IsInCollecction
		#region Remove
		// Body of the Remove event. For each checked line of the selected grid it finds the item
		// whose key fields equal that line's selected column values, stores its IndexOf position
		// in the counter, and removes that position when it is not 0. Searching by key for each
		// line keeps removals correct as positions shift. Example: with Items X, Y, Z and lines Y
		// and Z checked, Y is found at 2 and removed, leaving X, Z; Z is then found at 2 and
		// removed, leaving X.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("Remove")]
		
		public string GenerateRemoveMethod()
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// The load counter is reused as the found position. Resetting it for each line keeps a
			// line with no matching item from removing the previous line's position.
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");
			List<String> compVars = new List<string>();
			foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
			{
				if (var.IsSelectedKey())
					compVars.Add(String.Format("&{0} = &{1}.{2}", var.SelectedVariableName, this.GetVariableNameFromId("Item"), var.InternalName));
			}
			sb.Append(string.Join(" And ", compVars.ToArray()));
			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			sb.Append("\r\n\t\t\t\texit");
			sb.Append("\r\n\t\t\tEndIf");
			sb.Append("\r\n\t\tEndFor");
			sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\t\tEndIf");
			sb.Append("\r\n\tEndIf");
			sb.Append("\r\nEndFor");
			// After the loop the row checkboxes are cleared and the XML is rewritten, and only
			// then is the remove hook called.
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
		#endregion Remove
		#region Add
		// Body of the Add event, with two ways of reading the checked rows of the child grid. Both
		// paths restore Items first and append one new Item per checked row. Afterwards the code
		// rewrites the XML, calls the add hook and rewrites the XML again, so any change the hook
		// makes to Items is kept. Neither path runs IsInCollection, so rows are appended as they
		// are read.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("Add")]
		
		public string GenerateAddMethod()
		{
			bool hasSmoothUX = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));

			// With the new row selection, the scope code from the settings comes first. Each item
			// field is read from the column's row selection variable, only columns that generate
			// such a variable are copied, and the selected items are cleared at the end.
			if (ChildGridNode.ShouldGenerateNewRowSelection()) 
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);

				// The iterator fetches the first row before the loop and the next row as the last
				// step of each pass, so MultiRowHasNext is tested on a freshly fetched row;
				// without the inner fetch the loop would stay on the same row.
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sb.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");

				foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				{
					if ((var.ShouldShowInSelectedGrid() || var.IsSelectedKey()) && var.GenerateRowSelectionVariable)
						sb.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + var.InternalName + " = &" + var.GridRowSelectionVariableName);
				}

				sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				sb.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendLine("EndDo");

				BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Without the new row selection, fields come from each column's effective
				// variable, and the child grid's ItemSelected flag is reset after the loop.
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));

				foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				{
					if (var.ShouldShowInSelectedGrid() || var.IsSelectedKey())
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), var.InternalName, var.GetEffectiveVariableName());
				}

				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.Append("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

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
		#endregion Add
		#region CheckAll

		// Click of the check-all variable, generated only with the new check all and null
		// otherwise. Each line's selection checkbox is set to the check-all value when the two
		// differ, and lines that already match are left untouched.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("CheckAll")]
		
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

		#endregion CheckAll


		#region SelectedClick

		// Click of a row checkbox, generated only with the new check all. The check-all value is
		// set to True and then turned False by any unchecked line. Example: three lines with two
		// checked give False, all three checked give True, and an empty grid gives True.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("SelectedClick")]
		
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
		#endregion SelectedClick

		#endregion
		#region VariablesGenerator
		// Declares the variables the generated code uses, or nothing when no variables part is
		// given. Items is defined on the SDT and Item on its level named after the SDT; for
		// example, an SDT named Customers gives the level CustomersItem. An SDT that is missing or
		// not a collection throws here, while InternalValidateData only reports it.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts != null)
			{
				Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
				if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
					throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);

				Variable var = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDT(var, sdt);
				yield return new FormVariable(var, "Items");
				var = new Variable(varParts);
				CommonHelpers.DefineVariableOnSDTLevel(var, sdt, sdt.Name + "Item");
				yield return new FormVariable(var, "Item");
				var = new Variable(varParts);
				var.Type = eDBType.LONGVARCHAR;
				yield return new FormVariable(var, "XMLItems");
				var = new Variable(varParts);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "SelectedGrid_Reload");
				var = new Variable(varParts);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "SelectedGrid_MultiRowItemSelected");
				var = new Variable(varParts);
				// Decimal because it serves both as the load counter and as the position found by
				// Remove.
				var.Type = eDBType.DECIMAL;
				yield return new FormVariable(var, "SelectedGrid_LoadCount");

				// SelectedCheckAll is declared only with the new check all, matching the
				// generators that read it only under the same test; this line also needs a grid
				// child.
				if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				{
					var = new Variable(varParts);
					var.Type = eDBType.BOOLEAN;
					yield return new FormVariable(var, "SelectedCheckAll");
				}
			}
		}
		#endregion
		#region Validations

		#region IVerifyBeforeGenerate Members
		// Adds every problem it finds to output and returns false if there is any, without
		// throwing. It checks that the SDT root is a collection, that some grid variable is a
		// selected key, that some variable is shown, and that each key or shown variable has a
		// leaf of the same name directly in the SDT root. Example: key CustomerId and shown
		// CustomerName pass against root leaves CustomerId and CustomerName, while a leaf spelled
		// customerName fails, because string.Equals compares ordinally and is case-sensitive.
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool result = true;
			// ChildGridNode looks up the grid child. A node without a grid child reports the
			// missing-grid error.
			if (this.ChildGridNode != null)
			{
				Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				{
					output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this, Messages.SDT)));
					result = false;
				}

				bool hasKey = false;
				bool hasVisibleVar = false;
				foreach (IGridVariableNode var in this.ChildGridNode.GridVariables)
				{
					// The flags accumulate over all variables, so one key anywhere and one shown
					// variable anywhere satisfy the two checks.
					hasKey |= var.IsSelectedKey();
					hasVisibleVar |= var.ShouldShowInSelectedGrid();

				}

				if (!hasKey)
				{
					output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultipleSelectionGridMustHaveKey, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this.ChildGridNode)));
					result = false;
				}
				if (!hasVisibleVar)
				{
					output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this.ChildGridNode)));
					result = false;
				}

				// Skipped when the SDT could not be loaded, since that error has already been
				// reported; only the direct leaf items of the root are searched, not nested
				// levels.
				foreach(IGridVariableNode gridvar in this.ChildGridNode.GridVariables)
				{
					if(sdt != null && (gridvar.IsSelectedKey() || gridvar.ShouldShowInSelectedGrid()))
					{ //the variable goes to the selected items, so the SDT must have a matching item
						string grivarname = gridvar.GetEffectiveVariableName();
						bool varfound = false;
						foreach(Jalnora.Common.Helpers.Structure.IStructureItem item in sdt.SDTStructure.Root.Items)
						{
							if(item.IsLeafItem && item is SDTItem && string.Equals((item as SDTItem).Name, grivarname))
							{
								varfound = true;
								break;
							}
						}
						if(varfound == false)
						{
							output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, grivarname), Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
							// The first missing name adds one error and returns at once, so later
							// missing names are not listed; errors already added above stay in
							// output.
							return false;
						}
					}
				}
			}
			else
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.MultipleSelectionErrorChildGridNotFound, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
				result = false;
			}
			return result;
		}
		#endregion IVerifyBeforeGenerate Members

		#endregion
		#region IGetRowsCells Members
		// One row of three cell labels, in the same order as the three cells that both layouts
		// emit.
		public string[][] GetRowsCells()
		{
			return new string[][]{new string[]{"Original Grid", "Selector Buttons", "Selected Grid"}};
		}
		#endregion

		#region IHelpKey Members

		public override int GetHelpPageId()
		{
			return 19930;
		}

		#endregion IHelpKey Members
	}
}
