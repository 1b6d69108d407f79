/*
 * Serializes the condition data with JsonUtility, AES-encrypts it outside the Unity editor, and
 * overwrites the file at condition.Path as UTF-8. The work runs synchronously during subscription
 * and emits a single Unit then completes, or reports the exception through OnError and also logs
 * it. LoadToLocal reverses this: it decrypts outside the editor and parses with JsonUtility.
 */
using System;
using UniRx;
using UnityEngine;
using System.Text;
using System.IO;
using JALRERA.Utility;

namespace JALRERA.Scripts.Network.IO.Save
{
    /// <summary>
    /// ローカルにデータを保存する
    /// </summary>
    public class SaveToLocal : ISave
    {
        #region ISave implementation

        public IObservable<Unit> SaveAsObservable(ISaveCondition condition)
        {
            return Observable.Create(
                    (IObserver<Unit> observer) =>
                    {
                        StreamWriter sw = null;
                        try
                        {
                            // JsonUtility serializes only Unity-serializable fields of the
                            // object's runtime type.
                            string data = JsonUtility.ToJson(condition.Data);

                            if (!Application.isEditor)
                            {
                                data = AES.Encrypt(data);
                            }

                            // append: false truncates any existing file; a missing directory or
                            // denied access throws here and ends up in OnError.
                            sw = new StreamWriter(path: condition.Path, append: false, encoding: Encoding.UTF8);
                            sw.Write(data);
                            // Flushed before OnNext, so a failed write is reported as OnError;
                            // the writer is closed in finally.
                            sw.Flush();
                            observer.OnNext(Unit.Default);
                            observer.OnCompleted();
                        }
                        catch (Exception exception)
                        {
                            // The subscriber is notified first and the exception is then written
                            // to the Unity log.
                            observer.OnError(exception);
                            Debug.LogException(exception);
                        }
                        finally
                        {
                            // Closes the writer on success and on failure before the subscription
                            // returns; the disposable closes it again on unsubscribe.
                            sw?.Close();
                        }

                        return Disposable.Create(() =>
                                                {
                                                    sw?.Close();
                                                });
                    }
            );
        }
        #endregion
    }
}
