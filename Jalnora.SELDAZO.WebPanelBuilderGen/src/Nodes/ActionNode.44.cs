/*
 * Models one action node in a form designer and turns it into form markup or generated code lines.
 * Each action is a button, an image or a text link. Every property is read and written by name
 * through GetPropertyValue and SetPropertyValue, and resolver attributes route defaults,
 * visibility and validity to GetDefaultValue, IsVisibleProperty and IsValid. Those answers depend
 * mostly on what kind of node the parent is: grid columns, an actions container, a combo or an
 * attributes node. GetWebForm and GetAbstractWebForm each split into an in-grid path and an
 * outside-grid path, and both reject Button actions inside grid columns. The remaining methods
 * emit class-assignment and visibility-check lines that use the same control and variable names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Builders;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Variables;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Architecture.Common.Objects;

using Artech.Common.Properties;

using Artech.Udm.Framework;

using IEnumerableHelper = Artech.Genexus.Common.Helpers.IEnumerableHelper;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef entry with id ContainerTable is the control that GetTableContainerControlName
	/// resolves through GetControlNameFromId("ContainerTable"); its name pattern embeds the node's
	/// InternalName.
	/// </summary>
	[NodeDefinitionAttribute("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDefAttribute("ContainerTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.Property, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues

	{

        #region Properties

		/// <summary>
		/// Shown in the designer only when the parent is an AttributesNode (see IsVisibleProperty).
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public override bool NoSkip
		{
			get
			{
				return GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// Default, visibility and validity all depend on the parent: Text by default in grid
		/// columns, otherwise the actions container's default or Button. Button is rejected in grid
		/// columns, and the property is hidden inside a combo.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			get
			{
				return GetPropertyValue<ActionTypeEnum>("Type");
			}
			set
			{
				SetPropertyValue("Type", value);
			}
		}

		/// <summary>
		/// The getter goes through GetClassType instead of reading the bag directly. When unset,
		/// the default comes from GetThemeDefaultValue, which depends on Type. IsValid accepts any
		/// value.
		/// </summary>
		[Category("Appearance")]
		[Description("Class")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		public ClassType Theme
		{
			get
			{
				return (ClassType)GetClassType(this, "Theme");
			}
			set
			{
				SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// Visible only for Image actions placed directly in grid columns. A value of 0 leaves the
		/// column's width and auto-resize untouched in both grid generators; any positive value
		/// fixes ColWidth and turns ColAutoResize off.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition()]
		public uint ImageColumnWidth
		{
			get
			{
				return GetPropertyValue<uint>("ImageColumnWidth");
			}
			set
			{
				SetPropertyValue("ImageColumnWidth", value);
			}
		}

		/// <summary>
		/// Shown only for an action in an actions container that is not directly under a grid;
		/// Position covers the grid case, so at most one of the two is visible.
		/// </summary>
		[DefaultValue(Region_Enum.Left)]
		[Description("Position")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[Category("Layout")]
		public Region_Enum Region
		{
			get
			{
				return GetPropertyValue<Region_Enum>("Region");
			}
			set
			{
				SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// The allowed values come from GetValues, which reads the available action regions of the
		/// form's layout object. Visible only for an action in an actions container whose parent is
		/// a grid.
		/// </summary>
		[BaseDesignerNodeValuesResolver()]
		[DefaultValue("Grid-Associated (Left)")]
		[NodePropertyDefinition()]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get
			{
				return GetPropertyValue<string>("Position");
			}
			set
			{
				SetPropertyValue("Position", value);
			}
		}

		/// <summary>
		/// Hidden inside a combo. Written as the ReturnOnClick column property when the action is
		/// rendered in grid columns.
		/// </summary>
		[Category("Prompt")]
		[NodePropertyDefinition()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ReturnOnClick
		{
			get
			{
				return GetPropertyValue<bool>("ReturnOnClick");
			}
			set
			{
				SetPropertyValue("ReturnOnClick", value);
			}
		}

		/// <summary>
		/// Each responsive flag without an explicit value defaults to the next larger size, with
		/// ShowInLarge defaulting to true; see the cascade in GetDefaultValue.
		/// </summary>
		[Category("Responsive Design")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		public bool ShowInExtraSmall
		{
			get
			{
				return GetPropertyValue<bool>("ShowInExtraSmall");
			}
			set
			{
				SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			get
			{
				return GetPropertyValue<bool>("ShowInSmall");
			}
			set
			{
				SetPropertyValue("ShowInSmall", value);
			}
		}

		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInMedium
		{
			get
			{
				return GetPropertyValue<bool>("ShowInMedium");
			}
			set
			{
				SetPropertyValue("ShowInMedium", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		public bool ShowInLarge
		{
			get
			{
				return GetPropertyValue<bool>("ShowInLarge");
			}
			set
			{
				SetPropertyValue("ShowInLarge", value);
			}
		}

		/// <summary>
		/// Its default comes from the designer settings. HasConditionalVisibility consults it only
		/// when there is no condition, no security and the effective row selection is not None.
		/// </summary>
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public bool ShowActionOnlyIfAvailable
		{
			get
			{
				return GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
			}
			set
			{
				SetPropertyValue("ShowActionOnlyIfAvailable", value);
			}
		}

		#endregion Properties

		#region Constructor

		/// <summary>
		/// Adds nothing to the base initialization.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{

		}

		#endregion Constructor

		/// <summary>
		/// Supplies dropdown values only for Position; every other property gets an empty sequence.
		/// The layout object is looked up through the cache, using ResponsiveLayoutObject when the
		/// root form uses the WebPanel generator and LayoutObject otherwise. Each region string
		/// becomes both the stored value and the displayed text.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case "Position":
					var webFormNodePosition = this.FormDesignerPart.RootElement as WebFormNode;
					var lo = webFormNodePosition.WebFormGenerator == WebFormGenerators_Enum.WebPanel ? Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webFormNodePosition.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model) : Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webFormNodePosition.LayoutObject.EntityKey, this.FormDesignerPart.Model);
					return from s in lo.AvailableActionsRegions
							select new ValuesItem(s, s);

				default:
					return Enumerable.Empty<ValuesItem>();
			}
		}

  #region Implementation of INodeGetDefaultValue

  /// <summary>
  /// Returns true when a default was produced; Theme returns false when no default class could be
  /// found, and any unlisted property defers to the base implementation.
  /// </summary>
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{

			switch (propertyName)
			{
				case "Type":
					// Starting from null lets both an ActionsNode whose GetDefaultActionType
					// yields null and any other non-grid parent fall through to the Button default
					// below.
					value = null;

					if (this.Parent is GridColumnsNode)
					{
						// Grid columns default to Text because IsValid rejects Button there and
						// GetWebForm throws for it.
						value = ActionTypeEnum.Text;
					}
					else
					{
						//it's a dynamic default (depending on the actions container)
						if (this.Parent is ActionsNode)
							value = (Parent as ActionsNode).GetDefaultActionType();

						if (value == null)
							value = ActionTypeEnum.Button;
					}
					break;

				case "ImageColumnWidth":
					// The width is read from the designer settings on each request, so a settings
					// change affects every action that has no explicit width.
					var imageColumnSettings = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>();
					value = imageColumnSettings.ImageActionColumnWidth;
					break;

				case "Tooltip":
					// Type is read from the supplied bag. Only Image actions get a default
					// tooltip: the internal name with a space inserted between each lowercase
					// letter and the uppercase letter after it. For example, "DeleteSelected"
					// becomes "Delete Selected" and "doPDFExport" becomes "do PDFExport", because
					// runs of capitals are not split.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						value = string.Empty;
					else
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;

				// Defaults cascade from large to small: ShowInLarge defaults to true, Medium takes
				// Large, Small takes Medium and ExtraSmall takes Small. With all four unset, all
				// are true; setting only ShowInLarge to false makes the other three default to
				// false too.
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					break;

                case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					break;

                case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					break;

                case "Theme":
					// A null result is reported as "no default" instead of being stored as one.
					value = GetThemeDefaultValue();
					return value != null;

				case "ShowActionOnlyIfAvailable":
                    var webPanelDesignerSettings = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>();
					// The default follows the designer settings.
					value = webPanelDesignerSettings.ShowActionsOnlyIfAvailable;					
					break;

				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}
			return true;
		}
        
		/// <summary>
		/// Inside an actions container, the class the layout defines for the current Type is used
		/// first. When none is found, or the parent is anything else, a fixed class name is used
		/// instead, and Button picks its class according to whether the root form uses the WebPanel
		/// generator. Reading Type here can itself resolve Type's default. A Type outside the three
		/// handled values leaves the result null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetThemeDefaultValue()
		{
			object value = null;

			if (Parent is ActionsNode actionsNode)
			{
				switch (Type)
				{
					case ActionTypeEnum.Button:
						value = actionsNode.GetLayoutDefinedButtonClassValue();
						break;

					case ActionTypeEnum.Image:
						value = actionsNode.GetLayoutDefinedImageClassValue();
						break;

					case ActionTypeEnum.Text:
						value = actionsNode.GetLayoutDefinedTextClassValue();
						break;
				}
			}

			if (value is null)
			{
				switch (Type)
				{
					case ActionTypeEnum.Button:
						if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel)
							value = new ClassType(this.Model, "LanviRaButton_MainAction");
						else
							value = new ClassType(this.Model, "Button_Standard");
						break;

					case ActionTypeEnum.Image:
						value = new ClassType(this.Model, "Image_Action");
						break;

					case ActionTypeEnum.Text:
						// Text actions fall back to a class built from an empty name, so the
						// result is non-null and GetDefaultValue reports a default.
						value = new ClassType(this.Model, "");
						break;
				}
			}
			return value;
		}
        
		#endregion Implementation of INodeGetDefaultValue

		#region Implementation of INodeIsVisibleProperty

		/// <summary>
		/// Answers depend on the parent kind, and for the responsive flags on the root form's
		/// generator.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// The responsive flags appear only when the root form uses the WebPanel
					// generator.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel;

				case "Theme":
					return !(Parent is ComboNode);

				case "Region":
					// With a parent ActionsNode under a grid, Position is shown and Region is
					// hidden. With an ActionsNode elsewhere, Region is shown. With any other
					// parent, neither is shown.
					return Parent is ActionsNode && !((Parent as ActionsNode).Parent is BaseGridNode);

				case "ReturnOnClick":
					return !(Parent is ComboNode);

				case "Position":
					return Parent is ActionsNode && (Parent as ActionsNode).Parent is BaseGridNode;

				case "NoSkip":
					return Parent is AttributesNode;

				case "Type":
					return !(Parent is ComboNode);

				case "ImageColumnWidth":
					// Type is read from the bag, so the visibility follows the value currently
					// being edited.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && this.Parent is GridColumnsNode;

				case "ShowActionOnlyIfAvailable":
                    // True for an action in a grid's actions container, or for an action in a
                    // combo that sits inside such a container.
                    if (Parent is ActionsNode gridActions && gridActions.Parent is BaseGridNode)
						return true;
					else if (Parent is ComboNode comboNode && comboNode.Parent is ActionsNode)
						return comboNode.Parent.Parent is BaseGridNode;
					else
						return false;

				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}
		#endregion Implementation of INodeIsVisibleProperty

		#region Implementation of INodeIsValid

		/// <summary>
		/// Only Type has a real rule here, mirroring the Button rejection in the grid generators;
		/// every Theme value is accepted.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Type":
					return !((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode);

				case "Theme":
					return true;

				default:
					return base.IsValid(propertyName, propertyBag, value);
			}
		}
		#endregion Implementation of INodeIsValid

		#region WinForm
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override String InternalCaption
		{
			get
			{
				return String.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
			}
		}
		#endregion WinForm
		#region IWebFormAction Members

		/// <summary>
		/// A child of a combo yields an empty string. In grid columns, Text and Image actions are
		/// emitted as grid variables with column properties, and Button throws. Everywhere else,
		/// Text becomes a read-only variable, Button becomes a button control, and Image becomes an
		/// image control that refers to the referenced image object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sboAux = new StringBuilder();
			string theme = string.Empty;

			if (this.Parent is ComboNode)
				return sboAux.ToString();

			if (this.Parent is GridColumnsNode)
			{
				var htmlControlProperties = new Dictionary<string, object>();
				ActionTypeEnum gridActionType = this.Type;

				switch (gridActionType)
				{
					case ActionTypeEnum.Text:
						// A CheckInvalidValues event is wired to "Enter"; any other event type
						// uses the generated event name for the id "Event". Every generator in
						// this class applies the same mapping.
						htmlControlProperties["eventGX"] = this.EventType == EventTypeEnum.CheckInvalidValues ? "Enter" : this.GetEventNameFromId("Event");
						htmlControlProperties["ColReadOnly"] = true;
						htmlControlProperties["ReturnOnClick"] = this.ReturnOnClick;

						sboAux.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, htmlControlProperties));
						break;

					case ActionTypeEnum.Image:
						// A width of 0 keeps the grid's default sizing.
						if (this.ImageColumnWidth > 0)
						{
							htmlControlProperties["ColAutoResize"] = false;
							htmlControlProperties["ColWidth"] = this.ImageColumnWidth;
						}

						htmlControlProperties["eventGX"] = this.EventType == EventTypeEnum.CheckInvalidValues ? "Enter" : this.GetEventNameFromId("Event");
						htmlControlProperties["ReturnOnClick"] = this.ReturnOnClick;

						// An alt attribute is added only when AlternateText is not null; an empty
						// string is still added.
						if (this.AlternateText != null)
							htmlControlProperties.Add("alt", this.AlternateText);

						sboAux.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, htmlControlProperties));
						break;

					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
				}

				return sboAux.ToString();
			}

			ActionTypeEnum actionType = this.Type;
			string eventName = this.EventType == EventTypeEnum.CheckInvalidValues ? "Enter" : this.GetEventNameFromId("Event");

			switch (actionType)
			{
				case ActionTypeEnum.Text:
					// Text falls back to an empty class when Theme is null.
					theme = this.Theme != null ? this.Theme.ToString() : string.Empty;

					var htmlControlPropertiesVariable = new Dictionary<string, object>();
					htmlControlPropertiesVariable.Add("eventGX", eventName);
					htmlControlPropertiesVariable.Add("ReadOnly", true);
					htmlControlPropertiesVariable.Add("title", this.Tooltip);

					sboAux.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Action"), theme, null, htmlControlPropertiesVariable));
					break;

				case ActionTypeEnum.Button:
					theme = this.Theme.ToString();

					var htmlControlPropertiesButton = new Dictionary<string, object>();
					htmlControlPropertiesButton.Add("title", this.Tooltip);

					sboAux.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("ActionControl"), theme, this.Caption, eventName, htmlControlPropertiesButton));
					break;

				case ActionTypeEnum.Image:
					theme = this.Theme.ToString();
					KBObjectReference imageRef = this.Image;
					Image image = null;
					string sImageFile = string.Empty;

					// The image file is the image object's key as a string. It stays empty when
					// there is no reference or when the reference does not resolve to an Image.
					if (imageRef != null)
						image = imageRef.GetKBObject(this.FormDesignerPart.Model) as Image;

					if (image != null)
						sImageFile = image.Key.ToString();

					var htmlControlPropertiesImage = new Dictionary<string, object>();

					if (this.AlternateText != null)
						htmlControlPropertiesImage.Add("alt", this.AlternateText);

					sboAux.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("ActionControl"), theme, sImageFile, eventName, this.Tooltip, htmlControlPropertiesImage));
					break;
			}

			return sboAux.ToString();
		}

		/// <summary>
		/// The grid branch for the abstract form. Compared with GetWebForm's grid branch, it also
		/// sets ColVisible from Visible and a ColumnClass built from the responsive flags. Text
		/// columns also add the fixed class K2BT_TextAction to their theme through
		/// UniqueWordList.AddUniqueWord.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateActionInGrid()
		{
			StringBuilder sboAux = new StringBuilder();
			String theme = string.Empty;

			var htmlControlProperties = new Dictionary<string, object>();

			ActionTypeEnum actionType = this.Type;
			switch (actionType)
			{
				case ActionTypeEnum.Text:
					htmlControlProperties["eventGX"] = this.EventType == EventTypeEnum.CheckInvalidValues ? "Enter" : this.GetEventNameFromId("Event");
					htmlControlProperties["ColReadOnly"] = true;
					htmlControlProperties["ReturnOnClick"] = this.ReturnOnClick;
					htmlControlProperties["ColVisible"] = this.Visible;
					// The responsive column classes are joined with single spaces; for example,
					// the list ["a", "b"] becomes "a b".
					htmlControlProperties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

					theme = this.Theme != null ? this.Theme.ToString() : string.Empty;
                    string textClass = LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");

					sboAux.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), textClass, "", null, htmlControlProperties));
					break;

				case ActionTypeEnum.Image:
					if (this.ImageColumnWidth > 0)
					{
						htmlControlProperties["ColAutoResize"] = false;
						htmlControlProperties["ColWidth"] = this.ImageColumnWidth;
					}

					htmlControlProperties["eventGX"] = this.EventType == EventTypeEnum.CheckInvalidValues ? "Enter" : this.GetEventNameFromId("Event");
					htmlControlProperties["ReturnOnClick"] = this.ReturnOnClick;
					htmlControlProperties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

					if (this.AlternateText != null)
						htmlControlProperties.Add("alt", this.AlternateText);

					sboAux.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, htmlControlProperties));
					break;

				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
			}

			return sboAux.ToString();
		}

		/// <summary>
		/// Static so that a caller can render an action from explicit values without a node. Each
		/// branch appends its responsive class to baseTheme after a space: for example,
		/// "Button_Standard" and "R" give "Button_Standard R". Image and Button use controlName,
		/// Button also uses caption, and Text uses variableName with labelPosition "None". Any
		/// other type returns null.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall,
			bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			string imageFile = string.Empty;
			Dictionary<string, object> buttonProperties;
			Dictionary<string, object> imageProperties;

			switch (actionType)
			{
				case ActionTypeEnum.Image:
					baseTheme = $"{baseTheme} {WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)}";

					if (image != null)
						imageFile = image.Key.ToString();

					imageProperties = new Dictionary<string, object>();
					imageProperties.Add("eventGX", eventName);
					imageProperties.Add("title", tooltip);

					if (alternateText != null)
						imageProperties.Add("alt", alternateText);

					return WebLayoutHelper.Image(controlName, baseTheme, imageFile, imageProperties);

				case ActionTypeEnum.Button:
					baseTheme = $"{baseTheme} {WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)}";
					buttonProperties = new Dictionary<string, object>();
					buttonProperties.Add("title", tooltip);

					return WebLayoutHelper.Button(controlName, baseTheme, caption, eventName, buttonProperties);

				case ActionTypeEnum.Text:
					baseTheme = $"{baseTheme} {WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)}";
					buttonProperties = new Dictionary<string, object>();
					buttonProperties.Add("eventGX", eventName);
					buttonProperties.Add("ReadOnly", true);
					buttonProperties.Add("title", tooltip);
					buttonProperties["labelPosition"] = "None";
					
					return WebLayoutHelper.Variable(variableName, baseTheme, "", null, buttonProperties);
			}

			return null;
		}

		/// <summary>
		/// Gathers the inputs each action type needs and leaves the others null, then passes them
		/// to the static overload.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateActionOutsideGrid()
		{
			Image image = null;
			string defaultClass = null;
			string variableName = null;
			string controlName = null;
			string eventName = null;

			ActionTypeEnum actionType = this.Type;
			switch (actionType)
			{
				case ActionTypeEnum.Image:
					if (this.Image != null)
						image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Image;

					// The Image branch maps CheckInvalidValues to "Enter" as the Button and Text
					// branches do.
					eventName = this.EventType == EventTypeEnum.CheckInvalidValues ? "Enter" : this.GetEventNameFromId("Event");
                    defaultClass = this.Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					break;

				case ActionTypeEnum.Button:
					defaultClass = this.Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					eventName = this.EventType == EventTypeEnum.CheckInvalidValues ? "Enter" : this.GetEventNameFromId("Event");
					break;

				case ActionTypeEnum.Text:
					string baseClass = (this.Theme != null) ? this.Theme.ToString() : String.Empty;
                    // Text actions add the fixed class K2BT_TextAction to their theme, matching
                    // the in-grid Text rendering.
                    defaultClass = LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(baseClass, "K2BT_TextAction");
					variableName = this.GetVariableNameFromId("Action");
					eventName = this.EventType == EventTypeEnum.CheckInvalidValues ? "Enter" : this.GetEventNameFromId("Event");
					break;
			}
            
            return GenerateActionOutsideGrid(this.Type, defaultClass, image, controlName, variableName, this.Caption, eventName, this.Tooltip, this.AlternateText, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
		}

		/// <summary>
		/// Combo children cannot be rendered on their own and raise an error. Grid-column actions
		/// and all other actions go to their respective generators.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is ComboNode)
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			else if (Parent is GridColumnsNode)
			{
				return this.GenerateActionInGrid();
			}
			else
			{
				return this.GenerateActionOutsideGrid();
			}

		}
		#endregion


		/// <summary>
		/// Emits one assignment line. For variable name "V" and responsive classes ["c1", "c2"],
		/// the line is &amp;V.ColumnHeaderClass = ThemeClass:c1 + !" " + ThemeClass:c2. The
		/// responsive classes are used only when the root form uses the WebPanel generator.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			// The "&" prefix is how the emitted code refers to the action's variable, the same
			// form ControlName returns for Text actions.
			String actionName = "&" + this.GetVariableNameFromId("Action");

			List<string> themes = new List<string>();

            if (this.FormDesignerPart.RootElement is WebFormNode webForm && webForm.WebFormGenerator == WebFormGenerators_Enum.WebPanel)
			{
				themes = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			var themeClasses = String.Join(" + !\" \" + ", themes.Select(s => "ThemeClass:" + s).ToArray());

			sb.AppendLine($"{actionName}.ColumnHeaderClass = {themeClasses}");
		}

		/// <summary>
		/// Builds the same kind of line as the column header method, but for ColumnClass, and
		/// appends rowClass last when it is non-empty. For example, ["c1"] with rowClass "r" gives
		/// ThemeClass:c1 + !" " + ThemeClass:r.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string actionName = "&" + this.GetVariableNameFromId("Action");
			var themes = new List<string>();

            if (this.FormDesignerPart.RootElement is WebFormNode webForm && webForm.WebFormGenerator == WebFormGenerators_Enum.WebPanel)
			{
				themes = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			if (!String.IsNullOrEmpty(rowClass))
			{
				themes.Add(rowClass);
			}

			var themeClasses = String.Join(" + !\" \" + ", themes.Select(s => "ThemeClass:" + s).ToArray());

			sb.AppendLine($"{actionName}.ColumnClass = {themeClasses}");
		}



		/// <summary>
		/// Button and Image actions test their control's visibility, while Text actions test the
		/// variable with the "&amp;" prefix; any other type throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum actionType = this.Type;

			switch (actionType)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return this.GetControlNameFromId("ActionControl") + ".Visible = True";

				case ActionTypeEnum.Text:
					return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
			}

			throw new NotImplementedException(String.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}

		/// <summary>
		/// The checks run in order: a non-empty condition or enabled security always means
		/// conditional visibility. Otherwise, an effective row selection of None rules it out, and
		/// only then does ShowActionOnlyIfAvailable decide. For example, with no condition, no
		/// security and row selection not None, the result equals that flag.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool HasConditionalVisibility()
		{
			if (!String.IsNullOrEmpty(this.Condition?.Data) || this.HasSecurityEnabled)
				return true;
			else if (this.EffectiveRowSelection() == RowSelectionTypeEnum.None)
				return false;
			else
                return this.ShowActionOnlyIfAvailable;
		}

		#region Implementation of IAbstractWebFormGenerator

		/// <summary>
		/// Text actions, and Image actions inside grid columns, are rendered as variables, so their
		/// name is the "&amp;" variable form. Button actions, and Image actions elsewhere, use the
		/// control id "ActionControl". Any other type raises an error that includes the type.
		/// </summary>
		internal override string ControlName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (this.Type == ActionTypeEnum.Button)
				{
					return this.GetControlNameFromId("ActionControl");
				}
				else if (this.Type == ActionTypeEnum.Text)
				{
					//The action is using a variable (so the name is defined by its internal variable id)
					return String.Format("&{0}", this.GetVariableNameFromId("Action"));
				}
				else if (this.Type == ActionTypeEnum.Image)
				{
					if (this.Parent is GridColumnsNode)
					{
						return String.Format("&{0}", this.GetVariableNameFromId("Action"));
					}
					else
					{
						return this.GetControlNameFromId("ActionControl");
					}
				}
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}

		/// <summary>
		/// The same id is passed to GetVariableNameFromId by every generator in this class.
		/// </summary>
		internal override string VariableInternalId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return "Action";
			}
		}

		#endregion Implementation of IAbstractWebFormGenerator

        #region IComboAction Members

        /// <summary>
        /// True exactly when the parent is a combo, which is also the case in which GetWebForm
        /// returns empty and GetAbstractWebForm throws.
        /// </summary>
        public override bool IsComboAction
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Parent is ComboNode;
            }
        }

        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
                //if action is in Grid Columns (simple grid) section return the Grid
				if (Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();

                //if action is in a combo inside the Grid Columns section return the Grid
				if (Parent is ComboNode && Parent.Parent is GridColumnsNode)
                    return GetParent<BaseGridNode>();

                //otherwise look for an ancestor Free Style section and return its Grid
                var fsNode = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				// When the ancestor query yields null, the result is null, meaning the action is
				// not tied to a grid row.
				return fsNode?.GetParent<BaseGridNode>();
			}
        }

        #endregion

        #region IWebControlProvider Members

        /// <summary>
        /// Resolves the id declared by the ControlDef attribute on the class.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("ContainerTable");
        }
        #endregion


        #region Properties

        /// <summary>
        /// Returns the same constant id for every action node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			#region User code
			return 19952;
			#endregion User code
		}

		#endregion Properties
	}
}
