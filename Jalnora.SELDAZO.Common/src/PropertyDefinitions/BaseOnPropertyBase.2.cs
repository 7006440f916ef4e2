/*
 * Empty abstract base for properties whose value is a BasedOnReference. It adds no members, so all
 * behaviour comes from Property<BasedOnReference>.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Common.Properties;

using System.ComponentModel.Design;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers.BasedOn;
using Artech.Common.Helpers.Data;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class BaseOnPropertyBase : Property<BasedOnReference>
	{
	}
}
