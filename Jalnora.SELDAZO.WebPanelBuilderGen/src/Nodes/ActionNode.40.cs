/*
 * Defines the designer node for a single web panel action, shown as a button, an image or a text
 * link. Its settings live in a property bag, and the default, visibility and validity resolvers
 * adjust them based on the node's parent: an ActionsNode, a GridColumnsNode, a ComboNode or an
 * AttributesNode. GetWebForm builds classic web form markup, and GetAbstractWebForm builds
 * layout-based markup through WebLayoutHelper. Both branch first on the parent (combo, grid column
 * or anything else) and then on Type. The remaining members emit code lines for grid column
 * classes and visibility checks, and resolve the names of the action's generated control or
 * variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;

using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using LanviRa.Resources;
using LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares a cell control with id ContainerTable, the same id that
	/// GetTableContainerControlName later passes to GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.CONTROL_CELL, ControlVisibilityType_Enum.OnlyVisibleInDesign, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IWebFormAction
	{		
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart) { }

		#region "Properties"

		/// <summary>
		/// Stored under "Type" in the property bag; when unset, GetDefaultValue derives it from the
		/// parent node, and IsValid rejects Button inside grid columns.
		/// </summary>
		[NodePropertyDefinition,
		BaseDesignerNodeValidResolver("OnParentChange"),
		BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }

			set { SetPropertyValue("Type", value); }
		}

		[NodePropertyDefinition,
		 BaseDesignerNodeVisibleResolver("OnParentChange"),
		 DefaultValue(true)]
		public override bool NoSkip
		{
			get { return this.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// The resolvers are keyed on "Type" because the default theme chosen by
		/// GetThemeDefaultValue depends on whether the action is a button, image or text.
		/// </summary>
		[NodePropertyDefinition,
		BaseDesignerNodeValidResolver("Type"),
		BaseDesignerNodeDefaultValueResolver("Type"),
		BaseDesignerNodeVisibleResolver("OnParentChange"),
		Category("Appearance"),
		Description("Class")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Shown only for image actions placed directly in grid columns. When the width is greater
		/// than zero, the grid column gets a fixed width instead of auto-resizing.
		/// </summary>
		[NodePropertyDefinition,
		BaseDesignerNodeVisibleResolver("Type"),
		BaseDesignerNodeDefaultValueResolver(null)]
		public uint ImageColumnWidth
		{
			get { return GetPropertyValue<uint>("ImageColumnWidth"); }
			set { SetPropertyValue("ImageColumnWidth", value); }
		}
		
		[NodePropertyDefinition,
		Category("Layout"),
		DefaultValue(Region_Enum.Left),
		BaseDesignerNodeVisibleResolver("OnParentChange"),
		Description("Position")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The allowed values come from GetValues, which reads the action regions of the current
		/// layout object; shown only for actions inside a grid's ActionsNode.
		/// </summary>
		[NodePropertyDefinition,
		Category("Layout"),		
		DefaultValue("Grid-Associated (Left)"),
		BaseDesignerNodeValuesResolver,
		BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		[NodePropertyDefinition,
		Category("Prompt"),
		BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// The four responsive flags form a default cascade: ShowInLarge defaults to true, and each
		/// smaller size defaults to the next larger one. For example, if only ShowInLarge is set to
		/// false, unset Medium, Small and ExtraSmall all read false.
		/// </summary>
		[NodePropertyDefinition,
		Category("Responsive Design"),
		BaseDesignerNodeVisibleResolver("OnParentChange"),
		BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		[NodePropertyDefinition,
		Category("Responsive Design"),
		BaseDesignerNodeVisibleResolver("OnParentChange"),
		BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition,
		Category("Responsive Design"),
		BaseDesignerNodeVisibleResolver("OnParentChange"),
		BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}
		
		[NodePropertyDefinition,
		Category("Responsive Design"),
		DefaultValue(true),
		BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		/// <summary>
		/// The default comes from the designer setting ShowActionsOnlyIfAvailable;
		/// HasConditionalVisibility consults this flag last.
		/// </summary>
		[NodePropertyDefinition,
		Category("Grid"),
		BaseDesignerNodeVisibleResolver("OnParentChange"),
		BaseDesignerNodeDefaultValueResolver("")]
		public bool ShowActionOnlyIfAvailable
		{
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		#region Properties Resolvers

		/// <summary>
		/// Supplies the dropdown values for Position; any other property name gets an empty
		/// sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
				// Responsive design reads its regions from the responsive layout object, and other
				// generators use the classic layout object. Both go through LayoutObjectCache
				// keyed by the entity key.
				if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				// Each region name is used both as the value and as the display text of the item.
				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Handles the defaults that depend on this node's parent or on designer settings; any
		/// other property falls through to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Type":
					value = null;
					// Grid columns default to Text because IsValid forbids Button there, and an
					// image needs its width settings.
					if (this.Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
						return true;
					}
					if (this.Parent is ActionsNode)
					{
						// The ActionsNode may return null, in which case the check below falls
						// back to Button.
						value = (this.Parent as ActionsNode).GetDefaultActionType();
					}
					if (value == null)
					{
						value = ActionTypeEnum.Button;
					}
					return true;
				case "ImageColumnWidth":
					// The designer settings provide the default width, so new image columns follow
					// the project-wide value.
					value = ((this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>() as WebPanelDesignerSettings).ImageActionColumnWidth);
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
				case "ShowActionOnlyIfAvailable":
					value = ((this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>() as WebPanelDesignerSettings).ShowActionsOnlyIfAvailable);
					return true;
				case "Theme":
					value = GetThemeDefaultValue();
					// Returning false when no theme was resolved tells the caller that this node
					// offers no default.
					return value != null;
				case "Tooltip":
					// Only image actions get a generated tooltip; every other type defaults to an
					// empty string.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						value = string.Empty;
						return true;
					}
					// Inserts a space at each lowercase-to-uppercase boundary of InternalName. For
					// example, "DeleteRecord" becomes "Delete Record", while "OpenURLLink" becomes
					// "Open URLLink" because only a lowercase letter followed by an uppercase one
					// is split.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Resolves the default class in two stages. It first asks a parent ActionsNode for the
		/// class its layout defines for this action type. If that yields nothing, it uses a fixed
		/// class per type.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object valueThemeActionDefinitionAction = null;
			if (this.Parent is ActionsNode)
			{
				ActionsNode actionParent = this.Parent as ActionsNode;
				ActionTypeEnum actionType = this.Type;
				switch (actionType)
				{
					case ActionTypeEnum.Button:
						valueThemeActionDefinitionAction = actionParent.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						valueThemeActionDefinitionAction = actionParent.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						valueThemeActionDefinitionAction = actionParent.GetLayoutDefinedTextClassValue();
						break;
				}
			}
			// Reached when the parent is not an ActionsNode or its layout defines no class for
			// this type.
			if (valueThemeActionDefinitionAction == null)
			{
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						// Buttons get a different fallback class under the responsive generator
						// than under the classic one.
						if (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator) == WebFormGenerators_Enum.ResponsiveDesign)
						{
							valueThemeActionDefinitionAction = new ClassType(this.Model, "LanviRaButton_MainAction");
						}
						else
						{
							valueThemeActionDefinitionAction = new ClassType(this.Model, "Button_Standard");
						}
						break;
					case ActionTypeEnum.Image:
						valueThemeActionDefinitionAction = new ClassType(this.Model, "Image_Action");
						break;
					case ActionTypeEnum.Text:
						// Text actions fall back to a ClassType built from an empty name.
						valueThemeActionDefinitionAction = new ClassType(this.Model, "");
						break;
				}
			}
			return (valueThemeActionDefinitionAction);
		}
        
		/// <summary>
		/// Decides which properties the property grid shows, mostly based on where the node sits in
		/// the tree.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Type":
				case "Theme":
				case "ReturnOnClick":
					// Actions inside a combo hide these settings.
					return !(Parent is ComboNode);
				case "ImageColumnWidth":
					// The width applies only to image actions that sit directly in grid columns.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						return false;
					}
					return (Parent is GridColumnsNode);
				case "ShowActionOnlyIfAvailable":
					// Shown only for grid actions, whether they sit directly in the grid's
					// ActionsNode or inside a combo within it.
					if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
					{
						return true;
					}
					if (Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode)
					{
						return true;
					}
					return false;
				// Region and Position are complementary under an ActionsNode: Region for actions
				// outside a grid, Position for grid actions. Neither is shown elsewhere.
				case "Region":
					if (!(Parent is ActionsNode))
					{
						return false;
					}
					return !(Parent.Parent is BaseGridNode);
				case "Position":
					if (!(Parent is ActionsNode))
					{
						return false;
					}
					return (Parent.Parent is BaseGridNode);
				case "NoSkip":
					return (Parent is AttributesNode);
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The responsive flags matter only when the root form uses the responsive
					// design generator.
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign);
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// Theme accepts any value. Type rejects Button in grid columns, matching the exceptions
		/// thrown during generation.
		/// </summary>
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
			}
			return base.IsValid(propertyName, propertyBag, value);
		}

		#endregion

		#endregion

		#region "Captions Property"

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when no internal name has been entered.
				if (!string.IsNullOrEmpty(InternalName))
				{
					return InternalName;
				}
				else
				{
					return base.InternalCaption;
				}
			}
		}

		#endregion

		#region WebForm Generation

		/// <summary>
		/// Produces classic web form markup. Actions in a combo produce an empty string here, grid
		/// column actions become grid variables, and all others become a button, image or read-only
		/// variable.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (this.Parent is ComboNode)
			{
				return stringBuilder.ToString();
			}
			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						// Reached only if a Button type got past IsValid into a grid column.
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
					case ActionTypeEnum.Image:
						// For example, a width of 40 sets ColAutoResize to false and ColWidth to
						// 40; a width of 0 leaves both keys out.
						if (this.ImageColumnWidth > 0)
						{
							dictionary["ColAutoResize"] = false;
							dictionary["ColWidth"] = this.ImageColumnWidth;
						}
						// Internal links fire the node's own generated event, and every other
						// event type is wired to "Enter".
						dictionary["eventGX"] = (this.EventType == ActionEventType_Enum.INTERNAL_LINK ? this.GetEventNameFromId("Event") : "Enter");
						dictionary["ReturnOnClick"] = this.ReturnOnClick;
						if (this.AlternateText != null)
						{
							dictionary.Add("alt", this.AlternateText);
						}
						stringBuilder.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, dictionary));
						break;
					case ActionTypeEnum.Text:
						dictionary["eventGX"] = (this.EventType == ActionEventType_Enum.INTERNAL_LINK ? this.GetEventNameFromId("Event") : "Enter");
						// Text actions in a grid are read-only columns, so the cell acts as a link
						// instead of an input.
						dictionary["ColReadOnly"] = true;
						dictionary["ReturnOnClick"] = this.ReturnOnClick;
						stringBuilder.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, dictionary));
						break;
				}
				return stringBuilder.ToString();
			}
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					{
						string tagName = this.Theme.ToString();
						Dictionary<string, object> dictionary = new Dictionary<string, object>();
						dictionary.Add("title", this.Tooltip);
						stringBuilder.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), tagName, this.Caption, (this.EventType == ActionEventType_Enum.INTERNAL_LINK ? this.GetEventNameFromId("Event") : "Enter"), dictionary));
						break;
					}
				case ActionTypeEnum.Image:
					{
						string tagName = this.Theme.ToString();
						string imagePath = string.Empty;
						// The image path stays empty when no image is set or the referenced object
						// does not resolve to an Image in the model.
						if (this.Image != null)
						{
							Jalnora.Genexus.Common.Objects.Image image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
							if (image != null)
							{
								imagePath = image.Key.ToString();
							}
						}
						Dictionary<string, object> dictionary = new Dictionary<string, object>();
						if (this.AlternateText != null)
						{
							dictionary.Add("alt", this.AlternateText);
						}
						stringBuilder.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), tagName, imagePath, (this.EventType == ActionEventType_Enum.INTERNAL_LINK ? this.GetEventNameFromId("Event") : "Enter"), this.Tooltip, dictionary));
						break;
					}
				case ActionTypeEnum.Text:
					{
						string tagName;
						// Text actions accept a missing theme and use an empty tag name.
						if (this.Theme != null)
						{
							tagName = this.Theme.ToString();
						}
						else
						{
							tagName = string.Empty;
						}
						Dictionary<string, object> dictionary = new Dictionary<string, object>();
						dictionary.Add("eventGX", (this.EventType == ActionEventType_Enum.INTERNAL_LINK ? this.GetEventNameFromId("Event") : "Enter"));
						dictionary.Add("ReadOnly", true);
						dictionary.Add("title", this.Tooltip);
						stringBuilder.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), tagName, null, dictionary));
						break;
					}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Layout-based counterpart of the grid-column branch of GetWebForm. It also adds the
		/// responsive column classes, and for text actions it adds column visibility and the
		/// K2BT_TextAction class.
		/// </summary>
		private string GenerateActionInGrid()
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						dictionary["ColAutoResize"] = false;
						dictionary["ColWidth"] = this.ImageColumnWidth;
					}
					dictionary["eventGX"] = (this.EventType == ActionEventType_Enum.INTERNAL_LINK ? this.GetEventNameFromId("Event") : "Enter");
					dictionary["ReturnOnClick"] = this.ReturnOnClick;
					// The column class is the space-joined list of responsive classes derived from
					// the four ShowIn flags.
					dictionary["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
					if (this.AlternateText != null)
					{
						dictionary.Add("alt", this.AlternateText);
					}
					stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, dictionary));
					break;
				case ActionTypeEnum.Text:
					{
						dictionary["eventGX"] = (this.EventType == ActionEventType_Enum.INTERNAL_LINK ? this.GetEventNameFromId("Event") : "Enter");
						dictionary["ColReadOnly"] = true;
						dictionary["ReturnOnClick"] = this.ReturnOnClick;
						// Only text columns carry the node's Visible setting into the column
						// definition.
						dictionary["ColVisible"] = this.Visible;
						dictionary["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
						string tagName = (this.Theme != null) ? this.Theme.ToString() : string.Empty;
						// Combines the theme with K2BT_TextAction through
						// UniqueWordList.AddUniqueWord, so text grid actions always carry that
						// class.
						tagName = UniqueWordList.AddUniqueWord(tagName, "K2BT_TextAction");
						stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), tagName, "", null, dictionary));
						break;
					}
			}
			return stringBuilder.ToString();
		}
		#region private "WebForm Generation Functions"

		/// <summary>
		/// Builds one out-of-grid action control from plain values, so it does not depend on a node
		/// instance. Each branch appends a single responsive class after a space. For example, with
		/// base theme "Image_Action" the result is "Image_Action " followed by the responsive image
		/// class. Types other than the three listed return null.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image,
													   string controlName, string variableName, string caption, string eventName,
													   string tooltip, string alternateText,
													   bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			string theme = string.Empty;
			string imagePath = string.Empty;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					theme = baseTheme;
					theme += " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					Dictionary<string, object> props = new Dictionary<string, object>();
					props.Add("title", tooltip);
					// The button receives the event as a direct argument, so its property
					// dictionary carries only the tooltip.
					return WebLayoutHelper.Button(controlName, theme, caption, eventName, props);
				case ActionTypeEnum.Image:
					theme = baseTheme;
					theme += " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					imagePath = string.Empty;
					if (image != null)
					{
						imagePath = image.Key.ToString();
					}
					Dictionary<string, object> dictionary = new Dictionary<string, object>
									{
										{
											"eventGX",
											eventName
										}
									};
					dictionary.Add("title", tooltip);
					if (alternateText != null)
					{
						dictionary.Add("alt", alternateText);
					}
					return WebLayoutHelper.Image(controlName, theme, imagePath, dictionary);
				case ActionTypeEnum.Text:
					theme = baseTheme;
					theme += " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					Dictionary<string, object> props2 = new Dictionary<string, object>();
					props2.Add("eventGX", eventName);
					props2.Add("ReadOnly", true);
					props2.Add("title", tooltip);
					// Text actions suppress their label, since the variable itself shows the
					// caption.
					props2["labelPosition"] = "None";
					return WebLayoutHelper.Variable(variableName, theme, "", null, props2);
			}
			return null;
		}

		/// <summary>
		/// Collects the arguments for the static overload from this node's properties. Only text
		/// actions get a variable name, only image and button actions get a control name, and the
		/// unused ones stay null.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			Jalnora.Genexus.Common.Objects.Image image = null;
			string theme = null;
			string variableName = null;
			string controlName = null;
			string eventName = null;
			switch (this.Type)
			{
				case ActionTypeEnum.Text:
					theme = (this.Theme != null) ? this.Theme.ToString() : string.Empty;
					// Like the grid version, this passes the theme through AddUniqueWord with
					// K2BT_TextAction.
					theme = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
					variableName = this.GetVariableNameFromId("Action");
					eventName = (this.EventType == ActionEventType_Enum.INTERNAL_LINK) ? this.GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					if (this.Image != null)
					{
						image = (this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image);
					}
					// Image actions here take the generated event name whatever the EventType is,
					// unlike the text and button branches.
					eventName = this.GetEventNameFromId("Event");
					theme = this.Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Button:
					theme = this.Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					eventName = (this.EventType == ActionEventType_Enum.INTERNAL_LINK) ? this.GetEventNameFromId("Event") : "Enter";
					break;
			}

			return GenerateActionOutsideGrid(this.Type, theme, image, controlName, variableName,
				this.Caption, eventName, this.Tooltip, this.AlternateText, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);			
		}

		/// <summary>
		/// Layout-based generation entry point. Unlike GetWebForm, which returns an empty string
		/// for combo children, it throws for them; otherwise it dispatches on whether the parent is
		/// a grid column.
		/// </summary>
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
			return GenerateActionOutsideGrid();
		}

		#endregion

		#endregion
		
		#region Generation

        /// <summary>
        /// Emits one generated-code line that assigns the action column's header class. For
        /// example, responsive classes a and b produce "&amp;Var.ColumnHeaderClass = ThemeClass:a +
        /// !" " + ThemeClass:b".
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string colRef = string.Format("&{0}", this.GetVariableNameFromId("Action"));

            List<string> responsiveCssClasses = new List<string>();
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign)
            {
                responsiveCssClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            // The separator is literal code text, so that each class is concatenated with a quoted
            // space in the generated expression.
            var cssClasses = string.Join(" + !\" \" + ", responsiveCssClasses.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(colRef + ".ColumnHeaderClass = " + cssClasses);
        }

		/// <summary>
		/// Like AppendColumnHeaderInitialization, but it assigns ColumnClass and appends rowClass,
		/// when non-empty, as the last class.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
            string colRef = string.Format("&{0}", this.GetVariableNameFromId("Action"));
            List<string> responsiveCssClasses = new List<string>();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign)
			{
                responsiveCssClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			if (!string.IsNullOrEmpty(rowClass))
			{
				responsiveCssClasses.Add(rowClass);
			}
            var cssClasses = string.Join(" + !\" \" + ", responsiveCssClasses.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(colRef + ".ColumnClass = " + cssClasses);
		}

		/// <summary>
		/// Returns the generated-code condition that tests whether the action is currently visible.
		/// Buttons and images reference their control, and text actions reference their
		/// &amp;-prefixed variable.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return this.GetControlNameFromId("ActionControl") + ".Visible = True";

				case ActionTypeEnum.Text:
					return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";

				default:
					throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

		/// <summary>
		/// The checks run in order: a non-empty condition, then enabled security, then row
		/// selection. When the effective row selection is NONE the result is false regardless of
		/// ShowActionOnlyIfAvailable; otherwise that flag decides.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			if (Condition != null && !string.IsNullOrEmpty(Condition.Data))
			{
				return true;
			}

			if (this.HasSecurityEnabled)
			{
				return true;
			}

			if (EffectiveRowSelection() == RowSelection_Enum.NONE)
			{
				return false;
			}

			return (ShowActionOnlyIfAvailable);
		}

		#endregion

		#region Misc methods

		#region "Properties"

		/// <summary>
		/// Buttons use the control, text actions use the &amp;-prefixed variable, and images use
		/// the variable inside grid columns but the control elsewhere. This matches how GetWebForm
		/// renders each case. Any other type throws.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				if (this.Type == ActionTypeEnum.Button)
				{
					return this.GetControlNameFromId("ActionControl");
				}

				if (this.Type == ActionTypeEnum.Text)
				{
					return string.Format("&{0}", this.GetVariableNameFromId("Action"));
				}
				else if (this.Type == ActionTypeEnum.Image)
				{
					if (this.Parent is GridColumnsNode)
					{
						return string.Format("&{0}", this.GetVariableNameFromId("Action"));
					}
					return this.GetControlNameFromId("ActionControl");
				}

				throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));

			}
		}

		/// <summary>
		/// The id passed to GetVariableNameFromId throughout this class.
		/// </summary>
		internal override string VariableInternalId
		{
			get { return "Action"; }
		}

		public override bool IsComboAction
		{
			get
			{
				return (this.Parent is ComboNode);
			}
		}

		/// <summary>
		/// Returns the enclosing grid for actions that run per row. These are actions placed in
		/// grid columns, directly or through a combo, or actions inside a FreeStyleSection
		/// ancestor. Any other action returns null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{				
				if ((this.Parent is GridColumnsNode) || ((this.Parent is ComboNode) && this.Parent.Parent is GridColumnsNode))
				{
					return this.GetParent<BaseGridNode>();
				}
				// The ancestor query result is cast directly to FreeStyleSectionNode before the
				// null check.
				FreeStyleSectionNode section = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if (section != null)
				{
					return section.GetParent<BaseGridNode>();
				}
				return null;
			}
		}
		#endregion

		#region "Misc."

		/// <summary>
		/// Resolves the name of the container cell declared by the ControlDef attribute on this
		/// class.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("ContainerTable");
		}

		public override int GetHelpPageId()
		{
			return 19952;
		}

		#endregion

		#endregion		
	}
}
