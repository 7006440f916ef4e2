/*
 * Report-side data item: description, field name, value expression and type info, variable and
 * control-type flags, report width with a default-width flag, and multiline and use-in-report
 * flags. AppendAssignmentValueCode writes into the caller's StringBuilder.
 */
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.Report
{
	public interface IDataItem
	{
		string Description { get; }
		void AppendAssignmentValueCode(StringBuilder sb);
		bool GetHasRunTimeColumnSelection();
		string FieldName { get; }
		ITypedObject GetTypeInfo();
		string ValueExpression { get; }
		bool IsVariable { get; }
		bool HasDefinedControlType { get; }
		LanviRaControlType_Enum DefinedControlType { get; }
		bool IsUseInReport { get; }
		int GetReportWidth();
		bool IsDefaultReportWidth { get; }
		bool IsMultilineReportColumn { get; }
	}
}
