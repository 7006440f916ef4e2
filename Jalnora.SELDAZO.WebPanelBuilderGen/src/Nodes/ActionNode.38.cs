/*
 * Defines the designer node for one action in a web panel form: its editable properties, their
 * defaults, visibility and validity, and the markup it emits. Property accessors read and write
 * the inherited property bag. GetDefaultValue, IsVisibleProperty, IsValid and GetValues answer the
 * designer's per-property queries from the action Type and from where the node sits: grid columns,
 * an actions group, a combo or attributes. Output takes one of two paths: GetWebForm builds markup
 * with the WebForm helpers, while GetAbstractWebForm dispatches to in-grid or outside-grid
 * builders that use WebLayoutHelper and add responsive classes. The other members supply control
 * names, variable names, visibility conditions and column class code to other generators.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Layout;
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
	/// An action node whose Type chooses Button, Image or Text rendering; its ContainerTable
	/// control name template embeds the node's InternalName.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]		
	[ControlDef("ContainerTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.NotVisible, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IWebFormAction
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart): base(parent, formDesignerPart)
		{ 
		}

		/// <summary>
		/// Default, validity and visibility all resolve against OnParentChange, so moving the node
		/// re-evaluates them. Under GridColumnsNode the default becomes Text, and IsValid rejects
		/// Button.
		/// </summary>
		[NodePropertyDefinition]		
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get	{ return GetPropertyValue<ActionTypeEnum>("Type"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set	{ SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Defaults to true, and IsVisibleProperty shows it only when the parent is an
		/// AttributesNode.
		/// </summary>
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("NoSkip"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set	{ SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// The getter resolves through BaseDesignerNode.GetClassType rather than reading the bag
		/// directly. The default comes from GetThemeDefaultValue and is re-resolved when Type
		/// changes; IsValid accepts any value.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("Type")] 
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Class")]
		public ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {return (ClassType)BaseDesignerNode.GetClassType(this, "Theme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Visible only for Image actions directly under GridColumnsNode, with a default taken from
		/// the designer settings. Only a positive width sets ColAutoResize to false and fixes
		/// ColWidth; zero leaves the grid column auto-sized.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition]
		public uint ImageColumnWidth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get	{ return GetPropertyValue<uint>("ImageColumnWidth"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ImageColumnWidth", value); }
		}

		/// <summary>
		/// Shown only for actions in an ActionsNode whose own parent is not a grid. Position covers
		/// the grid case, so these two are never visible together.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Region_Enum>("Region"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Its choices come from GetValues, which lists the layout object's available action
		/// regions. It is shown only under an ActionsNode that sits inside a grid.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Layout")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Position"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Position", value); }
		}


		/// <summary>
		/// Hidden for combo actions; copied into the grid variable properties for Text and Image
		/// actions in grid columns.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Prompt")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ReturnOnClick
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// The four responsive flags cascade their defaults downward. ShowInLarge defaults to true,
		/// and each smaller size defaults to the next larger one's value. For example, setting
		/// ShowInLarge to false and leaving the others untouched makes Medium, Small and ExtraSmall
		/// default to false too. All four are visible only for the Responsive generator.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInMedium", value); }
		}

		/// <summary>
		/// Root of the default cascade; a change here re-resolves ShowInMedium, which in turn
		/// re-resolves the smaller sizes.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInLarge", value); }
		}

		/// <summary>
		/// Defaults to the designer settings' ShowActionsOnlyIfAvailable. It is visible only when
		/// the action sits in a grid's ActionsNode, directly or through a combo, and
		/// HasConditionalVisibility consults it only when row selection is in effect.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowActionOnlyIfAvailable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		/// <summary>
		/// Supplies drop-down choices for Position only; every other property gets an empty list.
		/// The layout object depends on the generator: Responsive forms use the responsive layout
		/// object, all others the standard one, each fetched from LayoutObjectCache by entity key.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode PBParent = this.FormDesignerPart.RootElement as WebFormNode;
				if (PBParent.WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(PBParent.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(PBParent.LayoutObject.EntityKey, this.FormDesignerPart.Model);
				}

				// Each available region string serves as both the value and the display text of
				// its item.
				return layoutObject.AvailableActionsRegions.Select((s) =>
				{
					return new ValuesItem(s, s);
				}
				);
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Returns true when a default is supplied here. Theme returns false when no class could be
		/// resolved, and properties not listed fall through to the base implementation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						// Splits camel case by inserting a space between a lowercase letter and
						// the uppercase letter after it. An InternalName of SaveChanges gives the
						// tooltip Save Changes; runs of capitals are not split.
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						value = String.Empty;
					}
					return true;
				case "Theme":
					value = GetThemeDefaultValue();
					return (value != null);
				case "Type":
					value = null;
					// Grid column actions default to Text. Otherwise an ActionsNode parent may
					// propose a type, and Button is the fallback when it proposes none or the
					// parent is some other node.
					if (this.Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
					}
					else
					{
						if (this.Parent is ActionsNode)
						{
							value = (this.Parent as ActionsNode).GetDefaultActionType();
						}
						if (value == null)
						{
							value = ActionTypeEnum.Button;
						}
					}
					return true;
				case "ShowActionOnlyIfAvailable":
					value = ((this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ShowActionsOnlyIfAvailable);
					return true;
				case "ImageColumnWidth":
					// The switch has only a default branch, so every Type takes the width from the
					// designer settings.
					switch (properties.GetPropertyValue<ActionTypeEnum>("Type"))
					{
						default: value = ((this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ImageActionColumnWidth);
							break;
					}
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				default: return base.GetDefaultValue(propertyName, properties, out value);
			}
		}

		/// <summary>
		/// First asks an ActionsNode parent for the layout-defined class that matches the current
		/// Type. A fixed ClassType is built only when that yields null or the parent is not an
		/// ActionsNode, and buttons get a different fixed class under the Responsive generator. A
		/// Type outside the three cases leaves the result null, which GetDefaultValue reports as no
		/// default.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetThemeDefaultValue()
		{
			Object result = null;
			if (this.Parent is ActionsNode)
			{
				ActionsNode node = this.Parent as ActionsNode;
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						result = node.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						result = node.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						result = node.GetLayoutDefinedTextClassValue();
						break;
				}
			}

			if (result == null)
			{
				switch(this.Type)
				{
					case ActionTypeEnum.Button:
						if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
						{
							result = new ClassType(this.Model, "LanviRaButton_MainAction");
						}
						else
						{
							result = new ClassType(this.Model, "Button_Standard");
						}
						break;
					case ActionTypeEnum.Image:
						result = new ClassType(this.Model, "Image_Action");
						break;
					case ActionTypeEnum.Text:
						result = new ClassType(this.Model, "");
						break;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "Theme":
				case "Type":
				case "ReturnOnClick":
					// Combo actions hide Theme, Type and ReturnOnClick.
					return !(this.Parent is ComboNode);
				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				case "Region":
					return (this.Parent is ActionsNode) && !(this.Parent.Parent is BaseGridNode);
				case "Position":
					return (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);
				case "NoSkip":
					return this.Parent is AttributesNode;
				case "ImageColumnWidth":
					// Reads Type from the passed property bag rather than from the node's own Type
					// property.
					return  propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && (this.Parent is GridColumnsNode);
				case "ShowActionOnlyIfAvailable":
					// Looks through one combo level, so an action inside a combo within a grid's
					// actions group also shows the flag.
					if (this.Parent is ActionsNode)
					{
						return this.Parent.Parent is BaseGridNode;
					}
					if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode)
					{
						return this.Parent.Parent.Parent is BaseGridNode;
					}
					return false;
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Theme":
					return true;
				case "Type":
					// Button is rejected only when the parent is GridColumnsNode, matching the
					// exception that both grid generators throw for Button.
					return (ActionTypeEnum)value != ActionTypeEnum.Button || !(this.Parent is GridColumnsNode);
				default:
					return base.IsValid(propertyName, propertyBag, value);
			}
		}

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Prefers InternalName and falls back to the base caption when the name is null or
				// empty.
				if (!string.IsNullOrEmpty(InternalName))
				{
					return (string)InternalName;
				}
				else
				{
					return (string)base.InternalCaption;
				}
			}
		}

		/// <summary>
		/// Builds form markup through the WebForm helpers, without responsive classes. Combo
		/// actions produce an empty string. Grid column actions become grid variables, and Button
		/// throws there. Elsewhere Button, Image and Text produce a button, an image control or a
		/// read-only variable, and any other Type yields an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			string theme = string.Empty;
			Dictionary<string, object> actionProperties;

			if (this.Parent is ComboNode)
			{
				return sb.ToString();
			}

			if (this.Parent is GridColumnsNode)
			{
				actionProperties = new Dictionary<string, object>();
				switch (this.Type)
				{
					case ActionTypeEnum.Text:
						// For OnClick the event is the name resolved from the Event id, otherwise
						// the literal Enter; every builder below repeats this rule.
						actionProperties["eventGX"] = (this.EventType == EventType_Enum.OnClick) ? this.GetEventNameFromId("Event") : "Enter";
						actionProperties["ColReadOnly"] = true;
						actionProperties["ReturnOnClick"] = this.ReturnOnClick;
						sb.Append(WebForm.GridVariable((string)this.GetVariableNameFromId(VariableInternalId), ((object)Theme).ToString(), string.Empty, true, null, actionProperties));
						break;
					case ActionTypeEnum.Image:
						if (ImageColumnWidth > 0)
						{
							actionProperties["ColAutoResize"] = false;
							actionProperties["ColWidth"] = this.ImageColumnWidth;
						}
						actionProperties["eventGX"] = (this.EventType == EventType_Enum.OnClick) ? this.GetEventNameFromId("Event") : "Enter";
						actionProperties["ReturnOnClick"] = this.ReturnOnClick;
						// alt is added whenever AlternateText is non-null, so an empty string
						// still produces an alt entry.
						if (this.AlternateText != null)
						{
							actionProperties.Add("alt", this.AlternateText);
						}
						sb.Append(WebForm.GridVariable((string)this.GetVariableNameFromId(VariableInternalId), ((object)Theme).ToString(), string.Empty, true, null, actionProperties));
						break;
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
					default:
						break;
				}
			}
			else
			{
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						theme = ((object)Theme).ToString();
						actionProperties = new Dictionary<string, object>
						{
							{"title", this.Tooltip }
						};
						sb.Append(WebForm.Button(
							(string)this.GetControlNameFromId("ActionControl"),
							theme,
							Caption,
							(string)((this.EventType == EventType_Enum.OnClick) ? this.GetEventNameFromId("Event") : "Enter"),
							actionProperties));
						break;
					case ActionTypeEnum.Image:
						theme = ((object)Theme).ToString();
						// The image key stays empty when no image reference is set or when the
						// reference does not resolve to an Image object in the model.
						KBObjectReference image = this.Image;
						Jalnora.Genexus.Common.Objects.Image imgObj = null;
						string imgKey = string.Empty;
						if (image != null)
						{
							imgObj = image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
							if (imgObj != null)
							{
								imgKey = imgObj.Key.ToString();
							}
						}
						actionProperties = new Dictionary<string, object>();
						if (this.AlternateText != null)
						{
							actionProperties.Add("alt", this.AlternateText);
						}
						sb.Append(WebForm.Image(
							(string)this.GetControlNameFromId("ActionControl"),
							theme,
							imgKey,
							(string)((this.EventType == EventType_Enum.OnClick) ? this.GetEventNameFromId("Event") : "Enter"),
							this.Tooltip,
							actionProperties));
						break;
					case ActionTypeEnum.Text:
						// Text is the only case here that tolerates a null Theme, using an empty
						// class in its place.
						theme = ((object)Theme != null) ? ((object)Theme).ToString() : string.Empty;
						actionProperties = new Dictionary<string, object>
						{
							{"eventGX", (this.EventType == EventType_Enum.OnClick) ? this.GetEventNameFromId("Event") : "Enter" },
							{"ReadOnly", true },
							{"title", this.Tooltip }
						};
						sb.Append(WebForm.Variable(
							(string)this.GetVariableNameFromId(VariableInternalId),
							theme,
							null,
							actionProperties));
						break;
					default:
						break;
				}
			}
			return sb.ToString();
		}		

		/// <summary>
		/// Counterpart of GetWebForm's grid-column branch for the abstract form. It uses
		/// WebLayoutHelper.SimpleGridVariable and passes the responsive column classes as
		/// ColumnClass. Text also passes ColVisible and combines K2BT_TextAction into its theme;
		/// Button throws, and any other Type yields an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> actionProperties;
			string theme;

			switch (this.Type)
			{
				case ActionTypeEnum.Text:
					actionProperties = new Dictionary<string, object>
					{
						{"eventGX", (this.EventType == EventType_Enum.OnClick) ? this.GetEventNameFromId("Event") : "Enter" },
						{"ColReadOnly", true },
						{"ReturnOnClick", this.ReturnOnClick },
						{"ColVisible", this.Visible },
						{"ColumnClass", String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray()   ) }
					};
					theme = ((object)Theme != null) ? ((object)Theme).ToString() : string.Empty;
					sb.Append(WebLayoutHelper.SimpleGridVariable(
						(string)this.GetVariableNameFromId(VariableInternalId),
						UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction"),
						"",
						null,
						actionProperties
						));
					break;
				case ActionTypeEnum.Image:
					actionProperties = new Dictionary<string, object>();
					if (ImageColumnWidth > 0)
					{
						actionProperties["ColAutoResize"] = false;
						actionProperties["ColWidth"] = this.ImageColumnWidth;
					}
					actionProperties["eventGX"] = (this.EventType == EventType_Enum.OnClick) ? this.GetEventNameFromId("Event") : "Enter";
					actionProperties["ReturnOnClick"] = this.ReturnOnClick;
					actionProperties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					if (this.AlternateText != null)
					{
						actionProperties.Add("alt", this.AlternateText);
					}
					sb.Append(WebLayoutHelper.SimpleGridVariable(
						(string)this.GetVariableNameFromId(VariableInternalId),
						((object)Theme).ToString(),
						"",
						null,
						actionProperties
						));
					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				default:
					break;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds one out-of-grid action from explicit inputs, so it can be called without a node.
		/// Each type appends its own WebLayoutHelper responsive class to the base theme, separated
		/// by a space. Text renders a read-only variable with labelPosition None, Image an image
		/// control and Button a button. Any other type returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateActionOutsideGrid(
			ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText,
			bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge
			)
		{
			string theme = string.Empty;
			string imageRef = string.Empty;
			Dictionary<string, object> actionProperties;

			switch(actionType)
			{
				case ActionTypeEnum.Text:
					theme = baseTheme;
					theme = string.Concat(theme, " ", WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
					actionProperties = new Dictionary<string, object>
					{
						{"eventGX", eventName },
						{"ReadOnly", true },
						{"title", tooltip },
						{"labelPosition", "None" }
					};
					return WebLayoutHelper.Variable(variableName, theme, "", null, actionProperties);
				case ActionTypeEnum.Image:
					theme = baseTheme;
					theme = string.Concat(theme, " ", WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
					if (image != null)
					{
						// A null image gives an empty image reference instead of a failure.
						imageRef = image.Key.ToString();
					}
					else
					{
						imageRef = string.Empty;
					}
					actionProperties = new Dictionary<string, object>
					{
						{"eventGX", eventName },
						{"title", tooltip }
					};
					if (alternateText != null)
					{
						actionProperties.Add("alt", alternateText);
					}
					
					return WebLayoutHelper.Image(controlName, theme, imageRef, actionProperties);
				case ActionTypeEnum.Button:
					theme = string.Concat(baseTheme, " ", WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
					actionProperties = new Dictionary<string, object>
					{
						{"title", tooltip }
					};

					return WebLayoutHelper.Button(controlName, theme, caption, eventName, actionProperties);
				default:
					break;
			}
			return null;
		}

		/// <summary>
		/// Collects this node's inputs for the static builder, filling only what each Type uses.
		/// Button and Image set a control name; Text sets a variable name and combines
		/// K2BT_TextAction into its theme. Arguments a type does not use stay null, and for any
		/// other Type the static builder returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateActionOutsideGrid()
		{
			Jalnora.Genexus.Common.Objects.Image image = null;
			string theme = null;
			string controlName = null;
			string variableName = null;
			string eventName = null;

			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					theme = ((object)this.Theme).ToString();
					controlName = (string)this.GetControlNameFromId("ActionControl");
					eventName = (string)((EventType == EventType_Enum.OnClick) ? this.GetEventNameFromId("Event") : "Enter");
					break;
				case ActionTypeEnum.Image:
					if (Image != null)
					{
						// image stays null when the reference does not resolve to an Image object
						// in the model.
						image = Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					}
					// Like Button and Text actions, Image actions fall back to "Enter" when the
					// event type is not OnClick.
					eventName = (string)((EventType == EventType_Enum.OnClick) ? this.GetEventNameFromId("Event") : "Enter");
					theme = ((object)this.Theme).ToString();
					controlName = (string)this.GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					theme = ((object)Theme != null) ? ((object)Theme).ToString() : string.Empty;
					theme = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
					variableName = (string)this.GetVariableNameFromId("Action");
					eventName = (string)((EventType == EventType_Enum.OnClick) ? this.GetEventNameFromId("Event") : "Enter");
					break;
			}

			return GenerateActionOutsideGrid(this.Type, theme, image, controlName, variableName, Caption, eventName, Tooltip, AlternateText,
				ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge
				);
		}

		/// <summary>
		/// Throws for combo actions, whereas GetWebForm returns an empty string for them. Grid
		/// column actions go to GenerateActionInGrid and all others to GenerateActionOutsideGrid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is ComboNode)
			{
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}

			if (this.Parent is GridColumnsNode)
			{
				return GenerateActionInGrid();
			}
			else
			{
				return GenerateActionOutsideGrid();
			}
		}

		/// <summary>
		/// Emits one generated-code line that assigns the action variable's ColumnHeaderClass. Each
		/// class gets a ThemeClass: prefix, and the classes are joined with + !" " +, so classes a
		/// and b give &amp;Name.ColumnHeaderClass = ThemeClass:a + !" " + ThemeClass:b. Classes are
		/// collected only for the Responsive generator; otherwise the list stays empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string actionFullName = string.Concat("&", this.GetVariableNameFromId("Action"));

			List<string> tmpClasses = new List<string>();
			if(((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				tmpClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			string rowClass = String.Join(" + !\" \" + ", tmpClasses.Select(s => string.Concat("ThemeClass:", s)).ToArray());

			sb.AppendLine(string.Concat(actionFullName, ".ColumnHeaderClass = ", rowClass));
		}

		/// <summary>
		/// Follows the AppendColumnHeaderInitialization pattern but assigns ColumnClass. A
		/// non-empty rowClass is appended after the responsive classes, so it also receives the
		/// ThemeClass: prefix and the same separator.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string actionFullName = string.Concat("&", this.GetVariableNameFromId("Action"));

			List<string> tmpClasses = new List<string>();
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				tmpClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			if (!String.IsNullOrEmpty(rowClass))
			{
				tmpClasses.Add(rowClass);
			}

			string finalClass = String.Join(" + !\" \" + ", tmpClasses.Select(s => string.Concat("ThemeClass:", s)).ToArray());
			sb.AppendLine(string.Concat(actionFullName, ".ColumnClass = ", finalClass));
		}

		/// <summary>
		/// Returns a generated-code condition that tests visibility. Text actions test their
		/// variable with an &amp; prefix, and Image and Button actions test their ActionControl
		/// control. Any other type throws NotImplementedException naming the action.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum effectiveType = this.Type;
			switch (effectiveType)
			{
				case ActionTypeEnum.Text:
					return string.Concat("&", this.GetVariableNameFromId("Action"), ".Visible = True");
				case ActionTypeEnum.Image:
				case ActionTypeEnum.Button:
					return string.Concat(this.GetControlNameFromId("ActionControl"), ".Visible = True");
				default:
					throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

		/// <summary>
		/// Checks in order: a condition with non-empty Data, then enabled security, and either one
		/// forces true. Otherwise, when the effective row selection is not None,
		/// ShowActionOnlyIfAvailable decides; with no row selection the result is false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasConditionalVisibility()
		{
			if (Condition != null)
			{
				if (!string.IsNullOrEmpty(Condition.Data))
				{
					return true;
				}
			}

			if (HasSecurityEnabled)
			{
				return true;
			}

			if (this.EffectiveRowSelection() != EffectiveRowSelection_Enum.None)
			{
				return ShowActionOnlyIfAvailable;
			}

			return false;
		}


		#region IWebformAction implementation
		/// <summary>
		/// Text actions, and Image actions in grid columns, are addressed as their variable with an
		/// &amp; prefix. Button actions and Image actions outside grid columns use the
		/// ActionControl control, and any other type throws.
		/// </summary>
		internal override string ControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						return (string)this.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return string.Format("&{0}", this.GetVariableNameFromId("Action"));
					case ActionTypeEnum.Image:
						if (this.Parent is GridColumnsNode)
						{
							return string.Format("&{0}", this.GetVariableNameFromId("Action"));
						}
						return (string)this.GetControlNameFromId("ActionControl");
					default:
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
				}
			}
		}

		/// <summary>
		/// Id used to look up this node's variable name; it is the same literal Action that other
		/// lookups in this class pass directly.
		/// </summary>
		internal override string VariableInternalId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return "Action"; }
		}

		public override bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.Parent is ComboNode; }
		}

		/// <summary>
		/// Finds the owning grid for actions placed in grid rows: directly in grid columns, in a
		/// combo within grid columns, or inside a FreeStyleSection ancestor found with the
		/// ancestor::FreeStyleSection selector. Returns null when none of these applies.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this.Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
				}
				else if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
				}

				FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if(freeStyleSectionNode != null)
				{
					return freeStyleSectionNode.GetParent<BaseGridNode>();
				}

				return null;
			}
		}

		/// <summary>
		/// Resolves the ContainerTable id, which the ControlDef attribute on the class declares
		/// with the ActionContainerTable_{InternalName} template.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTableContainerControlName()
		{
			return (string)this.GetControlNameFromId("ContainerTable");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19952;
		}

		#endregion
	}
}
