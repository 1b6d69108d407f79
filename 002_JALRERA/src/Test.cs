/*
 * On Start, asynchronously reads the "MasterData" node from the Firebase Realtime Database and
 * logs either "faulted" or the node's raw JSON.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using Firebase.Database;
using UnityEngine.U2D;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using JALRERA.Manager;
using JALRERA.Utility;
using UniRx;
using Random = System.Random;

public class Test : MonoBehaviour
{
    private void Start()
    {
        var reference = FirebaseDatabase.DefaultInstance.RootReference;

        var dataReference = FirebaseDatabase.DefaultInstance.GetReference("MasterData");

        // The callback runs when the read task finishes; Start returns without waiting for it.
        dataReference.GetValueAsync().ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                Debug.Log("faulted");
            }
            else if (task.IsCompleted)
            {
                var snapshot = task.Result;
                Debug.Log("get:" + snapshot.GetRawJsonValue());
            }
        });
    }
}
