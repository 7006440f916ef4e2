using System;
using Artech.Common.Collections;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Architecture.Common;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Abstract class that must be inherited by the packages providing arguments to pattern.
    /// Pattern will request always one argument per parameter, so the method GetArguments() 
    /// must return an argument per parameter.
    /// </summary>
    public abstract class CommonArgument: IValue   
    {
        /// <summary>
        /// Gets the value of the argument as a string
        /// </summary>
        /// <returns>String representing the value of this argument</returns>
        public abstract string GetValue();
    }
}
