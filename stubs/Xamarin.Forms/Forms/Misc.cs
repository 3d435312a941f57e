// Stand-in for Xamarin.Forms (misc): Command, Command<T>, DependencyService + DependencyAttribute, ContentPropertyAttribute, ResourceDictionary.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class Command : ICommand
    {
        readonly Action<object> _execute;

        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }

        /// <summary>
        /// Always true, and CanExecuteChanged keeps no handlers. Xamarin.Forms Command takes a
        /// canExecute function and raises the event through ChangeCanExecute.
        /// </summary>
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute(parameter);
        public event EventHandler CanExecuteChanged { add { } remove { } }
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => { if (IsValidParameter(o)) execute((T)o); })
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
        }
        static bool IsValidParameter(object o)
        {
            if (o != null) return o is T;
            var t = typeof(T);
            return !t.IsValueType || Nullable.GetUnderlyingType(t) != null;
        }
    }

    /// <summary>
    /// Only GlobalInstance is here. Xamarin.Forms also has NewInstance, which gives a fresh object
    /// on each Get.
    /// </summary>
    public enum DependencyFetchTarget { GlobalInstance }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        internal Type Implementor { get; }
    }

    /// <summary>Finds implementations registered with Register or declared by [assembly: Dependency(typeof(Impl))] in any loaded assembly.</summary>
    public static class DependencyService
    {
        static readonly object s_lock = new object();
        static readonly List<Type> s_registered = new List<Type>();
        static readonly Dictionary<Type, object> s_instances = new Dictionary<Type, object>();

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (s_lock)
            {
                if (s_instances.TryGetValue(typeof(T), out var existing) && fetchTarget == DependencyFetchTarget.GlobalInstance) return (T)existing;
                var impl = s_registered.FirstOrDefault(t => typeof(T).IsAssignableFrom(t)) ?? ScanAttributes(typeof(T));
                if (impl == null) return null;
                var instance = (T)Activator.CreateInstance(impl, true);
                if (fetchTarget == DependencyFetchTarget.GlobalInstance) s_instances[typeof(T)] = instance;
                return instance;
            }
        }

        /// <summary>Registers a concrete type; with an interface or abstract type it does nothing (as on a real device, the platform's [Dependency] wins).</summary>
        public static void Register<T>() where T : class
        {
            if (typeof(T).IsInterface || typeof(T).IsAbstract) return;
            lock (s_lock) if (!s_registered.Contains(typeof(T))) s_registered.Add(typeof(T));
        }

        static Type ScanAttributes(Type service)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                IEnumerable<DependencyAttribute> attributes;
                try { attributes = assembly.GetCustomAttributes<DependencyAttribute>(); }
                catch { continue; }
                foreach (var a in attributes)
                    if (a.Implementor != null && service.IsAssignableFrom(a.Implementor)) return a.Implementor;
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class ResourceDictionary
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Add(string key, object value)
        {
            if (_values.ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            _values.Add(key, value);
        }
        public bool TryGetValue(string key, out object value) => _values.TryGetValue(key, out value);
    }
}
