using LanviRa.Utils;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Invite text for the search field; it only matters when a search field is included.
    /// </summary>
    public abstract class SearchFieldInviteMessageProperty : Property<string>
    {
        #region Methods

            /// <summary>
            /// Obtiene el objeto que determina si la propiedad debe ser visible
            /// </summary>
            /// <returns>Retorna el objeto que determina la resolucion de visibilidad. Devuelve null si no se especifica ninguno.</returns>
            protected override IPropertyVisible GetVisibleResolver()
            {
                // Shown only while IncludeSearch is set on the same host, so turning the search
                // off hides this text.
                return new DependantPropertyVisibleResolver()
                                            .DependsOn(Host, this, p=>p.IncludeSearch);
            }

        #endregion
    }
}
