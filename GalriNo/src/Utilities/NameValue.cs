namespace GalriNo.Utilities
{
    /// <summary>A value of type <typeparamref name="TValue"/> with a name of type <typeparamref name="TName"/>.</summary>
    public class NameValue<TValue, TName>
    {
        public TName Name { get; set; }
        public TValue Value { get; set; }
    }

    /// <summary>A named value.</summary>
    public class NameValue<T> : NameValue<T, string>
    {
        public NameValue()
        {
        }

        public NameValue(string name, T value)
        {
            Name = name;
            Value = value;
        }
    }

    /// <summary>A name and a text value (e.g. a mail recipient's name and address, an attachment's name and path).</summary>
    public class NameValue : NameValue<string>
    {
        public NameValue()
        {
        }

        public NameValue(string name, string value) : base(name, value)
        {
        }
    }
}
