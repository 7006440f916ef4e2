/*
 * Keeps two boolean values, UpdatingDesignerResources and UpdatingPatternResources, each through
 * its own CacheInModelProperty<bool> subclass and a single static instance. The two subclasses
 * differ only in CacheKey: both return false from Create and true for RestoreAfterReloadModels.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Udm.Framework;
using Newtonsoft.Json.Linq;

namespace LanviRa.Utils
{
	public class Globals
	{
        public static UpdateDesignerResourcesCache UpdatingDesignerResources = new UpdateDesignerResourcesCache();
		public class UpdateDesignerResourcesCache : CacheInModelProperty<bool>
		{
			override public string CacheKey
			{
				get
				{
					// Each subclass returns its own key, so the two caches never share a key.
					return "K2BT_UpdatingDesignerResources";
				}
			}

			override public bool Create(KBModel model)
			{
				return false;
			}

			override public bool RestoreAfterReloadModels
			{
				get { return true; }
			}
		}

        public static UpdatePatternResourcesCache UpdatingPatternResources = new UpdatePatternResourcesCache();
		public class UpdatePatternResourcesCache : CacheInModelProperty<bool>
		{
			override public string CacheKey
			{
				get
				{
					return "K2BT_UpdatingPatternResources";
				}
			}

			override public bool Create(KBModel model)
			{
				return false;
			}

			override public bool RestoreAfterReloadModels
			{
				get { return true; }
			}
		}
	}
}
