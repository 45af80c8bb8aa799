namespace Brarovo.CashServer.PaymentSystem.Sbrf.Tests
{
    using System;
    using Brarovo.CashServer.Data;
    using Brarovo.CashServer.PaymentSystem.Sbrf.Service;
    using Brarovo.CashServer.PaymentSystem.Sbrf.UI;
    using Brarovo.CashServer.Services;
    using Brarovo.CashServer.Services.Data;
    using Brarovo.CashServer.Services.Data.Orders;
    using Brarovo.CashServer.Services.Data.Payment;
    using Brarovo.CashServer.Services.Exceptions;
    using Brarovo.Data;
    using Brarovo.Framework.Common;
    using Brarovo.Front.Controllers.Core;
    using Brarovo.Front.Localization.Resources;
    using Brarovo.Licensing.Core;
    using Brarovo.Licensing.Core.Properties;
    using Xunit;

    /// <summary>
    /// One test a job, through the plug-in as the cash server joins it; where the licence stand-in
    /// refuses, the work behind the check is tested from behind it.
    /// </summary>
    public sealed class JobTests : PluginTest
    {
        private static readonly string LicenceRefusal = string.Format(Resources.RestrictionCannotGetConnection, ModuleId.GetName(1600));

        /// <summary>
        /// One register serves every test: sessions are opened and closed on it, and the admin
        /// screen test adds it to the local devices.
        /// </summary>
        private readonly ICashRegister register = new CashRegister("Касса 1");

        private readonly NonCashPaymentType paymentType = new NonCashPaymentType("Сбербанк", PaymentSystemNames.Sbrf);

        [Fact]
        public void Loading_InThe32BitProcess_InstallsThePluginAndRegistersItsPaymentType()
        {
            Assert.False(Environment.Is64BitProcess);
            var context = Load();

            Assert.True(context.IsInstalled);
            Assert.Same(context, SbrfPluginContext.Instance);
            // Loading must also register the plug-in's own payment type under the Sbrf system
            // name, which later tests fetch from this registry.
            Assert.IsType<SbrfPaymentType>(NonCashPaymentType.GetExternalPaymentType(PaymentSystemNames.Sbrf));
        }

        [Fact]
        public void Loading_WithoutTheTerminalDriver_IsNotInstalledAndRefusesPaymentItems()
        {
            Environment.SetEnvironmentVariable("SBRFSRV_UNREGISTERED", "1");
            var context = Load();

            Assert.False(context.IsInstalled);
            Assert.Equal(SbrfLocalResources.SbrfInstallationError, context.IsInstalledErrorMessage);
            // An uninstalled context still lets the payment type be built, but creating an item
            // from it throws.
            Assert.Throws<ExternalPaymentTypeConfigurationException>(() => new SbrfPaymentType(context).CreatePaymentItem(Guid.NewGuid(), this.paymentType));
        }

        [Fact]
        public void Pay_ThroughTheHost_IsRefusedByTheLicenceBeforeTheTerminal()
        {
            var context = Load();
            var item = this.paymentType.CreatePaymentItem();
            item.Sum = 100m;

            // Only a session is passed; the other arguments are null, because the licence check
            // fails first.
            Assert.Equal(LicenceRefusal, Assert.Throws<BrarovoException>(() => item.Pay(null, null, this.OpenSession(), null)).Message);
            // The driver's report must contain no ОПЛАТА line, which shows the refusal came before
            // the terminal ran any payment.
            Assert.DoesNotContain("ОПЛАТА", context.Driver.GetReportCheque());
        }

        [Fact]
        public void Pay_BehindTheLicence_SendsHundredthsFillsTheTransactionAndReturnsTheSlip()
        {
            var transaction = NewTransaction();
            var slip = new SbrfDriverHelper().Pay(12.34m, transaction);

            Assert.Contains("Сумма: 12.34 руб.", slip);
            Assert.Equal("************1111", transaction.ClientCard);
            // The first digit 4 gives VISA and the text "1" as the card type, which is parsed to
            // 1.
            Assert.Equal("VISA", transaction.CardName);
            Assert.Equal(1, transaction.CardType);
            Assert.NotEmpty(transaction.RRN);

            // a number the terminal masked already is kept; a card type that is no integer is null
            Environment.SetEnvironmentVariable("SBRFSRV_CARD", "999999******0000");
            new SbrfDriverHelper().Pay(1m, transaction);
            Assert.Equal("999999******0000", transaction.ClientCard);
            Assert.Null(transaction.CardType);
        }

        [Fact]
        public void CancelAndStorno_ThroughTheHost_AreRefusedByTheLicence()
        {
            Load();
            var item = this.paymentType.CreatePaymentItem();
            item.Sum = 100m;

            Assert.Equal(LicenceRefusal, Assert.Throws<BrarovoException>(() => item.Cancel(null, this.OpenSession(), null)).Message);
            Assert.Equal(LicenceRefusal, Assert.Throws<BrarovoException>(() => item.Storno(null, this.OpenSession(), null)).Message);
        }

        [Fact]
        public void Storno_BehindTheLicence_ReturnsTheRefundSlip_OrThrowsTheTerminalsAnswer()
        {
            // Behind the licence a storno runs as a refund, whose slip names ВОЗВРАТ.
            Assert.Contains("ВОЗВРАТ", new SbrfDriverHelper().Storno(5m));

            // From here every driver function answers 4451, and the helper turns that code into
            // its own text.
            Environment.SetEnvironmentVariable("SBRFSRV_RESULT", "4451");
            Assert.Equal(SbrfLocalResources.Err_Text_4451, Assert.Throws<BrarovoException>(() => new SbrfDriverHelper().Storno(5m)).Message);
        }

        [Fact]
        public void SessionClose_PrintsTheTerminalsReconciliationSlip_OrFailCheck()
        {
            Load().AfterServerStarted();
            // The base constructor cleared the mandatory reports, so exactly one report here shows
            // that starting the server registered the reconciliation report.
            Assert.IsType<SbrfVerifyReport>(Assert.Single(ServiceFactory.Instance.Reports.MandatoryReports));

            this.OpenSession();
            Assert.Contains("СВЕРКА ИТОГОВ", Output(() => ServiceFactory.Instance.CafeSessions.CloseSession(this.register)));

            // Code 99 fails every function, so the close prints the failure text instead of a
            // slip.
            Environment.SetEnvironmentVariable("SBRFSRV_RESULT", "99");
            this.OpenSession();
            Assert.Contains(SbrfLocalResources.FailCheck, Output(() => ServiceFactory.Instance.CafeSessions.CloseSession(this.register)));
        }

        [Fact]
        public void AdminScreen_IsRegistered_AndEnteringItShowsTheLicenceRefusal()
        {
            // Sets up models, a signed-in user, the register as a local device and an open session
            // before the screen is entered.
            Load().AfterModelsCreated(null);
            Controller.ViewManager.AuthorizedUser = new User("Администратор");
            ServiceFactory.Instance.LocalDevices.CashRegisters.Add(this.register);
            this.OpenSession();

            // Starts as true, so that the assertion shows the entry call itself returned false.
            var entered = true;
            Assert.Contains(LicenceRefusal, Output(() => entered = Controller.ViewManager.EnterPluginScreen(SbrfLocalResources.PluginsButton)));
            Assert.False(entered);
        }

        [Fact]
        public void AdminScreen_BehindTheLicence_PrintsWhatTheTerminalGives_OrFailCheck()
        {
            // The payment goes straight to the driver, so the report below has an ОПЛАТА line and
            // the reprint repeats this 10.00 slip.
            Load().Driver.Pay(10m, NewTransaction());
            var controller = new SbrfPageController(this.register);

            Assert.Contains("ОПЛАТА", Output(controller.PrintReport));
            Assert.Contains("СВЕРКА ИТОГОВ", Output(controller.PrintVerifyReport));
            var reprint = Output(controller.ReprintSlip);
            Assert.Contains("Сумма: 10.00 руб.", reprint);
            // A reprint that printed also carries the success text.
            Assert.Contains(SbrfLocalResources.Successful, reprint);

            Environment.SetEnvironmentVariable("SBRFSRV_RESULT", "99");
            Assert.Contains(SbrfLocalResources.FailCheck, Output(controller.PrintReport));
        }

        [Fact]
        public void AdminScreen_SuspendPrintError_FlipsSuspendPrintErrors()
        {
            var context = Load();
            var controller = new SbrfPageController(this.register);

            // Each call flips the context's flag, so two calls bring it back to false.
            controller.SuspendPrintError();
            Assert.True(context.SuspendPrintErrors);
            controller.SuspendPrintError();
            Assert.False(context.SuspendPrintErrors);
        }

        [Fact]
        public void CompleteOrderTransaction_CopiesTheCardNameAndMaskedNumber_UnlessProcessedExternally()
        {
            var context = Load();
            var item = (CardPaymentItem<SbrfCardTransaction>)this.paymentType.CreatePaymentItem();
            item.Sum = 10m;
            // The host's payment is refused by the licence, so the driver then fills the item's
            // transaction directly, as the terminal would have.
            Assert.Throws<BrarovoException>(() => item.Pay(null, null, this.OpenSession(), null));
            context.Driver.Pay(item.Sum, item.Transaction);

            var order = new CardOrderTransaction();
            item.CompleteOrderTransaction(order);
            // The order receives the card name and the masked number from the filled transaction.
            Assert.Equal("VISA", order.CardTypeName);
            Assert.Equal("************1111", order.CardNumber);

            // Once the item is marked as processed externally, a fresh order is left without card
            // data.
            item.IsProcessedExternally = true;
            var external = new CardOrderTransaction();
            item.CompleteOrderTransaction(external);
            Assert.Null(external.CardTypeName);
            Assert.Null(external.CardNumber);
        }

        [Fact]
        public void PaymentType_RefusesAdditionalData_V5TakesOnlyItsMarker_AndNoReturnWithoutOrder()
        {
            Load();
            var type = NonCashPaymentType.GetExternalPaymentType(PaymentSystemNames.Sbrf);

            // An item built with any additional data is refused.
            Assert.Throws<NotSupportedException>(() => type.CreatePaymentItem(Guid.NewGuid(), this.paymentType, new AdditionalData()));
            // The V5 entry throws ArgumentNullException for an object that is not the type's own
            // marker.
            Assert.Throws<ArgumentNullException>(() => type.CreatePaymentItemV5(null, this.paymentType, new object()));
            // The marker that GetAdditionalDataV5 returns gives a plug-in payment item.
            Assert.IsType<SbrfPaymentItem>(type.CreatePaymentItemV5(null, this.paymentType, type.GetAdditionalDataV5(null)));
            Assert.False(type.CanProcessReturnWithoutOrder());
        }

        private static SbrfCardTransaction NewTransaction()
        {
            // A fresh payment transaction of zero sum; Pay fills in its card fields.
            return new SbrfCardTransaction(DateTime.Now, PaymentSystemNames.Sbrf, CardTransactionType.Payment, Guid.NewGuid(), 0m);
        }

        private ICafeSession OpenSession()
        {
            // Opens the session through the host's service factory on the shared register, as the
            // plug-in's session hooks expect.
            return ServiceFactory.Instance.CafeSessions.OpenSession(this.register);
        }

        /// <summary>
        /// Empty additional data, used only to be refused.
        /// </summary>
        private sealed class AdditionalData : IExternalPaymentItemAdditionalData
        {
        }
    }
}
