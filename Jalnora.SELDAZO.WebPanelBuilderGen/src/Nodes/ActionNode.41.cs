/*
 * Defines a designer node for a single web panel action, shown as a button, an image or a text
 * variable, and turns it into web-form markup. Its property values live in the node's property
 * bag. GetDefaultValue, IsVisibleProperty and IsValid answer for those properties according to the
 * parent node (grid columns, an actions container, a combo, attributes) and the root form's
 * generator setting. Generation takes one of two paths: GetWebForm uses the common web-form
 * helpers, while GetAbstractWebForm goes through WebLayoutHelper and adds responsive classes. Both
 * paths throw for a button inside grid columns. For actions inside a combo, GetWebForm returns an
 * empty string and GetAbstractWebForm throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI.Designers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Utils.Strings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The container table declared here is hidden and bound, and its value is a template on
	/// InternalName. GetTableContainerControlName later resolves it through the same ContainerTable
	/// id.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef
		(
		controlId: "ContainerTable",
		controlType: ControlType_Enum.Table,
		controlVisibility: ControlVisibilityType_Enum.HiddenAndBound,
		value: "ActionContainerTable_{InternalName}",
		cornerControl: true
		)]

	public class ActionNode : BaseStandaloneAction, IWebFormAction
	{		
		public ActionNode(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent,
				Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{

		}
		

		/// <summary>
		/// Default, validity and visibility of Type are all re-resolved when the parent changes,
		/// because GetDefaultValue, IsValid and IsVisibleProperty each branch on the parent's kind.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]		
		public override ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Theme's default and validity follow Type, because GetThemeDefaultValue picks a different
		/// class for button, image and text actions.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Shown only for image actions placed directly in grid columns. Its default comes from the
		/// designer settings' ImageActionColumnWidth.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("Type")]
		public uint ImageColumnWidth
		{
			get { return GetPropertyValue<uint>("ImageColumnWidth"); }
			set { this.SetPropertyValue("ImageColumnWidth", value); }
		}

		/// <summary>
		/// Region is shown only for actions in an actions container that is not inside a grid.
		/// Position below is its counterpart for containers inside a grid.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[Description("Position")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The offered values come from GetValues, which reads the regions the form's layout object
		/// allows.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { this.SetPropertyValue("Position", value); }
		}
		/// <summary>
		/// Supplies the drop-down list for Position. It fetches the root form's layout object from
		/// LayoutObjectCache, using ResponsiveLayoutObject when the responsive generator is
		/// selected and LayoutObject otherwise. Each of the object's AvailableActionsRegions
		/// becomes an item whose value and text are the same string. Any other property name yields
		/// an empty list.
		/// </summary>
		public IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				Common.LayoutObject layoutObject = null;
				WebFormNode wfnode = this.FormDesignerPart.RootElement as WebFormNode;
				if (wfnode.WebFormGenerator == WebFormGenerators_Enum.K2BFlow)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(((WebFormNode)wfnode).ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(((WebFormNode)wfnode).LayoutObject.EntityKey, FormDesignerPart.Model);
				}
				return layoutObject.AvailableActionsRegions.Select(s => new Jalnora.Common.Properties.ValuesItem(s, s));
			}
			return Enumerable.Empty<Jalnora.Common.Properties.ValuesItem>();
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { this.SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// The four ShowIn flags cascade through their defaults: ExtraSmall follows Small, Small
		/// follows Medium, Medium follows Large, and Large defaults to true. With none set, all
		/// four are true. Setting only ShowInLarge to false makes the three unset smaller sizes
		/// false as well.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { this.SetPropertyValue("ShowInExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { this.SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { this.SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { this.SetPropertyValue("ShowInLarge", value); }
		}

		/// <summary>
		/// Shown only for grid actions. Its default comes from the designer settings'
		/// ShowActionsOnlyIfAvailable, and HasConditionalVisibility reads it as its final fallback.
		/// </summary>
		[NodePropertyDefinition]		
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool ShowActionOnlyIfAvailable
		{
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { this.SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		/// <summary>
		/// Answers defaults for the properties this node owns and returns true when it produced a
		/// value. Any other name is passed to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						// Image actions get a tooltip built from the internal name, with a space
						// inserted at each lowercase-to-uppercase boundary, so SaveOrder becomes
						// Save Order. Other types get an empty tooltip.
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						value = string.Empty;
					}
					return true;
				case "Type":
					// Grid-column actions default to Text, since IsValid rejects Button there.
					// Under an actions container, the container chooses the type. Any other
					// parent, or a null answer from the container, falls back to Button.
					value = null;
					if (Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
					}
					else if (Parent is ActionsNode)
					{
						value = ((ActionsNode)Parent).GetDefaultActionType();
					}
					if (value == null)
					{
						value = ActionTypeEnum.Button;
					}
					return true;
				case "ImageColumnWidth":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
				case "Theme":
					value = GetThemeDefaultValue();
					// Reports a default only when GetThemeDefaultValue found one, so a type
					// outside the three handled ones leaves Theme without a default.
					return value != null;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Picks the default class for the current Type. It first asks the parent actions container
		/// for the class its layout defines for that type. If that gives null, or the parent is not
		/// an actions container, it uses a fixed class name per type.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object result = null;
			ActionTypeEnum type;
			if (Parent is ActionsNode)
			{
				type = this.Type;				
				ActionsNode parent = Parent as ActionsNode;
				switch (type)
				{
					case ActionTypeEnum.Button:
						result = parent.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						result = parent.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						result = parent.GetLayoutDefinedTextClassValue();
						break;
				}
			}
			if (result == null)
			{
				type = this.Type;
				switch (type)
				{
					case ActionTypeEnum.Button:
						// Buttons get a different fixed class when the root form uses the
						// responsive generator.
						if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BFlow)
						{
							result = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "LanviRaButton_MainAction");
						}
						else
						{
							result = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "Button_Standard");
						}
						break;
					case ActionTypeEnum.Image:
						result = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "Image_Action");
						break;
					case ActionTypeEnum.Text:
						result = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(Model, "");
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Visibility depends on where the node sits in the tree. For example, Region and Position
		/// exclude each other for an action under an actions container, and the choice turns on
		/// whether that container's parent is a grid.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Theme":
					return !(Parent is ComboNode);
				case "Type":
					return !(Parent is ComboNode);
				case "Region":
					if (Parent is ActionsNode)
					{
						return !(Parent.Parent is BaseGridNode);
					}
					return false;
				case "Position":
					if (this.Parent is ActionsNode)
					{
						return this.Parent.Parent is BaseGridNode;
					}
					return false;
				case "ImageColumnWidth":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && this.Parent is GridColumnsNode;
				// The four responsive flags are shown only under the responsive generator. That is
				// the same condition under which the column-class helpers at the end of the class
				// compute responsive classes.
				case "ShowInSmall":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BFlow;
				case "ShowInExtraSmall":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BFlow;
				case "ShowInLarge":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BFlow;
				case "ShowInMedium":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BFlow;
				case "ReturnOnClick":
					return !(this.Parent is ComboNode);
				case "NoSkip":
					return this.Parent is AttributesNode;
				case "ShowActionOnlyIfAvailable":
					// Shown for actions in a grid's actions container, and for actions in a combo
					// that itself sits in such a container.
					if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
					{
						return true;
					}
					if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode)
					{
						return this.Parent.Parent.Parent is BaseGridNode;
					}
					return false;
			}

			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// Theme accepts any value. Type rejects Button for actions directly in grid columns, which
		/// matches the exception both grid generators throw for buttons.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Theme":
						return true;
				case "Type":
					return !(this.Parent is GridColumnsNode && (ActionTypeEnum)value == ActionTypeEnum.Button);
			}
			return base.IsValid(propertyName, propertyBag, value);
		}

		public override string InternalCaption
		{
			get
			{
				// Uses the internal name when one is set, otherwise whatever caption the base
				// class builds.
				return string.IsNullOrEmpty(base.InternalName) ? base.InternalCaption : base.InternalName;
			}
		}

		/// <summary>
		/// Builds markup with the common web-form helpers. Combo children return an empty string
		/// and grid-column actions become grid variables. Every other action becomes a standalone
		/// image control, read-only text variable or button.
		/// </summary>
		public override string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = null;
			Dictionary<string, object> args = null;
			string strTheme;

			if (this.Parent is ComboNode)
			{
				return sb.ToString();
			}

			if (this.Parent is GridColumnsNode)
			{
				args = new Dictionary<string, object>();
				switch (this.Type)
				{
					case ActionTypeEnum.Image:
						// Image columns with a positive ImageColumnWidth turn off auto-resize and
						// use that width. A width of 0 adds neither setting.
						if (this.ImageColumnWidth > 0)
						{
							args["ColAutoResize"] = false;
							args["ColWidth"] = this.ImageColumnWidth;
						}
						// The event raised is the action's named event when EventType is
						// ActionEvent, and Enter otherwise. Every generator in this class uses the
						// same rule.
						args["eventGX"] = this.EventType == EventTypeEnum.ActionEvent ? this.GetEventNameFromId("Event") : "Enter";
						args["ReturnOnClick"] = this.ReturnOnClick;
						if (this.AlternateText != null)
						{
							args.Add("alt", this.AlternateText);
						}
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, args));
						break;
					case ActionTypeEnum.Text:
						args["eventGX"] = this.EventType == EventTypeEnum.ActionEvent ? this.GetEventNameFromId("Event") : "Enter";
						args["ColReadOnly"] = true;
						args["ReturnOnClick"] = this.ReturnOnClick;
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, args));
						break;
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				}
				return sb.ToString();
			}

			switch (this.Type)
			{
				case ActionTypeEnum.Image:
					strTheme = this.Theme.ToString();
					Jalnora.Genexus.Common.Objects.Image img = null;
					string strImage = string.Empty;
					// The image reference is resolved against the model. If it is missing or does
					// not resolve to an image, an empty image key is passed.
					if (this.Image != null)
					{
						img = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					}
					if (img != null)
					{
						strImage = img.Key.ToString();
					}

					properties = new Dictionary<string, object>();
					// alt is added only when AlternateText is not null, so the helper receives no
					// alt entry otherwise.
					if (this.AlternateText != null)
					{
						properties.Add("alt", this.AlternateText);
					}

					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("ActionControl"), strTheme, strImage, this.EventType == EventTypeEnum.ActionEvent ? this.GetEventNameFromId("Event") : "Enter", this.Tooltip, properties));
					break;
				case ActionTypeEnum.Text:
					// Text is the only branch here that tolerates a null Theme, passing an empty
					// class instead.
					strTheme = this.Theme == null ? string.Empty : this.Theme.ToString();
					args = new Dictionary<string, object>();
					args.Add("eventGX", this.EventType == EventTypeEnum.ActionEvent ? this.GetEventNameFromId("Event") : "Enter");
					args.Add("ReadOnly", true);
					args.Add("title", this.Tooltip);
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Action"), strTheme, null, args));
					break;
				case ActionTypeEnum.Button:
					strTheme = this.Theme.ToString();
					args = new Dictionary<string, object>();
					args.Add("title", this.Tooltip);
					String caption = this.Caption;

			        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("ActionControl"), strTheme, caption, this.EventType == EventTypeEnum.ActionEvent ? this.GetEventNameFromId("Event") : "Enter", args));
					break;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Builds the grid-column form of the action through WebLayoutHelper. Compared with the
		/// grid branch of GetWebForm, it adds a ColumnClass made from the responsive column classes
		/// for the four ShowIn flags. Text actions also pass column visibility and have the fixed
		/// text-action class added to their theme.
		/// </summary>
		private string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> args = new Dictionary<string, object>();
			ActionTypeEnum type = this.Type;
			switch (type)
			{
				case ActionTypeEnum.Image:
					if (this.ImageColumnWidth > 0)
					{
						args["ColAutoResize"] = false;
						args["ColWidth"] = this.ImageColumnWidth;
					}
					args["eventGX"] = this.EventType == EventTypeEnum.ActionEvent ? this.GetEventNameFromId("Event") : "Enter";
					args["ReturnOnClick"] = this.ReturnOnClick;
					// The responsive classes are joined with single spaces into one class string,
					// so classes a and b become "a b".
					args["ColumnClass"] = string.Join(" ",
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
					if (this.AlternateText != null)
					{
						args.Add("alt", this.AlternateText);
					}
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, args));
					break;
				case ActionTypeEnum.Text:
					args["eventGX"] = this.EventType == EventTypeEnum.ActionEvent ? this.GetEventNameFromId("Event") : "Enter";
					args["ColReadOnly"] = true;
					args["ReturnOnClick"] = this.ReturnOnClick;
					args["ColVisible"] = this.Visible;
					args["ColumnClass"] = string.Join(" ",
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
					string strTheme = this.Theme == null ? string.Empty : this.Theme.ToString();
					string variable = UniqueWordList.AddUniqueWord(strTheme, "K2BT_TextAction");
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), variable, "", null, args));
					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Shared entry used by the instance overload below. Each type appends one responsive class
		/// to the base theme after a space, so base B plus class X becomes "B X". Images take the
		/// image key, or an empty key when the image is null. Buttons take the caption, and text
		/// actions become a read-only variable with label position None. An unhandled type returns
		/// null.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, String variableName, string caption, string eventName, string tooltip, string alternateText,
			bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			string theme;
			string searchedImage;
			Dictionary<string, object> properties;
			Dictionary<string, object> args;

			theme = baseTheme;

			switch (actionType)
			{
				case ActionTypeEnum.Image:
					theme = theme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					if (image != null)
					{
						searchedImage = image.Key.ToString();
					}
					else
					{
						searchedImage = string.Empty;
					}
					properties = new Dictionary<string, object>();
					properties.Add("eventGX", eventName);
					properties.Add("title", tooltip);
					if (alternateText != null)
					{
						properties.Add("alt", alternateText);
					}

					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(controlName, theme, searchedImage, properties);

				case ActionTypeEnum.Button:
					theme = theme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					args = new Dictionary<string, object>();
					args.Add("title", tooltip);

					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(controlName, theme, caption, eventName, args);

				case ActionTypeEnum.Text:
					theme = theme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					args = new Dictionary<string, object>();
					args.Add("eventGX", eventName);
					args.Add("ReadOnly", true);
					args.Add("title", tooltip);
					args["labelPosition"] = "None";
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(variableName, theme, "", null, args);
			}

			return null;
		}
		/// <summary>
		/// Gathers per-type inputs before calling the static overload. Buttons and images use the
		/// ActionControl control name. Text actions use the Action variable and add the fixed
		/// text-action class to a theme that may be null only for them. Inputs a type does not need
		/// stay null.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			Jalnora.Genexus.Common.Objects.Image img = null;
			string theme = null;
			string controlName = null;
			string variableName = null;
			string eventName = null;
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					theme = this.Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					eventName = this.EventType == EventTypeEnum.ActionEvent ? this.GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					if (this.Image != null)
					{
						img = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					}
					eventName = this.EventType == EventTypeEnum.ActionEvent ? this.GetEventNameFromId("Event") : "Enter";
					theme = this.Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					theme = UniqueWordList.AddUniqueWord(this.Theme == null ? string.Empty : this.Theme.ToString(), "K2BT_TextAction");
					variableName = this.GetVariableNameFromId("Action");
					eventName = this.EventType == EventTypeEnum.ActionEvent ? this.GetEventNameFromId("Event") : "Enter";
					break;
			}
			
			return GenerateActionOutsideGrid(this.Type, theme, img, controlName, variableName,
				this.Caption,
				eventName, 
				this.Tooltip,this.AlternateText, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
		}

		/// <summary>
		/// Chooses the layout-helper path. Combo children cannot be generated on their own and
		/// throw, grid-column actions go to GenerateActionInGrid, and all others go to
		/// GenerateActionOutsideGrid.
		/// </summary>
		public override string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (this.Parent is ComboNode)
			{
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			else if (this.Parent is GridColumnsNode)
			{
				return GenerateActionInGrid();
			}
			else
			{
				return this.GenerateActionOutsideGrid();
			}
		}

		/// <summary>
		/// Appends one event-code line that sets the header class of the action's grid variable.
		/// Classes are computed only under the responsive generator. Each class gets a ThemeClass:
		/// prefix and they are joined with + !" " +, so classes a and b give
		/// &amp;Var.ColumnHeaderClass = ThemeClass:a + !" " + ThemeClass:b.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			String variable = "&" + this.GetVariableNameFromId("Action");
			List<string> classes = new List<string>();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BFlow)
			{
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			} 
			sb.AppendLine(variable + ".ColumnHeaderClass = " + string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray()));
		}

		/// <summary>
		/// Same line shape as AppendColumnHeaderInitialization but for ColumnClass. rowClass is
		/// added last when it is not null or empty, so it is emitted even outside the responsive
		/// generator.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, String rowClass)
		{
			String variable = "&" + this.GetVariableNameFromId("Action");
			List<string> classes = new List<string>();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BFlow)
			{
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			if (!String.IsNullOrEmpty(rowClass))
			{
				classes.Add(rowClass);
			}
			sb.AppendLine(variable + ".ColumnClass = " + string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray()));
		}

		/// <summary>
		/// Returns the event-code condition that tests whether the action is visible. Buttons fall
		/// through to the image case and share the control-name form, while text actions test their
		/// &amp; variable. Any other type throws.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum type = this.Type;
			switch (type)
			{
				case ActionTypeEnum.Button:
					
				case ActionTypeEnum.Image:
					return GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + GetVariableNameFromId("Action") + ".Visible = True";
			}
			throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}
		
		/// <summary>
		/// An action counts as conditionally visible when it has non-empty condition text or
		/// security enabled. Otherwise it does not when its effective row selection is Disabled,
		/// and in the remaining case ShowActionOnlyIfAvailable decides.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			object data = Condition == null ? null : Condition.Data;
			if (!string.IsNullOrEmpty((string)data) || this.HasSecurityEnabled)
			{
				return true;
			}
			if (this.EffectiveRowSelection() == RowSelectionActionEnum.Disabled)
			{
				return false;
			}
			return ShowActionOnlyIfAvailable;
		}

		/// <summary>
		/// Name used to reference the action in generated code. Image actions are variables inside
		/// grid columns but controls elsewhere, matching how the generators render them.
		/// </summary>
		internal override string ControlName
		{
			get 
			{
				switch (this.Type)
				{ 
					case ActionTypeEnum.Text:
						return String.Format("&{0}", this.GetVariableNameFromId("Action"));
					case ActionTypeEnum.Button:
						return this.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Image:
						if (this.Parent is GridColumnsNode)
						{
							return String.Format("&{0}", this.GetVariableNameFromId("Action"));
						}
						else
						{
							return this.GetControlNameFromId("ActionControl");
						}
				}
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}

		/// <summary>
		/// Matches the Action id this class passes to GetVariableNameFromId.
		/// </summary>
		internal override string VariableInternalId
		{
			get
			{
				return "Action";
			}
		}

		public override bool IsComboAction
		{
			get
			{
				return this.Parent is ComboNode;
			}
		}

		/// <summary>
		/// Returns the grid an action belongs to when it acts on grid rows. For an action directly
		/// in grid columns, or in a combo there, that is the enclosing BaseGridNode. Otherwise it
		/// is the grid holding the nearest FreeStyleSection ancestor, or null when there is no such
		/// section.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode || (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode))
				{
					return this.GetParent<BaseGridNode>();
				}
				FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSectionNode == null)
				{
					return null;
				}
				return freeStyleSectionNode.GetParent<BaseGridNode>();
			}
		}

		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("ContainerTable");
		}

		public override int GetHelpPageId()
		{
			return 19952;
		}
	}
}
