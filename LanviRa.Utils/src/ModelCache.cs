/*
 * Keeps per-model values in a static two-level dictionary: the outer key is the model's entity
 * key, and the inner key is a name compared ignoring case. The static constructor subscribes to
 * context open and close events, so a model's whole entry is dropped whenever its context changes.
 * Callers store with SetValue and read back with GetValue.
 */
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils
{
    public static class ModelCache
    {
        private static Dictionary<EntityKey, Dictionary<string, object>> Values;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ModelCache()
        {
            Values = new Dictionary<EntityKey, Dictionary<string, object>>();
            Context.Opened += new Context.EnvironmentChangedEvent(Context_Changed);
            Context.Closed += new Context.EnvironmentChangedEvent(Context_Changed);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Context_Changed(object model)
        {
            if (Values.ContainsKey(((Entity)model).Key))
            {
                Values.Remove(((Entity)model).Key);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetValue<T>(KBModel model, string key, T value)
        {
            // Creates the inner dictionary lazily on the model's first write.
            if (!Values.ContainsKey(model.Key))
            {
                Values.Add(model.Key, new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase));
            }

            Values[model.Key][key] = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCached(KBModel model, string key)
        {
            return Values.ContainsKey(model.Key) && Values[model.Key].ContainsKey(key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T GetValue<T>(KBModel model, string key)
        {
            // The stored object's exact runtime type must equal T. A stored int read as long, a
            // derived type, or a stored null all return default(T), e.g. 0 for int.
            if (IsCached(model, key) && Values[model.Key][key]?.GetType() == typeof(T))
            {
                return (T)Values[model.Key][key];
            }
            return default(T);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ResetValue(KBModel model, string key)
        {
            if (IsCached(model, key))
            {
                Values[model.Key].Remove(key);
            }
        }
    }
}
