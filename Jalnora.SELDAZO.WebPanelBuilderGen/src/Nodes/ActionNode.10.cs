/*
 * Represents one action in the web panel designer and turns it into web form markup and event
 * code. Its property definitions carry resolver attributes, so defaults, visibility and validity
 * are recomputed from the parent node and from other properties such as Type and
 * MoveToOverflowMenu. The parent decides which of three shapes is generated: an ActionGroupNode
 * member produces no markup of its own, a GridColumnsNode child becomes a grid column variable,
 * and anything else becomes a standalone button, image or read-only variable. GetWebForm builds
 * the markup through WebForm, while GetAbstractWebForm builds it through WebLayoutHelper and adds
 * responsive classes. Event-code helpers emit column class assignments and visibility conditions
 * for grid actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms.Design;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef id "ContainerTable" is the id GetTableContainerControlName passes to
	/// GetControlNameFromId. Its name template contains {InternalName}, so the container name
	/// follows the action's InternalName.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Hide, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
	{
		#region Constructor
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }
		#endregion

		#region IWebFormAction Members

		/// <summary>
		/// The OnParentChange resolvers re-evaluate the default, validity and visibility when the
		/// node is moved. The default comes from the "Type" case of GetDefaultValue, which forces
		/// Text under grid columns.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			get
			{
				return GetPropertyValue<ActionTypeEnum>("Type");
			}
			set
			{
				SetPropertyValue("Type", value);
			}
		}

		/// <summary>
		/// Unlike the other properties, the value is kept through the shared
		/// ElementRelativePositionProperty instance on Attributes rather than through
		/// GetPropertyValue/SetPropertyValue.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
			set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// The default and validity resolvers are keyed to "Type", so changing Type recomputes the
		/// default class through GetThemeDefaultValue. Validity always passes (see IsValid).
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[Description("Class")]
		[Category("Appearance")]
		public ClassType Theme
		{
			get
			{
				return (ClassType)GetClassType(this, "Theme");
			}
			set
			{
				SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// The default is ImageActionColumnWidth from the designer settings. A value of 0 means no
		/// fixed width: grid generation then skips ColAutoResize and ColWidth and leaves the column
		/// auto-sized.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("Type")]
		public uint ImageColumnWidth
		{
			get
			{
				return GetPropertyValue<uint>("ImageColumnWidth");
			}
			set
			{
				SetPropertyValue("ImageColumnWidth", value);
			}
		}

		/// <summary>
		/// Visible only for an action directly under an ActionsNode whose parent is not a grid (see
		/// IsVisibleProperty).
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get
			{
				return GetPropertyValue<Region_Enum>("Region");
			}
			set
			{
				SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// The allowed values are the layout's AvailableActionsRegions returned by GetValues. The
		/// value "Downloads Section" changes the default Theme of a button inside a grid's
		/// ActionsNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			get
			{
				return GetPropertyValue<string>("Position");
			}
			set
			{
				SetPropertyValue("Position", value);
			}
		}

		/// <summary>
		/// The choices come from MoveToOverflowMenuValues.AllValues and the default is "Never". The
		/// property is shown only under GridColumnsNode, where only "Never" exposes the ShowIn*
		/// flags. The value also feeds the responsive column classes in
		/// GetColumnClassListForAction.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		public string MoveToOverflowMenu
		{
			get
			{
				return GetPropertyValue<string>("MoveToOverflowMenu");
			}
			set
			{
				SetPropertyValue("MoveToOverflowMenu", value);
			}
		}

		/// <summary>
		/// Hidden for actions inside an ActionGroupNode. In grid columns it is written as the
		/// ReturnOnClick attribute of the column variable.
		/// </summary>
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
				SetPropertyValue("ReturnOnClick", value);
			}
		}

		/// <summary>
		/// The four ShowIn* flags form a default chain: ExtraSmall defaults to Small, Small to
		/// Medium, Medium to Large, and Large to true. Example: setting only ShowInLarge to false
		/// makes Medium, Small and ExtraSmall resolve to false too, until each is set explicitly.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get
			{
				return GetPropertyValue<bool>("ShowInExtraSmall");
			}
			set
			{
				SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		/// <summary>
		/// The default follows ShowInMedium, so an unset Small size mirrors the next larger size.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get
			{
				return GetPropertyValue<bool>("ShowInSmall");
			}
			set
			{
				SetPropertyValue("ShowInSmall", value);
			}
		}

		/// <summary>
		/// The default follows ShowInLarge.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get
			{
				return GetPropertyValue<bool>("ShowInMedium");
			}
			set
			{
				SetPropertyValue("ShowInMedium", value);
			}
		}

		/// <summary>
		/// Top of the default chain. Its DefaultValue(true) makes all four sizes visible until one
		/// of them is changed.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get
			{
				return GetPropertyValue<bool>("ShowInLarge");
			}
			set
			{
				SetPropertyValue("ShowInLarge", value);
			}
		}

		/// <summary>
		/// The default is ShowActionsOnlyIfAvailable from the designer settings. The value only
		/// matters in HasConditionalVisibility, after the condition, security and row-selection
		/// checks.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool ShowActionOnlyIfAvailable
		{
			get
			{
				return GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
			}
			set
			{
				SetPropertyValue("ShowActionOnlyIfAvailable", value);
			}
		}
		#endregion

		#region IValuesProperty Members

		/// <summary>
		/// Supplies the drop-down choices for properties marked with
		/// BaseDesignerNodeValuesResolver; any other name gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case "Position":
					LayoutObject layoutObject = null;
					// When the WebFormGenerator is LanviRaGenerator, the region list is read from
					// the responsive layout object instead of the regular one; both are fetched
					// through LayoutObjectCache.
					WebFormNode ldParent = this.FormDesignerPart.RootElement as WebFormNode;

					// If it is a web form generator web form, we must retrieve the responsive layout
					if (ldParent.WebFormGenerator == WebFormGenerators_Enum.LanviRaGenerator)
						layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(ldParent.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					else
						layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(ldParent.LayoutObject.EntityKey, FormDesignerPart.Model); // Otherwise we retrieve the regular layout.

					// Each region name serves both as the stored value and as the displayed text.
					return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
				case "MoveToOverflowMenu":
					var options = Jalnora.SELDAZO.Common.CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues;
					return options.Select(s => new ValuesItem(s, s));
				default:
					return Enumerable.Empty<ValuesItem>();
			}
		}

		#endregion

		#region IDefaultValueProperty Members

		/// <summary>
		/// Returns true when this node supplies a default and sets value to it; names it does not
		/// handle go to the base implementation. Defaults that depend on other properties read them
		/// from the passed property bag, so the chain resolves against pending values.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Tooltip":
					// Image actions get a tooltip derived from InternalName by putting a space
					// between a lowercase letter and a following uppercase one. Example:
					// "ExportToExcel" matches "tT" and "oE" and becomes "Export To Excel". All
					// other types get an empty tooltip.
					value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						? System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2")
						: string.Empty;
					return true;
				case "Theme":
					value = GetThemeDefaultValue();
					// Returns false when no class can be determined, so no Theme default is
					// applied.
					return (value != null);
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ImageColumnWidth":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				case "Type":
					// Grid columns default to Text because IsValid rejects Button there. Elsewhere
					// the parent ActionsNode may suggest a type, and Button is the fallback when
					// it gives none.
					if (Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
						return true;
					}
					value = null;
					if (Parent is ActionsNode)
						value = (Parent as ActionsNode).GetDefaultActionType();
					if (value == null)
						value = ActionTypeEnum.Button;
					return true;
				case "MoveToOverflowMenu":
					value = "Never";
					return true;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}
		}

		/// <summary>
		/// First asks the parent ActionsNode for the class its layout defines for the declared
		/// Type. Only if that yields null does it fall back to fixed class names chosen by the
		/// effective action type.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object result = null;
			ActionsNode actionNode = Parent as ActionsNode;

			if (actionNode != null)
			{
				switch (Type)
				{
					case ActionTypeEnum.Button:
						result = actionNode.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						result = actionNode.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						result = actionNode.GetLayoutDefinedTextClassValue();
						break;
				}
			}

			if (result != null)
				return result;

			// The fallback switches on GetEffectiveActionType rather than on the declared Type
			// used for the layout lookup above.
			ActionTypeEnum effectiveType = GetEffectiveActionType();

			switch (effectiveType)
			{
				case ActionTypeEnum.Text:
					result = new ClassType(Model, string.Empty);
					break;
				case ActionTypeEnum.Image:
					result = new ClassType(Model, "Image_Action");
					break;
				case ActionTypeEnum.Button:
					// A button in a grid's ActionsNode placed at "Downloads Section" takes the
					// export standard action's ButtonClass. The ?. passes null as the class name
					// when ExportStandardAction is null.
					if (actionNode != null &&
						actionNode.Parent is BaseGridNode &&
						Position == "Downloads Section")
					{
						result = new ClassType(Model, GlobalSettings.ExportStandardAction?.ButtonClass);
					}
					else if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.LanviRaGenerator)
					{
						result = new ClassType(Model, "Button_Standard");
					}
					else
					{
						result = new ClassType(Model, "LanviRaButton_MainAction");
					}
					break;
				default:
					result = null;
					break;
			}

			return result;
		}

		#endregion

		#region IVisibleProperty Members

		/// <summary>
		/// Decides, per property name, whether the property grid shows it; the answers depend
		/// mostly on where the node sits in the tree.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Theme":
				case "Type":
				case "ReturnOnClick":
					return !(Parent is ActionGroupNode);
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The responsive flags exist only for LanviRaGenerator forms. Outside grid
					// columns they are always shown; in grid columns they are shown only when
					// MoveToOverflowMenu is "Never".
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.LanviRaGenerator)
						return false;
					if (!(Parent is GridColumnsNode))
						return true;
					return MoveToOverflowMenu == "Never";
				case "ShowActionOnlyIfAvailable":
					// Two tree shapes qualify: grid > ActionsNode > action, and grid > ActionsNode
					// > ActionGroupNode > action.
					if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
						return true;
					return Parent is ActionGroupNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode;
				case "Region":
					return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
				case "ImageColumnWidth":
					// Type is read from the property bag, not from the Type property, so
					// visibility follows the value being edited.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && Parent is GridColumnsNode;
				case "Position":
					return Parent is ActionsNode && Parent.Parent is BaseGridNode;
				case "MoveToOverflowMenu":
					return Parent is GridColumnsNode;
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		#endregion

		#region IValidProperty Members

		/// <summary>
		/// A Button action under GridColumnsNode is rejected, which keeps grid generation away from
		/// the branches that throw for buttons. Every Theme value is accepted.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			if (propertyName == "Type")
				return (ActionTypeEnum)value != ActionTypeEnum.Button || !(Parent is GridColumnsNode);

			if (propertyName == "Theme")
				return true;

			return base.IsValid(propertyName, propertyBag, value);
		}

		#endregion

		#region IGotMessages Members

		/// <summary>
		/// The only check adds the ElementRelativePosition warning to output. It always returns
		/// true, so this node never fails validation.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);

			return true;
		}

		#endregion

		/// <summary>
		/// Prefers InternalName as the caption and uses the base caption only when InternalName is
		/// null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(InternalName))
					return InternalName;
				return base.InternalCaption;
			}
		}

		#region IWebFormAction Members
		string IWebFormAction.Id
		{
			get { return Name; }
		}

		/// <summary>
		/// Every action reports that it should be generated.
		/// </summary>
		bool IWebFormAction.ShouldBeGenerated
		{
			get { return true; }
		}
		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Builds markup through the WebForm helpers. Grouped actions return an empty string, grid
		/// actions become grid variables, and all others become a button, an image or a read-only
		/// variable.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder content = new StringBuilder();
			Dictionary<string, object> attributes;
			string themeSt;

			if (Parent is ActionGroupNode)
				return content.ToString();

			// Inside grid columns a Button type throws. Image and Text become a grid variable
			// named from the "Action" id and carrying the event, ReturnOnClick and column
			// attributes.
			if (Parent is GridColumnsNode)
			{
				attributes = new Dictionary<string, object>();
				switch (Type)
				{
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
					case ActionTypeEnum.Image:
						if (this.ImageColumnWidth > 0)
						{
							attributes["ColAutoResize"] = false;
							attributes["ColWidth"] = ImageColumnWidth;
						}
						// A client event uses the name generated from the "Event" id. Any other
						// event type is bound to "Enter".
						attributes["eventGX"] = (this.EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter";
						attributes["ReturnOnClick"] = ReturnOnClick;
						if (this.AlternateText != null)
							attributes.Add("alt", AlternateText);

						content.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, attributes));
						break;
					case ActionTypeEnum.Text:
						attributes["eventGX"] = (this.EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter";
						attributes["ColReadOnly"] = true;
						attributes["ReturnOnClick"] = ReturnOnClick;

						content.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, attributes));
						break;
				}
				return content.ToString();
			}

			switch (Type)
			{
				case ActionTypeEnum.Button:
					themeSt = Theme.ToString();
					attributes = new Dictionary<string, object>();
					attributes.Add("title", Tooltip);
					content.Append(WebForm.Button(GetControlNameFromId("ActionControl"), themeSt, Caption, (this.EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter", attributes));
					break;
				case ActionTypeEnum.Image:
					themeSt = Theme.ToString();
					KBObjectReference imageReference = this.Image;
					Image image = null;
					string imageKey = string.Empty;
					// The image key stays empty when there is no image reference or when the
					// reference does not resolve to an Image in the model.
					if (imageReference != null)
						image = imageReference.GetKBObject(this.FormDesignerPart.Model) as Image;
					if (image != null)
						imageKey = image.Key.ToString();

					attributes = new Dictionary<string, object>();
					if (this.AlternateText != null)
						attributes.Add("alt", AlternateText);

					content.Append(WebForm.Image(GetControlNameFromId("ActionControl"), themeSt, imageKey, (this.EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter", Tooltip, attributes));
					break;
				case ActionTypeEnum.Text:
					// Text actions use an empty class when Theme is null.
					themeSt = Theme != null ? Theme.ToString() : string.Empty;
					attributes = new Dictionary<string, object>();
					attributes.Add("eventGX", (this.EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter");
					attributes.Add("ReadOnly", true);
					attributes.Add("title", Tooltip);

					content.Append(WebForm.Variable(GetVariableNameFromId("Action"), themeSt, null, attributes));
					break;
			}

			return content.ToString();
		}

		#endregion

		#region IWebPanelGenerator Members

		/// <summary>
		/// Dispatches on the parent. Grouped actions throw here, unlike GetWebForm, which returns
		/// an empty string for them.
		/// </summary>
		public override string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (Parent is ActionGroupNode)
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			if (Parent is GridColumnsNode)
				return GenerateActionInGrid();
			return GenerateActionOutsideGrid();
		}

		/// <summary>
		/// Emits one event-code line that assigns ColumnHeaderClass on the "&amp;"-prefixed action
		/// variable. Only LanviRaGenerator forms get real classes; others assign the value of an
		/// empty CssClasses.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string actionName = "&" + GetVariableNameFromId("Action");
			CssClasses classes;	// Para generar las clases del header de la columna

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LanviRaGenerator)
			{
				classes = GetColumnClassListForAction();
			}
			else
			{
				classes = new CssClasses();
			}
			string headerStyle = classes.GetValueForEventCodeAssignment();
			sb.AppendLine(actionName + ".ColumnHeaderClass = " + headerStyle);
		}

		/// <summary>
		/// Same as the header line but for ColumnClass. A non-empty rowClass is added to the
		/// computed classes before the value is rendered.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string actionName = "&" + GetVariableNameFromId("Action");
			CssClasses classes;
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LanviRaGenerator)
			{
				classes = GetColumnClassListForAction();
			}
			else
			{
				classes = new CssClasses();
			}
			if (!string.IsNullOrEmpty(rowClass))
			{
				classes.AddClass(rowClass);
			}
			string cellStyle = classes.GetValueForEventCodeAssignment();
			sb.AppendLine(actionName + ".ColumnClass = " + cellStyle);

		}
		/// <summary>
		/// Button and Image actions are tested through their control, and Text actions through
		/// their "&amp;" variable. Any other type throws.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			switch (Type)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + GetVariableNameFromId("Action") + ".Visible = True";
				default:
					throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

		/// <summary>
		/// The checks run in order: a condition text or enabled security always makes visibility
		/// conditional. Otherwise ActionRow selection forces false, even when
		/// ShowActionOnlyIfAvailable is set. Only after these does that flag decide.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			if (!string.IsNullOrEmpty(this.GetConditionText()))
				return true;
			else if (this.HasSecurityEnabled)
				return true;
			else if (this.EffectiveRowSelection() == RowSelection_Enum.ActionRow)
				return false;

			return this.ShowActionOnlyIfAvailable;
		}

		#endregion
		#region IStandardGridActionColumn

		/// <summary>
		/// Uses the effective action type. An Image is a variable inside grid columns but a control
		/// elsewhere. An unhandled type throws, with the declared Type in the message.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				switch (this.GetEffectiveActionType())
				{
					case ActionTypeEnum.Button:
						return GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Image:
						if (Parent is GridColumnsNode)
							return string.Format("&{0}", GetVariableNameFromId("Action"));
						return GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return string.Format("&{0}", GetVariableNameFromId("Action"));
					default:
						break;
				}

				throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}

		/// <summary>
		/// "Action" is the same id passed to GetVariableNameFromId throughout this class.
		/// </summary>
		internal override string VariableInternalId
		{
			get
			{
				return "Action";
			}
		}

		public override bool IsComboAction
		{
			get { return Parent is ActionGroupNode; }
		}

		/// <summary>
		/// Finds the grid for a row action in three ways: directly in grid columns, in an
		/// ActionGroupNode inside grid columns, or anywhere below a FreeStyleSection. If none
		/// applies it returns null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();

				else if (Parent is ActionGroupNode)
				{
					var parent = Parent.Parent;

					if (parent is GridColumnsNode)
						return GetParent<BaseGridNode>();
				}

				var freestyleSectionNode = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");

				if (freestyleSectionNode != null)
					return freestyleSectionNode.GetParent<BaseGridNode>();

				return null;
			}
		}

		#endregion

		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("ContainerTable");
		}

		public override int GetHelpPageId()
		{
			return 19952;
		}

		/// <summary>
		/// Returns InternalName, not the generated Name that IWebFormAction.Id exposes.
		/// </summary>
		public string GetName()
		{
			return InternalName;
		}
		#region Scripts
		/// <summary>
		/// Builds the grid column variable through WebLayoutHelper from the effective action type.
		/// Column classes come from GetColumnClassListForAction, and a Button type throws.
		/// </summary>
		internal string GenerateActionInGrid()
		{
			StringBuilder content = new StringBuilder();
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			CssClasses actionClasses = GetColumnClassListForAction();
			ActionTypeEnum effectiveType = GetEffectiveActionType();
			string themeSt;

			switch (effectiveType)
			{
				case ActionTypeEnum.Text:
					#region GridTextAction Generation
					attributes["eventGX"] = (this.EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter";
					attributes["ColReadOnly"] = true;
					attributes["ReturnOnClick"] = ReturnOnClick;
					// Only text columns carry ColVisible from the Visible property.
					attributes["ColVisible"] = this.Visible;
					attributes["ColumnClass"] = actionClasses.GetValueForWebFormProperty();

					themeSt = Theme != null ? Theme.ToString() : string.Empty;
					// The theme class is combined with "K2BT_TextAction" through
					// UniqueWordList.AddUniqueWord.
					string elementClass = UniqueWordList.AddUniqueWord(themeSt, "K2BT_TextAction");

					content.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), elementClass, "", null, attributes));
					break;
				#endregion
				case ActionTypeEnum.Image:
					#region Grid ImageAction Generation
					if (this.ImageColumnWidth > 0)
					{
						attributes["ColAutoResize"] = false;
						attributes["ColWidth"] = ImageColumnWidth;
					}
					attributes["eventGX"] = (this.EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter";
					attributes["ReturnOnClick"] = ReturnOnClick;
					attributes["ColumnClass"] = actionClasses.GetValueForWebFormProperty();
					if (this.AlternateText != null)
						attributes.Add("alt", AlternateText);

					content.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", null, attributes));
					break;
				#endregion
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}

			return content.ToString();

		}
		/// <summary>
		/// An action inside a group gets a fixed class set plus the group's column class, and a
		/// row-hover class when the general settings choose OnlyOnRowHover. Any other action gets
		/// responsive classes built from MoveToOverflowMenu and the four ShowIn* flags.
		/// </summary>
		private CssClasses GetColumnClassListForAction()
		{
			if (this.Parent is ActionGroupNode)
			{
				CssClasses classes = new CssClasses();
				classes.AddClass("K2BT_InvisibleColumn");
				classes.AddClass("ActionColumn");
				classes.AddClass((this.Parent as ActionGroupNode).GetGridActionColumnClass());

				var generalSettings = SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model);

				if (((PropertiesObject)generalSettings).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.OnlyOnRowHover)
				{
					classes.AddClass("ActionVisibleOnRowHover");
				}
				return classes;
			}
			else
			{
				return WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.MoveToOverflowMenu, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
		}
		/// <summary>
		/// Static, so other callers can generate an action from explicit values without a node. The
		/// class is baseTheme, a space, and the responsive class for the type; for example
		/// "Button_Standard" becomes "Button_Standard " followed by the responsive button class. An
		/// unhandled type returns null.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image, string controlName, string variableName,
			string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			Dictionary<string, object> attributes;
			string variableType;
			#region Action Outside Grid Generation
			switch (actionType)
			{
				case ActionTypeEnum.Image:
					variableType = baseTheme;
					variableType += " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					string imageKey = string.Empty;
					if (image != null)
						imageKey = image.Key.ToString();

					attributes = new Dictionary<string, object>();
					attributes.Add("eventGX", eventName);
					attributes.Add("title", tooltip);
					if (alternateText != null)
						attributes.Add("alt", alternateText);

					return WebLayoutHelper.Image(controlName, variableType, imageKey, attributes);
				case ActionTypeEnum.Text:
					variableType = baseTheme;
					variableType += " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					attributes = new Dictionary<string, object>();
					attributes.Add("eventGX", eventName);
					attributes.Add("ReadOnly", true);
					attributes.Add("title", tooltip);
					attributes["labelPosition"] = "None";
					return WebLayoutHelper.Variable(variableName, variableType, "", null, attributes);
				case ActionTypeEnum.Button:
					variableType = baseTheme;
					variableType += " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					attributes = new Dictionary<string, object>();
					attributes.Add("title", tooltip);
					return WebLayoutHelper.Button(controlName, variableType, caption, eventName, attributes);
			}
			#endregion
			return null;
		}

		/// <summary>
		/// Collects the per-type inputs for the static overload. Button and Image set controlName
		/// and leave variableName null; Text sets variableName and leaves controlName null.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			Image image = null;
			string variableType = null;
			string variableName = null;
			string controlName = null;
			string eventName = null;

			switch (Type)
			{
				case ActionTypeEnum.Button:
					variableType = Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					if (EventType == EventType_Enum.Client)
						eventName = GetEventNameFromId("Event");
					else
						eventName = "Enter";
					break;
				case ActionTypeEnum.Image:
					if (this.Image != null)
						image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Image;
					eventName = GetEventNameFromId("Event");
					variableType = Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					string themeStr = Theme != null ? Theme.ToString() : string.Empty;
					// The Text class gets the same AddUniqueWord combination with
					// "K2BT_TextAction" as grid text actions.
					variableType = UniqueWordList.AddUniqueWord(themeStr, "K2BT_TextAction");
					variableName = GetVariableNameFromId("Action");
					if (EventType == EventType_Enum.Client)
						eventName = GetEventNameFromId("Event");
					else
						eventName = "Enter";
					break;
				default:
					break;
			}

			return GenerateActionOutsideGrid(Type, variableType, image, controlName, variableName, this.Caption, eventName,
				this.Tooltip, this.AlternateText, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
		}

		#endregion
	}
}
