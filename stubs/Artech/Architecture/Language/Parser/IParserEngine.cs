// Stand-in for the host IDE SDK: an engine that checks source text of the language.
using Artech.Common.Diagnostics;

namespace Artech.Architecture.Language.Parser
{
    public interface IParserEngine
    {
        OutputMessages Output { get; }
        bool Validate(ParserInfo info, string expression);

        /// <summary>Hands the tokens of the source to the tokenizer; false when the tokenizer stopped.</summary>
        bool Tokenize(IParserTokenizer tokenizer, bool normalize, ParserInfo info, string source);
    }
}
