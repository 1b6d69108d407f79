/*
 * Sends store purchase receipts for the in-game currency to the server, with separate endpoints
 * for iOS and Android receipt checks and for iOS and Android currency grants. Each call posts the
 * uid, the product key as dia_id and the receipt, then waits for the API success check. It then
 * refreshes BaseData and UserSpiritItemData from the response and emits a single Unit. The iOS
 * calls and the Android grant send the receipt Base64-encoded, while the Android check sends it
 * raw together with its signature.
 */
using System;
using _SQ.Scripts.Api.Utility;
using JALRERA.Manager;
using System.Text;
using UniRx;
using UnityEngine;

namespace _SQ.Scripts.Api
{
    public class Receipt
    {
        private const string IosCheckReceipt = "diaBuyApis/iosCheckReceipt";
        private const string AndroidCheckReceipt = "diaBuyApis/androidCheckReceipt";
        private const string AddDiaIos = "diaBuyApis/addDiaIos";
        private const string AddDiaAndroid = "diaBuyApis/addDiaAndroid";
        private IAuthenticationToken _authenticationToken;

        public Receipt(IAuthenticationToken authenticationToken)
        {
            _authenticationToken = authenticationToken;
        }

        public IObservable<Unit> SendReceiptAppleAsObservable(string key, string receipt)
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("dia_id", key);
            // The receipt text is Base64-encoded before sending, unlike the Android check below.
            form.AddField("receipts", ToBase64(receipt));

            // Only a response that passes the success check is written into the save data.
            return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(IosCheckReceipt), form)
                .CheckApiResultSuccessObservable()
                .SelectMany(s =>

                    Observable.WhenAll(
                        Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                        Database.Instance.SaveData.UserSpiritItemData.JsonConvertAsObservable(s)
                        )
                        .AsUnitObservable()
                );
        }

        public IObservable<Unit> SendReceiptAndroidAsObservable(string key, string receipt, string signature)
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("dia_id", key);
            // The Android receipt goes unencoded here, with the signature as a separate field.
            form.AddField("receipts", receipt);
            form.AddField("signature", signature);

            return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(AndroidCheckReceipt), form)
                .CheckApiResultSuccessObservable()
                .SelectMany(s =>
                    Observable.WhenAll(
                        Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                        Database.Instance.SaveData.UserSpiritItemData.JsonConvertAsObservable(s)
                        )
                        .AsUnitObservable()
                );
        }

        /// <summary>
        /// Posts to the addDiaIos endpoint with the same fields and encoding as the iOS receipt
        /// check and refreshes the same two save-data sections.
        /// </summary>
        public IObservable<Unit> AddDiaIosAsObservable(string key, string receipt)
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("dia_id", key);
            form.AddField("receipts", ToBase64(receipt));

            return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(AddDiaIos), form)
                .CheckApiResultSuccessObservable()
                .SelectMany(s =>

                    Observable.WhenAll(
                        Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                        Database.Instance.SaveData.UserSpiritItemData.JsonConvertAsObservable(s)
                            )
                        .AsUnitObservable()
                );
        }

        public IObservable<Unit> AddDiaAndroidAsObservable(string key, string receipt)
        {
            var form = new WWWForm();
            ApiParam.AddUid(form, _authenticationToken);
            form.AddField("dia_id", key);
            // The Android grant Base64-encodes the receipt, as the iOS calls do, and sends no
            // signature.
            form.AddField("receipts", ToBase64(receipt));

            return Http.Method.PostMethodConnectionAsObservable(Http.Method.GetApiURL(AddDiaAndroid), form)
                .CheckApiResultSuccessObservable()
                .SelectMany(s =>

                    Observable.WhenAll(
                        Database.Instance.SaveData.BaseData.JsonConvertAsObservable(s),
                        Database.Instance.SaveData.UserSpiritItemData.JsonConvertAsObservable(s)
                            )
                        .AsUnitObservable()
                );
        }

        /// <summary>
        /// Encodes the text as UTF-8 bytes and then as Base64; for example, "abc" becomes the bytes
        /// 97 98 99 and then "YWJj".
        /// </summary>
        private string ToBase64(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return System.Convert.ToBase64String(bytes);
        }
    }
}
