// Stand-in for the cash server's front end (Brarovo.Front.*): controllers, the view manager with its
// plugin screens and message boxes, screen states and views. Message boxes write their text to
// standard output; the progress bar runs the work it is given. Plain, but working.
namespace Brarovo.Front.Common.MVCFramework
{
    using System.Windows.Controls;

    public class View : UserControl
    {
    }

    public interface IScreenState
    {
    }
}

namespace Brarovo.Front.Controllers
{
    public enum PluginConfigPageRequirements
    {
        RequireStaffAuthorizedSession
    }
}

namespace Brarovo.Front.Controllers.Extensions
{
    using Brarovo.Front.Controllers.Core;

    public static class PluginConfigPageRequirementsExtensions
    {
        /// <summary>
        /// A staff authorized session is one with a user signed in.
        /// </summary>
        public static bool IsMatch(this PluginConfigPageRequirements requirements)
        {
            return Controller.ViewManager.AuthorizedUser != null;
        }
    }
}

namespace Brarovo.Front.Controllers.Core
{
    using System;
    using Brarovo.Front.Main.MVC;

    public class Controller : IDisposable
    {
        public static ViewManager ViewManager { get; } = new ViewManager();

        public virtual void Dispose()
        {
        }
    }
}

namespace Brarovo.Front.Main.MVC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brarovo.CashServer.Services;
    using Brarovo.CashServer.Services.Data;
    using Brarovo.Data;
    using Brarovo.Front.Common.MVCFramework;
    using Brarovo.Front.Controllers;
    using Brarovo.Front.Controllers.Core;
    using Brarovo.Front.Main.MVC.States;

    public sealed class ViewManager
    {
        private readonly Stack<ScreenState> states = new Stack<ScreenState>();

        /// <summary>
        /// The plugin screens by the caption of their button.
        /// </summary>
        public Dictionary<string, Func<ScreenState>> PluginScreens { get; } = new Dictionary<string, Func<ScreenState>>();

        public MessageBox MessageBox { get; } = new MessageBox();

        /// <summary>
        /// The staff user signed in on the front end, or null.
        /// </summary>
        public IUser AuthorizedUser { get; set; }

        public void RegisterPluginScreen<TState>(string caption, PluginConfigPageRequirements requirements) where TState : ScreenState, new()
        {
            this.PluginScreens[caption] = () => new TState();
        }

        /// <summary>
        /// The plugin screen's button pressed: the state is entered only when it allows it.
        /// </summary>
        public bool EnterPluginScreen(string caption)
        {
            var state = this.PluginScreens[caption]();
            if (!state.BeforeEnter(this.states.Count == 0 ? null : this.states.Peek(), false))
            {
                return false;
            }
            state.Enter();
            this.states.Push(state);
            return true;
        }

        public void NavigateBackSafe()
        {
            if (this.states.Count > 0)
            {
                this.states.Pop().Leave();
            }
        }

        public T ExecuteWithProgressBar<T>(Func<T> func, string text)
        {
            Console.WriteLine(text);
            return func();
        }

        /// <summary>
        /// Picks the first register offered; none when the list is empty.
        /// </summary>
        public ICashRegister ChooseCashRegister(IList<ICashRegister> cashRegisters)
        {
            return cashRegisters.FirstOrDefault();
        }
    }

    public sealed class MessageBox
    {
        public void ShowOk(string text, string caption)
        {
            Console.WriteLine("{0}: {1}", caption, text);
        }

        public void ShowInfo(string text)
        {
            Console.WriteLine(text);
        }

        /// <summary>
        /// Returns the signed-in user that is asked for the permission, or null when nobody is
        /// signed in.
        /// </summary>
        public IUser ShowCheckPermission(Permission permission, bool showError)
        {
            Console.WriteLine("{0}: {1}", permission, Controller.ViewManager.AuthorizedUser?.Name);
            return Controller.ViewManager.AuthorizedUser;
        }
    }

    public sealed class ViewFactory
    {
        public T GetView<T>() where T : View, new()
        {
            return new T();
        }
    }

    public static class ViewState
    {
        public static ServiceFactory Services => ServiceFactory.Instance;

        public static ViewManager ViewManager => Controller.ViewManager;

        public static ViewFactory ViewFactory { get; } = new ViewFactory();
    }
}

namespace Brarovo.Front.Main.MVC.States
{
    using System;
    using System.Collections.Generic;
    using Brarovo.Front.Common.MVCFramework;

    public abstract class ScreenState : IScreenState
    {
        private readonly List<IDisposable> disposables = new List<IDisposable>();

        /// <summary>
        /// The state's view. Typed object, not View, so a state loads where WPF is absent (Mono).
        /// </summary>
        public object View { get; protected set; }

        public bool BeforeEnter(IScreenState oldState, bool navigatingBackward)
        {
            return this.BeforeEnterOverride(oldState, navigatingBackward);
        }

        public abstract void Enter();

        /// <summary>
        /// Disposes what the state took on.
        /// </summary>
        public void Leave()
        {
            this.disposables.ForEach(d => d.Dispose());
            this.disposables.Clear();
        }

        protected abstract bool BeforeEnterOverride(IScreenState oldState, bool navigatingBackward);

        protected T AddDisposable<T>(T disposable) where T : IDisposable
        {
            this.disposables.Add(disposable);
            return disposable;
        }
    }
}

namespace Brarovo.Front.Localization.Resources
{
    public static class CommonLocalResources
    {
        public static string LoadingLicenseInformationFromServer => "Загрузка сведений о лицензии с сервера...";
    }
}
