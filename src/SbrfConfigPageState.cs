/*
 * Guards entry to the plugin's management screen and then shows it. BeforeEnterOverride runs
 * checks in order, and any of them can refuse navigation. First it needs a staff-authorized
 * session. Next a cash register with an open cafe session must be chosen; this happens once and is
 * then remembered. After that the plugin must be installed, the license connection must succeed,
 * and the user must hold payment-system administration permission. Enter then builds the view and
 * a controller bound to the chosen register.
 */
namespace Brarovo.CashServer.PaymentSystem.Sbrf
{
    using System.Linq;
    using Brarovo.CashServer.PaymentSystem.Sbrf.UI;
    using Brarovo.CashServer.Services.Data;
    using Brarovo.Data;
    using Brarovo.Framework.Common;
    using Brarovo.Framework.Common.Currency;
    using Brarovo.Front.Common.MVCFramework;
    using Brarovo.Front.Main.MVC;
    using Brarovo.Front.Main.MVC.States;
    using Brarovo.Licensing.Core;

    /// <summary>
    /// Состояние экрана плагина Сбербанка.
    /// </summary>
    internal sealed class SbrfConfigPageState : ScreenState
    {
        /// <summary>
        /// Kept between entries, so the register chooser appears only on the first visit that gets
        /// past the session check.
        /// </summary>
        private ICashRegister register;

        protected override bool BeforeEnterOverride(IScreenState oldState, bool navigatingBackward)
        {
            if (!Front.Controllers.Extensions.PluginConfigPageRequirementsExtensions.IsMatch(Front.Controllers.PluginConfigPageRequirements.RequireStaffAuthorizedSession))
            {
                return false;
            }

            if (this.register == null)
            {
                // Only registers whose cafe session is open are offered.
                var cashRegisters =
                    ViewState.Services.LocalDevices.CashRegisters.Where(cr => ViewState.Services.CafeSessions.IsCafeSessionOpen(cr)).ToList();
                this.register = ViewState.ViewManager.ChooseCashRegister(cashRegisters);
                // No register chosen, for example when the chooser is cancelled, so navigation is
                // refused.
                if (this.register == null)
                {
                    return false;
                }
            }

            var error = SbrfPluginContext.Instance.IsInstalledErrorMessage;
            if (!string.IsNullOrEmpty(error))
            {
                ViewState.ViewManager.MessageBox.ShowOk(error, Front.Localization.Resources.SbrfLocalResources.PluginsButton);
                return false;
            }

            // The license check runs under a progress bar; once it succeeds the context caches
            // that result, so later entries return at once.
            bool licenseVerified = ViewState.ViewManager.ExecuteWithProgressBar(() => SbrfPluginContext.Instance.IsLicenseConnectionSuccessful(), Front.Localization.Resources.CommonLocalResources.LoadingLicenseInformationFromServer);
            if (!licenseVerified)
            {
                ViewState.ViewManager.MessageBox.ShowOk(string.Format(Brarovo.Licensing.Core.Properties.Resources.RestrictionCannotGetConnection, ModuleId.GetName(1600)), Front.Localization.Resources.SbrfLocalResources.PluginsButton);
                return false;
            }

            // A null result from the permission check means permission was not granted.
            return ViewState.ViewManager.MessageBox.ShowCheckPermission(Permission.PAYMENT_SYSTEM_ADMINISTRATION, true) != null;
        }

        public override void Enter()
        {
            var view = ViewState.ViewFactory.GetView<SbrfPageView>();
            // The controller gets the register chosen in BeforeEnterOverride and is passed through
            // AddDisposable.
            view.SetController(AddDisposable(new SbrfPageController(this.register)));
            this.View = view;
        }
    }
}
