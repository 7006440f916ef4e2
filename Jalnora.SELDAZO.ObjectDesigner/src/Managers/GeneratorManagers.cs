/*
 * Builds a registry of generator managers keyed by entry point Id. It loads a fixed list of four
 * entry point types by assembly-qualified name, requires each to derive from
 * BaseGeneratorEntryPoint and wraps each in a GeneratorManager. A type that fails to load or
 * construct is logged and skipped, so the other generators still register. Lookups by Guid throw
 * for ids that are not registered, and Dispose disposes every registered manager.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.ObjectDesigner.Managers
{
    internal class GeneratorManagers : IGeneratorManagers, IDisposable
    {
        private readonly Dictionary<Guid, IGeneratorManager> _Generators;

        internal GeneratorManagers()
        {
            _Generators = new Dictionary<Guid, IGeneratorManager>();

            LoadGeneraratorEntryPoints();
        }

        private void LoadGeneraratorEntryPoints()
        {
            // Names are assembly-qualified so Type.GetType can load them from their own
            // assemblies.
            foreach (string name in new[]{"Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerEntryPoint, Jalnora.SELDAZO.WebPanelBuilderGen",
                "Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerDynamicLayoutEntryPoint, Jalnora.SELDAZO.WebPanelBuilderGen",
                "Jalnora.SELDAZO.SDPanelBuilderGen.SDPanelDesignerEntryPoint, Jalnora.SELDAZO.SDPanelBuilderGen",
                "Jalnora.SELDAZO.SDPanelBuilderGen.SDPanelDesignerDynamicLayoutEntryPoint, Jalnora.SELDAZO.SDPanelBuilderGen"})
            {
                try
                {
                    // Type.GetType returns null for a missing type, and the following member call
                    // then throws into the catch below, so that entry is skipped.
                    Type entrypointType = Type.GetType(name);
                    if (!entrypointType.IsSubclassOf(typeof(BaseGeneratorEntryPoint)))
                    {
                        throw new SELDAZOObjectDesignerException(Messages.GeneratorEntryPointMustBeSubClass, @"C:\ProgramData\Jenkins\.jenkins\workspace\LanviRa 15.1.2- Nightbuild\LanviRa\Designer\Jalnora.SELDAZO.FormDesigner\Managers\GeneratorManagers.cs", 35);
                    }
                    IGeneratorEntryPoint entrypoint = entrypointType.GetConstructor(new Type[0]).Invoke(new object[0]) as IGeneratorEntryPoint;
                    // A second entry point with the same Id makes Add throw, and that entry is
                    // logged and skipped. Its assembly is then not passed to TypeLoader, because
                    // that call comes after registration.
                    _Generators.Add(entrypoint.Id, new GeneratorManager(entrypoint));
                    TypeLoader.AddAssembly(entrypointType.Assembly);
                }
                catch (System.Exception ex)
                {
                    // Errors go to the logs and the console rather than stopping construction.
                    ErrorHandler.ExceptionToAllLogs(ex, Context.Model, @"C:\ProgramData\Jenkins\.jenkins\workspace\LanviRa 15.1.2- Nightbuild\LanviRa\Designer\Jalnora.SELDAZO.FormDesigner\Managers\GeneratorManagers.cs", 44);
                    System.Console.WriteLine("Could not load " + name);
                    System.Console.WriteLine(ex.Message);
                    System.Console.WriteLine(ex.StackTrace);
                }
            }
        }

        public IGeneratorManager GetGeneratorManager(Guid guid)
        {
            if (!_Generators.ContainsKey(guid))
            {
                // The Guid must belong to an entry point that loaded successfully.
                throw new SELDAZOObjectDesignerException(string.Format(Messages.FormDesignerGeneratorManagerNotFoundByGUID, guid.ToString()), @"C:\ProgramData\Jenkins\.jenkins\workspace\LanviRa 15.1.2- Nightbuild\LanviRa\Designer\Jalnora.SELDAZO.FormDesigner\Managers\GeneratorManagers.cs", 55);
            }
            return _Generators[guid];
        }

        public IEnumerable<IGeneratorManager> GetGenerators()
        {
            return _Generators.Values;
        }

        #region IDisposable Members

        public void Dispose()
        {
            foreach (IGeneratorManager gen in _Generators.Values)
            {
                gen.Dispose();
            }
        }

        #endregion
    }
}
