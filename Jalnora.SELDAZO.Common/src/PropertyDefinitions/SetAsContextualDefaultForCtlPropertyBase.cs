/*
 * Defines an abstract attribute-reference property for dynamic combo-box controls. Its visibility,
 * read-only state and default are all computed from sibling properties that each subclass supplies
 * through abstract accessors. The three nested resolvers call back into the owning instance:
 * visibility feeds read-only, and read-only gates the default. All three report the same
 * dependency keys, so the framework re-evaluates them together when one of those properties
 * changes.
 */
using System;
using System.Linq;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Common.Location;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using LanviRa.Utils.PropertiesDefinition;
using ControlTypeProperty = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty;
using ItemDescriptionsProperty = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemDescriptionsProperty;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Combo-box variant: visible only for search-capable controls with add-item enabled, and
	/// editable only when the add-item component is a transaction.
	/// </summary>
	public abstract class SetAsContextualDefaultForCtlPropertyBase : SetAsContextualDefaultForPropertyBase
    {
        /// <summary>
        /// Each subclass returns the sibling property objects for its own control kind, and every
        /// resolver reads those values only through these accessors.
        /// </summary>
        public abstract IncludeSearchProperty IncludeSearchProperty { get; }
        public abstract EnableAddItemProperty EnableAddItemProperty { get; }
        public abstract AddItemComponentProperty AddItemComponentProperty { get; }
        public abstract ControlTypeProperty ControlTypeProperty { get; }
        public abstract ItemDescriptionsProperty ItemDescriptionsProperty { get; }

        /// <summary>
        /// These keys must match the names of the abstract properties above for default, visibility
        /// and read-only to refresh.
        /// </summary>
        private static readonly string[] dependencies = new[]
        {
            "IncludeSearch",
            "NewItemComponent",
            "ControlType",
            "ItemDescriptions"
        };

        /// <summary>
        /// The base constructor runs first and sets the name, the display name and the
        /// attribute-only reference rules; this constructor then overrides the category and
        /// description.
        /// </summary>
        protected SetAsContextualDefaultForCtlPropertyBase()
        {
            Category = "item\\Dynamic combo box LanviRa";
            Description = "Set the search field value as a default for the referenced attribute. See also " + ContextualDefaultProperty.DisplayName + " property.";

            // Each resolver holds this instance rather than copied values, so every evaluation
            // reads the current property bag.
            DefaultResolver = new MyDefaultResolver(this);
            VisibleResolver = new MyVisibleResolver(this);
            ReadOnlyResolver = new MyReadonlyResolver(this);
        }

        private bool IsVisible(IPropertyBag properties)
        {
            // A control type missing from ControlsWithSearch hides the property even when add-item
            // is enabled, and a control with search but add-item disabled is hidden too.
            return Helpers.Helpers.ControlsWithSearch.Contains(ControlTypeProperty.GetValue(properties)) && EnableAddItemProperty.GetValue(properties);
        }

        /// <summary>
        /// Read-only whenever hidden, or when the add-item reference is empty or does not resolve
        /// to a Transaction.
        /// </summary>
        private bool IsReadOnly(IPropertyBag properties)
        {
            if (IsVisible(properties))
            {
                // A null reference yields null through the ?. operator, and a reference to an
                // object that is not a Transaction also yields null through the as cast; either
                // way the property becomes read-only.
                KBObjectReference addItemObjectReference = AddItemComponentProperty.GetValue(properties);
                Transaction addItemComponent = addItemObjectReference?.GetKBObject(PropertyBag.Model(properties)) as Transaction;
                return addItemComponent == null;
            }
            return true;
        }

        private class MyDefaultResolver : IDefaultResolver
        {
            private readonly SetAsContextualDefaultForCtlPropertyBase m_Owner;
            public MyDefaultResolver(SetAsContextualDefaultForCtlPropertyBase owner)
            {
                this.m_Owner = owner;
            }

            public string[] GetDependencies() { return dependencies; }

            /// <summary>
            /// A default exists only when the item descriptions are attribute-based, the attribute
            /// resolves and the add-item transaction has a contextual default for it; otherwise
            /// null is returned with false.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;
                // IsReadOnly returns only a bool, so the add-item transaction it resolved is
                // fetched again below.
                if (!m_Owner.IsReadOnly(properties))
                {
                    Jalnora.SELDAZO.Common.Types.BasedOnReference itemDescriptions = m_Owner.ItemDescriptionsProperty.GetValue(properties);
                    // A null descriptions value compares unequal to Attribute, so no default is
                    // produced for it either.
                    if(itemDescriptions?.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
                    { 
                    // The key is looked up in the bag's model; a key naming any object that is not
                    // an attribute gives null.
                    Artech.Genexus.Common.Objects.Attribute att = KBObject.Get(PropertyBag.Model(properties), itemDescriptions.ObjKey) as Artech.Genexus.Common.Objects.Attribute;
                    if (att != null)
                    {
                        KBObjectReference addItemObjectReference = m_Owner.AddItemComponentProperty.GetValue(properties);
                        Transaction addItemComponent = addItemObjectReference?.GetKBObject(PropertyBag.Model(properties)) as Transaction;
                        // Example: the attribute and the transaction both resolve, but
                        // HasContextualDefault returns false, so value stays null and the method
                        // returns false.
                        if (addItemComponent != null && ContextualDefault.HasContextualDefault(att, addItemComponent))
                        {
                            // The default is a new reference to the attribute itself, which
                            // matches the attribute-only object types set in the base class.
                            value = new Artech.Architecture.Common.Objects.KBObjectReference(att);
                        }
                    }
                }
            }
                return value != null;
            }
        }

        /// <summary>
        /// Exposes the owner's private IsReadOnly to the framework under the shared dependency
        /// keys.
        /// </summary>
        private class MyReadonlyResolver : IReadOnlyResolver
        {
            private readonly SetAsContextualDefaultForCtlPropertyBase m_Owner;
            public MyReadonlyResolver(SetAsContextualDefaultForCtlPropertyBase owner)
            {
                this.m_Owner = owner;
            }

            public string[] GetDependencies() { return dependencies; }

            public bool IsReadOnly(IPropertyBag properties)
            {
                return m_Owner.IsReadOnly(properties);
            }
        }

        /// <summary>
        /// Exposes the owner's private IsVisible, so a control type or add-item change re-evaluates
        /// visibility only if its key is in the shared list.
        /// </summary>
        private class MyVisibleResolver : IVisibleResolver
        {
            private readonly SetAsContextualDefaultForCtlPropertyBase m_Owner;
            public MyVisibleResolver(SetAsContextualDefaultForCtlPropertyBase owner)
            {
                this.m_Owner = owner;
            }
            public string[] GetDependencies() { return dependencies; }

            public bool IsVisible(IPropertyBag properties)
            {
                return m_Owner.IsVisible(properties);
            }
        }
    }
}
