/*
 * Keeps the player's save in cloud storage under an account derived from this install's id. Start
 * creates or reads the id and password, Init builds the sign-in mail, and SignIn logs in, falling
 * back to CreateUser when sign-in faults. An account that is not yet allowed to upload first
 * downloads its save, which leads GameManager to offer a restore. An allowed or newly created
 * account uploads the current save instead. RestoreFromCloud then writes the downloaded bytes into
 * the player data, so it needs a finished download first.
 */
using System.Collections;
using System.Collections.Generic;
using Firebase.Auth;
using Firebase.Storage;
using UnityEngine;
using System.IO;
using System;
using System.Runtime.Serialization.Formatters.Binary;

public class FirebaseStorageControl : MonoBehaviour
{
    private string firebaseStorageLocation = "gs://app-storage.example/";
    
    private string localUserId;
    private string userMail;
    private string userPassword;
    /// <summary>
    /// Set only after sign-in or account creation succeeds. While it is false, uploads and
    /// downloads exit at once.
    /// </summary>
    private bool signed;
    /// <summary>
    /// Holds the last downloaded save until RestoreFromCloud reads it.
    /// </summary>
    private byte[] cloudSaveData;

    private FirebaseStorage storage;
    private FirebaseUser user;
    private StorageReference storageRef;
    private FirebaseAuth auth;

    private WaitForSeconds wait1s;
    private GameManager gameManager;
    private GuiManager guiManager;
    private FirebaseRealtimeDatabaseControl firebaseRealtimeDatabaseControl;

    private void Awake()
    {
        wait1s = new WaitForSeconds(1f);
        gameManager = FindObjectOfType<GameManager>();
        guiManager = FindObjectOfType<GuiManager>();
        firebaseRealtimeDatabaseControl = FindObjectOfType<FirebaseRealtimeDatabaseControl>();

        storage = FirebaseStorage.GetInstance(firebaseStorageLocation);
        storageRef = storage.GetReferenceFromUrl(firebaseStorageLocation);
        auth = FirebaseAuth.DefaultInstance;
    }

    private void Start()
    {
        // The cloud account is this install's own id, made once and kept in PlayerPrefs with a
        // random password of its own, so the id that the mail shows does not open the account.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("deviceId")))
        {
            PlayerPrefs.SetString("deviceId", Guid.NewGuid().ToString("N"));
            PlayerPrefs.SetString("cloudPassword", Guid.NewGuid().ToString("N"));
            PlayerPrefs.Save();
        }
        Init(PlayerPrefs.GetString("deviceId"));
    }

    public void Init(string id)
    {
        localUserId = id;
        // The mail uses the digits-only form of the id produced by GetValidId.
        userMail = string.Format("{0}@players.example", GetValidId(localUserId));
        // An install made before the password was kept still signs in with its id.
        userPassword = PlayerPrefs.GetString("cloudPassword", localUserId);
        
       StartCoroutine(SignIn());
    }

    public void SaveInCloud()
    {
        // Uploads only when the device is online and the player data allows uploading.
        if (!gameManager.IsInternetAvaliable() ||!gameManager.playerDataU3.allowUpload)
        {
            return;
        }
        
        StartCoroutine(UploadToFirebaseStorage());
    }

    public void DownloadFromCloud()
    {
        StartCoroutine(DownloadFromFirebaseStorage());
    }

    public void RestoreFromCloud()
    {
        SetSavedData();
    }

    private void DownloadFromCloudComplete()
    {
        gameManager.NeedCloudRestorePopUp();
    }

    private void SignInComplete()
    {
        // Every successful sign-in also starts the version check.
        firebaseRealtimeDatabaseControl.GetUpdateVersion();
        
        // Until uploads are allowed, the cloud copy is downloaded instead of uploaded, which leads
        // to the restore prompt.
        if (!gameManager.playerDataU3.allowUpload)
        {
            DownloadFromCloud();
        }
        else
        {
            SaveInCloud();
        }

    }

    private void CreateUserComplete()
    {
        // A freshly created account turns uploading on and saves straight away.
        gameManager.playerDataU3.allowUpload = true;
        firebaseRealtimeDatabaseControl.GetUpdateVersion();
        SaveInCloud();
    }

    private IEnumerator SignIn()
    {
        if (!gameManager.IsInternetAvaliable())
        {
            yield break;
        }
        
        var task = auth.SignInWithEmailAndPasswordAsync(userMail, userPassword);
        
        yield return new WaitUntil(() => task.IsCompleted);
        
        if (task.IsCanceled) {
            Debug.LogError("SignIn was canceled.");
            yield break;
        }
        // Any fault, whether from a missing account or another error, leads to an attempt to
        // create the account. A cancel stops without trying.
        if (task.IsFaulted) {
            Debug.LogError("SignIn encountered an error: " + task.Exception);
            StartCoroutine(CreateUser());
            yield break;
        }

        user = task.Result;
        signed = true;
        Debug.LogFormat("User signed in successfully: {0} ({1})", user.DisplayName, user.UserId);
        SignInComplete();
    }

    private IEnumerator CreateUser()
    {
        var task = auth.CreateUserWithEmailAndPasswordAsync(userMail, userPassword);
        
        yield return new WaitUntil(() => task.IsCompleted);
        
        if (task.IsCanceled) {
            Debug.LogError("CreateUser was canceled.");
            yield break;
        }
        // If creation also fails, signed stays false and later uploads and downloads do nothing.
        if (task.IsFaulted) {
            Debug.LogError("CreateUser encountered an error: " + task.Exception);
            yield break;
        }
        
        // Firebase user has been created.
        user = task.Result;
        signed = true;
        Debug.LogFormat("Create User successfully: {0} ({1})", user.DisplayName, user.UserId);
        CreateUserComplete();
    }
    
    private IEnumerator UploadToFirebaseStorage()
    {
        if (!signed)
        {
            yield break;
        }
        
        // A serialization failure skips the upload without telling the GUI.
        if (!GetSavedData(out byte[] saves))
        {
            yield break;
        }
        
       // The path nests this install's id under the account's user id, and the download reads the
       // same path.
       string savePath = string.Format("{0}users/{1}/{2}", firebaseStorageLocation, user.UserId, localUserId);
       StorageReference reference = FirebaseStorage.DefaultInstance.GetReferenceFromUrl(savePath);
        var task = reference.PutBytesAsync(saves);

        yield return new WaitUntil(() => task.IsCompleted);
        
        if (task.IsFaulted)
        {
            Debug.Log(task.Exception.ToString());
            guiManager.CloudCallback(CloudResult.Error);
        }
        else
        {
            Debug.Log("Finished uploading...");
            guiManager.CloudCallback(CloudResult.Saved);
        }
    }

    private IEnumerator DownloadFromFirebaseStorage()
    {
        if (!signed)
        {
            yield break;
        }
        
        string downloadPath = string.Format("{0}users/{1}/{2}", firebaseStorageLocation, user.UserId, localUserId);
        StorageReference reference = FirebaseStorage.DefaultInstance.GetReferenceFromUrl(downloadPath);
        
        // Downloads are capped at 1024 * 1024 = 1,048,576 bytes, and a larger file makes the task
        // fault.
        var task = reference.GetBytesAsync(1024 * 1024);
        
        yield return new WaitUntil(() => task.IsCompleted);

        // A fault, for instance when no save exists yet at the path, is reported as Unavailable.
        if (task.IsFaulted)
        {
            Debug.Log(task.Exception.ToString());
            guiManager.CloudCallback(CloudResult.Unavailable);
        }
        else
        {
            // The bytes are stored before the restore prompt, so RestoreFromCloud has data to
            // read.
            cloudSaveData = task.Result;
            DownloadFromCloudComplete();
            Debug.Log("Finished downloading...");
            guiManager.CloudCallback(CloudResult.Downloaded);
        }
    }

    private bool GetSavedData(out byte[] saves)
    {
        saves = new byte[0];
        bool successful = false;

        MemoryStream stream = new MemoryStream();
        BinaryFormatter formatter = new BinaryFormatter();

        try
        {
            // Packs playerData and playerDataU4 into one CloudSave. Any exception leaves saves
            // empty and makes the method return false.
            formatter.Serialize(stream, new CloudSave(gameManager.playerData, gameManager.playerDataU4));
            
            saves = stream.ToArray();
            
            successful = true;
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to serialize CloudSaveBinary. Reason: " + e.Message);
        }

        return successful;
    }

    private void SetSavedData()
    {
        PlayerData playerData = gameManager.playerData;
        PlayerDataU4 playerDataU4 = gameManager.playerDataU4;

        CloudSave data = new CloudSave();
        
        try
        {
            // The bytes come from the cloud, so only the save's own types are read back.
            BinaryFormatter formatter = new BinaryFormatter { Binder = new CloudSaveBinder() };

            // A null cloudSaveData, as before any download, throws here and ends in the catch,
            // leaving the player data untouched.
            using (var stream = new MemoryStream(cloudSaveData))
            {
                data = (CloudSave) formatter.Deserialize(stream);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to deserialize CloudSaveBinary. Reason: " + e.Message);
            return;
        }

        // Fields are copied only after deserialization succeeds, so a payload that fails to read
        // changes nothing.
        playerData.coins = data.coins;
        playerData.treesMaxHeight = data.treesMaxHeight;
        playerData.treesFlagHeight = data.treesFlagHeight;
        playerData.endlessTotalObjects = data.endlessTotalObjects;
        playerData.meditationMaxThrust = data.meditationMaxThrust;
        playerData.targetMaxCombo = data.targetMaxCombo;
        playerData.gachaOpenCount = data.gachaOpenCount;
        playerData.gachaWeaponsCount = data.gachaWeaponsCount;
        playerDataU4.dailyPrizeDay = data.dailyPrizeDay;
        
        // The weapon lists are cleared and rebuilt to the cloud lengths, dropping any local
        // entries.
        playerData.basicWeapons.Clear();
        for (int i = 0; i < data.basicWeapons.Length; i++)
        {
            playerData.basicWeapons.Add(data.basicWeapons[i]);
        }
        
        playerData.allWeapons.Clear();
        for (int i = 0; i < data.allWeapons.Length; i++)
        {
            playerData.allWeapons.Add(data.allWeapons[i]);
        }
        
        // Fixed-size lists copy only the overlap. For example, 12 cloud states copied into 10
        // local slots fill the first 10, and a longer local list keeps its own tail.
        int min = data.weaponStates.Length > playerData.weaponStates.Count ? playerData.weaponStates.Count : data.weaponStates.Length;
        for (int i = 0; i < min; i++)
        {
            playerData.weaponStates[i] = (ItemState)data.weaponStates[i];
        }
        
        min = data.weaponsAdsPrice.Length > playerData.weaponsAdsPrice.Count ? playerData.weaponsAdsPrice.Count : data.weaponsAdsPrice.Length;
        for (int i = 0; i < min; i++)
        {
            playerData.weaponsAdsPrice[i] = data.weaponsAdsPrice[i];
        }

        // Achievement states are rebuilt the same way, casting each stored value back to
        // AchivmentState.
        playerData.achivmentStates.Clear();
        for (int i = 0; i < data.achivmentStates.Length; i++)
        {
            playerData.achivmentStates.Add((AchivmentState) data.achivmentStates[i]);
        }

        // Shop and achievement data are reloaded from the updated player data before SetMoney is
        // called.
        gameManager.LoadShopData();
        gameManager.LoadAchievementsData();
        gameManager.SetMoney(1);
    }
    
    /// <summary>
    /// Replaces each character with its UTF-16 code written in decimal, so "a3" becomes "9751" and
    /// the result holds only digits. A 32-character hex id gives 64 to 96 digits.
    /// </summary>
    string GetValidId(string id)
    {
        char[] chars = id.ToCharArray();
        string newId = string.Empty;
 
        for (int i = 0; i < chars.Length; i++)
        {
            newId += Convert.ToInt16(chars[i]);
        }
        
        return newId;
    }
}
