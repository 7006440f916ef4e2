using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.Resolvers
{
    // Default resolver utilizado para cargar la referencia del procedimiento que crea
    // un resumen del filtro
    internal class DefaultSummaryGeneratorResolver : IDefaultResolver
    {
        /// <summary>
        /// Points to the procedure SELDAZOGetFiltersSummary when it exists, otherwise null. Either
        /// way true is returned.
        /// </summary>
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            Procedure procedure = null;

            KBModel model = ResolverHelper.GetModel(properties);
            if (model != null)
            {
                procedure = Procedure.Get(model, new QualifiedName("SELDAZOGetFiltersSummary"));
            }

            if (procedure != null)
            {
                value = new KBObjectReference(procedure.Key);
            }
            else
            {
                value = null;
            }

            return true;
        }

        public string[] GetDependencies()
        {
            // The empty dependency list means this default is never recomputed when other
            // properties change.
            return new string[]{};
        }
    }
}
