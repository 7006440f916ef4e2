// Its callers are the form items (CommonFilterAttribute, CommonVariableInFormSection, the pattern elements), their containers and Helper.
using System.Text;
using Artech.Genexus.Common;

namespace GarmeLin.SELDAZO.Common.Item
{
	/// <summary>
	/// An item of a form or grid (attribute, variable, filter, text block…): its name, type, link and control info.
	/// </summary>
	public interface IBaseItem
	{
		string GetBaseItemName();
		string GetId();
		string GetDescription();
		string GetThemeClass();
		bool IsRequired();
		string GetTooltip();
		string GetAlternateText();
		string GetLeftText();
		string GetRightText();
		ITypedObject GetTypeInfo();
		string GetContextualHelpValue();
		Jalnora.SELDAZO.Common.CommonLink GetLink();
		GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo GetControlInfo();
		string GetGridColumnControlName(bool shouldGenerateGridWithoutBaseTable);
		void ItemStartCode(StringBuilder sb);
	}
}
