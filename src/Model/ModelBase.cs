/*
 * Gives models a property store keyed by property name. Derived classes read and write through Get
 * and Set, and Set stores the value and raises PropertyChanged only when the value differs from
 * the stored one. Notifications are posted to the dispatcher of the thread that created the model,
 * so handlers run later rather than inside the setter. BlockNotifyOnChange stops them from being
 * posted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace WpfWebUpdaterMVVM.Model {
    public class ModelBase : INotifyPropertyChanged {
        ConcurrentDictionary<string, object> _container = null;
        Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// Created on first access, so a model whose properties are never set allocates no
        /// dictionary.
        /// </summary>
        ConcurrentDictionary<string, object> Container {
            get {
                if (_container == null) {
                    _container = new ConcurrentDictionary<string, object>();
                }
                return _container;
            }
        }

        protected ModelBase() {
            BlockNotifyOnChange = false;
        }

        /// <summary>
        /// A name that was never set returns default(T), such as 0 for int or null for a reference
        /// type.
        /// </summary>
        protected T Get<T>([CallerMemberName] string i_paramName = null) {
            if (i_paramName != null && Container.ContainsKey(i_paramName)) {
                return (T)Container[i_paramName];
            }
            else
                return default(T);
        }

        protected T Get<T>(Expression<Func<T>> i_expression) {
            return (Get<T>(PropertyName(i_expression)));
        }

        protected bool Set<T>(T i_value, [CallerMemberName] string i_propName = null) {
            // Swaps the arguments to reach the name-first overload.
            return (Set(i_propName, i_value));
        }

        protected bool Set<T>(string i_paramName, T i_value) {
            if (Container.ContainsKey(i_paramName)) {
                object origValue = Container[i_paramName];
                // Uses the stored object's Equals, so setting 5 over a stored 5 returns false and
                // raises no event.
                if ((origValue == null && i_value == null) || (origValue != null && origValue.Equals(i_value))) {
                    return false;
                }
                Container[i_paramName] = i_value;
            }
            else {
                Container.TryAdd(i_paramName, i_value);
            }
            RaisePropertyChanged(i_paramName);
            return true;
        }

        protected bool Set<T>(Expression<Func<T>> i_expression, T i_value) {
            return Set(PropertyName(i_expression), i_value);
        }

        public bool BlockNotifyOnChange { private get; set; }

        static string PropertyName<T>(Expression<Func<T>> i_expression) {
            if (i_expression == null) {
                return (null);
            }
            // Only a member access such as () => Name is accepted, and the member's name becomes
            // the dictionary key.
            MemberExpression body = i_expression.Body as MemberExpression;
            if (body == null) {
                throw new ArgumentException("expression must be a property expression");
            }
            return (body.Member.Name);
        }

        public void RaisePropertyChanged(string i_propertyName) {
            if (!BlockNotifyOnChange) {
                // Queued at Loaded priority on the dispatcher of the thread that created the model,
                // so the event fires asynchronously rather than before Set returns.
                _dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => PropertyChanged(this, new PropertyChangedEventArgs(i_propertyName))));
            }
        }

        /// <summary>
        /// Starts with an empty handler so the invocation in RaisePropertyChanged never meets a
        /// null event.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = new PropertyChangedEventHandler((s, e) => { }); // Null Event handler to prevent checks

    }
}
