namespace Brarovo.CashServer.PaymentSystem.Sbrf
{
    using System;
    using log4net;
    using Brarovo.CashServer.PaymentSystem.Sbrf.Service;
    using Brarovo.CashServer.Plugins;
    using Brarovo.CashServer.Services;
    using Brarovo.CashServer.Services.Licensing;
    using Brarovo.Data;
    using Brarovo.Framework.Common;
    using Brarovo.Framework.Common.Print.Tags.Xml;
    using Brarovo.Framework.Data;
    using Brarovo.Licensing.Core;

    /// <summary>
    /// Контекст плагина Сбербанк
    /// </summary>
    public sealed class SbrfPluginContext : ICashServerPluginContext, IDisposable
    {
        private static readonly LogWrapper logWrapper = new LogWrapper(typeof (SbrfPluginContext));
        private PluginEnvironment environment;

        /// <summary>
        /// Set at the start of InitContext, before any check, so it is non-null even when
        /// installation failed. Other classes read it without a null check.
        /// </summary>
        public static SbrfPluginContext Instance { get; private set; }

        /// <summary>
        /// Получает статус успешной инициализации драйвера и прочих компонентов плагина.
        /// </summary>
        public bool IsInstalled => string.IsNullOrEmpty(this.IsInstalledErrorMessage);

        /// <summary>
        /// Получает драйвер для работ с эквайрингом.
        /// </summary>
        public SbrfDriverHelper Driver => this.driver;
        private SbrfDriverHelper driver;

        /// <summary>
        /// Сообщение об ошибке загрузки плагина.
        /// </summary>
        public string IsInstalledErrorMessage { get; private set; }

        /// <summary>
        /// Toggled from the admin screen. When true, a payment whose slip failed to print is still
        /// approved. This class does not store the value anywhere.
        /// </summary>
        public bool SuspendPrintErrors { get; set; }

        private static ILog Log => logWrapper.Log;

        /// <summary>
        /// Instance and the entity types are set up before the 64-bit and driver checks, so they
        /// exist even when the plugin ends up not installed.
        /// </summary>
        public void InitContext(PluginEnvironment pluginEnvironment)
        {
            this.environment = pluginEnvironment;

            Log.Debug("Begin plugin initialization...");

            // установка глобальной переменной в инстанс текущего плагина
            Instance = this;

            // регистрация элемента оплаты во внутреннем реестре тасков
            Log.Debug("Adding serialized types to EntitiesRegistry");
            EntitiesRegistryBase.AddTypeWithFullName<SbrfPaymentItem>();

            // регистрация чека во внутреннем реестре тасков
            EntitiesRegistryBase.AddTypeWithFullName<SbrfCheque>();

            // SBT-147: Драйвер Сбербанка работает только в 32-разрядном процессе
            if (Environment.Is64BitProcess)
            {
                // Returning here leaves driver null, so Driver is null whenever the plugin failed
                // for this reason.
                this.IsInstalledErrorMessage = "Sberbank integration plugin can be run from 32-bit process only.";
                Log.Error(this.IsInstalledErrorMessage);
                return;
            }

            // проверяем наличие драйвера Сбербанка
            this.driver = new SbrfDriverHelper();
            // A non-empty result means the driver cannot be used. The text becomes
            // IsInstalledErrorMessage, which makes IsInstalled false.
            var initErrors = this.driver.GetInitErrors();
            if (!string.IsNullOrEmpty(initErrors))
            {
                this.IsInstalledErrorMessage = initErrors;
                Log.Error(this.IsInstalledErrorMessage);
                return;
            }

            // регистрация обработчика выставления элементов оплаты
            Log.Debug("Register custom payment item resolver");
            // The payment type is registered only after both checks pass, so an uninstalled plugin
            // offers no payment type.
            NonCashPaymentType.RegisterExternalPaymentType(PaymentSystemNames.Sbrf, new SbrfPaymentType(this));

            Log.Debug("End plugin initialization");
        }

        public void AfterServerStarted()
        {
            // No reports are registered when not installed. SbrfVerifyReport.PrintOnSessionClose
            // also checks IsInstalled.
            if (!this.IsInstalled)
            {
                return;
            }

            Log.Info("Register Sbrf reports");
            // явно указываем, что мы хотим, чтобы независимый отчет сверки печатался всегда
            ServiceFactory.Instance.Reports.AddMandatoryReport(new SbrfVerifyReport());
        }

        /// <summary>
        /// Создаёт и регистрирует кнопку с вызовом окна плагина
        /// </summary>
        public void AfterModelsCreated(IServiceProvider serviceProvider)
        {
            if (!this.IsInstalled)
            {
                return;
            }

            // The admin screen is registered only when a main controller exists in this
            // environment.
            if (PluginEnvironmentHelper.IsMainControllerExists(this.environment))
            {
                // при успешной инициализации регистрируем страницу для управления эквайрингом
                ((Front.Main.MVC.ViewManager)Front.Controllers.Core.Controller.ViewManager).RegisterPluginScreen<SbrfConfigPageState>(
                    Front.Localization.Resources.SbrfLocalResources.PluginsButton,
                    Front.Controllers.PluginConfigPageRequirements.RequireStaffAuthorizedSession);
            }
        }

        /// <summary>
        /// Освобождение ресурсов.
        /// </summary>
        public void Dispose()
        {
            // driver is null when InitContext stopped at the 64-bit check.
            if (this.driver != null)
            {
                this.driver.Dispose();
            }
        }

        /// <summary>
        /// Проверяет факт получения лицензии и при необходимости запрашивает заново.
        /// </summary>
        public bool IsLicenseConnectionSuccessful()
        {
            // The lock makes concurrent callers acquire the connection only once. Success is
            // cached for the life of the context; failure is not, so the next call tries again.
            lock (this.sync)
            {
                if (this.isLicenseAcquired)
                {
                    return true;
                }

                try
                {
                    // Only InsufficientLicenseException is turned into false; any other exception
                    // reaches the caller.
                    ServiceFactory.Instance.License.GetPluralConnection(1600);
                    this.isLicenseAcquired = true;
                    return true;
                }
                catch (InsufficientLicenseException)
                {
                    return false;
                }
            }
        }
        private readonly object sync = new object();
        private bool isLicenseAcquired;

        /// <summary>
        /// Производит запрос заранее полученного плюрала.
        /// Если статус полученного плюрала 'Not Allowed', выпадает исключение и возвращается сообщение об ошибке.
        /// В противном случае продолжаем работу.
        /// </summary>
        public void VerifyLicenseConnection()
        {
            if (!this.IsLicenseConnectionSuccessful())
            {
                // The message is built through UiDispatcher.Execute, so it is produced on the UI
                // dispatcher.
                throw new BrarovoException(UiDispatcher.Execute(() => string.Format(Brarovo.Licensing.Core.Properties.Resources.RestrictionCannotGetConnection, ModuleId.GetName(1600))));
            }
        }
    }
}
