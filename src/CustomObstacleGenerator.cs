/*
 * Moves each child of an obstacle parent onto its nearest grid cell once the grid has cells, marks
 * that cell taken, and destroys any obstacle whose nearest cell is already taken. SnapToGrid
 * repositions obstacles the same way but marks no cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomObstacleGenerator : MonoBehaviour
{
	public void Start()
	{
		base.StartCoroutine(this.SpawnObstacles());
	}

	public IEnumerator SpawnObstacles()
	{
		// Wait frame by frame until the grid is laid under the stage and has built its cells.
		while (this.CellGrid == null || this.CellGrid.Cells == null)
		{
			yield return 0;
		}
		List<Cell> cells = this.CellGrid.Cells;
		for (int i = 0; i < this.ObstaclesParent.childCount; i++)
		{
			Transform obstacle = this.ObstaclesParent.GetChild(i);
			// The nearest cell is found by sorting all cells by distance to the obstacle.
			Cell cell = cells.OrderBy((Cell h) => Math.Abs((h.transform.position - obstacle.transform.position).magnitude)).First<Cell>();
			if (!cell.IsTaken)
			{
				cell.IsTaken = true;
				// The obstacle is shifted back along z by the cell's depth.
				Vector3 offset = new Vector3(0f, 0f, cell.GetCellDimensions().z);
				obstacle.position = cell.transform.position - offset;
			}
			else
			{
				// When two obstacles share a nearest cell, the later child is destroyed.
				UnityEngine.Object.Destroy(obstacle.gameObject);
			}
		}
		yield break;
	}

	public void SnapToGrid()
	{
		List<Transform> cellTransforms = new List<Transform>();
		foreach (object child in this.CellGrid.transform)
		{
			Transform item = (Transform)child;
			cellTransforms.Add(item);
		}
		foreach (object obstacleChild in this.ObstaclesParent)
		{
			Transform obstaclePos = (Transform)obstacleChild;
			Transform closestCell = cellTransforms.OrderBy((Transform h) => Math.Abs((h.transform.position - obstaclePos.transform.position).magnitude)).First<Transform>();
			// Because no cell is marked here, several obstacles can snap to the same cell.
			if (!closestCell.GetComponent<Cell>().IsTaken)
			{
				Vector3 offset = new Vector3(0f, 0f, closestCell.GetComponent<Cell>().GetCellDimensions().z);
				obstaclePos.position = closestCell.transform.position - offset;
			}
		}
	}

	public Transform ObstaclesParent;

	public CellGrid CellGrid;
}
