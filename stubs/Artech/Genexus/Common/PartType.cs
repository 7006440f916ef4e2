// Stand-in for the host IDE SDK: the type ids of object parts (each part class carries the same value as its [Guid]).
using System;

namespace Artech.Genexus.Common
{
    public static class PartType
    {
        public static readonly Guid Variables = new Guid("a7e1c0de-0000-4000-9000-000000000001");
        public static readonly Guid Rules = new Guid("a7e1c0de-0000-4000-9000-000000000002");
        public static readonly Guid Events = new Guid("a7e1c0de-0000-4000-9000-000000000003");
        public static readonly Guid Procedure = new Guid("a7e1c0de-0000-4000-9000-000000000004");
        public static readonly Guid WebForm = new Guid("a7e1c0de-0000-4000-9000-000000000005");
        public static readonly Guid Conditions = new Guid("a7e1c0de-0000-4000-9000-000000000008");
        public static readonly Guid Documentation = new Guid("a7e1c0de-0000-4000-9000-000000000009");
    }
}
