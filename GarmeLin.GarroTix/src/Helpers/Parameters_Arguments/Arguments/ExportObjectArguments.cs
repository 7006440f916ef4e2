/*
 * Builds the arguments for an export object on top of the shared report arguments. The constructor
 * passes the parameters, filter and orders to the base and keeps one flag that says whether the
 * export goes into the HTTP response. DefineVariables uses that flag to decide whether the export
 * needs variables of its own.
 */
using System.Collections.Generic;
using GarmeLin.GarroTix.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments
{
    public class ExportObjectArguments : BaseReportObjectArguments
    {
        private readonly bool _includeInHttpResponse;

        public ExportObjectArguments(BaseParameters workWithParameters, FilterElement filterElement, OrdersElement ordersElement, bool includeInHttpResponse)
            : base(workWithParameters, filterElement, ordersElement)
        {
            _includeInHttpResponse = includeInHttpResponse;
        }

        public override void DefineVariables(IDictionary<string, string> varDefinitions)
        {
            // Only an export that does not go into the response gets the two variables: a filename
            // based on the URL domain and a 512-character error message. Otherwise nothing is
            // added to the dictionary.
            if (!_includeInHttpResponse)
            {
                #region Export
                Helper.AddVariable(varDefinitions, "ExcelFilename", Artech.Genexus.Common.Helpers.Variables.BasedOnDomain("ExcelFilename", "URL"));

                Helper.AddVariable(varDefinitions, "ErrorMessage", Artech.Genexus.Common.Helpers.Variables.Basic("ErrorMessage", null, eDBType.CHARACTER, 512));
                #endregion
            }
        }
    }
}
