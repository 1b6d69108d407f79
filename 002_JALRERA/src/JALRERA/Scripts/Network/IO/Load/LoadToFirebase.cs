/*
 * Reads one value at the condition's path from the Firebase Realtime Database and turns it into T
 * with Unity's JsonUtility, wrapped in a cold UniRx observable. Each subscription starts a new
 * read. The continuation turns cancellation into FirebaseLoadCancelException, a fault into the
 * task's exception, and success into one OnNext followed by OnCompleted.
 */
using System;
using System.Threading.Tasks;
using Firebase.Database;
using UniRx;

namespace JALRERA.Scripts.Network.IO.Load
{
    public class FirebaseLoadCancelException : Exception
    {
        public FirebaseLoadCancelException(string message) 
            : base(message)
        {
        }
    }
    
    /// <summary>
    /// Holds no state, so one instance can serve any number of loads.
    /// </summary>
    public class LoadToFirebase<T> : ILoad<T>
    {
        public IObservable<T> LoadAsObservable(ILoadCondition condition)
        {
            return Observable.Create<T>(observer =>
            {
                FirebaseDatabase defaultInstance = FirebaseDatabase.DefaultInstance;
                DatabaseReference firebase = defaultInstance.GetReference(condition.Path);

                firebase
                    .GetValueAsync()
                    .ContinueWith((Task<DataSnapshot> task) =>
                    {
                        if (task.IsCanceled)
                        {
                            observer.OnError(
                                new FirebaseLoadCancelException("Firebase: Loading Canceled"));
                        }
                        else if (task.IsFaulted)
                        {
                            // task.Exception is an AggregateException wrapping the underlying
                            // error.
                            observer.OnError(task.Exception);
                        }
                        else if (task.IsCompleted)
                        {
                            // The snapshot's raw JSON is passed to JsonUtility as it is. The shape
                            // of T must match the stored JSON fields; JSON that does not fit T is
                            // reported as OnError.
                            string rawData = task.Result.GetRawJsonValue();
                            T data;
                            try
                            {
                                data = UnityEngine.JsonUtility.FromJson<T>(rawData);
                            }
                            catch (Exception exception)
                            {
                                observer.OnError(exception);
                                return;
                            }
                            observer.OnNext(data);
                            observer.OnCompleted();
                        }
                        else
                        {
                            observer.OnError(task.Exception);
                        }
                    });

                // Disposing the subscription has no effect on a read that is still pending.
                return Disposable.Create(() =>
                {
                    // Do Nothing
                });
            });
        }
    }
}
