using System;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Artech.Packages.Patterns.WorkWithDevices;
using System.Linq;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{

	/// <summary>
	/// Base implementation of <see cref="IGeneratorEntryPoint"/>. Avoid using <see cref="IGeneratorEntryPoint"/>, use this class instead.
	/// </summary>
	public abstract class BaseGeneratorEntryPoint : IGeneratorEntryPoint
	{
		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public abstract Guid Id { get; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public abstract IMetadataTypesInfo GetMetadataTypes();

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public abstract ObjectDesignerGeneratorType GeneratorType { get; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public abstract string GeneratorLogo { get; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public abstract string GeneratorRulesSlotName { get; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public abstract Guid GetGeneratedObjectGuid();

		/// <summary>
		/// Uniquely identifies the layout class type (Form, SDPanel, WebPanel). This class will contain all user controls.
		/// </summary>
		public abstract Guid LayoutObjectsClass { get; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public abstract string GeneratorDescription { get; }


		/// <summary>
		/// Name to display in Visual Studio shell, for example: GeneXus Web Forms
		/// </summary>
		public abstract string GeneratorName { get; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		/// <param name="o"></param>
		public abstract void UpdatePanelRelatedToLayout(KBObject o);

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public abstract Version GetInstanceVersion();

		/// <summary>
		/// Gets the theme to be used for a given part of type <see cref="FormDesignerPart"/>. Do not override this method if your generator does not support themes.
		/// </summary>
		/// <param name="formDesignerPart">A <see cref="FormDesignerPart"/> instance</param>
		/// <returns>A <see cref="KBObjectReference"/> instance indicating the theme that the part will use, or null if the part does not support themes.</returns>
		/// <remarks>The part will be opened using the corresponding generator rules, so mind to have the Theme property defined in your rules to get it.</remarks>
		public virtual KBObjectReference GetTheme(FormDesignerPart formDesignerPart)
		{
			// Only WebPanel and SDPanel parts have a theme; any other object type falls through to
			// null.
			if (formDesignerPart.KBObject is WebPanel wp)
			{
				// Reads the Theme property the generator rules define for the panel.
				return wp.GetPropertyValue<KBObjectReference>("Theme");
			}
			else if (formDesignerPart.KBObject is SDPanel sdp)
			{
				// SDPanel themes come from the model's Work With Devices settings, not from the
				// panel itself.
				WorkWithDevicesSettings settings = WorkWithDevicesSettings.Get(formDesignerPart.Model);
				// Uses the first platform only; First throws if the settings list no platforms.
				return new KBObjectReference(settings.Platforms.First().Theme);
			}
			return null;
		}

		/// <summary>
		/// Name of the icon to show in the Toolbox
		/// </summary>
		public virtual string Icon { get { return "Folder"; } }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		/// <returns></returns>
		public virtual IFormDesignerVersionAdapter GetDataVersionAdapter()
		{
			// Null means stored designs need no version conversion.
			return null;
		}

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		/// <returns></returns>
		public virtual IFormDesignerSettingsVersionAdapter GetSettingsVersionAdapter()
		{
			// Null means stored settings need no version conversion.
			return null;
		}

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		/// <param name="part"></param>
		public virtual void BeforeImportGeneratorResources(FormDesignerPart part)
		{
		}

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		/// <param name="formDesignerPart"></param>
		/// <returns></returns>
		public virtual bool ValidatePart(FormDesignerPart formDesignerPart)
		{
			// Accepts every part unless overridden.
			return true;
		}

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		/// <param name="formDesignerPart"></param>
		public virtual void BeforeGenerateObject(FormDesignerPart formDesignerPart)
		{ }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		/// <param name="formDesignerPart"></param>
		public virtual void AfterGenerateObject(FormDesignerPart formDesignerPart)
		{ }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		/// <param name="formDesignerPart"></param>
		public virtual void AfterSaveObject(FormDesignerPart formDesignerPart)
		{ }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		/// <param name="part"></param>
		/// <returns></returns>
		public virtual string GenerateSecurityProcPart(FormDesignerPart part)
		{
			// An empty string means no security procedure code is added.
			return string.Empty;
		}

		/// <summary>
		/// Sets predefined properties for a new WebPanel
		/// </summary>
		/// <param name="formDesignerPart"></param>
		public virtual void UpdateDynamicLayoutSections(FormDesignerPart formDesignerPart)
		{ }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public virtual void SetDefaultWebGenerationProperties(KBModel model, string dsFamily, KBObjectReference themeRef, KBObjectReference masterPageReference, bool isResponsive)
		{ }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		/// <param name="kbo"></param>
		/// <returns></returns>
		public virtual bool IgnoreForLicenseCount(KBObject kbo)
		{ return false; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		/// <param name="kbModelPropsDef"></param>
		public virtual void AddGeneratorPropertyDefinitionsToModel(PropertiesDefinition kbModelPropsDef)
		{ }
	}

}
