/*
 * Provides the designer node for one action in a web panel form: a button, a text link or a
 * clickable image. Its settings live in the node's property bag. The resolver attributes send the
 * designer to GetDefaultValue, IsVisibleProperty, IsValid and GetValues, so defaults, visibility,
 * validity and choices change with the parent node and the action Type. Markup comes from two
 * routes. GetWebForm writes it through the WebForm helpers. GetAbstractWebForm picks
 * GenerateActionInGrid for grid columns, or else GenerateActionOutsideGrid, which gathers values
 * for its static overload. Further helpers emit grid column class statements, visibility
 * conditions and the control or variable names derived from ids.
 */
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Designers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Genexus.Common.Packages;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Commands.Bases;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Common.Helpers.Structures;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Utils.UI;
using LanviRa.Utils.Converters;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using LanviRa.Utils.Strings;
using System.Runtime.CompilerServices;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef id "ContainerTable" is the same id that GetTableContainerControlName
	/// resolves, so renaming one without the other breaks the container lookup.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof (LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties="InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Webpanel, ControlVisibilityType_Enum.Outside, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction
	{
		#region Constructor

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// The default comes from the "Type" case of GetDefaultValue. IsValid rejects Button under
		/// grid columns, and IsVisibleProperty hides this property inside a combo.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Shown only when the parent is an AttributesNode; the declared default is true.
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public override bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("NoSkip"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// The getter reads through GetClassType instead of GetPropertyValue. When no value is set,
		/// GetThemeDefaultValue supplies one that depends on the current Type.
		/// </summary>
		[Category("Appearance")]
		[Description("Class")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "Theme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}
		
		/// <summary>
		/// A value of 0 means no fixed width: both grid generators emit ColWidth and ColAutoResize
		/// only when the width is above 0. Shown only for Image actions under grid columns; the
		/// default comes from the designer settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public uint ImageColumnWidth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<uint>("ImageColumnWidth"); }			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ImageColumnWidth", value); }			
		}

		/// <summary>
		/// Shown only for actions in an ActionsNode that is not inside a grid, which is exactly
		/// where Position is hidden.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		[Description("Position")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Region_Enum>("Region"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Shown only for actions in an ActionsNode inside a grid. The allowed strings come from
		/// GetValues, that is, from the layout object's AvailableActionsRegions.
		/// </summary>
		[DefaultValue("Grid-Associated (Left)")]
		[Category("Layout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		public string Position
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Position"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Position", value); }			
		}

		/// <summary>
		/// Hidden inside a combo; passed as "ReturnOnClick" when the action is generated as a grid
		/// column.
		/// </summary>
		[Category("Prompt")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ReturnOnClick
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ReturnOnClick", value); }
		}
		
		/// <summary>
		/// The four responsive flags form a chain of defaults: ExtraSmall takes Small, Small takes
		/// Medium, Medium takes Large, and Large defaults to true. Example: set only ShowInLarge to
		/// false and leave the rest unset, and all four read false. All four are shown only with
		/// the Bootstrap generator.
		/// </summary>
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		public bool ShowInExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		/// <summary>
		/// Defaults to ShowInMedium through the chain described on ShowInExtraSmall.
		/// </summary>
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInSmall", value); }
		}

		/// <summary>
		/// Defaults to ShowInLarge, which ends the default chain.
		/// </summary>
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInLarge", value); }
		}

		/// <summary>
		/// The default comes from the ShowActionsOnlyIfAvailable designer setting.
		/// HasConditionalVisibility reads this flag only when the action has row selection.
		/// </summary>
		[Category("Grid")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool ShowActionOnlyIfAvailable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}		
		#endregion
		#region IWebFormGenerator Members
		/// <summary>
		/// Only "Position" has a value list; every other property name yields an empty sequence.
		/// Each region string is used as both the value and the display text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case "Position":
					LayoutObject layoutObject = null;
					WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
					// The Bootstrap generator reads regions from the responsive layout object;
					// every other generator reads the classic one. Both are loaded through
					// LayoutObjectCache.
					if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Bootstrap)
					{
						layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					}
					else
					{
						layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
					}
					return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
				default:
					return Enumerable.Empty<ValuesItem>();
			}
		}

		/// <summary>
		/// Returns true when this node supplies a default. Names not handled here go to the base
		/// class. For "Theme", a null result returns false, so no default is set for that case.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Theme":
					value = GetThemeDefaultValue();
					return value != null;
				case "ImageColumnWidth":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
				case "Tooltip":
					// The Tooltip default applies only to Image actions. It splits InternalName at
					// each lower-to-upper case change, so "NewCustomer" becomes "New Customer";
					// other types get an empty string.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						value = String.Empty;
					}
					return true;
				// Each responsive default reads the next larger size, which produces the chain
				// noted on the properties.
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				// Under grid columns the default is always Text. Under an ActionsNode the parent's
				// default type is used, and Button is the fallback when that yields null or the
				// parent is of another kind.
				case "Type":
					value = null;
					if (Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
						return true;
					}
					if (Parent is ActionsNode)
					{
						value = ((ActionsNode)Parent).GetDefaultActionType();
					}
					if (value == null)
					{
						value = ActionTypeEnum.Button;
					}
					return true;
				case "ShowActionOnlyIfAvailable":
					value=FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
            }
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// First asks a parent ActionsNode for the class its layout defines for the current Type.
		/// If there is none, it falls back to fixed class names: an empty class for Text, an image
		/// class for Image, and for Button a class chosen by whether the generator is Bootstrap.
		/// Any other Type gives null. Reading this.Type can itself resolve Type's default.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetThemeDefaultValue()
		{
			object theme = null;
			if (Parent is ActionsNode)
			{
				ActionsNode parentActions = Parent as ActionsNode;
				ActionTypeEnum parentTypeProperty = this.Type;
				if (parentTypeProperty == ActionTypeEnum.Button)
				{
					theme = parentActions.GetLayoutDefinedButtonClassValue();
				}
				else if (parentTypeProperty == ActionTypeEnum.Text)
				{
					theme = parentActions.GetLayoutDefinedTextClassValue();
				}
				else if (parentTypeProperty == ActionTypeEnum.Image)
				{
					theme = parentActions.GetLayoutDefinedImageClassValue();
				}
			}
			if (theme == null)
			{
				ActionTypeEnum typeProperty = this.Type;
				switch (typeProperty)
				{
					case ActionTypeEnum.Text:
						theme = new ClassType(Model, "");
						break;
					case ActionTypeEnum.Button:
						if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Bootstrap)
						{							
							theme = new ClassType(Model, "Button_Standard");
						}
						else
						{
							theme = new ClassType(Model, "LanviRaButton_MainAction");
						}
						break;
					case ActionTypeEnum.Image:
						theme = new ClassType(Model, "Image_Action");
						break;
					default:
						theme = null;
						break;
				}
			}
			return theme;
		}

		/// <summary>
		/// Visibility depends on where the node sits in the tree. Combo children hide Theme, Type
		/// and ReturnOnClick. Grid placement controls Position, Region, ImageColumnWidth and
		/// ShowActionOnlyIfAvailable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Theme":
					return !(Parent is ComboNode);
				case "Type":
					return !(Parent is ComboNode);
				case "NoSkip":
					return Parent is AttributesNode;
				case "ImageColumnWidth":
					// The width applies only to an Image action that is a grid column; the Type is
					// read from the bag being edited, not from this node.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						return Parent is GridColumnsNode;
					}
					return false;
				case "ReturnOnClick":
					return !(Parent is ComboNode);
				case "ShowInExtraSmall":
					return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
				case "ShowInSmall":
					return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
				case "ShowInMedium":
					return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
				case "ShowInLarge":
					return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
				case "ShowActionOnlyIfAvailable":
					// Two tree shapes qualify: an action directly in a grid's ActionsNode, or an
					// action in a combo inside such an ActionsNode.
					if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
					{
						return true;
					}
					return Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode;
				case "Region":
					// Region and Position are complementary under an ActionsNode. Region is for a
					// free-standing actions group, Position for a grid's group. Neither is shown
					// under any other parent.
					return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
                case "Position":
					return Parent is ActionsNode && Parent.Parent is BaseGridNode;
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		/// <summary>
		/// Theme is valid whatever its value. A Button Type is refused under grid columns, which
		/// matches the generators, which throw for a Button in a grid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Theme":
					return true;
				case "Type":
					if ((ActionTypeEnum)value == ActionTypeEnum.Button)
					{
						return !(Parent is GridColumnsNode);
					}
					return true;
				default:
					return base.IsValid(propertyName, propertyBag, value);
			}
		}
		#endregion

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		/// <summary>
		/// Inside a combo nothing is written and an empty string is returned. Under grid columns
		/// the action becomes a grid variable; elsewhere it becomes a button, a read-only variable
		/// or an image. The event is the id-derived name for a Form event and "Enter" for any other
		/// event type. A Type outside the three cases yields an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> eventProperties;
			Dictionary<string, object> controlProperties;
			ActionTypeEnum type;
			string generatedTheme;
			Image extendedImageObject;
			string imageNameToBeReferenced;
			if (Parent is ComboNode)
			{
				return sb.ToString();
			}

			// Grid cells use the variable named from the "Action" id, not a control. A Button here
			// throws, matching IsValid.
			if (Parent is GridColumnsNode)
			{
				controlProperties = new Dictionary<string, object>();
				type = this.Type;
				switch (type)
				{
					case ActionTypeEnum.Image:
						if (this.ImageColumnWidth > 0)
						{
							// Auto-resize is turned off only when a width is given, so the
							// explicit ColWidth takes effect.
							controlProperties["ColAutoResize"] = false;
							controlProperties["ColWidth"] = this.ImageColumnWidth;
						}
						controlProperties["eventGX"] = (this.EventType == ActionEventTypeEnum.Form ? this.GetEventNameFromId("Event") : "Enter");
						controlProperties["ReturnOnClick"] = this.ReturnOnClick;
						if (this.AlternateText != null)
						{
							controlProperties.Add("alt", this.AlternateText);
						}
						sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), String.Empty, true, null, controlProperties));
						break;
					case ActionTypeEnum.Text:
						controlProperties["eventGX"] = (this.EventType == ActionEventTypeEnum.Form ? this.GetEventNameFromId("Event") : "Enter");
						controlProperties["ColReadOnly"] = true;
						controlProperties["ReturnOnClick"] = this.ReturnOnClick;
						sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), String.Empty, true, null, controlProperties));
						break;
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
				}
				return sb.ToString();
			}

			type = this.Type;
			switch (type)
			{
				case ActionTypeEnum.Button:
					generatedTheme = this.Theme.ToString();
					eventProperties = new Dictionary<string, object>();
					eventProperties.Add("title", this.Tooltip);
					sb.Append(WebForm.Button(GetControlNameFromId("ActionControl"), generatedTheme, this.Caption, (this.EventType == ActionEventTypeEnum.Form ? this.GetEventNameFromId("Event") : "Enter"), eventProperties));
					break;
				case ActionTypeEnum.Text:
					// A Text action accepts a null Theme and writes an empty class in its place.
					if (this.Theme != null)
					{
						generatedTheme = this.Theme.ToString();
					}
					else
					{
						generatedTheme = String.Empty;
					}
					controlProperties = new Dictionary<string, object>();
					controlProperties.Add("eventGX", (this.EventType == ActionEventTypeEnum.Form ? this.GetEventNameFromId("Event") : "Enter"));
					controlProperties.Add("ReadOnly", true);
					controlProperties.Add("title", this.Tooltip);
					sb.Append(WebForm.Variable(GetVariableNameFromId("Action"), generatedTheme, null, controlProperties));
					break;
				case ActionTypeEnum.Image:
					generatedTheme = this.Theme.ToString();
					extendedImageObject = null;
					imageNameToBeReferenced = String.Empty;
					// The image is resolved through the model. If the reference is missing or does
					// not resolve to an Image, the image name stays empty and the control is still
					// written.
					if (this.Image != null)
					{
						extendedImageObject = this.Image.GetKBObject(this.FormDesignerPart.Model) as Image;
					}
					if (extendedImageObject != null)
					{
						imageNameToBeReferenced = extendedImageObject.Key.ToString();
					}
					eventProperties = new Dictionary<string, object>();
					if (this.AlternateText != null)
					{
						eventProperties.Add("alt", this.AlternateText);
					}
					sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), generatedTheme, imageNameToBeReferenced, (this.EventType == ActionEventTypeEnum.Form ? this.GetEventNameFromId("Event") : "Enter"), this.Tooltip, eventProperties));
					break;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds the grid column form of the action through WebLayoutHelper. Both the Text and
		/// Image cases add a ColumnClass: the responsive classes from the four Show flags, joined
		/// with spaces. Text also carries ColVisible, and its theme gets "K2BT_TextAction" through
		/// UniqueWordList.AddUniqueWord. A Button throws, as in GetWebForm.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateActionInGrid()
		{
			StringBuilder generatedCode = new StringBuilder();
			Dictionary<string, object> properties = new Dictionary<string, object>();
			switch (this.Type)
			{
				case ActionTypeEnum.Text:
					properties["eventGX"] = (this.EventType == ActionEventTypeEnum.Form ? this.GetEventNameFromId("Event") : "Enter");
					properties["ColReadOnly"] = true;
					properties["ReturnOnClick"] = this.ReturnOnClick;
					properties["ColVisible"] = this.Visible;
					properties["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
					string textActionTheme = (this.Theme != null ? this.Theme.ToString() : String.Empty);
					string textActionButtonTheme = UniqueWordList.AddUniqueWord(textActionTheme, "K2BT_TextAction");
					generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), textActionButtonTheme, "", null, properties));
					break;
				case ActionTypeEnum.Image:
					if (this.ImageColumnWidth > 0)
					{
						properties["ColAutoResize"] = false;
						properties["ColWidth"] = this.ImageColumnWidth;
					}
					properties["eventGX"] = (this.EventType == ActionEventTypeEnum.Form ? this.GetEventNameFromId("Event") : "Enter");
					properties["ReturnOnClick"] = this.ReturnOnClick;
					properties["ColumnClass"] = String.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
					if (this.AlternateText != null)
						properties.Add("alt", this.AlternateText);
					generatedCode.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, properties));
					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
			}
			return generatedCode.ToString();
		}
		
		/// <summary>
		/// Adds a space and one responsive class, built from the four flags, to baseTheme; the
		/// class helper depends on the type. Example: baseTheme "A" with helper result "B" gives "A
		/// B". Button gets a title. Text becomes a read-only variable with labelPosition "None".
		/// Image uses the image key as its name, or an empty name when image is null. Any other
		/// type returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText,
			bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			Dictionary<string, object> properties; 
			string theme = baseTheme;
			string imageName=String.Empty;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					theme += " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass (ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					properties = new Dictionary<string, object>();
					properties.Add("title", tooltip);
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(controlName, theme, caption, eventName, properties);
				case ActionTypeEnum.Text:
					theme += " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass (ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					properties = new Dictionary<string, object>();
					properties.Add("eventGX", eventName);
					properties.Add("ReadOnly", true);
					properties.Add("title", tooltip);
					properties["labelPosition"] = "None";
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(variableName, theme, "", null, properties);
				case ActionTypeEnum.Image:
					theme += " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass (ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					if (image != null)
					{
						imageName = image.Key.ToString();
					}
					properties = new Dictionary<string, object>();
					properties.Add("eventGX", eventName);
					properties.Add("title", tooltip);
					if(alternateText!=null)
						properties.Add("alt", alternateText);
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(controlName, theme, imageName, properties);
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateActionOutsideGrid()
		{
			// Only the inputs the chosen Type needs are filled. Button and Image set controlName,
			// Text sets variableName, and only Image sets image. The rest stay null, and the
			// static overload does not read them for that type.
			String theme = null, controlName = null, variableName = null, eventName = null;
			Image image = null;
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					theme = this.Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					eventName = this.EventType == ActionEventTypeEnum.Form ? this.GetEventNameFromId("Event") : "Enter";
					break;
				// As for Button and Text, the image event name is taken from the id only for a
				// Form event; any other event type triggers "Enter".
				case ActionTypeEnum.Image:
					if(this.Image!=null)
					{
						image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Image;
					}
					eventName = this.EventType == ActionEventTypeEnum.Form ? this.GetEventNameFromId("Event") : "Enter";
					theme = this.Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					// Text tolerates a null Theme here, as in GetWebForm, before "K2BT_TextAction"
					// is added.
					theme = UniqueWordList.AddUniqueWord((this.Theme != null ? this.Theme.ToString() : String.Empty), "K2BT_TextAction");
					variableName = GetVariableNameFromId("Action");
					eventName = this.EventType == ActionEventTypeEnum.Form ? this.GetEventNameFromId("Event") : "Enter";
					break;
			}
			return GenerateActionOutsideGrid(this.Type, theme, image, controlName, variableName, this.Caption, eventName, this.Tooltip, this.AlternateText, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
		}

		/// <summary>
		/// Unlike GetWebForm, which returns an empty string for a combo child, this throws. Callers
		/// must not ask for the markup of actions inside combos.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is ComboNode)
			{
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}

			if (Parent is GridColumnsNode)
			{
				return GenerateActionInGrid();
			}

			return GenerateActionOutsideGrid();
		}

		/// <summary>
		/// Emits one statement that sets the column header class. Example: with responsive classes
		/// a and b the line is &amp;V.ColumnHeaderClass = ThemeClass:a + !" " + ThemeClass:b, where
		/// V is the "Action" variable name. Without Bootstrap the list is empty, so the line ends
		/// right after the "= ".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string themeClassVar;
			List<string> conditionalClasses;
			string generatedThemeExpression;
			themeClassVar = "&" + this.GetVariableNameFromId("Action");
			conditionalClasses = new List<string>();
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap)
			{
				conditionalClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			generatedThemeExpression = String.Join(" + !\" \" + ", conditionalClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(String.Concat(themeClassVar, ".ColumnHeaderClass = ", generatedThemeExpression));
		}

		/// <summary>
		/// Same statement shape as the header, but for ColumnClass. A non-empty rowClass is
		/// appended last. Example: without Bootstrap and with rowClass "R", the line is
		/// &amp;V.ColumnClass = ThemeClass:R.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string themeClassVar;
			string generatedThemeExpression;
			themeClassVar = "&" + this.GetVariableNameFromId("Action");
			List<string> conditionalClasses = new List<string>();
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap)
			{
				conditionalClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			if (!string.IsNullOrEmpty(rowClass))
			{
				conditionalClasses.Add(rowClass);
			}
			generatedThemeExpression = String.Join(" + !\" \" + ", conditionalClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(String.Concat(themeClassVar, ".ColumnClass = ", generatedThemeExpression));
		}

		/// <summary>
		/// Button and Image are tested through their control, Text through its "&amp;" variable.
		/// Any other Type throws NotImplementedException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum type = this.Type;
			switch (type)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return this.GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
				default:
					throw new NotImplementedException(string.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

		/// <summary>
		/// An action has conditional visibility when it has a non-empty string condition or
		/// security enabled. Otherwise the answer is false when the effective row selection is 0,
		/// and ShowActionOnlyIfAvailable when it is not. Condition data that is not a string counts
		/// as empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasConditionalVisibility()
		{
			object conditionData = Condition != null ? Condition.Data : null;
			if (!string.IsNullOrEmpty(conditionData as string) || this.HasSecurityEnabled)
			{
				return true;
			}
			if (this.EffectiveRowSelection() == 0)
			{
				return false;
			}
			return this.ShowActionOnlyIfAvailable;
		}

		/// <summary>
		/// An Image under grid columns is addressed as the "&amp;" variable, because the grid
		/// generators emit it as a grid variable. Outside grids it is the control. Any Type outside
		/// the three cases throws.
		/// </summary>
		internal override string ControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				switch (this.Type)
				{
					case ActionTypeEnum.Image:
						if (Parent is GridColumnsNode) {return "&" + this.GetVariableNameFromId("Action");} else { return this.GetControlNameFromId("ActionControl");}
					case ActionTypeEnum.Button:
						return this.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return "&" + this.GetVariableNameFromId("Action");
					default:
						throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, this.Type));
				}
			}
		}

		/// <summary>
		/// This id is the one passed to GetVariableNameFromId throughout this class.
		/// </summary>
		internal override string VariableInternalId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return "Action"; }
		}

		public override bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Parent is ComboNode; }
		}

		/// <summary>
		/// Returns the owning grid when the action is a grid column, sits in a combo that is a grid
		/// column, or lies below a FreeStyleSection ancestor; the last case uses the section's
		/// grid. Returns null otherwise.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				if (Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();

				if (Parent is ComboNode && Parent.Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();

				FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");

				if (freeStyleSection != null)
				{
					return freeStyleSection.GetParent<BaseGridNode>();
				}
				return null;
			}
		}
		
		/// <summary>
		/// Resolves the same "ContainerTable" id declared in the class's ControlDef attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("ContainerTable");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19952;
		}
	}
}
