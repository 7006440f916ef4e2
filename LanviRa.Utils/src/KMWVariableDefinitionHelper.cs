/*
 * Turns GeneXus attributes, domains, SDTs and transactions into the type strings passed to
 * Artech's Variables helpers when defining variables. For objects outside the root module, the
 * module's qualified name is appended. DefineVariable and DefineVariableOnSDTLevel call those
 * helpers directly, while VariableDefinition uses the two GetSerialized methods to fill its
 * SdtType.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace LanviRa.Utils
{
    public static class KMWVariableDefinitionHelper
    {
        public static string DefineVariable(string variableName, ITypedObject typeObject,
        System.Collections.Generic.Dictionary<string, object> properties)
        {
            if (typeObject is Attribute)
            {
                return Artech.Genexus.Common.Helpers.Variables.BasedOnAttribute(variableName, (typeObject as INamedObject).Name, properties);
            }
            else if (typeObject is Domain)
            {
                if ((typeObject as Domain).Module.IsRoot)
                    return Artech.Genexus.Common.Helpers.Variables.BasedOnDomain(variableName, (typeObject as INamedObject).Name, properties);
                else
                {
                    // Outside the root module the domain is written as its name, a comma with no
                    // space, then the module's qualified name. The SDT form below puts a space
                    // after the comma.
                    var name = $"{(typeObject as INamedObject).Name},{(typeObject as Domain)?.Module.QualifiedName}";
                    return Artech.Genexus.Common.Helpers.Variables.BasedOnDomain(variableName, name, properties);
                }
            }
            // Any other typed object, such as a variable, is rejected; the message names the
            // variable being defined.
            throw new ArgumentException(string.Format(UserMessages.BasedonMustBeAttributeOrDomain, variableName));
        }

        public static string DefineVariableOnSDTLevel(string variableName, SDT sdt, string level)
        {
            var serialized = GetSerializedSDTName(sdt, level);
            return Artech.Genexus.Common.Helpers.Variables.Sdt(variableName, serialized);
        }

        public static string GetSerializedSDTName(SDT sdt, string level)
        {
            // A non-empty level is joined with a dot: SDT Customer with level Item gives
            // Customer.Item in the root module, or Customer.Item followed by a comma, a space and
            // the module's qualified name elsewhere. A null or empty level names the whole SDT.
            if (!string.IsNullOrEmpty(level))
            {
                if (!sdt.Module.IsRoot)
                    return $"{sdt.Name}.{level}, {sdt.Module?.QualifiedName}";
                else
                    return $"{sdt.Name}.{level}";
            }
            if (!sdt.Module.IsRoot)
                return $"{sdt.Name}, {sdt.Module?.QualifiedName}";
            else
                return $"{sdt.Name}";
        }

        public static string GetSerializedTransactionName(Transaction sdt, string level)
        {
            if (!string.IsNullOrEmpty(level))
            {
                if (!sdt.Module.IsRoot)
                    return $"{sdt.Name}.{level}, {sdt.Module?.QualifiedName}";
                else
                    return $"{sdt.Name}.{level}";
            }
            if (!sdt.Module.IsRoot)
                return $"{sdt.Name}, {sdt.Module?.QualifiedName}";
            else
                return $"{sdt.Name}";
        }

        public static string DefineVariableAsSDTCollection(string variableName, SDT sdt)
        {
            var properties = new System.Collections.Generic.Dictionary<string, object>();
            // The AttCollection flag goes to the Variables helper together with the SDT name,
            // which has no level.
            properties["AttCollection"] = true;
            return Artech.Genexus.Common.Helpers.Variables.Sdt(variableName, GetSerializedSDTName(sdt, null), properties);
        }
    }
}
