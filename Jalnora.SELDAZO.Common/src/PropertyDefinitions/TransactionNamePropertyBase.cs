/*
 * Abstract string base for transaction-name properties. It holds a static dependency list that
 * starts with the security property's name.
 */
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Design;
using Artech.Common.Framework.Design.Properties;
using Artech.Common.Objects.Properties;
using Artech.Common.Properties;
using Artech.Common.Properties.Resolvers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Providers;
using System.Drawing.Design;
using Artech.Common.Framework.Services;
using Artech.Architecture.Common.Services;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class TransactionNamePropertyBase : Property<string>
    {
        private static readonly string[] baseDependencies;

        /// <summary>
        /// Returns the same array instance each time, so callers that extend it copy it first.
        /// </summary>
        protected static string[] BaseDependencies { get { return baseDependencies; } }
        
        static TransactionNamePropertyBase()
        {
            // Reading `SecurityProperty.Instance` here forces that class's static initialization
            // to run first.
            baseDependencies = new string[] { SecurityProperty.Instance.Name }; 
        }
    }
}
