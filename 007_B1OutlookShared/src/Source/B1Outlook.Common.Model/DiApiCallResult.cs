/*
 * Wraps the new primary key returned by a call. It is stored as object so string and integer keys
 * both fit, and each getter converts it back through Convert.
 */
using System;

namespace Common.Model
{
    public class DiApiCallResult
    {
        public object NewPrimaryKey { get; set; }

        /// <summary>
        /// This is expression-bodied, so each read returns a new instance with a null key.
        /// </summary>
        public static DiApiCallResult Empty => new DiApiCallResult();

        public DiApiCallResult() { }

        public DiApiCallResult(object newPrimaryKey)
        {
            NewPrimaryKey = newPrimaryKey;
        }

        public DiApiCallResult(string newPrimaryKey)
        {
            NewPrimaryKey = newPrimaryKey;
        }

        public DiApiCallResult(int newPrimaryKey)
        {
            NewPrimaryKey = newPrimaryKey;
        }

        public int GetNewPrimaryKeyAsInteger()
        {
            // Gives 0 for a null key, turns the string key "17" into 17, and throws
            // FormatException for non-numeric text.
            return Convert.ToInt32(NewPrimaryKey);
        }

        public string GetNewPrimaryKeyAsString()
        {
            return Convert.ToString(NewPrimaryKey);
        }
    }
}
