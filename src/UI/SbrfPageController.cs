/*
 * Backs the buttons of the plugin screen. Each print action gets text from the driver: a report, a
 * verification cheque or the slip to reprint. It prints that text on the register given at
 * construction. The action runs under a progress bar and then shows a success or failure message
 * on the UI thread. The print-error toggle flips the flag on the shared plugin context, which
 * payment items read.
 */
namespace Brarovo.CashServer.PaymentSystem.Sbrf.UI
{
    using System;
    using CashServer.Services.Data;
    using Front.Controllers.Core;
    using Front.Localization.Resources;
    using Framework.Common;

    internal sealed class SbrfPageController : Brarovo.Front.Controllers.Core.Controller
    {
        public SbrfPageController(ICashRegister register)
        {
            // A register is required; every print from this screen goes to it.
            CashRegister = register ?? throw new ArgumentNullException("register");
        }

        private ICashRegister CashRegister { get; }

        public void PrintReport()
        {
            // The report and verification actions share the same progress text.
            ExecuteWithProgressBarAndResultMessage(SbrfLocalResources.ReportButton, LoadAndPrintReport);
        }

        public void PrintVerifyReport()
        {
            ExecuteWithProgressBarAndResultMessage(SbrfLocalResources.ReportButton, LoadAndPrintVerifyReport);
        }

        public void ReprintSlip()
        {
            ExecuteWithProgressBarAndResultMessage(SbrfLocalResources.ReprintSlipProcess, LoadAndPrintRepeatSlip);
        }

        private static void ExecuteWithProgressBarAndResultMessage(string text, Func<bool> func)
        {
            // The work runs under the progress bar; the message box is then shown through the UI
            // dispatcher.
            var answer = ViewManager.ExecuteWithProgressBar(func, text);
            UiDispatcher.Execute(
                () => ViewManager.MessageBox.ShowInfo(answer ? SbrfLocalResources.Successful : SbrfLocalResources.FailCheck));
        }

        private bool LoadAndPrintReport()
        {
            var cheque = SbrfPluginContext.Instance.Driver.GetReportCheque();
            new SbrfCheque(cheque, CashRegister).Print(null);
            // Success depends only on whether the driver returned text, not on the print result;
            // empty text prints nothing and reports failure.
            return !string.IsNullOrEmpty(cheque);
        }

        private bool LoadAndPrintVerifyReport()
        {
            var cheque = SbrfPluginContext.Instance.Driver.GetVerifyCheque();
            new SbrfCheque(cheque, CashRegister).Print(null);
            return !string.IsNullOrEmpty(cheque);
        }

        private bool LoadAndPrintRepeatSlip()
        {
            var cheque = SbrfPluginContext.Instance.Driver.GetSlipToReprint();
            new SbrfCheque(cheque, CashRegister).Print(null);
            return !string.IsNullOrEmpty(cheque);
        }

        public void SuspendPrintError()
        {
            // The flag lives on the singleton context, so the change applies to every later
            // payment in the process until toggled again.
            SbrfPluginContext.Instance.SuspendPrintErrors=!SbrfPluginContext.Instance.SuspendPrintErrors;
        }
    }
}
