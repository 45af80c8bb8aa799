/*
 * Parses one command from the arguments, sets up a cash register, an open session and a signed-in
 * user, and loads the plug-in context. It then runs the plug-in's start-up hooks and carries out
 * the command. Depending on the command, it closes the session (which prints each mandatory report
 * that allows it), tries to enter every registered plugin screen, or pays or cancels a sum through
 * the payment type the plug-in registered. Exit codes are 2 for bad arguments, 1 for a failure and
 * 0 for success.
 */
namespace Brarovo.CashServer.PaymentSystem.Sbrf.Example
{
    using System;
    using System.Globalization;
    using System.Linq;
    using log4net.Appender;
    using log4net.Config;
    using log4net.Core;
    using log4net.Layout;
    using Brarovo.CashServer.Plugins;
    using Brarovo.CashServer.Services;
    using Brarovo.CashServer.Services.Data;
    using Brarovo.Data;
    using Brarovo.Front.Controllers.Core;

    /// <summary>
    /// Does the cash server's part, over the stand-ins: loads the plug-in, runs the one command it is
    /// given through what the plug-in registered, and unloads it.
    /// </summary>
    internal static class Program
    {
        private const string Usage = "Commands: pay SUM | cancel SUM | close | admin";

        private static int Main(string[] args)
        {
            decimal sum = 0;
            var command = args.FirstOrDefault();
            // Because && binds tighter than ||, only two forms pass: one argument ("close" or
            // "admin"), or two arguments ("pay" or "cancel" plus a sum). The sum is parsed with
            // the invariant culture, so "pay 150.50" gives 150.50 on any machine.
            if (!(args.Length == 1 && (command == "close" || command == "admin")
                || args.Length == 2 && (command == "pay" || command == "cancel")
                    && decimal.TryParse(args[1], NumberStyles.Number, CultureInfo.InvariantCulture, out sum)))
            {
                Console.WriteLine(Usage);
                return 2;
            }

            BasicConfigurator.Configure(new ConsoleAppender { Layout = new SimpleLayout(), Threshold = Level.Info });
            // The register, its open session and the signed-in user must exist before the plug-in
            // loads. The permission prompt returns the signed-in user, and a staff requirement
            // matches only when one is set.
            var register = new CashRegister("Касса 1");
            ServiceFactory.Instance.LocalDevices.CashRegisters.Add(register);
            var session = ServiceFactory.Instance.CafeSessions.OpenSession(register);
            Controller.ViewManager.AuthorizedUser = new User("Администратор");

            // The using block disposes the context on every path out, including the returns with
            // code 1 inside it.
            using (var context = new SbrfPluginContext())
            {
                // The hooks run in the host's own order. A non-null MainController makes
                // IsMainControllerExists true, and AfterModelsCreated gets no service provider.
                context.InitContext(new PluginEnvironment { MainController = new Controller() });
                context.AfterServerStarted();
                context.AfterModelsCreated(null);
                try
                {
                    switch (command)
                    {
                        case "close":
                            ServiceFactory.Instance.CafeSessions.CloseSession(register);
                            break;
                        case "admin":
                            // This only reports the empty case; the loop below then runs zero
                            // times.
                            if (!Controller.ViewManager.PluginScreens.Any())
                            {
                                Console.WriteLine("No plugin screen is registered.");
                            }
                            // The keys are copied first, so a screen registered while another is
                            // entered does not break the enumeration.
                            foreach (var caption in Controller.ViewManager.PluginScreens.Keys.ToList())
                            {
                                // "entered" means BeforeEnter allowed it; entered states stay on
                                // the view manager's stack.
                                Console.WriteLine("{0}: {1}", caption, Controller.ViewManager.EnterPluginScreen(caption) ? "entered" : "not entered");
                            }
                            break;
                        default:
                            // Without a registration, CreatePaymentItem would call through the
                            // null from GetExternalPaymentType and throw.
                            if (NonCashPaymentType.GetExternalPaymentType(PaymentSystemNames.Sbrf) == null)
                            {
                                Console.WriteLine("No payment type is registered under {0}.", PaymentSystemNames.Sbrf);
                                return 1;
                            }
                            // The display name is free text; only the payment system decides which
                            // registered type creates the item.
                            var item = new NonCashPaymentType("Сбербанк", PaymentSystemNames.Sbrf).CreatePaymentItem();
                            item.Sum = sum;
                            if (command == "pay")
                            {
                                item.Pay(null, null, session, null);
                            }
                            else
                            {
                                // Each run is its own process, so this cancel has no earlier
                                // payment item behind it, only the same sum.
                                item.Cancel(null, session, null);
                            }
                            Console.WriteLine("Done.");
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Any failure of the command ends with its message and exit code 1.
                    Console.WriteLine(e.Message);
                    return 1;
                }
            }
            return 0;
        }
    }
}
