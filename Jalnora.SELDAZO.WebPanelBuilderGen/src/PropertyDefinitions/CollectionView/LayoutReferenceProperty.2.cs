/*
 * Defines a reference property that is limited to WebPanel objects and has nested resolvers for
 * its default and its validity. The default resolver finds the owning collection view node from
 * the property bag. It then takes the collection view layout object from the designer settings of
 * that node's form designer part. The valid resolver accepts any non-null value, so an empty
 * reference counts as invalid.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Resolvers;
using KB = Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView
{
	internal class LayoutReferenceProperty : LanviRa.Utils.PropertiesDefinition.KBObjectReferenceProperty
	{
		#region Ctor
		static LayoutReferenceProperty()
		{
			m_objectTypes = new Guid[] { ObjClass.WebPanel };
			Instance = new LayoutReferenceProperty();
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			#region Methods
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				CollectionViewNode CollectionViewNode = Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Nodes.CollectionViewNode>(properties);
				object webPanelComponent = CollectionViewNode.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().CollectionViewLayoutObject;

				if (webPanelComponent != null)
				{
					value = webPanelComponent;
				}

				// Returns true only when the settings supplied a layout object, so an unset layout
				// reports no default.
				return value != null;
			}

			public string[] GetDependencies()
			{
				// Null declares no dependencies for the default value.
				return null;
			}
			#endregion
		}

		private class LocalValidResolver : IValidResolver
		{
			#region Interface Implementation

			public string[] GetDependencies()
			{
				return null;
			}

			public bool IsValid(IPropertyBag propertyBag, object value)
			{
				// Rejects only a null value; the resolver does not inspect any other content of
				// the reference.
				return value != null;
			}
			#endregion
		}
		#endregion
	}
}
