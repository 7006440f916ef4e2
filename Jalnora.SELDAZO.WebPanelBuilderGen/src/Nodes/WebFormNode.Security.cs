/*
 * Wraps generated object code in an authorization check, using the node's entity, transaction,
 * activity and activity-type properties. HasSecurity gates both appenders.
 * AppendStartObjectSecurityCode must run before the caller writes the object body, and
 * AppendEndObjectSecurityCode after it, because the start code can leave an If block open.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region [Directivas using]
    using System;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Text;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Collections;
    using Artech.Common.Diagnostics;
    using Artech.Common.Exceptions;
    using Artech.Common.Helpers;
    using Artech.Common.Helpers.IO;
    using Artech.Common.Helpers.Structure;
    using Artech.Common.Location;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Udm.Framework;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using LanviRa.Resources;
    #endregion

    #region [MethodDefAttribute]
#endregion
#region [ControlDef]
#endregion
#region [MethodDefAttribute]
#endregion
#region [NodeDefinitionAttribute]
#endregion
#region [ControlDef]
#endregion
#region [MethodDefAttribute]
#endregion
#region [VariableDef]
#endregion
#region [MethodDefAttribute]
#endregion
#region [VariableDef]
#endregion
#region [VariableDefAttribute para las varibales reales de PopOver]
#endregion
    public partial class WebFormNode
    {
#region [Validations]

        /// <summary>
        /// All three names must be non-empty. If any one is null or empty, both appenders write
        /// nothing.
        /// </summary>
        protected bool HasSecurity()
        {
            return !String.IsNullOrEmpty(this.ActivityName) && (!String.IsNullOrEmpty(this.TransactionName)) && (!String.IsNullOrEmpty(this.EntityName));
        }

        protected void AppendStartObjectSecurityCode(StringBuilder sb)
        {
            // Stays null in statement mode. In test mode it holds the forbidden-access call, which
            // is handed to the activity log generator.
            string BeforeStartCode = null;
            if (!this.HasSecurity())
            {
                return;
            }

            // Statement mode writes one self-contained call and opens no block, so nothing needs
            // closing later.
            if (this.UseSecurityStatement)
            {
                sb.AppendLine("SELDAZONotAuthorized.Call(!\"" + this.EntityName + "\", !\"" + this.TransactionName + "\", SELDAZOStandardActivityType." + this.StandardActivityType + ", !\"" + this.ActivityName + "\", &PgmName)");
            }
            else
            {
                // Test mode opens an If whose true branch is the unauthorized path.
                sb.AppendLine("If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + this.EntityName + "\",!\"" + this.TransactionName + "\", SELDAZOStandardActivityType." + this.StandardActivityType + ", !\"" + this.ActivityName + "\" , &PgmName) = False)");
                // Not appended here. It is passed to GenerateObjectActivityLog together with sb.
                BeforeStartCode = "SELDAZOForbiddenAccessMessage.Call" + "( !\"" + this.EntityName + "\", !\"" + this.TransactionName + "\", SELDAZOStandardActivityType." + this.StandardActivityType + ", !\"" + this.ActivityName + "\", &PgmName)";
            }

            // Runs in both modes. In test mode, whatever it writes lands in the unauthorized
            // branch, before the Else.
            ObjectActivityLog.GenerateObjectActivityLog(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this, BeforeStartCode, sb);
            if (!this.UseSecurityStatement)
            {
                // The Else begins the authorized branch, so the caller's body follows here and
                // must be closed by AppendEndObjectSecurityCode.
                sb.AppendLine("Else");
            }

        }

        protected void AppendEndObjectSecurityCode(StringBuilder sb)
        {
            // Mirrors the start method: EndIf is written only when security names are set and
            // UseSecurityStatement is false, the one case where an If was opened.
            if (!this.HasSecurity() || this.UseSecurityStatement)
            {
                return;
            }
            sb.AppendLine("EndIf");

        }
        #endregion
    
        // When set, the start code uses the SELDAZONotAuthorized statement instead of the
        // SELDAZOIsAuthorizedActivityName test; it is kept in the node's property bag and is off
        // by default.
        public bool UseSecurityStatement
        {
            get { return GetPropertyValue<bool>("UseSecurityStatement"); }
            set { SetPropertyValue("UseSecurityStatement", value); }
        }
}
}
