/*
 * Declares a property that holds a reference to a knowledge base object. The static constructor
 * builds the shared Instance once and limits ObjectTypes to image objects.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Packaging;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using System;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
    internal class GridEmptyGridBackground : Property<KBObjectReference>
    {
        static GridEmptyGridBackground()
        {
            Instance = new GridEmptyGridBackground();
            Instance.ObjectTypes = new Guid[] { KBObject.KBOBJECT_IMAGE };
        }

    }
}
