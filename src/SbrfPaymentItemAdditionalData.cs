namespace Brarovo.CashServer.PaymentSystem.Sbrf
{
    /// <summary>
    /// Дополнительные данные элемента оплаты Сбербанка: пустой маркер, который требуют и
    /// возвращают вызовы API V5.
    /// </summary>
    internal sealed class SbrfPaymentItemAdditionalData
    {
    }
}
