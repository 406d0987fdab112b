/*
 * Wraps Firebase Auth and Firebase Storage in a Unity singleton. Start checks dependencies and, if
 * they are available, sets up the auth and storage handles. After that, SignIn runs a
 * platform-specific credential flow, and the load and save coroutines read and write per-user
 * objects under the storage bucket. Each Firebase task is awaited through WaitForTaskCompletion,
 * which records the task on this helper via the WaitForTaskCompletionReference setters and
 * installs a fresh CancellationTokenSource when the task ends. The accessingPlayData flag lets
 * only one storage transfer run at a time; a load or save started while it is set reports failure
 * instead of waiting. Sign-in, load and save results come back through null-checked caller
 * callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Firebase;
using Firebase.Auth;
using Firebase.Storage;
using System.Threading.Tasks;
using System;

/// <summary>
/// Setter-only view that lets WaitForTaskCompletion update its owner's tracking state without
/// knowing the owner's concrete type; cancelOperation is the hook for cancelling the tracked task.
/// </summary>
public interface WaitForTaskCompletionReference {
    Task previousTask {set;}
    bool operationInProgress {set;}
    CancellationTokenSource cancellationTokenSource {set;}
    void cancelOperation();
}

/// <summary>
/// Unity yield instruction polled once per frame; a coroutine yielding it resumes as soon as the
/// task reaches any end state.
/// </summary>
class WaitForTaskCompletion<T> : CustomYieldInstruction where T : WaitForTaskCompletionReference {
    /// <summary>
    /// The owner is marked busy before the first poll, so cancelOperation can act on this task
    /// right away.
    /// </summary>
    public WaitForTaskCompletion(T instance, Task task) {
        instance.previousTask = task;
        instance.operationInProgress = true;
        this.instance = instance;
        this.task = task;
    }

    public override bool keepWaiting {
        get {
            // IsCompleted is also true for cancelled and faulted tasks, so this cleanup runs in
            // every end state.
            if (task.IsCompleted) {
                instance.operationInProgress = false;
                // A new source gives the next operation an uncancelled token, including after
                // cancelOperation has cancelled the old source and set it to null.
                instance.cancellationTokenSource = new CancellationTokenSource();

                if (task.IsFaulted) {
                    // The fault is only logged here; the awaiting coroutine still checks
                    // IsCanceled and IsFaulted itself and decides the outcome.
                    DisplayStorageException(task.Exception);
                }
                return false;
            }
            else {
                return true;
            }
        }
    }

    private void DisplayStorageException(Exception exception) {
        // GetBaseException unwraps the AggregateException to its innermost error, so a storage
        // error nested inside it is still logged with its codes.
        StorageException storageException = exception.GetBaseException() as StorageException;
        if (storageException != null) {
            Debug.Log(string.Format("Error Code: {0}", storageException.ErrorCode));
            Debug.Log(string.Format("HTTP Result Code: {0}", storageException.HttpResultCode));
            Debug.Log(string.Format("Recoverable: {0}", storageException.IsRecoverableException));
            Debug.Log(storageException.ToString());
        }
        else {
            Debug.Log(exception.ToString());
        }
    }

    private Task task;
    private T instance;
}

/// <summary>
/// Singleton that owns the Firebase handles and the shared busy and cancellation state; it
/// implements the interface explicitly so only the waiters see the setters.
/// </summary>
public class FirebaseHelper : GenericSingleton<FirebaseHelper>, WaitForTaskCompletionReference {
    FirebaseAuth authentication;
    FirebaseStorage storage;

    /// <summary>
    /// True while a storage transfer runs; load and save refuse to start while it is set, and each
    /// exit path after it is set clears it.
    /// </summary>
    bool accessingPlayData;
    Task previousTask;
    bool operationInProgress;
    CancellationTokenSource cancellationTokenSource;

    Firebase.DependencyStatus dependencyStatus;

    string storageBucketName;
    /// <summary>
    /// 1 * 1024 * 1024 = 1,048,576 bytes, the download size cap passed to GetBytesAsync.
    /// </summary>
    const long maximumAllowedSize = 1 * 1024 * 1024;

    /// <summary>
    /// Resets the shared state and starts the asynchronous dependency check; nothing
    /// Firebase-related is usable until it succeeds.
    /// </summary>
    private void Start() {
        accessingPlayData = false;
        previousTask = null;
        operationInProgress = false;
        cancellationTokenSource = new CancellationTokenSource();

        dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
        // Until this continuation calls initializeFirebase, storage stays null, so
        // getPlayDataReference returns null and every load and save fails at once.
        FirebaseApp.CheckAndFixDependenciesAsync()
            .ContinueWith(task => {
                dependencyStatus = task.Result;
                if (dependencyStatus == Firebase.DependencyStatus.Available) {
                    initializeFirebase();
                }
                else {
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
    }
    /// <summary>
    /// Drops the auth handle after the base singleton teardown, so a later getPlayDataReference
    /// outside the editor returns null.
    /// </summary>
    public override void OnDestroy() {
        base.OnDestroy();
        authentication = null;
    }

    /// <summary>
    /// In the editor it reports success without signing in. Android exchanges a Play Games auth
    /// code and iPhone exchanges a Google ID token for a Firebase credential. On any other platform
    /// the coroutine ends without invoking the callback.
    /// </summary>
    public IEnumerator SignIn(Action<bool> resultCallback) {
        if (Application.isEditor) {
            if (resultCallback != null) {
                resultCallback.Invoke(true);
            }
        }
        else if (Application.platform == RuntimePlatform.Android) {
            bool signInSuccess = false;
            string authCode = string.Empty;

            // The flag turns the callback-based Play Games sign-in into something the coroutine
            // can wait on; WaitWhile polls it each frame.
            bool inProgress = true;
            PlayGameServicesHelper.instance.SignIn((bool success, string code) => {
                signInSuccess = success;
                authCode = code;
                inProgress = false;
            });
            yield return new WaitWhile(() => inProgress == true);
            if (!signInSuccess) {
                if (resultCallback != null) {
                    resultCallback.Invoke(false);
                }
                yield break;
            }
            // signInSuccess is overwritten with the Firebase result, so the callback reports the
            // outcome of the whole chain.
            yield return StartCoroutine(SignInWithGooglePlayGameServicesInCoroutine(authCode, (bool success_) => {
                signInSuccess = success_;
            }));
            if (resultCallback != null) {
                resultCallback.Invoke(signInSuccess);
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            bool signInSuccess = false;
            string token = string.Empty;

            // GoogleSignInHelper.SignIn is itself a coroutine, so yielding StartCoroutine waits
            // until its callback has filled signInSuccess and token.
            yield return StartCoroutine(GoogleSignInHelper.instance.SignIn((bool success, string code) => {
                signInSuccess = success;
                token = code;
            }));
            if (!signInSuccess) {
                if (resultCallback != null) {
                    resultCallback.Invoke(false);
                }
                yield break;
            }
            // Only the ID token is passed; the access token argument is null.
            yield return StartCoroutine(SignInWithGoogleInCoroutine(token, null, (bool success_) => {
                signInSuccess = success_;
            }));
            if (resultCallback != null) {
                resultCallback.Invoke(signInSuccess);
            }
        }
    }
    /// <summary>
    /// In the editor no sign-in took place, so nothing is signed out; the method always yields one
    /// frame.
    /// </summary>
    public IEnumerator SignOut() {
        if (Application.isEditor) {
        }
        else {
            if (authentication != null) {
                authentication.SignOut();
            }
        }
        yield return null;
    }

    /// <summary>
    /// Thin wrapper that runs the inner coroutine on this MonoBehaviour so callers can yield it
    /// directly.
    /// </summary>
    public IEnumerator loadPlayData(string name, Action<bool, string> loadData) {
        yield return StartCoroutine(loadPlayDataInCoroutine(name, loadData));
    }
    public IEnumerator savePlayData(string name, CloudPlayerPrefs.PlayDataTopic topic, string playData, Dictionary<string, string> metadata, Action<bool> saveCallback) {
        yield return StartCoroutine(savePlayDataInCoroutine(name, topic, playData, metadata, saveCallback));
    }
    /// <summary>
    /// The inner coroutine's result is captured in a local and passed on after it finishes; a null
    /// callback is skipped.
    /// </summary>
    public IEnumerator saveUserData(Action<bool> saveCallback) {
        bool saveSuccess = false;
        yield return StartCoroutine(saveUserDataInCoroutine((bool success) => {
            saveSuccess = success;
        }));
        if (saveCallback != null) {
            saveCallback.Invoke(saveSuccess);
        }
    }

    /// <summary>
    /// Runs only after the dependency check reports Available.
    /// </summary>
    void initializeFirebase() {
        Debug.Log("Setting up Firebase Auth");
        authentication = FirebaseAuth.DefaultInstance;

        string storageBucket = FirebaseApp.DefaultInstance.Options.StorageBucket;
        storage = FirebaseStorage.DefaultInstance;
        if (!string.IsNullOrEmpty(storageBucket)) {
            storageBucketName = string.Format("gs://{0}/", storageBucket);
        }
        storage.LogLevel = LogLevel.Info;
    }
    /// <summary>
    /// Signs in with a Google credential; cancellation and failure report false, success reports
    /// true after logging the display name.
    /// </summary>
    IEnumerator SignInWithGoogleInCoroutine(string googleIdToken, string googleAccessToken, Action<bool> resultCallback) {
        Credential credential = GoogleAuthProvider.GetCredential(googleIdToken, googleAccessToken);

        Task<FirebaseUser> task = authentication.SignInWithCredentialAsync(credential);
        yield return new WaitForTaskCompletion<FirebaseHelper>(this, task);

        // Cancellation is checked before the fault and before Result, because reading Result on a
        // cancelled or faulted task throws.
        if (task.IsCanceled) {
            Debug.LogError("SignInWithCredentialAsync was canceled.");
            if (resultCallback != null) {
                resultCallback.Invoke(false);
            }
            yield break;
        }
        if (task.IsFaulted) {
            Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);
            if (resultCallback != null) {
                resultCallback.Invoke(false);
            }
            yield break;
        }

        FirebaseUser newUser = task.Result;
        Debug.LogFormat("User signed in successfully: {0}", newUser.DisplayName);

        if (resultCallback != null) {
            resultCallback.Invoke(true);
        }
    }
    /// <summary>
    /// Same flow as SignInWithGoogleInCoroutine, but the credential comes from a Play Games auth
    /// code.
    /// </summary>
    IEnumerator SignInWithGooglePlayGameServicesInCoroutine(string playGameServicesAuthCode, Action<bool> resultCallback) {
        Credential credential = PlayGamesAuthProvider.GetCredential(playGameServicesAuthCode);

        Task<FirebaseUser> task = authentication.SignInWithCredentialAsync(credential);
        yield return new WaitForTaskCompletion<FirebaseHelper>(this, task);

        if (task.IsCanceled) {
            Debug.LogError("SignInWithCredentialAsync was canceled.");
            if (resultCallback != null) {
                resultCallback.Invoke(false);
            }
            yield break;
        }
        if (task.IsFaulted) {
            Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);
            if (resultCallback != null) {
                resultCallback.Invoke(false);
            }
            yield break;
        }

        FirebaseUser newUser = task.Result;
        Debug.LogFormat("User signed in successfully: {0}", newUser.DisplayName);

        if (resultCallback != null) {
            resultCallback.Invoke(true);
        }
    }
    /// <summary>
    /// Resolves the object path, downloads at most maximumAllowedSize bytes and decodes them as
    /// UTF-8. If the object does not exist, it seeds the cloud instead. It uploads the profile,
    /// uploads the local PlayerPrefs value for name (or "{}") as an AutoSave, deletes the local key
    /// and reports that value as the loaded data.
    /// </summary>
    IEnumerator loadPlayDataInCoroutine(string name, Action<bool, string> loadData) {
        if (accessingPlayData) {
            if (loadData != null) {
                loadData.Invoke(false, string.Empty);
            }
            yield break;
        }

        // The flag is set before the first yield, so a second load or save started in the same
        // frames fails instead of overlapping.
        accessingPlayData = true;
        bool loadSuccess = false;
        string recentFilePath = string.Empty;
        // The path lookup reports name unchanged, so the object read is the one savePlayData wrote
        // under that name.
        yield return StartCoroutine(getRecentlyPlayDataFilePathFromDatabase(name, (bool success, string filePath) => {
            loadSuccess = success;
            recentFilePath = filePath;
        }));
        
        // The reference is null if storage is not initialised or, outside the editor, no user is
        // signed in.
        StorageReference reference = getPlayDataReference(recentFilePath);
        if (!loadSuccess || reference == null) {
            accessingPlayData = false;
            if (loadData != null) {
                loadData.Invoke(false, string.Empty);
            }
            yield break;
        }

        Debug.Log("Processing downloading... " + name);

        // Uses the shared token, so cancelOperation can abort the download.
        Task<byte[]> task = reference.GetBytesAsync(maximumAllowedSize, new StorageProgress<DownloadState>((DownloadState state) => {
            Debug.Log(string.Format("Progress: {0} of {1} bytes transferred.", state.BytesTransferred, state.TotalByteCount));
        }), cancellationTokenSource.Token);
        yield return new WaitForTaskCompletion<FirebaseHelper>(this, task);

        if (task.IsCanceled) {
            Debug.LogError("GetBytesAsync was canceled.");
            accessingPlayData = false;
            if (loadData != null) {
                loadData.Invoke(false, string.Empty);
            }
            yield break;
        }
        if (task.IsFaulted) {
            Debug.LogWarning("GetBytesAsync encountered an error: ");

            // Only a StorageException with ErrorObjectNotFound triggers seeding; every other inner
            // exception is logged and falls through to the failure report below.
            AggregateException exceptions = task.Exception;
            if (exceptions == null) {
                Debug.LogWarning("Unknown Exception: " + task.Exception);
            }
            else {
                foreach (var exception in exceptions.InnerExceptions) {
                    StorageException storageException = exception as StorageException;
                    if (storageException == null) {
                        Debug.LogWarning("Other Exception: " + exception);
                        continue;
                    }
                    Debug.LogWarning("Storage Exception(" + storageException.ErrorCode + "): " + storageException);

                    if (storageException.ErrorCode == StorageException.ErrorObjectNotFound) {
                        // The flag must be cleared first, because saveUserData and savePlayData
                        // both fail at once while it is set.
                        accessingPlayData = false;
                        
                        bool saveSuccess = false;
                        yield return StartCoroutine(saveUserData((bool success) => {
                            saveSuccess = success;
                        }));
                        if (!saveSuccess) {
                            if (loadData != null) {
                                loadData.Invoke(false, string.Empty);
                            }
                            yield break;
                        }
                        
                        // An empty dictionary serialises to "{}", which is uploaded when no local
                        // copy exists.
                        string jsonEmptyString = JsonConvert.SerializeObject(new Dictionary<string, object>(), Formatting.Indented);
                        string localPlayData = PlayerPrefs.HasKey(name) ? PlayerPrefs.GetString(name) : jsonEmptyString;
                        // Yielding the enumerator directly makes Unity run it as a nested
                        // coroutine and wait for it to finish.
                        yield return savePlayData(name, CloudPlayerPrefs.PlayDataTopic.AutoSave, localPlayData, null, (bool success) => {
                            saveSuccess = success;
                        });
                        if (!saveSuccess) {
                            if (loadData != null) {
                                loadData.Invoke(false, string.Empty);
                            }
                            yield break;
                        }
                                    
                        // The local copy is removed only after both uploads succeeded; a failed
                        // upload leaves it for the next attempt.
                        PlayerPrefs.DeleteKey(name);
                        if (loadData != null) {
                            loadData.Invoke(true, localPlayData);
                        }

                        yield break;
                    }
                }
            }

            // Reached for faults other than a missing object, including an AggregateException with
            // no StorageException inside.
            accessingPlayData = false;
            if (loadData != null) {
                loadData.Invoke(false, string.Empty);
            }
            yield break;
        }

        // Decoded as UTF-8, matching how savePlayDataInCoroutine encodes the upload.
        string playDataString = Encoding.UTF8.GetString(task.Result);

        Debug.Log("Finished downloading... ");
        accessingPlayData = false;
        if (loadData != null) {
            loadData.Invoke(true, playDataString);
        }
    }
    /// <summary>
    /// AutoSave overwrites a single object named name. InApp and GoldUse write a new object on each
    /// call, named "&lt;server time&gt;_&lt;topic&gt;_&lt;name&gt;", so they build up a history.
    /// For example, topic InApp and name "save" give "&lt;time&gt;_InApp_save".
    /// </summary>
    IEnumerator savePlayDataInCoroutine(string name, CloudPlayerPrefs.PlayDataTopic topic, string playData, Dictionary<string, string> metadata, Action<bool> saveCallback) {
        string filePath = string.Empty;
        switch (topic) {
        case CloudPlayerPrefs.PlayDataTopic.AutoSave:
            filePath = name;
            break;
        case CloudPlayerPrefs.PlayDataTopic.InApp:
        case CloudPlayerPrefs.PlayDataTopic.GoldUse:
            filePath = GlobalTimeServerManager.instance.GetRealTime.ToString("yyyy-MM-dd HH:mm:ss.FFF \\KST") + "_" + topic + "_" + name;
            break;
        }
        // A missing reference and a busy flag both report failure before anything is uploaded or
        // flagged.
        StorageReference reference = getPlayDataReference(filePath);
        if (accessingPlayData || reference == null) {
            if (saveCallback != null) {
                saveCallback.Invoke(false);
            }
            yield break;
        }
        // Caller metadata is copied and a fixed owner entry is added; if the caller's dictionary
        // already has an "owner" key, the initializer's Add throws ArgumentException.
        MetadataChange metadataChange = new MetadataChange {
            CustomMetadata = new Dictionary<string, string>(metadata == null ? new Dictionary<string, string>() : metadata) {
                { "owner", "ralrinex" }
            }
        };

        accessingPlayData = true;
        Debug.Log("Processing uploading... " + name);

        byte[] playDataBuffer = Encoding.UTF8.GetBytes(playData);
        Task<StorageMetadata> task = reference.PutBytesAsync(playDataBuffer, metadataChange, new StorageProgress<UploadState>(delegate (UploadState state) {
            Debug.Log(string.Format("Progress: {0} of {1} bytes transferred.", state.BytesTransferred, state.TotalByteCount));
        }), cancellationTokenSource.Token);
        // PutBytesAsync uses the shared token, so cancelOperation can abort the upload.
        yield return new WaitForTaskCompletion<FirebaseHelper>(this, task);

        if (task.IsCanceled) {
            Debug.LogError("PutBytesAsync was canceled.");
            accessingPlayData = false;
            if (saveCallback != null) {
                saveCallback.Invoke(false);
            }
            yield break;
        }
        if (task.IsFaulted) {
            Debug.LogError("PutBytesAsync encountered an error: " + task.Exception);
            accessingPlayData = false;
            if (saveCallback != null) {
                saveCallback.Invoke(false);
            }
            yield break;
        }

        StorageMetadata resultMetadata = task.Result;
        Debug.Log("Finished uploading... " + resultMetadata.Name);

        // The callback below reports the result of the path-record step, which runs after the
        // upload succeeded.
        accessingPlayData = false;

        // set recently play data file path
        bool setSuccess = false;
        // The record step reports true unconditionally, so a finished upload reports success.
        yield return StartCoroutine(setRecentlyPlayDataFilePathToDatabase(resultMetadata.Name, (bool success) => {
            setSuccess = success;
        }));

        if (saveCallback != null) {
            saveCallback.Invoke(setSuccess);
        }
    }
    /// <summary>
    /// Writes the "profile" object. Its body is the Firebase user id, or in the editor the machine
    /// name with '/' replaced by '_'. Its custom metadata carries name, email, phone and provider.
    /// </summary>
    IEnumerator saveUserDataInCoroutine(Action<bool> saveCallback) {
        StorageReference reference = getPlayDataReference("profile");
        if (accessingPlayData || reference == null) {
            if (saveCallback != null) {
                saveCallback.Invoke(false);
            }
            yield break;
        }

        string userData = string.Empty;
        var customMetadata = new Dictionary<string, string>();
        if (Application.isEditor) {
            userData = System.Environment.MachineName.Replace('/', '_');
            customMetadata.Add("Name", "Fake Name");
            customMetadata.Add("Email", "Fake Email");
            customMetadata.Add("Phone", "Fake Phone");
            customMetadata.Add("Provider", "Fake Provider");
        }
        else {
            // Without a signed-in user it fails before the busy flag is set, so there is nothing
            // to release.
            if (authentication == null || authentication.CurrentUser == null) {
                if (saveCallback != null) {
                    saveCallback.Invoke(false);
                }
                yield break;
            }

            FirebaseUser user = authentication.CurrentUser;
            userData = user.UserId;
            customMetadata.Add("Name", user.DisplayName);
            customMetadata.Add("Email", user.Email);
            customMetadata.Add("Phone", user.PhoneNumber);
            customMetadata.Add("Provider", user.ProviderId);
        }
        // The custom keys are fixed and distinct from "owner", so adding the owner entry cannot
        // clash here.
        MetadataChange metadataChange = new MetadataChange {
            CustomMetadata = new Dictionary<string, string>(customMetadata) {
                { "owner", "ralrinex" }
            }
        };

        accessingPlayData = true;
        Debug.Log("Processing uploading... profile");

        byte[] userDataBuffer = Encoding.UTF8.GetBytes(userData);
        Task<StorageMetadata> task = reference.PutBytesAsync(userDataBuffer, metadataChange, new StorageProgress<UploadState>(delegate (UploadState state) {
            Debug.Log(string.Format("Progress: {0} of {1} bytes transferred.", state.BytesTransferred, state.TotalByteCount));
        }), cancellationTokenSource.Token);
        yield return new WaitForTaskCompletion<FirebaseHelper>(this, task);

        if (task.IsCanceled) {
            Debug.LogError("PutBytesAsync was canceled.");
            accessingPlayData = false;
            if (saveCallback != null) {
                saveCallback.Invoke(false);
            }
            yield break;
        }
        if (task.IsFaulted) {
            Debug.LogError("PutBytesAsync encountered an error: " + task.Exception);
            accessingPlayData = false;
            if (saveCallback != null) {
                saveCallback.Invoke(false);
            }
            yield break;
        }

        StorageMetadata metadata = task.Result;
        Debug.Log("Finished uploading... " + metadata.Name);

        accessingPlayData = false;

        if (saveCallback != null) {
            saveCallback.Invoke(true);
        }
    }

    StorageReference getPlayDataReference(string filePath) {
        if (storage == null) {
            return null;
        }
        StorageReference reference = storage.GetReferenceFromUrl(storageBucketName);
        if (Application.isEditor) {
            // Replacing '/' keeps the machine name a single path segment.
            reference = reference.Child("EditorPlayData").Child(System.Environment.MachineName.Replace('/', '_'));
        }
        else {
            if (authentication == null || authentication.CurrentUser == null) {
                return null;
            }
            reference = reference.Child("PlayData").Child(authentication.CurrentUser.UserId);            
        }
        return reference.Child(filePath);
    }
    /// <summary>
    /// Reports success with name itself as the path, so loads read the object AutoSave writes under
    /// that name.
    /// </summary>
    IEnumerator getRecentlyPlayDataFilePathFromDatabase(string name, Action<bool, string> getCallback) {
        if (getCallback != null) {
            getCallback.Invoke(true, name);
        }
        yield return null;
    }
    /// <summary>
    /// Reports success without storing the path anywhere.
    /// </summary>
    IEnumerator setRecentlyPlayDataFilePathToDatabase(string filePath, Action<bool> setCallback) {
        if (setCallback != null) {
            setCallback.Invoke(true);
        }
        yield return null;
    }

    /// <summary>
    /// Explicit interface setters that let WaitForTaskCompletion write these private fields while
    /// they stay hidden from other callers.
    /// </summary>
    Task WaitForTaskCompletionReference.previousTask {
        set {
            previousTask = value;
        }
    }
    bool WaitForTaskCompletionReference.operationInProgress {
        set {
            operationInProgress = value;
        }
    }
    CancellationTokenSource WaitForTaskCompletionReference.cancellationTokenSource {
        set {
            cancellationTokenSource = value;
        }
    }
    /// <summary>
    /// Cancels only while an operation is in flight and the source has not already been used;
    /// setting it to null prevents a second Cancel until WaitForTaskCompletion installs a new
    /// source.
    /// </summary>
    void WaitForTaskCompletionReference.cancelOperation() {
        if (operationInProgress && cancellationTokenSource != null) {
            Debug.Log("*** Cancelling operation *** ... " + previousTask);
            cancellationTokenSource.Cancel();
            cancellationTokenSource = null;
        }
    }
}
