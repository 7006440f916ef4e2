/*
 * Disposable registry that finds one generator manager by Guid, matching IGeneratorManager.Id, or
 * lists all of them.
 */
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.ObjectDesigner.Managers
{
    public interface IGeneratorManagers : IDisposable
    {
     IGeneratorManager GetGeneratorManager(Guid guid);  
     IEnumerable<IGeneratorManager> GetGenerators();
    }
}
