using Xunit;

// The tests share the plug-in's and the host's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brarovo.CashServer.PaymentSystem.Sbrf.Tests
{
    using System;
    using System.IO;
    using Brarovo.CashServer.Plugins;
    using Brarovo.CashServer.Services;
    using Brarovo.Front.Controllers.Core;

    /// <summary>
    /// Each test starts with the stand-ins' settings cleared and no mandatory report registered.
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        private static readonly string[] Settings = { "SBRFSRV_RESULT", "SBRFSRV_UNREGISTERED", "SBRFSRV_CARD", "PRINTER_FAIL" };

        protected PluginTest()
        {
            this.Dispose();
            ServiceFactory.Instance.Reports.MandatoryReports.Clear();
        }

        public void Dispose()
        {
            foreach (var setting in Settings)
            {
                Environment.SetEnvironmentVariable(setting, null);
            }
        }

        /// <summary>
        /// Loads the plug-in as the cash server does, with a front end.
        /// </summary>
        protected static SbrfPluginContext Load()
        {
            var context = new SbrfPluginContext();
            context.InitContext(new PluginEnvironment { MainController = new Controller() });
            return context;
        }

        /// <summary>
        /// What the action writes to standard output: slips, messages.
        /// </summary>
        protected static string Output(Action action)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
