/*
 * Represents one action in a web panel designer and turns its settings into web form markup and
 * generated code fragments. Every property is read and written by name through the node's property
 * bag. The designer asks GetDefaultValue, IsVisibleProperty, IsValid and GetValues about each
 * property, and most answers depend on the parent node (grid columns, an actions container or a
 * combo) and on whether the root web form uses the responsive generator. GetWebForm and
 * GetAbstractWebForm first branch on the parent and then on Type, emitting either a named control
 * built from the id "ActionControl" or a "&"-prefixed variable built from the id "Action".
 * ControlName, GetVisibilityCheckCondition and the column-class helpers build names from those
 * same ids. A Button action inside grid columns is rejected both by IsValid and at generation
 * time.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;

	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.Helpers;
	using LanviRa.Resources;

	/// <summary>
	/// Create a Action in a WebPanel.
	/// </summary>
	[ControlDef("ContainerTable", ControlType_Enum.Div, ControlVisibilityType_Enum.Visible, "ActionContainerTable_{InternalName}", true)]
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
	{
		/// <summary>
		/// Create a Action in a WebPanel.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ActionNode(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Gets or sets the Action Type of this node.
		/// </summary>
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public override ActionTypeEnum Type
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The default comes from GetDefaultValue: Text under grid columns, otherwise the
				// actions container's choice, and Button when nothing else applies.
				return this.GetPropertyValue<ActionTypeEnum>("Type");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Type", value);
			}
		}

		/// <summary>
		/// In grid actions, indicates if the action will have or not its own column.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public override bool NoSkip
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Only shown when the parent is an AttributesNode, as decided in
				// IsVisibleProperty.
				return this.GetPropertyValue<bool>("NoSkip");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// Gets or sets the CSS class of the action.
		/// </summary>
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[Category("Appearance")]
		[Description("Class")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Unlike the other properties, this is read through BaseDesignerNode.GetClassType
				// rather than GetPropertyValue. Its default comes from GetThemeDefaultValue, so it
				// can depend on Type.
				return BaseDesignerNode.GetClassType(this, "Theme");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// Width of the grid column of an image action.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public uint ImageColumnWidth
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// A value of 0 leaves the grid column without ColAutoResize or ColWidth when
				// markup is generated. Any value above 0 fixes the column to that width. The
				// default is taken from the designer settings.
				return this.GetPropertyValue<uint>("ImageColumnWidth");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ImageColumnWidth", value);
			}
		}

		/// <summary>
		/// Gets or sets the Region in which the action is placed.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[Description("Position")]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Only visible for actions placed directly in an actions container that is not
				// inside a grid, which makes it the counterpart of Position.
				return this.GetPropertyValue<Region_Enum>("Region");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Gets or sets the subregion of the action. 
		/// </summary>
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Position
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The allowed values are the action regions of the current layout object, supplied
				// by GetValues. The property is only visible for actions in an actions container
				// inside a grid.
				return this.GetPropertyValue<string>("Position");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Position", value);
			}
		}

		/// <summary>
		/// Forwarded as the ReturnOnClick property of the grid column for Image and Text actions in
		/// grid columns, and hidden for actions inside a combo.
		/// </summary>
		[Category("Prompt")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool ReturnOnClick
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ReturnOnClick");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ReturnOnClick", value);
			}
		}

		/// <summary>
		/// Gets or sets whether the action is shown on extra small screens.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Defaults to ShowInSmall, which defaults to ShowInMedium, which defaults to
				// ShowInLarge. For example, if ShowInLarge is set to false and none of the others
				// was set, all four read false.
				return this.GetPropertyValue<bool>("ShowInExtraSmall");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		/// <summary>
		/// Gets or sets whether the action is shown on small screens.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInSmall
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ShowInSmall");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInSmall", value);
			}
		}

		/// <summary>
		/// Gets or sets whether the action is shown on medium screens.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ShowInMedium");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInMedium", value);
			}
		}


		/// <summary>
		/// Gets or sets whether the action is shown on large screens.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ShowInLarge
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("ShowInLarge");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowInLarge", value);
			}
		}

		/// <summary>
		/// Gets or sets whether the action is shown only when it is available.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public bool ShowActionOnlyIfAvailable
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The default comes from the designer setting ShowActionsOnlyIfAvailable.
				// HasConditionalVisibility only consults this flag when the action's effective row
				// selection is nonzero.
				return this.GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowActionOnlyIfAvailable", value);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			// Position is the only property with a list of allowed values. Every other name gets
			// an empty sequence.
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
				// The responsive generator reads its regions from the responsive layout object and
				// every other generator uses the standard one. Both go through LayoutObjectCache
				// keyed by the entity key and model.
				if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				// Each region string is used as both the value and the display text of its item.
				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Type":
					// Starts at null so that an ActionsNode returning null from
					// GetDefaultActionType, or any other parent, falls back to Button below.
					value = null;
					if (this.Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
						break;
					}
					if (this.Parent is ActionsNode)
					{
						value = (this.Parent as ActionsNode).GetDefaultActionType();
					}
					if (value == null)
					{
						value = ActionTypeEnum.Button;
					}
					break;
				case "Theme":
					value = GetThemeDefaultValue();
					// Unlike the other cases, returns false when no class could be determined, so
					// the caller knows there is no default.
					return value != null;
				case "Tooltip":
					// Reads Type from the supplied property bag, not from this node, so the
					// default follows the values being edited. Only Image actions get a generated
					// tooltip.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						value = string.Empty;
						break;
					}
					else
					{
						// Inserts a space wherever a lowercase letter is followed by an uppercase
						// one, so an InternalName of "ExportToPDF" becomes "Export To PDF".
						// Consecutive capitals stay together.
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						break;
					}
				case "ShowInSmall":
					// Together with the ShowInMedium and ShowInExtraSmall cases, this forms a
					// chain of defaults. Each smaller screen size inherits the next larger one's
					// value from the same property bag.
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					break;
				case "ImageColumnWidth":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					break;
				case "ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					break;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					break;
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					break;
				default:
					// Names not listed here, including Tooltip for non-image types when the base
					// is involved elsewhere, are handled by the base node.
					return base.GetDefaultValue(propertyName, properties, out value);
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private object GetThemeDefaultValue()
		{
			object value = null;
			// Classes defined by the layout, requested from the parent actions container for the
			// current Type, take priority over the fixed class names below.
			ActionsNode actionNode = this.Parent as ActionsNode;
			if (actionNode != null)
			{
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						value = actionNode.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						value = actionNode.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						value = actionNode.GetLayoutDefinedTextClassValue();
						break;
				}
			}
			// Reached when there is no actions container parent, or when the layout defines no
			// class for this type.
			if (value == null)
			{
				ActionTypeEnum actionType = this.Type;
				switch (actionType)
				{
					case ActionTypeEnum.Button:
						// Responsive and non-responsive forms use different button class names.
						// Image and Text use a single class for both.
						if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
						{
							value = new ClassType(this.FormDesignerPart.Model, "Button_Standard");
						}
						else
						{
							value = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "LanviRaButton_MainAction");
						}
						break;
					case ActionTypeEnum.Image:
						value = new ClassType(this.FormDesignerPart.Model, "Image_Action");
						break;
					case ActionTypeEnum.Text:
						value = new ClassType(this.FormDesignerPart.Model, "Attribute");
						break;
				}
			}
			// Stays null for a Type outside Button, Image and Text, and GetDefaultValue then
			// reports that there is no default.
			return value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Theme":
				case "Type":
				case "ReturnOnClick":
					// Actions inside a combo hide their own Theme, Type and ReturnOnClick.
					return !(this.Parent is ComboNode);

				case "Region":
					if (this.Parent is ActionsNode)
					{
						// Region and Position below are mutually exclusive. Region applies to an
						// actions container outside a grid, Position to one inside a grid, and
						// neither applies to any other parent.
						return !(this.Parent.Parent is BaseGridNode);
					}
					return false;

				case "Position":
					if (this.Parent is ActionsNode)
					{
						return this.Parent.Parent is BaseGridNode;
					}
					return false;

				case "NoSkip":
					return this.Parent is AttributesNode;

				case "ImageColumnWidth":
					// Type is read from the property bag, so the width shows up as soon as Image
					// is chosen during editing, and only for grid columns.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						return false;
					}
					return this.Parent is GridColumnsNode;

				case "ShowActionOnlyIfAvailable":
					// Visible for actions in a grid's actions container, and for combo entries one
					// level deeper (combo, then actions container, then grid).
					if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
					{
						return true;
					}
					if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode)
					{
						return this.Parent.Parent.Parent is BaseGridNode;
					}
					return false;

				case "ShowInLarge":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInExtraSmall":
					// All four screen-size flags are only meaningful for the responsive generator.
					// The generation code ignores them otherwise, except through
					// GenerateActionInGrid and GenerateActionOutsideGrid.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

				default:
					return base.IsVisibleProperty(propertyName, propertyBag);

			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Type":
					// Rejects Button in grid columns, matching the exception that GetWebForm and
					// GenerateActionInGrid throw for the same case.
					if ((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode)
					{
						return false;
					}
					return true;

				case "Theme":
					return true;

				default:
					return base.IsValid(propertyName, propertyBag, value);
			}
		}

		public override string InternalCaption
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Shows the internal name when it has one, and falls back to the base caption when
				// it is null or empty.
				if (!string.IsNullOrEmpty(this.InternalName))
				{
					return this.InternalName;
				}
				return base.InternalCaption;
			}
		}

		/// <summary>
		/// It generates the WebForm of this action.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// A combo entry contributes no markup of its own here and yields an empty string.
			// GetAbstractWebForm throws instead for the same parent.
			if (this.Parent is ComboNode)
			{
				return sb.ToString();
			}
			ActionTypeEnum actionType;
			string content;
			KBObjectReference image;
			Jalnora.Genexus.Common.Objects.Image imageObject;
			string imageTitle;
			Dictionary<string, object> genericPropertiesAction, extendedPropertiesButton;
			if (this.Parent is GridColumnsNode)
			{
				genericPropertiesAction = new Dictionary<string, object>();
				actionType = this.Type;
				switch (actionType)
				{
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
					case ActionTypeEnum.Image:
						// A width of 0 leaves column sizing to the grid. For example, a width of
						// 40 produces ColAutoResize false and ColWidth 40.
						if (this.ImageColumnWidth > 0)
						{
							genericPropertiesAction["ColAutoResize"] = false;
							genericPropertiesAction["ColWidth"] = this.ImageColumnWidth;
						}
						// Server events use the action's generated event name and any other event
						// type uses "Enter". The same rule is repeated in every branch below.
						genericPropertiesAction["eventGX"] = this.EventType == EventTypeEnum.Server ? this.GetEventNameFromId("Event") : "Enter";
						genericPropertiesAction["ReturnOnClick"] = this.ReturnOnClick;
						// The alt entry is only added when AlternateText is not null. An empty
						// string is still added.
						if (this.AlternateText != null)
							genericPropertiesAction.Add("alt", this.AlternateText);
						// In grid columns, Image and Text are both emitted as grid variables named
						// from the "Action" id, and differ only in their extra properties.
						sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, genericPropertiesAction));
						break;
					case ActionTypeEnum.Text:
						genericPropertiesAction["eventGX"] = this.EventType == EventTypeEnum.Server ? this.GetEventNameFromId("Event") : "Enter";
						genericPropertiesAction["ColReadOnly"] = true;
						genericPropertiesAction["ReturnOnClick"] = this.ReturnOnClick;
						sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, genericPropertiesAction));
						break;
				}
				// A Type outside the three cases returns an empty string here rather than
				// throwing.
				return sb.ToString();
			}
			actionType = this.Type;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					content = this.Theme.ToString();
					extendedPropertiesButton = new Dictionary<string, object>();
					extendedPropertiesButton.Add("title", this.Tooltip);
					// The button uses the Theme string as its class, Caption as its text and
					// Tooltip as its title.
					sb.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), content, this.Caption, this.EventType == EventTypeEnum.Server ? this.GetEventNameFromId("Event") : "Enter", extendedPropertiesButton));
					break;
				case ActionTypeEnum.Image:
					content = this.Theme.ToString();
					image = this.Image;
					imageTitle = string.Empty;
					// The image title is the key of the referenced image object, and stays empty
					// when there is no reference or it does not resolve in the model.
					if (image != null)
					{
						imageObject = image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
						if (imageObject != null)
						{
							imageTitle = imageObject.Key.ToString();
						}
					}
					extendedPropertiesButton = new Dictionary<string, object>();
					if (this.AlternateText != null)
						extendedPropertiesButton.Add("alt", this.AlternateText);
					sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), content, imageTitle, this.EventType == EventTypeEnum.Server ? this.GetEventNameFromId("Event") : "Enter", this.Tooltip, extendedPropertiesButton));
					break;
				case ActionTypeEnum.Text:
					// Only the Text branch tolerates a null Theme, replacing it with an empty
					// class.
					content = this.Theme != null ? this.Theme.ToString() : string.Empty;
					extendedPropertiesButton = new Dictionary<string, object>();
					extendedPropertiesButton.Add("eventGX", this.EventType == EventTypeEnum.Server ? this.GetEventNameFromId("Event") : "Enter");
					extendedPropertiesButton.Add("ReadOnly", true);
					extendedPropertiesButton.Add("title", this.Tooltip);
					// A Text action outside a grid is rendered as a read-only variable with the
					// click event attached through eventGX.
					sb.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), content, null, extendedPropertiesButton));
					break;
			}
			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> genericPropertiesAction = new Dictionary<string, object>();
			ActionTypeEnum actionType = this.Type;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
				case ActionTypeEnum.Image:
					if (this.ImageColumnWidth > 0)
					{
						genericPropertiesAction["ColAutoResize"] = false;
						genericPropertiesAction["ColWidth"] = this.ImageColumnWidth;
					}
					genericPropertiesAction["eventGX"] = this.EventType == EventTypeEnum.Server ? this.GetEventNameFromId("Event") : "Enter";
					genericPropertiesAction["ReturnOnClick"] = this.ReturnOnClick;
					// Unlike GetWebForm, the abstract grid column also gets space-separated
					// responsive column classes derived from the four screen-size flags.
					genericPropertiesAction["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
					if (this.AlternateText != null)
					{
						genericPropertiesAction.Add("alt", this.AlternateText);
					}
					sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, genericPropertiesAction));
					break;
				case ActionTypeEnum.Text:
					genericPropertiesAction["eventGX"] = this.EventType == EventTypeEnum.Server ? this.GetEventNameFromId("Event") : "Enter";
					genericPropertiesAction["ColReadOnly"] = true;
					genericPropertiesAction["ReturnOnClick"] = this.ReturnOnClick;
					// Only Text columns carry the node's Visible flag as ColVisible. Image columns
					// do not.
					genericPropertiesAction["ColVisible"] = this.Visible;
					genericPropertiesAction["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
					sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, genericPropertiesAction));
					break;
			}
			return sb.ToString();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateActionOutsideGrid()
		{
			KBObjectReference image;
			Jalnora.Genexus.Common.Objects.Image imageObject;
			string imageTitle;
			Dictionary<string, object> extendedPropertiesButton;
			string content;
			ActionTypeEnum actionType = this.Type;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					content = this.Theme.ToString();
					// The responsive class for the four screen-size flags is appended after a
					// space. For example, a theme of "Button_Standard" becomes "Button_Standard"
					// followed by that class.
					content += " " + WebLayoutHelper.GetResponsiveButtonClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
					extendedPropertiesButton = new Dictionary<string, object>();
					extendedPropertiesButton.Add("title", this.Tooltip);
					return WebLayoutHelper.Button(this.GetControlNameFromId("ActionControl"), content,
						this.Caption,
						this.EventType == EventTypeEnum.Server ? this.GetEventNameFromId("Event") : "Enter", extendedPropertiesButton);
			}
			// Each type is handled in its own switch that returns directly, so control only moves
			// on to the next switch when the type did not match.
			switch (actionType)
			{
				case ActionTypeEnum.Image:
					content = this.Theme.ToString();
					content += " " + WebLayoutHelper.GetResponsiveImageClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
					image = this.Image;
					imageTitle = string.Empty;
					if (image != null)
					{
						imageObject = image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
						if (imageObject != null)
						{
							imageTitle = imageObject.Key.ToString();
						}
					}
					extendedPropertiesButton = new Dictionary<string, object>();
					// Unlike GetWebForm, the image's event is passed as an eventGX property and
					// the tooltip as a title property, rather than as arguments.
					extendedPropertiesButton.Add("eventGX", this.EventType == EventTypeEnum.Server ? this.GetEventNameFromId("Event") : "Enter");
					extendedPropertiesButton.Add("title", this.Tooltip);
					if (this.AlternateText != null)
						extendedPropertiesButton.Add("alt", this.AlternateText);

					return WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), content, imageTitle, extendedPropertiesButton);
			}
			switch (actionType)
			{
				case ActionTypeEnum.Text:
					content = this.Theme != null ? this.Theme.ToString() : string.Empty;
					content += " " + WebLayoutHelper.GetResponsiveAttributeClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
					extendedPropertiesButton = new Dictionary<string, object>();
					extendedPropertiesButton.Add("eventGX", this.EventType == EventTypeEnum.Server ? this.GetEventNameFromId("Event") : "Enter");
					extendedPropertiesButton.Add("ReadOnly", true);
					extendedPropertiesButton.Add("title", this.Tooltip);
					// Setting labelPosition to None keeps the variable from rendering a label next
					// to the action.
					extendedPropertiesButton["labelPosition"] = "None";
					return WebLayoutHelper.Variable(this.GetVariableNameFromId("Action"), content, "", null, extendedPropertiesButton);
			}
			// Reached only for a Type outside Button, Image and Text, in which case the caller
			// receives null.
			return null;
		}

		/// <summary>
		/// It generates the WebForm of this action.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			// Grid columns get a grid variable and any other non-combo parent gets a standalone
			// control or variable. A combo parent is an error here.
			if (!(this.Parent is ComboNode))
			{
				if (!(this.Parent is GridColumnsNode))
				{
					return GenerateActionOutsideGrid();
				}
				return GenerateActionInGrid();
			}
			else
			{
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(System.Text.StringBuilder sb)
		{
			// The target is the action variable, written with the "&" prefix used in generated
			// code.
			string fullActionClass = "&" + this.GetVariableNameFromId("Action");
			List<string> actionClassAlignments = new List<string>();
			string alignmentClassString;
			// The class list stays empty for non-responsive forms. The emitted line then has
			// nothing after the equals sign.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				actionClassAlignments = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			// Each class gets a ThemeClass: prefix and the classes are joined with + !" " +. For
			// example, classes A and B give the line &Name.ColumnHeaderClass = ThemeClass:A + !" "
			// + ThemeClass:B.
			alignmentClassString = string.Join(" + !\" \" + ", actionClassAlignments.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(fullActionClass + ".ColumnHeaderClass = " + alignmentClassString);

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(System.Text.StringBuilder sb, string rowClass)
		{
			string fullActionClass = "&" + this.GetVariableNameFromId("Action");
			List<string> actionClassAlignments = new List<string>();
			string alignmentClassString;
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				actionClassAlignments = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			// A non-empty row class is appended after the responsive classes, so it is the last
			// term of the concatenation and also gets the ThemeClass: prefix.
			if (!String.IsNullOrEmpty(rowClass))
			{
				actionClassAlignments.Add(rowClass);
			}

			alignmentClassString = string.Join(" + !\" \" + ", actionClassAlignments.Select(s => "ThemeClass:" + s).ToArray());
			// Produces the same expression format as AppendColumnHeaderInitialization, but assigns
			// ColumnClass. A non-responsive form with an empty rowClass yields an empty right
			// side.
			sb.AppendLine(fullActionClass + ".ColumnClass = " + alignmentClassString);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum actionType = this.Type;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					// Button and Image are checked through the control name and Text through the
					// "&" variable. This follows the naming used for controls outside a grid.
					return this.GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
				default:
					// Reached only for a Type outside the three handled values. The message
					// includes the action's internal name.
					throw new NotImplementedException(String.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool HasConditionalVisibility()
		{
			// A non-empty condition or enabled security makes visibility conditional regardless of
			// row selection. The other checks are only reached when both are absent.
			if (this.Condition != null && !String.IsNullOrEmpty(this.Condition.Data))
			{
				return true;
			}
			if (this.HasSecurityEnabled)
			{
				return true;
			}
			// With a nonzero effective row selection, the ShowActionOnlyIfAvailable flag alone
			// decides. With no row selection, the result is false.
			if (this.EffectiveRowSelection() != 0)
			{
				return this.ShowActionOnlyIfAvailable;
			}
			return false;
		}
			
		internal override string ControlName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						return this.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return String.Format("&{0}", this.GetVariableNameFromId("Action"));
					case ActionTypeEnum.Image:
						// An Image in grid columns is generated as a grid variable, so its name is
						// the "&" variable, while outside a grid it is the Image control.
						if (this.Parent is GridColumnsNode)
						{
							return String.Format("&{0}", this.GetVariableNameFromId("Action"));
						}
						return this.GetControlNameFromId("ActionControl");
					default:
						throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, this.Type));
				}
			}
		}

		internal override string VariableInternalId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Supplies the same "Action" id that the generation code passes to
				// GetVariableNameFromId.
				return "Action";
			}
		}

		public override bool IsComboAction
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// True only when the direct parent is a combo, which is also the case that makes
				// GetAbstractWebForm throw.
				return this.Parent is ComboNode;
			}
		}
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				FreeStyleSectionNode fsSection;
				// Covers an action placed directly in grid columns and a combo entry whose combo
				// sits in grid columns. Both resolve to the nearest enclosing grid.
				if (this.Parent is GridColumnsNode || (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode))
				{
					return this.GetParent<BaseGridNode>();
				}
				// Otherwise the node looks for an enclosing free-style section and returns that
				// section's grid. It returns null when there is no such section.
				fsSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if (fsSection == null)
				{
					return null;
				}
				return fsSection.GetParent<BaseGridNode>();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetTableContainerControlName()
		{
			// Uses the same "ContainerTable" id that the class's ControlDef attribute declares for
			// its div container.
			return this.GetControlNameFromId("ContainerTable");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Help topic for WebPanel Action node.
			return 19952;
		}
	}
}
