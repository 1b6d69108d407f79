/*
 * Holds every master table as a list and registers a load check with its base class. The
 * constructor starts two tables empty and parses the three slot tables from JSON text assets under
 * Resources/Master. Binary saving and loading both throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using PrimeFramework.Semantic;
using UnityEngine;

namespace JALRERA.Games
{
  [Serializable]
  public class MasterData : ActiveRecord<MasterData>
  {
    public List<CharactersRow> Characters;
    public List<CharaAvatarsRow> CharaAvatars;
    public List<CharaProfilesRow> CharaProfiles;
    public List<CharaQuestionsRow> CharaQuestions;
    public List<CharaStillsRow> CharaStills;
    public List<DiasRow> Dias;
    public List<MoneyItemsRow> MoneyItems;
    public List<ItemCatetoryRow> ItemCatetories;
    public List<ItemsRow> Items;
    public List<PresentsRow> Presents;
    public List<AvatarsRow> Avatars;
    public List<NotificationsRow> Notifications;
    public List<AreaRow> Area;
    public List<SummonCharactersRow> SummonCharacters;
    public List<SummonCharaLevel> SummonCharaLevels;
    public List<SummonType> SummonTypes;
    public List<ScenarioLevelsRow> ScenarioLevels;
    public List<IconCategoryRow> IconCategories;
    public List<OrdersRow> Orders;
    public List<LoginBonusRow> LoginBonus;
    public List<CharacterMessageRow> CharacterMessage;
    public List<SlotEffectsRow> SlotEffects;
    public List<SlotPatternsRow> SlotPatterns;
    public List<SlotRatesRow> SlotRates;
    public List<SlotStagingsRow> SlotStagings;
    public List<EnquetesRow> Enquetes;

    private readonly Validation<MasterData> _validation;

    public MasterData()
    {
      // These two tables start as empty lists rather than null.
      CharacterMessage = new List<CharacterMessageRow>();
      SlotRates = new List<SlotRatesRow>();

      var validation = new Validation<MasterData>();
      // The Load check passes only when the Characters table holds at least one row. It
      // dereferences Characters, so that table must be set before the check runs.
      validation.Add(new Validator<MasterData>
      {
        Key = "Load",
        Validation = model => model.Characters.Count > 0
      });
      _validation = validation;

      // Each asset is loaded synchronously from Resources and parsed right away. A missing asset
      // makes Resources.Load return null, and the constructor then throws.
      SlotEffects = new SlotEffects(Resources.Load<TextAsset>("Master/SlotEffects").text).SlotEffectsRow;
      SlotPatterns = new SlotPatterns(Resources.Load<TextAsset>("Master/SlotPatterns").text).SlotPatternsRow;
      SlotStagings = new SlotStagings(Resources.Load<TextAsset>("Master/SlotStagings").text).SlotStagingsRow;

      LoadValidations.Add(_validation);
    }

    protected override void Saving(Action<System.IO.BinaryWriter> action)
    {
      throw new System.NotSupportedException();
    }

    protected override void Loading(Action<System.IO.BinaryReader> action)
    {
      throw new System.NotSupportedException();
    }
  }
}
