/*
 * Holds which storage target to use; in the Unity editor the constructor always replaces the
 * requested target with Local.
 */
using UnityEngine;

namespace JALRERA.Scripts.Network.IO
{
    public struct MultiIoOption
    {
        public MultiIoOptionTarget Target;

        public MultiIoOption(MultiIoOptionTarget target)
        {
            Target = Application.isEditor ? MultiIoOptionTarget.Local : target;
        }
    }
}
