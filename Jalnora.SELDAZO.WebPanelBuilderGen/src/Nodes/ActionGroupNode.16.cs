/*
 * Generates an action group that gathers its child actions under one control. With the classic
 * generator the group is a combo box: one item per child action, plus an optional caption item,
 * and a dispatch event that runs the chosen action. With the responsive generator it is a user
 * control holding one button per child action, and its visibility follows those buttons. Almost
 * every method branches on the root web form's generator and on whether the node sits in grid
 * columns. Initialize fills the combo, and GetMethod matches the same item values, so the two must
 * agree on each action's InternalName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the controls, methods and variables the node owns, each named from a template
	/// expanded with its InternalName. Ids such as "Combo", "ActionGroupUC" and "Event", passed to
	/// the name lookups below, match these declarations.
	/// </summary>
	[ControlDef("ActionGroupContents", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "ActionGroupContents_{InternalName}", true)]
	[ControlDef("ActionGroupUC", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "ActionGroupUC_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
	[MethodDef("Event", MethodType_Enum.Literal, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UpdateVisibility", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'UpdateVisibility_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Literal, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo", false)]
	public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn
	{
		public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Caption to show on the combo action before user selects an item.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}
		
		/// <summary>
		/// Message shown when user clicks but has not selected an item.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}
		
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
			set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
		}
		
		[Category("Layout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Description("Position")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		[Category("Layout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		#region IValuesGenerator Members

		/// <summary>
		/// Only Position has a value list. Its choices are the regions the active layout object
		/// allows: the responsive layout object when the form uses the responsive generator,
		/// otherwise the classic one. Every other property yields an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject currLayoutObject = null;
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					currLayoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					currLayoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
				}
				return currLayoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}

			return Enumerable.Empty<ValuesItem>();
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Supplies defaults for Caption and PleaseSelectItemMessage from the designer settings and
		/// reports true. Any other property name throws a designer exception that names the
		/// property and this node's path, so a new resolvable property needs its own branch here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName.Equals("Caption"))
			{
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
				return true;
			}
			if (propertyName.Equals("PleaseSelectItemMessage"))
			{
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
				return true;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#endregion

		
		#region IWebFormAction Members

		string IWebFormAction.Id
		{
			get { return this.Name; }
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			get { return true; }
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// The combo variable is always produced as a character select control. The bitmap Action
		/// variable is produced only when the group sits directly in grid columns. There it backs
		/// the image column built by GetWebForm, and Initialize loads its picture in the Load
		/// event.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable vCombo = new Variable(variablesPart);
			vCombo.Type = eDBType.VARCHAR;
			vCombo.SetPropertyValue("ControlType", ControlsTypes_Enum.SELECT);
			yield return new FormVariable(vCombo, "Combo");
			
			if (this.Parent is GridColumnsNode)
			{
				Variable vAction = new Variable(variablesPart);
				vAction.Type = eDBType.BITMAP;
				yield return new FormVariable(vAction, "Action");
			}
		}

		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Builds the classic form markup: a combo, plus an image that triggers the Event method
		/// unless the settings make choosing an item run the action itself.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			Dictionary<string, object> ph;
			Dictionary<string, object> htmlParameters;

			sb = new StringBuilder();

			// Inside grid columns both controls become grid columns with no title and no auto
			// resize. Their widths and the image tooltip come from the settings.
			if (Parent is GridColumnsNode)
			{
				ph = new Dictionary<string, object>();
				ph["ColTitleExpression"] = String.Empty;
				ph["ColAutoResize"] = false;
				ph["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Combo"), "", "", true, null, ph));

				// The trigger image is omitted when ExecuteComboActionOnClick is on. In that case
				// GetMethod dispatches from ClickEvent instead of Event, so an image would have no
				// handler.
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					ph = new Dictionary<string, object>();
					ph["ColTitleExpression"] = String.Empty;
					ph["ColAutoResize"] = false;
					ph["eventGX"] = this.GetEventNameFromId("Event");
					ph["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					ph["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), null, String.Empty, true, null, ph));
				}
			}
			else
			{
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("Combo"), "", null));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					htmlParameters = new Dictionary<string, object>();
					// The alt attribute is added only for a non-empty tooltip. The tooltip is
					// still passed separately to WebForm.Image either way.
					if (!String.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						htmlParameters.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}
					sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), this.GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, htmlParameters));
				}
			}

			return sb.ToString();
		}

		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// The responsive layout differs by placement: in grid columns each child action renders
		/// itself, elsewhere the group wraps its actions in a user control.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
			{
				return GetAbstractWebFormInGrid();
			}
			else
			{
				return GetAbstractWebFormOutsideGrid();
			}
		}

		#endregion

		#region IWebFormGenerator Util Methods

		/// <summary>
		/// Opens the group user control with the caption as its header, then a contents slot
		/// holding one single-cell row per child action. Each row has a button bound to that
		/// action's own Event method. Open and close calls are paired, so the markup stays
		/// balanced.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb;

			Dictionary<string, object> htmlParameters;
			htmlParameters = new Dictionary<string, object>();
			htmlParameters.Add("HeaderCaption", this.Caption);

			sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginUserControl(this.Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", htmlParameters));

			sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(this.GetControlNameFromId("ActionGroupContents"), "Contents"));
                
            foreach (var action in this.GetChildrenByType<ActionNode>())
            {
                sb.Append(WebLayout.BeginTableRow());
                sb.Append(WebLayout.BeginTableCell());
                sb.Append(WebLayout.Button(action.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", action.Caption, action.GetEventNameFromId("Event")));
                sb.Append(WebLayout.EndTableCell());
                sb.Append(WebLayout.EndTableRow());
            }

            sb.Append(WebLayoutHelper.EndTable());

			sb.Append(WebLayoutHelper.EndUserControl());

			return sb.ToString();
		}

		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb;

			sb = new StringBuilder();
			foreach (var action in this.GetChildrenByType<ActionNode>())
			{
				sb.Append(action.GenerateActionInGrid());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Only responsive forms add header setup, delegated to each child action in order. Classic
		/// forms get nothing from this group.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                {
                    action.AppendColumnHeaderInitialization(sb);
                }
            }
        }
        
        /// <summary>
        /// Classic forms set the class on the single combo column. An empty or null rowClass yields
        /// an empty class literal rather than a missing assignment. Responsive forms have one
        /// column per action, so each child appends its own code.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
            {
                if (string.IsNullOrEmpty(rowClass))
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
                }
                else
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
                }
            }
            else
            {
                foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                {
                    action.AppendConditionalCellClassCode(sb, rowClass);
                }
            }
        }

		#endregion

		#region IMethodsGenerator Members

		/// <summary>
		/// Only for responsive forms outside grid columns, otherwise null. The group control is
		/// shown when any child button is visible. For children A and B this emits "If A.Visible =
		/// True or B.Visible = True", then the show/hide branches for the group control.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UpdateVisibility")]
		public string GenerateUpdateVisibilitySubroutineCode()
		{
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive && (!this.IsInsideParentType<GridColumnsNode>()))
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + String.Join(" or ", this.GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True")));
				sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = True");
				sb.AppendLine("Else");
				sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
				sb.AppendLine("EndIf");

				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Produces the dispatch code for either Event or ClickEvent; any other method id throws.
		/// Null means no code: responsive forms show buttons that carry their own events, and a
		/// parent ActionsNode that handles invocation takes over.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.InternalId == "Event" || method.InternalId == "ClickEvent")
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					return null;
				}

				WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
				{
					return null;
				}

				// Exactly one of the two events gets code. ClickEvent is used when
				// ExecuteComboActionOnClick is on and Event when it is off, so the combo's value
				// is never dispatched twice.
				if (method.InternalId == "ClickEvent")
				{
					if (!settings.ExecuteComboActionOnClick)
					{
						return null;
					}
				}
				else if (settings.ExecuteComboActionOnClick)
				{
					return null;
				}

				StringBuilder sb = new StringBuilder();

				// A group with no child actions returns an empty string instead of null.
				if (this.GetChildrenByType<ActionNode>().Any())
				{
					sb.AppendLine("Do Case");
					// When a caption exists, AppendClearComboContentsCode adds it as an item with
					// the same value this case matches. Choosing that caption item therefore shows
					// the please-select message instead of running an action. The message is
					// quote-escaped for the literal.
					if (!String.IsNullOrEmpty(Caption))
					{
						sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !''");
						sb.AppendLine("msg(!'" + EscapeQuotes(this.PleaseSelectItemMessage) + "')");
					}
					
					foreach (var action in this.GetChildrenByType<ActionNode>())
					{
						// Each case compares the combo to the action's InternalName, the same
						// value Initialize used in AddItem. It then inlines that action's main
						// method body.
						sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
						sb.AppendLine(action.GenerateMainMethodContentForAction());
					}

					sb.AppendLine("EndCase");
					// Resets the combo after dispatch, whichever case ran.
					sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".SetEmpty()");
				}

				return sb.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
			}
		}

		#endregion

		#region IMethodsGenerator Util Methods

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region IActionAncestor Members

		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		#endregion

		#region IActionGroupActionColumn

		/// <summary>
		/// Finds the grid that owns this group when the group acts per row. That is the case when
		/// it sits directly in grid columns, in a group that does, or anywhere inside a free-style
		/// section, where that section's grid is used. Otherwise it returns null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
				}
				if (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
				}

				var fss = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (fss != null)
				{
					return fss.GetParent<BaseGridNode>();
				}

				return null;
			}
		}

		#endregion

		#region ISecurityLoadCodeGenerator Members

		/// <summary>
		/// Numbers the permission items for children that produce security load code, starting at
		/// beforeIndex. For example, with beforeIndex 3 and two such children, items 3 and 4 are
		/// checked and afterIndex ends at 5. Each failed check hides that action. The result is
		/// true only if at least one child contributed.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder checkPermissionSb;
			StringBuilder securityCodeSb;

			securityCodeSb = new StringBuilder();
			checkPermissionSb = new StringBuilder();

			afterIndex = beforeIndex;
			
			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				String actLoadSdt;

				actLoadSdt = action.GenerateSecuritySDTLoadCode();
				if (actLoadSdt != null)
				{
					securityCodeSb.Append(actLoadSdt);
					// The item index must equal the position at which the matching load code was
					// appended, which is why afterIndex only advances for children that produced
					// code.
					checkPermissionSb.AppendLine(String.Format("If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex));
					action.HideAction(checkPermissionSb);
					checkPermissionSb.AppendLine("EndIf");
					afterIndex++;
				}
			}

			loadSDT = securityCodeSb.ToString();
			checkPermission = checkPermissionSb.ToString();

			return afterIndex != beforeIndex;
		}
		
		#endregion

		#region IInitialize Members

		/// <summary>
		/// Load and Refresh produce classic combo setup. AfterInitialize produces responsive header
		/// and visibility setup. Any other event type throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				// Groups inside grid columns or free-style sections must be set up in Load, all
				// others in Refresh. The wrong event throws a message naming the caption.
				if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
				}
				if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
				}
				// A parent ActionsNode that handles initialization, or one that belongs to a grid,
				// does the setup itself, so nothing is emitted here.
				if (this.Parent is ActionsNode && (((ActionsNode)this.Parent).HandlesActionInitialization))
				{
					return String.Empty;
				}
				if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode))
				{
					return String.Empty;
				}
				WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
				if (webForm.WebFormGenerator == WebFormGenerators_Enum.Classic)
				{
					StringBuilder sb = new StringBuilder();
					// Classic setup order: the grid image (Load in grid only), clear and caption
					// item, one item per child, security, then removal of items whose condition
					// fails. Removal must come after the items exist.
					if (event_type == Event_Type.Load && (Parent is GridColumnsNode))
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Action") + ".FromImage(" + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.Model) + ")");
					}
					this.AppendClearComboContentsCode(tabs, sb);

					foreach (ActionNode action in this.Children)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + EscapeQuotes(action.Caption) + "')");
					}

					// The activity list is created once, before the first child that yields
					// security load code. Its indexes start at 1 and advance only for such
					// children, so the load and check calls for one child share an index.
					bool isFirst = true;
					int actionSecurityIndex = 1;
					StringBuilder securityCheckSb = new StringBuilder();

					foreach (IInitialize child in this.Children)
					{
						// Every child is asked for Refresh setup with the "LoadSDT" part id. A
						// child's "CheckSecurity" code is gathered separately and appended only
						// after the authorization call has filled the list.
						string actionInit = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", actionSecurityIndex);
						if (!String.IsNullOrEmpty(actionInit))
						{
							if (isFirst)
							{
								isFirst = false;
								sb.AppendLine("&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + " = new SELDAZOActivityList()");
							}
							sb.AppendLine(actionInit);
							securityCheckSb.AppendLine(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", actionSecurityIndex));
							actionSecurityIndex++;
						}
					}
					if (!isFirst)
					{
						sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
						sb.Append(securityCheckSb);
					}

                    // An action whose condition text is non-empty is kept only when that condition
                    // holds at run time. Otherwise its item is removed from the combo.
                    foreach (ActionNode actionNode in this.Children)
                    {
                        if (!string.IsNullOrEmpty(actionNode.GetConditionText()))
                        {
                            sb.AppendLine("If not (" + actionNode.GetConditionText() + ")");
                            sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".RemoveItem(!'" + actionNode.InternalName + "')");
                            sb.AppendLine("EndIf");
                        }
                    }

					return sb.ToString();
				}
				else
				{
					return String.Empty;
				}
			}
			else if (event_type == Event_Type.AfterInitialize)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					StringBuilder sb = new StringBuilder();
					if (!this.IsInsideParentType<GridColumnsNode>())
					{
						sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + this.Caption + "\"");

						foreach (var action in this.GetChildrenByType<ActionNode>())
						{
							sb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
						}
					}
					return sb.ToString();
				}
				else
				{
					return String.Empty;
				}
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
			}
		}
		#endregion

		#region IInitialize Util Methods

		internal string GetGridActionColumnClass()
		{
			return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(this.GetActionGroupPositionInGrid());
		}

		/// <summary>
		/// One-based position among sibling action groups of the same parent, so the second group
		/// in a grid gets 2. GetGridActionColumnClass maps that position to a column class.
		/// </summary>
		private int GetActionGroupPositionInGrid()
		{
			return ((BaseDesignerNode)this.Parent).GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
		}

		/// <summary>
		/// Classic only: empties the combo, then adds the caption as the first item when one is
		/// set. Initialize calls this before adding the action items, so the caption always stays
		/// first.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");
				
				if (!String.IsNullOrEmpty(Caption))
				{
					// With the setting on, the caption is wrapped in the start and end symbols.
					// The caption's value is inserted into the generated string literal with its apostrophes doubled.
					if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + EscapeQuotes(this.Caption) + "' + SELDAZOSymbols.ComboActionEndCaption)");
					}
					else
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + EscapeQuotes(this.Caption) + "')");
					}
				}
			}
		}

		/// <summary>
		/// Doubles apostrophes so a value fits inside a single-quoted generated literal. For
		/// example, Don't becomes Don''t. Null passes through as null.
		/// </summary>
		private static string EscapeQuotes(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		#endregion

		#region IApplicableAction Members

		/// <summary>
		/// Position and Region are never both shown. Position appears only for a group under an
		/// ActionsNode that belongs to a grid, and Region only under an ActionsNode that does not.
		/// All other properties are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName.Equals("Position"))
			{
				if (this.Parent is ActionsNode)
				{
					return this.Parent.Parent is BaseGridNode;
				}
				else
				{
					return false;
				}
			}
			if (propertyName.Equals("Region"))
			{
				return (this.Parent is ActionsNode) && !(this.Parent.Parent is BaseGridNode);
			}
			
			return true;
		}


		#endregion
		
		#region Internal methods
		
		protected override bool InternalValidateData(OutputMessages output)
		{
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}
		
		/// <summary>
		/// True when any ancestor is grid columns or a free-style section. Initialize uses this to
		/// require the Load event over Refresh.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}
		
		/// <summary>
		/// Emits the generated condition that another node can test to see whether the group is
		/// showing. Responsive forms test the group control, and classic forms test that the combo
		/// has items.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
			}
			else
			{
				return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
			}
		}
		
		/// <summary>
		/// True if at least one child action has conditional visibility.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}
		#endregion

		#region IWebHelpProvider Members

		public override int GetHelpPageId()
		{
			return 19954;
		}

		#endregion
		#region IStandardGridActionGroupColumn Members

		public string GetCaption()
		{
			return this.Caption;
		}

		/// <summary>
		/// Exposes all children as the group's member actions, in child order.
		/// </summary>
		public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
		{
			return this.Children.Cast<IStandardGridActionGroupMember>();
		}
		#endregion
	}
}
