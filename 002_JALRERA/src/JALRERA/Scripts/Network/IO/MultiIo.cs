/*
 * Binds one data object to a local file path and a Firebase path and delegates saving and loading
 * to the single-purpose Save and Load classes. Each Save or Load method returns the inner
 * observable wrapped with side effects that push results and exceptions into private subjects,
 * which outside code observes through the On* properties. Those subjects fire only while someone
 * subscribes to the returned observable, because the inner operations are lazy. LocalPath or
 * FirebasePath must be set before a method is called, since each call builds its condition from
 * the path current at that moment.
 */
using System;
using UniRx;
using JALRERA.Scripts.Network.IO.Save;
using JALRERA.Scripts.Network.IO.Load;

namespace JALRERA.Scripts.Network.IO
{
    /// <summary>
    /// データをローカル・サーバーに保存。
    /// ローカル・サーバーからロード。
    /// </summary>

    public class MultiIo<T> : IMultiIo<T>
    {
        /// <summary>
        /// Saves serialize this object as given; loads return new T instances and never write back
        /// into it.
        /// </summary>
        private readonly object _data;

        /// <summary>
        /// The subjects are never completed, so observers of the On* properties stay attached
        /// across any number of saves and loads.
        /// </summary>
        private readonly Subject<Exception> _saveLocalErrorEvent        = new Subject<Exception>();
        private readonly Subject<Exception> _saveFirebaseErrorEvent     = new Subject<Exception>();
        private readonly Subject<Exception> _loadLocalErrorEvent        = new Subject<Exception>();
        private readonly Subject<Exception> _loadFirebaseErrorEvent     = new Subject<Exception>();
        private readonly Subject<Exception> _loadServerErrorEvent       = new Subject<Exception>();
        private readonly Subject<Unit>      _saveLocalEvent             = new Subject<Unit>();
        private readonly Subject<Unit>      _saveFirebaseEvent          = new Subject<Unit>();
        private readonly Subject<T>         _loadLocalEvent             = new Subject<T>();
        private readonly Subject<T>         _loadFirebaseEvent          = new Subject<T>();
        private readonly Subject<T>         _loadServerEvent            = new Subject<T>();
                
        private readonly SaveToLocal        _saveToLocal                = new SaveToLocal();
        private readonly SaveToFirebase     _saveToFirebase             = new SaveToFirebase();
        private readonly LoadToLocal<T>     _loadFromLocal              = new LoadToLocal<T>();
        private readonly LoadToFirebase<T>  _loadFromFirebase           = new LoadToFirebase<T>();
        private readonly LoadToServer<T>    _loadFromServer             = new LoadToServer<T>();

        public MultiIo(object data)
        {
            _data = data;
        }

        #region IMultiIO<T> implementation

        /// <summary>
        /// Read each time a method runs, so changing it later does not affect an observable that
        /// has already been built.
        /// </summary>
        public string               LocalPath { get; set; }
        public string               FirebasePath { get; set; }

        /// <summary>
        /// ファイルの存在チェック
        /// </summary>
        public bool IsExitsLocalFile()
        {
            return IoUtility.IsExist(LocalPath);
        }

        /// <summary>
        /// ファイル削除
        /// </summary>
        public void DeleteToLocalFile()
        {
            IoUtility.Delete(LocalPath);
        }

        /// <summary>
        /// AsObservable hides the Subject so outside code can observe events but cannot push them.
        /// </summary>
        public IObservable<Unit>    OnLocalSaved        { get { return _saveLocalEvent.AsObservable(); } }
        public IObservable<Unit>    OnFirebaseSaved     { get { return _saveFirebaseEvent.AsObservable(); } }
        public IObservable<T>       OnLocalLoaded       { get { return _loadLocalEvent.AsObservable(); } }
        public IObservable<T>       OnFirebaseLoaded    { get { return _loadFirebaseEvent.AsObservable(); } }

        public IObservable<Exception> OnLocalSaveError 
        { 
            get { return _saveLocalErrorEvent.AsObservable();}
        }

        public IObservable<Exception> OnFirebaseSaveError 
        { 
            get { return _saveFirebaseErrorEvent.AsObservable(); }
        }

        public IObservable<Exception> OnLocalLoadError 
        { 
            get { return _loadLocalErrorEvent.AsObservable();}
        }

        public IObservable<Exception> OnFirebaseLoadError 
        { 
            get { return _loadFirebaseErrorEvent.AsObservable(); }
        }

        /// <summary>
        /// Do runs before the caller's OnNext, and DoOnError reports the exception to the error
        /// subject while still passing it on to the caller.
        /// </summary>
        public IObservable<Unit> SaveToLocal()
        {
            return _saveToLocal.SaveAsObservable(
                new SaveCondition(
                    data: _data,
                    path: LocalPath
                )
            )
            .Do(              
                (Unit unit) =>
                {
                    _saveLocalEvent.OnNext(unit);
                }
            )
            .DoOnError(
                (Exception exception) =>
                {
                    _saveLocalErrorEvent.OnNext(exception);
                }
            );
        }

        public IObservable<Unit> SaveToFirebase()
        {
            return _saveToFirebase.SaveAsObservable(
                new SaveCondition(
                    data: _data,
                    path: FirebasePath
                )
            )
            .Do(             
                (Unit unit) =>
                {
                    _saveFirebaseEvent.OnNext(unit);
                }
            )
            .DoOnError(
                (Exception exception) =>
                {
                    _saveFirebaseErrorEvent.OnNext(exception);
                }
            );
        }
        
        /// <summary>
        /// Returns the raw text, which is decrypted outside the editor, without raising load
        /// events.
        /// </summary>
        public IObservable<string> LoadDataFromLocal()
        {
            return _loadFromLocal.LoadDataAsObservable(
                new LoadCondition(LocalPath)                
            );
        }
        
        public IObservable<T> LoadFromLocal()
        {
            return _loadFromLocal.LoadAsObservable(
                new LoadCondition(LocalPath)                
            )
            .Do(
                (T obj) =>
                {
                    _loadLocalEvent.OnNext(obj);
                }
            )
            .DoOnError(
                (Exception exception) =>
                {
                    _loadLocalErrorEvent.OnNext(exception);
                }
            );
        }

        /// <summary>
        /// Raises OnFirebaseLoaded or OnFirebaseLoadError in the same way as the local load does.
        /// </summary>
        public IObservable<T> LoadFromFirebase()
        {
            return _loadFromFirebase.LoadAsObservable(
                new LoadCondition(FirebasePath)
            )
            .Do(
                (T obj) =>
                {
                    _loadFirebaseEvent.OnNext(obj);
                }
            )
            .DoOnError(
                (Exception exception) =>
                {
                    _loadFirebaseErrorEvent.OnNext(exception);
                }
            );
        }

        /// <summary>
        /// Takes no path because LoadToServer ignores its condition; results and errors go to the
        /// server subjects.
        /// </summary>
        public IObservable<T> LoadFromServer()
        {
            return _loadFromServer.LoadAsObservable()
                .Do(
                    (T obj) =>
                    {
                        _loadServerEvent.OnNext(obj);
                    }
                )
                .DoOnError(
                    (Exception exception) =>
                    {
                        _loadServerErrorEvent.OnNext(exception);
                    }
                );
        }
            #endregion
    }
}
