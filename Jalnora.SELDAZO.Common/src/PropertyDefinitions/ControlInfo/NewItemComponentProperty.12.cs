using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects.ExternalObjects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Reference to the component a new item opens, filled in by its resolver when the item is
    /// created.
    /// </summary>
    public abstract class NewItemComponentProperty : Property<KBObjectReference>
    {
        #region Methods

            #region Protected

                /// <summary>
                /// Obtiene el objeto que resuelve como calcular el valor de la propiedad al momento crear un <see cref="KBObjectReference"/>
                /// </summary>
                /// <returns>Retorna el objeto que resuelve el valor de la propiedad. Devuelve null si no se especifica u objeto.</returns>
                protected override IAddItemPropertiesResolver GetAddItemPropertiesResolver()
                {
                    // Each call builds a new resolver that holds this property, so the resolver
                    // reads this instance's settings, including ObjectTypes.
                    return new NewItemComponentPropiertyResolver(this);
                }

                /// <summary>
                /// Determina si el <see cref="IAddItemPropertiesResolver"/> debe ser invocado en la creación de los objetos del tipo
                /// seleccionado por el usuario. 
                /// </summary>
                /// <returns>true si es un objeto a invocar cuando se crea un nuevo item; false en caso contrario.</returns>
                protected override bool GetIsAddItemPropertiesResolver()
                {
                    // Always true; returning false would leave the component reference unresolved
                    // when a new item is created.
                    return true;
                }

                /// <summary>
                /// Determina si la propiedad será indexada por la propiedad primaria
                /// </summary>
                /// <returns>true si se indexa; false en caso contrario</returns>
                protected override bool GetIndexedResolver()
                {
                    // Always false: the reference is a single value, not one per primary property
                    // value.
                    return false;
                }

                /// <summary>
                /// Setea lo guids de las partes que se considerarán al momento de seleccionar el objeto.
                /// </summary>
                /// <param name="objectTypes">Guids de las partes que se considerarán al momento de seleccionar el objeto</param>
                protected override void SetObjectTypes(Guid[] objectTypes)
                {
                    // Stores the given guids unchanged, so they limit which objects the selector
                    // offers; a null or empty array is passed on as it stands.
                    ObjectTypes = objectTypes;
                }

            #endregion

        #endregion
    }
}
