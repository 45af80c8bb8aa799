// Stand-in for the cash server's licence server client. It always refuses: no setting, key or
// test passes it.
namespace Brarovo.CashServer.Services.Licensing
{
    using Brarovo.Licensing.Core;

    public sealed class LicenseService
    {
        public void GetPluralConnection(int moduleId)
        {
            throw new InsufficientLicenseException(moduleId);
        }
    }
}

namespace Brarovo.Licensing.Core
{
    using System;
    using System.Globalization;

    public sealed class InsufficientLicenseException : Exception
    {
        public InsufficientLicenseException(int moduleId)
            : base(string.Format(Properties.Resources.RestrictionCannotGetConnection, ModuleId.GetName(moduleId)))
        {
        }
    }

    public static class ModuleId
    {
        public static string GetName(int moduleId)
        {
            return moduleId.ToString(CultureInfo.InvariantCulture);
        }
    }
}

namespace Brarovo.Licensing.Core.Properties
{
    public static class Resources
    {
        public static string RestrictionCannotGetConnection => "Не удалось получить лицензию на модуль {0} от сервера лицензий.";
    }
}
