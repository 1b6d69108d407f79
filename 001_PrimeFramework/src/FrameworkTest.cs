/*
 * Test scene script that shows or hides a UI page according to a Conditional fed by the
 * TestModel's two flags. The handler on the conditional creates the page when it turns true and no
 * page exists, and force-quits and forgets the page when it turns false. Start sets Bool1 at once
 * and Bool2 three seconds later.
 */
using System;
using System.Collections.Generic;
using PrimeFramework.Common.Example;
using PrimeFramework.Semantic;
using PrimeFramework.Statement.Conditional;
using PrimeFramework.URP;
using PrimeFramework.Utilities;
using UniRx;
using UnityEngine;

namespace PrimeFramework
{
    public class FrameworkTest : MonoBehaviour
    {
        private const string DialogCanvasPath = "Ui/UiCanvas";

        [SerializeField] private Conditional      _showWindowConditional = new Conditional();
        private                  UiPage<Transform> _ui;

        private void Start()
        {
            // Subscribed before the flags are wired in and changed below.
            _showWindowConditional.AsObservable.Subscribe(show =>
                                                          {
                                                              if (show)
                                                              {
                                                                  if (_ui == null)
                                                                  {
                                                                      // _ui is set only when Create invokes the callback;
                                                                      // once it is set, the null test stops a second page
                                                                      // from being opened.
                                                                      Ui.Instance.Create<Transform>(DialogCanvasPath,
                                                                              transform, uiPage => { _ui = uiPage; });
                                                                  }
                                                              }
                                                              else
                                                              {
                                                                  if (_ui == null) return;
                                                                  // _ui is cleared, so a later true creates a new page.
                                                                  _ui.ForceQuit();
                                                                  _ui = null;
                                                              }
                                                          });

            // Passes the two reactive flags as boolean streams.
            _showWindowConditional.WhenEverythingIsTrue(new List<IObservable<bool>>
            {
                Database<TestDatabase>.Instance.TestModel.Bool1,
                Database<TestDatabase>.Instance.TestModel.Bool2
            });

            Database<TestDatabase>.Instance.TestModel.Bool1.Value = true;

            // The timer is tied to this component, so destroying it within three seconds cancels
            // the Bool2 change.
            Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe(_ =>
                                                                {
                                                                    Database<TestDatabase>.Instance.TestModel.Bool2.Value = true;
                                                                }).AddTo(this);
        }
    }
}
