// Stand-in for the Live2D Cubism SDK's model: its parameters are the CubismParameter components
// below it, named by their ids. Nothing is drawn.
using UnityEngine;

namespace Live2D.Cubism.Core
{
    /// <summary>A Live2D model; its parameters are the CubismParameter components of its children.</summary>
    public class CubismModel : MonoBehaviour
    {
        public CubismParameter[] Parameters => GetComponentsInChildren<CubismParameter>(true);

        /// <summary>Applies the parameter values at once; with nothing drawn, the values are all there is.</summary>
        public void ForceUpdateNow()
        {
        }
    }

    /// <summary>One model parameter; its id is the name of its object.</summary>
    public class CubismParameter : MonoBehaviour
    {
        public string Id => name;

        public float Value { get; set; }
    }
}
