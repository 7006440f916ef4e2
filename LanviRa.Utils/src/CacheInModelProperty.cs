/*
 * Caches values as properties of a KBModel, reading and writing them silently. Derived caches
 * build a value on first read and drop it when a model opens or closes, or when a matching object
 * is saved. Keys registered for restore can be copied per model with SaveValues and written back
 * once with RestoreValues, which must come after SaveValues for the same model. The non-generic
 * class holds the shared state and the static helpers, and the generic class goes through it for
 * every read, write and reset.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;

namespace LanviRa.Utils
{
	public static class CacheInModelProperty
	{
		public delegate void CachedObjectReset(object obj);
		public static event CachedObjectReset OnCachedObjectReset;
		/// <summary>
		/// Used as a set of keys: the null values are never read, and TryAdd ignores a duplicate
		/// key.
		/// </summary>
		private static readonly ConcurrentDictionary<string, object> PropertiesToRestore = new ConcurrentDictionary<string, object>();
		/// <summary>
		/// Holds at most one snapshot per model, mapping each registered key to the value it had
		/// when SaveValues ran.
		/// </summary>
		static readonly ConcurrentDictionary<KBModel, System.Collections.Generic.Dictionary<string, object>> SavedValues = new ConcurrentDictionary<KBModel, Dictionary<string, object>>();

		internal static void SavePropertyValue(string key)
		{
			PropertiesToRestore.TryAdd(key, null);
		}

		public static void SaveValues(KBModel model)
		{
			// Both the add and the update path take a fresh snapshot, so saving twice for the same
			// model keeps only the later values.
			SavedValues.AddOrUpdate(
				model,
				m => AddValue(m),
				(m, v) => UpdateValue(m, v)
				);
		}

		private static Dictionary<string, object> AddValue(KBModel model)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			foreach (var p in PropertiesToRestore)
			{
				values[p.Key] = model.GetPropertyValue(p.Key);
			}
			return values;
		}

		private static Dictionary<string, object> UpdateValue(KBModel model, Dictionary<string, object> values)
		{
			return AddValue(model);
		}

		public static void RestoreValues(KBModel model)
		{
			Dictionary<string, object> values;
			// TryRemove makes each snapshot usable once, and nothing is written when no SaveValues
			// came first.
			if (SavedValues.TryRemove(model, out values))
			{
				foreach (var p in values)
				{
					model.SilentSetPropertyValue(p.Key, p.Value);
				}
			}
		}

		public static void SetValue(KBModel model, string key, object value)
		{
			model.SilentSetPropertyValue(key, value);
		}

		public static object GetValue(KBModel model, string key)
		{
			return model.GetPropertyValue(key);
		}

		public static void Reset(KBModel model, string key)
		{
			if (model == null)
				return;
			// Handlers see the value before it is cleared, and only when it is non-null.
			object obj = model.GetPropertyValue(key);
			if (obj != null && OnCachedObjectReset != null) 
				OnCachedObjectReset(obj);
			model.SilentResetProperty(key);
		}

	}
	/// <summary>
	/// Derived classes supply a key and a Create factory. The lock is static, so it is shared by
	/// every instance with the same TData.
	/// </summary>
	public abstract class CacheInModelProperty<TData>
	{
		private readonly static object _creation_lock = new object();

		public abstract string CacheKey { get; }

		/// <summary>
		/// CacheKey and the two flags are read here, before a derived constructor body runs, so
		/// overrides must not depend on derived fields. Each new instance adds its own handlers to
		/// the context events.
		/// </summary>
		public CacheInModelProperty()
		{
			Context.Opened += Context_Opened;
			Context.Closed += Context_Closed;
			if (RestoreAfterReloadModels)
			{
				CacheInModelProperty.SavePropertyValue(CacheKey);
			}
			if (ResetWhenObjectSaved)
			{
				Context.OnAfterSaveKBObject += OnObjectSaved;
			}
		}

		public virtual TData Create(KBModel model)
		{
			return default(TData);
		}

		/// <summary>
		/// Both flags are false unless overridden.
		/// </summary>
		public virtual bool RestoreAfterReloadModels { get; }

		public virtual bool ResetWhenObjectSaved { get; }

		public TData GetValue(KBModel model)
		{
			lock (_creation_lock)
			{
				object obj = model.GetPropertyValue(CacheKey);
				// A missing or null property fails the type test, so Create runs; if Create
				// returns null, it runs again on the next read.
				if (obj is TData data)
				{
					return data;
				}
				else
				{
					TData ret = Create(model);
					SetValue(model, CacheKey, ret);
					return ret;
				}
			}
		}

		public void SetValue(KBModel model, TData value)
		{
			SetValue(model, CacheKey, value);
		}

		public void Reset(KBModel model)
		{
			Reset(model, CacheKey);
		}

		private void Context_Opened(KBModel model)
		{
			this.Reset(model);
		}

		private void Context_Closed(KBModel model)
		{
			this.Reset(model);
		}

		public void OnObjectSaved(KBObjectEventArgs args)
		{
			// Acts only when the saved object's runtime type is exactly TData, and resets only
			// when the cached value is a KBObject with the same Guid.
			if (args.KBObject.GetType() == typeof(TData))
			{
				lock (_creation_lock)
				{
					if ((args.Model.GetPropertyValue(CacheKey) as KBObject)?.Guid == args.KBObject.Guid)
					{
						Reset(args.Model);
					}
				}
			}
		}

		public static TData GetValue(KBModel model, string key)
		{
			object obj = CacheInModelProperty.GetValue(model, key);
			// A non-null stored value of another type makes this cast throw InvalidCastException.
			if (obj != null)
				return (TData)obj;
			else
				return default(TData);
		}

		public static void SetValue(KBModel model, string key, TData value)
		{
			CacheInModelProperty.SetValue(model, key, value);
		}

		public static void Reset(KBModel model, string key)
		{
			CacheInModelProperty.Reset(model, key);
		}

	}
}
