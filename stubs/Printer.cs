// Stand-in for the cash server's printing agent: it writes the markup it is sent to standard output
// and reports success, or failure when the environment variable PRINTER_FAIL is 1.
namespace Brarovo.CashServer.Agent.Print
{
    public sealed class AgentPostResult
    {
        public bool Success { get; set; }
    }
}

namespace Brarovo.Front.Common.Core
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Brarovo.CashServer.Agent.Print;
    using Brarovo.CashServer.Services;
    using Brarovo.CashServer.Services.Data;

    public static class PrintManager
    {
        public static Task<AgentPostResult[]> PrintReceiptChequeForDefaultCashRegister(XElement markup)
        {
            return PrintReceiptCheque(ServiceFactory.Instance.LocalDevices.CashRegisters.FirstOrDefault(), markup);
        }

        public static Task<AgentPostResult[]> PrintReceiptCheque(ICashRegister cashRegister, XElement markup)
        {
            Console.WriteLine(markup);
            return Task.FromResult(new[] { new AgentPostResult { Success = Environment.GetEnvironmentVariable("PRINTER_FAIL") != "1" } });
        }

        /// <summary>
        /// Tells the user when the printer did not print.
        /// </summary>
        public static void ContinueWithStandardPrintContinuation(this Task<AgentPostResult[]> task)
        {
            if (task.Result.Any(r => !r.Success))
            {
                Console.WriteLine("Ошибка печати.");
            }
        }
    }
}
