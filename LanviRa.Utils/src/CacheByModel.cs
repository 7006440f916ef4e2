/*
 * Lazily builds and keeps one value per model under the subclass's CacheKey. GetValue calls Create
 * only when ModelCache reports no entry for that model and key, then reads the entry back.
 * SetValue and Reset write or clear the same entry directly.
 */
using Artech.Architecture.Common.Objects;

namespace LanviRa.Utils
{
	public abstract class CacheByModel<TData>
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual TData Create(KBModel model)
		{
			// Subclasses override this to build the value. The base returns default(TData), and
			// GetValue stores it all the same.
			return default(TData);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public TData GetValue(KBModel model)
		{
			if (!ModelCache.IsCached(model, CacheKey))
			{
				ModelCache.SetValue(model, CacheKey, Create(model));
			}
			// On a miss, the freshly stored value is read back here rather than returned from
			// Create directly.
			return ModelCache.GetValue<TData>(model, CacheKey);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetValue(KBModel model, TData value)
		{
			ModelCache.SetValue(model, CacheKey, value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Reset(KBModel model)
		{
			ModelCache.ResetValue(model, CacheKey);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected CacheByModel()
		{
		}

		/// <summary>
		/// Every call passes this key with the model, so it picks which cached entry this class
		/// reads and writes.
		/// </summary>
		public abstract string CacheKey
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get;
		}
	}
}
