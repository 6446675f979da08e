// Stand-in for the CoDIA framework: CoDIA.Services.Application.Communication (members the parts call).
using System;
using System.Collections;

namespace CoDIA.Services.Application.Communication
{
    /// <summary>
    /// Identifies one connection of a communication client: its connection name and client reference.
    /// Two handles are equal when their hash data (name, reference, plus what a derived class adds in
    /// OnGetHashData) are equal and they are of the same type, so a handle can serve as a dictionary key
    /// and be compared with ==.
    /// </summary>
    [Serializable]
    public class ConnectionHandle
    {
        private readonly string _connectionName;
        private readonly int _clientReference;

        public ConnectionHandle(string connectionName, int clientReference)
        {
            _connectionName = connectionName;
            _clientReference = clientReference;
        }

        /// <summary>
        /// Adds the fields that make up the identity of the handle. Derived classes add their own
        /// fields and normally call the base.
        /// </summary>
        protected virtual void OnGetHashData(ArrayList customHashFields)
        {
            customHashFields.Add(_connectionName);
            customHashFields.Add(_clientReference);
        }

        private ArrayList GetHashData()
        {
            ArrayList fields = new ArrayList();
            OnGetHashData(fields);
            return fields;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            ConnectionHandle other = obj as ConnectionHandle;
            if (other == null || other.GetType() != GetType())
            {
                return false;
            }
            return HashData.AreEqual(GetHashData(), other.GetHashData());
        }

        public override int GetHashCode()
        {
            return HashData.GetHashCode(GetType(), GetHashData());
        }

        public static bool operator ==(ConnectionHandle left, ConnectionHandle right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
            {
                return false;
            }
            return left.Equals(right);
        }

        public static bool operator !=(ConnectionHandle left, ConnectionHandle right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return string.Format("ConnectionName={0},ClientReference={1}", _connectionName, _clientReference);
        }
    }

    /// <summary>
    /// Equality and hash code over the identity fields of a handle or parameter object
    /// (OnGetHashData), together with its type.
    /// </summary>
    internal static class HashData
    {
        internal static bool AreEqual(ArrayList mine, ArrayList theirs)
        {
            if (mine.Count != theirs.Count)
            {
                return false;
            }
            for (int i = 0; i < mine.Count; i++)
            {
                if (!Equals(mine[i], theirs[i]))
                {
                    return false;
                }
            }
            return true;
        }

        internal static int GetHashCode(Type type, ArrayList fields)
        {
            int hash = type.GetHashCode();
            foreach (object field in fields)
            {
                hash = unchecked(hash * 31 + (field == null ? 0 : field.GetHashCode()));
            }
            return hash;
        }
    }
}
