// Stand-in for UnityEngine's TrackedReference (headless player): base of engine-owned handles such as AnimationState.
namespace UnityEngine
{
    public class TrackedReference
    {
        protected TrackedReference()
        {
        }

        /// <summary>
        /// Plain reference identity, unlike Unity, which compares native handles, so there a
        /// released handle equals null.
        /// </summary>
        public static bool operator ==(TrackedReference x, TrackedReference y)
        {
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(TrackedReference x, TrackedReference y)
        {
            return !ReferenceEquals(x, y);
        }

        public static implicit operator bool(TrackedReference exists)
        {
            return (object)exists != null;
        }

        public override bool Equals(object o)
        {
            return ReferenceEquals(this, o);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }
    }
}
