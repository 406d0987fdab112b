// Stand-in for Firebase Authentication (namespace Firebase.Auth): any credential signs in, as a user derived
// from it (the same provider and token give the same user).
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class Credential
    {
        internal Credential(string provider, string token) { Provider = provider; this.token = token ?? ""; }
        internal readonly string token;
        public string Provider { get; private set; }
    }

    public static class GoogleAuthProvider
    {
        public static Credential GetCredential(string idToken, string accessToken) { return new Credential("google.com", idToken ?? accessToken); }
    }

    public static class PlayGamesAuthProvider
    {
        public static Credential GetCredential(string serverAuthCode) { return new Credential("playgames.google.com", serverAuthCode); }
    }

    public class FirebaseUser
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
        public string Email { get; internal set; }
        public string PhoneNumber { get; internal set; }
        public string ProviderId { get; internal set; }
    }

    public sealed class FirebaseAuth
    {
        static readonly FirebaseAuth defaultInstance = new FirebaseAuth();

        public static FirebaseAuth DefaultInstance { get { return defaultInstance; } }

        public FirebaseUser CurrentUser { get; private set; }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            // No token is checked: a null or empty token, which is stored as "", still signs in,
            // and every such credential of one provider gives the same user, whereas Firebase
            // rejects an invalid credential.
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(credential.Provider + "|" + credential.token));
            string uid = Convert.ToHexString(hash).Substring(0, 28);
            CurrentUser = new FirebaseUser
            {
                UserId = uid,
                DisplayName = "Player " + uid.Substring(0, 6),
                Email = "player." + uid.Substring(0, 8).ToLowerInvariant() + "@example.com",
                PhoneNumber = "",
                ProviderId = credential.Provider
            };
            return Task.FromResult(CurrentUser);
        }

        public void SignOut()
        {
            UnityEngine.Debug.Log("[Firebase Auth] signed out " + CurrentUser?.DisplayName);
            CurrentUser = null;
        }
    }
}
