/*
 * Models one action (a button, a text link or an image) in a web panel form designer and produces
 * its markup. Each designer property is kept in the node's property bag, and resolver attributes
 * send defaults, visibility, validity and value lists to GetDefaultValue, IsVisibleProperty,
 * IsValid and GetValues. Most answers depend on the parent node's kind (grid columns, actions
 * container, combo, attributes) and on whether the root WebFormNode uses the WorkWithPlus
 * generator. GetWebForm and GetAbstractWebForm turn the settled properties into markup, choosing a
 * grid-column form or a standalone form. The service methods write code lines for column classes
 * and visibility checks that use the same variable and control names.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using LanviRa.Utils.Strings;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	///     Action.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof (LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Nested, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction, INodeGetValues
	{
		#region Constructor

		/// <summary>
		///     Initializes a new instance of the <see cref="ActionNode" /> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="formDesignerPart">The form designer part.</param>
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#endregion

		#region SELDAZONodeProperties

		/// <summary>
		///     Gets or sets the action's type.
		/// </summary>
		/// <value>The action's type.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			// The value is stored under the key "Type". GetDefaultValue picks the default from the
			// parent's kind, and IsValid rejects Button under grid columns.
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Shown only when the parent is an AttributesNode (see IsVisibleProperty).
		/// </summary>
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		///     Gets or sets the theme class for the current action.
		/// </summary>
		/// <value>The action's theme class.</value>
		[Category("Appearance")]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Class")]
		public ClassType Theme
		{
			// Read through GetClassType instead of the plain bag lookup, and cast to ClassType.
			// GetThemeDefaultValue supplies the default, which follows the action type.
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Shown only for Image actions placed directly in grid columns. The default comes from the
		/// designer settings. A value of 0 means no fixed width is emitted, because ColWidth is
		/// written only when the width is greater than 0.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[BaseDesignerNodeVisibleResolver("Type")]
		public uint ImageColumnWidth
		{
			get { return GetPropertyValue<uint>("ImageColumnWidth"); }
			set { SetPropertyValue("ImageColumnWidth", value); }
		}


		/// <summary>
		/// Shown only when the parent is an ActionsNode that is not under a grid. Position is shown
		/// in the grid case instead, so only one of the two is ever visible.
		/// </summary>
		[Description("Position")]
		[Category("Layout")]
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

        /// <summary>
        /// The allowed values come from GetValues, which lists the regions the form's layout object
        /// offers. The property is shown only for an ActionsNode whose parent is a BaseGridNode.
        /// </summary>
        [DefaultValue("Grid-Associated (Left)")]
        [Category("Layout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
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
		/// Hidden under a combo. It is copied into the grid-column properties in GetWebForm and
		/// GenerateActionInGrid.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Prompt")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		#region Responsive design

		/// <summary>
		/// The four responsive flags form a chain of defaults: ExtraSmall follows Small, Small
		/// follows Medium, and Medium follows Large, which defaults to true. Suppose the bag
		/// resolves unset values through GetDefaultValue and only ShowInMedium is set, to false.
		/// Then ShowInSmall and ShowInExtraSmall also read false, while ShowInLarge stays true.
		/// </summary>
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		/// <summary>
		/// Defaults to the ShowInMedium value. Like its siblings, it is shown only for the
		/// WorkWithPlus generator.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		/// <summary>
		/// Defaults to ShowInLarge, the top of the chain.
		/// </summary>
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[NodePropertyDefinition]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		/// <summary>
		/// Explicit default of true, so every size is shown unless something is turned off.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		#endregion

		/// <summary>
		/// The default is the designer settings' ShowActionsOnlyIfAvailable.
		/// HasConditionalVisibility reads this value when row selection is in effect and security
		/// is off.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowActionOnlyIfAvailable
		{
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		#endregion

		#region IBaseDesignerNode Members

		/// <summary>
		/// Supplies the selectable values for properties marked with the values resolver. Only
		/// Position has a list; any other name gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObj = null;
				// Assumes the form's root element is a WebFormNode, since its generator and layout
				// objects are read straight away.
				WebFormNode wf = this.FormDesignerPart.RootElement as WebFormNode;
				// The WorkWithPlus generator uses the responsive layout object, and other
				// generators use the plain one. Both are looked up in LayoutObjectCache by entity
				// key against the model.
				if(wf.WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus)
				{
					layoutObj = LayoutObjectCache.GetLayoutObject(wf.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				else
				{
					layoutObj = LayoutObjectCache.GetLayoutObject(wf.LayoutObject.EntityKey, this.FormDesignerPart.Model); 
				}			
				// Each region name is used as both the stored value and the displayed text.
				return layoutObj.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
                            
			}
			else
				return Enumerable.Empty<ValuesItem>();
		}



		/// <summary>
		///     Gets the default value for a given property.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="properties">Current property bag.</param>
		/// <param name="value">Value of the property (output).</param>
		/// <returns>
		///     True if can get a valid value for the property.
		/// </returns>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Every handled case returns true, except Theme, which reports whether a default was
			// found. Unhandled names go to the base class.
			switch (propertyName)
			{
				case "Type":
					{
						// Starts at null so the fallback below can tell whether a default was
						// found. Grid columns force Text because Button is rejected there by
						// IsValid and by both generators. The break skips the fallback.
						value = null;
						if (Parent is GridColumnsNode)
						{
							value = ActionTypeEnum.Text;
							break;
						}
						if (Parent is ActionsNode)
						{
							// The actions container may supply its own default type. A null answer
							// drops through to Button.
							value = ((ActionsNode)Parent).GetDefaultActionType();
						}
						if (value == null)
						{
							value = ActionTypeEnum.Button;
						}
						break;
					}
				case "Tooltip":
					{
						if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						{
							// Only Image actions get a generated tooltip, made by putting a space
							// between a lowercase letter and the capital after it. For example,
							// "DeleteRecord" becomes "Delete Record", while "URLLink" stays
							// unchanged because no lowercase letter comes before a capital.
							value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						}
						else
						{
							value = string.Empty;
						}
						break;
					}
				case "ImageColumnWidth":
					{
						// Reads the web panel designer settings from the concrete
						// FormDesignerPart. The next case reads the same settings object.
						value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
						break;
					}
				case "ShowActionOnlyIfAvailable":
					{
						value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
						break;
					}
				case "Theme":
					{
						// Returns false when no theme could be worked out, for example for a type
						// outside the three handled cases.
						value = GetThemeDefaultValue();
						return value != null;
					}
				case "ShowInExtraSmall":
					{
						// Each responsive flag defaults to the next larger size's current value,
						// which builds the chain described on the properties.
						value = properties.GetPropertyValue<bool>("ShowInSmall");
						break;
					}
				case "ShowInSmall":
					{
						value = properties.GetPropertyValue<bool>("ShowInMedium");
						break;
					}
				case "ShowInMedium":
					{
						value = properties.GetPropertyValue<bool>("ShowInLarge");
						break;
					}
				default:
					{
						return base.GetDefaultValue(propertyName, properties, out value);
					}
			}

			return true;
		}

		/// <summary>
		/// Tries the layout-defined class that an ActionsNode parent offers for the current type.
		/// If there is no such parent, or it returns null, a fixed class name is used per type.
		/// Returns null only for a type outside Button, Text and Image.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object value = null;
			if (Parent is ActionsNode)
			{
				var ctx = (ActionsNode)Parent;

				// Reading Type here can itself resolve the type's default, so the theme follows
				// the parent-driven type.
				ActionTypeEnum actionType = Type;
				switch (actionType)
				{
					case ActionTypeEnum.Button:
						value = ctx.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Text:
						value = ctx.GetLayoutDefinedTextClassValue();
						break;
					case ActionTypeEnum.Image:
						value = ctx.GetLayoutDefinedImageClassValue();
						break;
				}
			}
			// Fallback classes. The Button class depends on the generator, and Text gets a
			// ClassType with an empty name rather than null.
			if (value == null)
			{
				switch (Type)
				{
					case ActionTypeEnum.Button:
						if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus)
						{
							value = new ClassType(Model, "LanviRaButton_MainAction");
						}
						else
						{
							value = new ClassType(Model, "Button_Standard");
						}
						break;
					case ActionTypeEnum.Image:
						value = new ClassType(Model, "Image_Action");
						break;
					case ActionTypeEnum.Text:
						value = new ClassType(Model, "");
						break;
				}
			}
			return value;
		}

		#region IBaseDesignerNode Members

		/// <summary>
		///     Determines whether the specified property is visible.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="propertyBag">The property bag.</param>
		/// <returns>
		///     <c>True</c> if the specified property is visible; otherwise, <c>False</c>
		/// </returns>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Visibility rules by property name. Any name not listed is decided by the base class.
			switch (propertyName)
			{
				case "Theme":
				case "Type":
					{
						// Combo entries hide their own type and theme.
						return !(Parent is ComboNode);
					}
				case "ReturnOnClick":
					{
                        return !(Parent is ComboNode);
					}
				case "NoSkip":
					{
						return Parent is AttributesNode;
					}
				case "ImageColumnWidth":
					{
						// The column width only matters for image actions that render as a grid
						// column.
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						{
							return Parent is GridColumnsNode;
						}
						return false;
					}
				case "Position":
					{
						// Position and Region are exact opposites under an ActionsNode, so exactly
						// one of them shows.
						return Parent is ActionsNode && Parent.Parent is BaseGridNode;
					}
				case "Region":
					{
						return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
					}
				case "ShowActionOnlyIfAvailable":
					{
						// Shown for actions in a grid's actions container, and for actions in a
						// combo inside that container.
						if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
						{
							return true;
						}
						return Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode;
					}
				case "ShowInMedium":
				case "ShowInSmall":
					{
						// The responsive flags are shown only when the form uses the WorkWithPlus
						// generator, which is also the only case where
						// AppendColumnHeaderInitialization and AppendConditionalCellClassCode emit
						// responsive classes.
						return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus;
					}
				case "ShowInLarge":
				case "ShowInExtraSmall":
					{
						return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus;
					}
				default:
					{
						return base.IsVisibleProperty(propertyName, propertyBag);
					}
			}
		}

		/// <summary>
		///     Determines whether the specified property is valid.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="propertyBag">The property bag.</param>
		/// <param name="value">The value to check.</param>
		/// <returns>
		///     <c>True</c> if the specified property is valid value for the given property; otherwise, <c>False</c>.
		/// </returns>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			// Type is checked by casting the value to ActionTypeEnum, and only Button under grid
			// columns fails. Theme, and every other Type value, reaches the final return true.
			switch (propertyName)
			{
				case "Type":
					{
						if ((ActionTypeEnum)value == ActionTypeEnum.Button)
						{
							return !(Parent is GridColumnsNode);
						}
						break;
					}
				case "Theme":
					{
						break;
					}
				default:
					{
						return base.IsValid(propertyName, propertyBag, value);
					}
			}
			return true;
		}

		#endregion

		#region Node Overrides


		#region IWebFormAction members

		public override string InternalCaption
		{
			// Shows the internal name when there is one; otherwise it falls back to the base
			// caption.
			get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}


		/// <summary>
		///     Gets the specific control wizard text.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns>
		///     The specific control wizard text.
		/// </returns>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			// An action inside a combo contributes no markup of its own here.
			var sb = new StringBuilder();
			if (Parent is ComboNode)
			{
				return sb.ToString();
			}
			ActionTypeEnum actionType = Type;
			string theme;
			Dictionary<string, object> htmlAttributes;
			Dictionary<string, object> properties;
			// Under grid columns the action becomes a grid variable column described by a property
			// dictionary. A Button type throws, matching the IsValid rule.
			if (Parent is GridColumnsNode)
			{
				properties = new Dictionary<string, object>();
				switch (actionType)
				{
					case ActionTypeEnum.Image:
						// A positive width turns off column auto-resize and fixes the width. A
						// width of 0 leaves auto-resize in place.
						if (ImageColumnWidth > 0)
						{
							properties["ColAutoResize"] = false;
							properties["ColWidth"] = ImageColumnWidth;
						}
						// A Link event type uses the generated event name; any other event type
						// binds to "Enter". The same choice recurs in every branch below.
						properties["eventGX"] = EventType == ActionEventTypeEnum.Link ? GetEventNameFromId("Event") : "Enter";
						properties["ReturnOnClick"] = ReturnOnClick;
						if (AlternateText != null)
						{
							properties.Add("alt", AlternateText);
						}
						sb.Append(WebForm.GridVariable((string)GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, (ControlInfo)null, properties));
						break;
					case ActionTypeEnum.Text:
						properties["eventGX"] = EventType == ActionEventTypeEnum.Link ? GetEventNameFromId("Event") : "Enter";
						properties["ColReadOnly"] = true;
						properties["ReturnOnClick"] = ReturnOnClick;
						sb.Append(WebForm.GridVariable((string)GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, (ControlInfo)null, properties));
						break;
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				}
				return sb.ToString();
			}

			// Outside a grid, Text becomes a read-only variable, Image an image control, and
			// Button a button control.
			switch (actionType)
			{
				case ActionTypeEnum.Text:
					// Only the Text branch allows a null Theme, turning it into an empty class.
					theme = Theme == null ? string.Empty : Theme.ToString();
					htmlAttributes = new Dictionary<string, object>();
					htmlAttributes.Add("eventGX", EventType == ActionEventTypeEnum.Link ? GetEventNameFromId("Event") : "Enter");
					htmlAttributes.Add("ReadOnly", true);
					htmlAttributes.Add("title", Tooltip);
					sb.Append(WebForm.Variable((string)GetVariableNameFromId("Action"), theme, (ControlInfo)null, htmlAttributes));
					break;
				case ActionTypeEnum.Image:
					theme = Theme.ToString();
					// The image source stays empty when no image is referenced or the reference
					// does not resolve to an Image object. Otherwise it is the image's key as a
					// string.
					string imageSource = string.Empty;
					KBObjectReference image = Image;
					if (image != null)
					{
						Image imageObj = image.GetKBObject(FormDesignerPart.Model) as Image;
						if (imageObj != null)
						{
							imageSource = imageObj.Key.ToString();
						}
					}
					properties = new Dictionary<string, object>();
					if (AlternateText != null)
					{
						properties.Add("alt", AlternateText);
					}
					// Image and Button use the control name registered under "ActionControl",
					// while Text uses the variable registered under "Action".
					sb.Append(WebForm.Image((string)GetControlNameFromId("ActionControl"), theme, imageSource, EventType == ActionEventTypeEnum.Link ? (string)GetEventNameFromId("Event") : "Enter", Tooltip, properties));
					break;
				case ActionTypeEnum.Button:
					theme = Theme.ToString();
					htmlAttributes = new Dictionary<string, object>();
					htmlAttributes.Add("title", Tooltip);
					sb.Append(WebForm.Button((string)GetControlNameFromId("ActionControl"), theme, Caption, EventType == ActionEventTypeEnum.Link ? (string)GetEventNameFromId("Event") : "Enter", htmlAttributes));
					break;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Abstract-form version of the grid column. Besides the GetWebForm properties, it adds a
		/// ColumnClass made by joining the responsive column classes with spaces. Text also gets
		/// ColVisible. A Button still throws.
		/// </summary>
		private string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = new Dictionary<string, object>();
			ActionTypeEnum actionType = Type;
			switch (actionType)
			{
				case ActionTypeEnum.Text:
					properties["eventGX"] = EventType == ActionEventTypeEnum.Link ? GetEventNameFromId("Event") : "Enter";
					properties["ColReadOnly"] = true;
					properties["ReturnOnClick"] = ReturnOnClick;
					properties["ColVisible"] = Visible;
					properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					string baseTheme = Theme == null ? string.Empty : Theme.ToString();
					// Passes the text action's theme through UniqueWordList.AddUniqueWord together
					// with "K2BT_TextAction" before emitting it.
					string theme = UniqueWordList.AddUniqueWord(baseTheme, "K2BT_TextAction");
					sb.Append(WebLayoutHelper.SimpleGridVariable((string)GetVariableNameFromId("Action"), theme, "", (ControlInfo)null, properties));
					break;
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						properties["ColAutoResize"] = false;
						properties["ColWidth"] = ImageColumnWidth;
					}
					properties["eventGX"] = EventType == ActionEventTypeEnum.Link ? GetEventNameFromId("Event") : "Enter";
					properties["ReturnOnClick"] = ReturnOnClick;
					properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					if (AlternateText != null)
					{
						properties.Add("alt", AlternateText);
					}
					sb.Append(WebLayoutHelper.SimpleGridVariable((string)GetVariableNameFromId("Action"), Theme.ToString(), "", (ControlInfo)null, properties));
					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds standalone markup from plain values, so callers can use it without a node. Each
		/// branch adds a responsive class for its own type after a space. A type outside the three
		/// cases returns null.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText,bool ShowInExtraSmall,bool ShowInSmall,bool ShowInMedium,bool ShowInLarge)
		{
			string theme;
			switch (actionType)
			{
				case ActionTypeEnum.Text:
					theme = baseTheme;
					theme = theme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					Dictionary<string, object> properties = new Dictionary<string, object>();
					properties.Add("eventGX", eventName);
					properties.Add("ReadOnly", true);
					properties.Add("title", tooltip);
					// Text actions are emitted with no label.
					properties["labelPosition"] = "None";
					return WebLayoutHelper.Variable(variableName, theme, "", (ControlInfo)null, properties);
				case ActionTypeEnum.Button:
					theme = baseTheme;
					theme = theme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					Dictionary<string, object> htmlAttributes = new Dictionary<string, object>();
					htmlAttributes.Add("title", tooltip);
					return WebLayoutHelper.Button(controlName,theme, caption, eventName, htmlAttributes);
				case ActionTypeEnum.Image:
					theme = baseTheme;
					theme = theme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					string imageSource1 = string.Empty;
					if (image != null)
					{
						imageSource1 = image.Key.ToString();
					}
					Dictionary<string, object> properties2;
					properties2 = new Dictionary<string, object>();
					properties2.Add("eventGX", eventName);
					properties2.Add("title", tooltip);
					// The alt attribute is added only when alternate text is given. The title is
					// always added, even when the tooltip is null.
					if (alternateText != null)
					{
						properties2.Add("alt", alternateText);
					}
					return WebLayoutHelper.Image(controlName, theme, imageSource1, properties2);

				default:
					break;
			}
			return null;
		}
		/// <summary>
		/// Gathers only the values its type needs and leaves the rest null, then calls the static
		/// overload. Button and Image need a control name; Text needs a variable name.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			Image image = null;
			string baseTheme = null;
			string variableName = null;
			string controlName = null;
			string eventName = null;
			switch (Type)
			{
				case ActionTypeEnum.Button:
					baseTheme = Theme.ToString();
					controlName = (string)GetControlNameFromId("ActionControl");
					eventName = EventType == ActionEventTypeEnum.Link ? (string)GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					if (Image != null)
					{
						// Resolves the referenced image against the model. Anything that is not an
						// Image leaves the image null, which gives an empty source.
						image = Image.GetKBObject(FormDesignerPart.Model) as Image;
					}
					eventName = EventType == ActionEventTypeEnum.Link ? (string)GetEventNameFromId("Event") : "Enter";
					baseTheme = Theme.ToString();
					controlName = (string)GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					// Text actions get the extra "K2BT_TextAction" word added to their theme, with
					// a null Theme treated as empty.
					baseTheme = UniqueWordList.AddUniqueWord(Theme == null ? string.Empty : Theme.ToString(), "K2BT_TextAction");
					variableName = (string)GetVariableNameFromId("Action");
					eventName = EventType == ActionEventTypeEnum.Link ? (string)GetEventNameFromId("Event") : "Enter";
					break;
			}

			return GenerateActionOutsideGrid(Type, baseTheme, image, controlName, variableName, Caption, eventName, Tooltip, AlternateText,
				ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

		}
		/// <summary>
		///     Gets the abstract wiki generator's representation for the specified GX part.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns>
		///     The topicPresentation in a string format.
		/// </returns>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Unlike GetWebForm, which returns an empty string for combo entries, the abstract
			// form refuses them with an exception. Grid columns and every other parent each get
			// their own generator.
			if (Parent is ComboNode)
			{
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			else if (Parent is GridColumnsNode)
			{
				return GenerateActionInGrid();
			}

			return GenerateActionOutsideGrid();
		}
		#endregion
		#endregion
		#endregion      

		#region Service
		/// <summary>
		/// Sets the ColumnHeaderClass of the action's column.
		/// </summary>
		/// <param name="sb">The sb.</param>

		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{

			// Writes one assignment line for the action variable's ColumnHeaderClass. For example,
			// a variable named "ActDelete" with classes c1 and c2 gives:
			// &ActDelete.ColumnHeaderClass = ThemeClass:c1 + !" " + ThemeClass:c2. Without
			// WorkWithPlus the list is empty, so the line ends after "= ".
			string varName = "&" + GetVariableNameFromId("Action");
			List<string> columnClasses;
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus)
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				columnClasses = new List<string>();
			}
			string messageResult = string.Join(" + !\" \" + ", columnClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(varName + ".ColumnHeaderClass = " + messageResult);



		}

		/// <summary>
		/// Sets the ConditionalColumnClass.
		/// </summary>
		/// <param name="sb">The sb.</param>
		/// <param name="rowClass">The row class.</param>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// Same construction as the header line, but for ColumnClass. A non-empty rowClass is
			// appended after the responsive classes, so it comes last in the joined expression.
			string varName = "&" + GetVariableNameFromId("Action");

			List<string> columnClasses = new List<string>();
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithPlus)
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			if (!String.IsNullOrEmpty(rowClass))
			{
				columnClasses.Add(rowClass);
			}
			string messageResult = string.Join(" + !\" \" + ", columnClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(varName + ".ColumnClass = " + messageResult);
		}

		/// <summary>
		/// Creates a IF condition to show the action control depending on its properties
		/// </summary>
		/// <returns></returns>
		public string GetVisibilityCheckCondition()
		{
			// Builds the visibility test used as an IF condition. Button and Image test the
			// control; Text tests the "&" variable. Any other type throws NotImplementedException.
			switch (Type)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					{
						return (string)GetControlNameFromId("ActionControl") + ".Visible = True";
					}
				case ActionTypeEnum.Text:
					{
						return (string)("&" + GetVariableNameFromId("Action")) + ".Visible = True";
					}
				default:
					{
						throw new NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, InternalName));
					}
			}
		}

		/// <summary>
		/// Determines whether the action has a visibility condition.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance has condition visibility; otherwise, <c>false</c>.
		/// </returns>
		public bool HasConditionalVisibility()
		{
			// Returns true for a non-empty condition, or whenever security is enabled. Otherwise,
			// with row selection in effect, the ShowActionOnlyIfAvailable setting decides; with
			// none, the result is false. Condition is read as a ParseableString.
			if (Condition != null && !String.IsNullOrEmpty((string)((ParseableString)Condition).Data))
			{
				return true;
			}
			if (!this.HasSecurityEnabled)
			{
				if (this.EffectiveRowSelection() != 0)
				{
					return ShowActionOnlyIfAvailable;
				}

				return false;
			}

			return true;
		}

		#endregion

		#region Override of BaseAction

		/// <summary>
		/// Button uses its control, Text its "&amp;" variable, and Image depends on placement: a
		/// variable in grid columns, a control elsewhere. Any other type throws.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				if (Type == ActionTypeEnum.Button)
				{
					return (string)GetControlNameFromId("ActionControl");
				}

				if (Type == ActionTypeEnum.Text)
				{
					return String.Format("&{0}", GetVariableNameFromId("Action"));
				}
				if (Type == ActionTypeEnum.Image) 
				{
					if (Parent is GridColumnsNode)
					{
						return String.Format("&{0}", GetVariableNameFromId("Action"));
					}
					else
					{
						return (string)GetControlNameFromId("ActionControl");
					}
				}

				throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, Type));
			}
		}

		internal override string VariableInternalId
		{
			// Matches the "Action" id that the generators and service methods pass to
			// GetVariableNameFromId.
			get
			{
				return "Action";
			}
		}

	
		/// <summary>
		/// Gets a value indicating whether this action is a combo.
		/// </summary>
		/// <value><c>true</c> if this instance is combo action; otherwise, <c>false</c>.</value>
		public override bool IsComboAction
		{
			// True only when the direct parent is a combo; a combo further up does not count.
			get { return (Parent is ComboNode); }
		}

		#endregion

		/// <summary>
		/// Gets the grid that holds this action, through its grid columns, a combo inside the grid columns or an enclosing free style section.
		/// </summary>
		/// <value>
		/// The grid, or null if the action is not inside a grid.
		/// </value>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			// Checks three placements in order: directly in grid columns, in a combo inside grid
			// columns, and inside any enclosing FreeStyleSection. The first two return the node's
			// own nearest BaseGridNode ancestor, and the last returns the section's. Null means no
			// grid was found.
			get
			{
				if ((Parent is GridColumnsNode))
				{
					return base.GetParent<BaseGridNode>();
				}
				if ((Parent is ComboNode) && (Parent.Parent is GridColumnsNode))
				{
					return base.GetParent<BaseGridNode>();
				}
				FreeStyleSectionNode fss = ((FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection"));
				if (fss != null)
				{
                    return fss.GetParent<BaseGridNode>();
                }
				return null;
			}
		}
		public override string GetTableContainerControlName()
		{
			// "ContainerTable" is the control declared in the class's ControlDef attribute, whose
			// name pattern includes the InternalName.
			return (string)GetControlNameFromId("ContainerTable");
		}

		#region IHelpEntry Members

		/// <summary>
		///     Gets the help page id for this display mode controlname.
		/// </summary>
		/// <returns>The help page id for this node.</returns>
		public override int GetHelpPageId()
		{
			// A fixed id, the same for every action node.
			return 19952;
		}

		#endregion
	}
}
