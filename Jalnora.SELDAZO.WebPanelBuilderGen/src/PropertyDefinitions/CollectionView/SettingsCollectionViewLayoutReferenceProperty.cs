/*
 * Defines the CollectionViewLayoutObject setting, a web panel reference that declares no
 * references and allows neither none nor a missing object. Its default depends on the model's
 * design system family. Windows and Reef each map to a lookup of a named web panel, and None maps
 * to null.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resolvers;

using LanviRa.Utils.PropertiesDefinition;
using Artech.Udm.Framework.References;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView
{
    internal class SettingsCollectionViewLayoutReferenceProperty : KBObjectReferenceProperty
	{
		public new const string Name = "CollectionViewLayoutObject";

		public SettingsCollectionViewLayoutReferenceProperty() : base(Name, Name)
		{
			ObjectTypes = new Guid[] { ObjClass.WebPanel };
			ReferenceAttribute.DeclareReferences = ReferenceType.None;
			ReferenceAttribute.AllowNone = false;
			ReferenceAttribute.AllowMissingObject = false;

			DefaultResolver = new LocalDefaultResolver();
		}

		public static readonly SettingsCollectionViewLayoutReferenceProperty Instance = new SettingsCollectionViewLayoutReferenceProperty();

		private class LocalDefaultResolver : IDefaultResolver
		{
			bool IDefaultResolver.GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Each dictionary entry is a function, so a panel lookup runs only when
				// GetValueForModel invokes that entry for the model.
				value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<KBObjectReference>(ResolverHelper.GetModel(properties), new Dictionary<DesignSystemFamily, Func<KBObjectReference>>()
				{
					[DesignSystemFamily.Windows] = () => KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(ResolverHelper.GetModel(properties), "LanviRa.DesignSystems.Aries.CollectionViewLayout"),
					[DesignSystemFamily.Reef] = () => KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(ResolverHelper.GetModel(properties), "CollectionViewLayoutOrion"),
					[DesignSystemFamily.None] = () => null
				}				);
				// A null result, for example from the None family, reports that no default exists.
				return value != null;
			}

			public string[] GetDependencies()
			{
				return null;
			}
		}
	}
}
