/*
 * Generates the GeneXus source of the procedure that loads intent-based navigation metadata, plus
 * one description-mapper procedure per referenced key attribute, and installs or updates the
 * module these rely on. UpdateGeneratedProcedures drives UpdateLoadMetadataProcedure, which walks
 * the pattern instances and asks the resolver builders to append code for each exposed workWith
 * and entityManager element into one subroutine per instance. While building parameters,
 * InferParameterRealmFromBasedOn fills two shared lists of enumerated domains and key attributes;
 * only after all instances are read are realm subroutines and mapper procedures generated from
 * those lists. Each procedure is saved only when its formatted text differs from what is stored.
 */
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.ModelParts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using static LanviRa.Utils.ImportExport;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Messages = LanviRa.Resources.Messages;
using Strings = LanviRa.Utils.Helpers.Strings;

namespace Jalnora.SELDAZO.Common.ModulesHelper
{
    public static class IntentBasedNavigationModuleHelper
    {
		/// <summary>
		/// Passed by UpdateVersion(model, out errors) to ImportModule as the module's object list;
		/// it is declared with no entries.
		/// </summary>
		public static readonly ImportItem[] ObjectsImplementedByModule = new ImportItem[]
		{
		};

        /// <summary>
        /// Category name that InstallModule looks for among the model's datastores and adds when no
        /// datastore has it.
        /// </summary>
        public static class DatastoreNames
        {
            public const string ModuleDatastore = "LanviRa";
        }

        /// <summary>
        /// Program names written into each resolver's Program field: WorkWith for list resolvers,
        /// EntityManager for the Display, Delete, Update and Insert resolvers.
        /// </summary>
        public static class StandardIntentResolvers
        {
            public const string WorkWith = "LanviRa.IntentBasedNavigation.IntentResolverWorkWith";
            public const string EntityManager = "LanviRa.IntentBasedNavigation.IntentResolverEntityManager";
        }

        /// <summary>
        /// BL module names: BLModulesAreAvailable needs both on the local server, and
        /// UpdateVersion(model) installs the navigation one.
        /// </summary>
        public static class BLModuleNames
        {
            public const string Chat = "LanviRaChatBL";
            public const string IntentBasedNavigation = "LanviRaIntentBasedNavigation";
        }

        /// <summary>
        /// Insert-or-update procedure names; the generated source writes these same calls as
        /// literal text instead of using these constants, so a rename has to be made in the
        /// templates as well.
        /// </summary>
        public static class MetadataLoadProcedures
        {
            public const string IntentResolver = "LanviRaIntentBasedNavigation.InsertOrUpdateIntentResolver";
            public const string ParameterRealm = "LanviRaIntentBasedNavigation.InsertOrUpdateParameterRealm";
        }

        /// <summary>
        /// Carries its single quotes because it is written straight after Do and Sub in generated
        /// code, and the same quoted text is the name matched when the existing subroutine is
        /// looked up in saved source.
        /// </summary>
        public const string MANUAL_MAPPING_SUBROUTINE = "'U_ManualMapping'";

        /// <summary>
        /// Names of the pattern element properties read while building resolvers. The Display
        /// description constant reads the property stored as
        /// "EntityManagerIntentResolverDescription", not one named after the constant.
        /// </summary>
        public static class PatternPropertyNames
        {
            public const string ExposeWorkWithAsIntentResolver = "ExposeWorkWithAsIntentResolver";
            public const string ExposeEntityManagerAsIntentResolver = "ExposeEntityManagerAsIntentResolver";
            public const string WorkWithIntentResolverDescription = "WorkWithIntentResolverDescription";
            public const string IncludeAsIntentResolverParameter = "IncludeAsIntentResolverParameter";
            public const string IncludeInIntentResolverDescription = "IncludeInIntentResolverDescription";
            public const string EntityManagerDisplayIntentResolverDescription = "EntityManagerIntentResolverDescription";
            public const string EntityManagerDeleteIntentResolverDescription = "EntityManagerDeleteIntentResolverDescription";
            public const string EntityManagerInsertIntentResolverDescription = "EntityManagerInsertIntentResolverDescription";
            public const string EntityManagerUpdateIntentResolverDescription = "EntityManagerUpdateIntentResolverDescription";
        }

        /// <summary>
        /// Qualified name of the generated load procedure and name of the folder that receives the
        /// per-attribute mapper procedures.
        /// </summary>
        public static class GeneratedObjects
        {
            public const string MetadataLoadProcedure = "LanviRa.IntegrationProcedures.LoadIntentBasedNavigationMetadata";
            public const string AttributeParameterRealmFolder = "DescriptionMappers";
        }

        /// <summary>
        /// Variables added to the load procedure whenever it is rewritten; the generated code
        /// refers to them through their Name, so a rename here renames both the declaration and
        /// every use.
        /// </summary>
        public static class MetadataProcedureVariables
        {
            public static readonly VariableDefinition Assistants = new VariableDefinition("Assistant", "Assistant, LanviRaChatBL") { IsCollection = true };
            public static readonly VariableDefinition Intent = new VariableDefinition("Intent", "Intent, LanviRaIntentBasedNavigation");
            public static readonly VariableDefinition IntentResolver = new VariableDefinition("IntentResolver", "IntentResolverSDT, LanviRaIntentBasedNavigation");
            public static readonly VariableDefinition Constant = new VariableDefinition("Constant", "IntentResolverSDT.Constant, LanviRaIntentBasedNavigation");
            public static readonly VariableDefinition Parameter = new VariableDefinition("Parameter", "IntentResolverSDT.Parameter, LanviRaIntentBasedNavigation");
            public static readonly VariableDefinition ParameterRealm = new VariableDefinition("ParameterRealm", "ParameterRealmSDT, LanviRaIntentBasedNavigation");
            public static readonly VariableDefinition KnownValue = new VariableDefinition("KnownValue", "ParameterRealmSDT.KnownValue, LanviRaIntentBasedNavigation");
        }

        /// <summary>
        /// Variables of each mapper procedure. IntentResolverName, ParameterName, ParameterValues,
        /// Success and Messages form its parm rule, in that order; ParameterValues, Success and
        /// Messages are also added to the load procedure for its compile-only calls.
        /// </summary>
        public static class DescriptionMapperVariables
        {
            public static readonly VariableDefinition IntentResolverName = new VariableDefinition("IntentResolverName", "Domain:ObjectName, GeneXus");
            public static readonly VariableDefinition ParameterName = new VariableDefinition("ParameterName", "Domain:K2BT_Name, LanviRa");
            public static readonly VariableDefinition ParameterValues = new VariableDefinition("ParameterValues", "IntentResolverParameters, LanviRaIntentBasedNavigation");
            public static readonly VariableDefinition Parameter = new VariableDefinition("Parameter", "IntentResolverParameters.Parameter, LanviRaIntentBasedNavigation");
            public static readonly VariableDefinition ParameterValue = new VariableDefinition("ParameterValue", "IntentResolverParameters.Parameter.Value, LanviRaIntentBasedNavigation");
            public static readonly VariableDefinition Success = new VariableDefinition("Success", eDBType.BOOLEAN);
            public static readonly VariableDefinition Messages = new VariableDefinition("Messages") { SdtType = "Messages, GeneXus.Common" };

            /// <summary>
            /// Builds a variable based on the attribute itself, so the generated FromString parses
            /// text into that attribute's type; for attribute CustomerId the variable is
            /// Value_CustomerId.
            /// </summary>
            internal static VariableDefinition GetAttributeValueVariable(Artech.Genexus.Common.Objects.Attribute att)
            {
                return new VariableDefinition($"Value_{att.Name}") { Attribute  = att};
            }
        }

        /// <summary>
        /// True only when both BL modules appear on the server named "Local".
        /// </summary>
        public static bool BLModulesAreAvailable()
        {
            return ModuleIsAvailable(BLModuleNames.Chat) && ModuleIsAvailable(BLModuleNames.IntentBasedNavigation);
        }

        private static bool ModuleIsAvailable(string moduleName)
        {

            // Only the server named exactly "Local" is checked; when it is absent the module
            // counts as unavailable.
            var localServer = BLServices.ModuleManager.ListServers().FirstOrDefault(s => s.Name == "Local");
            if (localServer == null) return false;
            return localServer.List().Any(m => m.Name == moduleName);
        }

        /// <summary>
        /// Delegates to the module manager, passing the design system family taken from the model's
        /// general settings.
        /// </summary>
        public static bool IsModuleInstalled(KBModel model)
        {
            return Jalnora.SELDAZO.Common.ModulesManager.IsModuleInstalled(model, "IntentBasedNavigation", SELDAZOGeneralSettings.Get(model).DesignSystemFamily);
        }

        /// <summary>
        /// Same lookup as IsModuleInstalled, but asks whether the installed module is current.
        /// </summary>
        public static bool IsVersionUpdated(KBModel model)
        {
            return Jalnora.SELDAZO.Common.ModulesManager.IsModuleUpToDate(model, "IntentBasedNavigation", SELDAZOGeneralSettings.Get(model).DesignSystemFamily);
        }


        /// <summary>
        /// Resources are refreshed before the import so the import sees current ones; the result is
        /// the import's success flag, with errors filled by ImportModule.
        /// </summary>
        public static bool UpdateVersion(KBModel model, out List<string> errors)
        {
            LanviRa.Utils.Integration.UpdateAllResources(model);
            // The design system family is read here through its property definition, not through
            // the settings field used by IsModuleInstalled.
            return Jalnora.SELDAZO.Common.ModulesManager.ImportModule(model, "IntentBasedNavigation", LanviRa.Utils.PropertiesDefinition.DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)), ObjectsImplementedByModule, out errors);
        }

        /// <summary>
        /// Adds the module datastore when missing, then runs UpdateVersion(model); it returns true
        /// whatever that call reports, so failures surface only as output errors.
        /// </summary>
        public static bool InstallModule(KBModel model)
        {
            // Install module datastore if not exists.
            DataStoresPart storage = model?.Environment?.TargetModel?.Parts?.Get<DataStoresPart>();
            // The null-conditional chain skips the datastore step when the model has no target
            // model or datastores part.
            if (storage != null && storage.DataStores.All(s => s.Category.Name != DatastoreNames.ModuleDatastore))
            {
                SELDAZOOutput.Message($"Adding datastore {DatastoreNames.ModuleDatastore}");
                // The new datastore takes the DBMS of the first existing datastore, so both point
                // at the same engine kind.
                var defaultDatastore = storage.DataStores.First();
                storage.AddDataStore(DatastoreNames.ModuleDatastore, defaultDatastore.Dbms);
            }
            UpdateVersion(model);
            return true;
        }

        /// <summary>
        /// Unlike ModuleIsAvailable, this searches modules on every server; First throws when no
        /// server lists the navigation module. The BL module is installed before the import, and
        /// each import error is written to the output.
        /// </summary>
        public static bool UpdateVersion(KBModel model)
        {
            
            var moduleInfo = BLServices.ModuleManager.ListServers().SelectMany(s => s.List()).First(m => m.Name == BLModuleNames.IntentBasedNavigation);
            BLServices.ModuleManager.Install(model, moduleInfo);
            SELDAZOOutput.StartSection(Messages.InstallingIntentBasedNavigationModule);
            if (!UpdateVersion(model, out List<string> errors))
            {
                foreach (string err in errors) SELDAZOOutput.Error(err);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Entry point for regeneration. The scoped cache wraps the whole run so repeated object
        /// loads share one size-limited cache that is released when generation ends; timing is
        /// recorded around the load procedure update.
        /// </summary>
        public static void UpdateGeneratedProcedures(Artech.Architecture.Common.Objects.KBModel model)
        {
            using (new ScopedModelObjectCache(CacheOptions.LimitSize(1009)))
            {
                // Create metadata load procedure
                var performance = new PerformanceHelper("Instance based navigation", "Load metadata");
                UpdateLoadMetadataProcedure(model);
                performance.End();
            }
        }

        /// <summary>
        /// Builds the full load procedure source, generates the mapper procedures along the way and
        /// returns the key attributes collected; the calling method here ignores that return value.
        /// </summary>
        private static List<Artech.Genexus.Common.Objects.Attribute> UpdateLoadMetadataProcedure(Artech.Architecture.Common.Objects.KBModel model)
        {
            // Add pattern instances
            var referencedAttributes = new List<Artech.Genexus.Common.Objects.Attribute>();
            var referencedDomains = new List<Artech.Genexus.Common.Objects.Domain>();
            // Calls and subroutine bodies go to separate builders so every Do line can be placed
            // before all Sub definitions in the final text.
            var invocations = new StringBuilder();
            var subroutines = new StringBuilder();

            // Only instances of the pattern identified by this constant are read, each opened for
            // access to its pattern part.
            foreach (var i in PatternInstance.GetInstances(model, PatternEngine.GetPatternDefinition(LanviRa.Utils.Constants.GarroTixGUID), PatternInstance.OpenOptions.Open))
            {
                SELDAZOOutput.Message($"Analyzing {i.QualifiedName}...");
                // Per-instance buffer: an instance with no exposed elements leaves it empty and
                // gets neither a Do line nor a subroutine.
                StringBuilder inv = new StringBuilder();

                // Picks workWith elements at any depth whose expose flag is true; elements without
                // the flag set are skipped.
                foreach (PatternInstanceElement ww in i.PatternPart.SelectElements("//workWith").Where(w => w.Attributes.GetPropertyValue<bool>(PatternPropertyNames.ExposeWorkWithAsIntentResolver)))
                {
                    AddWorkWithIntentResolver(ww, inv, referencedDomains, referencedAttributes);
                }

                foreach (PatternInstanceElement em in i.PatternPart.SelectElements("//entityManager").Where(w => w.Attributes.GetPropertyValue<bool>(PatternPropertyNames.ExposeEntityManagerAsIntentResolver)))
                {
                    // Each exposed entityManager element adds four resolvers to the same buffer.
                    AddEntityManagerIntentResolver(em, inv, referencedDomains, referencedAttributes);
                }

                // For instance Sales.Customer with one exposed element this emits "Do
                // 'Sales.Customer'" plus a matching Sub ... EndSub block holding the resolver
                // code.
                if (inv.Length != 0)
                {
                    invocations.AppendLine($"Do '{i.QualifiedName}'");
                    subroutines.AppendLine($"Sub '{i.QualifiedName}'");
                    subroutines.Append(inv.ToString());
                    subroutines.AppendLine("EndSub");
                }
                
            }
            SELDAZOOutput.Message("Instance analysis done.");

            // Realm subroutines are built only here, after every instance, because the domain and
            // attribute lists are complete only now.
            var parameterRealmInvocations = new StringBuilder();
            // Domains are handled before attributes, so their Do lines come first in the final
            // source.
            foreach (Domain d in referencedDomains)
            {
                SELDAZOOutput.Message($"Analyzing domain {d.QualifiedName}");
                AddDomainParameterRealmMetadata(d, parameterRealmInvocations, subroutines);
            }

            foreach (Artech.Genexus.Common.Objects.Attribute att in referencedAttributes)
            {
                SELDAZOOutput.Message("Analyzing attribute " + att.Name);
                AddAttributeParameterRealmMetadata(att, parameterRealmInvocations, subroutines);
            }
            SELDAZOOutput.Message("Parameter realm analysis done.");

            var performance = new PerformanceHelper("Instance based navigation", "Generate mappers");
                // Mapper procedures are generated and saved before the load procedure, which calls
                // them inside its compile-only subroutine.
                UpdateAttributeParameterRealmProcedures(model, referencedAttributes);
            performance.End();

            // Final order: realm calls, then instance calls, then all subroutines, so realms are
            // registered before the resolvers that name them.
            var source = new StringBuilder();
            source.Append(parameterRealmInvocations.ToString());
            source.Append(invocations.ToString());
            source.Append(subroutines.ToString());
            // No Do line invokes this subroutine; it only lists calls to the assistants, the two
            // standard resolvers and each mapper procedure, passing empty strings for the two
            // names.
            source.AppendLine("Sub 'CallsForCompilation'");
            source.AppendLine($"LanviRa.IntegrationProcedures.GetAssistants({MetadataProcedureVariables.Assistants.Name})");
            source.AppendLine($"LanviRa.IntentBasedNavigation.IntentResolverWorkWith.Call({MetadataProcedureVariables.Intent.Name})");
            source.AppendLine($"LanviRa.IntentBasedNavigation.IntentResolverEntityManager.Call({MetadataProcedureVariables.Intent.Name})");
            foreach (Artech.Genexus.Common.Objects.Attribute att in referencedAttributes)
            {
                source.AppendLine($"{GetDescriptionMapperForAttribute(att)}(\"\", \"\", {DescriptionMapperVariables.ParameterValues.Name}, {DescriptionMapperVariables.Success.Name}, {DescriptionMapperVariables.Messages.Name})");
            }
            source.AppendLine("EndSub");

            Artech.Genexus.Common.Objects.Procedure target = KBObjectUtils.Get<Artech.Genexus.Common.Objects.Procedure>(model, GeneratedObjects.MetadataLoadProcedure, null);

            // Format source
            string formattedSource = EventCodeIndenter.IndentEventCode(source.ToString());

            // Nothing is changed or saved when the stored text already equals the new one, so
            // repeated runs with the same model leave the procedure untouched.
            if (!IsSameProcedureText(target.ProcedurePart.Source, formattedSource))
            {
                // Marked as a main program each time the source is rewritten.
                target.SetPropertyValue("IsMain", true);
                target.ProcedurePart.Source = formattedSource;

                // Add intent resolver variable
                MetadataProcedureVariables.Assistants.AddTo(target);
                MetadataProcedureVariables.Intent.AddTo(target);
                MetadataProcedureVariables.IntentResolver.AddTo(target);
                MetadataProcedureVariables.Constant.AddTo(target);
                MetadataProcedureVariables.Parameter.AddTo(target);
                MetadataProcedureVariables.ParameterRealm.AddTo(target);
                MetadataProcedureVariables.KnownValue.AddTo(target);

                // Add description mapper variables
                DescriptionMapperVariables.ParameterValues.AddTo(target);
                DescriptionMapperVariables.Success.AddTo(target);
                DescriptionMapperVariables.Messages.AddTo(target);
                SELDAZOOutput.Message("Create metadata source generated.");
                // A save failure is written to the output and not rethrown, so the caller
                // continues and the mapper procedures already saved stay as they are.
                try
                {
                    target.Save();
                }
                catch (Exception e)
                {
                    SELDAZOOutput.Error(e);
                }
            }
            return referencedAttributes;
        }

        /// <summary>
        /// Carriage returns are removed from the generated text only, then compared by exact string
        /// equality; generated "a\r\nb" equals stored "a\nb", while stored text containing "\r"
        /// never matches.
        /// </summary>
        private static bool IsSameProcedureText(string savedSource, string generatedSource)
        {
            return savedSource == generatedSource.Replace("\r", "");
        }

        /// <summary>
        /// Writes one mapper procedure per collected key attribute. The generated code tries, for
        /// each extracted value, an exact case-insensitive description match, then a substring
        /// match, then a direct parse of the text, and finally runs the manual subroutine whose
        /// body is kept from the stored source.
        /// </summary>
        private static void UpdateAttributeParameterRealmProcedures(KBModel model, List<Artech.Genexus.Common.Objects.Attribute> referencedAttributes)
        {
            Folder targetFolder = KBObjectUtils.Get<Folder>(model, GeneratedObjects.AttributeParameterRealmFolder, null);

            // The folder is saved before the loop so it exists when procedures are assigned to it
            // as parent.
            targetFolder.Save();
            foreach (Artech.Genexus.Common.Objects.Attribute att in referencedAttributes)
            {
                // Looked up by the same name that the realm metadata and the compile-only call
                // use, built by GetDescriptionMapperForAttribute.
                Procedure target = KBObjectUtils.Get<Artech.Genexus.Common.Objects.Procedure>(model, GetDescriptionMapperForAttribute(att), null);

                SELDAZOOutput.Message("Processing attribute parameter realm " + att.Name);
                StringBuilder source = new StringBuilder();
                source.AppendLine($"/* This procedure is used by the intent based navigation assistant to map descriptions to values for the attribute {att.Name}. */");
                source.AppendLine($"/* Its contents are generated automatically, manual modifications outside the {MANUAL_MAPPING_SUBROUTINE} subtourine will be overwritten. */");
                source.AppendLine();
                source.AppendLine();
                source.AppendLine($"Log.Debug(!'Get values from descriptions for parameter: '+{DescriptionMapperVariables.ParameterName.Name}+!' started', !'{GetDescriptionMapperForAttribute(att)}')");
                // The parameter matching ParameterName is pulled from the collection of values so
                // the loop below works on that parameter's values only.
                source.AppendLine($"{DescriptionMapperVariables.Parameter.Name} = LanviRaIntentBasedNavigation.GetParameter({DescriptionMapperVariables.ParameterName.Name}, {DescriptionMapperVariables.ParameterValues.Name})");
                source.AppendLine($"Log.Debug(!'Extracted values are: '+{DescriptionMapperVariables.Parameter.Name}.ToJson(), !'{GetDescriptionMapperForAttribute(att)}')");
                source.AppendLine($"For {DescriptionMapperVariables.ParameterValue.Name} in {DescriptionMapperVariables.Parameter.Name}.Values");
                // Transactions are ordered by key size so those with the fewest key attributes
                // come first; with CustomerId as the sole key of Customer and part of a
                // two-attribute key elsewhere, only Customer is used.
                IEnumerable<Transaction> transactions = GetTransactionsReferencingAttributeAsPK(att).OrderBy(t => t.Structure.Root.PrimaryKey.Count).ToList();
                // With no transaction the size falls back to 0, no transaction matches, and the
                // loop body stays empty so values reach the manual subroutine unmapped.
                var firstTransactionPKSize = transactions.FirstOrDefault()?.Structure.Root.PrimaryKey.Count ?? 0;
                // OfType drops transactions whose root level has no description attribute, so such
                // transactions add no matching block.
                foreach (TransactionAttribute tAtt in transactions.Where(t => t.Structure.Root.PrimaryKey.Count == firstTransactionPKSize).Select(t => t.Structure.Root.DescriptionAttribute).OfType<TransactionAttribute>())
                {
                    // Mapped is cleared at the start of each block, so the emptiness checks below
                    // only see results from this block.
                    source.AppendLine($"{DescriptionMapperVariables.ParameterValue.Name}.Mapped = \"\"");
                    source.AppendLine("For Each");
                    // First pass: exact match of the description text ignoring case; Exit stops at
                    // the first matching row.
                    source.AppendLine($"Where {tAtt.Attribute.Name}.ToString().ToLower() = {DescriptionMapperVariables.ParameterValue.Name}.Extracted.ToLower()");
                    source.AppendLine($"{DescriptionMapperVariables.ParameterValue.Name}.Mapped = {att.Name}.ToString()");
                    source.AppendLine($"{DescriptionMapperVariables.ParameterValue.Name}.MappedDescription = {tAtt.Attribute.Name}.ToString()");
                    source.AppendLine("Exit");
                    source.AppendLine("EndFor");

                    // Second pass runs only when the exact match found nothing and accepts any
                    // description containing the extracted text.
                    source.AppendLine($"If {DescriptionMapperVariables.ParameterValue.Name}.Mapped.IsEmpty()");
                    source.AppendLine("For Each");
                    source.AppendLine($"Where {tAtt.Attribute.Name}.ToString().ToLower() like '%' + {DescriptionMapperVariables.ParameterValue.Name}.Extracted.ToLower() + '%'");
                    source.AppendLine($"{DescriptionMapperVariables.ParameterValue.Name}.Mapped = {att.Name}.ToString()");
                    source.AppendLine($"{DescriptionMapperVariables.ParameterValue.Name}.MappedDescription = {tAtt.Attribute.Name}.ToString()");
                    source.AppendLine("Exit");
                    source.AppendLine("EndFor");
                    source.AppendLine("EndIf");

                    // Last resort: the extracted text is parsed as the attribute's own value, and
                    // that value also serves as the description; extracted "42" yields Mapped
                    // "42".
                    source.AppendLine($"If {DescriptionMapperVariables.ParameterValue.Name}.Mapped.IsEmpty()");
                    source.AppendLine($"{DescriptionMapperVariables.GetAttributeValueVariable(att).Name}.FromString({DescriptionMapperVariables.ParameterValue.Name}.Extracted)");
                    source.AppendLine($"{DescriptionMapperVariables.ParameterValue.Name}.Mapped = {DescriptionMapperVariables.GetAttributeValueVariable(att).Name}.ToString()");
                    source.AppendLine($"{DescriptionMapperVariables.ParameterValue.Name}.MappedDescription = {DescriptionMapperVariables.ParameterValue.Name}.Mapped");
                    source.AppendLine("EndIf");
                }
                source.AppendLine("EndFor");
                source.AppendLine();

                // Add manual mapping section
                source.AppendLine($"Do {MANUAL_MAPPING_SUBROUTINE}");
                source.AppendLine();
                source.AppendLine($"Log.Debug(!'Mapped values are: '+{DescriptionMapperVariables.Parameter.Name}.ToJson(), !'{GetDescriptionMapperForAttribute(att)}')");
                source.AppendLine();
                source.AppendLine();

                source.AppendLine($"Sub {MANUAL_MAPPING_SUBROUTINE}");
                // The stored source is parsed to find the existing manual subroutine by its quoted
                // name, so edits inside it survive regeneration.
                MethodCode sourceCode = CodeFragment.GetParsedEventLines(target.ProcedurePart.Source).OfType<MethodCode>().FirstOrDefault(m => m.Name == MANUAL_MAPPING_SUBROUTINE);
                // A new procedure, or one whose subroutine is gone, gets a placeholder comment as
                // the body.
                source.Append(sourceCode?.Source ?? "// You can change the contents of this subroutine to implement complex mappings");
                source.AppendLine();
                source.AppendLine("EndSub");

                string formattedSource = EventCodeIndenter.IndentEventCode(source.ToString());

                // Parent, rules, variables and source are set only when the text changed, matching
                // the load procedure's rule of no save without a difference.
                if (!IsSameProcedureText(target.ProcedurePart.Source, formattedSource))
                {
                    target.Parent = targetFolder;
                    // This parameter order must match the argument order of the compile-only call
                    // built in UpdateLoadMetadataProcedure.
                    target.Rules.Source = $"parm({DescriptionMapperVariables.IntentResolverName.Name}, {DescriptionMapperVariables.ParameterName.Name}, {DescriptionMapperVariables.ParameterValues.Name}, {DescriptionMapperVariables.Success.Name}, {DescriptionMapperVariables.Messages.Name});";

                    DescriptionMapperVariables.IntentResolverName.AddTo(target);
                    DescriptionMapperVariables.ParameterName.AddTo(target);
                    DescriptionMapperVariables.ParameterValues.AddTo(target);
                    DescriptionMapperVariables.Parameter.AddTo(target);
                    DescriptionMapperVariables.ParameterValue.AddTo(target);
                    DescriptionMapperVariables.Success.AddTo(target);
                    DescriptionMapperVariables.Messages.AddTo(target);
                    // The typed value variable is needed by the parse fallback.
                    DescriptionMapperVariables.GetAttributeValueVariable(att).AddTo(target);

                    target.ProcedurePart.Source = formattedSource;

                    try
                    {
                        target.Save();
                    }
                    catch (Exception e)
                    {
                        SELDAZOOutput.Error(e);
                    }
                }
            }
        }



        /// <summary>
        /// For attribute CustomerId this emits Do 'ParameterRealm:att:CustomerId', and a subroutine
        /// that registers realm "att:CustomerId" with mapper "CustomerId_DescriptionMapper", so
        /// runtime values of this realm are resolved through that procedure.
        /// </summary>
        private static void AddAttributeParameterRealmMetadata(Artech.Genexus.Common.Objects.Attribute att, StringBuilder parameterRealmInvokations, StringBuilder subroutines)
        {
            string parameterRealmName = "ParameterRealm:att:" + att.Name;
            parameterRealmInvokations.AppendLine($"Do '{parameterRealmName}'");
            subroutines.AppendLine("Sub '" + parameterRealmName + "'");
            subroutines.AppendLine($"{MetadataProcedureVariables.ParameterRealm.Name} = new()");
            subroutines.AppendLine($"{MetadataProcedureVariables.ParameterRealm.Name}.Name = !\"{GetParameterRealmNameForAttribute(att)}\"");
            subroutines.AppendLine($"{MetadataProcedureVariables.ParameterRealm.Name}.DescriptionMapper = !\"{GetDescriptionMapperForAttribute(att)}\"");
            subroutines.AppendLine($"{MetadataProcedureVariables.ParameterRealm.Name}.FeedbackMsgUsage = ParameterRealmUsageInFeedbackMessage.MappedDescription");
            subroutines.AppendLine($"LanviRaIntentBasedNavigation.InsertOrUpdateParameterRealm({MetadataProcedureVariables.ParameterRealm.Name})");
            subroutines.AppendLine("EndSub");
        }

        /// <summary>
        /// Single source for the mapper name, used for the procedure lookup, the realm metadata,
        /// the compile-only call and the log text, so they cannot drift apart.
        /// </summary>
        private static string GetDescriptionMapperForAttribute(Artech.Genexus.Common.Objects.Attribute att)
        {
            return $"{att.Name}_DescriptionMapper";
        }

        /// <summary>
        /// Domain realms get no mapper; instead every enumerated value is registered as a known
        /// value with its description, and instructions are added only when the domain's
        /// description property holds non-blank text.
        /// </summary>
        private static void AddDomainParameterRealmMetadata(Domain d, StringBuilder parameterRealmInvokations, StringBuilder subroutines)
        {
            // The subroutine name differs from the realm name: subroutine "ParameterRealm:dom:X"
            // registers realm "dom:X".
            string parameterRealmName = $"ParameterRealm:dom:{d.QualifiedName}";
            parameterRealmInvokations.AppendLine($"Do '{parameterRealmName}'");
            subroutines.AppendLine("Sub '" + parameterRealmName + "'");
            subroutines.AppendLine($"{MetadataProcedureVariables.ParameterRealm.Name} = new()");
            subroutines.AppendLine($"{MetadataProcedureVariables.ParameterRealm.Name}.Name = !\"{GetParameterRealmNameForDomain(d)}\"");
            string description = PropertyDefinitions.IntentbasedNavigation.DomainDescriptionForLLMProperty.Instance.GetValue(d);
            if (!string.IsNullOrWhiteSpace(description))
            {
                // Free text goes through DelimitText before being placed in the generated code.
                subroutines.AppendLine($"{MetadataProcedureVariables.ParameterRealm.Name}.Instructions = !{Strings.DelimitText(description)}");
            }
            subroutines.AppendLine($"{MetadataProcedureVariables.ParameterRealm.Name}.DescriptionMapper = !\"\"");
            subroutines.AppendLine($"{MetadataProcedureVariables.ParameterRealm.Name}.FeedbackMsgUsage = ParameterRealmUsageInFeedbackMessage.MappedDescription");
            // Each entry of the domain's defined values adds one KnownValue; the value is quoted
            // directly while the description is passed through DelimitText.
            foreach (Artech.Genexus.Common.CustomTypes.EnumValue element in d.GetPropertyValue<Artech.Genexus.Common.CustomTypes.EnumValues>("IDEnumDefinedValues").Values)
            {
                subroutines.AppendLine($"{MetadataProcedureVariables.KnownValue.Name} = new()");
                subroutines.AppendLine($"{MetadataProcedureVariables.KnownValue.Name}.Value = !\"{element.Value}\"");
                subroutines.AppendLine($"{MetadataProcedureVariables.KnownValue.Name}.Description = !{Strings.DelimitText(element.Description)}");
                subroutines.AppendLine($"{MetadataProcedureVariables.ParameterRealm.Name}.KnownValues.Add({MetadataProcedureVariables.KnownValue.Name})");
            }
            subroutines.AppendLine($"LanviRaIntentBasedNavigation.InsertOrUpdateParameterRealm({MetadataProcedureVariables.ParameterRealm.Name})");
            subroutines.AppendLine("EndSub");
        }

        /// <summary>
        /// Appends one WorkWith resolver: header fields, a description assembled from columns,
        /// filters and actions, a Grid constant, then parameters followed by filters as ordered
        /// parameters, ending with one insert-or-update call.
        /// </summary>
        private static void AddWorkWithIntentResolver(PatternInstanceElement ww, StringBuilder sb, List<Artech.Genexus.Common.Objects.Domain> referencedDomains, List<Artech.Genexus.Common.Objects.Attribute> referencedAttributes)
        {
            // The name is qualified with the module of the instance's parent object.
            string objectName = new QualifiedName(ww.Instance.Parent.Module, ww.Attributes.GetPropertyValue<string>("name")).ToString();
            // Columns flagged for the description, joined with ", "; they appear only in the
            // description text, never as parameters.
            string parameters = string.Join(", ", ww.SelectElements(".//attributes/attribute").Where(att => att.Attributes.GetPropertyValue<bool>(PatternPropertyNames.IncludeInIntentResolverDescription)).Select(att => att.Attributes.GetPropertyValue<string>("CalculatedDescription")));
            // Uses the same flag as the filter loop further down, so filters listed in the
            // description are exactly the ones added as parameters.
            string filters = string.Join(", ", ww.SelectElements(".//filterAttribute").Where(att => att.Attributes.GetPropertyValue<bool>(PatternPropertyNames.IncludeAsIntentResolverParameter)).Select(att => att.Attributes.GetPropertyValue<string>("CalculatedDescription")));
            PatternInstanceElement modes = ww.SelectSingleElement("./modes");
            // Actions with an image are described by their tooltip, text actions by their caption.
            string actions = string.Join(", ", ww.SelectElements(".//action").Select(att => {if (att.Attributes.GetPropertyValue<object>("image") == null) return att.Attributes.GetPropertyValue<string>("caption"); else return att.Attributes.GetPropertyValue<string>("tooltip");}));
            // The transaction comes from the parent element's "transaction" property, not from the
            // instance parent as for entity managers.
            Artech.Genexus.Common.Objects.Transaction trn = ww.Parent.Attributes.GetPropertyValue<Artech.Genexus.Common.Objects.Transaction>("transaction");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Name = !\"{objectName}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Program = !\"{StandardIntentResolvers.WorkWith}\"");
            sb.AppendLine($"{ MetadataProcedureVariables.IntentResolver.Name }.Title = \"{ww.Attributes.GetPropertyValue<string>("description")}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.EntityName = !\"{PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(trn)}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.TransactionName = !\"{trn.Name}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.StandardActivityType = SELDAZOStandardActivityType.List");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.ActivityName = !\"\"");
            // The property value is written without quotes, so it is read as an expression in
            // generated code, unlike Name and Program, which are written as literals.
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Description = {ww.Attributes.GetPropertyValue<string>(PatternPropertyNames.WorkWithIntentResolverDescription)}");
            // Export and Report modes each append a sentence; the Columns line below is appended
            // even when no column is flagged.
            if (modes.Attributes.GetPropertyValue<bool>("Export")) sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Description += newline() + \"The list can be exported as an Excel file.\"");
            if (modes.Attributes.GetPropertyValue<bool>("Report")) sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Description += newline() + \"The list can be exported as a PDF file.\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Description += newline() + format(\"Columns: %1\", \"{parameters}\")");
            // Filters and Actions lines are added only when their lists are non-empty.
            if (!string.IsNullOrEmpty(filters)) sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Description += newline() + format(\"Filters: %1\", \"{filters}\")");
            if (!string.IsNullOrEmpty(actions)) sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Description += newline() + format(\"Actions: %1\", \"{actions}\")");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Description.Trim()");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.ObjectName = !\"{objectName}\"");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Name = LanviRaIntentBasedNavigation.ConstantNames.GridName");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Value = !\"Grid\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Constants.Add({ MetadataProcedureVariables.Constant.Name})");

            // Add parameters
            int parameterIndex = 0;
            foreach (PatternInstanceElement param in ww.SelectElements(".//parameter"))
            {
                string paramName = param.Attributes.GetPropertyValue<string>("name");
                KBObject basedOn = param.Attributes.GetPropertyValue<KBObject>("basedOn");
                string parameterType = "LanviRaIntentBasedNavigation.ParameterTypes.ObjectParameter";
                string parameterDataType;
                string parameterRealm;
                // Fills realm name and data type and may add the based-on domain or key attribute
                // to the shared lists.
                InferParameterRealmFromBasedOn(basedOn, referencedDomains, referencedAttributes, out parameterRealm, out parameterDataType);

                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name} = new()");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Name = !\"{paramName}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Description = !\"{basedOn.Description}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Type = {parameterType}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.DataType = !\"{parameterDataType}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.IsCollection = False");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Order = {parameterIndex}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.ParameterRealmName = !\"{parameterRealm}\"");
                sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Parameters.Add({MetadataProcedureVariables.Parameter.Name})");
                parameterIndex++;
            }

            foreach (PatternInstanceElement filter in ww.SelectElements(".//filterAttribute").Where(f => f.Attributes.GetPropertyValue<bool>(PatternPropertyNames.IncludeAsIntentResolverParameter)))
            {
                string filterName = filter.Attributes.GetPropertyValue<string>("name");
                string filterDescription = filter.Attributes.GetPropertyValue<string>("CalculatedDescription");
                KBObject basedOn = filter.Attributes.GetPropertyValue<KBObject>("basedOn");
                string filterType = filter.Attributes.GetPropertyValue<string>("filterType");
                // A filter is a collection when flagged so or when its type is "Multiple".
                bool filterIsCollection = filter.Attributes.GetPropertyValue<bool>("IsCollection") || filterType == "Multiple";
                // Date and numeric range filters become RangeFilter; any other filter type becomes
                // a plain Filter.
                string parameterType = (filterType == "DateRange" || filterType == "NumericRange") ? "LanviRaIntentBasedNavigation.ParameterTypes.RangeFilter" : "LanviRaIntentBasedNavigation.ParameterTypes.Filter";

                string parameterDataType;
                string parameterRealm;
                InferParameterRealmFromBasedOn(basedOn, referencedDomains, referencedAttributes, out parameterRealm, out parameterDataType);

                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name} = new()");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Name = !\"{filterName}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Description = !\"{filterDescription}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Type = {parameterType}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.DataType = !\"{parameterDataType}\"");
                // C# writes the bool as "True" or "False", the same spelling as the literal False
                // used for parameters.
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.IsCollection = {filterIsCollection}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Order = {parameterIndex}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.ParameterRealmName = !\"{parameterRealm}\"");
                sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Parameters.Add({MetadataProcedureVariables.Parameter.Name})");
                parameterIndex++;
            }

            sb.AppendLine($"LanviRaIntentBasedNavigation.InsertOrUpdateIntentResolver({MetadataProcedureVariables.IntentResolver.Name})");
        }

        /// <summary>
        /// The transaction is the instance parent taken with as; the four resolvers share
        /// objectName and are told apart by the Display, Delete, Update and Insert suffixes.
        /// </summary>
        private static void AddEntityManagerIntentResolver(PatternInstanceElement em, StringBuilder sb, List<Artech.Genexus.Common.Objects.Domain> referencedDomains, List<Artech.Genexus.Common.Objects.Attribute> referencedAttributes)
        {
            string objectName = new QualifiedName(em.Instance.Parent.Module, em.Attributes.GetPropertyValue<string>("name")).ToString();
            Artech.Genexus.Common.Objects.Transaction trn = em.Instance.Parent as Artech.Genexus.Common.Objects.Transaction;

            AppendDisplayIntentResolver(em, sb, referencedDomains, referencedAttributes, objectName, trn);
            AppendDeleteIntentResolver(em, sb, referencedDomains, referencedAttributes, objectName, trn);
            AppendUpdateIntentResolver(em, sb, referencedDomains, referencedAttributes, objectName, trn);
            AppendInsertIntentResolver(em, sb, referencedDomains, referencedAttributes, objectName, trn);
        }

        /// <summary>
        /// Display resolver: transaction name and mode constants, then each root-level key
        /// attribute as an object parameter ordered by its position in the key.
        /// </summary>
        private static void AppendDisplayIntentResolver(PatternInstanceElement em, StringBuilder sb, List<Artech.Genexus.Common.Objects.Domain> referencedDomains, List<Artech.Genexus.Common.Objects.Attribute> referencedAttributes, string objectName, Artech.Genexus.Common.Objects.Transaction trn)
        {
            int parameterIndex = 0;

            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Name = !\"{objectName}Display\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Program = !\"{StandardIntentResolvers.EntityManager}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Title = \"{em.Attributes.GetPropertyValue<string>("description")}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.EntityName = !\"{PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(trn)}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.TransactionName = !\"{trn.Name}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.StandardActivityType = SELDAZOStandardActivityType.Display");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.ActivityName = !\"\"");
            sb.AppendLine($"{ MetadataProcedureVariables.IntentResolver.Name }.Description = {em.Attributes.GetPropertyValue<string>(PatternPropertyNames.EntityManagerDisplayIntentResolverDescription)}");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.ObjectName = !\"{objectName}\"");

            // Add transaction constant
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name} = new()");
            // The constant holds the transaction's qualified name, while the TransactionName field
            // holds its plain name.
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Name = LanviRaIntentBasedNavigation.ConstantNames.TransactionName");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Value = !\"{trn.QualifiedName}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Constants.Add({ MetadataProcedureVariables.Constant.Name})");

            // Add transaction view mode constant
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Name = LanviRaIntentBasedNavigation.ConstantNames.TrnMode");
            // Written unquoted, so the value is the enumeration member in generated code.
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Value = SELDAZOTrnMode.Display");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Constants.Add({ MetadataProcedureVariables.Constant.Name})");

            // Add parameters
            foreach (Artech.Genexus.Common.Parts.TransactionAttribute param in trn.Structure.Root.PrimaryKey)
            {
                string paramName = param.Name ?? "";
                KBObject basedOn = param.Attribute;
                string parameterType = "LanviRaIntentBasedNavigation.ParameterTypes.ObjectParameter";
                string parameterDataType;
                string parameterRealm;
                InferParameterRealmFromBasedOn(basedOn, referencedDomains, referencedAttributes, out parameterRealm, out parameterDataType);

                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name} = new()");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Name = !\"{paramName}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Description = !\"{basedOn.Description}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Type = {parameterType}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.DataType = !\"{parameterDataType}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.IsCollection = False");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Order = {parameterIndex}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.ParameterRealmName = !\"{parameterRealm}\"");
                sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Parameters.Add({MetadataProcedureVariables.Parameter.Name})");
                parameterIndex++;
            }

            sb.AppendLine($"LanviRaIntentBasedNavigation.InsertOrUpdateIntentResolver({MetadataProcedureVariables.IntentResolver.Name})");
        }

        /// <summary>
        /// Same layout as the Display resolver, with Delete mode, the Delete description property
        /// and the same key parameters.
        /// </summary>
        private static void AppendDeleteIntentResolver(PatternInstanceElement em, StringBuilder sb, List<Artech.Genexus.Common.Objects.Domain> referencedDomains, List<Artech.Genexus.Common.Objects.Attribute> referencedAttributes, string objectName, Artech.Genexus.Common.Objects.Transaction trn)
        {
            int parameterIndex = 0;

            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Name = !\"{objectName}Delete\"");
            sb.AppendLine($"{ MetadataProcedureVariables.IntentResolver.Name }.Title = \"{em.Attributes.GetPropertyValue<string>("description")}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.EntityName = !\"{PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(trn)}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.TransactionName = !\"{trn.Name}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.StandardActivityType = SELDAZOStandardActivityType.Delete");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.ActivityName = !\"\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Program = !\"{StandardIntentResolvers.EntityManager}\"");
            sb.AppendLine($"{ MetadataProcedureVariables.IntentResolver.Name }.Description = {em.Attributes.GetPropertyValue<string>(PatternPropertyNames.EntityManagerDeleteIntentResolverDescription)}");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.ObjectName = !\"{objectName}\"");

            // Add transaction constant
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Name = LanviRaIntentBasedNavigation.ConstantNames.TransactionName");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Value = !\"{trn.QualifiedName}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Constants.Add({ MetadataProcedureVariables.Constant.Name})");

            // Add transaction view mode constant
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Name = LanviRaIntentBasedNavigation.ConstantNames.TrnMode");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Value = SELDAZOTrnMode.Delete");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Constants.Add({ MetadataProcedureVariables.Constant.Name})");

            // Add parameters
            foreach (Artech.Genexus.Common.Parts.TransactionAttribute param in trn.Structure.Root.PrimaryKey)
            {
                string paramName = param.Name ?? "";
                KBObject basedOn = param.Attribute;
                string parameterType = "LanviRaIntentBasedNavigation.ParameterTypes.ObjectParameter";
                string parameterDataType;
                string parameterRealm;
                InferParameterRealmFromBasedOn(basedOn, referencedDomains, referencedAttributes, out parameterRealm, out parameterDataType);

                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name} = new()");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Name = !\"{paramName}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Description = !\"{basedOn.Description}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Type = {parameterType}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.DataType = !\"{parameterDataType}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.IsCollection = False");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Order = {parameterIndex}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.ParameterRealmName = !\"{parameterRealm}\"");
                sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Parameters.Add({MetadataProcedureVariables.Parameter.Name})");
                parameterIndex++;
            }

            sb.AppendLine($"LanviRaIntentBasedNavigation.InsertOrUpdateIntentResolver({MetadataProcedureVariables.IntentResolver.Name})");
        }

        /// <summary>
        /// Same layout as the Display resolver, with Update mode, the Update description property
        /// and the same key parameters.
        /// </summary>
        private static void AppendUpdateIntentResolver(PatternInstanceElement em, StringBuilder sb, List<Artech.Genexus.Common.Objects.Domain> referencedDomains, List<Artech.Genexus.Common.Objects.Attribute> referencedAttributes, string objectName, Artech.Genexus.Common.Objects.Transaction trn)
        {
            int parameterIndex = 0;

            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Name = !\"{objectName}Update\"");
            sb.AppendLine($"{  MetadataProcedureVariables.IntentResolver.Name }.Title = \"{em.Attributes.GetPropertyValue<string>("description")}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.EntityName = !\"{PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(trn)}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.TransactionName = !\"{trn.Name}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.StandardActivityType = SELDAZOStandardActivityType.Update");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.ActivityName = !\"\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Program = !\"{StandardIntentResolvers.EntityManager}\"");
            sb.AppendLine($"{ MetadataProcedureVariables.IntentResolver.Name }.Description = { em.Attributes.GetPropertyValue<string>(PatternPropertyNames.EntityManagerUpdateIntentResolverDescription) }");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.ObjectName = !\"{objectName}\"");

            // Add transaction constant
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Name = LanviRaIntentBasedNavigation.ConstantNames.TransactionName");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Value = !\"{trn.QualifiedName}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Constants.Add({ MetadataProcedureVariables.Constant.Name})");

            // Add transaction view mode constant
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Name = LanviRaIntentBasedNavigation.ConstantNames.TrnMode");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Value = SELDAZOTrnMode.Update");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Constants.Add({ MetadataProcedureVariables.Constant.Name})");

            // Add parameters
            foreach (Artech.Genexus.Common.Parts.TransactionAttribute param in trn.Structure.Root.PrimaryKey)
            {
                string paramName = param.Name ?? "";
                KBObject basedOn = param.Attribute;
                string parameterType = "LanviRaIntentBasedNavigation.ParameterTypes.ObjectParameter";
                string parameterDataType;
                string parameterRealm;
                InferParameterRealmFromBasedOn(basedOn, referencedDomains, referencedAttributes, out parameterRealm, out parameterDataType);

                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name} = new()");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Name = !\"{paramName}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Description = !\"{basedOn.Description}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Type = {parameterType}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.DataType = !\"{parameterDataType}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.IsCollection = False");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Order = {parameterIndex}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.ParameterRealmName = !\"{parameterRealm}\"");
                sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Parameters.Add({MetadataProcedureVariables.Parameter.Name})");
                parameterIndex++;
            }

            sb.AppendLine($"LanviRaIntentBasedNavigation.InsertOrUpdateIntentResolver({MetadataProcedureVariables.IntentResolver.Name})");
        }

        /// <summary>
        /// Like the other entity manager resolvers, with Insert mode; after the key parameters it
        /// adds each root-level attribute that has a contextual default as an AttributeDefault
        /// parameter.
        /// </summary>
        private static void AppendInsertIntentResolver(PatternInstanceElement em, StringBuilder sb, List<Artech.Genexus.Common.Objects.Domain> referencedDomains, List<Artech.Genexus.Common.Objects.Attribute> referencedAttributes, string objectName, Artech.Genexus.Common.Objects.Transaction trn)
        {
            int parameterIndex = 0;

            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Name = !\"{objectName}Insert\"");
            sb.AppendLine($"{ MetadataProcedureVariables.IntentResolver.Name }.Title = \"{em.Attributes.GetPropertyValue<string>("description")}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.EntityName = !\"{PropertyDefinitions.EntitySecurityNameTrnProperty.Instance.GetValue(trn)}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.TransactionName = !\"{trn.Name}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.StandardActivityType = SELDAZOStandardActivityType.Insert");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.ActivityName = !\"\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Program = !\"{StandardIntentResolvers.EntityManager}\"");
            sb.AppendLine($"{ MetadataProcedureVariables.IntentResolver.Name }.Description = { em.Attributes.GetPropertyValue<string>(PatternPropertyNames.EntityManagerInsertIntentResolverDescription) }");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.ObjectName = !\"{objectName}\"");

            // Add transaction constant
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Name = LanviRaIntentBasedNavigation.ConstantNames.TransactionName");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Value = !\"{trn.QualifiedName}\"");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Constants.Add({ MetadataProcedureVariables.Constant.Name})");

            // Add transaction view mode constant
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name} = new()");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Name = LanviRaIntentBasedNavigation.ConstantNames.TrnMode");
            sb.AppendLine($"{MetadataProcedureVariables.Constant.Name}.Value = SELDAZOTrnMode.Insert");
            sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Constants.Add({ MetadataProcedureVariables.Constant.Name})");

            // Add parameters
            foreach (Artech.Genexus.Common.Parts.TransactionAttribute param in trn.Structure.Root.PrimaryKey)
            {
                string paramName = param.Name ?? "";
                KBObject basedOn = param.Attribute;
                string parameterType = "LanviRaIntentBasedNavigation.ParameterTypes.ObjectParameter";
                string parameterDataType;
                string parameterRealm;
                InferParameterRealmFromBasedOn(basedOn, referencedDomains, referencedAttributes, out parameterRealm, out parameterDataType);

                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name} = new()");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Name = !\"{paramName}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Description = !\"{basedOn.Description}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Type = {parameterType}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.DataType = !\"{parameterDataType}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.IsCollection = False");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Order = {parameterIndex}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.ParameterRealmName = !\"{parameterRealm}\"");
                sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Parameters.Add({MetadataProcedureVariables.Parameter.Name})");
                parameterIndex++;
            }

            // The counter continues from the key loop, so with a two-attribute key the first
            // defaulted attribute gets order 2.
            foreach (Artech.Genexus.Common.Parts.TransactionAttribute param in trn.Structure.Root.Attributes.Where(tAtt => ContextualDefault.HasContextualDefault(tAtt)))
            {
                string paramName = param.Name ?? "";
                KBObject basedOn = param.Attribute;
                string parameterType = "LanviRaIntentBasedNavigation.ParameterTypes.AttributeDefault";
                string parameterDataType;
                string parameterRealm;
                InferParameterRealmFromBasedOn(basedOn, referencedDomains, referencedAttributes, out parameterRealm, out parameterDataType);

                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name} = new()");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Name = !\"{paramName}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Description = !\"{basedOn.Description}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Type = {parameterType}");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.DataType = !\"{parameterDataType}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.IsCollection = False");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.ParameterRealmName = !\"{parameterRealm}\"");
                sb.AppendLine($"{MetadataProcedureVariables.Parameter.Name}.Order = {parameterIndex}");
                sb.AppendLine($"{MetadataProcedureVariables.IntentResolver.Name}.Parameters.Add({MetadataProcedureVariables.Parameter.Name})");
                parameterIndex++;
            }
            sb.AppendLine($"LanviRaIntentBasedNavigation.InsertOrUpdateIntentResolver({MetadataProcedureVariables.IntentResolver.Name})");
        }

        /// <summary>
        /// Returns an empty realm name unless the object is an enumerated domain or an attribute
        /// whose root is in some transaction's key; in those cases it also records the domain or
        /// root attribute once in the matching list. Data type is always set on the domain and
        /// attribute paths.
        /// </summary>
        private static void InferParameterRealmFromBasedOn(KBObject basedOn, List<Domain> referencedDomains,
            List<Artech.Genexus.Common.Objects.Attribute> referencedAttributes, out string parameterRealmName, out string dataType)
        {
            parameterRealmName = string.Empty;

            // A domain always yields its data type, but only enumerated domains yield a realm.
            if (basedOn is Domain dom)
            {
                dataType = GetDataTypeDescriptionString(dom.Type);
                if (dom.IsEnumerated)
                {
                    parameterRealmName = GetParameterRealmNameForDomain(dom);
                    if (!referencedDomains.Contains(dom))
                    {
                        referencedDomains.Add(dom);
                    }
                }
            }
            else if (basedOn is Artech.Genexus.Common.Objects.Attribute baseType)
            {
                // An attribute on an enumerated domain is treated as that domain: the domain is
                // recorded, not the attribute.
                if (baseType.DomainBasedOn?.IsEnumerated == true)
                {
                    InferParameterRealmFromBasedOn(baseType.DomainBasedOn, referencedDomains, referencedAttributes, out parameterRealmName, out dataType);
                    return;
                }

                // The supertype chain is followed to its root, so subtypes share one realm and
                // mapper; a subtype of CustomerId yields realm "att:CustomerId".
                var actualBaseType = baseType;
                while (actualBaseType.SuperType != null)
                {
                    // Reach the root attribute.
                    actualBaseType = actualBaseType.SuperType;
                }
                dataType = GetDataTypeDescriptionString(actualBaseType.Type);

                // A realm is only assigned when the root attribute is part of a key of at least
                // one transaction.
                if (GetTransactionsReferencingAttributeAsPK(actualBaseType).Any()) 
                {
                    parameterRealmName = GetParameterRealmNameForAttribute(actualBaseType);
                    if (!referencedAttributes.Contains(actualBaseType))
                    {
                        referencedAttributes.Add(actualBaseType);
                    }
                }
            }
            else
            {
                // Any object that is neither domain nor attribute stops generation with this
                // exception.
                throw new Exception("Based on must be attribute or domain, found " + basedOn.Name);
            }
        }

        /// <summary>
        /// Resolves each reference coming from a transaction, drops those that fail to load, and
        /// keeps transactions whose root-level key holds an attribute with the same Key.
        /// </summary>
        private static IEnumerable<Transaction> GetTransactionsReferencingAttributeAsPK(Artech.Genexus.Common.Objects.Attribute baseType)
        {
            return baseType.GetReferencesTo().Where(r => r.From.Type == Artech.Genexus.Common.ObjClass.Transaction).Select(r => new Artech.Architecture.Common.Objects.KBObjectReference(r.From).GetKBObject(baseType.Model) as Artech.Genexus.Common.Objects.Transaction).OfType<Artech.Genexus.Common.Objects.Transaction>().Where(trn => trn.Structure.Root.PrimaryKey.Any(tAtt => tAtt.Attribute.Key == baseType.Key));
        }

        /// <summary>
        /// INTEGER, NUMERIC and DATETIME keep their own names; every other type, BOOLEAN included,
        /// is reported as CHARACTER.
        /// </summary>
        private static string GetDataTypeDescriptionString(eDBType type)
        {
            
            switch (type)
            {
                case eDBType.INTEGER:
                case eDBType.NUMERIC:
                case eDBType.DATETIME:
                    return type.ToString();
                default:
                    return eDBType.CHARACTER.ToString();
            }
        }

        /// <summary>
        /// Uses the qualified name, so domains with the same name in different modules get
        /// different realms.
        /// </summary>
        private static string GetParameterRealmNameForDomain(Domain dom)
        {
            return $"dom:{dom.QualifiedName}";
        }

        /// <summary>
        /// Uses the plain attribute name, matching the "ParameterRealm:att:" subroutine and mapper
        /// names built from the same name.
        /// </summary>
        private static string GetParameterRealmNameForAttribute(Artech.Genexus.Common.Objects.Attribute baseType)
        {
            return $"att:{baseType.Name}";
        }
    }
}
