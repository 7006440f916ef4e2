/*
 * Models one action placed in a web panel's designer tree and turns it into web form markup. Its
 * properties are read and written through the node's property bag. GetDefaultValue,
 * IsVisibleProperty, IsValid and GetValues answer per property name, and most answers depend on
 * the parent: grid columns, an actions container (inside or outside a grid) or an action group.
 * Output comes from two paths: GetWebForm, and GetAbstractWebForm, which dispatches to
 * GenerateActionInGrid or GenerateActionOutsideGrid. Each path branches on Text, Button or Image,
 * and the responsive show-in flags and overflow setting become CSS column or control classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;

using Messages = LanviRa.Resources.Messages;
using LanviRa.Resources;
using LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares a table control named after the action's InternalName that wraps the action;
    /// GetTableContainerControlName returns its generated name through the "ContainerTable" id.
    /// </summary>
    [ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.FirstActionVisibility, "ActionContainerTable_{InternalName}", true)]
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName" )]              
    public class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction, IWebFormGenerator, INodeGetValues, IStandardGridActionColumn, IStandardGridActionGroupMember
	{
        #region Constructor

		/// <summary>
		/// Adds nothing of its own; parent and designer part are passed straight to the base node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        #endregion

		/// <summary>
		/// The default, visibility and validity of Type are re-evaluated when the parent changes,
		/// because GetDefaultValue, IsVisibleProperty and IsValid all decide by parent kind.
		/// </summary>
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue< ActionTypeEnum > ("Type");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue ("Type", value);
			}
		}

		/// <summary>
		/// Unlike the other properties, this value is read and written through the shared property
		/// definition instance on Attributes, not through GetPropertyValue with a name string.
		/// </summary>
		[NodePropertyDefinition( Definition = typeof( ElementRelativePositionProperty ) )]
		public override Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum ElementRelativePosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ElementRelativePositionProperty.Instance.GetValue(Attributes);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ElementRelativePositionProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// The default is re-resolved when Type changes, because GetThemeDefaultValue picks a class
		/// by action type.
		/// </summary>
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "Theme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue ("Theme", value);
			}
		}

		/// <summary>
		/// The default comes from the designer settings' ImageActionColumnWidth. A value of 0
		/// leaves the grid column auto-sized, because generation sets ColWidth only when the width
		/// is above zero.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition]
		public uint ImageColumnWidth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue< uint > ("ImageColumnWidth");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue ("ImageColumnWidth", value);
			}
		}

		/// <summary>
		/// Shown only for actions in an actions container that is not inside a grid (see
		/// IsVisibleProperty).
		/// </summary>
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Position")]
		[Category("Layout")]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue< Region_Enum > ("Region");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue ("Region", value);
			}
		}

		/// <summary>
		/// The allowed values come from the layout's available action regions through GetValues.
		/// The value "Downloads Section" changes the default Button theme in GetThemeDefaultValue.
		/// </summary>
		[BaseDesignerNodeValuesResolver]
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue< string > ("Position");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue ("Position", value);
			}
		}

		/// <summary>
		/// Defaults to "Never" and is shown only in grid columns. In that case it also controls
		/// whether the four responsive show-in flags are visible, and it feeds the responsive
		/// column classes.
		/// </summary>
		[BaseDesignerNodeValuesResolver]
		[Category("Layout")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string MoveToOverflowMenu
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue< string > ("MoveToOverflowMenu");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue ("MoveToOverflowMenu", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		public bool ReturnOnClick
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue< bool > ("ReturnOnClick");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue ("ReturnOnClick", value);
			}
		}

		/// <summary>
		/// The defaults cascade downward from ShowInLarge, whose default is true: Medium defaults
		/// to Large, Small to Medium and ExtraSmall to Small. Example: with only ShowInLarge set to
		/// false, all four flags resolve to false.
		/// </summary>
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[NodePropertyDefinition]
		public bool ShowInExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue< bool > ("ShowInExtraSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue ("ShowInExtraSmall", value);
			}
		}

		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		public bool ShowInSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue< bool > ("ShowInSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue ("ShowInSmall", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue< bool > ("ShowInMedium");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue ("ShowInMedium", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		[DefaultValue( true )]
		public bool ShowInLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue< bool > ("ShowInLarge");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue ("ShowInLarge", value);
			}
		}

		/// <summary>
		/// The default comes from the designer settings. With row selection enabled, this flag
		/// makes the action conditionally visible in HasConditionalVisibility.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool ShowActionOnlyIfAvailable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue< bool > ("ShowActionOnlyIfAvailable");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue ("ShowActionOnlyIfAvailable", value);
			}
		}

		/// <summary>
		/// Supplies dropdown values for Position and MoveToOverflowMenu; every other property name
		/// gets an empty sequence.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<ValuesItem> GetValues (string propertyName)
		{
			switch (propertyName)
			{
			case "Position":
				LayoutObject layout = null;
				WebFormNode webFormRoot = FormDesignerPart.RootElement as WebFormNode;
				// Responsive generation reads regions from the responsive layout object, other
				// generation from the classic layout object; both go through LayoutObjectCache.
				if (webFormRoot.WebFormGenerator != WebFormGenerators_Enum.Responsive)
				{
					layout = LayoutObjectCache.GetLayoutObject( webFormRoot.LayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					layout = LayoutObjectCache.GetLayoutObject( webFormRoot.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				// Each region string serves as both the stored value and the displayed text.
				return from s in layout.AvailableActionsRegions select new ValuesItem(s, s);
			case "MoveToOverflowMenu":
				return from s in CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues select new ValuesItem(s, s);
			}
			return System.Linq.Enumerable.Empty<ValuesItem> ();
		}


		/// <summary>
		/// Computes defaults for this node's own properties and hands any other name to the base
		/// class. Several defaults read sibling values from the supplied property bag, not from
		/// this node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue (string propertyName, IPropertyBag properties, out Object value)
		{
			switch (propertyName)
			{
			case "Type":
				value = null;
				// Grid columns get Text, since IsValid rejects Button there. An actions container
				// supplies its own default. Any other parent, or a null result from the container,
				// falls back to Button.
				if (Parent is GridColumnsNode)
					value = ActionTypeEnum.Text;
				else if (Parent is ActionsNode)
					value = ((ActionsNode) Parent).GetDefaultActionType ();
				if (value == null)
					value = ActionTypeEnum.Button;
				return true;
			case "ImageColumnWidth":
				value = ((WebPanelDesignerSettings) FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings> ()).ImageActionColumnWidth;
				return true;
			case "ShowInExtraSmall":
				value = properties.GetPropertyValue<bool> ("ShowInSmall");
				return true;
			case "ShowInSmall":
				value = properties.GetPropertyValue<bool> ("ShowInMedium");
				return true;
			case "ShowInMedium":
				value = properties.GetPropertyValue<bool> ("ShowInLarge");
				return true;
			case "Theme":
				value = GetThemeDefaultValue ();
				// Returning false tells the caller that no default exists when
				// GetThemeDefaultValue finds no class for the action type.
				return (value != null);
			case "ShowActionOnlyIfAvailable":
				value = ((WebPanelDesignerSettings) this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings> ()).ShowActionsOnlyIfAvailable;
				return true;
			case "MoveToOverflowMenu":
				value = "Never";
				return true;
			case "Tooltip":
				// For Image actions the tooltip is the InternalName with a space inserted before
				// each capital that follows a lowercase letter. Example: "ExportToExcel" becomes
				// "Export To Excel". Consecutive capitals are not split.
				if (properties.GetPropertyValue<ActionTypeEnum> ("Type") == ActionTypeEnum.Image)
					value = Regex.Replace (properties.GetPropertyValue<string> ("InternalName"), "([a-z])([A-Z])", "$1 $2");
				else
					value = string.Empty;
				return true;
			}
			return base.GetDefaultValue (propertyName, properties, out value);
		}

		/// <summary>
		/// First asks an actions-container parent for the class its layout defines for the current
		/// Type. Only when that gives null does it fall back to a fixed class chosen by the
		/// effective action type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetThemeDefaultValue ()
		{
			Object value = null;

			if (Parent is ActionsNode)
			{
				ActionsNode actions = Parent as ActionsNode;
				switch (Type)
				{
				case ActionTypeEnum.Text:
					value = actions.GetLayoutDefinedTextClassValue();
					break;
				case ActionTypeEnum.Button:
					value = actions.GetLayoutDefinedButtonClassValue();
					break;
				case ActionTypeEnum.Image:
					value = actions.GetLayoutDefinedImageClassValue();
					break;
				}
			}

			if (value == null)
			{
				// Text gets an empty class and Image a fixed image class. For Button, a grid's
				// "Downloads Section" position takes the export standard action's button class, or
				// null when no export action is configured. Otherwise the class depends on whether
				// the generator is responsive.
				ActionTypeEnum type = GetEffectiveActionType();
				switch (type)
				{
				case ActionTypeEnum.Text:
					value = new ClassType (Model, "");
					break;
				case ActionTypeEnum.Button:
					if (Parent is ActionsNode && Parent.Parent is BaseGridNode && Position == "Downloads Section")
					{
						IStandardAction exportAction = GlobalSettings.ExportStandardAction;
						value = new ClassType (Model, exportAction != null ? exportAction.ButtonClass : null);
					}
					else if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
					{
						value = new ClassType (Model, "Button_Standard");
					}
					else
					{
						value = new ClassType (Model, "LanviRaButton_MainAction");
					}
					break;
				case ActionTypeEnum.Image:
					value = new ClassType (Model, "Image_Action");
					break;
				}
			}
			return value;
		}

		/// <summary>
		/// Decides by parent structure which properties appear in the property grid; names not
		/// listed here go to the base class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty (string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{

			case "ImageColumnWidth":
				return propertyBag.GetPropertyValue<ActionTypeEnum> ("Type") == ActionTypeEnum.Image && Parent is GridColumnsNode;

			case "ShowInLarge":
			case "ShowInMedium":
			case "ShowInSmall":
			case "ShowInExtraSmall":
				// The responsive flags appear only under the responsive generator. Inside grid
				// columns they appear only while MoveToOverflowMenu is "Never".
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
					return false;
				return !(Parent is GridColumnsNode) || MoveToOverflowMenu == "Never";

			case "Region":
				return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);

			case "Position":
				return Parent is ActionsNode && Parent.Parent is BaseGridNode;

			case "MoveToOverflowMenu":
				return Parent is GridColumnsNode;

			// Members of an action group hide their own type, prompt return and theme.
			case "Type":
			case "ReturnOnClick":
			case "Theme":
				return !(Parent is ActionGroupNode);

			// Shown for actions in a grid's actions container, or in an action group that sits in
			// a grid's actions container.
			case "ShowActionOnlyIfAvailable":
				return (Parent is ActionsNode && Parent.Parent is BaseGridNode)
					|| (Parent is ActionGroupNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode);
			}
			return base.IsVisibleProperty (propertyName, propertyBag);
		}

        /// <summary>
        /// Button is rejected for actions inside grid columns. This matches the generators, which
        /// throw for Button actions in a grid. Any Theme value is accepted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            if (propertyName == "Type")
            {
                if (((ActionTypeEnum)value) == ActionTypeEnum.Button && Parent is GridColumnsNode)
                    return false;
                return true;
            }

            if (propertyName == "Theme")
                return true;

            return base.IsValid(propertyName, propertyBag, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
			// Validation only emits the relative-position warning and always returns true, so this
			// node never blocks validation itself.
			PropertyDefinitions.ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion( this, output );

			return true;
        }
        
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Falls back to the base caption while InternalName is null or empty.
                return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        string IWebFormAction.Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Name;
            }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }

		/// <summary>
		/// Action group members produce an empty string, so their markup must come from elsewhere.
		/// Grid columns emit a grid variable with column options. Other parents emit a variable,
		/// button or image control.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder ();

			if (Parent is ActionGroupNode)
				return sb.ToString ();

			ActionTypeEnum type = Type;

			if (Parent is GridColumnsNode)
			{
				Dictionary <string, object> gridControlOptions = new Dictionary<string, object> ();
				switch(type)
				{
				case ActionTypeEnum.Text:
					// With the GX event type the handler is the generated event name; every other
					// event type is wired to "Enter". The same rule is repeated in each branch
					// below.
					gridControlOptions["eventGX"] = (EventType == EventType_Enum.GX) ? GetEventNameFromId ("Event") : "Enter";
					gridControlOptions["ColReadOnly"] = true;
					gridControlOptions["ReturnOnClick"] = ReturnOnClick;
					break;
				case ActionTypeEnum.Button:
					// Button actions cannot be grid columns; IsValid already prevents choosing
					// Button there.
					throw new WebPanelDesignerException( Messages.PELRETECButtonActionNotAllowedInGrid );
				case ActionTypeEnum.Image:
					// Fixes the column width only when a positive width is set, so that
					// auto-resize stays on otherwise.
					if (ImageColumnWidth > 0)
					{
						gridControlOptions["ColAutoResize"] = false;
						gridControlOptions["ColWidth"] = ImageColumnWidth;
					}
					gridControlOptions["eventGX"] = (EventType == EventType_Enum.GX) ? GetEventNameFromId ("Event") : "Enter";
					gridControlOptions["ReturnOnClick"] = ReturnOnClick;

					if (AlternateText != null)
					{
						gridControlOptions.Add("alt", AlternateText);
					}
					break;
				default:
					// An unknown action type returns before anything is appended, so it produces
					// an empty string.
					return sb.ToString ();
				}

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable (GetVariableNameFromId ("Action"), Theme.ToString (), string.Empty, true, (ControlInfo) null, gridControlOptions));
			}
			else
			{
				Dictionary <string, object> optionsForControlAndVariableDefinitions;
				switch(type)
				{
				case ActionTypeEnum.Text:
					// Only the Text branch guards against a null Theme; the Button and Image
					// branches call Theme.ToString() directly.
					string theme = (Theme != null) ? Theme.ToString () : string.Empty;
					optionsForControlAndVariableDefinitions = new Dictionary<string, object> ();
					optionsForControlAndVariableDefinitions.Add("eventGX", (EventType == EventType_Enum.GX) ? GetEventNameFromId ("Event") : "Enter");
					optionsForControlAndVariableDefinitions.Add("ReadOnly", true);
					optionsForControlAndVariableDefinitions.Add("title", Tooltip);
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Action"), theme, (ControlInfo) null, optionsForControlAndVariableDefinitions));
					break;
				case ActionTypeEnum.Button:
					optionsForControlAndVariableDefinitions = new Dictionary<string, object> ();
					optionsForControlAndVariableDefinitions.Add("title", Tooltip);
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId( "ActionControl" ), Theme.ToString (), Caption, (EventType == EventType_Enum.GX) ? GetEventNameFromId ("Event") : "Enter", optionsForControlAndVariableDefinitions));
					break;
				case ActionTypeEnum.Image:
					Jalnora.Architecture.Common.Objects.KBObjectReference imageRef = Image;
					Jalnora.Genexus.Common.Objects.Image image = null;
					string imageName = string.Empty;

					// The image name stays empty when no image is referenced or the referenced
					// object is not an Image. The key string is what the image control receives.
					if (imageRef != null)
					{
						image = imageRef.GetKBObject (FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					}
					if (image != null)
						imageName = image.Key.ToString ();

					Dictionary < string, object > controlOptions = new Dictionary<string, object> ();
					if (AlternateText != null)
					{
						controlOptions.Add("alt", AlternateText);
					}

					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image( GetControlNameFromId( "ActionControl" ), Theme.ToString (), imageName, (EventType == EventType_Enum.GX) ? GetEventNameFromId ("Event") : "Enter", Tooltip, controlOptions));
					break;
				}
			}

			return sb.ToString ();
		}

		/// <summary>
		/// Builds the grid-column markup used by GetAbstractWebForm for actions under grid columns.
		/// Column classes come from GetColumnClassListForAction, and the type is the effective
		/// action type, not the raw Type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();
			Dictionary <string, object> optionsForControlAndVariableDefinitions = new Dictionary<string, object>();
			CssClasses columnClassList = GetColumnClassListForAction();

			ActionTypeEnum type = GetEffectiveActionType();
			switch (type)
			{
			case ActionTypeEnum.Text:
				optionsForControlAndVariableDefinitions["eventGX"] = (EventType == EventType_Enum.GX) ? GetEventNameFromId("Event") : "Enter";
				optionsForControlAndVariableDefinitions["ColReadOnly"] = true;
				optionsForControlAndVariableDefinitions["ReturnOnClick"] = ReturnOnClick;
				// Only Text columns carry the action's Visible value as ColVisible.
				optionsForControlAndVariableDefinitions["ColVisible"] = Visible;
				optionsForControlAndVariableDefinitions["ColumnClass"] = columnClassList.GetValueForWebFormProperty();

				// AddUniqueWord appends the text-action class to the theme without adding it a
				// second time if it is already there.
				string theme = UniqueWordList.AddUniqueWord(Theme != null ? Theme.ToString() : string.Empty, "K2BT_TextAction");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable (GetVariableNameFromId ("Action"), theme, string.Empty, (ControlInfo) null, optionsForControlAndVariableDefinitions));
				break;
			case ActionTypeEnum.Button:
				throw new WebPanelDesignerException( Messages.PELRETECButtonActionNotAllowedInGrid );
			case ActionTypeEnum.Image:
				if (ImageColumnWidth > 0)
				{
					optionsForControlAndVariableDefinitions["ColAutoResize"] = false;
					optionsForControlAndVariableDefinitions["ColWidth"] = ImageColumnWidth;
				}
				optionsForControlAndVariableDefinitions["eventGX"] = (EventType == EventType_Enum.GX) ? GetEventNameFromId("Event") : "Enter";
				optionsForControlAndVariableDefinitions["ReturnOnClick"] = ReturnOnClick;
				optionsForControlAndVariableDefinitions["ColumnClass"] = columnClassList.GetValueForWebFormProperty();

				if (AlternateText != null)
				{
					optionsForControlAndVariableDefinitions.Add("alt", AlternateText);
				}

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable (GetVariableNameFromId ("Action"), Theme.ToString(), string.Empty, (ControlInfo) null, optionsForControlAndVariableDefinitions));
				break;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Actions in a group become invisible action columns carrying the group's column class,
		/// plus a hover class when the general settings show grid actions on row hover. Other
		/// actions get responsive classes built from the overflow setting and the four show-in
		/// flags.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private CssClasses GetColumnClassListForAction()
		{
			CssClasses columnClassList = null;

			if (Parent is ActionGroupNode)
			{
				columnClassList = new CssClasses();
				columnClassList.AddClass("K2BT_InvisibleColumn");
				columnClassList.AddClass("ActionColumn");
				columnClassList.AddClass(((ActionGroupNode) Parent).GetGridActionColumnClass());

				if (K2BGeneralSettings.GetK2BGeneralSettings(Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.ShowOnRowHover)
				{
					columnClassList.AddClass("ActionVisibleOnRowHover");
				}
			}
			else
			{
				columnClassList = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, MoveToOverflowMenu, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			return columnClassList;
		}

		/// <summary>
		/// Appends a responsive visibility class that fits the control kind to the base theme, then
		/// renders a variable, button or image through the layout helper. An unknown action type
		/// returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName,
													   string variableName, string caption, string eventName, string tooltip, string alternateText,
													   bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			string theme = baseTheme;
			Dictionary <string, object> optionsForControlAndVariableDefinitions;

			switch (actionType)
			{
			case ActionTypeEnum.Text:
				theme += ( " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass (ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge) );
				optionsForControlAndVariableDefinitions = new Dictionary<string, object>();
				optionsForControlAndVariableDefinitions.Add("eventGX", eventName);
				optionsForControlAndVariableDefinitions.Add("ReadOnly", true);
				optionsForControlAndVariableDefinitions.Add("title", tooltip);
				// Text actions render as read-only variables with no label.
				optionsForControlAndVariableDefinitions["labelPosition"] = "None";

				return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(variableName, theme, string.Empty, (ControlInfo) null, optionsForControlAndVariableDefinitions);
			case ActionTypeEnum.Button:
				theme += ( " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass (ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge) );
				optionsForControlAndVariableDefinitions = new Dictionary<string, object>();
				optionsForControlAndVariableDefinitions.Add("title", tooltip);

				return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(controlName, theme, caption, eventName, optionsForControlAndVariableDefinitions);
			case ActionTypeEnum.Image:
				theme += ( " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass (ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge) );

				string imageName = string.Empty;
				if (image != null)
					imageName = image.Key.ToString();

				Dictionary < string, object > optionsForControlDefinition = new Dictionary<string,object> ();
				optionsForControlDefinition.Add("eventGX", eventName);
				optionsForControlDefinition.Add("title", tooltip);

				if (alternateText != null)
				{
					optionsForControlDefinition.Add("alt", alternateText);
				}

				return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(controlName, theme, imageName, optionsForControlDefinition );
			}

			return null;
		}

		/// <summary>
		/// Gathers the per-type inputs and forwards them to the static overload. Text uses a
		/// variable name and no control name, while Button and Image use a control name and no
		/// variable name. An unknown type passes nulls, and the overload returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateActionOutsideGrid()
		{
			string theme = null, variableName = null, controlName = null, eventName = null;
			Jalnora.Genexus.Common.Objects.Image image = null;

			switch (Type)
			{
			case ActionTypeEnum.Text:
				theme = UniqueWordList.AddUniqueWord(Theme != null ? Theme.ToString() : string.Empty, "K2BT_TextAction");
				variableName = GetVariableNameFromId("Action");
				eventName = (EventType == EventType_Enum.GX) ? GetEventNameFromId("Event") : "Enter";
				break;
			case ActionTypeEnum.Button:
				theme = Theme.ToString();
				controlName = GetControlNameFromId( "ActionControl" );
				eventName = (EventType == EventType_Enum.GX) ? GetEventNameFromId("Event") : "Enter";
				break;
			case ActionTypeEnum.Image:
				// A null Image reference leaves image null, and the static overload then uses an
				// empty image name.
				if (Image != null)
					image = Image.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
				eventName = (EventType == EventType_Enum.GX) ? GetEventNameFromId("Event") : "Enter";
				theme = Theme.ToString();
				controlName = GetControlNameFromId( "ActionControl" );
				break;
			}

			return GenerateActionOutsideGrid(	Type, theme, image, controlName, 
												variableName,
												Caption, eventName, Tooltip, AlternateText,
												ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge );
		}

		/// <summary>
		/// Action group members cannot be rendered on their own and throw. Grid-column actions use
		/// the grid path, and all others use the outside-grid path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is ActionGroupNode)
				throw new WebPanelDesignerException (Messages.PELRETECCannotGenerateWebFormForActionInCombo);

			else if (Parent is GridColumnsNode)
				return GenerateActionInGrid();
			else
				return this.GenerateActionOutsideGrid();
		}

		/// <summary>
		/// Writes one event-code line that assigns the column header class to the action's
		/// variable. Outside responsive generation the class list stays empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string variableName = "&" + GetVariableNameFromId("Action");
			CssClasses columnClassList = new CssClasses();

			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				columnClassList = GetColumnClassListForAction();
			}

			string columnClass = columnClassList.GetValueForEventCodeAssignment();
			sb.AppendLine(variableName + ".ColumnHeaderClass = "  + columnClass);
		}

		/// <summary>
		/// Like the header initialization, but it also appends the given row class when one is
		/// supplied, so the row's class sits together with the responsive or group column classes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, String rowClass)
		{
			string variableName = "&" + GetVariableNameFromId( "Action" );
			
			CssClasses columnClassList = new CssClasses ();
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				columnClassList = GetColumnClassListForAction ();
			}
			if (!String.IsNullOrEmpty(rowClass)) 
			{
				columnClassList.AddClass(rowClass);
			}

			string classStr = columnClassList.GetValueForEventCodeAssignment ();

			sb.AppendLine(variableName + ".ColumnClass = " + classStr );
		}

		/// <summary>
		/// Text actions are checked through their variable, and Button and Image through their
		/// control. Any other type throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum type = Type;

			switch (type)
			{
			case ActionTypeEnum.Text:
				return "&" + GetVariableNameFromId("Action")  +".Visible = True";
			case ActionTypeEnum.Button:
			case ActionTypeEnum.Image:
				return GetControlNameFromId ("ActionControl") + ".Visible = True";
			}

			throw new NotImplementedException (string.Format (Messages.VisiblityCheckConditionNotImplemented, InternalName));
		}

		/// <summary>
		/// An action counts as conditionally visible if it has condition text, has security
		/// enabled, or relies on row selection with ShowActionOnlyIfAvailable set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasConditionalVisibility()
		{
			return !String.IsNullOrEmpty(GetConditionText())
				|| (HasSecurityEnabled)
				|| (EffectiveRowSelection () != RowSelection_Enum.Disabled && ShowActionOnlyIfAvailable);
		}

		/// <summary>
		/// Image actions inside grid columns are variables, matching GenerateActionInGrid;
		/// elsewhere they are controls. Text actions are always variables and Buttons always
		/// controls.
		/// </summary>
		internal override string ControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				ActionTypeEnum type = GetEffectiveActionType ();

				switch (type)
				{
				case ActionTypeEnum.Button:
					return GetControlNameFromId( "ActionControl" );
				case ActionTypeEnum.Text:
					return string.Format( "&{0}", GetVariableNameFromId( "Action" ) );
				case ActionTypeEnum.Image:
					if (Parent is GridColumnsNode)
						return string.Format( "&{0}", GetVariableNameFromId( "Action" ) );
					else
						return GetControlNameFromId( "ActionControl" );
				}

				throw new WebPanelDesignerException (string.Format (Messages.PELRETECErrorGettingControlNameForAction, Type));
			}
		}

		internal override string VariableInternalId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Action";
			}
		}

		/// <summary>
		/// Actions inside an action group are treated as combo actions.
		/// </summary>
		public override bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Parent is ActionGroupNode;
			}
		}

		/// <summary>
		/// Returns the owning grid when the action is a grid column, sits in an action group under
		/// grid columns, or lies inside a free-style section. Otherwise it returns null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();

				if (Parent is ActionGroupNode && Parent.Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();

				// Looks up the nearest FreeStyleSection ancestor in the designer tree; a null
				// result means the action is not inside one.
				FreeStyleSectionNode freestyleSectionNode = (FreeStyleSectionNode) this.SelectSingleElement ("ancestor::FreeStyleSection");
				if (freestyleSectionNode != null)
					return freestyleSectionNode.GetParent<BaseGridNode>();

				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId( "ContainerTable" );
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19952;
        }
    
		/// <summary>
		/// Returns the designer's InternalName, not Name, which IWebFormAction.Id uses instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetName()
		{
			return InternalName;
		}
	}
}
