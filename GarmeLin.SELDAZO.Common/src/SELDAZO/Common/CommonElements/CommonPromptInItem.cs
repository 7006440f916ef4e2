// The prompt (lookup panel) set on a filter or form variable: the patterns'
// PromptInItem elements give its panel and arguments, and the filters and form sections (RulesCode) have it write
// the variable's prompt rule.
using System.Text;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonPromptInItem : IGetArguments
    {
        public abstract WebPanel GetPrompt();
        public abstract CommonArguments GetArguments();

        /// <summary>Appends prompt(panel, arguments); with no arguments the panel is the variable's prompt.</summary>
        public void RulesCode(string variableName, StringBuilder sb)
        {
            WebPanel prompt = GetPrompt();
            if (prompt == null)
                return;
            string arguments = GetArguments() != null ? new Arguments(this).GenerateArguments(false) : "&" + variableName;
            sb.AppendLine("prompt(" + prompt.QualifiedName + ", " + arguments + ");");
        }
    }
}
