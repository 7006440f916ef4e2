using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Caption for new items, computed by its own resolver when an item is created rather than
    /// typed by the user; it is not indexed by the primary property.
    /// </summary>
    public abstract class AddItemCaptionProperty : Property<string>
    {
        #region Methods

            #region Protected

                /// <summary>
                /// Obtiene el objeto que resuelve como calcular el valor de la propiedad al momento crear un <see cref="KBObjectReference"/>
                /// </summary>
                /// <returns>Retorna el objeto que resuelve el valor de la propiedad. Devuelve null si no se especifica u objeto.</returns>
                protected override IAddItemPropertiesResolver GetAddItemPropertiesResolver()
                {
                    // A fresh resolver bound to this property instance is returned on every call,
                    // so no resolver state is shared between properties.
                    return new AddItemCaptionPropiertyResolver(this);
                }

                /// <summary>
                /// Determina si el <see cref="IAddItemPropertiesResolver"/> debe ser invocado en la creación de los objetos del tipo
                /// seleccionado por el usuario. 
                /// </summary>
                /// <returns>true si es un objeto a invocar cuando se crea un nuevo item; false en caso contrario.</returns>
                protected override bool GetIsAddItemPropertiesResolver()
                {
                    // Always true: without it the resolver above would never run when a new item
                    // of the selected type is created.
                    return true;
                }

                /// <summary>
                /// Determina si la propiedad será indexada por la propiedad primaria
                /// </summary>
                /// <returns>true si se indexa; false en caso contrario</returns>
                protected override bool GetIndexedResolver()
                {
                    // Always false, so the caption is kept as a single value and not indexed by
                    // the primary property.
                    return false;
                }

            #endregion

        #endregion
    }
}
