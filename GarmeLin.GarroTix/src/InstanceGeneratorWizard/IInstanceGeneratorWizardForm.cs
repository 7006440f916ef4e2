namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
	/// <summary>
	/// Interface that must implement the form that will be provided instance generation wizards of
	/// type "Edit Form"
	/// </summary>
	public interface IInstanceGeneratorWizardForm
	{
		/// <summary>
		/// Method to request the form to be "sensitive" to the selected option
		/// </summary>
		void ApplyOption();
	}
}
