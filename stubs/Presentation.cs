// Small working replacement for the presentation part of the SolmeTix framework (not served by any
// registry): binding controllers, the frame binder that runs them, services and modules. Only what the
// library calls, plus the composition batch and service setter that an app uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Presentation;
using System.Threading;

namespace System.Presentation
{
    public abstract class BindingController
    {
        readonly List<Action> _subscriptions = new List<Action>();
        SynchronizationContext _context;

        public bool IsBinded { get; private set; }

        internal abstract void Attach(object view, object frame);

        internal void Start(object view, object frame)
        {
            Attach(view, frame);
            _context = SynchronizationContext.Current;
            IsBinded = true;
            Bind();
        }

        internal void Stop()
        {
            Unbind();
            IsBinded = false;
        }

        protected abstract void Bind();

        /// <summary>
        /// Drops the subscriptions made with SubscribeOnPropertyChanged.
        /// </summary>
        protected virtual void Unbind()
        {
            _subscriptions.ForEach(unsubscribe => unsubscribe());
            _subscriptions.Clear();
        }

        protected void SubscribeOnPropertyChanged(INotifyPropertyChanged source, string propertyName, Action action)
        {
            PropertyChangedEventHandler handler = (sender, args) =>
            {
                if (args.PropertyName == propertyName)
                    action();
            };
            source.PropertyChanged += handler;
            _subscriptions.Add(() => source.PropertyChanged -= handler);
        }

        /// <summary>
        /// Posts to the synchronization context current at binding; runs at once where there was none.
        /// </summary>
        protected void RunOnUIThread(Action action)
        {
            if (_context == null)
                action();
            else
                _context.Post(state => action(), null);
        }
    }

    public abstract class BindingController<TView, TFrame> : BindingController
    {
        public TView View { get; private set; }
        public TFrame Frame { get; private set; }

        internal override void Attach(object view, object frame)
        {
            View = (TView)view;
            Frame = (TFrame)frame;
        }
    }

    public static class FrameBinder
    {
        static readonly List<(Type View, Type Frame, Func<BindingController> Create)> _controllers = new List<(Type, Type, Func<BindingController>)>();
        static readonly Dictionary<object, (object Frame, BindingController Controller)> _bindings = new Dictionary<object, (object, BindingController)>(ReferenceEqualityComparer.Instance);

        internal static void Register(Type view, Type frame, Func<BindingController> create) => _controllers.Add((view, frame, create));

        /// <summary>
        /// Binds the view to the frame with the last registered controller that fits both; a pair that
        /// no controller fits is only remembered.
        /// </summary>
        public static void Bind(object view, object frame)
        {
            if (view == null)
                return;
            Unbind(view);
            var controller = _controllers.LastOrDefault(c => c.View.IsInstanceOfType(view) && c.Frame.IsInstanceOfType(frame)).Create?.Invoke();
            _bindings[view] = (frame, controller);
            controller?.Start(view, frame);
        }

        public static void Unbind(object view)
        {
            if (view != null && _bindings.Remove(view, out var binding))
                binding.Controller?.Stop();
        }

        public static object GetBindedFrame(object view) => view != null && _bindings.TryGetValue(view, out var binding) ? binding.Frame : null;
    }

    public static class Service<T>
    {
        static T _instance;

        public static T GetInstance() => _instance;
        public static void SetInstance(T instance) => _instance = instance;
    }
}

namespace SolmeTix
{
    public interface IItemVM
    {
    }
}

namespace SolmeTix.Presentation
{
    public abstract class Module
    {
        public abstract void RegisterServices(ICompositionBatch batch);
    }

    public interface ICompositionBatch
    {
        void RegisterController<TView, TFrame>(Func<BindingController<TView, TFrame>> create);
    }

    /// <summary>
    /// Hands each registered controller to the FrameBinder.
    /// </summary>
    public class CompositionBatch : ICompositionBatch
    {
        public void RegisterController<TView, TFrame>(Func<BindingController<TView, TFrame>> create) => FrameBinder.Register(typeof(TView), typeof(TFrame), create);
    }

    public interface IListFrame
    {
        void ItemClick(object item);
        void ItemLongClick(object item);
    }
}

namespace UI
{
    /// <summary>
    /// Supplied by the app through Service&lt;IViewFactory&gt;.
    /// </summary>
    public interface IViewFactory
    {
        object CreateView(string style, string key);
    }
}
