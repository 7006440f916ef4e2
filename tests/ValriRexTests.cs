// Part 012 (the transaction form pattern): the build of its form behind the licence check, the refusal, the version adapter.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex;
using Xunit;

namespace Tests
{
    public class ValriRexTests
    {
        // The build writes the transaction's form: at the start the validator's licence check refuses the pattern; behind it,
        // in the start's domain (where the start has registered the pattern from its definition), the sample's transaction
        // gets the default instance and the pattern's build process writes its form from it.
        [Fact]
        public void Build_WritesTheTransactionForm()
        {
            string output = StartDomain.Run(null, "", typeof(FormBuild), out _, "apply-pattern", "ValriRex", "Customer");
            Assert.Contains("ValriRex not applied to Customer", output);

            string form = Between(output, "== form", "== rules");
            // The structure's attributes, from the default instance, each once, the key labelled by its title.
            Assert.Contains("caption=\"=CustomerId.ContextualTitle\"", form);
            Assert.Single(Regex.Matches(form, "attribute=\"CustomerId\"").Cast<Match>());
            Assert.Single(Regex.Matches(form, "attribute=\"CustomerName\"").Cast<Match>());
        }

        // Applied to an object that is not a transaction, the pattern's generator refuses it and the start reports why.
        [Fact]
        public void Apply_RefusesAnObjectThatIsNotATransaction()
        {
            string output = StartDomain.Run(null, "", out _, "apply-pattern", "ValriRex", "CustomerList");
            Assert.Contains("Error: Parent must be a Transaction", output);
            Assert.Contains("ValriRex not applied to CustomerList", output);
        }

        // Settings stored by version 10.0: the adapter keeps the accept rules off (the newer default is on) and turns the
        // required message's <Description> into the %1 the newer message is formatted with.
        [Fact]
        public void SettingsVersionAdapter_UpgradesOlderSettings()
        {
            PatternDefinition pattern = PatternEngine.GetPatternDefinition(LanviRa.Utils.Constants.ValriRexGUID) ??
                PatternEngine.LoadPatterns(new[] { typeof(ValriRexPattern).Assembly }, AppDomain.CurrentDomain.BaseDirectory).Single();
            KBModel model = new KnowledgeBase("FormKB", Path.GetTempPath()).DesignModel;
            var stored = new PatternSettings(model) { Name = "ValriRexSettings" };
            stored.PatternPart.SerializedContent = $"<Instance pattern='{pattern.Id}' version='10.0'><Config><Template /><Labels RequiredMessage='&lt;Description&gt; is required' /></Config></Instance>";

            var settings = new ValriRexSettings(stored);
            Assert.False(settings.Template.GenerateAcceptRules);
            Assert.Equal("%1 is required", settings.Labels.RequiredMessage);
        }

        static string Between(string text, string from, string to)
        {
            int start = text.IndexOf(from) + from.Length;
            int end = text.IndexOf(to, start);
            return text.Substring(start, (end < 0 ? text.Length : end) - start);
        }

        /// <summary>Run in the start's domain after the start: the instance generated for the sample's transaction and built.</summary>
        public static class FormBuild
        {
            public static string Run()
            {
                KnowledgeBase kb = Host.KnowledgeBaseFile.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.kb.xml"));
                var trn = kb.DesignModel.Objects.GetByName("Customer").OfType<Transaction>().Single();
                PatternDefinition pattern = PatternEngine.GetPatternDefinition(LanviRa.Utils.Constants.ValriRexGUID);
                var instance = new PatternInstance(trn.Model, pattern.Id) { Name = "Customer_ValriRex", Parent = trn };
                new Artech.Packages.Patterns.Custom.DefaultInstanceGenerator().Generate(trn, instance);
                pattern.Implementation.GetInstanceGenerator().Generate(trn, instance);
                instance.Save();
                pattern.Implementation.GetBuildProcess().UpdateParentObject(trn, instance);
                return "== form\n" + trn.Parts.Get<WebFormPart>().EditableContent + "\n== rules\n" + trn.Parts.Get<RulesPart>().Source +
                    "\n== events\n" + trn.Parts.Get<EventsPart>().Source + "\n== ";
            }
        }
    }
}
