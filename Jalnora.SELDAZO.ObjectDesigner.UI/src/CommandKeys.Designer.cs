using Artech.Common.Framework.Commands;

namespace Jalnora.SELDAZO.ObjectDesigner.UI {
	public static class CommandKeys
	{
		public static readonly CommandKey AddTreeNode = new CommandKey(Package.Guid, "AddTreeNode");
		public static readonly CommandKey GoToEvent = new CommandKey(Package.Guid, "GoToEvent");		public static readonly CommandKey OpenGeneratedObject = new CommandKey(Package.Guid, "OpenGeneratedObject");
		public static readonly CommandKey OpenRelatedObject = new CommandKey(Package.Guid, "OpenRelatedObject");
		public static readonly CommandKey ExpandAllNodes = new CommandKey(Package.Guid, "ExpandAllFormDesignerNodes");
		public static readonly CommandKey CollapseAllNodes = new CommandKey(Package.Guid, "CollapseAllFormDesignerNodes");
		public static readonly CommandKey ChangeParent = new CommandKey(Package.Guid, "ChangeParent");
		public static readonly CommandKey ChangeNodeIndex = new CommandKey(Package.Guid, "ChangeNodeIndex");
		public static readonly CommandKey InsertNode = new CommandKey(Package.Guid, "InsertNode");
        public static readonly CommandKey BaseDesignerNodeUserCommand = new CommandKey(Package.Guid, "BaseDesignerNodeUserCommand");
        public static readonly CommandKey ReleaseFormDesignerObject = new CommandKey(Package.Guid, "ReleaseFormDesignerObject");
		public static readonly CommandKey GenerateSecurityProcedure = new CommandKey(Package.Guid, "GenerateSecurityProcedure");
		public static readonly CommandKey GetNodeHelp = new CommandKey(Package.Guid, "GetNodeHelp");
		public static readonly CommandKey LanviRaShowPreview = new CommandKey(Package.Guid, "LanviRaShowPreview");
		public static readonly CommandKey UpdateRelatedPanels = new CommandKey(Package.Guid, "UpdateRelatedPanels");
		public static readonly CommandKey ExtractLayout = new CommandKey(Package.Guid, "ExtractLayout");
		public static readonly CommandKey ExecuteObjectGenerationWizard = new CommandKey(Package.Guid, "ExecuteObjectGenerationWizard");

		public static readonly CommandKey ApplyK2BObjectDesigner = new CommandKey(Package.Guid, "ApplyK2BObjectDesigner");
	}
}
