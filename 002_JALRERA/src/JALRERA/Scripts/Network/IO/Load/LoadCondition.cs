/*
 * Carries a settable path, given at construction, as an ILoadCondition.
 */
namespace JALRERA.Scripts.Network.IO.Load
{
    public class LoadCondition : ILoadCondition
    {
        public LoadCondition(string path)
        {
            Path = path;
        }

        public string Path { get; set; }
    }
}
