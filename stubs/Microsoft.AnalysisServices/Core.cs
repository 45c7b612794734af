// Stand-in for Analysis Management Objects (AMO, Microsoft.AnalysisServices), which no registry serves.
// Design: ModelComponent is the base of every object (Parent, set by the collection it is added to; deep Clone
// through the XML form below); NamedComponent adds Name and ID. ModelComponentCollection<T> is the base of every
// collection: Add sets Parent; Contains, Find and the string indexer look items up by key (the ID, unless the
// collection names another key); ContainsName, FindByName and GetByName look them up by Name.
// Every object is (de)serialized by XmlSerializer: public read/write properties and read-only collections are
// stored, Parent and other derived read-only properties are not. Every class is partial: other parts of the
// product add their members in their own files in this folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Microsoft.AnalysisServices
{
    public abstract partial class ModelComponent
    {
        [XmlIgnore]
        public ModelComponent Parent { get; internal set; }

        /// <summary>A deep copy without a parent, made through the stand-in's XML form.</summary>
        protected T CloneAs<T>() where T : ModelComponent
        {
            return (T)XmlStore.Copy(this);
        }
    }

    public abstract partial class NamedComponent : ModelComponent
    {
        public string Name { get; set; }
        public string ID { get; set; }
    }

    public abstract partial class ModelComponentCollection<T> : IEnumerable<T> where T : ModelComponent
    {
        readonly List<T> items = new List<T>();
        readonly ModelComponent owner;

        protected ModelComponentCollection(ModelComponent owner)
        {
            this.owner = owner;
        }

        /// <summary>The key that Contains, Find and the string indexer compare: the ID of a named item.</summary>
        protected virtual string KeyOf(T item)
        {
            NamedComponent named = item as NamedComponent;
            return named == null ? null : named.ID;
        }

        public T Add(T item)
        {
            item.Parent = owner;
            items.Add(item);
            return item;
        }

        public void Clear()
        {
            items.Clear();
        }

        public bool Remove(T item)
        {
            return items.Remove(item);
        }

        public int Count { get { return items.Count; } }

        public T this[int index] { get { return items[index]; } }

        public T this[string key]
        {
            get
            {
                T item = Find(key);
                if (item == null)
                    throw new ArgumentException("'" + key + "' is not in the collection " + GetType().Name + ".");
                return item;
            }
        }

        public T Find(string key)
        {
            return items.Find(i => KeyOf(i) == key);
        }

        public bool Contains(string key)
        {
            return Find(key) != null;
        }

        public T FindByName(string name)
        {
            return items.Find(i => i is NamedComponent && ((NamedComponent)(object)i).Name == name);
        }

        public bool ContainsName(string name)
        {
            return FindByName(name) != null;
        }

        public T GetByName(string name)
        {
            T item = FindByName(name);
            if (item == null)
                throw new ArgumentException("No object named '" + name + "' in the collection " + GetType().Name + ".");
            return item;
        }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public partial class AmoException : Exception
    {
        public AmoException(string message) : base(message) { }
    }

    /// <summary>The server can't be reached: in this stand-in, it has no folder.</summary>
    public partial class ConnectionException : AmoException
    {
        public ConnectionException(string message) : base(message) { }
    }

    /// <summary>The server refused an operation.</summary>
    public partial class OperationException : AmoException
    {
        public OperationException(string message) : base(message) { }
    }

    public enum UpdateOptions
    {
        Default,
        ExpandFull
    }

    /// <summary>The XML form in which the stand-in stores and copies objects.</summary>
    static partial class XmlStore
    {
        static readonly Dictionary<Type, XmlSerializer> serializers = new Dictionary<Type, XmlSerializer>();

        internal static XmlSerializer For(Type type)
        {
            lock (serializers)
            {
                XmlSerializer s;
                if (!serializers.TryGetValue(type, out s))
                {
                    s = new XmlSerializer(type);
                    serializers.Add(type, s);
                }
                return s;
            }
        }

        /// <summary>The object as UTF-8 XML.</summary>
        internal static byte[] Write(object obj)
        {
            MemoryStream m = new MemoryStream();
            For(obj.GetType()).Serialize(m, obj);
            return m.ToArray();
        }

        internal static object Copy(object obj)
        {
            return For(obj.GetType()).Deserialize(new MemoryStream(Write(obj)));
        }
    }
}
