namespace BelbeRel {
    public class Error {
        public string Reference { get => reference; set => reference = value; }
        public string Message { get => message; set => message = value; }

        /// <summary>
        /// Stores both values as given; null or empty strings are not rejected.
        /// </summary>
        public Error(string reference, string message) {
            Reference = reference;
            Message = message;
        }
        private string reference;
        private string message;

    }
}
