/*
 * Describes one object to create: ShouldGenerateObject reports whether to create it, the getters
 * supply name, class Guid, variables, rules, source and web form text, and SetProperties receives
 * the generated KBObject.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Interop
{
    public interface IObjectGenerator
    {
        string Id { get; }
        bool ShouldGenerateObject();
        string GetObjectName();
        Guid GetObjectClass();
        IEnumerable<VariableDefinition> GetVariables();
        string GetRules();
        string GetSource();
        string GetWebForm();
        void SetProperties(KBObject generatedObject);
    }
}
