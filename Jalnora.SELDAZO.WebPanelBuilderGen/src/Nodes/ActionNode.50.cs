/*
 * Models one action (button, image or text link) that a web panel designer places in a form, and
 * turns it into generated form markup. Property values live in the node's property bag through
 * GetPropertyValue/SetPropertyValue, and the designer asks GetDefaultValue, IsVisibleProperty,
 * IsValid and GetValues about them; their resolver attributes name the property whose change
 * re-triggers each question. Output depends on the parent node. Under a ComboNode nothing
 * standalone is produced. Under GridColumnsNode the action becomes a grid variable column.
 * Anywhere else it becomes a standalone control. GetWebForm builds through WebForm helpers, while
 * GetAbstractWebForm builds through WebLayoutHelper and adds responsive CSS classes taken from the
 * four ShowIn flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using SELDAZO.WebPanelBuilderGen.UtilityClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeParts;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.Extensions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef registers a container table whose name template embeds InternalName;
	/// GetTableContainerControlName resolves the same "ContainerTable" id, so both must keep that
	/// id in step.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.VisiblePropertyAndCondition, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IWebFormAction, INodeGetValues
	{
		//required constructor for node definition
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent,formDesignerPart) {}

		#region Properties
		/// <summary>
		/// Default, validity and visibility are re-evaluated whenever the parent changes. The
		/// default comes from the "Type" case of GetDefaultValue, and IsValid rejects Button when
		/// the parent is GridColumnsNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type // This annotation has to go here.  If it is in the parent class, the designer will ignore overriden values.
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Shown only when the parent is an AttributesNode, per IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// The default is recomputed when Type changes, because GetThemeDefaultValue picks a
		/// different class per action type; IsValid accepts any value here.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver(nameof(Type))]
        [BaseDesignerNodeDefaultValueResolver(nameof(Type))]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// The default comes from designer settings. The property is shown only for Image actions
		/// placed directly in grid columns. Zero means no fixed width: the ColAutoResize/ColWidth
		/// attributes are emitted only when the value is above zero.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
        [BaseDesignerNodeVisibleResolver(nameof(Type))]
        public uint ImageColumnWidth
        {
			get { return GetPropertyValue<uint>("ImageColumnWidth");	}
			set { SetPropertyValue("ImageColumnWidth", value);	}
        }

		/// <summary>
		/// Visible only for actions in an ActionsNode that is not directly inside a grid, which is
		/// the complement of Position below.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		[Description("Position")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The allowed values come from GetValues, and the property is visible only for an
		/// ActionsNode that sits directly in a grid.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Grid-Associated (Left)")]
		[Category("Layout")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// For "Position", loads the layout object of the root web form, using the responsive
		/// layout when the responsive generator is active, and offers each available action region
		/// as both value and display text. Any other property name yields an empty list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layout = null;
				WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
				if (webForm.WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					layout = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					layout = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, FormDesignerPart.Model);
				}

				return layout.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}

			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Hidden when the parent is a ComboNode, and passed as an attribute on grid columns so the
		/// generator can act on click.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Prompt")]
        public bool ReturnOnClick
        {
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
        }

		/// <summary>
		/// The four ShowIn flags default in a chain: ExtraSmall takes Small's value, Small takes
		/// Medium's, Medium takes Large's, and Large defaults to true. For example, setting only
		/// Large to false makes the three untouched smaller sizes false too. All four are visible
		/// only with the responsive generator.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver(nameof(ShowInSmall))]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver(nameof(ShowInMedium))]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver(nameof(ShowInLarge))]
		public bool ShowInMedium // Not intuitive, but Small = 767px or less = <sm in Bootstrap, and Medium = 768px to 991px = sm in Bootstrap
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		/// <summary>
		/// The default comes from the ShowActionsOnlyIfAvailable designer setting; the value
		/// matters in HasConditionalVisibility only after the condition, security and row-selection
		/// checks fall through.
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

		#region Control generation code

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when no internal name has been set.
                return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

		/// <summary>
		/// Under a ComboNode an empty string is returned, since the combo renders its own entries.
		/// Under grid columns a grid variable is produced, and in every other case a standalone
		/// control is produced.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

			if (Parent is ComboNode)
				return sb.ToString();

			if (Parent is GridColumnsNode)
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				// Buttons cannot live in a grid column. The throw here matches IsValid, which
				// rejects Button under GridColumnsNode.
				ActionTypeEnum gridActionType = Type;
				switch (gridActionType)
				{
					case ActionTypeEnum.Text:
						// Uses the action's explicit event name when EventType is ExplicitEvent;
						// otherwise the control is wired to the "Enter" event. The same rule
						// recurs in every generator below.
						attributes["eventGX"] = EventType == ActionEventType.ExplicitEvent ? GetEventNameFromId("Event") : "Enter";
						attributes["ColReadOnly"] = true;
						attributes["ReturnOnClick"] = this.ReturnOnClick;
						sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, attributes));
						break;
					case ActionTypeEnum.Image:
						// A width of zero leaves the column auto-sizing. For example, 40 emits
						// ColAutoResize=false and ColWidth=40.
						if (ImageColumnWidth > 0)
						{
							attributes["ColAutoResize"] = false;
							attributes["ColWidth"] = ImageColumnWidth;
						}
						attributes["eventGX"] = EventType == ActionEventType.ExplicitEvent ? GetEventNameFromId("Event") : "Enter";
						attributes["ReturnOnClick"] = this.ReturnOnClick;
						// The alt attribute is added only when alternate text is set, so an
						// empty-but-non-null value still produces an empty attribute.
						if (AlternateText != null)
							attributes.Add("alt", AlternateText);
						sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, attributes));
						break;
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				}

				return sb.ToString();
			}

			ActionTypeEnum actionType = Type;

            string theme;

            Dictionary<string, object> inputAttributes;

			//As the action is not within a grid, we don't need to handle the Visible property
			switch (actionType)
			{
				case ActionTypeEnum.Text:
					theme = string.Empty;
					if (Theme != null)
						theme = Theme.ToString();
					inputAttributes = new Dictionary<string, object>();
					inputAttributes.Add("eventGX", EventType == ActionEventType.ExplicitEvent ? GetEventNameFromId("Event") : "Enter");
					inputAttributes.Add("ReadOnly", true);
					inputAttributes.Add("title", Tooltip);
					sb.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), theme, controlInfo: null, attributes: inputAttributes));
					break;
				case ActionTypeEnum.Button:
					theme = Theme.ToString();
					inputAttributes = new Dictionary<string, object>();
					inputAttributes.Add("title", Tooltip);
					sb.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), theme, this.Caption, EventType == ActionEventType.ExplicitEvent ? GetEventNameFromId("Event") : "Enter", inputAttributes));
					break;
				case ActionTypeEnum.Image:
					theme = Theme.ToString();
					// The image file name stays empty when no image is referenced or when the
					// reference does not resolve to an Image object in the model.
					KBObjectReference rimg = Image;
					Image f = null;
					string fname = string.Empty;
					if (rimg != null)
					{
						f = rimg.GetKBObject(FormDesignerPart.Model) as Image;
						if (f != null)
							fname = f.Key.ToString();
					}
					Dictionary<string, object> actionAttributes = new Dictionary<string, object>();
					if (AlternateText != null)
						actionAttributes.Add("alt", AlternateText);
					sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), theme, fname, EventType == ActionEventType.ExplicitEvent ? GetEventNameFromId("Event") : "Enter", this.Tooltip, actionAttributes));
					break;
            }

            return sb.ToString();
        }

		/// <summary>
		/// Generate string to add to GXUI string block defining UI collection
		/// </summary>
		/// <returns>Generated string for action</returns>
		private string GenerateActionInGrid()
		{
			// Unlike the grid branch of GetWebForm, each column here also receives a ColumnClass
			// built from the responsive ShowIn flags, and Text columns also carry ColVisible.
			Dictionary<string, object> attributes;
			
			StringBuilder sb = new StringBuilder();
			attributes = new Dictionary<string, object>();
			
			switch (Type)
			{
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						attributes["ColAutoResize"] = false;
						attributes["ColWidth"] = ImageColumnWidth;
					}
					attributes["eventGX"] = EventType == ActionEventType.ExplicitEvent ? GetEventNameFromId("Event") : "Enter";
					attributes["ReturnOnClick"] = ReturnOnClick;
					// Responsive classes are joined with single spaces into one class string; for
					// example, two classes "a" and "b" give "a b".
					attributes["ColumnClass"] = string.Join(" ",
						WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					if (AlternateText != null)
						attributes.Add("alt", AlternateText);
					sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "",
						attributes: attributes));
					break;
				case ActionTypeEnum.Text:
					attributes["eventGX"] = EventType == ActionEventType.ExplicitEvent ? GetEventNameFromId("Event") : "Enter";
					attributes["ColReadOnly"] = true;
					attributes["ReturnOnClick"] = ReturnOnClick;
					attributes["ColVisible"] = Visible;
					attributes["ColumnClass"] = string.Join(" ",
						WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "",
						attributes: attributes));
					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Generate string of this node to be used out of grid  (GXUIGEN variables)
		/// </summary>
		/// <returns>Generated string</returns>
		private string GenerateActionOutsideGrid()
		{
			string theme;
			Dictionary<string, object> attributes;
			
			switch (Type)
			{
				case ActionTypeEnum.Button:
					theme = Theme.ToString();
					theme = theme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					attributes = new Dictionary<string, object>();
					attributes.Add("title", Tooltip);
					return WebLayoutHelper.Button(this.GetControlNameFromId("ActionControl"), theme, this.Caption,
						EventType == ActionEventType.ExplicitEvent ? GetEventNameFromId("Event") : "Enter", attributes: attributes);
				case ActionTypeEnum.Image:
					theme = Theme.ToString();
					theme = theme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					KBObjectReference rimg = Image;
					Image f = null;
					string fname = string.Empty;
					if (rimg != null)
					{
						f = rimg.GetKBObject(FormDesignerPart.Model) as Image;
						if (f != null)
							fname = f.Key.ToString();
					}
					var actionAttributes = new Dictionary<string, object>();
					actionAttributes.Add("eventGX", EventType == ActionEventType.ExplicitEvent ? GetEventNameFromId("Event") : "Enter");
					actionAttributes.Add("title", Tooltip);
					if (AlternateText != null)
						actionAttributes.Add("alt", AlternateText);
					return WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), theme, fname, actionAttributes);
				case ActionTypeEnum.Text:
					theme = string.Empty;
					if (Theme != null)
						theme = Theme.ToString();
					// With a null Theme the result starts with a space followed by the responsive
					// class.
					theme = theme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					attributes = new Dictionary<string, object>();
					attributes.Add("eventGX", EventType == ActionEventType.ExplicitEvent ? GetEventNameFromId("Event") : "Enter");
					attributes.Add("ReadOnly", true);
					attributes.Add("title", Tooltip);
					// The read-only variable acts as a link, so no label is rendered beside it.
					attributes["labelPosition"] = "None";
					return WebLayoutHelper.Variable(this.GetVariableNameFromId("Action"), theme, "", attributes: attributes);
			}

			return null;
		}

		/// <summary>
		/// Generate action as text 
		/// </summary>
		/// <param name="webFormPart">Reference to the form model to generate controls</param>
		/// <returns>Generated web form</returns>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Unlike GetWebForm, which returns an empty string for combo children, this path
			// refuses to generate them and throws.
			if (Parent is ComboNode)
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);

			if (Parent is GridColumnsNode) //Is action in grid
			{
				return GenerateActionInGrid();
			}
			
			return GenerateActionOutsideGrid();
		}


		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			// Emits one line of generated code that sets the column header class of the action's
			// grid variable.
			string varName = "&" + GetVariableNameFromId("Action");
			List<string> classes = new List<string>();
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			// Each class becomes a ThemeClass term, and terms are joined by concatenating a
			// literal space between them. For example, classes a and b produce ThemeClass:a + !" "
			// + ThemeClass:b.
			string columnHeaderClass = string.Join(" + !\" \" + ", classes.Select(s => $"ThemeClass:{s}").ToArray());
			sb.AppendLine($"{varName}.ColumnHeaderClass = {columnHeaderClass}");
		}

		/// <summary>
		/// Builds the same class expression as the header version, but for cell classes: the row
		/// class, when non-empty, is appended after the responsive classes. Without the responsive
		/// generator it is the only term.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string varName = "&" + GetVariableNameFromId("Action");
			List<string> classes = new List<string>();
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			if (!string.IsNullOrEmpty(rowClass)) classes.Add(rowClass);
			string columnClass = string.Join(" + !\" \" + ", classes.Select(s => $"ThemeClass:{s}").ToArray());
			sb.AppendLine($"{varName}.ColumnClass = {columnClass}");
		}

		/// <summary>
		/// Check that the action is valid in parent element
		/// </summary>
		/// <param name="propertyName">Name of the property that is to be validated</param>
		/// <param name="propertyBag">Collection of properties and their values</param>
		/// <param name="value">Value of the property to be validated</param>
		/// <returns>True if the value is valid for the property and parent element</returns>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			if (propertyName == "Type")
			{
				ActionTypeEnum type = (ActionTypeEnum)value;
				if (type == ActionTypeEnum.Button)
				{
					if (Parent is GridColumnsNode)
						return false;
				}
				return true;
			}

            if(propertyName == "Theme")
            {
                return true;
            }

			return base.IsValid(propertyName, propertyBag, value);
		}

		/// <summary>
		/// Returns a generated-code condition that is true when the action's control is visible.
		/// Button and Image test the named control, while Text tests the &amp; variable. Any other
		/// Type throws.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			switch (Type)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return $"{this.GetControlNameFromId("ActionControl")}.Visible = True";

				case ActionTypeEnum.Text:
					return $"&{this.GetVariableNameFromId("Action")}.Visible = True";

				default:
					throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

		public bool HasConditionalVisibility()
		{
			// The checks run in order: a non-empty condition, then security, then row selection.
			// An action without row selection is unconditional, so ShowActionOnlyIfAvailable is
			// consulted only when rows can be selected.
			if (Condition != null && !string.IsNullOrEmpty(Condition.Data))
				return true;
			if (HasSecurityEnabled)
				return true;
			if (EffectiveRowSelection() == RowSelection.None)
				return false;

			return ShowActionOnlyIfAvailable;
		}

		internal override string ControlName
		{
			get
			{
				// Inside grid columns an Image is generated as a grid variable, so its name is the
				// & variable; outside a grid it is the standalone control.
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						return this.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return string.Format("&{0}", this.GetVariableNameFromId("Action"));
					case ActionTypeEnum.Image:
						if (Parent is GridColumnsNode)
							return string.Format("&{0}", this.GetVariableNameFromId("Action"));
						return this.GetControlNameFromId("ActionControl");
					default:
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
				}
			}
		}

		/// <summary>
		/// "Action" is the same id passed to GetVariableNameFromId throughout the generators above.
		/// </summary>
		internal override string VariableInternalId { get { return "Action"; } }

        public override bool IsComboAction { get { return Parent is ComboNode; } }

		/// <summary>
		/// Gets the parent grid if this action is within a grid.
		/// </summary>
		/// <value>The grid that is the parent of this one.</value>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (Parent is GridColumnsNode)
				{
					return this.GetParent<BaseGridNode>();
				}

				if (Parent is ComboNode && Parent.Parent is GridColumnsNode)
				{
					return this.GetParent<BaseGridNode>();
				}

				FreeStyleSectionNode fss = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (fss != null)
					return fss.GetParent<BaseGridNode>();

				return null;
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

		#endregion

		#region Defaults
		private object GetThemeDefaultValue()
		{
			// Layout-defined classes from a parent ActionsNode take priority. Fixed class names
			// per type are used only when the parent is not an ActionsNode or supplies nothing;
			// for Button the fixed name depends on whether the responsive generator is active.
			object defaultClassValue = null;
			if (Parent is ActionsNode)
			{
				ActionsNode actions = Parent as ActionsNode;
				ActionTypeEnum type = Type;
				switch (type)
				{
					case ActionTypeEnum.Button: defaultClassValue = actions.GetLayoutDefinedButtonClassValue(); break;
					case ActionTypeEnum.Image: defaultClassValue = actions.GetLayoutDefinedImageClassValue(); break;
					case ActionTypeEnum.Text: defaultClassValue = actions.GetLayoutDefinedTextClassValue(); break;
				}
			}

			if (defaultClassValue == null)
			{
				switch (Type)
				{
					case ActionTypeEnum.Button:
						if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
							defaultClassValue = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(FormDesignerPart.Model, "LanviRaButton_MainAction");
						else
							defaultClassValue = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(FormDesignerPart.Model, "Button_Standard");
						break;
					case ActionTypeEnum.Image:
						defaultClassValue = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(FormDesignerPart.Model, "Image_Action");
						break;
					case ActionTypeEnum.Text:
						defaultClassValue = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(FormDesignerPart.Model, "Attribute");
						break;
				}
			}
			return defaultClassValue;
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "Theme":
					value = GetThemeDefaultValue(); 
					// Returns false when no class could be determined, so the designer keeps no
					// default for Theme.
					return value != null;
				case "Tooltip":
					// Image tooltips default to the internal name split at lower-to-upper case
					// boundaries. For example, "DeleteItem" becomes "Delete Item", while
					// "ShowHTMLPage" becomes "Show HTMLPage" because only a lowercase letter
					// followed by an uppercase one is split.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				case "ShowActionOnlyIfAvailable":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				case "Type":
					// Grid columns force Text. Otherwise the parent ActionsNode's default type is
					// used, and Button is the fallback when that yields null or no ActionsNode is
					// present.
					value = null;
					if (Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
						return true;
					}
					if (Parent is ActionsNode)
						value = (Parent as ActionsNode).GetDefaultActionType();
					if (value == null)
						value = ActionTypeEnum.Button;
					return true;
				// These three cases implement the ShowIn default chain, reading the next larger
				// size from the same property bag.
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ImageColumnWidth":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "Type":
				case "Theme":
				case "ReturnOnClick":
					// Combo children hide Type, Theme and ReturnOnClick, since the combo itself
					// renders them.
					return !(Parent is ComboNode);
				case "Region":
					if (!(Parent is ActionsNode))
						return false;
					return !(Parent.Parent is BaseGridNode);
				case "ShowActionOnlyIfAvailable":
					// Visible for an ActionsNode directly in a grid, or for a combo inside such an
					// ActionsNode. These are the cases where row selection can make an action
					// unavailable.
					if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
						return true;
					if (Parent is ComboNode && Parent.Parent is ActionsNode)
						return Parent.Parent.Parent is BaseGridNode;
					return false;
				case "Position":
					if (!(Parent is ActionsNode))
						return false;
					return Parent.Parent is BaseGridNode;
				case "ImageColumnWidth":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return false;
					return Parent is GridColumnsNode;
				case "NoSkip":
					return Parent is AttributesNode;
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The responsive flags only affect generated classes under the responsive
					// generator, so they are hidden otherwise.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}
		#endregion
	}
}
