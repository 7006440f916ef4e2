/*
 * Defines property descriptors for a property-bag framework, several of which build their single
 * shared Instance in a static constructor. The installation-status property stores its value,
 * saves the model when that value changes, and derives its default from whether general settings
 * are saved. The contextual-default classes work as a pair: a static Validate checks that an
 * attribute belongs to a transaction and has a contextual default there. For controls, nested
 * resolvers derive the default, read-only and visible states from the control type, the add-item
 * flag, the item descriptions and the add-item component.
 */
using System;
using System.Linq;
using Artech.Architecture.UI.Framework.EnvironmentTreeBooster;
using Artech.Architecture.UI.Framework.Studio;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    internal class GeneralSettingsComboSelectorCaptionProperty : Property<string>
    {
        static GeneralSettingsComboSelectorCaptionProperty()
        {
            Instance = new GeneralSettingsComboSelectorCaptionProperty();
        }
    }

    #region LanviRa Installation status

    public class LanviRaInstallationStatusProperty : Property<LanviRaStatus>
    {
        public override void SetValue(IPropertyBag kbobject, LanviRaStatus value)
        {
            // The value is stored only when it differs from the current one, so setting the same
            // status again never triggers a model save.
            if (GetValue(kbobject) != value)
            {
                base.SetValue(kbobject, value);
                KBModel model = kbobject as KBModel;
                if (model != null)
                {
                    // Only a bag that is itself a KBModel is persisted here; any other bag just
                    // keeps the new value in memory.
                    model.Save();
                }
            }
        }

        static LanviRaInstallationStatusProperty()
        {
            Instance = new LanviRaInstallationStatusProperty();
        }

        #region LocalDefaultResolver class

        class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The status is never left unset: it reads Installed once general settings are
                // saved for the bag's model, and NotInstalled otherwise, and the method always
                // returns true.
                value = ((K2BGeneralSettings.IsSaved(PropertyBag.Model(properties))) ? LanviRaStatus.Installed : LanviRaStatus.NotInstalled);
                return true;
            }

            public string[] GetDependencies()
            {
                return null;
            }
        }

        #endregion
    }

    #endregion

    #region SetAsContextualDefaultForPropertyBase

    public abstract class SetAsContextualDefaultForPropertyBase : KBObjectReferenceProperty
    {
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which adds one error at the
        /// given position and returns false. A missing transaction is therefore reported even when
        /// the attribute is also missing.
        /// </summary>
        public static bool Validate(Attribute att, Transaction trn, IPosition position, OutputMessages output)
        {
            TransactionAttribute attInTrn = null;

            if (trn == null)
            {
                output.Add(new OutputError(string.Format(Messages.CannotDetermineRelatedTransaction), MessageLevel.Error, position));
                return false;
            }

            if (att == null)
            {
                output.Add(new OutputError(string.Format(Messages.ReferencedAttributedDoesNotExist), MessageLevel.Error, position));
                return false;
            }

            // A null result here means the attribute exists in the model but is not part of this
            // transaction's structure.
            attInTrn = trn.Structure.GetAttribute(att);

            if (attInTrn == null)
            {
                output.Add(new OutputError(string.Format(Messages.AttributeNotInTransaction, att.QualifiedNameString, trn.QualifiedNameString), MessageLevel.Error, position));
                return false;

            }
            // Even an attribute that is in the transaction fails unless its ContextualDefault
            // property is set in the transaction.
            if (!ContextualDefaultProperty.Instance.GetValue(attInTrn.Properties))
            {
                output.Add(new OutputError(string.Format(Messages.AttributeWithoutContextualDefaultInTransaction, att.QualifiedNameString, trn.QualifiedNameString), MessageLevel.Error, position));
                return false;
            }

            return true;
        }
    }

    #endregion

    #region SetAsContextualDefaultForCtlPropertyBase

    public abstract partial class SetAsContextualDefaultForCtlPropertyBase : SetAsContextualDefaultForPropertyBase
    {
        #region MyDefaultResolver class

        partial class MyDefaultResolver : IDefaultResolver
        {
            public MyDefaultResolver(SetAsContextualDefaultForCtlPropertyBase owner)
            {
                m_Owner = owner;
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }

            /// <summary>
            /// Offers a default only when every step succeeds: the property is editable, the item
            /// descriptions are based on an attribute, and that attribute resolves. The add-item
            /// component must also resolve to a Transaction. Any failure returns false with value
            /// null.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                Attribute att = null;
                Transaction trn = null;
                value = null;

                // IsReadOnly is also true whenever the property is hidden, so hidden properties
                // never receive a default.
                if (m_Owner.IsReadOnly(properties))
                    return false;

                if ((m_Owner.ItemDescriptionsProperty.GetValue(properties) == null) || (m_Owner.ItemDescriptionsProperty.GetValue(properties).BasedOn != BasedOnType.Attribute))
                    return false;

                att = Jalnora.Architecture.Common.Objects.KBObject.Get(PropertyBag.Model(properties), m_Owner.ItemDescriptionsProperty.GetValue(properties).ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                if (att == null)
                    return false;

                if (m_Owner.AddItemComponentProperty.GetValue(properties) != null)
                    trn = m_Owner.AddItemComponentProperty.GetValue(properties).GetKBObject(PropertyBag.Model(properties)) as Transaction;
                if (trn == null)
                    return false;

                // With a resolved attribute and transaction, the default is a reference to that
                // attribute only if it has a contextual default in that transaction; otherwise
                // false is returned.
                if (ContextualDefault.HasContextualDefault(att, trn))
                    value = new KBObjectReference(att);

                return value != null;
            }
        }

        #endregion

        #region MyReadonlyResolver class

        partial class MyReadonlyResolver : IReadOnlyResolver
        {
            public MyReadonlyResolver(SetAsContextualDefaultForCtlPropertyBase owner)
            {
                m_Owner = owner;
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }

            /// <summary>
            /// Delegates to the owner's private check, which the nested class can reach because it
            /// is declared inside the owner.
            /// </summary>
            public bool IsReadOnly(IPropertyBag properties)
            {
                return m_Owner.IsReadOnly(properties);
            }
        }

        #endregion

        #region MyVisibleResolver class

        partial class MyVisibleResolver : IVisibleResolver
        {
            public MyVisibleResolver(SetAsContextualDefaultForCtlPropertyBase owner)
            {
                m_Owner = owner;
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }

            /// <summary>
            /// Delegates to the owner's private visibility check, in the same way as the read-only
            /// resolver.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                return m_Owner.IsVisible(properties);
            }
        }

        #endregion


        static SetAsContextualDefaultForCtlPropertyBase()
        {
            // The default, read-only and visible resolvers all report this one shared list of
            // property names through GetDependencies.
            dependencies = new string[] { "IncludeSearch", "NewItemComponent", "ControlType", "ItemDescriptions" };
        }

        private bool IsVisible(IPropertyBag properties)
        {
            // Visible only when both hold: the control type is in the search-capable list, and
            // adding items is enabled.
            return ((Helpers.Helpers.ControlsWithSearch.Contains(ControlTypeProperty.GetValue(properties))) &&
                    (EnableAddItemProperty.GetValue(properties)));
        }

        /// <summary>
        /// Editable only when the property is visible and the add-item component resolves to a
        /// Transaction. A hidden property, a missing component, or one that is some other object
        /// type all make it read-only.
        /// </summary>
        private bool IsReadOnly(IPropertyBag properties)
        {
            if (IsVisible(properties))
            {
                if (AddItemComponentProperty.GetValue(properties) == null)
                    return true;
                Transaction trn = AddItemComponentProperty.GetValue(properties).GetKBObject(PropertyBag.Model(properties)) as Transaction;
                return (trn == null);
            }
            else
            {
                return (true);
            }
        }
    }
    #endregion

    #region IncludeGenericFilterPropertyBase

    public abstract class IncludeGenericFilterPropertyBase : Property<bool>
    {
    }

    #endregion

    public class DisplayUserActivityProperty : UserActivityPropertyBase
    {
        #region Constructor(s)

        /// <summary>
        /// The private constructor leaves the static constructor as the only way to create an
        /// instance. It passes the property's name and its display caption to the base class.
        /// </summary>
        private DisplayUserActivityProperty() : base("UserActivityDisplay", "Display user activity") { }

        #endregion

        static DisplayUserActivityProperty()
        {
            Instance = new DisplayUserActivityProperty();
        }
    }

    public class EntitySecurityNameProperty : EntitySecurityNamePropertyBase
    {
        private static EntitySecurityNameProperty instance;
        public static EntitySecurityNameProperty Instance
        {
            get
            {
                // Returns the single instance that the static constructor creates before any
                // static member is used.
                return (EntitySecurityNameProperty.instance);
            }
        }

        protected EntitySecurityNameProperty()
          : base()
        {
            // A new instance starts with an empty string as its default value rather than null.
            this.DefaultValue = string.Empty;
        }

        static EntitySecurityNameProperty()
        {
            EntitySecurityNameProperty.instance = new EntitySecurityNameProperty();
        }
    }
}
