/*
 * Sets up a fog patch under a WorldMapWeather parent by choosing sprites, randomly mirroring them,
 * and giving each material its own random distortion settings. Exit later starts a fade: after 10
 * seconds the sprites fade to transparent over 4 seconds while sliding sideways, and the object is
 * then destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class WorldMapFog : MonoBehaviour {

	[SerializeField]
	private SpriteRenderer[] Fog;


	public WorldMapWeather Weather;

	public bool RandomizeImages;

	void Awake() {
		
		Weather = transform.GetComponentInParent<WorldMapWeather> ();

		if(RandomizeImages) {
			// Sprites are taken in order from a random start and wrap to 0, so with 3 fogs and a
			// start of 2 the pieces get 2, 0, 1.
			int sIdx = Random.Range (0, Weather.Fogs.Length);
			for(int i=0;i<Fog.Length;i++)
			{
				Fog[i].sprite = Weather.Fogs[sIdx++];
				// About half the pieces are mirrored horizontally.
				Fog[i].transform.localScale = new Vector3((Random.Range(0,100)>=50) ? 1 : -1,1,1);
				if(sIdx>= Weather.Fogs.Length )
					sIdx = 0;
			}
		}

		// MAKE SURE RENDER MATERIAL IS SET TO "INSTANCE" MATERIAL OVERRIDE

		for(int i=0;i<Fog.Length;i++)
		{
			
			// Setting values through material gives each renderer its own material copy, so the
			// settings differ per piece.
			Fog[i].material.SetFloat("TimeOffset", Random.Range(0.0f, 100.0f));
			Fog[i].material.SetFloat("DistortionUV_DistanceX_1", Random.Range(0.02f,0.04f));
			Fog[i].material.SetFloat("DistortionUV_DistanceY_1", Random.Range(0.02f,0.04f));
			Fog[i].material.SetFloat("DistortionUV_WaveX_1", Random.Range(2.0f,10.0f));
			Fog[i].material.SetFloat("DistortionUV_WaveY_1", Random.Range(2.0f,10.0f));
			Fog[i].material.SetFloat("DistortionUV_Speed_1", Random.Range(0.20f,0.28f));
			// Depth follows the parent's height: at y -2000 the pieces get z -200.
			Fog[i].transform.localPosition = new Vector3(Fog[i].transform.localPosition.x, Fog[i].transform.localPosition.y, transform.position.y*0.1f);
		}

	}

	public void Exit() {StartCoroutine (FadeOut ());}

	IEnumerator FadeOut()
	{
		yield return new WaitForSeconds(10);



		TinyTween.ColorTween ct = new TinyTween.ColorTween ();
		ct.Start (Color.white, new Color (1, 1, 1, 0), 4.0f, TinyTween.ScaleFuncs.SineEaseOut);

		List<float> dirs = new List<float> ();

		// Each piece drifts 6 units per second left or right throughout the fade.
		for(int i=0;i<Fog.Length; i++)
	          dirs.Add ((Random.Range (0, 100) > 50) ? 6.0f : -6.0f);

		while (ct.State == TinyTween.TweenState.Running) {
			ct.Update (Time.deltaTime);
			for(int i=0;i<Fog.Length; i++)
			{
				Fog[i].transform.localPosition += new Vector3(dirs[i] * Time.deltaTime,0,0);
				Fog[i].color = ct.CurrentValue;
			}
			yield return null;
		}

		// Destroys the whole fog object once the 4-second tween stops running.
		Destroy (this.gameObject);
	}



}
