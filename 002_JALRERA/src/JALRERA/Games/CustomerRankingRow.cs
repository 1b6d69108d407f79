/*
 * Draws one ranking entry, either as a list row or as the player's personal row. Each value
 * assigned to RankingUserDataProperty redraws the row, and null values are ignored.
 */
using JALRERA.Manager;
using JALRERA.UI;
using JALRERA.Utility;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace JALRERA.Games
{
    public class CustomerRankingRow : ContentChildren<CustomerRankingRow>
    {
        [SerializeField] Image _imgRank;
        [SerializeField] TextMeshProUGUI _txtRank;
        [SerializeField] TextMeshProUGUI _txtName;
        [SerializeField] TextMeshProUGUI _txtValue;

        /// <summary>
        /// Callers set it with force notify, so the same entry assigned again still redraws.
        /// </summary>
        public ReactiveProperty<RankingData.UserData> RankingUserDataProperty = new ReactiveProperty<RankingData.UserData>();

        void Start()
        {
            // A value set before Start still appears, because the property replays its current
            // value on subscribe.
            RankingUserDataProperty.Where(rankingUserData => rankingUserData != null).Subscribe(rankingUserData =>
            {
                // A rank of -1 marks the player as outside the ranking: no medal, and the saved
                // player name and a zero amount are shown instead of the row data.
                if (rankingUserData.rank == -1)
                {
                    //ランキング圏外
                    _imgRank.enabled = false;
                    _txtRank.enabled = true;
                    _txtRank.text = "圏外";
                    _txtName.text = Database.Instance.SaveData.BaseData.Name;
                    _txtValue.text = "0スピリト";
                }
                else
                {
                    _txtName.text = rankingUserData.name;
                    // Formats with thousands grouping, so 1234567 shows as "1,234,567円".
                    _txtValue.text = rankingUserData.money.ToString("#,0円");
                    // Ranks 1 to 3 show a medal image and rank 4 upward shows text. For example,
                    // rank 3 gets the image and rank 4 shows "4".
                    _imgRank.enabled = (rankingUserData.rank < 4);
                    _txtRank.enabled = (rankingUserData.rank > 3);
                    // isActiveAndEnabled also requires an active GameObject, so no sprite is
                    // loaded for a hidden row.
                    if (_imgRank.isActiveAndEnabled)
                    {
                        _imgRank.LoadingSprite("rankings", rankingUserData.rank.ID());
                    }
                    if (_txtRank.isActiveAndEnabled)
                    {
                        _txtRank.text = rankingUserData.rank.ToString();
                    }
                }
            });
        }
    }
}
