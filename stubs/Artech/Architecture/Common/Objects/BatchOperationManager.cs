// Stand-in for the host IDE SDK: groups the changes made to a model into one batch operation (from ScopedBatchOperation until the scope is disposed).
using System;
using System.Collections.Generic;

namespace Artech.Architecture.Common.Objects
{
    public static class BatchOperationManager
    {
        private static readonly Dictionary<KBModel, int> s_depth = new Dictionary<KBModel, int>();

        /// <summary>Whether a batch operation is open on the model.</summary>
        public static bool IsInBatchOperation(KBModel model) => model != null && s_depth.ContainsKey(model);

        /// <summary>Opens a batch operation on the model; disposing the result closes it (scopes nest).</summary>
        public static IDisposable ScopedBatchOperation(KBModel model)
        {
            s_depth[model] = (s_depth.TryGetValue(model, out int depth) ? depth : 0) + 1;
            return new Scope(model);
        }

        private sealed class Scope : IDisposable
        {
            private KBModel m_model;

            public Scope(KBModel model) { m_model = model; }

            public void Dispose()
            {
                if (m_model == null)
                    return;
                if (--s_depth[m_model] == 0)
                    s_depth.Remove(m_model);
                m_model = null;
            }
        }
    }
}
