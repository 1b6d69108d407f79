/*
 * One questionnaire entry, filled by LitJson from the JSON fields of the same names.
 */
using System;
using LitJson;
using JALRERA.Manager;
using PrimeFramework.Utilities;
using UniRx;

namespace JALRERA.Games
{
    [Serializable]
    public class UserEnqueteDataRow
    {
        public int EnqueteID;
        public int Count;
        public bool DispFlg;
    }
}
