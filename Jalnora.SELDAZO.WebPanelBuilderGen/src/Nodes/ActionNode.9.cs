/*
 * Represents one action of a web panel in the designer tree. It answers the designer's questions
 * about the action's properties: defaults, visibility, validity and value lists. It also turns the
 * action into web form markup and event code. Its parent decides most behavior: under a
 * GridColumnsNode it becomes a grid column, under an ActionGroupNode it is a combo member with no
 * markup of its own, and under an ActionsNode it is a standalone control. GetWebForm builds markup
 * with the common WebForm helper, while GetAbstractWebForm uses WebLayoutHelper and adds
 * responsive and column classes. Type, the root WebFormNode's generator and the ShowIn flags drive
 * both paths.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout.FreeStyle;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Tabular.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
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
	/// The ControlDef attribute declares an invisible container table whose name pattern embeds the
	/// InternalName. GetTableContainerControlName resolves it through the "ContainerTable" id.
	/// </summary>
	[ControlDef("ContainerTable", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.ControlInvisible, "ActionContainerTable_{InternalName}", true), NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
	{
		/// <summary>
		/// Shows the InternalName in the designer when it is set. For a null or empty name it falls
		/// back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!string.IsNullOrEmpty(this.InternalName))
				{
					return this.InternalName;
				}
				return base.InternalCaption;
			}
		}

		/// <summary>
		/// Exposes Name as the web form action id, whereas GetName returns InternalName.
		/// </summary>
		string IWebFormAction.Id
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.Name;
			}
		}

		/// <summary>
		/// Every action node reports that it should be generated, whatever its parent or type.
		/// </summary>
		bool IWebFormAction.ShouldBeGenerated
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The default comes from GetDefaultValue, which picks Text under grid columns and Button
		/// otherwise. IsValid rejects Button when the parent is a GridColumnsNode.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeValidResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ActionTypeEnum>("Type");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("Type", value);
			}
		}

		/// <summary>
		/// Stored through the shared ElementRelativePositionProperty instance directly in
		/// Attributes, not through the property bag used by the other properties.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ElementRelativePositionProperty.Instance.GetValue(base.Attributes);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ElementRelativePositionProperty.Instance.SetValue(base.Attributes, value);
			}
		}

		/// <summary>
		/// Read through BaseDesignerNode.GetClassType. When unset, its default comes from
		/// GetThemeDefaultValue, and IsValid accepts any value for it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeValidResolver("Type"), BaseDesignerNodeDefaultValueResolver("Type"), Category("Appearance"), Description("Class"), NodePropertyDefinition]
		public ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return BaseDesignerNode.GetClassType(this, "Theme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// Zero means no explicit width. Both grid generation paths write ColWidth and turn off
		/// ColAutoResize only when the value is above zero. The default comes from the designer
		/// settings' ImageActionColumnWidth.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null), BaseDesignerNodeVisibleResolver("Type"), NodePropertyDefinition]
		public uint ImageColumnWidth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<uint>("ImageColumnWidth");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ImageColumnWidth", value);
			}
		}

		/// <summary>
		/// Visible only for an action whose parent is an ActionsNode outside a grid. Inside a grid,
		/// Position takes its place.
		/// </summary>
		[DefaultValue(Region_Enum.Left), Category("Layout"), Description("Position"), BaseDesignerNodeVisibleResolver("OnParentChange"), NodePropertyDefinition]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<Region_Enum>("Region");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Its choices come from GetValues, which reads the active layout object's action regions.
		/// The value "Downloads Section" changes the default button theme in GetThemeDefaultValue.
		/// </summary>
		[DefaultValue("Grid-Associated (Left)"), NodePropertyDefinition, BaseDesignerNodeValuesResolver, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Layout")]
		public string Position
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("Position");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("Position", value);
			}
		}

		/// <summary>
		/// Defaults to "Never" and draws its choices from CommonGenerationHelpers. Any other value
		/// hides the ShowIn flags for grid column actions and feeds the responsive column classes.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeValuesResolver, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Layout")]
		public string MoveToOverflowMenu
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>("MoveToOverflowMenu");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("MoveToOverflowMenu", value);
			}
		}

		/// <summary>
		/// Copied into the grid column markup. It is hidden for actions inside an ActionGroupNode.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Prompt")]
		public bool ReturnOnClick
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("ReturnOnClick");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ReturnOnClick", value);
			}
		}

		/// <summary>
		/// Defaults to the current ShowInSmall value, the last link of the size default chain.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("ShowInSmall"), BaseDesignerNodeVisibleResolver("MoveToOverflowMenu"), Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("ShowInExtraSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		/// <summary>
		/// Defaults to the current ShowInMedium value.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("ShowInMedium"), BaseDesignerNodeVisibleResolver("MoveToOverflowMenu"), Category("Responsive Design")]
		public bool ShowInSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("ShowInSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ShowInSmall", value);
			}
		}

		/// <summary>
		/// Defaults to the current ShowInLarge value.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("ShowInLarge"), BaseDesignerNodeVisibleResolver("MoveToOverflowMenu"), Category("Responsive Design")]
		public bool ShowInMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("ShowInMedium");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ShowInMedium", value);
			}
		}

		/// <summary>
		/// Heads the default chain: Medium copies Large, Small copies Medium and ExtraSmall copies
		/// Small. For example, setting only ShowInLarge to false leaves all four flags false unless
		/// the smaller ones are set explicitly.
		/// </summary>
		[DefaultValue(true), BaseDesignerNodeVisibleResolver("MoveToOverflowMenu"), NodePropertyDefinition, Category("Responsive Design")]
		public bool ShowInLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("ShowInLarge");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ShowInLarge", value);
			}
		}

		/// <summary>
		/// The default comes from the designer settings' ShowActionsOnlyIfAvailable.
		/// HasConditionalVisibility consults it only when row selection is enabled.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Grid"), BaseDesignerNodeDefaultValueResolver("")]
		public bool ShowActionOnlyIfAvailable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ShowActionOnlyIfAvailable", value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Supplies the choice lists for properties marked with BaseDesignerNodeValuesResolver.
		/// Each item uses the same string as value and display text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
			case "Position":
				{
					LayoutObject val = null;
					// The root element is cast to WebFormNode and used without a null check, so
					// this path expects a web form root.
					WebFormNode webFormNode = base.FormDesignerPart.RootElement as WebFormNode;
					// The ProgressiveActions generator reads its regions from the responsive
					// layout object; every other generator uses the plain layout object. Both are
					// fetched from LayoutObjectCache by entity key and model.
					if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.ProgressiveActions)
					{
						val = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, ((Jalnora.Architecture.Common.Objects.KBObjectPart)base.FormDesignerPart).Model);
					}
					else
					{
						val = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, ((Jalnora.Architecture.Common.Objects.KBObjectPart)base.FormDesignerPart).Model);
					}
					return from s in val.AvailableActionsRegions
					select new ValuesItem(s, s);
				}
			case "MoveToOverflowMenu":
				// Offers every overflow menu option defined in CommonGenerationHelpers.
				return from s in CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues
				select new ValuesItem(s, s);
			default:
				// Properties without a list get an empty sequence rather than null.
				return Enumerable.Empty<ValuesItem>();
			}
		}

		/// <summary>
		/// Returns true when this node supplies a default and false when none exists. Property
		/// names not handled here go to the base class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
			case "Tooltip":
				// Image actions have no caption to show, so the tooltip is built from the internal
				// name. The regex puts a space between a lowercase letter and a following capital,
				// so "DeleteRow" becomes "Delete Row".
				if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
				{
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				}
				// Other action types get an empty tooltip, which still counts as a supplied
				// default.
				value = string.Empty;
				return true;
			case "MoveToOverflowMenu":
				value = "Never";
				return true;
			case "Theme":
				value = this.GetThemeDefaultValue();
				// Reports no default when GetThemeDefaultValue finds nothing, so the caller does
				// not store a null theme.
				return value != null;
			case "ShowInMedium":
				value = properties.GetPropertyValue<bool>("ShowInLarge");
				return true;
			case "ShowActionOnlyIfAvailable":
				value = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
				return true;
			case "ShowInExtraSmall":
				value = properties.GetPropertyValue<bool>("ShowInSmall");
				return true;
			case "ShowInSmall":
				value = properties.GetPropertyValue<bool>("ShowInMedium");
				return true;
			case "Type":
				value = null;
				// Grid columns default to Text because IsValid and the generators reject Button
				// there.
				if (this.Parent is GridColumnsNode)
				{
					value = ActionTypeEnum.Text;
					return true;
				}
				if (this.Parent is ActionsNode)
				{
					// The parent ActionsNode may propose a type. If it returns null, the fallback
					// below picks Button.
					value = ((ActionsNode)this.Parent).GetDefaultActionType();
				}
				if (value == null)
				{
					value = ActionTypeEnum.Button;
				}
				return true;
			case "ImageColumnWidth":
				value = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Resolves the default theme in two stages. It first asks a parent ActionsNode for the
		/// class its layout defines for the current Type. If that yields nothing, it chooses a
		/// fixed class from the effective action type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetThemeDefaultValue()
		{
			object obj = null;
			if (this.Parent is ActionsNode)
			{
				ActionsNode actionsNode = base.Parent as ActionsNode;
				switch (this.Type)
				{
				case ActionTypeEnum.Text:
					obj = actionsNode.GetLayoutDefinedTextClassValue();
					break;
				case ActionTypeEnum.Button:
					obj = actionsNode.GetLayoutDefinedButtonClassValue();
					break;
				case ActionTypeEnum.Image:
					obj = actionsNode.GetLayoutDefinedImageClassValue();
					break;
				}
			}
			if (obj != null)
			{
				return obj;
			}
			// The fallback switches on the effective action type, not on the Type property used
			// above.
			switch (this.GetEffectiveActionType())
			{
			case ActionTypeEnum.Image:
				obj = new ClassType(base.Model, "Image_Action");
				break;
			case ActionTypeEnum.Text:
				obj = new ClassType(base.Model, "");
				break;
			case ActionTypeEnum.Button:
				// A button in a grid's downloads section takes its class from the global export
				// action settings, and is returned at once. If no export action is configured, the
				// ClassType is built with a null name.
				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode && this.Position == "Downloads Section")
				{
					return new ClassType(base.Model, (GlobalSettings.ExportStandardAction != null) ? GlobalSettings.ExportStandardAction.ButtonClass : null);
				}
				// The ProgressiveActions generator uses its own main action button class; other
				// generators use the standard button class.
				if ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ProgressiveActions)
				{
					obj = new ClassType(base.Model, "LanviRaButton_MainAction");
				}
				else
				{
					obj = new ClassType(base.Model, "Button_Standard");
				}
				break;
			}
			return obj;
		}

		/// <summary>
		/// Decides which properties the designer shows, mostly from the parent chain. Names not
		/// listed fall through to the base class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
			case "MoveToOverflowMenu":
				// Overflow placement only matters for actions drawn as grid columns.
				return this.Parent is GridColumnsNode;
			case "Region":
				if (!(this.Parent is ActionsNode))
				{
					return false;
				}
				return !(this.Parent.Parent is BaseGridNode);
			case "Theme":
			case "ReturnOnClick":
			case "Type":
				// Inside an action group these properties are hidden, since the group renders its
				// members.
				return !(this.Parent is ActionGroupNode);
			case "ShowInExtraSmall":
			case "ShowInSmall":
			case "ShowInMedium":
			case "ShowInLarge":
				// The responsive flags exist only for the ProgressiveActions generator. For grid
				// column actions they also need the action to stay out of the overflow menu
				// ("Never").
				if ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ProgressiveActions)
				{
					return false;
				}
				if (!(this.Parent is GridColumnsNode))
				{
					return true;
				}
				return this.MoveToOverflowMenu == "Never";
			case "ShowActionOnlyIfAvailable":
				// Shown for actions directly under a grid's ActionsNode, or inside a group that
				// sits in such an ActionsNode; hidden everywhere else.
				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return true;
				}
				if (!(this.Parent is ActionGroupNode) || !(this.Parent.Parent is ActionsNode))
				{
					return false;
				}
				return this.Parent.Parent.Parent is BaseGridNode;
			case "ImageColumnWidth":
				// Reads Type from the property bag, so a Type change the designer is still editing
				// is taken into account.
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
				{
					return false;
				}
				return this.Parent is GridColumnsNode;
			case "Position":
				if (!(this.Parent is ActionsNode))
				{
					return false;
				}
				return this.Parent.Parent is BaseGridNode;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// Only Type and Theme are checked here; all other properties defer to the base class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			if (propertyName == "Type")
			{
				// Buttons are refused as grid columns, matching the exception both grid generators
				// throw for that case.
				if ((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode)
				{
					return false;
				}
				return true;
			}
			if (propertyName == "Theme")
			{
				return true;
			}
			return base.IsValid(propertyName, propertyBag, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Validation only adds a possible warning about element positions. It always returns
			// true, so it never blocks the action.
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}

		/// <summary>
		/// Builds classic web form markup in three layouts: nothing for group members, a grid
		/// variable for grid columns, and a button, image or read-only variable otherwise.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();
			if (this.Parent is ActionGroupNode)
			{
				// A group member returns an empty string because the group emits its members
				// itself. GetAbstractWebForm throws for the same case.
				return webForm.ToString();
			}
			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				switch (this.Type)
				{
				case ActionTypeEnum.Button:
					// Defensive stop for a Button under grid columns, which IsValid also forbids.
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				case ActionTypeEnum.Text:
					// Server events use the event name derived from the "Event" id; any other
					// event type maps to "Enter".
					dictionary["eventGX"] = ((this.EventType == Event_Enum.Server) ? this.GetEventNameFromId("Event") : "Enter");
					dictionary["ColReadOnly"] = true;
					dictionary["ReturnOnClick"] = this.ReturnOnClick;
					webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(base.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, dictionary));
					break;
				case ActionTypeEnum.Image:
					if (this.ImageColumnWidth > 0u)
					{
						dictionary["ColAutoResize"] = false;
						dictionary["ColWidth"] = this.ImageColumnWidth;
					}
					dictionary["eventGX"] = ((this.EventType == Event_Enum.Server) ? this.GetEventNameFromId("Event") : "Enter");
					dictionary["ReturnOnClick"] = this.ReturnOnClick;
					// The alt attribute is added whenever AlternateText is not null, even if it is
					// empty.
					if (this.AlternateText != null)
					{
						dictionary.Add("alt", this.AlternateText);
					}
					webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(base.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, dictionary));
					break;
				}
				return webForm.ToString();
			}
			string text;
			switch (this.Type)
			{
			case ActionTypeEnum.Button:
				{
					text = this.Theme.ToString();
					Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
					dictionary2.Add("title", this.Tooltip);
					webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(base.GetControlNameFromId("ActionControl"), text, this.Caption, (this.EventType == Event_Enum.Server) ? this.GetEventNameFromId("Event") : "Enter", dictionary2));
					break;
				}
			case ActionTypeEnum.Image:
				{
					text = this.Theme.ToString();
					KBObjectReference image = this.Image;
					global::Jalnora.Genexus.Common.Objects.Image image2 = null;
					string text3 = string.Empty;
					// The image key stays empty when no image is referenced or the reference does
					// not resolve to an Image in the model.
					if (image != null)
					{
						image2 = image.GetKBObject(base.FormDesignerPart.Model) as global::Jalnora.Genexus.Common.Objects.Image;
						if (image2 != null)
						{
							text3 = image2.Key.ToString();
						}
					}
					Dictionary<string, object> dictionary3 = new Dictionary<string, object>();
					if (this.AlternateText != null)
					{
						dictionary3.Add("alt", this.AlternateText);
					}
					webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(base.GetControlNameFromId("ActionControl"), text, text3, (this.EventType == Event_Enum.Server) ? this.GetEventNameFromId("Event") : "Enter", this.Tooltip, dictionary3));
					break;
				}
			case ActionTypeEnum.Text:
				{
					// The Text case accepts a null Theme and uses an empty class instead.
					text = ((this.Theme != null) ? this.Theme.ToString() : string.Empty);
					Dictionary<string, object> dictionary4 = new Dictionary<string, object>();
					dictionary4.Add("eventGX", (this.EventType == Event_Enum.Server) ? this.GetEventNameFromId("Event") : "Enter");
					dictionary4.Add("ReadOnly", true);
					dictionary4.Add("title", this.Tooltip);
					webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(base.GetVariableNameFromId("Action"), text, null, dictionary4));
					break;
				}
			}
			return webForm.ToString();
		}

		/// <summary>
		/// Builds the grid column markup for GetAbstractWebForm. It uses the effective action type
		/// and attaches the column classes from GetColumnClassListForAction. Text columns also
		/// carry ColVisible from Visible.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateActionInGrid()
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			CssClasses columnClassListForAction = this.GetColumnClassListForAction();
			ActionTypeEnum effectiveActionType = this.GetEffectiveActionType();
			switch (effectiveActionType)
			{
			case ActionTypeEnum.Text:
				{
					dictionary["eventGX"] = ((this.EventType == Event_Enum.Server) ? this.GetEventNameFromId("Event") : "Enter");
					dictionary["ColReadOnly"] = true;
					dictionary["ReturnOnClick"] = this.ReturnOnClick;
					dictionary["ColVisible"] = this.Visible;
					dictionary["ColumnClass"] = columnClassListForAction.GetValueForWebFormProperty();
					string s = (this.Theme != null) ? this.Theme.ToString() : string.Empty;
					// Text actions combine their theme with the class "K2BT_TextAction" through
					// UniqueWordList.AddUniqueWord.
					string val = UniqueWordList.AddUniqueWord(s, "K2BT_TextAction");
					stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(base.GetVariableNameFromId("Action"), val, "", null, dictionary));
					break;
				}
			case ActionTypeEnum.Image:
				if (this.ImageColumnWidth > 0u)
				{
					dictionary["ColAutoResize"] = false;
					dictionary["ColWidth"] = this.ImageColumnWidth;
				}
				dictionary["eventGX"] = ((this.EventType == Event_Enum.Server) ? this.GetEventNameFromId("Event") : "Enter");
				dictionary["ReturnOnClick"] = this.ReturnOnClick;
				dictionary["ColumnClass"] = columnClassListForAction.GetValueForWebFormProperty();
				if (this.AlternateText != null)
				{
					dictionary.Add("alt", this.AlternateText);
				}
				stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(base.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, dictionary));
				break;
			case ActionTypeEnum.Button:
				// Buttons cannot be grid columns, so generation stops with a designer exception.
				throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Picks the CSS classes for a grid action column. Group members get fixed column classes
		/// plus the group's own class. All other actions get responsive classes built from the
		/// overflow setting and the four ShowIn flags.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private CssClasses GetColumnClassListForAction()
		{
			CssClasses cssClasses;
			if (this.Parent is ActionGroupNode)
			{
				cssClasses = new CssClasses();
				cssClasses.AddClass("K2BT_InvisibleColumn");
				cssClasses.AddClass("ActionColumn");
				cssClasses.AddClass(((ActionGroupNode)this.Parent).GetGridActionColumnClass());
				// The row-hover class is added whenever the general GridActionsVisibility setting
				// is anything other than Always.
				if (((PropertiesObject)K2BGeneralSettings.GetK2BGeneralSettings(base.Model)).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") != GridActionsVisibility.Always)
				{
					cssClasses.AddClass("ActionVisibleOnRowHover");
				}
			}
			else
			{
				cssClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(base.FormDesignerPart.Model, this.MoveToOverflowMenu, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			return cssClasses;
		}

		/// <summary>
		/// Shared builder for an action outside a grid. It appends the responsive class for the
		/// given type to baseTheme, separated by a space; for example, "Button_Standard" plus the
		/// responsive button class. Each type uses only the arguments it needs, and an unknown type
		/// returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, global::Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			string @class;
			switch (actionType)
			{
			case ActionTypeEnum.Button:
				{
					@class = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary.Add("title", tooltip);
					return WebLayoutHelper.Button(controlName, @class, caption, eventName, dictionary);
				}
			case ActionTypeEnum.Text:
				{
					@class = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
					dictionary2.Add("eventGX", eventName);
					dictionary2.Add("ReadOnly", true);
					dictionary2.Add("title", tooltip);
					// Text actions are read-only variables with no label, so only the value is
					// drawn.
					dictionary2["labelPosition"] = "None";
					return WebLayoutHelper.Variable(variableName, @class, "", null, dictionary2);
				}
			case ActionTypeEnum.Image:
				{
					@class = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					string url = string.Empty;
					// A null image produces an empty URL rather than an exception.
					if (image != null)
					{
						url = image.Key.ToString();
					}
					Dictionary<string, object> dictionary3 = new Dictionary<string, object>();
					dictionary3.Add("eventGX", eventName);
					dictionary3.Add("title", tooltip);
					if (alternateText != null)
					{
						dictionary3.Add("alt", alternateText);
					}
					return WebLayoutHelper.Image(controlName, @class, url, dictionary3);
				}
			default:
				return null;
			}
		}

		/// <summary>
		/// Gathers the inputs the static overload needs for this node's Type. Values a type does
		/// not use stay null; for example, a Button leaves variableName and image null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateActionOutsideGrid()
		{
			global::Jalnora.Genexus.Common.Objects.Image image = null;
			string baseTheme = null;
			string variableName = null;
			string controlName = null;
			string eventName = null;
			switch (this.Type)
			{
			case ActionTypeEnum.Button:
				baseTheme = this.Theme.ToString();
				controlName = base.GetControlNameFromId("ActionControl");
				eventName = (this.EventType == Event_Enum.Server) ? this.GetEventNameFromId("Event") : "Enter";
				break;
			case ActionTypeEnum.Text:
				// The Text theme gets the text action class through AddUniqueWord, as in
				// GenerateActionInGrid.
				baseTheme = UniqueWordList.AddUniqueWord((this.Theme != null) ? this.Theme.ToString() : string.Empty, "K2BT_TextAction");
				variableName = base.GetVariableNameFromId("Action");
				eventName = (this.EventType == Event_Enum.Server) ? this.GetEventNameFromId("Event") : "Enter";
				break;
			case ActionTypeEnum.Image:
				// A missing or unresolvable image reference leaves image null, which the static
				// builder turns into an empty URL.
				if (this.Image != null)
				{
					image = this.Image.GetKBObject(base.FormDesignerPart.Model) as global::Jalnora.Genexus.Common.Objects.Image;
				}
				eventName = (this.EventType == Event_Enum.Server) ? this.GetEventNameFromId("Event") : "Enter";
				baseTheme = this.Theme.ToString();
				controlName = base.GetControlNameFromId("ActionControl");
				break;
			}
			return GenerateActionOutsideGrid(this.Type, baseTheme, image, controlName, variableName, this.Caption, eventName, this.Tooltip, this.AlternateText, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
		}

		/// <summary>
		/// Routes abstract generation by parent: grid column actions go to GenerateActionInGrid and
		/// other standalone actions to GenerateActionOutsideGrid. Group members throw, because only
		/// the group can render them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (!(this.Parent is ActionGroupNode))
			{
				if (!(this.Parent is GridColumnsNode))
				{
					return this.GenerateActionOutsideGrid();
				}
				return this.GenerateActionInGrid();
			}
			throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
		}

		/// <summary>
		/// Writes event code that sets the column header class, such as
		/// "&amp;Name.ColumnHeaderClass = value". The "&amp;" prefix marks the variable. Generators
		/// other than ProgressiveActions assign an empty class set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string eventCodeVariable = "&" + base.GetVariableNameFromId("Action");
			CssClasses cssClasses;
			if ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ProgressiveActions)
			{
				cssClasses = this.GetColumnClassListForAction();
			}
			else
			{
				cssClasses = new CssClasses();
			}
			string valueForEventCodeAssignment = cssClasses.GetValueForEventCodeAssignment();
			sb.AppendLine(eventCodeVariable + ".ColumnHeaderClass = " + valueForEventCodeAssignment);
		}

		/// <summary>
		/// Like the header version, but it sets ColumnClass and appends the given row class when it
		/// is not empty. Without ProgressiveActions, only that row class is assigned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string eventCodeVariable = "&" + base.GetVariableNameFromId("Action");
			bool flag = (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ProgressiveActions;
			CssClasses cssClasses = flag ? this.GetColumnClassListForAction() : new CssClasses();
			if (!string.IsNullOrEmpty(rowClass))
			{
				cssClasses.AddClass(rowClass);
			}
			string valueForEventCodeAssignment = cssClasses.GetValueForEventCodeAssignment();
			sb.AppendLine(eventCodeVariable + ".ColumnClass = " + valueForEventCodeAssignment);
		}

		/// <summary>
		/// Returns the event code condition that tests whether the action is shown. Buttons and
		/// images test their control, and Text tests its "&amp;"-prefixed variable. Any other type
		/// throws NotImplementedException naming the action.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum actionTypeEnum = this.Type;
			if (actionTypeEnum != ActionTypeEnum.Button && actionTypeEnum != ActionTypeEnum.Image)
			{
				if (actionTypeEnum != ActionTypeEnum.Text)
				{
					throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
				}
				return "&" + base.GetVariableNameFromId("Action") + ".Visible = True";
			}
			return this.GetControlNameFromId("ActionControl") + ".Visible = True";
		}

		/// <summary>
		/// Checks in order: a non-empty condition text, then enabled security, each making
		/// visibility conditional. Without row selection, visibility is never conditional.
		/// Otherwise it follows ShowActionOnlyIfAvailable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasConditionalVisibility()
		{
			if (!string.IsNullOrEmpty(this.GetConditionText()))
			{
				return true;
			}
			if (this.HasSecurityEnabled)
			{
				return true;
			}
			if (this.EffectiveRowSelection() == RowSelectionEnum.None)
			{
				return false;
			}
			return this.ShowActionOnlyIfAvailable;
		}

		/// <summary>
		/// Gives the name event code uses to address the action. Images in grid columns are
		/// variables, so they get the "&amp;" prefix like Text; buttons and other images use the
		/// control name. Unhandled types throw, quoting Type rather than the effective type.
		/// </summary>
		internal override string ControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				switch (this.GetEffectiveActionType())
				{
				case ActionTypeEnum.Button:
					return this.GetControlNameFromId("ActionControl");
				case ActionTypeEnum.Image:
					if (!(this.Parent is GridColumnsNode))
					{
						return this.GetControlNameFromId("ActionControl");
					}
					return string.Format("&{0}", base.GetVariableNameFromId("Action"));
				case ActionTypeEnum.Text:
					return string.Format("&{0}", base.GetVariableNameFromId("Action"));
				}
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}

		/// <summary>
		/// Matches the "Action" id passed to GetVariableNameFromId throughout this node.
		/// </summary>
		internal override string VariableInternalId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Action";
			}
		}

		/// <summary>
		/// An action counts as a combo action exactly when its parent is an ActionGroupNode.
		/// </summary>
		public override bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.Parent is ActionGroupNode;
			}
		}

		/// <summary>
		/// Finds the grid an action belongs to when it acts on one row. A grid column, or a group
		/// inside grid columns, uses the nearest BaseGridNode ancestor. Otherwise an enclosing
		/// FreeStyleSection supplies its grid, and any other placement yields null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this.Parent is GridColumnsNode || (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode))
				{
					return base.GetParent<BaseGridNode>();
				}
				// Uses an XPath ancestor query, so FreeStyleSection may be at any depth above this
				// node.
				FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)base.SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSectionNode != null)
				{
					return freeStyleSectionNode.GetParent<BaseGridNode>();
				}
				return null;
			}
		}

		/// <summary>
		/// Resolves the container table control declared by the ControlDef attribute on the class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("ContainerTable");
		}

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19952;
		}

		/// <summary>
		/// Returns InternalName, unlike IWebFormAction.Id, which returns Name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetName()
		{
			return this.InternalName;
		}
	}
}
