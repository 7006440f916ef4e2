/*
 * Defines the designer node for an action that renders as a button, image or text and can sit in
 * an actions bar, a grid column or an action group. The property resolver attributes route through
 * GetDefaultValue, IsValid, IsVisibleProperty and GetValues. These branch mostly on the parent
 * node (ActionsNode, GridColumnsNode, ActionGroupNode) and on whether the root WebFormNode uses
 * the Jalnora generator. Rendering has two paths: GetWebForm builds classic web form markup, while
 * GetAbstractWebForm dispatches to GenerateActionInGrid or GenerateActionOutsideGrid. Those add
 * responsive CSS classes from the ShowIn flags and the overflow setting. Event-code helpers emit
 * the grid column class assignments and the visibility conditions used by the surrounding
 * generation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Models;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Design;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers.Xml.XmlDoc;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Base;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ContainerTable control definition is looked up by its id "ContainerTable" in
	/// GetTableContainerControlName.
	/// </summary>
	[NodeDefinition("Action", true, "Action", InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IWebFormAction, INodeGetValues, IStandardGridActionColumn, IStandardGridActionGroupMember
	{
		
		#region Constructors

		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// The default comes from GetDefaultValue, which picks Text under a GridColumnsNode, and
		/// IsValid rejects Button there, so grid column actions never default to an invalid type.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			get { return base.GetPropertyValue<ActionTypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Stored through the shared ElementRelativePositionProperty definition on Attributes
		/// rather than by property name; InternalValidateData reports its warning.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
			set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Read through GetClassType; when unset, the default comes from GetThemeDefaultValue, and
		/// IsValid accepts any value for it.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Class")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Defaults to the designer settings' ImageActionColumnWidth and is shown only for image
		/// actions in grid columns; in rendering, 0 leaves the column auto-resizing, while any
		/// positive width turns ColAutoResize off and sets ColWidth.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public uint ImageColumnWidth
		{
			get { return base.GetPropertyValue<uint>("ImageColumnWidth"); }
			set { this.SetPropertyValue("ImageColumnWidth", value); }
		}
		
		/// <summary>
		/// The responsive flags form a default chain: only ShowInLarge has a fixed default (true),
		/// Medium defaults from Large, Small from Medium and ExtraSmall from Small. For example,
		/// setting only ShowInLarge to false makes the three unset smaller flags false too, while a
		/// flag set explicitly breaks the chain for the flags below it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { this.SetPropertyValue("ShowInExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInSmall"); }
			set { this.SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return base.GetPropertyValue<bool>("ShowInMedium"); }
			set { this.SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return base.GetPropertyValue<bool>("ShowInLarge"); }
			set { this.SetPropertyValue("ShowInLarge", value); }
		}

		/// <summary>
		/// Shown only for actions directly in an ActionsNode whose parent is not a grid; Position
		/// covers the grid case, so the two are never visible together.
		/// </summary>
		[Category("Layout")]
		[Description("Position")]
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return base.GetPropertyValue<Region_Enum>("Region"); }
			set
			{
				this.SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Choices come from the current layout object's action regions via GetValues; the value
		/// "Downloads Section" also changes the Button theme default in GetThemeDefaultValue.
		/// </summary>
		[Category("Layout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return base.GetPropertyValue<string>("Position"); }
			set
			{
				this.SetPropertyValue("Position", value);
			}
		}

		/// <summary>
		/// Defaults to "Never", takes its choices from CommonGenerationHelpers, and is shown only
		/// in grid columns; any value other than "Never" hides the responsive flags there and feeds
		/// GetColumnClassListForAction.
		/// </summary>
		[Category("Layout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string MoveToOverflowMenu
		{
			get { return base.GetPropertyValue<string>("MoveToOverflowMenu"); }
			set { this.SetPropertyValue("MoveToOverflowMenu", value); }
		}

		/// <summary>
		/// Written into the grid column properties by both rendering paths; hidden for members of
		/// an action group.
		/// </summary>
		[Category("Prompt")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ReturnOnClick
		{
			get { return base.GetPropertyValue<bool>("ReturnOnClick"); }
			set { this.SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// Defaults to the designer settings' ShowActionsOnlyIfAvailable and is shown only for grid
		/// actions, directly or through an action group; HasConditionalVisibility uses it as its
		/// last test.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid")]
		public bool ShowActionOnlyIfAvailable
		{
			get { return this.GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { this.SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		#endregion

		#region properties Complex

		/// <summary>
		/// Supplies the choices for Position, taken from the regions the current layout object
		/// offers, and for MoveToOverflowMenu. The Jalnora generator reads the responsive layout
		/// object, and other generators read the classic one.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case "Position":
					{
						LayoutObject lo = null;
						WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
						if (webFormNode != null)
						{
							if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Jalnora)
                            {
                                // Both branches read through LayoutObjectCache, keyed by the
                                // chosen layout's EntityKey and the part's model.
                                lo = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                            }
							else
							{
								lo = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
							}
						}
						// Each region name serves as both the stored value and the displayed text.
						return lo.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
					}
				case "MoveToOverflowMenu":
					{
						return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
					}
				default:
					// Any other property offers no fixed choices.
					return Enumerable.Empty<ValuesItem>();
			}
		}


		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "MoveToOverflowMenu":
				{
					// "Never" is the same literal IsVisibleProperty compares against to show the
					// responsive flags in grid columns.
					value = "Never";
					return true;
				}
				case "Tooltip":
				{
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						// Image actions derive a readable tooltip by inserting a space at each
						// lowercase-to-uppercase boundary, e.g. "DeleteRecord" becomes "Delete
						// Record".
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
					// Other action types still report a resolved default, just an empty one.
					value = String.Empty;
					return true;
				}
                case "ShowActionOnlyIfAvailable":
                    {
						value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                        return true;
                    }
				case "Type":
					{
						value = null;
						// Text, not Button, because IsValid rejects Button under a
						// GridColumnsNode.
						if (this.Parent is GridColumnsNode)
						{
							value = ActionTypeEnum.Text;
							return true;
						}
						if (this.Parent is ActionsNode)
						{
							// The parent actions bar may supply its own default; when it yields
							// null, Button is used.
							value = ((ActionsNode)this.Parent).GetDefaultActionType();
						}
						if (value == null)
						{
							value = ActionTypeEnum.Button;
						}
						return true;
					}
				case "ImageColumnWidth":
				{
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
				}
                case "ShowInExtraSmall":
                    {
						value = properties.GetPropertyValue<bool>("ShowInSmall");
                        return true;
                    }
				case "ShowInMedium":
					{
						value = properties.GetPropertyValue<bool>("ShowInLarge");
						return true;
					}
				case "ShowInSmall":
					{
						value = properties.GetPropertyValue<bool>("ShowInMedium");
						return true;
					}
                case "Theme":
                    {
						// Returns false when no theme could be resolved, and in that case the base
						// class is not consulted.
						value = GetThemeDefaultValue();
                        return value != null;
                    }
			}
			// Properties not handled above fall back to the base resolution.
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			if (propertyName == "Theme")
			{
				return true;
            }
            if (propertyName == "Type")
			{
				// The cast assumes the value is an ActionTypeEnum; Button is rejected only when
				// the parent is a grid column, matching the exceptions thrown by both grid
				// renderers.
				if ((ActionTypeEnum)value == ActionTypeEnum.Button && Parent is GridColumnsNode)
				{
					return false;
				}
				return true;
			}
			return base.IsValid(propertyName, propertyBag, value);
		}

        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "MoveToOverflowMenu":
				{
					// The overflow menu applies only to actions rendered as grid columns.
					return this.Parent is GridColumnsNode;
				}
				case "Position":
				{
					// Position is only for actions in a grid's actions bar, so both ancestors are
					// checked.
					if (!(this.Parent is ActionsNode))
					{
						return false;
					}
					return this.Parent.Parent is BaseGridNode;
				}
				case "Region":
				{
					if (!(this.Parent is ActionsNode))
					{
						return false;
					}
					return !(this.Parent.Parent is BaseGridNode);
				}
				case "ShowActionOnlyIfAvailable":
				{
					// Covers actions in a grid's actions bar, directly or one level down inside an
					// action group.
					if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
					{
						return true;
					}
					if (this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode)
					{
						return this.Parent.Parent.Parent is BaseGridNode;
					}
					return false;
				}
				case "ImageColumnWidth":
				{
					// Needs both an Image type and a grid column parent, since only that
					// combination renders a sized grid column.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						return false;
					}
					return this.Parent is GridColumnsNode;
				}
				// Responsive flags exist only for the Jalnora generator. In grid columns they are
				// hidden once the action moves to the overflow menu, because the column classes
				// then come from the overflow setting instead.
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				{
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Jalnora)
					{
						return false;
					}
					if (!(this.Parent is GridColumnsNode))
					{
						return true;
					}
					return String.Equals(MoveToOverflowMenu, "Never");
				}
				case "Type":
				case "ReturnOnClick":
				case "Theme":
				{
					// Members of an action group hide these, because the group renders them.
					return !((this.Parent ) is ActionGroupNode);
				}
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Only emits a warning; validation of this node never fails here.
			PropertyDefinitions.ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;

		}

        private object GetThemeDefaultValue()
		{
			// Resolution has two stages: a layout-defined class from the parent actions bar,
			// chosen by the declared Type, then a fixed fallback chosen by the effective type.
			object defaultTheme = null;
			if (this.Parent is ActionsNode)
			{
                ActionsNode actionsNode = this.Parent as ActionsNode;
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						{
							defaultTheme = actionsNode.GetLayoutDefinedButtonClassValue();
							break;
						}
					case ActionTypeEnum.Image:
						{
							defaultTheme = actionsNode.GetLayoutDefinedImageClassValue();
							break;
						}
					case ActionTypeEnum.Text:
					{
						defaultTheme = actionsNode.GetLayoutDefinedTextClassValue();
						break;
					}
				}
			}
			if (defaultTheme == null)
			{
				// Reached when the parent is not an ActionsNode or the layout defined no class for
				// this type.
				switch (this.GetEffectiveActionType())
				{
					case ActionTypeEnum.Image:
						defaultTheme = new ClassType(Model, "Image_Action");
						break;
					case ActionTypeEnum.Text:
						defaultTheme = new ClassType(Model, "");
						break;
					case ActionTypeEnum.Button:
						// A Button in a grid's "Downloads Section" takes the export standard
						// action's ButtonClass; with no export action, it gets a ClassType built
						// from null.
						if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode && Position == "Downloads Section")
						{
							IStandardAction exportAction = GlobalSettings.GetExportStandardAction(Model);
							defaultTheme = new ClassType(Model, exportAction == null ? null : exportAction.ButtonClass);
						}
						else if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Jalnora)
						{
							// Jalnora-generated forms use a different main button class than the
							// other generators.
							defaultTheme = new ClassType(Model, "LanviRaButton_MainAction");
						}
						else
						{
							defaultTheme = new ClassType(Model, "Button_Standard");
						}
						break;
				}
			}
			
			return defaultTheme;
		}

		#endregion

		#region other


		public string GetName()
		{
			// Same value as IWebFormAction.Id and the preferred InternalCaption.
			return InternalName;
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption only when InternalName is null or empty.
				if (!String.IsNullOrEmpty(InternalName))
				{
					return InternalName;
				}
				return base.InternalCaption;
			}
		}

		string IWebFormAction.Id
		{
			get { return InternalName; }
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			// Every action of this kind reports that it should be generated.
			get { return true; }
		}

		internal override string VariableInternalId
		{
			get { return "Action"; }
		}

		public override bool IsComboAction
		{
			// True exactly when the parent is an action group.
			get { return Parent is ActionGroupNode; }
		}

		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				// A row action sits in grid columns directly or inside an action group there; its
				// grid is the nearest BaseGridNode ancestor.
				if (this.Parent is GridColumnsNode || (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode))
				{
					return this.GetParent<BaseGridNode>();
				}
                // Otherwise, look for an enclosing FreeStyleSection and take that section's grid.
                var fssn = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection"); 

				if (fssn != null)
				{
					return fssn.GetParent<BaseGridNode>();
				}
				else
				{
					// Null means the action is not tied to a grid row.
					return null;
				}
			} 
		}

		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("ContainerTable");
		}

		public override int GetHelpPageId()
		{
			return 19952;
		}

		/// <summary>
		/// The header class is empty for non-Jalnora generators. It must stay consistent with the
		/// cell classes emitted by AppendConditionalCellClassCode.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			// The & prefix turns the variable name into the reference used in the generated code
			// line.
			string variableName = "&" + this.GetVariableNameFromId("Action");
			CssClasses columnClasses = new CssClasses();
			// Non-Jalnora generators keep the empty class list, so the header class assigned is
			// empty.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Jalnora)
			{
				columnClasses = GetColumnClassListForAction();
			}
			sb.AppendLine(variableName + ".ColumnHeaderClass = " + columnClasses.GetValueForEventCodeAssignment());
		}

		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string variableName = "&" + this.GetVariableNameFromId("Action");
			CssClasses columnClasses = new CssClasses();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Jalnora)
			{
				columnClasses = GetColumnClassListForAction();
			}
			if (!String.IsNullOrEmpty(rowClass))
			{
				// The row class goes after the column classes, e.g. a rowClass of "Selected" adds
				// it to the responsive column classes; null or empty adds nothing.
				columnClasses.AddClass(rowClass);
			}
			sb.AppendLine(variableName + ".ColumnClass = " + columnClasses.GetValueForEventCodeAssignment());
		}

		public string GetVisibilityCheckCondition()
		{
			// Uses the declared Type: Button and Image test their control's Visible, Text tests
			// its variable's Visible.
			ActionTypeEnum type = this.Type;
			if (type == ActionTypeEnum.Button || type == ActionTypeEnum.Image)
			{
				return this.GetControlNameFromId("ActionControl") + ".Visible = True";
			}
			if (type == ActionTypeEnum.Text)
			{
				return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
			}
			// Any other type cannot be checked and throws.
			throw new NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, InternalName));
		}

		public bool HasConditionalVisibility()
		{
			// The order matters: a condition or Security always makes visibility conditional; with
			// no row selection the result is false even if ShowActionOnlyIfAvailable is set;
			// otherwise that flag decides.
			if (!String.IsNullOrEmpty(GetConditionText()))
			{
				return true;
			}
			if (Security)
			{
				return true;
			}
			if (EffectiveRowSelection() == RowSelectionEnum.None)
			{
				return false;
			}
			return ShowActionOnlyIfAvailable;
		}

	    #endregion others

		internal override string ControlName
		{
			get
			{
	             // Uses the effective type; an Image in a grid column is rendered as a grid
	             // variable, so its name is the variable reference, not a control.
	             switch (this.GetEffectiveActionType())
                {
                    case ActionTypeEnum.Button:
                        return GetControlNameFromId(@"ActionControl");
					case ActionTypeEnum.Image:
						if (this.Parent is GridColumnsNode)
						{
							return String.Format("&{0}", this.GetVariableNameFromId("Action"));
						}
						return GetControlNameFromId(@"ActionControl");
                    case ActionTypeEnum.Text:
						return String.Format("&{0}", this.GetVariableNameFromId("Action"));
                }
				// Types outside the three handled ones throw with the declared Type in the
				// message.
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}

        #region Web Form

	    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Members of an action group produce no markup here, while GetAbstractWebForm throws
			// for them instead.
			if (Parent is ActionGroupNode)
			{
				return sb.ToString();
			}
			// Actions bound to a standard event (EventType not None) fire "Enter"; the others fire
			// their own generated event name.
			string eventName = (String) (this.EventType == EventType.None? this.GetEventNameFromId("Event") : "Enter");
			ActionTypeEnum type = this.Type;
			string theme;
			if (Parent is GridColumnsNode)
			{
				Dictionary<string, object> colProps = new Dictionary<string, object>();
				switch (type)
				{
					case ActionTypeEnum.Image:
						{
							// A width of 0 keeps the column's automatic sizing.
							if (ImageColumnWidth > 0)
							{
								colProps["ColAutoResize"] = false;
								colProps["ColWidth"] = ImageColumnWidth;
							}
							colProps["eventGX"] = eventName;
							colProps["ReturnOnClick"] = ReturnOnClick;
							if (AlternateText != null) colProps.Add("alt", AlternateText);
							sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"),
																			  Theme.ToString(), String.Empty, true, null, colProps));
							break;
						}
					case ActionTypeEnum.Button:
						{
							// Buttons cannot be grid columns; IsValid rejects this combination
							// too.
							throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
						}
					case ActionTypeEnum.Text:
						{
							colProps["eventGX"] = eventName;
							colProps["ColReadOnly"] = true;
							colProps["ReturnOnClick"] = ReturnOnClick;
							sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"),
																			  Theme.ToString(), String.Empty, true, null, colProps));
							break;
						}
				}
				return sb.ToString();
			}
			switch (type)
			{
				case ActionTypeEnum.Image:
					{
						theme = Theme.ToString();
						string url = String.Empty;
						// The URL stays empty when no image is set or the key does not resolve to
						// an Image object.
						if (this.Image != null)
						{
							Jalnora.Genexus.Common.Objects.Image img = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
							if (img != null)
								url = img.Key.ToString();
						}

						Dictionary<string, object> props = new Dictionary<string, object>();
						if (AlternateText != null) props.Add("alt", AlternateText);

						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("ActionControl"),
						                                                      theme, url, eventName,
						                                                      Tooltip, props));
						break;
					}
				case ActionTypeEnum.Button:
					{
						theme = Theme.ToString();
						Dictionary<string, object> props = new Dictionary<string, object>();
						props.Add("title", Tooltip);
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("ActionControl"),
						                                                       theme, Caption, eventName, props));
						break;
					}
				case ActionTypeEnum.Text:
					{
						// Text actions tolerate a null Theme, while the Image and Button branches
						// call Theme.ToString() directly.
						theme = ((Theme == null) ? String.Empty : Theme.ToString());
						Dictionary<string, object> props = new Dictionary<string, object>();
						props.Add("eventGX", eventName);
						props.Add("readonly", true);
						props.Add("title", Tooltip);
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Action"),
																		  theme, null, props));
						break;
					}
			}
			return sb.ToString();
		}

	    public override string GetAbstractWebForm(WebFormPart webFormPart)
	    {

	        // Group members are rendered by other code, so asking for them here is an error.
	        if (this.Parent is ActionGroupNode)
	        {
	            throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
	        }
	        else if (this.Parent is GridColumnsNode)
	        {
                return this.GenerateActionInGrid();
	        }
	        else
	        {
	            return GenerateActionOutsideGrid();
	        }
	    }


	    internal string GenerateActionInGrid()
	    {
            var sb = new StringBuilder();
            Dictionary<string, object> props = new Dictionary<string, object>();
            CssClasses columnClasses = GetColumnClassListForAction();
	        // Uses the effective type, whereas GetWebForm switches on the declared Type.
	        var type = GetEffectiveActionType();
            var eventName = (String) (this.EventType == EventType.None ? this.GetEventNameFromId("Event") : "Enter");
            switch (type)
            {
                case ActionTypeEnum.Image:
                {
                    if (this.ImageColumnWidth > 0)
                    {
                        props["ColAutoResize"] = false;
                        props["ColWidth"] = ImageColumnWidth;
                    }
                    props["eventGX"] = eventName;
                    props["ReturnOnClick"] = ReturnOnClick;
                    // The responsive or group column classes are attached to the grid column
                    // itself.
                    props["ColumnClass"] = columnClasses.GetValueForWebFormProperty();
                    if (AlternateText != null)
                        props.Add("alt", AlternateText);
                    sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), String.Empty, null, props));
                    break;
                }
                case ActionTypeEnum.Button:
                {
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                }
                case ActionTypeEnum.Text:
                {
                    props["eventGX"] = eventName;
                    props["ColReadOnly"] = true;
                    props["ReturnOnClick"] = ReturnOnClick;
                    // Only text columns carry the node's Visible flag into the column.
                    props["ColVisible"] = Visible;
                    props["ColumnClass"] = columnClasses.GetValueForWebFormProperty();
                    var theme = ((Theme == null) ? String.Empty : Theme.ToString());
                    // The theme gets K2BT_TextAction added through UniqueWordList.AddUniqueWord,
                    // as in the outside-grid path.
                    sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction"), String.Empty, null, props));
                    break;
                }
            }
            return sb.ToString();
	    }
         
        private CssClasses GetColumnClassListForAction()
        {
            CssClasses columnClassesForAction;
            // Ordinary grid actions get responsive column classes from the overflow setting and
            // the four ShowIn flags.
            if (!(Parent is ActionGroupNode))
            {
                columnClassesForAction = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, MoveToOverflowMenu, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                return columnClassesForAction;
            }
            columnClassesForAction = new CssClasses();
            // Group members get a hidden column marked as an action column, plus the group's own
            // column class.
            columnClassesForAction.AddClass("K2BT_InvisibleColumn");
            columnClassesForAction.AddClass("ActionColumn");
            columnClassesForAction.AddClass((this.Parent as ActionGroupNode).GetGridActionColumnClass());
            // The hover class is added only when the general settings make grid actions visible on
            // row hover.
            if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.VisibleWhenRowHover)
            {
                columnClassesForAction.AddClass("ActionVisibleOnRowHover");
            }
            return columnClassesForAction;
        }

		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText,
			bool ShowInExtraSmall,
			bool ShowInSmall,
			bool ShowInMedium, bool ShowInLarge
			)
		{
			string url;
			Dictionary<string, object> props;
			// The base theme comes first, and each branch then adds one responsive class for its
			// type.
			var classes = new CssClasses(baseTheme);
			switch (actionType)
			{
                case ActionTypeEnum.Image:
                    {
                        classes.AddClass(WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
                        if (image == null)
                        {
                            url = String.Empty;
                        }
                        else
                        {
                            url = image.Key.ToString();
                        }
                        props = new Dictionary<string, object> {
                                        { "eventGX", eventName },
                                        { "title", tooltip }
                                    };
                        if (alternateText != null) props.Add("alt", alternateText);
                        // The image URL is the KB object's key, or empty when no image was given.
                        return WebLayoutHelper.Image(controlName, classes.GetValueForWebFormProperty(), url, props);
                    }
                case ActionTypeEnum.Button:
                    {
                        classes.AddClass(WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
                        props = new Dictionary<string, object> {
                                        { "title", tooltip }
                                    };
                        return WebLayoutHelper.Button(controlName, classes.GetValueForWebFormProperty(), caption, eventName, props);
                    }
                case ActionTypeEnum.Text:
                    {
                        classes.AddClass(WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
                        props = new Dictionary<string, object> {
                                        { "eventGX", eventName },
                                        { "readonly", true },
                                        { "title", tooltip },
                                        { "labelPosition", "None" }
                                    };
                        return WebLayoutHelper.Variable(variableName, classes.GetValueForWebFormProperty(), String.Empty, null, props);
                    }
                default:
                    // Types outside the three handled ones produce null instead of markup.
                    return null;
			}
		}

		private string GenerateActionOutsideGrid()
		{
			// Locals not needed by the action's type stay null: image and control name apply to
			// Image and Button, the variable name only to Text.
			string theme = null;
			Jalnora.Genexus.Common.Objects.Image image=null;
			string controlName = null;
			string variableName = null;
			string eventName = null;
			var type = this.Type;
			switch (type)
			{
				case ActionTypeEnum.Image:
					{
						if (Image != null)
						{
							image = Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
						}
						// Image actions outside a grid are wired like buttons and text actions:
						// "Enter" when bound to a standard event, else their own generated event.
						eventName = (String) (this.EventType == EventType.None ? this.GetEventNameFromId("Event") : "Enter");
						theme = Theme.ToString();
						controlName=GetControlNameFromId("ActionControl");
						break;
					}
				case ActionTypeEnum.Button:
					{
						theme = Theme.ToString();
						controlName = GetControlNameFromId("ActionControl");
						eventName = (String) (this.EventType == EventType.None ? this.GetEventNameFromId("Event") : "Enter");
						break;
					}
				case ActionTypeEnum.Text:
					{
                        theme = (Theme == null) ? String.Empty : Theme.ToString();
						theme = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
						variableName = GetVariableNameFromId("Action");
						eventName = (String) (this.EventType == EventType.None ? this.GetEventNameFromId("Event") : "Enter");
						break;
					}
			}

			// Passes this.Type again, so a type not handled above reaches the static overload and
			// yields null.
			return GenerateActionOutsideGrid(this.Type, theme, image, controlName, variableName, Caption, eventName, Tooltip, AlternateText,
			                                 ShowInExtraSmall,ShowInSmall, ShowInMedium, ShowInLarge);
		}

        #endregion

    }

}
