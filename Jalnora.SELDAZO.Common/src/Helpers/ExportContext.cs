/*
 * Import filters that decide, object by object, whether an import includes it; a null current
 * object is always included, and the objects each filter guards pass only when they are
 * header-only.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public class ThemeUpgradeImportType : ImportType
    {
        private readonly string[] _masterPages;

        public override bool Include(IExportItem exportItem, KBObject current)
        {
            if (current == null)
                return true;

            // Objects outside the six listed master pages pass unless the collaboration module
            // implements their type and qualified name.
            if (!(_masterPages.Contains(current.Name)))
            {
                if (!LanviRa.Utils.ImportExport.ImportItem.Contained(CollaborationModuleHelper.ObjectsImplementedByModule, current.Type, current.QualifiedNameString))
                    return true;
            }

            return KBObjectHelper.IsHeaderOnly(current);
        }

        public ThemeUpgradeImportType()
        {
            _masterPages = new string[] { "K2BWWMasterPageDesigner", "K2BWWMasterPageFlat", "K2BWWMasterPageFlatCompact", "K2BWWMasterPageModern", "K2BWWMasterPageModernDesigner", "K2BWWMasterPageOrion" };
        }
    }


    public class DoNotImportK2BContext : ImportType
    {
        public override bool Include(IExportItem exportItem, KBObject current)
        {
            if (current == null)
                return true;

            // Only the object with the context SDT's name is held back, and it still passes when
            // it is header-only.
            if (current.Name != CommonObjects.ContextSDT.Name)
                return true;

            return KBObjectHelper.IsHeaderOnly(current);
        }
    }
}
