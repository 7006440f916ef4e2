// Stand-in for the host IDE SDK: the data types of attributes and variables.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common
{
    public enum eDBType
    {
        NUMERIC = 0,
        CHARACTER = 1,
        DATE = 2,
        VARCHAR = 3,
        LONGVARCHAR = 4,
        DATETIME = 5,
        BOOLEAN = 6,
        BINARY = 7,
        BLOB = 8,
        BLOB_BITMAP = 9,
        GX_SDT = 10,
        GX_BUSCOMP = 11,
        GX_BUSCOMP_LEVEL = 12,
        INT16 = 13,
        INTEGER = 14,
        DECIMAL = 15,
        FLOAT = 16,
        LONGCHAR = 17,
        LONG_VARCHAR = 18,
        IMAGE = 19,
        BLOB_TYPE = 20,
        COLLECTION = 21,
        CURRENCY = 22,
        DATE_TIME = 23,
        DBTIME = 24,
        EXTERNAL_VARCHAR = 25,
        GUID = 26,
        GX_DATE_TIME = 27,
        GX_TIME = 28,
        INT8 = 29,
        SDT = 30,
        SHORT_INTEGER = 31,
        UINT64 = 32,
        UNDEFINED = 33,
        UNKNOWN = 34,
        VARBINARY = 35,
        Boolean = 36,
        BITMAP = 37,
        VIDEO = 38,
    }
}
