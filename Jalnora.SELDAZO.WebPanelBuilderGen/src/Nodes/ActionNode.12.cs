/*
 * Defines the designer node for a single action (button, image or text) on a web panel form, and
 * turns it into form markup and event code. The property members store values in the node's
 * property bag, and GetDefaultValue, IsVisibleProperty, IsValid and GetValues answer for them
 * according to where the node sits: directly in grid columns, in a standalone ActionsNode (inside
 * or outside a grid), or in an ActionGroupNode. GetWebForm renders one kind of markup, while
 * GetAbstractWebForm sends grid-column actions to GenerateActionInGrid and all others to
 * GenerateActionOutsideGrid, which ends in the static builder of the same name. The four ShowIn
 * flags take their defaults in a chain from large down to extra-small screens and become
 * responsive CSS classes in the generated output. The remaining members append column-class and
 * visibility code for the grid's event code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Properties;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ContainerTable control declared here is the one GetTableContainerControlName resolves by
	/// its id.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.Visible, "ActionContainerTable_{InternalName}", true)]

	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator , INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
	{
		//- Constructors ----------------------------------------------------------

		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		//- Node properties -------------------------------------------------------

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			get
			{
				// When unset, the Type case of GetDefaultValue supplies the value: Text directly
				// in grid columns, otherwise the ActionsNode default, otherwise Button.
				return GetPropertyValue<ActionTypeEnum>("Type");
			}
			set
			{
				this.SetPropertyValue("Type", value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.ElementRelativePositionProperty))]
		public override Common.PropertyDefinitions.ElementRelativePositionEnum ElementRelativePosition
		{
			get
			{
				// Unlike the other properties, this value is read and written through a shared
				// property definition on Attributes, not through the named property bag entry.
				return PropertyDefinitions.ElementRelativePositionProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				PropertyDefinitions.ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Class")]
		[Category("Appearance")]
		public ClassType Theme
		{
			get
			{
				// The default comes from GetThemeDefaultValue through the Theme case of
				// GetDefaultValue, and its default resolver is keyed to Type, since the default
				// class differs per action type.
				return GetClassType(this, "Theme");
			}
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("Type")]
		public uint ImageColumnWidth
		{
			get
			{
				// Defaults to the designer setting ImageActionColumnWidth; a value of 0 leaves the
				// grid column auto-resizing, because generation only fixes ColWidth when the width
				// is greater than zero.
				return GetPropertyValue<uint>("ImageColumnWidth");
			}
			set
			{
				this.SetPropertyValue("ImageColumnWidth", value);
			}
		}

		[Description("Position")]
		[Category("Layout")]
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get
			{
				return GetPropertyValue<Region_Enum>("Region");
			}
			set
			{
				this.SetPropertyValue("Region", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		public string Position
		{
			get
			{
				// The choices come from the layout's AvailableActionsRegions in GetValues; the
				// value "Downloads Section" also changes the default button class in
				// GetThemeDefaultValue.
				return GetPropertyValue<string>("Position");
			}
			set
			{
				this.SetPropertyValue("Position", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		public string MoveToOverflowMenu
		{
			get
			{
				// Defaults to "Never"; any other value hides the four ShowIn properties for
				// actions in grid columns and is passed to the responsive column class helper.
				return GetPropertyValue<string>("MoveToOverflowMenu");
			}
			set
			{
				this.SetPropertyValue("MoveToOverflowMenu", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		public bool ReturnOnClick
		{
			get
			{
				return GetPropertyValue<bool>("ReturnOnClick");
			}
			set
			{
				this.SetPropertyValue("ReturnOnClick", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		public bool ShowInExtraSmall
		{
			get
			{
				// Defaults to ShowInSmall, the last link of the chain that starts at ShowInLarge.
				return GetPropertyValue<bool>("ShowInExtraSmall");
			}
			set
			{
				this.SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get
			{
				return GetPropertyValue<bool>("ShowInSmall");
			}
			set
			{
				this.SetPropertyValue("ShowInSmall", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get
			{
				return GetPropertyValue<bool>("ShowInMedium");
			}
			set
			{
				this.SetPropertyValue("ShowInMedium", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		public bool ShowInLarge
		{
			get
			{
				// Top of the default chain: with ShowInLarge set to false and the other three left
				// unset, ShowInMedium defaults to false, then ShowInSmall to false, then
				// ShowInExtraSmall to false.
				return GetPropertyValue<bool>("ShowInLarge");
			}
			set
			{
				this.SetPropertyValue("ShowInLarge", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowActionOnlyIfAvailable
		{
			get
			{
				// Defaults to the designer setting ShowActionsOnlyIfAvailable;
				// HasConditionalVisibility only considers it when the action has an effective row
				// selection.
				return GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
			}
			set
			{
				this.SetPropertyValue("ShowActionOnlyIfAvailable", value);
			}
		}

		//- INodeGetValues implementation -------------------------------------------

		public IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(string propertyName)
		{
			// Supplies the drop-down choices for Position and MoveToOverflowMenu; any other
			// property name gets an empty sequence, not null.
			switch (propertyName)
			{
				case "Position":
					{
						LayoutObject layout = null;

						var webForm = this.FormDesignerPart.RootElement as WebFormNode;
						// The Standard generator reads its regions from the responsive layout
						// object and other generators read them from the classic layout object,
						// both through the cache keyed by entity key and model.
						if(webForm.WebFormGenerator == WebFormGenerators_Enum.Standard)
						{
							layout = LayoutObjectCache.GetLayoutObject((webForm).ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
						}
						else
						{
							layout = LayoutObjectCache.GetLayoutObject((webForm).LayoutObject.EntityKey, this.FormDesignerPart.Model);
						}

						// Each region string is used both as the stored value and as its display
						// text.
						return layout.AvailableActionsRegions.Select(s => new Jalnora.Common.Properties.ValuesItem(s, s));
					}
				case "MoveToOverflowMenu":
					{
						return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new Jalnora.Common.Properties.ValuesItem(s, s));
					}
			}

			return Enumerable.Empty<Jalnora.Common.Properties.ValuesItem>();
		}

		//- IStandardWebFormProperties implementation -------------------------------

		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Type":
					{
						value = null;

						// Inside grid columns the default is always Text, before the ActionsNode
						// default is consulted, because IsValid rejects Button there.
						if (this.Parent is GridColumnsNode)		//In grid
						{
							value = ActionTypeEnum.Text;
							return true;
						}

						if (this.Parent is ActionsNode)		//Standalone action
						{
							value = ((ActionsNode)this.Parent).GetDefaultActionType();
						}

						// Reached when the parent is not an ActionsNode or when the ActionsNode
						// returned no default type.
						if (value == null)
						{
							value = ActionTypeEnum.Button;
						}

						return true;
					}
				case "Theme":
					{
						value = GetThemeDefaultValue();
						// Returns false only when GetThemeDefaultValue yields null, which happens
						// when neither the layout nor the effective type produces a class.
						return value != null;
					}
				case "Tooltip":
					{
						// Reads Type from the bag being edited, so the tooltip default follows a
						// type change that is not yet applied to the node.
						if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						{
							value = string.Empty;
						}
						else
						{
							// Inserts a space at each lower-to-upper case boundary of the internal
							// name, for example "DeleteItem" becomes "Delete Item".
							value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						}

						return true;
					}
				case "ImageColumnWidth":
					{
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
						return true;
					}
				case "ShowActionOnlyIfAvailable":
					{
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
						return true;
					}
				case "ShowInMedium":
					{
						// Each responsive flag defaults to the next larger one, so a single change
						// to ShowInLarge carries down the chain until a smaller flag is set
						// explicitly.
						value = properties.GetPropertyValue<bool>("ShowInLarge");
						return true;
					}
				case "ShowInSmall":
					{
						value = properties.GetPropertyValue<bool>("ShowInMedium");
						return true;
					}
				case "ShowInExtraSmall":
					{
						value = properties.GetPropertyValue<bool>("ShowInSmall");
						return true;
					}
				case "MoveToOverflowMenu":
					{
						value = "Never";
						return true;
					}
			}

			// Properties not handled here, including those declared by the base action, are
			// resolved by the base class.
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Works in two stages: first the class the layout defines for the ActionsNode, chosen by
		/// Type, and, if that is null, a fixed class chosen by the effective action type.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object data = null;

			// If this action is a standalone action, use the class defined by the layout.
			ActionsNode action = this.Parent as ActionsNode;

			if (action != null)
			{
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						{
							data = action.GetLayoutDefinedButtonClassValue();
							break;
						}
					case ActionTypeEnum.Image:
						{
							data = action.GetLayoutDefinedImageClassValue();
							break;
						}
					case ActionTypeEnum.Text:
						{
							data = action.GetLayoutDefinedTextClassValue();
							break;
						}
				}
			}

			// A layout-defined class takes precedence over every fallback below.
			if (data != null)
			{
				return data;
			}

			// The fallback uses GetEffectiveActionType while the first stage switched on Type, so
			// the two stages can pick different types.
			ActionTypeEnum type = this.GetEffectiveActionType();

			switch (type)
			{
				case ActionTypeEnum.Button:
					{
						// A button in a grid's download section takes its class from the export
						// action's button class; when ExportStandardAction is null, a null class
						// name is passed.
						if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode && Position == "Downloads Section")
						{
							data = new ClassType(Model, Common.Entities.GlobalSettings.ExportStandardAction?.ButtonClass);
						}
						else if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Standard)
						{
							// Non-Standard generators use Button_Standard and the Standard
							// generator uses LanviRaButton_MainAction.
							data = new ClassType(Model, "Button_Standard");
						}
						else
						{
							data = new ClassType(Model, "LanviRaButton_MainAction");
						}
						break;
					}
				case ActionTypeEnum.Image:
					{
						data = new ClassType(Model, "Image_Action");
						break;
					}
				case ActionTypeEnum.Text:
					{
						// Text actions get a class with an empty name, which is still non-null, so
						// GetDefaultValue reports a default for them.
						data = new ClassType(Model, "");
						break;
					}
			}

			return data;
		}

		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Position":
					{
						// Only visible for standalone actions of a grid.
						if (this.Parent is ActionsNode)
						{
							// Position and Region are complements for ActionsNode children:
							// Position shows when the ActionsNode sits in a grid, Region when it
							// does not, and neither shows for other parents.
							return this.Parent.Parent is BaseGridNode;
						}

						return false;
					}
				case "Region":
					{
						// Only visible for standalone actions outside a grid.
						if (this.Parent is ActionsNode)
						{
							return !(this.Parent.Parent is BaseGridNode);
						}

						return false;
					}
				case "ShowActionOnlyIfAvailable":
					{
						//Only show the ShowActionOnlyIfAvailable if the action belongs to the actions of a grid
						if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
						{
							return true;
						}

						// Also shown for a member of an action group that sits one level deeper
						// inside a grid's ActionsNode.
						return this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode;
					}
				case "Theme":
					{
						return !(this.Parent is ActionGroupNode);
					}
				case "MoveToOverflowMenu":
					{	
						// Only visible if the actions parent is the grid.
						return this.Parent as GridColumnsNode != null;
					}
				case "ReturnOnClick":
				case "Type":
					{
						// Only visible if it is not in a combo.
						return !(this.Parent is ActionGroupNode);
					}
				case "ImageColumnWidth":
					{
						// Uses the pending Type from the bag, so the width field appears as soon
						// as Image is chosen, and only for actions directly in grid columns.
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						{
							return false;
						}

						return this.Parent is GridColumnsNode;
					}
				case "ShowInLarge":
					{
						// In a grid, only show the property if the action is not moved to the overflow menu.
						var webForm = FormDesignerPart.RootElement as WebFormNode;
						// The four responsive flags are shown only for the Standard generator and
						// are hidden for all others; the three cases below repeat this same rule.
						if(webForm.WebFormGenerator == WebFormGenerators_Enum.Standard)
						{
							if (this.Parent as GridColumnsNode != null)
							{
								// Once the action moves to the overflow menu, the per-size flags
								// are hidden because the overflow setting controls its display.
								return MoveToOverflowMenu == "Never";
							}
							return true;
						}
						return false;
					}
				case "ShowInMedium":
					{
						// In a grid, only show the property if the action is not moved to the overflow menu.
						var webForm = FormDesignerPart.RootElement as WebFormNode;
						if(webForm.WebFormGenerator == WebFormGenerators_Enum.Standard)
						{
							if (this.Parent as GridColumnsNode != null)
							{
								return MoveToOverflowMenu == "Never";
							}
							return true;
						}
						return false;
					}
				case "ShowInSmall":
					{
						// In a grid, only show the property if the action is not moved to the overflow menu.
						var webForm = FormDesignerPart.RootElement as WebFormNode;
						if(webForm.WebFormGenerator == WebFormGenerators_Enum.Standard)
						{
							if (this.Parent as GridColumnsNode != null)
							{
								return MoveToOverflowMenu == "Never";
							}
							return true;
						}
						return false;
					}
				case "ShowInExtraSmall":
					{
						// In a grid, only show the property if the action is not moved to the overflow menu.
						var webForm = FormDesignerPart.RootElement as WebFormNode;
						if(webForm.WebFormGenerator == WebFormGenerators_Enum.Standard)
						{
							if (this.Parent as GridColumnsNode != null)
							{
								return MoveToOverflowMenu == "Never";
							}
							return true;
						}
						return false;
					}
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		public override bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Type":
				{
					// Button actions are not allowed in a grid.
					if ((ActionTypeEnum)value != ActionTypeEnum.Button)
					{
						return true;
					}
					// Text and Image are accepted anywhere; Button is accepted only when the
					// parent is not GridColumnsNode, matching the exception thrown during grid
					// generation.
					return this.Parent as GridColumnsNode == null;
				}
				case "Theme":
				{
					// Any theme value is accepted here, with no check delegated to the base class.
					return true;
				}
				default:
					return base.IsValid(propertyName, propertyBag, value);
			}
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Only adds a warning through the shared ElementRelativePosition definition; always
			// returns true, so validation of this node never fails here.
			PropertyDefinitions.ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);

			return true;
		}

		//- Caption ----------------------------------------------------------------

		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty.
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		//- IWebFormAction Interface implementation --------------------------------

		string IWebFormAction.Id { get { return Name; } }

		/// <summary>
		/// Every action reports that it must be generated, whatever its parent or type.
		/// </summary>
		bool IWebFormAction.ShouldBeGenerated { get { return true; } }

		//- IWebFormGenerator implementation ---------------------------------------

		public override string GetWebForm(WebFormPart webFormPart)
		{
			// Group members produce an empty string because the group renders them; Theme is
			// dereferenced directly in most branches below, unlike the Text branch outside the
			// grid.
			StringBuilder sb = new StringBuilder();

			if (this.Parent is ActionGroupNode)
			{
				return sb.ToString();
			}

			ActionTypeEnum type = this.Type;
			string theme;
			Dictionary<string, object> properties;

			// Own events use the name derived from the "Event" id; otherwise the action is bound
			// to the Enter event.
			string eventName = (EventType == EventRefType_Enum.Own) ? GetEventNameFromId("Event") : "Enter";

			// Directly in grid columns, image and text actions become grid variables and buttons
			// raise an exception.
			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> controlProperties = new Dictionary<string, object>();

				switch (type)
				{
					case ActionTypeEnum.Image:
						{
							// A width of 0 keeps the column auto-resizing; any positive width
							// turns auto-resize off and fixes ColWidth.
							if (ImageColumnWidth > 0)
							{
								controlProperties["ColAutoResize"] = false;
								controlProperties["ColWidth"] = ImageColumnWidth;
							}

							controlProperties["eventGX"] = eventName;
							controlProperties["ReturnOnClick"] = ReturnOnClick;

							if (AlternateText != null)
							{
								controlProperties.Add("alt", AlternateText);
							}

							sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, controlProperties));
						}
						break;
					case ActionTypeEnum.Text:
						{
							controlProperties["eventGX"] = eventName;
							controlProperties["ColReadOnly"] = true;
							controlProperties["ReturnOnClick"] = ReturnOnClick;

							sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, controlProperties));
						}
						break;
					case ActionTypeEnum.Button:
						// Reached only when Type is Button in grid columns, which IsValid and the
						// Type default are meant to keep from being stored.
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				}

				return sb.ToString();
			}

			switch (type)
			{
				case ActionTypeEnum.Button:
					{
						theme = Theme.ToString();
						properties = new Dictionary<string, object>();
						properties.Add("title", Tooltip);

						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("ActionControl"), theme, this.Caption, eventName, properties));
					}
					break;
				case ActionTypeEnum.Text:
					{
						// The text branch tolerates a null Theme by using an empty class; the
						// button and image branches do not check for null.
						theme = (this.Theme != null) ? Theme.ToString() : string.Empty;
						properties = new Dictionary<string, object>();
						properties.Add("eventGX", eventName);
						properties.Add("ReadOnly", true);
						properties.Add("title", Tooltip);

						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Action"), theme, null, properties));
					}
					break;
				case ActionTypeEnum.Image:
					{
						theme = Theme.ToString();

						string image = string.Empty;
						var image2 = Image;
						if (image2 != null)
						{
							// The image key stays empty when no image is set or the referenced KB
							// object is not an Image.
							Jalnora.Genexus.Common.Objects.Image img = image2.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
							if (img != null)
							{
								image = img.Key.ToString();
							}
						}

						Dictionary<string, object> controlProperties2 = new Dictionary<string, object>();

						if (AlternateText != null)
						{
							controlProperties2.Add("alt", AlternateText);
						}

						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), theme, image, eventName, Tooltip, controlProperties2));
					}
					break;
			}

			return sb.ToString();
		}
		/// <summary>
		/// Works from the effective action type and adds the column classes from
		/// GetColumnClassListForAction, so the grid column carries both responsive and group
		/// classes.
		/// </summary>
		internal string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> properties = new Dictionary<string, object>();
			LanviRa.Utils.Strings.CssClasses columnClasses = GetColumnClassListForAction();
			ActionTypeEnum type = this.GetEffectiveActionType();
			string theme;

			switch (type)
			{
				case ActionTypeEnum.Image:
					{
						if (ImageColumnWidth > 0)
						{
							properties["ColAutoResize"] = false;
							properties["ColWidth"] = ImageColumnWidth;
						}

						properties["eventGX"] = (EventType == EventRefType_Enum.Own) ? GetEventNameFromId("Event") : "Enter";
						properties["ReturnOnClick"] = ReturnOnClick;
						// The column class string comes from the same list that
						// AppendConditionalCellClassCode uses, keeping the markup and event code
						// consistent.
						properties["ColumnClass"] = columnClasses.GetValueForWebFormProperty();

						if (this.AlternateText != null)
						{
							properties.Add("alt", AlternateText);
						}

						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", null, properties));

						break;
					}
				case ActionTypeEnum.Button:
					{
						throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
					}
				case ActionTypeEnum.Text:
					{
						properties["eventGX"] = (EventType == EventRefType_Enum.Own) ? GetEventNameFromId("Event") : "Enter";
						properties["ColReadOnly"] = true;
						properties["ReturnOnClick"] = ReturnOnClick;
						// Only the text branch passes the node's Visible value as the column
						// visibility.
						properties["ColVisible"] = Visible;
						properties["ColumnClass"] = columnClasses.GetValueForWebFormProperty();

						string textClass = string.Empty;

						if (Theme != null)
						{
							textClass = Theme.ToString();
						}
						// K2BT_TextAction is merged into the theme through
						// UniqueWordList.AddUniqueWord, the same way GenerateActionOutsideGrid
						// treats text actions.
						theme = UniqueWordList.AddUniqueWord(textClass, "K2BT_TextAction");

						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), theme, "", null, properties));
						break;
					}
			}

			return sb.ToString();
		}
		/// <summary>
		/// Group members get fixed classes plus the group's column class, and
		/// ActionVisibleOnRowHover when the general GridActionsVisibility setting is Never; other
		/// actions get responsive classes from the overflow setting and the four ShowIn flags.
		/// </summary>
		private LanviRa.Utils.Strings.CssClasses GetColumnClassListForAction()
		{
			LanviRa.Utils.Strings.CssClasses columnClasses;

			if (this.Parent is ActionGroupNode)
			{
				columnClasses = new CssClasses();
				columnClasses.AddClass("K2BT_InvisibleColumn");
				columnClasses.AddClass("ActionColumn");
				columnClasses.AddClass(((ActionGroupNode)this.Parent).GetGridActionColumnClass());

				if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.Never)
				{
					columnClasses.AddClass("ActionVisibleOnRowHover");
				}
			}
			else
			{
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.MoveToOverflowMenu, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			return columnClasses;
		}

		/// <summary>
		/// Appends a type-specific responsive class to baseTheme with a space between them, for
		/// example base "Image_Action" plus the result of GetResponsiveImageClass; any action type
		/// without a case returns null.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			string imageName = string.Empty;
			string theme;

			switch (actionType)
			{
				case ActionTypeEnum.Image:
					{
						theme = baseTheme;
						theme = theme + " " + WebLayoutHelper.GetResponsiveImageClass(
							ShowInExtraSmall,
							ShowInSmall,
							ShowInMedium,
							ShowInLarge);

						// A null image yields an empty image name instead of failing.
						if (image != null)
						{
							imageName = image.Key.ToString();
						}

						Dictionary<string, object> properties = new Dictionary<string, object>();
						properties.Add("eventGX", eventName);
						properties.Add("title", tooltip);

						if (alternateText != null)
						{
							properties.Add("alt", alternateText);
						}

						return WebLayoutHelper.Image(controlName, theme, imageName, properties);
					}
				case ActionTypeEnum.Button:
					{
						theme = baseTheme;
						theme = theme + " " + WebLayoutHelper.GetResponsiveButtonClass(
							ShowInExtraSmall,
							ShowInSmall,
							ShowInMedium,
							ShowInLarge);

						Dictionary<string, object> properties = new Dictionary<string, object>();
						properties.Add("title", tooltip);

						return WebLayoutHelper.Button(controlName, theme, caption, eventName, properties);
					}
				case ActionTypeEnum.Text:
					{
						theme = baseTheme;
						theme = theme + " " + WebLayoutHelper.GetResponsiveAttributeClass(
							ShowInExtraSmall,
							ShowInSmall,
							ShowInMedium,
							ShowInLarge);

						Dictionary<string, object> properties = new Dictionary<string, object>();
						properties.Add("eventGX", eventName);
						properties.Add("ReadOnly", true);
						properties.Add("title", tooltip);
						// Uses the indexer, so it sets labelPosition to None for text actions.
						properties["labelPosition"] = "None";

						return WebLayoutHelper.Variable(variableName, theme, "", null, properties);
					}
				default:
					{
						return null;
					}
			}
		}

		/// <summary>
		/// Gathers the inputs per type: only Text sets variableName and only Button and Image set
		/// controlName; the unused ones stay null when passed to the static builder.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			Jalnora.Genexus.Common.Objects.Image image = null;
			string theme = null;
			string variableName = null;
			string controlName = null;
			string eventName = null;

			// Switches on Type, not on the effective type that GenerateActionInGrid uses.
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					{
						theme = Theme.ToString();
						controlName = GetControlNameFromId("ActionControl");
						eventName = (EventType == EventRefType_Enum.Own) ? GetEventNameFromId("Event") : "Enter";
						break;
					}
				case ActionTypeEnum.Text:
					{
						theme = (this.Theme == null) ? string.Empty : Theme.ToString();

						theme = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
						variableName = GetVariableNameFromId("Action");
						eventName = (EventType == EventRefType_Enum.Own) ? GetEventNameFromId("Event") : "Enter";

						break;
					}
				case ActionTypeEnum.Image:
					{
						if (Image != null)		//Could be null if the URL is very long or because of any other error
						{
							// When the KB object is not an Image, image stays null and the builder
							// uses an empty image name.
							image = Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
						}
						// Image actions pick their event name from EventType, like the button
						// and text branches.
						eventName = (EventType == EventRefType_Enum.Own) ? GetEventNameFromId("Event") : "Enter";
						theme = Theme.ToString();
						controlName = GetControlNameFromId("ActionControl");
						break;
					}
			}

			return GenerateActionOutsideGrid(this.Type, theme, image, controlName, variableName, Caption, eventName, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
		}

		/// <summary>
		/// Actions in a group throw here because the group generates them; otherwise grid-column
		/// actions and all other actions take separate paths.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var action = this.Parent as ActionGroupNode;

			if (action != null)
			{
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			else
			{
				if(this.Parent as GridColumnsNode != null)
				{
					return GenerateActionInGrid();
				}
				else
				{
					return GenerateActionOutsideGrid();
				}
			}
		}

		/// <summary>
		/// Writes one event-code line of the form "&amp;&lt;variable&gt;.ColumnHeaderClass =
		/// &lt;classes&gt;"; non-Standard generators assign an empty class list.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			var variableName = string.Concat("&", GetVariableNameFromId("Action"));

			LanviRa.Utils.Strings.CssClasses columnClasses;
			if((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Standard)
			{
				columnClasses = GetColumnClassListForAction();
			}
			else
			{
				columnClasses = new CssClasses();
			}

			sb.AppendLine(string.Concat(variableName, ".ColumnHeaderClass = ", columnClasses.GetValueForEventCodeAssignment()));
		}
		
		/// <summary>
		/// Builds the same class list as the header code, then adds rowClass when it is non-empty,
		/// and writes the result as a ColumnClass assignment.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			var variableName = string.Concat("&", GetVariableNameFromId("Action"));

			LanviRa.Utils.Strings.CssClasses columnClasses;
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Standard)
			{
				columnClasses = GetColumnClassListForAction();
			}
			else
			{
				columnClasses = new CssClasses();
			}

			if (!string.IsNullOrEmpty(rowClass))
			{
				columnClasses.AddClass(rowClass);
			}

			sb.AppendLine(string.Concat(variableName, ".ColumnClass = ", columnClasses.GetValueForEventCodeAssignment()));
		}

		/// <summary>
		/// Button and Image conditions refer to the control and Text conditions to the
		/// &amp;-prefixed variable; any other type value throws with the internal name in the
		/// message.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum val = this.Type;
			switch (val)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					{
						return GetControlNameFromId("ActionControl") + ".Visible = True";
					}
				case ActionTypeEnum.Text:
					{
						return string.Concat("&", GetVariableNameFromId("Action"), ".Visible = True");
					}
			}
			throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}

		public bool HasConditionalVisibility()
		{
			// A condition text alone is enough; otherwise security, or an effective row selection
			// combined with ShowActionOnlyIfAvailable, makes visibility conditional.
			if (!string.IsNullOrEmpty(this.GetConditionText()))
			{
				return true;
			}
			else
            {
				return (HasSecurityEnabled || (this.EffectiveRowSelection() != SelectionTypeEnum.None && ShowActionOnlyIfAvailable));
			}
		}

		//- IWebFormConstructor implementation -------------------------------------

		internal override string ControlName
		{
			get
			{
				// Image actions directly in grid columns are rendered as grid variables, so their
				// name is the &-prefixed variable; outside the grid they are controls.
				switch (this.GetEffectiveActionType())
				{
					case ActionTypeEnum.Button:
					{
						return GetControlNameFromId("ActionControl");
					}
					case ActionTypeEnum.Text:
					{
						return string.Format("&{0}", GetVariableNameFromId("Action"));
					}
					case ActionTypeEnum.Image:
					{
						if(Parent as GridColumnsNode != null)
						{
							return string.Format("&{0}", GetVariableNameFromId("Action"));
						}
						return GetControlNameFromId("ActionControl");
					}
				}

				// Reached only for an effective type with no case above; the message reports Type,
				// not the effective type.
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}

		internal override string VariableInternalId
		{
			get
			{
				// Matches the "Action" id passed to GetVariableNameFromId throughout this class.
				return "Action";
			}
		}
		public override bool IsComboAction
		{
			get
			{
				// True exactly when the parent is an ActionGroupNode, the same case in which
				// GetWebForm returns empty and GetAbstractWebForm throws.
				return this.Parent is ActionGroupNode;
			}
		}
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				// Row actions, either directly in grid columns or in a group inside grid columns,
				// resolve to their enclosing grid.
				if ((Parent is GridColumnsNode) || (Parent is ActionGroupNode && Parent.Parent is GridColumnsNode))
				{
					return this.GetParent<BaseGridNode>();
				}
				else
				{
					// Otherwise looks for a FreeStyleSection ancestor and returns that section's
					// grid, or null when there is none.
					FreeStyleSectionNode footerNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
					if (footerNode != null)
					{
						return footerNode.GetParent<BaseGridNode>();
					}
					return null;
				}
			}
		}

		//- IWebFormGenerator implementation ---------------------------------------

		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("ContainerTable");
		}

		public override int GetHelpPageId()
		{
			// Returns a fixed help page id for every action node.
			return 19952;
		}

		public string GetName()
		{
			// Returns InternalName as it is, which may be empty, unlike InternalCaption, which
			// falls back to the base caption.
			return InternalName;
		}
	}
}
