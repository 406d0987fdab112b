// Stand-in for the Google Sign-In Unity plugin's public API (namespace Google): SignIn() creates the project's
// Google.Impl.NativeFuture over the managed "native" sign-in (GoogleSignInImpl) and polls it on SignInHelperObject.
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using Google.Impl;

namespace Google
{
    // Numbered as Google's CommonStatusCodes; the "native" status integer is cast to it.
    public enum GoogleSignInStatusCode
    {
        /// <summary>
        /// Only three of the plugin's status codes are declared, so this stub cannot report others
        /// that the plugin's enum has, such as Canceled or NetworkError.
        /// </summary>
        SuccessCache = -1,
        Success = 0,
        Error = 13
    }

    public class GoogleSignInConfiguration
    {
        public string WebClientId;
        public bool UseGameSignIn;
        public bool RequestIdToken;
    }

    public class GoogleSignInUser
    {
        public string AuthCode { get; internal set; }
        public string Email { get; internal set; }
        public string IdToken { get; internal set; }
        public string DisplayName { get; internal set; }
        public string GivenName { get; internal set; }
        public string FamilyName { get; internal set; }
        public Uri ImageUrl { get; internal set; }
        public string UserId { get; internal set; }
    }

    public class GoogleSignIn
    {
        static GoogleSignIn defaultInstance;

        public static GoogleSignInConfiguration Configuration { get; set; }

        public static GoogleSignIn DefaultInstance
        {
            get { return defaultInstance ?? (defaultInstance = new GoogleSignIn()); }
        }

        public Task<GoogleSignInUser> SignIn()
        {
            var completion = new TaskCompletionSource<GoogleSignInUser>();
            var future = new NativeFuture(GoogleSignInImpl.GoogleSignIn_SignIn(Configuration ?? new GoogleSignInConfiguration()));
            SignInHelperObject.Instance.StartCoroutine(Complete(future, completion));
            return completion.Task;
        }

        public void SignOut()
        {
            GoogleSignInImpl.GoogleSignIn_SignOut();
        }

        static IEnumerator Complete(NativeFuture future, TaskCompletionSource<GoogleSignInUser> completion)
        {
            while (future.Pending)
                yield return null;

            GoogleSignInStatusCode status = future.Status;
            if (status == GoogleSignInStatusCode.Success || status == GoogleSignInStatusCode.SuccessCache)
                completion.SetResult(future.Result);
            else
                completion.SetException(new SignInException(status, "Sign-in failed: " + status));
            future.Dispose();
        }

        public class SignInException : Exception
        {
            internal SignInException(GoogleSignInStatusCode status, string message) : base(message) { Status = status; }
            public GoogleSignInStatusCode Status { get; private set; }
        }
    }
}
