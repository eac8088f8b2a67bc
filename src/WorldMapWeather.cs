/*
 * Animates the world-map sky. Awake collects the children of CloudSpawnParent, shuffles their
 * sibling order and scatters clouds. Update spawns a flock every 6 to 11 seconds at a random
 * screen edge around the camera, moves each bird by its velocity and destroys it 50 seconds after
 * spawning. GetNextCloudSpawnPosition hands out spawn points in sibling order and reshuffles after
 * each full pass.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapWeather : MonoBehaviour
{




 /// <summary>
 /// Vector is the bird's velocity in units per second. TimeToDestroy is an absolute Time.fixedTime
 /// deadline.
 /// </summary>
 private class BirdController
 {
  public GameObject Bird;
  public Vector3 Vector;
  public float TimeToDestroy;
  public int Type;
 }

 private int CurCloudSpawnIndex;
 /// <summary>
 /// Starts at 0, so the first flock spawns as soon as fixedTime passes 0.
 /// </summary>
 private float TimeTillNextBird;

 public Transform CloudSpawnParent;
 private List<Transform> SpawnPoints = new List<Transform>();
 private List<BirdController> Birds = new List<BirdController>();
 /// <summary>
 /// Cross-axis speeds for birds other than type 0. Because -15 and -20 appear twice, they are
 /// picked more often.
 /// </summary>
 private float[] offsetAngleSpeed = new float[] { -10f, -15f, -20f, 10f, -15f, -20f };

 [SerializeField]
 public Sprite[] Clouds;
 public Sprite[] CloudShadowss;
 public Sprite[] Fogs;
 public GameObject[] CloudPrefabs;
 public GameObject[] BirdPrefabs;

 public Transform CloudContainer;
 private List<GameObject> AllClouds = new List<GameObject>();

 // Use this for initialization
 public void Awake()
 {
  for (int i = 0; i < CloudSpawnParent.childCount; i++)
  {
   SpawnPoints.Add(CloudSpawnParent.GetChild(i));
  }
  ShuffleSpawnPositions();
  CreateClouds();
 }

 private void CreateBird(Vector3 dir, int type, Vector3 pos, Vector3 scale)
 {
  // The upper bound of the int Range is exclusive, so a flock has 2 or 3 birds. birdCount must stay
  // within Offsets.Length.
  int birdCount = UnityEngine.Random.Range(2, 4);
  Vector3[] Offsets = new Vector3[]
  {
            new Vector3(-20,0,0),
            new Vector3(20,0,0),
            new Vector3(0,-10,0),
            new Vector3(30,-10,0)
  };
  for (int i = 0; i < birdCount; i++)
  {
   BirdController birdCon = new BirdController();
   birdCon.Bird = GameObject.Instantiate(BirdPrefabs[type]);
   // Starts at a random normalized time so that flock members are out of phase.
   birdCon.Bird.GetComponent<Animator>().Play(string.Empty, -1, UnityEngine.Random.Range(0f, 1f));
   birdCon.Type = type;
   birdCon.Vector = dir;

   birdCon.Bird.transform.position = pos;

   birdCon.Bird.transform.position += Offsets[i];
   Transform TargetTransform = birdCon.Bird.transform.GetChild(0);
   TargetTransform.localScale = scale;

   // At 55 units per second, a 50-second life covers about 2750 units along the main axis.
   birdCon.TimeToDestroy = Time.fixedTime + 50;
   Birds.Add(birdCon);
  }
 }

 public void Update()
 {

  if (Time.fixedTime > TimeTillNextBird)
  {
   // ShadowOffset is built from speed below and passed to CreateBird as every bird's velocity.
   float speed = 55;

   float OffSetSpeed = offsetAngleSpeed[UnityEngine.Random.Range(0, offsetAngleSpeed.Length)];
   TimeTillNextBird = Time.fixedTime + UnityEngine.Random.Range(6, 12);

   Vector3 pos = Vector3.zero;
   Vector3 scale = Vector3.one;
   Vector3 ShadowOffset = Vector3.zero;

   int type = UnityEngine.Random.Range(0, BirdPrefabs.Length);
   // Since && binds tighter than ||, type 2 always enters from the left or right edge, and type 0
   // does so half the time. All other cases enter from the bottom or top edge.
   if (type == 0 && UnityEngine.Random.Range(0, 2) == 0 || type == 2)
   {
    if (UnityEngine.Random.Range(0, 2) == 0)
    {
     // The bird starts 55 units past the left screen edge, at a random height.
     pos = CameraAnimManager.Instance.CameraPosition + new Vector3(-Utility.ScreenWidth * 0.5f - 55, UnityEngine.Random.Range(-Utility.ScreenHeight * 0.5f, Utility.ScreenHeight * 0.5f));

     // Type 0 moves diagonally at speed on both axes, for example (55, -55) from the left edge,
     // with its scale mirrored to match.
     if (type == 0)
     {
      if (UnityEngine.Random.Range(0, 2) == 0)
      {
       scale = new Vector3(-1, 1, 1);
       ShadowOffset = new Vector3(speed, -speed, 0);
      }
      else
      {
       scale = new Vector3(-1, -1, 1);
       ShadowOffset = new Vector3(speed, speed, 0);
      }
     }
     else
     {
      scale = new Vector3(-1, 1, 1);
      // Other types cross at 55 while drifting by the offsetAngleSpeed pick, for example (55,
      // -15).
      ShadowOffset = new Vector3(speed, OffSetSpeed, 0);
     }


    }
    else
    {
     pos = CameraAnimManager.Instance.CameraPosition + new Vector3(Utility.ScreenWidth * 0.5f + 55, UnityEngine.Random.Range(-Utility.ScreenHeight * 0.5f, Utility.ScreenHeight * 0.5f));

     if (type == 0)
     {
      if (UnityEngine.Random.Range(0, 2) == 0)
      {
       scale = new Vector3(1, 1, 1);
       ShadowOffset = new Vector3(-speed, -speed, 0);
      }
      else
      {
       scale = new Vector3(1, -1, 1);
       ShadowOffset = new Vector3(-speed, speed, 0);
      }
     }
     else
     {
      ShadowOffset = new Vector3(-speed, OffSetSpeed, 0);
     }
    }
   }
   else
   {
    if (UnityEngine.Random.Range(0, 2) == 0)
    {
     // Bottom edge: a positive y velocity carries the bird upward into view.
     pos = CameraAnimManager.Instance.CameraPosition + new Vector3(UnityEngine.Random.Range(-Utility.ScreenWidth * 0.5f, Utility.ScreenWidth * 0.5f), -Utility.ScreenHeight * 0.5f - 55);

     if (type == 0)
     {
      if (UnityEngine.Random.Range(0, 2) == 0)
      {
       scale = new Vector3(-1, -1, 1);
       ShadowOffset = new Vector3(speed, speed, 0);
      }
      else
      {
       scale = new Vector3(1, -1, 1);
       ShadowOffset = new Vector3(-speed, speed, 0);
      }
     }
     else
     {
      scale = new Vector3(1, -1, 1);
      ShadowOffset = new Vector3(OffSetSpeed, speed, 0);
     }
    }
    else
    {
     pos = CameraAnimManager.Instance.CameraPosition + new Vector3(UnityEngine.Random.Range(-Utility.ScreenWidth * 0.5f, Utility.ScreenWidth * 0.5f), Utility.ScreenHeight * 0.5f + 55);

     if (type == 0)
     {
      if (UnityEngine.Random.Range(0, 2) == 0)
      {
       scale = new Vector3(-1, 1, 1);
       ShadowOffset = new Vector3(speed, -speed, 0);
      }
      else
      {
       scale = new Vector3(1, 1, 1);
       ShadowOffset = new Vector3(-speed, -speed, 0);
      }
     }
     else
     {
      ShadowOffset = new Vector3(OffSetSpeed, -speed, 0);
     }
    }
   }

   CreateBird(ShadowOffset, type, pos, scale);
  }

  // Decrementing i after RemoveAt keeps the bird that follows from being skipped. Movement uses
  // deltaTime, while expiry uses fixedTime.
  for (int i = 0; i < Birds.Count; i++)
  {
   Birds[i].Bird.transform.position += Birds[i].Vector * Time.deltaTime;
   if (Time.fixedTime > Birds[i].TimeToDestroy)
   {
    Destroy(Birds[i].Bird);
    Birds.RemoveAt(i--);
   }
  }
 }

 public void ShuffleSpawnPositions()
 {
  foreach (Transform TSpawnPoint in SpawnPoints)
  {
   // Only the hierarchy's sibling order changes, and GetChild reads that order. The SpawnPoints
   // list keeps its original order.
   TSpawnPoint.SetSiblingIndex(UnityEngine.Random.Range(0, SpawnPoints.Count));
  }
 }
 public Vector3 GetNextCloudSpawnPosition()
 {
  // With 5 children, the sixth call wraps to index 0 of a new order.
  if (CurCloudSpawnIndex >= CloudSpawnParent.childCount)
  {
   CurCloudSpawnIndex = 0;
   ShuffleSpawnPositions();
  }
  return CloudSpawnParent.GetChild(CurCloudSpawnIndex++).position;
 }

 public void CreateClouds()
 {
  // Clouds from any earlier call are destroyed, so calling this again replaces them rather than
  // adding more.
  for (int i = 0; i < AllClouds.Count; i++)
  {
   Destroy(AllClouds[i]);
  }
  AllClouds = new List<GameObject>();

  float MinX = -500;
  float MaxX = 6600;
  float MaxY = 800;
  float MinY = -4500;

  List<Vector2> Positions = new List<Vector2>();

  // The loop aims for 140 clouds within 200 attempts. A rejection undoes its i++ but still counts
  // toward iters, so 80 rejections leave 120 clouds.
  for (int i = 0, iters = 0; i < 140 && iters < 200; i++, iters++)
  {
   Vector2 Vector = new Vector2(UnityEngine.Random.Range(MinX, MaxX), UnityEngine.Random.Range(MinY, MaxY));
   bool IsValid = true;
   foreach (Vector2 Position in Positions)
   {
    // A candidate closer than 450 units to any placed cloud is rejected.
    if (Vector2.Distance(Position, Vector) < 450)
    {
     IsValid = false;
     break;
    }
   }
   if (IsValid)
   {
    GameObject Tmp = Instantiate(CloudPrefabs[UnityEngine.Random.Range(0, CloudPrefabs.Length)], CloudContainer);
    Tmp.GetComponent<WorldMapCloud>().SetPos(Vector);
    Tmp.transform.localScale = new Vector3(UnityEngine.Random.Range(0, 100) >= 50 ? 1 : -1, 1, 1);
    Positions.Add(Vector);
    AllClouds.Add(Tmp);
   }
   else
   {
    --i;
   }
  }
 }


}
