/*
 * Describes the generator for web panel dynamic layouts to the designer: a fixed identity, the
 * WebPanel class, the DynamicLayoutGenerator type, a rules slot name, a nested metadata type and a
 * version adapter. GetInstanceVersion and GetDataVersionAdapter work as a pair, since the
 * adapter's ConvertBeforeRead only rewrites XML stored before 11.2.
 */
using System;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.LanguageHandling;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.ThemesManagment;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers;
using Artech.Common;
using System.Xml.Schema;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// Layout-only generator. Its root is LayoutDefinitionRootNode and it has no settings node, so
	/// the generate and layout-update hooks are left empty.
	/// </summary>
	public class WebPanelDesignerDynamicLayoutEntryPoint : BaseGeneratorEntryPoint
	{

		/// <summary>
		/// Fixed identity of this generator. Changing it would stop parts stored with the old value
		/// from matching this generator.
		/// </summary>
		public static readonly Guid _Id = new Guid("BD7C4DEA-C08C-498E-9F27-00D0E8A2C8C6");

		public override IMetadataTypesInfo GetMetadataTypes()
		{
			return new WebPanelDesignerDynamicLayoutMetadataInfo();
		}

		public override string Icon
		{
			get { return "WebPanel"; }
		}


		public override Guid Id
		{
			// Returns the static field, so the instance Id and _Id always agree for any code that
			// compares a part's GeneratorManager.Id with this generator.
			get { return _Id; }
		}

		public override Guid GetGeneratedObjectGuid()
		{
			return ObjClass.WebPanel;
		}

		public override Guid LayoutObjectsClass
		{
			get { return ObjClass.WebPanel; }
		}

		public override ObjectDesignerGeneratorType GeneratorType
		{
			// Both this generator and the full web panel designer report WebPanel as their
			// generated class, so this type and the Id are what tell them apart.
			get { return ObjectDesignerGeneratorType.DynamicLayoutGenerator; }
		}

		public override string GeneratorLogo
		{
			get
			{
				// No logo name is given here, while the full web panel entry point returns one.
				return null;
			}
		}

		public override string GeneratorRulesSlotName
		{
			get
			{
				return "WPDL";
			}
		}

		public override string GeneratorDescription
		{
			get
			{
				return "Web Panel Designer Dynamic Layout";
			}
		}

		public override string GeneratorName
		{
			get
			{
				return "WebPanelDesignerDynamicLayout";
			}
		}


		#region IGeneratorEntryPoint implementation

		public override void AfterGenerateObject(FormDesignerPart formDesignerPart)
		{

		}

		#endregion

		#region IFormDesignerManager implementation

		public override void UpdatePanelRelatedToLayout(KBObject o)
		{

		}

		#endregion	

		public override IFormDesignerVersionAdapter GetDataVersionAdapter()
		{
			// A new adapter is created on each call, and it keeps no state between calls.
			return new WebPanelDesignerDynamicLayoutVersionAdapter();
		}


		#region IVersionAdapter Members

		public override Version GetInstanceVersion()
		{
			// Data stored below this version goes through
			// WebPanelDesignerDynamicLayoutVersionAdapter.
			return new Version(14, 1, 0, 0);
		}

		#endregion

		/// <summary>
		/// Nested here, unlike WebPanelDesignerMetadataInfo, and GetMetadataTypes creates a new
		/// instance on each call.
		/// </summary>
		public class WebPanelDesignerDynamicLayoutMetadataInfo : IMetadataTypesInfo
		{

			#region IMetadataTypesInfo Members

			public Type GetRootNode()
			{
				return typeof(LayoutDefinitionRootNode);
			}

			public Type GetSettingsNode()
			{
				return null;
			}

			#endregion
		}
	}

	

}
