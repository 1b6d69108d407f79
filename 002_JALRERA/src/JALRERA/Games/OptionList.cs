/*
 * Empty subclass that supplies itself as the type argument to BaseListContents.
 */
using JALRERA.Manager;
using JALRERA.Utility;
using UniRx;

using PrimeFramework.Semantic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JALRERA.UI;

namespace JALRERA.Games
{
    public class OptionList : BaseListContents<OptionList>
    {
    }
}
