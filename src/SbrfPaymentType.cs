/*
 * Plugs Sberbank acquiring into the cash server as an external non-cash payment type of card kind.
 * Item creation fails with a configuration error while the plugin context is not installed.
 * Otherwise it produces an SbrfPaymentItem with a zero sum. The older API accepts no additional
 * data, while the V5 API requires an SbrfPaymentItemAdditionalData instance but does not read it.
 * Returns without an order are not supported.
 */
namespace Brarovo.CashServer.PaymentSystem.Sbrf
{
    using System;
    using Brarovo.CashServer.Data;
    using Brarovo.CashServer.Services.Data;
    using Brarovo.CashServer.Services.Data.Payment;
    using Brarovo.CashServer.Services.Data.Orders;
    using Brarovo.CashServer.Services.Exceptions;
    using Brarovo.Data;
    using Brarovo.Framework.Common;
    using Brarovo.Front.Api.V5.PaymentTypes;

    /// <summary>
    /// Тип оплаты через эквайринг Сбербанка
    /// </summary>
    // ReSharper disable once InconsistentNaming
    internal sealed class SbrfPaymentType : IExternalNonCashPaymentType
    {
        /// <summary>
        /// Shared plugin context; only its installation state and error message are read here.
        /// </summary>
        private readonly SbrfPluginContext context;

        /// <summary>
        /// Создаёт новый экземпляр типа <see cref="SbrfPaymentType"/>
        /// </summary>
        public SbrfPaymentType(SbrfPluginContext context)
        {
            this.context = context;
        }

        public TransactionType TransactionType => TransactionType.CARD;

        /// <summary>
        /// Создаёт новый элемент оплаты
        /// </summary>
        public IPaymentItem CreatePaymentItem(Guid id, INonCashPaymentType basePaymentType)
        {
            return this.CreatePaymentItem(id, basePaymentType, null);
        }

        /// <summary>
        /// Создаёт новый элемент оплаты
        /// </summary>
        public IPaymentItem CreatePaymentItem(Guid id, INonCashPaymentType basePaymentType, IExternalPaymentItemAdditionalData additionalData)
        {
            if (!this.context.IsInstalled)
            {
                // The context's load error is passed along with the localized format text.
                throw new ExternalPaymentTypeConfigurationException(Front.Localization.Resources.SbrfLocalResources.CannotPayUsingSbrfFormat, this.context.IsInstalledErrorMessage);
            }
            // Any non-null additional data is refused.
            if (additionalData != null) throw new NotSupportedException("SbrfPaymentType doesn't support additional data.");

            // Items start with a zero sum; PerformTransaction refuses sums below the currency
            // minimum, so the sum has to be set before paying.
            return new SbrfPaymentItem(id, basePaymentType, decimal.Zero);
        }

        public IExternalPaymentItemAdditionalData GetAdditionalData(IPaymentItem paymentItem)
        {
            return null;
        }

        public bool CanProcessReturnWithoutOrder()
        {
            return false;
        }

        public void ProcessReturnWithoutOrder(INonCashPaymentType basePaymentType, decimal sum, ICashRegister cashRegister, IUser cashier, Action<string> changeProgressBarMessage)
        {
            throw new NotSupportedException();
        }

        #region Api V5

        public IPaymentItem CreatePaymentItemV5(IBaseOrder order, INonCashPaymentType basePaymentType, object additionalData)
        {
            // A null or wrongly typed argument throws ArgumentNullException; a valid instance only
            // passes the check, and the item gets a new id.
            if (!(additionalData is SbrfPaymentItemAdditionalData)) throw new ArgumentNullException(nameof(additionalData));

            return this.CreatePaymentItem(Guid.NewGuid(), basePaymentType);
        }

        public object GetAdditionalDataV5(IPaymentItem paymentItem)
        {
            // Returns an empty marker instance, which is the type CreatePaymentItemV5 demands.
            return new SbrfPaymentItemAdditionalData();
        }

        #endregion

    }
}
