// Stand-in for the cash server that loads the plug-in (Brarovo.CashServer.*, Brarovo.Data): its
// data types, payment items, registries, reports and services, with the host's own flows that call
// the plug-in (a card payment paid, cancelled and storned; a cash session closed). Plain, but working.
namespace Brarovo.Data
{
    using System;
    using System.Collections.Generic;
    using Brarovo.CashServer.Services.Data.Payment;

    public enum CardTransactionType
    {
        Payment,
        Cancel,
        Storno
    }

    public enum TransactionType
    {
        CARD
    }

    public enum Permission
    {
        PAYMENT_SYSTEM_ADMINISTRATION
    }

    public static class PaymentSystemNames
    {
        public const string Sbrf = "Sbrf";
    }

    /// <summary>
    /// A non-cash payment type of the cash server, served by the external payment type registered
    /// under its payment system.
    /// </summary>
    public sealed class NonCashPaymentType : INonCashPaymentType
    {
        private static readonly Dictionary<string, IExternalNonCashPaymentType> ExternalTypes = new Dictionary<string, IExternalNonCashPaymentType>();

        public NonCashPaymentType(string name, string paymentSystem)
        {
            this.Name = name;
            this.PaymentSystem = paymentSystem;
        }

        public string Name { get; }

        public string PaymentSystem { get; }

        public static void RegisterExternalPaymentType(string paymentSystem, IExternalNonCashPaymentType paymentType)
        {
            ExternalTypes[paymentSystem] = paymentType;
        }

        /// <summary>
        /// Returns null when nothing is registered under the payment system.
        /// </summary>
        public static IExternalNonCashPaymentType GetExternalPaymentType(string paymentSystem)
        {
            IExternalNonCashPaymentType paymentType;
            return ExternalTypes.TryGetValue(paymentSystem, out paymentType) ? paymentType : null;
        }

        public IPaymentItem CreatePaymentItem()
        {
            return GetExternalPaymentType(this.PaymentSystem).CreatePaymentItem(Guid.NewGuid(), this);
        }
    }
}

namespace Brarovo.CashServer.Services.Data
{
    using System;
    using Brarovo.CashServer.Services.Data.Orders;

    public interface ICashRegister
    {
        string Name { get; }
    }

    public sealed class CashRegister : ICashRegister
    {
        public CashRegister(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    public interface ICafeSession
    {
        Guid Id { get; }

        ICashRegister CashRegister { get; }
    }

    public interface IUser
    {
        string Name { get; }
    }

    public sealed class User : IUser
    {
        public User(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    public interface ICheque
    {
        void Print(IBaseOrder order);
    }
}

namespace Brarovo.CashServer.Services.Data.Orders
{
    public interface IBaseOrder
    {
    }

    public interface IOrderPaymentTransaction
    {
    }

    public sealed class CardOrderTransaction : IOrderPaymentTransaction
    {
        public string CardTypeName { get; set; }

        public string CardNumber { get; set; }
    }
}

namespace Brarovo.CashServer.Services.Data.LockInfo
{
    public interface ILockedObjectsToken
    {
    }
}

namespace Brarovo.CashServer.Services.EntityBuilders.Orders
{
    using Brarovo.CashServer.Services.Data.Orders;

    public interface IBaseOrderBuilder : IBaseOrder
    {
    }
}

namespace Brarovo.CashServer.Services.Data.Payment
{
    using System;
    using Brarovo.CashServer.Services.Data.LockInfo;
    using Brarovo.CashServer.Services.Data.Orders;
    using Brarovo.CashServer.Services.EntityBuilders.Orders;
    using Brarovo.Data;
    using Brarovo.Front.Api.V5.PaymentTypes;

    public interface INonCashPaymentType : IPaymentType
    {
        string PaymentSystem { get; }
    }

    public interface IExternalPaymentItemAdditionalData
    {
    }

    /// <summary>
    /// A payment item as the cash server's payment flows handle it.
    /// </summary>
    public interface IPaymentItem
    {
        decimal Sum { get; set; }

        void Pay(IBaseOrderBuilder orderBuilder, ILockedObjectsToken token, ICafeSession cafeSession, IUser cashier);

        void Cancel(IBaseOrder order, ICafeSession cafeSession, IUser cashier);

        void Storno(IBaseOrder order, ICafeSession cafeSession, IUser cashier);

        void CompleteOrderTransaction(IOrderPaymentTransaction orderPaymentTransaction);
    }

    /// <summary>
    /// A payment type that a plug-in serves for a non-cash payment type.
    /// </summary>
    public interface IExternalNonCashPaymentType
    {
        TransactionType TransactionType { get; }

        IPaymentItem CreatePaymentItem(Guid id, INonCashPaymentType basePaymentType);

        IPaymentItem CreatePaymentItem(Guid id, INonCashPaymentType basePaymentType, IExternalPaymentItemAdditionalData additionalData);

        IExternalPaymentItemAdditionalData GetAdditionalData(IPaymentItem paymentItem);

        bool CanProcessReturnWithoutOrder();

        void ProcessReturnWithoutOrder(INonCashPaymentType basePaymentType, decimal sum, ICashRegister cashRegister, IUser cashier, Action<string> changeProgressBarMessage);

        IPaymentItem CreatePaymentItemV5(IBaseOrder order, INonCashPaymentType basePaymentType, object additionalData);

        object GetAdditionalDataV5(IPaymentItem paymentItem);
    }
}

namespace Brarovo.Front.Api.V5.PaymentTypes
{
    public interface IPaymentType
    {
        string Name { get; }
    }
}

namespace Brarovo.CashServer.Services.Exceptions
{
    using System;

    public sealed class ExternalPaymentTypeConfigurationException : Exception
    {
        public ExternalPaymentTypeConfigurationException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }
    }
}

namespace Brarovo.CashServer.Data
{
    using System;
    using System.Collections.Generic;
    using log4net;
    using Brarovo.CashServer.Services.Data;
    using Brarovo.CashServer.Services.Data.LockInfo;
    using Brarovo.CashServer.Services.Data.Orders;
    using Brarovo.CashServer.Services.Data.Payment;
    using Brarovo.CashServer.Services.EntityBuilders.Orders;
    using Brarovo.Data;
    using Brarovo.Front.Api.V5.PaymentTypes;

    /// <summary>
    /// A card transaction of the cash server.
    /// </summary>
    public abstract class CardTransaction
    {
        /// <summary>
        /// The transactions saved so far.
        /// </summary>
        public static List<CardTransaction> Saved { get; } = new List<CardTransaction>();

        protected CardTransaction(DateTime date, string paymentSystem, CardTransactionType type, Guid sessionId, decimal sum)
        {
            this.Date = date;
            this.PaymentSystem = paymentSystem;
            this.Type = type;
            this.SessionId = sessionId;
            this.Sum = sum;
        }

        public DateTime Date { get; }

        public string PaymentSystem { get; }

        public CardTransactionType Type { get; }

        public Guid SessionId { get; }

        public decimal Sum { get; }

        public void Save()
        {
            Saved.Add(this);
        }
    }

    /// <summary>
    /// A card payment item. Pay, Cancel and Storno are the cash server's flows: each creates the
    /// transaction and hands it to the item's Perform* override.
    /// </summary>
    public abstract class CardPaymentItem<TTransaction> : IPaymentItem where TTransaction : CardTransaction
    {
        protected static readonly ILog Log = LogManager.GetLogger(typeof(CardPaymentItem<TTransaction>));

        protected CardPaymentItem()
        {
        }

        protected CardPaymentItem(Guid id, IPaymentType paymentType, decimal sum)
        {
            this.Id = id;
            this.Type = paymentType;
            this.Sum = sum;
        }

        public Guid Id { get; }

        public IPaymentType Type { get; }

        public decimal Sum { get; set; }

        public string PaymentSystem => (this.Type as INonCashPaymentType)?.PaymentSystem;

        public TTransaction Transaction { get; private set; }

        public ICheque Cheque { get; set; }

        public bool IsProcessedExternally { get; set; }

        public abstract bool AsyncProcessSupported { get; }

        public void Pay(IBaseOrderBuilder orderBuilder, ILockedObjectsToken token, ICafeSession cafeSession, IUser cashier)
        {
            this.Transaction = this.CreateTransaction(CardTransactionType.Payment, cafeSession.Id);
            this.PerformTransaction(orderBuilder, token, cafeSession, cashier);
        }

        public void Cancel(IBaseOrder order, ICafeSession cafeSession, IUser cashier)
        {
            this.PerformCancelTransaction(order, this.CreateTransaction(CardTransactionType.Cancel, cafeSession.Id), cafeSession, cashier);
        }

        public void Storno(IBaseOrder order, ICafeSession cafeSession, IUser cashier)
        {
            this.PerformStorningTransaction(order, this.CreateTransaction(CardTransactionType.Storno, cafeSession.Id), cafeSession, cashier);
        }

        public abstract void CompleteOrderTransaction(IOrderPaymentTransaction orderPaymentTransaction);

        protected abstract TTransaction CreateTransaction(CardTransactionType type, Guid sessionId);

        protected abstract void PerformTransaction(IBaseOrderBuilder orderBuilder, ILockedObjectsToken token, ICafeSession cafeSession, IUser cashier,
            Action<string> changeProgressBarMessage = null);

        protected abstract void PerformCancelTransaction(IBaseOrder order, TTransaction cancelTransaction, ICafeSession cafeSession, IUser cashier,
            Action<string> changeProgressBarMessage = null);

        protected abstract void PerformStorningTransaction(IBaseOrder order, TTransaction stornoTransaction, ICafeSession cafeSession, IUser cashier,
            Action<string> changeProgressBarMessage = null);

        protected abstract bool NeedShowApprovementConfirmation(IPaymentType paymentType, CardPaymentItem<TTransaction> paymentItem);
    }
}

namespace Brarovo.CashServer.Services.Data.Reports
{
    public enum ReportRequirements
    {
        RequireCashSession
    }
}

namespace Brarovo.CashServer.Reports
{
    using System.Xml.Linq;
    using Brarovo.CashServer.Services.Data;
    using Brarovo.CashServer.Services.Data.Reports;

    public abstract class RegularReport
    {
        public abstract string Id { get; }

        public abstract string Name { get; }

        public abstract string Category { get; }

        public abstract ReportRequirements Requirements { get; }

        public abstract bool IsReportVisible { get; }

        public abstract bool IsExternalReport { get; }

        public abstract bool IsIgnoredInSummary { get; }

        public abstract bool IsOneTime { get; }

        /// <summary>
        /// The register the report is made for; set by the cash server before Calculate.
        /// </summary>
        public ICashRegister CashRegister { get; set; }

        public abstract bool PrintOnSessionClose(ICashRegister cashRegister);

        public abstract XElement GetMarkup();

        public abstract void Calculate();
    }
}

namespace Brarovo.CashServer.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brarovo.CashServer.Reports;
    using Brarovo.CashServer.Services.Data;
    using Brarovo.CashServer.Services.Licensing;
    using Brarovo.Front.Common.Core;

    public sealed class ServiceFactory
    {
        public static ServiceFactory Instance { get; } = new ServiceFactory();

        public ReportService Reports { get; } = new ReportService();

        public LicenseService License { get; } = new LicenseService();

        public CafeSessionService CafeSessions { get; } = new CafeSessionService();

        public LocalDeviceService LocalDevices { get; } = new LocalDeviceService();
    }

    public sealed class ReportService
    {
        /// <summary>
        /// The reports that the cash server prints at every session close, when they allow it.
        /// </summary>
        public List<RegularReport> MandatoryReports { get; } = new List<RegularReport>();

        public void AddMandatoryReport(RegularReport report)
        {
            this.MandatoryReports.Add(report);
        }
    }

    public sealed class LocalDeviceService
    {
        public List<ICashRegister> CashRegisters { get; } = new List<ICashRegister>();
    }

    public sealed class CafeSessionService
    {
        private readonly List<ICafeSession> openSessions = new List<ICafeSession>();

        public ICafeSession OpenSession(ICashRegister cashRegister)
        {
            var session = new CafeSession(cashRegister);
            this.openSessions.Add(session);
            return session;
        }

        public bool IsCafeSessionOpen(ICashRegister cashRegister)
        {
            return this.openSessions.Any(s => s.CashRegister == cashRegister);
        }

        /// <summary>
        /// Prints each mandatory report that allows it on the register, then closes its session.
        /// </summary>
        public void CloseSession(ICashRegister cashRegister)
        {
            foreach (var report in ServiceFactory.Instance.Reports.MandatoryReports.Where(r => r.PrintOnSessionClose(cashRegister)))
            {
                report.CashRegister = cashRegister;
                report.Calculate();
                PrintManager.PrintReceiptCheque(cashRegister, report.GetMarkup()).Wait();
            }
            this.openSessions.RemoveAll(s => s.CashRegister == cashRegister);
        }

        private sealed class CafeSession : ICafeSession
        {
            public CafeSession(ICashRegister cashRegister)
            {
                this.CashRegister = cashRegister;
            }

            public Guid Id { get; } = Guid.NewGuid();

            public ICashRegister CashRegister { get; }
        }
    }
}

namespace Brarovo.CashServer.Plugins
{
    using System;
    using Brarovo.Front.Controllers.Core;

    /// <summary>
    /// What the cash server calls on a plug-in: InitContext when it loads, AfterServerStarted and
    /// AfterModelsCreated as it starts, Dispose when it stops.
    /// </summary>
    public interface ICashServerPluginContext
    {
        void InitContext(PluginEnvironment pluginEnvironment);

        void AfterServerStarted();

        void AfterModelsCreated(IServiceProvider serviceProvider);
    }

    public sealed class PluginEnvironment
    {
        /// <summary>
        /// The front end's main controller; null where the plug-in runs without a front end.
        /// </summary>
        public Controller MainController { get; set; }
    }

    public static class PluginEnvironmentHelper
    {
        public static bool IsMainControllerExists(PluginEnvironment environment)
        {
            return environment?.MainController != null;
        }
    }
}
