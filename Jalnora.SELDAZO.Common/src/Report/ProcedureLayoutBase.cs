/*
 * Wraps a layout procedure and reuses its user-written subroutines and variables in generated
 * code. The layout source is parsed once into code fragments, on first use. These fragments are
 * then shared by the method that emits calls, the one that copies subroutine bodies, and the one
 * that finds print block names. Variable definitions come separately from the layout's variables
 * part.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.Common.Report
{
    public abstract class ProcedureLayoutBase
    {

        /// <summary>
        /// Hook names are stored with their single quotes, so they are compared against parsed
        /// subroutine names and emitted after Do in that form.
        /// </summary>
        public static class UserDefinedSubroutine
        {
            public const string BeforeTitle = "'BeforeTitle'";
            public const string BeforeInitialization = "'BeforeInitialization'";
            public const string AfterInitialization = "'AfterInitialization'";
            public const string BeforeFilters = "'BeforeFilters'";
            public const string BeforeGridTitles = "'BeforeGridTitles'";
            public const string BeforeGridRow = "'BeforeGridRow'";
            public const string AfterGridRow = "'AfterGridRow'";
            public const string AfterGrid = "'AfterGrid'";
            public const string AfterResponse = "'AfterResponse'";
        };

        protected readonly Procedure m_layoutProcedure;
        List<CodeFragment>? m_parsedSource;

        public KBObject LayoutProcedure => m_layoutProcedure;

        protected ProcedureLayoutBase(Procedure layoutProcedure) => m_layoutProcedure = layoutProcedure;

        /// <summary>
        /// When there is no layout procedure, this returns an empty string, so parsing gets empty
        /// text.
        /// </summary>
        public virtual string Source => m_layoutProcedure?.ProcedurePart.Source ?? string.Empty;

        /// <summary>
        /// The parse result is cached after the first access, so later changes to Source are not
        /// picked up. The null check covers overrides of Source that return null.
        /// </summary>
        List<CodeFragment> ParsedSource => 
            m_parsedSource ??= Source == null ? new List<CodeFragment>() : CodeFragment.GetParsedEventLines(Source);

        /// <summary>
        /// A Do call is emitted only if the layout defines a subroutine with that name, compared
        /// case-insensitively. Missing hooks therefore produce no code.
        /// </summary>
        public void CallUserDefinedSubroutine(StringBuilder sb, string userDefinedSubroutine)
        {
            if (ParsedSource.OfType<MethodCode>().Any(m => m.Type == MethodType_Enum.Subroutine && m.Name.Equals(userDefinedSubroutine, System.StringComparison.InvariantCultureIgnoreCase)))
                sb.AppendLine($"Do {userDefinedSubroutine} // Execute user code from layout");
        }

        /// <summary>
        /// Every subroutine from the layout is copied in source order, each preceded by a blank
        /// line and wrapped in Sub and EndSub.
        /// </summary>
        public void AddUserDefinedSubroutines(StringBuilder sb)
        {
            foreach (CodeFragment cf in ParsedSource)
            {
                if (cf is MethodCode mc && mc.Type == MethodType_Enum.Subroutine)
                {
                    sb.AppendLine();
                    sb.AppendLine("Sub " + mc.Name);
                    sb.AppendLine(mc.Source);
                    sb.AppendLine("EndSub // " + mc.Name);
                }
            }
        }

        public VariablesPart VariablesPart => LayoutProcedure?.Parts?.Get<VariablesPart>();

        /// <summary>
        /// Returns nothing when the layout has no variables part, and skips standard variables.
        /// </summary>
        public virtual IEnumerable<VariableDefinition> GetVariablesDefinition()
        {
            if (VariablesPart == null)
                yield break;

            foreach (Variable v in VariablesPart.Variables.Where(v => v.IsStandard == false))
            {
                yield return new VariableDefinition(v.Name, v);
            }
        }

        /// <summary>
        /// Yields the identifier after each print keyword in every method, case-insensitively, once
        /// per occurrence, so duplicates are possible. For example, "Print header1" yields
        /// "header1".
        /// </summary>
        public IEnumerable<string> GetReferencedPrintBlocks()
        {
            foreach (MethodCode mc in ParsedSource.OfType<MethodCode>())
                foreach (Match match in Regex.Matches(mc.Source, @"\bprint\s+([a-z][a-z0-9_]*)\b", RegexOptions.IgnoreCase | RegexOptions.Multiline))
                    yield return match.Groups[1].Value;
        }
    }
}
