/*
 * Static entry point through which components reach managers and modules. Bind returns an
 * observable that, on each subscription, fetches or creates the manager and then the module, emits
 * the module once and completes. DeleteManager and DeleteModule only look things up and send a
 * MissingDeleteException through OnError when the target is missing. ReportAnEvent does the same
 * fetch-or-create as Bind but runs an action at once instead of returning an observable. Every
 * call goes through one static Binder and shares its root objects.
 */
using System;
using PrimeFramework.Event;
using UniRx;
using UnityEngine;

namespace PrimeFramework.DI
{
    public static class Container
    {
        /// <summary>
        /// Single instance that every method below resolves through.
        /// </summary>
        private static readonly Binder Binder = new Binder();

        /// <summary>
        /// Nothing runs until subscription, and each subscription repeats the lookup. A second
        /// subscriber therefore finds the manager and module the first one created.
        /// </summary>
        public static IObservable<TModuler> Bind<TManager, TModuler>(this ISubcriber subcriber)
            where TManager : BaseManager
            where TModuler : Component, IModular
        {
            return Observable.Create<TModuler>(observer =>
                                               {
                                                   TManager  manager = Binder.AutomaticFetchOfManager<TManager>();
                                                   TModuler moduler = Binder.AutomaticFetchOfModule<TModuler>(manager);

                                                   // Emits inside Subscribe, so code after the
                                                   // Subscribe call already sees the effects of the
                                                   // handler.
                                                   observer.OnNext(moduler);
                                                   observer.OnCompleted();

                                                   // Nothing needs releasing, since the lookup is done
                                                   // before this is returned.
                                                   return Disposable.Create(() =>
                                                                                {
                                                                                });
                                               });
        }

        /// <summary>
        /// Same lookup without an extension target, for callers that are not subscribers.
        /// </summary>
        public static IObservable<TModuler> Bind<TManager, TModuler>()
            where TManager : BaseManager
            where TModuler : Component, IModular
        {
            return Observable.Create<TModuler>(observer =>
                                               {
                                                   TManager  manager = Binder.AutomaticFetchOfManager<TManager>();
                                                   TModuler moduler = Binder.AutomaticFetchOfModule<TModuler>(manager);

                                                   observer.OnNext(moduler);
                                                   observer.OnCompleted();

                                                   return Disposable.Create(() =>
                                                                                {
                                                                                });
                                               });
        }

        /// <summary>
        /// Each subscription destroys the manager's whole game object, including every module under
        /// it.
        /// </summary>
        public static IObservable<Unit> DeleteManager<TManager>() where TManager : BaseManager
        {
            return Observable.Create<Unit>(observer =>
                                           {
                                               TManager manager = Binder.FetchOfManager<TManager>();
                                               if (manager != null)
                                               {
                                                   // Unity destroys objects at the end of the frame, so
                                                   // a fetch later in the same frame can still find
                                                   // this manager.
                                                   UnityEngine.Object.Destroy(manager.gameObject);
                                                   observer.OnNext(Unit.Default);
                                                   observer.OnCompleted();
                                               }
                                               else
                                               {
                                                   // UniRx rethrows this error for subscribers that
                                                   // pass no OnError handler.
                                                   observer.OnError(new MissingDeleteException());
                                               }

                                               return Disposable.Create(() =>
                                                                            {
                                                                            });
                                           });
        }

        /// <summary>
        /// Looks on the manager's object and its children, where the binder creates modules;
        /// fails with MissingDeleteException when there is nothing to delete.
        /// </summary>
        public static IObservable<Unit> DeleteModule<TManager, TModuler>()
            where TManager : BaseManager
            where TModuler : Component, IModular
        {
            return Observable.Create<Unit>(observer =>
                                           {
                                               TManager manager = Binder.FetchOfManager<TManager>();
                                               if (manager != null)
                                               {
                                                   // Checks the manager's own object first, then its
                                                   // active children.
                                                   TModuler moduler = manager.GetComponentInChildren<TModuler>();
                                                   if (moduler != null)
                                                   {
                                                       // Destroys the module's own object, or only the module
                                                       // when it sits on the manager's object.
                                                       UnityEngine.Object.Destroy(moduler.gameObject == manager.gameObject ? (UnityEngine.Object) moduler : moduler.gameObject);
                                                       observer.OnNext(Unit.Default);
                                                       observer.OnCompleted();
                                                   }
                                                   else
                                                   {
                                                       // A manager without the module is reported with the
                                                       // same error as a missing manager.
                                                       observer.OnError(new MissingDeleteException());
                                                   }
                                               }
                                               else
                                               {
                                                   observer.OnError(new MissingDeleteException());
                                               }

                                               return Disposable.Create(() =>
                                                                            {
                                                                            });
                                           });
        }

        public static void ReportAnEvent<TManager, TIndependentModule>(this IReporter reporter,
                                                                       Action<TIndependentModule> action)
            where TManager : BaseManager
            where TIndependentModule : Component, IIndependentModule
        {
            // Creates the manager and module if they are missing, so reporting to an empty scene
            // builds them.
            TManager manager = Binder.AutomaticFetchOfManager<TManager>();
            if (manager == null) return;
            TIndependentModule module = Binder.AutomaticFetchOfModule<TIndependentModule>(manager);
            if (module == null) return;
            // The action runs on the module at once, so TestReporter's OnClick reaches the
            // module's subscribers within this call.
            action.Invoke(module);
        }

        /// <summary>
        /// Used by managers in Awake to parent themselves to the root chosen by their own type.
        /// </summary>
        public static GameObject GetRootObject(Type baseContainer)
        {
            return Binder.AutomaticFetchRootObject(baseContainer);
        }

        /// <summary>
        /// Raised through OnError by the delete methods when no manager or module is found.
        /// </summary>
        public class MissingDeleteException : Exception
        {
        }
    }
}
