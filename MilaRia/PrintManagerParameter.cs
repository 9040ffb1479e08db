/*
 * Name and value, fixed at construction, that PrintManager writes into the report parameter field
 * with that name.
 */
using System;

namespace MilaRia
{
    public class PrintManagerParameter
    {
        public string FieldName { get; private set; }
        public Object FieldValue { get; private set; }

        public PrintManagerParameter(string fieldName, Object fieldValue)
        {
            FieldName = fieldName;
            FieldValue = fieldValue;
        }
    }
}
