// Stand-in for the CoDIA framework: CoDIA.Extension.Frameworks.DataObjects.Framework (members the parts call).
using System;
using System.Collections.Generic;
using System.Reflection;
using CoDIA.Extension.Frameworks.DataObjects.Attributes;
using CoDIA.Extension.Interfaces.Frameworks.DataObjects.Framework;
using CoDIA.Frameworks.BasicDataObjects;
using CoDIA.Frameworks.BasicDataObjects.Framework;

namespace CoDIA.Extension.Frameworks.DataObjects.Framework
{
    /// <summary>
    /// Gives the decorator attributes of a data object or container.
    /// </summary>
    public delegate DataObjectDecoratorAttributeBase[] AttributesProvider();

    /// <summary>
    /// A container of data objects: its public fields of data object or container type, and the
    /// subnodes attached with AddSubnode. Paths like "Parameters.DeviceTag" are resolved from the
    /// container by FindDataObject.
    /// </summary>
    public class DataObjectContainerBase : IDataObjectNavigation, IBasicDataObjectToplevelTreenode, DataObjectPath.ISubnodeContainer
    {
        private readonly Dictionary<string, object> _subnodes = new Dictionary<string, object>();
        private DataObjectContainerBase _parent;

        public DataObjectContainerBase()
            : this(null)
        {
        }

        public DataObjectContainerBase(AttributesProvider attributesProvider)
        {
            // Field initializers of derived classes have run already: link and name the children.
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object child = field.GetValue(this);
                DataObjectContainerBase container = child as DataObjectContainerBase;
                if (container != null && container._parent == null && !object.ReferenceEquals(container, this))
                {
                    container._parent = this;
                }
                ValueObject value = child as ValueObject;
                if (value != null && value.Name == null)
                {
                    value.Name = field.Name;
                }
            }
        }

        /// <summary>
        /// The root of the tree this container belongs to.
        /// </summary>
        public virtual DataObjectContainerBase ToplevelTreenode
        {
            get { return _parent == null ? this : _parent.ToplevelTreenode; }
        }

        /// <summary>
        /// Set while subnodes are attached (no further effect).
        /// </summary>
        public virtual bool Decorating
        {
            get; set;
        }

        /// <summary>
        /// Attaches another container's tree node under its name.
        /// </summary>
        public virtual void AddSubnode(BasicDataObjectTreenode subnode)
        {
            _subnodes[subnode.Name] = subnode;
        }

        public virtual object FindDataObject(string path)
        {
            return DataObjectPath.Find(this, path);
        }

        object DataObjectPath.ISubnodeContainer.GetSubnode(string name)
        {
            object subnode;
            return _subnodes.TryGetValue(name, out subnode) ? subnode : null;
        }

        IEnumerable<KeyValuePair<string, object>> DataObjectPath.ISubnodeContainer.Subnodes
        {
            get { return _subnodes; }
        }
    }
}
