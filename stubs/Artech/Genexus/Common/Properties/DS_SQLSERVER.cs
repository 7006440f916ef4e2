// Stand-in for the host IDE SDK: property names of the SQL Server data store.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Properties
{
    public static class DS_SQLSERVER
    {
        public const string DatabaseName_DisplayName = "DatabaseName";
        public const string UserId_DisplayName = "UserId";
        public const string UserPassword_DisplayName = "UserPassword";
    }
}
