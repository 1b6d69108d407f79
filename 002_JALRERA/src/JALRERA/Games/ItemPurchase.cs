/*
 * Buys one item row with dia or money as a UniRx observable. The check, the charge, the avatar
 * purchase and the supply of dia or tickets all run when the observable is subscribed, so each
 * subscription repeats the whole purchase. A failed balance check ends the stream with
 * InsufficientException.
 */
using System;
using JALRERA.Manager;
using UniRx;
using UnityEngine;

namespace JALRERA.Games
{
  public class ItemPurchase
  {
    private readonly ItemsRow _itemsRow;

    public ItemPurchase(ItemsRow itemsRow)
    {
      _itemsRow = itemsRow;
    }

    /// <summary>
    /// The Dia case compares total dia with the price. IncludeFreeDia also requires the free dia on
    /// top, so with 100 held, 30 free and a price of 50 it checks 100 &gt;= 80. Money and unknown
    /// types throw.
    /// </summary>
    public bool CanPurchaseItemWithDia(PurchaseType purchaseType, int dia)
    {
      var saveData = Database.Instance.SaveData;
      switch (purchaseType)
      {
        case PurchaseType.Dia:
          return saveData.GetDia() >= _itemsRow.Dia;
        case PurchaseType.IncludeFreeDia:
          return saveData.GetDia() >= saveData.BaseData.DiaFree + _itemsRow.Dia;
        case PurchaseType.Money:
        default:
          throw new System.ArgumentOutOfRangeException("purchaseType", purchaseType, null);
      }
    }

    public bool CanPurchaseItemWithMoney(long money)
    {
      return Database.Instance.SaveData.BaseData.Money >= _itemsRow.Money;
    }

    public IObservable<Unit> PurchaseWithDia(int supplyCount = 1)
    {
      return Observable.Create<Unit>(observer =>
      {
        // Returning right after OnError means nothing is charged.
        if (!CanPurchaseItemWithDia(PurchaseType.Dia, supplyCount))
        {
          observer.OnError(new InsufficientException());
          return Disposable.Empty;
        }

        try
        {
          // The price is deducted before Purchasing grants the item.
          Database.Instance.SaveData.UseDia(_itemsRow.Dia);
          Purchasing(supplyCount);
        }
        catch (System.Exception e)
        {
          observer.OnError(e);
          Debug.LogError(e);
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
        return Disposable.Create(() => { });
      });
    }

    public IObservable<Unit> PurchaseWithMoney(int supplyCount)
    {
      return Observable.Create<Unit>(observer =>
      {
        if (!CanPurchaseItemWithMoney(Database.Instance.SaveData.BaseData.Money))
        {
          observer.OnError(new InsufficientException());
          return Disposable.Empty;
        }

        try
        {
          Database.Instance.SaveData.MoneyPayment(_itemsRow.Money);
          Purchasing(supplyCount);
        }
        catch (System.Exception e)
        {
          observer.OnError(e);
          Debug.LogError(e);
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
        return Disposable.Create(() => { });
      });
    }

    /// <summary>
    /// Marks the row's avatar as bought for its character, then adds supplyCount of dia or tickets;
    /// other item IDs get nothing from Supply.
    /// </summary>
    private void Purchasing(int supplyCount)
    {
      CharaAvatars.FindMasterWithPresentID(_itemsRow.ID).Purchase(_itemsRow.CharacterId);
      Supply(supplyCount);
    }

    private void Supply(int supplyCount)
    {
      // The row ID, cast to ItemID, decides what the supply count is added to.
      switch (_itemsRow.Status.GetItemId)
      {
        case ItemID.Dia:
          Database.Instance.SaveData.AddDia(supplyCount);
          break;
        case ItemID.CabaretClubTicket:
          Database.Instance.SaveData.AddTicket(supplyCount);
          break;
        default:
          break;
      }
    }

    public class InsufficientException : System.Exception
    {
      public override string ToString()
      {
        return base.ToString() + " ソウルストーンか金額が不足しています";
      }
    }

    public enum PurchaseType
    {
      Dia,
      Money,
      IncludeFreeDia,
    }
  }
}
