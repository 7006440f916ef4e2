/*
 * Models one action in a web panel designer tree. Its editable properties change their defaults,
 * visibility and validity with the node's parent: a grid's column list, an actions container, or
 * an action group. They also change with whether the root web form uses the responsive generator.
 * Most values are read and written by name through the base property bag, and the resolver
 * attributes name the property or trigger that causes each one to be re-evaluated. Markup comes
 * from two paths: GetWebForm emits it directly, while GetAbstractWebForm routes grid-column
 * actions to GenerateActionInGrid and all others to GenerateActionOutsideGrid. The remaining
 * helpers emit event-code lines that use the same control and variable names.
 */
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Serializer;
using Jalnora.Common.Util;
using Jalnora.Core;
using Jalnora.Core.UI;
using Jalnora.Core.UI.Framework.Commands;
using Jalnora.Core.UI.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CoreServices;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Conventions;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Debugger;
using Jalnora.SELDAZO.Common.Debugger.Generation;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Language;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.GlobalSettings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Serialization;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Style;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.UserControlDevices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Utils;
using LanviRa.Utils.Strings;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using K2Packages.Editors.UI.Nodes;
using K2Packages.Editors.UI.Utilities.Html;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The "ContainerTable" control id declared here is the one GetTableContainerControlName
	/// resolves into a control name.
	/// </summary>
	[ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Conditional, "ActionContainerTable_{InternalName}", true)]
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Default, validity and visibility are all tied to the OnParentChange trigger, because
		/// GetDefaultValue and IsValid both depend on the parent. For example, a node under a grid
		/// column list defaults to Text and may not be Button.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
				this.SetPropertyValue("Type", value);
			}
		}

		/// <summary>
		/// Stored through the shared ElementRelativePositionProperty instance on Attributes instead
		/// of the by-name property bag that the other properties use.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ((ElementRelativePositionProperty)ElementRelativePositionProperty.Instance).GetValue(base.Attributes);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((ElementRelativePositionProperty)ElementRelativePositionProperty.Instance).SetValue(base.Attributes, value);
			}
		}

		/// <summary>
		/// Its default and validity are keyed to Type, so changing Type recomputes the default
		/// class through GetThemeDefaultValue.
		/// </summary>
		[Description("Class")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("Type")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		public ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (ClassType)BaseDesignerNode.GetClassType(this, "Theme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// The default comes from the designer settings' ImageActionColumnWidth in GetDefaultValue.
		/// The property is visible only for Image actions in a grid column list, and a value of 0
		/// leaves the generated column auto-resizing.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		public uint ImageColumnWidth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<uint>("ImageColumnWidth");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ImageColumnWidth", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[NodePropertyDefinition]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<Region_Enum>("Region");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// The selectable values come from the layout object's AvailableActionsRegions in
		/// GetValues. GetThemeDefaultValue compares this value with "Downloads Section".
		/// </summary>
		[Category("Layout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		[DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("Position");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Position", value);
			}
		}

		/// <summary>
		/// Defaults to "Never", and its values are listed by GetValues. For grid-column actions,
		/// any value other than "Never" hides the four ShowIn properties.
		/// </summary>
		[Category("Layout")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string MoveToOverflowMenu
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("MoveToOverflowMenu");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("MoveToOverflowMenu", value);
			}
		}

		[Category("Prompt")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool ReturnOnClick
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ReturnOnClick");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ReturnOnClick", value);
			}
		}

		/// <summary>
		/// The four ShowIn flags form a chain of defaults: ExtraSmall falls back to Small, Small to
		/// Medium, Medium to Large, and Large defaults to true. Setting only ShowInLarge to false
		/// therefore makes every unset smaller size default to false as well.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		public bool ShowInExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ShowInExtraSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ShowInSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInSmall", value);
			}
		}

		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ShowInMedium");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInMedium", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ShowInLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ShowInLarge");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInLarge", value);
			}
		}

		/// <summary>
		/// The default is read from the designer settings' ShowActionsOnlyIfAvailable in
		/// GetDefaultValue. HasConditionalVisibility consults this flag only when the row selection
		/// is not AlwaysVisible.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid")]
		[NodePropertyDefinition]
		public bool ShowActionOnlyIfAvailable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowActionOnlyIfAvailable", value);
			}
		}

		/// <summary>
		/// Supplies dropdown values for the properties marked with BaseDesignerNodeValuesResolver.
		/// Only Position and MoveToOverflowMenu have lists, and every other name yields an empty
		/// sequence.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
			case "Position":
			{
				LayoutObject layoutObject = null;
				WebFormNode webFormNode = base.FormDesignerPart.RootElement as WebFormNode;
				// Responsive forms read regions from their responsive layout object and other
				// forms from the classic one, so the offered positions follow the active
				// generator.
				if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, base.FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, base.FormDesignerPart.Model);
				}
				// Each region string serves as both the stored value and the displayed text.
				return from s in layoutObject.AvailableActionsRegions
				select new ValuesItem(s, s);
			}
			case "MoveToOverflowMenu":
				return from s in CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues
				select new ValuesItem(s, s);
			default:
				return Enumerable.Empty<ValuesItem>();
			}
		}

		/// <summary>
		/// Returns true with a value for the names it handles. Any other name falls through to the
		/// base implementation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
			case "MoveToOverflowMenu":
				value = "Never";
				return true;
			// Non-image actions get an empty tooltip. Image actions derive one from InternalName
			// by inserting a space at each lowercase-to-uppercase boundary, so "ExportToPdf"
			// becomes "Export To Pdf".
			case "Tooltip":
				if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
				{
					value = string.Empty;
					return true;
				}
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			case "Theme":
				value = this.GetThemeDefaultValue();
				// Reports no default when GetThemeDefaultValue finds no class.
				return value != null;
			case "ShowInMedium":
				value = properties.GetPropertyValue<bool>("ShowInLarge");
				return true;
			case "ShowActionOnlyIfAvailable":
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
				return true;
			case "ShowInExtraSmall":
				value = properties.GetPropertyValue<bool>("ShowInSmall");
				return true;
			case "ShowInSmall":
				value = properties.GetPropertyValue<bool>("ShowInMedium");
				return true;
			// Actions in a grid column list always default to Text, since IsValid rejects Button
			// there. Under an actions container, the container's preferred type is used, and
			// Button is the default when that yields nothing.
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
				if (value == null)
				{
					value = ActionTypeEnum.Button;
				}
				return true;
			case "ImageColumnWidth":
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Resolves the default class in two stages. First it asks a parent actions container for a
		/// layout-defined class for the current Type. If that returns null, it falls back to
		/// built-in class names chosen by the effective type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetThemeDefaultValue()
		{
			object value = null;
			if (this.Parent is ActionsNode)
			{
				ActionsNode actionsNode = this.Parent as ActionsNode;
				switch (this.Type)
				{
				case ActionTypeEnum.Image:
					value = actionsNode.GetLayoutDefinedImageClassValue();
					break;
				case ActionTypeEnum.Button:
					value = actionsNode.GetLayoutDefinedButtonClassValue();
					break;
				case ActionTypeEnum.Text:
					value = actionsNode.GetLayoutDefinedTextClassValue();
					break;
				}
			}
			if (value != null)
			{
				return value;
			}
			// Switches on GetEffectiveActionType rather than on Type, while the layout-defined
			// lookup above uses Type.
			switch (this.GetEffectiveActionType())
			{
			case ActionTypeEnum.Image:
				return new ClassType(this.Model, "Image_Action");
			case ActionTypeEnum.Text:
				return new ClassType(this.Model, "");
			case ActionTypeEnum.Button:
				// A button in a grid's actions container placed in "Downloads Section" takes the
				// ButtonClass of the global export standard action. The class is built from null
				// when no such action is configured.
				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode && this.Position == "Downloads Section")
				{
					IStandardAction standardAction = Jalnora.SELDAZO.Common.Entities.GlobalSettings.ExportStandardAction;
					return new ClassType(this.Model, (standardAction != null) ? standardAction.ButtonClass : null);
				}
				// Other buttons get a responsive-specific class on responsive forms and the
				// standard button class otherwise.
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					return new ClassType(this.Model, "LanviRaButton_MainAction");
				}
				return new ClassType(this.Model, "Button_Standard");
			}
			// Reached only for a type none of the cases match. The null result makes
			// GetDefaultValue report no Theme default.
			return null;
		}

		/// <summary>
		/// Decides which properties the designer shows, based mostly on the parent and grandparent
		/// node types. Names not listed here defer to the base implementation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
			case "MoveToOverflowMenu":
				return this.Parent is GridColumnsNode;
			// Only actions in a non-grid actions container show Region. Actions in a grid's
			// actions container use Position instead, as the Position case below shows.
			case "Region":
				if (this.Parent is ActionsNode)
				{
					return !(this.Parent.Parent is BaseGridNode);
				}
				return false;
			// These are hidden for members of an action group; GetWebForm emits nothing for such
			// members.
			case "Theme":
			case "ReturnOnClick":
			case "Type":
				return !(this.Parent is ActionGroupNode);
			case "ShowInExtraSmall":
			case "ShowInSmall":
			case "ShowInMedium":
			case "ShowInLarge":
				// The responsive size flags only apply to responsive forms. In a grid column list
				// they also require MoveToOverflowMenu to be "Never".
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
				{
					return false;
				}
				if (!(this.Parent is GridColumnsNode))
				{
					return true;
				}
				return this.MoveToOverflowMenu == "Never";
			case "ShowActionOnlyIfAvailable":
				// Shown for actions in a grid's actions container, either directly or through an
				// action group inside it.
				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return true;
				}
				return this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode;
			case "ImageColumnWidth":
				// Reads Type from the supplied property bag rather than from this node, so the
				// check follows the value being evaluated.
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
		/// Rejects only Button as a Type for actions in a grid column list. Every Theme value is
		/// accepted, and other names go to the base check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			if (propertyName == "Type")
			{
				if ((ActionTypeEnum)value != ActionTypeEnum.Button)
				{
					return true;
				}
				if (this.Parent is GridColumnsNode)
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
			// Adds at most a warning through ElementRelativePositionProperty and always returns
			// true, so validation never fails here.
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}

		/// <summary>
		/// Uses InternalName when it is non-empty and the base caption otherwise.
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
		/// The web form action id is the node's Name, while GetName at the end returns
		/// InternalName.
		/// </summary>
		string IWebFormAction.Id
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.Name;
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
		/// Emits markup for the form in one of three ways. Action group members produce an empty
		/// string, grid-column actions produce a grid variable, and all other actions produce a
		/// control chosen by Type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (this.Parent is ActionGroupNode)
			{
				return stringBuilder.ToString();
			}
			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				switch (this.Type)
				{
				case ActionTypeEnum.Image:
					// A width of 0 keeps the column auto-resizing. A width such as 24 sets
					// ColAutoResize to false and ColWidth to 24.
					if (this.ImageColumnWidth > 0u)
					{
						dictionary["ColAutoResize"] = false;
						dictionary["ColWidth"] = this.ImageColumnWidth;
					}
					// Standard events use the action's own event name, and any other event type
					// binds to "Enter".
					dictionary["eventGX"] = ((this.EventType == EventTypes.Standard) ? base.GetEventNameFromId("Event") : "Enter");
					dictionary["ReturnOnClick"] = this.ReturnOnClick;
					if (this.AlternateText != null)
					{
						dictionary.Add("alt", this.AlternateText);
					}
					stringBuilder.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, new bool?(true), null, dictionary));
					break;
				case ActionTypeEnum.Button:
					// Button actions cannot be placed in a grid column, so generation stops with a
					// designer exception.
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				case ActionTypeEnum.Text:
					dictionary["eventGX"] = ((this.EventType == EventTypes.Standard) ? base.GetEventNameFromId("Event") : "Enter");
					dictionary["ColReadOnly"] = true;
					dictionary["ReturnOnClick"] = this.ReturnOnClick;
					stringBuilder.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, new bool?(true), null, dictionary));
					break;
				}
				return stringBuilder.ToString();
			}
			string text;
			switch (this.Type)
			{
			case ActionTypeEnum.Image:
			{
				text = this.Theme.ToString();
				KBObjectReference image = this.Image;
				string imageKey = string.Empty;
				// The image key stays empty when no image is referenced or the reference does not
				// resolve to an Image object.
				if (image != null)
				{
					Jalnora.Genexus.Common.Objects.Image imageObject = image.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					if (imageObject != null)
					{
						imageKey = imageObject.Key.ToString();
					}
				}
				Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
				if (this.AlternateText != null)
				{
					dictionary2.Add("alt", this.AlternateText);
				}
				stringBuilder.Append(WebForm.Image(base.GetControlNameFromId("ActionControl"), text, imageKey, (this.EventType == EventTypes.Standard) ? base.GetEventNameFromId("Event") : "Enter", this.Tooltip, dictionary2));
				break;
			}
			case ActionTypeEnum.Button:
			{
				text = this.Theme.ToString();
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("title", this.Tooltip);
				stringBuilder.Append(WebForm.Button(base.GetControlNameFromId("ActionControl"), text, this.Caption, (this.EventType == EventTypes.Standard) ? base.GetEventNameFromId("Event") : "Enter", dictionary));
				break;
			}
			case ActionTypeEnum.Text:
			{
				// The Text branch tolerates a null Theme by using an empty class, while the Image
				// and Button branches call ToString on Theme directly.
				text = (this.Theme != null) ? this.Theme.ToString() : string.Empty;
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("eventGX", (this.EventType == EventTypes.Standard) ? base.GetEventNameFromId("Event") : "Enter");
				dictionary.Add("ReadOnly", true);
				dictionary.Add("title", this.Tooltip);
				stringBuilder.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), text, null, dictionary));
				break;
			}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Builds the grid-column markup from the effective action type. Unlike GetWebForm, it adds
		/// the ColumnClass computed by GetColumnClassListForAction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateActionInGrid()
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			CssClasses cssClasses = this.GetColumnClassListForAction();
			ActionTypeEnum effectiveActionType = this.GetEffectiveActionType();
			switch (effectiveActionType)
			{
			case ActionTypeEnum.Image:
				if (this.ImageColumnWidth > 0u)
				{
					dictionary["ColAutoResize"] = false;
					dictionary["ColWidth"] = this.ImageColumnWidth;
				}
				dictionary["eventGX"] = ((this.EventType == EventTypes.Standard) ? base.GetEventNameFromId("Event") : "Enter");
				dictionary["ReturnOnClick"] = this.ReturnOnClick;
				dictionary["ColumnClass"] = cssClasses.GetValueForWebFormProperty();
				if (this.AlternateText != null)
				{
					dictionary.Add("alt", this.AlternateText);
				}
				stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, dictionary));
				break;
			case ActionTypeEnum.Button:
				throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			case ActionTypeEnum.Text:
			{
				dictionary["eventGX"] = ((this.EventType == EventTypes.Standard) ? base.GetEventNameFromId("Event") : "Enter");
				dictionary["ColReadOnly"] = true;
				dictionary["ReturnOnClick"] = this.ReturnOnClick;
				// Only the Text column carries ColVisible from the node's Visible value.
				dictionary["ColVisible"] = this.Visible;
				dictionary["ColumnClass"] = cssClasses.GetValueForWebFormProperty();
				string text;
				if (this.Theme != null)
				{
					text = this.Theme.ToString();
				}
				else
				{
					text = string.Empty;
				}
				// Combines the theme with the text-action class name before emitting the grid
				// variable.
				string theme = UniqueWordList.AddUniqueWord(text, "K2BT_TextAction");
				stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), theme, "", null, dictionary));
				break;
			}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Actions outside a group get responsive column classes from the overflow setting and the
		/// four ShowIn flags. Group members get a fixed set instead: the invisible and action
		/// column classes, the group's column class, and a hover class when the general settings
		/// choose VisibleOnRowHover.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private CssClasses GetColumnClassListForAction()
		{
			if (!(this.Parent is ActionGroupNode))
			{
				return WebLayoutHelper.GetResponsiveColumnClassesForAction(base.FormDesignerPart.Model, this.MoveToOverflowMenu, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			CssClasses cssClasses = new CssClasses();
			cssClasses.AddClass("K2BT_InvisibleColumn");
			cssClasses.AddClass("ActionColumn");
			cssClasses.AddClass((this.Parent as ActionGroupNode).GetGridActionColumnClass());
			if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.VisibleOnRowHover)
			{
				cssClasses.AddClass("ActionVisibleOnRowHover");
			}
			return cssClasses;
		}

		/// <summary>
		/// Appends a responsive class for the given type to baseTheme, separated by a space. A null
		/// baseTheme concatenates as empty, so only the responsive class remains after the leading
		/// space. Any type other than Image, Text or Button returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			string theme;
			switch (actionType)
			{
			case ActionTypeEnum.Image:
			{
				theme = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
				string imageKey = string.Empty;
				if (image != null)
				{
					imageKey = image.Key.ToString();
				}
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("eventGX", eventName);
				dictionary.Add("title", tooltip);
				if (alternateText != null)
				{
					dictionary.Add("alt", alternateText);
				}
				return WebLayoutHelper.Image(controlName, theme, imageKey, dictionary);
			}
			case ActionTypeEnum.Text:
			{
				theme = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("eventGX", eventName);
				dictionary.Add("ReadOnly", true);
				dictionary.Add("title", tooltip);
				// Text actions are emitted as read-only variables with no label.
				dictionary["labelPosition"] = "None";
				return WebLayoutHelper.Variable(variableName, theme, "", null, dictionary);
			}
			case ActionTypeEnum.Button:
			{
				theme = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("title", tooltip);
				return WebLayoutHelper.Button(controlName, theme, caption, eventName, dictionary);
			}
			default:
				return null;
			}
		}

		/// <summary>
		/// Gathers the inputs that the static overload needs for each Type. Only Text sets
		/// variableName and only Button and Image set controlName, which matches the parameters
		/// each branch of the overload reads.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateActionOutsideGrid()
		{
			Jalnora.Genexus.Common.Objects.Image image = null;
			string baseTheme = null;
			string variableName = null;
			string controlName = null;
			string eventName = null;
			switch (this.Type)
			{
			case ActionTypeEnum.Button:
				baseTheme = this.Theme.ToString();
				controlName = base.GetControlNameFromId("ActionControl");
				eventName = (this.EventType == EventTypes.Standard) ? base.GetEventNameFromId("Event") : "Enter";
				break;
			case ActionTypeEnum.Image:
				if (this.Image != null)
				{
					image = this.Image.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
				}
				// Like Button and Text, Image uses the action's own event name only for standard
				// events.
				eventName = (this.EventType == EventTypes.Standard) ? base.GetEventNameFromId("Event") : "Enter";
				baseTheme = this.Theme.ToString();
				controlName = base.GetControlNameFromId("ActionControl");
				break;
			case ActionTypeEnum.Text:
			{
				string text;
				if (this.Theme != null)
				{
					text = this.Theme.ToString();
				}
				else
				{
					text = string.Empty;
				}
				// Text actions get the text-action class added to their theme here, as in
				// GenerateActionInGrid.
				baseTheme = UniqueWordList.AddUniqueWord(text, "K2BT_TextAction");
				variableName = base.GetVariableNameFromId("Action");
				eventName = (this.EventType == EventTypes.Standard) ? base.GetEventNameFromId("Event") : "Enter";
				break;
			}
			}
			return ActionNode.GenerateActionOutsideGrid(this.Type, baseTheme, image, controlName, variableName, this.Caption, eventName, this.Tooltip, this.AlternateText, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
		}

		/// <summary>
		/// Unlike GetWebForm, which returns an empty string for action group members, this path
		/// throws for them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is ActionGroupNode)
			{
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			if (this.Parent is GridColumnsNode)
			{
				return this.GenerateActionInGrid();
			}
			return this.GenerateActionOutsideGrid();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			// Emits an event-code line that assigns ColumnHeaderClass on the action's grid
			// variable. Non-responsive forms assign the value of an empty CssClasses.
			string text = "&" + this.GetVariableNameFromId("Action");
			CssClasses cssClasses = new CssClasses();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				cssClasses = this.GetColumnClassListForAction();
			}
			string text2 = cssClasses.GetValueForEventCodeAssignment();
			sb.AppendLine(text + ".ColumnHeaderClass = " + text2);
		}

		/// <summary>
		/// Emits the ColumnClass assignment for a cell, adding rowClass to the responsive column
		/// classes when it is non-empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string text = "&" + this.GetVariableNameFromId("Action");
			CssClasses cssClasses = new CssClasses();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				cssClasses = this.GetColumnClassListForAction();
			}
			if (!string.IsNullOrEmpty(rowClass))
			{
				cssClasses.AddClass(rowClass);
			}
			string text2 = cssClasses.GetValueForEventCodeAssignment();
			sb.AppendLine(text + ".ColumnClass = " + text2);
		}

		/// <summary>
		/// Button and Image actions are checked through their control name and Text actions through
		/// their variable. This uses Type rather than the effective type, and any other type
		/// throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum actionType = this.Type;
			if (actionType == ActionTypeEnum.Button || actionType == ActionTypeEnum.Image)
			{
				return this.GetControlNameFromId("ActionControl") + ".Visible = True";
			}
			if (actionType == ActionTypeEnum.Text)
			{
				return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
			}
			throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}

		/// <summary>
		/// True when a condition text exists or security is enabled. Otherwise it is true only when
		/// the row selection is not AlwaysVisible and ShowActionOnlyIfAvailable is set.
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
			if (this.EffectiveRowSelection() != RowGridActionPropertySelection.AlwaysVisible)
			{
				return this.ShowActionOnlyIfAvailable;
			}
			return false;
		}

		/// <summary>
		/// An Image action in a grid column list is a grid variable, so its name is prefixed with
		/// "&amp;", while an Image action outside a grid is a control. Text is always a variable
		/// and Button always a control.
		/// </summary>
		internal override string ControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				ActionTypeEnum effectiveActionType = this.GetEffectiveActionType();
				switch (effectiveActionType)
				{
				case ActionTypeEnum.Button:
					return this.GetControlNameFromId("ActionControl");
				case ActionTypeEnum.Image:
					if (this.Parent is GridColumnsNode)
					{
						return string.Format("&{0}", this.GetVariableNameFromId("Action"));
					}
					return this.GetControlNameFromId("ActionControl");
				case ActionTypeEnum.Text:
					return string.Format("&{0}", this.GetVariableNameFromId("Action"));
				}
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}

		/// <summary>
		/// This is the id passed to GetVariableNameFromId throughout the class.
		/// </summary>
		internal override string VariableInternalId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Action";
			}
		}

		public override bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.Parent is ActionGroupNode;
			}
		}

		/// <summary>
		/// Returns the enclosing grid for actions in a grid column list, either directly or through
		/// an action group. Otherwise it returns the grid that owns the nearest FreeStyleSection
		/// ancestor, or null when there is no such ancestor.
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
				FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)base.SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSectionNode == null)
				{
					return null;
				}
				return freeStyleSectionNode.GetParent<BaseGridNode>();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("ContainerTable");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19952;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetName()
		{
			return base.InternalName;
		}
	}
}
