/*
 * Describes one action element in a web panel designer tree and turns it into web form markup and
 * generated code lines. Each setting is stored in the property bag under the property's own name,
 * and GetDefaultValue, IsVisibleProperty, IsValid and GetValues answer the designer per property,
 * mostly by checking what kind of node the parent is: grid columns, an actions group, a combo or
 * attributes. Generation branches the same way. GetWebForm and GetAbstractWebForm emit a grid
 * column variable for actions inside grid columns and a button, image or read-only variable
 * elsewhere, while combo children yield nothing or are refused. The remaining members write column
 * class and visibility code and resolve the control name that other generated code refers to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ContainerTable control definition names the container after the node's InternalName;
	/// GetTableContainerControlName resolves that same control id.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.ContainerID, ControlVisibilityType_Enum.None, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
		INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) :
			base(parent, formDesignerPart)
		{
		}

		#region Node Properties

		#region Properties

		/// <summary>
		/// Default, validity and visibility are resolved again when the node moves under another
		/// parent, because the Type rules depend on Parent: under grid columns the default is Text
		/// and Button is rejected by IsValid.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public override ActionTypeEnum Type
		{
			get
			{ return base.GetPropertyValue<ActionTypeEnum>("Type"); }
			set
			{ SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Shown only when the parent is an AttributesNode, as decided in IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public override bool NoSkip
		{
			get
			{ return base.GetPropertyValue<bool>("NoSkip"); }
			set
			{ SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Read through GetClassType rather than the plain property bag. Its default depends on
		/// Type and, for buttons in a grid's actions group, on Position, so it is resolved again
		/// whenever Type changes.
		/// </summary>
		[Description("Class")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			get
			{ return (ClassType)GetClassType(this, "Theme"); }
			set
			{ SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Applies only to Image actions placed in grid columns. Its default comes from the
		/// designer settings. A value of 0 leaves the column auto-sized, because the generators set
		/// ColAutoResize and ColWidth only when the width is above 0.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		public uint ImageColumnWidth
		{
			get
			{ return base.GetPropertyValue<uint>("ImageColumnWidth"); }
			set
			{ SetPropertyValue("ImageColumnWidth", value); }
		}

		[Category("Layout")]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public Region_Enum Region
		{
			get
			{ return base.GetPropertyValue<Region_Enum>("Region"); }
			set
			{ SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The choices are the action regions of the form's layout object, listed by GetValues. The
		/// property is visible only for actions in a grid's actions group.
		/// </summary>
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Position
		{
			get
			{ return base.GetPropertyValue<string>("Position"); }
			set
			{ SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Defaults to "Never", and its choices come from CommonGenerationHelpers. It is shown only
		/// for actions in grid columns, where the ShowIn flags stay visible only while it is
		/// "Never".
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[NodePropertyDefinition]
		public string MoveToOverflowMenu
		{
			get
			{ return base.GetPropertyValue<string>("MoveToOverflowMenu"); }
			set
			{ SetPropertyValue("MoveToOverflowMenu", value); }
		}

		[Category("Prompt")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool ReturnOnClick
		{
			get
			{ return base.GetPropertyValue<bool>("ReturnOnClick"); }
			set
			{ SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// The ShowIn defaults chain from the largest size down: ExtraSmall defaults to Small,
		/// Small to Medium, and Medium to Large, while Large defaults to true. With nothing set,
		/// every size shows the action. Turning ShowInLarge off also turns the three smaller sizes
		/// off by default.
		/// </summary>
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[NodePropertyDefinition]
		public bool ShowInExtraSmall
		{
			get
			{ return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
			set
			{ SetPropertyValue("ShowInExtraSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		public bool ShowInSmall
		{
			get
			{ return base.GetPropertyValue<bool>("ShowInSmall"); }
			set
			{ SetPropertyValue("ShowInSmall", value); }
		}

		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[NodePropertyDefinition]
		public bool ShowInMedium
		{
			get
			{ return base.GetPropertyValue<bool>("ShowInMedium"); }
			set
			{ SetPropertyValue("ShowInMedium", value); }
		}

		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ShowInLarge
		{
			get
			{ return base.GetPropertyValue<bool>("ShowInLarge"); }
			set
			{ SetPropertyValue("ShowInLarge", value); }
		}

        /// <summary>
        /// The default comes from ShowActionsOnlyIfAvailable in the designer settings, and the
        /// value is read last by HasConditionalVisibility.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid")]
        [NodePropertyDefinition]
        public bool ShowActionOnlyIfAvailable
        {
            get
            { return base.GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set
            { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }

        #endregion

        #region Node Methods

        /// <summary>
        /// Supplies drop-down choices for properties marked with BaseDesignerNodeValuesResolver.
        /// Each value doubles as its own display text, and any other property name gets an empty
        /// list.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case "Position":
					LayoutObject layoutObject = null;
					WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
					// Single-step forms take their regions from the responsive layout object and
					// other generators from the classic one. Both are looked up by entity key in
					// the part's model.
					if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.SingleStep)
					{
						layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
					}
					else
					{
						layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
					}

					return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
				case "MoveToOverflowMenu":
					return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
				default:
					return Enumerable.Empty<ValuesItem>();
			}
		}

		/// <summary>
		/// Returns true when it produced a default. Theme returns false when no class could be
		/// derived, and unlisted property names fall through to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
		{
			switch (propertyName)
			{
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						// Image actions get a tooltip made by splitting the internal name wherever
						// a lowercase letter is followed by an uppercase one. For example,
						// "DeleteCustomer" becomes "Delete Customer", while "XMLExport" stays
						// unchanged because it has no such pair. Other types get an empty tooltip.
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						value = String.Empty;
					}
					return true;
				case "Theme":
					value = GetThemeDefaultValue();
					return value != null;
				case "Type":
					value = null;
					// Actions in grid columns default to Text and return at once, skipping the
					// actions group default, since Button is not allowed there.
					if (Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
						return true;
					}
					if (Parent is ActionsNode)
					{
						// The actions group may return null, in which case the check below falls
						// back to Button.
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
				case "ShowActionOnlyIfAvailable":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				case "MoveToOverflowMenu":
					value = "Never";
					return true;
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}
		}

			/// <summary>
			/// First asks the parent actions group for the class its layout defines for the current
			/// Type, then falls back to fixed class names. The result is null only when Type
			/// matches none of the three cases.
			/// </summary>
			private object GetThemeDefaultValue()
			{
				object defaultThemeValue = null;
				if (Parent is ActionsNode)
				{
					ActionsNode actionsNode = (ActionsNode)Parent;
					switch (Type)
					{
						case ActionTypeEnum.Button:
							defaultThemeValue = actionsNode.GetLayoutDefinedButtonClassValue();
							break;
						case ActionTypeEnum.Image:
							defaultThemeValue = actionsNode.GetLayoutDefinedImageClassValue();
							break;
						case ActionTypeEnum.Text:
							defaultThemeValue = actionsNode.GetLayoutDefinedTextClassValue();
							break;
					}
				}

				if (defaultThemeValue == null)
				{
					switch (Type)
					{
						case ActionTypeEnum.Button:
							// Buttons in a grid's actions group placed at "Downloads Section" use
							// the button class of the global export standard action. When that
							// action is absent, the ?. passes null into the ClassType.
							if (Parent is ActionsNode && Parent.Parent is BaseGridNode && Position == "Downloads Section")
							{
								defaultThemeValue = new ClassType(Model, GlobalSettings.ExportStandardAction?.ButtonClass);
							}
							else if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SingleStep)
							{
								// Other generators use Button_Standard, while single-step forms
								// fall through to LanviRaButton_MainAction.
								defaultThemeValue = new ClassType(Model, "Button_Standard");
							}
							else
							{
								defaultThemeValue = new ClassType(Model, "LanviRaButton_MainAction");
							}
							break;
						case ActionTypeEnum.Text:
							defaultThemeValue = new ClassType(Model, String.Empty);
							break;
						case ActionTypeEnum.Image:
							defaultThemeValue = new ClassType(Model, "Image_Action");
							break;
					}
				}

				return defaultThemeValue;
			}

		/// <summary>
		/// Decides visibility per property, almost entirely from the parent chain, and hands
		/// unlisted names to the base class.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Region":
					// Region applies to actions groups outside grids and Position applies to those
					// inside grids, so at most one of the two is shown for a given action.
					return (Parent is ActionsNode) && !(Parent.Parent is BaseGridNode);
				case "Theme":
				case "Type":
				case "ReturnOnClick":
					return !(Parent is ComboNode);
				// Only Image actions in grid columns show the width; every other combination hides
				// it.
				case "ImageColumnWidth":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						return Parent is GridColumnsNode;
					}
					return false;
				case "Position":
					return (Parent is ActionsNode) && (Parent.Parent is BaseGridNode);
				case "NoSkip":
					return Parent is AttributesNode;
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The ShowIn flags exist only on single-step forms. In grid columns they are
					// further hidden unless MoveToOverflowMenu is "Never".
					if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.SingleStep)
						return false;
					return !(Parent is GridColumnsNode) || MoveToOverflowMenu == "Never";
				case "ShowActionOnlyIfAvailable":
					// Shown for actions in a grid's actions group, and for actions in a combo that
					// itself sits in such a group.
					if ((Parent is ActionsNode) && (Parent.Parent is BaseGridNode))
						return true;
					return (Parent is ComboNode) && (Parent.Parent is ActionsNode) && (Parent.Parent.Parent is BaseGridNode);
				case "MoveToOverflowMenu":
					return (Parent is GridColumnsNode);
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		/// <summary>
		/// Theme accepts any value. Type rejects Button under grid columns, which is the same
		/// combination for which the generators throw.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Theme":
					return true;
				case "Type":
					if ((ActionTypeEnum)value == ActionTypeEnum.Button
						&& Parent is GridColumnsNode)
						return false;
					return true;
			}
			return base.IsValid(propertyName, propertyBag, value);
		}
		#endregion
		#endregion
		#region Generate
		#region Properties
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (!String.IsNullOrEmpty(this.InternalName))
					return this.InternalName;
				else
					return base.InternalCaption;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Children of a combo produce an empty string. In grid columns, Text and Image become a
		/// grid variable and Button throws. Elsewhere, each type maps to its own WebForm element.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webFormStr = new StringBuilder();
            Dictionary<string, Object> extraAttribForGrid;
            Dictionary<string, Object> extraAttribForOutAction;
            string controlName, eventExpression;

			if (this.Parent is ComboNode)
			{
				return webFormStr.ToString();
			}

			if (this.Parent is GridColumnsNode)
            {
                extraAttribForGrid = new Dictionary<string, object>();
                switch (Type)
                {
                    case ActionTypeEnum.Text:
                        // When the event type is not Click, the action is bound to the Enter event
                        // instead of its own event name; every branch below follows the same rule.
                        eventExpression = (EventType == EventTypeEnum.Click) ? (string)this.GetEventNameFromId("Event") : "Enter";
                        extraAttribForGrid["eventGX"] = eventExpression;
                        extraAttribForGrid["ColReadOnly"] = true;
                        extraAttribForGrid["ReturnOnClick"] = ReturnOnClick;
                        webFormStr.Append(WebForm.GridVariable((string)this.GetVariableNameFromId("Action"), Theme.ToString(), String.Empty,
                                                       true, null, extraAttribForGrid));
                        break;
                    case ActionTypeEnum.Image:

                        // A width of 0 keeps the column auto-resizing. For example, a width of 24
                        // disables auto-resize and sets ColWidth to 24.
                        if (ImageColumnWidth > 0)
                        {
                            extraAttribForGrid["ColAutoResize"] = false;
                            extraAttribForGrid["ColWidth"] = ImageColumnWidth;
                        }

                        eventExpression = (EventType == EventTypeEnum.Click) ? (string)this.GetEventNameFromId("Event") : "Enter";
                        extraAttribForGrid["eventGX"] = eventExpression;
                        extraAttribForGrid["ReturnOnClick"] = ReturnOnClick;

                        // alt is added only when AlternateText is not null, so an empty string is
                        // still emitted.
                        if (AlternateText != null) extraAttribForGrid.Add("alt", this.AlternateText);

                        webFormStr.Append(WebForm.GridVariable((string)this.GetVariableNameFromId("Action"), Theme.ToString(), String.Empty,
                                                       true, null, extraAttribForGrid));
                        break;
                    case ActionTypeEnum.Button:
                        // Button actions cannot sit in a grid column, matching the rejection in
                        // IsValid.
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                }
            }
			else
			{
				switch (Type)
				{
					case ActionTypeEnum.Image:
						controlName = Theme.ToString();
						Jalnora.Genexus.Common.Objects.Image image = null;
						string imagePath = String.Empty;
						// When no image is set, or the reference does not resolve to an Image
						// object in the model, imagePath stays empty.
						if (this.Image != null)
						{
							image = this.Image.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Image;
							if (image != null)
							{
								imagePath = image.Key.ToString();
							}
						}

						extraAttribForOutAction = new Dictionary<string, object>();

						if (this.AlternateText != null)
						{
							extraAttribForOutAction.Add("alt", this.AlternateText);
						}

						webFormStr.Append(WebForm.Image((string)this.GetControlNameFromId("ActionControl"), controlName, imagePath,
							(EventType == EventTypeEnum.Click) ? (string)this.GetEventNameFromId("Event") : "Enter", this.Tooltip, extraAttribForOutAction));
						break;
					case ActionTypeEnum.Button:
						controlName = Theme.ToString();

						extraAttribForOutAction = new Dictionary<string, Object>();
						// Buttons carry the tooltip as a title attribute, whereas the image call
						// above passes it as a direct argument.
						extraAttribForOutAction.Add("title", this.Tooltip);

						webFormStr.Append(WebForm.Button((string)this.GetControlNameFromId("ActionControl"), controlName,
												this.Caption, ((EventType == EventTypeEnum.Click) ? (string)this.GetEventNameFromId("Event") : "Enter"), extraAttribForOutAction));
						break;
					case ActionTypeEnum.Text:
						// Only this branch checks for a null Theme; a null value here yields an
						// empty class name.
						controlName = (Theme != null) ? Theme.ToString() : String.Empty;

						extraAttribForOutAction = new Dictionary<string, object>();
						extraAttribForOutAction.Add("eventGX", (EventType == EventTypeEnum.Click) ? (string)this.GetEventNameFromId("Event") : "Enter");
						extraAttribForOutAction.Add("ReadOnly", true);
						extraAttribForOutAction.Add("title", this.Tooltip);

						webFormStr.Append(WebForm.Variable((string)this.GetVariableNameFromId("Action"), controlName, null, extraAttribForOutAction));
						break;
				}
			}

			return webFormStr.ToString();
		}

		#region Legacy
		/// <summary>
		/// Grid-column generator used for the abstract web form. Unlike GetWebForm, the Text branch
		/// also emits column visibility, and both branches add the responsive column classes
		/// derived from MoveToOverflowMenu and the four ShowIn flags.
		/// </summary>
		private String GenerateActionInGrid()
		{
			StringBuilder webFormStr = new StringBuilder();

			Dictionary<string, Object> extraAttrib = new Dictionary<string, Object>();
			String controlName;

			switch (Type)
			{
				case ActionTypeEnum.Text:
					extraAttrib["eventGX"] = ((EventType == EventTypeEnum.Click) ? (String)this.GetEventNameFromId("Event") : "Enter");
					extraAttrib["ColReadOnly"] = true;
					extraAttrib["ReturnOnClick"] = ReturnOnClick;
					extraAttrib["ColVisible"] = Visible;
					// The responsive classes are joined with single spaces into one ColumnClass
					// value.
					extraAttrib["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(((KBObjectPart)this.FormDesignerPart).Model, MoveToOverflowMenu, ShowInExtraSmall,
						ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

					// The Text theme is passed through UniqueWordList.AddUniqueWord together with
					// K2BT_TextAction before being used as the control class.
					controlName = UniqueWordList.AddUniqueWord((Theme != null) ? Theme.ToString() : String.Empty, "K2BT_TextAction");

					webFormStr.Append(WebLayoutHelper.SimpleGridVariable((string)this.GetVariableNameFromId("Action"), controlName, "",
												   null, extraAttrib));
					break;
				case ActionTypeEnum.Image:

					if (ImageColumnWidth > 0)
					{
						extraAttrib["ColAutoResize"] = false;
						extraAttrib["ColWidth"] = ImageColumnWidth;
					}

					extraAttrib["eventGX"] = ((EventType == EventTypeEnum.Click) ? (String)this.GetEventNameFromId("Event") : "Enter");
					extraAttrib["ReturnOnClick"] = ReturnOnClick;
					extraAttrib["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(((KBObjectPart)this.FormDesignerPart).Model, MoveToOverflowMenu, ShowInExtraSmall,
						ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

					if (AlternateText != null) extraAttrib.Add("alt", this.AlternateText);

					webFormStr.Append(WebLayoutHelper.SimpleGridVariable((string)this.GetVariableNameFromId("Action"), Theme.ToString(), "",
												   null, extraAttrib));
					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}

			return webFormStr.ToString();
		}

		/// <summary>
		/// Being static, it reads no node state; every input arrives as a parameter. Each type
		/// appends a responsive class, chosen from the four ShowIn flags, after baseTheme with a
		/// space between them. An unknown type returns null.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image,
			string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall,
			bool ShowInMedium, bool ShowInLarge)

        {			
            Dictionary<string, Object> extraAttrib;
			string themeClass;
			switch(actionType)
			{
                case ActionTypeEnum.Text:
					themeClass = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					extraAttrib = new Dictionary<string, object>();
					extraAttrib.Add("eventGX", eventName);
					extraAttrib.Add("ReadOnly", true);
					extraAttrib.Add("title", tooltip);
					// Text actions are rendered with no label.
					extraAttrib["labelPosition"] = "None";
					return WebLayoutHelper.Variable(variableName, themeClass, "", null, extraAttrib);
				case ActionTypeEnum.Image:
					themeClass = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					// A null image gives an empty image path.
					string imagePath = (image != null) ? image.Key.ToString() : String.Empty;
					extraAttrib = new Dictionary<string, object>();
					extraAttrib.Add("eventGX", eventName);
					extraAttrib.Add("title", tooltip);
					if (alternateText != null)
					{
						extraAttrib.Add("alt", alternateText);
					}
					return WebLayoutHelper.Image(controlName, themeClass, imagePath, extraAttrib);
                case ActionTypeEnum.Button:
					themeClass = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    extraAttrib = new Dictionary<string, Object>();
					extraAttrib.Add("title", tooltip);
					return WebLayoutHelper.Button(controlName, themeClass, caption,
										   eventName, extraAttrib);
				default:
					return null;
			}
		}

		/// <summary>
		/// Gathers the node's values for the static overload. Button and Image need a control name
		/// while Text needs a variable name, so whichever one is unused stays null.
		/// </summary>
		private String GenerateActionOutsideGrid()
		{			
			Jalnora.Genexus.Common.Objects.Image image = null;
			string baseThemeClass = null;
			string variableName = null;
			string nodeControlName = null;
			string eventName = null;
            switch (Type)
            {
				case ActionTypeEnum.Button:
					baseThemeClass = this.Theme.ToString();
					nodeControlName = (string)this.GetControlNameFromId("ActionControl");
					eventName = (EventType == EventTypeEnum.Click) ? (string)this.GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					if (this.Image != null)
					{
						image = this.Image.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Image;
					}
					// Like the Button and Text branches, the image branch here falls back to the
					// Enter event when the event type is not Click.
					eventName = (EventType == EventTypeEnum.Click) ? (string)this.GetEventNameFromId("Event") : "Enter";
					baseThemeClass = this.Theme.ToString();
					nodeControlName = (string)this.GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					baseThemeClass = UniqueWordList.AddUniqueWord((Theme != null) ? this.Theme.ToString() : String.Empty, "K2BT_TextAction");
					variableName = (string)this.GetVariableNameFromId("Action");
					eventName = (EventType == EventTypeEnum.Click) ? (string)this.GetEventNameFromId("Event") : "Enter";
					break;
            }

            return GenerateActionOutsideGrid(this.Type, baseThemeClass, image, nodeControlName, variableName, this.Caption, eventName, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }
        #endregion Legacy

        /// <summary>
        /// Combo children throw here, whereas GetWebForm returns an empty string for them.
        /// Grid-column actions go to GenerateActionInGrid, and all others go to
        /// GenerateActionOutsideGrid.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is ComboNode)
			{
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			if (Parent is GridColumnsNode)
			{
				return this.GenerateActionInGrid();
			}
			else
			{
				return this.GenerateActionOutsideGrid();
			}
		}

		/// <summary>
		/// Writes one generated assignment of the column header class for the action's variable. On
		/// forms that are not single-step the class list stays empty, so the right-hand side of the
		/// assignment is empty.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			List<string> responsiveClasses = new List<string>();
			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.SingleStep)
			{
				responsiveClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(((KBObjectPart)this.FormDesignerPart).Model, MoveToOverflowMenu, ShowInExtraSmall,
					ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// Each class is prefixed with ThemeClass: and the pieces are concatenated with a
			// quoted space. For example, classes A and B give ThemeClass:A + !" " + ThemeClass:B.
			String columnControlHeaderClassValue = String.Join(" + !\" \" + ", (from s in responsiveClasses
																			 select "ThemeClass:" + s).ToArray());
			String varControlName = "&" + this.GetVariableNameFromId("Action");
			sb.AppendLine(varControlName + ".ColumnHeaderClass = " + columnControlHeaderClassValue);
		}

		/// <summary>
		/// Follows the same pattern as the header, but for the cell. The responsive classes, on
		/// single-step forms only, are followed by rowClass when it is not empty. For example, on
		/// other forms rowClass "Odd" alone yields ColumnClass = ThemeClass:Odd.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, String rowClass)
		{
			List<String> classAttributes = new List<String>();

			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.SingleStep)
			{
				classAttributes = WebLayoutHelper.GetResponsiveColumnClassesForAction(
					((KBObjectPart)this.FormDesignerPart).Model, MoveToOverflowMenu, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			if (!String.IsNullOrEmpty(rowClass))
			{
				classAttributes.Add(rowClass);
			}
			
			String columnControlClassValue = String.Join(" + !\" \" + ", (from s in classAttributes
																		   select "ThemeClass:" + s).ToArray());
			String varControlName = "&" + this.GetVariableNameFromId("Action");

			sb.AppendLine(varControlName + ".ColumnClass = " + columnControlClassValue);
		}

		/// <summary>
		/// Returns a generated-code condition that tests whether the action is visible. Button and
		/// Image test their control, while Text tests its &amp; variable. Any other type throws
		/// NotImplementedException.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum actionType = Type;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return this.GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
				default:
					throw new NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

		/// <summary>
		/// The order of checks matters. A non-empty condition or enabled security always makes
		/// visibility conditional, even for actions that work on row selection. Only after those
		/// checks does an effective row selection of Yes force false. Otherwise the
		/// ShowActionOnlyIfAvailable setting decides.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			ConditionType condition = Condition;
			if (condition != null && !String.IsNullOrEmpty(condition.Data))
				return true;
			if (HasSecurityEnabled)
				return true;
			if (EffectiveRowSelection() == ActionEffectiveRowSelection_Enum.Yes)
				return false;
			return this.ShowActionOnlyIfAvailable;
		}
		#endregion
		#endregion



		#region Internal Properties

		/// <summary>
		/// Image actions are referenced by variable inside grid columns and by control elsewhere,
		/// matching how they are rendered. Text always uses its &amp; variable, and unknown types
		/// throw.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				switch (Type)
				{
					case ActionTypeEnum.Button:
						return (string)this.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return String.Format("&{0}", this.GetVariableNameFromId("Action"));
					case ActionTypeEnum.Image:
						if (this.Parent is GridColumnsNode)
						{
							return String.Format("&{0}", this.GetVariableNameFromId("Action"));
						}
						return (string)this.GetControlNameFromId("ActionControl");

					default:
						throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
				}
			}
		}

		internal override string VariableInternalId
		{
			get { return "Action"; }
		}

		public override bool IsComboAction
		{
			get { return this.Parent is ComboNode; }
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Finds the grid that a row-level action belongs to: an action directly in grid columns, a
		/// combo action in grid columns, or an action inside a FreeStyleSection ancestor. Returns
		/// null when none of these applies.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();
				else if (Parent is ComboNode && Parent.Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();
				// The ancestor query looks for an enclosing FreeStyleSection; the grid is then
				// sought from that section rather than from the action itself.
				FreeStyleSectionNode section = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (section == null)
					return null;
				return section.GetParent<BaseGridNode>();
			}
		}

        /// <summary>
        /// Resolves the ContainerTable control declared by the ControlDef attribute on this class.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return (string)this.GetControlNameFromId("ContainerTable");
        }

		public override int GetHelpPageId()
		{
			return 19952;
		}
		#endregion
	}
}
