/*
 * Declares an empty abstract property whose value is a BasedOnReference. It adds no members and
 * sets no property name, leaving all behavior to the base.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Components.TypeConverter;
using Artech.Common.Framework.IO;
using Jalnora.SELDAZO.Common.Properties.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.ComponentPackage;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ItemImagesProperty : Property<BasedOnReference>
	{
    }
}
