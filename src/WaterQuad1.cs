/*
 * Each frame, shows this mesh only while a current dungeon tile exists and doesn't force its
 * reflection off.
 */
using UnityEngine;

public class WaterQuad1 : MonoBehaviour
{
	private MeshRenderer meshR;

	private void Start()
	{
		meshR = GetComponent<MeshRenderer>();
	}

	private void Update()
	{
		if (TioDungeons.Instance.CurrentTile != null)
		{
			meshR.enabled = !TioDungeons.Instance.CurrentTile.OverrideShutoffReflectionToOff;
		}
		else
		{
			meshR.enabled = false;
		}
	}
}
