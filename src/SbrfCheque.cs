/*
 * Wraps slip text returned by the bank driver and prints it on a cash register. GetMarkup cuts the
 * text into pages at either page-cut character, then each page into lines. Blank lines become line
 * feeds, other lines are printed left-aligned with their edge spaces kept, and a page cut goes
 * between pages but not after the last one. Print sends this markup to the given register, or to
 * the default one when none was given. It then waits for the print task and sets
 * PrintedSuccessful. Empty text counts as printed, and nothing is sent.
 */
namespace Brarovo.CashServer.PaymentSystem.Sbrf
{
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Brarovo.CashServer.Agent.Print;
    using Brarovo.CashServer.PaymentSystem;
    using Brarovo.CashServer.Services.Data;
    using Brarovo.CashServer.Services.Data.Orders;
    using Brarovo.Data;
    using Brarovo.Framework.Common;
    using Brarovo.Framework.Common.Print.Tags.Xml;
    using Brarovo.Framework.Data;
    using Brarovo.Front.Common.Core;

    /// <summary>
    /// Чек Сбербанка.
    /// </summary>
    internal sealed class SbrfCheque : ICheque
    {
        // символы, разделяющие страницы чека
        private static readonly char[] PageCut = {'\x1', '\x1b'};

        /// <summary>
        /// "\r\n" comes first because, when two separators match at the same position, Split uses
        /// the earlier one, so a CRLF pair is one break and leaves no stray "\r" in the line.
        /// </summary>
        private static readonly string[] LineSeparators = {"\r\n", "\n"};

        private readonly string cheque;

        /// <summary>
        /// Callers read this after Print returns; it is true only for empty text or when every
        /// print result reported success.
        /// </summary>
        [Transient]
        public bool PrintedSuccessful;
        private readonly ICashRegister cashRegister;

        public SbrfCheque()
        {
        }

        public void Print(IBaseOrder order)
        {
            // Nothing to print is reported as success, so a payment without slip text is not
            // aborted for a failed print.
            if (cheque.IsNullOrEmpty())
            {
                PrintedSuccessful = true;
                return;
            }
            var chequeMarkup = GetMarkup();
            // A null register means the slip goes to the default cash register.
            var printTask = (cashRegister == null)
                                ? PrintManager.PrintReceiptChequeForDefaultCashRegister(chequeMarkup)
                                : PrintManager.PrintReceiptCheque(cashRegister, chequeMarkup);
            // Делаем синхронное ожидание печати.
            printTask.ContinueWith(CheckSuccessSync).Wait();
        }
        /// <summary>
        /// Runs as the continuation that Print waits on, so the flag is set before Print returns.
        /// If the print task faulted, reading Result throws and the error comes out of Wait in
        /// Print.
        /// </summary>
        private void CheckSuccessSync(Task<AgentPostResult[]> task)
        {
            // All returns true for an empty result array.
            PrintedSuccessful = task.Result.All(t => t.Success);
            task.ContinueWithStandardPrintContinuation();
        }

        /// <summary>
        /// Получить чек в формате Xml
        /// </summary>
        /// <returns>Чек в формате Xml</returns>
        public Doc GetMarkup()
        {
            // RemoveEmptyEntries drops empty pages from adjacent, leading or trailing page cuts;
            // for example "A\x1\x1bB" gives two pages, "A" and "B", printed as A, a page cut, then
            // B.
            var pages = cheque.Split(PageCut, System.StringSplitOptions.RemoveEmptyEntries);
            return new Doc(pages.SelectMany((page, n) => GetChequeAndPagecut(page, n, pages.Length)));
        }

        private static IEnumerable<XElement> GetChequeAndPagecut(string text, int number, int count)
        {
            foreach (var line in text.Split(LineSeparators, System.StringSplitOptions.None))
            {
                // пустая строка?
                if (line.IsNullOrWhiteSpace())
                {
                    // печатаем перевод строки
                    yield return new Np();
                }
                else
                {
                    // печатаем, сохраняя пробелы по краям строки
                    yield return new Left(line);
                }
            }
            // number is the zero-based page index, so with 3 pages cuts follow pages 0 and 1 only.
            if (number < count - 1)
            {
                yield return new Pagecut();
            }
        }

        /// <summary>
        /// Создаёт новый экземпляр типа <see cref="SbrfCheque"/> для последующей печати.
        /// </summary>
        public SbrfCheque(string cheque, ICashRegister cashRegister)
        {
            this.cashRegister = cashRegister;
            this.cheque = cheque;
        }
    }
}
