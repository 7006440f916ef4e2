/*
 * Defines a designer node for a combo-box action selector: its child action nodes become items of
 * a dropdown variable, and the node generates that variable, the form markup, the event code and
 * the initialization code for it. The class attributes declare what the node generates: a varchar
 * Combo variable, a bitmap Action variable, image and table controls, and two event methods.
 * Markup depends on whether the parent is a grid columns node (grid column cells) or not (a plain
 * variable with an image, or a one-row table in the abstract layout). The
 * ExecuteComboActionOnClick setting decides whether the selected action runs from the combo's
 * Click event or from a separate image event, and GetMethod emits only the matching one.
 * Initialize builds Load or Refresh code that clears and refills the combo, runs the children's
 * security initialization, and removes items that fail a permission or condition check;
 * GetVisibilityCheckCondition then tests how many items remain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.RuleProcessor;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Application;
using LanviRa.Resources;
using Artech.Core.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each VariableDef, ControlDef and MethodDef is the id that the
	/// GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId calls below pass, such as
	/// "Combo", "Action", "ActionControl" or "Event"; renaming an id here means changing those
	/// calls too.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Source, "{InternalName}_Combo", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Source, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Image, ControlVisibilityType_Enum.Event, "{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Event, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Event, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Void, MethodVisibilityType_Enum.Event, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Void, MethodVisibilityType_Enum.Event, "&{InternalName}_Combo.Click", true)]
	public class ComboNode: NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart):base(parent, formDesignerPart)
		{
		}

		#region Properties declaration

		/// <summary>
		/// When Caption is empty, no leading placeholder item is added to the combo, the generated
		/// event code has no empty-selection case, and the visibility check counts from zero
		/// instead of one.
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public string Caption
		{
			get
			{
				 return GetPropertyValue<string>("Caption");
			}
			set
			{
				 SetPropertyValue("Caption", value);
			}
		}

		/// <summary>
		/// The generated event code shows this message when the empty placeholder value is
		/// selected, and it does so only when Caption is non-empty.
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public string PleaseSelectItemMessage
		{
			get
			{
				 return GetPropertyValue<string>("PleaseSelectItemMessage");
			}
			set
			{
				 SetPropertyValue("PleaseSelectItemMessage", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty hides this property when the parent is an ActionsNode or a
		/// GridColumnsNode.
		/// </summary>
		[DefaultValue(true)]
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public override bool NoSkip
		{
			get
			{
				 return GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				 SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty shows this property only when the parent is an ActionsNode that does
		/// not sit inside a grid.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinitionAttribute()]
		[Description("Position")]
		[Category("Layout")]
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
		/// The allowed values come from GetValues, and IsVisibleProperty shows this property only
		/// when the parent is an ActionsNode inside a grid.
		/// </summary>
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeValuesResolver()]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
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
		#endregion

		#region Resolvers

		/// <summary>
		/// Chooses the layout object by the root form's generator: an Abstract generator uses the
		/// responsive layout object and any other uses the classic one. Each available actions
		/// region becomes a value whose stored text and display text are the same string; any other
		/// property gets an empty list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode rootWebFormNode = FormDesignerPart.RootElement as WebFormNode;
				if (rootWebFormNode.WebFormGenerator == WebFormGenerators_Enum.Abstract)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(rootWebFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(rootWebFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
				}
				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Both defaults are read from the designer settings. Any other property name routed here
		/// throws, so a new property that uses the default-value resolver needs its own case in
		/// this switch.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "Caption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
					return true;
				case "PleaseSelectItemMessage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
					return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion
		#region IVariablesGenerator
		/// <summary>
		/// The Combo variable is always yielded; the bitmap Action variable exists only under grid
		/// columns, where it holds the action image for each row.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable variable = new Variable(variablesPart);
			variable.Type = eDBType.VARCHAR;
			variable.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(variable, "Combo");

			if (Parent is GridColumnsNode)
			{
				variable = new Variable(variablesPart);
				variable.Type = eDBType.BITMAP;
				yield return new FormVariable(variable, "Action");
			}
		}
		#endregion

		#region IWebFormGenerator members

		/// <summary>
		/// Inside grid columns the combo becomes a grid column sized from ComboSelectorWidth.
		/// Outside a grid it becomes a plain variable. In both cases an image column or image
		/// control wired to the Event method is added only when ExecuteComboActionOnClick is off.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> subTypeProperties;

			if (Parent is GridColumnsNode)
			{
				subTypeProperties = new Dictionary<string, object>();
				subTypeProperties["ColTitleExpression"] = string.Empty;
				subTypeProperties["ColAutoResize"] = false;
				subTypeProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				sb.Append(WebForm.GridVariable((string)GetVariableNameFromId("Combo"), "", "", true, null, subTypeProperties));

				// When ExecuteComboActionOnClick is on, no image column is emitted because the
				// combo's ClickEvent runs the action instead.
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					subTypeProperties = new Dictionary<string, object>();
					subTypeProperties["ColTitleExpression"] = string.Empty;
					subTypeProperties["ColAutoResize"] = false;
					subTypeProperties["eventGX"] = GetEventNameFromId("Event");
					subTypeProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					subTypeProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					sb.Append(WebForm.GridVariable((string)GetVariableNameFromId("Action"), null, string.Empty, true, null, subTypeProperties));
				}
			}
			else
			{
				sb.Append(WebForm.Variable((string)GetVariableNameFromId("Combo"), "", null));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					subTypeProperties = new Dictionary<string, object>();
					// The alt attribute is set only for a non-empty tooltip.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						subTypeProperties["alt"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					}
					sb.Append(WebForm.Image((string)GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), (string)GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, subTypeProperties));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Uses the same grid-or-not split as GetWebForm, but for the abstract (responsive) layout.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
				return GetAbstractWebFormInGrid();
			else
				return GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Lays out a one-row table named by the Table_ComboActionContainer control. The first cell
		/// holds the combo with its label suppressed, and a second cell with the action image is
		/// added only when the action does not run on click.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> subTypeProperties;

			subTypeProperties = new Dictionary<string, object>();
			subTypeProperties["labelPosition"] = "None";

			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTable((string)GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable((string)GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, subTypeProperties));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			if ( !settings.ExecuteComboActionOnClick )
			{
				subTypeProperties = new Dictionary<string, object>();
				subTypeProperties["eventGX"] = GetEventNameFromId("Event");
				subTypeProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image((string)GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), subTypeProperties));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			
			return sb.ToString();
		}
		/// <summary>
		/// Emits the combo as a grid column and, when the action does not run on click, a second
		/// column for the Action bitmap variable wired to the Event method.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> subTypeProperties;
			subTypeProperties = new Dictionary<string, object>();
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			subTypeProperties["ColAutoResize"] = false;
			subTypeProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable((string)GetVariableNameFromId("Combo"), null, "", null, subTypeProperties));

			if ( !settings.ExecuteComboActionOnClick )
			{
				subTypeProperties = new Dictionary<string, object>();
				subTypeProperties["ColTitleExpression"] = string.Empty;
				subTypeProperties["ColAutoResize"] = false;
				subTypeProperties["eventGX"] = GetEventNameFromId("Event");
				subTypeProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				subTypeProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable((string)GetVariableNameFromId("Action"), null, null, null, subTypeProperties));
			}
			return sb.ToString();
		}
		#endregion
		#region IWebFormAction members

		/// <summary>
		/// The two method ids are alternatives. With ExecuteComboActionOnClick on, only ClickEvent
		/// gets code; with it off, only Event does. Null is returned when an enclosing ActionsNode
		/// handles invocation itself. For a caption "Select" and children A and B, the body is "Do
		/// Case", a case for the empty value that shows the message, a case for !'A' and a case for
		/// !'B' each holding that action's main code, "EndCase", and then SetEmpty to reset the
		/// selection.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.InternalId == "Event" || method.InternalId == "ClickEvent")
			{
				WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);
				if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
					return null;
				if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
					return null;
				if (method.InternalId != "ClickEvent" && settings.ExecuteComboActionOnClick)
					return null;

				StringBuilder sb = new StringBuilder();
				// Without child actions the result is an empty string rather than null.
				if (GetChildrenByType<ActionNode>().Any())
				{
					sb.AppendLine("Do Case");

					if (!string.IsNullOrEmpty(Caption))
					{
						sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
						sb.AppendLine("msg(!'" + PleaseSelectItemMessage + "')");
					}

					foreach (ActionNode a in GetChildrenByType<ActionNode>())
					{
						sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + a.InternalName + "'");
						sb.AppendLine(a.GenerateMainMethodContentForAction());
					}
				
					sb.AppendLine("EndCase");
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
				}
				return sb.ToString();
			}
			// Any method id other than the two handled above throws.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
		}

		/// <summary>
		/// Neither generated event takes parameters, and existing user parameters are not kept.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion
		#region IInitializeNode members

		/// <summary>
		/// The container control used for NoSkip handling is the NoSkip action container table
		/// declared in the class attributes.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return (string)GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Yields the nearest BaseGridNode ancestor when the combo sits directly in grid columns,
		/// or in a combo that does. Otherwise it uses the grid above an enclosing free-style
		/// section, and null when there is none.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode)
				{
					return base.GetParent<BaseGridNode>();
				}
				else if (this.Parent is ComboNode
					&& this.Parent.Parent is GridColumnsNode)
				{
					return base.GetParent<BaseGridNode>();
				}
				FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)base.SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSectionNode != null)
				{
					return freeStyleSectionNode.GetParent<BaseGridNode>();
				}
				return null;
			}
		}

		/// <summary>
		/// Only children that return SDT load code take part. Each one adds a check that removes
		/// its item from the combo when the activity list entry at the running index is not
		/// authorized. For example, with beforeIndex 3 and two of three children contributing, the
		/// checks use Item(3) and Item(4), afterIndex ends at 5, and the method returns true.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder strLoadSDT = new StringBuilder();
			StringBuilder strCheckPermission = new StringBuilder();
			afterIndex = beforeIndex;
			foreach (ActionNode sd in base.GetChildrenByType<ActionNode>())
			{
				String codeElement = sd.GenerateSecuritySDTLoadCode(tabs);
				if (codeElement != null)
				{
					strLoadSDT.Append(codeElement);
					strCheckPermission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					strCheckPermission.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), sd.InternalName, tabs);
					strCheckPermission.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex = afterIndex + 1;
				}
			}
			loadSDT = strLoadSDT.ToString();
			checkPermission = strCheckPermission.ToString();
		
			return (afterIndex != beforeIndex);
		}

		/// <summary>
		/// Only Refresh and Load produce code, Create yields an empty string, and any other event
		/// throws. A combo inside grid columns or a free-style section must be initialized in Load
		/// and any other combo in Refresh; the two checks below throw on a mismatch.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if(event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
				if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));

				// An enclosing ActionsNode that handles initialization, or one inside a grid,
				// generates this code itself.
				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
					return string.Empty;

				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
					return string.Empty;

				StringBuilder sb = new StringBuilder();
				// In the grid Load event, the Action bitmap is loaded from the configured selector
				// image.
				if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
				{
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"), 
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
				}
				AppendClearComboContentsCode(tabs, sb);
				// Every child is cast to ActionNode here and to IInitialize below, so all children
				// must be both. Items are added in child order after the optional caption item.
				foreach (ActionNode actionNode in (Children))
				{
					sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')"
						, GetVariableNameFromId("Combo"), actionNode.InternalName, actionNode.Caption, tabs);
				}
				// The ActivityList variable is declared once, just before the first child that
				// returns LoadSDT code. childIndex only advances for contributing children, so
				// their CheckSecurity code refers to consecutive activity list positions; with
				// children A (no security), B and C, B uses 1 and C uses 2.
				bool appendActivityListDeclaration = true;
				int childIndex = 1;
				StringBuilder CheckPermissionCode = new StringBuilder();
				foreach (IInitialize child in Children)
				{
					string initializeCode = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", childIndex);
					if (!string.IsNullOrEmpty(initializeCode))
					{
						if (appendActivityListDeclaration)
						{
							appendActivityListDeclaration = false;
							sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()",
								FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
						}
						sb.Append(initializeCode);
						CheckPermissionCode.Append(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", childIndex++));
					}
				}
				// The authorization call and the permission checks are emitted only when at least
				// one child added an activity.
				if (!appendActivityListDeclaration)
				{   
					sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})",
						FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(CheckPermissionCode);
				}

				// Condition trimming runs after permission trimming. Each child with non-empty
				// condition text loses its item when that condition is false.
				foreach (ActionNode child in (Children))
				{
					if (child.Condition != null && !string.IsNullOrEmpty(child.Condition.Data))
					{
						sb.AppendFormat("\r\n{1}If not ({0})", child.Condition.Data, tabs);
						sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), child.InternalName, tabs);
						sb.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}
				return sb.ToString();
			}
			else if (event_type == Event_Type.Create)
			{
				return string.Empty;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
		}
		/// <summary>
		/// Clears the combo and, when Caption is set, adds it as an item with an empty value. The
		/// item is wrapped in the start and end caption symbols when
		/// AddStartEndCaptionInComboActions is on. That empty value is the one the generated event
		/// code treats as "nothing selected".
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
			if (!string.IsNullOrEmpty(Caption))
			{
				if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
				}
				else
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
				}
			}
		}

		/// <summary>
		/// An empty or null rowClass resets the combo column class to an empty string instead of
		/// leaving the previous class in place.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (string.IsNullOrEmpty(rowClass))
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			}
			else
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
			}
			return;
		}
		#endregion
		#region IVisiblePropertyNode implementation
		/// <summary>
		/// Position applies only to an ActionsNode inside a grid and Region only to an ActionsNode
		/// outside one. NoSkip is hidden under an ActionsNode or directly in grid columns, and
		/// every other property is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName,IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "Position":
					if (Parent is ActionsNode)
						return Parent.Parent is BaseGridNode;
					return false;
				case "Region":
					if (Parent is ActionsNode)
						return !(Parent.Parent is BaseGridNode);
					return false;
				case "NoSkip":
					if (Parent is ActionsNode)
						return false;
					return !(Parent is GridColumnsNode);
				default:
					return true;
			}
		}
		#endregion
		#region INodeIsVisibleProperty Members

		/// <summary>
		/// True when any ancestor is a grid columns node or a free-style section; Initialize uses
		/// this to require the Load event instead of Refresh.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}
		#endregion
		
		#region Public methods

		public string GetVisibilityCheckCondition()
		{
			// The combo counts as visible only while at least one action item is left after
			// permission and condition trimming, not counting the caption item if there is one.
			return "&" + GetVariableNameFromId("Combo") + ".Count > " + (string.IsNullOrEmpty(Caption) ? "0" : "1");
		}


		/// <summary>
		/// The combo has conditional visibility as soon as any of its child actions has it.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return GetChildrenByType<ActionNode>().Any(a=>a.HasConditionalVisibility());
		}
		#endregion

		#region NodeConnector
		public override int GetHelpPageId()
		{
			return 19954;
		}
		#endregion
	}
}
