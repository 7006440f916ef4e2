/*
 * Wraps a variables part to look up, create, copy and remove variables by name, matching names
 * case-insensitively. Most instance methods delegate to static overloads that take the part
 * explicitly, so callers holding only a part can use the same logic. GetOrCreate is the usual path
 * for adding, so adding a name that already exists updates the existing variable. Unused variables
 * are found by checking every non-standard variable against the references reported by the owning
 * object's parts. Helpers also read variable declarations from exported XML and set descriptions
 * to a shared default.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using System.Xml;
using LanviRa.Utils.Helpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace LanviRa.Utils
{
    public class Variables
    {
        /// <summary>
        /// Shared value that every SetDefaultDescription overload assigns, whether to a Variable, a
        /// VariableDefinition or a property dictionary.
        /// </summary>
        public static readonly string DefaultDescription = string.Empty;
        public VariablesPart Part { get; }
        private Artech.Architecture.Common.Objects.KBModel Model
        {
            get { return this.Part.Model; }
        }
        public Variables(VariablesPart variablesPart)
        {
            this.Part = variablesPart;
        }
        /// <summary>
        /// Unlike the part constructor, this one rejects an object whose parts yield no variables
        /// part.
        /// </summary>
        public Variables(Artech.Architecture.Common.Objects.KBObject kbobject) :
            this(kbobject.Parts.Get<Artech.Genexus.Common.Parts.VariablesPart>())
        {
            if (this.Part == null)
                throw new ArgumentException(kbobject.Name + " does not have Variables");
        }
        public Variable GetOrCreate(string name)
        {
            return GetOrCreate(name, Part);
        }
        public Variable GetByName(string name)
        {
            return GetByName(name, Part);
        }
        public void Clear()
        {
            this.Part.Clear();
        }

        public void Add(string name, string dataType)
        {
            // GetOrCreate runs before parsing, so the variable stays in the part even when the
            // data type is rejected and only the error is reported.
            if (!Artech.Genexus.Common.Types.DataType.ParseInto(this.Model, dataType, this.GetOrCreate(name)))
            {
                SELDAZOOutput.InternalError(string.Format("Variable '{0}' has an invalid data type '{1}'.", name, dataType));
            }
        }
        public void Add(VariableDefinition usedVariable)
        {
            usedVariable.AddTo(this.Part);
        }
        public Variable Add(string name, KBObject basedOn)
        {
            var @var = this.GetOrCreate(name);
            // Any other kind of object still leaves a newly created or existing variable, just
            // without a base.
            if (basedOn is Attribute)
            {
                @var.AttributeBasedOn = (Attribute)basedOn;
            }
            else if (basedOn is Domain)
            {
                @var.DomainBasedOn = (Domain)basedOn;
            }
            return @var;
        }
        public Variable Add(Artech.Genexus.Common.Variable var)
        {
            var variable = this.GetOrCreate(var.Name);
            // Copies every property by name onto the target variable; properties the source lacks
            // keep their current values.
            foreach (Artech.Common.Properties.Property property in var.Properties)
            {
                variable.SetPropertyValue(property.Name, property.Value);
            }
            return variable;
        }
        public VariableDefinition Add(Attribute att)
        {
            // The variable takes the attribute's name, and the returned definition is built from
            // the attribute rather than read back from the part.
            this.GetOrCreate(att.Name).AttributeBasedOn = att;
            return new VariableDefinition(att);
        }
        private void Add(string name, Attribute att)
        {
            this.GetOrCreate(name).AttributeBasedOn = att;
        }
        public void Add(string name, Domain dom)
        {
            this.GetOrCreate(name).DomainBasedOn = dom;
        }

        public void Remove(string name)
        {
            // A missing name is silently ignored.
            Variable variable = GetByName(name);
            if (variable != null)
            {
                Part.Variables.Remove(variable);
            }
        }
        public void Remove(VariableDefinition var)
        {
            Remove(var.NameNoAmp);
        }
        public static Variable GetOrCreate(string name, VariablesPart m_variables)
        {
            // Comparing lowered names makes "&Total" lookups match "total" or "TOTAL", so one part
            // never gets two variables differing only in case through this method.
            Variable var = m_variables.Variables.Find(x => x.Name.ToLower() == name.ToLower());
            if (var == null)
            {
                // New variables are attached to the part right away, so a later GetByName finds
                // them.
                var = new Variable(m_variables) { Name = name };
                m_variables.Add(var);
            }
            return var;
        }
        public static Variable GetById(int id, VariablesPart m_variables)
        {
            return m_variables.Variables.Find(x => x.Id == id);
        }
        public static Variable GetByName(string name, VariablesPart m_variables)
        {
            return m_variables.Variables.Find(x => x.Name.ToLower() == name.ToLower());
        }

        public void CopyTo(VariablesPart target)
        {
            Copy(Part, target);
        }
        public static void Copy(VariablesPart from, VariablesPart to)
        {
            foreach (Variable var in from.Variables)
            {
                // Standard variables are never copied; other variables replace any target variable
                // of the same name, compared case-insensitively.
                if (!var.IsStandard)
                {
                    Variable existing = GetByName(var.Name, to);
                    if (existing != null)
                    {
                        to.Variables.Remove(existing);
                    }
                    // A new Variable is built for the target part with the source's definition,
                    // so the two parts do not share an instance.
                    to.Variables.Add(var.Clone(to));
                }
            }
        }

        public void RemoveUnused()
        {
            RemoveUnused(Part);
        }
        public static void RemoveUnused(VariablesPart variablesPart)
        {
            // The references are enumerated lazily, so they are materialized once here instead of
            // being recomputed for each variable checked.
            var referencedVariables = new List<VariableReference>(GetReferencedVariables(variablesPart.KBObject));
            var variablesToRemove = new List<Variable>();
            foreach (var variable in variablesPart.Variables)
            {
                if (!variable.IsStandard && referencedVariables
                        .FirstOrDefault(x => Strings.EqualsIgnoreCase(x.Name, variable.Name)) == null)
                {
                    variablesToRemove.Add(variable);
                }
            }
            // Removals are collected first so the collection being iterated is not changed during
            // the loop.
            foreach (var variable in variablesToRemove)
            {
                variablesPart.Remove(variable);
            }
        }
        public static void RemoveUnused(VariablesPart variablesPart, Variable var)
        {
            RemoveUnused(variablesPart, new List<VariableReference>(GetReferencedVariables(variablesPart.KBObject)), var);
        }
        /// <summary>
        /// Lets a caller that checks many variables compute the references once and pass them in; a
        /// null or standard variable is left untouched.
        /// </summary>
        public static void RemoveUnused(VariablesPart variablesPart, IEnumerable<VariableReference> referencedVariables, Variable var)
        {
            if (var == null || var.IsStandard)
                return;
            if (referencedVariables.FirstOrDefault(x => x.Name.Equals(var.Name, StringComparison.InvariantCultureIgnoreCase)) != null)
                return;
            variablesPart.Remove(var);
        }

        public static void CheckSDTVariablesFromXPZ(VariablesPart variablesPart, XmlNode doc)
        {
            foreach (XmlNode node in doc.SelectNodes(".//Part[@type='e4c4ade7-53f0-4a56-bdfd-843735b66f47']/Variable"))
            {
                // Takes the Value of the Property whose Name is "Name"; a missing node gives null
                // and the node is skipped.
                string variableName = node.SelectSingleNode(".//Property/Name[text() = 'Name']/parent::Property/Value")?.InnerText;
                string variableDataType = node.SelectSingleNode(".//Property/Name[text() = 'ATTCUSTOMTYPE']/parent::Property/Value")?.InnerText;
                // Only variables whose custom type starts with "sdt", in any case, are added.
                if (!string.IsNullOrEmpty(variableName) && !string.IsNullOrEmpty(variableDataType) &&
                    variableDataType.StartsWith("sdt", StringComparison.InvariantCultureIgnoreCase))
                {
                    // For example, a type value of "sdt:Customer" becomes "Customer" before the
                    // definition is added.
                    VariableDefinition varDef = new VariableDefinition(variableName, variableDataType.Replace("sdt:", ""));
                    varDef.AddTo(variablesPart);
                }
            }
        }
        /// <summary>
        /// An iterator, so nothing is read until the result is enumerated; it yields the references
        /// of each part that exposes them, in part order.
        /// </summary>
        public static IEnumerable<VariableReference> GetReferencedVariables(Artech.Architecture.Common.Objects.KBObject kbobject)
        {
            foreach (KBObjectPart part in kbobject.Parts)
            {
                var hasVarRef = part as Artech.Genexus.Common.IHasVariableReferences;
                if (hasVarRef != null)
                {
                    foreach (var reference in hasVarRef.GetReferencedVariables())
                    {
                        yield return reference;
                    }
                }
            }
        }
        public static Variable SetDefaultDescription(Variable var)
        {
            var.Description = DefaultDescription;
            return var;
        }
        /// <summary>
        /// Both overloads create the variable with the default description but leave adding it to
        /// the part to the caller.
        /// </summary>
        public static Variable NewVariableWithEmptyDescription(Artech.Genexus.Common.Parts.VariablesPart variables)
        {
            return SetDefaultDescription(new Variable(variables));
        }
        public static Variable NewVariableWithEmptyDescription(Artech.Genexus.Common.Parts.VariablesPart variables, string name)
        {
            return SetDefaultDescription(new Variable(name, variables));
        }
        public static VariableDefinition SetDefaultDescription(VariableDefinition var)
        {
            var.Description = DefaultDescription;
            return var;
        }
        public static Dictionary<string, object> SetDefaultDescription(Dictionary<string, object> properties)
        {
            properties["Description"] = DefaultDescription;
            return properties;
        }
        public static string RemoveAmpersand(string variableName)
        {
            // "&Count" becomes "Count", a single leading ampersand is removed, and null, empty or
            // names without one come back unchanged.
            if (string.IsNullOrEmpty(variableName) || variableName[0] != '&') return variableName;
            return variableName.Substring(1);
        }
    }
}
