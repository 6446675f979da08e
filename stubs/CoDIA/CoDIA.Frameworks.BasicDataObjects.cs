// Stand-in for the CoDIA framework: CoDIA.Frameworks.BasicDataObjects (members the parts call).
using System;
using System.Reflection;
using CoDIA.Extension.Interfaces.Frameworks.DataObjects.Framework;
using CoDIA.Frameworks.BasicDataObjects.Framework;

namespace CoDIA.Frameworks.BasicDataObjects
{
    /// <summary>
    /// A data object holding one value (in <c>_value</c>). Setting <see cref="VariantValue"/> to a
    /// different value raises <see cref="ValueChanged"/>, which data access subscriptions and
    /// mirrors use. The base of every value data object (also of the extension data objects).
    /// </summary>
    public class ValueObject
    {
        protected object _value;

        public ValueObject()
        {
            DAWritable = true;
        }

        /// <summary>
        /// Raised after the value changed.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// The field name of the object in its container (set by InitializeFull / the tree).
        /// </summary>
        public string Name
        {
            get; set;
        }

        /// <summary>
        /// The dotted path of the object (set by InitializeFull / the tree), e.g. "BusParameters.Tag".
        /// </summary>
        public string Path
        {
            get; set;
        }

        /// <summary>
        /// Whether data access may write the object ([DAWritable]; objects not created by
        /// InitializeFull are writable).
        /// </summary>
        public bool DAWritable
        {
            get; set;
        }

        /// <summary>
        /// The value, backed by <c>_value</c>.
        /// </summary>
        public virtual object VariantValue
        {
            get { return _value; }
            set { SetValue(value); }
        }

        /// <summary>
        /// Stores the value and raises ValueChanged when it differs from the old one.
        /// </summary>
        protected void SetValue(object value)
        {
            if (object.Equals(_value, value))
            {
                return;
            }
            _value = value;
            OnValueChanged();
        }

        protected virtual void OnValueChanged()
        {
            EventHandler handler = ValueChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            return Convert.ToString(_value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A string data object.
    /// </summary>
    public class StringDataObject : ValueObject
    {
        public StringDataObject()
        {
        }

        public string Value
        {
            get { return _value as string; }
            set { VariantValue = value; }
        }

        /// <summary>
        /// Non-string values are stored as their invariant text.
        /// </summary>
        public override object VariantValue
        {
            get { return _value; }
            set { SetValue(value == null || value is string ? value : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)); }
        }
    }

    /// <summary>
    /// The value is kept with the module's persistent data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class PersistentAttribute : Attribute
    {
        public PersistentAttribute()
        {
        }
    }

    /// <summary>
    /// Data access may write the value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class DAWritableAttribute : Attribute
    {
        public DAWritableAttribute()
        {
        }
    }

    /// <summary>
    /// The initial value (text) InitializeFull gives the data object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class StringDefaultAttribute : Attribute
    {
        public StringDefaultAttribute(string value)
        {
            Value = value;
        }

        public string Value
        {
            get; private set;
        }
    }

    /// <summary>
    /// A container of data objects: its public fields of data object or container type.
    /// InitializeFull creates and names them.
    /// </summary>
    public abstract class BasicDataObjectContainerBase : IDataObjectNavigation
    {
        private BasicDataObjectTreenode _treenode;

        protected BasicDataObjectContainerBase()
        {
        }

        /// <summary>
        /// The container name (also the first element of the paths of its objects).
        /// </summary>
        public string Name
        {
            get; private set;
        }

        /// <summary>
        /// The tree node of this container, to be attached to a top-level tree node.
        /// </summary>
        public BasicDataObjectTreenode Treenode
        {
            get
            {
                if (_treenode == null)
                {
                    _treenode = new BasicDataObjectTreenode(Name ?? GetType().Name, this);
                }
                return _treenode;
            }
        }

        /// <summary>
        /// Names the container, creates every public data object field that is null (with its
        /// parameterless constructor), names them "name.field", applies [StringDefault], and
        /// marks [DAWritable] objects. Nested containers are initialized too.
        /// </summary>
        public void InitializeFull(string name)
        {
            Name = name;
            _treenode = null;
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (typeof(ValueObject).IsAssignableFrom(field.FieldType))
                {
                    ValueObject dataObject = field.GetValue(this) as ValueObject;
                    if (dataObject == null)
                    {
                        dataObject = (ValueObject)Activator.CreateInstance(field.FieldType);
                        field.SetValue(this, dataObject);
                    }
                    dataObject.Name = field.Name;
                    dataObject.Path = name + "." + field.Name;
                    dataObject.DAWritable = field.IsDefined(typeof(DAWritableAttribute), true);
                    StringDefaultAttribute stringDefault = (StringDefaultAttribute)Attribute.GetCustomAttribute(field, typeof(StringDefaultAttribute), true);
                    if (stringDefault != null)
                    {
                        dataObject.VariantValue = stringDefault.Value;
                    }
                }
                else if (typeof(BasicDataObjectContainerBase).IsAssignableFrom(field.FieldType))
                {
                    BasicDataObjectContainerBase container = field.GetValue(this) as BasicDataObjectContainerBase;
                    if (container == null && !field.FieldType.IsAbstract)
                    {
                        container = (BasicDataObjectContainerBase)Activator.CreateInstance(field.FieldType);
                        field.SetValue(this, container);
                    }
                    if (container != null)
                    {
                        container.InitializeFull(name + "." + field.Name);
                        container.Name = field.Name;
                    }
                }
            }
        }

        public object FindDataObject(string path)
        {
            return DataObjectPath.Find(this, path);
        }
    }
}
