/*
 * Supplies a string property whose default comes from the object held in the property bag: that
 * object's EntitySecurityName value if it is set, otherwise the entity's own name.
 */
namespace Jalnora.SELDAZO.Common
{
	using Jalnora.Architecture.Common.Properties;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Resources;
	using Jalnora.Genexus.Common.Resolvers;
	using Jalnora.Genexus.Common.Resources;
	using Jalnora.Udm.Framework;

	using LanviRa.Utils;

	using LanviRa.Resources;
	using System.Runtime.CompilerServices;
	using Jalnora.Architecture.Common.Objects;

	public class EntityNameProperty : Property<string>
	{
		public static EntityNameProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)]get; } = new EntityNameProperty();

		/// <summary>
		/// Default resolver whose GetDependencies returns the array built by the static
		/// constructor.
		/// </summary>
		private class LocalDefaultResolver : IDefaultResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				return dependencies;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// If the bag yields no object, value stays null and the method returns false,
				// meaning no default.
				KBObject obj = (KBObject)ResolverHelper.GetObject(properties);
				value = null;

				if (obj != null)
				{
					value = obj.GetPropertyValue<string>("EntitySecurityName");

					// Falls back to the entity name only when EntitySecurityName is null, so an
					// empty string is kept; the cast expects the object to be an Entity.
					if (value == null)
						value = ((Entity)obj).Name;
				}

				return value != null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static EntityNameProperty()
		{
			// Runs before the nested resolver first reads dependencies, because that read touches
			// a static member of this type.
			dependencies = new[] { "gxobject" };
		}
	}
}
