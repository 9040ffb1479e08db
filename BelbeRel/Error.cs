/*
 * Pairs a reference, passed to the Key base constructor, with a settable message; only code in
 * this assembly can construct one.
 */
using BelbeRel.Utilities;

namespace BelbeRel {
    public class Error : Key {
        public string Message { get => message; set => message = value; }

        internal Error(string reference, string message) : base(reference) {
            Message = message;
        }
        private string message;

    }
}
