/*
 * InitScreen starts a coroutine by name that waits a fixed 4.5 seconds, then asks GameManager to
 * switch to the Loading screen.
 */
using System;
using System.Net.Sockets;

using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class SplashScreen : MonoBehaviour
{
	public Image splashImage;
    DateTime beginTime;

	Animator animator;

    public float imageFadeInSec = 2.0f;
    public float imageFadeOutSec = 2.0f;
    public float imageWaitSec = 2.0f;
	
	public void InitScreen()
	{
		StartCoroutine("Splashing");
	}
	
	IEnumerator Splashing()
	{
		yield return new WaitForSeconds(4.5f);
		GenericSingleton<GameManager>.instance.ShowScreen(GameManager.ScreenMode.Loading);
	}
}
