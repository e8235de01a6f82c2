using System;
using System.Threading.Tasks;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// A sequence of basic commissioning steps.
    /// </summary>
    public interface ICommissioningServiceProvider
    {
        event EventHandler OnProgressFinished;

        byte TotalSteps { get; }

        i500CommissioningSequencer.CurrentStepInfo GetView(byte position);

        Task<bool> Close();
    }
}
