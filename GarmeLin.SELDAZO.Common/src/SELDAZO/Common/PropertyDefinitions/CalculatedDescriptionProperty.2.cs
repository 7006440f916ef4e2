/*
 * Offers one shared CalculatedDescriptionProperty by subclassing the library property of the same
 * name and overriding nothing, so all of its rules come from the base type.
 */
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects.Panels;
using Jalnora.Genexus.Common.Types;

using Jalnora.SELDAZO.Common.ObjectMappingInfo;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common;

using GarmeLin.SELDAZO.Common.Helpers;

using Jalnora.Common.Helpers.TypeConvertion;
using Jalnora.SELDAZO.SELDAZOCommon;
using Jalnora.SELDAZO.SELDAZOCommon.Exceptions;
using Jalnora.Udm.Framework;
using Jalnora.Common.Classes.Types;
using Jalnora.Genexus.Common.Parts.Attributes;
using Jalnora.Genexus.Common.Collections;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class CalculatedDescriptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.CalculatedDescriptionProperty
    {
        /// <summary>
        /// Holds the only instance this class creates. The field is private and assigned once, so
        /// callers must go through Instance.
        /// </summary>
        private static CalculatedDescriptionProperty instance;

        static CalculatedDescriptionProperty()
        {
            instance = new CalculatedDescriptionProperty();
        }

        /// <summary>
        /// A static member of this subclass, so code written against this class name receives the
        /// subclass object.
        /// </summary>
        public static CalculatedDescriptionProperty Instance { get { return instance; } }
    }
}
