using System.Reflection;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UI.Editors;
using Jalnora.SELDAZO.ObjectDesigner.UI.GeneratorsManagement;

namespace Jalnora.SELDAZO.ObjectDesigner.UI
{
	/// <summary>
	/// UI package of the object designer: the designer part opens in FormDesignerEditor, the
	/// commands of CommandKeys are offered to the host, and the generators' UI entry points are
	/// loaded. The type GUID is the form designer package id that the command keys carry.
	/// </summary>
	[Guid(global::LanviRa.Utils.Constants.FormDesignerPackageGuidString)]
	public class Package : AbstractPackageUI
	{
		public static readonly System.Guid Guid = typeof(Package).GUID;

		public override string Name
		{
			get { return "SELDAZO Object Designer UI"; }
		}

		public override void Initialize(IGxServiceProvider services)
		{
			base.Initialize(services);
			AddEditor(FormDesignerPart.PartGuid, typeof(FormDesignerEditor));
			foreach (FieldInfo commandKey in typeof(CommandKeys).GetFields())
				AddCommand((CommandKey)commandKey.GetValue(null));
			GeneratorUIManager.LoadGenerators();
		}
	}
}
