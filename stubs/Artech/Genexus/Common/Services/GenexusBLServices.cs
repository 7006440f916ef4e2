// Stand-in for the host IDE SDK: the GeneXus business-logic services.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Services
{
    public static class GenexusBLServices
    {
        public static UserControlsManager UserControlsManager { get; set; } = new UserControlsManager();
        public static TransactionRelations TransactionRelations { get; set; } = new TransactionRelations();
        public static LanguageService Language { get; set; } = new LanguageService();

        /// <summary>Whether the language service (parsers) can be used.</summary>
        public static bool IsLanguageAvailable => Language != null;
    }
}
