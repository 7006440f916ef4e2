// Stand-in for the host IDE SDK: the type ids of object parts.
using System;

namespace Artech.Genexus.Common.Parts
{
    public static class PartType
    {
        public static readonly Guid Variables = new Guid("e4c4ade7-53f0-4a56-bdfd-843735b66f47");
        public static readonly Guid Rules = new Guid("9b0a32a3-de6d-4be1-a4dd-1b85d3741534");
        public static readonly Guid Events = new Guid("c44bd5ff-f918-415b-98e6-aca44fed84fa");
        public static readonly Guid WebForm = new Guid("d24a58ad-57ba-41b7-9e6e-eaca3543c778");
        public static readonly Guid Conditions = new Guid("763f0d8b-d8ac-4db4-8dd4-de8979f2b5b9");
        public static readonly Guid Procedure = new Guid("528d1c06-a9c2-420d-bd35-21dca83f12ff");
    }
}
