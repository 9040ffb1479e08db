/*
 * A plain list of Error entries that adds no members of its own.
 */
using System.Collections.Generic;

namespace BelbeRel
{
    public class ErrorList : List<Error>
    {
        public ErrorList()
        {
        }
    }
}
