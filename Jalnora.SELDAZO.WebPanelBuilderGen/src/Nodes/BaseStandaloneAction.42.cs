/*
 * Supplies designer property behaviour and variable generation for a standalone action node.
 * GetDefaultValue, IsVisibleProperty and IsValid each switch on a property name and throw
 * WebPanelDesignerException for any name they do not list, so callers must pass only handled
 * names. Defaults come from the property bag, the containing node and the container part's
 * WebPanelDesignerSettings, and the visibility and validity rules for DisableImage and Image agree
 * with each other. GetVariables is an iterator that yields at most one FormVariable, shaped by
 * whether the variables part is a VariablesGenerator and by the action's Type.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Objects.Transactions;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Services.Cache;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Services;
using Artech.Packages.GeneXus;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.ComponentModel.Design.Serialization;
using Jalnora.SELDAZO.Common.Services.Dependencies;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Utils.FormGenerator.Areas;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeGenerator;
using LanviRa.Utils;
using Artech.Common;
using Artech.Common.Helpers.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Write, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Write, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Write, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{

        #region Public methods

        /// <summary>
        /// Every listed name returns true with a value, and an unlisted name throws instead of
        /// returning false. Text defaults run InternalName through LookAheadSplit with a pattern
        /// that matches a lowercase letter followed by an uppercase one and a replacement that puts
        /// a space between them, so with an ordinary regex replace DeleteItem becomes Delete Item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// Declared once and fetched only inside the cases that read designer settings.
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings;
			switch (propertyName)
			{
				case "Caption":
					value = Jalnora.SELDAZO.Common.RegularExpressions.LookAheadSplit(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ConfirmMessage":
					settings = this.GetContainerDesignerPart().GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
					value = settings.ConfirmMessage;
					return true;
				case "AlternateText":
					// Alternate text is derived only for Image actions, and other types get an
					// empty string.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Jalnora.SELDAZO.Common.RegularExpressions.LookAheadSplit(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;					
					return true;
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Jalnora.SELDAZO.Common.RegularExpressions.LookAheadSplit(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;					
					return true;
				// The transaction name defaults to the EntityName property in the same bag.
				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "ActivityLogDefaultItems":
					// Inside a grid the default items are ActivationKey, and elsewhere they are
					// AllOthers.
					value = this.GetContainerGrid() != null ? ActivityLogDefaultItems.ActivationKey : ActivityLogDefaultItems.AllOthers;
					return true;
				case "ActivityLogValue":
					// Enter events always default to ActivityLogValue.Default, and
					// IsVisibleProperty hides this property for them. Other events take the
					// activity log setting for the container part's KBObject.
					value = EventType == EventTypeEnum.Enter ? ActivityLogValue.Default : ActivityLogSettings.Settings.ActivityLogValue.GetValue(this.GetContainerDesignerPart().KBObject);
					return true;
				case "DisableType":
					// Inside GridColumnsNode the action defaults to Disable, and anywhere else it
					// defaults to Hide.
					if (this.GetContainingNode() is GridColumnsNode )					
						value =  BaseStandaloneAction.DisableTypeEnum.Disable;					
					else					
						value = BaseStandaloneAction.DisableTypeEnum.Hide;					
					return true;
				case "ErrorNoSelectLineMessage":
					settings = this.GetContainerDesignerPart().GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
					value = settings.ErrorNoSelectLineMessage;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					settings = this.GetContainerDesignerPart().GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
					value = settings.ErrorSelectMoreThanOneLineMessage;
					return true;
				case "RowSelectionScope":
					settings = this.GetContainerDesignerPart().GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
					value = settings.RowSelectionScope;
					return true;
			}
			// Reached only for a name not handled above.
			throw new WebPanelDesignerException(String.Format(Resources.PropertyNotFound, propertyName, GetName()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Takes the parent if it is an ActionsNode, otherwise tries the grandparent with as.
            // The result may be null, which is why the Image and Tooltip cases test it.
            ActionsNode actions = (this.GetContainingNode() is ActionsNode ? (ActionsNode)this.GetContainingNode() : this.GetContainingNode().GetContainingNode() as ActionsNode);
            ConditionType condition;
            switch (propertyName)
            {
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != BaseStandaloneAction.ConfirmTypeEnum.None;
				case "DisableImage":
					// Visible only for an Image action whose DisableType is Disable and whose
					// condition has non-empty text, the same case in which IsValid requires a
					// value.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image || propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
						return false;
					condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
					return condition != null && !string.IsNullOrEmpty(ConditionType.GetText(condition));
				case "Caption":
					return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "Image":
					// Shown when the actions node shows images, or always for an Image action.
					return (actions != null && actions.ShowImages) || propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "Tooltip":
					// Hidden only when the actions node does not show tooltips and the action sits
					// directly in a ComboNode.
					return (actions != null && actions.ShowTooltips) || !(this.GetContainingNode() is ComboNode);
				case "GenerateConfirmNoSubroutine":
					// Reads the node's own Confirm property rather than the bag passed in.
					return this.Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional;
                case "ErrorNoSelectLineMessage":
					// Shown only when some row selection is set and the action relates to a grid
					// or freestyle.
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.None && this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelection":
                    return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorSelectMoreThanOneLineMessage":
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.Single && this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "ActivityLogValue":
					// Both conditions must hold: the event is not Enter, and activity log is
					// enabled for the KB object taken from the bag.
					return (this.EventType != EventTypeEnum.Enter) && ActivityLogSettings.IsActivityLogEnabled(ActivityLogSettings.GetKBObject(propertyBag));
				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					// Both item properties depend on the node's current ActivityLogValue.
					return ActivityLogSettings.IsActivityLogActive(this.ActivityLogValue);
				case "RowSelectionScope":
					// Scope matters only for multiple selection on a paged web form.
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.Multiple && WebFormNode.IsPaged(this.GetContainerDesignerPart().RootNode as WebFormNode);
				case "DisableType":
					// Here a non-null condition object is enough, while DisableImage also requires
					// non-empty condition text.
					return !(this.GetContainingNode() is ColumnsNode) && !(this.GetContainingNode() is ComboNode) && (propertyBag.GetPropertyValue<ConditionType>("Condition") != null);
            }
            // Reached only for a name not handled above.
            throw new WebPanelDesignerException(String.Format(InvariantCulture.TextStandardControlCondition, propertyName, GetName()));
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            ConditionType condition;
            switch (propertyName)
            {
				case "DisableType":
					// Only Text actions set to Disable are checked, and every other combination
					// passes.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text || (BaseStandaloneAction.DisableTypeEnum)value != BaseStandaloneAction.DisableTypeEnum.Disable)
						return true;
					condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
					// Disable on a Text action is accepted only when there is no condition. A
					// condition object with empty text counts as no condition.
					return condition == null || string.IsNullOrEmpty(ConditionType.GetText(condition));
				case "DisableImage":
					// A DisableImage value is required only when IsVisibleProperty would show the
					// property: Image type, DisableType Disable and non-empty condition text.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image || propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
						return true;
					condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
					if (condition == null || string.IsNullOrEmpty(ConditionType.GetText(condition)))
						return true;
					return value != null;
				case "Image":
					// An Image action must have a non-null image, and other types accept any
					// value.
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image) || (value != null);
            }
            throw new WebPanelDesignerException(String.Format(InvariantCulture.TextStandardControlValid, propertyName));
        }

        #region Methods & Variables Generator

        /// <summary>
        /// This base returns false, and subclasses can override it.
        /// </summary>
        public virtual bool IsComboAction 
        { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
			return false;
            }
        }

        /// <summary>
        /// Generate the variables of this action.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // Expects an ActionsNode as the parent or grandparent. Unlike IsVisibleProperty, the
            // grandparent is cast directly, so any other grandparent throws.
            ActionsNode actions = (this.GetContainingNode() is ActionsNode) ? (ActionsNode)this.GetContainingNode() : (ActionsNode)this.GetContainingNode().GetContainingNode();
            Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = this.GetContainerDesignerPart().GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();

            //--> Return class variable list
            if (variablesPart is VariablesGenerator)
            {
				#region Class Variables Generator

                // Name Save gives &Save_Action, the name formatted for the variable below.
                string internalName = "&" + this.Name + "_Action";

                // Class variables are produced only when the actions live in a FormDesignerPart
                // owned by a WebPanel.
                if (actions.ContainingPart is FormDesignerPart
                    && ((FormDesignerPart)actions.ContainingPart).Owner is WebPanel)
                {
                    var webPanel = ((FormDesignerPart)actions.ContainingPart).Owner as WebPanel;
					
					var scope_explicitly_unsupported = GetParentClassByAccess(actions);

					// The variable is yielded only when DeclaratedInType accepts the web panel,
					// the scope from GetParentClassByAccess and the variable name.
					if (DeclaratedInType(webPanel, scope_explicitly_unsupported, internalName))
					{
						// Combo actions become collection variables with the list activity, and
						// other types become single variables.
						bool isCollection = this.Type == ActionTypeEnum.Combo;
						// The variables owner is serialized with XpzConverter.ToXml and passed to
						// the FormVariable as its code.
						var code = XpzConverter.ToXml(variablesPart.Part.Form.GetVariablesOwner());

						// Both branches pass the same Action_List_Action.Collection type name and
						// differ only in activity, base name and collection flag.
						if (isCollection)
							yield return new FormVariable(this, "Activity_Action_List", "Action_List", variablesPart.FormatVariableName(internalName), variablesPart.FormatVariableName("Action_List" + "_Action.Collection"), "", VariableVisibilityType_Enum.Public, this.IsDesignVariable, false, isCollection, code);
						else
							yield return new FormVariable(this, "Activity_Action", "Action", variablesPart.FormatVariableName(internalName), variablesPart.FormatVariableName("Action_List" + "_Action.Collection"), "", VariableVisibilityType_Enum.Public, this.IsDesignVariable, false, isCollection, code);

					}
                }

				#endregion
            }
			#region WebPanel or SDT Variables Generator
			else
			{
				//Actions of type Combo
				if (this.Type == ActionTypeEnum.Combo)
				{ 
					// This branch handles Combo actions only, and every other type falls through
					// to the end with no variable.
					var part = variablesPart.Part.Form.GetVariablesOwner();

					// ContainingPart is cast to FormDesignerPart with no type check, and the owner
					// is taken with as, so webPanel is null when the owner is not a WebPanel.
					var webPanel = ((FormDesignerPart)actions.ContainingPart).Owner as WebPanel;

					var scope_explicitly_unsupported = GetParentClassByAccess(actions);

                    // Spaces become underscores and no & prefix is added, so Print List gives
                    // Print_List_Action.
                    if (DeclaratedInType(webPanel, scope_explicitly_unsupported, this.Name.Replace(' ', '_') + "_Action"))
					{ 
						var code = XpzConverter.ToXml(part);

						// The collection flag is always true here because only Combo actions reach
						// this point.
						yield return new FormVariable(	this, 
													"Activity_Action_List", 
													"Action_List",
													variablesPart.FormatVariableName(this.Name.Replace(' ', '_') + "_Action"),
													variablesPart.FormatVariableName("Action_List" + "_Action.Collection"), 
													"", 
													VariableVisibilityType_Enum.Public, 
													this.IsDesignVariable, 
													false, 
													true,
													code);
					}
				}


				#endregion

			}

            // Ends the sequence, so paths that yield nothing return an empty enumeration.
            yield break;
		}
        #endregion
        #endregion
    }
}
