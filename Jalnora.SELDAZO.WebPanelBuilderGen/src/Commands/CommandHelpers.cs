/*
 * Checks whether the web panel generator's resource objects in a model are outdated and asks the
 * user before updating them. The helper returns false only when outdated resources exist and the
 * user cancels the warning. In every other case it returns true.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Common.Controls.Basic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Architecture.Common.Packages;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    public static class CommandHelpers
	{
		public static bool CheckResourcesVersion(KBModel model	)
		{
			Jalnora.SELDAZO.ObjectDesigner.Package p = PackageManager.Manager.GetPackage(Jalnora.SELDAZO.ObjectDesigner.Package.Guid) as Jalnora.SELDAZO.ObjectDesigner.Package;
			// The generator manager is looked up from the designer package by the web panel entry
			// point's id.
			IGeneratorManager pelretecMgr = (IGeneratorManager)p.GetIGeneratorsManagers().GetGeneratorManager(WebPanelDesignerEntryPoint._Id);
			if (pelretecMgr.ContainsOutdatedResources(model))
			{
				if (StandardMessageBox.WarningOkCancel(Messages.PELRETECBasicObjectOutOfDateMessage))
				{
					// The update runs only after the user confirms, and the method then returns
					// true.
					pelretecMgr.UpdateOutdatedResourceObjects(model);
				}
				else
				{
					return false;
				}
			}
			return true;
		}
	}
}
