/*
 * A singleton reference setting for the web panel shown as a grid row's detail, limited to web
 * panel objects. IsValidProperty accepts an empty choice. Otherwise it requires a web panel whose
 * WEB_COMP property reads "Yes", and reports an error at the given position when it does not.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.GridRowDetailComponent
{
	public class RowDetailWebComponentProperty : Property<KBObjectReference>
	{
		#region PropertyName
		public const string PropertyName = "RowDetailWebComponent";
		#endregion

		#region Constructors
		protected RowDetailWebComponentProperty() : base(PropertyName)
		{
			ObjectTypes = new[] { ObjClass.WebPanel };
			Category = @"item\Detail Web Component";
		}
		#endregion

		#region Properties
		public static readonly RowDetailWebComponentProperty Instance = new RowDetailWebComponentProperty();
		#endregion

		#region Methods
		public static bool IsValidProperty(KBObjectReference value, KBModel model, OutputMessages messages, IPosition position)
		{
			if (value == null)
			{
				return true;
			}

			var selectedWebPanel = value.GetKBObject(model) as WebPanel;
			// A reference that does not resolve to a WebPanel gives null, which differs from
			// "Yes". It therefore fails the same way as a panel whose WEB_COMP is "No".
			if (selectedWebPanel?.GetPropertyValue<string>("WEB_COMP") != "Yes")
			{
				messages.Add(new OutputError(Messages.DetailWebComponentMustReferenceAWebComponent, MessageLevel.Error, position));
				return false;
			}

			return true;
		}
		#endregion
	}
}
