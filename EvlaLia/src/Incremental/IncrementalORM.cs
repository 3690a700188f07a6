/*
 * Maps rows of an IncrementalSession to typed Object subclasses. Each class's ClassFactory name is
 * split at '.'. The first part names the table, and a second part, if present, is stored in the
 * row's Discriminator column so that Get can rebuild the same subclass later. Loaded objects are
 * cached per ORM by table name plus ID, so repeated Get calls return the same instance. Objects
 * convert column strings through the static Converters table. BeginTransaction wraps a session
 * transaction and holds a lock that only the returned Transaction's Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvlaLia.Collections;
using EvlaLia.Reflection;

namespace EvlaLia.Incremental
{
    public class IncrementalORM
    {
        public readonly IncrementalSession Session;

        public static readonly ClassFactory<Object> ClassFactory = new ClassFactory<Object>();

        /// <summary>
        /// Keyed by table name followed by ID: table "Order" with ID 12 gives "Order12". Get and
        /// Create both use this key.
        /// </summary>
        private readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();

        /// <summary>
        /// Filled once by the static constructor. A type that is not registered here makes
        /// Object.Get and Object.Set throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, Converter> Converters = new Dictionary<Type, Converter>();

        private readonly object TransactionLock = new object();

        private Transaction ActiveTransaction;

        public IncrementalORM(IncrementalSession session)
        {
            Session = session;
        }

        static IncrementalORM()
        {
            AddConverter<string>(value => value, str => str);
            AddConverter<int>(value => Format.ToInvariantString(value), str => Format.ToInt32(str, 0));
            AddConverter<long>(value => Format.ToInvariantString(value), str => Format.ToInt64(str, 0));
            AddConverter<double>(value => Format.ToInvariantString(value), str => Format.ToDouble(str, 0));
            // true is stored as "1" and false as null, so any non-empty string reads back as true.
            AddConverter<bool>(value => value ? "1" : null, str => str.HasValue());
            // A DateTime is stored as its ToBinary Int64 in invariant text, which keeps its Kind
            // as well as its ticks.
            AddConverter<DateTime>(value => Format.ToInvariantString(value.ToBinary()), str => DateTime.FromBinary(Format.ToInt64(str, 0)));
            AddConverter<DateTime?>(value => value == null ? null : Format.ToInvariantString(value.Value.ToBinary()), str => str.HasValue() ? DateTime.FromBinary(Format.ToInt64(str, 0)) : null);
        }

        private static void AddConverter<T>(Func<T, string> valueToString, Func<string, T> stringToValue)
        {
            Converters[typeof (T)] = new Converter<T>(valueToString, stringToValue);
        }

        public Transaction BeginTransaction()
        {
            // The monitor is still held when this method returns and is released only in
            // Transaction_Disposed. Another thread calling here waits until the current
            // transaction is disposed. The same thread gets the monitor again, because Monitor is
            // reentrant, and so reaches the NotSupportedException check.
            System.Threading.Monitor.Enter(TransactionLock);
            try
            {
                if (ActiveTransaction != null) throw new NotSupportedException("Parallel transactions detected");
                ActiveTransaction = new Transaction(this);
            }
            catch
            {
                // If the check fails or the session refuses to start its own transaction, the
                // monitor is released before rethrowing, so the ORM does not stay locked.
                System.Threading.Monitor.Exit(TransactionLock);
                throw;
            }
            ActiveTransaction.Disposed += Transaction_Disposed;
            return ActiveTransaction;
        }

        private void Transaction_Disposed(object sender, EventArgs e)
        {
            ActiveTransaction.Disposed -= Transaction_Disposed;
            ActiveTransaction = null;
            // Monitor.Exit throws SynchronizationLockException on any thread that does not hold
            // the monitor, so a Transaction must be disposed on the thread that began it.
            System.Threading.Monitor.Exit(TransactionLock);
        }

        public T Get<T>(int id, bool allowDeleted = false) where T : Object
        {
            string fullName = ClassFactory.GetName<T>();
            string table = fullName.SplitWithoutEmptyEntries('.').First();
            string key = table + id;
            T obj = Cache.GetValue(key, null) as T;
            if (obj == null)
            {
                IncrementalRow row = Session[table][id];
                if (row == null) return null;
                string discriminator = row["Discriminator"];
                // With a Discriminator of "Invoice" in table "Documents", the factory is asked for
                // "Documents.Invoice"; with no Discriminator, T's own name is used.
                string fullTypeName = discriminator == null ? fullName : table + "." + discriminator;
                obj = ClassFactory.CreateInstance<T>(fullTypeName);
                obj.ORM = this;
                obj.Row = row;
                Cache[key] = obj;
            }
            // The deleted check also applies to cached objects, so an object deleted after loading
            // stops being returned unless allowDeleted is true.
            if (obj.Row.Deleted && !allowDeleted) return null;
            return obj;
        }

        public IEnumerable<T> List<T>() where T : Object
        {
            string name = ClassFactory.GetName<T>().SplitWithoutEmptyEntries('.').First();
            // Evaluated lazily. Every ID the table reports, including rows inserted in this
            // session, goes through Get, and the null results for deleted or missing rows are
            // dropped.
            return Session[name].Select(i => Get<T>(i)).Where(x => x != null);
        }

        public T Create<T>(Type type = null) where T : Object
        {
            // Passing a type lets the caller create a subclass and receive it as T; the second
            // part of that type's name becomes the Discriminator.
            type = type ?? typeof (T);
            string[] parts = ClassFactory.GetName(type).SplitWithoutEmptyEntries('.').ToArray();
            string name = parts[0];
            IncrementalRow row = Session[name].Insert();
            if (parts.Length > 1) row["Discriminator"] = parts[1];
            // The type needs a public parameterless constructor. The new object is cached at once,
            // so a later Get returns this same instance.
            var t = (T) Activator.CreateInstance(type);
            t.ORM = this;
            t.Row = row;
            Cache[name + row.ID] = t;
            return t;
        }

        /// <summary>
        /// Holds one type's pair of conversion functions, plus a CacheDictionary for each direction
        /// so that values already seen skip the functions.
        /// </summary>
        private class Converter
        {
            internal Converter(Func<object, string> valueToString, Func<string, object> stringToValue)
            {
                ValueToString = valueToString;
                StringToValue = stringToValue;
            }

            public string ToString(object value)
            {
                // A null value skips the caches, because Dictionary keys cannot be null; the
                // conversion function alone decides what null turns into.
                if (value == null) return ValueToString(null);
                string cached;
                if (ValueToStringCache.TryGetValue(value, out cached)) return cached;
                return ValueToStringCache[value] = ValueToString(value);
            }

            public object ToValue(string str)
            {
                if (str == null) return StringToValue(null);
                object obj;
                if (StringToValueCache.TryGetValue(str, out obj)) return obj;
                return StringToValueCache[str] = StringToValue(str);
            }

            private readonly Func<string, object> StringToValue;
            private readonly CacheDictionary<string, object> StringToValueCache = new CacheDictionary<string, object>();
            private readonly Func<object, string> ValueToString;
            private readonly CacheDictionary<object, string> ValueToStringCache = new CacheDictionary<object, string>();
        }

        private class Converter<T> : Converter
        {
            /// <summary>
            /// The base class stores delegates typed as object; the cast to T on the way in adapts
            /// the typed pair to them.
            /// </summary>
            public Converter(Func<T, string> valueToString, Func<string, T> stringToValue)
                : base(value => valueToString((T) value), str => stringToValue(str))
            {
            }
        }

        /// <summary>
        /// Base class for mapped entities. The indexer works on raw row strings, while subclasses
        /// expose typed values through Get, Set, the relation helpers or Property&lt;T&gt;.
        /// IncrementalORM.Get or Create assigns ORM and Row just after construction, and the
        /// members that use Row rely on it being set.
        /// </summary>
        public class Object : IEnumerable<KeyValuePair<string, string>>, INotifyPropertyChanged
        {
            public IncrementalORM ORM;
            internal IncrementalRow Row;

            public int ID
            {
                get { return Row.ID; }
            }

            public string this[string column]
            {
                get { return Row[column]; }
                set { Row[column] = value; }
            }

            internal bool Deleted
            {
                get { return Row.Deleted; }
                // OnDeleted runs only when the flag is set to true; undeleting calls nothing.
                set { Row.Deleted = value; if (value) OnDeleted(); }
            }

            public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
            {
                foreach (KeyValuePair<string, string> c in Row) yield return c;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected T Get<T>(string column, T defaultValue = default(T))
            {
                string value = this[column];
                // An absent or empty column returns defaultValue without calling the converter.
                if (!value.HasValue()) return defaultValue;
                return (T) Converters[typeof (T)].ToValue(value);
            }

            protected void Set<T>(string column, T value)
            {
                this[column] = Converters[typeof (T)].ToString(value);
            }

            protected T GetManyToOne<T>(string column) where T : Object
            {
                // An empty column reads as ID 0, which is still passed on to ORM.Get.
                int id = Get<int>(column, 0);
                return ORM.Get<T>(id);
            }

            protected void SetManyToOne<T>(string column, T parent) where T : Object
            {
                if (parent == null)
                {
                    this[column] = null;
                }
                else
                {
                    this[column] = parent.ID.ToString();
                }
            }

            /// <summary>
            /// Finds the children whose parentPropertyName column equals this object's ID, using
            /// the child table's index, which leaves out deleted rows. The body runs only when the
            /// result is enumerated.
            /// </summary>
            public IEnumerable<T> GetOneToMany<T>(string parentPropertyName) where T : Object
            {
                string name = ClassFactory.GetName<T>().SplitWithoutEmptyEntries('.').First();
                foreach (int i in ORM.Session[name].SelectWhereEqual(parentPropertyName, ID.ToString()))
                    yield return ORM.Get<T>(i);
            }

            public void Delete()
            {
                Deleted = true;
            }

            public void Undelete()
            {
                Deleted = false;
            }

            protected virtual void OnDeleted()
            {
            }

            /// <summary>
            /// Each call builds a new Property, so its caching helps only if the subclass keeps the
            /// returned instance in a field.
            /// </summary>
            protected Property<T> GetProperty<T>(string name)
            {
                return new Property<T>(this, name);
            }

            protected Property<T> GetProperty<T>(string name, T defaultValue)
            {
                return new Property<T>(this, name, defaultValue);
            }

            [NotifyPropertyChangedInvocator]
            protected virtual void OnPropertyChanged(string propertyName = null)
            {
                var handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
            }

            protected class Property<T>
            {
                private readonly T DefaultValue;
                private readonly string Name;
                private readonly Object Obj;
                /// <summary>
                /// _hasValue and IsLoaded cache the first read and change again only through this
                /// Property's own setter. Writes to the same column made through the indexer or
                /// another Property are not seen here.
                /// </summary>
                private bool? _hasValue;
                private T _value;

                private bool IsLoaded;

                public Property(Object obj, string name) : this(obj, name, default(T))
                {
                }

                public Property(Object obj, string name, T defaultValue)
                {
                    Obj = obj;
                    Name = name;
                    DefaultValue = defaultValue;
                }

                public T Value
                {
                    get
                    {
                        if (!IsLoaded)
                        {
                            _value = Obj.Get(Name, DefaultValue);
                            IsLoaded = true;
                        }
                        return _value;
                    }
                    set
                    {
                        Obj.Set(Name, value);
                        _value = value;
                        Obj.OnPropertyChanged(Name);
                        // After any assignment HasValue reports true, even if the assigned value
                        // was null or the default.
                        _hasValue = true;
                        IsLoaded = true;
                    }
                }

                public bool HasValue
                {
                    get
                    {
                        if (_hasValue == null) _hasValue = Obj[Name].HasValue();
                        return _hasValue.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Dispose ends the session transaction first and then raises Disposed. That event is how
        /// IncrementalORM clears ActiveTransaction and releases its lock.
        /// </summary>
        public class Transaction : IDisposable
        {
            private readonly IncrementalTransaction InnerTransaction;

            public Transaction(IncrementalORM orm)
            {
                InnerTransaction = orm.Session.BeginTransaction();
            }

            public void Dispose()
            {
                InnerTransaction.Dispose();
                if (Disposed != null) Disposed(this, new EventArgs());
            }

            public event EventHandler Disposed;

            public void Commit(DateTime dateTime)
            {
                InnerTransaction.Commit(dateTime);
            }

            public void Delete<T>(T obj) where T : Object
            {
                // Deleting through the object's Deleted property runs OnDeleted. This call does
                // not check that this transaction is the active one.
                obj.Deleted = true;
            }
        }
    }
}
