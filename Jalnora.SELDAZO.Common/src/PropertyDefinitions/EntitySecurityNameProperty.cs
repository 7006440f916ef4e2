/*
 * String properties holding an entity security name. The base class files them in a category,
 * shows them through SecurityProperty.VisibleWhenHasSecurity, returns their default while hidden,
 * and accepts null, empty or control-name values. EntitySecurityNameProperty defaults to an empty
 * string. EntitySecurityNameTrnProperty defaults to the owning transaction's name when
 * SecurityTrnProperty is set.
 */
using Artech.Common.Properties;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions {
	public class EntitySecurityNameProperty : EntitySecurityNamePropertyBase
	{
		/// <summary>
		/// Singleton stored under entityName in the Security category.
		/// </summary>
		public static EntitySecurityNameProperty Instance { get; } = new EntitySecurityNameProperty();

		protected EntitySecurityNameProperty()
		{
			DefaultValue = string.Empty;
		}
	}
	public abstract class EntitySecurityNamePropertyBase : LanviRa.Utils.Property<string>
	{
		public const string DefaultPropertyId = "entityName";

		protected EntitySecurityNamePropertyBase()
			: this(Categories.Security, DefaultPropertyId)
		{
		}

		protected EntitySecurityNamePropertyBase(string category, string name)
			: base(name, "Entity Security Name")
		{
			Description = "Entity Security Name";
			Category = category;
			ReturnDefault = ReturnDefaultOption.WhenInvisible;
			VisibleResolver = SecurityProperty.VisibleWhenHasSecurity;
			ValidResolver = new LocalValidResolver();
		}

		/// <summary>
		/// Null and "" are valid, and any other string must pass the control-name pattern, so
		/// "Customer" passes and "9Customer" fails; a non-string value is invalid.
		/// </summary>
		private class LocalValidResolver : ControlNameValidResolver
		{
			public override bool IsValid(IPropertyBag propertyBag, object value)
			{
				if (value != null)
				{
					string stringValue = value as string;

					return stringValue != null && (string.IsNullOrEmpty(stringValue) || ControlNameValidResolver.IsValid(stringValue));
				}
				else
				{
					return true;
				}
			}
			
		}

	}

	public class EntitySecurityNameTrnProperty : EntitySecurityNamePropertyBase
	{
		/// <summary>
		/// Declares the transaction, entity, model and security flag as the inputs of the default.
		/// </summary>
		private static readonly string[] _dependencies = ["Transaction", "Entity", "Model", SecurityTrnProperty.Instance.Name];
		public static EntitySecurityNameTrnProperty Instance {get;} = new EntitySecurityNameTrnProperty();

		protected EntitySecurityNameTrnProperty()
			: base("item\\SELDAZO Tools", "EntitySecurityName")
		{
			DefaultResolver = new LocalDefaultResolver();
		}

		protected class LocalDefaultResolver : IDefaultResolver
		{
			public virtual bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				if (SecurityTrnProperty.Instance.GetValue(properties))
				{
					// The property bag is cast to PropertyManager and its owner to Transaction,
					// and the transaction's name becomes the default.
					Artech.Genexus.Common.Objects.Transaction transaction = (properties as PropertyManager).Owner as Artech.Genexus.Common.Objects.Transaction;
					value = transaction.Name;
				}
				else
				{
					value = null;
				}
				// A default is always given: the transaction name when security is on, otherwise
				// null.
				return true;
			}


			public virtual string[] GetDependencies()
			{
				return _dependencies;
			}
		}
	}
}
