/*
 * Base for grid-based generators that produce event code and variable definitions for the
 * generated object. Conditions, variables and grid action events are delegated to the grid
 * element's filter, attributes and actions, and each step is skipped when that part is null.
 * LoadActivityListSDT builds the authorization check in three steps. ProgramSecurity writes code
 * that fills an activity list with one list-type activity and captures its number. The caller then
 * writes the authorization call, and CheckProgramSecurity writes the guard that reports and
 * rejects unauthorized access. That check goes into Start when smooth UX is off, or into Refresh
 * when it is on.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using Artech.Packages.Patterns;
using LanviRa.Utils;
using Artech.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Helper = GarmeLin.SELDAZO.Common.Helper;

namespace GarmeLin.GarroTix
{
    public abstract class WorkWithsObject : BaseGridObject
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected WorkWithsObject(KBModel model, IGridElement gridElement)
            : base(model, gridElement)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void DefineFiltersConditions(IBaseCollection<string> conditions)
        {
            // With no filter, the conditions collection is left untouched.
            if (IGridElement.Filter != null)
                IGridElement.Filter.DefineConditions(conditions);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void DefineGridConditions(IBaseCollection<string> conditions)
        {
            // With no attributes, no grid conditions are added.
            if (IGridElement.Attributes != null)
                this._gridElement.Attributes.DefineGridConditions(conditions);
        }

        /// <summary>
        /// This is an empty hook that DefineSpecificVariableThirdChilds calls last, so variables
        /// from subclasses are added after the ones defined at this level.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void DefineSpecificVariableFourthChilds(IDictionary<string, string> varDefinitions)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void DefineSpecificVariableThirdChilds(IDictionary<string, string> varDefinitions)
        {
            // Action and confirm variables are defined only when the grid element has actions.
            if (((IK2BESComponent)this._gridElement).Actions != null)
            {
                ((IK2BESComponent)this._gridElement).Actions.DefineVariablesGridActions(varDefinitions, false);
                ((IK2BESComponent)this._gridElement).Actions.DefineConfirmVariables(varDefinitions, false);
            }

            // The transaction context variables are added in every case, whatever the security
            // settings are.
            Helper.AddVariable(varDefinitions, "TrnContext", Variables.Sdt("TrnContext", "K2BTrnContext"));
            Helper.AddVariable(varDefinitions, "TrnContextAtt", Variables.Sdt("TrnContextAtt", "K2BTrnContext.Attribute"));

            IGetRelatedTransactionElement relatedTransactionElement = (IGetRelatedTransactionElement)this._gridElement;
            // The outer test is the union of the two inner tests, so ActivityListItem is added
            // whenever at least one of ActivityList or AutoLinksActivityList is added.
            if (relatedTransactionElement.GenerateAnyNoStandardActionsSecurity || relatedTransactionElement.GenerateStandardActionsSecurity ||
                (_gridElement.Attributes != null && _gridElement.Attributes.HasAutolinkSecurity()))
            {
                if (relatedTransactionElement.GenerateAnyNoStandardActionsSecurity || relatedTransactionElement.GenerateStandardActionsSecurity)
                    Helper.AddVariable(varDefinitions, "ActivityList", Variables.Sdt("ActivityList", "K2BActivityList"));
                if (_gridElement.Attributes != null && _gridElement.Attributes.HasAutolinkSecurity())
                    Helper.AddVariable(varDefinitions, "AutoLinksActivityList", Variables.Sdt("AutoLinksActivityList", "K2BActivityList"));
                Helper.AddVariable(varDefinitions, "ActivityListItem", Variables.Sdt("ActivityListItem", "K2BActivityList.K2BActivityListItem"));
            }
            DefineSpecificVariableFourthChilds(varDefinitions);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string gridActionEvents()
        {
            // When there are no actions the result is an empty string; otherwise the generated
            // events are re-indented before they are returned.
            if (((IK2BESComponent)this._gridElement).Actions == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            ((IK2BESComponent)this._gridElement).Actions.GridActionEvents(sb, false);

            return EventCodeIndenter.IndentEventCode(sb.ToString());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProgramSecurity(StringBuilder sb, out int indexFirstAction)
        {
            IGetRelatedTransactionElement relatedTransactionElement = (IGetRelatedTransactionElement)this._gridElement;

            sb.AppendLine("&ActivityList = new K2BActivityList()");
            // The number is taken right after LoadActivityListSDT resets the auto-number. It
            // identifies the single item added below, and CheckProgramSecurity uses it as the
            // &ActivityList.Item(n) index.
            indexFirstAction = this.IGridElement.Instance.GetNextNumber;

            sb.AppendLine("&ActivityListItem = new K2BActivityList.K2BActivityListItem()");
            sb.AppendLine(string.Format("&ActivityListItem.Activity.EntityName = !\"{0}\"", relatedTransactionElement.EntitySecurityName));
            sb.AppendLine(string.Format("&ActivityListItem.Activity.TransactionName = !\"{0}\"", relatedTransactionElement.RelatedTransactionName));
            sb.AppendLine("&ActivityListItem.Activity.StandardActivityType = K2BStandardActivityType.List");
            sb.AppendLine(string.Format("&ActivityListItem.Activity.UserActivityType = !\"{0}\"", relatedTransactionElement.UserActivityList));

            sb.AppendLine("&ActivityListItem.Activity.PgmName = &pgmName");

            sb.AppendLine("&ActivityList.Add(&ActivityListItem)");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckProgramSecurity(StringBuilder sb, int indexFirstAction)
        {
            string objectDesc;

            // Everything appended up to EndIf is emitted inside this If, so logging and the
            // not-authorized call only run for an unauthorized item.
            sb.AppendLine(string.Format("If not &ActivityList.Item({0}).IsAuthorized", indexFirstAction));

            // This is an expression in the generated code that derives the permission from the
            // item's activity. LogUnauthorizedObjectAccess appends its logging code to sb before
            // the not-authorized call.
            objectDesc = string.Format("{0}( &ActivityList.Item({1}).Activity)", ActivityLog.GetPermissionFromActivityName, indexFirstAction);
            ActivityLog.LogUnauthorizedObjectAccess(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItemsCollection, this.ParametersHelper.GetObjectParameters(), objectDesc, sb);

            sb.AppendLine(string.Format("K2BNotAuthorized.Call(&ActivityList.Item({0}).Activity.EntityName, &ActivityList.Item({0}).Activity.TransactionName,&ActivityList.Item({0}).Activity.StandardActivityType, &ActivityList.Item({0}).Activity.UserActivityType, &ActivityList.Item({0}).Activity.PgmName)", indexFirstAction));
            // Append is used here instead of AppendLine, so the returned string ends with EndIf
            // and no trailing newline.
            sb.Append("EndIf");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadActivityListSDT(string eventName)
        {
            bool hasSmoothUX, generateSecurity;
            StringBuilder sb = null;
            int position;

            // Resetting here makes the index captured in ProgramSecurity start from the same point
            // on every call, so it matches the item position in the generated list.
            this.IGridElement.Instance.ResetAutoNumber();
            hasSmoothUX = SELDAZOGeneralSettings.GetK2BGeneralSettings(this.IGridElement.Instance.Model).HasSmoothUX();
            sb = new StringBuilder();
            // Only the standard-actions security flag controls this check; non-standard action
            // security plays no part.
            generateSecurity = ((IGetRelatedTransactionElement)this.IGridElement).GenerateStandardActionsSecurity;

            // The comparison ignores case, so "Start" and "START" both match. For example, with
            // security on and smooth UX off, Start gets the full check and Refresh returns an
            // empty string; with smooth UX on, it is the other way round.
            if (eventName.ToLowerInvariant() == "start")
            {
                if (generateSecurity && !hasSmoothUX)
                {
                    ProgramSecurity(sb, out position);
                    sb.AppendLine("K2BIsAuthorizedActivityList.Call(&ActivityList)");
                    CheckProgramSecurity(sb, position);
                }
                return sb.ToString();
            }

            if (eventName.ToLowerInvariant() == "refresh")
            {
                if (generateSecurity && hasSmoothUX)
                {
                    ProgramSecurity(sb, out position);
                    sb.AppendLine("K2BIsAuthorizedActivityList.Call(&ActivityList)");
                    CheckProgramSecurity(sb, position);
                }
                return sb.ToString();
            }

            // Any event name other than start or refresh throws, and a null eventName fails
            // earlier at ToLowerInvariant.
            throw new PatternApplicationException();
        }

        /// <summary>
        /// Parameters come from the grid element; CheckProgramSecurity also uses them when logging
        /// unauthorized access.
        /// </summary>
        public override BaseParameters ParametersHelper
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _gridElement.ParametersHelper;
            }
        }

        /// <summary>
        /// Arguments are likewise taken straight from the grid element.
        /// </summary>
        public override BaseArguments ArgumentsHelper
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _gridElement.ArgumentsHelper;
            }
        }
    }
}
