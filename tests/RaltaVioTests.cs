// Part 011 (the prompt pattern), as the start registers it.
using System;
using System.IO;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Xunit;

namespace Tests
{
    public class RaltaVioTests
    {
        // Applied to the sample's transaction at the start, the validator's licence check refuses the pattern; behind it, in the
        // start's domain, the pattern's instance generator writes the default prompt of the transaction: its key as the in/out
        // parameter, its attributes in the grid (the description attribute returns the row), an order on the key and one on
        // the description. (Building it needs the design system service of 018's package, which is not built yet.)
        [Fact]
        public void Apply_GeneratesThePromptOfTheTransaction()
        {
            string output = StartDomain.Run(null, "", typeof(PromptGeneration), out _, "apply-pattern", "RaltaVio", "Customer");
            Assert.Contains("RaltaVio not applied to Customer", output);

            string prompt = output.Substring(output.IndexOf("exit code"));
            Assert.Contains("transaction Customer", prompt);
            Assert.Contains("parameters/parameter CustomerId", prompt);
            Assert.Contains("attributes/attribute CustomerId visible=True returnOnClick=False", prompt);
            Assert.Contains("attributes/attribute CustomerName visible=True returnOnClick=True", prompt);
            Assert.Contains("orders/simpleOrder CustomerId", prompt);
            Assert.Contains("orders/simpleOrder CustomerName", prompt);
        }

        /// <summary>Run in the start's domain after the start: the sample opened afresh and the prompt instance generated on its transaction.</summary>
        public static class PromptGeneration
        {
            public static string Run()
            {
                KnowledgeBase kb = Host.KnowledgeBaseFile.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.kb.xml"));
                AbstractPackage.RaiseAfterOpenKB(kb);
                KBObject customer = kb.DesignModel.Objects.GetByName("Customer").First();
                PatternDefinition pattern = PatternEngine.GetPatternDefinition("RaltaVio");
                var instance = new PatternInstance(kb.DesignModel) { Name = "Customer_RaltaVio", Parent = customer };
                instance.PatternPart.Definition = pattern;
                pattern.Implementation.GetInstanceGenerator().Generate(customer, instance);

                string Name(PatternInstanceElement e, string reference) => e.Attributes.GetPropertyValue<KBObject>(reference)?.Name;
                var text = new System.Text.StringBuilder();
                text.AppendLine("transaction " + Name(instance.PatternPart.SelectSingleElement("//transaction"), "transaction"));
                foreach (PatternInstanceElement parameter in instance.PatternPart.SelectElements("//prompt/parameters/parameter"))
                    text.AppendLine("parameters/parameter " + parameter.Attributes.GetPropertyValue<string>("name"));
                foreach (PatternInstanceElement attribute in instance.PatternPart.SelectElements("//prompt/attributes/attribute"))
                    text.AppendLine($"attributes/attribute {Name(attribute, "attribute")} visible={attribute.Attributes["visible"]} returnOnClick={attribute.Attributes["returnOnClick"]}");
                foreach (PatternInstanceElement order in instance.PatternPart.SelectElements("//prompt/orders/simpleOrder"))
                    text.AppendLine("orders/simpleOrder " + Name(order, "attribute"));
                return text.ToString();
            }
        }
    }
}
