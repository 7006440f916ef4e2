// Stand-in for the host IDE SDK: the base of build tasks run against an open knowledge base.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

namespace Artech.MsBuild.Common
{
    public abstract class ArtechTask
    {
        /// <summary>The knowledge base the task works on (opened by the host).</summary>
        public KnowledgeBase KB { get; set; }

        public abstract bool Execute();

        /// <summary>Writes the IDE output lines to the console while the task runs.</summary>
        protected void OutputSubscribe()
        {
            if (CommonServices.Output is OutputService s)
                s.LineWritten += WriteLine;
        }

        protected void OutputUnsubscribe()
        {
            if (CommonServices.Output is OutputService s)
                s.LineWritten -= WriteLine;
        }

        private static void WriteLine(string window, string line) => Console.WriteLine(line);

        public static string ResolveFilePath(string path) => string.IsNullOrEmpty(path) ? path : System.IO.Path.GetFullPath(path);
    }
}
