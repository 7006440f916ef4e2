/*
 * Rewrites rules, events or source text. It runs the language engine's tokenizer with the
 * CardalCompatibilityGrammar context flag set, and rebuilds the text token by token, writing
 * "Order" wherever a separator token arrives with empty text. Any other parser type, an
 * unavailable language, empty source or a failed tokenize returns the source unchanged.
 */
using Artech.Architecture.Language.Parser;
using Artech.Genexus.Common.Services;


namespace GarmeLin.SELDAZO.Common
{
	public static class ToEvo3OrderConverter
	{
		public static string ConvertCardalSourceToTilo(string source, ParserType ptype)
		{
			if ((ptype == ParserType.Rules || ptype == ParserType.Events || ptype == ParserType.Source))
			{
				if (GenexusBLServices.IsLanguageAvailable && (!string.IsNullOrEmpty(source)))
				{
					GrammarTrnBaseConverterTokenizer trnTokenizer = new GrammarTrnBaseConverterTokenizer();
					ParserInfo parserInfo = new ParserInfo(ptype);
					parserInfo.SetContextInfo("CardalCompatibilityGrammar", true);

					if (GenexusBLServices.Language.CreateEngine().Tokenize(trnTokenizer, false, parserInfo, source))
					{
						return trnTokenizer.ConvertedSource;
					}
				}
			}
			return source;
		}
	}

	class GrammarTrnBaseConverterTokenizer : IParserTokenizer
	{
		private const int SeparatorToken = 39;

		public GrammarTrnBaseConverterTokenizer()
		{
			Text = new System.Text.StringBuilder();
		}

		public void SetContextProperty(string name, object value)
		{
		}

		public bool NormalizeText
		{
			get { return false; }
		}

		public bool SupportsRedundancy
		{
			get { return false; }
		}

		System.Text.StringBuilder Text { get; set; }


		public bool SetToken(int nToken, int nRow, int nCol, string sText, int nId)
		{
			// Example: after "a", an empty separator gives "a Order ". If the text already ends in
			// a space, only "Order " is added, so words never run together.
			if (nToken == SeparatorToken && string.IsNullOrEmpty(sText))
			{
				if (Text.Length > 0 && Text[(Text.Length - 1)] != ' ')
				{
					Text.Append(" Order ");
				}
				else
				{
					Text.Append("Order ");
				}
			}
			else
			{
				Text.Append(sText);
			}
			return true;
		}

		public string ConvertedSource
		{
			get { return Text.ToString(); }
		}
	}
}
