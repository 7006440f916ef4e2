/*
 * Describes a context variable: its name, variable name, the Procedure that loads it together with
 * that procedure's name, and its KBObject type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using System;

namespace Jalnora.SELDAZO.Common.Entities
{
    public interface IContextVariable
    {
        string Name { get; }
        string VariableName { get; }
        Procedure LoadProcedure { get; }
        string LoadProcedureName { get; }
        KBObject Type { get; }
    }
}
