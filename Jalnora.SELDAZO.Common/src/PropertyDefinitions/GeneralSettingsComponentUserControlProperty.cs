/*
 * Supplies a default reference to the user control named K2BT_Component, if the model holds it.
 * Also validates a chosen component user control: the reference must resolve to a UserControl
 * whose definition declares every name in RequiredProperties. The static constructor creates the
 * singleton Instance and fills that required list.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class GeneralSettingsComponentUserControlProperty : Property<KBObjectReference>
	{
		private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				UserControl v = UserControl.Get(ResolverHelper.GetModel(properties), new QualifiedName("K2BT_Component"));
				value = null;
				if (v != null)
				{
					value = new KBObjectReference(v);
				}
				// When the model has no such control, value stays null and false is returned, so
				// no default is supplied.
				return value != null;
			}

			public string[] GetDependencies()
			{
				return new string[0];
			}
		}

		public static bool ValidateSelectedUserControl(KBObjectReference r, KBModel model, OutputMessages messages, IPosition position)
		{
			// A null reference, an object that does not resolve, and an object that is not a
			// UserControl all leave uc null.
			UserControl uc = ((r != null) ? r.GetKBObject(model) : null) as UserControl;
			if (uc == null)
			{
				messages.Add(new OutputError(Messages.ComponentUserControlCannotBeEmpty, MessageLevel.Error, position));
				return false;
			}
			// Collects each required name that no property definition of the control matches. For
			// example, a control declaring Title, Icon and Open yields only ShowBorders.
			IEnumerable<string> enumerable = from p in RequiredProperties
				where uc.GetDefinition().GetPropertiesDefinition().All((PropDefinition prop) => prop.Name != p)
				select p;
			if (enumerable.Any())
			{
				// All missing names are reported together in one error, joined by commas and
				// followed by the control's qualified name.
				messages.Add(new OutputError(string.Format(Messages.ComponentUserControlMustContainProperties, string.Join(", ", enumerable), uc.QualifiedNameString), MessageLevel.Error, position));
				return false;
			}
			return true;
		}

		/// <summary>
		/// The runtime runs this before any static member is first used, so RequiredProperties is
		/// filled before ValidateSelectedUserControl reads it.
		/// </summary>
		static GeneralSettingsComponentUserControlProperty()
		{
			Instance = new GeneralSettingsComponentUserControlProperty();
			RequiredProperties = new string[4] { "Title", "Icon", "Open", "ShowBorders" };
		}
	}
}
