/*
 * Generates activity-log code for GeneXus objects as text lines in a StringBuilder, and reads and
 * prepares the knowledge-base settings and objects that code relies on. The public
 * LogObjectAccess, LogUnauthorizedObjectAccess, LogActionAccess and LogUnauthorizedActionAccess
 * methods build parameter lists and funnel into LogAccess. LogAccess then runs StartLogEntry,
 * AddGridKeyItems, AddActivityLogItems and AddLogEntry in that order, so that one collection
 * variable is cleared, filled with name/value items and passed to the structured-message call.
 * Global enablement is read by reflection from the audit package's settings type, found once in
 * the static constructor. UpdateContextSDT and UpdateEntryClassDomain create or update the SDT and
 * domain that the generated calls refer to.
 */
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common;
using LanviRa.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace LanviRa.Utils
{
    public static class ActivityLog
    {
        /// <summary>
        /// Settings type looked up by name in the audit package's assembly. It stays null when the
        /// package or type is absent, and the getters below then fall back to defaults.
        /// </summary>
        private static readonly Type m_activityLogClass;
        /// <summary>
        /// Static method taking a KBModel that returns the boxed ActivityLogValue; it is invoked
        /// through reflection by GetActivityLogSettingsValue.
        /// </summary>
        private static readonly MethodInfo m_activityLogMethod;
        /// <summary>
        /// Static method taking a KBModel that returns a boxed bool; it is invoked through
        /// reflection by GetActivityLogSettingsVisible.
        /// </summary>
        private static readonly MethodInfo m_activityLogVisibleMethod;

        /// <summary>
        /// Domain names used as prefixes for qualified enumerated values, for example
        /// EntryTypeInformation becomes "SELDAZOLog.EntryType.Information", and as the bases of the
        /// context SDT fields.
        /// </summary>
        public static readonly string EntryTypeDomain = "SELDAZOLog.EntryType";
        public static readonly string LogLevelDomain = "SELDAZOLog.LogLevel";
        public static readonly string RequestAddressDomain = "SELDAZOLog.RequestAddress";

        /// <summary>
        /// Property names written as the names of log items; they are delimited as string literals
        /// by AddLogProperty.
        /// </summary>
        public class Literals
        {
            public const string Action = "Action";
            public const string MissingPermission = "MissingPermission";
        }
        static ActivityLog()
        {
            try
            {
                // A missing audit package is not an error. The method infos stay null, so settings
                // read as Disabled and not visible.
                if(Context.AuditGxPackage != null)
                {
                    Assembly assembly = Context.AuditGxPackage.GetType()?.Assembly;
                    if (assembly != null)
                    {
                        string ActivityLogClassFullName = "Artech.SELDAZOAudit.Entities.Settings";
                        m_activityLogClass = assembly.GetType(ActivityLogClassFullName);
                        // The exact signature (KBModel) is required; if it does not match,
                        // GetMethod yields null and the getter falls back instead of throwing.
                        m_activityLogMethod = m_activityLogClass?.GetMethod("GetActivityLogValue", new Type[] { typeof(KBModel) });
                        m_activityLogVisibleMethod = m_activityLogClass?.GetMethod("GetActivityLogVisible", new Type[] { typeof(KBModel) });
                    }
                }
            }
            catch (Exception ex)
            {
                // Reflection failures are reported and swallowed so that the type initializer
                // never throws; fields not yet assigned stay null.
                SELDAZOOutput.InternalError("Error loading audit settings.", ex);
            }
        }

        public static bool GetActivityLogSettingsVisible(KBModel model)
        {
            // Short-circuits to false when the settings method was not found, so Invoke is only
            // reached with a resolved method. Passing the Type as target is harmless because a
            // static method ignores it.
            return (m_activityLogVisibleMethod != null) && ((bool)m_activityLogVisibleMethod.Invoke(m_activityLogClass, new object[] { model }));
        }

        public static ActivityLogValue GetActivityLogSettingsValue(KBModel model)
        {
            // Falls back to Disabled without the audit package, which turns off every Log* method
            // below.
            return m_activityLogMethod == null ? ActivityLogValue.Disabled : (ActivityLogValue)m_activityLogMethod.Invoke(m_activityLogClass, new object[] { model });
        }
        
        /// <summary>
        /// Only the Enabled state shows the default-items property; Disabled and any other value
        /// hide it.
        /// </summary>
        public static bool GetActivityLogDefaultItemsVisible(ActivityLogValue activityLogValue)
        {
            return (activityLogValue == ActivityLogValue.Enabled);
        }

        /// <summary>
        /// Resolves the object that owns the property bag and reads its
        /// SELDAZOActivityLogDefaultItems property as a single enum value, compared by equality
        /// elsewhere and not as flags.
        /// </summary>
        public static ActivityLogDefaultItems GetActivityLogDefaultItemsValue(IPropertyBag properties)
        {
            return ResolverHelper.GetObject(properties).GetPropertyValue<ActivityLogDefaultItems>("SELDAZOActivityLogDefaultItems");
        }

        public static ActivityLogItemsCollection GetActivityLogItemsValue(IPropertyBag properties)
        {
            return ResolverHelper.GetObject(properties).GetPropertyValue<ActivityLogItemsCollection>("SELDAZOActivityLogItems");
        }

        /// <summary>
        /// Specifies whether the GetValues can return more than one value.
        /// </summary>
        /// <returns>Always false.</returns>
        public static bool GetNonExclusiveValuesSupported()
        {
            return false;
        }
        
        /// <summary>
        /// Returns the name of the specified object.
        /// </summary>
        /// <param name="value">Object that identifies a value item.</param>
        /// <returns>A string that represents the specified value.</returns>
        public static string GetNameFromValue(Object value)
        {
            return value == null ? null : Strings.SplitCamelCase(value.ToString());
        }

        /// <summary>
        /// Returns the value the specified name.
        /// </summary>
        /// <param name="name">String containing the name of a value item.</param>
        /// <returns>An object that corresponds to the specified key.</returns>
        public static Object GetValueFromName(string name)
        {
            if (name == null)
                return null;

            // The return value of TryParse is ignored, so an unknown name yields the enum's
            // default value instead of null. Whitespace is removed first so display names such as
            // "Object Parameters" parse back to ObjectParameters.
            Enum.TryParse(Strings.RemoveWhitespace(name), out ActivityLogDefaultItems result);

            return result;
        }

        /// <summary>
        /// Returns the list of values the for the specified PropertiesOwner.
        /// </summary>
        /// <param name="owner">Object which contains the context of variables.</param>
        /// <returns>A ICollection containing the values of the owner specified.</returns>
        public static IEnumerable<ValuesItem> GetValues(PropertiesOwner owner)
        {
            // Offers every enum member except combinations that cannot apply to the owner. Object
            // parameters are hidden for actions, and the grid selection key is offered only for
            // objects and web forms.
            foreach (ActivityLogDefaultItems value in System.Enum.GetValues(typeof(ActivityLogDefaultItems)))
            {
                if ((value == ActivityLogDefaultItems.ObjectParameters) && (owner == PropertiesOwner.Action))
                    continue;
                if ((value == ActivityLogDefaultItems.GridSelectionKey) && (owner != PropertiesOwner.Object && owner != PropertiesOwner.WebForm))
                    continue;

                // Display text is the camel-case name split into words, the inverse of the
                // whitespace removal in GetValueFromName.
                ValuesItem item = new ValuesItem(value, Strings.SplitCamelCase(value.ToString()));
                yield return item;
            }
        }

        /// <summary>
        /// Yields the variables the generated log code needs only when logging is enabled, so a
        /// disabled setting adds no variables.
        /// </summary>
        public static IEnumerable<VariableDefinition> Variables(ActivityLogValue activityLogValue)
        {
            if (activityLogValue == ActivityLogValue.Enabled)
            {
                foreach (VariableDefinition variable in Variables())
                {
                    yield return variable;
                }
            }
        }

        public static IEnumerable<VariableDefinition> Variables()
        {
            // AttributeValue is the collection sent with the log entry and AttributeValueItem is
            // the scratch item that AddLogProperty fills before adding it.
            yield return StandardVariables.AttributeValue;
            yield return StandardVariables.AttributeValueItem;
            yield break;
        }
        
        public class Parameters : ActivityItems
        {
            /// <summary>
            /// Each access builds a new instance, so adding to an "Empty" list never affects other
            /// callers.
            /// </summary>
            public static Parameters Empty => new Parameters();
        }

        public class GridKey : ActivityItems
        {
            public static GridKey Empty => new GridKey();
        }
        /// <summary>
        /// Ordered list of (name, expression) pairs that StartLogEntry or AddGridKeyItems turns
        /// into log items. Duplicates and insertion order are kept as given.
        /// </summary>
        public abstract class ActivityItems
        {
            private readonly List<(string, string)> parameters = new List<(string, string)>();
            protected ActivityItems() { }
            /// <summary>
            /// Constant values are wrapped as string literals, while Add(name, value) stores the
            /// value as a raw expression.
            /// </summary>
            public void AddConstant(string name, string value)
            {
                parameters.Add((name, DelimitString(value)));
            }

            public void InsertConstant(int index, string name, string value)
            {
                parameters.Insert(index, (name, DelimitString(value)));
            }

            public void Add(string name, ITypedObject dataType)
            {
                // Types GetExpressionToLog cannot render, such as collections, are silently
                // skipped instead of added.
                if (GetExpressionToLog(dataType, name, name, out (string, string) parameter))
                    parameters.Add(parameter);
            }
            public void Add(string name, string expression, ITypedObject dataType)
            {
                if (GetExpressionToLog(dataType, name, expression, out (string, string) parameter))
                    parameters.Add(parameter);
            }

            public void Add(string name, string value)
            {
                parameters.Add((name, value));
            }

            public void Insert(int index, string name, string value)
            {
                parameters.Insert(index, (name, value));
            }

            public void AddRange(IEnumerable<(string, string)> list)
            {
                parameters.AddRange(list);
            }

            public IEnumerable<(string, string)> Values => parameters;

            public static string DelimitString(string value)
            {
                // Wraps the text as a literal, for example DelimitString("Save") gives "!'Save'".
                // The value is not escaped, so it must not contain a quote.
                return "!'" + value + "'";
            }
        }

        public const string EntryClassUnknown = "Unknown";
        public const string EntryClassObjectAccess = "ObjectAccess";
        private static string AddStructuredMessage => "SELDAZOLog.AddStructuredMessage";
        public static string GetPermissionFromActivityName => "SELDAZOLog.GetPermissionFromActivity";
        public static string GetPermissionFromActivityElementsName => "SELDAZOLog.GetPermissionFromActivityElements";

        public static string EntryTypeInformation => $"{EntryTypeDomain}.Information";
        public static string EntryTypeWarning => $"{EntryTypeDomain}.Warning";
        public static string EntryTypeError => $"{EntryTypeDomain}.Error";
        
        private static string MessageLevelLow => $"{LogLevelDomain}.Low";
        public const string AnalyzerModuleName = "SELDAZOLogAnalyzer";

        public static void LogObjectAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, IEnumerable<string> parmDef, StringBuilder sb)
        {
            Parameters parameters = new Parameters();
            foreach (string parameter in parmDef)
            {
                // Parameter names are used both as item name and as expression, and every one is
                // rendered with tostring().trim() whatever its type. The KBObject overload below
                // chooses the conversion by data type.
                parameters.Add(parameter, $"{parameter}.tostring().trim()");
            }
            LogObjectAccess(entryClass, activityLogValue, activityLogDefaultItems, activityLogItems, parameters, sb);
        }
        public static void LogObjectAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, KBObject kbObject, StringBuilder sb)
        {
            Parameters parameters = new Parameters();
            // Only the first signature's In/InOut parameters of a web panel or transaction are
            // logged, each converted by GetExpressionToLog.
            foreach ((string name, ITypedObject dataType) in GetObjectParametersToLog(kbObject))
            {
                parameters.Add(name, dataType);
            }
            LogObjectAccess(entryClass, activityLogValue, activityLogDefaultItems, activityLogItems, parameters, sb);
        }

        private static void LogObjectAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, Parameters parameters, StringBuilder sb)
        {
            // Checked here as well as in LogAccess so that a disabled log does not leave an empty
            // If/EndIf block in the output.
            if (activityLogValue != ActivityLogValue.Enabled)
                return;

            // The access entry is written inside a condition on the request method, so at run time
            // it is logged only for GET requests.
            sb.AppendLine($"If {StandardVariables.HttpRequest.Name}.Method = HttpMethod.Get");
            LogAccess(activityLogValue, activityLogDefaultItems, activityLogItems, EntryTypeInformation, entryClass, null, parameters, GridKey.Empty, null, sb);
            sb.AppendLine("EndIf");
        }
        public static void LogUnauthorizedObjectAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, IEnumerable<string> parmDef, string missingPermission, StringBuilder sb)
        {
            Parameters parameters = new Parameters();
            foreach (string parameter in parmDef)
            {
                parameters.Add(parameter, $"{parameter}.tostring().trim()");
            }
            LogUnauthorizedObjectAccess(entryClass, activityLogValue, activityLogDefaultItems, activityLogItems, parameters, missingPermission, sb);
        }
        public static void LogUnauthorizedObjectAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, KBObject kbObject, string missingPermission, StringBuilder sb)
        {
            Parameters parameters = new Parameters();
            foreach ((string name, ITypedObject dataType) in GetObjectParametersToLog(kbObject))
            {
                parameters.Add(name, dataType);
            }
            LogUnauthorizedObjectAccess(entryClass, activityLogValue, activityLogDefaultItems, activityLogItems, parameters, missingPermission, sb);
        }
        private static void LogUnauthorizedObjectAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, Parameters parameters, string missingPermission, StringBuilder sb)
        {
            if (activityLogValue != ActivityLogValue.Enabled)
                return;

            // Unlike normal object access, denied access is logged as an Error entry with no
            // request-method condition.
            LogAccess(activityLogValue, activityLogDefaultItems, activityLogItems, EntryTypeError, entryClass, null, parameters, GridKey.Empty, missingPermission, sb);
        }

        public static void LogActionAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, string actionName, GridKey gridKey, StringBuilder sb)
        {
            // No enablement check here; LogAccess returns early when logging is not Enabled.
            // Actions log no object parameters, only the action name and the grid key.
            LogAccess(activityLogValue, activityLogDefaultItems, activityLogItems, EntryTypeInformation, entryClass, actionName, Parameters.Empty, gridKey, null, sb);
        }

        public static void LogUnauthorizedActionAccess(string entryClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, string actionName, string missingPermission, StringBuilder sb)
        {
            LogAccess(activityLogValue, activityLogDefaultItems, activityLogItems, EntryTypeError, entryClass, actionName, Parameters.Empty, GridKey.Empty, missingPermission, sb);
        }

        /// <summary>
        /// Builds the text expression that converts a value to a string for logging. For example,
        /// numeric &amp;Id gives "&amp;Id.tostring().trim()" and a string attribute CustName gives
        /// "CustName.trimend()". Returns false, with a null expression, for collections and for
        /// data types not listed.
        /// </summary>
        public static bool GetExpressionToLog(ITypedObject type, string name, string expression, out (string name, string expression) parameter)
        {
            parameter.name = name;
            parameter.expression = null;
            // Collections cannot be rendered as a single text value, so they are never logged.
            if (type.IsCollection)
                return false;
            if (EnumUtils.IsNumericDataType(type.Type))
            {
                parameter.expression = $"{expression}.tostring().trim()";
            }
            else if (EnumUtils.IsStringDataType(type.Type))
            {
                parameter.expression = $"{expression}.trimend()";
            }
            else if (type.Type == eDBType.DATE)
            {
                parameter.expression = $"{expression}.toformattedstring()";
            }
            else if (type.Type == eDBType.DATETIME)
            {
                parameter.expression = $"{expression}.toformattedstring()";
            }
            else if (type.Type == eDBType.BOOLEAN)
            {
                parameter.expression = $"{expression}.tostring()";
            }
            else if (type.Type == eDBType.BINARY)
            {
                parameter.expression = $"{expression}.tostring()";
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Emits four lines: create a new item, set its name as a literal, assign the value
        /// expression unchanged, and add the item to the collection. Callers must pass value as an
        /// expression, delimiting constants themselves.
        /// </summary>
        public static void AddLogProperty(string name, string value, StringBuilder sb)
        {
            sb.AppendLine($"{StandardVariables.AttributeValueItem.Name} = new()");
            sb.AppendLine($"{StandardVariables.AttributeValueItem_Name} = {ActivityItems.DelimitString(name)}");
            sb.AppendLine($"{StandardVariables.AttributeValueItem_Value} = {value}");
            sb.AppendLine($"{StandardVariables.AttributeValue.Name}.Add({StandardVariables.AttributeValueItem.Name})");
        }
        public static void AddLogEntry(string entryType, string entryClass, StringBuilder sb)
        {
            // Calls the structured-message procedure with the entry type, the entry class
            // qualified by the entry-class domain, the calling program's name, the filled item
            // collection and a fixed low level.
            sb.AppendLine($"{AddStructuredMessage}( {entryType}, {Constants.ActivityLog.EntryClassDomain.QualifiedNameStr}.{entryClass}, &PgmName, {StandardVariables.AttributeValue.Name}, {MessageLevelLow})");
        }

        private static void LogAccess(ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, string EntryType, string entryClass, string actionName, Parameters objectParameters, GridKey gridKey, string missingPermission, StringBuilder sb)
        {
            if (activityLogValue != ActivityLogValue.Enabled)
                return;

            // The order matters: StartLogEntry clears the collection first so items from an
            // earlier entry in the same generated code are not repeated, and AddLogEntry must come
            // last to send everything added.
            StartLogEntry(activityLogDefaultItems, actionName, objectParameters, missingPermission, sb);
            AddGridKeyItems(activityLogDefaultItems, gridKey, sb);
            AddActivityLogItems(activityLogItems, sb);

            AddLogEntry(EntryType, entryClass, sb);
        }

        public static void AddGridKeyItems(ActivityLogDefaultItems activityLogDefaultItems, GridKey gridKey, StringBuilder sb)
        {
            // Grid key items are written only when the default-items setting is exactly
            // GridSelectionKey, so they exclude object parameters.
            if (activityLogDefaultItems == ActivityLogDefaultItems.GridSelectionKey)
            {
                foreach ((string name, string value) in gridKey.Values)
                {
                    AddLogProperty(name, value, sb);
                }
            }
        }

        public static void AddActivityLogItems(ActivityLogItemsCollection activityLogItems, StringBuilder sb)
        {
            // A null collection adds nothing; each custom item's Value is emitted as an expression
            // without delimiting.
            if (activityLogItems != null)
            {
                foreach (ActivityLogItem item in activityLogItems)
                {
                    AddLogProperty(item.Name, item.Value, sb);
                }
            }
        }

        static IEnumerable<(string name, ITypedObject dataType)> GetObjectParametersToLog(KBObject kbObject)
        {
            IBaseCollection<Signature> signatures;
            if (kbObject is WebPanel webPanel)
            {
                signatures = webPanel.Rules.Signatures;
            }               
            else if (kbObject is Transaction transaction)
                signatures = transaction.Rules.Signatures;
            else
                signatures = new BaseCollection<Signature>();

            foreach (Signature signature in signatures)
            {
                foreach (Parameter parameter in signature.Parameters)
                {
                    // Out-only parameters are excluded because they have no incoming value at the
                    // point of logging.
                    if (parameter.Accessor == Artech.Genexus.Common.CustomTypes.RuleDefinition.ParameterAccess.In
                        || parameter.Accessor == Artech.Genexus.Common.CustomTypes.RuleDefinition.ParameterAccess.InOut)
                    {
                        // Parameters without a resolved typed object are skipped because
                        // GetExpressionToLog needs their data type.
                        if (parameter.Object != null)
                        {
                            string name = parameter.Name;
                            // Variables get the "&" prefix so the name is also a valid expression,
                            // for example "&Mode"; attributes keep their plain name.
                            if (!parameter.IsAttribute)
                                name = $"&{name}";
                            yield return (name, parameter.Object);
                        }
                    }
                }
                // Stops after the first signature, so parameters of other signatures are never
                // logged.
                break;
            }
        }

        public static void StartLogEntry(ActivityLogDefaultItems activityLogDefaultItems, string actionName, Parameters parameters, string missingPermission, StringBuilder sb)
        {
            // Clears the shared collection variable before new items are added, so each entry
            // starts empty.
            sb.AppendLine($"{StandardVariables.AttributeValue.Name}.Clear()");
            if (actionName != null)
                AddLogProperty(ActivityLog.Literals.Action, ActivityItems.DelimitString(actionName), sb);
            if (missingPermission != null)
                AddLogProperty(ActivityLog.Literals.MissingPermission, missingPermission, sb);
            // Object parameters are written only when the default-items setting is exactly
            // ObjectParameters.
            if (activityLogDefaultItems == ActivityLogDefaultItems.ObjectParameters)
            {
                foreach ((string name, string value) in parameters.Values)
                {
                    AddLogProperty(name, value, sb);
                }
            }
        }

        public static bool UpdateContextSDT(KBModel model)
        {
            // Passes the three context fields to the SDT update helper and returns its result.
            return KBObjectUtils.UpdateSDT(model, CommonObjects.ContextSDT, ContextSDTFields());
        }

        public static IEnumerable<VariableDefinition> ContextSDTFields()
        {
            yield return new VariableDefinition("UserCode", FieldDefinition.BasedOnValue.Domain, CommonObjects.SELDAZOUserCodeDomain.QualifiedNameStr);
            yield return new VariableDefinition("LogLevel", FieldDefinition.BasedOnValue.Domain, LogLevelDomain);
            yield return new VariableDefinition("RequestAddress", FieldDefinition.BasedOnValue.Domain, RequestAddressDomain);
            yield break;
        }

        /// <summary>
        /// Fixed identity for the entry-class domain, used to find it again after a rename and to
        /// assign it to a newly created domain.
        /// </summary>
        static Guid EntryClassGuid = new Guid("79323e9a-7fd6-457f-a751-943eb2d6e641");
        public static bool UpdateEntryClassDomain(KBModel model)
        {
            bool ok = true;

            // Lookup order: by qualified name, then by the fixed GUID, and only then a new domain.
            // Name, module and GUID are reset only when the name lookup fails.
            Domain d = Domain.Get(model, Constants.ActivityLog.EntryClassDomain.QualifiedName);
            if (d == null)
            {
                d = Domain.Get(model, EntryClassGuid);
                if (d == null)
                    d = new Domain(model);
                d.Name = Constants.ActivityLog.EntryClassDomain.Name;
                d.Module = KBObjectUtils.CreateModules(Constants.ActivityLog.EntryClassDomain.ModuleName, model);
                d.Guid = EntryClassGuid;
            }
            KBObjectUtils.EnumeratedValues values = new KBObjectUtils.EnumeratedValues(d);
            // AddOrUpdate keeps any other enumerated values already in the domain and only ensures
            // these two names with their values.
            values.AddOrUpdate(new Artech.Genexus.Common.CustomTypes.EnumValue { Name = EntryClassUnknown, Value = "1" });
            values.AddOrUpdate(new Artech.Genexus.Common.CustomTypes.EnumValue { Name = EntryClassObjectAccess, Value = "4" });
            values.SetTo(d);
            // The result is that of the save alone, since ok starts true and nothing else changes
            // it.
            ok &= KBObjectUtils.Save(d);

            return ok;
        }
    }
}
