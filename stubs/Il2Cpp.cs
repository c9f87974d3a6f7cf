// Stand-in for Il2CppInterop and the game's Il2CppSystem types: plain managed objects and the BCL's collections in
// place of native ones, only the members the mod calls.
using System.Threading;

namespace Il2CppInterop.Runtime.InteropTypes
{
    public abstract class Il2CppObjectBase
    {
        private static long lastPointer;

        /// <summary>One distinct address per object, as a native object has.</summary>
        public nint Pointer { get; } = (nint)Interlocked.Increment(ref lastPointer);
    }
}

namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
    public sealed class Il2CppReferenceArray<T>
    {
        private readonly T[] items;
        public Il2CppReferenceArray(T[] items) => this.items = items;
        public int Length => items.Length;
        public T this[int index] => items[index];
    }
}

namespace Il2CppSystem
{
    /// <summary>A managed object, or a boxed value such as an articy variable's.</summary>
    public class Object : Il2CppInterop.Runtime.InteropTypes.Il2CppObjectBase
    {
        private readonly object boxed;
        public Object() { }
        public Object(object boxed) => this.boxed = boxed;

        /// <summary>Throws InvalidCastException when the boxed value is of another type.</summary>
        public T Unbox<T>() where T : unmanaged => (T)boxed;
    }
}

namespace Il2CppSystem.Collections.Generic
{
    public sealed class List<T> : System.Collections.Generic.List<T> { }

    public sealed class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue> { }

    public readonly struct KeyValuePair<TKey, TValue>
    {
        public KeyValuePair(TKey key, TValue value) { Key = key; Value = value; }
        public TKey Key { get; }
        public TValue Value { get; }

        public static implicit operator KeyValuePair<TKey, TValue>(System.Collections.Generic.KeyValuePair<TKey, TValue> pair)
            => new(pair.Key, pair.Value);
    }
}
