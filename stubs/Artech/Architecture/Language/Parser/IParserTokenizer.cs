// Stand-in for the host IDE SDK: receives the tokens of a source text, one by one, from a parser engine (IParserEngine.Tokenize).
namespace Artech.Architecture.Language.Parser
{
    public interface IParserTokenizer
    {
        void SetContextProperty(string name, object value);

        bool NormalizeText { get; }

        bool SupportsRedundancy { get; }

        /// <summary>One token: its kind, position (row and column, from 1), text and index; false stops the tokenizing.</summary>
        bool SetToken(int nToken, int nRow, int nCol, string sText, int nId);
    }
}
