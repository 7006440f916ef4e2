/*
 * Caches parsed layout objects for web panels as properties on the knowledge base model, one
 * property per entity key, named with a fixed prefix plus the key. GetLayoutObject returns the
 * cached value, or loads and stores it. Update reloads without checking the cache, Reset drops one
 * entry, and InvalidateCache drops every prefixed entry. GetAllLayoutsWithSelectionSummary walks
 * the web panels of the layout object type through the same cache and keeps those that support a
 * selection summary.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Common
{
    public static class LayoutObjectCache
    {
        const string LAYOUT_MAP_PROPNAME = "LanviRaLayoutCache_";

        static string GetLayoutPropertyName(EntityKey key)
        {
            return $"{LAYOUT_MAP_PROPNAME}{key}";
        }

        /// <summary>
        /// The matching properties are copied with ToList first, so the loop does not iterate
        /// model.Properties while entries are being reset.
        /// </summary>
        public static void InvalidateCache(KBModel model)
        {
            // Remove entries from cache
            foreach (Property entry in model.Properties.Where(p => p.Name.StartsWith(LAYOUT_MAP_PROPNAME)).ToList())
            {
                model.ResetProperty(entry.Name);
            }
        }
        
        public static void Update(WebPanel layoutObject)
        {
            LayoutObject newLayout = LoadLayoutObjectFromKB(layoutObject.Key, layoutObject.Model);
            layoutObject.Model.SetPropertyValue(GetLayoutPropertyName(layoutObject.Key), newLayout);
        }
        
        public static void Reset(WebPanel layoutObject)
        {
            // Remove entries from cache
            layoutObject.Model.ResetProperty(GetLayoutPropertyName(layoutObject.Key));
        }
        
        /// <summary>
        /// A null key returns null without touching the cache. On a miss, the layout is loaded from
        /// the knowledge base and stored, so later calls with that key are served from the cache
        /// until Update, Reset or InvalidateCache.
        /// </summary>
        public static LayoutObject GetLayoutObject(Artech.Udm.Framework.EntityKey key, KBModel model)
        {
            if (key == null)
                return null;

            LayoutObject layout = model.GetPropertyValue<LayoutObject>(GetLayoutPropertyName(key));
            if (layout != null)
                return layout;

            layout = LoadLayoutObjectFromKB(key, model);

            model.SetPropertyValue(GetLayoutPropertyName(key), layout);
            return layout;
        }

        /// <summary>
        /// A null key, a null model, a closed knowledge base, or a key that does not resolve to a
        /// web panel each raises ArgumentException. If the LayoutObject constructor fails, the
        /// error is logged with the key and qualified name and then thrown again.
        /// </summary>
        static LayoutObject LoadLayoutObjectFromKB(Artech.Udm.Framework.EntityKey key, KBModel model)
        {
            if (key == null)
                throw new ArgumentException($"{nameof(LoadLayoutObjectFromKB)} parameter key cannot be null");

            if (model == null || !model.KB.IsOpen)
                throw new ArgumentException($"{nameof(LoadLayoutObjectFromKB)} parameter model is null or KB is closed");

            WebPanel webPanel = KBObject.Get(model, key) as WebPanel;
            if (webPanel == null)
                throw new ArgumentException($"{nameof(LoadLayoutObjectFromKB)} parameter {nameof(key)}={key} is not a valid Web Panel entity key.");

            try
            {
                return new LayoutObject(webPanel);
            }
            catch (Exception ex)
            {
                ErrorHandler.ExceptionToAllLogs($"Load Layout failed for key '{key}', name: '{webPanel.QualifiedNameString}'", ex, model);
                throw ex;
            }
        }

        public static IEnumerable<LayoutObject> GetAllLayoutsWithSelectionSummary(KBModel model)
        {
            List<LayoutObject> allLayouts = new List<LayoutObject>();

            var layoutDescriptor = Artech.Architecture.Common.Descriptors.KBObjectDescriptor.Get("BasicLayoutWeb");
            foreach (KBObject layoutObject in layoutDescriptor.GetObjects(model).Where(o => o is WebPanel))
            {
                allLayouts.Add(GetLayoutObject(layoutObject.Key, model));
            }

            // Distinct uses LayoutObject's own equality, so each qualifying layout appears at most
            // once in the result.
            return allLayouts.Where(l => l.SupportsSelectionSummary).Distinct();
        }
    }
}
