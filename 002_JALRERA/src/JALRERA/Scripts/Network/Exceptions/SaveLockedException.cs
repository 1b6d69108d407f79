/*
 * Two exception types with no data, told apart only by type.
 */
using System;

namespace JALRERA.Scripts.Network.Exceptions
{
    public class SaveLockedException : Exception
    {
    }

    public class NotSetFirebasePathException : Exception
    {
    }
}
