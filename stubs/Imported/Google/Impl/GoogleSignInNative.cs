// Stand-in for the Google Sign-In plugin's internals (namespace Google.Impl): BaseObject, FutureAPIImpl<T> and the
// "native" functions class GoogleSignInImpl, here managed code (no native library) that signs in a stand-in user.
// Handles are keys of a table; strings come out as NUL-terminated UTF-8 in the caller's buffer (size query first).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace Google.Impl
{
    internal interface FutureAPIImpl<T>
    {
    }

    internal class BaseObject : IDisposable
    {
        HandleRef selfPtr;

        internal BaseObject(IntPtr ptr) { selfPtr = new HandleRef(this, ptr); }

        internal HandleRef SelfPtr()
        {
            if (selfPtr.Handle == IntPtr.Zero)
                throw new ObjectDisposedException(GetType().Name);
            return selfPtr;
        }

        public virtual void Dispose() { selfPtr = new HandleRef(this, IntPtr.Zero); }

        internal delegate UIntPtr OutStringMethod(byte[] out_string, UIntPtr out_size);

        // 먼저 크기를 묻고, 그 크기의 버퍼로 다시 불러 문자열을 받는다.
        internal static string OutParamsToString(OutStringMethod outStringMethod)
        {
            int size = (int)outStringMethod(null, UIntPtr.Zero);
            if (size <= 1)
                return "";
            byte[] buffer = new byte[size];
            outStringMethod(buffer, (UIntPtr)size);
            return Encoding.UTF8.GetString(buffer, 0, size - 1);
        }
    }

    internal static class GoogleSignInImpl
    {
        class Future { public bool polled; public IntPtr user; }

        static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
        static long nextHandle;

        static IntPtr Add(object value)
        {
            var handle = new IntPtr(++nextHandle);
            handles[handle] = value;
            return handle;
        }

        // Starts a sign-in: the future finishes after its first poll, with the stand-in user.
        internal static IntPtr GoogleSignIn_SignIn(GoogleSignInConfiguration configuration)
        {
            // The token built below is plain text rather than a signed JWT as Google issues, and
            // UseGameSignIn is never read.
            const string userId = "100000000000000000001";
            var user = new GoogleSignInUser
            {
                UserId = userId,
                DisplayName = "Stand-in User",
                GivenName = "Stand-in",
                FamilyName = "User",
                Email = "standin.user@example.com",
                IdToken = configuration.RequestIdToken ? "standin-idtoken." + userId + "." + configuration.WebClientId : null
            };
            return Add(new Future { user = Add(user) });
        }

        /// <summary>
        /// Only logs, while the plugin's sign-out clears the signed-in account.
        /// </summary>
        internal static void GoogleSignIn_SignOut() { Debug.Log("[Google Sign-In] signed out"); }

        internal static bool GoogleSignIn_Pending(HandleRef self)
        {
            var future = (Future)handles[self.Handle];
            bool pending = !future.polled;
            future.polled = true;
            return pending;
        }

        internal static int GoogleSignIn_Status(HandleRef self)
        {
            // A polled future is always Success here, so no sign-in fails or is cancelled as a
            // real one can.
            return (int)(((Future)handles[self.Handle]).polled ? GoogleSignInStatusCode.Success : GoogleSignInStatusCode.Error);
        }

        internal static IntPtr GoogleSignIn_Result(HandleRef self)
        {
            var future = (Future)handles[self.Handle];
            return future.polled ? future.user : IntPtr.Zero;
        }

        internal static void GoogleSignIn_DisposeFuture(HandleRef self)
        {
            handles.Remove(((Future)handles[self.Handle]).user);
            handles.Remove(self.Handle);
        }

        internal static UIntPtr GoogleSignIn_GetDisplayName(HandleRef user, byte[] out_string, UIntPtr out_size) { return Out(User(user).DisplayName, out_string, out_size); }
        internal static UIntPtr GoogleSignIn_GetEmail(HandleRef user, byte[] out_string, UIntPtr out_size) { return Out(User(user).Email, out_string, out_size); }
        internal static UIntPtr GoogleSignIn_GetFamilyName(HandleRef user, byte[] out_string, UIntPtr out_size) { return Out(User(user).FamilyName, out_string, out_size); }
        internal static UIntPtr GoogleSignIn_GetGivenName(HandleRef user, byte[] out_string, UIntPtr out_size) { return Out(User(user).GivenName, out_string, out_size); }
        internal static UIntPtr GoogleSignIn_GetIdToken(HandleRef user, byte[] out_string, UIntPtr out_size) { return Out(User(user).IdToken, out_string, out_size); }
        internal static UIntPtr GoogleSignIn_GetServerAuthCode(HandleRef user, byte[] out_string, UIntPtr out_size) { return Out(User(user).AuthCode, out_string, out_size); }
        internal static UIntPtr GoogleSignIn_GetImageUrl(HandleRef user, byte[] out_string, UIntPtr out_size) { return Out(User(user).ImageUrl == null ? null : User(user).ImageUrl.ToString(), out_string, out_size); }
        internal static UIntPtr GoogleSignIn_GetUserId(HandleRef user, byte[] out_string, UIntPtr out_size) { return Out(User(user).UserId, out_string, out_size); }

        static GoogleSignInUser User(HandleRef user) { return (GoogleSignInUser)handles[user.Handle]; }

        // Copies value as NUL-terminated UTF-8 into out_string (up to out_size bytes); returns the size it needs.
        static UIntPtr Out(string value, byte[] out_string, UIntPtr out_size)
        {
            byte[] bytes = Encoding.UTF8.GetBytes((value ?? "") + "\0");
            if (out_string != null)
                Array.Copy(bytes, out_string, Math.Min(bytes.Length, Math.Min(out_string.Length, (int)out_size)));
            return (UIntPtr)bytes.Length;
        }
    }
}
