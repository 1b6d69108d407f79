/*
 * Runs the prologue scenario and provides handlers the scenario calls by name, to ask for the
 * player's name and to free memory. OpenScene starts the "Prologue" label with the footer hidden.
 * OnPrologueEnd saves the chosen devil and player name and syncs user data with the server. It
 * then brings the header and footer back and switches to the home menu.
 */
using System;
using Live2D.Cubism.Core;
using JALRERA.Manager;
using JALRERA.UI;
using UniRx;
using UnityEngine;
using Utage;

namespace JALRERA.Games.UI.Utages
{
    public class UtagePrologueTalk : UtageSceneBase
    {
        public UtagePrologueTalk()
        {
        }

        public void OpenScene()
        {
            OpenSceneName("Prologue");
            UIManager.Footer.gameObject.SetActive(false);
        }

        private void OnPrologueEnd()
        {
            var devilName = Engine.Param.GetParameterString("DevilName");

            var devilRow = Characters.Master().Find(row => row.Spell == devilName);

            // The devil is found by matching the DevilName parameter against each master row's
            // Spell, and that row's ID becomes the saved character.
            Database.Instance.SaveData.BaseData.CharacterId = devilRow.ID;
            Database.Instance.SaveData.BaseData.Name = Engine.Param.GetParameterString("PlayerName");

            // Concat starts the character data reload only after the user data save completes, and
            // the UI is restored once both are done.
            ApiManager.AuthAsObservable.SelectMany(api => api.User.SaveUserDataAsObservable(null))
                .Concat(Database.Instance.SaveData.UserCharaData.ReloadAsObservable())
                .DoOnCompleted(() =>
                {
                    UIManager.Header.gameObject.SetActive(true);
                    UIManager.Footer.gameObject.SetActive(true);

                    // Waits 0.25 seconds after the header and footer are shown before switching
                    // the menu to Home.
                    Observable.Timer(TimeSpan.FromSeconds(0.25f))
                        .DoOnCompleted(() =>
                        {
                            UIManager.MenuIndexProperty.SetValueAndForceNotify(UIManager.Menu.Home);
                        })
                        .Subscribe();
                })
                .Subscribe();
        }

        public void InputName(AdvCommandSendMessageByName command)
        {
            // IsWait holds the scenario on this command until a non-empty name is stored.
            command.IsWait = true;

            Dialog.OpenAsObservable(DialogStyle.InputField, string.Empty)
                .Subscribe(dialog =>
                {
                    dialog.TitleText = LanguageManagerBase.Instance.LocalizeText("WhatIsYourName");
                    dialog.DetailText = LanguageManagerBase.Instance.LocalizeText("CanChangeYourName");
                    dialog.IsNoButtonActive = false;
                    dialog.OnComplete = delegate (object text)
                    {
                        // An empty name reopens the dialog through a recursive call and leaves
                        // IsWait true. A non-empty name is stored as PlayerName and releases the
                        // scenario.
                        if (string.IsNullOrEmpty((string)text)) InputName(command);
                        else
                        {
                            Engine.Param.SetParameter("PlayerName", text);
                            command.IsWait = false;
                        }
                    };
                });
        }

        public void ResourceRelease(AdvCommandSendMessageByName command)
        {
            // After the unload finishes, this runs a full collection, waits for finalizers and
            // collects again, so objects freed by finalizers are reclaimed too. IsWait is not set,
            // so the scenario does not wait for this.
            Resources.UnloadUnusedAssets()
                .AsObservable()
                .LastOrDefault()
                .DoOnCompleted(() =>
                {
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();
                })
                .Subscribe();
        }
    }
}
