/*
 * Returns all instances of the K2BESPattern definition in a model as fast-loaded GarroTixInstance
 * objects. When an ApplyPatternContext is active, the first call builds the list and stores it in
 * that context's bag, and later calls reuse it. Outside a context, every call reloads from the
 * model.
 */
#region USINGS

using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Engine;
using Artech.Packages.Patterns.Objects;

#endregion

namespace GarmeLin.GarroTix
{
    public static class GarroTixCache
    {
        /// <summary>
        /// The key includes the pattern definition's name, so this pattern's list has its own entry
        /// in the shared bag.
        /// </summary>
        private static string CACHE_KEY
        {
            get
            {
                return string.Format("Cache::{0}::AllInstances_Fast", K2BESPattern.Definition.Name);
            }
        }

        /// <summary>
        /// Method that returns the GarroTix Instances in this KBModel, using the Fast_load
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static List<GarroTixInstance> AllInstances(KBModel model)
        {
            List<GarroTixInstance> instances = null;
            object cached_list = null;
            if (ApplyPatternContext.Current != null)
            {
                if (ApplyPatternContext.Current.Bag.TryGetValue(CACHE_KEY, out cached_list))
                {
                    instances = (List<GarroTixInstance>)cached_list;
                }
            }

            if (instances == null)
            {
                instances = new List<GarroTixInstance>();
                var patternInstances = PatternInstance.GetInstances(model, K2BESPattern.Definition, PatternInstance.OpenOptions.AutomaticFix);
                foreach (PatternInstance instance in patternInstances)
                {
                    var k2BESinstanceFastLoad = GarroTixInstance.FastLoad(instance);
                    instances.Add(k2BESinstanceFastLoad);
                }

                if (ApplyPatternContext.Current != null)
                {
                    // The list is stored only after every instance has loaded, so an exception
                    // from FastLoad leaves nothing cached.
                    ApplyPatternContext.Current.Bag.Add(CACHE_KEY, instances);
                }
            }
            // Only the list is copied, not the instances. Callers can add or remove entries
            // without touching the cached list, but the GarroTixInstance objects stay shared with
            // it.
            return new List<GarroTixInstance>(instances);
        }
    }
}
