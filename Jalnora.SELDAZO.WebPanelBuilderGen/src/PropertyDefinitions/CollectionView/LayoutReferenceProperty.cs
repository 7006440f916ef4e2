/*
 * Defines the required Layout reference of a collection view node, which must point to a web
 * panel. Its default is read from the CollectionViewLayoutObject value in the web panel designer
 * settings of the owning node's form designer part. A null value is rejected as invalid, which
 * matches AllowNone and AllowMissingObject both being set to false.
 */
using System;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView
{
    internal class LayoutReferenceProperty : KBObjectReferenceProperty
	{
		public new const string Name = "Layout";

		public LayoutReferenceProperty() : base(Name, "Layout")
		{
			ObjectTypes = new Guid[] { ObjClass.WebPanel };
			ReferenceAttribute.AllowNone = false;
			ReferenceAttribute.AllowMissingObject = false;

			DefaultResolver = new LocalDefaultResolver();
			ValidResolver = new LocalValidResolver();
		}

		public static readonly LayoutReferenceProperty Instance = new LayoutReferenceProperty();

		private class LocalDefaultResolver : IDefaultResolver
		{
			bool IDefaultResolver.GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The owning collection view node is found from the property bag. When the setting
				// is null, returning false tells the caller that no default was found.
				var collectionViewNode = ObjectDesignerResolverHelper.GetOwnerNode<CollectionViewNode>(properties);
				value = collectionViewNode.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().CollectionViewLayoutObject;
				return (value != null);
			}

			public string[] GetDependencies()
			{
				// Returns null here, because the default reads no other property of the bag.
				return null;
			}
		}

		private class LocalValidResolver : IValidResolver
        {
            public string[] GetDependencies()
            {
                return null;
            }

            bool IValidResolver.IsValid(IPropertyBag propertyBag, object value)
            {
                return value != null;
            }
        }
    }
}
