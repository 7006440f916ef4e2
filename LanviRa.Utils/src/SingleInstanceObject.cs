/*
 * Lazily builds and caches one TData value for the current model. Instance calls the abstract Get
 * with Model on first read and keeps the result until ResetCache clears it. The open and close
 * handlers clear the cache, as does a save of an object whose runtime type equals Type and whose
 * name matches Name.
 */
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using System;

namespace LanviRa.Utils
{
    public abstract class SingleInstanceObject<TData>
        where TData : class
    {
        #region Cached Instance

        private TData m_instance;

        public abstract TData Get(Artech.Architecture.Common.Objects.KBModel model);

        #endregion

        #region instance Data
        /// <summary>
        /// Grant access to group of KBObjects
        /// </summary>
        public TData Instance
        {
            get
            {
                // If Model is null, Get is skipped and null is returned. A null result from Get is
                // not kept, so Get runs again on the next read.
                if (m_instance == null && Model != null)
                    m_instance = Get(Model);
                return m_instance;
            }
        }
        #endregion

        #region Model and Naming
        /// <summary>
        /// Knoweldbase Model where this group of object is instantiated
        /// </summary>
        public KBModel Model => Context.Model;

        /// <summary>
        /// Compared to the saved object's exact runtime type, so objects of derived types do not
        /// trigger a reset.
        /// </summary>
        public virtual Type Type => typeof(TData);

        private readonly string nt;

        public virtual string Name => nt;

        #endregion
        #region Save Boud Context
        private void Context_Opened(KBModel Model)
        {
            ResetCache();
        }

        private void Context_Closed(KBModel Model)
        {
            ResetCache();
        }

        public virtual void OnKBObjectSaved(KBObjectEventArgs args)
        {
            // A null Name matches every object of the type, and names are compared
            // case-insensitively.
            if (args.KBObject.GetType() == Type && 
                (Name == null || String.Compare(Name, args.KBObject.Name, true) == 0))
                    ResetCache();
        }

        #endregion Identity
        #region Reset
        /// <summary>
        /// Remobes cached data
        /// </summary>
        public void ResetCache()
        {
            // The next read of Instance rebuilds the value through Get.
            this.m_instance = null;
        }
        #endregion

    }

}
