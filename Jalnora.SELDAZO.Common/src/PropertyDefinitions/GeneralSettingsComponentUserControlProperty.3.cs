/*
 * Checks and defaults the user control chosen for the general settings component property.
 * ValidateSelectedUserControl resolves the reference in a model. If it is not a user control, or
 * it lacks any name in RequiredProperties, the method adds an error to the messages and returns
 * false. The static constructor fills that list and the shared Instance. The nested default
 * resolver looks up a control by a fixed qualified name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class GeneralSettingsComponentUserControlProperty : Property<KBObjectReference>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ValidateSelectedUserControl(KBObjectReference r, KBModel model, OutputMessages messages, IPosition position)
		{
			// A null reference and a reference to any object that is not a UserControl both give
			// null here, and so both get the empty-control error.
			UserControl uc = r?.GetKBObject(model) as UserControl;

			if (uc == null)
			{
				OutputError error = new OutputError(Messages.ComponentUserControlCannotBeEmpty, MessageLevel.Error, position);
				messages.Add(error);
				return false;
			}

			// Keeps each required name that no defined property matches. For example, a control
			// that defines only Title and Icon yields "Open, ShowBorders" in the error message.
			IEnumerable<string> missingProperties = from p in RequiredProperties where uc.GetDefinition().GetPropertiesDefinition().All(prop => prop.Name != p) select p;

			if (missingProperties.Any())
			{
				OutputError error = new OutputError(string.Format(Messages.ComponentUserControlMustContainProperties,
					string.Join(", ", missingProperties), uc.QualifiedNameString), MessageLevel.Error, position);

				messages.Add(error);
				return false;
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static GeneralSettingsComponentUserControlProperty()
		{
			Instance = new GeneralSettingsComponentUserControlProperty();
			RequiredProperties = new string[] { "Title", "Icon", "Open", "ShowBorders" };
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				UserControl uc = UserControl.Get(ResolverHelper.GetModel(properties), new QualifiedName("K2BT_Component"));

				if (uc != null)
					value = new KBObjectReference(uc);
				else
					value = null;
				// The result is true only when the fixed-name control exists in the bag's model.
				return value != null;
			}

			[MethodImpl(MethodImplOptions.NoInlining)] public string[] GetDependencies() { return new string[0]; }
		}
	}
}
