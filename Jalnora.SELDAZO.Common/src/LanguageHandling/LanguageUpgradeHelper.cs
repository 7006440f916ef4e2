/*
 * Rewrites stored order-caption texts in two settings objects of a KB model, replacing the
 * "<AttDescription>" token with "%1". Each object is touched only if it is found and not
 * read-only, and the same eight property names are converted in both. The helper marks an object
 * Dirty when it rewrites a value, and the caller saves the object once after all eight properties
 * have been handled.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using System;
using System.Linq;

namespace Jalnora.SELDAZO.Common.LanguageHandling
{
	internal static class LanguageUpgradeHelper
	{
		internal static void ConvertOrderCaptionProperties(KBModel model)
		{
			// If the general settings object is absent or read-only, it is skipped without error
			// and processing goes on to the generator settings.
			KBObject genSettings = KBObjectUtils.GetKBObjectFromGUID(model, SELDAZOGeneralSettings._GeneralSettingsObjectGUID);
			if (genSettings != null && !genSettings.IsReadOnly)
			{
				ConvertOrderCaptionProperty(genSettings, "DateAscendingOrderCaption");
				ConvertOrderCaptionProperty(genSettings, "DateDescendingOrderCaption");
				ConvertOrderCaptionProperty(genSettings, "NumericAscendingOrderCaption");
				ConvertOrderCaptionProperty(genSettings, "NumericDescendingOrderCaption");
				ConvertOrderCaptionProperty(genSettings, "CharacterAscendingOrderCaption");
				ConvertOrderCaptionProperty(genSettings, "CharacterDescendingOrderCaption");
				ConvertOrderCaptionProperty(genSettings, "OtherTypeAscendingOrderCaption");
				ConvertOrderCaptionProperty(genSettings, "OtherTypeDescendingOrderCaption");
				// Dirty is only set by ConvertOrderCaptionProperty, so an object whose eight
				// captions are all at their defaults is not saved.
				if (genSettings.Dirty)
				{
					genSettings.Save();
				}
			}
			
			// Only the first object of the descriptor's type is converted. FirstOrDefault yields
			// null when the model has none, and the null check then skips it.
			KBObject webPanelDesignerGeneratorSettings = Artech.Architecture.Common.Descriptors.KBObjectDescriptor.Get(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID).GetObjects(model).FirstOrDefault();
			if (webPanelDesignerGeneratorSettings != null && !webPanelDesignerGeneratorSettings.IsReadOnly)
			{
				ConvertOrderCaptionProperty(webPanelDesignerGeneratorSettings, "DateAscendingOrderCaption");
				ConvertOrderCaptionProperty(webPanelDesignerGeneratorSettings, "DateDescendingOrderCaption");
				ConvertOrderCaptionProperty(webPanelDesignerGeneratorSettings, "NumericAscendingOrderCaption");
				ConvertOrderCaptionProperty(webPanelDesignerGeneratorSettings, "NumericDescendingOrderCaption");
				ConvertOrderCaptionProperty(webPanelDesignerGeneratorSettings, "CharacterAscendingOrderCaption");
				ConvertOrderCaptionProperty(webPanelDesignerGeneratorSettings, "CharacterDescendingOrderCaption");
				ConvertOrderCaptionProperty(webPanelDesignerGeneratorSettings, "OtherTypeAscendingOrderCaption");
				ConvertOrderCaptionProperty(webPanelDesignerGeneratorSettings, "OtherTypeDescendingOrderCaption");
				if (webPanelDesignerGeneratorSettings.Dirty)
				{
					webPanelDesignerGeneratorSettings.Save();
				}
			}
		}

		/// <summary>
		/// Missing properties and properties still at their default are skipped, which keeps
		/// defaults from turning into explicit values. For example, "Order by
		/// &lt;AttDescription&gt;" becomes "Order by %1". Any non-default value marks the object
		/// Dirty, even when it held no token.
		/// </summary>
		private static void ConvertOrderCaptionProperty(KBObject properties, string propName)
		{
			if (properties.GetProperty(propName) != null && !properties.IsPropertyDefault(propName))
			{
				properties.SetPropertyValue(propName, properties.GetPropertyValue<string>(propName).Replace("<AttDescription>", "%1"));
				properties.Dirty = true;
			}
		}
	}
}
