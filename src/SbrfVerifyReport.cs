namespace Brarovo.CashServer.PaymentSystem.Sbrf
{
    using System.Xml.Linq;
    using Brarovo.CashServer.Reports;
    using Brarovo.CashServer.Services.Data;
    using Brarovo.CashServer.Services.Data.Reports;
    using Brarovo.Framework.Common;

    /// <summary>
    /// Независимый чек сверки.
    /// Печатается при закрытии смены, если плагин успешно инициализирован.
    /// </summary>
    internal sealed class SbrfVerifyReport : RegularReport
    {
        /// <summary>
        /// Filled by Calculate; GetMarkup relies on Calculate having run first.
        /// </summary>
        private SbrfCheque cheque;

        public override string Id => "SBRF_VERIFY";

        public override string Name => Front.Localization.Resources.SbrfLocalResources.VerifyReport;

        public override string Category => Front.Localization.Resources.SbrfLocalResources.ReportCategory;

        public override ReportRequirements Requirements => ReportRequirements.RequireCashSession;

        public override bool IsReportVisible => false;

        public override bool IsExternalReport => true;

        public override bool IsIgnoredInSummary => true;

        /// <summary>
        /// Возвращает True, если отчет генерировать лишь по одному разу за сессию, иначе False.
        /// </summary>
        public override bool IsOneTime => true;

        public override bool PrintOnSessionClose(ICashRegister cashRegister)
        {
            // Printed at session close only when installed, since Driver is null otherwise.
            return SbrfPluginContext.Instance.IsInstalled;
        }

        public override XElement GetMarkup()
        {
            return cheque.GetMarkup();
        }

        /// <summary>
        /// Вычисляет данные отчета.
        /// </summary>
        public override void Calculate()
        {
            this.cheque = this.ExecuteVerify();
        }

        private SbrfCheque ExecuteVerify()
        {
            var driver = SbrfPluginContext.Instance.Driver;

            // если чек сверки не получен, печатаем сообщение об ошибке
            var verify = driver.GetVerifyCheque();
            // An empty result still yields a page, printed with the FailCheck text.
            return string.IsNullOrEmpty(verify)
                ? new SbrfCheque(Front.Localization.Resources.SbrfLocalResources.FailCheck, this.CashRegister)
                : new SbrfCheque(verify, this.CashRegister);
        }
    }
}
