/*
 * Resolves the default image reference for an action element. A registered action supplies
 * ImageReference(model). Most other names give GetValueForModel a per-DesignSystemFamily table of
 * factories, so each image lookup sits inside a lambda instead of running for every family while
 * the table is built. TwoPaneUpdate and TwoPaneDelete skip the table and look their image up
 * directly. Names outside the switch leave value null, and the method returns true in every case.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.StandardAction;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.GarroTix.Editor
{
	class ImageResolver: IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			string actionName = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Name;
			value = null;
			var model = ResolverHelper.GetModel(properties);
			value = null;

			// Used only by the TwoPaneUpdate case, which builds its reference by hand.
			Image actionImage = null;
			ActionBase action = null;
			if (Collection.IsDefined(actionName, out action))
				value = action.ImageReference(model);
			else
			{
				switch (actionName)
				{
					case "Insert":
						// The tables hold Func<KBObjectReference> lambdas that capture model; an
						// entry returning null, like NextGeneration here, stands for no image for
						// that family.
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<KBObjectReference>(model, new Dictionary<DesignSystemFamily, Func<KBObjectReference>>
						{
							{DesignSystemFamily.NextGeneration, () => { return null; }},
							{DesignSystemFamily.None, () => { return KBObjectReferenceHelpers.GetImageReferenceIfItExists(model, "K2BActionInsert"); }}
						});
						break;
					case "Update":
						// Update, Delete and Display each list only a Bootstrap3 entry, with no
						// None or NextGeneration entry.
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<KBObjectReference>(model, new Dictionary<DesignSystemFamily, Func<KBObjectReference>>
						{
							{DesignSystemFamily.Bootstrap3, () => { return KBObjectReferenceHelpers.GetImageReferenceIfItExists(model, "K2BActionUpdate"); }}
						});
						break;
					case "Delete":
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<KBObjectReference>(model, new Dictionary<DesignSystemFamily, Func<KBObjectReference>>
						{
							{DesignSystemFamily.Bootstrap3, () => { return KBObjectReferenceHelpers.GetImageReferenceIfItExists(model, "K2BActionDelete"); }}
						});
						break;
					case "Display":
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<KBObjectReference>(model, new Dictionary<DesignSystemFamily, Func<KBObjectReference>>
						{
							{DesignSystemFamily.Bootstrap3, () => { return KBObjectReferenceHelpers.GetImageReferenceIfItExists(model, "K2BActionDisplay"); }}
						});
						break;
					case "TabularUpdate":
						// The Tabular variants reuse the K2BActionUpdate and K2BActionDelete
						// images for NextGeneration and return null for None, the reverse of
						// Insert's layout.
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<KBObjectReference>(model, new Dictionary<DesignSystemFamily, Func<KBObjectReference>>
						{
							{DesignSystemFamily.NextGeneration, () => { return KBObjectReferenceHelpers.GetImageReferenceIfItExists(model, "K2BActionUpdate"); }},
							{DesignSystemFamily.None, () => { return null; }}
						});
						break;
					case "TabularDelete":
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<KBObjectReference>(model, new Dictionary<DesignSystemFamily, Func<KBObjectReference>>
						{
							{DesignSystemFamily.NextGeneration, () => { return KBObjectReferenceHelpers.GetImageReferenceIfItExists(model, "K2BActionDelete"); }},
							{DesignSystemFamily.None, () => { return null; }}
						});
						break;
					case "TwoPaneUpdate":
						// Image.Get is called by name, and only a non-null image is wrapped in a
						// new KBObjectReference; a missing image leaves value null.
						actionImage = Image.Get(model, "K2BActionUpdate");
						if (actionImage != null)
						{
							value = new KBObjectReference(actionImage);
						}
						break;
					case "TwoPaneDelete":
						// TwoPaneDelete uses the helper for the same image name no matter the
						// design system family.
						value = KBObjectReferenceHelpers.GetImageReferenceIfItExists(model, "K2BActionDelete");
						break;
					case "Report":
						// Report and Export return null for Bootstrap3 and look up their own image
						// only for None.
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<KBObjectReference>(model, new Dictionary<DesignSystemFamily, Func<KBObjectReference>>
						{
							{DesignSystemFamily.Bootstrap3, () => { return null; }},
							{DesignSystemFamily.None, () => { return KBObjectReferenceHelpers.GetImageReferenceIfItExists(model, "K2BActionReport"); }}
						});
						break;
					case "Export":
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel<KBObjectReference>(model, new Dictionary<DesignSystemFamily, Func<KBObjectReference>>
						{
							{DesignSystemFamily.Bootstrap3, () => { return null; }},
							{DesignSystemFamily.None, () => { return KBObjectReferenceHelpers.GetImageReferenceIfItExists(model, "K2BActionExport"); }}
						});
						break;
					default:
						value = null;
						break;
				}
			}
			return true;
		}


		public string[] GetDependencies()
		{
			return null;
		}
	}
}
