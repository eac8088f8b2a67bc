using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Moves a marker on the world map along an A* path. TrySearchPath searches the point graph from
/// the marker to its target and announces the result with EventManager's pathfinding-complete
/// event; CurrentPath then holds the waypoints and CurrentNodePath the graph nodes. While canMove
/// is set the marker walks the path at speed map units per second. When the party's map icon
/// reaches the end it stops and tells the world map it has arrived.
/// </summary>
public class AIPath2DWorldMapPlayer : MonoBehaviour
{
    /// <summary>
    /// Where paths lead to; the scene's TargetPos object unless set.
    /// </summary>
    public Transform target;

    /// <summary>
    /// Map units a second: the base speed that RealmSimManager.SetPlayerMovementSpeed scales, for every trip.
    /// </summary>
    public float speed = 1800f;

    public bool canMove;

    /// <summary>
    /// A waypoint counts as reached within this distance.
    /// </summary>
    public float endReachedDistance = 0.5f;

    public List<Vector3> CurrentPath = new List<Vector3>();

    public List<GraphNode> CurrentNodePath = new List<GraphNode>();

    public bool TargetReached { get; private set; }

    private int mCurrentWaypoint;

    void Awake()
    {
        if (target == null)
        {
            GameObject targetPos = GameObject.Find("TargetPos");
            if (targetPos != null)
            {
                target = targetPos.transform;
            }
        }
    }

    public void TrySearchPath()
    {
        OnPathComplete(AstarPath.active.FindPath(transform.position, target.position));
    }

    private void OnPathComplete(Path p)
    {
        if (p.error)
        {
            Debug.LogWarning("World map path search failed: " + p.errorLog);
            CurrentPath = new List<Vector3>();
            CurrentNodePath = new List<GraphNode>();
        }
        else
        {
            CurrentPath = new List<Vector3>(p.vectorPath);
            CurrentNodePath = new List<GraphNode>(p.path);
        }

        mCurrentWaypoint = 0;
        TargetReached = CurrentPath.Count == 0;
        EventManager.Instance.TriggerPathfindingComplete();
    }

    void Update()
    {
        if (!canMove || TargetReached)
        {
            return;
        }

        float step = speed * Time.deltaTime;
        while (step > 0f && mCurrentWaypoint < CurrentPath.Count)
        {
            Vector3 waypoint = CurrentPath[mCurrentWaypoint];
            waypoint.z = transform.position.z;
            float distance = Vector3.Distance(transform.position, waypoint);
            if (distance <= step || distance <= endReachedDistance)
            {
                transform.position = waypoint;
                step -= distance;
                ++mCurrentWaypoint;
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position, waypoint, step);
                step = 0f;
            }
        }

        if (mCurrentWaypoint >= CurrentPath.Count)
        {
            TargetReached = true;
            OnTargetReached();
        }
    }

    private void OnTargetReached()
    {
        canMove = false;
        if (gameObject.tag == "PlayerMapIcon")
        {
            GameObject map = GameObject.Find("Map");
            if (map != null)
            {
                map.GetComponent<WorldMap>().ArrivedAtDestination();
            }
        }
    }
}
