/*
 * Build-process hook for this pattern: the parent-update and pre-generation steps only defer to
 * the base class, and after saving, each generated object is passed to
 * PrintWarningLinesForNonDefaultParts.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Engine;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace SELDAZO.Patterns.FendaVio
{
	public class FendaVioMakerBuildProcess: PatternBuildProcess
	{
		public override void UpdateParentObject(KBObject parent, PatternInstance instance)
		{
			base.UpdateParentObject(parent, instance);
		}
		
		public override void BeforeGenerateObject(PatternInstance instance, InstanceObject instanceObject)
		{
			base.BeforeGenerateObject(instance, instanceObject);
		}
		
		public override void AfterSaveObjects(PatternInstance instance, InstanceObjects instanceObjects)
		{
			base.AfterSaveObjects(instance, instanceObjects);
			// Runs after the base save, so it sees the final set of generated objects.
			foreach (KBObject generatedObject in instanceObjects.GeneratedObjects)
				generatedObject.PrintWarningLinesForNonDefaultParts();
		}
	}
}
