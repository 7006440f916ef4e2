/*
 * Generates a combo-box action selector for a web panel: the selected item picks one of the node's
 * child actions. GetVariables declares a VARCHAR combo variable, plus a BITMAP action variable
 * when the parent is a GridColumnsNode. GetWebForm and GetAbstractWebForm emit the combo, and a
 * separate trigger image or column when ExecuteComboActionOnClick is off. GetMethod writes a Do
 * Case that dispatches on the selected item to each child ActionNode. Initialize and
 * GetSecurityCode fill the combo with the children and then remove items that fail authorization
 * or their Condition. Whether the parent is a GridColumnsNode decides almost every branch, and the
 * WebPanelDesignerSettings values drive widths, images and tooltips.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.Common;
using Jalnora.Common.Helpers;
using Jalnora.Common.Framework;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The id strings declared here ("Combo", "Action", "Event", "ClickEvent", "ActionControl" and
	/// the two table ids) are the ids passed to GetVariableNameFromId, GetEventNameFromId and
	/// GetControlNameFromId below. The names are templates built on {InternalName}.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Protected, "{InternalName}_Combo", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Combo.Click", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Protected, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		/// <summary>
		/// Passes the parent node and designer part to NoSkipAction; the node keeps no state of its
		/// own beyond its property bag.
		/// </summary>
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#region Properties

		/// <summary>
		/// A non-empty Caption adds an empty-keyed first item to the combo in
		/// AppendClearComboContentsCode, and an empty-key case in the code from GetMethod. Its
		/// default comes from ComboSelectorCaption through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Used only by the generated event code, and only when Caption is non-empty: it is the
		/// message shown when the empty-keyed caption item is still selected.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		/// <summary>
		/// Shown in the property grid only when the parent is neither an ActionsNode nor a
		/// GridColumnsNode, per IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Shown only when the combo sits in an ActionsNode that is not inside a BaseGridNode, per
		/// IsVisibleProperty.
		/// </summary>
		[Description("Position")]
		[NodePropertyDefinition]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Shown only for an ActionsNode inside a BaseGridNode; its allowed values come from
		/// GetValues.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Lists Position choices from the layout object of the root web form. The responsive
		/// layout object is used when the generator is ResponsiveWebForm_v2, and the classic one
		/// otherwise. Every other property name gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				// webForm is dereferenced without a null check on the next line, so the root
				// element must be a WebFormNode whenever Position values are requested.
				WebFormNode webForm = (object)FormDesignerPart.RootElement as WebFormNode;
				if (webForm.WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm_v2)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, FormDesignerPart.Model);
				}
				// Each available actions region name serves as both the stored value and the
				// displayed text.
				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}

		#endregion

		#region Overrides of INodeGetDefaultValue
		/// <summary>
		/// Called when a the default value for a property must be retrieved.
		/// </summary>
		/// <param name="propertyName">Name of the property which default value is being retrieved.</param>
		/// <param name="properties">Collection of the current property values.</param>
		/// <param name="value">Value to be assigned to the default value of the property.</param>
		/// <returns>true, whether the default value for the property exists; otherwise returns false.</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Both defaults are read from WebPanelDesignerSettings at the moment of the request,
			// not from a value stored on the node.
			switch (propertyName)
			{
				case "Caption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
					return true;
				case "PleaseSelectItemMessage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
					return true;
			}
			// Any other property name throws instead of returning false, so only these two
			// properties may rely on this resolver.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region Overrides of IVariablesGenerator

		/// <summary>
		/// The combo variable is always yielded first.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable combo = new Variable(variablesPart);
			combo.Type = eDBType.VARCHAR;
			combo.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(combo, "Combo");

			// In a grid the action trigger is a bitmap grid column rather than an image control,
			// so the Action variable exists only there; Initialize loads its image in the Load
			// event.
			if (Parent is GridColumnsNode)
			{
				Variable action = new Variable(variablesPart);
				action.Type = eDBType.BITMAP;
				yield return new FormVariable(action, "Action");
			}
		}

		#endregion

		#region Overrides of IWebFormGenerator

		/// <summary>
		/// Builds the classic web form markup. In a grid it emits a combo column of
		/// ComboSelectorWidth, then an image column that raises the Event method. Outside a grid it
		/// emits the combo variable and an Image control named from ActionControl. Neither form
		/// emits the trigger when ExecuteComboActionOnClick is on.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder s = new StringBuilder();
			Dictionary<string, object> parms;

			if (Parent is GridColumnsNode)
			{
				parms = new Dictionary<string, object>();
				parms["ColTitleExpression"] = string.Empty;
				parms["ColAutoResize"] = false;
				parms["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				s = s.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, parms));

				// When actions run on combo click, the ClickEvent method does the dispatch, so no
				// trigger column is needed. GetMethod returns null for Event in the same case.
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					parms = new Dictionary<string, object>();
					parms["ColTitleExpression"] = string.Empty;
					parms["ColAutoResize"] = false;
					parms["eventGX"] = GetEventNameFromId("Event");
					parms["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					parms["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					s = s.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, parms));
				}
			}
			else
			{
				s = s.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					parms = new Dictionary<string, object>();
					// The tooltip becomes an alt attribute only when it is non-empty, and it is
					// also passed separately as the image tooltip argument.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						parms.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}
					s = s.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(
						GetControlNameFromId("ActionControl"),
						"Image_Action",
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
						GetEventNameFromId("Event"),
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip,
						parms));
				}
			}

			return s.ToString();
		}
		#endregion

		#region Overrides of IAbstractWebFormGenerator

		/// <summary>
		/// The layout chosen depends only on whether the direct parent is a grid columns node.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
			{
				return GetAbstractWebFormInGrid();
			}

			return GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Wraps the combo, and the optional trigger image, in a one-row table named from
		/// Table_ComboActionContainer. Setting labelPosition to None keeps the combo from drawing
		/// its own label.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			WebPanelDesignerSettings webPanelSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> comboParameters = new Dictionary<string, object>();
			comboParameters["labelPosition"] = "None";

			StringBuilder s = new StringBuilder();
			s.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			s.Append(WebLayoutHelper.BeginTableRow());
			s.Append(WebLayoutHelper.BeginTableCell());
			s.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, comboParameters));
			s.Append(WebLayoutHelper.EndTableCell());

			if (!webPanelSettings.ExecuteComboActionOnClick)
			{
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters["eventGX"] = GetEventNameFromId("Event");
				parameters["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				s.Append(WebLayoutHelper.BeginTableCell());
				s.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), parameters));
				s.Append(WebLayoutHelper.EndTableCell());
			}

			s.Append(WebLayoutHelper.EndTableRow());
			s.Append(WebLayoutHelper.EndTable());

			return s.ToString();
		}

		/// <summary>
		/// Emits grid columns instead of a table: the combo column with a fixed ComboSelectorWidth,
		/// then, when click execution is off, the Action bitmap column wired to the Event method.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder s = new StringBuilder();
			Dictionary<string, object> parameters;

			WebPanelDesignerSettings webPanelSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			parameters = new Dictionary<string, object>();
			parameters["ColAutoResize"] = false;
			parameters["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

			s.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, parameters));

			if (!webPanelSettings.ExecuteComboActionOnClick)
			{
				parameters = new Dictionary<string, object>();
				parameters["ColTitleExpression"] = string.Empty;
				parameters["ColAutoResize"] = false;
				parameters["eventGX"] = GetEventNameFromId("Event");
				parameters["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				parameters["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				s.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, parameters));
			}
			return s.ToString();
		}

		#endregion

		#region Overrides of IMethodsGenerator

		/// <summary>
		/// Only the Event and ClickEvent ids are supported; any other id throws. The method returns
		/// null when a parent ActionsNode handles invocation itself, or when the id does not match
		/// the setting. With ExecuteComboActionOnClick true, only ClickEvent gets code and Event
		/// gets null; with it false, the reverse. With no ActionNode children the result is an
		/// empty string.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			if ((string)method.InternalId == "Event" || (string)method.InternalId == "ClickEvent")
			{
				WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

				if (this.Parent is ActionsNode)
				{
					if (((ActionsNode)this.Parent).HandlesActionInvocation)
						return null;
				}

				bool isClickEvent = (string)method.InternalId == "ClickEvent";
				if (settings.ExecuteComboActionOnClick != isClickEvent)
					return null;

				StringBuilder sb = new StringBuilder();

				// The generated body is a Do Case: an optional empty-key case that shows
				// PleaseSelectItemMessage, then one Case per child comparing the combo value with
				// the child's InternalName, then EndCase. For example, with a caption and two
				// children A and B, the result has three Case branches.
				if (base.GetChildrenByType<ActionNode>().Count() > 0)
				{
					sb.Append("Do Case");

					// This branch mirrors AppendClearComboContentsCode, which adds the empty-keyed
					// item only when Caption is non-empty.
					if (!string.IsNullOrEmpty(this.Caption))
					{
						sb.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
						sb.AppendFormat("\r\n\tmsg(!'{0}')", PleaseSelectItemMessage);
					}

					foreach (ActionNode child in base.GetChildrenByType<ActionNode>())
					{
						sb.AppendLine();
						// Item keys are the child InternalName values, the same keys that
						// Initialize passes to AddItem and RemoveItem.
						sb.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), child.InternalName);
						sb.AppendLine();
						sb.Append(child.GenerateMainMethodContentForAction());
					}

					sb.Append("\r\nEndCase");
				}

				return sb.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
			}
		}

		/// <summary>
		/// Returning null means the generated methods declare no parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returning false means user-edited parameters are not kept when the method is
		/// regenerated.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region Overrides of BaseNoSkipAction

		/// <summary>
		/// Returns the enclosing grid when the combo is a grid column, or when it sits in a
		/// ComboNode that is a grid column; it is found through GetParent&lt;BaseGridNode&gt;.
		/// Otherwise it looks for a FreeStyleSection ancestor and returns that section's grid. It
		/// returns null when neither applies.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (!(Parent is GridColumnsNode) && !(Parent is ComboNode && Parent.Parent is GridColumnsNode))
				{
					FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
					if (freeStyleSectionNode != null)
					{
						return freeStyleSectionNode.GetParent<BaseGridNode>();
					}
				}
				else
				{
					return base.GetParent<BaseGridNode>();
				}
				return null;
			}
		}
		/// <summary>
		/// The no-skip container table name comes from the Table_ComboActionNoSkipContainer control
		/// definition.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		#endregion

		#region Overrides of BaseStandaloneAction

		/// <summary>
		/// For each child ActionNode that produces security SDT load code, appends that code and a
		/// check. The check removes the child's item from the combo when the ActivityList entry at
		/// the current index is not authorized. afterIndex advances once per such child: with
		/// beforeIndex 3 and two secured children, the checks use 3 and 4, afterIndex ends at 5,
		/// and the method returns true. With none, both strings are empty and it returns false.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder loadSDTSB = new StringBuilder();
			StringBuilder checkPermissionSB = new StringBuilder();
			afterIndex = beforeIndex;

			foreach (ActionNode child in base.GetChildrenByType<ActionNode>())
			{
				string loadSDTPart = child.GenerateSecuritySDTLoadCode(tabs);
				if (loadSDTPart != null)
				{
					loadSDTSB.Append(loadSDTPart);
					checkPermissionSB.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					checkPermissionSB.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), child.InternalName, tabs);
					checkPermissionSB.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex++;
				}
			}
			loadSDT = loadSDTSB.ToString();
			checkPermission = checkPermissionSB.ToString();

			if (afterIndex == beforeIndex)
				return false;
			return true;
		}

		#endregion

		#region IInitialize Members

		/// <summary>
		/// Only Refresh and Load produce code; New returns an empty string and every other event
		/// type throws. The event must also match the location: in a grid column or free-style
		/// section the combo must be initialized in Load, and elsewhere in Refresh. A mismatch
		/// throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));

				if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));

				// An ActionsNode parent that handles initialization itself, or an ActionsNode
				// inside a grid, leaves nothing for the combo to emit here.
				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
					return string.Empty;

				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
					return string.Empty;

				StringBuilder sb = new StringBuilder();

				// Only the Load event in a grid column loads the trigger image into the Action
				// bitmap variable.
				if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
				{
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})\r\n", GetVariableNameFromId("Action"),
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
				}

				// Clearing first and re-adding the caption item keeps repeated Refresh runs from
				// duplicating the combo items.
				AppendClearComboContentsCode(tabs, sb);

				// The foreach casts each child to ActionNode, so any other child type throws an
				// InvalidCastException here; the same holds for IInitialize below.
				foreach (ActionNode child in this.Children)
				{
					sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), child.InternalName, child.Caption, tabs);
				}

				// Each child is asked twice with the same counter: "LoadSDT" code is appended at
				// once, while "CheckSecurity" code is collected and emitted later. ActivityList is
				// created once, before the first non-empty load result. The counter starts at 1
				// and is incremented only after a non-empty load, so with children X (no
				// security), Y and Z, Y uses 1 and Z uses 2.
				bool initializationFirstPass = true;
				int childInitializationInvocationCounter = 1;
				StringBuilder childInitializationInvocationCounterSB = new StringBuilder();
				foreach (IInitialize child in Children)
				{
					string childInitializerResult = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", childInitializationInvocationCounter);
					if (!string.IsNullOrEmpty(childInitializerResult))
					{
						if (initializationFirstPass)
						{
							initializationFirstPass = false;
							sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
						}
						sb.Append(childInitializerResult);
						childInitializationInvocationCounterSB.Append(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", childInitializationInvocationCounter++));
					}
				}
				// The authorization call must run after all loads and before the collected checks,
				// which read IsAuthorized from the filled list.
				if (!initializationFirstPass)
				{
					sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(childInitializationInvocationCounterSB);
				}

				// Condition removals run after the security removals, so an item stays only when
				// it is authorized and its condition holds.
				foreach (ActionNode child in Children)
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
			else if (event_type == Event_Type.New)
			{
				return string.Empty;
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
			}
		}

		/// <summary>
		/// Emits unindented lines that clear the combo and, for a non-empty Caption, add an
		/// empty-keyed caption item. When AddStartEndCaptionInComboActions is on, the caption is
		/// wrapped in the ComboActionStartCaption and ComboActionEndCaption symbols.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
			if (!string.IsNullOrEmpty(Caption))
			{
				if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + @"' + SELDAZOSymbols.ComboActionEndCaption)");
				}
				else
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
				}
			}
		}

		/// <summary>
		/// Writes a ColumnClass assignment for the combo column; a null or empty rowClass gives an
		/// empty class.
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
		}

		/// <summary>
		/// The three rules give NoSkip, Region and Position separate visibility cases, so at most
		/// one of them is visible at a time; every other property is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					return !(Parent is ActionsNode) && !(Parent is GridColumnsNode);
				case "Position":
					return Parent is ActionsNode && Parent.Parent is BaseGridNode;
				case "Region":
					return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
			}
			return true;
		}

		/// <summary>
		/// Combos inside a grid column or a free-style section are initialized in the Load event,
		/// and all others in Refresh; Initialize enforces this.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// The generated condition counts the combo items, so the combo is treated as visible only
		/// when at least one item remains after the removals.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// The combo's visibility is conditional as soon as any child action has conditional
		/// visibility.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return base.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

		#endregion

		#region Overrides of BaseActionNode

		public override int GetHelpPageId()
		{
			return 19954;
		}

		#endregion
	}
}
