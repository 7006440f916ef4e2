using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Location;
using Artech.Architecture.BL.Framework.Services;
using Artech.Common.Location;
using Artech.Architecture.Common.Services;
using System;

namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Centralizes the compatibility issues between latest GeneXus version and previous versions.
    /// By calling the compatibility methods, latest gx version method will be called instead of the direct method call.
    /// </summary>
    public static class Compatibility
    {
		/// <summary>
		/// [GUIDELINE] In All version Methods must be in BL.Framework. We do not need to use the Try method utility.
		/// </summary>
		public static string ImportFileName(KBModel model)
		{
			string fileName = string.Empty;
			// Empty text means no import is in progress; the import is looked up only while the
			// knowledge base is importing.
			if (BLServices.KnowledgeManager.GetIsImporting(model.KB))
			{
				fileName = BLServices.KnowledgeManager.GetCurrentImport(model.KB).Filename;
			}
			return fileName;
		}

		/// <summary>
		/// [GUIDELINE] In All version Methods must be in BL.Framework. We do not need to use the Try method utility.
		/// </summary>
		public static IKnowledgeManagerImport CurrentImport(KBModel model)
		{
			// No import check is done here, unlike ImportFileName, so callers must handle the case
			// where no import is running.
			return BLServices.KnowledgeManager.GetCurrentImport(model.KB);
		}

		/// <summary>
		/// [GUIDELINE] In All version Methods must be in BL.Framework. We do not need to use the Try method utility.
		/// </summary>
		public static void SaveWithForceSavePreference(KBObject kbObject)
        {
            KBObjectSavePreferences prefs = new KBObjectSavePreferences();
            // Forces default parts to be saved as well, not only the parts that changed.
            prefs.ForceSaveDefaultParts = true;
            kbObject.Save(prefs);
        }

		/// <summary>
		/// [GUIDELINE] In All version Methods must be in BL.Framework. We do not need to use the Try method utility.
		/// </summary>
        public static void SetSortableProperty(Dictionary<string, object> props, bool sortableValue)
        {
            // Dictionary.Add throws if "Sortable" is already present, so call this at most once
            // per dictionary.
            props.Add("Sortable", sortableValue);
        }
		/// <summary>
		/// [GUIDELINE] In All version Methods must be in BL.Framework. We do not need to use the Try method utility.
		/// </summary>
        public static IPosition GetKBObjectPosition(KBObjectPart part)
        {
            return new KBObjectPosition(part);
        }

		/// <summary>
		/// [GUIDELINE] In All version Methods must be in BL.Framework. We do not need to use the Try method utility.
		/// </summary>
        public static KBObjectPart GetPatternVirtualPart(KBObject kbObject)
        {
            KBObjectPart retValue = null;
            // Returns null when the object has no part with this type id; TryGetValue leaves
            // retValue at its default.
            kbObject.Parts.TryGetValue(new Guid("D8074EF1-17D8-0000-0002-B49C0F0C02F3"), out retValue);
            return retValue;
        }
    }
}
