/*
 * Declares two wizard step properties as singletons, each using its PropertyName for both name and
 * description: a boolean IsMinor flag and a StepIcon object reference.
 */
using System;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class WizardStepIsMinorProperty : Property<bool>
	{
		#region Static
		public static readonly string PropertyName = "IsMinor";

		public static WizardStepIsMinorProperty Instance { get; } = new WizardStepIsMinorProperty();
		#endregion
		#region Private Constructor
		private WizardStepIsMinorProperty() : base(PropertyName, PropertyName)
		{
		}
		#endregion
	}
	public class WizardStepIconProperty : Property<KBObjectReference>
	{
		#region Static
		public static readonly string PropertyName = "StepIcon";
		public static WizardStepIconProperty Instance { get; } = new WizardStepIconProperty();
		#endregion
		#region Private Constructor
		private WizardStepIconProperty() : base(PropertyName, PropertyName)
		{
			// Limits StepIcon to KB objects of the Image class.
			this.ObjectTypes = new Guid[] { ObjClass.Image };
		}
		#endregion
	}
}
