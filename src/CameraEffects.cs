/*
 * Runs timed effects on the main camera through coroutines: a zoom that tweens the orthographic
 * size while moving toward a focus point, chromatic aberration pulses, two kinds of depth-of-field
 * blur, tilt-shift and motion blur toggles. Zoom works with CameraAnimManager: it raises
 * EffectsZoomOverride so Update stops resetting the size, sets IsZooming so queued camera focuses
 * pause, and moves the camera through ForceCameraPositionImmediately. CachedZoomOutValue also
 * serves as the zoomed-in state: zero means not zoomed, and ZoomIn and ZoomOut(duration) each act
 * only in the matching state. Each effect uses a single tween field, so starting an effect again
 * restarts the tween that any running coroutine reads.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using TinyTween;
public class CameraEffects : MonoBehaviour
{
    VignetteAndChromaticAberration VignetteAndChroma;
    TiltShift Tiltshift;
    float ZoomedInValue;
    float CachedZoomOutValue;
    public bool IsZoomedIn;
    public bool IsZooming;
    [SerializeField]
    public float CameraZoom = 1f;
    FloatTween chromaticAnim = new FloatTween();
    public float TEST_DELETE_THIS = 40;

    Vector3 OldCamPos = Vector3.zero;
    Vector3 FocusOnPos = Vector3.zero;

    /// <summary>
    /// Fetches the component on each call, then pulses aberration up to TEST_DELETE_THIS over 0.2 s
    /// and back to 0 over 0.2 s.
    /// </summary>
    public void DoChromatic()
    {
        VignetteAndChroma = Camera.main.GetComponent<VignetteAndChromaticAberration>();
        StartCoroutine(_doChroma());
    }

    IEnumerator _doChroma()
    {
        VignetteAndChroma.chromaticAberration = 0;
        chromaticAnim.Start(VignetteAndChroma.chromaticAberration, TEST_DELETE_THIS, .2f, ScaleFuncs.SineEaseOut);
        yield return null;
        while (chromaticAnim.State == TweenState.Running)
        {
            chromaticAnim.Update(Time.deltaTime);
            VignetteAndChroma.chromaticAberration = chromaticAnim.CurrentValue;
            yield return null;
        }
        chromaticAnim.Start(VignetteAndChroma.chromaticAberration, 0, .2f, ScaleFuncs.SineEaseIn);
        yield return null;
        while (chromaticAnim.State == TweenState.Running)
        {
            chromaticAnim.Update(Time.deltaTime);
            VignetteAndChroma.chromaticAberration = chromaticAnim.CurrentValue;
            yield return null;
        }
    }
    /// <summary>
    /// Default zoom: 0.2 s ease-out toward the current camera position, which keeps the view
    /// centred, with the UI hidden.
    /// </summary>
    public void ZoomIn()
    {
        ZoomIn(.2f, ScaleFuncs.SineEaseOut, Camera.main.transform.position,true);        
    }
    /// <summary>
    /// Halves the orthographic size, so 540 tweens to 270. It saves the current position so ZoomOut
    /// returns there, and it is ignored while a zoom-out value is cached.
    /// </summary>
    public void ZoomIn(float duration, ScaleFunc sf, Vector3 focusOnPos, bool hideUi)
    {
        if (CachedZoomOutValue == 0)
        {
            IsZoomedIn = true;
            SystemsManager.Instance.SetTimeScale(1);
            FocusOnPos = focusOnPos;
            OldCamPos = Camera.main.transform.position;
            CachedZoomOutValue = Camera.main.orthographicSize;
            ZoomedInValue = CachedZoomOutValue * .5f;
            zoomTween.Start(CachedZoomOutValue, ZoomedInValue, duration, sf);
            StartCoroutine(_doZoom(true,0));
            if (hideUi)
            {
                CameraAnimManager.Instance.HideUi();
            }
        }
    }
    public void ZoomOut()
    {
        ZoomOut(.5f);
    }
    /// <summary>
    /// Tweens from the current size back to the cached one and moves back to the position saved by
    /// ZoomIn; _doZoom clears the cache when done.
    /// </summary>
    public void ZoomOut(float duration)
    {
        if (CachedZoomOutValue != 0)
        {
            FocusOnPos = OldCamPos;
            zoomTween.Start(CameraAnimManager.GetCamera().orthographicSize, CachedZoomOutValue, duration, ScaleFuncs.SineEaseOut);
            StartCoroutine(_doZoom(false,0));
            CameraAnimManager.Instance.ShowUi();
        }
    }
    /// <summary>
    /// Jumps to the default size times jumpToZoomLevel and grows back, so default 540 with 0.5
    /// starts at 270. The tween advances only in _doZoom, so the size holds at the jumped value for
    /// delay seconds. It runs whatever the cached state.
    /// </summary>
    public void ZoomOut(float duration, float jumpToZoomLevel, float delay)
    {
        // Resetting first makes the cached value the default size rather than any current zoom.
        CameraAnimManager.Instance.ForceCameraOrthosizeBackToDefault();
        FocusOnPos = Camera.main.transform.position;
        CameraAnimManager.Instance.EffectsZoomOverride = true;
        CachedZoomOutValue = Camera.main.orthographicSize;
        ZoomedInValue = CachedZoomOutValue * jumpToZoomLevel;
        Camera.main.orthographicSize = ZoomedInValue;
        zoomTween.Start(Camera.main.orthographicSize, CachedZoomOutValue, duration, ScaleFuncs.SineEaseOut);
        StartCoroutine(_doZoom(false, delay));
    }
    FloatTween zoomTween = new FloatTween();
    /// <summary>
    /// Each frame, the camera covers a fraction of the remaining gap to FocusOnPos equal to elapsed
    /// / duration, so it reaches FocusOnPos, give or take rounding, when the tween ends. Halfway
    /// through, that frame covers half of what is left.
    /// </summary>
    IEnumerator _doZoom(bool zoomingIn,float delay)
    {
        IsZooming = true;
        if (zoomingIn)
        {
            CameraAnimManager.Instance.EffectsZoomOverride = true;
        }
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        AddMotionBlur();
        while (zoomTween.State == TweenState.Running)
        {
            zoomTween.Update(Time.deltaTime);
            CameraAnimManager.Instance.ForceCameraPositionImmediately(Camera.main.transform.position + (FocusOnPos - Camera.main.transform.position)*(zoomTween.CurrentTime/zoomTween.Duration));
            Camera.main.orthographicSize = zoomTween.CurrentValue;
            yield return null;
        }
        RemoveMotionBlur();
        // Only a zoom-out clears the cache and hands size control back; after a zoom-in the
        // override stays on until a zoom-out finishes.
        if (!zoomingIn)
        {
            IsZoomedIn = false;
            CachedZoomOutValue = 0;
            CameraAnimManager.Instance.EffectsZoomOverride = false;
        }
        SystemsManager.Instance.SetTimeScale(1);
        IsZooming = false;
    }
    public delegate void OnFinished();
    /// <summary>
    /// Blurs, holds for length seconds, then unblurs and calls cb; a length of -1 stops at full
    /// blur and calls cb without reversing.
    /// </summary>
    public void DoBlur(OnFinished cb,float length,bool doVignette)
    {
        StartCoroutine(_doBlur(cb,length,doVignette));
    }
    /// <summary>
    /// Focal size falls from 1.2 at 3 per second, about 0.4 s, while the vignette rises at 1 per
    /// second to 0.4. After the hold, focal size rises at 2 per second, about 0.6 s, and the
    /// vignette falls to 0.
    /// </summary>
    IEnumerator _doBlur(OnFinished cb, float length, bool doVignette)
    {
        DepthOfField blur = CameraAnimManager.GetCamera().GetComponent<DepthOfField>();
        var vignette = CameraAnimManager.GetCamera().GetComponent<VignetteAndChromaticAberration>();
        blur.enabled = true;
        blur.focalSize = 1.2f;
        bool increaseBlur = true;
        while (blur.enabled)
        {
            if (increaseBlur)
            {
                if (doVignette)
                {
                    vignette.intensity += 1 * Time.deltaTime;
                    if (vignette.intensity > .4f)
                    {
                        vignette.intensity = .4f;
                    }
                }
                blur.focalSize -= 3 * Time.deltaTime;
                // With doVignette it also needs the vignette to reach 0.4 before the hold step.
                if (blur.focalSize <= 0 && (!doVignette || vignette.intensity >= .4f))
                {
                    blur.focalSize = 0;
                    increaseBlur = false;
                    // Special case for no reverse
                    if (length == -1)
                    {
                        // Leaves the blur enabled at focal size 0.
                        break;
                    }
                    yield return new WaitForSeconds(length);
                }

            }
            else
            {
                if (doVignette)
                {
                    vignette.intensity -= 1 * Time.deltaTime;
                    if (vignette.intensity < 0)
                    {
                        vignette.intensity = 0;
                    }
                }
                blur.focalSize += 2 * Time.deltaTime;
                if (blur.focalSize > 1.2f)
                {
                    blur.focalSize = 1.2f;
                }
            }
            // The blur turns off only when fully sharp and, with doVignette, with no vignette left.
            if (blur.focalSize >= 1.2f && (!doVignette || vignette.intensity == 0))
            {
                blur.enabled = false;
            }
            yield return null;
        }
        if (cb != null)
        {
            cb();
        }
    }
    FloatTween BlurTween = new FloatTween();
    int blurRun;
    /// <summary>
    /// Reports only the short blur tween used by DoBlur() and UnDoBlur(), not the other effects.
    /// </summary>
    public bool AreWeDoingEffect()
    {
        return BlurTween.State == TweenState.Running;
    }

    /// <summary>
    /// Tweens focal size down to 0 over 0.2 s.
    /// </summary>
    public void DoBlur()
    {

        EventManager.Instance.TriggerScreenBlur();
        StartCoroutine(_doBlurring(0f));
        
    }

    /// <summary>
    /// Tweens focal size back to 1.2; the blur is disabled and the unblur event fired only on
    /// reaching it.
    /// </summary>
    public void UnDoBlur()
    {

        StartCoroutine(_doBlurring(1.2f));
    }

    /// Non-Directional Blur Functions (MotionBlur comp)
    public void AddMotionBlur()
    {
        if (Camera.main != null)
        {
            if (Camera.main.GetComponent<MotionBlur>() != null)
            {
                Camera.main.GetComponent<MotionBlur>().enabled = true;
            }
        }
    }

    public void RemoveMotionBlur()
    {
        if (Camera.main != null)
        {
            if (Camera.main.GetComponent<MotionBlur>() != null)
            {
                Camera.main.GetComponent<MotionBlur>().enabled = false;
            }
        }
    }

    IEnumerator _doBlurring(float target)
    {
        // Each run takes a number, and only the newest run may disable the blur, so a DoBlur that
        // starts during an UnDoBlur is not switched off when the older run finishes.
        int run = ++blurRun;
        if (BlurTween.State == TweenState.Running)
        {
            // Stopping as-is keeps the current focal size, and the new tween starts from there.
            BlurTween.Stop(StopBehavior.AsIs);
            yield return null;
        }
        DepthOfField blur = CameraAnimManager.GetCamera().GetComponent<DepthOfField>();
        blur.enabled = true;
        BlurTween.Start(blur.focalSize, target, .2f, ScaleFuncs.SineEaseIn);
        yield return null;
        while (BlurTween.State == TweenState.Running)
        {
            BlurTween.Update(Time.deltaTime);
            blur.focalSize = BlurTween.CurrentValue;
            yield return null;
        }
        if (target == 1.2f && blur != null && run == blurRun)
        {
            blur.enabled = false;
            EventManager.Instance.TriggerScreenUnBlur();
        }
    }

    FloatTween tiltShiftTween = new FloatTween();
    /// <summary>
    /// Tweens blurArea to 8.75 over 0.35 s after a 0.2 s wait; nothing is started if it is already
    /// there.
    /// </summary>
    public void TiltShiftOn()
    {
        if (Camera.main != null)
        {
            Tiltshift = Camera.main.GetComponent<TiltShift>();
            Tiltshift.enabled = true;
            if (Tiltshift.blurArea != 8.75f)
            {
                tiltShiftTween.Start(Tiltshift.blurArea, 8.75f, .35f, ScaleFuncs.SineEaseInOut);
                StartCoroutine(_doTiltShift());
            }
        }
    }
    /// <summary>
    /// Fades blurArea to 0 but leaves the component enabled; a later call made at 0 disables it.
    /// </summary>
    public void TiltShiftOff()
    {
        if (Camera.main != null)
        {
            Tiltshift = Camera.main.GetComponent<TiltShift>();
            if (Tiltshift != null)
            {
                if (Tiltshift.blurArea != 0f)
                {
                    Tiltshift.enabled = true;
                    tiltShiftTween.Start(Tiltshift.blurArea, 0, .35f, ScaleFuncs.SineEaseInOut);
                    StartCoroutine(_doTiltShift());
                }
                else
                {
                    Tiltshift.enabled = false;
                }
            }
        }
    }
    IEnumerator _doTiltShift()
    {
        // The tween is already started but advances only here, so blurArea holds for this wait.
        yield return new WaitForSeconds(.2f);
        while (tiltShiftTween.State == TweenState.Running)
        {
            tiltShiftTween.Update(Time.deltaTime);
            Tiltshift.blurArea = tiltShiftTween.CurrentValue;
            yield return null;
        }
    }

    IEnumerator fadeoutBloom()
    {
        Bloom b = Camera.main.GetComponent<Bloom>();
        b.bloomIntensity = .4f;
        b.enabled = true;
        yield return new WaitForSeconds(.1f);
        while (true)
        {
            if (b.bloomIntensity <= 0)
            {
                break;
            }
            b.bloomIntensity -= .001f * Time.deltaTime;
            yield return null;
        }
        b.enabled = false;
    }

}
