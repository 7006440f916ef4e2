/*
 * Declares the property that holds the parameters passed to the data provider defining image
 * regions. It adds nothing to its base type except the property's name.
 */
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Enums;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using LanviRa.Utils;
using Artech.Genexus.Common;

using Artech.Genexus.Common.Attributes;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Location;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects.Revolution;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa;
using Artech.Common.Properties;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{ 
    public abstract class ImageRegionsDefinitionDataproviderParametersProperty : Property<Jalnora.Genexus.Common.CustomTypes.ObjectParametersType>
    {
        /// <summary>
        /// Runs once, before this type is first used, and stores the name that identifies this
        /// property, whose values are ObjectParametersType.
        /// </summary>
        static ImageRegionsDefinitionDataproviderParametersProperty()
        {
            PropertyName = "ImageRegionsDefinitionDataproviderParameters";
        }
    }
}
