namespace Brarovo.CashServer.PaymentSystem.Sbrf
{
    using System;
    using Brarovo.CashServer.Data;
    using Brarovo.Data;

    /// <summary>
    /// Транзакция по карте через терминал Сбербанка.
    /// The driver fills the terminal's answer on payment; CompleteOrderTransaction reads it.
    /// </summary>
    public sealed class SbrfCardTransaction : CardTransaction
    {
        /// <summary>
        /// Создаёт новый экземпляр типа <see cref="SbrfCardTransaction"/>
        /// </summary>
        public SbrfCardTransaction(DateTime date, string paymentSystem, CardTransactionType type, Guid sessionId, decimal sum)
            : base(date, paymentSystem, type, sessionId, sum)
        {
        }

        public string TermNum { get; set; }

        public string TrxDate { get; set; }

        public string RRN { get; set; }

        public string CardName { get; set; }

        /// <summary>
        /// Null when the terminal gave no integer card type.
        /// </summary>
        public int? CardType { get; set; }

        /// <summary>
        /// The masked card number.
        /// </summary>
        public string ClientCard { get; set; }

        public string AuthCode { get; set; }
    }
}
