/*
 * Reads a local file as text and, outside the Unity editor, AES-decrypts it before emitting it as
 * one string. LoadAsObservable subscribes to that string stream, parses the text into T with
 * JsonUtility and forwards either the object or the error. All file work runs synchronously while
 * a subscriber attaches, so each subscription reads the file again.
 */
using System;
using UniRx;
using UnityEngine;
using System.IO;
using JALRERA.Utility;

namespace JALRERA.Scripts.Network.IO.Load
{
    /// <summary>
    /// ローカルからロードする
    /// </summary>
    public class LoadToLocal<T> : ILoad<T>
    {
        #region ILoad<string> implementation

        /// <summary>
        /// Emits exactly one string then completes, or emits only OnError when the file is missing
        /// or reading or decrypting throws.
        /// </summary>
        public IObservable<string> LoadDataAsObservable(ILoadCondition condition)
        {
            return Observable.Create(
                (IObserver<string> observer) =>
                {
                    string data = string.Empty;
                    var aFile = new FileInfo(condition.Path);

                    StreamReader sr = null;
                    try
                    {
                        if (aFile.Exists)
                        {
                            sr = new StreamReader(aFile.OpenRead());

                            // Reads line by line and appends "\n" after each line, so the result
                            // always ends in a newline; for example, a file holding "a\nb" yields
                            // "a\nb\n".
                            while (sr.Peek() != -1)
                            {
                                data += sr.ReadLine() + "\n";
                            }
                            sr.Close();

                            // Matches SaveToLocal, which encrypts only outside the editor, so
                            // files written in the editor are plain JSON and are read back without
                            // decryption.
                            if (!Application.isEditor)
                            {
                                data = AES.Decrypt(data);
                            }

                            Debug.Log(data);

                            observer.OnNext(data);
                            observer.OnCompleted();
                        }
                        else
                        {
                            // Sends a missing file through the catch below, so it arrives as
                            // OnError carrying the path.
                            throw new System.Exception(condition.Path + ": Not Found");
                        }

                    }
                    catch (System.Exception exception)
                    {
                        observer.OnError(exception);
                    }
                    finally
                    {
                        // Disposes the reader on every path before the subscription returns; the
                        // disposable below repeats this for unsubscribe, when the work has already
                        // finished.
                        sr?.Dispose();
                    }

                                        
                    return Disposable.Create(() =>
                    {
                        sr?.Dispose();
                    });
                }
            );
        }

        #endregion

        #region ILoad<T> implementation

        public IObservable<T> LoadAsObservable(ILoadCondition condition)
        {
            return Observable.Create(
                (IObserver<T> observer) =>
                {
                    return LoadDataAsObservable(condition)
                        .Subscribe(
                                   (string loadData) =>
                                   {
                                       // JsonUtility.FromJson<T> builds the object from the text;
                                       // a parse exception thrown inside this handler is not
                                       // routed to observer.OnError.
                                       observer.OnNext(JsonUtility.FromJson<T>(loadData));
                                       observer.OnCompleted();
                                   },
                                   observer.OnError
                        );
                }
            );
        }
        #endregion
    }
}
