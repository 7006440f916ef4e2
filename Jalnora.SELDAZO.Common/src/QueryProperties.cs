/*
 * Defines singleton property descriptors for a query entry: an icon reference, a collapsible flag,
 * a title, a code and the referenced query object. Each class builds its static Instance at type
 * initialization and exposes its PropDefinition. The title and code defaults come from the KB
 * object chosen in QueryObjectProperty, resolved through the model of the property bag. The
 * collapsible flag is visible only while a title is set, and each resolver reports the dependency
 * names fixed in its static constructor.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common
{
	public class QueryIconProperty : KBObjectReferenceProperty
	{
		/// <summary>
		/// The auto-property initializer runs before the static constructor body, so Instance
		/// already exists when the constructor configures it.
		/// </summary>
		public static QueryIconProperty Instance { get; } = new QueryIconProperty();

		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		static QueryIconProperty()
		{
			// Limits the selectable objects to the icon image object types.
			Instance.ObjectTypes = ImageUtils.KBObjectTypesIconImages;
			KBObjectReferenceSettingsAttribute aSetting = (KBObjectReferenceSettingsAttribute)Instance.ReferenceAttribute;
			// AllowNone lets the icon be left empty, while AllowMissingObject false rejects
			// references to objects that cannot be found.
			aSetting.AllowNone = true;
			aSetting.AllowMissingObject = false;
		}

		public QueryIconProperty():
			base(PropertiesResources.IconName, PropertiesResources.CategoryDefinition, PropertiesMetadata.QueryIcon, PropertiesResources.IconDescription)
		{
		}

	}

	public class QueryCollapsibleProperty : Property<bool>
	{
		public static QueryCollapsibleProperty Instance { get; } = new QueryCollapsibleProperty();

		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		static QueryCollapsibleProperty()
		{
			// Names the title as this property's dependency, so visibility can be re-evaluated
			// when the title changes.
			dependencies = new string[] { QueryTitleProperty.Instance.Name};
		}

		public QueryCollapsibleProperty() :
			base(PropertiesResources.IsCollapsibleName, PropertiesResources.CategoryBehavior, PropertiesMetadata.QueryCollapsible, PropertiesResources.IsCollapsibleDescription)
		{
		}

		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// A null or empty title hides the flag; for example, a title of "Sales" shows it.
				return !String.IsNullOrEmpty(QueryTitleProperty.Instance.GetValue(properties));
			}
		}
	}

	public class QueryTitleProperty : Property<string>
	{
		public static QueryTitleProperty Instance { get; } = new QueryTitleProperty();

		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		static QueryTitleProperty()
		{
			dependencies = new string[] { QueryObjectProperty.Instance.Name };
		}

		public QueryTitleProperty() :
			base(PropertiesResources.TitleName, PropertiesResources.CategoryDefinition, PropertiesMetadata.QueryTitle, PropertiesResources.TitleDescription)
		{
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The default title is the Description of the referenced query object; with no
				// reference the default is null.
				KBObjectReference aObjectReference = QueryObjectProperty.Instance.GetValue(properties);
				if (aObjectReference != null)
				{
					value = aObjectReference.GetKBObject(ResolverHelper.GetModel(properties)).Description;
				}
				else
				{
					value = null;
				}
				// Returns true on both paths, so null is still offered as the default when no
				// query is referenced.
				return true;
			}

			public string[] GetDependencies()
			{
				return dependencies;
			}
		}
	}

	public class QueryCodeProperty : Property<string>
	{
		public static QueryCodeProperty Instance { get; } = new QueryCodeProperty();

		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		static QueryCodeProperty()
		{
			dependencies = new string[] { QueryObjectProperty.Instance.Name};
		}

		public QueryCodeProperty():
			base(PropertiesResources.CodeName, PropertiesResources.CategoryDefinition, PropertiesMetadata.QueryCode, PropertiesResources.CodeDescription)
		{
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Pre-assigning null satisfies the out parameter when no query object is
				// referenced.
				value = null;
				KBObjectReference aObjectReference = QueryObjectProperty.Instance.GetValue(properties);
				if (aObjectReference != null)
				{
					// The default code is the Name of the referenced object, looked up in the
					// model taken from the property bag.
					value = aObjectReference.GetKBObject(ResolverHelper.GetModel(properties)).Name;
				}
				return true;
			}

			public string[] GetDependencies()
			{
				return dependencies;
			}
		}
	}

	public class QueryObjectProperty : KBObjectReferenceProperty
	{
		public static QueryObjectProperty Instance { get; } = new QueryObjectProperty();

		static QueryObjectProperty()
		{
			// Only objects whose type matches the query GUID can be chosen.
			Instance.ObjectTypes = new Guid[] { Jalnora.Genexus.Common.Constants.QueryGUID };
			KBObjectReferenceSettingsAttribute aSetting = (KBObjectReferenceSettingsAttribute)Instance.ReferenceAttribute;
			aSetting.AllowNone = true;
			aSetting.AllowMissingObject = false;
		}
	}
}
