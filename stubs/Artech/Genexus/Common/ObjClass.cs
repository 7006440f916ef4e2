// Stand-in for the host IDE SDK: the object type identifiers (each object class carries the same value as its [Guid]).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common
{
    public static class ObjClass
    {
        public static readonly Guid Module = new Guid("a7e1c0de-0000-4000-8000-000000000001");
        public static readonly Guid Folder = new Guid("a7e1c0de-0000-4000-8000-000000000002");
        public static readonly Guid Transaction = new Guid("a7e1c0de-0000-4000-8000-000000000010");
        public static readonly Guid WebPanel = new Guid("a7e1c0de-0000-4000-8000-000000000011");
        public static readonly Guid SDPanel = new Guid("a7e1c0de-0000-4000-8000-000000000028");
        public static readonly Guid Procedure = new Guid("a7e1c0de-0000-4000-8000-000000000012");
        public static readonly Guid Attribute = new Guid("a7e1c0de-0000-4000-8000-000000000013");
        public static readonly Guid Domain = new Guid("a7e1c0de-0000-4000-8000-000000000014");
        public static readonly Guid SDT = new Guid("a7e1c0de-0000-4000-8000-000000000015");
        public static readonly Guid Theme = new Guid("a7e1c0de-0000-4000-8000-000000000016");
        public static readonly Guid Image = new Guid("a7e1c0de-0000-4000-8000-000000000017");
        public static readonly Guid DataProvider = new Guid("a7e1c0de-0000-4000-8000-000000000018");
        public static readonly Guid UserControl = new Guid("a7e1c0de-0000-4000-8000-000000000019");
        public static readonly Guid Language = new Guid("a7e1c0de-0000-4000-8000-00000000001a");
        public static readonly Guid ColorPalette = new Guid("a7e1c0de-0000-4000-8000-00000000001b");
        public static readonly Guid Table = new Guid("a7e1c0de-0000-4000-8000-00000000001c");
        public static readonly Guid DesignSystem = new Guid("a7e1c0de-0000-4000-8000-00000000001d");
        public static readonly Guid DesignSystemClass = new Guid("a7e1c0de-0000-4000-8000-00000000001e");
        public static readonly Guid Group = new Guid("a7e1c0de-0000-4000-8000-00000000001f");
        public static readonly Guid DataSelector = new Guid("a7e1c0de-0000-4000-8000-000000000020");
        public static readonly Guid DataView = new Guid("a7e1c0de-0000-4000-8000-000000000021");
        public static readonly Guid DataViewIndex = new Guid("a7e1c0de-0000-4000-8000-000000000022");
        public static readonly Guid ExternalObject = new Guid("a7e1c0de-0000-4000-8000-000000000023");
        public static readonly Guid TranslationMessage = new Guid("a7e1c0de-0000-4000-8000-000000000024");
        public static readonly Guid ThemeClass = new Guid("a7e1c0de-0000-4000-8000-000000000025");
        public static readonly Guid ThemeColor = new Guid("a7e1c0de-0000-4000-8000-000000000026");
        public static readonly Guid Query = new Guid("a7e1c0de-0000-4000-8000-000000000040");
        public static readonly Guid ThemeTransformation = new Guid("a7e1c0de-0000-4000-8000-000000000041");
        public static readonly Guid WikiFileKBObject = new Guid("a7e1c0de-0000-4000-8000-000000000027");
    }
}
