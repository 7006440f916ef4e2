/*
 * Declares the common shape of settings elements: each reaches the shared settings and its parent,
 * and can produce a copy.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Resources;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix
{
    public interface IGarroTixSettingsElement
	{
		GarroTixSettings Settings { get; }
		IGarroTixSettingsElement Parent { get; }
		IGarroTixSettingsElement Clone();
	}    
}
