/*
 * Abstract holder of named Conditionals; adding an existing key throws, and the dictionary's
 * contents stay open to change.
 */
using System.Collections.Generic;
using PrimeFramework.Statement.Conditional;

namespace PrimeFramework.Procedure
{
    public abstract class Rule
    {
        public readonly Dictionary<string, Conditional> Rules = new Dictionary<string, Conditional>();

    }
}
