/*
 * Contract for one action's generated output. It covers HTML and abstract layout markup;
 * initialization, event, load and confirmation code appended to a builder; variable definitions;
 * and strings for security loading, showing, hiding and visibility checks.
 */
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
    public interface IActionImplementation
    {
        string ToHtml();

        string ToAbstractLayout();

        /// <summary>
        /// The builder is passed by ref, so an implementation may replace the caller's builder
        /// instance.
        /// </summary>
        void InitializationCode(ref StringBuilder sb);

        void Event(ref StringBuilder sb);

        void GetConfirmSubroutines(StringBuilder sb);

        void GetSubroutineToCallInConfirmYesEvent(ref StringBuilder sb);

        string ConfirmSubIdValueToSearch();

        string ConfirmSubToCall();

        void LoadAction(StringBuilder sb);

        void DefineVariable(IDictionary<string, string> varDefinitions);

        string LoadSecurityAction();

        string GenerateDisplayActionCode(int position);

        string GenerateHideActionCode();
    
        string GetVisibilityCheckCondition();
    }
}
