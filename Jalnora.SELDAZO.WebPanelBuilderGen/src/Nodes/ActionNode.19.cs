/*
 * Represents one action in a web panel designer tree: it holds the action's properties, gives the
 * designer their defaults, value lists, visibility and validity through the resolver overrides,
 * and renders the action as form markup. The parent node decides almost every branch. Under a
 * GridColumnsNode the action becomes a grid column variable; under an ActionGroupNode GetWebForm
 * yields nothing and GetAbstractWebForm refuses it; anywhere else it renders as a standalone text
 * variable, image or button. GetAbstractWebForm dispatches to GenerateActionInGrid or to the
 * private GenerateActionOutsideGrid, which gathers node state and passes it to the public static
 * overload. The four ShowIn flags take their defaults in a chain from large down to extra small,
 * and together with MoveToOverflowMenu they feed the responsive CSS classes used during
 * generation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Templates;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;
using LanviRa.Utils.Strings;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef declares a hidden table control with id "ContainerTable", the same id
	/// GetTableContainerControlName passes to GetControlNameFromId, so both refer to the one
	/// container name built from InternalName.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName"),
	ControlDef("ContainerTable", ControlType_Enum.TableControl, ControlVisibilityType_Enum.Hidden, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction,
		IInitialize,
		IWebFormAction
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Override Action Node type
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			// Read from the property bag under "Type"; when unset, GetDefaultValue supplies Text
			// under a GridColumnsNode, otherwise the parent ActionsNode's default or Button, and
			// IsValid refuses Button under grid columns.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<ActionTypeEnum>("Type"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Type", value); }
		}

		///////////////////////////////////////////////////
		// public new properties
		///////////////////////////////////////////////////

		#region new properties


		/// <summary>
		/// New prop
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			// Unlike the other properties, this value is stored through
			// ElementRelativePositionProperty on Attributes rather than by name;
			// InternalValidateData passes this node to the same property class to emit its
			// warning.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
		}



		/// <summary>
		/// New prop
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("Type")]
		[Description("Class")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType Theme
		{
			// Read through GetClassType rather than plain GetPropertyValue; when unset, the
			// default comes from GetThemeDefaultValue, and IsValid accepts any value.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetClassType(this, "Theme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// New prop
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[NodePropertyDefinition]
		public uint ImageColumnWidth
		{
			// The default comes from the designer settings' ImageActionColumnWidth; it is only
			// visible for Image actions under grid columns, and zero means no fixed width is
			// written, so the column keeps auto-resizing.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<uint>("ImageColumnWidth"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ImageColumnWidth", value); }
		}

		/// <summary>
		/// New prop
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Position")]
		[Category("Layout")]
		public Region_Enum Region
		{
			// Visible only when the parent is an ActionsNode that is not directly inside a grid;
			// otherwise IsVisibleProperty hides it.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<Region_Enum>("Region"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// New prop
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		public string Position
		{
			// The choices come from GetValues, which reads the regions offered by the form's
			// layout object; the property is visible only for actions in an ActionsNode directly
			// under a grid, where the value "Downloads Section" switches the Button theme default
			// to the export action's class.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("Position"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Position", value); }
		}
		/// <summary>
		/// New prop
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		[Category("Layout")]
		public string MoveToOverflowMenu
		{
			// Defaults to "Never" and is visible only under grid columns; there, any other value
			// hides the four ShowIn flags, and the chosen value is passed to the responsive column
			// class helper.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("MoveToOverflowMenu"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("MoveToOverflowMenu", value); }
		}

		/// <summary>
		/// New prop
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		public bool ReturnOnClick
		{
			// Copied into the grid column attributes for both Text and Image actions; it is hidden
			// when the action sits in an action group.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<bool>("ReturnOnClick"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// New prop
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			// When unset it takes whatever ShowInSmall resolves to; like the other three flags, it
			// is visible only for the GXNETAngular generator.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}


		/// <summary>
		/// New prop
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			// When unset it takes whatever ShowInMedium resolves to, so an explicit ShowInMedium
			// also flows on into ShowInExtraSmall.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<bool>("ShowInSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInSmall", value); }
		}


		/// <summary>
		/// New prop
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			// When unset it takes ShowInLarge's value; this is the link that carries a user's
			// choice for large screens down the chain.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<bool>("ShowInMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInMedium", value); }
		}

		/// <summary>
		/// New prop
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			// Head of the default chain, defaulting to true: setting only ShowInLarge to false
			// makes Medium default to false, then Small, then ExtraSmall, while any flag set
			// explicitly breaks the chain from that size down.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<bool>("ShowInLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInLarge", value); }
		}


		/// <summary>
		/// Indicates if content must be shown only if associated to this action, the user has permission
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowActionOnlyIfAvailable
		{
			// The default comes from the designer setting ShowActionsOnlyIfAvailable; it is
			// visible only for grid-level actions, and HasConditionalVisibility uses it as its
			// final fallback.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}



		#endregion

		///////////////////////////////////////////////////
		// public methods
		///////////////////////////////////////////////////			

		/// <summary>
		/// Given property, return list of values in a combo format
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{

			// Only Position and MoveToOverflowMenu have value lists; any other name gets an empty
			// sequence rather than null.
			switch (propertyName)
			{

				case "Position":
					LayoutObject layoutObject = null;
					WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
					// The GXNETAngular generator uses the responsive layout object and the other
					// generators use the plain one; both are fetched from LayoutObjectCache by
					// entity key and the form's model.
					if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.GXNETAngular)
						layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					else
						layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
					// Each region string serves as both the stored value and the displayed text.
					return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));

				case "MoveToOverflowMenu":
					return Jalnora.SELDAZO.Common.CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
				default:
					return Enumerable.Empty<ValuesItem>();
			}			

		}

		/// <summary>
		///  Override GetDefaultValue.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="properties"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Each handled case returns true except Theme, which reports whether a default was
			// found; names not listed here go to the base class.
			switch (propertyName)
			{
				case "ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;

				case "MoveToOverflowMenu":
					value = "Never";
					return true;

				case "ImageColumnWidth":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;

				// Reads the already-resolved ShowInLarge from the bag being edited, so the default
				// follows the user's setting for the next larger size.
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;

				// For Image actions the tooltip defaults to InternalName with a space inserted at
				// each lowercase-to-uppercase boundary, e.g. "DeleteRecord" becomes "Delete
				// Record"; other types get an empty tooltip.
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;

				// A null default returns false here without calling the base, so the property is
				// reported as having no default.
				case "Theme":
					value = this.GetThemeDefaultValue();
					return value != null;

				// Resolution order: Text under grid columns; otherwise the parent ActionsNode's
				// GetDefaultActionType, and Button if the parent is not an ActionsNode or that
				// call yields null. This case always returns true.
				case "Type":
					value = null;
					if (this.Parent is GridColumnsNode)
						value = ActionTypeEnum.Text;
					else
					{
						if (this.Parent is ActionsNode)
							value = ((ActionsNode)this.Parent).GetDefaultActionType();
						if (value == null)
							value = ActionTypeEnum.Button;
					}
					return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Returns the default value for the Theme property
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetThemeDefaultValue()
		{
			// The first attempt asks the parent ActionsNode for the class the layout defines for
			// this node's Type; the fallback switch below uses GetEffectiveActionType instead.
			object defValue = null;
			if (this.Parent is ActionsNode)
			{
				ActionsNode actionsNode = this.Parent as ActionsNode;
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						defValue = actionsNode.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						defValue = actionsNode.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						defValue = actionsNode.GetLayoutDefinedTextClassValue();
						break;
				}
			}

			// Reached when there is no ActionsNode parent or the layout defines no class for the
			// type.
			if (defValue == null)
			{
				switch (this.GetEffectiveActionType())
				{
					case ActionTypeEnum.Text:
						defValue = new ClassType(this.Model, string.Empty);
						break;
					case ActionTypeEnum.Image:
						defValue = new ClassType(this.Model, "Image_Action");
						break;
					case ActionTypeEnum.Button:
						// Button defaults: inside a grid's ActionsNode placed in "Downloads
						// Section" it takes the export standard action's button class (a null name
						// when no export action is configured); otherwise GXNETAngular and the
						// other generators each get their own fixed class name.
						if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode) && this.Position == "Downloads Section")
						{
							IStandardAction exportAction = GlobalSettings.ExportStandardAction;
							defValue = new ClassType(this.Model, exportAction != null ? exportAction.ButtonClass : null);
						}
						else if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXNETAngular)
							defValue = new ClassType(this.Model, "LanviRaButton_MainAction");
						else
							defValue = new ClassType(this.Model, "Button_Standard");
						break;
				}
			}
			return defValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Names not listed fall through to the base visibility rules.
			switch (propertyName)
			{
				case "MoveToOverflowMenu":
					// The overflow menu applies only to actions rendered as grid columns.
					return (this.Parent is GridColumnsNode);

				case "Region":
					if (this.Parent is ActionsNode)
						return !(this.Parent.Parent is BaseGridNode);
					return false;

				case "Theme":
				case "ReturnOnClick":
				case "Type":
					// Hidden for group members, because GetWebForm emits nothing for them and
					// GetAbstractWebForm refuses them.
					return !(this.Parent is ActionGroupNode);

				case "ShowInMedium":
				case "ShowInExtraSmall":
				case "ShowInLarge":
				case "ShowInSmall":
					// The ShowIn flags matter only for the GXNETAngular generator; outside grid
					// columns they are always shown, and inside them only while the action stays
					// out of the overflow menu.
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GXNETAngular)
						return false;
					if (!(this.Parent is GridColumnsNode))
						return true;
					return this.MoveToOverflowMenu == "Never";

				case "ShowActionOnlyIfAvailable":
					if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode))
						return true;
					// Visible for an ActionsNode directly under a grid, or for an action group
					// whose ActionsNode parent is directly under a grid; deeper nesting hides it.
					return (this.Parent is ActionGroupNode) && (this.Parent.Parent is ActionsNode) && (this.Parent.Parent.Parent is BaseGridNode);

				case "ImageColumnWidth":
					// Reads Type from the bag being edited rather than this.Type, so the check
					// follows a type change before it is stored.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return false;
					return (this.Parent is GridColumnsNode);

				case "Position":
					return (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);

				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			// Names not listed fall through to the base validation.
			switch (propertyName)
			{
				case "Theme":
					return true;
				case "Type":
					// Button is the one type refused under grid columns; the grid generators throw
					// PELRETECButtonActionNotAllowedInGrid if it gets through.
					if ((ActionTypeEnum)value == ActionTypeEnum.Button)
						return !(this.Parent is GridColumnsNode);
					return true;
			}
			return base.IsValid(propertyName, propertyBag, value);
		}
		///////////////////////////////////////////////////
		// protected methods
		///////////////////////////////////////////////////

		#region protected methods

		/// <summary>
		/// custom ValidateData
		/// </summary>
		/// <param name="output"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// This only adds a possible warning to output and always returns true, so this
			// override never fails validation on its own.
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}

		#endregion

		public override string InternalCaption
		{
			get
			{
				// An empty or null InternalName falls back to the base caption.
				if (!string.IsNullOrEmpty(this.InternalName))
					return this.InternalName;

				return base.InternalCaption;
			}
		}

		#region IWebFormAction Members
		/// <summary>
		/// The interface id is Name, whereas GetName returns InternalName.
		/// </summary>
		string IWebFormAction.Id { get { return this.Name; } }
		/// <summary>
		/// Every action node reports that it should be generated, whatever its parent.
		/// </summary>
		bool IWebFormAction.ShouldBeGenerated { get { return true; } }

		#endregion

		#region IWebFormGenerator Members


		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetWebForm(WebFormPart webFormPart)
		{
			// Each branch appends at most one control, so the builder holds one fragment or stays
			// empty.
			StringBuilder sb = new StringBuilder();

			// Action group members contribute an empty string instead of throwing.
			if (this.Parent is ActionGroupNode)
				return sb.ToString();

			string theme = string.Empty;
			Dictionary<string, object> attributes;

			// Grid column path: Text and Image become grid variables and Button throws, so nothing
			// else is rendered here.
			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				switch (this.Type)
				{
					case ActionTypeEnum.Text:
						// The pattern used throughout: startup-event actions fire their own named
						// event from GetEventNameFromId("Event"), and every other action fires
						// "Enter".
						dict["eventGX"] = EventType == EventType_Enum.StartupEvent ? GetEventNameFromId("Event") : "Enter";
						dict["ColReadOnly"] = true;
						dict["ReturnOnClick"] = this.ReturnOnClick;
						sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, (ControlInfo)null, dict));
						break;

					case ActionTypeEnum.Image:
						// With a zero width no width or resize attribute is written, and the
						// column keeps its default auto-resize.
						if (this.ImageColumnWidth > 0)
						{
							dict["ColAutoResize"] = false;
							dict["ColWidth"] = this.ImageColumnWidth;
						}
						dict["eventGX"] = EventType == EventType_Enum.StartupEvent ? GetEventNameFromId("Event") : "Enter";
						dict["ReturnOnClick"] = this.ReturnOnClick;
						if (this.AlternateText != null)
							dict.Add("alt", this.AlternateText);
						sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, (ControlInfo)null, dict));
						break;

					case ActionTypeEnum.Button:
						// A Button in a grid column stops generation with a designer exception
						// instead of producing markup.
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				}
				return sb.ToString();
			}

			// Outside grids and groups: Text becomes a read-only variable, while Image and Button
			// become named controls built from the "ActionControl" id.
			switch (this.Type)
			{
				case ActionTypeEnum.Text:
					// Only the Text branch checks Theme for null, falling back to an empty class.
					if ((this.Theme != null))
						theme = this.Theme.ToString();
					else
						theme = string.Empty;
					attributes = new Dictionary<string, object>();
					attributes.Add("eventGX", EventType == EventType_Enum.StartupEvent ? GetEventNameFromId("Event") : "Enter");
					attributes.Add("ReadOnly", true);
					attributes.Add("title", this.Tooltip);
					sb.Append(WebForm.Variable(GetVariableNameFromId("Action"), theme, (ControlInfo)null, attributes));
					break;

				case ActionTypeEnum.Image:
					theme = this.Theme.ToString();
					string src = string.Empty;
					// The image source is the image object's key as a string; it stays empty when
					// there is no reference or the referenced object is not an Image.
					KBObjectReference imageReference = this.Image;
					if (imageReference != null)
					{
						Jalnora.Genexus.Common.Objects.Image image = imageReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
						if (image != null)
							src = image.Key.ToString();
					}
					attributes = new Dictionary<string, object>();
					if (this.AlternateText != null)
						attributes.Add("alt", this.AlternateText);
					// The event and tooltip are passed as separate arguments, while the alternate
					// text goes in the attribute dictionary when it is set.
					sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"),
						theme,
						src,
						EventType == EventType_Enum.StartupEvent ? GetEventNameFromId("Event") : "Enter",
						this.Tooltip,
						attributes));
					break;

				case ActionTypeEnum.Button:
					// For button only!
					theme = this.Theme.ToString();
					attributes = new Dictionary<string, object>();
					// Buttons carry the tooltip as a "title" attribute and the caption as their
					// label.
					attributes.Add("title", this.Tooltip);
					sb.Append(WebForm.Button(GetControlNameFromId("ActionControl"),
						theme,
						this.Caption,
						EventType == EventType_Enum.StartupEvent ? GetEventNameFromId("Event") : "Enter",
						attributes));
					break;
			}
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GenerateActionInGrid()
		{
			// Layout-based counterpart of the grid branch in GetWebForm: it switches on
			// GetEffectiveActionType, writes through WebLayoutHelper.SimpleGridVariable, and also
			// sets the column class and, for Text, column visibility.
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			// The column class list depends on whether the action sits in a group or is a
			// standalone grid column.
			LanviRa.Utils.Strings.CssClasses cssClasses = GetColumnClassListForAction();
			ActionTypeEnum type = GetEffectiveActionType();
			string theme = string.Empty;

			switch (type)
			{
				case ActionTypeEnum.Text:
					attributes["eventGX"] = EventType == EventType_Enum.StartupEvent ? GetEventNameFromId("Event") : "Enter";
					attributes["ColReadOnly"] = true;
					attributes["ReturnOnClick"] = this.ReturnOnClick;
					attributes["ColVisible"] = this.Visible;
					attributes["ColumnClass"] = cssClasses.GetValueForWebFormProperty();
					if (this.Theme != null)
						theme = this.Theme.ToString();
					else
						theme = string.Empty;
					// The text-action class is added to every Text action, in both this grid path
					// and the outside-grid path.
					theme = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
					sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), theme, "", (ControlInfo)null, attributes));
					break;

				case ActionTypeEnum.Image:
					if (this.ImageColumnWidth > 0)
					{
						attributes["ColAutoResize"] = false;
						attributes["ColWidth"] = this.ImageColumnWidth;
					}
					attributes["eventGX"] = EventType == EventType_Enum.StartupEvent ? GetEventNameFromId("Event") : "Enter";
					attributes["ReturnOnClick"] = this.ReturnOnClick;
					attributes["ColumnClass"] = cssClasses.GetValueForWebFormProperty();
					if (this.AlternateText != null)
						attributes.Add("alt", this.AlternateText);
					sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), this.Theme.ToString(), "", (ControlInfo)null, attributes));
					break;

				case ActionTypeEnum.Button:
					// The same exception GetWebForm throws, so both generation routes refuse
					// Button actions in grids.
					throw new Exception.WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}
			return sb.ToString();

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private LanviRa.Utils.Strings.CssClasses GetColumnClassListForAction()
		{
			// Group members get an invisible-column class, an action column class and the group's
			// own column class, plus a hover class when the general settings show grid actions on
			// row hover; other actions get responsive classes built from MoveToOverflowMenu and
			// the four ShowIn flags.
			LanviRa.Utils.Strings.CssClasses cssClasses;
			if (this.Parent is ActionGroupNode)
			{
				cssClasses = new LanviRa.Utils.Strings.CssClasses();
				cssClasses.AddClass("K2BT_InvisibleColumn");
				cssClasses.AddClass("ActionColumn");
				cssClasses.AddClass(((ActionGroupNode)this.Parent).GetGridActionColumnClass());
				if (K2BGeneralSettings.GetK2BGeneralSettings(this.Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.ShowOnOver)
					cssClasses.AddClass("ActionVisibleOnRowHover");
			}
			else cssClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model,
					this.MoveToOverflowMenu,
					this.ShowInExtraSmall,
					this.ShowInSmall,
					this.ShowInMedium,
					this.ShowInLarge);

			return cssClasses;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			// Each type adds its own responsive class to baseTheme, separated by a space, computed
			// from the four ShowIn flags; image is only read for Image, variableName only for
			// Text, and controlName only for Image and Button.
			string theme;
			string src;
			Dictionary<string, object> attributes;
			switch (actionType)
			{
				case ActionTypeEnum.Text:
					theme = baseTheme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					attributes = new Dictionary<string, object>();
					attributes.Add("eventGX", eventName);
					attributes.Add("ReadOnly", true);
					attributes.Add("title", tooltip);
					// Text actions render with no label position, so only the variable's value
					// shows.
					attributes["labelPosition"] = "None";

					return WebLayoutHelper.Variable(variableName, theme, "", (ControlInfo)null, attributes);

				case ActionTypeEnum.Image:
					theme = baseTheme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					// A null image gives an empty source rather than failing.
					if (image != null)
						src = image.Key.ToString();
					else src = string.Empty;

					attributes = new Dictionary<string, object>();
					attributes.Add("eventGX", eventName);
					attributes.Add("title", tooltip);
					if (alternateText != null)
						attributes.Add("alt", alternateText);

					// Unlike Button, the Image helper receives the event only through the
					// "eventGX" attribute.
					return WebLayoutHelper.Image(controlName, theme, src, attributes);

				case ActionTypeEnum.Button:
					// For button only!
					theme = baseTheme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					attributes = new Dictionary<string, object>();
					attributes.Add("title", tooltip);

					return WebLayoutHelper.Button(controlName, theme, caption, eventName, attributes);
				default:
					// Any type other than the three handled here yields null.
					return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateActionOutsideGrid()
		{
			// Gathers the per-type inputs; values a type does not use stay null, e.g. variableName
			// for Button and Image, and image and controlName for Text.
			Jalnora.Genexus.Common.Objects.Image image = null;
			string theme = null;
			string variableName = null;
			string controlName = null;
			string eventName = null;

			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					theme = this.Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					eventName = EventType == EventType_Enum.StartupEvent ? GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					if (this.Image != null)
						image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					// As with Button and Text, the image event here is the named event only for
					// startup-event actions.
					eventName = EventType == EventType_Enum.StartupEvent ? GetEventNameFromId("Event") : "Enter";
					theme = this.Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					// A null Theme becomes an empty string before the text-action class is added,
					// so Text tolerates a missing theme.
					theme = UniqueWordList.AddUniqueWord(this.Theme != null ? this.Theme.ToString() : string.Empty, "K2BT_TextAction");
					variableName = this.GetVariableNameFromId("Action");
					eventName = EventType == EventType_Enum.StartupEvent ? GetEventNameFromId("Event") : "Enter";
					break;
			}

			// Caption, tooltip, alternate text and the ShowIn flags are always passed; the static
			// overload picks what the type needs.
			return GenerateActionOutsideGrid(
				 this.Type,
				 theme,
				 image,
				 controlName,
				 variableName,
				 this.Caption,
				 eventName,
				 this.Tooltip,
				 this.AlternateText,
				 ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Unlike GetWebForm, which returns empty for group members, this route refuses them
			// with a designer exception.
			if (this.Parent is ActionGroupNode)
			{
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}

			if (this.Parent is GridColumnsNode)
				return GenerateActionInGrid();
			else
				return GenerateActionOutsideGrid();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{

			// Emits one event-code line assigning the column header class; for generators other
			// than GXNETAngular the class list stays empty.
			string baseId = "&" + GetVariableNameFromId("Action");
			CssClasses cssClasses = new CssClasses();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXNETAngular)
				cssClasses = GetColumnClassListForAction();
			sb.AppendLine(baseId + ".ColumnHeaderClass = " + cssClasses.GetValueForEventCodeAssignment());

		}
		/// <summary>
		///Appends to BeforeWebComponentEvent a conditional that sets the variable's class when the give condition is met 
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="rowClass"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// Builds the same class list as the header code and adds rowClass when it is not
			// empty, so the cell class combines the responsive classes with the row condition's
			// class.
			string baseId = "&" + GetVariableNameFromId("Action");
			CssClasses cssClasses = new CssClasses();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXNETAngular)
				cssClasses = GetColumnClassListForAction();
			if (!string.IsNullOrEmpty(rowClass))
				cssClasses.AddClass(rowClass);
			sb.AppendLine(baseId + ".ColumnClass = " + cssClasses.GetValueForEventCodeAssignment());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			// Text actions are checked through their "&"-prefixed variable and Image and Button
			// through their control, matching the names ControlName returns outside grids.
			switch (this.Type)
			{
				case ActionTypeEnum.Text:
					return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
				case ActionTypeEnum.Image:
				case ActionTypeEnum.Button:
					return this.GetControlNameFromId("ActionControl") + ".Visible = True";
				default:
					throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasConditionalVisibility()
		{
			// Order matters: a condition text or enabled security means yes regardless, SameRow
			// row selection means no even when ShowActionOnlyIfAvailable is set, and only then
			// does that flag decide.
			if (!(string.IsNullOrEmpty(this.GetConditionText())))
				return true;

			if (this.HasSecurityEnabled)
				return true;

			if (this.EffectiveRowSelection() == RowSelectionEnum.SameRow)
				return false;

			return this.ShowActionOnlyIfAvailable;
		}

		#endregion

		#region IWebFormContainer Members

		/// <summary>
		/// ControlName
		/// </summary>
		internal override string ControlName
		{

			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Uses the effective type, so the name matches the control that the generation
				// paths produce.
				ActionTypeEnum type = this.GetEffectiveActionType();
				switch (type)
				{
					case ActionTypeEnum.Text:
						return "&" + this.GetVariableNameFromId("Action");
					case ActionTypeEnum.Image:
						// Inside grid columns an Image is rendered as a grid variable, so its name
						// is the "&"-prefixed variable rather than a control name.
						if (this.Parent is GridColumnsNode)
							return "&" + this.GetVariableNameFromId("Action");
						else
							return this.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Button:
						return this.GetControlNameFromId("ActionControl");

					default:
						// Any other type stops with a designer exception naming the Type value.
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
				}
			}
		}

		/// <summary>
		/// Gets the variable internal ID.
		/// </summary>
		/// <value>The variable internal ID.</value>
		internal override string VariableInternalId { get { return "Action"; } }


		#endregion
		/// <summary>
		/// True if the action belongs to an action group.
		/// False, otherwise.
		/// </summary>
		public override bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// True exactly when the direct parent is an ActionGroupNode, the same case in
				// which GetWebForm emits nothing.
				return this.Parent is ActionGroupNode;
			}
		}
		/// <summary>
		/// Returns the grid that contains this action when it is a row action, null otherwise.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Because && binds tighter than ||, this reads as: parent is a GridColumnsNode, or
				// parent is an action group whose own parent is a GridColumnsNode.
				if ((this.Parent is GridColumnsNode) || (this.Parent is ActionGroupNode)
					&& ((this.Parent as ActionGroupNode).Parent is GridColumnsNode))
					return this.GetParent<BaseGridNode>();

				// Otherwise a FreeStyleSection ancestor that has a BaseGridNode above it makes
				// this a row action of that grid; with neither, the result is null.
				FreeStyleSectionNode freeStyle = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if ((freeStyle != null) && (freeStyle.GetParent<BaseGridNode>() != null))
					return freeStyle.GetParent<BaseGridNode>();
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTableContainerControlName()
		{
			// Uses the same "ContainerTable" id as the ControlDef on the class.
			return GetControlNameFromId("ContainerTable");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19952;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetName()
		{
			// Returns InternalName, unlike IWebFormAction.Id, which returns Name.
			return this.InternalName;
		}
	}
}
