using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    /// <summary>
    /// Produces the source and parameters of generated methods.
    /// </summary>
    public interface IMethodsGenerator
    {
        string GetMethod(MethodDefAttribute method);

        string GetMethodParameters(MethodDefAttribute method);

        /// <summary>
        /// When this returns true, the parameters written by the user are kept over the generated
        /// ones.
        /// </summary>
        bool KeepUserParameters(MethodDefAttribute method);

    }

    /// <summary>
    /// Adds methods defined at runtime to the ones declared through attributes.
    /// </summary>
    public interface IDynamicMethodsGenerator : IMethodsGenerator
    {
        /// <summary>
        /// Gets the dynamic methods to process.
        /// </summary>
        /// <returns>An array of MethodDefAttribute </returns>
        ICollection<MethodDefAttribute> GetDynamicMethods();
    }
}
