using System;
using UniRx;
using JALRERA.UI;
using JALRERA.Utility;
using _SQ.Scripts.Manager;

namespace JALRERA.Manager
{
    /// <summary>
    /// Operators for the server's answers. An answer carries its result as
    /// {"Result":{"code":"success"|"error","comment":…,"errorCode":…}} (read by ApiUtility).
    /// </summary>
    public static class ObservableExtends
    {
        /// <summary>
        /// Passes a successful answer on; any other answer (an error code, or text that is not
        /// such JSON) ends the stream with OnError, its message naming the server's errorCode.
        /// </summary>
        public static IObservable<string> CheckApiResultSuccessObservable(this IObservable<string> source)
        {
            return source.Select(json =>
            {
                if (!ApiUtility.IsSuccess(json))
                {
                    throw new Exception("ApiResultError:" + ApiUtility.GetErrorCode(json));
                }

                return json;
            });
        }

        /// <summary>
        /// As CheckApiResultSuccessObservable, but the error's Message is the server's errorCode
        /// itself ("NothingSummon" when every summon is at its top level, …), which the gacha
        /// screen switches on. "None" when the answer carries no errorCode.
        /// </summary>
        public static IObservable<string> CheckGachaApiResultSuccessObservable(this IObservable<string> source)
        {
            return source.Select(json =>
            {
                if (!ApiUtility.IsSuccess(json))
                {
                    throw new Exception(ApiUtility.GetErrorCode(json));
                }

                return json;
            });
        }

        /// <summary>
        /// For the time-limited rewards (reward movies and their presents): the server refuses
        /// them when the device's clock has been moved, while the client's own timers say they are
        /// ready. An error from source opens a one-button dialog saying so, and the error is passed
        /// on when the dialog has closed, so nothing after it runs as if it had succeeded.
        /// </summary>
        public static IObservable<T> TimeCheatErrorDialogObservable<T>(this IObservable<T> source)
        {
            return source.Catch((Exception exception) =>
                TimeCheatErrorDialogAsObservable()
                    .SelectMany(_ => Observable.Throw<T>(exception)));
        }

        /// <summary>
        /// Emits once the dialog's close animation has ended.
        /// </summary>
        private static IObservable<Unit> TimeCheatErrorDialogAsObservable()
        {
            return Observable.Create<Unit>(observer =>
            {
                Dialog.Open(DialogStyle.OK,
                            TMP_Extentions.ReturnTextKey("TimeCheatError"),
                            dialog => dialog.DetailText = TMP_Extentions.ReturnTextKey("TimeCheatErrorDetail"),
                            _ =>
                            {
                                observer.OnNext(Unit.Default);
                                observer.OnCompleted();
                            });

                return Disposable.Empty;
            });
        }
    }
}
