/*
 * Singleton reference to the procedure that returns the active design system options. Its default
 * is the model's CommonObjects.GetDesignSystemOptions object. It is visible only when the
 * EnableNoModule.flag file flag is set.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class GetDesignSystemOptionsObjectProperty : LanviRa.Utils.PropertiesDefinition.KBObjectReferenceProperty
	{
		/// <summary>
		/// The default depends only on the model.
		/// </summary>
		private static string[] m_dependencies = ["Model"];
		public static GetDesignSystemOptionsObjectProperty Instance { get; private set; } = new GetDesignSystemOptionsObjectProperty();

		private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Returns false, meaning no default, when the bag has no model or the object is
				// not in it.
				value = null;
				KBModel model = ResolverHelper.GetModel(properties);

				if (model != null)
				{
					KBObject gxOptionsObj = CommonObjects.GetDesignSystemOptions.Get(model);

					if (gxOptionsObj != null)
					{
						value = new KBObjectReference(gxOptionsObj);
					}
				}

				return value != null;
			}

			public string[] GetDependencies()
			{
				return m_dependencies;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		private GetDesignSystemOptionsObjectProperty()
			: base("GetDesignSystemOptionsObject", "Get Design System options object name")
		{
			Category = "item\\SELDAZO Tools";
			Description = "Returns an attribute-value collection of active design system options.";

			// Only procedures are accepted; an empty choice and a missing object are rejected
			// below.
			ObjectTypes = [ObjClass.Procedure];

			ReferenceAttribute.AllowNone = false;
			ReferenceAttribute.AllowMissingObject = false;

			DefaultResolver = new LocalDefaultResolver();
			// The flag is read once, when the singleton is built, so later changes to it do not
			// change this instance's visibility.
			Visible = FileUtils.GetFileFlag("EnableNoModule.flag");
		}
	}
}
