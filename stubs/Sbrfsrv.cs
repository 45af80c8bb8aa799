// Stand-in for the bank terminal's COM driver SBRFSRV.Server: a plain device that computes its
// answers from what it is sent, with a test card in the reader (SBRFSRV_CARD sets its number).
// SBRFSRV_RESULT=<code> makes NFun answer that code instead of 0 (a declined card);
// SBRFSRV_UNREGISTERED=1 makes its creation fail as an unregistered COM class does.
namespace SBRFSRV
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    public class Server
    {
        private const string TerminalNumber = "00000001";
        private const string TestCard = "4111111111111111";

        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private readonly List<Operation> operations = new List<Operation>();
        private string lastSlip = string.Empty;

        public Server()
        {
            if (Environment.GetEnvironmentVariable("SBRFSRV_UNREGISTERED") == "1")
            {
                throw new COMException("Class not registered", unchecked((int)0x80040154));
            }
        }

        public void Clear()
        {
            this.parameters.Clear();
        }

        public void SParam(string name, object value)
        {
            this.parameters[name] = value;
        }

        public string GParamString(string name)
        {
            object value;
            return this.parameters.TryGetValue(name, out value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty;
        }

        public int NFun(int function)
        {
            int result;
            if (int.TryParse(Environment.GetEnvironmentVariable("SBRFSRV_RESULT"), out result) && result != 0)
            {
                return result;
            }
            var last = this.operations.LastOrDefault();
            switch (function)
            {
                case 4000:
                    this.Execute("ОПЛАТА", 1);
                    break;
                case 4003:
                    this.Execute("ВОЗВРАТ", -1).State = "committed";
                    break;
                case 6003:
                case 6001:
                case 6004:
                    if (last != null)
                    {
                        last.State = function == 6003 ? "authorized" : function == 6001 ? "committed" : "aborted";
                    }
                    break;
                case 7000:
                    this.SetCheque(string.Join("\r\n", new[] { "ОТЧЁТ ПО ОПЕРАЦИЯМ" }
                        .Concat(this.operations.Select(o => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2:F2} {3}", o.Rrn, o.Name, o.Sum, o.State)))));
                    break;
                case 6000:
                    var committed = this.operations.Where(o => o.State == "committed").ToList();
                    this.SetCheque(string.Format(CultureInfo.InvariantCulture, "СВЕРКА ИТОГОВ\r\nТерминал: {0}\r\nОпераций: {1}\r\nИтого: {2:F2} руб.",
                        TerminalNumber, committed.Count, committed.Sum(o => o.Sum)));
                    break;
                case 7001:
                    this.SetCheque(this.lastSlip);
                    break;
                default:
                    return 99;
            }
            return 0;
        }

        /// <summary>
        /// Runs a card operation for Amount (in hundredths) and fills the answer's parameters.
        /// </summary>
        private Operation Execute(string name, int sign)
        {
            var operation = new Operation
            {
                Name = name,
                Sum = sign * Convert.ToDecimal(this.parameters["Amount"], CultureInfo.InvariantCulture) / 100,
                Rrn = (this.operations.Count + 1).ToString("D12", CultureInfo.InvariantCulture),
                State = "new"
            };
            this.operations.Add(operation);
            var card = Environment.GetEnvironmentVariable("SBRFSRV_CARD") ?? TestCard;
            var brand = Array.IndexOf(new[] { '4', '5', '2' }, card[0]);
            var now = DateTime.Now;
            this.parameters["TermNum"] = TerminalNumber;
            this.parameters["TrxDate"] = now.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
            this.parameters["TrxTime"] = now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            this.parameters["RRN"] = operation.Rrn;
            this.parameters["AuthCode"] = (this.operations.Count * 7919 % 1000000).ToString("D6", CultureInfo.InvariantCulture);
            this.parameters["CardName"] = brand < 0 ? string.Empty : new[] { "VISA", "MASTERCARD", "MIR" }[brand];
            this.parameters["CardType"] = brand < 0 ? string.Empty : (brand + 1).ToString(CultureInfo.InvariantCulture);
            this.parameters["ClientCard"] = card;
            var copy = new StringBuilder()
                .AppendLine("СБЕРБАНК").AppendLine(name)
                .AppendLine("Терминал: " + TerminalNumber)
                .AppendLine("Дата: " + this.parameters["TrxDate"] + " " + this.parameters["TrxTime"])
                .AppendLine("Карта: ************" + card.Substring(card.Length - 4))
                .AppendLine(string.Format(CultureInfo.InvariantCulture, "Сумма: {0:F2} руб.", Math.Abs(operation.Sum)))
                .AppendLine("Код авторизации: " + this.parameters["AuthCode"])
                .AppendLine("RRN: " + operation.Rrn)
                .ToString();
            // две копии слипа, разделённые отрезом: для клиента и для кассы
            this.lastSlip = copy + "\x01" + copy;
            this.SetCheque(this.lastSlip);
            return operation;
        }

        private void SetCheque(string cheque)
        {
            this.parameters["Cheque"] = cheque;
        }

        private sealed class Operation
        {
            public string Name;
            public decimal Sum;
            public string Rrn;
            public string State;
        }
    }
}
