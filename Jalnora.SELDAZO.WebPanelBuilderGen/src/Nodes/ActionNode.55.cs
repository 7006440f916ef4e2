/*
 * Describes one action in a web panel designer tree. It exposes the action's editable properties
 * and turns them into web form markup and generated code. Property defaults, visibility and
 * validity all depend on the node's parent: a grid's columns, an actions group, a combo or an
 * attributes group. They also depend on whether the root form uses the responsive generator.
 * GetWebForm and GetAbstractWebForm both branch first on the parent and then on Type, so a
 * grid-column action becomes a grid variable and other actions become a button, read-only variable
 * or image. The responsive ShowIn* flags feed CSS classes and the column-class code lines that the
 * grid generation appends.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Collections.Generic;

using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using K2BUtils;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using CommonHelper = Jalnora.SELDAZO.Common.CommonHelper;

using Messages = LanviRa.Resources.Messages;

using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using Exception = Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using DependencyLevel = Artech.Architecture.Common.Services.DependencyLevel;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common;
using System.ComponentModel;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control id "ContainerTable" declared here is the same id GetTableContainerControlName
	/// resolves, so renaming one requires renaming the other.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons),
		InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.CanBeInvisible, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction
	{
		#region Constructor
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }
		#endregion

		#region Properties
		/// <summary>
		/// The default comes from GetDefaultValue: Text inside grid columns, otherwise the actions
		/// group's default or Button.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(ResolverMethods.OnParentChange), BaseDesignerNodeValidResolver(ResolverMethods.OnParentChange),
			BaseDesignerNodeVisibleResolver(ResolverMethods.OnParentChange)]
		public override ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>(K2BStringResources.PropertyName_Type); }
			set { SetPropertyValue(K2BStringResources.PropertyName_Type, value); }
		}

		/// <summary>
		/// Shown only when the parent is an attributes group; see IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver(ResolverMethods.OnParentChange)]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>(K2BStringResources.PropertyName_NoSkip); }
			set { SetPropertyValue(K2BStringResources.PropertyName_NoSkip, value); }
		}

		/// <summary>
		/// The Theme default is derived from Type through GetThemeDefaultValue, so changing Type
		/// changes which class is offered by default.
		/// </summary>
		[NodePropertyDefinition, Category(K2BStringResources.PropertyCategory_Appearance/*"Appearance"*/),
			BaseDesignerNodeDefaultValueResolver(K2BStringResources.PropertyName_Type), BaseDesignerNodeValidResolver(K2BStringResources.PropertyName_Type),
			BaseDesignerNodeVisibleResolver(ResolverMethods.OnParentChange), Description("Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, K2BStringResources.PropertyName_Theme); }
			set { SetPropertyValue(K2BStringResources.PropertyName_Theme, value); }
		}

		/// <summary>
		/// A width of 0 leaves the grid column auto-resizing, because the generators set
		/// ColAutoResize and ColWidth only when the value is greater than 0. The default is read
		/// from the designer settings.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null),
			BaseDesignerNodeVisibleResolver(K2BStringResources.PropertyName_Type)]
		public uint ImageColumnWidth
		{
			get { return GetPropertyValue<uint>(K2BStringResources.PropertyName_ImageColumnWidth); }
			set { SetPropertyValue(K2BStringResources.PropertyName_ImageColumnWidth, value); }
		}

		/// <summary>
		/// Shown only for actions in an actions group that is not inside a grid; Position covers
		/// the grid case.
		/// </summary>
		[NodePropertyDefinition, Category(K2BStringResources.PropertyCategory_Layout), BaseDesignerNodeVisibleResolver(ResolverMethods.OnParentChange),
		DefaultValue(Region_Enum.Left), Description("Position")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>(K2BStringResources.PropertyName_Region); }
			set { SetPropertyValue(K2BStringResources.PropertyName_Region, value); }
		}

		/// <summary>
		/// The offered values come from GetValues, which lists the regions of the form's layout
		/// object.
		/// </summary>
		[NodePropertyDefinition, Category(K2BStringResources.PropertyCategory_Layout), DefaultValue("Grid-Associated (Left)"),
			BaseDesignerNodeVisibleResolver(ResolverMethods.OnParentChange), BaseDesignerNodeValuesResolver]
		public string Position
		{
			get { return GetPropertyValue<string>(K2BStringResources.PropertyName_Position); }
			set { SetPropertyValue(K2BStringResources.PropertyName_Position, value); }
		}

		/// <summary>
		/// Copied into the grid variable properties for Text and Image actions placed in grid
		/// columns.
		/// </summary>
		[NodePropertyDefinition, Category(K2BStringResources.PropertyCategory_Prompt), BaseDesignerNodeVisibleResolver(ResolverMethods.OnParentChange)]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>(K2BStringResources.PropertyName_ReturnOnClick); }
			set { SetPropertyValue(K2BStringResources.PropertyName_ReturnOnClick, value); }
		}

		/// <summary>
		/// ShowInExtraSmall defaults to ShowInSmall, which defaults to ShowInMedium, which defaults
		/// to ShowInLarge (default true). For example, setting only ShowInLarge to false makes all
		/// four false unless a smaller size is set explicitly.
		/// </summary>
		[NodePropertyDefinition, Category(K2BStringResources.PropertyCategory_ResponsiveDesign),
			BaseDesignerNodeVisibleResolver(ResolverMethods.OnParentChange), BaseDesignerNodeDefaultValueResolver(K2BStringResources.PropertyName_ShowInSmall)]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>(K2BStringResources.PropertyName_ShowInExtraSmall); }
			set { SetPropertyValue(K2BStringResources.PropertyName_ShowInExtraSmall, value); }
		}

		[NodePropertyDefinition, Category(K2BStringResources.PropertyCategory_ResponsiveDesign),
			BaseDesignerNodeVisibleResolver(ResolverMethods.OnParentChange), BaseDesignerNodeDefaultValueResolver(K2BStringResources.PropertyName_ShowInMedium)]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>(K2BStringResources.PropertyName_ShowInSmall); }
			set { SetPropertyValue(K2BStringResources.PropertyName_ShowInSmall, value); }
		}

		[NodePropertyDefinition, Category(K2BStringResources.PropertyCategory_ResponsiveDesign),
			BaseDesignerNodeVisibleResolver(ResolverMethods.OnParentChange), BaseDesignerNodeDefaultValueResolver(K2BStringResources.PropertyName_ShowInLarge)]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>(K2BStringResources.PropertyName_ShowInMedium); }
			set { SetPropertyValue(K2BStringResources.PropertyName_ShowInMedium, value); }
		}

		[NodePropertyDefinition, DefaultValue(true),
			BaseDesignerNodeVisibleResolver(ResolverMethods.OnParentChange),
			Category(K2BStringResources.PropertyCategory_ResponsiveDesign)]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>(K2BStringResources.PropertyName_ShowInLarge); }
			set { SetPropertyValue(K2BStringResources.PropertyName_ShowInLarge, value); }
		}

		/// <summary>
		/// Its default is the designer-wide ShowActionsOnlyIfAvailable setting.
		/// HasConditionalVisibility uses it as the final answer when no condition or security
		/// applies.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), Category(K2BStringResources.PropertyCategory_Grid),
			BaseDesignerNodeVisibleResolver(ResolverMethods.OnParentChange)]
		public bool ShowActionOnlyIfAvailable
		{
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}
		#endregion

		#region Overriden Methods
		/// <summary>
		/// Supplies the value list for Position. Any other property gets an empty list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case K2BStringResources.PropertyName_Position:
					LayoutObject layoutObject = null;
					// The responsive generator and the other generator each keep their own layout
					// object, so the regions are read from whichever one the root form actually
					// uses.
					WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
					if (webForm.WebFormGenerator == WebFormGenerators_Enum.Responsive)
						layoutObject = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					else
						layoutObject = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, this.FormDesignerPart.Model);
					// Each region string is used as both the value and the display text of the
					// item.
					return from s in layoutObject.AvailableActionsRegions select new ValuesItem(s, s);
			}

			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Returns true when this node supplies a default for the property. Unknown properties go
		/// to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Tooltip":
					// For image actions the tooltip defaults to the internal name split at
					// lowercase-to-uppercase boundaries, so "DeleteCustomer" becomes "Delete
					// Customer". Other types get an empty tooltip.
					if (properties.GetPropertyValue<ActionTypeEnum>(K2BStringResources.PropertyName_Type) == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				case K2BStringResources.PropertyName_Type:
					value = null;
					// A grid column never defaults to Button, because IsValid rejects Button there
					// and the grid generators throw for it.
					if (this.Parent is GridColumnsNode)
						value = ActionTypeEnum.Text;
					else
					{
						if (this.Parent is ActionsNode)
							value = (this.Parent as ActionsNode).GetDefaultActionType();
						// Used when the parent is not an actions group or the group yields no
						// default type.
						if (value == null)
							value = ActionTypeEnum.Button;
					}
					return true;
				case K2BStringResources.PropertyName_Theme:
					value = GetThemeDefaultValue();
					// Reports no default when GetThemeDefaultValue finds no class, for example
					// when Type matches none of the three cases.
					return value != null;
				case K2BStringResources.PropertyName_ShowInSmall:
					value = properties.GetPropertyValue<bool>(K2BStringResources.PropertyName_ShowInMedium);
					return true;
				case K2BStringResources.PropertyName_ShowInMedium:
					value = properties.GetPropertyValue<bool>(K2BStringResources.PropertyName_ShowInLarge);
					return true;
				case "ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				case K2BStringResources.PropertyName_ImageColumnWidth:
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
				case K2BStringResources.PropertyName_ShowInExtraSmall:
					value = properties.GetPropertyValue<bool>(K2BStringResources.PropertyName_ShowInSmall);
					return true;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}

		}

		/// <summary>
		/// First asks a parent actions group for the class its layout defines for the current Type.
		/// If that yields nothing, it falls back to a fixed class name per type. The button
		/// fallback differs between the responsive generator and the other generator.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object value = null;
			if (this.Parent is ActionsNode)
			{
				ActionsNode actionsNode = this.Parent as ActionsNode;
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
			// Reached both when the parent is not an actions group and when the group returned
			// null.
			if (value == null)
			{
				switch (Type)
				{
					case ActionTypeEnum.Button:
						if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
							value = new ClassType(this.Model, "Button_Standard");
						else
							value = new ClassType(this.Model, "LanviRaButton_MainAction");
						break;
					case ActionTypeEnum.Image:
						value = new ClassType(this.Model, "Image_Action");
						break;
					case ActionTypeEnum.Text:
						value = new ClassType(this.Model, "Attribute");
						break;
				}
			}
			return value;
		}

		/// <summary>
		/// Decides which properties the editor shows, based on the parent chain and the form
		/// generator.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case K2BStringResources.PropertyName_Region:
					// Region applies to actions groups outside grids, and Position to actions
					// groups inside grids, so at most one of the two is visible.
					return (this.Parent is ActionsNode) && !(this.Parent.Parent is BaseGridNode);
				case "ShowActionOnlyIfAvailable":
					// The second case covers a combo nested in a grid's actions group, two levels
					// below the grid.
					return ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode)) ||
						((this.Parent is ComboNode) && (this.Parent.Parent is ActionsNode) && (this.Parent.Parent.Parent is BaseGridNode));
				case K2BStringResources.PropertyName_ShowInExtraSmall:
				case K2BStringResources.PropertyName_ShowInSmall:
				case K2BStringResources.PropertyName_ShowInMedium:
				case K2BStringResources.PropertyName_ShowInLarge:
					// The responsive size flags only make sense when the root form uses the
					// responsive generator.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				case K2BStringResources.PropertyName_ImageColumnWidth:
					return (propertyBag.GetPropertyValue<ActionTypeEnum>(K2BStringResources.PropertyName_Type) == ActionTypeEnum.Image) &&
						(this.Parent is GridColumnsNode);
				case K2BStringResources.PropertyName_Position:
					return (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);
				case K2BStringResources.PropertyName_NoSkip:
					return this.Parent is AttributesNode;
				case K2BStringResources.PropertyName_ReturnOnClick:
				case K2BStringResources.PropertyName_Type:
				case K2BStringResources.PropertyName_Theme:
					// Inside a combo, type, theme and return-on-click are hidden because the combo
					// action produces no markup of its own; see GetWebForm.
					return !(this.Parent is ComboNode);
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		/// <summary>
		/// Only Type and Theme get their own checks; Theme accepts any value.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case K2BStringResources.PropertyName_Type:
					// Button is refused in grid columns, which keeps the designer from reaching
					// the exceptions thrown in GetWebForm and GenerateActionInGrid.
					if (((ActionTypeEnum)value == ActionTypeEnum.Button) &&
						(this.Parent is GridColumnsNode))
						return false;
					return true;
				case K2BStringResources.PropertyName_Theme:
					return true;
			}
			return base.IsValid(propertyName, propertyBag, value);
		}
		#endregion

		#region Internal Properties
		public override string InternalCaption
		{
			get
			{
				// An empty or null internal name falls back to the base caption.
				if (!String.IsNullOrEmpty(InternalName))
					return InternalName;
				else
					return base.InternalCaption;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Non-abstract markup generation. A combo child yields an empty string, a grid-column
		/// action yields a grid variable, and any other action yields a control chosen by Type.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			ActionTypeEnum type;
			string themeClassValue;
			Jalnora.Architecture.Common.Objects.KBObjectReference image = null;
			Jalnora.Genexus.Common.Objects.Image imageObject;
			string src;
			StringBuilder webForm = new StringBuilder();
			Dictionary<string, object> variableProperties;
			Dictionary<string, object> controlProperties;

			if (this.Parent is ComboNode)
				return webForm.ToString();

			if (this.Parent is GridColumnsNode)
			{
				variableProperties = new Dictionary<string, object>();
				type = Type;
				switch (type)
				{
					case ActionTypeEnum.Text:
						// Delete actions are wired to this node's own event name, and every other
						// event type posts to "Enter". The same rule recurs in each generator
						// below.
						variableProperties["eventGX"] = this.EventType.Equals(EventType_Enum.Delete) ? GetEventNameFromId("Event") : "Enter";
						variableProperties["ColReadOnly"] = true;
						variableProperties["ReturnOnClick"] = ReturnOnClick;
						webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, variableProperties));
						break;
					case ActionTypeEnum.Image:
						if (ImageColumnWidth > 0)
						{
							variableProperties["ColAutoResize"] = false;
							variableProperties["ColWidth"] = ImageColumnWidth;
						}
						variableProperties["eventGX"] = this.EventType.Equals(EventType_Enum.Delete) ? GetEventNameFromId("Event") : "Enter";
						variableProperties["ReturnOnClick"] = ReturnOnClick;
						if (AlternateText != null)
							variableProperties.Add("alt", AlternateText);
						webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, variableProperties));
						break;
					case ActionTypeEnum.Button:
						// A grid-column action of type Button is rejected outright, matching
						// IsValid.
						throw new Exception.WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				}
				return webForm.ToString();
			}

			type = Type;
			switch (type)
			{
				case ActionTypeEnum.Button:
					themeClassValue = Theme.ToString();
					controlProperties = new Dictionary<string, object>();
					controlProperties.Add("title", Tooltip);
					webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("ActionControl"), themeClassValue, Caption,
																				this.EventType.Equals(EventType_Enum.Delete) ? GetEventNameFromId("Event") : "Enter",
																				controlProperties));
					break;
				case ActionTypeEnum.Text:
					// Only the Text branch checks for a null Theme and uses an empty class in that
					// case.
					if (this.Theme != null)
						themeClassValue = Theme.ToString();
					else
						themeClassValue = String.Empty;
					controlProperties = new Dictionary<string, object>();
					controlProperties.Add("eventGX", this.EventType.Equals(EventType_Enum.Delete) ? GetEventNameFromId("Event") : "Enter");
					controlProperties.Add("ReadOnly", true);
					controlProperties.Add("title", Tooltip);
					webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Action"), themeClassValue, null, controlProperties));
					break;
				case ActionTypeEnum.Image:
					themeClassValue = Theme.ToString();
					image = Image;
					imageObject = null;
					src = string.Empty;
					// An unset image, or a reference that does not resolve to an image object in
					// the model, leaves src empty rather than failing.
					if (image != null)
					{
						imageObject = image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
						if (imageObject != null)
							src = imageObject.Key.ToString();
					}
					controlProperties = new Dictionary<string, object>();
					if (AlternateText != null)
						controlProperties.Add("alt", AlternateText);
					webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), themeClassValue, src,
																				this.EventType.Equals(EventType_Enum.Delete) ? GetEventNameFromId("Event") : "Enter",
																				Tooltip, controlProperties));
					break;
			}
			return webForm.ToString();
		}

		/// <summary>
		/// Abstract-layout counterpart for grid columns. Besides the event wiring, it adds a
		/// ColumnClass built from the responsive classes for the four size flags, joined with
		/// spaces.
		/// </summary>
		private string GenerateActionInGrid()
		{
			ActionTypeEnum type;
			StringBuilder webForm = new StringBuilder();
			Dictionary<string, object> controlProperties = new Dictionary<string, object>();

			type = Type;
			switch (type)
			{
				case ActionTypeEnum.Button:
					throw new Exception.WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				case ActionTypeEnum.Text:
					controlProperties["eventGX"] = this.EventType.Equals(EventType_Enum.Delete) ? GetEventNameFromId("Event") : "Enter";
					controlProperties["ColReadOnly"] = true;
					controlProperties["ReturnOnClick"] = ReturnOnClick;
					// Only the Text branch carries the node's Visible flag into the column.
					controlProperties["ColVisible"] = Visible;
					controlProperties["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), "", null, controlProperties));
					break;
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						controlProperties["ColAutoResize"] = false;
						controlProperties["ColWidth"] = ImageColumnWidth;
					}
					controlProperties["eventGX"] = this.EventType.Equals(EventType_Enum.Delete) ? GetEventNameFromId("Event") : "Enter";
					controlProperties["ReturnOnClick"] = ReturnOnClick;
					controlProperties["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					if (AlternateText != null)
						controlProperties.Add("alt", AlternateText);
					webForm.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), "", null, controlProperties));
					break;
			}
			return webForm.ToString();
		}

		/// <summary>
		/// Abstract-layout counterpart for controls outside grids. Each type appends its own
		/// responsive class helper to the theme class, separated by a space.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			ActionTypeEnum type;
			string themeClassValue;
			string src = "";
			Dictionary<string, object> variableProperties;
			Dictionary<string, object> controlProperties;
			type = Type;
			switch (type)
			{
				case ActionTypeEnum.Button:
					themeClassValue = Theme.ToString();
					themeClassValue += " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					controlProperties = new Dictionary<string, object>();
					controlProperties.Add("title", Tooltip);
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("ActionControl"), themeClassValue, Caption, this.EventType.Equals(EventType_Enum.Delete) ? GetEventNameFromId("Event") : "Enter",
																			controlProperties);
				case ActionTypeEnum.Text:
					if (this.Theme != null)
						themeClassValue = Theme.ToString();
					else
						themeClassValue = String.Empty;
					themeClassValue += " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					variableProperties = new Dictionary<string, object>();
					variableProperties.Add("eventGX", this.EventType.Equals(EventType_Enum.Delete) ? GetEventNameFromId("Event") : "Enter");
					variableProperties.Add("ReadOnly", true);
					variableProperties.Add("title", Tooltip);
					// The read-only variable is rendered without a label.
					variableProperties["labelPosition"] = "None";
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("Action"), themeClassValue, "", null, variableProperties);
				case ActionTypeEnum.Image:
					themeClassValue = Theme.ToString();
					themeClassValue += " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					Jalnora.Architecture.Common.Objects.KBObjectReference image = null;
					Jalnora.Genexus.Common.Objects.Image imageObject = null;
					image = Image;
					if (image != null)
					{
						imageObject = image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
						if (imageObject != null)
							src = imageObject.Key.ToString();
					}

					controlProperties = new Dictionary<string, object>();
					controlProperties.Add("eventGX", GetEventNameFromId("Event"));
					controlProperties.Add("title", Tooltip);
					if (AlternateText != null)
						controlProperties.Add("alt", AlternateText);
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), themeClassValue, src, controlProperties);
			}
			// Returned only when Type matches none of the three handled values.
			return null;
		}

		/// <summary>
		/// Routes abstract generation by parent. Unlike GetWebForm, a combo child throws here
		/// instead of returning an empty string.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is ComboNode)
				throw new Exception.WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			else if(this.Parent is GridColumnsNode)
				return GenerateActionInGrid();
			else
				return GenerateActionOutsideGrid();
		}

		/// <summary>
		/// Emits one generated code line assigning the column header class of the action's grid
		/// variable. Each class is prefixed with "ThemeClass:" and joined by a string-concatenation
		/// separator; for classes A and B the right side reads ThemeClass:A + !" " + ThemeClass:B.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			var parameterName = "&" + GetVariableNameFromId("Action");
			var colClasses = new List<string>();
			// The responsive column classes are added only under the responsive generator.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				colClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			var colClassesCode = String.Join(" + !\" \" + ", colClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(parameterName + ".ColumnHeaderClass = " + colClassesCode);
		}

		/// <summary>
		/// Same shape as AppendColumnHeaderInitialization but assigns ColumnClass. A non-empty
		/// rowClass is appended after the responsive classes, so it comes last in the generated
		/// expression.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			var parameterName = "&" + GetVariableNameFromId("Action");
			var colClasses = new List<string>();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				colClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			if (!String.IsNullOrEmpty(rowClass))
				colClasses.Add(rowClass);
			var colClassesCode = String.Join(" + !\" \" + ", colClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(parameterName + ".ColumnClass = " + colClassesCode);
		}

		/// <summary>
		/// Builds a generated-code condition testing whether the action is visible. Button and
		/// Image test the control name, and Text tests the "&amp;"-prefixed variable. Any other
		/// type throws.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum type = this.Type;

			switch (type)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return (this.GetControlNameFromId("ActionControl") + ".Visible = True");
				case ActionTypeEnum.Text:
					return ("&" + this.GetVariableNameFromId("Action") + ".Visible = True");
			}

			throw new NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}

		/// <summary>
		/// A non-empty condition or enabled security always makes visibility conditional. Otherwise
		/// multiple row selection turns it off, and in the remaining cases
		/// ShowActionOnlyIfAvailable decides.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			ConditionType condition = Condition;
			if ((condition != null && !String.IsNullOrEmpty(condition.Data)) || HasSecurityEnabled)
				return true;

			if (EffectiveRowSelection() == Grid.SelectionType.Multiple)
				return false;

			return ShowActionOnlyIfAvailable;
		}
		#endregion

		#region Generate Variables' and Controls' names

		/// <summary>
		/// Resolves the name generated code uses for this action. Button uses the control, Text
		/// uses the "&amp;" variable, and Image uses the variable in grid columns and the control
		/// elsewhere. Any other type throws.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				if (this.Type == ActionTypeEnum.Button)
					return this.GetControlNameFromId("ActionControl");
				else if (this.Type == ActionTypeEnum.Text)
					return String.Format("&{0}", this.GetVariableNameFromId("Action"));
				else if (this.Type == ActionTypeEnum.Image)
				{
					if (this.Parent is GridColumnsNode)
						return String.Format("&{0}", this.GetVariableNameFromId("Action"));
					else
						return this.GetControlNameFromId("ActionControl");
				}
				throw new Exception.WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}

		/// <summary>
		/// Must stay "Action", the id passed to GetVariableNameFromId throughout this class.
		/// </summary>
		internal override string VariableInternalId
		{
			get { return "Action"; }
		}
		#endregion

		public override bool IsComboAction
		{
			get { return this.Parent is ComboNode; }
		}


		/// <summary>
		/// Finds the grid that owns a row-level action. It checks first for a direct grid-column
		/// parent or a combo inside grid columns. Failing that, it looks for an enclosing
		/// free-style section and takes that section's grid, and returns null when there is
		/// neither.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if ((this.Parent is GridColumnsNode) || ((this.Parent is ComboNode) && (this.Parent.Parent is GridColumnsNode)))
					return this.GetParent<BaseGridNode>();
				FreeStyleSectionNode freeStyleNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleNode == null)
					return null;
				return freeStyleNode.GetParent<BaseGridNode>();
			}
		}

		#region ITableContainer Methods
		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("ContainerTable");
		}
		#endregion

		#region Help methods
		public override int GetHelpPageId()
		{
			return 19952;
		}
		#endregion
	}
}
