using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Abstractions;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Expressions;
using LanviRa.Utils.KBFrameworkExtensions;
using System;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Parameters passed to the new item component, resolved when the item is created alongside
    /// NewItemComponentProperty.
    /// </summary>
    public abstract class NewItemComponentParametersProperty : Property<ObjectParametersType>
    {
        #region Methods

            #region Protected

                /// <summary>
                /// Obtiene el objeto que resuelve como calcular el valor de la propiedad al momento crear un <see cref="KBObjectReference"/>
                /// </summary>
                /// <returns>Retorna el objeto que resuelve el valor de la propiedad. Devuelve null si no se especifica u objeto.</returns>
                protected override IAddItemPropertiesResolver GetAddItemPropertiesResolver()
                {
                    // A new resolver bound to this instance is created per call, so it reads this
                    // property's own ObjectTypes.
                    return new NewItemComponentParametersPropiertyResolver(this);
                }

                /// <summary>
                /// Determina si el <see cref="IAddItemPropertiesResolver"/> debe ser invocado en la creación de los objetos del tipo
                /// seleccionado por el usuario. 
                /// </summary>
                /// <returns>true si es un objeto a invocar cuando se crea un nuevo item; false en caso contrario.</returns>
                protected override bool GetIsAddItemPropertiesResolver()
                {
                    // Always true, so the parameters are filled in as soon as a new item is
                    // created instead of staying empty.
                    return true;
                }

                /// <summary>
                /// Determina si la propiedad será indexada por la propiedad primaria
                /// </summary>
                /// <returns>true si se indexa; false en caso contrario</returns>
                protected override bool GetIndexedResolver()
                {
                    // Always false; the parameter list is one value and is not indexed by the
                    // primary property.
                    return false;
                }

                /// <summary>
                /// Setea lo guids de las partes que se considerarán al momento de seleccionar el objeto.
                /// </summary>
                /// <param name="objectTypes">Guids de las partes que se considerarán al momento de seleccionar el objeto</param>
                protected override void SetObjectTypes(Guid[] objectTypes)
                {
                    // The guids are stored as given and restrict which objects can be picked;
                    // there is no check for null, empty or duplicate entries.
                    ObjectTypes = objectTypes;
                }

            #endregion

        #endregion
    }
}
