using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Objects.Images;
using Artech.Udm.Framework.References;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Item images given as a plain string when items come from a data provider, in place of a
    /// based-on reference.
    /// </summary>
    public abstract class DataproviderItemImagesProperty : Property<string>
    {
        #region Methods

            /// <summary>
            /// Obtiene el objeto que determina si la propiedad debe ser visible
            /// </summary>
            /// <returns>Retorna el objeto que determina la resolucion de visibilidad. Devuelve null si no se especifica ninguno.</returns>
            protected override IPropertyVisible GetVisibleResolver()
            {
                // Depends on IncludeDataProviderItemImagesProperty, which is a different flag from
                // the one ItemImagesProperty uses.
                return new DependantPropertyVisibleResolver()
                                            .DependsOn(Host, this, p => p.IncludeDataProviderItemImagesProperty);
            }
        #endregion
    }
}
