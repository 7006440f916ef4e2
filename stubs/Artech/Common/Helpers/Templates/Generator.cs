// Stand-in for the host IDE SDK: the template (.dkt) generator. The stand-in writes the template text with each
// <%= Name %> replaced by the parameter of that name; template code (<% … %>) is not run and is reported as an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Artech.Common.Helpers.Templates
{
    public static class Generator
    {
        public class GeneratorParameters
        {
            public IDictionary<string, object> Properties { get; set; }
        }

        public static string GenerateToString(string templateFile, GeneratorParameters parameters, out List<string> exceptions)
        {
            var errors = new List<string>();
            exceptions = errors;
            if (!File.Exists(templateFile))
            {
                errors.Add("Template not found: " + templateFile);
                return string.Empty;
            }
            return Regex.Replace(File.ReadAllText(templateFile), @"<%(=?)(.*?)%>", m =>
            {
                string expression = m.Groups[2].Value.Trim();
                if (m.Groups[1].Value == "=" && parameters?.Properties != null && parameters.Properties.TryGetValue(expression, out object value))
                    return System.Convert.ToString(value);
                errors.Add("Template code is not run by the stand-in: " + expression);
                return string.Empty;
            }, RegexOptions.Singleline);
        }
    }
}
