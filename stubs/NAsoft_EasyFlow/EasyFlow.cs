// Stand-in for EasyFlow (namespace NAsoft_EasyFlow): a cover-flow viewer that keeps its covers as
// child objects and the cover it settles on; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NAsoft_EasyFlow
{
    /// <summary>The viewer's settings.</summary>
    [Serializable]
    public class EasyFlowSaveData
    {
        /// <summary>The cover the viewer opens on.</summary>
        public int beginFlowIndex;
    }

    /// <summary>A UI cover flow: a row of covers, one of them in front.</summary>
    public class EasyFlow_UGUI : MonoBehaviour
    {
        public EasyFlowSaveData saveData = new EasyFlowSaveData();

        public List<Cover> coverList = new List<Cover>();

        private int _currentIndex;

        /// <summary>Adds or removes covers (child objects carrying a Cover) until there are count.</summary>
        public void ChangeCoverCount(int count)
        {
            while (coverList.Count < count)
            {
                var cover = new GameObject("Cover" + coverList.Count).AddComponent<Cover>();
                cover.transform.SetParent(transform, false);
                coverList.Add(cover);
            }
            while (coverList.Count > count)
            {
                var last = coverList[coverList.Count - 1];
                coverList.RemoveAt(coverList.Count - 1);
                if (last != null) Destroy(last.gameObject);
            }
            _currentIndex = Math.Max(0, Math.Min(_currentIndex, count - 1));
        }

        /// <summary>The end of a drag: the viewer settles on the opening cover, kept within the covers.</summary>
        public void _OnMouseUp()
        {
            _currentIndex = Math.Max(0, Math.Min(saveData.beginFlowIndex, coverList.Count - 1));
        }
    }

    /// <summary>One cover of the flow, showing a texture.</summary>
    public class Cover : MonoBehaviour
    {
        private Texture _texture;

        public void SetTexture(Texture texture)
        {
            _texture = texture;
        }
    }
}
