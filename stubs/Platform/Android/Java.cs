// Stand-in for Mono.Android's Java.* types: only those the app names.
namespace Java.Lang
{
    public class Object
    {
        readonly object value;
        public Object() { }
        Object(object value) { this.value = value; }
        public static implicit operator Object(int value) => new Object(value);
        public static implicit operator Object(string value) => new Object(value);
        /// <summary>
        /// A plain object prints its .NET type name here, not Java's class name and hash code.
        /// </summary>
        public override string ToString() => value?.ToString() ?? base.ToString();
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object { }
}

namespace Java.Util
{
    public class UUID : Java.Lang.Object
    {
        readonly System.Guid id;
        UUID(System.Guid id) { this.id = id; }
        public static UUID FromString(string text) => new UUID(System.Guid.Parse(text));
        public override string ToString() => id.ToString();
    }
}

namespace Java.IO
{
    public class IOException : System.IO.IOException
    {
        public IOException(string message) : base(message) { }
    }
}
