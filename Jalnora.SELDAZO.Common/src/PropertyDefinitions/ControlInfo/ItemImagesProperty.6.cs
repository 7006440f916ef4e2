using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Language.Services.BasedOn;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Images;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Source of the item images, given as a based-on reference.
    /// </summary>
    public abstract class ItemImagesProperty : Property<BasedOnReference>
    {
        #region Methods

            /// <summary>
            /// Obtiene el objeto que determina si la propiedad debe ser visible
            /// </summary>
            /// <returns>Retorna el objeto que determina la resolucion de visibilidad. Devuelve null si no se especifica ninguno.</returns>
            protected override IPropertyVisible GetVisibleResolver()
            {
                // Shown only while the host's IncludeItemImagesProperty is set; the value is kept
                // when the property is hidden.
                return new DependantPropertyVisibleResolver()
                                            .DependsOn(Host, this, p => p.IncludeItemImagesProperty);
            }
        #endregion
    }
}
