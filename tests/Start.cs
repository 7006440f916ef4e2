using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Packages;
using Xunit;

namespace Tests
{
    static class Start
    {
        // Creates a package as the start does: by its type, then Initialize and PostInitialize; the object types it declares are registered.
        public static T CreatePackage<T>() where T : AbstractPackage
        {
            var package = (T)Activator.CreateInstance(typeof(T));
            package.Initialize(null);
            package.PostInitialize();
            foreach (KBObjectDescriptor descriptor in package.GetKBObjectDescriptors())
                KBObjectDescriptor.Register(descriptor);
            return package;
        }
    }

    // The start closes the knowledge base as the IDE does: 004's package hears BeforeCloseKB, so 019's Context lets go of the
    // knowledge base the active version's event gave it, and raises Closed, which its caches hear, once.
    public class StartTests
    {
        [Fact]
        public void ClosingTheKnowledgeBase_LeavesTheContextWithoutIt_AndRaisesClosedOnce()
        {
            Assert.Contains("Closed 1 time(s), with Sample; the context holds no knowledge base", StartDomain.Run(null, "", typeof(ContextClosed), out _, "set-active-version", "Sample"));
        }

        public static class ContextClosed
        {
            static readonly List<string> closed = new List<string>();

            public static void BeforeStart() => LanviRa.Utils.Context.Closed += model => closed.Add(model?.KB.Name);

            public static string Run() => $"Closed {closed.Count} time(s), with {string.Join(", ", closed)}; the context holds {LanviRa.Utils.Context.Model?.KB.Name ?? "no knowledge base"}";
        }
    }
}
