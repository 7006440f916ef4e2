using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common.Item;
using LanviRa.Utils;
using Artech.Packages.Patterns.Definition;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Variables = Artech.Genexus.Common.Helpers.Variables;

namespace GarmeLin.SELDAZO.Common
{
    /// <summary>
    /// Static helpers shared by the pattern generators: property merging, pattern resource
    /// versioning in a model, variable definitions and name checks.
    /// </summary>
    public static class Helper
    {
        #region Helpers
        /// <summary>
        /// Merges the property.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="standardValue">The standard value.</param>
        /// <returns></returns>
        public static string MergeProperty(string value, string standardValue)
        {
            // An empty string counts as unset, so "" falls back to the standard value just like
            // null.
            return String.IsNullOrEmpty(value) ? standardValue : value;
        }

        /// <summary>
        /// Merges the property for reference types.
        /// </summary>
        /// <typeparam name="TProp"></typeparam>
        /// <param name="value">The value.</param>
        /// <param name="standardValue">The standard value.</param>
        /// <returns></returns>
        public static TProp MergeProperty<TProp>(TProp value, TProp standardValue)
            where TProp : class
        {
            // Only null falls back; an empty collection or empty string passed as TProp is kept as
            // given.
            return (value != null) ? value : standardValue;
        }

        /// <summary>
        /// Indicate if the patterns resources need to be updated.
        /// </summary>
        /// <param name="kBModel">The model.</param>
        /// <param name="patternGUID">The pattern GUID.</param>
        /// <returns></returns>
        public static bool ShouldUpdatePatternResources(KBModel kBModel, Guid patternGUID)
        {
            // Get the pattern definition
            PatternDefinition patternDefinition = PatternEngine.GetPatternDefinition(patternGUID);

            // Import the resources
            foreach (PatternResource currentResource in patternDefinition.Resources)
            {
                // Only resources imported on demand are compared; resources with other import
                // times are never reported here.
                if (currentResource.NeedImportResource(PatternResourceImportTime.OnDemand))
                {
                    // Get the pattern resource version in a model
                    Version resourceModelVersion = GetModelResourceVersion(kBModel, currentResource);

                    // A missing or unparsable stored version comes back as zero, so zero means the
                    // resource was never imported into this model.
                    Version zero = VersionString.Zero;
                    if (resourceModelVersion == zero || currentResource.Version > resourceModelVersion)
                    {
                        // One outdated resource is enough; the rest are not checked.
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks and updates Entity Services' resources.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static bool CheckAndUpdateK2BESResources(KBModel model)
        {
            // Shortcut for the Entity Services pattern; same return value and reentrancy rule as
            // the general method.
            return CheckAndUpdatePatternResources(model, K2BPattern.EntityServices.Guid);
        }

        /// <summary>
        /// Check all resources, and updates them if needed. To avoid writing to the model if nothing will be updated when calling this method,
        /// have a look at the method ShouldUpdatePatternResources.
        /// </summary>
        /// <param Name="model"></param>
        /// <returns></returns>
        public static bool CheckAndUpdatePatternResources(KBModel model, Guid patternGUID)
        {
            // Reentrancy guard per model: the import below can trigger code that calls back here,
            // and a nested call returns false instead of importing again.
            if (Globals.UpdatingPatternResources.GetValue(model))
                return false;

            // Set before the try so the finally always clears the flag, even when the import
            // throws.
            Globals.UpdatingPatternResources.SetValue(model, true);
            try
            {
                // Get the pattern definition
                PatternDefinition patternDefinition = PatternEngine.GetPatternDefinition(patternGUID);

                // Setup import options
                ImportOptions importOptions = ImportExport.DoNotUpdateToolsImportOptions;
                // Only errors are traced, to keep the output window quiet during a routine update.
                importOptions.OutputLevel = TraceLevel.Error;
                // NewerObjects leaves objects already in the model untouched unless the file holds
                // a newer one.
                importOptions.ImportType = ImportType.NewerObjects;

                // Stays false when every resource is already current, yet the model is still saved
                // below.
                bool updated = false;
                // Holds the model write lock for the whole loop so imports and version updates are
                // not interleaved with other writers.
                using (WriteLock writeLock = WriteLock.GetWriterLock(model))
                {
                    // Import the resources
                    foreach (PatternResource currentResource in patternDefinition.Resources
                        .Where(x => x.NeedImportResource(PatternResourceImportTime.OnDemand)))
                    {
                        // Get the pattern resource version in a model
                        Version resourceModelVersion = GetModelResourceVersion(model, currentResource);

                        // Same test as ShouldUpdatePatternResources; keep both in step or the
                        // pre-check will disagree with the update.
                        if (VersionString.Zero == resourceModelVersion ||    // Resource does not exist in the model
                            currentResource.Version > resourceModelVersion)  // New version detected, need to update the resource in the model
                        {
                            // Get the resource full file path
                            string resourceFinalPath = Path.Combine(Path.GetDirectoryName(patternDefinition.DefinitionFile),
                                                                    currentResource.File);

                            // Import the resource
                            SELDAZOOutput.Message(Artech.Packages.Patterns.Resources.Messages.FormatImportingResource(currentResource.File, currentResource.Version));
                            // The version is stored only after the import returns; if the import
                            // throws, the old version stays and the next call retries.
                            BLServices.KnowledgeManager.ImportFile(resourceFinalPath, model, importOptions);

                            // Change versions
                            SetModelResourceVersion(model, currentResource);

                            updated = true;
                        }
                    }

                    // Persists the version properties written by SetModelResourceVersion.
                    model.Save();

                    return updated;
                }
            }
            finally
            {
                // Reset rather than SetValue(false), so the flag returns to its default state for
                // this model.
                Globals.UpdatingPatternResources.Reset(model);
            }
        }

        /// <summary>
        /// Sets the version of a pattern's resource in a model.
        /// </summary>
        /// <param Name="model"></param>
        /// <param Name="resource"></param>
        private static void SetModelResourceVersion(KBModel model, PatternResource resource)
        {
            // Get the definition resources string
            string resources = model.GetPropertyValue<string>(GetResourceKey(resource.Definition));

            // Get the resources
            IDictionary<string, string> resourceVersions = DecodeVersions(resources);

            // Set the new version
            resourceVersions[resource.Id] = resource.Version.ToString();

            // Encode the resources
            resources = EncodeVersions(resourceVersions);

            // Save the settings
            model.SetPropertyValue(GetResourceKey(resource.Definition), resources);
        }

        /// <summary>
        /// Gets the version of a pattern's resource in a model.
        /// </summary>
        /// <param Name="model"></param>
        /// <param Name="currentResource"></param>
        /// <returns></returns>
        private static Version GetModelResourceVersion(KBModel model, PatternResource currentResource)
        {
            // Get the definition resources string
            string resources = model.GetPropertyValue<string>(GetResourceKey(currentResource.Definition));

            // Get the resources
            string resourceVersionStr;
            // TryGetValue leaves the string null when the id is absent, which parses to zero,
            // meaning "not imported".
            DecodeVersions(resources).TryGetValue(currentResource.Id, out resourceVersionStr);

            return VersionString.Parse(resourceVersionStr);
        }

        /// <summary>
        /// Gets the key used to store a definition's resources version.
        /// </summary>
        /// <param name="definition"></param>
        /// <returns></returns>
        private static string GetResourceKey(PatternDefinition definition)
        {
            // One model property per pattern definition, for example "Resources:EntityServices",
            // holding all of its resource versions.
            return string.Format("Resources:{0}", definition.Name);
        }

        /// <summary>
        /// Decodes the versions.
        /// </summary>
        /// <param Name="versions">The versions.</param>
        /// <returns></returns>
        private static IDictionary<string, string> DecodeVersions(string versions)
        {
            // Parses "id=version;id=version". Entries without '=' are skipped, a duplicate id
            // keeps the last value, and null or empty input gives an empty dictionary.
            Dictionary<string, string> list = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(versions))
            {
                foreach (string i in versions.Split(';'))
                {
                    if (i.Contains("="))
                    {
                        // Splits at the first '=' only, so a value may itself contain '='.
                        string key = i.Substring(0, i.IndexOf("=", StringComparison.InvariantCulture));
                        string value = i.Substring(i.IndexOf("=", StringComparison.InvariantCulture) + 1);
                        list[key] = value;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Encodes the versions.
        /// </summary>
        /// <param Name="dict">The dictionary of the versions.</param>
        /// <returns></returns>
        private static string EncodeVersions(IDictionary<string, string> dict)
        {
            var strings = new List<string>();
            foreach (KeyValuePair<string, string> i in dict)
            {
                // Inverse of DecodeVersions, for example {a:"1.2", b:"3"} becomes "a=1.2;b=3". Ids
                // and versions must not contain ';', and ids must not contain '='.
                string str = string.Format("{0}={1}", i.Key, i.Value);
                strings.Add(str);
            }
            return string.Join(";", strings.ToArray());
        }

        /// <summary>
        /// Converts the name of a type to an object that represents one.
        /// </summary>
        /// <param name="iTypedObjectName">Name of the i typed object.</param>
        /// <param name="typedObject">The typed object (can be null).</param>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        public static ITypedObject TypeInfo(string iTypedObjectName, ITypedObject typedObject, KBModel model)
        {
            // With no typed object, the name is resolved as an attribute; a leading '&' is
            // stripped, so "&Name" looks up attribute Name.
            if (typedObject == null)
            {
                string attributeName = iTypedObjectName;

                if (iTypedObjectName.StartsWith("&"))
                    attributeName = attributeName.Substring(1);

                Attribute att = Attribute.Get(model, attributeName);
                if (att == null)
                {
                    throw new ArgumentException(String.Format(Resources.Messages.KBModelNotHasKBObject, "Attribute", attributeName));
                }

                return att;
            }


            // Only domains and attributes are accepted as existing types; any other typed object
            // is rejected.
            if (typedObject is Domain || typedObject is Attribute)
            {
                return typedObject;
            }
            throw new ArgumentException(Resources.Messages.TypeError);
        }


        /// <summary>
        /// Linear search that matches when CompareTo returns 0, so matching follows the items'
        /// comparison rather than Equals.
        /// </summary>
        public static bool PlainContains<TData>(this IEnumerable<IComparable<TData>> coll, TData value)
        {
            foreach (IComparable<TData> item in coll)
            {
                if (item.CompareTo(value) == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a new variable to a list of variables.
        /// </summary>
        /// <param Name="varDefinitions">The variable definitions.</param>
        /// <param Name="varName">Name of the var.</param>
        /// <param Name="type">The type.</param>
        /// <param Name="length">The length.</param>
        /// <param Name="description">The description.</param>
        public static void AddVariable(this IDictionary<string, string> varDefinitions, string varName, string description, eDBType type, int length)
        {
            string varDefinition = Variables.Basic(varName, description, type, length);
            AddVariable(varDefinitions, varName, varDefinition);
        }

        /// <summary>
        /// Adds the variables to a list of variables.
        /// </summary>
        /// <param name="varDefinitions">The dictionary to output the variables</param>
        /// <param name="variableDefinitions">The variable definitions.</param>
        /// <returns></returns>
        public static void AddVariables(IDictionary<string, string> varDefinitions, IEnumerable<VariableDefinition> variableDefinitions)
        {
            foreach (VariableDefinition v in variableDefinitions)
            {
                AddVariable(varDefinitions, v);
            }
        }

        public static void AddVariable(this IDictionary<string, string> varDefinitions, VariableDefinition v)
        {
            AddVariable(varDefinitions, v.NameNoAmp, VariableDefinitionHelper.ConvertVariableDefinitionToDKTString(v));
        }


        /// <summary>
        /// Adds the variable.
        /// </summary>
        /// <param Name="varDefinitionList">The dictionary of variables.</param>
        /// <param Name="varName">Name of the var.</param>
        /// <param Name="xpzVariable">The XPZ variable.</param>
        public static void AddVariable(this IDictionary<string, string> varDefinitionList, string varName, string xpzVariable)
        {
            // Keys are stored lowercased, so names that differ only in case count as one variable,
            // and the first definition added wins.
            if (!varDefinitionList.ContainsKey(varName.ToLowerInvariant()))
            {
                varDefinitionList.Add(varName.ToLowerInvariant(), xpzVariable);
            }
        }


        /// <summary>
        /// The name must be one letter followed by letters, digits or underscores. An empty string
        /// fails to match, and a null name throws.
        /// </summary>
        private static readonly Regex controlNameRegEx = new Regex(@"^[a-zA-Z][a-zA-Z_0-9]*$");


        /// <summary>
        /// Variable names start with a letter and can contain letters, numbers and underscores.
        /// </summary>
        /// <param Name="varName"></param>
        /// <returns></returns>
        public static bool VariableNameIsValid(string varName)
        {
            return controlNameRegEx.IsMatch(varName);
        }

        /// <summary>
        /// Control names start with a letter and can contain letters, numbers and underscores.
        /// </summary>
        /// <param Name="varName"></param>
        /// <returns></returns>
        public static bool ControlNameIsValid(string varName)
        {
            return controlNameRegEx.IsMatch(varName);
        }

        public static bool RuleNameIsValid(string ruleName)
        {
            return controlNameRegEx.IsMatch(ruleName);
        }

        /// <summary>
        /// Any value other than the exact string "Top", including null, maps to Left.
        /// </summary>
        public static DescriptionLayoutValue ToDescriptionLayoutValue(this string LayoutValue)
        {
            if (LayoutValue == "Top")
                return DescriptionLayoutValue.Top;
            return DescriptionLayoutValue.Left;
        }

        public static string ParseQuotesInText(string inviteMessage)
        {
            // Only double quotes are escaped; other HTML special characters pass through
            // unchanged.
            return inviteMessage.Replace("\"", "&quot;");
        }

        #endregion

        /// <summary>
        /// Control and input type codes below are the numeric property values read from attribute
        /// and domain properties.
        /// </summary>
        public static class ItemHelper
        {
            private const int EditControlType = 2;
            private const int ComboBoxControlType = 4;
            private const int RadioButtonControlType = 7;
            private const int InputTypeUserInput = 0;
            private const int InputTypeValues = 1;

            public static readonly string[] FormatValues = new string[] { "Text", "HTML", "Raw HTML", "Text with meaningful spaces" };

            public static Dictionary<string, object> GetEditControlTypeAndValuesImputTypeProperties
            {
                get
                {
                    return new Dictionary<string, object>{
                            {"ControlType", EditControlType},
                            {"InputType", InputTypeUserInput}
                        };

                }
            }

            /// <summary>
            /// Items whose control is a combo box, radio button, value-list edit or autocomplete
            /// edit are rendered as plain user-input edits that take their data from attributes.
            /// </summary>
            public static void GetControlInfo(IBaseItem item, Dictionary<string, object> properties)
            {
                if (IsForcedToEdit(item))
                {
                    properties["ControlType"] = EditControlType;
                    properties["InputType"] = InputTypeUserInput;
                    properties["DataSourceFrom"] = "Attributes";
                }
            }

            public static bool IsEditControlTypeAndValuesInputType(ITypedObject typedObject)
            {
                PropertiesObject po = (PropertiesObject)typedObject;
                int controlType = po.GetPropertyValue<int>("ControlType");
                int inputType = po.GetPropertyValue<int>("InputType");

                if (controlType == EditControlType && inputType == InputTypeUserInput)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// An item with no type info is treated as an edit control.
            /// </summary>
            public static bool HasEditControlType(IBaseItem item)
            {
                var typedObject = item.GetTypeInfo();

                if ((typedObject) == null)
                {
                    return true;
                }

                int controlType = ((PropertiesObject)typedObject).GetPropertyValue<int>("ControlType");

                // A forced item also counts as an edit, since GetControlInfo renders it as one.
                return  (controlType == EditControlType || IsForcedToEdit(item));
            }

            public static bool IsForcedToEdit(IBaseItem item)
            {
                var typedObject = item.GetTypeInfo();

                if (typedObject != null && typedObject is PropertiesObject)
                {
                    var propObj = (PropertiesObject)typedObject;
                    int controlType = propObj.GetPropertyValue<int>("ControlType");
                    int autocomplete = propObj.GetPropertyValue<int>("EditAutocomplete");
                    int valuesInputType = propObj.GetPropertyValue<int>("InputType");

                    switch (controlType)
                    {
                        case ComboBoxControlType:
                        case RadioButtonControlType:
                            return true;
                        case EditControlType:
                            // An edit control is forced to a plain edit only when its input type
                            // is a value list or it has autocomplete; a plain user-input edit is
                            // left as it is.
                            if (valuesInputType == InputTypeValues || autocomplete != 0)
                            {
                                return true;
                            }
                            break;
                    }
                }
                return false;
            }

            public static bool IsDynamicControlInfo(IBaseItem item)
            {
                // When the item has no control info of its own, the answer comes from its type
                // info instead.
                if (item.GetControlInfo() == null)
                {
                    return Jalnora.SELDAZO.Common.Helpers.Helpers.Item.IsDynamicControlInfo(item.GetTypeInfo());
                }
                return item.GetControlInfo().IsDynamicControlInfo;
            }

            public static bool IsDynamicControlInfoWithDescription(IBaseItem item)
            {
                if (item.GetControlInfo() == null)
                {
                    return Jalnora.SELDAZO.Common.CommonControlInfo.IsDynamicControlInfoWithDescription(item.GetTypeInfo());
                }
                return item.GetControlInfo().IsDynamicControlInfoWithDescription();
            }

            public static bool IsControlInfo(IBaseItem item, int controlType_Value)
            {
                if (item.GetControlInfo() == null)
                {
                    return Jalnora.SELDAZO.Common.Helpers.Helpers.Item.IsControlInfo(item.GetTypeInfo(), controlType_Value);
                }
                return item.GetControlInfo().IsControlInfo(controlType_Value);
            }

            public static string DefineVariable(string variableName, ITypedObject typeObject)
            {
                // Attributes are tested first; a typed object that is neither an attribute nor a
                // domain throws.
                if (typeObject is Attribute)
                {
                    return Variables.BasedOnAttribute(variableName, (Attribute)typeObject);
                }
                else if (typeObject is Domain)
                {
                    return Variables.BasedOnDomain(variableName, (Domain)typeObject);
                }
                else
                {
                    throw new ArgumentException(Resources.Messages.TypeError);
                }
            }
        }

        // A data item's share of the modal window's confirmed and cancelled global events (009's web objects, 011's
        // prompt and 012's form call them for their attributes and variables), for items that offer item creation (the
        // origin variable names the item, as its CreateItem event sets it).
        public static void AppendModalConfirmedCode(this IDataItemWithControlInfo dataItem, System.Text.StringBuilder sb)
        {
            if (dataItem is GarmeLin.SELDAZO.Common.CommonElements.CommonVariableInFormSection variable)
                variable.AppendModalConfirmedCode(sb);
            else if (dataItem.IsLanviRaControlWithCreateItemOption())
                LanviRaExtendedControlsHelper.AppendModalConfirmedCode(sb, dataItem.ControlType, dataItem.IsCollection, "ModalEventProgramName", "ModalEventReturnValues", "ModalWindowOrigin",
                    dataItem.GetControlInfoNewItemComponent(), dataItem.GetSetValuesSubroutineName(), "K2BT_ModalWindow", "K2BT_ModalWindowComponent",
                    dataItem.GetFieldName(), dataItem.GetCollectionItemVariableName(), dataItem.GetControlName(), dataItem.GetFieldName());
        }

        public static void AppendModalCancelledCode(this IDataItemWithControlInfo dataItem, System.Text.StringBuilder sb)
        {
            if (dataItem.IsLanviRaControlWithCreateItemOption())
                LanviRaExtendedControlsHelper.AppendModalCancelledCode(sb, "ModalEventProgramName", "ModalWindowOrigin", dataItem.GetControlInfoNewItemComponent(),
                    "K2BT_ModalWindow", "K2BT_ModalWindowComponent", dataItem.GetFieldName());
        }
    }
}
