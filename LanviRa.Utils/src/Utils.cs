using System;
using System.Linq;
using System.IO.Compression;
using System.Resources;
using System.Runtime.CompilerServices;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers;
using Artech.Common;
using Artech.Architecture.Common.Descriptors;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using Svg;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using System.Data;
using System.Web.Hosting;

namespace LanviRa.Utils
{
    public static class Tools
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DelimitLongLines(string longLine)
        {
            // Splitting on the characters of Environment.NewLine, not the whole string, turns each
            // CRLF into an empty piece between CR and LF. Each empty piece becomes "" and is
            // dropped by the Where, so blank lines in the input are dropped too. Example: "a\r\nb"
            // splits into "a", "", "b" and yields "a" +, a newline, then "b".
            return string.Join(" +" + Environment.NewLine, longLine.Split(Environment.NewLine.ToCharArray()).Select(x => DelimitText(x) ).Where(y => y != @"""""" ) );
        }

        private const string QUOTE = "\"";
        private const char SEPARATORQUOTE = '"';

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DelimitText(string text)
        {
            // The result always starts and ends with a double quote, so an empty text gives ""
            // (the value DelimitLongLines filters out).
            string delimitedText = QUOTE;
            // Embedded double quotes cannot appear inside a literal. Each one is replaced by
            // closing the literal, appending '"' and reopening it. Example: ab"c becomes "ab" +
            // '"' + "c".
            string[] texts = text.Split(SEPARATORQUOTE);
            for (int i = 0; i < texts.Length; i++)
            {
                delimitedText += texts[i];
                // No separator after the last piece, so n quotes produce exactly n inserted '"'
                // terms.
                if (i == texts.Length - 1) break;
                delimitedText += "\" + '\"' + \"";
            }
            return delimitedText + QUOTE;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string IISUser()
        {
            string retVal = null;
            try
            {
                Microsoft.Web.Administration.ApplicationPool selectedAppPool = null;
                // A new ServerManager reads the current IIS configuration on each call. Only the
                // first pool with the exact, case-sensitive name is used.
                foreach (var appPool in new Microsoft.Web.Administration.ServerManager().ApplicationPools)
                {
                    if (appPool.Name == "DefaultAppPool")
                    {
                        selectedAppPool = appPool;
                        break;
                    }
                }
                if (selectedAppPool != null)
                {
                    switch (selectedAppPool.ProcessModel.IdentityType)
                    {
                        case Microsoft.Web.Administration.ProcessModelIdentityType.NetworkService:
                            retVal = "NT AUTHORITY\\NETWORK SERVICE";
                            break;
                        case Microsoft.Web.Administration.ProcessModelIdentityType.LocalService:
                            retVal = "NT AUTHORITY\\LOCAL SERVICE";
                            break;
                        case Microsoft.Web.Administration.ProcessModelIdentityType.LocalSystem:
                            retVal = "NT AUTHORITY\\SYSTEM";
                            break;
                        case Microsoft.Web.Administration.ProcessModelIdentityType.SpecificUser:
                            // For a specific user, the name is read from the processModel
                            // element's userName attribute. The null-conditionals leave the result
                            // null when the element or attribute is missing.
                            retVal = (string)selectedAppPool.ChildElements["processModel"]?.Attributes["userName"]?.Value;
                            break;
                        case Microsoft.Web.Administration.ProcessModelIdentityType.ApplicationPoolIdentity:
                            // Pool identities are named after the pool itself, in the form IIS
                            // AppPool\DefaultAppPool.
                            retVal = "IIS AppPool\\" + selectedAppPool.Name;
                            break;
                    }
                }
            }
            catch (Exception) { };
            return retVal;

        }
    } // Classs Tools
    /// <summary>
    /// Names of structured data types looked up in the knowledge base. A dotted name addresses a
    /// level inside the type, formed as the type name, a dot, and the level name.
    /// </summary>
    public static class SDTNames
    {
        public const string GridStateSDTName = "SELDAZOGridState";
        public const string FilterValuesSDTLevelName = "SELDAZOGridState.FilterValue";

        public const string SELDAZOGridTotals = "SELDAZOGridTotals";
        public const string SELDAZOGridTotalsItem = "SELDAZOGridTotals.Column";
        public const string SELDAZOGridConfigurationSDTName = "SELDAZOGridConfiguration";
        public const string SELDAZOColumnsSDTName = "SELDAZOGridColumns";
        /// <summary>
        /// Derived constants keep level names in step with their parent type name. Renaming the
        /// parent renames the level.
        /// </summary>
        public const string SELDAZOColumnsSDTLevelName = SELDAZOColumnsSDTName + ".SELDAZOGridColumnsItem";
        public const string ColumnsInfo = "SELDAZOGridColumnInfo";
        public const string ColumnsInfoItem = ColumnsInfo + ".Column";
        public const string SELDAZOGridOrders = "SELDAZOGridOrders";
        public const string SELDAZOGridOrdersItem = SELDAZOGridOrders + ".SELDAZOGridOrdersItem";
        public const string SELDAZOValueDescriptionCollection = "SELDAZOValueDescriptionCollection";
        public const string SELDAZOValueDescriptionCollectionItem = SELDAZOValueDescriptionCollection + ".Item";
        public const string SELDAZOFilterValuesSDT = "SELDAZOFilterValuesSDT";
        public const string SELDAZOFilterValuesSDTItem = SELDAZOFilterValuesSDT + ".SELDAZOFilterValuesSDTItem";
        public const string SELDAZOFilterValuesSDTItemMultipleValueItem = SELDAZOFilterValuesSDTItem + ".MultipleValuesItem";
        public const string SELDAZONumericRangeSet = "SELDAZONumericRangeSet";
        public const string SELDAZONumericRangeSetItem = SELDAZONumericRangeSet + ".Item";
        public const string SELDAZODateRangeSet = "SELDAZODatetimeRangeSet";
        public const string SELDAZODateRangeSetItem = SELDAZODateRangeSet + ".Item";
        public const string SavedGridView = "SavedGridViewSDT";
        public const string SELDAZOAttributeValue = "SELDAZOAttributeValue";
        public const string SELDAZOAttributeValueItem = SELDAZOAttributeValue + ".Item";
        public const string SELDAZOExtendedGridMetadata = "K2BT_ExtendedGridMetadata";
        public const string SELDAZOExtendedGridMetadataColumn = SELDAZOExtendedGridMetadata + ".Column";
        public const string SELDAZOExtendedGridMetadataActionGroup = SELDAZOExtendedGridMetadata + ".ActionGroup";
        public const string SELDAZOExtendedGridMetadataColumnGroup = SELDAZOExtendedGridMetadata + ".ColumnGroup";
        public const string K2BT_CSVImportParameters = "K2BT_CSVImportParameters";
    }
 
#if UTILS_OUTPUT_COPY // OutputError, OutputMessage and OutputWarning are built from Output.cs
    /// <summary>
    /// Wraps a Message's code and text as a diagnostic. The public constructors fix the level at
    /// Error. Subclasses choose another level through the internal constructor.
    /// </summary>
    public class OutputError : Artech.Common.Diagnostics.OutputError
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutputError(Message msg) : base(msg.Code, msg.Text, MessageLevel.Error)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutputError(Message msg, params IPosition[] position) : base(msg.Code, msg.Text, MessageLevel.Error, position)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal OutputError(Message msg, MessageLevel level, params IPosition[] position) : base(msg.Code, msg.Text, level, position)
        {
        }
    }
    public class OutputMessage : OutputError
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutputMessage(Message msg) : base(msg, MessageLevel.Info)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutputMessage(Message msg, params IPosition[] position) : base(msg, MessageLevel.Info, position)
        {

        }
    }
    public class OutputWarning : OutputError
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutputWarning(Message msg) : base(msg, MessageLevel.Warning)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutputWarning(Message msg, params IPosition[] position) : base(msg, MessageLevel.Warning, position)
        {

        }
    }
#endif
}
