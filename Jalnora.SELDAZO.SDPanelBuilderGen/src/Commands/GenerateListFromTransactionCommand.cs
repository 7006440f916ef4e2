/*
 * Supplies the list-generation command for Transaction sources: a display name, the SD panel icon,
 * and Transaction as both the source object type and the datasource kind.
 */
using System;
using System.Collections.Generic;

using Artech.Genexus.Common;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
	class GenerateListFromTransactionCommand : AbstractGenerateListFromObjectCommand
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
				return ObjClass.Transaction;
			}
		}

		/// <summary>
		/// Transaction makes Execute show the attribute choice dialog, whose answer decides whether
		/// the grid uses attributes.
		/// </summary>
		protected override Datasource_Enum SelectedDatasource
		{
			get
			{
				return Datasource_Enum.Transaction;
			}
		}

	}
}
