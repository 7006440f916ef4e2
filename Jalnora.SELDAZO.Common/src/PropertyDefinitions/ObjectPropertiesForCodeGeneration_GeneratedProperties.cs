/*
 * Defines property descriptors for a code-generation object model: a boolean filter flag,
 * per-operation user-activity text properties, entity security name properties, and a
 * contextual-default property for controls. Concrete properties are singletons built once in
 * static constructors and read through Instance. The contextual-default property passes decisions
 * to three nested resolvers that share one dependency list and call back into the owner's private
 * IsVisible and IsReadOnly checks. So visibility, read-only state and the default value all follow
 * the same control-type and add-item-component rules.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using Artech.Udm.Framework.References;
using Artech.Architecture.BL.Framework.DataTypes;

using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Architecture.Common.Descriptors;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Architecture.Common.Entities;
using System.Linq;
using Artech.GXplorer.Common.DataModel;
using Jalnora.SELDAZO.BusinessComponents;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Patterns;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using System;
using Artech.Genexus.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Only fixes the value type to bool; everything else comes from the generic property base.
	/// </summary>
	public abstract class IncludeGenericFilterPropertyBase : LanviRa.Utils.Property<bool>
	{
	}
	public abstract partial class SetAsContextualDefaultForCtlPropertyBase : SetAsContextualDefaultForPropertyBase
	{
		/// <summary>
		/// Shared by all three nested resolvers, so each reports the same property names as its
		/// inputs.
		/// </summary>
		private static readonly string[] dependencies;

		static SetAsContextualDefaultForCtlPropertyBase()
		{
			dependencies = new string[] { "IncludeSearch", "NewItemComponent", "ControlType", "ItemDescriptions" };
		}

		/// <summary>
		/// Visible only when both hold: the current control type is in the helper's list of
		/// controls with search, and adding items is enabled.
		/// </summary>
		private bool IsVisible(IPropertyBag properties)
		{
			return Jalnora.SELDAZO.Common.Helpers.Helpers.ControlsWithSearch.Contains(ControlTypeProperty.GetValue(properties)) && EnableAddItemProperty.GetValue(properties);
		}

		/// <summary>
		/// Editable only in one case: the property is visible and the add-item component resolves
		/// to a Transaction. All other cases, including a hidden property, count as read-only.
		/// </summary>
		private bool IsReadOnly(IPropertyBag properties)
		{
			if (IsVisible(properties))
			{
				K2BObjectReference k2BObjectReference = AddItemComponentProperty.GetValue(properties);
				object obj;
				// A missing reference gives a null object, and the type test below then fails, so
				// the property stays read-only.
				if ((object)k2BObjectReference != null)
				{
					obj = k2BObjectReference.GetKBObject(LanviRa.Utils.PropertyBag.Model(properties));
				}
				else
				{
					obj = null;
				}
				return !(obj is Transaction);
			}
			return true;
		}

		/// <summary>
		/// Gives a default only when the property is editable, the item descriptions are based on
		/// an attribute, and that attribute has a contextual default in the add-item transaction.
		/// </summary>
		private class MyDefaultResolver : IDefaultResolver
		{
			private readonly SetAsContextualDefaultForCtlPropertyBase m_Owner;

			public MyDefaultResolver(SetAsContextualDefaultForCtlPropertyBase owner)
			{
				m_Owner = owner;
			}
			public string[] GetDependencies()
			{
				return dependencies;
			}
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				// Read-only also covers the not-visible case, so no default is computed for a
				// hidden property.
				if (m_Owner.IsReadOnly(properties))
				{
					return false;
				}
				BasedOnReference itemDescriptions = m_Owner.ItemDescriptionsProperty.GetValue(properties);
				// Descriptions based on anything other than an attribute cannot carry a contextual
				// default.
				if (itemDescriptions == null || itemDescriptions.BasedOn != BasedOnType.Attribute)
				{
					return false;
				}
				// Reads the property a second time and loads the object by key. A key that does
				// not resolve to an Attribute ends the search.
				Attribute attribute = KBObject.Get(LanviRa.Utils.PropertyBag.Model(properties), m_Owner.ItemDescriptionsProperty.GetValue(properties).ObjKey) as Attribute;
				if (attribute == null)
				{
					return false;
				}
				K2BObjectReference k2BObjectReference = m_Owner.AddItemComponentProperty.GetValue(properties);
				object obj;
				if ((object)k2BObjectReference != null)
				{
					obj = k2BObjectReference.GetKBObject(LanviRa.Utils.PropertyBag.Model(properties));
				}
				else
				{
					obj = null;
				}
				Transaction model = obj as Transaction;
				if (model == null)
				{
					return false;
				}
				// On success the default is a reference to the attribute itself, not to the
				// transaction.
				if (ContextualDefault.HasContextualDefault(attribute, model))
				{
					value = new Jalnora.Architecture.Common.Objects.KBObjectReference(attribute);
				}
				// False tells the caller no default applies; value is null in every false case.
				return value != null;
			}
		}

		/// <summary>
		/// Exposes the owner's read-only rule unchanged through the resolver interface.
		/// </summary>
		private class MyReadonlyResolver : IReadOnlyResolver
		{
			private readonly SetAsContextualDefaultForCtlPropertyBase m_Owner;

			public MyReadonlyResolver(SetAsContextualDefaultForCtlPropertyBase owner)
			{
				m_Owner = owner;
			}
			public string[] GetDependencies()
			{
				return dependencies;
			}
			public bool IsReadOnly(IPropertyBag properties)
			{
				return m_Owner.IsReadOnly(properties);
			}
		}

		/// <summary>
		/// Exposes the owner's visibility rule unchanged through the resolver interface.
		/// </summary>
		private class MyVisibleResolver : IVisibleResolver
		{
			private readonly SetAsContextualDefaultForCtlPropertyBase m_Owner;

			public MyVisibleResolver(SetAsContextualDefaultForCtlPropertyBase owner)
			{
				m_Owner = owner;
			}
			public string[] GetDependencies()
			{
				return dependencies;
			}
			public bool IsVisible(IPropertyBag properties)
			{
				return m_Owner.IsVisible(properties);
			}
		}
	}
	public class DisplayUserActivityProperty : UserActivityPropertyBase
	{
		public static readonly DisplayUserActivityProperty Instance;

		/// <summary>
		/// The first argument is the property name, the second the text shown to users. The other
		/// user-activity properties follow the same pattern.
		/// </summary>
		private DisplayUserActivityProperty() : base("UserActivityDisplay", "Display user activity")
		{
		}

		static DisplayUserActivityProperty()
		{
			Instance = new DisplayUserActivityProperty();
		}
	}
	public class EntitySecurityNameProperty : EntitySecurityNamePropertyBase
	{
		private static readonly EntitySecurityNameProperty s_Instance;

		public static EntitySecurityNameProperty Instance
		{
			get
			{
				return s_Instance;
			}
		}

		/// <summary>
		/// Gives the property a default value so reading it never depends on someone having set it
		/// first.
		/// </summary>
		protected EntitySecurityNameProperty()
		{
			DefaultValue = string.Empty;
		}

		static EntitySecurityNameProperty()
		{
			s_Instance = new EntitySecurityNameProperty();
		}
	}
	public class DeleteUserActivityProperty : UserActivityPropertyBase
	{
		public static readonly DeleteUserActivityProperty Instance;

		private DeleteUserActivityProperty() : base("UserActivityDelete", "Delete user activity")
		{
		}

		static DeleteUserActivityProperty()
		{
			Instance = new DeleteUserActivityProperty();
		}
	}
	public abstract partial class UserActivityPropertyBase : LanviRa.Utils.Property<string>
	{
	}
	public class UpdateUserActivityProperty : UserActivityPropertyBase
	{
		public static readonly UpdateUserActivityProperty Instance;

		private UpdateUserActivityProperty() : base("UserActivityUpdate", "Update user activity")
		{
		}

		static UpdateUserActivityProperty()
		{
			Instance = new UpdateUserActivityProperty();
		}
	}
	public class ListUserActivityProperty : UserActivityPropertyBase
	{
		public static readonly ListUserActivityProperty Instance;

		private ListUserActivityProperty() : base("UserActivityList", "List user activity")
		{
		}

		static ListUserActivityProperty()
		{
			Instance = new ListUserActivityProperty();
		}
	}
	public class InsertUserActivityProperty : UserActivityPropertyBase
	{
		public static readonly InsertUserActivityProperty Instance;

		private InsertUserActivityProperty() : base("UserActivityInsert", "Insert user activity")
		{
		}

		static InsertUserActivityProperty()
		{
			Instance = new InsertUserActivityProperty();
		}
	}
	public partial class EntitySecurityNameTrnProperty : EntitySecurityNamePropertyBase
	{
		/// <summary>
		/// Both statics are set in the static constructor. The instance is created before the
		/// dependency array is assigned, which works because the resolver only reads the array when
		/// GetDependencies is called.
		/// </summary>
		private static readonly EntitySecurityNameTrnProperty s_Instance;
		private static readonly string[] _dependencies;

		public static EntitySecurityNameTrnProperty Instance
		{
			get
			{
				return s_Instance;
			}
		}

		/// <summary>
		/// Every instance gets its own default resolver; how it computes the value lives in the
		/// other part of this partial class.
		/// </summary>
		protected EntitySecurityNameTrnProperty() : base("item\\K2B Tools", "EntitySecurityName")
		{
			DefaultResolver = new LocalDefaultResolver();
		}

		static EntitySecurityNameTrnProperty()
		{
			s_Instance = new EntitySecurityNameTrnProperty();
			// Includes the name of the security transaction property, so that singleton is
			// initialized here as well.
			_dependencies = new string[] { "Transaction", "Entity", "Model", SecurityTrnProperty.Instance.Name };
		}

		protected partial class LocalDefaultResolver : IDefaultResolver
		{
            /// <summary>
            /// Virtual, so subclasses of the resolver can report a different dependency list.
            /// </summary>
            public virtual string[] GetDependencies()
			{
				return _dependencies;
			}
			public LocalDefaultResolver()
			{
			}
		}
	}
}
