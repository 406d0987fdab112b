/*
 * Wraps a native sign-in result handle so managed code can poll it and read the signed-in account.
 * Pending and Status query the native future directly. Result copies each account field out
 * through OutParamsToString into a new GoogleSignInUser. SignInHelperObject hands out a
 * MonoBehaviour instance, and Util builds an object from a class name found in the assembly of T.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Google.Impl
{
  internal class NativeFuture : BaseObject, FutureAPIImpl<GoogleSignInUser>
  {
    internal NativeFuture(IntPtr ptr) : base(ptr) { }

    // FutureAPI methods.
    public override void Dispose()
    {
      // The native future is released first, and the base cleanup runs after it.
      GoogleSignInImpl.GoogleSignIn_DisposeFuture(SelfPtr());
      base.Dispose();
    }

    public bool Pending
    {
      get
      {
        return GoogleSignInImpl.GoogleSignIn_Pending(SelfPtr());
      }
    }

    public GoogleSignInUser Result
    {
      get
      {
        var userPtr = GoogleSignInImpl.GoogleSignIn_Result(SelfPtr());
        // A zero pointer means no user is available yet, so no field is read and null is returned.
        if (userPtr == IntPtr.Zero)
        {
          return null;
        }
        GoogleSignInUser user = new GoogleSignInUser();
        // HandleRef keeps the managed user reachable until each native call that receives this
        // pointer has finished.
        HandleRef userHandle = new HandleRef(user, userPtr);
        user.DisplayName = OutParamsToString((out_string, out_size) => {
          return GoogleSignInImpl.GoogleSignIn_GetDisplayName(userHandle, out_string, out_size);
        });
        user.Email = OutParamsToString((out_string, out_size) => {
          return GoogleSignInImpl.GoogleSignIn_GetEmail(userHandle, out_string, out_size);
        });
        user.FamilyName = OutParamsToString((out_string, out_size) => {
          return GoogleSignInImpl.GoogleSignIn_GetFamilyName(userHandle, out_string, out_size);
        });
        user.GivenName = OutParamsToString((out_string, out_size) => {
          return GoogleSignInImpl.GoogleSignIn_GetGivenName(userHandle, out_string, out_size);
        });
        user.IdToken = OutParamsToString((out_string, out_size) => {
          return GoogleSignInImpl.GoogleSignIn_GetIdToken(userHandle, out_string, out_size);
        });
        user.AuthCode = OutParamsToString((out_string, out_size) => {
          return GoogleSignInImpl.GoogleSignIn_GetServerAuthCode(userHandle, out_string, out_size);
        });
        string imageUrl = OutParamsToString((out_string, out_size) => {
          return GoogleSignInImpl.GoogleSignIn_GetImageUrl(userHandle, out_string, out_size);
        });
        // An empty URL leaves ImageUrl unset, because new Uri("") would throw UriFormatException.
        if (imageUrl.Length > 0)
        {
          user.ImageUrl = new Uri(imageUrl);
        }
        user.UserId = OutParamsToString((out_string, out_size) => {
          return GoogleSignInImpl.GoogleSignIn_GetUserId(userHandle, out_string, out_size);
        });
        return user;
      }
    }

    public GoogleSignInStatusCode Status
    {
      get
      {
        // The native status integer is cast directly, so its values must line up with the
        // GoogleSignInStatusCode members.
        return (GoogleSignInStatusCode)GoogleSignInImpl.GoogleSignIn_Status(SelfPtr());
      }
    }
  }

  // This class will contain the necessary requirements to allow calling
  // events on the MainUnityThread
  public class SignInHelperObject : MonoBehaviour
  {
    static SignInHelperObject instance = null;
    // Used to retrieve (and Instantiate) the singleton.
    // Note: This method is only safe to call from the main thread, so none
    // of the normal locking is required.
    internal static SignInHelperObject Instance
    {
      get
      {
        // Made once: in play mode the helper is a component on a new GameObject that survives scene
        // loads. Outside play mode it is constructed directly.
        if (instance != null)
        {
          return instance;
        }
        if (Application.isPlaying)
        {
          var gameObject = new GameObject("GoogleSignInHelperObject");
          DontDestroyOnLoad(gameObject);
          instance = gameObject.AddComponent<SignInHelperObject>();
        }
        else
        {
          instance = new SignInHelperObject();
        }
        return instance;
      }
    }
  }
}

public static class Util
{
	public static void CreateInstanceFromString<T>(ref T instance, string className)
	{
		System.Reflection.Assembly asm = typeof(T).Assembly; //Assembly-CSharp 어셈블리
		// The name is matched case-sensitively against types in T's assembly, and the
		// parameterless constructor is used. An unknown name gives null, which is logged below,
		// and the caller's ref stays null.
		instance = (T)asm.CreateInstance(className, false, System.Reflection.BindingFlags.ExactBinding, null, null, null, null);
		if(instance == null)
		{
			Debug.LogError(string.Format("{0} Class not Found!", className));
		}
	}
}
