// Stand-in for the Live2D Cubism SDK's render controller: the sorting order of a model's drawables.
using UnityEngine;

namespace Live2D.Cubism.Rendering
{
    /// <summary>Holds the sorting order that the model's drawables would be drawn at.</summary>
    public class CubismRenderController : MonoBehaviour
    {
        public int SortingOrder { get; set; }
    }
}
