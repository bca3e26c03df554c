using System;

namespace TriLibCore.Utils
{
    /// <summary>
    /// A source and target type pair, equal to any pair of the same two types.
    /// </summary>
    public readonly struct TypeKey : IEquatable<TypeKey>
    {
        private readonly Type _from;
        private readonly Type _to;

        public TypeKey(Type from, Type to)
        {
            _from = from;
            _to = to;
        }

        public bool Equals(TypeKey other) => _from == other._from && _to == other._to;

        public override bool Equals(object obj) => obj is TypeKey other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(_from, _to);
    }
}
