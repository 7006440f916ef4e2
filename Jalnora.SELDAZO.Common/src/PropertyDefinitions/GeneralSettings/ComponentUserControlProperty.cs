/*
 * Holds a reference to a user control object used for components, defaulting to a control looked
 * up by a fixed qualified name when the model contains it. ValidateSelectedUserControl checks that
 * the chosen control's definition declares every name in RequiredProperties. It reports the
 * missing ones as a single error at the given position.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Linq;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettings
{
	public class ComponentUserControlProperty : Property<KBObjectReference>
	{
		#region PropertyName
		public const string PropertyName = "ComponentUserControl";
		#endregion

		#region Constructors
		private ComponentUserControlProperty() : base(PropertyName, PropertyName)
		{
			// Restricts the selectable object kind to user controls.
			ObjectTypes = new[] { ObjClass.UserControl };

			DefaultResolver = new LocalDefaultResolver();
		}
		#endregion

		#region Properties
		public static readonly ComponentUserControlProperty Instance = new ComponentUserControlProperty();

		public static readonly string[] RequiredProperties = new string[]
		{
			"Title",
			"Icon",
			"Open",
			"ShowBorders",
		};
		#endregion

		#region Methods
		public static bool ValidateSelectedUserControl(KBObjectReference r, KBModel model, OutputMessages messages, IPosition position)
		{
			var uc = r?.GetKBObject(model) as UserControl;

			// A null reference, or one that does not resolve to a UserControl, passes without any
			// message.
			if (uc != null)
			{
				// This is a lazy query, evaluated once by Any and again by string.Join. For a
				// control that defines only Title and Icon, the message lists "Open, ShowBorders".
				var missingProperties = RequiredProperties.Where(p => uc.GetDefinition().GetPropertiesDefinition().All(prop => prop.Name != p));

				if (missingProperties.Any())
				{
					messages.Add(new OutputError(string.Format(Messages.ComponentUserControlMustContainProperties, string.Join(", ", missingProperties), uc.QualifiedNameString), MessageLevel.Error, position));

					return false;
				}
			}

			return true;
		}
		#endregion

		#region LocalDefaultResolver
		private class LocalDefaultResolver : IDefaultResolver
		{
			#region IDefaultResolver members
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;

				var defaultUserControl = UserControl.Get(ResolverHelper.GetModel(properties), new QualifiedName("K2BT_Component"));

				if (defaultUserControl != null)
				{
					value = new KBObjectReference(defaultUserControl);
				}

				// Returns false and leaves value null when the model lacks that control, so no
				// default is set.
				return value != null;
			}

			public string[] GetDependencies()
			{
				return new string[] { };
			}
			#endregion
		}
		#endregion
	}
}
