/*
 * Declares a class-typed property and creates its shared Instance once, in the static constructor
 * that runs before the type is first used.
 */
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI.TypeEditors;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Objects;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
    internal class GridEmptyGridBackgroundClass: Property<ClassType>
    {
		/// <summary>
		/// This default resolver supplies a ClassType named Image, built on the model taken from
		/// the property bag. It always reports success and lists no dependencies, so the default
		/// does not change when other properties do.
		/// </summary>
		private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = new ClassType(ResolverHelper.GetModel(properties), "Image");
				return true;
			}

			public string[] GetDependencies()
			{
				return new string[0];
			}
		}

		
		static GridEmptyGridBackgroundClass()
		{
			Instance = new GridEmptyGridBackgroundClass();
		}
	}
}
