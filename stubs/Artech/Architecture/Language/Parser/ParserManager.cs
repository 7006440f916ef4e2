// Stand-in for the host IDE SDK: checks expressions: balanced parentheses and quotes, and variables known to the object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Language.Parser;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Providers;

namespace Artech.Architecture.Language.Parser
{
    public class ParserManager : IParserEngine
    {
        public OutputMessages Output { get; } = new OutputMessages();

        public bool Validate(ParserInfo info, string expression)
        {
            Output.Clear();
            expression = expression ?? string.Empty;
            // A condition list may hold no condition; any other expression must be there.
            if (string.IsNullOrWhiteSpace(expression) && info.Type != ParserType.ConditionList)
                Error("EMPTY", "The expression is empty.", 1, 1);
            int depth = 0;
            char quote = '\0';
            int line = 1, col = 0;
            foreach (char c in expression)
            {
                col++;
                if (c == '\n') { line++; col = 0; continue; }
                if (quote != '\0') { if (c == quote) quote = '\0'; continue; }
                if (c == '"' || c == '\'') quote = c;
                else if (c == '(') depth++;
                else if (c == ')' && --depth < 0) { Error("PARENS", "Unexpected ')'.", line, col); depth = 0; }
            }
            if (quote != '\0')
                Error("QUOTE", "Unterminated string.", line, col);
            if (depth > 0)
                Error("PARENS", "Missing ')'.", line, col);
            if (info.Type == ParserType.Condition && expression.Contains(";"))
                Error("SYNTAX", "A condition cannot hold ';'.", line, col);
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(expression, @"&(\w+)"))
                if (!IsKnownVariable(info, m.Groups[1].Value))
                    Error("VAR", "Variable '&" + m.Groups[1].Value + "' is not defined.", line, m.Index + 1);
            return !Output.HasErrors;
        }

        /// <summary>Token kinds handed to a tokenizer.</summary>
        public const int WordToken = 1, NumberToken = 2, StringToken = 3, SpaceToken = 4, SymbolToken = 5;

        /// <summary>Splits the source into words, numbers, strings, white space and symbols and hands each to the tokenizer, in order.</summary>
        public bool Tokenize(IParserTokenizer tokenizer, bool normalize, ParserInfo info, string source)
        {
            if (info != null)
                foreach (var context in info.ContextInfo)
                    tokenizer.SetContextProperty(context.Key, context.Value);
            source = source ?? string.Empty;
            int row = 1, col = 1, id = 0, i = 0;
            while (i < source.Length)
            {
                int start = i, kind;
                char c = source[i];
                if (char.IsWhiteSpace(c)) { kind = SpaceToken; while (i < source.Length && char.IsWhiteSpace(source[i])) i++; }
                else if (char.IsLetter(c) || c == '_' || c == '&') { kind = WordToken; i++; while (i < source.Length && (char.IsLetterOrDigit(source[i]) || source[i] == '_' || source[i] == '.')) i++; }
                else if (char.IsDigit(c)) { kind = NumberToken; while (i < source.Length && (char.IsDigit(source[i]) || source[i] == '.')) i++; }
                else if (c == '"' || c == '\'') { kind = StringToken; i++; while (i < source.Length && source[i] != c) i++; if (i < source.Length) i++; }
                else { kind = SymbolToken; i++; }
                string text = source.Substring(start, i - start);
                if (normalize && kind == SpaceToken)
                    text = " ";
                if (!tokenizer.SetToken(kind, row, col, text, id++))
                    return false;
                foreach (char t in source.Substring(start, i - start))
                    if (t == '\n') { row++; col = 1; } else col++;
            }
            return true;
        }

        private static bool IsKnownVariable(ParserInfo info, string name)
        {
            var provider = info.CodeDocument?.GetInfoProvider<IVariablesProvider>();
            if (provider != null)
                return provider.GetVariable(name) != null;
            VariablesPart part = info.KBObject?.Parts.Get<VariablesPart>();
            return part == null || part.Variables.Any(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private void Error(string code, string text, int line, int col) => Output.Add(new OutputError(code, text, MessageLevel.Error, new SourceCodePosition(line, col)));
    }
}
