/*
 * Groups the three kinds of transformation that a layout rule carries: code transformations, web
 * form transformations and variable transformations. Each kind is held as its own collection.
 */
using Artech.Common.Collections;

namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface ISettingsTransformationsElement
	{
		IBaseCollection<ISettingsCodeTransformationElement> ICodeTransformations { get; }
		IBaseCollection<ISettingsWebFormTransformationElement> IWebFormTransformations { get; }
		IBaseCollection<ISettingsVariablesTransformationElement> IVariablesTransformations { get; }
	}
}
