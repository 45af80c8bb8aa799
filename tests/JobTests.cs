namespace Brarovo.CashServer.PaymentSystem.Sbrf.Tests
{
    using System;
    using Brarovo.Data;
    using Xunit;

    /// <summary>
    /// One test a job, through the plug-in as the cash server joins it.
    /// </summary>
    public sealed class JobTests : PluginTest
    {
        [Fact]
        public void Loading_InThe32BitProcess_InstallsThePluginAndRegistersItsPaymentType()
        {
            Assert.False(Environment.Is64BitProcess);
            var context = Load();

            Assert.True(context.IsInstalled);
            Assert.Same(context, SbrfPluginContext.Instance);
            Assert.IsType<SbrfPaymentType>(NonCashPaymentType.GetExternalPaymentType(PaymentSystemNames.Sbrf));
        }
    }
}
