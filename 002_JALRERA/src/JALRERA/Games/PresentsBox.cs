/*
 * Returns the present box rows held in the shared database singleton's save data.
 */
using System.Collections.Generic;
using PrimeFramework.Semantic;

namespace JALRERA.Games
{
    public static class PresentsBox
    {
        public static List<UserPresentBoxRow> SaveDatas()
        {
            return Database<Manager.Database>.Instance.SaveData.UserPresentBoxData;
        }
    }
}
