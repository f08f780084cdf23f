// Stand-in for the vendor's Proxy (NationalInstruments.Controls.Primitives), which unwraps an object
// to the type asked for. The stand-in wraps nothing, so unwrapping is a cast.
namespace NationalInstruments.Controls.Primitives
{
    /// <summary>
    /// Unwraps objects to a type.
    /// </summary>
    public static class Proxy
    {
        /// <summary>Gets <paramref name="value"/> as <typeparamref name="T"/>; returns whether it is one.</summary>
        public static bool TryUnwrapTo<T>(object value, out T result)
        {
            if (value is T unwrapped)
            {
                result = unwrapped;
                return true;
            }

            result = default(T);
            return false;
        }

        /// <summary>Gets <paramref name="value"/> as <typeparamref name="T"/>; throws when it is not one.</summary>
        public static T UnwrapTo<T>(object value)
        {
            return (T)value;
        }
    }
}
