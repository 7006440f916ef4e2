/*
 * Declares through attributes the members that a standalone action node generates, named from its
 * InternalName: an event, confirmation and user subroutines, a row-position event, a click event,
 * an activity variable, an action variable and a form control. Properties classify the action by
 * its Type for other generator code: whether it handles a collection, behaves as a link, or uses
 * multiple selection. A nested resolver supplies activity-log choices by forwarding to
 * ActivityLog. Unauthorized-access logging is written to the shared StringBuilder only when the
 * node implements loggable actions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Genexus;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.UserControl;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Types.SDT;
using Artech.Genexus.Common.Expressions.StatementParts;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Appearance;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Types.Resolvers;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("UserSub", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]

    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]

    [ControlDef("ActionControl", ControlType_Enum.Form, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]

    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, IBaseDesignerNode, IInitialize, INodeValidProperty
    {
        /// <summary>
        /// Each of the four resolver calls forwards to a static ActivityLog member; GetValues
        /// ignores the supplied property bag and asks for the values that belong to
        /// PropertiesOwner.Action.
        /// </summary>
        public class ActivityLogDefaultItemsResolver : IValuesResolver
        {
            public bool GetNonExclusiveValuesSupported()
            {
                return ActivityLog.GetNonExclusiveValuesSupported();
            }
            public string GetNameFromValue(object value)
            {
                return ActivityLog.GetNameFromValue(value);
            }
            public object GetValueFromName(string name)
            {
                return ActivityLog.GetValueFromName(name);
            }
            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                return ActivityLog.GetValues(PropertiesOwner.Action);
            }

        }


        /// <summary>
        /// Collection handling is read straight from HandlesCollectionAttribute, not from Type.
        /// </summary>
        public override bool IsCollectionAction
        {
            get
            {
                return this.HandlesCollectionAttribute;
            }
        }

        public override bool IsLinkAction
        {
            get
            {
                // True for nine listed Types, or for a data selector or detail prompt whose Type
                // is not DataSelectorPrompt; for example, a detail prompt of Type
                // DataSelectorPrompt is not in the list and so returns false.
                if ((this.Type == ActionTypeEnum.Link) || (this.Type == ActionTypeEnum.AlwaysLink) || (this.Type == ActionTypeEnum.TargetLink)
                    || (this.Type == ActionTypeEnum.Download)
                    || (this.Type == ActionTypeEnum.PopUp) || (this.Type == ActionTypeEnum.PromptCollectionItem) || (this.Type == ActionTypeEnum.PromptListItem)
                    || (this.Type == ActionTypeEnum.Proc) || (this.Type == ActionTypeEnum.ExtensionCollHelpInfo)
                    || (this.IsDataSelectorAction && (this.Type != ActionTypeEnum.DataSelectorPrompt)) || (this.IsDetailPrompt && (this.Type != ActionTypeEnum.DataSelectorPrompt)))
                {
                    return true;
                }
                return false;
            }
        }

        public override bool IsMultipleSelection
        {
            get
            {
                // The three GridSDTCollection types count regardless of flags; Insert, Update or
                // Delete count only when HandlesGridActions and HandlesMultiselection are both
                // true, so Update with HandlesMultiselection false gives false.
                bool isMultipleSelection = (((this.Type == ActionTypeEnum.GridSDTCollectionInsertAction)
                    || (this.Type == ActionTypeEnum.GridSDTCollectionUpdateAction) || (this.Type == ActionTypeEnum.GridSDTCollectionDeleteAction))
                    || ((this.HandlesGridActions) && (((this.Type == ActionTypeEnum.Insert) || (this.Type == ActionTypeEnum.Update) || (this.Type == ActionTypeEnum.Delete)) && this.HandlesMultiselection)));

                return isMultipleSelection;
            }
        }

        #region ILoggableAction

        public override void LogUnauthorizedActionAccess(StringBuilder generator, ActivityLog.Parameters activityParameters)
        {
            // When the node is not loggable nothing is appended to generator; otherwise the name,
            // default log value, MinimalInformation, the node's items, its identification and the
            // permission lookup all go to ActivityLog, which writes the output.
            if (this.ImplementsLoggableAction)
            {
                // Action Security - log the unauthorized execution of the action
                ActivityLog.LogUnauthorizedActionAccess(this.Name,
                    this.DefaultActivityLogValue, ActivityLogDefaultItems.MinimalInformation, this.ActivityLogItems,
                    this.ActionIdentification, ActivityLog.GetPermissionFromActivityName, generator);
            }
        }
        #endregion ILoggableAction

        #region INodeValidProperty Members
        public void IsValidProperty(string propertyName, object value)
        {
            // Every property name falls to the default branch, so no value is rejected or changed
            // here.
            switch (propertyName)
            {
                default:
                   break;
            }
        }
        #endregion INodeValidProperty Members
    }
}
