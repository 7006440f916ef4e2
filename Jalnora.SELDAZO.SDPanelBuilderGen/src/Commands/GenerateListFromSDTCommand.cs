/*
 * Supplies the list-generation command for SDT sources: a display name, the SD panel icon, and SDT
 * as both the source object type and the datasource kind.
 */
using System;
using System.Collections.Generic;

using Artech.Genexus.Common;
using LanviRa.Resources;
using Artech.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
	class GenerateListFromSDTCommand : AbstractGenerateListFromObjectCommand
	{
		public override String Name
		{
			get
			{
				return "Create List SD Panel";
			}
		}
		public override System.Drawing.Image Image
		{
			get { return LanviRa.Resources.UI.Icons.SDPanel.ToBitmap(); }
		}

		public override Guid ObjectFromType
		{
			get
			{
				return ObjClass.SDT;
			}
		}

		/// <summary>
		/// Not Transaction, so Execute skips the attribute choice dialog and generates with
		/// attributes enabled.
		/// </summary>
		protected override Datasource_Enum SelectedDatasource
		{
			get
			{
				return Datasource_Enum.SDT;
			}
		}
	}
}
