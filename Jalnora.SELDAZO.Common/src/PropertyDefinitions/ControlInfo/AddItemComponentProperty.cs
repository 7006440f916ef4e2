/*
 * Declares an abstract reference property, stored under NewItemComponent, that can point only to a
 * web panel or transaction object. The control-info proxy passed in by the subclass goes straight
 * to the visibility resolver, so subclasses choose how control information is reached.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class AddItemComponentProperty : KBObjectReferenceProperty
    {
        public const string Name = "NewItemComponent";

        protected AddItemComponentProperty(IControlInfoResolverProxy proxy) : base(Name, "Add item component")
        {
            // The component may be a web panel or a transaction; the parameters resolver hides
            // parameters for a transaction.
            ObjectTypes = new Guid[] {ObjClass.WebPanel, ObjClass.Transaction};
            ReturnDefault = ReturnDefaultOption.WhenInvisible;
            Category = "item\\Dynamic combo box LanviRa";
            // The proxy is not kept in a field; only the resolver holds it, so visibility depends
            // on what that resolver reads through it.
            VisibleResolver = new AddItemPropertiesResolver(proxy);
        }
    }
}
