/*
 * Generates the code for an action shown as a link on an attribute column of a grid. If the action
 * has no event name set, enabling and disabling assign the column's Link property to the target
 * object's link or to an empty string. If it has an event name, those methods return null and an
 * event is generated instead, invoking the target as a popup, a component or a standard call.
 * Security goes through a boolean variable named after the attribute, which is filled from the
 * activity list and used as the in-load condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
    public class AttributeLinkAction : GridAction, IActionImplementation
    {
        /// <summary>
        /// The column whose Link is set, and the source of the authorization variable's name.
        /// </summary>
        private readonly Artech.Genexus.Common.Objects.Attribute _linkAttribute;

        public AttributeLinkAction(CommonAction action, Artech.Genexus.Common.Objects.Attribute linkAttribute)
            : base(action)
        {
            _linkAttribute = linkAttribute;
        }

        protected string IsAuthorizedVariable()
        {
            // For an attribute named "CustomerId" this gives "CustomerId_IsAuthorized".
            return _linkAttribute.Name + "_IsAuthorized";
        }

        public void DefineVariable(System.Collections.Generic.IDictionary<string, string> varDefinitions)
        {
            // Defines the authorization flag as a boolean, using its name as its description too.
            Helper.AddVariable(varDefinitions, IsAuthorizedVariable(), Variables.Basic(IsAuthorizedVariable(), IsAuthorizedVariable(), Artech.Genexus.Common.eDBType.BOOLEAN));
        }

        public void InitializationCode(ref System.Text.StringBuilder sb) { }

        protected override string InLoadCondition()
        {
            // Returns null, meaning no load condition, when the action does not generate security.
            if (!_action.GetGenerateSecurity())
            {
                return null;
            }
            return "&" + IsAuthorizedVariable();
        }

        public string ToHtml()
        {
            return string.Empty;
        }
        
        public string ToAbstractLayout()
        {
            return string.Empty;
        }

        /// <summary>
        /// With an event name set, no link is assigned, because the click is handled by the
        /// generated event.
        /// </summary>
        protected override string EnableCode()
        {
            if (!_action.GetEventNameSet())
                return EnableLink();
            return null;
        }
        protected override string EnableLink()
        {
            // The link arguments come from the helper that getArgumentsHelper selects, called with
            // GenerateArguments(false).
            return GetGridControlName() + ".Link = " + _action.GetQualifiedName() + ".Link(" + this.getArgumentsHelper().GenerateArguments(false) + ")";
        }

        private string GetGridControlName()
        {
            // First throws InvalidOperationException when no associated grid item has an attribute
            // with this name; the null-conditional skips items that have no attribute. Item types
            // other than the two handled here yield null.
            IGenericGridItem gridColumn = this._action.GetAssociatedGridAttributes().First(att => att.GetAttribute()?.Name == this._linkAttribute.Name);
            if (gridColumn is CommonAttribute)
            {
                return (gridColumn as CommonAttribute).GetGridColumnControlName(this._action.IsInGridWithoutBaseTable());
            }
            else if (gridColumn is CommonLayoutVariable)
            {
                return (gridColumn as CommonLayoutVariable).GetAttributeValue();
            }
            return null;
        }

        protected override string DisableLink()
        {
            return GetGridControlName() + ".Link = \"\"";
        }

        /// <summary>
        /// Obtiene el código para actualizar la variable que se le asigna al control Link.IsAccessible
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public override string GenerateDisplayActionCode(int position)
        {
            // Position -1 means the action has no activity-list entry, so no assignment is
            // emitted. Position 3 yields "&<attr>_IsAuthorized =
            // &ActivityList.Item(3).IsAuthorized".
            if (position != -1)
            {
                return "&" + IsAuthorizedVariable() + " = &ActivityList.Item(" + position.ToString().Trim() + ").IsAuthorized";
            }
            return string.Empty;
        }

        protected override string DisableCode()
        {
            if (!_action.GetEventNameSet())
                return DisableLink();
            return null;
        }

        /// <summary>
        /// An event is generated only when an event name is set, which is the inverse of the link
        /// path in EnableCode and DisableCode.
        /// </summary>
        protected override bool GenerateEvent
        {
            get { return this._action.GetEventNameSet(); }
        }

        /// <summary>
        /// Define cual será el cuerpo del evento del link, entendiendo por ésto
        /// lo que se ejecutará cuando se de el evento de click sobre el
        /// link de la celda.
        /// </summary>
        /// <returns></returns>
        protected override string EventBody()
        {
            StringBuilder sb = new StringBuilder();
            this.AppendEventBeginCode(sb);
            // Without a target object only the begin and end code is emitted. Otherwise PopUp,
            // Component or the standard call is chosen by the target.
            if (!String.IsNullOrEmpty(this._action.ObjectName))
            {
                if (this._action.GetTarget() == "PopUp")
                {
                    this.AppendPopUpInvokationCode(sb, Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(GetModel()));
                }
                else if (this._action.GetTarget() == "Component")
                {
                    this.AppendComponentInvokationCode(sb);
                }
                else
                {
                    this.AppendStandardObjectInvokationCode(sb);
                }
            }
            this.AppendEventEndCode(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Obtiene el nombre del evento que se genera sobre el link.
        /// </summary>
        /// <returns></returns>
        public override string EventName()
        {
            return this._action.EventName;
        }

        /// <summary>
        /// This action does not take part in group visibility or grid layout generation, so these
        /// members throw NotSupportedException.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            throw new NotSupportedException();
        }

        public override void AppendActionAbstractWebFormForLayoutGrid(StringBuilder sb, LayoutDefinitionActionsNode actDef)
        {
            throw new NotSupportedException();
        }

        public override void AppendActionHTMLWebFormForLayoutGrid(StringBuilder sb, LayoutDefinitionActionsNode actDef)
        {
            throw new NotSupportedException();
        }
    }
}
