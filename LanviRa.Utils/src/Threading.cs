using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Threading;
using LanviRa.Utils.Services;

namespace LanviRa.Utils
{
    /// <summary>
    /// Base class for performing delegate functions in background threads.
    /// </summary>
    public abstract class Threading
    {
        /// <summary>
        /// Kept between 0 and MaxWorkingThreads by the setter; values outside that range are
        /// clamped and reported.
        /// </summary>
        private static int m_WorkingThreadsNo = 0;
        private static object m_AnyThreadIsWorkingLock = new object();
        private static SafeValue<Threading> currentThread = new SafeValue<Threading>();

        #region constants
        public const string ProcessCancelledByUser = "Process {0} cancelled by user.";
        #endregion

        #region Fields
        /// <summary>
        /// A single queue is shared by every Threading instance and is drained by CheckQueue and
        /// CancelAll.
        /// </summary>
        private static readonly Queue<Threading> m_Queue = new Queue<Threading>();
        private const int MaxWorkingThreads = 4;
        private BackgroundWorker m_Worker = null;
        private string m_WorkName = null;
        private bool m_SupportsCancel;
        private object[] TaskParameters;
        public string FeedbackDialogText = null;
        Guid feedbackDialogKey = Guid.Empty;
        #endregion

        #region Properties
        /// <summary>
        /// Return the total number of threads of this process that are working.
        /// </summary>
        static int WorkingThreadsNo
        {
            get { return m_WorkingThreadsNo; }
            set
            {
                // Only the setter takes the lock. Reads through the getter return the field
                // directly.
                lock (m_AnyThreadIsWorkingLock)
                {
                    if (value < 0) // This shouldn't happen.. because we should have only positive incrementing/decrementing threads
                    {
                        SELDAZOOutput.InternalError("Threading counter reset to zero.");
                        m_WorkingThreadsNo = 0;
                        return;
                    }

                    if (value > MaxWorkingThreads) // This could happen if we forget to decrement the counter. 
                    {
                        SELDAZOOutput.InternalError("Threading counter set to maximum.");
                        m_WorkingThreadsNo = MaxWorkingThreads;
                        return;
                    }

                    m_WorkingThreadsNo = value;
                }
            }
        }

        /// <summary>
        /// Instance of the backgroundworker. To call an instance from another object use the 'static' version.
        /// </summary>
        BackgroundWorker BWorker
        {
            get
            {
                if (m_Worker == null)
                    m_Worker = new BackgroundWorker();

                return m_Worker;
            }
            set { m_Worker = value; }
        }

        /// <summary>
        /// Has a cancellation been requested? This can be useful to prevent
        /// another base from being called and continuing with a task if one
        /// of the base in this hierarchy was cancelled.
        /// </summary>
        public bool CancelRequested { get; private set; }

        /// <summary>
        /// Return value if false or true depending on the returned value of the
        /// calling thread, will return null until the thread job is completed.
        /// </summary>
        public bool? ReturnValue { get; private set; }

        public Statuses Status
        {
            get
            {
                // Busy is checked first, so a running job reports Working even when the counter is
                // at its limit.
                if (BWorker.IsBusy) return Statuses.Working;
				// While a build is running in the IDE, no new job may start.
				if (CommonServices.IDEUIService.IsGXBuilding) return Statuses.Disabled;
                if (WorkingThreadsNo >= MaxWorkingThreads) return Statuses.Disabled;
                return Statuses.Available;
            }
        }

        /// <summary>
        /// Based only the static countdown of working threads. Very similar to the Status
        /// property, but the need for this one is to prevent "necessary" redundant counter
        /// checks in BackgroundWorker.DoWork().
        /// </summary>
        public static Statuses Availability
        {
            get
            {
                // This reflects only the job held in currentThread, not the instance being asked
                // about.
                if (currentThread.Value != null && currentThread.Value.BWorker.IsBusy) return Statuses.Working;
				if (CommonServices.IDEUIService.IsGXBuilding) return Statuses.Disabled;
                if (WorkingThreadsNo >= MaxWorkingThreads) return Statuses.Disabled;
                return Statuses.Available;
            }
        }

        /// <summary>
        /// Gets a value indicating whether The activity is finished because of an exception or a success execution.
        /// </summary>
        public bool IsWorkComplete
        {
            get { return !BWorker.IsBusy; }
        }

        public string WorkName
        {
            get { return m_WorkName; }
            // A trailing space is added, so a work name of "Export" is stored as "Export ".
            set { m_WorkName = value + " "; }
        }

        public static bool IsWorking
        {
            // This stays true from the moment a job becomes current until CheckQueue clears it
            // with nothing left to start.
            get { return currentThread.Value != null; }
        }
        #endregion

        #region Helpers
        public static void CancelAll()
        {
            // Each dequeued job is cancelled; the current job stays current, so IsWorking still
            // follows the running job. The queue is empty when this returns.
            while (m_Queue.Count > 0)
                m_Queue.Dequeue().Cancel();
        } // CancelAll()

        public static void CancelAll(Type type)
        {
            // Matching jobs stay in the queue; CheckQueue discards them later because
            // CancelRequested is set.
            foreach (var thread in m_Queue)
            {
                if (type.IsAssignableFrom(thread?.GetType()))
                    thread.Cancel();
            }
        }
        #endregion

        #region Subs
        public void Cancel()
        {
            CancelRequested = true;

            // CancelAsync is called only on a running worker that allows cancellation and has no
            // cancellation pending yet.
            if (BWorker.WorkerSupportsCancellation && BWorker.IsBusy && !BWorker.CancellationPending)
                BWorker.CancelAsync();

            // The message is shown only while the job is still busy. Cancelling a job that is
            // queued or already finished stays silent.
            if (CancelMessageEnabled && !IsWorkComplete)
                SELDAZOOutput.Error(string.Format(ProcessCancelledByUser, m_WorkName));
        } // Cancel()

        public Threading()
        : this(false)
        {
        } //Threading()

        public Threading(bool SupportsCancel)
        : this(SupportsCancel, "")
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether a message is shown when the task is cancelled.
        /// </summary>
        public bool CancelMessageEnabled = true;

        public Threading(bool SupportsCancel, string workName)
        {
            m_SupportsCancel = SupportsCancel;
            WorkName = workName;
        } //Threading()

        private bool DoInBackground(params object[] parameters)
        {
            // When the .Queue() function is called for the first time,
            // it does nothing else than to check if it's possible to work
            // in the background and if so, call that function, if not
            // add it to the queue. All the rest is up to DoInBackground

            // If the current object can't be launched, just exit. Its queue function
            // will be called internally when another thread finishes its work.
            // (if it is pending and queued that is).
            if (Status != Statuses.Available) return false;

            // If the thread is available go forward..
            CancelRequested = false;
            ReturnValue     = null;
            // The handlers go on a fresh worker each run, because WorkerCompleted disposes the
            // worker and the BWorker getter then creates a new one.
            BWorker.DoWork += (obj, e) => Worker(parameters);
            BWorker.RunWorkerCompleted += WorkerCompleted;
            BWorker.Disposed += WorkerDisposed;
            BWorker.ProgressChanged += WorkerProgressChanged;
            BWorker.WorkerSupportsCancellation = m_SupportsCancel;
            // The counter is raised before the worker starts, so other jobs see the slot as taken
            // as soon as possible.
            WorkingThreadsNo++;
            BWorker.RunWorkerAsync();
            return true;
        } // DoInBackground()

        public bool Enqueue(params object[] parameters)
        { // This is the public version of Queue()
            // The parameters are stored so that CheckQueue or the static Enqueue can start a
            // queued job later with the same arguments.
            TaskParameters = parameters;

            // Queue it to be worked as soon as any thread finishes its work.
            if (Status != Statuses.Available)
            {
                m_Queue.Enqueue(this);
                return true;
            }
            else // or just run it if there is no task using the threads.
            {
                currentThread.Set(this);
                return currentThread.Value.DoInBackground(parameters);
            }
        } // Queue()

        private void Worker(params object[] parameters)
        {
            // The feedback dialog opens only when the text is set and an IDE UI is present.
            if (FeedbackDialogText != null && Context.IsRunningWithUI)
            {
                feedbackDialogKey = CommonServices.IDEUIService.StartFeedbackDialog(FeedbackDialogText);
            }
            // Allow access to the working task from inside the task
            if (WorkStarted != null)
                WorkStarted.Invoke(this, parameters);

            // Start to log errors and messages of the output window.
            SELDAZOOutput.StartJob();

            try
            {
                // ReturnValue stays null until Task returns.
                ReturnValue = Task(parameters);
            }
            finally
            {
                // When the job is done, free the threading counter and
                // free the object from the queue, allowing a new instance or object to be ran.
                SELDAZOOutput.EndJob();
            }
        } // Worker()

        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The slot is freed before WorkComplete handlers run and before CheckQueue starts the
            // next job.
            WorkingThreadsNo--;
            if (e.Error != null)
            {
                ReturnValue = false;
                SELDAZOOutput.Error(e.Error);
            }
            if (WorkComplete != null)
                // The object is free, we can call events safely.
                // (Just in case any event invalidates g_CurrentThread.)
                WorkComplete.Invoke(this, TaskParameters);

            // The dialog key is reset so a later run of this instance does not close a dialog that
            // is no longer open.
            if (feedbackDialogKey != Guid.Empty)
            {
                CommonServices.IDEUIService.EndFeedbackDialog(feedbackDialogKey);
                feedbackDialogKey = Guid.Empty;
            }

            // Disposing and nulling the worker makes the next DoInBackground attach its handlers
            // to a new worker instead of stacking them on this one.
            BWorker.Dispose();
            BWorker = null;
            CheckQueue();
        } // WorkerCompleted()

        /// <summary>
        /// For threads already created or overriden with .Cancel().
        /// </summary>
        /// <param name="thread"></param>
        public static void Enqueue(Threading thread)
        {
            // Availability is used instead of Status, because the given thread may not have a
            // worker of its own yet.
            if (Availability == Statuses.Available)
            {
                currentThread.Set(thread);
                currentThread.Value.DoInBackground(thread.TaskParameters);
            }
            else
                m_Queue.Enqueue(thread);
        } // Enqueue()

        /// <summary>
        /// The 'heart' of the threads thing, called in WorkerCompleted() (free object) 
        /// and Queue() (not enough resources), to pick the next th available thread to be 
        /// launched if any.
        /// </summary>
        public static void CheckQueue()
        {
            // The current job is cleared first. Jobs that were cancelled while queued are dropped,
            // and only the first one not cancelled is started.
            currentThread.Set(null);
            // It's been some time since the introduction of this function.. why current is not a
            // link but a reference..? (Since it should be automatically garbage collected when 
            // no reference is kept..) The issue is that this task helper is supposed to continue
            // working on the current task and not the next in the queue. If we change the value
            // before the thread is completely finished?
            while (m_Queue.Count > 0)
            {
                if (Availability != Statuses.Available) break;
                currentThread.Set(m_Queue.Dequeue());
                if (!currentThread.Value.CancelRequested)
                {
                    currentThread.Value.DoInBackground(currentThread.Value.TaskParameters);
                    break;
                }
            }
        } // CheckQueue()
        #endregion

        #region Abstract
        /// <summary>
        /// This function is the one containing the job to be done in a new thread.
        /// CancellationPending should be checked in order to stop this function's loop.
        /// parameters is the array of variables that contains all the static and dynamic
        /// data that this function requieres to perform its job. All this data must be given
        /// when declaring the pointer to this function (RunWorkerAsync()).
        /// </summary>
        public abstract bool Task(params object[] parameters);
        #endregion

        #region Virtual
        /// <summary>
        /// Allow access to the working object by delegation from the static object.
        /// </summary>
        public virtual event ThreadEventHandler WorkStarted;

        public virtual event ThreadEventHandler WorkComplete;
        public virtual void WorkerProgressChanged(object sender, ProgressChangedEventArgs e) { }
        public virtual void WorkerDisposed(object sender, EventArgs e) { }
        #endregion

        #region Enums or Delegates
        public delegate void ThreadEventHandler(Threading sender, params object[] parameters);

        public enum Statuses { Available, Working, Disabled };

        #endregion

        #region Embedded classes
        public class SafeCounter
        {
            int m_value;

            public SafeCounter() : this(0)
            {
            }

            public SafeCounter(int value)
            {
                Set(value);
            }

            public int Value { get { return m_value; } }

            public int Set(int value)
            {
                // Returns the previous value.
                return Interlocked.Exchange(ref m_value, value);
            }
            
            public int Increment()
            {
                return Interlocked.Increment(ref m_value);
            }

            public int Decrement()
            {
                return Interlocked.Decrement(ref m_value);
            }
        }

        public class SafeFlag
        {
            int m_value;

            public SafeFlag() : this(false)
            {
            }

            public SafeFlag(bool value)
            {
                Value = value;
            }

            public bool Value
            {
                get
                {
                    // 1 is stored as true and 0 as false.
                    return m_value == 1;
                }
                set
                {
                    Interlocked.Exchange(ref m_value, value ? 1 : 0);
                }
            }

            public bool CheckAndSet(bool checkValue, bool setValue)
            {
                // Returns whether the previous value was true, not whether the exchange happened.
                return Interlocked.CompareExchange(ref m_value, (setValue ? 1 : 0), (checkValue ? 1 : 0)) == 1;
            }
        }

        public class SafeValue<T> where T : class
        {
            T m_value;

            public SafeValue() : this(null)
            {
            }

            public SafeValue(T value)
            {
                Set(value);
            }

            public T Value { get { return m_value; } }

            public T Set(T value)
            {
                // Returns the previous reference.
                return Interlocked.Exchange<T>(ref m_value, value);
            }

        }
        #endregion
    } // clas Threading
}
