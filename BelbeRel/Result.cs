/*
 * Gathers errors from an operation and flags failure. Each Add appends an Error and sets Failed,
 * and Reset clears both. Failed is also publicly settable without listing any error.
 */
namespace BelbeRel
{
    public class Result
    {
        private readonly ErrorList _errors = new ErrorList();

        public Result()
        {
        }

        public Result(string reference, string message)
        {
            Add(reference, message);
        }

        public bool Failed { get; set; }

        public ErrorList Errors => _errors;

        public void Add(string reference, string message)
        {
            _errors.Add(new Error(reference, message));
            Failed = true;
        }

        public void Reset()
        {
            Failed = false;
            _errors.Clear();
        }
    }
}
