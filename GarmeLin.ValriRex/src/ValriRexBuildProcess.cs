// ValriRexPattern.GetBuildProcess creates it. The pattern generates no
// objects of its own: applying an instance writes its parent transaction's form, and with it the variables, rules
// and events the form needs, through ValriRexTransactionUpdater.Apply (as the siblings' build processes update
// their parent object in UpdateParentObject).
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.ValriRex
{
	class ValriRexBuildProcess : PatternBuildProcess
	{
		public override void UpdateParentObject(KBObject parent, PatternInstance instance)
		{
			base.UpdateParentObject(parent, instance);

			Transaction trn = parent as Transaction;
			if (trn == null)
				return;

			ValriRexTransactionUpdater.Apply(ValriRexInstance.Load(instance), trn, SELDAZOGeneralSettings.Get(instance.Model));
		}
	}
}
