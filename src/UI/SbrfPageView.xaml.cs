/*
 * Code-behind for the plugin screen. Each button forwards to the controller that
 * SbrfConfigPageState.Enter sets through SetController. The suspend button's label shows the
 * current print-error setting and is refreshed after each toggle.
 */
namespace Brarovo.CashServer.PaymentSystem.Sbrf.UI
{
    using System.Windows;
    using Front.Common.MVCFramework;
    using Front.Controllers.Core;
    using Front.Localization.Resources;

    /// <summary>
    /// Логика взаимодействия для SbrfPageView.xaml
    /// </summary>
    public partial class SbrfPageView : View
    {
        private SbrfPageController controller;

        public SbrfPageView()
        {
            InitializeComponent();
            // The label starts from the current flag in the shared context.
            SetSuspendButtonContent();
        }

        private void SetSuspendButtonContent()
        {            
            // While errors are suspended, the button offers to resume them, and the reverse.
            btnSuspendError.Content = SbrfPluginContext.Instance.SuspendPrintErrors ? SbrfLocalResources.ResumePrintError : SbrfLocalResources.SuspendPrintError ;
        }
    
        internal void SetController(SbrfPageController pageController)
        {
            // Must be called before any action button is clicked; until then the handlers would
            // use a null controller.
            controller = pageController;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Back navigation goes through the static ViewManager and does not use the page
            // controller.
            Controller.ViewManager.NavigateBackSafe();
        }

        private void btnVerify_Click(object sender, RoutedEventArgs e)
        {
            controller.PrintVerifyReport();
        }

        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            controller.PrintReport();
        }

        private void btnReprintSlip_Click(object sender, RoutedEventArgs e)
        {
            controller.ReprintSlip();
        }        

        private void btnSuspendError_Click(object sender, RoutedEventArgs e)
        {
            controller.SuspendPrintError();
            // Re-read after the toggle so the label matches the new flag.
            SetSuspendButtonContent();
        }
    }
}
