using System;

namespace ProjectFluid
{
    /// <summary>
    /// Ordered pair of entities (A, B), used as the key of current connections; (A, B) and (B, A)
    /// are different keys.
    /// </summary>
    public struct EntityPair : IEquatable<EntityPair>
    {
        public readonly Entity A;
        public readonly Entity B;

        public EntityPair(Entity a, Entity b)
        {
            A = a;
            B = b;
        }

        public bool Equals(EntityPair other)
        {
            return Equals(A, other.A) && Equals(B, other.B);
        }

        public override bool Equals(object obj)
        {
            return obj is EntityPair && Equals((EntityPair)obj);
        }

        public override int GetHashCode()
        {
            return (A == null ? 0 : A.GetHashCode()) * 397 ^ (B == null ? 0 : B.GetHashCode());
        }
    }
}
