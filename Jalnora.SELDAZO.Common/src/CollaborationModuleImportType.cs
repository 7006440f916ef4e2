using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.Common
{
	public class CollaborationModuleImportType : ImportType
	{
		public override bool Include(IExportItem exportItem, KBObject current)
		{
			// With no existing object in the target there is nothing to conflict with, so the item
			// is always imported.
			if (current == null)
				return true;

			//Include everything outside the LanviRa integration procedures module
			if (exportItem.Object.Module.QualifiedName.ToString() != "LanviRa.IntegrationProcedures")
				return true;

			//Include objects implemented by the collaboration module
			if (LanviRa.Utils.ImportExport.ImportItem.Contained(CollaborationModuleHelper.ObjectsImplementedByModule, current.Type, current.QualifiedNameString))
				return true;

			//Include if is a Header Only Part
			if (KBObjectHelper.IsHeaderOnly(current))
				return true;

			// Otherwise the local integration procedure is kept instead of the imported one.
			return false;
		}
	}
}
