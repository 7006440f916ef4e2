/*
 * Defines the designer node for a single web panel action and turns it into form markup and event
 * code. Its properties get their defaults, visibility and validity from overrides that branch on
 * the node's parent: grid columns, an actions container, a combo, or attributes. Markup is built
 * on two paths. GetWebForm uses the WebForm helpers directly. GetAbstractWebForm dispatches to
 * GenerateActionInGrid or GenerateActionOutsideGrid, and the latter funnels into a static overload
 * that appends responsive classes. Most outputs depend on Type and on whether the root WebFormNode
 * uses the responsive generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using LanviRa.Utils.Strings;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Utils = Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Panels.Base;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef declares a design-only container table whose name template embeds
	/// InternalName; GetTableContainerControlName resolves it through the id "ContainerTable".
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Design, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetValues
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) :
			base(parent, formDesignerPart)
		{
		}

		#region Node defintiion

		/// <summary>
		/// Its default comes from the "Type" case of GetDefaultValue: Text under grid columns, the
		/// actions container's choice, or Button. IsValid rejects Button under grid columns, and
		/// IsVisibleProperty hides Type under a combo.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[NodePropertyDefinition]
		public override ActionTypeEnum Type
		{
			get { return base.GetPropertyValue<ActionTypeEnum>("Type"); }
			set { base.SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Defaults to true; IsVisibleProperty shows it only when the parent is an AttributesNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public override bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { base.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Read through GetClassType rather than GetPropertyValue. Its default comes from
		/// GetThemeDefaultValue, which switches on Type, so the default and valid resolvers name
		/// "Type".
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[Category("Appearance")]
		[Description("Class")]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
		/// <summary>
		/// The default is the designer settings' ImageActionColumnWidth. A value of 0 leaves the
		/// column auto-sized, because both grid generators set ColAutoResize and ColWidth only when
		/// the width is greater than 0.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		public uint ImageColumnWidth
		{
			get { return base.GetPropertyValue<uint>("ImageColumnWidth"); }
			set { base.SetPropertyValue("ImageColumnWidth", value); }
		}
		/// <summary>
		/// Shown only for actions inside an ActionsNode whose own parent is not a grid; Position
		/// covers the grid case, so the two are never visible together.
		/// </summary>
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Description("Position")]
		[NodePropertyDefinition]
		public Region_Enum Region
		{
			get { return base.GetPropertyValue<Region_Enum>("Region"); }
			set { base.SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Its choices come from GetValues("Position"), which reads the regions offered by the
		/// form's layout object.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver()]
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[NodePropertyDefinition]
		public string Position
		{
			get { return base.GetPropertyValue<string>("Position"); }
			set { base.SetPropertyValue("Position", value); }
		}
		/// <summary>
		/// Passed as the ReturnOnClick option into grid variable markup; hidden when the action
		/// sits in a combo.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		[NodePropertyDefinition]
		public bool ReturnOnClick
		{
			get { return base.GetPropertyValue<bool>("ReturnOnClick"); }
			set { base.SetPropertyValue("ReturnOnClick", value); }
		}
		/// <summary>
		/// The four responsive flags default in a chain: ExtraSmall follows Small, Small follows
		/// Medium, Medium follows Large, and Large defaults to true. Setting only ShowInLarge to
		/// false makes the three smaller flags resolve to false as well. All four are shown only
		/// under the responsive generator.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[NodePropertyDefinition]
		public bool ShowInExtraSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { base.SetPropertyValue("ShowInExtraSmall", value); }
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		public bool ShowInSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInSmall"); }
			set { base.SetPropertyValue("ShowInSmall", value); }
		}
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool ShowInMedium
		{
			get { return base.GetPropertyValue<bool>("ShowInMedium"); }
			set { base.SetPropertyValue("ShowInMedium", value); }
		}
		[DefaultValue(true)]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool ShowInLarge
		{
			get { return base.GetPropertyValue<bool>("ShowInLarge"); }
			set { base.SetPropertyValue("ShowInLarge", value); }
		}
		/// <summary>
		/// The default comes from the designer settings. HasConditionalVisibility reads it only
		/// when the effective row selection is not Always.
		/// </summary>
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public bool ShowActionOnlyIfAvailable
		{
			get { return base.GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { base.SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		/// <summary>
		/// Only "Position" yields values; every other property gets an empty sequence. The
		/// responsive layout object is used when the root is a WebFormNode with the responsive
		/// generator, otherwise LayoutObject. Each region string becomes both the value and the
		/// display text of its item.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				if (this.FormDesignerPart.RootElement is WebFormNode && ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                {
					layoutObject = LayoutObjectCache.GetLayoutObject(((WebFormNode)this.FormDesignerPart.RootElement).ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				else
                {
					layoutObject = LayoutObjectCache.GetLayoutObject(((WebFormNode)this.FormDesignerPart.RootElement).LayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}
		#endregion

		#region Default values

		/// <summary>
		/// Returns true when it supplies a value. Sibling values such as ShowInLarge or Type are
		/// read from the supplied property bag rather than from this node's own properties.
		/// Unhandled names go to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ImageColumnWidth":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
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
				// A null from GetDefaultActionType, or a parent that is not an ActionsNode, falls
				// back to Button. Grid columns always get Text, because Button is invalid there.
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
				// Returns false when GetThemeDefaultValue finds no class, which happens for a Type
				// outside the three handled cases.
				case "Theme":
					value = this.GetThemeDefaultValue();
					return (value != null);
				// For image actions, a space is inserted at each lowercase-to-uppercase boundary
				// of InternalName; "DeleteRecord" becomes "Delete Record". Other types get an
				// empty tooltip.
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				case "ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}
		}

		#endregion

		#region Visible

		/// <summary>
		/// Layout-defined classes from an ActionsNode parent take priority. Only when that yields
		/// null, or the parent is another kind, does the fixed class for the type apply, and the
		/// Button class differs between the responsive generator and the others.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object value = null;
			if (this.Parent is ActionsNode)
            {
				ActionsNode parent = (ActionsNode)this.Parent;
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						value = parent.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						value = parent.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						value = parent.GetLayoutDefinedTextClassValue();
						break;
				}
			}
			if (value == null)
			{ 
				switch (this.Type)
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
						value = new ClassType(this.Model, WebPanelBuilderGenConstants.DefaultActionLayoutClass);
						break;
				}
			}
			return value;
		}
		/// <summary>
		/// Theme, Type and ReturnOnClick are hidden inside a combo. Region and Position both
		/// require an ActionsNode parent and differ only on whether the grandparent is a
		/// BaseGridNode.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Theme":
				case "Type":
				case "ReturnOnClick":
					return !(this.Parent is ComboNode);
				case "ImageColumnWidth":
					return
						(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) &&
						this.Parent is GridColumnsNode;
				case "NoSkip":
					return this.Parent is AttributesNode;
				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				case "Region":
					return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
				case "Position":
					return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
				// Visible for an action directly in a grid's ActionsNode, or inside a combo that
				// sits in such an ActionsNode, which means checking three ancestor levels.
				case "ShowActionOnlyIfAvailable":
					return (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode) ||
						(this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode);
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		#endregion

		#region Valid

		/// <summary>
		/// Theme is always accepted. For Type, only Button under grid columns is rejected, matching
		/// the exception both grid generators throw for that combination.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Theme":
					return true;
				case "Type":
					if (((ActionTypeEnum)value == ActionTypeEnum.Button) && (this.Parent is GridColumnsNode)) return false;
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
			get
			{
				if (!string.IsNullOrEmpty(this.InternalName))
					return this.InternalName;
				return base.InternalCaption;
			}
		}

		#region WebForm

		/// <summary>
		/// Combo actions produce an empty string here, while GetAbstractWebForm throws for them.
		/// The event name is the user-defined event when EventType is UserDefined, and "Enter"
		/// otherwise.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Parent is ComboNode)
			{
				return sb.ToString();
			}

			string eventName = (this.EventType == EventType_Enum.UserDefined) ? base.GetEventNameFromId("Event") : "Enter";
			ActionTypeEnum actionType;
			string theme;
			Dictionary<string, object> options;

			// Grid column actions are rendered as grid variables named from the "Action" id, so
			// they return before the control-based branches below.
			if (this.Parent is GridColumnsNode)
			{
				options = new Dictionary<string, object>();
				actionType = this.Type;
				switch (actionType)
				{
					case ActionTypeEnum.Button:
						// Mirrors the IsValid rule that rejects Button under grid columns.
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
					case ActionTypeEnum.Image:
						// A width of 0 keeps the column auto-resizing; see ImageColumnWidth.
						if ((this.ImageColumnWidth > 0))
						{
							options["ColAutoResize"] = false;
							options["ColWidth"] = this.ImageColumnWidth;
						}
						options["eventGX"] = eventName;
						options["ReturnOnClick"] = this.ReturnOnClick;
						// The alt option is added only when AlternateText is not null; an empty
						// string is still passed through.
						if ((this.AlternateText != null))
						{
							options.Add("alt", this.AlternateText);
						}
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable((string)base.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, new Nullable<bool>(true), null, options));
						break;
					case ActionTypeEnum.Text:
						options["eventGX"] = eventName;
						options["ColReadOnly"] = true;
						options["ReturnOnClick"] = this.ReturnOnClick;
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable((string)base.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, new Nullable<bool>(true), null, options));
						break;
				}
				return sb.ToString();
			}

			actionType = this.Type;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					theme = this.Theme.ToString();
					options = new Dictionary<string, object>();
					options.Add("title", this.Tooltip);
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button((string)base.GetControlNameFromId("ActionControl"), theme, this.Caption, eventName, options));
					break;

				case ActionTypeEnum.Image:
					theme = this.Theme.ToString();
					Jalnora.Architecture.Common.Objects.KBObjectReference image = this.Image;
					Jalnora.Genexus.Common.Objects.Image imageObject = null;
					string gxImageFile = string.Empty;
					// The image file stays an empty string unless the reference resolves to an
					// Image object, in which case that object's Key is used.
					if (image != null)
					{
						imageObject = image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
						if (imageObject != null)
						{
							gxImageFile = imageObject.Key.ToString();
						}
					}
					options = new Dictionary<string, object>();
					if ((this.AlternateText != null))
					{
						options.Add("alt", this.AlternateText);
					}
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image((string)base.GetControlNameFromId("ActionControl"), theme, gxImageFile, eventName, this.Tooltip, options));
					break;
				case ActionTypeEnum.Text:
					// Text falls back to an empty class when Theme is null.
					theme = this.Theme != null ? this.Theme.ToString() : string.Empty;
					options = new Dictionary<string, object>();
					options.Add("eventGX", eventName);
					options.Add("ReadOnly", true);
					options.Add("title", this.Tooltip);
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)base.GetVariableNameFromId("Action"), theme, null, options));
					break;
			}

            return sb.ToString();
		}

		#endregion

		#region WebForm helpers

		/// <summary>
		/// Used by GetAbstractWebForm for grid column actions. Unlike the grid branch of
		/// GetWebForm, it adds a ColumnClass built from the responsive column classes, and for text
		/// actions a ColVisible option taken from Visible.
		/// </summary>
		private string GenerateActionInGrid()
		{
			var sb = new StringBuilder();

			ActionTypeEnum actionType = this.Type;
			string theme = this.Theme != null ? this.Theme.ToString() : string.Empty;
			Dictionary<string, object> options = new Dictionary<string, object>();
			switch (actionType)
			{
				case ActionTypeEnum.Text:
					options["eventGX"] = (this.EventType == EventType_Enum.UserDefined) ? base.GetEventNameFromId("Event") : "Enter";
					options["ColReadOnly"] = true;
					options["ReturnOnClick"] = this.ReturnOnClick;
					options["ColVisible"] = this.Visible;
					options["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					// The text-action class is merged into the theme through
					// UniqueWordList.AddUniqueWord before the grid variable is built.
					sb.Append(WebLayoutHelper.SimpleGridVariable(base.GetVariableNameFromId("Action"), UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction"), "", null, options));
					break;

				case ActionTypeEnum.Image:
					if ((this.ImageColumnWidth > 0))
					{
						options["ColAutoResize"] = false;
						options["ColWidth"] = this.ImageColumnWidth;
					}
					options["eventGX"] = (this.EventType == EventType_Enum.UserDefined) ? base.GetEventNameFromId("Event") : "Enter";
					options["ReturnOnClick"] = this.ReturnOnClick;
					options["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					if (this.AlternateText != null)
					{
						options.Add("alt", this.AlternateText);
					}
					sb.Append(WebLayoutHelper.SimpleGridVariable(base.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, options));
					break;
				case ActionTypeEnum.Button:
					// Button actions cannot be generated in a grid, consistent with IsValid.
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Depends only on its arguments. Each type appends its own responsive class (attribute,
		/// image or button variant) after a space; a base theme "X" with responsive class "Y"
		/// becomes "X Y". Text actions also get labelPosition "None". Any other type returns null.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			string theme = baseTheme;
			Dictionary<string, object> options;
			switch (actionType)
			{
				case ActionTypeEnum.Text:
					theme = baseTheme;
					theme += " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					options = new Dictionary<string, object>();
					options.Add("eventGX", eventName);
					options.Add("ReadOnly", true);
					options.Add("title", tooltip);
					options["labelPosition"] = "None";
					return WebLayoutHelper.Variable(variableName, theme, "", null, options);

				case ActionTypeEnum.Image:
					theme = baseTheme;
					theme += " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					string gxImage = image != null ? image.Key.ToString() : string.Empty;
					options = new Dictionary<string, object>();
					options.Add("eventGX", eventName);
					options.Add("title", tooltip);
					if (alternateText != null)
					{
						options.Add("alt", alternateText);
					}
					return WebLayoutHelper.Image(controlName, theme, gxImage, options);
				case ActionTypeEnum.Button:
					theme = baseTheme;
					theme += " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					options = new Dictionary<string, object>();
					options.Add("title", tooltip);
					return WebLayoutHelper.Button(controlName, theme, caption, eventName, options);
			}
			return null;
		}

		/// <summary>
		/// Sets only the inputs relevant to the current Type and leaves the rest null; controlName
		/// is null for Text and varName is null for Button and Image. The static overload then
		/// ignores whatever its branch does not use.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			Jalnora.Genexus.Common.Objects.Image imageObject = null;
			string baseTheme = null;
			string varName = null;
			string controlName = null;
			string eventName = null;
			ActionTypeEnum actionType = this.Type;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					baseTheme = Theme.ToString();
					controlName = (string)base.GetControlNameFromId("ActionControl");
					if (EventType == EventType_Enum.UserDefined)
					{
						eventName = base.GetEventNameFromId("Event");
					}
					else
					{
						eventName = "Enter";
					}
					break;

				case ActionTypeEnum.Image:
					if (Image != null)
					{
						imageObject = Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					}
					// Like Button and Text, the image branch uses the user-defined event name and
					// falls back to Enter otherwise.
					eventName = (EventType == EventType_Enum.UserDefined) ? base.GetEventNameFromId("Event") : "Enter";
					baseTheme = Theme.ToString();
					controlName = (string)base.GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					// Text tolerates a null Theme and then merges the text-action class into it.
					baseTheme = this.Theme != null ? this.Theme.ToString() : string.Empty;
					baseTheme = UniqueWordList.AddUniqueWord(baseTheme, "K2BT_TextAction");
					varName = base.GetVariableNameFromId("Action");
					if (EventType == EventType_Enum.UserDefined)
					{
						eventName = base.GetEventNameFromId("Event");
					}
					else
					{
						eventName = "Enter";
					}
					break;
			}
			return GenerateActionOutsideGrid(Type, baseTheme, imageObject, controlName, varName, Caption, eventName, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
		}

		/// <summary>
		/// The three parent cases are exclusive: a combo throws, grid columns use the grid
		/// generator, and everything else is rendered outside a grid.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is ComboNode)
			{
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			else if (this.Parent is GridColumnsNode)
			{
				return GenerateActionInGrid();
			}
			return GenerateActionOutsideGrid();
		}

		#endregion

		#region Generator helpers

		/// <summary>
		/// Appends the initialization code for the custom column.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{

			// The generated code refers to the column through its variable, prefixed with "&".
			string columnVarName = "&" + base.GetVariableNameFromId("Action");
			List<string> themeClasses;
			// Responsive column classes apply only under the responsive generator; otherwise the
			// list is empty and no header class assignment is emitted.
			if (!(FormDesignerPart.RootElement is WebFormNode && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive))
			{
				themeClasses = new List<string>();
			}
			else
			{
				themeClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(base.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// Each class becomes "ThemeClass:name", and the parts are joined with a string
			// concatenation of a space; classes A and B produce ThemeClass:A + !" " +
			// ThemeClass:B.
			string themeClass = string.Join(" + !\" \" + ", themeClasses.Select(s => "ThemeClass:" + s).ToArray());

			// Without the responsive generator the list is empty, so no header assignment is
			// emitted at all.
			if (themeClasses.Count > 0)
				sb.AppendLine(columnVarName + ".ColumnHeaderClass = " + themeClass);
		}

		/// <summary>
		/// Appends the class of the column depending of the current cell content (in runtime).
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// Unlike the header variant, this always appends a ColumnClass assignment, with
			// rowClass added after any responsive classes when it is non-empty.
			var columnVarName = "&" + base.GetVariableNameFromId("Action");
			var classes = new List<string>();
			if (!(FormDesignerPart.RootElement is WebFormNode && ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive))
			{
				classes = new List<string>();
			}
			else
			{
				classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(base.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			if (!string.IsNullOrEmpty(rowClass))
				classes.Add(rowClass);

			// Uses the same join format as the header; with responsive classes A and rowClass R
			// the result is ThemeClass:A + !" " + ThemeClass:R.
			string themeClass = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());

			sb.AppendLine(columnVarName + ".ColumnClass = " + themeClass);
		}

		/// <summary>
		/// Text actions are variables, so their check uses "&amp;" plus the variable name; Button
		/// and Image use the control name. Any other type throws NotImplementedException with the
		/// node's InternalName.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum actionType = Type;
			switch (actionType)
			{
				case ActionTypeEnum.Text:
					return "&" + base.GetVariableNameFromId("Action") + ".Visible = True";
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return (string)base.GetControlNameFromId("ActionControl") + ".Visible = True";
				default:
					throw new NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

		/// <summary>
		/// The checks run in order: a non-empty condition string, then enabled security, then, when
		/// row selection is not Always, the ShowActionOnlyIfAvailable flag. Condition data that is
		/// not a string counts as no condition.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType condition = this.Condition;
			
			object conditionString = condition != null ? condition.Data : null;
			if (!string.IsNullOrEmpty(conditionString as string))
			{
				return true;
			}
			if (HasSecurityEnabled)
			{
				return true;
			}
			if (EffectiveRowSelection() != RowSelectionBehaviour_Enum.Always)
			{
				return ShowActionOnlyIfAvailable;
			}
			return false;
		}

		/// <summary>
		/// An image action inside grid columns is a variable column, so it is named "&amp;" plus
		/// the variable name, like text actions; outside a grid it uses the control name.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						return (string)base.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Image:
						if (this.Parent is GridColumnsNode)
							return String.Format("&{0}", this.GetVariableNameFromId("Action"));
						else
							return (string)base.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return String.Format("&{0}", this.GetVariableNameFromId("Action"));
					default:
						throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
				}
			}
		}

		/// <summary>
		/// Returns the same id, "Action", that this node passes to GetVariableNameFromId
		/// throughout.
		/// </summary>
		internal override string VariableInternalId
		{
			get { return "Action"; }
		}

		public override bool IsComboAction
		{
			get { return this.Parent is ComboNode; }
		}

		/// <summary>
		/// Returns the enclosing BaseGridNode for an action directly in grid columns, for an action
		/// in a combo inside grid columns, and for any action with a FreeStyleSection ancestor.
		/// Otherwise it returns null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode)
				{
					return this.GetParent<BaseGridNode>();
				}
				if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
				{
					return this.GetParent<BaseGridNode>();
				}
				FreeStyleSectionNode parent = (FreeStyleSectionNode)base.SelectSingleElement("ancestor::FreeStyleSection");
				if (parent != null)
				{
					return parent.GetParent<BaseGridNode>();
				}
				return null;
			}
		}

		/// <summary>
		/// Resolves the name of the container table declared by the ControlDef attribute on the
		/// class.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return (string)this.GetControlNameFromId("ContainerTable");
		}

		/// <summary>
		/// Returns a fixed value regardless of Type or parent.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19952;
		}

		#endregion
	}
}
