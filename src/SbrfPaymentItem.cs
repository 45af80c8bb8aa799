/*
 * Card payment item that charges and reverses payments through the Sberbank driver.
 * PerformTransaction first checks plugin installation, the license and the minimum sum. It then
 * asks the driver to pay and prints the returned slip. If the slip did not print and print errors
 * are not suspended, the driver transaction is aborted and the payment fails. Otherwise the slip
 * is kept as Cheque, the driver transaction is approved and the card transaction is saved.
 * Cancelling and storno both request a driver storno of the item's sum and print its slip, and
 * completing an order copies the card name and number onto the order's card transaction.
 */
namespace Brarovo.CashServer.PaymentSystem.Sbrf
{
    using System;
    using Brarovo.CashServer.Data;
    using Brarovo.CashServer.PaymentSystem.Sbrf.Service;
    using Brarovo.CashServer.Services.Data;
    using Brarovo.CashServer.Services.Data.Orders;
    using Brarovo.CashServer.Services.Data.LockInfo;
    using Brarovo.CashServer.Services.EntityBuilders.Orders;
    using Brarovo.Data;
    using Brarovo.Framework.Common;
    using Brarovo.Framework.Common.Currency;
    using Brarovo.Framework.Common.Print.Tags.Xml;
    using Brarovo.Framework.Data;
    using Brarovo.Front.Api.V5.PaymentTypes;

    /// <summary>
    /// Платеж, произведенный через Сбербанк.
    /// </summary>
    internal sealed class SbrfPaymentItem : CardPaymentItem<SbrfCardTransaction>
    {
        /// <summary>
        /// Признак поддержки асинхронного сценария работы с эквайрингом.
        /// </summary>
        public override bool AsyncProcessSupported => false;

        /// <summary>
        /// Драйвер для работы с эквайрингом.
        /// </summary>
        private static SbrfDriverHelper Driver => SbrfPluginContext.Instance.Driver;

        public SbrfPaymentItem()
        {
        }

        /// <summary>
        /// Создаёт новый экземпляр типа <see cref="SbrfPaymentItem"/>
        /// </summary>
        public SbrfPaymentItem(Guid id, IPaymentType paymentType, decimal sum)
            : base(id, paymentType, sum)
        {
        }

        protected override SbrfCardTransaction CreateTransaction(Brarovo.Data.CardTransactionType type, Guid sessionId)
        {
            // Transactions are stamped with local time and carry the item's full sum.
            return new SbrfCardTransaction(DateTime.Now, this.PaymentSystem, type, sessionId, this.Sum);
        }

        protected override void PerformTransaction(IBaseOrderBuilder orderBuilder, ILockedObjectsToken token, ICafeSession cafeSession, IUser cashier,
            Action<string> changeProgressBarMessage = null)
        {
            // Payment is refused with the plugin's load error when the driver or process check
            // failed during initialization.
            var initError = SbrfPluginContext.Instance.IsInstalledErrorMessage;
            if (!string.IsNullOrEmpty(initError))
            {
                throw new BrarovoException(initError);
            }

            // Throws BrarovoException when the license connection cannot be obtained.
            SbrfPluginContext.Instance.VerifyLicenseConnection();

            // SBT-1141
            // если минимальная сумма не введена в наименьших денежных знаках, считаем её по числу знаков дробной части
            var minSum = CurrencyHelper.CurrentCurrencyMinimumDenomination == default(decimal)
                ? (decimal)Math.Pow(0.1, CurrencyHelper.CurrentCurrencyFractionalPartLength)
                : CurrencyHelper.CurrentCurrencyMinimumDenomination;
            // Example: with no minimum denomination set and 2 fractional digits, minSum is 0.1^2 =
            // 0.01, so a sum of 0 or 0.005 is refused.
            if (this.Sum < minSum)
            {
                Log.WarnFormat("Can't pay sum {0}. Calculated Min Sum is {1}", this.Sum, minSum);
                throw new BrarovoException(string.Format(Front.Localization.Resources.SbrfLocalResources.ErrorSumFormat, this.Sum.MoneyToString(), this.Type.Name));
            }

            // The driver is asked to pay first; its slip text is then printed synchronously on the
            // session's register, so PrintedSuccessful is final on the next line.
            var pay = new SbrfCheque(Driver.Pay(this.Sum, this.Transaction), cafeSession.CashRegister);
            pay.Print(orderBuilder);

            // если слип не напечатан и ошибки печати не подавлены, отменяем транзакцию
            if (!pay.PrintedSuccessful && !SbrfPluginContext.Instance.SuspendPrintErrors)
            {
                Log.Warn("Slip wasn't printed. Transaction will be aborted.");
                // The last driver transaction is aborted before throwing, so an unprinted payment
                // is not approved.
                Driver.AbortLastTransaction();
                throw new BrarovoException(string.Format(Front.Localization.Resources.SbrfLocalResources.ErrorOnPrintSlipFormat, Type.Name));
            }

            // The slip is stored and the driver transaction approved only after printing succeeded
            // or print errors were suspended.
            this.Cheque = pay;
            Driver.ApproveLastTransaction();
            this.Transaction.Save();
        }

        protected override void PerformCancelTransaction(IBaseOrder order, SbrfCardTransaction cancelTransaction, ICafeSession cafeSession, IUser cashier,
            Action<string> changeProgressBarMessage = null)
        {
            // Cancellation and storno take the same path, and both reverse the whole item sum.
            Storno(cafeSession.CashRegister);
        }

        protected override void PerformStorningTransaction(IBaseOrder order, SbrfCardTransaction stornoTransaction, ICafeSession cafeSession, IUser cashier,
            Action<string> changeProgressBarMessage = null)
        {
            Storno(cafeSession.CashRegister);
        }

        private void Storno(ICashRegister cashRegister)
        {
            SbrfPluginContext.Instance.VerifyLicenseConnection();

            try
            {
                // The slip print result is not checked here. Only a BrarovoException is
                // rewrapped, with the payment type name added.
                new SbrfCheque(Driver.Storno(this.Sum), cashRegister).Print(null);
            }
            catch (BrarovoException ex)
            {
                // The driver's message is added to the localized text, and the original exception
                // is kept as the inner one.
                throw new BrarovoException(string.Format(Front.Localization.Resources.SbrfLocalResources.ErrorOnCancelFormat, this.Type.Name, ex.Message), ex);
            }
        }

        public override void CompleteOrderTransaction(IOrderPaymentTransaction orderPaymentTransaction)
        {
            if (this.IsProcessedExternally)
            {
                // Здесь нечего сделать: транзакция обработана внешней системой
                return;
            }
            // The cast requires a CardOrderTransaction; any other transaction type throws
            // InvalidCastException here.
            var transaction = (CardOrderTransaction)orderPaymentTransaction;
            transaction.CardTypeName = this.Transaction.CardName;
            transaction.CardNumber = this.Transaction.ClientCard;
        }

        protected override bool NeedShowApprovementConfirmation(IPaymentType paymentType, CardPaymentItem<SbrfCardTransaction> paymentItem)
        {
            // No approval confirmation is shown for this payment type.
            return false;
        }

    }
}
