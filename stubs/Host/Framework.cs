// Stand-in for the cash server's framework library (Brarovo.Framework.*): the helpers, logging,
// localization, print tags and entity registry that the plug-in calls. Plain, but working.
namespace Brarovo.Framework.Common
{
    using System;
    using System.Collections.Generic;
    using log4net;

    public class BrarovoException : Exception
    {
        public BrarovoException(string message) : base(message)
        {
        }

        public BrarovoException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Runs the work on the calling thread: the stand-in has no UI thread of its own.
    /// </summary>
    public static class UiDispatcher
    {
        public static void Execute(Action action)
        {
            action();
        }

        public static T Execute<T>(Func<T> func)
        {
            return func();
        }
    }

    /// <summary>
    /// Hands on to log4net.
    /// </summary>
    public sealed class LogWrapper
    {
        public LogWrapper(Type type)
        {
            this.Log = LogManager.GetLogger(type);
        }

        public ILog Log { get; }
    }

    /// <summary>
    /// Hands on to log4net.
    /// </summary>
    public sealed class LogFactory
    {
        public static LogFactory Instance { get; } = new LogFactory();

        public ILog GetLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }
    }

    public static class CardUtils
    {
        /// <summary>
        /// Keeps the last four digits of the card number (the part of a track before '=') and
        /// masks the rest with '*'.
        /// </summary>
        public static string MaskCardTrack(string track)
        {
            var number = track.Split('=')[0];
            return number.Length <= 4 ? number : new string('*', number.Length - 4) + number.Substring(number.Length - 4);
        }
    }

    public static class Extensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}

namespace Brarovo.Framework.Common.Currency
{
    using System.Globalization;

    /// <summary>
    /// The current currency: roubles, two fraction digits, no minimum denomination set.
    /// </summary>
    public static class CurrencyHelper
    {
        public static decimal CurrentCurrencyMinimumDenomination { get; set; }

        public static int CurrentCurrencyFractionalPartLength { get; set; } = 2;

        public static string MoneyToString(this decimal sum)
        {
            return sum.ToString("F" + CurrentCurrencyFractionalPartLength, CultureInfo.InvariantCulture);
        }
    }
}

namespace Brarovo.Framework.Common.Print.Tags.Xml
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    /// <summary>
    /// A printed document.
    /// </summary>
    public class Doc : XElement
    {
        public Doc(IEnumerable<XElement> content) : base("doc", content)
        {
        }
    }

    /// <summary>
    /// A line feed.
    /// </summary>
    public class Np : XElement
    {
        public Np() : base("np")
        {
        }
    }

    /// <summary>
    /// A line aligned left.
    /// </summary>
    public class Left : XElement
    {
        public Left(string text) : base("left", text)
        {
        }
    }

    /// <summary>
    /// A paper cut.
    /// </summary>
    public class Pagecut : XElement
    {
        public Pagecut() : base("pagecut")
        {
        }
    }
}

namespace Brarovo.Framework.Localization
{
    using System.Reflection;
    using System.Resources;

    /// <summary>
    /// Reads the strings of a .resx embedded in an assembly.
    /// </summary>
    public sealed class Localizer
    {
        private readonly ResourceManager resources;

        private Localizer(ResourceManager resources)
        {
            this.resources = resources;
        }

        public static Localizer Create(string fileName, string baseName, Assembly assembly)
        {
            return new Localizer(new ResourceManager(baseName, assembly));
        }

        public string GetStringFromResources(string key)
        {
            return this.resources.GetString(key);
        }
    }
}

namespace Brarovo.Framework.Data
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Marks a member that is not kept when the entity is saved.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class TransientAttribute : Attribute
    {
    }

    /// <summary>
    /// The types that the cash server may save and load, by full name.
    /// </summary>
    public static class EntitiesRegistryBase
    {
        public static Dictionary<string, Type> Types { get; } = new Dictionary<string, Type>();

        public static void AddTypeWithFullName<T>()
        {
            Types[typeof(T).FullName] = typeof(T);
        }
    }
}
