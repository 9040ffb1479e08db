using BelbeRel.Utilities;

namespace BelbeRel
{
    /// <summary>
    /// Only this assembly can create an Error; the reference string is passed to the Key base.
    /// </summary>
    public class Error : Key
    {
        internal Error(string reference, string message) : base(reference)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
