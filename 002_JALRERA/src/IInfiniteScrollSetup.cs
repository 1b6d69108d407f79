using UnityEngine;

/// <summary>
/// Implemented beside an InfiniteScroll to fill its items: OnUpdateItem for each item as it is
/// placed or moved, OnPostSetupItems once after the pool is made.
/// </summary>
public interface IInfiniteScrollSetup
{
    void OnUpdateItem(int index, GameObject item);

    void OnPostSetupItems();
}
