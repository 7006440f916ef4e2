/*
 * Defines an abstract designer node for an action that stands on its own in a web panel form, and
 * turns its settings into generated event code. Every property lives in the node's property bag,
 * and GetDefaultValue, IsVisibleProperty and IsValid answer the resolver attributes on those
 * properties, mostly by reading the action Type and the kind of parent node. The methods marked
 * BaseDesignerNodeMethodImplementer return the bodies of the click event, the main event, the user
 * subroutine hint, the row-position subroutine and the conditional-confirm helper.
 * GenerateMainMethodContentForAction is shared by the click and main events, and their guards make
 * at most one of them return it for a given node. Initialization text, security checks and
 * variable declarations come out through IInitialize.Initialize, GetSecurityCode and GetVariables,
 * and nearly every branch depends on whether the node sits under an ActionsNode, ComboNode,
 * GridColumnsNode or LayoutContentNode.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Enumerators;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.GXplorer.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each name template is built around {InternalName}, so for an action with InternalName DoSave
	/// the variable reads DoSave_Action and the event reads 'E_DoSave'; the methods tagged with
	/// BaseDesignerNodeMethodImplementer below supply the bodies for these ids.
	/// </summary>
	[MethodDef("UserSub", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IVariablesGenerator, INodeValidProperty
	{
		#region Constructor
		/// <summary>
		/// Holds no fields of its own, because every setting below is read from and written to the
		/// property bag under its own name.
		/// </summary>
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
			: base(parentNode, formDesignerPart)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// When not set, the default is InternalName split at each lower-to-upper case change, and
		/// the Type resolver shows it only for non-Image actions.
		/// </summary>
		[NodePropertyDefinition(),
		 BaseDesignerNodeVisibleResolver("Type"),
		 BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Enter makes both GenerateClickEventCode and GenerateMainMethodForAction return null, so
		/// no event body is produced for the action.
		/// </summary>
		[NodePropertyDefinition]
		public EventTypeEnum EventType
		{
			get { return GetPropertyValue<EventTypeEnum>("EventType"); }
			set { SetPropertyValue("EventType", value); }
		}

		/// <summary>
		/// When not set, the default is empty for non-Image actions and the split InternalName for
		/// Image actions; it is hidden inside a combo unless the actions node always renders
		/// tooltips.
		/// </summary>
		[NodePropertyDefinition(),
		BaseDesignerNodeDefaultValueResolver("InternalName:Type"),
		 BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Shown only for Image actions, and it takes its default the same way Tooltip does.
		/// </summary>
		[NodePropertyDefinition(),
		 BaseDesignerNodeVisibleResolver("OnParentChange"),
		 BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}

		/// <summary>
		/// Only a condition with non-empty Data counts as set; it then wraps the initialization
		/// code in If/Else and the main event body in an If.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(null)]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		/// <summary>
		/// Picks which property the initialization code toggles: Hide writes Visible and Disable
		/// writes Enabled. The default is Disable under a GridColumnsNode and Hide elsewhere.
		/// </summary>
		[NodePropertyDefinition,
		 BaseDesignerNodeDefaultValueResolver("Type:OnParentChange"),
		 BaseDesignerNodeValidResolver("Type:Condition"),
     	 BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		public DisableTypeEnum DisableType
		{
			get { return GetPropertyValue<DisableTypeEnum>("DisableType"); }
			set { SetPropertyValue("DisableType", value); }
		}

		/// <summary>
		/// If this, TransactionName or ActivityName is non-empty, HasSecurityEnabled becomes true
		/// and the authorization code is emitted.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(""), Category("Security")]
		public string EntityName
		{
			get { return GetPropertyValue<string>("EntityName"); }
			set { SetPropertyValue("EntityName", value); }
		}

		/// <summary>
		/// When not set, the default copies EntityName, so setting only the entity also fills the
		/// transaction name written into the security item.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("EntityName"), Category("Security")]
		public string TransactionName
		{
			get { return GetPropertyValue<string>("TransactionName"); }
			set { SetPropertyValue("TransactionName", value); }
		}

		/// <summary>
		/// Written without quotes after SELDAZOStandardActivityType., so the chosen string must be
		/// one of the listed member names.
		/// </summary>
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}"),
		 DefaultValue("None"), Category("Security")]
		public string StandardActivityType
		{
			get { return GetPropertyValue<string>("StandardActivityType"); }
			set { SetPropertyValue("StandardActivityType", value); }
		}

		[NodePropertyDefinition, DefaultValue(""), Category("Security"), Description("User Activity")]
		public string ActivityName
		{
			get { return GetPropertyValue<string>("ActivityName"); }
			set { SetPropertyValue("ActivityName", value); }
		}

		/// <summary>
		/// IsValid requires a value only when Type is Image; an actions node that always renders
		/// images shows it for every type.
		/// </summary>
		[NodePropertyDefinition,
		 KBObjectReferenceSettings(typeof(Image)), 
		 BaseDesignerNodeValidResolver("Type"),
		 BaseDesignerNodeVisibleResolver("Type")]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		/// <summary>
		/// Visible and required only for an Image action whose DisableType is Disable and whose
		/// Condition has non-empty Data; in the Else branch of the image initialization it replaces
		/// the normal image.
		/// </summary>
		[NodePropertyDefinition,
		 KBObjectReferenceSettings(typeof(Image)), 
		 BaseDesignerNodeValidResolver("Type:Condition:DisableType"),
		 BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		public KBObjectReference DisableImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisableImage"); }
			set { SetPropertyValue("DisableImage", value); }
		}

		/// <summary>
		/// Conditional is the only value this file branches on. It switches the generated events to
		/// the path that calls RequiredConfirm and shows TableConditionalConfirm.
		/// </summary>
		[NodePropertyDefinition, Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		/// <summary>
		/// Inserted as an expression on the right of an assignment without added quotes, so a
		/// literal message must include its own quotes; the default comes from the designer
		/// settings.
		/// </summary>
		[NodePropertyDefinition, Category("Confirm"),
		BaseDesignerNodeVisibleResolver("Confirm"),
		BaseDesignerNodeDefaultValueResolver(""),
		Description("Confirm Message Expression")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}
		/// <summary>
		/// The stored value counts only when the action belongs to a grid, and
		/// EffectiveRowSelection returns None elsewhere.
		/// </summary>
		[NodePropertyDefinition, Category("MultiRow"),
		 BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		/// <summary>
		/// Callers use this instead of RowSelection, so a value kept on an action outside a grid's
		/// actions never produces row-selection code.
		/// </summary>
		public RowSelectionEnum EffectiveRowSelection()
		{
			if (IsStandaloneActionRelatedToGridOrFreestyle)
				return RowSelection;
			else
				return RowSelectionEnum.None;
		}

		/// <summary>
		/// Shown only for Multiple selection with smooth UX. Generation tests only for the exact
		/// string AllSelectedRows, and any other value takes the visible-rows path.
		/// </summary>
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}"),
		BaseDesignerNodeVisibleResolver("RowSelection"), 
		BaseDesignerNodeDefaultValueResolver(""), 
		Category("MultiRow")]
		public string RowSelectionScope
		{
			get { return GetPropertyValue<string>("RowSelectionScope"); }
			set { SetPropertyValue("RowSelectionScope", value); }
		}

		/// <summary>
		/// Inserted between the double quotes of a msg(...) call when no row is selected, so a
		/// double quote inside the text ends the string early.
		/// </summary>
		[NodePropertyDefinition , Category("MultiRow"),
		BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection"),
		BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorNoSelectLineMessage
		{
			get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
			set { SetPropertyValue("ErrorNoSelectLineMessage", value); }
		}

		/// <summary>
		/// Used only for Single selection, in a msg(...) call emitted when more than one row is
		/// selected.
		/// </summary>
		[NodePropertyDefinition, Category("MultiRow") ,
		BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection"),
		BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
			set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
		}
		#endregion

		#region Load Default Values
		/// <summary>
		/// Answers default requests for the property names listed in the resolver attributes. A
		/// name with no case throws, so a subclass that adds a default resolver must override this
		/// and handle its own names first.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings;
			switch (propertyName)
			{
				case "Caption":
					// The pattern only inserts a space between a lowercase letter and the
					// uppercase letter that follows it: DoSaveAll becomes Do Save All, while
					// HTMLPage has no such pair and stays unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "Tooltip":
				case "AlternateText":
					// The Tooltip and AlternateText defaults take the split InternalName only for
					// Image actions; Text and Button actions start empty.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						value = string.Empty;
						return true;
					}
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "DisableType":
					// Inside grid columns the default is to disable the action in place, and
					// anywhere else the default is to hide it.
					if (base.Parent is GridColumnsNode)
						value = DisableTypeEnum.Disable;
					else
						value = DisableTypeEnum.Hide;
					return true;
				case "ConfirmMessage":
					// The four message and scope defaults come from the WebPanelDesignerSettings
					// of the form part, so changing those settings changes every action that has
					// not set a value.
					settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ConfirmMessage;
					return true;
				case "ErrorNoSelectLineMessage":
					settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorNoneRowsSelected;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorMoreThanOneRowSelected;
					return true;
				case "RowSelectionScope":
					settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RowSelectionScope;
					return true;
				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				default:
					// The message is formatted with the property name and the node Path, so the
					// error points to the node that lacks the resolver.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, base.Path));
			}
		}
		#endregion

		#region Visible Properties
		/// <summary>
		/// Decides visibility for the property names listed in the visible resolver attributes and
		/// throws for any other name, like GetDefaultValue.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The actions node is either the direct parent or, for an action nested in a combo,
			// the grandparent; in other positions it is null and the AlwaysRenders options are
			// skipped.
			ActionsNode actionsNode = (base.Parent is ActionsNode) ? ((ActionsNode)base.Parent) : (base.Parent.Parent as ActionsNode);
			switch (propertyName)
			{
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "Tooltip":
					if (actionsNode != null && actionsNode.AlwaysRendersTooltips)
						return true;
					return !(base.Parent is ComboNode);
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "DisableType":
					// Columns and combos never show DisableType. Elsewhere it appears as soon as a
					// Condition object exists, even one with empty Data.
					if (base.Parent is ColumnsNode || base.Parent is ComboNode)
						return false;
					return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
				case "Image":
					if (actionsNode != null && actionsNode.AlwaysRendersImages)
						return true;
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "DisableImage":
					{
						// The visibility chain matches the DisableImage case in IsValid, so the
						// field is required exactly when it is shown.
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
							return false;
						if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
							return false;
						ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
						if (condition == null)
							return false;
						return !string.IsNullOrEmpty(condition.Data);
					}
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
					// Scope matters only for multi-row selection, and only when the root web form
					// reports smooth UX.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
						return false;
					return ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX();
				case "ErrorNoSelectLineMessage":
					// The no-selection message is shown for Single and Multiple, while the
					// more-than-one message below is shown only for Single.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorSelectMoreThanOneLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, base.Path));
			}
		}
		#endregion

		#region IValidProperty
		/// <summary>
		/// Checks a candidate value against the other properties in the bag and throws for any name
		/// it does not handle.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ConditionType condition;
			switch (propertyName)
			{
				case "Image":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return true;
					// An Image action with no image reference fails, while every other Type passes
					// no matter what the value is.
					return value != null;
				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return true;
					if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
						return true;
					condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
					if (condition == null || string.IsNullOrEmpty(condition.Data))
						return true;
					return value != null;
				case "DisableType":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text)
						return true;
					// A Text action may keep Disable only when no Condition object is set; with a
					// condition it must use Hide. For example, Type Text, DisableType Disable and
					// a set condition returns false.
					if ((DisableTypeEnum)value != DisableTypeEnum.Disable)
						return true;
					condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
					return condition == null;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}
		#endregion

		#region ComboAction Support
		/// <summary>
		/// When a subclass returns true, Initialize emits nothing and HideAction removes the combo
		/// entry instead of hiding a control.
		/// </summary>
		public virtual bool IsComboAction => false;
		#endregion

		#region IVariablesGenerator Implementation
		/// <summary>
		/// This is an iterator, so nothing runs until a caller enumerates it; it yields at most one
		/// variable, under VariableInternalId.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			BaseStandaloneAction actionNode = this;
			// Actions inside a combo get no variable of their own.
			if (actionNode.Parent is ComboNode)
				yield break;

			if (actionNode.Type == ActionTypeEnum.Text)
			{
				Variable variable = new Variable(variablesPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, actionNode.VariableInternalId);
			}
			else if ((actionNode.Type == ActionTypeEnum.Image && actionNode.Parent is GridColumnsNode) || actionNode.Parent is LayoutContentNode)
			{
				Variable variable = new Variable(variablesPart);
				variable.Type = eDBType.BLOB;
				yield return new FormVariable(variable, actionNode.VariableInternalId);
			}
		}
		#endregion

		#region Generation Methods

		#region ClickEvent
		/// <summary>
		/// Produces the click-event body only for Text or Image actions placed directly under a
		/// LayoutContentNode; every other action returns null and gets its body from
		/// GenerateMainMethodForAction.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			if (this.EventType == BaseStandaloneAction.EventTypeEnum.Enter) return null;
			if (base.Parent is ComboNode) return null;
			if ((base.Parent is ActionsNode) && ((ActionsNode)base.Parent).HandlesActionInvocation) return null;
			if (!(base.Parent is LayoutContentNode)) return null;
			if (this.Type == ActionTypeEnum.Image || this.Type == ActionTypeEnum.Text) return GenerateMainMethodContentForAction();
			return null;
		}
		#endregion

		#region SetRowPosition
		/// <summary>
		/// Builds a loop over the grid lines that finds the line whose selected keys equal the
		/// saved key variables and then runs the user subroutine on that line.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (NeedSetRowPositionSubrutine)
			{
				// NeedSetRowPositionSubrutine already reads IsNestedGrid from this same ancestor,
				// so a grid ancestor is assumed when this branch runs.
				BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();

				List<string> allConditions = new List<string>();

				StringBuilder cmdSB = new StringBuilder();
				cmdSB.AppendFormat("For Each line in {0}", baseGridNode.GetControlNameFromId("Grid"));

				// The key comparison depends on the grid type: base-table grids compare
				// attributes, SDT grids compare CurrentItem fields, and all other grids compare
				// grid variables. Each compares against the matching GridKeyVariableName.
				if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					foreach (IGridAttributeNode attr in baseGridNode.GridAttributes)
					{
						if (attr.IsSelectedKey())
							allConditions.Add(string.Format("{0} = &{1}", attr.Attribute.GetName(this.FormDesignerPart.Model), attr.GridKeyVariableName));
					}
				}
				else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					foreach (SDTVariableNode sdtVar in baseGridNode.GridSDTVariables)
					{
						if (sdtVar.SelectedKey)
							allConditions.Add(string.Format("&{0}.CurrentItem.{1}= &{2}", sdtVar.GetVariableSDT(), sdtVar.Field, sdtVar.GridKeyVariableName));
					}
				}
				else
				{
					foreach (IGridVariableNode gridVar in baseGridNode.GridVariables)
					{
						if (gridVar.IsSelectedKey())
							allConditions.Add(string.Format("&{0} = &{1}", gridVar.GetEffectiveVariableName(), gridVar.GridKeyVariableName));
					}
				}

				cmdSB.Append("\r\n\tIf ");
				// The conditions are joined with and, so two keys give an If of the form A = &KeyA
				// and B = &KeyB.
				cmdSB.Append(string.Join(" and ", allConditions.ToArray()));
				cmdSB.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("UserSub"));
				// Only base-table grids leave the loop after the first match.
				if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					cmdSB.Append("\r\n\t\tExit");
				cmdSB.Append("\r\n\tEndIf");
				cmdSB.Append("\r\nEndFor");

				return cmdSB.ToString();
			}
			return null;
		}
		#endregion

		#region RequiredConfirm
		/// <summary>
		/// Emits the default RequiredConfirm body: two commented template lines, then an assignment
		/// that sets ConfirmationRequired to True. With that default, every conditional confirm
		/// asks the user until the body is edited.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				return "//&" + webFormNode.GetVariableNameFromId("ConfirmationRequired") + " = True" + "\r\n" +
					"//&" + webFormNode.GetVariableNameFromId("ConfirmMessage") + " = \".........\"" +
					"\r\n&" + webFormNode.GetVariableNameFromId("ConfirmationRequired") + " = True";
			}

			return null;
		}
		#endregion

		#region UserSub
		/// <summary>
		/// Returns hint text made of commented-out lines for the user subroutine. It returns an
		/// empty string rather than null for actions outside a grid's actions or combo, and also
		/// when row selection is None.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			StringBuilder sbHelp = new StringBuilder();

			// These are the same two placements that IsStandaloneActionRelatedToGridOrFreestyle
			// accepts, and the grid is taken from the matching ancestor.
			bool insideGridActions = base.Parent is ActionsNode && base.Parent.Parent is BaseGridNode;
			bool insideGridCombo = base.Parent is ComboNode && base.Parent.Parent is ActionsNode && base.Parent.Parent.Parent is BaseGridNode;
			if (!insideGridActions && !insideGridCombo)
				return sbHelp.ToString();

			if (EffectiveRowSelection() == RowSelectionEnum.None)
				return sbHelp.ToString();

			BaseGridNode grid = (base.Parent is ActionsNode) ? (base.Parent.Parent as BaseGridNode) : (base.Parent.Parent.Parent as BaseGridNode);

			// The Single hint loops over every line and tests ItemSelected, while the Multiple
			// hints use the iterator subroutines.
			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				sbHelp.AppendLine("//For Each Line in " + grid.GetControlNameFromId("Grid"));
				sbHelp.AppendLine("//\tIf &" + grid.GetVariableNameFromId("ItemSelected"));
				sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				sbHelp.AppendLine("//\tEndIf");
				sbHelp.AppendLine("//EndFor");
			}
			else if (!grid.ShouldGenerateNewRowSelection())
			{
				GenerateDeprecatedUserSubHelperCode(sbHelp, grid);
			}
			else
			{
				sbHelp.AppendLine("//Do " + grid.GetEventNameFromId("ResetMultirowIterator"));
				sbHelp.AppendLine("//Do " + grid.GetEventNameFromId("GetNextMultirowItem"));
				sbHelp.AppendLine("//Do While &" + grid.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
				PutSelectedHelpItemsInLine(sbHelp, grid, 3);
				sbHelp.AppendLine();
				sbHelp.AppendLine("//\tDo " + grid.GetEventNameFromId("GetNextMultirowItem"));
				sbHelp.Append("//EndDo");
			}

			return sbHelp.ToString();
		}

		#region Helpers
		/// <summary>
		/// Send Selected Help Items in a line
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int count = 0;
			foreach (IGridItem item in baseGridNode.GridItems)
			{
				if (item.GenerateRowSelectionVariable)
				{
					count++;

					if (count == 1)
					{
						sbHelp.Append("////\t\t&" + item.GridRowSelectionVariableName);
					}
					else
					{
						sbHelp.Append(", &" + item.GridRowSelectionVariableName);
					}

					if (count == maxVariablesPerLine)
					{
						count = 0;
						sbHelp.AppendLine();
					}
				}
			}
			// Ends a partly filled last line, so that a full last line does not get an extra blank
			// line.
			if (count != 0)
			{
				sbHelp.AppendLine();
			}
		}

		/// <summary>
		/// Writes the older iterator hint without a trailing newline, so the string the caller
		/// returns ends at EndDo.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendFormat("// Do {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
			sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
			sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
		   	sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
			sbHelp.Append("\r\n// EndDo");
		}
		#endregion

		#endregion

		#region Event_{InternalName}
		/// <summary>
		/// Produces the main event body for every placement that the click event does not cover,
		/// except Enter actions, combo members and actions whose actions node handles invocation
		/// itself.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (this.EventType == BaseStandaloneAction.EventTypeEnum.Enter) return null;

			if (base.Parent is ComboNode) return null;

			if ((base.Parent is LayoutContentNode) && (this.Type == ActionTypeEnum.Image || this.Type == ActionTypeEnum.Text))
				return null;

			if ((base.Parent is ActionsNode) && ((ActionsNode)base.Parent).HandlesActionInvocation) 
				return null;

			return GenerateMainMethodContentForAction();
		}
		#endregion
		/// <summary>
		/// Function to code the Clear of Selected Items, when the property RowSelectionScope is equal AllSelectedRows
		/// </summary>
		/// <param name="sb">StringBuilder object to write the lines of the Method</param>
		/// <param name="baseGridNode">Need it to know the values of the thype grid and others options.</param>
		/// <param name="rowSelectionScope">It will used as direction of the Method modifications</param>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("For &" + baseGridNode.GetVariableNameFromId("SelectedItem") + " in &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
				sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine("For &" + baseGridNode.GetVariableNameFromId("SelectedItem") + " in &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
				sb.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
				// Emits the If that compares the selected item's keys with the current line; the
				// EndIf appended below closes it.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableNameFromId("SelectedItem"));
				sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}
		/// <summary>
		/// Function to write the Method when the Property RowSelectionScope is AllSelectedRows
		/// </summary>
		/// <param name="sb">StringBuilder object to write the code</param>
		/// <param name="baseGridNode">Need it to know the values of the thype grid and others options.</param>
		/// <param name="rowSelectionScope">It will used as direction of the Method modifications</param>
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItems") + " = &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
				return;
			}
			else
			{
				sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItems") + " = new()");
			}

			sb.AppendLine("For &" + baseGridNode.GetVariableNameFromId("SelectedItem") + " in &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
			sb.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableNameFromId("SelectedItem"));
			sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItems") + ".Add(&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ")");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");

		}
		/// <summary>
		/// Generate Main Method for Actions
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder cmdSB = new StringBuilder();
			WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;

			if (InsideActionsNode && this.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = baseGridNode.GridType;
				// The grid Reload flag is set to False for grids without a base table and for the
				// enum's default value, so that the grid is not reloaded while a message or
				// confirmation is pending.
				bool resetReload = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == default(BaseGridNode.GridType_Enum);

				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// On the conditional path, the message is set and RequiredConfirm is run. If
					// confirmation is needed, the quoted user subroutine name is stored in
					// ConfirmationSubId and the confirmation table is shown; otherwise the
					// subroutine runs right away.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						cmdSB.AppendFormat("\r\n\t&{0} = {1}", webFormNode.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
						cmdSB.AppendFormat("\r\n\tDo {0}", this.GetEventNameFromId("RequiredConfirm"));
						cmdSB.AppendFormat("\r\n\tIf &{0} = True", webFormNode.GetVariableNameFromId("ConfirmationRequired"));
						cmdSB.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webFormNode.GetVariableNameFromId("ConfirmationSubId"), this.GetEventNameFromId("UserSub"));
						if (resetReload)
							cmdSB.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
						// Saves the selected keys so that the row-position subroutine can find the
						// same line again after the user confirms.
						if (NeedSetRowPositionSubrutine)
							baseGridNode.SetSelectedKeysSource(cmdSB);
						cmdSB.AppendFormat("\r\n\t\t{0}.Visible=True", webFormNode.GetControlNameFromId("TableConditionalConfirm"));
						cmdSB.Append("\r\n\tElse");
						cmdSB.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
						cmdSB.Append("\r\n\tEndIf");
					}
					else
					{
						cmdSB.AppendFormat("Do {0}", this.GetEventNameFromId("UserSub"));
					}
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// With the new row selection, SelectedItems is filled first, and the iterator
					// calls below then walk over it.
					if (baseGridNode.ShouldGenerateNewRowSelection())
						AppendMainMethodMultipleSelectionScopeCode(cmdSB, baseGridNode, RowSelectionScope);

					// Fetches the first item only to test that one exists. The iterator is reset
					// again before the user subroutine, so the subroutine starts from the first
					// item.
					cmdSB.AppendFormat("Do {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
					cmdSB.AppendFormat("\r\nDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
					cmdSB.AppendFormat("\r\nIf &{0} = False", baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
					if (resetReload)
						cmdSB.AppendFormat("\r\n\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
					cmdSB.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					cmdSB.Append("\r\nElse");

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						cmdSB.AppendFormat("\r\n\t&{0} = {1}", webFormNode.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
						cmdSB.AppendFormat("\r\n\tDo {0}", this.GetEventNameFromId("RequiredConfirm"));
						cmdSB.AppendFormat("\r\n\tIf &{0} = True", webFormNode.GetVariableNameFromId("ConfirmationRequired"));
						cmdSB.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webFormNode.GetVariableNameFromId("ConfirmationSubId"), this.GetEventNameFromId("UserSub"));
						if (resetReload)
							cmdSB.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
						if (NeedSetRowPositionSubrutine)
							baseGridNode.SetSelectedKeysSource(cmdSB);
						cmdSB.AppendFormat("\r\n\t\t{0}.Visible=True", webFormNode.GetControlNameFromId("TableConditionalConfirm"));
						cmdSB.Append("\r\n\tElse");
						cmdSB.AppendFormat("\r\n\t\tDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						cmdSB.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
						cmdSB.Append("\r\n\tEndIf");
					}
					else
					{
						cmdSB.AppendFormat("\r\n\tDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						cmdSB.AppendFormat("\r\n\tDo {0}", this.GetEventNameFromId("UserSub"));
					}
					cmdSB.Append("\r\nEndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// Counts the lines with ItemSelected: 0 selected lines shows the no-selection
					// message, more than 1 shows the more-than-one message, and exactly 1 falls
					// through to the Else below.
					if (baseGridNode.ShouldGenerateNewRowSelection())
					{
						cmdSB.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedRows") + " = 0");
						cmdSB.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
						cmdSB.AppendLine("If &" + baseGridNode.GetVariableNameFromId("ItemSelected"));
						cmdSB.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedRows") + "+=1");
						cmdSB.AppendLine("EndIf");
						cmdSB.AppendLine("EndFor");
						cmdSB.AppendLine("If &" + baseGridNode.GetVariableNameFromId("SelectedRows") + " = 0");
						cmdSB.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						cmdSB.AppendLine("Else");
						cmdSB.AppendLine("If &" + baseGridNode.GetVariableNameFromId("SelectedRows") + " > 1");
						cmdSB.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// The older path fetches one item to prove a selection exists, then
						// fetches a second; if a second exists, more than one row is selected.
						cmdSB.AppendFormat("\r\nDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						cmdSB.AppendFormat("\r\nDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
						cmdSB.AppendFormat("\r\nIf &{0} = False", baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
						if (resetReload)
							cmdSB.AppendFormat("\r\n\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
						cmdSB.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						cmdSB.Append("\r\nElse");
						cmdSB.AppendFormat("\r\n\tDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
						cmdSB.AppendFormat("\r\n\tIf &{0} = True", baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
						if (resetReload)
							cmdSB.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
						cmdSB.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}

					// The Else and the two EndIf lines below close the nested Ifs opened by either
					// branch above, so both branches must leave exactly two Ifs open.
					cmdSB.Append("\r\n\tElse");

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						cmdSB.AppendFormat("\r\n\t\t&{0} = {1}", webFormNode.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
						cmdSB.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("RequiredConfirm"));
						cmdSB.AppendFormat("\r\n\t\tIf &{0} = True", webFormNode.GetVariableNameFromId("ConfirmationRequired"));
						cmdSB.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", webFormNode.GetVariableNameFromId("ConfirmationSubId"), this.GetEventNameFromId("UserSub"));
						if (resetReload)
							cmdSB.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
						if (NeedSetRowPositionSubrutine)
							baseGridNode.SetSelectedKeysSource(cmdSB);
						cmdSB.AppendFormat("\r\n\t\t\t{0}.Visible=True", webFormNode.GetControlNameFromId("TableConditionalConfirm"));
						cmdSB.Append("\r\n\t\tElse");
						// Only the older iterator needs resetting before the user subroutine,
						// because the new path read no items.
						if (!baseGridNode.ShouldGenerateNewRowSelection())
							cmdSB.AppendFormat("\r\n\t\t\tDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						cmdSB.AppendFormat("\r\n\t\t\tDo {0}", this.GetEventNameFromId("UserSub"));
						cmdSB.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!baseGridNode.ShouldGenerateNewRowSelection())
							cmdSB.AppendFormat("\r\n\t\tDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						cmdSB.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
					}

					cmdSB.Append("\r\n\tEndIf");
					cmdSB.Append("\r\nEndIf");
				}
			}
			else
			{
				// Actions outside a grid's actions have no row checks. In grid columns they also
				// clear Reload and save the selected keys before the confirmation table is shown.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					cmdSB.AppendFormat("&{0} = {1}", webFormNode.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
					cmdSB.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("RequiredConfirm"));
					cmdSB.AppendFormat("\r\nIf &{0} = True", webFormNode.GetVariableNameFromId("ConfirmationRequired"));
					cmdSB.AppendFormat("\r\n\t&{0} = !\"{1}\"", webFormNode.GetVariableNameFromId("ConfirmationSubId"), this.GetEventNameFromId("UserSub"));

					BaseGridNode baseGridParent = base.GetParent<BaseGridNode>();
					if (InsideGridColumnsNode)
					{
						BaseGridNode.GridType_Enum parentGridType = baseGridParent.GridType;
						if (parentGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || parentGridType == default(BaseGridNode.GridType_Enum))
							cmdSB.AppendFormat("\r\n\t&{0} = False", baseGridParent.GetVariableNameFromId("Reload"));
						if (NeedSetRowPositionSubrutine)
							baseGridParent.SetSelectedKeysSource(cmdSB);
					}

					cmdSB.AppendFormat("\r\n\t{0}.Visible=True", webFormNode.GetControlNameFromId("TableConditionalConfirm"));
					cmdSB.Append("\r\nElse");
					cmdSB.AppendFormat("\r\n\tDo {0}", this.GetEventNameFromId("UserSub"));
					cmdSB.Append("\r\nEndIf");
				}
				else
				{
					cmdSB.AppendFormat("Do {0}", this.GetEventNameFromId("UserSub"));
				}
			}

			// A condition counts only when its Data is non-empty, the same test the initialization
			// code uses.
			bool hasCondition = Condition != null && !string.IsNullOrEmpty(Condition.Data);

			if (!HasSecurityEnabled && !hasCondition)
				return cmdSB.ToString();

			StringBuilder resultSB = new StringBuilder();
			List<string> allIfConditions = new List<string>();

			// Builds an activity list that holds only this action's item and authorizes it.
			// Item(1) is therefore this action's entry, since the list is created new just before.
			if (HasSecurityEnabled)
			{
				string activityList = ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList");
				resultSB.AppendLine("&" + activityList + " = new()");
				resultSB.AppendLine(GenerateSecuritySDTLoadCode(""));
				resultSB.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + activityList + ")");
				allIfConditions.Add("&" + activityList + ".Item(1).IsAuthorized");
			}

			if (hasCondition)
			{
				allIfConditions.Add("(" + Condition.Data + ")");
			}

			// The parts are joined with and; with both security and a condition the line reads If
			// &List.Item(1).IsAuthorized and (condition).
			resultSB.AppendLine("If " + String.Join(" and ", allIfConditions));
			resultSB.AppendLine(cmdSB.ToString());
			resultSB.AppendLine();
			resultSB.AppendLine("EndIf");

			return resultSB.ToString();
		}
		#endregion

		#region Security Methods
		/// <summary>
		/// True when the action sits directly in an actions node or in a combo inside one.
		/// </summary>
		private bool InsideActionsNode => (Parent is ActionsNode || 
												Parent.Parent is ActionsNode);
		private bool InsideGridColumnsNode => (Parent is GridColumnsNode || 
												Parent.Parent is GridColumnsNode);
		/// <summary>
		/// Any one of the three security names being non-empty turns security on.
		/// </summary>
		protected bool HasSecurityEnabled => !String.IsNullOrEmpty(ActivityName) ||
													!String.IsNullOrEmpty(TransactionName) ||
													!String.IsNullOrEmpty(EntityName);
		/// <summary>
		/// Returns null when security is off. Otherwise it returns lines, each prefixed with tabs,
		/// that fill a new activity item with this action's names, program name and standard type,
		/// then append it to the shared ActivityList.
		/// </summary>
		internal string GenerateSecuritySDTLoadCode(string tabs)
		{
			if (HasSecurityEnabled)
			{
				BaseDesignerNode rootElement = (BaseDesignerNode)FormDesignerPart.RootElement;
				StringBuilder sbSecurity = new StringBuilder();
				sbSecurity.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList.SELDAZOActivityListItem()", rootElement.GetVariableNameFromId("ActivityListItem"), tabs);
				sbSecurity.AppendFormat("\r\n{2}&{0}.Activity.EntityName = !\"{1}\"", rootElement.GetVariableNameFromId("ActivityListItem"), EntityName, tabs);
				sbSecurity.AppendFormat("\r\n{2}&{0}.Activity.TransactionName = !\"{1}\"", rootElement.GetVariableNameFromId("ActivityListItem"), TransactionName, tabs);
				sbSecurity.AppendFormat("\r\n{2}&{0}.Activity.UserActivityType = !\"{1}\"", rootElement.GetVariableNameFromId("ActivityListItem"), ActivityName, tabs);
				sbSecurity.AppendFormat("\r\n{1}&{0}.Activity.PgmName = &Pgmname", rootElement.GetVariableNameFromId("ActivityListItem"), tabs);
				sbSecurity.AppendFormat("\r\n{1}&{0}.Activity.StandardActivityType = SELDAZOStandardActivityType.{2}", rootElement.GetVariableNameFromId("ActivityListItem"), tabs, StandardActivityType);
				sbSecurity.AppendFormat("\r\n{2}&{0}.Add(&{1})", rootElement.GetVariableNameFromId("ActivityList"), rootElement.GetVariableNameFromId("ActivityListItem"), tabs);

				return sbSecurity.ToString();
			}

			return null;
		}
		#endregion

		#region IMethodsGenerator Implementation

        /// <summary>
        /// A null result adds no parameters to the generated methods, and false means parameters
        /// written by the user are not kept.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
	        return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
	        return false;
        }

		/// <summary>
		/// beforeIndex is this action's position in the shared activity list. The check hides the
		/// control when that item is not authorized, and afterIndex returns beforeIndex + 1 so the
		/// next node uses the next slot; for example 3 gives Item(3) and 4.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (this.HasSecurityEnabled)
			{
				StringBuilder sbSDT = new StringBuilder();
				sbSDT.Append(GenerateSecuritySDTLoadCode(tabs));

				StringBuilder sbCheckPermission = new StringBuilder();
                sbCheckPermission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), beforeIndex, tabs);
				sbCheckPermission.AppendFormat("\r\n{1}\t{0}.Visible = False", this.ControlName, tabs);
				sbCheckPermission.AppendFormat("\r\n{0}EndIf", tabs);

				loadSDT = sbSDT.ToString();
				checkPermission = sbCheckPermission.ToString();
				afterIndex = beforeIndex + 1;

				return true;
			}

			// Without security the base class decides, and the out values come from it.
			return base.GetSecurityCode(tabs, beforeIndex, out  loadSDT, out checkPermission, out afterIndex);
		}
		#endregion

		#region IInitialize Implementation
		/// <summary>
		/// Returns initialization code only for the event where this action belongs. Refresh is
		/// used only with smooth UX and Start only without it; combo actions and actions whose
		/// actions node handles initialization get nothing.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool hasSmoothUX = ((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !hasSmoothUX) return string.Empty;
			if (event_type == Event_Type.Start && hasSmoothUX) return string.Empty;

			if (IsComboAction)
				return string.Empty;

			// Actions in grid columns or a freestyle section are set per row, so they are
			// initialized only in the Load event.
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load) 
				return string.Empty;

			if (base.Parent is ActionsNode && ((ActionsNode)base.Parent).HandlesActionInitialization) 
				return string.Empty;

			GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Dispatches on Type; a Type other than Text, Image or Button produces no text.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Type == ActionTypeEnum.Text)
			{
				GenerateTextActionInitializationCode(tabs, sb);
			}
			else if (this.Type == ActionTypeEnum.Image)
			{
				GenerateImageActionInitializationCode(tabs, sb);
			}
			else if (this.Type == ActionTypeEnum.Button)
			{
				GenerateButtonActionInitializationCode(tabs, sb);
			}
		}

		public void ShowAction(string tabs, StringBuilder sb)
		{
			// The leading line break and tab come before tabs, so the assignment is indented one
			// level deeper than tabs alone.
			sb.AppendLine("\r\n\t" + tabs + this.ControlName + ".Visible = True");
		}
		/// <summary>
		/// A combo member has no control to hide, so its entry is removed from the combo variable
		/// by InternalName.
		/// </summary>
		public void HideAction(string tabs, StringBuilder sb)
		{
			if (IsComboAction)
			{

				ComboNode comboNode = this.Parent as ComboNode;

				sb.AppendLine("&" + comboNode.GetVariableNameFromId("Combo") + ".RemoveItem(\"" + InternalName + "\")");

				return;
			}

			sb.AppendLine("\r\n" + tabs + this.ControlName + ".Visible = False");
		}
		/// <summary>
		/// With a condition, the control is enabled or shown when the condition is true and
		/// disabled or hidden otherwise, with the tooltip cleared. Without one, only a non-empty
		/// tooltip is written.
		/// </summary>
		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Data))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Data, tabs);
				// The property is Visible for Hide and Enabled for Disable, so one DisableType
				// serves both the If and the Else branch.
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.ControlName, tabs, this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.ControlName, this.Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.ControlName, tabs, this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.ControlName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else if (!string.IsNullOrEmpty(this.Tooltip))
			{
				sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ControlName, this.Tooltip, tabs);
			}
		}
		/// <summary>
		/// Text actions are driven through their variable: the caption is assigned as the
		/// variable's value, and the Else branch blanks it along with the tooltip.
		/// </summary>
		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			string variableName = this.GetVariableNameFromId(this.VariableInternalId);
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Data))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Data, tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", variableName, this.Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", variableName, tabs, this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", variableName, this.Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", variableName, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", variableName, tabs, this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", variableName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", variableName, this.Caption, tabs);
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", variableName, this.Tooltip, tabs);
				}
			}
		}
		/// <summary>
		/// The image name is read from the KB reference before the condition test, so this expects
		/// Image to be set, which IsValid requires for Image actions.
		/// </summary>
		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			string image = (string)Image.GetName(FormDesignerPart.Model);
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Data))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Data, tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.ControlName, image, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.ControlName, tabs, this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.ControlName, this.Tooltip, tabs);
				}
				sb.AppendFormat("\r\n{0}Else", tabs);
				// Without a disabled image, the Else branch leaves the enabled image in place and
				// only toggles Visible or Enabled.
				if (DisableImage != null)
				{
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.ControlName, DisableImage.GetName(FormDesignerPart.Model), tabs);
				}
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.ControlName, tabs, this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.ControlName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", this.ControlName, image, tabs);
				if (!string.IsNullOrEmpty(this.Tooltip))
				{
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ControlName, this.Tooltip, tabs);
				}
			}
		}
		#endregion

		#region Initialization Utilities
		/// <summary>
		/// True for actions in grid columns or a freestyle section, which are set up per row in the
		/// Load event.
		/// </summary>
		private bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() ||
			       IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// True only for an action directly in a grid's actions node or in a combo inside that
		/// actions node; every other placement gives false.
		/// </summary>
		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			get
			{
				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
					return true;

				if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode)
					return this.Parent.Parent.Parent is BaseGridNode;

				return false;
			}
		}

		/// <summary>
		/// The row-position subroutine is needed only for conditional confirmation on actions
		/// initialized per row in a grid that is not nested. The confirmed subroutine then runs
		/// after the original line has to be found again by its keys.
		/// </summary>
		internal bool NeedSetRowPositionSubrutine
		{
			get 
			{ 
				return Confirm == ConfirmTypeEnum.Conditional &&
					   IsInitializedInLoadEvent() &&
					   !base.GetParent<BaseGridNode>().IsNestedGrid;
			}
		}
		#endregion

		#region Enums
		/// <summary>
		/// Enter turns off event-body generation; Click is the only value that produces one.
		/// </summary>
		public enum EventTypeEnum {Click = 0, Enter = 1}

		/// <summary>
		/// Hide maps to the Visible property and Disable to Enabled in every initialization branch.
		/// </summary>
		public enum DisableTypeEnum { Hide = 0, Disable = 1 }

		/// <summary>
		/// Read through EffectiveRowSelection, so Single and Multiple matter only for actions tied
		/// to a grid.
		/// </summary>
		public enum RowSelectionEnum { None, Single, Multiple }

		/// <summary>
		/// Only Conditional changes the generated code in this class.
		/// </summary>
		public enum ConfirmTypeEnum { None, Unconditional, Conditional }

		#endregion

	}
}
