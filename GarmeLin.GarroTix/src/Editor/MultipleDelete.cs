/*
 * Declares four empty resolvers for the multiple-delete error, confirmation, success and rollback
 * messages. Each takes all its behavior from LanguageStringResolver, so the four differ only by
 * type.
 */
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.SourcePropertyAttributes;

namespace GarmeLin.GarroTix.Editor
{
	public class MultipleDeleteErrorMessageSettingsResolver : LanguageStringResolver    {}

	public class MultipleDeleteConfirmationMessageSettingsResolver : LanguageStringResolver    {}

	public class MultipleDeleteSuccessMessageSettingsResolver : LanguageStringResolver    {}

	public class MultipleDeleteRollbackMessageSettingsResolver : LanguageStringResolver    {}
}
