/*
 * Fades the splash panel's CanvasGroup up to an alpha of 1 after a half-second delay, and provides
 * button callbacks that open two external pages, relaunch the demo or quit. The fade adds 1.45 per
 * second, so starting from 0 it takes about 0.69 seconds. Restart and Exit hide their two buttons
 * before acting, so neither can be pressed again while the relaunch or quit runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DemoSplash : MonoBehaviour
{
    public GameObject WishlistButton;
    public GameObject DiscordButton;
    public GameObject RestartButton;
    public GameObject ExitButton;
    
    public void Awake()
    {
        StartCoroutine(FadeIn());
    }

    IEnumerator FadeIn()
    {
        yield return new WaitForSeconds(0.5f);
        
        while (GetComponent<CanvasGroup>().alpha < 1)
        {
            GetComponent<CanvasGroup>().alpha += 1.45f * Time.deltaTime;
            yield return null;
        }
    }

    public void OnWishlist()
    {
        Application.OpenURL("https://store.example/app/000000/");
    }
    
    public void OnDiscord()
    {
        Application.OpenURL("https://community.example/invite");
    }
    
    public void OnRestart()
    {
        DisableButtons();
        
        Loader.Instance.RelaunchDemo();
    }
    
    public void OnExit()
    {
        DisableButtons();
        
        GameSceneManager.Instance.QuitGame();
    }
    
    private void DisableButtons()
    {
        RestartButton.SetActive(false);
        ExitButton.SetActive(false);
    }

}
