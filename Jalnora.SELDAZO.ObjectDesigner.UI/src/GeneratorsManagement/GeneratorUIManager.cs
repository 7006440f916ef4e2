/*
 * A static registry maps generator ids to UI entry points. LoadGenerators walks a fixed list of
 * type names. For each one it builds an instance through its parameterless constructor,
 * initializes it, stores it under its ObjectGeneratorId and registers its assembly with the type
 * loader. Each entry fails on its own: the error is logged and the loop goes on to the next name.
 * GetGeneratorUIEntryPoint only sees entries that loaded, so it returns null for unknown ids and
 * for generators that failed to load.
 */
using System;
using System.Collections.Generic;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.OutlinerItem;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UI.UITypeEditors;
using LanviRa.Utils;
using System.Reflection;
using Artech.Common.Helpers;
using Artech.Common.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.GeneratorsManagement
{
    public static class GeneratorUIManager
    {
        /// <summary>
        /// This field is filled only by LoadGenerators. Until that runs, every lookup returns null.
        /// </summary>
        private static readonly Dictionary<Guid, IGeneratorUIEntryPoint> m_GeneratorUIEntryPoints = new Dictionary<Guid, IGeneratorUIEntryPoint>();
        
        public static IGeneratorUIEntryPoint GetGeneratorUIEntryPoint(Guid generatorId)
        {
			IGeneratorUIEntryPoint generatorUIEntryPoint;
			if (m_GeneratorUIEntryPoints.TryGetValue(generatorId, out generatorUIEntryPoint))
				return generatorUIEntryPoint; 

            return null;
        }

		/// <summary>
		/// Loads the UI entry points of the known generators.
		/// </summary>
        public static void LoadGenerators()
        {
            // Each entry is assembly-qualified, written "TypeName, AssemblyName", so Type.GetType
            // can locate the type in an assembly other than this one.
            string[] generators = new String[]
            {
               "Jalnora.SELDAZO.WebPanelBuilderGen.UI.WebPanelDesignerEntryPoint, Jalnora.SELDAZO.WebPanelBuilderGen.UI", 
               "Jalnora.SELDAZO.SDPanelBuilderGen.UI.SDPanelDesignerEntryPoint, Jalnora.SELDAZO.SDPanelBuilderGen.UI", 
               "Jalnora.SELDAZO.WebPanelBuilderGen.UI.WebPanelDesignerDynamicLayoutEntryPoint, Jalnora.SELDAZO.WebPanelBuilderGen.UI", 
               "Jalnora.SELDAZO.SDPanelBuilderGen.UI.SDPanelDesignerDynamicLayoutEntryPoint, Jalnora.SELDAZO.SDPanelBuilderGen.UI",
            };

			foreach (string generator in generators)
			{
				try
				{

					// This overload of Type.GetType returns null instead of throwing when the type
					// or assembly cannot be found. IsAssignableFrom(null) is false, so a missing
					// type ends up in the exception below and is logged.
					Type generatorUIEntryPointType = Type.GetType(generator);

					if (!typeof(IGeneratorUIEntryPoint).IsAssignableFrom(generatorUIEntryPointType))
						throw new FormDesignerUIException(LanviRa.Resources.Messages.GeneratorEntryPointMustBeSubClass);

					// GetConstructor with an empty type array looks for a public parameterless
					// constructor.
					IGeneratorUIEntryPoint generatorUIEntryPoint = generatorUIEntryPointType.GetConstructor(new Type[0]).Invoke(new object[0]) as IGeneratorUIEntryPoint;

					// Initialization runs before registration. An entry that fails later has still
					// been initialized.
					generatorUIEntryPoint.InitializeUIGenerator();

					// Dictionary.Add throws on a duplicate ObjectGeneratorId, so a second call to
					// LoadGenerators, or two generators sharing an id, logs an error for the later
					// entries.
					m_GeneratorUIEntryPoints.Add(generatorUIEntryPoint.ObjectGeneratorId, generatorUIEntryPoint);

					// The assembly is registered only after the entry point has been stored
					// successfully.
					Artech.Common.TypeLoader.AddAssembly(generatorUIEntryPointType.Assembly);


				}
				catch (System.Exception ex)
				{
					// The error goes to the shared logs and to the console, and the loop continues
					// with the next name.
					ErrorHandler.ExceptionToAllLogs(ex, Context.Model);
					Console.WriteLine("Could not load " + generator);
					Console.WriteLine(ex.Message);
					Console.WriteLine(ex.StackTrace);

				}
			}
		}
    }
}
