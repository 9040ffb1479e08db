namespace BelbeRel.Utilities
{
    /// <summary>
    /// Base of the keyed items: keeps the reference string it is created with.
    /// </summary>
    public class Key
    {
        public Key(string reference)
        {
            Reference = reference;
        }

        public string Reference { get; }
    }
}
