/*
 * Declares an abstract property holding a based-on reference, grouped under the item datasource
 * category. Its behavior comes from a single resolver that the subclass passes in.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using Artech.Genexus.Common;
using LanviRa.Utils;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ItemValuesProperty : Property<BasedOnReference>
    {
        public static readonly string PropertyName = "ItemValues";

        /// <summary>
        /// One resolver supplies visibility, default and validation, keeping all three consistent.
        /// </summary>
        protected ItemValuesProperty(ItemValueFromAttributesVisibleResolver resolver) : base(PropertyName, PropertyName)
        {
            Category = "item\\Datasource";
            // The description is fixed English text and is not looked up from resources.
            Description = "Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.";
            // The same instance fills all three roles, so any state it keeps is shared by the
            // visibility, default and validation calls.
            VisibleResolver = resolver;
            DefaultResolver = resolver;
            ValidResolver = resolver;
        }
    }
}
