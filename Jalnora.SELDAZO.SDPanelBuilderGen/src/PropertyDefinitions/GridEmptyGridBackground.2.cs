/*
 * Declares a property that holds a reference to a knowledge base object. Its shared Instance is
 * created once, in the static constructor that runs before the type is first used.
 */
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Properties;
using System;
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
    internal class GridEmptyGridBackground: Property<KBObjectReference>
    {
		
		static GridEmptyGridBackground()
		{
			Instance = new GridEmptyGridBackground();
			// Limits the objects the reference may point to to the Image object type.
			Instance.ObjectTypes = new Guid[] { Jalnora.Genexus.Common.Objects.Image.Guid };
		}
	}
}
