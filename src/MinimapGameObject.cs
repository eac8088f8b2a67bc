/*
 * Plain record pairing one minimap tile object with its grid cell, stored position and reveal
 * flag.
 */
using UnityEngine;


public class MinimapGameObject
{
    public GameObject obj;
    public int mapX;
    public int mapY;
    public Vector3 oldObjPos;
    public bool revealed = false;

    public MinimapGameObject(GameObject o, int x, int y)
    {
        obj = o; 
        mapX = x;
        mapY = y;
    }
}
