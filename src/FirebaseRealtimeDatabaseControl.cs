/*
 * Checks whether a newer build is required by reading a version number from this platform's
 * realtime database path and comparing it with the serialized currentUpdate. GameManager is found
 * in Awake, so GetUpdateVersion must be called after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Database;
using UnityEngine;

public class FirebaseRealtimeDatabaseControl : MonoBehaviour
{
    private string versionId = "Android";

    [SerializeField]
    private int currentUpdate;

    private GameManager gameManager;
    private WaitForSeconds wait1s;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    public void GetUpdateVersion()
    {
        if (!gameManager.IsInternetAvaliable())
        {
            return;
        }
        
        StartCoroutine(GetVersion());
    }

    private IEnumerator GetVersion()
    {
        int version = 0;

        DatabaseReference reference = FirebaseDatabase.DefaultInstance.GetReference("UpdateVersion/" + versionId);
        var task = reference.GetValueAsync();
        // Waits on the task frame by frame instead of blocking.
        yield return new WaitUntil(() => task.IsCompleted);

        if (task.IsFaulted)
        {
            print("Get update version IsFaulted");
        }
        else if (task.IsCompleted)
        {
            Firebase.Database.DataSnapshot snapshot = task.Result;
            // Convert.ToInt32 turns a missing value (null) into 0.
            version = Convert.ToInt32(snapshot.Value);
            print("Update version " + version);
        }

        // A faulted read leaves version at 0, so no prompt appears. A stored 5 against a
        // currentUpdate of 4 calls NeedNewVersion.
        if (currentUpdate < version)
        {
            gameManager.NeedNewVersion();
        }
    }
}
