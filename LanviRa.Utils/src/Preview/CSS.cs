// The style sheet of a design system theme as the design system wizards edit it (018's State and Helpers, 004's
// DscHtmlWizard pages). It starts from the style's CSS as StyleObject writes it (its tokens as variables of :root, then
// one rule per selector); a value set goes into the rule of its selector, or into :root as the variable its item binds,
// and the preview renders the text.
using System.Text.RegularExpressions;
using LanviRa.Utils.DesignSystemCfg;

namespace LanviRa.Utils.Preview
{
	public class CSS
	{
		public CSS(StyleObject styleObject) : this(styleObject.CSS.Content) { }

		public CSS(string content)
		{
			Content = content ?? "";
		}

		public string Content { get; set; }

		public CSS Clone() => new CSS(Content);

		/// <summary>Writes the property's value for the selector: as the item's variable when it binds one, else in the selector's rule.</summary>
		public void SetElementValue(CssSelectorTypes selectorType, string selectorId, string variableId, CfgProperty property, string value)
		{
			if (property.IsCssVariable(variableId))
				SetDeclaration(":root", "--" + property.CssVariableName(variableId), value);
			else
				SetDeclaration((selectorType == CssSelectorTypes.Element ? "" : ".") + selectorId, property.CssPropertyName, value);
		}

		/// <summary>Sets the declaration in the rule of the selector (the rule is added when there is none).</summary>
		public void SetDeclaration(string selector, string name, string value)
		{
			var rule = new Regex(@"(^|\n)" + Regex.Escape(selector) + @"\s*\{(?<body>[^}]*)\}");
			Match match = rule.Match(Content);
			if (!match.Success)
			{
				Content += $"{selector} {{ {name}: {value}; }}\n";
				return;
			}
			Group body = match.Groups["body"];
			var declaration = new Regex(@"(?<=^|[\s;])" + Regex.Escape(name) + @"\s*:[^;]*;");
			string newBody = declaration.IsMatch(body.Value)
				? declaration.Replace(body.Value, $"{name}: {value};", 1)
				: body.Value.TrimEnd() + $" {name}: {value}; ";
			Content = Content.Substring(0, body.Index) + newBody + Content.Substring(body.Index + body.Length);
		}
	}
}
