/*
 * Removes its GameObject after a delay: directly once DestroyTime seconds pass, or, when FadeOut
 * is set, by fading the CanvasGroup's alpha from 1 toward 0 over FadeOutTime after FadeOutDelay
 * has elapsed.
 */
using UnityEngine;

public class UiDestroyThis : MonoBehaviour {

    public float DestroyTime = 1;
    public float FadeOutTime = .5f;
    public float FadeOutDelay = .5f;
    public bool FadeOut = false;
    float mTimer = 0;
    private float mCurFadeTimer;

    CanvasGroup group = null;

    // Use this for initialization
    public void Start () {
        group = GetComponent<CanvasGroup>();
        mCurFadeTimer = FadeOutTime;
    }
	
	// Update is called once per frame
	void Update () {
        mTimer += Time.deltaTime;

        if( FadeOut )
        {
            if (mTimer >= FadeOutDelay)
            {
                // Alpha is set before the decrement, so with FadeOutTime 0.5 and 0.25 s faded it
                // reads 0.25 / 0.5 = 0.5, and the first fading frame shows full opacity.
                group.alpha = mCurFadeTimer / FadeOutTime;
                mCurFadeTimer -= Time.deltaTime;
                if( mCurFadeTimer <= 0 )
                {
                    Destroy(gameObject);
                }
            }
        }
        else
        {
            if( mTimer >= DestroyTime )
            {
                Destroy(gameObject);
            }
        }
	}
}
