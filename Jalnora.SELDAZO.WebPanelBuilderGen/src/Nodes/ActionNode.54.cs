/*
 * Models one action inside a web panel designer and turns it into web form markup. Every property
 * is stored in the base node's property bag through GetPropertyValue and SetPropertyValue. The
 * resolver attributes send default, visibility, validity and value-list questions to
 * GetDefaultValue, IsVisibleProperty, IsValid and GetValues, which mostly decide by the parent
 * node's type (combo, grid columns, actions node). Markup comes from GetWebForm, or from
 * GetAbstractWebForm, which splits into an in-grid path and an outside-grid path with responsive
 * classes. Further methods emit class and visibility code lines that grid generation calls per
 * action.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Nodes.Layout;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Connector;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types.Bags;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.DGML;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Region_Enum = Jalnora.SELDAZO.Common.Region_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the "ContainerTable" table control, whose name pattern includes InternalName;
	/// GetTableContainerControlName resolves it by the same id.
	/// </summary>
	[ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.IfContainsEvents, "ActionContainerTable_{InternalName}", true)]
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public class ActionNode : BaseStandaloneAction, IWebFormAction
	{
		/// <summary>
		/// Holds no state of its own; every value lives in the property bag handled by the base
		/// class.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// The type of the action: Text, Image or Button
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// An unset value is resolved by GetDefaultValue: Text under grid columns,
				// otherwise the parent ActionsNode's default, or Button.
				return base.GetPropertyValue<ActionTypeEnum>();
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Type", value); }
		}
		/// <summary>
		/// NoSkip
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(true)]
		public override bool NoSkip
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>();
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("NoSkip", value); }
		}
		/// <summary>
		/// The name of the theme class to apply as the format of the action.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Description("Class")]
		[System.ComponentModel.Category("Appearance")]
		public ClassType Theme
		{
			// An unset theme comes from GetThemeDefaultValue, which depends on Type, the parent
			// ActionsNode and the generator.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "Theme"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Theme", value); }
		}
		/// <summary>
		/// When the action is an image and is added to a grid, the width of its column in the grid.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver]
		public uint ImageColumnWidth
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The default comes from the designer settings' ImageActionColumnWidth; zero
				// leaves the grid column auto-sized, because width attributes are only emitted
				// when it is above zero.
				return this.GetPropertyValue<uint>();
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ImageColumnWidth", value); }
		}
		/// <summary>
		/// Location with respect to the parent element.
		/// </summary>
		[System.ComponentModel.Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(Region_Enum.Left)]
		[System.ComponentModel.Description("Position")]
		public Region_Enum Region
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Visible only when the parent is an ActionsNode that is not inside a grid, the
				// complement of Position.
				return base.GetPropertyValue<Region_Enum>();
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Region", value); }
		}
		/// <summary>
		/// The value list comes from GetValues, that is, the layout object's available action
		/// regions; visible only for an ActionsNode directly inside a grid.
		/// </summary>
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Layout")]
		[System.ComponentModel.DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<string>();
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Determines whether the action returns on click
		/// </summary>
		[System.ComponentModel.Category("Prompt")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool ReturnOnClick
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Emitted as an attribute only for Text and Image actions placed in grid columns;
				// hidden when the action sits in a combo.
				return base.GetPropertyValue<bool>();
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ReturnOnClick", value); }
		}
		/// <summary>
		/// Show when the device class is extra small
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get
			{
				// The default cascades: ExtraSmall defaults to ShowInSmall, Small to ShowInMedium,
				// Medium to ShowInLarge, and Large defaults to true, so clearing only ShowInLarge
				// also hides the unset smaller sizes.
				return base.GetPropertyValue<bool>();
			}
			set { this.SetPropertyValue("ShowInExtraSmall", value); }
		}
		/// <summary>
		/// Show when the device class is small
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Responsive Design")]
		public bool ShowInSmall
		{
			get
			{
				return base.GetPropertyValue<bool>();
			}
			set { this.SetPropertyValue("ShowInSmall", value); }
		}
		/// <summary>
		/// Show when the device class is medium
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Responsive Design")]
		public bool ShowInMedium
		{
			get
			{
				return base.GetPropertyValue<bool>();
			}
			set { this.SetPropertyValue("ShowInMedium", value); }
		}
		/// <summary>
		/// Show when the device class is large
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Responsive Design")]
		public bool ShowInLarge
		{
			get
			{
				return base.GetPropertyValue<bool>();
			}
			set { this.SetPropertyValue("ShowInLarge", value); }
		}
		/// <summary>
		/// The default comes from the designer settings' ShowActionsOnlyIfAvailable;
		/// HasConditionalVisibility reads this value only when the grid has a row selection.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Grid")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowActionOnlyIfAvailable
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<bool>(); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			// Supplies the selectable values for Position; any other property gets an empty list.
			switch (propertyName)
			{
				case "Position":
					LayoutObject layoutObject = null;
					WebFormNode rootElement = this.FormDesignerPart.RootElement as WebFormNode;
					// The Modern generator keeps its regions on the responsive layout object,
					// other generators on the classic one; both are loaded through
					// LayoutObjectCache by entity key.
					if (rootElement.WebFormGenerator == WebFormGenerators_Enum.Modern)
					{
						layoutObject = LayoutObjectCache.GetLayoutObject(rootElement.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					}
					else
					{
						layoutObject = LayoutObjectCache.GetLayoutObject(rootElement.LayoutObject.EntityKey, this.FormDesignerPart.Model);
					}
					// Each region name serves as both the stored value and the displayed text.
					return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
				default:
					return Enumerable.Empty<ValuesItem>();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
		{
			// Returns true when a default is produced here; unlisted properties fall through to
			// the base resolver.
			switch (propertyName)
			{
				case "Type":
					// In grid columns Text is the default because IsValid rejects Button there.
					if ((Parent as GridColumnsNode) != null)
					{
						value = ActionTypeEnum.Text;
						return true;
					}
					else
					{
						// The null-conditional gives null when the parent is not an ActionsNode,
						// and Button is then used as the fallback.
						value = (Parent as ActionsNode)?.GetDefaultActionType();
						if (value == null)
						{
							value = ActionTypeEnum.Button;
						}
						return true;
					}
				case "Theme":
					// Reports no default when GetThemeDefaultValue finds no class for the current
					// Type.
					value = GetThemeDefaultValue();
					return (value != null);
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						// Image actions get a tooltip made from the internal name by inserting a
						// space at each lowercase-to-uppercase boundary, e.g. "DeleteRecord" gives
						// "Delete Record", while "HTMLExport" stays unchanged.
						value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
					value = "";
					return true;
				case "ShowInMedium":
					// The responsive defaults read the next larger size from the same property
					// bag, giving the Large to ExtraSmall chain.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				case "ImageColumnWidth":
					// Both grid-related defaults come from the web panel designer settings rather
					// than from the node tree.
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
				case "ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				default: break;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private object GetThemeDefaultValue()
		{
			// A class defined by the parent ActionsNode's layout takes precedence, chosen by
			// action type.
			object value = null;
			if (this.Parent as ActionsNode != null)
			{
				ActionsNode actionsNode = this.Parent as ActionsNode;
				switch (this.Type)
				{
					case ActionTypeEnum.Text:
						value = actionsNode.GetLayoutDefinedTextClassValue();
						break;
					case ActionTypeEnum.Image:
						value = actionsNode.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Button:
						value = actionsNode.GetLayoutDefinedButtonClassValue();
						break;
					default:
						break;
				}
			}

			// Fixed class names are used when there is no ActionsNode parent or its layout defines
			// no class for this type; any other type leaves the value null.
			if (value == null)
			{
				switch (this.Type)
				{
					case ActionTypeEnum.Text:
						value = new ClassType(this.FormDesignerPart.Model, "Attribute");
						break;
					case ActionTypeEnum.Image:
						value = new ClassType(this.FormDesignerPart.Model, "Image_Action");
						break;
					case ActionTypeEnum.Button:
						// Buttons get a different fixed class under the Modern generator than
						// under other generators.
						if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Modern)
						{
							value = new ClassType(this.FormDesignerPart.Model, "LanviRaButton_MainAction");
						}
						else
						{
							value = new ClassType(this.FormDesignerPart.Model, "Button_Standard");
						}
						break;
					default:
						break;
				}
			}

			return value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Returns the visibility for properties that depend on the parent or the generator;
			// others go to the base class.
			switch (propertyName)
			{
				case "NoSkip":
					// NoSkip shows only when the action sits under an AttributesNode.
					return ((this.Parent as AttributesNode) != null);
				case "Type":
				case "ReturnOnClick":
				case "Theme":
					// Type, ReturnOnClick and Theme are hidden for actions inside a combo.
					return ((this.Parent as ComboNode) == null);
				case "ShowInSmall":
				case "ShowInExtraSmall":
				case "ShowInLarge":
				case "ShowInMedium":
					// The responsive flags matter only for the Modern generator, which is the only
					// one that emits responsive classes.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Modern;
				case "ShowActionOnlyIfAvailable":
					// Shown for an action whose ActionsNode parent sits in a grid, or for a combo
					// action one level deeper in such an ActionsNode.
					if ((this.Parent as ActionsNode) != null && this.Parent.Parent is BaseGridNode)
					{
						return true;
					}
					return (this.Parent as ComboNode) != null
						&& this.Parent.Parent is ActionsNode
						&& this.Parent.Parent.Parent is BaseGridNode;
				case "Position":
					// Position and Region are complementary under an ActionsNode: grid actions get
					// Position, the others get Region, and neither shows under any other parent.
					return (this.Parent as ActionsNode) != null && this.Parent.Parent is BaseGridNode;
				case "Region":
					return (this.Parent as ActionsNode) != null && !(this.Parent.Parent is BaseGridNode);
				case "ImageColumnWidth":
					// Reads Type from the bag being edited rather than this.Type, so the
					// visibility follows a type change before it is stored.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						&& (this.Parent as GridColumnsNode) != null;
				default: break;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			// Only Type gets its own rule; every Theme value is accepted and other properties go
			// to the base class.
			switch (propertyName)
			{
				case "Type":
					// A Button under grid columns is rejected, matching the exception thrown by
					// the grid generation paths.
					return !((ActionTypeEnum)value == ActionTypeEnum.Button && Parent is GridColumnsNode);
				case "Theme":
					return true;
				default:
					return base.IsValid(propertyName, propertyBag, value);
			}
		}

		public override string InternalCaption
		{
			// Uses the internal name as the caption and falls back to the base caption when the
			// name is null or empty.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}

		/// <summary>
		/// Gets the web form for the node.
		/// </summary>
		/// <param name="webFormPart">The web panel part to get the the web form.</param>
		/// <returns>System.String.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetWebForm(WebFormPart webFormPart)
		{
			// Produces markup for the non-abstract form; combo actions yield an empty string here,
			// while GetAbstractWebForm throws for them.
			StringBuilder result = new StringBuilder();
			if (Parent as ComboNode is ComboNode)
			{
				return result.ToString();
			}

			Dictionary<string, object> attributes;
			// Actions in grid columns become a grid variable column with attributes chosen by
			// type.
			if (Parent as GridColumnsNode is GridColumnsNode)
			{
				attributes = new Dictionary<string, object>();
				switch (this.Type)
				{
					case ActionTypeEnum.Text:
						// LocalRule events use the event name resolved from id "Event"; any other
						// EventType uses "Enter".
						attributes.Add("eventGX", EventType == EventType.LocalRule ? this.GetEventNameFromId("Event") : "Enter");
						attributes.Add("ColReadOnly", true);
						attributes.Add("ReturnOnClick", ReturnOnClick);
						break;
					case ActionTypeEnum.Image:
						// A fixed width is set and auto-resize turned off only when
						// ImageColumnWidth is above zero.
						if (ImageColumnWidth > 0)
						{
							attributes.Add("ColAutoResize", false);
							attributes.Add("ColWidth", ImageColumnWidth);
						}
						attributes.Add("eventGX", EventType == EventType.LocalRule ? this.GetEventNameFromId("Event") : "Enter");
						attributes.Add("ReturnOnClick", ReturnOnClick);
						if (AlternateText != null)
						{
							attributes.Add("alt", AlternateText);
						}
						break;
					case ActionTypeEnum.Button:
						// Buttons cannot be grid columns; this matches the IsValid rule for Type.
						throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
					default:
						return result.ToString();
				}
				result.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, attributes));
				return result.ToString();
			}

			// Outside grids each type maps to its own helper: Text to a read-only variable, Image
			// to an image control, Button to a button.
			ActionTypeEnum type = this.Type;
			string actionTheme;
			switch (type)
			{
				case ActionTypeEnum.Text:
					// Only the Text branch allows a null Theme, turning it into an empty class
					// name.
					actionTheme = Theme != null ? Theme.ToString() : string.Empty;
					attributes = new Dictionary<string, object>
					{
						{ "eventGX", EventType == EventType.LocalRule ? this.GetEventNameFromId("Event") : "Enter" },
						{ "ReadOnly", true },
						{ "title", Tooltip }
					};
					result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Action"), actionTheme, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, attributes));
					break;
				case ActionTypeEnum.Image:
					actionTheme = Theme.ToString();
					var imageReferenced = Image;
					string imageName = string.Empty;
					// The image name is the resolved image object's entity key; it stays empty
					// when no image is referenced or the reference does not resolve to an Image.
					if (imageReferenced != null)
					{
						var image = imageReferenced.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
						if (image != null)
						{
							imageName = ((Jalnora.Udm.Framework.Entity)image).Key.ToString();
						}
					}
					attributes = new Dictionary<string, object>();
					if (AlternateText != null)
					{
						attributes.Add("alt", AlternateText);
					}
					result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), actionTheme, imageName, EventType == EventType.LocalRule ? this.GetEventNameFromId("Event") : "Enter", Tooltip, attributes));
					break;
				case ActionTypeEnum.Button:
					actionTheme = Theme.ToString();
					attributes = new Dictionary<string, object>
					{
						{ "title", Tooltip },
					};
					// The button's label comes from Caption and its tooltip is passed as the title
					// attribute.
					result.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("ActionControl"), actionTheme, Caption, EventType == EventType.LocalRule ? this.GetEventNameFromId("Event") : "Enter", attributes));
					break;
				default:
					break;
			}
			return result.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateActionInGrid()
		{
			// Mirrors the grid branch of GetWebForm but adds responsive ColumnClass values and,
			// for Text, the column visibility.
			StringBuilder result = new StringBuilder();
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			ActionTypeEnum type = Type;

			switch (type)
			{
				case ActionTypeEnum.Text:
					attributes.Add("eventGX", EventType == EventType.LocalRule ? this.GetEventNameFromId("Event") : "Enter");
					attributes.Add("ColReadOnly", true);
					attributes.Add("ReturnOnClick", ReturnOnClick);
					attributes.Add("ColVisible", Visible);
					// The responsive column classes for the four size flags are joined with single
					// spaces into one attribute value.
					attributes.Add("ColumnClass", string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray()));
					break;
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						attributes.Add("ColAutoResize", false);
						attributes.Add("ColWidth", ImageColumnWidth);
					}
					attributes.Add("eventGX", EventType == EventType.LocalRule ? this.GetEventNameFromId("Event") : "Enter");
					attributes.Add("ReturnOnClick", ReturnOnClick);
					attributes.Add("ColumnClass", string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray()));
					if (AlternateText != null)
					{
						attributes.Add("alt", AlternateText);
					}
					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
				default:
					// Unknown types yield an empty string rather than an exception.
					return result.ToString();
			}
			result.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", (Jalnora.Genexus.Common.Helpers.ControlInfo)null, attributes));
			return result.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateActionOutsideGrid()
		{
			// Builds a single control for actions outside grids, adding a responsive class to the
			// theme.
			ActionTypeEnum type = Type;
			string actionTheme;
			Dictionary<string, object> attributes;
			switch (type)
			{
				case ActionTypeEnum.Text:
					actionTheme = Theme != null ? Theme.ToString() : string.Empty;
					// The theme and the responsive class are joined by a space; with a null Theme
					// the result starts with that space.
					actionTheme = actionTheme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					attributes = new Dictionary<string, object>()
								 {
									 { "eventGX", EventType == EventType.LocalRule ? this.GetEventNameFromId("Event") : "Enter" },
									 { "ReadOnly", true },
									 { "title", Tooltip },
									 { "labelPosition", "None" }
								 };
					// labelPosition "None" keeps the read-only variable from rendering a label.
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("Action"), actionTheme, "", (Jalnora.Genexus.Common.Helpers.ControlInfo)null, attributes);
				case ActionTypeEnum.Image:
					actionTheme = Theme.ToString();
					actionTheme = actionTheme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					var imageReferenced = Image;
					// alternate receives the resolved image's entity key, as imageName does in
					// GetWebForm, and is passed to the image helper.
					string alternate = string.Empty;
					if (imageReferenced != null)
					{
						var image = imageReferenced.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
						if (image != null)
						{
							alternate = ((Jalnora.Udm.Framework.Entity)image).Key.ToString();
						}
					}
					// This branch uses the event name from id "Event" without checking EventType.
					attributes = new Dictionary<string, object>()
								 {
									 { "eventGX", this.GetEventNameFromId("Event") },
									 { "title", Tooltip }
								 };
					if (AlternateText != null)
					{
						attributes.Add("alt", AlternateText);
					}
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), actionTheme, alternate, attributes);
				case ActionTypeEnum.Button:
					actionTheme = Theme.ToString();
					actionTheme = actionTheme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					attributes = new Dictionary<string, object>()
								 {
									 { "title", Tooltip }
								 };
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("ActionControl"), actionTheme, Caption, EventType == EventType.LocalRule ? this.GetEventNameFromId("Event") : "Enter", attributes);
				default:
					// Unknown types return null, unlike the empty string from the in-grid path.
					return null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Actions in a combo have no standalone markup in the abstract form, so this path
			// throws instead.
			if (Parent as ComboNode is ComboNode)
			{
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			else if ((Parent as GridColumnsNode) != null)
			{
				return GenerateActionInGrid();
			}
			else
			{
				return GenerateActionOutsideGrid();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			// Emits a line such as "&<variable>.ColumnHeaderClass = ThemeClass:A + !" " +
			// ThemeClass:B"; responsive classes are computed only for the Modern generator, so
			// other generators leave the list empty.
			var variableName = "&" + GetVariableNameFromId("Action");
			List<string> classes = new List<string>();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Modern)
			{
				classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			string classesCode = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(variableName + ".ColumnHeaderClass = " + classesCode);
		}

		/// <summary>  
		/// Método que genera el código de las rows  
		/// </summary>
		/// <param name="sb"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// Builds the same class expression as the header method but assigns ColumnClass.
			var variableName = "&" + GetVariableNameFromId("Action");
			List<string> classes = new List<string>();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Modern)
			{
				classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// The row class goes after the responsive classes, e.g. classes [A] with rowClass
			// "Odd" give "ThemeClass:A + !" " + ThemeClass:Odd"; a null or empty rowClass adds
			// nothing.
			if (!String.IsNullOrEmpty(rowClass))
			{
				classes.Add(rowClass);
			}
			string classesCode = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(variableName + ".ColumnClass = " + classesCode);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			var type = Type;
			switch (type)
			{
				// Button and Image check the Visible of the control named from "ActionControl",
				// Text checks its variable, matching ControlName outside grids.
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return this.GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
				default:
					// Any other type throws with the internal name in the message.
					throw new NotImplementedException(string.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool HasConditionalVisibility()
		{
			string expression = null;
			ConditionType condition = Condition;
			// The condition's expression text is the data of its parseable string; a null
			// condition leaves it null.
			if (condition != null)
			{
				expression = ((Jalnora.Genexus.Common.CustomTypes.ParseableString)condition).Data;
			}

			// A non-empty condition or enabled security always makes visibility conditional.
			if (!String.IsNullOrEmpty(expression) || HasSecurityEnabled)
			{
				return true;
			}
			// When EffectiveRowSelection reports NoSelection, ShowActionOnlyIfAvailable is ignored
			// and the result is false.
			if (EffectiveRowSelection() == RowSelectionType.NoSelection)
			{
				return false;
			}
			return ShowActionOnlyIfAvailable;
		}

		internal override string ControlName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				switch (this.Type)
				{
					case ActionTypeEnum.Image:
						{
							// Image actions in grid columns are variables, so they are referenced
							// with "&"; elsewhere they are controls.
							if (this.Parent as GridColumnsNode is GridColumnsNode)
							{
								return $"&{this.GetVariableNameFromId("Action")}";
							}
							return this.GetControlNameFromId("ActionControl");
						}
					case ActionTypeEnum.Button:
						{
							return this.GetControlNameFromId("ActionControl");
						}
					case ActionTypeEnum.Text:
						{
							return $"&{this.GetVariableNameFromId("Action")}";
						}
					default:
						{
							// Any type other than Image, Button or Text throws, naming the type.
							throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, this.Type));
						}
				}
			}
		}

		internal override string VariableInternalId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// "Action" is the id passed to GetVariableNameFromId throughout this class.
				return "Action";
			}
		}

		/// <summary>
		/// True if action belongs to a combo
		/// </summary>
		public override bool IsComboAction
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return Parent as ComboNode is ComboNode;
			}
		}

		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// An action directly in grid columns, or in a combo that is directly in grid
				// columns, returns its nearest BaseGridNode ancestor.
				if (this.Parent as Nodes.GridColumnsNode is Nodes.GridColumnsNode)
				{
					return base.GetParent<BaseGridNode>();
				}
				else if (this.Parent as Nodes.ComboNode is Nodes.ComboNode
					&& this.Parent.Parent as Nodes.GridColumnsNode is Nodes.GridColumnsNode)
				{
					return base.GetParent<BaseGridNode>();
				}
				// Otherwise the nearest FreeStyleSection ancestor's grid is returned; the result
				// is null when there is no such section.
				var freeStyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSection != null)
				{
					return freeStyleSection.GetParent<BaseGridNode>();
				}
				return null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("ContainerTable");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19952;
		}
	}

}
