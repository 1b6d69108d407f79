/*
 * Serializes the condition data with JsonUtility and writes it to the Firebase Realtime Database
 * at condition.Path, turning the task outcome into a single Unit or an error.
 */
using System;
using UniRx;
using UnityEngine;
using Firebase.Database;

namespace JALRERA.Scripts.Network.IO.Save
{
	/// <summary>
	/// Firebaseにデータを保存する
	/// </summary>
	public class SaveToFirebase : ISave
	{
		#region ISave implementation

		public IObservable<Unit> SaveAsObservable(ISaveCondition condition)
		{
			return Observable.Create(
				(IObserver<Unit> observer) =>
				{
					FirebaseDatabase database   	= FirebaseDatabase.DefaultInstance;
					DatabaseReference reference 	= database.GetReference(condition.Path);
					string json 					= JsonUtility.ToJson(condition.Data);

					// Canceled and faulted tasks become OnError; success emits Unit and completes.
					// The continuation is not scheduled onto the Unity main thread, so subscribers
					// may be called from another thread.
					reference.SetRawJsonValueAsync(json).ContinueWith(
						task =>
						{
							if (task.IsCanceled)
							{
								// Cancelled
								observer.OnError(new System.Exception("Save to Firebase Canceled"));
							}
							else if (task.IsFaulted)
							{
								// Failed
								observer.OnError(task.Exception);
							}
							else if (task.IsCompleted)
							{
								observer.OnNext(Unit.Default);
                                observer.OnCompleted();
							}
                            else 
                            {
                                observer.OnError(task.Exception);
                            }
						}
					);

					// The returned disposable does nothing, so unsubscribing does not stop a write
					// that has already started.
					return Disposable.Create(() => {});
				}
			);
		}

		#endregion
	}
}
