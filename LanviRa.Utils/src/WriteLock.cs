using System;
using System.Threading;
using Artech.Architecture.Common.Objects;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils
{        

	/// <summary>
	/// WriteLock utility class, uses mutexes to lock between processes.
	/// </summary>
	public class WriteLock: IDisposable
	{
		private static string GetLockIdRoot(KBModel model)
		{
			// Turns the KB location into a mutex name by joining its valid-filename segments with
			// "_", so every process opening the same KB gets the same name.
			return string.Join("_", model.KB.Location.Split(Path.GetInvalidFileNameChars(), StringSplitOptions.RemoveEmptyEntries)).TrimEnd('.');
		}

		public static IDisposable GetWriterLock(KBModel model, string lockId, [CallerFilePath]string sourceFile = "", [CallerLineNumber]int lineNumber = 0)
		{
			// The lock id is appended directly to the KB root, with no separator.
			return new WriteLock(model, GetLockIdRoot(model) + lockId, sourceFile, lineNumber);
		}

		/// <summary>
		/// Another way of using the lock. If true, we need to let SELDAZO use its locking mechanism to make sure the files are not changed by another tool.
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public static IDisposable GetWriterLock(KBModel model, bool reloadModel, [CallerFilePath]string sourceFile = "", [CallerLineNumber]int lineNumber = 0)
		{
			// The lock is taken before the reload, so the model is re-read while no other holder
			// can write.
			IDisposable ret = new WriteLock(model, GetLockIdRoot(model), sourceFile, lineNumber);
			if (reloadModel)
			{
				// Cached model-property values are saved and restored around the reload so that
				// they are not lost.
				try
				{
					CacheInModelProperty.SaveValues(model);
					model.KB.ReloadModels();
					CacheInModelProperty.RestoreValues(model);
				}
				catch
				{
					ret.Dispose();
					throw;
				}
			}
			return ret;
		}
		/// <summary>
		/// Locks the whole KB, like GetWriterLock(model, false): no reload. Used by part 008
		/// (GarmeLin.SELDAZO.Common), which holds the lock as a WriteLock.
		/// </summary>
		public static WriteLock GetWriterLock(KBModel model)
		{
			return new WriteLock(model, GetLockIdRoot(model));
		}
		private readonly string lockId;
		internal readonly int processId;
		internal readonly int threadId;
		private readonly Mutex mutex;
		private bool disposed;
		public WriteLock(KBModel model, string lockId, [CallerFilePath]string sourceFile = "", [CallerLineNumber]int lineNumber = 0)
		{
			this.lockId = lockId;
			processId = Process.GetCurrentProcess().Id;
			threadId = Thread.CurrentThread.ManagedThreadId;
			mutex = new Mutex(false, this.lockId);

			try
			{
				// Waits without limit in 10-second steps.
				do
				{
				} while (!mutex.WaitOne(10000));
			}
			catch (AbandonedMutexException)
			{
				// The mutex is acquired even when it was abandoned.
			}
		}
		~WriteLock()
		{
			// A mutex can only be released by the thread that owns it, so a release from the
			// finaliser thread fails and is just logged.
			Dispose();
		}
		public void Dispose()
		{
			// Not thread-safe; repeat calls after the first do nothing.
			if (disposed)
				return;
			try
			{
				mutex.ReleaseMutex();
			}
			catch (Exception ex)
			{
				SELDAZOOutput.InternalError(string.Format("Exception releasing lock on '{0}' by process {1}, thread {2}.", lockId, processId, threadId), ex);
			}
			finally
			{
				mutex.Dispose();
				disposed = true;
			}
		}
	}
}
