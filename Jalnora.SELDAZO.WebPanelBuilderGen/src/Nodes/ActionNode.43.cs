/*
 * Models one action in a web panel designer tree and turns it into web form markup. Its type is
 * Button, Image or Text, and what it produces depends on where it sits: under grid columns, in an
 * actions group, inside a combo, or under attributes. Every designer property is read and written
 * through GetPropertyValue and SetPropertyValue. The resolver attributes on those properties lead
 * to GetDefaultValue, IsVisibleProperty, IsValid and GetValues, which compute defaults, visibility
 * and allowed values from the parent chain and the web form generator. GetAbstractWebForm sends
 * the action to GenerateActionInGrid or GenerateActionOutsideGrid, and GetWebForm builds the same
 * shapes with the WebForm helpers. Other members emit event code lines for column classes and
 * visibility checks.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils.Strings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef declares a container table named "ActionContainerTable_{InternalName}" under
	/// the id "ContainerTable", and GetTableContainerControlName resolves its name from that id.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InvisibleNotForIde, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
		: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// The default comes from the Type case of GetDefaultValue, which looks at the parent node.
		/// IsValid rejects Button when the parent is GridColumnsNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeValidResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Defaults to true. IsVisibleProperty shows it only when the parent is an AttributesNode.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("NoSkip"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// The getter reads through GetClassType rather than GetPropertyValue. When unset, the
		/// default comes from GetThemeDefaultValue, which depends on Type, and IsValid accepts any
		/// value.
		/// </summary>
		[NodePropertyDefinition, Category("Appearance"), Description("Class"), BaseDesignerNodeValidResolver("Type"), BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "Theme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// The default is the ImageActionColumnWidth designer setting. It is shown only for Image
		/// actions under GridColumnsNode. A value of 0 keeps the column auto-resizing, because
		/// generation only sets ColWidth when the width is above 0.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver((string)null), BaseDesignerNodeVisibleResolver("Type")]
		public uint ImageColumnWidth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<uint>("ImageColumnWidth"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ImageColumnWidth", value); }
		}

		/// <summary>
		/// Shown only for actions in an ActionsNode whose own parent is not a grid. Position covers
		/// the grid case.
		/// </summary>
		[NodePropertyDefinition, Category("Layout"), DefaultValue(Region_Enum.Left), Description("Position"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Region_Enum>("Region"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The choices come from GetValues, which reads the regions of the layout object. Shown
		/// only for an ActionsNode that sits inside a BaseGridNode.
		/// </summary>
		[NodePropertyDefinition, Category("Layout"), DefaultValue("Grid-Associated (Left)"), BaseDesignerNodeValuesResolver, BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Position"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Hidden when the parent is a ComboNode. It is copied into the grid column properties for
		/// Text and Image actions.
		/// </summary>
		[NodePropertyDefinition, Category("Prompt"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ReturnOnClick
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (bool)GetPropertyValue<bool>("ReturnOnClick"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// The responsive flags chain their defaults: ExtraSmall takes Small, Small takes Medium,
		/// and Medium takes Large, whose default is true. For example, if only ShowInLarge is set
		/// to false, all four read false until one is set explicitly. All four are shown only with
		/// the Grid1 generator.
		/// </summary>
		[NodePropertyDefinition, Category("Responsive Design"), BaseDesignerNodeDefaultValueResolver("ShowInSmall"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (bool)GetPropertyValue<bool>("ShowInExtraSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		[NodePropertyDefinition, Category("Responsive Design"), BaseDesignerNodeDefaultValueResolver("ShowInMedium"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (bool)GetPropertyValue<bool>("ShowInSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition, Category("Responsive Design"), BaseDesignerNodeDefaultValueResolver("ShowInLarge"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (bool)GetPropertyValue<bool>("ShowInMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition, Category("Responsive Design"), DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (bool)GetPropertyValue<bool>("ShowInLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInLarge", value); }
		}

		/// <summary>
		/// The default is the ShowActionsOnlyIfAvailable designer setting. HasConditionalVisibility
		/// reads it as its last test.
		/// </summary>
		[NodePropertyDefinition, Category("Grid"), BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowActionOnlyIfAvailable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (bool)GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			// Only Position has a value list. The layout object is looked up from the responsive
			// layout when the generator is Grid1 and from the plain layout otherwise. Each region
			// string becomes both the value and its display text. Any other property gets an empty
			// sequence.
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Grid1)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
				}

				return from s in layoutObject.AvailableActionsRegions select new ValuesItem(s, s);
			}

			return Enumerable.Empty<ValuesItem>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Tooltip":
					// Image actions get a tooltip made from InternalName by inserting a space
					// wherever a lowercase letter is followed by an uppercase one. For example,
					// "DeleteRow" becomes "Delete Row" and "SaveXML" becomes "Save XML". Other
					// types get an empty tooltip.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				case "Theme":
					value = GetThemeDefaultValue();
					// Returning false when no theme is found means no default is applied.
					// GetThemeDefaultValue yields null only for a type outside Button, Image and
					// Text.
					return value != null;
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowActionOnlyIfAvailable":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				case "ImageColumnWidth":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
				// In grid columns the default is Text, since IsValid rejects Button there. Under
				// an ActionsNode the parent's GetDefaultActionType decides. If that yields null,
				// or the parent is anything else, the default falls back to Button.
				case "Type":
					value = null;
					if (this.Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
						return true;
					}
					if (this.Parent is ActionsNode)
					{
						value = (this.Parent as ActionsNode).GetDefaultActionType();
					}
					if (value != null) return true;

					value = ActionTypeEnum.Button;
					return true;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}
		}

		/// <summary>
		/// First asks an ActionsNode parent for the class its layout defines for the current Type.
		/// When there is none, it falls back to fixed class names. Because it reads Type, the theme
		/// default follows the resolved type default.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetThemeDefaultValue()
		{
			object returnValue = null;
			ActionTypeEnum actionTypeEnum = Type;

			if (Parent is ActionsNode)
			{
				ActionsNode node = Parent as ActionsNode;
				switch (actionTypeEnum)
				{
					case ActionTypeEnum.Button:
						returnValue = node.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						returnValue = node.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						returnValue = node.GetLayoutDefinedTextClassValue();
						break;
				}
			}

			if (returnValue == null)
			{
				switch (actionTypeEnum)
				{
					case ActionTypeEnum.Button:
						// The fixed Button class depends on the generator: "Button_Standard" when
						// it is not Grid1 and "LanviRaButton_MainAction" when it is Grid1. Text
						// gets a ClassType with an empty name.
						if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Grid1)
							returnValue = new ClassType(this.Model, "Button_Standard");
						else
							returnValue = new ClassType(this.Model, "LanviRaButton_MainAction");
						break;
					case ActionTypeEnum.Image:
						returnValue = new ClassType(this.Model, "Image_Action");
						break;
					case ActionTypeEnum.Text:
						returnValue = new ClassType(this.Model, "");
						break;
				}
			}
			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// All four responsive flags share one rule, visible only with the Grid1
					// generator.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid1;
				case "NoSkip":
					return this.Parent is AttributesNode;
				case "Theme":
				case "Type":
				case "ReturnOnClick":
					return !(this.Parent is ComboNode);
				case "Region":
					// Region and Position split ActionsNode members by whether the group's parent
					// is a BaseGridNode, so at most one of the two is shown.
					return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
				case "Position":
					return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
				case "ImageColumnWidth":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && this.Parent is GridColumnsNode;
				case "ShowActionOnlyIfAvailable":
					// Shown for a direct member of an actions group inside a grid, or for an
					// action inside a combo that belongs to such a group.
					if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
						return true;
					return this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode;
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			// Button is refused under GridColumnsNode, which matches the exceptions thrown when
			// grid markup is generated. Theme is accepted unconditionally, and all other
			// properties go to the base rule.
			if (propertyName == "Type")
			{
				if ((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode)
					return false;
				return true;
			}
			else if (propertyName == "Theme")
			{
				return true;
			}
			return base.IsValid(propertyName, propertyBag, value);
		}

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Uses InternalName when it is non-empty and otherwise the base caption.
				if (!string.IsNullOrEmpty(InternalName))
					return InternalName;
				return base.InternalCaption;
			}
		}

		override internal string ControlName
		{
			get
			{
				// Button actions, and Image actions outside grid columns, are controls named from
				// the id "ActionControl". Text actions, and Image actions in grid columns, are
				// variables, so their names get the "&" prefix. Any other type throws.
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						return this.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return string.Format("&{0}", this.GetVariableNameFromId("Action"));
					case ActionTypeEnum.Image:
						if (this.Parent is GridColumnsNode)
							return string.Format("&{0}", this.GetVariableNameFromId("Action"));
						return this.GetControlNameFromId("ActionControl");
					default:
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
				}
			}
		}
		/// <summary>
		/// Matches the "Action" id passed to GetVariableNameFromId throughout this class.
		/// </summary>
		override internal string VariableInternalId { get { return "Action"; } }
		public override bool IsComboAction { get { return (this.Parent is ComboNode); } }
		/// <summary>
		/// Returns the enclosing grid when the action is directly under grid columns, or under a
		/// combo that is under grid columns. Otherwise it looks for a FreeStyleSection ancestor
		/// with an "ancestor::" axis query and returns that section's grid. It returns null when
		/// there is no such section.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode || (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode))
				{
					return base.GetParent<BaseGridNode>();
				}

				var fsNode = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (fsNode == null)
					return null;
				else
					return fsNode.GetParent<BaseGridNode>();
			}
		}

		/// <summary>
		/// Builds one property dictionary and emits a single grid variable through
		/// SimpleGridVariable. In each branch a non-zero EventType maps the event to "Enter", and
		/// zero uses the name from the id "Event".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> actionProperties = new Dictionary<string, object>();

			switch (Type)
			{
				case ActionTypeEnum.Text:
					actionProperties["eventGX"] = this.EventType == 0 ? this.GetEventNameFromId("Event") : "Enter";
					actionProperties["ColReadOnly"] = true;
					actionProperties["ReturnOnClick"] = this.ReturnOnClick;
					actionProperties["ColVisible"] = this.Visible;
					// Joins the responsive column classes computed from the four ShowIn flags with
					// single spaces.
					actionProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(((KBObjectPart)FormDesignerPart).Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					// When Theme is null the text class starts from an empty string, and the word
					// "K2BT_TextAction" is then merged in through AddUniqueWord.
					string themeClass = UniqueWordList.AddUniqueWord(Theme != null ? Theme.ToString() : string.Empty, "K2BT_TextAction");
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), themeClass, "", (ControlInfo)null, actionProperties));
					break;
				case ActionTypeEnum.Image:
					// A width of 0 leaves the column auto-sized. For example, a width of 40 sets
					// ColAutoResize to false and ColWidth to 40.
					if (this.ImageColumnWidth > 0)
					{
						actionProperties["ColAutoResize"] = false;
						actionProperties["ColWidth"] = this.ImageColumnWidth;
					}
					actionProperties["eventGX"] = this.EventType == 0 ? this.GetEventNameFromId("Event") : "Enter";
					actionProperties["ReturnOnClick"] = this.ReturnOnClick;
					actionProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(((KBObjectPart)FormDesignerPart).Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					// The alt entry is added whenever AlternateText is not null, even if it is an
					// empty string.
					if (this.AlternateText != null)
					{
						actionProperties.Add("alt", this.AlternateText);
					}
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", (ControlInfo)null, actionProperties));
					break;
				case ActionTypeEnum.Button:
					// Button actions cannot be grid columns, and IsValid already refuses Button as
					// the type here.
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Appends a responsive class for the type to baseTheme after one space. For example,
		/// "Button_Standard" becomes "Button_Standard " followed by the button class. Button
		/// produces a button with a title, Image an image keyed by the image's Key (empty when
		/// image is null), and Text a read-only variable with no label. Any other type returns
		/// null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			string theme = "";
			Dictionary<string, object> imageProperties;
			Dictionary<string, object> actionProperties;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					theme = baseTheme;
					theme = theme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					actionProperties = new Dictionary<string, object>();
					actionProperties.Add("title", tooltip);
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(controlName, theme, caption, eventName, actionProperties);

				case ActionTypeEnum.Image:
					theme = baseTheme;
					theme = theme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					string genexusImageUrl = string.Empty;
					if (image != null)
						genexusImageUrl = image.Key.ToString();
					imageProperties = new Dictionary<string, object>();
					imageProperties.Add("eventGX", eventName);
					imageProperties.Add("title", tooltip);
					if (alternateText != null)
						imageProperties.Add("alt", alternateText);
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(controlName, theme, genexusImageUrl, imageProperties);

				case ActionTypeEnum.Text:
					theme = baseTheme;
					theme = theme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					actionProperties = new Dictionary<string, object>();
					actionProperties.Add("eventGX", eventName);
					actionProperties.Add("ReadOnly", true);
					actionProperties.Add("title", tooltip);
					actionProperties["labelPosition"] = "None";
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(variableName, theme, "", (ControlInfo)null, actionProperties);
			}

			return null;
		}

		/// <summary>
		/// Collects the inputs for the static overload per type. Button and Image fill controlName
		/// and leave the variable name null. Text fills only the variable name and its merged text
		/// class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateActionOutsideGrid()
		{
			Jalnora.Genexus.Common.Objects.Image imageObject = null;
			string theme = null;
			string action = null;
			string controlName = null;
			string eventName = null;

			switch (Type)
			{
				case ActionTypeEnum.Button:
					theme = Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					eventName = EventType == 0 ? GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					// If the reference does not resolve to an Image object, imageObject stays null
					// and the static overload emits an empty image URL.
					if (Image != null)
						imageObject = Image.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Image;
					// As in the Button and Text branches, a non-zero EventType maps to Enter.
					eventName = EventType == 0 ? GetEventNameFromId("Event") : "Enter";
					theme = Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					theme = UniqueWordList.AddUniqueWord(Theme != null ? Theme.ToString() : string.Empty, "K2BT_TextAction");
					action = GetVariableNameFromId("Action");
					eventName = EventType != 0 ? "Enter" : GetEventNameFromId("Event");
					break;
			}

			return GenerateActionOutsideGrid(Type, theme, imageObject, controlName, action, Caption, eventName, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
		}

		/// <summary>
		/// Builds the markup with the WebForm helpers. Unlike GetAbstractWebForm, it adds no
		/// responsive classes and no text action word. A combo member produces an empty string
		/// here, while GetAbstractWebForm throws for it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		override public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			string theme;
			string eventName = this.EventType == 0 ? this.GetEventNameFromId("Event") : "Enter";

			if (this.Parent is ComboNode)
				return sb.ToString();

			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> gridProperties = new Dictionary<string, object>();
				switch (Type)
				{
					case ActionTypeEnum.Text:
						gridProperties["eventGX"] = eventName;
						gridProperties["ColReadOnly"] = true;
						gridProperties["ReturnOnClick"] = this.ReturnOnClick;
						break;
					case ActionTypeEnum.Image:
						if (this.ImageColumnWidth > 0)
						{
							gridProperties["ColAutoResize"] = false;
							gridProperties["ColWidth"] = this.ImageColumnWidth;
						}
						gridProperties["eventGX"] = eventName;
						gridProperties["ReturnOnClick"] = this.ReturnOnClick;
						if (this.AlternateText != null)
							gridProperties.Add("alt", this.AlternateText);
						break;
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
					// A type outside the three known ones produces no grid column at all.
					default:
						return sb.ToString();
				}

				sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, (ControlInfo)null, gridProperties));
				return sb.ToString();
			}

			Dictionary<string, object> variables;

			switch (Type)
			{
				case ActionTypeEnum.Text:
					// Only the Text branch tolerates a null Theme, using an empty class.
					if (Theme != null)
						theme = Theme.ToString();
					else
						theme = string.Empty;
					variables = new Dictionary<string, object>();
					variables.Add("eventGX", eventName);
					variables.Add("ReadOnly", true);
					variables.Add("title", this.Tooltip);
					sb.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), theme, (ControlInfo)null, variables));
					break;
				case ActionTypeEnum.Image:
					theme = Theme.ToString();
					KBObjectReference image = this.Image;
					Jalnora.Genexus.Common.Objects.Image genexusImage = null;
					string picture = string.Empty;
					if (image != null)
					{
						genexusImage = image.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Image;
						// The picture stays empty when there is no reference or it does not
						// resolve to an Image.
						if (genexusImage != null)
							picture = genexusImage.Key.ToString();
					}
					Dictionary<string, object> properties = new Dictionary<string, object>();
					if (this.AlternateText != null)
						properties.Add("alt", this.AlternateText);
					sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), theme, picture, eventName, this.Tooltip, properties));
					break;
				case ActionTypeEnum.Button:
					theme = Theme.ToString();
					variables = new Dictionary<string, object>();
					variables.Add("title", this.Tooltip);
					sb.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), theme, this.Caption, eventName, variables));
					break;
			}

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		override public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Combo members cannot produce markup of their own, so this path throws. The grid and
			// non-grid cases go to the two generators.
			if (this.Parent is ComboNode)
			{
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			else if (this.Parent is GridColumnsNode)
			{
				return GenerateActionInGrid();
			}
			return this.GenerateActionOutsideGrid();
		}


		/// <summary>
		/// Appends the column header class.
		/// </summary>
		/// <param name="sb">The builder being used.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			// Emits a line such as `&X.ColumnHeaderClass = ThemeClass:a + !" " + ThemeClass:b`,
			// where each class is prefixed and joined with a quoted space. Without Grid1 the list
			// is empty and the right-hand side is blank.
			string variableName = "&" + this.GetVariableNameFromId("Action");
			List<string> classes = new List<string>();
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid1)
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(((KBObjectPart)FormDesignerPart).Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			string conditionalRowClassToAdd = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(variableName + ".ColumnHeaderClass = " + conditionalRowClassToAdd);
		}

		/// <summary>
		/// Appends the conditional cell class code.
		/// </summary>
		/// <param name="sb">The string builder to use.</param>
		/// <param name="rowClass">The row class.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// Same as the header version, but any non-empty rowClass is added as the last class.
			// For example, with no Grid1 and rowClass "Odd" the line is `&X.ColumnClass =
			// ThemeClass:Odd`.
			string variableName = "&" + this.GetVariableNameFromId("Action");
			List<string> classes = new List<string>();
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Grid1)
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(((KBObjectPart)FormDesignerPart).Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			if (!string.IsNullOrEmpty(rowClass))
				classes.Add(rowClass);
			string conditionalRowClassToAdd = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(variableName + ".ColumnClass = " + conditionalRowClassToAdd);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum actionType = Type;

			switch (actionType)
			{
				// Button and Image are checked through the control from "ActionControl", and Text
				// through its "&" variable. Any other type throws NotImplementedException.
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return this.GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
			}
			throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasConditionalVisibility()
		{
			// The order of the tests matters. A non-empty Condition or enabled security makes
			// visibility conditional before row selection is looked at. An EffectiveRowSelection
			// of 0 then returns false, and only then does ShowActionOnlyIfAvailable decide.
			ConditionType condition = Condition;
			if (condition != null && !string.IsNullOrEmpty(condition.Data))
				return true;
			if (HasSecurityEnabled)
				return true;
			if (EffectiveRowSelection() == 0)
				return false;
			return this.ShowActionOnlyIfAvailable;
		}

		override public string GetTableContainerControlName()
		{
			// Resolves the container table declared by the ControlDef attribute on this class.
			return GetControlNameFromId("ContainerTable");
		}

		override public int GetHelpPageId()
		{
			return 19952;
		}
	}
}
