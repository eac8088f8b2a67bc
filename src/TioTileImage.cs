/*
 * Shows one randomly chosen child sprite of a tile image, starting fully transparent. It fades
 * that sprite's alpha in or out over 0.75 seconds using coroutines hosted by SystemsManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TioTileImage : MonoBehaviour {
    private SpriteRenderer Image;


    public void Awake ()
    {
        // Integer Range excludes the upper bound, so with three children index 0, 1 or 2 stays
        // active and the others are hidden.
        var random = Random.Range (0, this.transform.childCount);
        int i = 0;
        foreach (Transform item in this.transform) {
            item.gameObject.SetActive (random == i);
            if (random == i) {
                this.Image = item.GetComponent<SpriteRenderer> ();
            }
            i++;
        }
        this.Image.color = new Color (1, 1, 1, 0f);
    }

    public void FadeOut ()
    {
        SystemsManager.Instance.StartChildCoroutine (_fadeout ());
    }

    public void FadeIn ()
    {
        SystemsManager.Instance.StartChildCoroutine (_fadeIn ());
    }

    private IEnumerator _fadeout ()
    {
        var tween = new TinyTween.FloatTween ();
        // The tween starts from the current alpha, so an interrupted fade continues from there.
        // yield return 0 waits one frame per step.
        tween.Start (this.Image.color.a, 0f, .75f, TinyTween.ScaleFuncs.Linear);
        while (tween.State == TinyTween.TweenState.Running) {
            tween.Update (Time.deltaTime);
            this.Image.color = new Color (this.Image.color.r, this.Image.color.g, this.Image.color.b, tween.CurrentValue);
            yield return 0;
        }
    }

    private IEnumerator _fadeIn ()
    {
        var tween = new TinyTween.FloatTween ();
        tween.Start (this.Image.color.a, 1f, .75f, TinyTween.ScaleFuncs.Linear);
        while (tween.State == TinyTween.TweenState.Running) {
            tween.Update (Time.deltaTime);
            this.Image.color = new Color (this.Image.color.r, this.Image.color.g, this.Image.color.b, tween.CurrentValue);
            yield return 0;
        }
    }
}
