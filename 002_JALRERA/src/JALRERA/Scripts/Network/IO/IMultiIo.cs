using System;
using UniRx;

namespace JALRERA.Scripts.Network.IO
{
    /// <summary>
    /// Saves one data object locally and to Firebase, and loads it back from the device,
    /// Firebase or the server, reporting each outcome as an event as well.
    /// </summary>
    public interface IMultiIo<T>
    {
        string LocalPath { get; set; }
        string FirebasePath { get; set; }

        bool IsExitsLocalFile();
        void DeleteToLocalFile();

        IObservable<Unit> OnLocalSaved { get; }
        IObservable<Unit> OnFirebaseSaved { get; }
        IObservable<T> OnLocalLoaded { get; }
        IObservable<T> OnFirebaseLoaded { get; }

        IObservable<Exception> OnLocalSaveError { get; }
        IObservable<Exception> OnFirebaseSaveError { get; }
        IObservable<Exception> OnLocalLoadError { get; }
        IObservable<Exception> OnFirebaseLoadError { get; }

        IObservable<Unit> SaveToLocal();
        IObservable<Unit> SaveToFirebase();

        IObservable<string> LoadDataFromLocal();
        IObservable<T> LoadFromLocal();
        IObservable<T> LoadFromFirebase();
        IObservable<T> LoadFromServer();
    }
}
