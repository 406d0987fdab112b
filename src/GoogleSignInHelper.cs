using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using UnityEngine;

using Google;

public class GoogleSignInHelper : GenericSingleton<GoogleSignInHelper>, WaitForTaskCompletionReference
{
    private Task previousTask = null;
    private bool operationInProgress = false;
    private CancellationTokenSource cancellationTokenSource = null;

    private GoogleSignIn googleInstance
    {
        get { return GoogleSignIn.DefaultInstance; }
    }

    #region Should my google api client id be exposed publicly?
    // - Can the Google API Client ID be exposed to the public?
    // You shouldn't publish your OAuth client ID, nor the client 
    // secret. They can both be obtained from the download of the 
    // JSON file client download. 
    // http://stackoverflow.com/questions/35274432/can-the-google-api-client-id-be-exposed-to-the-public

    // - Where to store the Google API client_secret.json
    // https://developers.google.com/api-client-library/dotnet/guide/aaa_client_secrets
    #endregion
    private string webClientId = "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com";

    public IEnumerator SignIn (Action<bool, string> resultCallback)
    {
        GoogleSignIn.Configuration = new GoogleSignInConfiguration
        {
            WebClientId = webClientId,
            UseGameSignIn = false,
            RequestIdToken = true
        };

        // NOTE
        // -. 클라이언트 ID를 '웹 클라이언트 id'라고 작성해 주고 있다.
        // -. We need to request the idToken, in order to exchange it for a Firebase auth credential, by ***setting `RequestIdToken` to `true`***
        // https://firebase.google.com/docs/auth/unity/google-signin?authuser=0

        Task<GoogleSignInUser> signIn = googleInstance.SignIn ();

        yield return new WaitForTaskCompletion <GoogleSignInHelper>(this, signIn);

        if (signIn.IsFaulted)
        {
            using (IEnumerator<Exception> enumerator =
                    signIn.Exception.InnerExceptions.GetEnumerator ())
            {
                if (enumerator.MoveNext ())
                {
                    GoogleSignIn.SignInException error =
                            (GoogleSignIn.SignInException)enumerator.Current;
                    Debug.LogError ("SignIn got error: " + error.Status + " " + error.Message);
                }
                else
                {
                    Debug.LogError ("SignIn got unexpected exception?!? " + signIn.Exception);
                }
            }

            if (resultCallback != null)
                resultCallback(false, null);
        }
        else if (signIn.IsCanceled)
        {
            Debug.LogError ("SignIn got canceled");

            if (resultCallback != null)
                resultCallback(false, null);
        }
        else
        {
            GoogleSignInUser user = signIn.Result;

            if (resultCallback != null)
                resultCallback(true, user.IdToken);
        }
    }

    public void SignOut ()
    {
        googleInstance.SignOut ();
    }

    Task WaitForTaskCompletionReference.previousTask
    {
        set { previousTask = value; }
    }

    bool WaitForTaskCompletionReference.operationInProgress
    {
        set { operationInProgress = value; }
    }

    CancellationTokenSource WaitForTaskCompletionReference.cancellationTokenSource
    {
        set { cancellationTokenSource = value; }
    }

    void WaitForTaskCompletionReference.cancelOperation()
    {
        if (operationInProgress && cancellationTokenSource != null)
        {
            Debug.Log("*** Cancelling operation *** ..." + previousTask);
            cancellationTokenSource.Cancel();
            cancellationTokenSource = null;
        }
    }

}
