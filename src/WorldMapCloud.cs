/*
 * Drifts a cloud and its shadow sprites across the map at (-10, -10) units per second, and
 * respawns it at a position from the parent WorldMapWeather once it passes x -750 or y -4500.
 * Awake either picks random matching cloud and shadow sprites or makes the cloud 75% opaque.
 */
using UnityEngine;



public class WorldMapCloud : MonoBehaviour {

	[SerializeField]
	private SpriteRenderer[] Cloud;

	[SerializeField]
	private SpriteRenderer[] Shadow;


	public Vector3 Speed;
	public Vector3 CurPos;

	public WorldMapWeather Weather;

	public bool RandomizeImages = true;

	void Awake() {

		Weather = transform.GetComponentInParent<WorldMapWeather> ();

		Speed = new Vector3 (-10, -10, 0);


		if(RandomizeImages) {
			for(int i=0;i<Cloud.Length;i++)
			{
				// One index picks both sprites so each shadow matches its cloud; Shadow needs at
				// least as many entries as Cloud.
				int sIdx = Random.Range (0, Weather.Clouds.Length);
				Cloud[i].sprite = Weather.Clouds[sIdx];
				Shadow[i].sprite = Weather.CloudShadowss[sIdx];
			}
		}
		else {
			for(int i=0;i<Cloud.Length;i++)
			{
				Cloud[i].color = new Color(1,1,1,0.75f);
			}
		}

	}
		

	
	public void SetPos(Vector3 p)
	{
		CurPos = p;
		// Only respawns are rounded to whole units; Update moves the cloud by fractional amounts.
		transform.position = new Vector3 (Mathf.Round (CurPos.x), Mathf.Round (CurPos.y), 0);
	}
	


	void Update () {

		CurPos = CurPos + Speed * Time.deltaTime;
		transform.position = CurPos;

		if(transform.position.x < -750 || transform.position.y < -4500) {
			SetPos(Weather.GetNextCloudSpawnPosition());
		}



	}
}
