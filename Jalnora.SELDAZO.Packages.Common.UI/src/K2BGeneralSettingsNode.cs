/*
 * Exposes the K2BGeneralSettings singleton as a model tree node that saves itself. Data fetches
 * and caches the instance, DataToSave hands back the node itself, and Save writes the cached
 * settings.
 */
using System;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.ModelExplorer.Nodes;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Views;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	public partial class K2BGeneralSettingsNode : VirtualNode, ISaveableNodeData
	{
		public override object Data
		{
			get
			{
				// Fetched lazily on first read and cached, so later reads return the same object
				// even if Instance changes.
				if (_data == null)
				{
					_data = K2BGeneralSettings.Instance;
				}
				return _data;
			}
		}

		public override ISaveableNodeData DataToSave
		{
			get
			{
				return this;
			}
		}

		public override bool GetContextMenu(out Guid package, out string key)
		{
			package = UIPackageGuid.Core;
			key = "TreeContext";
			return true;
		}

		public void Save()
		{
			// Uses the cached field directly, so it depends on _data having been set, as reading
			// Data does.
			_data.Save();
		}
	}
}
