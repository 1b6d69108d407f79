/*
 * A character message box that types a message out one character at a time and reports when the
 * reader is done. ShowAsObservable fills in the name and post and replaces the <name> placeholder
 * with the saved player name. It returns a cold observable that starts typing only when
 * subscribed; the arrow button skips straight to the full text. Once the text is complete, the
 * window waits one second, or half a second after a skip, then hides the arrow, emits once and
 * completes. Starting a new message disposes the previous typing subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using PrimeFramework.Semantic;
using JALRERA.UI;
using JALRERA.Manager;
using Database = JALRERA.Manager.Database;
using JALRERA.Utility;

namespace JALRERA.Games {
    public class MessageWindow : ContentChildren<MessageWindow>
    {
        [Header("Character")]

        [SerializeField]
        GameObject _frameCharacter = default;

        [SerializeField]
        Text _txtPost = default;
        public string CharacterPost
        {
            get => _txtPost.text;
            set => _txtPost.text = value;
        }

        [SerializeField]
        Text _txtName = default;
        public string CharacterName
        {
            get => _txtName.text;
            set => _txtName.text = value;
        }
        
        [Header("Message")]

        [SerializeField]
        Text _txtMessage = default;
        public string MessageValue
        {
            get => _txtMessage.text;
            set => _txtMessage.text = value;
        }

        [SerializeField]
        Button _btnArrow = default;

        /// <summary>
        /// The typing subscription of the latest message. It is also returned as the Create
        /// disposable, so unsubscribing stops the typing.
        /// </summary>
        IDisposable _messageObserver;

        readonly SerialDisposable _arrowObserver = new SerialDisposable();

        /// <summary>
        /// Stays hidden at start while the tutorial is incomplete.
        /// </summary>
        private void Start()
        {
            if (TutorialManager.IsCompleted == false)
            {
                gameObject.SetActive(false);
            }
        }

        public void TextReset()
        {
            _txtPost.text = string.Empty;
            _txtName.text = string.Empty;
            _txtMessage.text = string.Empty;
        }

        /// <summary> タップ終了まで待機する </summary>
        public IObservable<Unit> ShowAsObservable(CharacterMessageRow characterMessageRow)
        {
            // 表示データが無ければ即終了
            if (characterMessageRow == null)
            {
                return Observable.ReturnUnit();
            }
            else
            {
                _txtPost.text = characterMessageRow.CharacterPost;
                return ShowAsObservable(characterMessageRow.CharacterName, characterMessageRow.Message);
            }
        }

        /// <summary> タップ終了まで待機する </summary>
        public IObservable<Unit> ShowAsObservable(string name, string message)
        {
            // Stops the previous message's typing before the text fields are overwritten.
            if (_messageObserver != null)
            {
                _messageObserver.Dispose();
                _messageObserver = null;
            }
            _txtName.text = name;
            _txtMessage.text = string.Empty;

            var messageTxt = message.Replace("<name>", Database.Instance.SaveData.BaseData.Name);

            var isSkip = false;

            _btnArrow.gameObject.SetActive(true);
            _btnArrow.enabled = true;
            // Each call replaces the earlier message's click subscription. Only the first click
            // per message plays the sound and sets skip.
            _arrowObserver.Disposable = _btnArrow.OnClickAsObservable().Where(_ => isSkip == false).Subscribe(_ =>
            {
                SoundManager.PlaySE("OK");
                isSkip = true;
            });

            return Observable
                .Create<Unit>((observer) =>
                {
                    // Scan turns each 50 ms tick into 1, 2, 3, and so on, and each index appends
                    // messageTxt[index - 1]. TakeWhile stops once the index reaches the length or
                    // a skip is set. For "abc", ticks 1 and 2 append a and b, tick 3 fails the
                    // check, and completion writes the full text, so the last character and any
                    // skipped ones arrive there. An empty message completes on the first tick.
                    _messageObserver = Observable
                        .Interval(TimeSpan.FromSeconds(0.05f))
                        .Select(_ => 1)
                        .Scan((index, a) => index + a)
                        .TakeWhile(index => index < messageTxt.Length && isSkip == false)
                        .DoOnCompleted(() =>
                        {
                            _txtMessage.text = messageTxt;
                            // Disabling the button blocks further skip clicks while the closing
                            // delay runs.
                            _btnArrow.enabled = false;
                            Observable.Timer(TimeSpan.FromSeconds(isSkip ? 0.5f : 1f)).Subscribe(time =>
                            {
                                _btnArrow.gameObject.SetActive(false);
                                observer.OnNext(Unit.Default);
                                observer.OnCompleted();
                            }).AddTo(this);
                        })
                        .Subscribe(index =>
                        {
                            _txtMessage.text += messageTxt[index - 1];
                        })
                        .AddTo(this);

                    return _messageObserver;
                });
        }
    }
}
