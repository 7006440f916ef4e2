/*
 * Takes a string-to-string map of variable definitions and appends context load code to the
 * StringBuilder the caller passes in.
 */
using System.Collections.Generic;
using System.Text;

namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface ISettingsContext
	{
		void DefineVariables(IDictionary<string, string> varDefinitionList);
		void AppendContextLoadCode(StringBuilder sb);
	}
}
