// Stand-in for the CoDIA framework: CoDIA.Frameworks.BasicDataObjects.Framework (members the parts call).
using System;
using System.Collections.Generic;
using System.Reflection;
using CoDIA.Extension.Interfaces.Frameworks.DataObjects.Framework;
using CoDIA.Frameworks.BasicDataObjects;

namespace CoDIA.Frameworks.BasicDataObjects.Framework
{
    /// <summary>
    /// The top node of a module's data object tree: other containers' tree nodes are attached
    /// with AddSubnode and found by their name.
    /// </summary>
    public interface IBasicDataObjectToplevelTreenode
    {
        bool Decorating
        {
            get; set;
        }

        void AddSubnode(BasicDataObjectTreenode subnode);
    }

    /// <summary>
    /// The tree node of a <see cref="BasicDataObjectContainerBase"/>: its name and container.
    /// </summary>
    public class BasicDataObjectTreenode : IDataObjectNavigation
    {
        public BasicDataObjectTreenode(string name, object container)
        {
            Name = name;
            Container = container;
        }

        public string Name
        {
            get; private set;
        }

        public object Container
        {
            get; private set;
        }

        public object FindDataObject(string path)
        {
            return DataObjectPath.Find(Container, path);
        }
    }

    /// <summary>
    /// Resolves dotted paths in data object trees: each element is a subnode name (of a
    /// container with subnodes) or the name of a public field or property of the current node.
    /// </summary>
    public static class DataObjectPath
    {
        /// <summary>
        /// Subnodes of a node, looked up before fields and properties.
        /// </summary>
        public interface ISubnodeContainer
        {
            object GetSubnode(string name);

            IEnumerable<KeyValuePair<string, object>> Subnodes
            {
                get;
            }
        }

        public static object Find(object root, string path)
        {
            if (root == null || string.IsNullOrEmpty(path))
            {
                return root;
            }
            object current = root;
            foreach (string element in path.Split('.'))
            {
                current = Child(current, element);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        private static object Child(object node, string name)
        {
            BasicDataObjectTreenode treenode = node as BasicDataObjectTreenode;
            if (treenode != null)
            {
                node = treenode.Container;
            }
            ISubnodeContainer subnodes = node as ISubnodeContainer;
            if (subnodes != null)
            {
                object subnode = subnodes.GetSubnode(name);
                if (subnode != null)
                {
                    return subnode;
                }
            }
            if (node is ValueObject || node is string || node.GetType().IsPrimitive)
            {
                return null;
            }
            Type type = node.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                return field.GetValue(node);
            }
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                return property.GetValue(node, null);
            }
            return null;
        }

        /// <summary>
        /// All value objects below root with their paths (relative to root).
        /// </summary>
        public static IList<KeyValuePair<string, ValueObject>> ListValueObjects(object root)
        {
            List<KeyValuePair<string, ValueObject>> result = new List<KeyValuePair<string, ValueObject>>();
            Collect(root, null, result, new HashSet<object>());
            return result;
        }

        private static void Collect(object node, string prefix, List<KeyValuePair<string, ValueObject>> result, HashSet<object> seen)
        {
            if (node == null || !seen.Add(node))
            {
                return;
            }
            BasicDataObjectTreenode treenode = node as BasicDataObjectTreenode;
            if (treenode != null)
            {
                Collect(treenode.Container, prefix, result, seen);
                return;
            }
            ValueObject value = node as ValueObject;
            if (value != null)
            {
                result.Add(new KeyValuePair<string, ValueObject>(prefix, value));
                return;
            }
            IEnumerable<KeyValuePair<string, object>> subnodes = node is ISubnodeContainer ? ((ISubnodeContainer)node).Subnodes : null;
            if (subnodes != null)
            {
                foreach (KeyValuePair<string, object> subnode in subnodes)
                {
                    Collect(subnode.Value, prefix == null ? subnode.Key : prefix + "." + subnode.Key, result, seen);
                }
            }
            foreach (FieldInfo field in node.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (typeof(ValueObject).IsAssignableFrom(field.FieldType) || IsContainer(field.FieldType))
                {
                    Collect(field.GetValue(node), prefix == null ? field.Name : prefix + "." + field.Name, result, seen);
                }
            }
        }

        private static bool IsContainer(Type type)
        {
            return typeof(BasicDataObjectContainerBase).IsAssignableFrom(type) || typeof(IDataObjectNavigation).IsAssignableFrom(type);
        }
    }
}
