// Stand-in for the host IDE SDK: the arguments of a knowledge base event (open, close).
using System;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.Common.Events
{
    public class KBEventArgs : EventArgs
    {
        public KBEventArgs(KnowledgeBase kb)
        {
            KB = kb;
        }

        public KnowledgeBase KB { get; }
    }
}
